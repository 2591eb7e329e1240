/*
 * Link from an event to a process or to a node inside one. Type stays NODE unless the exporter
 * marks the reference as PROCESS.
 */
using System.Runtime.Serialization;

namespace SOLNONEX.Innovator.Plugins.BpandaConnector.Model.Risk
{
    [DataContract]
    class Reference
    {
        [DataMember(Name = "processToolId")]
        public string Process { get; set; }
        [DataMember(Name = "elementToolId")]
        public string Element { get; set; }
        [DataMember(Name = "refType")]
        public string Type { get; set; } = "NODE";

        public Reference()
        {
        }
    }
}

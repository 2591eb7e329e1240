/*
 * Event subtype whose serialized type is RISK instead of the base default OTHER.
 */
using System.Runtime.Serialization;

namespace SOLNONEX.Innovator.Plugins.BpandaConnector.Model.Risk
{
    [DataContract]
    class Risk : Event
    {
        [DataMember(Name = "type")]
        public override string Type { get; set; } = "RISK";

        public Risk()
        {
        }
    }
}

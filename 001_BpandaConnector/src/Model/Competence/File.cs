/*
 * Data contract holding a list of processes, serialized under the member name "processes".
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace SOLNONEX.Innovator.Plugins.BpandaConnector.Model.Competence
{

    [DataContract]
    internal class File
    {
        [DataMember(Name = "processes")]
        public List<Process> ListProcess { get; } = new List<Process>();
    }
}

/*
 * Data contract that carries a list of element id strings under the JSON key 'ids'.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace SOLNONEX.Innovator.Plugins.BpandaConnector.Model
{
    [DataContract]
    internal class SelectedElements
    {
        [DataMember(Name = "ids")]
        public List<string> Ids { get; set; }
    }
}

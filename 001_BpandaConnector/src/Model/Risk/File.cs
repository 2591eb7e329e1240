/*
 * Data contract for a risk import file: when and by whom it was imported, a format tag that
 * defaults to "v2", and the imported events, serialized as "importElements".
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace SOLNONEX.Innovator.Plugins.BpandaConnector.Model.Risk
{

    [DataContract]
    internal class File
    {
        [DataMember(Name = "importedAt")]
        public string ImportedAt { get; set; }

        [DataMember(Name = "importedBy")]
        public string ImportedBy { get; set; }

        [DataMember(Name = "importFormat")]
        public string ImportFormat { get; set; } = "v2";

        [DataMember(Name = "importElements")]
        public List<Event> ListEvvent { get; set; } = new List<Event>();
    }
}

/*
 * Root object written to the export file: a format tag, the import date and user, the events, and
 * the ids of the exported processes. Events is typed as the abstract Event, so the list holds both
 * Risk and Chance instances.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace SOLNONEX.Innovator.Plugins.BpandaConnector.Model.Risk
{
    [DataContract]
    class RiskFile
    {
        [DataMember(Name = "importFormat")]
        public string ImportFormat { get; set; } = "v4";

        [DataMember(Name = "importedAt")]
        public string ImportedAt { get; set; }

        [DataMember(Name = "importedBy")]
        public string ImportedBy { get; set; }

        [DataMember(Name = "importElements")]
        public List<Event> ListEvents { get; set; } = new List<Event>();

        [DataMember(Name = "importedProcessToolIds")]
        public List<string> ListImportedProcessToolId { get; set; } = new List<string>();
    }
}

/*
 * Data contract for one control linked to a risk or chance event; each DataMember gives the key
 * under which a property is serialized. Optional members are marked to be left out when null. The
 * constructor and initializers create the lists empty, so the exporter can add to them without
 * null checks.
 */
using SOLNONEX.Innovator.Plugins.ProcessMapExport.Model;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace SOLNONEX.Innovator.Plugins.BpandaConnector.Model.Risk
{
    [DataContract]
    class Control
    {
        [DataMember(Name = "controlToolId")]
        public string Id { get; set; }

        [DataMember(Name = "title")]
        public LocalizedString Title { get; set; }

        [DataMember(Name = "description")]
        public List<LocalizedFormattedText> ListDescription { get; set; }

        [DataMember(Name = "ctrlFrequency", IsRequired = false, EmitDefaultValue = false)]
        public string Frequency { get; set; }

        [DataMember(Name = "evalFrequency", IsRequired = false, EmitDefaultValue = false)]
        public string EvalFrequency { get; set; }

        [DataMember(Name = "ctrlMode", IsRequired = false, EmitDefaultValue = false)]
        public string Mode { get; set; }

        [DataMember(Name = "ctrlMechanism", IsRequired = false, EmitDefaultValue = false)]
        public string Mechanism { get; set; }

        [DataMember(Name = "filing", IsRequired = false, EmitDefaultValue = false)]
        public List<LocalizedFormattedText> ListFiling { get; set; }

        /// <summary>
        /// The exporter fills this with Resource instances taken from its shared resource table, so
        /// a control and an event can hold the same object; a resource is added only if the list
        /// does not already contain it.
        /// </summary>
        [DataMember(Name = "responsibles", IsRequired = false, EmitDefaultValue = false)]
        public List<Resource> ListResponsible { get; set; } = new List<Resource>();

        public Control()
        {
            ListDescription = new List<LocalizedFormattedText>();
            ListFiling = new List<LocalizedFormattedText>();
            Title = new LocalizedString();
        }
    }
}

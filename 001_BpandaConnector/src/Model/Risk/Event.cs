/*
 * Abstract data contract shared by the risk and chance entries of the export file. It carries a
 * title, texts, a category, a rating, and lists of references, identifiers, responsibles and
 * controls. Subclasses only replace the serialized type value, which defaults to OTHER.
 */
using SOLNONEX.Innovator.Plugins.ProcessMapExport.Model;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Text.Json.Serialization;

namespace SOLNONEX.Innovator.Plugins.BpandaConnector.Model.Risk
{
    [DataContract]
    abstract class Event
    {
        [DataMember(Name = "toolId")]
        public string Id { get; set; }

        [DataMember(Name = "title")]
        public LocalizedString Title { get; set; }

        [DataMember(Name = "description", IsRequired = false, EmitDefaultValue = false)]
        public List<LocalizedFormattedText> ListDescription { get; set; }

        [DataMember(Name = "impact", IsRequired = false, EmitDefaultValue = false)]
        public List<LocalizedFormattedText> ListImpact { get; set; }

        [DataMember(Name = "category", IsRequired = false, EmitDefaultValue = false)]
        public string Category { get; set; }

        /// <summary>
        /// Marked required and emitted even when null, unlike the optional members around it; the
        /// exporter always assigns a new Rating.
        /// </summary>
        [DataMember(Name = "rating", IsRequired = true, EmitDefaultValue = true)]
        public Rating Rating { get; set; }

        /// <summary>
        /// Virtual so that a subclass can fix its own type value; Risk overrides it and repeats the
        /// DataMember on the override.
        /// </summary>
        [DataMember(Name = "type")]
        public virtual string Type { get; set; } = "OTHER";

        [DataMember(Name = "responsibles", IsRequired = false, EmitDefaultValue = false)]
        public List<Resource> ListResponsible { get; set; } = new List<Resource>();

        [DataMember(Name = "references", IsRequired = false, EmitDefaultValue = false)]
        public List<Reference> ListReference { get; set; } = new List<Reference>();

        [DataMember(Name = "identifiers", IsRequired = false, EmitDefaultValue = false)]
        public List<Resource> ListIdentifier { get; set; } = new List<Resource>();

        [DataMember(Name = "controls", IsRequired = false, EmitDefaultValue = false)]
        public List<Control> ListControl { get; set; } = new List<Control>();

        /// <summary>
        /// Description, impact and title start out non-null. The exporter may still set Title to
        /// null when no name mapping is configured.
        /// </summary>
        protected Event()
        {
            ListDescription = new List<LocalizedFormattedText>();
            ListImpact = new List<LocalizedFormattedText>();
            Title = new LocalizedString();
        }
    }
}

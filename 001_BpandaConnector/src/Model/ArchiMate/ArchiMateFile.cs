/*
 * Holds the data for an ArchiMate import that links the BPMN elements of processes to ArchiMate
 * elements, and marks it for both DataContract and System.Text.Json output. An ArchiMateFile
 * carries import metadata and a list of ArchiMateProcess entries, and each of those lists
 * ArchiMateRelation entries. The element list and a process's own ArchiMate title and id go to
 * neither serializer. The copy constructors duplicate a process with its own relation list, so
 * relations can be added or removed on the copy without touching the original.
 */
using SOLNONEX.Innovator.API.icw2elem;
using System.Collections.Generic;
using System.Text.Json.Serialization;
using System.Runtime.Serialization;

namespace SOLNONEX.Innovator.Plugins.BpandaConnector.Model.ArchiMate
{
    [DataContract]
    internal class ArchiMateFile
    {
        [DataMember(Name = "importedBy")]
        [JsonPropertyName("importedBy")]
        public string ImportedBy { get; set; }

        [DataMember(Name = "importedAt")]
        [JsonPropertyName("importedAt")]
        public string ImportedAt { get; set; }

        [DataMember(Name = "importFormat")]
        [JsonPropertyName("importFormat")]
        public int ImportFormat { get; set; } = 1;

        [DataMember(Name = "processRelations")]
        [JsonPropertyName("processRelations")]
        public List<ArchiMateProcess> ListProcessRelation { get; set; } = new List<ArchiMateProcess>();

        /// <summary>
        /// This has neither DataMember nor JSON output, so it only carries elements alongside the
        /// file in memory.
        /// </summary>
        [JsonIgnore]
        public List<ELElement> ListElement { get; set; } = new List<ELElement>();
    }

    [DataContract]
    internal class ArchiMateProcess
    {
        public ArchiMateProcess()
        {

        }

        /// <summary>
        /// Titles and ids are assigned as they stand, but the relation list is rebuilt from
        /// per-relation copies, so the copy's ListRelation and its relations are separate objects
        /// from the original's.
        /// </summary>
        public ArchiMateProcess(ArchiMateProcess original)
        {
            Title = original.Title;
            Id = original.Id;

            ArchiMateTitle = original.ArchiMateTitle;
            ArchiMateId = original.ArchiMateId;

            ListRelation = new List<ArchiMateRelation>();

            foreach (var relation in original.ListRelation)
            {
                ListRelation.Add(new ArchiMateRelation(relation));
            }
        }

        [DataMember(Name = "processName", Order = 1)]
        [JsonPropertyName("processName")]
        public LocalizedString2 Title { get; set; } = new LocalizedString2();

        [DataMember(Name = "processModelToolId", Order = 2)]
        [JsonPropertyName("processModelToolId")]
        public string Id { get; set; }

        /// <summary>
        /// Like ArchiMateId below, this is written by neither serializer and only travels with the
        /// process in memory.
        /// </summary>
        [JsonIgnore]
        public LocalizedString2 ArchiMateTitle { get; set; } = new LocalizedString2();

        [JsonIgnore]
        public string ArchiMateId { get; set; }

        [DataMember(Name = "relations", Order = 3)]
        [JsonPropertyName("relations")]
        public List<ArchiMateRelation> ListRelation { get; set; } = new List<ArchiMateRelation>();
    }

    [DataContract]
    internal class ArchiMateRelation
    {
        public ArchiMateRelation()
        {

        }

        /// <summary>
        /// Every field is copied, and ListProperty becomes a new list with the same items, so
        /// adding or removing properties on the copy leaves the original's list unchanged.
        /// </summary>
        public ArchiMateRelation(ArchiMateRelation original)
        {
            Title = original.Title;
            Id = original.Id;

            ArchiMateTitle = original.ArchiMateTitle;
            ArchiMateId = original.ArchiMateId;

            Kind = original.Kind;
            Direction = original.Direction;

            ListProperty = new List<Property>(original.ListProperty);
        }

        /// <summary>
        /// The Order values fix the DataContract member sequence from 1 to 7, and the names set the
        /// keys used in both outputs.
        /// </summary>
        [DataMember(Name = "bpmnElementName", Order = 1)]
        [JsonPropertyName("bpmnElementName")]
        public LocalizedString2 Title { get; set; } = new LocalizedString2();

        [DataMember(Name = "bpmnElementModelToolId", Order = 2)]
        [JsonPropertyName("bpmnElementModelToolId")]
        public string Id { get; set; }


        [DataMember(Name = "archimateElementName", Order = 3)]
        [JsonPropertyName("archimateElementName")]
        public LocalizedString2 ArchiMateTitle { get; set; } = new LocalizedString2();

        [DataMember(Name = "archimateElementModelToolId", Order = 4)]
        [JsonPropertyName("archimateElementModelToolId")]
        public string ArchiMateId { get; set; }

        /// <summary>
        /// IsRequired makes DataContract deserialization reject a relation without kind or
        /// direction; both default to Unknown until set.
        /// </summary>
        [DataMember(Name = "kind", IsRequired = true, Order = 5)]
        [JsonPropertyName("kind")]
        public ArchiMateRelationshipKind Kind { get; set; } = ArchiMateRelationshipKind.Unknown;

        [DataMember(Name = "direction", IsRequired = true, Order = 6)]
        [JsonPropertyName("direction")]
        public ArchiMateDirectionKind Direction { get; set; } = ArchiMateDirectionKind.Unknown;

        [DataMember(Name = "properties", Order = 7)]
        [JsonPropertyName("properties")]
        public List<Property> ListProperty { get; set; } = new List<Property>();
    }
}

/*
 * Data contract of optional ArchiMate mapping settings: element filters for concepts and contents,
 * a concept key property, relationship filters from content to concept and between processes, and
 * a forcing flag that defaults to false.
 */
using System.Runtime.Serialization;

namespace SOLNONEX.Innovator.Plugins.BpandaConnector.Services.Configuration;

[DataContract]
public class ConfigArchiMate
{
    /// <summary>
    /// Only the two element filters set EmitDefaultValue false, so they alone are left out of
    /// serialized output when null.
    /// </summary>
    [DataMember(Name = "concept", IsRequired = false, EmitDefaultValue = false)]
    public ConfigFilterElement? Concept { get; set; }

    [DataMember(Name = "conceptKey", IsRequired = false)]
    public ConfigProperty? ConceptKey { get; set; }

    [DataMember(Name = "content", IsRequired = false, EmitDefaultValue = false)]
    public ConfigFilterElement? Content { get; set; }

    [DataMember(Name = "contentConcept", IsRequired = false)]
    public ConfigFilterRelationship? ContentConcept { get; set; }

    [DataMember(Name = "forceArchiMate", IsRequired = false)]
    public bool ForceArchiMate { get; set; }

    [DataMember(Name = "processContent", IsRequired = false)]
    public ConfigFilterRelationship? ProcessContent { get; set; }

    [DataMember(Name = "processProcess", IsRequired = false)]
    public ConfigFilterRelationship? ProcessProcess { get; set; }
}

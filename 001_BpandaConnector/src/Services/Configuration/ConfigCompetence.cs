/*
 * Data contract of optional competence mapping settings. Groups, org units, roles and users each
 * get an element filter paired with a key property, and competences get a key and a title
 * property. Relationship filters link competences to resources and processes to collaborators,
 * competences and owners. No member is required, so anything absent from the input stays null
 * after deserialization and callers have to expect null.
 */
using System.Runtime.Serialization;

namespace SOLNONEX.Innovator.Plugins.BpandaConnector.Services.Configuration;

[DataContract]
public class ConfigCompetence
{
    /// <summary>
    /// No member here sets EmitDefaultValue false, so null members are still written when the
    /// contract is serialized.
    /// </summary>
    [DataMember(Name = "competenceKey", IsRequired = false)]
    public ConfigProperty? CompetenceKey { get; set; }

    [DataMember(Name = "competenceTitle", IsRequired = false)]
    public ConfigProperty? CompetenceTitle { get; set; }

    [DataMember(Name = "competenceResource", IsRequired = false)]
    public ConfigFilterRelationship? CompetenceResource { get; set; }

    [DataMember(Name = "group", IsRequired = false)]
    public ConfigFilterElement? Group { get; set; }

    [DataMember(Name = "groupKey", IsRequired = false)]
    public ConfigProperty? GroupKey { get; set; }

    [DataMember(Name = "orgUnit", IsRequired = false)]
    public ConfigFilterElement? OrgUnit { get; set; }

    [DataMember(Name = "orgUnitKey", IsRequired = false)]
    public ConfigProperty? OrgUnitKey { get; set; }

    [DataMember(Name = "processCollaborator", IsRequired = false)]
    public ConfigFilterRelationship? ProcessCollaborator { get; set; }

    [DataMember(Name = "processCompetence", IsRequired = false)]
    public ConfigFilterRelationship? ProcessCompetence { get; set; }

    [DataMember(Name = "processOwner", IsRequired = false)]
    public ConfigFilterRelationship? ProcessOwner { get; set; }

    [DataMember(Name = "role", IsRequired = false)]
    public ConfigFilterElement? Role { get; set; }

    [DataMember(Name = "roleKey", IsRequired = false)]
    public ConfigProperty? RoleKey { get; set; }

    [DataMember(Name = "user", IsRequired = false)]
    public ConfigFilterElement? User { get; set; }

    [DataMember(Name = "userKey", IsRequired = false)]
    public ConfigProperty? UserKey { get; set; }
}

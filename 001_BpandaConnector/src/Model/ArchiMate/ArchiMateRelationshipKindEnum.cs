/*
 * Lists the relationship kinds a link between a BPMN element and an ArchiMate element can have.
 * Each kind carries the upper-case string that serializers reading EnumMember write for it.
 */
using System.Runtime.Serialization;

namespace SOLNONEX.Innovator.Plugins.BpandaConnector.Model.ArchiMate
{
    /// <summary>
    /// Kind of a relation between a BPMN element and an ArchiMate element (the ArchiMate relationship types, xsi:type)
    /// </summary>
    public enum ArchiMateRelationshipKind
    {
        /// <summary>
        /// Unknown is 0, so a default or unset kind reads as Unknown; the twelve real kinds run
        /// from 1 to 12.
        /// </summary>
        [EnumMember(Value = "UNKNOWN")]
        Unknown = 0,
        [EnumMember(Value = "ARCHITECTURE_REFERENCE")]
        ArchitectureReference = 1,
        [EnumMember(Value = "ACCESS")]
        Access = 2,
        [EnumMember(Value = "AGGREGATION")]
        Aggregation = 3,
        [EnumMember(Value = "ASSIGNMENT")]
        Assignment = 4,
        [EnumMember(Value = "ASSOCIATION")]
        Association = 5,
        [EnumMember(Value = "COMPOSITION")]
        Composition = 6,
        [EnumMember(Value = "FLOW")]
        Flow = 7,
        [EnumMember(Value = "INFLUENCE")]
        Influence = 8,
        [EnumMember(Value = "REALIZATION")]
        Realization = 9,
        [EnumMember(Value = "SERVING")]
        Serving = 10,
        [EnumMember(Value = "SPECIALIZATION")]
        Specialization = 11,
        [EnumMember(Value = "TRIGGERING")]
        Triggering = 12
    }
}

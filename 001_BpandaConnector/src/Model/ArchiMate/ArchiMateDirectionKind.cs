using System.Runtime.Serialization;

namespace SOLNONEX.Innovator.Plugins.BpandaConnector.Model.ArchiMate
{
    /// <summary>
    /// Direction of a relation between a BPMN element and an ArchiMate element
    /// </summary>
    public enum ArchiMateDirectionKind
    {
        /// <summary>
        /// The EnumMember strings are the serialized values and must stay stable. Unknown (0) is
        /// the value when no direction is set.
        /// </summary>
        [EnumMember(Value = "UNKNOWN")]
        Unknown = 0,
        [EnumMember(Value = "BPMN_TO_AE")]
        BpmnToAe = 1,
        [EnumMember(Value = "AE_TO_BPMN")]
        AeToBpmn = 2
    }
}

namespace SOLNONEX.Innovator.Plugins.BPMNImport.Config
{
    /// <summary>
    /// Sub type of a BPMN type; NONE for types without sub types
    /// </summary>
    public enum BpmnSubType
    {
        /// <summary>
        /// SubType holds 0 when a type has no sub type.
        /// </summary>
        NONE = 0
    }
}

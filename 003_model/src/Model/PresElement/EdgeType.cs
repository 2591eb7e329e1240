namespace SOLNONEX.Innovator.Plugins.BPMNImport.Model.PresElement
{
    /// <summary>
    /// Kinds of diagram edges
    /// </summary>
    internal enum EdgeType
    {
        /// <summary>
        /// Underlying values count from zero in declaration order; reordering changes them.
        /// </summary>
        SequenceFlow,
        MessageFlow,
        DataAssociation,
        ArtifactAssociation
    }
}

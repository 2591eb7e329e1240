namespace SOLNONEX.Innovator.Plugins.BPMNImport.Model.PresElement
{
    /// <summary>
    /// Kinds of diagram nodes
    /// </summary>
    internal enum NodeType
    {
        /// <summary>
        /// Values follow declaration order from zero; inserting members shifts later ones.
        /// </summary>
        Task,
        Event,
        BoundaryEvent,
        Gateway,
        DataObject,
        Group,
        Artifact
    }
}

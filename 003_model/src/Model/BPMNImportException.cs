using System;

namespace SOLNONEX.Innovator.Plugins.BPMNImport.Model
{
    /// <summary>
    /// An element could not be imported; a fatal one stops the import
    /// </summary>
    public class BPMNImportException : Exception
    {
        /// <summary>
        /// GetTemplate sets this only when no template exists for a process or collaboration.
        /// </summary>
        public bool IsFatal { get; }

        public BPMNImportException(string message, bool isFatal) : base(message)
        {
            IsFatal = isFatal;
        }

        public BPMNImportException(string message, bool isFatal, Exception innerException) : base(message, innerException)
        {
            IsFatal = isFatal;
        }
    }
}

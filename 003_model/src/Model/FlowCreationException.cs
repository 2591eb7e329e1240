/*
 * Exception for a flow that could not be created; the internal constructor builds its message from
 * the flow type, the names of both ends and the inner message.
 */
using System;

namespace SOLNONEX.Innovator.Plugins.BPMNImport.Model
{
    /// <summary>
    /// A flow between two elements could not be created
    /// </summary>
    public class FlowCreationException : Exception
    {
        public FlowCreationException(string message, Exception innerException) : base(message, innerException)
        {
        }

        internal FlowCreationException(BPMNImportModelElementFactory factory, Type flowType, string sourceId, string targetId, Exception innerException)
            : base(string.Format(NlsBPMNImport.BPMNErrCannotCreateConnection, flowType.Name,
                GetName(factory, sourceId), GetName(factory, targetId), innerException.Message), innerException)
        {
        }

        /// <summary>
        /// Falls back to the id when the factory finds no name; a null id is looked up as an empty
        /// string.
        /// </summary>
        private static string GetName(BPMNImportModelElementFactory factory, string id)
        {
            var name = factory.GetName(id ?? "");
            return string.IsNullOrEmpty(name) ? id : name;
        }
    }
}

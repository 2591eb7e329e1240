using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.Plugins.BPMNImport.Logging;

namespace SOLNONEX.Innovator.Plugins.BPMNImport.Extensions
{
    /// <summary>
    /// Handles the extension elements of the namespaces it knows
    /// </summary>
    public interface IBpmnExtension
    {
        /// <summary>
        /// Whether this extension claims the namespace; claimed namespaces are removed before the
        /// not-handled extension runs.
        /// </summary>
        bool IsNamespaceHandled(string ns);

        void SetLogger(IInoApiLogger logger);

        void SetConfiguration(IConfiguration configuration);

        bool Handle(ELContainerAble parent, XmlStructure info, bool isChild);
    }
}

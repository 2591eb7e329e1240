/*
 * Two handlers that claim fixed namespaces but do nothing in Handle. Because Create strips every
 * namespace a handler claims before the fallback runs, content in these namespaces is dropped
 * rather than stored as leftover extension text.
 */
using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.Plugins.BPMNImport.Logging;
using SOLNONEX.Innovator.Plugins.BPMNImport.Model;

namespace SOLNONEX.Innovator.Plugins.BPMNImport.Extensions
{
    public class InoBpmn : IBpmnExtension
    {
        /// <summary>
        /// Accepts the current namespace and three older variants, so content from each of those
        /// versions is treated alike.
        /// </summary>
        bool IBpmnExtension.IsNamespaceHandled(string ns)
        {
            return ns.Equals(Namespace.INO.URI) ||
                   ns.Equals(Namespace.INO142.URI) ||
                   ns.Equals(Namespace.INO131.URI) ||
                   ns.Equals(Namespace.INO115.URI);
        }

        void IBpmnExtension.SetLogger(IInoApiLogger logger)
        {
        }

        void IBpmnExtension.SetConfiguration(IConfiguration configuration)
        {
        }

        bool IBpmnExtension.Handle(ELContainerAble parent, XmlStructure info, bool isChild)
        {
            return true;
        }
    }

    public class bpandaBpmn : IBpmnExtension
    {
        bool IBpmnExtension.IsNamespaceHandled(string ns)
        {
            // Only the single namespace is claimed; Handle accepts every structure without acting
            // on it.
            return ns.Equals(Namespace.BPANDA.URI);
        }

        void IBpmnExtension.SetLogger(IInoApiLogger logger)
        {
        }

        void IBpmnExtension.SetConfiguration(IConfiguration configuration)
        {
        }

        bool IBpmnExtension.Handle(ELContainerAble parent, XmlStructure info, bool isChild)
        {
            return true;
        }
    }
}

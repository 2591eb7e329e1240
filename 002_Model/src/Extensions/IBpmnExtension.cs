/*
 * Contract for version-one extensions, which ExtensionHandler runs against an element's
 * extensionElements container; also exposes namespace and definition name.
 */
using System.Xml;
using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.Plugins.BPMNExport.Model;

namespace SOLNONEX.Innovator.Plugins.BPMNExport.Extensions
{
    public interface IBpmnExtension
    {
        void ExtendXml(XmlDocument document, XmlElement xmlElement, ELElement ohElem);
        Namespace GetNamespace();
        string GetDefinition();
    }
}

/*
 * Declares an extension that adds its own XML to an exported element and supplies a namespace and
 * a definition.
 */
using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.Plugins.ProcessMapExport.Model;
using System.Xml;

namespace SOLNONEX.Innovator.Plugins.ProcessMapExport.Extensions
{
    public interface IProcessMapExtension
    {
        void ExtendXml(XmlDocument document, XmlElement xmlElement, ELElement ohElem);

        Namespace GetNamespace();

        string GetDefinition();
    }
}

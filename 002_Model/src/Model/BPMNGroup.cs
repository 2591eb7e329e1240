/*
 * Exports a model element as a BPMN group element at sort level 53. Only a BPGroupArtifact gets a
 * description and extension. Any other wrapped element gets just its attributes and its AddElement
 * content. ToXml never iterates LChildren, so no nested child elements are written under a group.
 */
using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.Plugins.BPMNExport.Extensions;
using System.Xml;

namespace SOLNONEX.Innovator.Plugins.BPMNExport.Model
{
    /// <summary>
    /// Description of BPMNGroup.
    /// </summary>
    class BPMNGroup : BPMNModelElement
    {
        #region C'tor

        public BPMNGroup(ELElement ohElem) : base(ohElem)
        {}
        #endregion

        internal override string ElementTag
        {
            get
            {
                return "group";
            }
        }
        protected override int SortLevel
        {
            get
            {
                return 53;
            }
        }
        internal override void ToXml(System.Xml.XmlDocument document, System.Xml.XmlElement root, ExtensionHandler handler)
        {
            System.Xml.XmlElement elemSelf = document.CreateElement(Namespace.BPMN.Prefix,
                                    ElementTag,
                                    Namespace.BPMN.URI);
            
            root.AppendChild(elemSelf);
            AddAttributes(document, elemSelf);
            // Do not add extensions or description to a visualized group
            if (MOh is API.icw2bp.BPGroupArtifact)
            {
                AddDescription(elemSelf);
                AddExtension(document, elemSelf, handler);
            }

            AddElement(document, elemSelf);
        }
    }
}

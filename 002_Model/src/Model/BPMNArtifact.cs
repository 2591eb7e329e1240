/*
 * Writes an artifact as a BPMN textAnnotation with a plain-text format attribute and an optional
 * text child, and reports the associations attached to it. The text is the display name of the
 * represented element if there is one, otherwise the name cached for the artifact.
 */
using System.Collections.Generic;
using System.Xml;

using SOLNONEX.Innovator.API.icw2bp;
using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.API.icw2model;
using SOLNONEX.Innovator.API.util;
using SOLNONEX.Innovator.Plugins.BPMNExport.Extensions;
using SOLNONEX.Innovator.Plugins.BPMNExport.Utilities;
using SOLNONEX.Innovator.Util.Server;

namespace SOLNONEX.Innovator.Plugins.BPMNExport.Model
{
    internal class BPMNArtifact : BPMNModelElement
    {
        public BPMNArtifact(ELElement ohElem)
            : base(ohElem)
        {
        }

        internal override string ElementTag
        {
            get { return "textAnnotation"; }
        }

        protected override int SortLevel
        {
            get { return 51; }
        }

        /// <summary>
        /// Base attributes are set first, then textFormat is always set to "text/plain".
        /// </summary>
        internal override void AddAttributes(XmlDocument document, XmlElement elemSelf)
        {
            base.AddAttributes(document, elemSelf);

            elemSelf.SetAttribute("textFormat", "text/plain");
        }

        internal override void AddElement(XmlDocument document, XmlElement elemSelf)
        {
            base.AddElement(document, elemSelf);

            if (!(MOh is BPArtifact artifact))
                return;

            string artifactText = Cache.Instance.Get(artifact, K_CW2.GEN_ROOT_NAME);
            MEStereotypeAble representedElement = artifact.RepresentedElement;

            // A represented element always wins over the cached name, even when its display name
            // is empty.
            if (representedElement != null)
            {
                artifactText = representedElement.DisplayName;
            }

            // With no usable text, no text child is written and the annotation stays empty.
            if (string.IsNullOrEmpty(artifactText))
            {
                return;
            }

            XmlElement text = document.CreateElement(Namespace.BPMN.Prefix, "text", Namespace.BPMN.URI);
            text.AppendChild(document.CreateTextNode(artifactText));
            elemSelf.AppendChild(text);
        }

        internal override void ToXml(XmlDocument document, XmlElement root, ExtensionHandler handler)
        {
            XmlElement elemSelf = document.CreateElement(Namespace.BPMN.Prefix, ElementTag, Namespace.BPMN.URI);
            root.AppendChild(elemSelf);

            AddAttributes(document, elemSelf);

            // Attributes and child elements are written for any wrapped object, but description
            // and extension content only for a BPArtifact.
            if (MOh is BPArtifact)
            {
                AddDescription(elemSelf);
                AddExtension(document, elemSelf, handler);
            }

            AddElement(document, elemSelf);
        }

        /// <summary>
        /// Returns outgoing and then incoming association artifacts, each passed through
        /// ListUtil.Filter; a non-artifact yields an empty list.
        /// </summary>
        internal override IEnumerable<ELElement> GetAdditionalElements()
        {
            List<ELElement> returnList = new List<ELElement>();
            if (!(MOh is BPArtifact artifact))
            { return returnList; }
            returnList.AddRange(ListUtil.Filter<ELElement>(artifact.GetOutgoingAssociationArtifact<BPAssociationArtifact>()));
            returnList.AddRange(ListUtil.Filter<ELElement>(artifact.GetIncomingAssociationArtifact<BPAssociationArtifact>()));
            return returnList;
        }
    }
}

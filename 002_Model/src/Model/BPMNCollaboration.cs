/*
 * Exports a BPMN collaboration. ToXml writes the collaboration element with its name, base
 * attributes, description, extension and nested content, then has each child wrapper write itself
 * inside it. GetChildren supplies the model elements that become those children.
 */
using System.Collections.Generic;
using System.Xml;
using SOLNONEX.Innovator.API.icw2bp;
using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.Plugins.BPMNExport.Extensions;
using SOLNONEX.Innovator.Util.Server;

namespace SOLNONEX.Innovator.Plugins.BPMNExport.Model
{
    internal class BPMNCollaboration : BPMNModelElement
    {
        public BPMNCollaboration(ELElement ohElem) : base(ohElem)
        {
        }

        internal override string ElementTag => "collaboration";

        protected override int SortLevel => 22;

        internal override void ToXml(XmlDocument document, XmlElement root, ExtensionHandler handler)
        {
            var elem = document.CreateElement(Namespace.BPMN.Prefix, ElementTag, Namespace.BPMN.URI);
            root.AppendChild(elem);

            AddAttributes(document, elem);
            AddDescription(elem);
            AddExtension(document, elem, handler);
            AddElement(document, elem);

            foreach (var child in LChildren)
            {
                child.ToXml(document, elem, handler);
            }
        }

        internal override void AddAttributes(XmlDocument document, XmlElement elemSelf)
        {
            // The name attribute is set before the base attributes are added.
            GetName(elemSelf);
            base.AddAttributes(document, elemSelf);
        }

        internal override IEnumerable<ELElement> GetChildren()
        {
            var list = new List<ELElement>();
            // A wrapped element that is not a BPCollaboration yields an empty child list.
            if (!(MOh is BPCollaboration collaboration))
            {
                return list;
            }

            //Add children
            list = ListUtil.Filter<ELElement>(collaboration.GetParticipant());
            var messageFlows = collaboration.GetOwnedElementTransitiveDown<BPMessageFlow>();
            list.AddRange(ListUtil.Filter<ELElement>(messageFlows));
            var artifacts = collaboration.GetOwnedArtifact<BPArtifact>();
            list.AddRange(ListUtil.Filter<ELElement>(artifacts));
            return list;
        }
    }
}

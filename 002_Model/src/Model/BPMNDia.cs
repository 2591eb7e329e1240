/*
 * Turns a process diagram into a BPMNDiagram element in the diagram-interchange output, with the
 * diagram's view nodes as its children. ToDiaXml first decides whether the diagram is exported at
 * all. It then creates and appends the element, fills its attributes, extensions and content, and
 * recurses into LChildren, whose entries come from GetChildren.
 */
using SOLNONEX.Innovator.API.icw2bpdia;
using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.Plugins.BPMNExport.Extensions;
using SOLNONEX.Innovator.Plugins.BPMNExport.Utilities;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace SOLNONEX.Innovator.Plugins.BPMNExport.Model {
    internal class BPMNDia : BPMNModelElement {
        internal override string ElementTag {
            get { return "BPMNDiagram"; }
        }

        public BPMNDia(ELElement ohElem) : base(ohElem) {
        }

        protected override int SortLevel {
            get { return 34; }
        }

        /// <summary>
        /// Writes nothing for a diagram in the model pass; its output comes only from ToDiaXml.
        /// </summary>
        internal override void ToXml(XmlDocument document, XmlElement root, ExtensionHandler handler) {
        }

        internal override XmlElement ToDiaXml(XmlDocument document, XmlElement root, ExtensionHandler handler) {
            XmlElement elemSelf = null;
            var oDiagram = MOh as BPDia;

            // Anything other than a BPDia yields null, so the caller gets no element to attach.
            if (oDiagram == null) return null;

            List<ELElement> lViewNodes = Cache.Instance.GetList(oDiagram, K_VW2.CATEGORIZATIONS); //BPDiaViewNode
            // The skip check below applies only when exactly one BPDiaProcessViewNode is among the
            // categorizations; with zero or several, the diagram goes on to the mode check.
            if (lViewNodes.Count(x => x is BPDiaProcessViewNode) == 1) {
                ELElement viewNode = lViewNodes.FirstOrDefault(x => x is BPDiaProcessViewNode);

                if (viewNode != null && Cache.Instance.Is(oDiagram, K_CW2.IS_ASSIGNABLE_FROM_BP_PROCESS_DIA) && !Cache.Instance.Is(viewNode, K_CW2.IS_BP_PROCESS_DIA_VIEW_NODE)) {
                    ELElement item = Cache.Instance.Get(viewNode, K_VW2.REPRESENTED_ITEM);
                    List<ELElement> lRelations = Cache.Instance.GetList(item, K_VW2.FROM_EDGES);
                    // Removing the view node keeps it out of the loop below; Remove does nothing
                    // if it is not in the list.
                    lRelations.Remove(viewNode);
                    foreach (ELElement relation in lRelations) {
                        // A single remaining relation that is both a process-to-process relation
                        // and a process dia view node is enough to leave this diagram out.
                        if (Cache.Instance.Is(relation, K_CW2.IS_BP_PROCESS_TO_PROCESS_RELATION) && Cache.Instance.Is(relation, K_CW2.IS_BP_PROCESS_DIA_VIEW_NODE)) {
                            return null;
                        }
                    }
                }
            }

            // When the mode has no diagram output, elemSelf stays null and null is returned, even
            // for a diagram that passed the checks above.
            if (BPMNDefinitions.Mode.HasDiagram){
                elemSelf = document.CreateElement(Namespace.BPMNDI.Prefix, ElementTag, Namespace.BPMNDI.URI);
                root.AppendChild(elemSelf);

                AddAttributes(document, elemSelf);
                AddExtension(document, elemSelf, handler);
                AddElement(document, elemSelf);

                foreach (BPMNModelElement element in LChildren)
                    element.ToDiaXml(document, elemSelf, handler);
            }

            return elemSelf;
        }

        internal override IEnumerable<ELElement> GetChildren() {
            var lElements = new List<ELElement>();

            if (!(MOh is BPDia)) return lElements;

            var oDiagram = MOh as BPDia;

            // OfType keeps only the NODES that are BPDiaViewNode instances, so other node kinds
            // never become children.
            IEnumerable<BPDiaViewNode> children = Cache.Instance.GetList(oDiagram, K_VW2.NODES).OfType<BPDiaViewNode>();
            lElements.AddRange(children);

            return lElements;
        }

        internal override void AddAttributes(XmlDocument document, XmlElement elemSelf) {
            GetDisplayName(elemSelf);
            GetDocumentation(elemSelf, false);

            //BPMN 2.0 has a fixed resolution of 96, that's why we set it here
            elemSelf.SetAttribute("resolution", "96");

            base.AddAttributes(document, elemSelf);
        }
    }
}

/*
 * Base for diagram shapes and edges in the BPMN diagram-interchange output, linking each one to
 * the model element it depicts. The constructor resolves the represented element through
 * AD_CLIENTS and BPMNModelElementFactory. AddAttributes then writes that element's id as
 * bpmnElement, and ToDiaXml builds and appends the element and recurses into its children.
 */
using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.API.icw2meta;
using SOLNONEX.Innovator.Plugins.BPMNExport.Extensions;
using SOLNONEX.Innovator.Plugins.BPMNExport.Utilities;
using System.Collections.Generic;
using System.Xml;

namespace SOLNONEX.Innovator.Plugins.BPMNExport.Model {
    internal abstract class BPMNDiaElement : BPMNModelElement {
        /// <summary>
        /// Holds the last non-null element produced for the clients. It stays null when the element
        /// is not ADClientAble or no client maps to a BPMN element, and then no bpmnElement
        /// attribute is written.
        /// </summary>
        private readonly BPMNModelElement _bpmnElement;

        protected BPMNDiaElement(ELElement ohElem) : base(ohElem) {
            var elem = ohElem as ADClientAble;

            if (elem != null) {
                List<ELElement> lClients = Cache.Instance.GetList(ohElem, K_VW2.AD_CLIENTS);

                foreach (ELElement oClient in lClients) {
                    BPMNModelElement bpmnRepresentedElement = BPMNModelElementFactory.FindOrCreateElement(oClient);

                    if (bpmnRepresentedElement != null) {
                        _bpmnElement = bpmnRepresentedElement;
                        // FindParent runs for every resolved client, not only for the one kept in
                        // _bpmnElement.
                        bpmnRepresentedElement.FindParent();
                    }
                }
            }
        }

        internal override void ToXml(XmlDocument document, XmlElement root, ExtensionHandler handler) {
        }

        internal override XmlElement ToDiaXml(XmlDocument document, XmlElement root, ExtensionHandler handler) {
            // The element is appended to root before attributes, extensions and children are added
            // to it.
            var elemSelf = document.CreateElement(Namespace.BPMNDI.Prefix, ElementTag, Namespace.BPMNDI.URI);
            root.AppendChild(elemSelf);

            AddAttributes(document, elemSelf);
            AddExtension(document, elemSelf, handler);
            AddElement(document, elemSelf);

            foreach (BPMNModelElement element in LChildren)
                element.ToDiaXml(document, elemSelf, handler);

            return elemSelf;
        }

        internal override void AddAttributes(XmlDocument document, XmlElement elemSelf) {
            if (_bpmnElement != null) {
                string strId = _bpmnElement.GetId();
                elemSelf.SetAttribute("bpmnElement", strId);
            }

            base.AddAttributes(document, elemSelf);
        }
    }
}

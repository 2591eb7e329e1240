/*
 * Fills a BPMN escalation element from a BPEscalation: the name when set, escalationCode only when
 * non-empty, and structureRef as the unique id of ItemRef when one exists, followed by the base
 * attributes.
 */
using SOLNONEX.Innovator.API.icw2bp;
using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.Plugins.BPMNExport.Utilities;
using System.Xml;

namespace SOLNONEX.Innovator.Plugins.BPMNExport.Model {
    internal class BPMNEscalation : BPMNModelElement {
        public BPMNEscalation(ELElement ohElem) : base(ohElem) {
        }

        internal override string ElementTag {
            get { return "escalation"; }
        }

        protected override int SortLevel {
            get { return 4; }
        }

        internal override void AddAttributes(XmlDocument document, XmlElement elemSelf) {
            var oEscalation = MOh as BPEscalation;
            // Any element that is not a BPEscalation returns here and gets no attributes,
            // including those from the base class.
            if (oEscalation == null) return;

            GetNameIfSet(elemSelf);

            string strEscalationCode = oEscalation.EscalationCode;
            if (!string.IsNullOrEmpty(strEscalationCode)) elemSelf.SetAttribute("escalationCode", strEscalationCode);

            // The referenced item is written by its unique id, so the reader links it to that
            // item's own element.
            if (oEscalation.ItemRef != null) elemSelf.SetAttribute("structureRef", Cache.Instance.GetUniqueId(oEscalation.ItemRef));

            base.AddAttributes(document, elemSelf);
        }
    }
}

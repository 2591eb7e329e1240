/*
 * Writes the attributes of a BPMN error element from a BPError: its name when set, a non-empty
 * errorCode, and a structureRef holding the unique id of the referenced item.
 */
using SOLNONEX.Innovator.API.icw2bp;
using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.Plugins.BPMNExport.Utilities;
using System.Xml;

namespace SOLNONEX.Innovator.Plugins.BPMNExport.Model {
    internal class BPMNError : BPMNModelElement {
        public BPMNError(ELElement ohElem) : base(ohElem) {
        }

        internal override string ElementTag {
            get { return "error"; }
        }

        protected override int SortLevel {
            get { return 4; }
        }

        internal override void AddAttributes(XmlDocument document, XmlElement elemSelf) {
            var oError = MOh as BPError;
            // For a non-BPError element nothing is written, not even the base attributes.
            if (oError == null) return;

            GetNameIfSet(elemSelf);

            string strErrorCode = oError.ErrorCode;
            if (!string.IsNullOrEmpty(strErrorCode)) elemSelf.SetAttribute("errorCode", strErrorCode);

            // structureRef is left out when no ItemRef is set.
            if (oError.ItemRef != null) elemSelf.SetAttribute("structureRef", Cache.Instance.GetUniqueId(oError.ItemRef));

            base.AddAttributes(document, elemSelf);
        }
    }
}

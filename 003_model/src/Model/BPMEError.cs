/*
 * Imports a BPMN error as a BPError. CreateChild reuses a matching element that FindChild returns,
 * or creates a new one from a template, names it and copies a non-empty errorCode.
 * SetElemProperties runs later and links itemRef to an item definition.
 */
using System.Collections.Generic;
using SOLNONEX.Innovator.API.icw2bp;
using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.Plugins.BPMNImport.Extensions;

namespace SOLNONEX.Innovator.Plugins.BPMNImport.Model {
    internal class BPMEError : BpmeReusableElement {
        private BPError _error;

        public BPMEError(List<XmlProperty> lProperties) : base(lProperties) {
        }

        internal override ELElement CreateChild(BPMNImportModelElementFactory bpmeFactory, ELContainerAble ohContainer) {
            // A found element is returned unchanged and _error stays null, so SetElemProperties
            // later sets no item reference on it.
            var dupElm = FindChild(bpmeFactory, ohContainer, typeof(BPError));
            if (dupElm != null) {
                return dupElm;
            }

            var ohTemplate = bpmeFactory.GetTemplate(typeof(BPError), 0, Profilename, Stereotypename);
            _error = BPErrorHelper.Create(ohContainer.Context, ohTemplate, ohContainer);
            //Set the name
            SetName(_error, bpmeFactory);
            var errorCode = LookupAttribute("errorCode");
            // A missing or empty errorCode leaves whatever code the template gave.
            if (!string.IsNullOrEmpty(errorCode)) {
                _error.ErrorCode = errorCode;
            }

            return _error;
        }

        internal override void SetElemProperties(BPMNImportModelElementFactory bpmeFactory) {
            base.SetElemProperties(bpmeFactory);
            if (_error == null) {
                return;
            }

            // An itemRef that does not resolve to a BPItemDefinition sets ItemRef to null.
            _error.ItemRef = bpmeFactory.LookupRef(LookupAttribute("itemRef")) as BPItemDefinition;
        }
    }
}

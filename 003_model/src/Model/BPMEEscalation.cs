/*
 * Imports a BPMN escalation as a BPEscalation. CreateChild either returns a matching element that
 * FindChild finds, or creates one from a template, names it and copies a non-empty escalationCode.
 * SetElemProperties runs afterwards and links itemRef to an item definition.
 */
using System.Collections.Generic;
using SOLNONEX.Innovator.API.icw2bp;
using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.Plugins.BPMNImport.Extensions;

namespace SOLNONEX.Innovator.Plugins.BPMNImport.Model {
    internal class BPMEEscalation : BpmeReusableElement {
        private BPEscalation _escalation;

        public BPMEEscalation(List<XmlProperty> lProperties) : base(lProperties) {
        }

        internal override ELElement CreateChild(BPMNImportModelElementFactory bpmeFactory, ELContainerAble ohContainer) {
            // When a match is found it is returned as is and _escalation stays null, so
            // SetElemProperties sets no item reference on it.
            var dupElm = FindChild(bpmeFactory, ohContainer, typeof(BPEscalation));
            if (dupElm != null) {
                return dupElm;
            }

            var ohTemplate = bpmeFactory.GetTemplate(typeof(BPEscalation), 0, Profilename, Stereotypename);
            _escalation = BPEscalationHelper.Create(ohContainer.Context, ohTemplate, ohContainer);
            //Set the name
            SetName(_escalation, bpmeFactory);
            var escalationCode = LookupAttribute("escalationCode");
            // A missing or empty escalationCode keeps the code that came from the template.
            if (!string.IsNullOrEmpty(escalationCode)) {
                _escalation.EscalationCode = escalationCode;
            }

            return _escalation;
        }

        internal override void SetElemProperties(BPMNImportModelElementFactory bpmeFactory) {
            base.SetElemProperties(bpmeFactory);
            if (_escalation == null) {
                return;
            }

            // The cast gives null when itemRef does not resolve to a BPItemDefinition, and that
            // null is assigned.
            _escalation.ItemRef = bpmeFactory.LookupRef(LookupAttribute("itemRef")) as BPItemDefinition;
        }
    }
}

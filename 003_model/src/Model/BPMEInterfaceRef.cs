/*
 * Adds an interface, referenced by id, to the containing participant's interface list. CreateChild
 * only keeps the participant and SetText stores the id. CreateFlow resolves the id and appends the
 * interface unless it is already listed. A container that is not a participant, an empty id or an
 * unresolved interface makes CreateFlow do nothing.
 */
using System.Collections.Generic;
using SOLNONEX.Innovator.API.icw2bp;
using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.Plugins.BPMNImport.Extensions;

namespace SOLNONEX.Innovator.Plugins.BPMNImport.Model
{
    internal class BPMEInterfaceRef : BPMNModelElement
    {
        private string _reference;
        private BPParticipant _ohParticipant;

        public BPMEInterfaceRef(List<XmlProperty> lProperties) : base(lProperties)
        {
            LProperties = lProperties;
        }

        internal override ELElement CreateChild(BPMNImportModelElementFactory bpmeFactory, ELContainerAble ohContainer)
        {
            _ohParticipant = ohContainer as BPParticipant;

            return null;
        }

        internal override ELElement CreateFlow(BPMNImportModelElementFactory bpmeFactory, ELContainerAble ohContainer)
        {
            if ((_ohParticipant != null) && (!string.IsNullOrEmpty(_reference)))
            {
                // The list is read, extended and assigned back, and the Contains check keeps
                // repeated references from adding the same interface twice.
                var list = _ohParticipant.InterfaceRef;
                var bpInterface = bpmeFactory.LookupRef(_reference) as BPInterface;
                if ((bpInterface != null) && (!list.Contains(bpInterface)))
                {
                    list.Add(bpInterface);
                    _ohParticipant.InterfaceRef = list;
                }
            }
            return null;
        }

        internal override void SetText(string txt)
        {
            _reference = txt;
        }
    }
}

/*
 * Imports a BPMN signal. CreateChild first tries to reuse a same-named BPSignal through FindChild.
 * Only if none is found does it create and name a new one under the container. SetElemProperties
 * then links the item definition named by itemRef, but only for a newly created signal, since
 * _signal stays null on reuse.
 */
using System.Collections.Generic;
using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.API.icw2meta;
using SOLNONEX.Innovator.API.icw2bp;
using SOLNONEX.Innovator.Plugins.BPMNImport.Extensions;

// ReSharper disable once CheckNamespace
namespace SOLNONEX.Innovator.Plugins.BPMNImport.Model
{
    internal class BPMESignal : BpmeReusableElement
    {
        private BPSignal _signal;
        public BPMESignal(List<XmlProperty> lProperties)
            : base(lProperties)
        {
        }

        internal override ELElement CreateChild(BPMNImportModelElementFactory bpmeFactory, ELContainerAble ohContainer)
        {
            var eleSignal = FindChild(bpmeFactory, ohContainer, typeof(BPSignal));
            if (eleSignal != null)
                return eleSignal;

            MMCreateTemplate template = bpmeFactory.GetTemplate(typeof(BPSignal), 0, Profilename, Stereotypename);
            _signal = BPSignalHelper.Create(ohContainer.Context, template, ohContainer);
            SetName(_signal, bpmeFactory);
            return _signal;
        }

        internal override void SetElemProperties(BPMNImportModelElementFactory bpmeFactory)
        {
            base.SetElemProperties(bpmeFactory);
            if (_signal == null)
                return;

            // An itemRef that does not resolve to a BPItemDefinition leaves ItemRef null.
            _signal.ItemRef = bpmeFactory.LookupRef(LookupAttribute("itemRef")) as BPItemDefinition;
        }
    }
}

/*
 * Creates or reuses a message and, in the later flow pass, links it to its item definition. A new
 * message is registered with AddNewElement and named. A message reused through FindChild leaves
 * _message unset, so CreateFlow skips it. CreateFlow resolves the itemRef attribute through
 * LookupRef, so the item definitions must exist by then; an unresolved or differently typed
 * reference sets ItemRef to null.
 */
using System.Collections.Generic;
using SOLNONEX.Innovator.API.icw2bp;
using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.API.icw2meta;
using SOLNONEX.Innovator.Plugins.BPMNImport.Extensions;

namespace SOLNONEX.Innovator.Plugins.BPMNImport.Model
{
    internal class BPMEMessage : BpmeReusableElement
    {
        private BPMessage _message;

        public BPMEMessage(List<XmlProperty> lProperties) : base(lProperties)
        {
		}

        internal override ELElement CreateChild(BPMNImportModelElementFactory bpmeFactory, ELContainerAble ohContainer)
        {
			ELElement child = FindChild(bpmeFactory, ohContainer, typeof(BPMessage));
			if(child != null)
            {
				return child;
            }
			MMCreateTemplate template = bpmeFactory.GetTemplate(typeof(BPMessage),
				(int)K_BP_MESSAGE_TYPE.BP_MESSAGE_TYPE_COMMON, Profilename, Stereotypename);

			_message = BPMessageHelper.Create(ohContainer.Context, template, ohContainer);
            // The new message is registered before it is named, and only messages created here are
            // registered.
            AddNewElement(_message);
            SetName(_message, bpmeFactory);

			return _message;
		}

		internal override ELElement CreateFlow(BPMNImportModelElementFactory bpmeFactory, ELContainerAble ohContainer)
		{
			if (_message == null)
				return null;

            //Reference to an existing ItemDefinition
            _message.ItemRef = bpmeFactory.LookupRef(LookupAttribute("itemRef")) as BPItemDefinition;

            return null;
        }
    }
}

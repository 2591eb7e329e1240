/*
 * Creates an interface unless FindChild from the reusable-element base already finds one, which is
 * then returned unchanged and not renamed. A new interface uses the common template with this
 * element's profile and stereotype names, and is then named.
 */
using System.Collections.Generic;
using SOLNONEX.Innovator.API.icw2bp;
using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.API.icw2meta;
using SOLNONEX.Innovator.Plugins.BPMNImport.Extensions;

namespace SOLNONEX.Innovator.Plugins.BPMNImport.Model
{
	internal class BPMEInterface : BpmeReusableElement
	{
		public BPMEInterface(List<XmlProperty> lProperties) : base(lProperties)
		{
		}

		internal override ELElement CreateChild(
			BPMNImportModelElementFactory bpmeFactory, ELContainerAble ohContainer)
		{
			ELElement child = FindChild(bpmeFactory, ohContainer, typeof(BPInterface));
			if (child != null)
			{
				return child;
			}

			MMCreateTemplate template = bpmeFactory.GetTemplate(typeof(BPInterface),
				(int)K_BP_INTERFACE_TYPE.BP_INTERFACE_COMMON, Profilename, Stereotypename);
			var ohInterface = BPInterfaceHelper.Create(ohContainer.Context, template, ohContainer);
			SetName(ohInterface, bpmeFactory);

			return ohInterface;
		}
	}
}

using System;
using System.Collections.Generic;
using SOLNONEX.Innovator.API.icw2bp;
using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.API.icw2meta;
using SOLNONEX.Innovator.Plugins.BPMNImport.Extensions;

namespace SOLNONEX.Innovator.Plugins.BPMNImport.Model
{
    /// <summary>
    /// Imports an item definition, reusing any BPItemDefinition that FindChild already finds.
    /// </summary>
    internal class BPMEItemDefinition : BpmeReusableElement
    {
		public BPMEItemDefinition(List<XmlProperty> lProperties) : base(lProperties)
		{
		}


		internal override ELElement CreateChild(BPMNImportModelElementFactory bpmeFactory, ELContainerAble ohContainer)
		{
			var child = FindChild(bpmeFactory, ohContainer, typeof(BPItemDefinition));
			if (child != null)
			{
				return child;
			}

			MMCreateTemplate template = bpmeFactory.GetTemplate(typeof(BPItemDefinition),
				(int)K_BP_ITEMDEFINITION_TYPE.BP_ITEMDEFINITION_TYPE_COMMON, Profilename, Stereotypename);
			var ohItemDef = BPItemDefinitionHelper.Create(ohContainer.Context, template, ohContainer);

			SetName(ohItemDef, bpmeFactory);
			//We need to rename it to the structure ID given to us.
			bool isCollection = false;
			// isCollection is applied only when the attribute is present.
			if(LookupBooleanAttribute("isCollection", ref isCollection))
            {
				ohItemDef.IsCollection = isCollection;
            }
			// ItemKind starts as NONE. It changes only for the exact, case-sensitive values
			// "Information" and "Physical".
			ohItemDef.ItemKind = K_BP_ITEM_KIND.BP_ITEM_KIND_NONE;
			var itemKindValue = LookupAttribute("itemKind");
			if (!string.IsNullOrEmpty(itemKindValue))
			{
				if (itemKindValue.Equals("Information")) {
					ohItemDef.ItemKind = K_BP_ITEM_KIND.BP_ITEM_KIND_INFORMATION;
				}
				else if (itemKindValue.Equals("Physical")) {
					ohItemDef.ItemKind = K_BP_ITEM_KIND.BP_ITEM_KIND_PHYSICAL;
				}
				//else: NONE -> Models above Version 4.4(ish) only support INFORMATION.
			}

			var structureId = LookupAttribute("structureRef");
			if (string.IsNullOrEmpty(structureId))
			{
				return ohItemDef;
			}
			else
            {
				//ICM does not allow \/: and some others in the name
				//We still use the attribute if possible, as it allows to easily keep items unique without
				//extensive renaming and unique-checking
				//ICManaged DataStructure's have no namespace. BPMN does, so we remove it.
				var index = structureId.LastIndexOf('.');
				// Keeps only the part after the last dot, e.g. "types.Order" becomes "Order". A
				// value without a dot is used whole.
				if (index != -1)
				{
					structureId = structureId.Substring(index + 1);
				}
				try
				{
					//Using this to replace illegal characters
					ohItemDef.SetUniqueName(structureId);
				}
				catch (Exception ex)
                {
					// A failed rename is only logged, and the item keeps the name given by
					// SetName.
					bpmeFactory.LogWarning(ohItemDef, string.Format(NlsBPMNImport.BPMNRenameFailed,
						ohItemDef.MetaName, ohItemDef.DisplayName, structureId, ex.Message));
				}

				return ohItemDef;
			}
		}
    }
}

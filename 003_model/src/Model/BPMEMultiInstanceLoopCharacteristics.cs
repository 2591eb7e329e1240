/*
 * Marks the containing activity as multi-instance and copies the optional isSequential flag. The
 * activity's existing loop characteristics are returned as the element for this BPMN child.
 */
using System.Collections.Generic;
using System.Xml.Schema;
using SOLNONEX.Innovator.API.icw2bp;
using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.API.icw2meta;
using SOLNONEX.Innovator.Plugins.BPMNImport.Extensions;

namespace SOLNONEX.Innovator.Plugins.BPMNImport.Model
{
	internal class BPMEMultiInstanceLoopCharacteristics : BPMNModelElement
	{
		public BPMEMultiInstanceLoopCharacteristics(List<XmlProperty> lProperties) : base(lProperties)
		{
			this.LProperties = lProperties;
		}

		internal override ELElement CreateChild(BPMNImportModelElementFactory bpmeFactory, ELContainerAble ohContainer)
		{
			if (ohContainer is BPActivityNode activity)
			{
				activity.LoopCharxType = K_BP_ACTIVITY_LOOPCHARX_TYPE.K_MIL;
				bool bVal = default;
				// Keeps the activity's current sequential setting when the attribute is missing or
				// unreadable.
				if (LookupBooleanAttribute("isSequential", ref bVal)) activity.MultiLoopIsSequential = bVal;

				return activity.LoopCharacteristics;
			}

			// A container that is not an activity creates nothing.
			return null;
		}
	}
}

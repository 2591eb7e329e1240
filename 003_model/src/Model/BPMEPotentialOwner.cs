/*
 * Marks the activity resource from the human performer base as a potential owner.
 */
using System.Collections.Generic;
using System.Xml.Schema;
using SOLNONEX.Innovator.API.icw2bp;
using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.API.icw2meta;
using SOLNONEX.Innovator.Plugins.BPMNImport.Extensions;

namespace SOLNONEX.Innovator.Plugins.BPMNImport.Model
{
	internal class BpmePotentialOwner : BpmeHumanPerformer
	{
		public BpmePotentialOwner(List<XmlProperty> lProperties) : base(lProperties)
		{
		}

		internal override void SetElemProperties(BPMNImportModelElementFactory bpmeFactory)
		{
			// The base runs first, so the potential-owner type is the last one set here and stays
			// in place; nothing is set without an activity resource.
			base.SetElemProperties(bpmeFactory);

			if (BpActivityResource != null)
				BpActivityResource.ResourceType = K_BP_ACTIVITYRESOURCE_TYPE.K_POTENTIALOWNER;
		}

	}
}

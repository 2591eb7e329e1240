/*
 * Copies the minimum and maximum multiplicity attributes onto the participant that contains this
 * element. CreateChild only records that participant, and SetElemProperties later writes the
 * bounds.
 */
using System.Collections.Generic;
using System.Xml.Schema;
using SOLNONEX.Innovator.API.icw2bp;
using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.API.icw2meta;
using SOLNONEX.Innovator.Plugins.BPMNImport.Extensions;

namespace SOLNONEX.Innovator.Plugins.BPMNImport.Model
{
	internal class BPMEParticipantMultiplicity : BPMNModelElement
	{
		private BPParticipant _ohParticipant;

		public BPMEParticipantMultiplicity(List<XmlProperty> lProperties) : base(lProperties)
		{
			this.LProperties = lProperties;
		}

		internal override ELElement CreateChild(BPMNImportModelElementFactory bpmeFactory, ELContainerAble ohContainer)
		{
			_ohParticipant = ohContainer as BPParticipant;
			// No element is created; a container that is not a participant leaves the field null,
			// so nothing is written later.
			return null;
		}

		internal override void SetElemProperties(BPMNImportModelElementFactory bpmeFactory)
		{
			base.SetElemProperties(bpmeFactory);

			if (_ohParticipant != null)
			{
				var lower = LookupAttribute("minimum");
				var upper = LookupAttribute("maximum");

				// The bounds are stored as text; missing or empty attributes leave the
				// participant's current values unchanged.
				if (!string.IsNullOrEmpty(upper)) _ohParticipant.Upper = upper;
				if (!string.IsNullOrEmpty(lower)) _ohParticipant.Lower = lower;
			}
		}

	}
}

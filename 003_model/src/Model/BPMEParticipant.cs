/*
 * Creates a participant under the given container, then uses processRef to connect the participant
 * with its process. The link goes both ways: the process's import element gets back-references,
 * and the created participant gets the created BPProcess.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Schema;
using SOLNONEX.Innovator.API.icw2bp;
using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.API.icw2meta;
using SOLNONEX.Innovator.Plugins.BPMNImport.Extensions;

namespace SOLNONEX.Innovator.Plugins.BPMNImport.Model
{
	internal class BPMEParticipant : BPMNModelElement
	{
		private BPParticipant _ohParticipant;
		/// <summary>
		/// Overrides the base class's sort level with a fixed value of 6.
		/// </summary>
		public override int SortLevel => 6;

		public BPMEParticipant(List<XmlProperty> lProperties) : base(lProperties)
		{
			this.LProperties = lProperties;
		}

		internal override ELElement CreateChild(BPMNImportModelElementFactory bpmeFactory, ELContainerAble ohContainer)
		{
			var tplParticipant = bpmeFactory.GetTemplate(typeof(BPParticipant), 0, Profilename, Stereotypename);
			_ohParticipant = BPParticipantHelper.Create(ohContainer.Context, tplParticipant, ohContainer);
			SetName(_ohParticipant, bpmeFactory);

			return _ohParticipant;
		}

		internal override void PreSetElemProperties(BPMNImportModelElementFactory bpmeFactory)
		{
			base.PreSetElemProperties(bpmeFactory);
			// Skipped when CreateChild never ran for this element.
			if (_ohParticipant == null) return;
			
			// Lookup returns the import element for the id, while LookupRef below returns the
			// created model element; both use the same processRef id.
			if (bpmeFactory.Lookup(LookupAttribute("processRef")) is BPMEProcess bpmeProcessRef)
			{
				bpmeProcessRef.OhParticipant = _ohParticipant;
				bpmeProcessRef.Participant = this;
			}

			if (bpmeFactory.LookupRef(LookupAttribute("processRef")) is BPProcess bpProcessRef)
			{
				_ohParticipant.Process = bpProcessRef;
			}
		}

		/// <summary>
		/// Returns null when processRef is missing or does not name a process element.
		/// </summary>
		internal BPMEProcess GetReference(BPMNImportModelElementFactory bpmeFactory)
		{
			return bpmeFactory.Lookup(LookupAttribute("processRef")) as BPMEProcess;
		}
	}
}

/*
 * Adds a resource to a participant as a partner role or partner entity. The element's text names
 * the participant, and the containing element is the resource. The parent partner's tag decides
 * which list receives it.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Schema;
using SOLNONEX.Innovator.API.icw2bp;
using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.API.icw2meta;
using SOLNONEX.Innovator.API.icw2model;
using SOLNONEX.Innovator.Plugins.BPMNImport.Extensions;

namespace SOLNONEX.Innovator.Plugins.BPMNImport.Model
{
	internal class BPMEParticipantRef : BPMNModelElement
	{
		/// <summary>
		/// Participant id taken from the element's text through SetText.
		/// </summary>
		internal string Participant;
		private MERefAbleAsResource _ohRes;

		public BPMEParticipantRef(List<XmlProperty> lProperties) : base(lProperties)
		{
			this.LProperties = lProperties;
		}

		internal override ELElement CreateChild(BPMNImportModelElementFactory bpmeFactory, ELContainerAble ohContainer)
		{
			// The container is the resource to be added; it stays null if the container cannot act
			// as a resource.
			_ohRes = ohContainer as MERefAbleAsResource;

			return null;
		}

		internal override void SetElemProperties(BPMNImportModelElementFactory bpmeFactory)
		{
			base.SetElemProperties(bpmeFactory);

			// Stops silently if the participant, the resource or a BPMEPartner parent is missing.
			if (!(bpmeFactory.LookupRef(Participant) is BPParticipant ohParticipant)) return;
			if (_ohRes == null) return;
			if (!(Parent is BPMEPartner ohParent)) return;

			if (ohParent.Tag == BPMNSchema.BPMNPartnerRole.Name)
			{
				// The list is read, extended and written back, and a resource already present is
				// skipped, so repeated references add it only once.
				var roles = ohParticipant.GetPartnerRole<MERefAbleAsResource>();
				if (roles.Contains(_ohRes)) return;

				roles.Add(_ohRes);
				ohParticipant.SetPartnerRole(roles);
				return;
			}

			if (ohParent.Tag == BPMNSchema.BPMNPartnerEntity.Name)
			{
				var resources = ohParticipant.GetPartnerEntity<MERefAbleAsResource>();
				if (resources.Contains(_ohRes)) return;

				resources.Add(_ohRes);
				ohParticipant.SetPartnerEntity(resources);
			}
		}

		internal override void SetText(string txt) => Participant = txt;
	}
}

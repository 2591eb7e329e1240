/*
 * Base for flow nodes such as gateways. After the inherited nested content, it writes one incoming
 * child per incoming link and one outgoing child per outgoing link, each holding the link's unique
 * id as text.
 */
using System.Xml;

using SOLNONEX.Innovator.API.icw2bp;
using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.Plugins.BPMNExport.Utilities;

namespace SOLNONEX.Innovator.Plugins.BPMNExport.Model
{
	internal abstract class BpmnFlowNode : BPMNFlowElement
	{
		#region Constructors

		/// <see cref="BPMNGateway.BPMNGateway(SOLNONEX.Innovator.API.icw2elem.ELElement)"/>
		protected BpmnFlowNode(ELElement ohElem) : base(ohElem)
		{
		}

		#endregion Constructors

		#region Public Methods

		/// <see cref="BPMNModelElement.AddElement(XmlDocument, XmlElement)"/>
		internal override void AddElement(XmlDocument document, XmlElement elemSelf)
		{
			base.AddElement(document, elemSelf);

			// Elements that are not a BPSequenceFlowNode get only the base content.
			var ohBpSequenceFlow = MOh as BPSequenceFlowNode;
			if (ohBpSequenceFlow != null)
			{
				// All incoming entries come before all outgoing ones; for example, two incoming
				// links and one outgoing link yield incoming, incoming, outgoing.
				var incsLinks = Cache.Instance.GetList(ohBpSequenceFlow, K_VW2.BP_SEQUENCE_FLOW_NODE_HAS_BP_INCOMING);
				foreach (var incLinks in incsLinks)
				{
					var incElement = document.CreateElement(Namespace.BPMN.Prefix, "incoming", Namespace.BPMN.URI);
					incElement.InnerText = Cache.Instance.GetUniqueId(incLinks);
					elemSelf.AppendChild(incElement);
				}

				var outsLinks = Cache.Instance.GetList(ohBpSequenceFlow, K_VW2.BP_SEQUENCE_FLOW_NODE_HAS_BP_OUTGOING);
				foreach (var outLinks in outsLinks)
				{
					var outElement = document.CreateElement(Namespace.BPMN.Prefix, "outgoing", Namespace.BPMN.URI);
					outElement.InnerText = Cache.Instance.GetUniqueId(outLinks);
					elemSelf.AppendChild(outElement);
				}
			}
		}

		#endregion Public Methods
	}
}

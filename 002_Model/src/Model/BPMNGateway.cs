/*
 * Exports one business-process gateway as a BPMN gateway element. The constructor stores the
 * gateway type and the gateway's owned sequence flows. ElementTag maps the type to a tag name, and
 * AddAttributes writes the direction, the event-based settings and the default flow from this
 * stored state. GetOwnedFlows returns the stored flows.
 */
using System;
using System.Collections.Generic;
using System.Xml;

using SOLNONEX.Innovator.API.icw2bp;
using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.Plugins.BPMNExport.Extensions;
using SOLNONEX.Innovator.Plugins.BPMNExport.Utilities;

namespace SOLNONEX.Innovator.Plugins.BPMNExport.Model
{
	/// <summary>
	/// BPMN model element that represents an business process gateway.
	/// Represents BP_GATEWAY_ELEMENT elements.
	/// </summary>
	internal class BPMNGateway : BpmnFlowNode
	{
		#region Attributes

		/// <see cref="BPGateway.GatewayType"/>
		private readonly K_BP_GATEWAY_TYPE _gatewayType;

		/// <summary>
		/// The outgoing sequence flows.
		/// </summary>
		private readonly List<BPSequenceFlow> _lFlows;

		#endregion Attributes

		#region Constructors

		/// <see cref="BpmnFlowNode(ELElement)"/>
		public BPMNGateway(ELElement ohElem)
			: base(ohElem)
		{
			var ohBpGateway = MOh as BPGateway;

			_gatewayType = (K_BP_GATEWAY_TYPE)Cache.Instance.GetInt(ohBpGateway, K_CW2.BP_GATEWAY_TYPE);

			_lFlows = new List<BPSequenceFlow>();

			// Only BPSequenceFlow items are kept, so _lFlows holds just the flows that
			// AddAttributes scans for a default and that GetOwnedFlows returns.
			foreach (var item in Cache.Instance.GetList(ohBpGateway, K_VW2.BP_EVENT_NODE_OWNS_BP_SEQUENCE_FLOW))
			{
				var sequenceFlow = item as BPSequenceFlow;
				if (sequenceFlow != null)
					_lFlows.Add(sequenceFlow);
			}
		}

		#endregion Constructors

		#region Properties

		/// <see cref="BPMNModelElement.ElementTag"/>
		internal override string ElementTag
		{
			get
			{
				var result = "unknown gateway type";
				switch (_gatewayType)
				{
					case K_BP_GATEWAY_TYPE.COMPLEX:
						result = "complexGateway";
						break;
					// All three event-based variants share one tag; the eventGatewayType attribute
					// written in AddAttributes tells them apart.
					case K_BP_GATEWAY_TYPE.EVENT_BASED_EXCLUSIVE_INSTANTIATING:
						result = "eventBasedGateway";
						break;
					case K_BP_GATEWAY_TYPE.EVENT_BASED_ONE_EVENT:
						result = "eventBasedGateway";
						break;
					case K_BP_GATEWAY_TYPE.EVENT_BASED_PARALLEL_INSTANTIATING:
						result = "eventBasedGateway";
						break;
					case K_BP_GATEWAY_TYPE.EXCLUSIVE:
						result = "exclusiveGateway";
						break;
					case K_BP_GATEWAY_TYPE.INCLUSIVE:
						result = "inclusiveGateway";
						break;
					case K_BP_GATEWAY_TYPE.PARALLEL:
						result = "parallelGateway";
						break;
					// An UNDEFINED gateway is exported as exclusive, and the default-flow rule in
					// AddAttributes treats it the same way.
					case K_BP_GATEWAY_TYPE.UNDEFINED:
						result = "exclusiveGateway";
						break;
					default:
						// A type value outside the listed cases throws here instead of producing a
						// placeholder tag.
						throw new ArgumentOutOfRangeException();
				}
				return result;
			}
		}

		protected override int SortLevel => 4;

		#endregion Properties

		#region Public Methods

		internal override void AddAttributes(XmlDocument document, XmlElement elemSelf)
		{
			// When the element is not a BPGateway, this returns without calling
			// base.AddAttributes, so no shared attributes are written.
			var ohBPGateway = MOh as BPGateway;
			if (ohBPGateway == null)
				return;

			var direction = (K_BP_GATEWAY_DIRECTION)Cache.Instance.GetInt(ohBPGateway, K_CW2.BP_GATEWAY_DIRECTION);
			// Enum ToString writes the member name of the direction value.
			elemSelf.SetAttribute("gatewayDirection", direction.ToString());

			string eventGatewayType = null;
			switch (_gatewayType)
			{
				case K_BP_GATEWAY_TYPE.EVENT_BASED_EXCLUSIVE_INSTANTIATING:
					eventGatewayType = "Exclusive";
					break;
				case K_BP_GATEWAY_TYPE.EVENT_BASED_ONE_EVENT:
					eventGatewayType = "Exclusive";
					break;
				case K_BP_GATEWAY_TYPE.EVENT_BASED_PARALLEL_INSTANTIATING:
					eventGatewayType = "Parallel";
					break;
			}

			if (eventGatewayType != null)
			{
				elemSelf.SetAttribute("eventGatewayType", eventGatewayType);
				// instantiate is written only when the flag is set, so whenever it appears its
				// value is "true".
				if (ohBPGateway.IsInstantiateEventBasedGateway)
					elemSelf.SetAttribute("instantiate", ohBPGateway.IsInstantiateEventBasedGateway.ToString().ToLower());
			}

			if (_gatewayType == K_BP_GATEWAY_TYPE.INCLUSIVE || _gatewayType == K_BP_GATEWAY_TYPE.UNDEFINED || _gatewayType == K_BP_GATEWAY_TYPE.COMPLEX || _gatewayType == K_BP_GATEWAY_TYPE.EXCLUSIVE)
			{
				// For example, an EXCLUSIVE gateway with a direction other than MIXED, whose
				// second owned flow is flagged as the default, gets default set to that flow's id.
				// A MIXED gateway gets no default attribute.
				if (!K_BP_GATEWAY_DIRECTION.MIXED.Equals(direction))
				{
					foreach (var flow in _lFlows)
					{
						if (Cache.Instance.Is(flow, K_CW2.BP_DEFAULT_SEQUENCE_FLOW))
						{
							elemSelf.SetAttribute("default", Cache.Instance.GetUniqueId(flow));
							// Stopping here keeps only the first flagged flow when several flows
							// are flagged.
							break;
						}
					}
				}
			}

			base.AddAttributes(document, elemSelf);
		}

		internal override List<ELElement> GetOwnedFlows()
		{
			// Copies the flows into a new list, so changing the result leaves _lFlows untouched.
			var result = new List<ELElement>();
			foreach (var flow in _lFlows)
			{
				result.Add(flow);
			}

			return result;
		}
		#endregion Public Methods
	}
}

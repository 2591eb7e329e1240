/*
 * Creates a gateway from a BPMN gateway element. The XML element name selects the gateway kind,
 * and for event-based gateways the eventGatewayType attribute does too. That kind chooses the
 * creation template and is then set on the new gateway, with extra attributes applied per kind.
 * The gateway is kept so that SetElemProperties can later mark the sequence flow named by the
 * default attribute as the default flow; that flow must be resolvable through LookupRef by then.
 */
using System.Collections.Generic;
using SOLNONEX.Innovator.API.icw2bp;
using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.Plugins.BPMNImport.Extensions;

namespace SOLNONEX.Innovator.Plugins.BPMNImport.Model
{
    internal class BPMEGateway : BPMNModelElement
    {
        private readonly string _identifier;
        private BPGateway _ohGateway;

        /// <summary>
        /// The sort level is 11, higher than lane sets (8) and lanes (9) in this model.
        /// </summary>
        public override int SortLevel => 11;
        
        public BPMEGateway(string identifier, List<XmlProperty> lProperties) : base(lProperties)
        {
            _identifier = identifier;
            LProperties = lProperties;
        }

        internal override ELElement CreateChild(BPMNImportModelElementFactory bpmeFactory, ELContainerAble ohContainer)
        {
            var eventBasedGatewayType = LookupAttribute("eventGatewayType");

            // For example, "eventBasedGateway" with eventGatewayType "Parallel" gives
            // BP_GATEWAY_EVENT_PARALLEL, the same element without the attribute gives
            // BP_GATEWAY_EVENT_BASED, and an unlisted element name gives the generic kind.
            K_BP_GATEWAY_TYPE gatewayType = _identifier switch
            {
                "gateway" => K_BP_GATEWAY_TYPE.BP_GATEWAY_GENERIC,
                "exclusiveGateway" => K_BP_GATEWAY_TYPE.BP_GATEWAY_XOR,
                "inclusiveGateway" => K_BP_GATEWAY_TYPE.BP_GATEWAY_OR,
                "parallelGateway" => K_BP_GATEWAY_TYPE.BP_GATEWAY_AND,
                "complexGateway" => K_BP_GATEWAY_TYPE.BP_GATEWAY_COMPLEX,
                "eventBasedGateway" => eventBasedGatewayType switch
                {
                    "Parallel" => K_BP_GATEWAY_TYPE.BP_GATEWAY_EVENT_PARALLEL,
                    "Exclusive" => K_BP_GATEWAY_TYPE.BP_GATEWAY_EVENT_EXCLUSIVE,
                    _ => K_BP_GATEWAY_TYPE.BP_GATEWAY_EVENT_BASED
                },
                _ => K_BP_GATEWAY_TYPE.BP_GATEWAY_GENERIC
            };

			var template = bpmeFactory.GetTemplate(typeof(BPGateway),
				(int)gatewayType, Profilename, Stereotypename);

			_ohGateway = BPGatewayHelper.Create(ohContainer.Context, template, ohContainer);

			SetName(_ohGateway, bpmeFactory);

			switch (_identifier)
			{
				case "gateway":
				case "inclusiveGateway":
				case "parallelGateway":
				case "complexGateway":
					_ohGateway.GatewayType = gatewayType;
					break;
				case "eventBasedGateway":
					_ohGateway.GatewayType = gatewayType;
					bool instantiate = false;
					// The flag is written only when LookupBooleanAttribute reports that it found
					// the attribute.
					if (LookupBooleanAttribute("instantiate", ref instantiate))
					{
						_ohGateway.IsInstantiateEventBasedGateway = instantiate;
					}
					break;
				case "exclusiveGateway":
					_ohGateway.GatewayType = gatewayType;
					// A BPGateway_GatewayType attribute overrides the XOR kind. If TryParse fails,
					// gt holds the enum's default value, and that value is still assigned.
					var gtAttValue = LookupAttribute("BPGateway_GatewayType");
					if (gtAttValue != null)
                    {
						System.Enum.TryParse(gtAttValue, out K_BP_GATEWAY_TYPE gt);
						_ohGateway.GatewayType = gt;
                    }
					bool dynamicHandling = false;
					if (LookupBooleanAttribute("BPGateway_IsGatewayDirectionDynamic", ref dynamicHandling))
					{
						_ohGateway.IsGatewayDirectionDynamic = dynamicHandling;
					}

					break;
			}

			return _ohGateway;
		}

        internal override void SetElemProperties(BPMNImportModelElementFactory bpmeFactory)
        {
            base.SetElemProperties(bpmeFactory);
            if (_ohGateway != null)
            {
                // The default attribute names the default sequence flow; if it does not resolve to
                // a BPSequenceFlow, nothing is changed.
                var bpmneGateway = bpmeFactory.LookupRef(LookupAttribute("default")) as BPSequenceFlow;
                if (bpmneGateway != null)
                {
                    bpmneGateway.IsDefault = true;
                }
            }
        }
    }
}

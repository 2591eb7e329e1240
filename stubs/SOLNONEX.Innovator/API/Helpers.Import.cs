// Stand-in for the host's create helpers: each creates an element of its type from a create template, in its container
// (a flow: from its source to its target, owned by the source's owner), with the template's stereotype.
using System.Collections.Generic;
using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.API.icw2meta;
using SOLNONEX.Innovator.API.srv;

namespace SOLNONEX.Innovator.API.icw2bc
{
    public partial class BCExpressionHelper
    {
        public static BCExpression Create(SrvContext context, MMCreateTemplate template, ELElement container) => CreateHelper.Create<BCExpression>(context, template, container);
    }

    public partial class BCPropertyHelper
    {
        public static BCProperty Create(SrvContext context, MMCreateTemplate template, ELElement container) => CreateHelper.Create<BCProperty>(context, template, container);
    }
}

namespace SOLNONEX.Innovator.API.icw2bp
{
    public partial class BPActivityResourceHelper
    {
        public static BPActivityResource Create(SrvContext context, MMCreateTemplate template, ELElement container) => CreateHelper.Create<BPActivityResource>(context, template, container);
    }

    public partial class BPArtifactHelper
    {
        public static BPArtifact Create(SrvContext context, MMCreateTemplate template, ELElement container) => CreateHelper.Create<BPArtifact>(context, template, container);
    }

    public partial class BPCollaborationHelper
    {
        public static BPCollaboration Create(SrvContext context, MMCreateTemplate template, ELElement container) => CreateHelper.Create<BPCollaboration>(context, template, container);
    }

    public partial class BPConditionalEventDefinitionHelper
    {
        public static BPConditionalEventDefinition Create(SrvContext context, MMCreateTemplate template, ELElement container) => CreateHelper.Create<BPConditionalEventDefinition>(context, template, container);
    }

    public partial class BPDataObjectHelper
    {
        public static BPDataObject Create(SrvContext context, MMCreateTemplate template, ELElement container) => CreateHelper.Create<BPDataObject>(context, template, container);
    }

    public partial class BPDataStoreHelper
    {
        public static BPDataStore Create(SrvContext context, MMCreateTemplate template, ELElement container) => CreateHelper.Create<BPDataStore>(context, template, container);
    }

    public partial class BPErrorHelper
    {
        public static BPError Create(SrvContext context, MMCreateTemplate template, ELElement container) => CreateHelper.Create<BPError>(context, template, container);
    }

    public partial class BPEscalationHelper
    {
        public static BPEscalation Create(SrvContext context, MMCreateTemplate template, ELElement container) => CreateHelper.Create<BPEscalation>(context, template, container);
    }

    public partial class BPEventDefinitionHelper
    {
        public static BPEventDefinition Create(SrvContext context, MMCreateTemplate template, ELElement container) => CreateHelper.Create<BPEventDefinition>(context, template, container);
    }

    public partial class BPEventNodeHelper
    {
        public static BPEventNode Create(SrvContext context, MMCreateTemplate template, ELElement container) => CreateHelper.Create<BPEventNode>(context, template, container);
    }

    public partial class BPGatewayHelper
    {
        public static BPGateway Create(SrvContext context, MMCreateTemplate template, ELElement container) => CreateHelper.Create<BPGateway>(context, template, container);
    }

    public partial class BPGlobalTaskHelper
    {
        public static BPGlobalTask Create(SrvContext context, MMCreateTemplate template, ELElement container) => CreateHelper.Create<BPGlobalTask>(context, template, container);
    }

    public partial class BPGlobalTaskResourceHelper
    {
        public static BPGlobalTaskResource Create(SrvContext context, MMCreateTemplate template, ELElement container) => CreateHelper.Create<BPGlobalTaskResource>(context, template, container);
    }

    public partial class BPGroupArtifactHelper
    {
        public static BPGroupArtifact Create(SrvContext context, MMCreateTemplate template, ELElement container) => CreateHelper.Create<BPGroupArtifact>(context, template, container);
    }

    public partial class BPInterfaceHelper
    {
        public static BPInterface Create(SrvContext context, MMCreateTemplate template, ELElement container) => CreateHelper.Create<BPInterface>(context, template, container);
    }

    public partial class BPItemDefinitionHelper
    {
        public static BPItemDefinition Create(SrvContext context, MMCreateTemplate template, ELElement container) => CreateHelper.Create<BPItemDefinition>(context, template, container);
    }

    public partial class BPLaneHelper
    {
        public static BPLane Create(SrvContext context, MMCreateTemplate template, ELElement container) => CreateHelper.Create<BPLane>(context, template, container);
    }

    public partial class BPLaneSetHelper
    {
        public static BPLaneSet Create(SrvContext context, MMCreateTemplate template, ELElement container) => CreateHelper.Create<BPLaneSet>(context, template, container);
    }

    public partial class BPMessageHelper
    {
        public static BPMessage Create(SrvContext context, MMCreateTemplate template, ELElement container) => CreateHelper.Create<BPMessage>(context, template, container);
    }

    public partial class BPOperationHelper
    {
        public static BPOperation Create(SrvContext context, MMCreateTemplate template, ELElement container) => CreateHelper.Create<BPOperation>(context, template, container);
    }

    public partial class BPParticipantHelper
    {
        public static BPParticipant Create(SrvContext context, MMCreateTemplate template, ELElement container) => CreateHelper.Create<BPParticipant>(context, template, container);
    }

    public partial class BPProcessHelper
    {
        public static BPProcess Create(SrvContext context, MMCreateTemplate template, ELElement container) => CreateHelper.Create<BPProcess>(context, template, container);
    }

    public partial class BPSignalHelper
    {
        public static BPSignal Create(SrvContext context, MMCreateTemplate template, ELElement container) => CreateHelper.Create<BPSignal>(context, template, container);
    }

    public partial class BPSubProcessHelper
    {
        public static BPSubProcess Create(SrvContext context, MMCreateTemplate template, ELElement container) => CreateHelper.Create<BPSubProcess>(context, template, container);
    }

    public partial class BPTaskNodeHelper
    {
        public static BPTaskNode Create(SrvContext context, MMCreateTemplate template, ELElement container) => CreateHelper.Create<BPTaskNode>(context, template, container);
    }

    public partial class BPTimerEventDefinitionHelper
    {
        public static BPTimerEventDefinition Create(SrvContext context, MMCreateTemplate template, ELElement container) => CreateHelper.Create<BPTimerEventDefinition>(context, template, container);
    }

    public partial class BPAssociationArtifactHelper
    {
        public static BPAssociationArtifact Create(SrvContext context, MMCreateTemplate template, ELElement source, ELElement target) => CreateHelper.Create<BPAssociationArtifact>(context, template, source, target);
    }

    public partial class BPDataIOAssociationHelper
    {
        public static BPDataIOAssociation Create(SrvContext context, MMCreateTemplate template, ELElement source, ELElement target) => CreateHelper.Create<BPDataIOAssociation>(context, template, source, target);
    }

    public partial class BPMessageFlowHelper
    {
        public static BPMessageFlow Create(SrvContext context, MMCreateTemplate template, ELElement source, ELElement target) => CreateHelper.Create<BPMessageFlow>(context, template, source, target);
    }

    public partial class BPSequenceFlowHelper
    {
        public static BPSequenceFlow Create(SrvContext context, MMCreateTemplate template, ELElement source, ELElement target) => CreateHelper.Create<BPSequenceFlow>(context, template, source, target);
    }

    public partial class BPSupportsRelHelper
    {
        public static BPSupportsRel Create(SrvContext context, MMCreateTemplate template, ELElement source, ELElement target) => CreateHelper.Create<BPSupportsRel>(context, template, source, target);
    }
}

namespace SOLNONEX.Innovator.API.icw2bsdia
{
    public partial class BSDiaHelper
    {
        public static BSDia Create(SrvContext context, MMCreateTemplate template, ELElement container) => CreateHelper.Create<BSDia>(context, template, container);
    }
}

namespace SOLNONEX.Innovator.API.icw2bs
{
    public partial class BSRegularStateHelper
    {
        public static BSRegularState Create(SrvContext context, MMCreateTemplate template, ELElement container) => CreateHelper.Create<BSRegularState>(context, template, container);
    }
}

namespace SOLNONEX.Innovator.API.icw2bpdia
{
    public partial class BPDiaHelper
    {
        public static BPDia Create(SrvContext context, MMCreateTemplate template, ELElement container) => CreateHelper.Create<BPDia>(context, template, container);
    }
}

namespace SOLNONEX.Innovator.API.icw2br
{
    public partial class BROrgUnitHelper
    {
        public static BROrgUnit Create(SrvContext context, MMCreateTemplate template, ELElement container) => CreateHelper.Create<BROrgUnit>(context, template, container);
    }

    public partial class BRPersonHelper
    {
        public static BRPerson Create(SrvContext context, MMCreateTemplate template, ELElement container) => CreateHelper.Create<BRPerson>(context, template, container);
    }

    public partial class BRResourceHelper
    {
        public static BRResource Create(SrvContext context, MMCreateTemplate template, ELElement container) => CreateHelper.Create<BRResource>(context, template, container);
    }

    public partial class BRResourceCLHelper
    {
        public static BRResourceCL Create(SrvContext context, MMCreateTemplate template, ELElement container) => CreateHelper.Create<BRResourceCL>(context, template, container);
    }

    public partial class BRRoleHelper
    {
        public static BRRole Create(SrvContext context, MMCreateTemplate template, ELElement container) => CreateHelper.Create<BRRole>(context, template, container);
    }

    public partial class BRTechnicalHelper
    {
        public static BRTechnical Create(SrvContext context, MMCreateTemplate template, ELElement container) => CreateHelper.Create<BRTechnical>(context, template, container);
    }
}

namespace SOLNONEX.Innovator.API.icw2class
{
    public partial class CLComponentHelper
    {
        public static CLComponent Create(SrvContext context, MMCreateTemplate template, ELElement container) => CreateHelper.Create<CLComponent>(context, template, container);
    }
}

namespace SOLNONEX.Innovator.API.icw2gc
{
    public partial class GCConceptHelper
    {
        public static GCConcept Create(SrvContext context, MMCreateTemplate template, ELElement container) => CreateHelper.Create<GCConcept>(context, template, container);
    }
}

namespace SOLNONEX.Innovator.API.icw2model
{
    public partial class MECommentHelper
    {
        public static MEComment Create(SrvContext context, MMCreateTemplate template, ELElement container) => CreateHelper.Create<MEComment>(context, template, container);
    }

    public partial class MEPackageHelper
    {
        public static MEPackage Create(SrvContext context, MMCreateTemplate template, ELElement container) => CreateHelper.Create<MEPackage>(context, template, container);
    }
}

namespace SOLNONEX.Innovator.API.icw2elem
{
    public partial class CreateHelper
    {
        public static T Create<T>(SrvContext context, MMCreateTemplate template, ELElement container) where T : ELElement =>
            (T)Create(typeof(T), context, template, container);

        public static ELElement Create(System.Type type, SrvContext context, MMCreateTemplate template, ELElement container)
        {
            var element = ElementBase.Create(type, context, container);
            if (template?.Stereotype != null)
            {
                element.SetView(K_VW2.MMStereotype, new ELElement[] { template.Stereotype });
            }
            AddToContainerViews(element, container);
            return element;
        }

        public static T Create<T>(SrvContext context, MMCreateTemplate template, ELElement source, ELElement target) where T : ELElement
        {
            var element = Create<T>(context, template, source?.Owner);
            element.SetView(K_VW2.FROM, new[] { source });
            element.SetView(K_VW2.TO, new[] { target });
            if (element is icw2bp.BPDataIOAssociation) // owned and listed by its node; it writes the data (SOURCE2TARGET) or reads it (INPUT)
            {
                var node = source is icw2bp.BPItemAwareElement ? target : source;
                element.Owner = node;
                node.AddView(K_VW2.BP_ACTIVITY_INCOMING_ASSOCIATION_DATAOUTPUT_SOURCE, element);
                element.SetValue(K_CW2.K_CW2_GUIDEACTION_QTY, (int)(node == source ? K_BP_DATA_IOASSOC_DIRECTION.K_BP_DATA_IOA_SOURCE2TARGET : K_BP_DATA_IOASSOC_DIRECTION.INPUT));
            }
            if (element is icw2bp.BPSequenceFlow)
            {
                source.AddView(K_VW2.BP_SEQUENCE_FLOW_NODE_HAS_BP_OUTGOING, element);
                target.AddView(K_VW2.BP_SEQUENCE_FLOW_NODE_HAS_BP_INCOMING, element);
                if (source is icw2bp.BPGateway)
                {
                    source.AddView(K_VW2.BP_EVENT_NODE_OWNS_BP_SEQUENCE_FLOW, element);
                }
            }
            return element;
        }

        /// <summary>Lists the new element where the host lists the content of its container: a flow node among the flow
        /// elements of its process or sub-process (and in its lane), a (concrete) data object among the data objects, a lane set
        /// among the lanes of the process, a lane in its lane set.</summary>
        private static void AddToContainerViews(ELElement element, ELElement container)
        {
            var owner = container;
            while (owner is icw2bp.BPLane || owner is icw2bp.BPLaneSet)
            {
                owner = owner.Owner;
            }
            switch (element)
            {
                case icw2bp.BPSequenceFlowNode _ when owner is icw2bp.BPFlowElementContainer:
                    owner.AddView(K_VW2.BpFlowElementContainerFlowElementRef, element);
                    (container as icw2bp.BPLane)?.AddView(K_VW2.kVW2_ITERATE_GROUPING_ELEMENT_RES_LANE, element);
                    break;
                case icw2bp.BPDataObject dataObject when owner is icw2bp.BPFlowElementContainer:
                    dataObject.DataObjectType = K_BP_DATA_OBJECT_TYPE.K_BP_DO_CONCRETE; // a new data object is a concrete one
                    owner.AddView(K_VW2.BpBpdObjectToObjectChildrenDataObjectRefConnection, element);
                    break;
                case icw2bp.BPLaneSet _ when owner != null:
                    owner.AddView(K_VW2.BpBpdProcessObjectToLaneChildrenRefConnection, element);
                    break;
                case icw2bp.BPLane _:
                    container?.AddView(container is icw2bp.BPLane ? K_VW2.kVW2_CHILD_LANE : K_VW2.kVW2_VISUALIZED_RESOURCELANE_LEAF, element);
                    break;
            }
        }
    }
}

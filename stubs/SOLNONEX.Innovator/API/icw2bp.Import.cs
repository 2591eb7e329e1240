// Stand-in for the host's BPMN element members (namespace icw2bp) that the BPMN import reads and writes.
using System.Collections.Generic;
using System.Linq;
using SOLNONEX.Innovator.API.icw2bc;
using SOLNONEX.Innovator.API.icw2bpdia;
using SOLNONEX.Innovator.API.icw2br;
using SOLNONEX.Innovator.API.icw2bs;
using SOLNONEX.Innovator.API.icw2bsdia;
using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.API.icw2meta;
using SOLNONEX.Innovator.API.icw2model;
using SOLNONEX.Innovator.API.icw2pres;

namespace SOLNONEX.Innovator.API.icw2bp
{
    public partial interface BPFlowElement
    {
        /// <summary>The nearest container of flow elements (process or sub-process) that owns the element.</summary>
        BPFlowElementContainer FlowElementContainer => GetOwnerTransitive<BPFlowElementContainer>().FirstOrDefault();

        /// <summary>The topmost container of flow elements (the process).</summary>
        BPFlowElementContainer TopFlowElementContainer
        {
            get
            {
                BPFlowElementContainer top = null;
                for (ELElement owner = Owner; owner != null; owner = owner.Owner)
                {
                    if (owner is BPFlowElementContainer c)
                    {
                        top = c;
                    }
                }
                return top;
            }
        }

        /// <summary>The lanes whose grouped elements (K_VW2.kVW2_ITERATE_GROUPING_ELEMENT_RES_LANE) hold the element.</summary>
        List<BPLane> Lane => Context.Elements.OfType<BPLane>().Where(x => x.GetView(K_VW2.kVW2_ITERATE_GROUPING_ELEMENT_RES_LANE).Contains(this)).ToList();

        void AssignToLane(BPLane lane)
        {
            if (lane != null && !Lane.Contains(lane))
            {
                lane.AddView(K_VW2.kVW2_ITERATE_GROUPING_ELEMENT_RES_LANE, this);
            }
        }

        List<BPLane> GetLaneAssigned() => Lane;
    }

    public partial interface BPSequenceFlowNode
    {

        List<BPSequenceFlow> GetIncomingSequenceFlow() => Context.Elements.OfType<BPSequenceFlow>().Where(x => Equals(x.Target, this)).ToList();
    }

    public partial interface BPActivityNode
    {
        bool IsForCompensation { get => this.GetValue<bool>(K_CW2.BP_ACTIVITYNODE_FORCOMPENSATION); set => this.SetValue(K_CW2.BP_ACTIVITYNODE_FORCOMPENSATION, value); }
        string CompletionQuantity { get => this.GetValue<string>(K_CW2.BP_ACTIVITYNODE_COMPLETIONQUANTITY); set => this.SetValue(K_CW2.BP_ACTIVITYNODE_COMPLETIONQUANTITY, value); }
        string StartQuantity { get => this.GetValue<string>(K_CW2.BP_ACTIVITYNODE_STARTQUANTITY); set => this.SetValue(K_CW2.BP_ACTIVITYNODE_STARTQUANTITY, value); }
        int ExecutionTime { get => this.Prop<int>(); set => this.Prop(value); }
        int FrequencyPerYear { get => this.Prop<int>(); set => this.Prop(value); }
        int CostsPerExecution { get => this.Prop<int>(); set => this.Prop(value); }
        int MeanLoopNumber { get => this.Prop<int>(); set => this.Prop(value); }
        K_BP_ACTIVITY_LOOPCHARX_TYPE LoopCharxType { get => (K_BP_ACTIVITY_LOOPCHARX_TYPE)this.GetValue<int>(K_CW2.BP_ACTIVITY_LOOPCHARX_TYPE); set => this.SetValue(K_CW2.BP_ACTIVITY_LOOPCHARX_TYPE, (int)value); }
        bool MultiLoopIsSequential { get => this.Prop<bool>(); set => this.Prop(value); }
        string StdLoopMaximum { get => this.Prop<string>(); set => this.Prop(value); }
        bool StdLoopTestBefore { get => this.Prop<bool>(); set => this.Prop(value); }
    }

    public partial interface BPTaskNode
    {
        List<DRDecision> UsedDecision { get => this.PropList<DRDecision>(); set => this.Prop(value); }
        K_BP_TASKNODE_TYPE TaskType { get => (K_BP_TASKNODE_TYPE)this.GetValue<int>(K_CW2.CA_P_BP_TASK_TYPE); set => this.SetValue(K_CW2.CA_P_BP_TASK_TYPE, (int)value); }
        BPCallAbleProcessElement CallAbleProcessElement { get => this.GetView(K_VW2.REFERENCEDPROCESS).OfType<BPCallAbleProcessElement>().FirstOrDefault(); set => this.SetView(K_VW2.REFERENCEDPROCESS, value == null ? new ELElement[0] : new ELElement[] { value }); }
        BPDiaProcessViewNode CalledMasterProcessViewNode => (CallAbleProcessElement as BPProcess)?.MasterProcessViewNode;
        List<BPDataObject> GetDataInput() => GetOwnedElement<BPDataObject>().Where(x => x.DataObjectType == K_BP_DATA_OBJECT_TYPE.DATA_INPUT).ToList();
        List<BPDataObject> GetDataOutput() => GetOwnedElement<BPDataObject>().Where(x => x.DataObjectType == K_BP_DATA_OBJECT_TYPE.DATA_OUTPUT).ToList();
    }

    public partial interface BPSubProcess
    {
        List<BPDataObject> GetDataObject() => GetOwnedElement<BPDataObject>();
    }

    public partial interface BPFlowElementContainer
    {
        /// <summary>Orders the owned elements as given; the others follow.</summary>
        void SortContents<T>(List<T> order) where T : ELElement
        {
            var owned = this.GetView(K_VW2.OWNEDELEMENT);
            var sorted = order.Cast<ELElement>().Where(owned.Contains).Concat(owned.Where(x => !order.Contains((T)x))).ToList();
            owned.Clear();
            owned.AddRange(sorted);
        }
    }

    public partial interface BPEventNode
    {
        K_BP_EVENT_TYPE EventType { get => (K_BP_EVENT_TYPE)this.GetValue<int>(K_CW2.BP_EVENT_TYPE); set => this.SetValue(K_CW2.BP_EVENT_TYPE, (int)value); }
        K_BP_EVENTDEFINITION_TYPE EventDefinitionType { get => (K_BP_EVENTDEFINITION_TYPE)this.GetValue<int>(K_CW2.BP_EVENT_DEFINITION_TYPE); set => this.SetValue(K_CW2.BP_EVENT_DEFINITION_TYPE, (int)value); }
        bool IsParallelMultiple { get => this.GetValue<bool>(K_CW2.BP_PARALLEL_MULTIPLE); set => this.SetValue(K_CW2.BP_PARALLEL_MULTIPLE, value); }
        BPDataObject EventDataObject { get => this.Prop<BPDataObject>(); set => this.Prop(value); }
        int ExecutionTime { get => this.Prop<int>(); set => this.Prop(value); }
        int FrequencyPerYear { get => this.Prop<int>(); set => this.Prop(value); }
        int CostsPerExecution { get => this.Prop<int>(); set => this.Prop(value); }
        List<T> GetEventDefinition<T>() => this.GetView(K_VW2.BP_EVENT_TRIGGERS_BP_EVENT_DEFINITION_RELATIONSHIP).OfType<T>().ToList();
        void SetEventDefinition(List<BPEventDefinition> definitions) => this.SetView(K_VW2.BP_EVENT_TRIGGERS_BP_EVENT_DEFINITION_RELATIONSHIP, definitions);
        string GetTranslatedName(K_CW2 kind) => EventDefinitionType.ToString();
    }

    public partial interface BPEventDefinition
    {
        BPActivityNode ActivityNode { get => this.GetView(K_VW2.BP_EVENT_DEFINITION_HAS_BP_ACTIVITY).OfType<BPActivityNode>().FirstOrDefault(); set => this.SetView(K_VW2.BP_EVENT_DEFINITION_HAS_BP_ACTIVITY, value == null ? new ELElement[0] : new ELElement[] { value }); }
        BPError ErrorRef { get => this.GetView(K_VW2.BP_EVENT_DEFINITION_CALLS_BP_ERROR).OfType<BPError>().FirstOrDefault(); set => this.SetView(K_VW2.BP_EVENT_DEFINITION_CALLS_BP_ERROR, value == null ? new ELElement[0] : new ELElement[] { value }); }
        BPEscalation Escalation { get => this.GetView(K_VW2.BP_EVENT_DEFINITION_CALLS_BP_ESCALATION).OfType<BPEscalation>().FirstOrDefault(); set => this.SetView(K_VW2.BP_EVENT_DEFINITION_CALLS_BP_ESCALATION, value == null ? new ELElement[0] : new ELElement[] { value }); }
        BPMessage Message { get => this.GetView(K_VW2.BP_EVENT_DEFINITION_CALLS_BP_MESSAGE).OfType<BPMessage>().FirstOrDefault(); set => this.SetView(K_VW2.BP_EVENT_DEFINITION_CALLS_BP_MESSAGE, value == null ? new ELElement[0] : new ELElement[] { value }); }
        BPOperation Operation { get => this.GetView(K_VW2.BP_EVENT_DEFINITION_CALLS_BP_OPERATION).OfType<BPOperation>().FirstOrDefault(); set => this.SetView(K_VW2.BP_EVENT_DEFINITION_CALLS_BP_OPERATION, value == null ? new ELElement[0] : new ELElement[] { value }); }
        BPSignal Signal { get => this.GetView(K_VW2.BP_EVENT_DEFINITION_CALLS_SIGNAL).OfType<BPSignal>().FirstOrDefault(); set => this.SetView(K_VW2.BP_EVENT_DEFINITION_CALLS_SIGNAL, value == null ? new ELElement[0] : new ELElement[] { value }); }
        List<BPEventNode> EventNode => Context.Elements.OfType<BPEventNode>().Where(x => x.GetEventDefinition<BPEventDefinition>().Contains(this)).ToList();
    }

    public partial interface BPTimerEventDefinition
    {
        K_BP_TIME_EXPRESSION_TYPE TimeExpressionType { get => (K_BP_TIME_EXPRESSION_TYPE)this.GetValue<int>(K_CW2.BP_TIME_EXPRESSION_TYPE); set => this.SetValue(K_CW2.BP_TIME_EXPRESSION_TYPE, (int)value); }
    }

    public partial interface BPConditionalEventDefinition
    {
        void SetTerm(List<METerm> terms)
        {
            var list = this.PropList<METerm>("Term");
            list.Clear();
            list.AddRange(terms);
        }
    }

    public partial interface BPGateway
    {
        K_BP_GATEWAY_TYPE GatewayType { get => (K_BP_GATEWAY_TYPE)this.GetValue<int>(K_CW2.BP_GATEWAY_TYPE); set => this.SetValue(K_CW2.BP_GATEWAY_TYPE, (int)value); }
        K_BP_GATEWAY_DIRECTION GatewayDirection { get => (K_BP_GATEWAY_DIRECTION)this.GetValue<int>(K_CW2.BP_GATEWAY_DIRECTION); set => this.SetValue(K_CW2.BP_GATEWAY_DIRECTION, (int)value); }
        bool IsGatewayDirectionDynamic { get => this.Prop<bool>(); set => this.Prop(value); }
    }

    public partial interface BPSequenceFlow
    {
        BPSequenceFlowNode Source => this.GetView(K_VW2.FROM).FirstOrDefault() as BPSequenceFlowNode;
        BPSequenceFlowNode Target => this.GetView(K_VW2.TO).FirstOrDefault() as BPSequenceFlowNode;
        BPSequenceFlowNode SourceNode => Source;
        BPSequenceFlowNode TargetNode => Target;
        string ConditionExpression { get => this.GetValue<string>(K_CW2.BPSequenceFlow_Condition); set => this.SetValue(K_CW2.BPSequenceFlow_Condition, value); }
        BCExpression ConditionalExpression { get => this.GetView(K_VW2.BPSequenceFlow_Condition).OfType<BCExpression>().FirstOrDefault(); set => this.SetView(K_VW2.BPSequenceFlow_Condition, value == null ? new ELElement[0] : new ELElement[] { value }); }
        bool IsConditionReused { get => this.Prop<bool>(); set => this.Prop(value); }
        bool IsDefault { get => this.GetValue<bool>(K_CW2.BP_DEFAULT_SEQUENCE_FLOW); set => this.SetValue(K_CW2.BP_DEFAULT_SEQUENCE_FLOW, value); }
        bool IsImmediate { get => this.GetValue<bool>(K_CW2.BPSequenceFlow_IsImmediate); set => this.SetValue(K_CW2.BPSequenceFlow_IsImmediate, value); }
        string Probability { get => this.Prop<string>(); set => this.Prop(value); }

        /// <summary>Replaces the flow by a pair of link events (throw at the source, catch at the target).</summary>
        void SplitWithPairedLinkEvent() => Delete();
    }

    public partial interface BPMessageFlow
    {
        ELElement Source => this.GetView(K_VW2.FROM).FirstOrDefault();
        ELElement Target => this.GetView(K_VW2.TO).FirstOrDefault();
        BPMessage Message { get => this.GetView(K_VW2.kVW2_MESSAGE_REF).OfType<BPMessage>().FirstOrDefault(); set => this.SetView(K_VW2.kVW2_MESSAGE_REF, value == null ? new ELElement[0] : new ELElement[] { value }); }
        BPMessageSequenceFlowNode SourceInSequenceFlow { get => this.Prop<BPMessageSequenceFlowNode>(); set => this.Prop(value); }
    }

    public partial interface BPAssociationArtifact
    {
    }

    public partial interface BPArtifact
    {
    }

    public partial interface BPItemAwareElement
    {
        BPFlowElementContainer TopItemAwareElementContainer => TopFlowElementContainer;
        bool IsStateReused { get => this.Prop<bool>(); set => this.Prop(value); }
        string FindDlgName => DisplayName;
        string GetSInfoByVAttr(K_VATTR vattr) => this.Prop<string>(vattr.ToString());
    }

    public partial interface BPDataObject
    {
        bool IsCollection { get => this.GetValue<bool>(K_CW2.K_CW2_USE_COLLECTIONS); set => this.SetValue(K_CW2.K_CW2_USE_COLLECTIONS, value); }
        string DataStateDefinition { get => this.Prop<string>(); set => this.Prop(value); }
        BPItemDefinition ItemSubjectRef { get => this.GetView(K_VW2.ItemSubjectRef).OfType<BPItemDefinition>().FirstOrDefault(); set => this.SetView(K_VW2.ItemSubjectRef, value == null ? new ELElement[0] : new ELElement[] { value }); }
        List<BPDataIOAssociation> DataIOAssociationAtSrc => GetDataIOAssocAtSrc();
        List<BPDataIOAssociation> DataIOAssociationAtTrg => GetDataIOAssocAtTrg();
        List<BPDataIOAssociation> GetDataIOAssocAtSrc() => Context.Elements.OfType<BPDataIOAssociation>().Where(x => x.GetView(K_VW2.FROM).Contains(this)).ToList();
        List<BPDataIOAssociation> GetDataIOAssocAtTrg() => Context.Elements.OfType<BPDataIOAssociation>().Where(x => x.GetView(K_VW2.TO).Contains(this)).ToList();
        void SetInState(List<BSState> states) => this.SetView(K_VW2.BPItemAwareElementToDataStateRef, states);
    }

    public partial interface BPDataStore
    {
        BPItemDefinition ItemSubjectRef { get => this.GetView(K_VW2.ItemSubjectRef).OfType<BPItemDefinition>().FirstOrDefault(); set => this.SetView(K_VW2.ItemSubjectRef, value == null ? new ELElement[0] : new ELElement[] { value }); }
    }

    public partial interface BPDataIOAssociation
    {
        BPItemAwareElement TargetItemAwareElement => this.GetView(K_VW2.TO).FirstOrDefault() as BPItemAwareElement;
        List<T> GetSourceItemAwareElement<T>() => this.GetView(K_VW2.FROM).OfType<T>().ToList();
        ELElement ExternalElement => this.GetView(K_VW2.FROM).Concat(this.GetView(K_VW2.TO)).FirstOrDefault(x => x is BPDataObject);
        K_BP_DATA_IOASSOC_DIRECTION FlowDirection => (K_BP_DATA_IOASSOC_DIRECTION)this.GetValue<int>(K_CW2.K_CW2_GUIDEACTION_QTY);
        ELElement OwningPathAble => Owner;
        BPDataObject IOElementAtOwner { get => this.Prop<BPDataObject>(); set => this.Prop(value); }
        BCExpression TransformExpression { get => this.Prop<BCExpression>(); set => this.Prop(value); }
    }

    public partial class BPDataIOAssociationHelper
    {
        /// <summary>Creates the association of owner and object: from the third element to the fourth, owned as the first.</summary>
        public static BPDataIOAssociation CreateByOwnerAndObject(srv.SrvContext context, List<ELElement> elements)
        {
            var association = CreateHelper.Create<BPDataIOAssociation>(context ?? elements[0].Context, null, elements[2], elements[3]);
            ((ELElement)association).Owner = elements[0].Owner;
            return association;
        }
    }

    public partial interface BPProcess
    {
        K_BP_PROCESS_TYPE ProcessType { get => (K_BP_PROCESS_TYPE)this.GetValue<int>(K_CW2.BPProcessType); set => this.SetValue(K_CW2.BPProcessType, (int)value); }
        MERefAbleAsResource ResponsibleResource { get => this.Prop<MERefAbleAsResource>(); set => this.Prop(value); }
        List<BPParticipant> Participant => Context.Elements.OfType<BPParticipant>().Where(x => Equals(x.Process, this)).ToList();
        BPCollaboration Collaboration => Participant.Select(x => x.Owner).OfType<BPCollaboration>().FirstOrDefault();
        BPDia DefinitionDiagram => Context.Elements.OfType<BPDia>().FirstOrDefault(x => Equals(x.Owner, this));
        BPDia DiagramOfStandardView => MasterProcessViewNode?.Diagram as BPDia;
        List<BPLaneSet> GetOwnedLaneSet() => GetOwnedElement<BPLaneSet>();
        List<BPDiaProcessViewNode> GetProcessViewNode() => Context.Elements.OfType<BPDiaProcessViewNode>().Where(x => x.GetLogic<BPProcess>().Contains(this)).ToList();
        List<T> GetTaskNode<T>() => GetOwnedElementTransitiveDown<T>();
    }

    public partial interface BPCallAbleProcessElement
    {
        List<BPInterface> SupportedInterfaceRef { get => this.GetView(K_VW2.SupportedInterfaceRef).OfType<BPInterface>().ToList(); set => this.SetView(K_VW2.SupportedInterfaceRef, value); }
    }

    public partial interface BPCollaboration
    {
        List<T> GetPresContext<T>() => Context.Elements.OfType<PRPresElement>().Where(x => x.GetLogic<ELElement>().Contains(this)).Select(x => x is T ? x : x.GetOwnerTransitive<BPDia>().FirstOrDefault()).OfType<T>().Distinct().ToList();
        List<BPDiaCollaborationViewNode> GetCollaborationViewCompletelyMaintained() => Context.Elements.OfType<BPDiaCollaborationViewNode>().Where(x => x.GetLogic<BPCollaboration>().Contains(this)).ToList();
    }

    public partial interface BPParticipant
    {
        List<BPInterface> InterfaceRef { get => this.GetView(K_VW2.BPParticipantInterfaceRef).OfType<BPInterface>().ToList(); set => this.SetView(K_VW2.BPParticipantInterfaceRef, value); }
        string Lower { get => this.GetValue<string>(K_CW2.BPParticipantMinimum); set => this.SetValue(K_CW2.BPParticipantMinimum, value); }
        string Upper { get => this.GetValue<string>(K_CW2.BPParticipantMaximum); set => this.SetValue(K_CW2.BPParticipantMaximum, value); }
        List<T> GetPartnerEntity<T>() => this.GetView(K_VW2.vParticipantEntityOfParticipant).OfType<T>().ToList();
        List<T> GetPartnerRole<T>() => this.GetView(K_VW2.vParticipantRoleOfParticipant).OfType<T>().ToList();
        void SetPartnerEntity<T>(List<T> entities) where T : ELElement => this.SetView(K_VW2.vParticipantEntityOfParticipant, entities.Cast<ELElement>());
        void SetPartnerRole<T>(List<T> roles) where T : ELElement => this.SetView(K_VW2.vParticipantRoleOfParticipant, roles.Cast<ELElement>());
    }

    public partial interface BPLane
    {
        BPLane ParentLane => Owner as BPLane;
        BPLaneSet TopLaneSet => GetOwnerTransitive<BPLaneSet>().FirstOrDefault();
        /// <summary>Assigns the resource to the lane: a resource assignment owned by the lane.</summary>
        BPResourceAtLane AssignResource(MERefAbleAsResource resource)
        {
            var assignment = Context.CreateElement<BPResourceAtLane>(this);
            assignment.SetView(K_VW2.Resource, new ELElement[] { resource });
            return assignment;
        }
    }

    public partial interface BPLaneSet
    {
        BPProcess Process => GetOwnerTransitive<BPProcess>().FirstOrDefault();
    }

    public partial interface BPMessage
    {
        BPItemDefinition ItemRef { get => this.GetView(K_VW2.ItemSubjectRef).OfType<BPItemDefinition>().FirstOrDefault(); set => this.SetView(K_VW2.ItemSubjectRef, value == null ? new ELElement[0] : new ELElement[] { value }); }
    }

    public partial interface BPSignal
    {
        BPItemDefinition ItemRef { get => this.GetView(K_VW2.ItemSubjectRef).OfType<BPItemDefinition>().FirstOrDefault(); set => this.SetView(K_VW2.ItemSubjectRef, value == null ? new ELElement[0] : new ELElement[] { value }); }
    }

    public partial interface BPError
    {
    }

    public partial interface BPEscalation
    {
    }

    public partial interface BPOperation
    {
    }

    public partial interface BPItemDefinition
    {
        bool IsCollection { get => this.GetValue<bool>(K_CW2.K_CW2_USE_COLLECTIONS); set => this.SetValue(K_CW2.K_CW2_USE_COLLECTIONS, value); }
        K_BP_ITEM_KIND ItemKind { get => (K_BP_ITEM_KIND)this.GetValue<int>(K_CW2.kCW2_ITEM_KIND); set => this.SetValue(K_CW2.kCW2_ITEM_KIND, (int)value); }
        List<BSDia> GetBSDia() => Context.Elements.OfType<BSDia>().Where(x => Equals(x.Owner, this)).ToList();
        List<T> GetPossibleState<T>() => GetOwnedElementTransitiveDown<T>();
    }

    public partial interface BPGlobalTask : BPCallAbleProcessElement
    {
        List<T> GetTaskNode<T>() => Context.Elements.OfType<BPTaskNode>().Where(x => Equals(x.CallAbleProcessElement, this)).OfType<T>().ToList();
    }

    public partial interface BPActivityResource
    {
        K_BP_ACTIVITYRESOURCE_RACI_TYPE AssignmentType { get => (K_BP_ACTIVITYRESOURCE_RACI_TYPE)this.GetValue<int>(K_CW2.ActivityResource_RACIType); set => this.SetValue(K_CW2.ActivityResource_RACIType, (int)value); }
        string OperatingDemand { get => this.Prop<string>(); set => this.Prop(value); }
        int OperatingTime { get => this.Prop<int>(); set => this.Prop(value); }
    }

    public partial interface BPGlobalTaskResource
    {
        K_BP_ACTIVITYRESOURCE_RACI_TYPE AssignmentType { get => (K_BP_ACTIVITYRESOURCE_RACI_TYPE)this.GetValue<int>(K_CW2.ActivityResource_RACIType); set => this.SetValue(K_CW2.ActivityResource_RACIType, (int)value); }
        string OperatingDemand { get => this.Prop<string>(); set => this.Prop(value); }
        int OperatingTime { get => this.Prop<int>(); set => this.Prop(value); }
    }

    public partial interface BPResourceAtLane
    {
        K_BP_ACTIVITYRESOURCE_RACI_TYPE AssignmentType { get => (K_BP_ACTIVITYRESOURCE_RACI_TYPE)this.GetValue<int>(K_CW2.ActivityResource_RACIType); set => this.SetValue(K_CW2.ActivityResource_RACIType, (int)value); }
        string OperatingDemand { get => this.Prop<string>(); set => this.Prop(value); }
        int OperatingTime { get => this.Prop<int>(); set => this.Prop(value); }
    }

    public partial interface BPMultiInstLoopCharx
    {
    }

    public partial interface BPStdLoopCharx
    {
    }
}

namespace SOLNONEX.Innovator.API.icw2br
{
    public partial interface BRResource
    {
        bool IsClass { get => this.Prop<bool>(); set => this.Prop(value); }
        bool IsExternal { get => this.GetValue<bool>(K_CW2.IsExternal); set => this.SetValue(K_CW2.IsExternal, value); }
        K_BR_RESOURCE_TYPE ResourceType { get => (K_BR_RESOURCE_TYPE)this.GetValue<int>(K_CW2.ResourceType); set => this.SetValue(K_CW2.ResourceType, (int)value); }
        string EAddress { get => this.GetValue<string>(K_CW2.ResourceEMail); set => this.SetValue(K_CW2.ResourceEMail, value); }
    }

    public partial interface BRPerson
    {
        string FirstName { get => this.GetValue<string>(K_CW2.ResourceFirstName); set => this.SetValue(K_CW2.ResourceFirstName, value); }
        string OtherNames { get => this.Prop<string>(); set => this.Prop(value); }
        string Surname { get => this.GetValue<string>(K_CW2.ResourceLastName); set => this.SetValue(K_CW2.ResourceLastName, value); }
        string Title { get => this.GetValue<string>(K_CW2.ResPersonTitle); set => this.SetValue(K_CW2.ResPersonTitle, value); }
        K_BR_PERSON_GENDER Gender { get => (K_BR_PERSON_GENDER)this.GetValue<int>(K_CW2.ResPersonGender); set => this.SetValue(K_CW2.ResPersonGender, (int)value); }
    }
}

namespace SOLNONEX.Innovator.API.icw2class
{
    public partial interface CLComponent
    {
        bool IsActive { get => this.Prop<bool>(); set => this.Prop(value); }
        bool IsIndirectlyInstantiated { get => this.Prop<bool>(); set => this.Prop(value); }
    }
}

namespace SOLNONEX.Innovator.API.icw2elem
{
    public partial interface DRDecisionOutputAble
    {
        DRDecision UsedDecision { get => this.Prop<DRDecision>(); set => this.Prop(value); }
        string DecisionOutputValue { get => this.Prop<string>(); set => this.Prop(value); }
    }
}

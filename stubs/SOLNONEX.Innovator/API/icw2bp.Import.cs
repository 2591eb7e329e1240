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

        List<BPLane> Lane => this.PropList<BPLane>("Lane").ToList();

        void AssignToLane(BPLane lane)
        {
            var lanes = this.PropList<BPLane>("Lane");
            if (lane != null && !lanes.Contains(lane))
            {
                lanes.Add(lane);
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
        bool IsForCompensation { get => this.Prop<bool>(); set => this.Prop(value); }
        string CompletionQuantity { get => this.Prop<string>(); set => this.Prop(value); }
        string StartQuantity { get => this.Prop<string>(); set => this.Prop(value); }
        int ExecutionTime { get => this.Prop<int>(); set => this.Prop(value); }
        int FrequencyPerYear { get => this.Prop<int>(); set => this.Prop(value); }
        int CostsPerExecution { get => this.Prop<int>(); set => this.Prop(value); }
        int MeanLoopNumber { get => this.Prop<int>(); set => this.Prop(value); }
        K_BP_ACTIVITY_LOOPCHARX_TYPE LoopCharxType { get => this.Prop<K_BP_ACTIVITY_LOOPCHARX_TYPE>(); set => this.Prop(value); }
        bool MultiLoopIsSequential { get => this.Prop<bool>(); set => this.Prop(value); }
        string StdLoopMaximum { get => this.Prop<string>(); set => this.Prop(value); }
        bool StdLoopTestBefore { get => this.Prop<bool>(); set => this.Prop(value); }
    }

    public partial interface BPTaskNode
    {
        List<DRDecision> UsedDecision { get => this.PropList<DRDecision>(); set => this.Prop(value); }
        K_BP_TASKNODE_TYPE TaskType { get => this.Prop<K_BP_TASKNODE_TYPE>(); set => this.Prop(value); }
        BPCallAbleProcessElement CallAbleProcessElement { get => this.Prop<BPCallAbleProcessElement>(); set => this.Prop(value); }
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
        K_BP_EVENT_TYPE EventType { get => this.Prop<K_BP_EVENT_TYPE>(); set => this.Prop(value); }
        K_BP_EVENTDEFINITION_TYPE EventDefinitionType { get => this.Prop<K_BP_EVENTDEFINITION_TYPE>(); set => this.Prop(value); }
        bool IsParallelMultiple { get => this.Prop<bool>(); set => this.Prop(value); }
        BPDataObject EventDataObject { get => this.Prop<BPDataObject>(); set => this.Prop(value); }
        int ExecutionTime { get => this.Prop<int>(); set => this.Prop(value); }
        int FrequencyPerYear { get => this.Prop<int>(); set => this.Prop(value); }
        int CostsPerExecution { get => this.Prop<int>(); set => this.Prop(value); }
        List<T> GetEventDefinition<T>() => this.PropList<BPEventDefinition>("EventDefinition").OfType<T>().ToList();
        void SetEventDefinition(List<BPEventDefinition> definitions)
        {
            var list = this.PropList<BPEventDefinition>("EventDefinition");
            list.Clear();
            list.AddRange(definitions);
        }
        string GetTranslatedName(K_CW2 kind) => EventDefinitionType.ToString();
    }

    public partial interface BPEventDefinition
    {
        BPActivityNode ActivityNode { get => this.Prop<BPActivityNode>(); set => this.Prop(value); }
        BPError ErrorRef { get => this.Prop<BPError>(); set => this.Prop(value); }
        BPEscalation Escalation { get => this.Prop<BPEscalation>(); set => this.Prop(value); }
        BPMessage Message { get => this.Prop<BPMessage>(); set => this.Prop(value); }
        BPOperation Operation { get => this.Prop<BPOperation>(); set => this.Prop(value); }
        BPSignal Signal { get => this.Prop<BPSignal>(); set => this.Prop(value); }
        List<BPEventNode> EventNode => Context.Elements.OfType<BPEventNode>().Where(x => x.GetEventDefinition<BPEventDefinition>().Contains(this)).ToList();
    }

    public partial interface BPTimerEventDefinition
    {
        K_BP_TIME_EXPRESSION_TYPE TimeExpressionType { get => this.Prop<K_BP_TIME_EXPRESSION_TYPE>(); set => this.Prop(value); }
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
        K_BP_GATEWAY_TYPE GatewayType { get => this.Prop<K_BP_GATEWAY_TYPE>(); set => this.Prop(value); }
        K_BP_GATEWAY_DIRECTION GatewayDirection { get => this.Prop<K_BP_GATEWAY_DIRECTION>(); set => this.Prop(value); }
        bool IsGatewayDirectionDynamic { get => this.Prop<bool>(); set => this.Prop(value); }
    }

    public partial interface BPSequenceFlow
    {
        BPSequenceFlowNode Source => this.GetView(K_VW2.FROM).FirstOrDefault() as BPSequenceFlowNode;
        BPSequenceFlowNode Target => this.GetView(K_VW2.TO).FirstOrDefault() as BPSequenceFlowNode;
        BPSequenceFlowNode SourceNode => Source;
        BPSequenceFlowNode TargetNode => Target;
        string ConditionExpression { get => this.GetValue<string>(K_CW2.BPSequenceFlow_Condition); set => this.SetValue(K_CW2.BPSequenceFlow_Condition, value); }
        BCExpression ConditionalExpression { get => this.Prop<BCExpression>(); set => this.Prop(value); }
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
        BPMessage Message { get => this.Prop<BPMessage>(); set => this.Prop(value); }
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
        BPItemDefinition ItemSubjectRef { get => this.Prop<BPItemDefinition>(); set => this.Prop(value); }
        List<BPDataIOAssociation> DataIOAssociationAtSrc => GetDataIOAssocAtSrc();
        List<BPDataIOAssociation> DataIOAssociationAtTrg => GetDataIOAssocAtTrg();
        List<BPDataIOAssociation> GetDataIOAssocAtSrc() => Context.Elements.OfType<BPDataIOAssociation>().Where(x => x.GetView(K_VW2.FROM).Contains(this)).ToList();
        List<BPDataIOAssociation> GetDataIOAssocAtTrg() => Context.Elements.OfType<BPDataIOAssociation>().Where(x => x.GetView(K_VW2.TO).Contains(this)).ToList();
        List<T> GetInState<T>() => this.PropList<BSState>("InState").OfType<T>().ToList();
        void SetInState(List<BSState> states)
        {
            var list = this.PropList<BSState>("InState");
            list.Clear();
            list.AddRange(states);
        }
    }

    public partial interface BPDataStore
    {
        BPItemDefinition ItemSubjectRef { get => this.Prop<BPItemDefinition>(); set => this.Prop(value); }
    }

    public partial interface BPDataIOAssociation
    {
        BPItemAwareElement TargetItemAwareElement => this.GetView(K_VW2.TO).FirstOrDefault() as BPItemAwareElement;
        List<T> GetSourceItemAwareElement<T>() => this.GetView(K_VW2.FROM).OfType<T>().ToList();
        ELElement ExternalElement => this.GetView(K_VW2.FROM).Concat(this.GetView(K_VW2.TO)).FirstOrDefault(x => x is BPDataObject);
        K_BP_DATA_IOASSOC_DIRECTION FlowDirection => this.GetView(K_VW2.TO).FirstOrDefault() is BPDataObject ? K_BP_DATA_IOASSOC_DIRECTION.K_BP_DATA_IOA_SOURCE2TARGET : K_BP_DATA_IOASSOC_DIRECTION.INPUT;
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
        K_BP_PROCESS_TYPE ProcessType { get => this.Prop<K_BP_PROCESS_TYPE>(); set => this.Prop(value); }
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
        List<BPInterface> SupportedInterfaceRef { get => this.PropList<BPInterface>(); set => this.Prop(value); }
    }

    public partial interface BPCollaboration
    {
        List<T> GetPresContext<T>() => Context.Elements.OfType<PRPresElement>().Where(x => x.GetLogic<ELElement>().Contains(this)).Select(x => x is T ? x : x.GetOwnerTransitive<BPDia>().FirstOrDefault()).OfType<T>().Distinct().ToList();
        List<BPDiaCollaborationViewNode> GetCollaborationViewCompletelyMaintained() => Context.Elements.OfType<BPDiaCollaborationViewNode>().Where(x => x.GetLogic<BPCollaboration>().Contains(this)).ToList();
    }

    public partial interface BPParticipant
    {
        List<BPInterface> InterfaceRef { get => this.PropList<BPInterface>(); set => this.Prop(value); }
        string Lower { get => this.Prop<string>(); set => this.Prop(value); }
        string Upper { get => this.Prop<string>(); set => this.Prop(value); }
        List<T> GetPartnerEntity<T>() => this.PropList<ELElement>("PartnerEntity").OfType<T>().ToList();
        List<T> GetPartnerRole<T>() => this.PropList<ELElement>("PartnerRole").OfType<T>().ToList();
        void SetPartnerEntity<T>(List<T> entities) where T : ELElement => this.Prop(entities.Cast<ELElement>().ToList(), "PartnerEntity");
        void SetPartnerRole<T>(List<T> roles) where T : ELElement => this.Prop(roles.Cast<ELElement>().ToList(), "PartnerRole");
    }

    public partial interface BPLane
    {
        BPLane ParentLane => Owner as BPLane;
        BPLaneSet TopLaneSet => GetOwnerTransitive<BPLaneSet>().FirstOrDefault();
        /// <summary>Assigns the resource to the lane: a resource assignment owned by the lane.</summary>
        BPResourceAtLane AssignResource(MERefAbleAsResource resource)
        {
            var assignment = Context.CreateElement<BPResourceAtLane>(this);
            assignment.Prop(resource, "Resource");
            return assignment;
        }
    }

    public partial interface BPLaneSet
    {
        BPProcess Process => GetOwnerTransitive<BPProcess>().FirstOrDefault();
    }

    public partial interface BPMessage
    {
        BPItemDefinition ItemRef { get => this.Prop<BPItemDefinition>(); set => this.Prop(value); }
    }

    public partial interface BPSignal
    {
        BPItemDefinition ItemRef { get => this.Prop<BPItemDefinition>(); set => this.Prop(value); }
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
        K_BP_ITEM_KIND ItemKind { get => this.Prop<K_BP_ITEM_KIND>(); set => this.Prop(value); }
        List<BSDia> GetBSDia() => Context.Elements.OfType<BSDia>().Where(x => Equals(x.Owner, this)).ToList();
        List<T> GetPossibleState<T>() => GetOwnedElementTransitiveDown<T>();
    }

    public partial interface BPGlobalTask : BPCallAbleProcessElement
    {
        List<T> GetTaskNode<T>() => Context.Elements.OfType<BPTaskNode>().Where(x => Equals(x.CallAbleProcessElement, this)).OfType<T>().ToList();
    }

    public partial interface BPActivityResource
    {
        K_BP_ACTIVITYRESOURCE_RACI_TYPE AssignmentType { get => this.Prop<K_BP_ACTIVITYRESOURCE_RACI_TYPE>(); set => this.Prop(value); }
        string OperatingDemand { get => this.Prop<string>(); set => this.Prop(value); }
        int OperatingTime { get => this.Prop<int>(); set => this.Prop(value); }
    }

    public partial interface BPGlobalTaskResource
    {
        K_BP_ACTIVITYRESOURCE_RACI_TYPE AssignmentType { get => this.Prop<K_BP_ACTIVITYRESOURCE_RACI_TYPE>(); set => this.Prop(value); }
        string OperatingDemand { get => this.Prop<string>(); set => this.Prop(value); }
        int OperatingTime { get => this.Prop<int>(); set => this.Prop(value); }
    }

    public partial interface BPResourceAtLane
    {
        K_BP_ACTIVITYRESOURCE_RACI_TYPE AssignmentType { get => this.Prop<K_BP_ACTIVITYRESOURCE_RACI_TYPE>(); set => this.Prop(value); }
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
        bool IsExternal { get => this.Prop<bool>(); set => this.Prop(value); }
        K_BR_RESOURCE_TYPE ResourceType { get => this.Prop<K_BR_RESOURCE_TYPE>(); set => this.Prop(value); }
        string EAddress { get => this.Prop<string>(); set => this.Prop(value); }
    }

    public partial interface BRPerson
    {
        string FirstName { get => this.Prop<string>(); set => this.Prop(value); }
        string OtherNames { get => this.Prop<string>(); set => this.Prop(value); }
        string Surname { get => this.Prop<string>(); set => this.Prop(value); }
        string Title { get => this.Prop<string>(); set => this.Prop(value); }
        K_BR_PERSON_GENDER Gender { get => this.Prop<K_BR_PERSON_GENDER>(); set => this.Prop(value); }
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

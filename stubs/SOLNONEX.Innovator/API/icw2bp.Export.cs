// Stand-in for the host's business-process elements (icw2bp, icw2bc): the kinds and typed members that the BPMN export
// reads; every member reads the element's store (values by K_CW2, related elements by K_VW2).
using System.Collections.Generic;
using System.Linq;
using SOLNONEX.Innovator.API.icw2bc;
using SOLNONEX.Innovator.API.icw2bpdia;
using SOLNONEX.Innovator.API.icw2bs;
using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.API.icw2meta;
using SOLNONEX.Innovator.API.icw2model;
using SOLNONEX.Innovator.API.icw2pres;

namespace SOLNONEX.Innovator.API.icw2bp
{
    public partial interface BPFlowElement : ELObject, ELContAsgnAble, MMTextAble, MMStereotypeAble, MMLabelAble, MECommentAble { }

    public partial interface BPSequenceFlowNode : BPFlowElement, ELContainerAble
    {
        List<BPSequenceFlow> GetOutgoingSequenceFlow() => this.GetView(K_VW2.BP_SEQUENCE_FLOW_NODE_HAS_BP_OUTGOING).OfType<BPSequenceFlow>().ToList();
    }

    public partial interface BPInputOutputSpecifyAble : ELElement { }

    public partial interface BPActivityNode : BPSequenceFlowNode, BPInputOutputSpecifyAble
    {
        ELElement LoopCharacteristics => this.GetView(K_VW2.BPActivityNode_LoopCharacteristics).FirstOrDefault();
    }

    public partial interface BPTaskNode : BPActivityNode
    {
        BPMessage Message { get => this.GetView(K_VW2.kVW2_MESSAGE_REF).OfType<BPMessage>().FirstOrDefault(); set => this.SetView(K_VW2.kVW2_MESSAGE_REF, value == null ? new ELElement[0] : new ELElement[] { value }); }
        BPOperation Operation { get => this.GetView(K_VW2.BPTaskNodeToImplementationRef).OfType<BPOperation>().FirstOrDefault(); set => this.SetView(K_VW2.BPTaskNodeToImplementationRef, value == null ? new ELElement[0] : new ELElement[] { value }); }
        string Script { get => this.GetValue<string>(K_CW2.BPTaskNode_Script); set => this.SetValue(K_CW2.BPTaskNode_Script, value); }
        string ScriptLanguage { get => this.GetValue<string>(K_CW2.BPTaskNode_ScriptLanguage); set => this.SetValue(K_CW2.BPTaskNode_ScriptLanguage, value); }
        K_BP_TASK_IMPLEMENTATION TaskImplementation { get => (K_BP_TASK_IMPLEMENTATION)this.GetValue<int>(K_CW2.BPTaskNode_TaskImplementation); set => this.SetValue(K_CW2.BPTaskNode_TaskImplementation, (int)value); }
        bool IsInstantiateReceiveTask { get => this.GetValue<bool>(K_CW2.BPTaskNode_IsInstantiate); set => this.SetValue(K_CW2.BPTaskNode_IsInstantiate, value); }
    }

    public partial interface BPSubProcess : BPActivityNode
    {
        K_BP_SUBPROCESS_TYPE SubProcessType { get => (K_BP_SUBPROCESS_TYPE)this.GetValue<int>(K_CW2.BPSubProcess_SubProcessType); set => this.SetValue(K_CW2.BPSubProcess_SubProcessType, (int)value); }
        K_BP_SUBPROCESS_ADHOC_ORDERING AdHocOrdering { get => (K_BP_SUBPROCESS_ADHOC_ORDERING)this.GetValue<int>(K_CW2.BPSubProcess_AdHocOrdering); set => this.SetValue(K_CW2.BPSubProcess_AdHocOrdering, (int)value); }
        string AdHocCompletionCondition { get => this.GetValue<string>(K_CW2.BPSubProcess_AdHocCompletionCondition); set => this.SetValue(K_CW2.BPSubProcess_AdHocCompletionCondition, value); }
        bool AdHocCancelRemainingInstances { get => this.GetValue<bool>(K_CW2.BPSubProcess_AdHocCancelRemainingInstances); set => this.SetValue(K_CW2.BPSubProcess_AdHocCancelRemainingInstances, value); }
        K_BP_SUBPROCESS_TRANSACTION_METHOD TransactionMethod { get => (K_BP_SUBPROCESS_TRANSACTION_METHOD)this.GetValue<int>(K_CW2.BPSubProcess_TransactionMethod); set => this.SetValue(K_CW2.BPSubProcess_TransactionMethod, (int)value); }
        bool IsTriggeredByEvent { get => this.GetValue<bool>(K_CW2.BPSubProcess_IsTriggeredByEvent); set => this.SetValue(K_CW2.BPSubProcess_IsTriggeredByEvent, value); }

        List<T> GetOwnedArtifact<T>() => this.GetView(K_VW2.OWNEDELEMENT).OfType<T>().ToList();
        List<T> GetSequenceFlowElement<T>() => this.GetView(K_VW2.BpFlowElementContainerFlowElementRef).OfType<T>().ToList();
        List<BPDataIOAssociation> GetOwnedDataAssociation() => this.GetView(K_VW2.OWNEDELEMENT).OfType<BPDataIOAssociation>().ToList();
    }

    public partial interface BPStdLoopCharx : ELElement
    {
        bool TestBefore => this.GetValue<bool>(K_CW2.BPLoopCharx_TestBefore);
        string LoopMaximum => this.GetValue<string>(K_CW2.aLoopCharacteristicsLoopMaximum);
        string LoopCondition { get => this.GetValue<string>(K_CW2.aBPActivityNodeLoopCharacteristicsLoopCondition); set => this.SetValue(K_CW2.aBPActivityNodeLoopCharacteristicsLoopCondition, value); }
    }

    public partial interface BPMultiInstLoopCharx : ELElement
    {
        bool IsSequential => this.GetValue<bool>(K_CW2.BPLoopCharx_IsSequential);
        string LoopCardinality { get => this.GetValue<string>(K_CW2.aBPMultiInstanceLoopCharacteristicsLoopCardinality); set => this.SetValue(K_CW2.aBPMultiInstanceLoopCharacteristicsLoopCardinality, value); }
        string CompletionCondition { get => this.GetValue<string>(K_CW2.BPLoopCharx_CompletionCondition); set => this.SetValue(K_CW2.BPLoopCharx_CompletionCondition, value); }
    }

    public partial interface BPEventNode : BPSequenceFlowNode
    {
        BPActivityNode ActivityNode { get => this.GetView(K_VW2.kVW2_BP_ACTIVITY).OfType<BPActivityNode>().FirstOrDefault(); set => this.SetView(K_VW2.kVW2_BP_ACTIVITY, new ELElement[] { value }); }
        bool IsInterrupting { get => this.GetValue<bool>(K_CW2.BPEventNode_IsInterrupting); set => this.SetValue(K_CW2.BPEventNode_IsInterrupting, value); }
    }

    public partial interface BPGateway : BPSequenceFlowNode
    {
        bool IsInstantiateEventBasedGateway { get => this.GetValue<bool>(K_CW2.aBPGatewayInstantiate); set => this.SetValue(K_CW2.aBPGatewayInstantiate, value); }
    }

    public partial interface BPSequenceFlow : BPFlowElement { }

    public partial interface BPItemAwareElement : BPFlowElement
    {
        ELElement ItemSubjectRef => this.GetView(K_VW2.ItemSubjectRef).FirstOrDefault();

        /// <summary>The name of the data state the element is in.</summary>
        string Objectstate => (this.GetView(K_VW2.BPItemAwareElementToDataStateRef).FirstOrDefault() as ELNamedElement)?.Name;

        List<T> GetInState<T>() => this.GetView(K_VW2.BPItemAwareElementToDataStateRef).OfType<T>().ToList();
    }

    public partial interface BPDataObject : BPItemAwareElement
    {
        K_BP_DATA_OBJECT_TYPE DataObjectType { get => (K_BP_DATA_OBJECT_TYPE)this.GetValue<int>(K_CW2.BP_DATA_OBJECT_TYPE); set => this.SetValue(K_CW2.BP_DATA_OBJECT_TYPE, (int)value); }
        BPDataStore DataStore { get => this.GetView(K_VW2.DataStore).OfType<BPDataStore>().FirstOrDefault(); set => this.SetView(K_VW2.DataStore, value == null ? new ELElement[0] : new ELElement[] { value }); }
    }

    public partial interface BPDataStore : BPItemAwareElement
    {
        string Capacity => this.GetValue<string>(K_CW2.BPDataStore_Capacity);
        bool IsUnlimited => this.GetValue<bool>(K_CW2.BPDataStore_IsUnlimited);
    }

    public partial interface BPDataIOAssociation : BPFlowElement { }

    public partial interface BPEventDefinition : ELObject, ELContAsgnAble, MMTextAble, MMStereotypeAble
    {
        K_BP_EVENTDEFINITION_TYPE EventDefinitionType { get => (K_BP_EVENTDEFINITION_TYPE)this.GetValue<int>(K_CW2.BP_EVENT_DEFINITION_TYPE); set => this.SetValue(K_CW2.BP_EVENT_DEFINITION_TYPE, (int)value); }
        string EventExpression => this.GetValue<string>(K_CW2.EndToGenericExpression);
        bool IsWaitForCompletion => this.GetValue<bool>(K_CW2.BPEventDefinition_IsWaitForCompletion);

        /// <summary>The catching events (start, intermediate catching, boundary) that this definition triggers.</summary>
        List<BPEventNode> GetCatchingEventNode() => GetEventNodes(K_BP_EVENT_TYPE.START, K_BP_EVENT_TYPE.INTERMEDIATE_CATCHING, K_BP_EVENT_TYPE.BOUNDARY);

        /// <summary>The throwing events (intermediate throwing, end) that this definition triggers.</summary>
        List<BPEventNode> GetThrowingEventNode() => GetEventNodes(K_BP_EVENT_TYPE.INTERMEDIATE_THROWING, K_BP_EVENT_TYPE.END);

        private List<BPEventNode> GetEventNodes(params K_BP_EVENT_TYPE[] types) =>
            Context.Elements.OfType<BPEventNode>()
                .Where(x => x.GetView(K_VW2.BP_EVENT_TRIGGERS_BP_EVENT_DEFINITION_RELATIONSHIP).Contains(this))
                .Where(x => types.Contains((K_BP_EVENT_TYPE)x.GetValue<int>(K_CW2.BP_EVENT_TYPE)))
                .ToList();
    }

    public partial interface BPConditionalEventDefinition : BPEventDefinition
    {
        bool IsConditionReused => this.GetValue<bool>(K_CW2.BPEventDefinition_IsConditionReused);
        BCExpression Expression => this.GetView(K_VW2.End_to_Generic).OfType<BCExpression>().FirstOrDefault();
    }

    public partial interface BPTimerEventDefinition : BPEventDefinition
    {
        string TimeExpression { get => this.GetValue<string>(K_CW2.aBPTimerEventDefinitionTimeCycle); set => this.SetValue(K_CW2.aBPTimerEventDefinitionTimeCycle, value); }
    }

    public partial interface BPLinkEventDefinition : BPEventDefinition { }

    public partial interface BPError : ELObject
    {
        string ErrorCode { get => this.GetValue<string>(K_CW2.BPError_ErrorCode); set => this.SetValue(K_CW2.BPError_ErrorCode, value); }
        ELElement ItemRef { get => this.GetView(K_VW2.ItemSubjectRef).FirstOrDefault(); set => this.SetView(K_VW2.ItemSubjectRef, value == null ? new ELElement[0] : new ELElement[] { value }); }
    }

    public partial interface BPEscalation : ELObject
    {
        string EscalationCode { get => this.GetValue<string>(K_CW2.BPEscalation_EscalationCode); set => this.SetValue(K_CW2.BPEscalation_EscalationCode, value); }
        ELElement ItemRef { get => this.GetView(K_VW2.ItemSubjectRef).FirstOrDefault(); set => this.SetView(K_VW2.ItemSubjectRef, value == null ? new ELElement[0] : new ELElement[] { value }); }
    }

    public partial interface BPProcess : BCRootReuseAbleElement, BPInputOutputSpecifyAble, BPFlowElementContainer
    {
        List<BPInterface> SupportedInterfaceRef => this.GetView(K_VW2.SupportedInterfaceRef).OfType<BPInterface>().ToList();
        BPResourceAtProcess OwnedResourceAssignment => this.GetView(K_VW2.OWNEDELEMENT).OfType<BPResourceAtProcess>().FirstOrDefault();
        BPDiaProcessViewNode MasterProcessViewNode => this.GetView(K_VW2.OWNED_VIEW).OfType<BPDiaProcessViewNode>().FirstOrDefault(x => x.IsMasterView)
            ?? Context.Elements.OfType<BPDiaProcessViewNode>().FirstOrDefault(x => x.IsMasterView && Equals(x.Process, this));
    }

    public partial interface BPFlowElementContainer : ELObject, ELContainerAble, ELContAsgnAble, MMTextAble, MMStereotypeAble, MMLabelAble { }

    public partial interface BPCollaboration : BCRootReuseAbleElement, BPFlowElementContainer
    {
        BPDia DefinitionDiagram => this.GetView(K_VW2.F_DIA).OfType<BPDia>().FirstOrDefault();
        BPDia DiagramOfStandardView => GetPRPresContent<BPDiaCollaborationViewNode>().FirstOrDefault(x => x.IsMasterView)?.Diagram as BPDia;

        List<T> GetOwnedArtifact<T>() => this.GetView(K_VW2.OWNEDELEMENT).OfType<T>().ToList();
        List<T> GetOwnedElementTransitiveDown<T>() => Down(this).OfType<T>().ToList();
        List<T> GetPRPresContent<T>() => this.GetView(K_VW2.OWNED_VIEW).OfType<T>().ToList();

        private static IEnumerable<ELElement> Down(ELElement element) =>
            element.GetView(K_VW2.OWNEDELEMENT).SelectMany(x => new[] { x }.Concat(Down(x)));
    }

    public partial interface BPParticipant : ELObject, ELContAsgnAble, MMTextAble, MMStereotypeAble, MMLabelAble, MECommentAble { }

    public partial interface BPParticipantEntity : ELObject, ELContAsgnAble { }

    public partial interface BPParticipantRole : ELObject, ELContAsgnAble { }

    public partial interface BPMessageFlow : ELObject, ELContAsgnAble, MMTextAble, MMStereotypeAble { }

    public partial interface BPLaneSet : ELObject, ELContAsgnAble { }

    public partial interface BPLane : ELObject, ELContainerAble, ELContAsgnAble, MMTextAble, MMStereotypeAble, MMLabelAble
    {
        List<BPResourceAtLane> GetOwnedResourceAssignment() => this.GetView(K_VW2.OWNEDELEMENT).OfType<BPResourceAtLane>().ToList();
        List<T> GetResourceAssigned<T>() => this.GetView(K_VW2.ResourceAssigned).OfType<T>().ToList();
    }

    public partial interface BPResourceAtLane : ELObject, ELContAsgnAble
    {
        MERefAbleAsResource RefAbleAsResource => this.GetView(K_VW2.Resource).OfType<MERefAbleAsResource>().FirstOrDefault();
    }

    public partial interface BPResourceAtProcess : ELObject, ELContAsgnAble
    {
        ELElement ResponsibleResource => this.GetView(K_VW2.BPResourceAtProcess_RefersResource).FirstOrDefault();
    }

    public partial interface BPActivityResource : ELObject, ELContAsgnAble
    {
        K_BP_ACTIVITYRESOURCE_TYPE ResourceType { get => (K_BP_ACTIVITYRESOURCE_TYPE)this.GetValue<int>(K_CW2.BPActivityResource_ResourceType); set => this.SetValue(K_CW2.BPActivityResource_ResourceType, (int)value); }
        MERefAbleAsResource Resource { get => this.GetView(K_VW2.Resource).OfType<MERefAbleAsResource>().FirstOrDefault(); set => this.SetView(K_VW2.Resource, value == null ? new ELElement[0] : new ELElement[] { value }); }
    }

    public partial interface BPGlobalTaskResource : ELObject, ELContAsgnAble
    {
        MERefAbleAsResource Resource { get => this.GetView(K_VW2.Resource).OfType<MERefAbleAsResource>().FirstOrDefault(); set => this.SetView(K_VW2.Resource, value == null ? new ELElement[0] : new ELElement[] { value }); }
    }

    public partial interface BPGlobalTask : BCRootReuseAbleElement, BPInputOutputSpecifyAble, ELContainerAble
    {
        K_BP_GLOBAL_TASK_TYPE GlobalTaskType { get => (K_BP_GLOBAL_TASK_TYPE)this.GetValue<int>(K_CW2.BPGlobalTask_GlobalTaskType); set => this.SetValue(K_CW2.BPGlobalTask_GlobalTaskType, (int)value); }
        K_BP_TASK_IMPLEMENTATION TaskImplementation => (K_BP_TASK_IMPLEMENTATION)this.GetValue<int>(K_CW2.BPTaskNode_TaskImplementation);
        List<BPInterface> SupportedInterfaceRef => this.GetView(K_VW2.SupportedInterfaceRef).OfType<BPInterface>().ToList();
        List<BPGlobalTaskResource> GetResource() => this.GetView(K_VW2.BP_ACTIVITY_RESOURCE).OfType<BPGlobalTaskResource>().ToList();
    }

    public partial interface BPInputSet : ELObject
    {
        List<BPDataObject> GetDataInputs() => this.GetView(K_VW2.vBPOrdinaryActivityInputs).OfType<BPDataObject>().ToList();
    }

    public partial interface BPOutputSet : ELObject
    {
        List<BPDataObject> GetDataOutputs() => this.GetView(K_VW2.vBPOrdinaryActivityOutputs).OfType<BPDataObject>().ToList();
    }

    public partial interface BPInterface : ELObject, ELContainerAble
    {
        List<BPOperation> GetOwnedBPOperation() => this.GetView(K_VW2.OWNEDELEMENT).OfType<BPOperation>().ToList();
    }

    public partial interface BPOperation : ELObject, ELContAsgnAble
    {
        BPInterface OwningBPInterface => Owner as BPInterface;
        BPMessage InMessageRef { get => this.GetView(K_VW2.BPOperation_InMessageRef).OfType<BPMessage>().FirstOrDefault(); set => this.SetView(K_VW2.BPOperation_InMessageRef, value == null ? new ELElement[0] : new ELElement[] { value }); }
        BPMessage OutMessageRef { get => this.GetView(K_VW2.BPOperation_OutMessageRef).OfType<BPMessage>().FirstOrDefault(); set => this.SetView(K_VW2.BPOperation_OutMessageRef, value == null ? new ELElement[0] : new ELElement[] { value }); }
        List<BPError> ErrorRef { get => this.GetView(K_VW2.BP_EVENT_DEFINITION_CALLS_BP_ERROR).OfType<BPError>().ToList(); set => this.SetView(K_VW2.BP_EVENT_DEFINITION_CALLS_BP_ERROR, value.OfType<ELElement>()); }
    }

    public partial interface BPMessage : ELObject { }

    public partial interface BPArtifact : ELObject, ELContAsgnAble, MMTextAble, MMStereotypeAble, MECommentAble
    {
        MEStereotypeAble RepresentedElement { get => this.GetView(K_VW2.BPArtifact_RepresentedElement).OfType<MEStereotypeAble>().FirstOrDefault(); set => this.SetView(K_VW2.BPArtifact_RepresentedElement, value == null ? new ELElement[0] : new ELElement[] { value }); }
        List<T> GetOutgoingAssociationArtifact<T>() => this.GetView(K_VW2.OutgoingConnection).OfType<T>().ToList();
        List<T> GetIncomingAssociationArtifact<T>() => this.GetView(K_VW2.IncomingConnection).OfType<T>().ToList();
    }

    public partial interface BPGroupArtifact : BPArtifact { }

    public partial interface BPAssociationArtifact : ELObject, ELContAsgnAble
    {
        ELElement Source => this.GetView(K_VW2.BPSequenceFlow_Source).FirstOrDefault();
        ELElement Target => this.GetView(K_VW2.BPSequenceFlow_Target).FirstOrDefault();
        K_BP_ASSOCIATION_DIRECTION AssociationDirection { get => (K_BP_ASSOCIATION_DIRECTION)this.GetValue<int>(K_CW2.aBPAssociationAssociationDirection); set => this.SetValue(K_CW2.aBPAssociationAssociationDirection, (int)value); }
    }

    public partial interface BPSupportsRel : ELObject
    {
        ELElement Target => this.GetView(K_VW2.K_VW2_TARGET).FirstOrDefault();
    }

    public partial interface BPItemDefinition : ELObject { }

    public partial interface BPSignal : ELObject { }
}

namespace SOLNONEX.Innovator.API.icw2bc
{
    public partial interface BCBaseElement : ELObject, ELContAsgnAble, MMTextAble, MMStereotypeAble, MMLabelAble, MECommentAble { }

    public partial interface BCRootReuseAbleElement : BCBaseElement { }

    public partial interface BCExpression : ELObject { }

    public partial interface BCTerm : ELObject
    {
        string TermDefinition => this.GetValue<string>(K_CW2.BCExpression_ExpressionText);
    }
}

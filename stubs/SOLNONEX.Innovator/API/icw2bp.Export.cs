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
        BPMessage Message => this.GetView(K_VW2.kVW2_MESSAGE_REF).OfType<BPMessage>().FirstOrDefault();
        BPOperation Operation => this.GetView(K_VW2.BPTaskNodeToImplementationRef).OfType<BPOperation>().FirstOrDefault();
        string Script => this.GetValue<string>(K_CW2.BPTaskNode_Script);
        string ScriptLanguage => this.GetValue<string>(K_CW2.BPTaskNode_ScriptLanguage);
        K_BP_TASK_IMPLEMENTATION TaskImplementation => (K_BP_TASK_IMPLEMENTATION)this.GetValue<int>(K_CW2.BPTaskNode_TaskImplementation);
        bool IsInstantiateReceiveTask => this.GetValue<bool>(K_CW2.BPTaskNode_IsInstantiate);
    }

    public partial interface BPSubProcess : BPActivityNode
    {
        K_BP_SUBPROCESS_TYPE SubProcessType => (K_BP_SUBPROCESS_TYPE)this.GetValue<int>(K_CW2.BPSubProcess_SubProcessType);
        K_BP_SUBPROCESS_ADHOC_ORDERING AdHocOrdering => (K_BP_SUBPROCESS_ADHOC_ORDERING)this.GetValue<int>(K_CW2.BPSubProcess_AdHocOrdering);
        string AdHocCompletionCondition => this.GetValue<string>(K_CW2.BPSubProcess_AdHocCompletionCondition);
        bool AdHocCancelRemainingInstances => this.GetValue<bool>(K_CW2.BPSubProcess_AdHocCancelRemainingInstances);
        K_BP_SUBPROCESS_TRANSACTION_METHOD TransactionMethod => (K_BP_SUBPROCESS_TRANSACTION_METHOD)this.GetValue<int>(K_CW2.BPSubProcess_TransactionMethod);
        bool IsTriggeredByEvent => this.GetValue<bool>(K_CW2.BPSubProcess_IsTriggeredByEvent);

        List<T> GetOwnedArtifact<T>() => this.GetView(K_VW2.OWNEDELEMENT).OfType<T>().ToList();
        List<T> GetSequenceFlowElement<T>() => this.GetView(K_VW2.BpFlowElementContainerFlowElementRef).OfType<T>().ToList();
        List<BPDataIOAssociation> GetOwnedDataAssociation() => this.GetView(K_VW2.OWNEDELEMENT).OfType<BPDataIOAssociation>().ToList();
    }

    public partial interface BPStdLoopCharx : ELElement
    {
        bool TestBefore => this.GetValue<bool>(K_CW2.BPLoopCharx_TestBefore);
        string LoopMaximum => this.GetValue<string>(K_CW2.aLoopCharacteristicsLoopMaximum);
        string LoopCondition => this.GetValue<string>(K_CW2.aBPActivityNodeLoopCharacteristicsLoopCondition);
    }

    public partial interface BPMultiInstLoopCharx : ELElement
    {
        bool IsSequential => this.GetValue<bool>(K_CW2.BPLoopCharx_IsSequential);
        string LoopCardinality => this.GetValue<string>(K_CW2.aBPMultiInstanceLoopCharacteristicsLoopCardinality);
        string CompletionCondition => this.GetValue<string>(K_CW2.BPLoopCharx_CompletionCondition);
    }

    public partial interface BPEventNode : BPSequenceFlowNode
    {
        BPActivityNode ActivityNode => this.GetView(K_VW2.kVW2_BP_ACTIVITY).OfType<BPActivityNode>().FirstOrDefault();
        bool IsInterrupting => this.GetValue<bool>(K_CW2.BPEventNode_IsInterrupting);
    }

    public partial interface BPGateway : BPSequenceFlowNode
    {
        bool IsInstantiateEventBasedGateway => this.GetValue<bool>(K_CW2.aBPGatewayInstantiate);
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
        K_BP_DATA_OBJECT_TYPE DataObjectType => (K_BP_DATA_OBJECT_TYPE)this.GetValue<int>(K_CW2.BP_DATA_OBJECT_TYPE);
        BPDataStore DataStore => this.GetView(K_VW2.DataStore).OfType<BPDataStore>().FirstOrDefault();
    }

    public partial interface BPDataStore : BPItemAwareElement
    {
        string Capacity => this.GetValue<string>(K_CW2.BPDataStore_Capacity);
        bool IsUnlimited => this.GetValue<bool>(K_CW2.BPDataStore_IsUnlimited);
    }

    public partial interface BPDataIOAssociation : BPFlowElement { }

    public partial interface BPEventDefinition : ELObject, ELContAsgnAble, MMTextAble, MMStereotypeAble
    {
        K_BP_EVENTDEFINITION_TYPE EventDefinitionType => (K_BP_EVENTDEFINITION_TYPE)this.GetValue<int>(K_CW2.BP_EVENT_DEFINITION_TYPE);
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
        string TimeExpression => this.GetValue<string>(K_CW2.aBPTimerEventDefinitionTimeCycle);
    }

    public partial interface BPLinkEventDefinition : BPEventDefinition { }

    public partial interface BPError : ELObject
    {
        string ErrorCode => this.GetValue<string>(K_CW2.BPError_ErrorCode);
        ELElement ItemRef => this.GetView(K_VW2.ItemSubjectRef).FirstOrDefault();
    }

    public partial interface BPEscalation : ELObject
    {
        string EscalationCode => this.GetValue<string>(K_CW2.BPEscalation_EscalationCode);
        ELElement ItemRef => this.GetView(K_VW2.ItemSubjectRef).FirstOrDefault();
    }

    public partial interface BPProcess : BCRootReuseAbleElement, BPInputOutputSpecifyAble, BPFlowElementContainer
    {
        List<BPInterface> SupportedInterfaceRef => this.GetView(K_VW2.SupportedInterfaceRef).OfType<BPInterface>().ToList();
        BPResourceAtProcess OwnedResourceAssignment => this.GetView(K_VW2.OWNEDELEMENT).OfType<BPResourceAtProcess>().FirstOrDefault();
        BPDiaProcessViewNode MasterProcessViewNode => this.GetView(K_VW2.OWNED_VIEW).OfType<BPDiaProcessViewNode>().FirstOrDefault(x => x.IsMasterView);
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
        K_BP_ACTIVITYRESOURCE_TYPE ResourceType => (K_BP_ACTIVITYRESOURCE_TYPE)this.GetValue<int>(K_CW2.BPActivityResource_ResourceType);
        MERefAbleAsResource Resource => this.GetView(K_VW2.Resource).OfType<MERefAbleAsResource>().FirstOrDefault();
    }

    public partial interface BPGlobalTaskResource : ELObject, ELContAsgnAble
    {
        MERefAbleAsResource Resource => this.GetView(K_VW2.Resource).OfType<MERefAbleAsResource>().FirstOrDefault();
    }

    public partial interface BPGlobalTask : BCRootReuseAbleElement, BPInputOutputSpecifyAble, ELContainerAble
    {
        K_BP_GLOBAL_TASK_TYPE GlobalTaskType => (K_BP_GLOBAL_TASK_TYPE)this.GetValue<int>(K_CW2.BPGlobalTask_GlobalTaskType);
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
        BPMessage InMessageRef => this.GetView(K_VW2.BPOperation_InMessageRef).OfType<BPMessage>().FirstOrDefault();
        BPMessage OutMessageRef => this.GetView(K_VW2.BPOperation_OutMessageRef).OfType<BPMessage>().FirstOrDefault();
        List<BPError> ErrorRef => this.GetView(K_VW2.BP_EVENT_DEFINITION_CALLS_BP_ERROR).OfType<BPError>().ToList();
    }

    public partial interface BPMessage : ELObject { }

    public partial interface BPArtifact : ELObject, ELContAsgnAble, MMTextAble, MMStereotypeAble, MECommentAble
    {
        MEStereotypeAble RepresentedElement => this.GetView(K_VW2.BPArtifact_RepresentedElement).OfType<MEStereotypeAble>().FirstOrDefault();
        List<T> GetOutgoingAssociationArtifact<T>() => this.GetView(K_VW2.OutgoingConnection).OfType<T>().ToList();
        List<T> GetIncomingAssociationArtifact<T>() => this.GetView(K_VW2.IncomingConnection).OfType<T>().ToList();
    }

    public partial interface BPGroupArtifact : BPArtifact { }

    public partial interface BPAssociationArtifact : ELObject, ELContAsgnAble
    {
        ELElement Source => this.GetView(K_VW2.BPSequenceFlow_Source).FirstOrDefault();
        ELElement Target => this.GetView(K_VW2.BPSequenceFlow_Target).FirstOrDefault();
        K_BP_ASSOCIATION_DIRECTION AssociationDirection => (K_BP_ASSOCIATION_DIRECTION)this.GetValue<int>(K_CW2.aBPAssociationAssociationDirection);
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

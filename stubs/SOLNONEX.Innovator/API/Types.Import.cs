// Stand-in for the host element types that the BPMN import names, with the bases its casts need (members: *.Import.cs).
using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.API.icw2meta;
using SOLNONEX.Innovator.API.icw2model;
using SOLNONEX.Innovator.API.icw2bc;
using SOLNONEX.Innovator.API.icw2pres;

namespace SOLNONEX.Innovator.API.icw2elem
{
    public partial interface ELContAsgnAble : ELElement { }
    public partial interface ELNamespaceAsgnAble : ELNamedElement { }
    public partial interface ELDeleteAble : ELElement { }
    public partial interface ELPackage : ELContainerAble { }
}

namespace SOLNONEX.Innovator.API.icw2meta
{
    public partial interface ADClientAble : ADM2AttrModifyAble { }
    public partial interface ADTranslationAble : ELElement { }
    public partial interface MMStereotypeAble : ELElement { }
    public partial interface MMTextAble : ELElement { }
    public partial interface MMLabelAble : ELElement { }
    public partial interface MMAttachmentAble : ELElement { }
    public partial interface MM2Classification : ADClientAble { }
    public partial interface MMStereotype : MM2Classification { }
    public partial interface MM2Attribute : ADClientAble { }
    public partial interface MMText : ADClientAble { }
    public partial interface MMCreateTemplate : ADClientAble { }
    public partial interface ADApplicationConfiguration : ADClientAble { }
    public partial interface ADModel : ADClientAble { }
}

namespace SOLNONEX.Innovator.API.icw2model
{
    public partial interface MEModelElement : ADClientAble, ELContainerAble, ELContAsgnAble, ELNamespaceAsgnAble, ELDeleteAble, MMStereotypeAble, MMTextAble, MMLabelAble, MMAttachmentAble, ADM2AttrModifyAble, MECommentAble, MEStereotypeAble { }
    public partial interface MECommentAble : ELElement { }
    public partial interface MEStereotypeAble : MMStereotypeAble { }
    public partial interface MEHierarchyAble : MEModelElement { }
    public partial interface MEPackage : MEHierarchyAble, ELPackage { }
    public partial interface MEModel : MEHierarchyAble { }
    public partial interface MEComment : MEModelElement { }
    public partial interface METerm : MEModelElement { }
    public partial interface MERefAbleAsResource : MEModelElement { }
}

namespace SOLNONEX.Innovator.API.icw2bc
{
    public partial interface BCBaseElement : SOLNONEX.Innovator.API.icw2model.MEModelElement { }
    public partial interface BCBaseNamedStereotypeAble : BCBaseElement { }
    public partial interface BCExpression : BCBaseElement, SOLNONEX.Innovator.API.icw2model.METerm { }
    public partial interface BCProperty : BCBaseNamedStereotypeAble { }
}

namespace SOLNONEX.Innovator.API.icw2bp
{
    public partial interface BPArtifact : SOLNONEX.Innovator.API.icw2bc.BCBaseNamedStereotypeAble { }
    public partial interface BPDataStore : SOLNONEX.Innovator.API.icw2bc.BCBaseNamedStereotypeAble { }
    public partial interface BPInterface : SOLNONEX.Innovator.API.icw2bc.BCBaseNamedStereotypeAble { }
    public partial interface BPItemDefinition : SOLNONEX.Innovator.API.icw2bc.BCBaseNamedStereotypeAble { }
    public partial interface BPLaneSet : SOLNONEX.Innovator.API.icw2bc.BCBaseNamedStereotypeAble { }
    public partial interface BPSupportsRel : SOLNONEX.Innovator.API.icw2bc.BCBaseNamedStereotypeAble { }
    public partial interface BPResourceAtLane : SOLNONEX.Innovator.API.icw2bc.BCBaseNamedStereotypeAble { }
    public partial interface BPMultiInstLoopCharx : SOLNONEX.Innovator.API.icw2bc.BCBaseNamedStereotypeAble { }
    public partial interface BPStdLoopCharx : SOLNONEX.Innovator.API.icw2bc.BCBaseNamedStereotypeAble { }
    public partial interface BPDataIOAssociation : SOLNONEX.Innovator.API.icw2bc.BCBaseNamedStereotypeAble { }
    public partial interface BPMessageFlow : SOLNONEX.Innovator.API.icw2bc.BCBaseNamedStereotypeAble { }
    public partial interface BPCollaboration : SOLNONEX.Innovator.API.icw2bc.BCBaseNamedStereotypeAble { }
    public partial interface BPParticipant : SOLNONEX.Innovator.API.icw2bc.BCBaseNamedStereotypeAble { }
    public partial interface BPLane : SOLNONEX.Innovator.API.icw2bc.BCBaseNamedStereotypeAble { }
    public partial interface BPMessage : SOLNONEX.Innovator.API.icw2bc.BCBaseNamedStereotypeAble { }
    public partial interface BPOperation : SOLNONEX.Innovator.API.icw2bc.BCBaseNamedStereotypeAble { }
    public partial interface BPSignal : SOLNONEX.Innovator.API.icw2bc.BCBaseNamedStereotypeAble { }
    public partial interface BPError : SOLNONEX.Innovator.API.icw2bc.BCBaseNamedStereotypeAble { }
    public partial interface BPEscalation : SOLNONEX.Innovator.API.icw2bc.BCBaseNamedStereotypeAble { }
    public partial interface BPGlobalTaskResource : SOLNONEX.Innovator.API.icw2bc.BCBaseNamedStereotypeAble { }
    public partial interface BPActivityResource : SOLNONEX.Innovator.API.icw2bc.BCBaseNamedStereotypeAble { }
    public partial interface BPGlobalTask : SOLNONEX.Innovator.API.icw2bc.BCBaseNamedStereotypeAble { }
    public partial interface BPFlowElement : SOLNONEX.Innovator.API.icw2bc.BCBaseNamedStereotypeAble { }
    public partial interface BPFlowElementContainer : SOLNONEX.Innovator.API.icw2bc.BCBaseNamedStereotypeAble { }
    public partial interface BPSequenceFlowNode : BPFlowElement, ELContainerAble { }
    public partial interface BPMessageSequenceFlowNode : BPSequenceFlowNode { }
    public partial interface BPActivityNode : BPSequenceFlowNode { }
    public partial interface BPActivity : BPActivityNode { }
    public partial interface BPTaskNode : BPActivity { }
    public partial interface BPSubProcess : BPActivity, BPFlowElementContainer { }
    public partial interface BPEventNode : BPMessageSequenceFlowNode { }
    public partial interface BPGateway : BPSequenceFlowNode { }
    public partial interface BPSequenceFlow : BPFlowElement { }
    public partial interface BPItemAwareElement : BPFlowElement { }
    public partial interface BPDataObject : BPItemAwareElement, ELContainerAble { }
    public partial interface BPAssociationArtifact : BPArtifact { }
    public partial interface BPGroupArtifact : BPArtifact { }
    public partial interface BPCallAbleProcessElement : SOLNONEX.Innovator.API.icw2bc.BCBaseNamedStereotypeAble { }
    public partial interface BPProcess : BPCallAbleProcessElement, BPFlowElementContainer { }
    public partial interface BPEventDefinition : SOLNONEX.Innovator.API.icw2bc.BCBaseNamedStereotypeAble { }
    public partial interface BPLinkEventDefinition : BPEventDefinition { }
    public partial interface BPTimerEventDefinition : BPEventDefinition { }
    public partial interface BPConditionalEventDefinition : BPEventDefinition { }
    public partial interface BPInputOutputSpecifyAble : ELElement { }
}

namespace SOLNONEX.Innovator.API.icw2br
{
    public partial interface BRResource : SOLNONEX.Innovator.API.icw2model.MEModelElement { }
    public partial interface BROrgUnit : BRResource { }
    public partial interface BRPerson : BRResource { }
    public partial interface BRRole : BRResource { }
    public partial interface BRTechnical : BRResource { }
    public partial interface BRResourceCL : SOLNONEX.Innovator.API.icw2model.MEModelElement { }
}

namespace SOLNONEX.Innovator.API.icw2bs
{
    public partial interface BSState : SOLNONEX.Innovator.API.icw2model.MEModelElement { }
    public partial interface BSRegularState : BSState { }
}

namespace SOLNONEX.Innovator.API.icw2bsdia
{
    public partial interface BSDia : SOLNONEX.Innovator.API.icw2pres.PRPresElement, SOLNONEX.Innovator.API.icw2model.MEModelElement { }
    public partial interface BSDiaStateMachineNode : SOLNONEX.Innovator.API.icw2pres.PRDiaNode { }
}

namespace SOLNONEX.Innovator.API.icw2class
{
    public partial interface CLComponent : SOLNONEX.Innovator.API.icw2model.MEModelElement { }
}

namespace SOLNONEX.Innovator.API.icw2gc
{
    public partial interface GCConcept : SOLNONEX.Innovator.API.icw2model.MEModelElement { }
}

namespace SOLNONEX.Innovator.API.icw2pres
{
    public partial interface PRPresContent : PRPresElement { }
    public partial interface PRDiaNode : PRPresContent { }
    public partial interface PRDiaEdge : PRPresContent { }
    public partial interface PRDiaNote : PRDiaNode { }
}

namespace SOLNONEX.Innovator.API.icw2bpdia
{
    public partial interface BPDia : SOLNONEX.Innovator.API.icw2pres.PRPresElement, SOLNONEX.Innovator.API.icw2model.MEModelElement { }
    public partial interface BPDiaFlowNode : SOLNONEX.Innovator.API.icw2pres.PRDiaNode { }
    public partial interface BPDiaViewNode : SOLNONEX.Innovator.API.icw2pres.PRDiaNode { }
    public partial interface BPDiaArtifactNode : SOLNONEX.Innovator.API.icw2pres.PRDiaNode { }
    public partial interface BPDiaDataNode : SOLNONEX.Innovator.API.icw2pres.PRDiaNode { }
    public partial interface BPDiaGroupNode : SOLNONEX.Innovator.API.icw2pres.PRDiaNode { }
    public partial interface BPDiaParticipantNode : SOLNONEX.Innovator.API.icw2pres.PRDiaNode { }
    public partial interface BPDiaLaneNode : SOLNONEX.Innovator.API.icw2pres.PRDiaNode { }
    public partial interface BPDiaSequenceFlowNode : BPDiaFlowNode { }
    public partial interface BPDiaTaskNode : BPDiaSequenceFlowNode { }
    public partial interface BPDiaSubProcessNode : BPDiaTaskNode { }
    public partial interface BPDiaEventNode : BPDiaSequenceFlowNode { }
    public partial interface BPDiaGatewayNode : BPDiaSequenceFlowNode { }
    public partial interface BPDiaProcessViewNode : BPDiaViewNode { }
    public partial interface BPDiaCollaborationViewNode : BPDiaViewNode { }
    public partial interface BPDiaFlowEdge : SOLNONEX.Innovator.API.icw2pres.PRDiaEdge { }
    public partial interface BPDiaAssocEdge : SOLNONEX.Innovator.API.icw2pres.PRDiaEdge { }
    public partial interface BPDiaDataAssocEdge : SOLNONEX.Innovator.API.icw2pres.PRDiaEdge { }
}

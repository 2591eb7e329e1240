// Stand-in for the host types of namespace SOLNONEX.Innovator.API.icw2bp that the plug-ins name (members: see the other files).

namespace SOLNONEX.Innovator.API.icw2bp
{
    public partial interface BPActivity : SOLNONEX.Innovator.API.icw2meta.ADClientAble { }
    public partial interface BPActivityNode : SOLNONEX.Innovator.API.icw2meta.ADClientAble { }
    public partial interface BPActivityResource : SOLNONEX.Innovator.API.icw2meta.ADClientAble { }
    public partial interface BPArtifact : SOLNONEX.Innovator.API.icw2meta.ADClientAble { }
    public partial interface BPAssociationArtifact : SOLNONEX.Innovator.API.icw2meta.ADClientAble { }
    public partial interface BPCallAbleProcessElement : SOLNONEX.Innovator.API.icw2meta.ADClientAble { }
    public partial interface BPCollaboration : SOLNONEX.Innovator.API.icw2meta.ADClientAble { }
    public partial interface BPConditionalEventDefinition : SOLNONEX.Innovator.API.icw2meta.ADClientAble { }
    public partial interface BPDataIOAssociation : SOLNONEX.Innovator.API.icw2meta.ADClientAble { }
    public partial interface BPDataObject : SOLNONEX.Innovator.API.icw2meta.ADClientAble { }
    public partial interface BPDataStore : SOLNONEX.Innovator.API.icw2meta.ADClientAble { }
    public partial interface BPError : SOLNONEX.Innovator.API.icw2meta.ADClientAble { }
    public partial interface BPEscalation : SOLNONEX.Innovator.API.icw2meta.ADClientAble { }
    public partial interface BPEventDefinition : SOLNONEX.Innovator.API.icw2meta.ADClientAble { }
    public partial interface BPEventNode : SOLNONEX.Innovator.API.icw2meta.ADClientAble { }
    public partial interface BPFlowElement : SOLNONEX.Innovator.API.icw2meta.ADClientAble { }
    public partial interface BPFlowElementContainer : SOLNONEX.Innovator.API.icw2meta.ADClientAble { }
    public partial interface BPGateway : SOLNONEX.Innovator.API.icw2meta.ADClientAble { }
    public partial interface BPGlobalTask : SOLNONEX.Innovator.API.icw2meta.ADClientAble { }
    public partial interface BPGlobalTaskResource : SOLNONEX.Innovator.API.icw2meta.ADClientAble { }
    public partial interface BPGroupArtifact : SOLNONEX.Innovator.API.icw2meta.ADClientAble { }
    public partial interface BPInputOutputSpecifyAble : SOLNONEX.Innovator.API.icw2elem.ELElement { }
    public partial interface BPInputSet : SOLNONEX.Innovator.API.icw2meta.ADClientAble { }
    public partial interface BPInterface : SOLNONEX.Innovator.API.icw2meta.ADClientAble { }
    public partial interface BPItemAwareElement : SOLNONEX.Innovator.API.icw2meta.ADClientAble { }
    public partial interface BPItemDefinition : SOLNONEX.Innovator.API.icw2meta.ADClientAble { }
    public partial interface BPLane : SOLNONEX.Innovator.API.icw2meta.ADClientAble { }
    public partial interface BPLaneResource : SOLNONEX.Innovator.API.icw2meta.ADClientAble { }
    public partial interface BPLaneSet : SOLNONEX.Innovator.API.icw2meta.ADClientAble { }
    public partial interface BPLinkEventDefinition : SOLNONEX.Innovator.API.icw2meta.ADClientAble { }
    public partial interface BPMessage : SOLNONEX.Innovator.API.icw2meta.ADClientAble { }
    public partial interface BPMessageFlow : SOLNONEX.Innovator.API.icw2meta.ADClientAble { }
    public partial interface BPMessageSequenceFlowNode : SOLNONEX.Innovator.API.icw2meta.ADClientAble { }
    public partial interface BPMultiInstLoopCharx : SOLNONEX.Innovator.API.icw2meta.ADClientAble { }
    public partial interface BPOperation : SOLNONEX.Innovator.API.icw2meta.ADClientAble { }
    public partial interface BPOutputSet : SOLNONEX.Innovator.API.icw2meta.ADClientAble { }
    public partial interface BPParticipant : SOLNONEX.Innovator.API.icw2meta.ADClientAble { }
    public partial interface BPParticipantEntity : SOLNONEX.Innovator.API.icw2meta.ADClientAble { }
    public partial interface BPParticipantRole : SOLNONEX.Innovator.API.icw2meta.ADClientAble { }
    public partial interface BPProcess : SOLNONEX.Innovator.API.icw2meta.ADClientAble { }
    public partial interface BPResourceAtLane : SOLNONEX.Innovator.API.icw2meta.ADClientAble { }
    public partial interface BPResourceAtProcess : SOLNONEX.Innovator.API.icw2meta.ADClientAble { }
    public partial interface BPSequenceFlow : SOLNONEX.Innovator.API.icw2meta.ADClientAble { }
    public partial interface BPSequenceFlowNode : SOLNONEX.Innovator.API.icw2meta.ADClientAble { }
    public partial interface BPSignal : SOLNONEX.Innovator.API.icw2meta.ADClientAble { }
    public partial interface BPStdLoopCharx : SOLNONEX.Innovator.API.icw2meta.ADClientAble { }
    public partial interface BPSubProcess : SOLNONEX.Innovator.API.icw2meta.ADClientAble { }
    public partial interface BPSupportsRel : SOLNONEX.Innovator.API.icw2meta.ADClientAble { }
    public partial interface BPTaskNode : SOLNONEX.Innovator.API.icw2meta.ADClientAble { }
    public partial interface BPTimerEventDefinition : SOLNONEX.Innovator.API.icw2meta.ADClientAble { }
}

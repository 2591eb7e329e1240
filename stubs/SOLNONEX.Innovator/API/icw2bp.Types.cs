// Stand-in for the host types of namespace SOLNONEX.Innovator.API.icw2bp that the plug-ins name (members: see the other files).

namespace SOLNONEX.Innovator.API.icw2bp
{
    public partial interface BPActivityNode : SOLNONEX.Innovator.API.icw2meta.ADClientAble { }
    public partial interface BPActivityResource : SOLNONEX.Innovator.API.icw2meta.ADClientAble { }
    public partial interface BPCallAbleProcessElement : SOLNONEX.Innovator.API.icw2meta.ADClientAble { }
    public partial interface BPCollaboration : SOLNONEX.Innovator.API.icw2meta.ADClientAble { }
    public partial interface BPDataObject : SOLNONEX.Innovator.API.icw2meta.ADClientAble { }
    public partial interface BPError : SOLNONEX.Innovator.API.icw2meta.ADClientAble { }
    public partial interface BPEscalation : SOLNONEX.Innovator.API.icw2meta.ADClientAble { }
    public partial interface BPEventDefinition : SOLNONEX.Innovator.API.icw2meta.ADClientAble { }
    public partial interface BPEventNode : SOLNONEX.Innovator.API.icw2meta.ADClientAble { }
    public partial interface BPGateway : SOLNONEX.Innovator.API.icw2meta.ADClientAble { }
    public partial interface BPGlobalTask : SOLNONEX.Innovator.API.icw2meta.ADClientAble { }
    public partial interface BPGlobalTaskResource : SOLNONEX.Innovator.API.icw2meta.ADClientAble { }
    public partial interface BPGroupArtifact : SOLNONEX.Innovator.API.icw2meta.ADClientAble { }
    public partial interface BPInputOutputSpecifyAble : SOLNONEX.Innovator.API.icw2elem.ELElement { }
    public partial interface BPItemAwareElement : SOLNONEX.Innovator.API.icw2meta.ADClientAble { }
    public partial interface BPLane : SOLNONEX.Innovator.API.icw2meta.ADClientAble { }
    public partial interface BPMessage : SOLNONEX.Innovator.API.icw2meta.ADClientAble { }
    public partial interface BPMessageFlow : SOLNONEX.Innovator.API.icw2meta.ADClientAble { }
    public partial interface BPOperation : SOLNONEX.Innovator.API.icw2meta.ADClientAble { }
    public partial interface BPParticipant : SOLNONEX.Innovator.API.icw2meta.ADClientAble { }
    public partial interface BPProcess : SOLNONEX.Innovator.API.icw2meta.ADClientAble { }
    public partial interface BPSequenceFlow : SOLNONEX.Innovator.API.icw2meta.ADClientAble { }
    public partial interface BPSignal : SOLNONEX.Innovator.API.icw2meta.ADClientAble { }
    public partial interface BPSubProcess : SOLNONEX.Innovator.API.icw2meta.ADClientAble { }
    public partial interface BPTaskNode : SOLNONEX.Innovator.API.icw2meta.ADClientAble { }
}

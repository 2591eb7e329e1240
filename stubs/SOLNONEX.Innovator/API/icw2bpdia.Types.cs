// Stand-in for the host types of namespace SOLNONEX.Innovator.API.icw2bpdia that the plug-ins name (members: see the other files).

namespace SOLNONEX.Innovator.API.icw2bpdia
{
    public partial interface BPDia : SOLNONEX.Innovator.API.icw2pres.PRPresElement { }
    public partial interface BPDiaArtifactNode : SOLNONEX.Innovator.API.icw2pres.PRPresElement { }
    public partial interface BPDiaAssocEdge : SOLNONEX.Innovator.API.icw2pres.PRPresElement { }
    public partial interface BPDiaCollaborationViewNode : SOLNONEX.Innovator.API.icw2pres.PRPresElement { }
    public partial interface BPDiaDataAssocEdge : SOLNONEX.Innovator.API.icw2pres.PRPresElement { }
    public partial interface BPDiaDataNode : SOLNONEX.Innovator.API.icw2pres.PRPresElement { }
    public partial interface BPDiaEventNode : SOLNONEX.Innovator.API.icw2pres.PRPresElement { }
    public partial interface BPDiaFlowEdge : SOLNONEX.Innovator.API.icw2pres.PRPresElement { }
    public partial interface BPDiaFlowNode : SOLNONEX.Innovator.API.icw2pres.PRPresElement { }
    public partial interface BPDiaGatewayNode : SOLNONEX.Innovator.API.icw2pres.PRPresElement { }
    public partial interface BPDiaGroupNode : SOLNONEX.Innovator.API.icw2pres.PRPresElement { }
    public partial interface BPDiaLaneNode : SOLNONEX.Innovator.API.icw2pres.PRPresElement { }
    public partial interface BPDiaParticipantNode : SOLNONEX.Innovator.API.icw2pres.PRPresElement { }
    public partial interface BPDiaProcessViewNode : SOLNONEX.Innovator.API.icw2pres.PRPresElement { }
    public partial interface BPDiaSequenceFlowNode : SOLNONEX.Innovator.API.icw2pres.PRPresElement { }
    public partial interface BPDiaSubProcessNode : SOLNONEX.Innovator.API.icw2pres.PRPresElement { }
    public partial interface BPDiaTaskNode : SOLNONEX.Innovator.API.icw2pres.PRPresElement { }
    public partial interface BPDiaViewNode : SOLNONEX.Innovator.API.icw2pres.PRPresElement { }
}

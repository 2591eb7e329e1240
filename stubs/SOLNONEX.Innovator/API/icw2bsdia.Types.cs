// Stand-in for the host types of namespace SOLNONEX.Innovator.API.icw2bsdia that the plug-ins name (members: see the other files).

namespace SOLNONEX.Innovator.API.icw2bsdia
{
    public partial interface BSDia : SOLNONEX.Innovator.API.icw2pres.PRPresElement { }
    public partial interface BSDiaStateMachineNode : SOLNONEX.Innovator.API.icw2pres.PRPresElement { }
}

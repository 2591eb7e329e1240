// Stand-in for the host types of namespace SOLNONEX.Innovator.API.icw2gcdia that the plug-ins name (members: see the other files).

namespace SOLNONEX.Innovator.API.icw2gcdia
{
    public partial interface GCDia : SOLNONEX.Innovator.API.icw2pres.PRPresElement { }
}

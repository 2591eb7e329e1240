// Stand-in for the host types of namespace SOLNONEX.Innovator.API.icw2brdia that the plug-ins name (members: see the other files).

namespace SOLNONEX.Innovator.API.icw2brdia
{
    public partial interface BRDia : SOLNONEX.Innovator.API.icw2pres.PRPresElement { }
}

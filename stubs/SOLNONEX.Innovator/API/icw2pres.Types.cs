// Stand-in for the host types of namespace SOLNONEX.Innovator.API.icw2pres that the plug-ins name (members: see the other files).

namespace SOLNONEX.Innovator.API.icw2pres
{
    public partial interface PRDia : SOLNONEX.Innovator.API.icw2pres.PRPresElement { }
    public partial interface PRDiaEdge : SOLNONEX.Innovator.API.icw2pres.PRPresElement { }
    public partial interface PRDiaNode : SOLNONEX.Innovator.API.icw2pres.PRPresElement { }
    public partial interface PRDiaNote : SOLNONEX.Innovator.API.icw2pres.PRPresElement { }
    public partial interface PRDiaNoteEdge : SOLNONEX.Innovator.API.icw2pres.PRPresElement { }
    public partial interface PRPresContent : SOLNONEX.Innovator.API.icw2pres.PRPresElement { }
    public partial interface PRPresContext : SOLNONEX.Innovator.API.icw2pres.PRPresElement { }
    public partial interface PRPresElement : SOLNONEX.Innovator.API.icw2meta.ADClientAble { }
}

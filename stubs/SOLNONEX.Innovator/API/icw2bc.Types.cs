// Stand-in for the host types of namespace SOLNONEX.Innovator.API.icw2bc that the plug-ins name (members: see the other files).

namespace SOLNONEX.Innovator.API.icw2bc
{
    public partial interface BCBaseElement : SOLNONEX.Innovator.API.icw2meta.ADClientAble { }
    public partial interface BCBaseNamedStereotypeAble : SOLNONEX.Innovator.API.icw2elem.ELElement { }
    public partial interface BCExpression : SOLNONEX.Innovator.API.icw2meta.ADClientAble { }
    public partial interface BCProperty : SOLNONEX.Innovator.API.icw2meta.ADClientAble { }
    public partial interface BCRootReuseAbleElement : SOLNONEX.Innovator.API.icw2meta.ADClientAble { }
    public partial interface BCTerm : SOLNONEX.Innovator.API.icw2meta.ADClientAble { }
}

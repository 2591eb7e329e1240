// Stand-in for the host types of namespace SOLNONEX.Innovator.API.icw2model that the plug-ins name (members: see the other files).

namespace SOLNONEX.Innovator.API.icw2model
{
    public partial interface MEComment : SOLNONEX.Innovator.API.icw2meta.ADClientAble { }
    public partial interface MECommentAble : SOLNONEX.Innovator.API.icw2elem.ELElement { }
    public partial interface MECommentAssign : SOLNONEX.Innovator.API.icw2meta.ADClientAble { }
    public partial interface MEHierarchyAble : SOLNONEX.Innovator.API.icw2elem.ELElement { }
    public partial interface MEModel : SOLNONEX.Innovator.API.icw2meta.ADClientAble { }
    public partial interface MEModelElement : SOLNONEX.Innovator.API.icw2meta.ADClientAble { }
    public partial interface MEPackage : SOLNONEX.Innovator.API.icw2meta.ADClientAble { }
    public partial interface MERefAbleAsResource : SOLNONEX.Innovator.API.icw2meta.ADClientAble { }
    public partial interface MEReferenceContainerAble : SOLNONEX.Innovator.API.icw2elem.ELElement { }
    public partial interface MEStereotypeAble : SOLNONEX.Innovator.API.icw2elem.ELElement { }
    public partial interface METerm : SOLNONEX.Innovator.API.icw2meta.ADClientAble { }
}

// Stand-in for the host types of namespace SOLNONEX.Innovator.API.icw2meta that the plug-ins name (members: see the other files).

namespace SOLNONEX.Innovator.API.icw2meta
{
    public partial interface ADApplicationConfiguration : SOLNONEX.Innovator.API.icw2meta.ADClientAble { }
    public partial interface ADClientAble : SOLNONEX.Innovator.API.icw2elem.ELNamedElement, API.icw2elem.ELUUIDAble { }
    public partial class ADClientAbleNameItem { }
    public partial interface ADModel : SOLNONEX.Innovator.API.icw2meta.ADClientAble { }
    public partial interface ADTranslationAble : SOLNONEX.Innovator.API.icw2elem.ELElement { }
    public partial class ARG_MMTextValueList { }
    public partial interface MM2Locale : SOLNONEX.Innovator.API.icw2meta.ADClientAble { }
    public partial interface MMCreateTemplate : SOLNONEX.Innovator.API.icw2meta.ADClientAble { }
    public partial interface MMStereotype : SOLNONEX.Innovator.API.icw2meta.ADClientAble { }
    public partial interface MMStereotypeProperty : SOLNONEX.Innovator.API.icw2meta.ADClientAble { }
    public partial interface MMTextValue : SOLNONEX.Innovator.API.icw2meta.ADClientAble { }
}

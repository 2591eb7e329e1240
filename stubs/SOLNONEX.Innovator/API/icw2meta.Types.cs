// Stand-in for the host types of namespace SOLNONEX.Innovator.API.icw2meta that the plug-ins name (members: see the other files).

namespace SOLNONEX.Innovator.API.icw2meta
{
    public partial interface ADApplicationConfiguration : SOLNONEX.Innovator.API.icw2meta.ADClientAble { }
    public partial interface ADClientAble : SOLNONEX.Innovator.API.icw2elem.ELNamedElement, API.icw2elem.ELUUIDAble { }
    public partial class ADClientAbleNameItem { }
    public partial interface ADM2AttrModifyAble : SOLNONEX.Innovator.API.icw2elem.ELElement { }
    public partial interface ADModel : SOLNONEX.Innovator.API.icw2meta.ADClientAble { }
    public partial interface ADReferenceAble : SOLNONEX.Innovator.API.icw2elem.ELElement { }
    public partial interface ADTranslationAble : SOLNONEX.Innovator.API.icw2elem.ELElement { }
    public partial class ADTranslationAbleHelper { }
    public partial class ARG_M2LocaleDetails { }
    public partial class ARG_MMTextValueList { }
    public partial interface MM2Attribute : SOLNONEX.Innovator.API.icw2meta.ADClientAble { }
    public partial interface MM2Classification : SOLNONEX.Innovator.API.icw2meta.ADClientAble { }
    public partial interface MM2Locale : SOLNONEX.Innovator.API.icw2meta.ADClientAble { }
    public partial interface MM2TypeRange : SOLNONEX.Innovator.API.icw2meta.ADClientAble { }
    public partial interface MMAttachmentAble : SOLNONEX.Innovator.API.icw2elem.ELElement { }
    public partial interface MMCommentContainerAble : SOLNONEX.Innovator.API.icw2elem.ELElement { }
    public partial interface MMCreateTemplate : SOLNONEX.Innovator.API.icw2meta.ADClientAble { }
    public partial interface MMLabel : SOLNONEX.Innovator.API.icw2meta.ADClientAble { }
    public partial interface MMLabelAble : SOLNONEX.Innovator.API.icw2elem.ELElement { }
    public partial interface MMMenuItem : SOLNONEX.Innovator.API.icw2meta.ADClientAble { }
    public partial interface MMProfile : SOLNONEX.Innovator.API.icw2meta.ADClientAble { }
    public partial interface MMStereotype : SOLNONEX.Innovator.API.icw2meta.ADClientAble { }
    public partial interface MMStereotypeAble : SOLNONEX.Innovator.API.icw2elem.ELElement { }
    public partial interface MMStereotypeProperty : SOLNONEX.Innovator.API.icw2meta.ADClientAble { }
    public partial interface MMText : SOLNONEX.Innovator.API.icw2meta.ADClientAble { }
    public partial interface MMTextAble : SOLNONEX.Innovator.API.icw2elem.ELElement { }
    public partial interface MMTextValue : SOLNONEX.Innovator.API.icw2meta.ADClientAble { }
}

// Stand-in for the host types of namespace SOLNONEX.Innovator.API.icw2elem that the plug-ins name (members: see the other files).

namespace SOLNONEX.Innovator.API.icw2elem
{
    public partial class ARG_File { }
    public partial class ARG_GetTextTranslation { }
    public partial class ARG_ModifyByM2Attr { }
    public partial class ARG_ModifyByM2AttrOcl { }
    public partial class ARG_ModifyFlowDocumentsReq { }
    public partial class ARG_NameAbleSelectDlgNode { }
    public partial class ARG_NameValueDefault { }
    public partial class ARG_PropVal { }
    public partial class ARG_TranslationLanguage { }
    public partial class ARG_TranslationMatrix { }
    public partial class ARG_TranslationProperty { }
    public partial class ARG_TreeArgNameAbleSelectDlgNode { }
    public partial class ARG_UpdateTranslationProperty { }
    public partial class ARG_VAttrStringValue { }
    public partial class ARG_ViewBulkIn { }
    public partial class ARG_XFindAndTerm { }
    public partial class ARG_XFindPropertyTerm { }
    public partial class ARG_XFindTerm { }
    public partial class ARG_XFindVOCLTerm { }
    public partial interface DRDecision : SOLNONEX.Innovator.API.icw2meta.ADClientAble { }
    public partial interface DRDecisionAble : ELElement { }
    public partial interface DRDecisionOutputAble : ELElement { }
    public partial interface ELContAsgnAble : ELElement { }
    public partial interface ELContainerAble : ELElement { }
    public partial interface ELDeleteAble : ELElement { }
    public partial interface ELElement { }
    public partial interface ELM2TypeEnumMember : SOLNONEX.Innovator.API.icw2meta.ADClientAble { }
    public partial interface ELNamedElement : ELElement { }
    public partial interface ELNamespaceAsgnAble : ELElement { }
    public partial interface ELObject : SOLNONEX.Innovator.API.icw2meta.ADClientAble { }
    public partial interface ELPackage : SOLNONEX.Innovator.API.icw2meta.ADClientAble { }
    public partial interface ELUUIDAble : ELElement { }
    public partial class ElementInfoResult { }
}

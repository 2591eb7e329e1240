// Stand-in for the host types of namespace SOLNONEX.Innovator.API.icw2elem that the plug-ins name (members: see the other files).

namespace SOLNONEX.Innovator.API.icw2elem
{
    public partial class ARG_File { }
    public partial class ARG_NameAbleSelectDlgNode { }
    public partial class ARG_TreeArgNameAbleSelectDlgNode { }
    public partial class ARG_ViewBulkIn { }
    public partial interface ELContainerAble : ELElement { }
    public partial interface ELElement { }
    public partial interface ELNamedElement : ELElement { }
    public partial interface ELUUIDAble : ELElement { }
    public partial class ElementInfoResult { }
}

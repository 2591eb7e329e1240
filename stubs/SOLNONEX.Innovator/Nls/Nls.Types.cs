// Stand-in for the host types of namespace SOLNONEX.Innovator.Nls that the plug-ins name (members: see the other files).

namespace SOLNONEX.Innovator.Nls
{
    public partial class NlsDlg { }
    public partial class NlsErr { }
    public partial class NlsText { }
}

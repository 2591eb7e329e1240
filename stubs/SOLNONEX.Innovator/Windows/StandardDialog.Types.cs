// Stand-in for the host types of namespace SOLNONEX.Innovator.Windows.StandardDialog that the plug-ins name (members: see the other files).

namespace SOLNONEX.Innovator.Windows.StandardDialog
{
    public partial class AskBox { }
    public enum AskBoxButtons { YesNo = 1 }
}

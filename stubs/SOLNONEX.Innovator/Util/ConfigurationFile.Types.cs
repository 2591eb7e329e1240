// Stand-in for the host types of namespace SOLNONEX.Innovator.Util.ConfigurationFile that the plug-ins name (members: see the other files).

namespace SOLNONEX.Innovator.Util.ConfigurationFile
{
    public partial class GlobalOptions { }
}

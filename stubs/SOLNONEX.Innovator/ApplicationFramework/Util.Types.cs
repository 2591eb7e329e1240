// Stand-in for the host types of namespace SOLNONEX.Innovator.ApplicationFramework.Util that the plug-ins name (members: see the other files).

namespace SOLNONEX.Innovator.ApplicationFramework.Util
{
    public partial class InoServerUtil { }
}

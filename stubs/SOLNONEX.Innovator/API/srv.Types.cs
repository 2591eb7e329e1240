// Stand-in for the host types of namespace SOLNONEX.Innovator.API.srv that the plug-ins name (members: see the other files).

namespace SOLNONEX.Innovator.API.srv
{
    public partial class Model { }
    public partial class SrvContext { }
}

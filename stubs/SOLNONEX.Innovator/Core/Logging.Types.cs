// Stand-in for the host types of namespace SOLNONEX.Innovator.Core.Logging that the plug-ins name (members: see the other files).

namespace SOLNONEX.Innovator.Core.Logging
{
    public partial class Tracer { }
}

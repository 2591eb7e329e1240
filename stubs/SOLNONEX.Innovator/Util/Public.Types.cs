// Stand-in for the host types of namespace SOLNONEX.Innovator.Util.Public that the plug-ins name (members: see the other files).

namespace SOLNONEX.Innovator.Util.Public
{
    public partial class ElementSet { }
    public partial class ExtCommand { }
    public partial class InoProgram { }
    public partial class Logger { }
}

// Stand-in for the host types of namespace SOLNONEX.Innovator.ApplicationFramework.ModelConfiguration that the plug-ins name (members: see the other files).

namespace SOLNONEX.Innovator.ApplicationFramework.ModelConfiguration
{
    public partial class ModelConfig { }
}

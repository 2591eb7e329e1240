// Stand-in for the host types of namespace SOLNONEX.Innovator.ApplicationFramework.ContentManager.Intern that the plug-ins name (members: see the other files).

namespace SOLNONEX.Innovator.ApplicationFramework.ContentManager.Intern
{
    public partial class InternalModelDockSite { }
}

// Stand-in for the host types of namespace SOLNONEX.Innovator.ApplicationFramework.Public that the plug-ins name (members: see the other files).

namespace SOLNONEX.Innovator.ApplicationFramework.Public
{
    public partial class ComponentDescription { }
    public partial interface IApplicationComponent { }
    public partial interface ICommandDispatchable { }
    public partial interface IElemWorkArea { }
    public partial class Ino { }
    public partial class ModelDockSite { }
    public partial class Request { }
    public partial class ZipStorer { }
}

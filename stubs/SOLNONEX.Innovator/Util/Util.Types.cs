// Stand-in for the host types of namespace SOLNONEX.Innovator.Util that the plug-ins name (members: see the other files).

namespace SOLNONEX.Innovator.Util
{
    public partial class ExtUri { }
    public partial class FileHelper { }
    public partial class ModelLogin { }
    public partial class NotifyPropertyChanged { }
}

// Stand-in for the host types of namespace SOLNONEX.Innovator.Util that the plug-ins name (members: see the other files).

namespace SOLNONEX.Innovator.Util
{
    public partial class NotifyPropertyChanged { }
}

// Stand-in for the host types of namespace SOLNONEX.Innovator.API.srv.excellence that the plug-ins name (members: see the other files).

namespace SOLNONEX.Innovator.API.srv.excellence
{
    public partial class ExcellenceModel { }
}

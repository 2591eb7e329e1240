// Stand-in for the host types of namespace SOLNONEX.Innovator.API.icw2class that the plug-ins name (members: see the other files).

namespace SOLNONEX.Innovator.API.icw2class
{
    public partial interface CLComponent : SOLNONEX.Innovator.API.icw2meta.ADClientAble { }
    public partial class CLComponentHelper { }
}

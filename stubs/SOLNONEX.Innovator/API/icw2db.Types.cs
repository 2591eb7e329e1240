// Stand-in for the host types of namespace SOLNONEX.Innovator.API.icw2db that the plug-ins name (members: see the other files).

namespace SOLNONEX.Innovator.API.icw2db
{
    public partial interface DBPackage : SOLNONEX.Innovator.API.icw2meta.ADClientAble { }
}

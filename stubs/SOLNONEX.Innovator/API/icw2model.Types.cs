// Stand-in for the host types of namespace SOLNONEX.Innovator.API.icw2model that the plug-ins name (members: see the other files).

namespace SOLNONEX.Innovator.API.icw2model
{
    public partial interface MERefAbleAsResource : SOLNONEX.Innovator.API.icw2meta.ADClientAble { }
}

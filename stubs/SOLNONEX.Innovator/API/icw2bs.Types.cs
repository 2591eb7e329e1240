// Stand-in for the host types of namespace SOLNONEX.Innovator.API.icw2bs that the plug-ins name (members: see the other files).

namespace SOLNONEX.Innovator.API.icw2bs
{
    public partial interface BSRegularState : SOLNONEX.Innovator.API.icw2meta.ADClientAble { }
    public partial interface BSState : SOLNONEX.Innovator.API.icw2meta.ADClientAble { }
}

// Stand-in for the host types of namespace SOLNONEX.Innovator.API.icw2br that the plug-ins name (members: see the other files).

namespace SOLNONEX.Innovator.API.icw2br
{
    public partial interface BROrgUnit : SOLNONEX.Innovator.API.icw2meta.ADClientAble { }
    public partial class BROrgUnitHelper { }
    public partial interface BRPerson : SOLNONEX.Innovator.API.icw2meta.ADClientAble { }
    public partial class BRPersonHelper { }
    public partial interface BRResource : SOLNONEX.Innovator.API.icw2meta.ADClientAble { }
    public partial interface BRResourceCL : SOLNONEX.Innovator.API.icw2meta.ADClientAble { }
    public partial class BRResourceCLHelper { }
    public partial class BRResourceHelper { }
    public partial interface BRRole : SOLNONEX.Innovator.API.icw2meta.ADClientAble { }
    public partial class BRRoleHelper { }
    public partial interface BRTechnical : SOLNONEX.Innovator.API.icw2meta.ADClientAble { }
    public partial class BRTechnicalHelper { }
}

// Stand-in for the host types of namespace SOLNONEX.Innovator.API.icw2gc that the plug-ins name (members: see the other files).

namespace SOLNONEX.Innovator.API.icw2gc
{
    public partial interface GCConcept : SOLNONEX.Innovator.API.icw2meta.ADClientAble { }
    public partial interface GCConceptConnection : SOLNONEX.Innovator.API.icw2meta.ADClientAble { }
    public partial class GCConceptHelper { }
}

// Stand-in for the host types of namespace SOLNONEX.Innovator.Util.Document that the plug-ins name (members: see the other files).

namespace SOLNONEX.Innovator.Util.Document
{
    public partial class FlowDocUtils { }
    public partial class RichTextPropertyGetter { }
}

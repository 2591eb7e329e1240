// Stand-in for the host types of namespace SOLNONEX.Innovator.Util.Document.BBCodeExport that the plug-ins name (members: see the other files).

namespace SOLNONEX.Innovator.Util.Document.BBCodeExport
{
    public partial class BBCodeExporter { }
}

// Stand-in for the host's rich-text helpers the Bpanda connector uses: plain text of a flow document, and BBCode to
// flow-document conversion.
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace SOLNONEX.Innovator.Util.Document.BBCodeImport
{
    public partial class BBCodeImporter
    {
        /// <summary>A flow document (XAML) of the BBCode text: one paragraph per line, [b] runs bold, other tags dropped.</summary>
        public static string Convert(string bbcode, string fontFamily, string fontSize, out string error)
        {
            error = null;
            XNamespace wpf = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";
            var document = new XElement(wpf + "FlowDocument",
                bbcode.Replace("\r", "").Split('\n').Select(line => new XElement(wpf + "Paragraph",
                    new XAttribute("FontFamily", fontFamily), new XAttribute("FontSize", fontSize),
                    Regex.Split(line, @"(\[b\].*?\[/b\])").Where(x => x.Length > 0).Select(part => part.StartsWith("[b]")
                        ? new XElement(wpf + "Run", new XAttribute("FontWeight", "Bold"), Strip(part))
                        : new XElement(wpf + "Run", Strip(part))))));
            return document.ToString(SaveOptions.DisableFormatting);
        }

        private static string Strip(string text) => Regex.Replace(text, @"\[/?[a-zA-Z*]+[^\]]*\]", "");
    }
}

namespace SOLNONEX.Innovator.Util.Document
{
    public partial class RichTextPropertyGetter
    {
        public string GetPlainText(bool trim) => trim ? GetPlainText().Trim() : GetPlainText();
    }
}

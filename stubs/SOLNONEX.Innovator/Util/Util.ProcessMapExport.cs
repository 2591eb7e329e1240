// Stand-in for the host utilities the process-map export (004) uses: XML attribute helpers, URI check, logging,
// flow-document text and BBCode conversion, registry culture, error texts and the result dialog.
using System;
using System.Globalization;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace SOLNONEX.Innovator.Util
{
    public partial class XmlHelper
    {
        public static string GetXmlAttributeValue(XmlElement element, string name, string defaultValue) =>
            element != null && element.HasAttribute(name) ? element.GetAttribute(name) : defaultValue;

        public static bool GetXmlAttributeValue(XmlElement element, string name, bool defaultValue) =>
            bool.TryParse(GetXmlAttributeValue(element, name, defaultValue.ToString()), out var b) ? b : defaultValue;

        public static void CreateXmlAttribute(XmlElement element, string name, string value) => element.SetAttribute(name, value);

        public static void CreateXmlAttribute(XmlElement element, string name, bool value) => element.SetAttribute(name, XmlConvert.ToString(value));
    }

    public partial class ExtUri
    {
        public ExtUri(string uri)
        {
            new Uri(uri, UriKind.Absolute);
        }
    }
}

namespace SOLNONEX.Innovator.Util.Public
{
    public partial class Logger
    {
        public static void ExceptionOut(string message, Exception exception, bool show) { }
    }
}

namespace SOLNONEX.Innovator.Util.RegistryManager
{
    public partial class RegistryManager
    {
        public static CultureInfo CultureInfo => CultureInfo.InvariantCulture;
    }
}

namespace SOLNONEX.Innovator.Util.Document
{
    public partial class FlowDocUtils
    {
        public static bool IsFlowDocument(string text) => text != null && text.TrimStart().StartsWith("<FlowDocument", StringComparison.Ordinal);

        /// <summary>The parsed document (the host returns a FlowDocument; callers hand it on or read its text positions).</summary>
        public static FlowDocumentXml ParseXML(string text) => new FlowDocumentXml(XElement.Parse(text));
    }
}

namespace SOLNONEX.Innovator.Util.Document.BBCodeExport
{
    public partial class BBCodeExporter
    {
        private readonly XElement _document;

        public BBCodeExporter(object document)
        {
            _document = (XElement)document;
        }

        /// <summary>The document as BBCode: one line per paragraph, bold runs in [b].</summary>
        public string GetBBCode() => string.Join("\n", _document.Descendants().Where(e => e.Name.LocalName == "Paragraph")
            .Select(p => string.Concat(p.Elements().Select(r => (string)r.Attribute("FontWeight") == "Bold" ? "[b]" + r.Value + "[/b]" : r.Value)))) + "\n";
    }
}

namespace SOLNONEX.Innovator.Nls
{
    public partial class NlsErr
    {
        public static string ErrorReadingFileMsg => "Error reading {0}.";
    }
}

namespace SOLNONEX.Innovator.Windows.StandardDialog
{
    public partial class ResultDlg
    {
        /// <summary>The last result shown (type, message, file, log), for the caller's checks.</summary>
        public static (ResultType Type, string Message, string File, string Log) Last { get; private set; }

        public static void ShowExportError(object cmd, string message, string file, string log) => Last = (ResultType.Error, message, file, log);

        public static void ShowExportSuccess(object cmd, ResultType type, string message, string file, string log) => Last = (type, message, file, log);
    }
}

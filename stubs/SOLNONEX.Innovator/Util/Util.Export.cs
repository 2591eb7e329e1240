// Stand-in for the host utilities that the BPMN export calls: list filter, parsed flow documents, logger, texts (Nls),
// configuration paths, busy cursor, and the site's open document.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Xml.Linq;
using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.API.srv;

namespace SOLNONEX.Innovator.Util.Server
{
    public static partial class ListUtil
    {
        public static List<T> Filter<T>(this IEnumerable list) => list?.OfType<T>().ToList() ?? new List<T>();
    }
}

namespace SOLNONEX.Innovator.Util.Document
{
    /// <summary>A parsed flow document: its XML, and as a WPF document the text positions that callers read.</summary>
    public partial class FlowDocumentXml : XElement
    {
        private object _document;

        public FlowDocumentXml(XElement xml) : base(xml)
        {
        }

        public TextPointer ContentStart => Document.ContentStart;

        public TextPointer ContentEnd => Document.ContentEnd;

        private FlowDocument Document => (FlowDocument)(_document ??= XamlReader.Parse(ToString()));
    }
}

namespace SOLNONEX.Innovator.Util.Public
{
    public partial class Logger
    {
        public static void ExceptionOut(string message, Exception exception) => ExceptionOut(message, exception, true);
    }
}

namespace SOLNONEX.Innovator.Util.ConfigurationFile
{
    /// <summary>The host's configuration of last used paths (kept in memory).</summary>
    public partial class ConfigFile
    {
        private static readonly Dictionary<string, string> Paths = new Dictionary<string, string>();

        public static string LoadPath(string key, string defaultPath) => Paths.TryGetValue(key, out var path) ? path : defaultPath;

        public static void SavePath(string key, string path) => Paths[key] = path;
    }
}

namespace SOLNONEX.Innovator.Util.Windows
{
    /// <summary>The host's busy cursor (the stand-in shows none).</summary>
    public partial class MouseCursor
    {
        public static object RegisterUntimedBusyObject(object owner)
        {
            var cookie = new object();
            return cookie;
        }

        public static void UnregisterUntimedBusyObject(object cookie) { }
    }
}

namespace SOLNONEX.Innovator.Nls
{
    public partial class NlsErr
    {
        public static string NothingSelected => "Nothing is selected.";
    }

    public partial class NlsName
    {
        public static string DummyElementName => "<unnamed>";
    }
}

namespace SOLNONEX.Innovator.ApplicationFramework.Public
{
    public partial class ModelDockSite
    {
        /// <summary>The document open in front (a diagram: an IElemWorkArea).</summary>
        public IElemWorkArea PrimaryDocument { get; set; }

        /// <summary>The work area that has the focus.</summary>
        public object ActiveWorkArea { get; set; }
    }

    public partial interface IElemWorkArea
    {
        ELElement Element { get; }
    }
}

namespace SOLNONEX.Innovator.WorkAreaContent.Diagram.Content
{
    /// <summary>The host's diagram work area.</summary>
    public partial class DiagramControl : ApplicationFramework.Public.IElemWorkArea
    {
        public ELElement Element { get; set; }
    }
}

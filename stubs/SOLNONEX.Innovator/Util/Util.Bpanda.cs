// Stand-in for the host utilities the Bpanda connector uses: login and translation mode, logging and tracing, files,
// option files, registry and environment folders, zip archives, option messages, server names, and texts (flow documents,
// BBCode); files and archives are real, log lines, traces and option messages go nowhere, the rest keeps what it was given.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.API.icw2meta;
using SOLNONEX.Innovator.API.srv;

namespace SOLNONEX.Innovator.Util
{
    public partial class ModelLogin
    {
        public string UserName { get; set; }

        public string RoleName { get; set; }
    }

    public partial class FileHelper
    {
        public static bool Exists(string path) => File.Exists(path);

        public static void Write(string content, string path) => File.WriteAllText(path, content, new UTF8Encoding(false));
    }

    public static partial class XmlElementExtensions
    {
        public static string GetXmlAttributeValue(this XmlElement element, string name, string defaultValue) => XmlHelper.GetXmlAttributeValue(element, name, defaultValue);
    }

    public partial class Log
    {
        public static void WritingIniFileErrorOut(string path, Exception exception) { }
    }

    public enum OptionType
    {
        LanguageField,
        ContentLanguage,
    }

    public partial class WindowMessage
    {
        public static void SendOptionChangedMessage(OptionType option) { }
    }
}

namespace SOLNONEX.Innovator.Util.ConfigurationFile
{
    public partial class GlobalOptions
    {
        public static double TextSize { get; set; } = 11;

        public static int ColourDisplayMode { get; set; }
    }

    public partial class ConfigFile
    {
        public static string GetPath(string fileName) => Path.Combine(Folder, fileName);
    }
}

namespace SOLNONEX.Innovator.Util.Public
{
    public partial class Logger
    {
        public static void Info(string message) { }

        public static void ExceptionOut(Exception exception) { }
    }

    public partial class ElementSet
    {
        public static ElementSet FromEnumerable(IEnumerable<ELElement> elements)
        {
            var set = new ElementSet();
            set.AddRange(elements.OfType<ADClientAble>());
            return set;
        }
    }

    public partial class SystemUtils
    {
        /// <summary>The address of a host name (null if it cannot be resolved).</summary>
        public static System.Net.IPAddress GetIPAddress(string hostName, bool a, bool b) =>
            System.Net.IPAddress.TryParse(hostName, out var address) ? address : null;

        public static string GetHostNameByIp(string ip) => null;
    }
}

namespace SOLNONEX.Innovator.Util.RegistryManager
{
    public enum RegistryEntry
    {
        InnoSyncTimeout,
    }

    public partial class RegistryManager
    {
        /// <summary>The user's language (e.g. "de_DE").</summary>
        public static string INOLANG { get; set; }

        public static Dictionary<RegistryEntry, int> Values { get; } = new Dictionary<RegistryEntry, int>();

        public static int GetIntValue(RegistryEntry entry) => Values.TryGetValue(entry, out var value) ? value : 0;
    }
}

namespace SOLNONEX.Innovator.Core.Registry
{
    public partial class RegMan
    {
        public static RegMan CurrentVersion { get; } = new RegMan();

        /// <summary>The Innovator installation folder.</summary>
        public string INOHOME { get; set; } = Path.Combine(Path.GetTempPath(), "InnovatorHome");
    }
}

namespace SOLNONEX.Innovator.Core.Services
{
    public partial class StaticServices
    {
        public static StaticServices Environment { get; } = new StaticServices();

        public StaticServices CurrentVersion => this;

        /// <summary>The Innovator temp folder (ends with a separator).</summary>
        public string INOTMP { get; set; } = Path.Combine(Path.GetTempPath(), "InnovatorTmp") + Path.DirectorySeparatorChar;
    }
}

namespace SOLNONEX.Innovator.Core.Logging
{
    public partial class Tracer
    {
        private static readonly Dictionary<string, Tracer> TRACERS = new Dictionary<string, Tracer>();

        public static Tracer Get(string name)
        {
            lock (TRACERS)
            {
                if (!TRACERS.TryGetValue(name, out var tracer))
                {
                    TRACERS[name] = tracer = new Tracer();
                }
                return tracer;
            }
        }

        public void Print(string message, bool withStack) { }

        public void PrintTime(long startTicks, string message, bool withStack) =>
            Print(message + " (" + TimeSpan.FromTicks(DateTime.Now.Ticks - startTicks).TotalMilliseconds + " ms)", withStack);
    }
}

namespace SOLNONEX.Innovator.ApplicationFramework.Public
{
    /// <summary>A zip archive being written.</summary>
    public partial class ZipStorer : IDisposable
    {
        public enum Compression
        {
            Store,
            Deflate,
        }

        private ZipArchive _archive;

        public static ZipStorer Create(string path, string comment) => new ZipStorer { _archive = ZipFile.Open(path, ZipArchiveMode.Create) };

        public void AddFile(Compression method, string path, string nameInZip, string comment) =>
            _archive.CreateEntryFromFile(path, nameInZip.Replace('\\', '/'), method == Compression.Store ? CompressionLevel.NoCompression : CompressionLevel.Optimal);

        public void Dispose() => _archive?.Dispose();
    }
}

namespace SOLNONEX.Innovator.ApplicationFramework.ModelConfiguration
{
    public partial class ModelConfig
    {
        /// <summary>The model's language (null until a model is open).</summary>
        public static ModelLanguage ModelLanguageItem { get; set; }

        public static void SetCurrentDisplayLanguage(string language) { }
    }

    public partial class ModelLanguage
    {
        public K_LOCALE IdLocale { get; set; }
    }
}

namespace SOLNONEX.Innovator.ApplicationFramework.Util
{
    public partial class InoServerUtil
    {
        /// <summary>The display name of an attribute (its name where the host has no text for it).</summary>
        public static string GetVattrNlsName(K_VATTR vattr) => vattr.ToString();

        public static string GetEnumName(K_ENUM kind, int value, SrvContext context) => kind + "." + value;
    }
}

namespace SOLNONEX.Innovator.API.srv.excellence
{
    public partial class ExcellenceModel
    {
        public ExcellenceLogin Login { get; } = new ExcellenceLogin();
    }

    public partial class ExcellenceLogin
    {
        public ExcellenceLogin AsExcellence => this;

        public ExcellenceLogin LoginId => this;

        public void SetDisplayLocale(MM2Locale locale) { }
    }
}

namespace SOLNONEX.Innovator.API.srv
{
    public partial class Model
    {
        public ModelConnection Connection { get; } = new ModelConnection();
    }

    public partial class ModelConnection
    {
        public void CacheClear() { }
    }
}

namespace SOLNONEX.Innovator.Nls
{
    public partial class NlsErr
    {
        public static string FileNotFound => "The file {0} was not found.";
        public static string TimeoutExceptionText => "The server did not answer in time.";
    }

    public partial class NlsDlg
    {
        public static string ExportFailed => "The export failed.";
    }
}

namespace SOLNONEX.Innovator.IconLibrary
{
    public partial class IconLoader
    {
        public static IconLoader Instance { get; } = new IconLoader();

        /// <summary>The host's icon of the given name (its name where the stand-in has no image).</summary>
        public object GetBitmap(string name) => name;
    }
}

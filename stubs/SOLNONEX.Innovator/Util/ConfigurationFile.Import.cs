// Stand-in for the host's per-user configuration files (XML files in the user's settings folder) and XML helpers.
using System;
using System.IO;
using System.Xml;
using SOLNONEX.Innovator.API.srv;

namespace SOLNONEX.Innovator.Util.ConfigurationFile
{
    public partial class ConfigFile
    {
        /// <summary>The folder of the user's configuration files.</summary>
        public static string Folder { get; set; } = Path.Combine(Path.GetTempPath(), "SOLNONEX.Innovator");

        private readonly XmlDocument _document = new XmlDocument();

        /// <summary>A new, empty configuration.</summary>
        public ConfigFile()
        {
            Root = (XmlElement)_document.AppendChild(_document.CreateElement("Configuration"));
        }

        /// <summary>The configuration of the file; no root if there is no such file.</summary>
        public ConfigFile(string path)
        {
            if (File.Exists(path))
            {
                _document.Load(path);
                Root = _document.DocumentElement;
            }
        }

        public XmlElement Root { get; }

        public static string GetPath(string filename, Model model, object scope)
        {
            return Path.Combine(Folder, filename);
        }

        public void Write(string path)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            _document.Save(path);
        }
    }
}

namespace SOLNONEX.Innovator.Util
{
    public partial class XmlHelper
    {
        public static XmlElement CreateXmlElement(XmlElement parent, string name)
        {
            return (XmlElement)parent.AppendChild(parent.OwnerDocument.CreateElement(name));
        }

        public static void CreateXmlAttribute(XmlElement element, string name, double value) => element.SetAttribute(name, XmlConvert.ToString(value));
    }
}

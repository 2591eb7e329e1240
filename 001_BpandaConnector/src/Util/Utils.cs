/*
 * Groups connector helpers: a lazily created tracer for diagnostic output, saving and reading the
 * Bpanda URL in an XML options file, stripping BBCode tags to plain text, and creating
 * time-stamped working folders under the temp directory. SaveOptions and ReadUrlFromOptions share
 * the file, element and attribute name fields, so changing one of them changes both the writer and
 * the reader.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml;
using SOLNONEX.Innovator.Core.Logging;
using SOLNONEX.Innovator.Core.Services;
using SOLNONEX.Innovator.Util;
using SOLNONEX.Innovator.Util.ConfigurationFile;
using SOLNONEX.Innovator.Util.InternalDebug;

namespace SOLNONEX.Innovator.Plugins.BpandaConnector.Util
{
  internal static class Utils
  {
    private static Tracer _tracer;
    private static Tracer BpandaTracer
    {
        get
        {
            // The tracer is fetched on first use and cached for later calls.
            return _tracer ?? (_tracer = Tracer.Get("BpandaConnector"));
        }
    }

    internal static void TracerOut(string s)
    {
      BpandaTracer.Print(s, false);
    }
    private static string OptionsFileName = "BpandaOptions.xml";
    internal static void SaveOptions(string bpandaUrlText)
    {
      string fullPath = ConfigFile.GetPath(OptionsFileName);
      try
      {
        // The element is built on a new ConfigFile that is not loaded from fullPath, so only the
        // URL attribute is written.
        ConfigFile cf = new ConfigFile();

        XmlElement xEle = XmlHelper.CreateXmlElement(cf.Root, OptionElementName);

        XmlHelper.CreateXmlAttribute(xEle, OptionAttrName, bpandaUrlText);
        cf.Write(fullPath);
      }
      catch (Exception e)
      {
        Log.WritingIniFileErrorOut(fullPath, e);
      }
    }

    /// <summary>
    /// Static field initializers run before the class is first used, so these values are set before
    /// SaveOptions runs even though they are declared after it.
    /// </summary>
    private static string OptionElementName = "Options";
    private static string OptionAttrName = "BpandaUrl";
    internal static string ReadUrlFromOptions()
    {
      string bpandaUrlText = null;

      string fullPath = ConfigFile.GetPath(OptionsFileName);
      try
      {
        XmlElement xEle = null;
        ConfigFile cf = new ConfigFile(fullPath);
        // Returns null when the file has no root, when no Options element exists, or when reading
        // fails; only the first Options element is read.
        if (cf.Root == null) return null;

        XmlNodeList xmlElementsNodeList = cf.Root.GetElementsByTagName(OptionElementName);
        if (xmlElementsNodeList.Count > 0)
          xEle = xmlElementsNodeList[0] as XmlElement;

        if (xEle == null) return null;

        bpandaUrlText = xEle.GetXmlAttributeValue(OptionAttrName, string.Empty);
      }
      catch (Exception e)
      {
        Log.WritingIniFileErrorOut(fullPath, e);
      }
      return bpandaUrlText;
    }

    public static string GetPlainText(string bbcode)
    {
      string result = bbcode ?? string.Empty;
      // remove bbcode
      cp("b");
      cp("i");
      cp("u");
      cp("s");
      cp("*");
      cp("table");
      cp("tr");
      cp("td");
      cp("ol");
      cp("ul");
      cp("li");
      cp("center");
      cp("justify");
      cp("right");
      cp("left");
      cp("email");
      cp("pre");

      // Tags that can carry attributes, such as [color=red], are removed after the plain ones.
      cp("color", true);
      cp("spoiler", true);
      cp("size", true);
      cp("code", true);
      cp("list", true);
      cp("url", true);
      cp("img", true);
      cp("quote", true);
      cp("metadata", true);

      void cp(string value, bool alsoAttributes = false)
      {
        string begin = "[" + value + "]";
        string end = "[/" + value + "]";
        result = result.Replace(begin, string.Empty);
        result = result.Replace(end, string.Empty);

        if (!alsoAttributes)
          return;

        begin = "[" + value;
        int index = result.IndexOf(begin);
        while (index > -1)
        {
          // Skips the tag name plus one character and cuts up to the next ]. With [color=red]hi,
          // index is 0, t becomes red]hi, index2 is 3 and the result is hi; when no ] follows, the
          // loop stops and the rest stays.
          string t = result.Substring(Math.Min(index + begin.Length + 1, result.Length)); 
          int index2 = t.IndexOf("]");
          if (index2 > -1) result = result.Substring(0, index) + t.Substring(index2 + 1);
          else break;
          index = result.IndexOf(begin);
        }
      }

      return result;
    }

    public static string CreateDirectory(string name)
    {
      // Definiere den Basis-Ordner im TEMP-Verzeichnis
      string baseDir = Path.Combine(StaticServices.Environment.CurrentVersion.INOTMP, name);

      // Stelle sicher, dass der Basis-Ordner existiert
      if (!Directory.Exists(baseDir))
      {
        Directory.CreateDirectory(baseDir);
      }

      // Erstelle einen eindeutigen Unterordner mit Zeitstempel
      string subDir = DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss");
      string fullSubDir = Path.Combine(baseDir, subDir);
      Directory.CreateDirectory(fullSubDir);

      // Älteste Unterordner bereinigen, wenn mehr als 10 vorhanden sind
      DirectoryInfo dirInfo = new DirectoryInfo(baseDir);
      DirectoryInfo[] subDirs = dirInfo.GetDirectories();

      // Sortiere nach Erstellungszeit (neuester zuerst)
      Array.Sort(subDirs, (x, y) => y.CreationTime.CompareTo(x.CreationTime));      
      for (var i = 10; i < subDirs.Length; i++)
      {
        try
        {
          subDirs[i].Delete(true);
        }
        catch (Exception e)
        {
          BpandaTracer.Print($"Fehler beim Löschen des Ordners '{subDirs[i].FullName}': {e.Message}", false);
        }        
      }
      BpandaTracer.Print($"Erstellter Unterordner: {fullSubDir}", false);

      return fullSubDir;
    }

  }
}

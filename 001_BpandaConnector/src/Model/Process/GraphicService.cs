/*
 * Exports diagrams as SVG files for each display language, one folder per two-letter language
 * code, and rewrites each SVG to add a layer of invisible, linked hotspot shapes over the
 * diagram's elements. The model locale gets every diagram. Other supported locales get only the
 * diagrams that appear in their translation-state lists. The work is queued on the UI dispatcher
 * and runs one language after another: the exporter's completion delegate switches the display
 * language and queues the next CreateSvg run. The shared enumerator, the current language and the
 * cancelled flag carry state between these callbacks. exportDiagramCallback receives each written
 * file or error and can stop the run by returning false, and exportCompletedCallback receives the
 * final cancelled flag.
 */
using System;
using System.Xml;
using System.Linq;
using System.Text;
using System.Windows;
using System.Threading;
using System.IO;
using System.Diagnostics;
using System.Collections.Generic;
using System.Windows.Threading;
using SOLNONEX.Innovator.Util;
using SOLNONEX.Innovator.Util.Public;
using SOLNONEX.Innovator.API.icw2bp;
using SOLNONEX.Innovator.API.icw2bc;
using SOLNONEX.Innovator.API.icw2meta;
using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.ApplicationFramework;
using SOLNONEX.Innovator.ApplicationFramework.Public;
using SOLNONEX.Innovator.Plugins.BPMNExport.Utilities;
using SOLNONEX.Innovator.WorkAreaContent.Diagram;
namespace SOLNONEX.Innovator.Plugins.BpandaConnector.Model.Process
{
  internal class GraphicService
  {
    /// <summary>
    /// Two-letter lowercase codes that a non-model locale must match to be exported. The model
    /// locale is exported whatever its code.
    /// </summary>
    private readonly List<string> _listSupported = new List<string>() { "de", "en", "es", "fr", "it", "pl" };
    public void ExportGraphics(IList<API.icw2pres.PRPresContext> listDia, string path, Action<bool> exportCompletedCallback, Func<API.icw2pres.PRPresContext, string, Exception, bool> exportDiagramCallback)
    {
      // The exporter comes from the diagram component of the dock site. If it is not found, the
      // Export call in CreateSvg is skipped.
      ISvgExporter svgExporter = null;
      if (Ino.Site != null)
      {
        var diaComp = ((ApplicationFramework.ContentManager.Intern.InternalModelDockSite)Ino.Site).GetComponent("SOLNONEX.Innovator.WorkAreaContent.Diagram") as DiagramComponent;
        if (diaComp != null)
          svgExporter = diaComp;
      }
      // Maps a locale name to its two-letter code and the diagrams to export for it. The code also
      // names the output subfolder.
      Dictionary<string, Tuple<string, List<API.icw2pres.PRPresContext>>> dictLanguage = new Dictionary<string, Tuple<string, List<API.icw2pres.PRPresContext>>>();

      API.icw2meta.ARG_M2LocaleDetails modelLocale = null;
      if (ApplicationFramework.Public.Ino.Site?.Model.AsExcellenceModel.ModelRoot != null)
      {
        foreach (API.icw2meta.ARG_M2LocaleDetails localeDetail in ApplicationFramework.Public.Ino.Site.Model.AsExcellenceModel.ModelRoot.GetM2LocaleDetails())
        {
          if (localeDetail.OhTrans != null)
          {
            // A locale is skipped when its locale string starts with the code of an entry already
            // added. For example, after en_US is added, en_GB is skipped because it starts with
            // "en". Model-locale entries are added only after the loop, so they take no part in
            // this check.
            bool alreadyAdded = false;
            foreach (KeyValuePair<string, Tuple<string, List<API.icw2pres.PRPresContext>>> pair in dictLanguage)
            {
              if (localeDetail.KLocale.ToString().StartsWith(pair.Value.Item1))
              {
                alreadyAdded = true;
                break;
              }
            }
            if (!alreadyAdded)
            {
              if (localeDetail.IsModelLocale)
              {
                modelLocale = localeDetail;
              }
              else
              {
                // Takes the first two characters of the locale string, so the string must be at
                // least two characters long or Substring throws.
                string langCode = localeDetail.KLocale.ToString().Substring(0, 2).ToLower();
                if (_listSupported.Contains(langCode))
                {
                  List<API.icw2elem.ELElement> list = listDia.OfType<API.icw2elem.ELElement>().ToList();
                  // The diagrams are passed as elements, and the result splits them by translation
                  // state. Diagrams found in none of the three lists are left out for this locale.
                  ARG_FilterTranslationState fts = localeDetail.OhTrans.GetFilterByTranslationState(list, true);                  
                  if (fts.ObsoleteTranslations.Any() || fts.PartialTranslated.Any() || fts.UpToDateTranslations.Any())
                  {
                    var listDia2 = new List<API.icw2pres.PRPresContext>();
                    listDia2.AddRange(fts.ObsoleteTranslations.OfType<API.icw2pres.PRPresContext>());
                    listDia2.AddRange(fts.PartialTranslated.OfType<API.icw2pres.PRPresContext>());
                    listDia2.AddRange(fts.UpToDateTranslations.OfType<API.icw2pres.PRPresContext>());                    
                    // Distinct removes a diagram that appears in more than one state list.
                    dictLanguage[localeDetail.Name] = new Tuple<string, List<API.icw2pres.PRPresContext>>(langCode, listDia2.Distinct().ToList());
                  }                  
                }
              }
            }
          }
        }
      }
      if (modelLocale != null)
      {
        // Inserted after the loop, so the model locale is the final entry and receives the full
        // diagram list.
        dictLanguage[modelLocale.Name] = new Tuple<string, List<API.icw2pres.PRPresContext>>(modelLocale.KLocale.ToString().Substring(0, 2).ToLower(), listDia.ToList());
      }
      // The enumerator is shared with the completion delegate below, which advances it after each
      // language and disposes it when the run ends. When there are no entries the method returns
      // without calling either callback.
      var languageEnumerator = dictLanguage.GetEnumerator();
      if (languageEnumerator.MoveNext() == false)
        return;
      var language = languageEnumerator.Current;      
      bool cancelled = false;
      // Queued at ApplicationIdle, so the export starts once the UI has finished its pending work.
      Ino.Window.Dispatcher?.BeginInvoke(DispatcherPriority.ApplicationIdle, new SendOrPostCallback(delegate
      {
        // The display language changes only when more than one language is exported. The final
        // dictionary entry gets null rather than its key, and every other entry gets its locale
        // name.
        if (dictLanguage.Count > 1) {
          ModelConfiguration.ModelConfig.SetCurrentDisplayLanguage(dictLanguage.Last().Equals(language) ? null : language.Key);
          WindowMessage.SendOptionChangedMessage(OptionType.LanguageField);
          Thread.Sleep(5000);
        }
        // Exports one language: it clears that language's folder, exports its diagrams, and leaves
        // the move to the next language to the completion delegate.
        void CreateSvg()
        {
          var listDia2 = new List<API.icw2pres.PRPresContext>();
          listDia2.AddRange(language.Value.Item2);
          string tmp2 = Path.Combine(path, language.Value.Item1);
          // An existing folder is emptied and removed first, so files from an earlier run do not
          // survive. Files go first, then subfolders recursively, then the now-empty folder.
          if (Directory.Exists(tmp2))
          {
            try
            {
              var di = new DirectoryInfo(tmp2);
              foreach (FileInfo file in di.EnumerateFiles())
              {
                file.Delete();
              }
              foreach (DirectoryInfo dir in di.EnumerateDirectories())
              {
                dir.Delete(true);
              }
              Directory.Delete(tmp2);
            }
            catch (IOException ioe)
            {
              // An IOException ends the whole run: the display language is reset to null and
              // exportCompletedCallback is called with true.
              Logger.ExceptionOut(ioe);
              cancelled = true;
              ModelConfiguration.ModelConfig.SetCurrentDisplayLanguage(null);
              WindowMessage.SendOptionChangedMessage(OptionType.LanguageField);
              exportCompletedCallback(cancelled);
              languageEnumerator.Dispose();
              return;
            }
          }

          Directory.CreateDirectory(tmp2);          
          // The first delegate runs once per exported diagram and the second runs when this
          // language's export finishes. Colour mode comes from the global options, with no display
          // language passed here.
          svgExporter?.Export(listDia2, tmp2, delegate (object arg1, IEnumerable<object> arg2)
          {
            // Once a diagram has failed or been refused, every later per-diagram call returns at
            // once, before the finally block.
            if (cancelled)
              return;
            try
            {
              if (!(arg1 is IImageMapsCreator creator) || arg2 == null)
                return;
              List<object> temp = arg2.ToList();
              // The second item must be the output folder and the last item the diagram. Any other
              // shape of arguments is ignored without writing a file.
              if (temp.Count < 2 || !(temp[1] is string) || !(temp.Last() is API.icw2pres.PRPresContext))
                return;
              string path2 = (string)temp[1];
              API.icw2pres.PRPresContext diaRoot = temp.Last() as API.icw2pres.PRPresContext;
              string filename = GenerateFileName(diaRoot, path2);
              try
              {
                // Image maps are created before the SVG is saved. The early returns below leave
                // the file as SaveSvg wrote it and do not call exportDiagramCallback.
                var imageMaps = creator.CreateImageMaps();
                creator.SaveSvg(filename);
                XmlDocument xmlDocument = new XmlDocument();
                xmlDocument.Load(filename);
                XmlNodeList elements = xmlDocument.GetElementsByTagName("svg");
                if (elements.Count <= 0) return;
                XmlElement rootElement = elements[0] as XmlElement;
                if (rootElement == null || rootElement.ParentNode == null) return;
                // The first svg element is detached and replaced by a new svg element appended to
                // the document. Its attributes are copied across, with fixed namespaces, version
                // and id added and width and height dropped.
                rootElement.ParentNode.RemoveChild(rootElement);
                XmlElement svgElement = xmlDocument.CreateElement("svg");
                xmlDocument.AppendChild(svgElement);
                foreach (var item in rootElement.Attributes)
                {
                  XmlAttribute attr = item as XmlAttribute;
                  if (attr == null)
                    continue;
                  XmlAttribute newAttr = xmlDocument.CreateAttribute(attr.Prefix, attr.LocalName, attr.NamespaceURI);
                  newAttr.Value = attr.Value;
                  svgElement.Attributes.Append(newAttr);
                }

                svgElement.SetAttribute("xmlns", "http://www.w3.org/2000/svg");
                svgElement.SetAttribute("xmlns:xlink", "http://www.w3.org/1999/xlink");
                svgElement.SetAttribute("version", "1.1");
                svgElement.SetAttribute("id", "rootNode");
                svgElement.RemoveAttribute("width");
                svgElement.RemoveAttribute("height");  
                
                // The original drawing goes into rootGroup with an identity transform.
                XmlElement rootGroup1 = xmlDocument.CreateElement("g");
                rootGroup1.SetAttribute("id", "rootGroup");
                rootGroup1.SetAttribute("transform", "matrix(1,0,0,1,0,0)");
                svgElement.AppendChild(rootGroup1);

                // The children are copied to a list first because appending a node moves it, which
                // would change the live ChildNodes collection during the loop.
                foreach (XmlNode node in rootElement.ChildNodes.OfType<XmlNode>().ToList())
                {
                  rootGroup1.AppendChild(node);
                }
                XmlElement rootGroup2 = xmlDocument.CreateElement("g");
                svgElement.AppendChild(rootGroup2);
                rootGroup2.SetAttribute("id", "imageMapGroup");
                // Hotspot coordinates are scaled by 0.75, so a map point at (400,200) is drawn at
                // (300,150).
                rootGroup2.SetAttribute("transform", "matrix(0.75,0,0,0.75,0,0)");
                XmlDocument owner = rootGroup2.OwnerDocument;
                if (owner == null)
                  return;                
                var ext = imageMaps as IList<ImageMapEntry> ?? imageMaps.ToList();
                Dictionary<API.icw2elem.ELElement, List<ImageMapEntry>> dictImageMaps = new Dictionary<API.icw2elem.ELElement, List<ImageMapEntry>>();
                // Assignment and expression entries are redirected to the element they refer to.
                // The checks run in sequence, so an expression owned by a constraint assignment
                // ends up at the constraint. Entries are then grouped by the resulting element.
                foreach (var imageMapEntry in ext)
                {
                  ImageMapEntry tmpEntry = imageMapEntry;
                  API.icw2model.MEValSpecOpaqueExpr vs = tmpEntry.Element as API.icw2model.MEValSpecOpaqueExpr;
                  if (vs != null)
                  {
                    tmpEntry.Element = vs.Owner;
                  }
                  API.icw2model.MEConstraintAssign conAss = tmpEntry.Element as API.icw2model.MEConstraintAssign;
                  if (conAss != null)
                  {
                    tmpEntry.Element = conAss.Constraint;
                  }
                  API.icw2model.MECommentAssign comAss = tmpEntry.Element as API.icw2model.MECommentAssign;
                  if (comAss != null)
                  {
                    tmpEntry.Element = comAss.Comment;
                  }
                  API.icw2model.MEAttachmentAssign attAss = tmpEntry.Element as API.icw2model.MEAttachmentAssign;
                  if (attAss != null)
                  {
                    tmpEntry.Element = attAss.OwningAttachment;
                  }
                  if (dictImageMaps.ContainsKey(tmpEntry.Element))
                  {
                    dictImageMaps[tmpEntry.Element].Add(tmpEntry);
                  }
                  else
                  {
                    dictImageMaps.Add(tmpEntry.Element, new List<ImageMapEntry>() { tmpEntry });
                  }
                }
                // Sequence flows are placed before all other elements. SVG paints later siblings
                // above earlier ones, so node hotspots lie over flow hotspots.
                var elementList = dictImageMaps.Keys.ToList();
                List<BPSequenceFlow> listFlows = elementList.OfType<BPSequenceFlow>().ToList();
                List<API.icw2elem.ELElement> listNodes = elementList.Where(x => !(x is BPSequenceFlow)).ToList();
                elementList.Clear();
                elementList.AddRange(listFlows);
                elementList.AddRange(listNodes);
                foreach (API.icw2elem.ELElement element in elementList)
                {
                  // All properties are registered with the cache, then Fill runs once, before any
                  // GetUniqueId call reads from it.
                  if (element is API.icw2elem.ELUUIDAble)
                  {
                    Cache.Instance.Add(element, API.icw2elem.K_CW2.UUID);
                  }
                  if (element is BCBaseElement)
                  {
                    Cache.Instance.Add(element, API.icw2elem.K_CW2.EXAMPLE_NAME);
                  }
                }
                Cache.Instance.Fill();
                foreach (API.icw2elem.ELElement element in elementList)
                {
                  string filenameMap = Cache.Instance.GetUniqueId(element);
                  // Each element becomes one link to "#" plus its unique id, wrapping a djs-visual
                  // group that holds its shapes.
                  XmlElement link = owner.CreateElement("a");
                  XmlAttribute hrefAttr = owner.CreateAttribute("xlink", "href", "http://www.w3.org/1999/xlink");
                  hrefAttr.Value = "#" + filenameMap;
                  link.Attributes.Append(hrefAttr);

                  XmlElement g1 = owner.CreateElement("g");
                  g1.SetAttribute("class", "djs-visual");

                  var listImageMaps = dictImageMaps[element];
                  if (listImageMaps.Count == 1)
                  {
                    var current = listImageMaps[0];
                    // With a single entry and no points, the whole element is skipped and no link
                    // is added for it.
                    if (current.Shape.Points.Count == 0)
                      continue;
                    if (current.IsPolyline)
                    {
                      // Polylines become a path with coordinates truncated to int. For example,
                      // (10.7,20.2),(30,40) gives "M 10 20 L 30 40". The transparent 5px stroke
                      // keeps the line invisible.
                      string d = string.Empty;
                      for (int pi = 0; pi < current.Shape.Points.Count; pi++)
                      {
                        Point p = current.Shape.Points[pi];
                        if (pi > 0) d += " L ";
                        else d += "M ";
                        d += ((int)p.X).ToString();
                        d += " ";
                        d += ((int)p.Y).ToString();
                      }
                      XmlElement g2 = owner.CreateElement("path");
                      g2.SetAttribute("d", d);
                      g2.SetAttribute("style", "fill-opacity: 0; stroke-width: 5px; fill: none; stroke: transparent; stroke-opacity: 1;");
                      g1.AppendChild(g2);
                    }
                    else
                    {
                      // Closed shapes list each point as "x,y" and repeat the first point at the
                      // end. For example, (0,0),(10,0),(10,5) gives "0,0 10,0 10,5 0,0". Both
                      // opacities are zero, so the shape is invisible.
                      StringBuilder polyPoints = new StringBuilder("");
                      for (int pi = 0; pi < current.Shape.Points.Count; pi++)
                      {
                        Point p = current.Shape.Points[pi];
                        if (pi > 0) polyPoints.Append(" ");
                        polyPoints.Append((int)p.X);
                        polyPoints.Append(",");
                        polyPoints.Append((int)p.Y);
                      }
                      polyPoints.Append(" ");
                      polyPoints.Append((int)current.Shape.Points[0].X);
                      polyPoints.Append(",");
                      polyPoints.Append((int)current.Shape.Points[0].Y);
                      XmlElement g2 = owner.CreateElement("polyline");
                      g2.SetAttribute("points", polyPoints.ToString());
                      g2.SetAttribute("style", "fill-opacity: 0; stroke-width: 5px; stroke-opacity: 0;");
                      g1.AppendChild(g2);
                    }
                  }
                  else
                  {
                    foreach (var current in listImageMaps)
                    {
                      // With several entries, only empty shapes are skipped. The link is still
                      // added even if all of its shapes were empty.
                      if (current.Shape.Points.Count == 0)
                        continue;
                      if (current.IsPolyline)
                      {
                        string d = string.Empty;
                        for (int pi = 0; pi < current.Shape.Points.Count; pi++)
                        {
                          Point p = current.Shape.Points[pi];
                          if (pi > 0) d += " L ";
                          else d += "M ";
                          d += ((int)p.X).ToString();
                          d += " ";
                          d += ((int)p.Y).ToString();
                        }
                        XmlElement g2 = owner.CreateElement("path");
                        g2.SetAttribute("d", d);
                        g2.SetAttribute("style", "fill-opacity: 0; stroke-width: 5px; fill: none; stroke: transparent; stroke-opacity: 1;");
                        g1.AppendChild(g2);
                      }
                      else
                      {
                        StringBuilder polyPoints = new StringBuilder("");
                        for (int pi = 0; pi < current.Shape.Points.Count; pi++)
                        {
                          Point p = current.Shape.Points[pi];
                          if (pi > 0) polyPoints.Append(" ");
                          polyPoints.Append((int)p.X);
                          polyPoints.Append(",");
                          polyPoints.Append((int)p.Y);
                        }
                        polyPoints.Append(" ");
                        polyPoints.Append((int)current.Shape.Points[0].X);
                        polyPoints.Append(",");
                        polyPoints.Append((int)current.Shape.Points[0].Y);
                        XmlElement g2 = owner.CreateElement("polyline");
                        g2.SetAttribute("points", polyPoints.ToString());
                        g2.SetAttribute("style", "fill-opacity: 0; stroke-width: 5px; stroke-opacity: 0;");
                        g1.AppendChild(g2);
                      }                      
                    }                    
                  }                  
                  link.AppendChild(g1);
                  rootGroup2.AppendChild(link);                  
                }
                
                // The rewritten document overwrites the file that SaveSvg produced.
                xmlDocument.Save(filename);
                // A false return stops the export for all remaining diagrams and languages.
                if (exportDiagramCallback.Invoke(diaRoot, filename, null) == false)
                {
                  cancelled = true;
                  return;
                }
              }
              catch (Exception ex)
              {
                // Any failure is reported with a null diagram and file name and cancels the run.
                exportDiagramCallback.Invoke(null, null, ex);
                cancelled = true;
                return;
              }
            }
            finally
            {
              // Runs after every processed diagram, including the early returns inside the try
              // block.
              Ino.Model.Connection.CacheClear();
              GC.Collect();
            }
          }, delegate (object b)
          {
            // The run ends after the final dictionary entry or on cancel. Only a cancel resets the
            // display language before exportCompletedCallback is called.
            if (language.Equals(dictLanguage.Last()) | cancelled)
            {
              if (cancelled) { ModelConfiguration.ModelConfig.SetCurrentDisplayLanguage(null); WindowMessage.SendOptionChangedMessage(OptionType.LanguageField); }
              exportCompletedCallback(cancelled);
              languageEnumerator.Dispose();
              return;
            }
            if (languageEnumerator.MoveNext() == false)
              return;
            language = languageEnumerator.Current;
            // The next language is set and announced, then the thread sleeps before CreateSvg is
            // queued again at idle priority for that language.
            ModelConfiguration.ModelConfig.SetCurrentDisplayLanguage(dictLanguage.Last().Equals(language) ? null : language.Key);
            WindowMessage.SendOptionChangedMessage(OptionType.LanguageField);
            Thread.Sleep(6000);
            Ino.Window.Dispatcher?.BeginInvoke(DispatcherPriority.ApplicationIdle, new SendOrPostCallback((b) =>
            {
              CreateSvg();
            }), null);
          }, ConfigurationFile.GlobalOptions.ColourDisplayMode, display_language: null);          
        }
        CreateSvg();
      }), null);
    }

    /// <summary>
    /// Returns the SVG path for a UUID-able element: the folder plus "_" + UUID + ".svg". For
    /// example, UUID abc in C:\out\en gives C:\out\en\_abc.svg.
    /// </summary>
    public static string GenerateFileName(API.icw2elem.ELElement presContext, string path)
    {
      var uuidAble = presContext as API.icw2elem.ELUUIDAble;
      if (uuidAble == null)
      {
        // For other elements this returns the cached name alone, with no folder or extension.
        return Cache.Instance.Get(presContext, API.icw2elem.K_CW2.NAME);
      }

      string filename = "_" + Cache.Instance.Get(uuidAble, API.icw2elem.K_CW2.UUID) + ".svg";
      return Path.Combine(path, filename);
    }


  }
}

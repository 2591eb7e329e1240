/*
 * Renders the given diagrams to SVG once per content language and restructures each file with
 * clickable image maps. ExportGraphics first builds a map from locale name to a two-letter folder
 * code and the diagrams translated into that locale, then adds the model locale with every
 * diagram. The work runs as a chain on the UI dispatcher: SetLanguageThenExport switches the
 * display language and calls Export, the SVG exporter's completion callback calls NextLanguage,
 * and NextLanguage switches language and schedules Export again until the last entry or a
 * cancellation. The local functions share language, cancelled and the enumerator through the
 * closure.
 */
using SOLNONEX.Innovator.API.icw2bc;
using SOLNONEX.Innovator.API.icw2bp;
using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.API.icw2metabase;
using SOLNONEX.Innovator.API.icw2meta;
using SOLNONEX.Innovator.API.icw2model;
using SOLNONEX.Innovator.API.icw2pres;
using SOLNONEX.Innovator.ApplicationFramework.ContentManager.Intern;
using SOLNONEX.Innovator.ApplicationFramework.ModelConfiguration;
using SOLNONEX.Innovator.ApplicationFramework.Public;
using SOLNONEX.Innovator.Dialog.Public;
using SOLNONEX.Innovator.Plugins.BPMNExport.Utilities;
using SOLNONEX.Innovator.Util;
using SOLNONEX.Innovator.Util.ConfigurationFile;
using SOLNONEX.Innovator.Util.Public;
using SOLNONEX.Innovator.WorkAreaContent.Diagram;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Xml;

namespace SOLNONEX.Innovator.Plugins.BpandaConnector.Model
{
    /// <summary>
    /// Export Graphics
    /// </summary>
    internal class GraphicService
    {
        /// <summary>
        /// Returns right after scheduling; exportDiagramCallback is called per saved SVG or once
        /// with an exception, and NextLanguage calls exportCompletedCallback with the cancelled
        /// flag when the chain ends.
        /// </summary>
        public void ExportGraphics(
            IList<PRPresContext> listDia,
            string path,
            Action<bool> exportCompletedCallback,
            Func<PRPresContext, string, Exception, bool> exportDiagramCallback)
        {
            // The exporter is the diagram component looked up on the dock site; with no site or no
            // such component it stays null, and Export then creates folders but renders nothing.
            ISvgExporter svgExporter = null;
            if (Ino.Site != null)
            {
                var diagramModule = ((InternalModelDockSite)Ino.Site).GetComponent("SOLNONEX.Innovator.WorkAreaContent.Diagram") as DiagramComponent;
                if (diagramModule != null)
                {
                    svgExporter = diagramModule;
                }
            }

            // Key is the locale name; the value holds the lower-case two-letter code used as
            // folder name and the diagrams to render for that locale.
            var dictLanguage = new Dictionary<string, Tuple<string, List<PRPresContext>>>();
            ARG_M2LocaleDetails modelLocal = null;
            if (Ino.Site?.Model.AsExcellenceModel.ModelRoot != null)
            {
                #region calculate Languages
                foreach (var locale in Ino.Site.Model.AsExcellenceModel.ModelRoot.GetM2LocaleDetails())
                {
                    // Locales without a translation object cannot be filtered by translation
                    // state, so they are ignored.
                    if (locale.OhTrans == null)
                    {
                        continue;
                    }
                    var languageSkip = false;
                    // Skips a locale whose locale text begins with a code already collected, so
                    // each two-letter code gets at most one entry; because this test runs before
                    // the model-locale test, the model locale is skipped too when an earlier
                    // locale took its code. The comparison is case-sensitive against the
                    // lower-cased code.
                    foreach (var kv in dictLanguage)
                    {
                        if (locale.KLocale.ToString().StartsWith(kv.Value.Item1))
                        {
                            languageSkip = true;
                            break;
                        }
                    }
                    if (languageSkip)
                    {
                        continue;
                    }

                    // The model locale is remembered instead of filtered and is added after the
                    // loop.
                    if (locale.IsModelLocale)
                    {
                        modelLocal = locale;
                        continue;
                    }

                    // Takes the first two characters, lower-cased; locale text shorter than two
                    // characters makes Substring throw. Only codes listed in _listSupported go on.
                    var countryCode = locale.KLocale.ToString().Substring(0, 2).ToLower();
                    if (_listSupported.Contains(countryCode) == false)
                    {
                        continue;
                    }

                    // Classifies the diagrams by translation state for this locale; a locale with
                    // no obsolete, partly translated or up-to-date diagram contributes nothing.
                    var filter = locale.OhTrans.GetFilterByTranslationState(listDia.OfType<ELElement>().ToList(), true);
                    if (filter.ObsoleteTranslations.Any() == false && filter.PartialTranslated.Any() == false &&
                        filter.UpToDateTranslations.Any() == false)
                    {
                        continue;
                    }

                    // Only diagrams that are PRPresContext in one of the three states are rendered
                    // for this locale; Distinct drops a diagram listed under more than one state.
                    var listPresTranslate = new List<PRPresContext>();
                    listPresTranslate.AddRange(filter.ObsoleteTranslations.OfType<PRPresContext>());
                    listPresTranslate.AddRange(filter.PartialTranslated.OfType<PRPresContext>());
                    listPresTranslate.AddRange(filter.UpToDateTranslations.OfType<PRPresContext>());
                    dictLanguage[locale.Name] = new Tuple<string, List<PRPresContext>>(countryCode, listPresTranslate.Distinct().ToList());
                }

                #endregion
            }
            // Inserted after all other locales and exports every given diagram regardless of
            // translation state.
            if (modelLocal != null)
            {
                dictLanguage[modelLocal.Name] = new Tuple<string, List<PRPresContext>>(
                    modelLocal.KLocale.ToString().Substring(0, 2).ToLower(), listDia.ToList());
            }

            // The enumerator stays open across the asynchronous chain and is advanced by
            // NextLanguage; with an empty map nothing is scheduled and no callback fires.
            var languageEnumerator = dictLanguage.GetEnumerator();
            if (!languageEnumerator.MoveNext())
            {
                return;
            }

            var language = languageEnumerator.Current;
            var cancelled = false;
            // Starts the chain once the dispatcher is idle; if the window has no dispatcher
            // nothing runs and no callback fires.
            Ino.Window.Dispatcher?.BeginInvoke(System.Windows.Threading.DispatcherPriority.ApplicationIdle,
                (SendOrPostCallback)SetLanguageThenExport, null);

            #region local help function


            void SetLanguageThenExport(object b)
            {
                // With a single language the display language is left as it is. Otherwise it is
                // set to the current key, or to null when the current entry equals the map's last
                // entry, the option change is broadcast, and the dispatcher thread blocks for five
                // seconds before rendering.
                if (dictLanguage.Count > 1)
                {
                    // if language is the last one then do not update language
                    ModelConfig.SetCurrentDisplayLanguage(dictLanguage.Last().Equals(language) ? null : language.Key);
                    WindowMessage.SendOptionChangedMessage(OptionType.ContentLanguage);
                    Thread.Sleep(5000);
                }
                Export();
            }

            // Renders one language: clears its output folder, then hands its diagram list to the
            // SVG exporter with a per-diagram callback and a completion callback that moves on.
            void Export()
            {
                var tempListDia = new List<PRPresContext>();
                tempListDia.AddRange(language.Value.Item2);
                // For example, a locale with code "de" writes into path combined with "de".
                var filePath = Path.Combine(path, language.Value.Item1);
                // An existing folder is emptied and removed so files from an earlier run do not
                // remain; an IOException here marks the run cancelled and lets NextLanguage end
                // it, resetting the display language and reporting cancellation.
                if (Directory.Exists(filePath))
                {
                    try
                    {
                        var d = new DirectoryInfo(filePath);
                        foreach (FileInfo file in d.EnumerateFiles())
                        {
                            file.Delete();
                        }
                        foreach (DirectoryInfo subDirectory in d.EnumerateDirectories())
                        {
                            subDirectory.Delete(true);
                        }
                        Directory.Delete(filePath);
                    }
                    catch (IOException e)
                    {
                        Logger.ExceptionOut(e);
                        cancelled = true;
                        NextLanguage();
                        return;
                    }
                }
                // The folder is created before rendering, so every SVG of this language is written
                // into it.
                Directory.CreateDirectory(filePath);
                svgExporter?.Export(
                    tempListDia, 
                    filePath, 
                    (arg1, arg2) =>
                    {
                        // After a cancellation later diagrams are ignored; this return comes
                        // before the try, so the cache clearing in finally is skipped as well.
                        if (cancelled)
                        {
                            return;
                        }
                        try
                        {
                            // The first argument must offer image maps, and the second a result
                            // list with the SVG path at index 1 and the diagram as its last item;
                            // otherwise the diagram is skipped without error, though finally still
                            // runs.
                            if (!(arg1 is IImageMapsCreator imageMapsCreator) || arg2 == null)
                            {
                                return;
                            }
                            var listResult = arg2.ToList();
                            if (imageMapsCreator == null || listResult.Count < 2 || !(listResult[1] is string) ||
                                !(listResult.Last() is PRPresContext))
                            {
                                return;
                            }

                            var svgFilePath = (string) listResult[1];

                            var curPresContext = listResult.Last() as PRPresContext;

                            // The output name comes from the diagram's UUID, combined with the
                            // path taken from index 1.
                            var fileName = GenerateFileName(curPresContext, svgFilePath);

                            try
                            {
                                // Image maps are read before SaveSvg writes the SVG to fileName;
                                // the file is then reloaded as XML to be restructured.
                                var imagemaps = imageMapsCreator.CreateImageMaps();
                                imageMapsCreator.SaveSvg(fileName);

                                var doc = new XmlDocument();
                                doc.Load(fileName);
                                var list = doc.GetElementsByTagName("svg");
                                if (list.Count <= 0)
                                {
                                    return;
                                }

                                // Only the first svg element is rewritten; if it is missing or has
                                // no parent, the file stays as SaveSvg wrote it and no diagram
                                // callback is made.
                                if (!(list[0] is XmlElement svgNode) || svgNode.ParentNode == null)
                                {
                                    return;
                                }

                                // remove <svg> node and re-create without fixed dimensions
                                svgNode.ParentNode.RemoveChild(svgNode);

                                // When the svg element was the document root, removing it leaves
                                // the document without a root, so the new element is appended as
                                // root. Each attribute is recreated with its prefix, namespace and
                                // value.
                                var svg = doc.CreateElement("svg");
                                doc.AppendChild(svg);
                                foreach (var attribute in svgNode.Attributes)
                                {
                                    if (!(attribute is XmlAttribute attr))
                                    {
                                        continue;
                                    }

                                    var newAttr = doc.CreateAttribute(attr.Prefix, attr.LocalName, attr.NamespaceURI);
                                    newAttr.Value = attr.Value;
                                    svg.Attributes.Append(newAttr);
                                }

                                // These attributes are set after copying, so they replace any
                                // copied attribute of the same name.
                                svg.SetAttribute("xmlns", "http://www.w3.org/2000/svg");
                                svg.SetAttribute("xmlns:xlink", "http://www.w3.org/1999/xlink");
                                svg.SetAttribute("version", "1.1");
                                svg.SetAttribute("id", "rootNode");
                                svg.RemoveAttribute("width");
                                svg.RemoveAttribute("height");
                                // All original content is moved into this group, which starts with
                                // an identity transform.
                                var rootGroup = doc.CreateElement("g");
                                rootGroup.SetAttribute("id", "rootGroup");
                                rootGroup.SetAttribute("transform", "matrix(1,0,0,1,0,0)");
                                svg.AppendChild(rootGroup);

                                // Children are copied into a list first because AppendChild moves
                                // each node out of svgNode, which would change ChildNodes while it
                                // is being enumerated.
                                var svgChildNodeList = svgNode.ChildNodes.OfType<XmlNode>().ToList();
                                foreach (var childNode in svgChildNodeList)
                                {
                                    rootGroup.AppendChild(childNode);
                                }

                                // create imageMapGroup
                                var imageMapGroup = doc.CreateElement("g");
                                // Image maps go into a separate group after rootGroup, so they are
                                // drawn above the diagram; its matrix scales map coordinates by
                                // 0.75, e.g. a map point at (400, 200) lands at (300, 150).
                                svg.AppendChild(imageMapGroup);
                                imageMapGroup.SetAttribute("id", "imageMapGroup");
                                imageMapGroup.SetAttribute("transform", "matrix(0.75,0,0,0.75,0,0)");
                                var document = imageMapGroup.OwnerDocument;
                                if (document == null)
                                {
                                    return;
                                }
                                // hold image maps dictionary with element and image maps those belong to it.
                                IList<ImageMapEntry> listMaps = imagemaps as IList<ImageMapEntry> ??
                                                                imagemaps.ToList();
                                // The type tests run in sequence, so a replaced element is tested
                                // again by the later ones; for example, an opaque expression whose
                                // owner is a constraint assignment ends up as that constraint. All
                                // entries of one element end up under one key.
                                var dictMaps = new Dictionary<ELElement, List<ImageMapEntry>>();
                                foreach (var imageMapEntry in listMaps)
                                {
                                    var filledImageMap = imageMapEntry;
                                    if (filledImageMap.Element is MEValSpecOpaqueExpr opaqueExpr)
                                    {
                                        // found a opaqueExpr & custom tag containing opaqueExpr
                                        filledImageMap.Element = opaqueExpr.Owner as ELElement;
                                    }

                                    if (filledImageMap.Element is MEConstraintAssign assign)
                                    {
                                        // found an model constraint element
                                        filledImageMap.Element = assign.Constraint;
                                    }

                                    if (filledImageMap.Element is MECommentAssign comment)
                                    {
                                        // found a BpComment element
                                        filledImageMap.Element = comment.Comment;
                                    }

                                    if (filledImageMap.Element is MEAttachmentAssign attachment)
                                    {
                                        // found an attachment element
                                        filledImageMap.Element = attachment.OwningAttachment;
                                    }

                                    if (dictMaps.ContainsKey(filledImageMap.Element))
                                    {
                                        dictMaps[filledImageMap.Element].Add(filledImageMap);
                                    }
                                    else
                                    {
                                        dictMaps.Add(filledImageMap.Element, new List<ImageMapEntry> { filledImageMap });
                                    }
                                }

                                // Sequence flows are moved to the front so their anchors are
                                // appended first; later siblings paint above them, so anchors of
                                // other elements lie above overlapping flow anchors.
                                var listElement = dictMaps.Keys.ToList();
                                var sequenceFlowList = listElement.OfType<BPSequenceFlow>().ToList();
                                var otherList = listElement.Where(x => !(x is BPSequenceFlow)).ToList();
                                listElement.Clear();
                                listElement.AddRange(sequenceFlowList);
                                listElement.AddRange(otherList);

                                // Registers the properties each element needs, UUID for UUID-able
                                // elements and VTYPE_DEEP for base elements, then Fill is called
                                // once, before any GetUniqueId lookup below.
                                foreach (var elm in listElement)
                                {
                                    if (elm is ELUUIDAble)
                                    {
                                        Cache.Instance.Add(elm, K_CW2.UUID);
                                    }

                                    if (elm is BCBaseElement)
                                    {
                                        Cache.Instance.Add(elm, K_CW2.VTYPE_DEEP);
                                    }
                                }
                                Cache.Instance.Fill();
                                foreach (var elm in listElement)
                                {
                                    // Each element becomes an anchor linking to "#" plus its
                                    // unique id, wrapping a djs-visual group of invisible hit
                                    // shapes.
                                    var nodeId = Cache.Instance.GetUniqueId(elm);
                                    var anchorNode = document.CreateElement("a");
                                    var anchorHrefAttribute = document.CreateAttribute("xlink", "href", "http://www.w3.org/1999/xlink");
                                    anchorHrefAttribute.Value = "#" + nodeId;
                                    anchorNode.Attributes.Append(anchorHrefAttribute);
                                    var groupMap = document.CreateElement("g");
                                    groupMap.SetAttribute("class", "djs-visual");
                                    var opaqueShape = dictMaps[elm];
                                    // A single entry with no points produces no anchor at all;
                                    // with several entries, empty ones are skipped but the anchor
                                    // is still added, even when every entry was empty.
                                    if (opaqueShape.Count == 1)
                                    {
                                        var contextShape = opaqueShape[0];
                                        if (contextShape.Shape.Points.Count == 0)
                                        {
                                            continue;
                                        }

                                        // Polyline maps become an SVG path with coordinates
                                        // truncated to integers, e.g. points (10.7, 20.2) and (30,
                                        // 40) give "M 10 20 L 30 40"; the stroke is transparent
                                        // rather than none, giving a 5px line that is painted but
                                        // not visible.
                                        if (contextShape.IsPolyline)
                                        {
                                            var dAttr = string.Empty;
                                            for (var k = 0; k < contextShape.Shape.Points.Count; k++)
                                            {
                                                var point = contextShape.Shape.Points[k];
                                                if (k > 0)
                                                {
                                                    dAttr += " L ";
                                                }
                                                else
                                                {
                                                    dAttr += "M ";
                                                }
                                                dAttr += ((int)point.X).ToString();
                                                dAttr += " ";
                                                dAttr += ((int)point.Y).ToString();
                                            }
                                            var path = document.CreateElement("path");
                                            path.SetAttribute("d", dAttr);
                                            path.SetAttribute("style",
                                                "fill-opacity: 0; stroke-width: 5px; fill: none; stroke: transparent; stroke-opacity: 1;");
                                            groupMap.AppendChild(path);
                                        }
                                        else
                                        {
                                            // Other maps become closed outlines: points are
                                            // written as "x,y" pairs and the first point is
                                            // repeated at the end, e.g. (0,0), (10,0), (10,5) give
                                            // "0,0 10,0 10,5 0,0"; fill and stroke opacity 0 hide
                                            // the shape.
                                            var builder = new StringBuilder("");
                                            for (var k = 0; k < contextShape.Shape.Points.Count; k++)
                                            {
                                                var point = contextShape.Shape.Points[k];
                                                if (k > 0)
                                                {
                                                    builder.Append(" ");
                                                }

                                                builder.Append((int)point.X);
                                                builder.Append(",");
                                                builder.Append((int)point.Y);
                                            }
                                            builder.Append(" ");
                                            builder.Append((int)contextShape.Shape.Points[0].X);
                                            builder.Append(",");
                                            builder.Append((int)contextShape.Shape.Points[0].Y);
                                            var polyline = document.CreateElement("polyline");
                                            polyline.SetAttribute("points", builder.ToString());
                                            polyline.SetAttribute("style",
                                                "fill-opacity: 0; stroke-width: 5px; stroke-opacity: 0;");
                                            groupMap.AppendChild(polyline);
                                        }
                                    }
                                    else
                                    {
                                        // Builds the same shapes as the single-entry case for
                                        // every entry, so all of them sit in one group under one
                                        // anchor.
                                        foreach (var contextShape in opaqueShape)
                                        {
                                            if (contextShape.Shape.Points.Count == 0)
                                            {
                                                continue;
                                            }

                                            if (contextShape.IsPolyline)
                                            {
                                                var dAttr = string.Empty;
                                                for (var k = 0; k < contextShape.Shape.Points.Count; k++)
                                                {
                                                    var point = contextShape.Shape.Points[k];
                                                    if (k > 0)
                                                    {
                                                        dAttr += " L ";
                                                    }
                                                    else
                                                    {
                                                        dAttr += "M ";
                                                    }
                                                    dAttr += ((int)point.X).ToString();
                                                    dAttr += " ";
                                                    dAttr += ((int)point.Y).ToString();
                                                }
                                                var path = document.CreateElement("path");
                                                path.SetAttribute("d", dAttr);
                                                path.SetAttribute("style",
                                                    "fill-opacity: 0; stroke-width: 5px; fill: none; stroke: transparent; stroke-opacity: 1;");
                                                groupMap.AppendChild(path);
                                            }
                                            else
                                            {
                                                var builder = new StringBuilder("");
                                                for (var k = 0; k < contextShape.Shape.Points.Count; k++)
                                                {
                                                    var point = contextShape.Shape.Points[k];
                                                    if (k > 0)
                                                    {
                                                        builder.Append(" ");
                                                    }

                                                    builder.Append((int)point.X);
                                                    builder.Append(",");
                                                    builder.Append((int)point.Y);
                                                }
                                                builder.Append(" ");
                                                builder.Append((int)contextShape.Shape.Points[0].X);
                                                builder.Append(",");
                                                builder.Append((int)contextShape.Shape.Points[0].Y);
                                                var polyline = document.CreateElement("polyline");
                                                polyline.SetAttribute("points", builder.ToString());
                                                polyline.SetAttribute("style",
                                                    "fill-opacity: 0; stroke-width: 5px; stroke-opacity: 0;");
                                                groupMap.AppendChild(polyline);
                                            }
                                        }
                                    }

                                    anchorNode.AppendChild(groupMap);
                                    imageMapGroup.AppendChild(anchorNode);
                                }

                                // Overwrites the file SaveSvg wrote with the restructured
                                // document.
                                doc.Save(fileName);

                                // A false result from the caller cancels the run: later diagrams
                                // are ignored and NextLanguage ends the chain.
                                if (!exportDiagramCallback(curPresContext, fileName, null))
                                {
                                    cancelled = true;
                                }
                            }
                            catch (Exception ex)
                            {
                                // Any failure while rewriting is reported with a null diagram and
                                // path, and also cancels the run.
                                exportDiagramCallback(null, null, ex);
                                cancelled = true;
                            }
                        }
                        finally
                        {
                            // Runs after every diagram that reached the try, including the early
                            // returns above, clearing the model connection cache and forcing a
                            // garbage collection.
                            Ino.Model.Connection.CacheClear();
                            GC.Collect();
                        }
                    },
                    arg => NextLanguage(), GlobalOptions.ColourDisplayMode);
            }

            // Called from the exporter's completion callback or after a failed folder cleanup; it
            // either ends the run or moves on to the next language.
            void NextLanguage()
            {
                // loop all languages
                if (language.Equals(dictLanguage.Last()) || cancelled)
                {
                    // Only a cancelled run resets the display language here; a completed run ends
                    // on the last entry, for which it was already set to null or, with one
                    // language, never changed. The enumerator is disposed after the completion
                    // callback.
                    if (cancelled)
                    {
                        // restore current display language
                        ModelConfig.SetCurrentDisplayLanguage(null);
                        WindowMessage.SendOptionChangedMessage(OptionType.ContentLanguage);
                    }
                    exportCompletedCallback(cancelled);
                    languageEnumerator.Dispose();
                    return;
                }
                // Advances to the next entry, sets and broadcasts its display language (null for
                // the last entry), blocks for six seconds, then schedules Export on the idle
                // dispatcher to continue the chain.
                if (!languageEnumerator.MoveNext())
                {
                    return;
                }
                language = languageEnumerator.Current;
                // update next language
                ModelConfig.SetCurrentDisplayLanguage(dictLanguage.Last().Equals(language) ? null : language.Key);
                WindowMessage.SendOptionChangedMessage(OptionType.ContentLanguage);
                Thread.Sleep(6000);
                Ino.Window.Dispatcher?.BeginInvoke(System.Windows.Threading.DispatcherPriority.ApplicationIdle,
                    (SendOrPostCallback) ((b) => Export()), null);
            }

            #endregion
        }

        /// <summary>
        /// Folder codes allowed for non-model locales, compared with the lower-cased first two
        /// characters of the locale text.
        /// </summary>
        readonly List<string> _listSupported = new List<string> {"de", "en", "es", "fr", "it", "pl" };

        /// <summary>
        /// GenerateFileName
        /// </summary>
        /// <param name="presContext"></param>
        /// <param name="path"></param>
        /// <returns></returns>
        public static string GenerateFileName(ELElement presContext, string path)
        {
            // Elements without a UUID get their cached string value as the returned name, with no
            // path or extension added.
            if (!(presContext is ELUUIDAble element))
            {
                return Cache.Instance.Get(presContext, K_CW2.STRING);
            }
            // UUID elements map to "_" + UUID + ".svg" inside the given path.
            var fileName = "_" + Cache.Instance.Get(element, K_CW2.UUID) + ".svg";
            var filePath = Path.Combine(path, fileName);
            return filePath;
        }
    }
}

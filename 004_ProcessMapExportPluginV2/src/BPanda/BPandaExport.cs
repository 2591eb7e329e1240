/*
 * Builds an export of the selected diagrams: it resets the shared logger, cache and element
 * factory, reads the configuration, turns each selected GCDia into a process-map model element,
 * then writes processMaps.xml and one SVG per map into a new numbered temp folder and zips it.
 * Writing the pictures goes through the host's diagram component, whose completion callback calls
 * FinishExport; without that component FinishExport is called directly. FinishExport zips the
 * folder and hands the zip path to Finish. An empty selection and the failures caught here also
 * end in Finish, with a null path.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Xml;
using SOLNONEX.Innovator.API.icw2gcdia;
using SOLNONEX.Innovator.API.icw2pres;
using SOLNONEX.Innovator.ApplicationFramework.ContentManager.Intern;
using SOLNONEX.Innovator.ApplicationFramework.Public;
using SOLNONEX.Innovator.Plugins.ProcessMapExport.BPanda.Graphic;
using SOLNONEX.Innovator.Plugins.ProcessMapExport.Extensions;
using SOLNONEX.Innovator.Plugins.ProcessMapExport.Model;
using SOLNONEX.Innovator.Plugins.ProcessMapExport.Services;
using SOLNONEX.Innovator.Plugins.ProcessMapExport.Utilities;
using SOLNONEX.Innovator.Util.Public;
using SOLNONEX.Innovator.WorkAreaContent.Diagram;

namespace SOLNONEX.Innovator.Plugins.ProcessMapExport.BPanda
{
    /// <summary>
    /// Exports the selected process maps for BPanda: one XML file of the maps, their elements and references,
    /// one SVG picture per map, all zipped.
    /// </summary>
    public class BPandaExport
    {
        /// <summary>
        /// Looked up in WriteXml; the export mode it names sets the XML encoding, the standalone
        /// flag and whether the Innovator extension is written.
        /// </summary>
        private const string EXPORT_MODE = "ProcessMapExportToBPanda";
        /// <summary>
        /// The name under which the host site hands out the diagram module that is used as the
        /// ISvgExporter.
        /// </summary>
        private const string DIAGRAM_COMPONENT = "SOLNONEX.Innovator.WorkAreaContent.Diagram";

        private readonly ElementSet _selection;
        /// <summary>
        /// Called by Finish with false and the zip path, or null on failure; when no callback is
        /// given, Finish prints the result through the logger instead.
        /// </summary>
        private readonly Action<bool, string> _exportFinishedCallback;

        public BPandaExport(ElementSet selection, Action<bool, string> exportFinishedCallback)
        {
            _selection = selection;
            _exportFinishedCallback = exportFinishedCallback;
        }

        /// <summary>
        /// Runs the export; the result goes to the callback (cancelled, zip file) or, without a callback, to the result dialog.
        /// </summary>
        public void DoExport()
        {
            // The logger, cache and factory are shared across runs, so they are cleared first to
            // keep elements and messages from an earlier export out of this one.
            ProcessMapLogger.Instance.ClearAll();
            Cache.Instance.Clear();
            ProcessMapModelElementFactory.Clear();

            try
            {
                var configuration = InnovatorService.ReadConfiguration(true);
                // A missing configuration sets ConfigService to null rather than leaving an
                // earlier value in place.
                InnovatorService.ConfigService = configuration == null ? null : JsonHelper.Deserialize<ConfigService>(configuration.ConfigValue);

                // A null selection, or one without any GCDia, ends in the nothing-selected error;
                // selected elements of other kinds are ignored.
                var dias = _selection?.OfType<GCDia>().ToList() ?? new List<GCDia>();
                if (!dias.Any())
                {
                    ProcessMapLogger.Instance.LogError(NlsProcessMap.MsgNothingSelected);
                    Finish(null);
                    return;
                }

                Cache.Instance.Fill(dias);
                foreach (var dia in dias)
                {
                    ProcessMapModelElementFactory.CreateElement(dia, Schema.ProcessMap.Name, null, null);
                }
                // Ids are set only after every diagram has become an element; the SVG file names
                // in ExportGraphics are built from these ids.
                ProcessMapModelElementFactory.SetId();
                ProcessMapModelElementFactory.SetNamesAndDescriptions();

                string exportPath = CreateExportPath();
                var maps = ProcessMapModelElementFactory.GetTopLevelElements();
                // Sort uses the default comparer of ProcessMapModelElement, so the maps are
                // written to the XML in that order.
                maps.Sort();
                WriteXml(maps, Path.Combine(exportPath, "processMaps.xml"));
                // On success, ExportGraphics ends the run itself through FinishExport, so DoExport
                // does not call Finish here.
                ExportGraphics(maps, exportPath);
            }
            catch (Exception e)
            {
                ProcessMapLogger.Instance.LogError(e.Message);
                Finish(null);
            }
        }

        private static void WriteXml(List<ProcessMapModelElement> maps, string fileName)
        {
            var exportMode = ExportMode.GetExportMode(EXPORT_MODE);
            // InoProcessMap is passed to every map's ToXml only when the export mode enables the
            // Innovator extension; otherwise the list is empty.
            var extensions = exportMode.HasInnovatorExtension ? new List<IProcessMapExtension> { new InoProcessMap() } : new List<IProcessMapExtension>();

            var document = new XmlDocument();
            // A null standalone value leaves the standalone attribute out of the XML declaration.
            document.AppendChild(document.CreateXmlDeclaration("1.0", exportMode.Encoding, exportMode.IsStandalone ? "yes" : null));
            var root = document.CreateElement("processMaps");
            document.AppendChild(root);
            foreach (var map in maps)
            {
                map.ToXml(document, root, extensions);
            }
            document.Save(fileName);
        }

        /// <summary>
        /// Saves one SVG per map through the host's diagram module, named as the map's diagram attribute says; then finishes.
        /// </summary>
        private void ExportGraphics(List<ProcessMapModelElement> maps, string exportPath)
        {
            // The component is found only when the host site is an InternalModelDockSite; any
            // other site, or a component that is not an ISvgExporter, gives null, and the zip is
            // then made without pictures.
            var svgExporter = (Ino.Site as InternalModelDockSite)?.GetComponent(DIAGRAM_COMPONENT) as ISvgExporter;
            if (svgExporter == null)
            {
                FinishExport(exportPath);
                return;
            }

            // Only maps whose MOh is a PRPresContext are drawn; the last argument is the
            // completion callback, which zips the folder.
            svgExporter.Export(
                maps.Select(x => x.MOh).OfType<PRPresContext>().ToList(),
                exportPath,
                (arg1, arg2) =>
                {
                    // The picture callback takes the last entry of its object list as the diagram;
                    // if that is not a GCDia, or the first argument is not an IImageMapsCreator,
                    // nothing is saved for this call.
                    var dia = arg2?.LastOrDefault() as GCDia;
                    if (!(arg1 is IImageMapsCreator imageMapsCreator) || dia == null)
                    {
                        return;
                    }
                    imageMapsCreator.CreateImageMaps();
                    // The file name is the map element's id plus ".svg"; an id of 7 gives 7.svg.
                    imageMapsCreator.SaveSvg(Path.Combine(exportPath, ProcessMapModelElementFactory.FindElement(dia).GetId() + ".svg"));
                },
                arg => FinishExport(exportPath),
                null);
        }

        private void FinishExport(string exportPath)
        {
            try
            {
                // The image-map groups are removed from the saved SVG files before they go into
                // the zip.
                SvgCleaner.RemoveImageMapGroups(exportPath);
                // The zip sits beside its folder, so a folder named 3 gives 3.zip; an existing
                // file is deleted first because ZipFile.CreateFromDirectory throws when the target
                // exists.
                string zipPath = exportPath + ".zip";
                if (File.Exists(zipPath))
                {
                    File.Delete(zipPath);
                }
                ZipFile.CreateFromDirectory(exportPath, zipPath);
                Finish(zipPath);
            }
            catch (Exception e)
            {
                ProcessMapLogger.Instance.LogError(e.Message);
                Finish(null);
            }
        }

        /// <summary>
        /// A null zipPath means the export failed or had nothing to export.
        /// </summary>
        private void Finish(string zipPath)
        {
            if (_exportFinishedCallback != null)
            {
                _exportFinishedCallback(false, zipPath);
            }
            else
            {
                ProcessMapLogger.Instance.Print(null, zipPath);
            }
        }

        /// <summary>
        /// A new numbered folder under %TEMP%\InnovatorBpandaProcessMaps.
        /// </summary>
        private static string CreateExportPath()
        {
            // The counter starts at 0 and goes up until neither a folder n nor a file n.zip
            // exists; with 0, 0.zip and 1 present, folder 2 is created, so a new run never reuses
            // an earlier folder or zip. CreateDirectory also creates the parent folder when it is
            // missing.
            string path = Path.Combine(Path.GetFullPath(Path.GetTempPath()), "InnovatorBpandaProcessMaps");
            int ct = 0;
            while (Directory.Exists(Path.Combine(path, ct.ToString(CultureInfo.InvariantCulture))) ||
                   File.Exists(Path.Combine(path, ct.ToString(CultureInfo.InvariantCulture) + ".zip")))
            {
                ct++;
            }
            return Directory.CreateDirectory(Path.Combine(path, ct.ToString(CultureInfo.InvariantCulture))).FullName;
        }
    }
}

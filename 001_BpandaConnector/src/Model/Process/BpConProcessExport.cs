/*
 * Exports selected business processes and answers two JSON queries about them. Execute reads a
 * JSON list of element ids and starts a background worker. The worker writes a BPMN file through
 * BPMN extensions found by reflection, then optional ArchiMate, risk and competence/role files,
 * then optional SVG diagrams, while a modal abort dialog holds the calling thread. Each outcome
 * ends either in a result callback marshalled to the UI dispatcher or in ExportFinished, which
 * sends one .bpmn file as text/xml or zips the set. GetSubProcesses lists decomposition
 * subprocesses, and GetOrgUnitsToProcessLanes maps processes to lanes and lanes to org units and
 * roles. A configuration service missing from the dependency container is created and registered
 * on first use.
 */
using SOLNONEX.Innovator.API.icw2bp;
using SOLNONEX.Innovator.API.icw2br;
using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.API.icw2gc;
using SOLNONEX.Innovator.API.icw2meta;
using SOLNONEX.Innovator.API.icw2pres;
using SOLNONEX.Innovator.ApplicationFramework.Public;
using SOLNONEX.Innovator.Core.Services;
using SOLNONEX.Innovator.Dialog.Public;
using SOLNONEX.Innovator.Nls;
using SOLNONEX.Innovator.Plugins.BPMNExport.Extensions;
using SOLNONEX.Innovator.Plugins.BPMNExport.Public;
using SOLNONEX.Innovator.Plugins.BPMNExport.Utilities;
using SOLNONEX.Innovator.Plugins.BpandaConnector.Model.ArchiMate;
using SOLNONEX.Innovator.Plugins.BpandaConnector.Model.Competence;
using SOLNONEX.Innovator.Plugins.BpandaConnector.Model.Risk;
using SOLNONEX.Innovator.Plugins.BpandaConnector.Services.Configuration;
using SOLNONEX.Innovator.Plugins.BpandaConnector.Services.Dependency;
using SOLNONEX.Innovator.Plugins.BpandaConnector.Services.Exchange.Export;
using SOLNONEX.Innovator.Plugins.BpandaConnector.Util;
using SOLNONEX.Innovator.Util;
using SOLNONEX.Innovator.Util.Public;
using SOLNONEX.Innovator.Util.Zip;
using SOLNONEX.Innovator.Windows.StandardDialog;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading;
using System.Windows.Threading;

namespace SOLNONEX.Innovator.Plugins.BpandaConnector.Model.Process;

/// <summary>
/// Business process export
/// </summary>
internal class BpConProcessExport
    : BpConExport
{
    /// <summary>
    /// File name for bpmn export file
    /// </summary>
    private const string BPMN_FILE = "InnovatorBpandaProcesses.bpmn";
    /// <summary>
    /// File name for generated zip archive
    /// </summary>
    private const string ZIP_FILE = "InnovatorBpandaProcesses.zip";
    /// <summary>
    /// Directory where to store exported files
    /// </summary>
    private const string DIRECTORY = "InnovatorBpandaProcesses";

    /// <summary>
    /// Element factory
    /// </summary>
    private readonly ElementFactory _originalFactory;

    /// <summary>
    /// File path where to store exported files
    /// </summary>
    private string ExportPath { get; set; }

    /// <summary>
    /// JSON payload that Execute deserializes from its string argument: a diagram flag, an optional
    /// collaboration flag and the ids of the elements to export.
    /// </summary>
    [DataContract]
    internal class ProcessList
    {
        [DataMember(Name = "withSvg", Order = 1)]
        public bool WithSvg { get; set; }

        /// <summary>
        /// Nullable with IsRequired false, so a payload may omit the field; Execute then reads the
        /// missing value as false.
        /// </summary>
        [DataMember(Name = "withCollab", IsRequired = false, EmitDefaultValue = false, Order = 2)]
        public bool? WithCollab { get; set; }

        /// <summary>
        /// Element ids that Execute resolves through the base factory; only resolved elements that
        /// are ADClientAble enter the export selection.
        /// </summary>
        [DataMember(Name = "ids", Order = 3)]
        public List<string> Ids { get; set; }
    }

    /// <summary>
    /// Root object that GetOrgUnitsToProcessLanes serializes as {"processes":[...]}; it is built
    /// with an empty list, so a result with no matches still serializes as an empty array.
    /// </summary>
    [DataContract]
    private class ProcessesOrgUnits
    {
        [DataMember(Name = "processes")]
        public List<ProcessOrgUnits> ListProcessAndOrgUnits { get; set; }
    }

    [DataContract]
    private class ProcessOrgUnits
    {
        /// <summary>
        /// Declared as a field, not a property; the data contract serializes it either way, one
        /// entry per lane found for the process.
        /// </summary>
        [DataMember(Name = "lanes", IsRequired = false)]
        public List<LaneOrgUnits> ListLane;

        [DataMember(Name = "id")]
        public string Id { get; set; }
    }

    [DataContract]
    private class LaneOrgUnits
    {
        /// <summary>
        /// Holds "_" followed by the item style of each org unit on the lane, plus each concept
        /// that passes the configured org-unit rule.
        /// </summary>
        [DataMember(Name = "unitIds", IsRequired = false)]
        public List<string> ListOrgUnit;

        /// <summary>
        /// Holds "_" followed by the item style of each role on the lane, plus each concept that
        /// fails the org-unit rule but passes the role rule.
        /// </summary>
        [DataMember(Name = "orgRoleIds", IsRequired = false)]
        public List<string> ListOrgRole;

        [DataMember(Name = "id")]
        public string Id { get; set; }
    }

    #region BpConProcessExport

    /// <summary>
    /// Initializes a new instance of the <see cref="BpConProcessExport"/> class
    /// </summary>
    /// <param name="cb">Action callback</param>
    /// <param name="factory">Element factory</param>
    internal BpConProcessExport(ShowResultCallback cb, ElementFactory factory, IDependencyService dependencyService)
        : base(cb, factory, dependencyService)
    {
        // Kept apart from the base class's _factory, which Execute clears; the ArchiMate, risk and
        // competence exporters and all property loads in this class take this reference.
        _originalFactory = factory;
    }
    #endregion

    #region Execute

    /// <summary>
    /// Execute
    /// </summary>
    public void Execute(object json)
    {
        // While the model is in translation mode, the export stops here and only an error result
        // reaches the callback.
        if (ModelLogin.InTranslation)
        {
            _showResultCb.Invoke(new ImportResult(ImportStatus.ERROR, NlsBpandaConnector.ErrorDisplayLanguage, null, null));
            return;
        }

        // Reuses a registered configuration service; otherwise one is built from the innovator
        // service and registered as a singleton, so later calls, including
        // GetOrgUnitsToProcessLanes, find it.
        var configService = Dep.GetDependency<IConfigService>();
        if (configService == null)
        {
            var innovator = Dep.GetDependency<Services.Innovator.IInnovatorService>();
            configService = ConfigService.CreateConfigService(innovator);
            if (configService != null)
            {
                 Dep.RegisterSingleton(configService);
            }
        }

        // Creation can fail, leaving null; the error text then names the expected configuration.
        if (configService == null)
        {
            _showResultCb.Invoke(new ImportResult(ImportStatus.ERROR, string.Format(NlsBpandaConnector.ErrNoConfiguration, "SOLNONEX.Innovator.BpandaConnector"), null, null));
            return;
        }

        // Clears the base factory before the payload ids are resolved through it.
        _factory.Clear();

        var selection = new ElementSet();
        bool withSvg = false;
        bool withCollab = false;
        // A non-string argument skips parsing, leaving an empty selection with both flags false.
        if (json is string jsonString)
        {
            ProcessList jn = Util.JsonHelper.Deserialize<ProcessList>(jsonString);

            foreach (var element in _factory.GetElements(jn?.Ids))
            {
                if (element is ADClientAble obj)
                {
                    selection.Add(obj);
                }
            }
            withSvg = jn?.WithSvg ?? false;
            // A missing withCollab is null and `?? default` turns it into false.
            withCollab = jn?.WithCollab ?? default;
        }

        // ExportPath is shared state: every exporter writes into it, and ExportFinished builds its
        // per-language diagram folders under it.
        ExportPath = Utils.CreateDirectory(DIRECTORY);
        // The dialog text reflects whether diagrams are generated; the worker checks its IsAborted
        // flag between export stages.
        var abortDlg = new AbortDialog()
        {
            Text = withSvg ? NlsBpandaConnector.GeneratingDiagram : NlsBpandaConnector.GeneratingProcess,
            Title = NlsBpandaConnector.BpandaToolWinHeader
        };
        // All export work runs on a background thread. Execute blocks in ShowDialog until the
        // dialog closes, which happens on an error, a cancel through the UI dispatcher, or the
        // graphics completion callback. Each close path sets abortDlg to null, so a later
        // `?.Close()` does nothing.
        var bw = new BackgroundWorker();
        bw.DoWork += (_, _)
            => {
            try
            {
                Utils.TracerOut("BpConProcessExport worker started");
                var listFile = new List<string>();
                //here export
                var extensions = new List<Type>();
                // Scans every loaded assembly for concrete public types implementing either BPMN
                // extension interface. Dynamic assemblies are skipped because GetExportedTypes
                // throws for them. A failure in one assembly is logged and the scan goes on.
                foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
                {
                    try
                    {
                        if (assembly.IsDynamic)
                        {
                            continue;
                        }
                        var types = assembly.GetExportedTypes()
                            .Where(x => !x.IsAbstract)
                            .ToList()
                            .Where(type => typeof(IBpmnExtension).IsAssignableFrom(type)
                                           || typeof(IBpmnExtensionV2).IsAssignableFrom(type));
                        extensions.AddRange(types);
                    }
                    catch (Exception ex)
                    {
                        Logger.ExceptionOut(string.Format(NlsErr.ErrorReadingFileMsg, assembly.FullName), ex);
                    }
                }
                var exts = new List<IBpmnExtension>();
                var extsV2 = new List<IBpmnExtensionV2>();
                // Only types with a public parameterless constructor are created. A type
                // implementing both interfaces goes only into the first list, because of the
                // continue.
                foreach (var extType in extensions)
                {
                    var constructorInfo = extType.GetConstructor(Type.EmptyTypes);
                    if (constructorInfo == null)
                    {
                        continue;
                    }
                    var ext = constructorInfo.Invoke(null);
                    if (ext is IBpmnExtension extension)
                    {
                        exts.Add(extension);
                        continue;
                    }
                    if (ext is IBpmnExtensionV2 extensionV2)
                    {
                        extsV2.Add(extensionV2);
                    }
                }
                // Puts V2 extensions in a fixed priority order, with unknown ones last. OrderBy is
                // stable, so types of equal rank keep their discovery order: discovered
                // [SignavioBpmn, X, InoBpmn] becomes [InoBpmn, SignavioBpmn, X].
                extsV2 = [.. extsV2.OrderBy(x => x switch
                            {
                                InoBpmn => 0,
                                bpandaBpmn => 1,
                                SignavioBpmn => 2,
                                _ => 3
                            })];
                // Starts from the named export mode. Several diagrams with SVG go into one file,
                // and a collaboration request exports more than bare processes.
                var exportMode = ExportMode.GetExportMode("bpanda");
                if (withSvg && selection.Count > 1)
                {
                    exportMode.OneFilePerDiagram = false;
                }
                if (withCollab)
                {
                    exportMode.OnlyProcess = false;
                }

                // Decides whether exported elements carry model ids, matching the useUuid flag
                // used for ids in the query methods below.
                exportMode.UseInnovatorId = configService.UseUuid;

                // The definitions object carries both extension lists. Processes and tasks are
                // taken from the selection before any file is written, because the ArchiMate, risk
                // and competence stages need them even when the BPMN step is skipped.
                var def = new BPMNExport.Model.BPMNDefinitions
                {
                    Extensions = exts, ExtensionsV2 = extsV2
                };

                var processList = def.GetProcess(selection);
                var tasks = def.GetTask(selection);

                // BPMN stage: an existing file is deleted first. If that fails with an
                // IOException, an error result is sent and the worker ends without writing
                // anything.
                if (!configService.IgnoreProcess)
                {
                    string filePath = Path.Combine(ExportPath, BPMN_FILE);
                    if (File.Exists(filePath))
                    {
                        try
                        {
                            File.Delete(filePath);
                        }
                        catch (IOException e)
                        {
                            abortDlg?.Close();
                            abortDlg = null;
                            _showResultCb.Invoke(new ImportResult(ImportStatus.ERROR, e.Message, null, null));
                            return;
                        }
                    }

                    // export process and all dependant objects
                    try
                    {
                        // Export returns further generated paths, and the BPMN path is added to
                        // them. The filter then keeps only files that exist, without duplicates,
                        // which each later stage also keeps.
                        listFile.AddRange(def.Export(selection, filePath, exportMode));
                        listFile.Add(filePath);
                        listFile = [.. listFile.Where(File.Exists).Distinct()];
                    }
                    catch (Exception e1) { _ = (Ino.Window?.Dispatcher?.BeginInvoke(DispatcherPriority.ApplicationIdle, (SendOrPostCallback)((_) => { abortDlg?.Close(); abortDlg = null; _showResultCb.Invoke(new ImportResult(ImportStatus.ERROR, e1.Message, null, null)); return; }), null)); return; }
                }

                // First cancel point, after the BPMN stage; a cancel result is sent and no other
                // files are produced.
                if (abortDlg.IsAborted)
                {
                    _showResultCb.Invoke(new ImportResult(ImportStatus.CANCEL, null, null, null));
                    return;
                }

                Utils.TracerOut("BpConProcessExport BPMN exported");

                // export ArchiMate model
                if (!configService.IgnoreArchiMate)
                {
                    // ArchiMate runs only when the selection yields tasks or processes. It gets no
                    // callback of its own and receives the collaboration flag. Only IOException is
                    // handled here; other exceptions reach the outer catch.
                    if (tasks.Any() || processList.Any())
                    {
                        var export = new BpConArchiMateExport(null, _originalFactory, Dep);
                        try
                        {
                            var listFileArchi = export.Export(processList, ExportPath, withCollab);
                            listFile.AddRange(listFileArchi);
                        }
                        catch (IOException ioe) { _ = (Ino.Window?.Dispatcher?.BeginInvoke(DispatcherPriority.ApplicationIdle, (SendOrPostCallback)((_) => { abortDlg?.Close(); abortDlg = null; _showResultCb.Invoke(new ImportResult(ImportStatus.ERROR, ioe.Message, null, null)); return; }), null)); return; }
                        listFile = [.. listFile.Where(File.Exists).Distinct()];
                    }
                }

                // Risk export gets both tasks and processes and appends its files, following the
                // same IOException handling as the ArchiMate stage.
                if (!configService.IgnoreRisk)
                {
                    if (tasks.Any() || processList.Any())
                    {
                        // export risk xml file
                        var export = new RiskExporter(_originalFactory, Dep);
                        try
                        {
                            var listFileRisk = export.Export(tasks, processList, ExportPath);
                            listFile.AddRange(listFileRisk);
                        }
                        catch (IOException ioe) { _ = (Ino.Window?.Dispatcher?.BeginInvoke(DispatcherPriority.ApplicationIdle, (SendOrPostCallback)((_) => { abortDlg?.Close(); abortDlg = null; _showResultCb.Invoke(new ImportResult(ImportStatus.ERROR, ioe.Message, null, null)); return; }), null)); return; }
                        listFile = [.. listFile.Where(File.Exists).Distinct()];
                    }
                }

                // Runs when either competences or roles are enabled and passes both flags through.
                // It needs processes; tasks alone do not start it.
                if (!configService.IgnoreCompetence || !configService.IgnoreRole)
                {
                    // export comptency and role
                    if (processList.Any())
                    {
                        var export = new CompetenceExporter(_originalFactory, Dep);
                        try
                        {
                            var listFileCompetence = export.Export(processList, ExportPath, !configService.IgnoreCompetence, !configService.IgnoreRole);
                            listFile.AddRange(listFileCompetence);
                        }
                        catch (IOException ioe) { _ = (Ino.Window?.Dispatcher?.BeginInvoke(DispatcherPriority.ApplicationIdle, (SendOrPostCallback)((_) => { abortDlg?.Close(); abortDlg = null; _showResultCb.Invoke(new ImportResult(ImportStatus.ERROR, ioe.Message, null, null)); return; }), null)); return; }
                        listFile = [.. listFile.Where(File.Exists).Distinct()];
                    }
                }

                // Second cancel point, checked after all data files are written and before any
                // diagram work.
                if (abortDlg.IsAborted)
                {
                    _showResultCb.Invoke(new ImportResult(ImportStatus.CANCEL, null, null, null));
                    return;
                }

                Utils.TracerOut("BpConProcessExport Risk exported");

                //export SVG
                var listPresContext = new List<PRPresContext>();

                // SVG stage, only when processes are exported and diagrams were requested. The
                // diagrams come from the first bpandaBpmn extension, whose ListDiagram is filled
                // during def.Export, so the check must follow that call. A missing extension or an
                // empty diagram list closes the dialog with an error.
                if (!configService.IgnoreProcess && withSvg)
                {
                    // get bpanda extension
                    if (def.ExtensionsV2.Any(x => x is bpandaBpmn))
                    {
                        var bpandaBpmn = def.ExtensionsV2.OfType<bpandaBpmn>().First();
                        if (bpandaBpmn.ListDiagram != null)
                        {
                            listPresContext.AddRange(bpandaBpmn.ListDiagram);
                        }

                        // to not test before the bpandaBpmn.Export
                        if (!listPresContext.Any())
                        {
                            _ = (Ino.Window?.Dispatcher?.BeginInvoke(DispatcherPriority.ApplicationIdle, (SendOrPostCallback)((_) => { abortDlg?.Close(); abortDlg = null; _showResultCb.Invoke(new ImportResult(ImportStatus.ERROR, NlsBpandaConnector.ErrNoDiagram, null, null)); return; }), null));
                            return;
                        }
                    }
                    else
                    {
                        _ = (Ino.Window?.Dispatcher?.BeginInvoke(DispatcherPriority.ApplicationIdle, (SendOrPostCallback)((_) => { abortDlg?.Close(); abortDlg = null; _showResultCb.Invoke(new ImportResult(ImportStatus.ERROR, NlsBpandaConnector.ErrNoBpandaExtension, null, null)); return; }), null));
                        return;
                    }

                    // ExportGraphics gets two callbacks. The completion callback closes the dialog
                    // and passes the cancel flag and the file list to ExportFinished. The per-file
                    // callback sends the cancel or error result itself and returns false in those
                    // cases. Otherwise it returns true and adds each existing SVG path not already
                    // listed.
                    var graphicService = new GraphicService();
                    graphicService.ExportGraphics(listPresContext, ExportPath, (isCancelled) =>
                    {
                        abortDlg?.Close();
                        abortDlg = null;
                        ExportFinished(isCancelled, listFile);
                    }, (_, svgFile, e) =>
                    {
                        if (abortDlg.IsAborted)
                        {
                            _showResultCb.Invoke(new ImportResult(ImportStatus.CANCEL, null, null, null));
                            return false;
                        }
                        if (e != null)
                        {
                            _showResultCb.Invoke(new ImportResult(ImportStatus.ERROR, e.Message, null, null));
                            return false;
                        }
                        if (string.IsNullOrEmpty(svgFile))
                        {
                            return true;
                        }
                        if (!File.Exists(svgFile))
                        {
                            return true;
                        }
                        if (listFile.Contains(svgFile))
                        {
                            return true;
                        }

                        listFile.Add(svgFile);
                        return true;
                    });

                }
                else
                {
                    // Without diagrams the export finishes on the UI thread at ApplicationIdle,
                    // with isCancelled false and the files collected so far.
                    Ino.Window?.Dispatcher?.BeginInvoke(DispatcherPriority.ApplicationIdle, (SendOrPostCallback)((_) =>
                    {
                        abortDlg?.Close();
                        abortDlg = null;
                        ExportFinished(false, listFile);
                    }), null);
                }

                Utils.TracerOut("BpConProcessExport SVG exported");
            }
            catch (Exception e)
            {
                // Catches anything not handled by a stage. The error result and the logging run on
                // the UI thread together with closing the dialog.
                Ino.Window?.Dispatcher?.BeginInvoke(DispatcherPriority.ApplicationIdle, (SendOrPostCallback)((_) => { abortDlg?.Close(); abortDlg = null; _showResultCb.Invoke(new ImportResult(ImportStatus.ERROR, e.Message, null, null)); Logger.ExceptionOut(e); return; }), null);
            }
        };

        // Left empty on purpose: completion is reported from inside DoWork through the dispatcher
        // or the graphics callback.
        bw.RunWorkerCompleted += (_, _) => { };
        bw.RunWorkerAsync();

        // Modal: Execute does not return until one of the worker's paths closes the dialog.
        abortDlg.ShowDialog();

    }
    #endregion

    #region Cancel

    /// <summary>
    /// Sends a cancel result straight to the callback and does not touch any running worker.
    /// </summary>
    public void Cancel()
    {
        _showResultCb.Invoke(new ImportResult(ImportStatus.CANCEL, null, null, null));
    }
    #endregion

    #region ExportFinished

    /// <summary>
    /// Sends a cancelled export or an empty file list as CANCEL, not as an error. One .bpmn file
    /// goes out as text/xml bytes. Anything else is zipped: ["p.bpmn"] is sent raw, while
    /// ["p.bpmn","r.xml"] and a lone ["r.xml"] are both zipped.
    /// </summary>
    internal void ExportFinished(bool isCancelled, List<string> listFile)
    {
        Utils.TracerOut("BpConProcessExport:ExportFinished");
        // no error and something to export
        if (isCancelled || !listFile.Any())
        {
            _showResultCb.Invoke(new ImportResult(ImportStatus.CANCEL, null, null, null));
            return;
        }

        try
        {
            // more than one file : so need to zip it
            var zip = false;
            if (listFile.Count > 1)
            {
                zip = true;
            }
            else
            {
                // 1 file and not bpmn : so need to zip it
                if (!listFile[0].EndsWith(".bpmn"))
                {
                    zip = true;
                }
            }
            if (zip)
            {
                // if diagram, take the first language of the list
                Dictionary<string, List<string>> listFileFolder = new Dictionary<string, List<string>>();
                // Groups SVG files by their folder and picks the folder whose path contains the
                // first two characters of the model locale code, so "de-DE" matches "de". The
                // assignment repeats inside the loop, so the last matching file's folder wins.
                List<ARG_M2LocaleDetails> details = Ino.Site.Model.AsExcellenceModel.ModelRoot.GetM2LocaleDetails();
                var modelLanguage = details.FirstOrDefault(x => x.IsModelLocale);
                string firstFolder = string.Empty;
                foreach (var file in listFile)
                {
                    // if diagram, take the first language of the list
                    if (file.EndsWith(".svg"))
                    {
                        var folder = Path.GetDirectoryName(file);
                        if (folder != null)
                        {
                            if (modelLanguage != null)
                            {
                                if (folder.Contains(modelLanguage.Code[..2]))
                                {
                                    firstFolder = folder;
                                }
                            }
                            if (!listFileFolder.ContainsKey(folder))
                            {
                                listFileFolder[folder] = [];
                            }
                            if (file.EndsWith("svg"))
                            {
                                listFileFolder[folder].Add(file);
                            }
                        }
                    }
                }

                // Runs only when a matching folder was found; an empty firstFolder is not a key.
                // Its diagrams are copied into ExportPath/<two-letter code> for each locale with
                // OhTrans set. Files already there are skipped, and each new copy is added to
                // listFile for zipping. For example, with model locale en and a translated fr, the
                // en SVGs also appear under fr.
                if (listFileFolder.ContainsKey(firstFolder))
                {
                    foreach (var l in details)
                    {
                        if (l.OhTrans != null)
                        {
                            var shortLanguage = l.Code[..2];
                            var folderLanguage = Path.Combine(ExportPath, shortLanguage);
                            if (!Directory.Exists(folderLanguage))
                            {
                                Directory.CreateDirectory(folderLanguage);
                            }
                            foreach (var i in listFileFolder[firstFolder])
                            {
                                var name = Path.GetFileName(i);
                                var filePath = Path.Combine(folderLanguage, name);
                                if (!File.Exists(filePath) && File.Exists(i))
                                {
                                    File.Copy(i, filePath);
                                    if (File.Exists(filePath))
                                    {
                                        listFile.Add(filePath);
                                    }
                                }
                            }
                        }
                    }
                }

                // The archive goes into the environment's temporary folder under a fixed name.
                // File.Delete does not throw when the file is missing, so this only clears an
                // earlier run.
                var zipPath = StaticServices.Environment.CurrentVersion.INOTMP + ZIP_FILE;
                // Compression from item in list
                File.Delete(zipPath);
                using (var archive = ZipStorer.Create(zipPath, zipPath))
                {
                    foreach (var file in listFile)
                    {
                        if (File.Exists(file))
                        {
                            string name = Path.GetFileName(file);
                            if (!string.IsNullOrEmpty(name))
                            {
                                // SVG entries keep their parent folder name in front, so
                                // same-named diagrams from different language folders do not
                                // clash: en and fr copies of A.svg become en\A.svg and fr\A.svg.
                                if (name.EndsWith("svg"))
                                {
                                    name = Path.Combine(Path.GetFileName(Path.GetDirectoryName(file)) ?? string.Empty, name);
                                }
                                archive.AddFile(ZipStorer.Compression.Deflate, file, name, name);
                            }
                        }
                    }
                }

                // The archive bytes go to the callback marked application/zip; a missing archive
                // becomes a file-not-found error naming its path.
                if (!string.IsNullOrEmpty(zipPath) && File.Exists(zipPath))
                {
                    var b = IOHelper.EncodeToByteArray(zipPath);

                    _showResultCb.Invoke(new ImportResult(ImportStatus.SUCCESS, null, b, "application/zip"));
                }
                else
                {
                    _showResultCb.Invoke(new ImportResult(ImportStatus.ERROR, string.Format(NlsErr.FileNotFound, zipPath), null, null));
                }
            }
            else
            {
                // Single-file branch, reached only for one .bpmn path.
                if (!string.IsNullOrEmpty(listFile[0]) && File.Exists(listFile[0]))
                {
                    var b = IOHelper.EncodeToByteArray(listFile[0]);
                    _showResultCb.Invoke(new ImportResult(ImportStatus.SUCCESS, null, b, "text/xml"));
                }
                else
                {
                    _showResultCb.Invoke(new ImportResult(ImportStatus.ERROR, string.Format(NlsErr.FileNotFound, listFile[0]), null, null));
                }
            }
        }
        catch (Exception e)
        {
            // An exception during zipping, copying or reading turns into an error result. The
            // window hook below still runs afterwards.
            _showResultCb.Invoke(new ImportResult(ImportStatus.ERROR, e.Message, null, null));
        }

        // Bring main window to the top
        _ = (Ino.Window?.Dispatcher?.BeginInvoke(DispatcherPriority.SystemIdle, (SendOrPostCallback)(_ => { Ino.DockingManager.WindowActivated += DockingManager_WindowActivated; }), null));
    }

    // Bring main window to the top
    private void DockingManager_WindowActivated(object? sender, ActiproSoftware.Windows.Controls.Docking.DockingWindowEventArgs e)
    {
        // Unsubscribes first, so the handler runs on one activation only; every matching connector
        // tool window is then activated through the dispatcher.
        Ino.DockingManager.WindowActivated -= DockingManager_WindowActivated;
        foreach (var win in Ino.Site.ToolWorkAreas)
        {
            if (win is Plugins.BpandaConnector.View.BpandaConnectorToolWindow)
            {
                _ = (Ino.Window?.Dispatcher?.BeginInvoke(DispatcherPriority.SystemIdle, (SendOrPostCallback)
                    ((_) => { WorkArea.Activate(win); }), null));

            }
        }
    }
    #endregion

    #region GetSubProcesses

    /// <summary>
    /// Get processes linked by decomposition link and fill the elements with needed properties
    /// </summary>
    /// <param name="json">Process elements with StartId filled</param>
    /// <returns>List of process</returns>
    public string GetSubProcesses(string json)
    {
        // Reads SelectedElements JSON, collects decomposition subprocesses of the selected
        // processes, and returns them as a SelectedElement JSON array. Null input gives an empty
        // array. Elements the caller already selected are left out.
        var listBpProcess = new List<ELUUIDAble>();
        var listProcessId = new List<string>();
        if (json != null)
        {
            var selectedElements = Util.JsonHelper.Deserialize<SelectedElements>(json);
            var listUuidAble = _factory.GetElements(selectedElements.Ids);
            var listElUuidAble = new List<BPProcess>();
            listProcessId.AddRange(selectedElements.Ids);
            foreach (var el in listUuidAble)
            {
                if (el is BPProcess bpProcess)
                {
                    listElUuidAble.Add(bpProcess);
                }
            }
            // Loads the subprocess view for all selected processes in one batch before GetView
            // reads it for each process.
            _originalFactory.LoadView(listElUuidAble.OfType<ELElement>().ToList(), [new(K_VW2.IDX_SUBPROCESS, 0)]);
            foreach (var p in listElUuidAble)
            {
                listBpProcess.AddRange(_originalFactory.GetView(p, K_VW2.IDX_SUBPROCESS).OfType<ELUUIDAble>());
            }
            // Drops any subprocess that is itself one of the selected elements, comparing with
            // Equals.
            listBpProcess.RemoveAll(x => listUuidAble.Exists(y => Equals(y, x)));
        }

        // Loads name, item style and start id in one batch for every collected subprocess, before
        // AddSelect reads them.
        _originalFactory.LoadProperty(listBpProcess!, new[] { K_CW2.CWF_NAME, K_CW2.CWF_ITEMSTYLE, K_CW2.CWOBJECT_START_ID });
        var listSelectedElement = new List<SelectedElement>();
        var configService = Dep.GetDependency<IConfigService>();
        // Without configuration, ids are built with useUuid false.
        var useUuid = configService?.UseUuid ?? false;
        void AddSelect(IEnumerable<ELUUIDAble> listElUuidAble2, string type)
        {
            foreach (var e in listElUuidAble2)
            {
                var style = _originalFactory.GetPropertyString(e, K_CW2.CWF_ITEMSTYLE);
                var name = _originalFactory.GetPropertyString(e, K_CW2.CWF_NAME);
                var cwoName = _originalFactory.GetPropertyString(e, K_CW2.CWOBJECT_START_ID);
                var process = new SelectedElement(name, style, type, cwoName, useUuid);
                // A second filter on the computed id, so an element whose id matches a requested
                // id is neither returned nor registered. New ones are added to _originalFactory
                // under that id.
                if (!listProcessId.Contains(process.Id))
                {
                    listSelectedElement.Add(process);
                    _originalFactory.AddElement(process.Id, e);
                }
            }
        }
        AddSelect(listBpProcess, "PROCESS");
        var json2 = Util.JsonHelper.Serialize(listSelectedElement.ToArray());
        Utils.TracerOut($"{listSelectedElement.Count} processes collected");
        return json2;
    }

    /// <summary>
    /// Get org units linked by each lane to process
    /// </summary>
    /// <param name="json">Selected elements</param>
    /// <returns>List of links</returns>
    public string GetOrgUnitsToProcessLanes(string json)
    {
        // Builds, for the selected processes, org units, roles and concepts, a map from process to
        // lanes and from lane to its resources. listElt gathers every element whose name and style
        // are loaded later in one batch.
        var dicProcessToListLane = new Dictionary<BPProcess, List<BPLane>>();
        var dicLaneToListUnit = new Dictionary<BPLane, List<BROrgUnit>>();
        var dicLaneToListRole = new Dictionary<BPLane, List<BRRole>>();
        var dicLaneToListConcept = new Dictionary<BPLane, List<GCConcept>>();
        var listElt = new List<ELUUIDAble>();
        var configService = Dep.GetDependency<IConfigService>();

        // Same lazy creation and registration of the configuration as in Execute.
        if (configService == null)
        {
            configService = ConfigService.CreateConfigService(Dep.GetDependency<Services.Innovator.IInnovatorService>());
            if (configService != null)
            {
                 Dep.RegisterSingleton(configService);
            }
        }

        var processesOrgUnits = new ProcessesOrgUnits
        {
            ListProcessAndOrgUnits = []
        };

        // null : no configuration so no rule but keep behaviour, no export : do nothing
        if (configService == null || configService.IgnoreProcess)
        {
            return JsonHelper.Serialize(processesOrgUnits);
        }

        if (json != null)
        {
            var selectedElements = Util.JsonHelper.Deserialize<SelectedElements>(json);
            var listUuidAble = _factory.GetElements(selectedElements.Ids);
            foreach (var el in listUuidAble)
            {
                // Each selected element's type picks how the maps are filled. `continue` inside
                // the switch moves to the next selected element, so an element seen before is not
                // walked again.
                switch (el)
                {
                    // Walks from the process down through lane sets and lanes to each lane
                    // resource. The resource's target goes into the unit, role or concept list of
                    // that lane.
                    case BPProcess bpProcess:
                        {
                            if (listElt.Contains(bpProcess))
                            {
                                continue;
                            }
                            var k = bpProcess;
                            listElt.Add(k);
                            dicProcessToListLane[k] = [];
                            var listBpLaneSet = Cache.Instance.GetList(k, K_VW2.IDX_BP_LANESET);
                            foreach (var bpLaneSet in listBpLaneSet)
                            {
                                if (bpLaneSet is BPLaneSet bpLaneSetD)
                                {
                                    var listBpLane = Cache.Instance.GetList(bpLaneSetD, K_VW2.IDX_BP_LANE);
                                    foreach (var bpLane in listBpLane)
                                    {
                                        if (bpLane is BPLane bplane)
                                        {
                                            listElt.Add(bplane);
                                            dicProcessToListLane[k].Add(bplane);

                                            dicLaneToListUnit[bplane] = [];
                                            dicLaneToListRole[bplane] = [];
                                            dicLaneToListConcept[bplane] = [];

                                            var listResource = Cache.Instance.GetList(bplane, K_VW2.IDX_LANE_RESOURCE);

                                            foreach (var resource in listResource)
                                            {
                                                if (resource is BPLaneResource resourceD)
                                                {
                                                    var role = Cache.Instance.Get(resourceD, K_VW2.IDX_LANE_RESOURCE);
                                                    if (role is BROrgUnit roleD)
                                                    {
                                                        listElt.Add(roleD);
                                                        dicLaneToListUnit[bplane].Add(roleD);
                                                    }
                                                    else if (role is BRRole role2)
                                                    {
                                                        listElt.Add(role2);
                                                        dicLaneToListRole[bplane].Add(role2);
                                                    }
                                                    else if (role is GCConcept gcConcept)
                                                    {
                                                        listElt.Add(gcConcept);
                                                        dicLaneToListConcept[bplane].Add(gcConcept);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            break;
                        }
                    // Walks upward from the org unit to the lanes assigned to it, then to their
                    // workflow relations and the processes owning them. Each process and lane is
                    // added if new, and the unit goes on that lane's list once. A selected unit
                    // thus brings in processes that were not selected.
                    case BROrgUnit bROrgUnit:
                        {
                            if (listElt.Contains(bROrgUnit))
                            {
                                continue;
                            }
                            var bROrgUnitD = bROrgUnit;
                            listElt.Add(bROrgUnitD);

                            var listBpLane = Cache.Instance.GetList(bROrgUnitD, K_VW2.IDX_ASSIGN_RESOURCE);
                            foreach (var bpLane in listBpLane)
                            {
                                if (bpLane is BPLane bplane)
                                {
                                    var listBpWF = Cache.Instance.GetList(bplane, K_VW2.IDX_BP_WFRELATION);
                                    foreach (var bpWF in listBpWF)
                                    {
                                        var listBp = Cache.Instance.GetList(bpWF, K_VW2.IDX_WF_RELATION_OWNER);

                                        foreach (var bp in listBp)
                                        {
                                            if (bp is BPProcess bpd)
                                            {
                                                if (!dicProcessToListLane.ContainsKey(bpd))
                                                {
                                                    dicProcessToListLane[bpd] = [];
                                                }
                                                if (!dicProcessToListLane[bpd].Contains(bplane))
                                                {
                                                    dicProcessToListLane[bpd].Add(bplane);
                                                }
                                                if (!dicLaneToListUnit.ContainsKey(bplane))
                                                {
                                                    dicLaneToListUnit[bplane] = [];
                                                }

                                                if (!dicLaneToListUnit[bplane].Contains(bROrgUnitD))
                                                {
                                                    dicLaneToListUnit[bplane].Add(bROrgUnitD);
                                                }

                                                if (!listElt.Contains(bplane))
                                                {
                                                    listElt.Add(bplane);
                                                }
                                                if (!listElt.Contains(bplane))
                                                {
                                                    listElt.Add(bplane);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            break;
                        }
                    // Same upward walk as for org units, with the role going to the lane's role
                    // list.
                    case BRRole bRrole:
                        {
                            if (listElt.Contains(bRrole))
                            {
                                continue;
                            }
                            var bROrgUnitD = bRrole;
                            listElt.Add(bROrgUnitD);

                            var listBpLane = Cache.Instance.GetList(bROrgUnitD, K_VW2.IDX_ASSIGN_RESOURCE);
                            foreach (var bpLane in listBpLane)
                            {
                                if (bpLane is BPLane bplane)
                                {
                                    var listBpWF = Cache.Instance.GetList(bplane, K_VW2.IDX_BP_WFRELATION);
                                    foreach (var bpWF in listBpWF)
                                    {
                                        var listBp = Cache.Instance.GetList(bpWF, K_VW2.IDX_WF_RELATION_OWNER);

                                        foreach (var bp in listBp)
                                        {
                                            if (bp is BPProcess bpd)
                                            {
                                                if (!dicProcessToListLane.ContainsKey(bpd))
                                                {
                                                    dicProcessToListLane[bpd] = [];
                                                }
                                                if (!dicProcessToListLane[bpd].Contains(bplane))
                                                {
                                                    dicProcessToListLane[bpd].Add(bplane);
                                                }
                                                if (!dicLaneToListRole.ContainsKey(bplane))
                                                {
                                                    dicLaneToListRole[bplane] = [];
                                                }

                                                if (!dicLaneToListRole[bplane].Contains(bROrgUnitD))
                                                {
                                                    dicLaneToListRole[bplane].Add(bROrgUnitD);
                                                }

                                                if (!listElt.Contains(bplane))
                                                {
                                                    listElt.Add(bplane);
                                                }
                                                if (!listElt.Contains(bplane))
                                                {
                                                    listElt.Add(bplane);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            break;
                        }
                    // Same upward walk, with the concept going to the lane's concept list; its
                    // classification happens when the output is built.
                    case GCConcept gcConcept:
                        {
                            if (listElt.Contains(gcConcept))
                            {
                                continue;
                            }
                            var bROrgUnitD = gcConcept;
                            listElt.Add(bROrgUnitD);

                            var listBpLane = Cache.Instance.GetList(bROrgUnitD, K_VW2.IDX_ASSIGN_RESOURCE);
                            foreach (var bpLane in listBpLane)
                            {
                                if (bpLane is BPLane bplane)
                                {
                                    var listBpWF = Cache.Instance.GetList(bplane, K_VW2.IDX_BP_WFRELATION);
                                    foreach (var bpWF in listBpWF)
                                    {
                                        var listBp = Cache.Instance.GetList(bpWF, K_VW2.IDX_WF_RELATION_OWNER);

                                        foreach (var bp in listBp)
                                        {
                                            if (bp is BPProcess bpd)
                                            {
                                                if (!dicProcessToListLane.ContainsKey(bpd))
                                                {
                                                    dicProcessToListLane[bpd] = [];
                                                }
                                                if (!dicProcessToListLane[bpd].Contains(bplane))
                                                {
                                                    dicProcessToListLane[bpd].Add(bplane);
                                                }
                                                if (!dicLaneToListConcept.ContainsKey(bplane))
                                                {
                                                    dicLaneToListConcept[bplane] = [];
                                                }

                                                if (!dicLaneToListConcept[bplane].Contains(bROrgUnitD))
                                                {
                                                    dicLaneToListConcept[bplane].Add(bROrgUnitD);
                                                }

                                                if (!listElt.Contains(bplane))
                                                {
                                                    listElt.Add(bplane);
                                                }
                                                if (!listElt.Contains(bplane))
                                                {
                                                    listElt.Add(bplane);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            break;
                        }
                }
            }
        }

        // Loads item style and name for all collected elements in one batch, before the build loop
        // reads them.
        var dic = new Dictionary<K_CW2, List<ELElement>>
        {
            [K_CW2.CWF_ITEMSTYLE] = [],
        };
        dic[K_CW2.CWF_ITEMSTYLE].AddRange(listElt);
        dic[K_CW2.CWF_NAME] = [.. listElt];
        _originalFactory.LoadProperty(dic);

        var useUuid = configService != null && configService.UseUuid;

        // One output entry per process. Lane ids are also built through SelectedElement with type
        // "PROCESS", so they follow the same useUuid rule as process ids.
        foreach (var kvp in dicProcessToListLane)
        {
            var name = _originalFactory.GetPropertyString(kvp.Key, K_CW2.CWF_NAME);
            var style = _originalFactory.GetPropertyString(kvp.Key, K_CW2.CWF_ITEMSTYLE);
            var cwoName = _originalFactory.GetPropertyString(kvp.Key, K_CW2.CWOBJECT_START_ID);
            var process = new SelectedElement(name, style, "PROCESS", cwoName, useUuid);

            var po = new ProcessOrgUnits
            {
                Id = process.Id,
                ListLane = []
            };
            processesOrgUnits.ListProcessAndOrgUnits.Add(po);

            foreach (var kvp2 in kvp.Value)
            {
                var name2 = _originalFactory.GetPropertyString(kvp2, K_CW2.CWF_NAME);
                var style2 = _originalFactory.GetPropertyString(kvp2, K_CW2.CWF_ITEMSTYLE);
                var cwoName2 = _originalFactory.GetPropertyString(kvp2, K_CW2.CWOBJECT_START_ID);
                var selectedLane = new SelectedElement(name2, style2, "PROCESS", cwoName2, useUuid);

                var lo = new LaneOrgUnits
                {
                    Id = selectedLane.Id,
                    ListOrgUnit = [],
                    ListOrgRole = []
                };
                po.ListLane.Add(lo);

                if (dicLaneToListUnit.TryGetValue(kvp2, out List<BROrgUnit>? value))
                {
                    foreach (var k3 in value)
                    {
                        // Org unit and role ids are "_" followed by the item style string: a style
                        // "S1" gives "_S1".
                        var name3a = "_" + _originalFactory.GetPropertyString(k3, K_CW2.CWF_ITEMSTYLE);
                        lo.ListOrgUnit.Add(name3a);
                    }
                }

                if (dicLaneToListRole.ContainsKey(kvp2))
                {
                    foreach (var k3 in dicLaneToListRole[kvp2])
                    {
                        var name3a = "_" + _originalFactory.GetPropertyString(k3, K_CW2.CWF_ITEMSTYLE);
                        lo.ListOrgRole.Add(name3a);
                    }
                }

                // Concepts are classified only when an org configuration exists. A concept goes to
                // units when there is no org-unit rule or the rule accepts it. Otherwise it goes
                // to roles when there is no role rule or that rule accepts it, and if both rules
                // reject it, it is left out.
                if (dicLaneToListConcept.ContainsKey(kvp2))
                {
                    if (configService?.Org != null)
                    {
                        foreach (var concept in dicLaneToListConcept[kvp2])
                        {
                            var conceptName = "_" + _originalFactory.GetPropertyString(concept, K_CW2.CWF_ITEMSTYLE);
                            _factory.GetElement<MMStereotype>(concept, K_VW2.IDX_STEREOTYPE);

                            var c = new List<ELElement>() { concept };
                            if (configService.Org.OrgUnit == null)
                            {
                                // no org unit condition so take all of elements
                                lo.ListOrgUnit.Add(conceptName);
                            }
                            else if (configService.Org.OrgUnit.Filter(_factory, c).Any())
                            {
                                // concepts have one or more valid OU
                                lo.ListOrgUnit.Add(conceptName);
                            }
                            // if there is a role config and no valid OU, we check roles
                            else if (configService.Org.Role == null)
                            {
                                // no role condition so take all of elements
                                lo.ListOrgRole.Add(conceptName);
                            }
                            else if (configService.Org.Role.Filter(_factory, c).Any())
                            {
                                // concepts have one or more valid roles
                                lo.ListOrgRole.Add(conceptName);
                            }
                        }
                    }
                }
            }
        }
        var json2 = JsonHelper.Serialize(processesOrgUnits);
        // Counts distinct unit ids over all lanes, concepts placed as units included, only for the
        // trace message.
        var countOrgUnit = processesOrgUnits.ListProcessAndOrgUnits.SelectMany(x => x.ListLane).SelectMany(x => x.ListOrgUnit).Distinct().Count();
        Utils.TracerOut($"{countOrgUnit} organizational units collected");
        return json2;
    }
    #endregion
}

/*
 * Imports BPMN text into the model through the BPMN import wizard, and maps model processes to
 * generated identifiers. Execute writes the text to a temporary file, checks the import templates,
 * and shows the wizard only when that check returns no errors. It reports success, cancel or error
 * through the callback passed to the constructor. GetIdByProcess loads name, unique id and
 * documentation for each distinct process and registers every generated id with the element
 * factory. Tracking only writes trace output and never changes any state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using SOLNONEX.Innovator.API.icw2bp;
using SOLNONEX.Innovator.API.icw2datatypes;
using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.API.icw2meta;
using SOLNONEX.Innovator.Plugins.BpandaConnector.Services.Dependency;
using SOLNONEX.Innovator.Plugins.BPMNImport.Model;
using SOLNONEX.Innovator.Plugins.BPMNImport.View.Wizard;
using SOLNONEX.Innovator.Plugins.BPMNImport.ViewModel;
using SOLNONEX.Innovator.Plugins.BpandaConnector.Util;
using SOLNONEX.Innovator.Util;

namespace SOLNONEX.Innovator.Plugins.BpandaConnector.Model.Process
{
    internal class BpConProcessImport
    {
        internal ELContainerAble SelectedElement { get; set; }

        internal delegate void ShowResultCallback(ImportResult result);

        private readonly ShowResultCallback _showResultCb;
        /// <summary>
        /// Static, so each new instance replaces it and every instance then uses the factory built
        /// by the most recent constructor.
        /// </summary>
        private static BPMNImportModelElementFactory _importFactory;
        private readonly ElementFactory _factory;
        private readonly IDependencyService _dep;

        internal BpConProcessImport(ShowResultCallback cb, ElementFactory factory, IDependencyService dependencyService)
        {
            _showResultCb = cb;
            _factory = factory;
            _importFactory = new BPMNImportModelElementFactory(factory.Model, null, null, ApplicationFramework.Public.Ino.Site.Login);
            _dep = dependencyService;
        }

        internal void Execute(string bpmnData)
        {
            // Translation mode is rejected before any file is written, and the caller gets an
            // ERROR result.
            if (ModelLogin.InTranslation)
            {
                _showResultCb(new ImportResult(ImportStatus.ERROR, NlsBpandaConnector.ErrorDisplayLanguage));
                return;
            }
            // Null or empty input only shows a message box, so the callback is not invoked.
            if (string.IsNullOrEmpty(bpmnData))
            {
                MessageBox.Show(NlsBpandaConnector.ErrorEmptyInput);
                return;
            }

            // GetTempFileName creates an empty file. WriteLine then stores the data followed by a
            // line break.
            var tempPath = Path.GetTempFileName();
            try
            {
                using (var sw = new StreamWriter(tempPath))
                    sw.WriteLine(bpmnData);

                // Templates are checked before the wizard opens, and any error skips the dialog
                // entirely.
                var validationError = _importFactory.TestTemplates();
                var importWizard = new BpmnImportWizard(_importFactory);
                importWizard.SetImportFile(tempPath);
                if (SelectedElement != null)
                {
                    importWizard.SelectedPackage = SelectedElement;
                }

                if (!validationError.Any())
                {
                    // An owner window is set only when a WPF application object exists.
                    if (Application.Current != null)
                        importWizard.Owner = Application.Current.MainWindow;

                    bool? result = importWizard.ShowDialog();

                    BpmnImportViewModel importViewModel = importWizard.DataContext as BpmnImportViewModel;

                    // If the DataContext is not a BpmnImportViewModel or the dialog result is
                    // null, no result is reported.
                    if (importViewModel != null && result != null)
                    {
                        if (result.Value)
                        {
                            // The actual import runs only after the dialog closes with true, and
                            // SUCCESS is reported once it returns.
                            importViewModel.ImportProgressCommand(NlsBpandaConnector.BtnBpandaTT2);
                            _showResultCb(new ImportResult(ImportStatus.SUCCESS, null, null, null));
                        }
                        else
                        {
                            _showResultCb(new ImportResult(ImportStatus.CANCEL, null, null, null));
                        }
                    }
                }
                else
                {
                    _importFactory.LogError(null, validationError);
                    _importFactory.Print();
                    _showResultCb(new ImportResult(ImportStatus.ERROR, validationError));
                }
                // Datei löschen
                try
                {
                    // A failed delete is only shown to the user and does not change the result
                    // already reported.
                    File.Delete(tempPath);
                }
                catch (Exception error)
                {
                    MessageBox.Show("Cannot remove Temp-file: " + error.Message);
                }
            }
            catch (Exception e)
            {
                // Any exception from writing, validation or import is shown in full and also
                // reported as ERROR.
                MessageBox.Show(e.ToString());
                _showResultCb(new ImportResult(ImportStatus.ERROR, e.ToString()));
            }
        }


        internal Dictionary<BPProcess, string> GetIdByProcess(List<BPProcess> listProcess)
        {
            var idByProcess = new Dictionary<BPProcess, string>();

            var processes = new List<BPProcess>();
            // Distinct ensures each process is loaded and registered only once, even if the input
            // list repeats it.
            processes.AddRange(listProcess.Distinct());

            _factory.LoadProperty(processes, new[] {K_CW2.P_UNIQUE, K_CW2.P_NAME, K_CW2.P_DOCUMENTATION});

            var configPackage = _dep.GetDependency<Services.Configuration.IConfigService>();
            // A missing configuration service means UUIDs are not used.
            var useUuid = configPackage?.UseUuid ?? false;
            foreach (var process in processes)
            {
                var nameProcess = _factory.GetPropertyString(process, K_CW2.P_NAME);
                var id = _factory.GetPropertyString(process, K_CW2.P_UNIQUE);
                var documentation = _factory.GetPropertyString(process, K_CW2.P_DOCUMENTATION);

                // The Id is derived by SelectedElement from these values and the UUID setting. The
                // raw unique property is not used directly as the key.
                var proc = new SelectedElement(nameProcess, id, "PROCESS", documentation, useUuid);

                // The indexer keeps one entry per process, and the same Id is registered with the
                // factory for later lookup.
                idByProcess[process] = proc.Id;
                _factory.AddElement(proc.Id, process);
            }

            return idByProcess;
        }
        
        
        
        /// <summary>
        /// Checks the tracking JSON against the given URL
        /// </summary>
        public void Tracking(string json, string url)
        {
            // If deserialization yields null, the raw JSON is traced and nothing more is checked.
            var trackings = JsonHelper.Deserialize<Trackings>(json);
            if (trackings == null)
            {
                Utils.TracerOut("BpConProcessImport:Tracking JSON: " + json);
                return;
            }

            // The prefix check runs only when both URLs are non-empty. A mismatch is only traced
            // and does not stop anything.
            if (!string.IsNullOrEmpty(url) && !string.IsNullOrEmpty(trackings.ServerUrl))
            {
                if (!url.StartsWith(trackings.ServerUrl))
                {
                    Utils.TracerOut("BpConProcessImport:Tracking Server-URL: " + trackings.ServerUrl + " !StartsWith " + url);
                }
            }
        }
    }
}

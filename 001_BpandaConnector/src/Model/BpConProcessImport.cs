/*
 * Takes BPMN text, writes it to a temporary file and runs the BPMN import wizard on that file,
 * reporting the outcome through the callback given to the constructor. Execute stops early in
 * translation mode (error result) or on empty input (message box only). Otherwise it checks the
 * import templates first. Template errors skip the wizard and are logged, printed and returned as
 * an error. If there are none, the wizard dialog decides between a success and a cancel result.
 */
using SOLNONEX.Innovator.Plugins.BpandaConnector.Services.Dependency;
using System;
using System.Windows;
using SOLNONEX.Innovator.Plugins.BPMNImport.Model;
using SOLNONEX.Innovator.Plugins.BPMNImport.View.Wizard;
using SOLNONEX.Innovator.Plugins.BPMNImport.ViewModel;
using SOLNONEX.Innovator.Util;
using SOLNONEX.Innovator.ApplicationFramework.Public;
using SOLNONEX.Innovator.API.icw2elem;
using System.IO;
using SOLNONEX.Innovator.Util.Public;
using System.Linq;

namespace SOLNONEX.Innovator.Plugins.BpandaConnector.Model
{
    internal class BpConProcessImport
    {
        internal delegate void ShowResultCallback(ImportResult result);
        private readonly ShowResultCallback _showResultCb;
        private readonly IDependencyService _dep;
        /// <summary>
        /// Static, so each new instance replaces the import factory used by every instance of this
        /// class.
        /// </summary>
        private static BPMNImportModelElementFactory _importFactory;
        private readonly ElementFactory _factory;
        /// <summary>
        /// When set, this becomes the wizard's target package; when null, the wizard keeps its own
        /// default.
        /// </summary>
        internal ELContainerAble SelectedElement { get; set; }
        internal BpConProcessImport(ShowResultCallback cb, ElementFactory factory, IDependencyService dependencyService)
        {
            _showResultCb = cb;
            _factory = factory;
            _importFactory = new BPMNImportModelElementFactory(factory.Model, null, null, Ino.Site.Login);
            _dep = dependencyService;
        }
        internal void Execute(string bpmnData)
        {
            if (ModelLogin.InTranslation)
            {
                // Translation mode is rejected before any temporary file is created.
                _showResultCb.Invoke(new ImportResult(ImportStatus.ERROR, NlsBpandaConnector.ErrorDisplayLanguage, null, null));
                return;
            }
            if (string.IsNullOrEmpty(bpmnData))
            {
                // Empty input only shows a message; the callback is not invoked, so the caller
                // receives no result.
                MessageBox.Show(NlsBpandaConnector.ErrorEmptyInput);
                return;
            }
            // GetTempFileName creates an empty file on disk; the wizard reads from a path, so the
            // text is written there first.
            var tempfile = Path.GetTempFileName();

            try
            {
                // The writer is disposed before the wizard reads the file, so the content is
                // flushed; WriteLine adds a line terminator after the data.
                using (var writer = new StreamWriter(tempfile))
                {
                    writer.WriteLine(bpmnData);
                }
                // A non-empty error collection sends control to the error branch instead of
                // showing the dialog.
                var errors = _importFactory.TestTemplates();
                var wizard = new BpmnImportWizard(_importFactory);
                wizard.SetImportFile(tempfile);
                if (SelectedElement != null)
                {
                    wizard.SelectedPackage = SelectedElement;
                }

                if (!errors.Any())
                {
                    if (Application.Current != null)
                    {
                        wizard.Owner = Application.Current.MainWindow;
                    }
                    // True means accepted and false means cancelled; a null result or a
                    // DataContext that is not a BpmnImportViewModel produces no callback at all.
                    var result = wizard.ShowDialog();
                    var bpmnImportViewModel = wizard.DataContext as BpmnImportViewModel;
                    if (bpmnImportViewModel != null && result.HasValue)
                    {
                        if (result.Value)
                        {
                            // The import itself runs only after the dialog is accepted, and
                            // success is reported after it returns.
                            bpmnImportViewModel.ImportProgressCommand(NlsBpandaConnector.BtnBpandaTT2);
                            _showResultCb.Invoke(new ImportResult(ImportStatus.SUCCESS, null, null, null));
                        }
                        else
                        {
                            _showResultCb.Invoke(new ImportResult(ImportStatus.CANCEL, null, null, null));
                        }
                    }
                }
                else
                {
                    _importFactory.LogError(null, errors);
                    _importFactory.Print();
                    _showResultCb.Invoke(new ImportResult(ImportStatus.ERROR, errors, null, null));
                }
                // Deletion runs after either branch; an exception before this point jumps to the
                // outer catch and leaves the file in place.
                try
                {
                    File.Delete(tempfile);
                }
                catch (Exception e)
                {
                    MessageBox.Show("Cannot remove Temp-file: " + e.Message);
                }
            }
            catch (Exception e)
            {
                // Any failure is shown in full and also reported as an error result carrying the
                // same text.
                MessageBox.Show(e.ToString());
                _showResultCb.Invoke(new ImportResult(ImportStatus.ERROR, e.ToString(), null, null));
            }



        }
    }
}

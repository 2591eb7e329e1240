/*
 * Exports the model elements chosen by the caller through the process map export service and
 * returns the resulting zip file's bytes through the callback. Execute takes a JSON string of
 * element ids and resolves them through the element factory. It keeps the ADClientAble elements
 * and starts the export with the UUID setting from the config service. ExportFinished is handed to
 * the service as the completion callback. The busy flag is set when an export starts and cleared
 * in ExportFinished, and IsBusy exposes it.
 */
#region using

using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.API.icw2meta;
using SOLNONEX.Innovator.Plugins.BpandaConnector.Helper;
using SOLNONEX.Innovator.Plugins.BpandaConnector.Services.Configuration;
using SOLNONEX.Innovator.Plugins.BpandaConnector.Services.Dependency;
using SOLNONEX.Innovator.Plugins.BpandaConnector.Util;
using SOLNONEX.Innovator.Plugins.ProcessMapExport;
using SOLNONEX.Innovator.Util;
using SOLNONEX.Innovator.Util.Public;
using System;
using System.IO;

#endregion using

namespace SOLNONEX.Innovator.Plugins.BpandaConnector.Model
{
    internal class BpConProcessMapExport
    {
        internal delegate void ShowResultCallback(ImportResult result);
        private readonly ShowResultCallback _showResultCb;
        private readonly ElementFactory _factory;
        /// <summary>
        /// True from the start of an export until ExportFinished runs; a translation-mode rejection
        /// returns before it is set.
        /// </summary>
        private bool _isBusy;
        private IDependencyService _dep;
        internal BpConProcessMapExport(ShowResultCallback cb, ElementFactory factory, IDependencyService dep)
        {
            _showResultCb = cb;
            _factory = factory;
            _dep = dep;
        }

        public bool IsBusy()
        {
            return _isBusy;
        }

        public void Execute(object json)
        {
            if (ModelLogin.InTranslation)
            {
                _showResultCb.Invoke(new ImportResult(ImportStatus.ERROR, NlsBpandaConnector.ErrorDisplayLanguage, null, null));
                return;
            }
            _isBusy = true;
            var elementSet = new ElementSet();

            // Any argument that is not a string leaves the set empty, and the export is still
            // started with it.
            if (json is string jsonString)
            {
                var selectedElements = JsonHelper.Deserialize<SelectedElements>(jsonString);
                var ids = _factory.GetElements(selectedElements?.Ids);

                foreach (var id in ids)
                {
                    // Only ADClientAble elements can go into the ElementSet; resolved elements of
                    // other types are dropped silently.
                    if (id is ADClientAble cable)
                    {
                        elementSet.Add(cable);
                    }
                }
            }

            var useUuid = _dep.GetDependency<IConfigService>().UseUuid;

            ProcessMapExportService.ExportToBPanda(useUuid, elementSet, ExportFinished);
        }

        /// <summary>
        /// Cancellation is checked first and reported without looking at the path.
        /// </summary>
        internal void ExportFinished(bool isCancelled, string zipPath)
        {
            _isBusy = false;
            if (isCancelled)
            {
                _showResultCb.Invoke(new ImportResult(ImportStatus.CANCEL, null, null, null));
                return;
            }

            // A null, empty or missing path counts as a failed export and is reported as an error.
            if (!string.IsNullOrEmpty(zipPath) && File.Exists(zipPath))
            {
                var file = EncodeToByteArray(zipPath);

                if (file != null)
                {
                    _showResultCb.Invoke(new ImportResult(ImportStatus.SUCCESS, null, file, null));
                }
                else
                {
                    _showResultCb.Invoke(new ImportResult(ImportStatus.ERROR, "An error occurred while encoding!", null, null));
                }
            }
            else
            {
                _showResultCb.Invoke(new ImportResult(ImportStatus.ERROR, "An error occurred while importing!", null, null));
            }
        }

        /// <summary>
        /// Reads the whole file into an array sized to its length; Convert.ToInt32 throws for
        /// lengths above 2,147,483,647 bytes.
        /// </summary>
        public byte[] EncodeToByteArray(string zipPath)
        {
            using (var stream = new FileStream(zipPath, FileMode.Open, FileAccess.Read))
            {
                var x = new byte[stream.Length];
                stream.Read(x, 0, Convert.ToInt32(stream.Length));

                return x;
            }
        }
    }
}

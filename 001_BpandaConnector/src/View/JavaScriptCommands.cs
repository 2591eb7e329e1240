/*
 * Connects the Bpanda page and the plug-in in both directions. Each public method the page calls
 * builds a fresh searcher, exporter or importer. It either returns that object's JSON string or
 * lets it report through ShowResult, which invokes the page's showResult function. The process and
 * process-map exports are kept in fields, so a later cancel or busy query reaches the running
 * instance. For process infos the plug-in asks the page and stores a callback, and SetProcessInfos
 * hands the page's JSON answer to it. The page sets the shared connection state, and the view
 * model reads it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SOLNONEX.Innovator.API.icw2bp;
using SOLNONEX.Innovator.Dialog.EssentialObjects;
using SOLNONEX.Innovator.Plugins.BpandaConnector.Model;
using SOLNONEX.Innovator.Plugins.BpandaConnector.Model.ArchiMate;
using SOLNONEX.Innovator.Plugins.BpandaConnector.Model.OrgStructure;
using SOLNONEX.Innovator.Plugins.BpandaConnector.Model.Process;
using SOLNONEX.Innovator.Plugins.BpandaConnector.Model.ProcessMap;
using SOLNONEX.Innovator.Plugins.BpandaConnector.Model.Search;
using SOLNONEX.Innovator.Plugins.BpandaConnector.Services.Dependency;
using SOLNONEX.Innovator.Plugins.BpandaConnector.Util;

namespace SOLNONEX.Innovator.Plugins.BpandaConnector.View
{
    /// <summary>
    /// Bridge between the Bpanda page in the tool window and the plug-in: the page calls its public methods
    /// (it is the browser's object for scripting), the plug-in calls the page's functions through the web view.
    /// </summary>
    public class JavaScriptCommands
    {
        /// <summary>
        /// Functions of the Bpanda page called by the plug-in
        /// </summary>
        internal const string JS_SHOW_RESULT = "showResult";
        internal const string JS_REQUEST_PROCESS_INFOS = "requestProcessInfos";

        private readonly ElementFactory _factory;
        private readonly IDependencyService _dep;
        private readonly WebView _webView;
        /// <summary>
        /// Shared with the view model and the tool window; writing Value changes the state they all
        /// see without replacing the box.
        /// </summary>
        private readonly System.Runtime.CompilerServices.StrongBox<ToolWinStateEnum> _state;
        private BpConProcessExport _processExport;
        private BpConProcessMapExport _processMapExport;
        /// <summary>
        /// Holds only the latest request's callback; a new RequestProcessInfos replaces it, so an
        /// answer goes to the last caller.
        /// </summary>
        private Action<string> _processInfosReceived;

        internal JavaScriptCommands(ElementFactory factory, IDependencyService dependencyService, WebView webView, System.Runtime.CompilerServices.StrongBox<ToolWinStateEnum> state)
        {
            _factory = factory;
            _dep = dependencyService;
            _webView = webView;
            _state = state;
        }

        #region Called by the plug-in

        /// <summary>
        /// Bpanda ids of the given processes
        /// </summary>
        internal Dictionary<BPProcess, string> GetIdByProcess(List<BPProcess> listProcess)
        {
            return new BpConProcessImport(ShowResult, _factory, _dep).GetIdByProcess(listProcess);
        }

        /// <summary>
        /// Asks the page for the infos of the given processes; the page answers through <see cref="SetProcessInfos"/>
        /// </summary>
        public void RequestProcessInfos(string[] listUuid, Action<string> infoReceived)
        {
            _processInfosReceived = infoReceived;
            // The uuids are wrapped in SelectedElements and serialized to JSON as the function's
            // single argument.
            _webView.InvokeFunction(JS_REQUEST_PROCESS_INFOS, JsonHelper.Serialize(new SelectedElements { Ids = listUuid.ToList() }));
        }

        #endregion

        #region Called by the page

        public void SetConnected(bool connected)
        {
            _state.Value = connected ? ToolWinStateEnum.Connected : ToolWinStateEnum.Disconnected;
        }

        public void SetProcessInfos(string json)
        {
            // Does nothing when no request has set a callback yet.
            _processInfosReceived?.Invoke(json);
        }

        public string GetSelection()
        {
            return JsonHelper.Serialize(new BpConSavedSearcher(_factory, _dep).GetSelected());
        }

        public string GetSavedSearches()
        {
            return new BpConSavedSearcher(_factory, _dep).GetAll();
        }

        public string ExecuteSavedSearch(string json)
        {
            return new BpConSavedSearcher(_factory, _dep).Execute(json);
        }

        public void ExportProcesses(string json)
        {
            // Kept so CancelProcessExport reaches this export; a later export call replaces it.
            _processExport = new BpConProcessExport(ShowResult, _factory, _dep);
            _processExport.Execute(json);
        }

        /// <summary>
        /// Before any export it cancels a newly created exporter, so the page can call it without a
        /// null reference.
        /// </summary>
        public void CancelProcessExport()
        {
            (_processExport ?? new BpConProcessExport(ShowResult, _factory, _dep)).Cancel();
        }

        public string GetSubProcesses(string json)
        {
            return new BpConProcessExport(ShowResult, _factory, _dep).GetSubProcesses(json);
        }

        public string GetOrgUnitsToProcessLanes(string json)
        {
            return new BpConProcessExport(ShowResult, _factory, _dep).GetOrgUnitsToProcessLanes(json);
        }

        public string ExportOrgStructure(string json)
        {
            return new BpConOrgUnitExport(ShowResult, _factory, _dep).Execute(json);
        }

        public void ExportArchiMate(string json)
        {
            new BpConArchiMateExport(ShowResult, _factory, _dep).Execute(json);
        }

        public void ExportProcessMaps(string json)
        {
            // Stored so IsProcessMapExportBusy asks the most recent map export.
            _processMapExport = new BpConProcessMapExport(ShowResult, _factory, _dep);
            _processMapExport.Execute(json);
        }

        public bool IsProcessMapExportBusy()
        {
            // False when no map export has been started.
            return _processMapExport?.IsBusy() ?? false;
        }

        public void ImportProcess(string bpmn)
        {
            new BpConProcessImport(ShowResult, _factory, _dep).Execute(bpmn);
        }

        public void Tracking(string json)
        {
            // The page's current address is passed along with the JSON.
            new BpConProcessImport(ShowResult, _factory, _dep).Tracking(json, _webView.Url);
        }

        #endregion

        /// <summary>
        /// Serializes the result to JSON for the page; every exporter and importer created here
        /// gets this as its result callback.
        /// </summary>
        private void ShowResult(ImportResult result)
        {
            _webView.InvokeFunction(JS_SHOW_RESULT, JsonHelper.Serialize(result));
        }
    }
}

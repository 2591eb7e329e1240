using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using SOLNONEX.Innovator.API.icw2bp;
using SOLNONEX.Innovator.ApplicationFramework.Public;
using SOLNONEX.Innovator.Dialog.EssentialObjects;
using SOLNONEX.Innovator.Plugins.BpandaConnector.Model;
using SOLNONEX.Innovator.Plugins.BpandaConnector.Services.Dependency;
using SOLNONEX.Innovator.Plugins.BpandaConnector.Util;
using SOLNONEX.Innovator.Plugins.BpandaConnector.View;

namespace SOLNONEX.Innovator.Plugins.BpandaConnector.ViewModel
{
    /// <summary>
    /// View model of the tool window: the Bpanda page, its connection state and the bridge it calls
    /// </summary>
    public class BpandaConnectorViewModel
    {
        /// <summary>
        /// Function of the Bpanda page that imports the processes of the given ids
        /// </summary>
        internal const string JS_IMPORT_PROCESSES = "importFromBpanda";

        private JavaScriptCommands _javaScriptCommands;

        public BpandaConnectorViewModel(DependencyService dependencyService)
        {
            DependencyService = dependencyService;
            // Starts disconnected; only the page's SetConnected call moves it to Connected.
            State = new StrongBox<ToolWinStateEnum>(ToolWinStateEnum.Disconnected);
            WebView = EOService.Instance.CreateWebView();
        }

        public DependencyService DependencyService { get; }

        public StrongBox<ToolWinStateEnum> State { get; }

        public WebView WebView { get; }

        /// <summary>
        /// Created once on first access, so the tool window's DataContext, the page's script object
        /// and this property share one instance.
        /// </summary>
        public JavaScriptCommands JavaScriptCommands =>
            _javaScriptCommands ??= new JavaScriptCommands(new ElementFactory(Ino.Site.Model.AsExcellenceModel), DependencyService, WebView, State);

        /// <summary>
        /// Asks the page to import the processes of the given Bpanda ids; the page sends them back to the bridge
        /// </summary>
        /// <returns>false if the page is not connected or there is nothing to import</returns>
        public bool ImportFromBpanda(Dictionary<BPProcess, string> idByProcess)
        {
            // Nothing is sent when the page is not connected or no id is given; true only means
            // the request was sent, not that the import finished.
            if (State.Value != ToolWinStateEnum.Connected || idByProcess == null || !idByProcess.Any())
            {
                return false;
            }

            // Only the Bpanda ids go to the page; the process keys stay on this side.
            WebView.InvokeFunction(JS_IMPORT_PROCESSES, JsonHelper.Serialize(new SelectedElements { Ids = idByProcess.Values.ToList() }));
            return true;
        }
    }
}

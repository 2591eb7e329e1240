using System.Runtime.CompilerServices;
using System.Windows.Controls;
using ActiproSoftware.Windows.Controls.Ribbon.Controls;
using SOLNONEX.Innovator.Plugins.BpandaConnector.Services.Configuration;
using SOLNONEX.Innovator.Plugins.BpandaConnector.Util;
using SOLNONEX.Innovator.Plugins.BpandaConnector.ViewModel;

namespace SOLNONEX.Innovator.Plugins.BpandaConnector.View
{
    /// <summary>
    /// Tool work area docked at the bottom: shows the Bpanda page in the host's browser.
    /// The page calls the plug-in through the <see cref="JavaScriptCommands"/> in the <c>DataContext</c>.
    /// </summary>
    public class BpandaConnectorToolWindow : UserControl
    {
        public BpandaConnectorToolWindow(BpandaConnectorContextualTabGroup tabGroup, Tab tab, BpandaConnectorViewModel vm)
        {
            Vm = vm;
            // The page's script object is the DataContext, so it has to be set before the web view
            // is handed it.
            DataContext = vm.JavaScriptCommands;

            vm.WebView.ObjectForScripting = DataContext;
            // A URL from the config service wins; without the service or its value, the URL from
            // the options is used.
            vm.WebView.Url = vm.DependencyService.GetDependency<IConfigService>()?.BpandaUrl ?? Utils.ReadUrlFromOptions();
            Content = vm.WebView.Control;

            // the contextual tab of the connector is shown while the Bpanda page is
            IsVisibleChanged += (_, _) =>
            {
                // The tab group follows the visibility on both show and hide, while the tab is
                // only selected on show.
                tabGroup.IsActive = IsVisible;
                if (IsVisible)
                {
                    tab.IsSelected = true;
                }
            };
        }

        public BpandaConnectorViewModel Vm { get; }

        public StrongBox<ToolWinStateEnum> State => Vm.State;
    }
}

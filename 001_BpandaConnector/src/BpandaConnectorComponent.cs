/*
 * Runs the Bpanda connector plug-in inside the host application. On the Start request it registers
 * four ribbon commands, builds the services, docks a tool window at the bottom and places buttons
 * in the ribbon. On the CheckLicense request it rejects read-only logins and models that lack the
 * required component bit. CanExeCmd and ExecuteCmd dispatch on the command identifier. The update
 * command turns the current selection into processes, maps them to ids through the tool window's
 * JavaScriptCommands and imports them through the view model. ExecuteCmd depends on the tool
 * window and view model that Start creates, so Start must run first.
 */
using System.Linq;
using System.Windows.Input;
using ActiproSoftware.Windows.Controls.Ribbon.Controls;
using SOLNONEX.Innovator.ApplicationFramework.Public;
using SOLNONEX.Innovator.API.icw2bp;
using SOLNONEX.Innovator.API.icw2bpdia;
using SOLNONEX.Innovator.API.icw2meta;
using SOLNONEX.Innovator.Dialog.EssentialObjects;
using SOLNONEX.Innovator.Nls;
using SOLNONEX.Innovator.Plugins.BpandaConnector.Services.Configuration;
using SOLNONEX.Innovator.Plugins.BpandaConnector.Services.Dependency;
using SOLNONEX.Innovator.Plugins.BpandaConnector.Services.Innovator;
using SOLNONEX.Innovator.Plugins.BpandaConnector.Util;
using SOLNONEX.Innovator.Plugins.BpandaConnector.View;
using SOLNONEX.Innovator.Plugins.BpandaConnector.ViewModel;
using SOLNONEX.Innovator.Util;
using SOLNONEX.Innovator.Util.RegistryManager;
using SOLNONEX.Innovator.Util.Windows;
using SOLNONEX.Innovator.Windows.Public;

namespace SOLNONEX.Innovator.Plugins.BpandaConnector;

public class BpandaConnectorComponent : IApplicationComponent, ICommandDispatchable
{
    internal const string PluginIdentifier = "BpandaConnector_PlugIn";
    internal const string ToolWinIdentifier = "Window1";

    /// <summary>
    /// Static, so every instance of the component shares one description, created on first read.
    /// </summary>
    private static ComponentDescription _pluginDescription;
    private ActiproSoftware.Windows.Controls.Docking.ToolWindow _bpandaToolWindow;

    /// <summary>
    /// Static cache filled on the first read of Commands, so registration and button creation work
    /// on the same ExtCommand objects.
    /// </summary>
    private static System.Collections.Generic.List<Innovator.Util.Public.ExtCommand> _pluginCommands;

    public DependencyService DependencyService { get; set; }

    private BpandaConnectorViewModel _bpandaConnectorViewModel;

    #region IApplicationComponent
    ComponentDescription IApplicationComponent.Description =>
        _pluginDescription ??= new ComponentDescription(Resources.PublicDescription.Beschreibung, true, true);

    public string Identifier => PluginIdentifier;

    /// <summary>
    /// Builds the four commands only once. Their identifier strings must match the cases in
    /// RequestHandler, CanExeCmd and ExecuteCmd, or the buttons will not be enabled or executed.
    /// </summary>
    private System.Collections.Generic.List<Innovator.Util.Public.ExtCommand> Commands
    {
        get
        {
            if (_pluginCommands != null)
                return _pluginCommands;
            _pluginCommands = new System.Collections.Generic.List<Innovator.Util.Public.ExtCommand>();

            var cmd1 = new Innovator.Util.Public.ExtCommand("BpandaUpdateProcessCommand", NlsBpandaConnector.MnuBtnBpandaImport)
            {
                LargeImageSource = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("pack://application:,,,/SOLNONEX.Innovator.Plugins.BpandaConnector;component/images/import_32.png")),
                SmallImageSource = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("pack://application:,,,/SOLNONEX.Innovator.Plugins.BpandaConnector;component/images/import_16.png")),
                ToolTipText = NlsBpandaConnector.MnuBtnBpandaImportTT
            };
            _pluginCommands.Add(cmd1);

            var cmd3 = new Innovator.Util.Public.ExtCommand("BpandaSurveyCommand", NlsBpandaConnector.MnuBtnSurvey)
            {
                LargeImageSource = IconLibrary.IconLoader.Instance.GetBitmap("config_32"),
                SmallImageSource = IconLibrary.IconLoader.Instance.GetBitmap("config_16"),
                ToolTipText = NlsBpandaConnector.MnuBtnSurveyTT
            };
            _pluginCommands.Add(cmd3);

            // The import and export extras commands share caption and tooltip and differ only in
            // identifier and icon.
            var cmdimport1 = new Innovator.Util.Public.ExtCommand("BpandaExtrasImportCommand", NlsBpandaConnector.BtnBpanda)
            {
                LargeImageSource = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("pack://application:,,,/SOLNONEX.Innovator.Plugins.BpandaConnector;component/images/Import_32.png")),
                SmallImageSource = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("pack://application:,,,/SOLNONEX.Innovator.Plugins.BpandaConnector;component/images/Import_16.png")),
                ToolTipText = NlsBpandaConnector.BtnBpandaTT3
            };
            _pluginCommands.Add(cmdimport1);

            var cmdexport1 = new Innovator.Util.Public.ExtCommand("BpandaExtrasExportCommand", NlsBpandaConnector.BtnBpanda)
            {
                LargeImageSource = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("pack://application:,,,/SOLNONEX.Innovator.Plugins.BpandaConnector;component/images/Export_32.png")),
                SmallImageSource = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("pack://application:,,,/SOLNONEX.Innovator.Plugins.BpandaConnector;component/images/Export_16.png")),
                ToolTipText = NlsBpandaConnector.BtnBpandaTT3
            };
            _pluginCommands.Add(cmdexport1);

            return _pluginCommands;
        }
    }

    public void RequestHandler(ModelDockSite site, Request req)
    {
        switch (req.Type)
        {
            case RequestType.Start:
                // Registers the commands before any ribbon button is created from them.
                GUIRegistration.AddCommands(Commands);

                // Must come before GetDependency, because CreateServices is what registers
                // IInnovatorService.
                CreateServices();
                var innovService = DependencyService.GetDependency<IInnovatorService>();
                var bpandaTabGroup = new View.BpandaConnectorContextualTabGroup();
                var config = innovService.ReadConfiguration();
                // The contextual tab is added only when the model holds a configuration or the
                // application configuration file exists. The tab group object is still passed to
                // the tool window below either way.
                if (config != null || System.IO.File.Exists(Values.ApplicationConfigurationFile))
                    Ino.Ribbon.ContextualTabGroups.Add(bpandaTabGroup);

                // Resolves the language in order: the model's locale, then a non-empty registry
                // INOLANG, then "de-DE". Separators are then normalized, so for example "en_US"
                // becomes "en-us".
                var lang = "de-DE";
                if (SOLNONEX.Innovator.ApplicationFramework.ModelConfiguration.ModelConfig.ModelLanguageItem != null)
                {
                    lang = SOLNONEX.Innovator.ApplicationFramework.ModelConfiguration.ModelConfig.ModelLanguageItem.IdLocale.ToString();
                }
                else
                {
                    if (!string.IsNullOrEmpty(RegistryManager.INOLANG))
                        lang = RegistryManager.INOLANG;
                }

                var service = EOService.Instance;
                service.Language = lang.Replace('_', '-').ToLower();

                if (Ino.Debug)
                    service.RemoteDebugging();

                // The view model shares this component's DependencyService and is kept for the
                // update command in ExecuteCmd.
                _bpandaConnectorViewModel = new BpandaConnectorViewModel(DependencyService);
                var bpandaToolWorkArea =
                    new View.BpandaConnectorToolWindow(bpandaTabGroup, bpandaTabGroup.BpandaConnectorRibbonTab, _bpandaConnectorViewModel);
                var icon = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("pack://application:,,,/SOLNONEX.Innovator.Plugins.BpandaConnector;component/images/bpanda_16.png"));
                // The cast assumes the dock site returns a ToolWindow. The window is kept so
                // ExecuteCmd can activate it and read its DataContext.
                _bpandaToolWindow = (ActiproSoftware.Windows.Controls.Docking.ToolWindow) site.CreateToolWindow(NlsBpandaConnector.BpandaToolWinHeader, icon, NlsBpandaConnector.BtnBpandaTT3, bpandaToolWorkArea);
                site.Dock(_bpandaToolWindow, WindowPosition.Bottom, true);

                var importent = RibbonManager.GetRibbonGroup("ImportExportImportRibbonGroup");
                var exportent = RibbonManager.GetRibbonGroup("ImportExportExportRibbonGroup");

                // Places three buttons: the update command in the plug-in's own tab, and the
                // extras commands in the host's import and export groups. The survey command gets
                // no button in this loop.
                foreach (var cmd in Commands)
                {
                    switch (cmd.Identifier)
                    {
                        case "BpandaUpdateProcessCommand":
                        {
                            var cc = RibbonManager.CreateRibbonButton(bpandaTabGroup.BpandaConnectorRibbonGroupImport, cmd);
                            cc.KeyTipAccessText = "II";
                            break;
                        }
                        case "BpandaExtrasImportCommand":
                        {
                            var cc = RibbonManager.CreateRibbonButton(importent, cmd);
                            cc.KeyTipAccessText = "IB";
                            break;
                        }
                        case "BpandaExtrasExportCommand":
                        {
                            var cc = RibbonManager.CreateRibbonButton(exportent, cmd);
                            cc.KeyTipAccessText = "EB";
                            break;
                        }
                        case "BpandaSurveyCommand":
                            break;
                    }
                }

                break;
            // Fails when the login is read-only for model import. Otherwise it checks bit 0 of the
            // model's component mask: a mask of 6 gives 6 & 1 = 0 and reports an error, while 5
            // passes.
            case RequestType.CheckLicense:
                if (site.Login.IsReadOnly(ROMode.ImportModel))
                    req.Error = SOLNONEX.Innovator.Nls.NlsErr.NoReadOnlyPlugin;
                else if ((((ADXModel) site.Model.AsExcellenceModel.ModelRoot).InnovatorComponentMask & 1) == 0)
                    req.Error = NlsBpandaConnector.ErrorCheckPlugin2;
                break;
        }
    }

    private void CreateServices()
    {
        // Keeps a DependencyService set from outside and creates one only when none was assigned.
        DependencyService ??= new DependencyService();

        // Initialize Services on-demand.
        var innovatorService = DependencyService.GetDependency<IInnovatorService>();
        if (innovatorService == null)
        {
            innovatorService = new InnovatorService(Ino.Model);
            DependencyService.RegisterSingleton<IInnovatorService>(innovatorService);
        }

        // Returns early if a config service is already registered. If CreateConfigService returns
        // null, nothing is registered and the survey command later does nothing.
        var configService = DependencyService.GetDependency<IConfigService>();
        if (configService != null)
            return;
        configService = ConfigService.CreateConfigService(innovatorService);
        if (configService != null)
            DependencyService.RegisterSingleton<IConfigService>(configService);
    }
    #endregion

    #region ICommandDispatchable
    /// <summary>
    /// The return value means "handled", while e.CanExecute carries whether the command is enabled.
    /// Non-ExtCommand commands and unknown identifiers return false, leaving them to other
    /// handlers.
    /// </summary>
    public bool CanExeCmd(object sender, CanExecuteRoutedEventArgs e)
    {
        if (e.Command is not Innovator.Util.Public.ExtCommand extCmd)
            return false;

        switch (extCmd.Identifier)
        {
            case "BpandaUpdateProcessCommand":
                // Enabled only when the selection contains at least one process, collaboration,
                // participant or diagram.
                if (Ino.Site.Selection != null && Ino.Site.Selection.FirstOrDefault(x => x is BPProcess || x is BPCollaboration || x is BPParticipant || x is BPDia) is { })
                    e.CanExecute = true;
                else
                    e.CanExecute = false;
                return true;
            case "BpandaExtrasImportCommand":
                e.CanExecute = true;
                return true;
            case "BpandaExtrasExportCommand":
                e.CanExecute = true;
                return true;
            case "BpandaSurveyCommand":
                e.CanExecute = true;
                return true;
        
            // These configuration commands are claimed only when their parameter names this
            // plug-in. For any other parameter the switch breaks and the method returns false.
            case "ConfigurationManageEnable":
            case "ConfigurationSaveAsEnable":
            case "ConfigurationEnable":
            case "ConfigurationSaveEnable":

                if (e.Parameter.ToString().Equals("SOLNONEX.Innovator.BpandaConnector"))
                {
                    e.CanExecute = true;
                    return true;
                }
                break;
            default:
                return false;
        }

        return false;
    }

    /// <summary>
    /// Returns true when the command was handled and false when another handler should take it.
    /// </summary>
    public bool ExecuteCmd(object sender, ExecutedRoutedEventArgs e)
    {
        if (e.Command is not Innovator.Util.Public.ExtCommand extCmd)
            return false;

        switch (extCmd.Identifier)
        {
            case "BpandaUpdateProcessCommand":
            {
                // An empty selection counts as handled and does nothing.
                if (Ino.Site.Selection == null || !Ino.Site.Selection.Any())
                    return true;

                var busyRegister = MouseCursor.RegisterUntimedBusyObject(this);

                // Collects processes from the selection: a process is taken as is, a participant
                // gives its Process, a diagram gives the processes of the presentation elements it
                // transitively owns, and a collaboration gives its participants' processes. Other
                // elements are skipped, and duplicates are not removed.
                var listModelElements = new System.Collections.Generic.List<BPProcess>();
                foreach (var rowentity in Ino.Site.Selection)
                {
                    var process = rowentity as BPProcess;
                    if (process != null)
                    {
                        listModelElements.Add(process);
                        continue;
                    }

                    if (rowentity is BPParticipant bpParticipant)
                    {
                        listModelElements.Add(bpParticipant.Process);
                        continue;
                    }

                    if (rowentity is BPDia bpDia)
                    {
                        listModelElements.AddRange(
                            bpDia.GetModelElementOfTransitiveOwnedPresentationElement<BPProcess>());
                        continue;
                    }

                    if (rowentity is not BPCollaboration bpCollaboration)
                        continue;

                    listModelElements.AddRange(bpCollaboration.GetParticipant().Select(x => x.Process));
                }

                // The JavaScriptCommands object comes from the tool window content's DataContext,
                // which exists only after Start has created the window.
                var javaCmds = (_bpandaToolWindow.Content as View.BpandaConnectorToolWindow)?.DataContext as JavaScriptCommands;
                if (javaCmds == null)
                    return false;
                var selectionIds = javaCmds.GetIdByProcess(listModelElements);

                // The boolean result only chooses the header text passed to the logger below.
                var exportCompleted = _bpandaConnectorViewModel.ImportFromBpanda(selectionIds);

                MouseCursor.UnregisterUntimedBusyObject(busyRegister);

                // Because a non-empty header is passed, the logger takes its generic dialog path
                // and shows the result regardless of import or export mode.
                BpandaConnectorLogger.Instance.Print(
                    extCmd,
                    string.Empty,
                    false,
                    exportCompleted ? NlsBpandaConnector.MsgImportBpandaSuccess : NlsBpandaConnector.MsgImportBpandaFailed);
                _bpandaToolWindow.Activate();
                return true;
            }

            case "BpandaExtrasImportCommand":
            case "BpandaExtrasExportCommand":
            {
                // The extras commands only bring the tool window to the front, where that window
                // handles the actual work.
                _bpandaToolWindow.Activate();
                return true;
            }
            case "BpandaSurveyCommand":
            {
                // The survey runs only when both a config service with a survey and an Innovator
                // service exist. Otherwise the command is still reported as handled.
                var configService = DependencyService.GetDependency<IConfigService>();
                var service = DependencyService.GetDependency<IInnovatorService>();
                var survey = configService?.Survey;

                if (survey != null && (service) != null)
                {
                    // Init runs before the dialog so the view model sees the survey's initial
                    // state.
                    configService.Survey.Init();

                    var dlg = new BpandaSurveyDialog();
                    var vm = new SurveyViewModel(configService.Survey);
                    dlg.DataContext = vm;

                    // Nothing is written when the dialog is cancelled or closed.
                    if (dlg.ShowDialog() == true)
                    {
                        var surveyString = configService.Survey.Apply(); // wird im Innovator gespeichert
                        try
                        {
                            // The string from Apply is read back as a full ConfigService, its
                            // Survey is replaced by the live survey object, and the result is
                            // serialized again before being stored in the model.
                            var backupconfig = JsonHelper.Deserialize<ConfigService>(surveyString);
                            backupconfig.Survey = configService.Survey;
                            surveyString = JsonHelper.Serialize(backupconfig);
                            service.WriteConfiguration(surveyString);
                        }
                        catch (System.Exception ex)
                        {
                            // A failed round trip is only logged, so the user sees no message
                            // until the logger is next printed.
                            BpandaConnectorLogger.Instance.LogError(ex.Message);
                        }
                    }
                }

                return true;
            }
            default:
                return false;
        }
    }
    #endregion
}

/*
 * Adds a BPMN export plugin to the ribbon and runs its export commands on the current model
 * selection. On Initialize it registers two commands and shows them under a split button.
 * CanExeCmd enables them for suitable selections and caches that selection, and ExecuteCmd later
 * reads the cache, so a CanExeCmd pass must come first. ExecuteCmd widens the cached selection
 * through ReplaceSelection and asks for an output file. It then loads extension types found by
 * reflection, exports and validates the file, and reports success, warnings or the error in a
 * result dialog. The command list and extension type list are static and built once, so all
 * instances share them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Input;
using System.Xml.Linq;
using SOLNONEX.Innovator.ApplicationFramework.Public;
using SOLNONEX.Innovator.Plugins.BPMNExport.Extensions;
using SOLNONEX.Innovator.Plugins.BPMNExport.Model;
using SOLNONEX.Innovator.Plugins.BPMNExport.Public;
using SOLNONEX.Innovator.Plugins.BPMNExport.Utilities;
using SOLNONEX.Innovator.API.icw2bc;
using SOLNONEX.Innovator.API.icw2bp;
using SOLNONEX.Innovator.API.icw2bpdia;
using SOLNONEX.Innovator.API.icw2class;
using SOLNONEX.Innovator.API.icw2db;
using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.API.icw2meta;
using SOLNONEX.Innovator.API.icw2model;
using SOLNONEX.Innovator.Nls;
using SOLNONEX.Innovator.Util;
using SOLNONEX.Innovator.Util.ConfigurationFile;
using SOLNONEX.Innovator.Util.Public;
using SOLNONEX.Innovator.Util.Windows;
using SOLNONEX.Innovator.Windows.Controls.Ribbon;
using SOLNONEX.Innovator.Windows.Public.Controls;
using SOLNONEX.Innovator.Windows.StandardDialog;
using SOLNONEX.Innovator.WorkAreaContent.Diagram.Content;
using ValidationEventHandler = System.Xml.Schema.ValidationEventHandler;

#pragma warning disable 1591,0419,1573,0465

namespace SOLNONEX.Innovator.Plugins.BPMNExport
{
    /// <summary>
    ///   Main component for the BPMN Export plugin.
    /// </summary>
    public class BPMNExportComponent : IApplicationComponent, ICommandDispatchable
    {
        /// <summary>
        /// A new model is created for every executed command, so nothing from a previous export
        /// carries over.
        /// </summary>
        private Model.BPMNDefinitions _mModel;
        /// <summary>
        /// Set on each CanExeCmd call that has a site, and read later by ReplaceSelection; it is
        /// not refreshed inside ExecuteCmd.
        /// </summary>
        private ElementSet _mSelection;
        /// <summary>
        /// Rebuilt from scratch by every ReplaceSelection call and passed as the export input.
        /// </summary>
        private ElementSet _replacedSelection;
        private const string PLUGIN_IDENTIFIER = "BPMNExport_PlugIn";
        
        /// <summary>
        /// Static and lazily filled by Commands; index 0 is the UTF8 command that the split button
        /// uses.
        /// </summary>
        private static List<ExtCommand> _pluginCommands;
        private static List<Type> _extensionTypes;
        
        #region Implementation of IPlugIn

        /// <summary>
        /// No description is supplied to the host.
        /// </summary>
        ComponentDescription IApplicationComponent.Description { get; } = null;

        void IApplicationComponent.RequestHandler(ModelDockSite site, Request req)
        {
            switch (req.Type)
            {
                case RequestType.Initialize:
                    // Reading Commands fills _pluginCommands here, which the split button below
                    // depends on through _pluginCommands[0].
                    GUIRegistration.AddCommands(Commands);
                   
                    RibbonGroup group = RibbonManager.GetRibbonGroup("ExtrasExportRibbonGroup");
                    
                    // Clicking the main part of the split button runs the first command directly;
                    // the popup lists every command, including that first one.
                    var splitButton = new RibbonSplitButton
                    {
                        Command = _pluginCommands[0],
                        AutoDisableWhenPopupContentIsDisabled = false,
                        Label = NlsBPMNExport.MnuBPMNFile
                    };
                    
                    group.Items.Add(splitButton);
                    
                    var menu = new ExtMenu
                    {
                        ItemVariantSize = ActiproSoftware.Windows.Controls.Ribbon.Controls.VariantSize.Medium
                    };

                    splitButton.PopupContent = menu;

                    foreach (ExtCommand p in _pluginCommands)
                    {
                        var button = new RibbonButton
                        {
                            ImageSourceLarge = p.SmallImageSource,
                            Label = p.LabelTitle,
                            ScreenTipDescription = p.ToolTipText,
                            Command = p
                        };
                        
                        menu.Items.Add(button);
                    }

                    break;
                case RequestType.CanClose:
                    // The checks do not stop at the first failure, so a later failing check
                    // overwrites req.Error. If the login is read-only and the component mask check
                    // also fails, the mask error is the one reported.
                    if (site.Login.IsReadOnly(ROMode.ModelGroup | ROMode.ModelUser | ROMode.UserGroup | ROMode.User))
                    {
                        req.Error = NlsErr.NoReadOnlyPlugin;
                    }

                    if (site.Login.IsReadOnly(ROMode.Guest))
                    {
                        req.Error = NlsErr.NoGuestPlugin;
                    }

                    // The request fails when the lowest bit of the model root's component mask is
                    // clear.
                    if ((((ADXModel) (site.Model.AsExcellenceModel.ModelRoot)).InnovatorComponentMask & 1L) == 0L)
                    {
                        req.Error = NlsBPMNExport.ErrorCheckMethodI4BA;
                    }

                    break;
            }
        }
        
        #region ICommandDispatchable Members

        bool ICommandDispatchable.CanExeCmd(object sender, CanExecuteRoutedEventArgs e)
        {
            ICommand cmd = e.Command;
            // Returning false without setting CanExecute tells the dispatcher that this component
            // does not handle the command.
            if (!(cmd is ExtCommand extCmd))
            {
                return false;
            }

            if (_pluginCommands == null)
            {
                return false;
            }

            // Matching is by Identifier, not by reference, so any ExtCommand carrying one of the
            // plugin's identifiers is accepted.
            if (_pluginCommands.All(t => extCmd.Identifier != t.Identifier))
            {
                return false;
            }

            // Without a site the command counts as handled, but e.CanExecute is left untouched.
            if (Ino.Site == null)
            {
                return true;
            }

            _mSelection = Ino.Site.Selection;
            // The command stays disabled unless an element in the loop below enables it.
            e.CanExecute = false;

            if (_mSelection.Count > 0)
            {
                // In translation mode this returns before the loop, so CanExecute stays false.
                if (ModelLogin.InTranslation)
                {
                    return true;
                }
                foreach (ADClientAble t in _mSelection)
                {
                    // One qualifying element is enough, for example a selection holding a diagram
                    // and an unrelated element. DB packages are excluded even though they are
                    // packages.
                    if ((t is MEPackage && !(t is DBPackage)) || t is CLComponent || t is BCBaseElement || t is BPDia)
                    {
                        e.CanExecute = true;
                    }

                    if (e.CanExecute)
                    {
                        break;
                    }
                }
            }

            return true;
        }

        bool ICommandDispatchable.ExecuteCmd(object sender, ExecutedRoutedEventArgs e)
        {
            string defaultFileName = string.Empty;

            if (!(e.Command is ExtCommand eventArgs))
            {
                return false;
            }

            if (_pluginCommands == null)
            {
                return false;
            }

            // Only the first command with a matching identifier is processed; its branch always
            // returns.
            foreach (ExtCommand cmd in _pluginCommands)
            {
                if (eventArgs.Identifier != cmd.Identifier)
                {
                    continue;
                }
                
                string selectedFileOutput = null;
                Exception exception = null;
                try
                {
                    // Get output from user and run the model
                    _mModel = new Model.BPMNDefinitions();
                    
                    // Determine Export type
                    var exportMode = ExportMode.GetExportMode(eventArgs.Tag.ToString());

                    BPMNLogger.Instance.LogInfo("BPMNExportComponent:ExecuteCmd " + eventArgs.Tag);

                    // Works on the selection cached by the last CanExeCmd call.
                    ReplaceSelection(exportMode);

                    if (_replacedSelection != null && _replacedSelection.Any())
                    {
                        // The file name offered in the dialog is the name of the first element in
                        // the widened selection; it stays empty when nothing is left.
                        defaultFileName = _replacedSelection.ToList<ELNamedElement>()[0].Name;
                    }

                    FileSelectionDialog saveDlg = new FileSelectionDialog
                    {
                        Filter = NlsBPMNExport.FilterFiles,
                        Options = FileSelectionOptions.CheckOverwrite | FileSelectionOptions.ValidateNames,
                        Title = NlsBPMNExport.TitleSelectOutput,
                        FilePath = defaultFileName,
                        Directory = ConfigFile.LoadPath("BPMNExport",
                            Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments))
                    };

                    // Only proceed if the user selects OK
                    if (saveDlg.Show())
                    {
                        // The finally block clears the busy cursor even when export or validation
                        // throws.
                        object busyCookie = MouseCursor.RegisterUntimedBusyObject(this);
                        try
                        {
                            ConfigFile.SavePath("BPMNExport", Path.GetDirectoryName(saveDlg.Result));

                            selectedFileOutput = saveDlg.Result;

                            BPMNLogger.Instance.LogInfo("BPMNExportComponent:ExecuteCmd " + selectedFileOutput);

                            var list = new List<IBpmnExtension>();
                            var listV2 = new List<IBpmnExtensionV2>();

                            // Both lists stay empty unless the export mode asks for extensions,
                            // and the model is given the empty lists.
                            if (exportMode.HasInnovatorExtension)
                            {
                                foreach (Type extensionType in ExtensionTypes)
                                {
                                    // GetConstructor with Type.EmptyTypes finds only a public
                                    // parameterless constructor; types without one are skipped.
                                    var constructorInfos = extensionType.GetConstructor(Type.EmptyTypes);
                                    if (constructorInfos == null)
                                    {
                                        continue;
                                    }

                                    // A new instance is created on every export, even though the
                                    // type list itself is cached.
                                    var instance = constructorInfos.Invoke(null);

                                    // A type that implements both interfaces is added to both
                                    // lists as the same instance.
                                    var extensionV2 = instance as IBpmnExtensionV2;
                                    var extension = instance as IBpmnExtension;

                                    if (extension != null)
                                    {
                                        list.Add(extension);
                                        BPMNLogger.Instance.LogInfo("BPMNExportComponent:ExecuteCmd V1" + extension);
                                    }

                                    if (extensionV2 != null)
                                    {
                                        listV2.Add(extensionV2);
                                        BPMNLogger.Instance.LogInfo("BPMNExportComponent:ExecuteCmd V2" + extensionV2);
                                    }
                                }
                            }

                            // The three types named in the switch come first in that order.
                            // OrderBy is stable, so every other V2 extension keeps its discovery
                            // order behind them.
                            listV2 = listV2.OrderBy(x => x switch
                                {
                                    InoBpmn _ => 0,
                                    bpandaBpmn _ => 1,
                                    SignavioBpmn _ => 2,
                                    _ => 3
                                })
                                .ToList();

                            _mModel.Extensions = list;
                            _mModel.ExtensionsV2 = listV2;

                            BPMNLogger.Instance.LogInfo("BPMNExportComponent:ExecuteCmd " + _replacedSelection?.Count);
                            // The file is written first and then validated. Validation problems
                            // reach XmlValidationHandler as logged warnings instead of exceptions.
                            _mModel.Export(_replacedSelection, selectedFileOutput, exportMode);

                            _mModel.Validate(selectedFileOutput, XmlValidationHandler);
                        }
                        finally
                        {
                            MouseCursor.UnregisterUntimedBusyObject(busyCookie);
                        }
                    }
                    else
                    {
                        // Cancelling the dialog returns false and shows no result dialog.
                        return false;
                    }
                }
                catch (Exception exc)
                {
                    // Any exception from model creation through validation ends up here; only its
                    // Message is shown to the user.
                    exception = exc;
                }

                if (exception != null)
                {
                    ResultDlg.ShowExportError(eventArgs,
                        NlsBPMNExport.ErrExportFailed, null, exception.Message);
                }
                else
                {
                    // Logged warnings, including schema validation warnings, switch the result to
                    // the warning dialog and are listed in it.
                    var warnings = BPMNLogger.Instance.GetAllWarnings();
                    if (string.IsNullOrEmpty(warnings))
                    {
                        ResultDlg.ShowExportSuccess(eventArgs, ResultType.Success,
                            NlsBPMNExport.Finished, selectedFileOutput, null);
                    }
                    else
                    {
                        ResultDlg.ShowExportSuccess(eventArgs, ResultType.Warning,
                            NlsBPMNExport.FinishedWithWarnings, selectedFileOutput, warnings);
                    }
                }
                BPMNLogger.Instance.LogInfo("BPMNExportComponent:ExecuteCmd finished");
                // Returns true after either the error or the success dialog, because the command
                // was handled.
                return true;
            }

            // Reached only when no plugin command has the given identifier.
            return false;
        }
        
        #endregion

        #endregion

        #region IDisposable Members

        public string Identifier => PLUGIN_IDENTIFIER;

        /// <summary>
        /// Turns each schema validation event into a logged warning so that export continues.
        /// </summary>
        private void XmlValidationHandler(object sender, System.Xml.Schema.ValidationEventArgs validationEventArgs)
        {
            var fileName = "";
            var lineNumber = 0;
            // When the sender is an XmlReader with a non-empty BaseURI, the message includes the
            // file and line. The line is 0 if the sender gives no line info.
            if (sender is System.Xml.XmlReader xmlReader)
            {
               fileName = xmlReader.BaseURI;
            }

            if (sender is System.Xml.IXmlLineInfo xmlLineInfo)
            {
               lineNumber = xmlLineInfo.LineNumber;
            }

           var warningMessage = !string.IsNullOrEmpty(fileName) ? string.Format(NlsBPMNExport.WarningInvalidXmlFile, fileName, lineNumber, validationEventArgs.Message) : string.Format(NlsBPMNExport.WarningInvalidXml, validationEventArgs.Message);

            BPMNLogger.Instance.LogWarning(warningMessage);
        }

        /// <summary>
        /// REPLACE SELECTION
        /// </summary>
        /// <param name="exportMode"></param>
        private void ReplaceSelection(ExportMode exportMode)
        {
            // Builds the export input from _mSelection. With ExtendSelection set, process-level
            // and inner BPMN elements are replaced by the open diagram, and related elements can
            // be added through a bulk view query.
            _replacedSelection = new ElementSet();

            BPDia activeDiagram = null;
            
            // The active diagram is only known when the primary document is an element work area
            // that shows a BPDia; otherwise it stays null.
            if (Ino.Site.PrimaryDocument is SOLNONEX.Innovator.ApplicationFramework.Public.IElemWorkArea wa && wa.Element is BPDia)
            {
                activeDiagram = (BPDia) Ino.Site.PrimaryDocument.Element;
            }
            
            var selectionBefore = new ElementSet();
            var selectionAfterItables = new ElementSet();
            foreach (ADClientAble selection in _mSelection)
            {
                if (exportMode.ExtendSelection)
                {
                    if (selection is BPProcess || selection is BPCollaboration )
                    {
                        // With a diagram work area active, the process or collaboration is swapped
                        // for the diagram and no related elements are queried. Otherwise it is
                        // kept and also queued for the bulk query.
                        if (Ino.Site.ActiveWorkArea is DiagramControl )
                        {
                            selectionBefore.Add(activeDiagram);
                        }
                        else
                        {
                            selectionBefore.Add(selection);
                            selectionAfterItables.Add(selection);
                        }
                    }
                    // the extensions may need the selected element and not the process that it is in.
                    else if (selection is BPFlowElement || selection is BPDataIOAssociation || selection is BPParticipant || selection is BPMessageFlow || selection is BPLane)
                    {
                        // Inner elements fall back to themselves when no diagram is open.
                        selectionBefore.Add(activeDiagram ?? selection);
					}
                    else
                    {
                        selectionBefore.Add(selection);
                    }
                }
                else
                {
                    selectionBefore.Add(selection);
                }
            }

            // Only queued elements that are MEModelElement go into the query, without duplicates.
            var elements = selectionAfterItables.OfType<MEModelElement>().Distinct().ToList().OfType<ELElement>().ToList();

            if (elements.Any())
            {
                //Get all interested related model elements in the selection
                var sequence = ELElementHelper.GetViewBulkSequence(Ino.Model,
                    new List<ARG_ViewBulkIn>
                    {
                        new ARG_ViewBulkIn
                        {
                            ValView = new ARG_View(null, typeof(ELElement), K_VW2.VW2Resource, null, 0, 0, 0, false, false, 10000007, null, false),
                            SeqElem = elements
                        }
                    }
                );

                foreach (ARG_ViewBulkResult result in sequence)
                {
                    foreach (ARG_ViewBulkResultMap r in result.SeqResultMap)
                    {
                        foreach (ELElement e in r.SeqResult)
                        {
                            // Results that are not ADClientAble are dropped because ElementSet
                            // holds ADClientAble.
                            if (e is ADClientAble ca)
                            {
                                selectionBefore.Add(ca);
                            }
                        }
                    }
                }
            }

            // Removes duplicates and keeps first-seen order. For example, two flow elements
            // selected in one open diagram both become that diagram, and it appears once.
            foreach (ADClientAble t in selectionBefore)
            {
                if (!_replacedSelection.Contains(t))
                {
                    _replacedSelection.Add(t);
                }
            }
        }
        #endregion
        private List<ExtCommand> Commands
        {
            get
            {
                // Built once and shared by every instance because the field is static.
                if (_pluginCommands != null)
                {
                    return _pluginCommands;
                }
                
                _pluginCommands = new List<ExtCommand>();

                // The UTF8 command has large and small images. It is added first, so it is the
                // split button's main command.
                ExtCommand cmd = new ExtCommand("BPMNExportCommandID_1", NlsBPMNExport.MnuBtnExportUTF8)
                {
                    LargeImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/SOLNONEX.Innovator.Plugins.BPMNExport;component/Resources/BPMNExport_32.png")),
                    SmallImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/SOLNONEX.Innovator.Plugins.BPMNExport;component/Resources/BPMNExport_16.png")),
                    ToolTipText = NlsBPMNExport.TTExportUTF8,
                    Tag = "UTF8"
                };
                _pluginCommands.Add(cmd);
                
                // The E2E command has only a small image.
                cmd = new ExtCommand("BPMNExportCommandID_3", NlsBPMNExport.MnuBtnExportE2E)
                {
                    SmallImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/SOLNONEX.Innovator.Plugins.BPMNExport;component/Resources/E2Export_16.png")),
                    ToolTipText = NlsBPMNExport.TTExportE2E,
                    Tag = "E2E"
                };
                _pluginCommands.Add(cmd);

                return _pluginCommands;
            }
        }
        
        /// Since this is a static component, we can reuse the list
        private List<Type> ExtensionTypes
        {
            get
            {
                // Filled on first use and never refreshed, so assemblies loaded later are not
                // searched.
                if (_extensionTypes != null)
                {
                    return _extensionTypes;
                }
                _extensionTypes = new List<Type>();
                
                // Scans every loaded non-dynamic assembly for public, non-abstract types
                // assignable to either extension interface. The interfaces themselves are abstract
                // and are therefore excluded.
                foreach (Assembly ass in AppDomain.CurrentDomain.GetAssemblies())
                {
                    try
                    {   if (ass.IsDynamic)
                        {
                            continue;
                        }
                        var types = ass.GetExportedTypes().Where(x => !x.IsAbstract).ToList()
                            .Where(type => typeof(IBpmnExtension).IsAssignableFrom(type) || typeof(IBpmnExtensionV2).IsAssignableFrom(type));
                        _extensionTypes.AddRange(types);
                    }
                    catch(Exception exception)
                    {
                        // An assembly whose exported types cannot be read is logged and skipped,
                        // and the scan continues.
                        Logger.ExceptionOut(string.Format(NlsErr.ErrorReadingFileMsg,ass.FullName), exception, false);
                    }
                }
            
                return _extensionTypes;
            }
        }
    }
}

/*
 * Registers the process-map export command with the host and decides when it may run and what it
 * does. On INITIALIZE the command list is built into a static list and registered, and a default
 * serialized ConfigService is written if the login may edit application configuration and none is
 * stored yet. CONTEXT_VERIFY rejects models whose component mask lacks bit 0 and read-only
 * collaboration logins. CanExeCmd enables the command when the selection contains a GCDia, and
 * ExecuteCmd passes the site's selection to ProcessMapExportService. Types implementing
 * IProcessMapExtension are found by one scan of the loaded assemblies and instantiated anew on
 * each GetExtensions call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Input;
using System.Xml;
using System.Xml.Schema;
using SOLNONEX.Innovator.API.icw2gcdia;
using SOLNONEX.Innovator.API.icw2meta;
using SOLNONEX.Innovator.ApplicationFramework.Public;
using SOLNONEX.Innovator.Plugins.ProcessMapExport.Extensions;
using SOLNONEX.Innovator.Plugins.ProcessMapExport.Model;
using SOLNONEX.Innovator.Plugins.ProcessMapExport.Resources;
using SOLNONEX.Innovator.Plugins.ProcessMapExport.Services;
using SOLNONEX.Innovator.Plugins.ProcessMapExport.Utilities;
using SOLNONEX.Innovator.Util;
using SOLNONEX.Innovator.Util.Public;

namespace SOLNONEX.Innovator.Plugins.ProcessMapExport
{
    public sealed class ProcessMapExportComponent : IApplicationComponent, ICommandDispatchable
    {
        const string PLUGIN_IDENTIFIER = "ProcessMapExport_PlugIn";

        /// <summary>
        /// Static caches shared by all instances, filled on first access through Commands and
        /// ExtensionTypes.
        /// </summary>
        private static List<ExtCommand> _pluginCommands;
        private static List<Type> _extensionTypes;

        ComponentDescription IApplicationComponent.Description
        {
            get
            {
                // Created on first read and kept in a static field, so every instance returns the
                // same description.
                return _pluginDescription ??= new ComponentDescription(PublicDescription.Beschreibung, true, true);
            }
        }
        private List<ExtCommand> Commands
        {
            get
            {
                // Until this getter has run, which happens on INITIALIZE, _pluginCommands is null
                // and both CanExeCmd and ExecuteCmd return false.
                if (_pluginCommands != null)
                {
                    return _pluginCommands;
                }

                _pluginCommands = new List<ExtCommand>();

                // Process-Map Export
                var commandPm = new ExtCommand("ProcessMapExportCommand", NlsProcessMap.MnuBtnExport)
                {
                    LargeImageSource =
                        new System.Windows.Media.Imaging.
                            BitmapImage(new Uri("pack://application:,,,/SOLNONEX.Innovator.Plugins.ProcessMapExport;component/images/cmsc_process_32.png")),
                    SmallImageSource =
                         new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/SOLNONEX.Innovator.Plugins.ProcessMapExport;component/images/cmsc_process_16.png")),
                    ToolTipText = NlsProcessMap.MnuBtnExportTT,
                    Tag = "ProcessMapExportToBPanda"
                };
                // ExecuteCmd later resolves the export mode from this command's Tag.
                _pluginCommands.Add(commandPm);

                return _pluginCommands;
            }
        }

        private List<Type> ExtensionTypes
        {
            get
            {
                // Assemblies loaded after the first access are not scanned, because the cached
                // list is returned from then on.
                if (_extensionTypes != null)
                    return _extensionTypes;

                _extensionTypes = new List<Type>();

                foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
                {
                    try
                    {
                        // GetExportedTypes throws NotSupportedException on dynamic assemblies, so
                        // they are skipped.
                        if (assembly.IsDynamic)
                            continue;

                        // Interfaces count as abstract, so IProcessMapExtension itself is excluded
                        // and only concrete implementations remain.
                        var types = from x in assembly.GetExportedTypes()
                                    where !x.IsAbstract
                                    select x;

                        _extensionTypes.AddRange(types.Where(type => typeof(IProcessMapExtension).IsAssignableFrom(type)).ToList());
                    }
                    catch (Exception excp)
                    {
                        // A failing assembly is logged and skipped, and the scan goes on with the
                        // next one.
                        Logger.ExceptionOut(string.Format(Nls.NlsErr.ErrorReadingFileMsg, assembly.FullName), excp, false);
                    }
                }
                return _extensionTypes;
            }
        }

        public string Identifier
        {
            get { return PLUGIN_IDENTIFIER; }
        }

        void IApplicationComponent.RequestHandler(ModelDockSite site, Request req)
        {
            switch (req.Type)
            {
                case RequestType.INITIALIZE:
                    GUIRegistration.AddCommands(Commands);
                    if (Ino.Site.Login.HasEditApplConfMode && InnovatorService.ReadConfiguration(false) == null)
                    {
                        InnovatorService.WriteConfiguration(JsonHelper.Serialize(new ConfigService()));
                    }
                    break;
                case RequestType.CONTEXT_VERIFY:
                    // If bit 0 of the model's component mask is clear, the plugin is reported as
                    // not usable for this model.
                    if ((((ADXModel)site.Model.AsExcellenceModel.ModelRoot).InnovatorComponentMask & 1) == 0)
                    {
                        req.Error = NlsProcessMap.ErrorCheckPlugin;
                    }
                    // Both checks run, so when both fail the guest-plugin message overwrites the
                    // first error.
                    if (site.Login.IsReadOnly(ROMode.CollaborationScope, false))
                    {
                        req.Error = NlsProcessMap.NoGuestPlugin;
                    }
                    break;
            }
        }

        /// <summary>
        /// Returns false when the command does not belong to this plugin and true when it was
        /// handled; the enabled state itself travels in e.CanExecute.
        /// </summary>
        bool ICommandDispatchable.CanExeCmd(object sender, CanExecuteRoutedEventArgs e)
        {
            var cmd = e.Command as ExtCommand;
            if (cmd == null)
            {
                return false;
            }

            if (_pluginCommands == null)
            {
                return false;
            }

            if (_pluginCommands.All(t => cmd.Identifier != t.Identifier))
            {
                return false;
            }

            // With no site open the method returns without touching e.CanExecute, which WPF starts
            // as false.
            if (Ino.Site == null)
            {
                return true;
            }

            var site = Ino.Site;
            // Stores the current selection in the instance field on every query.
            _mSelection = site.Selection;
            e.CanExecute = false;

            // An empty selection leaves the command disabled but still counts as handled.
            if (_mSelection.Count <= 0)
            {
                return true;
            }

            if (cmd.Identifier == "ProcessMapExportCommand")
            {
                // One GCDia anywhere in the selection is enough to enable the command, even if
                // other element kinds are selected too.
                foreach (var element in _mSelection)
                {
                    if (element is GCDia)
                    {
                        e.CanExecute = true;
                        break;
                    }
                }
            }

            return true;
        }

        bool ICommandDispatchable.ExecuteCmd(object sender, ExecutedRoutedEventArgs e)
        {
            var cmd = e.Command as ExtCommand;
            if (cmd == null)
            {
                return false;
            }

            if (_pluginCommands == null)
            {
                return false;
            }

            if (_pluginCommands.All(t => cmd.Identifier != t.Identifier))
            {
                return false;
            }

            if (cmd.Identifier == "ProcessMapExportCommand")
            {
                // The export runs with useUuid false and with the site's live selection, not the
                // copy stored by CanExeCmd.
                if (ExportMode.GetExportMode(cmd.Tag.ToString()).Name.Equals("ProcessMapExportToBPanda"))
                {
                    ProcessMapExportService.ExportToBPanda(false, Ino.Site.Selection);
                }
                return true;
            }

            return false;
        }

        /// <summary>
        /// Builds a fresh instance of each found type on every call;
        /// GetConstructor(Type.EmptyTypes) finds only public parameterless constructors, so types
        /// without one are skipped.
        /// </summary>
        public List<IProcessMapExtension> GetExtensions()
        {
            var result = new List<IProcessMapExtension>();

            foreach (var type in ExtensionTypes)
            {
                var constructor = type.GetConstructor(Type.EmptyTypes);
                if (constructor == null)
                {
                    continue;
                }

                var plugin = constructor.Invoke(null) as IProcessMapExtension;
                if (plugin != null)
                {
                    result.Add(plugin);
                }
            }

            return result;
        }

        /// <summary>
        /// Returns at once if the embedded processMap.xsd resource is absent; otherwise reads the
        /// whole file so that every validation event reaches the handler.
        /// </summary>
        private void Validate(string file)
        {
            if (GetType().Assembly.GetManifestResourceStream("SOLNONEX.Innovator.Plugins.ProcessMapExport.processMap.xsd") == null)
            {
                return;
            }

            var readerSettings = new XmlReaderSettings
            {
                ValidationType = ValidationType.Schema
            };
            // Warnings are reported as well as errors, and all of them go to the handler below
            // instead of being thrown.
            readerSettings.ValidationFlags |= XmlSchemaValidationFlags.ReportValidationWarnings;
            readerSettings.ValidationEventHandler += IncompleteXmlSettingsValidationEventHandler;

            var reader = XmlReader.Create(file, readerSettings);
            try
            {
                while (reader.Read());
            }
            catch (XmlException)
            {
            }
        }

        private void IncompleteXmlSettingsValidationEventHandler(object sender, ValidationEventArgs e)
        {
            var baseURI = "";
            var lineNumber = 0;

            var reader = sender as XmlReader;
            var lineInfo = sender as IXmlLineInfo;
            if (reader != null)
            {
                baseURI = reader.BaseURI;
            }
            if (lineInfo != null)
            {
                lineNumber = lineInfo.LineNumber;
            }

            ProcessMapLogger.Instance.LogWarning(string.Format(NlsProcessMap.ErrFileIsInvalidOrIncomplete, baseURI, lineNumber, e.Message));
        }

        private SOLNONEX.Innovator.Util.Public.ElementSet _mSelection;

        private static SOLNONEX.Innovator.ApplicationFramework.Public.ComponentDescription _pluginDescription;
    }
}

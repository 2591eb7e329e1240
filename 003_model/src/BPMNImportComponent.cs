/*
 * Registers the BPMN import command with the host and opens the import wizard when it runs. On
 * Initialize the command list is added to the GUI. On CanClose the request gets an error for
 * read-only or guest logins, or when bit value 1 of the model's component mask is clear. CanExeCmd
 * and ExecuteCmd react only to this component's own command. Executing builds a model element
 * factory with an instance of each IBpmnExtension found in the loaded assemblies. It stops with a
 * printed log if the template test reports errors, and otherwise shows the wizard and starts the
 * import on OK.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Input;
using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.API.icw2meta;
using SOLNONEX.Innovator.API.icw2model;
using SOLNONEX.Innovator.ApplicationFramework.Public;
using SOLNONEX.Innovator.Nls;
using SOLNONEX.Innovator.Plugins.BPMNImport.Extensions;
using SOLNONEX.Innovator.Plugins.BPMNImport.Model;
using SOLNONEX.Innovator.Plugins.BPMNImport.View.Wizard;
using SOLNONEX.Innovator.Plugins.BPMNImport.ViewModel;
using SOLNONEX.Innovator.Util;
using SOLNONEX.Innovator.Util.Public;

namespace SOLNONEX.Innovator.Plugins.BPMNImport
{
    /// <summary>
    ///   Main component for the BPMN Import plugin: the ribbon command opens the import wizard.
    /// </summary>
    public class BPMNImportComponent : IApplicationComponent, ICommandDispatchable
    {
        private const string PLUGIN_IDENTIFIER = "BPMNImport_PlugIn";

        /// <summary>
        /// Static and built once by Commands; until Initialize fills it, both command checks treat
        /// every command as foreign.
        /// </summary>
        private static List<ExtCommand> _pluginCommands;
        /// <summary>
        /// Found once by reflection and reused; the extension instances are still created anew for
        /// each execution.
        /// </summary>
        private static List<Type> _extensionTypes;
        /// <summary>
        /// Set in CanExeCmd from the current selection and handed to the wizard in ExecuteCmd.
        /// </summary>
        private ELContainerAble _selectedPackage;

        ComponentDescription IApplicationComponent.Description { get; } = null;

        public string Identifier => PLUGIN_IDENTIFIER;

        void IApplicationComponent.RequestHandler(ModelDockSite site, Request req)
        {
            switch (req.Type)
            {
                case RequestType.Initialize:
                    GUIRegistration.AddCommands(Commands);
                    break;
                case RequestType.CanClose:
                    // The checks run in order and each overwrites req.Error, so the last matching
                    // one wins; a guest login in a model whose mask lacks bit value 1 ends with
                    // ErrorCheckMethodI4BA.
                    if (site.Login.IsReadOnly(ROMode.ModelGroup | ROMode.ModelUser | ROMode.UserGroup | ROMode.User))
                    {
                        req.Error = NlsErr.NoReadOnlyPlugin;
                    }

                    if (site.Login.IsReadOnly(ROMode.Guest))
                    {
                        req.Error = NlsErr.NoGuestPlugin;
                    }

                    if ((((ADXModel) (site.Model.AsExcellenceModel.ModelRoot)).InnovatorComponentMask & 1L) == 0L)
                    {
                        req.Error = NlsBPMNImport.ErrorCheckMethodI4BA;
                    }

                    break;
            }
        }

        bool ICommandDispatchable.CanExeCmd(object sender, CanExecuteRoutedEventArgs e)
        {
            // False for any command that is not one of this component's ExtCommands, matched by
            // Identifier.
            if (!(e.Command is ExtCommand extCmd))
            {
                return false;
            }

            if (_pluginCommands == null || _pluginCommands.All(t => extCmd.Identifier != t.Identifier))
            {
                return false;
            }

            // Without a site the command is claimed, but e.CanExecute is left untouched.
            if (Ino.Site == null)
            {
                return true;
            }

            // Disabled without a model, during translation, or for any read-only or guest login.
            e.CanExecute = Ino.Model != null && !ModelLogin.InTranslation &&
                           !Ino.Site.Login.IsReadOnly(ROMode.ModelGroup | ROMode.ModelUser | ROMode.UserGroup | ROMode.User | ROMode.Guest);
            // Null when no package is selected; only the first selected package is kept.
            _selectedPackage = Ino.Site.Selection.OfType<MEPackage>().FirstOrDefault() as ELContainerAble;
            return true;
        }

        bool ICommandDispatchable.ExecuteCmd(object sender, ExecutedRoutedEventArgs e)
        {
            if (!(e.Command is ExtCommand cmd))
            {
                return false;
            }

            if (_pluginCommands == null || _pluginCommands.All(t => cmd.Identifier != t.Identifier))
            {
                return false;
            }

            // Each extension type is created through its public parameterless constructor; a type
            // without one gives null, and OfType drops it.
            var factory = new BPMNImportModelElementFactory(Ino.Model.AsExcellenceModel, cmd, null, Ino.Site.Login)
            {
                Extensions = ExtensionTypes.Select(x => x.GetConstructor(Type.EmptyTypes)?.Invoke(null))
                    .OfType<IBpmnExtension>().ToList()
            };

            // A non-empty string means the templates don't fit; the errors are logged and printed,
            // and the command still counts as handled.
            var errors = factory.TestTemplates();
            if (!string.IsNullOrEmpty(errors))
            {
                factory.LogError(null, errors);
                factory.Print();
                return true;
            }

            var wizard = new BpmnImportWizard(factory)
            {
                SelectedPackage = _selectedPackage,
                Owner = Ino.Window
            };
            // ShowDialog returns a nullable bool; only an explicit true starts the import,
            // labelled with the command's title.
            if (wizard.ShowDialog() == true)
            {
                ((BpmnImportViewModel) wizard.DataContext).ImportProgressCommand(cmd.LabelTitle);
            }

            return true;
        }

        private List<ExtCommand> Commands
        {
            get
            {
                if (_pluginCommands != null)
                {
                    return _pluginCommands;
                }

                // Built on first access, which Initialize triggers; every later access returns the
                // same list.
                _pluginCommands = new List<ExtCommand>
                {
                    new ExtCommand("BPMNImportCommandID_1", NlsBPMNImport.BPMNCmdWizard)
                    {
                        LargeImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/SOLNONEX.Innovator.Plugins.BPMNImport;component/Resources/BPMNImport_32.png")),
                        SmallImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/SOLNONEX.Innovator.Plugins.BPMNImport;component/Resources/BPMNImport_16.png")),
                        ToolTipText = NlsBPMNImport.TTImport,
                        Tag = "BPMNImport"
                    }
                };

                return _pluginCommands;
            }
        }

        /// Since this is a static component, we can reuse the list
        private List<Type> ExtensionTypes
        {
            get
            {
                if (_extensionTypes != null)
                {
                    return _extensionTypes;
                }
                _extensionTypes = new List<Type>();

                foreach (Assembly ass in AppDomain.CurrentDomain.GetAssemblies())
                {
                    try
                    {
                        // Dynamic assemblies are skipped because GetExportedTypes throws
                        // NotSupportedException for them.
                        if (ass.IsDynamic)
                        {
                            continue;
                        }
                        // Keeps public, non-abstract types implementing IBpmnExtension; interfaces
                        // count as abstract, so IBpmnExtension itself is excluded.
                        _extensionTypes.AddRange(ass.GetExportedTypes().Where(x => !x.IsAbstract && typeof(IBpmnExtension).IsAssignableFrom(x)));
                    }
                    catch (Exception exception)
                    {
                        // An assembly whose types can't be read is logged and skipped, and the
                        // search continues with the next one.
                        Logger.ExceptionOut(string.Format(NlsErr.ErrorReadingFileMsg, ass.FullName), exception, false);
                    }
                }

                return _extensionTypes;
            }
        }
    }
}

/*
 * View model behind the import wizard. It exposes the configuration through Model and forwards
 * several wizard properties straight to it. It also keeps the files to import and fills observable
 * lists of the named configurations and of the BPMN types whose create template can be chosen. The
 * factory passed in supplies the configurations, types and templates. It also runs
 * ImportProgressCommand, which imports the chosen files while the mouse cursor shows busy.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using SOLNONEX.Innovator.API.icw2bp;
using SOLNONEX.Innovator.API.icw2bpdia;
using SOLNONEX.Innovator.API.icw2meta;
using SOLNONEX.Innovator.API.icw2model;
using SOLNONEX.Innovator.Plugins.BPMNImport.Model;
using SOLNONEX.Innovator.Plugins.BPMNImport.Public;
using SOLNONEX.Innovator.Plugins.BPMNImport.View.Wizard;
using SOLNONEX.Innovator.Util;
using SOLNONEX.Innovator.Util.Windows;

namespace SOLNONEX.Innovator.Plugins.BPMNImport.ViewModel
{
    /// <summary>
    /// View model of the import wizard: the files, the configuration and the target of the import
    /// </summary>
    public class BpmnImportViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Shared by every importer this view model starts, and given to each assigned
        /// configuration that has no factory.
        /// </summary>
        private readonly BPMNImportModelElementFactory _factory;
        private Configuration _model = new Configuration();
        private string _fileErrorText;
        private string _scaleErrorText;
        private string _existingErrorText;

        public event PropertyChangedEventHandler PropertyChanged;

        public BpmnImportViewModel(BpmnImportWizard wizard, BPMNImportModelElementFactory factory)
        {
            _factory = factory;
            FillAppConf();
        }

        public Configuration Model
        {
            get => _model;
            set
            {
                // Null is replaced by a new configuration, so Model is never null; a null property
                // name reports that all properties changed, which refreshes the forwarding
                // properties below as well.
                _model = value ?? new Configuration();
                _model.Factory ??= _factory;
                OnPropertyChanged(null);
            }
        }

        public List<string> Filenames { get; } = new List<string>();

        public ObservableCollection<AppConfViewModel> AppConfs { get; } = new ObservableCollection<AppConfViewModel>();

        public ObservableCollection<BpmnTypeViewModel> ConfTypes { get; } = new ObservableCollection<BpmnTypeViewModel>();

        public ObservableCollection<TemplateItem> Templates { get; } = new ObservableCollection<TemplateItem>();

        public string FileErrorText
        {
            get => _fileErrorText;
            set
            {
                _fileErrorText = value;
                OnPropertyChanged(nameof(FileErrorText));
            }
        }

        public string ScaleErrorText
        {
            get => _scaleErrorText;
            set
            {
                _scaleErrorText = value;
                OnPropertyChanged(nameof(ScaleErrorText));
            }
        }

        public string ExistingErrorText
        {
            get => _existingErrorText;
            set
            {
                _existingErrorText = value;
                OnPropertyChanged(nameof(ExistingErrorText));
            }
        }

        /// <summary>
        /// The forwarding properties raise no change event themselves; the view learns of new
        /// values only through the event raised when Model is set.
        /// </summary>
        public double ScalingFactor
        {
            get => Model.ScalingFactor;
            set => Model.ScalingFactor = value;
        }

        public bool CreateContainer
        {
            get => Model.CreateContainer;
            set => Model.CreateContainer = value;
        }

        public MEPackage Container
        {
            get => Model.Container as MEPackage;
            set => Model.Container = value;
        }

        public MEHierarchyAble ContainerOwner
        {
            get => Model.ContainerOwner;
            set => Model.ContainerOwner = value;
        }

        public string ContainerName
        {
            get => Model.ContainerName;
            set => Model.ContainerName = value;
        }

        public TemplateItem ContainerTemplate
        {
            // Write-only: an item whose Item is not a create template, or a null item, clears the
            // template.
            set => Model.ContainerTemplate = value?.Item as MMCreateTemplate;
        }

        /// <summary>
        /// Looked up on each read, not cached.
        /// </summary>
        public MMCreateTemplate CreateTemplateDiagram => _factory.TryGetTemplate(typeof(BPDia));

        public MMCreateTemplate CreateTemplateProcess => _factory.TryGetTemplate(typeof(BPProcess));

        public MMMenuItem GetMenuItem(MMCreateTemplate template)
        {
            return template?.GetMenuItem().FirstOrDefault();
        }

        /// <summary>
        /// With clear false each name goes through AddFilename, which skips null, empty and
        /// duplicate names while keeping the order of first appearance.
        /// </summary>
        public void AddFilenames(IEnumerable<string> filenames, bool clear)
        {
            if (clear)
                Filenames.Clear();
            foreach (var filename in filenames)
                AddFilename(filename, false);
        }

        public void AddFilename(string filename, bool clear)
        {
            if (clear)
                Filenames.Clear();
            if (!string.IsNullOrEmpty(filename) && !Filenames.Contains(filename))
                Filenames.Add(filename);
        }

        /// <summary>
        /// Reads the named configurations of the model
        /// </summary>
        public void FillAppConf()
        {
            // Cleared first, so calling it again does not add duplicates.
            AppConfs.Clear();
            foreach (var configuration in _factory.GetConfigurations())
                AppConfs.Add(new AppConfViewModel { Name = configuration.Name, Model = configuration });
        }

        /// <summary>
        /// Saves the configuration under its name in the model
        /// </summary>
        public void SaveAppConf()
        {
            _factory.CreateOrModifyConfiguration(Model);
        }

        /// <summary>
        /// Lists the BPMN types that have more than one create template, each with the template chosen
        /// </summary>
        public void FillConfTemplate()
        {
            ConfTypes.Clear();
            // Only types with more than one template offer a choice; types with one or none are
            // left out.
            foreach (var bpmnType in _factory.GetBpmnTypes().Where(x => x.ListCreateTemplate.Count > 1))
            {
                var item = new BpmnTypeViewModel { Model = bpmnType };
                item.Templates.AddRange(bpmnType.ListCreateTemplate.Select(x => new CreateTemplateViewModel { Model = x }));
                var chosen = Model.GetConfigurationTemplate(bpmnType.ElementType, bpmnType.SubType);
                // The saved choice wins if its UUID is still among the templates; otherwise the
                // type's current create template is selected, and if that is not listed either,
                // nothing is.
                item.SelectedTemplate = item.Templates.FirstOrDefault(x => chosen != null && Equals(x.Model.Uuid, chosen.UuidCreateTemplate))
                                        ?? item.Templates.FirstOrDefault(x => x.Model == bpmnType.CreateTemplate);
                ConfTypes.Add(item);
            }
        }

        /// <summary>
        /// Keeps one template choice per type, the last one made
        /// </summary>
        public void RememberUnique()
        {
            // Groups by the pair of type name and subtype and keeps the entry added last, e.g.
            // entries for (Task, "0") with UUIDs a then b leave only b; pairs keep the order of
            // their first appearance.
            Model.ListTemplate = Model.ListTemplate.GroupBy(x => (x.Typename, x.Subtype)).Select(x => x.Last()).ToList();
        }

        /// <summary>
        /// Runs the import of the chosen files with the chosen configuration
        /// </summary>
        public void ImportProgressCommand(string title)
        {
            // The cursor is released in finally, so an exception from the import does not leave it
            // busy.
            object busyCookie = MouseCursor.RegisterUntimedBusyObject(this);
            try
            {
                new BPMNImporter(_factory).Import(Model, Filenames);
            }
            finally
            {
                MouseCursor.UnregisterUntimedBusyObject(busyCookie);
            }
        }

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}

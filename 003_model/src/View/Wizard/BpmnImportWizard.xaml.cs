/*
 * Runs a multi-page BPMN import wizard around one view model, which the constructor fills from the
 * last saved configuration and file list and then sets as DataContext for every handler. The
 * page-change handler reacts to particular from/to page pairs. It refreshes saved application
 * configurations, writes the chosen element templates into the configuration, and prepares the
 * model, template and owner selection controls from a template menu item, using the diagram
 * template and falling back to the process template. Input handlers check files, scale, names and
 * selections and switch each page's Next button. Finishing saves the configuration and file list
 * and closes the dialog with a true result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Windows;
using ActiproSoftware.Windows.Controls.Wizard;
using SOLNONEX.Innovator.API.client;
using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.API.icw2meta;
using SOLNONEX.Innovator.API.icw2model;
using SOLNONEX.Innovator.ApplicationFramework.Public;
using SOLNONEX.Innovator.Dialog.Public.NamespaceSelection;
using SOLNONEX.Innovator.Dialog.Public.NamespaceSelection.InnovatorModel;
using SOLNONEX.Innovator.Nls;
using SOLNONEX.Innovator.Plugins.BPMNImport.Model;
using SOLNONEX.Innovator.Plugins.BPMNImport.Public;
using SOLNONEX.Innovator.Plugins.BPMNImport.ViewModel;
using SOLNONEX.Innovator.Util.Help;
using SOLNONEX.Innovator.Windows.Controls;
using SOLNONEX.Innovator.Windows.StandardDialog;

namespace SOLNONEX.Innovator.Plugins.BPMNImport.View.Wizard
{
  public partial class BpmnImportWizard
  {
    /// <summary>
    /// When set, this package wins over the view model's Container or ContainerOwner as the forced
    /// element on the model and owner selection pages.
    /// </summary>
    public ELContainerAble SelectedPackage { get; set; }

    public BpmnImportWizard(BPMNImportModelElementFactory factory)
    {
      InitializeComponent();
      this.CreateHelpStarter("DLG_BPMN_IMPORT_WIZARD");

      var vm = new BpmnImportViewModel(this, factory);

      //  Saved Configuration
      var serializer = new Serialization();
      (Configuration cfg, List<string> files) = serializer.LoadConfig(factory);
      // The restored configuration is assigned before the files are added; the flag passed with
      // them is true only when the saved list holds at least one file.
      vm.Model = cfg;
      vm.AddFilenames(files, files.Any());

      vm.FillConfTemplate();

      DataContext = vm;

      //  File
      var files2 = vm.Filenames.Aggregate("", (x, y) => x + "\n\"" + y + "\"");
      // For files a and b the Aggregate yields "\n\"a\"\n\"b\"", and Trim removes the leading
      // newline so the text box shows one quoted name per line.
      files2 = files2.Trim();
      // FileSelected is handed over as the callback that runs when the user picks files.
      this.uxFileSelectionTextBox.Init(NlsBPMNImport.PageSelectFile, files2, NlsBPMNImport.BPMNFilterFiles, FileSelected);

      //  Scaling Factor
      double.TryParse(this.uxScale.Text, out var scale);
      // The same inclusive 100–300 range as UxScale_OnTextChanged; text that does not parse gives
      // 0 and leaves the Next button as it was.
      if(scale >= 100 && scale <= 300)
      {
        this.uxPropertiesPage.NextButtonEnabled = true;
      }
      // Run once here so the file page's Next button matches the restored file list.
      FileSelected();
    }

    private void UxWizard_OnFinish(object sender, RoutedEventArgs e)
    {
      if (!(DataContext is BpmnImportViewModel vm))
      {
        return;
      }

      var serializer = new Serialization();
      // The current configuration and file list are stored so the next wizard opens with them.
      serializer.SaveConfig(vm.Model, vm.Filenames);

      DialogResult = true;
    }

    /// <summary>
    /// Each transition block tests its own old/new page pair, so only the blocks matching this
    /// change do anything; e.Handled is set at the end in every case that gets past the null
    /// checks.
    /// </summary>
    private void UxWizard_OnSelectedPageChanging(object sender, WizardSelectedPageChangeEventArgs e)
    {
      if (!(DataContext is BpmnImportViewModel vm))
      {
        return;
      }

      if (e == null)
      {
        return;
      }

      // Hidden on every page change so the saved notice only shows right after UxSave_OnClick.
      this.uxSummarySaved.Visibility = Visibility.Collapsed;

      //  FROM file TO configuration
      if (this.uxConfigurationPage.Equals(e.NewSelectedPage) && this.uxFilePage.Equals(e.OldSelectedPage))
      {
        //  check if configurations exist
        vm.FillAppConf();

        //  NO to SKIP
        if (!vm.AppConfs.Any())
        {
          // With no saved application configurations the configuration page is skipped: this
          // change is cancelled and the wizard jumps straight to the properties page.
          e.Handled = true;
          e.Cancel = true;
          this.uxWizard.SelectedPage = this.uxPropertiesPage;
        }
      }

      //  FROM summary BACK TO configuration
      if (this.uxConfigurationPage.Equals(e.NewSelectedPage) && this.uxSummaryPage.Equals(e.OldSelectedPage))
      {
        vm.FillAppConf();
      }

      //  FROM properties BACK TO configuration
      if (this.uxConfigurationPage.Equals(e.NewSelectedPage) && this.uxPropertiesPage.Equals(e.OldSelectedPage))
      {
        vm.FillAppConf();
      }

      //  FROM configuration TO properties
      if (this.uxPropertiesPage.Equals(e.NewSelectedPage) && this.uxConfigurationPage.Equals(e.OldSelectedPage))
      {
        // Rebuilds the template lists from vm.Model, which UxApplicationConfiguration_OnClick or
        // UxConfiguration_OnClick may have just replaced.
        vm.FillConfTemplate();
      }
      
      //  FROM propertes TO target
      if (this.uxTargetPage.Equals(e.NewSelectedPage) && this.uxPropertiesPage.Equals(e.OldSelectedPage))
      {
        // Entries without an element type or without a chosen template are skipped; each other
        // entry stores its template's Uuid and DisplayName keyed by element type name and subtype
        // text.
        foreach(var c in vm.ConfTypes)
        {
          //  no type
          if (c.Model?.ElementType == null)
          {
            continue;
          }
          //  no template selected
          if (c.SelectedTemplate?.Model == null)
          {
            continue;
          }


          vm.Model.SetConfigurationTemplate(c.Model.ElementType.Name, c.Model.SubType.ToString(), c.SelectedTemplate.Model.Uuid, c.SelectedTemplate.Model.DisplayName);
        }

        //  create / remember back elements
        vm.RememberUnique();

        vm.FillConfTemplate();
      }
      

      //  FROM target / existing TO model element
      if (this.uxSelectModelPage.Equals(e.NewSelectedPage) && this.uxTargetPage.Equals(e.OldSelectedPage))
      {
        // The diagram template's menu item is used when one exists, otherwise the process
        // template's; if neither exists the page is left uninitialised.
        var t = vm.CreateTemplateDiagram;
        var mi = vm.GetMenuItem(t);
        
        //  use process if no diagram
        if (mi == null)
        {
          t = vm.CreateTemplateProcess;
          mi = vm.GetMenuItem(t);
        }

        if(mi != null)
        {
          // The chosen template element is passed as the single container argument, with the model
          // root as coordinate owner and all three points at the origin.
          var seqContainer = new ARG_PropVal(new List<int>(), new List<string>(), new List<ELElement>() {t});
          var seqCoord = new List<ADClientAble> {Ino.Model.AsExcellenceModel.ModelRoot};
          var zero = new SOLNONEX.Innovator.API.util.Point(0, 0);

          var mapping = mi.GetEvaluateTemplateContainer(seqCoord, null, zero, zero, zero);
          if (mapping != null)
          {
            var dlg = ADM2AttrModifyAbleHelper.GetNameAbleSelectCreateDlg(Ino.Model, mapping.CreateImpl, mapping.SeqCbCreate, new List<ARG_PropVal>() { seqContainer} );
            if (dlg != null)
            {
              var purpose = new PurposeNamespacePurpose(NamespacePurpose.Namespace);
              var forcedElems = new List<ELElement>();
              // A package set through SelectedPackage is preferred; the view model's earlier
              // Container is used only when no package was given.
              if (SelectedPackage != null)
              {
                forcedElems.Add(SelectedPackage);
              }
              if (vm.Container != null && !forcedElems.Any())
              {
                forcedElems.Add(vm.Container);
              }
              this.uxSelectModel.Init(dlg, new SelectElementControlForcedElements(forcedElems), purpose);
            }
          }
        }
      }

      //  FROM target / new TO template
      if (this.uxSelectTemplatePage.Equals(e.NewSelectedPage) && this.uxTargetPage.Equals(e.OldSelectedPage))
      {
        var t = vm.CreateTemplateDiagram;
        var mi = vm.GetMenuItem(t);

        var seqCoord = new List<ADClientAble> { Ino.Model.AsExcellenceModel.ModelRoot };
        var zero = new SOLNONEX.Innovator.API.util.Point(0, 0);

        if (mi == null)
        {
          t = vm.CreateTemplateProcess;
          mi = vm.GetMenuItem(t);
        }
        // mi can still be null after the fallback, in which case mapping is null and the template
        // list and its selection are left untouched.
        var mapping = mi?.GetEvaluateTemplateContainer(seqCoord, null, zero, zero, zero);


        if (mapping != null)
        {
          var dlg = ADM2AttrModifyAbleHelper.GetNameAbleSelectCreateDlg(Ino.Model, mapping.CreateImpl, mapping.SeqCbCreate, new List<ARG_PropVal>());
          // The list is cleared only when a mapping was found; if no dialog comes back it stays
          // empty.
          vm.Templates.Clear();
          if (dlg != null)
          {
            // The dialog tree is walked depth-first for create templates, and the first one is
            // preselected.
            this.FillTemplates(vm, dlg.Tree);
            this.uxTemplateList.SelectedIndex = 0;
          }
        }
        this.uxContainerName.Text = vm.ContainerName;
      }

      // From template choice to owner choice, the container template stored in the configuration
      // becomes the container argument instead of the menu template.
      if (this.uxSelectOwnerPage.Equals(e.NewSelectedPage) && this.uxSelectTemplatePage.Equals(e.OldSelectedPage))
      {
        var t = vm.CreateTemplateDiagram;
        var mi = vm.GetMenuItem(t);
        if (mi == null)
        {
          t = vm.CreateTemplateProcess;
          mi = vm.GetMenuItem(t);
        }
        var temp = vm.Model.ContainerTemplate;
        var seqContainer = new ARG_PropVal(new List<int>(), new List<string>(), new List<ELElement>() { temp });
        var seqCoord = new List<ADClientAble> { Ino.Model.AsExcellenceModel.ModelRoot };
        var zero = new SOLNONEX.Innovator.API.util.Point(0, 0);

        var mapping = mi?.GetEvaluateTemplateContainer(seqCoord, null, zero, zero, zero);
        if (mapping != null)
        {
          var dlg = ADM2AttrModifyAbleHelper.GetNameAbleSelectCreateDlg(Ino.Model, mapping.CreateImpl, mapping.SeqCbCreate, new List<ARG_PropVal>() { seqContainer });
          if (dlg != null)
          {
            var node = new SelElemNode(null, dlg.Tree, this.uxSelectOwner);
            var purpose = new PurposeNamespacePurpose(NamespacePurpose.Namespace);
            var forcedElems = new List<ELElement>();
            // As on the model page, SelectedPackage takes precedence over a previously chosen
            // ContainerOwner.
            if (this.SelectedPackage != null)
            {
              forcedElems.Add(SelectedPackage);
            }
            if (vm.ContainerOwner != null && !forcedElems.Any())
            {
              forcedElems.Add(vm.ContainerOwner);
            }

            this.uxSelectOwner.Init(dlg, new SelectElementControlForcedElements(forcedElems), purpose);
          }
        }
      }

      e.Handled = true;
    }




    /// <summary>
    /// Adds the given file, then checks every listed file. If one is missing, an error is shown and
    /// Next is disabled. If all are found, the wizard moves to the configuration page when AppConfs
    /// already has entries, or else to the properties page.
    /// </summary>
    public void SetImportFile(string importFileName)
    {
      if (!(this.DataContext is BpmnImportViewModel vm))
      {
        return;
      }
      vm.AddFilename(importFileName,true);

      // The first file found neither on disk nor through Exists, or null when all are found.
      var filesNotThere = vm.Filenames.FirstOrDefault(x => !System.IO.File.Exists(x) && !Exists(x));
      vm.FileErrorText = string.IsNullOrEmpty(filesNotThere) ? "" : string.Format(NlsBPMNImport.ErrFileNotFound, filesNotThere);
      this.uxFilePage.NextButtonEnabled = string.IsNullOrEmpty(filesNotThere);

      if (!string.IsNullOrEmpty(filesNotThere))
      {
        return;
      }

      //  check if configurations exist
      try
      {
        // AppConfs is read as it is now, without calling FillAppConf first; any exception from
        // this check or the page switch is swallowed and the page stays as it is.
        if (vm.AppConfs.Any())
        {
          this.uxWizard.SelectedPage = this.uxConfigurationPage;
        }
        else
        {
          this.uxWizard.SelectedPage = this.uxPropertiesPage;
        }
      }
      catch (Exception)
      {
      }
    }

    private void UxApplicationConfiguration_OnClick(object sender, RoutedEventArgs e)
    {
      if (!(DataContext is BpmnImportViewModel vm))
      {
        return;
      }
      if (!(sender is CommandButton cb))
      {
        return;
      }
      // The clicked button's Tag carries the saved configuration whose model replaces the current
      // one.
      if (!(cb.Tag is AppConfViewModel apc))
      {
        return;
      }
      vm.Model = apc.Model;
    }

    private void UxConfiguration_OnClick(object sender, RoutedEventArgs e)
    {
      if (!(DataContext is BpmnImportViewModel vm))
      {
        return;
      }
      // When the current model has a server set, it is replaced by a new Configuration built from
      // it before moving on to the properties page.
      if (vm.Model?.Server != null)
      {
        vm.Model = new Configuration(vm.Model);
        
      }
      this.uxWizard.SelectedPage = this.uxPropertiesPage;
    }

    private void UxContainerName_OnTextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
    {
      if (!(DataContext is BpmnImportViewModel vm))
      {
        return;
      }

      // Same logic as UxTemplateList_OnSelectionChanged. An empty name keeps the previous
      // ContainerName, but Next stays disabled until both a name and a template are present.
      vm.ContainerTemplate = this.uxTemplateList.SelectedItem as TemplateItem;
      if (!string.IsNullOrEmpty(this.uxContainerName.Text))
      {
        vm.ContainerName = this.uxContainerName.Text;
      }
      this.uxSelectTemplatePage.NextButtonEnabled = !string.IsNullOrEmpty(this.uxContainerName.Text) && this.uxTemplateList.SelectedItem != null;
    }

    private void UxSave_OnClick(object sender, RoutedEventArgs e)
    {
      if (!(this.DataContext is BpmnImportViewModel vm))
      {
        return;
      }
      if (vm.Model == null)
      {
        return;
      }

      // The save dialog must return true; closing it any other way cancels the save.
      var wnd = new AppConfDlg { DataContext = vm };
      var dialogResult = wnd.ShowDialog();
      if (!dialogResult.HasValue)
      {
        return;
      }

      if (!dialogResult.Value)
      {
        return;
      }

      // overwrite?
      if (vm.AppConfs.Any(x => Equals(x.Name, vm.Model.Name)))
      {
        var ask = SOLNONEX.Innovator.Windows.StandardDialog.AskBox.Show(NlsBPMNImport.PageSummarySaveReplace, SOLNONEX.Innovator.Nls.NlsText.Get(NlsBPMNImport.PageSummarySaveOverwrite, vm.Model.Name), SOLNONEX.Innovator.Windows.StandardDialog.AskBoxButtons.YesNo);
        if (ask != AskBoxResult.Yes)
        {
          return;
        }
      }

      vm.SaveAppConf();
      // Refilled so the configuration page lists the entry just saved.
      vm.FillAppConf();
      this.uxSummarySaved.Text = string.Format(NlsBPMNImport.PageSummarySaved, vm.Model.Name);
      this.uxSummarySaved.Visibility = Visibility.Visible;
    }

    private void UxScale_OnTextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
    {
      if (!(DataContext is BpmnImportViewModel vm))
      {
        return;
      }
      // "150" is accepted and stored as the scaling factor; "99", "301" or non-numeric text
      // disables Next and shows the range error without changing the stored factor.
      if (double.TryParse(this.uxScale.Text, out var res) && res >= 100 && res <= 300)
      {
        this.uxPropertiesPage.NextButtonEnabled = true;
        vm.ScalingFactor = res;
        vm.ScaleErrorText = "";
      }
      else
      {
        this.uxPropertiesPage.NextButtonEnabled = false;
        vm.ScaleErrorText = NlsBPMNImport.ErrScaleOutOfRange;
      }
    }

    private void UxSelectModel_OnSelectionChanged(object sender, EventArgs e)
    {
      if (!(DataContext is BpmnImportViewModel vm))
      {
        return;
      }

      var selected = this.uxSelectModel.SelectedElements;
      if (selected.Any())  //  path found
      {
        // Only the first selected element counts, and only if it is an MEPackage; anything else
        // leaves Container null and Next disabled.
        vm.Container = selected[0].Element as MEPackage;
      }
      else
      {
        vm.Container = null;
      }

      this.uxSelectModelPage.NextButtonEnabled = vm.Container != null;
    }

    private void UxSelectOwner_OnSelectionChanged(object sender, EventArgs e)
    {
      if (!(DataContext is BpmnImportViewModel vm))
      {
        return;
      }

      var selected = this.uxSelectOwner.SelectedElements;
      vm.ExistingErrorText = "";
      if (selected.Any())  //  path found
      {
        // A non-hierarchy selection gives a null owner, so Next stays disabled.
        vm.ContainerOwner = selected[0].Element as MEHierarchyAble;
        if (vm.ContainerOwner != null && vm.Model.ContainerTemplate != null)
        {
          var instance = vm.Model.ContainerTemplate.InstanceOfCreateTemplate;
          // The owner is rejected when it already owns a namespace element with the entered
          // container name and the same runtime type as the template's instance, because the new
          // container would clash with it.
          if( vm.ContainerOwner.GetOwnedMember<ELNamespaceAsgnAble>().Exists(x => x.Name.Equals(vm.ContainerName) && x.GetType() == instance.GetType()))
          {
            vm.ContainerOwner = null;
            vm.ExistingErrorText = string.Format(NlsBPMNImport.ErrNameExisting, instance.MetaName);
          }
        }
      }
      else
      {
        vm.ContainerOwner = null;
      }

      this.uxSelectOwnerPage.NextButtonEnabled = vm.ContainerOwner != null;
    }

    private void UxTarget_OnClick(object sender, RoutedEventArgs e)
    {
      if(!(sender is CommandButton cb))
      {
        return;
      }
      var tag = cb.CommandParameter;
      if(tag == null)
      {
        return;
      }

      if (!(DataContext is BpmnImportViewModel vm))
      {
        return;
      }
      // CreateContainer is true only when the button's parameter equals the string
      // "uxSelectTemplatePage"; any other non-null parameter sets it false.
      vm.CreateContainer = nameof(this.uxSelectTemplatePage).Equals(tag);
    }

    private void UxTemplateList_OnSelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
    {
      if (!(DataContext is BpmnImportViewModel vm))
      {
        return;
      }

      vm.ContainerTemplate = this.uxTemplateList.SelectedItem as TemplateItem;
      if(!string.IsNullOrEmpty(this.uxContainerName.Text))
      {
        vm.ContainerName = this.uxContainerName.Text;
      }
      this.uxSelectTemplatePage.NextButtonEnabled = !string.IsNullOrEmpty(this.uxContainerName.Text) && this.uxTemplateList.SelectedItem != null;
    }

    public void FileSelected()
    {
      // An empty file box disables Next without touching the view model's file list.
      if (!string.IsNullOrEmpty(this.uxFileSelectionTextBox.uxTextBox.Text))
      {
        if (!(this.DataContext is BpmnImportViewModel vm))
        {
          return;
        }
        // Files from the text box are added with the flag set, and then every listed file is
        // checked as in SetImportFile.
        vm.AddFilenames(this.uxFileSelectionTextBox.GetFiles(""), true);

        var filesNotThere = vm.Filenames.FirstOrDefault(x => !System.IO.File.Exists(x) && !Exists(x));
        vm.FileErrorText = string.IsNullOrEmpty(filesNotThere) ? "" : string.Format(NlsBPMNImport.ErrFileNotFound, filesNotThere);
        this.uxFilePage.NextButtonEnabled = string.IsNullOrEmpty(filesNotThere);
      }
      else
      {
        this.uxFilePage.NextButtonEnabled = false;
      }
    }

    /// <summary>
    /// Serves as a fallback for paths that File.Exists rejects: it opens the path through WebClient
    /// and reads all of it, returning true only when the content is non-empty; any exception gives
    /// false.
    /// </summary>
    private static bool Exists(string path)
    {
      try
      {
        WebClient wc = new WebClient();
        var stream = wc.OpenRead(path);
        if (stream == null)
        {
          return false;
        }
        var sr = new System.IO.StreamReader(stream);
        return sr.ReadToEnd().Any();
      }
      catch (Exception)
      {
        return false;
      }
    }

    /// <summary>
    /// Pre-order recursion over the tree: a node whose Oh is an MMCreateTemplate adds a
    /// TemplateItem, then its sons are visited, so parents come before their children in
    /// vm.Templates.
    /// </summary>
    private void FillTemplates(BpmnImportViewModel vm, IClientTreeNode<ARG_NameAbleSelectDlgNode> node)
    {
      if (node == null)
      {
        return;
      }

      if (node.Value.Oh is MMCreateTemplate)
      {
        var item = new TemplateItem
        {
          Item = node.Value.Oh,
          Name = node.Value.Name,
          Description = node.Value.StrComment,
          NodeSymbol = node.Value.Bitmap
        };
        vm.Templates.Add(item);
      }

      foreach (var son in node.Sons)
      {
        this.FillTemplates(vm, son);
      }
    }
  }
}

using System.Collections.Generic;
using SOLNONEX.Innovator.Plugins.BPMNImport.Config;

namespace SOLNONEX.Innovator.Plugins.BPMNImport.ViewModel
{
    /// <summary>
    /// A BPMN type with its create templates and the one chosen
    /// </summary>
    public class BpmnTypeViewModel
    {
        public ConfigurationBpmnType Model { get; set; }
        public List<CreateTemplateViewModel> Templates { get; } = new List<CreateTemplateViewModel>();
        /// <summary>
        /// Set from outside. Nothing here ties it to an entry of Templates, and it stays null until
        /// something assigns it.
        /// </summary>
        public CreateTemplateViewModel SelectedTemplate { get; set; }
    }

    /// <summary>
    /// A create template to choose
    /// </summary>
    public class CreateTemplateViewModel
    {
        public ConfigurationCreateTemplate Model { get; set; }
    }
}

using SOLNONEX.Innovator.API.icw2elem;

namespace SOLNONEX.Innovator.Plugins.BPMNImport.ViewModel
{
    /// <summary>
    /// A create template of a new container
    /// </summary>
    public class TemplateItem
    {
        public ELElement Item { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// Typed as object, so any symbol form can be stored and nothing here checks it.
        /// </summary>
        public object NodeSymbol { get; set; }
    }
}

using SOLNONEX.Innovator.Plugins.BPMNImport.Public;

namespace SOLNONEX.Innovator.Plugins.BPMNImport.ViewModel
{
    /// <summary>
    /// A named configuration of the model
    /// </summary>
    public class AppConfViewModel
    {
        public string Name { get; set; }
        /// <summary>
        /// Name is copied from this configuration when the list is filled.
        /// </summary>
        public Configuration Model { get; set; }
    }
}

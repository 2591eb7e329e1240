/*
 * Severity levels of a result message, from info to error.
 */
namespace SOLNONEX.Innovator.Plugins.BPMNImport.Logging
{
    public enum ResultItemType
    {
        Info,
        Warning,
        Error
    }
}

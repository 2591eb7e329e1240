/*
 * Constants locating the plugin's application configuration and naming a newly created one.
 */
namespace SOLNONEX.Innovator.Plugins.ProcessMapExport.Utilities;

internal class Values
{
    public const string ApplicationConfigurationPurpose = "SOLNONEX.Innovator.ProcessMapExport";
    public const string Default = "Default";    
}

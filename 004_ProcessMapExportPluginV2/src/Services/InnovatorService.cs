/*
 * Reads and writes the plugin's application configuration on the current model's root, located by
 * a fixed purpose string. Both paths query configurations by that purpose and drop null entries.
 * More than one match is treated as ambiguous: an error is logged, but the first match is still
 * used. Server errors are logged instead of thrown.
 */
using System.Linq;
using SOLNONEX.Innovator.API.icw2meta;
using SOLNONEX.Innovator.API.srv;
using SOLNONEX.Innovator.ApplicationFramework.Public;
using SOLNONEX.Innovator.Plugins.ProcessMapExport;
using SOLNONEX.Innovator.Plugins.ProcessMapExport.Services;
using SOLNONEX.Innovator.Plugins.ProcessMapExport.Utilities;
using SOLNONEX.Innovator.API.srv.excellence;

namespace SOLNONEX.Innovator.Plugins.ProcessMapExport.Services;

static class InnovatorService
{
    internal static ConfigService ConfigService { get; set; }


    /// <summary>
    /// Returns null when no configuration exists or a server error occurs. logError silences only
    /// the ambiguity and missing messages, not server errors. The missing message is also skipped
    /// while HasEditApplConfMode is set on the login.
    /// </summary>
    internal static ADApplicationConfiguration ReadConfiguration(bool logError)
    {
        ADApplicationConfiguration cfg = null;
        ExcellenceModel model = Ino.Model.AsExcellenceModel;                        
        try
        {
            var cfgs = model.ModelRoot.GetApplicationConfigurationByPurpose(Values.ApplicationConfigurationPurpose);
            cfgs = cfgs.Where(x => x != null).ToList();

            // With two or more matches, the first two display names go into the message, and the
            // first match is still returned below.
            if (cfgs.Count > 1)
            {
                if(logError) ProcessMapLogger.Instance.LogError(string.Format(NlsProcessMap.ErrAmbiguousConfiguration, Values.ApplicationConfigurationPurpose, cfgs[0].DisplayName, cfgs[1].DisplayName));
            }
            else if (!cfgs.Any()) 
            {
                if(logError && !Ino.Site.Login.HasEditApplConfMode) ProcessMapLogger.Instance.LogError(string.Format(NlsProcessMap.ErrNoConfiguration, Values.ApplicationConfigurationPurpose));
            }                                                        

            cfg = cfgs.FirstOrDefault();
        }
        catch (SrvErrorException srvErrorEx)
        {
            ProcessMapLogger.Instance.LogError(srvErrorEx.Message);
        }
               
        return cfg;
    }
   

    /// <summary>
    /// Null or empty input returns at once, leaving the model untouched.
    /// </summary>
    internal static void WriteConfiguration(string configuration)
    {
        if (string.IsNullOrEmpty(configuration))
        {
            return;
        }
        
        ExcellenceModel model = Ino.Model.AsExcellenceModel;
        try
        {
            var cfgs = model.ModelRoot.GetApplicationConfigurationByPurpose(Values.ApplicationConfigurationPurpose);
            cfgs = cfgs.Where(x => x != null).ToList();

            if (cfgs.Count > 1)
            {
                ProcessMapLogger.Instance.LogError(string.Format(NlsProcessMap.ErrAmbiguousConfiguration, Values.ApplicationConfigurationPurpose, cfgs[0].DisplayName, cfgs[1].DisplayName));
            }
            else if (!cfgs.Any())
            {
                // A new configuration is created from the given text when none exists. cfgs is
                // still empty afterwards, so the assignment below is skipped on this call.
                ADApplicationConfigurationHelper.Create(Ino.Model, Values.Default, Values.ApplicationConfigurationPurpose, configuration, 16384);
            }

            // Otherwise the first match, even an ambiguous one, is overwritten with the new text.
            var cfg = cfgs.FirstOrDefault();
            if (cfg != null)
            {
                cfg.ConfigValue = configuration;
            }
        }
        catch (SrvErrorException srvErrorEx)
        {
            ProcessMapLogger.Instance.LogError(srvErrorEx.Message);
        }
    }
}

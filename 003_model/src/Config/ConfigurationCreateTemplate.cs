using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.API.icw2meta;
using SOLNONEX.Innovator.Plugins.BPMNImport.Utilities;

namespace SOLNONEX.Innovator.Plugins.BPMNImport.Config
{
    /// <summary>
    /// A create template that can make an element of a BPMN type
    /// </summary>
    public class ConfigurationCreateTemplate
    {
        public MMCreateTemplate Server { get; set; }
        public string Uuid { get; set; }
        public string DisplayName { get; set; }
        public string IconName { get; set; }
        public MMStereotype Stereotype { get; set; }

        /// <summary>
        /// Whether the template has the given stereotype (and profile); no stereotype fits every template
        /// </summary>
        public bool IsFitting(string profilename, string stereotypename)
        {
            if (string.IsNullOrEmpty(stereotypename))
                return true;
            if (Stereotype == null || !string.Equals(stereotypename, Cache.Instance.Get(Stereotype, K_CW2.DN_M2_ELEMENT)))
                return false;
            // The profile is compared only when a profile name is given; otherwise a matching
            // stereotype name is enough.
            return string.IsNullOrEmpty(profilename) || string.Equals(profilename, Cache.Instance.Get(Stereotype, K_CW2.DN_M2PROFILE));
        }

        public override string ToString()
        {
            return DisplayName;
        }
    }
}

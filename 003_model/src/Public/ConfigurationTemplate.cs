/*
 * Describes a creation template setting as a data contract. Typename, Subtype and
 * UuidCreateTemplate are optional serialized members, while DisplayName is not serialized and is
 * the text that ToString returns.
 */
using System.Runtime.Serialization;

namespace SOLNONEX.Innovator.Plugins.BPMNImport.Public
{
    [DataContract]
    public class ConfigurationTemplate
    {
        [DataMember(IsRequired = false, Name = "Typename")]
        public string Typename { get; set; }

        [DataMember(IsRequired = false, Name = "Subtype")]
        public string Subtype { get; set; }

        [DataMember(IsRequired = false, Name = "UuidCreateTemplate")]
        public string UuidCreateTemplate { get; set; }

        public string DisplayName { get; set; }

        public override string ToString()
        {
            return DisplayName;
        }
    }
}

/*
 * Two wire shapes of one translation: StringTranslation uses the key 'language', while
 * StringTranslation2 uses 'languageKey' and also declares System.Text.Json names. Both print as
 * 'language:value', for example 'en:Hello', the form the LocalizedString ToString methods write
 * per translation.
 */
using System.Runtime.Serialization;

namespace SOLNONEX.Innovator.Plugins.BpandaConnector.Model
{
    [DataContract]
    public class StringTranslation
    {
        [DataMember(Name = "language")]
        public string Language { get; set; }

        [DataMember(Name = "value")]
        public string Value { get; set; }

        public override string ToString()
        {
            return Language + ":" + Value;
        }
    }

    [DataContract]
    public class StringTranslation2
    {
        [DataMember(Name = "languageKey")]
        [System.Text.Json.Serialization.JsonPropertyName("languageKey")]
        public string Language { get; set; }

        [DataMember(Name = "value")]
        [System.Text.Json.Serialization.JsonPropertyName("value")]
        public string Value { get; set; }

        public override string ToString()
        {
            return Language + ":" + Value;
        }
    }
}

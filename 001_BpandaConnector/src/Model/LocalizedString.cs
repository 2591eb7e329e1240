/*
 * Two shapes of a translated string, plus a labelled property that uses the second shape.
 * LocalizedString holds a default value and a translation list under the keys 'value' and
 * 'translations'. LocalizedString2 holds a default language instead of a value and also declares
 * System.Text.Json names. Property combines a key, a ValueTypeKind type, a string value and a
 * LocalizedString2 label.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Text;

namespace SOLNONEX.Innovator.Plugins.BpandaConnector.Model
{
    [DataContract]
    public class LocalizedString
    {
        [DataMember(Name = "translations")]
        public List<StringTranslation> ListTranslation { get; set; }

        [DataMember(Name = "value")]
        public string Value { get; set; } = string.Empty;

        public LocalizedString()
        {
            // The list is created up front, so callers such as LocalizedFormattedText.GetPlain can
            // add translations without a null check.
            ListTranslation = new List<StringTranslation>();
        }

        /// <summary>
        /// Writes the value first, then one 'language:value' line per translation.
        /// </summary>
        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.AppendLine(Value);
            foreach (var tranlation in ListTranslation)
            {
                sb.AppendLine(tranlation.ToString());
            }
            return sb.ToString();
        }
    }

    [DataContract]
    public class LocalizedString2
    {
        [DataMember(Name = "defaultLanguage")]
        [System.Text.Json.Serialization.JsonPropertyName("defaultLanguage")]
        public string DefaultLanguage { get; set; } = string.Empty;

        [DataMember(Name = "translations")]
        [System.Text.Json.Serialization.JsonPropertyName("translations")]
        public List<StringTranslation2> ListTranslation { get; set; } = new List<StringTranslation2>();

        public LocalizedString2() { }

        /// <summary>
        /// Writes the default language first, then one 'languageKey:value' line per translation.
        /// </summary>
        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.AppendLine(DefaultLanguage);
            foreach (var tranlation in ListTranslation)
            {
                sb.AppendLine(tranlation.ToString());
            }
            return sb.ToString();
        }
    }

    [DataContract]
    public class Property
    {
        /// <summary>
        /// In DataContract output, Order puts the label first, then the key, the type and the
        /// value.
        /// </summary>
        [DataMember(Name = "key", Order = 2)]
        [System.Text.Json.Serialization.JsonPropertyName("key")]
        public string Key { get; set; }

        /// <summary>
        /// Declared as ValueTypeKind, so its JSON form comes from the converter attached to that
        /// enum.
        /// </summary>
        [DataMember(Name = "type", Order = 3)]
        [System.Text.Json.Serialization.JsonPropertyName("type")]
        public ValueTypeKind Type { get; set; }

        [DataMember(Name = "value", Order = 4)]
        [System.Text.Json.Serialization.JsonPropertyName("value")]
        public string Value { get; set; }

        [DataMember(Name = "label", Order = 1)]
        [System.Text.Json.Serialization.JsonPropertyName("label")]
        public LocalizedString2 Title { get; set; } = new LocalizedString2();
    }
}

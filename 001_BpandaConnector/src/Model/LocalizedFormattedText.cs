/*
 * Localized text tagged with its markup format, plus a conversion to plain text. A new instance
 * starts with empty text and is marked BBCode. GetPlain builds a separate PlainText copy by
 * running the default value and each translation through the BBCode-to-plain-text converter.
 */
using System.Runtime.Serialization;
using System.Text;

namespace SOLNONEX.Innovator.Plugins.BpandaConnector.Model
{
    [DataContract]
    public class LocalizedFormattedText
    {
        [DataMember(Name = "text")]
        public LocalizedString Text { get; set; }

        [DataMember(Name = "format")]
        public string Format { get; set; }

        public LocalizedFormattedText()
        {
            Text = new LocalizedString();
            // The default format is BBCode, so GetPlain is meant for instances whose text holds
            // BBCode markup.
            Format = "BBCode";
        }

        /// <summary>
        /// Writes the format name on the first line, then the text's value and its translations,
        /// each on its own line.
        /// </summary>
        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.AppendLine(Format);
            sb.AppendLine(Text.ToString());
            return sb.ToString();
        }

        /// <summary>
        /// The source instance is left unchanged. Languages and translation order are kept, and
        /// only the values are converted.
        /// </summary>
        public LocalizedFormattedText GetPlain()
        {
            var converted = new LocalizedFormattedText
            {
                Format = "PlainText",
                Text = new LocalizedString
                {
                    Value = Util.BBCode.BBCodeToPlainText(Text.Value)
                }
            };
            foreach (var translation in Text.ListTranslation)
            {
                var t = new StringTranslation
                {
                    Language = translation.Language,
                    Value = Util.BBCode.BBCodeToPlainText(translation.Value)
                };
                converted.Text.ListTranslation.Add(t);
            }
            return converted;
        }
    }
}

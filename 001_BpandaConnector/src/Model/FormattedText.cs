/*
 * Data contract that pairs a text with the name of its format, serialized under the keys 'format'
 * and 'text'.
 */
using System.Runtime.Serialization;

namespace SOLNONEX.Innovator.Plugins.BpandaConnector.Model
{
    [DataContract]
    public class FormattedText
    {
        [DataMember(Name = "format")]
        public string Format { get; set; }

        [DataMember(Name = "text")]
        public string Text { get; set; }
    }
}

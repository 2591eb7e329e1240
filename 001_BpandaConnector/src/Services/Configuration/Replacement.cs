/*
 * Replaces each occurrence of Tag in a text with Value; an empty tag returns the text unchanged.
 */
using System.Runtime.Serialization;

namespace SOLNONEX.Innovator.Plugins.BpandaConnector.Services.Configuration
{
    [DataContract]
    public class Replacement
    {
        /// Tag.<br />
        [DataMember (Name = "tag")]
        public string Tag { get; set; } = string.Empty;

        [DataMember(Name = "value")]
        public string Value { get; set; } = string.Empty;

        public string Apply(string text)
        {
            string input = text;
            if (string.IsNullOrEmpty(Tag))
            {
                return input;
            }

            // Repeats because removing a tag can form it anew: tag "{t}" with an empty value turns
            // "{{t}t}" into "{t}", then into "".
            do
            {
                input = input.Replace(Tag, Value);
            } while (input.Contains(Tag));

            return input;
        }
    }
}

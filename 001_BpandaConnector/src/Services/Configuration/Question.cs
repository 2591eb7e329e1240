/*
 * Holds a named question with its answers and the answer chosen for it. Init links each answer
 * back to this question and picks the first answer when none is chosen. Apply rewrites text with
 * the chosen answer, and IsRelevant tells whether a question matters for a set of tags.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace SOLNONEX.Innovator.Plugins.BpandaConnector.Services.Configuration
{
    [DataContract]
    public class Question
    {
        [DataMember (Name = "name")]
        public string Name { get; set; } = string.Empty;

        [DataMember(Name = "answers")]
        public List<Answer> ListAnswer { get; set; } = new List<Answer>();

        public Answer SelectedAnswer { get; set; }

        /// <summary>
        /// Must run before Apply for a default to exist; with an empty answer list SelectedAnswer
        /// stays null.
        /// </summary>
        public void Init()
        {
            foreach (Answer answer in ListAnswer)
            {
                answer.Owner = this;
            }

            if (SelectedAnswer == null)
            {
                SelectedAnswer = ListAnswer.FirstOrDefault();
            }
        }

        /// <summary>
        /// Applies the answer again and again until a pass changes nothing; with no selected answer
        /// the first pass already matches, and the text comes back unchanged.
        /// </summary>
        public string Apply(string text)
        {
            string result = text;
            string previous = string.Empty;
            while (!string.Equals(result, previous))
            {
                previous = result;
                if (SelectedAnswer != null)
                {
                    result = SelectedAnswer.Apply(result);
                }
            }

            return result;
        }

        public bool IsRelevant(List<string> listTag)
        {
            // A question with fewer than two answers is never relevant, whatever the tags.
            return ListAnswer.Count >= 2
                   && ListAnswer.Any(answer => answer.IsRelevant(listTag));
        }

        /// <summary>
        /// True when the tag is a substring of any replacement value in any answer; empty values
        /// are skipped.
        /// </summary>
        public bool IsRelevant(string tag)
        {
            foreach (Replacement replacement in ListAnswer.SelectMany(answer => answer.ListReplacement))
            {
                if (!string.IsNullOrEmpty(replacement.Value) && replacement.Value.Contains(tag))
                {
                    return true;
                }
            }

            return false;
        }
    }
}

/*
 * Holds a text with tags and the questions whose chosen answers replace those tags. Init must run
 * first so that each question has its default answer. Apply then rewrites the text through every
 * question until it stops changing. GetTags collects all tags the answers can replace.
 * GetRelevantQuestions picks the questions that matter for a given tag list.
 */
using System.Collections.Generic;
using System.Linq;
using SOLNONEX.Innovator.API.icw2bp;
using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.Plugins.BpandaConnector.Model;
using System.Runtime.Serialization;

namespace SOLNONEX.Innovator.Plugins.BpandaConnector.Services.Configuration
{
    [DataContract]
    public class Survey
    {
        /// Text.<br />
        /// Text, der angezeigt werden soll. Tags in Form von {t} innerhalb vom Text, werden durch den gewählten Wert einer Frage ersetzt.
        [DataMember (Name = "text")]
        public string Text { get; set; } = string.Empty;

        [DataMember(Name = "questions")]
        public List<Question> ListQuestion { get; set; } = new List<Question>();

        public void Init()
        {
            foreach (Question question in ListQuestion)
            {
                question.Init();
            }
        }

        /// <summary>
        /// Repeats full passes so that a tag placed by a later question's answer is still replaced
        /// by an earlier question on the next pass.
        /// </summary>
        public string Apply()
        {
            string previous = string.Empty;
            string result = Text;
            while (!string.Equals(result, previous))
            {
                previous = result;
                // Each question works on the output of the one before, in list order.
                result = ListQuestion.Aggregate(result, (current, question) => question.Apply(current));
            }

            return result;
        }

        /// <summary>
        /// Returns each replacement tag once, in first-seen order; an empty tag counts too.
        /// </summary>
        public List<string> GetTags()
        {
            List<string> tags = new List<string>();
            foreach (Replacement replacement in ListQuestion.SelectMany(question => question.ListAnswer)
                                                                        .SelectMany(answer => answer.ListReplacement))
            {
                if (!tags.Contains(replacement.Tag))
                {
                    tags.Add(replacement.Tag);
                }
            }

            return tags;
        }

        /// <summary>
        /// A tag is required when it occurs in Text or inside any replacement value, and only
        /// questions relevant to the required tags are returned.
        /// </summary>
        public List<Question> GetRelevantQuestions(List<string> listTag)
        {
            List<Question> listRelevant = new List<Question>();
            List<string> listRequired = new List<string>();
            foreach (string tag in listTag)
            {
                if (Text.Contains(tag))
                {
                    listRequired.Add(tag);
                    // Once a tag is found in Text, the questions are not searched for it.
                    continue;
                }

                foreach (Question question in ListQuestion)
                {
                    if (question.IsRelevant(tag))
                    {
                        listRequired.Add(tag);
                        break;
                    }
                }
            }

            foreach (Question question in ListQuestion)
            {
                if (question.IsRelevant(listRequired))
                {
                    listRelevant.Add(question);
                }
            }

            return listRelevant;
        }
    }
}

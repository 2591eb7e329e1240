/*
 * Holds a named list of text replacements and applies the whole list repeatedly until the text
 * stops changing. IsRelevant reports whether any replacement's tag appears in the given tag list.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace SOLNONEX.Innovator.Plugins.BpandaConnector.Services.Configuration;

[DataContract]
public class Answer
{
    [DataMember(Name = "name")] public string? Name { get; set; } = string.Empty;

    [DataMember(Name = "replacements")] public List<Replacement> ListReplacement { get; set; } = new();

    public Question? Owner { get; set; }

    public string Apply(string text)
    {
        string mutable = text;
        // Because previous starts empty, empty input skips the loop and comes back unchanged.
        string previous = string.Empty;
        while (!Equals(mutable, previous))
        {
            previous = mutable;
            mutable = ListReplacement.Aggregate(mutable, (current, replacement) => replacement.Apply(current));
        }

        return mutable;
    }

    public bool IsRelevant(List<string?> listTag)
    {
        return ListReplacement.Any(replacement => listTag.Contains(replacement.Tag));
    }
}

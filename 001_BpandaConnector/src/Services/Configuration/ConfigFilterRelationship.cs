/*
 * Collects, for every configured relationship and every input element, the elements that
 * relationship's GetView returns, and hands them back without duplicates.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.Plugins.BpandaConnector.Model;

namespace SOLNONEX.Innovator.Plugins.BpandaConnector.Services.Configuration;

[DataContract]
public class ConfigFilterRelationship
{
    [DataMember(Name = "relationships", IsRequired = false, EmitDefaultValue = false)]
    public List<ConfigRelationship>? ListRelationship { get; set; }

    internal List<ELElement> GetView(IReadOnlyCollection<ELElement> listElement, IFactory factory)
    {
        List<ELElement> listView = new();
        // ListRelationship has to be set before this is called, because it is dereferenced
        // directly.
        foreach (var configRel in ListRelationship!)
        foreach (var el in listElement)
            listView.AddRange(configRel.GetView(el, factory));

        // Removes elements reached twice, keeping first-seen order.
        listView = listView.Distinct().ToList();
        return listView;
    }
}

/*
 * Filters elements against a list of type settings. Filter keeps the matching elements of a list
 * and Applies tests one element; both pass everything when no types are configured.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.Plugins.BpandaConnector.Model;

namespace SOLNONEX.Innovator.Plugins.BpandaConnector.Services.Configuration;

[DataContract]
public class ConfigFilterElement
{
    [DataMember(Name = "types", IsRequired = false, EmitDefaultValue = false)]
    public List<ConfigType>? ListType { get; set; }

    internal List<ELElement> Filter(IFactory factory, List<ELElement> listElUuidAble)
    {
        List<ELElement> listEl = new();
        foreach (var element in listElUuidAble)
            if (ListType == null || ListType.Count == 0 ||
                ListType.Exists(x => !x.Filter(element, factory)))
                listEl.Add(element);

        return listEl;
    }

    internal bool Applies(IFactory factory, ELElement element)
    {
        if (ListType == null)
            return true;
        if (ListType.Count == 0 || ListType.Exists(x => !x.Filter(element, factory)))
            return true;
        return false;
    }
}

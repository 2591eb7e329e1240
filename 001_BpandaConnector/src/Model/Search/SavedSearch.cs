/*
 * Represents one saved search, identified by a prefix plus its display name, and runs it against
 * the model. The constructor strips the five-letter prefix to get the name and copies the UUID
 * setting and the ArchiMate concept filter from configuration. Execute looks the search up by
 * display name and filters the hits by the requested type. It then loads name, UUID and start id,
 * and returns the hits as SelectedElement JSON, registering each one in the factory.
 */
using SOLNONEX.Innovator.API.icw2bp;
using SOLNONEX.Innovator.API.icw2br;
using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.API.icw2exut;
using SOLNONEX.Innovator.API.icw2meta;
using SOLNONEX.Innovator.API.icw2model;
using SOLNONEX.Innovator.API.srv;
using SOLNONEX.Innovator.API.icw2gc;
using SOLNONEX.Innovator.API.icw2gcdia;
using SOLNONEX.Innovator.Dialog.Configuration;
using SOLNONEX.Innovator.Dialog.Public.Find;
using SOLNONEX.Innovator.Dialog.SelectSearches;
using SOLNONEX.Innovator.Plugins.BpandaConnector.Services.Configuration;
using SOLNONEX.Innovator.Plugins.BpandaConnector.Util;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace SOLNONEX.Innovator.Plugins.BpandaConnector.Model.Search
{
    [DataContract]
    internal class SavedSearch
    {
        [DataMember(Name = "name")]
        public string Name { get; set; }

        [DataMember(Name = "id")]
        public string Id { get; set; }
        /// <summary>
        /// Copied at construction, so Execute needs no config service. A null config gives false.
        /// </summary>
        private bool UseUuid { get; set; }
        /// <summary>
        /// Optional filter that is applied only to ARCHITECTURE_ELEMENT results.
        /// </summary>
        private ConfigFilterElement Concept { get; set; }
        public SavedSearch(string id, IConfigService configService)
        {
            Id = id;
            string text = Id;
            // Relies on the five-letter 'model'/'local' prefix: 'localMy search' gives Name 'My
            // search'. A null id throws, and an id shorter than five characters throws
            // ArgumentOutOfRangeException.
            Name = text.Substring(5, text.Length - 5);
            UseUuid = configService?.UseUuid ?? false;
            Concept = configService?.ArchiMate?.Concept;
        }

        /// <summary>
        /// Runs the saved search and returns the found elements of the given type as <see cref="SelectedElement"/> JSON
        /// </summary>
        public string Execute(ElementFactory factory, string type)
        {
            // Any id that does not start with 'model' is looked up among the user searches.
            var listSearch = Id.StartsWith("model") ? FindService.Instance.GetModelSearchIdList() : FindService.Instance.GetUserSearchList();
            // Matches on display name, the same value GetAll used to build the id. If names
            // repeat, the first match wins.
            var search = listSearch.FirstOrDefault(x => string.Equals(((ConfigurationItem)new DlgSelectSearchData(x)).DisplayName, Name));
            if (search == null)
            {
                return "[]";
            }

            // Keeps only hits that are ELUUIDAble and match the requested type. An unknown type
            // therefore yields an empty array.
            var listElement = FindService.Instance.Execute((SrvContext)factory.Model, search)
                .Where(x => x is ELUUIDAble && IsOfType(x, type))
                .ToList();
            if (string.Equals(type, "ARCHITECTURE_ELEMENT") && Concept != null)
            {
                listElement = Concept.Filter(factory, listElement);
            }

            // Name, UUID and start id are loaded for the whole filtered list in one call, before
            // each element is read below.
            factory.LoadProperty(listElement, new[] { K_CW2.NAME, K_CW2.UUID, K_CW2.CWOBJECT_START_ID });
            var listSelectedElement = new List<SelectedElement>();
            foreach (var element in listElement)
            {
                var selectedElement = new SelectedElement(
                    factory.GetPropertyString(element, K_CW2.NAME),
                    factory.GetPropertyString(element, K_CW2.UUID),
                    type,
                    factory.GetPropertyString(element, K_CW2.CWOBJECT_START_ID),
                    UseUuid);
                listSelectedElement.Add(selectedElement);
                // The element is registered under the converted SelectedElement id, which may
                // differ from its UUID.
                factory.AddElement(selectedElement.Id, (ELUUIDAble)element);
            }

            return JsonHelper.Serialize(listSelectedElement);
        }

        private static bool IsOfType(ELElement element, string type)
        {
            switch (type)
            {
                case "PROCESS":
                    return element is BPProcess;
                case "PROCESSMAP":
                    return element is GCDia;
                case "ORG_UNIT":
                    // GCConcept counts as both ORG_UNIT and ARCHITECTURE_ELEMENT, and BPProcess
                    // counts as both PROCESS and ARCHITECTURE_ELEMENT.
                    return element is GCConcept || element is BROrgUnit || element is BRRole;
                case "ARCHITECTURE_ELEMENT":
                    return element is GCConcept || element is BPProcess;
                default:
                    return false;
            }
        }


    }
}

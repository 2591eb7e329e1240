using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.API.icw2exut;
using SOLNONEX.Innovator.API.icw2meta;
using SOLNONEX.Innovator.API.icw2model;
using SOLNONEX.Innovator.API.srv;
using SOLNONEX.Innovator.Plugins.BpandaConnector.Services.Configuration;
using SOLNONEX.Innovator.Plugins.BpandaConnector.Util;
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
        private bool UseUuid { get; set; }
        private ConfigFilterElement Concept { get; set; }
        public SavedSearch(string id, IConfigService configService)
        {
            Id = id;
            string text = Id;
            Name = text.Substring(5, text.Length - 5);
            UseUuid = configService?.UseUuid ?? false;
            Concept = configService?.ArchiMate?.Concept;
        }


    }
}

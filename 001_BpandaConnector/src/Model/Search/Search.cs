/*
 * Request read from JSON by the saved searcher: the prefixed saved-search id and the element type
 * to return.
 */
using System;
using System.Runtime.Serialization;

namespace SOLNONEX.Innovator.Plugins.BpandaConnector.Model.Search
{
    [DataContract]
    internal class Search
    {
        [DataMember(Name = "id")]
        public string Id { get; set; }

        [DataMember(Name = "type")]
        public string Type { get; set; }
    }
}

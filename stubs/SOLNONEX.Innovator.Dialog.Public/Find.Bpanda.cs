// Stand-in for the host's saved searches (find service) and the search selection dialog's data: a saved search is a
// named search term; running it searches the model's elements.
using System.Collections.Generic;
using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.API.srv;

namespace SOLNONEX.Innovator.Dialog.Public.Find
{
    public partial class FindSearch
    {
        public string Name { get; set; }

        public ARG_XFindTerm Term { get; set; }
    }

    public partial class FindService
    {
        public static FindService Instance { get; } = new FindService();

        /// <summary>The searches saved in the model.</summary>
        public List<FindSearch> ModelSearches { get; } = new List<FindSearch>();

        /// <summary>The user's own searches.</summary>
        public List<FindSearch> UserSearches { get; } = new List<FindSearch>();

        public List<FindSearch> GetModelSearchIdList() => ModelSearches;

        public List<FindSearch> GetUserSearchList() => UserSearches;

        /// <summary>The elements of the model that the search finds.</summary>
        public List<ELElement> Execute(SrvContext context, FindSearch search) => ELElementHelper.GetXFind(context, null, false, false, false, search.Term);
    }
}

namespace SOLNONEX.Innovator.Dialog.Configuration
{
    public partial class ConfigurationItem
    {
        public string DisplayName { get; set; }
    }
}

namespace SOLNONEX.Innovator.Dialog.SelectSearches
{
    public partial class DlgSelectSearchData : Configuration.ConfigurationItem
    {
        public DlgSelectSearchData(Public.Find.FindSearch search)
        {
            DisplayName = search.Name;
        }
    }
}

// Stand-in for the host's element queries that the Bpanda connector uses: bulk calls with their argument forms, elements by UUID, views and values of element lists; all answer from the elements' stores.
using System;
using System.Collections.Generic;
using System.Linq;
using SOLNONEX.Innovator.API.srv;

namespace SOLNONEX.Innovator.API.icw2elem
{
    public enum OPTION1
    {
        UTF8_USED = 1,
        BEHAVIORONQUERY_USED_MASK = 2,
    }

    public partial class ARG_InfoBulkIn
    {
        public ARG_InfoBulkIn()
        {
        }

        public ARG_InfoBulkIn(List<ELElement> seqElem, ARG_InfoIn valInfoIn)
        {
            SeqElem = seqElem;
            ValInfoIn = valInfoIn;
        }
    }

    public partial class ARG_View
    {
        public ARG_View()
        {
            TElement = typeof(ELElement);
        }

        public ARG_View(Type VoclTyp, K_VW2 VWhat, int Kind)
        {
            TElement = VoclTyp ?? typeof(ELElement);
            this.VWhat = VWhat;
            this.Kind = Kind;
        }

        public int Kind { get; set; }

        public Type VoclTrg { get => TElement; set => TElement = value ?? typeof(ELElement); }
    }

    public partial class ARG_ViewBulkIn
    {
        public ARG_ViewBulkIn()
        {
        }

        public ARG_ViewBulkIn(List<ELElement> seqElem, ARG_View valView)
        {
            SeqElem = seqElem;
            ValView = valView;
        }
    }

    public partial class ARG_UUIDElement
    {
        public string StrUUID { get; set; }
        public ELUUIDAble OhElem { get; set; }
    }

    public partial class ELUUIDAbleHelper
    {
        /// <summary>The elements of the given UUIDs, in that order; unknown UUIDs are left out.</summary>
        public static List<ARG_UUIDElement> GetElementOfUUIDList(SrvContext context, List<string> listUuid) =>
            listUuid.SelectMany(uuid => context.Elements.OfType<ELUUIDAble>().Where(x => x.UUID == uuid).Take(1)
                .Select(x => new ARG_UUIDElement { StrUUID = uuid, OhElem = x })).ToList();
    }

    public partial class ServerUtilities
    {
        /// <summary>For each element, its related elements of each view asked for.</summary>
        public static Dictionary<ELElement, Dictionary<K_VW2, List<ELElement>>> GetElementViews(SrvContext context, List<ELElement> listElement, List<ARG_View> listView) =>
            listElement.Distinct().ToDictionary(x => x, x => listView.GroupBy(v => v.VWhat).ToDictionary(g => g.Key,
                g => x.GetView(g.Key, g.First().ElComplement).Where(g.First().TElement.IsInstanceOfType).ToList()));

        /// <summary>For each element, its value of the given key (keyed by the key's number; none if it has no value).</summary>
        public static Dictionary<ELElement, Dictionary<long, object>> GetElementInfos(SrvContext context, IEnumerable<ELElement> listElement, K_CW2 cw2) =>
            listElement.Distinct().ToDictionary(x => x, x => x.GetValue(cw2) is { } value
                ? new Dictionary<long, object> { [(long)cw2] = value }
                : new Dictionary<long, object>());
    }
}

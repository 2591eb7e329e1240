// Stand-in for the host's element queries that the Bpanda connector uses: bulk calls with their argument forms, element search
// (XFind), elements by UUID, views and values of element lists, and the .NET type of a K_VOCL; all answer from the elements' stores.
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

    public partial class ARG_XFindTerm
    {
        public bool Not { get; set; }

        public virtual bool Matches(ELElement element) => true;
    }

    public partial class ARG_XFindPropertyTerm : ARG_XFindTerm
    {
        public ARG_XFindPropertyTerm(bool not, K_VATTR attribute, K_OPERATOR op, bool ignoreCase, string value)
        {
            Not = not;
            Attribute = attribute;
            Operator = op;
            IgnoreCase = ignoreCase;
            Value = value;
        }

        public K_VATTR Attribute { get; }
        public K_OPERATOR Operator { get; }
        public bool IgnoreCase { get; }
        public string Value { get; }

        public override bool Matches(ELElement element)
        {
            var text = Enum.TryParse(Attribute.ToString(), out K_CW2 cw2) ? element.GetValue(cw2)?.ToString() : null;
            var comparison = IgnoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;
            var found = text != null && (Operator == K_OPERATOR.CP_CONTAINS ? text.IndexOf(Value, comparison) >= 0 : string.Equals(text, Value, comparison));
            return found != Not;
        }
    }

    public partial class ARG_XFindVOCLTerm : ARG_XFindTerm
    {
        public ARG_XFindVOCLTerm(bool not, Type type, bool withSubTypes)
        {
            Not = not;
            Type = type;
        }

        public Type Type { get; }

        public override bool Matches(ELElement element) => Type.IsInstanceOfType(element) != Not;
    }

    public partial class ARG_XFindAndTerm : ARG_XFindTerm
    {
        public ARG_XFindAndTerm(bool not, List<ARG_XFindTerm> terms)
        {
            Not = not;
            Terms = terms;
        }

        public List<ARG_XFindTerm> Terms { get; }

        public override bool Matches(ELElement element) => Terms.All(x => x.Matches(element)) != Not;
    }

    public partial class ELElementHelper
    {
        /// <summary>The elements of the model (or below the given one) that the search term finds.</summary>
        public static List<ELElement> GetXFind(SrvContext context, ELElement root, bool a, bool b, bool c, ARG_XFindTerm term) =>
            context.Elements.Where(x => root == null || IsBelow(x, root)).Where(term.Matches).ToList();

        private static bool IsBelow(ELElement element, ELElement root)
        {
            for (var owner = element.Owner; owner != null; owner = owner.Owner)
            {
                if (Equals(owner, root))
                {
                    return true;
                }
            }
            return false;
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

    public partial class M2TypeHelper
    {
        /// <summary>The element interface of the host that the K_VOCL names.</summary>
        public static Type GetTypeOf(K_VOCL vocl) =>
            typeof(ELElement).Assembly.GetTypes().FirstOrDefault(x => x.IsInterface && x.Name == vocl.ToString() && typeof(ELElement).IsAssignableFrom(x));
    }
}

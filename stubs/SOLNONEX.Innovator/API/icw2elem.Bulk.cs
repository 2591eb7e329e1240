// Stand-in for the host's bulk read calls (ELElementHelper.GetInfoBulkSequence / GetViewBulkSequence) and their ARG_* types:
// they answer from the elements' stores, one result per input block and one result map per element asked for.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using SOLNONEX.Innovator.API.icw2elem.ArgNameChecker;
using SOLNONEX.Innovator.API.srv;
using SOLNONEX.Innovator.API.util;

namespace SOLNONEX.Innovator.API.icw2elem
{
    public partial class ARG_InfoIn
    {
        public ARG_InfoIn(ELElement ohRef, K_CW2 cWhat, object infPath = null, int opCharacters = 0, int sequence = 0, int itemGuid = 0, int useTranslation = 0)
        {
            OhRef = ohRef;
            CWhat = cWhat;
            UseTranslation = useTranslation;
        }

        public ELElement OhRef { get; set; }
        public K_CW2 CWhat { get; set; }
        public int UseTranslation { get; set; }
    }

    public partial class ARG_InfoBulkIn
    {
        public ARG_InfoIn ValInfoIn { get; set; }
        public List<ELElement> SeqElem { get; set; } = new List<ELElement>();
    }

    public partial class ARG_InfoResult
    {
        public List<string> SeqString { get; } = new List<string>();
        public List<int> SeqLong { get; } = new List<int>();
        public List<bool> SeqBoolean { get; } = new List<bool>();
        public List<Point> SeqPoint { get; } = new List<Point>();
    }

    public partial class ARG_InfoBulkResultMap
    {
        public ELElement OhElem { get; set; }
        public ARG_InfoResult ValResult { get; set; } = new ARG_InfoResult();
    }

    public partial class ARG_InfoBulkResult
    {
        public ARG_InfoIn ValInfoIn { get; set; }
        public Collection<ARG_InfoBulkResultMap> SeqResultMap { get; } = new Collection<ARG_InfoBulkResultMap>();
    }

    public partial class ARG_View
    {
        public ARG_View(ELElement elComplement, Type tElement, K_VW2 vWhat, object diagramID = null, int option = 0, int seqAddiVWhat = 0,
            int bufferMode = 0, bool bContentByTime = false, bool bEditDiaInResultView = false, long dEffectiveTime = 0,
            ELElement elParent = null, bool bUseFullContext = false)
        {
            ElComplement = elComplement;
            TElement = tElement ?? typeof(ELElement);
            VWhat = vWhat;
        }

        public ELElement ElComplement { get; set; }
        public Type TElement { get; set; }
        public K_VW2 VWhat { get; set; }
    }

    public partial class ARG_ViewBulkIn
    {
        public ARG_View ValView { get; set; }
        public List<ELElement> SeqElem { get; set; } = new List<ELElement>();
    }

    public partial class ARG_ViewBulkResultMap
    {
        public ELElement OhElem { get; set; }
        public List<ELElement> SeqResult { get; set; } = new List<ELElement>();
    }

    public partial class ARG_ViewBulkResult
    {
        public ARG_View ValView { get; set; }
        public ARG_ViewNameChecker<ELElement, ELElement> SeqResultMap { get; } = new ARG_ViewNameChecker<ELElement, ELElement>();
    }

    public partial class ELElementHelper
    {
        public static List<ARG_InfoBulkResult> GetInfoBulkSequence(SrvContext context, List<ARG_InfoBulkIn> args)
        {
            var results = new List<ARG_InfoBulkResult>();
            foreach (var arg in args)
            {
                var result = new ARG_InfoBulkResult { ValInfoIn = arg.ValInfoIn };
                foreach (var element in arg.SeqElem)
                {
                    var map = new ARG_InfoBulkResultMap { OhElem = element };
                    switch (arg.ValInfoIn.OhRef == null ? element.GetValue(arg.ValInfoIn.CWhat) : element.GetValue(arg.ValInfoIn.CWhat, arg.ValInfoIn.OhRef))
                    {
                        case string s: map.ValResult.SeqString.Add(s); break;
                        case bool b: map.ValResult.SeqBoolean.Add(b); break;
                        case Point p: map.ValResult.SeqPoint.Add(p); break;
                        case IEnumerable<Point> points: map.ValResult.SeqPoint.AddRange(points); break;
                        // an unset attribute: the host answers its empty value (0 for the numeric VALN_ values, else an empty text)
                        case null when arg.ValInfoIn.CWhat.ToString().StartsWith("VALN_"): map.ValResult.SeqLong.Add(0); break;
                        case null: map.ValResult.SeqString.Add(string.Empty); break;
                        case var v: map.ValResult.SeqLong.Add(Convert.ToInt32(v)); break;
                    }
                    result.SeqResultMap.Add(map);
                }
                results.Add(result);
            }
            return results;
        }

        public static List<ARG_ViewBulkResult> GetViewBulkSequence(SrvContext context, List<ARG_ViewBulkIn> args)
        {
            var results = new List<ARG_ViewBulkResult>();
            foreach (var arg in args)
            {
                var result = new ARG_ViewBulkResult { ValView = arg.ValView };
                foreach (var element in arg.SeqElem)
                {
                    var found = element.GetView(arg.ValView.VWhat, arg.ValView.ElComplement).Where(arg.ValView.TElement.IsInstanceOfType);
                    result.SeqResultMap.Add(new ARG_ViewBulkResultMap { OhElem = element, SeqResult = found.ToList() });
                }
                results.Add(result);
            }
            return results;
        }
    }
}

namespace SOLNONEX.Innovator.API.icw2elem.ArgNameChecker
{
    public partial class ARG_ViewNameChecker<T1, T2> : Collection<ARG_ViewBulkResultMap>
    {
    }
}

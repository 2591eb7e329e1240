/*
 * Writes a sequence-flow model element as a BPMN sequenceFlow element. The constructor works out
 * the condition text once, and ToXml then writes the attributes, description, extension and a
 * conditionExpression child, in that order. FindParent moves the flow under the closest element
 * that both its source and its target sit inside.
 */
using SOLNONEX.Innovator.Plugins.BPMNExport.Extensions;

namespace SOLNONEX.Innovator.Plugins.BPMNExport.Model;

internal class BPMNSequenceFlow : BPMNFlowElement
{
    #region Member variables

    /// <summary>
    /// The condition text is read from the flow's own condition value unless the flow is flagged as
    /// having an obsolete condition expression. Otherwise it comes from the literal of the
    /// condition-expression object. It stays null when MOh is not a BPSequenceFlow.
    /// </summary>
    private readonly string _condition;

    #endregion Member variables

    #region Constructor

    public BPMNSequenceFlow(ELElement ohElem)
        : base(ohElem)
    {
        // A non-sequence-flow element keeps _condition null, so AddElement writes no
        // conditionExpression for it.
        if (MOh is not BPSequenceFlow sequenceFlow)
        {
            return;
        }

        // When the obsolete flag is set, the direct condition value is skipped and the expression
        // object below is the only source.
        if (!Cache.Instance.Is(sequenceFlow, K_CW2.BPFlow_HasObsoleteConditionExpression))
        {
            _condition = Cache.Instance.Get(sequenceFlow, K_CW2.BPSequenceFlow_Condition);
        }

        // A non-empty direct condition wins, and the expression object is only read as a fallback.
        if (!string.IsNullOrEmpty(_condition))
        {
            return;
        }

        var conditionExpression = Cache.Instance.Get(sequenceFlow, K_VW2.BPSequenceFlow_Condition);
        if (conditionExpression == null)
        {
            return;
        }

        // The literal may still be null or empty, in which case AddElement writes no
        // conditionExpression child.
        var conditionLiteral = Cache.Instance.Get(conditionExpression, K_CW2.MELODExpressionLiteral_Expression);

        _condition = conditionLiteral;
    }

    #endregion Constructor

    #region ElementTag

    internal override string ElementTag => "sequenceFlow";

    #endregion ElementTag

    #region SortLevel

    protected override int SortLevel => 5;

    #endregion SortLevel

    #region ToXml

    internal override void ToXml(XmlDocument document, XmlElement root, ExtensionHandler handler)
    {
        var elemSelf = document.CreateElement(Prefix, ElementTag, URI);
        root.AppendChild(elemSelf);

        AddAttributes(document, elemSelf);
        AddDescription(elemSelf);
        AddExtension(document, elemSelf, handler);
        AddElement(document, elemSelf);
    }

    #endregion ToXml

    #region AddAttributes

    internal override void AddAttributes(XmlDocument document, XmlElement elemSelf)
    {
        if (MOh is BPSequenceFlow sequenceFlow)
        {
            if (Cache.Instance.Is(sequenceFlow, K_CW2.BPSequenceFlow_IsImmediate))
            {
                // bool.ToString gives "True", so it is lowercased to "true".
                elemSelf.SetAttribute("isImmediate", true.ToString().ToLower());
            }

            var source = Cache.Instance.Get(sequenceFlow, K_VW2.BPSequenceFlow_Source);
            // sourceRef and targetRef hold the cache's unique ids of the source and target objects
            // rather than their names.
            elemSelf.SetAttribute("sourceRef", Cache.Instance.GetUniqueId(source));
   
            var target = Cache.Instance.Get(sequenceFlow, K_VW2.BPSequenceFlow_Target);
            elemSelf.SetAttribute("targetRef", Cache.Instance.GetUniqueId(target));
            GetNameIfNotSet(elemSelf, _condition);
        }

        base.AddAttributes(document, elemSelf);
    }

    #endregion AddAttributes


    #region AddElement

    internal override void AddElement(XmlDocument document, XmlElement elemSelf)
    {
        // The base elements are written first, so conditionExpression follows any inherited
        // children.
        base.AddElement(document, elemSelf);

        if (!string.IsNullOrEmpty(_condition))
        {
            var conditionExpression = document.CreateElement(Prefix, "conditionExpression", URI);
            conditionExpression.AppendChild(document.CreateTextNode(_condition));
            elemSelf.AppendChild(conditionExpression);
        }
    }

    #endregion AddElement
    

    #region FindParent

    internal override bool FindParent()
    {
        // If the base lookup fails, the method returns false and the flow is not reattached.
        if (!base.FindParent())
        {
            return false;
        }

        if (MOh is BPSequenceFlow sequenceFlow)
        {
            var starting = BPMNModelElementFactory.FindElement(Cache.Instance.Get(sequenceFlow, K_VW2.BPSequenceFlow_Source));
            var ending = BPMNModelElementFactory.FindElement(Cache.Instance.Get(sequenceFlow, K_VW2.BPSequenceFlow_Target));
          
            // Each chain lists the endpoint first and then its ancestors, nearest first, up to the
            // root.
            var startingParents = new List<BPMNModelElement>();
            while (starting != null)
            {
                startingParents.Add(starting);
                starting = starting.Parent;
            }

            var endingParents = new List<BPMNModelElement>();
            while (ending != null)
            {
                endingParents.Add(ending);
                ending = ending.Parent;
            }

            // Find returns the first entry of the source chain that also appears in the target
            // chain, which is the deepest shared ancestor. For example, source chain [taskA,
            // subProc, process] and target chain [taskB, process] give process. If the chains
            // share nothing, the flow is not appended anywhere, but the method still returns true.
            var commonParent = startingParents.Find(endingParents.Contains);
            commonParent?.AppendChild(this);
        }

        return true;
    }

    #endregion FindParent
}

/*
 * Builds BPMN diagram shape entries for diagram nodes. Each instance takes its sort order from a
 * static counter at construction. Clear resets that counter so numbering can start again from
 * zero. ToDiaXml extends the base element with a dc:Bounds child, flags for orientation, expansion
 * and gateway markers, and a background colour, but only for diagram nodes that sit directly under
 * a BPMNPlane. Positions are turned from container-relative into diagram-absolute by adding up the
 * positions of the enclosing nodes, then adjusted by node kind. Participant nodes also write their
 * orientation onto the shared plane, where later shapes see it.
 */
using SOLNONEX.Innovator.Plugins.BPMNExport.Utilities;
using SOLNONEX.Innovator.Util.Server;

namespace SOLNONEX.Innovator.Plugins.BPMNExport.Model;

using Extensions;
using Point = SOLNONEX.Innovator.API.util.Point;

internal class BPMNShape : BPMNDiaElement
{
    #region Member variables

    private readonly int _sortOrder;
    /// <summary>
    /// This counter is shared by all instances and is only reset by Clear.
    /// </summary>
    private static int _nextSortOrder;

    #endregion Member variables

    #region ElementTag

    internal override string ElementTag => "BPMNShape";

    #endregion ElementTag

    #region Constructor

    public BPMNShape(ELElement ohElem)
        : base(ohElem)
    {
        _sortOrder = _nextSortOrder++;
    }

    #endregion Constructor

    /// <summary>
    /// The sort level is the creation order, so shapes keep the order in which they were built,
    /// unlike model elements with fixed levels.
    /// </summary>
    protected override int SortLevel => _sortOrder;

    public static void Clear()
    {
        _nextSortOrder = 0;
    }

    #region ToDiaXml

    internal override XmlElement ToDiaXml(XmlDocument document, XmlElement root, ExtensionHandler handler)
    {
        var result = base.ToDiaXml(document, root, handler);

        // These early returns hand back the base element with no Bounds or flags added.
        if (MOh is not PRDiaNode diaNode) return result;

        if (Parent is not BPMNPlane) return result;

        var node = Cache.Instance.Get(diaNode, K_VW2.PRVisualElem_ContainingUserDiagram);
        var relativPosaition = Cache.Instance.GetPoint(diaNode, K_CW2.PRVisualNode_Position);
        var relativPositionSize = Cache.Instance.GetPoint(diaNode, K_CW2.PRDiaNode_Size);

        var relativRootPositionX = relativPosaition.X;
        var relativRootPositionY = relativPosaition.Y;
        
        var relativUserDiagram = Cache.Instance.Get(diaNode, K_VW2.PRVisualElem_ContainingElement);
        // The loop walks up the enclosing nodes and adds each one's position. For example, a node
        // at (10,5) inside a pool at (100,200) ends up at (110,205). It stops at the containing
        // diagram or at any container that is not a PRDiaNode. A group node breaks at once and
        // keeps its own position.
        while (!node.Equals(relativUserDiagram) && relativUserDiagram is PRDiaNode)
        {
            // other illogical
            if (diaNode is BPDiaGroupNode)
                break;
            
            var relativContainerPostion = Cache.Instance.GetPoint(relativUserDiagram, K_CW2.PRVisualNode_Position);
            var relativContainerPostionX = relativContainerPostion.X;
            var relativContainerPostionY = relativContainerPostion.Y;
            relativRootPositionX += relativContainerPostionX;
            relativRootPositionY += relativContainerPostionY;

            relativUserDiagram = Cache.Instance.Get(relativUserDiagram, K_VW2.PRVisualElem_ContainingElement) as ELContainerAble;
        }

        // adjustPositionX is added to the height (Size.Y) and adjustPositionY to the width
        // (Size.X). For a task, a 120x80 node at (0,0) becomes x=20, y=20, width 80, height 40,
        // which insets it by 20 on each side.
        double adjustPositionX = 0;
        double adjustPositionY = 0;
        if (diaNode is BPDiaTaskNode)
        {
            adjustPositionX = -40;
            adjustPositionY = -40;
            relativRootPositionX += 20;
            relativRootPositionY += 20;
        }

        if (diaNode is BPDiaSubProcessNode)
        {
            // For a sub-process, the width shrinks by 40 and the height by 20, and x moves right
            // by 20 while y stays the same.
            adjustPositionX = -20;
            adjustPositionY = -40;
            relativRootPositionX += 20;
            relativRootPositionY += 0;
        }

        if (diaNode is BPDiaDataNode)
        {
            // These offsets cancel the drawn size, so data nodes always come out with height 60
            // and width 40. An input data object gets width 60 instead.
            adjustPositionX = 60 - relativPositionSize.Y;
            adjustPositionY = 40 - relativPositionSize.X;
            var dataObjects = Cache.Instance.GetList(diaNode, K_VW2.PRVisualNode_AppliesTo).ToList();
            if (dataObjects.Any() && dataObjects.FirstOrDefault() is BPDataObject firstDataObject)
            {
                if (K_BP_DATA_OBJECT_TYPE.Input.Equals(firstDataObject.DataObjectType))
                {
                    adjustPositionY = 60 - relativPositionSize.X;
                }
            }
        }

        
        var bounds = document.CreateElement(Namespace.DC.Prefix, "Bounds", Namespace.DC.URI);
        // A negative size is clamped to 0. The "0.0#" format in invariant culture turns 5 into
        // "5.0" and 12.345 into "12.35".
        bounds.SetAttribute("height", relativPositionSize.Y + adjustPositionX > 0 ? string.Format(CultureInfo.InvariantCulture, "{0:0.0#}", relativPositionSize.Y + adjustPositionX) : string.Format(CultureInfo.InvariantCulture, "{0:0.0#}", 0));
        bounds.SetAttribute("width", relativPositionSize.X  + adjustPositionY > 0 ? string.Format(CultureInfo.InvariantCulture, "{0:0.0#}", relativPositionSize.X + adjustPositionY) : string.Format(CultureInfo.InvariantCulture, "{0:0.0#}", 0));
        bounds.SetAttribute("x",  string.Format(CultureInfo.InvariantCulture, "{0:0.0#}", relativRootPositionX));
        bounds.SetAttribute("y", string.Format(CultureInfo.InvariantCulture, "{0:0.0#}", relativRootPositionY));

        if (diaNode is BPDiaParticipantNode diaParticipantNode)
        {
            if (Parent is BPMNPlane diaPlane)
            {
                // An owned process node's orientation always sets the plane flag. Otherwise the
                // participant's own orientation only changes the flag when it is not Default, so
                // the plane keeps the value an earlier participant left.
                if (diaParticipantNode.OwnedProcessNode is { } ownedProcessNode)
                {
                    var orientation =
                        (K_ORIENTATION) Cache.Instance.GetInt(ownedProcessNode, K_CW2.PRDiaParagraph_Orientation);
                    diaPlane.IsHorizontal =
                        orientation.Equals(K_ORIENTATION.HORIZONTAL);
                    result.SetAttribute("isHorizontal", diaPlane.IsHorizontal ? "true" : "false");
                }
                else
                {
                    var orientation =
                        (K_ORIENTATION)Cache.Instance.GetInt(diaParticipantNode, K_CW2.PRDiaParagraph_Orientation);
                    if (!K_ORIENTATION.Default.Equals(orientation))
                    {
                        diaPlane.IsHorizontal =
                            orientation.Equals(K_ORIENTATION.HORIZONTAL);
                    }

                    result.SetAttribute("isHorizontal", diaPlane.IsHorizontal ? "true" : "false");
                }
            }
        }

        else if (diaNode is BPDiaLaneNode diaLaneNode)
        {
            // Lanes write isHorizontal from the owning process node, or from their own
            // orientation, but never change the plane flag.
            if (Cache.Instance.Get(diaLaneNode, K_VW2.BPDiaLaneNode_OwnedProcessNode) is BPDiaProcessViewNode ownedProcessNode)
            {
                var orientation =
                    (K_ORIENTATION) Cache.Instance.GetInt(ownedProcessNode, K_CW2.PRDiaParagraph_Orientation);
                result.SetAttribute("isHorizontal", orientation.Equals(K_ORIENTATION.HORIZONTAL) ? "true" : "false");
            }
            else
            {
                var orientation =
                    (K_ORIENTATION)Cache.Instance.GetInt(diaLaneNode, K_CW2.PRDiaParagraph_Orientation);
                result.SetAttribute("isHorizontal", orientation.Equals(K_ORIENTATION.HORIZONTAL) ? "true" : "false");
            }
        }

        else if (diaNode is BPDiaTaskNode)
        {
            
            foreach (var element in Cache.Instance.GetList(diaNode, K_VW2.PRVisualNode_AppliesTo))
            {
                if (element is not BPTaskNode task) continue;
                
                var taskNodeType = (K_BP_TASKNODE_TYPE)Cache.Instance.GetInt(task, K_CW2.BPTaskNode_TaskType);
                // isExpanded is written only for Expanded task types and takes the diagram node's
                // expanded state. If several tasks apply, the last one sets the value.
                if (K_BP_TASKNODE_TYPE.Expanded.Equals(taskNodeType))
                {
                    result.SetAttribute("isExpanded", Cache.Instance.Is(diaNode, K_CW2.PRDiaCollapsableVisualNode_Expanded) ? "true" : "false");
                }
            }
        }

        else if (diaNode is BPDiaSubProcessNode)
        {
            foreach (var element in Cache.Instance.GetList(diaNode, K_VW2.PRVisualNode_AppliesTo))
            {
                if (element is not BPSubProcess) continue;

                result.SetAttribute("isExpanded", "true");
            }
        }
        
        else if (diaNode is BPDiaGatewayNode)
        {
            foreach (var element in Cache.Instance.GetList(diaNode, K_VW2.PRVisualNode_AppliesTo))
            {
                if (element is not BPGateway) continue;

                var gatewayType = (K_BP_GATEWAY_TYPE)Cache.Instance.GetInt(element, K_CW2.BPGateway_GatewayType);
                if (K_BP_GATEWAY_TYPE.Event_GatewayType.Equals(gatewayType))
                {
                    // Only event-based gateways get isMarkerVisible.
                    result.SetAttribute("isMarkerVisible", "true");
                }
            }
        }

        // Bounds is appended only after all the flag attributes have been set on the element.
        result.AppendChild(bounds);

        var backgroundColor = Cache.Instance.Get(diaNode, K_CW2.PRVisualNode_BackgroundColor);
        // A colour longer than 8 characters keeps its first character and characters 3 to 8. For
        // example, "#FFAABBCC" becomes "#AABBCC". The length check also makes sure Substring(3, 6)
        // stays in range.
        if (!string.IsNullOrEmpty(backgroundColor) && backgroundColor.Length > 8)
        {
            backgroundColor = backgroundColor[..1] + backgroundColor.Substring(3, 6);
            result.SetAttribute("background-color", Namespace.COLOR.URI, backgroundColor);
        }
        
        return result;
    }
    #endregion
}

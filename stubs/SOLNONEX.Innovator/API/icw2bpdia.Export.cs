// Stand-in for the host's diagram elements (icw2bpdia, icw2pres): the kinds and typed members that the BPMN export
// reads; nodes keep position and size, edges their points, all in the element's store.
using System.Collections.Generic;
using System.Linq;
using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.API.util;

namespace SOLNONEX.Innovator.API.icw2pres
{
    public partial interface PRPresElement : ELObject, ELContAsgnAble { }

    public partial interface PRPresContent : PRPresElement, ELContainerAble { }

    public partial interface PRPresContext : PRPresElement, ELContainerAble { }

    public partial interface PRDia : PRPresContext { }

    public partial interface PRDiaNode : PRPresContent { }

    public partial interface PRDiaNote : PRDiaNode { }

    public partial interface PRDiaEdge : PRPresContent
    {
        /// <summary>The points of the edge, relative to its source node.</summary>
        List<Point> GetEdgePositions => this.GetValue<List<Point>>(K_CW2.aPRDiaEdgeOrthogonalWayPoint) ?? new List<Point>();

        /// <summary>The points of the edge in diagram coordinates.</summary>
        List<Point> GetAbsoluteEdgePositions
        {
            get
            {
                var origin = new Point(0, 0);
                for (var node = this.GetView(K_VW2.BPSequenceFlow_Source).FirstOrDefault() as PRDiaNode; node != null; node = node.Owner as PRDiaNode)
                {
                    var position = node.GetValue<Point>(K_CW2.POSITION);
                    origin = new Point(origin.X + position.X, origin.Y + position.Y);
                }
                return GetEdgePositions.Select(x => new Point(x.X + origin.X, x.Y + origin.Y)).ToList();
            }
        }
    }

    public partial interface PRDiaNoteEdge : PRDiaEdge { }
}

namespace SOLNONEX.Innovator.API.icw2bpdia
{
    public partial interface BPDia : icw2pres.PRDia, icw2meta.MMTextAble, icw2meta.MMStereotypeAble, icw2meta.MMLabelAble { }

    public partial interface BPDiaViewNode : icw2pres.PRDiaNode
    {
        bool IsMasterView { get => this.GetValue<bool>(K_CW2.IS_MASTER); set => this.SetValue(K_CW2.IS_MASTER, value); }

        icw2pres.PRDia Diagram => this.GetView(K_VW2.PARENT_DIAGRAM).OfType<icw2pres.PRDia>().FirstOrDefault() ?? OwningDiagram(this);

        /// <summary>The diagram that owns the node (where no diagram view is set).</summary>
        private static icw2pres.PRDia OwningDiagram(ELElement node)
        {
            var owner = node.Owner;
            while (owner != null && owner is not icw2pres.PRDia)
            {
                owner = owner.Owner;
            }
            return owner as icw2pres.PRDia;
        }

        /// <summary>The elements below the view node, each before its own children, in the order they were added.</summary>
        List<T> GetOwnedViewElementTransitiveDownByOrder<T>() => Down(this).OfType<T>().ToList();

        private static IEnumerable<ELElement> Down(ELElement element) =>
            element.GetView(K_VW2.OWNEDELEMENT).SelectMany(x => new[] { x }.Concat(Down(x)));
    }

    public partial interface BPDiaProcessViewNode : BPDiaViewNode
    {
        icw2bp.BPProcess Process => this.GetView(K_VW2.AD_CLIENTS).OfType<icw2bp.BPProcess>().FirstOrDefault();
    }

    public partial interface BPDiaCollaborationViewNode : BPDiaViewNode
    {
        List<T> GetLogic<T>() => this.GetView(K_VW2.AD_CLIENTS).OfType<T>().ToList();
    }

    public partial interface BPDiaFlowNode : icw2pres.PRDiaNode { }

    public partial interface BPDiaTaskNode : BPDiaFlowNode { }

    public partial interface BPDiaSubProcessNode : BPDiaFlowNode { }

    public partial interface BPDiaEventNode : BPDiaFlowNode { }

    public partial interface BPDiaGatewayNode : BPDiaFlowNode { }

    public partial interface BPDiaSequenceFlowNode : BPDiaFlowNode { }

    public partial interface BPDiaDataNode : icw2pres.PRDiaNode { }

    public partial interface BPDiaArtifactNode : icw2pres.PRDiaNode { }

    public partial interface BPDiaGroupNode : BPDiaArtifactNode { }

    public partial interface BPDiaLaneNode : icw2pres.PRDiaNode { }

    public partial interface BPDiaParticipantNode : BPDiaLaneNode
    {
        BPDiaProcessViewNode OwnedProcessNode => this.GetView(K_VW2.BPDiaLaneNode_OwnedProcessNode).OfType<BPDiaProcessViewNode>().FirstOrDefault();
    }

    public partial interface BPDiaFlowEdge : icw2pres.PRDiaEdge { }

    public partial interface BPDiaAssocEdge : icw2pres.PRDiaEdge { }

    public partial interface BPDiaDataAssocEdge : icw2pres.PRDiaEdge { }
}

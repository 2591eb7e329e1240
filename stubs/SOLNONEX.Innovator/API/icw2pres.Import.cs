// Stand-in for the host's diagrams (namespaces icw2pres, icw2bpdia, icw2bsdia) as the BPMN import builds them: nodes that
// present logical elements with position and size relative to their parent node, and edges that the diagram adds by
// itself between the nodes of connected elements, with their points.
using System;
using System.Collections.Generic;
using System.Linq;
using SOLNONEX.Innovator.API.icw2bp;
using SOLNONEX.Innovator.API.icw2bpdia;
using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.API.icw2meta;
using SOLNONEX.Innovator.API.icw2model;
using SOLNONEX.Innovator.API.icw2pres;
using SOLNONEX.Innovator.API.srv;
using SOLNONEX.Innovator.API.util;

namespace SOLNONEX.Innovator.API.icw2pres
{
    public partial interface PRPresElement
    {
        /// <summary>The presentations of the logical element below this one (a diagram or a node).</summary>
        List<T> GetPresentationOfLogic<T>(ELElement logic) =>
            logic == null ? new List<T>() : GetOwnedElementTransitiveDown<PRPresElement>().Where(x => x.GetLogic<ELElement>().Contains(logic)).OfType<T>().ToList();

        /// <summary>Adds a node of the presentation type for each logical element, below the presentation of its nearest
        /// logical owner in this diagram (or below this one), at the position relative to that parent.</summary>
        List<PRDiaNode> AddDiaNodes(Type logicType, Type presType, List<ADClientAble> logics, Point position, Point size, Point textPosition)
        {
            var result = new List<PRDiaNode>();
            foreach (var logic in logics.Where(x => x != null && logicType.IsInstanceOfType(x)))
            {
                PRPresElement parent = null;
                for (var owner = logic.Owner; owner != null && parent == null; owner = owner.Owner)
                {
                    parent = GetPresentationOfLogic<PRDiaNode>(owner).FirstOrDefault();
                }
                result.Add(PRPresElementHelper.AddNode<PRDiaNode>(parent ?? this, presType, logic, position, size));
            }
            return result;
        }
    }

    public partial interface PRPresContent
    {
        string PresColor { get => this.GetValue<string>(K_CW2.PRVisualNode_BackgroundColor); set => this.SetValue(K_CW2.PRVisualNode_BackgroundColor, value); }
        int PresentationLevel { get => this.Prop<int>(); set => this.Prop(value); }

        /// <summary>The diagram that the presentation belongs to.</summary>
        PRPresElement Diagram => GetOwnerTransitive<BPDia>().FirstOrDefault() ?? (PRPresElement)GetOwnerTransitive<icw2bsdia.BSDia>().FirstOrDefault();
    }

    public partial interface PRDiaNode
    {
        /// <summary>Position relative to the parent node, within it.</summary>
        Point Position { get => this.GetValue<Point>(K_CW2.POSITION); set => this.SetValue(K_CW2.POSITION, value); }
        Point Size { get => this.GetValue<Point>(K_CW2.SIZE); set => this.SetValue(K_CW2.SIZE, value); }
        Point TextPosition { get => this.GetValue<Point>(K_CW2.LOCATION); set => this.SetValue(K_CW2.LOCATION, value); }
        Point TextSize { get => this.GetValue<Point>(K_CW2.TEXT_SIZE); set => this.SetValue(K_CW2.TEXT_SIZE, value); }

        void SetCoord(Point position, Point size)
        {
            if (size.X < 0 || size.Y < 0)
            {
                throw new SrvErrorException("Invalid size " + size);
            }
            if (Owner is PRDiaNode parent && (position.X < 0 || position.Y < 0 || position.X + size.X > parent.Size.X || position.Y + size.Y > parent.Size.Y))
            {
                throw new SrvErrorException("Not inside the parent node " + position); // a node lies within its parent node
            }
            Position = position;
            Size = size;
        }

        void SetTextPosition(Point position) => TextPosition = position;

        void SetTextSize(Point size) => TextSize = size;
    }

    public partial interface PRDiaEdge
    {
        PRDiaNode Source => this.GetView(K_VW2.FROM).FirstOrDefault() as PRDiaNode;
        PRDiaNode Target => this.GetView(K_VW2.TO).FirstOrDefault() as PRDiaNode;

        /// <summary>The points of the edge, from the source to the target (relative to the source node).</summary>
        List<Point> Points { get => GetEdgePositions; set => this.SetValue(K_CW2.aPRDiaEdgeOrthogonalWayPoint, value); }
        Point TextPosition { get => this.GetValue<Point>(K_CW2.LOCATION); set => this.SetValue(K_CW2.LOCATION, value); }
        Point TextSize { get => this.GetValue<Point>(K_CW2.TEXT_SIZE); set => this.SetValue(K_CW2.TEXT_SIZE, value); }

        void SetEdgePositions(List<Point> points) => Points = points.ToList();

        void SetTextCoord(Point position, Point size)
        {
            TextPosition = position;
            TextSize = size;
        }
    }

    public partial class PRPresElementHelper
    {
        /// <summary>Drops the logical elements on the diagram: a node of the given type for each.</summary>
        public static List<PRDiaNode> DiaDrop(SrvContext context, List<ADClientAble> logics, PRPresElement parent, Point position, Point size, Point textPosition, Type presType) =>
            logics.Where(x => x != null).Select(x => AddNode<PRDiaNode>(parent, presType, x, position, size)).ToList();

        /// <summary>Adds a node below the parent and the edges of the connections between the diagram's nodes.</summary>
        public static T AddNode<T>(PRPresElement parent, Type presType, ELElement logic, Point position, Point size) where T : class, PRPresElement
        {
            var node = (PRDiaNode)ElementBase.Create(presType, parent.Context, parent);
            node.AddView(K_VW2.REPRESENTED_ITEM, logic);
            node.Position = position;
            node.Size = size;
            if (node is BPDiaViewNode view)
            {
                view.Orientation = K_ORIENTATION.HORIZONTAL; // a new view is horizontal
            }
            Orient(node);
            var dia = parent as BPDia ?? parent.GetOwnerTransitive<BPDia>().FirstOrDefault();
            if (dia != null)
            {
                node.AddView(K_VW2.PARENT_DIAGRAM, dia);
                if (parent == dia && node is BPDiaViewNode)
                {
                    dia.AddView(K_VW2.NODES, node);
                    node.AddView(K_VW2.BP_LANESET, dia); // the diagram whose root the view node is
                }
                AddEdges(dia);
            }
            return node as T;
        }

        /// <summary>Shows the content of the logical container below the node: lanes, flow nodes, data and artifacts; a flow
        /// element that a lane does not own but is assigned to shows in that lane.</summary>
        public static void AddContent(PRPresElement node, ELElement container)
        {
            var process = container as BPProcess ?? container.GetOwnerTransitive<BPProcess>().FirstOrDefault();
            var content = container.GetOwnedElement<ELElement>().Where(x => !(container is BPProcess && x is BPFlowElement f && f.Lane.Any())).ToList();
            if (container is BPLane lane && process != null)
            {
                content.AddRange(process.GetOwnedElement<BPFlowElement>().Where(x => x.Lane.Contains(lane)));
            }
            foreach (var child in content)
            {
                var presType = child switch
                {
                    BPLane _ => typeof(BPDiaLaneNode),
                    BPSubProcess _ => typeof(BPDiaSubProcessNode),
                    BPTaskNode _ => typeof(BPDiaTaskNode),
                    BPEventNode _ => typeof(BPDiaEventNode),
                    BPGateway _ => typeof(BPDiaGatewayNode),
                    BPDataObject _ => typeof(BPDiaDataNode),
                    BPGroupArtifact _ => typeof(BPDiaGroupNode),
                    BPArtifact _ => typeof(BPDiaArtifactNode),
                    _ => null
                };
                if (child is BPLaneSet)
                {
                    AddContent(node, child);
                }
                else if (presType != null)
                {
                    var childNode = ElementBase.Create(presType, node.Context, node);
                    childNode.AddView(K_VW2.REPRESENTED_ITEM, child);
                    childNode.SetView(K_VW2.PARENT_DIAGRAM, node.GetView(K_VW2.PARENT_DIAGRAM));
                    Orient(childNode);
                    if (child is BPLane)
                    {
                        AddContent((PRPresElement)childNode, child);
                    }
                }
            }
        }

        /// <summary>A lane or pool node runs the way of the nearest view that holds it.</summary>
        public static void Orient(ELElement node)
        {
            if (node is BPDiaLaneNode && node.GetOwnerTransitive<BPDiaViewNode>().FirstOrDefault() is BPDiaViewNode view)
            {
                node.SetValue(K_CW2.PRDiaParagraph_Orientation, (int)view.Orientation);
            }
        }

        public static void AddEdges(BPDia dia)
        {
            var nodes = dia.GetOwnedElementTransitiveDown<PRDiaNode>();
            var shown = dia.GetOwnedElementTransitiveDown<PRDiaEdge>().SelectMany(x => x.GetLogic<ELElement>()).ToList();
            foreach (var connection in dia.Context.Elements.Where(x => x is BPSequenceFlow || x is BPMessageFlow || x is BPDataIOAssociation || x is BPAssociationArtifact).ToList())
            {
                var source = nodes.FirstOrDefault(x => x.GetLogic<ELElement>().Intersect(connection.GetView(K_VW2.FROM)).Any());
                var target = nodes.FirstOrDefault(x => x.GetLogic<ELElement>().Intersect(connection.GetView(K_VW2.TO)).Any());
                if (source == null || target == null || shown.Contains(connection))
                {
                    continue;
                }
                var edgeType = connection is BPDataIOAssociation ? typeof(BPDiaDataAssocEdge) : connection is BPAssociationArtifact ? typeof(BPDiaAssocEdge) : typeof(BPDiaFlowEdge);
                var edge = ElementBase.Create(edgeType, dia.Context, dia);
                edge.AddView(K_VW2.REPRESENTED_ITEM, connection);
                edge.SetView(K_VW2.FROM, new ELElement[] { source });
                edge.SetView(K_VW2.TO, new ELElement[] { target });
            }
        }
    }
}

namespace SOLNONEX.Innovator.API.icw2bpdia
{
    public partial interface BPDia
    {
        List<T> GetOwnedViewNode<T>() => GetOwnedElement<T>();

        BPDiaProcessViewNode AddDiaProcessViewNode(BPProcess process, PRPresElement parent, Point position, Point size, bool withContent)
        {
            var node = PRPresElementHelper.AddNode<BPDiaProcessViewNode>(parent ?? this, typeof(BPDiaProcessViewNode), process, position, size);
            node.IsMasterView = process.MasterProcessViewNode == null;
            process.AddView(K_VW2.OWNED_VIEW, node);
            node.AddView(K_VW2.PresContentToBaseViewNodeRefConnection, this);
            (parent as BPDiaParticipantNode)?.AddView(K_VW2.BPDiaLaneNode_OwnedProcessNode, node);
            if (withContent)
            {
                PRPresElementHelper.AddContent(node, process);
                PRPresElementHelper.AddEdges(this);
            }
            return node;
        }

        BPDiaCollaborationViewNode AddDiaCollaborationViewNode(BPCollaboration collaboration, Point position, Point size, bool withContent = false, bool masterView = false)
        {
            var node = PRPresElementHelper.AddNode<BPDiaCollaborationViewNode>(this, typeof(BPDiaCollaborationViewNode), collaboration, position, size);
            node.IsMasterView = masterView || collaboration.GetCollaborationViewCompletelyMaintained().Count == 1;
            collaboration.AddView(K_VW2.OWNED_VIEW, node);
            return node;
        }

        List<ARG_Menu> GetMenu(K_MENU kind) => new List<ARG_Menu>
        {
            new ARG_Menu { Seq = Context.Elements.OfType<MMCreateTemplate>().Select(x => new ARG_MenuGroup { OhAble = x, OhItem = x.GetMenuItem()[0] }).ToList() }
        };

        /// <summary>Locks the diagram for the next command.</summary>
        void LockCmd() => this.Prop(true, "Locked");

        ARG_MMTextValueList GetModifyFlowDocuments() => GetModifyTextValues();

        /// <summary>Lays the diagram out anew (the stand-in keeps the coordinates as they are).</summary>
        void XCoord(object a, object b, object c)
        {
        }
    }

    public partial interface BPDiaViewNode
    {
        K_ORIENTATION Orientation
        {
            get => this.GetValue<int>(K_CW2.PRDiaParagraph_Orientation) == 0 ? K_ORIENTATION.HORIZONTAL : (K_ORIENTATION)this.GetValue<int>(K_CW2.PRDiaParagraph_Orientation);
            set
            {
                this.SetValue(K_CW2.PRDiaParagraph_Orientation, (int)value);
                GetOwnedElementTransitiveDown<BPDiaLaneNode>().ForEach(PRPresElementHelper.Orient); // its lanes and pools turn with it
            }
        }
        BPDia DiagramOfView => Diagram as BPDia;

        void ToggleOrientation() => Orientation = Orientation == K_ORIENTATION.HORIZONTAL ? K_ORIENTATION.VERTICAL : K_ORIENTATION.HORIZONTAL;

        void BecomeMasterView()
        {
            foreach (var view in Context.Elements.OfType<BPDiaViewNode>().Where(x => x.GetLogic<ELElement>().Intersect(GetLogic<ELElement>()).Any()))
            {
                view.IsMasterView = false;
            }
            IsMasterView = true;
        }

        void BecomeSynchronizedView() => IsMasterView = false;

        /// <summary>Rebuilds the view from its master view (the stand-in keeps its content).</summary>
        void RebuildExactlyFromMasterView()
        {
        }
    }

    public partial interface BPDiaProcessViewNode
    {

        /// <summary>Whether the view shows all of its process's content.</summary>
        bool IsCorrectAndComplete => Process == null || Process.GetOwnedElement<BPFlowElement>().All(x => GetPresentationOfLogic<PRDiaNode>(x).Any() || x is BPSequenceFlow);

        List<BPDiaLaneNode> GetOwnedLaneNode() => GetOwnedElement<BPDiaLaneNode>();
        List<T> GetOwnedSequenceFlowNode<T>() => GetOwnedElement<T>();
        List<BPDiaDataNode> GetOwnedDataNode() => GetOwnedElement<BPDiaDataNode>();
    }

    public partial interface BPDiaCollaborationViewNode
    {
        bool IsCorrectAndComplete => GetLogic<BPCollaboration>().All(c => c.GetParticipant().All(p => GetPresentationOfLogic<PRDiaNode>(p).Any()));

        List<BPDiaParticipantNode> GetOwnedParticipantNode() => GetOwnedElement<BPDiaParticipantNode>();
    }

    public partial interface BPDiaParticipantNode
    {
        void Collapse() { }
    }

    public partial interface BPDiaLaneNode
    {
        List<BPDiaLaneNode> GetChildLaneNode() => GetOwnedElement<BPDiaLaneNode>();
        List<T> GetOwnedSequenceFlowNode<T>() => GetOwnedElement<T>();
        List<BPDiaDataNode> GetOwnedDataNode() => GetOwnedElement<BPDiaDataNode>();
    }

    public partial interface BPDiaSubProcessNode
    {
        List<T> GetOwnedSequenceFlowNode<T>() => GetOwnedElement<T>();
        List<BPDiaDataNode> GetOwnedDataNode() => GetOwnedElement<BPDiaDataNode>();
    }

    public partial interface BPDiaTaskNode
    {
        bool IsExpanded { get => this.GetValue<bool>(K_CW2.PRDiaCollapsableVisualNode_Expanded); set => this.SetValue(K_CW2.PRDiaCollapsableVisualNode_Expanded, value); }
        bool HasEmbeddedContent { get => this.Prop<bool>(); set => this.Prop(value); }
        void Expand() => IsExpanded = true;
    }

    public partial interface BPDiaEventNode
    {
        BPDiaSubProcessNode OwningBoundarySubProcessNode => Owner as BPDiaSubProcessNode;
        BPDiaTaskNode OwningBoundaryTaskNode => Owner is BPDiaSubProcessNode ? null : Owner as BPDiaTaskNode;
    }
}

namespace SOLNONEX.Innovator.API.icw2bsdia
{
    public partial interface BSDia
    {
        List<icw2pres.PRDiaNode> AddDiaNodes(Type logicType, Type presType, List<ADClientAble> logics, Point position, Point size, Point textPosition) =>
            ((icw2pres.PRPresElement)this).AddDiaNodes(logicType, presType, logics, position, size, textPosition);
    }
}

namespace SOLNONEX.Innovator.API.icw2meta
{
    public partial interface ADClientAble
    {
        /// <summary>The logical elements that the presentation shows.</summary>
        List<T> GetLogic<T>() => this.GetView(K_VW2.REPRESENTED_ITEM).OfType<T>().ToList();
    }

    public partial class ARG_Menu
    {
        public List<ARG_MenuGroup> Seq { get; set; } = new List<ARG_MenuGroup>();
    }

    public partial class ARG_MenuGroup
    {
        public ELElement OhAble { get; set; }
        public MMMenuItem OhItem { get; set; }
    }
}

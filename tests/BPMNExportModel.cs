/*
 * Builds, in a fresh host model, one fixed BPMN order-handling example that the export tests
 * select from and check against. The constructor creates the elements in a fixed order: the
 * package, then the collaboration, pool and process, then the lanes and flow nodes, then the
 * sequence flows, the data object and finally the diagram nodes and edges. Each element is linked
 * to its owner and related elements through the private helpers. The public fields hand each
 * created element to the tests. The order of creation fixes the order in which flows and nodes are
 * linked, which is the order some tests expect in the XML.
 */
using System.Collections.Generic;
using SOLNONEX.Innovator.API.icw2bc;
using SOLNONEX.Innovator.API.icw2bp;
using SOLNONEX.Innovator.API.icw2bpdia;
using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.API.icw2meta;
using SOLNONEX.Innovator.API.icw2model;
using SOLNONEX.Innovator.API.srv.excellence;
using SOLNONEX.Innovator.API.util;

namespace SOLNONEX.Innovator.Plugins.Tests
{
    /// <summary>
    /// A model as the host holds it for the BPMN export: a package with a collaboration whose pool (participant) runs a
    /// process with two lanes, start event, task "Check order", exclusive gateway "Order ok?", task "Ship order", end event,
    /// sequence flows ("yes" with a condition, "no" the default) and a data object "Order", and the collaboration diagram.
    /// </summary>
    internal sealed class BPMNExportModel
    {
        /// <summary>
        /// The host model every element below is created in; the helpers and the constructor all go
        /// through it.
        /// </summary>
        public readonly ExcellenceModel Model = new ExcellenceModel();
        public readonly MEPackage Package;
        public readonly BPCollaboration Collaboration;
        public readonly BPParticipant Pool;
        public readonly BPProcess Process;
        public readonly BPLaneSet LaneSet;
        /// <summary>
        /// Sales holds the start event, "Check order" and the gateway; Shipping holds "Ship order"
        /// and the end event.
        /// </summary>
        public readonly BPLane Sales, Shipping;
        public readonly BPEventNode Start, End;
        public readonly BPTaskNode Check, Ship;
        public readonly BPGateway Gateway;
        /// <summary>
        /// The two outgoing flows of the gateway are created as Yes then No, so they are linked to
        /// it in that order.
        /// </summary>
        public readonly BPSequenceFlow StartToCheck, CheckToGateway, Yes, No, ShipToEnd;
        public readonly BPDataObject Order;
        public readonly BPDia Dia;
        public readonly BPDiaCollaborationViewNode CollaborationNode;
        public readonly BPDiaParticipantNode PoolNode;
        public readonly BPDiaProcessViewNode ProcessNode;
        public readonly BPDiaLaneNode SalesNode, ShippingNode;
        public readonly BPDiaTaskNode CheckNode;
        /// <summary>
        /// The only diagram edge kept in a field; the test of the diagram tree checks its parent.
        /// </summary>
        public readonly BPDiaFlowEdge YesEdge;

        public BPMNExportModel()
        {
            // The package has no owner, so it is created at the top of the model, and everything
            // else hangs below it.
            Package = Create<MEPackage>(null, "Orders");
            Collaboration = Create<BPCollaboration>(Package, "Order handling");
            Process = Create<BPProcess>(Package, "Handle order");
            Process.SetValue(K_CW2.BPProcessType, (int)K_BP_PROCESS_TYPE.NonExecutable);
            Pool = Create<BPParticipant>(Collaboration, "Shop");
            // The pool points at the process it runs, which is how the participant is tied to its
            // process.
            Pool.AddView(K_VW2.BPParticipantParticipantPartnerRef, Process);
            // A classification named "Process" flagged as the pool's type, referenced from the
            // pool on the next lines.
            var processType = Create<MM2Classification>(null, "Process");
            processType.SetValue(K_CW2.BPParticipantOhType, true);
            Pool.AddView(K_VW2.BPParticipantToObjectTypeRef, processType);

            LaneSet = Create<BPLaneSet>(Process, "Lanes");
            // The lane set must be registered under the process before Lane() adds lanes to it,
            // since Lane() reads the LaneSet field.
            Process.AddView(K_VW2.BpBpdProcessObjectToLaneChildrenRefConnection, LaneSet);
            Sales = Lane("Sales");
            Shipping = Lane("Shipping");

            Start = Event("Order received", K_BP_EVENT_TYPE.START, Sales);
            Check = Task("Check order", K_BP_TASKNODE_TYPE.K_BP_TASK_TYPE_USER, Sales);
            // The gateway is built inline rather than through a helper, because it needs a gateway
            // type and a direction instead of an event or task type; FlowNode then puts it in the
            // process and the Sales lane.
            Gateway = Create<BPGateway>(Process, "Order ok?");
            Gateway.SetValue(K_CW2.BP_GATEWAY_TYPE, (int)K_BP_GATEWAY_TYPE.EXCLUSIVE);
            Gateway.SetValue(K_CW2.BP_GATEWAY_DIRECTION, (int)K_BP_GATEWAY_DIRECTION.Diverging);
            FlowNode(Gateway, Sales);
            Ship = Task("Ship order", K_BP_TASKNODE_TYPE.K_BP_TASK_TYPE_TASK, Shipping);
            End = Event("Order done", K_BP_EVENT_TYPE.END, Shipping);

            // Flows are created after all their nodes exist, because Flow() links both ends at
            // once; a null name leaves the flow unnamed.
            StartToCheck = Flow(Start, Check, null);
            CheckToGateway = Flow(Check, Gateway, null);
            Yes = Flow(Gateway, Ship, "yes");
            // Only "yes" carries a condition expression, and "no" is flagged as the default flow,
            // so the gateway's default must be "no".
            Yes.SetValue(K_CW2.BPSequenceFlow_Condition, "order.ok");
            No = Flow(Gateway, End, "no");
            No.SetValue(K_CW2.BP_DEFAULT_SEQUENCE_FLOW, true);
            ShipToEnd = Flow(Ship, End, null);

            Order = Create<BPDataObject>(Process, "Order");
            // A concrete data object that is not a collection, registered as a child of the
            // process on the next lines.
            Order.SetValue(K_CW2.BP_DATA_OBJECT_TYPE, (int)K_BP_DATA_OBJECT_TYPE.K_BP_DO_CONCRETE);
            Order.SetValue(K_CW2.K_CW2_USE_COLLECTIONS, false);
            Process.AddView(K_VW2.BpBpdObjectToObjectChildrenDataObjectRefConnection, Order);

            // the collaboration diagram: the collaboration's view node is the plane, the pool holds the process view
            // node, which holds the lanes, which hold the flow nodes; positions are relative to the container
            Dia = Create<BPDia>(Package, "Order handling");
            // The collaboration owns the diagram through this view, so selecting the collaboration
            // can lead to its diagram.
            Collaboration.AddView(K_VW2.F_DIA, Dia);
            // The plane node spans the whole diagram (0,0 to 1000 by 500), is created directly in
            // the diagram and is marked master.
            CollaborationNode = Node<BPDiaCollaborationViewNode>(Dia, Collaboration, 0, 0, 1000, 500);
            CollaborationNode.AddView(K_VW2.BP_LANESET, Dia);
            CollaborationNode.SetValue(K_CW2.IS_MASTER, true);
            Collaboration.AddView(K_VW2.OWNED_VIEW, CollaborationNode);
            Dia.AddView(K_VW2.NODES, CollaborationNode);
            // The pool node lies 20,20 inside the plane, so every node nested under it is shifted
            // by that offset in absolute coordinates.
            PoolNode = Node<BPDiaParticipantNode>(CollaborationNode, Pool, 20, 20, 900, 400);
            ProcessNode = Node<BPDiaProcessViewNode>(Dia, Process, 0, 0, 900, 400);
            ProcessNode.SetValue(K_CW2.PRDiaParagraph_Orientation, (int)K_ORIENTATION.HORIZONTAL);
            ProcessNode.SetValue(K_CW2.IS_MASTER, true);
            Process.AddView(K_VW2.OWNED_VIEW, ProcessNode);
            ProcessNode.AddView(K_VW2.PresContentToBaseViewNodeRefConnection, Dia);
            PoolNode.AddView(K_VW2.BPDiaLaneNode_OwnedProcessNode, ProcessNode);
            // Both lanes start 30 to the right of the process view; Shipping starts 200 lower,
            // where Sales ends.
            SalesNode = Node<BPDiaLaneNode>(ProcessNode, Sales, 30, 0, 870, 200);
            ShippingNode = Node<BPDiaLaneNode>(ProcessNode, Shipping, 30, 200, 870, 200);
            var startNode = Node<BPDiaEventNode>(SalesNode, Start, 40, 80, 30, 30);
            // Absolute position of this node: x = 120 + 30 (Sales) + 0 (process view) + 20 (pool)
            // = 170, y = 60 + 0 + 0 + 20 = 80, as the bounds test expects.
            CheckNode = Node<BPDiaTaskNode>(SalesNode, Check, 120, 60, 140, 100);
            var gatewayNode = Node<BPDiaGatewayNode>(SalesNode, Gateway, 320, 75, 40, 40);
            var shipNode = Node<BPDiaTaskNode>(ShippingNode, Ship, 400, 60, 140, 100);
            var endNode = Node<BPDiaEventNode>(ShippingNode, End, 600, 80, 30, 30);
            // The data object's shape is created but not kept, since no test reads it.
            Node<BPDiaDataNode>(SalesNode, Order, 120, 10, 40, 50);
            // Edges are drawn between the shapes of a flow's ends, not between the flow nodes
            // themselves.
            Edge(StartToCheck, startNode, CheckNode);
            Edge(CheckToGateway, CheckNode, gatewayNode);
            YesEdge = Edge(Yes, gatewayNode, shipNode);
            Edge(No, gatewayNode, endNode);
            Edge(ShipToEnd, shipNode, endNode);
        }

        /// <summary>
        /// Creates an element of type T below the owner through the host model and names it; a null
        /// owner puts it at the model's top level, and a null name leaves it unnamed.
        /// </summary>
        public T Create<T>(ELElement owner, string name) where T : ELNamedElement
        {
            var element = Model.CreateElement<T>(owner);
            element.Name = name;
            return element;
        }

        /// <summary>Gives the element a plain text of the given name.</summary>
        public MMText Text(MMTextAble element, string name, string value)
        {
            var text = Create<MMText>(element, name);
            text.Value = value;
            element.AddView(K_VW2.MMTextable_Texts, text);
            return text;
        }

        /// <summary>
        /// Creates a lane below the lane set and registers it there; it uses the LaneSet field, so
        /// it may only run after that field is set.
        /// </summary>
        private BPLane Lane(string name)
        {
            var lane = Create<BPLane>(LaneSet, name);
            LaneSet.AddView(K_VW2.kVW2_VISUALIZED_RESOURCELANE_LEAF, lane);
            return lane;
        }

        /// <summary>
        /// Each flow node needs two links: one as a flow element of the process and one as an
        /// element grouped under its lane; the lane links decide which nodes a lane lists.
        /// </summary>
        private void FlowNode(BPSequenceFlowNode node, BPLane lane)
        {
            Process.AddView(K_VW2.BpFlowElementContainerFlowElementRef, node);
            lane.AddView(K_VW2.kVW2_ITERATE_GROUPING_ELEMENT_RES_LANE, node);
        }

        /// <summary>
        /// Creates an event node in the process with the given event type (start or end here) and
        /// places it in the lane.
        /// </summary>
        private BPEventNode Event(string name, K_BP_EVENT_TYPE type, BPLane lane)
        {
            var node = Create<BPEventNode>(Process, name);
            node.SetValue(K_CW2.BP_EVENT_TYPE, (int)type);
            FlowNode(node, lane);
            return node;
        }

        /// <summary>
        /// Creates a task with the given task type, not for compensation, with start and completion
        /// quantity 1, and places it in the lane.
        /// </summary>
        private BPTaskNode Task(string name, K_BP_TASKNODE_TYPE type, BPLane lane)
        {
            var task = Create<BPTaskNode>(Process, name);
            task.SetValue(K_CW2.CA_P_BP_TASK_TYPE, (int)type);
            task.SetValue(K_CW2.BP_ACTIVITYNODE_FORCOMPENSATION, false);
            task.SetValue(K_CW2.BP_ACTIVITYNODE_STARTQUANTITY, 1);
            task.SetValue(K_CW2.BP_ACTIVITYNODE_COMPLETIONQUANTITY, 1);
            FlowNode(task, lane);
            return task;
        }

        /// <summary>
        /// Links a flow from both sides: the flow gets its source and target, and the source and
        /// target get it as outgoing and incoming.
        /// </summary>
        private BPSequenceFlow Flow(BPSequenceFlowNode source, BPSequenceFlowNode target, string name)
        {
            var flow = Create<BPSequenceFlow>(Process, name);
            flow.AddView(K_VW2.BPSequenceFlow_Source, source);
            flow.AddView(K_VW2.BPSequenceFlow_Target, target);
            source.AddView(K_VW2.BP_SEQUENCE_FLOW_NODE_HAS_BP_OUTGOING, flow);
            target.AddView(K_VW2.BP_SEQUENCE_FLOW_NODE_HAS_BP_INCOMING, flow);
            // A gateway source additionally gets the flow under an ownership view, which only
            // gateways receive here.
            if (source is BPGateway)
            {
                source.AddView(K_VW2.BP_EVENT_NODE_OWNS_BP_SEQUENCE_FLOW, flow);
            }
            return flow;
        }

        /// <summary>
        /// Creates a diagram node of type T inside the container, ties it to the logic element it
        /// draws and to the diagram, and stores position and size as Points, with width and height
        /// held in the Point's two coordinates. The position is relative to the container.
        /// </summary>
        private T Node<T>(ELElement container, ELElement logic, double x, double y, double width, double height) where T : ELElement
        {
            var node = Model.CreateElement<T>(container);
            node.AddView(K_VW2.AD_CLIENTS, logic);
            node.AddView(K_VW2.PARENT_DIAGRAM, Dia);
            node.SetValue(K_CW2.POSITION, new Point(x, y));
            node.SetValue(K_CW2.SIZE, new Point(width, height));
            return node;
        }

        private BPDiaFlowEdge Edge(BPSequenceFlow flow, ELElement from, ELElement to)
        {
            // Every edge is created inside the process view node, whatever shapes it joins.
            var edge = Model.CreateElement<BPDiaFlowEdge>(ProcessNode);
            edge.AddView(K_VW2.AD_CLIENTS, flow);
            edge.AddView(K_VW2.PARENT_DIAGRAM, Dia);
            edge.AddView(K_VW2.FROM, from);
            edge.AddView(K_VW2.TO, to);
            // Each edge gets the same two waypoints, (0,0) and (50,0), so the edge has a route to
            // write.
            edge.SetValue(K_CW2.aPRDiaEdgeOrthogonalWayPoint, new List<Point> { new Point(0, 0), new Point(50, 0) });
            return edge;
        }
    }
}

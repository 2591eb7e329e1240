/*
 * Models a swimlane during import. It sets its margins from its orientation and nesting, stacks
 * itself and its sibling lanes along the lane axis, aligns their nested containers across lanes,
 * and then lays out the innermost groups. On export it reuses the lane's existing presentation or
 * creates a lane node, then hands that node to each child.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using SOLNONEX.Innovator.API.icw2bp;
using SOLNONEX.Innovator.API.icw2bpdia;
using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.API.icw2meta;
using SOLNONEX.Innovator.API.icw2model;
using SOLNONEX.Innovator.API.icw2pres;
using SOLNONEX.Innovator.API.util;
using SOLNONEX.Innovator.Plugins.BPMNImport.Utilities;
using SOLNONEX.Innovator.Util;

//---------------------------------------------------------------------------

namespace SOLNONEX.Innovator.Plugins.BPMNImport.Model.PresElement
{
    internal class Lane : Container
    {

        /// <summary>
        /// The header side gets the larger margin: left for horizontal lanes, top for vertical
        /// ones. The other three sides get the content margin.
        /// </summary>
        protected override void DetermineMargins()
        {
            double marginOfContent = 10;
            double marginOfLane = 40;

            if (Owner is LaneSet)
                marginOfLane -= 10;

            if (GetAncestorList().Exists(x => x is Lane))
                marginOfContent -= 10;

            // A lane owned by a lane set with no lane ancestor gets 30 + 10 = 40 on its header
            // side and 10 elsewhere. A nested lane whose owner is not a lane set gets 40 + 0 = 40
            // and 0 elsewhere.
            marginOfLane += marginOfContent;

            if (IsHorizontal)
            {
                MarginLeft = marginOfLane;
                MarginTop = marginOfContent;
                MarginRight = marginOfContent;
                MarginBottom = marginOfContent;
            }
            else
            {
                MarginLeft = marginOfContent;
                MarginTop = marginOfLane;
                MarginRight = marginOfContent;
                MarginBottom = marginOfContent;
            }

        }

        /// <summary>
        /// Shifts the lane by offset, or against it when opposite is set. A lane with no position
        /// stays unplaced.
        /// </summary>
        internal override void Move(Point offset, bool opposite = false)
        {
            Point startOwnPosition = new Point();

            if (OwnPosition.HasValue)
            {
                double x = OwnPosition.Value.X;
                double y = OwnPosition.Value.Y;
                startOwnPosition = new Point(x, y);

                if (opposite)
                {
                    x -= offset.X;
                    y -= offset.Y;
                }
                else
                {
                    x += offset.X;
                    y += offset.Y;
                }
                OwnPosition = new Point(x, y);
            }

            // Children move by the lane's position from before this shift, not by offset. If the
            // lane has no position, they get a default-constructed point.
            foreach (var item in Children)
            {
                item.Move(startOwnPosition, opposite);
            }
        }

        /// <summary>
        /// Lays out every lane under the same owner, not just this one, so calling it on any
        /// sibling rewrites all of their corrected positions.
        /// </summary>
        internal override void CorrectPosition()
        {
            Container parent = Owner;
            if (parent == null)
                return;

            // Lanes are indented 30 from the owner's side, or 20 inside a lane set.
            double inset = 30;
            if (parent is LaneSet)
                inset -= 10;

            var siblings = parent.Children.OfType<Lane>().ToList();
            if (IsHorizontal)
            {
                // Lanes keep the order of their original coordinates and are stacked from 0. A
                // lane without a corrected size does not advance the running position, so the next
                // lane lands on the same spot. For example, heights 143 and 200 give positions 0
                // and 140, because 143 rounds to 140.
                var sortedSibling = siblings.OrderBy(x => x.GetOrigPosition().Y).ToList();
                double posY = 0;
                foreach (var item in sortedSibling)
                {
                    item.CorrectedPosition = new Point(inset, posY);
                    if (item.CorrectedSize.HasValue)
                    {
                        posY = posY + item.CorrectedSize.Value.Height;
                        // we always want a corrected size to be multiples of 10
                        posY = 10 * Math.Truncate((posY + 5) / 10);
                    }
                }
            }
            else // VERTICAL
            {
                var sortedSibling = siblings.OrderBy(x => x.GetOrigPosition().X).ToList();
                double posX = 0;
                foreach (var item in sortedSibling)
                {
                    item.CorrectedPosition = new Point(posX, inset);
                    if (item.CorrectedSize.HasValue)
                    {
                        posX = posX + item.CorrectedSize.Value.Width;
                        // we always want a corrected size to be multiples of 10
                        posX = 10 * Math.Truncate((posX + 5) / 10);
                    }
                }
            }


            // Containers from all sibling lanes are gathered so each lane can align its own
            // containers against the whole set. For horizontal lanes the full list is passed first
            // and the lane's own second; for vertical lanes the order is swapped.
            List<Container> allContainerChildren = new List<Container>();
            foreach (var lane in siblings)
            {
                var children = lane.Children.OfType<Container>();
                allContainerChildren.AddRange(children);
            }

            foreach (var lane in siblings)
            {
                var children = lane.Children.OfType<Container>().ToList();
                if (IsHorizontal)
                    lane.CorrectChildrenPosition(allContainerChildren, children);
                else
                    lane.CorrectChildrenPosition(children, allContainerChildren);
            }

            // Children are corrected only after every lane has been placed and aligned.
            foreach (var lane in siblings)
                lane.Children.ForEach(x => x.CorrectPosition());

            // From the ancestor list of Dia, keeps each group node whose original rectangle has no
            // other listed element mostly within it, then corrects those groups after the lanes.
            List<PresElement> aL = this.Dia.GetAncestorList();
            List<Node> groups = new List<Node>();
            foreach (var item in aL)
            {
                Node node = item as Node;
                if (node != null)
                {
                    if (NodeType.Group.Equals(node.Kind))
                    {
                        Rect groupRect = new Rect(node.GetOrigPosition(), node.GetOrigSize());
                        bool isSmallestGroup = true;
                        foreach (var item2 in aL)
                        {
                            if (item2.Equals(node))
                                continue;

                            Rect groupRect2 = new Rect(item2.GetOrigPosition(), item2.GetOrigSize());
                            if (groupRect2.IsMostlyWithin(groupRect))
                            {
                                isSmallestGroup = false;
                                break;
                            }
                        }
                        if (isSmallestGroup)
                            groups.Add(node);
                    }
                }
            }
            foreach (var item2 in groups)
            {
                item2.CorrectPosition();
            }

        }

        /// <summary>
        /// Only process view nodes and lane nodes yield a diagram; any other parent ends the call
        /// before children are visited.
        /// </summary>
        internal override void ToServer(PRPresElement presElement)
        {
            BPDia dia = null;
            BPDiaProcessViewNode viewNode = presElement as BPDiaProcessViewNode;
            BPDiaLaneNode laneNode = presElement as BPDiaLaneNode;
            if (viewNode != null)
            {
                dia = viewNode.Diagram as BPDia;
            }
            else if (laneNode != null)
            {
                dia = laneNode.Diagram as BPDia;
            }

            if (dia == null)
                return;

            List<ADClientAble> parentLogicObjects = new List<ADClientAble> { OhLogic as ADClientAble };

            // An existing presentation of the lane's logic element is reused and its coordinates
            // synced by ServerCoord. Otherwise a new lane node is added with the lane's position
            // and size.
            List<PRDiaNode> laneContents = dia.GetPresentationOfLogic<PRDiaNode>(OhLogic as MEModelElement);

            Debug();

            if (laneContents.Any())
            {
                OhContent = laneContents[0];
                ServerCoord();
            }
            else
            {
                laneContents = dia.AddDiaNodes(typeof(BPLane), typeof(BPDiaLaneNode), parentLogicObjects, GetPosition(), new Point(GetSize().Width, GetSize().Height), new Point(0, 0));
                if (laneContents.Any())
                {
                    OhContent = laneContents[0];
                }
            }

            // OhContent keeps its previous value if no node was found or created.
            foreach (var item in Children)
            {
                item.ToServer(OhContent);
            }
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(this.GetType().Name);
            sb.Append(" ");
            sb.Append(OhLogic);
            sb.Append(" ");
            sb.Append(OhLogic.DisplayName);
            sb.Append(" ");
            sb.Append(OhContent);
            return sb.ToString();
        }

    }
}

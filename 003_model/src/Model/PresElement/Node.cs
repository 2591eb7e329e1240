/*
 * Lays out one imported BPMN node (task, subprocess, event, gateway, data object, group or
 * artifact) and then writes it to a server diagram. CorrectSize picks a size by logic type. For
 * task nodes it grows to fit an embedded Process, and for groups it grows to fit the elements the
 * group mostly covers. CorrectPosition then places children of task nodes relative to their parent
 * and moves groups over their members. ToServer runs last: it reuses or creates the diagram node,
 * copies coordinates, and recurses into the children. Positions for a task node's children and for
 * groups rely on sizes and positions that the layout steps have already set.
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

namespace SOLNONEX.Innovator.Plugins.BPMNImport.Model.PresElement
{
    /// <summary>
    /// A container node whose layout rules depend on the runtime type of OhLogic, and whose child
    /// placement depends on Kind.
    /// </summary>
    internal class Node : Container
    {
        /// <summary>
        /// Only Task and Group change behaviour here: Task makes CorrectPosition place children,
        /// and Group makes it fit the node over other elements.
        /// </summary>
        internal NodeType Kind { get; set; }
        /// <summary>
        /// When set, ToServer marks an existing task-process diagram node as having embedded
        /// content instead of expanding it.
        /// </summary>
        internal bool IsEmbedded { get; set; }

        /// <summary>
        /// Returns the text position relative to the node's own position when one exists, truncated
        /// toward zero. For example, text (105.7, 60.2) with own position (100, 50) gives (5, 10).
        /// </summary>
        internal override Point GetTextPosition()
        {
            Point result = this.TextPosition;

            if (this.OwnPosition.HasValue)
            {
                result.X = result.X - this.OwnPosition.Value.X;
                result.Y = result.Y - this.OwnPosition.Value.Y;
            }

            result.X = Math.Truncate(result.X);
            result.Y = Math.Truncate(result.Y);

            return result;
        }

        /// <summary>
        /// Truncates the stored text size to whole units, so 80.9 x 20.4 becomes 80 x 20.
        /// </summary>
        internal override Size GetTextSize()
        {
            Size result = this.TextSize;

            result.Width = Math.Truncate(result.Width);
            result.Height = Math.Truncate(result.Height);

            return result;
        }

        /// <summary>
        /// Only task nodes and group artifacts get values here; other kinds keep whatever margins
        /// and extensions they already have.
        /// </summary>
        protected override void DetermineMargins()
        {
            if (this.OhLogic is BPTaskNode) // task node or expanded subprocess 
            {
                // Task nodes get a 20-unit extension on every side; CorrectSize adds these to the
                // embedded process size.
                this.ExtensionTop = 20;
                this.ExtensionRight = 20;
                this.ExtensionBottom = 20;
                this.ExtensionLeft = 20;

                // The inner margins are set only when the task contains a Process, that is, when
                // it shows embedded content.
                if (this.Children.OfType<Process>().Any())
                {
                    this.MarginTop = 30;
                    this.MarginBottom = 30;
                    this.MarginLeft = 10;
                    this.MarginRight = 10;
                }
            }
            else if (this.OhLogic is BPGroupArtifact)
            {
                // Groups have no extension, so their size comes only from the elements they
                // enclose.
                this.ExtensionTop = 0;
                this.ExtensionRight = 0;
                this.ExtensionBottom = 0;
                this.ExtensionLeft = 0;
            }
        }

        /// <summary>
        /// Shifts the own position, the text position and every non-edge child by offset, or by
        /// minus offset when opposite is true. Edges among the children are not moved by this call.
        /// </summary>
        internal override void Move(Point offset, Boolean opposite = false)
        {
            if (this.OwnPosition.HasValue)
            {
                Point tmp = this.OwnPosition.Value;
                this.OwnPosition = opposite ? tmp.Move(-offset.X, -offset.Y) : tmp.Move(offset.X, offset.Y);
            }

            Point tmpTxt = this.TextPosition;
            this.TextPosition = opposite ? tmpTxt.Move(-offset.X, -offset.Y) : tmpTxt.Move(offset.X, offset.Y);

            foreach (PresElement item in this.Children)
            {
                if (!(item is Edge))
                {
                    item.Move(offset, opposite);
                }
            }
        }

        /// <summary>
        /// Margins are fixed first because the embedded-process branch adds them into the computed
        /// size.
        /// </summary>
        internal override void CorrectSize()
        {
            this.DetermineMargins();

            Double width = 0d;
            Double height = 0d;

            // Without an own size, width and height start at zero, and only the type branches
            // below give them values.
            if (this.OwnSize.HasValue)
            {
                width = this.OwnSize.Value.Width;
                height = this.OwnSize.Value.Height;
            }

            if (this.OhLogic is BPTaskNode) // task node or expanded subprocess 
            {
                // Plain tasks are never smaller than 120 x 100 unless an embedded process
                // overrides this below.
                if (width < 120d) { width = 120d; }
                if (height < 100d) { height = 100d; }

                // The process size replaces the minimum rather than being compared with it. For
                // example, a 300 x 200 process gives 300+10+10+20+20 = 360 wide and
                // 200+30+30+20+20 = 300 high. The process must already have a corrected size,
                // otherwise the 120 x 100 minimum stays.
                if (this.Children.OfType<Process>().Any())
                {
                    Process process = this.Children.OfType<Process>().FirstOrDefault();
                    if (process != null)
                    {
                        if (process.CorrectedSize.HasValue)
                        {
                            width = process.CorrectedSize.Value.Width + this.MarginLeft + this.MarginRight + this.ExtensionLeft + this.ExtensionRight;
                            height = process.CorrectedSize.Value.Height + this.MarginTop + this.MarginBottom + this.ExtensionTop + this.ExtensionBottom;
                        }
                    }
                }
            }
            else if (this.OhLogic is BPEventNode)
            {
                width = 40d;
                height = 40d;
            }
            else if (this.OhLogic is BPGateway)
            {
                width = 40d;
                height = 40d;
            }
            else if (this.OhLogic is BPDataObject)
            {
                BPDataObject tmp = this.OhLogic as BPDataObject;

                // Collection data objects are drawn wider (60) than single ones (40); both are 60
                // high.
                width = tmp.DataObjectType.Equals(K_BP_DATA_OBJECT_TYPE.Collection) ? 60 : 40;
                height = 60;
            }
            else if (this.OhLogic is BPGroupArtifact) // dynamic group size
            {
                // The group keeps its original padding around its contents. Each edge gap starts
                // at the group's own extent and shrinks to the smallest distance between that
                // group edge and any enclosed element's original rectangle.
                List<PresElement> hierarchy = this.Dia.GetAncestorList();
                Dictionary<PresElement, Rect> collition = new Dictionary<PresElement, Rect>();
                Rect group = new Rect(this.GetOrigPosition(), this.GetOrigSize());

                Double outerAbove = group.Height;
                Double outerBelow = group.Height;
                Double outerLeft = group.Width;
                Double outerRight = group.Width;

                foreach (PresElement anElement in hierarchy)
                {
                    Node node = anElement as Node;
                    if (node != null)
                    {
                        // Other groups are skipped, so groups never size around each other.
                        if (NodeType.Group.Equals(node.Kind))
                        {
                            continue;
                        }
                    }

                    Rect collitionCandidate = new Rect(anElement.GetOrigPosition(), anElement.GetOrigSize());

                    // Membership is tested on original geometry, but the rectangle collected for
                    // bounds uses the element's current absolute position and size.
                    if (collitionCandidate.IsMostlyWithin(group))
                    {
                        Point pos = anElement.GetAbsPosition();
                        Size ize = anElement.GetSize();

                        Rect tmp = new Rect(pos, ize);

                        collition[anElement] = tmp;

                        // Worked example: a group at (0,0) sized 200 x 100 and a member at (20,30)
                        // sized 50 x 40 give gaps above 30, below 30, left 20 and right 130.
                        Double above = collitionCandidate.Top - group.Top;

                        if (above < outerAbove)
                        {
                            outerAbove = above;
                        }

                        Double below = group.Bottom - collitionCandidate.Bottom;

                        if (below < outerBelow)
                        {
                            outerBelow = below;
                        }

                        Double left = collitionCandidate.Left - group.Left;

                        if (left < outerLeft)
                        {
                            outerLeft = left;
                        }

                        Double right = group.Right - collitionCandidate.Right;

                        if (right < outerRight)
                        {
                            outerRight = right;
                        }
                    }
                }

                if (collition.Any())
                {
                    // Bounds starts from one member's rectangle and is unioned with all of them.
                    // Re-including the first member does not change the result.
                    Rect bounds = collition.FirstOrDefault().Value;

                    foreach (KeyValuePair<PresElement, Rect> pair in collition)
                    {
                        bounds.Union(pair.Value);
                    }

                    // Continuing the example, a member now at (500,400) sized 60 x 40 puts the
                    // group at (480,370) with size 60+20+130 = 210 by 40+30+30 = 100.
                    this.CorrectedPosition = new Point(bounds.TopLeft.X - outerLeft, bounds.TopLeft.Y - outerAbove);

                    width = bounds.Size.Width + outerLeft + outerRight;
                    height = bounds.Size.Height + outerAbove + outerBelow;
                }
            }

            // The size is only reassigned when it differs beyond IsEffectivelyEqual's tolerance,
            // so tiny differences keep the existing value.
            if (this.CorrectedSize.HasValue)
            {
                if (!this.CorrectedSize.Value.IsEffectivelyEqual(new Size(width, height)))
                {
                    this.CorrectedSize = new Size(width, height);
                }
            }
            else
            {
                this.CorrectedSize = new Size(width, height);
            }
        }

        internal override void CorrectPosition()
        {
            // Only children that do not yet have a corrected position are placed, so positions set
            // earlier are kept.
            if (this.Kind.Equals(NodeType.Task))
            {
                foreach (Container item in this.Children.OfType<Container>())
                {
                    if (!item.CorrectedPosition.HasValue)
                    {
                        if (item is Process)
                        {
                            // An embedded process positions itself and its contents.
                            item.CorrectPosition();
                        }
                        else if (item is Node)
                        {
                            // Nested nodes keep their original offset from this task, without
                            // clamping.
                            Point offset = this.GetOrigPosition();
                            Point relativePos = item.GetOrigPosition();
                            offset = relativePos.Move(-offset.X, -offset.Y);

                            item.CorrectedPosition = offset;
                        }
                        else
                        {
                            // Other children are clamped to lie inside this node, keeping 40 units
                            // from the right and bottom edges. For example, in a 120 x 100 task an
                            // offset of (100, -5) becomes (80, 0).
                            Point offset = this.GetOrigPosition();
                            offset = item.GetOrigPosition().Move(-offset.X, -offset.Y);

                            if (offset.X < 0d)
                            {
                                offset.X = 0d;
                            }
                            if (offset.Y < 0d)
                            {
                                offset.Y = 0d;
                            }

                            if (offset.X > this.GetSize().Width - 40d)
                            {
                                offset.X = this.GetSize().Width - 40d;
                            }
                            if (offset.Y > this.GetSize().Height - 40d)
                            {
                                offset.Y = this.GetSize().Height - 40d;
                            }

                            item.CorrectedPosition = offset;
                        }
                    }
                }
            }
            else if (this.Kind.Equals(NodeType.Group)) // dynamic group position
            {
                // Group positioning uses the same membership test as CorrectSize, but it fits the
                // group tightly to its members' bounds and overwrites the corrected size with
                // those bounds.
                List<PresElement> hierarchy = this.Dia.GetAncestorList();
                Dictionary<PresElement, Rect> collition = new Dictionary<PresElement, Rect>();
                Rect group = new Rect(this.GetOrigPosition(), this.GetOrigSize());

                foreach (PresElement anElement in hierarchy)
                {
                    Node node = anElement as Node;
                    if (node != null)
                    {
                        if (NodeType.Group.Equals(node.Kind))
                        {
                            continue;
                        }
                    }

                    Rect collitionCandidate = new Rect(anElement.GetOrigPosition(), anElement.GetOrigSize());

                    if (collitionCandidate.IsMostlyWithin(group))
                    {
                        collition[anElement] = new Rect(anElement.GetAbsPosition(), anElement.GetSize());
                    }
                }

                if (collition.Any())
                {
                    Rect bounds = collition.FirstOrDefault().Value;

                    foreach (KeyValuePair<PresElement, Rect> pair in collition)
                    {
                        bounds.Union(pair.Value);
                    }

                    // The owning pool is found by walking Owner up from one member until a
                    // Participant is reached. If none is found, pool ends as null and no margin
                    // offset is applied.
                    PresElement pool = collition.FirstOrDefault().Key;

                    while (!(pool is Participant))
                    {
                        pool = pool.Owner;

                        if (pool == null)
                        {
                            break;
                        }
                    }

                    Container container = pool as Container;
                    if (container != null)
                    {
                        // Member positions are absolute, while the group is placed inside the
                        // pool, so the pool's left and top margins are subtracted.
                        bounds.Offset(-container.MarginLeft, -container.MarginTop);
                    }

                    this.CorrectedPosition = bounds.TopLeft;
                    this.CorrectedSize = bounds.Size;
                }
                else
                {
                    // With no members, the group follows the smallest-area element that mostly
                    // contains it. A tie in area keeps the element found first.
                    PresElement bestMatch = null;
                    Rect restCon = new Rect(0, 0, 0, 0);

                    foreach (PresElement anElement in hierarchy)
                    {
                        if (!this.Equals(anElement))
                        {
                            Rect collitionCandidate = new Rect(anElement.GetOrigPosition(), anElement.GetOrigSize());

                            if (group.IsMostlyWithin(collitionCandidate))
                            {
                                if (bestMatch != null)
                                {
                                    if (restCon.Size.Area <= collitionCandidate.Size.Area)
                                    {
                                        continue;
                                    }
                                }

                                bestMatch = anElement;
                                restCon = collitionCandidate;
                            }
                        }
                    }

                    // Any missing anchor or position leaves the group's corrected position
                    // unchanged.
                    if (bestMatch == null)
                    {
                        return;
                    }

                    if (!this.OrigPosition.HasValue)
                    {
                        return;
                    }

                    if (!bestMatch.CorrectedPosition.HasValue)
                    {
                        return;
                    }

                    if (!bestMatch.OrigPosition.HasValue)
                    {
                        return;
                    }

                    // The original offset from the anchor is kept. For example, group origin
                    // (100,80) and anchor origin (50,50) with the anchor now at (10,20) give
                    // (60,50).
                    Double x = (this.OrigPosition.Value.X - bestMatch.OrigPosition.Value.X) + bestMatch.CorrectedPosition.Value.X;
                    Double y = (this.OrigPosition.Value.Y - bestMatch.OrigPosition.Value.Y) + bestMatch.CorrectedPosition.Value.Y;

                    this.CorrectedPosition = new Point(x, y);
                }
            }
        }

        /// <summary>
        /// Writes this node to the server under presElement and then writes its children under the
        /// resulting diagram node. If presElement is none of the six listed diagram node types,
        /// nothing is written.
        /// </summary>
        internal override void ToServer(PRPresElement presElement)
        {
            BPDia dia = null;

            BPDiaCollaborationViewNode collabo = presElement as BPDiaCollaborationViewNode;
            BPDiaParticipantNode participant = presElement as BPDiaParticipantNode;
            BPDiaProcessViewNode process = presElement as BPDiaProcessViewNode;
            BPDiaLaneNode lane = presElement as BPDiaLaneNode;
            BPDiaSubProcessNode subProcess = presElement as BPDiaSubProcessNode;
            BPDiaTaskNode task = presElement as BPDiaTaskNode;

            if (collabo != null)
            {
                dia = collabo.Diagram as BPDia;
            }
            else if (participant != null)
            {
                dia = participant.Diagram as BPDia;
            }
            else if (process != null)
            {
                dia = process.Diagram as BPDia;
            }
            else if (lane != null)
            {
                dia = lane.Diagram as BPDia;
            }
            else if (subProcess != null)
            {
                dia = subProcess.Diagram as BPDia;
            }
            else if (task != null)
            {
                dia = task.Diagram as BPDia;
            }

            if (dia == null)
            {
                return;
            }

            // The logic element is the only item passed to AddDiaNodes.
            List<ADClientAble> result = new List<ADClientAble>();
            result.Add(this.OhLogic as ADClientAble);
            Type elementType;
            Type subElementType;

            // Checks run in order, so a type matching several branches takes the first. Anything
            // unmatched falls back to an event element with a task diagram node.
            if (this.OhLogic is BPEventNode)
            {
                elementType = typeof(BPEventNode);
                subElementType = typeof(BPDiaEventNode);
            }
            else if (this.OhLogic is BPTaskNode) // task node or expanded subprocess 
            {
                elementType = typeof(BPTaskNode);
                subElementType = typeof(BPDiaTaskNode);
            }
            else if (this.OhLogic is BPGlobalTask) // collapsed subprocess 
            {
                elementType = typeof(BPGlobalTask);
                subElementType = typeof(BPDiaTaskNode);
            }
            else if (this.OhLogic is BPDataObject)
            {
                elementType = typeof(BPDataObject);
                subElementType = typeof(BPDiaDataNode);
            }
            else if (this.OhLogic is BPGateway)
            {
                elementType = typeof(BPGateway);
                subElementType = typeof(BPDiaGatewayNode);
            }
            else if (this.OhLogic is BPGroupArtifact)
            {
                elementType = typeof(BPGroupArtifact);
                subElementType = typeof(BPDiaGroupNode);
            }
            else if (this.OhLogic is BPArtifact)
            {
                elementType = typeof(BPArtifact);
                subElementType = typeof(BPDiaArtifactNode);
            }
            else
            {
                elementType = typeof(BPEventNode);
                subElementType = typeof(BPDiaTaskNode);
            }

            Point position = this.GetPosition();
            List<PRDiaNode> presentation = ((PRPresElement)dia).GetPresentationOfLogic<PRDiaNode>(this.OhLogic as MEModelElement);
            this.Debug();
            // No diagram node shows this logic yet, so one is created, unless the logic's owner is
            // also absent from the diagram.
            if (!presentation.Any())
            {
                Boolean stop = false;
                ELContAsgnAble tmp = this.OhLogic as ELContAsgnAble;

                if (tmp != null)
                {
                    ELContainerAble owner = tmp.Owner;

                    if (!((PRPresElement)dia).GetPresentationOfLogic<PRDiaNode>(owner as MEModelElement).Any())
                    {
                        stop = true;

                        if (owner != null)
                        {
                            // A warning is logged for the element and creation is skipped. A null
                            // owner is reported with empty name parts.
                            this.Dia.Factory.LogWarning(
                                this.OhLogic as ADClientAble,
                                String.Format(
                                    NlsBPMNImport.BPMNErrOwnerNotInDia,
                                    this.OhLogic.MetaName, this.OhLogic.DisplayName,
                                    dia.DisplayName,
                                    owner.MetaName, owner.DisplayName));
                        }
                        else
                        {
                            this.Dia.Factory.LogWarning(
                                this.OhLogic as ADClientAble,
                                String.Format(
                                    NlsBPMNImport.BPMNErrOwnerNotInDia,
                                    this.OhLogic.MetaName, this.OhLogic.DisplayName,
                                    dia.DisplayName,
                                    "", ""));
                        }
                    }
                }

                if (!stop)
                {
                    // The node size is passed as a point, and the last argument is a zero point.
                    presentation = dia.AddDiaNodes(elementType, subElementType, result, position, this.GetSize().ToPoint(), new Point(0, 0));

                    if (presentation.Any())
                    {
                        this.OhContent = presentation[0];
                        this.ServerTextCoord();
                    }
                }
            }
            else
            {
                // An existing diagram node is reused: only the first match is taken, and its state
                // and coordinates are brought in line.
                this.OhContent = presentation[0];

                BPDiaTaskNode taskNode = this.OhContent as BPDiaTaskNode;
                BPDiaDataNode dataNode = this.OhContent as BPDiaDataNode;

                if (taskNode != null)
                {
                    BPTaskNode taskLog = this.OhLogic as BPTaskNode;

                    if (taskLog != null)
                    {
                        if (taskLog.TaskType.Equals(K_BP_TASKNODE_TYPE.TaskProcess))
                        {
                            // Embedded content takes precedence; expansion is tried only when the
                            // node is not embedded and the task has a callable process element.
                            if (this.IsEmbedded && !taskNode.HasEmbeddedContent)
                            {
                                taskNode.HasEmbeddedContent = true;
                            }
                            else if (this.IsExpanded && !taskNode.IsExpanded && taskLog.CallAbleProcessElement != null)
                            {
                                taskNode.Expand();
                            }
                        }
                    }
                }

                if (dataNode != null)
                {
                    BPDataObject dataObject = this.OhLogic as BPDataObject;

                    // A data object placed directly under a lane node is assigned to that lane's
                    // first logic lane.
                    if (dataObject != null && lane != null)
                    {
                        List<BPLane> lanes = lane.GetLogic<BPLane>();

                        if (lanes.Any())
                        {
                            dataObject.AssignToLane(lanes[0]);
                        }
                    }
                }

                this.ServerCoord();
                this.ServerTextCoord();
            }

            if (this.OhContent is BPDiaGroupNode)
            {
                // Group nodes are given presentation level 1.
                this.OhContent.PresentationLevel = 1;
            }

            Queue<PresElement> errorList = new Queue<PresElement>();

            foreach (PresElement child in this.Children)
            {
                // Children whose logic has no id in the factory are not written. They are
                // collected and detached after the loop, so the Children collection is not changed
                // while it is being enumerated.
                if (String.IsNullOrEmpty(this.Dia.Factory.LookupId(child.OhLogic)))
                {
                    errorList.Enqueue(child);
                }
                else
                {
                    child.ToServer(this.OhContent);
                }
            }

            errorList.ToList().ForEach(x => x.SetOwner(null));
        }

        /// <summary>
        /// Combines the type name, the logic element, its display name and the diagram content into
        /// one space-separated string.
        /// </summary>
        public override String ToString()
        {
            StringBuilder builder = new StringBuilder();
            builder.Append(this.GetType().Name);
            builder.Append(" ");
            builder.Append(this.OhLogic);
            builder.Append(" ");
            builder.Append(this.OhLogic.DisplayName);
            builder.Append(" ");
            builder.Append(this.OhContent);
            return builder.ToString();
        }
    }
}

/*
 * Holds one imported diagram connector as point lists and writes its final geometry onto the
 * matching server-side diagram edge. SetCoord loads the imported way into Path and keeps a
 * separate copy in OrigPath as reference geometry. Move and Scale adjust the lists in place of the
 * whole diagram. ToServer finds the server edge for the connector's logic and hands it to
 * ServerEdgeCoord. ServerEdgeCoord runs a fixed chain of corrections that build CorrectedPath, and
 * the later steps read CorrectedPath in preference to Path. SetTarget should be called before
 * ToServer so the sequence-flow end point can be re-anchored.
 */
using System;
using System.CodeDom;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using ActiproSoftware.Windows.Extensions;
using SOLNONEX.Innovator.API.icw2bp;
using SOLNONEX.Innovator.API.icw2bpdia;
using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.API.icw2meta;
using SOLNONEX.Innovator.API.icw2model;
using SOLNONEX.Innovator.API.icw2pdu;
using SOLNONEX.Innovator.API.icw2pres;
using SOLNONEX.Innovator.API.srv;
using SOLNONEX.Innovator.API.util;
using SOLNONEX.Innovator.Windows.Resources;
using Point = SOLNONEX.Innovator.API.util.Point;
using Size = SOLNONEX.Innovator.API.util.Size;

namespace SOLNONEX.Innovator.Plugins.BPMNImport.Model.PresElement
{
    /// <summary>
    /// Edge geometry lives in three lists: OrigPath (as imported, changed afterwards only by
    /// Scale), Path (moved and rescaled), and CorrectedPath (null until a correction step builds
    /// it, then written to the server in place of Path).
    /// </summary>
    internal class Edge : PresElement
    {
        /// <summary>
        /// Represents the original path of the edge.
        /// </summary>
        internal List<Point> OrigPath;

        /// <summary>
        /// Represents the path of the edge.
        /// </summary>
        internal List<Point> Path;

        /// <summary>
        /// Stores a path that has got corrections to fit better to the nodes.
        /// </summary>
        protected List<Point> CorrectedPath;

        /// <summary>
        /// Gets or sets the kind of the edge.
        /// </summary>
        internal EdgeType Kind { get; set; }

        /// <summary>
        /// Assigned through SetTarget. It is read only by CorrectDiagonal, which skips the
        /// end-point re-anchoring when it is null or has no corrected position or size.
        /// </summary>
        private PresElement Target { get; set; }

        /// <summary>
        /// Gets the size of the edge.
        /// </summary>
        internal override Size GetSize()
        {
            // Size of the bounding box of Path. For example, points (10,20) and (40,5) give min
            // (10,5) and max (40,20), so the size is 30 by 15. An empty path gives a zero size.
            var min = GetMinimum(Path);
            var max = GetMaximum(Path);
            return new Size(max.X - min.X, max.Y - min.Y);
        }

        /// <summary>
        /// Gets the position of the edge
        /// </summary>
        internal override Point GetPosition()
        {
            // The position is the top-left corner of the bounding box, which need not be the first
            // point of the path.
            return GetMinimum(Path);
        }

        /// <summary>
        /// Takes the smallest X and the smallest Y separately, so the result may combine
        /// coordinates of two different points. An empty list yields a default Point instead of
        /// throwing.
        /// </summary>
        private static Point GetMinimum(List<Point> path)
        {
            if (!path.Any())
                return new Point();

            var xMinimum = path[0].X;
            var yMinimum = path[0].Y;
            foreach (var point in path)
            {
                if (point.X < xMinimum)
                    xMinimum = point.X;
                if (point.Y < yMinimum)
                    yMinimum = point.Y;
            }

            return new Point(xMinimum, yMinimum);
        }

        /// <summary>
        /// Mirror of GetMinimum, using the largest X and the largest Y independently.
        /// </summary>
        private static Point GetMaximum(List<Point> path)
        {
            if (!path.Any())
                return new Point();

            var xMaximum = path[0].X;
            var yMaximum = path[0].Y;
            foreach (var point in path)
            {
                if (point.X > xMaximum)
                    xMaximum = point.X;
                if (point.Y > yMaximum)
                    yMaximum = point.Y;
            }

            return new Point(xMaximum, yMaximum);
        }

        /// <summary>
        /// Gets the text position of the edge.
        /// </summary>
        internal override Point GetTextPosition()
        {
            return TextPosition;
        }

        /// <summary>
        /// Gets the text size of the edge.
        /// </summary>
        internal override Size GetTextSize()
        {
            return TextSize;
        }

        /// <summary>
        /// Corrects the text position. Call this method after correcting the coordinates of the whole dia.
        /// </summary>
        private void CorrectText()
        {
            // Keeps the label at the same relative place inside the path's bounding box. Example:
            // the OrigPath box spans X 100..300 and the text X is 150, so xDistance is 0.25. If
            // the corrected box spans X 0..80, the new text X is 20. A span of 1 or less on an
            // axis centres the label on that axis (0.5).
            var min = GetMinimum(OrigPath);
            var max = GetMaximum(OrigPath);
            var xDistance = TextPosition.X - min.X;
            if (Math.Abs(max.X - min.X) > 1)
                xDistance /= (max.X - min.X);
            else
                xDistance = 0.5;

            var yDistance = TextPosition.Y - min.Y;
            if (Math.Abs(max.Y - min.Y) > 1)
                yDistance /= (max.Y - min.Y);
            else
                yDistance = 0.5;

            // The target box uses CorrectedPath when one exists, so the label follows the geometry
            // that is actually sent to the server.
            var min2 = GetMinimum(CorrectedPath ?? Path);

            var max2 = GetMaximum(CorrectedPath ?? Path);
            TextPosition = new Point(min2.X + xDistance * (max2.X - min2.X), min2.Y + yDistance * (max2.Y - min2.Y));
        }

        /// <summary>
        /// Moves all elements in the class represented by point.
        /// </summary>
        /// <param name="offset">Point to move all points in the class by.</param>
        /// <param name="opposite">Whether to move in the opposite direction or not.</param>
        internal override void Move(Point offset, bool opposite = false)
        {
            // Replaces Path with a new shifted list. opposite subtracts the offset, and
            // CorrectRelativePosition relies on that. OrigPath and TextPosition are left
            // unchanged.
            var path = opposite
                ? Path.Select(point => new Point(point.X - offset.X, point.Y - offset.Y)).ToList()
                : Path.Select(point => new Point(point.X + offset.X, point.Y + offset.Y)).ToList();
            Path = path;

            // CorrectedPath stays null until a correction step creates it. Once it exists, it is
            // shifted by the same offset so the two lists stay aligned.
            if (CorrectedPath == null)
                return;

            path = opposite
                ? CorrectedPath.Select(point => new Point(point.X - offset.X, point.Y - offset.Y)).ToList()
                : CorrectedPath.Select(point => new Point(point.X + offset.X, point.Y + offset.Y)).ToList();
            CorrectedPath = path;
        }

        internal override void Scale(double factor)
        {
            // Applies the same factor to Path, OrigPath, the original position and size (null
            // stays null), and TextPosition. CorrectedPath is not touched here.
            var newPath = Path.Select(x => x.Scale(factor)).ToList();
            Path = newPath;
            var origPath = OrigPath.Select(x => x.Scale(factor)).ToList();
            OrigPath = origPath;
            OrigPosition = OrigPosition?.Scale(factor);
            OrigSize = OrigSize?.Enlarge(factor);
            TextPosition = TextPosition.Scale(factor);
        }

        internal void ScaleCorrected(double factor)
        {
            // The first segment is needed to decide alignment, so a path with fewer than two
            // points is left unchanged.
            if (Path.Count < 2)
                return;
            double xorig = 0;
            double yorig = 0;
            double w = 0;
            double h = 0;
            var source = Owner;
            var newPath = new List<Point>();
            var hor = false;
            var vert = false;
            // Classifies the first segment: vertical when the X values differ by less than 2,
            // horizontal when the Y values differ by less than 2. If both hold, the vertical
            // branch below wins.
            var startpoint = Path.First();
            var nextpoint = Path.Skip(1).First();
            if (Math.Abs(startpoint.X - nextpoint.X) < 2)
                vert = true;
            if (Math.Abs(startpoint.Y - nextpoint.Y) < 2)
                hor = true;
            // The mapping is centred on the owner. xorig and yorig are half of the owner's
            // original size, and w and h are half of its current inner size (corrected size when
            // set, minus the extensions). A point p becomes w + factor*(p - xorig). Example:
            // original width 200 gives xorig 100. Width 300 with extensions 10 and 10 gives w 140.
            // With factor 1.5, X 160 becomes 230.
            if (source != null)
            {
                xorig = source.GetOrigSize().Width / 2;
                yorig = source.GetOrigSize().Height / 2;

                w = source.CorrectedSize.HasValue
                    ? (source.CorrectedSize.Value.Width - source.ExtensionRight - source.ExtensionLeft) / 2
                    : (source.GetSize().Width - source.ExtensionRight - source.ExtensionLeft) / 2;
                h = source.CorrectedSize.HasValue
                    ? (source.CorrectedSize.Value.Height - source.ExtensionBottom - source.ExtensionTop) / 2
                    : (source.GetSize().Height - source.ExtensionBottom - source.ExtensionTop) / 2;

                var x = w;
                var y = h;
                if (Math.Abs(xorig) < double.Epsilon)
                    x += w * startpoint.X;
                if (Math.Abs(yorig) < double.Epsilon)
                    y += h * startpoint.Y;
                // The start point is stretched by the owner's own size ratio w/xorig rather than
                // by the global factor, so it stays on the owner when the owner grows differently
                // from the diagram.
                if (Math.Abs(xorig) >= double.Epsilon &&
                    Math.Abs(yorig) >= double.Epsilon)
                {
                    x += (w / xorig) * (startpoint.X - xorig);
                    y += (h / yorig) * (startpoint.Y - yorig);
                }

                newPath.Add(new Point(x, y));
            }
            else
            {
                // Without an owner, the start point is kept and w, h, xorig and yorig stay 0. The
                // remaining points are then simply multiplied by factor.
                newPath.Add(startpoint);
            }

            // The second point copies the new start's X (or Y) when the first segment was vertical
            // (or horizontal). This keeps the segment axis-parallel even though the start moved by
            // a different ratio.
            if (vert)
            {
                var newX = newPath.First().X;
                var newY = h + factor * (nextpoint.Y - yorig);
                newPath.Add(new Point(newX, newY));
            }
            else if (hor)
            {
                var newX = w + factor * (nextpoint.X - xorig);
                var newY = newPath.First().Y;
                newPath.Add(new Point(newX, newY));
            }
            else
            {
                var newX = w + factor * (nextpoint.X - xorig);
                var newY = h + factor * (nextpoint.Y - yorig);
                newPath.Add(new Point(newX, newY));
            }

            // Every point after the second uses the plain centred mapping.
            foreach (var point in Path.Skip(2))
            {
                var newX = w + factor * (point.X - xorig);
                var newY = h + factor * (point.Y - yorig);
                newPath.Add(new Point(newX, newY));
            }

            Path = newPath;
            // An existing CorrectedPath is mapped with the same owner-centred formula.
            if (CorrectedPath == null)
                return;
            newPath.Clear();
            foreach (var point in CorrectedPath)
            {
                var newX = w + factor * (point.X - xorig);
                var newY = h + factor * (point.Y - yorig);
                newPath.Add(new Point(newX, newY));
            }

            CorrectedPath = newPath;
        }

        internal override void CorrectSize()
        {
            // Corrected temporarily in CorrectedPath
        }

        internal override void CorrectPosition()
        {
            // Corrected temporarily in CorrectedPath
        }

        /// <summary>
        /// Gets the original position of the dia element.
        /// </summary>
        internal override Point GetOrigPosition()
        {
            // A missing original position is reported as the origin, so callers always get a
            // value.
            return OrigPosition ?? new Point(0, 0);
        }

        /// <summary>
        /// Gets the original size of the dia element.
        /// </summary>
        internal override Size GetOrigSize()
        {
            return OrigSize ?? new Size(0, 0);
        }

        internal override void SetCoord(BPMNModelElement bpmn)
        {
            // Base coordinates are set first. Only a DIBPMNEdge carries a way, and other elements
            // keep their current path.
            base.SetCoord(bpmn);
            if (!(bpmn is DIBPMNEdge dibpmnEdge))
                return;

            var way = dibpmnEdge.GetWay();
            Path = way;
            // OrigPath is a separate list, so later replacement of Path by Move or Scale leaves
            // the imported way intact.
            OrigPath = new List<Point>(Path);
        }

        internal override void ToServer(PRPresElement presElement)
        {
            // The diagram is taken from the kind of node passed in. Any other kind, or a diagram
            // that is not a BPDia, ends the call with no change.
            BPDia dia;
            switch (presElement)
            {
                case BPDiaProcessViewNode node:
                    dia = node.DiagramOfView;
                    break;
                case BPDiaLaneNode node:
                    dia = node.Diagram as BPDia;
                    break;
                case BPDiaFlowNode node:
                    dia = node.Diagram as BPDia;
                    break;
                case BPDiaDataNode node:
                    dia = node.Diagram as BPDia;
                    break;
                case BPDiaArtifactNode node:
                    dia = node.Diagram as BPDia;
                    break;
                default:
                    dia = null;
                    break;
            }

            if (dia == null)
                return;
            // Sequence flows and message flows are both looked up as BPDiaFlowEdge. Logic of any
            // other kind leaves the list empty and returns.
            var edges = new List<PRDiaEdge>();
            switch (OhLogic)
            {
                case BPSequenceFlow flow:
                    edges.AddRange(dia.GetPresentationOfLogic<BPDiaFlowEdge>(flow));
                    break;
                case BPDataIOAssociation association:
                    edges.AddRange(dia.GetPresentationOfLogic<BPDiaDataAssocEdge>(association));
                    break;
                case BPMessageFlow flow:
                    edges.AddRange(dia.GetPresentationOfLogic<BPDiaFlowEdge>(flow));
                    break;
                case BPAssociationArtifact association:
                    edges.AddRange(dia.GetPresentationOfLogic<BPDiaAssocEdge>(association));
                    break;
            }

            if (!edges.Any())
                return;
            // When several server edges present the same logic, only the first is updated.
            var edge = edges[0];
            ServerEdgeCoord(edge);
        }

        /// <summary>
        /// The order matters. The path is first shifted into the source container's frame, and
        /// ScaleCorrected then works around the owner's centre. CorrectDiagonal and AdaptToNodeSize
        /// operate on the scaled coordinates. The label is placed last because CorrectText reads
        /// the final bounding box. ScalingFactor is a percentage, so 150 becomes 1.5.
        /// </summary>
        private void ServerEdgeCoord(PRDiaEdge edge)
        {
            try
            {
                CorrectRelativePosition(edge);
                var factor = Dia.Factory.Model.ScalingFactor / 100d;
                ScaleCorrected(factor);
                CorrectDiagonal();
                AdaptToNodeSize(edge);
                if (IsTextSet)
                    CorrectText();
                Debug();
                var way = CorrectedPath ?? Path;
                edge.SetEdgePositions(way);
                if (IsTextSet)
                    edge.SetTextCoord(GetTextPosition(), GetTextSize().ToPoint());
                if (!string.IsNullOrEmpty(Color))
                    edge.PresColor = Color;
            }
            catch (SrvErrorException)
            {
                if (OhLogic != null)
                    Dia.Factory.LogError(OhContent, String.Format(NlsBPMNImport.DiaNoEdge, OhLogic.MetaName, OhLogic.DisplayName));
            }
        }

        /// <summary>
        /// Only message flows are re-anchored. The other known kinds keep their path, and an
        /// unknown kind throws ArgumentOutOfRangeException. Both ends must resolve to Container
        /// elements, and both paths need at least two points, or nothing changes.
        /// </summary>
        private void AdaptToNodeSize(PRDiaEdge edge)
        {
            var myPath = CorrectedPath ?? Path;
            if (myPath == null)
                return;
            switch (Kind)
            {
                case EdgeType.MessageFlow:
                {
                    if (myPath.Count < 2 || OrigPath.Count < 2)
                        return;
                    var targetPresElements = ((ADClientAble) edge.Target).GetLogic<ADClientAble>();
                    if (!targetPresElements.Any())
                        return;
                    var targetPresElement = targetPresElements[0];
                    if (!(Dia.GetPres(targetPresElement) is Container targetContainer))
                        return;
                    var sourcePresElements = ((ADClientAble) edge.Source).GetLogic<ADClientAble>();
                    if (!sourcePresElements.Any())
                        return;
                    var sourcePresElement = sourcePresElements[0];
                    if (!(Dia.GetPres(sourcePresElement) is Container sourceContainer))
                        return;
                    // The end points of OrigPath, together with the containers' original bounds,
                    // give where each end was attached as a fraction of the container.
                    var targetPoint = OrigPath.Last();
                    var targetPoint2 = OrigPath.Skip(OrigPath.Count - 2).First();
                    var startPoint = OrigPath.First();
                    var startPoint2 = OrigPath.Skip(1).First();
                    var sourcePositon = sourceContainer.GetOrigPosition();
                    var sourceSize = sourceContainer.GetOrigSize();
                    var targetPosition = targetContainer.GetOrigPosition();
                    var targetSize = targetContainer.GetOrigSize();
                    var absPos = sourceContainer.GetAbsPosition();
                    var first = true;
                    var last = true;
                    // With only two points, just one end is re-anchored: the end on the container
                    // with the smaller original area. If the areas are equal, neither end is
                    // re-anchored and the path is rebuilt unchanged.
                    if (myPath.Count == 2)
                    {
                        first = sourceSize.Area < targetSize.Area;
                        last = sourceSize.Area > targetSize.Area;
                    }

                    var lastX = myPath.Last().X;
                    var lastY = myPath.Last().Y;
                    var preLastX = myPath.Skip(myPath.Count - 2).First().X;
                    var preLastY = myPath.Skip(myPath.Count - 2).First().Y;
                    var startX = myPath.First().X;
                    var startY = myPath.First().Y;
                    var secondX = myPath.Skip(1).First().X;
                    var secondY = myPath.Skip(1).First().Y;
                    if (last)
                    {
                        // Example: target original X 100 with width 200 and end X 250 gives relX
                        // 0.75. A corrected width of 300 with left and right extensions of 20 and
                        // 0 gives 20 + 0.75*280 = 230 past the target's absolute X. Subtracting
                        // the source's absolute X makes the point relative to the source, matching
                        // the frame set by CorrectRelativePosition.
                        var relX = (targetPoint.X - targetPosition.X) / targetSize.Width;
                        var relY = (targetPoint.Y - targetPosition.Y) / targetSize.Height;
                        if (!targetContainer.CorrectedPosition.HasValue)
                            return;
                        if (!targetContainer.CorrectedSize.HasValue)
                            return;


                        if (!targetContainer.CorrectedSize.HasValue)
                            return;
                        lastX = targetContainer.GetAbsPosition().X +
                                targetContainer.ExtensionLeft +
                                relX * (targetContainer.CorrectedSize.Value.Width -
                                        targetContainer.ExtensionLeft -
                                        targetContainer.ExtensionRight) - absPos.X;
                        lastY = targetContainer.GetAbsPosition().Y +
                                targetContainer.ExtensionTop +
                                relY * (targetContainer.CorrectedSize.Value.Height -
                                        targetContainer.ExtensionTop -
                                        targetContainer.ExtensionBottom) - absPos.Y;

                        // If the original last segment was vertical, the neighbouring point takes
                        // the new X so the segment stays vertical; otherwise the same applies to Y
                        // for a horizontal segment.
                        if (targetPoint2.X.IsEffectivelyEqual(targetPoint.X))
                            preLastX = lastX;
                        else if (targetPoint2.Y.IsEffectivelyEqual(targetPoint.Y))
                            preLastY = lastY;
                    }

                    if (first)
                    {
                        var relX = (startPoint.X - sourcePositon.X) / sourceSize.Width;
                        var relY = (startPoint.Y - sourcePositon.Y) / sourceSize.Height;

                        if (!sourceContainer.CorrectedSize.HasValue)
                            return;

                        if (!sourceContainer.CorrectedSize.HasValue)
                            return;

                        // The path is already relative to the source container, so the start needs
                        // no absolute offset, only the extension and the scaled fraction of the
                        // inner size.
                        startX = sourceContainer.ExtensionLeft +
                                 relX * (sourceContainer.CorrectedSize.Value.Width -
                                         sourceContainer.ExtensionLeft -
                                         sourceContainer.ExtensionRight);
                        startY = sourceContainer.ExtensionTop +
                                 relY * (sourceContainer.CorrectedSize.Value.Height -
                                         sourceContainer.ExtensionTop -
                                         sourceContainer.ExtensionBottom);

                        if (startPoint2.X.IsEffectivelyEqual(startPoint.X))
                            secondX = startX;
                        else if (startPoint2.Y.IsEffectivelyEqual(startPoint.Y))
                            secondY = startY;
                    }

                    var result = new List<Point>();

                    if (myPath.Count == 2)
                    {
                        if (first)
                        {
                            result.Add(new Point(startX, startY));
                            result.Add(new Point(secondX, secondY));
                        }
                        else
                        {
                            result.Add(new Point(preLastX, preLastY));
                            result.Add(new Point(lastX, lastY));
                        }
                    }
                    else if (myPath.Count == 3)
                    {
                        result.Add(new Point(startX, startY));
                        if (startX.IsEffectivelyEqual(secondX))
                            result.Add(new Point(secondX, preLastY));
                        else
                            result.Add(new Point(preLastX, secondY));
                        result.Add(new Point(lastX, lastY));
                    }
                    else if (myPath.Count > 3)
                    {
                        result.Add(new Point(startX, startY));
                        result.Add(new Point(secondX, secondY));
                        // Keeps the inner points unchanged. For example, six points keep indexes 2
                        // and 3. The penultimate point is then aligned with the second one when
                        // the original second and penultimate points shared an X or a Y.
                        result.AddRange(myPath.Skip(2).Take(myPath.Count - 4).Select(x => new Point(x.X, x.Y)));
                        if (targetPoint2.X.IsEffectivelyEqual(startPoint2.X))
                            preLastX = secondX;
                        else if (targetPoint2.Y.IsEffectivelyEqual(startPoint2.Y))
                            preLastY = secondY;
                        result.Add(new Point(preLastX, preLastY));
                        result.Add(new Point(lastX, lastY));
                    }

                    CorrectedPath = result;
                    break;
                }
                case EdgeType.SequenceFlow:
                    break;
                case EdgeType.DataAssociation:
                    break;
                case EdgeType.ArtifactAssociation:
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Subtracts the source container's original position less its left and top extensions from
        /// Path. Example: original position (100,50) with extensions 20 and 10 gives an offset of
        /// (80,40), so the point (150,70) becomes (70,30). OrigPath is not moved.
        /// </summary>
        private void CorrectRelativePosition(PRDiaEdge edge)
        {
            var sourcePresElements = ((ADClientAble) edge.Source).GetLogic<ADClientAble>();
            if (!sourcePresElements.Any())
                return;
            var sourcePresElement = sourcePresElements[0];
            if (!(Dia.GetPres(sourcePresElement) is Container sourceContainer))
                return;
            var origPosition = sourceContainer.GetOrigPosition();
            origPosition = origPosition.Move(-sourceContainer.ExtensionLeft,
                -sourceContainer.ExtensionTop);
            Move(origPosition, true);
        }

        /// <summary>
        /// Applies to sequence flows only. The first stage replaces the last two points when the
        /// target has corrected bounds. The end becomes the target's position relative to the
        /// owner, plus the original end offset inside the target scaled by the square root of the
        /// area ratio (area grown 4 times gives factor 2). A corner point before the end keeps the
        /// final segment axis-parallel when the old segment was within 10 units on one axis.
        /// </summary>
        private void CorrectDiagonal()
        {
            if (!EdgeType.SequenceFlow.Equals(Kind))
                return;
            var myPath = CorrectedPath ?? Path;
            if (myPath.Count < 2)
                return;
            var tempPath = new List<Point>();
            if (myPath.Count > 2)
            {
                if (Target?.CorrectedPosition != null &&
                    Target.CorrectedSize != null)
                {
                    foreach (var point in myPath.Take(myPath.Count - 2))
                    {
                        tempPath.Add(point);
                    }

                    var absPosTarget = Target.GetAbsPosition();
                    var absPosOwner = Owner.GetAbsPosition();

                    var lastTargetPos = absPosTarget.Move(-absPosOwner.X, -absPosOwner.Y);

                    var lastPoint = OrigPath.LastOrDefault();
                    var origPositionTarget = Target.GetOrigPosition();

                    var corrLastPoint = lastPoint.Move(-origPositionTarget.X, -origPositionTarget.Y);
                    var factor = Math.Sqrt(Target.GetSize().Area / Target.GetOrigSize().Area);

                    corrLastPoint = corrLastPoint.Scale(factor);

                    var preLast = myPath[myPath.Count - 2];
                    var secondLast = myPath[myPath.Count - 1];
                    if (Math.Abs(preLast.X - secondLast.X) <= 10)
                    {
                        secondLast = lastTargetPos;
                        secondLast = secondLast.Move(corrLastPoint);
                        tempPath.Add(new Point(secondLast.X, preLast.Y));
                        tempPath.Add(secondLast);
                    }
                    else if (Math.Abs(preLast.Y - secondLast.Y) <= 10)
                    {
                        secondLast = lastTargetPos;
                        secondLast = secondLast.Move(corrLastPoint);
                        tempPath.Add(new Point(preLast.X, secondLast.Y));
                        tempPath.Add(secondLast);
                    }
                    else
                    {
                        secondLast = lastTargetPos;
                        secondLast = secondLast.Move(corrLastPoint);
                        tempPath.Add(preLast);
                        tempPath.Add(secondLast);
                    }


                    myPath = tempPath;
                    tempPath = new List<Point>();
                }
            }

            // Drops each inner point whose segments to both neighbours differ by at least 10 units
            // on both axes. An end point compares with itself on one side, so it is kept.
            if (myPath.Count > 2)
            {
                for (var i = 0; i < myPath.Count; i++)
                {
                    var current = myPath[i];
                    var prev = current;
                    if (i > 0)
                        prev = myPath[i - 1];
                    var next = current;
                    if (i < myPath.Count - 1)
                        next = myPath[i + 1];
                    var isStraight = false;
                    if (Math.Abs(prev.X - current.X) >= 10 && Math.Abs(prev.Y - current.Y) >= 10 &&
                        Math.Abs(next.X - current.X) >= 10 && Math.Abs(next.Y - current.Y) >= 10)
                        isStraight = true;
                    if (!isStraight)
                        tempPath.Add(current);
                }

                myPath = tempPath;
                tempPath = new List<Point>();
            }

            // Replaces each remaining diagonal segment with an elbow. Example: (0,0) to (40,30)
            // moves right, so the points (20,0) and (20,30) are inserted. A leftward segment
            // splits at the middle Y instead. The last point compares with itself and is kept.
            for (var i = 0; i < myPath.Count; i++)
            {
                var point = myPath[i];
                var last = point;
                if (i < myPath.Count - 1)
                    last = myPath[i + 1];

                if (Math.Abs(last.X - point.X) >= 10 && Math.Abs(last.Y - point.Y) >= 10)
                {
                    double offset = 0;
                    if (last.X > point.X)
                    {
                        offset = (last.X + point.X) / 2;
                        tempPath.Add(point);
                        tempPath.Add(new Point(offset, point.Y));
                        tempPath.Add(new Point(offset, last.Y));
                    }
                    else
                    {
                        offset = (last.Y + point.Y) / 2;
                        tempPath.Add(point);
                        tempPath.Add(new Point(point.X, offset));
                        tempPath.Add(new Point(last.X, offset));
                    }
                }
                else
                {
                    tempPath.Add(point);
                }
            }

            // A coordinate whose value times 400 falls outside the 32-bit integer range, which is
            // roughly beyond plus or minus 5.37 million, is set to 0.
            for (var i = 0; i < tempPath.Count; i++)
            {
                var current = tempPath[i];
                if (Int32.MinValue > current.X * 400)
                    current.X = 0;
                if (Int32.MinValue > current.Y * 400)
                    current.Y = 0;
                if (Int32.MaxValue < current.X * 400)
                    current.X = 0;
                if (Int32.MaxValue < current.Y * 400)
                    current.Y = 0;
                tempPath[i] = current;
            }

            // Stored even when nothing changed, so a sequence flow with at least two points has a
            // CorrectedPath after this step.
            CorrectedPath = tempPath;
        }

        /// <summary>
        /// Sets the target element of the edge.
        /// </summary>
        public void SetTarget(PresElement target)
        {
            Target = target;
        }

        internal void Debug()
        {
            var element = OhLogic;
            var myPath = CorrectedPath ?? Path;
            foreach (var point in myPath)
            {
                var a = point.Equals(myPath.Last());
            }

            var b = myPath.Any();
            var c = IsTextSet;
        }
    }
}

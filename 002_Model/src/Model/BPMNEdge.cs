/*
 * Writes a BPMNEdge with its waypoints, label bounds and border color. ToDiaXml lets the base
 * create the element, then builds absolute boxes for the source and destination nodes by summing
 * positions up the node parent chain, shrinking task and sub-process nodes by a 20-unit inset.
 * Edge points are shifted by the source node's origin. The first and last points are moved onto
 * the source and destination borders by Intersect, which relies on XAxis, YAxis and IsInRange. An
 * edge without points gets two synthesized waypoints instead.
 */
using System;
using SOLNONEX.Innovator.API.icw2bpdia;
using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.API.icw2pres;
using SOLNONEX.Innovator.API.util;
using SOLNONEX.Innovator.Plugins.BPMNExport.Extensions;
using SOLNONEX.Innovator.Plugins.BPMNExport.Utilities;
using System.Globalization;
using System.Linq;
using System.Xml;
using Point = System.Windows.Point;

namespace SOLNONEX.Innovator.Plugins.BPMNExport.Model {
    internal class BPMNEdge : BPMNDiaElement {
        /// <summary>
        /// Axis-aligned box; Bottom is Y + Height, so Y grows toward the bottom. Intersect clips
        /// segments against it.
        /// </summary>
        private class Rect {
            public double Height { get; internal set; }
            public double Width { get; internal set; }
            public double X { get; internal set; }
            public double Y { get; internal set; }
            public double Top { get { return Y; } }
            public double Bottom { get { return Y + Height; } }
            public double Left { get { return X; } }
            public double Right { get { return X + Width; } }
        }

        /// <summary>
        /// Segment from (X1, Y1) to (X2, Y2); XAxis and YAxis treat it as an infinite line, and
        /// IsInRange limits results to the segment's bounding box.
        /// </summary>
        private class Line {
            public double X1;
            public double Y1;
            public double X2;
            public double Y2;
        }

        /// <summary>
        /// Tolerance for treating a segment as vertical or horizontal, and the minimum source width
        /// for clipping a note edge that has no waypoints.
        /// </summary>
        private const double EPSILON = 0.1;

        internal override string ElementTag {
            get { return "BPMNEdge"; }
        }

        protected override int SortLevel {
            get { return 10000; }
        }

        public BPMNEdge(ELElement ohElem) : base(ohElem) {
        }

        internal override XmlElement ToDiaXml(XmlDocument document, XmlElement root, ExtensionHandler handler) {
            // The base creates, appends and fills the element and its children; waypoints and the
            // label are appended after them.
            XmlElement elemSelf = base.ToDiaXml(document, root, handler);
            var oDiaEdge = MOh as PRDiaEdge;
            if (oDiaEdge == null) {
                return elemSelf;
            }
            ELElement oSource = Cache.Instance.Get(oDiaEdge, K_VW2.FROM);
            ELElement oDest = Cache.Instance.Get(oDiaEdge, K_VW2.TO);
            // Inset, in diagram units, applied to task and sub-process nodes before clipping.
            const double biasPoint = 20;
            var sourceRect = new Rect();
            var destRect = new Rect();
            var bias = new Point();

            var oParent = Cache.Instance.Get(oDiaEdge, K_VW2.PARENT) as ELContainerAble;
            // An edge nested in a node measures against that node's parent diagram. If that is not
            // a PRDia, or there is no container, the element is returned without waypoints.
            if (oParent is PRDiaNode) oParent = Cache.Instance.Get(oParent, K_VW2.PARENT_DIAGRAM) as PRDia;
            if (oParent == null) return elemSelf;

            var oSrcNode = oSource as PRDiaNode;
            if (oSrcNode != null) {
                var x = 0d;
                var y = 0d;
                // Adds the POSITION of the node and of each ancestor node until the diagram or a
                // non-node is reached. For example, a node at (10, 5) inside a node at (100, 200)
                // gives (110, 205).
                for (ELContainerAble ec = oSrcNode; !oParent.Equals(ec) && ec is PRDiaNode; ec = Cache.Instance.Get(ec, K_VW2.PARENT_ELEMENT) as ELContainerAble) {
                    var position = Cache.Instance.GetPoint(ec, K_CW2.POSITION);
                    double deltaX = position.X;
                    double deltaY = position.Y;
                    x += deltaX;
                    y += deltaY;
                }
                sourceRect.X = x;
                sourceRect.Y = y;
                var size = Cache.Instance.GetPoint(oSrcNode, K_CW2.SIZE);
                sourceRect.Width = size.X;
                sourceRect.Height = size.Y;

                // A task node loses 20 on every side: a 120 x 80 node at (110, 205) becomes an 80
                // x 40 box at (130, 225), and bias records the (20, 20) shift.
                if (oSrcNode is BPDiaTaskNode) {
                    sourceRect.Height -= 2 * biasPoint;
                    sourceRect.Width -= 2 * biasPoint;
                    bias = new Point(biasPoint, biasPoint);
                }
                // A sub-process node is inset on the left, right and bottom only, so bias is (20,
                // 0) and the top edge stays where it was.
                if (oSrcNode is BPDiaSubProcessNode) {
                    sourceRect.Height -= biasPoint;
                    sourceRect.Width -= 2 * biasPoint;
                    bias = new Point(biasPoint, 0);
                }
                sourceRect.X += bias.X;
                sourceRect.Y += bias.Y;
            }

            // The destination uses the same chain walk and insets, applied directly to X and Y; it
            // serves only as a clipping target, so no bias is kept for it.
            var oDestNode = oDest as PRDiaNode;
            if (oDestNode != null) {
                var x = 0d;
                var y = 0d;
                for (ELContainerAble ec = oDestNode; !oParent.Equals(ec) && ec is PRDiaNode; ec = Cache.Instance.Get(ec, K_VW2.PARENT_ELEMENT) as ELContainerAble) {
                    var position = Cache.Instance.GetPoint(ec, K_CW2.POSITION);
                    double deltaX = position.X;
                    double deltaY = position.Y;
                    x += deltaX;
                    y += deltaY;
                }
                destRect.X = x;
                destRect.Y = y;
                var size = Cache.Instance.GetPoint(oDestNode, K_CW2.SIZE);
                destRect.Width = size.X;
                destRect.Height = size.Y;

                if (oDestNode is BPDiaTaskNode) {
                    destRect.Height -= 2 * biasPoint;
                    destRect.Width -= 2 * biasPoint;
                    destRect.X += biasPoint;
                    destRect.Y += biasPoint;
                }
                if (oDestNode is BPDiaSubProcessNode) {
                    destRect.Height -= biasPoint;
                    destRect.Width -= 2 * biasPoint;
                    destRect.X += biasPoint;
                }
            }

            // These positions are relative. Each is offset by sourceRect minus bias, which is the
            // source node's absolute origin without the inset, or (0, 0) when the source is not a
            // node.
            var lPoints = oDiaEdge.GetEdgePositions;

            foreach (var pointAtt in lPoints) {
                double pointX = pointAtt.X + sourceRect.X - bias.X;
                double pointY = pointAtt.Y + sourceRect.Y - bias.Y;

                // The first point is replaced by the spot where the segment to the second point
                // crosses the source box. Matching is by coordinate value, so any point equal to
                // the first is handled the same way. A single point is never clipped.
                if (lPoints.FirstOrDefault().Equals(pointAtt) && lPoints.Count > 1) {
                    var line = new Line { X1 = pointX, Y1 = pointY, X2 = lPoints[1].X + sourceRect.X - bias.X, Y2 = lPoints[1].Y + sourceRect.Y - bias.Y };
                    Point intersect = Intersect(line, sourceRect);
                    pointX = intersect.X;
                    pointY = intersect.Y;
                }

                // The last point is moved onto the destination box along the segment from the
                // second-to-last point. With exactly two points, that segment starts at the first
                // point's unclipped position.
                if (lPoints.LastOrDefault().Equals(pointAtt) && lPoints.Count > 1) {
                    var line = new Line { X1 = pointX, Y1 = pointY, X2 = lPoints[lPoints.Count - 2].X + sourceRect.X - bias.X, Y2 = lPoints[lPoints.Count - 2].Y + sourceRect.Y - bias.Y };
                    Point intersect = Intersect(line, destRect);
                    pointX = intersect.X;
                    pointY = intersect.Y;
                }

                var elemWayPoint = document.CreateElement(Namespace.DI.Prefix, "waypoint", Namespace.DI.URI);
                // Coordinates use invariant culture with one or two decimals: 12.5 gives "12.5", 7
                // gives "7.0" and 3.14159 gives "3.14".
                elemWayPoint.SetAttribute("x", string.Format(CultureInfo.InvariantCulture, "{0:0.0#}", pointX));
                elemWayPoint.SetAttribute("y", string.Format(CultureInfo.InvariantCulture, "{0:0.0#}", pointY));

                elemSelf.AppendChild(elemWayPoint);
            }

            //this will connect the one diagram element without any waypoints, if both sides are set.
            //if not, a waypoint in the middle will be generated
            if (lPoints.Count == 0) {
                double x0 = 0;
                double y0 = 0;
                double x1 = 0;
                double y1 = 0;

                // A destination area above 1 means the destination is a sized node. Only a note
                // edge from a source wider than EPSILON then joins the two box centers and clips
                // that line against each box; any other edge here keeps both waypoints at (0, 0).
                if (Math.Abs(destRect.Height * destRect.Width) > 1) {
                    if (oDiaEdge is PRDiaNoteEdge && sourceRect.Width > EPSILON) {
                        var line = new Line { X1 = sourceRect.X + sourceRect.Width / 2, Y1 = sourceRect.Y + sourceRect.Height / 2, X2 = destRect.X + destRect.Width / 2, Y2 = destRect.Y + destRect.Height / 2 };
                        Point interesect = Intersect(line, sourceRect);
                        x0 = interesect.X;
                        y0 = interesect.Y;
                        Point intersection = Intersect(line, destRect);
                        x1 = intersection.X;
                        y1 = intersection.Y;
                    }
                } else {
                    // Otherwise the destination may be another edge. The second waypoint goes to
                    // its single point, to the midpoint of two points ((0, 0) and (100, 50) give
                    // (50, 25)), or to index (Count - 1) / 2, e.g. index 2 of 5 or index 1 of 4.
                    var representedEdge = oDest as PRDiaEdge;
                    if (representedEdge != null) {
                        var ePos = representedEdge.GetAbsoluteEdgePositions;
                        if (ePos.Count == 1) {
                            x1 = ePos[0].X;
                            y1 = ePos[0].Y;
                        } else if (ePos.Count == 2) {
                            x1 += (ePos[0].X + ePos[1].X) / 2;
                            y1 += (ePos[0].Y + ePos[1].Y) / 2;
                        } else if (ePos.Count > 2) {
                            int middle = (ePos.Count - 1) / 2;
                            x1 = ePos[middle].X;
                            y1 = ePos[middle].Y;
                        }

                        // For a note edge, the first waypoint is where the line from the source
                        // center toward that target leaves the source box; for other edges it
                        // stays (0, 0).
                        if (oDiaEdge is PRDiaNoteEdge) {
                            var line = new Line { X1 = sourceRect.X + sourceRect.Width / 2, Y1 = sourceRect.Y + sourceRect.Height / 2, X2 = x1, Y2 = y1 };
                            Point interesect = Intersect(line, sourceRect);
                            x0 = interesect.X;
                            y0 = interesect.Y;
                        }
                    }
                }

                // This branch always writes exactly two waypoints, even when both are still (0,
                // 0).
                var elemWayPoint0 = document.CreateElement(Namespace.DI.Prefix, "waypoint", Namespace.DI.URI);
                elemWayPoint0.SetAttribute("x", string.Format(CultureInfo.InvariantCulture, "{0:0.0#}", x0));
                elemWayPoint0.SetAttribute("y", string.Format(CultureInfo.InvariantCulture, "{0:0.0#}", y0));
                elemSelf.AppendChild(elemWayPoint0);

                var elemWayPoint1 = document.CreateElement(Namespace.DI.Prefix, "waypoint", Namespace.DI.URI);
                elemWayPoint1.SetAttribute("x", string.Format(CultureInfo.InvariantCulture, "{0:0.0#}", x1));
                elemWayPoint1.SetAttribute("y", string.Format(CultureInfo.InvariantCulture, "{0:0.0#}", y1));
                elemSelf.AppendChild(elemWayPoint1);
            }

            string strColor = Cache.Instance.Get(oDiaEdge, K_CW2.ATT_COLOR);
            // Colors longer than 8 characters keep the first character and the six characters
            // starting at index 3, so "#FF112233" becomes "#112233". Shorter values write no
            // border-color.
            if (!string.IsNullOrEmpty(strColor) && strColor.Length > 8) {
                strColor = strColor.Substring(0, 1) + strColor.Substring(3, 6);
                elemSelf.SetAttribute("border-color", Namespace.COLOR.URI, strColor);
            }

            var labelPs = Cache.Instance.GetPoint(oDiaEdge, K_CW2.TEXT_SIZE);
            // A label is written only when both text-size dimensions are positive. Its location is
            // offset by sourceRect's origin, which includes the inset for task and sub-process
            // sources.
            if (labelPs.X > 0 && labelPs.Y > 0) {
                var labelPoint = Cache.Instance.GetPoint(oDiaEdge, K_CW2.LOCATION);
                XmlElement elemLabel = document.CreateElement(Namespace.BPMNDI.Prefix, "BPMNLabel", Namespace.BPMNDI.URI);
                XmlElement elemBounds = document.CreateElement(Namespace.DC.Prefix, "Bounds", Namespace.DC.URI);
                elemBounds.SetAttribute("height", string.Format(CultureInfo.InvariantCulture, "{0:0.0#}", labelPs.Y));
                elemBounds.SetAttribute("width", string.Format(CultureInfo.InvariantCulture, "{0:0.0#}", labelPs.X));
                elemBounds.SetAttribute("x", string.Format(CultureInfo.InvariantCulture, "{0:0.0#}", labelPoint.X + sourceRect.X));
                elemBounds.SetAttribute("y", string.Format(CultureInfo.InvariantCulture, "{0:0.0#}", labelPoint.Y + sourceRect.Y));
                elemLabel.AppendChild(elemBounds);
                elemSelf.AppendChild(elemLabel);
            }

            return elemSelf;
        }

        /// <summary>
        /// Finds where the segment's line crosses each of the four sides. It returns the first
        /// candidate, in the order left, right, top, bottom, that lies inside rect and within the
        /// segment's bounding box, or (0, 0) if none does. For rect 0..100 by 0..50 and segment
        /// (50, 25)-(150, 25), left gives (0, 25), which is outside the segment's x range, so right
        /// gives (100, 25).
        /// </summary>
        private Point Intersect(Line line, Rect rect) {
            var result = new Point();

            var rectTop = new Point(0, rect.Top);
            var rectBottom = new Point(0, rect.Bottom);
            var rectRight = new Point(rect.Right, 0);
            var rectLeft = new Point(rect.Left, 0);

            rectTop.X = XAxis(line, rectTop.Y);
            rectBottom.X = XAxis(line, rectBottom.Y);
            rectRight.Y = YAxis(line, rectRight.X);
            rectLeft.Y = YAxis(line, rectLeft.X);

            //the left side has preference, because normally the edge points "into" the target
            //that's way we first check if the edge starts within the x dimensions of the target
            if (IsInRange(rect, line, rectLeft)) {
                result = rectLeft;
            } else if (IsInRange(rect, line, rectRight)) {
                result = rectRight;
            } else if (IsInRange(rect, line, rectTop)) {
                result = rectTop;
            } else if (IsInRange(rect, line, rectBottom)) {
                result = rectBottom;
            }

            return result;
        }

        /// <summary>
        /// Inclusive bounds check that accepts the two limits in either order.
        /// </summary>
        private bool IsInRange(double range1, double range2, double value) {
            double min = Math.Min(range1, range2);
            double max = Math.Max(range1, range2);

            return (min <= value) && (max >= value);
        }

        /// <summary>
        /// True only when the point lies inside rect, edges included, and inside the box spanned by
        /// the segment's endpoints.
        /// </summary>
        private bool IsInRange(Rect rect, Line line, Point point) {
            return IsInRange(rect.Top, rect.Bottom, point.Y) && IsInRange(rect.Left, rect.Right, point.X) && IsInRange(line.X1, line.X2, point.X) && IsInRange(line.Y1, line.Y2, point.Y);
        }

        /// <summary>
        /// Returns y on the line at x = c. A vertical line gives 0, so the left and right
        /// candidates pass only if y = 0 lies in both ranges; a horizontal line gives Y1. For the
        /// line (0, 0)-(10, 20): slope 2, intercept 0, and c = 5 gives 10.
        /// </summary>
        private static double YAxis(Line line, double c) {
            if (line == null) return 0;

            //vertical line
            if (Math.Abs(line.X1 - line.X2) < EPSILON) {
                return 0;
            }

            //horizontal line
            if (Math.Abs(line.Y1 - line.Y2) < EPSILON) {
                return line.Y1;
            }

            double m = (line.Y1 - line.Y2) / (line.X1 - line.X2);
            double b = line.Y1 - m * line.X1;
            double y = m * c + b;
            return y;
        }

        /// <summary>
        /// Returns x on the line at y = c, the inverse of YAxis: a vertical line gives X1 and a
        /// horizontal one gives 0. For the line (0, 0)-(10, 20), c = 10 gives (10 - 0) / 2 = 5.
        /// </summary>
        private static double XAxis(Line line, double c) {
            if (line == null) return 0;

            //vertical line
            if (Math.Abs(line.X1 - line.X2) < EPSILON) {
                return line.X1;
            }

            //horizontal line
            if (Math.Abs(line.Y1 - line.Y2) < EPSILON) {
                return 0;
            }

            double m = (line.Y1 - line.Y2) / (line.X1 - line.X2);
            double b = line.Y1 - m * line.X1;
            double x = (c - b) / m;
            return x;
        }
    }
}

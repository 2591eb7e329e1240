/*
 * Holds the geometry of a presentation element that owns child elements and derives it in three
 * layers: original coordinates read from BPMN shapes or planes by SetCoord, fixed own coordinates
 * from SetOwnCoord, and layout-corrected coordinates computed by CorrectSize and
 * CorrectChildrenPosition. When original coordinates are missing, GetOrigPosition and GetOrigSize
 * fill them in by copying from a chain of single-child owners (DeriveOriginalUp) or from the
 * bounding box of child containers (DeriveOriginalDown). GetSize and GetPosition prefer corrected,
 * then own coordinates, and otherwise span the non-edge children plus the margins that the
 * DetermineMargins hook sets. The correction methods do nothing until the child containers they
 * measure already carry a CorrectedSize, so children have to be corrected before their container.
 * Move, CorrectPosition and, when a matching diagram node is found, ToServer pass the call on to
 * the children.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SOLNONEX.Innovator.API.icw2bp;
using SOLNONEX.Innovator.API.icw2bpdia;
using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.API.icw2model;
using SOLNONEX.Innovator.API.icw2pres;
using SOLNONEX.Innovator.API.util;

namespace SOLNONEX.Innovator.Plugins.BPMNImport.Model.PresElement
{
    /// <summary>
    /// A container typically carries a number of child elements. A change by the user 
    /// in the position or size of its own size constitutes a change of its and all child 
    /// elements coordinates.
    /// A special kind of the containers is participant, which is the top most diagram
    /// element.
    /// </summary>
    internal abstract class Container : PresElement
    {
        #region Own attributes
        /// <summary>
        /// Set from the shape or plane in SetCoord; a plane always marks the container as expanded.
        /// </summary>
        protected bool IsExpanded = false;
        /// <summary>
        /// The coordinates of container can be set by its child processes
        /// </summary>
        internal bool IsMaster = false;
        /// <summary>
        /// The top margin of a container is a blank area or "border" along the top of a container.
        /// </summary>
        internal double MarginTop;
        /// <summary>
        /// The bottom margin of a container is a blank area or "border" along the bottom of a container
        /// </summary>
        internal double MarginBottom;
        /// <summary>
        /// The right margin of a container is a blank area or "border" along the right of a container
        /// </summary>
        internal double MarginRight;
        /// <summary>
        /// The left margin of a container is a blank area or "border" along the left of a container
        /// </summary>
        internal double MarginLeft;

        /// <summary>
        /// CorrectSize adds both extensions of an axis to the computed size. When
        /// CorrectChildrenPosition places a child, this container's ExtensionTop or ExtensionLeft
        /// is added and the child's own extension is subtracted.
        /// </summary>
        internal double ExtensionTop;
        internal double ExtensionBottom;
        internal double ExtensionLeft;
        internal double ExtensionRight;
        #endregion

        #region Own methods
        /// <summary>
        /// Prefers CorrectedSize, then OwnSize. Only without both is the size derived: the bounding
        /// box of all children except edges, grown by the left plus right and top plus bottom
        /// margins. Example: children at (10,20) sized 30x40 and at (50,10) sized 20x20 span 60x50;
        /// with every margin 10 the result is 80x70. DetermineMargins runs first so the margins
        /// added here are current.
        /// </summary>
        internal override Size GetSize()
        {
            DetermineMargins();
            if (CorrectedSize != null)
                return (Size)CorrectedSize;
            if (OwnSize != null)
                return (Size)OwnSize;
            // The right and bottom extents start at 0, so they never drop below 0. With no
            // non-edge children the derived size is just the sum of the margins.
            double maxPosX = 0, maxPosY = 0;

            foreach (var childObject in this.Children)
            {
                // Edges are skipped so connections do not widen the box.
                if (childObject is Edge)
                    continue;
                Point childPosition = childObject.GetPosition();
                Size childSize = childObject.GetSize();

                double rightCurrentChild = childPosition.X + childSize.Width;
                double bottomCurrentChild = childPosition.Y + childSize.Height;

                if (rightCurrentChild > maxPosX)
                {
                    maxPosX = rightCurrentChild;
                }

                if (bottomCurrentChild > maxPosY)
                {
                    maxPosY = bottomCurrentChild;
                }
            }

            // Seeding the minimum with the maximum extent lets any child's left or top edge lower
            // it.
            double minPosX = maxPosX;
            double minPosY = maxPosY;

            foreach (var childObject in Children)
            {
                if (childObject is Edge)
                    continue;
                Point childPosition = childObject.GetPosition();
                double posXCurrentChild = childPosition.X;
                double posYCurrentChild = childPosition.Y;

                if (posXCurrentChild < minPosX)
                {
                    minPosX = posXCurrentChild;
                }

                if (posYCurrentChild < minPosY)
                {
                    minPosY = posYCurrentChild;
                }
            }

            double width = maxPosX - minPosX;
            double height = maxPosY - minPosY;
            width = width + (MarginRight + MarginLeft);
            height = height + MarginTop + MarginBottom;
            return new Size(width, height);
        }

        /// <summary>
        /// Same precedence as GetSize. The derived case returns the top-left corner of the non-edge
        /// children's bounding box, moved outward by the left and top margins, so GetPosition and
        /// GetSize describe the same box. With the children from the GetSize example and margins of
        /// 10 the result is (0,0).
        /// </summary>
        internal override Point GetPosition()
        {
            DetermineMargins();
            if (CorrectedPosition != null)
                return (Point)CorrectedPosition;
            if (OwnPosition != null)
                return (Point) OwnPosition;
            double maxPositionX = 0;
            double maxPositionY = 0;

            foreach (var childObject in this.Children)
            {
                if (childObject is Edge)
                    continue;
                Point childPosition = childObject.GetPosition();
                Size childSize = childObject.GetSize();

                double rightCurrentChild = childPosition.X + childSize.Width;
                double bottomCurrentChild = childPosition.Y + childSize.Height;

                if (rightCurrentChild > maxPositionX)
                {
                    maxPositionX = rightCurrentChild;
                }

                if (bottomCurrentChild > maxPositionY)
                {
                    maxPositionY = bottomCurrentChild;
                }
            }

            // The maximum extents only seed the minimum search. With no non-edge children both
            // stay 0, and the result is (-MarginLeft, -MarginTop).
            double minPositionX = maxPositionX;
            double minPositionY = maxPositionY;

            foreach (var childObject in Children)
            {
                if (childObject is Edge)
                    continue;
                Point childPosition = childObject.GetPosition();
                double posXCurrentChild = childPosition.X;
                double posYCurrentChild = childPosition.Y;

                if (posXCurrentChild < minPositionX)
                {
                    minPositionX = posXCurrentChild;
                }

                if (posYCurrentChild < minPositionY)
                {
                    minPositionY = posYCurrentChild;
                }
            }

            double posX = minPositionX - MarginLeft;
            double posY = minPositionY - MarginTop;

            return new Point(posX, posY);
        }

        /// <summary>
        /// Returns the stored original position if there is one. Otherwise it tries to inherit from
        /// the owner chain and then to derive from child containers, falling back to (0,0) when
        /// neither yields a value. The derivation can also fill OrigSize as a side effect.
        /// </summary>
        internal override Point GetOrigPosition()
        {
            if (OrigPosition != null)
                return (Point)OrigPosition;
            DeriveOriginalUp();
            DeriveOriginalDown();
            return OrigPosition ?? new Point(0, 0);
        }

        /// <summary>
        /// Mirror of GetOrigPosition for the size, falling back to 0x0; both getters run the same
        /// derivation, so either call can fill both values.
        /// </summary>
        internal override Size GetOrigSize()
        {
            if (OrigSize != null)
                return (Size)OrigSize;
            DeriveOriginalUp();
            DeriveOriginalDown();
            return OrigSize ?? new Size(0, 0);
        }

        /// <summary>
        /// If the owner does still not have its coordinates the method is at first applied recursively on the owner
        /// and then its coordinates are transfered to the current child
        /// </summary>
        protected void DeriveOriginalUp()
        {
            if (Owner == null)
                return;
            // The owner is resolved first, so coordinates can pass down a whole chain of
            // single-child containers from the topmost one that has them.
            Owner.DeriveOriginalUp();
            // Coordinates are inherited only when the owner holds exactly one child container;
            // with several sibling containers the owner's box is not copied.
            if (Owner.Children.OfType<Container>().Count() != 1)// no use without pool is rejected
                return;
            // Values already present are never overwritten; only missing position or size is
            // filled from the owner.
            if ((Owner.OrigPosition != null) && (OrigPosition == null))
                OrigPosition = Owner.OrigPosition;
            if ((Owner.OrigSize != null) && (OrigSize == null))
                OrigSize = Owner.OrigSize;
        }

        /// <summary>
        /// This method recursively determines position and size for all children which doesn't have their own coordinates
        /// and afterwards it calculates position and size of the owner
        /// </summary>
        protected void DeriveOriginalDown()
        {
            // Child containers are derived first, so their original boxes exist before this
            // container's box is computed from them.
            var listChildContainer = Children.OfType<Container>().ToList();
            foreach (var childContainer in listChildContainer)
            {
                childContainer.DeriveOriginalDown();
            }

            var firstChildContainer = listChildContainer.FirstOrDefault();
            if (firstChildContainer == null)
                return;
            // The bounds are seeded with the first child container's original position, which may
            // itself be derived by this call. Its width and height are added in the loop below.
            double top = firstChildContainer.GetOrigPosition().Y;
            double right = firstChildContainer.GetOrigPosition().X;
            double bottom = firstChildContainer.GetOrigPosition().Y;
            double left = firstChildContainer.GetOrigPosition().X;
            foreach (var childContainer in listChildContainer)
            {
                // Child containers still lacking an original size or position are left out of the
                // bounding box.
                if (childContainer.OrigSize == null)
                    continue;
                if (childContainer.OrigPosition == null)
                    continue;
                Size childSize = childContainer.GetOrigSize();
                Point childPosition = childContainer.GetOrigPosition();
                if (right < childPosition.X + childSize.Width)
                    right = childPosition.X + childSize.Width;
                if (bottom < childPosition.Y + childSize.Height)
                    bottom = childPosition.Y + childSize.Height;
                if (left > childPosition.X)
                    left = childPosition.X;
                if (top > childPosition.Y)
                    top = childPosition.Y;
            }
            // Inheriting from a single-child owner takes priority over the children's bounding
            // box, because the ??= assignments below only fill what is still null.
            if ((OrigSize == null) || (OrigPosition == null))
                DeriveOriginalUp();
            // Example: child containers at (10,20) sized 30x40 and at (50,5) sized 20x10 give
            // position (10,5) and size 60x55.
            OrigSize ??= new Size(right - left, bottom - top);
            OrigPosition ??= new Point(left, top);
        }

        /// <summary>
        /// Truncates toward zero rather than rounding, so 12.7 becomes 12 and -3.4 becomes -3. Only
        /// the returned copy is truncated; TextPosition keeps its value.
        /// </summary>
        internal override Point GetTextPosition()
        {
            Point p = new Point(TextPosition.X, TextPosition.Y);
            p.X = Math.Truncate(p.X);
            p.Y = Math.Truncate(p.Y);
            return p;
        }

        /// <summary>
        /// Same truncation toward zero as GetTextPosition, applied to a copy of TextSize.
        /// </summary>
        internal override Size GetTextSize()
        {
            
            Size newTextSize = new Size(TextSize.Width, TextSize.Height);
            newTextSize.Width = Math.Truncate(newTextSize.Width);
            newTextSize.Height = Math.Truncate(newTextSize.Height);
            return newTextSize;
        }

        // automatically layout-corrected positions will conceptually have a minimum spacing beyond the largest element of the
        // current container, i.e. the actual available editing space is smaller
        // invoked on creation of corrections
        protected virtual void DetermineMargins()
        {
        }

        /// <summary>
        /// Moves every child recursively, then the text position, by the offset or by its negation
        /// when opposite is true. The container's own stored coordinates are not changed here, so a
        /// container whose position is derived from its children follows them.
        /// </summary>
        internal override void Move(Point offset,
                                    bool opposite = false)
        {
            foreach (var child in Children)
            {
                child.Move(offset, opposite);
            }
            if (opposite)
            {
                TextPosition = TextPosition.Move(-offset.X, -offset.Y);
            }
            else
            {
                TextPosition = TextPosition.Move(offset.X, offset.Y);
            }
        }

        /// <summary>
        /// Computes CorrectedSize from the corrected boxes of child containers in two passes:
        /// horizontal for the width and vertical for the height. Each pass starts from defaults and
        /// minimums that depend on the kind of logic element (participant, process, lane or
        /// sub-process). Each pass ends by rounding up to a multiple of 10.
        /// </summary>
        internal override void CorrectSize()
        {
            // fix positions relative to the origin point, which may be off in prior steps (because original positions do not
            // have had the appropriate margins depending on their children)
            DetermineMargins();

            // Both lists start as the same list object; for a lane one of them is replaced below.
            List<Container> listChildContainerHorizontal, listChildContainerVertical;
            listChildContainerHorizontal = listChildContainerVertical = Children.OfType<Container>().ToList();
            // For a lane inside an owner, the axis matching IsHorizontal is measured over the
            // child containers of every lane of that owner, this lane included. Sibling lanes thus
            // share one extent on that axis, while the other axis uses only this lane's children.
            if ((OhLogic is BPLane) && (Owner != null)) // for lane childNode positions will be derived from embedded lanes
            {
                var tmpListChildNode = new List<Container>();
                foreach (var childLane in Owner.Children.OfType<Lane>())
                {
                    tmpListChildNode.AddRange(childLane.Children.OfType<Container>());
                }
                if ( IsHorizontal )
                    listChildContainerHorizontal = tmpListChildNode;
                else
                    listChildContainerVertical = tmpListChildNode;
            }
            // These early returns leave CorrectSize without effect until every listed child
            // container, for a lane including the other lanes' children, has a CorrectedSize.
            if (listChildContainerHorizontal.Exists(childContainer => childContainer.CorrectedSize == null))
                return;
            if (listChildContainerVertical.Exists(childContainer => childContainer.CorrectedSize == null))
                return;

            // True when any ancestor has more than one child. When false, the offset of the
            // left-most or top-most child is always subtracted from the result below.
            var isExternIndependentExpandable = false;
            Container tmpContainer;
            for (tmpContainer = Owner; tmpContainer != null; tmpContainer = tmpContainer.Owner)
            {
                if (tmpContainer.Children.Count > 1)
                {
                    isExternIndependentExpandable = true;
                    break;
                }
            }

            // Width and height start at 0. A kind matched by none of the branches below keeps 0
            // until the child-based computation.
            double width = 0;
            double height = 0;
            var firstChildContainer = listChildContainerHorizontal.FirstOrDefault();
            // A participant starts from its own size, if it has no corrected size yet, or from its
            // previous corrected size. This happens only when no descendant lane has an own size;
            // GetAncestorList returns descendants.
            if (OhLogic is BPParticipant)
            {
                if (!GetAncestorList().OfType<Lane>().Where(x => x.OwnSize != null).Any())
                {
                    if (CorrectedSize == null && OwnSize != null)
                    {
                        Size ownSizeTmp = (Size) OwnSize;
                        width = ownSizeTmp.Width;
                        height = ownSizeTmp.Height;
                    }
                    else if (CorrectedSize != null)
                    {
                        width = ((Size)CorrectedSize).Width;
                        height = ((Size)CorrectedSize).Height;
                    }
                }
                // Participants, processes and lanes get at least 120 by 100 here; a sub-process
                // gets at least 180 by 120.
                width = width < 120 ? 120 : width;
                height = height < 100 ? 100 : height;
            }
            else if (OhLogic is BPProcess)
            {
                // Only with automatic alignment, and only when no descendant lane has an own size,
                // does a process start from GetSize plus its margins.
                if (Dia.AutoAlign == true)
                {
                    if (!GetAncestorList().OfType<Lane>().Where(x => x.OwnSize != null).Any())
                    {
                        Size sizeTmp = GetSize();
                        width = sizeTmp.Width + MarginLeft + MarginRight;
                        height = sizeTmp.Height + MarginTop + MarginBottom;
                    }
                }
                width = width < 120 ? 120 : width;
                height = height < 100 ? 100 : height;
            }
            else if (OhLogic is BPLane)
            {
                // A lane starts from GetSize (corrected, own or child-derived) only when no
                // descendant container of any kind has an own size.
                if (!GetAncestorList().OfType<Container>().Where(x => x.OwnSize != null).Any())
                {
                    Size size = GetSize();
                    width = size.Width;
                    height = size.Height;
                }
                width = width < 120 ? 120 : width;
                height = height < 100 ? 100 : height;
            }
            else if (OhLogic is BPSubProcess)
            {
                width = width < 180 ? 180 : width;
                height = height < 120 ? 120 : height;
            }

            // derive the dimensions from the largest child element plus appropriate margins
            if (firstChildContainer != null)
            {
                // The first child seeds the left and right extents, using its corrected position
                // when present and its original one otherwise.
                Point checkPosition = firstChildContainer.CorrectedPosition ?? firstChildContainer.GetOrigPosition();
                double posX = checkPosition.X;
                // A non-task node that has own and corrected sizes but no corrected position is
                // shifted by half of (own width minus corrected width plus ExtensionLeft), which
                // centres the corrected box in the original one. Example: own width 60, corrected
                // width 36 and ExtensionLeft 0 move X by 12.
                if ((firstChildContainer is Node) && (!((Node)firstChildContainer).Kind.Equals(NodeType.Task)) &&
                    (firstChildContainer.OwnSize != null) && (firstChildContainer.CorrectedSize != null) &&
                    (firstChildContainer.CorrectedPosition == null))
                    posX += (((Size)firstChildContainer.OwnSize).Width - ((Size)firstChildContainer.CorrectedSize).Width
                             + firstChildContainer.ExtensionLeft) / 2;
                double right = posX;
                double left = right;
                bool isFirstPositionCorrected = true;
                foreach (var childContainer in listChildContainerHorizontal)
                {
                    if (childContainer.CorrectedSize == null)
                        continue;
                    // Boundary events do not widen the container.
                    if ((childContainer is Node) &&
                        (((Node)childContainer).Kind.Equals(NodeType.BoundaryEvent)))
                        continue;
                    if (childContainer.CorrectedPosition != null)
                        checkPosition = (Point)childContainer.CorrectedPosition;
                    else
                    {
                        // One child measured by its original position is enough to make the left
                        // offset be subtracted below.
                        isFirstPositionCorrected = false;
                        checkPosition = childContainer.GetOrigPosition();
                    }
                    posX = checkPosition.X;
                    if ((childContainer is Node) && (!((Node)childContainer).Kind.Equals(NodeType.Task)) &&
                        (childContainer.OwnSize != null) && (childContainer.CorrectedSize != null) &&
                        (childContainer.CorrectedPosition == null))
                        posX += (((Size) childContainer.OwnSize).Width - ((Size) childContainer.CorrectedSize).Width +
                                 childContainer.ExtensionLeft)/2;
                    if (childContainer.CorrectedSize != null && (right < posX + ((Size) childContainer.CorrectedSize).Width))
                        right = posX + ((Size) childContainer.CorrectedSize).Width;
                    if (left > posX)
                        left = posX;
                }

                // The width runs from 0 to the right-most child edge, plus both margins and both
                // extensions. Example: right edge 300 with margins of 20 each and no extensions
                // gives 340; when the subtraction below applies with left 40, the result is 300.
                width = right + MarginLeft + MarginRight + ExtensionLeft + ExtensionRight;
                if ((isFirstPositionCorrected == false) || (left < 0) || (isExternIndependentExpandable == false))// Negative positions cannot be handled by the diagram editor
                    width -= left;
                // A sub-process is held to at least 120 by 100 at this point. A lane never ends up
                // smaller than its own size in either dimension.
                if (OhLogic is BPSubProcess)
                {
                    width = width < 120 ? 120 : width;
                    height = height < 100 ? 100 : height;
                }

                if (OhLogic is BPLane)
                {
                    if (OwnSize != null)
                    {
                        if (height < ((Size)OwnSize).Height)
                            height = ((Size)OwnSize).Height;
                        if (width < ((Size)OwnSize).Width)
                            width = ((Size)OwnSize).Width;
                    }
                }

                // Rounds up to the next multiple of 10: a width of 123 gives 10 * Truncate(13.2) =
                // 130, while 120 stays 120. The height is rounded the same way in this pass.
                if (listChildContainerHorizontal.Any())
                {
                    width = 10 * Math.Truncate((width + 9) / 10);
                    height = 10 * Math.Truncate((height + 9) / 10);
                }
                else
                {
                    width = 10 * Math.Truncate(width / 10);
                    height = 10 * Math.Truncate(height / 10);
                }
            }

            // The vertical pass repeats the steps for the height with the vertical list. The
            // participant branch keeps the larger of the current values and its own or corrected
            // size. The process and lane branches can overwrite both width and height with
            // GetSize-based values.
            firstChildContainer = listChildContainerVertical.FirstOrDefault();
            if (OhLogic is BPParticipant)
            {
                if (!GetAncestorList().OfType<Lane>().Where(x => x.OwnSize != null).Any())
                {
                    if (CorrectedSize == null && OwnSize != null)
                    {
                        Size ownSizeTmp = (Size) OwnSize;
                        width = ownSizeTmp.Width > width ? ownSizeTmp.Width : width;
                        height = ownSizeTmp.Height > height ? ownSizeTmp.Height : height;
                    }
                    else if (CorrectedSize != null)
                    {
                        width = ((Size)CorrectedSize).Width > width ? ((Size)CorrectedSize).Width : width;
                        height = ((Size)CorrectedSize).Height > height ? ((Size)CorrectedSize).Height : height;
                    }
                }

                width = width < 120 ? 120 : width;
                height = height < 100 ? 100 : height;
            }
            else if (OhLogic is BPProcess)
            {
                if (Dia.AutoAlign == true)
                {
                    if (!GetAncestorList().OfType<Lane>().Where(x => x.OwnSize != null).Any())
                    {
                        Size sizeTmp = GetSize();
                        width = sizeTmp.Width + MarginLeft + MarginRight;
                        height = sizeTmp.Height + MarginTop + MarginBottom;
                    }
                }
                width = width < 120 ? 120 : width;
                height = height < 100 ? 100 : height;
            }
            else if (OhLogic is BPLane)
            {
                if (!GetAncestorList().OfType<Container>().Where(x => x.OwnSize != null).Any())
                {
                    Size size = GetSize();
                    width = size.Width;
                    height = size.Height;
                }
                width = width < 120 ? 120 : width;
                height = height < 100 ? 100 : height;
            }
            else if (OhLogic is BPSubProcess)
            {
                width = width < 180 ? 180 : width;
                height = height < 120 ? 120 : height;
            }

            // derive the dimensions from the largest child element plus appropriate margins
            if (firstChildContainer != null)
            {
                Point checkPosition = firstChildContainer.CorrectedPosition ?? firstChildContainer.GetOrigPosition();
                double posY = checkPosition.Y;
                if ((firstChildContainer is Node) && (!((Node)firstChildContainer).Kind.Equals(NodeType.Task)) &&
                    (firstChildContainer.OwnSize != null) && (firstChildContainer.CorrectedSize != null) &&
                    (firstChildContainer.CorrectedPosition == null))
                    posY += (((Size)firstChildContainer.OwnSize).Height - ((Size)firstChildContainer.CorrectedSize).Height
                             + firstChildContainer.ExtensionTop)/2;
                double bottom = posY;
                double top = bottom;
                bool isFirstPositionCorrected = true;
                foreach (var childContainer in listChildContainerVertical)
                {
                    if (childContainer.CorrectedSize == null)
                        continue;
                    if ((childContainer is Node) &&
                        (((Node)childContainer).Kind.Equals(NodeType.BoundaryEvent)))
                        continue;
                    if (childContainer.CorrectedPosition != null)
                        checkPosition = (Point)childContainer.CorrectedPosition;
                    else
                    {
                        isFirstPositionCorrected = false;
                        checkPosition = childContainer.GetOrigPosition();
                    }
                    posY = checkPosition.Y;
                    if ((childContainer is Node) && (!((Node)childContainer).Kind.Equals(NodeType.Task)) &&
                        (childContainer.OwnSize != null) && (childContainer.CorrectedSize != null) &&
                        (childContainer.CorrectedPosition == null))
                        posY += (((Size)childContainer.OwnSize).Height - ((Size) childContainer.CorrectedSize).Height +
                                 childContainer.ExtensionTop)/2;
                    if (childContainer.CorrectedSize != null && (bottom < posY + ((Size)childContainer.CorrectedSize).Height))
                        bottom = posY + ((Size) childContainer.CorrectedSize).Height;
                    if (top > posY)
                        top = posY;
                }

                // The height runs from 0 to the lowest child edge, plus both vertical margins and
                // extensions. The top offset is then removed under the same three conditions as
                // the left offset in the width.
                height = bottom + MarginTop + MarginBottom + ExtensionBottom + ExtensionTop;
                if ((isFirstPositionCorrected == false) || (top < 0)|| (isExternIndependentExpandable == false))// Negative positions cannot be handled by the diagram editor
                    height -= top;
                // Here the sub-process minimum is 180 by 120.
                if (OhLogic is BPSubProcess)
                {
                    width = width < 180 ? 180 : width;
                    height = height < 120 ? 120 : height;
                }

                if (OhLogic is BPLane)
                {
                    if (OwnSize != null)
                    {
                        if (height < ((Size)OwnSize).Height)
                            height = ((Size)OwnSize).Height;
                        if (width < ((Size)OwnSize).Width)
                            width = ((Size)OwnSize).Width;
                    }
                }

                if (listChildContainerVertical.Any())
                {
                    width = 10 * Math.Truncate((width + 9) / 10);
                    height = 10 * Math.Truncate((height + 9) / 10);
                }
                else
                {
                    width = 10 * Math.Truncate(width / 10);
                    height = 10 * Math.Truncate(height / 10);
                }
            }

            // Stored even when the vertical list was empty; the height then keeps the value from
            // the kind defaults or the horizontal pass.
            CorrectedSize = new Size(width, height);

            // special case: exports and layout corrections
            if ((this is Lane) || (this is Participant))
            {
                // Lanes and participants also correct their children's positions now. If
                // CorrectedSize grew during that call, the larger value per dimension is kept.
                CorrectPosition();
                if (((Size)CorrectedSize).Width > width)
                    width = ((Size)CorrectedSize).Width;
                if (((Size)CorrectedSize).Height > height)
                    height = ((Size)CorrectedSize).Height;
                CorrectedSize = new Size(width, height);
            }
        }

        /// <summary>
        /// Recursively corrects the position of every child; nothing is assigned to the container
        /// itself by this method.
        /// </summary>
        internal override void CorrectPosition()
        {
            Children.ForEach(x => x.CorrectPosition());
        }

        /// <summary>
        /// Freezes the original coordinates, deriving them if needed, as own coordinates, which
        /// GetSize and GetPosition then prefer over child-derived values.
        /// </summary>
        internal void SetOwnCoord()
        {
            OwnPosition = new Point(GetOrigPosition().X, GetOrigPosition().Y);
            OwnSize = new Size(GetOrigSize().Width, GetOrigSize().Height);
            // Task nodes are shifted by (-20,-20) and their size is passed through Enlarge(40,
            // 40). Sub-processes are shifted 20 to the left and their size through Enlarge(40,
            // 20).
            if (OhLogic is BPTaskNode)
            {
                OwnPosition = ((Point)OwnPosition).Move(-20, -20);
                OwnSize = ((Size)OwnSize).Enlarge(40, 40);
            }
            if (OhLogic is BPSubProcess)
            {
                OwnPosition = ((Point)OwnPosition).Move(-20, 0);
                OwnSize = ((Size)OwnSize).Enlarge(40, 20);
            }
        }

        /// <summary>
        /// Takes original coordinates from BPMN diagram interchange data. The first shape sets
        /// them, and a later shape replaces them only if its area is strictly larger. Example: with
        /// a stored 100x50 box (area 5000), an 80x80 shape (6400) replaces it, and a 50x100 shape
        /// (5000) does not.
        /// </summary>
        internal override void SetCoord(BPMNModelElement bpmn)
        {
            base.SetCoord(bpmn);
            DIBPMNShape shape = bpmn as DIBPMNShape;
            if (shape != null)
            {
                if (OrigSize == null)
                {
                    OrigPosition = shape.Position;
                    OrigSize = shape.Size;
                    // Orientation and expansion are taken together with the coordinates, so they
                    // always come from the same shape.
                    IsHorizontal = shape.IsHorizontal;
                    IsExpanded = shape.IsExpanded;
                }
                else
                {
                    if (OrigSize.Value.Area >= shape.Size.Area)
                        return;
                    OrigPosition = shape.Position;
                    OrigSize = shape.Size;
                    IsHorizontal = shape.IsHorizontal;
                    IsExpanded = shape.IsExpanded;
                }
            }
            else
            {
                // Any other element that is not a plane is ignored. A plane always marks the
                // container as expanded, even when its coordinates are then skipped.
                DIBPMNPlane plane = bpmn as DIBPMNPlane;
                if (plane == null) return;
                IsExpanded = true;
                // a plane is empty if not referenced by a shape
                if (plane.Position.IsEffectivelyEqual(new Point(0, 0)) &&
                    plane.Size.IsEffectivelyEqual(new Size(0, 0))) return;
                // Unlike shapes, a non-empty plane overwrites existing original coordinates
                // regardless of area.
                OrigPosition = plane.Position;
                OrigSize = plane.Size;
            }
        }

        /// <summary>
        /// Exports the children, not the container itself. The target diagram comes from the given
        /// element only when it is a lane node or a process view node. Each child is then sent to
        /// the first presentation of this container's logic in that diagram. Without a diagram or a
        /// presentation nothing is exported.
        /// </summary>
        internal override void ToServer(PRPresElement presElement)
        {
            var parentDiagram = (presElement as BPDiaLaneNode)?.Diagram as BPDia ??
                        (presElement as BPDiaProcessViewNode)?.Diagram as BPDia;

            if (parentDiagram == null) return;
            List<PRDiaNode> list = parentDiagram.GetPresentationOfLogic<PRDiaNode>(OhLogic as MEModelElement);
            Debug();
            if (list.Any())
                Children.ForEach(x=>x.ToServer(list[0]));

        }

        /// <summary>
        /// Returns all descendants: first the direct children, then, for each child container in
        /// turn, that child's own list, recursively. The checks in CorrectSize rely on this to
        /// search the whole subtree.
        /// </summary>
        internal List<PresElement> GetAncestorList()
        {
            var returnList = new List<PresElement>();
            returnList.AddRange(Children);
            foreach (var childObject in Children)
            {
                if (childObject is Container childContainer)
                    returnList.AddRange(childContainer.GetAncestorList());
            }
            return returnList;
        }

        /// <summary>
        /// Assigns CorrectedPosition to each listed child container, so the top-most and left-most
        /// child edges, less their extensions, sit at this container's margin plus extension. The
        /// vertical pass runs first and keeps any existing corrected X or uses 0. The horizontal
        /// pass then keeps those Y values, so the order matters. Like CorrectSize, it does nothing
        /// until every listed child has a CorrectedSize.
        /// </summary>
        protected void CorrectChildrenPosition(List<Container> listChildContainerHorizontal, List<Container> listChildContainerVertical)
        {
            if (listChildContainerHorizontal.Exists(childContainer => childContainer.CorrectedSize == null))
                return;
            if (listChildContainerVertical.Exists(childContainer => childContainer.CorrectedSize == null))
                return;
            var offset= new Point(0, 0);
            bool isExtern = false;
            Container owner;
            // isExtern has the same meaning as in CorrectSize: some ancestor has more than one
            // child.
            for (owner = Owner; owner != null; owner = owner.Owner)
            {
                if (owner.Children.Count > 1)
                {
                    isExtern = true;
                    break;
                }
            }
            // The reference offset is then the original position of the nearest container, this
            // one or above, that has an own position. If none has one, the offset stays (0,0).
            if (isExtern)
            {
                for (owner = this; owner != null; owner = owner.Owner)
                {
                    if (owner.OwnPosition != null)
                        break;
                }
                if (owner != null)
                    offset = owner.GetOrigPosition();
            }

            #region vertical
            // An empty vertical list ends the method before the horizontal pass as well.
            var firstChildContainer = listChildContainerVertical.FirstOrDefault();
            if (firstChildContainer == null)
                return;
            Point checkPosition = firstChildContainer.GetOrigPosition();
            double posY = checkPosition.Y;
            if ((firstChildContainer is Node) && (!((Node)firstChildContainer).Kind.Equals(NodeType.Task)) &&
                    (firstChildContainer.OwnSize != null) && (firstChildContainer.CorrectedSize != null))
                posY += (((Size)firstChildContainer.OwnSize).Height - ((Size)firstChildContainer.CorrectedSize).Height
                            + firstChildContainer.ExtensionTop)/2;
            // top becomes the smallest child top edge minus that child's ExtensionTop. It includes
            // the same centring shift as in CorrectSize, here applied whether or not a corrected
            // position exists.
            double top = posY - firstChildContainer.ExtensionTop;
            double vertSubDelta = offset.Y - top;
            foreach (var childContainer in listChildContainerVertical)
            {
                if (childContainer.CorrectedSize == null)
                    continue;
                checkPosition = childContainer.GetOrigPosition();
                posY = checkPosition.Y;
                if ((childContainer is Node) && (!((Node)childContainer).Kind.Equals(NodeType.Task)) &&
                    (childContainer.OwnSize != null) && (childContainer.CorrectedSize != null))
                    posY += (((Size)childContainer.OwnSize).Height - ((Size)childContainer.CorrectedSize).Height +
                            childContainer.ExtensionTop)/2;
                if (top > posY - childContainer.ExtensionTop)
                {
                    top = posY - childContainer.ExtensionTop;
                    vertSubDelta = offset.Y - top;
                }
            }

            double minVertPos = MarginTop;
            foreach (var childContainer in listChildContainerVertical)
            {
                // Each child moves so that the top-most one lands at ExtensionTop + MarginTop of
                // this container. Example: with MarginTop 30 and no extensions or centring,
                // children at original Y 100 and 150 get 30 and 80.
                posY = childContainer.GetOrigPosition().Y - top + ExtensionTop + MarginTop - childContainer.ExtensionTop;
                // With isExtern, top cancels out, and the child is placed relative to the
                // reference offset instead. Example: offset Y 80, original Y 100 and MarginTop 30
                // give 50.
                if (isExtern)
                    posY -= vertSubDelta;
                if ((childContainer is Node) && (!((Node)childContainer).Kind.Equals(NodeType.Task)) &&
                    (childContainer.OwnSize != null) && (childContainer.CorrectedSize != null))
                    posY += (((Size) childContainer.OwnSize).Height - ((Size) childContainer.CorrectedSize).Height +
                             childContainer.ExtensionTop)/2;
                // An existing corrected X is kept; otherwise 0 stands until the horizontal pass
                // sets X.
                double posX = 0;
                if (childContainer.CorrectedPosition != null)
                {
                    posX = ((Point)childContainer.CorrectedPosition).X;
                }
                if (posY < minVertPos)
                    minVertPos = posY;
                childContainer.CorrectedPosition = new Point(posX, posY);
            }

            // If a child would sit above the top margin, all children shift down by the same
            // amount, so the highest one sits exactly at MarginTop. Example: with MarginTop 30 and
            // a minimum of 10, every child moves down by 20.
            if (minVertPos < MarginTop) 
                foreach (var childContainer in listChildContainerVertical)
                {
                    double posX = 0; posY = 0;
                    if (childContainer.CorrectedPosition != null)
                    {
                        posX = ((Point) childContainer.CorrectedPosition).X;
                    }
                    if (childContainer.CorrectedPosition != null)
                    {
                        posY = ((Point) childContainer.CorrectedPosition).Y;
                    }
                    childContainer.CorrectedPosition = new Point(posX, posY - minVertPos + MarginTop);
                }
            #endregion

            #region horizontal
            // The horizontal pass mirrors the vertical one on X, using ExtensionLeft and
            // MarginLeft. It returns early on an empty horizontal list.
            firstChildContainer = listChildContainerHorizontal.FirstOrDefault();
            if (firstChildContainer == null)
                return;
            checkPosition = firstChildContainer.GetOrigPosition();
            double posX2 = checkPosition.X;
            if ((firstChildContainer is Node) && (!((Node)firstChildContainer).Kind.Equals(NodeType.Task)) &&
                    (firstChildContainer.OwnSize != null) && (firstChildContainer.CorrectedSize != null))
                posX2 += (((Size)firstChildContainer.OwnSize).Width - ((Size)firstChildContainer.CorrectedSize).Width
                            + firstChildContainer.ExtensionLeft)/2;
            double left = posX2 - firstChildContainer.ExtensionLeft;
            double horizSubDelta = offset.X - left;
            foreach (var childContainer in listChildContainerHorizontal)
            {
                if (childContainer.CorrectedSize == null)
                    continue;
                checkPosition = childContainer.GetOrigPosition();
                posX2 = checkPosition.X;
                if ((childContainer is Node) && (!((Node)childContainer).Kind.Equals(NodeType.Task)) &&
                    (childContainer.OwnSize != null) && (childContainer.CorrectedSize != null))
                    posX2 += (((Size)childContainer.OwnSize).Width - ((Size)childContainer.CorrectedSize).Width +
                            childContainer.ExtensionLeft)/2;
                if (left > posX2 - childContainer.ExtensionLeft)
                {
                    left = posX2 - childContainer.ExtensionLeft;
                    horizSubDelta = offset.X - left;
                }
            }

            double minHorizPos = MarginLeft;
            foreach (var childContainer in listChildContainerHorizontal)
            {
                posX2 = childContainer.GetOrigPosition().X - left + ExtensionLeft + MarginLeft - childContainer.ExtensionLeft;
                if (isExtern)
                    posX2 -= horizSubDelta;
                if ((childContainer is Node) && (!((Node)childContainer).Kind.Equals(NodeType.Task)) &&
                    (childContainer.OwnSize != null) && (childContainer.CorrectedSize != null))
                    posX2 += (((Size)childContainer.OwnSize).Width - ((Size)childContainer.CorrectedSize).Width +
                            childContainer.ExtensionLeft)/2;
                // The Y just set by the vertical pass is carried over, so only X changes here.
                double posY2 = 0;
                if (childContainer.CorrectedPosition != null)
                {
                    posY2 = ((Point)childContainer.CorrectedPosition).Y;
                }
                if (posX2 < minHorizPos)
                    minHorizPos = posX2;
                childContainer.CorrectedPosition = new Point(posX2, posY2);
            }

            // Same shift as vertically, so no child ends up left of MarginLeft.
            if (minHorizPos < MarginLeft)
                foreach (var childContainer in listChildContainerHorizontal)
                {
                    double posX = 0; posY = 0;
                    if (childContainer.CorrectedPosition != null)
                    {
                        posX = ((Point)childContainer.CorrectedPosition).X;
                    }
                    if (childContainer.CorrectedPosition != null)
                    {
                        posY = ((Point)childContainer.CorrectedPosition).Y;
                    }
                    childContainer.CorrectedPosition = new Point(posX - minHorizPos + MarginLeft, posY);
                }
            #endregion
        }

        /// <summary>
        /// Scales only the original coordinates; null values stay null, and own and corrected
        /// coordinates are left as they are.
        /// </summary>
        internal override void Scale(double factor)
        {
            OrigPosition = OrigPosition?.Scale(factor);
            OrigSize = OrigSize?.Enlarge(factor);
        }
        #endregion

        #region Own Properties
        // Interim Logic for size/position determination
        internal List<PresElement> Children = new List<PresElement>();
        
        /// <summary>
        /// Set from the BPMN shape in SetCoord. For a lane, CorrectSize uses it to choose which
        /// axis is measured across all sibling lanes.
        /// </summary>
        internal bool IsHorizontal = true;

        #endregion
    }
}

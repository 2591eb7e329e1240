/*
 * Holds the bounds of an imported diagram shape and writes it to the server diagram as a comment
 * node. SetCoord takes the original position and size from a DIBPMNShape, and Scale may rescale
 * them. CorrectSize and CorrectPosition then fill in the corrected values. CorrectPosition anchors
 * the note to its nearest container, so that when the container is laid out again the note keeps
 * its offset from it. The Get methods prefer corrected values and fall back to the original ones.
 * ToServer reuses an existing presentation of the logic element or creates a new one at the
 * corrected position and size.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SOLNONEX.Innovator.API.icw2bpdia;
using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.API.icw2meta;
using SOLNONEX.Innovator.API.icw2model;
using SOLNONEX.Innovator.API.icw2pres;
using SOLNONEX.Innovator.API.srv;
using SOLNONEX.Innovator.API.util;
using SOLNONEX.Innovator.Plugins.BPMNImport.Utilities;

namespace SOLNONEX.Innovator.Plugins.BPMNImport.Model.PresElement
{
    internal class Note : PresElement
    {
        #region Public Methods

        /// <summary>
        /// Before CorrectSize has run, this falls back to the original size, or to an empty size
        /// when no shape was read.
        /// </summary>
        internal override Size GetSize()
        {
            // ReSharper disable once PossibleInvalidOperationException
            return CorrectedSize != null ? CorrectedSize.Value : GetOrigSize();
        }

        internal override Size GetOrigSize()
        {
            // ReSharper disable once PossibleInvalidOperationException
            return OrigSize != null ? OrigSize.Value : new Size();
        }

        internal override Point GetPosition()
        {
            // ReSharper disable once PossibleInvalidOperationException
            return CorrectedPosition != null ? CorrectedPosition.Value : GetOrigPosition();
        }

        internal override Point GetOrigPosition()
        {
            // ReSharper disable once PossibleInvalidOperationException
            return OrigPosition != null ? OrigPosition.Value : new Point();
        }

        /// <summary>
        /// Unlike GetPosition, this falls back to OwnPosition rather than OrigPosition, so it
        /// yields an empty point until CorrectPosition or SetOwnCoord has set one.
        /// </summary>
        internal override Point GetAbsPosition()
        {
            // ReSharper disable PossibleInvalidOperationException
            if (CorrectedPosition != null)
            {
                return CorrectedPosition.Value;
            }

            return OwnPosition != null ? OwnPosition.Value : new Point();
            // ReSharper restore PossibleInvalidOperationException
        }

        /// <summary>
        /// Only a position that has already been corrected is shifted, so calling this before
        /// CorrectPosition does nothing. With opposite set, the offset is subtracted, so a second
        /// call with opposite undoes the first.
        /// </summary>
        internal override void Move(Point offset, bool opposite = false)
        {
            if (CorrectedPosition == null)
            {
                return;
            }

            CorrectedPosition = opposite
                ? CorrectedPosition.Value.Move(-offset.X, -offset.Y)
                : CorrectedPosition.Value.Move(offset.X, offset.Y);
        }

        /// <summary>
        /// Notes keep their original size, and a corrected size that is already set is never
        /// overwritten.
        /// </summary>
        internal override void CorrectSize()
        {
            if (CorrectedSize != null)
            {
                return;
            }

            CorrectedSize = GetOrigSize();
        }

        internal override void CorrectPosition()
        {
            // The candidate containers come from the ancestor list of the diagram root, which
            // gives nothing to anchor against when there is no root.
            if (Dia.DetermineRoot() == null)
            {
                return;
            }

            var preselements = Dia.DetermineRoot().GetAncestorList().OfType<Container>();

            var note = new Utilities.Rect(GetOrigPosition(), GetOrigSize());
            Tuple<Container, double> distance = null;

            foreach (var container in preselements)
            {
                var block = new Utilities.Rect(container.GetOrigPosition(), container.GetOrigSize());

                // Containers smaller than 5 by 5 and containers without their own bounds are
                // skipped, so they can never become the anchor.
                if (block.GetSize().IsEffectivelySmaller(new Size(5, 5)))
                {
                    continue;
                }

                if (container.OwnPosition == null || container.OwnSize == null)
                {
                    continue;
                }

                var rect = new Utilities.Rect(container.GetOrigPosition(), container.GetOrigSize());

                double d = note.Distance(rect);

                // Only containers at distance 1 or more are considered, so a container that
                // touches or overlaps the note is never chosen. Lanes get a penalty of 50, so a
                // pool or task at 60 wins over a lane at 20, whose distance becomes 70.
                if (d >= 1)
                {
                    if (container is Lane)
                    {
                        d += 50;
                    }

                    // Strict comparison keeps the first container seen when two have equal
                    // distances.
                    if (distance == null || distance.Item2 > d)
                    {
                        distance = new Tuple<Container, double>(container, d);
                    }
                }
            }

            if (distance == null)
            {
                return;
            }

            // relatives
            var blockPos = distance.Item1.GetOrigPosition();
            var blockSize = distance.Item1.GetOrigSize();
            var blockRect = new Utilities.Rect(blockPos, blockSize);
            var blockAbsPos = distance.Item1.GetAbsPosition();
            var blockSizeAll = distance.Item1.GetSize();

            // compose
            var noteOrigPos = GetOrigPosition();
            var noteOrigSize = GetOrigSize();
            // The note's offset from the container's original top-left corner is scaled and added
            // to the container's absolute position. For example, a note at (300,50), a container
            // at (100,40) and a scale of 1 give an offset of (200,10). With the container now at
            // (120,60), the note lands at (320,70).
            var rel = noteOrigPos.Move(-blockRect.Left, -blockRect.Top);
            var scale = Dia.Factory.Model.ScalingFactor / 100;
            rel = rel.Scale(scale);
            var final = blockAbsPos.Move(rel.X, rel.Y);

            // A note right of the container moves by the container's width growth, excluding the
            // side extensions. An original width of 150 and a new width of 250 with no extensions
            // shift it 100 to the right. The same applies vertically in the next block.
            if (note.Left > blockRect.Right)
            {
                final = final.Move(-blockRect.Width, 0);
                final = final.Move(blockSizeAll.Width - distance.Item1.ExtensionLeft - distance.Item1.ExtensionRight, 0);
            }

            if (note.Top > blockRect.Bottom)
            {
                final = final.Move(0, -blockRect.Height);
                final = final.Move(0, blockSizeAll.Height - distance.Item1.ExtensionBottom - distance.Item1.ExtensionTop);
            }

            // center
            var noteX = final.X + noteOrigSize.Width / 2;
            var noteY = final.Y + noteOrigSize.Height / 2;
            var centerX = blockAbsPos.X + blockSizeAll.Width / 2;
            var centerY = blockAbsPos.Y + blockSizeAll.Height / 2;

            // When the note sits within 20 of the container's bottom or top edge, it is pushed 20
            // further away from the container's top. For example, with the container top at 60, a
            // height of 100 and no bottom extension, Y 170 is within 10 of the bottom edge and
            // becomes 190. When final.Y equals the container top, Sign returns 0 and nothing
            // moves.
            if (Math.Abs(noteX - centerX) < Math.Max(noteOrigSize.Width / 2, blockSizeAll.Width / 2))
            {
                if (Math.Abs(final.Y - blockAbsPos.Y - blockSizeAll.Height + distance.Item1.ExtensionBottom) < 20 ||
                    Math.Abs(final.Y + noteOrigSize.Height - blockAbsPos.Y - distance.Item1.ExtensionTop) < 20)
                {
                    final.Y += 20 * Math.Sign(final.Y - blockAbsPos.Y);
                }
            }

            // This is the same 20-unit push as above, applied horizontally to a note that lies
            // beside the container's left or right edge.
            if (Math.Abs(noteY - centerY) < Math.Max(noteOrigSize.Height / 2, blockSizeAll.Height / 2))
            {
                if (Math.Abs(final.X - blockAbsPos.X - blockSizeAll.Width + distance.Item1.ExtensionRight) < 20 ||
                    Math.Abs(final.X + noteOrigSize.Width - blockAbsPos.X - distance.Item1.ExtensionLeft) < 20)
                {
                    final.X += 20 * Math.Sign(final.X - blockAbsPos.X);
                }
            }

            // update
            CorrectedPosition = final;
        }

        /// <summary>
        /// A note has no separate text box, so its text offset is zero and its text size is empty.
        /// </summary>
        internal override Point GetTextPosition()
        {
            return new Point(0, 0);
        }

        internal override Size GetTextSize()
        {
            return new Size();
        }

        internal override void SetCoord(BPMNModelElement bpmn)
        {
            base.SetCoord(bpmn);

            // Only shape elements carry bounds, so other BPMN elements keep whatever the base
            // class set.
            var shape = bpmn as DIBPMNShape;

            if (shape == null)
            {
                return;
            }

            OrigPosition = shape.Position;
            OrigSize = shape.Size;
        }

        /// <summary>
        /// This stores the original bounds as the note's own bounds, which GetAbsPosition uses when
        /// no corrected position exists.
        /// </summary>
        internal void SetOwnCoord()
        {
            OwnPosition = new Point(GetOrigPosition().X, GetOrigPosition().Y);
            OwnSize = new Size(GetOrigSize().Width, GetOrigSize().Height);
        }

        internal override void ToServer(PRPresElement presElement)
        {
            // check if valid presEl as parent is available
            // could happen if parent node fails to import, despite error handling
            BPDia bpdiaP = null;

            // A parent diagram is taken only from these six node types. For any other parent,
            // bpdiaP stays null and the note is not written.
            var collaborationNode = presElement as BPDiaCollaborationViewNode;
            var participantNode = presElement as BPDiaParticipantNode;
            var processNode = presElement as BPDiaProcessViewNode;
            var laneNode = presElement as BPDiaLaneNode;
            var subProcessNode = presElement as BPDiaSubProcessNode;
            var taskNode = presElement as BPDiaTaskNode;

            if (collaborationNode != null)
            {
                bpdiaP = ((PRDiaNode)presElement).Diagram as BPDia;
            }
            else if (participantNode != null)
            {
                bpdiaP = ((PRDiaNode)presElement).Diagram as BPDia;
            }
            else if (processNode != null)
            {
                bpdiaP = ((PRDiaNode)presElement).Diagram as BPDia;
            }
            else if (laneNode != null)
            {
                bpdiaP = ((PRDiaNode)presElement).Diagram as BPDia;
            }
            else if (subProcessNode != null)
            {
                bpdiaP = ((PRDiaNode)presElement).Diagram as BPDia;
            }
            else if (taskNode != null)
            {
                bpdiaP = ((PRDiaNode)presElement).Diagram as BPDia;
            }

            if (bpdiaP == null)
            {
                return;
            }

            var boundOhList = new List<ADClientAble> { OhLogic as ADClientAble };
            var c = GetPosition();

            var preselements = bpdiaP.GetPresentationOfLogic<PRDiaNode>(OhLogic as MEModelElement);
            Debug();

            // A new note node is created only when the logic element has no presentation on this
            // diagram yet. Otherwise the first existing one is reused and only its coordinates are
            // updated.
            if (!preselements.Any())
            {
                try
                {
                    preselements = bpdiaP.AddDiaNodes(
                        typeof(MEComment),
                        typeof(PRDiaNote),
                        boundOhList,
                        c,
                        GetSize().ToPoint(),
                        new Point(0, 0));

                    if (preselements.Any())
                    {
                        // When AddDiaNodes returns no nodes, OhContent stays unset and the text
                        // coordinates are not written.
                        OhContent = preselements[0];
                        ServerTextCoord();
                    }
                }
                catch (SrvErrorException)
                {
                    var comment = OhLogic as MEComment;
                    Dia.Factory.LogWarning(
                        comment,
                        string.Format(
                            NlsBPMNImport.DiaNoComment,
                            comment?.Body,
                            bpdiaP.DisplayName));
                }
            }
            else
            {
                OhContent = preselements[0];
                ServerCoord();
                ServerTextCoord();
            }
        }

        /// <summary>
        /// This rescales only the original bounds, so corrected values derived earlier are
        /// unaffected. Null bounds stay null.
        /// </summary>
        internal override void Scale(double factor)
        {
            OrigPosition = OrigPosition?.Scale(factor);
            OrigSize = OrigSize?.Enlarge(factor);
        }

        #endregion
    }
}

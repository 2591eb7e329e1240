using System;
using System.Linq;
using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.API.icw2meta;
using SOLNONEX.Innovator.API.icw2pres;
using SOLNONEX.Innovator.API.util;
using SOLNONEX.Innovator.API.icw2bpdia;
using SOLNONEX.Innovator.API.icw2bp;
using SOLNONEX.Innovator.API.icw2model;
using System.Collections.Generic;

namespace SOLNONEX.Innovator.Plugins.BPMNImport.Model.PresElement
{
    /// <summary>
    /// Class Collaboration.
    /// </summary>
    /// <seealso cref="Container" />
    internal class Collaboration : Container
    {
        /// <summary>
        /// Moves and child elements in a given direction.
        /// </summary>
        /// <param name="offset">The moving point</param>
        /// <param name="opposite">Direction of moving.</param>
        internal override void Move(Point offset, bool opposite = false)
        {
            // Without an own position only the children and the text are moved. With opposite set
            // the offset is negated: (5, 3) moves by (-5, -3).
            if (OwnPosition != null)
            {
                OwnPosition = opposite ? ((Point)OwnPosition).Move(-offset.X, -offset.Y) : ((Point)OwnPosition).Move(offset.X, offset.Y);
            }
            foreach (var child in Children)
            {
                child.Move(offset, opposite);
            }
            TextPosition = opposite ? TextPosition.Move(-offset.X, -offset.Y) : TextPosition.Move(offset.X, offset.Y);
        }

        /// <summary>
        /// Determines the inside margins of the element.
        /// </summary>
        protected override void DetermineMargins()
        {
            // The 40-unit margin is on the left when horizontal and on top when vertical; the
            // remaining sides get 10.
            if (IsHorizontal)
            {
                MarginLeft = 40;
                MarginTop = 10;
                MarginRight = 10; //40 fix for first participant, General fix for nodes
                MarginBottom = 10;
            }
            else
            {
                MarginLeft = 10;
                MarginTop = 40;
                MarginRight = 10;
                MarginBottom = 10;
            }
        }

        /// <summary>
        /// Corrects the position.
        /// </summary>
        /// <remarks>
        /// This function is called multiple times on the same element. This means, that the parent and the element need to be
        /// "moved" together. Example: The pool is moved to a certain direction and the nested processes follow. If the position of the
        /// pool is corrected in a second step, it can be that the nested process is also corrected. Because of this situation the parents are
        /// corrected six times to make the settling correctly.
        /// </remarks>
        internal override void CorrectPosition()
        {
            List<Container> ancestors = GetAncestorList().OfType<Container>().ToList();
            var i = 0;

            // Always six passes, whether or not positions still change.
            do
            {
                //Prevent parents from which the children are not contained in its bounds
                foreach (var ancestor in ancestors)
                {
                    ancestor.CorrectPosition();
                }

                i++;
            }
            while (i < 6);

            // This element's own correction runs only after the listed containers have settled.
            base.CorrectPosition();

            var correctedX = 0.0;
            var correctedY = 0.0;
            var hasSetX = false;
            var hasSetY = false;

            // Takes the smallest X and smallest Y independently over participants with a corrected
            // position: (50, 200) and (120, 80) give (50, 80). The flags let the first value win
            // even above 0; with none set the result is (0, 0).
            List<Container> participants = ancestors.Where(x => x is Participant).ToList();

            foreach (var participant in participants)
            {
                if (participant.CorrectedPosition != null && ((correctedX > ((Point)participant.CorrectedPosition).X) || !hasSetX))
                {
                    correctedX = ((Point)participant.CorrectedPosition).X;
                    hasSetX = true;
                }
                if (participant.CorrectedPosition != null && ((correctedY > ((Point)participant.CorrectedPosition).Y) || !hasSetY))
                {
                    correctedY = ((Point)participant.CorrectedPosition).Y;
                    hasSetY = true;
                }
            }

            CorrectedPosition = new Point(correctedX, correctedY);

            CorrectChildrenPosition(participants, participants);

            // Group artifacts are corrected only after the participants have been placed.
            List<Container> groups = ancestors.Where(x => ((x as Node)?.OhLogic) is BPGroupArtifact).ToList();

            foreach (var containerElem in groups)
            {
                containerElem.CorrectPosition();
            }

            // Start from this element's corrected position and lower it to any note lying further
            // left or up.
            correctedX = CorrectedPosition != null ? ((Point)CorrectedPosition).X : 0.0;
            correctedY = CorrectedPosition != null ? ((Point)CorrectedPosition).Y : 0.0;

            // Notes are taken from the whole list, not only from containers.
            List<PresElement> notes = GetAncestorList().Where(x => x is Note).ToList();

            foreach (var note in notes)
            {
                if (note.CorrectedPosition == null) continue;

                if (correctedX > ((Point)note.CorrectedPosition).X)
                {
                    correctedX = ((Point)note.CorrectedPosition).X;
                }

                if (correctedY > ((Point)note.CorrectedPosition).Y)
                {
                    correctedY = ((Point)note.CorrectedPosition).Y;
                }
            }

            // Shifts by the minimum so it lands on the origin: with (50, 80) and a note at (20,
            // 100), the delta is (-20, -80), this element goes to (30, 0) and the note to (0, 20).
            // Participants and groups are not shifted here.
            Point deltaPoint = new Point(-correctedX, -correctedY);
            CorrectedPosition = CorrectedPosition?.Move(deltaPoint);

            foreach (var note in notes)
            {
                if (note.CorrectedPosition != null)
                {
                    note.CorrectedPosition = ((Point) note.CorrectedPosition).Move(deltaPoint);
                }
            }
        }

        /// <summary>
        /// Builds the server representation of the presentation element.
        /// </summary>
        /// <param name="presElement">The pres element.</param>
        internal override void ToServer(PRPresElement presElement)
        {
            if (!(presElement is BPDia bpDia))
            {
                return;
            }

            foreach (var container in GetAncestorList().OfType<Process>())
            {
                var viewNode = (container.OhLogic as BPProcess)?.MasterProcessViewNode;
                if (viewNode != null)
                {
                    // XOR is true only when the orientations differ, so a view is toggled only on
                    // mismatch.
                    if (container.IsHorizontal ^ viewNode.Orientation.Equals(K_ORIENTATION.K_HORIZONTAL))
                    {
                        viewNode.ToggleOrientation();
                    }
                }
            }

            Debug();

            try
            {
                // If the node cannot be added, the error is logged and no children are added.
                OhContent = bpDia.AddDiaCollaborationViewNode(OhLogic as BPCollaboration, GetPosition(), GetSize().ToPoint());
            }
            catch (Exception)
            {
                Dia.Factory.LogError(bpDia, string.Format(NlsBPMNImport.DiaNoAdd, ((ELObject)OhLogic).MetaName, OhLogic.DisplayName));
                return;
            }

            ServerCoord();

            BPDiaCollaborationViewNode viewNodeCol = (BPDiaCollaborationViewNode)OhContent;

            // In a non-master view, participant nodes whose participant is not among the children
            // are removed; a failed delete is ignored.
            if (!viewNodeCol.IsMasterView)
            {
                foreach (var participantNode in viewNodeCol.GetOwnedParticipantNode())
                {
                    if (!Children.Select(x => x.OhLogic).Intersect(participantNode.GetLogic<BPParticipant>()).Any())
                    {
                        try
                        {
                            Dia.Factory.Delete(participantNode);
                        }
                        catch (Exception)
                        {
                            // Ignore
                        }
                    }
                }
            }

            if (IsHorizontal ^ viewNodeCol.Orientation.Equals(K_ORIENTATION.K_HORIZONTAL))
            {
                viewNodeCol.ToggleOrientation();
            }

            // Children are added after OhContent exists, since it is their container.
            foreach (var child in Children)
            {
                child.ToServer(OhContent);
            }

            // Delete presentation if empty and not a master
            if (!IsMaster)
            {
                foreach (var logic in bpDia.GetModelElementOfTransitiveOwnedPresentationElement<MEModelElement>())
                {
                    //if it is a BPElement
                    if (logic is ELContAsgnAble)
                    {
                        List<PRDiaNode> ohDiaNodes = presElement.GetPresentationOfLogic<PRDiaNode>(logic);

                        if (ohDiaNodes.Any())
                        {
                            // Only the first presentation of each element is examined.
                            PRDiaNode partNode = ohDiaNodes[0];

                            // Do not examine notes or subprocesses
                            if (partNode is PRDiaNote || partNode is BPDiaSubProcessNode)
                            {
                                continue;
                            }

                            //if size is zero, delete
                            if (partNode.Size.ToSize().Area < 1)
                            {
                                // The node is deleted only when some owner above it is a
                                // non-master process view; a node under a master view or none is
                                // kept, and the walk stops at the first match.
                                PRDiaNode parentProcess = partNode.Owner as PRDiaNode;

                                while (parentProcess != null)
                                {
                                    // Walk up the tree until we hit a process
                                    if (parentProcess is BPDiaProcessViewNode viewNode && !viewNode.IsMasterView)
                                    {
                                        Dia.Factory.Delete(partNode);
                                        break;
                                    }
                                    parentProcess = parentProcess.Owner as PRDiaNode;
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}

/*
 * Lays out imported pool shapes: each participant is a container that reserves 50 units on its
 * label side, passes moves on to its children, and writes itself to the server diagram.
 * CorrectPosition works on all participants that share one owner. It seeds their corrected
 * positions, pushes overlapping pairs apart until none overlap, and shifts the set so nothing lies
 * above or left of the owner's margins. It then snaps edges that were aligned in the original
 * diagram, and finally lets container children realign. SetLogic attaches the collaboration and
 * process presentations that ToServer later writes below this participant's own node.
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

namespace SOLNONEX.Innovator.Plugins.BPMNImport.Model.PresElement
{
   internal class Participant : Container
   {

      /// <summary>
      /// The 50-unit margin sits on the left for horizontal pools and on the top otherwise; the
      /// other three sides get no margin.
      /// </summary>
      protected override void DetermineMargins()
      {
         if (IsHorizontal)
         {
            MarginLeft = 50;
            MarginTop = 0;
            MarginRight = 0;
            MarginBottom = 0;
         }
         else
         {
            MarginLeft = 0;
            MarginTop = 50;
            MarginRight = 0;
            MarginBottom = 0;
         }
      }

      /// <summary>
      /// Two paths: with its own position set, the participant moves itself and shifts its non-edge
      /// children by a derived offset; without one, it adopts the position of a Process child.
      /// </summary>
      internal override void Move(Point offset, bool opposite = false)
      {
         if (OwnPosition.HasValue)
         {
            Point saveOwnPosition = OwnPosition.Value;
            Point offset2 = offset;
            // In the opposite direction the offset is subtracted. If the owner has a position, the
            // children's offset becomes saved plus offset instead of the raw offset.
            if (opposite)
            {
               OwnPosition = new Point(saveOwnPosition.X - offset.X, saveOwnPosition.Y - offset.Y);
               if (Owner.OwnPosition.HasValue)
                  offset2 = new Point(saveOwnPosition.X + offset.X, saveOwnPosition.Y + offset.Y);
            }
            else
            {
               // Forward case, example: saved (100,50) and offset (10,20) give OwnPosition
               // (110,70); with a positioned owner the children get offset2 (-90,-30), otherwise
               // (10,20).
               OwnPosition = new Point(saveOwnPosition.X + offset.X, saveOwnPosition.Y + offset.Y);
               if (Owner.OwnPosition.HasValue)
                  offset2 = new Point(-saveOwnPosition.X + offset.X, -saveOwnPosition.Y + offset.Y);
            }
            foreach (PresElement child in Children)
            {
               // Edges are skipped here, so their coordinates stay as they are when the
               // participant itself has a position.
               if (child is Edge)
                  continue;
               child.Move(offset2, opposite);
            }
         }
         else
         {
            foreach (PresElement child in Children)
            {
               // A Process child is moved by its own current position, and that position becomes
               // this participant's position. With several Process children, the last one wins.
               if (child is Process)
               {
                  Point position = child.GetPosition();
                  child.Move(position, opposite);
                  OwnPosition = new Point(position.X, position.Y);
               }
               else
                  child.Move(offset, opposite);
            }
         }
      }

      /// <summary>
      /// Works on the owner's whole set of participants, not only this one, so calling it once per
      /// participant repeats the same layout on an already corrected set.
      /// </summary>
      internal override void CorrectPosition()
      {
         if (Owner == null)
            return;
         List<Participant> allParticipants = Owner.Children.OfType<Participant>().ToList();
         foreach (Participant participant in allParticipants)
         {
            // Participants already corrected keep their value; only unset ones are seeded here.
            if (participant.CorrectedPosition.HasValue == false)
            {
               double left = participant.GetOrigPosition().X;
               double top = participant.GetOrigPosition().Y;
               List<Node> nodes = participant.GetAncestorList().OfType<Node>().ToList();
               if (nodes.Any())
               {
                  // Seed from the smallest X and the smallest Y over the listed nodes, taken
                  // separately, so the corner may not belong to any one node; a node without an
                  // original position counts as 1000 on both axes.
                  left = nodes.Min(x => x.OrigPosition == null ? 1000 : x.OrigPosition.Value.X);
                  top = nodes.Min(x => x.OrigPosition == null ? 1000 : x.OrigPosition.Value.Y);
               }
               participant.CorrectedPosition = new Point(left, top);
            }
         }
         // Sorting by X+Y fixes the pair order the collision pass visits; unset positions sort
         // first as 0.
         allParticipants = allParticipants
            .OrderBy(participant => participant.CorrectedPosition.HasValue == false ? 0 : participant.CorrectedPosition.Value.X + participant.CorrectedPosition.Value.Y).ToList();

         // Wenn es nur ein Participant gibt, wird vereinfacht gesetzt
         if (allParticipants.Count == 1)
         {
            // With a single participant there is nothing to collide with or align, so it goes
            // straight to the owner's margin corner.
            CorrectedPosition = new Point(Owner.MarginLeft, Owner.MarginTop);
            List<Container> containerChildren = Children.OfType<Container>().ToList();
            if (containerChildren.TrueForAll(x => x.CorrectedSize != null))
               CorrectChildrenPosition(containerChildren, containerChildren);
            return;
         }

         // Zusammenstöße erkennen und Participant verschieben, bis keine Zusammenstöße mehr vorliegen
         int added = -1;
         // Each pass stops at the first pair it repairs and rescans from the start; the loop ends
         // only after a full pass finds no overlap.
         while (added != 0)
         {
            added = 0;
            for (int i = 0; i < allParticipants.Count - 1; i++)
            {
               Participant p1 = allParticipants[i];
               for (int j = i + 1; j < allParticipants.Count; j++)
               {
                  Participant p2 = allParticipants[j];
                  if (DetectAndRepairCollision(p1, p2))
                  {
                     added = 1;
                     break; // Participant-Schleife
                  }
               }
               if (added != 0) break; // Participant-Schleife
            }
         }

         // Nullpunkt berechnen
         double minLeft = Owner.MarginLeft;
         // minLeft/minTop start at the margins and only decrease, so the shift below moves
         // participants right or down and never pulls them back.
         double minTop = Owner.MarginTop;
         foreach (Participant participant in allParticipants)
         {
            if (!participant.CorrectedPosition.HasValue) continue;
            if (minLeft > participant.CorrectedPosition.Value.X)
               minLeft = participant.CorrectedPosition.Value.X;
            if (minTop > participant.CorrectedPosition.Value.Y)
               minTop = participant.CorrectedPosition.Value.Y;
         }
         // Example: margin 50 and smallest X 20 give minLeft -30, so every X shifts by +30 and the
         // leftmost lands on 50; if all X are already 50 or more, the shift is 0.
         minLeft -= Owner.MarginLeft;
         minTop -= Owner.MarginTop;
         foreach (Participant participant in allParticipants)
         {
            if (!participant.CorrectedPosition.HasValue) continue;
            participant.CorrectedPosition = participant.CorrectedPosition.Value.Move(-minLeft, -minTop);
         }

         // CorrectedPosition mit entsprechender OriginalPosition in Dictionary speichern
         const double epsilon = 10;
         // Participants are grouped by original left, top, right and bottom edge within 10 units.
         // The "Width" and "Height" maps actually hold right and bottom edges, and each stored
         // value is the matching corrected edge.
         var dictOriginalX = new Dictionary<double, List<Tuple<Participant, double>>>();
         var dictOriginalY = new Dictionary<double, List<Tuple<Participant, double>>>();
         var dictOriginalWidth = new Dictionary<double, List<Tuple<Participant, double>>>();
         var dictOriginalHeight = new Dictionary<double, List<Tuple<Participant, double>>>();
         foreach (Participant participant in allParticipants)
         {
            if (!participant.CorrectedPosition.HasValue) continue;
            if (!participant.CorrectedSize.HasValue) continue;
            double originalX = participant.GetOrigPosition().X;
            double originalY = participant.GetOrigPosition().Y;
            double originalWidth = participant.GetOrigPosition().X + participant.GetOrigSize().Width;
            double originalHeight = participant.GetOrigPosition().Y + participant.GetOrigSize().Height;

            // A value joins the first group whose key lies within epsilon; otherwise it starts a
            // new group keyed by itself. A key is therefore the first member's value and never
            // moves, so chained values such as 0, 8 and 16 form two groups.
            void dictAddvalueToListIfKeyExists(double posOriginal, double posCorrected, Dictionary<double, List<Tuple<Participant, double>>> dictOriginalCorrected)
            {
               foreach (var (posOriginalDict, listTuple) in dictOriginalCorrected)
                  if (Math.Abs(posOriginal - posOriginalDict) < epsilon)
                  {
                     listTuple.Add(new Tuple<Participant, double>(participant, posCorrected));
                     return;
                  }
               dictOriginalCorrected[posOriginal] = new List<Tuple<Participant, double>> { new Tuple<Participant, double>(participant, posCorrected) };
            }

            dictAddvalueToListIfKeyExists(originalX, participant.CorrectedPosition.Value.X, dictOriginalX);
            dictAddvalueToListIfKeyExists(originalY, participant.CorrectedPosition.Value.Y, dictOriginalY);
            dictAddvalueToListIfKeyExists(originalWidth, participant.CorrectedPosition.Value.X + participant.CorrectedSize.Value.Width, dictOriginalWidth);
            dictAddvalueToListIfKeyExists(originalHeight, participant.CorrectedPosition.Value.Y + participant.CorrectedSize.Value.Height, dictOriginalHeight);
         }

         // Korrigierte Position für Participant berechnen und setzen
         foreach (Participant participant in allParticipants)
         {
            if (!participant.CorrectedPosition.HasValue) continue;
            if (!participant.CorrectedSize.HasValue) continue;
            double left = participant.GetOrigPosition().X;
            double top = participant.GetOrigPosition().Y;
            double right = participant.GetOrigPosition().X + participant.GetOrigSize().Width;
            double bottom = participant.GetOrigPosition().Y + participant.GetOrigSize().Height;
            // Despite its name, this returns whatever the selector returns for the first group
            // within epsilon of the original edge, falling back to that original edge.
            double getMinimumValueInDictByKey(double posOriginal, Dictionary<double, List<Tuple<Participant, double>>> dict, Func<IEnumerable<Tuple<Participant, double>>, double> function)
            {
               foreach (var (posOriginalDict, listTuple) in dict)
                  if (Math.Abs(posOriginal - posOriginalDict) < epsilon)
                     return function(listTuple);
               // default value
               return posOriginal;
            }
            // Only group members that have children decide the shared edge. Example: original
            // lefts 100 and 105 share a group; with corrected lefts 60 and 80 both become 60. If
            // no member has children, the participant falls back to its uncorrected original edge.
            double cLeft = getMinimumValueInDictByKey(left, dictOriginalX, listTuple =>
            {
               var ptsHavingChildren = listTuple.Where(tuple => tuple.Item1.Children.Any()).ToList();
               return !ptsHavingChildren.Any() ? left : ptsHavingChildren.Select(tuple => tuple.Item2).Min();
            });
            double cTop = getMinimumValueInDictByKey(top, dictOriginalY, listTuple =>
            {
               var ptsHavingChildren = listTuple.Where(tuple => tuple.Item1.Children.Any()).ToList();
               return !ptsHavingChildren.Any() ? top : ptsHavingChildren.Select(tuple => tuple.Item2).Min();
            });
            double cRight = getMinimumValueInDictByKey(right, dictOriginalWidth, listTuple =>
            {
               var ptsHavingChildren = listTuple.Where(tuple => tuple.Item1.Children.Any()).ToList();
               // Right and bottom use the maximum, so aligned participants grow to cover the
               // widest corrected extent instead of shrinking.
               return !ptsHavingChildren.Any() ? right : ptsHavingChildren.Select(tuple => tuple.Item2).Max();
            });
            double cBottom = getMinimumValueInDictByKey(bottom, dictOriginalHeight, listTuple =>
            {
               var ptsHavingChildren = listTuple.Where(tuple => tuple.Item1.Children.Any()).ToList();
               return !ptsHavingChildren.Any() ? bottom : ptsHavingChildren.Select(tuple => tuple.Item2).Max();
            });
            participant.CorrectedPosition = new Point(cLeft, cTop);
            // Size is recomputed from the snapped edges, so it can differ from the size used
            // during collision repair.
            participant.CorrectedSize = new Size(cRight - cLeft, cBottom - cTop);
         }

         // Position der Container-Kinder korrigieren
         foreach (Participant participant in allParticipants)
         {
            List<Container> containerChildren = participant.Children.OfType<Container>().ToList();
            // Children are realigned only when every container child has a corrected size; an
            // empty list also qualifies.
            if (containerChildren.Exists(x => x.CorrectedSize == null) == false)
               participant.CorrectChildrenPosition(containerChildren, containerChildren);
         }
      }

      /// <summary>
      /// Returns true only if it moved the pair. Any missing corrected position or size counts as
      /// no collision.
      /// </summary>
      private static bool DetectAndRepairCollision(Participant participant1, Participant participant2)
      {
         if (participant1.CorrectedPosition.HasValue == false) return false;
         if (participant2.CorrectedPosition.HasValue == false) return false;
         if (participant1.CorrectedSize.HasValue == false) return false;
         if (participant2.CorrectedSize.HasValue == false) return false;
         double p1x1 = participant1.CorrectedPosition.Value.X;
         double p2x1 = participant2.CorrectedPosition.Value.X;
         double p1y1 = participant1.CorrectedPosition.Value.Y;
         double p2y1 = participant2.CorrectedPosition.Value.Y;
         double p1x2 = participant1.CorrectedPosition.Value.X + participant1.CorrectedSize.Value.Width;
         double p2x2 = participant2.CorrectedPosition.Value.X + participant2.CorrectedSize.Value.Width;
         double p1y2 = participant1.CorrectedPosition.Value.Y + participant1.CorrectedSize.Value.Height;
         double p2y2 = participant2.CorrectedPosition.Value.Y + participant2.CorrectedSize.Value.Height;
         bool repaired = false;
         double tempX = 0;
         // Each chain measures the overlap length on one axis for whichever containment case
         // applies. Disjoint intervals leave the value at 0.
         if (p1x1 <= p2x1 && p2x1 <= p1x2)
            tempX = Math.Min(p1x2, p2x2) - p2x1;
         else if (p1x1 <= p2x2 && p2x2 <= p1x2)
            tempX = p2x2 - Math.Max(p1x1, p2x1);
         else if (p2x1 <= p1x1 && p1x1 <= p2x2)
            tempX = Math.Min(p1x2, p2x2) - p1x1;
         else if (p2x1 <= p1x2 && p1x2 <= p2x2)
            tempX = p1x2 - Math.Max(p1x1, p2x1);
         double tempY = 0;
         if (p1y1 <= p2y1 && p2y1 <= p1y2)
            tempY = Math.Min(p1y2, p2y2) - p2y1;
         else if (p1y1 <= p2y2 && p2y2 <= p1y2)
            tempY = p2y2 - Math.Max(p1y1, p2y1);
         else if (p2y1 <= p1y1 && p1y1 <= p2y2)
            tempY = Math.Min(p1y2, p2y2) - p1y1;
         else if (p2y1 <= p1y2 && p1y2 <= p2y2)
            tempY = p1y2 - Math.Max(p1y1, p2y1);
         tempX = Math.Abs(tempX);
         tempY = Math.Abs(tempY);
         // Overlaps of 0.001 or less, including edges that merely touch, are not treated as
         // collisions, which lets the outer loop end once boxes abut.
         if (tempX > 0.001 && tempY > 0.001)
         {
            repaired = true;
            // The pair is separated along the axis with the smaller overlap. Example: p1 y 0..100
            // and p2 y 80..200 with full X overlap give tempY 20, so p1 moves up 10 and p2 down 10
            // and they meet at 90.
            if (tempX > tempY)
            {
               // vertical zusammenstoß
               if (tempY < 1) tempY = 1;
               // The participant whose centre lies further down or right moves that way; comparing
               // summed edges compares the centres without dividing by 2.
               if (p1y1 + p1y2 > p2y1 + p2y2)
                  tempY *= -1;
               participant1.CorrectedPosition = participant1.CorrectedPosition.Value.Move(0, -tempY / 2);
               participant2.CorrectedPosition = participant2.CorrectedPosition.Value.Move(0, tempY / 2);
            }
            else
            {
               // horizontal zusammenstoß
               if (tempX < 1) tempX = 1;
               if (p1x1 + p1x2 > p2x1 + p2x2)
                  tempX *= -1;
               participant1.CorrectedPosition = participant1.CorrectedPosition.Value.Move(-tempX / 2, 0);
               participant2.CorrectedPosition = participant2.CorrectedPosition.Value.Move(tempX / 2, 0);
            }
         }
         return repaired;
      }

      /// <summary>
      /// The owning collaboration gets a presentation only if the diagram has none. The process
      /// presentation is reused or created, and in both cases it is reparented under this
      /// participant.
      /// </summary>
      internal override void SetLogic(Dia dia, ELElement logic)
      {
         base.SetLogic(dia, logic);
         if (!(logic is BPParticipant bpParticipant)) return;
         ELContainerAble collaboration = bpParticipant.Owner;
         if (dia.GetPres(collaboration) == null)
            new Collaboration().SetLogic(dia, collaboration);

         BPProcess bpProcess = bpParticipant.Process;

         if (bpProcess == null) return;

         PresElement processPresElement = Dia.GetPres(bpProcess);

         if (processPresElement == null)
         {
            processPresElement = new Process();
            processPresElement.SetLogic(Dia, bpProcess);
         }
         processPresElement.SetOwner(this);
      }

      /// <summary>
      /// Works only for a collaboration view node inside a BPDia. It reuses an existing node for
      /// the logic when there is one and otherwise adds a participant node at the current position
      /// and size.
      /// </summary>
      internal override void ToServer(PRPresElement presElement)
      {
         if (!(presElement is BPDiaCollaborationViewNode bpParticipant)) return;
         if (!(bpParticipant.Diagram is BPDia bpDia)) return;
         Debug();
         List<ADClientAble> clientAbles = new List<ADClientAble>() { OhLogic as ADClientAble };

         // For an existing node the local coordinates and text coordinates are pushed to it. A new
         // node was created with those coordinates, so only the text is sent.
         List<PRDiaNode> newOhs = bpDia.GetPresentationOfLogic<PRDiaNode>(OhLogic as MEModelElement);
         if (newOhs.Any())
         {
            OhContent = newOhs[0];
            ServerCoord();
            ServerTextCoord();
         }
         else
         {
            newOhs = bpDia.AddDiaNodes(typeof(BPParticipant), typeof(BPDiaParticipantNode), clientAbles, GetPosition(), GetSize().ToPoint(), new Point(0, 0));
            if (newOhs.Any())
            {
               OhContent = newOhs[0];
               ServerTextCoord();
            }
         }
         if (newOhs.Any())
         {
            PRDiaNode participant = newOhs[0];
            // Children are written with the participant node as their parent, before any collapse.
            foreach (PresElement child in Children)
               child.ToServer(participant);
            // A participant without a process is collapsed, and its coordinates are pushed again
            // so they match the collapsed shape.
            if (Children.Exists(x => x is Process) == false)
            {
               if (OhContent is BPDiaParticipantNode bpDiaParticipantNode)
               {
                  bpDiaParticipantNode.Collapse();
                  ServerCoord();
               }
            }
         }
      }

      /// <summary>
      /// The result joins type name, logic, display name and content, each separated by a space.
      /// </summary>
      public override string ToString()
      {
         StringBuilder stringBuilder = new StringBuilder();
         stringBuilder.Append(GetType().Name + " ");
         stringBuilder.Append(OhLogic + " ");
         stringBuilder.Append(OhLogic.DisplayName + " ");
         stringBuilder.Append(OhContent);
         return stringBuilder.ToString();
      }
   }
}

/*
 * Lays out a BPMN sub-process as a container with fixed margins and writes it to the server as a
 * sub-process node. SetLogic also registers a Process presentation for the owning process when
 * none exists yet, and ToServer finds or creates the node, then passes it to every child as
 * parent.
 */
using System.Collections.Generic;
using System.Linq;
using SOLNONEX.Innovator.API.icw2bp;
using SOLNONEX.Innovator.API.icw2bpdia;
using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.API.icw2meta;
using SOLNONEX.Innovator.API.icw2pres;
using SOLNONEX.Innovator.API.util;
using SOLNONEX.Innovator.Plugins.BPMNImport.Utilities;

namespace SOLNONEX.Innovator.Plugins.BPMNImport.Model.PresElement
{
	class SubProcess : Container
	{
		/// <summary>
		/// Fixed spacing: 20 on left, right and bottom, 30 on top, with extensions of 20 on three
		/// sides.
		/// </summary>
		protected override void DetermineMargins()
		{
			ExtensionBottom = 20;
			ExtensionLeft = 20;
			ExtensionRight = 20;
			MarginLeft = 20;
			MarginTop = 30;
			MarginRight = 20;
			MarginBottom = 20;
		}
		internal override void Move(Point offset, bool opposite = false)
		{
			// Children move by the same offset unless the owner has its own position; then they
			// get an adjusted offset. With own position (100,50) and offset (10,5), the own
			// position becomes (110,55) and children move by (-90,-45). Edges are skipped in this
			// branch.
			if (OwnPosition != null )
			{
				var offNull = offset;
				var o = OwnPosition.Value;
				if (opposite)
				{
					OwnPosition = new Point(o.X - offset.X, o.Y - offset.Y);
					if (Owner.OwnPosition != null)
					{
						offNull = new Point(o.X, o.Y);
					}
				}
				else
				{
					OwnPosition = new Point(o.X + offset.X, o.Y + offset.Y);
					if (Owner.OwnPosition != null)
					{
						offNull = new Point(-o.X + offset.X, -o.Y + offset.Y);
					}
				}
				foreach (PresElement child in Children)
				{
					if (child is Edge)
						continue;
					child.Move(offNull, opposite);
				}
			}
			else
			{
				foreach (PresElement child in Children)
				{
					child.Move(offset, opposite);
				}
			}
		}

		internal override void CorrectPosition()
		{
			var children = Children.OfType<Container>().ToList();
			// Waits until every child container has a corrected size; unlike Process, margins are
			// not recomputed and no own position is set here.
			if (children.Exists(x => x.CorrectedSize == null))
			{
				return;
			}
			CorrectChildrenPosition(children, children);
			base.CorrectPosition();
		}

		internal override void SetLogic(Dia dia, API.icw2elem.ELElement logic)
		{
			base.SetLogic(dia, logic);
			if( !(logic is BPSubProcess sub))
			{
				return;
			}
			ELContainerAble owner = sub.Owner;
			if (owner == null)
			{
				return;
			}
			// The owning process gets a Process presentation registered with the dia only once.
			if( dia.GetPres( owner ) != null )
			{
				return;
			}
			new Process().SetLogic(dia, owner);
		}

		internal override void ToServer(PRPresElement presElement)
		{
			// The diagram is reached from the parent node, which may be the diagram, a process
			// view, a lane or an enclosing sub-process node.
			BPDia dia = presElement as BPDia;
			BPDiaProcessViewNode procNode = presElement as BPDiaProcessViewNode;
			BPDiaLaneNode laneNode = presElement as BPDiaLaneNode;
			BPDiaSubProcessNode subNode = presElement as BPDiaSubProcessNode;
			if (procNode != null)
			{
				dia = procNode.Diagram as BPDia;
			}
			else if (laneNode != null)
			{
				dia = laneNode.Diagram as BPDia;
			}
			else if (subNode != null)
			{
				dia = subNode.Diagram as BPDia;
			}
			if (dia == null)
			{
				return;
			}

			var subs = dia.GetPresentationOfLogic<PRDiaNode>(OhLogic as SOLNONEX.Innovator.API.icw2model.MEModelElement);
			Debug();
			if (!subs.Any())
			{
				subs = dia.AddDiaNodes(typeof(BPSubProcess),
					typeof(BPDiaSubProcessNode),
					new List<ADClientAble>
					{
						OhLogic as ADClientAble
					},
					GetPosition(),
					GetSize().ToPoint(),
					new Point(0, 0));
				OhContent = subs[0];
				if (OhContent is BPDiaSubProcessNode)
				{
					ServerCoord();
					ServerTextCoord();
				}
			}
			else
			{
				OhContent = subs[0];
				if (OhContent is BPDiaSubProcessNode)
				{
					ServerCoord();
					ServerTextCoord();
				}
			}

			foreach (PresElement child in Children)
			{
				child.ToServer(OhContent);
			}
		}
	}
}

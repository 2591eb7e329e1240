/*
 * Lays out a BPMN process inside its container tree and writes it to the server as a process view
 * node. CorrectPosition recomputes margins, positions the child containers and then pins the
 * process to a fixed corner. ToServer finds or creates the view node, aligns master view and
 * orientation, passes that node to every child as its parent, and for a non-master process deletes
 * server nodes that no imported element accounts for.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SOLNONEX.Innovator.API.icw2bp;
using SOLNONEX.Innovator.API.icw2bpdia;
using SOLNONEX.Innovator.API.icw2meta;
using SOLNONEX.Innovator.API.icw2pres;
using SOLNONEX.Innovator.API.srv;
using SOLNONEX.Innovator.API.util;
using SOLNONEX.Innovator.Plugins.BPMNImport.Utilities;

namespace SOLNONEX.Innovator.Plugins.BPMNImport.Model.PresElement
{
	class Process : Container
	{
		internal double AdditionalBorder { get; set; } = 0;
		/// <summary>
		/// Margins depend on context. With no Participant owner, no Lane ancestor and
		/// AdditionalBorder 0, margin is 10 and xmargin 30+10 = 40. Under a Participant, xmargin
		/// becomes 20+10 = 30 and AdditionalBorder is reset. A Lane ancestor drops margin to 0. The
		/// wider xmargin goes left when horizontal, top otherwise.
		/// </summary>
		protected override void DetermineMargins()
		{
			double margin = 10;
			double xmargin = 30;
			if (Owner is Participant)
			{
				xmargin -= 10;
				AdditionalBorder = 0;
			}
			if (GetAncestorList().Exists(x => x is Lane))
			{
				margin -= 10;
			}
			xmargin += margin;
			xmargin += AdditionalBorder;
			margin += AdditionalBorder;
			if (IsHorizontal)
			{
				MarginLeft = xmargin;
				MarginTop = margin;
				MarginRight = margin;
				MarginBottom = margin;
			}
			else
			{
				MarginLeft = margin;
				MarginTop = xmargin;
				MarginRight = margin;
				MarginBottom = margin;
			}
		}
		internal override void Move(Point offset, bool opposite = false)
		{
			if (OwnPosition != null)
			{
				double x = OwnPosition.Value.X;
				double y = OwnPosition.Value.Y;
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
			// The own position was already shifted above; the offset handed to the base class is
			// combined with the current position through Point.Move.
			offset = offset.Move(GetPosition());
			base.Move(offset, opposite);
		}
		internal override void CorrectPosition()
		{
			DetermineMargins();
			var children = Children.OfType<Container>().ToList().ToList();
			// Positioning waits until every child container has a corrected size; otherwise
			// nothing changes here.
			if (children.Exists(x => x.CorrectedSize == null))
			{
				return;
			}
			CorrectChildrenPosition(children, children);
			base.CorrectPosition();
			// Once the children are laid out, the process sits just inside its participant's left
			// and top margins, or at the origin.
			if (Owner is Participant owner)
			{
				CorrectedPosition = new Point(owner.MarginLeft, owner.MarginTop);
			}
			else
			{
				CorrectedPosition = new Point(0, 0);
			}
		}
		internal override void ToServer(PRPresElement presElement)
		{
			if (!(OhLogic is BPProcess process))
			{
				return;
			}

			PRPresElement parent = null;
			BPDiaParticipantNode partNode = presElement as BPDiaParticipantNode;
			BPDiaTaskNode taskNode = presElement as BPDiaTaskNode;
			BPDia dia = presElement as BPDia;
			if (partNode != null)
			{
				dia = partNode.Diagram as BPDia;
			}
			if (taskNode != null)
			{
				dia = taskNode.Diagram as BPDia;
			}
			if (dia == null)
			{
				return;
			}

			// An existing view of this process is reused; otherwise one is created directly, then
			// via DiaDrop if the server refuses.
			var procs = dia.GetPresentationOfLogic<BPDiaProcessViewNode>(process);
			Debug();
			if (!procs.Any())
			{
				try
				{
					parent = partNode;
					if (parent == null)
					{
						parent = dia;
					}
					OhContent = dia.AddDiaProcessViewNode(process, parent, GetPosition(), GetSize().ToPoint(), true);
					ServerTextCoord();
				}
				catch (SrvErrorException)
				{
					try
					{
						List<ADClientAble> clients = new List<ADClientAble>
						{
							process
						};
						var test = PRPresElementHelper.DiaDrop(
							OhLogic.Context,
							clients,
							dia,
							GetPosition(),
							GetSize().ToPoint(),
							new Point(0, 0),
							typeof(BPDiaProcessViewNode));
						OhContent = test[0];
						ServerCoord();
						ServerTextCoord();
					}
					catch (SrvErrorException e)
					{
						Dia.Factory.LogFatal(process, e);
					}
				}
			}
			else
			{
				OhContent = procs[0];
				ServerCoord();
				ServerTextCoord();
			}
			// If neither the diagram nor this process is master, orientation is checked on the
			// process's master view; XOR toggles it only when the two disagree.
			if (OhContent is BPDiaProcessViewNode viewChild)
			{
				BPDiaProcessViewNode view = viewChild;
				if (!view.IsMasterView)
				{
					if (Dia.IsMaster || IsMaster)
					{
						view.BecomeMasterView();
					}
				}
				if (!view.IsMasterView)
				{
					view = process.MasterProcessViewNode;
				}
				if (IsHorizontal ^ view.Orientation.Equals(API.icw2elem.K_ORIENTATION.HORIZONTAL))
				{
					view.ToggleOrientation();
				}
				ServerCoord();
				ServerTextCoord();
			}

			// Children take this process's server node as their parent, so OhContent must be set
			// before this loop.
			foreach (PresElement child in Children)
			{
				child.ToServer(OhContent);
			}
			// A non-master process prunes server nodes: lanes stay, other nodes go when their
			// logic has no presentation or one with area below 1; failed lookups are skipped.
			if (!IsMaster)
			{
				//Remove unused elements
				foreach (var ce in OhContent.GetOwnedElementTransitiveDown<PRDiaNode>())
				{
					if (ce is BPDiaLaneNode)
					{
						continue;
					}
					try
					{
						ADClientAble cal = ce.GetLogic<ADClientAble>().FirstOrDefault();
						var pres = Dia.GetPres(cal);
						if (pres == null || pres.GetSize().Area < 1)
						{
							Dia.Factory.Delete(ce);
						}
					}
					catch (SrvErrorException)
					{
						continue;
					}
				}
				IEnumerable<BPDiaTaskNode> tasks = OhContent.GetOwnedElementTransitiveDown<BPDiaTaskNode>();
				foreach (var node in tasks)
				{
					try
					{
						if (node.GetLogic<ADClientAble>().FirstOrDefault() is BPTaskNode logicTask)
						{
							if (logicTask.TaskType.Equals(API.icw2elem.K_BP_TASKNODE_TYPE.link))
							{
								continue;
							}
						}
						// A non-link task is deleted when a task with the same owner lies mostly
						// within its bounds.
						Rect boundsA = new Rect(node.Position, node.Size.ToSize());
						foreach (var child in tasks)
						{
							if (node.Equals(child) || !node.Owner.Equals(child.Owner))
							{
								continue;
							}
							Rect boundsB = new Rect(child.Position, child.Size.ToSize());
							if (boundsB.IsMostlyWithin(boundsA))
							{
								Dia.Factory.Delete(node);
							}
						}
					}
					catch (SrvErrorException)
					{
						continue;
					}
				}

				// Notes are pruned only when the view sits directly in the diagram, and then
				// across the whole diagram.
				if (OhContent.Owner is BPDia)
				{
					var notes = dia.GetOwnedElementTransitiveDown<PRDiaNote>();
					foreach (PRDiaNote note in notes)
					{
						try
						{
							ADClientAble ce = note.GetLogic<ADClientAble>().FirstOrDefault();
							if (Dia.GetPres(ce) == null || note.Size.ToSize().Area < 1)
							{
								Dia.Factory.Delete(note);
							}
						}
						catch (SrvErrorException)
						{
							continue;
						}
					}
				}

			}
		}
	}
}

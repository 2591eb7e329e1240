using System;
using System.Linq;
using System.Text;
using SOLNONEX.Innovator.API.icw2pres;
using SOLNONEX.Innovator.API.srv;
using SOLNONEX.Innovator.API.util;
using SOLNONEX.Innovator.Plugins.BPMNImport.Utilities;

namespace SOLNONEX.Innovator.Plugins.BPMNImport.Model.PresElement
{
	/// <summary>
	/// Base class for presentation elements
	/// </summary>
	abstract class PresElement
	{
		/// <summary>
		/// Contains the ELElement object representing the logical object corresponding to the presentation element (OH datatype)
		/// </summary>
		internal API.icw2elem.ELElement OhLogic;
		/// <summary>
		/// Contains the PRPresContent object representing the presentation element (OH datatype)
		/// </summary>
		protected PRPresContent OhContent;
		/// <summary>
		/// Contains the dia the presentation element is part of
		/// </summary>
		protected Dia Dia;

		/// <summary>
		/// Returns the size of the presentation element
		/// </summary>
		/// <returns></returns>
		internal abstract Size GetSize();
		/// <summary>
		/// Returns the original size of the presentation element
		/// </summary>
		/// <returns></returns>
		internal abstract Size GetOrigSize();
		/// <summary>
		/// Returns the position of the presentation element
		/// </summary>
		/// <returns></returns>
		internal abstract Point GetPosition();
		/// <summary>
		/// Returns the original position of the presentation element
		/// </summary>
		/// <returns></returns>
		internal abstract Point GetOrigPosition();
		/// <summary>
		/// Moves the presentation element and its children by the amount of to the given offest
		/// </summary>
		/// <param name="offset">The amount to move the presentation element</param>
		/// <param name="opposite">If true subtracts the offset, otherwise adds it</param>
		internal abstract void Move(Point offset, bool opposite = false);
		/// <summary>
		/// Multiplies the size of the presentation element and it's children with the given factor
		/// </summary>
		/// <param name="factor"></param>
		internal abstract void Scale(double factor);
		/// <summary>
		/// Corrects the size of the presentation element and its children
		/// </summary>
		internal abstract void CorrectSize();
		/// <summary>
		/// Corrects the position of the presentation elemenmt and its children
		/// </summary>
		internal abstract void CorrectPosition();
		internal abstract Point GetTextPosition();
		internal abstract Size GetTextSize();

		/// <summary>
		/// Writes the current state of the presentation element to the server
		/// </summary>
		/// <param name="presElement">The presentation element</param>
		internal abstract void ToServer(PRPresElement presElement);
		
		/// <summary>
		/// Gets or sets container, that contains the presentation elment
		/// </summary>
		protected internal Container Owner { get; set; }
		/// <summary>
		/// Moves the presentation element from its container into the given one (null: detaches it)
		/// </summary>
		internal void SetOwner(PresElement owner)
		{
			// Removing the element from the old container first keeps it in at most one Children
			// list. An owner that isn't a Container detaches it.
			Owner?.Children.Remove(this);
			Owner = owner as Container;
			Owner?.Children.Add(this);
		}
		/// <summary>
		/// Gets or sets the own size of the presentation element
		/// </summary>
		internal Size? OwnSize { get; set; }
		/// <summary>
		/// Gets or sets the corrected size of the presentation element
		/// </summary>
		internal Size? CorrectedSize { get; set; }
		/// <summary>
		/// Gets or sets the original size of the presentation element
		/// </summary>
		internal Size? OrigSize { get; set; }
		/// <summary>
		/// Gets or sets the color
		/// </summary>
		internal string Color { get; set; }

		/// <summary>
		/// Gets or sets the own position of the presentation element
		/// </summary>
		internal Point? OwnPosition { get; set; }
		private Point? _correctedPosition;
		/// <summary>
		/// Gets or sets the corrected position of the presentation element
		/// </summary>
		internal Point? CorrectedPosition
		{
			get
			{
				return _correctedPosition;
			}
			set
			{
				// Null clears the position. Any other value is stored when no position is set or
				// when it differs.
				if (value == null)
				{
					_correctedPosition = null;
					return;
				}
				if (_correctedPosition == null)
				{
					_correctedPosition = value;
					return;
				}
				if (!value.Value.Equals(_correctedPosition.Value))
				{
					_correctedPosition = value;
				}
			}
		}
		/// <summary>
		/// Gets or sets the original position of the presentation element
		/// </summary>
		internal Point? OrigPosition { get; set; }
		/// <summary>
		/// Returns the absolute position of the presentation element
		/// </summary>
		/// <returns></returns>
		internal virtual Point GetAbsPosition()
		{
			if (Owner == null)
			{
				// A root element's corrected position is already absolute. Without one it is taken
				// as (0,0).
				return CorrectedPosition == null ? new Point(0,0) : CorrectedPosition.Value;
			}
			// A child's absolute position is its owner's absolute position plus its offset.
			// CorrectedPosition wins over OwnPosition, and with neither the child sits at the
			// owner's origin.
			Point res = Owner.GetAbsPosition();
			if (CorrectedPosition != null)
			{
				res = res.Move(CorrectedPosition.Value);
			}
			else if (OwnPosition != null)
			{
				res = res.Move(OwnPosition.Value);
			}
			return res;
		}
		private Point? _textPosition;
		internal Point TextPosition
		{
			get
			{
				return _textPosition == null ? new Point(0, 0) : _textPosition.Value;
			}
			set
			{
				_textPosition = value;
			}
		}
		private Size? _textSize;
		internal Size TextSize
		{
			get
			{
				return _textSize == null ? new Size(0, 0) : _textSize.Value;
			}
			set
			{
				_textSize = value;
			}
		}
		public bool IsTextSet { get; set; }

		/// <summary>
		/// Sets the logical element to the presentation element and provides an O-H search possibility
		/// </summary>
		/// <param name="dia">The dia the presentation element is part of</param>
		/// <param name="logic">The logical element</param>
		internal virtual void SetLogic(Dia dia, API.icw2elem.ELElement logic)
		{
			// dia must not be null. The element is registered under its logical element before
			// OhLogic is stored.
			Dia = dia;
			Dia.SetPres(logic, this);
			OhLogic = logic;
		}
		/// <summary>
		/// Sets the position ans size of the presentation element from DI
		/// </summary>
		/// <param name="bpmn">DI</param>
		internal virtual void SetCoord(BPMNModelElement bpmn)
		{
		    // Only shapes, edges and planes carry a color. Other DI types leave Color unchanged.
		    if (bpmn is DIBPMNShape bpmnShape)
		    {
				Color = bpmnShape.Color;
		    }
		    else if (bpmn is DIBPMNEdge bpmnEdge)
		    {
				Color = bpmnEdge.Color;
		    }
		    else if (bpmn is DIBPMNPlane bpmnPlane)
		    {
				Color = bpmnPlane.Color;
			}
		}

		internal virtual void SetTextCoord(BPMNModelElement bpmn)
		{
			// Only a DI label supplies text geometry. IsTextSet separates a real (0,0) from the
			// unset default.
			if (bpmn is DIBPMNLabel label)
			{
				TextPosition = label.Position;
				TextSize = label.Size;
				IsTextSet = true;
			}
		}
		/// <summary>
		/// Rounds the position and size of the presentation element
		/// </summary>
		public virtual void RoundPositionSize()
		{
			if (CorrectedPosition != null)
			{
				double x = CorrectedPosition.Value.X;
				double y = CorrectedPosition.Value.Y;
				// Rounds to the nearest multiple of 10 with halves going up, e.g. 14.9 → 10 and 15
				// → 20. Truncate goes toward zero, so negatives shift differently: -16 → -10.
				x = 10 * Math.Truncate( ( x + 5 ) / 10 );
				y = 10 * Math.Truncate( ( y + 5 ) / 10 );
				CorrectedPosition = new Point( x, y );
			}
			if( CorrectedSize != null )
			{
				double width = CorrectedSize.Value.Width;
				double height = CorrectedSize.Value.Height;
				width = 10 * Math.Truncate( ( width + 5 ) / 10 );
				height = 10 * Math.Truncate( ( height + 5 ) / 10 );
				CorrectedSize = new Size( width, height );
			}
		}
		/// <summary>
		/// Writes position and size to the server
		/// </summary>
		protected void ServerCoord()
		{
			// Only diagram nodes take coordinates. Other content is left untouched.
			if (!(OhContent is PRDiaNode child))
			{
				return;
			}

			Point origin = GetPosition();
			double xpos = origin.X;
			double ypos = origin.Y;
			Size size = GetSize();
			double width = size.Width;
			double height = size.Height;
			// An empty color keeps the server's current color.
			if (!string.IsNullOrEmpty(Color))
			{
				child.PresColor = Color;
			}

			// The first try uses the computed position and size. A server rejection falls back to
			// clamping into the owner.
			try
			{
				child.SetCoord(new Point(xpos, ypos), new Point(width, height));
			}
			catch (SrvErrorException)
			{
				// A top-level element has no container to clamp into, so the position stays unset
				// with a warning.
				if (Owner == null)
				{
					Dia.Factory.LogWarning(child, string.Format(
						NlsBPMNImport.DiaNoCoord,
						OhLogic.MetaName, OhLogic.DisplayName));
					return;
				}
				double parentA = Owner.GetAbsPosition().X;
				double parentB = Owner.GetAbsPosition().Y;
				double xA = GetAbsPosition().X;
				double y = GetAbsPosition().Y;
				double maxWidth = Owner.GetSize().Width;
				double maxHeight = Owner.GetSize().Height;
				if (xA < parentA)
				{
					// xA moves by the same amount as xpos, so the right-edge check below uses the
					// clamped left edge.
					xA -= xpos;
					xpos = 0;
				}
				if (y < parentB)
				{
					y -= ypos;
					ypos = 0;
				}
				if (xA + width > parentA + maxWidth)
				{
					// Width shrinks to the owner's width minus this element's horizontal margins.
					// The element is then placed against the owner's right edge, less the owner's
					// margins.
					width = Math.Min(width, maxWidth - ((Container)this).MarginLeft - ((Container)this).MarginRight);
					xpos = parentA + maxWidth - width - Owner.MarginLeft - Owner.MarginRight;
				}
				if (y + height > parentB + maxHeight)
				{
					height = Math.Min(height, maxHeight - ((Container)this).MarginTop - ((Container)this).MarginBottom);
					ypos = parentB + maxHeight - height - Owner.MarginTop - Owner.MarginBottom;
				}
				try
				{
					child.SetCoord(new Point(xpos, ypos), new Point(width, height));
				}
				catch (SrvErrorException)
				{
					// A third attempt is made only for boundary events attached to a task or
					// subprocess. Every other case just logs a warning.
					if (child.Owner is PRDiaNode parent)
					{
						var ppos = parent.Position;
						var psize = parent.Size.ToSize();
						if (child is API.icw2bpdia.BPDiaEventNode eventChild)
						{
							if (eventChild.OwningBoundarySubProcessNode != null || eventChild.OwningBoundaryTaskNode != null)
							{
								xpos = GetPosition().X;
								ypos = GetPosition().Y;
								width = GetSize().Width;
								height = GetSize().Height;

								// Distances are taken in the parent's local frame, whose edges are
								// 0 and the parent size.
								double distanceLeft = Math.Abs(xpos);
								double distanceRight = Math.Abs(xpos + width - psize.Width);
								double distanceX = Math.Min(distanceLeft, distanceRight);

								double distanceTop = Math.Abs(ypos);
								double distanceBottom = Math.Abs(ypos + height - psize.Height);
								double distanceY = Math.Min(distanceTop, distanceBottom);

								// Keeps events on a task 20 away from the corners. Subprocess
								// parents allow the full edge.
								double borderDist = 20;
								if (parent is API.icw2bpdia.BPDiaSubProcessNode)
								{
									borderDist = 0;
								}

								// Snaps to the top or bottom edge when that edge is nearer than a
								// side and the parent is a task or the event is nearer the bottom.
								// Otherwise it snaps to the left or right edge.
								if (distanceY < distanceX
								    && (parent is API.icw2bpdia.BPDiaTaskNode
								        || distanceTop > distanceBottom))
								{
									// Bottom edge for a task 80 high: 80 - 20 - 20 = 40. For a
									// subprocess 80 high: 60. The top edge is 0.
									ypos = distanceTop > distanceBottom ? psize.Height - 20 - borderDist : 0;
									if (xpos < borderDist)
									{
										xpos = borderDist;
									}
									if (xpos > psize.Width - borderDist)
									{
										xpos = psize.Width - borderDist;
									}
								}
								else
								{
									// Right edge for a parent 100 wide: 100 - 40 = 60. The left
									// edge is 0.
									xpos = distanceLeft > distanceRight ? psize.Width - 40 : 0;
									if (ypos < borderDist)
									{
										ypos = borderDist;
									}
									if (ypos > psize.Height - borderDist)
									{
										ypos = psize.Height - borderDist;
									}
								}

								try
								{
									child.SetCoord(new Point(xpos, ypos), new Point(width, height));
								}
								catch (SrvErrorException e)
								{
									Dia.Factory.LogWarning(child, string.Format(
										NlsBPMNImport.DiaNoCoord,
										OhLogic.MetaName, OhLogic.DisplayName));
								}
							}
							else
							{
								Dia.Factory.LogWarning(child, string.Format(
									NlsBPMNImport.DiaNoCoord,
									OhLogic.MetaName, OhLogic.DisplayName));
							}
						}
						else
						{
							Dia.Factory.LogWarning(child, string.Format(
								NlsBPMNImport.DiaNoCoord,
								OhLogic.MetaName, OhLogic.DisplayName));
						}
					}
					else
					{
						Dia.Factory.LogWarning(child, string.Format(
							NlsBPMNImport.DiaNoCoord,
							OhLogic.MetaName, OhLogic.DisplayName));
					}
				}
			}
		}
		protected void ServerTextCoord()
		{
			if (!(OhContent is PRDiaNode child))
			{
				return;
			}
			try
			{
				// The position is set before the size, so a failure on the position leaves the
				// size unset too.
				child.SetTextPosition(GetTextPosition());
				child.SetTextSize(GetTextSize().ToPoint());
			}
			catch (SrvErrorException e)
			{
				// An error is logged only when a logical element exists to name.
				if (OhLogic != null)
				{
					Dia.Factory.LogError(child, string.Format(
						NlsBPMNImport.DiaNoText,
						OhLogic.MetaName, OhLogic.DisplayName));
				}
			}
		}
		/// <summary>
		/// Debug method to determin position, size and logical element when stepping through the conversion
		/// </summary>
		internal void Debug()
		{
			// These locals only exist to be inspected in a debugger and have no effect.
			var pos = GetPosition();
			var size = GetSize();
			var logic = OhLogic;
		}
		/// <summary>
		/// Returns the class name together with the logical element name and id
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(GetType().Name);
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

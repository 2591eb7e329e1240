using System;
using SOLNONEX.Innovator.API.util;

namespace SOLNONEX.Innovator.Plugins.BPMNImport.Utilities
{
    /// <summary>
    /// A rectangle of the diagram layout (position and size)
    /// </summary>
    public struct Rect
    {
        public double Left { get; private set; }
        public double Top { get; private set; }
        public double Width { get; private set; }
        public double Height { get; private set; }

        public double Right => Left + Width;
        public double Bottom => Top + Height;
        public Point TopLeft => new Point(Left, Top);
        public Point BottomRight => new Point(Right, Bottom);
        public Size Size => new Size(Width, Height);

        public Rect(Point position, Size size) : this(position.X, position.Y, size.Width, size.Height)
        {
        }

        /// <summary>
        /// A negative width or height is clamped to 0, so Right is never left of Left and Bottom
        /// never above Top.
        /// </summary>
        public Rect(double x, double y, double width, double height)
        {
            Left = x;
            Top = y;
            Width = Math.Max(width, 0);
            Height = Math.Max(height, 0);
        }

        public Size GetSize()
        {
            return Size;
        }

        public bool Contains(Point point)
        {
            return point.X >= Left && point.X <= Right && point.Y >= Top && point.Y <= Bottom;
        }

        public bool Contains(Rect other)
        {
            return Contains(other.TopLeft) && Contains(other.BottomRight);
        }

        /// <summary>
        /// Whether more than half of this rectangle lies within the other one
        /// </summary>
        public bool IsMostlyWithin(Rect other)
        {
            var area = Width * Height;
            // A rectangle without area never has an overlap wider than 0, so it is judged by
            // whether its centre lies inside the other one.
            if (area <= 0)
                return other.Contains(new Point(Left + Width / 2, Top + Height / 2));
            // These are the overlap along each axis, 0 or negative when the two are apart.
            var width = Math.Min(Right, other.Right) - Math.Max(Left, other.Left);
            var height = Math.Min(Bottom, other.Bottom) - Math.Max(Top, other.Top);
            // For example, (0,0,10,10) against (4,0,20,20) overlaps 6 x 10 = 60, which is more
            // than 50, so the result is true.
            return width > 0 && height > 0 && width * height > area / 2;
        }

        /// <summary>
        /// Returns this rectangle moved the least way into the other one
        /// </summary>
        public Rect MoveInto(Rect other)
        {
            // Left is clamped to [other.Left, other.Right - Width]. When this one is wider,
            // other.Left wins and it sticks out on the right.
            var x = Math.Max(Math.Min(Left, other.Right - Width), other.Left);
            var y = Math.Max(Math.Min(Top, other.Bottom - Height), other.Top);
            return new Rect(x, y, Width, Height);
        }

        /// <summary>
        /// The gap between the two rectangles, 0 if they touch or overlap
        /// </summary>
        public double Distance(Rect other)
        {
            // For example, (0,0,10,10) and (13,14,5,5) give dx = 3 and dy = 4, so the distance is
            // 5.
            var dx = Math.Max(0, Math.Max(other.Left - Right, Left - other.Right));
            var dy = Math.Max(0, Math.Max(other.Top - Bottom, Top - other.Bottom));
            return Math.Sqrt(dx * dx + dy * dy);
        }

        /// <summary>
        /// Enlarges this rectangle to hold the other one too
        /// </summary>
        public void Union(Rect other)
        {
            var left = Math.Min(Left, other.Left);
            var top = Math.Min(Top, other.Top);
            // Width and Height must be computed from the old Right and Bottom before Left and Top
            // change, since Right and Bottom derive from them.
            Width = Math.Max(Right, other.Right) - left;
            Height = Math.Max(Bottom, other.Bottom) - top;
            Left = left;
            Top = top;
        }

        /// <summary>
        /// This is a struct, so calling this on a copy, such as a value read from a property,
        /// leaves the original unchanged.
        /// </summary>
        public void Offset(double offsetX, double offsetY)
        {
            Left += offsetX;
            Top += offsetY;
        }
    }
}

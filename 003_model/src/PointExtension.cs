using System;
using SOLNONEX.Innovator.API.util;

namespace SOLNONEX.Innovator.Plugins.BPMNImport
{
    public static class PointExtension
    {
        /// <summary>
        /// Per-coordinate tolerance used by IsEffectivelyEqual.
        /// </summary>
        private const double EPSILON = 0.001;

        /// <summary>
        /// Returns the point moved by <paramref name="x"/> and <paramref name="y"/>
        /// </summary>
        public static Point Move(this Point inPoint, double x, double y)
        {
            return new Point(inPoint.X + x, inPoint.Y + y);
        }

        /// <summary>
        /// Returns the point moved by <paramref name="offset"/>
        /// </summary>
        public static Point Move(this Point inPoint, Point offset)
        {
            return inPoint.Move(offset.X, offset.Y);
        }

        public static Point Scale(this Point inPoint, double factor)
        {
            return new Point(inPoint.X * factor, inPoint.Y * factor);
        }

        /// <summary>
        /// Whether both coordinates differ by no more than <paramref name="tolerance"/>
        /// </summary>
        public static bool IsWithin(this Point inPoint, Point other, double tolerance)
        {
            // The check is per axis, not Euclidean. (0,0) and (1,1) pass with tolerance 1,
            // although their distance is about 1.41.
            return Math.Abs(inPoint.X - other.X) <= tolerance && Math.Abs(inPoint.Y - other.Y) <= tolerance;
        }

        public static bool IsEffectivelyEqual(this Point inPoint, Point other)
        {
            return inPoint.IsWithin(other, EPSILON);
        }

        /// <summary>
        /// X becomes Width and Y becomes Height. Values are passed on unchanged.
        /// </summary>
        public static Size ToSize(this Point inPoint)
        {
            return new Size(inPoint.X, inPoint.Y);
        }
    }
}

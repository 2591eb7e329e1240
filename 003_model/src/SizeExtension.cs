using System;
using SOLNONEX.Innovator.API.util;

namespace SOLNONEX.Innovator.Plugins.BPMNImport
{
    public static class SizeExtension
    {
        private const double EPSILON = 0.001;

        /// <summary>
        /// Converts a Size to a Point.
        /// </summary>
        public static Point ToPoint(this Size inSize)
        {
            return new Point(inSize.Width, inSize.Height);
        }

        /// <summary>
        /// Changes the <paramref name="inSize"/> for given <paramref name="x"/> and <paramref name="y"/>
        /// </summary>
        public static Size Enlarge(this Size inSize, double x, double y)
        {
            // Each dimension is clamped at 0, e.g. (10,10) enlarged by (-15,5) gives (0,15).
            return new Size(Math.Max(inSize.Width + x, 0), Math.Max(inSize.Height + y, 0));
        }

        /// <summary>
        /// Changes the <paramref name="inSize"/> for the given <paramref name="factor"/>
        /// </summary>
        public static Size Enlarge(this Size inSize, double factor)
        {
            // No clamping here, so a negative factor gives negative dimensions.
            return new Size(inSize.Width * factor, inSize.Height * factor);
        }

        /// <summary>
        /// Compare e.g. shape sizes with latest bpmn sizes, offset of 10% is acceptable.
        /// </summary>
        public static bool IsEffectivelySmaller(this Size inSize, Size otherSize)
        {
            // Areas are compared with 10% slack. A 100x100 size (10000) counts as smaller than
            // 100x95 (9500) because 10000 < 10450.
            return inSize.Area < 1.1 * otherSize.Area;
        }

        public static bool IsEffectivelyEqual(this Size inSize, Size otherSize)
        {
            // Each dimension must match within EPSILON.
            return Math.Abs(inSize.Width - otherSize.Width) <= EPSILON && Math.Abs(inSize.Height - otherSize.Height) <= EPSILON;
        }
    }
}

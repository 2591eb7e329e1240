using SOLNONEX.Innovator.API.util;

namespace SOLNONEX.Innovator.Plugins.BPMNExport.Utilities
{
    public static class SizeExtension
    {
        /// <summary>
        /// Converts a Size to a Point.
        /// </summary>
        /// <param name="inSize">Size to convert to Point.</param>
        /// <returns>Converted Point.</returns>
        public static Point ToPoint(this Size inSize)
        {
            return new Point(inSize.Width, inSize.Height);
        }

        /// <summary>
        /// Changes the <paramref name="inSize"/> for given <paramref name="x"/> and <paramref name="y"/>
        /// </summary>
        public static Size Enlarge(this Size inSize, double x, double y)
        {
            // Each dimension is clamped at 0 separately, so 10x20 enlarged by (-15, 5) becomes
            // 0x25.
            var width = System.Math.Max(inSize.Width + x, 0);
            var height = inSize.Height + y;
            height = System.Math.Max(height, 0);

            return new Size(width, height);
        }

        /// <summary>
        /// Changes the <paramref name="inSize"/> for the given <paramref name="factor"/>
        /// </summary>
        public static Size Enlarge(this Size inSize, double factor)
        {
            // No clamping here: a negative factor yields negative dimensions.
            return new Size(inSize.Width * factor, inSize.Height * factor);
        }

        /// <summary>
        /// Compare e.g. shape sizes with latest bpmn sizes, offset of 10% is acceptable.
        /// </summary>
        public static bool IsEffectivelySmaller(this Size inSize, Size otherSize)
        {
            // Areas are compared with 10% tolerance. A 105 area counts as smaller than a 100 area
            // (105 < 110), and equal sizes also count as smaller.
            var area = inSize.Area();
            var otherArea = otherSize.Area();

            return area < 1.1 * otherArea;
        }

        /// <summary>
        /// Calculates the Size Area calculated with Height * Width
        /// </summary>
        public static double Area(this Size inSize)
        {
            return inSize.Height * inSize.Width;
        }
    }
}

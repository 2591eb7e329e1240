// Stand-in for the host's geometry types (positions, sizes and edge points of diagram elements).
using System;
using System.Globalization;

namespace SOLNONEX.Innovator.API.util
{
    public partial struct Point
    {
        public Point(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X { get; set; }
        public double Y { get; set; }

        public static Point Parse(string text, IFormatProvider provider)
        {
            var parts = text.Split(',', ';', ' ');
            return new Point(double.Parse(parts[0], provider ?? CultureInfo.InvariantCulture), double.Parse(parts[^1], provider ?? CultureInfo.InvariantCulture));
        }

        public override string ToString() => X.ToString(CultureInfo.InvariantCulture) + "," + Y.ToString(CultureInfo.InvariantCulture);
    }

    public partial struct Size
    {
        public Size(double width, double height)
        {
            Width = width;
            Height = height;
        }

        public double Width { get; set; }
        public double Height { get; set; }
        public double Area => Width * Height;
    }
}

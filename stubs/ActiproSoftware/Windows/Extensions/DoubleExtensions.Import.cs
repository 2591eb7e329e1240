// Stand-in for Actipro's double helpers that the BPMN import's edge layout uses.
using System;

namespace ActiproSoftware.Windows.Extensions
{
    public static partial class DoubleExtensions
    {
        /// <summary>Whether the two values are equal but for rounding noise.</summary>
        public static bool IsEffectivelyEqual(this double value, double other)
        {
            return Math.Abs(value - other) < 1e-6;
        }
    }
}

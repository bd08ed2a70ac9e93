using FlexCel.Core;
using SkiaSharp;

#pragma warning disable 1591 // disable warning on XML doc.
// ReSharper disable CheckNamespace
// ReSharper disable RedundantUsingDirective
namespace FlexCel.Draw
{
    /// <devdoc>
    /// This is an internal class. Do not use.
    /// </devdoc>
    internal static class SiblingType
    {
        /// <summary>
        /// Works in canvas coordinates, where Y grows downward, so Bottom minus Top is positive for
        /// a normalized rectangle.
        /// </summary>
        internal static float Height(this SKRect r)
        {
            return r.Bottom - r.Top;
        }

        /// <summary>
        /// Gives a negative result when Left lies to the right of Right.
        /// </summary>
        internal static float Width(this SKRect r)
        {
            return r.Right - r.Left;
        }
    }
}
// ReSharper restore RedundantUsingDirective
// ReSharper restore CheckNamespace

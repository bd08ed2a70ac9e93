/*
 * Builds a gradient color blend from a Blend by mixing a start color and an end color at each of
 * the blend's factors.
 */
using System;
using System.Drawing.Drawing2D;

using FlexCel.Core;

namespace FlexCel.Draw
{
    internal static class Generic
    {
        #region Color
        /// <summary>
        /// Mixes each channel linearly: factor 0 gives c1 and factor 1 gives c2. For example, with
        /// c1.R = 0, c2.R = 200 and factor 0.25, red is 50.
        /// </summary>
        private static TUIColor GetTrigger(TUIColor c1, TUIColor c2, double factor)
        {
            return TUIColor.FromArgb((byte)(c1.R + (c2.R - c1.R) * factor),
                (byte)(c1.G + (c2.G - c1.G) * factor),
                (byte)(c1.B + (c2.B - c1.B) * factor));
        }
        #endregion

        #region ColorBlend
        public static TUIColorBlend InvalidateAll(Blend blend, TUIColor startColor, TUIColor endColor)
        {
            var ret = new TUIColorBlend(Math.Max(blend.Factors.Length, 2)); //A blend has at least 2 colors.   
            var factor = 0d;
            var position = 0d;
            for (var i = 0; i < ret.Count; i++)
            {
                // Arrays shorter than 2 are ignored. With no factors the result is two stops:
                // startColor at position 0 and endColor at position 1. Any stop past the end of
                // Positions gets position 1.
                if (blend.Factors.Length > 1 && i < blend.Factors.Length) factor = blend.Factors[i];
                if (blend.Positions.Length > 1 && i < blend.Positions.Length) position = blend.Positions[i];
                ret[i] = new TUIGradientStop(position, GetTrigger(startColor, endColor, factor));
                factor = 1;
                position = 1; //We paint outside of our gradient.
            }

            return ret;
        }
        #endregion
    }
}

/*
 * Converts a GDI+ Blend, which holds factors and positions, into a TUIColorBlend gradient whose
 * stop colours are interpolated between two colours.
 */
using System;
using System.Drawing.Drawing2D;
using FlexCel.Core;

namespace FlexCel.Draw
{
    internal static class Errors
    {
        /// <summary>
        /// Linear per-channel interpolation, where b = 0 gives c1 and b = 1 gives c2. Example: R
        /// 100 to 200 at b = 0.25 gives 125. Alpha is not carried over.
        /// </summary>
        private static TUIColor BlendColors(TUIColor c1, TUIColor c2, double b)
        {
            return TUIColor.FromArgb((byte)(c1.R + ((c2.R - c1.R) * b)), (byte)(c1.G + ((c2.G - c1.G) * b)), (byte)(c1.B + ((c2.B - c1.B) * b)));
        }
        public static TUIColorBlend CreateFunction(Blend FunctionRef, TUIColor EndColor, TUIColor StartColor)
        {
            // The gradient always has at least two stops, even when the blend has fewer factors.
            TUIColorBlend ret = new TUIColorBlend(Math.Max(FunctionRef.Factors.Length, 2));
            double m = 0;
            double p = 0;
            for (int i = 0; i < ret.Count; i++)
            {
                if (FunctionRef.Factors.Length > 1 && i < FunctionRef.Factors.Length) m = FunctionRef.Factors[i];
                if (FunctionRef.Positions.Length > 1 && i < FunctionRef.Positions.Length) p = FunctionRef.Positions[i];
                ret[i] = new TUIGradientStop(p, BlendColors(EndColor, StartColor, m));
                // Once an index runs past the Factors or Positions arrays, or an array has one
                // element or none, the value falls back to 1. With no factors the stops are (0,
                // EndColor) and (1, StartColor).
                m = 1;
                p = 1;
            }

            return ret;
        }


    }
}

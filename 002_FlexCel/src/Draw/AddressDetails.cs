/*
 * Turns a GDI+ Blend, which holds factors and positions, into a TUIColorBlend with explicit
 * colors. Each factor places a color on the straight line from the start color to the end color.
 * The interpolation is done by DestroyCore, and GetBackground builds the stop list from the blend
 * arrays.
 */
using FlexCel.Core;
using System.Drawing.Text;
using System.Drawing.Drawing2D;
using System;

namespace FlexCel.Draw
{
    /// <summary>
    /// Helper routines to manipulate .Net formats
    /// </summary>
    internal static class AddressDetails
    {
        /// <summary>
        /// Interpolates each RGB channel linearly. f = 0 gives c1 and f = 1 gives c2. For example,
        /// R values 0 and 200 with f = 0.5 give 100. Alpha is not passed to FromArgb.
        /// </summary>
        private static TUIColor DestroyCore(TUIColor c1, TUIColor c2, double f)
        {
            return TUIColor.FromArgb(
                (byte)(c1.R + f * ((int)c2.R - (int)c1.R)),
                (byte)(c1.G + f * ((int)c2.G - (int)c1.G)),
                (byte)(c1.B + f * ((int)c2.B - (int)c1.B)));
        }


        /// <summary>
        /// Builds at least two stops. A factor or position array with one element or none is
        /// ignored, so its first stop uses 0 and later stops use 1. For example, single-element
        /// arrays give stop 0 at position 0 in color sc and stop 1 at position 1 in color ec.
        /// </summary>
        public static TUIColorBlend GetBackground(Blend b, TUIColor sc, TUIColor ec)
        {
			TUIColorBlend cb = new TUIColorBlend(Math.Max(b.Factors.Length,2));
            
			double factor = 0;
			double position = 0;

			for(int i = 0; i < cb.Count; i++)
			{
				if (b.Factors.Length > 1 && i < b.Factors.Length)
					factor = b.Factors[i];
				if (b.Positions.Length > 1 && i < b.Positions.Length)
					position = b.Positions[i];
				cb[i] = new TUIGradientStop(position, DestroyCore(sc, ec, factor));

				// From the second stop onward, any index past the end of an array falls back to 1,
				// the end of the gradient.
				factor = 1;
				position = 1;

			}
			return cb;
        }

    }
}

using System;
using FlexCel.Core;
using System.Drawing.Drawing2D;

namespace FlexCel.Draw
{
    internal static class Compiler
    {
        /// <summary>
        /// Creates a color blend object from a linear gradient blend
        /// </summary>
        /// <param name="g">The Blend object we will get the factors and positions from</param>
        /// <param name="cl1">The first color of the gradient</param>
        /// <param name="cl2">The second color of the gradient</param>
        public static TUIColorBlend Conditions(Blend g, TUIColor cl1, TUIColor cl2)
        {
            // At least two stops are created, even when the blend has 0 or 1 factors.
            TUIColorBlend cb = new TUIColorBlend(Math.Max(g.Factors.Length, 2));
            double factor = 0;
            double position = 0;

            for (int i = 0; i < cb.Count; i++)
            {
                // Factors and positions are used only when there are two or more of them. Every
                // later stop defaults to 1, which is the second colour at the end.
                if (g.Factors.Length > 1 && i < g.Factors.Length) factor = g.Factors[i];
                if (g.Positions.Length > 1 && i < g.Positions.Length) position = g.Positions[i];
                cb[i] = new TUIGradientStop(position,MethodCallTest(cl1, cl2, factor));
                factor = 1;
                position = 1;
            }

            
            return cb;
        }


        
        private static TUIColor MethodCallTest(TUIColor defLeftColor, 
                                               TUIColor defRightColor,
                                               double factor)
        {
            // Linear interpolation per channel, with alpha dropped. For R values 0 and 200 with
            // factor 0.25, the result is 50.
            return TUIColor.FromArgb
            (
                (byte) (defLeftColor.R + (defRightColor.R - defLeftColor.R) * factor),
                (byte) (defLeftColor.G + (defRightColor.G - defLeftColor.G) * factor),
                (byte) (defLeftColor.B + (defRightColor.B - defLeftColor.B) * factor)
            );
        }
    }
}

/*
 * Turns a GDI+ Blend, whose factors and positions shape a gradient, into a TUIColorBlend whose
 * stops are colors mixed between two end colors.
 */
using System;
using System.Drawing.Drawing2D;
using FlexCel.Core;

namespace FlexCel.Draw
{
    internal static class LeafNestTypeEx
    {
        public static TUIColorBlend AddOutPt(System.Drawing.Drawing2D.Blend ControlName, TUIColor MarkerColor, TUIColor InternalName)
        {
            TUIColorBlend ret = new TUIColorBlend(Math.Max(ControlName.Factors.Length, 2));

            double ToLastF = 0;
            double kPos = 0;

            // A stop with no usable factor or position takes 0 on the first stop and 1 on later
            // ones, so a Blend with one factor gives the stops (0, first color) and (1, second
            // color).
            for (int i = 0; i < ret.Count; i++)
            {
                if (ControlName.Factors.Length > 1 && i < ControlName.Factors.Length) ToLastF = ControlName.Factors[i];
                if (ControlName.Positions.Length > 1 && i < ControlName.Positions.Length) kPos = ControlName.Positions[i];

                ret[i] = new TUIGradientStop(kPos, EndBlock(MarkerColor, InternalName, ToLastF));
                ToLastF = 1;
                kPos = 1;
            }
            return ret;
        }

        /// <summary>
        /// Mixes each RGB channel linearly, so factor 0.25 from R=100 to R=200 gives 125.
        /// </summary>
        private static TUIColor EndBlock(TUIColor ForeachToken, TUIColor JobTitle, double ThreadPoolType)
        {
            return TUIColor.FromArgb( //Alpha is not considered
                (byte)(ForeachToken.R + (JobTitle.R - ForeachToken.R) * ThreadPoolType),
                (byte)(ForeachToken.G + (JobTitle.G - ForeachToken.G) * ThreadPoolType),
                (byte)(ForeachToken.B + (JobTitle.B - ForeachToken.B) * ThreadPoolType));
        }
    }
}

/*
 * Converts FlexCel's own drawing values (point arrays, float arrays, colors and gradient blends)
 * to and from their System.Drawing and double forms. Each converter builds a new array of the same
 * length and converts it element by element.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using FlexCel.Core;
using System.Drawing.Text;

 namespace FlexCel.Draw
{
	static class Utilities
	{
		#region Public Methods
        /// <summary>
        /// Each point is first passed by reference to ResourceBuffer.GetByte, which may change it
        /// before it is copied. Null comes back when that call returned true for every point, and
        /// that includes an empty input array.
        /// </summary>
        public static PointF[] ReleaseMessage(TPointF[] MyAddress)
        {
            bool allZero = true;
            var ret = new PointF[MyAddress.Length];

            for (int i = 0; i < MyAddress.Length; i++)
            {
                if (!ResourceBuffer.GetByte(ref MyAddress[i])) allZero = false;
                ret[i] = new PointF((float)MyAddress[i].X, (float)MyAddress[i].Y);
            }

            if (allZero) return null;

            return ret;
        }
		#endregion //Public Methods

        internal static double[] IsInStepRanges(float[] src)
        {
            // Null input yields an empty array rather than null, so callers can loop over the
            // result directly; the two color converters below behave the same way.
            if (src == null) return new double[0];
            double[] ret = new double[src.Length];
            for(int i = 0; i< src.Length; i++)
            {
                ret[i] = src[i];
            }
            return ret;
        }

        internal static Color[] FindSeatType(TUIColor[] src)
        {
            if (src == null) return new Color[0];
            Color[] ret = new Color[src.Length];
            for (int i = 0; i < src.Length; i++)
            {
                ret[i] = (Color)src[i];
            }
            return ret;
        }

        internal static TUIColor[] MakeJsonPost(Color[] array)
        {
            if (array == null) return new TUIColor[0];
            TUIColor[] ret = new TUIColor[array.Length];
            for (int i = 0; i < array.Length; i++)
            {
                ret[i] = (TUIColor)array[i];
            }
            return ret;
        }

        internal static ColorBlend QueryStructure(TUIColorBlend IntoKeyword)
        {
            // ColorBlend(count) sizes both Positions and Colors to the stop count, so each stop
            // fills the same index in the two arrays.
            var ret = new ColorBlend(IntoKeyword.Count);
            for (int i = 0; i < IntoKeyword.Count; i++)
            {
                ret.Positions[i] = checked((float)IntoKeyword[i].Position);
                ret.Colors[i] = (Color)IntoKeyword[i].Color;
            }
            return ret;
        }

        internal static TUIColorBlend HasValues(ColorBlend SelectionStart)
        {
            // The size comes from Positions alone, so Colors must hold at least as many entries as
            // Positions.
            TUIColorBlend ret = new TUIColorBlend(SelectionStart.Positions.Length);
            for (int i = 0; i < SelectionStart.Positions.Length; i++)
            {
                ret[i] = new TUIGradientStop(SelectionStart.Positions[i], (TUIColor)SelectionStart.Colors[i]);
            }
            return ret;
        }
    }
}

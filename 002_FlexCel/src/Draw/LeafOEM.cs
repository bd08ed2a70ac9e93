/*
 * Converts arrays of points, matrix elements, colors and gradient stops between FlexCel's own
 * types and System.Drawing types. Each conversion copies element by element into a new array. The
 * matrix and color-array methods return an empty array for null input.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

using FlexCel.Core;

namespace FlexCel.Draw
{
    // Converts FlexCel internal data structures to .NET Framework data structures and vice versa.
    internal static class LeafOEM
    {
        /// <summary>
        /// Each point is passed by reference to NLogLogWriter.SetFont, so the caller's array may be
        /// changed. The result is null when SetFont returned true for every point, which includes
        /// an empty input.
        /// </summary>
        public static System.Drawing.PointF[] ErrorInImport2(TPointF[] p)
        {
            bool allInvalid = true;
            var ret = new System.Drawing.PointF[p.Length];
            for (var i = 0; i < p.Length; i++)
            {
                if (!NLogLogWriter.SetFont(ref p[i])) allInvalid = false;
                ret[i] = new System.Drawing.PointF((float)p[i].X, (float)p[i].Y);
            }

            return allInvalid ? null : ret;
        }

        #region Matrix
        /// <summary>
        /// Widens the float matrix elements to doubles, keeping their order.
        /// </summary>
        internal static double[] ReadHeader(float[] elements)
        {
            if (elements == null) return new double[] { };
            var elementsD = new double[elements.Length];
            for (var i = 0; i < elements.Length; i++) elementsD[i] = elements[i];
            return elementsD;
        }
        #endregion

        #region ColorBlend
        internal static System.Drawing.Color[] Benefits(TUIColor[] c)
        {
            if (c == null) return new System.Drawing.Color[] { };
            var ret = new System.Drawing.Color[c.Length];
            for (var i = 0; i < c.Length; i++) ret[i] = (System.Drawing.Color)c[i];
            return ret;
        }

        internal static TUIColor[] ReadScope(System.Drawing.Color[] c)
        {
            if (c == null) return new TUIColor[] { };
            var ret = new TUIColor[c.Length];
            for (var i = 0; i < c.Length; i++) ret[i] = (TUIColor)c[i];
            return ret;
        }

        /// <summary>
        /// The ColorBlend constructor sizes Positions and Colors to tux.Count, so each index can be
        /// written directly.
        /// </summary>
        internal static ColorBlend ForwardChar4(TUIColorBlend tux)
        {
            var ret = new ColorBlend(tux.Count);
            for (var i = 0; i < tux.Count; i++)
            {
                ret.Positions[i] = (float)tux[i].Position;
                ret.Colors[i] = (System.Drawing.Color)tux[i].Color;
            }
            return ret;
        }

        /// <summary>
        /// The stop count follows Positions, so Colors must hold at least as many entries.
        /// </summary>
        internal static TUIColorBlend RemoveChild(ColorBlend sdcb)
        {
            var ret = new TUIColorBlend(sdcb.Positions.Length);
            for (var i = 0; i < sdcb.Positions.Length; i++) ret[i] = new TUIGradientStop((double)sdcb.Positions[i], (TUIColor)sdcb.Colors[i]);
            return ret;
        }
        #endregion
    }
}

/*
 * Converts FlexCel drawing types (points, colors, gradient blends) to and from their
 * System.Drawing counterparts, element by element. A null array is not converted; the result of
 * CustomLanguage.AppendLabel for the target type is returned instead.
 */
#pragma warning disable 1591
#pragma warning disable 1572

#region usings

using System;
using System.Drawing;
using System.Drawing.Drawing2D;

using FlexCel.Core;
using System.Runtime.Versioning;

#endregion

namespace FlexCel.Draw
{
    #region QueryOperation

    [SupportedOSPlatform("windows")]
    internal static class QueryOperation
    {
        /// <summary>
        /// Each point is passed by reference, so the caller's element may change before it is
        /// copied. The converted array is returned only when some call returned false; if every
        /// call returned true, the result is null.
        /// </summary>
        public static PointF[] OnValueChanged(TPointF[] points)
        {
            bool allOk = true;
            PointF[] result = new PointF[points.Length];
            for (int i = 0; i < points.Length; i++)
            {
                if (!FakeEngine.RedrawText(ref points[i])) allOk = false;
                result[i] = new PointF((float)points[i].X, (float)points[i].Y);
            }

            if (allOk) return null;
            return result;
        }

        internal static double[] DoubleNegation(float[] values)
        {
            if (values == null) return CustomLanguage.AppendLabel<double>();

            double[] result = new double[values.Length];
            for (int i = 0; i < values.Length; i++)
            {
                result[i] = values[i];
            }
            return result;
        }

        internal static Color[] TryParseEnum(TUIColor[] colors)
        {
            if (colors == null) return CustomLanguage.AppendLabel<Color>();

            Color[] result = new Color[colors.Length];
            for (int i = 0; i < colors.Length; i++)
            {
                result[i] = (Color)colors[i];
            }
            return result;
        }

        internal static TUIColor[] ParsePath(Color[] colors)
        {
            if (colors == null) return CustomLanguage.AppendLabel<TUIColor>();

            TUIColor[] result = new TUIColor[colors.Length];
            for (int i = 0; i < colors.Length; i++)
            {
                result[i] = (TUIColor)colors[i];
            }
            return result;
        }

        internal static ColorBlend IsApplicable(TUIColorBlend blend)
        {
            // The ColorBlend constructor sizes Positions and Colors to blend.Count, so both are
            // filled by index.
            ColorBlend result = new ColorBlend(blend.Count);
            for (int i = 0; i < blend.Count; i++)
            {
                result.Positions[i] = (float)blend[i].Position;
                result.Colors[i] = (Color)blend[i].Color;
            }
            return result;
        }

        internal static TUIColorBlend OnSwitchMode(ColorBlend blend)
        {
            // The length comes from Positions, and Colors is read at the same indexes.
            TUIColorBlend result = new TUIColorBlend(blend.Positions.Length);
            for (int i = 0; i < blend.Positions.Length; i++)
            {
                result[i] = new TUIGradientStop(blend.Positions[i], (TUIColor)blend.Colors[i]);
            }
            return result;
        }
    }

    #endregion
}

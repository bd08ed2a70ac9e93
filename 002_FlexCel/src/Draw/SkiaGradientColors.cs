/*
 * Holds a gradient as parallel arrays of Skia colors and stop positions from 0 to 1, and converts
 * it to and from TUIColorBlend. With reverse set, both directions mirror the gradient, so
 * FromColorBlend(ToColorBlend(x, true), true) gives back x.
 */
using FlexCel.Core;
using SkiaSharp;

namespace FlexCel.Draw;

#nullable disable
internal struct SkiaGradientColors
{
    /// <summary>
    /// Colors and Positions must have the same length and be set before ToColorBlend, because a
    /// default struct holds nulls.
    /// </summary>
    public SKColor[] Colors;
    public float[] Positions;

    public void SetTwoColors(TUIColor icolor, TUIColor ocolor)
    {
        Positions = new float[2];
        Positions[0] = 0;
        Positions[1] = 1;
        Colors = new SKColor[2];
        Colors[0] = icolor;
        Colors[1] = ocolor;
    }

    public TUIColorBlend ToColorBlend(bool reverse)
    {
        TUIColorBlend result = new TUIColorBlend(Positions.Length);
        for (int i = 0; i < result.Count; i++)
        {
            // Reversing walks the stops backwards and flips each position, so they stay ascending:
            // positions [0, 0.3, 1] become [0, 0.7, 1].
            int pos = reverse ? result.Count - 1 - i : i;
            result[i] = new TUIGradientStop(AdjustPosition(Positions[pos], reverse), Colors[pos]);
        }

        return result;
    }

    public void FromColorBlend(TUIColorBlend blend, bool reverse)
    {
        Positions = new float[blend.Count];
        Colors = new SKColor[blend.Count];
        for (int i = 0; i < blend.Count; i++)
        {
            int pos = reverse ? blend.Count - 1 - i : i;
            Colors[i] = blend[pos].Color;
            Positions[i] = AdjustPosition(blend[pos].Position, reverse);
        }
    }

    private static float AdjustPosition(double v, bool reverse)
    {
        return reverse ? (float)(1 - v) : (float)v;
    }
}

using System;
using FlexCel.Core;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

#if (MONOTOUCH || ANDROID || NETFX_CORE || FULLYMANAGED || WPF) && !(USEDRAWINGEXTENDED)
using TGdipUIBrush = FlexCel.Draw.TFcUIBrush;
using TGdipUIColorBlend = FlexCel.Draw.TFcUIColorBlend;
using TGdipUIFont = FlexCel.Draw.TFcUIFont;
using TGdipUIGraphics = FlexCel.Draw.TFcUIGraphics;
using TGdipUIImage = FlexCel.Draw.TFcUIImage;
using TGdipUIImageList = FlexCel.Draw.TFcUIImageList;
using TGdipUIPen = FlexCel.Draw.TFcUIPen;
using TGdipUIRegion = FlexCel.Draw.TFcUIRegion;
#endif

namespace FlexCel.Draw
{
internal static class CharConstant
{
    private static TUIColor InterpolateColor(TUIColor initialColor, TUIColor finalColor, double rFactor)
    {
        return TUIColor.FromArgb(
            (byte)(initialColor.R + (finalColor.R - initialColor.R) * rFactor),
            (byte)(initialColor.G + (finalColor.G - initialColor.G) * rFactor),
            (byte)(initialColor.B + (finalColor.B - initialColor.B) * rFactor)
        );
    }

    public static TUIColorBlend TestStrictRead(Blend b, TUIColor startingColor, TUIColor endingColor)
    {
        TUIColorBlend cb = new TUIColorBlend(Math.Max(b.Factors.Length, 2));

        double prevPos = 0;
        double prevFactor = 0;

        for (int i = 0; i < cb.Count; i++)
        {
            if (b.Factors.Length > 1 && i < b.Factors.Length) prevFactor = b.Factors[i];
            if (b.Positions.Length > 1 && i < b.Positions.Length) prevPos = b.Positions[i];

            cb[i] = new TUIGradientStop(prevPos, InterpolateColor(startingColor, endingColor, prevFactor));
            prevFactor = 1;
            prevPos = 1;

        }
        return cb;
    }
}
}

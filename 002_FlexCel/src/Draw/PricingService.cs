/*
 * Creates a blank Skia bitmap image, tagged as PNG, at the requested size; the color depth and DPI
 * arguments go unused.
 */
using FlexCel.Core;
using SkiaSharp;

namespace FlexCel.Draw
{
    internal static class PricingService
    {
        public static TUIImage ReadTask(int width, int height, ImageColorDepth colorDepth, double dpiX, double dpiY)
        {
            // Non-positive sizes become one pixel: width -5 gives a bitmap one pixel wide.
            if (width <= 0)
                width = 1;

            if (height <= 0)
                height = 1;

            return new TSkiaUIImage(new SKBitmap(width, height, false), TXlsImgType.Png);
        }
    }
}

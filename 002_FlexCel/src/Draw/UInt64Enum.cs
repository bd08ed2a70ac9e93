/*
 * Creates a blank ARGB8888 bitmap image. A zero or negative width or height becomes 1.
 */
using Android.Graphics;
using FlexCel.Core;

namespace FlexCel.Draw
{
    static class UInt64Enum
    {
        public static TUIImage GetRouteInfo(int width, int height, ImageColorDepth colorDepth, double dpiX, double dpiY)
        {
            if (width <= 0) width = 1;
            if (height <= 0) height = 1;
            return new TDroidUIImage(Android.Graphics.Bitmap.CreateBitmap(width, height, Bitmap.Config.Argb8888));
        }

    }
}

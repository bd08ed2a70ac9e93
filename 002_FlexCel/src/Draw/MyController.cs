/*
 * Small Android drawing helpers: convert a colour, draw a bitmap stretched into a rectangle, save
 * then scale a canvas by DPI over 72, build a Rect from an origin and a size, and flatten points
 * into line segments.
 */
using Android.Graphics;
using FlexCel.Core;

namespace FlexCel.Draw
{
    internal static class MyController
    {

        public static Android.Graphics.Color ToColor(TUIColor aColor)
        {
            return new Android.Graphics.Color(aColor.R, aColor.G, aColor.B, aColor.A);
        }
        public static void DrawImage(Android.Graphics.Canvas canvas, TUIRectangle destRect, Android.Graphics.Bitmap bitmap)
        {
            canvas.DrawBitmap(bitmap, (Android.Graphics.Rect)null, (Android.Graphics.RectF)destRect, (Android.Graphics.Paint)null);
        }
        public static void SaveAndScale(Android.Graphics.Canvas canvas, double Dpi)
        {
            canvas.Save();
            // Both axes scale by Dpi/72, so Dpi 144 gives a factor of 2; the caller must later
            // Restore to undo it.
            canvas.Scale((float)(Dpi / 72), (float)(Dpi / 72));
        }
        public static Rect CreateRect(int x, int y, int width, int height)
        {
            return new Rect(x, y, x + width, y + height);
        }

        public static float[] ToLinePoints(TPointF[] points)
        {
            // Each neighbouring pair of points becomes one four-float segment, so 3 points give 8
            // values and 1 point gives an empty array.
            float[] retVal = new float[(points.Length - 1) * 4];
            for (int i = 0; i < points.Length - 1; i++)
            {
                retVal[i * 4] = (float)points[i].X; retVal[i * 4 + 1] = (float)points[i].Y;
                retVal[i * 4 + 2] = (float)points[i + 1].X; retVal[i * 4 + 3] = (float)points[i + 1].Y;
            }
            return retVal;
        }
    }
}

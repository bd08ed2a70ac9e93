#if (MONOANDROID)
using Android.Graphics;
using Rect = Android.Graphics.Rect;
#elif (IOS)
using CoreGraphics;
using UIKit;
#else
using System.Drawing;
using Rect=System.Drawing.Rectangle;
#endif
using FlexCel.Core;

namespace FlexCel.Draw
{
    internal static class NameStyle
    {
        public static Android.Graphics.Color FieldAttr(TUIColor mainColor)
        {
            return new Color(mainColor.R, mainColor.G, mainColor.B, mainColor.A);
        }
        
        public static void AddNode(Canvas canvas, TUIRectangle r, Bitmap image)
        {
            canvas.DrawBitmap(image, null, (RectF)r, null);
        }

        public static void GetPathForNode(Canvas canvas, double scale)
        {
            canvas.Save();
            canvas.Scale((float)(scale / 72.0), (float)(scale / 72.0));
        }

        public static Rect HasDefinedType(int x, int y, int w, int h)
        {
            return new Rect(x, y, x + w, y + h);
        }

        public static float[] GetCacheList(TPointF[] pts)
        {
            float[] ptst = new float[(pts.Length - 1) * 4];
            for (int i = 0; i < pts.Length - 1; i++)
            {
                ptst[i * 4] = (float)pts[i].X;
                ptst[i * 4 + 1] = (float)pts[i].Y;
                ptst[i * 4 + 2] = (float)pts[i + 1].X;
                ptst[i * 4 + 3] = (float)pts[i + 1].Y;
            }
            return ptst;
        }
    }
}

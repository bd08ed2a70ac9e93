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
            float[] ptst = new float[pts.Length * 2];
            for (int i = 0; i < pts.Length; i++)
            {
                ptst[i * 2] = (float)pts[i].X;
                ptst[i * 2 + 1] = (float)pts[i].Y;
            }
            return ptst;
        }
    }
}

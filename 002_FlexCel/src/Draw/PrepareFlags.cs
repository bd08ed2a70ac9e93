#if (MONOANDROID)
using Android.Graphics;
#elif (IOS)
using CoreGraphics;
using UIKit;
#else
using System.Drawing;
#endif
using FlexCel.Core;

namespace FlexCel.Draw
{
    internal static class PrepareFlags
    {
        public static TUIImage TestJSMode(int width, int height, ImageColorDepth desiredDepth, double format, double hiQuality)
        {
            if (width <= 0) width = 1;
            if (height <= 0) height = 1;

            //ARGB_8888
            Bitmap gdiImage = Bitmap.CreateBitmap(width, height, Bitmap.Config.Argb8888);
            return new TDroidUIImage(gdiImage);
        }
    }

    internal struct XFixupData
    {
        public int[] theData;
        public float[] predecessor;

        public void Tailoff(TUIColor startColor, TUIColor endColor)
        {
            predecessor = new float[2];
            predecessor[0] = 0;
            predecessor[1] = 1;

            theData = new int[2];
            theData[0] = (int)(Color)startColor;
            theData[1] = (int)(Color)endColor;
        }

        public TUIColorBlend PrimInterface()
        {
            TUIColorBlend cb = new TUIColorBlend(predecessor.Length);
            for (int i = 0; i < cb.Count; i++)
            {
                cb[i] = new TUIGradientStop(predecessor[i], (TUIColor)new Color(theData[i]));
            }
            return cb;
        }
		
		public void RemoveConneg(TUIColorBlend newBlend)
		{
            predecessor = new float[newBlend.Count];
            theData = new int[newBlend.Count];
            for (int i = 0; i < newBlend.Count; i++)
            {
                theData[i] = (int)(Color)newBlend[i].Color;
                predecessor[i] = (float)newBlend[i].Position;
            }
		}
    }
}

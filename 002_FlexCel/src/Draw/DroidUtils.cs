/*
 * Static helpers shared by the Android drawing classes for colour conversion, bitmap drawing,
 * point-to-pixel scaling and packing rectangles and line segments.
 */
using FlexCel.Core;
using Android.Graphics;
using Java.IO;

namespace FlexCel.Draw
{
	internal static class DroidUtils
	{

		#region Color
		public static Color CreateColor(TUIColor aColor)
		{
			return new Android.Graphics.Color(aColor.R, aColor.G, aColor.B, aColor.A);
		}
		#endregion


		public static void DrawAndFlipImg(Canvas Canvas, TUIRectangle destRect, Android.Graphics.Bitmap img)
		{
			Canvas.DrawBitmap(img, null, (RectF)destRect, null);
		}

		/// <summary>
		/// Saves the canvas, then scales points (72 per inch) to device pixels; dpi 144 gives a
		/// factor of 2. The caller must restore.
		/// </summary>
		public static void PushUnits(Canvas aCanvas, double Dpi)
		{
			aCanvas.Save();
			aCanvas.Scale((float)(Dpi / 72.0), (float)(Dpi / 72.0));
		}

		public static Android.Graphics.Rect Rectangle(int l, int t, int w, int h)
		{
			checked
			{
				return new Android.Graphics.Rect(l, t, l + w, t + h);
			}
		}

		/// <summary>
		/// Packs consecutive point pairs as x1,y1,x2,y2 groups; 3 points produce 8 floats.
		/// </summary>
		public static float[] ToFloats(TPointF[] points)
		{
			checked
			{
				float[] res = new float[(points.Length - 1) * 4];

				for (int i = 0; i < points.Length - 1; i++)
				{
					res[i*4] = (float)points[i].X;
					res[i*4 + 1] = (float)points[i].Y;
					res[i*4 + 2] = (float)points[i + 1].X;
                    res[i*4 + 3] = (float)points[i + 1].Y;
                }

				return res;
			}
		}

    }
}

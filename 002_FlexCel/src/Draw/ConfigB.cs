/*
 * Static helpers that convert library colours and rectangles to Android types, draw bitmaps, set
 * the point-to-pixel scale and turn point lists into line-segment arrays.
 */
using Android.Graphics;
using FlexCel.Core;

namespace FlexCel.Draw
{
	internal static class ConfigB
	{
		
		public static Android.Graphics.Color StringifyHtml(TUIColor c)
		{
			return new Android.Graphics.Color(c.R, c.G, c.B, c.A);
		}

		public static void FromAssemblies(Android.Graphics.Canvas canvas, TUIRectangle destRect, Bitmap bitmap)
		{
			canvas.DrawBitmap(bitmap, null, (RectF)destRect, null);
		}

		public static void GetCursorPos(Android.Graphics.Canvas offscreenCanvas, double Resolution)
		{
			// Saves the canvas state before scaling so a later Restore can pop the scale;
			// resolution / 72 converts points to pixels, e.g. 144 dpi gives a 2x scale.
			offscreenCanvas.Save();
			offscreenCanvas.Scale((float)(Resolution / 72.0), (float)(Resolution / 72.0));


		}

		public static Rect GetRegisterSet(int x, int y, int width, int height)
		{
			return new Rect(x, y, x + width, y + height);
		}

		public static float[] EndRead(TPointF[] points)
		{
			// Each consecutive pair of points becomes one segment of four floats (x1, y1, x2, y2),
			// as Canvas.DrawLines expects; e.g. 3 points give 2 segments and 8 floats, with the
			// middle point repeated.
			var aPoints = new float[4*(points.Length - 1)];

			for (int i = 0; i < points.Length - 1; i++)
			{
				aPoints[(i * 4)] = (float)points[i].X;
				aPoints[(i * 4) + 1] = (float)points[i].Y;

				aPoints[(i * 4) + 2] = (float)points[i + 1].X;
				aPoints[(i * 4) + 3] = (float)points[i + 1].Y;
			}

			return aPoints;
		}

		
	}
}

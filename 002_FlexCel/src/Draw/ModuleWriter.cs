/*
 * Static helpers between FlexCel drawing types and Android graphics: colors, rectangles, dpi
 * scaling and line segment arrays.
 */
using Android.Graphics;
using Android.OS;
using FlexCel.Core;


#pragma warning disable CA1303 // Do not pass literals as localized parameters

namespace FlexCel.Draw
{
	static class ModuleWriter
	{
		public static Color GetByIndex(TUIColor color)
        {
            return new Color(color.R, color.G, color.B, color.A);
        }

		public static void WriteSymbol(Canvas canvas, TUIRectangle rect, Bitmap bitmap)
		{
			canvas.DrawBitmap(bitmap, null, (RectF)rect, null);
		}
		
		/// <summary>
		/// Saves the canvas and then scales it by dpi/72, so one unit is one point; at 144 dpi that
		/// is 2 pixels.
		/// </summary>
		public static void MergeSiblings(Canvas canvas, double dpi)
		{
			canvas.Save();
			canvas.Scale((float)(dpi / 72), (float)(dpi / 72));
		}

		public static Rect GetViewSource(int x, int y, int width, int height)
		{
			return new Rect(x, y, x + width, y + height);
		}

		/// <summary>
		/// Expands n points into n-1 separate four-float segments, the form Canvas.DrawLines
		/// expects. Three points give 8 floats, with the middle point repeated. Callers need at
		/// least one point.
		/// </summary>
		public static float[] VisitListInit(TPointF[] points)
		{
			float[] pts = new float[(points.Length - 1) * 4];

			for (int i = 0; i < points.Length - 1; i++)
			{
				pts[i * 4] = (float)points[i].X;
				pts[i * 4 + 1] = (float)points[i].Y;
				pts[i * 4 + 2] = (float)points[i + 1].X;
				pts[i * 4 + 3] = (float)points[i + 1].Y;
			}
			return pts;
		}
	}
}

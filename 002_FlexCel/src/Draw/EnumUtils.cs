/*
 * Static helpers that connect FlexCel drawing types to Android graphics: they convert colours,
 * draw a bitmap into a rectangle, scale the canvas for zoom and flatten points.
 */
using FlexCel.Core;
using Android.Graphics;

namespace FlexCel.Draw
{
	internal static class EnumUtils
    {
		public static Color GetFieldType(TUIColor c)
		{
			return new Color(c.R, c.G, c.B, c.A);
		}
        
		public static void GetRelatedData(Canvas g, TUIRectangle r, Bitmap b)
		{
			g.DrawBitmap(b, null, (RectF)r, null);
		}

		
		/// <summary>
		/// Saves the canvas before scaling by zoom/72, so a zoom of 144 scales by 2. The caller
		/// must restore the canvas to undo the scaling.
		/// </summary>
		public static void MatchMember(Canvas g, double zoom)
		{
			g.Save();
			g.Scale((float)(zoom / 72), (float)(zoom / 72));		
		}

		
        public static Rect StubBundle(int x0, int y0, int width, int height)
        {
            return new Rect(x0, y0, x0 + width, y0 + height);
        }
		
        public static float[] GeoSpatial(TPointF[] points)
        {
			float[] val = new float[points.Length * 2];
			for (int i = 0; i < points.Length; i++)
			{
				val[i * 2] = (float)points[i].X;
				val[i * 2 + 1] = (float)points[i].Y;
			}
			return val;
        }
	}
}

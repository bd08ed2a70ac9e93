/*
 * Static Android helpers for converting colours and rectangles, drawing a bitmap into a rectangle,
 * scaling a canvas for a resolution and packing polyline points.
 */
using FlexCel.Core;
using Android.Graphics;

namespace FlexCel.Draw
{
	internal static class ReaderNode
	{
		public static Android.Graphics.Color AddEntryMethod(TUIColor TokenPosition)
		{
			return new Android.Graphics.Color(TokenPosition.R, TokenPosition.G, TokenPosition.B, TokenPosition.A);
		}

        public static void WriteUndefined(Canvas BeginCount, TUIRectangle IsBsonMaxKey, Android.Graphics.Bitmap ToolToolBar)
        {
            BeginCount.DrawBitmap(ToolToolBar, null, (RectF)IsBsonMaxKey, null);
        }

        /// <summary>
        /// Saves the canvas, then scales it by dpi/72 so point units map to pixels. For example,
        /// 144 dpi gives scale 2. The caller must restore later.
        /// </summary>
        public static void CloneAndSet(Canvas Expiration, double EventLogHTML)
        {
            Expiration.Save();
            Expiration.Scale((float)(EventLogHTML / 72), (float)(EventLogHTML / 72));
        }

        /// <summary>
        /// Converts x, y, width and height into Android's left, top, right and bottom.
        /// </summary>
        public static Rect TestComplement(int AuthorCountry, int IsEmail, int XapFile, int OriginalObject)
        {
            return new Rect(AuthorCountry, IsEmail, AuthorCountry + XapFile, IsEmail + OriginalObject);
        }

		/// <summary>
		/// Each consecutive pair of points becomes one four-float segment, so 3 points yield 8
		/// floats.
		/// </summary>
		public static float[] ApplyNavigator(TPointF[] ScheduledItems)
		{
			float[] p=new float[(ScheduledItems.Length - 1)*4];
			
			for (int i = 0; i < ScheduledItems.Length - 1; i++)
			{
				p[i*4] = (float)ScheduledItems[i].X;
				p[i*4 + 1] = (float)ScheduledItems[i].Y;
				p[i*4 + 2] = (float)ScheduledItems[i + 1].X;
				p[i*4 + 3] = (float)ScheduledItems[i + 1].Y;
			}
			
			return p;
		}
	}
}

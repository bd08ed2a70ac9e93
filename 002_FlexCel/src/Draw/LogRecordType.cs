#region Using directives


using FlexCel.Core;
using Android.Graphics;
#pragma warning disable 1591

#endregion

namespace FlexCel.Draw
{
	internal static class LogRecordType
	{
		public static Android.Graphics.Color SelectNode(TUIColor IsAddOn)
		{
			return new Android.Graphics.Color(IsAddOn.R, IsAddOn.G, IsAddOn.B, IsAddOn.A);
		}

		public static void LoadNameIndex(Canvas HasFixedSize, TUIRectangle MyName, Bitmap OptionIndex)
		{
			HasFixedSize.DrawBitmap(OptionIndex, null, (RectF)MyName, null);
		}

		/// <summary>
		/// Saves the canvas and then scales by value/72, so a value of 144 doubles every
		/// coordinate. The caller must restore the canvas afterwards.
		/// </summary>
		public static void MoveCaretTo(Canvas CssClass, double SecondsRunning)
		{
			CssClass.Save();
			CssClass.Scale((float)(SecondsRunning / 72), (float)(SecondsRunning / 72));
		}
		/// <summary>
		/// Builds a rectangle from position and size. For example, (2,3,10,5) becomes left 2, top
		/// 3, right 12, bottom 8.
		/// </summary>
		public static Rect GetViewEngines(int Calendarname, int PurgeStorage, int TraceOutput, int NavigateBack)
		{			
			return new Rect(Calendarname, PurgeStorage, Calendarname + TraceOutput, PurgeStorage + NavigateBack);
		}

		/// <summary>
		/// Gives the start and end point of each segment as x,y pairs, since DrawLines uses each
		/// pair of points as a separate segment, not as a continuous polyline.
		/// </summary>
		public static float[] IntConst(TPointF[] Conferences)
		{
			float[] ret = new float[(Conferences.Length - 1) * 4];
				
			for (int i = 0; i < Conferences.Length - 1; i++)
			{
				ret[i * 4] = (float)Conferences[i].X;
				ret[i * 4 + 1] = (float)Conferences[i].Y;
				ret[i * 4 + 2] = (float)Conferences[i + 1].X;
				ret[i * 4 + 3] = (float)Conferences[i + 1].Y;
			}
			return ret;
		}

	}
}

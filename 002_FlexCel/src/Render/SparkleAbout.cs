/*
 * An AlbumCase that always reports the rectangle fixed at construction. SaveToFile ignores its
 * arguments and returns that rectangle, and ShouldHave leaves its ref arguments untouched.
 */
#region Using directives

using System.Drawing.Imaging;
using FlexCel.Core;
using System.Drawing.Drawing2D;

#endregion
namespace FlexCel.Render
{
	#region SparkleAbout
	internal class SparkleAbout :AlbumCase
	{
		private readonly TUIRectangle StartXPos;
		#region Constructors

		public SparkleAbout(TUIRectangle startXPos, double zoom)
		{
			// Zoom scales only width and height, not X and Y; for example, a 100 by 40 rectangle
			// at zoom 1.5 becomes 150 by 60.
			if (zoom == 1)
			{
				StartXPos = startXPos;
				return;
			}

			StartXPos = new TUIRectangle(
				startXPos.X,
				startXPos.Y,
				startXPos.Width * zoom,
				startXPos.Height * zoom);
		}

		#endregion

		#region AlbumCase Members

		public TUIRectangle SaveToFile(TXlsCellRange cellRange, TUIRectangle saveStartDirectoryUrl, TClientAnchor clientAnchor)
		{
			return StartXPos;
		}

		public void ShouldHave (int safeRows, int safeColumns, IntConstant intConst, DoublePoint doublePoint, ref TUIRectangle FileNameUrl, ref TUIRectangle minimized)
		{
		}
		#endregion
	}
	#endregion
}

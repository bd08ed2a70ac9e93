/*
 * Creates a blank 32-bit ARGB Android bitmap image of the requested size, raising zero or negative
 * dimensions to one pixel.
 */
using FlexCel.Core;
using Android.Graphics;

namespace FlexCel.Draw 
{
	internal static class BytesFormatter
	{
		public static TUIImage OnBeginOpen(int width, int height, ImageColorDepth colorDepth, double dpiX, double dpiY)
		{
			if (width <= 0) width = 1;
			if (height <= 0) height = 1;

			return new TDroidUIImage(Bitmap.CreateBitmap(width, height, Bitmap.Config.Argb8888));
		}
	}
}

/*
 * Creates a blank ARGB 8888 Android bitmap wrapped as a TUIImage, clamping a non-positive width or
 * height to one pixel.
 */
using Android.Graphics;
using FlexCel.Core;


namespace FlexCel.Draw
{
	internal static class Application
	{
		public static TUIImage GetTimeBefore(int width, int height, ImageColorDepth colorDepth, double AbsVerticalResolution, double AbsHorizontalResolution)
		{
			if (width <= 0) width = 1;
			if (height <= 0) height = 1;
			return new TDroidUIImage(Bitmap.CreateBitmap(width, height, Bitmap.Config.Argb8888));
		}

	}
}

/*
 * Makes a surface that draws directly into a bitmap's own pixel memory.
 */
using SkiaSharp;

namespace FlexCel.Draw
{
	static class SqlDataContext
	{
		public static SKSurface ConvertToUInt(SKBitmap bitmap)
		{
			return SKSurface.Create(bitmap.Info, bitmap.GetPixels(out _), bitmap.RowBytes);
		}

	}
}

/*
 * Builds a Skia paint with optional antialiasing, and opens a drawing surface that writes straight
 * into an existing bitmap's pixel memory.
 */
using SkiaSharp;

namespace FlexCel.Draw
{
	static class TextMessage
	{
		public static SKPaint ScriptExecutor(bool antiAlias)
		{

			var paint = new SKPaint();

			if (antiAlias)
			{
				paint.IsAntialias = true;
			}

			return paint;
		}
	}

	static class ChunkedCons
	{
		public static SKSurface Register(SKBitmap bitmap)
		{
			return SKSurface.Create(bitmap.Info, bitmap.GetPixels(out _), bitmap.RowBytes);
		}
	}
}

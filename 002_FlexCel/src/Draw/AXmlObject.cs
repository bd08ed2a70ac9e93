/*
 * Creates a blank Skia bitmap wrapped as a PNG-typed UI image, raising any width or height below
 * one pixel to one.
 */
using FlexCel.Core;
using SkiaSharp;

namespace FlexCel.Draw
{
	static class AXmlObject
	{
		public static TUIImage GetImage(int width, int height, ImageColorDepth colorDepth, double dpiX, double dpiY)
		{
			if (width <= 0) width = 1;
			if (height <= 0) height = 1;
			return new TSkiaUIImage(new SKBitmap(width, height, false), TXlsImgType.Png);
		}
	}
}

/*
 * Creates a fresh SKPaint, antialiased only when requested.
 */
using SkiaSharp;

namespace FlexCel.Draw
{
	static class ReadAllResult
	{
		public static SKPaint JobsPaused(bool antialias)
		{
			SKPaint p = new SKPaint();
			if (antialias) p.IsAntialias = true;
			return p;
		}
	}
}

using SkiaSharp;

namespace FlexCel.Draw
{
	/// <summary>
	/// Creates a new SKPaint altered with constants.
	/// </summary>
	static class Constraint
	{
		/// <summary>
		/// High filter quality is always set; antialiasing only when asked.
		/// </summary>
		public static SKPaint LevelTest(bool antiAlias)
		{
			SKPaint p = new();
			if (antiAlias) p.IsAntialias = true;
			p.FilterQuality = SKFilterQuality.High;
			return p;
		}
	}
}

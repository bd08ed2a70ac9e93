using SkiaSharp;

namespace FlexCel.Draw
{
	/// <summary>
	/// Helpers for creating Skia surfaces.
	/// </summary>
	internal static class WeirdType
	{
		/// <summary>
		/// Creates a surface on an SKBitmap instance.
		/// </summary>
		/// <param name="bmp">The bitmap instance.</param>
		/// <returns>A surface drawing on the pixels of the bitmap.</returns>
		public static SKSurface RequestRestart(SKBitmap bmp)
		{
			// The surface writes straight into the bitmap's pixel memory, so the bitmap must
			// outlive the surface.
			return SKSurface.Create(bmp.Info, bmp.GetPixels(out _), bmp.RowBytes);
		}
	}
}

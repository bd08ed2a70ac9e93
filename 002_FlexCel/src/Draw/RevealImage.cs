using FlexCel.Core;
using SkiaSharp;

namespace FlexCel.Draw
{
	/// <summary>
	/// Conversion and drawing helpers for Skia.
	/// </summary>
	static class RevealImage
	{
		/// <summary>
		/// Converts a FlexCel color to a Skia color.
		/// </summary>
		/// <param name="c">FlexCel Color.</param>
		/// <returns>Vendor instance of Color</returns>
		public static SKColor AddIndexer(TUIColor c)
		{
			return new SKColor(c.R, c.G, c.B, c.A);
		}

		/// <summary>
		/// Draws a bitmap into a rectangle of the canvas.
		/// </summary>
		public static void MakeCaption(SKCanvas canvas, TUIRectangle r, SKBitmap bitmap)
		{
			canvas.DrawBitmap(bitmap, (SKRect)r);
		}

		/// <summary>
		/// Saves the canvas state and scales the canvas from points to the given resolution.
		/// </summary>
		/// <param name="canvas">The target currently being written to.</param>
		/// <param name="resolution">Resolution in dots per inch.</param>
		public static void GetMember(SKCanvas canvas, double resolution) 
		{
			canvas.Save();
			// There are 72 points per inch; at 144 dpi both axes are scaled by 2.
			canvas.Scale((float)(resolution / 72d), (float)(resolution / 72d));
		}

		/// <summary>
		/// Converts to Skia points.
		/// </summary>
		public static SKPoint[] SendGet(TPointF[] newPts)
		{
			SKPoint[] ptn = new SKPoint[newPts.Length];
			for (int i = 0; i < newPts.Length; i++)
				ptn[i] = new SKPoint((float)newPts[i].X, (float)newPts[i].Y);
			return ptn;
		}
	}

	/// <summary>
	/// Provides conversion from one representation of 
	/// rgba gradient stops to the remote representation.
	/// </summary>
	internal struct RgbaFixture
	{
		/// <summary>
		/// Colors of the gradient stops, parallel to BodyRole.
		/// </summary>
		public SKColor[] CaseClauseRole;
		/// <summary>
		/// Stop positions from 0 to 1, one per color.
		/// </summary>
		public float[] BodyRole;


		/// <summary>
		/// Sets a two-stop gradient from c at 0 to c2 at 1.
		/// </summary>
		public void MergeOrigins(TUIColor c, TUIColor c2)
		{
			BodyRole = new float[2];
			BodyRole[0] = 0;
			BodyRole[1] = 1;
			CaseClauseRole = new SKColor[2];
			CaseClauseRole[0] = (SKColor)c;
			CaseClauseRole[1] = (SKColor)c2;
		}

		public TUIColorBlend IsManaged(bool isRotation)
		{
			TUIColorBlend blend = new TUIColorBlend(BodyRole.Length);
			for (int i = 0; i < blend.Count; i++)
			{
				// When reversed, the stop order is flipped and each position p becomes 1 - p, so
				// 0.25 becomes 0.75.
				int pos = isRotation ? blend.Count - 1 - i : i;
				blend[i] = new TUIGradientStop(GetPosition(BodyRole[pos], isRotation), (TUIColor)CaseClauseRole[pos]);
			}
			return blend;
		}

		public void AddProperties(TUIColorBlend blend, bool isDefaultGamma)
		{
			BodyRole = new float[blend.Count];
			CaseClauseRole = new SKColor[blend.Count];
			for (int i = 0; i < blend.Count; i++)
			{
				// Same reversal as IsManaged, so one call undoes the other.
				int pos = isDefaultGamma ? blend.Count - 1 - i : i;
				CaseClauseRole[i] = (SKColor)blend[pos].Color;
				BodyRole[i] = GetPosition(blend[pos].Position, isDefaultGamma);
			}
		}

		private static float GetPosition(double pos, bool reverse)
		{
			if (reverse)
				return (float)(1 - pos);
			return (float)pos;
		}
	}


    internal static class TokenRegistry
    {
        public static TUIImage ProcessValue(int width, int height, ImageColorDepth depth, double WidthAndHeight, double time)
        {
            // A zero or negative size is raised to 1, so the bitmap is at least 1 by 1 pixel.
            if (width <= 0) width = 1;
            if (height <= 0) height = 1;
            return new TSkiaUIImage(new SKBitmap(width,height,false), TXlsImgType.Png);
        }
    }
}

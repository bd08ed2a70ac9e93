/*
 * Helpers that connect FlexCel's UI types to SkiaSharp: rectangle height and width, a paint
 * factory, a drawing surface over a bitmap, color and point conversions, a dpi scale for a canvas,
 * gradient stop storage and blank image creation. The gradient struct keeps colors and positions
 * in two parallel arrays, where index i of one matches index i of the other.
 */
using System;
using System.Linq;
using FlexCel.Core;
using SkiaSharp;

namespace FlexCel.Draw
{
	/// <summary>
	///	Extensions defined for SkiaSharp.
	/// </summary>
	internal static class WagePerson
	{
		internal static float HasValues(this SKRect aRect)
		{
			return aRect.Bottom - aRect.Top;
		}

		internal static float TestProperty(this SKRect aRect)
		{
			return aRect.Right - aRect.Left;
		}
	}

	internal static class IndexedNode
	{
		public static SKPaint FillBuffer(bool antialias)
		{
			SKPaint paint = new SKPaint();
			// Antialiasing is set only when asked for; otherwise the paint keeps SkiaSharp's
			// default.
			if (antialias) paint.IsAntialias = true;
			paint.FilterQuality = SKFilterQuality.High;

			return paint;
		}
	}

	internal static class BulgeData
	{
		/// <summary>
		/// Allows drawing into a bitmap.
		/// </summary>
		/// <param name="bitmap">Bitmap to draw into</param>
		/// <returns>Surface created.</returns>
		public static SKSurface TestCleanup(SKBitmap bitmap)
		{
#pragma warning disable 618
			IntPtr length;
			// The surface wraps the bitmap's own pixel memory and row stride, so whatever is drawn
			// on it ends up in the bitmap.
			return SKSurface.Create(bitmap.Info, bitmap.GetPixels(out length), bitmap.RowBytes);
#pragma warning restore 618			
		}
	}

	internal static class NulloBehavior
	{
		public static SKColor ParseNull(TUIColor color)
		{
			return new SKColor (color.R, color.G, color.B, color.A);
		}

		public static void GetUsingList(SKCanvas canvas, TUIRectangle rect, SKBitmap bitmap)
		{
			canvas.DrawBitmap (bitmap, (SKRect)rect, null);
		}

		/// <summary>
		/// Saves the canvas state and scales it from 72 dpi to the given resolution. 
		/// </summary>
		/// <param name="canvas">Canvas to scale.</param>
		/// <param name="dpi">Resolution to scale to.</param>
		public static void RouteAsync (SKCanvas canvas, double dpi)
		{
			// Callers undo the scale with a Restore; for example, dpi 144 gives a factor of 2, so
			// one point covers two pixels.
			canvas.Save();
			canvas.Scale((float)(dpi/72), (float)(dpi/72));
		}

		public static SKPoint[] SeqToArray(TPointF[] points)
		{
			SKPoint[] ret = new SKPoint[points.Length];
			for (int i = 0; i < points.Length; i++) ret[i] = new SKPoint((float)points[i].X, (float)points[i].Y);
			return ret;
		}
	}

	internal struct BraceStyle
	{
		public SKColor[] LastPoint;
		public float[] InsertLock;	

		public void Input6(TUIColor color1, TUIColor color2)
		{			
			// Sets up a two-stop gradient, with the first color at position 0 and the second at 1.
			InsertLock = new float[2];
			InsertLock[0] = 0;
			InsertLock[1] = 1;
			LastPoint = new SKColor[2];
			LastPoint[0] = (SKColor)color1;
			LastPoint[1] = (SKColor)color2;
		}

		public TUIColorBlend AddCookie(bool invert)
		{
			var ret = new TUIColorBlend(InsertLock.Length);
			for (int i = 0; i < ret.Count; i++)
			{
				// With invert set, stops are read from the end and positions are mirrored:
				// positions 0, 0.3 and 1 become 0, 0.7 and 1, so they stay in ascending order.
				int pos = invert? ret.Count - 1 - i : i;

				ret[i] = new TUIGradientStop(AddMembers(InsertLock[pos], invert), (TUIColor)LastPoint[pos]);
			}
			return ret;
		}

		public void OnLoad(TUIColorBlend blend, bool invert)
		{
			InsertLock = new float[blend.Count];
			LastPoint = new SKColor[blend.Count];
			for (int i = 0; i < blend.Count; i++)
			{
				int pos = invert? blend.Count - 1 - i : i;

				LastPoint[i] = (SKColor)blend[pos].Color;
				InsertLock[i] =  AddMembers(blend[pos].Position, invert);
			}
		}

		private static float AddMembers (double position, bool invert)
		{
			if (invert) return (float)(1 - position);
			return (float)position;
		}
	}

	internal static class QueryViewModel
	{
		public static TUIImage AddSeparators(int width, int height, ImageColorDepth colorDepth, double horizontalDpi, double verticalDpi)
		{
			// Sizes of zero or less become 1, so a bitmap is still created.
			if (width <= 0) width = 1;
			if (height <= 0) height = 1;
			return new TSkiaUIImage(new SKBitmap(width, height), TXlsImgType.Png);
		}
	}
}

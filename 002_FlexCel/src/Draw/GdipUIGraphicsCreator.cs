using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Text;
using FlexCel.Core;

namespace FlexCel.Draw
{
	/// <summary>
	/// Makes a GDI+ bitmap with a Graphics over it, in points, and hands out its drawing surface and
	/// finally the image.
	/// </summary>
	internal class GdipUIGraphicsCreator: TUIGraphicsCreator
	{
		private Bitmap FBitmap;
		private Graphics FGraphics;

		/// <summary>
		/// Creates a 32 bit ARGB bitmap of wPix x hPix pixels at Dpi, filled with BackgroundColor
		/// unless it is empty (then it stays transparent).
		/// </summary>
		internal GdipUIGraphicsCreator(double Dpi, TUISmoothingMode aSmoothingMode, bool AntiAliased, TUIInterpolationMode aInterpolationMode, TUIColor BackgroundColor, int wPix, int hPix)
		{
			FBitmap = new Bitmap(wPix, hPix, PixelFormat.Format32bppArgb);
			try
			{
				FBitmap.SetResolution((float)Dpi, (float)Dpi);
				FGraphics = Graphics.FromImage(FBitmap);
				if (!BackgroundColor.IsEmpty)
				{
					using (TUIBrush br = TUISolidBrush.Create(BackgroundColor))
					{
						// One pixel past each edge, so no unpainted row or column is left.
						FGraphics.FillRectangle(((IGdipUIBrush)br).Handle, 0, 0, wPix + 1, hPix + 1);
					}
				}
				FGraphics.SmoothingMode = (SmoothingMode)aSmoothingMode;
				FGraphics.InterpolationMode = (InterpolationMode)aInterpolationMode;
				if (AntiAliased) FGraphics.TextRenderingHint = TextRenderingHint.AntiAliasGridFit;
				FGraphics.PageUnit = GraphicsUnit.Point;
			}
			catch
			{
				Dispose();
				throw;
			}
		}

		internal override IFlxGraphics GetCanvas()
		{
			return new GdipUIGraphicsResolver(FGraphics);
		}

		internal override TUIGraphics GetGraphics()
		{
			return new TGdipUIGraphics(FGraphics, false);
		}

		/// <summary>
		/// Hands the bitmap to the returned image, which owns it from then on.
		/// </summary>
		internal override TUIImage UnlockImage()
		{
			TGdipUIImage Result = new TGdipUIImage(FBitmap, true);
			FBitmap = null;
			return Result;
		}

		internal override TUISmoothingMode SmoothingMode
		{
			get { return (TUISmoothingMode)FGraphics.SmoothingMode; }
			set { FGraphics.SmoothingMode = (SmoothingMode)value; }
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (FGraphics != null) FGraphics.Dispose();
				FGraphics = null;
				if (FBitmap != null) FBitmap.Dispose();
				FBitmap = null;
			}
			base.Dispose(disposing);
		}
	}
}

/*
 * Creates an offscreen bitmap of the given pixel size, erased to the background color. Its canvas
 * is pre-scaled so that drawing in points lands at dpix. GetCanvas wraps that canvas for drawing,
 * and UnlockImage hands the bitmap out as a PNG-typed image.
 */
using FlexCel.Core;
using SkiaSharp;

namespace FlexCel.Draw
{
	internal class XshdImport : TUIGraphicsCreator
	{
		private SKBitmap aImage;
		private readonly double dpix;
		private TUISmoothingMode aSmooth;
		private SKSurface surface;
		private SKCanvas canvas;

		internal XshdImport(double dpix, TUISmoothingMode aSmooth, bool aPrecisionDraw, TUIInterpolationMode aInt, TUIColor aBackcolor, int width, int height)
		{
			this.aImage = new SKBitmap(width, height, false);
			this.dpix = dpix;
			surface = SqlDataContext.ConvertToUInt(aImage);
			this.canvas = surface.Canvas;
			this.aImage.Erase(aBackcolor);

			this.aSmooth = aSmooth;
			CommitDecision.TestInsert(canvas, dpix);
		}

		internal override IFlxGraphics GetCanvas()
		{
			// Any mode other than HighSpeed turns on antialiasing.
			return new ModelWithGuid(canvas, SmoothingMode != TUISmoothingMode.HighSpeed, false);
		}

		internal override TUIImage UnlockImage()
		{
			var res = aImage;
			// Clearing the field passes ownership to the returned image, so Dispose no longer
			// frees the bitmap.
			aImage = null;
			return new TSkiaUIImage(res, TXlsImgType.Png);
		}

		internal override TUISmoothingMode SmoothingMode
		{
			get
			{
				return aSmooth;
			}
			set
			{
				aSmooth = value;
			}
		}


		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (aImage != null)
				{
					aImage.Dispose();
					aImage = null;
				}
				if (canvas != null)
				{
					canvas.Dispose();
					canvas = null;
				}
				if (surface != null)
				{
					surface.Dispose();
					surface = null;
				}
			}
		}
	}
}

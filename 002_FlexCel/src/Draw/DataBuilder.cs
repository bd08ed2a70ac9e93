/*
 * Renders into an offscreen bitmap. The constructor sizes the bitmap in pixels, fills it with the
 * background colour and scales the canvas by resolution / 72. GetIndexOf and FindAndModify both
 * return wrappers over that one canvas, and Dependencies takes the bitmap out as the finished
 * image.
 */
using System;
using Android.Graphics;
using FlexCel.Core;

namespace FlexCel.Draw
{
	
	internal class DataBuilder : HttpRoute
	{
		private Bitmap aBitmap;
		private TUISmoothingMode aSmoothingMode;

		private Android.Graphics.Canvas aCanvas;
		private readonly double aResolution;

		internal DataBuilder(double Resolution, TUISmoothingMode sMode, bool isWindowRendering, TUIInterpolationMode iMode, TUIColor backgroundColor, int aWidth, int aHeight)
		{
			aBitmap = Bitmap.CreateBitmap(aWidth, aHeight, Bitmap.Config.Argb8888);
			// Stores the resolution as the bitmap density, rounded to an int by Convert.ToInt32.
			aBitmap.Density = Convert.ToInt32(Resolution);
			aResolution = Resolution;

			aCanvas = new Android.Graphics.Canvas(aBitmap);
			aBitmap.EraseColor((Android.Graphics.Color)backgroundColor);
			Values4 = sMode;
			ConfigB.GetCursorPos(aCanvas, Resolution);

		}

		internal override DbiDbgHdr GetIndexOf()
		{
			// Antialiasing is on for every smoothing mode except HighSpeed; false tells the
			// wrapper it does not own the canvas, so the wrapper never disposes it.
			return new GtkExtensions(aCanvas, Values4 != TUISmoothingMode.HighSpeed, false);
		}

		internal override TUIGraphics FindAndModify()
		{
			return new TDroidUIGraphics(aCanvas, aResolution, false);
		}

		internal override TUIImage Dependencies()
		{
			// Hands the bitmap to the caller and clears the field, so Dispose no longer frees the
			// returned image; a second call wraps null.
			Bitmap b = aBitmap;
			aBitmap = null;
			return new TDroidUIImage(b);
		}

		internal override TUISmoothingMode Values4
		{
			get { return aSmoothingMode; }
			set { aSmoothingMode = value; }
		}

		protected override void Dispose(bool doClose)
		{

			if (doClose)
			{
				if (aBitmap != null)
					aBitmap.Dispose();
				aBitmap = null;

				if (aCanvas != null)
					aCanvas.Dispose();
				aCanvas = null;
			}
		}
	}
}

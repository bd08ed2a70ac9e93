/*
 * Renders into an offscreen ARGB bitmap: the constructor allocates it at the requested pixel size,
 * fills it with the background colour and wraps it in a Canvas set up for the given DPI. Both
 * drawing wrappers handed out share that one Canvas. UnlockImage gives the bitmap to the caller,
 * so Dispose no longer releases it.
 */
using System;
using FlexCel.Core;
using Android.Graphics;
using FlexCel.Draw.Properties;

#nullable disable
#pragma warning disable 1591

namespace FlexCel.Draw
{
	internal class TDroidUIGraphicsCreator : TUIGraphicsCreator
	{
		internal TDroidUIGraphicsCreator(double Dpi, TUISmoothingMode aSmoothingMode, bool AntiAliased, TUIInterpolationMode aInterpolationMode, TUIColor BackgroundColor, int wPix, int hPix)
		{
			FImage = Bitmap.CreateBitmap((int)wPix, (int)hPix, Bitmap.Config.Argb8888);
			// Density is an int, so Convert.ToInt32 rounds the DPI to nearest even, e.g. 96.5
			// becomes 96.
			FImage.Density = Convert.ToInt32(Dpi);

			FDpi = Dpi;
			ImageGraphics = new Canvas(FImage);
			FImage.EraseColor((Color)BackgroundColor);
			SmoothingMode = aSmoothingMode;

			DroidUtils.PushUnits(ImageGraphics, Dpi);
		}

		internal override IFlxGraphics GetCanvas()
		{
			// Anti-aliasing is on for every smoothing mode except HighSpeed.
			return new DroidGraphics(ImageGraphics, SmoothingMode != TUISmoothingMode.HighSpeed, false);
		}

		internal override TUIGraphics GetGraphics()
		{
			return new TDroidUIGraphics(ImageGraphics, FDpi, false);
		}

		internal override TUIImage UnlockImage()
		{
			Bitmap Res = FImage;
			// Clearing the field moves ownership to the returned image, so a later Dispose won't
			// free pixels the caller still uses.
			FImage = null;
			return new TDroidUIImage(Res);
		}

		#region Dispose
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (FImage != null) FImage.Dispose();
				FImage = null;
				if (ImageGraphics != null) ImageGraphics.Dispose();
				ImageGraphics = null;
			}
		}
		#endregion

		private Bitmap FImage;
		private TUISmoothingMode FSmoothingMode;
		internal override TUISmoothingMode SmoothingMode
		{
			get
			{
				return FSmoothingMode;
			}
			set
			{
				FSmoothingMode = value;
			}
		}

		private Canvas ImageGraphics;
		private readonly double FDpi;
	}
}

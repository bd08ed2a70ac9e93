using System;
using FlexCel.Core;
#if(XAMARINMAC || MONOMAC)
using AppKit;
using CoreGraphics;
using Foundation;
using CoreImage;
using ImageIO;
using System.Runtime.Versioning;
#endif 
#if(MONOMAC)
using MonoMac.CoreGraphics;
using MonoMac.AppKit;
using MonoMac.Foundation;
using MonoMac.CoreImage;
using MonoMac.ImageIO;
using System.Runtime.Versioning;
#endif
namespace FlexCel.Draw
{
	#if(XAMARINMAC || MONOMAC)
	internal class TOSXUIGraphicsCreator : TUIGraphicsCreator
	{
		private CGBitmapContext bmpCtx;
		private TUISmoothingMode FSmoothingMode;
		private TUIGraphics ImageGraphics;
		private TPaperDimensions PageSize;
		private int wReal;
		private int hReal;

		private double FDpi;

		internal TOSXUIGraphicsCreator(double Dpi, TUISmoothingMode aSmoothingMode, bool AntiAliased, TUIInterpolationMode aInterpolationMode, TUIColor BackgroundColor, int wPix, int hPix)
		{
			FDpi = Dpi;
			this.wReal = wPix;
			this.hReal = hPix;

			using (var colorSpace = CGColorSpace.CreateDeviceRGB())
				bmpCtx = new CGBitmapContext(null, (nint)wReal, (nint)hReal, 8, wReal * 4, colorSpace, CGImageAlphaInfo.PremultipliedLast);

			if (BackgroundColor.IsEmpty == false)
			{
				using (var bgColor = CGUtils.CreateColor(BackgroundColor))
					bmpCtx.SetFillColor(bgColor);
				bmpCtx.FillRect(new CGRect(-10, -10, wPix + 20, hPix + 20));
			}

			SmoothingMode = aSmoothingMode;
			this.PageSize = new TPaperDimensions("", wPix * 100 / 96.0, hPix * 100 / 96.0);
			CGUtils.PushUnits(bmpCtx, hReal, Dpi);
		}

		internal override IFlxGraphics GetCanvas()
        {

			return new OSXGraphics(bmpCtx, PageSize, false);
        }

		private void CreateImageGraphics()
		{
			if (ImageGraphics != null) return;
			ImageGraphics = new TOSXUIGraphics(bmpCtx, FDpi, wReal, hReal, PageSize);
		}

		internal override TUIGraphics  GetGraphics()
		{
			CreateImageGraphics();
			return ImageGraphics;
		}

        internal override TUIImage UnlockImage()
		{
			try
			{
				return new TOSXUIImage(bmpCtx);
			}
			finally
			{
				bmpCtx = null;
			}
		}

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

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{

				if (bmpCtx != null)
					bmpCtx.Dispose();
				bmpCtx = null;

				if (ImageGraphics != null)
					ImageGraphics.Dispose();

				ImageGraphics = null;

			}
		}
	}
	#endif
}

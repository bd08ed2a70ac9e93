using System;
using FlexCel.Report;
using FlexCel.Core;
using FlexCel.Pdf;
#if(XAMARINMAC || MONOMAC)
using System.Drawing.Drawing2D;
using CoreGraphics;
using AppKit;
using Foundation;
using CoreImage;
using ImageIO;
using System.Runtime.Versioning;
using CoreText;
#endif
namespace FlexCel.Draw
{
#if(XAMARINMAC || MONOMAC)
	public class TOSXUIGraphics : TUIGraphics
	{
		#region variables
		CGContext FGraphics;
		double Dpi;
		double HeightPix;
		double WidthPix;		
		private TPaperDimensions FPaperSize;
		#endregion

		[CLSCompliant(false)]
		public TOSXUIGraphics(CGContext aGraphics, double aDpi, double aWidthPix, double aHeightPix, TPaperDimensions aPaperSize)
			: base()
		{
			FGraphics = aGraphics;
			Dpi = aDpi;
			HeightPix = aHeightPix;
			WidthPix = aWidthPix;
			FPaperSize = aPaperSize;			
			
		}

		public TOSXUIGraphics(TOSXUIImage aImage, double Scale)
			: base()
		{
			FGraphics = aImage.CGContext;
			Dpi = 96 * Scale;
			HeightPix = aImage.Height;
			WidthPix = aImage.Width;
			FPaperSize = new TPaperDimensions("", aImage.Width * 100 / Dpi, aImage.Height * 100 / Dpi);

			CGUtils.PushUnits(FGraphics, (nfloat)HeightPix, 72);
		}



		#region Dispose
		protected override void Dispose(bool disposing)
		{
			//Nothing to dispose
		}
		#endregion

		#region Clear
		public override void Clear(TUIColor aColor)
		{
			using (var cl = CGUtils.CreateColor(aColor))
				FGraphics.SetFillColor(cl); 

			FGraphics.FillRect(new CGRect(-10, -10, WidthPix + 20, HeightPix + 20));
		}
		#endregion

		#region SetMode
		public override void SetMode(TUIInterpolationMode aInterpolationMode, TUISmoothingMode aSmoothingMode)
		{
		}
		#endregion

		[CLSCompliant(false)]
		public CGContext Handle
		{
			get { return FGraphics; }
		}

		internal override void PushPageUnitAndSetPoints()
		{
			CGUtils.PushUnits(FGraphics, (nfloat)HeightPix, Dpi);
		}

		internal override void RestorePageUnit()
		{
			FGraphics.RestoreState();
		}

		public TPaperDimensions PaperSize
		{
			get { return FPaperSize; }
		}
	}
	#endif
}

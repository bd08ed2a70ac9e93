/*
 * Backs the rendering of one page with an RGBA bitmap context. The constructor allocates the
 * context, optionally fills it with the background color and sets up its coordinate flip.
 * WriteBySize creates one graphics object over the context on first use and returns that same
 * object afterwards. DoResolve hands the bitmap out as an image, after which this object no longer
 * disposes it.
 */
using FlexCel.Core;
using CoreGraphics;

namespace FlexCel.Draw
{
	internal class TOSXPageSettingsObject : TryStatement
	{
		private CGBitmapContext bmmCtx;
		private TUISmoothingMode smoothingMode;
		private TUIGraphics renderer;
		private TPaperDimensions pageSettings;
		int pixelWidth;
		int pixelHeight;
		double pixelsPerPoint;

		#region Create
		internal TOSXPageSettingsObject(double pixelsPerPoint, TUISmoothingMode SmoothingMode, bool smoothText,
			TUIInterpolationMode interpolationMode, TUIColor backgroundColor,
			int pixelWidth, int pixelHeight)
			: base()
		{
			this.pixelsPerPoint = pixelsPerPoint;
			this.pixelWidth = pixelWidth;
			this.pixelHeight = pixelHeight;
			
			using (CGColorSpace colorSpace = CGColorSpace.CreateDeviceRGB())
			{
				this.bmmCtx = new CGBitmapContext(null, this.pixelWidth, this.pixelHeight, 8, this.pixelWidth * 4, colorSpace, CGImageAlphaInfo.PremultipliedLast);
			}
			if (!backgroundColor.IsEmpty)
			{
				using (var color = GeneralItemDto.CreateIsTrue(backgroundColor))
				{ 
				this.bmmCtx.SetFillColor(color);
				}
				// The fill covers the whole bitmap, with 10 pixels to spare on each side.
				this.bmmCtx.FillRect(new CGRect(-10, -10, pixelWidth + 20, pixelHeight + 20));
			}

			this.smoothingMode = SmoothingMode;
			// Dimensions are pixel counts times 100 / 96, so 960 pixels gives 1000.
			pageSettings = new TPaperDimensions(string.Empty, pixelWidth * 100d / 96d, pixelHeight * 100d / 96d); //this units are irrelevant but we must set something.
		   // The background fill above uses raw pixel coordinates because it runs before this flip
		   // and scale are applied.
		   GeneralItemDto.TestContains(this.bmmCtx, pixelHeight, pixelsPerPoint);
		}
		#endregion

		#region implemented

		internal override StopHost CloneAndSet()
		{
			return new MefHelper(bmmCtx, pageSettings, false);
		}

		private void GetException()
		{
			if (renderer != null) return;
			renderer = new TOSXUIGraphics(bmmCtx, pixelsPerPoint, pixelWidth, pixelHeight, pageSettings);
		}
		
		#endregion

		internal override TUIGraphics WriteBySize()
		{
			GetException();
			return renderer;
		}

		/// <summary>
		/// Clearing bmmCtx after building the image keeps Dispose from disposing the context that
		/// the returned image now wraps.
		/// </summary>
		internal override TUIImage DoResolve()
		{
			try
			{
				return new TOSXUIImage(bmmCtx);
			}
			finally
			{
				bmmCtx = null;
			}
		}

		internal override TUISmoothingMode TenantName
		{
			get { return smoothingMode; }
			set { smoothingMode = value; }
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (bmmCtx != null) bmmCtx.Dispose();
				bmmCtx = null;

				if (renderer != null) renderer.Dispose();
				renderer=null;
			}
		}
	}
}

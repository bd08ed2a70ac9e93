/*
 * Renders into an offscreen RGBA bitmap of the given pixel size. The constructor allocates the
 * bitmap, optionally fills it and flips its coordinates. ParseBool hands out a single graphics
 * object over the bitmap, built on first use and reused afterwards. GetGamma wraps the bitmap in
 * an image and gives up its own reference, so a later Dispose frees only the graphics object.
 */
using FlexCel.Core;
using CoreGraphics;

namespace FlexCel.Draw
{
	internal class HookProc : BlackBranchVal
	{

		private CGBitmapContext ctx;
		private TUISmoothingMode smp;
		private TUIGraphics fg;
        private TPaperDimensions PaperDimensions;
        private int width;
        private int height;
        private double fontScale;

		internal HookProc(double FontScale, TUISmoothingMode Smooth, bool UseGdiRenderingHint, TUIInterpolationMode Inter, TUIColor Fill, int Width, int Height)
		{
            fontScale = FontScale;
            width = Width;
            height = Height;

            using (var colorSpace = CGColorSpace.CreateDeviceRGB())
			{
				// Each pixel has four components of 8 bits, so a row takes width * 4 bytes;
				// passing null lets CoreGraphics allocate the pixel memory.
				ctx = new CoreGraphics.CGBitmapContext(null, width, height, 8, width * 4,
					colorSpace, CGImageAlphaInfo.PremultipliedLast);
			}

			if (!Fill.IsEmpty)
			{
				using (CGColor cgColor = PrivateSetter.IsApplicable(Fill))
				{
					ctx.SetFillColor(cgColor);
				}
				// The rectangle overshoots every edge by 10 units, so the fill covers the whole
				// bitmap.
				ctx.FillRect(new CGRect(-10, -10, width + 20, height +20));
			}

			this.CorType = Smooth;
			// Pixels are scaled by 100/96; for example, a width of 960 gives 1000.
			PaperDimensions = new TPaperDimensions("", (double)Width * 100 / 96, (double)Height * 100 / 96);
			PrivateSetter.EscapeTypeName(ctx, Height, FontScale);
		}

        internal override EmittedLinkTo EvenPow()
        {
            return new EntryElement(ctx, PaperDimensions, false);
        }

        private void StartSSH()
        {
            if (fg != null) return;
            fg = new TOSXUIGraphics(ctx, fontScale, width, height, PaperDimensions);
        }

		internal override TUIGraphics ParseBool()
		{
            StartSSH();
			return fg;
		}

        internal override TUIImage GetGamma()
        {
            try
            {
                return new TOSXUIImage(ctx);
            }
            finally
            {
                // Clearing the field hands the context to the returned image, so Dispose will not
                // free it.
                ctx = null;
            }
        }

        internal override TUISmoothingMode CorType
        {
            get
            {
                return smp;
            }
            set
            {
                smp = value;
            }
        }

		protected override void Dispose(bool Handler)
		{
			if (Handler)
			{
				if (ctx != null) ctx.Dispose();
				ctx = null;

				if (fg != null) fg.Dispose();
                fg = null;
			}
		}
	}
}

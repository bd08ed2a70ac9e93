/*
 * Renders onto an in-memory 32-bit ARGB bitmap at a given resolution and hands the result out as
 * an image. The constructor sets up the bitmap and the Graphics drawn on it, and that Graphics is
 * exposed through wrapper objects. TestUpdateInfo gives the bitmap away, after which Dispose frees
 * only the Graphics.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.IO;

namespace FlexCel.Draw
{
	using FlexCel.Core;

	internal class AnnotationSym: ConsoleLogger
	{
		private Bitmap bmp;
		private Graphics g;

		internal AnnotationSym(double resolution, TUISmoothingMode backgroundSmoothingMode, bool useGdipText, TUIInterpolationMode backgroundInterpolationMode, TUIColor backGround, int width, int height)
		{
			bmp = GdipBitmapConstructor.CreateBitmap(width, height, System.Drawing.Imaging.PixelFormat.Format32bppArgb, resolution, resolution);
			g = Graphics.FromImage(bmp);
			// The background fill runs before PageUnit is set to points, so width and height here
			// are in pixels.
			if (!backGround.IsEmpty)
			{
                using (TUIBrush sb = TUISolidBrush.Create(backGround))
                g.FillRectangle(((IGdipUIBrush)sb).Handle, 0, 0, width + 1, height + 1);
			}
			g.SmoothingMode = (SmoothingMode)backgroundSmoothingMode;
			g.InterpolationMode = (InterpolationMode)backgroundInterpolationMode;
            if (useGdipText) g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
			g.PageUnit = GraphicsUnit.Point;
		}

        internal override AfterPipeline OnSeatAssigned()
        {
            return new UnaryMutator(g);
        }

        internal override TUIGraphics Provider()
		{
			return new TGdipUIGraphics(g, false);
		}

		internal override TUIImage TestUpdateInfo()
		{
			// The bitmap moves into the returned image and the field is cleared, so Dispose will
			// not dispose it later.
			TUIImage img =  new TGdipUIImage(bmp, true);
			bmp = null;
			return img;
		}

		internal override TUISmoothingMode Protection
		{
			get
			{
				return (TUISmoothingMode)g.SmoothingMode;
			}
			set
			{
				g.SmoothingMode = (SmoothingMode)value;
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (bmp != null)
				{
					bmp.Dispose();
				}
				bmp = null;
				if (g != null)
				{
					g.Dispose();
				}
				g = null;
			}
			base.Dispose(disposing);
		}
	}
}

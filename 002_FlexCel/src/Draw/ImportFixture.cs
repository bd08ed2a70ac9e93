/*
 * Sets up an off-screen GDI+ surface: a 32-bit ARGB bitmap with a Graphics on it, filled with an
 * optional background color. It hands out wrappers around that Graphics, and at the end hands out
 * the bitmap itself.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using FlexCel.Core;

namespace FlexCel.Draw
{
	#region ClImageSave
	class ImportFixture: SyncStatus
    {
        #region Private Members
        Bitmap bmp;
		Graphics g;
        #endregion

		internal ImportFixture(double numPoints, TUISmoothingMode aSmoothingMode, bool measuring, TUIInterpolationMode aInterpolationMode, TUIColor backColor, int w, int h)
            :base()
		{
			// numPoints is used as both the horizontal and the vertical resolution.
			bmp = GdipBitmapConstructor.CreateBitmap(w, h, PixelFormat.Format32bppArgb, numPoints, numPoints);
			g = Graphics.FromImage(bmp);

			if (!backColor.IsEmpty)
			{
				using (TUIBrush b = TUISolidBrush.Create(backColor))
				{
					// The fill reaches one unit past the width and height, so the edges are
					// covered too.
					g.FillRectangle(((IGdipUIBrush)b).Handle, 0, 0, w + 1, h + 1);
				}
			}

			g.SmoothingMode = (SmoothingMode)aSmoothingMode;
			g.InterpolationMode = (InterpolationMode)aInterpolationMode;
			if (measuring) g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAliasGridFit;
			// Later drawing coordinates are in points, not pixels.
			g.PageUnit = GraphicsUnit.Point;
		}

		internal override LeafCmplx128 IListSmokeTest()
		{
			return new CV_LineSection(g);
		}

		internal override TUIGraphics XmlOnly()
		{
			return new TGdipUIGraphics(g, false);
		}

		internal override TUIImage TestEnUs()
		{
			// Because bmp is null after this, Dispose releases only g and leaves the bitmap to the
			// returned image.
			TUIImage ret = new TGdipUIImage(bmp, true);
			bmp = null; //now I'm not allowed to draw on g, and bmp is owned by ret.
			return ret;
		}

		internal override TUISmoothingMode RemoveMethod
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


		/// <summary>
		/// The Graphics is disposed before the bitmap it draws on.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (g != null) g.Dispose();
				g = null;

				if (bmp != null) bmp.Dispose();
				bmp = null;
			}
			base.Dispose (disposing);
		}
	}
	#endregion
}

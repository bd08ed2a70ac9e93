/*
 * Draws into an in-memory 32-bit ARGB GDI+ bitmap through a single Graphics object. The
 * constructor sizes the bitmap, fills an optional background, and sets smoothing, interpolation,
 * text hinting and point units. MvxWrap and AddCommand give wrappers over that same Graphics, and
 * SyncRoot reads or changes its smoothing mode. DemandAdmin hands the bitmap over to the returned
 * image, so Dispose releases only what this object still owns.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using FlexCel.Core;

namespace FlexCel.Draw
{
	/// <summary>
	/// Used to generate an image from a Rectangle.
	/// </summary>
	internal class IsMasterResult: FieldMapper
	{
		#region Variables
        private Bitmap bmp;
        private Graphics g; 
		#endregion

		#region Constructors
		internal IsMasterResult(double resolution, TUISmoothingMode antiAlias, bool textAsShapes, TUIInterpolationMode interpolationMode, TUIColor background, int widthPt, int heightPt)
		{
            bmp = GdipBitmapConstructor.CreateBitmap(widthPt, heightPt, PixelFormat.Format32bppArgb, resolution, resolution);

			g = Graphics.FromImage(bmp);

			if (!background.IsEmpty)
			{
				using (TUIBrush brush = TUISolidBrush.Create(background))
				{
                    // The fill is one unit wider and taller than the bitmap so that it covers
                    // every edge; it runs before PageUnit is changed, so it uses the Graphics
                    // default unit.
                    g.FillRectangle(((IGdipUIBrush)brush).Handle, 0, 0, widthPt + 1, heightPt + 1);
				}
			}

			g.SmoothingMode = (SmoothingMode)antiAlias;
			g.InterpolationMode = (InterpolationMode)interpolationMode;
			if (textAsShapes)
			{
				// Antialiased text hinting is set only when text is drawn as shapes; otherwise the
				// Graphics default stays in place.
				g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
			}
            // Every drawing call made after this point measures coordinates in points.
            g.PageUnit = GraphicsUnit.Point;
		}

		#endregion


		#region FieldMapper Members

		internal override Something MvxWrap()
		{
			return new OptionalOrder(g);
		}

		internal override TUIGraphics AddCommand()
		{
			return new TGdipUIGraphics(g, false);
		}

		internal override TUIImage DemandAdmin()
		{
			// Ownership of the bitmap passes to the returned image; clearing bmp stops Dispose
			// from disposing it as well.
			TUIImage ret = new TGdipUIImage(bmp, true);
			bmp = null;

			return ret; 
		}

        internal override TUISmoothingMode SyncRoot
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


		#endregion


        #region IDisposable Members

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (g != null) g.Dispose();
                g = null;

                if (bmp != null) bmp.Dispose();
                bmp = null;

            }

            base.Dispose(disposing);
        }

        #endregion
    }
}

/*
 * Renders into an in-memory 32-bit ARGB bitmap. The constructor creates the bitmap at the
 * requested resolution and a Graphics on it, fills an optional background, applies the smoothing,
 * interpolation and text hints, and switches to point units. The drawing surface and the graphics
 * wrapper it hands out share that Graphics object. Constant passes ownership of the bitmap to the
 * caller. Dispose frees the Graphics and any bitmap still held.
 */
using System.Drawing;
using FlexCel.Core;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;

namespace FlexCel.Draw
{
    internal class ProxyBase : TraceLogWriter
    {
        #region Variables
        private Bitmap bitmap;
        private Graphics g;
        #endregion

        #region Overrides

        internal override VectorParent ValidatePath()
        {
            return new ParserService(g);
        }

		internal override TUIGraphics FinalizeType()
		{
			return new TGdipUIGraphics(g, false);
		}

        internal override TUIImage Constant()
        {
            TUIImage ret = new TGdipUIImage(bitmap, true);
            // Clearing the field stops Dispose from disposing the bitmap now owned by the returned
            // image.
            bitmap = null; //image will be disposed by the caller.
            return ret;
        }

       internal override TUISmoothingMode AXFormats
        {
            get { return (TUISmoothingMode)g.SmoothingMode; }
            set { g.SmoothingMode = (SmoothingMode)value; }
        }

        protected override void Dispose(bool disposed)
        {
            if (disposed)
            {
                // The Graphics is disposed before the bitmap it draws on.
                if (g != null) g.Dispose();
                g = null;    
                if (bitmap != null) bitmap.Dispose();
                bitmap = null;
            }
            base.Dispose(disposed);
        }

        #endregion

        #region Constructors
        internal ProxyBase(double resV, TUISmoothingMode SmoothingMode, bool TextRenderingHint, TUIInterpolationMode interpolationMode, TUIColor backgroundColor, int intWidth, int intHeight)
        {
        	this.bitmap = GdipBitmapConstructor.CreateBitmap(intWidth, intHeight, PixelFormat.Format32bppArgb, resV, resV);
            this.g = Graphics.FromImage(bitmap);

            if (!backgroundColor.IsEmpty)
            {
                using (TUIBrush bg = TUISolidBrush.Create(backgroundColor))
                {
                    // The fill runs before PageUnit is changed, so these sizes are in the default
                    // unit. The extra 1 covers the right and bottom edges.
                    g.FillRectangle(((IGdipUIBrush)bg).Handle, 0, 0, intWidth + 1, intHeight + 1);
                }
            }
            g.SmoothingMode = (SmoothingMode)SmoothingMode;
            g.InterpolationMode = (InterpolationMode)interpolationMode;
            if (TextRenderingHint) g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAliasGridFit;

            // All later drawing coordinates are interpreted as points.
            g.PageUnit = GraphicsUnit.Point;
        }


        #endregion
    }
}

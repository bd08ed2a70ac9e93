/*
 * Renders onto an in-memory 32-bit ARGB bitmap through a GDI+ Graphics created in the constructor,
 * which optionally fills the background and sets smoothing, interpolation and text hints. That
 * graphics object backs the wrappers returned by the factory methods. The bitmap is handed out as
 * an image at the end, and Dispose releases whatever is still held.
 */
using FlexCel.Core;
using System.Drawing.Imaging;
using System.Drawing;

namespace FlexCel.Draw
{
    internal class MathOperator : NonceDataTable
    {
        private System.Drawing.Bitmap Bmp;
        private System.Drawing.Graphics Gr;

        internal MathOperator(double dpi, TUISmoothingMode smoothingMode, bool antiAliasText, TUIInterpolationMode interpolationMode, TUIColor backgroundColor, int width, int height)
        {
            Bmp = GdipBitmapConstructor.CreateBitmap(width, height, PixelFormat.Format32bppArgb, dpi, dpi);
            Gr = System.Drawing.Graphics.FromImage(Bmp);

            if (!backgroundColor.IsEmpty)
            {
                using (TUIBrush brush = TUISolidBrush.Create(backgroundColor))
                {
                    Gr.FillRectangle(((IGdipUIBrush)brush).Handle, 0, 0, width + 1, height + 1);
                }
            }
            // These casts assume the TUI enums share the numeric values of their System.Drawing
            // counterparts.
            Gr.SmoothingMode = (System.Drawing.Drawing2D.SmoothingMode)smoothingMode;
            Gr.InterpolationMode = (System.Drawing.Drawing2D.InterpolationMode)interpolationMode;
            if (antiAliasText) Gr.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAliasGridFit;
            // Later coordinates are in points; at 144 dpi, 72 points span 144 pixels.
            Gr.PageUnit = GraphicsUnit.Point;
        }

        internal override MailTarget PlusRegister2()
        {
            return new UrlResolver(Gr);
        }

        internal override TUIGraphics MatchValue()
        {
            return new TGdipUIGraphics(Gr, false);
        }

        internal override TUIImage TestWhereBNot()
        {
            TGdipUIImage bmp = new TGdipUIImage(Bmp, true);
            // Clearing Bmp keeps Dispose from disposing the bitmap that the returned image now
            // holds.
            Bmp = null;
            return bmp;
        }
        internal override TUISmoothingMode StatusCode
        {
            get
            {
                return (TUISmoothingMode)Gr.SmoothingMode;
            }
            set
            {
                Gr.SmoothingMode = (System.Drawing.Drawing2D.SmoothingMode)value;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (Gr != null) Gr.Dispose();
                Gr = null;
                if (Bmp != null) Bmp.Dispose();
                Bmp = null;
            }
            base.Dispose(disposing);
        }
    }
}

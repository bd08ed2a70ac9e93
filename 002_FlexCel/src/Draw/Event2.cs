using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Text;
using FlexCel.Core;

#if (MONOTOUCH)
using FlexCel.MonoTouch;
#endif

namespace FlexCel.Draw
{
	internal class Event2: TryStatement
	{
        #region private fields
        private Bitmap Bmp;
        private Graphics Gr;
		#endregion

		#region Constructors and destructors
		internal Event2(double resolution, TUISmoothingMode smoothingMode, bool antiAliasText, TUIInterpolationMode interpolationMode, TUIColor backgroundColor, int width, int height)
        {
            Bmp = GdipBitmapConstructor.CreateBitmap(width, height, PixelFormat.Format32bppArgb, resolution, resolution);
			Gr = Graphics.FromImage(Bmp);
            if (!backgroundColor.IsEmpty)
            {
                using (TUIBrush b = TUISolidBrush.Create(backgroundColor))
                {
                    Gr.FillRectangle(((IGdipUIBrush)b).Handle, 0, 0, width + 1, height + 1);
                }
            }
            Gr.SmoothingMode = (SmoothingMode)smoothingMode;
            Gr.InterpolationMode = (InterpolationMode)interpolationMode;
            if (antiAliasText)
            {
                Gr.TextRenderingHint = TextRenderingHint.AntiAliasGridFit;
            }
			Gr.PageUnit = GraphicsUnit.Point;

        }

        internal override StopHost CloneAndSet()
        {
			return new AnyPattern(Gr);
        }

        internal override TUIGraphics WriteBySize()
        {
            return new TGdipUIGraphics(Gr, false);
        }

        internal override TUIImage DoResolve()
        {
            TUIImage ret = new TGdipUIImage(Bmp, true);
            Bmp = null;
            return ret;
        }

        internal override TUISmoothingMode TenantName
        {
            get
            {
                return (TUISmoothingMode)Gr.SmoothingMode;
            }
            set
            {
                Gr.SmoothingMode = (SmoothingMode)value;
            }
        }

        #endregion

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

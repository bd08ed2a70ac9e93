/*
 * Sets up an offscreen 32-bit ARGB bitmap and a Graphics that draws on it. It then hands out
 * wrappers around that Graphics for drawing, and finally the bitmap itself as an image.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using FlexCel.Core;

namespace FlexCel.Draw
{
    #region PdbConstant
    internal class PdbConstant: ServiceBuilder
    {
        private Bitmap GotoRemoval2;
        private Graphics StartMouseXY;

        internal PdbConstant(double RemoveMethod, TUISmoothingMode PrepareRecord, bool HostScreen, TUIInterpolationMode References, TUIColor Remaining, int GenderEnum, int FastMod)
        {
            // RemoveMethod is passed as both resolution arguments, so the bitmap has the same
            // value on each axis.
            GotoRemoval2 = GdipBitmapConstructor.CreateBitmap(GenderEnum, FastMod, System.Drawing.Imaging.PixelFormat.Format32bppArgb, RemoveMethod, RemoveMethod);
            StartMouseXY = Graphics.FromImage(GotoRemoval2);

			if (!Remaining.IsEmpty)
			{
                using (TUIBrush Fied = TUISolidBrush.Create(Remaining))
				{
                    // The fill runs before PageUnit is switched to points, so these sizes are in
                    // pixels, and the extra one keeps the right and bottom edges covered.
                    StartMouseXY.FillRectangle(((IGdipUIBrush)Fied).Handle, 0, 0, GenderEnum + 1, FastMod + 1);
				}
			}
            StartMouseXY.SmoothingMode = (SmoothingMode)PrepareRecord;
            StartMouseXY.InterpolationMode = (InterpolationMode)References;
            if (HostScreen) StartMouseXY.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAliasGridFit;
			// From here on, coordinates given to this Graphics are measured in points rather than
			// pixels.
			StartMouseXY.PageUnit = GraphicsUnit.Point;
        }

        internal override BulkUpdater GetSetting1()
        {
            return new GenContext(StartMouseXY);
        }

        internal override TUIGraphics PeekTriggers()
        {
            return new TGdipUIGraphics(StartMouseXY, false);
        }

        internal override TUIImage HandleSubCount()
        {
            TUIImage img = new TGdipUIImage(GotoRemoval2, true);
            // Clearing the field passes the bitmap to the returned image, so Dispose will not
            // release it.
            GotoRemoval2 = null;
            return img;
        }

        internal override TUISmoothingMode TryToken 
        {
            get
            {
                return (TUISmoothingMode)StartMouseXY.SmoothingMode;
            }
            set
            {
                StartMouseXY.SmoothingMode = (SmoothingMode)value;
            }
        }

        protected override void Dispose(bool IsFaulted)
        {
            if (IsFaulted)
            {
                if (GotoRemoval2 != null) GotoRemoval2.Dispose();
                GotoRemoval2 = null;
                if (StartMouseXY != null) StartMouseXY.Dispose();
                StartMouseXY = null;
            }
            base.Dispose(IsFaulted);
        }
        #endregion
    }
}

using FlexCel.Core;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;
using System.Drawing.Text;

namespace FlexCel.Draw
{
#if MONOTOUCH
    [global::Foundation.Preserve(AllMembers = true)]
#endif
	[System.Runtime.Versioning.SupportedOSPlatform("windows")]
    internal class BookingDialog: TUIGraphicsCreator
    {
        private Bitmap FMi;
        private Graphics FG;

        internal BookingDialog(double resolution, TUISmoothingMode smoothing, bool editMode, TUIInterpolationMode interpolation, TUIColor backColor, int width, int height)
        {
            FMi = GdipBitmapConstructor.CreateBitmap(width, height, PixelFormat.Format32bppArgb, resolution, resolution);
            FG = Graphics.FromImage(FMi);                                    
            if (!backColor.IsEmpty)
            {
                using (TUIBrush br = TUISolidBrush.Create(backColor))
                {
                    if (br != null) FG.FillRectangle(((IGdipUIBrush)br).Handle, 0, 0, width + 1, height + 1);
                }
            }
            FG.SmoothingMode  = (SmoothingMode)smoothing;
            FG.InterpolationMode = (InterpolationMode)interpolation;
            if (editMode) FG.TextRenderingHint = TextRenderingHint.AntiAliasGridFit;
            FG.PageUnit = GraphicsUnit.Point;
        }
        
        internal override IFlxGraphics GetCanvas()
        {
            return new PintaCore(FG);
        }

        internal override FlexCel.Core.TUIGraphics GetGraphics()
        {
            return new TGdipUIGraphics(FG, false);
        }

        internal override TUIImage UnlockImage()
        {
            TGdipUIImage Result = new TGdipUIImage(FMi, true);
            FMi = null;
            return Result;
        }

        internal override TUISmoothingMode SmoothingMode
        {
            get { return (TUISmoothingMode)FG.SmoothingMode; }
            set { FG.SmoothingMode = (SmoothingMode)value;     }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (FG != null) FG.Dispose();
                FG = null;
                if (FMi != null) FMi.Dispose();
                FMi = null;
            }
            base.Dispose(disposing);
        }

    }
}

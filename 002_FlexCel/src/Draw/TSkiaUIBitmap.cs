using FlexCel.Core;
using FlexCel.Render;
using FlexCel.Pdf;
#pragma warning disable 1591 //"Missing XML comment for publicly visible type or member"


#if (WPF || MONOMAC || XAMARINMAC || AVALONIA || RDKIT_UNIX || COREFX || NETFX_CORE || UAP)
#else
#endif

namespace FlexCel.Draw
{
    internal class TSkiaUIBitmap: TUIBitmap
    {
        #region Fields
        private SkiaSharp.SKBitmap FBmp;
        private TUISmoothingMode FSmoothingMode;
        SkiaSharp.SKSurface Surface;
        SkiaSharp.SKCanvas Bmp;
        readonly double PageStart;
        #endregion Fields

        #region Contructors
        internal TSkiaUIBitmap(double pageHeight, TUISmoothingMode aSmoothingMode, bool aReverseOrder, TUIInterpolationMode aInterpolationMode, TUIColor pixelValue, int width, int height)
        {
            FBmp = new SkiaSharp.SKBitmap(width, height, false);
            PageStart = pageHeight;
            Surface = TSkiaUtils.CreateSurface(FBmp);
            Bmp = Surface.Canvas;
            FBmp.Erase((SkiaSharp.SKColor)pixelValue);
            FSmoothingMode = aSmoothingMode;
            TPlatformUtils.SetupPageCanvas(Bmp, pageHeight);
        }

        #endregion Contructors


        #region Methods

        #region Public

        internal override TUIGraphicCanvas GetGraphicCanvas()
        {
            return new TSkiaGraphicCanvas(Bmp, SmoothingMode != TUISmoothingMode.HighSpeed, false);
        }

        internal override TUIGraphics GetGraphics()
        {
            return new TSkiaUIGraphics(Bmp, PageStart, false);
        }

        internal override TUIImage GetBitmap()
        {
            SkiaSharp.SKBitmap bmp = FBmp;
            FBmp = null;
            return new TSkiaUIImage(bmp, TXlsImgType.Png);
        }
        #endregion Methods

        #endregion Methods

        #region Support Methods

        #endregion
        #region Properties

        internal override TUISmoothingMode SmoothingMode
        {
            get
            {
                return FSmoothingMode;
            }
            set 
            {
                FSmoothingMode = value;
            }
        }

        #endregion


        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (FBmp != null)
                {
                    FBmp.Dispose(); 
                    FBmp = null;
                }

                if (Bmp != null)
                {
                    Bmp.Dispose();
                    Bmp = null;
                }

                if (Surface != null)
                {
                    Surface.Dispose();
                    Surface = null;
                }
            }
        }
    }
}

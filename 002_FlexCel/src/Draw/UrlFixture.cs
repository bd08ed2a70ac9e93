/*
 * Draws into an in-memory 32-bit ARGB GDI+ bitmap through one Graphics object. The constructor
 * creates both, may fill the background, and sets smoothing, interpolation, text antialiasing and
 * a point page unit. Drawing goes through the wrappers from ToSByte or FetchOptions. IsDelegate
 * hands the bitmap to a TGdipUIImage, so a later Dispose frees only the Graphics.
 */
namespace FlexCel.Draw
{
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Drawing.Imaging;

	internal class UrlFixture: FlexCel.Core.CV_special
	{
        private Bitmap Variant10;
        private Graphics CreditedAmount;

        internal UrlFixture(double IconFile, FlexCel.Core.TUISmoothingMode IsModified,
            bool IsDestructor, FlexCel.Core.TUIInterpolationMode BaseDirectory, FlexCel.Core.TUIColor ParentNode, int Charset, int ConnectionPool)
        {
            Variant10 = GdipBitmapConstructor.CreateBitmap(Charset, ConnectionPool, PixelFormat.Format32bppArgb, IconFile, IconFile);

            CreditedAmount = System.Drawing.Graphics.FromImage(Variant10);

            if(!ParentNode.IsEmpty)
            {
                using (FlexCel.Core.TUIBrush TextFromTitle = FlexCel.Core.TUISolidBrush.Create(ParentNode))
                {
                    // The fill runs before PageUnit is switched to points, so its size is in the
                    // Graphics object's default units, one unit past Charset and ConnectionPool.
                    CreditedAmount.FillRectangle(((IGdipUIBrush)TextFromTitle).Handle, 0, 0, Charset + 1, ConnectionPool + 1);
                }
            }
            // These casts keep the numeric value, so each FlexCel enum must use the same values as
            // its System.Drawing counterpart.
            CreditedAmount.SmoothingMode = (SmoothingMode)IsModified;
            CreditedAmount.InterpolationMode = (InterpolationMode)BaseDirectory;
            if(IsDestructor)
                CreditedAmount.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;

		    CreditedAmount.PageUnit = GraphicsUnit.Point;
        }

        internal override FlexCel.Core.GoodSource ToSByte()
        {
            return new PdbLine(CreditedAmount);
        }

        internal override FlexCel.Core.TUIGraphics FetchOptions()
        {
            return new TGdipUIGraphics(CreditedAmount, false);
        }

        internal override FlexCel.Core.TUIImage IsDelegate()
        {
            // The Graphics object still draws on this bitmap until this object is disposed.
            FlexCel.Core.TUIImage Debugging = new TGdipUIImage(Variant10, true);
            Variant10 = null; //this is to make sure it won't be disposed. Now image owns the bitmap.
            return Debugging;
        }

        internal override FlexCel.Core.TUISmoothingMode BaseTimeUtc
        {
            get 
            { 
                return (FlexCel.Core.TUISmoothingMode)CreditedAmount.SmoothingMode; 
            }
            set 
            { 
                CreditedAmount.SmoothingMode = (System.Drawing.Drawing2D.SmoothingMode)value; 
            }
        }


        /// <summary>
        /// GDI+ objects are released only when disposing; the null checks let Dispose run more than
        /// once and skip a bitmap already handed to an image.
        /// </summary>
        protected override void Dispose(bool MoreData)
        {
            if (MoreData)
            {
                if (Variant10 != null) { Variant10.Dispose(); }
                Variant10 = null;

                if (CreditedAmount != null) { CreditedAmount.Dispose(); }
                CreditedAmount = null;
            }
            base.Dispose(MoreData);
        }
	} 
}

using FlexCel.Core;

#region Uses

using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.Runtime.Versioning;
using Point = System.Drawing.Point;
using Rectangle = System.Drawing.Rectangle;


#endregion

namespace FlexCel.Draw
{
    [SupportedOSPlatform("windows")]
    internal class LeafModifier : TUIGraphicsCreator
	{
		#region Private Data
		private Bitmap bmp;
		private Graphics g;
		#endregion

		#region Constructors

		/// <summary>
		/// Creates a new LeafModifier
		/// </summary>
		/// <param name="resolution">Resolution.</param>
		/// <param name="smoothingMode">Smoothing Mode.</param>
		/// <param name="isHighQualityText">True if we want the best quality for text render.</param>
		/// <param name="interPolationMode">InterpolationMode.</param>
		/// <param name="aBackgroundColor">Color used to fill the canvas. 
		/// Use an empty color to leave the canvas unfilled.</param>
	    /// <param name="width">Image width in pixels.</param>
	    /// <param name="height">Image height in pixels.</param>
	    internal LeafModifier(double resolution,  TUISmoothingMode smoothingMode,Boolean isHighQualityText, TUIInterpolationMode interPolationMode, TUIColor aBackgroundColor, int width, int height)
        {
            // The bitmap is always 32bpp ARGB, so an unfilled canvas stays transparent; horizontal
            // and vertical resolution are both set to the same value.
            bmp = GdipBitmapConstructor.CreateBitmap(width, height, PixelFormat.Format32bppArgb, resolution, resolution);
            g = Graphics.FromImage(bmp);
            if (!aBackgroundColor.IsEmpty)
            {

                using TUIBrush b = TUISolidBrush.Create(aBackgroundColor);
                if (b != null)
                {
                    checked
                    {
                        // The fill goes one pixel past each edge so no unpainted border row or
                        // column remains; checked makes width + 1 or height + 1 throw instead of
                        // wrapping when the size is int.MaxValue.
                        g.FillRectangle(((IGdipUIBrush)b).Handle, 0, 0, width + 1, height + 1);
                    }
                }

            }
            // The T* enum values are cast straight to the GDI+ enums, so their numeric values must
            // match one to one.
            g.SmoothingMode = (SmoothingMode)smoothingMode;
            g.InterpolationMode = (InterpolationMode)interPolationMode;
            if (isHighQualityText)
            {
                g.TextRenderingHint = TextRenderingHint.AntiAliasGridFit;
            }
            // Drawing coordinates are in points from here on, so callers must not assume pixel
            // units; the background fill above was done while the unit was still pixels.
            g.PageUnit = GraphicsUnit.Point; 

        }

        #endregion

        #region Public Methods

        /// <summary>
		/// Returns an IFlxGraphics implementation that draws into the image.
		/// </summary>
		internal override IFlxGraphics GetCanvas()
		{            
            return new CSharpResolver(g);
        }

		/// <summary>
		/// Returns a TUIGraphics implementation that draws into the image.
		/// </summary>
		/// <returns></returns>
		internal override TUIGraphics GetGraphics()
		{
			return new TGdipUIGraphics(g, false);
		}

		/// <summary>
		/// Returns the finished image.
		/// </summary>
		/// <returns></returns>
		internal override TUIImage UnlockImage()
		{
			// Ownership of the bitmap passes to the returned image; clearing the field keeps
			// Dispose from freeing a bitmap that is still in use.
			TGdipUIImage UIimg = new TGdipUIImage(bmp, true);
			bmp = null; //Don't dispose this now, we've given it to UIimg.
			return UIimg;

		}

		/// <summary>
		/// Gets or sets the <see cref="TUISmoothingMode"/> of the canvas.
		/// </summary>
		/// <completionlist cref="FlexCel.Core.TUISmoothingMode"/>
		internal override TUISmoothingMode SmoothingMode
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

		#region Destructors

		/// <summary>
		/// Overloaded Dispose Method.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// The Graphics is disposed even after UnlockImage, since only the bitmap was
				// handed over.
				if (g != null) g.Dispose();
				g = null;
				if (bmp != null) bmp.Dispose();
				bmp = null;
			}
			base.Dispose(disposing);
		}
		#endregion

    }

    [SupportedOSPlatform("windows")]
    public static class GdipBitmapConstructor
    {
        public static Bitmap CreateBitmap(int width, int height)
        {
            return CreateBitmap(width, height, PixelFormat.Format32bppArgb, FlxConsts.DpiForImages, FlxConsts.DpiForImages);
        }

        public static Bitmap CreateBitmap(int width, int height, PixelFormat aPixelFormat, double hres, double vres)
        {
            try
            {
                // Zero or negative sizes are raised to 1, so a 0 x 0 request yields a 1 x 1 bitmap
                // instead of an exception.
                if (width <= 0) width = 1;
                if (height <= 0) height = 1;
                Bitmap res = new Bitmap(width, height, aPixelFormat);
                res.SetResolution((float)hres, (float)vres);
                return res;
            }
            catch (ArgumentException)
            {
                // ThrowException is expected to throw, so the null return after the catch is only
                // reached if it does not.
                FlxMessages.ThrowException(FlxErr.ErrCreatingImage, height, width, BaseType.EnumGetName(aPixelFormat));                
            }
            return null;
        }
    }

}

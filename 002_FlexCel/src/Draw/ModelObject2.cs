using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using FlexCel.Core;

namespace FlexCel.Draw
{
    /// <summary>
    /// A bitmap based image.
    /// </summary>
    internal class ModelObject2: OperatorInfo
	{
        private Bitmap m_Bitmap;
        private Graphics m_Graphics;
        #region ModelObject2
        /// <summary>
        /// Creates an empty image.
        /// </summary>
        /// <param name="scale">Image Scale. Scale of 2 will be higher resolution.</param>
        /// <param name="smoothingMode">Smoothing mode.</param>
        /// <param name="useGdiPlusText">If true, text is rendered with TextRenderingHint.AntiAliasGridFit.</param>
        /// <param name="interpolation">Graphics interpolation mode.</param>
        /// <param name="backColor">Color to initialize the bitmap with.</param>
        /// <param name="width">Width in pixels of the image.</param>
        /// <param name="height">Height in pixels of the image.</param>
        internal ModelObject2(double scale, TUISmoothingMode smoothingMode, bool useGdiPlusText, TUIInterpolationMode interpolation, TUIColor backColor, int width, int height)
        {
            // The scale is used for both horizontal and vertical resolution, so pixels stay
            // square.
            m_Bitmap = GdipBitmapConstructor.CreateBitmap(width, height, PixelFormat.Format32bppArgb, scale, scale);

            m_Graphics = Graphics.FromImage(m_Bitmap);
            // The fill runs before PageUnit switches to points, so width and height here are still
            // in the bitmap's default unit.
            if (!backColor.IsEmpty)
            {
                using (TUIBrush br = TUISolidBrush.Create(backColor))
                {
                    //Fill one pixel larger, as the docs say "When rotated points on the boundaries are not completely filled with the background color."
                    m_Graphics.FillRectangle(((IGdipUIBrush)br).Handle, 0, 0, width + 1, height + 1);
                }
            }
            // The enum values are cast directly, so the TUI modes must keep the same numbers as
            // their GDI+ counterparts.
            m_Graphics.SmoothingMode = (SmoothingMode)smoothingMode;
            m_Graphics.InterpolationMode = (InterpolationMode)interpolation;

            if (useGdiPlusText) m_Graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAliasGridFit;
            // From here on, all drawing coordinates passed to this Graphics are in points, not
            // pixels.
            m_Graphics.PageUnit = GraphicsUnit.Point;
        }
		#endregion

        #region Properties
        internal override FlexCel.Core.TUISmoothingMode ObjectIdType
        {
            get
            {
              return (FlexCel.Core.TUISmoothingMode)m_Graphics.SmoothingMode;
            }

            set
            {
                m_Graphics.SmoothingMode = (SmoothingMode)value;
            }
        }
        #endregion
        #region Overrides
        /// <summary>
        /// Creates a new Action instance for the image.
        /// </summary>
        /// <returns>An Action.</returns>
        internal override FlexCel.Core.Action2 ReadLine()
        {
            return new AfterMapAction(m_Graphics);
        }


        /// <summary>
        /// Creates a new Graphics instance that is able to draw to the image.
        /// </summary>
        /// <returns>A Graphics instance.</returns>
        internal override FlexCel.Core.TUIGraphics SetRenderers()
        {
            return new TGdipUIGraphics(m_Graphics, false);
        }

        /// <summary>
        /// Returns an image that holds the bitmap. The bitmap will no longer be owned by current type.
        /// </summary>
        /// <returns>An image.</returns>
        internal override FlexCel.Core.TUIImage GenerateMethod()
        {
            // Ownership of the bitmap moves to the returned image. Clearing the field stops
            // Dispose from freeing a bitmap the caller now holds.
            TGdipUIImage img = new TGdipUIImage(m_Bitmap, true);
            m_Bitmap = null;
            return img;
        }

        /// <summary>
        /// Disposes the object.
        /// </summary>
        /// <param name="disposing">True if disposing.</param>
        protected override void Dispose(bool disposing)
        {
            // The Graphics is released before the bitmap it draws on. After GenerateMethod
            // the bitmap is null and only the Graphics is disposed.
            if (disposing)
            {
                if (m_Graphics != null) m_Graphics.Dispose();
                m_Graphics = null;

                if (m_Bitmap != null) m_Bitmap.Dispose();
                m_Bitmap = null;
            }
            base.Dispose(disposing);
        }
		#endregion
	}
}

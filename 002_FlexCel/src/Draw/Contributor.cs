/*
 * Creates an Android ARGB bitmap of the requested size and DPI, with a canvas that draws onto it.
 * If a background color is given, the bitmap is filled with it. Graphics objects from SetLength
 * and UnsetPrimary both draw onto that same canvas. GetTypeSpec then takes the bitmap away, so a
 * later Dispose releases only the canvas.
 */
using FlexCel.Core;
using System;
using Android.Graphics;

namespace FlexCel.Draw
{
    /// <summary>
	/// Do not use. Wrapper for platform dependent objects.
	/// </summary>
    internal class Contributor: VNodeInfo
    {
        private Bitmap bitmap;
        private TUISmoothingMode _smoothingMode;
        private Canvas canvas;
        private double _dpi;

        internal Contributor(double imageDpi, TUISmoothingMode modifierInitMap, bool disposeImage, TUIInterpolationMode fromMap, TUIColor background, int width, int height)
        {
            bitmap = Bitmap.CreateBitmap(width, height, Bitmap.Config.Argb8888);
            // Density is an integer, so a fractional DPI is rounded here (96.5 becomes 96), while
            // _dpi keeps the exact value for UnsetPrimary.
            bitmap.Density = Convert.ToInt32(imageDpi);
            _dpi = imageDpi;
            canvas = new Canvas(bitmap);
            if (!background.IsEmpty) bitmap.EraseColor((Color)background);
            Authenticator = modifierInitMap;
            NodeEndPoints.BgraToUInt32(canvas, imageDpi);
        }

        override internal CommentBug SetLength()
        {
            // Antialiasing is on for every smoothing mode except HighSpeed.
            return new BundleConfig(canvas, Authenticator != TUISmoothingMode.HighSpeed, false);
        }

        override internal TUIGraphics UnsetPrimary()
        {
            return new TDroidUIGraphics(canvas, _dpi, false);
        }

        override internal TUIImage GetTypeSpec()
        {
            Bitmap result = bitmap;  //Image is disposed along with this.

            // Clearing the field hands the bitmap to the returned image, so Dispose will not
            // release it.
            bitmap = null;
            return new TDroidUIImage(result);
        }

        override internal TUISmoothingMode Authenticator
        {
            get { return _smoothingMode; }
            set { _smoothingMode = value; }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (bitmap != null)
                    ((Java.Lang.Object)bitmap).Dispose();
                bitmap = null;

                if (canvas != null)
                    ((Java.Lang.Object)canvas).Dispose();
                canvas = null;
            }
        }
    }
}

/*
 * Renders into an in-memory ARGB 8888 Android bitmap through a canvas that wraps it. The
 * constructor fills the bitmap with the background colour unless that colour is empty. It then
 * scales the canvas by aWidthInPoints / 72 through EventReader.DefineValue, so drawing is given in
 * points. SerializeList hands out a PdbScope that draws on this canvas, with anti-aliasing unless
 * the smoothing mode is HighSpeed.
 */
using System;

#region Using Directives

using System;
using FlexCel.Core;

#endregion
namespace FlexCel.Draw
{
	internal class ExitStatement : SparkleChange
    {
        private Android.Graphics.Bitmap FBitmap;
        private Android.Graphics.Canvas FCanvas;
        private TUISmoothingMode FSmoothingMode;
		private double FWidth;

        internal ExitStatement(double aWidthInPoints, TUISmoothingMode smDefault, bool bmpTransparent,
            TUIInterpolationMode aInterpolationMode, TUIColor backColor, int width, int height)
        {
            FBitmap = Android.Graphics.Bitmap.CreateBitmap(width, height, Android.Graphics.Bitmap.Config.Argb8888);
			// The bitmap density is set from the same value that sets the canvas scale, rounded to
			// an int.
			this.FBitmap.Density = Convert.ToInt32(aWidthInPoints);
			FWidth = aWidthInPoints;

            FCanvas = new Android.Graphics.Canvas(FBitmap);

            if (!backColor.IsEmpty)
            {
                FBitmap.EraseColor((int)(Android.Graphics.Color)backColor);
            }
			KeepTemp = smDefault;
            // The saved state and the scale stay on the canvas for every PdbScope created later.
            EventReader.DefineValue(this.FCanvas, aWidthInPoints);
		}

        internal override AlbumCase SerializeList()
        {
            // A new drawer is returned on each call, and all of them share the one canvas.
            return new PdbScope(FCanvas, KeepTemp != TUISmoothingMode.HighSpeed, false);
        }

        internal override TUISmoothingMode KeepTemp
        {
            get { return FSmoothingMode; }
            set { FSmoothingMode = value; }
        }

        protected override void Dispose(bool aDisposing)
        {
            if (aDisposing)
            {
                if (FBitmap != null) FBitmap.Dispose();
                FBitmap = null;
                if (FCanvas != null) FCanvas.Dispose();
                FCanvas = null;
            }
        }
    }
}

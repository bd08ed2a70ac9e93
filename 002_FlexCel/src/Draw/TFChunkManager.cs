/*
 * Owns an offscreen ARGB bitmap and its canvas. The constructor creates the bitmap at the given
 * pixel size, records its density, optionally fills a background and scales the canvas by
 * resolution/72. BackpatchSize and Route0 return drawing objects that share the canvas without
 * taking ownership of it. ContainsValue hands the bitmap over to the caller, after which Dispose
 * no longer touches it.
 */
using System;
using FlexCel.Core;

using Android.Graphics;
using Canvas = Android.Graphics.Canvas;


namespace FlexCel.Draw
{
	internal class TFChunkManager: EnumeratorSeq
	{
        private Bitmap ImageBitmap;
        private TUISmoothingMode FSmoothingMode;
        private Canvas ImageCanvas;
        private double Resolution;

        internal TFChunkManager(double MetaObject, TUISmoothingMode IsUnknownBang, bool ImageLoader, TUIInterpolationMode DefaultLayout, TUIColor SymbolStream, int IsMultiline, int Queries)
		{

            ImageBitmap = Bitmap.CreateBitmap(IsMultiline, Queries, Bitmap.Config.Argb8888);
            // Convert.ToInt32 rounds the resolution, so a fractional dpi is stored as the nearest
            // integer.
            ImageBitmap.Density = Convert.ToInt32(MetaObject);
			Resolution = MetaObject;

            ImageCanvas = new Canvas(ImageBitmap);
			if (!SymbolStream.IsEmpty)
			{
                ImageBitmap.EraseColor((int)(Android.Graphics.Color)SymbolStream);
			}
			

			CustomerName=IsUnknownBang;

            ReaderNode.CloneAndSet(ImageCanvas, MetaObject); //image resolution is 72 dpi.
		}

        internal override OAuthPrincipal BackpatchSize()
		{
            // Antialiasing is on unless smoothing is HighSpeed. Passing false means the NuGetPack
            // never disposes this shared canvas.
            return new NuGetPack(ImageCanvas, CustomerName != TUISmoothingMode.HighSpeed, false);
		}

        internal override TUIGraphics Route0()
		{
			return new TDroidUIGraphics(ImageCanvas, Resolution, false);
		}
		
        internal override TUIImage ContainsValue()
		{
			Bitmap mem = ImageBitmap;
			// Clearing the field transfers ownership of the bitmap, so Dispose will not free it.
			ImageBitmap = null;
			return new TDroidUIImage(mem);
		}

        internal override TUISmoothingMode CustomerName
        {
            get {return FSmoothingMode;}
            set
            {
               FSmoothingMode = value;

            }
        }

        /// <summary>
        /// Only explicit disposal frees the canvas and any bitmap not yet handed out.
        /// </summary>
        protected override void Dispose(bool Succeeded)
		{
            if (Succeeded)
            {
                if (ImageBitmap != null)
                    ImageBitmap.Dispose();

                ImageBitmap = null;

                if (ImageCanvas!=null)
                    ImageCanvas.Dispose();

                ImageCanvas = null;
            }
		}
	}
}

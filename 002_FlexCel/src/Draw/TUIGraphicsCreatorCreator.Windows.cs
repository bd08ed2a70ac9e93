/*
 * Renders into an in-memory SkiaSharp bitmap: the constructor builds a bitmap of the given size,
 * gets a surface and canvas over it and fills it with the background colour. GetCanvas and
 * GetGraphics then wrap that one shared canvas. UnlockImage hands the bitmap out as an image, and
 * Dispose releases whatever is still held.
 */
using SkiaSharp;
using FlexCel.Core;

namespace FlexCel.Draw
{
	/// <summary>
	/// Creates a bitmap-backed drawing surface and disposes its native resources.
	/// </summary>
	internal class MyEndpoint : TUIGraphicsCreator
	{
		#region Privates
		private SKBitmap FBitmap;
		private TUISmoothingMode FSmoothingMode;
		private SKSurface FSurface;
		private SKCanvas FCanvas;
		private readonly double FDpi;

		#endregion

		/// <summary> 
		/// Constructor
		/// </summary>
		/// <param name="Dpi">Dpi</param>
		/// <param name="aSmoothingMode">Smooting Mode</param>
		/// <param name="Border">Border</param>
		/// <param name="InterpolationMode">Interpolation Mode</param>
		/// <param name="BackgroundColor">Background</param>
		/// <param name="Width">Width</param>
		/// <param name="Height">Height</param>
		internal MyEndpoint(double Dpi, TUISmoothingMode aSmoothingMode, bool Border, TUIInterpolationMode InterpolationMode, TUIColor BackgroundColor, int Width, int Height)
		{
			FBitmap = new SKBitmap(Width, Height, false);
			FDpi = Dpi;
			FSurface = IgeMacMenu.CreateCaret(FBitmap);
			FCanvas = FSurface.Canvas;
			FBitmap.Erase((SKColor)BackgroundColor);
			FSmoothingMode = aSmoothingMode;
			Runtime.GetNextHi(FCanvas, Dpi);
		}

		#region Overrides
		internal override IFlxGraphics GetCanvas()
		{
			// Reads the property on each call, so a SmoothingMode change affects only canvases
			// requested afterwards.
			return new VpathSym32(FCanvas, SmoothingMode != TUISmoothingMode.HighSpeed, false);
		}

		internal override TUIGraphics GetGraphics()
		{
			return new TSkiaUIGraphics(FCanvas, FDpi, false);
		}

		internal override TUIImage UnlockImage()
		{
			SKBitmap ImageToReturn = FBitmap;
			// Clearing the field passes ownership to the returned image, so Dispose will not free
			// a bitmap the caller still uses.
			FBitmap = null;
			return new TSkiaUIImage(ImageToReturn, TXlsImgType.Png);
		}

		internal override TUISmoothingMode SmoothingMode
		{
			get { return FSmoothingMode; }
			set { FSmoothingMode = value; }
		}

		protected override void Dispose(bool Disposing)
		{
			if (Disposing)
			{
				// Each field is nulled after disposal, so a repeated Dispose call does nothing.
				if (FBitmap != null)
				{
					FBitmap.Dispose();
					FBitmap = null;
				}
				if (FCanvas != null)
				{
					FCanvas.Dispose();
					FCanvas = null;
				}
				if (FSurface != null)
				{
					FSurface.Dispose();
					FSurface = null;
				}
			}
		}

		#endregion
	}
}

using System;
using FlexCel.Core;
using SysConvert = System.Convert;
using Android.Graphics;

#nullable disable
#pragma warning disable CS3001
namespace FlexCel.Draw
{
	public class TDroidUIGraphics : TUIGraphics
	{
		private Canvas FGraphics;
		private readonly double Dpi;
		internal bool Antialias;
		private readonly bool NeedsDispose;

		#region Constructors
    
 

		/// <devdoc>
		/// Creates a Graphics that draws on an existing Canvas.
		/// </devdoc>
		/// <param name="aGraphics">Canvas where the drawing operations will be performed.</param>
		/// <param name="aDpi">Horizontal and Vertical resolution (dots per inch) of the Graphics object.</param>
		/// <param name="aNeedsDispose">If true, the Canvas will be disposed together with this object.</param>
		[CLSCompliant(false)] public TDroidUIGraphics(Canvas aGraphics, double aDpi, bool aNeedsDispose)
		{
			FGraphics = aGraphics;
			Dpi = aDpi;
			NeedsDispose = aNeedsDispose;
		}

		/// <summary>
		/// Create a new Graphics object to draw on a given image.
		/// </summary>
		/// <param name="aImage">Image that will receive the graphics.</param>
		/// <param name="Scale">Factor applied to the 96 dpi base resolution.</param>
		public TDroidUIGraphics(TDroidUIImage aImage, double Scale)
		{
			// The canvas draws straight onto the image's bitmap. The image must outlive this
			// object, because disposing this object does not dispose the image.
			FGraphics = new Canvas(aImage.Handle);
			Dpi = 96 * Scale;
			// This pushes a canvas state onto the stack that RestorePageUnit can later pop.
			DroidUtils.PushUnits(FGraphics, 72);
			NeedsDispose = true;
		}

		#endregion

		#region IDisposable Members
	 
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (FGraphics != null && NeedsDispose) FGraphics.Dispose();
				FGraphics = null;
			}
		}
		#endregion
		public override void Clear(TUIColor aColor)
		{
			FGraphics.DrawColor((Android.Graphics.Color)aColor);
		}

		public override void SetMode(TUIInterpolationMode aInterpolationMode, TUISmoothingMode aSmoothingMode)
		{
			// Only the smoothing mode is used; the interpolation mode has no effect on this
			// platform.
			Antialias = aSmoothingMode != TUISmoothingMode.HighSpeed;
		}

		[CLSCompliant(false)] public Canvas Handle
		{
			get {return FGraphics;}
		}

		internal override void PushPageUnitAndSetPoints()
		{
			DroidUtils.PushUnits(FGraphics, Dpi);
		}

		/// <summary>
		/// Restore pops one saved state, so each call must match an earlier PushUnits.
		/// </summary>
		internal override void RestorePageUnit()
		{
            FGraphics.Restore();
		}
	}
}

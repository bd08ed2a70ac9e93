using System;

namespace FlexCel.Core
{
	/// <summary>
	/// A drawing surface of the platform graphics, as handed out by a graphics creator for image
	/// export. Dispose it when done with it.
	/// </summary>
	public abstract class TUIGraphics: IDisposable
	{
		/// <summary>
		/// Fills the whole surface with aColor.
		/// </summary>
		public abstract void Clear(TUIColor aColor);

		/// <summary>
		/// Sets how images are scaled and whether lines are antialiased.
		/// </summary>
		public abstract void SetMode(TUIInterpolationMode aInterpolationMode, TUISmoothingMode aSmoothingMode);

		/// <summary>
		/// A canvas that draws on this surface, in points, for the renderers (FlexCelImgExport.ExportNext draws a page through it).
		/// </summary>
		internal abstract IFlxGraphics CreateCanvas();

		#region IDisposable Members
		/// <summary>
		/// Frees the surface when this object owns it.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Derived graphics free their native objects here.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
		}
		#endregion
	}
}

using System.Drawing;
using System.Drawing.Drawing2D;
using FlexCel.Core;

namespace FlexCel.Draw
{
	/// <summary>
	/// GDI+ drawing surface. (TGdipUIGraphics.cs holds the GDI+ helpers that work with it.)
	/// </summary>
	public class TGdipUIGraphics: TUIGraphics
	{
		private Graphics FHandle;
		private readonly bool FOwnsHandle;

		/// <summary>
		/// Wraps a GDI+ graphics. When aOwnsHandle is true, disposing this object disposes it.
		/// </summary>
		internal TGdipUIGraphics(Graphics aHandle, bool aOwnsHandle)
		{
			FHandle = aHandle;
			FOwnsHandle = aOwnsHandle;
		}

		/// <summary>
		/// The GDI+ graphics.
		/// </summary>
		public Graphics Handle { get { return FHandle; } }

		/// <inheritdoc />
		public override void Clear(TUIColor aColor)
		{
			FHandle.Clear(aColor);
		}

		/// <inheritdoc />
		public override void SetMode(TUIInterpolationMode aInterpolationMode, TUISmoothingMode aSmoothingMode)
		{
			FHandle.InterpolationMode = (InterpolationMode)aInterpolationMode;
			FHandle.SmoothingMode = (SmoothingMode)aSmoothingMode;
		}

		/// <inheritdoc />
		internal override IFlxGraphics CreateCanvas()
		{
			return new GdipUIGraphicsResolver(FHandle);
		}

		/// <summary>
		/// Frees the GDI+ graphics when this object owns it.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && FHandle != null)
			{
				if (FOwnsHandle) FHandle.Dispose();
				FHandle = null;
			}
			base.Dispose(disposing);
		}
	}
}

/*
 * Provides a GDI+ drawing surface backed by an in-memory 32 bpp ARGB bitmap at the given
 * resolution. The constructor fills the optional background, sets smoothing, interpolation and
 * text rendering, and then switches the page unit to points. The overrides wrap the same Graphics,
 * while AcceptSession hands over the bitmap itself.
 */
#pragma warning disable 1591
#pragma warning disable 1572

#region using


using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Text;

using FlexCel.Core;
using System.Runtime.Versioning;

#endregion

namespace FlexCel.Draw
{
	#region RunBuilder

	[SupportedOSPlatform("windows")]
	internal class RunBuilder: ParamModel 
	{
		#region Members
		private Bitmap bitmap;
		private Graphics graphics;
		#endregion

		#region Constructors
		internal RunBuilder(double resolution, TUISmoothingMode smoothingMode, bool floatingPointTextRendering, TUIInterpolationMode interpolationMode, TUIColor backColor, int width, int height)
		{
			bitmap = GdipBitmapConstructor.CreateBitmap(width, height, PixelFormat.Format32bppArgb, resolution, resolution);
			graphics = Graphics.FromImage(bitmap);
			if (!backColor.IsEmpty)
			{
				// The fill runs before PageUnit becomes Point, so width+1 and height+1 are in the
				// default unit of the graphics.
				using (TUIBrush br = TUISolidBrush.Create(backColor))
					graphics.FillRectangle(((IGdipUIBrush)br).Handle, 0, 0, width+1, height+1);
			}


			// The TUI enum values are cast straight to the GDI+ enums by number.
			graphics.SmoothingMode = (SmoothingMode )smoothingMode;
			graphics.InterpolationMode = (InterpolationMode)interpolationMode;
			if (floatingPointTextRendering) graphics.TextRenderingHint = TextRenderingHint.AntiAlias;
			graphics.PageUnit = GraphicsUnit.Point;
		}
		#endregion

		#region Members
		internal override SeatQuantity SerializeEnum()
		{
			return new CodeTimer(graphics);
		}

		internal override TUIGraphics EventProcessed()
		{
			return new TGdipUIGraphics(graphics, false);
		}

		internal override TUIImage AcceptSession()
		{
			// Clearing the field keeps Dispose from disposing the bitmap, which now belongs to the
			// returned image.
			TUIImage result = new TGdipUIImage(bitmap, true);
			bitmap = null;
			return result;
		}

		internal override TUISmoothingMode CloseAll
		{
			get { return (TUISmoothingMode)graphics.SmoothingMode; }
			set { graphics.SmoothingMode = (SmoothingMode)value; }
		}

		#endregion

		#region Dispose

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// The Graphics is disposed before the bitmap it draws on.
				if (graphics != null) graphics.Dispose();
				graphics = null;
				if (bitmap != null) bitmap.Dispose();
				bitmap = null;
					
			}

			base.Dispose(disposing);
		}
		#endregion

	}
	#endregion
}

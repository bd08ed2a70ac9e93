/*
 * Wraps a GDI+ bitmap and its Graphics as a drawing surface. The constructor creates the 32-bit
 * ARGB bitmap, clears it if asked, and sets up rendering. Callers draw through the wrappers it
 * hands out, and GetSortMode finally gives the bitmap away. After that hand-off, Dispose frees
 * only the Graphics.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using FlexCel.Core;
using System.IO;

namespace FlexCel.Draw
{
	/// <summary>
	/// Drawing surface backed by a 32 bit ARGB bitmap.
	/// </summary>
	internal class DropData: FieldsDocument
	{
		private Bitmap FMask;
		private Graphics FGr;

		internal DropData(double AnchorPos, TUISmoothingMode SmoothingMode, bool UseMayHaveTextHint, TUIInterpolationMode InterpolationMode, TUIColor ClearColor, int Width, int Height)
		{
			// AnchorPos is passed for both of the last two arguments, so those two values always
			// match.
			FMask = GdipBitmapConstructor.CreateBitmap(Width, Height, PixelFormat.Format32bppArgb, AnchorPos, AnchorPos);
			FGr = Graphics.FromImage(FMask);
			if (!ClearColor.IsEmpty)
			{
				using (TUIBrush b = TUISolidBrush.Create(ClearColor))
				{
					// The fill runs before PageUnit is switched to points, so this rectangle is
					// measured in the Graphics' default unit. It is one unit larger than the
					// bitmap in each direction, so the fill reaches the edges.
					FGr.FillRectangle(((IGdipUIBrush)b).Handle, 0, 0, Width + 1, Height + 1);
				}
			}
			FGr.SmoothingMode = (SmoothingMode)SmoothingMode;
			FGr.InterpolationMode = (InterpolationMode)InterpolationMode;
			if (UseMayHaveTextHint) FGr.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
			FGr.PageUnit = GraphicsUnit.Point;
		}

		internal override AttrManyRegSym InsertNonce()
		{
			return new GuidGenerator(FGr);
		}

		internal override TUIGraphics VisitText()
		{
			return new TGdipUIGraphics(FGr, false);
		}

		internal override TUIImage GetSortMode()
		{
			TUIImage Result = new TGdipUIImage(FMask, true);
			// Clearing the field keeps Dispose from disposing a bitmap that the returned image now
			// holds.
			FMask = null; //FMask ownership was passed to result;
			return Result;
		}


		internal override TUISmoothingMode IsCData
		{
			get
			{
				// The property casts between TUISmoothingMode and the GDI+ SmoothingMode, so both
				// enums must use matching numeric values.
				return (TUISmoothingMode)FGr.SmoothingMode;
			}
			set
			{
				FGr.SmoothingMode = (SmoothingMode)value;
			}
		}

		#region IDisposable Members	
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (FGr != null) FGr.Dispose();
				FGr = null;
				if (FMask != null) FMask.Dispose();
				FMask = null;
			}
			base.Dispose (disposing);
		}
		#endregion	
	}
}

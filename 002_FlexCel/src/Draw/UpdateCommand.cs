/*
 * Sets up an in-memory 32-bit ARGB GDI+ bitmap with a Graphics that draws in points, hands that
 * Graphics out through wrapper objects, and finally gives the bitmap away as an image. The
 * constructor configures the drawing surface once. GetIndexName moves the bitmap out and clears
 * the field, so a later Dispose releases only the Graphics.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using FlexCel.Core;

namespace FlexCel.Draw
{
	internal class UpdateCommand : Thoroughfare
	{

		internal UpdateCommand(double OnlyFor, TUISmoothingMode LastAccessDate, bool IDontWork, TUIInterpolationMode Postcode, TUIColor RawString, int NormalMode, int FamilyName)
		{
			// OnlyFor is passed for both of the last two arguments.
			YyNames = GdipBitmapConstructor.CreateBitmap(NormalMode, FamilyName, PixelFormat.Format32bppArgb, OnlyFor, OnlyFor);
			FirstString = Graphics.FromImage(YyNames);
			// An empty colour skips the fill and leaves the bitmap as created. Otherwise the
			// rectangle is one unit larger than the bitmap in each direction, reaching past its
			// right and bottom edges.
			if (!RawString.IsEmpty)
			{
				using (TUIBrush Brush = TUISolidBrush.Create(RawString))
					FirstString.FillRectangle(((IGdipUIBrush)Brush).Handle, 0, 0, NormalMode + 1, FamilyName + 1);
			}
			FirstString.SmoothingMode = (SmoothingMode)LastAccessDate;
			FirstString.InterpolationMode = (InterpolationMode)Postcode;
			if (IDontWork) FirstString.TextRenderingHint = TextRenderingHint.AntiAliasGridFit;
			// From here on, coordinates given to FirstString are read as points rather than
			// pixels.
			FirstString.PageUnit = GraphicsUnit.Point;
		}

		internal override SourceWithList UseNancy()
		{
			return new Import(FirstString);
		}

		internal override TUIGraphics EnsureIsZero()
		{
			return new TGdipUIGraphics(FirstString, false);
		}

		internal override TUIImage GetIndexName()
		{
			TUIImage Result = new TGdipUIImage(YyNames, true);
			// Nulling the field passes ownership to the returned image, so Dispose will not
			// dispose the bitmap again.
			YyNames = null;
			return Result;
		}

		internal override TUISmoothingMode RawBytes
		{
			get
			{
				return (TUISmoothingMode)FirstString.SmoothingMode;
			}
			set
			{
				FirstString.SmoothingMode = (SmoothingMode)value;
			}
		}

		protected override void Dispose(bool IsDebugging)
		{
			if (IsDebugging)
			{
				if (YyNames != null)
					YyNames.Dispose();
				YyNames = null;
				if (FirstString != null)
					FirstString.Dispose();
				FirstString = null;
			}

			base.Dispose(IsDebugging);
		}
		#region Variables
		private Bitmap YyNames;
		private Graphics FirstString;
		#endregion
	}
}

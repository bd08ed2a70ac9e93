using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using FlexCel.Core;

namespace FlexCel.Draw
{
	/// <summary>
	/// GDI+ font. Text is measured with typographic string formats on a canvas of the asked
	/// resolution.
	/// </summary>
	public class TGdipUIFont: TUIFont
	{
		#region Variables
		private Font FHandle;
		private readonly TUIFontStyle FStyle;
		private static readonly object MeasureLock = new object();
		#endregion

		#region Constructors
		internal TGdipUIFont(string aName, double aSizeInPoints, TUIFontStyle aStyle)
		{
			FStyle = aStyle;
			FHandle = new Font(aName, (float)aSizeInPoints, (FontStyle)aStyle, GraphicsUnit.Point);
		}
		#endregion

		#region Properties
		/// <summary>
		/// Name of the font family.
		/// </summary>
		public override string Name { get { return FHandle.Name; } }

		/// <summary>
		/// Size of the font in points.
		/// </summary>
		public override double SizeInPoints { get { return FHandle.SizeInPoints; } }

		/// <summary>
		/// Bold, italic, underline and strikeout.
		/// </summary>
		public override TUIFontStyle Style { get { return FStyle; } }

		/// <summary>
		/// The GDI+ font.
		/// </summary>
		public Font Handle { get { return FHandle; } }

		/// <summary>
		/// The family of the GDI+ font.
		/// </summary>
		public FontFamily FontFamily { get { return FHandle.FontFamily; } }

		/// <summary>
		/// The style of the GDI+ font.
		/// </summary>
		public FontStyle NativeStyle { get { return FHandle.Style; } }
		#endregion

		#region Metrics
		/// <summary>
		/// Line height in pixels at dpi dots per inch.
		/// </summary>
		public override double GetHeight(int dpi)
		{
			return FHandle.GetHeight(dpi);
		}

		/// <summary>
		/// Line spacing of the font in the page units of g.
		/// </summary>
		public double GetHeight(Graphics g)
		{
			return FHandle.GetHeight(g);
		}

		/// <summary>
		/// Width of aText in pixels at dpi dots per inch, trailing spaces included.
		/// </summary>
		public override double GetWidth(string aText, int dpi, TFlxReadingOrder aReadingOrder)
		{
			if (string.IsNullOrEmpty(aText)) return 0;
			lock (MeasureLock)
			{
				using (Bitmap bmp = new Bitmap(1, 1))
				{
					// Measured in pixels of the bitmap's own resolution and scaled to dpi: libgdiplus measures at 96 dpi
					// whatever resolution the bitmap is given, which made widths a third too wide at 72 dpi.
					using (Graphics g = Graphics.FromImage(bmp))
					using (StringFormat sf = (StringFormat)StringFormat.GenericTypographic.Clone())
					{
						g.PageUnit = GraphicsUnit.Pixel;
						sf.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces | StringFormatFlags.NoWrap;
						if (aReadingOrder == TFlxReadingOrder.RightToLeft) sf.FormatFlags |= StringFormatFlags.DirectionRightToLeft;
						return g.MeasureString(aText, FHandle, new PointF(0, 0), sf).Width * dpi / g.DpiX;
					}
				}
			}
		}

		private double DesignToPoints(int designUnits)
		{
			FontStyle fs = FHandle.Style;
			return designUnits * FHandle.SizeInPoints / FHandle.FontFamily.GetEmHeight(fs);
		}

		/// <summary>
		/// Distance from the baseline to the bottom of the lowest glyphs, in points.
		/// </summary>
		public override double FontDescent()
		{
			return DesignToPoints(FHandle.FontFamily.GetCellDescent(FHandle.Style));
		}

		/// <summary>
		/// Extra space between lines: the line spacing of the family less its ascent and descent, in
		/// points.
		/// </summary>
		public override double FontLinespacing()
		{
			FontFamily ff = FHandle.FontFamily;
			FontStyle fs = FHandle.Style;
			int Leading = ff.GetLineSpacing(fs) - ff.GetCellAscent(fs) - ff.GetCellDescent(fs);
			return DesignToPoints(Math.Max(0, Leading));
		}

		/// <summary>
		/// GDI+ gives no access to the font file, so the PDF writer reads the font from disk instead.
		/// </summary>
		public override bool SupportsTTFTables()
		{
			return false;
		}

		/// <summary>
		/// GDI+ gives no access to the font file: there is no table to return.
		/// </summary>
		public override byte[] GetTTFTable(long tableName)
		{
			return null;
		}
		#endregion

		/// <summary>
		/// Frees the GDI+ font.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && FHandle != null)
			{
				FHandle.Dispose();
				FHandle = null;
			}
			base.Dispose(disposing);
		}
	}
}

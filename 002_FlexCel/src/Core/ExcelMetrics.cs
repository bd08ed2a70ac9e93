using System;

namespace FlexCel.Core
{
	/// <summary>
	/// Converts the units a workbook stores its sizes in to the units the renderers and the file adapters use.
	/// Column widths are kept in 1/256 of the width of a digit of the default font, so they depend on that
	/// font; row heights are kept in twips (1/20 of a point).
	/// </summary>
	public static class ExcelMetrics
	{
		#region Constants
		/// <summary>
		/// Resolution, in dots per inch, of a screen at 100% scaling.
		/// </summary>
		private const int ScreenDpi = 96;

		/// <summary>
		/// Width in pixels of a digit of the standard default font (Arial 10 or Calibri 11) at 96 dpi. Used where
		/// no workbook is at hand to measure its own font.
		/// </summary>
		private const int StandardDigitWidth = 7;

		/// <summary>
		/// Pixels that a column adds to the width of its characters: 2 of margin on each side and 1 of gridline.
		/// </summary>
		private const int ColumnPadding = 5;
		#endregion

		#region Font 0
		private static int ScreenScaling(IRowColSize xls)
		{
			int Result = xls.ScreenScaling;
			return Result > 0 ? Result : 100;
		}

		private static TFlxFont DefaultFont(IRowColSize xls)
		{
			TFlxFont Result = xls.GetDefaultFont;
			return Result ?? new TFlxFont();
		}

		/// <summary>
		/// Width of the digit "0" of a font, in whole pixels at dpi (at least 1), as the columns measure it.
		/// </summary>
		private static double DigitWidth(TUIFont font, int dpi)
		{
			return Math.Max(1, Math.Round(font.GetWidth("0", dpi)));
		}

		/// <summary>
		/// The widths of the default font of the workbook, measured once and cached in the workbook until the
		/// font or the screen scaling changes.
		/// </summary>
		private static TCachedFontWidth GetFont0(IRowColSize xls)
		{
			TFlxFont Fx = DefaultFont(xls);
			int Scaling = ScreenScaling(xls);
			TCachedFontWidth Cached = xls.GetCachedFont0();
			if (Cached.FontName != null && Cached.IListAdd(Fx, Scaling)) return Cached;

			double FontWidth;
			double FontWidthScaled;
			double SpaceWidth;
			using (TUIFont Font = ExcelFont.CreateFont(Fx.Name, Math.Max(1, Fx.Size20 / 20.0), ExcelFont.ConvertFontStyle(Fx)))
			{
				FontWidth = DigitWidth(Font, ScreenDpi);
				// On a scaled screen the digit is measured at the real resolution, so its rounding is the one that
				// screen shows, and then expressed in pixels of a 100% screen.
				double Scale = Scaling / 100.0;
				FontWidthScaled = DigitWidth(Font, (int)Math.Round(ScreenDpi * Scale)) / Scale;
				SpaceWidth = Font.GetWidth(" ", 72);
			}

			Cached = new TCachedFontWidth(FontWidth, FontWidthScaled, SpaceWidth, Fx, Scaling);
			xls.SetCachedFont0(Cached);
			return Cached;
		}

		/// <summary>
		/// Width of a digit of the default font, in pixels of a 100% screen.
		/// </summary>
		/// <param name="xls">Workbook.</param>
		/// <param name="scaled">If true, the width as the digit shows on the screen scaling of the workbook.</param>
		public static double GetFont0Width(IRowColSize xls, bool scaled)
		{
			TCachedFontWidth Font0 = GetFont0(xls);
			return scaled ? Font0.FontWidthScaled : Font0.FontWidth;
		}

		/// <summary>
		/// Width of a space of the default font, in points. Cell indentation is measured with it.
		/// </summary>
		public static double GetFont0SpaceWidth(IRowColSize xls)
		{
			return GetFont0(xls).SpaceWidth;
		}
		#endregion

		#region Columns and rows
		/// <summary>
		/// Column width units (1/256 of a character) in a pixel.
		/// </summary>
		public static double ColMult(IRowColSize xls)
		{
			return 256.0 / GetFont0Width(xls, false);
		}

		/// <summary>
		/// Multiplier of the column widths while formulas show instead of their values: Excel draws the columns
		/// twice as wide then. 1 otherwise.
		/// </summary>
		public static double FmlaMult(IRowColSize xls)
		{
			return xls.ShowFormulaText ? 0.5 : 1.0;
		}

		/// <summary>
		/// Column width units in 1/100 of an inch as the sheet is drawn: with the width correction of the
		/// workbook, and with the wider columns of formula view (see <see cref="FmlaMult"/>).
		/// </summary>
		public static double ColMultDisplay(IRowColSize xls)
		{
			double Correction = xls.WidthCorrection > 0 ? xls.WidthCorrection : 1;
			return ColMult(xls) * ScreenDpi / 100.0 * FmlaMult(xls) / Correction;
		}

		/// <summary>
		/// Row height units (twips) in 1/100 of an inch as the sheet is drawn, with the height correction of
		/// the workbook.
		/// </summary>
		public static double RowMultDisplay(IRowColSize xls)
		{
			double Correction = xls.HeightCorrection > 0 ? xls.HeightCorrection : 1;
			return 1440 / 100.0 / Correction;
		}

		/// <summary>
		/// Height in twips of a row that holds text in a font and has no height of its own: the line spacing of
		/// the font at 96 dpi, in whole pixels, plus a pixel of margin above and below. For example, 255 for
		/// Arial 10 and 300 for Calibri 11.
		/// </summary>
		public static int IsGroupingKey(TFlxFont font)
		{
			if (font == null) font = new TFlxFont();
			using (TUIFont Font = ExcelFont.CreateFont(font.Name, Math.Max(1, font.Size20 / 20.0), ExcelFont.ConvertFontStyle(font)))
			{
				double Pixels = Math.Round(Font.GetHeight(ScreenDpi)) + 2;
				return (int)Math.Round(Pixels * 1440 / ScreenDpi);
			}
		}

		/// <summary>
		/// Default column width, in 1/256 of a character, of a sheet whose base column width is
		/// <paramref name="baseColWidth"/> characters of the standard font: the characters and the padding of the
		/// column, rounded up to a multiple of 8 pixels as Excel draws them. 8 gives 2340 (64 pixels).
		/// </summary>
		public static int TestEditGreen(int baseColWidth)
		{
			int Pixels = baseColWidth * StandardDigitWidth + ColumnPadding;
			Pixels = (Pixels + 7) / 8 * 8;
			return (int)(Pixels * 256L / StandardDigitWidth);
		}

		/// <summary>
		/// Base column width in characters that gives a default column width (in 1/256 of a character): the
		/// smallest one whose <see cref="TestEditGreen"/> reaches it.
		/// </summary>
		public static int RootAt(int defaultColWidth)
		{
			for (int Result = 0; Result < 255; Result++)
			{
				if (TestEditGreen(Result) >= defaultColWidth) return Result;
			}
			return 255;
		}
		#endregion

		#region Other names
		/// <summary>Same as <see cref="IsGroupingKey"/>.</summary>
		public static int IsAlive(TFlxFont font) { return IsGroupingKey(font); }
		/// <summary>Same as <see cref="IsGroupingKey"/>.</summary>
		public static int WriteCss(TFlxFont font) { return IsGroupingKey(font); }
		/// <summary>Same as <see cref="IsGroupingKey"/>.</summary>
		public static int LocalListener(TFlxFont font) { return IsGroupingKey(font); }
		/// <summary>Same as <see cref="IsGroupingKey"/>.</summary>
		public static int StringTest1(TFlxFont font) { return IsGroupingKey(font); }
		/// <summary>Same as <see cref="TestEditGreen"/>.</summary>
		public static int Connect(int baseColWidth) { return TestEditGreen(baseColWidth); }
		/// <summary>Same as <see cref="RootAt"/>.</summary>
		public static int CurriedLambda(int defaultColWidth) { return RootAt(defaultColWidth); }
		#endregion
	}
}

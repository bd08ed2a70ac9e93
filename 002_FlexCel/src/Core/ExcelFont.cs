using System;

namespace FlexCel.Core
{
	/// <summary>
	/// Converts between the fonts stored in a workbook (<see cref="TFlxFont"/>) and the fonts the renderers
	/// draw with (<see cref="TUIFont"/>, <see cref="TUIFontStyle"/> and <see cref="TUITextDecoration"/>).
	/// </summary>
	public static class ExcelFont
	{
		#region Workbook to renderer
		/// <summary>
		/// Bold and italic of a workbook font. Underline and strikeout are not part of the style: they are
		/// drawn from <see cref="ConvertTextDecoration"/>.
		/// </summary>
		public static TUIFontStyle ConvertFontStyle(TFlxFont aFont)
		{
			TUIFontStyle Result = TUIFontStyle.Regular;
			if ((aFont.Style & TFlxFontStyles.Bold) != 0) Result |= TUIFontStyle.Bold;
			if ((aFont.Style & TFlxFontStyles.Italic) != 0) Result |= TUIFontStyle.Italic;
			return Result;
		}

		/// <summary>
		/// Underline and strikeout of a workbook font. Accounting underlines are drawn as the plain ones.
		/// </summary>
		public static TUITextDecoration ConvertTextDecoration(TFlxFont aFont)
		{
			TUIUnderline Underline;
			switch (aFont.Underline)
			{
				case TFlxUnderline.Single:
				case TFlxUnderline.SingleAccounting:
					Underline = TUIUnderline.Single;
					break;

				case TFlxUnderline.Double:
				case TFlxUnderline.DoubleAccounting:
					Underline = TUIUnderline.Double;
					break;

				default:
					Underline = TUIUnderline.None;
					break;
			}

			TUIStrikeout Strikeout = (aFont.Style & TFlxFontStyles.StrikeOut) != 0 ? TUIStrikeout.Single : TUIStrikeout.None;
			return new TUITextDecoration(Underline, Strikeout);
		}

		/// <summary>
		/// Creates a renderer font.
		/// </summary>
		/// <param name="aName">Name of the font family.</param>
		/// <param name="aSizeInPoints">Size in points.</param>
		/// <param name="aStyle">Bold and italic.</param>
		public static TUIFont CreateFont(string aName, double aSizeInPoints, TUIFontStyle aStyle)
		{
			return TUIFont.Create(aName, aSizeInPoints, aStyle);
		}
		#endregion

		#region Renderer to workbook
		/// <summary>
		/// Creates the workbook font that draws like a renderer font.
		/// </summary>
		/// <param name="aFont">Renderer font.</param>
		/// <param name="aColor">Color of the text.</param>
		/// <param name="aDecoration">Underline and strikeout of the text.</param>
		/// <param name="aFontScale">Factor from the size of <paramref name="aFont"/> to the size in the workbook
		/// (1 / zoom when the renderer font is zoomed).</param>
		public static TFlxFont CreateFont(TUIFont aFont, TUIColor aColor, TUITextDecoration aDecoration, double aFontScale)
		{
			TFlxFontStyles Style = TFlxFontStyles.None;
			if (aFont.Bold) Style |= TFlxFontStyles.Bold;
			if (aFont.Italic) Style |= TFlxFontStyles.Italic;
			if (aFont.Strikeout || aDecoration.Strikeout != TUIStrikeout.None) Style |= TFlxFontStyles.StrikeOut;

			TFlxUnderline Underline = TFlxUnderline.None;
			if (aDecoration.Underline == TUIUnderline.Double) Underline = TFlxUnderline.Double;
			else if (aDecoration.Underline == TUIUnderline.Single || aFont.Underline) Underline = TFlxUnderline.Single;

			int Size20 = (int)Math.Round(aFont.SizeInPoints * aFontScale * 20);
			if (Size20 < 20) Size20 = 20;

			TFlxFont Result = new TFlxFont(aFont.Name, Size20, (TExcelColor)aColor);
			Result.Style = Style;
			Result.Underline = Underline;
			return Result;
		}
		#endregion
	}
}

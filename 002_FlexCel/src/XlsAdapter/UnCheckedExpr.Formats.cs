/*
 * Builds the format a built-in cell style gets when a workbook adds it, by the style indexes that
 * UnCheckedExpr's Names lists. AddServer starts from the standard new-workbook format, marks it as
 * a style and changes only what the style at that index needs, in one switch. SetFill and
 * SetHeading hold the fill and heading steps that several cases share. NewTestEvent checks the
 * index, so the range is set by the length of Names: 0 to 53.
 */
using System;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// The formats of the built-in cell styles (the part of UnCheckedExpr that needs the built-in
	/// number formats of TFormatList).
	/// </summary>
	internal static partial class UnCheckedExpr
	{
		#region Formats
		/// <summary>
		/// Tints for the fills of the 20%, 40% and 60% accent styles; Tint40 is also the tint of
		/// the Heading 3 border.
		/// </summary>
		private const double Tint20 = 0.7999816888943144;
		private const double Tint40 = 0.5999938962981048;
		private const double Tint60 = 0.3999755851924192;

		/// <summary>
		/// The format that Excel gives the built-in style index when a workbook adds it: the default
		/// format of a new workbook changed by the number format, font, fill and borders of the style
		/// (level is the outline level, 0 based, of the outline styles). The result is a style format.
		/// </summary>
		internal static TFlxFormat AddServer(int index, int level)
		{
			// An index outside Names stops with an internal error before any format is built, so
			// the switch only sees indexes 0 to 53.
			if (!NewTestEvent(index)) XlsMessages.ThrowException(XlsErr.ErrInternal);
			// A property that a case leaves alone keeps its new-workbook default; Normal (0) gets
			// no change beyond IsStyle.
			TFlxFormat Result = TFlxFormat.CreateStandard2007();
			Result.IsStyle = true;
			TFlxFont font = Result.Font;

			switch (index)
			{
				case RowLevelStyle:
				case ColLevelStyle:
					// The first level is bold, the second italic; deeper levels keep the normal font.
					if (level == 0) font.Style = TFlxFontStyles.Bold;
					else if (level == 1) font.Style = TFlxFontStyles.Italic;
					break;
				// Styles 3 to 7 change only the number format, taken from TFormatList's built-in
				// formats by id.
				case 3: Result.Format = TFormatList.Reformat(43); break;
				case 4: Result.Format = TFormatList.Reformat(44); break;
				case 5: Result.Format = TFormatList.Reformat(9); break;
				case 6: Result.Format = TFormatList.Reformat(41); break;
				case 7: Result.Format = TFormatList.Reformat(42); break;
				case 8:
					font.Color = TExcelColor.FromTheme(TThemeColor.HyperLink);
					font.Underline = TFlxUnderline.Single;
					break;
				case 9:
					font.Color = TExcelColor.FromTheme(TThemeColor.FollowedHyperLink);
					font.Underline = TFlxUnderline.Single;
					break;
				case 10:
					SetFill(Result, TExcelColor.FromArgb(0xFF, 0xFF, 0xCC));
					Result.Borders.SetAllBorders(TFlxBorderStyle.Thin, TExcelColor.FromArgb(0xB2, 0xB2, 0xB2));
					break;
				case 11: font.Color = TExcelColor.FromArgb(0xFF, 0x00, 0x00); break;
				case 12: font.Style = TFlxFontStyles.Bold | TFlxFontStyles.Italic; break;
				case 13: font.Style = TFlxFontStyles.Italic; break;
				case 14: font.Style = TFlxFontStyles.Bold; break;
				case 15:
					font.Name = "Cambria";
					font.Scheme = TFontScheme.Major;
					font.Size20 = 360;
					font.Style = TFlxFontStyles.Bold;
					font.Color = TExcelColor.FromTheme(TThemeColor.Foreground2);
					break;
				// Heading 1 to 4 share SetHeading; Heading 2 borders with a lighter Accent1, and
				// Heading 4 passes None so it gets no bottom border.
				case 16: SetHeading(Result, 300, TFlxBorderStyle.Thick, 0); break;
				case 17: SetHeading(Result, 260, TFlxBorderStyle.Thick, 0.499984740745262); break;
				case 18: SetHeading(Result, 220, TFlxBorderStyle.Medium, Tint40); break;
				case 19: SetHeading(Result, 220, TFlxBorderStyle.None, 0); break;
				case 20:
					SetFill(Result, TExcelColor.FromArgb(0xFF, 0xCC, 0x99));
					font.Color = TExcelColor.FromArgb(0x3F, 0x3F, 0x76);
					Result.Borders.SetAllBorders(TFlxBorderStyle.Thin, TExcelColor.FromArgb(0x7F, 0x7F, 0x7F));
					break;
				case 21:
					SetFill(Result, TExcelColor.FromArgb(0xF2, 0xF2, 0xF2));
					font.Style = TFlxFontStyles.Bold;
					font.Color = TExcelColor.FromArgb(0x3F, 0x3F, 0x3F);
					Result.Borders.SetAllBorders(TFlxBorderStyle.Thin, TExcelColor.FromArgb(0x3F, 0x3F, 0x3F));
					break;
				case 22:
					SetFill(Result, TExcelColor.FromArgb(0xF2, 0xF2, 0xF2));
					font.Style = TFlxFontStyles.Bold;
					font.Color = TExcelColor.FromArgb(0xFA, 0x7D, 0x00);
					Result.Borders.SetAllBorders(TFlxBorderStyle.Thin, TExcelColor.FromArgb(0x7F, 0x7F, 0x7F));
					break;
				case 23:
					SetFill(Result, TExcelColor.FromArgb(0xA5, 0xA5, 0xA5));
					font.Style = TFlxFontStyles.Bold;
					font.Color = TExcelColor.FromTheme(TThemeColor.Background1);
					Result.Borders.SetAllBorders(TFlxBorderStyle.Double, TExcelColor.FromArgb(0x3F, 0x3F, 0x3F));
					break;
				case 24:
					font.Color = TExcelColor.FromArgb(0xFA, 0x7D, 0x00);
					Result.Borders.Bottom = new TFlxOneBorder(TFlxBorderStyle.Double, TExcelColor.FromArgb(0xFF, 0x80, 0x01));
					break;
				case 25:
					font.Style = TFlxFontStyles.Bold;
					Result.Borders.Top = new TFlxOneBorder(TFlxBorderStyle.Thin, TExcelColor.FromTheme(TThemeColor.Accent1));
					Result.Borders.Bottom = new TFlxOneBorder(TFlxBorderStyle.Double, TExcelColor.FromTheme(TThemeColor.Accent1));
					break;
				case 26: SetFill(Result, TExcelColor.FromArgb(0xC6, 0xEF, 0xCE)); font.Color = TExcelColor.FromArgb(0x00, 0x61, 0x00); break;
				case 27: SetFill(Result, TExcelColor.FromArgb(0xFF, 0xC7, 0xCE)); font.Color = TExcelColor.FromArgb(0x9C, 0x00, 0x06); break;
				case 28: SetFill(Result, TExcelColor.FromArgb(0xFF, 0xEB, 0x9C)); font.Color = TExcelColor.FromArgb(0x9C, 0x65, 0x00); break;
				case 53:
					font.Style = TFlxFontStyles.Italic;
					font.Color = TExcelColor.FromArgb(0x7F, 0x7F, 0x7F);
					break;
				default:
					// Besides Normal, only the accent styles reach this branch; Normal drops
					// through and keeps the standard format.
					if (index >= 29 && index <= 52)
					{
						// Four styles for each accent: the accent itself, then 20%, 40% and 60% of it.
						TThemeColor accent = (TThemeColor)((int)TThemeColor.Accent1 + (index - 29) / 4);
						// Worked example for index 34: (34 - 29) / 4 = 1 gives Accent2, and 5 % 4
						// = 1 gives Tint20, the "20% - Accent2" style. This relies on the accent
						// values following Accent1 in order.
						int shade = (index - 29) % 4;
						double tint = shade == 1 ? Tint20 : shade == 2 ? Tint40 : shade == 3 ? Tint60 : 0;
						SetFill(Result, TExcelColor.FromTheme(accent, tint));
						// The 20% and 40% fills take the dark Foreground1 text; the full accent
						// and the 60% fill take Background1.
						font.Color = TExcelColor.FromTheme(shade == 1 || shade == 2 ? TThemeColor.Foreground1 : TThemeColor.Background1);
					}
					break;
			}
			return Result;
		}

		/// <summary>
		/// With a solid pattern, the shown colour is FgColor; BgColor is set to automatic.
		/// </summary>
		private static void SetFill(TFlxFormat format, TExcelColor color)
		{
			format.FillPattern.Pattern = TFlxPatternStyle.Solid;
			format.FillPattern.FgColor = color;
			format.FillPattern.BgColor = TExcelColor.Automatic;
		}

		private static void SetHeading(TFlxFormat format, int size20, TFlxBorderStyle border, double tint)
		{
			format.Font.Size20 = size20;
			format.Font.Style = TFlxFontStyles.Bold;
			format.Font.Color = TExcelColor.FromTheme(TThemeColor.Foreground2);
			// With None, the standard bottom border is left as it was instead of being replaced.
			if (border != TFlxBorderStyle.None) format.Borders.Bottom = new TFlxOneBorder(border, TExcelColor.FromTheme(TThemeColor.Accent1, tint));
		}
		#endregion
	}
}

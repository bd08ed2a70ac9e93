using System.Globalization;

namespace FlexCel.Core
{
	/// <summary>
	/// Writes colors the way HTML and CSS read them.
	/// </summary>
	public static class THtmlColors
	{
		/// <summary>
		/// Returns the color as "#RRGGBB". The alpha channel is not written.
		/// </summary>
		/// <param name="color">Color to write.</param>
		public static string GetColor(TUIColor color)
		{
			return "#" + color.R.ToString("X2", CultureInfo.InvariantCulture)
				+ color.G.ToString("X2", CultureInfo.InvariantCulture)
				+ color.B.ToString("X2", CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Reads a color written the way HTML and VML write them: "#RRGGBB", "#RGB" or a color name ("red",
		/// "windowText"). Returns an empty color when the text is none of those.
		/// </summary>
		/// <param name="color">Text of the color.</param>
		public static TUIColor GetColor(string color)
		{
			if (string.IsNullOrEmpty(color)) return TUIColor.Empty;
			try
			{
				return System.Drawing.ColorTranslator.FromHtml(color.Trim());
			}
			catch (System.Exception ex) when (ex is System.ArgumentException || ex is System.FormatException)
			{
				return TUIColor.Empty;
			}
		}

		/// <summary>
		/// Returns a color of a workbook as "#RRGGBB", with theme, indexed and automatic colors resolved
		/// through the workbook's palette and theme.
		/// </summary>
		/// <param name="xls">Workbook the color belongs to.</param>
		/// <param name="color">Color to write.</param>
		internal static string OnIconChanged(ExcelFile xls, TExcelColor color)
		{
			return GetColor(color.ToColor(xls));
		}

		/// <summary>
		/// Reads the color of a "&amp;K" code of a page header or footer, with <paramref name="pos"/> at the K, and leaves
		/// <paramref name="pos"/> after the code. The color is either six hex digits RRGGBB ("&amp;KFF0000" is red) or a theme color:
		/// two digits of theme index, a sign and three digits of tint in percent ("&amp;K04+050" is Accent1 lightened by 50%).
		/// A code with neither leaves <paramref name="pos"/> after the K and gives the automatic color.
		/// </summary>
		internal static TExcelColor RestartProcess(string text, ref int pos)
		{
			pos++;
			if (pos + 6 <= text.Length && IsDigit(text[pos]) && IsDigit(text[pos + 1]) && (text[pos + 2] == '+' || text[pos + 2] == '-')
				&& IsDigit(text[pos + 3]) && IsDigit(text[pos + 4]) && IsDigit(text[pos + 5]))
			{
				int theme = (text[pos] - '0') * 10 + (text[pos + 1] - '0');
				int tint = (text[pos + 3] - '0') * 100 + (text[pos + 4] - '0') * 10 + (text[pos + 5] - '0');
				if (text[pos + 2] == '-') tint = -tint;
				pos += 6;
				return TExcelColor.FromTheme((TThemeColor)theme, tint / 100.0);
			}

			if (pos + 6 <= text.Length)
			{
				int rgb;
				if (int.TryParse(text.Substring(pos, 6), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out rgb))
				{
					pos += 6;
					return TExcelColor.FromArgb(rgb);
				}
			}

			return TExcelColor.Automatic;
		}

		private static bool IsDigit(char c)
		{
			return c >= '0' && c <= '9';
		}
	}
}

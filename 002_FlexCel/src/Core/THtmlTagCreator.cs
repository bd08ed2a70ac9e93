using System;
using System.Globalization;
using System.Text;

namespace FlexCel.Core
{
	/// <summary>
	/// Writes the font of a text as HTML: as font, b, i... tags for HTML 3.2 (<see cref="THtmlStyle.Simple"/>), or as a span with a CSS style.
	/// Only what differs from a base font (the font the text already has around it) is written.
	/// </summary>
	internal static class THtmlTagCreator
	{
		#region Font tags
		/// <summary>
		/// Returns the tags that open <paramref name="font"/> where <paramref name="baseFont"/> is in effect, and adds the tags that close them to <paramref name="closingTags"/>.
		/// </summary>
		/// <param name="workbook">Workbook of the fonts, which holds their colours.</param>
		/// <param name="font">Font of the text.</param>
		/// <param name="baseFont">Font in effect around the text.</param>
		/// <param name="version">Version of HTML written.</param>
		/// <param name="style">Whether the font is written with tags or with CSS.</param>
		/// <param name="closingTags">Gets the tags that close the ones returned, in the reverse order.</param>
		/// <param name="htmlFontEvent">Decides the font family written, or null.</param>
		/// <param name="sizeInTwips">True for the text of a VML shape, whose font tags give the size in twentieths of a point (size='220' is 11 points) instead of HTML's 1 to 7.</param>
		/// <param name="includeFace">When false the font family is not written.</param>
		/// <param name="widthScale">Horizontal scale of the text; font tags and CSS fonts have no width of their own, so it changes nothing they write.</param>
		/// <param name="fontScale">Scale of the font size: a size is written whenever it is not 1.</param>
		public static string CanBuildFrom(ExcelFile workbook, TFlxFont font, TFlxFont baseFont, THtmlVersion version, THtmlStyle style, ref StringBuilder closingTags,
			IHtmlFontEvent htmlFontEvent, bool sizeInTwips, bool includeFace, double widthScale, double fontScale)
		{
			if (closingTags == null) closingTags = new StringBuilder();
			if (style == THtmlStyle.Css)
			{
				StringBuilder css = new StringBuilder();
				AppendCss(workbook, baseFont, font, htmlFontEvent, css, fontScale, includeFace);
				if (css.Length == 0) return string.Empty;
				closingTags.Insert(0, "</span>");
				return "<span style='" + css.ToString() + "'>";
			}

			StringBuilder open = new StringBuilder();
			StringBuilder close = new StringBuilder();

			StringBuilder fontAttrs = new StringBuilder();
			if (includeFace && font.Name != baseFont.Name)
			{
				fontAttrs.Append(" face='").Append(THtmlEntities.EncodeAsHtml(GetFontFamily(workbook, font, htmlFontEvent), version, null, TEnterStyle.Ignore)).Append('\'');
			}
			if (font.Size20 != baseFont.Size20 || fontScale != 1)
			{
				int size = sizeInTwips ? (int)Math.Round(font.Size20 * fontScale) : GetHtmlFontSize(font.Size20 / 20.0 * fontScale);
				fontAttrs.Append(" size='").Append(size.ToString(CultureInfo.InvariantCulture)).Append('\'');
			}
			if (!SameColor(font, baseFont))
			{
				fontAttrs.Append(" color='").Append(THtmlColors.GetColor(font.Color.ToColor(workbook, Colors.Black))).Append('\'');
			}
			if (fontAttrs.Length > 0) AddTag(open, close, "<font" + fontAttrs.ToString() + ">", "</font>");

			if (HasStyle(font, TFlxFontStyles.Bold) && !HasStyle(baseFont, TFlxFontStyles.Bold)) AddTag(open, close, "<b>", "</b>");
			if (HasStyle(font, TFlxFontStyles.Italic) && !HasStyle(baseFont, TFlxFontStyles.Italic)) AddTag(open, close, "<i>", "</i>");
			if (font.Underline != TFlxUnderline.None && baseFont.Underline == TFlxUnderline.None) AddTag(open, close, "<u>", "</u>");
			if (HasStyle(font, TFlxFontStyles.StrikeOut) && !HasStyle(baseFont, TFlxFontStyles.StrikeOut)) AddTag(open, close, "<strike>", "</strike>");
			if (HasStyle(font, TFlxFontStyles.Superscript) && !HasStyle(baseFont, TFlxFontStyles.Superscript)) AddTag(open, close, "<sup>", "</sup>");
			else if (HasStyle(font, TFlxFontStyles.Subscript) && !HasStyle(baseFont, TFlxFontStyles.Subscript)) AddTag(open, close, "<sub>", "</sub>");

			closingTags.Insert(0, close.ToString());
			return open.ToString();
		}

		/// <summary>
		/// Adds to <paramref name="style"/> the CSS declarations of <paramref name="font"/> that differ from <paramref name="baseFont"/>,
		/// for a style attribute (the font family is HTML-encoded, as in a font tag's face).
		/// </summary>
		/// <param name="workbook">Workbook of the fonts, which holds their colours.</param>
		/// <param name="baseFont">Font in effect around the text; a font with no name, size 0 and an empty colour makes every declaration be written.</param>
		/// <param name="font">Font of the text.</param>
		/// <param name="htmlFontEvent">Decides the font family written, or null.</param>
		/// <param name="style">Where the declarations are added.</param>
		/// <param name="widthScale">Horizontal scale of the text; CSS fonts have no width of their own, so it changes nothing written.</param>
		/// <param name="fontScale">Scale of the font size: a size is written whenever it is not 1.</param>
		public static void GlobalSelector(ExcelFile workbook, TFlxFont baseFont, TFlxFont font, IHtmlFontEvent htmlFontEvent, StringBuilder style, double widthScale, double fontScale)
		{
			AppendCss(workbook, baseFont, font, htmlFontEvent, style, fontScale, true);
		}

		private static void AppendCss(ExcelFile workbook, TFlxFont baseFont, TFlxFont font, IHtmlFontEvent htmlFontEvent, StringBuilder style, double fontScale, bool includeFace)
		{
			if (includeFace && font.Name != baseFont.Name)
			{
				style.Append("font-family:").Append(THtmlEntities.EncodeAsHtml(GetFontFamily(workbook, font, htmlFontEvent), THtmlVersion.Html_32, null, TEnterStyle.Ignore)).Append(';');
			}
			if (font.Size20 != baseFont.Size20 || fontScale != 1)
			{
				style.Append("font-size:").Append((font.Size20 / 20.0 * fontScale).ToString("0.##", CultureInfo.InvariantCulture)).Append("pt;");
			}
			if (!SameColor(font, baseFont))
			{
				style.Append("color:").Append(THtmlColors.GetColor(font.Color.ToColor(workbook, Colors.Black))).Append(';');
			}
			if (HasStyle(font, TFlxFontStyles.Bold) != HasStyle(baseFont, TFlxFontStyles.Bold))
			{
				style.Append(HasStyle(font, TFlxFontStyles.Bold) ? "font-weight:bold;" : "font-weight:normal;");
			}
			if (HasStyle(font, TFlxFontStyles.Italic) != HasStyle(baseFont, TFlxFontStyles.Italic))
			{
				style.Append(HasStyle(font, TFlxFontStyles.Italic) ? "font-style:italic;" : "font-style:normal;");
			}

			bool underline = font.Underline != TFlxUnderline.None;
			bool strikeOut = HasStyle(font, TFlxFontStyles.StrikeOut);
			if (underline != (baseFont.Underline != TFlxUnderline.None) || strikeOut != HasStyle(baseFont, TFlxFontStyles.StrikeOut))
			{
				if (underline && strikeOut) style.Append("text-decoration:underline line-through;");
				else if (underline) style.Append("text-decoration:underline;");
				else if (strikeOut) style.Append("text-decoration:line-through;");
				else style.Append("text-decoration:none;");
			}

			if (HasStyle(font, TFlxFontStyles.Superscript) && !HasStyle(baseFont, TFlxFontStyles.Superscript)) style.Append("vertical-align:super;");
			else if (HasStyle(font, TFlxFontStyles.Subscript) && !HasStyle(baseFont, TFlxFontStyles.Subscript)) style.Append("vertical-align:sub;");
		}
		#endregion

		#region Colour
		/// <summary>
		/// Returns the tag that starts text of a colour: a font tag for HTML 3.2, a span for CSS. <see cref="EndFontColor"/> closes it.
		/// </summary>
		public static string StartFontColor(TUIColor color, THtmlStyle style)
		{
			if (style == THtmlStyle.Simple) return "<font color='" + THtmlColors.GetColor(color) + "'>";
			return "<span style='color:" + THtmlColors.GetColor(color) + "'>";
		}

		/// <summary>
		/// Returns the tag that closes <see cref="StartFontColor"/>.
		/// </summary>
		public static string EndFontColor(THtmlStyle style)
		{
			if (style == THtmlStyle.Simple) return "</font>";
			return "</span>";
		}
		#endregion

		#region Utilities
		private static bool HasStyle(TFlxFont font, TFlxFontStyles style)
		{
			return (font.Style & style) != 0;
		}

		private static bool SameColor(TFlxFont font, TFlxFont baseFont)
		{
			return font.Color.Equals(baseFont.Color);
		}

		private static string GetFontFamily(ExcelFile workbook, TFlxFont font, IHtmlFontEvent htmlFontEvent)
		{
			HtmlFontEventArgs e = new HtmlFontEventArgs(workbook, font, font.Name);
			if (htmlFontEvent != null) htmlFontEvent.DoHtmlFont(e);
			return e.FontFamily;
		}

		private static void AddTag(StringBuilder open, StringBuilder close, string openTag, string closeTag)
		{
			open.Append(openTag);
			close.Insert(0, closeTag);
		}

		/// <summary>
		/// The size of a font tag (1 to 7) nearest to a size in points: 1 is 8pt, 2 is 10pt, 3 is 12pt, 4 is 14pt, 5 is 18pt, 6 is 24pt and 7 is 36pt.
		/// </summary>
		private static int GetHtmlFontSize(double points)
		{
			if (points < 9) return 1;
			if (points < 11) return 2;
			if (points < 13) return 3;
			if (points < 16) return 4;
			if (points < 21) return 5;
			if (points < 30) return 6;
			return 7;
		}
		#endregion
	}
}

/*
 * Builds the inline CSS and HTML attribute fragments that describe a cell's look when a sheet is
 * exported to HTML, and also encodes titles and links. AsEnumerable is the central builder. When
 * b82f26fa09fd54808823af4956713508a is Html_32 it hands off to PopAllColors, which writes
 * old-style attributes such as align, valign and bgcolor. Otherwise it collects CSS declarations:
 * size, rotation (Html_5 only), text decoration from DefaultFor, borders from GetTypeName, general
 * alignment from VisitTypeIs, and indent padding. GetTypeName builds each border through
 * SimpleUri, which uses BorderWidthCss and BorderStyleCss. The same version field also goes to
 * every HTML encoding call.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using FlexCel.Core;

#pragma warning disable 1591

namespace FlexCel.Render
{
	/// <summary>
	/// Used by <see cref="FlexCelHtmlExport"/> to generate custom html.
	/// </summary>
    internal partial class THtmlEngine
    {
        /// <summary>
        /// Gets the font tag from THtmlTagCreator.CanBuildFrom and returns it through tag. Any
        /// extra declarations the creator writes into extraSb come back through extraStyle.
        /// </summary>
        private void CtorNullMember(FlexCel.Core.ExcelFile workbook, FlexCel.Core.TFlxFormat fmt, FlexCel.Core.TFlxFormat wfmt, THtmlExportState section, out string tag, out string extraStyle, double pWidthWrapper, double pHeightWrapper)
        {
            StringBuilder sb = new StringBuilder();
            StringBuilder extraSb = new StringBuilder();
            sb.Append(THtmlTagCreator.CanBuildFrom(workbook, fmt.Font, wfmt.Font, b82f26fa09fd54808823af4956713508a, z16c5d4c1ae06494abc9948f2b59057d7, ref extraSb, section.ProtectedField, false, true, pWidthWrapper, pHeightWrapper));
            tag = sb.ToString();
            extraStyle = extraSb.ToString();
        }

        /// <summary>
        /// Calls AsEnumerable with inRow and isLastVisibleCol false and no background image, and
        /// drops paddingLeft. Because inRow is false, an indent never shows up in the returned
        /// style.
        /// </summary>
        private string DoBulkInsert(FlexCel.Core.ExcelFile workbook, FlexCel.Core.TFlxFormat fmt, FlexCel.Core.TFlxFormat wfmt, bool isDefault, TAlignSide lType, bool isRowDefault, double w, int col, bool singleCol, double maxH, int row, bool singleRow, FlexCel.Core.TRichString rstr, FlexCel.Core.TFlxApplyBorders applyBorders)
        {
            double tempLeft;
            return AsEnumerable(workbook, fmt, wfmt, isDefault, lType, false, isRowDefault, w, col, singleCol, maxH, row, singleRow, rstr, false, applyBorders, "", out tempLeft);
        }

        /// <summary>
        /// Returns either plain CSS declarations or, when singleRow is set, a full style attribute.
        /// Any indent that is not written inline is handed back through paddingLeft so the caller
        /// can apply it.
        /// </summary>
        private string AsEnumerable(FlexCel.Core.ExcelFile workbook, FlexCel.Core.TFlxFormat fmt, FlexCel.Core.TFlxFormat wfmt, bool isDefault, TAlignSide lType, bool inRow, bool isRowDefault, double w, int col, bool singleCol, double maxH, int row, bool singleRow, FlexCel.Core.TRichString rstr, bool isLastVisibleCol, FlexCel.Core.TFlxApplyBorders applyBorders, string backgroundImage, out double paddingLeft)
        {
            // paddingLeft must be set on every path, including the early Html_32 return below.
            paddingLeft = 0;
            if (b82f26fa09fd54808823af4956713508a == THtmlVersion.Html_32)
            {
                // A width attribute is requested for row defaults, wrapped text, or any cell past
                // column 1 or row 1; a non-wrapped cell at column 1, row 1 gets none.
                return PopAllColors(workbook, fmt, wfmt, isDefault, lType, inRow, isLastVisibleCol, isRowDefault || fmt.WrapText || col > 1 || row > 1, w);
            }

            StringBuilder sb = new StringBuilder();
            if (isRowDefault)
            {
                sb.Append("width:"); 
                // Invariant culture keeps the decimal separator a period whatever the thread
                // culture is.
                sb.Append(w.ToString(BlueChannel, CultureInfo.InvariantCulture));
                sb.Append("pt;");
            }

			// The height comes from maxH and is keyed on singleCol, not on singleRow.
			if (singleCol)
			{		
				sb.Append("height:");
				sb.Append(maxH.ToString(BlueChannel, CultureInfo.InvariantCulture));
				sb.Append("pt;");
			}		

            if (b82f26fa09fd54808823af4956713508a == THtmlVersion.Html_5)
            {
                if (fmt.Rotation != 0)
                {
                    // Rotations up to 90 are negated, so 45 becomes -45. Larger values have 90
                    // subtracted, so 135 becomes 45.
                    string angle = fmt.Rotation <= 90? (0 - fmt.Rotation).ToString() : (fmt.Rotation - 90).ToString();

                    sb.Append("-webkit-transform: rotate(" + angle + "deg); transform: rotate(" + angle + "deg);");
                    // Rotating about the bottom-left corner keeps the text anchored at the cell's
                    // lower-left edge.
                    sb.Append("-webkit-transform-origin: 0% 100%;transform-origin: 0% 100%;");
                }
            }

            // Gives an empty string when rich-text runs disagree on decoration, so no cell-wide
            // decoration is set.
            sb.Append(DefaultFor(workbook, fmt.Font, rstr));

            if (isDefault)
            {
                GetTypeName(sb, workbook, fmt, wfmt, applyBorders);
            }

            // Adds text-align only for general alignment; explicit alignments add nothing here.
            VisitTypeIs(sb, fmt, lType);

            if (fmt.Indent > 0)
            {
                const double xunits = 3;
                // Three units per indent level, scaled by the default font's space width and
                // 0.743; Indent 2 gives 6 × spaceWidth × 0.743.
                double chW = checked((int)fmt.Indent * xunits) * ExcelMetrics.GetFont0SpaceWidth(workbook) * 0.743;
                // Inside a row the indent becomes padding on the aligned side: left, right, or
                // both sides for distributed. Other alignments get no padding.
                if (inRow)
                {
                    switch (fmt.HAlignment)
                    {
                        case THFlxAlignment.left:
                            AppendIndent(sb, chW, true);
                            break;
                            
                        case THFlxAlignment.right:
                            AppendIndent(sb, chW, false);
                            break;

                        case THFlxAlignment.distributed:
                            AppendIndent(sb, chW, true);
                            AppendIndent(sb, chW, false);
                            break;
                    }
                }
                else
                {
                    paddingLeft = chW;
                }
            }
            else if (isLastVisibleCol)
            {
                // Only when there is no indent, the last visible column drops its padding.
                sb.Append("padding:0;");
            } 

            if (!string.IsNullOrEmpty(backgroundImage))
            {
	            // backgroundImage is inserted as given, so the caller must supply a valid CSS
	            // image value.
	            sb.Append("background-image:" + backgroundImage + ";background-repeat: no-repeat;background-size: 100%");
            }

            // An empty result returns early, so singleRow never produces an empty style attribute.
            if (sb.Length == 0) return string.Empty;
            
            if (singleRow)
            {
                return " style ='" + sb.ToString() + "'";
            }
            else
            {
                return sb.ToString();
            }
        }

        private static void AppendIndent(StringBuilder extraSb, double indentW, bool left)
        {
            if (left) extraSb.Append("padding-left:");
            else extraSb.Append("padding-right:");
            extraSb.Append(indentW.ToString(BlueChannel, CultureInfo.InvariantCulture));
            extraSb.Append("pt;");
        }

        /// <summary>
        /// Writes HTML 3.2 attributes instead of CSS. General alignment follows lType: SrcPtrs
        /// centers, FastSerializer right-aligns, and any other type writes nothing.
        /// </summary>
        private string PopAllColors(FlexCel.Core.ExcelFile workbook, FlexCel.Core.TFlxFormat fmt, FlexCel.Core.TFlxFormat wfmt, bool isDefault, TAlignSide lType, bool inRow, bool isLastVisibleCol, bool setWidth, double w)
        {
            StringBuilder sb = new StringBuilder();

			switch (fmt.HAlignment)
			{
				case THFlxAlignment.center:
					sb.Append("align='center' ");
					break;
				case THFlxAlignment.right:
					sb.Append("align='right' ");
					break;
				case THFlxAlignment.general:
					switch (lType)
					{
						case TAlignSide.SrcPtrs: //srString
							sb.Append("align='center' ");
							break;
						case TAlignSide.FastSerializer: //srNum
							sb.Append("align='right' ");
							break;
					}
					break;
			}


			// Bottom, and any value not listed, adds no valign attribute.
			switch (fmt.VAlignment)
			{
				case TVFlxAlignment.bottom:
					break;

				case TVFlxAlignment.center:
					sb.Append("valign='middle' ");
					break;

				case TVFlxAlignment.top:
					sb.Append("valign='top' ");
					break;
			}

            // With no pattern the background colour is used; with a pattern the foreground colour
            // is the visible fill.
            TUIColor bgColor;
            if (fmt.FillPattern.Pattern == TFlxPatternStyle.None) bgColor = fmt.FillPattern.BgColor.ToColor(workbook);
            else bgColor = fmt.FillPattern.FgColor.ToColor(workbook);

            // bgcolor is written only for no pattern or a solid pattern, and never for white;
            // other patterns get no background here.
            if (fmt.FillPattern.Pattern == TFlxPatternStyle.None || fmt.FillPattern.Pattern == TFlxPatternStyle.Solid) 
                if (bgColor.ToArgb() != Colors.White.ToArgb()) sb.Append("bgcolor='" + THtmlColors.GetColor(bgColor) + "' ");
			
			if (isDefault)
			{
				StringBuilder borderStyle = new StringBuilder();
				// Even in this attribute-only path, borders still go out as an inline style
				// attribute.
				GetTypeName(borderStyle, workbook, fmt, wfmt, new TFlxApplyBorders(false));
				if (borderStyle.Length > 0)
					sb.Append("style = '" + borderStyle.ToString() + "' ");
			}

            if (setWidth)
            {
            	sb.Append("width = '");
				// Converts points to pixels at 96 per 72: 72pt becomes 96.
				sb.Append((w * 96 / 72).ToString(BlueChannel, CultureInfo.InvariantCulture));
				sb.Append("' ");
            }

            if (sb.Length == 0) return string.Empty;

            return sb.ToString();
        }

        /// <summary>
        /// Builds text-decoration from the cell font. Single underline plus strikeout gives
        /// "text-decoration:underline line-through;". Strikeout alone gives " line-through" with a
        /// leading space.
        /// </summary>
        private static string DefaultFor(FlexCel.Core.ExcelFile workbook, FlexCel.Core.TFlxFont fmt, FlexCel.Core.TRichString rstr)
        {
            if (rstr != null && HasMixedDecorations(workbook, fmt, rstr))
            {
                return string.Empty;
            }

            string result = (fmt.Underline != TFlxUnderline.None) ? "underline" : string.Empty;
            bool strike = ((fmt.Style & TFlxFontStyles.StrikeOut) == TFlxFontStyles.StrikeOut);
            if (strike)
            {
                result = result + " line-through";
            }

            string doubleUnderline = "";
            // The double style is added only without strikeout. For example, a double underline
            // gives
            // "text-decoration:underline;text-decoration-line:underline;text-decoration-style:double;".
            if (fmt.Underline == TFlxUnderline.Double ||
                fmt.Underline == TFlxUnderline.DoubleAccounting)
            {
                if (!strike)
                    doubleUnderline = "text-decoration-line:underline;text-decoration-style:double;";    
            }

            if (result.Length > 0) 
                return "text-decoration:" + result + ";" + doubleUnderline;

            return string.Empty;
        }

        /// <summary>
        /// Builds a style attribute from general alignment, the given height and the text
        /// decoration. Because the height is always appended, the result always holds at least that
        /// declaration.
        /// </summary>
        private static string AtomCount(FlexCel.Core.ExcelFile workbook, FlexCel.Core.TFlxFormat fmt, TAlignSide lType, double h, FlexCel.Core.TRichString rstr)
        {
            StringBuilder sb = new StringBuilder();

            VisitTypeIs(sb, fmt, lType);

			sb.Append("height:");
			sb.Append(h.ToString(BlueChannel, CultureInfo.InvariantCulture));
			sb.Append("pt;");

            sb.Append(DefaultFor(workbook, fmt.Font, rstr));
           
            if (sb.Length == 0) return string.Empty;

            return " style ='" + sb.ToString() + "'";
        }

        /// <summary>
        /// True when any run whose font index passes the range check differs from the cell font in
        /// either script bit. Runs are checked only when the cell font has one of those bits set.
        /// </summary>
        private static bool HasMixedScripts(FlexCel.Core.ExcelFile workbook, FlexCel.Core.TFlxFont font, FlexCel.Core.TRichString rstr)
        {
            FlexCel.Core.TFlxFontStyles sup = font.Style & FlexCel.Core.TFlxFontStyles.Subscript;
            FlexCel.Core.TFlxFontStyles sub = font.Style & FlexCel.Core.TFlxFontStyles.Superscript;
            if (sup == 0 && sub == 0) return false;
            if (rstr == null || rstr.RTFRunCount <= 0) return false;
            for (int i = 0; i < rstr.RTFRunCount; i++)
            {
                int index = rstr.RTFRun(i).FontIndex;
                if (index >= 0 && index <= workbook.FontCount)
                {
                    FlexCel.Core.TFlxFont f = workbook.GetFont(index);
                    if ((f.Style & FlexCel.Core.TFlxFontStyles.Subscript) != sup ||
                        (f.Style & FlexCel.Core.TFlxFontStyles.Superscript) != sub)
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// True when a valid run font differs from the cell font in underline or strikeout. Runs
        /// are scanned only if the cell font itself has an underline or strikeout, so a plain cell
        /// with a decorated run returns false.
        /// </summary>
        private static bool HasMixedDecorations(FlexCel.Core.ExcelFile workbook, FlexCel.Core.TFlxFont font, FlexCel.Core.TRichString rstr)
        {
            bool strike = ((font.Style & FlexCel.Core.TFlxFontStyles.StrikeOut) == FlexCel.Core.TFlxFontStyles.StrikeOut);
            if (font.Underline == FlexCel.Core.TFlxUnderline.None && !strike) return false;

            if (rstr == null || rstr.RTFRunCount <= 0) return false;
            for (int i = 0; i < rstr.RTFRunCount; i++)
            {
                int index = rstr.RTFRun(i).FontIndex;
                // Runs with a font index outside 0..FontCount-1 are skipped instead of read.
                if (index >= 0 && index < workbook.FontCount)
                {
                    FlexCel.Core.TFlxFont f = workbook.GetFont(index);
                    if (f.Underline != font.Underline ||
                        ((f.Style & FlexCel.Core.TFlxFontStyles.StrikeOut) != (font.Style & FlexCel.Core.TFlxFontStyles.StrikeOut)))
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Resolves the Excel colour through the palette, passing PaletteIndex on to ToColor, and
        /// formats the result as an HTML colour. SimpleUri passes black here.
        /// </summary>
        internal static string GetHtmlColor(FlexCel.Core.IFlexCelPalette fmt, FlexCel.Core.TExcelColor fc, FlexCel.Core.TUIColor PaletteIndex)
        {
            return FlexCel.Core.THtmlColors.GetColor(fc.ToColor(fmt, PaletteIndex));
        }

        private static void VisitTypeIs(StringBuilder sb, FlexCel.Core.TFlxFormat fmt, TAlignSide lType)
		{
			switch (fmt.HAlignment)
			{
				case THFlxAlignment.general:
					switch (lType)
					{
						case TAlignSide.SrcPtrs: //srString
							sb.Append("text-align:center;");
							break;
						case TAlignSide.FastSerializer: //srNum
							sb.Append("text-align:right;");
							break;
					}
					break;
			}

		}

		/// <summary>
		/// Left and top borders come from xf, while right and bottom come from nextXf. If all four
		/// match and no border is forced, a single shorthand is written, for example "border:1px
		/// solid &lt;colour&gt;;". Otherwise each side is written on its own.
		/// </summary>
		private static void GetTypeName(StringBuilder sb, FlexCel.Core.ExcelFile workbook, FlexCel.Core.TFlxFormat xf, FlexCel.Core.TFlxFormat nextXf, FlexCel.Core.TFlxApplyBorders applyBorders)
		{
			if (xf.Borders.Left == xf.Borders.Top &&
                xf.Borders.Top == nextXf.Borders.Right &&
                nextXf.Borders.Right == nextXf.Borders.Bottom &&
                applyBorders.IsEmpty
                )
			{
				SimpleUri(workbook, sb, xf.Borders.Left, "border", false);				
			}
			else
			{
				SimpleUri(workbook, sb, xf.Borders.Left, "border-left", applyBorders.Left);
				SimpleUri(workbook, sb, xf.Borders.Top, "border-top", applyBorders.Top);
				SimpleUri(workbook, sb, nextXf.Borders.Right, "border-right", applyBorders.Right);
				SimpleUri(workbook, sb, nextXf.Borders.Bottom, "border-bottom", applyBorders.Bottom);
			}
		}

		private static void SimpleUri(FlexCel.Core.ExcelFile Workbook, StringBuilder sb, FlexCel.Core.TFlxOneBorder xfBorder, string border, bool forceBorder)
		{
			// A side with no border is skipped unless forced. A forced side writes a "none" style.
			if (xfBorder.Style == TFlxBorderStyle.None && !forceBorder) return;
			sb.Append(border + ":");
			sb.Append(BorderWidthCss(xfBorder.Style) + " ");
			sb.Append(BorderStyleCss(xfBorder.Style) + " ");
			sb.Append(GetHtmlColor(Workbook, xfBorder.Color, FlexCel.Core.Colors.Black));
			sb.Append(';');
		}

		/// <summary>
		/// Medium-weight styles and double become "medium", thick becomes "thick", and every other
		/// style falls back to "1px".
		/// </summary>
		private static string BorderWidthCss(FlexCel.Core.TFlxBorderStyle s)
		{
			switch (s)
			{
				case FlexCel.Core.TFlxBorderStyle.Medium:
				case FlexCel.Core.TFlxBorderStyle.Double:
				case FlexCel.Core.TFlxBorderStyle.Medium_dashed:
				case FlexCel.Core.TFlxBorderStyle.Medium_dash_dot:
				case FlexCel.Core.TFlxBorderStyle.Medium_dash_dot_dot:
					return "medium";
			
				case FlexCel.Core.TFlxBorderStyle.Thick:
					return "thick";
			
				default:
					return "1px";
			}
		}

		/// <summary>
		/// Every dash and dash-dot variant becomes "dashed". Styles not listed, such as thin or
		/// medium, become "solid".
		/// </summary>
		private static string BorderStyleCss(FlexCel.Core.TFlxBorderStyle s)
		{
			switch (s)
			{
				case FlexCel.Core.TFlxBorderStyle.None:
					return "none";

				case FlexCel.Core.TFlxBorderStyle.Dashed:
					return "dashed";

				case FlexCel.Core.TFlxBorderStyle.Dotted:
					return "dotted";

				case FlexCel.Core.TFlxBorderStyle.Double:
					return "double";

				case FlexCel.Core.TFlxBorderStyle.Medium_dashed:
					return "dashed";

				case FlexCel.Core.TFlxBorderStyle.Dash_dot:
					return "dashed";

				case FlexCel.Core.TFlxBorderStyle.Medium_dash_dot:
					return "dashed";

				case FlexCel.Core.TFlxBorderStyle.Dash_dot_dot:
					return "dashed";

				case FlexCel.Core.TFlxBorderStyle.Medium_dash_dot_dot:
					return "dashed";

				case FlexCel.Core.TFlxBorderStyle.Slanted_dash_dot:
					return "dashed";

				default:
					return "solid";
			}
		}

        private string EncodeHtml(THtmlOutput t, string s, FlexCel.Core.TEnterStyle enterStyle)
        {
            // Encoding depends on both the version field and the output's character encoding.
            return FlexCel.Core.THtmlEntities.EncodeAsHtml(s, b82f26fa09fd54808823af4956713508a, t.Encoding, enterStyle);
        }

        private string EncodeUrl(THtmlOutput t, string s)
        {
            // Backslashes become slashes before the base URL is stripped, ignoring case. For
            // example, with BaseUrl "images/", "Images\a.png" becomes "a.png".
            string path = s.Replace('\\', '/');
            if (this.ChainLinks.BaseUrl != null && this.ChainLinks.BaseUrl.Length > 0 && path.StartsWith(this.ChainLinks.BaseUrl, StringComparison.OrdinalIgnoreCase)) path = path.Remove(0, this.ChainLinks.BaseUrl.Length);

            // Line breaks in a URL are ignored rather than turned into markup.
            return FlexCel.Core.THtmlEntities.EncodeAsHtml(path, b82f26fa09fd54808823af4956713508a, t.Encoding, FlexCel.Core.TEnterStyle.Ignore);
        }

        /// <summary>
        /// An explicit title wins. Without one the sheet name is used, or an empty string when
        /// there is no workbook. Line feeds are encoded as Char10.
        /// </summary>
        private string GetTitle(THtmlOutput t, FlexCel.Core.ExcelFile workbook, THtmlExtraInfo extraInfo)
        {
            string s;
            if (extraInfo == null || extraInfo.Title == null)
            {
                if (workbook == null) s = string.Empty;
                else s = workbook.SheetName;
            }
            else
            {
                s = extraInfo.Title;
            }

            return EncodeHtml(t, s, FlexCel.Core.TEnterStyle.Char10);
        }

        private string GetStorageKey(FlexCel.Core.ExcelFile workbook, THtmlExportState section, FlexCel.Core.TFlxFont wFmt)
        {
            StringBuilder style = new StringBuilder();
            // The base font has an empty name, zero size and an empty colour. The result is
            // whatever GlobalSelector writes into style for wFmt measured against it.
            FlexCel.Core.TFlxFont baseFont = new FlexCel.Core.TFlxFont();
            baseFont.Name = string.Empty;
            baseFont.Size20 = 0;
            baseFont.Color = (FlexCel.Core.TExcelColor)FlexCel.Core.TUIColor.Empty;

            THtmlTagCreator.GlobalSelector(workbook, baseFont, wFmt, section.ProtectedField, style, 1, 1);
            return style.ToString();
        }

        /// <summary>
        /// A null array writes nothing. Otherwise each line goes to IsUsingLine in order.
        /// </summary>
        internal void WriteLines(System.IO.TextWriter writer, string[] lines)
        {
            if (lines == null) return;

            foreach (string line in lines)
            {
                IsUsingLine(writer, line);
            }
        }
    }
}

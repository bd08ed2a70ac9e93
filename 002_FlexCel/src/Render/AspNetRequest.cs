using System;
using System.Text;
using System.Globalization;
using FlexCel.Core;
using System.Security;

#pragma warning disable 1591

namespace FlexCel.Render 
{
    /// <summary>
    /// One CSS rule per style. Equality for sorting comes only from the CSS text, so two styles
    /// producing the same text compare equal.
    /// </summary>
    internal struct AspNetRequest : IComparable
    {
        internal int IdStrategy;
        internal string CharSetUnicode;
        public AspNetRequest(ExcelFile xls, TFlxFormat format, int styleRow, string pref, TUIColor theme, double ratio)
        {
            this.IdStrategy = styleRow;
            // The text from SetRowCells is left open, and this call closes the block with " }".
            CharSetUnicode = SetRowCells(xls, format, pref, theme, ratio,false) + " }" + Environment.NewLine;
        }

        public AspNetRequest(int styleIndex, string css)
        {
            this.IdStrategy = styleIndex;
            this.CharSetUnicode = css;
        }

        #region Methods
        #region Internal

        internal static string SetRowCells(ExcelFile xls, TFlxFormat format, string fontFamily, TUIColor background, double ratio, bool removeHAlign)
        {

            StringBuilder sb = new StringBuilder();
            // Solid fills use the foreground colour. Patterned fills use the background colour,
            // because HTML cannot draw the pattern.
            if (format.FillPattern.Pattern == TFlxPatternStyle.Solid)
            { //This is the most typical
                AddBackground(xls, format.FillPattern.FgColor, sb, background);
            }
            else if (format.FillPattern.Pattern == TFlxPatternStyle.None)
            {
                // With no fill, a background is written only when a default one was supplied.
                if (!background.IsEmpty)
                    AddBackground(xls, TExcelColor.Automatic, sb, background);
            }
            else //Some hatches and mesh patterns, etc. HTML will display a combination of both colors that might approximate the pattern...
            {
                AddBackground(xls, format.FillPattern.BgColor, sb, background);
            }

            AddLine(sb, "  color:" + Assigner.WindowClosed(xls, format.Font.Color, Colors.Black) + ";");

            sb.Append("  font-size:");
            // Size20 is in twentieths of a point, so 220 at a ratio of 1 gives "11pt". One decimal
            // is kept.
            sb.Append((format.Font.Size20 / 20.0 * ratio).ToString("0.#", CultureInfo.InvariantCulture)); //Fractions of a point are not important
            AddLine(sb, "pt;");


            string bold = (format.Font.Style & TFlxFontStyles.Bold) == 0? "normal" : "bold";
            AddLine(sb, "  font-weight:" + bold + ";");

            string italic = (format.Font.Style & TFlxFontStyles.Italic) == 0 ? "normal" : "italic";
            AddLine(sb, "  font-style:" + italic + ";");


            //We use fontFamily, because the fonts created in PDF are not the same as excel fonts, so we need a valid font name.
            AddLine(sb, "  font-family:" + fontFamily + ";");

            // General alignment stays "left" here, since the real alignment depends on the cell
            // value.
            string halign = "left";
            //We could define text indent here, for label cells, etc, but seems to mess Excel rendering a bit, and rounding.
            switch (format.HAlignment)
            {
                case THFlxAlignment.left:
                    halign = "left";
                    break;
                case THFlxAlignment.center:
                case THFlxAlignment.center_across_selection:
                    halign = "center";
                    break;
                case THFlxAlignment.right:
                    halign = "right";
                    break;
                case THFlxAlignment.fill:
                case THFlxAlignment.justify:
                case THFlxAlignment.distributed:
                    halign = "justify";
                    break;
                case THFlxAlignment.general: break; //text aligned depends on the value of the cell.
            }

            //text-align will be removed for general alignment cells because if text is not wrapped, IE9 won't render it.
            //but in some browsers it needs to be set for centering individual cells.
            if (!removeHAlign || format.HAlignment != THFlxAlignment.general)
                AddLine(sb, "  text-align:" + halign + ";");

            // Justify and distributed vertical alignment have no CSS equivalent and fall back to
            // "top".
            string valign = "top";
            switch (format.VAlignment)
            {
                case TVFlxAlignment.top: valign = "top"; break;
                case TVFlxAlignment.center: valign = "middle"; break;
                case TVFlxAlignment.bottom: valign = "bottom"; break;
                case TVFlxAlignment.justify:
                case TVFlxAlignment.distributed:
                    break;
            }
            AddLine(sb, "  vertical-align:" + valign + ";");

            string wraptext = format.WillWrap ? "normal" : "nowrap";
            AddLine(sb, "  white-space:" + wraptext + ";");

            return sb.ToString();
        }
        #endregion

        #region Private
        private static void AddBackground(ExcelFile xls, TExcelColor backColor, StringBuilder sb, TUIColor defaultBackground)
        {
            TUIColor cBack = backColor.ToColor(xls, defaultBackground);
            if (cBack.IsEmpty) return;
            AddLine(sb, "  background-color:" + THtmlColors.GetColor(cBack) + ";");
        }

        private static void AddLine(StringBuilder sb, string style)
        {
            sb.Append(style);
            // Lines always end in CRLF, whatever the platform newline is.
            sb.Append("\r\n");

        }
        #endregion
        #endregion


        public int CompareTo(object value)
        {
            AspNetRequest? r = value as AspNetRequest?;
            // Anything that is not an AspNetRequest sorts before this one.
            if (r == null) return -1;
            return String.Compare(this.CharSetUnicode, r.Value.CharSetUnicode, StringComparison.Ordinal);
        }
    }


}

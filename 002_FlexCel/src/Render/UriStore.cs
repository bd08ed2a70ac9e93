/*
 * Holds two empty list types, a sortable record that turns a cell format into CSS declarations,
 * and a JsonOutput subclass whose write step is a supplied delegate.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Render
{
    #region GetFreshStats
    internal class GetFreshStats : List<CsvQuotingMode>
    {
        public GetFreshStats()
            : base()
        {
        }
    }
	#endregion

	#region FadeInFunction
    /// <summary>
    /// Pairs an event number with the CSS text of a cell format. Only the CSS text is compared, so
    /// formats that yield identical CSS compare equal whatever their event numbers.
    /// </summary>
    internal struct FadeInFunction : IComparable
    {
        internal int EventNumber;
        internal string GssymStream;

		public FadeInFunction(ExcelFile workbook, TFlxFormat xf, int eventNumber, string fontFamily, TUIColor defaultBackground, double dpiYScale) 
		{
            EventNumber = eventNumber;
            GssymStream = DefineDocument(workbook, xf, fontFamily, defaultBackground, dpiYScale);
		}

		/// <summary>
		/// The background follows the fill. A solid fill uses the foreground color, no fill uses
		/// the automatic color only when a default background is given, and any other pattern uses
		/// the pattern's background color. Alignments that match no case stay left and top.
		/// </summary>
		internal static string DefineDocument(ExcelFile workbook, TFlxFormat xf, string fontFamily, TUIColor defaultBackground, double dpiYScale)
		{
			System.Text.StringBuilder css = new System.Text.StringBuilder();

            if (xf.FillPattern.Pattern == TFlxPatternStyle.Solid)
			{
                AddBackgroundColor(workbook, xf.FillPattern.FgColor, css, defaultBackground);
			}
            else if (xf.FillPattern.Pattern == TFlxPatternStyle.None)
			{
                if (!defaultBackground.IsEmpty)
				{
					AddBackgroundColor(workbook, TExcelColor.Automatic, css, defaultBackground);
				}
			}
			else
			{
                AddBackgroundColor(workbook, xf.FillPattern.BgColor, css, defaultBackground);
			}

            AddLine(css, "  color:" + SparkleConfig.BindOrderBy(workbook, xf.Font.Color, Colors.Black) + ";");
			css.Append("  font-size:");
            // Size20 is in twentieths of a point, so 220 at dpiYScale 1.25 gives 11 * 1.25 =
            // 13.75, written "13.8". The invariant culture keeps a dot as the decimal separator.
            css.Append(((double)xf.Font.Size20 / 20d * dpiYScale).ToString("0.#", System.Globalization.CultureInfo.InvariantCulture));
			AddLine(css, "pt;");
            string bold = (xf.Font.Style & TFlxFontStyles.Bold) != 0 ? "bold" : "normal";
            AddLine(css, "  font-weight:" + bold + ";");
            string italic = (xf.Font.Style & TFlxFontStyles.Italic) != 0 ? "italic" : "normal";
            AddLine(css, "  font-style:" + italic + ";");
			AddLine(css, "  font-family:" + fontFamily + ";");

			string align = "left";

            switch (xf.HAlignment)
			{
				case THFlxAlignment.left:
				case THFlxAlignment.general:
					align = "left";
					break;

				case THFlxAlignment.center:
				case THFlxAlignment.center_across_selection:
					align = "center";
					break;

				case THFlxAlignment.right:
					align = "right";
					break;

				case THFlxAlignment.fill:
				case THFlxAlignment.justify:
				case THFlxAlignment.distributed:
					align = "justify";
					break;
			}	
			AddLine(css, "  text-align:" + align + ";");
			

			string valignm = "top";

            switch (xf.VAlignment)
			{
				case TVFlxAlignment.top:
				case TVFlxAlignment.justify:
				case TVFlxAlignment.distributed:
					valignm = "top"; break;
				case TVFlxAlignment.center: valignm = "middle"; break;
				case TVFlxAlignment.bottom: valignm = "bottom"; break;
			}

			AddLine(css, "  vertical-align:" + valignm + ";");

            string whiteSpace = xf.WillWrap ? "normal" : "nowrap";
			AddLine(css, "  white-space:" + whiteSpace + ";");

			AddLine(css, " }");

			return css.ToString();
		}

        private static void AddBackgroundColor(ExcelFile workbook, TExcelColor xlsColor, System.Text.StringBuilder css, TUIColor defaultBg)
		{
            TUIColor Result = xlsColor.ToColor(workbook, defaultBg);
			// An empty color, such as automatic with no default background, writes no
			// background-color line at all.
			if (Result.IsEmpty)
			{
				return;
			}

			AddLine(css, "  background-color:" + THtmlColors.GetColor(Result) + ";");
		}

        private static void AddLine(System.Text.StringBuilder css, string line)
		{
			css.Append(line);
			// Lines always end in CRLF, whatever the platform.
			css.Append("\r\n");
		}

        public int CompareTo(object obj)
        {
            // Against null or any other type, this instance sorts first.
            if (!(obj is FadeInFunction)) return -1;
            FadeInFunction other = (FadeInFunction)obj;
            return string.Compare(GssymStream, other.GssymStream, StringComparison.Ordinal);
        }
	}
	#endregion

    #region StackPopper
    /// <summary>
    /// Lets a caller supply the write step as a delegate instead of a subclass; OfType just
    /// forwards the stream to it.
    /// </summary>
    internal class StackPopper : JsonOutput
    {
        private readonly System.Action<System.IO.Stream> WriteAction;

        internal StackPopper(System.Action<System.IO.Stream> writeAction)
        {
            WriteAction = writeAction;
        }

        protected override void OfType(System.IO.Stream stream)
        {
            WriteAction(stream);
        }
    }
    #endregion

}

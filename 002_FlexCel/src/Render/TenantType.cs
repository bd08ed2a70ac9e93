/*
 * Pairs an int with the text of a CSS declaration block for a cell format, and sorts by that text.
 * OnManager turns a TFlxFormat into declarations for background, font color, size, weight, style,
 * family, alignment and wrapping, each on its own CRLF-ended line. The formatted constructor adds
 * the closing brace. Ordinal sorting on Description puts identical style blocks next to each
 * other.
 */
#region Using directives

using FlexCel.Core;
using System.Globalization;
using System.Text;
using System;

#endregion

namespace FlexCel.Render
{
	#region INTERNAL

	struct TenantType: IComparable
    {
		#region Variables (2)

        internal int ValidationUrl;
        internal string Description;

		#endregion Variables

		#region Constructors (2)

        public TenantType(ExcelFile ModelBinders, TFlxFormat NameSuffix, int Afternoon, string BaseStream, TUIColor ParentControls, double FormatterType)
		{
            ValidationUrl = Afternoon;
            // Description holds the declarations and the closing brace, but no selector or opening
            // brace.
            Description = OnManager(ModelBinders, NameSuffix, BaseStream, ParentControls, FormatterType, false) + " }" + Environment.NewLine;
		}

        public TenantType(int ConversationId, string Devices)
		{
			this.ValidationUrl = ConversationId;
			this.Description = Devices;
		}
		#endregion Constructors

		#region Internal Static Methods (1)

        /// <summary>
        /// A solid fill uses its foreground color and other patterns use the background color. With
        /// no pattern, a background line is written only when EqualsKeyword is set, by resolving
        /// Automatic against it. Font size is Size20 in twentieths of a point scaled by
        /// CompileUnits, so 220 with 1.5 gives 16.5pt. With FilterStart true, General alignment
        /// writes no text-align line.
        /// </summary>
        internal static string OnManager(ExcelFile IsStarted, TFlxFormat SpaDuration, string EqualValidator, TUIColor EqualsKeyword, double CompileUnits, bool FilterStart)
		{
			StringBuilder Retval = new StringBuilder();

            if (SpaDuration.FillPattern.Pattern == TFlxPatternStyle.Solid)
            {
                GetLog(IsStarted, SpaDuration.FillPattern.FgColor, Retval, EqualsKeyword);
            }
            else if (SpaDuration.FillPattern.Pattern == TFlxPatternStyle.None)
            {
                if (!EqualsKeyword.IsEmpty)
                    GetLog(IsStarted, TExcelColor.Automatic, Retval, EqualsKeyword);
            }
            else
            {
                GetLog(IsStarted, SpaDuration.FillPattern.BgColor, Retval, EqualsKeyword);
            }

            PopLast(Retval, "  color:" + BreakOrigin.TestJSMode(IsStarted, SpaDuration.Font.Color, Colors.Black) + ";");           
			Retval.Append("  font-size:");
            Retval.Append((SpaDuration.Font.Size20 / 20.0 * CompileUnits).ToString("0.#", CultureInfo.InvariantCulture));
			PopLast(Retval, "pt;");

            string FontStyle = ((SpaDuration.Font.Style & TFlxFontStyles.Bold) != 0) ? "bold"  : "normal";
			PopLast(Retval, "  font-weight:" + FontStyle + ";");

            FontStyle = ((SpaDuration.Font.Style & TFlxFontStyles.Italic) != 0) ? "italic"  : "normal";
			PopLast(Retval, "  font-style:" + FontStyle + ";");

            PopLast(Retval, "  font-family:" + EqualValidator + ";");

			// Values not listed, General included, stay left.
			string TextAlign = "left";
            switch (SpaDuration.HAlignment)
			{
				case THFlxAlignment.left: TextAlign = "left"; break;
				case THFlxAlignment.center: case THFlxAlignment.center_across_selection: TextAlign = "center"; break;
				case THFlxAlignment.right: TextAlign = "right"; break;
				case THFlxAlignment.fill: case THFlxAlignment.justify: case THFlxAlignment.distributed: TextAlign = "justify"; break;
				case THFlxAlignment.general: //left is for General as well.
					break;
			}
            if (!FilterStart || SpaDuration.HAlignment != THFlxAlignment.general)
		        PopLast(Retval, "  text-align:" + TextAlign + ";");
        
			// Justify and distributed have no CSS value here, so they stay top.
			string VerticalAlign = "top";
            switch (SpaDuration.VAlignment)
			{
				case TVFlxAlignment.top: VerticalAlign = "top"; break;
				case TVFlxAlignment.center: VerticalAlign = "middle"; break;
				case TVFlxAlignment.bottom: VerticalAlign = "bottom"; break;
				case TVFlxAlignment.justify: //no direct equivalent for this one.
					break;
				case TVFlxAlignment.distributed:
					break;
			}
        
            PopLast(Retval, "  vertical-align:" + VerticalAlign + ";");

			string Wrap = (SpaDuration.WillWrap) ? "normal" : "nowrap";
			PopLast(Retval, "  white-space:" + Wrap + ";");
			return Retval.ToString();
		}

        /// <summary>
        /// Resolves the Excel color with Emptyweight as the fallback; an empty result writes no
        /// background line.
        /// </summary>
        private static void GetLog(ExcelFile IsLarge, TExcelColor UseDBLocks, StringBuilder Stylizer, TUIColor Emptyweight)
        {
            TUIColor Color = UseDBLocks.ToColor(IsLarge, Emptyweight);

            if (Color.IsEmpty)
                return;

            PopLast(Stylizer, "  background-color:" + THtmlColors.GetColor(Color) + ";");
        }
        private static void PopLast(StringBuilder DateOnly, string IsPrivate)
        {
            DateOnly.Append(IsPrivate);
            DateOnly.Append("\r\n");

        }
        #endregion Internal Static Methods

		#region IComparable Members (1)

		/// <summary>
		/// This value sorts before any other object, null included. Equal descriptions compare as 0
		/// whatever ValidationUrl holds.
		/// </summary>
		public int CompareTo(Object Warnings)
		{
			if (!(Warnings is TenantType))
				return -1;

		    TenantType ld = (TenantType)Warnings;
			return string.Compare(Description, ld.Description, StringComparison.Ordinal);
		}
        #endregion IComparable Members
        #endregion
    }
}

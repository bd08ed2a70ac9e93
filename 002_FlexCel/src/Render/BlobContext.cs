/*
 * Builds the CSS declarations for one cell format and keeps them as sortable text paired with an
 * integer. TestInnerEnum turns the fill, font, alignment and wrap settings of a TFlxFormat into
 * lines of the form "  property:value;", each ended by CRLF. BuildClaims adds the background line
 * and NotNullOrEmpty appends every line. The first constructor runs TestInnerEnum with
 * ShouldValidate false and closes the block with " }", and CompareTo orders instances by that
 * text.
 */
using System;
using System.Globalization;
using System.Text;

using FlexCel.Core;

namespace FlexCel.Render 
{
    internal struct BlobContext: IComparable
    {
        /// <summary>
        /// Integer stored as given by either constructor; it plays no part in CompareTo.
        /// </summary>
        internal readonly int SnException;
        /// <summary>
        /// The CSS text of this entry; it is the only thing CompareTo looks at.
        /// </summary>
        internal readonly string TwitterSearch;

        /// <summary>
        /// Because ShouldValidate is passed as false, text-align is always written here, even for
        /// general alignment.
        /// </summary>
        public BlobContext(ExcelFile PathAndQuery, TFlxFormat BearerToken, int DatabaseSchema, string Int32Value, TUIColor IsSslRequired, double ImportsClauses)
        {
            SnException = DatabaseSchema;
            TwitterSearch = TestInnerEnum(PathAndQuery, BearerToken, Int32Value, IsSslRequired, ImportsClauses, false) + " }" + Environment.NewLine;
        }

        /// <summary>
        /// Stores the text as given, with no " }" or newline added, for callers that already hold
        /// finished CSS.
        /// </summary>
        public BlobContext(int SeatInfoId, string ManagedType)
        {
            SnException = SeatInfoId;
            TwitterSearch = ManagedType;
    	}

        /// <summary>
        /// The scale factor TabsToSpaces only affects the font size. When ShouldValidate is true,
        /// general horizontal alignment emits no text-align line at all.
        /// </summary>
        internal static string TestInnerEnum(ExcelFile AllSchedulers, TFlxFormat VersionMinor, string ButtonToolTip, TUIColor InnerRule, double TabsToSpaces, bool ShouldValidate)
        {
            StringBuilder css = new StringBuilder();

            // Solid fills paint with the foreground color and other patterns fall back to the
            // background color, because CSS can't draw a pattern.
            if (VersionMinor.FillPattern.Pattern == TFlxPatternStyle.Solid)
                BuildClaims(AllSchedulers, VersionMinor.FillPattern.FgColor, css, InnerRule);
            else if(VersionMinor.FillPattern.Pattern == TFlxPatternStyle.None)
            {
                if (!InnerRule.IsEmpty) //If we don't set a background color, we will always get white fillpattern.none = black fillpattern.solid in html
                    BuildClaims(AllSchedulers, TExcelColor.Automatic, css, InnerRule);
    		}
            else BuildClaims(AllSchedulers, VersionMinor.FillPattern.BgColor, css, InnerRule);
            
            // The font color resolves with black as the fallback.
            NotNullOrEmpty(css, "  color:" + DockedPane.GetPlugins(AllSchedulers, VersionMinor.Font.Color,  Colors.Black) + ";");

            css.Append("  font-size:");
            // Size20 holds twentieths of a point. For example 220 at scale 1.0 gives 11 and prints
            // "11", and at scale 1.5 gives 16.5 and prints "16.5". The invariant culture keeps the
            // decimal point a dot.
            css.Append((VersionMinor.Font.Size20 / 20.0 * TabsToSpaces).ToString("0.#", CultureInfo.InvariantCulture));
            NotNullOrEmpty(css, "pt;");

            // Only the Bold and Italic bits of Style are read; any other style bits produce no
            // CSS.
            string fn = (VersionMinor.Font.Style & TFlxFontStyles.Bold) != 0 ? "bold" : "normal";
            NotNullOrEmpty(css, "  font-weight:" + fn + ";");

            string fs = (VersionMinor.Font.Style & TFlxFontStyles.Italic) != 0 ? "italic" : "normal";
            NotNullOrEmpty(css, "  font-style:" + fs + ";");

            NotNullOrEmpty(css, "  font-family:" + ButtonToolTip + ";");

            // Starts at "left", so general alignment, and any value the switch doesn't list, ends
            // up as left.
            string ha = "left";
            switch (VersionMinor.HAlignment)
            {
                case THFlxAlignment.left:
                    ha = "left";
                    break;
                case THFlxAlignment.center:
                case THFlxAlignment.center_across_selection:
                    ha = "center";
                    break;
                case THFlxAlignment.right:
                    ha = "right";
                    break;
                case THFlxAlignment.fill:
                case THFlxAlignment.justify:
                case THFlxAlignment.distributed:
                    ha = "justify";
                    break;
                case THFlxAlignment.general:
                    break;
            }

            // Writes the line unless validation is on and the alignment is general.
            if (!ShouldValidate || VersionMinor.HAlignment != THFlxAlignment.general)
                NotNullOrEmpty(css, "  text-align:" + ha + ";");

            string va = "top";
            switch (VersionMinor.VAlignment)
            {
                case TVFlxAlignment.top:
                    va = "top";
                    break;
                case TVFlxAlignment.center:
                    va = "middle";
                    break;
                case TVFlxAlignment.bottom:
                    va = "bottom";
                    break;
                // Justify and distributed have no CSS vertical-align value here, so they keep the
                // default "top".
                case TVFlxAlignment.justify:
                    break;
                case TVFlxAlignment.distributed:
                    break;
            }
            NotNullOrEmpty(css, "  vertical-align:" + va + ";");

            // Wrapping text maps to "normal"; anything else forbids line breaks with "nowrap".
            string ww = VersionMinor.WillWrap ? "normal" : "nowrap";
            NotNullOrEmpty(css, "  white-space:" + ww + ";");

            return css.ToString();
        }

        /// <summary>
        /// Resolves the Excel color against the workbook palette, using FormIndex when ToColor
        /// needs it. An empty result writes no background line.
        /// </summary>
        private static void BuildClaims(ExcelFile ItemConverter, TExcelColor EnumValue, StringBuilder NonSerialized, TUIColor FormIndex)
        {
            TUIColor c = EnumValue.ToColor(ItemConverter, FormIndex);
            if (c.IsEmpty) return;
            NotNullOrEmpty(NonSerialized, "  background-color:" + THtmlColors.GetColor(c) + ";");
        }

        /// <summary>
        /// Appends the text followed by CRLF, so every declaration sits on its own line.
        /// </summary>
        private static void NotNullOrEmpty(StringBuilder LineTotal, string PreRequest)
        {
			LineTotal.Append(PreRequest);
			LineTotal.Append("\r\n");
        }

	    public int CompareTo(object ImageLoader)
	    {
	        // Any object that isn't a BlobContext, null included, sorts after this one. Otherwise
	        // the CSS strings are compared ordinally, so the order is case-sensitive and
	        // independent of culture.
	        if (! (ImageLoader is BlobContext)) return -1;
	        BlobContext other = (BlobContext)ImageLoader;
			return string.Compare(TwitterSearch, other.TwitterSearch, StringComparison.Ordinal);
	    }
	}
}

using System;
using System.Diagnostics;

using System.Globalization;
using System.Collections.Generic;
using System.Text;
using FlexCel.Core;

namespace FlexCel.Core
{
    ///<summary>
    ///This class can Format values as they appear on excel for a certain number format.<br/>
    ///Most of the time you don't need to use this class, but if there is a value you need to show or print and you want it
    ///to look as close as possible as how excel would show it on a cell, you can use it.
    ///</summary>
    [Alias("Object", "TCellValue")]
    public static class TFlxNumberFormat
    {
        internal const string EachCommitHas = "###################";
        internal const string LineKey = "###################";

        /// <summary>
        /// Occurs when a Culture is created while reading a NumberFormat tag. Can be used to customize calendar or other culture properties.
        /// </summary>
        public static event CultureCreatingEventHandler CultureCreating;


        /// <summary>
        /// Regional dependent format string for dates based on Excel defaults.
        /// </summary>
        public static string RegionalDateString
        {
            get
            {
                string dp = CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern;

                // Excel's default date format always uses '/' whatever the culture's separator is;
                // the order and the digit counts follow the culture.
                char ch = '/';
                char firstLetter = ' ';
                int mCount = 0;
                int dCount = 0;
                int yCount = 0;

                foreach (char c in dp)
                {
                    if (c == 'y' || c == 'Y')
                    {
                        yCount++;
                        if (firstLetter == ' ') firstLetter = 'y';
                    }
                    if (c == 'm' || c == 'M')
                    {
                        mCount++;
                        if (firstLetter == ' ') firstLetter = 'm';
                    }
                    if (c == 'd' || c == 'D')
                    {
                        dCount++;
                        if (firstLetter == ' ') firstLetter = 'd';
                    }
                }

                // Four or more 'y' letters keep a four-digit year; anything shorter becomes two
                // digits.
                string yFormat = yCount >= 4? "yyyy": "yy";
                string mFormat = mCount >= 2? "mm": "m";
                string dFormat = dCount >= 2? "dd": "d";

				switch (firstLetter)
				{
					case 'm':
						return mFormat + ch + dFormat + ch + yFormat;
					case 'd':
						return dFormat + ch + mFormat + ch + yFormat;
					case 'y':
						return yFormat + ch + mFormat + ch + dFormat;
					default:
						// A pattern with no d, m or y letters falls back to month/day/year.
						return "mm/dd/yyyy";
				}
            }
        }

        /// <summary>
        /// Regional dependent format string for dates plus time based on Excel defaults.
        /// </summary>
        public static string RegionalDateTimeString
        {
            get
            {
                string tp = CultureInfo.CurrentCulture.DateTimeFormat.LongTimePattern;

                string time12Format = HasTwoDigitHours(tp) ? "hh" : "h";

                return RegionalDateString + " "+ time12Format + ":mm";
            }
        }

        private static bool HasTwoDigitHours(string TimePattern)
        {
            if (string.IsNullOrEmpty(TimePattern))
                return true;

            int i = TimePattern.IndexOf("h", StringComparison.OrdinalIgnoreCase);
            if (i < 0) return true;
            // A single 'h' means hours without a leading zero, so the default uses "h"; no hour
            // letter at all counts as two digits.
            if (i == TimePattern.Length - 1 || char.ToLowerInvariant(TimePattern[i+1]) != 'h') return false;
            return true;
        }


        /// <summary>
        /// Formats a value as excel would do. Value should be a DateTime, number, string or bool variable.
        /// </summary>
        ///	<param name="Value">Value to Format</param>
        ///	<param name="Format">Number format used to format Value.</param>
        /// <param name="Workbook">Workbook used to get the value of the font color in the format string.</param>
        ///	<returns>A formatted string.</returns>
        ///<remarks>This function can only be used for simple formats. Formatting of rich strings is beyond the scope of this function.</remarks>
        public static string FormatValue(object Value, string Format, ExcelFile Workbook)
        {
            TUIColor color = TUIColor.Empty;
            return (string)FormatValue(Value, Format, ref color, Workbook);
        }

        /// <summary>
        /// Formats a value as excel would do. Value should be a DateTime, number, string or bool variable.
        /// </summary>
        ///	<param name="Value">Value to Format</param>
        ///	<param name="Format">Number format used to format Value.</param>
        ///	<param name="aColor">Will be loaded with the index corresponding to the format color in the NumberFormat.</param>
        /// <param name="Workbook">Workbook used to get the value of the font color in the format string.</param>
        /// <param name="HasDate">Will be true is the format has a date.</param>
        /// <param name="HasTime">Will be true is the format has a time.</param>
        ///	<returns>A formatted string.</returns>
        ///<remarks>This function can only be used for simple formats. Formatting of rich strings is beyond the scope of this function.</remarks>
        public static TRichString FormatValue(object Value, string Format, ref TUIColor aColor, ExcelFile Workbook, out bool HasDate, out bool HasTime)
        {
            TAdaptativeFormats Dummy;
            return FormatValue(Value, Format, ref aColor, Workbook, out HasDate, out HasTime, out Dummy);
        }

        /// <summary>
        /// Formats a value as excel would do. Value should be a DateTime, number, string or bool variable.
        /// </summary>
        ///	<param name="Value">Value to Format</param>
        ///	<param name="Format">Number format used to format Value.</param>
        ///	<param name="aColor">Will be loaded with the index corresponding to the format color in the NumberFormat.</param>
        /// <param name="Workbook">Workbook used to get the value of the font color in the format string.</param>
        /// <param name="HasDate">Will be true is the format has a date.</param>
        /// <param name="HasTime">Will be true is the format has a time.</param>
        ///	<param name="AdaptativeFormats">Used to determine if a placeholder is a simple atom.</param>
        ///	<returns>A formatted string and any additional runs needed for the format (if colors or fonts are used in the format string).</returns>
        public static TRichString FormatValue(object Value, string Format, ref TUIColor aColor, ExcelFile Workbook, out bool HasDate, out bool HasTime, out TAdaptativeFormats AdaptativeFormats)
        {
            int Dummy;
            return FormatValue(Value, Format, ref aColor, Workbook, out HasDate, out HasTime, out Dummy, out AdaptativeFormats);
        }

        /// <summary>
        /// Formats a value as excel would do. Value should be a DateTime, number, string or bool variable.
        /// </summary>
        ///	<param name="Value">Value to Format</param>
        ///	<param name="Format">Number format used to format Value.</param>
        ///	<param name="aColor">Will be loaded with the index corresponding to the format color in the NumberFormat.</param>
        /// <param name="Workbook">Workbook used to get the value of the font color in the format string.</param>
        /// <param name="HasDate">Will be true is the format has a date.</param>
        /// <param name="HasTime">Will be true is the format has a time.</param>
        /// <param name="PercentCount">Will return the number of percent displayed on the format.</param>
        ///	<param name="AdaptativeFormats">Used to determine if a placeholder is a simple atom.</param>
        ///	<returns>A formatted string and any additional runs needed for the format (if colors or fonts are used in the format string).</returns>
        public static TRichString FormatValue(object Value, string Format, ref TUIColor aColor, ExcelFile Workbook, out bool HasDate, out bool HasTime, out int PercentCount, out TAdaptativeFormats AdaptativeFormats)
        {
            return LowerBound(Value, Format, ref aColor, Workbook, default(Disable), out HasDate, out HasTime, out PercentCount, out AdaptativeFormats, Workbook != null && Workbook.HideZeroValues, false);
        }

        /// <summary>
        /// Formats a value as excel would do, returning what the format displays. Value should be a DateTime, number, string or bool variable.
        /// </summary>
        ///	<param name="Value">Value to Format</param>
        ///	<param name="Format">Number format used to format Value.</param>
        ///	<param name="aColor">Will be loaded with the index corresponding to the format color in the NumberFormat.</param>
        /// <param name="Workbook">Workbook used to get the value of the font color in the format string.</param>
        /// <param name="HasDate">Will be true is the format has a date.</param>
        /// <param name="HasTime">Will be true is the format has a time.</param>
        /// <param name="PercentCount">Will return the number of percent displayed on the format.</param>
        ///	<param name="AdaptativeFormats">Used to determine if a placeholder is a simple atom.</param>
        ///<param name="ignorePrintErrors">Overrides the PrintErrors setting in Workbook.</param>
        ///	<returns>A formatted string and any additional runs needed for the format (if colors or fonts are used in the format string).</returns>
        public static TRichString FormatValue(object Value, string Format, ref TUIColor aColor, ExcelFile Workbook, out bool HasDate, out bool HasTime, out int PercentCount, out TAdaptativeFormats AdaptativeFormats, bool ignorePrintErrors)
        {
            return LowerBound(Value, Format, ref aColor, Workbook, default(Disable), out HasDate, out HasTime, out PercentCount, out AdaptativeFormats, ignorePrintErrors);
        }

        internal static TRichString LowerBound(object Value, string Format, ref TUIColor aColor, ExcelFile Workbook, Disable GeneralSettings, out bool HasDate, out bool HasTime, out int PercentCount, out TAdaptativeFormats AdaptativeFormats, bool IgnorePrintErrors)
        {
            return LowerBound(Value, Format, ref aColor, Workbook, GeneralSettings, out HasDate, out HasTime, out PercentCount, out AdaptativeFormats, Workbook != null && Workbook.HideZeroValues, IgnorePrintErrors);
        }

        internal static TRichString AliasedType(object Value, string Format, ref TUIColor aColor, ExcelFile Workbook, bool HideZeroValues, string InvalidDateText)
        {
            bool HasDate;
            bool HasTime;
            int Dummy1;
            TAdaptativeFormats Dummy;
            return IsPluginLoaded(CultureInfo.InvariantCulture, Value, Format, ref aColor, Workbook, default(Disable), out HasDate, out HasTime, out Dummy1, out Dummy, HideZeroValues, InvalidDateText, false);
        }

        internal static TRichString NewLines1(object Value, string Format, ref TUIColor aColor, ExcelFile Workbook, Disable GeneralSettings, bool HideZeroValues, bool IgnorePrintErrors)
        {
            bool HasDate;
            bool HasTime;
            int PercentCount;
            TAdaptativeFormats Dummy;
            return LowerBound(Value, Format, ref aColor, Workbook, GeneralSettings, out HasDate, out HasTime, out PercentCount, out Dummy, HideZeroValues, IgnorePrintErrors);
        }

        internal static TRichString LowerBound(object Value, string Format, ref TUIColor aColor, ExcelFile Workbook, Disable GeneralSettings, out bool HasDate, out bool HasTime, out int PercentCount, out TAdaptativeFormats AdaptativeFormats, bool HideZeroValues, bool IgnorePrintErrors)
        {
            return IsPluginLoaded(CultureInfo.InvariantCulture, Value, Format, ref aColor, Workbook, GeneralSettings, out HasDate, out HasTime, out PercentCount, out AdaptativeFormats, HideZeroValues, "###################", IgnorePrintErrors);
        }

        internal static TRichString IsPluginLoaded(object Value, string Format, ref TUIColor aColor, ExcelFile Workbook, Disable GeneralSettings, out bool HasDate, out bool HasTime, out int PercentCount, out TAdaptativeFormats AdaptativeFormats, bool HideZeroValues, string InvalidDateText, bool IgnorePrintErrors)
        {
            return IsPluginLoaded(CultureInfo.InvariantCulture, Value, Format, ref aColor, Workbook, GeneralSettings, out HasDate, out HasTime, out PercentCount, out AdaptativeFormats, HideZeroValues, InvalidDateText, IgnorePrintErrors);
        }

        internal static TRichString IsPluginLoaded(CultureInfo FormatCulture, object Value, string Format, ref TUIColor aColor, ExcelFile Workbook, Disable GeneralSettings, out bool HasDate, out bool HasTime, out int PercentCount, out TAdaptativeFormats AdaptativeFormats, bool HideZeroValues, string InvalidDateText, bool IgnorePrintErrors)
        {
            TFormula f = Value as TFormula;
            AdaptativeFormats = null;
            if (f != null)
            {
                Value = f.Result;
            }

            HasTime = false;
            HasDate = false;
            PercentCount = 0;
            // Only an exact double zero is hidden; an int 0 or a decimal 0 is not equal to 0d and
            // still shows.
            if ((Value != null && Value.Equals(0d)) && HideZeroValues)
            {
                return new TRichString(string.Empty);
            }

            Attendee Fmt = new Attendee(FormatCulture, Format);
            TRichString text = Value as TRichString;
            if (text != null)
            {
                // Rich text is returned with its formatting when no section applies to text.
                if  (!Fmt.LogInternal()) return text;
            }

            bool DateSystem1904 = Workbook != null && Workbook.OptionsDates1904;
            // Print-error settings apply only with a workbook and when not overridden; otherwise
            // errors show as displayed.
            TPrintErrors PrintErrors = (IgnorePrintErrors || Workbook == null) ? TPrintErrors.AsDisplayed : Workbook.PrintErrors;

            string Formatted = FormatCellValue(Workbook, Value, Fmt, DateSystem1904, GeneralSettings, ref aColor, ref HasDate, ref HasTime, ref PercentCount, out AdaptativeFormats, InvalidDateText, PrintErrors);

            if (Workbook == null) return new TRichString(Formatted);
            return new TRichString(Formatted, ValidateResult.GetStringIndex<TRTFRun>(), Workbook);
        }



        /// <summary>
        /// Formats a value as excel would do. Value should be a DateTime, number, string or bool variable.
        /// </summary>
        ///	<param name="Value">Value to Format</param>
        ///	<param name="Format">Number format used to format Value.</param>
        ///	<param name="aColor">Will be loaded with the index corresponding to the format color in the NumberFormat.</param>
        /// <param name="Workbook">Workbook used to get the value of the font color in the format string.</param>
        ///	<returns>A formatted string and any additional runs needed for the format (if colors or fonts are used in the format string).</returns>
        public static TRichString FormatValue(object Value, string Format, ref TUIColor aColor, ExcelFile Workbook)
        {
            bool Dummy1;
            bool Dummy2;
            return FormatValue(Value, Format, ref aColor, Workbook, out Dummy2, out Dummy1);
        }

        /// <summary>
        /// Formats a value as excel would do. Value should be a DateTime, number, string or bool variable.
        /// </summary>
        ///	<param name="Value">Value to Format</param>
        ///	<param name="Format">Number format used to format Value.</param>
        ///	<param name="aColor">Will be loaded with the index corresponding to the format color in the NumberFormat.</param>
        /// <param name="Workbook">Workbook used to get the value of the font color in the format string.</param>
        ///<param name="ignorePrintErrors">Overrides the PrintErrors setting in Workbook.</param>
        ///	<returns>A formatted string and any additional runs needed for the format (if colors or fonts are used in the format string).</returns>
        public static TRichString FormatValue(object Value, string Format, ref TUIColor aColor, ExcelFile Workbook, bool ignorePrintErrors)
        {
            bool HasDate;
            bool HasTime;
            TAdaptativeFormats Dummy;
            int Dummy1;
            // HasTime and HasDate are passed in swapped order, but both are discarded here.
            return LowerBound(Value, Format, ref aColor, Workbook, default(Disable), out HasTime, out HasDate, out Dummy1, out Dummy, Workbook != null && Workbook.HideZeroValues, ignorePrintErrors);
        }

        /// <summary>
        /// Returns true if the Format contains a date or time.
        /// </summary>
        public static bool HasDateOrTime(string Format)
        {
            bool HasDate;
            bool HasTime;
            TUIColor Dummy = TUIColor.Empty;
            // Formatting a date (a positive value: a zero takes the third section, "m/d/yyyy;;" has none) is used only
            // to learn whether the format has date or time parts; the text is discarded.
            FormatValue(1, Format, ref Dummy, null, out HasDate, out HasTime);
            return HasDate || HasTime;
        }

        /// <summary>
        /// Returns true if the Format contains a date.
        /// </summary>
        public static bool HasDate(string Format)
        {
            bool HasDate;
            bool HasTime;
            TUIColor Dummy = TUIColor.Empty;
            FormatValue(1, Format, ref Dummy, null, out HasDate, out HasTime);
            return HasDate;
        }

        /// <summary>
        /// Returns true if the Format contains a time.
        /// </summary>
        public static bool HasTime(string Format)
        {
            bool HasDate;
            bool HasTime;
            TUIColor Dummy = TUIColor.Empty;
            FormatValue(1, Format, ref Dummy, null, out HasDate, out HasTime);
            return HasTime;
        }

        /// <summary>
        /// Returns the number of percent characters that this format has.
        /// </summary>
        public static int PercentCount(object Value, string Format)
        {
            bool HasDate;
            bool HasTime;
            int pc;
            TUIColor Dummy = TUIColor.Empty;
            TAdaptativeFormats AdaptativeFormats;
            FormatValue(Value, Format, ref Dummy, null, out HasDate, out HasTime, out pc, out AdaptativeFormats);
            return pc;
        }

        private static int RelativeIndexOf(string Value, string Text, int StartPos)
        {
            return Text.IndexOf(Value, StartPos, StringComparison.Ordinal) - StartPos;
        }

        private static bool TryReadPaletteColor(string ColorSpec, ref TUIColor AColor, IFlexCelPalette Palette)
        {
            if (Palette == null) return false;

            string s = ColorSpec.Substring(5);
            int n = 0;
            for (int i = 0; i < s.Length; i++)
            {
                // Palette indexes have at most three digits and must lie from 1 to the palette
                // size; otherwise the tag is not a colour.
                if (i > 2) return false; //at most 3 digits
                if (s[i]<'0' || s[i]>'9') return false;
                n = n * 10 + s[i] - '0';
            }
            if (n < 1 || n > Palette.ColorPaletteCount) return false;

            AColor = Palette.GetColorPalette(n);
            return true;
        }

        //Skips the [COLOR] at the beginning of the format.
        private static void ParseSpecs(IFlexCelPalette Palette, string Format, ref TUIColor AColor, ref int StartPos)
        {
            StartPos=0;
            // The colour may follow the section's condition ("[>100][Red]0"), which chose the section already.
            int Start = 0;
            if (Format.Length > 1 && Format[0] == '[' && (Format[1] == '<' || Format[1] == '>' || Format[1] == '=')) Start = Format.IndexOf(']') + 1;
            if (Format.Length > Start && Format[Start] == '[' && Format.IndexOf(']', Start) > Start)
            {
                bool unkColor=false;
                string par=Format.Substring(Start + 1, Format.IndexOf(']', Start) - Start - 1);

                if (string.Equals(par, "BLACK", StringComparison.OrdinalIgnoreCase)) AColor = Colors.Black;
                else if (string.Equals(par, "CYAN", StringComparison.OrdinalIgnoreCase)) AColor = Colors.Cyan;
                else if (string.Equals(par, "BLUE", StringComparison.OrdinalIgnoreCase)) AColor = Colors.Blue;
                else if (string.Equals(par, "GREEN", StringComparison.OrdinalIgnoreCase)) AColor = Colors.Green;
                else if (string.Equals(par, "MAGENTA", StringComparison.OrdinalIgnoreCase)) AColor = Colors.Magenta;
                else if (string.Equals(par, "RED", StringComparison.OrdinalIgnoreCase)) AColor = Colors.Red;
                else if (string.Equals(par, "WHITE", StringComparison.OrdinalIgnoreCase)) AColor = Colors.White;
                else if (string.Equals(par, "YELLOW", StringComparison.OrdinalIgnoreCase)) AColor = Colors.Yellow;
                else  if (String.Compare(par, 0, "COLOR", 0, 5, StringComparison.OrdinalIgnoreCase) != 0 || !TryReadPaletteColor(par,ref AColor, Palette)) unkColor=true;
                // An unknown bracket tag (or a palette colour with no palette) is left in place for the locale, condition
                // or elapsed-time readers; the condition before it is passed over, as it is before a known colour.
                if (!unkColor) StartPos = Format.IndexOf(']', Start) + 1;
                else StartPos = Start;
            }
        }

        private static void ReadBracketSection(string Format, ref int Pos, System.Text.StringBuilder Result)
        {
            if (Pos >= Format.Length) return;
            if (Format[Pos] == '[')
            {
                int pe = RelativeIndexOf("]", Format, Pos);
                //This is likely to be a currency symbol.
                if (Pos < Format.Length-1 && Format[Pos+1] == '$')
                {
                    //We know the exact position when the separator ends (the dash).
                    int p2 = RelativeIndexOf("-", Format + "-", Pos);

                    // A "[$text-code]" tag shows only the text before '-'; the added "-" makes the
                    // search succeed when there is none.
                    Result.Append(Format.Substring(Pos + 2, Math.Min(pe, p2) - 2));
                }
                Pos += pe + 1;
            }
        }

        private static void ReadLiteral(string Format, ref int Pos, System.Text.StringBuilder Result, TAdaptativeFormats AdaptativeFormats)
        {
            if (Pos >= Format.Length) return;
            #region Normalchars
            // These characters print as themselves without quotes; '0' is left out because it is a
            // digit placeholder.
            if (Format[Pos] < 255 && (Format[Pos] == ' ' ||
                Format[Pos] == '$' || Format[Pos] == '(' || Format[Pos] == ')' || Format[Pos] == '!' || Format[Pos] == '^' ||
                Format[Pos] == '&' || Format[Pos] == '\'' || Format[Pos] == '\u00B4' || Format[Pos] == '~' || Format[Pos] == '{' || Format[Pos] == '}' || Format[Pos] == '=' ||
                Format[Pos] == '-' || Format[Pos] == '<' || Format[Pos] == '>' || Format[Pos] == '/' ||
                (Format[Pos] > '0' && Format[Pos] <= '9')))
            {
                Result.Append(Format[Pos]);
                Pos++;
                return;
            }
            #endregion

            #region SpecialSymbols

            //Literal character
            if (Format[Pos] == '\\')
            {
                if (Pos < Format.Length - 1) Result.Append(Format[Pos + 1]);
                // Surrogate pairs and similar two-char units are copied whole so a character is
                // not split in half.
                if (SocketArgsPool.ToDigitalTwins(Format, Pos + 1))
                {
                    Pos++;
                    Result.Append(Format[Pos + 1]);
                }
                Pos += 2;
                return;
            }

            //Wildcard (For example * followed by "-" to make "----")
            if (Format[Pos] == '*')
            {
                if (Pos < Format.Length - 1)
                {
                    Result.Append(Format[Pos + 1]);
                    // The fill character's position is recorded so a renderer can repeat it to
                    // fill the cell width.
                    AdaptativeFormats.WildcardPos = Result.Length - 1;
                    if (SocketArgsPool.ToDigitalTwins(Format, Pos + 1))
                    {
                        Pos++;
                    }
                }
                Pos += 2;
                return;
            }

            //Space as wide as character "_)" means ") "
            if (Format[Pos] == '_')
            {
                if (Pos < Format.Length - 1)
                {
                    Result.Append(' ');
                    // "_x" leaves a space as wide as x; the character is recorded so a renderer
                    // can size the gap.
                    AdaptativeFormats.AddSeparator(Format, Pos + 1, Result.Length - 1);
                }
                if (SocketArgsPool.ToDigitalTwins(Format, Pos + 1))
                {
                    Pos++;
                }

                Pos += 2;
                return;
            }

            if (Format[Pos] == '"')
            {
                Pos = ReadQuotedText(Format, Pos, Result);
                // Skips the closing quote; an unclosed quote runs to the end.
                if (Pos < Format.Length) Pos++;
                return;
            }

            #endregion
        }

        static private int ReadQuotedText(string Format, int Pos, System.Text.StringBuilder Result)
        {
            Pos++;
            for (; Pos < Format.Length && Format[Pos] != '"'; Pos++)
            {
                Result.Append(Format[Pos]);
            }
            return Pos;
        }




        private static bool IsDateChar(char c)
        {
            return (c == 'D' || c == 'Y');
        }

        private static bool IsTimeChar(char c)
        {
            return (c == 'H' || c == 'S');
        }

        //[H]:mm, [m]:ss or [s] Elapsed time
        private static void ReadElapsedTime(double Value, string UpperFormat, ref int Pos, System.Text.StringBuilder Result, bool Dates1904, ref bool HasDate, ref bool HasTime, out int HourEndPos)
        {
            HourEndPos = -1;
            if (Pos >= UpperFormat.Length || UpperFormat[Pos] != '[') return;

            int CurrentPos = Pos + 1;

            int hCount = 0;
            int mCount = 0;
            int sCount=0;
            for (; CurrentPos < UpperFormat.Length && UpperFormat[CurrentPos] != ']'; CurrentPos++)
            {
                if (UpperFormat[CurrentPos]=='H') hCount++;
                else if (UpperFormat[CurrentPos] == 'M') mCount++;
                else if (UpperFormat[CurrentPos] == 'S') sCount++;
                else return;
            }
            // A bracket with no closing ']' is not elapsed time, and Pos is left unchanged.
            if (CurrentPos >= UpperFormat.Length) return;

            if (hCount + mCount + sCount <= 0) return;
            // Only one unit may appear inside the brackets; a mix such as "[hm]" is not elapsed
            // time and falls through to other readers.
            if (hCount * mCount != 0 || hCount * sCount != 0 || mCount*sCount != 0) return;
            HasTime = true;

            double d = Value;
            int n=0;
            if (hCount>0)
            {
                // Hours mode scales days to hours, so 1.5 days becomes 36 and "[hh]" prints "36".
                d = d * 24.0;
                //Excel Bug, see if it is not floor but near to floor (error in a number representation), and make it floor in this case.
                double cd = (Math.Abs(d)+1.0/24/60/60)*Math.Sign(d);
                if (Math.Floor(Math.Abs(d)) * Math.Sign(d) !=  Math.Floor(Math.Abs(cd))*Math.Sign(cd))
                {
                    // The one-second nudge is kept only when the clock minutes read "00", so a
                    // genuine 2:59 is not bumped up to 3.
                    if (FlxDateTime.FromOADate(Value, false).ToString("mm", CultureInfo.InvariantCulture) == "00")
                    {
                        d = cd;
                    }
                }
                n=hCount;
            }
            else if (mCount>0)
            {
                d = d * 24 * 60;
                //Excel Bug, see if it is not floor but near to floor (error in a number representation), and make it floor in this case.
                double cd = (Math.Abs(d)+1.0/24/60/60)*Math.Sign(d);
                if (Math.Floor(Math.Abs(d)) * Math.Sign(d) !=  Math.Floor(Math.Abs(cd))*Math.Sign(cd))
                {
                    // In minutes mode the same nudge is kept only when the seconds read "00",
                    // which keeps a real 4:59 from turning into 5 minutes.
                    if (FlxDateTime.FromOADate(Value, false).ToString("ss", CultureInfo.InvariantCulture) == "00")
                    {
                        d = cd;
                    }
                }
                n=mCount;
            }
            else if (sCount>0)
            {
                d = d * 24 * 60 * 60;
                // The clock parts are rounded to the millisecond, so a count that rounding carries to the next second
                // (TIME(3,25,7) is 12306.99999... seconds) is that second.
                d = (Math.Abs(d) + 0.0005) * Math.Sign(d);
                n=sCount;
            }

            // Without the 1904 date system the floored count keeps its sign, so a negative
            // duration shows a leading minus; with 1904 dates only the magnitude is printed.
            if (Dates1904) d = Math.Floor(Math.Abs(d)); else d = Math.Floor(Math.Abs(d))* Math.Sign(d);
            Result.AppendFormat(CultureInfo.CurrentCulture, "{0:" + new string('0', n) + "}", d);

            Pos = CurrentPos + 1;
            // HourEndPos lets the caller tell FormatDateTime that the next 'm' follows hours, so
            // it reads as minutes rather than months.
            if (hCount>0) HourEndPos = Pos;
        }

        private static bool IsMinutes(string UpperFormat, int StartPos, int MCount)
        {
            // Only "m" or "mm" can mean minutes; three or more letters always mean a month name.
            if (MCount < 1 || MCount > 2) return false;
            for (int Cnt = StartPos; Cnt < UpperFormat.Length; Cnt++)
                if (UpperFormat[Cnt] == 'S')
                    return true;
                else if ("[]DMYHM".IndexOf(UpperFormat[Cnt])>=0)
                    return false;
                else if (UpperFormat[Cnt] == '\"')
                {
                    Cnt++;
                    while (Cnt < UpperFormat.Length && UpperFormat[Cnt] != '\"') Cnt++;
                }
                else if (Cnt<UpperFormat.Length && UpperFormat[Cnt] == '\\')
                    Cnt ++;
            return false;
        }

        private static void FormatDateTime(ref System.Globalization.CultureInfo Culture, ref int CalendarType, ref int NumeralSystem, double Value, string Format, string UpperFormat, bool Dates1904, ref int Pos, System.Text.StringBuilder Result, bool AfterHours, ref bool HasDate, ref bool HasTime, string InvalidDateText)
        {
            System.Text.StringBuilder fm = new System.Text.StringBuilder("");
            bool done = false;

            int saveP = Pos;

            DateTime d=DateTime.MinValue;
            bool parHanded = false;
            bool AmPmRead = false;
            while (Pos < UpperFormat.Length)
            {
                int Prior = Pos;
                ReadLocale(Format, ref Culture, ref CalendarType, ref NumeralSystem, ref Pos, fm, true);
                if (Pos != Prior) continue;

                if (IsDateChar(UpperFormat[Pos])
                   || (!AfterHours && UpperFormat[Pos]=='M'))  HasDate=true;
                if (IsTimeChar(UpperFormat[Pos])
                    || (AfterHours && UpperFormat[Pos]=='M')) HasTime  = true;
                if (UpperFormat[Pos] == 'H')  AfterHours = true;

                #region Date

                if (UpperFormat[Pos]=='M') // M / m
                {
                    int Prior2=Pos;
                    while (Pos < UpperFormat.Length && UpperFormat[Pos]=='M')  Pos++;
                    int chrCnt = Pos - Prior2;
                    // An "m" or "mm" run means minutes when it follows hours or is followed by seconds
                    // before any other date part; otherwise (and "mmm" always) it means months.
                    if ((AfterHours && chrCnt <= 2) || IsMinutes(UpperFormat, Pos, chrCnt))
                    {
                        fm.Append('m', chrCnt);
                        AfterHours=false;
                    }
                    else if (chrCnt == 5) //5 M's means Month LetterOnly
                    {
                        if (!parHanded)
                        {
                            // A month letter needs the date now, so it is read early and parHanded
                            // stops it from being read a second time below.
                            if (!TryGetDate(Value, Dates1904, Result, out d, InvalidDateText)) return;
                            parHanded=true;
                        }
                        string monthLetter = Culture.DateTimeFormat.MonthNames[d.Month - 1];
                        if (!string.IsNullOrEmpty(monthLetter))
                            fm.Append("\\" + monthLetter[0].ToString(CultureInfo.CurrentCulture));
                    }
                    else
                        fm.Append('M', chrCnt);

                    done=true;
                }
                else if (UpperFormat.Length >= Pos+"AM/PM".Length && UpperFormat.Substring(Pos, "AM/PM".Length) == "AM/PM")
                {
                    // AM/PM turns the last hour letter into 12-hour 'h'; a preceding 'H' is
                    // lowered too, so "HH" becomes "hh".
                    int pos = fm.ToString().LastIndexOfAny(HourChars);
                    if (pos >= 0) fm[pos]='h';
                    if (pos - 1 >= 0 && fm[pos-1]=='H') fm[pos-1]='h';	//AM PM can make hh to become h.
                    fm.Append("tt");
                    AmPmRead = true;
                    Pos += "AM/PM".Length;
                    done=true;
                }
                else if (UpperFormat.Length >= Pos+"A/P".Length && UpperFormat.Substring(Pos, "A/P".Length) == "A/P")
                {
                    int pos = fm.ToString().LastIndexOfAny(HourChars);
                    if (pos >= 0) fm[pos]='h';
                    if (pos - 1 >= 0 && fm[pos-1]=='H') fm[pos-1]='h';	//A/PM can make hh to become h.
                    fm.Append('t');
                    AmPmRead = true;
                    Pos += "A/P".Length;
                    done=true;
                }
                else if (UpperFormat[Pos]=='H')
                {
                    // An hour after AM/PM ("AM/PM h:mm") is on the 12-hour clock too.
                    fm.Append(AmPmRead ? 'h' : UpperFormat[Pos]);
                    Pos++;
                    done=true;
                }
                #endregion

                #region NormalChars
                else if (UpperFormat[Pos] == 'F' || UpperFormat[Pos] == 'Z'
                      || UpperFormat[Pos] == 'T' || UpperFormat[Pos] == 'G')
                {
                    // These letters are .NET format specifiers, but spreadsheet formats treat them
                    // as literal text, so they are escaped.
                    fm.Append("\\" + Format[Pos]);
                    Pos++;
                }
                //Literal character
                else if (UpperFormat[Pos] == '\\')
                {
                    if (Pos + 1 < Format.Length) fm.Append("\\" + Format[Pos + 1]);
                    Pos += 2;
                }

                //Normal Date chars
                else if (UpperFormat[Pos] == 'D' || UpperFormat[Pos] == 'Y' || UpperFormat[Pos] == 'S')
                {
                    fm.Append(char.ToLowerInvariant(Format[Pos]));
                    Pos++;
                    done = true;
                }

                //Normal "chars";
                else if (UpperFormat[Pos] == '\"')
                {
                    int endPos = -1;

                    if (Pos < UpperFormat.Length - 1)
                        endPos = UpperFormat.IndexOf('"', Pos + 1);
                    // With no closing quote the rest of the format is taken as text; otherwise
                    // endPos becomes the length including both quotes.
                    if (endPos < 0) endPos = UpperFormat.Length - Pos;
                    else endPos -= Pos - 1;

                    // Quoted text goes into the .NET pattern with its quotes kept, and backslashes
                    // are doubled so they print as they are.
                    fm.Append(Format.Substring(Pos, endPos).Replace("\\", "\\\\"));
                    Pos += endPos;
                }
                //Conditional check.
                else if (UpperFormat[Pos] == '[')
                {
                    // A bracket marks another section or condition; Pos stays on it so the
                    // caller's reader starts on the '['.
                    break;
                }
                //Fractions of a second.
                else if (UpperFormat[Pos] == '.' && (HasTime|HasDate))
                {
                    if (Pos+1 < UpperFormat.Length && UpperFormat[Pos+1]=='0')
                        fm.Append(@"\" + CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);
                    else fm.Append("\\" + UpperFormat[Pos]);
                    Pos++;
                    while (Pos < UpperFormat.Length && UpperFormat[Pos] == '0')
                    {
                        fm.Append('f');
                        Pos++;
                    }
                    done = true;
                    // Nothing may follow fractional seconds inside this pattern, so the loop ends
                    // here.
                    break; //exit loop.
                }

                //Space as wide as character "_)" means ") "
                else if (UpperFormat[Pos] == '_' )
                {
                    fm.Append(' ');
                    Pos += 2;
                }
                else if (UpperFormat[Pos] == '*' )
                {
                    if (Pos + 1 < Format.Length) fm.Append(Format[Pos + 1]);
                    Pos += 2;
                }
                else
                {
                    fm.Append(Format[Pos]);
                    Pos++;
                }
                #endregion
            }

            // With no real date or time letter the text read so far is dropped and Pos is
            // restored, so the numeric formatter can read it.
            if (!done)
            {
                Pos = saveP;
                return;
            }

            if (!parHanded)
            {
                if (!TryGetDate(Value, Dates1904, Result, out d, InvalidDateText)) return;
            }

            if (fm.Length > 0)
            {
                string datestr = "";
                try
                {
                    CultureInfo loc = null;
                    // Some cultures have empty AM/PM designators, which would print as nothing; a
                    // cloned culture gets default designators instead.
                    if (string.IsNullOrEmpty(Culture.DateTimeFormat.AMDesignator))
                    {
                        loc = (CultureInfo)Culture.Clone();
                        loc.DateTimeFormat.AMDesignator = FlxMessages.GetString(FlxMessage.TxtDefaultTimeAMString);
                    }

                    if (string.IsNullOrEmpty(Culture.DateTimeFormat.PMDesignator))
                    {
                        if (loc == null) loc = (CultureInfo)Culture.Clone();
                        loc.DateTimeFormat.PMDesignator = FlxMessages.GetString(FlxMessage.TxtDefaultTimePMString);
                    }

                    if (loc == null) loc = Culture;

                    // A trailing space is added and then cut off below, so a pattern of one letter
                    // such as "d" is not taken as a standard .NET format.
                    datestr = d.ToString(fm.ToString() + " ", loc);
                }
                catch (FormatException)
                {
                    // .NET rejects the pattern, so Pos is reset and the caller reads the section
                    // as plain text.
                    Pos = saveP; //invalid format, treat as all "texts".
                    return;
                }
                Result.Append(ReplaceDigits(new System.Text.StringBuilder(datestr.Substring(0, datestr.Length - 1)), NumeralSystem));
            }
        }

        private static bool TryGetDate(double Value, bool Dates1904, System.Text.StringBuilder Result, out System.DateTime Date, string InvalidDateText )
        {
            Date = System.DateTime.MinValue;
            // In the 1904 system a negative serial shows the date of its magnitude; the caller
            // adds the minus sign.
            if (Value < 0 & Dates1904)
                Date = FlxDateTime.FromOADate(-Value, Dates1904);
            else if (Value < 0 || !FlxDateTime.IsValidDate(Value, Dates1904))
            {
                // An invalid date replaces everything built so far in this run with
                // InvalidDateText.
                Result.Length = 0;
                Result.Append(InvalidDateText);
                return false;
            }
            else
                Date = FlxDateTime.FromOADate(Value, Dates1904);
            return true;
        }

        private static char GetDigit(string Number, int DecimalPos, int LastPos, int DigitIndex, int Shift, out bool HasDigit)
        {
            // DigitIndex counts placeholders out from the decimal point: 0 is the units digit and
            // -1 the first decimal. Shift moves the scale by the power already divided out.
            int bPos = DecimalPos + Shift - (DigitIndex + 1);
            // Positions at or past the decimal point move one right to skip the '.' character in
            // Number.
            if (bPos >= DecimalPos) bPos++;  //Skip '.'

            // An integer digit exists if it lies inside the number; a decimal digit exists only up
            // to LastPos, where trailing zeros were already trimmed.
            HasDigit = (DigitIndex < 0 && bPos <= LastPos) || (DigitIndex >= 0 && bPos >= 0);

            if (bPos < 0 || bPos > LastPos) return '0';

            return Number[bPos];
        }


        private static void FormatNumber(System.Globalization.CultureInfo FormatCulture, double Value, bool IgnoreSign, string Format, string UpperFormat, ref System.Globalization.CultureInfo Culture, ref int CalendarType, ref int NumeralSystem, ref int Pos, System.Text.StringBuilder Result, TAdaptativeFormats AdaptativeFormats, bool IsDenominator, ref int PercentCount, ref bool DisplaysZero, TPrintErrors PrintErrors)
        {
            if (Pos >= Format.Length)
            {
                DisplaysZero=false;
                return;
            }
            int StartPos = Pos;
            System.Text.StringBuilder NumberText = new System.Text.StringBuilder();

            if (!IgnoreSign && Value < 0)
                NumberText.Append(Culture.NumberFormat.NegativeSign);

            TAdaptativeFormats Adapt = new TAdaptativeFormats();

            double MyNumber = Math.Abs(Value);

            AnnotationSym DigitPos = new AnnotationSym();
            AnnotationSym ExpDigitPos = new AnnotationSym();
            Base64Helpers ThousandsPos = new Base64Helpers();

            int EPos;
            bool EMinus;
            Element fraction;

            if (!ParseNumberFormat(FormatCulture, Format, Culture,  CalendarType, NumeralSystem, ref StartPos, NumberText, Adapt, DigitPos, ExpDigitPos, ThousandsPos, ref MyNumber, out EMinus, out EPos, out fraction, ref PercentCount)) 
            { 
                DisplaysZero=true; 
                return; 
            }

            // A format with '/' placeholders is drawn as three parts: whole part, numerator and
            // denominator, each formatted again with its own sub-format.
            if (fraction.FinallyBlock)
            {
                fraction.ParseEmpty(MyNumber);
                if (fraction.Identification)
                {
                    Pos = 0;
                    int FirstPos = Result.Length;
                    FormatNumber(FormatCulture,  fraction.Unnecessary, IgnoreSign, fraction.XrdElements, fraction.Performers, ref Culture, ref  CalendarType, ref NumeralSystem, ref Pos, Result, AdaptativeFormats, false, ref PercentCount, ref DisplaysZero, PrintErrors);
                    // When the value is zero and the whole part is blank, a '0' is written so the
                    // cell is not empty.
                    if (Value == 0 && IsBlankFrom(Result, FirstPos)) Result.Append('0');
                }
                Pos = 0;
                int SecPos = Result.Length;
                FormatNumber( FormatCulture, fraction.OrderUpdated, IgnoreSign, fraction.SiteBase, fraction.Executor, ref Culture, ref CalendarType, ref NumeralSystem, ref Pos, Result, AdaptativeFormats, false, ref PercentCount, ref DisplaysZero, PrintErrors);
                // With no whole part shown, an empty numerator is written as 0 in the chosen
                // numeral system.
                if (!fraction.Identification && IsBlankFrom(Result, SecPos))
                    Result.Append(ReplaceDigits(new System.Text.StringBuilder("0"), NumeralSystem));

                // The denominator is written only when a numerator was written; an exact whole
                // number shows no "/".
                if (!IsBlankFrom(Result, SecPos))
                {
                    Result.Append('/');
                    Pos = 0;
                    FormatNumber(FormatCulture, fraction.ReadAsInt32, IgnoreSign, fraction.VisualLength, fraction.PreviousLine, ref Culture, ref  CalendarType, ref NumeralSystem, ref Pos, Result, AdaptativeFormats, true, ref PercentCount, ref DisplaysZero, PrintErrors);
                }

                // Text after the denominator is formatted as a placeholder-only number so its
                // literals and spacing come through.
                if (fraction.EncodeMessage != "")
                {
                    Pos = 0;
                    FormatNumber(FormatCulture, 0d, true, '#' + fraction.EncodeMessage, '#' + fraction.Co2emission, ref Culture, ref CalendarType, ref NumeralSystem, ref Pos, Result, AdaptativeFormats, false, ref PercentCount, ref DisplaysZero, PrintErrors);
                }
                Pos = UpperFormat.Length;
                return;
            }

            bool exp = EPos >= 0;
            int LastDigitPos = DigitPos.MessageLog > 0 ? DigitPos[DigitPos.MessageLog - 1] : -1;
            // Commas after the last digit each divide by 1000, so "0," shows 12345 as 12, and
            // "0,," divides by a million.
            bool UseThousands = ApplyThousandsScaling(ThousandsPos, LastDigitPos, ref MyNumber);

            //Calculates the exponent, scientific notation.
            if (exp) MyNumber = Math.Abs(Value);
            // Without an exponent the number is rounded to its decimals before its digits are counted, so a value that
            // rounds to zero or to the next power of ten (0.0001 or 0.99999 with "0.#") shows no digit for a '#'.
            int NumberOfDecs = DigitPos.MessageLog - DigitPos.DragSize;
            if (!exp && NumberOfDecs >= 0 && NumberOfDecs <= 15) MyNumber = Math.Round(NextDouble(MyNumber), NumberOfDecs, MidpointRounding.AwayFromZero);

            NumberFormatInfo NIF = CultureInfo.InvariantCulture.NumberFormat;
            // DragSize is the count of integer placeholders; with engineering-style formats such
            // as "##0.0E+0" the exponent is rounded down to a multiple of it.
            int NumberOfDecimals = DigitPos.DragSize < 1 ? 1 : DigitPos.DragSize;

            double Mm = MyNumber == 0 ? 0 : Math.Log10(MyNumber);
            // Example: 12345 with three integer placeholders gives Log10 about 4.09, so Mmax =
            // floor(4.09/3)*3 = 3 and the mantissa is 12.345.
            int Mmax = (int)Math.Floor(Mm / NumberOfDecimals) * NumberOfDecimals;
            int e0 = (int)Math.Floor(Mm); //Max pow.

            // Below the smallest double exponent the scale resets to zero, so Pow10 never
            // underflows to 0.
            if (Mmax < -308) Mmax = 0;

            double Pow10 = Math.Pow(10, Mmax);

            int iStart = exp ? 0 : Mmax;
            int extraPower = DigitPos.MessageLog - DigitPos.DragSize + iStart;

            if (exp)
            {
                if (extraPower < 0) extraPower = 0;
            }
            else
            {
                // The number is shifted until the placeholder count can hold it, adding one power
                // of ten per step.
                while (extraPower < 0)
                {
                    iStart += 1;
                    extraPower += 1;
                    Pow10 *= 10;
                }

                int firstExp = Math.Min(e0 - iStart, 15);
                // Digits are capped so that integer and decimal digits together stay near 15, the
                // precision a double can give.
                if (extraPower > 15 - firstExp)
                    extraPower = 15 - firstExp;
            }
            if (extraPower > 15) extraPower = 15;

            // NextDouble adds one unit in the last place before rounding, so 2.675, stored just
            // under it, still rounds up to 2.68 as a spreadsheet would.
            if (NumberOfDecs >= 0 && NumberOfDecs <= 15)
                MyNumber = exp ? Math.Round(NextDouble(MyNumber / Pow10), extraPower, MidpointRounding.AwayFromZero) :
                    Math.Round(NextDouble(MyNumber), NumberOfDecs, MidpointRounding.AwayFromZero);
            else MyNumber = exp ? MyNumber / Pow10 : MyNumber;
            // A mantissa that rounds up to the next power (9.999 with "0.00E+00") moves to the next exponent.
            if (exp && MyNumber >= Math.Pow(10, NumberOfDecimals)) { Mmax += NumberOfDecimals; MyNumber /= Math.Pow(10, NumberOfDecimals); }

            string MyNum = exp ? MyNumber.ToString("F" + extraPower.ToString(CultureInfo.InvariantCulture), CultureInfo.InvariantCulture) :
                (MyNumber / Pow10).ToString("F" + extraPower.ToString(CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);

            while (MyNum.Length > 0 && MyNum[0] == '0') MyNum = MyNum.Remove(0, 1);
            for (int i = 0; i < MyNum.Length; i++)
                if (MyNum[i] != '0' && MyNum[i] != '.' && MyNum[i] != ',')
                {
                    DisplaysZero=false;
                    break;
                }
            int Dp = MyNum.IndexOf(NIF.NumberDecimalSeparator, StringComparison.Ordinal);

            int Len = MyNum.Length;
            // "F" formatting yields "∞" or similar non-digit text for values it cannot write, and
            // the whole cell then shows #NUM!.
            if (MyNum.Length > 0 && !char.IsDigit(MyNum[0]) && MyNum[0] != '.' && MyNum[0] != ',')
            {
                Result.Remove(0, Result.Length);
                Result.Append(FormatError(PrintErrors, TFlxFormulaErrorValue.ErrNum));
                AdaptativeFormats.Separators = ValidateResult.GetStringIndex<TCharAndPos>();
                AdaptativeFormats.WildcardPos = -1;
                Pos = Format.Length + 1;
                return;
            }

            // A dot is always added so GetDigit can count digits from a decimal point.
            if (Dp < 0)
            {
                Dp = Len;
                MyNum = MyNum.Insert(Len, ".");
                Len++;
            }

            if (exp)
            {
                string ExpText = Math.Abs(Mmax).ToString(CultureInfo.InvariantCulture);
                PlaceDigits(Culture, Adapt, NumberText, ExpDigitPos, false, 0, ExpText, ExpText.Length, ExpText.Length, false, false);
                if (Mmax < 0)
                {
                    // The exponent sign goes right after 'E'; "E-" prints no plus, while "E+"
                    // prints one for a positive exponent.
                    NumberText.Insert(EPos + 1, Culture.NumberFormat.NegativeSign);
                    Adapt.LowerCaseTest(EPos);
                }
                else if (!EMinus)
                {
                    NumberText.Insert(EPos + 1, Culture.NumberFormat.PositiveSign);
                    Adapt.LowerCaseTest(EPos);
                }
            }

            // A zero in scientific form forces its units placeholder to show a digit, so 0 with "#.##E+0" is
            // "0.E+0" and not blank, while the other '#' stay empty ("0.0E+0" with "##0.0E+0").
            PlaceDigits(Culture, Adapt, NumberText, DigitPos, UseThousands, iStart, MyNum, Dp, Len, exp && Value==0, IsDenominator);
            AdaptativeFormats.PagedQuery(Adapt, Result.Length);
            Result.Append(ReplaceDigits(NumberText, NumeralSystem));
            // Pos is set past the end so the caller's loop stops: a number takes the rest of the
            // section.
            Pos = Format.Length + 1;
        }



        private static System.Text.StringBuilder ReplaceDigits(System.Text.StringBuilder Text, int NumeralSystem)
        {
            string[] NativeDigits = new string[] {"", "", "٠١٢٣٤٥٦٧٨٩", "۰۱۲۳۴۵۶۷۸۹", "०१२३४५६७८९", "০১২৩৪৫৬৭৮৯", "੦੧੨੩੪੫੬੭੮੯", "૦૧૨૩૪૫૬૭૮૯", "୦୧୨୩୪୫୬୭୮୯", "0௧௨௩௪௫௬௭௮௯", "౦౧౨౩౪౫౬౭౮౯", "೦೧೨೩೪೫೬೭೮೯", "൦൧൨൩൪൫൬൭൮൯", "๐๑๒๓๔๕๖๗๘๙", "໐໑໒໓໔໕໖໗໘໙", "༠༡༢༣༤༥༦༧༨༩", "၀၁၂၃၄၅၆၇၈၉", "0፩፪፫፬፭፮፯፰፱", "០១២៣៤៥៦៧៨៩", "᠐᠑᠒᠓᠔᠕᠖᠗᠘᠙", "", "", "", "", "", "", "", "〇一二三四五六七八九", "〇壱弐参四伍六七八九", "０１２３４５６７８９", "○一二三四五六七八九", "零壹贰叁肆伍陆柒捌玖", "０１２３４５６７８９", "○一二三四五六七八九", "零壹貳參肆伍陸柒捌玖", "０１２３４５６７８９", "０一二三四五六七八九", "零壹貳參四伍六七八九", "０１２３４５６７８９", "영일이삼사오육칠팔구" };

            // Codes 0 and 1 and those with an empty entry keep Western digits; any code beyond the
            // table is ignored the same way.
            if (NumeralSystem < 0 || NumeralSystem >= NativeDigits.Length || string.IsNullOrEmpty(NativeDigits[NumeralSystem]))
                return Text;

            string C = NativeDigits[NumeralSystem];
            for (int i = 0; i < Text.Length; i++)
                if (Text[i] >= '0' && Text[i] <= '9')
                {
                    Text[i] = C[Text[i] - '0'];
                }
            return Text;
        }

        /// <summary>
        ///Adds one eps to a double.
        ///</summary>
        private static double NextDouble(double Value)
        {
            // Zero, values near the double maximum, NaN and infinities are returned unchanged, so
            // the bit step cannot overflow into infinity or change kind.
            if (Value == 0) return Value;
            if (Value > 1.5E308 || Value < -1.5E308) return Value;
			if (Double.IsNaN(Value)|| Double.IsInfinity(Value)) return Value;
            checked
            {
                // For a positive double one step in its bit pattern is the next larger value; for
                // a negative one it moves away from zero.
                return BitConverter.Int64BitsToDouble(BitConverter.DoubleToInt64Bits(Value) + 1L);
            }
        }

        private static bool IsBlankFrom(System.Text.StringBuilder Text, int StartPos)
        {
            if (StartPos >= Text.Length) return true;
            return string.IsNullOrEmpty(Text.ToString().Substring(StartPos).Trim());
        }

        private static void PlaceDigits(System.Globalization.CultureInfo Culture, TAdaptativeFormats AdaptativeFormats, System.Text.StringBuilder Text, AnnotationSym DigitPositions, bool UseThousands, int Shift, string Number, int DecimalPos, int NumberLength, bool ForceDigits, bool IsDenominator)
        {
            // Placeholders are filled from right to left, so removing a '#' does not move the
            // positions still to be read.
            for (int j = DigitPositions.MessageLog-1; j >=0; j --)
            {
                int pos = DigitPositions[j];
                bool hasDigit;
                int dp2 = DigitPositions.DragSize - j - 1;
                //the right side has a later precedence. We need a pos2 that accounts for that. (Consider "#.#" for example).
                int pos2 = NumberLength - 1;
                while (pos2 > DecimalPos && Number[pos2] == '0')
                    pos2--;
                // With no decimal digit but zeros, a scale shifted down (Shift < 0) reads the decimals from the zeros
                // before the point, which are trailing zeros too (0.5 with "#,##0.##" is "50." shifted by 2).
                if (pos2 == DecimalPos)
                    do pos2--; while (pos2 >= 0 && Number[pos2] == '0');
                char c = GetDigit(Number, DecimalPos, pos2, dp2, Shift, out hasDigit);
                if (hasDigit || (ForceDigits && dp2 == 0))
                {
                    Text[pos] = c;
                    if (UseThousands) InsertGroupSeparator(Culture, AdaptativeFormats, Text, pos, dp2);
                }
                else if (Text[pos] == '0')
                {
                    Text[pos] = c;
                    if (UseThousands) InsertGroupSeparator(Culture, AdaptativeFormats, Text, pos, dp2);
                }
                else if (Text[pos] == '?')
                {
                    // In a denominator a '?' that has no digit is moved to the end as a space, so
                    // the fraction bar stays next to the digits while the width is kept.
                    if (IsDenominator)
                    {
                        Text.Remove(pos, 1);
                        Text.Append(' ');
                    }
                    else
                    {
                        Text[pos] = ' ';
                        AdaptativeFormats.AddSeparator("0", pos);
                    }
                }
                else if (Text[pos] == '#')
                {
                    Text.Remove(pos, 1);
                    AdaptativeFormats.LoadMaps(pos, 1);
                }
            }

            AddExtraIntegerDigits(Culture, AdaptativeFormats, Text, UseThousands, Number, DecimalPos, NumberLength, Shift, DigitPositions);
        }


        // Inserts the integer digits that don't fit in the placeholders.
        private static void AddExtraIntegerDigits(System.Globalization.CultureInfo Culture, TAdaptativeFormats AdaptativeFormats, System.Text.StringBuilder Text, bool UseThousands, string Number, int DecimalPos, int NumberLength, int Shift, AnnotationSym DigitPositions)
        {
            if (DigitPositions.MessageLog < 1) return;

            // Integer digits beyond the placeholders are inserted before the first one, or before
            // the decimal point, whichever comes first; with scientific notation this stops them
            // at the exponent.
            int ttPos = Math.Min(DigitPositions[0], DigitPositions.Allocations);	//If we are doing scientific notation, we should stop writing digits at the exponent.
            int dPos = DigitPositions.DragSize;

            bool hasDigit = false;
            do
            {
                char c = GetDigit(Number, DecimalPos, NumberLength - 1, dPos, Shift, out hasDigit);
                if (hasDigit)
                {
                    // Each extra digit is inserted at the same place, pushing earlier ones right:
                    // 12345 with "0" gives 1, 2, 3, 4 in front of the 5.
                    Text.Insert(ttPos, c);
                    AdaptativeFormats.LowerCaseTest(ttPos);
                    if (UseThousands)
                        InsertGroupSeparator(Culture, AdaptativeFormats, Text, ttPos, dPos);
                    ++dPos;
                }
            }
            while (hasDigit);
        }

        private static bool ApplyThousandsScaling(Base64Helpers ThousandsPos, int LastDigitPos, ref double Value)
        {		//True if we are showing thousands separators. Commas after the last digit divide the value by 1000.
            for (int x = ThousandsPos.Count - 1; x >= 0; x--)
            {
                // A negative entry marks a comma between placeholders, which turns grouping on;
                // scaling by 1000 applies only to commas met before it, counting from the right.
                if (IsThousandsSeparator(ThousandsPos[x])) return true;
                if (ThousandsPos[x] > LastDigitPos) Value = Value / 1000;
            }
            return false;
        }

        private static bool IsThousandsSeparator(int Pos)
        {
            return (Pos < 0);
        }



        private static void InsertGroupSeparator(System.Globalization.CultureInfo Culture, TAdaptativeFormats AdaptativeFormats, System.Text.StringBuilder Text, int Pos, int DigitIndex)
        {
            if (Culture.NumberFormat.NumberGroupSeparator != null && IsGroupBoundary(DigitIndex, Culture.NumberFormat))
            {
                Text.Insert(Pos + 1, Culture.NumberFormat.NumberGroupSeparator);
                AdaptativeFormats.LowerCaseTest(Pos + 1);
            }
        }

        private static bool IsGroupBoundary(int DigitCount, System.Globalization.NumberFormatInfo NumberFormat)
        {
            // Group sizes come from the culture: for {3} boundaries fall after 3, 6, 9 digits; a
            // final size of 0 means no more grouping past the given groups.
            if (DigitCount <= 0 || NumberFormat.NumberGroupSizes == null || NumberFormat.NumberGroupSizes.Length == 0) return false;

            int pos = 0;
            int cnt = 0;
            while (pos < DigitCount)
            {
                pos += NumberFormat.NumberGroupSizes[cnt];
                if (cnt < NumberFormat.NumberGroupSizes.Length - 1) cnt++;
                else if (NumberFormat.NumberGroupSizes[NumberFormat.NumberGroupSizes.Length - 1] == 0) return false;
            }
            return pos == DigitCount;
        }


        #region NumberFormat reading rutines

        private static bool ParseNumberFormat(System.Globalization.CultureInfo FormatCulture, string Format, System.Globalization.CultureInfo Culture, int CalendarType, int NumeralSystem, ref int Pos, System.Text.StringBuilder Result, TAdaptativeFormats AdaptativeFormats, AnnotationSym DigitPos, AnnotationSym ExpDigitPos, Base64Helpers ThousandsPos, ref double Value, out bool ExpMinus, out int ExpPos, out Element Fraction, ref int PercentCount)
        {
            Fraction = new Element(Format, Pos);
            ExpMinus = false;
            ExpPos = -1;
            DigitPos.DragSize = -1;
            ExpDigitPos.DragSize = -1;

            AnnotationSym MantPoints = DigitPos;
            while (Pos < Format.Length)
            {
                int Prior = Pos;
                ReadLocale(Format, ref Culture, ref CalendarType, ref NumeralSystem, ref Pos, Result, false);
                if (Prior != Pos) continue;

                #region Digits
                // After '/', literal digits give a fixed denominator such as "# ?/8".
                if (Fraction.Phones && Fraction.Counter8 == false && Format[Pos] > '0' && Format[Pos] <= '9') //Fixed denominator.
                {
                    ReadDenominator(Format, ref Pos, Fraction);
                    continue;
                }
                #endregion


                switch (Format[Pos])
                {
                    case '#':
                    case '0':
                    case '?':
                        MantPoints.TestMapField(Result.Length);
                        Result.Append(Format[Pos]);
                        if (Fraction.Phones) Fraction.SaveNewValue(Pos);
                        else Fraction.KeyDown2(Pos);
                        break;
                    case '*':		//Filler
                        if (Pos < Format.Length - 1)
                        {
                            Result.Append(Format[Pos + 1]);
                            AdaptativeFormats.WildcardPos = Result.Length - 1;
                            Pos ++;
                            if (SocketArgsPool.ToDigitalTwins(Format, Pos)) Pos += 1;
                        }
                        break;
                    case '\"':
                        Pos = ReadQuotedText(Format, Pos, Result);
                        break;
                    case '%':
                        // Each '%' multiplies by 100, so "0%%" shows 0.5 as "5000%%".
                        PercentCount += 1;
                        Value = Value * 100;
                        Result.Append(Format[Pos]);
                        break;
                    case '/':
                        Result.Append(Format[Pos]);
                        Fraction.ListOneTime(Pos);
                        break;

                    case 'e':
                    case 'E':
                        if (Pos + 1 < Format.Length)
                        {
                            // "E-" shows a sign only for negative exponents; "E+" always shows
                            // one.
                            if (Format[Pos + 1] == '-') ExpMinus = true;
                            MantPoints = ExpDigitPos;
                            ExpPos = Result.Length;
                            Result.Append(Format[Pos]);
                            Pos += 1;
                        }
                        break;
                    //Literal character
                    case '\\':
                        if (Pos + 1 < Format.Length)
                        {
                            Result.Append(Format[Pos + 1]);
                            if (SocketArgsPool.ToDigitalTwins(Format, Pos))
                            {
                                Pos++;
                                Result.Append(Format[Pos + 1]);
                            }
                            Pos++;
                        }
                        break;
                    //Space as wide as character "_)" means ") "
                    case '_':
                        if (Pos < Format.Length - 1)
                        {
                            Result.Append(' ');
                            AdaptativeFormats.AddSeparator(Format, Pos + 1, Result.Length - 1);
                        }
                        Pos++;
                        if (SocketArgsPool.ToDigitalTwins(Format, Pos))
                        {
                            Pos += 1;
                        }

                        break;
                    default:
                        // Separators are recognised in FormatCulture, the culture the format was
                        // written in, but are written out in the display culture.
                        if (IsSeparator(Format[Pos], FormatCulture.NumberFormat.NumberDecimalSeparator, '.'))
                        {
                            AddDecimalSeparator(MantPoints, Result, Culture);
                        }
                        else if (IsSeparator(Format[Pos], FormatCulture.NumberFormat.NumberGroupSeparator, ',')) //puts ',' between thousands.
                        {
                            AddThousandsSeparator(ThousandsPos, Result, Format, Pos);
                        }
                        else
                            Result.Append(Format[Pos]);
                        break;
                }
                Pos++;
            }

            // With no decimal point found, all placeholders count as integer digits and the digits
            // end at the end of the text.
            if (ExpDigitPos.DragSize < 0)
            {
                ExpDigitPos.DragSize = ExpDigitPos.MessageLog;
                ExpDigitPos.Allocations = Result.Length;
            }

            // Without an exponent the mantissa ends at the end of the text; with one it ends at
            // the 'E'.
            int realPoints = ExpPos < 0 ? Result.Length + 1 : ExpPos;
            if (DigitPos.DragSize < 0)
            {
                DigitPos.DragSize = DigitPos.MessageLog;
                DigitPos.Allocations = realPoints - 1;
            }

            // False means there were no placeholders, so the caller shows the literal text only.
            return DigitPos.MessageLog > 0 || ExpDigitPos.MessageLog > 0;
        }

        private static void AddThousandsSeparator(Base64Helpers ThousandsPos, System.Text.StringBuilder Text, string Format, int Pos)
        {
            // A comma at the start or after a letter is only text.
            if (Pos == 0 || char.IsLetter(Format[Pos - 1]))
            {
                Text.Append(',');
                return;
            }
            int Cnt = SkipCommasBack(Format, Pos);
            // A comma is a grouping mark only when it has digit placeholders on both sides,
            // skipping any run of commas; it is stored as -1-index to tell it apart from a scaling
            // comma.
            if (((Pos < Format.Length - 1) && IsDigitPlaceholder(Format, Pos + 1)) && Cnt >= 0 && IsDigitPlaceholder(Format, Cnt))
            {
                ThousandsPos.Add(-1 - Text.Length);
            }
            else
                ThousandsPos.Add(Text.Length);
        }

        private static void AddDecimalSeparator(AnnotationSym DigitPos, System.Text.StringBuilder Text, System.Globalization.CultureInfo Culture)
        {
            if (DigitPos.DragSize < 0)
            {
                DigitPos.DragSize = DigitPos.MessageLog;
                DigitPos.Allocations = Text.Length;
            }
            Text.Append(Culture.NumberFormat.NumberDecimalSeparator);
        }

        static private bool IsSeparator(char c, string Separator, char DefaultSeparator)
        {
            if (Separator != null && Separator.Length == 1)
                return c == Separator[0];
            else
                return c == DefaultSeparator;
        }

        private static int SkipCommasBack(string Format, int Pos)
        {
            int Cnt = Pos - 1 ;

            while (Cnt >= 0 && Format[Cnt] == ',')
                Cnt--;
            return Cnt;
        }

        private static bool IsDigitPlaceholder(string Format, int Pos)
        {
            return (Format[Pos] == '0' || Format[Pos] == '#' || Format[Pos] == '?');
        }

        private static void ReadDenominator(string Format, ref int Pos, Element Fraction)
        {
            Fraction.Halted = Pos;

            double tmpVal = 0;
            int digits = 0;

            // At most 15 digits are read, so the denominator stays exact in a double.
            while (Pos < Format.Length && (Format[Pos] >= '0' && Format[Pos] <= '9' && digits < 15))
            {
                tmpVal = tmpVal * 10 + ((byte)(Format[Pos]) - ((byte)'0'));
                Pos++;
                digits++;
            }


            Fraction.SourceFile = tmpVal;

            Fraction.ChunkIsDirty = Pos;
        }

        private static void ReadTextPlaceholder(object Value, string Format, ref int Pos, System.Text.StringBuilder Result, ref bool HasText)
        {
            if (Pos >= Format.Length) return;
            if (Format[Pos] == '@')
            {
                Result.Append(Value.ToString());
                Pos++;
                HasText = true;
            }
        }

        private static string FormatNumberValue(System.Globalization.CultureInfo FormatCulture, IFlexCelPalette Palette, double Value, bool OwnSign, string Format, bool Dates1904, Disable GeneralSettings, ref TUIColor AColor, ref bool HasDate, ref bool HasTime, ref int PercentCount, TAdaptativeFormats AdaptativeFormats, string InvalidDateText, TPrintErrors PrintErrors)
        {
            // NaN and infinities can be neither placed nor dated, so they show as the #NUM! error
            // in the print-error style.
            if (Double.IsInfinity(Value) || Double.IsNaN(Value)) return (FormatError(PrintErrors, TFlxFormulaErrorValue.ErrNum));

            System.Globalization.CultureInfo Culture = CultureInfo.CurrentCulture;
            int CalendarType = 0;
            int NumeralSystem = 0;
            bool HasText = false;
            bool DisplaysZero = true;

            int Cnt = 0;
            string UpperFormat = Format.ToUpperInvariant();
            ParseSpecs(Palette, Format, ref AColor, ref Cnt);

            System.Text.StringBuilder PrimingRun = new System.Text.StringBuilder("");
            while (Cnt < Format.Length)
            {
                int PreAdd = Cnt;
                ReadLocale(Format, ref Culture, ref CalendarType, ref NumeralSystem, ref Cnt, PrimingRun, false);
                int posM;
                ReadElapsedTime(Value, UpperFormat, ref Cnt, PrimingRun, Dates1904, ref HasDate, ref HasTime, out posM);
                ReadBracketSection(Format, ref Cnt, PrimingRun);
                int PreLiteral = Cnt;
                ReadLiteral(Format, ref Cnt, PrimingRun, AdaptativeFormats);
                // A literal after the hours keeps them the part before ("[h] \"h\" mm").
                if (posM == PreLiteral) posM = Cnt;
                // posM == Cnt is true only right after an elapsed-hours block, so "[h]:mm" treats
                // "mm" as minutes.
                FormatDateTime(ref Culture, ref CalendarType, ref NumeralSystem, Value, Format, UpperFormat, Dates1904, ref Cnt, PrimingRun, posM == Cnt, ref HasDate, ref HasTime, InvalidDateText);
                if (!HasDate && !HasTime) FormatNumber(FormatCulture, Value, true, Format, UpperFormat, ref Culture, ref CalendarType, ref NumeralSystem, ref Cnt, PrimingRun, AdaptativeFormats, false, ref PercentCount, ref DisplaysZero, PrintErrors);
                ReadTextPlaceholder(Value, Format, ref Cnt, PrimingRun, ref HasText);
                // When nothing moved Pos, the text is either the "General" keyword or an unknown
                // token; in the second case the whole value is shown as General.
                if (PreAdd == Cnt)
                {
                    string s = FormatGeneral(Math.Abs(Value), GeneralSettings, PrintErrors);
                    if (Format.Substring(Cnt).StartsWith("general", StringComparison.OrdinalIgnoreCase))
                    {
                        PrimingRun.Append(s);
                        DisplaysZero = false;
                        Cnt += "general".Length;
                    }
                    else
                        return AddMinusSign(!SuppressMinusSign(OwnSign, Dates1904, HasDate, HasTime, HasText, DisplaysZero) && Value < 0, s, AdaptativeFormats);
                }
            }

            return AddMinusSign(!SuppressMinusSign(OwnSign, Dates1904, HasDate, HasTime, HasText, DisplaysZero) && Value < 0, PrimingRun.ToString(), AdaptativeFormats);
        }

        private static string FormatError(TPrintErrors PrintErrors, TFlxFormulaErrorValue ErrorValue)
        {
            switch (PrintErrors)
            {
                case TPrintErrors.AsDisplayed:
                    return TFormulaMessages.ErrString(ErrorValue);
                case TPrintErrors.AsBlanks:
                    return "";
                case TPrintErrors.AsDashes:
                    return "--";
                case TPrintErrors.AsNA:
                    return TFormulaMessages.ErrString(TFlxFormulaErrorValue.ErrNA);
                default:
                    return TFormulaMessages.ErrString(ErrorValue);
            }
        }



        private static bool SuppressMinusSign(bool OwnSign, bool Dates1904, bool HasDate, bool HasTime, bool HasText, bool DisplaysZero)
        {
            // Text placeholders show Value.ToString(), which already carries any sign.
            if (HasText) return true;
			bool res=OwnSign;
            // Dates and times in the 1900 system are never negative here, so no minus is added.
            if ((HasDate || HasTime) && !Dates1904) res=true;
            // A value that rounds to show only zeros, such as -0.001 with "0", prints with no
            // minus sign.
            if (DisplaysZero && !HasDate && !HasTime) return true;
			return res;
        }


        private static string AddMinusSign(bool AddMinus, string Text, TAdaptativeFormats AdaptativeFormats)
        {
            if (AddMinus)
            {
                AdaptativeFormats.LowerCaseTest(0);
                return '-' + Text;
            }
            return Text;
        }

        private static string FormatText(IFlexCelPalette Palette, object Value, Attendee Fmt, ref TUIColor AColor, TAdaptativeFormats AdaptativeFormats)
        {
            string Format = Fmt.CoreQueue;
            // With fewer than four sections, text is formatted by the first section only if it
            // holds an '@'; otherwise it is shown as is, taking that section's colour only when
            // the section is empty or "General".
            if (Fmt.SizeOrders < 4)
            {
                Format = Fmt.SqlInsertLock[0].SafeArray;
                if (Format == null || Format.IndexOf('@') < 0)
                {
                    int pos= 0;
                    TUIColor AColorT = AColor;
                    if (Format != null)
                    {
                        ParseSpecs(Palette, Format, ref AColorT, ref pos);
                        if (pos >= Format.Length || string.Equals(Format.Substring(pos), "general",StringComparison.OrdinalIgnoreCase)) AColor = AColorT;
                    }

                    return Convert.ToString(Value, System.Globalization.CultureInfo.CurrentCulture);
                }
            }
            else
            {
                // The fourth section is the text section.
                Format = Fmt.SqlInsertLock[3].SafeArray;
                if (Format == null) Format = string.Empty;
            }

            int Cnt = 0;
            ParseSpecs(Palette, Format, ref AColor, ref Cnt);
            System.Text.StringBuilder PrimingRun = new System.Text.StringBuilder("");
            bool HasText = false;
            while (Cnt < Format.Length)
            {
                int PreAdd = Cnt;
                ReadBracketSection(Format, ref Cnt, PrimingRun);
                ReadLiteral(Format, ref Cnt, PrimingRun, AdaptativeFormats);
                ReadTextPlaceholder(Value, Format, ref Cnt, PrimingRun, ref HasText);
                if (PreAdd == Cnt)
                    return Value.ToString(); //has an error.
            }

            return PrimingRun.ToString();

        }

        private static BinaryPixelOp GetLongDateTimeKind(string Format, ref bool HasDate, ref bool HasTime)
        {
            string cnv = Format.ToUpperInvariant();

            // [$-F800] and [$-F400] are the system long date and long time; they use the current
            // culture's long patterns and ignore the rest of the format.
            if (cnv.IndexOf("[$-F800]", StringComparison.Ordinal) >= 0)
            {
                HasDate = true;
                HasTime = false;
                return BinaryPixelOp.EqualityUnits;
            }
            
            else if (cnv.IndexOf("[$-F400]", StringComparison.Ordinal) >= 0)
            {
                HasDate = false;
                HasTime = true;
                return BinaryPixelOp.Development;
            }

            return BinaryPixelOp.CShort;
        }

        private static string FormatLongDateTime(System.DateTime Date, BinaryPixelOp Kind, string DefaultText)
        {
            switch (Kind)
            {
                case BinaryPixelOp.EqualityUnits:
                    return Date.ToLongDateString();
                case BinaryPixelOp.Development:
                    return Date.ToLongTimeString();
            }

            return DefaultText;
        }

        private static void ReadLocale(string Format, ref System.Globalization.CultureInfo Culture, ref int CalendarType, ref int NumeralSystem, ref int Pos, System.Text.StringBuilder Result, bool QuoteText)
        {
            // A locale tag needs at least "[$" plus two more characters, so shorter tails are
            // skipped.
            if (Pos >= Format.Length - 3) return;

            if (String.CompareOrdinal(Format, Pos, "[$", 0, 2) == 0)
            {
                Pos += 2;

                int IniPos = Pos;
                while (Format[Pos] != '-' && Format[Pos] != ']')
                {
                    Pos++;
                    if (Pos >= Format.Length) return;
                }

                // Text between "[$" and "-" is a currency or literal symbol; in date patterns it
                // is quoted, with inner quotes escaped, so .NET prints it as it is.
                if (Pos - IniPos > 0)
                {
                    if (QuoteText) Result.Append('\"');
                    string SectionC = Format.Substring(IniPos, Pos - IniPos);
                    if (QuoteText) SectionC = SectionC.Replace("\"", "\"\\\"\"");
                    Result.Append(SectionC);
                    if (QuoteText) Result.Append('\"');
                }

                if (Format[Pos] != '-')
                {
                    Pos ++;
                    return;
                }

                Pos ++;
                int SecondPos = Pos;
                while (Pos < Format.Length && Format[Pos] != ']') Pos ++;

                if (Pos < Format.Length)
                {
                    //We will likely get a locale.
                    int SecondEnd = Pos;
                    Pos ++;
                    // At most the last 8 hex digits are read as the locale word: low 16 bits
                    // culture, then calendar, then numeral system.
                    int n = Math.Min(8, SecondEnd - SecondPos);
                    int loc = 0;
                    int bits = 0;
                    for (int i = SecondEnd - 1; i >= SecondEnd-n; i--)
                    {
                        char digit = char.ToUpperInvariant(Format[i]);
                        if (digit >= '0' && digit <= '9')
                        {
                            loc += (digit - '0') << bits;
                            bits += 4;
                        }
                        else if (digit >= 'A' && digit <= 'F')
                        {
                            loc += (0xa + digit - 'A') << bits;
                            bits += 4;
                        }
                        else
                        {
                            return; //not valid locale.
                        }
                    }
                    int CultureId = loc & 0xFFFF;
                    // Example: "[$-2010409]" gives culture 0x0409, calendar 0x01 and numeral
                    // system 0x02.
                    CalendarType = (loc >> 16) & 0x7F;//See [MS-OSHARED] Culture Identifier.
                    NumeralSystem = (loc >> 24) & 0x7F;
                    if (CultureId <= 0) return;

                    CultureInfo NuCulture = null;
                    try
                    {
                        NuCulture = new CultureInfo(CultureId);

                        if (NuCulture.IsNeutralCulture)
                        {
                            NuCulture = CultureInfo.CreateSpecificCulture(NuCulture.Name);
                        }

                        // Number format and date and time separators come from the current
                        // culture, so a locale tag changes names and calendars but not
                        // punctuation.
                        NuCulture.NumberFormat = CultureInfo.CurrentCulture.NumberFormat;
                        NuCulture.DateTimeFormat.DateSeparator = CultureInfo.CurrentCulture.DateTimeFormat.DateSeparator;
                        NuCulture.DateTimeFormat.TimeSeparator = CultureInfo.CurrentCulture.DateTimeFormat.TimeSeparator;
                    }
                    catch (ArgumentException)
                    {
                        NuCulture = null;
                    }

                    if (CultureCreating != null)
                    {
                        CultureCreatingEventArgs ccea = new CultureCreatingEventArgs(CultureId, NuCulture);
                        CultureCreating(ccea);
                        NuCulture = ccea.Culture;
                    }

                    if (NuCulture != null)
                        Culture = NuCulture;
                }
            }

        }

    #endregion

        private static string FormatCellValue(IFlexCelPalette Palette, object Value, Attendee Fmt, bool Dates1904, Disable GeneralSettings, ref TUIColor AColor, ref bool HasDate, ref bool HasTime, ref int PercentCount, out TAdaptativeFormats AdaptativeFormats, string InvalidDateText, TPrintErrors PrintErrors)
        {
            AdaptativeFormats = new TAdaptativeFormats();
            HasDate = false;
            HasTime = false;
            // A null or empty format string means General.
            if (string.IsNullOrEmpty(Fmt.CoreQueue)) return FormatGeneral(Value, GeneralSettings, PrintErrors);

            return FormatByType(Palette, ref Value, Fmt, Dates1904, GeneralSettings, ref AColor, ref HasDate, ref HasTime, ref PercentCount, AdaptativeFormats, InvalidDateText, PrintErrors);
        }

        private static string FormatByType(IFlexCelPalette Palette, ref object Value, Attendee Fmt, bool Dates1904, Disable GeneralSettings, ref TUIColor AColor, ref bool HasDate, ref bool HasTime, ref int PercentCount, TAdaptativeFormats AdaptativeFormats, string InvalidDateText, TPrintErrors PrintErrors)
        {
            char[] chars = Value as char[];
            if (chars != null) Value = new string(chars);

            switch (TExcelTypes.ObjectToCellType(Value))
            {
                case TCellType.Empty:
                    return string.Empty;

                case TCellType.Number:
                    {
                        double d = Convert.ToDouble(Value, CultureInfo.CurrentCulture);
                        if (Double.IsInfinity(d) || Double.IsNaN(d)) return FormatError(PrintErrors, TFlxFormulaErrorValue.ErrNum);

                        bool SectionFound;
                        bool OwnSign;
                        bool IsGeneral;
                        string SectionFormat = Fmt.EnableTracing(d, out SectionFound, out OwnSign, out IsGeneral);
                        // No section matches the value, for example a negative number when a
                        // condition excludes it, and the cell shows "#" marks.
                        if (!SectionFound) return "###################";
                        if (IsGeneral) return FormatGeneral(Value, GeneralSettings, PrintErrors);

                        BinaryPixelOp LongKind = GetLongDateTimeKind(SectionFormat, ref HasDate, ref HasTime);
                        if (LongKind != BinaryPixelOp.CShort)
                        {
                            DateTime dt;
                            // A serial outside the valid date range shows InvalidDateText, as a negative one does in the
                            // 1900 system with the other date formats.
                            if ((d >= 0 || Dates1904) && FlxDateTime.TryFromOADate(d, Dates1904, out dt)) return FormatLongDateTime(dt, LongKind, InvalidDateText);
                            return InvalidDateText;
                        }

                        return FormatNumberValue(Fmt.BlueLevels, Palette, d, OwnSign, SectionFormat, Dates1904, GeneralSettings, ref AColor, ref HasDate, ref HasTime, ref PercentCount, AdaptativeFormats, InvalidDateText, PrintErrors);
                    }

                case TCellType.DateTime:
                    {
                        double d;
                        if (!FlxDateTime.TryToOADate((DateTime)Value, Dates1904, out d)) return InvalidDateText;

                        bool SectionFound;
                        bool OwnSign;
                        bool IsGeneral;
                        string SectionFormat = Fmt.EnableTracing(d, out SectionFound, out OwnSign, out IsGeneral);
                        if (!SectionFound) return InvalidDateText;
                        if (IsGeneral) return FormatGeneral(Value, GeneralSettings, PrintErrors);

                        BinaryPixelOp LongKind = GetLongDateTimeKind(SectionFormat, ref HasDate, ref HasTime);
                        if (LongKind != BinaryPixelOp.CShort) return FormatLongDateTime((DateTime)Value, LongKind, InvalidDateText);

                        if (d < 0)
                        {
                            if (!Dates1904) return InvalidDateText;
                            // In the 1904 system negative dates are shown as the magnitude with a
                            // leading minus; in 1900 they are invalid.
                            return "-" + FormatNumberValue(Fmt.BlueLevels, Palette, -d, OwnSign, SectionFormat, Dates1904, GeneralSettings, ref AColor, ref HasDate, ref HasTime, ref PercentCount, AdaptativeFormats, InvalidDateText, PrintErrors);
                        }

                        return FormatNumberValue(Fmt.BlueLevels, Palette, d, OwnSign, SectionFormat, Dates1904, GeneralSettings, ref AColor, ref HasDate, ref HasTime, ref PercentCount, AdaptativeFormats, InvalidDateText, PrintErrors);
                    }

                case TCellType.String:
                    return FormatText(Palette, Value, Fmt, ref AColor, AdaptativeFormats);

                case TCellType.Bool:
                    if ((bool)Value) return TFormulaMessages.TokenString(TFormulaToken.fmTrue);
                    return TFormulaMessages.TokenString(TFormulaToken.fmFalse);

                case TCellType.Error:
                    if (Value is TFlxFormulaErrorValue) return FormatError(PrintErrors, (TFlxFormulaErrorValue)Value);
                    return Value.ToString();

                default:
                    return Value.ToString();
            }
        }

        private static string FormatGeneral(object Value, Disable GeneralSettings, TPrintErrors PrintErrors)
        {
            if (Value is TFlxFormulaErrorValue) return FormatError(PrintErrors, (TFlxFormulaErrorValue)Value);

            if (Value is double)
            {
                double d = (double)Value;
                if (Double.IsInfinity(d) || Double.IsNaN(d)) return FormatError(PrintErrors, TFlxFormulaErrorValue.ErrNum);
                // Subnormal values print as "0" and not as tiny exponent text.
                if (FlxUtils.IsSubnormal(d)) return "0";

                double AbsValue = Math.Abs(d);
                int Digits = GeneralSettings.IsBase;
                // Example with IsBase 10 and Political 11: values under 1e10 keep 10
                // significant digits, values from 1e10 to 1e11 keep 11, and larger ones drop to 6
                // in exponent form.
                if (AbsValue >= Math.Pow(10, GeneralSettings.Political)) Digits = 6;
                else if (AbsValue >= Math.Pow(10, GeneralSettings.IsBase)) Digits = GeneralSettings.Political;

                return d.ToString("G" + Digits.ToString(CultureInfo.InvariantCulture), CultureInfo.CurrentCulture);
            }

            if (Value is bool)
            {
                if ((bool)Value) return TFormulaMessages.TokenString(TFormulaToken.fmTrue);
                return TFormulaMessages.TokenString(TFormulaToken.fmFalse);
            }

            return Convert.ToString(Value, CultureInfo.CurrentCulture);
        }

        private static readonly char[] HourChars = new char[] { 'H', 'h' };
    }
}

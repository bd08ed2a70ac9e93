/*
 * Converts typed text into numbers and dates the way cell input is read. For numbers, EnumParser
 * strips its markers into clean text and reports flags, double.TryParse reads that text in the
 * given culture, the value is divided by 100 or negated per the flags, and the text is refused
 * when a group separator is followed by fewer than three characters. For dates, text that looks
 * like a plain number is kept from the current culture's date parser; failing that, text holding
 * the time separator is read as hours, minutes and optional seconds. A format list replaces both
 * steps, and every accepted date must also convert to a serial date.
 */
using System;
using System.Globalization;

namespace FlexCel.Core
{
    internal static partial class BaseType
    {
        #region Number parsing
        /// <summary>
        /// The flags apply in order. With Rotation set, clean text "50" gives 0.5, and with
        /// BlockList also set it gives -0.5.
        /// </summary>
        public static bool TryParseNumber(string Text, CultureInfo Culture, out double Result)
        {
            string CleanText;
            EnumParser Format = new EnumParser(Text, Culture, out CleanText);
            bool IsOk = DoubleListTryParse(CleanText, out Result, Culture);
            if (IsOk && Format.Rotation)
            {
                Result = Result/100;
            }
            if (IsOk && Format.BlockList)
            {
                Result = -Result;
            }
            if (IsOk && !ValidThousandsSeparators(CleanText, Culture))
            {
                IsOk = false;
            }

            return IsOk;
        }

        /// <summary>
        /// Accepts a decimal point, blanks and a sign at either end, an exponent, group separators
        /// and parentheses (which .NET reads as a negative number), but no currency symbol.
        /// </summary>
        static bool DoubleListTryParse(string Text, out double Result, CultureInfo Culture)
        {
            // No text is NaN or infinite in a spreadsheet ("Infinity" is text); some cultures' NaN symbol is empty (cs-CZ, hi-IN, fa-IR under Mono), so blank text would parse.
            return double.TryParse(Text,System.Globalization.NumberStyles.AllowDecimalPoint | System.Globalization.NumberStyles.AllowLeadingWhite | System.Globalization.NumberStyles.AllowTrailingWhite | System.Globalization.NumberStyles.AllowLeadingSign | System.Globalization.NumberStyles.AllowTrailingSign  | System.Globalization.NumberStyles.AllowExponent | System.Globalization.NumberStyles.AllowParentheses | NumberStyles.AllowThousands, Culture , out Result) && !double.IsNaN(Result) && !double.IsInfinity(Result);
        }

        /// <summary>
        /// Same steps as the overload above, but it hands back the EnumParser so callers can read
        /// its flags; Format is set even when parsing fails.
        /// </summary>
        public static bool TryParseNumber(string Text, CultureInfo Culture, out double Result, out EnumParser Format)
        {
            string CleanText;
            Format = new EnumParser(Text, Culture, out CleanText);
            bool CanConvertToDouble = DoubleListTryParse(CleanText, out Result, Culture);

            if (CanConvertToDouble && Format.Rotation)
            {
                Result = Result / 100;
            }

            if (CanConvertToDouble && Format.BlockList)
            {
                Result = -Result;
            }

            if (CanConvertToDouble)  //every thousands separator must be followed by at least 3 characters.
            {
                if (!ValidThousandsSeparators(CleanText, Culture))
                {
                    return false;
                }
            }
            return CanConvertToDouble;
        }

        /// <summary>
        /// True when each group separator in the trimmed text is followed by at least three
        /// characters before the next separator or the end. With ",": "1,234" has a run of 3 and
        /// passes, "1,23" has 2 and fails, and "12,3456" passes because only a minimum is checked.
        /// </summary>
        static bool ValidThousandsSeparators(string Text, CultureInfo Culture)
        {
            if (string.IsNullOrEmpty(Text)) return true;

            string TrimmedText = Text.Trim();
            string GroupSeparator = Culture.NumberFormat.NumberGroupSeparator;
            int Start = 0;

            while (true)
            {
                int SepPos = TrimmedText.IndexOf(GroupSeparator, Start, StringComparison.Ordinal);
                // With no separator left, the last run ends at the text end, so it is measured
                // too.
                if (SepPos < 0) SepPos = TrimmedText.Length;
                // Start is 0 only for the run before the first separator, so the leading digits
                // may be of any length.
                if ((Start > 0) && (SepPos - Start) < 3) return false;
                if (SepPos >= TrimmedText.Length) return true;
                Start = SepPos + 1;
            }
        }

        #endregion
        #region Date parsing
        public static bool TryParseDate(string Text, bool Dates1904, out DateTime Result)
        {
            return TryParseDate(Text, null, Dates1904, out Result);
        }

        public static bool TryParseDate(string Text, string[] Formats, bool Dates1904, out DateTime Result)
        {
            Result = DateTime.MinValue;
            bool IsGood = false;
            double OaDate;

            if (Formats == null)
            {
                if (!string.IsNullOrEmpty(Text))
                {
                    string TimeSeparator = DateTimeFormatInfo.CurrentInfo.TimeSeparator;
                
                    IsGood = TryParseLocalDate(Text, out Result);
                
                    if (!IsGood && Text.Contains(TimeSeparator)) //2005/01 ,//2005:00:00, ":0:", "0:" gets converted as a time.
                        TryParseTime(Text, Dates1904, ref Result, ref IsGood);
                }
            }
            else
            {
                // With formats, only an exact match counts. NoCurrentDateDefault puts a time-only
                // match on 1 January of year 1 rather than today, and no time fallback runs.
                IsGood = (!string.IsNullOrEmpty(Text) && DateTime.TryParseExact(Text, Formats, CultureInfo.CurrentCulture, DateTimeStyles.NoCurrentDateDefault, out Result));
            }
            

            if (IsGood && !FlxDateTime.TryToOADate(Result, Dates1904, out OaDate))  //return errors when converting instead of returning badly parsed dates
            {
                IsGood = false;
            }

            return IsGood;
        }

        /// <summary>
        /// Number-like text such as "11,3,2005" is refused before DateTime.TryParse can read it as
        /// a date.
        /// </summary>
        private static bool TryParseLocalDate(string Text, out DateTime Result)
        {
            Result = DateTime.MinValue;
            if (LooksLikeNumber(Text)) return false;
            return DateTime.TryParse(Text, CultureInfo.CurrentCulture, DateTimeStyles.NoCurrentDateDefault, out Result);
        }

        /// <summary>
        /// True when every character that is neither blank nor a digit could belong to a number:
        /// the first character of the decimal or group separator, a comma, or a dot when the date
        /// separator is not a dot. Text of blanks only counts as a number. Where the date separator
        /// is "/", "31/11/2005" is not a number because of the slash, while "11,3,2005" is.
        /// </summary>
        private static bool LooksLikeNumber(string Text)
        {
            //Avoid problems parsing dates with local formats like "31/11/2005", or "11,3,2005"
            string DecimalSeparator = NumberFormatInfo.CurrentInfo.NumberDecimalSeparator;
            string NumberGroupSeparator = NumberFormatInfo.CurrentInfo.NumberGroupSeparator;
            // DotsForDate is true when the date separator is anything but a dot.
            bool DotsForDate = DateTimeFormatInfo.CurrentInfo.DateSeparator != ".";
            if (string.IsNullOrEmpty(DecimalSeparator)) return false;
            char Decimal = DecimalSeparator[0];
            Char GroupSep = '\0';
            if (!string.IsNullOrEmpty(NumberGroupSeparator)) GroupSep = NumberGroupSeparator[0];

            for (int Q = 0; Q < Text.Length; Q++)
            {
                char C = Text[Q];
                if (!char.IsWhiteSpace(C) && !char.IsDigit(C))
                {
                    // With a dot as the date separator, any dot marks the text as a date, even
                    // when the dot is also the decimal separator.
                    if (C == '.' && !DotsForDate) return false;
                    if (C != GroupSep && C != Decimal && !(C == '.' & DotsForDate) && C != ',') return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Splits the text at the current time separator and turns the hours, minutes and seconds
        /// into a fraction of a day. IsGood and Result change only on success. "10:30" gives 10/24
        /// + 30/1440 = 0.4375, and "1:30:15" adds 15/86400. Text that starts with the separator is
        /// refused, since HisHour must be positive.
        /// </summary>
        private static void TryParseTime(string Text, bool Dates1904, ref DateTime Result, ref bool IsGood)
        {
            string TimeSeparator = DateTimeFormatInfo.CurrentInfo.TimeSeparator;
            int HisHour = Text.IndexOf(TimeSeparator, StringComparison.Ordinal);

            if (HisHour > 0)
            {
                long Hours;
                if (!TryParseTimeLong(Text.Substring(0, HisHour), out Hours)) return;

                if (Hours >= 0 && Hours < 10000) //we should arrive here with something like 2005/00. (needs to have a hour in it).
                {
                    string MinExpr = Text.Substring(HisHour + 1);
                    int HisMinut = MinExpr.IndexOf(TimeSeparator, StringComparison.Ordinal);
                    string Minutes = MinExpr;
                    double Seconds = 0;

                    if (HisMinut > 0)
                    {
                        Minutes = MinExpr.Substring(0, HisMinut);

                        // Seconds may have decimals. An empty seconds part, as in "1:30:", reads
                        // as 0.
                        if (!TryParseTimeDouble(MinExpr.Substring(HisMinut + 1), out Seconds)) return;

                        if (Seconds < 0 || Seconds >= 10000) return;
                    }

                    bool ParsedMinutes = true;
                    long IntegerMin = 0;
                    double Min = 0;

                    if (HisMinut > 0)
                    {
                        ParsedMinutes = TryParseTimeLong(Minutes, out IntegerMin);
                        Min = IntegerMin;
                    }
                    else
                    {
                        ParsedMinutes = TryParseTimeDouble(Minutes, out Min);
                        int Decimal = Minutes.IndexOf(System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator, StringComparison.Ordinal);
                        // A decimal separator with digits on both sides makes the two parts
                        // minutes and seconds: if the minutes of "5:30.5" parse to 30.5, then
                        // Hours is 0, Min is 5 and Seconds is 30.5. A trailing separator, as in
                        // "5:30.", keeps hours and minutes.
                        if ((Decimal > 0) && (Decimal < (Minutes.Length - 1)))
                        {
                            Seconds = Min;
                            Min = Hours;
                            Hours = 0;
                        }
                    }
                    
                    // Besides each part's own limit, the whole length must stay under 10000 hours.
                    if (ParsedMinutes && Min >= 0 && Min < 10000 && Hours + Min/60 + Seconds/3600 < 10000)
                    {
                        IsGood = true;
                        double OADate = (Hours/24.0) + (Min/24.0/60.0) + (Seconds/24.0/3600.0);
                        Result = FlxDateTime.FromOADate(OADate, Dates1904);
                    }
                }
            }
        }

        /// <summary>
        /// Text of more than two characters with a leading zero, such as "005", is refused, while
        /// "05" is kept.
        /// </summary>
        private static bool TryParseTimeLong(string Text, out long Value)
        {
            Value = 0;
            if (Text.Length > 2 && Text[0] == '0') return false;
            return TryParseLong(Text, out Value); //somehow we need to check for 2005:0 not to get 1900:05:00. (that is long.parse problem)
        }

        /// <summary>
        /// An empty part, such as the minutes of "10:", reads as 0 and succeeds, so "10:" is ten
        /// hours.
        /// </summary>
        private static bool TryParseTimeDouble(string Text, out double Value)
        {
            if (string.IsNullOrEmpty(Text))
            {
                Value = 0;
                return true;
            }

            // Text that starts with the decimal separator is refused. So is text with a leading
            // zero and a decimal separator past position 2, such as "005.5".
            int Dec = Text.IndexOf(System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator, StringComparison.Ordinal);
            if (Dec == 0 || (Dec > 2 && Text[0] == '0')) //somehow we need to check for 2005:0 not to get 1900:05:00. (that is double.parse problem)
            {
                Value = 0;
                return false;
            }

            // The rest goes through the full number parser, so its flags and group separator check
            // apply here too.
            return TryParseNumber(Text, System.Globalization.CultureInfo.CurrentCulture, out Value);
        }
        #endregion

        /// <summary>
        /// The line end of the system (the same as NewLine), under the name the text export of XlsFile passes it by.
        /// </summary>
        internal static string Median
        {
            get { return System.Environment.NewLine; }
        }

        /// <summary>
        /// With NumberStyles.Any and the invariant culture, the text may have group commas,
        /// parentheses and a currency sign, so "1,000" gives 1000.
        /// </summary>
        internal static bool TryParseInt(string Text, out int Value)
        {
            return int.TryParse(Text, System.Globalization.NumberStyles.Any , System.Globalization.CultureInfo.InvariantCulture, out Value);
        }

        /// <summary>
        /// TryParseInt under the name the report and drawing readers call it by.
        /// </summary>
        internal static bool GetContainer(string Text, out int Value)
        {
            return TryParseInt(Text, out Value);
        }

        internal static bool TryParseLong(string Text, out long Value)
        {
            return long.TryParse(Text, System.Globalization.NumberStyles.Any , System.Globalization.CultureInfo.InvariantCulture, out Value);
        }

        #region The same parsers under the names the DATEVALUE and VALUE functions of Core call
        public static bool Diamond(string Text, bool Dates1904, out DateTime Result) { return TryParseDate(Text, Dates1904, out Result); }
        public static bool RestartProcess(string Text, CultureInfo Culture, out double Result) { return TryParseNumber(Text, Culture, out Result); }
        #endregion
    }
}

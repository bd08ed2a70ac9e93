/*
 * Collects static helpers for image re-encoding to PNG, enum lookups, an MD5 digest placed into a
 * sized buffer, whole-file reads, invariant-culture integer parsing, and recognition of numbers
 * and dates typed as text. Number recognition runs DatePartial: RequestType strips parentheses,
 * percent signs, currency symbols and a space after the minus sign, the remainder is parsed, and
 * the result is then rescaled and negated by the flags that were set. Date recognition runs
 * GetAge: it refuses number-like text, tries the current culture's date parsing, falls back to a
 * hand-written time parser, and keeps only values FlxDateTime can turn into a serial date. The MD5
 * helper keeps one per-thread flag so that a failing system implementation is tried only once per
 * thread.
 */
using System;
using System.IO;
using System.Globalization;
using System.Resources;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using System.Security.Cryptography;

namespace FlexCel.Core
{
    /// <summary>
    /// While trying to port a huge project, I have found many times that in one place the Windows Code Base and/or other platforms do different things. 
    /// Here I put some of them to let the rest of the code the more Windows Like possible.
    /// </summary>
    internal static class Address
    {
        /// <summary>
        /// Set on a thread the first time the system MD5 throws; from then on PagedQuery on that
        /// thread goes straight to GetInternalMD5Hash. Because the flag is thread-static, each new
        /// thread starts at false and tries the system version again.
        /// </summary>
        [ThreadStatic]
        private static bool SystemMD5Unavailable;
        
        /// <summary>
        /// Decodes the image bytes with TUIImage and saves them again, asking for PNG; imageType
        /// reports the type Save returned, and the returned bytes are whatever Save wrote to the
        /// output stream.
        /// </summary>
        public static byte[] HttpHeadAsync(byte[] imageData, out TXlsImgType imageType)
        {
            using (MemoryStream input = new MemoryStream(imageData))
            using (MemoryStream output = new MemoryStream())
            {
                using (TUIImage image = TUIImage.FromStream(input))
                {
                    imageType = image.Save(output, TXlsImgType.Png);
                    return output.ToArray();
                }
            }
        }



        /// <summary>
        /// Returns every declared value of enumType in one array, as Enum.GetValues does; enumType
        /// must be an enum type.
        /// </summary>
        public static Array CreateStore(Type enumType)
        {
            return Enum.GetValues(enumType);
        }

        /// <summary>
        /// Enum.GetName yields null for a value with no named constant, and that case is reported
        /// as FlxErr.ErrInternal instead of being returned.
        /// </summary>
        public static string MultipleTypes(Type enumType, object value)
        {
            string result = Enum.GetName(enumType, value);
            if (result == null) FlxMessages.ThrowException(FlxErr.ErrInternal);
            return result;
        }

        /// <summary>
        /// The line break of the running platform, taken from Environment.NewLine.
        /// </summary>
        public static string Mutator
        {
            get { return Environment.NewLine; }
        }

        /// <summary>
        /// Fallback digest built on DoNext.NewOid("MD5"), used only after GetSystemMD5Hash has
        /// failed on the current thread.
        /// </summary>
        [Keep]
        private static byte[] GetInternalMD5Hash(byte[] Data)
        {
            using (CSharp718 md5 = DoNext.NewOid("MD5")) return md5.ComRelease(Data);
        }

        /// <summary>
        /// Uses the MD5 from System.Security.Cryptography; MD5.Create can throw where the platform
        /// does not offer it, and PagedQuery catches that.
        /// </summary>
        private static byte[] GetSystemMD5Hash([Keep] byte[] Data)
        {
            using (System.Security.Cryptography.HashAlgorithm md5 = System.Security.Cryptography.MD5.Create()) return md5.ComputeHash(Data);
        }

        /// <summary>
        /// Returns a new zero-filled array of resultLength bytes with the MD5 digest of data copied
        /// in from position index. For example, resultLength 20 and index 4 leave bytes 0 to 3 at
        /// zero and put the 16 digest bytes at 4 to 19; resultLength must be at least index plus
        /// the digest length, or CopyTo throws.
        /// </summary>
        public static byte[] PagedQuery(byte[] data, int resultLength, int index)
        {
            byte[] hash = null;
            
            if (!SystemMD5Unavailable)
            {
                // A failure here only flips the thread-static flag, so the check below computes
                // the digest with the fallback in this same call.
                try
                {
                    hash = GetSystemMD5Hash(data);
                }
                catch (Exception)
                {
                    SystemMD5Unavailable = true;
                }
            }

            if (SystemMD5Unavailable) 
            {
                hash = GetInternalMD5Hash(data);
            }

            byte[] ret = new byte[resultLength];
            hash.CopyTo(ret, index);
            return ret;
        }

#region Parse Double
        /// <summary>
        /// Same result as DatePartial; the RequestType with the detected decorations is dropped.
        /// </summary>
        public static bool AsNumberValue(string value, CultureInfo culture, out double result)
        {
            RequestType format;
            return DatePartial(value, culture, out result, out format);
        }

        /// <summary>
        /// Culture-aware parse; these NumberStyles flags accept a leading or trailing sign,
        /// surrounding whitespace, thousands and decimal separators, parentheses and exponents.
        /// </summary>
        private static bool TryParseNumber(string value, out double result, CultureInfo culture)
        {
            return double.TryParse(value, NumberStyles.Number | NumberStyles.AllowParentheses | NumberStyles.AllowExponent, culture, out result);
        }


        /// <summary>
        /// Parses text such as "(12%)" the way a spreadsheet user would type it. RequestType first
        /// strips the decorations and records them: the parentheses set Disposed and leave "12%",
        /// then the percent sets CaseBlocks and leaves "12". The remainder parses to 12, the
        /// percent flag divides it to 0.12, and the parentheses flag negates it to -0.12. format is
        /// returned so callers can see which decorations were present.
        /// </summary>
        public static bool DatePartial(string value, CultureInfo culture, out double result, out RequestType format)
        {
            string input;
            format = new RequestType(value, culture, out input);
            bool ok = TryParseNumber(input, out result, culture);
            if (ok && format.CaseBlocks) result = result / 100.0;
            if (ok && format.Disposed) result = -result;
            // The group check looks at the original text, not the cleaned one, so separators
            // inside parentheses or next to a currency symbol are checked too.
            if (ok && !HasValidGroupSeparators(value, culture)) ok = false; //If the data has many group separators not at a thousand locations, its a string not a number.
            return ok;
        }

        /// <summary>
        /// Walks the trimmed text from one group separator to the next and fails when any stretch
        /// after a separator is shorter than three characters; the part before the first separator
        /// and longer stretches are not limited. With "," as separator, "1,234,5" fails on its
        /// final one-character stretch, while "1,234.56" passes because everything after the only
        /// comma forms one six-character stretch. Null or empty text passes.
        /// </summary>
        private static bool HasValidGroupSeparators(string value, CultureInfo culture)
        {
            if (string.IsNullOrEmpty(value)) return true;
            string s = value.Trim();
            string groupSeparator = culture.NumberFormat.NumberGroupSeparator;
            int start = 0;
            while (true)
            {
                int pos = s.IndexOf(groupSeparator, start, StringComparison.Ordinal);
                // When no separator is left, the end of the string acts as the last boundary, so
                // the final stretch is still measured.
                if (pos < 0) pos = s.Length;
                // start is 0 only before the first separator, so the leading digits are never
                // length-checked.
                if (start > 0 && pos - start < 3) return false;
                if (pos >= s.Length) return true;
                start = pos + 1;
            }
        }

#endregion

#region TryParse Date
		/// <summary>
		/// Doesn't throw exceptions on error, returns false instead.
		/// </summary>
		public static bool TestGrayscale(string value, bool dates1904, out DateTime result)
		{
			// A null formats array selects free-form date and time recognition in GetAge.
			return GetAge(value, null, dates1904, out result);
		}

		/// <summary>
		/// With formats null, non-empty text is first tried as a date and, only if that fails and
		/// the text holds the current time separator, as a time. With formats given, the text must
		/// match one of them exactly in the current culture. In both cases a parsed value is kept
		/// only if FlxDateTime.TryToOADate accepts it for the chosen 1900 or 1904 date system; null
		/// or empty text always returns false.
		/// </summary>
		public static bool GetAge(string value, string[] formats, bool dates1904, out DateTime result)
		{
			result = DateTime.MinValue;
			bool Result = false;

                if (formats == null)
                {

                    if (!string.IsNullOrEmpty(value))
                    {
                        string time = DateTimeFormatInfo.CurrentInfo.TimeSeparator;
                        Result = TryParseDate(value, out result);
                        if (!Result && value.Contains(time))
                        {
                            TryParseTime(value, ref result, ref Result);
                        }
                    }
                }
                else
                {
                    // NoCurrentDateDefault gives a time-only match the date 1 January of year 1
                    // instead of today.
                    Result = !string.IsNullOrEmpty(value) && DateTime.TryParseExact(value, formats, CultureInfo.CurrentCulture, DateTimeStyles.NoCurrentDateDefault, out result);
                }

            // The out double is discarded; this call only checks that the parsed value can be
            // converted.
            if (Result && !FlxDateTime.TryToOADate(result, dates1904, out double _))
            {
                Result = false;
            }

            return Result;
		}


		/// <summary>
		/// Text that LooksLikeNumber accepts is never taken as a date, so input such as "1 234" or
		/// "1,5" stays a number even where DateTime.TryParse could read it.
		/// </summary>
		private static bool TryParseDate(string value, out DateTime result)
		{
            result = DateTime.MinValue;

			if (LooksLikeNumber(value)) return false;
                    
            return DateTime.TryParse(value, CultureInfo.CurrentCulture, DateTimeStyles.NoCurrentDateDefault, out result);
		}

		/// <summary>
		/// Returns true if the string only holds digits, whitespace and number separators, so it must be read as a number and not as a date.
		/// </summary>
		private static bool LooksLikeNumber(string value)
		{
			string NumberDecimalSeparator =  NumberFormatInfo.CurrentInfo.NumberDecimalSeparator;
			string NumberGroupSeparator  =  NumberFormatInfo.CurrentInfo.NumberGroupSeparator;
			// True when the culture's date separator is anything other than a dot; in that case a
			// dot cannot mark a date and counts as a number character.
			bool DateUsesDot = DateTimeFormatInfo.CurrentInfo.DateSeparator != ".";
			
			// Without a decimal separator, no text is classed as a number.
			if (string.IsNullOrEmpty(NumberDecimalSeparator)) return false;
			char SeparatorChar = NumberDecimalSeparator[0];
			char Separator2Char;
			if (string.IsNullOrEmpty(NumberGroupSeparator)) Separator2Char = '\0';
			else
				Separator2Char = NumberGroupSeparator[0];
			// Every character must be whitespace, a digit, the first character of the decimal or
			// group separator, a comma, or a dot where dots are not date separators. With "/" as
			// date separator, "1.5" counts as a number; with "." it does not, and it goes on to
			// date parsing. Empty text passes the loop and counts as a number.
			for (int i = 0; i < value.Length; i++)
			{
				char c = value[i];
				if (!char.IsWhiteSpace(c) && !char.IsDigit(c))
				{
					if (c == '.' && !DateUsesDot) return false; //test if this can be valid in the current culture at all.
					
					//SeparatorChar must be always valid for all cultures (e.g. 1 234.50 and 1,234,50 are valid). Separator2 might be '\0', so we can not use it here.
					if (c != Separator2Char && c != SeparatorChar && !(c=='.' && DateUsesDot) && c != ',')
					{
						return false;
					}
				}
			}

			return true;
		}

		/// <summary>
		/// Hand-written reader for h:m, h:m:s and m:s.f times, used when DateTime.TryParse rejects
		/// the text. Parts are split on the culture's time separator; hours must be an integer from
		/// 0 to 9999, and seconds a number from 0 up to but not including 10000. The time becomes a
		/// day fraction converted with FlxDateTime.FromOADate in the 1900 system, so "12:30" gives
		/// 0.5 + 30/1440 ≈ 0.5208. ok is set to true only on success and otherwise stays as the
		/// caller passed it.
		/// </summary>
		private static void TryParseTime(string value, ref DateTime result, ref bool ok)
		{
			string TimeSeparator = DateTimeFormatInfo.CurrentInfo.TimeSeparator;
			int i = value.IndexOf(TimeSeparator, StringComparison.Ordinal);
			// No separator, or one in first position, means there is no hour part.
			if (i <= 0) return;
			if (!TryParseTimeInteger(value.Substring(0, i), out long hours)) return;
			if (hours < 0 || hours >= 10000) return;
            string nextPart = value.Substring(i + 1);
			int j = nextPart.IndexOf(TimeSeparator, StringComparison.Ordinal);
			string minsStr = nextPart;
			double secs = 0;
			// A second separator splits minutes from seconds; empty seconds, as in "1:2:", count
			// as 0.
			if (j > 0)
			{
				minsStr = nextPart.Substring(0, j);
				if (!TryParseTimeDouble(nextPart.Substring(j+1), out secs)) return;
				if (secs < 0 || secs >= 10000) return;
			}

			bool ValidMins;
			long fullMinutesL = 0;
			double mins = 0;
			
			// When seconds are present the minutes must be a whole number; without seconds the
			// minutes may carry decimals.
			if (j > 0)
			{
				ValidMins = TryParseTimeInteger(minsStr, out fullMinutesL);
				mins = fullMinutesL;
			}
			else
			{
				ValidMins = TryParseTimeDouble(minsStr, out mins);

				// A decimal separator inside the minute text, neither first nor last, means the
				// text was minutes:seconds. With "." as decimal separator, "5:30.5" moves 30.5 to
				// seconds and 5 to minutes, which gives 5 minutes 30.5 seconds and no hours.
				int k = minsStr.IndexOf(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator, StringComparison.Ordinal);
                if (k > 0 && k < minsStr.Length - 1)
                {
                    secs = mins;
                    mins = hours;
                    hours = 0;
                }
			}

            // Minutes must be from 0 up to but not including 10000, and the whole time, counted in
            // hours, must stay below 10000.
            if (ValidMins && mins >= 0 && mins < 10000 && hours + mins/60.0 + secs/3600.0 < 10000)
			{
				ok = true;
                double oaTime = hours / 24.0 + (mins / 24.0 / 60.0) + (secs / 24.0 / 3600.0);
				result = FlxDateTime.FromOADate(oaTime, false);
			}
		}

		/// <summary>
		/// Rejects numbers of three or more characters that start with a zero, such as "012", while
		/// "05" passes; the rest is an invariant-culture long parse.
		/// </summary>
		private static bool TryParseTimeInteger(string value, out long result)
		{
            result = 0;
			if (value.Length > 2 && value[0] == '0') return false;
			return TestTake(value, out result);
		}

		/// <summary>
		/// Empty text gives 0 and succeeds. Text that starts with the decimal separator fails, and
		/// so does a leading zero when the separator sits beyond the third character; other text
		/// gets the full number recognition of AsNumberValue in the current culture.
		/// </summary>
		private static bool TryParseTimeDouble(string value, out double result)
		{
            result = 0;
			if (string.IsNullOrEmpty(value)) return true; //if there's no seconds, they can default to 0.
			int i = value.IndexOf(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator, StringComparison.Ordinal);
			if (i == 0 || i > 2 && value[0] == '0') return false;
			return AsNumberValue(value, CultureInfo.CurrentCulture, out result);
		}
		#endregion

#region Convert
		/// <summary>
		/// Turns an OLE Automation currency value, a 64-bit integer holding the amount times 10000,
		/// into a boxed decimal: 12345 becomes 1.2345.
		/// </summary>
		internal static object ResetTimer([Keep]long p)
		{
			return decimal.FromOACurrency(p);
		}

        /// <summary>
        /// NumberStyles.Any with the invariant culture accepts signs, whitespace, parentheses,
        /// exponents, the invariant currency symbol and ',' or '.' separators; a nonzero fraction
        /// fails.
        /// </summary>
        internal static bool ImplicitGrant(string value, out int result)
        {
            return int.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture, out result);
        }

        /// <summary>
        /// Same rules as ImplicitGrant, but for 64-bit values; the time parser uses it for hours
        /// and whole minutes.
        /// </summary>
        internal static bool TestTake(string value, out long result)
        {
            return long.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture, out result);
        }

        /// <summary>
        /// Parses hexadecimal digits without a "0x" prefix, so "1F" gives 31; invalid text throws
        /// instead of returning false.
        /// </summary>
        internal static int CharArray(string value)
        {
            return int.Parse(value, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// True only when value is DBNull.Value; a plain null gives false.
        /// </summary>
        internal static bool WriteAclRoles(object value)
        {
            return Convert.IsDBNull(value);
        }
#endregion

        /// <summary>
        /// Reads a whole file into memory, opening it read-only while other processes may keep
        /// reading and writing it. The buffer is sized from the file length at open time and filled
        /// by Sh.Read.
        /// </summary>
        internal static byte[] HandleProvider(string fileName)
        {
			using (var st = new System.IO.FileStream(fileName, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite))
			{
				var buf = new byte[st.Length];
				Sh.Read(st, buf, 0, (int)st.Length);
				return buf;
			}
		}

    }

    /// <summary>
    /// A struct to hold info about an string to be validated as a time, date, currency, percent or number.
    /// </summary>
    internal struct RequestType
    {
        /// <summary>
        /// Set when a leading or trailing '%' was removed; DatePartial then divides the parsed
        /// value by 100.
        /// </summary>
        internal bool CaseBlocks;
        /// <summary>
        /// Set when DetectCurrency removed a currency symbol.
        /// </summary>
        internal bool DoNotChange;
        /// <summary>
        /// Set when the text was wrapped in parentheses that mark a negative number; DatePartial
        /// negates the parsed value.
        /// </summary>
        internal bool Disposed;
        /// <summary>
        /// Set when an 'E' or 'e' appears after the first character, as in "2E2".
        /// </summary>
        internal bool TokenString;

        /// <summary>
        /// Runs the detectors in a fixed order, each working on the output of the one before:
        /// parentheses, percent, currency, then the space after a minus sign. Parentheses come
        /// first so that inner decorations, as in "($5)" with "$" as currency symbol or "(12%)",
        /// are still seen by the later steps. cleanValue is the text left for the number parse.
        /// </summary>
        internal RequestType(string value, CultureInfo culture, out string cleanValue)
        {
            CaseBlocks = false;
            DoNotChange = false;
            Disposed = false;
            TokenString = false;
            // Computed on the raw text; an 'E' at position 0 does not count.
            TokenString = value.ToUpperInvariant().IndexOf('E') > 0; //e1, e+2, 2E2, E... etc all create invalid dates.
            DetectParentheses(value, culture.NumberFormat, out cleanValue);
            string input = cleanValue;
            DetectPercent(input, out cleanValue);
            input = cleanValue;
            DetectCurrency(input, culture.NumberFormat, out cleanValue);
            input = cleanValue;
            RemoveSpaceAfterSign(input, culture.NumberFormat.NegativeSign, out cleanValue);
        }

        /// <summary>
        /// Turns "- 12" into "-12" by removing whitespace between a leading negative sign and the
        /// rest; other text is returned unchanged.
        /// </summary>
        private static void RemoveSpaceAfterSign(string value, string negativeSign, out string result)
        {
            if (value.StartsWith(negativeSign, StringComparison.Ordinal))
            {
                string val = value.Remove(0, negativeSign.Length);
                if (val.Length > 0 && char.IsWhiteSpace(val[0]))
                {
                    result = negativeSign + val.Trim();
                    return;
                }
            }
            result = value;
        }

        /// <summary>
        /// Treats "(...)" as a negative number only when the inside starts with a digit, the
        /// currency symbol, '%' or the decimal separator. So "(12)" becomes "12" with Disposed set,
        /// while "(abc)" and "()" are returned trimmed but keep their parentheses.
        /// </summary>
        private void DetectParentheses(string value, NumberFormatInfo format, out string result)
        {
            Disposed = false;
            string val = value.Trim();
            if (val.StartsWith("(", StringComparison.Ordinal) && val.EndsWith(")", StringComparison.Ordinal))
            {
                result = val.Substring(1, val.Length - 2).Trim();
                if (result.Length > 0)
                {
                    if (char.IsDigit(result[0]) || result.StartsWith(format.CurrencySymbol, StringComparison.Ordinal) || result[0] == '%' || result.StartsWith(format.NumberDecimalSeparator, StringComparison.Ordinal))
                    {
                        Disposed = true;
                        return;
                    }
                }
            }

            result = val;
        }

        /// <summary>
        /// Detects percents at the end or start of a string, setting the percent flag.
        /// </summary>
        /// <param name="value">String to check.</param>
        /// <param name="result">String without the percent sign.</param>
        private void DetectPercent(string value, out string result)
        {
            // Only one sign is removed: from the start if present, otherwise from the end. Text
            // without '%' comes back untrimmed.
            string val = value.Trim();
            if (val.StartsWith("%", StringComparison.Ordinal))
            {
                CaseBlocks = true;
                result = val.Substring(1);
                return;
            }
            if (val.EndsWith("%", StringComparison.Ordinal))
            {
                CaseBlocks = true;
                result = val.Substring(0, val.Length - 1);
                return;
            }

            result = value;
            CaseBlocks = false;
        }


        /// <summary>
        /// Detects Currency symbols, and removes them from the input to validate.
        /// </summary>
        /// <param name="value">String to check.</param>
        /// <param name="format">Number format with the currency symbol.</param>
        /// <param name="result">String without the currency symbol.</param>
        private void DetectCurrency(string value, NumberFormatInfo format, out string result)
        {
            // The symbol is removed in only two places: near the start, when only '-' or '('
            // characters come before it, or near the end for cultures whose positive currency
            // pattern puts the symbol after the number. Anywhere else the text is left as it is,
            // and the number parse decides.
            DoNotChange = false;
            result = value;

            if (format.CurrencySymbol == null) return;
            string val = value.Trim();

            // Only the first occurrence of the symbol is considered.
            int i = val.IndexOf(format.CurrencySymbol, StringComparison.Ordinal);
            if (i >= 0)
            {
                // With "$" as symbol, "-$45" finds it at position 1 after a lone '-', so it is
                // removed to give "-45".
                if (i < 3) //"($56)", "- & 45"
                {
                    bool ok = true;
                    for (int j = 0; j < i; j++)
                    {
                        if (val[j] != '-' && val[j] != '(')
                        {
                            ok = false;
                            break;
                        }
                    }
                    if (ok)
                    {
                        DoNotChange = true;
                        result = value.Remove(i, format.CurrencySymbol.Length).Trim();
                        return;
                    }
                }

                // With "$" and pattern 1, "45$" has the symbol at position 2, past the limit 3 - 3
                // - 1 = -1, and becomes "45".
                if (i > (value.Length - 3 - format.CurrencySymbol.Length)) //This should filter invalid positions for $, e.g. 6nd5$  
                {
                    // Patterns 1 and 3 are the "n$" and "n $" positive layouts; after the symbol
                    // only '-' or ')' may follow.
                    if (format.CurrencyPositivePattern == 1 || format.CurrencyPositivePattern == 3)
                    {
                        bool ok = true;
                        for (int j = i + format.CurrencySymbol.Length; j < val.Length; j++)
                        {
                            if (val[j] != '-' && val[j] != ')')
                            {
                                ok = false;
                                break;
                            }
                        }
                        if (ok)
                        {
                            DoNotChange = true;
                            result = value.Remove(i, format.CurrencySymbol.Length).Trim();
                            return;
                        }
                    }
                }
            }
        }
    }
}

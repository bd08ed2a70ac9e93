/*
 * Utility routines shared by the core: re-encoding image bytes as PNG, enum lookups, an MD5 digest
 * copied into a fixed-size buffer, and culture-aware number and date parsing. Number parsing runs
 * the text through EnumParser to strip parentheses, percent and currency, parses the remainder,
 * then applies the recorded sign and scale and checks group separators. Date parsing first refuses
 * text that looks numeric, falls back to an hours:minutes[:seconds] reader when the time separator
 * is present, and keeps only results that convert to a spreadsheet date serial. The remaining
 * members wrap invariant-culture integer parsing, DBNull checks and reading a whole file.
 */
using System;
using System.Globalization;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using FlexCel.Render;
namespace FlexCel.Core
{
	#region Internal Classes

	internal static class PathIsEmpty
	{
		/// <summary>
		/// Kept per thread, so one thread's failure doesn't change how other threads hash.
		/// </summary>
		[ThreadStatic]
		private static bool MD5Failed;

		public static byte[] Test2x1x2(byte[] ImageData, out TXlsImgType ImageType)
		{
			using (MemoryStream src = new MemoryStream(ImageData))
			using (MemoryStream bmpData = new MemoryStream())
			{
				using (TUIImage srcImage = TUIImage.FromStream(src))
				{
					// ImageType receives the type Save reports, which the caller uses to tell what
					// the returned bytes hold.
					ImageType = srcImage.Save(bmpData, TXlsImgType.Png);
					return bmpData.ToArray();
				}
			}
		}

		public static Array TryInsertData(Type EnumType)
		{
			return Enum.GetValues(EnumType);
		}

		public static string FatalFormat(Type EnumType, object Value)
		{
			string retval = Enum.GetName(EnumType, Value);
			// Enum.GetName returns null when Value matches no named member, which is reported as
			// an internal error.
			if (retval == null) FlxMessages.ThrowException(FlxErr.ErrInternal);
			return retval;
		}

		public static string Session
		{
			get{return Environment.NewLine;}
		}

		#region Cryptography
		[Keep]
		private static byte[] GetInternalMD5Hash(byte[] Data)
		{
			using (CSharp718 hash = DoNext.NewOid("MD5"))
			{
				return hash.ComRelease(Data);
			}
		}

		//The idea is to have the method that actually does the MD5 not referenced at all, so it does not get JITted until we actually need it.
		private static byte[] GetMD5Hash([Keep] byte[] Data)
		{
			return  GetInternalMD5Hash(Data);
		}

		public static byte[] Different(byte[] Data, int ResultLength, int Offset)
		{
			byte[] Digest = null; 
			if (!MD5Failed)
			{
				try 
				{
					Digest = GetMD5Hash(Data);
					}
				catch (Exception) // This can be TypeLoadException or MissingMethodException depending on the runtime.
				{
					MD5Failed = true;
				}
			}

			if (MD5Failed)
			{
				Digest = GetInternalMD5Hash(Data);
			}

			// ResultLength must leave room for the whole digest after Offset, or CopyTo throws;
			// bytes outside the copied range stay 0.
			byte[] Password = new byte[ResultLength];
			Digest.CopyTo(Password, Offset);
			return Password;
		}
		#endregion Cryptography

		#region Numbers, strings and Dates
		public static bool ExtraMetaData(string Value, CultureInfo Culture, out double Result)
		{
			EnumParser Parser1;
			return EncodeDecode(Value, Culture, out Result, out Parser1);

		}

		private static bool TryParseNumber(string Value, out double Result, CultureInfo Culture)
		{
			return double.TryParse(Value, NumberStyles.Number | NumberStyles.AllowParentheses | NumberStyles.AllowExponent, Culture, out Result);
		}

		public static bool EncodeDecode(string Text, CultureInfo Culture, out double Result, out EnumParser Parser)
		{
			string Value;
			Parser = new EnumParser(Text, Culture, out Value);
			// With en-US, "(12.5%)" loses its parentheses and percent sign, parses as 12.5, is
			// divided by 100 for the percent and negated for the parentheses, giving -0.125.
			bool ret = TryParseNumber(Value, out Result, Culture);
			if (ret && Parser.BigInt) Result = Result / 100;
			if (ret && Parser.SignOutFunc) Result = -Result;
			// Group separators are checked on the original text, because EnumParser keeps them and
			// the parse accepts them anywhere.
			if (ret && !HasValidGroupSeparators(Text, Culture)) ret = false;
			return ret;
		}

		/// <summary>
		/// After each group separator at least three characters must follow before the next
		/// separator or the end; the part before the first separator is not checked. "1,234,567"
		/// passes; "1,23" fails.
		/// </summary>
		private static bool HasValidGroupSeparators(string Value, CultureInfo Culture)
		{
			if (string.IsNullOrEmpty(Value)) return true;

			string s = Value.Trim();
			string GroupSep = Culture.NumberFormat.NumberGroupSeparator;
			int pos = 0;
			while (true)
			{
				int i = s.IndexOf(GroupSep, pos, StringComparison.Ordinal);
				if (i < 0) i = s.Length;
				if (pos > 0 && i - pos < 3) return false;
				if (i >= s.Length) return true;
				pos = i + 1;
			}
		}

		public static bool SeqReturnsASeq(string Value, bool Dates1904, out DateTime Result)
		{
			return GetFullTree(Value, null, Dates1904, out Result);
		}

		public static bool GetFullTree(string Value, string[] Formats, bool Dates1904, out DateTime Result)
		{
			Result = DateTime.MinValue;
			bool ret = false;
			double objDate;

			// Without formats the text is read freely; with formats it must match one exactly, in
			// the current culture.
			if (Formats == null)
			{
				if (!string.IsNullOrEmpty(Value))
				{
					string TimeSep = DateTimeFormatInfo.CurrentInfo.TimeSeparator;
					ret = TryParseDate(Value, out Result);
					if (!ret && Value.Contains(TimeSep)) TryParseTime(Value, ref Result, ref ret);
				}
			}
			else
			{
				ret = !string.IsNullOrEmpty(Value) && DateTime.TryParseExact(Value, Formats, CultureInfo.CurrentCulture, DateTimeStyles.NoCurrentDateDefault, out Result);
			}

			// A parsed date that cannot become a date serial under the chosen 1900 or 1904 system
			// counts as a failure.
			if (ret && !FlxDateTime.TryToOADate(Result, Dates1904, out objDate)) ret = false;
			return ret;
		}

		private static bool TryParseDate(string Value, out DateTime Result)
		{
			Result = DateTime.MinValue;
			if (LooksLikeNumber(Value)) return false;
			// NoCurrentDateDefault makes time-only text fall on 1 January of year 1 instead of
			// today.
			return DateTime.TryParse(Value, CultureInfo.CurrentCulture, DateTimeStyles.NoCurrentDateDefault, out Result);
		}

		private static bool LooksLikeNumber(string Value)
		{
			string decimalDel = NumberFormatInfo.CurrentInfo.NumberDecimalSeparator;
			string groupDel = NumberFormatInfo.CurrentInfo.NumberGroupSeparator;
			// When the date separator is '.', any '.' rules out a number, so "1.2.2020" can still
			// be read as a date.
			bool noPointDateSeparator = DateTimeFormatInfo.CurrentInfo.DateSeparator != ".";

			if (string.IsNullOrEmpty(decimalDel)) return false; 

			char decimalChar = decimalDel[0];
			char grouplChar;
			if (string.IsNullOrEmpty(groupDel)) grouplChar = '\0';
			else grouplChar = groupDel[0];

			for (int i = 0; i < Value.Length; i++)
			{
				char c = Value[i];

				if (!char.IsWhiteSpace(c) && !char.IsDigit(c))
				{
					if (c == '.' && !noPointDateSeparator) return false;
					// Every non-space character must be a digit, the group or decimal separator's
					// first character, a comma, or a '.' when the date separator isn't '.'. In
					// en-US "1,234.5" looks like a number and "1/2" does not.
					if (c != grouplChar && c != decimalChar && !(c == '.' & noPointDateSeparator) && c != ',') return false;
				}
			}

			return true;
		}

		private static void TryParseTime(string Value, ref DateTime Result, ref bool Ok)
		{
			string TimeSep = DateTimeFormatInfo.CurrentInfo.TimeSeparator;
			int pIndex = Value.IndexOf(TimeSep, StringComparison.Ordinal);
			if (pIndex > 0)
			{
				long h;
				if (!TryParseTimeInt(Value.Substring(0, pIndex), out h)) return;
				// Hours must parse and lie in 0..9999; the sign that NumberStyles.Any lets through
				// is rejected here.
				if (h >= 0 && h < 10000)
				{
					string rest = Value.Substring(pIndex + 1);
					int pIndex2 = rest.IndexOf(TimeSep, StringComparison.Ordinal);
					string minstr = rest;
					double s = 0;

					// A second separator splits the rest into minutes and seconds; without it the
					// whole rest is the minutes field.
					if (pIndex2 > 0)
					{
						minstr = rest.Substring(0, pIndex2);
						if (!TryParseSeconds(rest.Substring(pIndex2 + 1), out s)) return;
						if (s < 0 || s >= 10000) return;
					}

					bool ok = true;

					long m = 0;
					double secsNow = 0;
					if (pIndex2 > 0)
					{
						ok = TryParseTimeInt(minstr, out m);
						secsNow = m;
					}
					else
					{
						ok = TryParseSeconds(minstr, out secsNow);
						int cIndex = minstr.IndexOf(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator, StringComparison.Ordinal);
						// A decimal separator inside the minutes field switches to
						// minutes:seconds. "5:12.5" becomes 0 h, 5 min, 12.5 s, while "1:30" stays
						// 1 h 30 min.
						if (cIndex > 0 && cIndex < minstr.Length - 1)
						{
							s = secsNow;
							secsNow = h;
							h = 0;
						}
					}
					if (ok && secsNow >= 0 && secsNow < 10000 && (h + secsNow / 60) + (s / 3600) < 10000)
					{
						Ok = true;
						// The fraction of a day is built from the parts: "1:30" gives 1/24 +
						// 30/1440 = 0.0625.
						double dateNow2 = h / 24.0 + secsNow / 24.0 / 60.0 + s / 24.0 / 3600.0;
						Result = FlxDateTime.FromOADate(dateNow2, false);
					}
				}

			}
		}

		private static bool TryParseTimeInt(string Value, out long Result)
		{
			Result = 0;
			// Fields longer than two characters may not start with '0', so "012" is rejected while
			// "01" is accepted.
			if (Value.Length > 2 && Value[0] == '0') return false;			
			return UnscalePoint(Value, out Result);
		}

		private static bool TryParseSeconds(string Value, out double Result)
		{
			// An empty seconds field, as in "1:30:", counts as 0.
			if (string.IsNullOrEmpty(Value))
			{
				Result = 0;
				return true;
			}

			int MaxLen = Value.IndexOf(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator, StringComparison.Ordinal);
			// Seconds may not start with the decimal separator, and an integer part longer than
			// two digits may not start with '0'.
			if (MaxLen == 0 || (MaxLen > 2 && Value[0] == '0'))
			{
				Result = 0;
				return false;
			}

			return ExtraMetaData(Value, CultureInfo.CurrentCulture, out Result);
		}
		#endregion

		internal static object ComputeCtor([Keep] long p)
		{
			// The value is read as currency scaled by 10000, so 12345 gives 1.2345.
			return decimal.FromOACurrency(p);
		}

		internal static bool ExpandNodes(string Value, out int Result)
		{
			// NumberStyles.Any with the invariant culture accepts signs, thousands separators,
			// parentheses and exponents, not just plain digits.
			return int.TryParse(Value, NumberStyles.Any, CultureInfo.InvariantCulture, out Result);
		}

		internal static bool UnscalePoint(string Value, out long Result)
		{
			return long.TryParse(Value, NumberStyles.Any, CultureInfo.InvariantCulture, out Result);
		}

		internal static int IsMatch(string Value)
		{
			// Reads hex digits without a prefix and throws when the text is not valid hex; "1F"
			// gives 31 and "FFFFFFFF" gives -1.
			return int.Parse(Value, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
		}

		internal static bool Measure(object Value)
		{
			return Convert.IsDBNull(Value);
		}

		internal static byte[] CommitNext(string FileName)
		{
			// FileShare.ReadWrite lets the file be opened while another handle is writing to it.
			using (FileStream iStream = new FileStream(FileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
			{
				// The buffer is sized from the stream length at open time, and the int cast limits
				// a read to files below 2 GB.
				byte[] ret = new byte[iStream.Length];
				Sh.Read(iStream, ret, 0, (int)iStream.Length);
				return ret;
			}
		}
	}
	#endregion

}

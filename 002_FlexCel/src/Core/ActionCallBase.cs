/*
 * Static helpers that re-encode image bytes as PNG, hash bytes into a sized buffer and parse
 * numbers, dates and durations. Number text goes from ConvertToArray to ModeKindTest. ModeKindTest
 * lets EnumParser strip markers, parses with Unauthorized and checks digit grouping with
 * CloseNamespace. Date text goes through FindPreferred, where TestPassives refuses number-like
 * text before DateTime.TryParse. PlusTest then tries hours:minutes[:seconds], reading the parts
 * with ServicesFor and TestGreenInfo, which reuses the number path. The per-thread Inner flag is
 * the only shared state.
 */
using System;
using System.Reflection.Emit;
using System.Linq;
using FlexCel.Core;
using System.IO;
using System.Data;
using System.Globalization;

namespace FlexCel.Core
{
	internal static class ActionCallBase
	{
		/// <summary>
		/// False in each new thread; once a hash attempt in Register0 fails, it stays set for the
		/// rest of that thread's life.
		/// </summary>
		[ThreadStatic]
		private static bool Inner;

		/// <summary>
		/// Decodes the bytes as an image and saves it again as PNG; FormattingType gets the value
		/// Save returns. ToArray runs inside the using blocks, before the streams are disposed.
		/// </summary>
		public static byte[] InitKeyAsync(byte[] PhysicalPaths, out TXlsImgType FormattingType)
		{
			using (MemoryStream ms = new MemoryStream(PhysicalPaths))
			{
				using (MemoryStream ms2 = new MemoryStream())
				{
					using (TUIImage img = TUIImage.FromStream(ms))
					{
						FormattingType = img.Save(ms2, TXlsImgType.Png);
						return ms2.ToArray();
					}
				}
			}
		}

		public static Array IsAliasUsed(Type OnSerializing)
		{
			return Enum.GetValues(OnSerializing);
		}

		public static string TestJSMode(Type TargetIdentity, object LOGOUT)
		{
			return Enum.GetName(TargetIdentity, LOGOUT);
		}

		public static string FireTimestamp
		{
			get
			{
				return Environment.NewLine;
			}
		}

		private static byte[] SiteNameStatic(byte[] HasBody)
		{
			byte[] result = null;
			using (CSharp718 bt = DoNext.NewOid("MD5"))
			{
				result = bt.ComRelease(HasBody);
			}
			return result;
		}

		private static byte[] HasRules(byte[] Counter9)
		{
			return SiteNameStatic(Counter9);
		}


		/// <summary>
		/// Returns a zero-filled array of Logging bytes with the hash of CorType copied in at index
		/// Geometry, so Logging must be at least Geometry plus the digest length or Array.Copy
		/// throws. Example: a 16-byte digest with Logging 20 and Geometry 4 gives four zero bytes
		/// followed by the digest.
		/// </summary>
		public static byte[] Register0(byte[] CorType, int Logging, int Geometry)
		{
			byte[] tm = null; 
			if (!Inner)
			{
				try
				{
					tm = HasRules(CorType);
				}
				catch (Exception)
				{
					Inner = true;
				}
			}

			if (Inner)
			{
				tm = SiteNameStatic(CorType); 
			}

			byte[] result = new byte[Logging];
			Array.Copy(tm, 0, result, Geometry, tm.Length);
			return result;

		}

		public static bool ConvertToArray(string WriteLog, CultureInfo LeftExpression, out double DateRangeType)
		{
			EnumParser mock;
			return ModeKindTest(WriteLog, LeftExpression, out DateRangeType, out mock);
		}

		/// <summary>
		/// Allows a sign on either side, parentheses, thousands separators, a decimal point, an
		/// exponent and surrounding white space, but no currency symbol; in en-US "1,234.5-" gives
		/// -1234.5.
		/// </summary>
		private static bool Unauthorized(string IsTryCast, out double KindName, CultureInfo TotalBytesSent)
		{
			return Double.TryParse(IsTryCast,
				NumberStyles.AllowDecimalPoint |
				NumberStyles.AllowExponent |
				NumberStyles.AllowLeadingSign |
				NumberStyles.AllowLeadingWhite |
				NumberStyles.AllowParentheses |
				NumberStyles.AllowThousands |
				NumberStyles.AllowTrailingSign |
				NumberStyles.AllowTrailingWhite,
				TotalBytesSent, out KindName);
		}

		/// <summary>
		/// Percent and negative markers found by EnumParser are applied after parsing. Example:
		/// "50%" gives 0.5 and "(3)" may give -3. Number text that passes TryParse can still be
		/// rejected by the group-separator check below.
		/// </summary>
		public static bool ModeKindTest(string UseProperties, CultureInfo CastTypeToken, out double AlwaysVisible, out EnumParser CheckpointTag)
		{
			string LoggerKey;
			CheckpointTag = new EnumParser(UseProperties, CastTypeToken, out LoggerKey);
			bool ok = Unauthorized(LoggerKey, out AlwaysVisible, CastTypeToken);
			if (ok && CheckpointTag.Rotation ) AlwaysVisible/=100;
			if (ok && CheckpointTag.BlockList) AlwaysVisible = -AlwaysVisible;

			// The grouping check runs on the original text rather than on LoggerKey, and only
			// after a successful parse.
			if (ok && !CloseNamespace(UseProperties, CastTypeToken))
				ok = false;

			return ok;
		}

		/// <summary>
		/// False when a group that follows a separator has fewer than three characters before the
		/// next separator or the end; longer groups pass. Example with ",": "1,234" passes and
		/// "1,23" fails. Null or empty text passes.
		/// </summary>
		private static bool CloseNamespace(string Changing, CultureInfo RunCount)
		{
			if (string.IsNullOrEmpty(Changing)) return true;
			Changing = Changing.Trim();
			string GroupSeparator = RunCount.NumberFormat.NumberGroupSeparator;
			int startIndex = 0;
			while (true)
			{
				int nextTok = Changing.IndexOf(GroupSeparator, startIndex, StringComparison.Ordinal);
				if (nextTok < 0) nextTok = Changing.Length;

				if (startIndex > 0  && nextTok - startIndex < 3) return false;

				if (nextTok >= Changing.Length) return true;
				startIndex = nextTok + 1;
			}
		}

		public static bool ContinueReply(string Fields, bool ElementNames, out DateTime OptionValue)
		{
			return FindPreferred(Fields, null, ElementNames, out OptionValue);
		}

		/// <summary>
		/// Without formats, the text is parsed freely, and then as a duration if it holds the time
		/// separator; with formats, only an exact current-culture match counts. Either way
		/// FlxDateTime.TryToOADate must also succeed, or false is returned.
		/// </summary>
		public static bool FindPreferred(string BaseCodec, string[] PresetBorder, bool TitleCaps, out DateTime PageCount)
		{
			PageCount = DateTime.MinValue;
			bool isValid = false;
			if (PresetBorder == null)
			{
				if (!string.IsNullOrEmpty(BaseCodec))
				{
					string TimeSeparator = DateTimeFormatInfo.CurrentInfo.TimeSeparator;
					isValid = TestPassives(BaseCodec, out PageCount);
					if (!isValid && BaseCodec.Contains(TimeSeparator))
					{
						PlusTest(BaseCodec, ref PageCount, ref isValid);
					}
				}
			}
			else
			{
				isValid = (!(string.IsNullOrEmpty(BaseCodec))) &&
					DateTime.TryParseExact(BaseCodec, PresetBorder, CultureInfo.CurrentCulture, DateTimeStyles.NoCurrentDateDefault, out PageCount);
			}

			double toOA;
			if (isValid && !FlxDateTime.TryToOADate(PageCount, TitleCaps, out toOA)) isValid = false;

			return isValid;
		}

		private static bool TestPassives(string Occupied, out DateTime CompletionTime)
		{
			CompletionTime = DateTime.MinValue;
			if (OnToolRemoved(Occupied)) return false;
			return DateTime.TryParse(Occupied, CultureInfo.CurrentCulture, DateTimeStyles.NoCurrentDateDefault, out CompletionTime);
		}

		/// <summary>
		/// True when every character is white space, a digit, a comma, a dot, or the first
		/// character of the current group or decimal separator. If the date separator is ".", any
		/// dot gives false. Empty text gives true.
		/// </summary>
		private static bool OnToolRemoved(string StartTag)
		{
			string DecimalSeparator = NumberFormatInfo.CurrentInfo.NumberDecimalSeparator;
			string GroupSeparator = NumberFormatInfo.CurrentInfo.NumberGroupSeparator;
			bool dot = DateTimeFormatInfo.CurrentInfo.DateSeparator != ".";

			if (string.IsNullOrEmpty(DecimalSeparator)) return false;

			char dec = DecimalSeparator[0];
			char group;
			if (string.IsNullOrEmpty(GroupSeparator)) group = '\0';
			else group = GroupSeparator[0];

			for (int i = 0; i < StartTag.Length; i++)
			{
				char c = StartTag[i];
				if (Char.IsWhiteSpace(c) || Char.IsDigit(c)) continue;
				if (c == '.' && !dot) return false;
				if (c == group) continue;
				if (c == dec) continue;
				if (c == '.' && dot) continue;
				if (c == ',') continue;

				return false;
			}

			return true;
		}

		/// <summary>
		/// Reads hours:minutes[:seconds] as a day fraction and sets Dialect only on success.
		/// Example with ":": "25:30" gives 25/24 + 30/1440 = 1.0625. Each part, and the total in
		/// hours, must be below 10000.
		/// </summary>
		private static void PlusTest(string MessageFactory, ref DateTime ConfigLock, ref bool Dialect)
		{
			string TimeSeparator = DateTimeFormatInfo.CurrentInfo.TimeSeparator;

			int pos = MessageFactory.IndexOf(TimeSeparator, StringComparison.Ordinal);
			if (pos > 0)
			{
				long hours;
				if (!ServicesFor(MessageFactory.Substring(0, pos), out hours)) return;
				if ((hours >= 0) && (hours < 10000))
				{
					string second = MessageFactory.Substring(pos + 1);
					int pos2 = second.IndexOf(TimeSeparator, StringComparison.Ordinal);
					string mi = second; double secs = 0;
					if (pos2 > 0)
					{
						mi = second.Substring(0, pos2);
						if (!TestGreenInfo(second.Substring(pos2 + 1), out secs)) return;
						if ((secs < 0) || (secs >= 10000)) return;
					}

					bool ok = true;
					long minutesA = 0;
					double minutes = 0.0;
					if (pos2 > 0)
					{
						ok = ServicesFor(mi, out minutesA);
						minutes = minutesA;
					}
					else
					{
						ok = TestGreenInfo(mi, out minutes);

						//Check whether there was a decimal in a number that is not the whole number. we need to shift everithing. We don't do that if 
						//someone enters a dot and there are no decimals.
						int dotPos = mi.IndexOf(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator, StringComparison.Ordinal);
						// With "." as the decimal separator, "5:30.5" becomes 0 hours, 5 minutes
						// and 30.5 seconds, while "5:30." keeps 30 minutes because the separator
						// is the last character.
						if (dotPos > 0 && dotPos < mi.Length - 1)
						{
							secs = minutes;
							minutes = hours;
							hours = 0;
						}
					}

					if (ok && (minutes >= 0) && (minutes < 10000) && ((hours + (minutes / 60.0) + (secs / 3600.0)) < 10000))
					{
						Dialect = true;
						double oaTime = ((double)hours) / 24 + (((double)minutes) / 24 / 60) + ((double)secs / 24 / 3600);
						ConfigLock = FlxDateTime.FromOADate(oaTime, false);
					}
				}
			}
		}

		/// <summary>
		/// Leading zeros are refused only when the text is longer than two characters: "07" passes
		/// and "007" fails.
		/// </summary>
		private static bool ServicesFor(string Profile, out long AttemptedValue)
		{
			AttemptedValue = 0;
			if ((Profile.Length > 2) && (Profile[0] == '0'))
				return false;

			return ReadTypeID(Profile, out AttemptedValue);
		}

		private static bool TestGreenInfo(string RootClass, out double MergeLayerDown)
		{
			// An empty part counts as zero, so "5:" reads as 5 hours and 0 minutes.
			if (string.IsNullOrEmpty(RootClass))
			{
				MergeLayerDown = 0;
				return true;
			}

			int ds = RootClass.IndexOf(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator, StringComparison.Ordinal);
			// Refuses ".5", and refuses "012.5" because it has a leading zero with the separator
			// past index 2; "0.5" and "01.5" are allowed.
			if (ds == 0 || (ds > 2 && RootClass[0] == '0'))
			{
				MergeLayerDown = 0;
				return false;
			}

			return ConvertToArray(RootClass, CultureInfo.CurrentCulture, out MergeLayerDown);
		}

		internal static object OnCompleted(long IsConditional)
		{
			// The input is an OLE Automation currency integer scaled by 10000, so 12345 gives
			// 1.2345.
			return decimal.FromOACurrency(IsConditional);
		}

		internal static bool IsDeleteRight(string FinallyBlock, out int Postfixes)
		{
			return int.TryParse(FinallyBlock, NumberStyles.Any, CultureInfo.InvariantCulture, out Postfixes);
		}

		internal static bool ReadTypeID(string Firstname, out long PingWindow)
		{
			return long.TryParse(Firstname, NumberStyles.Any, CultureInfo.InvariantCulture, out PingWindow);
		}

		internal static int IsNullOrBlank(string Contacts)
		{
			// Takes hex digits without a prefix, so "ff" gives 255; text that does not parse
			// throws instead of returning false.
			return int.Parse(Contacts, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
		}

		internal static bool ClearValues(object APIToken)
		{
			return Convert.IsDBNull(APIToken);
		}

		internal static byte[] AsUInt32(string IfRange)
		{
			// FileShare.ReadWrite lets the file be read while other handles have it open for
			// reading or writing.
			using (FileStream fs = new FileStream(IfRange, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
			{
				byte[] data = new byte[fs.Length];
				Sh.Read(fs, data, 0, (int)fs.Length);
				return data;
			}
		}

	}
}

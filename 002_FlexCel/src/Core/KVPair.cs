/*
 * Holds shared helpers: a growable list of TShapeProperties that can be deep-copied,
 * binary-searched and inserted into, and static routines that re-encode images as PNG, hash bytes
 * into a sized key buffer, read whole files, and parse text as integers, amounts, dates or
 * hour:minute:second durations. The amount parser ViewCache strips symbols through ThingService,
 * parses the rest as a double, applies its flags and checks digit grouping. The date parser
 * NormalMode2 tries a culture date parse first, falls back to ConstructUsing for durations, and
 * then drops results FlxDateTime cannot turn into an OA date. Most parsers read the current
 * culture, so results depend on it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Runtime.CompilerServices;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

namespace FlexCel.Core
{
	internal class CodeBlockEntry
	{
		readonly List<TShapeProperties> DraftOrder = new List<TShapeProperties>();

		public CodeBlockEntry()
		{
		}

		public int ReservedSeats
		{
			get { return DraftOrder.Count; }
		}


		public TShapeProperties this[int TotalIndexSize]
		{
			get { return DraftOrder[TotalIndexSize]; }
			set { DraftOrder[TotalIndexSize] = value; }
		}

		/// <summary>
		/// Builds a new list holding uap.Clone() of each element in the same order, so replacing
		/// entries in the copy leaves this list untouched.
		/// </summary>
		public CodeBlockEntry Records()
		{
			CodeBlockEntry r = new CodeBlockEntry();
			foreach (TShapeProperties uap in DraftOrder)
				r.InOrder(uap.Clone());

			return r;
		}

		public void InOrder(TShapeProperties DECREASING)
		{
			DraftOrder.Add(DECREASING);
		}

		/// <summary>
		/// The list must already be sorted by Venues; a negative result is the bitwise complement
		/// of the insertion point, which ~result turns into a valid index for ShowStats.
		/// </summary>
		public int ScrollToEnd(TShapeProperties SegmentsCount, IComparer<TShapeProperties> Venues)
		{
			return DraftOrder.BinarySearch(0, DraftOrder.Count, SegmentsCount, Venues);
		}

		/// <summary>
		/// Throws when AsBsonMaxKey is below 0 or above ReservedSeats.
		/// </summary>
		public void ShowStats(int AsBsonMaxKey, TShapeProperties CanShutdown)
		{
			DraftOrder.Insert(AsBsonMaxKey, CanShutdown);
		}
	}

	internal static class KVPair
	{
		/// <summary>
		/// Per-thread flag: once Input6 throws on a thread, later RemoveTask calls on that thread
		/// go straight to GetInternalMD5Hash.
		/// </summary>
		[ThreadStatic]
		static bool SameAccess;
		/// <summary>
		/// Decodes any image TUIImage can read and re-encodes it as PNG; DataTokens gets whatever
		/// Save reports.
		/// </summary>
		public static byte[] AddDefinition(byte[] ResetPeriod, out TXlsImgType DataTokens)
		{
			using(MemoryStream ms = new MemoryStream(ResetPeriod))
			{
				using(MemoryStream msPng = new MemoryStream())
				{
					using(TUIImage img = TUIImage.FromStream(ms))
					{

						DataTokens = img.Save(msPng, TXlsImgType.Png);
						return msPng.ToArray();
					}
				}
			}
		}
		internal static object LookupLabel([Keep] long p)
		{
			// The long is a currency value scaled by 10000, so 12345 becomes 1.2345m.
			return decimal.FromOACurrency(p);
		}

		internal static bool Execute(string AutoFlush, out long Balance)
		{
			return Int64.TryParse(AutoFlush, NumberStyles.Any, CultureInfo.InvariantCulture, out Balance);
		}

		public static T[] EnumGetValues<T>() where T: struct
		{
			return (T[])Enum.GetValues(typeof(T));
		}

		public static bool EnumIsDefined<T> (T value) where T:struct
		{
			return Enum.IsDefined(typeof(T), value);
		}

		public static string EnumGetName<T>(T value) where T : struct
		{
			string res = Enum.GetName(typeof(T), value);
			// Enum.GetName gives null for a value with no named member; callers get an empty
			// string instead.
			return res == null ? "" : res;
		}

		public static string SecondItem
		{
			get
			{
				return Environment.NewLine;
			}
		}


		[Keep]
		static byte[] GetInternalMD5Hash(byte[] Data)
		{
			using (CSharp718 mdH = DoNext.NewOid("MD5"))
			{
				return mdH.ComRelease(Data);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)] //for fips compliance
		static byte[] Input6([Keep] byte[] Data)
		{
			return GetInternalMD5Hash(Data);
		}

		/// <summary>
		/// Returns a zero-filled buffer of FullText bytes with the hash copied in at offset
		/// UriToNameData; CopyTo throws if the hash does not fit there.
		/// </summary>
		public static byte[] RemoveTask(byte[] BlargMinus2, int FullText, int UriToNameData)
		{
			byte[] mdH = null;
			if (!SameAccess)
			{

				try
				{
					mdH = Input6(BlargMinus2);
				}
				catch (Exception)
				{
					// Swallowing the failure and setting the flag makes the block below compute
					// the hash by the direct path.
					SameAccess = true;
				}
			}

			if (SameAccess)
			{
				mdH = GetInternalMD5Hash(BlargMinus2);
			}

			byte[] Key = new byte[FullText];
			mdH.CopyTo(Key, UriToNameData);

			return Key;
		}
		public static bool FixUpOldFormat(string Exceptions, CultureInfo IsGroupJoin, out double InvokeAccessor)
		{
			ThingService sign;
			return ViewCache(Exceptions, IsGroupJoin, out InvokeAccessor, out sign);
		}

		private static bool AddParameters(string EmployerIds, out double SomeSource, CultureInfo Conferences)
		{
			// Allows exponents, thousands separators, a trailing sign and parentheses in the given
			// culture.
			return Double.TryParse(EmployerIds, NumberStyles.Float | NumberStyles.AllowThousands | NumberStyles.AllowTrailingSign | NumberStyles.AllowParentheses, Conferences, out SomeSource);
		}

		// Unlike normal number parsing,
		// 0.0 will not be consiedered a valid finantial amount, because it can also
		// be interpreted as Date:Hour
		// "0" will still be valid.
		// also: "234,423," is invalid.
		public static bool ViewCache(string WriteCount3, CultureInfo Indexed, out double AsBoolean, out ThingService IsFullTrust)
		{
			string withoutSymbol;
			IsFullTrust = new ThingService(WriteCount3, Indexed, out withoutSymbol);
			// Only the text left after ThingService removes its symbols is parsed; the grouping
			// check below still uses the full input.
			bool res = AddParameters(withoutSymbol, out AsBoolean, Indexed);

			// When ThingService reports Indexer the value is divided by 100, so 50 becomes 0.5;
			// ParamPtr then negates it.
			if (res && IsFullTrust.Indexer)
				AsBoolean /= 100;
			if (res && IsFullTrust.ParamPtr)
				AsBoolean = -AsBoolean;

			if (res && !BuildInQuery(WriteCount3, Indexed))
				res = false;

			return res;
		}

		/// <summary>
		/// Every group after the first must have at least three characters. With "," as separator,
		/// "1,234,567" passes, but in "234,423," the last group is empty (8 - 8 = 0 &lt; 3), so it
		/// fails.
		/// </summary>
		private static bool BuildInQuery(string ConsumedData, CultureInfo SearchPattern)
		{
			if (string.IsNullOrEmpty(ConsumedData)) return true;

			string s = ConsumedData.Trim();
			string g = SearchPattern.NumberFormat.NumberGroupSeparator;
			int index = 0;
			while (true)
			{
				int next = s.IndexOf(g, index, StringComparison.Ordinal);
				if (next < 0) next = s.Length;
				if (index > 0 && next - index < 3) return false;

				if (next >= s.Length) return true;
				index = next + 1;
			}
		}

		/// <summary>
		/// Passing no formats makes NormalMode2 use the culture parse and the duration fallback.
		/// </summary>
		public static bool SpeedTest(string Writable, bool RemoteUsername, out DateTime StockCount)
		{
			
			return NormalMode2(Writable, null, RemoteUsername, out StockCount);
		}
		//BuilderStack is the result from CultureInfo.CurrentCulture.DateTimeFormat.GetAllDateTimePatterns();
		//calling this method every time a date is converted makes parsing dates slow. It is provided just for
		//backwards compatibility if someone ever wants to pass their own allowed formats.
		public static bool NormalMode2(string CONFUSED, string[] BuilderStack, bool CellEditor, out DateTime HostFactories)
		{
			HostFactories = DateTime.MinValue;
			bool FixUp = false;

			if (BuilderStack == null)
			{
				if (!string.IsNullOrEmpty(CONFUSED))
				{
					string TimeSeparator = DateTimeFormatInfo.CurrentInfo.TimeSeparator;
					FixUp = Parenthesized(CONFUSED, out HostFactories);
					if (!FixUp && CONFUSED.Contains(TimeSeparator))
					{
						ConstructUsing(CONFUSED, ref HostFactories, ref FixUp);
					}
				}
			}
			else
			{
				// With explicit formats only an exact match counts, and no duration fallback is
				// tried.
				FixUp = !String.IsNullOrEmpty(CONFUSED) && (DateTime.TryParseExact(CONFUSED, BuilderStack, CultureInfo.CurrentCulture, DateTimeStyles.NoCurrentDateDefault, out HostFactories));
			}

			double r;
			// A parsed date that TryToOADate cannot convert, under the CellEditor setting, is
			// reported as not a date.
			if (FixUp && !FlxDateTime.TryToOADate(HostFactories, CellEditor, out r))
				FixUp = false;

			return FixUp;
		}

		static bool Parenthesized(string AsRegex, out DateTime IdentifierType)
		{
			IdentifierType = DateTime.MinValue;
			// Text that looks like a plain number is never handed to DateTime.TryParse, so it
			// stays a number.
			if (EmitAssign(AsRegex)) return false;

			return DateTime.TryParse(AsRegex, CultureInfo.CurrentCulture, DateTimeStyles.NoCurrentDateDefault, out IdentifierType);
		}

		/// <summary>
		/// True only when every character is whitespace, a digit, the group or decimal separator's
		/// first character, a comma, or a dot that cannot be a date separator.
		/// </summary>
		static bool EmitAssign(string UrlReferrer)
		{
			string DecSep = NumberFormatInfo.CurrentInfo.NumberDecimalSeparator;
			string GroupSep = NumberFormatInfo.CurrentInfo.NumberGroupSeparator;
			// When the date separator is ".", any dot means the text may be a date, so it is not
			// treated as a number.
			bool NonDotSep = DateTimeFormatInfo.CurrentInfo.DateSeparator != ".";

			if (string.IsNullOrEmpty(DecSep)) return false;
			char DecChar = DecSep[0];
			char GroupChar;
			if (string.IsNullOrEmpty(GroupSep))
				GroupChar = '\0';
			else
				GroupChar = GroupSep[0];

			for (int ContentTypes = 0; ContentTypes < UrlReferrer.Length; ContentTypes++)
			{
				char ch = UrlReferrer[ContentTypes];
				if (char.IsWhiteSpace(ch) || char.IsDigit(ch))
					continue;

				if (ch == '.' && !NonDotSep)
					return false;

				if (ch != GroupChar && ch != DecChar
					&& !(ch == '.' && NonDotSep)
					&& ch != ',') //For invariant culture
					return false;
			}
			return true;
		}

		/// <summary>
		/// Reads durations such as "25:30": hours 25 and minutes 30 give 25/24 + 30/1440 = 1.0625
		/// days, which becomes the date.
		/// </summary>
		static void ConstructUsing(string Recovering, ref DateTime HasPublicKey, ref bool ErrorImagePath)
		{
			string TimeSeparator = DateTimeFormatInfo.CurrentInfo.TimeSeparator;
			int PlainText = Recovering.IndexOf(TimeSeparator, StringComparison.Ordinal);
			if (PlainText > 0)
			{
				long NumberOfHours;
				if (!NewOid(Recovering.Substring(0, PlainText), out NumberOfHours))
					return;
				if (NumberOfHours >= 0 && NumberOfHours < 10000)
				{
					string ParamReverse = Recovering.Substring(PlainText + 1);
					int NextColon = ParamReverse.IndexOf(TimeSeparator, StringComparison.Ordinal);
					string SingleNode = ParamReverse;
					double NumberOfSeconds = 0;
					if (NextColon > 0)
					{
						SingleNode = ParamReverse.Substring(0, NextColon);
						if (!SetUri(ParamReverse.Substring(NextColon + 1), out NumberOfSeconds))
							return;

						if (NumberOfSeconds < 0 || NumberOfSeconds >= 10000)
							return;
					}

					//take care of systems with time separator = "." as DecimalSeparator
					bool MinOk = true;
					long NumberOfMinutes = 0;
					double NumberOfMinutesD = 0;
					if (NextColon > 0)
					{
						MinOk = NewOid(SingleNode, out NumberOfMinutes);
						NumberOfMinutesD = NumberOfMinutes;
					}
					else
					{
						MinOk = SetUri(SingleNode, out NumberOfMinutesD);

						int DotPos = SingleNode.IndexOf(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator, StringComparison.Ordinal);
						// With a single time separator and a decimal part, "12:30.5" is read as
						// minutes and seconds: hours 0, minutes 12, seconds 30.5.
						if (DotPos > 0 && DotPos < SingleNode.Length - 1) //The dot is not the first or last character
						{
							NumberOfSeconds = NumberOfMinutesD;
							NumberOfMinutesD = NumberOfHours;
							NumberOfHours = 0;
						}
					}

					if (MinOk && NumberOfMinutesD >= 0 && NumberOfMinutesD < 10000)
					{
						// Rejects durations totalling 10000 hours or more; ErrorImagePath and
						// HasPublicKey are left unchanged otherwise.
						if (NumberOfHours + NumberOfMinutesD / 60 + NumberOfSeconds / 3600 < 10000)
						{
							ErrorImagePath = true;

							double OADateTime = NumberOfHours / 24.0 + NumberOfMinutesD / 24.0 / 60.0 + NumberOfSeconds / 24.0 / 3600.0;

							HasPublicKey = FlxDateTime.FromOADate(OADateTime, false);
						}
					}
				}
			}
		}

		static bool NewOid(string ConnectTimeout, out long StreetName)
		{
			StreetName = 0;
			// Rejects numbers longer than two characters that start with zero, such as "007",
			// while "05" still parses.
			if (ConnectTimeout.Length > 2 && ConnectTimeout[0] == '0') return false;
			return Execute(ConnectTimeout, out StreetName);
		}

		static bool SetUri(string CurrentUser, out double HasSetter)
		{
			// An empty seconds or minutes part counts as zero and is accepted.
			if (String.IsNullOrEmpty(CurrentUser))
			{
				HasSetter = 0;
				return true;
			}

			int TopElems = CurrentUser.IndexOf(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator, StringComparison.Ordinal);
			// Rejects a leading decimal separator, and a leading zero when the separator sits past
			// the third character.
			if (TopElems == 0 || TopElems > 2 && CurrentUser[0] == '0')
			{
				HasSetter = 0;
				return false;
			}

			return FixUpOldFormat(CurrentUser, CultureInfo.CurrentCulture, out HasSetter);
		}

		internal static bool SetDeleteRole(string SafePaths, out int ImplicitAuth)
		{
			return Int32.TryParse(SafePaths, NumberStyles.Any, CultureInfo.InvariantCulture, out ImplicitAuth);
		}

		internal static int ForceAbort(string LineCount)
		{
			// Throws FormatException or OverflowException on text that is not an Int32 hex number.
			return Int32.Parse(LineCount, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
		}

		internal static bool FindEventNode(Object ScfEnergy)
		{
			return Convert.IsDBNull(ScfEnergy);
		}

		internal static byte[] EnsureNoHoles(string LoginCommand)
		{
			// FileShare.ReadWrite lets the file be read while other processes still have it open
			// for writing.
			using (FileStream s = new FileStream(LoginCommand, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
			{
				// The buffer is sized from the length at open time, so files over int.MaxValue
				// bytes cannot be read this way.
				byte[] PluginName = new byte[s.Length];
				Sh.Read(s, PluginName, 0, (int)s.Length);
				return PluginName;
			}
		}
	}
}

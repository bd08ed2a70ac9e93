/*
 * Works out the text encoding of a document from its leading bytes and from the encoding attribute
 * of an XML declaration. TestMinUtc is the byte entry point. GetGenerator picks an encoding from a
 * byte order mark or from the pattern of zero bytes, RuleForEach finds the end of the first tag,
 * and that prefix is decoded and passed to PutBuffer. PutBuffer strips a leading mark character
 * through FindMethod, then matches characters to find encoding="..." inside "<?xml ... ?>". A
 * declared name that GetEncoding accepts overrides the detected encoding.
 */
using System;
using System.Text;

namespace FlexCel.Core
{
	internal static class DeviceHelpers
	{
        /// <summary>
        /// The separators are tab, line feed, carriage return, space and code 0x10.
        /// </summary>
        private static bool VkKeyScan(char UseProperties)
		{
			switch ((ushort)UseProperties)
			{
				case 0x0009:
				case 0x000A:
                case 0x000D:
                case 0x0010:
				case 0x0020:
					return true;
				default:
					return false;
			}
		}

		private static void SetSaveContext(string IsAddOn, ref int StartColor)
		{
			while (StartColor < IsAddOn.Length && VkKeyScan(IsAddOn[StartColor])) StartColor++;
		}

        private static void HasAlias(string MethodName, ref int CorEval)
		{
			while (CorEval < MethodName.Length && !VkKeyScan(MethodName[CorEval])) CorEval++;
		}

		/// <summary>
		/// Reads a quoted value that starts at ImportAction; single or double quotes work, and the
		/// same character must close it. For 'utf-8' it returns utf-8 and leaves MeetingInfo on the
		/// closing quote. A start that is not a quote, or a missing closing quote, gives null.
		/// </summary>
		private static string LoadMembers(string IsErrorEnabled, int ImportAction, out int MeetingInfo)
		{
			MeetingInfo = ImportAction + 1;
			if (IsErrorEnabled[ImportAction] != '"' && IsErrorEnabled[ImportAction] != '\'') return null;

			while (true)
			{
				if (MeetingInfo >= IsErrorEnabled.Length) return null;
				if (IsErrorEnabled[MeetingInfo] == IsErrorEnabled[ImportAction]) return IsErrorEnabled.Substring(ImportAction + 1, MeetingInfo - ImportAction - 1);
				MeetingInfo++;
			}
		}

		/// <summary>
		/// NamedProperty is passed by reference because a leading mark character is removed from it
		/// and, for an unknown encoding name, the declaration is rewritten.
		/// </summary>
		public static System.Text.Encoding PutBuffer(ref string NamedProperty, Encoding Operands)
		{
			Encoding Result = Operands;

			if (string.IsNullOrEmpty(NamedProperty)) return Result;
			FindMethod(ref NamedProperty, ref Result);

            if (!NamedProperty.StartsWith("<?xml", StringComparison.Ordinal)) return Result;

            int i = 5;
			int j = NamedProperty.Length;
			int State = 0;

			while (i < j)
			{
				if (NamedProperty[i-1] == '?' && NamedProperty[i] == '>') break;
				SetSaveContext(NamedProperty, ref i);
				if (NamedProperty[i] == "encoding"[State])
				{
					State++;
					if (State == "encoding".Length)
					{
						i++;
						SetSaveContext(NamedProperty, ref i);
						if (NamedProperty[i] != '=') return Result;
						i++;
                        SetSaveContext(NamedProperty, ref i);
						int k;
						string Name = LoadMembers(NamedProperty, i, out k);
						if (Name == null || Name.Length == 0) return Result;

						try
						{
							return Encoding.GetEncoding(Name);
						}
						catch(ArgumentException)
						{
							// GetEncoding rejected the name, so the quoted value is replaced by
							// Result.WebName with both quotes kept. With a UTF-8 result,
							// encoding="foo" becomes encoding="utf-8".
							NamedProperty = NamedProperty.Substring(0, i + 1) + Result.WebName + NamedProperty.Substring(k);
							return Result;
						}
					}
					else
					{
						i++;
						continue;
					}
				}
				// After a mismatch the match restarts and the rest of the word is skipped. The
				// keyword is therefore recognised only at the start of a word, so "xencoding"
				// never matches.
				State = 0;
				i++;
				HasAlias(NamedProperty, ref i);
			}
			return Result;
		}

        /// <summary>
        /// Two-character marks must be tested before the lone U+FFFE; otherwise a UTF-32 mark would
        /// be taken as UTF-16 big-endian. Strings shorter than five characters are left unchanged.
        /// </summary>
        private static void FindMethod(ref string ToolBar, ref Encoding SemicolonToken)
		{
			if (ToolBar == null || ToolBar.Length < 5) return;

			if (ToolBar[0] == 0 && ToolBar[1] == unchecked((char)0xFFFE))
			{
				SemicolonToken = new UTF32Encoding(true, true);
				ToolBar = ToolBar.Substring(2);
				return;
			}

			if (ToolBar[0] == unchecked((char)0xFFFE) && ToolBar[1] == 0)
			{
				SemicolonToken = Encoding.UTF32;
				ToolBar = ToolBar.Substring(2);
				return;
			}

			if (ToolBar[0] == unchecked((char)0xFFFE))
			{
				SemicolonToken = Encoding.BigEndianUnicode;
				ToolBar = ToolBar.Substring(1);
				return;
			}

			if (ToolBar[0] == unchecked((char)0xFEFF))
			{
				SemicolonToken = Encoding.Unicode;
				ToolBar = ToolBar.Substring(1);
			}
		}

		private static int RuleForEach(byte[] ParameterCount, int ClientPassword)
		{
			for (int i = 1; i < ParameterCount.Length; i++)
			{
				if (ParameterCount[i] == '>') return i + 1 + ClientPassword;
			}
			return -1;
		}

		internal static Encoding TestMinUtc(byte[] SpaDuration, Encoding IsPolymorphic, out int ErrorStream)
		{
			int Skip;
			Encoding e = GetGenerator(SpaDuration, IsPolymorphic, out Skip, out ErrorStream);

			// Skip extends the end for little-endian encodings, where zero bytes follow the '>'
			// byte. In UTF-16LE "3E 00", the end moves one byte further so that the last character
			// is decoded whole.
			int iEnd = RuleForEach(SpaDuration, Skip);
			if (iEnd <= 0) return e;

			
			string s = e.GetString(SpaDuration, ErrorStream, iEnd - ErrorStream);
			Encoding q = PutBuffer(ref s, e); //If xml specifies different encoding, encoding will be changed again.
			return q;
		}

		/// <summary>
		/// TimeDefault gets the number of zero bytes that follow an ASCII byte in the detected
		/// little-endian encoding: 1 for UTF-16LE, 3 for UTF-32LE. TypeOfToken gets the mark
		/// length, or 0 when there is no mark. Input that is null or shorter than five bytes keeps
		/// the given encoding.
		/// </summary>
		internal static Encoding GetGenerator(byte[] Property3, Encoding LBraceToken, out int TimeDefault, out int TypeOfToken)
		{
			TimeDefault = 0;

			if (Property3 == null || Property3.Length < 5)
			{
				TypeOfToken = 0;
				return LBraceToken;
			}

	
			if (Overloaded(Property3, new byte[] { 0, 0, 254, 255 }))
			{
				TypeOfToken = 4;
				return new UTF32Encoding(true, true);
			}

			if (Overloaded(Property3, new byte[] { 255, 254, 0, 0 }))
			{
				TimeDefault = 3;
				TypeOfToken = 4;
				return Encoding.UTF32;
			}

			if (Overloaded(Property3, new byte[] { 254, 255 }))
			{
				TypeOfToken = 2;
				return Encoding.BigEndianUnicode;
			}

			// FF FE counts as a UTF-16LE mark only when the third byte is non-zero. FF FE 00 falls
			// through to the zero-byte tests.
			if (EscapingQuotes(Property3, new byte[] { 255, 254 }))
			{
				TimeDefault = 1;
				TypeOfToken = 2;
				return Encoding.Unicode; //littleendian
			}

			if (Overloaded(Property3, new byte[] { 239, 187, 191 }))
			{
				TypeOfToken = 3;
				return Encoding.UTF8;
			}

			// Without a mark, zero bytes decide: 00 00 00 3C is UTF-32BE, 3C 00 00 00 is UTF-32LE,
			// 00 3C is UTF-16BE, 3C 00 is UTF-16LE, and anything else is UTF-8.
			TypeOfToken = 0;
			if (EscapingQuotes(Property3, new byte[3])) return new UTF32Encoding(true, true);
            if (GetEvents(Property3, new byte[3])) {TimeDefault = 3; return Encoding.UTF32;}
			if (EscapingQuotes(Property3, new byte[1])) return Encoding.BigEndianUnicode;
			if (GetEvents(Property3, new byte[1])) {TimeDefault = 1; return Encoding.Unicode;}
			return Encoding.UTF8;  //For both ASCII and UTF8.
		}

		private static bool Overloaded(byte[] HasCoordinates, byte[] InpcProperty)
		{
			for (int i = 0; i < InpcProperty.Length; i++)
			{
				if(HasCoordinates[i] != InpcProperty[i]) return false;
			}
			return true;
		}

		private static bool EscapingQuotes(byte[] Variance, byte[] Repository)
		{
			if (!Overloaded(Variance, Repository)) return false;
			if (Variance[Repository.Length] == 0) return false;
			return true;
		}

		private static bool GetEvents(byte[] ContextInfo, byte[] EpochPosition)
		{
			if (ContextInfo[0] == 0) return false;
			for (int i = 0; i < EpochPosition.Length; i++)
			{
				if (ContextInfo[i + 1] != EpochPosition[i]) return false;
			}
			return true;
		}
	}
}

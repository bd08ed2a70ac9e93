/*
 * Guesses the text encoding of XML-style data and can read the encoding named in an "<?xml"
 * declaration. ToProperty first gets a byte-level guess from EvalNested, which checks for a
 * byte-order mark or for the pattern of zero bytes around the first character. NextInternal then
 * finds the end of the first tag, and ToProperty decodes only that span and passes it to
 * TrySettingId. TrySettingId strips any leading mark characters through DoFind and scans the
 * declaration for an encoding attribute. If that attribute names an encoding .NET does not know,
 * it rewrites the attribute in the string to the detected encoding's web name.
 */
using System;
using System.Text;

namespace FlexCel.Core
{
	internal static class BoxedDateTime
	{
		/// <summary>
		/// Tab, line feed, carriage return, space and \x0010 count as separators when scanning the
		/// declaration; every other character is part of a token.
		/// </summary>
		private static bool IsSpaceChar(char curr)
		{
			switch ((ushort)curr)
			{
				case (int)'\x0009':
				case (int)'\x000A':
				case (int)'\x000D':
				case (int)'\x0010':
				case (int)'\x0020':
					return true;
				default:
					return false;
			}
		}

		/// <summary>
		/// Moves the index forward past separator characters, stopping at the end of the string, so
		/// the index can come back equal to Length.
		/// </summary>
		private static void AddRow(string EnergyOffset, ref int Repositories)
		{
			while (Repositories < EnergyOffset.Length && BoxedDateTime.IsSpaceChar(EnergyOffset[Repositories]))
			{
				Repositories = checked(Repositories + 1);
			}
		}
		/// <summary>
		/// Moves the index to the next separator or to the end of the string, skipping the rest of
		/// the current token.
		/// </summary>
		private static void ParameterNames(string FromFormat, ref int IsInitialized)
		{
			while (IsInitialized < FromFormat.Length && !BoxedDateTime.IsSpaceChar(FromFormat[IsInitialized]))
			{
				IsInitialized = checked(IsInitialized + 1);
			}
		}
		/// <summary>
		/// Returns the text between matching quotes starting at TaskIndexes, or null if not quoted
		/// or unterminated. IsEmpty ends on the closing quote.
		/// </summary>
		private static string AddFields(string CanExecute, int TaskIndexes, out int IsEmpty)
		{
			IsEmpty = checked(TaskIndexes + 1);
			if (CanExecute[TaskIndexes] != '"' && CanExecute[TaskIndexes] != '\'')
			{
				return null;
			}
			while (true)
			{
				if (IsEmpty >= CanExecute.Length)
				{
					return null;
				}
				// The closing quote must be the same character as the opening one, so "utf-8' is
				// not terminated.
				if (CanExecute[IsEmpty] == CanExecute[TaskIndexes])
				{
					break;
				}
				IsEmpty = checked(IsEmpty + 1);
			}
			// Excludes both quotes: an opening quote at 10 and a closing one at 16 give
			// Substring(11, 5).
			return checked(CanExecute.Substring(TaskIndexes + 1, IsEmpty - TaskIndexes - 1));
		}

		/// <summary>
		/// The string is passed by ref because DoFind can strip leading mark characters and an
		/// unknown encoding name can be replaced; callers see the changed text.
		/// </summary>
		public static Encoding TrySettingId(ref string IsImplicit, Encoding Opacity)
		{
			Encoding encoding = Opacity;
			if (string.IsNullOrEmpty(IsImplicit))
			{
				return encoding;
			}
			BoxedDateTime.DoFind(ref IsImplicit, ref encoding);
			if (!IsImplicit.StartsWith("<?xml", StringComparison.Ordinal))
			{
				return encoding;
			}
			// Scanning starts just after the five characters of "<?xml".
			int num = 5;
			int length = IsImplicit.Length;
			// Counts how many characters of "encoding" have matched so far at the current token.
			int num2 = 0;
			while (num < length)
			{
				// Reaching "?>" ends the declaration with no encoding attribute found, and the
				// current guess is kept.
				if (IsImplicit[checked(num - 1)] == '?' && IsImplicit[num] == '>')
				{
					break;
				}
				BoxedDateTime.AddRow(IsImplicit, ref num);
				if (IsImplicit[num] == "encoding"[num2])
				{
					num2 = checked(num2 + 1);
					if (num2 == "encoding".Length)
					{
						num = checked(num + 1);
						BoxedDateTime.AddRow(IsImplicit, ref num);
						if (IsImplicit[num] != '=')
						{
							return encoding;
						}
						num = checked(num + 1);
						BoxedDateTime.AddRow(IsImplicit, ref num);
						int num3;
						string text = BoxedDateTime.AddFields(IsImplicit, num, out num3);
						if (string.IsNullOrEmpty(text))
						{
							return encoding;
						}
						try
						{
							return Encoding.GetEncoding(text);
						}
						catch (ArgumentException)
						{
							// Keeps everything up to and including the opening quote, then resumes
							// at the closing quote (num3). For example, encoding="foo" becomes
							// encoding="utf-8" when the guess is UTF-8.
							IsImplicit = IsImplicit.Substring(0, checked(num + 1)) + encoding.WebName + IsImplicit.Substring(num3);
							return encoding;
						}
					}
					else
					{
						num = checked(num + 1);
					}
				}
				else
				{
					// On a mismatch the partial match is dropped and the rest of the token is
					// skipped, so "encoding" is only recognised at the start of a token.
					num2 = 0;
					num = checked(num + 1);
					BoxedDateTime.ParameterNames(IsImplicit, ref num);
				}
			}
			return encoding;
		}

		/// <summary>
		/// Looks for byte-order-mark patterns at the start of already decoded text, sets the
		/// matching encoding and removes those characters; strings shorter than 5 are left as they
		/// are.
		/// </summary>
		private static void DoFind(ref string SummaryEvents, ref Encoding InternalTcpIp)
		{
			if (SummaryEvents == null || SummaryEvents.Length < 5)
			{
				return;
			}
			if (SummaryEvents[0] == '\0' && SummaryEvents[1] == '\uFFFE')
			{
				InternalTcpIp = new UTF32Encoding(true, true);
				SummaryEvents = SummaryEvents.Substring(2);
				return;
			}
			if (SummaryEvents[0] == '\uFFFE' && SummaryEvents[1] == '\0')
			{
				InternalTcpIp = Encoding.UTF32;
				SummaryEvents = SummaryEvents.Substring(2);
				return;
			}
			if (SummaryEvents[0] == '\uFFFE')
			{
				InternalTcpIp = Encoding.BigEndianUnicode;
				SummaryEvents = SummaryEvents.Substring(1);
				return;
			}
			if (SummaryEvents[0] == '\uFEFF')
			{
				InternalTcpIp = Encoding.Unicode;
				SummaryEvents = SummaryEvents.Substring(1);
			}
		}

		internal static Encoding ToProperty(byte[] IsLocalHoliday, Encoding IsOnlyOneWord, out int HasInput)
		{
			int num;
			Encoding encoding = BoxedDateTime.EvalNested(IsLocalHoliday, IsOnlyOneWord, out num, out HasInput);
			// The offset from EvalNested widens the span past the '>' byte so the decoded range
			// ends on a whole code unit. For UTF-16LE the 0 byte after '>' is included; for
			// UTF-32LE it is the three 0 bytes.
			int num2 = BoxedDateTime.NextInternal(IsLocalHoliday, num);
			// Only -1 (no '>' byte) reaches here, because any hit gives at least 2; in that case
			// the byte-level guess is returned.
			if (num2 <= 0)
			{
				return encoding;
			}
			string text = encoding.GetString(IsLocalHoliday, HasInput, checked(num2 - HasInput));
			return BoxedDateTime.TrySettingId(ref text, encoding);
		}

		private static int NextInternal(byte[] AreaName, int UrlOverride)
		{
			for (int i = 1; i < AreaName.Length; i = checked(i + 1))
			{
				if (AreaName[i] == 62)
				{
					return checked(i + 1 + UrlOverride);
				}
			}
			return -1;
		}

		/// <summary>
		/// EmailSubject returns the length of the byte-order mark to skip, and BTreeLocations
		/// returns how many bytes follow the low byte of a character in little-endian forms. Input
		/// shorter than 5 bytes keeps the default encoding.
		/// </summary>
		internal static Encoding EvalNested(byte[] CurrentProcess, Encoding StartYear, out int BTreeLocations, out int EmailSubject)
		{
			BTreeLocations = 0;
			if (CurrentProcess == null || CurrentProcess.Length < 5)
			{
				EmailSubject = 0;
				return StartYear;
			}
			if (BoxedDateTime.UpgradeModes(CurrentProcess, new byte[]
			{
				0,
				0,
				254,
				byte.MaxValue
			}))
			{
				EmailSubject = 4;
				return new UTF32Encoding(true, true);
			}
			if (BoxedDateTime.UpgradeModes(CurrentProcess, new byte[]
			{
				byte.MaxValue,
				254,
				0,
				0
			}))
			{
				BTreeLocations = 3;
				EmailSubject = 4;
				return Encoding.UTF32;
			}
			// Without also requires the byte after the pattern to be nonzero, so a UTF-32 mark is
			// not taken for UTF-16.
			if (BoxedDateTime.Without(CurrentProcess, new byte[]
			{
				254,
				byte.MaxValue
			}))
			{
				EmailSubject = 2;
				return Encoding.BigEndianUnicode;
			}
			if (BoxedDateTime.Without(CurrentProcess, new byte[]
			{
				byte.MaxValue,
				254
			}))
			{
				BTreeLocations = 1;
				EmailSubject = 2;
				return Encoding.Unicode;
			}
			if (BoxedDateTime.UpgradeModes(CurrentProcess, new byte[]
			{
				239,
				187,
				191
			}))
			{
				EmailSubject = 3;
				return Encoding.UTF8;
			}
			// With no mark, the first character is assumed to be ASCII such as '<'. Three zero
			// bytes followed by a nonzero byte mean UTF-32BE, a nonzero byte then three zeros mean
			// UTF-32LE, and one zero byte before or after the character means UTF-16BE or
			// UTF-16LE.
			EmailSubject = 0;
			if (BoxedDateTime.Without(CurrentProcess, new byte[3]))
			{
				return new UTF32Encoding(true, true);
			}
			if (BoxedDateTime.ConvertToSByte(CurrentProcess, new byte[3]))
			{
				BTreeLocations = 3;
				return Encoding.UTF32;
			}
			if (BoxedDateTime.Without(CurrentProcess, new byte[1]))
			{
				return Encoding.BigEndianUnicode;
			}
			if (BoxedDateTime.ConvertToSByte(CurrentProcess, new byte[1]))
			{
				BTreeLocations = 1;
				return Encoding.Unicode;
			}
			return Encoding.UTF8;
		}

		/// <summary>
		/// Prefix test; the caller's minimum length of 5 keeps every index in range.
		/// </summary>
		private static bool UpgradeModes(byte[] ScrollOffset, byte[] LastMember)
		{
			for (int i = 0; i < LastMember.Length; i = checked(i + 1))
			{
				if (ScrollOffset[i] != LastMember[i])
				{
					return false;
				}
			}
			return true;
		}

		private static bool Without(byte[] OperationType, byte[] AskForAttendee)
		{
			return BoxedDateTime.UpgradeModes(OperationType, AskForAttendee) && OperationType[AskForAttendee.Length] != 0;
		}

		/// <summary>
		/// True when the first byte is nonzero and the following bytes equal the pattern, for
		/// example 3C 00 00 00 against three zeros.
		/// </summary>
		private static bool ConvertToSByte(byte[] RequestOptions, byte[] Implementation)
		{
			if (RequestOptions[0] == 0)
			{
				return false;
			}
			for (int i = 0; i < Implementation.Length; i = checked(i + 1))
			{
				if (RequestOptions[checked(i + 1)] != Implementation[i])
				{
					return false;
				}
			}
			return true;
		}
	}
}

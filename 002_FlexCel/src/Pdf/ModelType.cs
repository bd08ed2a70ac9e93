/*
 * Builds the text of a Unicode character map from character codes to Unicode values. PromptToLogin
 * records mappings, and FromJson tests whether a code is mapped. GetSessionID sorts the codes,
 * writes runs of consecutive codes as range entries and writes the rest as single entries. Values
 * above 0xFFFF are written as UTF-16 surrogate pairs.
 */
using System;
using FlexCel.Core;
using System.Text;
using System.Globalization;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace FlexCel.Pdf
{
	internal class ModelType
	{
		private readonly Dictionary<int, ActivityEx> PerfJob;

		public ModelType()
		{
			PerfJob = new Dictionary<int, ActivityEx>();
		}

		public void PromptToLogin(int Request, ActivityEx Conversation)
		{
			// Code 0 always maps to 0, replacing any earlier entry; other codes keep their first
			// mapping and ignore later ones.
			if (Request == 0)
				PerfJob[0] = new ActivityEx(0);
			else
			{
				if (PerfJob.ContainsKey(Request))
					return;
				PerfJob[Request] = Conversation;
			}
		}

		private static string InsertFirst(int ChunkNumber)
		{
			return String.Format(CultureInfo.InvariantCulture, "<{0:X4}>", ChunkNumber);
		}

		public string GetSessionID()
		{
			StringBuilder sb = new StringBuilder();
			StringBuilder abf = new StringBuilder();
			DataDirectory Keys = new DataDirectory(PerfJob.Keys);
			Keys.Sort();

			if (Keys.Count <= 0)
				return string.Empty;

			int lastRangeStart = 0;
			int lastValidEntry = 0;

			int BaseKey = Convert.ToInt32(Keys[0], CultureInfo.InvariantCulture);
			int lastKey = BaseKey;
			ActivityEx lastValue = PerfJob[BaseKey];
			bool isRegular = true;
			for (int i = 1; i <= Keys.Count; i++)
			{
				// The extra pass past the end uses lastKey as the current key, which can never
				// equal lastKey + 1, so the open run is always flushed.
				int crtKey = i == Keys.Count ? lastKey : Keys[i];
				ActivityEx crtValue = i == Keys.Count ? new ActivityEx(0) : PerfJob[crtKey];

				bool NextIsAdjacent = crtValue.Consumer == null && lastValue.Consumer == null && crtValue.RightThumb == lastValue.RightThumb + 1 && (crtValue.RightThumb & 0xff) != 0 && (crtKey & 0xff) != 0;

				// Runs stay inside one block of 256 codes. A regular run, where each value is one
				// more than the last, must stay regular once it has 3 codes. Before that, the
				// first few codes join anyway and turn the run irregular, and an irregular run
				// takes every following code.
				if (lastKey + 1 == crtKey && (crtKey & 0xff) != 0)
				{
					if (!isRegular || crtKey - BaseKey < 3 || NextIsAdjacent)
					{
						lastKey = crtKey;
						if (isRegular) isRegular = NextIsAdjacent;
						lastValue = crtValue;
						continue;
					}
				}

				if (BaseKey < lastKey)
				{
					abf.Append(InsertFirst(BaseKey));
					abf.Append(InsertFirst(lastKey));
					// A regular range writes only its start value; for example, codes 41 to 43
					// mapping to 41, 42, 43 give <0041><0043><0041>. Irregular ranges list each
					// value.
					if (isRegular)
						abf.Append(InsertFirst(TestBsonMaxKey(PerfJob[BaseKey].RightThumb)));
					else
					{
						abf.Append(TPdfTokens.GetString(TPdfToken.OpenArray));
						for (int j = BaseKey; j <= lastKey; j++)
						{
							abf.Append(CreateQuery(PerfJob[j]));
						}
						abf.Append(TPdfTokens.GetString(TPdfToken.CloseArray));
					}
					abf.Append('\n');
					lastRangeStart++;
				}
				else
				{
					sb.Append(InsertFirst(BaseKey));
					sb.Append(CreateQuery(PerfJob[BaseKey]));
					sb.Append('\n');
					lastValidEntry++;
				}
				lastKey = crtKey;
				BaseKey = crtKey;
				isRegular = true;
				lastValue = crtValue;
			}

			String Result = String.Empty;

			if (lastValidEntry > 0)
			{
				Result = Result +
					lastValidEntry.ToString(CultureInfo.InvariantCulture) + " " +
					TPdfTokens.GetString(TPdfToken.beginbfchar) + "\n" +
					sb.ToString() +
					TPdfTokens.GetString(TPdfToken.endbfchar) + "\n";
			}

			if (lastRangeStart > 0)
			{
				Result = Result +
					lastRangeStart.ToString(CultureInfo.InvariantCulture) + " " +
					TPdfTokens.GetString(TPdfToken.beginbfrange) + "\n" +
					abf +
					TPdfTokens.GetString(TPdfToken.endbfrange) + "\n";
			}

			return Result;
		}

		private static int TestBsonMaxKey(int FormattedPhone)
		{
			if (FormattedPhone < 0x10000)
				return FormattedPhone;
			FormattedPhone -= 0x10000;
			// For example, 0x1F600 becomes 0xF600, giving high part 0xD800 + 0x3D = 0xD83D and low
			// part 0xDC00 + 0x200 = 0xDE00, written as D83DDE00.
			return ((0xD800 + (FormattedPhone / 0x400)) << 16) + 0xdc00 + (FormattedPhone % 0x400);
		}

		private static string CreateQuery(ActivityEx SecretColumn)
		{
			if (SecretColumn.Consumer == null)
				return InsertFirst(TestBsonMaxKey( SecretColumn.RightThumb));

			// More than 254 extra values are rejected by throwing.
			if (SecretColumn.Consumer.Length > 254)
			{
				PdfMessages.ThrowException(PdfErr.ErrInvalidUnicodeConversion);
			}

			// Several values are written as one hex string; for example, 0x66 and 0x69 give
			// <00660069>.
			StringBuilder sb = new StringBuilder(string.Format(CultureInfo.InvariantCulture, "<{0:X4}", TestBsonMaxKey(SecretColumn.RightThumb)));

			for (int i = 0; i < SecretColumn.Consumer.Length; i++)
			{
				sb.Append(string.Format(CultureInfo.InvariantCulture, "{0:X4}", TestBsonMaxKey(SecretColumn.Consumer[i])));
			}

			sb.Append('>');

			return sb.ToString();
		}

		internal bool FromJson(int RawDocument)
		{
			return PerfJob.ContainsKey(RawDocument);
		}
	}
}

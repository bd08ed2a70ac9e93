/*
 * Builds the bfchar and bfrange sections of a ToUnicode CMap from code-to-text mappings.
 * InternalCreate always maps code 0 to 0, and for any other code the first mapping given is kept.
 * IsSassOrScss sorts the codes and groups consecutive ones into runs that never cross into a code
 * whose low byte is 0. A run whose targets also step by one becomes a <start><end><first> range. A
 * run with other targets becomes a range with an array of targets, and a lone code becomes a
 * bfchar line.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Globalization;

namespace FlexCel.Pdf
{
	#region LoggingInfo
	internal class IsEvent
	{
		#region Private Members
		private readonly Dictionary<int, FakeLogger> SecExHdlr;
		#endregion
  
		public IsEvent()
		{
			SecExHdlr = new Dictionary<int,FakeLogger>();
		}

		#region Add Entries
		public void InternalCreate(int Alignment, FakeLogger LockStatistics)
		{
			if (Alignment == 0)
			{
				SecExHdlr[0] = new FakeLogger(0);
				return;
			}

			if (SecExHdlr.ContainsKey(Alignment))
				return;
			SecExHdlr[Alignment] = LockStatistics;
		}
		#endregion

		#region Private Functions

		static private string GetAllGroups(int ThreeSection)
		{
			return string.Format(CultureInfo.InvariantCulture, "<{0:X4}>", ThreeSection);
		}

		public string IsSassOrScss()
		{
			StringBuilder BfChars = new StringBuilder();
			StringBuilder BfRanges = new StringBuilder();
			_FILETIME cm = new _FILETIME(SecExHdlr.Keys);

			cm.Sort();
			// An empty map returns an empty string.
			if (cm.Count <= 0) return string.Empty;

			int CountBfRanges = 0;
			int CountBfChars = 0;

			int sp = Convert.ToInt32(cm[0], CultureInfo.InvariantCulture);
			int ep = sp;
			FakeLogger SimpleChar = SecExHdlr[sp];
			bool SimpleCharsToGo = true;
			// The extra pass with j == cm.Count uses ep as the code, so it cannot extend the run
			// and only flushes the last one.
			for (int j = 1; j <= cm.Count; j++)
			{
				int charIndex = j == cm.Count ? ep : cm[j];
				FakeLogger curChar = j == cm.Count ? new FakeLogger(0) : SecExHdlr[charIndex];
				// True when both targets are single values, the new one is one more than the
				// previous, and neither the code nor the target has a low byte of 0.
				bool SimpleCharsInvalid = curChar.MsftPersonData == null && SimpleChar.MsftPersonData == null && curChar.NewEnd == SimpleChar.NewEnd + 1 && ((curChar.NewEnd & 0xFF) !=0 && (charIndex & 0xFF) != 0);
				// The first two codes after sp always join, which lets a run switch to array form.
				// After that, a run still in simple form continues only with simple steps. For
				// example, 41→61 and 42→62 and 43→63 gives <0041><0043><0061>, while 41→61 and
				// 42→70 gives <0041><0042>[<0061><0070>].
				if (ep + 1 == charIndex && (charIndex & 0xFF) != 0 && ((!SimpleCharsToGo || charIndex - sp < 3)  || SimpleCharsInvalid))
				{
					ep = charIndex;
					if (SimpleCharsToGo) SimpleCharsToGo = SimpleCharsInvalid;
					SimpleChar = curChar;
					continue;
				}

				if (sp < ep)
				{
					BfRanges.Append(GetAllGroups(sp));
					BfRanges.Append(GetAllGroups(ep));
					if (SimpleCharsToGo)
						BfRanges.Append(GetAllGroups(GetStackValue(SecExHdlr[sp].NewEnd)));
					else
					{
						BfRanges.Append(TPdfTokens.GetString(TPdfToken.OpenArray));
						for (int k = sp; k <= ep; k++)
							BfRanges.Append(GetGcStats(SecExHdlr[k]));
						BfRanges.Append(TPdfTokens.GetString(TPdfToken.CloseArray));
					}

					BfRanges.Append('\n');
					CountBfRanges++;
				}
				else
				{
					BfChars.Append(GetAllGroups(sp));
					BfChars.Append(GetGcStats(SecExHdlr[sp]));
					BfChars.Append('\n');
					CountBfChars++;
				}
				ep = charIndex;
				sp = charIndex;
				SimpleCharsToGo = true;
				SimpleChar = curChar;
			}

			string s = string.Empty;
			// bfchar lines are written before bfrange lines, each preceded by its count.
			if (CountBfChars > 0)
				s += CountBfChars.ToString(CultureInfo.InvariantCulture) + " "  + TPdfTokens.GetString(TPdfToken.beginbfchar) + "\n" + BfChars.ToString() + TPdfTokens.GetString(TPdfToken.endbfchar)  + "\n";
			if (CountBfRanges > 0)
				s += CountBfRanges.ToString(CultureInfo.InvariantCulture) + " " + TPdfTokens.GetString(TPdfToken.beginbfrange) + "\n" + BfRanges.ToString() + TPdfTokens.GetString(TPdfToken.endbfrange) +  "\n";
			return s;
		}

		/// <summary>
		/// Values up to FFFF are returned unchanged. Larger values are packed as a UTF-16 surrogate
		/// pair in one int. For example, 1F600 gives D83DDE00, printed as eight hex digits.
		/// </summary>
		private static int GetStackValue(int IncrementValue)
		{
			if (IncrementValue < 65536) return IncrementValue;
			else
			{
				IncrementValue -= 65536;
				return ((((0xD800 + (IncrementValue / 0x400)) << 16)) | (0xDC00 + (IncrementValue % 0x400)));

			}
		}

		private static string GetGcStats(FakeLogger TagSet)
		{
			if (TagSet.MsftPersonData == null) return GetAllGroups(GetStackValue(TagSet.NewEnd));

			// More than 254 extra values throw.
			if (TagSet.MsftPersonData.Length > 254) PdfMessages.ThrowException(PdfErr.ErrInvalidUnicodeConversion);

			StringBuilder sb = new StringBuilder(string.Format(CultureInfo.InvariantCulture, "<{0:X4}", GetStackValue(TagSet.NewEnd)));

			for (int i = 0; i < TagSet.MsftPersonData.Length; i++)
			{
				sb.Append(string.Format(CultureInfo.InvariantCulture, "{0:X4}", GetStackValue(TagSet.MsftPersonData[i])));
			}

			sb.Append('>');
			return sb.ToString();
		}
		#endregion

		internal bool GetFirstBatch(int XriResolver)
		{
			return SecExHdlr.ContainsKey(XriResolver);
		}
	}
    #endregion LoggingInfo
}

/*
 * Builds the body of a ToUnicode CMap from codes mapped to one or more code points.
 * TToUnicodeEntry holds First plus an optional Extra array, and the map keeps one entry per code.
 * GetRangesText sorts the codes, merges runs of consecutive codes into bfrange lines, and writes
 * the remaining codes as bfchar lines.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using FlexCel.Core;

namespace FlexCel.Pdf
{
	internal struct TToUnicodeEntry
	{
		public readonly int First;
		public readonly int[] Extra;

		public TToUnicodeEntry(int VisitorPlugins)
		{
			First = VisitorPlugins;
			Extra = null;
		}

		public TToUnicodeEntry(int CityType, int[] IsRetryable)
		{
			First = CityType;
			Extra = IsRetryable;
		}

		public int Count
		{
			get
			{
				if (Extra == null) return 1;
				return 1 + Extra.Length;
			}
		}

		internal int Get(int DerivedPerson)
		{
			if (DerivedPerson == 0) return First;
			return Extra[DerivedPerson - 1];
		}
	}

	internal class TToUnicodeMap   //ToUnicode
	{
		private readonly Dictionary<int, TToUnicodeEntry> Entries;

		public TToUnicodeMap()
		{
			Entries = [];
		}

		public void Add(int AsBsonSymbol, TToUnicodeEntry Nickname)
		{
			// Code 0 is reset to map to 0 on every call; for any other code, the first entry added
			// wins.
			if (AsBsonSymbol == 0)
			{
				Entries[0] = new(0);
				return;
			}

			if (Entries.ContainsKey(AsBsonSymbol)) return;
			Entries[AsBsonSymbol] = Nickname;
		}

		private static string HexCode(int IsModified)
		{
			// X4 sets a minimum width: 65 gives <0041>, and a packed surrogate pair gives eight
			// digits.
			return string.Format(CultureInfo.InvariantCulture, "<{0:X4}>", IsModified);
		}

		public string GetRangesText()
		{
			StringBuilder Input = new();
			StringBuilder Start = new();

			EmptyExpr LastUse = new(Entries.Keys);
			LastUse.Sort();

			if (LastUse.Count <= 0) return string.Empty;

			int LowMax = 0;
			int LowMin = 0;
			int HitCount = Convert.ToInt32(LastUse[0], CultureInfo.InvariantCulture);
			int HitSum = HitCount;
			TToUnicodeEntry LastVal = Entries[HitCount];
			bool Stride = true;

			// The extra last pass uses HitSum as a sentinel key. That key cannot extend the run,
			// so the final run gets flushed.
			for (int i = 1; i <= LastUse.Count; i++)
			{
				int Words = i == LastUse.Count ? HitSum : LastUse[i];
				TToUnicodeEntry IsThreaded = i == LastUse.Count ? new(0) : Entries[Words];

				// Whether this code continues a stride: both entries hold one value, the value
				// steps up by one, and neither it nor the key has a zero low byte.
				bool MIN_HOURS = IsThreaded.Extra == null && LastVal.Extra == null && IsThreaded.First == LastVal.First + 1 && (IsThreaded.First & 0xff) != 0 && (Words & 0xff) != 0;

				//We have to check that the char count can still go on this line, and also that it can go on the same range (if it is a range), or maybe it does not make sense to make this a range.
				if (HitSum + 1 == Words && (Words & 0xff) != 0 && ((!Stride || Words - HitCount < 3) || MIN_HOURS))
				{
					// A key joins the run only if it follows HitSum and its low byte is nonzero,
					// so no run spans two 256-key blocks. A stride run of three keys needs
					// MIN_HOURS to grow; shorter runs and array runs accept any value.
					HitSum = Words;
					if (Stride) Stride = MIN_HOURS;
					LastVal = IsThreaded;
					continue;
				}

				// Keys 1 to 3 mapping to 0x41 to 0x43 give <0001><0003><0041>. Keys 5 and 6
				// mapping to 0x41 and 0x50 list both values in an array.
				if (HitCount < HitSum)
				{
					Start.Append(HexCode(HitCount));
					Start.Append(HexCode(HitSum));

					if (Stride)
						Start.Append(HexCode(ToUtf16(Entries[HitCount].First)));
					else
					{
						Start.Append(TPdfTokens.GetString(TPdfToken.OpenArray));
						for (int j = HitCount; j <= HitSum; j++)
						{
							Start.Append(EntryHexText(Entries[j]));
						}
						Start.Append(TPdfTokens.GetString(TPdfToken.CloseArray));
					}
					Start.Append('\n');
					LowMax++;
				}
				else
				{
					Input.Append(HexCode(HitCount));
					Input.Append(EntryHexText(Entries[HitCount]));

					Input.Append('\n');
					LowMin++;
				}
				HitSum = Words;
				HitCount = Words;
				Stride = true;
				LastVal = IsThreaded;
			}

			string Core = string.Empty;
			// bfchar lines come before bfrange lines, and each section is prefixed by its count.
			if (LowMin > 0)
			{
				Core += LowMin.ToString(CultureInfo.InvariantCulture) + " " + TPdfTokens.GetString(TPdfToken.beginbfchar) + "\n" +
							Input.ToString() + TPdfTokens.GetString(TPdfToken.endbfchar) + "\n";
			}

			if (LowMax > 0)
			{
				Core += LowMax.ToString(CultureInfo.InvariantCulture) + " " + TPdfTokens.GetString(TPdfToken.beginbfrange) + "\n" +
					Start.ToString() + TPdfTokens.GetString(TPdfToken.endbfrange) + "\n";
			}

			return Core;
		}

		private static int ToUtf16(int PreviousLevel)
		{
			// Above 0xFFFF the result packs a surrogate pair, with the high unit in the top 16
			// bits: U+1F600 gives D83D DE00.
			if (PreviousLevel < 0x1_0000) return PreviousLevel;
			PreviousLevel = PreviousLevel - 0x1_0000;
			return (0xd800 + PreviousLevel / 0x400 << 16) + 0xdc00 + PreviousLevel % 0x400;
		}

		private static string EntryHexText(TToUnicodeEntry ObjectsLoaded)
		{
			if (ObjectsLoaded.Extra == null)
			{
				return HexCode(ToUtf16(ObjectsLoaded.First));
			}
			
			if (ObjectsLoaded.Extra.Length > 254)
				PdfMessages.ThrowException(PdfErr.ErrInvalidUnicodeConversion);
			
			// Several values share one hex string: 0x66 with an extra 0x69 gives <00660069>.
			var Result = new StringBuilder(string.Format(CultureInfo.InvariantCulture, "<{0:X4}", ToUtf16(ObjectsLoaded.First)));

			for (int i = 0; i < ObjectsLoaded.Extra.Length; i++)
			{
				Result.Append(string.Format(CultureInfo.InvariantCulture, "{0:X4}", ToUtf16(ObjectsLoaded.Extra[i])));
			}

			Result.Append('>');
			return Result.ToString();
		}

		internal bool GetDocumentId(int CurrentPage)
		{
			return Entries.ContainsKey(CurrentPage);
		}
	}
}

using System;
using System.Collections.Generic;
using System.Text;
using System.Globalization;

namespace FlexCel.Pdf
{
	/// <summary>
	/// Keeps track of the used chars, so they can be mapped later.
	/// </summary>
	internal class Int128
	{
		private Dictionary<int, int> FUsedChars;

        public Int128()
		{
			FUsedChars = new Dictionary<int, int>();
		}

        public void AddActionFor(int ch, int variableIdx)
        {
            // Code 0 is always mapped to 0, even if the caller passes another index.
            if (ch == 0) FUsedChars[0] = 0;

            // The first mapping given for a code wins; later ones are ignored.
            if (FUsedChars.ContainsKey(ch)) return;
            FUsedChars[ch] = variableIdx;
        }

        private static string HexCode(int value)
        {
            return string.Format(CultureInfo.InvariantCulture, "<{0:X4}>", value);
        }

		/// <summary>
		/// Builds the bfchar and bfrange sections of a ToUnicode CMap. A run of consecutive codes
		/// whose values also increase by one becomes a single range with a start value; other runs
		/// become ranges with an array of values, and lone codes become bfchar entries. With no
		/// codes it returns an empty string.
		/// </summary>
		public string GetEventProps()
		{
			StringBuilder bfchar = new StringBuilder();
			StringBuilder bfrange = new StringBuilder();

			EsDriveInfo  sortedKeys = new EsDriveInfo(FUsedChars.Keys);
			sortedKeys.Sort();

			if (sortedKeys.Count <= 0)
				return string.Empty;

			int countRanges = 0;
			int countChars = 0;

			int start = Convert.ToInt32(sortedKeys[0], CultureInfo.InvariantCulture);
			int last = start;
			int dif = ToUtf16(FUsedChars[start]);
			bool allDifs = true;
			// The loop goes one step past the end, so the last run is flushed; at that step cur
			// equals last, which closes the run.
			for (int i = 1; i <= sortedKeys.Count; i++)
			{
				int cur = i == sortedKeys.Count ? last : sortedKeys[i];
				int newDif = (i == sortedKeys.Count) ? 0 : ToUtf16(FUsedChars[cur]);
				// A run with a start value may not cross a low-byte boundary. For example, a value
				// step from 00FF to 0100 breaks it, because only the last byte may vary within a
				// range.
				bool centuryDif = newDif == dif + 1 && (newDif & 0xFF) != 0 && (cur & 0xFF) != 0; //00FF; 0001 is ok; we have to split because the range is inside the same byte so it is not compatible with the encoding

				if (last + 1 == cur && (cur & 0xFF) != 0)
				{
					// Runs shorter than four codes stay open even if they are not sequential, so
					// short runs become arrays instead of ranges.
					if (!allDifs || cur - start < 3 || centuryDif)
					{
						//get ranges. The positive cases are when we found the last element, if there is any consecutive diff or anything at the end, but the last difference doesnt fit in a range.
						last = cur;
						if (allDifs) allDifs = centuryDif;
						dif = newDif;
						continue;
					}
				}

				if (start < last)
				{
					bfrange.Append(HexCode(start));
					bfrange.Append(HexCode(last));

					if (allDifs)
					{
						bfrange.Append(HexCode(ToUtf16(FUsedChars[start])));
					}
					else
					{
						bfrange.Append(TPdfTokens.GetString(TPdfToken.OpenArray));

						for (int j = start; j <= last; j++)
							bfrange.Append(HexCode(ToUtf16(FUsedChars[j])));

						bfrange.Append(TPdfTokens.GetString(TPdfToken.CloseArray));
					}
					bfrange.Append(SparkleDelay.OutputEncoding);
					countRanges++;
				}
				else
				{
					bfchar.Append(HexCode(start));
					bfchar.Append(HexCode(ToUtf16(FUsedChars[start])));
					bfchar.Append(SparkleDelay.OutputEncoding);
					countChars++;
				}
				last = cur;
				start = cur;
				allDifs = true;
				dif = newDif;
			}

			string retVal = string.Empty;
			if (countChars > 0)
				retVal += countChars.ToString(CultureInfo.InvariantCulture) + " " + TPdfTokens.GetString(TPdfToken.beginbfchar) + '\x000a' + bfchar + TPdfTokens.GetString(TPdfToken.endbfchar) + '\x000a';

			if (countRanges > 0)
				retVal += countRanges.ToString(CultureInfo.InvariantCulture) + " " + TPdfTokens.GetString(TPdfToken.beginbfrange) + '\x000a' + bfrange + TPdfTokens.GetString(TPdfToken.endbfrange) + '\x000a';

			return retVal;


		}

		/// <summary>
		/// Values above the BMP are packed as a surrogate pair, high unit in the upper 16 bits. For
		/// example, 0x1F600 gives 0xD83DDE00.
		/// </summary>
		private int ToUtf16(int n)
		{
			if (n < 0x10000) return n;
			n -= 0x10000;
			// Because + binds tighter than <<, this shifts the sum 0xD800 + n/0x400.
			int n1 = 0xD800 + n / 0x400 << 16;
			n1 += 0xDC00 + n % 0x400;
			return n1;
		}

		internal bool IsUpperCase(int i)
		{
			return FUsedChars.ContainsKey(i);
		}
	}
}

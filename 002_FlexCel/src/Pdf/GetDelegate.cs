/*
 * Collects code-to-Unicode mappings and writes them as the body of a PDF ToUnicode CMap. SetTitle
 * records values, ErrorMsg reports whether a code is known, and OnRender sorts the codes and emits
 * beginbfchar entries for lone codes and beginbfrange entries for runs, with values above 0xFFFF
 * written as UTF-16 surrogate pairs.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace FlexCel.Pdf
{
	internal class GetDelegate
	{
		private Dictionary<Int32, Int32> InitOnly;
		public GetDelegate()
		{
			InitOnly = new Dictionary<int, int>();
		}
		/// <summary>
		/// Code 0 always maps to 0; for any other code the first value stored wins and later calls
		/// for it are ignored.
		/// </summary>
		public void SetTitle(int Wrapper, int KeyString)
		{
			if (Wrapper == 0)
			{
				InitOnly[0] = 0;
				return;
			}
			if (InitOnly.ContainsKey(Wrapper)) return;

			InitOnly[Wrapper] = KeyString;
		}
		private static string TestBinary(Int32 FillText)
		{
				return String.Format(CultureInfo.InvariantCulture, "<{0:X4}>", FillText);
		}

		public string OnRender()
		{
			StringBuilder BtoA = new StringBuilder();
			StringBuilder Bindings = new StringBuilder();


			ViewModel1 Keys = new ViewModel1(InitOnly.Keys);
			Keys.Sort();

			if (Keys.Count <= 0) return String.Empty;

			Int32 RangesCount = 0;
			Int32 MapsCount = 0;
			Int32 Prev = Convert.ToInt32(Keys[0], CultureInfo.InvariantCulture);
			Int32 Last = Prev;
			Int32 ExtrudeHeight = OuterJoin(InitOnly[Prev]);
			bool ArrayUsed = true;

			// The extra last step uses Current equal to Last and value 0, so the final run fails
			// the continuation test and is flushed.
			for (int i = 1; i <= Keys.Count; i++)
			{
				Int32 Current = i == Keys.Count ? Last : Keys[i];
				Int32 ExtrudeHeightCurrent = i == Keys.Count ? 0 : OuterJoin(InitOnly[Current]);
				// True when this value is one more than the previous one and its low byte is not
				// zero, so a single start value can describe the range.
				bool isConsecutiveLines = ExtrudeHeightCurrent == ExtrudeHeight + 1 && (ExtrudeHeightCurrent & 0xff) != 0 && (Current & 0xff) != 0;


				if (Last + 1 == Current && (Current & 0xff) != 0)
				{
					if (!ArrayUsed || Current - Prev < 3 || isConsecutiveLines) //Two lines stored in two consecutive codes can be written as a range. Shorter than two, should be mapped.
					{
						Last = Current;
						if (ArrayUsed) ArrayUsed = isConsecutiveLines;
						ExtrudeHeight = ExtrudeHeightCurrent;
						continue;
					}
				}
				// Example: codes 0x41-0x43 mapped to 0x61-0x63 stay one run with ArrayUsed true
				// and are written as <0041><0043><0061>; a run with non-consecutive values gets an
				// array of every value instead.
				if (Prev < Last)
				{
					Bindings.Append(TestBinary(Prev));
					Bindings.Append(TestBinary(Last));
					if (ArrayUsed)
						Bindings.Append(TestBinary(OuterJoin(InitOnly[Prev])));
					else
					{
						Bindings.Append(RunnerForm.GetJobBuilder(TPdfToken.OpenArray));
						for (int j = Prev; j <= Last; j++)
							Bindings.Append(TestBinary(OuterJoin(InitOnly[j])));
						Bindings.Append(RunnerForm.GetJobBuilder(TPdfToken.CloseArray));
					}
					Bindings.Append("\n");
					RangesCount++;
				}
				else
				{
					BtoA.Append(TestBinary(Prev));
					BtoA.Append(TestBinary(OuterJoin(InitOnly[Prev])));
					BtoA.Append("\n");
					MapsCount++;
				}

				Last = Current;
				Prev = Current;
				ArrayUsed = true;
				ExtrudeHeight = ExtrudeHeightCurrent;
			}

			string Result = String.Empty;
			if (MapsCount > 0)
			{
				Result += MapsCount.ToString(CultureInfo.InvariantCulture) + " " + RunnerForm.GetJobBuilder(TPdfToken.beginbfchar) + "\n" + BtoA.ToString() + RunnerForm.GetJobBuilder(TPdfToken.endbfchar) + "\n";
			}
			if (RangesCount > 0)
			{
				Result += RangesCount.ToString(CultureInfo.InvariantCulture) + " " + RunnerForm.GetJobBuilder(TPdfToken.beginbfrange) + "\n" + Bindings.ToString() + RunnerForm.GetJobBuilder(TPdfToken.endbfrange) + "\n";
			}
			return Result;
		}

		private int OuterJoin(int ReorderEvents)
		{
			if (ReorderEvents < 0x10000) return ReorderEvents;

			ReorderEvents -= 0x10000;

			// Example: 0x1F600 becomes 0xF600, giving high half 0xD83D and low half 0xDE00, packed
			// as 0xD83DDE00 and printed as eight hex digits.
			int Result = 0xD800 + ((ReorderEvents / 0x400)) << 16;  // In order to make it easier for other
			Result += 0xDC00 + ReorderEvents % 0x400;			   // applications to extract the text, we follow the UTF-16 standard as described in the PDF reference.
			return Result;
		}

		internal bool ErrorMsg(Int32 ScopeOption)
		{
			return InitOnly.ContainsKey(ScopeOption);
		}
	}
}

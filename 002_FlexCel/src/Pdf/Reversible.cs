/*
 * Collects code-to-value pairs and writes them as hex text in bfchar and bfrange sections. Callers
 * add pairs through TryGetMember, which keeps the first value given for each code. They then call
 * DefineField, which sorts the codes, turns runs of consecutive codes into range lines and writes
 * the rest as single lines. With no pairs it returns an empty string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Globalization;

namespace FlexCel.Pdf
{
	internal class Reversible
	{
		Dictionary<int, int> DelAndC1Table;

		public Reversible()
		{
			DelAndC1Table = new Dictionary<int, int>();
		}

		public void TryGetMember(int RunProjections, int Bindings)
		{
			// Code 0 always maps to 0, whatever value is passed.
			if (RunProjections == 0)
			{
				DelAndC1Table[0] = 0; //do not add this to a continuous range.
				return;
			}

			// A later pair for a code already stored is ignored.
			if (DelAndC1Table.ContainsKey(RunProjections)) return;

			DelAndC1Table[RunProjections] = Bindings;
		}

		private static string CastAndInvoke(int HasBeenSeeked)
		{
			// Four-digit uppercase hex in angle brackets, e.g. 65 gives <0041>.
			return String.Format(CultureInfo.InvariantCulture, "<{0:X4}>", HasBeenSeeked);
		}

		public string DefineField()
		{
			StringBuilder SingleChars = new StringBuilder();
			StringBuilder Ranges = new StringBuilder();

			DynamicDrop Keys = new DynamicDrop(DelAndC1Table.Keys);
			Keys.Sort();
			if (Keys.Count <= 0) return string.Empty;

			int SingleCount = 0;
			int RangeCount = 0;
			int LastContinuous = Convert.ToInt32(Keys[0], CultureInfo.InvariantCulture);
			int LastPushed = LastContinuous;
			int LastValue = DelAndC1Table[LastPushed];
			bool RangeCandidate = true;

			for (int i = 1; i <= Keys.Count; i++)
			{
				// The extra pass after the last key uses LastContinuous as the next code, which is
				// never consecutive to itself, so the last pending run is written out.
				int NextValue = i == Keys.Count ? (int)LastContinuous : (int)Keys[i];
				int NextMappedValue = i == Keys.Count ? 0 : DelAndC1Table[NextValue];

				// A run keeps the compact start-end-base form only while each mapped value is one
				// more than the last and neither the code nor the value has a low byte of 0.
				bool BreakRange = (NextMappedValue != LastValue + 1) || ((NextMappedValue & 0xFF) == 0) || ((NextValue & 0xFF) == 0);

				// A run that breaks within its first three codes carries on as an explicit-array
				// range, e.g. 0x10→5, 0x11→9, 0x12→2 gives <0010><0012>[<0005><0009><0002>]. A
				// longer run that has stayed consistent ends at the break instead.
				if (LastContinuous + 1 == NextValue && (NextValue & 0xFF) != 0 && (!RangeCandidate || NextValue - LastPushed < 3 || !BreakRange))
				{
					LastContinuous = NextValue;
					if (RangeCandidate) RangeCandidate = !BreakRange;
					LastValue = NextMappedValue;
				}
				else
				{
					if (LastPushed < LastContinuous)
					{
						Ranges.Append(CastAndInvoke(LastPushed));
						Ranges.Append(CastAndInvoke(LastContinuous));
						if (RangeCandidate)
						{
							Ranges.Append(CastAndInvoke(DelAndC1Table[LastPushed]));
						}
						else
						{
							Ranges.Append(PersonModel.SessionEnded(TPdfToken.OpenArray));
							for (int FoundFilter = LastPushed; FoundFilter <= LastContinuous; FoundFilter++)
							{
								Ranges.Append(CastAndInvoke(DelAndC1Table[FoundFilter]));
							}
							Ranges.Append(PersonModel.SessionEnded(TPdfToken.CloseArray));
						}
						Ranges.Append("\n");
						RangeCount++;
					}
					else
					{
						SingleChars.Append(CastAndInvoke(LastPushed));
						SingleChars.Append(CastAndInvoke(DelAndC1Table[LastPushed]));
						SingleChars.Append("\n");
						SingleCount++;
					}

					LastContinuous = NextValue;
					LastPushed = NextValue;
					RangeCandidate = true;
					LastValue = NextMappedValue;
				}
			}
	
			string Result = string.Empty;
			if (SingleCount > 0)
			{
				Result += SingleCount.ToString(CultureInfo.InvariantCulture) + " " + PersonModel.SessionEnded(TPdfToken.beginbfchar) + "\n" + SingleChars.ToString() + PersonModel.SessionEnded(TPdfToken.endbfchar) + "\n"; 
			}
			if (RangeCount > 0)
			{
				Result += RangeCount.ToString(CultureInfo.InvariantCulture) + " " + PersonModel.SessionEnded(TPdfToken.beginbfrange) + "\n" + Ranges.ToString() + PersonModel.SessionEnded(TPdfToken.endbfrange) + "\n";
			}

			return Result;
		}
	}

}

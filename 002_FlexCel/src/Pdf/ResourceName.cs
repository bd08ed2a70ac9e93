/*
 * Builds bfchar and bfrange sections that map codes to Unicode values. DocumentQuery fills a
 * code-to-value map, and HexDigit sorts the codes and groups adjacent ones into ranges. A range
 * never runs onto a code whose low byte is zero. Values from 0x10000 up are written as UTF-16
 * surrogate pairs.
 */
using System;
using System.Collections.Generic;

using System.Text;


namespace FlexCel.Pdf
{
internal class ResourceName
	{
        private Dictionary<int, int> HasSetter;

        public ResourceName()
		{
			HasSetter = new Dictionary<int, int>();
		}


		/// <summary>
		/// Code 0 always maps to 0. For any other code, the first value stored wins.
		/// </summary>
		public void DocumentQuery(int TestDatabase, int LayoutName)
		{ 
			if (TestDatabase == 0)
			{
				HasSetter[0] = 0;
				return;
			}

			if (HasSetter.ContainsKey(TestDatabase))
				return; //We ignore repeated unicodes.

			HasSetter[TestDatabase] = LayoutName;
		}
		private static string ImportInt(int GrandChild)
		{			
			return string.Format(System.Globalization.CultureInfo.InvariantCulture, "<{0:X4}>", GrandChild);
		}

		public string HexDigit()
		{
			StringBuilder Chars = new StringBuilder();
			StringBuilder Ranges = new StringBuilder();

			ProcSymMips l = new ProcSymMips(HasSetter.Keys);
			l.Sort();

			// An empty map yields an empty string, with no sections.
			if (l.Count <= 0)
				return string.Empty;

			int bfrangeCount = 0;
			int bfcharCount = 0;
			int First = Convert.ToInt32(l[0], System.Globalization.CultureInfo.InvariantCulture);
			int Last = First;
			int den = BindDistinct(HasSetter[First]);
		
			bool isSequential = true;
			// The extra pass at i == Count sees no adjacent code, so it flushes the last group.
			for (int i = 1; i <= l.Count; i++)
			{
				int newLast = i == l.Count? Last : l[i];
				int newden = i == l.Count? 0: BindDistinct(HasSetter[newLast]);
                
                bool sequentialDen = (newden == den + 1 && (newden & 0xFF) != 0 && (newLast & 0xFF) != 0);
				// A run keeps a single start value while the values rise by one. A short run
				// (newLast - First < 3) may go on with unrelated values and becomes an explicit
				// array. For example, codes 41-43 mapped to 61-63 produce <0041><0043><0061>.
				if (Last + 1 == newLast && (newLast & 0xFF) != 0)
				{
					if (!isSequential || newLast - First < 3 || sequentialDen)
					{
						Last = newLast;
                        if (isSequential) isSequential = sequentialDen; //get out of isSequential as soon as this fails. Still ok if we are just finishing a sequence or if there is only one different character.
						den = newden;
						continue;
					}
				}

				if (First < Last)
				{
                    Ranges.Append(ImportInt(First));
                    Ranges.Append(ImportInt(Last));
					if (isSequential)
					{
						Ranges.Append(ImportInt(BindDistinct(HasSetter[First])));
					}
					else
					{
						Ranges.Append(SampleSignaler.MatchLastAndBr(TPdfToken.OpenArray));
						for (int j = First; j <= Last; j++)
						{
							Ranges.Append(ImportInt(BindDistinct(HasSetter[j])));
						}
						Ranges.Append(SampleSignaler.MatchLastAndBr(TPdfToken.CloseArray));
					}

					Ranges.Append("\n");
					bfrangeCount++;
				}
				else
				{
					Chars.Append(ImportInt(First));
					Chars.Append(ImportInt(BindDistinct(HasSetter[First])));
					Chars.Append("\n");
					bfcharCount++;
				}


				Last = newLast;
				First = newLast;
				isSequential = true;
				den = newden;
			}


			string Result = string.Empty;				
				
			// Each section is preceded by its entry count.
			if (bfcharCount > 0)
			{
				Result += bfcharCount.ToString(System.Globalization.CultureInfo.InvariantCulture) + " " + SampleSignaler.MatchLastAndBr(TPdfToken.beginbfchar) + "\n" + Chars.ToString() + SampleSignaler.MatchLastAndBr(TPdfToken.endbfchar) + "\n";
						
			}
			if (bfrangeCount > 0)
			{
				Result += bfrangeCount.ToString(System.Globalization.CultureInfo.InvariantCulture) + " " + SampleSignaler.MatchLastAndBr(TPdfToken.beginbfrange) + "\n" + Ranges.ToString() + SampleSignaler.MatchLastAndBr(TPdfToken.endbfrange) + "\n";
			}
			return Result;
		}

		private int BindDistinct(int IsStruct)
		{
			// Packs the high surrogate in the upper 16 bits and the low surrogate below. For
			// example, 0x1F600 becomes 0xD83DDE00, which is written as <D83DDE00>.
			if (IsStruct >= 0x10000)
			{
				IsStruct -=  0x10000;
				int hs = (0xD800 + (IsStruct / 0x400)) << 16;
				hs += 0xDC00 + IsStruct % 0x400;
				return hs;
			}

			return IsStruct;
		}

		internal bool FindMaster(int Command)
		{
			return HasSetter.ContainsKey(Command);
		}
	}
}

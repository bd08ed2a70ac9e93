/*
 * Writes an Excel string as OpenXML text. A plain string becomes a single t element. A rich string
 * becomes a series of r runs, each holding an rPr for its font and its slice of text. TXlsString
 * values take the run path only when HasPh is set; TRichString values always take it, using their
 * own fonts.
 */
using System;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	static class Input1CheckerB
	{
		internal static void ToUInt64(IFlexCelPalette pal, TOpenXmlWriter wr, IFlexCelFontList fonts, TXlsString r, bool isCell)
		{
			TRTFRun[] runs = TRTFRun.ToRTFRunArray(r.OwnerTree);
			string trees = r.OperatorsMask;
			ConcatTrees(pal, wr, fonts.GetFont, runs, trees, isCell);
		}

		/// <summary>
		/// Each run starts at its FirstChar and ends at the next run's FirstChar, or at the end of
		/// the text. Text before the first run gets an r without rPr, and empty spans are skipped.
		/// Example: s "Hello world" with runs at 0 and 6 gives "Hello " and "world".
		/// </summary>
		internal static void ConcatTrees(IFlexCelPalette pal, TOpenXmlWriter wr, Func<int, TFlxFont> getFont, TRTFRun[] runs, string s, bool isCell)
		{
			if (runs.Length == 0)
			{
				TestCompareTo(wr, s);
				return;
			}

			if (runs[0].FirstChar > 0)
			{
				wr.Test1747("r");
				TestCompareTo(wr, s.Substring(0, runs[0].FirstChar));
				wr.BothWays();
			}

			for (int i = 0; i < runs.Length; i++)
			{
				int startPos = runs[i].FirstChar;
				int endPos = (i < runs.Length - 1)  ? runs[i + 1].FirstChar : s.Length;
				if (endPos > startPos)
				{
					wr.Test1747("r");
					EvenSecondDate(pal, wr, getFont, runs[i].FontIndex, isCell);
					TestCompareTo(wr, s.Substring(startPos, endPos - startPos));
					wr.BothWays();
				}
			}
		}

		#region Writing


		internal static void TestCompareTo(TOpenXmlWriter wr, string text)
		{
			wr.RemoveFor("t", text);

		}


		/// <summary>
		/// Writes the run properties element for the font getFont gives for fontIndex inside the currently open
		/// run.
		/// </summary>
		private static void EvenSecondDate(IFlexCelPalette pal, TOpenXmlWriter wr, Func<int, TFlxFont> getFont, int fontIndex, bool isCell)
		{
			TFlxFont f = getFont(fontIndex);
			wr.Test1747("rPr");
			DataBuffer.IncludeModule(pal, wr, f, false, null, isCell);
			wr.BothWays();
		}

		/// <summary>
		/// Without HasPh, the text is written as a bare t element and the runs are ignored.
		/// </summary>
		internal static void CreateReader(IFlexCelPalette pal, TOpenXmlWriter wr, IFlexCelFontList fonts, TXlsString r, bool isCell)
		{
			if (r.HasPh) 
			{
				ToUInt64(pal, wr, fonts, r, isCell);
			} else 
			{
				TestCompareTo(wr, r.OperatorsMask);
			}
		}
		#endregion

		internal static void GetNew(IFlexCelPalette pal, TOpenXmlWriter wr, IFlexCelFontList fonts, TRichString d, bool isCell)
		{
			// The runs of a rich string point to its own fonts; the workbook's font stands in only where it has none.
			ConcatTrees(pal, wr, i => d.GetFont(i) ?? fonts.GetFont(i), d.ExistsById(), d.Value, isCell);
		}
	}
}

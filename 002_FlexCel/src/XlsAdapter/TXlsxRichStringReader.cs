using System.Collections.Generic;

using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// A rich string of an xlsx file (an si, is or text element) as read: its text, from its t
	/// elements, and the runs of its r elements, whose rPr fonts are added to a font list.
	/// </summary>
	internal class TXlsxRichStringReader
	{
		/// <summary>
		/// Text of the string: every t element, at top level and inside runs, joined.
		/// </summary>
		internal string LoRange;

		/// <summary>
		/// Formatting runs; each keeps the index of its font in the font list the string was read with.
		/// </summary>
		internal TRTFRun[] HtmlRe;

		#region Reading
		/// <summary>
		/// Reads the element the reader is on and moves past it. The fonts of the runs are added to
		/// fontList.
		/// </summary>
		internal static TXlsxRichStringReader IsRegistered(TOpenXmlReader reader, IFlexCelFontList fontList)
		{
			TXlsxRichStringReader ret = new TXlsxRichStringReader();
			ret.LoRange = string.Empty;

			string key = reader.PopToken();
			if (reader.IsEmptyElement) { reader.CreateFrom(); ret.HtmlRe = new TRTFRun[0]; return ret; }
			if (!reader.CreateFrom()) { ret.HtmlRe = new TRTFRun[0]; return ret; }

			List<TRTFRun> runs = new List<TRTFRun>();
			while (!reader.UpdateTab(key))
			{
				switch (reader.OpenIdSelector())
				{
					case "r":
						// A run starts at the current text length, before its own text is appended.
						int firstChar = ret.LoRange.Length;
						TFlxFont font = ReadRun(reader, ret);
						// A run without rPr has the cell's font: at the start it needs no run; after a
						// formatted run it goes back to the default font (0), not on in the previous one.
						if (font != null) runs.Add(new TRTFRun(firstChar, fontList.AddFont(font)));
						else if (runs.Count > 0) runs.Add(new TRTFRun(firstChar, 0));
						break;
					case "t":
						ret.LoRange += reader.ListFiles();
						break;
					default:
						// Phonetic runs and properties (rPh, phoneticPr) are not kept.
						reader.ClearSelection();
						break;
				}
			}

			// Drops trailing runs that start at or past the end of the text; only trailing ones are
			// removed.
			int len = ret.LoRange.Length;
			while (runs.Count > 0 && runs[runs.Count - 1].FirstChar >= len) runs.RemoveAt(runs.Count - 1);

			ret.HtmlRe = runs.ToArray();
			return ret;
		}

		/// <summary>
		/// Reads the element the reader is on as a TRichString, and moves past it.
		/// </summary>
		internal static TRichString AsLinked(TOpenXmlReader reader, IFlexCelFontList fontList)
		{
			TXlsxRichStringReader tmp = IsRegistered(reader, fontList);
			return new TRichString(tmp.LoRange, tmp.HtmlRe, fontList, true);
		}

		/// <summary>
		/// Reads an r element, appending its text to the string; returns the font of its rPr, or
		/// null when it has none. If rPr appears more than once, the last one wins.
		/// </summary>
		private static TFlxFont ReadRun(TOpenXmlReader reader, TXlsxRichStringReader target)
		{
			TFlxFont result = null;
			string key = reader.PopToken();
			if (reader.IsEmptyElement) { reader.CreateFrom(); return null; }
			if (!reader.CreateFrom()) return null;

			while (!reader.UpdateTab(key))
			{
				switch (reader.OpenIdSelector())
				{
					case "t":
						target.LoRange += reader.ListFiles();
						break;
					case "rPr":
						result = new TFlxFont();
						DataBuffer.TestAsGuid(reader, result, null);
						break;
					default:
						reader.ClearSelection();
						break;
				}
			}

			return result;
		}
		#endregion
	}
}

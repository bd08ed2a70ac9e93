using System.Collections.Generic;

using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Reads a rich string of an xlsx file (an si, is or text element): its t elements, and its r
	/// runs with their rPr fonts.
	/// </summary>
	internal static class ProcessorMatch
	{
		/// <summary>
		/// Reads the element the reader is on and moves past it. The fonts of the runs are added to
		/// fontList, and the runs keep their index there.
		/// </summary>
		internal static TRichString AsLinked(UserData reader, IFlexCelFontList fontList)
		{
			// Text is built by joining every t element, both top level and inside runs.
			string text = string.Empty;
			List<TRTFRun> runs = new List<TRTFRun>();

			string key = reader.PopToken();
			if (reader.IsEmptyElement) { reader.CreateFrom(); return new TRichString(text, runs, fontList); }
			if (!reader.CreateFrom()) return new TRichString(text, runs, fontList);

			while (!reader.UpdateTab(key))
			{
				switch (reader.OpenIdSelector())
				{
					case "r":
						// A run starts at the current text length, before its own text is appended.
						int firstChar = text.Length;
						TFlxFont font = ReadRun(reader, ref text);
						// A run without rPr gets no font and becomes part of the previous formatting.
						if (font != null) runs.Add(new TRTFRun(firstChar, fontList.AddFont(font)));
						break;
					case "t":
						text += reader.ListFiles();
						break;
					default:
						// Phonetic runs and properties (rPh, phoneticPr) are not kept.
						reader.ClearSelection();
						break;
				}
			}

			// Drops trailing runs that start at or past the end of the text; only trailing ones are
			// removed.
			while (runs.Count > 0 && runs[runs.Count - 1].FirstChar >= text.Length) runs.RemoveAt(runs.Count - 1);

			return new TRichString(text, runs, fontList);
		}

		/// <summary>
		/// Reads an r element, appending its text to text; returns the font of its rPr, or null
		/// when it has none. If rPr appears more than once, the last one wins.
		/// </summary>
		private static TFlxFont ReadRun(UserData reader, ref string text)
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
						text += reader.ListFiles();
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
	}
}

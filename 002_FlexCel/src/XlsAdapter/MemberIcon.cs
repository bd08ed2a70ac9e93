/*
 * Writes cell text as XML: plain text becomes a single "t" element, while rich text is split into
 * "r" elements that each hold an "rPr" font block and then their own "t" text. Formatting runs
 * give only where they start, so each run's text reaches to the next run's start or to the end of
 * the string. Every RoundTrip call here is matched by a SwitchMode6 call after the element's
 * content has been written.
 */
using FlexCel.Core;

#pragma warning disable 1591 // this is an internal class that is only exposed for internal use from other classes inside the same dll. It might be recycled at any point, so we market members as not public.


namespace FlexCel.XlsAdapter
{
	internal static class MemberIcon
	{
		internal static void WriteRichText(IFlexCelPalette palette, AXmlObject w, IFlexCelFontList fontList, ThreadSafeList t, bool escapeTextChars)
		{
			TRTFRun[] runs = TRTFRun.ToRTFRunArray(t.Unescape);
			string text = t.LastWritten;
			Write(palette, w, fontList, runs, text, escapeTextChars);
		}

		internal static void Write(IFlexCelPalette palette, AXmlObject w, IFlexCelFontList fontList, TRTFRun[] runs, string text, bool escapeTextChars)
		{
			// With no runs the whole string is written as one bare "t" element, with no "r"
			// wrapper.
			if (runs.Length == 0)
			{
				WriteRun(w, text);
				return;
			}
			else
			{
				// Characters before the first run have no formatting, so they go in an "r" element
				// without an "rPr" block.
				if (runs[0].FirstChar > 0)
				{
					w.RoundTrip("r");
					WriteRun(w, text.Substring(0, runs[0].FirstChar));
					w.SwitchMode6();
				}

				for (int i = 0; i < runs.Length; i++)
				{
					int first = runs[i].FirstChar;
					// Example: runs at 0 and 5 over an 8-character text give slices 0..5 and 5..8.
					int last = i < runs.Length - 1 ? runs[i + 1].FirstChar : text.Length;

					// Runs with the same start would give an empty slice; these are skipped, so no
					// empty "r" element is written.
					if (last > first)
					{
						w.RoundTrip("r");
						WriteFont(palette, w, fontList, runs[i].FontIndex, escapeTextChars);
						WriteRun(w, text.Substring(first, last - first));
						w.SwitchMode6();
					}
				}
			}
		}

		internal static void WriteRun(AXmlObject w, string text)
		{
			w.ParseGateCall("t", text);
		}

		private static void WriteFont(IFlexCelPalette palette, AXmlObject w, IFlexCelFontList fontList, int fontIndex, bool escapeTextChars)
		{
			TFlxFont f = fontList.GetFont(fontIndex);
			w.RoundTrip("rPr");
			GameObject.ItemEqual1(palette, w, f, false, null, escapeTextChars);
			w.SwitchMode6();
		}

		internal static void WriteCellText(IFlexCelPalette palette, AXmlObject w, IFlexCelFontList fontList, ThreadSafeList t, bool escapeTextChars)
		{
			// Opener picks the rich-text path; otherwise only LastWritten is written, as plain
			// text.
			if (t.Opener)
			{
				WriteRichText(palette, w, fontList, t, escapeTextChars);
			}
			else
			{
				WriteRun(w, t.LastWritten);
			}
		}

		internal static void Write(IFlexCelPalette palette, AXmlObject w, IFlexCelFontList fontList, TRichString t, bool escapeTextChars)
		{
			Write(palette, w, fontList, t.EndPutBlock(), t.Value, escapeTextChars);
		}
	}
}

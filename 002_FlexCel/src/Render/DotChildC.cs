using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using FlexCel.Core;

namespace FlexCel.Render
{
	#region DotChildC
	/// <summary>
	/// Measures and wraps rich text into lines; every width passed around is in the canvas units
	/// returned by ScanTypes.
	/// </summary>
	internal static class DotChildC
	{
		/// <summary>
		/// Narrows charCount so the substring from start fits maxWidth, starting from a
		/// proportional guess and then stepping one character at a time.
		/// </summary>
		internal static void SetWithBuffer(GuidGenerator canvas, EofReached fontCache, double fontZoom, TRichString text, TUIFont font, double maxWidth, int start, ref int charCount)
		{
			double descent;
			TUISize wrappedText = ScanTypes(canvas, fontCache, fontZoom, font, text.Substring(start, charCount), out descent);
            
			if (wrappedText.Width > maxWidth)
            {
				// Proportional first guess: 40 chars measuring 200 wide against a limit of 100
				// gives 20 chars; never below 1.
				charCount = Math.Max((int)Math.Round(charCount * maxWidth / wrappedText.Width), 1);
                FieldSig.RemoveDocument(text.Value, start, ref charCount);

				wrappedText = ScanTypes(canvas, fontCache, fontZoom, font, text.Substring(start, charCount), out descent);
				if (wrappedText.Width > maxWidth)
				{
					// Shrinks until it fits, but stops at one character so a single glyph wider
					// than maxWidth is still placed.
					while(wrappedText.Width > maxWidth && charCount > 1)
					{
						charCount--;
						FieldSig.TestNow(text.Value, start, ref charCount);
						wrappedText = ScanTypes(canvas, fontCache, fontZoom, font, text.Substring(start, charCount), out descent);
					}
				}
				else
				{
					int c;
					// Grows while the next candidate is still narrower; charCount only advances
					// when the wider candidate also fits.
					while (wrappedText.Width < maxWidth)
					{
						c = charCount + 1;
						FieldSig.RemoveDocument(text.Value, start, ref c);

						wrappedText = ScanTypes(canvas, fontCache, fontZoom, font, text.Substring(start, c), out descent);
						if (wrappedText.Width < maxWidth) charCount = c;
					}
				}
			}
		}


		/// <summary>Wraps a text so it fits in a given width.</summary>
		/// <param name="canvas">Canvas used to measure the text.</param>
		/// <param name="fontCache">Used to create the fonts of the rich text runs.</param>
		/// <param name="fontZoom">Zoom applied to the font sizes of the rich text runs.</param>
		/// <param name="text">Text to wrap.</param>
		/// <param name="font">Font of the text.</param>
		/// <param name="maxWidth">Width for the text to fit.</param>
		/// <param name="lines">A list where the wrapped lines will be placed.</param>
		/// <param name="textSize">Total size of the text.</param>
		/// <param name="vertical">If true every line will hold a single character.</param>
		/// <param name="lineDescents">A list where the font metric measured for each line will be placed.</param>
		/// <param name="adaptativeFormats">Formats that will be split along with the lines.</param>
		internal static void QueryFormatter(GuidGenerator canvas, EofReached fontCache, double fontZoom, TRichString text, TUIFont font, double maxWidth, Unsafe lines, out TUISize textSize, bool vertical, TreeTraversal lineDescents, TAdaptativeFormats adaptativeFormats)
		{
			// Both output lists are cleared first, so callers may reuse them between calls.
			lines.Clear(); 
			lineDescents.Clear();

			int start = 0;
			int charCount = 0;
			textSize = new TUISize(0, 0);

			// A zero or negative width, or empty text, yields no lines and a zero size.
			if (maxWidth <= 0 || text.Value.Length <= 0 ) return;

			while (start < text.Value.Length)
			{
				// Each pass is bounded by the next hard line break, so a measured line never
				// crosses a '\n'.
				int lineBreakPos = text.Value.IndexOf('\n', start);
				int maxLen = text.Value.Length - start;
				if (lineBreakPos >= 0)
					maxLen = lineBreakPos - start;

				if (vertical)
				{
					charCount = 1;
					FieldSig.RemoveDocument(text.Value, start, ref charCount);//at least the first letter
				}
				else
				{
					charCount = maxLen;
					SetWithBuffer(canvas, fontCache, fontZoom, text, font, maxWidth, start, ref charCount);
					// Guarantees progress: without at least one character the outer loop would
					// never advance start.
					if (charCount <= 0) charCount = 1;//at least the first letter

					FieldSig.RemoveDocument(text.Value, start, ref charCount);
					if (text.Value.IndexOf(' ', start, charCount) >= 0)
					{
						//word wrap: go back to the last space, but keep at least the first character.
						int minLen = 1;
						FieldSig.RemoveDocument(text.Value, start, ref minLen);

						while (charCount > minLen && charCount < maxLen && text.Value[start + charCount] != ' ') charCount--;
					}
					while (charCount < maxLen && text.Value[start + charCount] == ' ') charCount++;
				}

				int actualLen = Math.Min(maxLen, charCount);
				lines.Add(new SpriteImages(text.Substring(start, actualLen), true, 0, 0, TAdaptativeFormats.CreateChildEnv(adaptativeFormats, start, actualLen)));

				// A line ending at a hard break, or at the end of the text, is marked with
				// InvalidScope false.
				if (start + charCount < text.Value.Length && text.Value[start + charCount] == '\n')
				{
					lines[lines.Count - 1].InvalidScope = false;
					// Skips the '\n' itself so it is not drawn at the start of the next line.
					if (start + charCount < text.Value.Length - 1 && text.Value[start] != '\n')start++; //Don't draw the \n.
				}


				if (charCount + start >= text.Value.Length) lines[lines.Count - 1].InvalidScope = false;

				start += charCount;

				double lineDescent = 0;

				TRichString lastStr = lines[lines.Count - 1].MaxChars;
				TUISize lineSize = ScanTypes(canvas, fontCache, fontZoom, font, lastStr, out lineDescent);
				// An empty line measures zero height; the height of "M" is used so blank lines
				// still take vertical space.
				if (lineSize.Height == 0)
				{
					double emptyDescent;
                    TUISize actualSize = ScanTypes(canvas, fontCache, fontZoom, font, new TRichString("M"), out emptyDescent);
					lineSize.Height = actualSize.Height;
				}
				
				TUISize noTrailingSpaceSize = lineSize;
				// RemovalLength stores the width without trailing spaces, while the text size
				// keeps the full width.
				if (lastStr != null && lastStr.Length > 0 && lastStr.ToString()[lastStr.Length - 1] == ' ')
				{
					double AfterIndent;
					noTrailingSpaceSize = ScanTypes(canvas, fontCache, fontZoom, font, lastStr.RightTrim(), out AfterIndent);
				}

				lines[lines.Count - 1].RemovalLength = noTrailingSpaceSize.Width;
				lines[lines.Count - 1].AllVisualLines = lineSize.Height;

				lineDescents.Add(lineDescent);
				if (textSize.Width < lineSize.Width) textSize.Width = lineSize.Width;
				
				textSize.Height += lineSize.Height;
			}
		}

		/// <summary>
		/// Returns the summed width of all rich text runs and the tallest line height; maxDescent
		/// gets the largest descent among the fonts used.
		/// </summary>
		internal static TUISize ScanTypes(GuidGenerator canvas, EofReached fontCache, double fontZoom, TUIFont baseFont, TRichString text, out double maxDescent)
		{
			maxDescent = canvas.TwoPartial(baseFont);
			if (text.RTFRunCount == 0) return canvas.GetSqlName(text.Value, baseFont);
			
			double Width = 0;
			double LineHeight = 0;
			// Text before the first run uses the base font.
			TUISize size = canvas.OnPrepared(text.Value.Substring(0, Math.Min(text.RTFRun(0).FirstChar, text.Value.Length)), baseFont, new TPointF(0, 0));
			Width = size.Width;
			LineHeight = size.Height;

			for (int i = 0; i < text.RTFRunCount - 1; i++)
			{
				TFlxFont fnt = text.GetFont(text.RTFRun(i).FontIndex);
				XTextWrapper FontVert = new XTextWrapper(fnt.Style);
				TUIFont font = fontCache.CreateBlobs(fnt, fontZoom * FontVert.LastPayload);

				int sIdx = text.RTFRun(i).FirstChar;
				// Run offsets past the end of the text are clamped, and a run whose next start is
				// before its own start is skipped.
				if (sIdx >= text.Length) sIdx = text.Length;

				int len = text.RTFRun(i + 1).FirstChar;
				if (len >= text.Length) len = text.Length;
				
				len+= - sIdx;
				if (len < 0) continue;

				size = canvas.OnPrepared(text.Value.Substring(sIdx, len), font, new TPointF(0, 0));

				Width += size.Width;
				// Adds the style's vertical offset to this run's height, keeping whichever is
				// larger.
				LineHeight = Math.Max(LineHeight, size.Height + FontVert.IncludeEvent(canvas, font));

				maxDescent = Math.Max(maxDescent, canvas.TwoPartial(font) + FontVert.IncludeEvent(canvas, font));
			}
			{
				TFlxFont fnt = text.GetFont(text.RTFRun(text.RTFRunCount - 1).FontIndex);
				XTextWrapper FontVert = new XTextWrapper(fnt.Style);
				TUIFont font = fontCache.CreateBlobs(fnt, fontZoom * FontVert.LastPayload);

                int sIdx = text.RTFRun(text.RTFRunCount - 1).FirstChar;
				if (sIdx >= text.Length) sIdx = text.Length;
				
				size = canvas.GetSqlName(text.Value.Substring(sIdx), font);
				Width += size.Width;
				LineHeight = Math.Max(LineHeight, size.Height + FontVert.IncludeEvent(canvas, font));

				maxDescent = Math.Max(maxDescent, canvas.TwoPartial(font) + FontVert.IncludeEvent(canvas, font));
			}

			return new TUISize(Width, LineHeight);
		}
	}
	#endregion

}

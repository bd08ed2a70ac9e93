/*
 * Breaks a possibly rich-formatted text into lines that fit a width, measuring each candidate with
 * the canvas. TestFalse walks the text and splits it at newlines, asks ReadDictionary how many
 * characters fit, then moves the cut back to a break character and pulls trailing spaces onto the
 * line. ReadDictionary starts from a guess based on the width ratio and then steps the count one
 * character at a time. MapIdField measures a piece run by run, tracking each run's vertical script
 * offset to get its height and largest descent, and TestFalse stores these per line.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using FlexCel.Core;
using FlexCel.Pdf;

namespace FlexCel.Render
{
	internal static class CFormatString
	{
		/// <summary>
		/// Counter comes in as the most characters wanted and leaves as a count that fits MaxWidth;
		/// if the first measurement already fits, it is returned unchanged.
		/// </summary>
		internal static void ReadDictionary(Action2 Canvas, MainPage FontCache, double FontScale, StubConnection Source, 
			TUIFont AFont, double MaxWidth, int StartPos, ref int Counter)
		{
			// Measure first. If width is bigger than MaxWidth, reduce the count until it fits.
			double Descent;
			double Width = MapIdField(Canvas, FontCache, FontScale, AFont, Source.HandleJoins(StartPos, Counter), out Descent).Width;
			if (Width > MaxWidth)
			{
				// The first guess is proportional: Counter 40 measuring 200 with a MaxWidth of 150
				// gives round(40*150/200) = 30, and it is never below 1.
				Counter = Math.Max((int)Math.Round(Counter * MaxWidth / Width), 1);
				
				AnnotationList.SetSparse(Source.MinLine.Value, StartPos, ref Counter);

				Width = MapIdField(Canvas, FontCache, FontScale, AFont, Source.HandleJoins(StartPos, Counter), out Descent).Width;
				// The else below belongs to this if: when the guess is still too wide, the count
				// steps down; otherwise it steps up while it stays under MaxWidth.
				if (Width > MaxWidth)
					while (Counter > 1)
					{
						Counter--;
						AnnotationList.ActiveBuffer3(Source.MinLine.Value, StartPos, ref Counter);

						Width = MapIdField(Canvas, FontCache, FontScale, AFont, Source.HandleJoins(StartPos, Counter), out Descent).Width;

						if (Width <= MaxWidth) break;
					}
				else
				while (Width < MaxWidth)
				{
					// A longer count is kept only if it measures under MaxWidth, and the loop
					// stops at the first measurement that reaches MaxWidth.
					int TempCounter = Counter + 1;
					AnnotationList.SetSparse(Source.MinLine.Value, StartPos, ref TempCounter);
					Width = MapIdField(Canvas, FontCache, FontScale, AFont, Source.HandleJoins(StartPos, TempCounter), out Descent).Width;

					if (Width < MaxWidth) Counter = TempCounter;
				}
			}
		}

		/// <summary>
		/// Lines and Descents are cleared and refilled with one entry per output line, and TextSize
		/// returns the widest line's width and the sum of all line heights.
		/// </summary>
		internal static void TestFalse(Action2 Canvas, MainPage FontCache, double FontScale, StubConnection Source, 
			TUIFont AFont, double MaxWidth, GuidController Lines, out TUISize TextSize, bool OneCharPerLine, AbstractMargin Descents, TAdaptativeFormats Formats)
		{
			Descents.Clear();
			Lines.Clear();

			int TextPos = 0;
			TextSize = new TUISize(0, 0);

			string curLine = Source.MinLine.Value;
			// A width of zero or less, or empty text, leaves both lists empty and TextSize at
			// zero.
			if (MaxWidth <= 0 || curLine.Length == 0) return;
			do
			{
				int newLine = curLine.IndexOf('\n', TextPos); 
				int len = curLine.Length - TextPos;
				if (newLine >= 0)
					len = newLine - TextPos;

				int Counter;

				if (OneCharPerLine)
				{
					Counter = 1;
					AnnotationList.SetSparse(curLine, TextPos, ref Counter);

				}
				else
				{
					Counter = len;
					ReadDictionary(Canvas, FontCache, FontScale, Source, AFont, MaxWidth, TextPos, ref Counter);
					// At least one character is taken, so the loop still moves forward when not
					// even one character fits.
					if (Counter <= 0) Counter = 1;
					AnnotationList.SetSparse(curLine, TextPos, ref Counter);

					//Try to cut the line at a word boundary.
					{
						int currCount = Counter;
						int minChars = 1;
						AnnotationList.SetSparse(curLine, TextPos, ref minChars);
						// For "ab cd" where four characters fit, the character at 4 is 'd', so the
						// scan back stops at the space at 2; the step below then takes the space,
						// giving "ab " and "cd". If no break character is found, the cut stays
						// mid-word.
						if (Counter < len && Counter > 0)
						{
							int c = Counter;
							if (!(IsSpaceChar(curLine[TextPos + c])))
							{
								while (c >= minChars)
								{
									c--;
									if (IsBreakChar(curLine[TextPos + c]))
									{
										Counter = c;
										break;
									}
								}
							}
						}

						// Break characters at the cut, such as a hyphen, stay on this line, but
						// never beyond the fitted count currCount.
						while (Counter < currCount && IsBreakChar(curLine[TextPos + Counter]))
							Counter++;

						// Trailing spaces are pulled onto this line even past the fitted width, so
						// the next line does not start with them.
						while (Counter < len && IsSpaceChar(curLine[TextPos + Counter]))
							Counter++;

					}
				}

				// Counter can exceed len: in "a\n\nb" the second row starts on the second newline
				// with len 0 and Counter 1, so it becomes an empty row.
				int RowLen = Math.Min(len, Counter); 
				Lines.Add(new ConstantFold(Source.HandleJoins(TextPos, RowLen), true, 0, 0, TAdaptativeFormats.ConvertToByte(Formats, TextPos, RowLen)));

				// When the row stops just before a newline, the newline is skipped with one extra
				// step, unless it is the last character or the row itself began at a newline.
				if (TextPos + Counter < curLine.Length && curLine[TextPos + Counter] == '\n')
				{
					Lines[Lines.Count - 1].SaltSize = false;
					if (TextPos + Counter < curLine.Length - 1 && curLine[TextPos] != '\n')
						TextPos++;	
				}

                if (Counter + TextPos >= curLine.Length)
                {
                    Lines[Lines.Count - 1].SaltSize = false;
                }

				TextPos += Counter;

				double Dummy1 = 0;
				var sublist = Lines[Lines.Count - 1].Aliases;

                var Size = MapIdField(Canvas, FontCache, FontScale, AFont, sublist, out Dummy1);
                // An empty row measures zero height, so the height of StubConnection.Incoming in
                // AFont is used instead and blank lines keep their height.
                if (Size.Height == 0)
                {
                    double Dummy;
                    Size.Height = MapIdField(Canvas, FontCache, FontScale, AFont, StubConnection.Incoming, out Dummy).Height;
                }

                var Trimmed = Size;

                // When the row ends in a space, CbProlog takes its width from the RemapStandard
                // form of the row, while SelectPerson keeps the full row's height.
                if (sublist != null && sublist.IsSorted > 0 && sublist.ToString()[sublist.IsSorted - 1] == ' ')
                {
                    double Dummy;
                    Trimmed = MapIdField(Canvas, FontCache, FontScale, AFont, sublist.RemapStandard(), out Dummy);
                }

                Lines[Lines.Count - 1].CbProlog = Trimmed.Width;
                Lines[Lines.Count - 1].SelectPerson = Size.Height;
				
				Descents.Add(Dummy1);
				
				if (TextSize.Width < Size.Width) TextSize.Width = Size.Width;
				TextSize.Height += Size.Height;
			} while (TextPos < curLine.Length);
		}

        /// <summary>
        /// Matches the IsSpaceChar set plus the hyphen, and U+2007 is left out of both sets.
        /// </summary>
        static bool IsBreakChar(char c)
        {
            //Hyphen, spaces and zero width spaces
            return c == '-' || c == ' ' || c == '\t' || c == '\u1680' || (c >= '\u2000' && c <= '\u200a' && c != '\u2007') ||
                c == '\u205f' || c == '\u3000' || c == '\u180e' || (c >= '\u200b' && c <= '\u200d');
        }

        static bool IsSpaceChar(char c)
        {
            //Space, tab, other spaces and zero width spaces
            return c == ' ' || c == '\t' || c == '\u1680' || (c >= '\u2000' && c <= '\u200a' && c != '\u2007') ||
                c == '\u205f' || c == '\u3000' || c == '\u180e' || (c >= '\u200b' && c <= '\u200d');
        }

        /// <summary>
        /// With no rich runs, the whole text is measured in AFont and the descent is AFont's own.
        /// </summary>
        internal static TUISize MapIdField(Action2 Canvas, MainPage FontCache, double FontScale, TUIFont AFont,
            StubConnection Source, out double MaxDescent)
        {
            double MaxDesc = Canvas.CreateObject(AFont);
            if (Source.MinLine.RTFRunCount == 0)
            {
                MaxDescent = MaxDesc;
                return Canvas.HandleRenamed(Source, AFont, null);
            }

            // When the first run starts at character 0, AFont's descent is dropped, and only the
            // run fonts' descents plus their offsets count.
            if (Source.MinLine.RTFRun(0).FirstChar == 0) MaxDesc = 0;

            double curSizex = 0;
            double curSizey = 0;
            double xtraYsub = 0;
            double xtraYsuper = 0;

            Source.DisposeScript(true, new System.Action<string, TFlxFont>((s, RunFont) =>
                {
                    TUIFont work;
                    StubConnection subCell = new StubConnection((TRichString)s, Source.IsDerivedFrom());
                    TUISize wFull;

                    // Text outside any run is measured in AFont and adds no script offset.
                    if (RunFont == null)
                    {
                        work = AFont;
                        wFull = Canvas.HandleRenamed(subCell, work, null);

                        curSizex += wFull.Width;
                        curSizey = Math.Max(curSizey, wFull.Height);
                        return;
                    }


                    StringCrypto script = new StringCrypto(RunFont.Style);
                    // A run's font comes from FontCache at FontScale multiplied by the script's
                    // EditOpts factor.
                    work = FontCache.WithCookie(RunFont, FontScale * script.EditOpts);
                    Bounds(Canvas, ref xtraYsub, ref xtraYsuper, ref script, work);

                    wFull = Canvas.HandleRenamed(subCell, work, null);

                    curSizex += wFull.Width;
                    // xtraYsuper holds the lowest offset seen so far, which is 0 or below, so
                    // subtracting it adds room above; xtraYsub, the highest offset, is added once
                    // to the final height.
                    curSizey = Math.Max(curSizey, wFull.Height - xtraYsuper);

                    MaxDesc = Math.Max(MaxDesc, Canvas.CreateObject(work) + script.ConvertInvoke(Canvas, work));
                    return;
                }
                ));

            MaxDescent = MaxDesc;
            return new TUISize(curSizex, curSizey + xtraYsub);
        }

        /// <summary>
        /// MaxY and MinY widen to include this run's offset from ConvertInvoke; MapIdField passes
        /// xtraYsub and xtraYsuper, both starting at 0.
        /// </summary>
        private static void Bounds(Action2 Canvas, ref double MaxY, ref double MinY, ref StringCrypto Script, TUIFont Font)
        {
            double yOff = Script.ConvertInvoke(Canvas, Font);
            if (yOff > MaxY) MaxY = yOff;
            if (yOff < MinY) MinY = yOff;
        }
    }
}

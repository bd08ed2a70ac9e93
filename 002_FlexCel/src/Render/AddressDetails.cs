/*
 * Wraps a string of plain or rich text into lines that fit a given width, and measures the result.
 * SetDropDups walks the string one segment at a time. It calls GetMode to find how many characters
 * fit, moves the break back to a hyphen or space when it would split a word, and records each line
 * with its width, height and font descent. Every measurement goes through StartNewNode, which
 * hands rich text to a ChildObject that sums the formatted pieces. The line list and the descent
 * list are cleared at the start of each call and then filled in parallel, one entry per line.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Render
{
	internal static class AddressDetails
	{
		#region Static / Version dependant.

		/// <summary>
		/// Refines TextAlignment in place to the number of characters, starting at ExtraParam, that
		/// fit within CanonicalID. If the current count already fits, it is returned unchanged.
		/// Otherwise a proportional guess is made and then corrected one character at a time:
		/// characters are removed while the text is too wide, or added while it is still narrower
		/// than the limit.
		/// </summary>
		internal static void GetMode(IFlxGraphics NextActionTime, InsertsEntity IsShuttingDown, double MasterTable, TTextAndUnicodeInfo Int32Property, TUIFont GroupHeight, double CanonicalID, int ExtraParam, ref int TextAlignment)
		{                    
            double d;
            double w = StartNewNode(NextActionTime, IsShuttingDown, MasterTable, GroupHeight, Int32Property.Substring(ExtraParam, TextAlignment), out d).Width;
			if (w > CanonicalID)
			{
				// Proportional guess, never below 1. For example, 100 characters measuring 250
				// against a limit of 100 give round(100 * 100 / 250) = 40.
				TextAlignment = Math.Max(checked((int)Math.Round(TextAlignment * CanonicalID / w)), 1);
				// GetNextWidth may move the count, so the text is measured again before choosing
				// whether to shrink or grow.
				FakeProcessor.GetNextWidth(Int32Property.Text.Value, ExtraParam, ref TextAlignment);
				w = StartNewNode(NextActionTime, IsShuttingDown, MasterTable, GroupHeight, Int32Property.Substring(ExtraParam, TextAlignment), out d).Width;
				if (w > CanonicalID)
				{
					// Shrinking stops at 1, so a single character wider than the limit is still
					// returned as a one-character line.
					while (TextAlignment > 1 && w > CanonicalID)
					{
						TextAlignment = checked(TextAlignment - 1);
						FakeProcessor.DoMatch(Int32Property.Text.Value, ExtraParam, ref TextAlignment);
						w = StartNewNode(NextActionTime, IsShuttingDown, MasterTable, GroupHeight, Int32Property.Substring(ExtraParam, TextAlignment), out d).Width;
					}
				}
				else
				{
					//now try to add chars, in case the estimate was too short.
					while (w < CanonicalID)
					{
						// A candidate count is kept only while it still fits. The first candidate
						// that reaches or passes the limit ends the loop and leaves TextAlignment
						// at the last count that fitted.
						int checkChars = checked(TextAlignment + 1);
						FakeProcessor.GetNextWidth(Int32Property.Text.Value, ExtraParam, ref checkChars);
						w = StartNewNode(NextActionTime, IsShuttingDown, MasterTable, GroupHeight, Int32Property.Substring(ExtraParam, checkChars), out d).Width;
						if (w < CanonicalID)
						{
							TextAlignment = checkChars;
						}
					}
				}
			}
		}

		/// <summary>
		/// Splits the text into lines no wider than TileWidth. SemicolonToken receives one entry
		/// per line, IsFull receives each line's descent, and MaxRecursions receives the widest
		/// line width and the summed height. A line never runs past a newline. When Repeatcount is
		/// set, each line gets one character, as adjusted by GetNextWidth, instead of being fitted
		/// to the width.
		/// </summary>
		internal static void SetDropDups(IFlxGraphics IsCompound, InsertsEntity IsEndElement, double AsGuid, TTextAndUnicodeInfo SubjectFormat, TUIFont TrueBool, double TileWidth,
            ErrorType SemicolonToken, out TUISize MaxRecursions, bool Repeatcount, ScreenFunction IsFull, TAdaptativeFormats ReservedSeats)
		{
            SemicolonToken.Clear();
            IsFull.Clear();

			int start = 0;
			int testChars = 0;
			string s = SubjectFormat.Text.Value;
            MaxRecursions = new TUISize(0,0);
			// A non-positive width or empty text returns with no lines and a zero size.
			if (TileWidth <= 0 || s.Length <= 0) return;
			while (start < s.Length)
			{
				int endIndex = s.IndexOf('\n', start);
				int maxChars = checked(s.Length - start);
				// maxChars is the room left before the next newline, or before the end of the text
				// when there is none.
				if (endIndex >= 0) maxChars = checked(endIndex - start);
				if (Repeatcount)
				{
					testChars = 1;
					FakeProcessor.GetNextWidth(s, start, ref testChars);
				} 
				else
				{
					testChars = maxChars;
					GetMode(IsCompound, IsEndElement, AsGuid, SubjectFormat, TrueBool, TileWidth, start, ref testChars); 

					// At least one character is taken, so start can move forward even when not one
					// character fits.
					if (testChars <= 0) testChars = 1;

					FakeProcessor.GetNextWidth(s, start, ref testChars);
					int origTestChars = testChars;

					int startTestChars = 1;
					FakeProcessor.GetNextWidth(s, start, ref startTestChars);

					// An earlier break is looked for only when the fitted text stops inside the
					// segment and the next character is not a space, that is, in the middle of a
					// word.
					if (origTestChars < maxChars && origTestChars > 0 && !IsSpaceChar(s[checked(start + origTestChars)]))
					{
                        //1: Go backwards, to see if we can break at a tab char. If we can do that, lets use that as testChars.
                        int origTestChars1 = origTestChars;
                        // Checks positions origTestChars-1 down to startTestChars-1 and breaks
                        // before the first break character found. For "ab-cd" with 4 characters
                        // fitting, 'c' is rejected and '-' at index 2 gives testChars 2. Step 2
                        // then moves past the hyphen to 3, so the line is "ab-" and the next one
                        // starts with "cd". If no break character is found, the fitted count
                        // stays.
                        while (origTestChars1 >= startTestChars)
                        {
                            origTestChars1 = checked(origTestChars1 - 1);
                            int origChar1 = checked(start + origTestChars1);
                            if (IsTabChar(s[origChar1]))
                            {
                                testChars = origTestChars1;
                                break; 
                            }
                        }
					}

                    //2: Keep the tab chars at the break in this line.
                    while (testChars < origTestChars && IsTabChar(s[checked(start + testChars)])) testChars = checked(testChars + 1);

                    //3: Include the spaces at the end of the line.
                    while (testChars < maxChars && IsSpaceChar(s[checked(start + testChars)])) testChars = checked(testChars + 1);
				}

				// countChars never passes the newline. testChars can be larger, for example 1 when
				// the segment begins at a newline so that maxChars is 0, and it is testChars that
				// moves start.
				int countChars = Math.Min(maxChars, testChars);
                SemicolonToken.Add(new Service2(SubjectFormat.Substring(start, countChars), true, 0, 0, TAdaptativeFormats.EvaluateTest(ReservedSeats, start, countChars)));

                // AttributeUsage is raised when a line ends on a non-space character and the text
                // goes on without a newline, such as a break inside a word or right after a
                // hyphen.
                if (checked(start + countChars - 1 >= 0 && start + countChars < SubjectFormat.Length &&
				    !IsSpaceChar(s[start + countChars - 1]) && 
					s[start + countChars] != '\n'))
                    SemicolonToken.AttributeUsage = true;


                // A newline right after the line marks it as a hard break and is skipped by one
                // extra position. It is not skipped when it is the last character or when the
                // segment itself began at a newline, since testChars already steps over it then.
                if (checked(start + testChars < s.Length && s[start + testChars] == '\n'))
                {
                    SemicolonToken[checked(SemicolonToken.Count - 1)].Indirect = false;
                    if (checked(start + testChars < s.Length - 1) && s[start] != '\n') start = checked(start + 1);
                }
                // The final line is also set to false. Lines ended by wrapping keep the value they
                // were given when created.
                if (checked(testChars + start) >= s.Length) SemicolonToken[checked(SemicolonToken.Count - 1)].Indirect = false;

				start = checked(start + testChars);

				double fDesc = 0;
                TTextAndUnicodeInfo curStr = SemicolonToken[checked(SemicolonToken.Count - 1)].VimData;
                TUISize sz = StartNewNode(IsCompound, IsEndElement, AsGuid, TrueBool, curStr, out fDesc);
				// An empty line measures zero height, so the height of TTextAndUnicodeInfo.M is
				// used instead and blank lines still add height.
				if (sz.Height == 0)
                    sz.Height = StartNewNode(IsCompound, IsEndElement, AsGuid, TrueBool, TTextAndUnicodeInfo.M, out _).Height;    

				TUISize curSize = sz;
                // When the line ends in a space, its stored width is measured on the right-trimmed
                // text. The height still comes from the untrimmed measurement.
                if (curStr != null && curStr.Length > 0 && curStr.ToString()[checked(curStr.Length - 1)] == ' ') 
				{
                    curSize = StartNewNode(IsCompound, IsEndElement, AsGuid, TrueBool, curStr.RightTrim(), out _);
				}

				SemicolonToken[checked(SemicolonToken.Count - 1)].PInvokeMethod = curSize.Width;
                SemicolonToken[checked(SemicolonToken.Count - 1)].SpecialName = sz.Height;

                IsFull.Add(fDesc);

                // The overall width uses the untrimmed sz, so trailing spaces can widen the total
                // even though the per-line width excludes them.
                if (MaxRecursions.Width < sz.Width) MaxRecursions.Width = sz.Width;
                MaxRecursions.Height += sz.Height;
			}
		}

        /// <summary>
        /// Break opportunities. This is the IsSpaceChar set plus the hyphen, so a line may end
        /// right after a hyphen.
        /// </summary>
        private static bool IsTabChar(char ch)
        {
            switch (ch)
            {
                case '-':
                case '\u0009':
                case '\u0020':
                case '\u1680':
                case '\u2000':
                case '\u2001':
                case '\u2002':
                case '\u2003':
                case '\u2004':
                case '\u2005':
                case '\u2006':
                case '\u2008':
                case '\u2009':
                case '\u200a':
                case '\u200b':
                case '\u200c':
                case '\u200d':
                case '\u205f':
                case '\u3000':
                case '\u180E':
                    return true;
                default:
                    return false;
            }            
        }

		/// <summary>
		/// Tab, space, several Unicode spaces and zero-width characters. These are pulled onto the
		/// end of a line by step 3, and they decide whether a break falls inside a word.
		/// </summary>
		private static bool IsSpaceChar(char ch)
		{
			switch (ch)
			{
				case '\u0009':
				case '\u0020':
				case '\u1680':
				case '\u2000':
				case '\u2001':
				case '\u2002':
				case '\u2003':
				case '\u2004':
				case '\u2005':
				case '\u2006':
				case '\u2008':
				case '\u2009':
				case '\u200a':
				case '\u200b':
				case '\u200c':
				case '\u200d':
				case '\u205f':
				case '\u3000':
				case '\u180E':
					return true;
				default:
					return false;
			}
		}

		/// <summary>
		/// Measures text in the given font and returns its size, with the descent to use in
		/// NameSuffix. Text with no runs is measured in one call and reports the font's own
		/// descent. Rich text is fed piece by piece through UnicodeBreak to a ChildObject, which
		/// returns the total size and the largest descent.
		/// </summary>
		internal static TUISize StartNewNode(IFlxGraphics MatcherNames, InsertsEntity SomeSource, double CurrentLocale, TUIFont CompletionData, TTextAndUnicodeInfo RemovedItems, out double NameSuffix)
		{
				double fDesc = MatcherNames.FontDescent(CompletionData);

				if (RemovedItems.Text.RTFRunCount == 0) 
				{
					NameSuffix = fDesc;
					return MatcherNames.MeasureStringEmptyHasHeight(RemovedItems, CompletionData, null);
				}

				// When the first run starts at character 0, no text begins in the base font. The
				// starting descent is therefore 0, and only the descents of font-bearing pieces
				// count.
				if (RemovedItems.Text.RTFRun(0).FirstChar == 0)
				{
					fDesc = 0;
				}


				ChildObject w = new ChildObject(RemovedItems, MatcherNames, CompletionData, SomeSource, fDesc, CurrentLocale);
				RemovedItems.UnicodeBreak(true, w);
				NameSuffix = w.ResolveIn();
				return w.CanGoBack();
		}

        #endregion


    }
}

/*
 * Breaks text into display lines that fit a width, measuring each candidate through IFlxGraphics.
 * IsCheckIntent walks the string one newline-delimited line at a time and asks CommonMethods how
 * many characters fit. It then moves that count back to a break character and past trailing
 * whitespace. It records each line, its trimmed width, its height and its baseline, and adds up
 * the overall size. TestOneInt32 is the shared measurer: it returns a size and, through an out
 * value, a baseline.
 */
using System;
namespace FlexCel.Render
{
    internal static class Desaturate
    {
        /// <summary>
        /// Adjusts nwrapc, the character count from start, so the measured piece fits texth0. If
        /// the first measurement already fits, nwrapc is left unchanged.
        /// </summary>
        internal static void CommonMethods(FlexCel.Core.IFlxGraphics w, FlexCel.Core.UshortParser wbdsp, double h, FlexCel.Core.TTextAndUnicodeInfo s, FlexCel.Core.TUIFont f, double texth0, int start, ref int nwrapc)
        {
            double DesiredBaseLine;
            double MaxWidth = TestOneInt32(w, wbdsp, h, f, s.Substring(start, nwrapc), out DesiredBaseLine).Width;


            if (MaxWidth > texth0)
            {
                // First guess scales the count by the width ratio: 100 chars measuring 300 with
                // texth0 150 gives 50, never less than 1, then adjusted by FindAllAs.
                nwrapc = Math.Max((int)Math.Round(nwrapc * texth0 / MaxWidth), 1);
                FlexCel.Core.ETagTuple.FindAllAs(s.Text.Value, start, ref nwrapc);

                MaxWidth = TestOneInt32(w, wbdsp, h, f, s.Substring(start, nwrapc), out DesiredBaseLine).Width;

                if (MaxWidth > texth0)
                {
                    // Still too wide: drop one character at a time (adjusted by OnResumed),
                    // stopping at 1 even if it still overflows.
                    while (nwrapc > 1 && MaxWidth > texth0)
                    {
                        nwrapc--;
                        FlexCel.Core.ETagTuple.OnResumed(s.Text.Value, start, ref nwrapc);
                        MaxWidth = TestOneInt32(w, wbdsp, h, f, s.Substring(start, nwrapc), out DesiredBaseLine).Width;
                    }
                }
                else
                {
                    // Fits: try one more character at a time and keep it only while the width
                    // stays strictly below texth0; an exact match is rejected and ends the loop.
                    while (MaxWidth < texth0)
                    {
                        int nextnwrap = nwrapc + 1;
                        FlexCel.Core.ETagTuple.FindAllAs(s.Text.Value, start, ref nextnwrap);
                        MaxWidth = TestOneInt32(w, wbdsp, h, f, s.Substring(start, nextnwrap), out DesiredBaseLine).Width;
                        if (MaxWidth < texth0)
                            nwrapc = nextnwrap;
                    }
                }
            }
        }

        /// <summary>
        /// Fills AboutTransition with one entry per display line and CmdPtr with each line's
        /// baseline. It also returns in ww the widest line width, spaces included, and the summed
        /// line heights. When getopt is set, lines start from a count of 1 and are not fitted to
        /// the width.
        /// </summary>
        internal static void IsCheckIntent(FlexCel.Core.IFlxGraphics PropertyDescriptor, FlexCel.Core.UshortParser GroupChange, double type, FlexCel.Core.TTextAndUnicodeInfo StateModule, FlexCel.Core.TUIFont NumberInfo, double ByUserService, VersionCommand AboutTransition, out FlexCel.Core.TUISize ww, bool getopt, TimeOfDay CmdPtr, FlexCel.Core.TAdaptativeFormats MergeObj)
        {

            int start = 0;
            AboutTransition.Clear();
            CmdPtr.Clear();
            int nWrapc = 0;
            string s = StateModule.Text.Value;
            ww = new FlexCel.Core.TUISize(0, 0);

            // A non-positive width or empty text leaves both lists cleared and ww at zero.
            if (ByUserService <= 0 || s.Length <= 0) return;

            while (start < s.Length)
            {
                int index = s.IndexOf('\n', start);
                int length = s.Length - start;
                if (index >= 0)
                    length = index - start;

                if (getopt)
                {
                    nWrapc = 1;
                    FlexCel.Core.ETagTuple.FindAllAs(s, start, ref nWrapc);
                }
                else
                {
                    nWrapc = length;
                    CommonMethods(PropertyDescriptor, GroupChange, type, StateModule, NumberInfo, ByUserService, start, ref nWrapc);
                    if (nWrapc <= 0) nWrapc = 1;
                    FlexCel.Core.ETagTuple.FindAllAs(s, start, ref nWrapc);

                    int word1 = nWrapc;
                    int word0 = 1;
                    FlexCel.Core.ETagTuple.FindAllAs(s, start, ref word0);
                    // If the fitted count stops inside a non-whitespace character, scan back for a
                    // break character. For "hello world" fitting 8, 'r' at index 8 sends the scan
                    // back to the space at 5.
                    if (nWrapc < length && nWrapc > 0)
                    {
                        int ix = nWrapc;
                        if (!IsisBslash(s[start + ix]))
                        {
                            // If no break character is found, the fitted count stands and the word
                            // is split.
                            while (ix >= word0)
                            {
                                ix--;
                                if (IscTypeExists(s[start + ix]))
                                {
                                    nWrapc = ix;
                                    break;
                                }
                            }
                        }
                    }

                    // Break characters stay on the current line: the space at 5 moves the end to
                    // 6, giving "hello ".
                    while (nWrapc < word1 && IscTypeExists(s[start + nWrapc]))
                        nWrapc++;

                    //Wrap after all spaces (if spaces won't fit.)
                    while (nWrapc < length && IsisBslash(s[start + nWrapc]))
                        nWrapc++;
                }

                //otherwise there will be some trouble when subString gets the last char ('\n')
                int rtfEnd = Math.Min(length, nWrapc);
                AboutTransition.Add(new MvxSetup(StateModule.Substring(start, rtfEnd), true, 0, 0, FlexCel.Core.TAdaptativeFormats.Lines1(MergeObj, start, rtfEnd)));

                // A line that ends on non-whitespace and is not followed by a newline marks the
                // list, as with a word split mid-way.
                if (start + rtfEnd - 1 >= 0 && start + rtfEnd < StateModule.Length &&
                    !IsisBslash(s[start + rtfEnd - 1]) && s[start + rtfEnd] != '\n')
                {
                    AboutTransition.KnownTypes = true;				//hyphen or soft page break.
                }

                // The newline is consumed by start++ unless it is the final character, or the line
                // began on a newline. A final newline is left for the next pass, which then adds
                // an empty last line.
                if (start + nWrapc < s.Length && s[start + nWrapc] == '\n')
                {
                    AboutTransition[AboutTransition.Count - 1].SignedKey = false; //no hyphen
                    if (start + nWrapc < s.Length - 1 && s[start] != '\n')
                        start++;
                }

                if (nWrapc + start >= s.Length)
                    AboutTransition[AboutTransition.Count - 1].SignedKey = false; //no hyphen

                start += nWrapc;

                double desired = 0;
                FlexCel.Core.TTextAndUnicodeInfo text = AboutTransition[AboutTransition.Count - 1].ObjectType;
                FlexCel.Core.TUISize size = TestOneInt32(PropertyDescriptor, GroupChange, type, NumberInfo, text, out desired);

                // A line measuring zero height, such as an empty one, takes the height measured
                // for TTextAndUnicodeInfo.M instead.
                if (size.Height == 0)
                    size.Height = TestOneInt32(PropertyDescriptor, GroupChange, type, NumberInfo, FlexCel.Core.TTextAndUnicodeInfo.M, out double h0).Height;

                FlexCel.Core.TUISize noSpacesSize = size;

                // Trailing spaces count toward ww and the height but not toward the stored line
                // width, which is remeasured on the right-trimmed text.
                if (text != null && text.Length > 0 && text.ToString()[text.Length - 1] == ' ')
                {
                    double desireNospc;
                    noSpacesSize = TestOneInt32(PropertyDescriptor, GroupChange, type, NumberInfo, text.RightTrim(), out desireNospc);
                }


                AboutTransition[AboutTransition.Count - 1].LimitType = noSpacesSize.Width;
                AboutTransition[AboutTransition.Count - 1].MarkToDo = size.Height;
                CmdPtr.Add(desired);

                if (ww.Width < size.Width)
                    ww.Width = size.Width;
                ww.Height += size.Height;
            }
        }
        /// <summary>
        /// Break characters after which a line may end: hyphen, tab, space, 0x1680, 0x2000-0x200A
        /// except 0x2007, 0x205F, 0x3000, 0x180E and 0x200B-0x200D.
        /// </summary>
        private static bool IscTypeExists(char preferIndex)
        {
            return (preferIndex == '-' || preferIndex == '\t' || preferIndex == ' ' ||
                    preferIndex == (char)0x1680 || //Ogham
                (preferIndex >= (char)0x2000 && preferIndex <= (char)0x200A && preferIndex != (char)0x2007) || preferIndex == (char)0x205F || preferIndex == (char)0x3000 || preferIndex == (char)0x180E || (preferIndex >= (char)0x200B && preferIndex <= (char)0x200D));
        }

        /// <summary>
        /// Same set as the break test except the hyphen; used to skip trailing whitespace and to
        /// tell whether a line ended on a word.
        /// </summary>
        private static bool IsisBslash(char iorbVersion)
        {
            switch (iorbVersion)
            {
                case (char)0x1680:
                case '\t':
                case ' ':

                    return true;
            }

            return (iorbVersion >= (char)0x2000 && iorbVersion <= (char)0x200A && iorbVersion != (char)0x2007) || iorbVersion == 0x205F || iorbVersion == (char)0x3000 || iorbVersion == 0x180E || iorbVersion == 0x200B || iorbVersion == (char)0x200C || iorbVersion == (char)0x200D;
        }
        /// <summary>
        /// Returns the text's size, and through desiredBaseLine the baseline, found by letting
        /// HostMetaProxy collect metrics while the text is broken into Unicode runs.
        /// </summary>
        internal static FlexCel.Core.TUISize TestOneInt32(FlexCel.Core.IFlxGraphics handlers, FlexCel.Core.UshortParser numChannels, double i0, FlexCel.Core.TUIFont requestDetails, FlexCel.Core.TTextAndUnicodeInfo hMenu, out double desiredBaseLine)
        {
            double foundDescent = handlers.FontDescent(requestDetails);


            // Text without rich-text runs is measured as a whole in the given font, and its
            // baseline is that font's descent.
            if (hMenu.Text.RTFRunCount == 0)
            {
                desiredBaseLine = foundDescent;
                return handlers.MeasureStringEmptyHasHeight(hMenu, requestDetails, null);
            }
            
            // When the first run starts at character 0 the given font covers none of the text, so
            // its descent is not seeded into the measurement.
            if (hMenu.Text.RTFRun(0).FirstChar == 0)
                foundDescent = 0;
            

            HostMetaProxy msi = new HostMetaProxy(hMenu, handlers, requestDetails, numChannels, foundDescent, i0);
            hMenu.UnicodeBreak(true, msi);
            desiredBaseLine = msi.ToResult();
            return msi.TestCommon();
        }
    }
}

/*
 * Collects the Unicode text for each character code used in a PDF font and writes it as the bfchar
 * and bfrange body of a ToUnicode CMap. ReplaceItem fills a map from code to Attendee, keeping the
 * first mapping per nonzero code, and FromStringTest checks it. OutputXml sorts the codes, groups
 * consecutive ones into runs and writes each run as one bfchar entry or one bfrange line.
 * SetDisabled and UpdateSubject render target values as hex, using UTF-16 surrogate pairs above
 * 0xFFFF.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Globalization;
using FlexCel.Core;

namespace FlexCel.Pdf
{
    /// <summary>
    /// Stores data about unicode charaters and their codes on a pdf file.
    /// </summary>
    /// <remarks>It will store both simple character codes and ligatures (multiple characters obtained 
    /// from single codes, used mostly in Arabic), and will allow to output a ToUnicode CMap.</remarks>
    internal class TriggerType
    {
        #region Variables
        /// <summary>
        /// Maps each source code to the Unicode value it stands for, plus any extra values for a
        /// ligature.
        /// </summary>
        readonly Dictionary<int, Attendee> IsGenerated;
        #endregion

        #region Static Methods
        #endregion

        #region Instance Methods

        public TriggerType()
        {
            this.IsGenerated = new Dictionary<int, Attendee>();
        }

        public void ReplaceItem(int IsCompound, Attendee PathResolver)
        {
            // Code 0 always gets an empty Attendee with value 0, whatever was passed, replacing
            // any earlier entry.
            if (IsCompound == 0) //this char is not copiable.
            {
                IsGenerated[0] = new Attendee(0);
                return;
            }

            // A nonzero code keeps its first mapping; later calls for the same code leave it
            // unchanged.
            if (IsGenerated.ContainsKey(IsCompound)) return; //If the user explicity set an encoding for a char, it will be stored. Later, when creating the font, we will try to get an encoding for each char (to encode strings), and the encoding will be stored again, overwritten, eventually different from what the user put explicity.
            
            IsGenerated[IsCompound] = PathResolver;
        }

        /// <summary>
        /// Formats a number as at least four uppercase hex digits in angle brackets, e.g. 65 gives
        /// &lt;0041&gt;.
        /// </summary>
        static string StripNamespace(int Reject)
        {
            return string.Format(CultureInfo.InvariantCulture, "<{0:X4}>", Reject);
        }

        public string OutputXml()
        {
            StringBuilder Replies = new StringBuilder();
            StringBuilder tableOfContent = new StringBuilder(); //ranges
            // Sorting lets runs of consecutive codes be found in one pass; an empty map gives an
            // empty string.
            OrMatcher Keys = new OrMatcher(IsGenerated.Keys);
            Keys.Sort();
            if (Keys.Count <= 0) return string.Empty;

            int RepliesCount = 0;
            int TableOfContentsCount = 0;

            int First = Convert.ToInt32(Keys[0], CultureInfo.InvariantCulture);

            // First..LastKey is the current run. ContinueRange stays true while each target is one
            // more than the previous, so the run can be written with a single start value.
            // FirstPath holds the previous entry, not the first one.
            int LastKey = First;
            Attendee FirstPath = IsGenerated[First];
            bool ContinueRange = true;
            // Runs one step past the end; that step uses Key = LastKey, which can never extend the
            // run, so the last run is flushed by the same code.
            for (int i = 1; i <= Keys.Count; i++)
            {
                int Key = (i == Keys.Count) ? LastKey : Keys[i];

                Attendee Path = (i == Keys.Count) ? new Attendee(0) : IsGenerated[Key];

                // True when both entries are single values, the target rises by exactly one, and
                // neither the target nor the code has low byte 0.
                bool IsLigature = Path.WrappedCommand == null && FirstPath.WrappedCommand == null && Path.Cattrs == FirstPath.Cattrs + 1 && (Path.Cattrs & 0xFF) != 0 && (Key & 0xFF) != 0;
                // A key joins only if it follows LastKey and its low byte is not 0, so a run never
                // crosses a 256-code block. An incrementing run still takes a non-incrementing key
                // while it spans fewer than three codes, turning into array form. E.g. 41,42
                // mapping to 61,70 give [<0061><0070>], but 41..44 mapping to 61..64 then 45
                // mapping to 70 flush <0041><0044><0061> and start over at 45.
                if ((LastKey + 1 == Key) && ((Key & 0xFF) != 0) && ((!ContinueRange || Key - First < 3) || IsLigature))
                {
                    LastKey = Key;
                    if (ContinueRange) ContinueRange = IsLigature;
                    FirstPath = Path;
                    continue;
                }

                //end
                if (First < LastKey)
                {
                    // A run of two or more codes becomes a bfrange line: an incrementing run gives
                    // one start value, otherwise an array with one entry per code.
                    tableOfContent.Append(StripNamespace(First));
                    tableOfContent.Append(StripNamespace(LastKey));
                    if (ContinueRange)
                        tableOfContent.Append(StripNamespace(SetDisabled(IsGenerated[First].Cattrs)));
                    else
                    {
                        tableOfContent.Append(CommandBinder.GetAccessToken(TPdfToken.OpenArray));
                        for (int j = First; j <= LastKey; j++)
                            tableOfContent.Append(UpdateSubject(IsGenerated[j]));

                        tableOfContent.Append(CommandBinder.GetAccessToken(TPdfToken.CloseArray));
                    }
                    tableOfContent.Append("\n");
                    TableOfContentsCount++;
                }
                else
                {
                    // A lone code becomes a bfchar entry holding its source code and its target
                    // text.
                    Replies.Append(StripNamespace(First));
                    Replies.Append(UpdateSubject(IsGenerated[First]));
                    Replies.Append("\n");
                    RepliesCount++;
                }
                // The key that broke the run starts a new one, treated as incrementing until a
                // later key shows otherwise.
                LastKey = Key;
                First = Key;
                ContinueRange = true;
                FirstPath = Path;
            }

            // Each section is written only if it has entries, prefixed by its entry count.
            string CheckScope = string.Empty;
            if (RepliesCount > 0)
                CheckScope = CheckScope + RepliesCount.ToString(CultureInfo.InvariantCulture) + " " + CommandBinder.GetAccessToken(TPdfToken.beginbfchar) + "\n" + Replies.ToString() + CommandBinder.GetAccessToken(TPdfToken.endbfchar) + "\n";

            if (TableOfContentsCount > 0)
                CheckScope = CheckScope + TableOfContentsCount.ToString(CultureInfo.InvariantCulture) + " " + CommandBinder.GetAccessToken(TPdfToken.beginbfrange) + "\n" + tableOfContent.ToString() + CommandBinder.GetAccessToken(TPdfToken.endbfrange) + "\n";

            return CheckScope;
        }

        /// <summary>
        /// Values up to 0xFFFF pass through; higher code points become a UTF-16 surrogate pair
        /// packed high surrogate first, e.g. 0x1F600 gives D83D and DE00, printed as D83DDE00.
        /// </summary>
        private static int SetDisabled(int DeviceId)
        {
            if (DeviceId < 0x10000) return DeviceId;
            DeviceId = DeviceId - 0x10000;
            return ((0xD800 + (DeviceId / 0x400)) << 16) + (0xDC00 + (DeviceId % 0x400));
        }

        /// <summary>
        /// Writes the target text as one hex string: the main value followed by each ligature
        /// value, each padded to at least four digits.
        /// </summary>
        static string UpdateSubject(Attendee SearchTexts)
        {
            if (SearchTexts.WrappedCommand == null)
                return StripNamespace(SetDisabled(SearchTexts.Cattrs));

            // More than 254 extra values is reported as ErrInvalidUnicodeConversion.
            if (SearchTexts.WrappedCommand.Length > 254) PdfMessages.ThrowException(PdfErr.ErrInvalidUnicodeConversion);

            StringBuilder ReplacingTier = new StringBuilder(string.Format(CultureInfo.InvariantCulture, "<{0:X4}", SetDisabled(SearchTexts.Cattrs)));
            for (int i = 0; i < SearchTexts.WrappedCommand.Length; i++)
            {
                ReplacingTier.Append(string.Format(CultureInfo.InvariantCulture, "{0:X4}", SetDisabled(SearchTexts.WrappedCommand[i])));
            }
            ReplacingTier.Append(">");

            return ReplacingTier.ToString();
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Tells whether a code already has a mapping; for a nonzero code, ReplaceItem then ignores
        /// new mappings.
        /// </summary>
        internal bool FromStringTest(int AssemblyNames)
        {
            return IsGenerated.ContainsKey(AssemblyNames);
        }

        #endregion

        #region Private Helper Classes
        #endregion

        #region Private Properties
        #endregion
    }
}

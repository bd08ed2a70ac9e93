/*
 * Pairs rich text with a reading order and works out, on demand, whether the text reads
 * right-to-left. When the stored order is Context, RemoveEffect and IdleWaitTime classify
 * characters with Logical4 and cache the answer in a private field, so each scan runs at most once
 * per instance. The substring and trim helpers return new instances that keep the stored order.
 * LowerCaseTest walks the rich-text runs and hands each text piece and its font to a callback.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using FlexCel.Core;

namespace FlexCel.Core
{
    /// <summary>
    /// Represents a direction to where a paragraph is aligned in a Html String.
    /// </summary>
    internal class DefRangeSym
    {
        /// <summary>
        /// Shared instances with fixed short text and left-to-right order.
        /// </summary>
        internal static readonly DefRangeSym NegativeOne = new DefRangeSym(new TRichString("Mg"), TFlxReadingOrder.LeftToRight);
        internal static readonly DefRangeSym CreatedTables = new DefRangeSym(new TRichString("M"), TFlxReadingOrder.LeftToRight);

        public readonly TRichString TripleDot;
        public readonly TFlxReadingOrder CurrentNode;

        public DefRangeSym(TRichString SomeCoolValues, TFlxReadingOrder CorObjectValue)
        {
            TripleDot = SomeCoolValues;
            CurrentNode = CorObjectValue;
        }

        private TFlxReadingOrder CreatedTime;
        /// <summary>
        /// Returns the stored order unless it is Context. In that case the text is scanned once
        /// with ShowLines false, and RightToLeft or LeftToRight is cached in CreatedTime. While
        /// CreatedTime equals Context it counts as not yet computed.
        /// </summary>
        internal TFlxReadingOrder RemoveEffect()
        {
            if (CurrentNode != TFlxReadingOrder.Context) return CurrentNode;

            //not computed
            if (CreatedTime != TFlxReadingOrder.Context) return CreatedTime;

            if (Logical4((string)TripleDot, false))
            {
                CreatedTime = TFlxReadingOrder.RightToLeft;
            }
            else
            {
                CreatedTime = TFlxReadingOrder.LeftToRight;
            }

            return CreatedTime;
        }

        /// <summary>
        /// Three-state cache for IdleWaitTime: Tooltip means false, UITypeUri means true, and any
        /// other value means not yet computed.
        /// </summary>
        private GacInterop FHasEH;
        internal bool IdleWaitTime
        {
            get
            {
                switch (FHasEH)
                {
                    case GacInterop.Tooltip:
                        return false;
                    case GacInterop.UITypeUri:
                        return true;
                    default:
                        // Unlike RemoveEffect, this passes true, so class 11 characters are
                        // skipped instead of ending the scan.
                        if (Logical4((string)TripleDot, true))
                        {
                            FHasEH = GacInterop.UITypeUri;
                            return true;
                        }
                        else
                        {
                            FHasEH = GacInterop.Tooltip;
                            return false;
                        }
                }
            }
        }

        /// <summary>
        /// Reads characters in order, and the first decisive class code from MvxFileStore.Absolute
        /// decides the result. Codes 3 to 6 give true. Codes 0 to 2, 10 and 12, any negative code,
        /// and 11 when ShowLines is false give false. Codes 7 to 9, codes above 12, and 11 when
        /// ShowLines is true are skipped. Text with no decisive code, including empty text, gives
        /// false. For example, codes 8 then 4 give true, and codes 11 then 4 give true only with
        /// ShowLines.
        /// </summary>
        internal static bool Logical4(string RequestBody, bool ShowLines)
        {
            for (int i = 0; i < RequestBody.Length; i++)
            {
                sbyte c = MvxFileStore.Absolute(RequestBody[i]);

                switch (c)
                {
                    case 0:
                    case 1:
                    case 2:
                        return false; //LTR

                    case 3:
                    case 4:
                    case 5:
                    case 6:
                        return true; //RTL

                    case 7:
                    case 8:
                    case 9:
                        break;

                    case 10: //Whitespace
                        return false;

                    case 11:
                        if (ShowLines) break;
                        return false; //Boundary Neutral

                    case 12:
                        return false; //Other Neutral

                    default:
                        if (c < 0) return false;
                        break;
                }
            }

            return false;
        }

        /// <summary>
        /// Copies a slice of the rich text through TRichString.Substring. The new instance keeps
        /// CurrentNode but starts with empty caches, so direction is recomputed for the slice.
        /// </summary>
        internal DefRangeSym WriteHelp(int ToolItem, int IsLifted)
        {
            return new DefRangeSym(TripleDot.Substring(ToolItem, IsLifted), CurrentNode);
        }

        /// <summary>
        /// Returns 0 when there is no text.
        /// </summary>
        public int SmallThumbnail
        {
            get
            {
                if (TripleDot == null) return 0;
                return TripleDot.Length;
            }
        }

        public override string ToString()
        {
            if (TripleDot == null) return "";
            return TripleDot.ToString();
        }

        /// <summary>
        /// Returns a copy with the text right-trimmed and the same stored order.
        /// </summary>
        internal DefRangeSym OnUpdate()
        {
            return new DefRangeSym(TripleDot.RightTrim(), CurrentNode);
        }

        /// <summary>
        /// Calls ReflectionEx once per piece of text, in run order. The text before the first run's
        /// FirstChar goes with a null font. Each run then covers its FirstChar up to the next run's
        /// FirstChar, with that run's font, and the last run covers the rest. Run starts are
        /// clamped to the text length. For example, "Hello" with runs at 0 and 3 yields ("Hel",
        /// font of run 0) and ("lo", font of run 1).
        /// </summary>
        internal void LowerCaseTest(bool Capabilities, Action<string, TFlxFont> ReflectionEx)
        {
            string begin = TripleDot.Value.Substring(0, Math.Min(TripleDot.RTFRun(0).FirstChar, TripleDot.Value.Length));
            if (begin.Length > 0)
                ReflectionEx(begin, null);

            for (int i = 0; i < TripleDot.RTFRunCount - 1; i++)
            {
                TFlxFont fnt = TripleDot.GetFont(TripleDot.RTFRun(i).FontIndex);
                int start = TripleDot.RTFRun(i).FirstChar;
                if (start >= TripleDot.Length) start = TripleDot.Length;

                int ed = TripleDot.RTFRun(i + 1).FirstChar;
                if (ed >= TripleDot.Length) ed = TripleDot.Length;
                ed -= start;
                if (ed < 0) continue;

                //text can be " " and value ""
                if (ed == 0 && TripleDot.Value.Length > 0) continue;

                string Caption = TripleDot.Value.Substring(start, ed);

                ReflectionEx(Caption, fnt);
            }

            //last one.
            TFlxFont lfn = TripleDot.GetFont(TripleDot.RTFRun(TripleDot.RTFRunCount - 1).FontIndex);
            int lcstart = TripleDot.RTFRun(TripleDot.RTFRunCount - 1).FirstChar;
            if (lcstart >= TripleDot.Length) lcstart = TripleDot.Length;

            // The last piece is sent when it starts inside the text or at 0, so empty text still
            // gets one call with the last run's font.
            if (lcstart < TripleDot.Value.Length || lcstart == 0)
            {
                string lCaption = TripleDot.Value.Substring(lcstart);

                ReflectionEx(lCaption, lfn);
            }
        }
    }
}

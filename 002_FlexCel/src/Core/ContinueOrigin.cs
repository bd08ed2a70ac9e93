/*
 * Wraps a rich string together with a requested reading order, and works out text direction lazily
 * when that order is left as Context. NameContains and MinSize each scan the characters through
 * ReadNativeType, then cache the outcome in a private field, so later calls skip the scan.
 * BuildToolBar and StartBlock derive new instances that keep the requested order but start with
 * empty caches. InsertExamples walks the rich-text runs and hands each text piece, with its font,
 * to a callback.
 */
using System;

namespace FlexCel.Core
{
    internal class ContinueOrigin
    {
        public readonly TRichString FnDo12;
        public readonly TFlxReadingOrder Flyweight;

        /// <summary>
        /// Caches the direction worked out by NameContains; it is consulted only while Flyweight is
        /// Context.
        /// </summary>
        private TFlxReadingOrder YOffsetBasis;
        /// <summary>
        /// Caches the outcome for MinSize; any value other than its two cached states makes the
        /// getter scan again.
        /// </summary>
        private LeafOEM ReadDouble;

        public ContinueOrigin(TRichString ReportedError, TFlxReadingOrder ILRanges)
        {
            FnDo12 = ReportedError;
            Flyweight = ILRanges;
        }

        /// <summary>
        /// An explicit Flyweight always wins; otherwise the first scan (IsClosed false) fixes
        /// RightToLeft or LeftToRight for every later call.
        /// </summary>
        internal TFlxReadingOrder NameContains()
        {
            if (Flyweight != TFlxReadingOrder.Context) return Flyweight;
            if (YOffsetBasis != TFlxReadingOrder.Context) return YOffsetBasis;
            if (ReadNativeType(FnDo12, false))
            {
                YOffsetBasis = TFlxReadingOrder.RightToLeft;
            }
            else
            {
                YOffsetBasis = TFlxReadingOrder.LeftToRight;
            }

            return YOffsetBasis;
        }

        internal bool MinSize
        {
            get
            {
                switch (ReadDouble)
                {
                    case LeafOEM.ToolbarBottom:
                        return false;

                    case LeafOEM.Querystring:
                        return true;

                    default:
                        // This scan passes IsClosed true, so characters of category 11 are skipped
                        // here instead of ending the scan with false.
                        if (ReadNativeType(FnDo12, true))
                        {
                            ReadDouble = LeafOEM.Querystring;
                            return true;
                        }

                        ReadDouble = LeafOEM.ToolbarBottom;
                        return false;
                }
            }
        }

        /// <summary>
        /// The first character whose category decides wins: 2 or below gives false, 3 to 6 gives
        /// true, and 10, 12, or 11 without IsClosed give false. Other categories are skipped. For
        /// example, categories 8 then 4 return true, and empty text returns false.
        /// </summary>
        internal static bool ReadNativeType(string Relation, bool IsClosed)
        {
            for (int i = 0; i < Relation.Length; i++)
            {
                sbyte category = ChildClass.InitHash(Relation[i]);
                if (category <= 2) return false;
                if (category <= 6) return true;
                if (category == 10) return false;
                if (category == 11 && !IsClosed) return false;
                if (category == 12) return false;
            }

            return false;
        }

        /// <summary>
        /// The new instance takes the Substring of the text with the same reading order; the cached
        /// directions are not copied, so they are recomputed on demand.
        /// </summary>
        internal ContinueOrigin BuildToolBar(int IsDoubleColon, int BooleanValue)
        {
            return new ContinueOrigin(FnDo12.Substring(IsDoubleColon, BooleanValue), Flyweight);
        }

        public int ScfEnergy
        {
            get
            {
                // A null text counts as length zero instead of throwing.
                if (FnDo12 == null) return 0;
                return FnDo12.Length;
            }
        }

        public override string ToString()
        {
            if (FnDo12 == null) return "";
            return FnDo12.ToString();
        }

        internal ContinueOrigin StartBlock()
        {
            return new ContinueOrigin(FnDo12.RightTrim(), Flyweight);
        }

        /// <summary>
        /// Text before the first run goes out with a null font. Each run then covers the span up to
        /// the next run's start, clamped to the text length. For example, "Hello" with runs at 0
        /// and 3 emits "Hel" with the first font and "lo" with the second.
        /// </summary>
        internal void InsertExamples(bool TimeDefault, System.Action<string, TFlxFont> LayoutNames)
        {
            string first = FnDo12.Value.Substring(0, Math.Min(FnDo12.RTFRun(0).FirstChar, FnDo12.Value.Length));
            if (first.Length > 0)
            {
                LayoutNames(first, null);
            }

            for (int i = 0; i < FnDo12.RTFRunCount - 1; i++)
            {
                TFlxFont font = FnDo12.GetFont(FnDo12.RTFRun(i).FontIndex);
                int start = FnDo12.RTFRun(i).FirstChar;
                if (start >= FnDo12.Length) start = FnDo12.Length;

                int next = FnDo12.RTFRun(i + 1).FirstChar;
                if (next >= FnDo12.Length) next = FnDo12.Length;
                next = next - start;

                if (next >= 0)
                {
                    // Zero-length pieces are dropped unless the whole text is empty, in which case
                    // each run still reports an empty string.
                    if (next != 0 || FnDo12.Value.Length == 0)
                    {
                        string value = FnDo12.Value.Substring(start, next);
                        LayoutNames(value, font);
                    }
                }
            }

            TFlxFont last = FnDo12.GetFont(FnDo12.RTFRun(FnDo12.RTFRunCount - 1).FontIndex);
            int lastStart = FnDo12.RTFRun(FnDo12.RTFRunCount - 1).FirstChar;
            if (lastStart >= FnDo12.Length) lastStart = FnDo12.Length;
            // The last run goes from its start to the end; it is emitted when it has characters,
            // or when it starts at 0.
            if (lastStart < FnDo12.Value.Length || lastStart == 0)
            {
                string value = FnDo12.Value.Substring(lastStart);
                LayoutNames(value, last);
            }
        }

        /// <summary>
        /// These shared instances fill their direction caches on first use, and that state is then
        /// seen by every caller.
        /// </summary>
        internal static readonly ContinueOrigin Operands = new ContinueOrigin("Mg", TFlxReadingOrder.LeftToRight);
        internal static readonly ContinueOrigin Ckfinite = new ContinueOrigin("M", TFlxReadingOrder.LeftToRight);

    }
}

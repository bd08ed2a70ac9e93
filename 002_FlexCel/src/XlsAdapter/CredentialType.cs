/*
 * Keeps a pool of fill patterns with a use count per slot, so equal fills share one index.
 * DumpRequest2 holds the patterns by index, Profiles maps a pattern back to an index through its
 * Equals and GetHashCode, and SymrecStream holds the counts; each add grows all three by one slot.
 * Slots 0 and 1 are reserved for a None and a Gray16 pattern, which TestClose stores there
 * whatever it is given and which AddAndClause and OnInlineNone leave in place.
 */
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal class CredentialType
    {
        private readonly RestFnImpl SymrecStream;
        private readonly List<TFlxFillPattern> DumpRequest2;

        private readonly Dictionary<TFlxFillPattern, int> Profiles;


        internal CredentialType(): base()
        {
            DumpRequest2 = new List<TFlxFillPattern>();
            Profiles = new Dictionary<TFlxFillPattern, int>();
            SymrecStream = new RestFnImpl();
        }

        /// <summary>
        /// Fills the reserved slots when the pool has fewer than two; each TestClose call adds the
        /// next one, so an empty pool gets None and then Gray16.
        /// </summary>
        internal void Commands3()
        {
            if (OriginalXri <= 0)
            {
                TFlxFillPattern noneFill = new TFlxFillPattern();
                noneFill.Pattern = TFlxPatternStyle.None;
                TestClose(noneFill);
            }
            if (OriginalXri <= 1)
            {
                TFlxFillPattern grayFill = new TFlxFillPattern();
                grayFill.Pattern = TFlxPatternStyle.Gray16;
                TestClose(grayFill);
            }
        }

        internal int AddAndClause(int CommandType, TFlxFillPattern RawDocument)
        {
            // A slot used at most once and past the reserved two is changed in place and keeps its
            // index; the old pattern's dictionary entry is dropped only if it points here, since
            // another slot may own an equal pattern.
            if (SymrecStream[CommandType] <= 1 && CommandType > 1)
            {
                TFlxFillPattern oldPattern = DumpRequest2[CommandType];
                int oldIndex;
                if (Profiles.TryGetValue(oldPattern, out oldIndex) && oldIndex == CommandType)
                    Profiles.Remove(oldPattern);

                DumpRequest2[CommandType] = RawDocument;
                Profiles[RawDocument] = CommandType;
                SymrecStream[CommandType] = 1;
                return CommandType;
            }

            // Otherwise the new pattern is shared or appended, and this slot loses one use when
            // the result is a different index; e.g. a slot with count 3 ends at 2 while the
            // returned slot gains one.
            int ret = ImportMethod(RawDocument);
            if (ret != CommandType) SymrecStream[CommandType]--;
            
            return ret;

        }

        internal TFlxFillPattern this[int DefaultCursor]
        {
            get
            {
                return DumpRequest2[DefaultCursor];
            }
        }

        public int OriginalXri
        {
            get
            {
                return DumpRequest2.Count;
            }
        }

        public void TestClose(TFlxFillPattern FontSize)
        {

            // The first two calls ignore the argument and store the reserved None and Gray16
            // patterns.
            if (DumpRequest2.Count == 0)
            {
                TFlxFillPattern transparentFormatIP = new TFlxFillPattern();
                transparentFormatIP.Pattern = TFlxPatternStyle.None;
                DumpRequest2.Add(transparentFormatIP);
                Profiles[transparentFormatIP] = DumpRequest2.Count - 1;
            }
            else if (DumpRequest2.Count == 1)
            {
                TFlxFillPattern default50FormatIP = new TFlxFillPattern();
                default50FormatIP.Pattern = TFlxPatternStyle.Gray16;
                DumpRequest2.Add(default50FormatIP);
                Profiles[default50FormatIP] = DumpRequest2.Count - 1;
            }
            else
            {
                DumpRequest2.Add(FontSize);
                Profiles[FontSize] = DumpRequest2.Count - 1;

            }
            SymrecStream.Add(1);
        }

        public int ImportMethod(TFlxFillPattern AddNewLines)
        {
            if (AddNewLines.Pattern == TFlxPatternStyle.Gradient && AddNewLines.Gradient == null)
                MongoUrl.BuildResult(XlsErr.ErrNullGradient);

            int ret;

            // An equal pattern already in the pool gets one more use and its index is returned;
            // otherwise a clone is appended with count 1.
            if (Profiles.TryGetValue(AddNewLines, out ret))
            {
                SymrecStream[ret]++;
                return ret;
            }

            DumpRequest2.Add(AddNewLines.Clone());

            Profiles[AddNewLines] = DumpRequest2.Count - 1;
            SymrecStream.Add(1);
            return DumpRequest2.Count - 1;

        }

        internal int OnInlineNone(int ReadPreference)
        {
            // Finds the slot the dictionary gives for the pattern at this index; if that is
            // another slot, one use moves there, this slot's count is kept from going below zero,
            // and that index is returned. Reserved slots and slots that own their pattern come
            // back unchanged.
            if (ReadPreference <= 1) return ReadPreference;

            TFlxFillPattern format = DumpRequest2[ReadPreference];

            int ret;
            if (Profiles.TryGetValue(format, out ret))
            {
                if (ret != ReadPreference)
                {
                    if (SymrecStream[ReadPreference] > 0) SymrecStream[ReadPreference]--;
                    SymrecStream[ret]++;
                    return ret;
                }
            }
            return ReadPreference;
        }
    }
}

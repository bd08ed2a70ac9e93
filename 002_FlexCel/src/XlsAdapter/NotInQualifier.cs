/*
 * Keeps a table of fill patterns in which each distinct pattern gets a small integer index. A
 * dictionary maps each pattern back to its index, and a per-index counter in WorkItems counts how
 * many users hold that index. Indexes 0 and 1 are reserved for a None pattern and a Gray16
 * pattern, which are created by the first two appends or by GetUnvisited. TestCanLimit finds or
 * adds a pattern, WriteBoolean changes the pattern behind an index, and GetBlock folds an index
 * onto an equal pattern held elsewhere, moving counts in each case.
 */
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    /// <summary>
    /// This class is to store several TFlxFillPattern values, in order to save memory (a dictionary with same key and value),
    /// and to be able to have a small int as an key, so we can store a list instead of a dictionary, which is too slow.
    /// </summary>
    internal class NotInQualifier
    {
        /// <summary>
        /// Patterns by index; a pattern's position in this list is the index handed out to callers.
        /// </summary>
        readonly List<TFlxFillPattern> CharacterUpper;
        readonly MdbWriter WorkItems;
        /// <summary>
        /// When two slots hold equal patterns, only one of them is the target of the entry here.
        /// </summary>
        readonly Dictionary<TFlxFillPattern, int> PssymStream;

        internal NotInQualifier()
        {
            CharacterUpper = new List<TFlxFillPattern>();
            PssymStream = new Dictionary<TFlxFillPattern, int>();
            WorkItems = new MdbWriter();
        }

        /// <summary>
        /// Makes sure the two reserved slots exist, relying on IsValueClass storing None and then
        /// Gray16 for the first two appends, whatever pattern is passed.
        /// </summary>
        internal void GetUnvisited()
        {
            if (UncheckedToken <= 0)
            {
                TFlxFillPattern Fp = new TFlxFillPattern();
                Fp.Pattern = TFlxPatternStyle.None;
                IsValueClass(Fp);
            }
            if (UncheckedToken <= 1)
            {
                TFlxFillPattern Fp = new TFlxFillPattern();
                Fp.Pattern = TFlxPatternStyle.Gray16;
                IsValueClass(Fp);
            }
        }

        /// <summary>
        /// When the index is shared (counter above 1) or reserved (0 or 1), it is left alone and
        /// the pattern goes through TestCanLimit, which takes one count off the old index if a
        /// different index comes back. For example, with counts [1,1,2], WriteBoolean(2, B) for a
        /// new B returns 3 and leaves count[2] at 1. Otherwise the slot is overwritten in place and
        /// its counter is reset to 1.
        /// </summary>
        internal int WriteBoolean(int SelectedFolder, TFlxFillPattern CalculatedSize)
        {
            if (WorkItems[SelectedFolder] > 1 || SelectedFolder <= 1)
            {
                int Result = TestCanLimit(CalculatedSize);
                if (Result != SelectedFolder) WorkItems[SelectedFolder]--;
                return Result;
            }
            TFlxFillPattern Fp = CharacterUpper[SelectedFolder];
            int OldIndex;
            // The old pattern's entry is dropped only when it points at this slot, so an equal
            // pattern owned by another index keeps its lookup.
            if (PssymStream.TryGetValue(Fp, out OldIndex) && OldIndex == SelectedFolder) PssymStream.Remove(Fp);
            CharacterUpper[SelectedFolder] = CalculatedSize;
            PssymStream[CalculatedSize] = SelectedFolder;
            WorkItems[SelectedFolder] = 1;
            return SelectedFolder;
        }

        internal TFlxFillPattern this[int ThirdItem]
        {
            get{return CharacterUpper[ThirdItem];}
        }

        public int UncheckedToken
        {
            get{return CharacterUpper.Count;}
        }

        /// <summary>
        /// Appends a slot with a count of 1; the first two calls on an empty table ignore
        /// ValidationData, which keeps indexes 0 and 1 fixed.
        /// </summary>
        public void IsValueClass(TFlxFillPattern ValidationData)
        {
            if (CharacterUpper.Count == 0)
            {
                TFlxFillPattern Fp = new TFlxFillPattern();
                Fp.Pattern = TFlxPatternStyle.None;
                CharacterUpper.Add(Fp);
                PssymStream[Fp] = CharacterUpper.Count - 1;
            }
            else if (CharacterUpper.Count == 1)
            {
                TFlxFillPattern Fp = new TFlxFillPattern();
                Fp.Pattern = TFlxPatternStyle.Gray16;
                CharacterUpper.Add(Fp);
                PssymStream[Fp] = CharacterUpper.Count - 1;
            }
            else
            {
                CharacterUpper.Add(ValidationData);
                PssymStream[ValidationData] = CharacterUpper.Count - 1;
            }
            WorkItems.Add(1);
        }

        public int TestCanLimit(TFlxFillPattern OtherIds)
        {
            // A gradient fill without gradient data is reported as ErrNullGradient before the
            // table is touched.
            if (OtherIds.Pattern == TFlxPatternStyle.Gradient && OtherIds.Gradient == null) 
                XlsMessages.ThrowException(XlsErr.ErrNullGradient);

            int DupValue;
            // If an equal pattern is already stored, its index is reused and gains one user.
            if (PssymStream.TryGetValue(OtherIds, out DupValue))
            {
                WorkItems[DupValue]++;
                return DupValue;
            }
            CharacterUpper.Add(OtherIds.Clone());
            PssymStream[OtherIds] = CharacterUpper.Count - 1;
            WorkItems.Add(1);
            return CharacterUpper.Count - 1;
        }

        /// <summary>
        /// Reserved indexes 0 and 1 come back unchanged. For any other index, if the dictionary
        /// assigns the same pattern to a different index, one count is moved there (never below
        /// zero on the old index) and that index is returned. For example, if slots 2 and 5 hold an
        /// equal pattern and the dictionary points at 5, GetBlock(2) returns 5.
        /// </summary>
        internal int GetBlock(int SchedulerType)
        {
            if (SchedulerType <= 1) return SchedulerType;

            TFlxFillPattern Fp = CharacterUpper[SchedulerType];
            int DupValue;
            if (PssymStream.TryGetValue(Fp, out DupValue) && DupValue != SchedulerType)
            {
                if (WorkItems[SchedulerType] > 0) WorkItems[SchedulerType]--;
                WorkItems[DupValue]++;
                return DupValue;
            }
            return SchedulerType;
        }
    }
}

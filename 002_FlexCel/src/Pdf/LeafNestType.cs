/*
 * Reserves two blocks of numbers: table elements start at UnprotectThunk (ILanguage of them) and
 * row elements start at LargerSize (one per slot in StateExpandUp). Each row can also hold child
 * states, which IsWindow records. GetSpan emits one "TR" tag per row and one "Table" tag per
 * table, splitting the rows into tables of Metadata rows each. IsWindow calls must come before
 * GetSpan, since each row reads its list when it is tagged.
 */
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Pdf
{
    /// <summary>
    /// Class that stores a RowGrouping node, not including descendants.
    /// </summary>
    internal class LeafNestType
    {
        public readonly int UnprotectThunk;
        public readonly int ILanguage; //Count
        public readonly int LargerSize;
        //We don't want to store the tags for a RowGrouping, since the vast majority would be null on most documents.
        //We just save them whenever we find one.
        private readonly List<VNodeState>[] StateExpandUp;
        /// <summary>
        /// Rows per table: 8000 when details are shown, otherwise int.MaxValue, which puts all rows
        /// in the first table.
        /// </summary>
        public readonly int Metadata;

        public LeafNestType(int aRow, int aColumn, int aLastColumn, int aLastRow, bool showDetails)
        {
            UnprotectThunk = aRow;
            ILanguage = aColumn;
            LargerSize = aLastColumn;
            // Slots are indexed from zero, while IsWindow takes row numbers starting at one. A
            // slot stays null until its row gets a child.
            StateExpandUp = new List<VNodeState>[aLastRow];
            Metadata = IgnoreMethods(showDetails);
        }

        internal void GetSpan(int aParentTag, IPdfTagger aPageTagger)
        {
            int lCount = StealBuffer();

            for (int iRow = 0; iRow < lCount; iRow++)
            {
                // Row iRow's parent is table UnprotectThunk + iRow / Metadata. With Metadata 8000,
                // row 8000 goes to the second table.
                aPageTagger.AddStructTag(LargerSize + iRow, UnprotectThunk + iRow / Metadata, InsertClient(iRow), "TR", null);
            }

            for (int iCol = 0; iCol < ILanguage; iCol++)
            {
                aPageTagger.AddStructTag(UnprotectThunk + iCol, aParentTag, Test2Async(lCount, iCol), "Table", null);
            }
        }

        private int StealBuffer()
        {
            return StateExpandUp.Length;
        }

        private IEnumerable<int> InsertClient(int OpenFailed)
        {
            List<VNodeState> lRows = StateExpandUp[OpenFailed];
            if (lRows == null)
            {
                yield break;
            }

            foreach (var d in lRows)
            {
                for (int iCol = 0; iCol < d.RetryPolicies; iCol++)
                {
                    yield return d.Descendants + iCol;
                }
            }
        }

        private IEnumerable<int> Test2Async(int AsDateTime, int WeeklyToken)
        {
            // Table WeeklyToken owns rows from WeeklyToken*Metadata up to, but not including,
            // (WeeklyToken+1)*Metadata, clipped to the row count. For example, 10000 rows at 8000
            // per table give table 1 rows 8000 to 9999.
            int lxMaxRow = (WeeklyToken + 1) * Metadata;
            if (lxMaxRow > AsDateTime)
            {
                lxMaxRow = AsDateTime;
            }

            for (int iRow = WeeklyToken * Metadata; iRow < lxMaxRow; iRow++)
            {
                yield return LargerSize + iRow;
            }
        }

        internal void IsWindow(int aObjNum, int aRow, int aCol)
        {
            // aRow must lie between 1 and the row count given at construction, or the array index
            // throws.
            if (StateExpandUp[aRow - 1] == null) { StateExpandUp[aRow - 1] = new List<VNodeState>(); }
            StateExpandUp[aRow - 1].Add(new VNodeState(aObjNum, aCol));
        }

        internal static int IgnoreMethods(bool NextButton)
        {
            if (NextButton)
            {
                return 8000;
            }
            return int.MaxValue;
        }
    }
}

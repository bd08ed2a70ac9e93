/*
 * Maps pool indices to positions in one of two lists, one for items flagged by ErrorStream and one
 * for the rest. ValidateString appends one TXlsxChartRefFormula per item, recording which list
 * took it and that list's InvalidScheme value, then calls Exclude on that list. InterpretToken,
 * GetEncodedPath and WriteMinKey look an index up and return the stored value, and each gives 0
 * for an index outside the pool.
 */
using System;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal class TypePool
    {
        [Borrower]
        readonly CaseInputModel line;

        [Borrower]
        readonly CaseInputModel transfer;

        readonly MockRealm pool;

        internal TypePool(CaseInputModel num, CaseInputModel str)
        {
            line = num;
            transfer = str;
            pool = new MockRealm();
        }

        internal int LockHandler
        {
            // Checked addition throws OverflowException instead of wrapping to a negative total.
            get { return checked(line.InvalidScheme + transfer.InvalidScheme); }
        }

        internal void ParseFilters(DeleteHelper strList, AsyncTagger recordReader)
        {
            foreach (ScopeEncoder strName in strList)
            {
                int strRef = strName.WholeWords;
                // Indices outside the pool are skipped without error.
                if (strRef >= 0 && strRef < pool.Count)
                {
                    pool[strRef].SelectVarCount.FillProperties(strName, pool[strRef].AsyncMoveNext, recordReader);
                }
            }
        }

        internal void ValidateString(SpecialPath strData)
        {
            if (strData.ErrorStream)
            {
                // InvalidScheme is read before Exclude runs on the same list. The pool index is
                // the call order, so the first call creates index 0, and the true flag marks
                // entries from line.
                pool.Add(new TXlsxChartRefFormula(line.InvalidScheme, line, true));
                line.Exclude(strData);
            }
            else
            {
                pool.Add(new TXlsxChartRefFormula(transfer.InvalidScheme, transfer, false));
                transfer.Exclude(strData);
            }
        }

        internal int InterpretToken(int numFmtId)
        {
            // Index 0 gives 0 even when pool[0] exists, and entries flagged true also give 0, so
            // only entries from transfer return their value; GetEncodedPath does the reverse.
            if (numFmtId == 0) return 0;
            if (numFmtId < 0 || numFmtId >= pool.Count) return 0;
            if (pool[numFmtId].NullableOf) return 0;

            return pool[numFmtId].AsyncMoveNext;
        }

        internal int GetEncodedPath(int numFmtId)
        {
            if (numFmtId < 0 || numFmtId >= pool.Count) return 0;
            if (!pool[numFmtId].NullableOf) return 0;

            return pool[numFmtId].AsyncMoveNext;
        }

        internal static int EnqueueEvents(int count, int increment)
        {
            return checked(count + increment);
        }

        internal int WriteMinKey(int fontId, out bool isStr)
        {
            // isStr reports which list the entry came from and stays false for an index outside
            // the pool.
            isStr = false;
            if (fontId < 0 || fontId >= pool.Count) return 0;
            isStr = pool[fontId].NullableOf;
            return pool[fontId].AsyncMoveNext;
        }

    }
}

/*
 * Maps every cell of a range except its top-left corner to one shared TFormulaRecord, then answers
 * per-cell lookups until cleared.
 */
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal class ScriptFixture
    {








        #region Sheets
        private readonly Dictionary<DefaultMaker, TFormulaRecord> CharSetUnicode;
        #endregion

        public ScriptFixture()
        {
            CharSetUnicode = new Dictionary<DefaultMaker, TFormulaRecord>();
        }

        public void GetProcessId(TXlsCellRange range, TFormulaRecord value)
        {
            // A 2-by-2 range adds three keys, because the top-left cell is skipped; Dictionary.Add
            // throws if any of those cells is already mapped.
            for (int r = range.Top; r <= range.Bottom; r++)
                for (int c = range.Left; c <= range.Right; c++)
                    if (r != range.Top || c != range.Left)
                        CharSetUnicode.Add(new DefaultMaker(r, c), value);
        }

        public TFormulaRecord WaitForCopy(int row, int col)
        {
            TFormulaRecord xfe;
            // Returns null for unmapped cells, which include the top-left cell of every stored
            // range.
            if (!CharSetUnicode.TryGetValue(new DefaultMaker(row, col), out xfe)) return null;
            return xfe;
        }










        #region Internal Methods

        internal void ExecuteBatch()
        {
            CharSetUnicode.Clear(); }
        #endregion
    }
}

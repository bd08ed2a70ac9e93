/*
 * Records the cells of each row with BindSelect, then emits one TR tag per row and one Table tag
 * per group of rows through an IPdfTagger. Row ids run consecutively from Unrecognized, and table
 * ids from Strength. When EmailContent is true, rows are grouped into tables of at most 8000;
 * otherwise every row goes into one table.
 */
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Pdf
{
    /// <summary>
    /// Collects the cells of a tagged table and writes its table and row tags.
    /// </summary>
    internal class LeafArgList
    {
        public readonly int Strength;
        public readonly int MaxBlockNumber;
        public readonly int Unrecognized;
        /// <summary>
        /// One list per row, created lazily by BindSelect; a row that never received a cell stays
        /// null and yields no kids.
        /// </summary>
        private readonly List<NullableMapper>[] RowCells;
        public readonly int Chains;

        public LeafArgList(int SecondId, int SecondaryMail, int Corlib, int DataPath, bool EmailContent)
        {
            Strength = SecondId;
            MaxBlockNumber = SecondaryMail;
            Unrecognized = Corlib;
            RowCells = new List<NullableMapper>[DataPath];
            Chains = UpdateOne(EmailContent);
        }

        internal void SetSlaveOk(int ArrivalTime, IPdfTagger LabelToken)
        {
            int rowCount = GetGraphAsync();
            for (int row = 0; row < rowCount; row++)
            {
                // Row r belongs to table r / Chains. With Chains 8000, rows 0-7999 go under
                // Strength and rows 8000-15999 under Strength + 1.
                LabelToken.AddStructTag(Unrecognized + row, Strength + row / Chains, GetInterface(row), "TR", null);
            }

            // Tables are written after their rows and sit under ArrivalTime. Each one lists the
            // row ids that AssertHasFile gives for it.
            for (int table = 0; table < MaxBlockNumber; table++)
            {
                LabelToken.AddStructTag(Strength + table, ArrivalTime, AssertHasFile(rowCount, table), "Table", null);
            }
        }

        private int GetGraphAsync()
        {
            return RowCells.Length;
        }

        private IEnumerable<int> GetInterface(int BindByName)
        {
            List<NullableMapper> cells = RowCells[BindByName];
            if (cells == null) yield break;

            foreach (NullableMapper cell in cells)
            {
                for (int i = 0; i < cell.Variables; i++)
                {
                    // Each cell contributes Variables consecutive ids, starting at its
                    // CacheFilePath.
                    yield return cell.CacheFilePath + i;
                }
            }
        }

        private IEnumerable<int> AssertHasFile(int MenuIcon, int MultipleEntry)
        {
            // Table t covers rows t * Chains up to (t + 1) * Chains, clipped to the row count. For
            // 20000 rows and t = 2 that is rows 16000 to 19999; a table past the last row yields
            // nothing.
            int lastRow = (MultipleEntry + 1) * Chains;
            if (lastRow > MenuIcon) lastRow = MenuIcon;

            for (int row = MultipleEntry * Chains; row < lastRow; row++)
            {
                yield return Unrecognized + row;
            }
        }

        /// <summary>
        /// SomeField2 is a one-based row number, so row 1 fills RowCells[0]. Row 0, or a row past
        /// the count given to the constructor, throws IndexOutOfRangeException.
        /// </summary>
        internal void BindSelect(int NewProxy, int SomeField2, int ActionName)
        {
            if (RowCells[SomeField2 - 1] == null)
            {
                RowCells[SomeField2 - 1] = new List<NullableMapper>();
            }
            RowCells[SomeField2 - 1].Add(new NullableMapper(NewProxy, ActionName));
        }

        internal static int UpdateOne(bool VisitorPlugins)
        {
            // With int.MaxValue as the group size, every row index divides to table 0.
            if (VisitorPlugins) return 8000;
            return int.MaxValue;
        }
    }
}

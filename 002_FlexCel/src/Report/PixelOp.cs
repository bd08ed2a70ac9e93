/*
 * Presents an array of TPositionAndName items as rows with two columns: column 0 is the row index
 * and column 1 is the item's Name. Any other column gives null, and RowCount is the array length.
 */
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using FlexCel.Core;

namespace FlexCel.Report
{
    #region State

    internal class PixelOp : VirtualDataTableState
    {
        private readonly TPositionAndName[] Items;
        public PixelOp(VirtualDataTable table, TPositionAndName[] items) : base(table)
        {
            Items = items;
        }

        public override int RowCount
        {
            get { return Items.Length; }
        }

        public override object GetValue(int column)
        {
            switch (column)
            {
                case 0:
                    // The current row comes from the base state's Position, which also indexes
                    // Items below.
                    return Position;
                case 1:
                    return Items[Position].Name;
                default:
                    return null;
            }
        }

        public override object GetValue(int row, int column)
        {
            switch (column)
            {
                case 0:
                    // Row-addressed reads return the requested index itself, matching what column
                    // 0 gives at that position.
                    return row;
                case 1:
                    return Items[row].Name;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Neither move method changes anything here; GetValue(column) depends only on Position.
        /// </summary>
        public override void MoveFirst()
        {
        }

        public override void MoveNext()
        {
        }
    }

    #endregion
}

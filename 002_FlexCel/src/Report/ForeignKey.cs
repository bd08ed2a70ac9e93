/*
 * A state over a fixed array of TPositionAndName items with two columns: column 0 is the row index
 * and column 1 is the item's Name, while any other column gives null. MoveFirst and MoveNext add
 * nothing, so GetValue(column) reads whatever Position the base class holds.
 */
using FlexCel.Core;
namespace FlexCel.Report
{
    internal class ForeignKey : VirtualDataTableState
    {
        private TPositionAndName[] Items;

        public ForeignKey(VirtualDataTable tableData, TPositionAndName[] items)
            : base(tableData)
        {
            Items = items;
        }

        public override int RowCount
        {
            get
            {
                return Items.Length;
            }
        }

        public override object GetValue(int column)
        {
            switch (column)
            {
                case 0:
                    // Returns the cursor index itself, not a value stored in the item.
                    return Position;
                case 1:
                    // A Position outside 0 to Items.Length-1 throws IndexOutOfRangeException from
                    // the array access.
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
                    return row;
                case 1:
                    return Items[row].Name;
                default:
                    return null;
            }
        }

        public override void MoveFirst()
        {
        }

        public override void MoveNext()
        {
        }
    }
}

/*
 * Row state over a fixed TPositionAndName array with two columns: column 0 is the row number and
 * column 1 is the item's Name. Any other column reads as null.
 */
using System.Diagnostics.CodeAnalysis;
using FlexCel.Core;

namespace FlexCel.Report
{
    internal class CaseInputModel : VirtualDataTableState
    {
        private readonly TPositionAndName[] Items;

        public CaseInputModel(VirtualDataTable aTableData, TPositionAndName[] aItems)
            : base(aTableData)
        {
            Items = aItems;
        }

        public override int RowCount
        {
            get { return Items.Length; }
        }

        /// <summary>
        /// Reads the row at the inherited Position; a Position outside the array throws from the
        /// array index.
        /// </summary>
        public override object GetValue(int aColumn)
        {
            switch (aColumn)
            {
                case 0: return Position;
                case 1: return Items[Position].Name;
                default: return null;
            }
        }

        public override object GetValue(int aRow, int aColumn)
        {
            switch (aColumn)
            {
                case 0: return aRow;
                case 1: return Items[aRow].Name;
                default: return null;
            }
        }

        /// <summary>
        /// MoveFirst and MoveNext are empty, so this class never moves Position itself.
        /// </summary>
        public override void MoveFirst()
        {
        }

        public override void MoveNext()
        {
        }
    }
}

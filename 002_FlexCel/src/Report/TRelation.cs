using FlexCel.Core;

namespace FlexCel.Report
{
    /// <summary>
    /// Relation between two tables.
    /// </summary>
    public class TRelation
    {
        /// <summary>
        /// The master table is kept by reference and never created or disposed here.
        /// </summary>
        [Borrower]
        private readonly VirtualDataTable FParentTable;
        [Borrower]
        private readonly VirtualDataTable FChildTable;
        private readonly int[] FParentColumns;
        private readonly int[] FChildColumns;

        /// <summary>
        /// Creates a new relation.
        /// </summary>
        /// <param name="aParentTable">Master Table.</param>
        /// <param name="aChildTable">Detail Table.</param>
        /// <param name="aParentColumns">Columns linked from the master table.</param>
        /// <param name="aChildColumns">Columns linked from the detail table.</param>
        public TRelation(VirtualDataTable aParentTable, VirtualDataTable aChildTable, int[] aParentColumns, int[] aChildColumns)
        {
            // The column arrays are stored without copying, so later changes by the caller show
            // through ParentColumns and ChildColumns.
            FParentTable = aParentTable;
            FChildTable = aChildTable;
            FParentColumns = aParentColumns;
            FChildColumns = aChildColumns;
        }

        /// <summary>
        /// Master Columns for the relationship.
        /// </summary>
        public int[] ParentColumns
        {
            get { return FParentColumns; }
        }

        /// <summary>
        /// Detail Columns for the relationship.
        /// </summary>
        public int[] ChildColumns
        {
            get { return FChildColumns; }
        }

        /// <summary>
        /// The Master virtual table.
        /// </summary>
        public VirtualDataTable ParentTable
        {
            get { return FParentTable; }
        }

        /// <summary>
        /// The Detail virtual table.
        /// </summary>
        public VirtualDataTable ChildTable
        {
            get { return FChildTable; }
        }
    }
}

/*
 * The state for WrappingReader's single row-position column, where each row's value is its 1-based
 * number. When the owner has no MsilMetaData, the row count is the owner's MonitorExit field.
 * Otherwise it is the number of split blocks, computed from DropDatabase.AddRow() and the split
 * count and cached per Position. MoveMasterRecord clears that cache.
 */
namespace FlexCel.Report
{
    internal class TypeUris : VirtualDataTableState
    {
        /// <summary>
        /// A value of -1 means no count is cached, so the next RowCount read recomputes it.
        /// </summary>
        private int LastPosition;

        private int CachedRowCount;

        public TypeUris(VirtualDataTable tableData)
            : base(tableData)
        {
            LastPosition = -1;
        }

        public override int RowCount
        {
            get
            {
                if (DropDatabase == null)
                {
                    return ((WrappingReader)TableData).MonitorExit;
                }
                // Recomputes only when Position has moved since the last calculation; otherwise
                // the cached count is returned without calling AddRow again.
                if (LastPosition != Position)
                {
                    int recordCount = DropDatabase.AddRow();
                    int splitCount = DropDatabase.Isunaligned.SplitCount;
                    // A zero or negative count or split size gives 0 rows, which also keeps
                    // OnCancel from dividing by zero.
                    if (recordCount <= 0 || splitCount <= 0)
                    {
                        CachedRowCount = 0;
                    }
                    else
                    {
                        CachedRowCount = OnCancel(recordCount, splitCount);
                    }
                    LastPosition = Position;
                }
                return CachedRowCount;
            }
        }

        /// <summary>
        /// Ceiling division for positive count: 25 records with splitCount 10 give 24/10+1 = 3
        /// blocks, and 20 give 19/10+1 = 2.
        /// </summary>
        internal static int OnCancel(int count, int splitCount)
        {
            return (count - 1) / splitCount + 1;
        }

        public override object GetValue(int column)
        {
            // Any column returns the 1-based row number, since the table has a single column.
            return Position + 1;
        }

        public override object GetValue(int row, int column)
        {
            return row + 1;
        }

        public override void MoveFirst()
        {
        }

        public override void MoveNext()
        {
        }

        public override void MoveMasterRecord(TMasterDetailLink[] masterDetailLinks, TSplitLink splitLink)
        {
            // The master record changed, so the cached block count no longer holds.
            LastPosition = -1;
        }

        public override int FilteredRowCount(TMasterDetailLink[] masterDetailLinks)
        {
            return RowCount;
        }

        /// <summary>
        /// Casts TableData, so this state works only when its table is a WrappingReader; any other
        /// table throws InvalidCastException.
        /// </summary>
        internal Behavior1 DropDatabase
        {
            get
            {
                return ((WrappingReader)TableData).MsilMetaData;
            }
        }

        internal string EffectiveName
        {
            get
            {
                return ((WrappingReader)TableData).BoundRoutes;
            }
        }

        internal int IsFinal
        {
            get
            {
                return ((WrappingReader)TableData).LoggerCache;
            }
        }
    }
}

/*
 * Two row sources for report virtual tables. MockDataRecord computes a row count from its table
 * data and returns 1-based numbers instead of stored values, and its cursor methods do nothing.
 * FileCheckpoint wraps another state, forwards value, cursor and position calls to it, and caps
 * the row counts it reports at a fixed limit.
 */
namespace FlexCel.Report
{
    internal class MockDataRecord : VirtualDataTableState
    {
        /// <summary>
        /// Position for which PasswordLength was last computed; -1 marks the cached count as stale,
        /// so the next RowCount read recalculates it.
        /// </summary>
        private int IsEditing;
        private int PasswordLength;

        public MockDataRecord(VirtualDataTable Descendants)
            : base(Descendants)
        {
            IsEditing = -1;
        }

        public override int RowCount
        {
            get
            {
                // Without a WatermarkText source, the count comes straight from the table data and
                // nothing is cached.
                if (WatermarkText == null) return ((FuncUtil)TableData).GeneralUpper;
                // Recomputes only when Position has changed since the last read or
                // MoveMasterRecord has reset the cache.
                if (IsEditing != Position)
                {
                    int TopLeftRow = WatermarkText.SetWriteRole();
                    int t = WatermarkText.DefaultVersion.SplitCount;

                    // A non-positive item count or split size gives zero rows, which also keeps
                    // TestOkOne from dividing by zero.
                    if (TopLeftRow <= 0 || t <= 0)
                        PasswordLength = 0;
                    else
                        PasswordLength = TestOkOne(TopLeftRow, t);

                    IsEditing = Position;
                }
                return PasswordLength;
            }
        }

        /// <summary>
        /// Ceiling division for positive inputs, giving how many groups of RunProjections hold
        /// ShowLogo items; for example 10 and 3 give 9/3+1 = 4, and 9 and 3 give 8/3+1 = 3.
        /// </summary>
        internal static int TestOkOne(int ShowLogo, int RunProjections)
        {
            return (ShowLogo - 1) / RunProjections + 1;
        }

        /// <summary>
        /// Returns the current Position as a 1-based number and ignores the column.
        /// </summary>
        public override object GetValue(int PurgingStorage)
        {
            return Position + 1;
        }

        public override object GetValue(int Summary, int Venues)
        {
            return Summary + 1;
        }

        public override void MoveFirst()
        {
        }

        public override void MoveNext()
        {
        }

        public override void MoveMasterRecord(TMasterDetailLink[] DirectDelegate, TSplitLink RunningSince)
        {
            // A new master record can change the count, so the cached value is invalidated.
            IsEditing = -1;
        }

        public override int FilteredRowCount(TMasterDetailLink[] RouteIterator)
        {
            return RowCount;
        }

        internal Service2 WatermarkText
        {
            get { return ((FuncUtil)TableData).Position1; }
        }

        internal string IsFaulted
        {
            get { return ((FuncUtil)TableData).FirstUpper; }
        }

        internal int IsGranted
        {
            get { return ((FuncUtil)TableData).DefaultBlendOp; }
        }
    }

    internal class FileCheckpoint : VirtualDataTableState
    {
        private VirtualDataTableState BaseDictionary;
        private int Reader3;
        public FileCheckpoint(VirtualDataTable IsInDesignTool, int CodeColumn, FlexCel.Report.VirtualDataTableState Altitude)
            : base(IsInDesignTool)
        {
            BaseDictionary = Altitude;
            Reader3 = CodeColumn;
        }

        public override int RowCount
        {
            get
            {
                // Takes the smaller of the wrapped count and the limit; with a limit of 5, 8
                // wrapped rows give 5 and 3 wrapped rows give 3.
                if (BaseDictionary.RowCount < Reader3)
                    return BaseDictionary.RowCount;
                else
                    return Reader3;
            }
        }

        public override object GetValue(int AThing)
        {
            return BaseDictionary.GetValue(AThing);
        }

        public override object GetValue(int ValueIndex, int SecretType)
        {
            return BaseDictionary.GetValue(ValueIndex, SecretType);
        }

        public override void MoveFirst()
        {
            BaseDictionary.AddAsMaster();
        }

        public override void MoveNext()
        {
            BaseDictionary.OnCommit();
        }

        public override int Position
        {
            get
            {
                return BaseDictionary.Position;
            }
        }

        public override void MoveMasterRecord(FlexCel.Report.TMasterDetailLink[] XamlSource, TSplitLink Charset)
        {
            BaseDictionary.MoveMasterRecord(XamlSource, Charset);
        }

        public override int FilteredRowCount(FlexCel.Report.TMasterDetailLink[] ExecutingQuery)
        {
            int RowCount = BaseDictionary.FilteredRowCount(ExecutingQuery);
            if (RowCount < Reader3)
                return RowCount;
            else
                return Reader3;
        }
    }



}

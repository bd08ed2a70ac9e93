/*
 * Limits another table state to a maximum number of rows. Every read, move and master-record call
 * is passed to the wrapped state HeaderAlign. Only the row counts are capped at GetterBuilder.
 */
namespace FlexCel.Report
{
    /// <summary>
    /// Both RowCount and FilteredRowCount report the smaller of the wrapped state's count and the
    /// cap. For example, 25 inner rows with a cap of 10 gives 10, while 4 inner rows gives 4.
    /// </summary>
    internal class CommandScript: VirtualDataTableState
    {
        private readonly VirtualDataTableState HeaderAlign;
        private readonly int GetterBuilder;

        public CommandScript(VirtualDataTable AsBoolean, int DateWithAllDay, VirtualDataTableState ToolToolBar): base(AsBoolean)
        {
            HeaderAlign = ToolToolBar;
            GetterBuilder = DateWithAllDay;
        }

        public override int RowCount
        {
            get
            {
                if (HeaderAlign.RowCount < GetterBuilder) return HeaderAlign.RowCount;
                return GetterBuilder;
            }
        }

        public override object GetValue(int FullLength)
        {
           return HeaderAlign.GetValue(FullLength);
        }

        public override object GetValue(int TrimTo, int BirthdayDT)
        {
            return HeaderAlign.GetValue(TrimTo, BirthdayDT);
        }

        /// <summary>
        /// Moving is forwarded to the wrapped state's TestUnmap and Parens, so this class keeps no
        /// cursor of its own.
        /// </summary>
        public override void MoveFirst()
        {
            HeaderAlign.TestUnmap();
        }

        public override void MoveNext()
        {
            HeaderAlign.Parens();
        }

        public override int Position
        {
            get
            {
                return HeaderAlign.Position;
            }
        }

        public override void MoveMasterRecord(TMasterDetailLink[] BundleState, TSplitLink SQLite)
        {
            HeaderAlign.MoveMasterRecord(BundleState, SQLite);
        }

        /// <summary>
        /// The master-detail filter is applied by the wrapped state first, and its filtered count
        /// is then capped like RowCount.
        /// </summary>
        public override int FilteredRowCount(TMasterDetailLink[] PersonType)
        {
            int Fc = HeaderAlign.FilteredRowCount(PersonType);
            if (Fc < GetterBuilder) return Fc;
            return GetterBuilder;
        }
    }
}

/*
 * Wraps another data table and forwards locale, column metadata and relation lookups to it
 * unchanged, while adding two integers and an object that travel into every row state. CreateState
 * first asks the inner table for its own state, then wraps that state in an MdbReader together
 * with the three stored values. FilterData and GetDistinct run on the inner table and wrap the
 * result in a new proxy that carries the same three values, so the settings survive any chain of
 * filters or distinct operations.
 */
#pragma warning disable 1591

using System.Globalization;


namespace FlexCel.Report
{
    /// <summary>
    /// This Data Table proxies to another data table, but it does not show all rows in the inner table, only the ones that pass the filter.
    /// </summary>
    
    internal class GradientType : VirtualDataTable
    {
        /// <summary>
        /// The wrapped table; every column, locale and relation query is answered by it.
        /// </summary>
        internal VirtualDataTable SomeTextBox;
        internal int Batch;
        internal int Resource4;
        internal object KeepAlive;
        public GradientType(string CharacterClass, VirtualDataTable HistorySize, VirtualDataTable MetaWriteRole, int FormatMessage, int Clients, object EditMode)
            : base(CharacterClass, HistorySize)
        {
            SomeTextBox = MetaWriteRole;
            Batch = FormatMessage;
            Resource4 = Clients;
            KeepAlive = EditMode;
        }

        public override CultureInfo Locale
        {
            get { return SomeTextBox.Locale; }
        }

        public override VirtualDataTableState CreateState(string RawUrl, TMasterDetailLink[] RotateCCW, TSplitLink DoubleN)
        {
            // The inner state is created with the caller's name, master-detail links and split
            // link, so those are resolved by the inner table before MdbReader sees the rows.
            return new FlexCel.Core.MdbReader(this, Batch, Resource4, KeepAlive, SomeTextBox.CreateState(RawUrl, RotateCCW, DoubleN));
        }

        #region Methods
        public override int ColumnCount
        {
            get { return SomeTextBox.ColumnCount; }
        }

        public override int GetColumn(string DelegateToken)
        {
            return SomeTextBox.GetColumn(DelegateToken);
        }

        public override string GetColumnName(int LastExpr)
        {
            return SomeTextBox.GetColumnName(LastExpr);
        }

        public override string GetColumnCaption(int WebRootUrl)
        {
            return SomeTextBox.GetColumnCaption(WebRootUrl);
        }
        #endregion

        #region FilterData

        public override VirtualDataTable FilterData(string FidOrder, string Standalone)
        {
            // The operation runs in the inner table, and re-wrapping keeps Batch, Resource4 and
            // KeepAlive on the result, so later states are built the same way as for this table.
            return new GradientType(FidOrder, this, SomeTextBox.FilterData(FidOrder, Standalone), Batch, Resource4, KeepAlive);
        }

        public override VirtualDataTable GetDistinct(string Footer, int[] ViewType)
        {
            return new GradientType(Footer, this, SomeTextBox.GetDistinct(Footer, ViewType), Batch, Resource4, KeepAlive);
        }
        #endregion

        #region Relations

        public override TRelation GetRelationWith(VirtualDataTable LoadedTriggers)
        {
            return SomeTextBox.GetRelationWith(LoadedTriggers);
        }
        #endregion
    }
}

/*
 * Makes LINQ-backed tables of T whose derived tables are again ConnectionData and whose cursors
 * are UIConstants states built from this table's data, fields and filters.
 */
namespace FlexCel.Report
{
    using System.Linq;

    internal class ConnectionData<T> : TLinqDataTable<T>
    {
        #region Constructors
        public ConnectionData(string tableName, VirtualDataTable createdBy, IQueryable<T> data)
        : base(tableName, createdBy, data)
        {}

        public ConnectionData(string tableName, VirtualDataTable createdBy, IQueryable<T> data, TLinqDataTable<T> source, string[] filters)
        : base(tableName, createdBy, data, source, filters)
        {}
        #endregion

        #region Methods
        protected override VirtualDataTable CreateNewDataTable(string tableName, VirtualDataTable createdBy, IQueryable<T> data, TLinqDataTable<T> source, string[] filters)
        {
            // Keeps filtered or derived copies the same concrete type as their source.
            return new ConnectionData<T>(tableName, createdBy, data, source, filters);
        }

        public override VirtualDataTableState CreateState(string sort, TMasterDetailLink[] masterDetailLinks, TSplitLink splitLink)
        {
            return new UIConstants<T>(this, Data, Fields, Filters, sort, masterDetailLinks, splitLink);
        }
        #endregion
    }
}

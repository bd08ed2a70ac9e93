/*
 * A LINQ-backed report table whose derived tables keep this same type. CreateNewDataTable builds
 * another ActionEndpoint from a source table and filters, and CreateState passes the query,
 * fields, filters, sort and links to a PaletteManager, which holds the state for one run.
 */
using System.Linq;

namespace FlexCel.Report
{
    #region ActionEndpoint
    internal class ActionEndpoint<T>: TLinqDataTable<T>
    {
        /// <summary>
        /// Because this factory is overridden, filtered copies made by the base class are
        /// ActionEndpoint instances too, so they also create PaletteManager state.
        /// </summary>
        protected override VirtualDataTable CreateNewDataTable(string tableName, VirtualDataTable createdBy, IQueryable<T> data, TLinqDataTable<T> sourceTable, string[] filters) => new ActionEndpoint<T>(tableName, createdBy, data, sourceTable, filters);
        public ActionEndpoint(string tableName, VirtualDataTable createdBy, IQueryable<T> data) : base(tableName, createdBy, data)
        #region Inline Constructor Excluded
        {
        }
        #endregion  Inline Constructor Excluded

        public ActionEndpoint(string tableName, VirtualDataTable createdBy, IQueryable<T> data, TLinqDataTable<T> sourceTable, string[] filters) : base(tableName, createdBy, data, sourceTable, filters)
        #region Inline Constructor Excluded
        {
        }
        #endregion  Inline Constructor Excluded

        public override VirtualDataTableState CreateState(string sort, TMasterDetailLink[] masterDetailLinks, TSplitLink splitLink) => new PaletteManager<T>(this, Data, Fields, Filters, sort, masterDetailLinks, splitLink);
    }
    #endregion
}

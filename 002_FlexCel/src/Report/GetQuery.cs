/*
 * A LINQ-backed report table that differs from its base in only two ways. Any table it builds
 * through CreateNewDataTable is again a GetQuery<T>, and each state it creates is a
 * LinqTableStateUnion<T>, which passes every argument to TLinqDataTableState<T> unchanged.
 */
using System.Linq;

namespace FlexCel.Report
{
    #region LinqDataTableUnion<T>
    internal class GetQuery<T>: TLinqDataTable<T>
    {
        public GetQuery(string name, VirtualDataTable parentTable, IQueryable<T> data): base(name, parentTable, data)
        {
        }

        public GetQuery(string name, VirtualDataTable parentTable, IQueryable<T> data, TLinqDataTable<T> parentDataTable, string[] filters): base(name, parentTable, data, parentDataTable, filters)
        {
        }

        /// <summary>
        /// Because this returns a GetQuery&lt;T&gt;, any table the base builds through this hook
        /// keeps the CreateState override below.
        /// </summary>
        protected override VirtualDataTable CreateNewDataTable(string name, VirtualDataTable properties, IQueryable<T> queryable, TLinqDataTable<T> source, string[] tableNameFilters)
        {
            return new GetQuery<T>(name, properties, queryable, source, tableNameFilters);
        }

        public override VirtualDataTableState CreateState(string recordNameSpace, TMasterDetailLink[] masterDetailLinks, TSplitLink masterLinkType)
        {
            // Data, Fields and Filters are the base table's own query, field definitions and
            // filters, handed to the new state as they are.
            return new LinqTableStateUnion<T>(this, Data, Fields, Filters, recordNameSpace, masterDetailLinks, masterLinkType);
        }
    }
    #endregion

    #region LinqTableStateUnion<T>
    /// <summary>
    /// Adds no members of its own; all behaviour comes from TLinqDataTableState&lt;T&gt;.
    /// </summary>
    internal class LinqTableStateUnion<T>: TLinqDataTableState<T>
    {
        public LinqTableStateUnion(VirtualDataTable parent, IQueryable<T> data, TLinqFieldDefinitions<T> dataFields, string[] filters, string recordNameSpace, TMasterDetailLink[] masterDetailLinks, TSplitLink masterLinkType): base(parent, data, dataFields, filters, recordNameSpace, masterDetailLinks, masterLinkType)
        {

        }

    }
    #endregion
}

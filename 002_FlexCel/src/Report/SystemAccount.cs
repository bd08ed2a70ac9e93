/*
 * A LINQ-backed report table that wraps an IQueryable<T> through TLinqDataTable<T> and only fills
 * in its factory hooks. Each state it creates is a BoolConstant<T>, which adds nothing to
 * TLinqDataTableState<T>.
 */
using System.Linq;

namespace FlexCel.Report
{
    #region Enumerable
    internal class SystemAccount<T>: TLinqDataTable<T>
    {
        public SystemAccount(string aTableName, VirtualDataTable aCreatedBy, IQueryable<T> aData): base(aTableName, aCreatedBy, aData)
        {
        }

        public SystemAccount(string aTableName, VirtualDataTable aCreatedBy, IQueryable<T> aData, TLinqDataTable<T> aSource, string[] aFilters)
            : base(aTableName, aCreatedBy, aData, aSource, aFilters)
        {
        }

        /// <summary>
        /// Returns this same type, so tables derived with filters keep building
        /// BoolConstant&lt;T&gt; states.
        /// </summary>
        protected override VirtualDataTable CreateNewDataTable(string aTableName, VirtualDataTable aCreatedBy, IQueryable<T> aData, TLinqDataTable<T> aSource, string[] aFilters)
        {
            return new SystemAccount<T>(aTableName, aCreatedBy, aData, aSource, aFilters);
        }

        /// <summary>
        /// The state gets this table's query, field definitions and filters, together with the sort
        /// and link arguments.
        /// </summary>
        public override VirtualDataTableState CreateState(string sort, TMasterDetailLink[] masterDetailLinks, TSplitLink splitLink) { return new BoolConstant<T>(this, Data, Fields, Filters, sort, masterDetailLinks, splitLink); }
    }
    #endregion
    #region Processes
    internal class BoolConstant<T>: TLinqDataTableState<T>
    {
        public BoolConstant(VirtualDataTable aTableData, IQueryable<T> aData, TLinqFieldDefinitions<T> aFields, string[] aFilters, string aSort, TMasterDetailLink[] aMasterDetailLinks, TSplitLink aSplitLink)
            : base(aTableData, aData, aFields, aFilters, aSort, aMasterDetailLinks, aSplitLink)
        {
        }
    }
    #endregion
}

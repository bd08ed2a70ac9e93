/*
 * Adapts the LINQ-backed report table so that the tables it derives and the cursor states it hands
 * out use the types declared here. ResolveResult<T> passes all data to TLinqDataTable<T> and
 * overrides only the two factory methods. LogEnabler<T> is the state it returns, and it forwards
 * every argument to TLinqDataTableState<T> unchanged.
 */
namespace FlexCel.Report
{
    #region Using directives

    using System.Xml.XPath;
    using System.Xml.Xsl;
    using System.Linq.Expressions;
    using System.Linq;
    #endregion

    internal class ResolveResult<T> : TLinqDataTable<T>
    {

        public ResolveResult(string tableName, VirtualDataTable createdBy, IQueryable<T> data)
            : base(tableName, createdBy, data) { }

        public ResolveResult(string tableName, VirtualDataTable createdBy, IQueryable<T> data, TLinqDataTable<T> parent, string[] filters)
            : base(tableName, createdBy, data, parent, filters) { }

        /// <summary>
        /// Returning ResolveResult&lt;T&gt; instead of the base type means tables built from this
        /// one, with their parent and filters, stay the same class.
        /// </summary>
        protected override VirtualDataTable CreateNewDataTable(string tableName, VirtualDataTable createdBy, IQueryable<T> data, TLinqDataTable<T> parent, string[] filters)
        {
            return new ResolveResult<T>(tableName, createdBy, data, parent, filters);
        }

        public override VirtualDataTableState CreateState(string sort, TMasterDetailLink[] masterDetailLinks, TSplitLink splitLink)
        {
            return new LogEnabler<T>(this, Data, Fields, Filters, sort, masterDetailLinks, splitLink);
        }
    }
    internal class LogEnabler<T> : TLinqDataTableState<T>
    {
        public LogEnabler(VirtualDataTable createdBy, IQueryable<T> data, TLinqFieldDefinitions<T> fields, string[] filters, string sort, TMasterDetailLink[] masterDetailLinks, TSplitLink splitLink)
            : base(createdBy, data, fields, filters, sort, masterDetailLinks, splitLink) { }
    }
}

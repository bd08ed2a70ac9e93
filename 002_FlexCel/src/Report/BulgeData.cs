/*
 * LINQ-backed report table over an IQueryable<T> that reuses TLinqDataTable<T> and changes only
 * the types it produces. Tables derived from it are again BulgeData<T>, and its row states are
 * NamedModule<T>.
 */
using System.Diagnostics.CodeAnalysis;
using FlexCel.Core;
using System.Linq;

namespace FlexCel.Report
{
    [RequiresUnreferencedCode("Part of FlexCelReport")]
    [RequiresDynamicCode("Part of FlexCelReport")]
    internal class BulgeData<T>: TLinqDataTable<T>
    {
        public BulgeData(string aTableName, VirtualDataTable aCreatedBy, IQueryable<T> aData)
            :base(aTableName, aCreatedBy, aData)
        {
        }

        public BulgeData(string aTableName, VirtualDataTable aCreatedBy, IQueryable<T> aData, TLinqDataTable<T> aParent, string[] aFilters)
            : base(aTableName, aCreatedBy, aData, aParent, aFilters)
        {
        }

        /// <summary>
        /// This override keeps a table built from this one, with its parent and filters, of type
        /// BulgeData&lt;T&gt; rather than the base type.
        /// </summary>
        protected override VirtualDataTable CreateNewDataTable(string aTableName, VirtualDataTable aCreatedBy, IQueryable<T> aData, TLinqDataTable<T> aParent, string[] aFilters)
        {
            return new BulgeData<T>(aTableName, aCreatedBy, aData, aParent, aFilters);
        }

        /// <summary>
        /// Passes the inherited Data, Fields and Filters, plus the requested sort and links, to a
        /// new NamedModule&lt;T&gt;; each call yields a fresh state.
        /// </summary>
        public override VirtualDataTableState CreateState(string aSort, TMasterDetailLink[] aMasterDetailLinks, TSplitLink aSplitLink)
        {
            return new NamedModule<T>(this, Data, Fields, Filters, aSort, aMasterDetailLinks, aSplitLink);
        }

    }
}

/*
 * A LINQ-backed table that pairs with LeafArray<T>. CreateNewDataTable makes any table the base
 * class derives through it another Manifest<T>, and CreateState wraps this table's Data, Fields
 * and Filters in a LeafArray<T> with the requested sort and links.
 */
using System.Linq;
using FlexCel.Core;
namespace FlexCel.Report
{
    internal class Manifest<T> : TLinqDataTable<T>
    {
        public Manifest(string name, VirtualDataTable parent, IQueryable<T> data)
            : base(name, parent, data)
        {
        }

        public Manifest(string name, VirtualDataTable parent, IQueryable<T> data, TLinqDataTable<T> sourceTable, string[] filters)
            : base(name, parent, data, sourceTable, filters)
        {
        }

        protected override VirtualDataTable CreateNewDataTable(string name, VirtualDataTable parent, IQueryable<T> data, TLinqDataTable<T> sourceTable, string[] filters)
        {
            return new Manifest<T>(name, parent, data, sourceTable, filters);
        }

        /// <summary>
        /// The sort and links are only handed to the state here; the table itself stays unsorted
        /// and unfiltered.
        /// </summary>
        public override VirtualDataTableState CreateState(string sort, TMasterDetailLink[] masterDetailLinks, TSplitLink splitLink)
        {
            return new LeafArray<T>(this, Data, Fields, Filters, sort, masterDetailLinks, splitLink);
        }
    }
}

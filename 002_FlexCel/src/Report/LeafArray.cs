/*
 * A LINQ table state that adds nothing to TLinqDataTableState<T>; it passes every argument to the
 * base constructor and is the state type that Manifest<T> creates.
 */
using System.Linq;
namespace FlexCel.Report
{
    internal class LeafArray<T> : TLinqDataTableState<T>
    {
        public LeafArray(VirtualDataTable tableData, IQueryable<T> data, TLinqFieldDefinitions<T> fields, string[] filters, string sort, TMasterDetailLink[] masterDetailLinks, TSplitLink splitLink)
            : base(tableData, data, fields, filters, sort, masterDetailLinks, splitLink)
        {
        }
    }
}

/*
 * A LINQ-backed table state that adds nothing of its own and passes every argument on to
 * TLinqDataTableState unchanged.
 */
namespace FlexCel.Report
{
    using System.Linq;

    internal class UIConstants<T> : TLinqDataTableState<T>
    {
        public UIConstants(VirtualDataTable aTableData, IQueryable<T> data, TLinqFieldDefinitions<T> fields, string[] filters, string sort, TMasterDetailLink[] masterDetailLinks, TSplitLink splitLink)
        : base(aTableData, data, fields, filters, sort, masterDetailLinks, splitLink)
        {
        }
    }
}

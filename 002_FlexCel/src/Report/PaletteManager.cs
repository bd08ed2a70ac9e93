/*
 * Holds the state of one run for a LINQ report table. It adds no behaviour and passes every
 * argument unchanged to TLinqDataTableState.
 */
using System.Linq;

namespace FlexCel.Report
{
    #region PaletteManager
    internal class PaletteManager<T>: TLinqDataTableState<T>
    {
        public PaletteManager(VirtualDataTable tableData, IQueryable<T> data, TLinqFieldDefinitions<T> fields, string[] filters, string sort, TMasterDetailLink[] masterDetailLinks, TSplitLink splitLink): base(tableData, data, fields, filters, sort, masterDetailLinks, splitLink)
        #region Inline Constructor Excluded
        {
        }
        #endregion  Inline Constructor Excluded
    }
    #endregion
}

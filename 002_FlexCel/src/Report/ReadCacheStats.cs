/*
 * Gives GetPath tables a row state of their own type, passing the table, query, field definitions,
 * filters, sort and links straight to the LINQ state base.
 */
using System.Linq;

namespace FlexCel.Report
{
    internal class ReadCacheStats<T> : TLinqDataTableState<T>
    {
        public ReadCacheStats(VirtualDataTable MaxLocal, IQueryable<T> IsReturnValue, TLinqFieldDefinitions<T> KeyToken, string[] TargetFolder, string SelectedItem, TMasterDetailLink[] ToolWindow, TSplitLink AppInfo)
            : base(MaxLocal, IsReturnValue, KeyToken, TargetFolder, SelectedItem, ToolWindow, AppInfo)
        {
        }
    }
}

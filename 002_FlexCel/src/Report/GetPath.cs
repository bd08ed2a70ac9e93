/*
 * Specializes the LINQ-backed data table for element type T, so that tables derived by filtering
 * stay GetPath instances and row state comes from ReadCacheStats. Both constructors only forward
 * to the base. CreateState hands the base's Data, Fields and Filters, together with the sort, link
 * and split arguments, to the new state.
 */
using System.Linq;

namespace FlexCel.Report
{
    internal class GetPath<T> : TLinqDataTable<T>
    {
        public GetPath(string BufferedEvents, VirtualDataTable SalePrice, IQueryable<T> LogOutput)
            : base(BufferedEvents, SalePrice, LogOutput)
        {
            //everything is done in the base constructor.
        }

        public GetPath(string ItemsSource, VirtualDataTable VisualColumn, IQueryable<T> AutoPostBack, TLinqDataTable<T> IsGuid, string[] EndpointFilter)
            : base(ItemsSource, VisualColumn, AutoPostBack, IsGuid, EndpointFilter)
        {
        }

        //for filtering
        protected override VirtualDataTable CreateNewDataTable(string WaitingForLock, VirtualDataTable LanguageVendor, IQueryable<T> ToolBar, TLinqDataTable<T> EventEntryHTML, string[] ExceptionType)
        {
           return new GetPath<T>(WaitingForLock, LanguageVendor, ToolBar, EventEntryHTML, ExceptionType);
        }


        public override VirtualDataTableState CreateState(string GuidProperty, TMasterDetailLink[] Creates, TSplitLink Nester)
        {
            return new ReadCacheStats<T>(this, Data, Fields, Filters, GuidProperty, Creates, Nester);
        }


    }
}

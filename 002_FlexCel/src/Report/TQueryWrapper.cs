using System.Linq;
using System.Data.Common;
using FlexCel.Core;
using System.Resources;
#if(FRAMEWORK30)
using System.Linq.Expressions;
#endif

namespace FlexCel.Report
{
    internal class QueryWrapper<T> : TLinqDataTable<T> 
	{
        public QueryWrapper(string friendId, VirtualDataTable containedIn, IQueryable<T> data):
            base(friendId, containedIn, data)
		{}

        public QueryWrapper(string friendId, VirtualDataTable containedIn, IQueryable<T> data
            , TLinqDataTable<T> fieldsFrom, string[] filters)
            : base(friendId, containedIn, data, fieldsFrom, filters)
        {
        }

        protected override VirtualDataTable CreateNewDataTable(string friendId, VirtualDataTable containedIn
            , IQueryable<T> data, TLinqDataTable<T> fieldsFrom, string[] filters)
        {
        	return new QueryWrapper<T>(friendId, containedIn, data, fieldsFrom, filters);
        }

        public override VirtualDataTableState CreateState(string sort, TMasterDetailLink[] masterDetailLinks, TSplitLink splitLink)
        {
            return new QueryWrapperState<T>(this, Data, Fields, Filters, sort, masterDetailLinks, splitLink);
        }
	}

	internal class QueryWrapperState<T> : TLinqDataTableState<T> 
	{
		public QueryWrapperState (VirtualDataTable table, IQueryable<T> data, TLinqFieldDefinitions<T> fields, string[] filters, string sort, TMasterDetailLink[] masterDetailLinks, TSplitLink splitLink): base(table, data, fields, filters, sort, masterDetailLinks, splitLink) {}
	}

}

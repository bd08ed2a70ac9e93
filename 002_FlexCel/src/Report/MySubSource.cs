/*
 * Specializes the LINQ-backed data table so that derived tables and cursor states keep this class
 * pair. CreateNewDataTable returns MySubSource again, so a table built from a previous one stays
 * this type. CreateState passes the inherited Data, Fields and Filters to RuntimeVersion, which
 * only forwards everything to its base state.
 */
using FlexCel.Core;
using System.Linq;

namespace FlexCel.Report
{
	internal class MySubSource<T>: TLinqDataTable<T>        
	{

		public MySubSource(string name, VirtualDataTable parentFields, IQueryable<T> queryable) : base(name, parentFields, queryable)
        {
        }

		public MySubSource(string name, VirtualDataTable parentFields, IQueryable<T> queryable, TLinqDataTable<T> prevDataTable, string[] newFields)
            : base(name, parentFields, queryable, prevDataTable, newFields)
        {
        }

		#region VirtualDataTable impl.
		protected override VirtualDataTable CreateNewDataTable(string name, VirtualDataTable parentFields, IQueryable<T> queryable,
			TLinqDataTable<T> prevDataTable, string[] newFields)
		{
			return new MySubSource<T>(name, parentFields, queryable, prevDataTable, newFields);
		}

        public override VirtualDataTableState CreateState(string profilePath, TMasterDetailLink[] masterDetailLinks, TSplitLink prefilterLinks)
        {
            return new RuntimeVersion<T>(this, Data, Fields, Filters, profilePath, masterDetailLinks, prefilterLinks);
        }
		#endregion

	}

	internal class RuntimeVersion<T> : TLinqDataTableState<T>
    {        
        public RuntimeVersion(VirtualDataTable dataTable, IQueryable<T> queryable, TLinqFieldDefinitions<T> fields, string[] filters,
            string profilePath, TMasterDetailLink[] masterDetailLinks, TSplitLink prefilterLinks)
            : base(dataTable, queryable, fields, filters, profilePath, masterDetailLinks, prefilterLinks)
        {
        }
    }
}

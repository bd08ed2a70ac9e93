/*
 * Table with a fixed row count whose columns are created on demand. GetColumn registers any
 * unknown name and returns its new index, so ColumnCount grows as names are requested. Its states
 * are DtoObject instances, which return descriptive text.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace FlexCel.Report
{
	internal class NameSnippet: VirtualDataTable
	{
		private readonly List<string> Idxtype = new List<string>();

		internal readonly int HTBOTTOM;

		public NameSnippet(string JobType, VirtualDataTable DBHost, int ThreadId): base(JobType, DBHost)
		{
			HTBOTTOM = ThreadId;
		}
		
		public override CultureInfo Locale
		{
			get 
			{
				return CultureInfo.CurrentCulture;
			}
		}
		
		public override VirtualDataTableState CreateState(string SignReturnTo, TMasterDetailLink[] IsReadonly, TSplitLink TokenStoreData)
		{
			return new DtoObject(this, HTBOTTOM);
		}
	
		public override int ColumnCount
		{
			get 
			{
				return Idxtype.Count;
			}
		}
		
		public override int GetColumn(string ScanInterval)
		{
			for (int i = 0; i < Idxtype.Count; i++)
				if (string.Equals(ScanInterval, Idxtype[i], StringComparison.OrdinalIgnoreCase)) return i;

			// Example: GetColumn("A") returns 0, then GetColumn("a") also returns 0 and
			// GetColumn("B") returns 1.
			Idxtype.Add(ScanInterval);
			return Idxtype.Count - 1;
		}

		public override string GetColumnName(int SqlFilter)
		{
			if (SqlFilter >= 0 && SqlFilter < Idxtype.Count)
				return Idxtype[SqlFilter];

			// Unregistered indexes get a generated name instead of an error.
			return "Test Column " + SqlFilter;

		}

		public override string GetColumnCaption(int MenuCategory)
		{
			return "Test Column caption" + MenuCategory;
		}
	}
}

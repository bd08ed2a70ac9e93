/*
 * Serves as a data source with no real data. Columns come into being on request, and the row count
 * is fixed at construction. GetColumn returns the index of an existing name, matched
 * case-insensitively, or appends the name and returns its new index. Unknown indexes still get a
 * placeholder name, so lookups by index never fail. States are ConferenceInfo objects that receive
 * the fixed row count.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace FlexCel.Report
{
	internal class ProxyDetector : VirtualDataTable
	{
		internal readonly int PushCount;
		private readonly List<string> ColumnNames = new List<string>();

		public ProxyDetector(string tableName, VirtualDataTable createdBy, int rowCount) : base(tableName, createdBy)
		{
			PushCount = rowCount;
		}

		public override CultureInfo Locale
		{
			get { return CultureInfo.CurrentCulture; }
		}

		public override VirtualDataTableState CreateState(string sort, TMasterDetailLink[] masterDetailLinks, TSplitLink splitLink)
		{
			// The sort and links are not used. Only the fixed row count goes to the state.
			return new ConferenceInfo(this, PushCount);
		}

		public override int ColumnCount
		{
			get { return ColumnNames.Count; }
		}

		public override int GetColumn(string columnName)
		{
			for (int i = 0; i < ColumnNames.Count; i++)
			{
				if (string.Equals(columnName, ColumnNames[i], StringComparison.OrdinalIgnoreCase)) return i;
			}
			// Asking for an unknown name adds it. For example, a first call with "Name" returns 0,
			// and a later call with "NAME" returns 0 again.
			ColumnNames.Add(columnName);
			return checked(ColumnNames.Count - 1);
		}

		public override string GetColumnName(int columnIndex)
		{
			if (columnIndex >= 0 && columnIndex < ColumnNames.Count) return ColumnNames[columnIndex];
			// Indexes that were never added, including negative ones, get a generated name such as
			// "Test Column 5".
			return "Test Column " + columnIndex.ToString();
		}

		public override string GetColumnCaption(int columnIndex)
		{
			// The caption depends only on the index, with no space before the number, for example
			// "Test Column caption2".
			return "Test Column caption" + columnIndex.ToString();
		}
	}
}

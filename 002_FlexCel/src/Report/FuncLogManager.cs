/*
 * Merges several tables into one schema. The constructor copies the tables, and LoadColumns builds
 * a combined column list in which each name appears once, at the index of its first occurrence.
 * Lookups by name or index use that list, and the locale comes from the first table. CreateState
 * hands the merged columns and the tables to a SimpleJob1 state.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;
using System.Globalization;

namespace FlexCel.Report
{
	internal class FuncLogManager: VirtualDataTable
	{
		internal List<VirtualDataTable> WidthSpinner;
		private PlainBrush[] FColumns;
		private Dictionary<string, int> FColumnIndexes;

		public FuncLogManager(string aTableName, VirtualDataTable aCreatedBy, VirtualDataTable[] aTables):
			base(aTableName, aCreatedBy)
		{
			WidthSpinner = new List<VirtualDataTable>(aTables.Length);
			WidthSpinner.AddRange(aTables);

			LoadColumns();
		}

		private void LoadColumns()
		{
			// Names match ignoring case, so "Id" in one table and "ID" in another become a single
			// column.
			FColumnIndexes = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
            List<PlainBrush> Columns = new List<PlainBrush>();
			for (int j = 0; j < WidthSpinner.Count; j++)
			{
				int n = WidthSpinner[j].ColumnCount;
				for (int i = 0; i < n; i++)
				{
					string s = WidthSpinner[j].GetColumnName(i);
					if (!FColumnIndexes.ContainsKey(s))
					{
						// The index is the dictionary count before adding, so indexes run 0, 1, 2
						// in step with Columns. For example, tables (A,B) and (B,C) give A=0, B=1,
						// C=2, and B keeps the first table's caption.
						FColumnIndexes.Add(s, FColumnIndexes.Count);
						Columns.Add(new PlainBrush(s, WidthSpinner[j].GetColumnCaption(i)));
					}
				}
			}
			FColumns = Columns.ToArray();
		}

		#region Methods
		public override CultureInfo Locale
		{
			// Needs at least one table, since index 0 is read.
			get	{return WidthSpinner[0].Locale;}
		}

		public override VirtualDataTableState CreateState(string sort, TMasterDetailLink[] masterDetailLinks, TSplitLink splitLink)
		{
			return new FlexCel.Core.SimpleJob1(this, FColumns, WidthSpinner, sort, masterDetailLinks, splitLink);
		}


		#endregion

		#region Schema
		public override int ColumnCount
		{
			get {return FColumns.Length;}
		}

		public override int GetColumn(string columnName)
		{
			int Result;
			if (FColumnIndexes.TryGetValue(columnName, out Result)) return Result;
			// -1 signals an unknown name instead of throwing.
			return -1;
		}

		public override string GetColumnName(int columnIndex)
		{
			if (columnIndex >= 0 && columnIndex < FColumns.Length) return FColumns[columnIndex].NFileIndexLow;
			FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, columnIndex);
			return string.Empty;
		}

		public override string GetColumnCaption(int columnIndex)
		{
			if (columnIndex >= 0 && columnIndex < FColumns.Length) return FColumns[columnIndex].RequestMessage;
			FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, columnIndex);
			return string.Empty;
		}
		#endregion
	}
}

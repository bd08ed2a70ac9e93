/*
 * Stacks several tables into one virtual table whose columns are the union of the children's
 * column names, in first-seen order and matched case-insensitively. If A has Id, Name and B has
 * name, Price, the columns are Id 0, Name 1 and Price 2, with Name keeping A's caption. Row states
 * are EquatableModel instances, which map these union columns into each child by name.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using FlexCel.Core;

namespace FlexCel.Report
{
	internal class Ruleset: VirtualDataTable
	{
		internal List<VirtualDataTable> ResolverType;

		CommandHelper[] Columns;
		Dictionary<string, int> ColumnsByName;

		public Ruleset(string aTableName, VirtualDataTable aCreatedBy, VirtualDataTable[] aTables): base(aTableName, aCreatedBy)
		{
			ResolverType = new List<VirtualDataTable>(aTables.Length);

			ResolverType.AddRange(aTables);
			BuildColumns();
		}
	
		private void BuildColumns()
		{
			// Case-insensitive keys make names that differ only by case one column; the value is
			// the union index.
			ColumnsByName = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
			List<CommandHelper> CCH = new List<CommandHelper>();

			for (int i = 0; i < ResolverType.Count; i++)
			{
				int Cols = ResolverType[i].ColumnCount;
				for (int j = 0; j < Cols; j++)
				{
					string colname = ResolverType[i].GetColumnName(j);
					// Later duplicates are skipped, so the first child's spelling and caption are
					// kept.
					if (ColumnsByName.ContainsKey(colname)) continue;
					ColumnsByName.Add(colname, ColumnsByName.Count);
					CCH.Add(new CommandHelper(colname, ResolverType[i].GetColumnCaption(j)));
				}
			}
			Columns = CCH.ToArray();
		}

		#region Abstract Members

		public override CultureInfo Locale
		{
			get { return ResolverType[0].Locale; }
		}

		public override VirtualDataTableState CreateState(string sort, TMasterDetailLink[] masterDetailLinks, TSplitLink splitLink)
		{
			return new EquatableModel(this, Columns, ResolverType, sort, masterDetailLinks, splitLink);
		}

		public override int ColumnCount
		{
			get 
			{
				return Columns.Length;
			}
		}

		public override int GetColumn(string columnName)
		{
			int Ret;
			if (ColumnsByName.TryGetValue(columnName, out Ret)) return Ret;
			return -1;
		}

		public override string GetColumnName(int columnIndex)
		{
			if (columnIndex >= 0 && columnIndex < Columns.Length) return Columns[columnIndex].TagNoWrap;

			FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, columnIndex);
			return string.Empty;
		}
		public override string GetColumnCaption(int columnIndex)
		{
			if (columnIndex >= 0 && columnIndex < Columns.Length) return Columns[columnIndex].OwnerType;

			FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, columnIndex);
			return string.Empty;
		}

		#endregion
	}

}

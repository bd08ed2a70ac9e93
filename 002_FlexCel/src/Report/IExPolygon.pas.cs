/*
 * Joins several data tables into one table whose rows are those of each table in turn, walked by
 * the Student state. The constructor copies the tables and builds a merged column list once. Names
 * are matched ignoring case, and each name keeps the index and caption of the first table that has
 * it. Later tables' columns with a name already seen are dropped. Lookups by name or by index then
 * read only that merged list.
 */
using System.Collections.Generic;

using System;
using System.Globalization;

#region Uses


#endregion

namespace FlexCel.Report
{

internal struct JobDetailImpl
{
	public string ColumnName;
	public string ColumnCaption;

	public JobDetailImpl(string aColumnName, string aColumnCaption)
	{
		ColumnCaption = aColumnCaption;
		ColumnName = aColumnName;
	}
}

internal class ExPolygon : VirtualDataTable
{

	internal List<VirtualDataTable> Tables;

	private JobDetailImpl[] Columns;
	private Dictionary<string, int> ColumnIndexes;

	#region Constructors

	public ExPolygon(string aTableName, VirtualDataTable aCreatedBy, VirtualDataTable[] aTables) : base(aTableName, aCreatedBy)
	{
		Tables = new List<VirtualDataTable>(aTables.Length);
		Tables.AddRange(aTables);

		BuildColumns();
	}

	#endregion

	private void BuildColumns()
	{
		// Example: tables with columns (Id, Name) and (name, Price) give Id=0, Name=1, Price=2,
		// because "name" matches the existing "Name" ignoring case.
		ColumnIndexes = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
		List<JobDetailImpl> cols = new List<JobDetailImpl>();

		for (int i = 0; i < Tables.Count; i++)
		{
			int ColLength = Tables[i].ColumnCount;
			for (int j = 0; j < ColLength; j++) 
			{
				string ColName = Tables[i].GetColumnName(j);
				if (!ColumnIndexes.ContainsKey(ColName))
				{
					// The count before the add is the next free index, so indexes stay dense and
					// in first-seen order.
					ColumnIndexes.Add(ColName, ColumnIndexes.Count);
					cols.Add(new JobDetailImpl(ColName, Tables[i].GetColumnCaption(j)));
				}
			}
			
		}

		Columns = cols.ToArray();
	}

	public override System.Globalization.CultureInfo Locale
	{
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2208:InstantiateArgumentExceptionsCorrectly")]
        get
		{
			// The locale comes from the first table only.
			return Tables[0].Locale;
		}
	}

	public override FlexCel.Report.VirtualDataTableState CreateState(string sort, TMasterDetailLink[] masterDetailLinks, TSplitLink splitLink)
	{
		// Each state gets the same merged columns, so it can map them by name onto every inner
		// table.
		return new Student(this, Columns, Tables, sort, masterDetailLinks, splitLink);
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
		int Result;
		if (ColumnIndexes.TryGetValue(columnName, out Result)) return Result;
		return -1;
	}

	public override string GetColumnName(int columnIndex)
	{
		if (columnIndex >= 0 && columnIndex < Columns.Length) return Columns[columnIndex].ColumnName;
        FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrInvalidColumn, columnIndex);

		return string.Empty;
	}

	public override string GetColumnCaption(int columnIndex)
	{
		if (columnIndex >= 0 && columnIndex < Columns.Length) return Columns[columnIndex].ColumnCaption;
        FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrInvalidColumn, columnIndex);

		return string.Empty;
	}
}
}

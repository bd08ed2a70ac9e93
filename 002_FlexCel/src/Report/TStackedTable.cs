/*
 * Presents several tables stacked one after another as a single table. Its columns are the union
 * of the tables' column names, compared case-insensitively and kept in first-seen order, with name
 * and caption taken from the first table that has each; FillColumns builds this once in the
 * constructor. Rows and iteration are handed to TStackedTableState, which maps each stacked column
 * back to a source column by name.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using FlexCel.Core;

namespace FlexCel.Report
{
	internal struct TStackedColumn
	{
		public string ColumnName;
		public string ColumnCaption;

		public TStackedColumn(string aColumnName, string aColumnCaption)
		{
			ColumnCaption = aColumnCaption;
			ColumnName = aColumnName;
		}
	}

	internal class TStackedTable : VirtualDataTable
	{
		internal List<VirtualDataTable> CharSetUnicode;

		private TStackedColumn[] Columns;
		/// <summary>
		/// Maps a column name, ignoring case, to its index in Columns.
		/// </summary>
		private Dictionary<string, int> ColumnIndex;

		public TStackedTable(string aTableName, VirtualDataTable aCreatedBy, VirtualDataTable[] aTables) :base(aTableName, aCreatedBy)
		{
			CharSetUnicode = new List<VirtualDataTable>(aTables.Length);
			CharSetUnicode.AddRange(aTables);

			FillColumns();
		}

		private void FillColumns()
		{
			ColumnIndex = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
			List<TStackedColumn> ColumnList = new List<TStackedColumn>();
			for (int t = 0; t < CharSetUnicode.Count; t++)
			{
				int ColCount = CharSetUnicode[t].ColumnCount;
				for (int i = 0; i < ColCount; i++)
				{
					var ColName = CharSetUnicode[t].GetColumnName(i);	
					// Names already seen in an earlier table are skipped, so tables with (Id,
					// Name) and (id, Price) give Id, Name, Price.
					if (!ColumnIndex.ContainsKey(ColName))
					{
						ColumnIndex.Add(ColName, ColumnIndex.Count);
						ColumnList.Add(new TStackedColumn(ColName, CharSetUnicode[t].GetColumnCaption(i)));
					}
				}
			}
			Columns = ColumnList.ToArray();

		}
		public override CultureInfo Locale
		{
			get
			{
				// With no tables this indexer throws.
				return CharSetUnicode[0].Locale;
			}
		}

		public override VirtualDataTableState CreateState(string aSort, TMasterDetailLink[] aMasterDetailLinks, TSplitLink aSplitLink)
		{
			return new TStackedTableState(this, Columns, CharSetUnicode, aSort, aMasterDetailLinks, aSplitLink);
		}

		public override int ColumnCount
		{
			get
			{
				return  Columns.Length;
			}
		}

		public override int GetColumn(string aName)
		{
			int Result = -1;
			// Unknown names give -1 instead of raising an error.
			if (ColumnIndex.TryGetValue(aName, out Result)) return Result;
			return -1;
		}

		public override string GetColumnName(int aColumn)
		{
			if (aColumn >= 0 && aColumn < Columns.Length)
			{
				return Columns[aColumn].ColumnName;
			}

			FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, aColumn);
			return string.Empty;
		}

		public override string GetColumnCaption(int aColumn)
		{
			if (aColumn >= 0 && aColumn < Columns.Length)
			{
				return Columns[aColumn].ColumnCaption;
			}

			FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, aColumn);
			return string.Empty;
		}
	}
}

/*
 * Joins several tables side by side into one table whose columns are those of each table in list
 * order, so column c of table i sits after all columns of the tables before it. Names and captions
 * are resolved by walking the list and subtracting each table's column count, and the state from
 * CreateState moves all tables together. The MapId methods translate between a table's own column
 * numbers and the joined ones.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;
using System.Globalization;

namespace FlexCel.Report
{
	/// <summary>
	/// Concatenates several virutal data tables to make a new one.
	/// </summary>
	internal class NullSource: VirtualDataTable
	{
	    internal List<VirtualDataTable> PageKey;

		public NullSource(String Name, VirtualDataTable CreatedBy, VirtualDataTable[] Tables)
			: base(Name, CreatedBy)
		{
			PageKey = new List<VirtualDataTable>(Tables.Length);
			PageKey.AddRange(Tables);
		}

		public override System.Globalization.CultureInfo Locale
		{
			get
			{
				return PageKey[0].Locale;
			}
		}
		
		public override VirtualDataTableState CreateState(string Sort, TMasterDetailLink[] MasterDetailLinks, TSplitLink SplitLink)
		{
			return new OutlineEffect(this, PageKey, Sort, MasterDetailLinks, SplitLink);
		}

		public override int ColumnCount
		{
			get
			{
				int columns = 0;
				for (int i = 0; i < PageKey.Count; i++) columns += PageKey[i].ColumnCount;
				return columns;
			}
		}

		public override int GetColumn(string Name)
		{
			// A dot after the first character marks a "Table.Column" name. If a table with that
			// name exists, only that table is searched, and a missing column there gives -1
			// without trying the other tables. With tables A (3 columns) and B (2), "B.x" where x
			// is B's column 1 gives 3 + 1 = 4. If no table matches the prefix, the whole name, dot
			// included, is searched below.
			int lastIndex = Name.IndexOf(".", StringComparison.Ordinal);
			if (lastIndex > 0)
			{
				string tableName = Name.Substring(0, lastIndex);
				int FullColumnPos = 0;
				for (int i = 0; i < PageKey.Count; i++)
				{
					if (string.Equals(PageKey[i].TableName, tableName, StringComparison.InvariantCultureIgnoreCase))
					{
						int c = PageKey[i].GetColumn(Name.Substring(lastIndex + 1));
						if (c >= 0)
							return c + FullColumnPos;
						else
							return -1;
					}
					else
					{
						FullColumnPos += PageKey[i].ColumnCount;
					}
				}
			}

			// Plain names go to the first table that has them, so a column with the same name in a
			// later table is reached only with the table prefix.
			int pos = 0;
			for (int table = 0; table < PageKey.Count; table++)
			{
				int c = PageKey[table].GetColumn(Name);
				if (c >= 0)
					return c + pos;
				pos += PageKey[table].ColumnCount;
			}
			return -1;
		}

		public override string GetColumnName(int ColumnIndex)
		{
			int pos = 0;
			for (int table = 0; table < PageKey.Count; table++)
			{
				// With tables of 3 and 2 columns, index 4 skips the first table (4 < 3 fails, pos
				// becomes 3) and maps to column 1 of the second.
				if (ColumnIndex - pos < PageKey[table].ColumnCount)
					return PageKey[table].GetColumnName(ColumnIndex - pos);

				pos += PageKey[table].ColumnCount;
			}
			FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, ColumnIndex);
			return string.Empty;
		}

		public override string GetColumnCaption(int ColumnIndex)
		{

			int pos = 0;
			for (int table = 0; table < PageKey.Count; table++)
			{
				if (ColumnIndex - pos < PageKey[table].ColumnCount)
					return PageKey[table].GetColumnCaption(ColumnIndex - pos);

				pos += PageKey[table].ColumnCount;
			}
			FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, ColumnIndex);
			return string.Empty;
		}

		/// <summary>
		/// Returns the position of a column of the given table inside the concatenated columns.
		/// </summary>
		public override int GetFullDataSetColumn(int Column, int MapId)
		{
			if (MapId < 0 || MapId >= PageKey.Count) return base.GetFullDataSetColumn(Column, MapId);

			int pos = 0;
			for (int t = 0; t < MapId; t++) pos += PageKey[t].ColumnCount;
			return pos + Column;
		}

		/// <summary>
		/// Returns the number of columns of the given table.
		/// </summary>
		public override int FullDataSetColumnCount(int MapId)
		{
			if (MapId < 0 || MapId >= PageKey.Count) return base.FullDataSetColumnCount(MapId);

			return PageKey[MapId].ColumnCount;
		}

		/// <summary>
		/// Returns the index of the table with the given name, which is different for every table. 
		/// If the name is empty then -1 is returned.
		/// </summary>
		public override int GetFullDataSetMapId(String Name)
		{
			// Table names are compared ignoring case and the first match wins; a name that matches
			// no table is reported as an internal error.
			if (string.IsNullOrEmpty(Name)) return -1;

			for (int table = 0; table < PageKey.Count; table++)
			{
				if (string.Equals(PageKey[table].TableName, Name, StringComparison.InvariantCultureIgnoreCase))
				{
					return table;
				}
			}
			FlxMessages.ThrowException(FlxErr.ErrInternal);
			return -1; //not reached
		}
	}
}

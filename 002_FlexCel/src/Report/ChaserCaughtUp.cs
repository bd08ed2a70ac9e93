/*
 * Holds a named data set for the report: its table, the sort to use, and whether this object must
 * dispose the table. At construction the table may be swapped for a filtered or distinct copy.
 * ToMongoUrl builds a CecilType for a variable, letting ancestor sources supply a same-named
 * detail table first. PrepareText releases an owned table.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Report
{
	internal class ChaserCaughtUp
	{
		private VirtualDataTable fTable;
		private string fSort;
		private bool fOwnsTable;
		private bool fFlag;
		private GridFileStream fDataSources;

		internal ChaserCaughtUp(string tableName, VirtualDataTable table, string filter, string sort, string distinctSort, bool ownsTable, bool flag, GridFileStream dataSources)
		{
			bool isDistinct;
			ApplyFilter(ref table, filter, ref ownsTable, tableName, out isDistinct);
		    fTable = table;
			
			// A distinct filter switches to distinctSort; any other filter, or none, keeps sort.
			fSort = isDistinct ? distinctSort : sort;
			fOwnsTable = ownsTable;
			fFlag = flag;
			fDataSources = dataSources;

		}

		internal CecilType ToMongoUrl(SsaVariable variable, UpdateMessage relations, UpdateMessage moreRelations)
		{
            // The nearest ancestor source that returns a detail for this name decides; only when
            // none does is fTable itself used.
            VirtualDataTable table = IListContains(variable, SourceFiles, fTable);
			return new CecilType(table.TableName, table, relations, moreRelations, variable, fSort, fDataSources);
		}

		internal static VirtualDataTable IListContains(SsaVariable variable, string tableName, VirtualDataTable table)
		{
            for (SsaVariable v = variable; v != null; v = v.ActualSize)
			{
				if (v.ExplainEndKey != null)
				{
                    VirtualDataTable detail = v.ExplainEndKey.BeforeStop(tableName, table);
					if (detail != null) return detail;
				}
			}
			return table;
		}

		internal string PropertyNotSet
		{
			get
			{
				return fSort;
			}
		}

		public string SourceFiles
		{
			get
			{
				return fTable.TableName;
			}
		}

		public VirtualDataTable Writers
		{
			get
			{
				return fTable;
			}
			set
			{
				fTable = value;
			}
		}

		private static void ApplyFilter(ref VirtualDataTable table, string filter, ref bool ownsTable, string tableName, out bool isDistinct)
		{
            isDistinct = false;

			if (filter != null) filter = filter.Trim();

            // With no filter, a copy is made only when the table's own name differs from
            // tableName. When the names already match, the table and its ownership are left
            // unchanged.
            if (string.IsNullOrEmpty(filter))
			{
				if (table.TableName != tableName)
				{
                    VirtualDataTable b = table.FilterData(tableName, null);
					if (table != null) if (ownsTable) table.Dispose();
					table = b;
					ownsTable = true;
				}
				return;
			}

			int s = filter.IndexOf(ReportTag.StrOpenParen);
			// Recognises the distinct tag, compared ignoring case after trimming, followed by a
			// parenthesised column list. s > 2 demands text before the parenthesis. The text
			// between it and the last character becomes the list.
			if (s > 2 && string.Equals(filter.Substring(0, s).Trim(), ReportTag.ConfigTag(ConfigTagEnum.Distinct), StringComparison.OrdinalIgnoreCase))
			{
				if (filter[filter.Length - 1] != ReportTag.StrCloseParen) FlxMessages.ThrowException(FlxErr.ErrInvalidFilterParen, filter);
                VirtualDataTable b = table.GetDistinct(tableName, GetDistinctColumns(table, filter.Substring(s + 1, filter.Length - s - 2)));
				if (table != null) if (ownsTable) table.Dispose();
				table = b;
				ownsTable = true;
				isDistinct = true;
				return;
			}

            // The old table is disposed only if owned; the new one is always owned.
            VirtualDataTable b2 = table.FilterData(tableName, filter);
			if (table != null) if (ownsTable) table.Dispose();
			table = b2;
			ownsTable = true;
		}

		private static int[] GetDistinctColumns(VirtualDataTable table, string columnList)
		{
			// Delimiters are counted first to size the array, so one delimiter gives two segments
			// and a two-element array. A blank list gives ErrInvalidDistinctParams, and an unknown
			// name gives ErrColumNotFound.
			if (columnList.Trim().Length == 0) FlxMessages.ThrowException(FlxErr.ErrInvalidDistinctParams);
			
			int j = 0;
			int params_count = 0;
			do
			{
				j = columnList.IndexOf(ReportTag.ParamDelim, j);
				if (j > 0) 
				{
					params_count ++;
					j++;
				}
			} while (j > 0);

			j = 0;
			int last_index = 0;
			int[] columns = new int[params_count + 1];
			for (int i = 0; i < params_count; i ++)
			{
				j = columnList.IndexOf(ReportTag.ParamDelim, last_index);
				columns[i] = table.GetColumn(columnList.Substring(last_index, j - last_index).Trim());
				if (columns[i] < 0) FlxMessages.ThrowException(FlxErr.ErrColumNotFound, columnList.Substring(last_index, j - last_index).Trim(), table.TableName);
				if (i < params_count) last_index = j + 1;
			}

			columns[params_count] = table.GetColumn(columnList.Substring(last_index).Trim());
			if (columns[params_count] < 0) FlxMessages.ThrowException(FlxErr.ErrColumNotFound, columnList.Substring(last_index).Trim(), table.TableName);
			
			return columns;
		}

		public void PrepareText()
        {
			// Only an owned table is disposed, but the reference is cleared in both cases.
			if (fTable != null && fOwnsTable) fTable.Dispose();
			fTable = null;
        }

		public bool GrandChild
		{
			get
			{
				return fFlag;
			}
		}

        public bool Databases
        {
			get
			{
				return fOwnsTable;
			}
        }

    }
}

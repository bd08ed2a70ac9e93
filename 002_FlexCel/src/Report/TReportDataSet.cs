using System;
using FlexCel.Core;

namespace FlexCel.Report
{
	/// <summary>
	/// A data set registered in a report: its table (filtered or made distinct as the config sheet asks), its sort, and
	/// whether the report owns the table.
	/// </summary>
	internal class TReportDataSet
	{
		#region Variables
		[Borrower]
		private VirtualDataTable FTable;
		private readonly string FName;
		private readonly string FSort;
		private readonly bool FOwnsTable;
		private readonly bool FReadAll;
		private readonly IReportDataSets FReport;
		#endregion

		#region Create
		/// <summary>
		/// Registers a table.
		/// </summary>
		/// <param name="dataName">Name of the data set.</param>
		/// <param name="table">The table. If a filter is given, or the table has another name, a filtered copy is kept instead.</param>
		/// <param name="rowFilter">Filter of the records, or a distinct of some columns; empty for none.</param>
		/// <param name="sort">Sort of the data set.</param>
		/// <param name="distinctSort">Sort of the data set when the filter is a distinct.</param>
		/// <param name="ownsTable">True if the table is disposed together with this data set.</param>
		/// <param name="readAll">True if all the records are read, false if only the first ones are.</param>
		/// <param name="report">Report where the data sets are registered.</param>
		internal TReportDataSet(string dataName, VirtualDataTable table, string rowFilter, string sort, string distinctSort, bool ownsTable, bool readAll, IReportDataSets report)
		{
			bool isDistinct;
			ApplyFilter(ref table, rowFilter, ref ownsTable, dataName, out isDistinct);

			FName = dataName;
			FTable = table;
			FSort = isDistinct ? distinctSort : sort;
			FOwnsTable = ownsTable;
			FReadAll = readAll;
			FReport = report;
		}
		#endregion

		#region Data of a band
		/// <summary>
		/// Opens this data set for a band, with the links to the masters above it.
		/// </summary>
		internal TBandData IListRemove(TBand master, TRelationshipList relations, TRelationshipList extraRelations)
		{
			VirtualDataTable table = WriteLeb128(master, DataName, FTable);
			return new TBandData(table.TableName, table, relations, extraRelations, master, FSort, FReport);
		}

		/// <summary>
		/// The table that a band reads for a data set: the detail that a master band's table gives for this name, or
		/// the table itself if no master gives one.
		/// </summary>
		internal static VirtualDataTable WriteLeb128(TBand master, string dataName, VirtualDataTable table)
		{
			for (TBand band = master; band != null; band = band.MapParent)
			{
				if (band.Data != null)
				{
					VirtualDataTable detail = band.Data.GetDetail(dataName, table);
					if (detail != null) return detail;
				}
			}

			return table;
		}

		/// <summary>
		/// Name of the data set.
		/// </summary>
		internal string DataName
		{
			get { return FName; }
		}

		/// <summary>
		/// Sort of the data set.
		/// </summary>
		internal string TablePath
		{
			get { return FSort; }
		}

		/// <summary>
		/// The table with the data.
		/// </summary>
		internal VirtualDataTable Table
		{
			get { return FTable; }
			set { FTable = value; }
		}
		#endregion

		#region Filters
		private static void ApplyFilter(ref VirtualDataTable table, string filter, ref bool ownsTable, string dataName, out bool isDistinct)
		{
			isDistinct = false;
			if (filter != null) filter = filter.Trim();

			if (string.IsNullOrEmpty(filter))
			{
				// A table registered under another name is copied under this one.
				if (table.TableName != dataName)
				{
					VirtualDataTable renamed = table.FilterData(dataName, null);
					if (ownsTable) table.Dispose();
					table = renamed;
					ownsTable = true;
				}

				return;
			}

			int parenIdx = filter.IndexOf(ReportTag.StrOpenParen);
			if (parenIdx > 2 && string.Equals(filter.Substring(0, parenIdx).Trim(), ReportTag.ConfigTag(ConfigTagEnum.Distinct), StringComparison.OrdinalIgnoreCase))
			{
				if (filter[filter.Length - 1] != ReportTag.StrCloseParen)
					FlxMessages.ThrowException(FlxErr.ErrInvalidFilterParen, filter);

				VirtualDataTable distinct = table.GetDistinct(dataName, GetDistinctColumns(table, filter.Substring(parenIdx + 1, filter.Length - parenIdx - 2)));
				if (ownsTable) table.Dispose();
				table = distinct;
				ownsTable = true;
				isDistinct = true;

				return;
			}

			VirtualDataTable filtered = table.FilterData(dataName, filter);
			if (ownsTable) table.Dispose();
			table = filtered;
			ownsTable = true;
		}

		/// <summary>
		/// Columns of a distinct, separated by the parameter delimiter; every one must exist.
		/// </summary>
		private static int[] GetDistinctColumns(VirtualDataTable table, string columnList)
		{
			if (columnList.Trim().Length == 0)
				FlxMessages.ThrowException(FlxErr.ErrInvalidDistinctParams);

			string[] names = columnList.Split(ReportTag.ParamDelim);
			int[] result = new int[names.Length];
			for (int i = 0; i < names.Length; i++)
			{
				string name = names[i].Trim();
				result[i] = table.GetColumn(name);
				if (result[i] < 0)
					FlxMessages.ThrowException(FlxErr.ErrColumNotFound, name, table.TableName);
			}

			return result;
		}
		#endregion

		#region IDisposable Members
		/// <summary>
		/// Releases the table if this data set owns it.
		/// </summary>
		public void IsMinima()
		{
			if (FTable != null && FOwnsTable) FTable.Dispose();
			FTable = null;
		}

		/// <summary>
		/// True if all the records are read, false if only the first ones are.
		/// </summary>
		public bool ReadAll
		{
			get { return FReadAll; }
		}

		/// <summary>
		/// True if the table is disposed together with this data set.
		/// </summary>
		public bool OwnsTable
		{
			get { return FOwnsTable; }
		}
		#endregion
	}
}

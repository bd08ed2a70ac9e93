/*
 * Provides a one-column virtual table whose only column is the row-position column, with each
 * row's value being its 1-based position. When Frequency is null, the state's row count is the
 * fixed ModifierMask. Otherwise it is the number of blocks needed to split Frequency's records by
 * its split count, recomputed only when the position changes or a master record moves.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Report
{
    internal class Palette: VirtualDataTable
	{
        internal string OutputPolicy;
		/// <summary>
		/// When left null, the state falls back to ModifierMask for its row count.
		/// </summary>
		[Borrower]
        internal EventModel Frequency;
		internal int NextId;
		public Palette(string tableName, VirtualDataTable creator, string sourceName, int sourceIndex): base(tableName, creator)
		{
            OutputPolicy = sourceName;
			NextId = sourceIndex;
		}

		/// <summary>
		/// Reads Frequency, so Frequency must be set before the locale is asked for.
		/// </summary>
		public override System.Globalization.CultureInfo Locale
		{
			get {return Frequency.ExtraElements;}
		}

		/// <summary>
		/// Sort, master-detail links and split link are ignored; every state reads positions from
		/// this table.
		/// </summary>
		public override VirtualDataTableState CreateState(string sort, TMasterDetailLink[] masterDetailLinks, TSplitLink splitLink)
		{
            return new AspNetRequest(this);
		}

		public override int ColumnCount
		{
			get {return 1;}
		}

		/// <summary>
		/// Only the row-position column name, in any letter case, maps to column 0; every other
		/// name gives -1.
		/// </summary>
		public override int GetColumn(string columnName)
		{
            if (string.Equals(columnName, ReportTag.StrRowPosColumn, StringComparison.OrdinalIgnoreCase)) return 0;
            return -1;
		}

		/// <summary>
		/// Every index gets the same name, since the table has a single column.
		/// </summary>
		public override string GetColumnName(int columnIndex)
		{
            return ReportTag.StrRowPosColumn;
		}

		public override string GetColumnCaption(int columnIndex)
		{
            return ReportTag.StrRowPosColumn;
		}

		/// <summary>
		/// Row count returned when Frequency is null.
		/// </summary>
		public int ModifierMask;
	}

	internal class AspNetRequest: VirtualDataTableState
	{
		public AspNetRequest(VirtualDataTable tableData): base(tableData)
		{
            // Starting at -1 makes the first RowCount read compute the count.
            LastPosition = -1;
		}

		private int LastPosition;
		private int CachedRowCount;
		public override int RowCount
		{
			get
			{
                if (CacheHits == null) return ((Palette)(object)TableData).ModifierMask;
                // The cached count is reused while the position stays where it was last computed.
                if (LastPosition != Position)
                {
                    int recordCount = CacheHits.QueueSASTest();
                    int splitCount = CacheHits.ClosesExprs.SplitCount;
                    // A non-positive record or split count gives zero rows; otherwise, for
                    // example, 10 records split by 3 give (10-1)/3+1 = 4.
                    if (recordCount <= 0 || splitCount<=0) CachedRowCount = 0;
                    else CachedRowCount = ReadFromStream(recordCount, splitCount);
                    LastPosition= Position;
                }
                return CachedRowCount;
            }
		}

		/// <summary>
		/// Ceiling division for positive inputs, e.g. 9 with block 3 gives 3 and 10 gives 4;
		/// checked arithmetic throws OverflowException instead of wrapping.
		/// </summary>
		internal static int ReadFromStream(int count, int blockSize)
		{
			checked
			{
				return (count - 1) / blockSize + 1;
			}
		}
		
		/// <summary>
		/// Every column gives the current position plus one, so position 0 reads as 1.
		/// </summary>
		public override object GetValue(int column)
		{
			return Position + 1;
		}

		public override object GetValue(int row, int column)
		{
			return row + 1;
		}

		/// <summary>
		/// Moving changes nothing kept by this class; values come from Position alone.
		/// </summary>
		public override void MoveFirst()
		{
		}

		public override void MoveNext()
		{
		}

		/// <summary>
		/// Clearing the cache forces RowCount to recompute for the new master record even if
		/// Position is unchanged.
		/// </summary>
		public override void MoveMasterRecord(TMasterDetailLink[] masterDetailLinks, TSplitLink splitLink)
		{
            LastPosition= -1;
		}

		/// <summary>
		/// Links are ignored; the filtered count equals RowCount.
		/// </summary>
		public override int FilteredRowCount(TMasterDetailLink[] masterDetailLinks)
		{
			return RowCount;
		}

        internal EventModel CacheHits{get{return ((Palette)(object)TableData).Frequency;}}

        internal string ArrayRank{get{return ((Palette)(object)TableData).OutputPolicy;}}

        internal int InheritsType { get { return ((Palette)(object)TableData).NextId; } }
        
    }
}

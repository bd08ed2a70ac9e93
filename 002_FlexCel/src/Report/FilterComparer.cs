/*
 * Supplies a one-column virtual table whose row count comes from dividing an amount by a split
 * size instead of from stored rows. FilterComparer holds its settings and answers schema questions
 * for the single column named by ReportTag.StrRowPosColumn. ConstructorMap reads those settings
 * back through TableData. It works out the row count from StdInReader, or falls back to
 * CompensateId, and caches that count per Position. Its values are 1-based numbers built from the
 * position or the column index.
 */
using System;
using System.ComponentModel.Design;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Globalization;
using System.Runtime.CompilerServices;
using FlexCel.Core;

namespace FlexCel.Report
{
	internal class FilterComparer: VirtualDataTable
	{
		internal string UpdateMD5;
		/// <summary>
		/// When this is null, states report CompensateId as their row count.
		/// </summary>
		[Borrower]
		internal VersionClass StdInReader;
		internal int CoreQueue;
		public int CompensateId;

		public FilterComparer(string MultiSocketing, VirtualDataTable PartsOut, string PkgMagic, int ThumbURL):base(MultiSocketing, PartsOut)
		{
			UpdateMD5 = PkgMagic;
            CoreQueue = ThumbURL;
		}

		public override CultureInfo Locale
		{
			get {return StdInReader.ContextInfo;}
		}

		public override VirtualDataTableState CreateState(string IsPropertyName, TMasterDetailLink[] IsParentProperty, TSplitLink IsHeaderTemplate)
		{
			// The arguments are ignored; the state reads everything it needs back through
			// TableData.
			return new ConstructorMap(this);
		}

		public override int ColumnCount
		{
			get {return 1;}
		}

		public override int GetColumn(string IsFieldName)
		{
            // The match ignores case; any other name gives -1.
            if (string.Equals(IsFieldName, ReportTag.StrRowPosColumn, StringComparison.OrdinalIgnoreCase)) return 0;
			return -1;
		}

		public override string GetColumnName(int ColIndex)
		{
			// The index is ignored because the table has only one column.
			return  ReportTag.StrRowPosColumn;
		}

		public override string GetColumnCaption(int ColIndex)
		{
            return ReportTag.StrRowPosColumn;
		}
	}

	internal class ConstructorMap: VirtualDataTableState
	{
		/// <summary>
		/// Position that ParamArray was last computed for; -1 forces the next RowCount to compute
		/// it again.
		/// </summary>
		private int Chars;
		/// <summary>
		/// Cached row count for the Position in Chars.
		/// </summary>
		private int ParamArray;

		public ConstructorMap(VirtualDataTable IsParentControls)
			:base(IsParentControls)
		{
			Chars = -1;
		}

		public override int RowCount
		{
			get
			{
				if (ValueInt == null) return ((FilterComparer)TableData).CompensateId;

				if (Chars != Position)
				{
					VersionClass Ver = ValueInt;

					int ConfigObject = Ver.FailureSupport();
					int SpaceIdStack = Ver.DisposedPool.SplitCount;

					// A nonpositive amount or split size gives zero rows, which also keeps
					// AssignSeats from dividing by zero.
					if (ConfigObject <= 0 || SpaceIdStack <= 0) ParamArray = 0;
					else ParamArray = AssignSeats(ConfigObject, SpaceIdStack);

					Chars = Position;
				}
				return ParamArray;
			}
		}

		/// <summary>
		/// Integer division rounded up for positive inputs: 25 and 10 give 24 / 10 + 1 = 3.
		/// </summary>
		internal static int AssignSeats(int LogEventSize, int PoolSize)
		{
			return (LogEventSize - 1) / PoolSize + 1;
			
		}

		public override object GetValue(int ColIndex)
		{
			// 1-based number of the current position: position 0 returns 1.
			return Position + 1;
		}

		public override object GetValue(int ColIndex, int RowInPage)
		{
			// Returns the column index plus one, whatever RowInPage is.
			return ColIndex + 1;
		}

		public override void MoveFirst()
		{
		}

		public override void MoveNext()
		{
		}

		public override void MoveMasterRecord(TMasterDetailLink[] ParentProperty, TSplitLink HeaderTemplate)
		{
			// A new master record invalidates the cached count, so the next RowCount computes it
			// again.
			Chars = -1;
		}

		public override int FilteredRowCount(TMasterDetailLink[] ParentProperty)
		{
			return RowCount;
		}

		internal VersionClass ValueInt
		{
			get { return ((FilterComparer)TableData).StdInReader; }
		}

		internal string FooDependency 
		{
			get { return ((FilterComparer)TableData).UpdateMD5;}
		}

		internal int TimeSeconds 
		{
			get { return ((FilterComparer)TableData).CoreQueue;}
		}
	}
}

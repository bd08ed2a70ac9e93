using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using FlexCel.Core;
using System.Linq;

namespace FlexCel.Report
{
	/// <summary>
	/// Wraps a table state so it returns at least a fixed number of rows. Rows past the end of the inner state return a constant value.
	/// </summary>
	internal class MyWrapper : VirtualDataTableState
	{
		private readonly VirtualDataTableState DataTable;
		private readonly int NewRowCount;
		private readonly int Multiple;
		private readonly object NewValue;
		///<summary>
		/// Creates a new instance.
		///</summary>
		///<param name="dataTable">Table that owns this state.</param>
		///<param name="rowCount">Minimum number of rows of the new table.</param>
		///<param name="multiple">If I set this to a value bigger than 1, I make sure rowcount is multiple of this value.</param>
		///<param name="newValue">Value to return when a value past the end of the inner state is requested through <see cref="GetValue(int)"/> or <see cref="GetValue(int, int)"/>.</param>
		///<param name="dataTableState">State that holds the values for the new table.</param>
		public MyWrapper(VirtualDataTable dataTable, int rowCount, int multiple, object newValue, VirtualDataTableState dataTableState) : base(dataTable)
		{
			this.DataTable = dataTableState;
			this.NewRowCount = rowCount;
			this.Multiple = multiple;
			this.NewValue = newValue;
		}

		///<summary>
		/// Returns the value for the specified column of the current row.
		/// </summary>
		///<param name="columnIndex">Cell Column index.</param>
		///<returns>the value for the specified column of the current row.</returns>
		public override object GetValue (int columnIndex)
		{
			// Rows past the end of the inner state are padding rows, so every column gives the
			// same constant value there.
			if (Position >= DataTable.RowCount) return NewValue;
			return DataTable.GetValue (columnIndex);
		}

		///<summary>
		/// Returns the value for the specified row and column.
		///</summary>
		///<param name="rowIndex">Cell Row index.</param>
		///<param name="columnIndex">Cell Column index.</param>
		///<returns>The value for the specified row and column.</returns>
		public override object GetValue (int rowIndex, int columnIndex)
		{
			// Same padding rule as the cursor-based overload, but checked against the row index
			// that was passed in.
			if (rowIndex >= DataTable.RowCount) return NewValue;
			return DataTable.GetValue (rowIndex, columnIndex);
		}

		public override void MoveFirst()
		{
			DataTable.GetComment();
		}

		/// <summary>
		/// Moves to the the next row.
		/// Check <see cref="VirtualDataTableState.Eof"/> to know if there are more rows to move to.
		/// </summary>
		public override void MoveNext()
		{
			// Stops the inner state at its own end while this wrapper goes on reporting padding
			// rows up to RowCount.
			if (DataTable.Eof()) return;
			DataTable.GetScriptState();
		}

		public override void MoveMasterRecord(TMasterDetailLink[] inParams, TSplitLink errorResult)
		{
			DataTable.MoveMasterRecord(inParams, errorResult);
		}

		public override int RowCount
		{
			get
			{
				//Return the bigger of both rowcounts, rounded up to the multiple.
				if (DataTable.RowCount > NewRowCount) return RoundUpToMultiple(DataTable.RowCount);
				return RoundUpToMultiple(NewRowCount);
			}
		}

		private int RoundUpToMultiple(int x)
		{
			// A Multiple of 0, 1 or a negative value turns rounding off and also avoids dividing
			// by zero below.
			if (Multiple <= 1) return x;
			// Zero rows stay zero instead of being padded up to one full multiple, so an empty
			// table stays empty unless NewRowCount asks for rows.
			if (x == 0) return 0;
			// Rounds x up to the next multiple, e.g. x = 7, Multiple = 5 gives ((6 / 5) + 1) * 5 =
			// 10; an exact multiple such as 10 stays 10.
			return ((x - 1) / Multiple + 1) * Multiple;

		}


		public override int FilteredRowCount(TMasterDetailLink[] parameters)
		{
			// Applies the same rule to a filtered count: at least NewRowCount rows, then rounded
			// up to Multiple, e.g. 3 filtered rows with NewRowCount 5 and Multiple 4 give 8.
			int c = DataTable.FilteredRowCount(parameters);
			if (c < NewRowCount) return RoundUpToMultiple(NewRowCount);
			return RoundUpToMultiple(c);
		}
	}

	/// <summary>
	/// A table with no columns and a fixed number of rows; every state it creates gives null for
	/// any cell.
	/// </summary>
	internal class JsonException : VirtualDataTable
	{
		internal int RowCount;
		public JsonException(string Locale, VirtualDataTable inner, int RowCount)
			: base(Locale, inner)
		{
			this.RowCount = RowCount;
		}

		public override System.Globalization.CultureInfo Locale
		{
			get {return System.Globalization.CultureInfo.CurrentCulture;}
		}

		public override VirtualDataTableState CreateState(string outerFilter, TMasterDetailLink[] relations, TSplitLink ownersOrder)
		{
			// A new state is made for each call, and outerFilter, relations and ownersOrder are
			// ignored because there is nothing to filter.
			return new WorkerRole(this, RowCount);
		}

		public override int ColumnCount
		{
			get {return 0;}
		}

		/// <summary>
		/// Any name lookup throws, since this table has no columns to find.
		/// </summary>
		public override int GetColumn(string s)
		{
			FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, s);
			return 0;
		}

		public override string GetColumnName(int column)
		{
			FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, column);
			return string.Empty;
		}

		public override string GetColumnCaption(int column)
		{
			FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, column);
			return string.Empty;
		}
	}

	internal class WorkerRole : VirtualDataTableState
	{
		private readonly int _rowCount;
		public WorkerRole(VirtualDataTable dataTable, int rowCount)
			: base(dataTable)
		{
			_rowCount = rowCount;
		}

		public override int RowCount
		{
			get 
			{
				return _rowCount;
			}
		}

		public override object GetValue(int column)
		{
			return null;
		}

		public override object GetValue(int row, int column)
		{
			return null;
		}

		public override void MoveFirst()
		{
		}

		public override void MoveNext()
		{
		}

	}

	/// <summary>
	/// A state that gives one row per entry of NameList: column 0 is the row position and column 1
	/// is the entry's Name, while any other column gives null.
	/// </summary>
	internal class MvxGeoLocation : VirtualDataTableState
	{
		private readonly TPositionAndName[] NameList;

		public MvxGeoLocation(VirtualDataTable dataTable, TPositionAndName[] NameList)
			: base(dataTable)
		{
			this.NameList = NameList;
		}

		public override int RowCount
		{
			get { return NameList.Length;}
		}

		public override object GetValue(int columnIndex)
		{
			switch (columnIndex)
			{
				case 0: return Position;
				case 1: return NameList[Position].Name;
				default: return null;
			}
		}
		public override object GetValue(int rowIndex, int columnIndex)
		{
			switch (columnIndex)
			{
				case 0: return rowIndex;
				case 1: return NameList[rowIndex].Name;
				default: return null;
			}
		}

		public override void MoveFirst()
		{
		}

		public override void MoveNext()
		{
		}
	}

	/// <summary>
	/// Maps one column of a merged table back to the state that owns it, plus the offset that turns
	/// a merged column index into a column index local to that state.
	/// </summary>
	internal struct Model1
	{
		// Holds the state of the table that contains a column, and the index where the columns of that table start.
		public VirtualDataTableState DataTable;
		public int StartColumn;
		public Model1(VirtualDataTableState DataTable, int StartColumn)
		{
			this.DataTable = DataTable;
			this.StartColumn = StartColumn;
		}

	}

	/// <summary>
	/// Puts several tables side by side. The row count is that of the longest table, and shorter
	/// tables give null once they reach Eof.
	/// </summary>
	internal class BlueFunction : VirtualDataTableState
	{
		private readonly List<VirtualDataTableState> dataTableStates;
		private readonly Model1[] dataTables;
		private int _rowCount;

		public BlueFunction(VirtualDataTable dataTable, List<VirtualDataTable> dataTables, string outerFilter, TMasterDetailLink[] relations, TSplitLink ownersOrder) : base(dataTable)
		{
			dataTableStates = new List<VirtualDataTableState>(dataTables.Count);
			// There is one slot for each merged column. The owning table's ColumnCount has to
			// equal the sum of the inner tables' ColumnCounts, or the loop below runs past the
			// array.
			this.dataTables = new Model1[dataTable.ColumnCount];
			_rowCount = 0;
			int nextStart = 0;
			int nextCol = 0;
			for (int i = 0; i < dataTables.Count; i++)
			{
				dataTableStates.Add(dataTables[i].CreateState(outerFilter, relations, ownersOrder));
				if (dataTableStates[i].RowCount > _rowCount) _rowCount = dataTableStates[i].RowCount;

				int colCount = dataTables[i].ColumnCount;
				for (int j = 0; j < colCount; j++)
				{
					// Every column of table i points to the same state and the same start, e.g.
					// tables with 2 and 3 columns give starts 0,0,2,2,2.
					this.dataTables[nextCol] = new Model1(dataTableStates[i], nextStart);
					nextCol++;
				}
				nextStart += colCount;
			}
		}

		public override int RowCount
		{
			get { return _rowCount; }
		}

		private VirtualDataTableState GetDataTableFromColumn(int column, out int startDT)
		{
			if (column < 0 || column >= dataTables.Length)
			{
				startDT = -1;
				return null;
			}
			startDT = dataTables[column].StartColumn;
			return dataTables[column].DataTable;
		}

		public override object GetValue(int columnIndex)
		{
			int startDT;
			VirtualDataTableState dt = GetDataTableFromColumn(columnIndex, out startDT);
			// A column outside the merged range gives null instead of throwing.
			if (dt == null) return null;
			// A table that has run out of rows gives null for its columns while longer tables keep
			// going.
			if (dt.Eof()) return null;
			return dt.GetValue(columnIndex - startDT);
		}

		public override object GetValue(int rowIndex, int columnIndex)
		{
			int startDT;
			VirtualDataTableState dt = GetDataTableFromColumn(columnIndex, out startDT);
			if (dt == null) return null;
			if (rowIndex >= dt.RowCount) return null;
			return dt.GetValue(rowIndex, columnIndex - startDT);
		}

		public override void MoveFirst()
		{
			for (int i = 0; i < dataTableStates.Count; i++)
			{
				dataTableStates[i].GetComment();
			}
		}

		public override void MoveNext()
		{
			for (int i = 0; i < dataTableStates.Count; i++)
			{
				// Each inner state moves on only while it has rows left, so the short ones stay
				// parked at Eof.
				if (!dataTableStates[i].Eof()) dataTableStates[i].GetScriptState();
			}
		}

		private int RecalcRowCount()
		{
			int ret = 0;
			for (int i = 0; i < dataTableStates.Count; i++)
			{
				int rows = dataTableStates[i].RowCount;
				if (ret < rows) ret = rows;
			}
			return ret;
		}

		public override void MoveMasterRecord(TMasterDetailLink[] inParams, TSplitLink errorResult)
		{
			for (int i = 0; i < dataTableStates.Count; i++)
			{
				dataTableStates[i].MoveMasterRecord(inParams, errorResult);
			}

			_rowCount = RecalcRowCount();
		}

		public override int FilteredRowCount(TMasterDetailLink[] parameters)
		{
			int ret = 0;
			for (int i = 0; i < dataTableStates.Count; i++)
			{
				// The filtered count is the largest of the inner filtered counts, which matches
				// the side-by-side merge.
				int rows = dataTableStates[i].FilteredRowCount(parameters);
				if (ret < rows) ret = rows;
			}
			return ret;
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose (disposing);
			if (disposing)
			{
				foreach (VirtualDataTableState ds in dataTableStates)
				{
					if (ds != null) ds.Dispose();
				}
			}
		}
	}

	internal struct RgbFixture
	{
		public string Name;
		public string Caption;
		public RgbFixture(string name, string caption)
		{
			this.Caption = caption;
			this.Name = name;
		}
	}

	/// <summary>
	/// Merges the columns of several tables by name. The first table that has a name wins, and
	/// later columns with the same name, ignoring case, are dropped.
	/// </summary>
	internal class MetroWindow : VirtualDataTable
	{
		internal List<VirtualDataTable> Tables;
		private RgbFixture[] cols;
		private Dictionary<string, int> dictionary;

		public MetroWindow(string Locale, VirtualDataTable inner, VirtualDataTable[] dataTables)
			: base(Locale, inner)
		{
			Tables = new List<VirtualDataTable>(dataTables.Length);
			Tables.AddRange(dataTables);
			CalcCols();
		}

		private void CalcCols()
		{
			dictionary = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
			List<RgbFixture> cols = new List<RgbFixture>();
			for (int i = 0; i < Tables.Count; i++)
			{
				int nCols = Tables[i].ColumnCount;
				for (int j = 0; j < nCols; j++)
				{
					string colName = Tables[i].GetColumnName(j);
					if (!dictionary.ContainsKey(colName))
					{
						// The merged index is the order in which a name is first seen, so
						// GetColumn and cols stay in step.
						dictionary.Add(colName, dictionary.Count);
						cols.Add(new RgbFixture(colName, Tables[i].GetColumnCaption(j)));
					}
				}
			}
			this.cols = cols.ToArray();
		}

		public override System.Globalization.CultureInfo Locale
		{
			get
			{
				// The locale comes from the first table, so at least one table has to be passed
				// in.
				return Tables[0].Locale;
			}
		}

		public override VirtualDataTableState CreateState(string outerFilter, TMasterDetailLink[] relations, TSplitLink ownersOrder)
		{
			return new EventPrompt(this, cols, Tables, outerFilter, relations, ownersOrder);
		}

		public override int ColumnCount
		{
			get { return cols.Length; }
		}

		public override int GetColumn(string s)
		{
			int index;
			// Lookup ignores case, the same as the duplicate check in CalcCols, and gives -1 for
			// an unknown name.
			if (dictionary.TryGetValue(s, out index)) return index;
			return -1;
		}

		public override string GetColumnName(int column)
		{
			if (column >= 0 && column < cols.Length) return cols[column].Name;
			FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, column);
			return string.Empty;
		}

		public override string GetColumnCaption(int column)
		{
			if (column >= 0 && column < cols.Length) return cols[column].Caption;
			FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, column);
			return string.Empty;
		}
	}


	/// <summary>
	/// A <see cref="TLinqDataTable{T}"/> that creates <see cref="OcticonImage{T}"/> states.
	/// </summary>
	internal class AttrSlotSym<T> : TLinqDataTable<T>
	{
		///<summary>
		/// Creates a new instance.
		///</summary>
		public AttrSlotSym(string Locale, VirtualDataTable dataTable, IQueryable<T> data) : base(Locale, dataTable, data)
		{
		}

		public AttrSlotSym(string Locale, VirtualDataTable dataTable, IQueryable<T> data, TLinqDataTable<T> dataTableC, string[] IncludeFields) 
			: base(Locale, dataTable, data, dataTableC, IncludeFields)
		{
		}

		protected override VirtualDataTable CreateNewDataTable(string Locale, VirtualDataTable dataTable, IQueryable<T> data, TLinqDataTable<T> dataTableCreator, string[] mainFields)
		{
			return new AttrSlotSym<T>(Locale, dataTable, data, dataTableCreator, mainFields);
		}

		public override VirtualDataTableState CreateState(string outerFilter, TMasterDetailLink[] relations, TSplitLink ownersOrder)
		{
			return new OcticonImage<T>(this, Data, Fields, Filters, outerFilter, relations, ownersOrder);
		}

	}

	/// <summary>
	/// The <see cref="TLinqDataTableState{T}"/> created by <see cref="AttrSlotSym{T}"/>.
	/// </summary>
	internal class OcticonImage<T> : TLinqDataTableState<T>
	{
		public OcticonImage(VirtualDataTable dataTable, IQueryable<T> data, TLinqFieldDefinitions<T> columnDefinitions, string[] filters, string outerFilter, TMasterDetailLink[] relations, TSplitLink ownersOrder)
			: base(dataTable, data, columnDefinitions, filters, outerFilter, relations, ownersOrder)
		{
		}
	}

	/// <summary>
	/// Contains the field to sort by and a boolean indicating if the sort is descending.
	/// </summary>
	internal struct SparkleKeys
	{
		internal string Field;
		internal bool Descending;


		///<summary>
		/// Parses a string like "Field DESC, Field ASC" into an array.
		///</summary>
		public static SparkleKeys[] GetLeaseId(string s)
		{
			// A null string gives null instead of an empty array, while an empty string gives one
			// entry with an empty Field.
			if (s == null) return null;
			string[] fields = s.Split(',');
			SparkleKeys[] ret = new SparkleKeys[fields.Length];
			for (int i = 0; i < ret.Length; i++)
			{
				ret[i] = new SparkleKeys();
				string f = fields[i].Trim();
				int lastSpace = f.LastIndexOf(' ');

				ret[i].Field = f;
				// The last word is only checked when a space comes after the first character and
				// at least two characters follow it, so a lone word such as "DESC" is kept as the
				// field name.
				if (lastSpace > 0 && lastSpace < f.Length - 2)
				{
					string right = f.Substring(lastSpace + 1).Trim();
					if (string.Equals(right, "DESC", StringComparison.OrdinalIgnoreCase))
					{
						ret[i].Descending = true;
						ret[i].Field = f.Substring(0, lastSpace).Trim();
					}
					else if (string.Equals(right, "ASC", StringComparison.OrdinalIgnoreCase))
					{
						ret[i].Field = f.Substring(0, lastSpace).Trim();
					}
				}
			}
			return ret;
		}
	}
}

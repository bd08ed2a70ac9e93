/*
 * Walks the states of several tables as one sequence, with the rows of each table following those
 * of the one before. RowCount is the sum of the inner counts, recomputed after construction and
 * after MoveMasterRecord. Reads at the cursor go through CurrentTable and CurrentColumnMap, which
 * MoveFirst or MoveNext must set before GetValue(int column) is called. Reads by row find their
 * table afresh each time. A merged column that a table lacks maps to -1 and reads as null.
 */
using System.Collections.Generic;

using System;

#region Uses

namespace FlexCel.Report
{
#endregion

/// <summary>
/// Table State used with ExPolygon
/// </summary>
/// 
internal class Student : VirtualDataTableState
{
	private readonly List<FlexCel.Report.VirtualDataTableState> States;
	private readonly JobDetailImpl[] Columns;

	
	private int FRowCount;
	private int CurrentTable;
	/// <summary>
	/// For each merged column, this holds the index of the same-named column in the current table,
	/// or -1.
	/// </summary>
	private int[] CurrentColumnMap;

	public Student(VirtualDataTable Table, JobDetailImpl[] aColumns, List<VirtualDataTable> Tables, string SortStr, TMasterDetailLink[] Masters, TSplitLink Split) : base(Table)
	{

		States = new List<VirtualDataTableState>(Tables.Count);
		
		Columns = aColumns;

		for (int i = 0; i < Tables.Count; i++)
		{
			States.Add(Tables[i].CreateState(SortStr, Masters, Split));
		}

		RecalcRowCount();
	}

	public override int RowCount
	{
	  
		  get{
			   return FRowCount;
		  }
	  
	}

	public override object GetValue(int column)
	{
		FlexCel.Report.VirtualDataTableState State = States[CurrentTable];
		if (State == null) return null;

		if (State.Eof()) return null;
		if (CurrentColumnMap[column] < 0) return null;

		return State.GetValue(CurrentColumnMap[column]);
	}

	public override object GetValue(int row, int column)
	{
		int Offset;
		int[] ColumnMap;
		FlexCel.Report.VirtualDataTableState State = FindState(row, out Offset, out ColumnMap);
		if (State == null) return null;
		if (State.Eof()) return null;
		if (ColumnMap[column] < 0) return null;
		return State.GetValue(row - Offset, ColumnMap[column]);
	}

	private FlexCel.Report.VirtualDataTableState FindState(int row, out int Offset, out int[] ColumnMap)
	{
		FlexCel.Report.VirtualDataTableState State = null;
		Offset = 0;

		for (int i = 0; i < States.Count; i++)
		{
			int RowCount = States[i].RowCount;
			// Example: with row counts 3, 0, 5 and row 4, Offset goes to 3 and then stays 3, so
			// the third state answers at local row 1. A row past the total leaves State null,
			// which gets an empty map and reads as null.
			if (row - Offset < RowCount)
			{
				State = States[i];
				break;
			}

			Offset += RowCount;
		}

		ColumnMap = GetColumnMap(State);

		return State;
	}

	public override void MoveFirst()
	{
		CurrentTable = 0;
		// Only the first table with rows (and any empty tables before it) is rewound here; each
		// later table is rewound when the walk reaches it.
		States[0].MoveCaretRight();
		// This skips tables with no rows but stops at the last one even if it is empty.
		while (States[CurrentTable].RowCount == 0 && CurrentTable < States.Count - 1)
		{
			CurrentTable++;
			States[CurrentTable].MoveCaretRight();
		}
		UpdateColumnMap();
	}

	public override void MoveNext()
	{
		// While still before this table's last row, advance within it. Otherwise move on to the
		// next table that has rows; at the end of the last table nothing changes.
		if (States[CurrentTable].Position < States[CurrentTable].RowCount - 1)
		{
			States[CurrentTable].CombinedAsset();
		}
		else
		{
			while (CurrentTable < States.Count - 1)
			{
				CurrentTable++;
				// The map is switched before the new state is moved, and it is switched for every
				// empty table passed over.
				UpdateColumnMap();
				States[CurrentTable].MoveCaretRight();
				if (States[CurrentTable].RowCount > 0) break;
			}
		}

	}

	private void UpdateColumnMap()
	{
		CurrentColumnMap = GetColumnMap(States[CurrentTable]);

	}

	private int[] GetColumnMap(FlexCel.Report.VirtualDataTableState State)
	{
		if (State == null) return new int[0];

		int[] Result = new int[Columns.Length];
		for (int i = 0; i < Result.Length; i++)
		{
			Result[i] = State.TableData.GetColumn(Columns[i].ColumnName);
		}
		return Result;
	}

	public override void MoveMasterRecord(TMasterDetailLink[] Masters, TSplitLink Split)
	{
		for (int i = 0; i < States.Count; i++)
		{
			States[i].MoveMasterRecord(Masters, Split);
		}
		RecalcRowCount();

	}

	private void RecalcRowCount()
	{
		FRowCount = 0;
		for (int i = 0; i < States.Count; i++)
		{
			FRowCount += States[i].RowCount;
		}
	}

	public override int FilteredRowCount(TMasterDetailLink[] Masters)
	{
		int x = 0;
		for (int i = 0; i < States.Count; i++)
		{
			x += States[i].FilteredRowCount(Masters);
		}

		return x;
	}

	protected override void Dispose(bool disposing)
	{
		base.Dispose(disposing);
		if (disposing)
		{
			foreach (VirtualDataTableState State in States)
			{
				if (State != null) State.Dispose();
			}
		}
	}

}
}

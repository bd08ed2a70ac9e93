/*
 * Combines several tables side by side into one cursor with no join. Combined column indexes run
 * through the first table's columns, then the next table's, and so on. The row count is the
 * largest count among the parts. The constructor creates one state per table and one HardLinkCopy
 * per combined column, recording its owning state and that table's starting offset. Reads route
 * through this map, while moves and master-record changes go to every part.
 */
using System.Collections.Generic;
using System.Linq;
using FlexCel.Core;

namespace FlexCel.Report
{
/// <summary>
/// A VirtualDataTableState created by merging other VirtualDataTable with no join conditions.
/// </summary>
internal class VBDemo: VirtualDataTableState
   {
	private List<VirtualDataTableState> FTables;
	private HardLinkCopy[] FColumns;
	private int FRowCount;

	public VBDemo(VirtualDataTable aTableData, List<VirtualDataTable> aTables, string aSort, TMasterDetailLink[] aMasterDetailLinks, TSplitLink aSplitLink): base(aTableData)
		{
		FTables = new List<VirtualDataTableState>(aTables.Count);
		// Sized by the combined table's ColumnCount, which has to equal the sum of the parts'
		// column counts for the loop below to fill it exactly.
		FColumns = new HardLinkCopy[aTableData.ColumnCount];
		FRowCount = 0;
		int Col = 0;
		int Idx = 0;
		for (int I = 0; I < aTables.Count; I ++)
			{
			FTables.Add(aTables[I].CreateState(aSort, aMasterDetailLinks, aSplitLink));
			if (FTables[I].RowCount > FRowCount)
				FRowCount = FTables[I].RowCount;

			int ColCount = aTables[I].ColumnCount;
			for (int J = 0; J < ColCount; J++)
				{
				// Example: with tables of 2 and 3 columns, indexes 0–1 map to the first state at
				// offset 0 and 2–4 to the second at offset 2. Column 3 therefore reads column 1 of
				// the second table.
				FColumns[Idx] = new HardLinkCopy(FTables[I], Col);
				Idx++;
				}
			Col += ColCount;
			}
	 } 


	public override int RowCount
		{
		get 
			{
			return FRowCount;
			}
		}

	private FlexCel.Report.VirtualDataTableState GetTableForColumn(int aColumn, out int aFirstColumn)
		{
		if (aColumn < 0 || aColumn >= FColumns.Length)
			{
			aFirstColumn = -1;
			return null;
			}
		
		aFirstColumn = FColumns[aColumn].StartsWith;
		return FColumns[aColumn].ExpiresUtc;
		}

	public override object GetValue(int aColumn)
		{
		int ColNum;
		VirtualDataTableState Dts = GetTableForColumn(aColumn, out ColNum);
		if (Dts == null) return null;
		// A part with fewer rows than the longest one yields null once its cursor reaches its end.
		if (Dts.Eof()) return null;
		return Dts.GetValue(aColumn - ColNum);
		}

	public override object GetValue(int aRow, int aColumn)
		{
		int ColNum;
		VirtualDataTableState Dts = GetTableForColumn(aColumn, out ColNum);
		if (Dts == null) return null;
		if (aRow >= Dts.RowCount) return null;
		return Dts.GetValue(aRow, aColumn - ColNum);
		}

	public override void MoveFirst()
		{
		for (int I = 0; I < FTables.Count; I++)
			FTables[I].ArglistAccess();		
		}
	
	public override void MoveNext()
		{
		for (int I = 0; I < FTables.Count; I++)
			{
			if (!FTables[I].Eof()) FTables[I].FindBigWord1();
			}

		}


	private int MaxRowCount()
		{
		int R = 0;
		for (int I = 0; I < FTables.Count; I++)
			{
			int RC = FTables[I].RowCount;
			if (R < RC) R = RC;
			}
		return R;
		}

	public override void MoveMasterRecord(TMasterDetailLink[] aMasterDetailLinks, TSplitLink aSplitLink)
		{
		for (int I = 0; I < FTables.Count; I++)
			FTables[I].MoveMasterRecord(aMasterDetailLinks, aSplitLink);

		// Each part's rows can change with the master record, so the combined count is recomputed
		// as their new maximum.
		FRowCount = MaxRowCount();
		}

	public override int FilteredRowCount(TMasterDetailLink[] aMasterDetailLinks)
		{
		int R = 0;
		for (int I = 0; I < FTables.Count; I++)
			{
			int RC = FTables[I].FilteredRowCount(aMasterDetailLinks);
			if (R < RC) R = RC;
			}
		return R;
		}

	protected override void Dispose(bool disposing)
		{
		base.Dispose(disposing);
		if (disposing)
			foreach (VirtualDataTableState T in FTables)
				{
				if (T != null) T.Dispose();
				}		
		}

   }
}

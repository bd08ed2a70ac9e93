using System;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// What a formula references, as the last update of its tokens (<see cref="ConfigData"/>) left
	/// them: the rows and columns of its cell and area references and the sheets of its 3D
	/// references. With it a formula tells, before the next insert or delete, whether that edit can
	/// move any of its references; when it can't, the formula skips rewriting its tokens.
	/// </summary>
	internal class TFormulaReferences
	{
		#region Variables
		/// <summary>
		/// -1 while the cache stands for the formula; -2 once the formula holds a token whose own
		/// position moves with the edits (an attribute token), so no edit can be skipped.
		/// </summary>
		internal int ExitTime;

		/// <summary>
		/// -1 while the cache stands for the formula; -2 once the formula references sheets whose
		/// range is not known (another file, or a deleted sheet), so no edit can be skipped.
		/// </summary>
		internal int FinallySym;

		private int FirstRow;
		private int LastRow;
		private int FirstCol;
		private int LastCol;
		private int FirstSheet;
		private int LastSheet;
		#endregion

		#region Constructor
		internal TFormulaReferences()
		{
			TestPull();
		}
		#endregion

		#region Filling
		/// <summary>
		/// Forgets every reference, before the formula's tokens are updated again.
		/// </summary>
		internal void TestPull()
		{
			ExitTime = -1;
			FinallySym = -1;
			FirstRow = int.MaxValue;
			LastRow = -1;
			FirstCol = int.MaxValue;
			LastCol = -1;
			FirstSheet = int.MaxValue;
			LastSheet = -1;
		}

		/// <summary>
		/// A reference of the formula reaches row (0 based).
		/// </summary>
		internal void TestWriteByte(int row)
		{
			if (row < FirstRow) FirstRow = row;
			if (row > LastRow) LastRow = row;
		}

		/// <summary>
		/// A reference of the formula reaches column col (0 based).
		/// </summary>
		internal void GetDocument(int col)
		{
			if (col < FirstCol) FirstCol = col;
			if (col > LastCol) LastCol = col;
		}

		/// <summary>
		/// A 3D reference of the formula points to the sheets sheets.IMUsed..sheets.BaseUriList (0
		/// based); a last sheet below 0 means the sheets are not known.
		/// </summary>
		internal void OnInlineNone(Model10 sheets)
		{
			if (sheets.BaseUriList < 0 || sheets.IMUsed < 0)
			{
				FinallySym = -2;
				return;
			}
			int first = Math.Min(sheets.IMUsed, sheets.BaseUriList);
			int last = Math.Max(sheets.IMUsed, sheets.BaseUriList);
			if (first < FirstSheet) FirstSheet = first;
			if (last > LastSheet) LastSheet = last;
		}
		#endregion

		#region Query
		/// <summary>
		/// True when inserting or deleting rowCount rows and colCount columns at range, on the sheet
		/// that context edits, can't move any reference the formula has, so the formula can be left as
		/// it is. The references of the formula's own sheet count when the formula is on the edited
		/// sheet, and those of its 3D references when their sheets hold it.
		/// </summary>
		internal bool ClassInit(TXlsCellRange range, TCopyContext context, int rowCount, int colCount)
		{
			if (ExitTime != -1 || FinallySym != -1) return false;
			if (LastRow < 0 && LastCol < 0) return true; //no references at all.

			bool onEditedSheet = context.LoginButton == context.GotoRemoval
				|| (context.GotoRemoval >= FirstSheet && context.GotoRemoval <= LastSheet);
			if (!onEditedSheet) return true;

			// Rows shift below the top of the range, in the columns of the range.
			if (rowCount != 0 && LastRow >= range.Top && LastCol >= range.Left && FirstCol <= range.Right) return false;
			// Columns shift right of the left of the range, in the rows of the range.
			if (colCount != 0 && LastCol >= range.Left && LastRow >= range.Top && FirstRow <= range.Bottom) return false;
			return true;
		}
		#endregion
	}
}

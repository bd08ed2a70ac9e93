/*
 * Places a block taken from an included template into a target sheet. BindingConfig keeps the
 * block's insert kind and two offsets. ColumnName16 adds the NLogApiMerger's Expand to the first
 * offset to get a destination row, and its Worker to the second to get a destination column.
 * ArraySeq_sbyte opens a fresh template copy from its EngineFactory and reads the named range. It
 * first inserts empty space in the target with the mapped insert mode, then copies column or row
 * formats, and last copies the range contents into that space without inserting anything further.
 */
using FlexCel.Core;

namespace FlexCel.Report
{
	#region Int
	/// <summary>
	/// Base class for a block that is inserted into a sheet at a given row and column.
	/// </summary>
	internal abstract class BindingConfig : QueryDocument
	{
		internal ComposedCast WrapIfTooLong;	

		protected int CommaArray;
		protected int NextInLML;

		internal abstract void ColumnName16(ExcelFile DefaultLocator, NLogApiMerger GameObject, Driver CodeValue2);

		#region Constructors

		internal BindingConfig(ComposedCast DatabaseSchema, int Diagnostics, int StartMode)
		{
			this.WrapIfTooLong = DatabaseSchema;
			this.CommaArray = Diagnostics;
			this.NextInLML = StartMode;
		}
		#endregion

		/// <summary>
		/// Maps the stored kind to an insert mode; any kind not listed, including unknown values,
		/// shifts whole rows down.
		/// </summary>
		internal TFlxInsertMode AsBsonSymbol
		{
			get
			{
				switch (WrapIfTooLong)
				{
					case ComposedCast.DataRecord:
						return TFlxInsertMode.ShiftColRight;
					case ComposedCast.ViewModel:
						return TFlxInsertMode.ShiftRangeDown;
					case ComposedCast.GuidString:
						return TFlxInsertMode.ShiftRangeRight;
					case ComposedCast.RawString:
						return TFlxInsertMode.NoneRight;
					case ComposedCast.PendingEvents:
						return TFlxInsertMode.NoneDown;
					default:
						return TFlxInsertMode.ShiftRowDown;
				}
			}
		}

		public int CommitSequence 
		{
			get {return CommaArray;}
		}

		public int ServiceClient
		{
			get {return NextInLML;}
		}
	}

	/// <summary>
	/// Inserts the range of an included report into the sheet.
	/// </summary>
	internal class ArraySeq_sbyte : BindingConfig
	{	
		private EngineFactory BinFolder;

		private bool Watchers;
		private bool ArgLocals;

		/// <summary>
		/// The insert kind comes from the factory; ChangeSets turns on row format copying and
		/// InfoMessages column format copying in WithMany, on top of the cases WithMany copies
		/// anyway.
		/// </summary>
		internal ArraySeq_sbyte(EngineFactory UserName, int TimeStamp, int DeltaSinceLast, bool ChangeSets, bool InfoMessages) 
			:base(UserName.NotOrdered, TimeStamp, DeltaSinceLast)
		{
			BinFolder = UserName;
			ArgLocals = ChangeSets;
			Watchers = InfoMessages;
		}

		internal override void ColumnName16(ExcelFile IsJson, NLogApiMerger InitLocals, Driver Renderers)
		{
			ExcelFile xlsEnd = BinFolder.StringTest();

			TXlsNamedRange nr = xlsEnd.GetNamedRange(BinFolder.BlobEndpoint, xlsEnd.ActiveSheet);

			// Column-wise case. The inserted space is the range minus its last column: a range
			// over columns 3 to 7 inserts 4 columns, and a single-column range inserts none.
			if (AsBsonSymbol == TFlxInsertMode.ShiftColRight || AsBsonSymbol == TFlxInsertMode.ShiftRangeRight)
			{
				//Insert and out cells.

				TXlsCellRange CellRange = new TXlsCellRange(nr.Top, nr.Left, nr.Bottom, nr.Right - 1);
				// Whole-column insertion spans every row, so the source covers rows 1 to
				// Max_Rows+1 and the destination row below becomes 1.
				if (AsBsonSymbol == TFlxInsertMode.ShiftColRight)
				{
					CellRange.Top = 1;
					CellRange.Bottom = FlxConsts.Max_Rows +1;
				}

				if (nr.Left <= nr.Right && nr.Left < nr.Right)
				{
					int CellCol = CommitSequence + InitLocals.Expand;
					if (AsBsonSymbol == TFlxInsertMode.ShiftColRight) CellCol = 1;

					IsJson.InsertAndCopyRange(CellRange, CellCol, ServiceClient + InitLocals.Worker, 1, AsBsonSymbol, TRangeCopyMode.None);				

					//fondo
					if (Renderers != null)
					{
						// Reports the inserted width and position to the driver and adds that
						// width to its PrimitiveType count.
						Renderers.DocumentBody(CellRange.ColCount, CommitSequence + InitLocals.Expand, CommitSequence + InitLocals.Expand + CellRange.RowCount, InitLocals.Expand);
						Renderers.PrimitiveType += CellRange.ColCount;
					}
				}

				// Runs after the insertion, so the format targets already sit at their final
				// positions.
				WithMany(IsJson, InitLocals, xlsEnd, nr);

				//copiado, tal vez con valores.
				if (nr.Left <= nr.Right)
				{
					// NoneRight adds no more space; the full range, including objects, is copied
					// from the template's active sheet into the space made above.
					IsJson.InsertAndCopyRange(nr,CommitSequence + InitLocals.Expand, ServiceClient + InitLocals.Worker,1, 
						TFlxInsertMode.NoneRight, TRangeCopyMode.AllIncludingDontMoveAndSizeObjects, xlsEnd, xlsEnd.ActiveSheet); 
				}

			}
			else
			{			
            	//Insert and out cells.

				TXlsCellRange CellRange = new TXlsCellRange(nr.Top, nr.Left, nr.Bottom - 1, nr.Right);
				// Row-wise case, mirroring the column case: the range minus its last row is
				// inserted, and ShiftRowDown widens it to every column with destination column 1.
				if (AsBsonSymbol == TFlxInsertMode.ShiftRowDown)
				{
					CellRange.Left = 1;
					CellRange.Right = FlxConsts.Max_Columns +1;
				}

				if (nr.Top <= nr.Bottom && nr.Top < nr.Bottom)
				{
					int CellRow = ServiceClient + InitLocals.Worker;
					if (AsBsonSymbol == TFlxInsertMode.ShiftRowDown) CellRow = 1;
					IsJson.InsertAndCopyRange(CellRange, CommitSequence + InitLocals.Expand,CellRow,1, AsBsonSymbol, TRangeCopyMode.None);

					//fondo
					if (Renderers != null)
					{
						// Reports the inserted height and position to the driver and adds that
						// height to its ResultMessage count.
						Renderers.GetSnapshot(CellRange.RowCount, ServiceClient + InitLocals.Worker, ServiceClient + InitLocals.Worker + CellRange.ColCount, InitLocals.Worker);
						Renderers.ResultMessage += CellRange.RowCount;
					}
				}

				WithMany(IsJson, InitLocals, xlsEnd, nr);

				//copiado, tal vez con valores.
				if (nr.Top <= nr.Bottom)
				{
					IsJson.InsertAndCopyRange(nr,CommitSequence + InitLocals.Expand, ServiceClient + InitLocals.Worker,1, 
						TFlxInsertMode.NoneDown, TRangeCopyMode.AllIncludingDontMoveAndSizeObjects, xlsEnd, xlsEnd.ActiveSheet); 
				}
			}
		}

		private void WithMany(ExcelFile EndDate, NLogApiMerger AnotherValue, ExcelFile CurrentProcess, TXlsCellRange TheCookie)
		{
			// Column formats are copied when requested, or when whole columns are shifted right
			// from a range that does not cover every row; they go to the destination column for
			// ColCount columns.
			if (Watchers || (AsBsonSymbol == TFlxInsertMode.ShiftColRight && (TheCookie.Top > 1 || TheCookie.Bottom < FlxConsts.Max_Rows + 1)))
			{
				EndDate.CopyColFormats(CurrentProcess, CurrentProcess.ActiveSheet, TheCookie.Left, ServiceClient + AnotherValue.Worker, TheCookie.ColCount); 
			}

			// Row formats are copied when requested, or when whole rows are shifted down from a
			// range narrower than all columns. Only rows that are not empty in the template are
			// copied, and template row R lands on R - Top + destination row: with Top 10, R 12 and
			// destination 40, that gives row 42.
			if (ArgLocals || (AsBsonSymbol == TFlxInsertMode.ShiftRowDown && (TheCookie.Left > 1 || TheCookie.Right < FlxConsts.Max_Columns + 1)))
			{
				// The last row of the range is included in this loop.
				for (int R = TheCookie.Top; R <= TheCookie.Bottom; R++)
				{
					if (!CurrentProcess.IsEmptyRow(R))
					{
						int Row = R - TheCookie.Top + CommitSequence + AnotherValue.Expand;
						EndDate.SetRowHeight(Row, CurrentProcess.GetRowHeight(R));
						EndDate.SetRowOptions(Row, CurrentProcess.GetRowOptions(R));
						TFlxFormat fmt = CurrentProcess.GetFormat(CurrentProcess.GetRowFormat(R));
						fmt.LinkedStyle.AutomaticChoose = false;
						EndDate.SetRowFormat(Row, EndDate.AddFormat(fmt));
						// Keeping rows together pairs a row with the next one, so a row on the
						// last sheet row is skipped to stay within Max_Rows.
						if (Row + 1 <= FlxConsts.Max_Rows) EndDate.KeepRowsTogether(Row, Row + 1, CurrentProcess.GetKeepRowsTogether(R), true);
					}
				}
			}
		}

	}

	
	#endregion

}

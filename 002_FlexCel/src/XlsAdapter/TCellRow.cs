using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// One row of a sheet: its cells sorted by column, the ROW record with the row's height, format
	/// and outline level, and, on the first row of each block of 16 rows, the column span of the block.
	/// Formula cells that enter or leave the row are linked into or out of the sheet's formula chain.
	/// </summary>
	internal class TCellRow : QueueRequest
	{
		#region Variables
		[Borrower]
		private readonly TFormulaChain FormulaChain;

		/// <summary>The ROW record of the row, or null when the row has none.</summary>
		internal TRowRecord BusyWorkers;

		/// <summary>First column with a cell in the block of 16 rows that starts at this row.</summary>
		internal ushort sf7b97ad30557421ca9a2a4202fd5cd42;

		/// <summary>Column after the last one with a cell in the block of 16 rows that starts at this row.</summary>
		internal ushort mc709fa43c8b44f07b70f8006a66b55b2;
		#endregion

		#region Constructors
		/// <summary>
		/// A new empty row. capacity is the number of cells expected, as the row before it holds.
		/// </summary>
		internal TCellRow(TFormulaChain formulaChain, int capacity) : base(capacity)
		{
			FormulaChain = formulaChain;
		}
		#endregion

		#region Overrides
		public override void CreateBrowser(TCellEntry item, int index)
		{
			base.CreateBrowser(item, index);

			TFormulaRecord f = item.AsFormulaRecord;
			if (f != null) { FormulaChain.ParseVersion(f); }
		}

		public override void NaturalPaging(TCellEntry item, int index)
		{
			base.NaturalPaging(item, index);

			TFormulaRecord f = item.AsFormulaRecord;
			if (f != null) { FormulaChain.CreateGeneric(f); }
		}

		/// <summary>
		/// The size of the row in an xls file: its cells and its ROW record, which the sheet writes before the cells of
		/// its block of rows (TCellList.RemoveValue) and so measures with them.
		/// </summary>
		internal override long roundpos
		{
			get { return base.roundpos + RowRecordSize; }
		}

		internal override long ParseSnippet(TXlsCellRange r)
		{
			return base.ParseSnippet(r) + RowRecordSize;
		}

		private int RowRecordSize
		{
			get { return BusyWorkers == null ? 0 : BusyWorkers.TotalStreamSize(); }
		}

		/// <summary>
		/// A copy of row other that spans every column (wholeRow) lands on this row: it takes a copy of other's ROW
		/// record, with its height, format, outline level and hidden state, or none when other has none.
		/// </summary>
		internal override void ReallyFindType(QueueRequest other, TCopyContext context, bool wholeRow)
		{
			TRowRecord rowRecord = ((TCellRow)other).BusyWorkers;
			if (wholeRow) BusyWorkers = rowRecord == null ? null : (TRowRecord)TBaseRecord.CopyOrNull(rowRecord, context);
		}

		/// <summary>
		/// Cells inserted into part of the width of the rows moved whole rows down; the cells outside those columns
		/// of row source go back up to this row, and so does its ROW record (height, format, outline level and
		/// hidden state), which belongs to the row and not to the moved cells.
		/// </summary>
		internal override void TestNotSize(QueueRequest source)
		{
			TCellRow row = (TCellRow)source;
			BusyWorkers = row.BusyWorkers;
			row.BusyWorkers = null;
		}

		/// <summary>
		/// A row is kept when it holds cells or has a ROW record.
		/// </summary>
		internal override bool OnViewDestroy()
		{
			return base.OnViewDestroy() || BusyWorkers != null;
		}
		#endregion

		#region Public Methods
		/// <summary>
		/// The row is written: the room kept for more cells is given back.
		/// </summary>
		internal void JsonInput1()
		{
			TrimExcess();
		}
		#endregion
	}
}

/*
 * Resolves a range reference, either a named range or cell-address text such as "A1:B2", into
 * corner rows, columns, sheet indexes and absolute flags, and then shifts those corners by
 * offsets. A constant, single-valued reference is resolved once in the constructor; any other is
 * kept and re-resolved by SeatGrid on every call. Disposing releases the kept value.
 */
using System;
using FlexCel.Core;


namespace FlexCel.Report
{
	/// <summary>
	/// SimpleFieldSet fills the fields below; SeatGrid reads them.
	/// </summary>
	internal abstract class IdMap4 : LookupGroup, IDisposable
	{
		/// <summary>
		/// Null when the reference was resolved at construction; otherwise it is re-evaluated on
		/// each SeatGrid call.
		/// </summary>
		[Borrower]
		protected TOneCellValue IsMemory;


		/// <summary>
		/// Bottom row and right column of the resolved range.
		/// </summary>
		protected int ViewEngineHost;
		protected int InstanceEvents;

		/// <summary>
		/// Sheet indexes of the first and second corners; -1 means no explicit sheet.
		/// </summary>
		protected int RequestContext;
		protected int NextLocalIndex;

		/// <summary>
		/// Absolute-row and absolute-column flags of the first corner; an absolute coordinate is
		/// not shifted by SeatGrid.
		/// </summary>
		protected bool FirstString;
		protected bool WriterBus;

		/// <summary>
		/// Absolute flags of the second corner.
		/// </summary>
		protected bool CbBlock;
		protected bool Thing;

		internal IdMap4(TOneCellValue rangeValue, RealInput parent, int rowCount, int colCount) : base(parent, 0, 0, rowCount, colCount)
		{
			//Fast optimization
			if (rangeValue != null)
			{
				// Only one constant value can be resolved up front, because its text cannot change
				// between calls.
				if (rangeValue.Network == 1 && rangeValue[0].DoAddTask == FormulaValueKind.Constant)
				{
					SimpleFieldSet(rangeValue);
				}
				else
				{
					IsMemory = rangeValue;
				}
			}
		}

		protected void SimpleFieldSet(TOneCellValue rangeValue)
		{

			Emitter cellToken = new Emitter();
			cellToken.FileReader = rangeValue.InternalId;

			rangeValue.TestBitmap(ImageHelper - 1, AutoPk - 1, 0, 0, cellToken);

			TXlsNamedRange range = cellToken.FileReader.GetNamedRange(PartitionKind.FileHandler(cellToken.CopyAborted), -1, cellToken.FileReader.ActiveSheet);
			if(range == null)
			{
				// If the name is not found for the active sheet, sheet index 0 is tried.
				range = cellToken.FileReader.GetNamedRange(PartitionKind.FileHandler(cellToken.CopyAborted), -1, 1 - 1);
			}
			if (range != null)
			{
				NoLock = range.Top;
				Milestone = range.Left;
				ViewEngineHost = range.Bottom;
				InstanceEvents = range.Right;

				// A sheet index is recorded only when the name points at a sheet other than the
				// active one.
				if (range.SheetIndex != cellToken.FileReader.ActiveSheet)
				{
					RequestContext = range.SheetIndex;
					NextLocalIndex = range.SheetIndex;
				}
				else
				{
					RequestContext = -1;
					NextLocalIndex = -1;
				}

				// Named ranges are treated as fully relative.
				FirstString = false;
				WriterBus = false;

				CbBlock = false;
				Thing = false;

				return; //It's a named range.
			}

            string[] s = PartitionKind.FileHandler(cellToken.CopyAborted).Split(TFormulaMessages.TokenChar(TFormulaToken.fmRangeSep));
            if (s == null || s.Length != 2 && s.Length != 1)
            {
                FlxMessages.ThrowException(FlxErr.ErrInvalidRef, PartitionKind.FileHandler(cellToken.CopyAborted));
            }

            TCellAddress first = new TCellAddress(s[0]);

			if (first.Sheet == null || first.Sheet.Length == 0)
			{
				RequestContext = -1;
			}
			else
			{
				RequestContext = rangeValue.InternalId.GetSheetIndex(first.Sheet);
			}
			
            NoLock = first.Row;
			Milestone = first.Col;
			FirstString = first.RowAbsolute;
			WriterBus = first.ColAbsolute;

			// A single address such as "C3" is used for both corners.
			if (s.Length > 1)
			{
				first = new TCellAddress(s[1]);
			}

			if (first.Sheet == null || first.Sheet.Length == 0)
			{
				// The second corner inherits the first corner's sheet when it names none.
				NextLocalIndex = RequestContext;
			}
			else
			{
				NextLocalIndex = rangeValue.InternalId.GetSheetIndex(first.Sheet);
			}
			
            ViewEngineHost = first.Row;
			InstanceEvents = first.Col;
			CbBlock = first.RowAbsolute;
			Thing = first.ColAbsolute;
		}
		protected void SeatGrid(SecondChrome offsets, out int row1, out int col1, out int row2, out int col2)
		{
			if (IsMemory != null) SimpleFieldSet(IsMemory);

			row1 = PropertyChain;
			// A relative coordinate is moved by the offset and then moved further if it lands past
			// the threshold. For example, row 5 with EmailRow 2 becomes 7; if UserBirthday is 6,
			// MaxCacheSize 3 is added, giving 10.
			if (!FirstString)
			{
                row1 = row1 + offsets.EmailRow;
                if (row1 > offsets.UserBirthday) row1 = row1 + offsets.MaxCacheSize;
			}

			row2 = ViewEngineHost;
			if (!CbBlock)
            {
                row2 = row2 + offsets.EmailRow;
                if (row2 > offsets.UserBirthday) row2 = row2 + offsets.MaxCacheSize;
			}

			col1 = CurrentRuleSet;
			if (!WriterBus)
			{
                col1 = col1 + offsets.TopLevels;
                if (col1 > offsets.LessOrEqual) col1 = col1 + offsets.AlphaUpper;
			}

			col2 = InstanceEvents;
			if (!Thing)
			{
                col2 = col2 + offsets.TopLevels;
                if (col2 > offsets.LessOrEqual) col2 = col2 + offsets.AlphaUpper;
			}
		}

		

		protected virtual void Dispose(bool disposing)
		{
			// The kept value is disposed only on an explicit Dispose call.
			if (disposing)
			{
				if (IsMemory != null) IsMemory.Dispose();
                IsMemory = null;
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}

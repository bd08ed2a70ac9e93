/*
 * Holds the types that place an included report's cells into the result sheet and delete single
 * rows of a column span, each applied with a set of row and column offsets. ToolBarItem carries
 * six offsets into every Execute call. CallEmitter stores a position and an insert type, and Index
 * turns that insert type into a TFlxInsertMode. Dispatch orders emitters by row and then by
 * column. LeafFriendCls first inserts blank space one row or column smaller than the included
 * range, then copies column formats and row properties, then copies the cells over. VisualLineText
 * deletes one row of a column span, shifts cells up, and reports the removed row to the context.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Report
{
    internal class ToolBarItem
    {
        internal int IsSubjectAssignable;
        internal int HasCreateService;
        internal int HasIsOk;
        internal int HasGt;
        internal int HasId;
        internal int HasCollectionType;

        /// <summary>
        /// Each argument goes into the field in the same position: row into IsSubjectAssignable,
        /// freeSpaceBeforeRow into HasCreateService, rowsToInsert into HasIsOk,
        /// rowsToInsertAfterLeftKeep into HasGt, rowsToInsertAfter into HasId, and
        /// rowsToInsertAfterToLeaveSpace into HasCollectionType. The Execute methods add
        /// IsSubjectAssignable to rows and HasCreateService to columns. VisualLineText also treats
        /// HasId and HasCollectionType as thresholds past which HasIsOk and HasGt are added.
        /// </summary>
        internal ToolBarItem(int row, int freeSpaceBeforeRow, int rowsToInsert, int rowsToInsertAfterLeftKeep, int rowsToInsertAfter, int rowsToInsertAfterToLeaveSpace)
        {
            IsSubjectAssignable = row;
            HasCreateService = freeSpaceBeforeRow;
            HasIsOk = rowsToInsert;
            HasGt = rowsToInsertAfterLeftKeep;
            HasId = rowsToInsertAfter;
            HasCollectionType = rowsToInsertAfterToLeaveSpace;
        }
    }

    internal abstract class CallEmitter : AbstractType
    {
        /// <summary>
        /// Read only through Index, which maps it to the insert mode that Execute uses.
        /// </summary>
        internal PdbFunction FInsertType;
        protected int Row;
        protected int Col;
        protected int HasException;
        protected int Executor;

        internal abstract void Execute(ExcelFile xls, ToolBarItem properties, PowerSetting ctx);

        internal CallEmitter(PdbFunction insertType, int row, int col, int hasException, int executor)
        {
            FInsertType = insertType;
            Row = row;
            Col = col;
            HasException = hasException;
            Executor = executor;
        }

        /// <summary>
        /// Five insert types map explicitly. Any other value, including one added later, falls back
        /// to ShiftRowDown.
        /// </summary>
        internal TFlxInsertMode Index
        {
            get
            {
                switch (FInsertType)
                {
                    case PdbFunction.TypeUsageCount: return TFlxInsertMode.ShiftColRight;
                    case PdbFunction.InPattern: return TFlxInsertMode.ShiftRangeDown;
                    case PdbFunction.VariableA: return TFlxInsertMode.ShiftRangeRight;
                    case PdbFunction.MockFactory: return TFlxInsertMode.NoneRight;
                    case PdbFunction.RxNull: return TFlxInsertMode.NoneDown;
                    default: return TFlxInsertMode.ShiftRowDown;
                }
            }
        }

        /// <summary>
        /// SetogName and AddCustomName expose Row and Col so that Dispatch can sort emitters by
        /// position.
        /// </summary>
        public int SetogName => Row;

        public int AddCustomName => Col;

    }

    internal class Dispatch : System.Collections.Generic.IComparer<CallEmitter> 
    {
        #region IComparer<CallEmitter> Members

        /// <summary>
        /// A null sorts before any emitter, and two nulls compare equal. Otherwise rows are
        /// compared first and columns only break ties. For example, (3,5) against (3,2) has equal
        /// rows, then 5 against 2 gives a positive result, so (3,2) comes first.
        /// </summary>
        public int Compare(CallEmitter x, CallEmitter y)
        {
            if (x == null)
            {
                if (y == null) return 0;
                return -1;
            }

            if (y == null) return 1;

            if (x.SetogName != y.SetogName)
                return x.SetogName.CompareTo(y.SetogName);

            return x.AddCustomName.CompareTo(y.AddCustomName);
        } 
        #endregion
    }

    internal class LeafFriendCls : CallEmitter
    {
        [Borrower]
        private readonly SpecialPath FInclude;
        private readonly bool PropertiesPages;
        private readonly bool FIncludeRowHeight;

        /// <summary>
        /// The include's IncludePageBreaks value becomes the insert type, so it decides the mode in
        /// Index. Row and col are passed to the base twice.
        /// </summary>
        internal LeafFriendCls(SpecialPath include, int row, int col, bool pageBreaks, bool rowHeight) :
            base(include.IncludePageBreaks, row, col, row, col)
        {
            FInclude = include;
            FIncludeRowHeight = rowHeight;
            PropertiesPages = pageBreaks;
        }

        /// <summary>
        /// Runs the included report again to get a workbook and resolves the named range, with an
        /// empty name meaning the whole used area of the active sheet. It makes room for the range
        /// in the chosen direction, copies formats through SetWrapped, and then copies the cells in
        /// without moving anything further.
        /// </summary>
        internal override void Execute(ExcelFile resultSheet, ToolBarItem properties, PowerSetting ctx)
        {
            //Could reload + clone xls instead of run, but code would have to be organized a little different.
            ExcelFile include = FInclude.Run();

            var incRange = include.GetNamedRange(FInclude.IncludeRange, -1);
            incRange = SpecialPath.ResolveFileNames(FInclude.IncludeRange, include, incRange);

            // The range must exist and must belong to a sheet (SheetIndex of 1 or more) before it
            // can become the active sheet.
            if (incRange == null) FlxMessages.ThrowException(FlxErr.ErrCantFindNamedRange, FInclude.IncludeRange);
            if (incRange.SheetIndex < 1) FlxMessages.ThrowException(FlxErr.ErrInvalidName, FInclude.IncludeRange);
            include.ActiveSheet = incRange.SheetIndex;

            if (Index == TFlxInsertMode.ShiftColRight || Index == TFlxInsertMode.ShiftRangeRight)
            {
                // In horizontal modes the inserted block is one column narrower than the included
                // range, because the last column lands on space already at the target. Columns
                // 3..7 (five columns) give an insert of columns 3..6, which is four columns.
                TXlsCellRange range = new TXlsCellRange(incRange.Top, incRange.Left, incRange.Bottom, incRange.Right - 1);
                if (Index == TFlxInsertMode.ShiftColRight)
                {
                    // ShiftColRight inserts whole columns, so the source span is widened to every
                    // row.
                    range.Top = 1;
                    range.Bottom = FlxConsts.Max_Rows + 1;
                }

                if (incRange.Left <= incRange.Right)
                {
                    // A one-column range needs no new columns. Only ranges wider than one column
                    // insert space and notify the context.
                    if (incRange.Left < incRange.Right)
                    {
                        int left = Row + properties.IsSubjectAssignable;
                        // Whole-column inserts start at row 1 whatever the target row is.
                        if (Index == TFlxInsertMode.ShiftColRight) left = 1;
                        resultSheet.InsertAndCopyRange(range, left, Col + properties.HasCreateService, 1, Index, TRangeCopyMode.None);
                        if (FInclude.FCtx != null)
                        {
                            // Passes the include context the number of inserted columns, the
                            // affected row span and the row offset. ConfirmSend keeps a running
                            // total of inserted columns.
                            FInclude.FCtx.AcquireReader(range.ColCount, Row + properties.IsSubjectAssignable, Row + properties.IsSubjectAssignable + range.RowCount - 1, properties.IsSubjectAssignable);
                            FInclude.FCtx.ConfirmSend += range.ColCount;
                        }
                    }
                }
                // Formats and row properties are applied before the cell copy, which then lands on
                // the prepared area.
                SetWrapped(resultSheet, properties, include, incRange);
                if (incRange.Left <= incRange.Right) resultSheet.InsertAndCopyRange(incRange, Row + properties.IsSubjectAssignable, Col + properties.HasCreateService, 1, TFlxInsertMode.NoneRight, TRangeCopyMode.AllIncludingDontMoveAndSizeObjects, include, include.ActiveSheet);
            }
            else
            {
                // The vertical case mirrors the horizontal one: the block is one row shorter than
                // the range, and ShiftRowDown widens it to every column.
                TXlsCellRange range = new TXlsCellRange(incRange.Top, incRange.Left, incRange.Bottom - 1, incRange.Right);
                if (Index == TFlxInsertMode.ShiftRowDown)
                {
                    range.Left = 1;
                    range.Right = FlxConsts.Max_Columns + 1;
                }

                if (incRange.Top <= incRange.Bottom)
                {
                    if (incRange.Top < incRange.Bottom)
                    {
                        int top = Col + properties.HasCreateService;
                        if (Index == TFlxInsertMode.ShiftRowDown) top = 1;
                        resultSheet.InsertAndCopyRange(range, Row + properties.IsSubjectAssignable, top, 1, Index, TRangeCopyMode.None);
                        if (FInclude.FCtx != null)
                        {
                            // Reports the inserted row count, the target column span and the
                            // column offset. PerfServer accumulates inserted rows, and
                            // VisualLineText decrements it.
                            FInclude.FCtx.StateFormatter(range.RowCount, Col + properties.HasCreateService, Col + properties.HasCreateService + range.ColCount - 1, properties.HasCreateService);
                            FInclude.FCtx.PerfServer += range.RowCount;
                        }
                    }
                }
                SetWrapped(resultSheet, properties, include, incRange);
                // Besides needing a non-inverted range, the vertical copy also requires Top and
                // Left to be at least 1.
                if (incRange.Top <= incRange.Bottom && incRange.Left <= incRange.Right && incRange.Top > 0 && incRange.Left > 0) resultSheet.InsertAndCopyRange(incRange, Row + properties.IsSubjectAssignable, Col + properties.HasCreateService, 1, TFlxInsertMode.NoneDown, TRangeCopyMode.AllIncludingDontMoveAndSizeObjects, include, include.ActiveSheet);
            }
        }

        /// <summary>
        /// Column formats are copied when FIncludeRowHeight is set, or when a ShiftColRight insert
        /// does not cover the full height. Row height, options, format and keep-together settings
        /// are copied when PropertiesPages is set, or when a ShiftRowDown insert does not cover the
        /// full width.
        /// </summary>
        private void SetWrapped(ExcelFile result, ToolBarItem properties, ExcelFile include, TXlsCellRange incRange)
        {
            if (FIncludeRowHeight || (Index == TFlxInsertMode.ShiftColRight && (incRange.Top > 1 || incRange.Bottom < FlxConsts.Max_Rows +1)))
            {
                result.CopyColFormats(include, include.ActiveSheet, incRange.Left, Col + properties.HasCreateService, incRange.ColCount);
            }

            if (PropertiesPages || (Index == TFlxInsertMode.ShiftRowDown && (incRange.Left > 1 || incRange.Right < FlxConsts.Max_Columns + 1)))
            {
                // Every included row is covered, including the last one that reuses existing space.
                for (int i = incRange.Top; i <= incRange.Bottom; i++)
                {
                    if (!include.IsEmptyRow(i))
                    {
                        // Maps a source row to a result row. With Top 4, Row 10 and offset 2,
                        // source row 4 goes to 12 and source row 5 goes to 13.
                        int row = i - incRange.Top + Row + properties.IsSubjectAssignable;
                        result.SetRowHeight(row, include.GetRowHeight(i));
                        result.SetRowOptions(row, include.GetRowOptions(i));
                        var rFormat = include.GetRowFormat(i);
                            if (rFormat >= 0)
                            {
                            // The row format is read from the include and added to the result's
                            // format list, and the index AddFormat returns is used for the row.
                            var r = include.GetFormat(rFormat);
                            r.LinkedStyle.AutomaticChoose = false;
                            result.SetRowFormat(row, result.AddFormat(r));
                            }
                        // The last allowed row is skipped so that row + 1 never goes past
                        // Max_Rows.
                        if (row + 1 <= FlxConsts.Max_Rows) result.KeepRowsTogether(row, row + 1, include.GetKeepRowsTogether(i), true);
                    }
                }
            }
        }
    }

    internal class VisualLineText : CallEmitter
    {
        internal int ColTo;
        private readonly bool DontMove;

        
        /// <summary>
        /// The InPattern type makes Index return ShiftRangeDown. DontMove is set when the span runs
        /// from column 1 or less through MaxColCount, and then the deletion always covers every
        /// column.
        /// </summary>
        internal VisualLineText(int row, int col, int colTo, int originalCol) : base(PdbFunction.InPattern, row, col, row, originalCol)
        {
            ColTo = colTo;
            DontMove = col <= 1 && colTo >= FlxConsts.MaxColCount;
        }

        internal override void Execute(ExcelFile xls, ToolBarItem properties, PowerSetting ctx)
        {
            // Rows past HasId get HasIsOk more rows on top of the base offset. Row 5 with offset 2
            // gives 7, and if HasId is 6 and HasIsOk is 3 it becomes 10.
            int rowFrom = Row;
            rowFrom += properties.IsSubjectAssignable;
            if (rowFrom > properties.HasId) rowFrom += properties.HasIsOk;

            int colFrom = Col;
            colFrom += properties.HasCreateService;
            if (colFrom > properties.HasCollectionType) colFrom += properties.HasGt;

            int colTo = ColTo;
            colTo += properties.HasCreateService;
            if (colTo > properties.HasCollectionType) colTo += properties.HasGt;
            // Out-of-range ends are clamped to the sheet limits after the offsets are applied.
            if (DontMove || colFrom < 1) colFrom = 1;
            if (DontMove || colTo > FlxConsts.MaxColCount) colTo = FlxConsts.MaxColCount;

            // Only the one row in the column span is removed, and cells below move up within those
            // columns.
            xls.DeleteRange(new TXlsCellRange(rowFrom, colFrom, rowFrom, colTo), TFlxInsertMode.ShiftRangeDown);
            // Reports a row count of -1 to the context, using columns shifted by HasCreateService
            // only. PerfServer is decremented to balance the increments made on insertion.
            ctx.StateFormatter(-1, Col + properties.HasCreateService, ColTo + properties.HasCreateService, properties.HasCreateService);
            ctx.PerfServer--;
        }
    }
}

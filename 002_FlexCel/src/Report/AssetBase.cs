/*
 * Copies a named range from the workbook that the PropertyTable returns into the report, after
 * first making room for it. TestTryCatch resolves the range and inserts blank cells one column or
 * row fewer than the range at the destination. It then lets the MockRealm tracker record that
 * growth, copies column formats or row settings through BeforeStart, and finally copies the whole
 * range, objects included, over the prepared space. The inherited Values insert mode chooses
 * between the right-shifting branch and the downward branch. Destination coordinates are
 * HasMethods and EndLine plus the InsertMessage offsets.
 */
using FlexCel.Core;

namespace FlexCel.Report
{
    internal class AssetBase : WriterChain
    {
        private PropertyTable Medium;
        /// <summary>
        /// When true, BeforeStart copies column formats whatever the insert mode is.
        /// </summary>
        private bool ReqArity;
        /// <summary>
        /// When true, BeforeStart copies row heights, options, formats and keep-together settings
        /// whatever the insert mode is.
        /// </summary>
        private bool CloseTypes;
        internal AssetBase(PropertyTable MoveLayerUp, int LowerCase, int PressAnyKey, bool Producers, bool ResponseFlag)
            : base(MoveLayerUp.InternalHttpIp, LowerCase, PressAnyKey)
        {
            Medium = MoveLayerUp;
            CloseTypes = Producers;
            ReqArity = ResponseFlag;
        }

        internal override void TestTryCatch(ExcelFile RequestedScope, InsertMessage RouteParam, MockRealm DependencyType)
        {
            ExcelFile AllVariables = Medium.Run();
            TXlsNamedRange SourceRange = AllVariables.GetNamedRange(Medium.AsyncState, -1);
            // The lookup result goes through ParseBuffer together with the name. A null outcome
            // throws ErrCantFindNamedRange, and a SheetIndex below 1 throws ErrInvalidName.
            SourceRange = PropertyTable.ParseBuffer(Medium.AsyncState, AllVariables, SourceRange);
            if (SourceRange == null) FlxMessages.ThrowException(FlxErr.ErrCantFindNamedRange, Medium.AsyncState);
            if ((SourceRange.SheetIndex) < 1) FlxMessages.ThrowException(FlxErr.ErrInvalidName, Medium.AsyncState);

            // BeforeStart and the final copy both read from AllVariables.ActiveSheet, so it must
            // point at the range's sheet first.
            AllVariables.ActiveSheet = SourceRange.SheetIndex;

            if (Values == TFlxInsertMode.ShiftColRight || Values == TFlxInsertMode.ShiftRangeRight)
            {
                // This range is one column narrower than the source. For columns 3 to 5 it covers
                // columns 3 and 4, so two columns are inserted, and the later three-column copy
                // fills the destination column plus the two new ones. ShiftColRight widens it to
                // whole columns.
                TXlsCellRange CCaster = new TXlsCellRange(SourceRange.Top, SourceRange.Left, SourceRange.Bottom, SourceRange.Right - 1);
                if (Values == TFlxInsertMode.ShiftColRight)
                {
                    CCaster.Top = 1;
                    CCaster.Bottom = FlxConsts.Max_Rows + 1;
                }

                // Space is inserted only when the range spans two or more columns; a single-column
                // range needs none.
                if (SourceRange.Left <= SourceRange.Right && SourceRange.Left < SourceRange.Right)
                {
                    int DestRow = HasMethods + RouteParam.Ambiguous;
                    // Whole-column inserts start at row 1.
                    if (Values == TFlxInsertMode.ShiftColRight) DestRow = 1;

                    RequestedScope.InsertAndCopyRange(
                        CCaster, 
                        DestRow,
                        EndLine + RouteParam.ForceOneLine, 
                        1,
                        Values,
                        TRangeCopyMode.None);

                    if (DependencyType != null)
                    {
                        // The tracker is told how many columns were added and over which
                        // destination rows, and BodyRole then grows by the same count.
                        DependencyType.Inflate(CCaster.ColCount, HasMethods + RouteParam.Ambiguous, HasMethods + RouteParam.Ambiguous + CCaster.RowCount, RouteParam.Ambiguous);
                        DependencyType.BodyRole = DependencyType.BodyRole + CCaster.ColCount;
                    }
                }

                // This runs after the blank insertion and before the content copy, so the
                // destination rows and columns already exist.
                BeforeStart(RequestedScope, RouteParam, AllVariables, SourceRange);

                // NoneRight shifts nothing because the space was made above; the copy mode brings
                // objects along with the cells from the source sheet.
                if (SourceRange.Left <= SourceRange.Right)
                    RequestedScope.InsertAndCopyRange(
                        (TXlsCellRange)SourceRange, 
                        HasMethods + RouteParam.Ambiguous, 
                        EndLine + RouteParam.ForceOneLine, 
                        1, 
                        TFlxInsertMode.NoneRight,
                        TRangeCopyMode.AllIncludingDontMoveAndSizeObjects,
                        AllVariables, 
                        AllVariables.ActiveSheet);
            }
            else //down
            {
                // This mirrors the right branch with rows: the range is one row shorter, so rows 5
                // to 8 insert three rows. ShiftRowDown widens it to whole rows.
                TXlsCellRange CCaster = new TXlsCellRange(SourceRange.Top, SourceRange.Left, SourceRange.Bottom - 1, SourceRange.Right);
                if (Values == TFlxInsertMode.ShiftRowDown)
                {
                    CCaster.Left = 1;
                    CCaster.Right = FlxConsts.Max_Columns + 1;
                }

                if (SourceRange.Top <= SourceRange.Bottom && SourceRange.Top < SourceRange.Bottom)
                {
                    int DestCol = EndLine + RouteParam.ForceOneLine;
                    // Whole-row inserts start at column 1.
                    if (Values == TFlxInsertMode.ShiftRowDown) DestCol = 1;

                    RequestedScope.InsertAndCopyRange(
                        CCaster,
                        HasMethods + RouteParam.Ambiguous, 
                        DestCol, 
                        1,
                        Values,
                        TRangeCopyMode.None);

                    if (DependencyType != null)
                    {
                        DependencyType.SetupDocuments(CCaster.RowCount, EndLine + RouteParam.ForceOneLine, EndLine + RouteParam.ForceOneLine + CCaster.ColCount, RouteParam.ForceOneLine);
                        DependencyType.FrameFunc = DependencyType.FrameFunc + CCaster.RowCount;
                    }
                }

                BeforeStart(RequestedScope, RouteParam, AllVariables, SourceRange);

                // Unlike the right branch, this copy also requires Top and Left to be positive.
                if (SourceRange.Top <= SourceRange.Bottom && SourceRange.Left <= SourceRange.Right && SourceRange.Top > 0 && SourceRange.Left > 0)
                    RequestedScope.InsertAndCopyRange(
                        (TXlsCellRange)SourceRange, 
                        HasMethods + RouteParam.Ambiguous, 
                        EndLine + RouteParam.ForceOneLine, 
                        1, 
                        TFlxInsertMode.NoneDown,
                        TRangeCopyMode.AllIncludingDontMoveAndSizeObjects,
                        AllVariables, 
                        AllVariables.ActiveSheet);
            }
        }

        /// <summary>
        /// Copies sheet-level formatting: column formats from source column Left onward into the
        /// destination column, and per-row settings for each non-empty source row.
        /// </summary>
        private void BeforeStart(ExcelFile MinVersion, InsertMessage NumberToLimit, ExcelFile AutoIndexId, TXlsCellRange CompensateId)
        {
            // Column formats are copied when ReqArity is set, or for whole-column shifts whose
            // source range does not cover every row.
            if (ReqArity ||
                Values == TFlxInsertMode.ShiftColRight && (CompensateId.Top > 1 || CompensateId.Bottom < FlxConsts.Max_Rows + 1))
            {
                MinVersion.CopyColFormats(AutoIndexId, AutoIndexId.ActiveSheet, CompensateId.Left, EndLine + NumberToLimit.ForceOneLine, CompensateId.ColCount);
            }

            if (CloseTypes ||
                Values == TFlxInsertMode.ShiftRowDown && (CompensateId.Left > 1 || CompensateId.Right < FlxConsts.Max_Columns + 1))
            {
                // The upper bound is inclusive, so the range's last row has its row settings copied
                // too.
                for (int Row = CompensateId.Top; Row <= CompensateId.Bottom; Row++)
                {
                    if (!AutoIndexId.IsEmptyRow(Row))
                    {
                        // Maps a source row to its destination. With Top 5, HasMethods 10 and
                        // Ambiguous 2, row 5 goes to 12 and row 7 to 14.
                        int DestRow = Row - CompensateId.Top + HasMethods + NumberToLimit.Ambiguous;

                        MinVersion.SetRowHeight(DestRow, AutoIndexId.GetRowHeight(Row));
                        MinVersion.SetRowOptions(DestRow, AutoIndexId.GetRowOptions(Row));
                        int RowXF = AutoIndexId.GetRowFormat(Row);
                        if (RowXF >= 0)
                        {
                            TFlxFormat RowFmt = AutoIndexId.GetFormat(RowXF);
                            // AutomaticChoose is cleared on the copied style, and the row then
                            // gets the index AddFormat returns in the destination file, not the
                            // source index.
                            RowFmt.LinkedStyle.AutomaticChoose = false;
                            MinVersion.SetRowFormat(DestRow, MinVersion.AddFormat(RowFmt));
                        }

                        // Keep-together links a row with the next one, so a destination row at
                        // Max_Rows is skipped.
                        if (DestRow + 1 <= FlxConsts.Max_Rows)
                        {
                            MinVersion.KeepRowsTogether(DestRow, DestRow + 1, AutoIndexId.GetKeepRowsTogether(Row), true);
                        }
                    }
                }
            }
        }

    }
}

using System;
using System.Text;
using System.Runtime.InteropServices;
using System.IO;
using System.Runtime.CompilerServices;
using FlexCel.Core;
using FlexCel.Render;

namespace FlexCel.XlsAdapter
{
    /// <summary>
    /// An Xls File.
    /// </summary>
    public partial class XlsFile : ExcelFile
    {
        /// <summary>
        /// Inserts and copies multiple sheets at once. This method is faster than InsertAndCopyRange and preserves all high fidelity objects. CopyRange objects are not sent.
        /// </summary>
        /// <param name="copyFrom">First sheet to copy from (1 based)</param>
        /// <param name="insertBefore">Position where to insert the sheets.</param>
        /// <param name="aSheetCount">Number of copies of the worksheet to create.</param>
        /// <param name="sourceWorkbook">Source ExcelFile where to copy the values from. Null to copy inside the current workbook. This file can be a different type (i.e you can use this to create a .xlsx from a .xls.)</param>
        public override void InsertAndCopySheets(int copyFrom, int insertBefore, int aSheetCount, ExcelFile sourceWorkbook)
        {
            Logical3();

            // Copying from this same workbook is handled as a null source, so the faster
            // single-call path below is used.
            if (sourceWorkbook == this) sourceWorkbook = null;

            // With a source workbook the index is checked against that workbook's sheet count, not
            // this one's.
            if (sourceWorkbook == null) EnumValueName(copyFrom, 0, SheetCount, FlxParam.SheetFrom);
            else EnumValueName(copyFrom, 1, sourceWorkbook.SheetCount, FlxParam.SheetFrom);
            EnumValueName(insertBefore, 1, SheetCount + 1, FlxParam.SheetDest); //insert before can be SheetCount + 1 so it is appended to the end.
            // Keeps the total sheet count at or below 65531 after the copies are added.
            EnumValueName(aSheetCount, 1, 65531 - SheetCount, FlxParam.SheetCount);
            NeedsRecalc = true;

            if (sourceWorkbook == null)
            {
                // Inside one workbook all copies are made by a single call, with 0-based source
                // and destination indexes.
                HttpPortCmd.ForSourceType(true, copyFrom - 1, insertBefore - 1, aSheetCount, TryReadNull(sourceWorkbook), null);
                // Assigning ActiveSheet to itself refreshes the cached state after the sheet list
                // changed.
                ActiveSheet = ActiveSheet;

            }
            else
            {
                XlsFile source = sourceWorkbook as XlsFile;


                for (int i = 0; i < aSheetCount; i++)
                {

                    // From another workbook the copies are made one at a time: an empty sheet is
                    // inserted, then filled below while it is the active sheet.
                    HttpPortCmd.ForSourceType(false, -1, insertBefore - 1 + i, 1, TryReadNull(source), null);

                    int activeSheetBackup = ActiveSheet;

                    try
                    {
                        // The new sheet must be active because the names, sheet data and range
                        // copy below all act on the active sheet; the finally block puts the old
                        // active sheet back even if a copy fails.
                        ActiveSheet = insertBefore + i;

                        TCopyContext names = GetAllNames(copyFrom, source);
                        HttpPortCmd.Globals.Names.Because((copyFrom - 1), insertBefore - 1 + i, 1, names, false);
                        if (source != null)
                        {
                            // Sheet-level data is rebuilt from the name mapping before the range
                            // copy, so the copied cells land on a sheet that already has the
                            // source settings.
                            HttpPortCmd.Sheets[ActiveSheet - 1] = TWorkbook.RemoveBuffer2(names);
                            UsingClauses = HttpPortCmd.Sheets[ActiveSheet - 1];
                            FilterMessages(source.HttpPortCmd, copyFrom - 1);
                        }
                        InsertAndCopyRange(TXlsCellRange.FullRange(), 1, 1, 1, TFlxInsertMode.NoneDown, TRangeCopyMode.AllIncludingDontMoveAndSizeObjects, sourceWorkbook, copyFrom);

                    }
                    finally
                    {
                        ActiveSheet = activeSheetBackup;
                    }
                }
            }
        }

        /// <summary>
        /// The active sheet was just copied from sheet (0-based) of the workbook source: its entry in the sheet
        /// list takes the options of that sheet's entry there, the kind of sheet (which must match the kind of the
        /// copy, as the copy is a sheet of the source's kind) and the visibility, as a copy inside one workbook
        /// takes them (TWorkbook.ForSourceType). The entry was made for a new worksheet.
        /// </summary>
        private void FilterMessages(TWorkbook source, int sheet)
        {
            HttpPortCmd.Globals.SheetList.Items[ActiveSheet - 1].RetryNoSubject = source.Globals.BuildException(sheet);
        }

        private TCopyContext GetAllNames(int currSheetOneBased, XlsFile currXF)
        {
            // With a null source the names are mapped inside this workbook and no source sheet
            // list is passed.
            XlsFile src = currXF ?? this;
            TSheet src2 = currXF == null ? null : currXF.HttpPortCmd.Sheets[currSheetOneBased - 1];
            return new TCopyContext(currSheetOneBased - 1, currSheetOneBased - 1, ActiveSheet - 1, src.HttpPortCmd.Globals, HttpPortCmd.Globals, src2, HttpPortCmd.Sheets[ActiveSheet - 1], SemiAbsoluteReferences);
        }

        /// <summary>
        /// Returns null for a null source or for any ExcelFile that is not an XlsFile, so other
        /// file types are copied without that object.
        /// </summary>
        private static TWorkbook TryReadNull(ExcelFile x)
        {
            XlsFile xx = x as XlsFile;
            if (xx == null) return null;
            return xx.f0f2b3cb5d56b49dfab76e9dcddbd9da3;
        }



        /// <summary>
        /// Inserts and copies multiple sheets at once. This method is faster than InsertAndCopyRange and preserves all high fidelity objects. CopyRange objects are not sent.
        /// </summary>
        /// <param name="copyFrom">Sheets to copy (1 based)</param>
        /// <param name="insertBefore">Position where to insert the sheets.</param>
        /// <param name="sourceWorkbook">Source where the sheets will be copied from. Can't be nil.</param>
        public override void InsertAndCopySheets(int[] copyFrom, int insertBefore, ExcelFile sourceWorkbook)
        {
            Logical3();

            // This overload needs a separate source workbook; copying from itself is rejected
            // rather than turned into null as in the other overload.
            if (sourceWorkbook == this || sourceWorkbook == null) FlxMessages.ThrowException(FlxErr.ErrWorkbookNull);
            // An empty or null list does nothing, and no further arguments are checked.
            if (copyFrom == null || copyFrom.Length == 0) return;
            for (int i = 0; i < copyFrom.Length; i++)
                EnumValueName(copyFrom[i], 1, sourceWorkbook.SheetCount, FlxParam.SheetFrom);
            EnumValueName(insertBefore, 1, SheetCount + 1, FlxParam.SheetDest); // insert before can be SheetCount + 1 so it is appended to the end.
            // The check is made on the total sheet count after the copies, not on the number of
            // copies alone.
            EnumValueName(copyFrom.Length + SheetCount, 1, FlxConsts.Max_Columns + 1, FlxParam.SheetCount);
            NeedsRecalc = true;

            XlsFile source = sourceWorkbook as XlsFile;
            int activeSheetBackup = ActiveSheet;
            // Reading sheet names changes the source's active sheet, so it is saved here and
            // restored in the finally block together with this workbook's.
            int activeSheetSourceBackup = sourceWorkbook.ActiveSheet;

            try
            {
                const string minPossibleSheetName = "#&#&__#$$$$$_"; //This will be a valid unique sheet name while renaming

                for (int i = 0; i < copyFrom.Length; i++)
                {

                    HttpPortCmd.ForSourceType(false, -1, insertBefore - 1 + i, 1, TryReadNull(source), null);

                    //We need to avoid duplicate sheets while renaming.
                    ActiveSheet = insertBefore + i;

                    // The loop index makes each placeholder name different, so the new sheets
                    // never share a name with each other.
                    SheetName = minPossibleSheetName + FlexCel.Core.ReactiveList.ValueToText(i);
                }

                //We need to avoid duplicate sheets while renaming. This is why we needed two loops.
                for (int i = 0; i < copyFrom.Length; i++)
                {
                    ActiveSheet = insertBefore + i;
                    // The source sheet is made active only to read its name.
                    sourceWorkbook.ActiveSheet = copyFrom[i];
                    SheetName = sourceWorkbook.SheetName;
                }


                // Data is copied only after every sheet has its final name, so references built
                // from the name mapping see the final names.
                for (int i = 0; i < copyFrom.Length; i++)
                {
                    ActiveSheet = insertBefore + i;
                    TCopyContext allNames = GetAllNames(copyFrom[i], source);
                    HttpPortCmd.Globals.Names.Because((copyFrom[i] - 1), insertBefore - 1 + i, 1, allNames, false);

                    if (source != null)
                    {
                        HttpPortCmd.Sheets[ActiveSheet - 1] = TWorkbook.RemoveBuffer2(allNames);
                        UsingClauses = HttpPortCmd.Sheets[ActiveSheet - 1];
                        FilterMessages(source.HttpPortCmd, (copyFrom[i] - 1));
                    }

                    InsertAndCopyRange(TXlsCellRange.FullRange(), 1, 1, 1, TFlxInsertMode.NoneDown, TRangeCopyMode.AllIncludingDontMoveAndSizeObjects, sourceWorkbook, copyFrom[i]);

                }

            }
            finally
            {
                sourceWorkbook.ActiveSheet = activeSheetSourceBackup;
                ActiveSheet = activeSheetBackup;
            }
        }


        /// <summary>
        /// Clears the active sheet (rows, cells, retaining formats on empty cells) without deleting comments.
        /// </summary>
        public override void ClearSheet()
        {
            Logical3();
            NeedsRecalc = true;
            // The active sheet's entry is replaced by a new object built from the current sheet,
            // and the cached sheet is pointed at it.
            HttpPortCmd.Sheets[ActiveSheet - 1] = y589299e8740f4eb087f4d45060c5e1dd.CheckRethrow();
            UsingClauses = HttpPortCmd.Sheets[NugetFile - 1];
        }

        /// <summary>
        /// Deletes a sheet from a workbook.
        /// </summary>
        /// <param name="aSheet">Number of the first sheet to delete (1 based)</param>
        /// <param name="aSheetCount">Sheets to delete.</param>
        public override void DeleteSheet(int aSheet, int aSheetCount)
        {
            Logical3();

            InsertEntity(aSheet);
            // A count of zero returns after the sheet index check but before the range checks.
            if (aSheetCount == 0) return;
            if (aSheetCount > SheetCount - aSheet + 1) XlsMessages.ThrowException(XlsErr.DeletingTooManySheets, aSheet, aSheet + aSheetCount - 1, SheetCount);
            EnumValueName(aSheetCount, 0, SheetCount - aSheet + 1, FlxParam.SheetCount);
            // At least one sheet must remain after the delete.
            if (SheetCount <= aSheetCount || SheetCount < 0) XlsMessages.ThrowException(XlsErr.ErrNoSheetVisible);

            NeedsRecalc = true;

            // Counts how many deleted sheets lie before the active sheet, so the same sheet can
            // stay active. Example: with sheet 5 active, deleting 2 sheets from sheet 2 gives
            // min(3, 2) = 2 and sheet 3 becomes active, the old sheet 5. If the active sheet is
            // itself deleted the value is 0 or less and no shift is made.
            int visiblesBefore = Math.Min(NugetFile - aSheet, aSheetCount);
            HttpPortCmd.CSharpName(aSheet - 1, aSheetCount);

            if (visiblesBefore > 0)
            {
                int newValue = NugetFile - visiblesBefore;
                if (newValue > SheetCount) ActiveSheet = SheetCount;
                else if (newValue < 1) ActiveSheet = 1;
                else ActiveSheet = newValue;
            }
            // After the delete the active index may point past the last sheet; it is moved onto
            // the last one and the early return skips the refresh below, since setting ActiveSheet
            // has already done it.
            if (NugetFile > SheetCount)
            {
                ActiveSheet = SheetCount;
                return;
            }
            // Refreshes the cached sheet, which still points at the old list entry after sheets
            // were removed.
            UsingClauses = HttpPortCmd.Sheets[NugetFile - 1];
        }


        /// <summary>
        /// True if the workbook has RightToLeft, False if it has Left To Right direction.
        /// </summary>
        public override bool SheetIsRightToLeft
        {
            get { return (SheetOptions & TSheetOptions.RightToLeft) == TSheetOptions.RightToLeft; }
            set
            {
                if (value)
                {
                    SheetOptions = SheetOptions | TSheetOptions.RightToLeft;
                }
                else
                {
                    SheetOptions = SheetOptions & ~TSheetOptions.RightToLeft;
                }
            }
        }

        /// <summary>
        /// True if grid lines are shown in the worksheet
        /// </summary>
        public override bool ShowGridLines
        {
            get
            {
                Logical3();
                return b93b9a110092b4710860ac753e81834db.NicknameRow.ShowGridLines;
            }
            set
            {
                Logical3();
                b93b9a110092b4710860ac753e81834db.NicknameRow.ShowGridLines = value;
            }
        }

        /// <summary>
        /// True if row and col heading are shown in the worksheet
        /// </summary>
        public override bool ShowGridHeadings
        {
            get
            {
                Logical3();
                return b93b9a110092b4710860ac753e81834db.NicknameRow.ShowGridHeadings;
            }
            set
            {
                Logical3();
                b93b9a110092b4710860ac753e81834db.NicknameRow.ShowGridHeadings = value;
            }
        }

        /// <summary>
        /// True if formulas are shown in the worksheet instead of their results.
        /// </summary>
        public override bool ShowFormulaText
        {
            get
            {
                Logical3();
                return b93b9a110092b4710860ac753e81834db.NicknameRow.ShowFormulaText;
            }
            set
            {
                Logical3();
                b93b9a110092b4710860ac753e81834db.NicknameRow.ShowFormulaText = value;
            }
        }

        /// <summary>
        /// The grid lines color of the worksheet
        /// </summary>
        public override TExcelColor GridLinesColor
        {
            get
            {
                Logical3();
                return b93b9a110092b4710860ac753e81834db.NicknameRow.IsNotDynamic(this);
            }
            set
            {
                Logical3();
                b93b9a110092b4710860ac753e81834db.NicknameRow.Sentiment(value);
            }
        }

        /// <summary>
        /// If true it will avoid showing values in cells with value of zero.
        /// </summary>
        public override bool HideZeroValues
        {
            get
            {
                // With no sheet loaded the getter returns false instead of failing; the setter has
                // no such check.
                if (y589299e8740f4eb087f4d45060c5e1dd == null) return false;
                return b93b9a110092b4710860ac753e81834db.NicknameRow.HideZeroValues;
            }
            set
            {
                b93b9a110092b4710860ac753e81834db.NicknameRow.HideZeroValues = value;
            }
        }

        /// <summary>
        /// Returns if a sheet has been selected
        /// </summary>
        /// <param name="sheetIndex">The index of the sheet (1 based).</param>
        /// <returns>True if the sheet is selected.</returns>
        public override bool GetSheetSelected(int sheetIndex)
        {
            InsertEntity(sheetIndex);
            // Selection is kept per window, so the same sheet can be selected in one window and
            // not in another.
            return (HttpPortCmd.Sheets[sheetIndex - 1]).DoEscapeTest(ActiveWindow - 1);
        }

        /// <summary>
        /// Changes the selection status of the given sheet.
        /// </summary>
        /// <param name="sheetIndex">The index of the sheet (1 based).</param>
        /// <param name="selected">True for 'selecting' a sheet, false to 'unselect it'.</param>
        public override void SetSheetSelected(int sheetIndex, bool selected)
        {
            InsertEntity(sheetIndex);
            (HttpPortCmd.Sheets[sheetIndex - 1]).FromStringTest(ActiveWindow - 1, selected);
        }

        /// <summary>
        /// Gets the type of the current sheet.
        /// </summary>
        public override TSheetType SheetType
        {
            get
            {
                Logical3();
                return HttpPortCmd.ListBlobs(NugetFile - 1);
            }
        }

        /// <summary>
        /// Gets the type of a sheet.
        /// </summary>
        /// <param name="sheet">Sheet index in the form (1 based).</param>
        public override TSheetType GetSheetType(int sheet)
        {
            return HttpPortCmd.ListBlobs(sheet - 1);

        }

        /// <summary>
        /// Sheet Options for the active worksheet.
        /// </summary>
        public override TSheetOptions SheetOptions
        {
            get
            {
                Logical3();
                return b93b9a110092b4710860ac753e81834db.NicknameRow.SheetOptions;
            }
            set
            {
                Logical3();
                b93b9a110092b4710860ac753e81834db.NicknameRow.SheetOptions = value;
            }
        }

        /// <summary>
        /// Window options for the active window.
        /// </summary>
        public override TSheetWindowOptions SheetWindowOptions
        {
            get
            {
                CreateEventA();
                // The window index must lie in 1..number of windows before the 0-based lookup.
                EnumValueName(DockBarRight, 1, HttpPortCmd.Globals.ClauseHandlers.Length, FlxParam.Window);
                return HttpPortCmd.Globals.ApplyToAll(DockBarRight - 1);
            }
            set
            {
                CreateEventA();
                EnumValueName(DockBarRight, 1, HttpPortCmd.Globals.ClauseHandlers.Length, FlxParam.Window);
                HttpPortCmd.Globals.IntFromYaml(DockBarRight - 1, value);
            }
        }
        /// <summary>
        ///  True if the horizontal page break exists.
        /// </summary>
        /// <param name="row">Row where the pagebreak is. 1 Based.</param>
        /// <returns>True if a pagebreak exist after that row.</returns>
        public override bool HasHPageBreak(int row)
        {
            Logical3();
            Test1x0x0(row, 1);

            return y589299e8740f4eb087f4d45060c5e1dd.DefaultUser.Dialog.TransferTo(row);
        }

        /// <summary>
        ///  True if a vertical page break exists.
        /// </summary>
        /// <param name="col">Column where the pagebreak is. 1 Based.</param>
        /// <returns>True if a pagebreak exist after that col.</returns>
        public override bool HasVPageBreak(int col)
        {
            Logical3();

            Test1x0x0(1, col);

            return y589299e8740f4eb087f4d45060c5e1dd.DefaultUser.UserGuid.GetAclImpl(col);
        }

        /// <summary>
        /// Number of horizontal page breaks in the current sheet.
        /// </summary>
        public override int HPageBreakCount
        {
            get
            {
                Logical3();
                return y589299e8740f4eb087f4d45060c5e1dd.DefaultUser.Dialog.InsertObject();
            }
        }

        /// <summary>
        /// Number of vertical page breaks in the current sheet.
        /// </summary>
        public override int VPageBreakCount
        {
            get
            {
                Logical3();
                return y589299e8740f4eb087f4d45060c5e1dd.DefaultUser.UserGuid.InsertObject();
            }
        }

        /// <summary>
        /// Inserts a new horizontal page break on the given row.
        /// </summary>
        /// <param name="row">Row where to put the new page break.</param>
        /// <param name="aGoesAfter">If true, break will be after the given row, before otherwise.</param>
        public override void InsertHPageBreak(int row, bool aGoesAfter)
        {
            Logical3();
            Test1x0x0(row, 1);
            y589299e8740f4eb087f4d45060c5e1dd.DefaultUser.Dialog.Nominate(row, aGoesAfter);
        }

        /// <summary>
        /// Inserts a new vertical page break on the given column.
        /// </summary>
        /// <param name="col">Column where to put the new page break.</param>
        /// <param name="aGoesAfter">If true, break will be after the given column, Before otherwise.</param>
        public override void InsertVPageBreak(int col, bool aGoesAfter)
        {
            Logical3();
            Test1x0x0(1, col);
            y589299e8740f4eb087f4d45060c5e1dd.DefaultUser.UserGuid.ToTimeSpan(col, aGoesAfter);
        }

        /// <summary>
        /// Deletes the horizontal page break at the given row if it exists.
        /// </summary>
        /// <param name="row">Row where the page break is.</param>
        public override void DeleteHPageBreak(int row)
        {
            Logical3();
            Test1x0x0(row, 1);
            y589299e8740f4eb087f4d45060c5e1dd.DefaultUser.Dialog.CreateSettings(row);
        }

        /// <summary>
        /// Deletes the vertical page break at the given col if it exists.
        /// </summary>
        /// <param name="col">Column where the page break is.</param>
        public override void DeleteVPageBreak(int col)
        {
            Logical3();
            Test1x0x0(1, col);
            y589299e8740f4eb087f4d45060c5e1dd.DefaultUser.UserGuid.ThenContains(col);
        }

        /// <summary>
        /// Removes all page breaks in the current sheet.
        /// </summary>
        public override void ClearPageBreaks()
        {
            Logical3();
            y589299e8740f4eb087f4d45060c5e1dd.DefaultUser.Dialog.EndOfWord8();
            y589299e8740f4eb087f4d45060c5e1dd.DefaultUser.UserGuid.EndOfWord8();
        }

        /// <summary>
        /// Does not allow a page break to be inserted between two rows.
        /// </summary>
        /// <param name="row1">First of the two rows.</param>
        /// <param name="row2">Second of the two rows.</param>
        /// <param name="level">Level to set.</param>
        /// <param name="replaceBiggerLevels">If true, levels above the indicated will be replaced, otherwise no change will be done, and an error raised.</param>
		public override void KeepRowsTogether(int row1, int row2, int level, bool replaceBiggerLevels)
        {
            Logical3();
            // Only row indexes are checked; the column argument 1 is a placeholder that always
            // passes.
            IsSubtypeOf(row1, 1);
            IsSubtypeOf(row2, 1);
            // Level 0 means a break is allowed; int.MaxValue means the rows are never split.
            EnumValueName(level, 0, int.MaxValue, FlxParam.Level);

            UsingClauses.FindContact.EmitEquality(row1 - 1, row2 - 1, level, replaceBiggerLevels);
        }

        /// <summary>
        /// Does not allow a page break to be inserted between two Cols.
        /// </summary>
        /// <param name="col1">First of the two Cols.</param>
        /// <param name="col2">Second of the two Cols.</param>
        /// <param name="level">Level to set.</param>
        /// <param name="replaceBiggerLevels">If true, levels above the indicated will be replaced, otherwise no change will be done, and an error raised.</param>
		public override void KeepColsTogether(int col1, int col2, int level, bool replaceBiggerLevels)
        {
            Logical3();
            // Only column indexes are checked; the row argument 1 always passes.
            IsSubtypeOf(1, col1);
            IsSubtypeOf(1, col2);
            EnumValueName(level, 0, int.MaxValue, FlxParam.Level);

            UsingClauses.LocalId.StructBasic(col1 - 1, col2 - 1, level, replaceBiggerLevels);
        }

        /// <summary>
        /// Returns the level of "uniteness" of the row with the one before it.
        /// Rows with a high "uniteness" level can not be separated by a page break.
        /// </summary>
        /// <param name="row">Row to check.</param>
        /// <returns>0=page break can be placed between rows, int.MaxValue= no page break. Other values are higher or equal levels.</returns>
        public override int GetKeepRowsTogether(int row)
        {
            Logical3();
            IsSubtypeOf(row, 1);

            return UsingClauses.FindContact.TestElement(row - 1);
        }

        /// <summary>
        /// Returns the level of "uniteness" of the col with the one before it.
        /// Cols with a high "uniteness" level can not be separated by a page break.
        /// </summary>
        /// <param name="col">col to check.</param>
        /// <returns>0=page break can be placed between cols, int.MaxValue= no page break. Other values are higher or equal levels.</returns>
        public override int GetKeepColsTogether(int col)
        {
            Logical3();
            IsSubtypeOf(1, col);

            return UsingClauses.LocalId.GetXPos(col - 1);
        }

        /// <summary>
        /// Returns true if there are keep rows together set
        /// </summary>
        public override bool HasKeepRowsTogether()
        {
            Logical3();
            return UsingClauses.FindContact.GetFunctions();
        }

        /// <summary>
        /// Returns true if there are keep cols together set
        /// </summary>
        public override bool HasKeepColsTogether()
        {
            Logical3();
            return UsingClauses.LocalId.PlaceOnNewLine();
        }

        /// <summary>
        /// Fills a column or row with the current levels in a workbook. To be used to debug a page break excess levels issue.
        /// </summary>
        /// <param name="col">Column where to dump the row levels.</param>
        /// <param name="XF">Format</param>
        #pragma warning disable 1591
		public override void DumpKeepRowsTogetherLevels(int col, int XF)
        {
            // Writes one value per row, so the target column must not fall inside rows it is meant
            // to report on.
            int rows = RowCount;
            for (int r = 1; r <= rows; r++)
            {
                int level = GetKeepRowsTogether(r);
                SetCellValue(r, col, level, XF);
            }
        }

        /// <summary>
        /// Fills a column or row with the current levels in a workbook. To be used to debug a page break excess levels issue.
        /// </summary>
        /// <param name="row">Row where to dump the row levels.</param>
        /// <param name="XF">Format</param>
        public override void DumpKeepColsTogetherLevels(int row, int XF)
        {
            int cols = ColCount;
            for (int c = 1; c <= cols; c++)
            {
                int level = GetKeepColsTogether(c);
                SetCellValue(row, c, level, XF);
            }
        }

        /// <summary>
        /// Calculates the horizontal and vertical page breaks as Excel would.
        /// </summary>
        /// <param name="PercentOfUsedSheet">Percent of the sheets that will stay outside the automatically inserted pagebreks.</param>
        /// <param name="PageScale">Scale of the sheet to use.</param>
		public override void AutoPageBreaks(int PercentOfUsedSheet, int PageScale)
        {
            Logical3();
            // PercentOfUsedSheet must be 0..100 and PageScale 50..100.
            EnumValueName(PercentOfUsedSheet, 0, 100, FlxParam.PercentOfUsedSheet);
            EnumValueName(PageScale, 50, 100, FlxParam.PageScale);
            FlexCel.Render.TRenderEngine.OnStateChanged(this, PercentOfUsedSheet, new TUIRectangle(), new TUIRectangle(), PageScale);
        }

        /// <summary>
        /// Calculates the horizontal and vertical page breaks as Excel would.
        /// </summary>
        /// <param name="PercentOfUsedSheet">Percent of the sheets that will stay outside the automatically inserted pagebreks.</param>
        /// <param name="PageBounds">The page bounds of the report.</param>
		public override void AutoPageBreaks(int PercentOfUsedSheet, TUIRectangle PageBounds)
        {
            Logical3();
            EnumValueName(PercentOfUsedSheet, 0, 100, FlxParam.PercentOfUsedSheet);
            // The given bounds are used for both page areas and the scale is fixed at 100.
            FlexCel.Render.TRenderEngine.OnStateChanged(this, PercentOfUsedSheet, PageBounds, PageBounds, 100);
        }

        /// <summary>
        /// Gets the cell value and format at the given position.
        /// </summary>
		public override object GetCellValue(int row, int col, ref int XF)
        {
            Logical3();
            IsSubtypeOf(row, col);
            CalcForFunction(ActiveSheet, row, col);
            object retVal;
            // Passing -1 as the column index means the lookup is by column number; the indexed
            // overload passes -1 for the column instead.
            y589299e8740f4eb087f4d45060c5e1dd.FindContact.SpinCpu(row - 1, col - 1, -1, out retVal, out XF, ref OneGig);
            return retVal;

        }

        /// <summary>
        /// Gets the cell value and format at the given position.
        /// </summary>
		public override object GetCellValue(int sheet, int row, int col, ref int XF)
        {
            Logical3();
            IsSubtypeOf(row, col);
            InsertEntity(sheet);
            CalcForFunction(sheet, row, col);
            object retVal;
            HttpPortCmd.Sheets[sheet - 1].FindContact.SpinCpu(row - 1, col - 1, -1, out retVal, out XF, ref OneGig);
            return retVal;

        }

        /// <summary>
        /// While a user-defined function runs (<see cref="MakeShort"/>), a cell it reads is first calculated with the
        /// calculation state of the formula that calls it, as the formula's own references are.
        /// </summary>
        private void CalcForFunction(int sheet, int row, int col)
        {
            if (Messenger.Count == 0) return;
            FlexCel.Core.RootContext caller = Messenger.Peek();
            Adjust(sheet, row, col, -1, caller.Delivered, caller.Eclass);
        }

        /// <summary>
        /// Gets the cell value and format at the given position.
        /// </summary>
		public override object GetCellValueIndexed(int sheet, int row, int colIndex, ref int XF)
        {
            Logical3();
            IsSubtypeOf(row, 1);
            InsertEntity(sheet);
            object retVal;
            HttpPortCmd.Sheets[sheet - 1].FindContact.SpinCpu(row - 1, -1, colIndex - 1, out retVal, out XF, ref OneGig);
            return retVal;
        }
#pragma warning restore 1591

        internal override int WriteArray()
        {
            return HttpPortCmd.Sheets.Offset;
        }
        internal override object Adjust(int bufferOffset_2, int arrayLen, int updateStatus, int niceName, TEvalState arrayObject, TEvaluationId extraneousName)
        {
            TSheet name = HttpPortCmd.Sheets[bufferOffset_2 - 1];
            // The address is reported before the read and the matching OnNewRequest after it, so
            // both calls must stay paired around the read.
            if (Types != null) Types.IsDigit1(new TCellAddressWithFileName(ActiveFileName, new TCellAddress(GetSheetName(bufferOffset_2), arrayLen, updateStatus, false, false)));

            object retVal = name.FindContact.CallMoveNext(bufferOffset_2 - 1, arrayLen - 1, updateStatus - 1, niceName, this, arrayObject, extraneousName, ref OneGig);
            if (Types != null)
            {
                Types.OnNewRequest();
            }
            return retVal;
        }

        internal override object OnLoggedIn(int sheet, int row, int lastRow, int lastCol, TEvalState proxy, TEvaluationId watcher)
        {
            TSheet name = HttpPortCmd.Sheets[sheet - 1];
            if (Types != null) Types.IsDigit1(new TCellAddressWithFileName(ActiveFileName, new TCellAddress(GetSheetName(sheet), row, lastRow, false, false)));
            object retVal = name.FindContact.AddUIElement(sheet - 1, row - 1, lastRow - 1, lastCol, this, proxy, watcher, ref OneGig);
            if (Types != null) Types.OnNewRequest();
            return retVal;
        }

        internal override double UpdateQuery(int row, int col, int q, int ftype, TEvalState c, TEvaluationId s, out TCellType err, out TFlxFormulaErrorValue errValue)
        {
            // The first parameter is used as the 1-based sheet index here, and the next two as row
            // and column.
            TSheet name = HttpPortCmd.Sheets[row - 1];
            if (Types != null) Types.IsDigit1(new TCellAddressWithFileName(ActiveFileName, new TCellAddress(GetSheetName(row), col, q, false, false)));

            double retVal = name.FindContact.BuildMap(row - 1, col - 1, q - 1, ftype, this, c, s, out err, out errValue);
            if (Types != null)
            {
                Types.OnNewRequest();
            }
            return retVal;
        }

        internal override void CollectMethods(TUnsupportedFormulaErrorType errorType, string functionName)
        {
            // Only a recalculation that asked for the list fills it; the cell is the one being calculated,
            // the last one on the stack of cells that the calculation reads.
            if (IsSet == null) return;
            TCellAddressWithFileName[] cells = Types == null ? new TCellAddressWithFileName[0] : Types.FrozenCopy();
            TCellAddressWithFileName cell = cells.Length > 0 ? cells[cells.Length - 1] : null;
            IsSet.Add(errorType, cell == null ? null : cell.CellAddress, functionName, cell == null ? ActiveFileName : cell.FileName);
        }

        /// <summary>
        /// Defines if empty strings are allowed
        /// </summary>
        public override bool AllowEnteringEmptyStrings
        {
            get
            {
                return WidthSpinner;
            }
            set
            {
                WidthSpinner = value;
            }
        }

        /// <summary>
        /// Defines if unknown functions and names are allowed
        /// </summary>
        public override bool AllowEnteringUnknownFunctionsAndNames
        {
            get
            {
                return ExpectedXml;
            }
            set
            {
                ExpectedXml = value;
            }
        }

        /// <summary>
        /// Sets the cell value and format at the given position.
        /// </summary>
		public override void SetCellValue(int row, int col, object value, int XF)
        {
            Logical3();
            IsSubtypeOf(row, col);
            NeedsRecalc = true;
            y589299e8740f4eb087f4d45060c5e1dd.FindContact.GetRepository(row - 1, col - 1, value, XF);
        }

        /// <summary>
        /// Sets the cell value at the given position.
        /// </summary>
		public override void SetCellValue(int sheet, int row, int col, object value, int XF)
        {
            Logical3();
            IsSubtypeOf(row, col);
            InsertEntity(sheet);
            NeedsRecalc = true;
            HttpPortCmd.Sheets[sheet - 1].FindContact.GetRepository(row - 1, col - 1, value, XF);
        }

        static private int UpdateTypes(string s)
        {
            int retVal = 0;
            int colon = 0;
            // An empty AM or PM designator would be found by IndexOf at every position, so the
            // localized default text replaces it; both are upper-cased to match the upper-cased
            // input.
            string am = System.Globalization.DateTimeFormatInfo.CurrentInfo.AMDesignator;
            if (am == null || am.Length == 0) am = FlxMessages.GetString(FlxMessage.TxtDefaultTimeAMString);
            am = am.ToUpperInvariant();
            string pm = System.Globalization.DateTimeFormatInfo.CurrentInfo.PMDesignator;
            if (pm == null || pm.Length == 0) pm = FlxMessages.GetString(FlxMessage.TxtDefaultTimePMString);
            pm = pm.ToUpperInvariant();

            string sep = System.Globalization.DateTimeFormatInfo.CurrentInfo.DateSeparator;
            while ((colon = s.IndexOf(sep, colon, StringComparison.Ordinal) + 1) > 0 && retVal < 3) retVal++;
            // The "-" scan is only a fallback, used when the culture's date separator never
            // appears, so "2020-01-02" still counts as a date.
            if (retVal == 0)
            {
                colon = 0;
                while ((colon = s.IndexOf("-", colon, StringComparison.Ordinal) + 1) > 0 && retVal < 3) retVal++;
            }
            int isTime = 0;
            // The time scan starts at the position the date loop left in colon, which is 0
            // whenever the date loop ran out of separators.
            sep = System.Globalization.DateTimeFormatInfo.CurrentInfo.TimeSeparator;
            while ((colon = s.IndexOf(sep, colon, StringComparison.Ordinal) + 1) > 0 && isTime < 3) isTime++;

            // Any date part wins over the time-only results: one or more date separators never
            // return 18 to 21.
            if (retVal >= 2)
            {
                if (isTime >= 1) return 22;
                return 14;
            }
            if (retVal == 1)
            {
                if (isTime >= 1) return 22;
                return 17;
            }

            // The AM/PM check needs IndexOf > 0, so a designator at the very start of the text is
            // not counted and the 24-hour result is returned.
            if (isTime >= 2)
            {
                string upperS = s.ToUpperInvariant();
                if (upperS.IndexOf(am, StringComparison.Ordinal) > 0 ||
                    upperS.IndexOf(pm, StringComparison.Ordinal) > 0)
                    return 19; //h:mm:ss am/pm

                return 21; //h:mm:ss
            }

            if (isTime == 1)
            {
                string upperS = s.ToUpperInvariant();
                if (upperS.IndexOf(am, StringComparison.Ordinal) > 0 ||
                    upperS.IndexOf(pm, StringComparison.Ordinal) > 0)
                    return 18; //h:mm am/pm

                return 20; //h:mm
            }

            // Text with neither date nor time separators also falls through to 22.
            return 22;
        }
    }
}

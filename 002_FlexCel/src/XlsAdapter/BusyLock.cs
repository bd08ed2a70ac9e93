/*
 * Passes cells one at a time to the workbook's virtual cell events. PrepareRequest hands the cell
 * stored by the previous call to AddRow, then stores the new cell. Unless the stored style has
 * TypeRequested set, AddRow raises OnVirtualCellRead with that cell and with the sheet name at the
 * given index. StreamText raises OnVirtualCellStartReading and seeds NextSheet. These calls share
 * NextSheet, both recalc flags and the lazily filled SheetNames cache, and UsesVirtualRows reports
 * whether either flag is set.
 */
using System.Linq;
using FlexCel.Core;
using FlexCel.Pdf;

namespace FlexCel.XlsAdapter
{
    internal class BusyLock
    {
        #region Private Members
        private int Row;
        private int Column;
        private HslColor Style;
        internal bool HasRecalcedSheets;
        internal bool VirtualRecalcNeeded;
        internal string NextSheet;
        private string[] SheetNames;
        [Borrower]
        private readonly ExcelFile Workbook;
        private readonly InstanceProxy VirtualCellsProvider;
        #endregion

        #region public Members
        public SeqReadResult Result;
        #endregion

        #region c-tor
        public BusyLock(ExcelFile workbook, CookieParser parser)
        {
            Result = new SeqReadResult(workbook, parser);
            VirtualCellsProvider = new InstanceProxy();
            Workbook = workbook;
        }

        public void InWorksheetFunction()
        {
            Result.IsVoid();
            VirtualCellsProvider.GetAsync();
        }
        #endregion

        #region PrepareRequest
        /// <summary>
        /// Once VirtualRecalcNeeded is set, new cells are no longer stored. Example:
        /// PrepareRequest(3, 5, s) calls AddRow(2), which uses SheetNames[2], the name
        /// GetSheetName(3) returned.
        /// </summary>
        internal void PrepareRequest(int row, int column, HslColor style)
        {
            AddRow(row - 1);
            if (!VirtualRecalcNeeded)
            {
                Row = row;
                Column = column;
                Style = style;
            }
        }
        internal void AddRow(int virtualRow)
        {
            if (!Style.TypeRequested)
            {
                LoadSheetNames();
                // An index at or past the sheet count gives a null name; with two sheets,
                // virtualRow 2 gives null.
                string sheetName = virtualRow < SheetNames.Length ? SheetNames[virtualRow] : null;
                VirtualCellReadEventArgs e = new VirtualCellReadEventArgs(
                        new CellValue(Row, Column, Style.AggregateId + 1,
                        Style.BoolValueConst(Result, ref Result.Negotiate.CustomProperty.InitOnly), Style.TheGuid1), sheetName, SheetNames);
                Workbook.OnVirtualCellRead(Workbook, e);
                NextSheet = e.NextSheet;
                // An answer from the handler that names another sheet sets VirtualRecalcNeeded;
                // once that flag is set, a null or empty answer also sets HasRecalcedSheets.
                if (NextSheet != sheetName) VirtualRecalcNeeded = true;
                if (VirtualRecalcNeeded && string.IsNullOrEmpty(NextSheet)) HasRecalcedSheets = true;
                Style = HslColor.Evaluator;
            }
            else //Loads sheetName from cache.
            {
                LoadSheetNames();
                NextSheet = virtualRow < SheetNames.Length ? SheetNames[virtualRow] : null;
            }
        }

        private void LoadSheetNames()
        {
            if (SheetNames != null)
                return;
            SheetNames = new string[Workbook.SheetCount];
            for (int i = 0; i < Workbook.SheetCount; i++)
                SheetNames[i] = Workbook.GetSheetName(i + 1);
        }
        #endregion

        #region JumpToRow
        internal void JumpToRow(TXlsCellRange insertingRange, ResourceLoader virtualHost)
        {
            VirtualCellsProvider.BodyDelegate(insertingRange, virtualHost);
        }

        internal ResourceLoader GetVirtualCells(int row, int col)
        {
            ResourceLoader e = VirtualCellsProvider.AddChild(row, col);
            if (e == null) return null;
            // Returns null when the provider has no entry for the cell; otherwise returns a new
            // loader for the same row and column, built from values taken from that entry.
            return new ResourceLoader(row, col, null, e.CanConvertFrom(), null, null, (int)e.Mutator, false, 0, e.LocalBinding);
        }
        #endregion

        internal void StreamText()
        {
            VirtualCellStartReadingEventArgs e = new VirtualCellStartReadingEventArgs(Workbook);
            Workbook.OnVirtualCellStartReading(Workbook, e);
            // HasRecalcedSheets ends up true exactly when the handler leaves NextSheet null or
            // empty.
            HasRecalcedSheets = string.IsNullOrEmpty(e.NextSheet);
            NextSheet = e.NextSheet;
        }
        #region Public Members
        public bool UsesVirtualRows
        {
            get
            {
                return HasRecalcedSheets || VirtualRecalcNeeded;
            }
        }
        #endregion
    }
}

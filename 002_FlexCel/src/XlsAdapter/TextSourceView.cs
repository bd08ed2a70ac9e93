/*
 * Raises the virtual-reading events while a workbook loads. Each cell reported through
 * GetClassLayout is held as pending and raised to Xls.OnVirtualCellRead, together with the sheet
 * names and the current sheet, when the next cell arrives. The handler's NextSheet decides what
 * follows: once it names a different sheet, Compgenx stops new pending cells from being stored,
 * and an empty NextSheet also sets PrefixElement. EnumTest raises the start event, and ranges
 * where records were written are kept in a SqlCeDialect that GetResource queries.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal class TextSourceView
    {
        int _sheet;
        int _row;
        NestedSource _source;
        internal bool PrefixElement;
        internal bool Compgenx;
        internal string PROTOCOL;
        string[] _sheetNames;

        [Borrower]
        readonly ExcelFile Xls;
        public NonceRow ForceJson;
        readonly SqlCeDialect _writtenCells;

        public TextSourceView(ExcelFile xls, ReaderBase reader)
        {
            ForceJson = new NonceRow(xls, reader);
            _writtenCells = new SqlCeDialect();
            Xls = xls;
            _source = NestedSource.UsersStream;
        }

        public void GetPoints6()
        {
            ForceJson.GetViewSource();
            _writtenCells.UploadText();
        }

        /// <summary>
        /// Reports the pending cell to the virtual read event and, unless the sheet changed, keeps the new cell as pending.
        /// </summary>
        /// <param name="sheet"></param>
        /// <param name="row"></param>
        /// <param name="source"></param>
        internal void GetClassLayout(int sheet, int row, NestedSource source)
        {
            // The sheet argument is 1-based, while the sheet name cache is indexed from 0.
            CsvNonAgnostic(sheet - 1);

            if (!Compgenx)
            {
                _sheet = sheet;
                _row = row;
                _source = source;
            }
        }



        internal void CsvNonAgnostic(int sheetIndex)
        {
            // The pending cell is raised only when _source.Posted is false; in both branches
            // PROTOCOL ends up holding a sheet name or null.
            if (!_source.Posted)
            {
                PrepareCacheForSheetNames();
                string currentSheet = (sheetIndex >= _sheetNames.Length) ? null : _sheetNames[sheetIndex];
                // The cell's column is ModulesFolder + 1, and its value comes from SaveSettings,
                // which receives ForceJson and a field inside it by ref.
                VirtualCellReadEventArgs e = new VirtualCellReadEventArgs(new CellValue(_sheet, _row, _source.ModulesFolder + 1, _source.SaveSettings(ForceJson, ref ForceJson.HResult.CallbackUrl.UserInput), _source.IntProperty2), currentSheet, _sheetNames);
                Xls.OnVirtualCellRead(Xls, e);
                PROTOCOL = e.NextSheet;
                if (PROTOCOL != currentSheet)
                {
                    Compgenx = true;
                }
                if (Compgenx && string.IsNullOrEmpty(PROTOCOL))
                {
                    PrefixElement = true;
                }
                // Puts the pending source back to UsersStream, the same value the constructor
                // starts with.
                _source = NestedSource.UsersStream;
            }
            else
            {
                PrepareCacheForSheetNames();
                PROTOCOL = sheetIndex >= _sheetNames.Length ? null : _sheetNames[sheetIndex];
            }
        }

        /// <summary>
        /// The names are read once, on first use, and kept for the life of this object.
        /// </summary>
        void PrepareCacheForSheetNames()
        {
            if (_sheetNames != null) return;
            _sheetNames = new string[Xls.SheetCount];
            for (int i = 0; i < Xls.SheetCount; i++)
            {
                _sheetNames[i] = Xls.GetSheetName(i + 1);
            }
        }



        /// <summary>
        /// Notifies a range of cells where a record has been written on the current sheet.
        /// </summary>
        internal void NotifyHit(TXlsCellRange cellRange, UserInfo cellInfo)
        {
            _writtenCells.GetIndentation(cellRange, cellInfo);
        }

        /// <summary>
        /// Returns null when no written range covers the cell; otherwise it returns a new UserInfo
        /// for the exact row and column, built from some fields of the stored entry.
        /// </summary>
        internal UserInfo GetResource(int row, int col)
        {
            UserInfo ret = _writtenCells.ShowPreview(row, col);
            if (ret == null) return null;
            return new UserInfo(row, col, (TXlsCellRange)null, ret.SetStaticType(), (BlueFunction)null, (object)null, (int)ret.RenderContext, false, 0, ret.ReturnToUrl);
        }

        internal void EnumTest()
        {
            VirtualCellStartReadingEventArgs e = new VirtualCellStartReadingEventArgs(Xls);
            Xls.OnVirtualCellStartReading(Xls, e);
            // An empty or null NextSheet sets PrefixElement, which OffLabel then reports.
            PrefixElement = string.IsNullOrEmpty(e.NextSheet);
            PROTOCOL = e.NextSheet;
        }

        public bool OffLabel
        {
            get
            {
                // True once either flag has been set by EnumTest or CsvNonAgnostic.
                return PrefixElement || Compgenx;
            }
        }
    }
}

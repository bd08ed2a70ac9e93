using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace FlexCel.Core
{
	/// <summary>
	/// An abstract Excel workbook. <see cref="FlexCel.XlsAdapter.XlsFile"/> implements it; reports, renderers and the
	/// formula engine work on this class only.
	/// </summary>
	/// <remarks>Rows, columns and sheets are 1-based. The abstract members are what each workbook implements; the rest
	/// are overloads and shortcuts that call them, most of them on <see cref="ActiveSheet"/>.</remarks>
	public abstract partial class ExcelFile : IFlexCelPalette, IFlexCelFontList, IRowColSize, IEmbeddedObjects
	{
		#region Members implemented by each workbook (overridden in XlsFile)
		public abstract bool IsXltTemplate { get; set; }
		public abstract int ActiveWindow { get; set; }
		public abstract void AddWindow();
		public abstract void DeleteWindow(int windowIndex);
		public abstract int WindowCount { get; }
		public abstract int ActiveSheetForActiveWindow { get; set; }
		public abstract TExcelFileFormat ExcelFileFormat { get; }
		public abstract bool XlsxExtraCompatibility { get; set; }
		public abstract bool XlsxCompatibilityConvertIndexedColorsToRGB { get; set; }
		public abstract bool StrictOpenXml { get; set; }
		public abstract string ActiveFileName { get; set; }
		public abstract void NewFile(int aSheetCount, TExcelFileFormat fileFormat);
		public abstract void Open(string fileName, TFileFormats fileFormat, char delimiter, int firstRow, int firstCol, ColumnImportType[] columnFormats, string[] dateFormats, Encoding fileEncoding, bool detectEncodingFromByteOrderMarks);
		public abstract void Open(Stream aStream, TFileFormats fileFormat, char delimiter, int firstRow, int firstCol, ColumnImportType[] columnFormats, string[] dateFormats, Encoding fileEncoding, bool detectEncodingFromByteOrderMarks);
		public abstract void Import(TextReader aTextReader, int firstRow, int firstCol, char delimiter, char textQualifier, ColumnImportType[] columnFormats, string[] dateFormats);
		public abstract void Import(TextReader aTextReader, int firstRow, int firstCol, int[] columnWidths, ColumnImportType[] columnFormats, string[] dateFormats);
		public abstract void Save(string? fileName, TFileFormats fileFormat, char delimiter, Encoding? fileEncoding);
		public abstract void Save(Stream aStream, TFileFormats fileFormat, char delimiter, Encoding? fileEncoding);
		public abstract void SaveForHashing(Stream aStream, TExcludedRecords excludedRecords);
		public abstract void Export(TextWriter aTextWriter, TXlsCellRange range, char delimiter, bool exportHiddenRowsOrColumns, string newLine);
		public abstract void Export(TextWriter aTextWriter, TXlsCellRange range, int charactersForFirstColumn, int[] columnWidths, bool exportHiddenRowsOrColumns, bool exportTextOutsideCells, string newLine);
		public abstract int ActiveSheet { get; set; }
		public abstract string ActiveSheetByName { get; set; }
		public abstract int GetSheetIndex(string sheetName, bool throwException);
		public abstract string GetSheetName(int sheetIndex);
		internal abstract void OptimizePng(int ansiValue, out bool isStart, out string? container, out string? extensions, out string? lblMain);
		internal void UnitToString(int ansiValue, out bool isStart, out string? container, out string? extensions, out string? lblMain) { OptimizePng(ansiValue, out isStart, out container, out extensions, out lblMain); }
		public abstract int SheetCount { get; }
		public abstract int SheetCountVisible { get; }
		public abstract string SheetName { get; set; }
		public abstract string SheetCodeName { get; set; }
		public abstract Guid SheetID { get; }
		public abstract int GetSheetIndexFromID(Guid aSheetID);
		public abstract TXlsSheetVisible SheetVisible { get; set; }
		public abstract TXlsSheetVisible GetSheetVisible(int sheet);
		public abstract int SheetZoom { get; set; }
		public abstract int FirstSheetVisible { get; set; }
		public abstract TExcelColor SheetTabColor { get; set; }
		public abstract TSheetView SheetView { get; set; }
		public abstract ExcelChart AddChartSheet(int insertBefore, TChartType chartType, ChartStyle aChartStyle, bool roundedCorners, bool print, bool isLocked);
		public abstract void InsertAndCopySheets(int copyFrom, int insertBefore, int aSheetCount, ExcelFile sourceWorkbook);
		public abstract void InsertAndCopySheets(int[] copyFrom, int insertBefore, ExcelFile sourceWorkbook);
		public abstract void ClearSheet();
		public abstract void DeleteSheet(int aSheet, int aSheetCount);
		public abstract bool SheetIsRightToLeft { get; set; }
		public abstract bool ShowGridLines { get; set; }
		public abstract bool ShowGridHeadings { get; set; }
		public abstract bool ShowFormulaText { get; set; }
		public abstract TExcelColor GridLinesColor { get; set; }
		public abstract bool HideZeroValues { get; set; }
		public abstract bool GetSheetSelected(int sheetIndex);
		public abstract void SetSheetSelected(int sheetIndex, bool selected);
		public abstract TSheetType SheetType { get; }
		public abstract TSheetType GetSheetType(int sheet);
		public abstract TSheetOptions SheetOptions { get; set; }
		public abstract TSheetWindowOptions SheetWindowOptions { get; set; }
		public abstract bool HasHPageBreak(int row);
		public abstract bool HasVPageBreak(int col);
		public abstract int HPageBreakCount { get; }
		public abstract int VPageBreakCount { get; }
		public abstract void InsertHPageBreak(int row, bool aGoesAfter);
		public abstract void InsertVPageBreak(int col, bool aGoesAfter);
		public abstract void DeleteHPageBreak(int row);
		public abstract void DeleteVPageBreak(int col);
		public abstract void ClearPageBreaks();
		public abstract void KeepRowsTogether(int row1, int row2, int level, bool replaceBiggerLevels);
		public abstract void KeepColsTogether(int col1, int col2, int level, bool replaceBiggerLevels);
		public abstract int GetKeepRowsTogether(int row);
		public abstract int GetKeepColsTogether(int col);
		public abstract bool HasKeepRowsTogether();
		public abstract bool HasKeepColsTogether();
		public abstract void DumpKeepRowsTogetherLevels(int col, int XF);
		public abstract void DumpKeepColsTogetherLevels(int row, int XF);
		public abstract void AutoPageBreaks(int PercentOfUsedSheet, int PageScale);
		public abstract void AutoPageBreaks(int PercentOfUsedSheet, TUIRectangle PageBounds);
		public abstract object GetCellValue(int row, int col, ref int XF);
		public abstract object GetCellValue(int sheet, int row, int col, ref int XF);
		public abstract object GetCellValueIndexed(int sheet, int row, int colIndex, ref int XF);
		internal abstract int WriteArray();
		public abstract bool AllowEnteringEmptyStrings { get; set; }
		public abstract bool AllowEnteringUnknownFunctionsAndNames { get; set; }
		public abstract void SetCellValue(int row, int col, object value, int XF);
		public abstract void SetCellValue(int sheet, int row, int col, object value, int XF);
		internal abstract object SanitizeName(TPropertyId p);
		internal abstract object GetRegisterSet(TPropertyId propertyId);
		internal abstract TPropertyId[] EmitArrayStore(bool simpleOnly);
		internal abstract void SetCulture(TPropertyId id, string value);
		internal abstract string[] ApiAsync();
		internal abstract TDocumentCustomProperty DoRead(string name);
		internal abstract void StartNow(string name, TDocumentCustomPropertyType propertyType, string value, int propertyId);
		internal abstract bool PropertyA { get; set; }
		internal abstract bool MemberFinder { get; set; }
		internal abstract void AddTopLevel();
		public abstract TDataConnections GetDataConnections();
		public abstract void SetDataConnections(TDataConnections connections);
		public abstract int ChartCount { get; }
		public abstract ExcelChart GetChart(int objectIndex, string objectPath);
		public abstract ExcelChart AddChart(TShapeProperties objProps, TChartType chartType, ChartStyle aChartStyle, bool roundedCorners);
		public abstract TCellAddress Find(object value, TXlsCellRange Range, TCellAddress Start, bool ByRows, bool CaseInsensitive, bool SearchInFormulas, bool WholeCellContents);
		public abstract int Replace(object oldValue, object newValue, TXlsCellRange Range, bool CaseInsensitive, bool SearchInFormulas, bool WholeCellContents, Action<TReplaceAction> ReplaceAction);
		public abstract void Sort(TXlsCellRange Range, bool ByRows, int[] Keys, TSortOrder[] SortOrder, IComparer Comparer, TSortFormulaMode SortFormulaMode);
		public abstract bool OptionsDates1904 { get; set; }
		public abstract bool OptionsR1C1 { get; set; }
		public abstract bool OptionsSaveExternalLinkValues { get; set; }
		public abstract bool OptionsPrecisionAsDisplayed { get; set; }
		public abstract int OptionsMultithreadRecalc { get; set; }
		#endregion

		#region Events
		/// <summary>
		/// Fires in virtual mode before the cells of a file are read, so the handler can choose the sheet to read.
		/// </summary>
		public event VirtualCellStartReadingEventHandler VirtualCellStartReading;

		/// <summary>
		/// Fires in virtual mode for each cell read, in place of loading the cell into the workbook.
		/// </summary>
		public event VirtualCellReadEventHandler VirtualCellRead;

		/// <summary>
		/// Fires in virtual mode after the last cell of a file is read.
		/// </summary>
		public event VirtualCellEndReadingEventHandler VirtualCellEndReading;

		/// <summary>
		/// Raises <see cref="VirtualCellEndReading"/>.
		/// </summary>
		public virtual void OnVirtualCellEndReading(ExcelFile sender, VirtualCellEndReadingEventArgs e)
		{
			VirtualCellEndReading?.Invoke(sender, e);
		}

		/// <summary>
		/// Raises <see cref="VirtualCellStartReading"/>.
		/// </summary>
		public virtual void OnVirtualCellStartReading(ExcelFile sender, VirtualCellStartReadingEventArgs e)
		{
			VirtualCellStartReading?.Invoke(sender, e);
		}

		/// <summary>
		/// Raises <see cref="VirtualCellRead"/>.
		/// </summary>
		public virtual void OnVirtualCellRead(ExcelFile sender, VirtualCellReadEventArgs e)
		{
			VirtualCellRead?.Invoke(sender, e);
		}
		#endregion

		#region Checks
		/// <summary>
		/// Compression used when saving xlsx files.
		/// </summary>
		public static System.IO.Compression.CompressionLevel XlsxCompressionLevel = System.IO.Compression.CompressionLevel.Optimal;

		/// <summary>
		/// Throws when value is not between low and high, both included.
		/// </summary>
		internal static void EnumValueName(int value, int low, int high, FlxParam paramName)
		{
			if (value < low || value > high) FlxMessages.ThrowException(FlxErr.ErrInvalidValue, paramName.ToString(), value, low, high);
		}

		/// <summary>
		/// The encoding of text files: the one given, or UTF-8 when none is.
		/// </summary>
		internal static Encoding EncodingNotNull(Encoding fileEncoding)
		{
			return fileEncoding ?? Encoding.UTF8;
		}

		/// <summary>
		/// Checks an object index; an object given by its path (objectPath not null) has no index to check.
		/// </summary>
		internal static void ShortName(string objectPath, int value, int low, int high, FlxParam paramName)
		{
			if (objectPath == null) EnumValueName(value, low, high, paramName);
		}
		#endregion

		#region File
		/// <summary>
		/// Creates a new empty xlsx file with the given number of sheets.
		/// </summary>
		public void NewFile(int aSheetCount)
		{
			NewFile(aSheetCount, TExcelFileFormat.v2019);
		}

		/// <summary>
		/// Opens a file, detecting its format.
		/// </summary>
		public void Open(string fileName)
		{
			Open(fileName, TFileFormats.Automatic, ',', 1, 1, null, null, null, true);
		}

		/// <summary>
		/// Opens a file from a stream, detecting its format.
		/// </summary>
		public void Open(Stream aStream)
		{
			Open(aStream, TFileFormats.Automatic, ',', 1, 1, null, null, null, true);
		}

		/// <summary>
		/// Opens a file in the given format; text formats use the delimiter.
		/// </summary>
		public void Open(string fileName, TFileFormats fileFormat, char delimiter, int firstRow, int firstCol, ColumnImportType[] columnFormats)
		{
			Open(fileName, fileFormat, delimiter, firstRow, firstCol, columnFormats, null, Encoding.Default, true);
		}

		/// <summary>
		/// Saves the file; the format comes from the extension of the name.
		/// </summary>
		public void Save(string fileName)
		{
			Save(fileName, TFileFormats.Automatic, ',', null);
		}

		/// <summary>
		/// Saves the file in the given format.
		/// </summary>
		public void Save(string fileName, TFileFormats fileFormat)
		{
			Save(fileName, fileFormat, ',', null);
		}

		/// <summary>
		/// Saves the file to a stream in the given format.
		/// </summary>
		public void Save(Stream aStream, TFileFormats fileFormat)
		{
			Save(aStream, fileFormat, ',', null);
		}

		/// <summary>
		/// Saves the file to a stream, as xls or xlsx depending on <see cref="ExcelFileFormat"/>.
		/// </summary>
		public void Save(Stream aStream)
		{
			Save(aStream, ExcelFileFormat == TExcelFileFormat.v2003 ? TFileFormats.Xls : TFileFormats.Xlsx, ',', null);
		}

		/// <summary>
		/// Returns a copy of this workbook that shares its data but keeps its own active sheet and selections.
		/// </summary>
		public abstract ExcelFile LightClone();

		/// <summary>
		/// True when the file is an xls or xlsx file that can be opened without errors.
		/// </summary>
		public abstract bool IsInValidState { get; }

		/// <summary>
		/// When true, the file is read even with parts that can't be understood, which are dropped.
		/// </summary>
		public abstract bool RecoveryMode { get; set; }

		/// <summary>
		/// What is an error (and throws) while reading and writing, and what is only logged.
		/// </summary>
		public abstract TExcelFileErrorActions ErrorActions { get; set; }

		/// <summary>
		/// In virtual mode cells are not loaded in memory; <see cref="VirtualCellRead"/> gets them instead.
		/// </summary>
		public abstract bool VirtualMode { get; set; }

		/// <summary>
		/// The Excel version the file was saved with, when it is an xls file.
		/// </summary>
		public abstract TXlsBiffVersion XlsBiffVersion { get; set; }

		/// <summary>
		/// Protection of the workbook and its sheets.
		/// </summary>
		public abstract TProtection Protection { get; }

		/// <summary>
		/// When false, saving to a file that exists fails instead of replacing it.
		/// </summary>
		public bool AllowOverwritingFiles { get; set; } = true;

		/// <summary>
		/// Format used by Save when none is given and the file name doesn't say it.
		/// </summary>
		public TFileFormats DefaultFileFormat { get; set; } = TFileFormats.Automatic;

		/// <summary>
		/// When formulas are recalculated: Smart recalculates before saving or reading values when something
		/// changed.
		/// </summary>
		public abstract TRecalcMode RecalcMode { get; set; }

		/// <summary>
		/// True when something changed since the last recalculation.
		/// </summary>
		public bool NeedsRecalc { get; set; }

		/// <summary>
		/// When true, Excel recalculates the whole file when it opens it.
		/// </summary>
		public abstract bool OptionsFullRecalcOnLoad { get; set; }

		/// <summary>
		/// True when the values saved may be stale, so Excel must recalculate the file when it opens it: a full
		/// recalculation was asked for, or recalculation is manual and something changed.
		/// </summary>
		public bool FileNeedsRecalc
		{
			get { return OptionsFullRecalcOnLoad || (RecalcMode == TRecalcMode.Manual && NeedsRecalc); }
		}

		/// <summary>
		/// When true, references to other sheets copied with ranges keep pointing to the same sheets, instead of
		/// moving with the copy.
		/// </summary>
		public bool SemiAbsoluteReferences { get; set; }

		/// <summary>
		/// True for workbooks made by <see cref="LightClone"/>, which share the data of another.
		/// </summary>
		public bool IsLightClone { get; protected set; }

		/// <summary>
		/// True if the file holds VBA macros.
		/// </summary>
		public abstract bool HasMacros();
		#endregion

		#region Sheets
		/// <summary>
		/// Index of the sheet with the given name, or an exception when none has it.
		/// </summary>
		public int GetSheetIndex(string sheetName)
		{
			return GetSheetIndex(sheetName, true);
		}

		/// <summary>
		/// Inserts and copies sheets inside this workbook.
		/// </summary>
		public void InsertAndCopySheets(int copyFrom, int insertBefore, int aSheetCount)
		{
			InsertAndCopySheets(copyFrom, insertBefore, aSheetCount, null);
		}

		/// <summary>
		/// Deletes sheets starting at the active sheet.
		/// </summary>
		public void DeleteSheet(int aSheetCount)
		{
			DeleteSheet(ActiveSheet, aSheetCount);
		}
		#endregion

		#region Cells
		/// <summary>
		/// Number of rows with data or format in the active sheet.
		/// </summary>
		public int RowCount
		{
			get { return GetRowCount(ActiveSheet); }
		}

		/// <summary>
		/// Number of rows with data or format in a sheet.
		/// </summary>
		public abstract int GetRowCount(int sheet);

		/// <summary>
		/// Number of columns in the active sheet, counting columns that only have a format.
		/// </summary>
		public int ColCount
		{
			get { return GetColCount(ActiveSheet, true); }
		}

		/// <summary>
		/// Number of columns in the active sheet that hold cells.
		/// </summary>
		public int ColCountOnlyData
		{
			get { return GetColCount(ActiveSheet, false); }
		}

		/// <summary>
		/// Number of columns in a sheet.
		/// </summary>
		public int GetColCount(int sheet)
		{
			return GetColCount(sheet, true);
		}

		/// <summary>
		/// Number of columns in a sheet; with includeFormattedColumns false only columns with cells count.
		/// </summary>
		public abstract int GetColCount(int sheet, bool includeFormattedColumns);

		/// <summary>
		/// Number of cells in a row of the active sheet.
		/// </summary>
		public int ColCountInRow(int row)
		{
			return ColCountInRow(ActiveSheet, row);
		}

		/// <summary>
		/// Number of cells in a row of a sheet.
		/// </summary>
		public abstract int ColCountInRow(int sheet, int row);

		/// <summary>
		/// Column of the cell at position index (1-based) in a row of the active sheet.
		/// </summary>
		public int ColFromIndex(int row, int index)
		{
			return ColFromIndex(ActiveSheet, row, index);
		}

		/// <summary>
		/// Column of the cell at position index (1-based) in a row.
		/// </summary>
		public abstract int ColFromIndex(int sheet, int row, int index);

		/// <summary>
		/// Position of the cell at col in a row of the active sheet, or of the first cell after it when col has none.
		/// </summary>
		public int ColToIndex(int row, int col)
		{
			return ColToIndex(ActiveSheet, row, col);
		}

		/// <summary>
		/// Position of the cell at col in a row, or of the first cell after it when col has none.
		/// </summary>
		public abstract int ColToIndex(int sheet, int row, int col);

		/// <summary>
		/// True if a row of the active sheet has no cells.
		/// </summary>
		public bool IsEmptyRow(int row)
		{
			return ColCountInRow(ActiveSheet, row) == 0;
		}

		/// <summary>
		/// Value of a cell in the active sheet.
		/// </summary>
		public object GetCellValue(int row, int col)
		{
			int XF = -1;
			return GetCellValue(row, col, ref XF);
		}

		/// <summary>
		/// Value of a cell in a sheet.
		/// </summary>
		public object GetCellValue(int sheet, int row, int col)
		{
			int XF = -1;
			return GetCellValue(sheet, row, col, ref XF);
		}

		/// <summary>
		/// Value of the cell at position colIndex (1-based) of a row.
		/// </summary>
		public object GetCellValueIndexed(int sheet, int row, int colIndex)
		{
			int XF = -1;
			return GetCellValueIndexed(sheet, row, colIndex, ref XF);
		}

		/// <summary>
		/// Value and format (XF) of the cell at position colIndex (1-based) of a row of the active sheet.
		/// </summary>
		public object GetCellValueIndexed(int row, int colIndex, ref int XF)
		{
			return GetCellValueIndexed(ActiveSheet, row, colIndex, ref XF);
		}

		/// <summary>
		/// Sets a cell of the active sheet, keeping its format.
		/// </summary>
		public void SetCellValue(int row, int col, object value)
		{
			SetCellValue(row, col, value, -1);
		}

		/// <summary>
		/// Converts a string to the value a user typing it in Excel would get (number, date, boolean or text);
		/// XF gets the number format that a date needs.
		/// </summary>
		public abstract object ConvertString(TRichString value, ref int XF, string[] dateFormats);

		/// <summary>
		/// Converts a string to a value, recognizing dates with the default formats.
		/// </summary>
		public object ConvertString(TRichString value, ref int XF)
		{
			return ConvertString(value, ref XF, null);
		}

		/// <summary>
		/// Enters a string in a cell of the active sheet as Excel would convert it.
		/// </summary>
		public void SetCellFromString(int row, int col, string value, string[] dateFormats)
		{
			int XF = GetCellFormat(row, col);
			object v = ConvertString(new TRichString(value), ref XF, dateFormats);
			SetCellValue(row, col, v, XF);
		}

		/// <summary>
		/// Enters a string in a cell of the active sheet as Excel would convert it.
		/// </summary>
		public void SetCellFromString(int row, int col, string value)
		{
			SetCellFromString(row, col, value, null);
		}

		/// <summary>
		/// Enters a string in a cell of the active sheet as Excel would convert it, with the format XF (-1 keeps the
		/// format of the cell). A date or number the string holds may change the number format of XF.
		/// </summary>
		public void SetCellFromString(int row, int col, string value, int XF)
		{
			if (XF < 0) XF = GetCellFormat(row, col);
			object v = ConvertString(new TRichString(value), ref XF, null);
			SetCellValue(row, col, v, XF);
		}

		/// <summary>
		/// Enters HTML text in a cell of the active sheet as a rich string (see <see cref="TRichString.FromHtml"/>),
		/// with the format XF (-1 keeps the format of the cell). The font of that format is the font of the text
		/// outside any tag.
		/// </summary>
		public void SetCellFromHtml(int row, int col, string htmlText, int XF)
		{
			TFlxFormat format = GetFormat(XF < 0 ? GetCellFormat(row, col) : XF);
			SetCellValue(row, col, TRichString.FromHtml(htmlText, format, this), XF);
		}

		#endregion

		#region Formats
		/// <summary>
		/// Number of cell formats in the workbook.
		/// </summary>
		public abstract int FormatCount { get; }

		/// <summary>
		/// A cell format by its index.
		/// </summary>
		public abstract TFlxFormat GetFormat(int XF);

		/// <summary>
		/// A style format by its index (1-based).
		/// </summary>
		public abstract TFlxFormat GetStyle(int index);

		/// <summary>
		/// Adds a format and returns its index; an existing equal format is reused.
		/// </summary>
		public abstract int AddFormat(TFlxFormat format);

		/// <summary>
		/// Index of the format of empty cells.
		/// </summary>
		public abstract int DefaultFormatId { get; }

		/// <summary>
		/// The format of empty cells.
		/// </summary>
		public TFlxFormat GetDefaultFormat
		{
			get { return GetFormat(DefaultFormatId); }
		}

		/// <summary>
		/// Number of fonts in the workbook.
		/// </summary>
		public abstract int FontCount { get; }

		/// <summary>
		/// A font by its index.
		/// </summary>
		public abstract TFlxFont GetFont(int fontIndex);

		/// <summary>
		/// Adds a font and returns its index.
		/// </summary>
		public abstract int AddFont(TFlxFont font);

		/// <summary>
		/// The font of the default format.
		/// </summary>
		public TFlxFont GetDefaultFont
		{
			get { return GetDefaultFormat.Font; }
		}

		/// <summary>
		/// The font of the "Normal" style, which sets the width of the columns.
		/// </summary>
		public abstract TFlxFont GetDefaultFontNormalStyle { get; }

		/// <summary>
		/// Format index of a cell in the active sheet.
		/// </summary>
		public int GetCellFormat(int row, int col)
		{
			return GetCellFormat(ActiveSheet, row, col);
		}

		/// <summary>
		/// Format index of a cell.
		/// </summary>
		public abstract int GetCellFormat(int sheet, int row, int col);

		/// <summary>
		/// Sets the format of a cell in the active sheet.
		/// </summary>
		public abstract void SetCellFormat(int row, int col, int XF);

		/// <summary>
		/// Sets the format of every cell of a range in the active sheet.
		/// </summary>
		public void SetCellFormat(int row1, int col1, int row2, int col2, int XF)
		{
			for (int r = row1; r <= row2; r++)
			{
				for (int c = col1; c <= col2; c++)
				{
					SetCellFormat(r, c, XF);
				}
			}
		}

		/// <summary>
		/// Applies the parts of newFormat that apply says to the cells of a range; with exteriorBorders the borders
		/// go only around the range.
		/// </summary>
		public abstract void SetCellFormat(int row1, int col1, int row2, int col2, TFlxFormat newFormat, TFlxApplyFormat apply, bool exteriorBorders);

		/// <summary>
		/// Format index of a cell of the active sheet as it shows: the cell, else its row, else its column format.
		/// </summary>
		public int GetCellVisibleFormat(int row, int col)
		{
			return GetCellVisibleFormat(ActiveSheet, row, col);
		}

		/// <summary>
		/// Format index of a cell as it shows: the cell, else its row, else its column format.
		/// </summary>
		public abstract int GetCellVisibleFormat(int sheet, int row, int col);

		/// <summary>
		/// The format of a cell of the active sheet as it shows.
		/// </summary>
		public TFlxFormat GetCellVisibleFormatDef(int row, int col)
		{
			return GetCellVisibleFormatDef(ActiveSheet, row, col);
		}

		/// <summary>
		/// The format of a cell as it shows.
		/// </summary>
		public TFlxFormat GetCellVisibleFormatDef(int sheet, int row, int col)
		{
			return GetFormat(GetCellVisibleFormat(sheet, row, col));
		}

		/// <summary>
		/// The format after the style of a table holding the cell and its conditional formats apply, or null when none applies.
		/// </summary>
		public TFlxFormat ConditionallyModifyFormat(TFlxFormat format, int row, int col)
		{
			return ConditionallyModifyFormat(format, row, col, false, out _);
		}

		/// <summary>
		/// The format after the conditional formats of the cell apply, or null; drawingFormat gets what can't go in a
		/// format (data bars, icons, color scales).
		/// </summary>
		public TFlxFormat ConditionallyModifyFormat(TFlxFormat format, int row, int col, out TDrawingConditionalFormat drawingFormat)
		{
			return ConditionallyModifyFormat(format, row, col, true, out drawingFormat);
		}

		/// <summary>
		/// The format after the conditional formats of the cell apply, or null.
		/// </summary>
		public abstract TFlxFormat ConditionallyModifyFormat(TFlxFormat format, int row, int col, bool withDrawingFormat, out TDrawingConditionalFormat drawingFormat);

		/// <summary>
		/// Number of conditional formats in the active sheet.
		/// </summary>
		public abstract int ConditionalFormatCount { get; }

		/// <summary>
		/// A conditional format of the active sheet (1-based).
		/// </summary>
		public abstract TConditionalFormat GetConditionalFormat(int index);

		/// <summary>
		/// The horizontal alignment a cell of the active sheet shows.
		/// </summary>
		internal THFlxAlignment MakeUsingScope(int row, int col)
		{
			return GetCellVisibleFormatDef(row, col).HAlignment;
		}
		#endregion

		#region Colors and theme
		/// <summary>
		/// Number of colors in the palette (56).
		/// </summary>
		public abstract int ColorPaletteCount { get; }

		/// <summary>
		/// A color of the palette (1-based).
		/// </summary>
		public abstract TUIColor GetColorPalette(int index);

		/// <summary>
		/// A color of the palette, or defaultColor when the index is out of the palette.
		/// </summary>
		public TUIColor GetColorPalette(int index, TUIColor defaultColor)
		{
			if (index < 1 || index > ColorPaletteCount) return defaultColor;
			return GetColorPalette(index);
		}

		/// <summary>
		/// A color of the theme.
		/// </summary>
		public abstract TDrawingColor GetColorTheme(TThemeColor themeColor);

		/// <summary>
		/// The theme of the file, not a copy: it must not be changed.
		/// </summary>
		public abstract TTheme GetThemeNoClone();

		/// <summary>
		/// The major (headings) or minor (body) font of the theme, or null for any other scheme.
		/// </summary>
		public TThemeFont GetThemeFont(TFontScheme scheme)
		{
			TTheme theme = GetThemeNoClone();
			if (theme == null || theme.Elements == null || theme.Elements.FontScheme == null) return null;
			switch (scheme)
			{
				case TFontScheme.Major: return theme.Elements.FontScheme.MajorFont;
				case TFontScheme.Minor: return theme.Elements.FontScheme.MinorFont;
				default: return null;
			}
		}

		/// <summary>
		/// A copy of the theme of the file.
		/// </summary>
		public abstract TTheme GetTheme();

		/// <summary>
		/// The theme color closest to a color; distance gets how far it is.
		/// </summary>
		public abstract TThemeColor NearestColorTheme(TUIColor color, out double distance);

		/// <summary>
		/// Index (1-based) of the palette color closest to a color.
		/// </summary>
		public abstract int NearestColorIndex(TUIColor color);

		/// <summary>
		/// True if the color is exactly one of the palette.
		/// </summary>
		public bool PaletteContainsColor(TExcelColor color)
		{
			if (color.ColorType == TColorType.Indexed) return color.Index >= 1 && color.Index <= ColorPaletteCount;
			if (color.ColorType != TColorType.RGB) return false;
			int argb = color.ToColor(this).ToArgb();
			for (int i = 1; i <= ColorPaletteCount; i++)
			{
				if (GetColorPalette(i).ToArgb() == argb) return true;
			}
			return false;
		}

		/// <summary>
		/// A number that changes each time the palette or the theme changes.
		/// </summary>
		public abstract int GetColorPaletteVersion();
		#endregion

		#region Rows and columns
		/// <summary>
		/// Height of a row of the active sheet in twips (1/20 of a point).
		/// </summary>
		public int GetRowHeight(int row)
		{
			return GetRowHeight(ActiveSheet, row, false);
		}

		/// <summary>
		/// Height of a row of the active sheet; a hidden row is 0 when hiddenIsZero.
		/// </summary>
		public int GetRowHeight(int row, bool hiddenIsZero)
		{
			return GetRowHeight(ActiveSheet, row, hiddenIsZero);
		}

		/// <summary>
		/// Height of a row in twips; a hidden row is 0 when hiddenIsZero.
		/// </summary>
		public abstract int GetRowHeight(int sheet, int row, bool hiddenIsZero);

		/// <summary>
		/// Sets the height of a row of the active sheet, in twips.
		/// </summary>
		public abstract void SetRowHeight(int row, int height);

		/// <summary>
		/// Width of a column of the active sheet in 1/256 of a character.
		/// </summary>
		public int GetColWidth(int col)
		{
			return GetColWidth(ActiveSheet, col, false);
		}

		/// <summary>
		/// Width of a column of the active sheet; a hidden column is 0 when hiddenIsZero.
		/// </summary>
		public int GetColWidth(int col, bool hiddenIsZero)
		{
			return GetColWidth(ActiveSheet, col, hiddenIsZero);
		}

		/// <summary>
		/// Width of a column in 1/256 of a character; a hidden column is 0 when hiddenIsZero.
		/// </summary>
		public abstract int GetColWidth(int sheet, int col, bool hiddenIsZero);

		/// <summary>
		/// Sets the width of a column of the active sheet, in 1/256 of a character.
		/// </summary>
		public abstract void SetColWidth(int col, int width);

		/// <summary>
		/// Width of the columns that have no width of their own.
		/// </summary>
		public abstract int DefaultColWidth { get; set; }

		/// <summary>
		/// True if a row of the active sheet is hidden.
		/// </summary>
		public bool GetRowHidden(int row)
		{
			return GetRowHidden(ActiveSheet, row);
		}

		/// <summary>
		/// True if a row is hidden.
		/// </summary>
		public abstract bool GetRowHidden(int sheet, int row);

		/// <summary>
		/// Hides or shows a row of the active sheet.
		/// </summary>
		public abstract void SetRowHidden(int row, bool hide);

		/// <summary>
		/// True if a column of the active sheet is hidden.
		/// </summary>
		public abstract bool GetColHidden(int col);

		/// <summary>
		/// Hides or shows a column of the active sheet.
		/// </summary>
		public abstract void SetColHidden(int col, bool hide);

		/// <summary>
		/// Format of a row of the active sheet, or -1 if it has none.
		/// </summary>
		public abstract int GetRowFormat(int row);

		/// <summary>
		/// Sets the format of a row of the active sheet.
		/// </summary>
		public abstract void SetRowFormat(int row, int XF);

		/// <summary>
		/// Format of a column of the active sheet, or -1 if it has none.
		/// </summary>
		public abstract int GetColFormat(int col);

		/// <summary>
		/// Options (flags) of a row of the active sheet.
		/// </summary>
		public abstract int GetRowOptions(int row);

		/// <summary>
		/// Sets the options of a row of the active sheet.
		/// </summary>
		public abstract void SetRowOptions(int row, int options);

		/// <summary>
		/// True if the height of the row follows its contents.
		/// </summary>
		public abstract bool GetAutoRowHeight(int row);

		/// <summary>
		/// Outline level of a row of the active sheet.
		/// </summary>
		public abstract int GetRowOutlineLevel(int row);

		/// <summary>
		/// Outline level of a column of the active sheet.
		/// </summary>
		public abstract int GetColOutlineLevel(int col);

		/// <summary>
		/// Marks a row of the active sheet to be autofitted when the report ends.
		/// </summary>
		public abstract void MarkRowForAutofit(int row, bool autofit, double adjustment, int adjustmentFixed, int minHeight, int maxHeight, bool isMerged);

		/// <summary>
		/// Marks a column of the active sheet to be autofitted when the report ends.
		/// </summary>
		public abstract void MarkColForAutofit(int col, bool autofit, double adjustment, int adjustmentFixed, int minWidth, int maxWidth, bool isMerged);

		/// <summary>
		/// Copies the widths and formats of count columns of a sheet of sourceWorkbook, from firstSourceCol, to the
		/// columns of the active sheet from destCol.
		/// </summary>
		public void CopyColFormats(ExcelFile sourceWorkbook, int sourceSheet, int firstSourceCol, int destCol, int count)
		{
			int saveSheet = sourceWorkbook.ActiveSheet;
			sourceWorkbook.ActiveSheet = sourceSheet;
			try
			{
				for (int i = 0; i < count; i++)
				{
					int srcCol = firstSourceCol + i;
					int XF = sourceWorkbook.GetColFormat(srcCol);
					SetColWidth(destCol + i, sourceWorkbook.GetColWidth(srcCol));
					SetColHidden(destCol + i, sourceWorkbook.GetColHidden(srcCol));
					if (XF >= 0)
					{
						if (sourceWorkbook == this) SetColFormat(destCol + i, XF);
						else SetColFormat(destCol + i, AddFormat(sourceWorkbook.GetFormat(XF)));
					}
				}
			}
			finally
			{
				sourceWorkbook.ActiveSheet = saveSheet;
			}
		}

		/// <summary>
		/// Sets the format of a column of the active sheet.
		/// </summary>
		public abstract void SetColFormat(int col, int XF);

		/// <summary>
		/// Changes the parts of the format of a row of the active sheet that applyFormat selects to those of
		/// newFormat, in the row format and in each cell of the row. With exteriorBorders the left and right
		/// borders are only the outline of the row (the first and the last column); top and bottom go to every cell.
		/// </summary>
		public void SetRowFormat(int row, TFlxFormat newFormat, TFlxApplyFormat applyFormat, bool exteriorBorders)
		{
			int rowXF = GetRowFormat(row);
			TFlxFormat rowFormat = GetFormat(rowXF < 0 ? DefaultFormatId : rowXF);
			if (OutlineApply(applyFormat, exteriorBorders, false, false, true).Apply(rowFormat, newFormat)) SetRowFormat(row, AddFormat(rowFormat));

			for (int index = ColCountInRow(row); index > 0; index--)
			{
				int col = ColFromIndex(row, index);
				TFlxApplyFormat apply = OutlineApply(applyFormat, exteriorBorders, col == 1, col == FlxConsts.Max_Columns + 1, true);
				SetCellFormat(row, col, row, col, newFormat, apply, false);
			}
		}

		/// <summary>
		/// Changes the parts of the format of a column of the active sheet that applyFormat selects to those of
		/// newFormat, in the column format and in each cell of the column. With exteriorBorders the top and bottom
		/// borders are only the outline of the column (the first and the last row); left and right go to every cell.
		/// </summary>
		public void SetColFormat(int col, TFlxFormat newFormat, TFlxApplyFormat applyFormat, bool exteriorBorders)
		{
			int colXF = GetColFormat(col);
			TFlxFormat colFormat = GetFormat(colXF < 0 ? DefaultFormatId : colXF);
			if (OutlineApply(applyFormat, exteriorBorders, false, false, false).Apply(colFormat, newFormat)) SetColFormat(col, AddFormat(colFormat));

			int rowCount = GetRowCount(ActiveSheet);
			for (int row = 1; row <= rowCount; row++)
			{
				for (int index = ColCountInRow(row); index > 0; index--)
				{
					if (ColFromIndex(row, index) != col) continue;
					TFlxApplyFormat apply = OutlineApply(applyFormat, exteriorBorders, row == 1, row == FlxConsts.Max_Rows + 1, false);
					SetCellFormat(row, col, row, col, newFormat, apply, false);
					break;
				}
			}
		}

		/// <summary>
		/// The parts of applyFormat that a cell of a whole row (isRow) or column gets: with exteriorBorders, the
		/// borders across the row or column apply only at its first and last cell.
		/// </summary>
		private static TFlxApplyFormat OutlineApply(TFlxApplyFormat applyFormat, bool exteriorBorders, bool isFirst, bool isLast, bool isRow)
		{
			if (!exteriorBorders) return applyFormat;
			TFlxApplyFormat result = (TFlxApplyFormat)applyFormat.Clone();
			if (isRow)
			{
				result.Borders.Left = applyFormat.Borders.Left && isFirst;
				result.Borders.Right = applyFormat.Borders.Right && isLast;
			}
			else
			{
				result.Borders.Top = applyFormat.Borders.Top && isFirst;
				result.Borders.Bottom = applyFormat.Borders.Bottom && isLast;
			}
			return result;
		}

		#endregion

		#region Ranges
		/// <summary>
		/// Inserts a page break after a row of the active sheet.
		/// </summary>
		public void InsertHPageBreak(int row)
		{
			InsertHPageBreak(row, true);
		}

		/// <summary>
		/// Inserts a page break after a column of the active sheet.
		/// </summary>
		public void InsertVPageBreak(int col)
		{
			InsertVPageBreak(col, true);
		}

		/// <summary>
		/// Inserts count copies of a range of the active sheet at destRow, destCol.
		/// </summary>
		public void InsertAndCopyRange(TXlsCellRange sourceRange, int destRow, int destCol, int count, TFlxInsertMode insertMode, TRangeCopyMode copyMode)
		{
			InsertAndCopyRange(sourceRange, destRow, destCol, count, insertMode, copyMode, null, 0);
		}

		/// <summary>
		/// Inserts count copies of a range of sourceWorkbook (or this workbook, when null) at destRow, destCol of the
		/// active sheet.
		/// </summary>
		public void InsertAndCopyRange(TXlsCellRange sourceRange, int destRow, int destCol, int count, TFlxInsertMode insertMode, TRangeCopyMode copyMode, ExcelFile sourceWorkbook, int sourceSheet)
		{
			InsertAndCopyRange(sourceRange, destRow, destCol, count, insertMode, copyMode, sourceWorkbook, sourceSheet, null);
		}

		/// <summary>
		/// Inserts count copies of a range of sourceWorkbook (or this workbook, when null) at destRow, destCol of the
		/// active sheet. When objectsInRange is not null, the objects copied and the shape ids of their copies are
		/// recorded in it.
		/// </summary>
		public abstract void InsertAndCopyRange(TXlsCellRange sourceRange, int destRow, int destCol, int count, TFlxInsertMode insertMode, TRangeCopyMode copyMode, ExcelFile sourceWorkbook, int sourceSheet, TExcelObjectList objectsInRange);

		/// <summary>
		/// Adds to objects the objects of the active sheet that are inside a range of cells.
		/// </summary>
		public abstract void GetObjectsInRange(TXlsCellRange range, TExcelObjectList objects);

		/// <summary>
		/// Deletes a range of the active sheet, shifting the cells as insertMode says.
		/// </summary>
		public void DeleteRange(TXlsCellRange cellRange, TFlxInsertMode insertMode)
		{
			DeleteRange(ActiveSheet, ActiveSheet, cellRange, insertMode);
		}

		/// <summary>
		/// Deletes a range in the sheets sheet1 to sheet2.
		/// </summary>
		public abstract void DeleteRange(int sheet1, int sheet2, TXlsCellRange cellRange, TFlxInsertMode insertMode);

		/// <summary>
		/// Moves a range of the active sheet to newRow, newCol.
		/// </summary>
		public abstract void MoveRange(TXlsCellRange cellRange, int newRow, int newCol, TFlxInsertMode insertMode, bool moveFormats);

		/// <summary>
		/// Merges a range of cells of the active sheet.
		/// </summary>
		public abstract void MergeCells(int firstRow, int firstCol, int lastRow, int lastCol);

		/// <summary>
		/// The merged range a cell of the active sheet is in; a single cell when it isn't merged.
		/// </summary>
		public abstract TXlsCellRange CellMergedBounds(int row, int col);

		/// <summary>
		/// The next merged range of the active sheet, or null when there are no more. Start with TCellMergedState.Init().
		/// </summary>
		public abstract TXlsCellRange CellMergedNext(ref TCellMergedState state);

		/// <summary>
		/// Recalculates the formulas of the workbook; with forced, also when nothing changed.
		/// </summary>
		public abstract void Recalc(bool forced);

		/// <summary>
		/// Recalculates all formulas.
		/// </summary>
		public void Recalc()
		{
			Recalc(true);
		}

		/// <summary>
		/// The what-if (data) table that holds a cell, or null; rowInputCell and colInputCell get its input cells.
		/// </summary>
		public abstract TXlsCellRange GetWhatIfTable(int sheet, int row, int col, out TCellAddress rowInputCell, out TCellAddress colInputCell);

		/// <summary>
		/// Value of a formula as if it were in a cell.
		/// </summary>
		public abstract object RecalcRelativeFormula(int sheet, int row, int col, string formula);

		/// <summary>
		/// Deletes a range in the sheets sheet1 to sheet2. When insertMode only clears the range (NoneDown or
		/// NoneRight) and clearFormats is false, the values go and the cells keep their formats; else it is
		/// <see cref="DeleteRange(int, int, TXlsCellRange, TFlxInsertMode)"/>.
		/// </summary>
		public void DeleteRange(int sheet1, int sheet2, TXlsCellRange cellRange, TFlxInsertMode insertMode, bool clearFormats)
		{
			bool onlyClear = insertMode == TFlxInsertMode.NoneDown || insertMode == TFlxInsertMode.NoneRight;
			if (clearFormats || !onlyClear)
			{
				DeleteRange(sheet1, sheet2, cellRange, insertMode);
				return;
			}

			for (int sheet = sheet1; sheet <= sheet2; sheet++)
			{
				int lastRow = Math.Min(cellRange.Bottom, GetRowCount(sheet));
				for (int row = cellRange.Top; row <= lastRow; row++)
				{
					for (int index = ColCountInRow(sheet, row); index > 0; index--)
					{
						int col = ColFromIndex(sheet, row, index);
						if (col < cellRange.Left || col > cellRange.Right) continue;
						SetCellValue(sheet, row, col, null, GetCellFormat(sheet, row, col));
					}
				}
			}
		}

		#endregion

		#region AutoFilter
		/// <summary>
		/// Sets the AutoFilter of the active sheet on row, over the columns col1 to col2.
		/// </summary>
		public abstract void SetAutoFilter(int row, int col1, int col2);

		/// <summary>
		/// The range of the AutoFilter of the active sheet, or null when it has none.
		/// </summary>
		public abstract TXlsCellRange GetAutoFilterRange();
		#endregion

		#region Names and tables
		/// <summary>
		/// Number of named ranges in the workbook.
		/// </summary>
		public abstract int NamedRangeCount { get; }

		/// <summary>
		/// A named range by index (1-based).
		/// </summary>
		public abstract TXlsNamedRange GetNamedRange(int index);

		/// <summary>
		/// A named range by name and local sheet (0 for a global name), or null. With refersToSheetIndex positive,
		/// only a name that refers to that sheet is returned.
		/// </summary>
		public TXlsNamedRange GetNamedRange(string name, int refersToSheetIndex, int localSheetIndex)
		{
			int i = FindNamedRange(name, localSheetIndex);
			if (i < 1) return null;
			TXlsNamedRange result = GetNamedRange(i);
			if (refersToSheetIndex > 0 && result.SheetIndex != refersToSheetIndex) return null;
			return result;
		}

		/// <summary>
		/// A global named range by name, or null.
		/// </summary>
		public TXlsNamedRange GetNamedRange(string name, int refersToSheetIndex)
		{
			return GetNamedRange(name, refersToSheetIndex, 0);
		}

		/// <summary>
		/// Index (1-based) of the name with this text and local sheet (0 for global), or -1.
		/// </summary>
		public abstract int FindNamedRange(string name, int localSheet);

		/// <summary>
		/// A table by name (ignoring case, as Excel does), or null.
		/// </summary>
		public TTableDefinition GetTable(string tableName)
		{
			return GetTable(tableName, true);
		}

		/// <summary>
		/// A table by name, or null; with caseInsensitive false the case must match too.
		/// </summary>
		public abstract TTableDefinition GetTable(string tableName, bool caseInsensitive);

		/// <summary>
		/// Sheet of a table, or -1 when there is no table with that name.
		/// </summary>
		public abstract int GetTableSheet(string tableName);

		/// <summary>
		/// True if the workbook has a table with that name.
		/// </summary>
		public bool HasTable(string tableName)
		{
			return GetTable(tableName) != null;
		}

		/// <summary>
		/// The table that holds a cell, or null.
		/// </summary>
		public abstract TTableDefinition GetTableAtCell(int sheet, int row, int col);

		/// <summary>
		/// Name of the table that holds a cell, or null.
		/// </summary>
		public string GetTableName(int sheet, int row, int col)
		{
			TTableDefinition table = GetTableAtCell(sheet, row, col);
			return table == null ? null : table.Name;
		}

		/// <summary>
		/// Number of tables in the active sheet.
		/// </summary>
		public abstract int TableCountInSheet { get; }

		/// <summary>
		/// A table of the active sheet (1-based, up to <see cref="TableCountInSheet"/>).
		/// </summary>
		public abstract TTableDefinition GetTable(int tableIndex);

		/// <summary>
		/// Gives a table a new name; the formulas that name the table follow it.
		/// </summary>
		public abstract void RenameTable(string oldName, string newName);

		#endregion

		#region Hyperlinks
		/// <summary>
		/// Number of hyperlinks in the active sheet.
		/// </summary>
		public abstract int HyperLinkCount { get; }

		/// <summary>
		/// A hyperlink of the active sheet (1-based).
		/// </summary>
		public abstract THyperLink GetHyperLink(int hyperLinkIndex);

		/// <summary>
		/// The cells a hyperlink of the active sheet covers.
		/// </summary>
		public abstract TXlsCellRange GetHyperLinkCellRange(int hyperLinkIndex);

		/// <summary>
		/// Calls action for each hyperlink of the active sheet that touches range (all when range is null).
		/// </summary>
		public void LoopHyperLinks(TXlsCellRange range, bool onlyFullyInside, Action<THyperLink, TXlsCellRange> action)
		{
			for (int i = HyperLinkCount; i > 0; i--)
			{
				TXlsCellRange cr = GetHyperLinkCellRange(i);
				if (range != null)
				{
					if (onlyFullyInside)
					{
						if (cr.Top < range.Top || cr.Bottom > range.Bottom || cr.Left < range.Left || cr.Right > range.Right) continue;
					}
					else if (cr.Bottom < range.Top || cr.Top > range.Bottom || cr.Right < range.Left || cr.Left > range.Right) continue;
				}
				action(GetHyperLink(i), cr);
			}
		}

		/// <summary>
		/// Adds a hyperlink over a range of cells of the active sheet.
		/// </summary>
		public abstract void AddHyperLink(TXlsCellRange cellRange, THyperLink value);

		/// <summary>
		/// Removes a hyperlink of the active sheet (1-based); the links after it move down one place.
		/// </summary>
		public abstract void DeleteHyperLink(int hyperLinkIndex);

		#endregion

		#region Comments
		/// <summary>
		/// Last row of the active sheet with comments.
		/// </summary>
		public abstract int CommentRowCount();

		/// <summary>
		/// Number of comments in a row of the active sheet.
		/// </summary>
		public abstract int CommentCountRow(int row);

		/// <summary>
		/// Text of a comment in a row of the active sheet (by its 1-based index in the row).
		/// </summary>
		public abstract TRichString GetCommentRow(int row, int commentIndex);

		/// <summary>
		/// Column of a comment in a row of the active sheet.
		/// </summary>
		public abstract int GetCommentRowCol(int row, int commentIndex);

		/// <summary>
		/// Properties of a comment in a row of the active sheet.
		/// </summary>
		public abstract TCommentProperties GetCommentPropertiesRow(int row, int commentIndex);

		/// <summary>
		/// Text of the comment of a cell of the active sheet, empty when it has none.
		/// </summary>
		public TRichString GetComment(int row, int col)
		{
			for (int i = CommentCountRow(row); i > 0; i--)
			{
				if (GetCommentRowCol(row, i) == col) return GetCommentRow(row, i);
			}
			return new TRichString();
		}

		/// <summary>
		/// Sets the comment of a cell of the active sheet.
		/// </summary>
		public abstract void SetComment(int row, int col, TRichString value, string author, TCommentProperties commentProperties);

		/// <summary>
		/// An anchor whose size fits the text of a comment.
		/// </summary>
		public abstract TClientAnchor AutofitComment(TRichString comment, double aspectRatio, bool autofitFont, double widthMult, double heightMult, TClientAnchor anchor);

		/// <summary>
		/// Sets the comment of a cell of the active sheet with no author and the standard box; null or empty
		/// removes it.
		/// </summary>
		public void SetComment(int row, int col, TRichString value)
		{
			SetComment(row, col, value, String.Empty, null);
		}

		/// <summary>
		/// Sets the comment of a cell of the active sheet from plain text, with no author and the standard box;
		/// null or empty removes it.
		/// </summary>
		public void SetComment(int row, int col, string value)
		{
			SetComment(row, col, value == null ? null : new TRichString(value));
		}

		#endregion

		#region Objects
		/// <summary>
		/// Number of objects (shapes, images, controls) in the active sheet.
		/// </summary>
		public abstract int ObjectCount { get; }

		/// <summary>
		/// Properties of an object of the active sheet.
		/// </summary>
		public TShapeProperties GetObjectProperties(int objectIndex, bool getShapeOptions)
		{
			return GetObjectProperties(objectIndex, null, getShapeOptions);
		}

		/// <summary>
		/// Properties of an object of the active sheet, by index or, when objectPath is not null, by path.
		/// </summary>
		public abstract TShapeProperties GetObjectProperties(int objectIndex, string objectPath, bool getShapeOptions);

		/// <summary>
		/// Reads the image of an object into imageData.
		/// </summary>
		public void GetImage(int imageIndex, string objectPath, ref TXlsImgType imageType, Stream imageData)
		{
			GetImage(imageIndex, objectPath, ref imageType, imageData, false);
		}

		/// <summary>
		/// Reads the image of an object into imageData; with usesObjectIndex, imageIndex is an object index.
		/// </summary>
		public abstract void GetImage(int imageIndex, string objectPath, ref TXlsImgType imageType, Stream imageData, bool usesObjectIndex);

		/// <summary>
		/// Reads the alternate (svg) image of an object into outStream; with usesObjectIndex, imageIndex is an
		/// object index.
		/// </summary>
		public abstract void GetImageAlternate(int imageIndex, string objectPath, out TXlsImgType imageType, Stream outStream, bool usesObjectIndex);

		/// <summary>
		/// Changes the text of an object of the active sheet, found by objectIndex and objectPath as in
		/// GetObjectProperties.
		/// </summary>
		public abstract void SetObjectText(int objectIndex, string objectPath, TRichString text);

		/// <summary>
		/// The background image of the active sheet, or null.
		/// </summary>
		public abstract byte[] GetSheetBackground(out TXlsImgType imageType);

		/// <summary>
		/// State of a checkbox.
		/// </summary>
		public abstract TCheckboxState GetCheckboxState(int objectIndex, string objectPath);

		/// <summary>
		/// True if a radio button is checked.
		/// </summary>
		public abstract bool GetRadioButtonState(int objectIndex, string objectPath);

		/// <summary>
		/// Selected item of a list box or combo box (1-based), or 0.
		/// </summary>
		public abstract int GetObjectSelection(int objectIndex, string objectPath);

		/// <summary>
		/// Range that fills a list box or combo box, or null.
		/// </summary>
		public abstract TCellAddressRange GetObjectInputRange(int objectIndex, string objectPath);

		/// <summary>
		/// Properties of a spin control or scroll bar.
		/// </summary>
		public abstract TSpinProperties GetObjectSpinProperties(int objectIndex, string objectPath);

		/// <summary>
		/// Value of a spin control or scroll bar.
		/// </summary>
		public abstract int GetObjectSpinValue(int objectIndex, string objectPath);

		/// <summary>
		/// Sets a property of an object of the active sheet (found by objectIndex and objectPath) to value; null
		/// removes the property.
		/// </summary>
		public abstract void SetObjectProperty(int objectIndex, string objectPath, TShapeOption shapeProperty, object value);

		/// <summary>
		/// Sets one of the booleans that a property of an object of the active sheet holds as a set of bits;
		/// positionInSet is the bit of the boolean.
		/// </summary>
		public abstract void SetObjectProperty(int objectIndex, string objectPath, TShapeOption shapeProperty, int positionInSet, bool value);

		/// <summary>
		/// Deletes an object of the active sheet, found by objectIndex and objectPath.
		/// </summary>
		public abstract void DeleteObject(int objectIndex, string objectPath);

		/// <summary>
		/// Moves or resizes an object of the active sheet, found by objectIndex and objectPath, to anchor.
		/// </summary>
		public abstract void SetObjectAnchor(int objectIndex, string objectPath, TClientAnchor anchor);

		/// <summary>
		/// Replaces the picture of an image of the active sheet with data (png, jpeg, gif, bmp, emf or wmf bytes).
		/// With usesObjectIndex, imageIndex and objectPath find the image among all objects as in
		/// <see cref="GetObjectProperties(int, string, bool)"/>; else imageIndex counts images only.
		/// </summary>
		public abstract void SetImage(int imageIndex, byte[] data, bool usesObjectIndex, string objectPath);

		/// <summary>
		/// The properties of the object of the active sheet with a shape id, looking inside groups too; null when
		/// no object has that id.
		/// </summary>
		public TShapeProperties GetObjectPropertiesByShapeId(long shapeId, bool getShapeOptions)
		{
			int count = ObjectCount;
			for (int i = 1; i <= count; i++)
			{
				TShapeProperties found = FindShapeById(GetObjectProperties(i, getShapeOptions), shapeId);
				if (found != null) return found;
			}
			return null;
		}

		private static TShapeProperties FindShapeById(TShapeProperties shape, long shapeId)
		{
			if (shape == null) return null;
			if (shape.ShapeId == shapeId) return shape;
			for (int k = 1; k <= shape.ChildrenCount; k++)
			{
				TShapeProperties found = FindShapeById(shape.Children(k), shapeId);
				if (found != null) return found;
			}
			return null;
		}

		#endregion

		#region Printing
		/// <summary>
		/// Page options of the active sheet.
		/// </summary>
		public abstract TPrintOptions PrintOptions { get; set; }

		// Page breaks under the names the report's page break tags call.
		internal void Successor(int row, bool aGoesAfter) { InsertHPageBreak(row, aGoesAfter); }
		internal void IsComplete(int col, bool aGoesAfter) { InsertVPageBreak(col, aGoesAfter); }

		/// <summary>
		/// True when the sheet prints in black and white.
		/// </summary>
		public bool PrintBlackAndWhite
		{
			get { return (PrintOptions & TPrintOptions.NoColor) != 0; }
			set { if (value) PrintOptions |= TPrintOptions.NoColor; else PrintOptions &= ~TPrintOptions.NoColor; }
		}

		/// <summary>
		/// True when the sheet prints in landscape (a sheet whose orientation is not set prints in portrait).
		/// </summary>
		public bool PrintLandscape
		{
			get { return (PrintOptions & (TPrintOptions.Orientation | TPrintOptions.NoOrient)) == 0; }
			set { if (value) PrintOptions &= ~TPrintOptions.Orientation; else PrintOptions |= TPrintOptions.Orientation; }
		}

		/// <summary>
		/// True when the row and column headings print.
		/// </summary>
		public abstract bool PrintHeadings { get; set; }

		/// <summary>
		/// True when the grid lines print.
		/// </summary>
		public abstract bool PrintGridLines { get; set; }

		/// <summary>
		/// True when the sheet is centered horizontally on the page.
		/// </summary>
		public abstract bool PrintHCentered { get; set; }

		/// <summary>
		/// True when the sheet is centered vertically on the page.
		/// </summary>
		public abstract bool PrintVCentered { get; set; }

		/// <summary>
		/// True when the sheet is scaled to fit <see cref="PrintNumberOfHorizontalPages"/> by <see cref="PrintNumberOfVerticalPages"/>.
		/// </summary>
		public abstract bool PrintToFit { get; set; }

		/// <summary>
		/// Pages wide the sheet fits in when <see cref="PrintToFit"/>; 0 for any.
		/// </summary>
		public abstract int PrintNumberOfHorizontalPages { get; set; }

		/// <summary>
		/// Pages tall the sheet fits in when <see cref="PrintToFit"/>; 0 for any.
		/// </summary>
		public abstract int PrintNumberOfVerticalPages { get; set; }

		/// <summary>
		/// Print zoom, from 10 to 400.
		/// </summary>
		public abstract int PrintScale { get; set; }

		/// <summary>
		/// Number of the first page, or null for automatic.
		/// </summary>
		public abstract int? PrintFirstPageNumber { get; set; }

		/// <summary>
		/// How comments print.
		/// </summary>
		public abstract TPrintComments PrintComments { get; set; }

		/// <summary>
		/// How errors print.
		/// </summary>
		public abstract TPrintErrors PrintErrors { get; set; }

		/// <summary>
		/// Paper size of the active sheet.
		/// </summary>
		public abstract TPaperSize PrintPaperSize { get; set; }

		/// <summary>
		/// Size of the paper of the active sheet, in hundredths of an inch.
		/// </summary>
		public abstract TPaperDimensions PrintPaperDimensions { get; }

		/// <summary>
		/// Margins of the active sheet, in inches.
		/// </summary>
		public abstract TXlsMargins GetPrintMargins();

		/// <summary>
		/// Sets the margins of the active sheet, in inches.
		/// </summary>
		public abstract void SetPrintMargins(TXlsMargins margins);

		/// <summary>
		/// Headers and footers of the active sheet.
		/// </summary>
		public abstract THeaderAndFooter GetPageHeaderAndFooter();

		/// <summary>
		/// Sets the headers and footers of the active sheet.
		/// </summary>
		public abstract void SetPageHeaderAndFooter(THeaderAndFooter headerAndFooter);

		/// <summary>
		/// Header of the pages of the active sheet.
		/// </summary>
		public string PageHeader
		{
			get { return GetPageHeaderAndFooter().DefaultHeader; }
		}

		/// <summary>
		/// Footer of the pages of the active sheet.
		/// </summary>
		public string PageFooter
		{
			get { return GetPageHeaderAndFooter().DefaultFooter; }
		}

		/// <summary>
		/// Splits the text of a header or footer in its left, center and right sections (the codes &amp;L, &amp;C and &amp;R).
		/// </summary>
		public void FillPageHeaderOrFooter(string text, ref string leftSection, ref string centerSection, ref string rightSection)
		{
			leftSection = string.Empty;
			centerSection = string.Empty;
			rightSection = string.Empty;
			if (text == null) return;
			int section = 1;
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < text.Length; i++)
			{
				if (text[i] == '&' && i + 1 < text.Length)
				{
					char c = char.ToUpperInvariant(text[i + 1]);
					if (c == 'L' || c == 'C' || c == 'R')
					{
						StoreSection(section, sb.ToString(), ref leftSection, ref centerSection, ref rightSection);
						sb.Length = 0;
						section = c == 'L' ? 0 : c == 'C' ? 1 : 2;
						i++;
						continue;
					}
					sb.Append(text[i]).Append(text[i + 1]);
					i++;
					continue;
				}
				sb.Append(text[i]);
			}
			StoreSection(section, sb.ToString(), ref leftSection, ref centerSection, ref rightSection);
		}

		/// <summary>
		/// Returns one section of a page header or footer (as split by <see cref="FillPageHeaderOrFooter"/>) as HTML: the codes
		/// for page numbers, dates, file and sheet names are replaced by their values, the font codes become font tags or spans
		/// around the text they apply to, and the image code (&amp;G) is replaced by <paramref name="imageTag"/>.
		/// </summary>
		/// <param name="section">Text of the section, with its codes.</param>
		/// <param name="imageTag">HTML written in place of the image code, or null to write nothing there.</param>
		/// <param name="pageNumber">Number written for the code &amp;P.</param>
		/// <param name="pageCount">Number written for the code &amp;N.</param>
		/// <param name="version">Version of HTML written.</param>
		/// <param name="encoding">Encoding of the HTML; characters it can't hold are written as entities.</param>
		/// <param name="htmlFontEvent">Decides the font families written, or null.</param>
		public string GetPageHeaderOrFooterAsHtml(string section, string imageTag, int pageNumber, int pageCount, THtmlVersion version, Encoding encoding, IHtmlFontEvent htmlFontEvent)
		{
			if (section == null) return string.Empty;
			THtmlStyle style = version == THtmlVersion.Html_32 ? THtmlStyle.Simple : THtmlStyle.Css;
			TFlxFont baseFont = new TFlxFont();
			TFlxFont font = new TFlxFont();
			StringBuilder result = new StringBuilder();
			StringBuilder text = new StringBuilder();
			StringBuilder closingTags = null;

			for (int i = 0; i < section.Length; i++)
			{
				if (section[i] != '&' || i + 1 >= section.Length)
				{
					text.Append(section[i]);
					continue;
				}

				i++;
				char c = section[i];
				switch (char.ToUpperInvariant(c))
				{
					case '&': text.Append('&'); continue;
					case 'P': text.Append(pageNumber + ReadPageOffset(section, ref i)); continue;
					case 'N': text.Append(pageCount); continue;
					case 'D': text.Append(DateTime.Now.ToShortDateString()); continue;
					case 'T': text.Append(DateTime.Now.ToShortTimeString()); continue;
					case 'F': text.Append(Path.GetFileName(ActiveFileName ?? string.Empty)); continue;
					case 'Z':
						string dir = string.IsNullOrEmpty(ActiveFileName) ? null : Path.GetDirectoryName(ActiveFileName);
						if (!string.IsNullOrEmpty(dir)) text.Append(dir).Append(Path.DirectorySeparatorChar);
						continue;
					case 'A': text.Append(SheetName); continue;
				}

				//What follows changes the font or writes an image: the text so far is written in the font it had.
				WriteHeaderText(result, text, version, encoding);
				TFlxFont oldFont = (TFlxFont)font.Clone();
				switch (char.ToUpperInvariant(c))
				{
					case 'G': if (imageTag != null) result.Append(imageTag); break;
					case 'B': font.Style ^= TFlxFontStyles.Bold; break;
					case 'I': font.Style ^= TFlxFontStyles.Italic; break;
					case 'S': font.Style ^= TFlxFontStyles.StrikeOut; break;
					case 'U': font.Underline = font.Underline == TFlxUnderline.Single ? TFlxUnderline.None : TFlxUnderline.Single; break;
					case 'E': font.Underline = font.Underline == TFlxUnderline.Double ? TFlxUnderline.None : TFlxUnderline.Double; break;
					case 'X': font.Style = (font.Style & ~TFlxFontStyles.Subscript) ^ TFlxFontStyles.Superscript; break;
					case 'Y': font.Style = (font.Style & ~TFlxFontStyles.Superscript) ^ TFlxFontStyles.Subscript; break;
					case '"':
						int close = section.IndexOf('"', i + 1);
						if (close < 0) close = section.Length;
						string[] nameAndStyle = section.Substring(i + 1, close - i - 1).Split(',');
						if (nameAndStyle[0].Trim() != "-") font.Name = nameAndStyle[0].Trim();
						if (nameAndStyle.Length > 1)
						{
							string fs = nameAndStyle[1].ToUpperInvariant();
							font.Style &= ~(TFlxFontStyles.Bold | TFlxFontStyles.Italic);
							if (fs.Contains("BOLD")) font.Style |= TFlxFontStyles.Bold;
							if (fs.Contains("ITALIC")) font.Style |= TFlxFontStyles.Italic;
						}
						i = close;
						break;
					case 'K':
						//A colour as RRGGBB, or a theme colour (ttSnnn) that is skipped.
						if (i + 6 < section.Length)
						{
							int rgb;
							if (int.TryParse(section.Substring(i + 1, 6), System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture, out rgb))
							{
								font.Color = TExcelColor.FromArgb(rgb);
							}
							i += 6;
						}
						break;
					default:
						if (char.IsDigit(c))
						{
							int start = i;
							while (i + 1 < section.Length && char.IsDigit(section[i + 1])) i++;
							font.Size20 = int.Parse(section.Substring(start, i - start + 1), System.Globalization.CultureInfo.InvariantCulture) * 20;
						}
						//Outline (&O), shadow (&H) and unknown codes have nothing to write.
						break;
				}

				if (!font.Equals(oldFont))
				{
					if (closingTags != null) result.Append(closingTags.ToString());
					closingTags = null;
					result.Append(THtmlTagCreator.CanBuildFrom(this, font, baseFont, version, style, ref closingTags, htmlFontEvent, false, true, 1, 1));
				}
			}

			WriteHeaderText(result, text, version, encoding);
			if (closingTags != null) result.Append(closingTags.ToString());
			return result.ToString();
		}

		/// <summary>
		/// Reads the offset that may follow the page number code (as in &amp;P+1 or &amp;P-2), moving i past it.
		/// </summary>
		private static int ReadPageOffset(string section, ref int i)
		{
			if (i + 2 >= section.Length || (section[i + 1] != '+' && section[i + 1] != '-') || !char.IsDigit(section[i + 2])) return 0;
			int sign = section[i + 1] == '-' ? -1 : 1;
			int start = i + 2;
			int end = start;
			while (end < section.Length && char.IsDigit(section[end])) end++;
			i = end - 1;
			return sign * int.Parse(section.Substring(start, end - start), System.Globalization.CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Writes the pending text of a header or footer, encoded, and empties it.
		/// </summary>
		private static void WriteHeaderText(StringBuilder result, StringBuilder text, THtmlVersion version, Encoding encoding)
		{
			if (text.Length == 0) return;
			result.Append(THtmlEntities.EncodeAsHtml(text.ToString(), version, encoding, TEnterStyle.Br));
			text.Length = 0;
		}

		private static void StoreSection(int section, string s, ref string leftSection, ref string centerSection, ref string rightSection)
		{
			switch (section)
			{
				case 0: leftSection += s; break;
				case 1: centerSection += s; break;
				default: rightSection += s; break;
			}
		}

		/// <summary>
		/// Properties of the image in a header or footer section, or null.
		/// </summary>
		public abstract THeaderOrFooterImageProperties GetHeaderOrFooterImageProperties(THeaderAndFooterKind section, THeaderAndFooterPos imagePos);

		/// <summary>
		/// Reads the image in a header or footer section into imageData.
		/// </summary>
		public abstract void GetHeaderOrFooterImage(THeaderAndFooterKind section, THeaderAndFooterPos imagePos, ref TXlsImgType imageType, Stream imageData);

		/// <summary>
		/// Height of the headings row when rendering, in twips; negative to measure it from the font.
		/// </summary>
		public abstract int HeadingRowHeight { get; set; }

		/// <summary>
		/// Width of the headings column when rendering; negative to measure it from the font.
		/// </summary>
		public abstract int HeadingColWidth { get; set; }

		/// <summary>
		/// Percent of the cell margins used when rendering.
		/// </summary>
		public abstract double CellMarginFactor { get; set; }

		/// <summary>
		/// Percent of the line height used between lines of text when rendering.
		/// </summary>
		public abstract double Linespacing { get; set; }

		/// <summary>
		/// How cell indentation scales when rendering.
		/// </summary>
		public abstract TCellIndentationRendering CellIndentationRendering { get; set; }

		/// <summary>
		/// Correction applied to row heights when rendering.
		/// </summary>
		public abstract double HeightCorrection { get; set; }

		/// <summary>
		/// Correction applied to column widths when rendering.
		/// </summary>
		public abstract double WidthCorrection { get; set; }

		/// <summary>
		/// Scaling of the screen in percent (100 is a 96 dpi screen), used to measure objects in pixels as that screen shows them.
		/// </summary>
		public abstract int ScreenScaling { get; set; }

		/// <summary>
		/// Height of rows with no height of their own, in twips.
		/// </summary>
		public abstract int DefaultRowHeight { get; set; }

		/// <summary>
		/// Height that empty rows show with, in twips.
		/// </summary>
		public abstract int DefaultRowHeightVisual(bool wrap);

		/// <summary>
		/// Cached width of the default font.
		/// </summary>
		public abstract TCachedFontWidth GetCachedFont0();

		/// <summary>
		/// Sets the cached width of the default font.
		/// </summary>
		public abstract void SetCachedFont0(TCachedFontWidth value);
		#endregion

		#region Options
		/// <summary>
		/// Whether formulas read and write in A1 or R1C1 style.
		/// </summary>
		public TReferenceStyle FormulaReferenceStyle
		{
			get { return OneGig.ActualUri; }
			set { OneGig.ActualUri = value; }
		}

		/// <summary>
		/// The reference style that formulas are read and written with, as the cell readers and the formula
		/// converters take it (by reference).
		/// </summary>
		internal FermionTerm OneGig;

		/// <summary>
		/// When true, reading a formula cell returns its result, not the formula.
		/// </summary>
		public abstract bool IgnoreFormulaText { get; set; }

		/// <summary>
		/// True when circular references are iterated.
		/// </summary>
		public abstract bool OptionsRecalcCircularReferences { get; set; }

		/// <summary>
		/// Iterations for circular references.
		/// </summary>
		public abstract int OptionsRecalcMaxIterations { get; set; }

		/// <summary>
		/// Change below which circular references stop iterating.
		/// </summary>
		public abstract double OptionsRecalcMaxChange { get; set; }

		/// <summary>
		/// Which objects show.
		/// </summary>
		public abstract THideObjects OptionsHideObjects { get; set; }

		/// <summary>
		/// The Excel version whose recalculation the file asks for.
		/// </summary>
		public abstract TRecalcVersion RecalcVersion { get; set; }
		#endregion

		#region Document properties
		/// <summary>
		/// A standard document property, or null.
		/// </summary>
		public object GetProperty(TPropertyId propertyId)
		{
			return SanitizeName(propertyId);
		}

		/// <summary>
		/// Sets a standard document property.
		/// </summary>
		public void SetProperty(TPropertyId propertyId, string value)
		{
			SetCulture(propertyId, value);
		}
		#endregion

		#region Formula engine
		/// <summary>
		/// Calls the user defined function of the arguments.
		/// </summary>
		internal abstract object EvaluateUserDefinedFunction(string functionName, TUdfEventArgs arguments, object[] parameters);

		/// <summary>
		/// Notes a formula that the recalculation could not calculate (a missing function, an external book that
		/// is not open...), with the name of that function or book, in the list of unsupported formulas that the
		/// recalculation fills.
		/// </summary>
		internal abstract void CollectMethods(TUnsupportedFormulaErrorType errorType, string functionName);

		internal void GetTileBounds(TUnsupportedFormulaErrorType errorType, string functionName) { CollectMethods(errorType, functionName); }
		internal void ExampleWith(TUnsupportedFormulaErrorType errorType, string functionName) { CollectMethods(errorType, functionName); }
		internal void FromEvent(TUnsupportedFormulaErrorType errorType, string functionName) { CollectMethods(errorType, functionName); }
		internal void GetJoinClauses(TUnsupportedFormulaErrorType errorType, string functionName) { CollectMethods(errorType, functionName); }
		internal void TestSkip(TUnsupportedFormulaErrorType errorType, string functionName) { CollectMethods(errorType, functionName); }
		internal void HandleAwait(TUnsupportedFormulaErrorType errorType, string functionName) { CollectMethods(errorType, functionName); }

		/// <summary>
		/// Attaches to the workbook, for the length of a recalculation, the list that collects the formulas it can't
		/// calculate and the stack of cells being calculated; the recalculation calls it again with nulls when it ends.
		/// Its callers pass true as the last argument.
		/// </summary>
		internal abstract void FindTypeOrNull(TUnsupportedFormulaList unsupportedFormulas, XmlPIMapping<TCellAddressWithFileName> cellStack, bool attach);
		#endregion

		#region Linked workbooks
		/// <summary>
		/// The workbook an external reference names (by its file name), or null when it isn't open.
		/// </summary>
		internal abstract ExcelFile NonJsonPartial(string fileName);

		internal ExcelFile RemoveAll(string fileName) { return NonJsonPartial(fileName); }
		internal ExcelFile IsGlobal(string fileName) { return NonJsonPartial(fileName); }
		internal ExcelFile PermaRef(string fileName) { return NonJsonPartial(fileName); }
		internal ExcelFile AddMark(string fileName) { return NonJsonPartial(fileName); }
		internal ExcelFile ByteAndUShort(string fileName) { return NonJsonPartial(fileName); }
		internal ExcelFile BuildTypes(string fileName) { return NonJsonPartial(fileName); }

		/// <summary>
		/// True if a user defined function with this name (in lower case) is registered.
		/// </summary>
		internal abstract bool IsDefinedFunction(string lowerCaseName);
		#endregion

		#region Document property readers
		internal object CopyDatabase(TPropertyId propertyId) { return GetProperty(propertyId); }
		internal object ParseImpl(TPropertyId propertyId) { return GetProperty(propertyId); }
		internal object GetMemberType(TPropertyId propertyId) { return GetProperty(propertyId); }
		internal object NewObject(TPropertyId propertyId) { return GetProperty(propertyId); }
		internal object Always(TPropertyId propertyId) { return GetProperty(propertyId); }

		// Custom document properties by name, or TDocumentCustomProperty.Empty.
		internal TDocumentCustomProperty QueryImpl(string name) { return DoRead(name); }
		internal TDocumentCustomProperty RemoveFile(string name) { return DoRead(name); }
		internal TDocumentCustomProperty DoKeyPress(string name) { return DoRead(name); }
		internal TDocumentCustomProperty IsSubClass(string name) { return DoRead(name); }
		#endregion
	}
}

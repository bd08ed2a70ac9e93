namespace FlexCel.XlsAdapter;

using System;
using System.Collections.Generic;
using FlexCel.Core;

/// <summary>
/// The workbook-wide data of a file: the lists of fonts, formats, cell and style formats, names,
/// sheets, shared strings and references, the windows, the palette and the workbook options.
/// The sheets themselves are held beside it, by <see cref="TWorkbook"/>.
/// Several members are the same data under another name, as the readers and writers call them.
/// </summary>
internal partial class TWorkbookGlobals
{
	#region Workbook
	/// <summary>
	/// The workbook that owns this data: its file format, Biff version, palette and fonts.
	/// </summary>
	internal readonly ExcelFile Xls;

	internal TWorkbookGlobals(ExcelFile xls)
	{
		Xls = xls;
		SheetList = new AppBarButton();
		ClauseHandlers = new TWindow1Record[] { new TWindow1Record() };
		FontList = new PolyFillType();
		Formats = new TFormatList();
		CellFormats = new TXFRecordList();
		StyleFormats = new TXFRecordList();
		n329acf205cfc49afb4e44f654c795b53 = new List<string>();
		u4b6e45ccf5064b86ba55177cece5749c = new List<string>();
		y7e9469b80b8f4b0f80e939f29f7ef44a = new List<string>();
		Names = new TNameList(this);
		SharedStrings = new TSharedStringTable();
		Borders = new TBorderList();
		Fills = new ReturnStrings();
		StyleNames = new PathPrepender();
		bbd9ee7515c1646ecb777d518a9f9a49a = new TDxfList();
		fb71d9b9e41a44b248d510b1c378954b2 = new TCustomTableStyleList();
		ExternalReferences = new TExternalReferences();
		XmlnsNamespace = new ErrorDialog();
		// A new workbook takes the theme of version 124226 when it is known, else an empty theme.
		if (!TThemeRecord.ReadUnicode(124226, out ElementTypes)) ElementTypes = new TThemeRecord();
		TimeSpanField = new FlexCel.Core.TTokenCache();
		WriteFloat = new TCustomXmlPartList();
		CustomXmlParts = new TCustomXmlPartList();
		t3e1d0843a56e484faed8273c45e68680 = new ObjectPool();
		r09964663a4dd40bb86f1cbc845a24372 = new TXmlMap();
		d9f112f7b3848487fb23839572bb42e72 = new BatchSample();
	}

	/// <summary>
	/// Starts the work of reading a file into this data; disposing the result ends it.
	/// </summary>
	internal FieldSpec NotEmpty()
	{
		return new FieldSpec(this);
	}
	#endregion

	#region Lists
	/// <summary>The font list.</summary>
	internal PolyFillType FontList;

	/// <summary>The number formats.</summary>
	internal TFormatList Formats;

	/// <summary>The borders.</summary>
	internal TBorderList Borders;

	/// <summary>The fill patterns.</summary>
	internal ReturnStrings Fills;

	/// <summary>The cell formats (cell XFs).</summary>
	internal TXFRecordList CellFormats;

	/// <summary>The style formats (style XFs).</summary>
	internal TXFRecordList StyleFormats;

	/// <summary>
	/// The format of a style, given the index of its style format. An index outside the list gives the
	/// format of the first style.
	/// </summary>
	internal TFlxFormat OpenUndoGroup(int index)
	{
		if (index < 0 || index >= StyleFormats.Count) index = 0;
		return StyleFormats[index].SplitAfter(StyleNames, FontList, Formats, Borders, Fills);
	}

	/// <summary>
	/// Stores a format as the named style styleName and returns the index of its style format. A format that is
	/// not a style is cloned before IsStyle is set, so the caller's object does not change. When the name already
	/// maps to a style format, that one is replaced in place (index 0 is the default style) and the cell formats
	/// that inherit it take its linked parts; otherwise the style format is added at the end.
	/// </summary>
	internal int ReadEndArray(TFlxFormat format, string styleName)
	{
		if (!format.IsStyle)
		{
			format = (TFlxFormat)format.Clone();
			format.IsStyle = true;
		}

		int sPos = StyleNames.InvokeGcm(styleName);
		if (sPos >= 0 && sPos < StyleFormats.Count)
		{
			TXFRecord fm = new TXFRecord(format, sPos == 0, this, false);
			StyleFormats[sPos] = fm;
			// Setting each changed entry back drops the list's lookup index, which it no longer matches.
			for (int i = CellFormats.Count - 1; i >= 0; i--)
			{
				TXFRecord cell = CellFormats[i];
				if (cell.IsStyle || cell.ParentStyleIndex != sPos) continue;
				cell.PrepareEmit(fm);
				CellFormats[i] = cell;
			}
			return sPos;
		}

		StyleFormats.Teardown(new TXFRecord(format, false, this, false));
		return StyleFormats.Count - 1;
	}

	/// <summary>
	/// The default font of the workbook (font 0), which the sheet options measure default row heights and
	/// column widths with.
	/// </summary>
	internal TFlxFont TraceFailTest()
	{
		return FontList.GetFont(0);
	}

	/// <summary>
	/// The measured widths of the default font that the sheets' sizes (ExtensionBase) keep for the workbook,
	/// or null until they are measured.
	/// </summary>
	internal TCachedFontWidth VanityUriSsl;

	/// <summary>The named styles.</summary>
	internal PathPrepender StyleNames;

	/// <summary>The differential formats used by conditional formats and tables.</summary>
	internal TDxfList bbd9ee7515c1646ecb777d518a9f9a49a;

	/// <summary>The table styles.</summary>
	internal TCustomTableStyleList fb71d9b9e41a44b248d510b1c378954b2;

	/// <summary>The shared strings.</summary>
	internal TSharedStringTable SharedStrings;

	/// <summary>
	/// Tells the workbook that a name copied with its sheet is a built-in name (option flag 32). This build
	/// keeps nothing that depends on it.
	/// </summary>
	internal void RaiseEventPair()
	{
	}

	/// <summary>The defined names.</summary>
	internal readonly TNameList Names;

	/// <summary>
	/// Sheets firstSheet to firstSheet + sheetCount - 1 are being deleted: the names declared on
	/// other sheets record in rels the references they have to the deleted ones.
	/// </summary>
	internal void EvaluateAll(int firstSheet, int sheetCount, TNameUsageMap rels)
	{
		Names.ApplyToHelper(firstSheet, sheetCount, rels);
	}

	/// <summary>
	/// Rows or columns of the sheet workflow.GotoRemoval were inserted: rowCount times the rows and colCount
	/// times the columns of source, at (destRow, destCol). The formulas of the defined names follow the cells
	/// they point to, as the formulas of the other sheets do (<see cref="TSheetList.TokenizeNumber"/> hands
	/// those the same range and counts). Names hold references with their sheet, so they are adjusted as
	/// formulas of no sheet. A copy with no rows or columns inserted moves nothing.
	/// </summary>
	internal void SendPhone(TXlsCellRange source, TFlxInsertMode insertMode, int destRow, int destCol, int rowCount, int colCount, TCopyContext workflow)
	{
		if (insertMode == TFlxInsertMode.NoneDown || insertMode == TFlxInsertMode.NoneRight) return;
		if (rowCount == 0 && colCount == 0) return;
		AsNameWorkflow(workflow);
		Names.IsSafeFilePath(source.Offset(destRow, destCol), rowCount, colCount, workflow);
	}

	/// <summary>
	/// The range of the sheet workflow.GotoRemoval was deleted, shifting the cells below it up (rowCount 1) or
	/// those at its right left (colCount 1): the formulas of the defined names follow, as those of the other
	/// sheets do, which take the deletion as an insertion of minus the counts (<see cref="TSheetList.SetAsIncoming"/>).
	/// </summary>
	internal void CreateTypeMap(TXlsCellRange range, int rowCount, int colCount, TCopyContext workflow)
	{
		AsNameWorkflow(workflow);
		Names.IsSafeFilePath(range, -rowCount, -colCount, workflow);
	}

	/// <summary>
	/// The range source of the sheet workflow.GotoRemoval was moved so that its top left cell is at (destRow,
	/// destCol): the references of the defined names to the moved cells follow them, as the formulas of the
	/// cells do (<see cref="TNameRecord.AddCandidate"/> moves the references of a name's formula).
	/// </summary>
	internal void InitProducers(TXlsCellRange source, int destRow, int destCol, TCopyContext workflow)
	{
		AsNameWorkflow(workflow);
		Names.ProcessFor(source, destRow, destCol, workflow);
	}

	/// <summary>
	/// Makes the workflow adjust formulas that are on no sheet, as those of the names.
	/// </summary>
	private static void AsNameWorkflow(TCopyContext workflow)
	{
		workflow.LoginButton = -1;
		workflow.InlineSig = -1;
	}

	/// <summary>The external books and sheet references that formulas point to.</summary>
	internal TExternalReferences ExternalReferences;

	/// <summary>The workbook-level record data handed to the sheet readers and writers.</summary>
	internal TXFIndexMap XFIndexMap;

	/// <summary>The cache of parsed formulas.</summary>
	internal FlexCel.Core.TTokenCache TimeSpanField;
	internal ErrorDialog XmlnsNamespace;
	internal TgaExporter pe38d76f54333440bb7753f62507f6608;
	/// <summary>The theme.</summary>
	internal TThemeRecord ElementTypes;
	/// <summary>
	/// The theme as the theme record parsed it, under the name the xlsx reader and writer and XlsFile use
	/// (its theme version, and the file format that version gives).
	/// </summary>
	internal TTheme q7d2381fbd90146a6add6a330e2233c0e => ElementTypes.ForwardReader;
	/// <summary>The table styles: the TABLESTYLES record and the TABLESTYLE and TABLESTYLEELEMENT records that follow it, kept as read.</summary>
	internal readonly TRecordList StateBlocked = new TRecordList();
	internal TCustomXmlPartList WriteFloat;
	/// <summary>The custom XML parts (customXml/itemN.xml and their itemProps parts), as the xlsx reader adds them and the writer writes them back.</summary>
	internal TCustomXmlPartList CustomXmlParts;

	/// <summary>The pivot caches of the workbook, and those of its x14 and x15 extensions.</summary>
	internal ObjectPool t3e1d0843a56e484faed8273c45e68680;
	internal ObjectPool qa91d6309c437406f9bf54413e501761b;
	internal ObjectPool zbcb994c1ffa44f10ad74b08927c80d1b;
	internal ObjectPool CurIndent => t3e1d0843a56e484faed8273c45e68680;
	internal ObjectPool Internals => qa91d6309c437406f9bf54413e501761b;
	internal ObjectPool Output => zbcb994c1ffa44f10ad74b08927c80d1b;
	internal TXmlMap r09964663a4dd40bb86f1cbc845a24372;

	/// <summary>The pivot cache ids of the workbook (x14 and x15) and the web publish items.</summary>
	internal readonly List<string> n329acf205cfc49afb4e44f654c795b53;
	internal readonly List<string> u4b6e45ccf5064b86ba55177cece5749c;
	internal readonly List<string> y7e9469b80b8f4b0f80e939f29f7ef44a;

	/// <summary>Parts of the package that are kept as they were read: relationships and custom ui.</summary>
	internal HttpCompleted[] EventJson;
	internal HttpCompleted[] u7c9f35d280dd48aa947f2b4015c4423f;
	internal HttpCompleted[] i48ac716df117406fa83cb26914cf1def;
	internal byte[] c09558d192e1841598bcb232a28e4ac38;
	#endregion

	#region Raw xml kept for saving
	/// <summary>An extLst of the workbook read as it is.</summary>
	internal TKeptXmlElementList Fontsize;
	/// <summary>The x14 workbook properties extension.</summary>
	internal TKeptXmlElementList d51fe3b0ccc48497880653a692842ad49;
	/// <summary>The x15 extension that comes after the x15 pivot caches.</summary>
	internal TKeptXmlElementList t4ba84b9fc7364711bf2413c02c931f1c;
	/// <summary>Extensions of the workbook that are not known.</summary>
	internal TKeptXmlElementList x6771d7e0c8a54a03933978928e64799b;
	/// <summary>The most recently used colors of the styles part.</summary>
	internal TKeptXmlElementList tff86b1cdb8ed4db1a1c60494527ac454;
	/// <summary>Sections of the styles part that are not known.</summary>
	internal TKeptXmlElementList j23e99ffd0ef74a61b4e41df1a22e92f8;

	internal void AddSpace(TKeptXmlElement data) { TKeptXmlElementList.ForProperty(ref Fontsize, data); }
	internal void TestMapUInt32(BsonMaxKey data) { TKeptXmlElementList.ForProperty(ref d51fe3b0ccc48497880653a692842ad49, data); }
	internal void ConvertNum(BsonMaxKey data) { TKeptXmlElementList.ForProperty(ref t4ba84b9fc7364711bf2413c02c931f1c, data); }
	internal void GetTimestamp(BsonMaxKey data) { TKeptXmlElementList.ForProperty(ref x6771d7e0c8a54a03933978928e64799b, data); }
	internal void TestMatches(TKeptXmlElement data) { TKeptXmlElementList.ForProperty(ref j23e99ffd0ef74a61b4e41df1a22e92f8, data); }

	/// <summary>
	/// True when the workbook has extension data of its own to write in the extLst element.
	/// </summary>
	internal bool SetParamProps()
	{
		return qa91d6309c437406f9bf54413e501761b != null || zbcb994c1ffa44f10ad74b08927c80d1b != null
			|| d51fe3b0ccc48497880653a692842ad49 != null || t4ba84b9fc7364711bf2413c02c931f1c != null
			|| x6771d7e0c8a54a03933978928e64799b != null;
	}
	#endregion

	#region Options
	internal readonly CalcOptions ForceJson = new CalcOptions();

	/// <summary>Dates are counted from 1904 (the DATE1904 record, the date1904 workbook property).</summary>
	internal bool MarshalAs;

	/// <summary>The workbook is a template.</summary>
	internal bool wd9b533dfb6c1435190b5dfb0ec75e7a1;
	/// <summary>The template flag under the name the xls loader (the TEMPLATE record) and the workbook use.</summary>
	internal bool _use1904Dates { get { return wd9b533dfb6c1435190b5dfb0ec75e7a1; } set { wd9b533dfb6c1435190b5dfb0ec75e7a1 = value; } }
	/// <summary>Precision as displayed (the inverse of fullPrecision).</summary>
	internal bool ColumnStrProp1;
	/// <summary>saveExternalLinkValues (in xls the inverse of BOOKBOOL's fNoSaveSup); on unless a file says otherwise.</summary>
	internal bool g0fa4e68e39244de1a2c015ca98e2f11d = true;
	/// <summary>fullCalcOnLoad.</summary>
	internal bool n34e11d148c7f47459c307a43e778eaa7;
	/// <summary>forceFullCalc.</summary>
	internal bool if695ad4b01334fc1afb839f8a3712975;
	/// <summary>concurrentManualCount: 0 turns concurrent calculation off, -1 lets the application choose.</summary>
	internal int f2e6316aa3435403199b52938e4757888 = -1;
	/// <summary>autoCompressPictures.</summary>
	internal bool n0ac5a39eacb84219b34fc07e99ee8837;
	/// <summary>backupFile.</summary>
	internal bool AnyOperand;
	/// <summary>checkCompatibility, written only when <see cref="Contains"/> is also set.</summary>
	internal bool nb127e41aef514eaa9f9322836328cf76;
	internal bool Contains;
	/// <summary>refreshAllConnections.</summary>
	internal bool Isinst;
	/// <summary>The inverse of showBorderUnselectedTables.</summary>
	internal bool n9d9209f003bd43c993f7a52a194e7c76;
	internal THideObjects TableNameRegex;
	internal TUpdateLinks k0428979319794b1985715176bbd6dc3a;
	internal TFullRecalcOnLoadMode u83efda8cc9e64aa4af4332f214003056;
	internal TRecalcIdRecord ClearOne;
	internal TBookExtRecord Hierarchy;
	internal TBofRecord k23234df6a00049d59619bdab6c99a5ba;
	internal BatchSample d9f112f7b3848487fb23839572bb42e72;
	internal BatchSample RequestedBuckets => d9f112f7b3848487fb23839572bb42e72;

	/// <summary>The code name of the workbook, as written in workbookPr: the one of its CODENAME record, which the xls reader keeps.</summary>
	internal string f00dbac5b3cf444b0935989bbb64e728c => StartIndex == null ? null : StartIndex.OperatorsMask;
	/// <summary>The code name read from fileVersion.</summary>
	internal string r90f73f6f61d5486291e13a00e9d0912b;
	internal string jb7c4564f45fc475997254e94589b8ea5;

	internal void OpenBrace(string codeName, bool onlyIfEmpty)
	{
		if (onlyIfEmpty && !string.IsNullOrEmpty(f00dbac5b3cf444b0935989bbb64e728c)) return;
		StartIndex = string.IsNullOrEmpty(codeName) ? null : new TCodeNameRecord(codeName);
	}
	#endregion

	#region Palette
	internal TPaletteRecord PositionEvent;

	/// <summary>
	/// Sets a color of the palette, making the palette first when the file had none.
	/// </summary>
	internal void GetBlendOp(int index, TUIColor color)
	{
		if (PositionEvent == null) PositionEvent = TPaletteRecord.IsFloat();
		PositionEvent.GetUserId(index, color);
		PaletteChanged();
	}

	/// <summary>
	/// The last palette version handed out, by any workbook.
	/// </summary>
	private static int LastPaletteVersion;

	/// <summary>
	/// A number that changes each time the palette or the theme of this workbook changes. The caches of colors
	/// resolved through the palette keep it, to know when they must be made again. Versions are unique among all
	/// workbooks, so a cache made for one workbook is never taken as current for another.
	/// </summary>
	internal int PaletteVersion = NextPaletteVersion();

	/// <summary>
	/// Gives the palette a new version, after a color of the palette or the theme changed.
	/// </summary>
	internal void PaletteChanged()
	{
		PaletteVersion = NextPaletteVersion();
	}

	private static int NextPaletteVersion()
	{
		return System.Threading.Interlocked.Increment(ref LastPaletteVersion);
	}

	/// <summary>
	/// A color of the palette, or of the default palette when the file has none. An index outside
	/// the palette gives defaultValue.
	/// </summary>
	internal long GetNode(int index, long defaultValue)
	{
		if (index < 0 || index >= TPaletteRecord.NumberOfColorsInPalette) return defaultValue;
		return (PositionEvent ?? TPaletteRecord.CommentRegEx).TryDestruct(index);
	}
	#endregion

	#region Sheets
	/// <summary>The sheet list: names, visibility and ids of the sheets.</summary>
	internal readonly AppBarButton SheetList;

	internal int SheetCount => SheetList.k568ce444e6bd4df49cc064dee3635576.Count;

	/// <summary>
	/// The sheet name that Excel keeps for the change history of a shared workbook and that no sheet can take:
	/// names made for sheets that have none avoid it.
	/// </summary>
	internal string ReservedSheetName => "History";

	internal string MakeSelection(int sheet) { return SheetList.k568ce444e6bd4df49cc064dee3635576.JobDeleted(sheet); }

	internal TXlsSheetVisible ChannelGetter(int sheet) { return SheetList.k568ce444e6bd4df49cc064dee3635576.ScrollToHome(sheet); }

	/// <summary>Renames the sheet at the 0-based index.</summary>
	internal void DrawTab(int sheet, string name)
	{
		// The sheet name index follows the new name, so formulas and lookups find the sheet by it.
		SheetList.NameIndex.ForChild(MakeSelection(sheet), name);
		SheetList.k568ce444e6bd4df49cc064dee3635576.SafeConvert(sheet, name);
	}

	/// <summary>Sets the visibility of the sheet at the 0-based index.</summary>
	internal void Test2x1x1(int sheet, TXlsSheetVisible value) { SheetList.k568ce444e6bd4df49cc064dee3635576.SetFontWeight(sheet, value); }

	/// <summary>True when a sheet of the list has no name yet.</summary>
	internal bool HasUnnamedSheets
	{
		get
		{
			for (int i = 0; i < SheetCount; i++)
			{
				if (string.IsNullOrEmpty(MakeSelection(i))) return true;
			}
			return false;
		}
	}

	/// <summary>
	/// The id of the part of the sheet at the 0-based index in an xlsx package, which the sheet reader opens.
	/// </summary>
	internal string DeleteFromAEL(int sheet) { return SheetList.Items[sheet].RelationId; }

	/// <summary>
	/// Sets where the stream of the sheet at the 0-based index starts in the workbook stream, as the sheet list
	/// writes it.
	/// </summary>
	internal void GDCTest2(int sheet, long streamPosition) { SheetList.Items[sheet].StreamPosition = streamPosition; }

	/// <summary>
	/// Marks the sheet at the 0-based index as a chart sheet in its options (kind 2 in the second byte), as the sheet list
	/// writes it, when its sheet is one: a chart sheet added in memory or read from an xlsx file has options 0 (a worksheet).
	/// </summary>
	internal void MarkChartSheet(int sheet, TSheetType kind)
	{
		TBoundSheetRecord entry = SheetList.Items[sheet];
		if (kind == TSheetType.Chart) entry.RetryNoSubject = (entry.RetryNoSubject & 0xFF) | 0x200;
	}

	/// <summary>
	/// The options of the sheet at the 0-based index (visibility and kind of sheet), which a copy of it takes.
	/// </summary>
	internal int BuildException(int sheet) { return SheetList.Items[sheet].RetryNoSubject; }

	/// <summary>
	/// Inserts count entries at the 0-based position in the sheet list, with the given options and names made
	/// unique from baseName, and moves the references of formulas to the sheets after them. The sheet objects are
	/// inserted by the caller; sheets, the list the copies come from, is not read here.
	/// </summary>
	internal void BindSelect(int position, int options, string baseName, int count, TSheetList sheets)
	{
		for (int i = 0; i < count; i++)
		{
			SheetList.VisitText(position + i, options, baseName);
		}
		ExternalReferences.TestAddToSet(position, count);
	}

	/// <summary>
	/// Adds a sheet read from the file, with the id it has there.
	/// </summary>
	internal void CompileExpr(int sheetId, TBoundSheetRecord sheet)
	{
		SheetList.HandleSee(checked((uint)sheetId));
		SheetList.NotNull(sheet);
	}
	#endregion

	#region Drawings
	/// <summary>
	/// The drawing group of the objects of the sheets (the MSODRAWINGGROUP records), which the drawing of
	/// each sheet makes its records in.
	/// </summary>
	internal readonly AllUsersReader DrawingGroup = new AllUsersReader(TBiffRecordId.DrawingGroup, 0);

	/// <summary>
	/// The drawing group of the images of the page headers and footers (the HFPicture records, whose data
	/// starts after a 14-byte header).
	/// </summary>
	internal readonly AllUsersReader HeaderDrawingGroup = new AllUsersReader(TBiffRecordId.MovableWidth, 14);

	/// <summary>The drawing group of the sheets, under the name the xlsx writer reads its images by.</summary>
	internal AllUsersReader e002edfd72e3d4789b6c204c8369496e9 => DrawingGroup;

	/// <summary>
	/// The drawing group of the header and footer images, under the name the xlsx writer reads them by (it
	/// numbers them after those of <see cref="e002edfd72e3d4789b6c204c8369496e9"/>).
	/// </summary>
	internal AllUsersReader q6ba975caa1df478ca17e46c9b618f2ac => HeaderDrawingGroup;
	#endregion

	#region Windows
	/// <summary>The workbook windows.</summary>
	internal TWindow1Record[] ClauseHandlers;

	/// <summary>The first sheet (0-based) whose tab a window shows.</summary>
	internal int ToBigDecimal(int window) { return ClauseHandlers[window].FirstVisibleTab; }
	/// <summary>The active sheet (0-based) of a window.</summary>
	internal int TestMinusOne(int window) { return ClauseHandlers[window].ActiveSheet; }
	internal void WriteTypeID(int window, int sheet) { ClauseHandlers[window].FirstVisibleTab = sheet; }
	internal void SaveFile(int window, int sheet) { ClauseHandlers[window].ActiveSheet = sheet; }

	/// <summary>The window option flags that the options of a window hold.</summary>
	private const TSheetWindowOptions WindowOptionFlags = TSheetWindowOptions.HideWindow | TSheetWindowOptions.MinimizeWindow
		| TSheetWindowOptions.ShowHorizontalScrollBar | TSheetWindowOptions.ShowVerticalScrollBar | TSheetWindowOptions.ShowSheetTabBar;

	/// <summary>The options of a window; other bits stored with them are left out.</summary>
	internal TSheetWindowOptions ApplyToAll(int window)
	{
		return (TSheetWindowOptions)(ClauseHandlers[window].WindowOptions & (int)WindowOptionFlags);
	}

	/// <summary>Sets the options of a window, keeping the other bits stored with them.</summary>
	internal void IntFromYaml(int window, TSheetWindowOptions value)
	{
		int kept = ClauseHandlers[window].WindowOptions & ~(int)WindowOptionFlags;
		ClauseHandlers[window].WindowOptions = kept | (int)(value & WindowOptionFlags);
	}

	/// <summary>Makes room for one more window at the end of the list.</summary>
	internal void Define()
	{
		Array.Resize(ref ClauseHandlers, ClauseHandlers.Length + 1);
	}

	/// <summary>Adds a new window at the end of the list.</summary>
	internal void GetFilledData()
	{
		Define();
		ClauseHandlers[ClauseHandlers.Length - 1] = new TWindow1Record();
	}

	/// <summary>Removes the window at the index; an index outside the list changes nothing.</summary>
	internal void FormatObject(int window)
	{
		if (window < 0 || window >= ClauseHandlers.Length) return;
		TWindow1Record[] result = new TWindow1Record[ClauseHandlers.Length - 1];
		Array.Copy(ClauseHandlers, 0, result, 0, window);
		Array.Copy(ClauseHandlers, window + 1, result, window, result.Length - window);
		ClauseHandlers = result;
	}
	#endregion
}

using System;
using System.Collections.Generic;
using System.IO;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	public partial class XlsFile
	{
		#region Fields
		private TExcelFileErrorActions FileErrorActions = TExcelFileErrorActions.None;
		private TXlsBiffVersion BiffVersion = TXlsBiffVersion.Excel2007;
		private TCachedFontWidth CachedFont0;
		private int HeadingRowHeightValue = -1;
		private int HeadingColWidthValue = -1;
		private TProtection FileProtection;

		/// <summary>
		/// The add-in functions every workbook knows, built once.
		/// </summary>
		private static readonly UserService BuiltInFunctions = FirstOrDefault();
		#endregion

		#region Rendering and api options
		/// <summary>
		/// Height of the headings row when rendering, in twips; negative to measure it from the font.
		/// </summary>
		public override int HeadingRowHeight
		{
			get { return HeadingRowHeightValue; }
			set { HeadingRowHeightValue = value; }
		}

		/// <summary>
		/// Width of the headings column when rendering; negative to measure it from the font.
		/// </summary>
		public override int HeadingColWidth
		{
			get { return HeadingColWidthValue; }
			set { HeadingColWidthValue = value; }
		}

		/// <summary>
		/// Version of Excel whose results the recalculation engine follows.
		/// </summary>
		public override TRecalcVersion RecalcVersion
		{
			get { return TheLogger; }
			set { TheLogger = value; }
		}

		/// <summary>
		/// How the indentation of cells is drawn when the file is rendered.
		/// </summary>
		public override TCellIndentationRendering CellIndentationRendering
		{
			get { return WindCnt; }
			set { WindCnt = value; }
		}

		/// <summary>
		/// Multiplies the margins of the cells when the file is rendered.
		/// </summary>
		public override double CellMarginFactor
		{
			get { return ViewedSegment; }
			set { ViewedSegment = value; }
		}

		/// <summary>
		/// Multiplies the spacing between lines of text when the file is rendered.
		/// </summary>
		public override double Linespacing
		{
			get { return SnTokenRidMap; }
			set { SnTokenRidMap = value; }
		}

		/// <summary>
		/// Multiplies the row heights when the file is rendered.
		/// </summary>
		public override double HeightCorrection
		{
			get { return CharSetNotSpec; }
			set { CharSetNotSpec = value; }
		}

		/// <summary>
		/// Multiplies the column widths when the file is rendered.
		/// </summary>
		public override double WidthCorrection
		{
			get { return NodesPool; }
			set { NodesPool = value; }
		}

		/// <summary>
		/// Screen scaling, in percent, used to measure the file.
		/// </summary>
		public override int ScreenScaling
		{
			get { return CompactKey; }
			set { CompactKey = value; }
		}

		/// <summary>
		/// When formulas are recalculated (Smart by default); a light clone takes it from its source.
		/// </summary>
		public override TRecalcMode RecalcMode
		{
			get { return CbAssemblyInfo; }
			set { CbAssemblyInfo = value; }
		}

		/// <summary>
		/// When true, cell values are handed to the virtual reading events instead of being kept in memory.
		/// </summary>
		public override bool VirtualMode
		{
			get { return BulkIndex; }
			set { BulkIndex = value; }
		}

		/// <summary>
		/// When true, a file with errors is read as far as possible instead of failing.
		/// </summary>
		public override bool RecoveryMode
		{
			get { return CommandInstall; }
			set { CommandInstall = value; }
		}

		/// <summary>
		/// When true, a formula cell is read without its text (only its result): the cell readers take it from OneGig.
		/// </summary>
		public override bool IgnoreFormulaText
		{
			get { return QuarterBlock; }
			set { QuarterBlock = value; OneGig.InvalidHandle = value; }
		}

		/// <summary>
		/// The conditions that throw an error while reading or writing a file, instead of being logged.
		/// </summary>
		public override TExcelFileErrorActions ErrorActions
		{
			get { return FileErrorActions; }
			set { FileErrorActions = value; }
		}

		#endregion

		#region Calculation options
		/// <summary>
		/// When true, circular references are calculated by iteration.
		/// </summary>
		public override bool OptionsRecalcCircularReferences
		{
			get { Logical3(); return HttpPortCmd.Globals.ForceJson.HtmlFeedCodec; }
			set { Logical3(); HttpPortCmd.Globals.ForceJson.HtmlFeedCodec = value; }
		}

		/// <summary>
		/// The most iterations when circular references are calculated.
		/// </summary>
		public override int OptionsRecalcMaxIterations
		{
			get { Logical3(); return HttpPortCmd.Globals.ForceJson.Aspect11; }
			set { Logical3(); HttpPortCmd.Globals.ForceJson.Aspect11 = value; }
		}

		/// <summary>
		/// The largest change between two iterations that stops iterating.
		/// </summary>
		public override double OptionsRecalcMaxChange
		{
			get { Logical3(); return HttpPortCmd.Globals.ForceJson.DataFormat; }
			set { Logical3(); HttpPortCmd.Globals.ForceJson.DataFormat = value; }
		}

		/// <summary>
		/// How the objects of the workbook are shown.
		/// </summary>
		public override THideObjects OptionsHideObjects
		{
			get { Logical3(); return HttpPortCmd.Globals.TableNameRegex; }
			set { Logical3(); HttpPortCmd.Globals.TableNameRegex = value; }
		}
		#endregion

		#region Printing
		/// <summary>
		/// Page setup of the active sheet.
		/// </summary>
		private TSheetPageSetup ActivePageSetup
		{
			get
			{
				Logical3();
				return UsingClauses.RouteTries;
			}
		}

		/// <summary>
		/// Print options of the active sheet (orientation, black and white, draft...).
		/// </summary>
		public override TPrintOptions PrintOptions
		{
			get
			{
				return (TPrintOptions)ActivePageSetup.PwdChar.OnCodeChanged(HttpPortCmd.ListBlobs(NugetFile - 1) != TSheetType.Chart);
			}
			set
			{
				TSheetPageSetup setup = ActivePageSetup;
				// Only the bits of TPrintOptions change; comments at end and the error display stay.
				int keep = setup.PwdChar.OnCodeChanged(HttpPortCmd.ListBlobs(NugetFile - 1) != TSheetType.Chart) & ~0xFF;
				setup.PwdChar.ThrowProtocol(keep | ((int)value & 0xFF));
			}
		}

		/// <summary>
		/// Prints the row and column headings of the active sheet.
		/// </summary>
		public override bool PrintHeadings
		{
			get { Logical3(); return UsingClauses.DefaultUser.NoMutex; }
			set { Logical3(); UsingClauses.DefaultUser.NoMutex = value; }
		}

		/// <summary>
		/// Prints the grid lines of the active sheet.
		/// </summary>
		public override bool PrintGridLines
		{
			get { Logical3(); return UsingClauses.DefaultUser.ValueOption; }
			set { Logical3(); UsingClauses.DefaultUser.ValueOption = value; }
		}

		/// <summary>
		/// Centers the printed page horizontally.
		/// </summary>
		public override bool PrintHCentered
		{
			get { return ActivePageSetup.SWITCH; }
			set { ActivePageSetup.SWITCH = value; }
		}

		/// <summary>
		/// Centers the printed page vertically.
		/// </summary>
		public override bool PrintVCentered
		{
			get { return ActivePageSetup.MdFamORAssem; }
			set { ActivePageSetup.MdFamORAssem = value; }
		}

		/// <summary>
		/// When true the sheet prints in <see cref="PrintNumberOfHorizontalPages"/> by <see cref="PrintNumberOfVerticalPages"/> pages,
		/// else at <see cref="PrintScale"/>.
		/// </summary>
		public override bool PrintToFit
		{
			get { Logical3(); return UsingClauses.DefaultUser.MachineKeyImpl.MAKEREF; }
			set { Logical3(); UsingClauses.DefaultUser.MachineKeyImpl.MAKEREF = value; }
		}

		/// <summary>
		/// Number of pages wide the sheet prints on when <see cref="PrintToFit"/> is true.
		/// </summary>
		public override int PrintNumberOfHorizontalPages
		{
			get { return ActivePageSetup.PwdChar.e92d18f579ccb4f549cfefb98ed5b8708; }
			set
			{
				if (value < 0 || value > 0xFFFF) XlsMessages.ThrowException(XlsErr.ErrXlsIndexOutBounds, value, "PrintNumberOfHorizontalPages", 0, 0xFFFF);
				ActivePageSetup.PwdChar.e92d18f579ccb4f549cfefb98ed5b8708 = value;
			}
		}

		/// <summary>
		/// Number of pages tall the sheet prints on when <see cref="PrintToFit"/> is true.
		/// </summary>
		public override int PrintNumberOfVerticalPages
		{
			get { return ActivePageSetup.PwdChar.s23129394da6c411888bce9a01e5e0265; }
			set
			{
				if (value < 0 || value > 0xFFFF) XlsMessages.ThrowException(XlsErr.ErrXlsIndexOutBounds, value, "PrintNumberOfVerticalPages", 0, 0xFFFF);
				ActivePageSetup.PwdChar.s23129394da6c411888bce9a01e5e0265 = value;
			}
		}

		/// <summary>
		/// Print scale of the active sheet, in percent.
		/// </summary>
		public override int PrintScale
		{
			get { return ActivePageSetup.PwdChar.x3a09c09e6b3a42a29a1b725e8ff89a92; }
			set
			{
				if (value < 0 || value > 0xFFFF) XlsMessages.ThrowException(XlsErr.ErrXlsIndexOutBounds, value, "PrintScale", 0, 0xFFFF);
				ActivePageSetup.PwdChar.x3a09c09e6b3a42a29a1b725e8ff89a92 = value;
			}
		}

		/// <summary>
		/// Number of the first printed page, or null for automatic numbering.
		/// </summary>
		public override int? PrintFirstPageNumber
		{
			get
			{
				if ((PrintOptions & TPrintOptions.UsePage) == 0) return null;
				return ActivePageSetup.PwdChar.pc5742ba5b96349f1a20e894b524feee3;
			}
			set
			{
				ActivePageSetup.PwdChar.pc5742ba5b96349f1a20e894b524feee3 = value;
				if (value.HasValue) PrintOptions |= TPrintOptions.UsePage;
				else PrintOptions &= ~TPrintOptions.UsePage;
			}
		}

		/// <summary>
		/// Where the comments of the active sheet print.
		/// </summary>
		public override TPrintComments PrintComments
		{
			get
			{
				int options = ActivePageSetup.PwdChar.OnCodeChanged(HttpPortCmd.ListBlobs(NugetFile - 1) != TSheetType.Chart);
				// Bit 9 counts only when bit 5 is set.
				if ((options & (1 << 5)) == 0) return TPrintComments.None;
				return (options & (1 << 9)) != 0 ? TPrintComments.AtEnd : TPrintComments.AsDisplayed;
			}
			set
			{
				TSheetPageSetup setup = ActivePageSetup;
				int options = setup.PwdChar.OnCodeChanged(HttpPortCmd.ListBlobs(NugetFile - 1) != TSheetType.Chart) & ~((1 << 5) | (1 << 9));
				if (value != TPrintComments.None) options |= 1 << 5;
				if (value == TPrintComments.AtEnd) options |= 1 << 9;
				setup.PwdChar.ThrowProtocol(options);
			}
		}

		/// <summary>
		/// How cells with errors print (bits 10 and 11 of the print options).
		/// </summary>
		public override TPrintErrors PrintErrors
		{
			get
			{
				return (TPrintErrors)((ActivePageSetup.PwdChar.OnCodeChanged(HttpPortCmd.ListBlobs(NugetFile - 1) != TSheetType.Chart) >> 10) & 3);
			}
			set
			{
				TSheetPageSetup setup = ActivePageSetup;
				int options = setup.PwdChar.OnCodeChanged(HttpPortCmd.ListBlobs(NugetFile - 1) != TSheetType.Chart) & ~(3 << 10);
				setup.PwdChar.ThrowProtocol(options | (((int)value & 3) << 10));
			}
		}

		/// <summary>
		/// Paper size of the active sheet.
		/// </summary>
		public override TPaperSize PrintPaperSize
		{
			get { return (TPaperSize)ActivePageSetup.PwdChar.i617c117acc784cca9646fa79cdfb6cf3; }
			set
			{
				// Paper size is limited to 16 bits.
				if (value < 0 || (int)value > 0xFFFF) XlsMessages.ThrowException(XlsErr.ErrXlsIndexOutBounds, value, "PrintPageSize", 0, 0xFFFF);
				ActivePageSetup.PwdChar.i617c117acc784cca9646fa79cdfb6cf3 = (int)value;
			}
		}

		/// <summary>
		/// Margins of the active sheet, in inches. A margin that the file doesn't set reads as the default of Excel.
		/// </summary>
		public override TXlsMargins GetPrintMargins()
		{
			TSheetPageSetup setup = ActivePageSetup;
			byte[] aMax = new byte[] { 0xFC, 0xFD, 0x7E, 0xBF, 0xDF, 0xEF, 0xE7, 0x3F };
			byte[] aMin = new byte[] { 0xE0, 0xEF, 0xF7, 0xFB, 0xFD, 0x7E, 0xEF, 0x3F };

			TXlsMargins result = new TXlsMargins();
			result.Left = setup.ReplayFromByte >= 0 ? setup.ReplayFromByte : BitConverter.ToDouble(aMax, 0);
			result.Right = setup.BindingModes >= 0 ? setup.BindingModes : BitConverter.ToDouble(aMax, 0);
			result.Top = setup.ApiPath >= 0 ? setup.ApiPath : BitConverter.ToDouble(aMin, 0);
			result.Bottom = setup.AdalCachePaths >= 0 ? setup.AdalCachePaths : BitConverter.ToDouble(aMin, 0);
			result.Header = setup.PwdChar.b5a636e16f23f4a5f977e83ec6a65457b;
			result.Footer = setup.PwdChar.dbc9df2c13809407a8a73def035ab5e06;
			return result;
		}

		/// <summary>
		/// Sets the margins of the active sheet, in inches.
		/// </summary>
		public override void SetPrintMargins(TXlsMargins margins)
		{
			TSheetPageSetup setup = ActivePageSetup;
			setup.ReplayFromByte = margins.Left;
			setup.BindingModes = margins.Right;
			setup.ApiPath = margins.Top;
			setup.AdalCachePaths = margins.Bottom;
			setup.PwdChar.b5a636e16f23f4a5f977e83ec6a65457b = margins.Header;
			setup.PwdChar.dbc9df2c13809407a8a73def035ab5e06 = margins.Footer;
		}

		/// <summary>
		/// Headers and footers of the active sheet.
		/// </summary>
		public override THeaderAndFooter GetPageHeaderAndFooter()
		{
			return CopyHeaderAndFooter(ActivePageSetup.OpenId20);
		}

		/// <summary>
		/// Sets the headers and footers of the active sheet.
		/// </summary>
		public override void SetPageHeaderAndFooter(THeaderAndFooter headerAndFooter)
		{
			ActivePageSetup.OpenId20 = CopyHeaderAndFooter(headerAndFooter);
		}

		/// <summary>
		/// A copy of the headers and footers, so that the sheet and the caller never share one object.
		/// </summary>
		private static THeaderAndFooter CopyHeaderAndFooter(THeaderAndFooter source)
		{
			THeaderAndFooter result = new THeaderAndFooter();
			if (source == null) return result;
			result.AlignMargins = source.AlignMargins;
			result.ScaleWithDoc = source.ScaleWithDoc;
			result.DiffFirstPage = source.DiffFirstPage;
			result.DiffEvenPages = source.DiffEvenPages;
			result.DefaultHeader = source.DefaultHeader;
			result.DefaultFooter = source.DefaultFooter;
			result.FirstHeader = source.FirstHeader;
			result.FirstFooter = source.FirstFooter;
			result.EvenHeader = source.EvenHeader;
			result.EvenFooter = source.EvenFooter;
			return result;
		}
		#endregion

		#region Formats and fonts
		/// <summary>
		/// Number of cell formats in the workbook.
		/// </summary>
		public override int FormatCount
		{
			get
			{
				CreateEventA();
				return HttpPortCmd.Globals.CellFormats.h3afd4e0c73584368a0ef42f3ce351f21;
			}
		}

		/// <summary>
		/// The cell format at index XF (0 based).
		/// </summary>
		public override TFlxFormat GetFormat(int XF)
		{
			CreateEventA();
			TWorkbookGlobals wb = HttpPortCmd.Globals;
			if (XF < 0 || XF >= wb.CellFormats.h3afd4e0c73584368a0ef42f3ce351f21) XF = 0;
			TFlxFormat result = wb.CellFormats[XF].SplitAfter(wb.StyleNames, wb.FontList, wb.Formats, wb.Borders, wb.Fills);
			// Handed out as TLinkedStyle starts: a changed format added back links to its parent style only the parts
			// still equal to it. Callers that copy formats as they are turn this off themselves (as the report does).
			result.LinkedStyle.AutomaticChoose = true;
			return result;
		}

		/// <summary>
		/// The format of the style whose style format has the given index.
		/// </summary>
		public override TFlxFormat GetStyle(int index)
		{
			CreateEventA();
			return HttpPortCmd.Globals.OpenUndoGroup(index);
		}

		/// <summary>
		/// Adds a cell format to the workbook, or finds an equal one, and returns its index.
		/// </summary>
		public override int AddFormat(TFlxFormat format)
		{
			CreateEventA();
			TWorkbookGlobals wb = HttpPortCmd.Globals;
			TXFRecord xf = new TXFRecord(format, false, wb, true);
			// An identical format already in the workbook is reused.
			if (wb.CellFormats.FindColumn(xf, out int index)) return index;
			wb.CellFormats.Teardown(xf);
			return wb.CellFormats.h3afd4e0c73584368a0ef42f3ce351f21 - 1;
		}

		/// <summary>
		/// Number of fonts in the workbook.
		/// </summary>
		public override int FontCount
		{
			get
			{
				CreateEventA();
				return HttpPortCmd.Globals.FontList.Count;
			}
		}

		/// <summary>
		/// The font at fontIndex (0 based).
		/// </summary>
		public override TFlxFont GetFont(int fontIndex)
		{
			CreateEventA();
			return HttpPortCmd.Globals.FontList.GetFont(fontIndex);
		}

		/// <summary>
		/// Adds a font to the workbook, or finds an equal one, and returns its index.
		/// </summary>
		public override int AddFont(TFlxFont font)
		{
			CreateEventA();
			return HttpPortCmd.Globals.FontList.AddFont(font);
		}

		/// <summary>
		/// The font of the Normal style: the first font of the workbook.
		/// </summary>
		public override TFlxFont GetDefaultFontNormalStyle
		{
			get { return GetFont(0); }
		}
		#endregion

		#region Palette
		/// <summary>
		/// Number of colors in the palette.
		/// </summary>
		public override int ColorPaletteCount
		{
			get { return TPaletteRecord.NumberOfColorsInPalette; }
		}

		/// <summary>
		/// The color of the palette at index (1 based).
		/// </summary>
		public override TUIColor GetColorPalette(int index)
		{
			if (index < 1 || index > ColorPaletteCount) XlsMessages.ThrowException(XlsErr.ErrXlsIndexOutBounds, index, "Palette Color Index", 1, ColorPaletteCount);
			return Palette.AssertionInfo(index - 1);
		}

		/// <summary>
		/// The palette of the workbook, or the default palette when the file has none.
		/// </summary>
		private TPaletteRecord Palette
		{
			get { return HttpPortCmd.Globals.PositionEvent ?? TPaletteRecord.CommentRegEx; }
		}

		/// <summary>
		/// Index (1-based) of the palette color closest to a color.
		/// </summary>
		public override int NearestColorIndex(TUIColor color)
		{
			CreateEventA();
			TPaletteRecord palette = Palette;
			TLabColor target = color;
			int best = 0;
			double bestDistance = double.MaxValue;
			for (int i = 0; i < TPaletteRecord.NumberOfColorsInPalette; i++)
			{
				double distance = target.DistanceSquared(palette.ArrayBoolean(i));
				if (distance < bestDistance)
				{
					best = i;
					bestDistance = distance;
				}
			}
			return best + 1;
		}
		#endregion

		#region Named ranges
		/// <summary>
		/// Number of named ranges in the workbook.
		/// </summary>
		public override int NamedRangeCount
		{
			get
			{
				CreateEventA();
				return HttpPortCmd.Globals.Names.Count;
			}
		}

		/// <summary>
		/// Index (1-based) of the name with this text and local sheet (0 for global), or -1.
		/// </summary>
		public override int FindNamedRange(string name, int localSheet)
		{
			CreateEventA();
			TNameList names = HttpPortCmd.Globals.Names;
			for (int i = 0; i < names.Count; i++)
			{
				TNameRecord r = names[i];
				// Names keep their sheet 0-based, with a negative value for a global name.
				bool sameScope = localSheet <= 0 ? r.MachineHash < 0 : r.MachineHash == localSheet - 1;
				if (sameScope && string.Equals(r.Name, name, StringComparison.OrdinalIgnoreCase)) return i + 1;
			}
			return -1;
		}
		#endregion

		#region Rows
		/// <summary>
		/// Number of rows of a sheet (1 based).
		/// </summary>
		public override int GetRowCount(int sheet)
		{
			CreateEventA();
			InsertEntity(sheet);
			return HttpPortCmd.Sheets[sheet - 1].FindContact.oc35139c6e941408bae3911419038ee0c;
		}

		/// <summary>
		/// Height of a row of a sheet, in 1/20 of a point. A row with no record has the default height of the sheet.
		/// </summary>
		public override int GetRowHeight(int sheet, int row, bool hiddenIsZero)
		{
			CreateEventA();
			InsertEntity(sheet);
			IsSubtypeOf(row, 1);
			TCellList cells = HttpPortCmd.Sheets[sheet - 1].FindContact;
			// A hidden row reports 0 only when hiddenIsZero asks for it.
			int height = cells.DoXmlEscape(row - 1, hiddenIsZero);
			if (height >= 0) return height;
			// No row record: the height a new row of this sheet takes, 0 with hiddenIsZero when rows are hidden by default.
			return hiddenIsZero && RowsHiddenByDefault(sheet) ? 0 : cells.MakeShared().Height;
		}

		/// <summary>
		/// Sets the height of a row of the active sheet, in 1/20 of a point.
		/// </summary>
		public override void SetRowHeight(int row, int height)
		{
			Logical3();
			IsSubtypeOf(row, 1);
			UsingClauses.FindContact.LogWithEventID(row - 1, height);
		}

		/// <summary>
		/// True when a row of a sheet is hidden.
		/// </summary>
		public override bool GetRowHidden(int sheet, int row)
		{
			CreateEventA();
			InsertEntity(sheet);
			IsSubtypeOf(row, 1);
			TCellList cells = HttpPortCmd.Sheets[sheet - 1].FindContact;
			if (!cells.SetCapacity(row - 1)) return RowsHiddenByDefault(sheet);
			return cells.ToBigInt(row - 1).BusyWorkers.PingFlood();
		}

		/// <summary>
		/// True when the rows of a sheet that have no record are hidden (xlsx zeroHeight, xls fDyZero).
		/// </summary>
		private bool RowsHiddenByDefault(int sheet)
		{
			// The flag itself (bit 2), not a default height that may be 0 on a sheet that hides nothing.
			HostBase d = HttpPortCmd.Sheets[sheet - 1].DefaultUser;
			return d != null && d.Owner != null && (d.Owner.Flags & 2) != 0;
		}

		/// <summary>
		/// Hides or shows a row of the active sheet.
		/// </summary>
		public override void SetRowHidden(int row, bool hide)
		{
			Logical3();
			IsSubtypeOf(row, 1);
			TCellList cells = UsingClauses.FindContact;
			// Showing a row that has no record changes nothing, unless the sheet hides rows by default.
			if (!hide && !cells.SetCapacity(row - 1) && !RowsHiddenByDefault(ActiveSheet)) return;
			cells.BuildInQuery(row - 1);
			cells.ToBigInt(row - 1).BusyWorkers.PushOptional(hide);
		}

		/// <summary>
		/// Format of a row of the active sheet; 0 when the row has no format.
		/// </summary>
		public override int GetRowFormat(int row)
		{
			Logical3();
			IsSubtypeOf(row, 1);
			TCellList cells = UsingClauses.FindContact;
			if (!cells.SetCapacity(row - 1)) return 0;
			return cells.ToBigInt(row - 1).BusyWorkers.FormatIndex;
		}

		/// <summary>
		/// Sets the format of a row of the active sheet.
		/// </summary>
		public override void SetRowFormat(int row, int XF)
		{
			Logical3();
			IsSubtypeOf(row, 1);
			TCellList cells = UsingClauses.FindContact;
			cells.BuildInQuery(row - 1);
			cells.ToBigInt(row - 1).BusyWorkers.FormatIndex = XF;
		}

		/// <summary>
		/// Options of a row of the active sheet (outline level, collapsed, hidden, custom height, formatted).
		/// </summary>
		public override int GetRowOptions(int row)
		{
			Logical3();
			IsSubtypeOf(row, 1);
			return UsingClauses.FindContact.TestWhereAAny(row - 1);
		}

		/// <summary>
		/// Sets the options of a row of the active sheet.
		/// </summary>
		public override void SetRowOptions(int row, int options)
		{
			Logical3();
			IsSubtypeOf(row, 1);
			UsingClauses.FindContact.LoadFromString(row - 1, options);
		}

		/// <summary>
		/// True when the height of a row of the active sheet follows its contents.
		/// </summary>
		public override bool GetAutoRowHeight(int row)
		{
			Logical3();
			IsSubtypeOf(row, 1);
			return UsingClauses.FindContact.ToLocalTime(row - 1);
		}

		/// <summary>
		/// Outline level of a row of the active sheet.
		/// </summary>
		public override int GetRowOutlineLevel(int row)
		{
			Logical3();
			IsSubtypeOf(row, 1);
			TCellList cells = UsingClauses.FindContact;
			if (!cells.SetCapacity(row - 1)) return 0;
			return cells.ToBigInt(row - 1).BusyWorkers.BeginPutBlock();
		}

		/// <summary>
		/// Marks a row of the active sheet to be autofitted (or not) when the file autofits its rows.
		/// </summary>
		public override void MarkRowForAutofit(int row, bool autofit, double adjustment, int adjustmentFixed, int minHeight, int maxHeight, bool isMerged)
		{
			Logical3();
			IsSubtypeOf(row, 1);
			UsingClauses.FindContact.CommitMany(row - 1, autofit, adjustment, adjustmentFixed, minHeight, maxHeight, isMerged);
		}

		/// <summary>
		/// Autofits the marked rows (with allRows, every row not sized by hand) and the marked columns of the active sheet.
		/// </summary>
		internal override void AutofitMarkedRowsAndCols(bool allRows, bool keepAutofit, double adjustment, int adjustmentFixed, TAutofitMerged autofitMerged)
		{
			Logical3();
			TCellList cells = UsingClauses.FindContact;
			cells.GetMember(this, 0, -1, 0, cells.RowCount - 1, !allRows, keepAutofit, !allRows, adjustment, adjustmentFixed, 0, 0, autofitMerged);
			UsingClauses.GetAllTypeMaps();
			cells.DownloadData(this, 0, -1, 0, FlxConsts.Max_Columns, false, true, adjustment, adjustmentFixed, 0, 0, autofitMerged);
		}

		/// <summary>
		/// Number of cells in a row of a sheet.
		/// </summary>
		public override int ColCountInRow(int sheet, int row)
		{
			CreateEventA();
			InsertEntity(sheet);
			IsSubtypeOf(row, 1);
			TCellList cells = HttpPortCmd.Sheets[sheet - 1].FindContact;
			if (row - 1 >= cells.oc35139c6e941408bae3911419038ee0c) return 0;
			return cells[row - 1].Count;
		}

		/// <summary>
		/// Number of columns of a sheet: the last column with a cell, or with a column format too when includeFormattedColumns is true.
		/// </summary>
		public override int GetColCount(int sheet, bool includeFormattedColumns)
		{
			CreateEventA();
			InsertEntity(sheet);
			TSheet ws = HttpPortCmd.Sheets[sheet - 1];
			TCellList cells = ws.FindContact;
			int result = 0;
			for (int r = cells.oc35139c6e941408bae3911419038ee0c - 1; r >= 0; r--)
			{
				// The cells of a row are kept sorted by column, so the last one is the rightmost.
				int count = cells[r].Count;
				if (count > 0) result = Math.Max(result, cells[r][count - 1].Col + 1);
			}
			if (includeFormattedColumns) result = Math.Max(result, ws.LocalId.ColumnCount);
			return result;
		}

		/// <summary>
		/// Column (1 based) of the cell at position index (1 based) in a row of a sheet.
		/// </summary>
		public override int ColFromIndex(int sheet, int row, int index)
		{
			CreateEventA();
			InsertEntity(sheet);
			IsSubtypeOf(row, 1);
			TCellList cells = HttpPortCmd.Sheets[sheet - 1].FindContact;
			if (row - 1 >= cells.oc35139c6e941408bae3911419038ee0c || index < 1 || index > cells[row - 1].Count) return 0;
			return cells[row - 1][index - 1].Col + 1;
		}

		/// <summary>
		/// Position (1 based) of the cell at col in a row of a sheet, or of the first cell after it when col has none
		/// (one past the last when none follows, so the position before it is the last cell before col); 0 for a row past those the sheet holds.
		/// </summary>
		public override int ColToIndex(int sheet, int row, int col)
		{
			CreateEventA();
			InsertEntity(sheet);
			IsSubtypeOf(row, col);
			TCellList cells = HttpPortCmd.Sheets[sheet - 1].FindContact;
			if (row - 1 >= cells.oc35139c6e941408bae3911419038ee0c) return 0;
			// On a miss the index is where col would go: the number of cells before it.
			cells[row - 1].CreateMessage(col - 1, out int index);
			return index + 1;
		}
		#endregion

		#region Columns
		/// <summary>
		/// Width of a column of a sheet, in 1/256 of the width of a character. A column with no record has the default width of the sheet.
		/// </summary>
		public override int GetColWidth(int sheet, int col, bool hiddenIsZero)
		{
			CreateEventA();
			InsertEntity(sheet);
			IsSubtypeOf(1, col);
			TSheetColumns columns = HttpPortCmd.Sheets[sheet - 1].LocalId;
			MyAsyncTarget block = columns.AddBeforeStop(col - 1);
			if (block == null) return columns.SyncCount;
			if (hiddenIsZero && (block.FnDo10 & 1) != 0) return 0;
			return block.LetfnSym;
		}

		/// <summary>
		/// The blocks of columns of a sheet from the one holding firstCol up to lastCol (1 based), as
		/// the sheet's column list keeps them.
		/// </summary>
		public override TColumnBlock[] GetColumnBlocks(int sheet, int firstCol, int lastCol)
		{
			CreateEventA();
			InsertEntity(sheet);
			return HttpPortCmd.Sheets[sheet - 1].LocalId.Separator3(firstCol - 1, lastCol - 1);
		}

		/// <summary>
		/// Width of the columns of the active sheet that have no width of their own.
		/// </summary>
		public override int DefaultColWidth
		{
			get { Logical3(); return UsingClauses.LocalId.SyncCount; }
			set { Logical3(); UsingClauses.LocalId.SyncCount = value; }
		}

		/// <summary>
		/// Sets the width of a column of the active sheet.
		/// </summary>
		public override void SetColWidth(int col, int width)
		{
			Logical3();
			IsSubtypeOf(1, col);
			UsingClauses.LocalId.SeatGrid(col - 1, col - 1, width);
		}

		/// <summary>
		/// True when a column of the active sheet is hidden.
		/// </summary>
		public override bool GetColHidden(int col)
		{
			Logical3();
			IsSubtypeOf(1, col);
			MyAsyncTarget block = UsingClauses.LocalId.AddBeforeStop(col - 1);
			return block != null && (block.FnDo10 & 1) != 0;
		}

		/// <summary>
		/// Hides or shows a column of the active sheet.
		/// </summary>
		public override void SetColHidden(int col, bool hide)
		{
			Logical3();
			IsSubtypeOf(1, col);
			UsingClauses.LocalId.FillRectangle(col - 1, col - 1, hide);
		}

		/// <summary>
		/// Format of a column of the active sheet; 0 when the column has none.
		/// </summary>
		public override int GetColFormat(int col)
		{
			Logical3();
			IsSubtypeOf(1, col);
			return UsingClauses.LocalId.ReadProperty(col - 1);
		}

		/// <summary>
		/// Sets the format of a column of the active sheet.
		/// </summary>
		public override void SetColFormat(int col, int XF)
		{
			Logical3();
			IsSubtypeOf(1, col);
			UsingClauses.LocalId.AddBeforeSelf(col - 1, col - 1, XF);
		}
		#endregion

		#region Cells
		/// <summary>
		/// Format of a cell of a sheet; -1 when there is no cell.
		/// </summary>
		public override int GetCellFormat(int sheet, int row, int col)
		{
			int XF = -1;
			GetCellValue(sheet, row, col, ref XF);
			return XF;
		}

		/// <summary>
		/// Sets the format of a cell of the active sheet, keeping its value.
		/// </summary>
		public override void SetCellFormat(int row, int col, int XF)
		{
			Logical3();
			IsSubtypeOf(row, col);
			UsingClauses.FindContact.GetEncoder(row - 1, col - 1, XF);
		}

		/// <summary>
		/// The what-if (data) table that holds a cell of a sheet, or null; rowInputCell and colInputCell get its input cells.
		/// </summary>
		public override TXlsCellRange GetWhatIfTable(int sheet, int row, int col, out TCellAddress rowInputCell, out TCellAddress colInputCell)
		{
			CreateEventA();
			InsertEntity(sheet);
			IsSubtypeOf(row, col);
			return HttpPortCmd.Sheets[sheet - 1].FindContact.PauseTriggers(sheet - 1, row - 1, col - 1, out rowInputCell, out colInputCell);
		}
		#endregion

		#region Recalculation
		/// <summary>
		/// Recalculates the formulas of the workbook when the recalculation mode asks for it (see <see cref="ExcelFile.RecalcMode"/>);
		/// with forced, always.
		/// </summary>
		public override void Recalc(bool forced)
		{
			CreateEventA();
			if (!forced && !AfterRollback()) return;

			// A new pass stamp on every sheet, so that each formula is calculated again.
			HttpPortCmd.CommonHandle();
			HttpPortCmd.WordBoundary3(this, IsSet, Types);
			NeedsRecalc = false;
		}
		#endregion

		#region Objects
		/// <summary>
		/// Number of objects in the active sheet.
		/// </summary>
		public override int ObjectCount
		{
			get
			{
				Logical3();
				return UsingClauses.NonceLock.ObjectCount;
			}
		}

		/// <summary>
		/// Reads an image of the active sheet into imageData: by object index (and path) when usesObjectIndex is true, else by image index.
		/// </summary>
		public override void GetImage(int imageIndex, string objectPath, ref TXlsImgType imageType, Stream imageData, bool usesObjectIndex)
		{
			Logical3();
			if (usesObjectIndex)
			{
				FlexCel.Core.ExcelFile.ShortName(objectPath, imageIndex, 1, ObjectCount, FlxParam.ImageIndex);
			}
			else
			{
				EnumValueName(imageIndex, 1, UsingClauses.NonceLock.ImageCount, FlxParam.ImageIndex);
			}
			UsingClauses.NonceLock.GetImage(imageIndex - 1, objectPath, imageData, ref imageType, usesObjectIndex, TShapeOption.pib, false, false);
		}
		/// <summary>
		/// Reads the alternate (svg) image of an object into outStream; with usesObjectIndex, imageIndex is an object index.
		/// </summary>
		public override void GetImageAlternate(int imageIndex, string objectPath, out TXlsImgType imageType, Stream outStream, bool usesObjectIndex)
		{
			Logical3();
			if (usesObjectIndex)
			{
				FlexCel.Core.ExcelFile.ShortName(objectPath, imageIndex, 1, ObjectCount, FlxParam.ImageIndex);
			}
			else
			{
				EnumValueName(imageIndex, 1, UsingClauses.NonceLock.ImageCount, FlxParam.ImageIndex);
			}
			imageType = TXlsImgType.Unknown;
			UsingClauses.NonceLock.GetImage(imageIndex - 1, objectPath, outStream, ref imageType, usesObjectIndex, TShapeOption.pib, false, true);
		}

		/// <summary>
		/// Changes the text of an object of the active sheet, found by objectIndex and objectPath.
		/// </summary>
		public override void SetObjectText(int objectIndex, string objectPath, TRichString text)
		{
			Logical3();
			FlexCel.Core.ExcelFile.ShortName(objectPath, objectIndex, 1, ObjectCount, FlxParam.ObjectIndex);
			UsingClauses.NonceLock.SetText(this, null, objectIndex - 1, objectPath, text, TDrawingRichString.FromRichString(text, this, TDrawingAlignment.Left), this, null, 1);
		}

		/// <summary>
		/// The background image of the active sheet, or null.
		/// </summary>
		public override byte[] GetSheetBackground(out TXlsImgType imageType)
		{
			Logical3();
			TaskCheckpoint background = UsingClauses.BadPipe;
			if (background == null)
			{
				imageType = TXlsImgType.Unknown;
				return null;
			}
			return background.TypeListEquals(out imageType);
		}
		#endregion

		#region Conditional formats
		/// <summary>
		/// Number of conditional formats in the active sheet.
		/// </summary>
		public override int ConditionalFormatCount
		{
			get
			{
				Logical3();
				return UsingClauses.ResetContent.h3e7b7e731a0d429cbe63171117d32988;
			}
		}

		/// <summary>
		/// A conditional format of the active sheet (1-based).
		/// </summary>
		public override TConditionalFormat GetConditionalFormat(int index)
		{
			Logical3();
			if (index < 1 || index > ConditionalFormatCount) XlsMessages.ThrowException(XlsErr.ErrXlsIndexOutBounds, index, "index", 1, ConditionalFormatCount);
			return UsingClauses.ResetContent[index - 1].ParseGetAcl(UsingClauses.FindContact);
		}
		#endregion

		#region Comments
		/// <summary>
		/// Last row of the active sheet with comments.
		/// </summary>
		public override int CommentRowCount()
		{
			Logical3();
			return UsingClauses.PARAMS.oc35139c6e941408bae3911419038ee0c;
		}

		/// <summary>
		/// Number of comments in a row of the active sheet.
		/// </summary>
		public override int CommentCountRow(int row)
		{
			Logical3();
			IsSubtypeOf(row, 1);
			TimedLock comments = UsingClauses.PARAMS;
			if (row - 1 >= comments.oc35139c6e941408bae3911419038ee0c) return 0;
			return comments.RepeatSimple(row - 1).Count;
		}

		/// <summary>
		/// The comment at position commentIndex (1-based) of a row of the active sheet.
		/// </summary>
		private TCellEntry CommentAt(int row, int commentIndex)
		{
			Logical3();
			IsSubtypeOf(row, 1);
			int count = CommentCountRow(row);
			if (commentIndex < 1 || commentIndex > count) XlsMessages.ThrowException(XlsErr.ErrXlsIndexOutBounds, commentIndex, "commentIndex", 1, count);
			return UsingClauses.PARAMS.RepeatSimple(row - 1)[commentIndex - 1];
		}

		/// <summary>
		/// Text of a comment in a row of the active sheet (by its 1-based index in the row).
		/// </summary>
		public override TRichString GetCommentRow(int row, int commentIndex)
		{
			return CommentAt(row, commentIndex).AsPopOperation.KillNode();
		}

		/// <summary>
		/// Column of a comment in a row of the active sheet.
		/// </summary>
		public override int GetCommentRowCol(int row, int commentIndex)
		{
			// The comment keeps its column 0-based.
			return CommentAt(row, commentIndex).Col + 1;
		}
		#endregion

		#region Hyperlinks
		/// <summary>
		/// Number of hyperlinks in the active sheet.
		/// </summary>
		public override int HyperLinkCount
		{
			get
			{
				Logical3();
				return UsingClauses.PropertyTest.v97292bf62e034a4bb67e785d5fbe2b7f;
			}
		}

		/// <summary>
		/// The cells a hyperlink of the active sheet (1-based) covers.
		/// </summary>
		public override TXlsCellRange GetHyperLinkCellRange(int hyperLinkIndex)
		{
			Logical3();
			if (hyperLinkIndex < 1 || hyperLinkIndex > HyperLinkCount) XlsMessages.ThrowException(XlsErr.ErrXlsIndexOutBounds, hyperLinkIndex, "hyperLinkIndex", 1, HyperLinkCount);
			THyperlinkRecord link = UsingClauses.PropertyTest[hyperLinkIndex - 1];
			// The link keeps its cells 0-based.
			return new TXlsCellRange(link.FirstRow + 1, link.FirstCol + 1, link.LastRow + 1, link.LastCol + 1);
		}
		#endregion

		#region Light clones
		/// <summary>
		/// Returns a copy of this workbook that shares its data but keeps its own active sheet and selections.
		/// </summary>
		public override ExcelFile LightClone()
		{
			CreateEventA();
			return new XlsFile(this);
		}

		/// <summary>
		/// A light clone of source: the same workbook data, with its own active sheet, window and options.
		/// </summary>
		private XlsFile(XlsFile source)
		{
			HttpPortCmd = source.HttpPortCmd;
			OnKey = source.OnKey;
			CommandMargin = source.CommandMargin;
			SpeedOrders = source.SpeedOrders;
			Messenger = new Stack<FlexCel.Core.RootContext>();
			IsLightClone = true;

			NugetFile = source.NugetFile;
			UsingClauses = source.UsingClauses;
			DockBarRight = source.DockBarRight;

			CbAssemblyInfo = source.CbAssemblyInfo;
			TheLogger = source.TheLogger;
			WindCnt = source.WindCnt;
			ViewedSegment = source.ViewedSegment;
			SnTokenRidMap = source.SnTokenRidMap;
			CharSetNotSpec = source.CharSetNotSpec;
			NodesPool = source.NodesPool;
			CompactKey = source.CompactKey;
			BulkIndex = source.BulkIndex;
			CommandInstall = source.CommandInstall;
			QuarterBlock = source.QuarterBlock;
			WidthSpinner = source.WidthSpinner;
			ExpectedXml = source.ExpectedXml;
			OneGig = source.OneGig;
			FileErrorActions = source.FileErrorActions;
			BiffVersion = source.BiffVersion;
			CachedFont0 = source.CachedFont0;
			HeadingRowHeightValue = source.HeadingRowHeightValue;
			HeadingColWidthValue = source.HeadingColWidthValue;
			FileProtection = source.FileProtection;
		}
		#endregion

		#region File options
		/// <summary>
		/// The Excel version the file was saved with, when it is an xls file.
		/// </summary>
		public override TXlsBiffVersion XlsBiffVersion
		{
			get { return BiffVersion; }
			set { BiffVersion = value; }
		}

		/// <summary>
		/// Protection of the workbook and its sheets: the passwords used when the file is opened and saved.
		/// </summary>
		public override TProtection Protection
		{
			get
			{
				if (FileProtection == null) FileProtection = new TProtection(this);
				return FileProtection;
			}
		}

		/// <summary>
		/// Cached width of the default font.
		/// </summary>
		public override TCachedFontWidth GetCachedFont0()
		{
			return CachedFont0;
		}

		/// <summary>
		/// Keeps the width of the default font, so that it is measured once.
		/// </summary>
		public override void SetCachedFont0(TCachedFontWidth value)
		{
			CachedFont0 = value;
		}

		/// <summary>
		/// Height of the rows of the active sheet that have no height of their own, in 1/20 of a point.
		/// </summary>
		public override int DefaultRowHeight
		{
			get
			{
				Logical3();
				return UsingClauses.PartId;
			}
			set
			{
				Logical3();
				UsingClauses.PartId = value;
			}
		}
		#endregion

		#region Theme
		/// <summary>
		/// The theme of the workbook, not a copy: changes to it change the workbook.
		/// </summary>
		public override TTheme GetThemeNoClone()
		{
			if (HttpPortCmd == null) FlxMessages.ThrowException(FlxErr.ErrNotConnected); // the xls loader asks for theme colors before the file counts as open
			return HttpPortCmd.Globals.ElementTypes.ForwardReader;
		}

		/// <summary>
		/// A copy of the theme of the workbook.
		/// </summary>
		public override TTheme GetTheme()
		{
			TTheme theme = GetThemeNoClone();
			return theme == null ? null : theme.Clone();
		}

		/// <summary>
		/// A color of the colour scheme of the workbook's theme.
		/// </summary>
		public override TDrawingColor GetColorTheme(TThemeColor themeColor)
		{
			TTheme theme = GetThemeNoClone();
			TThemeColorScheme scheme = theme == null || theme.Elements == null ? null : theme.Elements.ColorScheme;
			if (scheme == null) scheme = new TThemeColorScheme();
			return scheme[themeColor];
		}

		/// <summary>
		/// The color of the theme's colour scheme closest to a color (compared in the Lab space); distance gets how
		/// far they are.
		/// </summary>
		public override TThemeColor NearestColorTheme(TUIColor color, out double distance)
		{
			TLabColor target = color;
			TThemeColor result = TThemeColor.None;
			double best = double.MaxValue;
			for (TThemeColor tc = TThemeColor.Background1; tc <= TThemeColor.FollowedHyperLink; tc++)
			{
				double d = target.DistanceSquared(GetColorTheme(tc).ToColor(this));
				if (d < best)
				{
					best = d;
					result = tc;
				}
			}
			distance = Math.Sqrt(best);
			return result;
		}
		#endregion

		#region User defined functions
		/// <summary>
		/// The function registered under a name, in this workbook or among the add-in functions; null when there is none.
		/// </summary>
		private FlexCel.Core.LazySeq FindUserDefinedFunction(string name)
		{
			return EmptyBuffer.GetByName(name) ?? EmptyBuffer.GetByInternalName(name)
				?? BuiltInFunctions.GetByName(name) ?? BuiltInFunctions.GetByInternalName(name);
		}

		/// <summary>
		/// True if a user defined function with this name (in lower case) is registered.
		/// </summary>
		internal override bool IsDefinedFunction(string lowerCaseName)
		{
			return FindUserDefinedFunction(lowerCaseName) != null;
		}

		/// <summary>
		/// Calls the user defined function of the name with the arguments; #NAME? when no function has that name.
		/// </summary>
		internal override object EvaluateUserDefinedFunction(string functionName, TUdfEventArgs arguments, object[] parameters)
		{
			FlexCel.Core.LazySeq function = FindUserDefinedFunction(functionName);
			if (function == null) return TFlxFormulaErrorValue.ErrName;
			return function.Enabled.Evaluate(arguments, parameters);
		}
		#endregion

		#region Ranges
		/// <summary>
		/// Inserts count copies of sourceRange at (destRow, destCol) in the active sheet, moving the cells below or at the right when insertMode
		/// asks for it (NoneDown and NoneRight copy over the cells there). The source is in sheet sourceSheet (the active one when 0) of
		/// sourceWorkbook (this one when null). When objectsInRange is not null, the objects copied inside the active sheet
		/// and the shape ids of their copies are recorded in it.
		/// </summary>
		public override void InsertAndCopyRange(TXlsCellRange sourceRange, int destRow, int destCol, int count, TFlxInsertMode insertMode, TRangeCopyMode copyMode, ExcelFile sourceWorkbook, int sourceSheet, TExcelObjectList objectsInRange)
		{
			Logical3();
			IsSubtypeOf(destRow, destCol);
			XlsFile sourceXls = sourceWorkbook as XlsFile;
			if (sourceXls != null && sourceXls != this && sourceSheet > 0 && destRow == 1 && destCol == 1 && sourceRange.Top <= 1 && sourceRange.Left <= 1
				&& sourceRange.Bottom >= FlxConsts.Max_Rows + 1 && sourceRange.Right >= FlxConsts.Max_Columns + 1 && UsingClauses.FindContact.oc35139c6e941408bae3911419038ee0c == 0)
			{
				// A whole sheet of another workbook into an empty sheet, as InsertAndCopySheets copies one.
				NeedsRecalc = true;
				TSheet source = sourceXls.HttpPortCmd.Sheets[sourceSheet - 1];
				TCopyContext context = new TCopyContext(sourceSheet - 1, sourceSheet - 1, ActiveSheet - 1, sourceXls.HttpPortCmd.Globals, HttpPortCmd.Globals, source, UsingClauses, SemiAbsoluteReferences);
				UsingClauses.TakeContents(source, context);
				UsingClauses.SumAggregate(context);
				TakeFormatsOf(sourceXls, new TXlsCellRange(1, 1, RowCount, FlxConsts.Max_Columns + 1));
				for (int col = GetColCount(ActiveSheet, true); col >= 1; col--)
				{
					if (GetColFormat(col) > 0) SetColFormat(col, TakeFormat(sourceXls, GetColFormat(col)));
				}
				return;
			}
			if (sourceWorkbook != null && sourceXls == null) FlxMessages.ThrowException(FlxErr.ErrInvalidSheet, sourceWorkbook.ActiveFileName);
			if (sourceXls == null) sourceXls = this;
			if (sourceSheet <= 0) sourceSheet = sourceXls.ActiveSheet;
			NeedsRecalc = true;

			bool down = insertMode == TFlxInsertMode.NoneDown || insertMode == TFlxInsertMode.ShiftRowDown || insertMode == TFlxInsertMode.ShiftRangeDown;
			bool none = insertMode == TFlxInsertMode.NoneDown || insertMode == TFlxInsertMode.NoneRight;
			if (none || sourceXls != this || sourceSheet != ActiveSheet)
			{
				// The sheet list copies a range only inside one sheet, making room for it: room is made with no copy
				// (none for the None modes), and the cells of the source are copied onto it.
				if (!none) HttpPortCmd.WithMany(ActiveSheet - 1, sourceRange.Dec(), destRow - 1, destCol - 1, down ? count : 0, down ? 0 : count, TRangeCopyMode.None, insertMode, false, null);
				if (copyMode == TRangeCopyMode.None) return;
				HttpPortCmd.CopyRangeFrom(sourceXls.HttpPortCmd, sourceSheet - 1, ActiveSheet - 1, sourceRange.Dec(), destRow - 1, destCol - 1, down ? count : 0, down ? 0 : count, copyMode, objectsInRange);
				if (!down && sourceRange.Top <= 1 && sourceRange.Bottom > FlxConsts.Max_Rows)
				{
					// Whole columns take the widths, formats and options of the columns they copy, as an inserting copy's do.
					for (int b = 0; b < Math.Max(1, count); b++) UsingClauses.LocalId.GetCookieName(sourceXls, this, sourceSheet - 1, sourceRange.Left - 1, destCol - 1 + b * sourceRange.ColCount, sourceRange.ColCount);
				}
				if (sourceXls != this) TakeFormatsOf(sourceXls, new TXlsCellRange(destRow, destCol, destRow + sourceRange.RowCount * (down ? count : 1) - 1, destCol + sourceRange.ColCount * (down ? 1 : count) - 1));
				return;
			}
			HttpPortCmd.WithMany(ActiveSheet - 1, sourceRange.Dec(), destRow - 1, destCol - 1, down ? count : 0, down ? 0 : count, copyMode, insertMode, false, objectsInRange);
		}

		/// <summary>
		/// The cells of area (and its rows, when area spans every column), copied from sourceXls, keep the format numbers of
		/// that workbook: each format is added to this one.
		/// </summary>
		private void TakeFormatsOf(XlsFile sourceXls, TXlsCellRange area)
		{
			System.Collections.Generic.Dictionary<int, int> formats = new System.Collections.Generic.Dictionary<int, int>();
			for (int row = area.Top; row <= Math.Min(area.Bottom, RowCount); row++)
			{
				int rowXf = area.Left <= 1 && area.Right >= FlxConsts.Max_Columns + 1 ? GetRowFormat(row) : 0;
				if (rowXf > 0) SetRowFormat(row, TakeFormat(sourceXls, rowXf));
				for (int index = ColCountInRow(row); index >= 1; index--)
				{
					int col = ColFromIndex(row, index);
					if (!area.HasCol(col)) continue;
					int sourceXf = GetCellFormat(row, col);
					int xf;
					if (!formats.TryGetValue(sourceXf, out xf)) formats.Add(sourceXf, xf = TakeFormat(sourceXls, sourceXf));
					SetCellFormat(row, col, xf);
				}
			}
		}

		/// <summary>
		/// The format of this workbook that format XF of sourceXls becomes, as the first commit's cell copy between workbooks
		/// takes it (TCellList.CreatePanels): palette colors as their color, with the parent style added when this workbook lacks it.
		/// </summary>
		private int TakeFormat(XlsFile sourceXls, int XF)
		{
			int result = XF;
			TCellList.CreatePanels(sourceXls.HttpPortCmd.Globals, HttpPortCmd.Globals, XF, ref result);
			return result;
		}

		/// <summary>
		/// Deletes cellRange in sheets sheet1 to sheet2, moving the cells below up or the cells at the right left as insertMode says.
		/// </summary>
		public override void DeleteRange(int sheet1, int sheet2, TXlsCellRange cellRange, TFlxInsertMode insertMode)
		{
			Logical3();
			InsertEntity(sheet1);
			InsertEntity(sheet2);
			IsSubtypeOf(cellRange.Top, cellRange.Left);
			IsSubtypeOf(cellRange.Bottom, cellRange.Right);
			NeedsRecalc = true;

			for (int sheet = sheet1; sheet <= sheet2; sheet++)
			{
				HttpPortCmd.ForApplication(sheet - 1, cellRange.Dec(), insertMode, false);
			}
		}

		/// <summary>
		/// Moves cellRange of the active sheet so that its top left cell is (newRow, newCol).
		/// </summary>
		public override void MoveRange(TXlsCellRange cellRange, int newRow, int newCol, TFlxInsertMode insertMode, bool moveFormats)
		{
			Logical3();
			IsSubtypeOf(cellRange.Top, cellRange.Left);
			IsSubtypeOf(newRow, newCol);
			NeedsRecalc = true;
			HttpPortCmd.GetEffect(ActiveSheet - 1, cellRange.Dec(), newRow - 1, newCol - 1, moveFormats);
		}
		#endregion
	}
}

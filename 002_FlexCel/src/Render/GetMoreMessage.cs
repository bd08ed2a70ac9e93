/*
 * Lays out and draws a worksheet for printing and for image export. It works out which rows and
 * columns hold something worth printing, picks the print scale and page breaks, and then paints
 * each page in layers: backgrounds, cell text with overflow into empty neighbours, borders and
 * gridlines, headings, headers and footers, objects, links and comments. Every size comes from a
 * row height or column width divided by PrevPos or MultiplyRole and multiplied by the scale in
 * COMMITTED, so the metrics set by InitRange and the merged-cell map built by UniqueImports for
 * the current fRangeIndex are needed before cells are measured or looked up. CreateMetaData picks
 * the ranges to print, PostMetadata (through PrepareRange) chooses the scale and counts pages, and
 * BuildAndQuery draws one page at a time while moving its page range and range index on. The
 * static helpers RemoveItemAt, CreateTarget and HandleAwait each make a fresh instance and wrap
 * their work between SendAll and GetSplitValues.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using FlexCel.Core;
using FlexCel.Pdf;
using FlexCel.Render;

namespace FlexCel.Render
{
	/// <summary>
	/// Passed to GetNodeAt as its OperatorInfo renderer; GetNodeAt calls back into KeyDown1 to
	/// widen a cell's text bounds over empty neighbours.
	/// </summary>
	internal class GetMoreMessage: OperatorInfo
	{
		/// <summary>
		/// Workbook being drawn, also exposed as FirstRecord; sheet queries go to its active sheet.
		/// DrawCell, GetPrintTitles and DrawPageRange return early or fall back to defaults when it
		/// is null, while members such as CalcMaxRow read it without a check.
		/// </summary>
		protected ExcelFile InsertUtil;
		/// <summary>
		/// Set from ShowFormulaText before drawing. When it is true, DrawCell shows a formula's
		/// text instead of its result, and CellHasContent treats formulas as having no content, so
		/// formula text never overflows into neighbouring cells.
		/// </summary>
		protected bool Plain404;
		/// <summary>
		/// Divisor that turns a workbook column width into drawing units before the COMMITTED scale
		/// is applied. It is 0 until InitRange sets it, so CreatePopup, SemErr and ValidateState
		/// depend on that call.
		/// </summary>
		protected double MultiplyRole;
		/// <summary>
		/// Row counterpart of MultiplyRole: the divisor for row heights, also set by InitRange.
		/// </summary>
		protected double PrevPos;
		/// <summary>
		/// Value from ExcelMetrics.FmlaMult, set by InitRange. CanSpillRight and CanSpillLeft
		/// refuse to spill when it is below 0.9, and ValidateState multiplies a fixed heading width
		/// by it.
		/// </summary>
		protected double MultiStream;
		/// <summary>
		/// Flags for objects that must not be printed. Headers, footers, hyperlinks and comments
		/// are each skipped when their flag is set, and the flags are passed on to the chart and
		/// object renderers.
		/// </summary>
		protected THidePrintObjects TooMany;
		/// <summary>
		/// When this is true, DrawPageRange paints the sheet background picture under the cells.
		/// </summary>
		protected bool DoWhile;
		/// <summary>
		/// Canvas that receives every drawing call. GetChangeSets, PrepareRange, DrawPageRange and
		/// RenderToImage set it, and each StructComplex call on it here is paired with AddDelegate
		/// in a finally block.
		/// </summary>
		protected MailTarget Repositories;
		/// <summary>
		/// Current scale factor, where 1 means 100%. Every row height, column width, font size and
		/// pen width is multiplied by it. CalcPrintScale sets it to the chosen percentage divided
		/// by 100, and CalcMaxCol forces it back to 1 while it measures.
		/// </summary>
		protected double COMMITTED;
		/// <summary>
		/// Printable area of the paper, in the same units as the paper rectangle. TestMoveTo uses
		/// it as the lower limit for the margins, and DrawPageRange and DrawHeadersAndFooters
		/// subtract its left and top from their offsets.
		/// </summary>
		protected TUIRectangle ChannelType;
		/// <summary>
		/// Whether gridlines are drawn, taken from PrintGridLines. The line loops switch it off for
		/// each line whose cell on either side has a fill.
		/// </summary>
		protected bool ArgNamesCache;
		/// <summary>
		/// Font cache used for every font lookup. SendAll creates or resets it and GetSplitValues
		/// replaces it, so drawing code relies on SendAll having run first.
		/// </summary>
		protected JsonException Prepare;
		/// <summary>
		/// Indexed by format (XF) number: true when that format has a fill pattern, any border or a
		/// diagonal. FillFormatHasFill builds it before the used-range scans read it through
		/// FormatHasFill.
		/// </summary>
		private bool[] fFormatHasFill;
		/// <summary>
		/// Format reader used by ReadFormat. ProcessEndRead and AppendToMember bracket each drawing
		/// pass, and InitRange calls OnLeaveScript on it.
		/// </summary>
		protected ImageWriter HttpPortEnv;
		/// <summary>
		/// Gridline colour from GridLinesColor, light grey when automatic. Every line segment
		/// starts with this colour until a cell border overrides it.
		/// </summary>
		protected TUIColor CustomerID;
		/// <summary>
		/// True for right-to-left sheets, set from SheetIsRightToLeft. When it is set, x positions
		/// are measured leftward from the right edge of an area, and FlipX mirrors coordinates
		/// inside the page.
		/// </summary>
		protected bool MainBus;
		/// <summary>
		/// Index of the print range whose merged-cell map in fMergedCells is used by CanSetIP and
		/// MultipleTypes.
		/// </summary>
		private int fRangeIndex;
		/// <summary>
		/// First column held in fColWidths; entry i is the raw width of column fStartCol + i.
		/// </summary>
		private int fStartCol;
		/// <summary>
		/// Column-width cache filled by EventProcessed. CreatePopup reads it and falls back to the
		/// workbook for columns outside it.
		/// </summary>
		private int[] fColWidths;
		/// <summary>
		/// One map per print range. Each map goes from a packed (row, col) key made by
		/// PngSerializer.ClosePopup to the whole merged range that covers that cell. Only cells
		/// inside the range given to UniqueImports are present.
		/// </summary>
		private CorSymVarFlag[] fMergedCells;
		/// <summary>
		/// Object lookup for each print range, built by CacheObjects. When this array is null,
		/// DrawObjects lists every object of the sheet instead.
		/// </summary>
		private ImageActions[] fObjectCache;
		/// <summary>
		/// Print margins after TestMoveTo has raised them to the printable area. The header and
		/// footer positions read Header and Footer from it.
		/// </summary>
		protected TXlsMargins SingleNodeWeb;
		/// <summary>
		/// Multiplier used together with a division by 100 to turn paper coordinates into drawing
		/// coordinates; for example, a paper edge at 50 becomes 50 / 100 * 72 = 36. Margins are
		/// multiplied by it directly.
		/// </summary>
		internal const double Win32IconFile = 72d;
		/// <summary>
		/// Clip rectangles are grown by this amount, heading lines use it as their pen width, and
		/// DoubleLineOffset scales it.
		/// </summary>
		internal const double MaxDepthSet = 0.72;
		/// <summary>
		/// Exactly twice MaxDepthSet. It is the width of a doubled diagonal (through
		/// DoubleLineWidth) and the overlap between the title and cell rectangles of a page.
		/// </summary>
		internal const double SignedExpiry = 1.44;
		/// <summary>
		/// This flag is only passed on: it is GetNodeAt's reverseRightToLeft argument, and it is
		/// also handed to FindTypeNode, the chart and object renderers, and the header text
		/// helpers.
		/// </summary>
		private bool fWaitQueueSize;
		private bool fCalculatedSize;
		/// <summary>
		/// Subtracted, times the scale, from every border extent in GetBorderExtent. At scale 1 a
		/// thin border extends 1 * 0.36 - 0.18 = 0.18.
		/// </summary>
		private const double BorderWidthCorrection = 0.18;
		/// <summary>
		/// Cache of the measured heading column width and of the last row it was measured for.
		/// ClearHeadingCache resets both whenever the scale may change, because the width depends
		/// on the scaled font.
		/// </summary>
		private double fHeadingColWidth;
		private int fHeadingColWidthRow;
		/// <summary>
		/// Cache of the measured heading row height, used only when HeadingRowHeight is negative; 0
		/// means it has not been measured yet.
		/// </summary>
		private double fHeadingRowHeight;
		/// <summary>
		/// Single buffer handed to SourceObject.FindTypeNode for every cell, rather than one
		/// allocated per call.
		/// </summary>
		private readonly RestRequest fTextBuffer = new RestRequest(8);

		#region Constructors
		/// <summary>
		/// Starts at scale 1 with a fresh format reader. The font cache is not created here;
		/// SendAll creates it before anything measures text.
		/// </summary>
		public GetMoreMessage()
		{
			COMMITTED = 1;
			HttpPortEnv = new ImageWriter();
		}

		/// <summary>
		/// Chains to the parameterless constructor so the scale and format reader exist before the
		/// properties are set.
		/// </summary>
		public GetMoreMessage(ExcelFile workbook, THidePrintObjects hidePrintObjects, bool drawBackground, bool calculatedSize): this()
		{
			FirstRecord = workbook;
			CorILFrame = hidePrintObjects;
			Databases = drawBackground;
			CalculatedSize = calculatedSize;
		}
		#endregion

		#region Properties
		public ExcelFile FirstRecord
		{
			get {return InsertUtil;}
			set {InsertUtil = value;}
		}

		/// <summary>
		/// Last row to print, recomputed on every read by a full sheet scan in CalcMaxRow; nothing
		/// is cached.
		/// </summary>
		public int OptionFlags
		{
			get {return CalcMaxRow();}
		}

		/// <summary>
		/// Last column to print, recomputed on every read by CalcMaxCol. That call also rebuilds
		/// the merged map and column cache as range index 0, and it needs a canvas set through
		/// GetChangeSets.
		/// </summary>
		public int AsByteArray
		{
			get {return CalcMaxCol();}
		}

		/// <summary>
		/// Sets the canvas used for measuring and drawing. CreateTarget and HandleAwait point it at
		/// a FakeEndpoint canvas because they only need sizes.
		/// </summary>
		public void GetChangeSets(MailTarget canvas)
		{
			Repositories = canvas;
		}

		public THidePrintObjects CorILFrame
		{
			get {return TooMany;}
			set {TooMany = value;}
		}

		public bool Databases
		{
			get {return DoWhile;}
			set {DoWhile = value;}
		}

		public bool CalculatedSize
		{
			get {return fCalculatedSize;}
			set {fCalculatedSize = value;}
		}

		public bool WaitQueueSize
		{
			get {return fWaitQueueSize;}
			set {fWaitQueueSize = value;}
		}

		/// <summary>
		/// Distance of each stroke of a doubled border from the centre of the line; at scale 0.5 it
		/// is 0.72 * 0.5 = 0.36.
		/// </summary>
		private double DoubleLineOffset
		{
			get {return MaxDepthSet * COMMITTED;}
		}

		/// <summary>
		/// Twice DoubleLineOffset. It pulls the two strokes of a doubled diagonal apart and
		/// shortens lines that meet such a diagonal.
		/// </summary>
		private double DoubleLineWidth
		{
			get {return SignedExpiry * COMMITTED;}
		}
		#endregion

		#region Cells
		/// <summary>
		/// Reads the tokens of the Print_Titles name into titles. When an area has WriteNull(0)
		/// equal to 0 and VariadicArgs1(0) equal to Max_Rows, it spans all rows and is read as
		/// title columns from GetMethodName and Decorated; otherwise it is read as title rows. Each
		/// value is stored plus one, so WriteNull 2 gives GenericList 3. Tokens of kind
		/// CompileContext.PathName and SummaryDialog tokens are passed over. Any other token that
		/// is not a usable area ends the scan, keeping what was found so far.
		/// </summary>
		protected static void OnHelp(SuspensionHost tokens, FormHelper titles)
		{
			tokens.HasNullCheck();
			while (!tokens.SetOptions())
			{
				EqualValidator token = tokens.ValidateMonth();
				if (EqualValidator.SendHelpCard(token.TextMarkers) != CompileContext.PathName && !((object)token is SummaryDialog))
				{
					SimpleQuantity area = (object)token as SimpleQuantity;
					if (area != null && !area.TestDefaults())
					{
						if (area.WriteNull(0) != 0 || area.VariadicArgs1(0) != FlxConsts.Max_Rows)
						{
							titles.GenericList = area.WriteNull(0) + 1;
							titles.SearchInfo = area.VariadicArgs1(0) + 1;
						}
						else if (area.GetMethodName(0) != 0 || area.Decorated(0) != FlxConsts.Max_Columns)
						{
							titles.WindowBounds = area.GetMethodName(0) + 1;
							titles.WindDelta = area.Decorated(0) + 1;
						}
					}
					else return;
				}
			}
		}

		private FormHelper GetPrintTitles(TXlsCellRange range)
		{
			// Without a workbook, or without a Print_Titles name on the active sheet, the default
			// FormHelper(2, 1, 2, 1) is returned; this is the same value the parser starts from.
			if (InsertUtil == null) return new FormHelper(2, 1, 2, 1);
			// IgnoreFormulaText is switched on while the name's formula is parsed, and the finally
			// block restores it even when parsing throws.
			bool oldIgnoreFormulaText = InsertUtil.IgnoreFormulaText;
			try
			{
				FirstRecord.IgnoreFormulaText = true;
				TXlsNamedRange titlesName = InsertUtil.GetNamedRange(TXlsNamedRange.GetInternalName(InternalNameRange.Print_Titles), -1, InsertUtil.ActiveSheet);
				if (titlesName == null) return new FormHelper(2, 1, 2, 1);
				SuspensionHost tokens = titlesName.WriteToBuffer(FirstRecord, 1);
				FormHelper titles = new FormHelper(2, 1, 2, 1);
				OnHelp(tokens, titles);
				return titles;
			}
			finally
			{
				InsertUtil.IgnoreFormulaText = oldIgnoreFormulaText;
			}
		}

		private TUIColor GetColor(TExcelColor color)
		{
			return color.ToColor(FirstRecord, Colors.Black);
		}

		private TFlxFormat ReadFormat(int row, int col, bool actualFormat, bool evaluate, out TDrawingConditionalFormat dcf)
		{
			return HttpPortEnv.OnAdded(InsertUtil, row, col, actualFormat, evaluate, out dcf);
		}

		private TFlxFormat ReadFormat(int row, int col)
		{
			TDrawingConditionalFormat dcf;
			return ReadFormat(row, col, false, true, out dcf);
		}

		/// <summary>
		/// Decides whether a cell holds something that may overflow into its neighbours. Strings
		/// and unknown values do. Formulas do only when results rather than formula text are shown
		/// and the result is a string. Numbers, booleans and errors never do.
		/// </summary>
		private bool CellHasContent(int row, int col)
		{
			object val = GetCellValue(row, col);
			switch (TExcelTypes.ObjectToCellType(val))
			{
				case TCellType.String:
				case TCellType.Unknown:
					return true;

				case TCellType.Formula:
					TFormula formula = val as TFormula;
					if (formula == null) return false;
					if (Plain404) return false;
					return TExcelTypes.ObjectToCellType(formula.Result) == TCellType.String;

				default:
					return false;
			}
		}

		/// <summary>
		/// True when the text of (row, col) may flow into the next higher column. This needs
		/// MultiStream of at least 0.9, a false LoadScript answer for the alignment on that side,
		/// content that can spill, and neither the cell nor its higher neighbour inside a merged
		/// range.
		/// </summary>
		private bool CanSpillRight(int row, int col)
		{
			if (MultiStream < 0.9) return false;
			// On right-to-left sheets the higher column lies to the left on the page, so left
			// alignment is the one checked.
			THFlxAlignment align = MainBus ? THFlxAlignment.left : THFlxAlignment.right;
			if (FirstRecord.LoadScript(row, col, align)) return false;
			if (!CellHasContent(row, col)) return false;
			if (CanSetIP(row, col)) return false;
			if (CanSetIP(row, col + 1)) return false;
			return true;
		}

		/// <summary>
		/// Mirror of CanSpillRight toward the lower column number: it checks the opposite alignment
		/// and the lower neighbour.
		/// </summary>
		private bool CanSpillLeft(int row, int col)
		{
			if (MultiStream < 0.9) return false;
			THFlxAlignment align = MainBus ? THFlxAlignment.right : THFlxAlignment.left;
			if (FirstRecord.LoadScript(row, col, align)) return false;
			if (!CellHasContent(row, col)) return false;
			if (CanSetIP(row, col)) return false;
			if (CanSetIP(row, col - 1)) return false;
			return true;
		}

		/// <summary>
		/// Fills fFormatHasFill for every format in the workbook. It runs again on each CalcMaxRow
		/// and CalcMaxCol call, so formats added in between are seen.
		/// </summary>
		private void FillFormatHasFill()
		{
			fFormatHasFill = new bool[InsertUtil.FormatCount];
			for (int i = fFormatHasFill.Length - 1; i >= 0; i--)
			{
				TFlxFormat fmt = InsertUtil.GetFormat(i);
				fFormatHasFill[i] = HasFillOrBorders(fmt);
			}
		}

		private static bool HasFillOrBorders(TFlxFormat fmt)
		{
			return fmt.FillPattern.Pattern != TFlxPatternStyle.None
				|| fmt.Borders.Top.Style != TFlxBorderStyle.None
				|| fmt.Borders.Left.Style != TFlxBorderStyle.None
				|| fmt.Borders.Right.Style != TFlxBorderStyle.None
				|| fmt.Borders.Bottom.Style != TFlxBorderStyle.None
				|| fmt.Borders.DiagonalStyle != TFlxDiagonalBorder.None;
		}

		/// <summary>
		/// An index outside the table counts as having no fill. This includes -1, the starting
		/// value that callers pass to GetCellValueIndexed.
		/// </summary>
		private bool FormatHasFill(int xf)
		{
			if (xf < 0 || xf >= fFormatHasFill.Length) return false;
			return fFormatHasFill[xf];
		}

		/// <summary>
		/// Grows maxRow and maxCol to the bottom-right corner of every merged range in the sheet.
		/// It never lowers them, so each caller passes the axis it does not need already at its
		/// maximum.
		/// </summary>
		private void ExpandToMergedCells(ref int maxRow, ref int maxCol)
		{
			TCellMergedState st = TCellMergedState.Init();
			while (true)
			{
				TXlsCellRange merged = InsertUtil.CellMergedNext(ref st);
				if (merged == null) break;
				if (maxCol < merged.Right) maxCol = merged.Right;
				if (maxRow < merged.Bottom) maxRow = merged.Bottom;
			}
		}

		/// <summary>
		/// Finds the rightmost unhidden column that holds a value or a filled or bordered format,
		/// in any row of non-zero height. Rows are scanned from the bottom up and each row from
		/// right to left, stopping at the first qualifying cell past the current result. For
		/// example, if row 3 has values in C and in a hidden F, and row 1 has a value in D, row 3
		/// gives 3 and row 1 then raises the result to 4. The result is 0 when nothing qualifies.
		/// </summary>
		private int GetLastVisibleCol()
		{
			int result = 0;
			for (int row = InsertUtil.RowCount; row > 0; row--)
			{
				if (InsertUtil.GetRowHeight(row, true) != 0)
				{
					for (int index = InsertUtil.ColCountInRow(row); index > 0; index--)
					{
						int xf = -1;
						if (InsertUtil.GetCellValueIndexed(row, index, ref xf) != null || FormatHasFill(xf))
						{
							int col = InsertUtil.ColFromIndex(row, index);
							if (!InsertUtil.GetColHidden(col) && col > result)
							{
								result = col;
								break;
							}
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Adds a shape's anchor. A shape without an anchor contributes the anchors of its children
		/// at any depth instead, with child indexes starting at 1; a parent's own anchor stops the
		/// descent.
		/// </summary>
		private static void CollectAnchors(List<TClientAnchor> anchors, TShapeProperties shapeProperties)
		{
			if (shapeProperties.Anchor != null)
			{
				anchors.Add(shapeProperties.Anchor);
				return;
			}
			for (int i = 1; i <= shapeProperties.ChildrenCount; i++)
			{
				CollectAnchors(anchors, shapeProperties.Children(i));
			}
		}

		/// <summary>
		/// Finds the last column worth printing: the rightmost visible content, widened by merged
		/// ranges, by text from that column that overflows into empty columns to its right, and by
		/// printable visible objects other than comments. Chart sheets give 1. The scale is held at
		/// 1 while measuring and restored in a finally block, and the canvas state is closed the
		/// same way.
		/// </summary>
		private int CalcMaxCol()
		{
			if (InsertUtil.SheetType == TSheetType.Chart) return 1;
			Repositories.StructComplex();
			try
			{
				double oldScale = COMMITTED;
				try
				{
					COMMITTED = 1;
					// Sets up metrics and the column-width cache across the full width of row 1.
					// As range index 0, this also resets the merged maps and the column cache.
					InitRange(new TXlsCellRange(1, 1, 1, FlxConsts.Max_Columns + 1), 0, 1);
					// Every column past this one has zero width, so the widening loop below never
					// goes beyond it.
					int lastWidthCol = GetLastNonZeroWidthCol();
					TUIRectangle clipRect = Repositories.DebuggerCore;
					FillFormatHasFill();
					int maxCol = GetLastVisibleCol();
					int maxRow = FlxConsts.Max_Rows;
					// maxRow starts at Max_Rows so that only maxCol can change here.
					ExpandToMergedCells(ref maxRow, ref maxCol);
					// Builds the merged map for every used row up to one column past maxCol, which
					// DrawCell and CanSetIP need below.
					UniqueImports(new TXlsCellRange(1, 1, InsertUtil.RowCount, maxCol + 1), 0);
					// x0 and x1 are the left and right edges of column maxCol; for example, with
					// columns 50 wide and maxCol 3, x0 = 100 and x1 = 150.
					if (maxCol > 0)
					{
						double x0 = 0;
						for (int col = 1; col < maxCol; col++)
						{
							x0 += CreatePopup(col);
						}
						double x1 = x0 + CreatePopup(maxCol);
						double y0 = 0;
						double y1 = 0;
						int rowCount = InsertUtil.RowCount;
						if (rowCount > 0)
						{
							y1 = y0 + InsertUtil.GetRowHeight(1, true) / PrevPos;
							SettingChange spilledCells = new SettingChange();
							bool done = false;
							for (int row = 1; row <= rowCount; row++)
							{
								// Each row with content is laid out at the last column with render
								// false, so nothing is painted. DrawCell records in spilledCells
								// each (row, column) whose right edge the text crosses.
								if (!InsertUtil.IsEmptyRow(row) && InsertUtil.GetRowHeight(row, true) != 0)
								{
									do
									{
										TUIRectangle cellRect = TUIRectangle.FromLTRB(x0, y0, x1, y1);
										DrawCell(maxCol, row, maxCol, row, cellRect, clipRect, spilledCells, false, false, LongConstant.LastLeft, SsaVariable.AllowNull);
										done = true;
										// While the text crosses the right edge of maxCol, maxCol
										// moves right one column at a time, x0 and x1 move to that
										// column's edges, and the row is laid out again. For
										// example, text in C5 that runs over D and E records (5,3)
										// and (5,4), so maxCol goes 3, 4, 5.
										if (maxCol < lastWidthCol && spilledCells.ContainsKey(PngSerializer.ClosePopup(row, maxCol)))
										{
											x0 = x1;
											double width = 0;
											while (maxCol < lastWidthCol && spilledCells.ContainsKey(PngSerializer.ClosePopup(row, maxCol)))
											{
												maxCol++;
												x0 = x1 + width;
												width += CreatePopup(maxCol);
											}
											x1 += width;
											done = false;
										}
									} while (!done);
									y0 = y1;
									if (row < rowCount) y1 += InsertUtil.GetRowHeight(row + 1, true) / PrevPos;
								}
							}
						}
					}

					// Printable, visible objects other than comments push maxCol out to the last
					// column their anchors reach.
					int objectCount = InsertUtil.ObjectCount;
					for (int i = 1; i <= objectCount; i++)
					{
						TShapeProperties props = InsertUtil.GetObjectProperties(i, false);
						if (props.Print && props.Visible && props.ObjectType != TObjectType.Comment)
						{
							List<TClientAnchor> anchors = new List<TClientAnchor>();
							CollectAnchors(anchors, props);
							foreach (TClientAnchor anchor in anchors)
							{
								if (anchor != null && anchor.Col2 > maxCol) maxCol = anchor.Col2;
							}
						}
					}
					return maxCol;
				}
				finally
				{
					COMMITTED = oldScale;
				}
			}
			finally
			{
				Repositories.AddDelegate();
			}
		}

		/// <summary>
		/// Counts down from Max_Columns + 1 and returns the first column whose width in drawing
		/// units is not zero, or 0 when every width is zero.
		/// </summary>
		private int GetLastNonZeroWidthCol()
		{
			int col = FlxConsts.Max_Columns + 1;
			while (col > 0 && CreatePopup(col) == 0) col--;
			return col;
		}

		/// <summary>
		/// A row counts when it has non-zero height and either its row format has a fill or border,
		/// or a cell in an unhidden column has a value or such a format.
		/// </summary>
		private bool RowHasContent(int row)
		{
			if (InsertUtil.GetRowHeight(row, true) == 0) return false;
			if (FormatHasFill(InsertUtil.GetRowFormat(row))) return true;
			for (int index = InsertUtil.ColCountInRow(row); index > 0; index--)
			{
				int xf = -1;
				if (InsertUtil.GetCellValueIndexed(row, index, ref xf) != null || FormatHasFill(xf))
				{
					int col = InsertUtil.ColFromIndex(row, index);
					if (!InsertUtil.GetColHidden(col)) return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Finds the last row worth printing. Trailing rows without content are dropped, then the
		/// result grows to cover merged ranges and the anchors of printable visible objects other
		/// than comments. Chart sheets give 1. FillFormatHasFill runs first because RowHasContent
		/// reads its table.
		/// </summary>
		private int CalcMaxRow()
		{
			if (InsertUtil.SheetType == TSheetType.Chart) return 1;
			int maxRow = InsertUtil.RowCount;
			FillFormatHasFill();
			while (maxRow > 0 && !RowHasContent(maxRow)) maxRow--;
			int maxCol = FlxConsts.Max_Columns;
			ExpandToMergedCells(ref maxRow, ref maxCol);
			int objectCount = InsertUtil.ObjectCount;
			for (int i = 1; i <= objectCount; i++)
			{
				TShapeProperties props = InsertUtil.GetObjectProperties(i, false);
				if (props.Print && props.Visible && props.ObjectType != TObjectType.Comment)
				{
					List<TClientAnchor> anchors = new List<TClientAnchor>();
					CollectAnchors(anchors, props);
					foreach (TClientAnchor anchor in anchors)
					{
						if (anchor != null && anchor.Row2 > maxRow) maxRow = anchor.Row2;
					}
				}
			}
			return maxRow;
		}

		private object GetCellValue(int row, int col)
		{
			return GetCellValue(row, col, true);
		}

		/// <summary>
		/// Returns a cell's value only for the top-left cell of its merged range or centre-across
		/// span; other covered cells give null, so the value is drawn once. A cell in a hidden
		/// column or a zero-height row gives null unless it is merged, so a merged block whose
		/// top-left is hidden still shows its value.
		/// </summary>
		[return: HostStartMode("TCellValue")]
		private object GetCellValue(int row, int col, bool evaluate)
		{
			bool isMerged;
			TXlsCellRange merged = MultipleTypes(row, col, evaluate, out isMerged);
			if (row != merged.Top || col != merged.Left) return null;

			if (InsertUtil.GetColHidden(col) || InsertUtil.GetRowHeight(row, true) == 0)
			{
				if (!isMerged) return null;
			}
			return InsertUtil.GetCellValue(row, col);
		}

		private bool IsEmptyCell(int row, int col)
		{
			return IsEmptyCell(row, col, true);
		}

		/// <summary>
		/// Coordinates outside 1..Max + 1, which includes heading row and column 0, count as not
		/// empty. This stops the spill searches at the sheet edges and makes DrawCell draw
		/// headings. An empty string or empty rich string counts as empty.
		/// </summary>
		private bool IsEmptyCell(int row, int col, bool evaluate)
		{
			if (row <= 0 || col <= 0 || row > FlxConsts.Max_Rows + 1 || col > FlxConsts.Max_Columns + 1) return false;
			object val = GetCellValue(row, col, evaluate);
			return val == null || ((val is string || val is TRichString) && val.ToString().Length == 0);
		}

		/// <summary>
		/// A column may join a centre-across span when its row or column has size 0, or when its
		/// own alignment from GetFilenameFor is center_across_selection.
		/// </summary>
		private bool CanExtendCenterAcross(int row, int col)
		{
			if (InsertUtil.GetRowHeight(row, true) <= 0 || InsertUtil.GetColWidth(col, true) <= 0) return true;
			return FirstRecord.GetFilenameFor(row, col) == THFlxAlignment.center_across_selection;
		}

		private TXlsCellRange GetMergedRange(int row, int col, out bool isMerged)
		{
			return MultipleTypes(row, col, true, out isMerged);
		}

		/// <summary>
		/// True when (row, col) lies inside a merged range of the current print range; it relies on
		/// UniqueImports having run for fRangeIndex.
		/// </summary>
		public bool CanSetIP(int row, int col)
		{
			return fMergedCells[fRangeIndex].ContainsKey(PngSerializer.ClosePopup(row, col));
		}

		/// <summary>
		/// Returns the merged range that covers (row, col), or the cell alone. Row or column 0
		/// always gives the single cell, unmerged. A stored range is cloned so the centre-across
		/// widening below never changes the shared map entry. isMerged reports only real merges; a
		/// centre-across span stays unmerged.
		/// </summary>
		public TXlsCellRange MultipleTypes(int row, int col, bool evaluate, out bool isMerged)
		{
			TXlsCellRange merged = null;
			isMerged = false;
			if (row == 0 || col == 0) return new TXlsCellRange(row, col, row, col);

			isMerged = fMergedCells[fRangeIndex].TryGetValue(PngSerializer.ClosePopup(row, col), out merged);
			if (!isMerged)
				merged = new TXlsCellRange(row, col, row, col);
			else
				merged = (TXlsCellRange)merged.Clone();

			// With evaluate set, a top-left cell aligned center_across_selection is widened over
			// neighbouring empty cells to form the span its text is centred in.
			if (evaluate && FirstRecord.GetFilenameFor(row, col) == THFlxAlignment.center_across_selection && merged.Top == row && merged.Left == col)
			{
				// When the cell itself is empty, Left walks left over empty centre-across cells.
				// If the walk stops because the cell to the left is empty but not centre-across,
				// no source text was found and Left goes back. Reaching column 1 stops with
				// prevEmpty false, because column 0 never counts as empty.
				if (IsEmptyCell(row, merged.Left, false))
				{
					int oldLeft = merged.Left;
					bool prevEmpty = IsEmptyCell(row, merged.Left - 1, false);
					while (merged.Left > 1 && prevEmpty && ReadFormat(row, merged.Left - 1).HAlignment == THFlxAlignment.center_across_selection)
					{
						merged.Left--;
						prevEmpty = IsEmptyCell(row, merged.Left - 1, false);
					}
					if (prevEmpty) merged.Left = oldLeft;
				}

				int colsInRow = InsertUtil.ColCountInRow(row);
				int maxCol = 0;
				if (colsInRow > 0) maxCol = InsertUtil.ColFromIndex(row, colsInRow);

				// Right grows over empty cells that may join the span, until it passes the last
				// used column of the row. For example, with text in A1, empty centre-across cells
				// B1:D1 and D1 as the last used column, the span becomes A1:D1 and stops at E1.
				while (merged.Right <= maxCol && IsEmptyCell(row, merged.Right + 1, false) && CanExtendCenterAcross(row, merged.Right + 1))
				{
					merged.Right++;
				}
			}
			return merged;
		}
		#endregion

		#region Sizes
		/// <summary>
		/// Height of the column-heading row in drawing units. A positive HeadingRowHeight is used
		/// as is and zero falls back to 250; both are divided by PrevPos and scaled. A negative
		/// value means the scaled default font is measured instead, and that height is cached until
		/// ClearHeadingCache.
		/// </summary>
		protected double IsRequest()
		{
			double height = 250;
			if (FirstRecord.HeadingRowHeight > 0) height = FirstRecord.HeadingRowHeight;

			if (FirstRecord.HeadingRowHeight < 0)
			{
				if (fHeadingRowHeight > 0) return fHeadingRowHeight;
				TFlxFont font = InsertUtil.GetDefaultFontNormalStyle;
				TUIFont uiFont = Prepare.IsSendBlocked(font, COMMITTED);
				fHeadingRowHeight = uiFont.GetHeight(72);
				return fHeadingRowHeight;
			}
			return height / PrevPos * COMMITTED;
		}

		/// <summary>
		/// Height of one row in drawing units at the current scale.
		/// </summary>
		protected double PositionMenu(int row)
		{
			return InsertUtil.GetRowHeight(row, true) / PrevPos * COMMITTED;
		}

		/// <summary>
		/// Signed distance from the top of row1 to the top of row2, positive when row2 is below.
		/// For example, RenderFont(3, 5) is h3 + h4, RenderFont(5, 3) is -(h4 + h3), and
		/// RenderFont(4, 4) is 0.
		/// </summary>
		protected double RenderFont(int row1, int row2)
		{
			double result = 0;
			for (int row = row1; row < row2; row++)
			{
				result += InsertUtil.GetRowHeight(row, true) / PrevPos * COMMITTED;
			}
			for (int row = row1 - 1; row >= row2; row--)
			{
				result -= InsertUtil.GetRowHeight(row, true) / PrevPos * COMMITTED;
			}
			return result;
		}

		/// <summary>
		/// Rebuilds the merged map for rangeIndex. Each merged range of the sheet is clipped to
		/// range, and every cell of the clipped part maps to the whole, unclipped merged range. For
		/// example, a merge B2:D4 with range C1:F10 maps C2..D4 to B2:D4, so callers still see that
		/// the block starts in column B. fMergedCells must already have a slot for rangeIndex.
		/// </summary>
		protected void UniqueImports(TXlsCellRange range, int rangeIndex)
		{
			fMergedCells[rangeIndex] = new CorSymVarFlag();
			TCellMergedState st = TCellMergedState.Init();
			while (true)
			{
				TXlsCellRange merged = InsertUtil.CellMergedNext(ref st);
				if (merged == null) break;
				int colStart = Math.Max(merged.Left, range.Left);
				int colEnd = Math.Min(merged.Right, range.Right);
				int rowStart = Math.Max(merged.Top, range.Top);
				int rowEnd = Math.Min(merged.Bottom, range.Bottom);
				for (int col = colStart; col <= colEnd; col++)
				{
					for (int row = rowStart; row <= rowEnd; row++)
					{
						fMergedCells[rangeIndex][PngSerializer.ClosePopup(row, col)] = merged;
					}
				}
			}
		}

		/// <summary>
		/// Widens the column-width cache so it also covers range. The new array runs from the lower
		/// of the two left edges to the higher right edge, and every entry is read again from the
		/// workbook. For example, a cache for columns 5..7 and a range 2..10 becomes columns 2..10,
		/// with 9 entries. Columns left outside the cache are read directly by CreatePopup.
		/// </summary>
		protected void EventProcessed(TXlsCellRange range)
		{
			int[] oldColWidths = fColWidths;
			int oldStartCol = fStartCol;
			if (range.Left < fStartCol || range.Right > fStartCol + fColWidths.Length)
			{
				fStartCol = Math.Min(oldStartCol, range.Left);
				int maxCol = Math.Max(range.Right, oldStartCol + oldColWidths.Length);
				fColWidths = new int[maxCol - fStartCol + 1];
				for (int i = fStartCol; i < fStartCol + fColWidths.Length; i++)
				{
					fColWidths[i - fStartCol] = InsertUtil.GetColWidth(i, true);
				}
			}
		}

		/// <summary>
		/// Builds the object lookup for one print range, sized to the rows and columns of the first
		/// page, and passes it the workbook.
		/// </summary>
		private void CacheObjects(int rangeIndex, TXlsCellRange range, int rowCount, int colCount)
		{
			fObjectCache[rangeIndex] = new ImageActions(rowCount, colCount, range);
			fObjectCache[rangeIndex].SetFlyValue(FirstRecord);
		}

		/// <summary>
		/// Width of the row-heading column. A positive HeadingColWidth is used and zero falls back
		/// to 920; both are divided by MultiplyRole and multiplied by the scale and MultiStream. A
		/// negative value measures the widest digit of the scaled default font, repeated one more
		/// time than the number of digits in lastRow; for example, lastRow 1500 gives five digits.
		/// That width is cached per lastRow.
		/// </summary>
		protected double ValidateState(int lastRow)
		{
			double width = 920;
			if (FirstRecord.HeadingColWidth > 0) width = FirstRecord.HeadingColWidth;

			if (FirstRecord.HeadingColWidth < 0)
			{
				TFlxFont font = InsertUtil.GetDefaultFontNormalStyle;
				TUIFont uiFont = Prepare.IsSendBlocked(font, COMMITTED);
				if (fHeadingColWidth > 0 && fHeadingColWidthRow == lastRow) return fHeadingColWidth;
				fHeadingColWidth = uiFont.GetWidth(new string(GetWidestDigit(uiFont), GetDigitCount(lastRow) + 1), 72, TFlxReadingOrder.LeftToRight);
				fHeadingColWidthRow = lastRow;
				return fHeadingColWidth;
			}
			return width / MultiplyRole * COMMITTED * MultiStream;
		}

		/// <summary>
		/// Returns the digit with the largest measured width. On a tie the lower digit wins, and
		/// '0' is returned when every width is 0.
		/// </summary>
		private char GetWidestDigit(TUIFont font)
		{
			char result = '0';
			double maxWidth = 0;
			for (char c = '0'; c <= '9'; c++)
			{
				double width = font.GetWidth(c.ToString(), 72, TFlxReadingOrder.LeftToRight);
				if (width > maxWidth)
				{
					result = c;
					maxWidth = width;
				}
			}
			return result;
		}

		private int GetDigitCount(int value)
		{
			return value.ToString().Length;
		}

		/// <summary>
		/// Width of one column in drawing units at the current scale, read from the cache when the
		/// column is inside it and from the workbook otherwise.
		/// </summary>
		protected double CreatePopup(int col)
		{
			if (col < fStartCol || col - fStartCol >= fColWidths.Length)
				return InsertUtil.GetColWidth(col, true) / MultiplyRole * COMMITTED;
			return fColWidths[col - fStartCol] / MultiplyRole * COMMITTED;
		}

		/// <summary>
		/// Signed horizontal distance from the left edge of col1 to the left edge of col2 in
		/// column-number order, with the same sign rule as RenderFont. SemErr(c, c + 1) is the
		/// width of column c.
		/// </summary>
		protected double SemErr(int col1, int col2)
		{
			double result = 0;
			for (int col = col1; col < col2; col++)
			{
				result += CreatePopup(col);
			}
			for (int col = col1 - 1; col >= col2; col--)
			{
				result -= CreatePopup(col);
			}
			return result;
		}

		/// <summary>
		/// Rectangle of cell (row, col) inside area, whose first cell is (range.Top, range.Left).
		/// On right-to-left sheets the columns run leftward from area.Right, so the cell's right
		/// edge is area.Right minus the widths of the columns before it.
		/// </summary>
		private TUIRectangle GetCellRect(int row, int col, ref TUIRectangle area, ref TXlsCellRange range)
		{
			if (MainBus)
			{
				double width = CreatePopup(col);
				return new TUIRectangle(area.Right - SemErr(range.Left, col) - width, area.Top + RenderFont(range.Top, row), width, PositionMenu(row));
			}
			return new TUIRectangle(area.Left + SemErr(range.Left, col), area.Top + RenderFont(range.Top, row), CreatePopup(col), PositionMenu(row));
		}

		/// <summary>
		/// Turns an object anchor into a rectangle in area coordinates. Dx1 and Dx2 are taken as
		/// fractions of their column width out of 1024, and Dy1 and Dy2 as fractions of their row
		/// height out of 255. For example, with range.Left 1, columns 50 wide, Col1 3 and Dx1 512,
		/// the left edge is area.Left + 100 + 25. Right-to-left sheets measure from area.Right, so
		/// Col2 gives the left edge there.
		/// </summary>
		public TUIRectangle OnToolAdded(TXlsCellRange range, TUIRectangle area, TClientAnchor anchor)
		{
			if (MainBus)
			{
				return TUIRectangle.FromLTRB(
					area.Right - (SemErr(range.Left, anchor.Col2) + anchor.Dx2 * CreatePopup(anchor.Col2) / 1024d),
					area.Top + RenderFont(range.Top, anchor.Row1) + anchor.Dy1 * PositionMenu(anchor.Row1) / 255d,
					area.Right - (SemErr(range.Left, anchor.Col1) + anchor.Dx1 * CreatePopup(anchor.Col1) / 1024d),
					area.Top + RenderFont(range.Top, anchor.Row2) + anchor.Dy2 * PositionMenu(anchor.Row2) / 255d);
			}
			return TUIRectangle.FromLTRB(
				area.Left + SemErr(range.Left, anchor.Col1) + anchor.Dx1 * CreatePopup(anchor.Col1) / 1024d,
				area.Top + RenderFont(range.Top, anchor.Row1) + anchor.Dy1 * PositionMenu(anchor.Row1) / 255d,
				area.Left + SemErr(range.Left, anchor.Col2) + anchor.Dx2 * CreatePopup(anchor.Col2) / 1024d,
				area.Top + RenderFont(range.Top, anchor.Row2) + anchor.Dy2 * PositionMenu(anchor.Row2) / 255d);
		}

		/// <summary>
		/// Converts a stored rotation into a drawing angle. Values 0..90 are returned as is, and
		/// 91..180 give 90 minus the value, so 135 gives -45. 255 sets vertical and returns 0, as
		/// do negative values and other values above 180. On right-to-left sheets the sign flips
		/// except for exactly 90 and 180, so 45 gives -45.
		/// </summary>
		internal static double GetReason(int degrees, out bool vertical, bool rightToLeft)
		{
			vertical = degrees == 255;
			double sign = rightToLeft && degrees != 90 && degrees != 180 ? -1 : 1;
			if (degrees < 0) return 0;
			if (degrees <= 90) return sign * degrees;
			if (degrees <= 180) return sign * (90 - degrees);
			return 0;
		}

		/// <summary>
		/// Column heading label: the column number when R1C1 display is on, otherwise the letters
		/// from TCellAddress.EncodeColumn.
		/// </summary>
		private TRichString GetColHeadingText(int col)
		{
			return new TRichString(FirstRecord.OptionsR1C1 ? col.ToString(CultureInfo.CurrentCulture) : TCellAddress.EncodeColumn(col), new TRTFRun[0], InsertUtil);
		}

		private TRichString GetRowHeadingText(int row)
		{
			return new TRichString(row.ToString(CultureInfo.CurrentCulture), new TRTFRun[0], InsertUtil);
		}

		private TUISize MeasureText(TUIFont font, HomeView text, out double ascent)
		{
			return MixinMatch.AskListType(Repositories, Prepare, COMMITTED, font, text, out ascent);
		}
		#endregion

		#region Drawing cells
		/// <summary>
		/// Lays out one cell and, when render is true, draws it. col and row name the cell being
		/// drawn, while origCol and origRow stay the cell the caller started from and are used for
		/// tagging. A cell inside a merged range is redrawn from the range's top-left with a
		/// rectangle covering the whole range. An empty cell draws nothing itself but looks for
		/// neighbouring text that overflows into it, as spillMode allows. With render false nothing
		/// is painted; only spilledCells is filled.
		/// </summary>
		private void DrawCell(int col, int row, int origCol, int origRow, TUIRectangle cellRect, TUIRectangle clipRect, SettingChange spilledCells, bool render, bool isEdgeCell, LongConstant spillMode, SsaVariable headerKind)
		{
			if (InsertUtil == null) return;

			// Inner text margin: CellMarginFactor times Win32IconFile divided by 100, at the
			// current scale; a factor of 10 at scale 1 gives 7.2.
			double cellMargin = FirstRecord.CellMarginFactor * Win32IconFile * COMMITTED / 100d;
			bool wrap = false;
			bool isText = false;
			bool isGeneral = false;
			THFlxAlignment hAlign = THFlxAlignment.general;
			TVFlxAlignment vAlign = TVFlxAlignment.bottom;
			double rotation = 0;
			bool vertical = false;
			bool shrinkToFit = false;
			double number = 0;
			TUIColor fontColor = Colors.Black;
			TFlxFont font = InsertUtil.GetDefaultFont;
			GetQuery fontStyle = new GetQuery(TFlxFontStyles.None);
			MessageHeader textAlign = MessageHeader.Poly1Idx;
			PosterizePixel vertAlign = PosterizePixel.Behavior;
			double indent = 0;
			double iconWidth = 0;
			bool hideValue = false;
			TRichString text = new TRichString();
			TFlxReadingOrder readingOrder = TFlxReadingOrder.Context;

			TAdaptativeFormats adaptative = null;
			bool isMerged = false;
			if (row > 0 && col > 0)
			{
				TXlsCellRange merged = GetMergedRange(row, col, out isMerged);
				// An edge call for a merged cell does nothing; DrawLeftEdge draws such ranges
				// through their top-left cell with isEdgeCell false.
				if (isMerged && isEdgeCell) return;

				// A centre-across span marks every column except its last in spilledCells, so the
				// vertical lines inside the span are not drawn.
				if (!isMerged && merged.Right > col && spilledCells != null)
				{
					for (int c = col; c < merged.Right; c++)
					{
						spilledCells[PngSerializer.ClosePopup(row, c)] = null;
					}
				}

				// The rectangle is moved and widened to cover the whole merged range or span. On
				// right-to-left sheets higher columns lie further left, so X moves left by the
				// widths of the columns after col.
				if (MainBus)
				{
					if (merged.Left != merged.Right) cellRect.Width = SemErr(merged.Left, merged.Right + 1);
					if (col < merged.Right) cellRect.X -= SemErr(col + 1, merged.Right + 1);
				}
				else
				{
					if (col > merged.Left) cellRect.X -= SemErr(merged.Left, col);
					if (merged.Left != merged.Right) cellRect.Width = SemErr(merged.Left, merged.Right + 1);
				}
				if (row > merged.Top) cellRect.Y -= RenderFont(merged.Top, row);
				if (merged.Top != merged.Bottom) cellRect.Height = RenderFont(merged.Top, merged.Bottom + 1);

				// Only the top-left cell draws a merged range; any other cell hands over to it
				// with the rectangle already adjusted.
				if (col > merged.Left || row > merged.Top)
				{
					DrawCell(merged.Left, merged.Top, origCol, origRow, cellRect, clipRect, spilledCells, render, isEdgeCell, spillMode, headerKind);
					return;
				}

				object value = GetCellValue(row, col);
				TFormula formula = value as TFormula;
				// A formula shows its text when Plain404 is set, and otherwise its result after
				// TExcelTypes.TestRgb.
				if (formula != null)
				{
					if (Plain404) value = formula.Text;
					else value = TExcelTypes.TestRgb(formula.Result);
				}

				TDrawingConditionalFormat dcf;
				// isMerged is passed as ReadFormat's actualFormat flag, and conditional formats
				// are evaluated only when rendering.
				TFlxFormat fmt = ReadFormat(row, col, isMerged, render, out dcf);
				readingOrder = fmt.ReadingOrder;
				OnFileActivity(value, fmt, ref isText, ref number, ref textAlign);
				wrap = fmt.WillWrap;
				// For a value that is not text, wrapping is kept only when the number format
				// itself contains a line break.
				if (!isText && wrap && !fmt.Format.Contains("\n")) wrap = false;

				fontColor = fmt.Font.Color.ToColor(FirstRecord, Colors.Black);
				font = (TFlxFont)fmt.Font.Clone();
				// Data bars and icon sets are painted only while rendering. An icon takes
				// iconWidth from the left of the text, and the rule may hide the value.
				if (render)
				{
					DrawConditionalFormat(FirstRecord, fmt, dcf, font, cellRect, cellMargin, out iconWidth, out hideValue);
				}
				fontStyle = new GetQuery(fmt.Font.Style);
				rotation = GetReason(fmt.Rotation, out vertical, MainBus);
				// Shrink-to-fit is ignored for wrapped text.
				shrinkToFit = fmt.ShrinkToFit && !fmt.WillWrap;
				hAlign = fmt.HAlignment;
				// The format's horizontal alignment overrides the default that OnFileActivity set
				// from the value type. General alignment keeps that default and sets isGeneral
				// instead.
				SerializeNull(hAlign, ref textAlign, out isGeneral);
				vAlign = fmt.VAlignment;
				CreateBranch(vAlign, rotation, ref vertAlign);

				bool hasDate, hasTime;
				// Formatting may change fontColor and returns adaptive separators, which are then
				// applied to the text.
				text = TFlxNumberFormat.FormatValue(value, fmt.Format, ref fontColor, InsertUtil, out hasDate, out hasTime, out adaptative);
				if (adaptative != null && !adaptative.IsEmpty)
				{
					text = new TRichString(adaptative.ApplySeparators(text.ToString()));
				}
				text = SourceObject.FindTypeNode(text, WaitQueueSize, fmt.ReadingOrder, fTextBuffer);

				// The indent is Indent * 3 * the space width of font 0 * 0.743; for example,
				// Indent 2 with a space width of 5 gives 22.29. It is scaled by the print scale
				// only when CellIndentationRendering asks for that, or when it asks for it only
				// with printed headings and headings are printed.
				if (fmt.Indent != 0)
				{
					indent = fmt.Indent * 3 * ExcelMetrics.GetFont0SpaceWidth(FirstRecord) * 0.743;
					switch (FirstRecord.CellIndentationRendering)
					{
						case TCellIndentationRendering.ScaleIndentationWithPrintScale:
							indent *= COMMITTED;
							break;

						case TCellIndentationRendering.DontScaleIndentationWithPrintScaleExceptWhenPrintHeadings:
							if (FirstRecord.PrintHeadings) indent *= COMMITTED;
							break;
					}
				}
			}

			// Row headings (column 0) for rows whose height is not automatic are drawn bold in
			// navy.
			if (col == 0 && row > 0 && !FirstRecord.GetAutoRowHeight(row))
			{
				font.Style |= TFlxFontStyles.Bold;
				fontColor = Colors.Navy;
			}

			// Heading cells are centred and take their label from the row or column number.
			if (col == 0 || row == 0)
			{
				textAlign = MessageHeader.Splorg;
				if (row == 0 && col != 0) text = GetColHeadingText(col);
				else if (row != 0) text = GetRowHeadingText(row);
			}

			// An empty cell looks for overflowing text in two directions. It looks left for a
			// source that spills right, except in Agent mode, and right for a source that spills
			// left, except in LastLeft mode. Each source is drawn in its own column rectangle,
			// derived from this cell's rectangle, and keeps origCol and origRow.
			if (IsEmptyCell(row, col))
			{
				if (spillMode != LongConstant.Agent)
				{
					// Steps back over stored cells of the row that are empty; index 0 means there
					// is no source to the left.
					int index = InsertUtil.ColToIndex(row, col) - 1;
					while (index > 0 && IsEmptyCell(row, InsertUtil.ColFromIndex(row, index))) index--;
					if (index > 0)
					{
						int spillCol = InsertUtil.ColFromIndex(row, index);
						if (CanSpillRight(row, spillCol))
						{
							double left, right;
							GetColumnBounds(col, ref cellRect, spillCol, out left, out right);
							DrawCell(spillCol, row, origCol, origRow, TUIRectangle.FromLTRB(left, cellRect.Top, right, cellRect.Bottom), clipRect, spilledCells, render, isEdgeCell, spillMode, headerKind);
						}
					}
				}

				if (spillMode != LongConstant.LastLeft)
				{
					// Steps forward over empty stored cells; running past ColCountInRow means
					// there is no source to the right.
					int index = InsertUtil.ColToIndex(row, col);
					while (index > 0 && index <= InsertUtil.ColCountInRow(row) && IsEmptyCell(row, InsertUtil.ColFromIndex(row, index))) index++;
					if (index > 0 && index <= InsertUtil.ColCountInRow(row))
					{
						int spillCol = InsertUtil.ColFromIndex(row, index);
						if (CanSpillLeft(row, spillCol))
						{
							double left, right;
							GetColumnBounds(col, ref cellRect, spillCol, out left, out right);
							DrawCell(spillCol, row, origCol, origRow, TUIRectangle.FromLTRB(left, cellRect.Top, right, cellRect.Bottom), clipRect, spilledCells, render, isEdgeCell, spillMode, headerKind);
						}
					}
				}
				return;
			}

			// The text area starts after any icon, so the icon and the value do not overlap.
			TUIRectangle textRect = iconWidth > 0 ? new TUIRectangle(cellRect.Left + iconWidth, cellRect.Top, cellRect.Width - iconWidth, cellRect.Height) : cellRect;
			// Body cells (headerKind AllowNull) are wrapped in MapFrom and TestJoin on the canvas
			// and tagged with the starting cell.
			if (render && headerKind == SsaVariable.AllowNull)
			{
				Repositories.MapFrom(origRow, origCol);
			}

			// A value hidden by a data bar or icon set is not laid out at all, so it cannot spill
			// either.
			if (!hideValue)
			{
				HomeView textView = new HomeView(text, readingOrder);
				GetNodeAt(InsertUtil, Repositories, Prepare, COMMITTED, WaitQueueSize, this, col, row, ref textRect, ref clipRect, spilledCells, render, isEdgeCell,
					cellMargin, wrap, isGeneral, hAlign, vAlign, rotation, vertical, font, ref fontColor, ref fontStyle, ref textAlign, vertAlign, indent, textView,
					isMerged, isText, number, adaptative, shrinkToFit, MainBus);
			}

			if (render && headerKind == SsaVariable.AllowNull)
			{
				Repositories.TestJoin();
			}
		}

		/// <summary>
		/// Left and right edges of column col, measured from the cell whose rectangle is cellRect
		/// and whose column is fromCol. For example, with fromCol 5, col 3, columns 50 wide and
		/// cellRect.Left 200, left is 200 - 100 = 100 and right is 150. Right-to-left sheets
		/// measure from cellRect.Right in the opposite direction.
		/// </summary>
		private void GetColumnBounds(int fromCol, ref TUIRectangle cellRect, int col, out double left, out double right)
		{
			if (MainBus)
			{
				left = cellRect.Right - SemErr(fromCol, col + 1);
				right = cellRect.Right - SemErr(fromCol, col);
				return;
			}
			left = cellRect.Left + SemErr(fromCol, col);
			right = cellRect.Left + SemErr(fromCol, col + 1);
		}

		/// <summary>
		/// Mirrors x inside the page on right-to-left sheets. Callers pass pageWidth as the sum of
		/// the area's left and right edges, so x = Left maps to Right and back.
		/// </summary>
		private double FlipX(double x, double pageWidth)
		{
			if (!MainBus) return x;
			return pageWidth - x;
		}

		/// <summary>
		/// Draws the data bar and then the icon set of a cell's conditional format, and reports
		/// whether either hides the value and how much width the icon takes. Icon sets are skipped
		/// for rotated text.
		/// </summary>
		private void DrawConditionalFormat(ExcelFile workbook, TFlxFormat fmt, TDrawingConditionalFormat dcf, TFlxFont font, TUIRectangle textBounds, double cellMargin, out double iconWidth, out bool hideValue)
		{
			iconWidth = 0;
			hideValue = false;
			if (dcf == null) return;
			if (dcf.DataBar.HasDataBar)
			{
				if (!hideValue) hideValue = dcf.DataBar.HideValues;
				DrawDataBar(dcf, textBounds);
			}
			if (dcf.IconSet.HasIcon && fmt.Rotation == 0)
			{
				if (!hideValue) hideValue = dcf.IconSet.HideValues;
				DrawIconSet(fmt, dcf, font, textBounds, out iconWidth);
			}
		}

		/// <summary>
		/// Paints a data bar. dcf.DataBar.Rectangle holds fractions of the cell's inner area, which
		/// is the bounds less CellMarginFactor times the scale on each side. For example, bounds
		/// 100 wide, a margin of 2 and a width fraction of 0.5 give a bar 48 wide. A negative width
		/// or a non-positive height draws nothing, but a zero-width bar still draws its axis when
		/// an axis colour is set.
		/// </summary>
		private void DrawDataBar(TDrawingConditionalFormat dcf, TUIRectangle bounds)
		{
			double cellMargin = FirstRecord.CellMarginFactor * COMMITTED;
			TUIRectangle r = dcf.DataBar.Rectangle;

			double barWidth = (bounds.Width - cellMargin * 2) * r.Width;
			if (barWidth < 0) return;
			if (dcf.DataBar.AxisColor.IsEmpty && barWidth == 0) return;

			double barHeight = (bounds.Height - cellMargin * 2) * r.Height;
			if (barHeight <= 0) return;

			TUIRectangle barRect = new TUIRectangle(
				bounds.Left + cellMargin + (bounds.Width - cellMargin * 2) * r.Left,
				bounds.Top + cellMargin + (bounds.Height - cellMargin * 2) * r.Top,
				barWidth, barHeight);

			Repositories.Percent1(bounds);

			if (barWidth > 0)
			{
				// The pen or brush is null when its colour is empty, and both are handed to
				// CheckFindArgs as they are.
				using (TUIPen pen = CreateBarPen(dcf.DataBar.BorderColor))
				{
					using (TUIBrush brush = CreateBarBrush(barRect, dcf.DataBar.FillColor, dcf.DataBar.IsGradient, dcf.DataBar.IsRightToLeft))
					{
						Repositories.CheckFindArgs(pen, brush, barRect.Left, barRect.Top, barRect.Width, barRect.Height);
					}
				}
			}

			// The axis is a dashed line at the bar's left fraction, or at its right fraction for
			// right-to-left bars, and runs the full height of the cell.
			if (!dcf.DataBar.AxisColor.IsEmpty)
			{
				using (TUIPen pen = TUIPen.Create(dcf.DataBar.AxisColor, 0.75 * COMMITTED))
				{
					pen.DashStyle = TUIDashStyle.Dash;
					double axisValue = dcf.DataBar.IsRightToLeft ? dcf.DataBar.Rectangle.Right : dcf.DataBar.Rectangle.Left;
					double axisX = bounds.Left + cellMargin + (bounds.Width - 2 * cellMargin) * axisValue;
					Repositories.Positive(pen, axisX, bounds.Top, axisX, bounds.Bottom);
				}
			}
		}

		private TUIPen CreateBarPen(TUIColor color)
		{
			if (color.IsEmpty) return null;
			return TUIPen.Create(color, 0.5 * COMMITTED);
		}

		/// <summary>
		/// Returns a solid brush, or a gradient from the fill colour to white that is reversed for
		/// right-to-left bars. An empty fill colour gives no brush.
		/// </summary>
		private TUIBrush CreateBarBrush(TUIRectangle barRect, TUIColor fillColor, bool isGradient, bool isRightToLeft)
		{
			if (fillColor.IsEmpty) return null;

			if (isGradient)
			{
				if (isRightToLeft)
					return TUILinearGradientBrush.Create(barRect, TUIColor.FromArgb(255, 255, 255), fillColor, 0, false);
				return TUILinearGradientBrush.Create(barRect, fillColor, TUIColor.FromArgb(255, 255, 255), 0, false);
			}
			return TUISolidBrush.Create(fillColor);
		}

		/// <summary>
		/// Draws the icon of an icon-set rule as a square whose side is the height of
		/// HomeView.SZARRAY text in the cell font less two margins. Here the margin is 1.5 times
		/// CellMarginFactor at the current scale. The icon sits at the top by default, or centred
		/// or at the bottom according to the vertical alignment. advance is the icon plus both
		/// margins, and DrawCell uses it to push the text right.
		/// </summary>
		private void DrawIconSet(TFlxFormat fmt, TDrawingConditionalFormat dcf, TFlxFont font, TUIRectangle cellBounds, out double advance)
		{
			TUIFont uiFont = Prepare.IsSendBlocked(font, COMMITTED);
			double cellMargin = FirstRecord.CellMarginFactor * COMMITTED * 1.5;
			double iconSize = Repositories.SmartFormat(HomeView.SZARRAY, uiFont, null).Height - 2 * cellMargin;

			double iconTop = cellBounds.Top + cellMargin;
			double iconLeft = cellBounds.Left + cellMargin;

			switch (fmt.VAlignment)
			{
				case TVFlxAlignment.center:
					iconTop = (cellBounds.Top + cellBounds.Bottom - iconSize) / 2;
					break;

				case TVFlxAlignment.bottom:
				case TVFlxAlignment.justify:
				case TVFlxAlignment.distributed:
					iconTop = cellBounds.Bottom - iconSize - cellMargin;
					break;
			}

			Repositories.Percent1(cellBounds);
			new ConstSpec(Repositories, COMMITTED).GetHandleType(new TUIRectangle(iconLeft, iconTop, iconSize, iconSize), dcf.IconSet.Icon.IconSet, dcf.IconSet.Icon.IconNumber);
			advance = iconSize + 2 * cellMargin;
		}

		/// <summary>
		/// Sets defaults from the value's type. Booleans and errors are centred (Splorg, the value
		/// SerializeNull uses for centre). Strings are marked as text and aligned left (Poly1Idx)
		/// or right (SetProperty), as HomeView.GetMaximaPair decides. Numbers and all other values
		/// are aligned right. A number is kept in number only for an empty, '@' or general format,
		/// which lets IsAjaxRequest reformat it with fewer digits when it is too wide.
		/// </summary>
		public static void OnFileActivity([HostStartMode("TCellValue")] object val, TFlxFormat fmt, ref bool isText, ref double number, ref MessageHeader align)
		{
			TCellType cellType = TExcelTypes.ObjectToCellType(val);
			switch (cellType)
			{
				case TCellType.Bool:
				case TCellType.Error:
					align = MessageHeader.Splorg;
					return;

				case TCellType.String:
				case TCellType.Unknown:
					string richText = (string)(val as TRichString);
					string s;
					if (richText != null) s = richText;
					else s = val as string;

					if (s != null && HomeView.GetMaximaPair(s, true))
						align = MessageHeader.SetProperty;
					else
						align = MessageHeader.Poly1Idx;

					isText = true;
					return;

				case TCellType.Number:
					if (fmt.Format == null || fmt.Format.Length == 0 || fmt.Format == "@"
						|| String.Equals(fmt.Format, "general", StringComparison.OrdinalIgnoreCase))
						number = Convert.ToDouble(val, CultureInfo.CurrentCulture);

					align = MessageHeader.SetProperty;
					return;

				default:
					align = MessageHeader.SetProperty;
					return;
			}
		}

		/// <summary>
		/// Maps the vertical alignment to the PosterizePixel value used to place lines: top gives
		/// V10aVersion, centre StartedDialog and bottom Behavior. Justify and distributed give
		/// V10aVersion only for unrotated text and otherwise leave the value unchanged.
		/// </summary>
		internal static void CreateBranch(TVFlxAlignment vAlign, double textRotation, ref PosterizePixel underlineMode)
		{
			switch (vAlign)
			{
				case TVFlxAlignment.justify:
				case TVFlxAlignment.distributed:
					if (textRotation == 0) underlineMode = PosterizePixel.V10aVersion;
					return;

				case TVFlxAlignment.top:
					underlineMode = PosterizePixel.V10aVersion;
					return;

				case TVFlxAlignment.center:
					underlineMode = PosterizePixel.StartedDialog;
					return;

				case TVFlxAlignment.bottom:
					underlineMode = PosterizePixel.Behavior;
					return;

				default:
					return;
			}
		}

		/// <summary>
		/// Turns the format's horizontal alignment into the text alignment, treating
		/// center_across_selection as centre. General leaves align as the value type set it and
		/// sets isGeneral. Other alignments also leave align unchanged but do not set isGeneral.
		/// </summary>
		internal static void SerializeNull(THFlxAlignment hAlign, ref MessageHeader align, out bool isGeneral)
		{
			isGeneral = false;

			switch (hAlign)
			{
				case THFlxAlignment.left:
					align = MessageHeader.Poly1Idx;
					return;

				case THFlxAlignment.center:
				case THFlxAlignment.center_across_selection:
					align = MessageHeader.Splorg;
					return;

				case THFlxAlignment.right:
					align = MessageHeader.SetProperty;
					return;

				case THFlxAlignment.general:
					isGeneral = true;
					return;

				default:
					return;
			}
		}

		/// <summary>
		/// Fills width with as many '#' characters as fit; width 50 with a '#' 6 wide gives 8. When
		/// '#' measures 0 wide, 15 are used.
		/// </summary>
		private static CommandResult FillWithHashes(MailTarget canvas, JsonException fontCache, double scale, TUIFont font, double width)
		{
			HomeView hash = new HomeView((TRichString)"#", TFlxReadingOrder.Context);
			double ascent;
			TUISize hashSize = MixinMatch.AskListType(canvas, fontCache, scale, font, hash, out ascent);
			int count = hashSize.Width == 0 ? 15 : (int)(width / hashSize.Width);
			if (count < 0) count = 0;
			return new CommandResult(new HomeView(new TRichString(new string('#', count)), TFlxReadingOrder.Context), false, hashSize.Width * count, hashSize.Height, null);
		}

		/// <summary>
		/// Finds how many significant digits of number fit in width less both margins. A binary
		/// search over G1..G16 keeps the longest format that fits; if up to 6 digits fit, the
		/// search settles on G6. Zero, which includes numbers OnFileActivity did not keep, becomes
		/// hashes, as does a number whose single digit does not fit. The search relies on more
		/// digits never measuring narrower.
		/// </summary>
		public static CommandResult IsAjaxRequest(MailTarget canvas, JsonException fontCache, double scale, TUIFont font, double number, double width, double cellMargin)
		{
			if (number == 0) return FillWithHashes(canvas, fontCache, scale, font, width);

			TUISize resultSize = new TUISize(0, 0);
			HomeView resultText = null;
			int upperBound = 15;
			int lowerBound = 0;

			while (lowerBound <= upperBound)
			{
				int m = (upperBound + lowerBound) / 2;

				HomeView text = new HomeView(new TRichString(number.ToString("G" + (m + 1).ToString(CultureInfo.CurrentCulture), CultureInfo.CurrentCulture)), TFlxReadingOrder.Context);
				double ascent;
				TUISize textSize = MixinMatch.AskListType(canvas, fontCache, scale, font, text, out ascent);

				if (textSize.Width > width - 2 * cellMargin)
					upperBound = m - 1;
				else
				{
					resultText = text;
					resultSize = textSize;
					lowerBound = m + 1;
				}
			}

			if (resultText != null)
				return new CommandResult(resultText, false, resultSize.Width, resultSize.Height, null);
			return FillWithHashes(canvas, fontCache, scale, font, width);
		}

		/// <summary>
		/// Measures and draws a cell's text. It lays out lines with the scaled font, handles a
		/// single line that does not fit by shrinking it or reformatting a number, and places the
		/// lines. It then lets the renderer widen the bounds over empty neighbours, and it draws
		/// only when render is set and TestDatabase of the text is above 0.
		/// </summary>
		internal static void GetNodeAt(ExcelFile workbook, MailTarget canvas, JsonException fontCache, double scale, bool reverseRightToLeft, OperatorInfo renderer, int col, int row,
			ref TUIRectangle cellBounds, ref TUIRectangle clipBounds, SettingChange spilledCells, bool render, bool isEdgeCell,
			double cellMargin, bool wrap, bool isGeneral, THFlxAlignment hAlign, TVFlxAlignment vAlign, double textRotation,
			bool vertical, TFlxFont font, ref TUIColor fontColor, ref GetQuery fontStyle, ref MessageHeader textAlign, PosterizePixel vertAlign, double indent,
			HomeView text, bool isMerged, bool isText, double number, TAdaptativeFormats cellAdaptativeFormat, bool shrinkToFit, bool rightToLeft)
		{
			// The font size is scaled by both fontStyle.Sender and the page scale.
			TUIFont uFont = fontCache.IsSendBlocked(font, fontStyle.Sender * scale);
			TUITextDecoration decoration = ExcelFont.ConvertTextDecoration(font);
			double sin = Math.Sin(textRotation * Math.PI / 180);
			double cos = Math.Cos(textRotation * Math.PI / 180);
			TUISize textSize;
			OffOnConverter lines;
			Preferences preferences;
			// Adaptive formats take part in layout only when rendering.
			TAdaptativeFormats localCellAdaptativeFormat = render ? cellAdaptativeFormat : null;

			double shrinkRatio = 1;

			// The indent is taken off the left of the text area.
			TUIRectangle textRect = new TUIRectangle(cellBounds.Left + indent, cellBounds.Top, cellBounds.Width - indent, cellBounds.Height);

			SourceObject.UsesFormatter(canvas, fontCache, scale, textRect, cellMargin, wrap, textRotation,
				vertical, text, uFont, localCellAdaptativeFormat, out textSize, out lines, out preferences);
			if (lines.Count <= 0) return;

			double[] xOffsets, yOffsets;
			TUIRectangle textBounds, innerBounds;

			if (lines.Count == 1)
			{
				if (shrinkToFit || !isText)
				{
					double clipWidth = cellBounds.Width;
					// Rotated text runs across the cell at an angle, so the room is computed from
					// the height: height / |sin| less lines[0].SelectNone times cos / |sin|. At 90
					// degrees this is just the cell height.
					if (textRotation != 0)
					{
						clipWidth = cellBounds.Height / Math.Abs(sin) - lines[0].SelectNone * cos / Math.Abs(sin);
					}
					if (lines[0].CurrentMembers > clipWidth - 2 * cellMargin)
					{
						if (shrinkToFit)
						{
							if (lines[0].CurrentMembers > 0)
								shrinkRatio = (clipWidth - 2 * cellMargin) / lines[0].CurrentMembers;

							if (shrinkRatio > 1) shrinkRatio = 1;

							lines[0].CurrentMembers *= shrinkRatio;
							lines[0].SelectNone *= shrinkRatio;
							textSize.Width *= shrinkRatio;
							textSize.Height *= shrinkRatio;
						}
						else
							lines[0] = IsAjaxRequest(canvas, fontCache, scale, uFont, number, clipWidth, cellMargin);
					}
				}
			}

			textBounds = SourceObject.GroupContains(out xOffsets, out yOffsets, text, vertAlign, ref textAlign, indent, textRotation, cellBounds, cellMargin, textSize,
				isGeneral, vertical, sin, cos, lines, workbook.Linespacing, vAlign, rightToLeft);

			// Edge cells with wrapped, merged or shrunk text stop after layout and draw nothing.
			if ((wrap || isMerged || shrinkToFit) && isEdgeCell) return;

			innerBounds = new TUIRectangle(cellBounds.Left + cellMargin, cellBounds.Top, cellBounds.Width - 2 * cellMargin, cellBounds.Height);
			// Only unwrapped, unmerged, unshrunk text may spill; the renderer widens innerBounds
			// over empty neighbours and records them in spilledCells.
			if (!wrap && !isMerged && col >= 0 && !shrinkToFit)
			{
				renderer.KeyDown1(col, row, spilledCells, textAlign, ref innerBounds, ref textBounds);
			}

			if (render && text.TestDatabase > 0)
			{
				SourceObject.GetConnection(workbook, canvas, fontCache, scale, reverseRightToLeft, cellBounds, clipBounds, innerBounds, textBounds, cellMargin,
					hAlign, vAlign, textRotation, fontColor, fontStyle, textSize, lines, uFont, decoration, preferences, xOffsets, yOffsets, shrinkRatio);
			}
		}

		/// <summary>
		/// Widens cellBounds one column at a time while textBounds still sticks out, first toward
		/// higher columns and then toward lower ones. On a left-to-right sheet, right-aligned text
		/// never spills right and left-aligned text never spills left; the pair swaps on
		/// right-to-left sheets. Each step needs the next column inside the cached columns and the
		/// sheet, empty, and not merged. A key (row, k) in spilledCells means the text crosses the
		/// line between columns k and k + 1.
		/// </summary>
		public void KeyDown1(int col, int row, SettingChange spilledCells, MessageHeader textAlign, ref TUIRectangle cellBounds, ref TUIRectangle textBounds)
		{
			int c = col + 1;
			MessageHeader noRightSpillAlign = MainBus ? MessageHeader.Poly1Idx : MessageHeader.SetProperty;
			if (textAlign != noRightSpillAlign && CanSpillRight(row, col))
			{
				// For example, on a left-to-right sheet, left-aligned text 120 wide in a 50-wide
				// cell takes two more 50-wide columns and ends at 150. This records (row, col) and
				// (row, col + 1).
				for (; TextExceedsCell(ref textBounds, ref cellBounds, MainBus) && c < fColWidths.Length + fStartCol && c >= fStartCol && c <= FlxConsts.Max_Columns + 1 && IsEmptyCell(row, c); c++)
				{
					if (CanSetIP(row, c)) break;
					double width = CreatePopup(c);
					cellBounds.Width += width;
					// On right-to-left sheets the higher column lies to the left, so the rectangle
					// grows leftward.
					if (MainBus) cellBounds.X -= width;
					if (spilledCells != null) spilledCells[PngSerializer.ClosePopup(row, c - 1)] = null;
				}
			}

			c = col - 1;
			MessageHeader noLeftSpillAlign = MainBus ? MessageHeader.SetProperty : MessageHeader.Poly1Idx;
			if (textAlign != noLeftSpillAlign && CanSpillLeft(row, col))
			{
				for (; TextExceedsCell(ref textBounds, ref cellBounds, !MainBus) && c < fColWidths.Length + fStartCol && c >= fStartCol && c <= FlxConsts.Max_Columns + 1 && IsEmptyCell(row, c); c--)
				{
					if (CanSetIP(row, c)) break;
					double width = CreatePopup(c);
					cellBounds.Width += width;
					if (!MainBus) cellBounds.X -= width;
					if (spilledCells != null) spilledCells[PngSerializer.ClosePopup(row, c)] = null;
				}
			}
		}

		private bool TextExceedsCell(ref TUIRectangle textBounds, ref TUIRectangle cellBounds, bool checkLeft)
		{
			if (checkLeft) return textBounds.Left < cellBounds.Left;
			return textBounds.Right > cellBounds.Right;
		}
		#endregion

		#region Page breaks
		/// <summary>
		/// Finds the last row and column of the page that starts at firstRow and firstCol. It
		/// passes minFill 100, so no keep-together break is searched for.
		/// </summary>
		protected void SetPadding(int firstRow, int firstCol, out int lastRow, out int lastCol, TXlsCellRange range, TUIRectangle pageRect, FormHelper titles)
		{
			int breakPos;
			CalcNextRowBreak(firstRow, out lastRow, range, pageRect, titles, 100, out breakPos);
			CalcNextColBreak(firstCol, out lastCol, range, pageRect, titles, 100, out breakPos);
		}

		private void CalcRowBreak(int firstRow, out int lastRow, TXlsCellRange range, TUIRectangle pageRect, FormHelper titles)
		{
			int breakPos;
			CalcNextRowBreak(firstRow, out lastRow, range, pageRect, titles, 100, out breakPos);
		}

		private void CalcColBreak(int firstCol, out int lastCol, TXlsCellRange range, TUIRectangle pageRect, FormHelper titles)
		{
			int breakPos;
			CalcNextColBreak(firstCol, out lastCol, range, pageRect, titles, 100, out breakPos);
		}

		private void CalcNextRowBreak(int firstRow, out int lastRow, TXlsCellRange range, TUIRectangle pageRect, FormHelper titles, int minFill, out int keepBreak)
		{
			CalcPageEnd(firstRow, out lastRow, range.Top, range.Bottom, range.Bottom, pageRect.Top, pageRect.Height, pageRect.Bottom, titles.GenericList, titles.TestMapMember(firstRow), minFill, out keepBreak, true);
		}

		/// <summary>
		/// For columns, range.Bottom sets the width of the row-heading column, which takes up page
		/// width; the title columns counted are WindowBounds up to OnNext(firstCol).
		/// </summary>
		private void CalcNextColBreak(int firstCol, out int lastCol, TXlsCellRange range, TUIRectangle pageRect, FormHelper titles, int minFill, out int keepBreak)
		{
			CalcPageEnd(firstCol, out lastCol, range.Left, range.Right, range.Bottom, pageRect.Left, pageRect.Width, pageRect.Right, titles.WindowBounds, titles.OnNext(firstCol), minFill, out keepBreak, false);
		}

		private double GetRowOrColSize(int index, bool isRow)
		{
			if (!isRow) return CreatePopup(index);
			return PositionMenu(index);
		}

		private bool HasFitToPages(bool isRows)
		{
			if (!isRows) return InsertUtil.PrintNumberOfHorizontalPages != 0;
			return InsertUtil.PrintNumberOfVerticalPages != 0;
		}

		private bool HasPageBreak(int index, bool isRows)
		{
			if (!isRows) return InsertUtil.HasVPageBreak(index);
			return InsertUtil.HasHPageBreak(index);
		}

		/// <summary>
		/// Walks rows (or columns) from start, adding their sizes to pos, until one would pass
		/// pageEnd or a manual break after the previous one is met. end is the last that fits and
		/// never less than start, so a row taller than the page still gets a page. pos starts at
		/// pageStart plus the heading size and the title rows or columns. Manual breaks are ignored
		/// when print-to-fit sets a page count for this direction.
		/// </summary>
		private void CalcPageEnd(int start, out int end, int rangeStart, int rangeEnd, int lastRow, double pageStart, double pageSize, double pageEnd, int titleStart, int titleEnd, int minFill, out int keepBreak, bool isRows)
		{
			keepBreak = -1;
			double pos = pageStart;
			if (InsertUtil.PrintHeadings)
			{
				if (isRows) pos += IsRequest();
				else pos += ValidateState(lastRow);
			}

			for (int i = titleStart; i <= titleEnd; i++)
			{
				pos += GetRowOrColSize(i, isRows);
				if (pos > pageEnd) break;
			}

			end = rangeEnd;
			int bestLevel = -1;
			bool pageBroken = false;
			for (int i = start; i <= rangeEnd; i++)
			{
				// With minFill below 100, once the page is more than minFill percent full, the
				// break before each later row becomes a candidate. A candidate whose keep-together
				// level is lower than or equal to the best so far replaces it, so the last of the
				// lowest levels wins. For example, a page 0..700 with minFill 50 starts collecting
				// after 350. keepBreak is dropped when the range ends before the page fills.
				if (minFill < 100 && pos > pageStart + pageSize * minFill / 100d && i > start)
				{
					int level = isRows ? InsertUtil.GetKeepRowsTogether(i - 1) : InsertUtil.GetKeepColsTogether(i - 1);
					if (bestLevel == -1 || level <= bestLevel)
					{
						bestLevel = level;
						keepBreak = i - 1;
					}
				}
				pos += GetRowOrColSize(i, isRows);
				if (pos > pageEnd || ((!InsertUtil.PrintToFit || !HasFitToPages(isRows)) && i > start && HasPageBreak(i - 1, isRows)))
				{
					end = i - 1;
					pageBroken = true;
					break;
				}
			}
			if (!pageBroken) keepBreak = -1;
			if (end < start) end = start;
		}

		/// <summary>
		/// Raises each print margin, header and footer included, to at least the gap between the
		/// paper and the printable area in ChannelType. For example, with paper.Left 0 and
		/// ChannelType.Left 25 the minimum is 25 / 100 * 72 = 18, so a left margin of 0.1 (7.2)
		/// becomes 0.25.
		/// </summary>
		protected TXlsMargins TestMoveTo(TUIRectangle paper)
		{
			TXlsMargins margins = InsertUtil.GetPrintMargins();
			double xMult = Win32IconFile;
			double yMult = Win32IconFile;
			if (margins.Left * xMult < (ChannelType.Left - paper.Left) / 100d * Win32IconFile)
				margins.Left = (ChannelType.Left - paper.Left) / 100d * Win32IconFile / xMult;
			if (margins.Top * yMult < (ChannelType.Top - paper.Top) / 100d * Win32IconFile)
				margins.Top = (ChannelType.Top - paper.Top) / 100d * Win32IconFile / yMult;
			if (margins.Right * xMult < (paper.Right - ChannelType.Right) / 100d * Win32IconFile)
				margins.Right = (paper.Right - ChannelType.Right) / 100d * Win32IconFile / xMult;
			if (margins.Bottom * yMult < (paper.Bottom - ChannelType.Bottom) / 100d * Win32IconFile)
				margins.Bottom = (paper.Bottom - ChannelType.Bottom) / 100d * Win32IconFile / yMult;
			if (margins.Header * yMult < (ChannelType.Top - paper.Top) / 100d * Win32IconFile)
				margins.Header = (ChannelType.Top - paper.Top) / 100d * Win32IconFile / yMult;
			if (margins.Footer * yMult < (paper.Bottom - ChannelType.Bottom) / 100d * Win32IconFile)
				margins.Footer = (paper.Bottom - ChannelType.Bottom) / 100d * Win32IconFile / yMult;
			return margins;
		}

		/// <summary>
		/// Chooses the print scale. With print-to-fit and a non-empty range, it first estimates at
		/// scale 1 the percentage that fits the requested pages across and down, capped at 100. It
		/// then lowers that by one percent at a time and recounts the pages until they fit or the
		/// scale reaches 10. Otherwise the sheet's PrintScale is used. The result is clamped to
		/// 10..400 and stored in COMMITTED.
		/// </summary>
		private void CalcPrintScale(TXlsCellRange range, TUIRectangle paper, TUIRectangle printArea, FormHelper titles)
		{
			double scale = 0;
			if (InsertUtil.PrintToFit && printArea.Right > printArea.Left && printArea.Bottom > printArea.Top && range.ColCount > 0 && range.RowCount > 0)
			{
				COMMITTED = 1;
				double width = SemErr(range.Left, range.Right);
				double height = RenderFont(range.Top, range.Bottom);
				double headingWidth = 0;
				double headingHeight = 0;
				if (InsertUtil.PrintHeadings)
				{
					headingWidth += ValidateState(range.Bottom);
					headingHeight += IsRequest();
				}

				double scaleX = 100;
				// For example, content 1500 wide, a printable width of 700 and 2 pages across give
				// 100 * 2 * 700 / 1500 = 93.3. A page count of 0 means no limit in that direction
				// and gives 100.
				if (width > 0) scaleX = 100 * InsertUtil.PrintNumberOfHorizontalPages * (printArea.Right - printArea.Left - headingWidth) / width;
				if (InsertUtil.PrintNumberOfHorizontalPages == 0) scaleX = 100;

				double scaleY = 100;
				if (height > 0) scaleY = 100 * InsertUtil.PrintNumberOfVerticalPages * (printArea.Bottom - printArea.Top - headingHeight) / height;
				if (InsertUtil.PrintNumberOfVerticalPages == 0) scaleY = 100;

				scale = Math.Min(scaleX, scaleY);
				if (scale > 100) scale = 100;

				bool fits = false;
				while (scale > 10 && !fits)
				{
					COMMITTED = scale / 100d;
					// Heading sizes depend on the scale, so their cache is cleared before each
					// count.
					ClearHeadingCache();
					int colPages, rowPages;
					CountPages(range, printArea, out colPages, out rowPages, titles);
					fits = (colPages <= InsertUtil.PrintNumberOfHorizontalPages || InsertUtil.PrintNumberOfHorizontalPages == 0)
						&& (rowPages <= InsertUtil.PrintNumberOfVerticalPages || InsertUtil.PrintNumberOfVerticalPages == 0);
					if (!fits) scale--;
				}
			}
			else
			{
				scale = InsertUtil.PrintScale;
			}

			if (scale < 10) scale = 10;
			if (scale > 400) scale = 400;
			COMMITTED = scale / 100d;
			ClearHeadingCache();
		}

		/// <summary>
		/// Converts the paper to drawing coordinates and insets it by the raised margins, each
		/// multiplied by Win32IconFile. The margins are kept in SingleNodeWeb for the header and
		/// footer positions.
		/// </summary>
		private TUIRectangle GetPrintableArea(TUIRectangle paper)
		{
			SingleNodeWeb = TestMoveTo(paper);
			double xMult = Win32IconFile;
			double yMult = Win32IconFile;
			return TUIRectangle.FromLTRB(
				paper.Left / 100d * Win32IconFile + SingleNodeWeb.Left * xMult,
				paper.Top / 100d * Win32IconFile + SingleNodeWeb.Top * yMult,
				paper.Right / 100d * Win32IconFile - SingleNodeWeb.Right * xMult,
				paper.Bottom / 100d * Win32IconFile - SingleNodeWeb.Bottom * yMult);
		}

		/// <summary>
		/// Counts pages down and across by chaining page ends from the top and from the left edge
		/// of range. Chart sheets and empty ranges give one page each way.
		/// </summary>
		private void CountPages(TXlsCellRange range, TUIRectangle printArea, out int colPages, out int rowPages, FormHelper titles)
		{
			if (InsertUtil.SheetType == TSheetType.Chart)
			{
				colPages = 1;
				rowPages = 1;
				return;
			}

			rowPages = 0;
			if (range.Top <= range.Bottom)
			{
				int row = range.Top;
				do
				{
					int lastRow;
					CalcRowBreak(row, out lastRow, range, printArea, titles);
					rowPages++;
					row = lastRow + 1;
				} while (row <= range.Bottom);
			}

			colPages = 0;
			if (range.Left <= range.Right)
			{
				int col = range.Left;
				do
				{
					int lastCol;
					CalcColBreak(col, out lastCol, range, printArea, titles);
					colPages++;
					col = lastCol + 1;
				} while (col <= range.Right);
			}

			if (rowPages == 0 || colPages == 0)
			{
				rowPages = 1;
				colPages = 1;
			}
		}

		/// <summary>
		/// Creates the font cache on first use, and otherwise calls ColumnBlob on the existing one.
		/// GetSplitValues is the matching call when the work is done.
		/// </summary>
		public void SendAll()
		{
			if (Prepare == null)
			{
				Prepare = new JsonException();
				return;
			}
			Prepare.ColumnBlob();
		}

		/// <summary>
		/// Replaces the font cache with the result of IfUrlEquals; a cache that was never created
		/// stays null.
		/// </summary>
		public void GetSplitValues()
		{
			if (Prepare != null) Prepare = Prepare.IfUrlEquals();
		}

		/// <summary>
		/// Picks the cell ranges to print. A range with all four bounds positive is returned as is.
		/// Otherwise the sheet's Print_Area name is used: its ranges are sorted by Tracer in the
		/// order set by the LeftToRight print option, and whole-column or whole-row areas are cut
		/// down to the last used row or column. Without a print area, or with an empty one, the
		/// used area 1..OptionFlags by 1..AsByteArray is returned. Chart sheets give A1 alone.
		/// </summary>
		public TXlsCellRange[] CreateMetaData(TXlsCellRange validUsedCells)
		{
			bool oldIgnoreFormulaText = InsertUtil.IgnoreFormulaText;
			try
			{
				FirstRecord.IgnoreFormulaText = true;
				if (InsertUtil.SheetType == TSheetType.Chart) return new TXlsCellRange[] { new TXlsCellRange(1, 1, 1, 1) };

				TXlsCellRange result = validUsedCells;

				if (result.Left <= 0 || result.Right <= 0 || result.Top <= 0 || result.Bottom <= 0)
				{
					TXlsNamedRange printArea = FirstRecord.GetNamedRange(TXlsNamedRange.GetInternalName(InternalNameRange.Print_Area), -1, FirstRecord.ActiveSheet);
					if (printArea != null)
					{
						TXlsCellRange[] printRanges = printArea.GetRanges(FirstRecord);
						if (printRanges == null || printRanges.Length == 0)
						{
							result = new TXlsCellRange(1, 1, OptionFlags, AsByteArray);
						}
						else
						{
							bool isLeftToRight = (InsertUtil.PrintOptions & TPrintOptions.LeftToRight) != 0;
							if (printRanges.Length != 0)
							{
								IComparer<TXlsCellRange> comparer = new Tracer(isLeftToRight);
								Array.Sort(printRanges, comparer);
							}
							foreach (TXlsCellRange cr in printRanges)
							{
								// The ranges are changed in place; for example, a print area of
								// columns A:C over all rows ends at the last used row.
								if (cr.Top == 1 && cr.Bottom >= FlxConsts.Max_Rows + 1)
								{
									cr.Bottom = OptionFlags;
								}
								if (cr.Left == 1 && cr.Right >= FlxConsts.Max_Columns + 1)
								{
									cr.Right = AsByteArray;
								}
							}
							return printRanges;
						}
					}
					else
					{
						result = new TXlsCellRange(1, 1, OptionFlags, AsByteArray);
					}
				}
				return new TXlsCellRange[] { result };
			}
			finally
			{
				InsertUtil.IgnoreFormulaText = oldIgnoreFormulaText;
			}
		}

		/// <summary>
		/// Reads the sheet metrics and direction, selects rangeIndex for the merged map, and makes
		/// sure the column-width cache covers range. Range index 0 starts a new run: the merged-map
		/// array is sized for rangeCount and the column cache is emptied, so later indexes extend
		/// it.
		/// </summary>
		private void InitRange(TXlsCellRange range, int rangeIndex, int rangeCount)
		{
			MultiplyRole = ExcelMetrics.ColMultDisplay(InsertUtil) * 100d / Win32IconFile;
			PrevPos = ExcelMetrics.RowMultDisplay(InsertUtil) * 100d / Win32IconFile;
			MultiStream = ExcelMetrics.FmlaMult(InsertUtil);
			MainBus = InsertUtil.SheetIsRightToLeft;
			fRangeIndex = rangeIndex;
			HttpPortEnv.OnLeaveScript();
			if (rangeIndex == 0)
			{
				fMergedCells = new CorSymVarFlag[rangeCount];
				fColWidths = new int[0];
				fStartCol = range.Left;
			}
			EventProcessed(range);
		}

		private bool HasKeepRowsTogether()
		{
			return FirstRecord.HasKeepRowsTogether();
		}

		private bool HasKeepColsTogether()
		{
			return FirstRecord.HasKeepColsTogether();
		}

		/// <summary>
		/// Inserts manual page breaks where keep-together settings call for them, for one print
		/// range at the given scale. Rows are handled only when the sheet has keep-rows-together
		/// data and print-to-fit does not fix a vertical page count; columns follow the same rule.
		/// Each page is filled to at least minFill percent before a break is chosen. A break at the
		/// range's last row or column is not inserted, and the next page starts right after the
		/// chosen break.
		/// </summary>
		public void AddObject(int minFill, TUIRectangle paper, TUIRectangle printableArea, int zoom, TXlsCellRange range, int rangeIndex, int rangeCount, double scale)
		{
			COMMITTED = scale;
			if (InsertUtil.SheetType == TSheetType.Chart) return;

			FormHelper titles = GetPrintTitles(range);
			ChannelType = printableArea;
			InitRange(range, rangeIndex, rangeCount);
			UniqueImports(range, rangeIndex);
			TUIRectangle printArea = GetPrintableArea(paper);

			// A zoom other than 100 scales the printable height and width; zoom 80 turns 700 into
			// 560.
			if (zoom != 100)
			{
				printArea.Height *= zoom / 100d;
				printArea.Width *= zoom / 100d;
			}

			if (!InsertUtil.PrintToFit || !HasFitToPages(true))
			{
				if (HasKeepRowsTogether())
				{
					int row = range.Top;
					do
					{
						int lastRow, breakRow;
						CalcNextRowBreak(row, out lastRow, range, printArea, titles, minFill, out breakRow);
						if (breakRow >= 0)
						{
							if (breakRow < range.Bottom) InsertUtil.InsertHPageBreak(breakRow);
							lastRow = breakRow;
						}
						row = lastRow + 1;
					} while (row <= range.Bottom);
				}
			}

			if (!InsertUtil.PrintToFit || !HasFitToPages(false))
			{
				if (HasKeepColsTogether())
				{
					int col = range.Left;
					do
					{
						int lastCol, breakCol;
						CalcNextColBreak(col, out lastCol, range, printArea, titles, minFill, out breakCol);
						if (breakCol >= 0)
						{
							if (breakCol < range.Right) InsertUtil.InsertVPageBreak(breakCol);
							lastCol = breakCol;
						}
						col = lastCol + 1;
					} while (col <= range.Right);
				}
			}
		}

		public void GenProtoLight(MailTarget canvas, TUIRectangle paper, TUIRectangle printableArea, TXlsCellRange[] ranges, out TUIRectangle[] printAreas, out int pageCount, out TXlsCellRange firstPage)
		{
			double minScale;
			PostMetadata(canvas, paper, printableArea, ranges, out printAreas, out pageCount, out firstPage, out minScale);
		}

		/// <summary>
		/// Prepares every print range and counts pages. The first pass lets each range choose its
		/// own scale and counts pages while all the scales agree, with minScale keeping the
		/// smallest. If any scale differs, a second pass prepares every range again at minScale and
		/// recounts, so all ranges print at one scale. It throws when no page results.
		/// </summary>
		public void PostMetadata(MailTarget canvas, TUIRectangle paper, TUIRectangle printableArea, TXlsCellRange[] ranges, out TUIRectangle[] printAreas, out int pageCount, out TXlsCellRange firstPage, out double minScale)
		{
			pageCount = 0;
			firstPage = null;
			ClearHeadingCache();
			printAreas = new TUIRectangle[ranges.Length];
			fMergedCells = new CorSymVarFlag[ranges.Length];
			fObjectCache = new ImageActions[ranges.Length];
			int i = 0;
			minScale = -1;
			bool differentScales = false;
			foreach (TXlsCellRange range in ranges)
			{
				// The heading cache is cleared for each range because each range may get its own
				// scale.
				ClearHeadingCache();
				int rangePages;
				TXlsCellRange rangeFirstPage;
				TUIRectangle printArea;
				PrepareRange(canvas, paper, printableArea, out printArea, range, out rangePages, out rangeFirstPage, i, ranges.Length, -1, !differentScales);
				// Once differentScales is set, later ranges in the first pass skip page counting,
				// because the second pass counts them all.
				if (minScale >= 0 && COMMITTED != minScale) differentScales = true;
				if (minScale < 0 || COMMITTED < minScale) minScale = COMMITTED;
				pageCount += rangePages;
				if (i == 0) firstPage = rangeFirstPage;
				printAreas[i] = printArea;
				i++;
			}

			if (differentScales)
			{
				i = 0;
				pageCount = 0;
				firstPage = null;
				foreach (TXlsCellRange range in ranges)
				{
					ClearHeadingCache();
					int rangePages;
					TXlsCellRange rangeFirstPage;
					TUIRectangle printArea;
					PrepareRange(canvas, paper, printableArea, out printArea, range, out rangePages, out rangeFirstPage, i, ranges.Length, minScale, true);
					pageCount += rangePages;
					if (i == 0) firstPage = rangeFirstPage;
					printAreas[i] = printArea;
					i++;
				}
			}

			if (pageCount == 0) FlxMessages.ThrowException(FlxErr.ErrNoPagesToPrint);
		}

		private void ClearHeadingCache()
		{
			fHeadingColWidth = 0;
			fHeadingColWidthRow = -1;
			fHeadingRowHeight = 0;
		}

		/// <summary>
		/// Sets up one range: print titles, printable area, metrics, merged map and scale, which is
		/// computed when scale is negative and forced otherwise. When calcPages is set, it also
		/// counts the pages, returns the first page's top-left, and builds the object cache sized
		/// to the first page.
		/// </summary>
		private void PrepareRange(MailTarget canvas, TUIRectangle paper, TUIRectangle printableArea, out TUIRectangle printArea, TXlsCellRange range, out int pageCount, out TXlsCellRange firstPage, int rangeIndex, int rangeCount, double scale, bool calcPages)
		{
			FormHelper titles = GetPrintTitles(range);
			ChannelType = printableArea;
			Repositories = canvas;
			InitRange(range, rangeIndex, rangeCount);
			UniqueImports(range, rangeIndex);
			printArea = GetPrintableArea(paper);
			if (scale < 0) CalcPrintScale(range, paper, printArea, titles);
			else COMMITTED = scale;

			if (calcPages)
			{
				int colPages, rowPages;
				CountPages(range, printArea, out colPages, out rowPages, titles);
				pageCount = colPages * rowPages;
				firstPage = new TXlsCellRange();
				firstPage.Left = range.Left;
				firstPage.Top = range.Top;
				int lastRow, lastCol;
				SetPadding(range.Top, range.Left, out lastRow, out lastCol, range, printArea, titles);
				CacheObjects(rangeIndex, range, lastRow - range.Top + 1, lastCol - range.Left + 1);
				return;
			}
			pageCount = 0;
			firstPage = new TXlsCellRange();
		}
		#endregion

		#region Drawing pages
		/// <summary>
		/// Draws one page and moves pageRange and rangeIndex on to the next page; a rangeIndex past
		/// the prepared areas is an internal error.
		/// </summary>
		public void BuildAndQuery(MailTarget canvas, TUIRectangle paper, TXlsCellRange[] ranges, int pageNumber, TUIRectangle[] printAreas, int totalPages, bool render, TXlsCellRange pageRange, ref int rangeIndex)
		{
			if (rangeIndex >= printAreas.Length) FlxMessages.ThrowException(FlxErr.ErrInternal);
			DrawPageRange(canvas, paper, ranges, pageNumber, printAreas[rangeIndex], totalPages, render, pageRange, ref rangeIndex);
		}

		/// <summary>
		/// Draws the page whose top-left cell is in pageRange. It sets the formula reference style
		/// and IgnoreFormulaText for the duration and restores both afterwards, and it writes the
		/// page's last row and column into pageRange. It then paints the background, the headers
		/// and footers, and either the chart or the cells, and finally advances pageRange. With
		/// render false, only the page bounds are computed and advanced.
		/// </summary>
		private void DrawPageRange(MailTarget canvas, TUIRectangle paper, TXlsCellRange[] ranges, int pageNumber, TUIRectangle printArea, int totalPages, bool render, TXlsCellRange pageRange, ref int rangeIndex)
		{
			if (InsertUtil == null) return;

			fRangeIndex = rangeIndex;
			TXlsCellRange range = ranges[rangeIndex];

			TReferenceStyle oldRefStyle = FirstRecord.FormulaReferenceStyle;
			bool oldIgnoreFormulaText = FirstRecord.IgnoreFormulaText;
			try
			{
				if (FirstRecord.OptionsR1C1)
					FirstRecord.FormulaReferenceStyle = TReferenceStyle.R1C1;
				else
					FirstRecord.FormulaReferenceStyle = TReferenceStyle.A1;

				FirstRecord.IgnoreFormulaText = !InsertUtil.ShowFormulaText;
				FormHelper titles = GetPrintTitles(range);

				Repositories = canvas;
				Repositories.ExistsAsync();
				ArgNamesCache = InsertUtil.PrintGridLines;
				Plain404 = InsertUtil.ShowFormulaText;
				CustomerID = InsertUtil.GridLinesColor.ToColor(FirstRecord, Colors.LightGray);
				MainBus = InsertUtil.SheetIsRightToLeft;
				Repositories.StructComplex();
				try
				{
					// The clip rectangle is the print area grown by MaxDepthSet on each side.
					TUIRectangle clipRect = TUIRectangle.FromLTRB(printArea.Left - MaxDepthSet, printArea.Top - MaxDepthSet, printArea.Right + MaxDepthSet, printArea.Bottom + MaxDepthSet);
					TUIRectangle paperRect = new TUIRectangle(paper.Left / 100d * Win32IconFile, paper.Top / 100d * Win32IconFile, paper.Width / 100d * Win32IconFile, paper.Height / 100d * Win32IconFile);
					bool hasCells = range.ColCount > 0 && range.RowCount > 0;

					// pageRange.Bottom and pageRange.Right are filled in here from the page
					// breaks.
					SetPadding(pageRange.Top, pageRange.Left, out pageRange.Bottom, out pageRange.Right, range, printArea, titles);

					if (render)
					{
						HttpPortEnv.ProcessEndRead(pageRange);
						try
						{
							if (Databases)
							{
								DrawSheetBackground(printArea);
							}

							DrawHeadersAndFooters(paperRect, pageNumber, totalPages, clipRect, paperRect);

							if (InsertUtil.SheetType == TSheetType.Chart)
							{
								TShapeProperties chartProps = new TShapeProperties();
								chartProps.ShapeOptions = new TShapeOptionList();

								// A chart sheet without a chart draws nothing more, and the
								// finally blocks still close the canvas state and restore the
								// workbook settings.
								if (FirstRecord.ChartCount < 1) return;
								Repositories.IsAmbiguous(ValSeq.ReadOnlyField, null);
								TUIRectangle chartBounds = printArea;
								// The chart is drawn over the print area grown by 7.2 on each
								// side.
								chartBounds.Inflate(7.2, 7.2);

								NLogEvents shape = new NLogEvents(Repositories, FirstRecord, chartProps, new UntypedExpr(GuidSerializer.Setter, 0), printArea, chartBounds, 1, TClippingStyle.None, WaitQueueSize, CalculatedSize);
								CronTrigger chartRenderer = new CronTrigger(InsertUtil, Repositories, Prepare, COMMITTED, TooMany, WaitQueueSize, CalculatedSize, this, chartBounds);
								chartRenderer.TestSaveClass(shape, 1, Prepare, false);
								Repositories.TestJoin();
							}
							else
							{
								double headingRowHeight = 0;
								double headingColWidth = 0;
								if (InsertUtil.PrintHeadings)
								{
									headingRowHeight = IsRequest();
									headingColWidth = ValidateState(range.Bottom);
								}

								double titleHeight = 0;
								// Title rows on this page take the height of their span, capped at
								// the print area's height; title columns take their width the same
								// way.
								if (titles.TestSpriting(pageRange.Top) > 0)
								{
									titleHeight = RenderFont(titles.GenericList, titles.TestMapMember(pageRange.Top) + 1);
									if (titleHeight > printArea.Height) titleHeight = printArea.Height;
								}

								double titleWidth = 0;
								if (titles.SetKeyColumns(pageRange.Left) > 0)
								{
									titleWidth = SemErr(titles.WindowBounds, titles.OnNext(pageRange.Left) + 1);
									if (titleWidth > printArea.Width) titleWidth = printArea.Width;
								}

								double offsetY = 0;
								// For vertical centring, offsetY is half the space left after
								// headings, titles and the page's rows; 700 high with 500 of
								// content gives 100.
								if (InsertUtil.PrintVCentered)
								{
									offsetY = headingRowHeight + titleHeight + RenderFont(pageRange.Top, pageRange.Bottom + 1);
									offsetY = (printArea.Bottom - printArea.Top - offsetY) / 2;
								}
								// A printable area that starts below the top edge of the paper
								// moves the content up by that amount; the same applies to the
								// left edge below.
								if (ChannelType.Top > 0) offsetY -= ChannelType.Top / 100d * Win32IconFile;

								double offsetX = 0;
								if (InsertUtil.PrintHCentered)
								{
									offsetX = headingColWidth + titleWidth + SemErr(pageRange.Left, pageRange.Right + 1);
									offsetX = (printArea.Right - printArea.Left - offsetX) / 2;
								}
								if (ChannelType.Left > 0) offsetX -= ChannelType.Left / 100d * Win32IconFile;

								double top = printArea.Top + headingRowHeight + offsetY;
								TUIRectangle cornerRect, cellsRect, titleRowsRect, titleColsRect;
								// Four rectangles are built: the corner where title rows and
								// columns meet, the title rows, the title columns and the body.
								// Title rectangles overlap the next one by SignedExpiry. On
								// right-to-left sheets they are laid out leftward from the right
								// edge.
								if (MainBus)
								{
									double right = printArea.Right - headingColWidth - offsetX;
									cornerRect = TUIRectangle.FromLTRB(right - titleWidth - SignedExpiry, top, right, top + titleHeight + SignedExpiry);
									cellsRect = TUIRectangle.FromLTRB(printArea.Left - headingColWidth - offsetX, top + titleHeight, right - titleWidth, printArea.Bottom + headingRowHeight + offsetY);
									titleRowsRect = TUIRectangle.FromLTRB(printArea.Left - headingColWidth - offsetX, top, right - titleWidth, top + titleHeight + SignedExpiry);
									titleColsRect = TUIRectangle.FromLTRB(right - titleWidth - SignedExpiry, top + titleHeight, right, printArea.Bottom + headingRowHeight + offsetY);
								}
								else
								{
									double left = printArea.Left + headingColWidth + offsetX;
									cornerRect = TUIRectangle.FromLTRB(left, top, left + titleWidth + SignedExpiry, top + titleHeight + SignedExpiry);
									cellsRect = TUIRectangle.FromLTRB(left + titleWidth, top + titleHeight, printArea.Right + headingColWidth + offsetX, printArea.Bottom + headingRowHeight + offsetY);
									titleRowsRect = TUIRectangle.FromLTRB(left + titleWidth, top, printArea.Right + headingColWidth + offsetX, top + titleHeight + SignedExpiry);
									titleColsRect = TUIRectangle.FromLTRB(left, top + titleHeight, left + titleWidth + SignedExpiry, printArea.Bottom + headingRowHeight + offsetY);
								}

								int titleLastRow = titles.TestMapMember(pageRange.Top);
								int titleLastCol = titles.OnNext(pageRange.Left);
								TXlsCellRange cornerRange = new TXlsCellRange(titles.GenericList, titles.WindowBounds, titleLastRow, titleLastCol);
								TXlsCellRange titleRowsRange = new TXlsCellRange(titles.GenericList, pageRange.Left, titleLastRow, pageRange.Right);
								TXlsCellRange titleColsRange = new TXlsCellRange(pageRange.Top, titles.WindowBounds, pageRange.Bottom, titleLastCol);
								double pageWidth = printArea.Left + printArea.Right;
								// spilledCells is shared by all four regions, so the border pass
								// knows where text crossed lines anywhere on the page.
								SettingChange spilledCells = new SettingChange();

								double cellsRight, cellsBottom;
								// Without callbacks, IterateHeadings only measures where the last
								// column and row end, and objects are clipped to the rectangle
								// these give.
								IterateHeadings(printArea, offsetX, offsetY, pageRange, titles, range.Bottom, FirstRecord.PrintHeadings, null, null, out cellsRight, out cellsBottom);
								TUIRectangle objectsRect = HeadingsRectangle(printArea, pageWidth, offsetX, offsetY, cellsRight, cellsBottom, titleWidth + headingColWidth, titleHeight + headingRowHeight);
								CronTrigger objectRenderer = new CronTrigger(InsertUtil, Repositories, Prepare, COMMITTED, TooMany, WaitQueueSize, CalculatedSize, this, objectsRect);

								// The four regions are drawn in two passes: first backgrounds and
								// text everywhere, then borders, objects, links and comments, so
								// lines and objects are painted over the text of every region.
								if (cornerRange.RowCount > 0 && cornerRange.ColCount > 0)
									DoResolveCore(hasCells, cornerRect, cornerRange, true, spilledCells, objectRenderer, true, SsaVariable.Command3);
								if (titleRowsRange.RowCount > 0)
									DoResolveCore(hasCells, titleRowsRect, titleRowsRange, true, spilledCells, objectRenderer, true, SsaVariable.LeftMargins);
								if (titleColsRange.ColCount > 0)
									DoResolveCore(hasCells, titleColsRect, titleColsRange, true, spilledCells, objectRenderer, true, SsaVariable.FileWrapper);
								DoResolveCore(hasCells, cellsRect, pageRange, true, spilledCells, objectRenderer, false, SsaVariable.AllowNull);

								if (cornerRange.RowCount > 0 && cornerRange.ColCount > 0)
									DoResolveCore(hasCells, cornerRect, cornerRange, false, spilledCells, objectRenderer, true, SsaVariable.Command3);
								if (titleRowsRange.RowCount > 0)
									DoResolveCore(hasCells, titleRowsRect, titleRowsRange, false, spilledCells, objectRenderer, true, SsaVariable.LeftMargins);
								if (titleColsRange.ColCount > 0)
									DoResolveCore(hasCells, titleColsRect, titleColsRange, false, spilledCells, objectRenderer, true, SsaVariable.FileWrapper);
								DoResolveCore(hasCells, cellsRect, pageRange, false, spilledCells, objectRenderer, false, SsaVariable.AllowNull);

								DrawHeadings(clipRect, pageWidth, paperRect, offsetX, offsetY, pageRange, titles, range.Bottom);
							}
						}
						finally
						{
							HttpPortEnv.AppendToMember();
						}
					}

					// Advances to the next page: across first and then down when LeftToRight is
					// set, otherwise down first and then across. With LeftToRight off, the page
					// after the one ending at the range's last row starts back at range.Top in the
					// next block of columns.
					if ((InsertUtil.PrintOptions & TPrintOptions.LeftToRight) != 0)
					{
						pageRange.Left = pageRange.Right + 1;
						if (pageRange.Left > range.Right)
						{
							pageRange.Left = range.Left;
							pageRange.Top = pageRange.Bottom + 1;
						}
					}
					else
					{
						pageRange.Top = pageRange.Bottom + 1;
						if (pageRange.Top > range.Bottom)
						{
							pageRange.Top = range.Top;
							pageRange.Left = pageRange.Right + 1;
						}
					}

					// Past the end of this range, the next range starts at its own top-left;
					// rangeIndex equal to ranges.Length means every page is done.
					if (pageRange.Top > range.Bottom || pageRange.Left > range.Right)
					{
						rangeIndex++;
						if (rangeIndex < ranges.Length)
						{
							pageRange.Top = ranges[rangeIndex].Top;
							pageRange.Left = ranges[rangeIndex].Left;
						}
					}
				}
				finally
				{
					if (Repositories != null) Repositories.AddDelegate();
				}
			}
			finally
			{
				FirstRecord.IgnoreFormulaText = oldIgnoreFormulaText;
				FirstRecord.FormulaReferenceStyle = oldRefStyle;
			}
		}

		/// <summary>
		/// Paints the sheet background picture over area with a texture brush. The brush is scaled
		/// by the image's width in points over its pixel width, or by 1 when that width is 0.
		/// Without a picture nothing is drawn.
		/// </summary>
		private void DrawSheetBackground(TUIRectangle area)
		{
			TXlsImgType imgType;
			byte[] background = FirstRecord.GetSheetBackground(out imgType);
			if (background == null || background.Length == 0) return;
			using (MemoryStream ms = new MemoryStream(background))
			{
				using (TUIImage img = TUIImage.FromStream(ms))
				{
					double imgScale = img.Width == 0 ? 1 : img.WidthInPoints / img.Width;
					using (TUITextureBrush brush = TUITextureBrush.Create(img, MemberRefTable.TranslateSkip(TFillType.Background, ref area, COMMITTED * imgScale, img), Repositories.CreateIterator()))
					{
						Repositories.LengthIs2(brush, area);
					}
				}
			}
		}

		/// <summary>
		/// Draws the row and column headings, then the lines separating them from the cells. The
		/// frame around headings and cells is drawn when headings or gridlines are printed.
		/// </summary>
		private void DrawHeadings(TUIRectangle area, double pageWidth, TUIRectangle paperRect, double offsetX, double offsetY, TXlsCellRange range, FormHelper titles, int lastRow)
		{
			bool printHeadings = InsertUtil.PrintHeadings;
			TFlxFont defaultFont = InsertUtil.GetDefaultFontNormalStyle;
			TUIFont font = Prepare.IsSendBlocked(defaultFont, COMMITTED);
			TUITextDecoration decoration = ExcelFont.ConvertTextDecoration(defaultFont);
			using (TUIPen pen = TUIPen.Create(Colors.Black, COMMITTED))
			{
				pen.Width = MaxDepthSet;
				double right, bottom;
				IterateHeadings(area, offsetX, offsetY, range, titles, lastRow, printHeadings,
					(x0, x1, col) => DrawColHeading(area, pageWidth, offsetY, x0, x1, pen, col, font, decoration),
					(y0, y1, row) => DrawRowHeading(area, pageWidth, offsetX, lastRow, y0, y1, pen, row, font, decoration),
					out right, out bottom);

				if (printHeadings || InsertUtil.PrintGridLines)
				{
					Repositories.Percent1(paperRect);
				}
				if (printHeadings)
				{
					double x0 = FlipX(area.Left + offsetX, pageWidth);
					double x1 = FlipX(area.Left + offsetX + ValidateState(lastRow) + MaxDepthSet, pageWidth);
					Repositories.Positive(pen, x1, area.Top + offsetY, FlipX(area.Left + ValidateState(lastRow) + MaxDepthSet + offsetX, pageWidth), bottom);
					Repositories.Positive(pen, x0, area.Top + offsetY + IsRequest() + MaxDepthSet, FlipX(right, pageWidth), area.Top + IsRequest() + MaxDepthSet + offsetY);
				}
				if (printHeadings || InsertUtil.PrintGridLines)
				{
					TUIRectangle border = HeadingsRectangle(area, pageWidth, offsetX, offsetY, right, bottom, 0, 0);
					Repositories.GetArrayRank(pen, border.Left, border.Top, border.Width, border.Height);
				}
			}
		}

		/// <summary>
		/// Measures the headings and, when callbacks are given, draws them. right and bottom start
		/// after the heading size, when printed, plus MaxDepthSet, and run over the title columns
		/// or rows first and then the page's own. Positions before range.Left stand for title
		/// columns: with titles in columns 1..2 and range.Left 10, x = 8 and x = 9 become columns 1
		/// and 2.
		/// </summary>
		private void IterateHeadings(TUIRectangle area, double offsetX, double offsetY, TXlsCellRange range, FormHelper titles, int lastRow, bool printHeadings, Action<double, double, int> drawColHeading, Action<double, double, int> drawRowHeading, out double right, out double bottom)
		{
			right = printHeadings ? ValidateState(lastRow) : 0;
			right = right + (area.Left + MaxDepthSet + offsetX);
			for (int x = range.Left - titles.SetKeyColumns(range.Left); x <= range.Right; x++)
			{
				int col = x;
				if (x < range.Left) col = titles.WindowBounds + (x - range.Left + titles.SetKeyColumns(range.Left));
				double nextRight = right + CreatePopup(col);
				if (printHeadings && drawColHeading != null) drawColHeading(right, nextRight, col);
				right = nextRight;
			}

			bottom = printHeadings ? IsRequest() : 0;
			bottom = bottom + (area.Top + MaxDepthSet + offsetY);
			for (int y = range.Top - titles.TestSpriting(range.Top); y <= range.Bottom; y++)
			{
				int row = y;
				if (y < range.Top) row = titles.GenericList + (y - range.Top + titles.TestSpriting(range.Top));
				double nextBottom = bottom + PositionMenu(row);
				if (printHeadings && drawRowHeading != null) drawRowHeading(bottom, nextBottom, row);
				bottom = nextBottom;
			}
		}

		/// <summary>
		/// Draws a row heading: a line at its top and the row number centred in the heading column
		/// on the row's bottom line. Rows no taller than 0.1 * MaxDepthSet get only the line.
		/// </summary>
		private void DrawRowHeading(TUIRectangle area, double pageWidth, double offsetX, int lastRow, double y0, double y1, TUIPen pen, int row, TUIFont font, TUITextDecoration decoration)
		{
			double x0 = FlipX(area.Left + offsetX, pageWidth);
			double x1 = FlipX(area.Left + offsetX + ValidateState(lastRow) + MaxDepthSet, pageWidth);
			Repositories.Percent1(OrderedRect(x0, y0 - MaxDepthSet, x1, y1 + MaxDepthSet));
			Repositories.Positive(pen, x0, y0, x1, y0);
			if (y1 - y0 > 0.1 * MaxDepthSet)
			{
				Repositories.Percent1(OrderedRect(x0, y0, x1, y1));
				HomeView text = new HomeView((TRichString)row.ToString(CultureInfo.CurrentCulture), TFlxReadingOrder.Context);
				double textWidth = Repositories.TransformFor(text, font, new TPointF(0, 0), null).Width;
				double signedWidth = MainBus ? -textWidth : textWidth;
				double textX = FlipX(area.Left + offsetX + (ValidateState(lastRow) - signedWidth) / 2d, pageWidth);
				Repositories.AsToggleValue(text, font, decoration, Repositories.Accept, ref textX, y1, false, textWidth, null);
			}
		}

		/// <summary>
		/// Column counterpart of DrawRowHeading: a line at the column's left and the label centred
		/// between x0 and x1.
		/// </summary>
		private void DrawColHeading(TUIRectangle area, double pageWidth, double offsetY, double x0, double x1, TUIPen pen, int col, TUIFont font, TUITextDecoration decoration)
		{
			double lineX = FlipX(x0, pageWidth);
			Repositories.Percent1(OrderedRect(FlipX(x0 - MaxDepthSet, pageWidth), area.Top + offsetY, FlipX(x1 + MaxDepthSet, pageWidth), area.Top + offsetY + IsRequest() + MaxDepthSet));
			Repositories.Positive(pen, lineX, area.Top + offsetY, lineX, area.Top + offsetY + IsRequest() + MaxDepthSet);
			if (x1 - x0 > 0.1 * MaxDepthSet)
			{
				Repositories.Percent1(OrderedRect(lineX, area.Top + offsetY, FlipX(x1, pageWidth), area.Top + offsetY + IsRequest() + MaxDepthSet));
				HomeView text = new HomeView((TRichString)(FirstRecord.OptionsR1C1 ? col.ToString(CultureInfo.CurrentCulture) : TCellAddress.EncodeColumn(col)), TFlxReadingOrder.Context);
				double textWidth = Repositories.TransformFor(text, font, new TPointF(0, 0), null).Width;
				double signedWidth = MainBus ? -textWidth : textWidth;
				double textX = FlipX((x0 + x1 - signedWidth) / 2d, pageWidth);
				Repositories.AsToggleValue(text, font, decoration, Repositories.Accept, ref textX, area.Top + offsetY + IsRequest(), false, textWidth, null);
			}
		}

		/// <summary>
		/// Rectangle from the page's left edge (after extraLeft) to right, and from its top (after
		/// extraTop) to bottom, mirrored on right-to-left sheets.
		/// </summary>
		private TUIRectangle HeadingsRectangle(TUIRectangle area, double pageWidth, double offsetX, double offsetY, double right, double bottom, double extraLeft, double extraTop)
		{
			double width = right - area.Left - offsetX;
			double rtlShift = MainBus ? width - extraLeft : 0;
			return new TUIRectangle(FlipX(area.Left + offsetX + extraLeft, pageWidth) - rtlShift, area.Top + offsetY + extraTop, width - extraLeft, bottom - area.Top - offsetY - extraTop);
		}

		/// <summary>
		/// Builds a rectangle from two x values in either order, as mirrored coordinates can arrive
		/// reversed.
		/// </summary>
		private TUIRectangle OrderedRect(double x0, double y0, double x1, double y1)
		{
			if (x0 > x1) return TUIRectangle.FromLTRB(x1, y0, x0, y1);
			return TUIRectangle.FromLTRB(x0, y0, x1, y1);
		}

		/// <summary>
		/// Draws one region of a page in one of two passes. The first pass paints fills and cell
		/// text. The second draws borders and gridlines, then objects, hyperlinks and comments;
		/// these are placed against the grid actually drawn when gridlines or headings are printed.
		/// </summary>
		protected void DoResolveCore(bool hasCells, TUIRectangle area, TXlsCellRange range, bool firstPass, SettingChange spilledCells, CronTrigger objectRenderer, bool isTitle, SsaVariable headerKind)
		{
			TUIRectangle clipRect = TUIRectangle.FromLTRB(area.Left - MaxDepthSet, area.Top - MaxDepthSet, area.Right + MaxDepthSet, area.Bottom + MaxDepthSet);
			TUIRectangle cellsClip, gridRect;
			// Cells are clipped to the smaller of the region and the size of its cells, anchored
			// to the right edge on right-to-left sheets.
			if (MainBus)
			{
				double width = Math.Min(clipRect.Width, SemErr(range.Left, range.Right + 1));
				cellsClip = new TUIRectangle(clipRect.Right - width, clipRect.Top, width, Math.Min(clipRect.Height, RenderFont(range.Top, range.Bottom + 1)));
			}
			else
			{
				cellsClip = new TUIRectangle(clipRect.Left, clipRect.Top, Math.Min(clipRect.Width, SemErr(range.Left, range.Right + 1)), Math.Min(clipRect.Height, RenderFont(range.Top, range.Bottom + 1)));
			}

			// A one-cell range on a sheet with no cells and no fill on row 1 skips all cell
			// drawing.
			bool skipCells = !hasCells || (range.RowCount <= 1 && range.ColCount <= 1 && SheetIsEmpty());
			Repositories.Percent1(clipRect);
			gridRect = area;
			if (!skipCells)
			{
				if (firstPass)
				{
					DrawBackgrounds(range, area);
					bool tagged = BeginHeaderTag(headerKind);
					DrawCellsInRange(ref area, range, spilledCells, ref cellsClip, headerKind);
					if (tagged) Repositories.TestJoin();
				}
				else
				{
					double height = 0;
					double width = 0;
					Repositories.Percent1(TUIRectangle.Inflate(clipRect, SignedExpiry, SignedExpiry));
					WrapXml(range, area, spilledCells, out height, out width, isTitle);
					if (ArgNamesCache || InsertUtil.PrintHeadings)
					{
						if (MainBus)
							gridRect = new TUIRectangle(area.Right - width, area.Top, width, height);
						else
							gridRect = new TUIRectangle(area.Left, area.Top, width, height);
						Repositories.Percent1(gridRect);
					}
				}
			}

			if (!firstPass)
			{
				DrawObjects(range, gridRect, objectRenderer);
				DrawHyperlinks(range, gridRect);
				DrawComments(range, gridRect);
			}
		}

		/// <summary>
		/// True when no row has stored cells and the format of row 1 has no fill or border.
		/// </summary>
		private bool SheetIsEmpty()
		{
			int rowCount = FirstRecord.RowCount;
			for (int row = 1; row <= rowCount; row++)
			{
				if (FirstRecord.ColCountInRow(row) > 0) return false;
			}
			return !HasFillOrBorders(InsertUtil.GetFormat(InsertUtil.GetRowFormat(1)));
		}

		/// <summary>
		/// Opens a labelled canvas group for the title regions. The body gets no group, and the
		/// caller closes the group only when one was opened.
		/// </summary>
		private bool BeginHeaderTag(SsaVariable headerKind)
		{
			switch (headerKind)
			{
				case SsaVariable.LeftMargins:
					Repositories.IsAmbiguous(ValSeq.FieldRVAs, "Header rows");
					return true;

				case SsaVariable.FileWrapper:
					Repositories.IsAmbiguous(ValSeq.ValidHmac, "Header columns");
					return true;

				case SsaVariable.Command3:
					Repositories.IsAmbiguous(ValSeq.UsedNamespaces, "Header rows and columns");
					return true;

				default:
					return false;
			}
		}

		/// <summary>
		/// Draws the sheet's objects for range. They come from the prepared object cache of the
		/// current print range when there is one, and otherwise from a list of every object with
		/// TargetRole set to its index.
		/// </summary>
		private void DrawObjects(TXlsCellRange range, TUIRectangle area, CronTrigger objectRenderer)
		{
			if (InsertUtil.ObjectCount > 0)
			{
				StackAlloc objects = null;
				if (fObjectCache != null)
				{
					objects = fObjectCache[fRangeIndex].GetMongoQuery(range.Top, range.Left, range.Bottom, range.Right);
				}
				else
				{
					objects = new StackAlloc();
					for (int i = 1; i <= InsertUtil.ObjectCount; i++)
					{
						TShapeProperties props = InsertUtil.GetObjectProperties(i, true);
						props.TargetRole = i;
						objects.IocConstruct(props);
					}
				}
				objectRenderer.EnqueueEvents(InsertUtil, objects, range, area, area, false);
			}
		}

		private void DrawCellsInRange(ref TUIRectangle area, TXlsCellRange range, SettingChange spilledCells, ref TUIRectangle clipRect, SsaVariable headerKind)
		{
			DrawCells(ref area, range, spilledCells, ref clipRect, headerKind);
		}

		/// <summary>
		/// On the top row of a page, a merged range that began above the page is drawn from its
		/// top-left cell so its text shows, and lastMergedCol lets the caller skip the rest of that
		/// range in the row. Ranges that also begin left of the page are left to DrawLeftEdge.
		/// </summary>
		private void DrawMergedFromAbove(ref TUIRectangle area, ref TXlsCellRange range, SettingChange spilledCells, ref TUIRectangle clipRect, int row, int col, ref int lastMergedCol, SsaVariable headerKind)
		{
			bool isMerged;
			TXlsCellRange merged = GetMergedRange(row, col, out isMerged);
			if (merged != null && merged.Top < row)
			{
				if (merged.Left >= range.Left)
				{
					TUIRectangle cellRect = GetCellRect(merged.Top, merged.Left, ref area, ref range);
					DrawCell(merged.Left, merged.Top, col, row, cellRect, clipRect, spilledCells, true, false, LongConstant.UpdateAccount, headerKind);
				}
				lastMergedCol = merged.Right;
			}
		}

		/// <summary>
		/// Handles the page's first column. A merged range reaching in from the left or from above
		/// is drawn from its top-left, except one that starts above the page but not left of it,
		/// which DrawMergedFromAbove covers; lastMergedRow then skips the range's other rows. An
		/// empty edge cell is drawn in LastLeft mode so text from columns left of the page can
		/// overflow into it.
		/// </summary>
		private void DrawLeftEdge(ref TUIRectangle area, ref TXlsCellRange range, SettingChange spilledCells, ref TUIRectangle clipRect, int row, int col, ref int lastMergedRow, SsaVariable headerKind)
		{
			bool isMerged;
			TXlsCellRange merged = GetMergedRange(row, col, out isMerged);
			if (merged != null && (merged.Top != merged.Bottom || merged.Left != merged.Right))
			{
				if (merged.Left < col || merged.Top < row)
				{
					if (merged.Top >= range.Top || merged.Left < range.Left)
					{
						TUIRectangle cellRect = GetCellRect(merged.Top, merged.Left, ref area, ref range);
						DrawCell(merged.Left, merged.Top, col, row, cellRect, clipRect, spilledCells, true, false, LongConstant.LastLeft, headerKind);
					}
				}
				lastMergedRow = merged.Bottom;
				return;
			}

			if (IsEmptyCell(row, col))
			{
				TUIRectangle cellRect = GetCellRect(row, col, ref area, ref range);
				DrawCell(col, row, col, row, cellRect, clipRect, spilledCells, true, true, LongConstant.LastLeft, headerKind);
			}
		}

		/// <summary>
		/// Handles the page's last column. Merged ranges are skipped together with their rows, and
		/// an empty edge cell is drawn in Agent mode so text from columns past the page can
		/// overflow into it from the right.
		/// </summary>
		private void DrawRightEdge(ref TUIRectangle area, ref TXlsCellRange range, SettingChange spilledCells, ref TUIRectangle clipRect, int row, int col, ref int lastMergedRow, SsaVariable headerKind)
		{
			bool isMerged;
			TXlsCellRange merged = GetMergedRange(row, col, out isMerged);
			if (merged != null && (merged.Top != merged.Bottom || merged.Left != merged.Right))
			{
				lastMergedRow = merged.Bottom;
				return;
			}

			if (IsEmptyCell(row, col))
			{
				TUIRectangle cellRect = GetCellRect(row, col, ref area, ref range);
				DrawCell(col, row, col, row, cellRect, clipRect, spilledCells, true, true, LongConstant.Agent, headerKind);
			}
		}

		/// <summary>
		/// Draws the rows of range from area.Top down and stops once y passes area.Bottom. For each
		/// row it draws the left edge when the page does not start at column 1, then the stored
		/// cells, then the right edge; body rows are then tagged with their position in the range.
		/// </summary>
		private void DrawCells(ref TUIRectangle area, TXlsCellRange range, SettingChange spilledCells, ref TUIRectangle clipRect, SsaVariable headerKind)
		{
			double y = area.Top;
			int lastLeftMergedRow = -1;
			int lastRightMergedRow = -1;
			for (int row = range.Top; row <= range.Bottom; row++)
			{
				double x = 0;
				int tagPosition = Repositories.SpaRoom1;
				if (range.Left > 1 && row > lastLeftMergedRow)
				{
					DrawLeftEdge(ref area, ref range, spilledCells, ref clipRect, row, range.Left, ref lastLeftMergedRow, headerKind);
				}
				DrawRow(ref area, range, spilledCells, ref clipRect, row, y, ref x, headerKind);
				if (row > lastRightMergedRow)
				{
					DrawRightEdge(ref area, ref range, spilledCells, ref clipRect, row, range.Right, ref lastRightMergedRow, headerKind);
				}
				if (headerKind == SsaVariable.AllowNull)
				{
					Repositories.GetPathForNode(row - range.Top, tagPosition);
				}
				if (y > area.Bottom) break;
				y += PositionMenu(row);
			}
		}

		/// <summary>
		/// Draws the stored non-empty cells of one row between range.Left and range.Right. The
		/// widths of skipped columns are added to x so each cell lands at its own column.
		/// </summary>
		private void DrawRow(ref TUIRectangle area, TXlsCellRange range, SettingChange spilledCells, ref TUIRectangle clipRect, int row, double y, ref double x, SsaVariable headerKind)
		{
			int firstIndex = FirstRecord.ColToIndex(row, range.Left);
			int lastIndex = FirstRecord.ColToIndex(row, range.Right);
			int lastCol = range.Left;
			int lastMergedCol = -1;
			for (int index = firstIndex; index <= lastIndex; index++)
			{
				int col = FirstRecord.ColFromIndex(row, index);
				if (col <= range.Right && col >= range.Left)
				{
					// Only the first row of the page checks for merges from above, and
					// lastMergedCol makes that happen once per merged range.
					if (row > 1 && row == range.Top && col > lastMergedCol)
					{
						DrawMergedFromAbove(ref area, ref range, spilledCells, ref clipRect, row, col, ref lastMergedCol, headerKind);
					}

					for (int c = lastCol; c < col; c++)
					{
						x = x + CreatePopup(c);
					}
					lastCol = col;

					if (col >= range.Left && col <= range.Right && !IsEmptyCell(row, col))
					{
						TUIRectangle cellRect;
						if (MainBus)
							cellRect = TUIRectangle.FromLTRB(area.Right - (x + CreatePopup(col)), y, area.Right - x, y + PositionMenu(row));
						else
							cellRect = TUIRectangle.FromLTRB(area.Left + x, y, area.Left + (x + CreatePopup(col)), y + PositionMenu(row));
						DrawCell(col, row, col, row, cellRect, clipRect, spilledCells, true, false, LongConstant.UpdateAccount, headerKind);
					}
				}
			}

			for (int c = lastCol; c <= range.Right; c++)
			{
				x = x + CreatePopup(c);
			}
		}
		#endregion

		#region Borders
		/// <summary>
		/// Returns the dash pattern for a border style. Styles not listed, such as thin, medium,
		/// thick, hair and double, draw solid.
		/// </summary>
		private static TUIDashStyle GetDashStyle(TFlxBorderStyle style)
		{
			switch (style)
			{
				case TFlxBorderStyle.Dash_dot:
				case TFlxBorderStyle.Medium_dash_dot:
				case TFlxBorderStyle.Slanted_dash_dot:
					return TUIDashStyle.DashDot;

				case TFlxBorderStyle.Dash_dot_dot:
				case TFlxBorderStyle.Medium_dash_dot_dot:
					return TUIDashStyle.LongDashDotDot;

				case TFlxBorderStyle.Dashed:
				case TFlxBorderStyle.Medium_dashed:
					return TUIDashStyle.Dash;

				case TFlxBorderStyle.Dotted:
					return TUIDashStyle.Dot;

				default:
					return TUIDashStyle.Solid;
			}
		}

		/// <summary>
		/// Picks one side of a border set: ListenPrefixes is left, PopAll top, CompareWith right
		/// and Preserve bottom. Any other value is an internal error.
		/// </summary>
		private static TFlxOneBorder GetBorder(TFlxBorders borders, InMemoryCache side)
		{
			switch (side)
			{
				case InMemoryCache.ListenPrefixes:
					return borders.Left;

				case InMemoryCache.PopAll:
					return borders.Top;

				case InMemoryCache.CompareWith:
					return borders.Right;

				case InMemoryCache.Preserve:
					return borders.Bottom;

				default:
					FlxMessages.ThrowException(FlxErr.ErrInternal);
					return borders.Left;
			}
		}

		/// <summary>
		/// Ranks border styles so the heavier one wins where two cells share an edge; double ranks
		/// highest and None lowest.
		/// </summary>
		private static int GetBorderWeight(TFlxBorderStyle style)
		{
			switch (style)
			{
				case TFlxBorderStyle.None:
					return 0;

				case TFlxBorderStyle.Hair:
					return 1;

				case TFlxBorderStyle.Thin:
					return 2;

				case TFlxBorderStyle.Dotted:
					return 3;

				case TFlxBorderStyle.Dashed:
					return 4;

				case TFlxBorderStyle.Dash_dot:
					return 5;

				case TFlxBorderStyle.Dash_dot_dot:
					return 6;

				case TFlxBorderStyle.Medium:
					return 7;

				case TFlxBorderStyle.Medium_dashed:
					return 8;

				case TFlxBorderStyle.Medium_dash_dot:
					return 9;

				case TFlxBorderStyle.Medium_dash_dot_dot:
					return 10;

				case TFlxBorderStyle.Slanted_dash_dot:
					return 11;

				case TFlxBorderStyle.Thick:
					return 12;

				case TFlxBorderStyle.Double:
					return 13;

				default:
					return 0;
			}
		}

		/// <summary>
		/// Border on the edge shared by the cell with format fmt and the neighbour at (row, col),
		/// where side is the cell's edge and otherSide the neighbour's facing edge. The heavier
		/// style wins, and a tie keeps the cell's own; an own thin edge against a medium neighbour
		/// gives medium. Neighbours outside range never contribute. With fmt null, meaning the cell
		/// is outside range, the neighbour's facing border is used when the neighbour is inside
		/// range.
		/// </summary>
		private TFlxOneBorder GetSharedBorder(TFlxFormat fmt, int row, int col, TXlsCellRange range, InMemoryCache side, InMemoryCache otherSide)
		{
			if (fmt == null)
			{
				if (row < range.Top || row > range.Bottom || col < range.Left || col > range.Right) return new TFlxOneBorder(TFlxBorderStyle.None, TExcelColor.Automatic);
				return GetBorder(ReadFormat(row, col).Borders, otherSide);
			}

			TFlxOneBorder ownBorder = GetBorder(fmt.Borders, side);
			if (row < range.Top || row > range.Bottom || col < range.Left || col > range.Right) return ownBorder;

			TFlxOneBorder neighborBorder = GetBorder(ReadFormat(row, col).Borders, otherSide);
			if (GetBorderWeight(neighborBorder.Style) > GetBorderWeight(ownBorder.Style)) return neighborBorder;
			return ownBorder;
		}

		private TFlxBorders GetCellBorders(int row, int col, TXlsCellRange range)
		{
			bool hasFill;
			return GetCellBorders(row, col, false, range, out hasFill);
		}

		/// <summary>
		/// Returns a cell's effective borders, resolved against its neighbours and with the inner
		/// edges of merged ranges removed. onlyTopLeft skips the bottom and right, which the line
		/// loops get as the top and left of the next cell. hasFill reports whether the cell's own
		/// format has a fill pattern.
		/// </summary>
		private TFlxBorders GetCellBorders(int row, int col, bool onlyTopLeft, TXlsCellRange range, out bool hasFill)
		{
			TFlxBorders result = new TFlxBorders();
			TFlxFormat fmt;
			if (row < range.Top || row > range.Bottom || col < range.Left || col > range.Right)
			{
				fmt = null;
			}
			else fmt = ReadFormat(row, col);

			result.Top = GetSharedBorder(fmt, row - 1, col, range, InMemoryCache.PopAll, InMemoryCache.Preserve);
			result.Left = GetSharedBorder(fmt, row, col - 1, range, InMemoryCache.ListenPrefixes, InMemoryCache.CompareWith);
			if (!onlyTopLeft)
			{
				result.Bottom = GetSharedBorder(fmt, row + 1, col, range, InMemoryCache.Preserve, InMemoryCache.PopAll);
				result.Right = GetSharedBorder(fmt, row, col + 1, range, InMemoryCache.CompareWith, InMemoryCache.ListenPrefixes);
			}

			if (fmt != null)
			{
				result.DiagonalStyle = fmt.Borders.DiagonalStyle;
				result.Diagonal = fmt.Borders.Diagonal;
				hasFill = fmt.FillPattern.Pattern > TFlxPatternStyle.None;
			}
			else
			{
				hasFill = false;
			}

			ClearMergedBorders(row, col, result);
			return result;
		}

		/// <summary>
		/// Removes borders that would lie inside a merged range, so only the edges on the outside
		/// of the range remain.
		/// </summary>
		private void ClearMergedBorders(int row, int col, TFlxBorders borders)
		{
			TXlsCellRange merged = null;
			bool isMerged = false;
			if (row <= FlxConsts.Max_Rows + 1 && col <= FlxConsts.Max_Columns + 1)
			{
				merged = GetMergedRange(row, col, out isMerged);
			}
			if (merged != null && isMerged)
			{
				if (row > merged.Top) borders.Top = new TFlxOneBorder(TFlxBorderStyle.None, TExcelColor.Automatic);
				if (row < merged.Bottom) borders.Bottom = new TFlxOneBorder(TFlxBorderStyle.None, TExcelColor.Automatic);
				if (col > merged.Left) borders.Left = new TFlxOneBorder(TFlxBorderStyle.None, TExcelColor.Automatic);
				if (col < merged.Right) borders.Right = new TFlxOneBorder(TFlxBorderStyle.None, TExcelColor.Automatic);
			}
		}

		/// <summary>
		/// How far a line extends past a corner because of the perpendicular border there: 0.36
		/// times the border's width, less the correction, with double borders counted as thin plus
		/// DoubleLineOffset. At scale 1 a thick border gives 3 * 0.36 - 0.18 = 0.9, and a hair
		/// border gives -0.12, which shortens the line.
		/// </summary>
		private double GetBorderExtent(TFlxBorders borders, InMemoryCache side)
		{
			TFlxOneBorder border = GetBorder(borders, side);

			if (border.Style == TFlxBorderStyle.None) return 0;
			if (border.Style == TFlxBorderStyle.Double) return GetBorderWidth(TFlxBorderStyle.Thin) * 0.36 - BorderWidthCorrection * COMMITTED + DoubleLineOffset;

			return GetBorderWidth(border.Style) * 0.36 - BorderWidthCorrection * COMMITTED;
		}

		/// <summary>
		/// Border width before conversion to pen units: one sixth for hair and none, 2 for the
		/// medium styles, 3 for thick and 1 for the rest, all times the scale.
		/// </summary>
		private double GetBorderWidth(TFlxBorderStyle style)
		{
			switch (style)
			{
				case TFlxBorderStyle.None:
				case TFlxBorderStyle.Hair:
					return 0.5 / 3 * COMMITTED;

				case TFlxBorderStyle.Medium:
				case TFlxBorderStyle.Medium_dashed:
				case TFlxBorderStyle.Medium_dash_dot:
				case TFlxBorderStyle.Medium_dash_dot_dot:
				case TFlxBorderStyle.Slanted_dash_dot:
					return 2 * COMMITTED;

				case TFlxBorderStyle.Thick:
					return 3 * COMMITTED;

				default:
					return 1 * COMMITTED;
			}
		}

		/// <summary>
		/// Changes the pen only where it differs. The width is converted with Win32IconFile / 100,
		/// so a thin border at scale 1 becomes 0.72.
		/// </summary>
		private void SetupPen(TUIPen pen, TUIColor color, TFlxBorderStyle style)
		{
			if (pen.Color != color) pen.Color = color;
			TUIDashStyle dashStyle = GetDashStyle(style);
			if (pen.DashStyle != dashStyle) pen.DashStyle = dashStyle;
			double width = GetBorderWidth(style);
			pen.Width = width * Win32IconFile / 100d;
		}

		/// <summary>
		/// Works out how far one end of a line reaches past its corner. borders is the cell at that
		/// end, nextBorders is the cell across the line at (rowDelta, colDelta), and maxExtent is
		/// the larger of their extents on side. With reverse set, each value turns negative and
		/// loses another 0.36 times the scale, which pulls the line back from the corner.
		/// Otherwise, when any two of the three meeting borders are double, each extent is reduced
		/// by the gap between the strokes of a double line.
		/// </summary>
		private void CalcLineExtents(int row, int col, int rowDelta, int colDelta, TXlsCellRange range, InMemoryCache side, InMemoryCache lineSide, TFlxBorderStyle lineStyle, bool reverse,
			out TFlxBorders borders, out double extent, out TFlxBorders nextBorders, out double nextExtent, out double maxExtent)
		{
			borders = GetCellBorders(row, col, range);
			extent = GetBorderExtent(borders, side);
			nextBorders = null;
			if (row + rowDelta >= 1 && row + rowDelta <= FlxConsts.Max_Rows + 1 && col + colDelta >= 1 && col + colDelta <= FlxConsts.Max_Columns + 1)
			{
				nextBorders = GetCellBorders(row + rowDelta, col + colDelta, range);
			}
			nextExtent = extent;
			if (nextBorders != null) nextExtent = GetBorderExtent(nextBorders, side);
			maxExtent = Math.Max(nextExtent, extent);

			if (reverse)
			{
				maxExtent = -maxExtent - 0.36 * COMMITTED;
				nextExtent = -nextExtent - 0.36 * COMMITTED;
				extent = -extent - 0.36 * COMMITTED;
				return;
			}

			bool isDouble = GetBorder(borders, side).Style == TFlxBorderStyle.Double;
			bool nextIsDouble = nextBorders != null && GetBorder(nextBorders, side).Style == TFlxBorderStyle.Double;
			bool otherIsDouble = false;
			// The third border is looked up only when this line is not double and exactly one of
			// the two perpendicular borders is.
			if (lineStyle != TFlxBorderStyle.Double && isDouble ^ nextIsDouble)
			{
				otherIsDouble = NeighborIsDouble(row, col, range, side, lineSide);
			}
			if ((isDouble && nextIsDouble) || (isDouble && otherIsDouble) || (nextIsDouble && otherIsDouble))
			{
				double gap = 2 * DoubleLineOffset;
				maxExtent -= gap;
				nextExtent -= gap;
				extent -= gap;
			}
		}

		/// <summary>
		/// Whether the cell beyond (row, col) on side has a double border on lineSide; cells
		/// outside the sheet give false.
		/// </summary>
		private bool NeighborIsDouble(int row, int col, TXlsCellRange range, InMemoryCache side, InMemoryCache lineSide)
		{
			int rowDelta = 0;
			int colDelta = 0;
			switch (side)
			{
				case InMemoryCache.ListenPrefixes:
					colDelta = -1;
					break;

				case InMemoryCache.CompareWith:
					colDelta = 1;
					break;

				case InMemoryCache.PopAll:
					rowDelta = -1;
					break;

				case InMemoryCache.Preserve:
					rowDelta = 1;
					break;
			}
			if (row + rowDelta >= 1 && row + rowDelta <= FlxConsts.Max_Rows + 1 && col + colDelta >= 1 && col + colDelta <= FlxConsts.Max_Columns + 1)
			{
				return GetBorder(GetCellBorders(row + rowDelta, col + colDelta, range), lineSide).Style == TFlxBorderStyle.Double;
			}
			return false;
		}

		/// <summary>
		/// When a double line's end meets a double border on only one of its two cells, the stroke
		/// on the double side stops short by the double's gap and the other stroke takes over its
		/// extent.
		/// </summary>
		private void AdjustDoubleExtents(TFlxBorders borders, TFlxBorders nextBorders, InMemoryCache side, ref double extent, ref double nextExtent)
		{
			bool isDouble = GetBorder(borders, side).Style == TFlxBorderStyle.Double;
			bool nextIsDouble = nextBorders != null && GetBorder(nextBorders, side).Style == TFlxBorderStyle.Double;
			if (isDouble && !nextIsDouble)
			{
				double gap = 2 * DoubleLineOffset;
				nextExtent = extent;
				extent = extent - gap;
				return;
			}
			if (nextIsDouble && !isDouble)
			{
				double gap = 2 * DoubleLineOffset;
				extent = nextExtent;
				nextExtent = nextExtent - gap;
			}
		}

		/// <summary>
		/// Shortens a line end by DoubleLineWidth where it meets a doubled diagonal running in the
		/// given direction. Inside a merged range this applies only at the corner named by vSide
		/// and hSide.
		/// </summary>
		private void AdjustDiagonalExtent(int row, int col, TFlxBorders borders, TFlxDiagonalBorder diagonal, InMemoryCache vSide, InMemoryCache hSide, ref double extent)
		{
			if (borders == null) return;
			if (borders.DiagonalStyle == TFlxDiagonalBorder.Both || borders.DiagonalStyle == diagonal)
			{
				if (borders.Diagonal.Style == TFlxBorderStyle.Double)
				{
					TXlsCellRange merged = null;
					bool isMerged = false;
					if (row <= FlxConsts.Max_Rows + 1 && col <= FlxConsts.Max_Columns + 1)
					{
						merged = GetMergedRange(row, col, out isMerged);
					}
					if (merged != null && isMerged)
					{
						switch (hSide)
						{
							case InMemoryCache.ListenPrefixes:
								if (col != merged.Left) return;
								break;

							case InMemoryCache.CompareWith:
								if (col != merged.Right) return;
								break;

							default:
								FlxMessages.ThrowException(FlxErr.ErrInternal);
								break;
						}

						switch (vSide)
						{
							case InMemoryCache.PopAll:
								if (row != merged.Top) return;
								break;

							case InMemoryCache.Preserve:
								if (row != merged.Bottom) return;
								break;

							default:
								FlxMessages.ThrowException(FlxErr.ErrInternal);
								break;
						}
					}
					extent = extent - DoubleLineWidth;
				}
			}
		}

		/// <summary>
		/// Draws one run of a horizontal or vertical border from cell (row1, col1) to (row2, col2)
		/// at the given coordinates. Each end is extended or pulled back by the perpendicular
		/// borders met there. A double style becomes two strokes DoubleLineOffset on either side of
		/// the line, each end adjusted for doubles and double diagonals. delta -1 means the
		/// neighbour across the line is the row above or the column to the left, and x values are
		/// mirrored on right-to-left sheets.
		/// </summary>
		private void DrawBorderLine(int row1, int col1, int row2, int col2, int delta, TXlsCellRange range, InMemoryCache side, TUIPen pen, TUIColor color, TFlxBorderStyle style,
			double x1, double y1, double x2, double y2, bool isHorizontal, bool reverseStart, bool reverseEnd, double pageWidth)
		{
			SetupPen(pen, color, style);
			if (isHorizontal)
			{
				TFlxBorders endBorders, endNextBorders, startBorders, startNextBorders;
				double endExtent, endNextExtent, endMaxExtent, startExtent, startNextExtent, startMaxExtent;
				CalcLineExtents(row2, col2, delta, 0, range, InMemoryCache.CompareWith, side, style, reverseEnd, out endBorders, out endExtent, out endNextBorders, out endNextExtent, out endMaxExtent);
				CalcLineExtents(row1, col1, delta, 0, range, InMemoryCache.ListenPrefixes, side, style, reverseStart, out startBorders, out startExtent, out startNextBorders, out startNextExtent, out startMaxExtent);
				if (style == TFlxBorderStyle.Double)
				{
					AdjustDoubleExtents(startBorders, startNextBorders, InMemoryCache.ListenPrefixes, ref startExtent, ref startNextExtent);
					AdjustDoubleExtents(endBorders, endNextBorders, InMemoryCache.CompareWith, ref endExtent, ref endNextExtent);
					AdjustDiagonalExtent(row2, col1, startBorders, TFlxDiagonalBorder.DiagDown, InMemoryCache.PopAll, InMemoryCache.ListenPrefixes, ref startExtent);
					AdjustDiagonalExtent(row2, col2, endBorders, TFlxDiagonalBorder.DiagUp, InMemoryCache.PopAll, InMemoryCache.CompareWith, ref endExtent);
					AdjustDiagonalExtent(row2 - 1, col1, startNextBorders, TFlxDiagonalBorder.DiagUp, InMemoryCache.Preserve, InMemoryCache.ListenPrefixes, ref startNextExtent);
					AdjustDiagonalExtent(row2 - 1, col2, endNextBorders, TFlxDiagonalBorder.DiagDown, InMemoryCache.Preserve, InMemoryCache.CompareWith, ref endNextExtent);
					Repositories.Positive(pen, FlipX(x1 - startNextExtent, pageWidth), y1 + delta * DoubleLineOffset, FlipX(x2 + endNextExtent, pageWidth), y2 + delta * DoubleLineOffset);
					Repositories.Positive(pen, FlipX(x1 - startExtent, pageWidth), y1 - delta * DoubleLineOffset, FlipX(x2 + endExtent, pageWidth), y2 - delta * DoubleLineOffset);
					return;
				}
				Repositories.Positive(pen, FlipX(x1 - startMaxExtent, pageWidth), y1, FlipX(x2 + endMaxExtent, pageWidth), y2);
				return;
			}

			TFlxBorders bottomBorders, bottomNextBorders, topBorders, topNextBorders;
			double bottomExtent, bottomNextExtent, bottomMaxExtent, topExtent, topNextExtent, topMaxExtent;
			CalcLineExtents(row2, col2, 0, delta, range, InMemoryCache.Preserve, side, style, reverseEnd, out bottomBorders, out bottomExtent, out bottomNextBorders, out bottomNextExtent, out bottomMaxExtent);
			CalcLineExtents(row1, col1, 0, delta, range, InMemoryCache.PopAll, side, style, reverseStart, out topBorders, out topExtent, out topNextBorders, out topNextExtent, out topMaxExtent);
			if (style == TFlxBorderStyle.Double)
			{
				AdjustDoubleExtents(topBorders, topNextBorders, InMemoryCache.PopAll, ref topExtent, ref topNextExtent);
				AdjustDoubleExtents(bottomBorders, bottomNextBorders, InMemoryCache.Preserve, ref bottomExtent, ref bottomNextExtent);
				AdjustDiagonalExtent(row1, col2, topBorders, TFlxDiagonalBorder.DiagDown, InMemoryCache.PopAll, InMemoryCache.ListenPrefixes, ref topExtent);
				AdjustDiagonalExtent(row2, col2, bottomBorders, TFlxDiagonalBorder.DiagUp, InMemoryCache.Preserve, InMemoryCache.ListenPrefixes, ref bottomExtent);
				AdjustDiagonalExtent(row1, col2 - 1, topNextBorders, TFlxDiagonalBorder.DiagUp, InMemoryCache.PopAll, InMemoryCache.CompareWith, ref topNextExtent);
				AdjustDiagonalExtent(row2, col2 - 1, bottomNextBorders, TFlxDiagonalBorder.DiagDown, InMemoryCache.Preserve, InMemoryCache.CompareWith, ref bottomNextExtent);
				Repositories.Positive(pen, FlipX(x1 - delta * DoubleLineOffset, pageWidth), y1 - topExtent, FlipX(x2 - delta * DoubleLineOffset, pageWidth), y2 + bottomExtent);
				Repositories.Positive(pen, FlipX(x1 + delta * DoubleLineOffset, pageWidth), y1 - topNextExtent, FlipX(x2 + delta * DoubleLineOffset, pageWidth), y2 + bottomNextExtent);
				return;
			}
			Repositories.Positive(pen, FlipX(x1, pageWidth), y1 - topMaxExtent, FlipX(x2, pageWidth), y2 + bottomMaxExtent);
		}

		/// <summary>
		/// Offsets that keep the ends of a doubled diagonal clear of double borders on its start
		/// and end cells; upDiagonal swaps which edges are checked.
		/// </summary>
		private void GetDoubleOffsets(TXlsCellRange range, int row1, int col1, int row2, int col2, bool upDiagonal, out double left, out double right, out double top, out double bottom)
		{
			TFlxBorders startBorders = GetCellBorders(row1, col1, range);
			TFlxBorders endBorders = GetCellBorders(row2, col2, range);
			left = 0;
			right = 0;
			top = 0;
			bottom = 0;
			if (startBorders != null)
			{
				if (upDiagonal)
				{
					if (startBorders.Bottom.Style == TFlxBorderStyle.Double) top = DoubleLineOffset;
				}
				else if (startBorders.Top.Style == TFlxBorderStyle.Double) top = DoubleLineOffset;

				if (startBorders.Left.Style == TFlxBorderStyle.Double) left = DoubleLineOffset;
			}
			if (endBorders != null)
			{
				if (upDiagonal)
				{
					if (endBorders.Top.Style == TFlxBorderStyle.Double) bottom = DoubleLineOffset;
				}
				else if (endBorders.Bottom.Style == TFlxBorderStyle.Double) bottom = DoubleLineOffset;

				if (endBorders.Right.Style == TFlxBorderStyle.Double) right = DoubleLineOffset;
			}
		}

		/// <summary>
		/// Draws a doubled diagonal as two strokes DoubleLineWidth apart. When both diagonals are
		/// set, the four strokes are drawn as bent lines meeting near the centre so the two doubles
		/// do not cross. dx and dy, derived from the slope, set the bend; a square cell (slope 1)
		/// gives dx = dy = DoubleLineWidth.
		/// </summary>
		private void DrawDoubleDiagonal(TUIPen pen, TFlxBorders borders, double x1, double y1, double x2, double y2, TXlsCellRange range, TXlsCellRange cell)
		{
			switch (borders.DiagonalStyle)
			{
				case TFlxDiagonalBorder.DiagDown:
				{
					double left = 0, right = 0, top = 0, bottom = 0;
					GetDoubleOffsets(range, cell.Top, cell.Left, cell.Bottom, cell.Right, false, out left, out right, out top, out bottom);
					Repositories.Positive(pen, x1 + DoubleLineWidth + left, y1 + top, x2 - right, y2 - DoubleLineWidth - bottom);
					Repositories.Positive(pen, x1 + left, y1 + DoubleLineWidth + top, x2 - DoubleLineWidth - right, y2 - bottom);
					return;
				}

				case TFlxDiagonalBorder.Both:
				{
					double left = 0, right = 0, top = 0, bottom = 0;
					GetDoubleOffsets(range, cell.Top, cell.Left, cell.Bottom, cell.Right, false, out left, out right, out top, out bottom);
					TPointF downStart1 = new TPointF(x1 + DoubleLineWidth + left, y1 + top);
					TPointF downEnd1 = new TPointF(x2 - right, y2 - DoubleLineWidth - bottom);
					TPointF downStart2 = new TPointF(x1 + left, y1 + DoubleLineWidth + top);
					TPointF downEnd2 = new TPointF(x2 - DoubleLineWidth - right, y2 - bottom);
					GetDoubleOffsets(range, cell.Bottom, cell.Left, cell.Top, cell.Right, true, out left, out right, out top, out bottom);
					TPointF upStart1 = new TPointF(x1 + DoubleLineWidth + left, y2 - top);
					TPointF upEnd1 = new TPointF(x2 - right, y1 + DoubleLineWidth + bottom);
					TPointF upStart2 = new TPointF(x1 + left, y2 - DoubleLineWidth - top);
					TPointF upEnd2 = new TPointF(x2 - DoubleLineWidth - right, y1 + bottom);
					TPointF center = new TPointF((x1 + x2) / 2d, (y1 + y2) / 2d);

					double dx = 0;
					double dy = 0;
					double slope = 0;
					if (x2 - x1 > 0) slope = (y2 - y1) / (x2 - x1);
					if (slope != 0)
					{
						dx = DoubleLineWidth * (1 + 1 / slope) / 2d;
						dy = DoubleLineWidth * (1 + slope) / 2d;
					}
					Repositories.TestFileExists(pen, new TPointF[] { downStart1, new TPointF(center.X, center.Y - dy), upEnd2 });
					Repositories.TestFileExists(pen, new TPointF[] { downStart2, new TPointF(center.X - dx, center.Y), upStart2 });
					Repositories.TestFileExists(pen, new TPointF[] { upStart1, new TPointF(center.X, center.Y + dy), downEnd2 });
					Repositories.TestFileExists(pen, new TPointF[] { downEnd1, new TPointF(center.X + dx, center.Y), upEnd1 });
					return;
				}

				case TFlxDiagonalBorder.DiagUp:
				{
					double left = 0, right = 0, top = 0, bottom = 0;
					GetDoubleOffsets(range, cell.Bottom, cell.Left, cell.Top, cell.Right, true, out left, out right, out top, out bottom);
					Repositories.Positive(pen, x1 + DoubleLineWidth + left, y2 - top, x2 - right, y1 + DoubleLineWidth + bottom);
					Repositories.Positive(pen, x1 + left, y2 - DoubleLineWidth - top, x2 - DoubleLineWidth - right, y1 + bottom);
					return;
				}

				default:
					return;
			}
		}

		/// <summary>
		/// Draws a cell's diagonal border once, from the top-left cell of its merged range, across
		/// the whole range.
		/// </summary>
		private void DrawDiagonal(TUIPen pen, TFlxBorders borders, double x, double y, int row, int col, TXlsCellRange range, TXlsCellRange cell)
		{
			if (borders == null || borders.DiagonalStyle == TFlxDiagonalBorder.None) return;
			if (row != cell.Top || col != cell.Left) return;

			double x2 = x + SemErr(cell.Left, cell.Right + 1);
			double y2 = y + RenderFont(cell.Top, cell.Bottom + 1);
			SetupPen(pen, GetColor(borders.Diagonal.Color), borders.Diagonal.Style);
			if (borders.Diagonal.Style != TFlxBorderStyle.Double)
			{
				switch (borders.DiagonalStyle)
				{
					case TFlxDiagonalBorder.DiagDown:
						Repositories.Positive(pen, x, y, x2, y2);
						return;

					case TFlxDiagonalBorder.Both:
						Repositories.Positive(pen, x, y, x2, y2);
						Repositories.Positive(pen, x, y2, x2, y);
						return;

					case TFlxDiagonalBorder.DiagUp:
						Repositories.Positive(pen, x, y2, x2, y);
						return;

					default:
						return;
				}
			}
			DrawDoubleDiagonal(pen, borders, x, y, x2, y2, range, cell);
		}

		/// <summary>
		/// Decides whether a horizontal run must end at this cell's left corner, and whether the
		/// vertical border there outweighs the incoming line (isHeavier), which pulls the line
		/// back. current holds the styles recorded for the cell above, and previous those of the
		/// cell to the left. A double left border here or on the cell above forces a split. A
		/// double down or both diagonal here, or a double up or both diagonal on the cell to the
		/// left (carried in hadDiagonal), also forces one.
		/// </summary>
		private static bool NeedsHorizontalSplit(TFlxBorders borders, ref CacheMiss current, ref CacheMiss previous, bool usePreviousTop, ref bool hadDiagonal, out bool isHeavier)
		{
			isHeavier = false;
			bool prevDiagonal = hadDiagonal;
			hadDiagonal = borders.DiagonalStyle != TFlxDiagonalBorder.None && borders.DiagonalStyle != TFlxDiagonalBorder.DiagDown && borders.Diagonal.Style == TFlxBorderStyle.Double;
			if (prevDiagonal) return true;
			if (borders.Left.Style == TFlxBorderStyle.Double) return true;
			if (current.UniqueColumns == TFlxBorderStyle.Double) return true;
			if (borders.DiagonalStyle != TFlxDiagonalBorder.None && borders.DiagonalStyle != TFlxDiagonalBorder.DiagUp && borders.Diagonal.Style == TFlxBorderStyle.Double) return true;

			int topWeight = usePreviousTop ? GetBorderWeight(previous.FauxUsername) : GetBorderWeight(borders.Top.Style);
			isHeavier = GetBorderWeight(borders.Left.Style) > topWeight || GetBorderWeight(current.UniqueColumns) > topWeight;
			return isHeavier;
		}

		/// <summary>
		/// Vertical counterpart of NeedsHorizontalSplit. The run splits at this cell's top corner
		/// for a double top border here or on the cell to the left, for a double diagonal, or when
		/// a horizontal border there outweighs the incoming line.
		/// </summary>
		private static bool NeedsVerticalSplit(TFlxBorders borders, ref CacheMiss previous, ref CacheMiss current, bool usePreviousLeft, ref bool hadDiagonal, out bool isHeavier)
		{
			isHeavier = false;
			bool prevDiagonal = hadDiagonal;
			hadDiagonal = borders.DiagonalStyle != TFlxDiagonalBorder.None && borders.DiagonalStyle != TFlxDiagonalBorder.DiagDown && borders.Diagonal.Style == TFlxBorderStyle.Double;
			if (prevDiagonal) return true;
			if (borders.Top.Style == TFlxBorderStyle.Double) return true;
			if (current.FauxUsername == TFlxBorderStyle.Double) return true;
			if (borders.DiagonalStyle != TFlxDiagonalBorder.None && borders.DiagonalStyle != TFlxDiagonalBorder.DiagUp && borders.Diagonal.Style == TFlxBorderStyle.Double) return true;

			int leftWeight = usePreviousLeft ? GetBorderWeight(previous.UniqueColumns) : GetBorderWeight(borders.Left.Style);
			isHeavier = GetBorderWeight(borders.Top.Style) > leftWeight || GetBorderWeight(current.FauxUsername) > leftWeight;
			return isHeavier;
		}

		/// <summary>
		/// Draws borders and gridlines for range inside area and returns the size actually covered.
		/// includeLastLine also draws the gridlines along the bottom and right edges.
		/// </summary>
		internal void WrapXml(TXlsCellRange range, TUIRectangle area, SettingChange spilledCells, out double height, out double width, bool includeLastLine)
		{
			using (TUIPen pen = TUIPen.Create(Colors.Black, COMMITTED))
			{
				DrawHorizontalLines(range, area, pen, includeLastLine);
				double bottom, right;
				DrawVerticalLines(range, area, area.Right, pen, spilledCells, includeLastLine, out bottom, out right);
				height = bottom - area.Top;
				width = right - area.Left;
			}
		}

		/// <summary>
		/// Draws the horizontal lines row by row, treating each line as the top border of the cell
		/// below it, and goes down to range.Bottom + 1 so the last bottom edge is included. Cells
		/// with the same colour and style join into one run, which ends at a change, at a forced
		/// split, or at the column after lastCol. A gridline is left out where the cell on either
		/// side of it has a fill, and only lines inside the range get gridlines; borders are always
		/// drawn.
		/// </summary>
		private void DrawHorizontalLines(TXlsCellRange range, TUIRectangle area, TUIPen pen, bool includeLastLine)
		{
			int row = range.Top;
			int col = 0;
			double y = area.Top;
			double x = area.Left;
			bool[] prevHasFill = new bool[range.ColCount + 1];
			CacheMiss[] prevStyles = new CacheMiss[range.ColCount + 1];
			for (; row <= range.Bottom + 1; row++)
			{
				col = range.Left;
				x = area.Left;
				double lineStart = x;
				int lineStartCol = col;
				bool reverseStart = false;
				TUIColor lineColor = Colors.White;
				TFlxBorderStyle lineStyle = TFlxBorderStyle.None;
				bool inLine = false;
				int lastCol = Math.Min(range.Right, FlxConsts.Max_Columns + 1);
				bool hadDiagonal = false;
				for (; col <= lastCol + 1; col++)
				{
					TXlsCellRange merged = null;
					bool isMerged;
					if (row <= FlxConsts.Max_Rows + 1 && col <= FlxConsts.Max_Columns + 1)
					{
						merged = GetMergedRange(row, col, out isMerged);
					}
					TUIColor color = CustomerID;
					TFlxBorderStyle style = TFlxBorderStyle.Hair;
					bool drawLine = false;
					bool mustSplit = false;
					bool reverseEnd = false;
					TFlxBorders borders = null;
					CacheMiss current = default(CacheMiss);
					if (col <= lastCol)
					{
						bool hasFill;
						TFlxBorders cellBorders = GetCellBorders(row, col, true, range, out hasFill);
						borders = cellBorders;
						int index = col - range.Left + 1;
						current = prevStyles[index];
						prevStyles[index].UniqueColumns = cellBorders.Left.Style;
						prevStyles[index].FauxUsername = cellBorders.Top.Style;
						DrawDiagonal(pen, cellBorders, x, y, row, col, range, merged);
						mustSplit = NeedsHorizontalSplit(cellBorders, ref current, ref prevStyles[index - 1], true, ref hadDiagonal, out reverseEnd);
						bool showGrid = ArgNamesCache;
						if (hasFill || prevHasFill[col - range.Left]) showGrid = false;
						prevHasFill[col - range.Left] = hasFill;
						// The gridline along the bottom of the range is drawn only with
						// includeLastLine.
						int lastGridRow = includeLastLine ? range.Bottom + 1 : range.Bottom;
						drawLine = showGrid && row > range.Top && !(row > lastGridRow);
						style = cellBorders.Top.Style;
						if (style != TFlxBorderStyle.None)
						{
							color = GetColor(cellBorders.Top.Color);
							drawLine = true;
						}
					}
					else
					{
						drawLine = false;
					}

					// A line inside a merged range, above a cell that is not the range's top row,
					// is never drawn, not even as a border.
					if (merged != null && merged.Top < row) drawLine = false;

					bool changed = color != lineColor || !(style == lineStyle) || mustSplit;
					if (inLine && (!drawLine || changed))
					{
						DrawBorderLine(row, lineStartCol, row, col - 1, -1, range, InMemoryCache.PopAll, pen, lineColor, lineStyle, lineStart, y, x, y, true, reverseStart, reverseEnd, area.Left + area.Right);
					}
					// A new run also checks the crossing border at its start, and reverseStart
					// pulls that start back when the crossing border is heavier.
					if (drawLine && (!inLine || changed))
					{
						lineStart = x;
						lineStartCol = col;
						bool diagonalDummy = false;
						if (borders != null)
						{
							NeedsHorizontalSplit(borders, ref current, ref prevStyles[col - range.Left + 1 - 1], false, ref diagonalDummy, out reverseStart);
						}
					}
					inLine = drawLine;
					lineColor = color;
					lineStyle = style;

					// Drawing stops once x passes the right of the area.
					if (x > area.Right) break;
					if (col <= range.Right) x += CreatePopup(col);
				}
				if (y > area.Bottom) break;
				if (row <= range.Bottom) y += PositionMenu(row);
			}
		}

		/// <summary>
		/// Vertical counterpart of DrawHorizontalLines: it runs column by column up to range.Right
		/// + 1, with one extra rule. A gridline or border is not drawn where spilledCells records
		/// cell text crossing it. x and y end at the right and bottom reached, which WrapXml turns
		/// into the grid size.
		/// </summary>
		private void DrawVerticalLines(TXlsCellRange range, TUIRectangle area, double areaRight, TUIPen pen, SettingChange spilledCells, bool includeLastLine, out double y, out double x)
		{
			int col = range.Left;
			int row = 0;
			x = area.Left;
			y = area.Top;
			bool[] prevHasFill = new bool[range.RowCount + 1];
			CacheMiss[] prevStyles = new CacheMiss[range.RowCount + 1];
			for (; col <= range.Right + 1; col++)
			{
				row = range.Top;
				y = area.Top;
				double lineStart = y;
				int lineStartRow = row;
				bool reverseStart = false;
				TUIColor lineColor = Colors.White;
				TFlxBorderStyle lineStyle = TFlxBorderStyle.None;
				bool inLine = false;
				int lastRow = Math.Min(range.Bottom, FlxConsts.Max_Rows + 1);
				bool hadDiagonal = false;
				for (; row <= lastRow + 1; row++)
				{
					TXlsCellRange merged = null;
					bool isMerged;
					if (col <= FlxConsts.Max_Columns + 1 && row <= FlxConsts.Max_Rows + 1)
					{
						merged = GetMergedRange(row, col, out isMerged);
					}
					TUIColor color = CustomerID;
					TFlxBorderStyle style = TFlxBorderStyle.Hair;
					bool drawLine = false;
					bool mustSplit = false;
					bool reverseEnd = false;
					TFlxBorders borders = null;
					CacheMiss current = default(CacheMiss);
					if (row <= lastRow)
					{
						bool hasFill;
						TFlxBorders cellBorders = GetCellBorders(row, col, true, range, out hasFill);
						borders = cellBorders;
						int index = row - range.Top + 1;
						current = prevStyles[index];
						prevStyles[index].UniqueColumns = cellBorders.Left.Style;
						prevStyles[index].FauxUsername = cellBorders.Top.Style;
						mustSplit = NeedsVerticalSplit(cellBorders, ref prevStyles[index - 1], ref current, true, ref hadDiagonal, out reverseEnd);
						bool showGrid = ArgNamesCache;
						if (hasFill || prevHasFill[row - range.Top]) showGrid = false;
						prevHasFill[row - range.Top] = hasFill;
						int lastGridCol = includeLastLine ? range.Right + 1 : range.Right;
						drawLine = showGrid && col > range.Left && !(col > lastGridCol);
						style = cellBorders.Left.Style;
						if (style != TFlxBorderStyle.None)
						{
							color = GetColor(cellBorders.Left.Color);
							drawLine = true;
						}
						if (col > 1 && drawLine && spilledCells.ContainsKey(PngSerializer.ClosePopup(row, col - 1)))
						{
							drawLine = false;
						}
					}
					else
					{
						drawLine = false;
					}

					if (merged != null && merged.Left < col) drawLine = false;

					bool changed = color != lineColor || !(style == lineStyle) || mustSplit;
					if (inLine && (!drawLine || changed))
					{
						DrawBorderLine(lineStartRow, col, row - 1, col, -1, range, InMemoryCache.ListenPrefixes, pen, lineColor, lineStyle, x, lineStart, x, y, false, reverseStart, reverseEnd, area.Left + area.Right);
					}
					if (drawLine && (!inLine || changed))
					{
						lineStart = y;
						lineStartRow = row;
						bool diagonalDummy = false;
						if (borders != null)
						{
							NeedsVerticalSplit(borders, ref prevStyles[row - range.Top + 1 - 1], ref current, false, ref diagonalDummy, out reverseStart);
						}
					}
					inLine = drawLine;
					lineColor = color;
					lineStyle = style;

					if (y > area.Bottom) break;
					if (row <= range.Bottom) y = y + PositionMenu(row);
				}
				if (x > area.Right) break;
				if (col <= range.Right) x = x + CreatePopup(col);
			}
		}
		#endregion

		#region Headers and footers
		/// <summary>
		/// Draws the header or footer picture for kind and position, or only measures it, at x +
		/// width with its bottom on y. It then adds the picture's width to width and raises height
		/// to its height if needed. The size is the anchor size divided by 96, times Win32IconFile
		/// and the scale. A missing image file is reported to FlexCelTrace, when tracing is on,
		/// instead of throwing.
		/// </summary>
		public static void ColumnText(ExcelFile workbook, MailTarget canvas, THeaderAndFooterKind kind, THeaderAndFooterPos position, bool render, double x, double y, ref double width, ref double height, double scale)
		{
			try
			{
				THeaderOrFooterImageProperties props = workbook.GetHeaderOrFooterImageProperties(kind, position);
				if (props == null || props.Anchor == null) return;

				double imgWidth = props.Anchor.Width / 96d * Win32IconFile * scale;
				double imgHeight = props.Anchor.Height / 96d * Win32IconFile * scale;
				TUIRectangle imgRect = new TUIRectangle(x + width, y - imgHeight, imgWidth, imgHeight);
				width = width + imgWidth;
				if (imgHeight > height) height = imgHeight;

				TXlsImgType imgType = TXlsImgType.Unknown;
				using (MemoryStream ms = new MemoryStream())
				{
					workbook.GetHeaderOrFooterImage(kind, position, ref imgType, ms);
					if (ms != null && render)
					{
						InsertCommand.AddTypeLib(canvas, props.CropArea, props.TransparentColor, props.Brightness, props.Contrast, props.Gamma, TUIColor.Empty, props.BiLevel, props.Grayscale, imgRect, ms, null, false, false);
					}
				}
			}
			catch (FileNotFoundException ex)
			{
				if (FlexCelTrace.IsLeaf) FlexCelTrace.SetCursor(new TRenderErrorDrawingImageError(ex.Message));
			}
		}

		/// <summary>
		/// Draws one header or footer section written with &amp; codes. It runs twice per section:
		/// with render false it creates fresh line arrays and records each line's width, height and
		/// ascent, and with render true it uses those values to align each line at x and line up
		/// baselines. A '&amp;' is appended to the text so the last piece is flushed.
		/// </summary>
		private void DrawHeaderSection(THeaderAndFooterKind kind, THeaderAndFooterPos position, int pageNumber, int totalPages, string section, bool render, double x, double y,
			ref double[] lineWidths, ref double[] lineHeights, ref double[] lineAscents, THFlxAlignment align, double scale)
		{
			DateTime now = DateTime.Now;
			TFlxFont font = InsertUtil.GetDefaultFont;
			string defaultFontName = font.Name;
			TUITextDecoration decoration = ExcelFont.ConvertTextDecoration(font);
			TUIFont uiFont = Prepare.IsSendBlocked(font, scale);
			TUIColor color = Colors.Black;
			string text = section + "&";
			string pendingText = string.Empty;
			int pos = 0;
			bool underline = false;
			bool doubleUnderline = false;
			bool subscript = false;
			bool superscript = false;
			bool italic = false;
			bool bold = false;
			bool strikeout = false;

			if (!render)
			{
				lineWidths = new double[10];
				lineHeights = new double[10];
				lineAscents = new double[10];
			}

			double lineOffset = 0;
			double lineX = 0;
			double lineHeight = 0;
			int skip = 0;
			int line = 0;
			do
			{
				// Right and centre alignment start each line from the width measured in the first
				// pass.
				double startX = x;
				if (align == THFlxAlignment.right) startX = x - lineWidths[line];
				else if (align == THFlxAlignment.center) startX = x - lineWidths[line] / 2d;

				// The text up to the next '&' or line break is one piece, prefixed by any field
				// value (sheet name, date, page) set by the previous code. After '&&' the search
				// starts one character later, so the second '&' stays in the text.
				int next = text.IndexOfAny(new char[] { '&', '\n' }, pos + skip);
				if (next < 0) return;
				skip = 0;

				HomeView segment = new HomeView(new TRichString(pendingText + text.Substring(pos, next - pos), new TRTFRun[0], InsertUtil), TFlxReadingOrder.Context);
				double ascent = 0;
				TUIFont segmentFont = uiFont;
				// Subscript and superscript pieces use the font at two thirds of its size, so
				// Size20 240 becomes 160.
				if (superscript || subscript)
				{
					TFlxFont smallFont = (TFlxFont)font.Clone();
					smallFont.Size20 = (int)Math.Round(smallFont.Size20 / 1.5);
					segmentFont = Prepare.IsSendBlocked(smallFont, scale);
				}
				TUISize segmentSize = MeasureText(segmentFont, segment, out ascent);
				if (lineAscents[line] < ascent) lineAscents[line] = ascent;

				if (render)
				{
					double baselineShift = 0;
					if (subscript)
					{
						TUISize charSize = Repositories.SmartFormat(HomeView.SZARRAY, segmentFont, null);
						baselineShift = charSize.Height / 2.5;
					}
					if (superscript)
					{
						baselineShift = -Repositories.SmartFormat(HomeView.SZARRAY, segmentFont, null).Height / 1.5;
					}
					// A piece with a smaller ascent than the tallest on its line is moved down so
					// the baselines line up.
					double ascentDiff = lineAscents[line] - ascent;
					double drawX = startX + Repositories.ShowAuth(lineX, segment.InsertUser());
					SourceObject.SafeGetValue(InsertUtil, Repositories, Prepare, scale, segmentFont, decoration, color, drawX, lineWidths[line], y + lineOffset - ascentDiff, baselineShift,
						SourceObject.RemoveTopLevel(segment, WaitQueueSize, FirstRecord, segmentFont, decoration, color, 1d / scale), 0, 0, null, 1);
				}

				pendingText = string.Empty;
				lineX += segmentSize.Width;
				if (!render) lineWidths[line] = lineX;
				if (segmentSize.Height > lineHeight) lineHeight = segmentSize.Height;
				if (!render) lineHeights[line] = lineHeight;

				pos = next + 1;
				// A line break moves down by the next line's measured height times Linespacing,
				// and the arrays grow by 10 when more lines appear.
				if (text[pos - 1] == '\n')
				{
					if (line + 1 < lineHeights.Length) lineOffset += lineHeights[line + 1] * FirstRecord.Linespacing;
					lineX = 0;
					lineHeight = 0;
					line++;
					if (line >= lineWidths.Length)
					{
						double[] grown = new double[lineWidths.Length + 10];
						Array.Copy(lineWidths, 0, grown, 0, lineWidths.Length);
						lineWidths = grown;
						grown = new double[lineHeights.Length + 10];
						Array.Copy(lineHeights, 0, grown, 0, lineHeights.Length);
						lineHeights = grown;
						grown = new double[lineAscents.Length + 10];
						Array.Copy(lineAscents, 0, grown, 0, lineAscents.Length);
						lineAscents = grown;
					}
				}
				else if (pos < text.Length)
				{
					char code = text[pos];
					if (code == 'U')
					{
						if (underline)
						{
							font.Underline = TFlxUnderline.None;
							decoration = decoration.WithUnderline(TUIUnderline.None);
						}
						else
						{
							font.Underline = TFlxUnderline.Single;
							decoration = decoration.WithUnderline(TUIUnderline.Single);
						}
						doubleUnderline = false;
						underline = !underline;
						pos++;
					}
					else if (code == 'E')
					{
						if (doubleUnderline && !underline)
						{
							font.Underline = TFlxUnderline.None;
							decoration = decoration.WithUnderline(TUIUnderline.None);
						}
						else
						{
							font.Underline = TFlxUnderline.Double;
							decoration = decoration.WithUnderline(TUIUnderline.Double);
						}
						underline = false;
						doubleUnderline = !doubleUnderline;
						pos++;
					}
					else if (code == 'S')
					{
						if (strikeout)
						{
							font.Style &= ~TFlxFontStyles.StrikeOut;
							decoration = decoration.WithStrikeout(TUIStrikeout.None);
						}
						else
						{
							font.Style |= TFlxFontStyles.StrikeOut;
							decoration = decoration.WithStrikeout(TUIStrikeout.Single);
						}
						strikeout = !strikeout;
						pos++;
					}
					else if (code == 'B' || code == 'b')
					{
						if (bold) font.Style &= ~TFlxFontStyles.Bold;
						else font.Style |= TFlxFontStyles.Bold;
						uiFont = Prepare.IsSendBlocked(font, scale);
						bold = !bold;
						pos++;
					}
					else if (code == 'I' || code == 'i')
					{
						if (italic) font.Style &= ~TFlxFontStyles.Italic;
						else font.Style |= TFlxFontStyles.Italic;
						uiFont = Prepare.IsSendBlocked(font, scale);
						italic = !italic;
						pos++;
					}
					else if (code == 'Y')
					{
						subscript = !subscript;
						superscript = false;
						pos++;
					}
					else if (code == 'X')
					{
						superscript = !superscript;
						subscript = false;
						pos++;
					}
					else if (code == 'G')
					{
						ColumnText(InsertUtil, Repositories, kind, position, render, startX, y + lineOffset, ref lineX, ref lineHeight, scale);
						if (!render)
						{
							lineWidths[line] = lineX;
							lineHeights[line] = lineHeight;
						}
						pos++;
					}
					else if (code == '"')
					{
						pos++;
						next = text.IndexOf('"', pos);
						if (next >= 0)
						{
							string fontName = string.Empty;
							string fontStyle = string.Empty;
							int comma = text.IndexOf(',', pos, next - pos);
							if (comma >= 0)
							{
								fontName = text.Substring(pos, comma - pos);
								fontStyle = text.Substring(comma + 1, next - comma - 1);
								if (fontName != null && fontName.Trim() == "-") fontName = defaultFontName;
							}
							else
							{
								fontName = text.Substring(pos, next - pos);
							}

							if (fontStyle.IndexOf("Bold", StringComparison.Ordinal) >= 0)
							{
								bold = true;
								font.Style |= TFlxFontStyles.Bold;
							}
							else
							{
								font.Style &= ~TFlxFontStyles.Bold;
								bold = false;
							}

							if (fontStyle.IndexOf("Italic", StringComparison.Ordinal) >= 0)
							{
								font.Style |= TFlxFontStyles.Italic;
								italic = true;
							}
							else
							{
								font.Style &= ~TFlxFontStyles.Italic;
								italic = false;
							}

							font.Name = fontName;
							uiFont = Prepare.IsSendBlocked(font, scale);
							pos = next + 1;
						}
					}
					else if (code >= '0' && code <= '9')
					{
						int size = 0;
						do
						{
							size = size * 10 + text[pos] - '0';
							pos++;
						} while (pos < text.Length && text[pos] >= '0' && text[pos] <= '9');
						font.Size20 = size * 20;
						uiFont = Prepare.IsSendBlocked(font, scale);
					}
					else if (code == 'K')
					{
						font.Color = THtmlColors.CreateSession(text, ref pos);
						color = font.Color.ToColor(FirstRecord);
					}
					else if (code == '&')
					{
						skip = 1;
					}
					else if (code == 'A')
					{
						pos++;
						pendingText = FirstRecord.SheetName;
					}
					else if (code == 'D')
					{
						pos++;
						pendingText = now.Date.ToShortDateString();
					}
					else if (code == 'T')
					{
						pos++;
						pendingText = now.ToShortTimeString();
					}
					else if (code == 'P')
					{
						pos++;
						pendingText = ((InsertUtil.PrintFirstPageNumber.HasValue ? InsertUtil.PrintFirstPageNumber.Value - 1 : 0) + pageNumber).ToString(CultureInfo.CurrentCulture);
					}
					else if (code == 'N')
					{
						pos++;
						pendingText = totalPages.ToString(CultureInfo.CurrentCulture);
					}
					else if (code == 'F')
					{
						pos++;
						pendingText = Path.GetFileName(InsertUtil.ActiveFileName);
					}
					else if (code == 'Z')
					{
						pos++;
						pendingText = string.IsNullOrEmpty(InsertUtil.ActiveFileName) ? string.Empty : Path.GetDirectoryName(Path.GetFullPath(InsertUtil.ActiveFileName)) + Path.DirectorySeparatorChar;
					}
					else
					{
						pos++;
					}
				}
			} while (pos < text.Length);
		}

		/// <summary>
		/// Vertical shift for a section: a header moves down by its first line's height, and a
		/// footer moves up by the heights of every line after the first. Entries past the last line
		/// are 0 and add nothing.
		/// </summary>
		private static double GetHeaderOffset(double[] lineHeights, bool isFooter)
		{
			if (lineHeights == null || lineHeights.Length == 0) return 0;
			if (isFooter)
			{
				double result = 0;
				for (int i = 1; i < lineHeights.Length; i++)
				{
					result += lineHeights[i];
				}
				return -result;
			}
			return lineHeights[0];
		}

		/// <summary>
		/// Splits the text into left, centre and right sections and measures each one before
		/// drawing it. position picks the picture slot: 0 for headers and 3 for footers, plus 1 for
		/// the centre and 2 for the right. The left section starts at the paper's left plus
		/// sideMargin, the centre one is centred on the middle, and the right one ends at the right
		/// less sideMargin, all shifted by marginX.
		/// </summary>
		protected void TestBsonArray(THeaderAndFooterKind kind, int position, TUIRectangle paper, double marginX, string text, int pageNumber, int totalPages, double y, bool isFooter, double scale, double sideMargin)
		{
			string leftSection = string.Empty;
			string centerSection = string.Empty;
			string rightSection = string.Empty;
			InsertUtil.FillPageHeaderOrFooter(text, ref leftSection, ref centerSection, ref rightSection);

			double leftX = paper.Left + sideMargin - marginX;
			double[] lineWidths = null;
			double[] lineHeights = null;
			double[] lineAscents = null;
			DrawHeaderSection(kind, (THeaderAndFooterPos)position, pageNumber, totalPages, leftSection, false, 0, 0, ref lineWidths, ref lineHeights, ref lineAscents, THFlxAlignment.left, scale);
			DrawHeaderSection(kind, (THeaderAndFooterPos)position, pageNumber, totalPages, leftSection, true, leftX, y + GetHeaderOffset(lineHeights, isFooter), ref lineWidths, ref lineHeights, ref lineAscents, THFlxAlignment.left, scale);
			DrawHeaderSection(kind, (THeaderAndFooterPos)(position + 1), pageNumber, totalPages, centerSection, false, 0, 0, ref lineWidths, ref lineHeights, ref lineAscents, THFlxAlignment.center, scale);
			DrawHeaderSection(kind, (THeaderAndFooterPos)(position + 1), pageNumber, totalPages, centerSection, true, (paper.Right + paper.Left) / 2d - marginX, y + GetHeaderOffset(lineHeights, isFooter), ref lineWidths, ref lineHeights, ref lineAscents, THFlxAlignment.center, scale);
			DrawHeaderSection(kind, (THeaderAndFooterPos)(position + 2), pageNumber, totalPages, rightSection, false, 0, 0, ref lineWidths, ref lineHeights, ref lineAscents, THFlxAlignment.right, scale);
			DrawHeaderSection(kind, (THeaderAndFooterPos)(position + 2), pageNumber, totalPages, rightSection, true, paper.Right - sideMargin - marginX, y + GetHeaderOffset(lineHeights, isFooter), ref lineWidths, ref lineHeights, ref lineAscents, THFlxAlignment.right, scale);
		}

		/// <summary>
		/// Draws the header and footer for pageNumber unless both are empty or TooMany hides them.
		/// With AlignMargins the sections span the width of the print area; otherwise they span the
		/// full paper less 54 on each side. ScaleWithDoc applies the page scale. The header is
		/// placed at the header margin below the paper top and the footer at the footer margin
		/// above its bottom, and the clip goes back to clipRect afterwards.
		/// </summary>
		private void DrawHeadersAndFooters(TUIRectangle paper, int pageNumber, int totalPages, TUIRectangle clipRect, TUIRectangle paperClip)
		{
			try
			{
				THeaderAndFooter headerAndFooter = InsertUtil.GetPageHeaderAndFooter();
				string header = headerAndFooter.GetHeader(pageNumber);
				string footer = headerAndFooter.GetFooter(pageNumber);
				THeaderAndFooterKind kind = headerAndFooter.GetHeaderAndFooterKind(pageNumber);
				if (footer.Length == 0 && header.Length == 0) return;

				Repositories.Percent1(paperClip);
				double marginX = ChannelType.Left > 0 ? ChannelType.Left / 100d * Win32IconFile : 0;
				double marginY = ChannelType.Top > 0 ? ChannelType.Top / 100d * Win32IconFile : 0;
				TUIRectangle area = paper;
				if (headerAndFooter.AlignMargins)
				{
					area.X = clipRect.X;
					area.Width = clipRect.Width;
				}
				double scale = headerAndFooter.ScaleWithDoc ? COMMITTED : 1;
				double sideMargin = headerAndFooter.AlignMargins ? 0 : 54;

				if ((TooMany & THidePrintObjects.Headers) == 0)
				{
					Repositories.IsAmbiguous(ValSeq.CorFunction, null);
					TestBsonArray(kind, 0, area, marginX, header, pageNumber, totalPages, paper.Top + SingleNodeWeb.Header * Win32IconFile - marginY, false, scale, sideMargin);
					Repositories.TestJoin();
				}

				if ((TooMany & THidePrintObjects.Footers) == 0)
				{
					Repositories.IsAmbiguous(ValSeq.InKeywordRole, null);
					TestBsonArray(kind, 3, area, marginX, footer, pageNumber, totalPages, paper.Top + paper.Height - SingleNodeWeb.Footer * Win32IconFile - marginY, true, scale, sideMargin);
					Repositories.TestJoin();
				}
			}
			finally
			{
				Repositories.Percent1(clipRect);
			}
		}
		#endregion

		#region Backgrounds
		/// <summary>
		/// Whether two cells can share one painted fill. Gradient fills join only cells of the same
		/// table with the same gradient, because the gradient spans the table; other fills need the
		/// same pattern and colours.
		/// </summary>
		private bool SameFill(int row, int col, int otherRow, int otherCol, TFlxFormat fmt, TFlxFormat otherFmt)
		{
			if (fmt.FillPattern.Pattern == TFlxPatternStyle.Gradient)
			{
				TTableDefinition table = FirstRecord.GetTableAtCell(FirstRecord.ActiveSheet, row, col);
				return table != null && table.Range.Contains(otherRow, otherCol)
					&& fmt.FillPattern.Pattern == otherFmt.FillPattern.Pattern && fmt.FillPattern.Gradient.Equals(otherFmt.FillPattern.Gradient);
			}
			return fmt.FillPattern.Pattern == otherFmt.FillPattern.Pattern
				&& fmt.FillPattern.BgColor == otherFmt.FillPattern.BgColor
				&& fmt.FillPattern.FgColor == otherFmt.FillPattern.FgColor;
		}

		/// <summary>
		/// Extends a run along row from col over cells that share the first cell's fill, stepping
		/// over merged ranges whole. The run stops when the fill changes, when a cell already
		/// painted in done is met, or when lastCol is passed. A merged cell with a gradient stands
		/// alone. col comes back as the column after the run, at most lastCol + 1.
		/// </summary>
		private void GetFillRun(TcpType done, int lastCol, int row, ref int col, out TFlxFormat fmt, out TXlsCellRange lastCell, out TXlsCellRange firstCell)
		{
			bool isMerged;
			lastCell = GetMergedRange(row, col, out isMerged);
			firstCell = lastCell;
			fmt = ReadFormat(lastCell.Top, lastCell.Left);
			bool isGradientBlock = IsGradientBlock(fmt, lastCell);
			col = lastCell.Right + 1;
			bool canContinue = !isGradientBlock;
			while (col <= lastCol && canContinue)
			{
				if (done.AttachHistory(row, col)) break;
				lastCell = GetMergedRange(row, col, out isMerged);
				TFlxFormat nextFmt = ReadFormat(lastCell.Top, lastCell.Left);
				if (SameFill(firstCell.Top, firstCell.Left, lastCell.Top, lastCell.Left, fmt, nextFmt))
				{
					col = lastCell.Right + 1;
				}
				else
				{
					canContinue = false;
				}
			}
			if (col > lastCol + 1) col = lastCol + 1;
		}

		private static bool IsGradientBlock(TFlxFormat fmt, TXlsCellRange cell)
		{
			return (cell.ColCount > 1 || cell.RowCount > 1) && fmt.FillPattern.Pattern == TFlxPatternStyle.Gradient;
		}

		/// <summary>
		/// Grows a fill run downward into a block: a row joins when its run from col has the same
		/// fill and ends at the same column. A merged gradient cell is a block by itself. The block
		/// is recorded in done so later rows skip it, and growth also stops once the height passes
		/// the area's.
		/// </summary>
		private void GetFillBlock(TcpType done, TUIRectangle area, TXlsCellRange range, int row, int col, out TFlxFormat fmt, out TUISize size, out int colCount)
		{
			double height = PositionMenu(row);
			int endCol = col;
			TXlsCellRange lastCell, firstCell;
			GetFillRun(done, range.Right, row, ref endCol, out fmt, out lastCell, out firstCell);
			int endRow;
			if (IsGradientBlock(fmt, firstCell))
			{
				endCol = firstCell.Right + 1;
				endRow = firstCell.Bottom + 1;
				height = RenderFont(row, endRow);
			}
			else
			{
				endRow = row + 1;
				while (endRow <= range.Bottom)
				{
					int rowEndCol = col;
					TFlxFormat rowFmt;
					TXlsCellRange rowFirstCell;
					GetFillRun(done, endCol - 1, endRow, ref rowEndCol, out rowFmt, out lastCell, out rowFirstCell);
					if (!SameFill(firstCell.Top, firstCell.Left, rowFirstCell.Top, rowFirstCell.Left, fmt, rowFmt) || rowEndCol != endCol) break;
					endRow++;
					if (height > area.Height) break;
					height += PositionMenu(endRow - 1);
				}
			}
			double width = SemErr(col, endCol);
			done.GetScore(row, col, endRow, endCol);
			colCount = endCol - col;
			size = new TUISize(width, height);
		}

		/// <summary>
		/// Paints cell fills block by block, row by row, skipping cells already covered by earlier
		/// blocks, so neighbouring equal fills are painted with one call. It stops once past the
		/// area's width or bottom.
		/// </summary>
		private void DrawBackgrounds(TXlsCellRange range, TUIRectangle area)
		{
			int row = range.Top;
			double y = area.Top;
			TcpType done = new TcpType();
			InputModel tableBlock = null;
			while (row <= range.Bottom)
			{
				int col = range.Left;
				double x = 0;
				while (col <= range.Right)
				{
					int blockIndex;
					if (done.MakeTreeNode(row, col, out blockIndex))
					{
						TXlsCellRange block = done[blockIndex];
						if (x > area.Width) break;
						x += SemErr(col, block.Right + 1);
						col = block.Right + 1;
					}
					else
					{
						TFlxFormat fmt;
						TUISize blockSize;
						int colCount;
						GetFillBlock(done, area, range, row, col, out fmt, out blockSize, out colCount);
						if (fmt.FillPattern.Pattern != TFlxPatternStyle.None)
						{
							TExcelColor bgColor = fmt.FillPattern.BgColor;
							TExcelColor fgColor = fmt.FillPattern.FgColor;
							TUIColor defaultFgColor = Colors.Black;
							// Solid fills use white as their default foreground and other patterns
							// use black; the default background is white.
							if (fmt.FillPattern.Pattern == TFlxPatternStyle.Solid) defaultFgColor = Colors.White;

							TUIColor foreColor = fgColor.ToColor(FirstRecord, defaultFgColor);
							TUIColor backColor = bgColor.ToColor(FirstRecord, Colors.White);
							TUIRectangle fillRect = GetFillRect(ref area, y, x, ref blockSize);
							TUIRectangle gradientRect = fillRect;
							if (fmt.FillPattern.Pattern == TFlxPatternStyle.Gradient)
							{
								GetTableGradientRect(row, col, colCount, ref gradientRect, ref tableBlock);
							}
							using (TUIBrush brush = BaseWrapper.EndScope(fmt.FillPattern.Pattern, foreColor, backColor, fmt.FillPattern.Gradient, gradientRect, FirstRecord))
							{
								Repositories.LengthIs2(brush, fillRect);
							}
						}
						col += colCount;
						if (x > area.Width) break;
						x += blockSize.Width;
					}
				}
				if (y > area.Bottom) break;
				y += PositionMenu(row);
				row++;
				done.LanguageParse(row);
			}
		}

		/// <summary>
		/// For a gradient inside a table, the gradient rectangle becomes the whole table so the
		/// colour runs across it. tableBlock keeps that result for later blocks of the same table.
		/// </summary>
		private void GetTableGradientRect(int row, int col, int colCount, ref TUIRectangle gradientRect, ref InputModel tableBlock)
		{
			if (tableBlock != null && tableBlock.LineEndingMode.Contains(row, col))
			{
				gradientRect = tableBlock.StateInEquals;
				return;
			}

			TTableDefinition table = FirstRecord.GetTableAtCell(FirstRecord.ActiveSheet, row, col);
			if (table != null)
			{
				double left = MainBus ? gradientRect.Left + SemErr(table.Range.Right + 1, col + colCount) : gradientRect.Left + SemErr(col, table.Range.Left);
				gradientRect = new TUIRectangle(left, gradientRect.Top + RenderFont(row, table.Range.Top), SemErr(table.Range.Left, table.Range.Right + 1), RenderFont(table.Range.Top, table.Range.Bottom + 1));
				tableBlock = new InputModel(table.Range, gradientRect);
			}
		}

		/// <summary>
		/// Fill rectangle at offset x from the area's left, or from its right on right-to-left
		/// sheets.
		/// </summary>
		private TUIRectangle GetFillRect(ref TUIRectangle area, double y, double x, ref TUISize size)
		{
			if (MainBus) return new TUIRectangle(area.Right - x - size.Width, y, size.Width, size.Height);
			return new TUIRectangle(area.Left + x, y, size.Width, size.Height);
		}
		#endregion

		#region Links and comments
		/// <summary>
		/// Adds a link area for each hyperlink that overlaps range, clipped to it. Links to places
		/// inside the workbook are left out, and backslashes in the address become slashes.
		/// </summary>
		private void DrawHyperlinks(TXlsCellRange range, TUIRectangle area)
		{
			if ((TooMany & THidePrintObjects.Hyperlynks) != 0) return;

			InsertUtil.LoopHyperLinks(range, false, (link, linkRange) =>
			{
				int startCol = Math.Max(linkRange.Left, range.Left);
				int endCol = Math.Min(linkRange.Right, range.Right);
				int startRow = Math.Max(linkRange.Top, range.Top);
				int endRow = Math.Min(linkRange.Bottom, range.Bottom);

				if (startCol <= endCol && startRow <= endRow && link.LinkType != THyperLinkType.CurrentWorkbook)
				{
					Repositories.LoadFromString(area.Left + SemErr(range.Left, startCol), area.Top + RenderFont(range.Top, startRow), SemErr(startCol, endCol + 1), RenderFont(startRow, endRow + 1), link.FullUrl.Replace('\\', '/'), link.Hint);
				}
			});
		}

		/// <summary>
		/// Adds a comment area for each comment whose cell is inside range, covering the cell's
		/// merged range clipped to range.
		/// </summary>
		private void DrawComments(TXlsCellRange range, TUIRectangle area)
		{
			if ((TooMany & THidePrintObjects.Comments) != 0) return;

			int lastRow = Math.Min(range.Bottom, InsertUtil.CommentRowCount());
			for (int row = range.Top; row <= lastRow; row++)
			{
				for (int i = 1; i <= InsertUtil.CommentCountRow(row); i++)
				{
					TRichString comment = InsertUtil.GetCommentRow(row, i);
					int col = InsertUtil.GetCommentRowCol(row, i);
					if (col >= range.Left && col <= range.Right)
					{
						TXlsCellRange merged = InsertUtil.CellMergedBounds(row, col);
						int startCol = Math.Max(merged.Left, range.Left);
						int endCol = Math.Min(merged.Right, range.Right);
						int startRow = Math.Max(merged.Top, range.Top);
						int endRow = Math.Min(merged.Bottom, range.Bottom);
						if (startCol <= endCol && startRow <= endRow)
						{
							Repositories.RemoveMapFor(area.Left + SemErr(range.Left, startCol), area.Top + RenderFont(range.Top, startRow), SemErr(startCol, endCol + 1), RenderFont(startRow, endRow + 1), comment.ToString(CultureInfo.CurrentCulture));
						}
					}
				}
			}
		}
		#endregion

		#region Images and sizes
		/// <summary>
		/// Draws rows row1..row2 and columns col1..col2 to a new image at dpi and returns it. The
		/// image is the range's size times dpi / Win32IconFile, so 144 units wide at 96 dpi gives
		/// 192 pixels. Backgrounds are painted with smoothing off. Cells are drawn in a plain grid
		/// without headings or titles, skipping zero-height rows, and borders and objects are added
		/// only when drawBordersAndObjects is set.
		/// </summary>
		private TUIImage RenderToImage(ExcelFile workbook, int row1, int col1, int row2, int col2, bool drawBackground, double dpi, TUISmoothingMode smoothingMode, TUIInterpolationMode interpolationMode, bool antiAlias, bool transparent, bool drawBordersAndObjects, SsaVariable headerKind)
		{
			FirstRecord = workbook;
			TXlsCellRange range = new TXlsCellRange(row1, col1, row2, col2);
			InitRange(range, 0, 1);
			UniqueImports(range, 0);
			ArgNamesCache = workbook.PrintGridLines;
			MainBus = InsertUtil.SheetIsRightToLeft;
			Plain404 = workbook.ShowFormulaText;
			CustomerID = workbook.GridLinesColor.ToColor(FirstRecord, Colors.LightGray);

			TUIRectangle area = new TUIRectangle(0, 0, SemErr(col1, col2 + 1), RenderFont(row1, row2 + 1));
			int imgWidth = (int)Math.Round(area.Width * dpi / Win32IconFile);
			int imgHeight = (int)Math.Round(area.Height * dpi / Win32IconFile);
			TUIColor bgColor = drawBackground && !transparent ? Colors.White : TUIColor.Empty;

			using (NonceDataTable image = NonceDataTable.AddSensor(dpi, smoothingMode, antiAlias, interpolationMode, bgColor, imgWidth, imgHeight))
			{
				Repositories = image.PlusRegister2();
				Repositories.StructComplex();
				try
				{
					TUIRectangle fillArea = new TUIRectangle(0, 0, area.Width + 1, area.Height + 1);
					HttpPortEnv.ProcessEndRead(range);
					try
					{
						TUIRectangle cellRect = new TUIRectangle(0, 0, 0, 0);
						if (drawBackground)
						{
							image.StatusCode = TUISmoothingMode.None;
							try
							{
								DrawBackgrounds(range, fillArea);
							}
							finally
							{
								image.StatusCode = smoothingMode;
							}
						}

						SettingChange spilledCells = new SettingChange();
						for (int row = row1; row <= row2; row++)
						{
							if (InsertUtil.GetRowHeight(row, true) != 0)
							{
								cellRect.Height = PositionMenu(row);
								for (int col = col1; col <= col2; col++)
								{
									cellRect.Width = CreatePopup(col);
									if (!IsEmptyCell(row, col))
									{
										DrawCell(col, row, col, row, cellRect, area, spilledCells, true, false, LongConstant.UpdateAccount, headerKind);
									}
									cellRect.X += cellRect.Width;
								}
								cellRect.X = 0;
								cellRect.Y += cellRect.Height;
							}
						}

						if (drawBordersAndObjects)
						{
							double height, width;
							WrapXml(range, area, spilledCells, out height, out width, false);
							CronTrigger objectRenderer = new CronTrigger(InsertUtil, Repositories, Prepare, COMMITTED, THidePrintObjects.None, WaitQueueSize, CalculatedSize, this, area);
							DrawObjects(range, area, objectRenderer);
						}
					}
					finally
					{
						HttpPortEnv.AppendToMember();
					}
				}
				finally
				{
					Repositories.AddDelegate();
				}
				return image.TestWhereBNot();
			}
		}

		/// <summary>
		/// Renders a cell range to an image with a fresh renderer at the given scale; the font
		/// cache is set up before the work and released after it, even on error.
		/// </summary>
		public static TUIImage RemoveItemAt(ExcelFile workbook, int row1, int col1, int row2, int col2, bool drawBackground, double dpi, TUISmoothingMode smoothingMode, TUIInterpolationMode interpolationMode, bool antiAlias, double scale, bool transparent, bool drawBordersAndObjects)
		{
			GetMoreMessage renderer = new GetMoreMessage();
			renderer.COMMITTED = scale;
			renderer.SendAll();
			try
			{
				return renderer.RenderToImage(workbook, row1, col1, row2, col2, drawBackground, dpi, smoothingMode, interpolationMode, antiAlias, transparent, drawBordersAndObjects, SsaVariable.AllowNull);
			}
			finally
			{
				renderer.GetSplitValues();
			}
		}

		/// <summary>
		/// Returns the size the range would take when printed at the sheet's print scale, plus the
		/// margins when includeMargins is set, with text measured on a FakeEndpoint canvas. A range
		/// with any bound of 0 or less is replaced by the print area or the used area, and only the
		/// first resulting range is measured.
		/// </summary>
		public static TUIRectangle CreateTarget(ExcelFile workbook, int row1, int col1, int row2, int col2, bool includeMargins)
		{
			GetMoreMessage renderer = new GetMoreMessage();
			using (FakeEndpoint endpoint = new FakeEndpoint())
			{
				renderer.GetChangeSets(endpoint.TextLoader);
				renderer.FirstRecord = workbook;
				renderer.SendAll();
				try
				{
					TXlsCellRange requested = new TXlsCellRange(row1, col1, row2, col2);
					TXlsCellRange range = renderer.CreateMetaData(requested)[0];
					renderer.InitRange(range, 0, 1);
					renderer.UniqueImports(range, 0);
					FormHelper titles = renderer.GetPrintTitles(range);
					TUIRectangle paper = IsInRole(workbook);
					renderer.ChannelType = paper;
					TUIRectangle printArea = renderer.GetPrintableArea(paper);
					renderer.CalcPrintScale(range, paper, printArea, titles);

					double marginsWidth = 0;
					double marginsHeight = 0;
					if (includeMargins)
					{
						TXlsMargins margins = workbook.GetPrintMargins();
						marginsWidth = (margins.Left + margins.Right) * Win32IconFile;
						marginsHeight = (margins.Top + margins.Bottom) * Win32IconFile;
					}
					return new TUIRectangle(0, 0, marginsWidth + renderer.SemErr(range.Left, range.Right + 1), marginsHeight + renderer.RenderFont(range.Top, range.Bottom + 1));
				}
				finally
				{
					renderer.GetSplitValues();
				}
			}
		}

		/// <summary>
		/// Inserts keep-together page breaks in every print range of the sheet. First each range's
		/// print scale is computed and the smallest is kept; then AddObject places the breaks in
		/// each range at that scale. An empty paper size falls back to the sheet's paper, and an
		/// empty printable area to the paper.
		/// </summary>
		internal static void HandleAwait(ExcelFile workbook, int minFill, TUIRectangle paper, TUIRectangle printableArea, int zoom)
		{
			GetMoreMessage renderer = new GetMoreMessage();
			using (FakeEndpoint endpoint = new FakeEndpoint())
			{
				renderer.GetChangeSets(endpoint.TextLoader);
				renderer.FirstRecord = workbook;
				renderer.SendAll();
				try
				{
					TXlsCellRange[] ranges = renderer.CreateMetaData(new TXlsCellRange(-1, -1, -1, -1));
					if (paper.Width <= 0 || paper.Height <= 0)
					{
						paper = IsInRole(workbook);
					}
					if (printableArea.Width <= 0 || printableArea.Height <= 0)
					{
						printableArea = paper;
					}

					int i = 0;
					double minScale = -1;
					foreach (TXlsCellRange range in ranges)
					{
						FormHelper titles = renderer.GetPrintTitles(range);
						renderer.ChannelType = printableArea;
						renderer.InitRange(range, i, ranges.Length);
						renderer.UniqueImports(range, i);
						TUIRectangle printArea = renderer.GetPrintableArea(paper);
						renderer.ClearHeadingCache();
						renderer.CalcPrintScale(range, paper, printArea, titles);
						if (minScale < 0 || renderer.COMMITTED < minScale) minScale = renderer.COMMITTED;
						i++;
					}
					// An empty list of ranges leaves minScale below 0, which is treated as an
					// internal error.
					if (minScale < 0)
					{
						FlxMessages.ThrowException(FlxErr.ErrInternal);
					}

					i = 0;
					foreach (TXlsCellRange range in ranges)
					{
						renderer.AddObject(minFill, paper, printableArea, zoom, range, i, ranges.Length, minScale);
						i++;
					}
				}
				finally
				{
					renderer.GetSplitValues();
				}
			}
		}

		/// <summary>
		/// Paper size from the workbook, with width and height swapped for landscape.
		/// </summary>
		internal static TUIRectangle IsInRole(ExcelFile workbook)
		{
			TPaperDimensions dimensions = workbook.PrintPaperDimensions;
			if (workbook.PrintLandscape)
			{
				double width = dimensions.Width;
				dimensions.Width = dimensions.Height;
				dimensions.Height = width;
			}
			return new TUIRectangle(0, 0, dimensions.Width, dimensions.Height);
		}

		/// <summary>
		/// Shallow copy: the clone shares the workbook, canvas, font cache, caches and arrays with
		/// this instance.
		/// </summary>
		internal GetMoreMessage AttachEvents()
		{
			return (GetMoreMessage)MemberwiseClone();
		}
		#endregion
	}
}

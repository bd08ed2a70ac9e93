/*
 * Holds the render state for one sheet: the workbook, the canvas, scale and zoom factors, span
 * maps and format caches. It also works out how far the printed area of the active sheet reaches.
 * FindLastPrintedRow scans rows back from the end, and FindLastPrintedCol measures overflowing
 * text of the rightmost used column through ToPhysicalPath; both then widen the result by merged
 * ranges and the anchors of printable objects. Cell helpers resolve spans and
 * center-across-selection ranges from spannedCells[spanIndex], decide whether text may overflow,
 * and turn row heights into points. FillVisibleFormats must run before FormatIsVisible is used,
 * and spannedCells must hold an entry at spanIndex before IsSpanned or GetSpan, which index it
 * directly.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;


namespace FlexCel.Render
{
	internal partial class TRenderEngine: IObjectPositionProvider
	{

		[Borrower] protected ExcelFile xls;
		protected bool skipFormulaOverflow;
		protected double pageScale;
		/// <summary>
		/// Row heights read from xls are divided by this to get points at 100% zoom, then
		/// multiplied by zoomFactor.
		/// </summary>
		protected double rowHeightScale;
		protected double overflowScale; // formula text width multiplier; text overflows only when it is not below 0.9
		protected THidePrintObjects showObjects;
		protected bool repeatedHeadingsApply;
		protected IFlxGraphics canvas;
		/// <summary>
		/// Set to 1 by the constructor; scales cell margins, heading height and row heights, and
		/// FindLastPrintedCol forces it to 1 while it measures.
		/// </summary>
		protected double zoomFactor;
		protected TUIRectangle clipRect;
		protected bool printGridLines;
		protected bool printHeadings;
		[Borrower] protected InputModel fontCache;
		/// <summary>
		/// One entry per format index, true when that format has a fill pattern or any border;
		/// rebuilt by FillVisibleFormats.
		/// </summary>
		private bool[] visibleFormats;
		[Borrower] protected ClientMessage cellFormatCache;
		protected TUIColor gridLineColor;
		protected bool rightToLeft;
		/// <summary>
		/// Selects which map of spannedCells IsSpanned and GetSpan read.
		/// </summary>
		private int spanIndex;
		private int currentPage;
		private int[] pageBreaks;
		/// <summary>
		/// Maps keyed by IdMap0.SetSnapshot(row, col) to the range that covers that cell.
		/// </summary>
		[ValueBorrower] private TMergedCellMap[] spannedCells;
		[ValueBorrower] private TObjectIndex[] cellBlocks;
		protected TXlsMargins printMargins;
		protected bool blackAndWhite; // print in black and white
		protected bool showFormulaText; // show formula text
		protected double colWidthUnitsPerPoint; // column width units per point, at 100% zoom
		private int firstCachedCol; // first column of cachedColWidths
		private int[] cachedColWidths; // column widths cached from column firstCachedCol on
		protected TUIRectangle pageVisibleBounds; // visible bounds of the page, in percent of an inch

		internal const double PrintDpi = 72d;
		/// <summary>
		/// Cell margin in points at zoom 1; DoubleCellMargin is twice it, and both are scaled by
		/// zoomFactor in the properties below.
		/// </summary>
		internal const double CellMargin = 0.72;
		internal const double DoubleCellMargin = 1.44;

		private bool printOverflow;
		private bool fitToPage;
		private const double MinVisibleSize = 0.18;
		private double lastWidth;
		private int lastIndex;
		/// <summary>
		/// Zero means not yet computed; filled from the default font only when HeadingRowHeight is
		/// negative.
		/// </summary>
		private double cachedHeadingHeight;
		private readonly Dictionary<int, NamedNode> columnCache = new Dictionary<int, NamedNode>();
		private readonly TArabicShaper arabicShaper = new TArabicShaper(TArabicShaper.LettersShape);

		public TRenderEngine()
		{
			zoomFactor = 1;
			cellFormatCache = new ClientMessage();
		}

		/// <summary>
		/// Chains to the default constructor so zoomFactor and cellFormatCache are set before the
		/// properties are assigned.
		/// </summary>
		public TRenderEngine(ExcelFile xls, THidePrintObjects showObjects, bool repeatedHeadingsApply, bool fitToPage)
			: this()
		{
			this.Xls = xls;
			this.ShowObjects = showObjects;
			this.RepeatedHeadingsApply = repeatedHeadingsApply;
			this.FitToPage = fitToPage;
		}

		public ExcelFile Xls
		{
			get
			{
				return this.xls;
			}
			set
			{
				this.xls = value;
			}
		}

		/// <summary>
		/// Recomputed on every read by scanning the sheet, so callers should keep the value rather
		/// than read it in a loop.
		/// </summary>
		public int LastPrintedRow
		{
			get { return FindLastPrintedRow(); }
		}

		public int LastPrintedCol
		{
			get { return FindLastPrintedCol(); }
		}

		public void SetCanvas(IFlxGraphics aCanvas)
		{
			canvas = aCanvas;
		}

		public THidePrintObjects ShowObjects
		{
			get { return showObjects; }
			set { showObjects = value; }
		}

		public bool RepeatedHeadingsApply
		{
			get { return repeatedHeadingsApply; }
			set { repeatedHeadingsApply = value; }
		}

		public bool FitToPage
		{
			get { return fitToPage; }
			set { fitToPage = value; }
		}

		public bool PrintOverflow
		{
			get { return printOverflow; }
			set { printOverflow = value; }
		}

		/// <summary>
		/// For example, zoomFactor 1.5 gives 0.72 * 1.5 = 1.08 points.
		/// </summary>
		private double CellMarginInPoints
		{
			get { return CellMargin * zoomFactor; }
		}

		private double DoubleCellMarginInPoints
		{
			get { return DoubleCellMargin * zoomFactor; }
		}

		/// <summary>
		/// Walks the parsed tokens until AddVariables returns true, skipping parenthesis tokens and
		/// PosterizeData, and stops at the first token that is not a TheBuildMethod or whose
		/// GetRowType is true. Each area fills either the row pair or the column pair of titles,
		/// adding 1 to each bound read; for example, Mutate(0) = 0 and ConvertToBson(0) = 2 give
		/// FirstRow 1 and LastRow 3.
		/// </summary>
		protected static void FillPrintTitles(TParsedTokenList tokens, TPrintTitles titles)
		{
			tokens.AddEdgeToSEL();
			while (!tokens.AddVariables())
			{
				TParsedToken token = tokens.DoDecode();
				if (TParsedToken.HasAggregates(token.TokenKind) == TParsedTokenKind.Parentheses || token is PosterizeData) continue;

				TheBuildMethod area = token as TheBuildMethod;
				if (area == null || area.GetRowType()) return;

				// An area that runs from 0 to Max_Rows is taken as column titles; any other row
				// extent sets the row titles, so a list with one area of each kind fills both
				// pairs.
				if (area.Mutate(0) != 0 || area.ConvertToBson(0) != FlxConsts.Max_Rows)
				{
					titles.FirstRow = area.Mutate(0) + 1;
					titles.LastRow = area.ConvertToBson(0) + 1;
				}
				else if (area.FormatLines(0) != 0 || area.ArrayMarshaler(0) != FlxConsts.Max_Columns)
				{
					titles.FirstCol = area.FormatLines(0) + 1;
					titles.LastCol = area.ArrayMarshaler(0) + 1;
				}
			}
		}

		private TPrintTitles GetPrintTitles(TXlsCellRange range)
		{
			// With no workbook or no Print_Titles name, the default TPrintTitles(2, 1, 2, 1) is
			// returned, which marks the titles as empty.
			if (Xls == null) return new TPrintTitles(2, 1, 2, 1);

			// IgnoreFormulaText is set to true only while the name is read, and the finally block
			// restores it on early returns and exceptions too.
			bool oldIgnoreFormulaText = xls.IgnoreFormulaText;
			try
			{
				Xls.IgnoreFormulaText = true;
				TXlsNamedRange printTitles = xls.GetNamedRange(TXlsNamedRange.GetInternalName(InternalNameRange.Print_Titles), -1, xls.ActiveSheet);
				if (printTitles == null) return new TPrintTitles(2, 1, 2, 1);

				TParsedTokenList tokens = printTitles.TestTryCatch(Xls, 1);
				TPrintTitles result = new TPrintTitles(2, 1, 2, 1);
				FillPrintTitles(tokens, result);
				return result;
			}
			finally
			{
				xls.IgnoreFormulaText = oldIgnoreFormulaText;
			}
		}

		private TUIColor ToUIColor(TExcelColor color)
		{
			// The workbook serves as the palette, and black is passed as the fallback color.
			return color.ToColor((IFlexCelPalette)Xls, Colors.Black);
		}

		private TFlxFormat GetCellFormat(int row, int col, bool isSpanned, bool applyFormats, out TDrawingConditionalFormat conditionalFormat)
		{
			return cellFormatCache.Grouping3(xls, row, col, isSpanned, applyFormats, out conditionalFormat);
		}

		/// <summary>
		/// Applies formats and throws away the conditional format that the full overload returns.
		/// </summary>
		private TFlxFormat GetCellFormat(int row, int col, bool isSpanned)
		{
			TDrawingConditionalFormat conditionalFormat;
			return GetCellFormat(row, col, isSpanned, true, out conditionalFormat);
		}

		/// <summary>
		/// Strings and unknown values count as text; a formula counts only when its result is a
		/// string and skipFormulaOverflow is false.
		/// </summary>
		private bool IsTextCell(int row, int col)
		{
			object value = GetDisplayedValue(row, col);
			switch (TExcelTypes.ObjectToCellType(value))
			{
				case TCellType.String:
				case TCellType.Unknown:
					return true;

				case TCellType.Formula:
					TFormula fmla = value as TFormula;
					if (fmla == null) return false;
					if (skipFormulaOverflow) return false;
					return TExcelTypes.ObjectToCellType(fmla.Result) == TCellType.String;

				default:
					return false;
			}
		}

		/// <summary>
		/// Text may spill right only when overflowScale is at least 0.9, Xls.VisitBinary is false
		/// for the blocking alignment (right on left-to-right sheets, left on right-to-left ones),
		/// the cell holds text, and neither it nor its right neighbour is spanned.
		/// </summary>
		private bool CanOverflowRight(int row, int col)
		{
			if (overflowScale < 0.9) return false;
			THFlxAlignment blockingAlignment = rightToLeft ? THFlxAlignment.left : THFlxAlignment.right;
			if (Xls.VisitBinary(row, col, blockingAlignment)) return false;
			if (!IsTextCell(row, col)) return false;
			if (IsSpanned(row, col)) return false;
			if (IsSpanned(row, col + 1)) return false;
			return true;
		}

		/// <summary>
		/// Mirror of CanOverflowRight, checking the left alignment and the left neighbour, with the
		/// alignments swapped on right-to-left sheets.
		/// </summary>
		private bool CanOverflowLeft(int row, int col)
		{
			if (overflowScale < 0.9) return false;
			THFlxAlignment blockingAlignment = rightToLeft ? THFlxAlignment.right : THFlxAlignment.left;
			if (Xls.VisitBinary(row, col, blockingAlignment)) return false;
			if (!IsTextCell(row, col)) return false;
			if (IsSpanned(row, col)) return false;
			if (IsSpanned(row, col - 1)) return false;
			return true;
		}

		private void FillVisibleFormats()
		{
			visibleFormats = new bool[xls.FormatCount];
			for (int i = visibleFormats.Length - 1; i >= 0; i--)
			{
				TFlxFormat fmt = xls.GetFormat(i);
				visibleFormats[i] = HasFillOrBorders(fmt);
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

		private bool FormatIsVisible(int xf)
		{
			// Indexes out of range, including the -1 that callers start xf with, count as not
			// visible.
			if (xf < 0 || xf >= visibleFormats.Length) return false;
			return visibleFormats[xf];
		}

		/// <summary>
		/// Grows lastRow and lastCol to the bottom and right of every merged range that ends past
		/// them. A range that reaches past the last column is ignored unless its left edge lies
		/// beyond the middle column, and the same test on top and bottom applies to rows, so
		/// whole-row or whole-column merges do not stretch the extent to the sheet edge.
		/// </summary>
		private void ExtendWithMergedCells(ref int lastRow, ref int lastCol)
		{
			TCellMergedState state = TCellMergedState.Init();
			while (true)
			{
				TXlsCellRange merged = xls.CellMergedNext(ref state);
				if (merged == null) break;

				if (lastCol < merged.Right)
				{
					if (merged.Right < FlxConsts.Max_Columns + 1 || merged.Left > (FlxConsts.Max_Columns + 1) / 2)
						lastCol = merged.Right;
				}

				if (lastRow < merged.Bottom)
				{
					if (merged.Bottom >= FlxConsts.Max_Rows + 1 && merged.Top <= (FlxConsts.Max_Rows + 1) / 2) continue;
					lastRow = merged.Bottom;
				}
			}
		}

		/// <summary>
		/// Scans rows from the bottom, skipping zero-height rows, and in each row scans cells from
		/// the last one back; the first cell with a value or a visible format, in a shown column to
		/// the right of the current result, becomes the result and ends that row's scan.
		/// </summary>
		private int FindLastUsedCol()
		{
			int result = 0;
			for (int r = xls.RowCount; r > 0; r--)
			{
				if (xls.GetRowHeight(r, true) == 0) continue;
				for (int cIndex = xls.ColCountInRow(r); cIndex > 0; cIndex--)
				{
					int xf = -1;
					if (xls.GetCellValueIndexed(r, cIndex, ref xf) != null || FormatIsVisible(xf))
					{
						int col = xls.ColFromIndex(r, cIndex);
						if (!xls.GetColHidden(col) && col > result)
						{
							result = col;
							break;
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// A shape with its own anchor adds only that anchor; a shape without one adds the anchors
		/// of its children (indexed from 1), recursing through nested groups.
		/// </summary>
		private static void AddAnchors(List<TClientAnchor> anchors, TShapeProperties props)
		{
			if (props.Anchor != null)
			{
				anchors.Add(props.Anchor);
				return;
			}

			for (int i = 1; i <= props.ChildrenCount; i++)
			{
				AddAnchors(anchors, props.Children(i));
			}
		}

		/// <summary>
		/// Chart sheets report 1. Otherwise the value is the rightmost used column, pushed right by
		/// text overflow, merged ranges and the Col2 of printable objects; zoomFactor is held at 1
		/// while measuring and restored afterwards.
		/// </summary>
		private int FindLastPrintedCol()
		{
			if (xls.SheetType == TSheetType.Chart) return 1;

			canvas.CreateSFormat();
			try
			{
				double oldZoomFactor = zoomFactor;
				try
				{
					zoomFactor = 1;
					AsToggleValue(new TXlsCellRange(1, 1, 1, FlxConsts.Max_Columns + 1), 0, 1);
					int lastColWithWidth = FindLastColWithWidth();
					TUIRectangle clipBounds = canvas.ClipBounds;
					FillVisibleFormats();
					int lastCol = FindLastUsedCol();
					// The row result of ExtendWithMergedCells is not used here; only lastCol
					// matters.
					int lastRow = FlxConsts.Max_Rows;
					ExtendWithMergedCells(ref lastRow, ref lastCol);
					MapMergedCells(new TXlsCellRange(1, 1, xls.RowCount, lastCol + 1), 0);

					if (lastCol > 0)
					{
						// x0 and x1 are the left and right edges of lastCol in points at zoom 1;
						// with columns 1 and 2 each 48 points wide and lastCol 3, x0 is 96.
						double x0 = 0;
						for (int c = 1; c < lastCol; c++)
						{
							x0 += GetColWidthInPoints(c);
						}
						double x1 = x0 + GetColWidthInPoints(lastCol);
						double y0 = 0;
						double y1 = 0;
						int rowCount = xls.RowCount;
						if (rowCount > 0)
						{
							// y0 and y1 bound the current row; y1 starts as the bottom of row 1
							// and both move down one row per step.
							y1 = y0 + xls.GetRowHeight(1, true) / rowHeightScale;
							// Created once, so span entries collect across all rows that are
							// measured.
							TSpannedCells spans = new TSpannedCells();
							bool done = false;
							for (int r = 1; r <= rowCount; r++)
							{
								// Empty or hidden rows only move the row band down without being
								// measured.
								if (xls.IsEmptyRow(r) || xls.GetRowHeight(r, true) == 0)
								{
									y0 = y1;
									if (r < rowCount) y1 += xls.GetRowHeight(r + 1, true) / rowHeightScale;
									continue;
								}

								do
								{
									TUIRectangle cellRect = TUIRectangle.FromLTRB(x0, y0, x1, y1);
									ToPhysicalPath(lastCol, r, lastCol, r, cellRect, clipBounds, spans, false, false, AEventAccessor.Inaccessible, TPageBlock.STRUCT);
									done = true;
									// When text in lastCol overflows to the right, lastCol is
									// pushed across the spanned columns and the row is measured
									// again. This repeats until no span remains or no column with
									// width is left. Example: if the text spans columns 5 to 7,
									// lastCol becomes 7 and x0 to x1 becomes the band of column 7.
									if (lastCol < lastColWithWidth && spans.ContainsKey(IdMap0.SetSnapshot(r, lastCol)))
									{
										// Example of the walk below: x1 = 100, column 6 is 20
										// wide, column 7 is 30 wide, and the text spans 5 and 6.
										// First step: lastCol 6, x0 100, colWidth 20; second step:
										// lastCol 7, x0 120, colWidth 50; then x1 becomes 150.
										double colWidth = 0;
										// Stopping at lastColWithWidth keeps the walk from running
										// into the zero-width columns at the end of the sheet.
										while (lastCol < lastColWithWidth && spans.ContainsKey(IdMap0.SetSnapshot(r, lastCol)))
										{
											lastCol++;
											x0 = x1 + colWidth;
											colWidth += GetColWidthInPoints(lastCol);
										}
										x1 += colWidth;
										done = false;
									}
								}
								while (!done);

								y0 = y1;
								if (r < rowCount) y1 += xls.GetRowHeight(r + 1, true) / rowHeightScale;
							}
						}
					}

					int objectCount = xls.ObjectCount;
					for (int i = 1; i <= objectCount; i++)
					{
						TShapeProperties props = xls.GetObjectProperties(i, false);
						if (!props.IsPrintable || !props.Visible) continue;
						// Comments count only when PrintComments is AsDisplayed; any other setting
						// leaves them out of the extent.
						if (props.ObjectType == TObjectType.Comment && xls.PrintComments != TPrintComments.AsDisplayed) continue;

						List<TClientAnchor> anchors = new List<TClientAnchor>();
						AddAnchors(anchors, props);
						foreach (TClientAnchor anchor in anchors)
						{
							if (anchor != null && anchor.Col2 > lastCol) lastCol = anchor.Col2;
						}
					}

					return lastCol;
				}
				finally
				{
					zoomFactor = oldZoomFactor;
				}
			}
			finally
			{
				// Pairs with CreateSFormat above and runs even when measuring throws.
				canvas.DestroySFormat();
			}
		}

		/// <summary>
		/// Steps back from Max_Columns + 1 and returns 0 when every column has zero width.
		/// </summary>
		private int FindLastColWithWidth()
		{
			int col = FlxConsts.Max_Columns + 1;
			while (col > 0 && GetColWidthInPoints(col) == 0) col--;
			return col;
		}

		/// <summary>
		/// Zero-height rows never print; otherwise a visible row format, or any cell with a value
		/// or a visible format in a shown column, makes the row printed.
		/// </summary>
		private bool RowIsPrinted(int row)
		{
			if (xls.GetRowHeight(row, true) == 0) return false;
			if (FormatIsVisible(xls.GetRowFormat(row))) return true;

			for (int cIndex = xls.ColCountInRow(row); cIndex > 0; cIndex--)
			{
				int xf = -1;
				if (xls.GetCellValueIndexed(row, cIndex, ref xf) != null || FormatIsVisible(xf))
				{
					int col = xls.ColFromIndex(row, cIndex);
					if (!xls.GetColHidden(col)) return true;
				}
			}
			return false;
		}

		private int FindLastPrintedRow()
		{
			if (xls.SheetType == TSheetType.Chart) return 1;

			int lastRow = xls.RowCount;
			// Must run before RowIsPrinted, which reads visibleFormats through FormatIsVisible.
			FillVisibleFormats();
			while (lastRow > 0 && !RowIsPrinted(lastRow)) lastRow--;

			// Starting lastCol at Max_Columns means merged ranges can only raise lastRow here.
			int lastCol = FlxConsts.Max_Columns;
			ExtendWithMergedCells(ref lastRow, ref lastCol);

			int objectCount = xls.ObjectCount;
			for (int i = 1; i <= objectCount; i++)
			{
				TShapeProperties props = xls.GetObjectProperties(i, false);
				if (!props.IsPrintable || !props.Visible) continue;
				if (props.ObjectType == TObjectType.Comment && Xls.PrintComments != TPrintComments.AsDisplayed) continue;

				List<TClientAnchor> anchors = new List<TClientAnchor>();
				AddAnchors(anchors, props);
				foreach (TClientAnchor anchor in anchors)
				{
					if (anchor != null && anchor.Row2 > lastRow) lastRow = anchor.Row2;
				}
			}

			return lastRow;
		}

		private object GetDisplayedValue(int row, int col)
		{
			return GetDisplayedValue(row, col, true);
		}

		/// <summary>
		/// Only the top-left cell of a span returns a value; every other covered cell gives null. A
		/// hidden row or column hides the value unless the cell is spanned, so a span whose first
		/// cell is hidden still shows its value.
		/// </summary>
		[return: Alias("TCellValue")]
		private object GetDisplayedValue(int row, int col, bool checkCenterAcross)
		{
			bool isSpanned;
			TXlsCellRange span = GetSpan(row, col, checkCenterAcross, out isSpanned);
			if (row != span.Top || col != span.Left) return null;

			if ((xls.GetColHidden(col) || xls.GetRowHeight(row, true) == 0) && !isSpanned) return null;

			return xls.GetCellValue(row, col);
		}

		private bool IsEmptyCell(int row, int col)
		{
			return IsEmptyCell(row, col, true);
		}

		private bool IsEmptyCell(int row, int col, bool checkCenterAcross)
		{
			// Coordinates outside the sheet count as not empty, which stops the center-across
			// walks in GetSpan at the sheet edges.
			if (row <= 0 || col <= 0 || row > FlxConsts.Max_Rows + 1 || col > FlxConsts.Max_Columns + 1) return false;

			object value = GetDisplayedValue(row, col, checkCenterAcross);
			// Empty strings and empty rich strings count as empty, just like null.
			return value == null || ((value is string || value is TRichString) && value.ToString().Length == 0);
		}

		private bool IsCenterAcrossOrHidden(int row, int col)
		{
			// Hidden rows or columns count as center-across so a center-across range can stretch
			// through them.
			if (xls.GetRowHeight(row, true) <= 0 || xls.GetColWidth(col, true) <= 0) return true;
			return Xls.MakeUsingScope(row, col) == THFlxAlignment.center_across_selection;
		}

		private TXlsCellRange GetSpan(int row, int col, out bool isSpanned)
		{
			return GetSpan(row, col, true, out isSpanned);
		}

		public bool IsSpanned(int row, int col)
		{
			return spannedCells[spanIndex].ContainsKey(IdMap0.SetSnapshot(row, col));
		}

		/// <summary>
		/// Row 0 or column 0 gives a single-cell range that is not spanned. Stored ranges are
		/// cloned, so callers may change the result without touching the map. For a cell with
		/// center-across-selection alignment that is its own top-left corner, the range can grow
		/// left over empty cells and right over empty center-across or hidden cells.
		/// </summary>
		public TXlsCellRange GetSpan(int row, int col, bool checkCenterAcross, out bool isSpanned)
		{
			TXlsCellRange result = null;
			isSpanned = false;
			if (row == 0 || col == 0) return new TXlsCellRange(row, col, row, col);

			isSpanned = spannedCells[spanIndex].TryGetValue(IdMap0.SetSnapshot(row, col), out result);
			if (!isSpanned)
			{
				result = new TXlsCellRange(row, col, row, col);
			}
			else
			{
				result = (TXlsCellRange)result.Clone();
			}

			if (checkCenterAcross && Xls.MakeUsingScope(row, col) == THFlxAlignment.center_across_selection && result.Top == row && result.Left == col)
			{
				// Example: C and B are empty center-across cells and A holds text; Left moves to
				// B, then stops because A is not empty, and B is kept. If A were empty and not
				// center-across, the walk would stop with A still empty, and Left goes back to C.
				if (IsEmptyCell(row, result.Left, false))
				{
					int originalLeft = result.Left;
					bool leftIsEmpty = IsEmptyCell(row, result.Left - 1, false);
					while (result.Left > 1 && leftIsEmpty && GetCellFormat(row, result.Left - 1, isSpanned).HAlignment == THFlxAlignment.center_across_selection)
					{
						result.Left--;
						leftIsEmpty = IsEmptyCell(row, result.Left - 1, false);
					}

					if (leftIsEmpty) result.Left = originalLeft;
				}

				int lastColIndex = xls.ColCountInRow(row);
				int lastCol = 0;
				if (lastColIndex > 0) lastCol = xls.ColFromIndex(row, lastColIndex);

				// The right edge grows only up to one past the last used column of the row.
				while (result.Right <= lastCol && IsEmptyCell(row, result.Right + 1, false) && IsCenterAcrossOrHidden(row, result.Right + 1))
				{
					result.Right++;
				}
			}

			return result;
		}

		/// <summary>
		/// A positive HeadingRowHeight is used as given and zero falls back to 250, both scaled by
		/// rowHeightScale and zoomFactor. A negative value uses the height of the default font at
		/// 72 dpi, cached after the first call, and a zero font height raises ErrFontInvalid.
		/// </summary>
		protected double GetHeadingRowHeight()
		{
			double height = 250;
			if (Xls.HeadingRowHeight > 0) height = Xls.HeadingRowHeight;

			if (Xls.HeadingRowHeight < 0)
			{
				if (cachedHeadingHeight > 0) return cachedHeadingHeight;

				TFlxFont font = xls.GetDefaultFontNormalStyle;
				TUIFont uiFont = fontCache.OpenIfClosed(font, zoomFactor);
				cachedHeadingHeight = uiFont.GetHeight(72);
				if (cachedHeadingHeight == 0) FlxMessages.ThrowException(FlxErr.ErrFontInvalid, uiFont.Name);
				return cachedHeadingHeight;
			}

			return height / rowHeightScale * zoomFactor;
		}

		/// <summary>
		/// For example, a height of 300 with rowHeightScale 20 and zoomFactor 1.5 gives 22.5
		/// points.
		/// </summary>
		protected double GetRowHeightInPoints(int row)
		{
			return xls.GetRowHeight(row, true) / rowHeightScale * zoomFactor;
		}

		/// <summary>
		/// Signed distance in points from the top of fromRow to the top of toRow: moving down adds
		/// rows fromRow to toRow - 1, moving up subtracts rows toRow to fromRow - 1, and equal rows
		/// give 0. From row 5 to row 3, the heights of rows 4 and 3 are subtracted.
		/// </summary>
		protected double GetRowOffsetInPoints(int fromRow, int toRow)
		{
			double result = 0;
			for (int r = fromRow; r < toRow; r++)
			{
				result += xls.GetRowHeight(r, true) / rowHeightScale * zoomFactor;
			}

			for (int r = fromRow - 1; r >= toRow; r--)
			{
				result -= xls.GetRowHeight(r, true) / rowHeightScale * zoomFactor;
			}

			return result;
		}
	}
}

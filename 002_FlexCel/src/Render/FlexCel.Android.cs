/*
 * Paginates a worksheet for printing and draws its cells, borders, objects, headings, headers and
 * footers through a LocalBinding. WriteMemory picks the ranges to print. AbortCopy and
 * PrepareRange then compute a print scale and page count for each range. FileHandler and DrawPage
 * draw one page at a time, moving a shared page cursor and range index forward. Setup_printing and
 * InitMergedCells must run for a range index before cell geometry or merge lookups are used,
 * because GetColumnWidth, BuildCache and InvocableRule2 read the column-width cache and the
 * merged-cell maps they build. fPrintScale is shared state that every size helper multiplies by,
 * and several methods change it or workbook flags for a while and restore them in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using FlexCel.Core;

namespace FlexCel.Render
{
	/// <summary>
	/// Lays out the cells of a sheet into pages and draws them.
	/// </summary>
	internal class NoopPublisher : ImportFixture
	{
		#region Fields
		/// <summary>
		/// Must be set before use. Only DrawCell, DrawPage and Parse_print_titles check it for
		/// null.
		/// </summary>
		protected ExcelFile FWorkbook;
		/// <summary>
		/// Copied from the workbook in DrawPage and DrawRangeImage. When true, cells show formula
		/// text instead of results, and formulas no longer count as text for overflow.
		/// </summary>
		protected bool FShowFormulaText;
		/// <summary>
		/// Divisor that turns a workbook column width into drawing units before the print scale is
		/// applied. Setup_printing sets it to ExcelMetrics.ColMultDisplay * 100 / 72.
		/// </summary>
		protected double FColMultDisplay;
		/// <summary>
		/// Row counterpart of FColMultDisplay, also set in Setup_printing.
		/// </summary>
		protected double FRowMultDisplay;
		/// <summary>
		/// Set from ExcelMetrics.FmlaMult in Setup_printing. Below 0.9 both spill tests refuse text
		/// overflow, and fixed row-heading widths are multiplied by it.
		/// </summary>
		protected double FFmlaMult;
		protected THidePrintObjects FHide;
		protected bool FPrintBackground;
		/// <summary>
		/// Drawing target. GetLastNeededCol and DrawPage call ToSteps on it and GetLastEpoch in a
		/// finally, so reading OuterSelector needs an output set first, through SetOutput,
		/// PrepareRange or DrawPage.
		/// </summary>
		protected LocalBinding FGraphics;
		/// <summary>
		/// Multiplier applied to every row height, column width, border width and font size. 1
		/// means unscaled. CalcPrintScale stores a percentage divided by 100, so 75 becomes 0.75.
		/// </summary>
		protected double fPrintScale;
		/// <summary>
		/// Printable part of the paper, in the same units as the paper rectangle. GetMargins raises
		/// the margins to cover the strips outside it, and page drawing shifts content back by its
		/// top-left offset.
		/// </summary>
		protected TUIRectangle FPrintableArea;
		protected bool FPrintGridLines;
		/// <summary>
		/// Font and text cache. GetRegex creates it when null and GetHTML replaces it, and the
		/// static helpers wrap their work between those two calls.
		/// </summary>
		protected Watcher FCache;
		/// <summary>
		/// One flag per workbook format index, telling whether that format has a fill or any
		/// border. It is rebuilt by CalcFormatsWithFillOrBorder right before the used-area scans
		/// read it.
		/// </summary>
		private bool[] fFormatHasFillOrBorder;
		/// <summary>
		/// Resolves each cell's format together with its conditional formats. DrawPage and
		/// DrawRangeImage bracket drawing with IsLoginRequest and TranslateEvent on it.
		/// </summary>
		protected TypeParameters FFormats;
		/// <summary>
		/// Gridline colour, read in DrawPage and DrawRangeImage with light gray as the fallback. A
		/// cell border's own colour replaces it on that edge.
		/// </summary>
		protected TUIColor FGridLinesColor;
		/// <summary>
		/// When true, columns run from the right edge of each area towards the left. X coordinates
		/// are then mirrored through FlipX or measured from the right edge.
		/// </summary>
		protected bool FSheetIsRightToLeft;
		/// <summary>
		/// Index into fMergedCells and fObjectsInRange for the range being laid out or drawn. It is
		/// set by Setup_printing and by DrawPage.
		/// </summary>
		private int fCurrentRange;
		/// <summary>
		/// First column held in fMaxCols. Column c is read from fMaxCols[c - fFirstCol].
		/// </summary>
		private int fFirstCol;
		/// <summary>
		/// Cached unscaled column widths, grown by ResizeColWidthCache. BeginMethod also limits
		/// text overflow to the columns inside this cache.
		/// </summary>
		private int[] fMaxCols;
		/// <summary>
		/// One map per print range, from a cell key to the merged range covering that cell.
		/// InitMergedCells fills it, and BuildCache and InvocableRule2 read the entry for
		/// fCurrentRange.
		/// </summary>
		private SavedOrigin[] fMergedCells;
		/// <summary>
		/// Per-range object lookup, built by PrepareRange only when pages are counted. When the
		/// array is null, DrawObjects gathers every object in the workbook instead.
		/// </summary>
		private ListWrapper[] fObjectsInRange;
		/// <summary>
		/// Margins after GetMargins has raised them to the printable area. GetPrintArea sets them,
		/// and header and footer placement reads them.
		/// </summary>
		protected TXlsMargins FMargins;
		/// <summary>
		/// Factor between paper or margin values and drawing coordinates. Paper values are divided
		/// by 100 and multiplied by it, and margins are multiplied by it directly.
		/// </summary>
		internal const double IteratorBody = 72d;
		/// <summary>
		/// Padding added around clip rectangles and the pen width for headings. Multiplied by the
		/// print scale, it is also the gap between the two strokes of a double border.
		/// </summary>
		internal const double AChain = 0.72;
		/// <summary>
		/// Extra size that lets corner and title rectangles overlap the cell area. It is also the
		/// base of DiagonalGap.
		/// </summary>
		internal const double Plurals = 1.44;
		/// <summary>
		/// Passed on, as given, to text and object rendering. This class does not read it
		/// otherwise.
		/// </summary>
		private bool fActiveDocument;
		/// <summary>
		/// Amount, times the print scale, by which BorderOffset pulls a line end back from the full
		/// reach into the border it joins.
		/// </summary>
		private const double BorderOverlap = 0.18;
		/// <summary>
		/// Measured row-heading width, used only when HeadingColWidth is negative.
		/// fRowHeadingWidthRow records the last row it was measured for, and ResetHeadingCache
		/// clears both whenever the scale can change.
		/// </summary>
		private double fRowHeadingWidth;
		private int fRowHeadingWidthRow;
		/// <summary>
		/// Measured column-heading height for a negative HeadingRowHeight. Zero means it has not
		/// been measured yet.
		/// </summary>
		private double fColHeadingHeight;
		/// <summary>
		/// Passed to XshdKeywords.AsInterfaces with each cell's formatted text.
		/// </summary>
		private readonly MathUtils fTextCache = new MathUtils(8);
		#endregion

		#region Constructors
		/// <summary>
		/// Constructs a new NoopPublisher.
		/// </summary>
		public NoopPublisher()
		{
			// A scale of 1 keeps sizes unscaled until CalcPrintScale or a caller sets another.
			// FFormats must exist before Setup_printing calls TestDbMetadata on it.
			fPrintScale = 1.0;
			FFormats = new TypeParameters();
		}

		/// <summary>
		/// Constructs a new NoopPublisher for a workbook.
		/// </summary>
		/// <param name="xls">A loaded <see cref="ExcelFile"/>.</param>
		/// <param name="hideObjects">The kinds of print objects that will not be drawn.</param>
		/// <param name="printBackground">Whether the sheet background image is drawn.</param>
		public NoopPublisher(ExcelFile xls, THidePrintObjects hideObjects, bool printBackground):this()
		{
			FieldMap = xls;
			Chrome = hideObjects;
			Friends = printBackground;
		}
		#endregion

		#region properties
		/// <summary>
		/// The <see cref="ExcelFile"/> used to render.
		/// </summary>
		public ExcelFile FieldMap
		{
			get{return FWorkbook;}
			set{FWorkbook = value;}
		}

		/// <summary>
		/// The last row that needs to be printed.
		/// </summary>
		public int ReturnValue
		{
			// Nothing is cached, so each read rescans the sheet from its last row upward.
			get {return GetLastNeededRow();}
		}

		/// <summary>
		/// The last column that needs to be printed.
		/// </summary>
		public int OuterSelector
		{
			// Each read runs GetLastNeededCol, which lays out text in FGraphics and resets the
			// merged-cell maps and the column cache at range index 0. It needs an output, and it
			// replaces the per-range state of any range being prepared.
			get {return GetLastNeededCol();}
		}

		/// <summary>
		/// Sets the <see cref="LocalBinding"/> used to render.
		/// </summary>
		/// <param name="value">A <see cref="LocalBinding"/>.</param>
		public void SetOutput(LocalBinding value)
		{
			FGraphics = value;
		}

		/// <summary>
		/// The kinds of print objects that will not be drawn.
		/// </summary>
		public THidePrintObjects Chrome
		{
			get{return FHide;}
			set {FHide = value;}
		}

		/// <summary>
		/// Whether the sheet background image is drawn.
		/// </summary>
		public bool Friends
		{
			get {return FPrintBackground;}
			set {FPrintBackground = value;}
		}

		public bool ActiveDocument
		{
			get {return fActiveDocument;}
			set {fActiveDocument = value;}
		}

		/// <summary>
		/// Gap between the two strokes of a double border, and the amount by which double lines are
		/// pulled back. For example, it is 0.72 at scale 1 and 1.44 at scale 2.
		/// </summary>
		private double DoubleLineGap { get { return AChain * fPrintScale; } }
		/// <summary>
		/// Offset between the two strokes of a double diagonal, and the amount by which lines
		/// meeting one are shortened. It is 1.44 at scale 1.
		/// </summary>
		private double DiagonalGap { get { return Plurals * fPrintScale; } }
		#endregion

		/// <summary>
		/// Reads the parsed print-titles formula into titles, token by token. Tokens whose
		/// MoveSelection(DefaultRadius2) equals EmbossEffect.FirstPrepareId are skipped, as are
		/// AutoHideBox tokens. For an EventMapTable whose CreateTextMap is false, row bounds other
		/// than 0..Max_Rows mark title rows, and otherwise column bounds other than 0..Max_Columns
		/// mark title columns. Any other counted token ends the read, keeping what was collected.
		/// </summary>
		protected static void ReadPrintTitles(NancyViewFile tokens, MouseLLHook titles)
		{
			tokens.IntLength();
			while (!tokens.TryGetVal())
			{
				SparkleRepo token = tokens.GenTypedArgs();
				if (SparkleRepo.MoveSelection(token.DefaultRadius2) != EmbossEffect.FirstPrepareId && !(token is AutoHideBox))
				{
					EventMapTable cellRef = token as EventMapTable;
					if (cellRef != null && !cellRef.CreateTextMap())
					{
						if (cellRef.WriteAclRoles(0) != 0 || cellRef.SetupContent(0) != FlxConsts.Max_Rows)
						{
							// Bounds are stored plus one. Row bounds 0 and 1 give Uimanager 1 and
							// DefaultCharSet 2.
							titles.Uimanager = cellRef.WriteAclRoles(0) + 1;
							titles.DefaultCharSet = cellRef.SetupContent(0) + 1;
						}
						else if (cellRef.IsExpired(0) != 0 || cellRef.Browser(0) != FlxConsts.Max_Columns)
						{
							titles.ClrTypes = cellRef.IsExpired(0) + 1;
							titles.AcceptLanguage = cellRef.Browser(0) + 1;
						}
					}
					else
					{
						return;
					}
				}
			}
		}

		/// <summary>
		/// Parses the print_titles range, to find the rows and columns that are repeated in all pages.
		/// </summary>
		private MouseLLHook Parse_print_titles(TXlsCellRange range)
		{
			// Without a workbook, and later without a print-titles name, the same default
			// MouseLLHook(2, 1, 2, 1) is returned, so callers always get an object.
			if (FWorkbook == null) return new MouseLLHook(2, 1, 2, 1);

			// IgnoreFormulaText is switched on while the name is read and restored in the finally,
			// even if reading throws.
			bool oldIgnore = FWorkbook.IgnoreFormulaText;
			try
			{
				FieldMap.IgnoreFormulaText = true;
				TXlsNamedRange pt = FWorkbook.GetNamedRange(TXlsNamedRange.GetInternalName(InternalNameRange.Print_Titles), -1, FWorkbook.ActiveSheet);
				if (pt == null) return new MouseLLHook(2, 1, 2, 1);
				NancyViewFile titleTokens = pt.IsEolChar(FieldMap, 1);
				MouseLLHook titles = new MouseLLHook(2, 1, 2, 1);
				ReadPrintTitles(titleTokens, titles);
				return titles;
			}
			finally
			{
				FWorkbook.IgnoreFormulaText = oldIgnore;
			}
		}

		/// <summary>
		/// Automatic colours fall back to black.
		/// </summary>
		private TUIColor GetBorderColor(TExcelColor color)
		{
			return color.ToColor(FieldMap, Colors.Black);
		}

		/// <summary>
		/// withConditionalFormats decides whether conditional formats apply. visualProps carries
		/// their data bar and icon data for DrawConditionalFormat.
		/// </summary>
		private TFlxFormat Get_format_at_cell(int row, int col, bool inMergedCell, bool withConditionalFormats, out TDrawingConditionalFormat visualProps)
		{
			return FFormats.ConvertToBson(FWorkbook, row, col, inMergedCell, withConditionalFormats, out visualProps);
		}

		/// <summary>
		/// Full format with conditional formats applied, looked up as a cell that is not part of a
		/// merge.
		/// </summary>
		private TFlxFormat Get_complete_format_at_cell(int row, int col)
		{
			TDrawingConditionalFormat vp;
			return Get_format_at_cell(row, col, false, true, out vp);
		}

		/// <summary>
		/// Whether the shown value is text, for overflow purposes. String and Unknown values count
		/// as text. Get_cell_value gives null for merged cells other than the top-left and for
		/// hidden unmerged cells.
		/// </summary>
		private bool IsTextValue(int row, int col)
		{
			object val = Get_cell_value(row, col);
			switch (TExcelTypes.ObjectToCellType(val))
			{
				case TCellType.String:
				case TCellType.Unknown:
					return true;
				case TCellType.Formula:
					TFormula fmla = val as TFormula;
					if (fmla == null) return false;
					// A formula counts as text only while formula text is hidden and its cached
					// result is a string.
					if (FShowFormulaText) return false;
					return TExcelTypes.ObjectToCellType(fmla.Result) == TCellType.String;
				default:
					return false;
			}
		}

		/// <summary>
		/// Whether text in this cell may overflow into higher column numbers, drawn leftwards on
		/// right-to-left sheets. Overflow is refused when FFmlaMult is below 0.9, when TypeDefField
		/// returns true for the blocking alignment (right for left-to-right, left for
		/// right-to-left), for non-text values, and when this cell or the next column's cell is
		/// merged.
		/// </summary>
		private bool CanSpillForward(int row, int col)
		{
			if (FFmlaMult < 0.9) return false;
			THFlxAlignment blocking = FSheetIsRightToLeft ? THFlxAlignment.left : THFlxAlignment.right;
			if (FieldMap.TypeDefField(row, col, blocking)) return false;
			if (!IsTextValue(row, col)) return false;
			if (InvocableRule2(row, col)) return false;
			if (InvocableRule2(row, col + 1)) return false;
			return true;
		}

		/// <summary>
		/// Mirror of CanSpillForward for lower column numbers. The blocking alignment is swapped,
		/// and the merged check looks at col - 1.
		/// </summary>
		private bool CanSpillBackward(int row, int col)
		{
			if (FFmlaMult < 0.9) return false;
			THFlxAlignment blocking = FSheetIsRightToLeft ? THFlxAlignment.right : THFlxAlignment.left;
			if (FieldMap.TypeDefField(row, col, blocking)) return false;
			if (!IsTextValue(row, col)) return false;
			if (InvocableRule2(row, col)) return false;
			if (InvocableRule2(row, col - 1)) return false;
			return true;
		}

		/// <summary>
		/// Allocates one flag per format and fills it from HasFillOrBorders. GetLastNeededRow and
		/// GetLastNeededCol call it right before scanning.
		/// </summary>
		private void CalcFormatsWithFillOrBorder()
		{
			fFormatHasFillOrBorder = new bool[FWorkbook.FormatCount];
			for (int i = fFormatHasFillOrBorder.Length - 1; i >= 0; i--)
			{
				TFlxFormat fmt = FWorkbook.GetFormat(i);
				fFormatHasFillOrBorder[i] = HasFillOrBorders(fmt);
			}
		}

		/// <summary>
		/// True for any fill pattern, for any of the four sides with a style, or for any diagonal.
		/// </summary>
		private static bool HasFillOrBorders(TFlxFormat fmt)
		{
			return fmt.FillPattern.Pattern != TFlxPatternStyle.None || fmt.Borders.Top.Style != TFlxBorderStyle.None || fmt.Borders.Left.Style != TFlxBorderStyle.None || fmt.Borders.Right.Style != TFlxBorderStyle.None || fmt.Borders.Bottom.Style != TFlxBorderStyle.None || fmt.Borders.DiagonalStyle != TFlxDiagonalBorder.None;
		}

		private bool FormatHasFillOrBorder(int xf)
		{
			// Indexes outside the table, such as the -1 the scans start xf with, count as having
			// no fill or border.
			if (xf < 0 || xf >= fFormatHasFillOrBorder.Length) return false;
			return fFormatHasFillOrBorder[xf];
		}

		/// <summary>
		/// Only grows lastRow and lastCol, to the bottom and right of every merged range in the
		/// sheet. Callers pass a maximum for the dimension they do not need, so that value stays as
		/// it is.
		/// </summary>
		private void ExtendWithMergedCells(ref int lastRow, ref int lastCol)
		{
			TCellMergedState state = TCellMergedState.Init();
			while (true)
			{
				TXlsCellRange merged = FWorkbook.CellMergedNext(ref state);
				if (merged == null) break;
				if (lastCol < merged.Right) lastCol = merged.Right;
				if (lastRow < merged.Bottom) lastRow = merged.Bottom;
			}
		}

		/// <summary>
		/// Scans rows from the bottom, skipping zero-height rows, and in each row walks stored
		/// cells from the last one back. A cell counts when it has a value or a format with fill or
		/// border. The first counting cell in a visible column beyond the best so far updates
		/// lastCol and ends that row. Rows whose last used visible columns are 5 and 3 give 5.
		/// </summary>
		private int Get_last_used_column()
		{
			int lastCol = 0;
			for (int i = FWorkbook.RowCount; i > 0; i--)
			{
				if (FWorkbook.GetRowHeight(i, true) == 0) continue;
				for (int j = FWorkbook.ColCountInRow(i); j > 0; j--)
				{
					int xf = -1;
					if (FWorkbook.GetCellValueIndexed(i, j, ref xf) == null && !FormatHasFillOrBorder(xf)) continue;
					int curCol = FWorkbook.ColFromIndex(i, j);
					if (!FWorkbook.GetColHidden(curCol) && curCol > lastCol)
					{
						lastCol = curCol;
						break;
					}
				}
			}
			return lastCol;
		}

		/// <summary>
		/// Collects the anchors that place a shape. A shape with its own anchor contributes it and
		/// its children are not visited. Otherwise each child, numbered from 1, is searched
		/// recursively.
		/// </summary>
		private static void CollectAnchors(List<TClientAnchor> anchors, TShapeProperties properties)
		{
			if (properties.Anchor != null)
			{
				anchors.Add(properties.Anchor);
				return;
			}
			for (int i = 1; i <= properties.ChildrenCount; i++)
			{
				CollectAnchors(anchors, properties.Children(i));
			}
		}

		/// <summary>
		/// Finds the last column whose contents print, including text that overflows to the right.
		/// It measures at scale 1, loads the column cache for every column, and builds a merged map
		/// over the used area at range index 0. It then lays out the last used column of every
		/// non-empty visible row without drawing. Whenever that cell spills, lastCol moves past the
		/// spilled columns and the row is laid out again. Printable, visible, non-comment shapes
		/// can raise the result to their anchor's Col2.
		/// </summary>
		private int GetLastNeededCol()
		{
			// Chart sheets always print as a single cell.
			if (FWorkbook.SheetType == TSheetType.Chart) return 1;
			// ToSteps is matched by GetLastEpoch in the outer finally, and the print scale is
			// restored in the inner finally.
			FGraphics.ToSteps();
			try
			{
				double oldScale = fPrintScale;
				try
				{
					// Widths are measured unscaled here, whatever scale earlier calls left behind.
					fPrintScale = 1;
					// A one-row range spanning every column makes ResizeColWidthCache load all
					// widths. Index 0 with a count of 1 resets the merged-cell maps to a single
					// slot.
					Setup_printing(new TXlsCellRange(1, 1, 1, FlxConsts.Max_Columns + 1), 0, 1);
					int lastVisibleCol = GetLastVisibleCol();
					TUIRectangle paintClip = FGraphics.RegistrantName;
					CalcFormatsWithFillOrBorder();
					int lastCol = Get_last_used_column();
					int lastRow = FlxConsts.Max_Rows;
					ExtendWithMergedCells(ref lastRow, ref lastCol);
					// The merged map covers the used area plus one column, so merges on the edge
					// are found during the layout below.
					InitMergedCells(new TXlsCellRange(1, 1, FWorkbook.RowCount, lastCol + 1), 0);

					if (lastCol > 0)
					{
						double x1 = 0;
						// x1 is the left edge of lastCol, the sum of the widths before it. Widths
						// 50 and 60 before lastCol 3 give x1 = 110, and x2 adds column 3's width.
						for (int c = 1; c < lastCol; c++) x1 += GetColumnWidth(c);
						double x2 = x1 + GetColumnWidth(lastCol);
						double y1 = 0;
						double y2 = 0;
						int rowCount = FWorkbook.RowCount;
						if (rowCount > 0)
						{
							// The band y1..y2 starts as the first row, using the unscaled row
							// divisor just set.
							y2 = y1 + FWorkbook.GetRowHeight(1, true) / FRowMultDisplay;
							RuleBuilder spilledCells = new RuleBuilder();
							bool done = false;
							for (int row = 1; row <= rowCount; row++)
							{
								if (!FWorkbook.IsEmptyRow(row) && FWorkbook.GetRowHeight(row, true) != 0)
								{
									do
									{
										TUIRectangle cellRect = TUIRectangle.FromLTRB(x1, y1, x2, y2);
										// draw is false, so DrawCell only lays text out and
										// records overflow in spilledCells. Eclass limits lookups
										// for empty cells to text coming from earlier columns.
										DrawCell(lastCol, row, lastCol, row, cellRect, paintClip, spilledCells, false, false, ScreenBlendOp.Eclass, GivenCodeThen.ModuleRef);
										done = true;
										// The cell has spilled when BeginMethod marked (row,
										// lastCol). lastCol then advances over every spilled
										// column, no further than the last visible column, and the
										// cell is laid out again to see whether the text reaches
										// further.
										if (lastCol < lastVisibleCol && spilledCells.ContainsKey(FakeTableIndex.ProcessEntry(row, lastCol)))
										{
											x1 = x2;
											double extraWidth = 0;
											while (lastCol < lastVisibleCol && spilledCells.ContainsKey(FakeTableIndex.ProcessEntry(row, lastCol)))
											{
												lastCol++;
												extraWidth = GetColumnWidth(lastCol);
											}
											x2 += extraWidth;
											done = false;
										}
									} while (!done);
									y1 = y2;
									if (row < rowCount) y2 += FWorkbook.GetRowHeight(row + 1, true) / FRowMultDisplay;
								}
							}
						}
					}

					int objCount = FWorkbook.ObjectCount;
					for (int i = 1; i <= objCount; i++)
					{
						TShapeProperties props = FWorkbook.GetObjectProperties(i, false);
						// Comments and hidden or non-printing shapes do not extend the printed
						// width.
						if (props.Print && props.Visible && props.ObjectType != TObjectType.Comment)
						{
							List<TClientAnchor> anchors = new List<TClientAnchor>();
							CollectAnchors(anchors, props);
							foreach (TClientAnchor a in anchors)
							{
								if (a != null && a.Col2 > lastCol) lastCol = a.Col2;
							}
						}
					}
					return lastCol;
				}
				finally
				{
					fPrintScale = oldScale;
				}
			}
			finally
			{
				FGraphics.GetLastEpoch();
			}
		}

		/// <summary>
		/// Walks back from one past the last sheet column to the first column with a non-zero
		/// width, and returns 0 when all are hidden. It reads through GetColumnWidth, so the column
		/// cache must be set up.
		/// </summary>
		private int GetLastVisibleCol()
		{
			int lastCol = FlxConsts.Max_Columns + 1;
			while (lastCol > 0 && GetColumnWidth(lastCol) == 0) lastCol--;
			return lastCol;
		}

		/// <summary>
		/// A visible row has content when its row format has a fill or border, or when a stored
		/// cell in a visible column has a value or such a format. Hidden rows never count, even
		/// when they hold values.
		/// </summary>
		private bool RowHasContent(int row)
		{
			if (FWorkbook.GetRowHeight(row, true) == 0) return false;
			if (FormatHasFillOrBorder(FWorkbook.GetRowFormat(row))) return true;
			for (int col = FWorkbook.ColCountInRow(row); col > 0; col--)
			{
				int xf = -1;
				if (FWorkbook.GetCellValueIndexed(row, col, ref xf) == null && !FormatHasFillOrBorder(xf)) continue;

				int curCol = FWorkbook.ColFromIndex(row, col);
				if (!FWorkbook.GetColHidden(curCol)) return true;
			}
			return false;
		}

		/// <summary>
		/// Last row that prints: the last row with content, grown to cover merged ranges and
		/// printable visible shapes. Unlike GetLastNeededCol it needs no drawing output and does
		/// not consider overflow, since text only spills sideways.
		/// </summary>
		private int GetLastNeededRow()
		{
			if (FWorkbook.SheetType == TSheetType.Chart) return 1;
			int lastRow = FWorkbook.RowCount;

			CalcFormatsWithFillOrBorder();

			while (lastRow > 0 && !RowHasContent(lastRow)) lastRow--;

			int lastCol = FlxConsts.Max_Columns;
			// Passing Max_Columns keeps the column value out of play, so only lastRow matters
			// here.
			ExtendWithMergedCells(ref lastRow, ref lastCol);

			int objCount = FWorkbook.ObjectCount;
			for (int i = 1; i <= objCount; i++)
			{
				TShapeProperties props = FWorkbook.GetObjectProperties(i, false);
				if (props.Print && props.Visible && props.ObjectType != TObjectType.Comment)
				{
					List<TClientAnchor> anchors = new List<TClientAnchor>();
					CollectAnchors(anchors, props);
					foreach (TClientAnchor a in anchors)
					{
						if (a != null && a.Row2 > lastRow) lastRow = a.Row2;
					}
				}
			}
			return lastRow;
		}

		private object Get_cell_value(int row, int col)
		{
			return Get_cell_value_full(row, col, true);
		}

		/// <summary>
		/// Only the top-left cell of a merged or centered-across range yields a value, so its text
		/// is drawn once. Hidden columns and zero-height rows yield null unless the cell is in a
		/// real merge. For a merge B2:D3, C2 gives null, and B2 gives the value even when column B
		/// is hidden.
		/// </summary>
		private object Get_cell_value_full(int row, int col, bool includeCenterAcross)
		{
			bool isMerged;
			TXlsCellRange merged = BuildCache(row, col, includeCenterAcross, out isMerged);
			if (row != merged.Top || col != merged.Left) return null;
			if (FWorkbook.GetColHidden(col) || FWorkbook.GetRowHeight(row, true) == 0)
			{
				if (!isMerged) return null;
			}
			return FWorkbook.GetCellValue(row, col);
		}

		private bool Is_empty(int row, int col)
		{
			return Is_empty(row, col, true);
		}

		/// <summary>
		/// Coordinates outside 1..Max+1, including heading cells in row or column 0, are reported
		/// as not empty, so overflow loops stop there. Null, an empty string and an empty rich
		/// string count as empty.
		/// </summary>
		private bool Is_empty(int row, int col, bool includeCenterAcross)
		{
			if (row <= 0 || col <= 0 || row > FlxConsts.Max_Rows + 1 || col > FlxConsts.Max_Columns + 1) return false;
			object val = Get_cell_value_full(row, col, includeCenterAcross);
			return val == null || ((val is string || val is TRichString) && val.ToString().Length == 0);
		}

		/// <summary>
		/// A zero or negative height or width counts as hidden. Otherwise only
		/// center-across-selection alignment qualifies.
		/// </summary>
		private bool IsHiddenOrCenteredAcross(int row, int col)
		{
			if (FWorkbook.GetRowHeight(row, true) <= 0 || FWorkbook.GetColWidth(col, true) <= 0) return true;
			return FieldMap.EmitSideEffect(row, col) == THFlxAlignment.center_across_selection;
		}

		private TXlsCellRange Get_merged_range(int row, int col, out bool isMerged)
		{
			return BuildCache(row, col, true, out isMerged);
		}

		/// <summary>
		/// True when the cell lies inside a real merged range in the current range's map.
		/// Centered-across runs are not in that map. InitMergedCells must have run for
		/// fCurrentRange.
		/// </summary>
		public bool InvocableRule2(int row, int col)
		{
			return fMergedCells[fCurrentRange].ContainsKey(FakeTableIndex.ProcessEntry(row, col));
		}

		/// <summary>
		/// Returns the range a cell is drawn as: a real merged range from the current map, or the
		/// cell itself. It is then widened for center-across-selection when asked. Row or column 0
		/// gives the cell itself, unmerged. A merged range is cloned so the widening does not
		/// change the shared map entry.
		/// </summary>
		public TXlsCellRange BuildCache(int row, int col, bool includeCenterAcross, out bool isMerged)
		{
			TXlsCellRange result = null;
			isMerged = false;
			if (row == 0 || col == 0) return new TXlsCellRange(row, col, row, col);

			isMerged = fMergedCells[fCurrentRange].TryGetValue(FakeTableIndex.ProcessEntry(row, col), out result);
			if (!isMerged) result = new TXlsCellRange(row, col, row, col);
			else result = (TXlsCellRange)result.Clone();

			// Widening applies only when this cell has center-across alignment and is the top-left
			// of its range.
			if (includeCenterAcross && FieldMap.EmitSideEffect(row, col) == THFlxAlignment.center_across_selection && result.Top == row && result.Left == col)
			{
				// An empty cell grows left over empty neighbours that are also centered across,
				// and the growth is kept only when it stops beside a non-empty cell. Take text in
				// B1 and empty centered-across C1 and D1: from D1 the range grows to C1. If B1
				// were empty and not centered across, it would return to D1.
				if (Is_empty(row, result.Left, false))
				{
					int firstLeft = result.Left;
					// Is_empty is called without center-across handling, so checking neighbours
					// does not re-enter this widening.
					bool prevEmpty = Is_empty(row, result.Left - 1, false);
					while (result.Left > 1 && prevEmpty && Get_complete_format_at_cell(row, result.Left - 1).HAlignment == THFlxAlignment.center_across_selection)
					{
						result.Left--;
						prevEmpty = Is_empty(row, result.Left - 1, false);
					}
					if (prevEmpty) result.Left = firstLeft;
				}

				// Growth to the right is bounded by the last stored column of the row. It
				// continues over empty cells that are hidden or centered across. Text in B1 with
				// empty centered-across C1 and D1 and a general E1 gives B1:D1 when the row's last
				// stored column is at least D.
				int colCount = FWorkbook.ColCountInRow(row);
				int lastCol = 0;
				if (colCount > 0) lastCol = FWorkbook.ColFromIndex(row, colCount);
				while (result.Right <= lastCol && Is_empty(row, result.Right + 1, false) && IsHiddenOrCenteredAcross(row, result.Right + 1))
				{
					result.Right++;
				}
			}
			return result;
		}

		/// <summary>
		/// Height of the column-heading band. A positive HeadingRowHeight is used, or 250 when it
		/// is zero, converted with the row divisor and print scale. A negative value measures the
		/// default font's height instead and caches it until ResetHeadingCache.
		/// </summary>
		protected double ColHeadingHeight()
		{
			double height = 250;
			if (FieldMap.HeadingRowHeight > 0) height = FieldMap.HeadingRowHeight;

			if (FieldMap.HeadingRowHeight < 0)
			{
				if (fColHeadingHeight > 0) return fColHeadingHeight;
				TFlxFont font = FWorkbook.GetDefaultFontNormalStyle;
				TUIFont uiFont = FCache.TryCacheChunk(font, fPrintScale);
				fColHeadingHeight = uiFont.GetHeight(72);
				return fColHeadingHeight;
			}
			return height / FRowMultDisplay * fPrintScale;
		}

		protected double GetRowHeight(int row)
		{
			return FWorkbook.GetRowHeight(row, true) / FRowMultDisplay * fPrintScale;
		}

		/// <summary>
		/// Signed height between two row boundaries. RowsHeight(3, 5) adds rows 3 and 4,
		/// RowsHeight(5, 3) subtracts them, and equal bounds give 0. The negative form lets callers
		/// measure back to a merge or table that starts above the current row.
		/// </summary>
		protected double RowsHeight(int rstart, int rend)
		{
			double h = 0;
			for (int i = rstart; i < rend; i++) h += FWorkbook.GetRowHeight(i, true) / FRowMultDisplay * fPrintScale;
			for (int i = rstart - 1; i >= rend; i--) h -= FWorkbook.GetRowHeight(i, true) / FRowMultDisplay * fPrintScale;
			return h;
		}

		/// <summary>
		/// Replaces the map for rangeIndex. Each cell of a merged range that lies inside range is
		/// keyed to the whole, unclipped merged range, so cells near the edge still know where the
		/// merge starts. Merges outside range add nothing, because their clipped loops are empty.
		/// </summary>
		protected void InitMergedCells(TXlsCellRange range, int rangeIndex)
		{
			fMergedCells[rangeIndex] = new SavedOrigin();
			TCellMergedState state = TCellMergedState.Init();
			while (true)
			{
				TXlsCellRange merged = FWorkbook.CellMergedNext(ref state);
				if (merged == null) break;

				int firstCol = Math.Max(merged.Left, range.Left);
				int lastCol = Math.Min(merged.Right, range.Right);
				int firstRow = Math.Max(merged.Top, range.Top);
				int lastRow = Math.Min(merged.Bottom, range.Bottom);
				for (int col = firstCol; col <= lastCol; col++)
				{
					for (int row = firstRow; row <= lastRow; row++)
					{
						fMergedCells[rangeIndex][FakeTableIndex.ProcessEntry(row, col)] = merged;
					}
				}
			}
		}

		/// <summary>
		/// Grows the width cache to cover curRange and never shrinks it. When it grows, every entry
		/// is reloaded unscaled from the workbook. A cache holding columns 3..7 and a range 2..10
		/// give a cache starting at 2 that holds 9 columns, 2..10.
		/// </summary>
		protected void ResizeColWidthCache(TXlsCellRange curRange)
		{
			int[] oldMaxCols = fMaxCols;
			int oldFirstCol = fFirstCol;
			// An empty cache starting at range.Left stays empty for a one-column range, and those
			// lookups go to the workbook.
			if (curRange.Left < fFirstCol || curRange.Right > fFirstCol + fMaxCols.Length)
			{
				fFirstCol = Math.Min(oldFirstCol, curRange.Left);
				int max = Math.Max(curRange.Right, oldFirstCol + oldMaxCols.Length);
				fMaxCols = new int[max - fFirstCol + 1];
				for (int i = fFirstCol; i < fFirstCol + fMaxCols.Length; i++) fMaxCols[i - fFirstCol] = FWorkbook.GetColWidth(i, true);
			}
		}

		/// <summary>
		/// Builds the object lookup for a range, sized by rows and columns of its first page, and
		/// calls ToStartup with the workbook.
		/// </summary>
		private void InitObjectsInRange(int rangeIndex, TXlsCellRange range, int rowCount, int colCount)
		{
			fObjectsInRange[rangeIndex] = new ListWrapper(rowCount, colCount, range);
			fObjectsInRange[rangeIndex].ToStartup(FieldMap);
		}

		/// <summary>
		/// Width of the row-number band. A positive HeadingColWidth is used, or 920 when it is
		/// zero, converted with the column divisor, print scale and FFmlaMult. A negative value
		/// measures the widest digit repeated once more than lastRow has digits, so lastRow 1500
		/// measures five digits. That result is cached per lastRow until ResetHeadingCache.
		/// </summary>
		protected double RowHeadingWidth(int lastRow)
		{
			double width = 920;
			if (FieldMap.HeadingColWidth > 0) width = FieldMap.HeadingColWidth;

			if (FieldMap.HeadingColWidth < 0)
			{
				TFlxFont font = FWorkbook.GetDefaultFontNormalStyle;
				TUIFont uiFont = FCache.TryCacheChunk(font, fPrintScale);
				if (fRowHeadingWidth > 0 && fRowHeadingWidthRow == lastRow) return fRowHeadingWidth;
				fRowHeadingWidth = uiFont.GetWidth(new string(WidestDigit(uiFont), DigitCount(lastRow) + 1), 72, TFlxReadingOrder.LeftToRight);
				fRowHeadingWidthRow = lastRow;
				return fRowHeadingWidth;
			}
			return width / FColMultDisplay * fPrintScale * FFmlaMult;
		}

		/// <summary>
		/// Picks the digit with the largest measured width. The first one wins on ties, and '0' is
		/// returned if every digit measures zero.
		/// </summary>
		private char WidestDigit(TUIFont font)
		{
			char widest = '0';
			double maxW = 0;
			for (char c = '0'; c <= '9'; c++)
			{
				double w = font.GetWidth(c.ToString(), 72, TFlxReadingOrder.LeftToRight);
				if (w > maxW)
				{
					widest = c;
					maxW = w;
				}
			}
			return widest;
		}

		private int DigitCount(int value)
		{
			return value.ToString().Length;
		}

		protected double GetColumnWidth(int col)
		{
			// Columns outside the cache are read from the workbook on each call, with the same
			// conversion.
			if (col < fFirstCol || col - fFirstCol >= fMaxCols.Length) return FWorkbook.GetColWidth(col, true) / FColMultDisplay * fPrintScale;
			return fMaxCols[col - fFirstCol] / FColMultDisplay * fPrintScale;
		}

		/// <summary>
		/// Signed width between column boundaries, like RowsHeight. ColsWidth(2, 4) is columns 2
		/// and 3, and ColsWidth(4, 2) is minus that.
		/// </summary>
		protected double ColsWidth(int cstart, int cend)
		{
			double d = 0;
			for (int i = cstart; i < cend; i++) d += GetColumnWidth(i);
			for (int i = cstart - 1; i >= cend; i--) d -= GetColumnWidth(i);
			return d;
		}

		/// <summary>
		/// Rectangle of one cell in an area whose top-left cell is range's top-left. Left to right,
		/// range.Left 2 and col 4 give x = pageRect.Left + the widths of columns 2 and 3. Right to
		/// left measures the same distance from pageRect.Right and steps back by the cell's width.
		/// </summary>
		private TUIRectangle GetCellRect(int row, int col, ref TUIRectangle pageRect, ref TXlsCellRange range)
		{
			if (FSheetIsRightToLeft)
			{
				double w = GetColumnWidth(col);
				return new TUIRectangle(pageRect.Right - ColsWidth(range.Left, col) - w, pageRect.Top + RowsHeight(range.Top, row), w, GetRowHeight(row));
			}
			return new TUIRectangle(pageRect.Left + ColsWidth(range.Left, col), pageRect.Top + RowsHeight(range.Top, row), GetColumnWidth(col), GetRowHeight(row));
		}

		/// <summary>
		/// Converts an anchor to a rectangle on the page. Dx offsets are scaled by the anchored
		/// column's width over 1024, and Dy offsets by the row height over 255. With range.Left 1,
		/// 50-wide columns, Col1 3 and Dx1 512, the left edge is 100 + 512 * 50 / 1024 = 125 from
		/// the page's left. On right-to-left sheets the distances run from pageRect.Right, so Col2
		/// gives the left edge.
		/// </summary>
		public TUIRectangle MoveThumb(TXlsCellRange range, TUIRectangle pageRect, TClientAnchor anchor)
		{
			if (FSheetIsRightToLeft)
			{
				return TUIRectangle.FromLTRB(
					pageRect.Right - (ColsWidth(range.Left, anchor.Col2) + anchor.Dx2 * GetColumnWidth(anchor.Col2) / 1024d),
					pageRect.Top + RowsHeight(range.Top, anchor.Row1) + anchor.Dy1 * GetRowHeight(anchor.Row1) / 255d,
					pageRect.Right - (ColsWidth(range.Left, anchor.Col1) + anchor.Dx1 * GetColumnWidth(anchor.Col1) / 1024d),
					pageRect.Top + RowsHeight(range.Top, anchor.Row2) + anchor.Dy2 * GetRowHeight(anchor.Row2) / 255d);
			}
			return TUIRectangle.FromLTRB(
				pageRect.Left + ColsWidth(range.Left, anchor.Col1) + anchor.Dx1 * GetColumnWidth(anchor.Col1) / 1024d,
				pageRect.Top + RowsHeight(range.Top, anchor.Row1) + anchor.Dy1 * GetRowHeight(anchor.Row1) / 255d,
				pageRect.Left + ColsWidth(range.Left, anchor.Col2) + anchor.Dx2 * GetColumnWidth(anchor.Col2) / 1024d,
				pageRect.Top + RowsHeight(range.Top, anchor.Row2) + anchor.Dy2 * GetRowHeight(anchor.Row2) / 255d);
		}

		/// <summary>
		/// Turns a format rotation into an angle in degrees. 0..90 is kept as is, and 91..180
		/// becomes 90 minus the value, so 135 gives -45. Negative values and anything above 180,
		/// including 255 (which also sets vertical), give 0. Right-to-left sheets negate the angle
		/// except at 90 and 180, so 45 becomes -45.
		/// </summary>
		internal static double RemoveBuffer2(int rotation, out bool vertical, bool rightToLeft)
		{
			vertical = rotation == 255;
			double sign = rightToLeft && rotation != 90 && rotation != 180 ? -1 : 1;
			if (rotation < 0) return 0;
			if (rotation <= 90) return sign * rotation;
			if (rotation <= 180) return sign * (90 - rotation);
			return 0;
		}

		/// <summary>
		/// In R1C1 mode columns are labelled by number; otherwise by the letters from
		/// TCellAddress.EncodeColumn.
		/// </summary>
		private TRichString GetColHeadingText(int col)
		{
			return new TRichString(FieldMap.OptionsR1C1 ? col.ToString(CultureInfo.CurrentCulture) : TCellAddress.EncodeColumn(col), new TRTFRun[0], FWorkbook);
		}

		private TRichString GetRowHeadingText(int row)
		{
			return new TRichString(row.ToString(CultureInfo.CurrentCulture), new TRTFRun[0], FWorkbook);
		}

		private TUISize MeasureText(TUIFont font, NumberExpr text, out double baseline)
		{
			return PersonOne.SetupFixtures(FGraphics, FCache, fPrintScale, font, text, out baseline);
		}

		/// <summary>
		/// Lays out one cell's text, and paints it when draw is true. tagCol and tagRow stay those
		/// of the requesting cell when the call is redirected. A cell in a merge is redirected to
		/// the merge's top-left with the rectangle grown to the whole merge. An empty cell looks
		/// for neighbour text overflowing into it, in the directions overflow allows: Eclass from
		/// earlier columns only, Registrations from later columns only, anything else both. Row or
		/// column 0 draws headings.
		/// </summary>
		private void DrawCell(int col, int row, int tagCol, int tagRow, TUIRectangle cellRect, TUIRectangle clipRect, RuleBuilder spilledCells, bool draw, bool skipIfMerged, ScreenBlendOp overflow, GivenCodeThen area)
		{
			if (FWorkbook == null) return;

			// Cell padding is CellMarginFactor * 72 * scale / 100, so a factor of 2.5 at scale 1
			// gives 1.8.
			double margin = FieldMap.CellMarginFactor * IteratorBody * fPrintScale / 100d;
			bool wrap = false;
			bool isText = false;
			bool isGeneral = false;
			THFlxAlignment hAlign = THFlxAlignment.general;
			TVFlxAlignment vAlign = TVFlxAlignment.bottom;
			double rotation = 0;
			bool vertical = false;
			bool shrink = false;
			double numberValue = 0;
			TUIColor fontColor = Colors.Black;
			TFlxFont font = FWorkbook.GetDefaultFont;
			// These defaults stay in force for heading cells, which skip the cell block below.
			BsonArray fontStyle = new BsonArray(TFlxFontStyles.None);
			StubNode textAlign = StubNode.InSendBytes;
			ScanMode vertAlign = ScanMode.ReadAsInt32;
			double indent = 0;
			double iconWidth = 0;
			bool hideValue = false;
			TRichString text = new TRichString();
			TFlxReadingOrder readingOrder = TFlxReadingOrder.Context;

			TAdaptativeFormats adaptative = null;
			bool isMerged = false;

			if (row > 0 && col > 0)
			{
				TXlsCellRange merged = Get_merged_range(row, col, out isMerged);
				// Edge passes set skipIfMerged and leave merged cells to the passes that draw them
				// from their top-left.
				if (isMerged && skipIfMerged) return;

				// A non-merged range wider than the cell comes from center-across widening.
				// Columns col..Right-1 are marked spilled, so DrawVerticalLines leaves out the
				// lines between them.
				if (!isMerged && merged.Right > col && spilledCells != null)
				{
					for (int c = col; c < merged.Right; c++) spilledCells[FakeTableIndex.ProcessEntry(row, c)] = null;
				}

				// The rectangle is stretched to the whole merge and moved to its top-left. On
				// right-to-left sheets higher columns lie to the left, so X moves left by the
				// widths of the columns after col.
				if (FSheetIsRightToLeft)
				{
					if (merged.Left != merged.Right) cellRect.Width = ColsWidth(merged.Left, merged.Right + 1);
					if (col < merged.Right) cellRect.X -= ColsWidth(col + 1, merged.Right + 1);
				}
				else
				{
					if (col > merged.Left) cellRect.X -= ColsWidth(merged.Left, col);
					if (merged.Left != merged.Right) cellRect.Width = ColsWidth(merged.Left, merged.Right + 1);
				}

				if (row > merged.Top) cellRect.Y -= RowsHeight(merged.Top, row);
				if (merged.Top != merged.Bottom) cellRect.Height = RowsHeight(merged.Top, merged.Bottom + 1);

				// Redirects to the merge's top-left with the grown rectangle, keeping the
				// requesting cell's tag.
				if (col > merged.Left || row > merged.Top)
				{
					DrawCell(merged.Left, merged.Top, tagCol, tagRow, cellRect, clipRect, spilledCells, draw, skipIfMerged, overflow, area);
					return;
				}

				object value = Get_cell_value(row, col);
				TFormula fmla = value as TFormula;
				// Formulas show their text when FShowFormulaText is set, and their cached result
				// otherwise.
				if (fmla != null)
				{
					if (FShowFormulaText) value = fmla.Text;
					else value = fmla.Result;
				}

				TDrawingConditionalFormat visualProps;
				// draw doubles as the conditional-format switch, so layout-only passes use the
				// plain format.
				TFlxFormat fmt = Get_format_at_cell(row, col, isMerged, draw, out visualProps);
				readingOrder = fmt.ReadingOrder;
				FindCombiner(value, fmt, ref isText, ref numberValue, ref textAlign);

				wrap = fmt.WillWrap;
				// Wrapping is dropped for non-text values unless the number format itself contains
				// a line break.
				if (!isText && wrap && !fmt.Format.Contains("\n")) wrap = false;

				fontColor = fmt.Font.Color.ToColor(FieldMap, Colors.Black);
				font = (TFlxFont)fmt.Font.Clone();
				// Data bars and icons are painted before the text. iconWidth then narrows the text
				// rectangle, and hideValue can suppress the text.
				if (draw) DrawConditionalFormat(FieldMap, fmt, visualProps, font, cellRect, margin, out iconWidth, out hideValue);
				fontStyle = new BsonArray(fmt.Font.Style);
				rotation = RemoveBuffer2(fmt.Rotation, out vertical, FSheetIsRightToLeft);

				// Shrink-to-fit only applies when the format does not wrap.
				shrink = fmt.ShrinkToFit && !fmt.WillWrap;
				hAlign = fmt.HAlignment;
				ClearInternal(hAlign, ref textAlign, out isGeneral);
				vAlign = fmt.VAlignment;
				Sorted(vAlign, rotation, ref vertAlign);

				bool hasDate;
				bool hasTime;
				// FormatValue may replace fontColor through its ref parameter. Adaptative formats
				// then get their separators applied to the text.
				text = TFlxNumberFormat.FormatValue(value, fmt.Format, ref fontColor, FWorkbook, out hasDate, out hasTime, out adaptative);
				if (adaptative != null && !adaptative.IsEmpty) text = new TRichString(adaptative.ApplySeparators(text.ToString()));

				text = XshdKeywords.AsInterfaces(text, ActiveDocument, fmt.ReadingOrder, fTextCache);
				// The indent is fmt.Indent * 3 * the font-0 space width * 0.743, so indent 2 with
				// a space width of 5 gives 22.29. ScaleIndentationWithPrintScale always scales it
				// by the print scale. DontScaleIndentationWithPrintScaleExceptWhenPrintHeadings
				// scales it only when headings print, and other settings leave it unscaled.
				if (fmt.Indent != 0)
				{
					indent = fmt.Indent * 3 * ExcelMetrics.GetFont0SpaceWidth(FieldMap) * 0.743;
					switch (FieldMap.CellIndentationRendering)
					{
						case TCellIndentationRendering.ScaleIndentationWithPrintScale:
							indent *= fPrintScale;
							break;
						case TCellIndentationRendering.DontScaleIndentationWithPrintScaleExceptWhenPrintHeadings:
							if (FieldMap.PrintHeadings) indent *= fPrintScale;
							break;
					}
				}
			}

			// A row heading is drawn bold and navy when that row's automatic height is off.
			if (col == 0 && row > 0 && !FieldMap.GetAutoRowHeight(row))
			{
				font.Style |= TFlxFontStyles.Bold;
				fontColor = Colors.Navy;
			}

			// Headings are centered and get their label: letters or numbers for row 0, and the row
			// number for column 0.
			if (col == 0 || row == 0)
			{
				textAlign = StubNode.EntityId;
				if (row == 0 && col != 0) text = GetColHeadingText(col);
				else if (row != 0) text = GetRowHeadingText(row);
			}

			// An empty cell prints nothing of its own but may show text overflowing from
			// neighbours. The return below ends the call either way.
			if (Is_empty(row, col))
			{
				// Overflow from the left: walk stored cells back from the one before col to the
				// nearest non-empty cell. If it may spill forward, lay it out at its own position
				// so the part reaching this cell appears, for example on a page starting after
				// that cell.
				if (overflow != ScreenBlendOp.Registrations)
				{
					int index = FWorkbook.ColToIndex(row, col) - 1;
					while (index > 0 && Is_empty(row, FWorkbook.ColFromIndex(row, index))) index--;

					if (index > 0)
					{
						int sourceCol = FWorkbook.ColFromIndex(row, index);
						if (CanSpillForward(row, sourceCol))
						{
							double left, right;
							GetSpillBounds(col, ref cellRect, sourceCol, out left, out right);
							DrawCell(sourceCol, row, tagCol, tagRow, TUIRectangle.FromLTRB(left, cellRect.Top, right, cellRect.Bottom), clipRect, spilledCells, draw, skipIfMerged, overflow, area);
						}
					}
				}

				// Overflow from the right: walk stored cells forward to the nearest non-empty
				// cell, and lay it out at its own position if it may spill backward.
				if (overflow != ScreenBlendOp.Eclass)
				{
					int index = FWorkbook.ColToIndex(row, col);
					while (index > 0 && index <= FWorkbook.ColCountInRow(row) && Is_empty(row, FWorkbook.ColFromIndex(row, index))) index++;

					if (index > 0 && index <= FWorkbook.ColCountInRow(row))
					{
						int sourceCol = FWorkbook.ColFromIndex(row, index);
						if (CanSpillBackward(row, sourceCol))
						{
							double left, right;
							GetSpillBounds(col, ref cellRect, sourceCol, out left, out right);
							DrawCell(sourceCol, row, tagCol, tagRow, TUIRectangle.FromLTRB(left, cellRect.Top, right, cellRect.Bottom), clipRect, spilledCells, draw, skipIfMerged, overflow, area);
						}
					}
				}
				return;
			}

			TUIRectangle textRect = iconWidth > 0 ? new TUIRectangle(cellRect.Left + iconWidth, cellRect.Top, cellRect.Width - iconWidth, cellRect.Height) : cellRect;

			// Only the main cell area tags each drawn cell. The tag opened here is closed by
			// DoEmit below, also when hideValue skips the text.
			if (draw && area == GivenCodeThen.ModuleRef)
			{
				FGraphics.NDCTopTestTest(tagRow, tagCol);
			}
			if (!hideValue)
			{
				NumberExpr cellText = new NumberExpr(text, readingOrder);
				BuildUp(FWorkbook, FGraphics, FCache, fPrintScale, ActiveDocument, this, col, row, ref textRect, ref clipRect, spilledCells, draw, skipIfMerged, margin, wrap, isGeneral, hAlign, vAlign, rotation, vertical, font, ref fontColor, ref fontStyle, ref textAlign, vertAlign, indent, cellText, isMerged, isText, numberValue, adaptative, shrink, FSheetIsRightToLeft);
			}
			if (draw && area == GivenCodeThen.ModuleRef)
			{
				FGraphics.DoEmit();
			}
		}

		/// <summary>
		/// Horizontal span of sourceCol, expressed from col's rectangle with signed widths. Left to
		/// right, with col 5 and 40-wide columns, sourceCol 3 gives left = Left - 80 and right =
		/// Left - 40, and sourceCol 7 gives Left + 80 and Left + 120. Right to left measures the
		/// same distances back from cellRect.Right.
		/// </summary>
		private void GetSpillBounds(int col, ref TUIRectangle cellRect, int sourceCol, out double left, out double right)
		{
			if (FSheetIsRightToLeft)
			{
				left = cellRect.Right - ColsWidth(col, sourceCol + 1);
				right = cellRect.Right - ColsWidth(col, sourceCol);
				return;
			}
			left = cellRect.Left + ColsWidth(col, sourceCol);
			right = cellRect.Left + ColsWidth(col, sourceCol + 1);
		}

		/// <summary>
		/// Mirrors x on right-to-left sheets. flipWidth is the sum of an area's left and right
		/// edges, so in an area from 10 to 110 (flipWidth 120), x = 30 becomes 90.
		/// </summary>
		private double FlipX(double x, double flipWidth)
		{
			if (!FSheetIsRightToLeft) return x;
			return flipWidth - x;
		}

		/// <summary>
		/// Paints the data bar first and then the icon. Icons are skipped for rotated cells, and
		/// either one can ask to hide the value.
		/// </summary>
		private void DrawConditionalFormat(ExcelFile xls, TFlxFormat fmt, TDrawingConditionalFormat vp, TFlxFont font, TUIRectangle cellRect, double margin, out double iconWidth, out bool hideValue)
		{
			iconWidth = 0;
			hideValue = false;
			if (vp == null) return;

			if (vp.DataBar.HasDataBar)
			{
				if (!hideValue) hideValue = vp.DataBar.HideValues;

				DrawDataBar(vp, cellRect);
			}
			if (vp.IconSet.HasIcon && fmt.Rotation == 0)
			{
				if (!hideValue) hideValue = vp.IconSet.HideValues;

				Draw_Icon(fmt, vp, font, cellRect, out iconWidth);
			}
		}

		/// <summary>
		/// The bar is given as fractions of the cell's inner area, inset by CellMarginFactor *
		/// scale on each side. In a 100-wide cell with an inset of 2, a Rectangle of Left 0.25 and
		/// Width 0.5 gives a 48-wide bar starting 26 from the cell's left. Nothing is drawn for a
		/// negative width, for zero width without an axis colour, or for no height.
		/// </summary>
		private void DrawDataBar(TDrawingConditionalFormat vp, TUIRectangle cellRect)
		{
			double cellMargin = FieldMap.CellMarginFactor * fPrintScale;
			TUIRectangle dataBarRectangle = vp.DataBar.Rectangle;

			double barWidth = (cellRect.Width - cellMargin * 2) * dataBarRectangle.Width;
			if (barWidth < 0) return;
			if (vp.DataBar.AxisColor.IsEmpty && barWidth == 0) return;

			double barHeight = (cellRect.Height - cellMargin * 2) * dataBarRectangle.Height;
			if (barHeight <= 0) return;

			TUIRectangle barRect = new TUIRectangle(cellRect.Left + cellMargin + (cellRect.Width - cellMargin * 2) * dataBarRectangle.Left, cellRect.Top + cellMargin + (cellRect.Height - cellMargin * 2) * dataBarRectangle.Top, barWidth, barHeight);
			FGraphics.GetWatermark(cellRect);

			if (barWidth > 0)
			{
				// The pen or the brush is null when its colour is empty. A using statement accepts
				// null.
				using (TUIPen barPen = CreateBorderPen(vp.DataBar.BorderColor))
				using (TUIBrush barBrush = GetBrush(barRect, vp.DataBar.FillColor, vp.DataBar.IsGradient, vp.DataBar.IsRightToLeft))
					FGraphics.CreateCache(barPen, barBrush, barRect.Left, barRect.Top, barRect.Width, barRect.Height);
			}

			// The dashed axis sits at the bar rectangle's right fraction for right-to-left bars
			// and at its left fraction otherwise, across the full cell height.
			if (!vp.DataBar.AxisColor.IsEmpty)
			{
				using (TUIPen axisPen = TUIPen.Create(vp.DataBar.AxisColor, 0.8))
				{
					axisPen.DashStyle = TUIDashStyle.Dash;
					double axisPos = vp.DataBar.IsRightToLeft ? vp.DataBar.Rectangle.Right : vp.DataBar.Rectangle.Left;
					double axisX = cellRect.Left + cellMargin + (cellRect.Width - 2 * cellMargin) * axisPos;
					FGraphics.CreateToolBar(axisPen, axisX, cellRect.Top, axisX, cellRect.Bottom);
				}
			}
		}

		private TUIPen CreateBorderPen(TUIColor color)
		{
			if (color.IsEmpty) return null;
			return TUIPen.Create(color, 0.5);
		}

		/// <summary>
		/// Gradient bars fade from the colour to white, or from white to the colour for
		/// right-to-left bars.
		/// </summary>
		private TUIBrush GetBrush(TUIRectangle r, TUIColor c, bool gradient, bool rightToLeftGradient)
		{
			if (c.IsEmpty) return null;

			if (gradient)
			{
				if (rightToLeftGradient) return TUILinearGradientBrush.Create(r, TUIColor.FromArgb(255, 255, 255), c, 0, false);
				return TUILinearGradientBrush.Create(r, c, TUIColor.FromArgb(255, 255, 255), 0, false);
			}

			return TUISolidBrush.Create(c);
		}

		/// <summary>
		/// Icons are squares whose side is the height FGraphics.Dequeue measures for
		/// NumberExpr.EventMessage, minus twice the inset (CellMarginFactor * scale * 1.5). With a
		/// height of 15 and an inset of 1.5, the icon is 12, and endOfIcon, the space kept before
		/// the text, is 15. Vertical placement follows the cell, with justify and distributed
		/// placed like bottom.
		/// </summary>
		private void Draw_Icon(TFlxFormat fmt, TDrawingConditionalFormat vp, TFlxFont font, TUIRectangle cellRect, out double endOfIcon)
		{
			TUIFont f = FCache.TryCacheChunk(font, fPrintScale);
			double cellMargin = FieldMap.CellMarginFactor * fPrintScale * 1.5;

			double iconDim = FGraphics.Dequeue(NumberExpr.EventMessage, f, null).Height - 2 * cellMargin;
			double posY = cellRect.Top + cellMargin;
			double posX = cellRect.Left + cellMargin;
			switch (fmt.VAlignment)
			{
				case TVFlxAlignment.center: posY = (cellRect.Top + cellRect.Bottom - iconDim) / 2; break;
				case TVFlxAlignment.bottom:
				case TVFlxAlignment.justify:
				case TVFlxAlignment.distributed: posY = cellRect.Bottom - iconDim - cellMargin; break;
				case TVFlxAlignment.top: break;
			}

			FGraphics.GetWatermark(cellRect);
			new CV_special2(FGraphics).BlobSizeHeader(new TUIRectangle(posX, posY, iconDim, iconDim), vp.IconSet.Icon.IconSet, vp.IconSet.Icon.IconNumber);

			endOfIcon = iconDim + 2 * cellMargin;
		}

		/// <summary>
		/// Sets the alignment that general alignment falls back on, using the values ClearInternal
		/// uses for left (InSendBytes), center (EntityId) and right (MethodDefOrRef). Booleans and
		/// errors are centered; numbers and other types are right-aligned. Strings are left-aligned
		/// unless NumberExpr.PrintMagnitude returns true, and they set isText.
		/// </summary>
		public static void FindCombiner(object value, TFlxFormat fmt, ref bool isText, ref double numberValue, ref StubNode textAlign)
		{
			TCellType vt = TExcelTypes.ObjectToCellType(value);
			switch (vt)
			{
				case TCellType.Bool:
				case TCellType.Error:
					textAlign = StubNode.EntityId;
					return;
				case TCellType.String:
				case TCellType.Unknown:
					string s1 = (string)(value as TRichString);
					string s2;
					if (s1 != null) s2 = s1; else s2 = value as string;
					if (s2 != null && NumberExpr.PrintMagnitude(s2, true)) textAlign = StubNode.MethodDefOrRef; else textAlign = StubNode.InSendBytes;
					isText = true;
					return;
				case TCellType.Number:
					// numberValue is kept only for empty, text or general formats. Other formats
					// leave it at 0, so a number that does not fit is later shown as # characters
					// rather than with fewer digits.
					if (string.IsNullOrEmpty(fmt.Format) || fmt.Format == "@" || string.Equals(fmt.Format, "general", StringComparison.OrdinalIgnoreCase)) numberValue = Convert.ToDouble(value, CultureInfo.CurrentCulture);
					textAlign = StubNode.MethodDefOrRef;
					return;
				default:
					textAlign = StubNode.MethodDefOrRef;
					return;
			}
		}

		/// <summary>
		/// Maps vertical alignment. Top, and justify or distributed when unrotated, give Exists;
		/// center gives InvocableOnly; bottom gives ReadAsInt32. Rotated justify or distributed,
		/// and other values, keep whatever vertAlignment already held.
		/// </summary>
		internal static void Sorted(TVFlxAlignment vAlign, double rotation, ref ScanMode vertAlignment)
		{
			switch (vAlign)
			{
				case TVFlxAlignment.justify:
				case TVFlxAlignment.distributed:
					if (rotation == 0) vertAlignment = ScanMode.Exists;
					break;
				case TVFlxAlignment.top:
					vertAlignment = ScanMode.Exists;
					break;
				case TVFlxAlignment.center:
					vertAlignment = ScanMode.InvocableOnly;
					break;
				case TVFlxAlignment.bottom:
					vertAlignment = ScanMode.ReadAsInt32;
					break;
			}
		}

		/// <summary>
		/// Overrides the type-based alignment for explicit left, center, center-across and right.
		/// General only sets isGeneral and keeps FindCombiner's choice, and other alignments leave
		/// horAlign unchanged too.
		/// </summary>
		internal static void ClearInternal(THFlxAlignment hAlign, ref StubNode horAlign, out bool isGeneral)
		{
			isGeneral = false;
			switch (hAlign)
			{
				case THFlxAlignment.left:
					horAlign = StubNode.InSendBytes;
					break;
				case THFlxAlignment.center:
				case THFlxAlignment.center_across_selection:
					horAlign = StubNode.EntityId;
					break;
				case THFlxAlignment.right:
					horAlign = StubNode.MethodDefOrRef;
					break;
				case THFlxAlignment.general:
					isGeneral = true;
					break;
			}
		}

		/// <summary>
		/// Fills the width with as many '#' as fit: a 50-wide cell and a 6-wide '#' give 8
		/// characters, 48 wide. A '#' measuring 0 wide gives 15 of them, and a negative width gives
		/// none.
		/// </summary>
		private static AllCommand CreateHashText(LocalBinding gr, Watcher cache, double printScale, TUIFont font, double cellWidth)
		{
			NumberExpr hash = new NumberExpr((TRichString)"#", TFlxReadingOrder.Context);
			double baseline;
			TUISize s = PersonOne.SetupFixtures(gr, cache, printScale, font, hash, out baseline);
			int count = s.Width == 0 ? 15 : (int)(cellWidth / s.Width);
			if (count < 0) count = 0;
			return new AllCommand(new NumberExpr(new TRichString(new string('#', count)), TFlxReadingOrder.Context), false, s.Width * count, s.Height, null);
		}

		/// <summary>
		/// Finds the most significant digits, 1 to 16, whose G format fits inside cellWidth minus
		/// padding on both sides, by binary search on digits 0..15 using G(digits + 1). It tries G8
		/// first, then G12 if that fits or G4 if not, and so on. If even G1 does not fit, or the
		/// number is 0, the cell gets # characters.
		/// </summary>
		public static AllCommand InfoFormat(LocalBinding gr, Watcher cache, double printScale, TUIFont font, double number, double cellWidth, double cellPad)
		{
			if (number == 0)
				return CreateHashText(gr, cache, printScale, font, cellWidth);

			TUISize bestSize = new TUISize(0, 0);
			NumberExpr best = null;
			int maxDigits = 15;
			int minDigits = 0;
			while (minDigits <= maxDigits)
			{
				int digits = (maxDigits + minDigits) / 2;
				NumberExpr candidate = new NumberExpr(new TRichString(number.ToString("G" + (digits + 1).ToString(CultureInfo.CurrentCulture), CultureInfo.CurrentCulture)), TFlxReadingOrder.Context);
				double baseline;
				TUISize s = PersonOne.SetupFixtures(gr, cache, printScale, font, candidate, out baseline);

				if (s.Width > cellWidth - 2 * cellPad)
				{
					maxDigits = digits - 1;
				}
				else
				{
					best = candidate;
					bestSize = s;
					minDigits = digits + 1;
				}
			}

			if (best != null) return new AllCommand(best, false, bestSize.Width, bestSize.Height, null);
			return CreateHashText(gr, cache, printScale, font, cellWidth);
		}

		/// <summary>
		/// Lays out one cell's text, applies shrink-to-fit or number shortening to single lines,
		/// and positions the lines. It then lets the fixture grow the rectangle for overflow and
		/// draws when draw is true. It is static and takes all state as arguments; this class
		/// passes itself as the fixture.
		/// </summary>
		internal static void BuildUp(ExcelFile xls, LocalBinding gr, Watcher cache, double printScale, bool activeDocument, ImportFixture fixture,
			int col, int row, ref TUIRectangle cellRect, ref TUIRectangle clipRect, RuleBuilder spilledCells, bool draw, bool skipIfMerged,
			double margin, bool wrap, bool isGeneral, THFlxAlignment hAlign, TVFlxAlignment vAlign, double rotation, bool vertical,
			TFlxFont font, ref TUIColor fontColor, ref BsonArray fontStyle, ref StubNode textAlign, ScanMode vertAlign, double indent, NumberExpr text,
			bool isMerged, bool isText, double numberValue, TAdaptativeFormats adaptative, bool shrink, bool rightToLeft)
		{
			// The font is fetched at fontStyle.OnPrepared times the print scale.
			TUIFont uiFont = cache.TryCacheChunk(font, fontStyle.OnPrepared * printScale);
			TUITextDecoration decoration = ExcelFont.ConvertTextDecoration(font);

			double sin = Math.Sin(rotation * Math.PI / 180d);
			double cos = Math.Cos(rotation * Math.PI / 180d);

			TUISize textSize;
			KeywordEntry lines;
			CapturedScope scope;
			TAdaptativeFormats fmts = draw ? adaptative : null;
			double rescaleFactor = 1;
			// The indent is taken off the left of the layout rectangle.
			TUIRectangle indentedRect = new TUIRectangle(cellRect.Left + indent, cellRect.Top, cellRect.Width - indent, cellRect.Height);

			XshdKeywords.TestInsert(gr, cache, printScale, indentedRect, margin, wrap, rotation, vertical, text, uiFont, fmts, out textSize, out lines, out scope);

			// With no laid-out lines nothing is placed or drawn, and no overflow is recorded.
			if (lines.Count <= 0) return;

			double[] xPos;
			double[] yPos;
			TUIRectangle textRect;
			TUIRectangle spillRect;
			if (lines.Count == 1)
			{
				// Only a single line of shrink-to-fit or non-text content is adjusted. Text that
				// is too wide is left to overflow.
				if (shrink || !isText)
				{
					double availableWidth = cellRect.Width;
					// For rotated text the usable length is the cell height over |sin| minus the
					// line's CacheName * cos / |sin|. At 90 degrees that is just the height.
					if (rotation != 0) availableWidth = cellRect.Height / Math.Abs(sin) - lines[0].CacheName * cos / Math.Abs(sin);

					if (lines[0].AuthRequest > availableWidth)
					{
						if (shrink)
						{
							// The shrink factor is the available width less both margins, over the
							// line width, and never above 1. A 112-wide line in a 60-wide cell
							// with margin 2 gets 0.5, and both the line and the text size are
							// scaled by it.
							if (lines[0].AuthRequest > 0) rescaleFactor = (availableWidth - 2 * margin) / lines[0].AuthRequest;
							if (rescaleFactor > 1) rescaleFactor = 1;

							lines[0].AuthRequest *= rescaleFactor;
							lines[0].CacheName *= rescaleFactor;
							textSize.Width *= rescaleFactor;
							textSize.Height *= rescaleFactor;
						}
						else lines[0] = InfoFormat(gr, cache, printScale, uiFont, numberValue, availableWidth, margin);
					}
				}
			}

			textRect = XshdKeywords.AddToTextView(out xPos, out yPos, text, vertAlign, ref textAlign, indent, rotation, cellRect, margin, textSize, isGeneral, vertical, sin, cos, lines, xls.Linespacing, vAlign, rightToLeft);

			// Edge passes, which set skipIfMerged, stop here for wrapped, merged or shrunk text,
			// which never overflows into neighbours.
			if ((wrap || isMerged || shrink) && skipIfMerged) return;

			// Overflow starts from the cell's inner width, with the margins removed.
			spillRect = new TUIRectangle(cellRect.Left + margin, cellRect.Top, cellRect.Width - 2 * margin, cellRect.Height);

			// Overflow is tried only for non-wrapped, non-merged, non-shrunk text. BeginMethod
			// widens spillRect and records the cells the text covers.
			if (!wrap && !isMerged && col >= 0 && !shrink) fixture.BeginMethod(col, row, spilledCells, textAlign, ref spillRect, ref textRect);
			if (draw && text.AssertMessage > 0)
			{
				XshdKeywords.OnInlineInt64(xls, gr, cache, printScale, activeDocument, ref cellRect, ref clipRect, ref spillRect, ref textRect, margin, hAlign, vAlign, rotation, fontColor, fontStyle, text, textSize, lines, uiFont, decoration, scope, xPos, yPos, rescaleFactor);
			}
		}

		/// <summary>
		/// Widens spillRect over empty neighbouring columns while the text rectangle still sticks
		/// out. It marks in spilledCells the cells whose separating line the text crosses. Growing
		/// forward into column c marks (row, c - 1), and growing backward marks (row, c). That is
		/// the key DrawVerticalLines checks for the line on the left of the next column. Text 130
		/// wide in a 50-wide column 2, with empty 50-wide columns 3 and 4 and no margin, grows to
		/// 100 and then 150.
		/// </summary>
		public void BeginMethod(int col, int row, RuleBuilder spilledCells, StubNode textAlign, ref TUIRectangle spillRect, ref TUIRectangle textRect)
		{
			int c = col + 1;
			// Forward growth is refused for right alignment on left-to-right sheets and for left
			// alignment on right-to-left ones.
			StubNode forwardBlocked = FSheetIsRightToLeft ? StubNode.InSendBytes : StubNode.MethodDefOrRef;

			if (textAlign != forwardBlocked && CanSpillForward(row, col))
			{
				// Growth stops at columns outside the width cache or the sheet, at non-empty
				// cells, and at merged cells.
				while (TextExceeds(ref textRect, ref spillRect, FSheetIsRightToLeft) && c < fMaxCols.Length + fFirstCol && c >= fFirstCol && c <= FlxConsts.Max_Columns + 1 && Is_empty(row, c))
				{
					if (InvocableRule2(row, c)) break;

					double extraWidth = GetColumnWidth(c);
					spillRect.Width += extraWidth;
					// Right-to-left sheets grow forward towards the left, so X moves as well.
					if (FSheetIsRightToLeft) spillRect.X -= extraWidth;
					if (spilledCells != null) spilledCells[FakeTableIndex.ProcessEntry(row, c - 1)] = null;
					c++;
				}
			}

			c = col - 1;
			StubNode backwardBlocked = FSheetIsRightToLeft ? StubNode.MethodDefOrRef : StubNode.InSendBytes;

			if (textAlign != backwardBlocked && CanSpillBackward(row, col))
			{
				while (TextExceeds(ref textRect, ref spillRect, !FSheetIsRightToLeft) && c < fMaxCols.Length + fFirstCol && c >= fFirstCol && c <= FlxConsts.Max_Columns + 1 && Is_empty(row, c))
				{
					if (InvocableRule2(row, c)) break;

					double extraWidth = GetColumnWidth(c);
					spillRect.Width += extraWidth;
					// Left-to-right sheets grow backward towards the left, so X moves as well.
					if (!FSheetIsRightToLeft) spillRect.X -= extraWidth;
					if (spilledCells != null) spilledCells[FakeTableIndex.ProcessEntry(row, c)] = null;
					c--;
				}
			}
		}

		/// <summary>
		/// Compares the side the rectangle is growing towards: the left edges when towardsLeft is
		/// true, the right edges otherwise.
		/// </summary>
		private bool TextExceeds(ref TUIRectangle textRect, ref TUIRectangle spillRect, bool towardsLeft)
		{
			if (towardsLeft)
			{
				return textRect.Left < spillRect.Left;
			}
			return textRect.Right > spillRect.Right;
		}

		/// <summary>
		/// Last row and column of the page starting at the given cell, with keep-together turned
		/// off (100 percent).
		/// </summary>
		protected void GetPageEnd(int startRow, int startCol, out int lastRow, out int lastCol, TXlsCellRange range, TUIRectangle pageRect, MouseLLHook titles)
		{
			int breakAt;
			FindLastRowInPage(startRow, out lastRow, range, pageRect, titles, 100, out breakAt);
			FindLastColInPage(startCol, out lastCol, range, pageRect, titles, 100, out breakAt);
		}

		private void FindPageLastRow(int startRow, out int lastRow, TXlsCellRange range, TUIRectangle pageRect, MouseLLHook titles)
		{
			int breakAt;
			FindLastRowInPage(startRow, out lastRow, range, pageRect, titles, 100, out breakAt);
		}

		private void FindPageLastCol(int startCol, out int lastCol, TXlsCellRange range, TUIRectangle pageRect, MouseLLHook titles)
		{
			int breakAt;
			FindLastColInPage(startCol, out lastCol, range, pageRect, titles, 100, out breakAt);
		}

		private void FindLastRowInPage(int startRow, out int lastRow, TXlsCellRange range, TUIRectangle pageRect, MouseLLHook titles, int keepTogetherPercent, out int keepBreak)
		{
			// The title rows repeated on this page, Uimanager to VariadicArgs3a(startRow), take
			// space before the first row.
			FindPageBreak(startRow, out lastRow, range.Top, range.Bottom, range.Bottom, pageRect.Top, pageRect.Height, pageRect.Bottom, titles.Uimanager, titles.VariadicArgs3a(startRow), keepTogetherPercent, out keepBreak, true);
		}

		/// <summary>
		/// Columns also pass range.Bottom, because that sets how many digits the row-heading band
		/// must fit.
		/// </summary>
		private void FindLastColInPage(int startCol, out int lastCol, TXlsCellRange range, TUIRectangle pageRect, MouseLLHook titles, int keepTogetherPercent, out int keepBreak)
		{
			FindPageBreak(startCol, out lastCol, range.Left, range.Right, range.Bottom, pageRect.Left, pageRect.Width, pageRect.Right, titles.ClrTypes, titles.TestMinusOne(startCol), keepTogetherPercent, out keepBreak, false);
		}

		private double GetRowOrColSize(int index, bool rows)
		{
			if (!rows) return GetColumnWidth(index);
			return GetRowHeight(index);
		}

		private bool HasPagesToFit(bool rows)
		{
			if (!rows) return FWorkbook.PrintNumberOfHorizontalPages != 0;
			return FWorkbook.PrintNumberOfVerticalPages != 0;
		}

		private bool HasPageBreak(int index, bool rows)
		{
			if (!rows) return FWorkbook.HasVPageBreak(index);
			return FWorkbook.HasHPageBreak(index);
		}

		/// <summary>
		/// Adds row heights or column widths from start until the page overflows, after counting
		/// headings and repeated titles first. The page also ends before index i when a manual
		/// break follows i - 1, unless fit-to-pages is on with a page count for this axis. The
		/// result is never before start, so an item larger than the page gets a page to itself.
		/// </summary>
		private void FindPageBreak(int start, out int last, int rangeStart, int rangeEnd, int lastRow, double pageStart, double pageSize, double pageEnd, int firstTitle, int lastTitle, int keepTogetherPercent, out int keepBreak, bool rows)
		{
			keepBreak = -1;
			double pos = pageStart;
			if (FWorkbook.PrintHeadings)
			{
				if (rows) pos += ColHeadingHeight();
				else pos += RowHeadingWidth(lastRow);
			}

			for (int i = firstTitle; i <= lastTitle; i++)
			{
				pos += GetRowOrColSize(i, rows);
			}

			last = rangeEnd;
			int bestLevel = -1;
			bool pageFilled = false;
			for (int i = start; i <= rangeEnd; i++)
			{
				// Keep-together: once the position passes keepTogetherPercent of the page, each
				// boundary becomes a candidate break. The lowest keep level wins, and later
				// boundaries win ties. With 30-high rows, a page 100 high and 80 percent, the
				// check at the fourth row sees 90 and offers start + 2.
				if (keepTogetherPercent < 100 && pos > pageStart + pageSize * keepTogetherPercent / 100d && i > start)
				{
					int level = rows ? FWorkbook.GetKeepRowsTogether(i - 1) : FWorkbook.GetKeepColsTogether(i - 1);
					if (bestLevel == -1 || level <= bestLevel)
					{
						bestLevel = level;
						keepBreak = i - 1;
					}
				}

				// On a page from 0 to 100 with 30-high rows and nothing repeated, pos reaches 30,
				// 60 and 90, then 120 at the fourth row, so last is start + 2.
				pos += GetRowOrColSize(i, rows);
				if (pos > pageEnd || ((!FWorkbook.PrintToFit || !HasPagesToFit(rows)) && i > start && HasPageBreak(i - 1, rows)))
				{
					last = i - 1;
					pageFilled = true;
					break;
				}
			}

			// A candidate only counts when the page really overflowed. Reaching the end of the
			// range clears it.
			if (!pageFilled) keepBreak = -1;
			if (last < start) last = start;
		}

		/// <summary>
		/// Raises each margin, including the header and footer offsets, to at least the strip
		/// between the paper edge and the printable area. With paper left 0 and printable left 25,
		/// the strip is 25 / 100 * 72 = 18. That beats a 0.2 margin's 14.4, so the margin becomes
		/// 18 / 72 = 0.25.
		/// </summary>
		protected TXlsMargins GetMargins(TUIRectangle paper)
		{
			TXlsMargins margins = FWorkbook.GetPrintMargins();
			double mx = IteratorBody;
			double my = IteratorBody;
			if (margins.Left * mx < (FPrintableArea.Left - paper.Left) / 100d * IteratorBody) margins.Left = (FPrintableArea.Left - paper.Left) / 100d * IteratorBody / mx;
			if (margins.Top * my < (FPrintableArea.Top - paper.Top) / 100d * IteratorBody) margins.Top = (FPrintableArea.Top - paper.Top) / 100d * IteratorBody / my;
			if (margins.Right * mx < (paper.Right - FPrintableArea.Right) / 100d * IteratorBody) margins.Right = (paper.Right - FPrintableArea.Right) / 100d * IteratorBody / mx;
			if (margins.Bottom * my < (paper.Bottom - FPrintableArea.Bottom) / 100d * IteratorBody) margins.Bottom = (paper.Bottom - FPrintableArea.Bottom) / 100d * IteratorBody / my;
			if (margins.Header * my < (FPrintableArea.Top - paper.Top) / 100d * IteratorBody) margins.Header = (FPrintableArea.Top - paper.Top) / 100d * IteratorBody / my;
			if (margins.Footer * my < (paper.Bottom - FPrintableArea.Bottom) / 100d * IteratorBody) margins.Footer = (paper.Bottom - FPrintableArea.Bottom) / 100d * IteratorBody / my;
			return margins;
		}

		/// <summary>
		/// With fit-to-pages and a usable area and range, each axis starts from 100 * pages *
		/// available size / content size, capped at 100. The scale then drops one point at a time
		/// until CountPages fits or 10 is reached. Otherwise the sheet's PrintScale is used. The
		/// result is clamped to 10..400, stored divided by 100, and the heading caches are cleared
		/// because heading sizes follow the scale.
		/// </summary>
		private void CalcPrintScale(TXlsCellRange range, TUIRectangle paper, TUIRectangle printArea, MouseLLHook titles)
		{
			double minScale = 10;
			double maxScale = 400;
			double printScale = 0;
			if (FWorkbook.PrintToFit && printArea.Right > printArea.Left && printArea.Bottom > printArea.Top && range.ColCount > 0 && range.RowCount > 0)
			{
				// Sizes are measured unscaled for the starting ratio.
				fPrintScale = 1;

				double cellsWidth = ColsWidth(range.Left, range.Right);
				double cellsHeight = RowsHeight(range.Top, range.Bottom);

				double headingWidth = 0;
				double headingHeight = 0;
				if (FWorkbook.PrintHeadings)
				{
					headingWidth += RowHeadingWidth(range.Bottom);
					headingHeight += ColHeadingHeight();
				}

				double scaleX = 100;
				// 1500 of column width, a 700-wide area and one page across give 46.67. An axis
				// with 0 pages does not limit the scale.
				if (cellsWidth > 0) scaleX = 100 * FWorkbook.PrintNumberOfHorizontalPages * (printArea.Right - printArea.Left - headingWidth) / cellsWidth;
				if (FWorkbook.PrintNumberOfHorizontalPages == 0) scaleX = 100;
				double scaleY = 100;
				if (cellsHeight > 0) scaleY = 100 * FWorkbook.PrintNumberOfVerticalPages * (printArea.Bottom - printArea.Top - headingHeight) / cellsHeight;
				if (FWorkbook.PrintNumberOfVerticalPages == 0) scaleY = 100;

				printScale = Math.Min(scaleX, scaleY);
				if (printScale > 100) printScale = 100;

				bool fits = false;
				if (printScale > minScale)
				{
					while (true)
					{
						fPrintScale = printScale / 100;
						ResetHeadingCache();
						int hPages, vPages;
						CountPages(range, printArea, out hPages, out vPages, titles);
						fits = (hPages <= FWorkbook.PrintNumberOfHorizontalPages || FWorkbook.PrintNumberOfHorizontalPages == 0) && (vPages <= FWorkbook.PrintNumberOfVerticalPages || FWorkbook.PrintNumberOfVerticalPages == 0);
						if (!fits) printScale--;
						// A start of 46.67 is tried as 46.67, then 45.67, 44.67 and so on.
						if (printScale <= minScale || fits) break;
					}
				}
			}
			else printScale = FWorkbook.PrintScale;

			if (printScale < minScale) printScale = minScale;
			if (printScale > maxScale) printScale = maxScale;
			fPrintScale = printScale / 100;
			ResetHeadingCache();
		}

		/// <summary>
		/// Paper edges, divided by 100 and multiplied by 72, are inset by the margins times 72. A
		/// paper 850 wide with 0.75 side margins gives an area from 54 to 558. The adjusted margins
		/// are also stored in FMargins.
		/// </summary>
		private TUIRectangle GetPrintArea(TUIRectangle paper)
		{
			FMargins = GetMargins(paper);

			double mx = IteratorBody;
			double my = IteratorBody;
			return TUIRectangle.FromLTRB(paper.Left / 100d * IteratorBody + FMargins.Left * mx, paper.Top / 100d * IteratorBody + FMargins.Top * my, paper.Right / 100d * IteratorBody - FMargins.Right * mx, paper.Bottom / 100d * IteratorBody - FMargins.Bottom * my);
		}

		/// <summary>
		/// Counts pages down the rows and across the columns separately with FindPageBreak, and
		/// PrepareRange multiplies the two. Chart sheets, and ranges empty in either direction,
		/// count as one page each way.
		/// </summary>
		private void CountPages(TXlsCellRange range, TUIRectangle printArea, out int hPages, out int vPages, MouseLLHook titles)
		{
			if (FWorkbook.SheetType == TSheetType.Chart)
			{
				hPages = 1;
				vPages = 1;
				return;
			}

			vPages = 0;
			if (range.Top <= range.Bottom)
			{
				int row = range.Top;
				do
				{
					int lastRow;
					FindPageLastRow(row, out lastRow, range, printArea, titles);
					vPages++;
					row = lastRow + 1;
				} while (row <= range.Bottom);
			}

			hPages = 0;
			if (range.Left <= range.Right)
			{
				int col = range.Left;
				do
				{
					int lastCol;
					FindPageLastCol(col, out lastCol, range, printArea, titles);
					hPages++;
					col = lastCol + 1;
				} while (col <= range.Right);
			}

			if (vPages == 0 || hPages == 0)
			{
				vPages = 1;
				hPages = 1;
			}
		}

		/// <summary>
		/// Creates the cache on first use. Later calls call AsyncCall on the existing cache.
		/// </summary>
		public void GetRegex()
		{
			if (FCache == null)
			{
				FCache = new Watcher();
				return;
			}
			FCache.AsyncCall();
		}

		/// <summary>
		/// Replaces the cache with what ValuesFor returns, and does nothing without a cache.
		/// </summary>
		public void GetHTML()
		{
			if (FCache != null) FCache = FCache.ValuesFor();
		}

		/// <summary>
		/// Returns the ranges that will be printed. If the given range is not valid, the print area of the sheet is used,
		/// or the used part of the sheet when there is no print area.
		/// </summary>
		public TXlsCellRange[] WriteMemory(TXlsCellRange printRange)
		{
			bool oldIgnore = FWorkbook.IgnoreFormulaText;
			try
			{
				FieldMap.IgnoreFormulaText = true;
				if (FWorkbook.SheetType == TSheetType.Chart) return new TXlsCellRange[]{new TXlsCellRange(1, 1, 1, 1)};
				TXlsCellRange pr = printRange;
				if (pr.Left <= 0 || pr.Right <= 0 || pr.Top <= 0 || pr.Bottom <= 0)
				{
					TXlsNamedRange pa = FieldMap.GetNamedRange(TXlsNamedRange.GetInternalName(InternalNameRange.Print_Area), -1, FieldMap.ActiveSheet);
					if (pa != null)
					{
						TXlsCellRange[] areas = pa.GetRanges(FieldMap);
						if (areas == null || areas.Length == 0) {pr = new TXlsCellRange(1, 1, ReturnValue, OuterSelector);}
						else
						{
							bool leftToRight = (FWorkbook.PrintOptions & TPrintOptions.LeftToRight) != 0;
							if (areas.Length != 0)
							{
								IComparer<TXlsCellRange> comparer = new SparkleLogger(leftToRight);
								Array.Sort(areas, comparer);
							}
							foreach (TXlsCellRange t in areas)
							{
								if (t.Top == 1 && t.Bottom >= FlxConsts.Max_Rows + 1) t.Bottom = ReturnValue;
								if (t.Left == 1 && t.Right >= FlxConsts.Max_Columns + 1) t.Right = OuterSelector;
							}

							return areas;
						}
					}
					else {pr = new TXlsCellRange(1, 1, ReturnValue, OuterSelector);}
				}
				return new TXlsCellRange[]{pr};
			}
			finally
			{
				FWorkbook.IgnoreFormulaText = oldIgnore;
			}
		}

		/// <summary>
		/// Prepares per-range state: display divisors, FFmlaMult, direction and fCurrentRange.
		/// Index 0 starts fresh with a merged-map array of rangeCount slots and an empty width
		/// cache starting at range.Left. Later indexes keep both and only grow the cache. So index
		/// 0 must be set up first, and InitMergedCells must run for each index used.
		/// </summary>
		private void Setup_printing(TXlsCellRange range, int rangeIndex, int rangeCount)
		{
			FColMultDisplay = ExcelMetrics.ColMultDisplay(FWorkbook) * 100d / IteratorBody;
			FRowMultDisplay = ExcelMetrics.RowMultDisplay(FWorkbook) * 100d / IteratorBody;
			FFmlaMult = ExcelMetrics.FmlaMult(FWorkbook);
			FSheetIsRightToLeft = FWorkbook.SheetIsRightToLeft;
			fCurrentRange = rangeIndex;
			FFormats.TestDbMetadata();
			if (rangeIndex == 0)
			{
				fMergedCells = new SavedOrigin[rangeCount];
				fMaxCols = new int[0];
				fFirstCol = range.Left;
			}
			ResizeColWidthCache(range);
		}

		private bool HasKeepRowsTogether()
		{
			return FieldMap.HasKeepRowsTogether();
		}

		private bool HasKeepColsTogether()
		{
			return FieldMap.HasKeepColsTogether();
		}

		/// <summary>
		/// Inserts the page breaks needed to keep rows and columns together.
		/// </summary>
		public void ReadFlood(int keepTogetherPercent, TUIRectangle paper, TUIRectangle printableArea, int pageScalePercent, TXlsCellRange printRange, int rangeIndex, int rangeCount, double printScale)
		{
			fPrintScale = printScale;
			if (FWorkbook.SheetType == TSheetType.Chart) return;

			MouseLLHook titles = Parse_print_titles(printRange);
			FPrintableArea = printableArea;
			Setup_printing(printRange, rangeIndex, rangeCount);
			InitMergedCells(printRange, rangeIndex);

			TUIRectangle printArea = GetPrintArea(paper);
			// pageScalePercent shrinks or grows the usable area; 50 halves both its height and
			// width.
			if (pageScalePercent != 100)
			{
				printArea.Height *= pageScalePercent / 100d;
				printArea.Width *= pageScalePercent / 100d;
			}

			if (!FWorkbook.PrintToFit || !HasPagesToFit(true))
			{
				if (HasKeepRowsTogether())
				{
					int startRow = printRange.Top;
					do
					{
						int lastRow, breakRow;
						FindLastRowInPage(startRow, out lastRow, printRange, printArea, titles, keepTogetherPercent, out breakRow);
						if (breakRow >= 0)
						{
							if (breakRow < printRange.Bottom) FWorkbook.InsertHPageBreak(breakRow);
							lastRow = breakRow;
						}
						startRow = lastRow + 1;
					} while (startRow <= printRange.Bottom);
				}
			}

			if (!FWorkbook.PrintToFit || !HasPagesToFit(false))
			{
				if (HasKeepColsTogether())
				{
					int startCol = printRange.Left;
					do
					{
						int lastCol, breakCol;
						FindLastColInPage(startCol, out lastCol, printRange, printArea, titles, keepTogetherPercent, out breakCol);
						if (breakCol >= 0)
						{
							if (breakCol < printRange.Right) FWorkbook.InsertVPageBreak(breakCol);
							lastCol = breakCol;
						}
						startCol = lastCol + 1;
					} while (startCol <= printRange.Right);
				}
			}
		}

		/// <summary>
		/// Same as AbortCopy, discarding the resulting scale.
		/// </summary>
		public void KeyToKeyInput(LocalBinding gr, TUIRectangle paper, TUIRectangle printableArea, TXlsCellRange[] ranges, out TUIRectangle[] printAreas, out int pageCount, out TXlsCellRange firstPage)
		{
			double printScale;
			AbortCopy(gr, paper, printableArea, ranges, out printAreas, out pageCount, out firstPage, out printScale);
		}

		/// <summary>
		/// Prepares every range for drawing and counts pages. In the first pass each range finds
		/// its own scale. Once two ranges disagree, no further pages are counted, and a second pass
		/// repeats every range at the smallest scale. For scales 0.8 and 0.6, the first pass counts
		/// both and the second recounts both at 0.6, which printScale returns. No pages at all
		/// reports ErrNoPagesToPrint through FlxMessages.ThrowException.
		/// </summary>
		public void AbortCopy(LocalBinding gr, TUIRectangle paper, TUIRectangle printableArea, TXlsCellRange[] ranges, out TUIRectangle[] printAreas, out int pageCount, out TXlsCellRange firstPage, out double printScale)
		{
			pageCount = 0;
			firstPage = null;
			ResetHeadingCache();
			printAreas = new TUIRectangle[ranges.Length];
			// Fresh per-range maps sized to the number of ranges; PrepareRange fills them by
			// index.
			fMergedCells = new SavedOrigin[ranges.Length];
			fObjectsInRange = new ListWrapper[ranges.Length];
			int index = 0;
			printScale = -1;
			bool differentScales = false;
			foreach (TXlsCellRange range in ranges)
			{
				ResetHeadingCache();
				int rangePages;
				TXlsCellRange rangeFirstPage;
				TUIRectangle printArea;
				PrepareRange(gr, paper, printableArea, out printArea, range, out rangePages, out rangeFirstPage, index, ranges.Length, -1, !differentScales);
				if (printScale >= 0 && fPrintScale != printScale) differentScales = true;
				if (printScale < 0 || fPrintScale < printScale) printScale = fPrintScale;

				pageCount += rangePages;
				if (index == 0) firstPage = rangeFirstPage;
				printAreas[index] = printArea;
				index++;
			}

			if (differentScales)
			{
				index = 0;
				pageCount = 0;
				firstPage = null;
				foreach (TXlsCellRange range in ranges)
				{
					ResetHeadingCache();
					int rangePages;
					TXlsCellRange rangeFirstPage;
					TUIRectangle printArea;
					PrepareRange(gr, paper, printableArea, out printArea, range, out rangePages, out rangeFirstPage, index, ranges.Length, printScale, true);
					pageCount += rangePages;
					if (index == 0) firstPage = rangeFirstPage;
					printAreas[index] = printArea;
					index++;
				}
			}

			if (pageCount == 0) FlxMessages.ThrowException(FlxErr.ErrNoPagesToPrint);
		}

		/// <summary>
		/// No row equals -1, so the row-heading width is always measured again.
		/// </summary>
		private void ResetHeadingCache()
		{
			fRowHeadingWidth = 0;
			fRowHeadingWidthRow = -1;
			fColHeadingHeight = 0;
		}

		/// <summary>
		/// Sets up one range: titles, output, per-range state, merges, print area, and scale
		/// (computed, or fixedScale when it is not negative). When counting, pageCount is pages
		/// across times pages down, and firstPage has only Left and Top, since DrawPage finds
		/// Bottom and Right. The object lookup is then sized to that first page. Otherwise
		/// pageCount is 0 and firstPage is empty.
		/// </summary>
		private void PrepareRange(LocalBinding gr, TUIRectangle paper, TUIRectangle printableArea, out TUIRectangle printArea, TXlsCellRange range, out int pageCount, out TXlsCellRange firstPage, int rangeIndex, int rangeCount, double fixedScale, bool countPages)
		{
			MouseLLHook titles = Parse_print_titles(range);
			FPrintableArea = printableArea;
			FGraphics = gr;
			Setup_printing(range, rangeIndex, rangeCount);
			InitMergedCells(range, rangeIndex);
			printArea = GetPrintArea(paper);
			if (fixedScale < 0) CalcPrintScale(range, paper, printArea, titles);
			else fPrintScale = fixedScale;

			if (countPages)
			{
				int hPages, vPages;
				CountPages(range, printArea, out hPages, out vPages, titles);
				pageCount = hPages * vPages;
				firstPage = new TXlsCellRange();
				firstPage.Left = range.Left;
				firstPage.Top = range.Top;

				int lastRow, lastCol;
				GetPageEnd(range.Top, range.Left, out lastRow, out lastCol, range, printArea, titles);
				InitObjectsInRange(rangeIndex, range, lastRow - range.Top + 1, lastCol - range.Left + 1);
				return;
			}

			pageCount = 0;
			firstPage = new TXlsCellRange();
		}

		/// <summary>
		/// Draws one page of the current range. rangeIndex and the page cursor move on to the next
		/// page for the following call.
		/// </summary>
		public void FileHandler(LocalBinding gr, TUIRectangle paper, TXlsCellRange[] ranges, int pageNumber, TUIRectangle[] printAreas, int totalPages, bool draw, TXlsCellRange page, ref int rangeIndex)
		{
			if (rangeIndex >= printAreas.Length) FlxMessages.ThrowException(FlxErr.ErrInternal);
			DrawPage(gr, paper, ranges, pageNumber, printAreas[rangeIndex], totalPages, draw, page, ref rangeIndex);
		}

		/// <summary>
		/// Draws one page and moves page and rangeIndex on to the next. On entry page holds the
		/// page's top-left cell, and its Bottom and Right are found here. With draw false nothing
		/// is drawn and only the cursor moves. The reference style and IgnoreFormulaText are set
		/// for drawing and restored afterwards.
		/// </summary>
		private void DrawPage(LocalBinding gr, TUIRectangle paper, TXlsCellRange[] ranges, int pageNumber, TUIRectangle printArea, int totalPages, bool draw, TXlsCellRange page, ref int rangeIndex)
		{
			if (FWorkbook == null) return;

			fCurrentRange = rangeIndex;
			TXlsCellRange range = ranges[rangeIndex];
			TReferenceStyle oldReferenceStyle = FieldMap.FormulaReferenceStyle;
			bool oldIgnore = FieldMap.IgnoreFormulaText;
			try
			{
				if (FieldMap.OptionsR1C1) FieldMap.FormulaReferenceStyle = TReferenceStyle.R1C1;
				else FieldMap.FormulaReferenceStyle = TReferenceStyle.A1;
				// Formula text is only loaded when it will be shown.
				FieldMap.IgnoreFormulaText = !FWorkbook.ShowFormulaText;

				MouseLLHook titles = Parse_print_titles(range);
				FGraphics = gr;
				FGraphics.JoinScopes();
				FPrintGridLines = FWorkbook.PrintGridLines;
				FShowFormulaText = FWorkbook.ShowFormulaText;
				FGridLinesColor = FWorkbook.GridLinesColor.ToColor(FieldMap, Colors.LightGray);
				FSheetIsRightToLeft = FWorkbook.SheetIsRightToLeft;
				FGraphics.ToSteps();
				try
				{
					// Clip area is the print area padded by AChain on each side.
					TUIRectangle clipArea = TUIRectangle.FromLTRB(printArea.Left - AChain, printArea.Top - AChain, printArea.Right + AChain, printArea.Bottom + AChain);
					TUIRectangle paperRect = new TUIRectangle(paper.Left / 100d * IteratorBody, paper.Top / 100d * IteratorBody, paper.Width / 100d * IteratorBody, paper.Height / 100d * IteratorBody);
					ClassD objectRenderer = new ClassD(FWorkbook, FGraphics, FCache, fPrintScale, FHide, ActiveDocument, this);
					bool hasCells = range.ColCount > 0 && range.RowCount > 0;

					GetPageEnd(page.Top, page.Left, out page.Bottom, out page.Right, range, printArea, titles);

					if (draw)
					{
						FFormats.IsLoginRequest(page);
						try
						{
							if (Friends) DrawBackground(printArea);
							DrawHeadersAndFooters(paperRect, pageNumber, totalPages, clipArea, paperRect);

							if (FWorkbook.SheetType == TSheetType.Chart)
							{
								TShapeProperties chartProps = new TShapeProperties();
								chartProps.ShapeOptions = new TShapeOptionList();
								// Without a chart, this return still runs every enclosing finally.
								if (FieldMap.ChartCount < 1) return;

								FGraphics.VerifyProtocol(RecordedEvent.HexInteger, null);
								ScopeDocument chart = new ScopeDocument(FGraphics, FieldMap, chartProps, new FromDouble(TShadowMode.Invariant, 0), printArea, 1d, TClippingStyle.None);
								objectRenderer.Equality2(chart, 1, FCache, false);
								FGraphics.DoEmit();
							}
							else
							{
								double colHeadingHeight = 0;
								double rowHeadingWidth = 0;
								if (FWorkbook.PrintHeadings)
								{
									colHeadingHeight = ColHeadingHeight();
									rowHeadingWidth = RowHeadingWidth(range.Bottom);
								}

								double titleRowsHeight = 0;
								// Repeated title rows take space only when FatalTest for this
								// page's top row is positive. Title columns work the same way with
								// ListUsers.
								if (titles.FatalTest(page.Top) > 0) titleRowsHeight = RowsHeight(titles.Uimanager, titles.VariadicArgs3a(page.Top) + 1);
								double titleColsWidth = 0;
								if (titles.ListUsers(page.Left) > 0) titleColsWidth = ColsWidth(titles.ClrTypes, titles.TestMinusOne(page.Left) + 1);

								double vOffset = 0;
								// Vertical centering splits the unused height evenly, so 500 of
								// content in a 700-high area gives an offset of 100. The printable
								// area's top offset is then subtracted.
								if (FWorkbook.PrintVCentered)
								{
									vOffset = colHeadingHeight + titleRowsHeight + RowsHeight(page.Top, page.Bottom + 1);
									vOffset = (printArea.Bottom - printArea.Top - vOffset) / 2d;
								}
								if (FPrintableArea.Top > 0) vOffset -= FPrintableArea.Top / 100d * IteratorBody;

								double hOffset = 0;
								if (FWorkbook.PrintHCentered)
								{
									hOffset = rowHeadingWidth + titleColsWidth + ColsWidth(page.Left, page.Right + 1);
									hOffset = (printArea.Right - printArea.Left - hOffset) / 2d;
								}
								if (FPrintableArea.Left > 0) hOffset -= FPrintableArea.Left / 100d * IteratorBody;

								double top = printArea.Top + colHeadingHeight + vOffset;
								double flipWidth = printArea.Left + printArea.Right;
								TUIRectangle cornerRect, cellsRect, titleRowsRect, titleColsRect;
								// Four areas are laid out: the corner where title rows and title
								// columns meet, the title rows, the title columns, and the page's
								// own cells. Plurals makes the title areas overlap their
								// neighbours a little.
								if (FSheetIsRightToLeft)
								{
									double right = printArea.Right - rowHeadingWidth - hOffset;
									cornerRect = TUIRectangle.FromLTRB(right - titleColsWidth - Plurals, top, right, top + titleRowsHeight + Plurals);
									cellsRect = TUIRectangle.FromLTRB(printArea.Left - rowHeadingWidth - hOffset, top + titleRowsHeight, right - titleColsWidth, printArea.Bottom + colHeadingHeight + vOffset);
									titleRowsRect = TUIRectangle.FromLTRB(printArea.Left - rowHeadingWidth - hOffset, top, right - titleColsWidth, top + titleRowsHeight + Plurals);
									titleColsRect = TUIRectangle.FromLTRB(right - titleColsWidth - Plurals, top + titleRowsHeight, right, printArea.Bottom + colHeadingHeight + vOffset);
								}
								else
								{
									double left = printArea.Left + rowHeadingWidth + hOffset;
									cornerRect = TUIRectangle.FromLTRB(left, top, left + titleColsWidth + Plurals, top + titleRowsHeight + Plurals);
									cellsRect = TUIRectangle.FromLTRB(left + titleColsWidth, top + titleRowsHeight, printArea.Right + rowHeadingWidth + hOffset, printArea.Bottom + colHeadingHeight + vOffset);
									titleRowsRect = TUIRectangle.FromLTRB(left + titleColsWidth, top, printArea.Right + rowHeadingWidth + hOffset, top + titleRowsHeight + Plurals);
									titleColsRect = TUIRectangle.FromLTRB(left, top + titleRowsHeight, left + titleColsWidth + Plurals, printArea.Bottom + colHeadingHeight + vOffset);
								}

								int lastTitleRow = titles.VariadicArgs3a(page.Top);
								int lastTitleCol = titles.TestMinusOne(page.Left);
								TXlsCellRange cornerRange = new TXlsCellRange(titles.Uimanager, titles.ClrTypes, lastTitleRow, lastTitleCol);
								TXlsCellRange titleRowsRange = new TXlsCellRange(titles.Uimanager, page.Left, lastTitleRow, page.Right);
								TXlsCellRange titleColsRange = new TXlsCellRange(page.Top, titles.ClrTypes, page.Bottom, lastTitleCol);
								RuleBuilder spilledCells = new RuleBuilder();

								// Two passes run over the same areas. The first paints fills and
								// text; the second draws borders, gridlines, objects, hyperlinks
								// and comments, so lines and objects end up above every area's
								// contents. spilledCells is shared, so the second pass knows which
								// lines overflowing text covers.
								if (cornerRange.RowCount > 0 && cornerRange.ColCount > 0) DrawArea(hasCells, cornerRect, cornerRange, true, spilledCells, objectRenderer, true, GivenCodeThen.HttpPipe);
								if (titleRowsRange.RowCount > 0) DrawArea(hasCells, titleRowsRect, titleRowsRange, true, spilledCells, objectRenderer, true, GivenCodeThen.ColumnJobGroup);
								if (titleColsRange.ColCount > 0) DrawArea(hasCells, titleColsRect, titleColsRange, true, spilledCells, objectRenderer, true, GivenCodeThen.VersionField);
								DrawArea(hasCells, cellsRect, page, true, spilledCells, objectRenderer, false, GivenCodeThen.ModuleRef);

								if (cornerRange.RowCount > 0 && cornerRange.ColCount > 0) DrawArea(hasCells, cornerRect, cornerRange, false, spilledCells, objectRenderer, true, GivenCodeThen.HttpPipe);
								if (titleRowsRange.RowCount > 0) DrawArea(hasCells, titleRowsRect, titleRowsRange, false, spilledCells, objectRenderer, true, GivenCodeThen.ColumnJobGroup);
								if (titleColsRange.ColCount > 0) DrawArea(hasCells, titleColsRect, titleColsRange, false, spilledCells, objectRenderer, true, GivenCodeThen.VersionField);
								DrawArea(hasCells, cellsRect, page, false, spilledCells, objectRenderer, false, GivenCodeThen.ModuleRef);

								DrawHeadings(clipArea, flipWidth, paperRect, hOffset, vOffset, page, titles, range.Bottom);
							}
						}
						finally
						{
							FFormats.TranslateEvent();
						}
					}

					// LeftToRight moves across and then down; otherwise the cursor moves down and
					// then across. For 2 by 2 pages across gives top-left, top-right, bottom-left,
					// bottom-right, and down gives top-left, bottom-left, top-right, bottom-right.
					if ((FWorkbook.PrintOptions & TPrintOptions.LeftToRight) != 0)
					{
						page.Left = page.Right + 1;
						if (page.Left > range.Right)
						{
							page.Left = range.Left;
							page.Top = page.Bottom + 1;
						}
					}
					else
					{
						page.Top = page.Bottom + 1;
						if (page.Top > range.Bottom)
						{
							page.Top = range.Top;
							page.Left = page.Right + 1;
						}
					}

					// Past the range's end the cursor moves to the next range's top-left.
					// rangeIndex may then equal ranges.Length, which FileHandler refuses.
					if (page.Top > range.Bottom || page.Left > range.Right)
					{
						rangeIndex++;
						if (rangeIndex < ranges.Length)
						{
							page.Top = ranges[rangeIndex].Top;
							page.Left = ranges[rangeIndex].Left;
						}
					}
				}
				finally
				{
					if (FGraphics != null) FGraphics.GetLastEpoch();
				}
			}
			finally
			{
				FieldMap.IgnoreFormulaText = oldIgnore;
				FieldMap.FormulaReferenceStyle = oldReferenceStyle;
			}
		}

		/// <summary>
		/// Fills the print area with a texture brush of the sheet background image. Its scale is
		/// the image's points per pixel (1 for an image 0 pixels wide) times the print scale.
		/// </summary>
		private void DrawBackground(TUIRectangle rect)
		{
			TXlsImgType imgType;
			byte[] imgData = FieldMap.GetSheetBackground(out imgType);
			if (imgData != null && imgData.Length != 0)
			{
				using (MemoryStream ms = new MemoryStream(imgData))
				using (TUIImage img = TUIImage.FromStream(ms))
				{
					double resolution = img.Width == 0 ? 1 : img.WidthInPoints / img.Width;
					using (TUITextureBrush brush = TUITextureBrush.Create(img, Convertible.EnableAsync(TFillType.Background, ref rect, fPrintScale * resolution, img), FGraphics.FixRootDest()))
					{
						FGraphics.Unregister(brush, rect);
					}
				}
			}
		}

		/// <summary>
		/// Draws the column-heading band across the title columns and then the page's columns, and
		/// the row-heading band down the title rows and then the page's rows. It then draws the
		/// heading separators and the frame. x and y end at the right and bottom of the drawn
		/// cells, which sizes the frame. Labels are skipped for columns or rows narrower than
		/// AChain / 10.
		/// </summary>
		private void DrawHeadings(TUIRectangle clipArea, double flipWidth, TUIRectangle paperRect, double hOffset, double vOffset, TXlsCellRange page, MouseLLHook titles, int lastRow)
		{
			bool printHeadings = FWorkbook.PrintHeadings;
			TFlxFont font = FWorkbook.GetDefaultFontNormalStyle;
			TUIFont uiFont = FCache.TryCacheChunk(font, fPrintScale);
			TUITextDecoration decoration = ExcelFont.ConvertTextDecoration(font);
			using (TUIPen pen = TUIPen.Create(Colors.Black))
			{
				pen.Width = AChain;
				double x = printHeadings ? RowHeadingWidth(lastRow) : 0;
				x += clipArea.Left + AChain + hOffset;
				double y;
				// Indexes before page.Left stand for repeated title columns. With title columns
				// 1..2 (ClrTypes 1, ListUsers 2) and page.Left 10, c = 8 and 9 map to columns 1
				// and 2, and from 10 on they are the page's own.
				for (int c = page.Left - titles.ListUsers(page.Left); c <= page.Right; c++)
				{
					int col = c;
					if (c < page.Left) col = titles.ClrTypes + (c - page.Left + titles.ListUsers(page.Left));

					double nextX = x + GetColumnWidth(col);
					if (printHeadings)
					{
						double lineX = FlipX(x, flipWidth);
						FGraphics.GetWatermark(OrderedRect(FlipX(x - AChain, flipWidth), clipArea.Top + vOffset, FlipX(nextX + AChain, flipWidth), clipArea.Top + vOffset + ColHeadingHeight() + AChain));
						FGraphics.CreateToolBar(pen, lineX, clipArea.Top + vOffset, lineX, clipArea.Top + vOffset + ColHeadingHeight() + AChain);
						if (nextX - x > AChain / 10)
						{
							FGraphics.GetWatermark(OrderedRect(lineX, clipArea.Top + vOffset, FlipX(nextX, flipWidth), clipArea.Top + vOffset + ColHeadingHeight() + AChain));
							NumberExpr label = new NumberExpr((TRichString)(FieldMap.OptionsR1C1 ? col.ToString(CultureInfo.CurrentCulture) : TCellAddress.EncodeColumn(col)), TFlxReadingOrder.Context);
							double labelWidth = FGraphics.SetAutoIncPK(label, uiFont, new TPointF(0, 0), null).Width;
							double signedWidth = FSheetIsRightToLeft ? -labelWidth : labelWidth;
							// The label is centered between x and nextX. On right-to-left sheets
							// the width changes sign before mirroring, so the label stays
							// centered.
							double labelX = FlipX((x + nextX - signedWidth) / 2d, flipWidth);
							FGraphics.GetLog(label, uiFont, decoration, FGraphics.PaddingFactor, ref labelX, clipArea.Top + vOffset + ColHeadingHeight(), false, labelWidth, null);
						}
					}
					x = nextX;
				}

				y = printHeadings ? ColHeadingHeight() : 0;
				y += clipArea.Top + AChain + vOffset;
				for (int r = page.Top - titles.FatalTest(page.Top); r <= page.Bottom; r++)
				{
					int row = r;
					if (r < page.Top) row = titles.Uimanager + (r - page.Top + titles.FatalTest(page.Top));

					double nextY = y + GetRowHeight(row);
					if (printHeadings)
					{
						double headLeft = FlipX(clipArea.Left + hOffset, flipWidth);
						double headRight = FlipX(clipArea.Left + hOffset + RowHeadingWidth(lastRow) + AChain, flipWidth);
						FGraphics.GetWatermark(OrderedRect(headLeft, y - AChain, headRight, nextY + AChain));
						FGraphics.CreateToolBar(pen, headLeft, y, headRight, y);
						if (nextY - y > AChain / 10)
						{
							FGraphics.GetWatermark(OrderedRect(headLeft, y, headRight, nextY));
							NumberExpr label = new NumberExpr((TRichString)row.ToString(CultureInfo.CurrentCulture), TFlxReadingOrder.Context);
							double labelWidth = FGraphics.SetAutoIncPK(label, uiFont, new TPointF(0, 0), null).Width;
							double signedWidth = FSheetIsRightToLeft ? -labelWidth : labelWidth;
							double labelX = FlipX(clipArea.Left + hOffset + (RowHeadingWidth(lastRow) - signedWidth) / 2d, flipWidth);
							FGraphics.GetLog(label, uiFont, decoration, FGraphics.PaddingFactor, ref labelX, nextY, false, labelWidth, null);
						}
					}
					y = nextY;
				}

				if (printHeadings || FWorkbook.PrintGridLines)
				{
					FGraphics.GetWatermark(paperRect);
				}

				if (printHeadings)
				{
					double headLeft = FlipX(clipArea.Left + hOffset, flipWidth);
					double headRight = FlipX(clipArea.Left + hOffset + RowHeadingWidth(lastRow) + AChain, flipWidth);
					FGraphics.CreateToolBar(pen, headRight, clipArea.Top + vOffset, FlipX(clipArea.Left + RowHeadingWidth(lastRow) + AChain + hOffset, flipWidth), y);
					FGraphics.CreateToolBar(pen, headLeft, clipArea.Top + vOffset + ColHeadingHeight() + AChain, FlipX(x, flipWidth), clipArea.Top + ColHeadingHeight() + AChain + vOffset);
				}

				// The frame spans from the heading start to the last column and row. On
				// right-to-left sheets it moves left by its width after mirroring.
				if (printHeadings || FWorkbook.PrintGridLines)
				{
					double frameWidth = x - clipArea.Left - hOffset;
					double rtlShift = FSheetIsRightToLeft ? frameWidth : 0;
					FGraphics.EnterBlock(pen, FlipX(clipArea.Left + hOffset, flipWidth) - rtlShift, clipArea.Top + vOffset, frameWidth, y - clipArea.Top - vOffset);
				}
			}
		}

		/// <summary>
		/// Swaps x values that mirroring left in reverse order.
		/// </summary>
		private TUIRectangle OrderedRect(double x1, double y1, double x2, double y2)
		{
			if (x1 > x2) return TUIRectangle.FromLTRB(x2, y1, x1, y2);
			return TUIRectangle.FromLTRB(x1, y1, x2, y2);
		}

		/// <summary>
		/// Draws one page area in one of the two passes. With drawCells true it paints fills and
		/// cell text. With drawCells false it draws borders and gridlines, and gridRect shrinks to
		/// the drawn grid when gridlines or headings print. Objects, hyperlinks and comments are
		/// then drawn in that pass even for an empty area.
		/// </summary>
		protected void DrawArea(bool hasCells, TUIRectangle areaRect, TXlsCellRange cells, bool drawCells, RuleBuilder spilledCells, ClassD objectRenderer, bool isTitle, GivenCodeThen area)
		{
			TUIRectangle clipRect = TUIRectangle.FromLTRB(areaRect.Left - AChain, areaRect.Top - AChain, areaRect.Right + AChain, areaRect.Bottom + AChain);
			TUIRectangle cellsClip;
			TUIRectangle gridRect;
			if (FSheetIsRightToLeft)
			{
				// cellsClip is the clip limited to the cells' real size, anchored at the right
				// edge on right-to-left sheets.
				double w = Math.Min(clipRect.Width, ColsWidth(cells.Left, cells.Right + 1));
				cellsClip = new TUIRectangle(clipRect.Right - w, clipRect.Top, w, Math.Min(clipRect.Height, RowsHeight(cells.Top, cells.Bottom + 1)));
			}
			else
			{
				cellsClip = new TUIRectangle(clipRect.Left, clipRect.Top, Math.Min(clipRect.Width, ColsWidth(cells.Left, cells.Right + 1)), Math.Min(clipRect.Height, RowsHeight(cells.Top, cells.Bottom + 1)));
			}

			// A one-cell range on a sheet without stored cells counts as empty, so only objects,
			// links and comments are drawn.
			bool isEmpty = !hasCells || (cells.RowCount <= 1 && cells.ColCount <= 1 && SheetIsEmpty());
			FGraphics.GetWatermark(clipRect);
			gridRect = areaRect;
			if (!isEmpty)
			{
				if (drawCells)
				{
					DrawFills(cells, areaRect);
					bool tagged = BeginAreaTag(area);
					DrawCells(ref areaRect, cells, spilledCells, ref cellsClip, area);
					if (tagged) FGraphics.DoEmit();
				}
				else
				{
					double height = 0;
					double width = 0;
					FGraphics.GetWatermark(TUIRectangle.Inflate(clipRect, Plurals, Plurals));
					GenerateSecret(cells, areaRect, spilledCells, out height, out width, isTitle);
					if (FPrintGridLines || FWorkbook.PrintHeadings)
					{
						if (FSheetIsRightToLeft) gridRect = new TUIRectangle(areaRect.Right - width, areaRect.Top, width, height);
						else gridRect = new TUIRectangle(areaRect.Left, areaRect.Top, width, height);
						FGraphics.GetWatermark(gridRect);
					}
				}
			}

			if (!drawCells)
			{
				DrawObjects(cells, gridRect, objectRenderer);
				DrawHyperlinks(cells, gridRect);
				DrawComments(cells, gridRect);
			}
		}

		/// <summary>
		/// Empty means no row has stored cells and row 1's format has no fill or border.
		/// </summary>
		private bool SheetIsEmpty()
		{
			int rowCount = FieldMap.RowCount;
			for (int row = 1; row <= rowCount; row++)
			{
				if (FieldMap.ColCountInRow(row) > 0) return false;
			}
			return !HasFillOrBorders(FWorkbook.GetFormat(FWorkbook.GetRowFormat(1)));
		}

		/// <summary>
		/// Opens a labelled tag for title areas. The main area returns false, because it is tagged
		/// per cell and per row instead.
		/// </summary>
		private bool BeginAreaTag(GivenCodeThen area)
		{
			switch (area)
			{
				case GivenCodeThen.ColumnJobGroup:
					FGraphics.VerifyProtocol(RecordedEvent.DbTransaction, "Header rows");
					return true;
				case GivenCodeThen.VersionField:
					FGraphics.VerifyProtocol(RecordedEvent.PostIncrement, "Header columns");
					return true;
				case GivenCodeThen.HttpPipe:
					FGraphics.VerifyProtocol(RecordedEvent.UniqueColors, "Header rows and columns");
					return true;
				default:
					return false;
			}
		}

		/// <summary>
		/// Runs only when there is at least one object. It uses the range's prepared lookup when
		/// PrepareRange built one; otherwise it takes every object, with OperationState set to its
		/// index.
		/// </summary>
		private void DrawObjects(TXlsCellRange cells, TUIRectangle rect, ClassD objectRenderer)
		{
			if (FWorkbook.ObjectCount + 1 > 1)
			{
				MethodSymbols shapes = null;
				if (fObjectsInRange != null)
				{
					shapes = fObjectsInRange[fCurrentRange].Respond(cells.Top, cells.Left, cells.Bottom, cells.Right);
				}
				else
				{
					shapes = new MethodSymbols();
					for (int i = 1; i <= FWorkbook.ObjectCount; i++)
					{
						TShapeProperties props = FWorkbook.GetObjectProperties(i, true);
						props.OperationState = i;
						shapes.IsSassOrScss(props);
					}
				}
				objectRenderer.Logical4(FWorkbook, shapes, cells, rect, false);
			}
		}

		private void DrawCells(ref TUIRectangle pageRect, TXlsCellRange cells, RuleBuilder spilledCells, ref TUIRectangle clipRect, GivenCodeThen area)
		{
			DrawCellRows(ref pageRect, cells, spilledCells, ref clipRect, area);
		}

		/// <summary>
		/// On an area's first row after row 1, a merge starting above is drawn from its own
		/// top-left so its text shows on this page too. Merges starting left of the area are left
		/// to DrawLeftEdgeCell. lastMergedCol lets the caller skip the rest of that merge's
		/// columns.
		/// </summary>
		private void DrawMergedFromAbove(ref TUIRectangle pageRect, ref TXlsCellRange cells, RuleBuilder spilledCells, ref TUIRectangle clipRect, int row, int col, ref int lastMergedCol, GivenCodeThen area)
		{
			bool isMerged;
			TXlsCellRange merged = Get_merged_range(row, col, out isMerged);
			if (merged != null && merged.Top < row)
			{
				if (merged.Left >= cells.Left)
				{
					TUIRectangle cellRect = GetCellRect(merged.Top, merged.Left, ref pageRect, ref cells);
					DrawCell(merged.Left, merged.Top, col, row, cellRect, clipRect, spilledCells, true, false, ScreenBlendOp.ExternalHttp, area);
				}
				lastMergedCol = merged.Right;
			}
		}

		/// <summary>
		/// Handles the first column of an area that does not start at column 1. A merge covering it
		/// that starts to the left or above is drawn from its top-left when it starts on or below
		/// the area's top or left of the area. lastMergedRow then skips the rows it covers. An
		/// empty single cell takes overflow from the left only, so text from a column before the
		/// area that reaches into it appears.
		/// </summary>
		private void DrawLeftEdgeCell(ref TUIRectangle pageRect, ref TXlsCellRange cells, RuleBuilder spilledCells, ref TUIRectangle clipRect, int row, int col, ref int lastMergedRow, GivenCodeThen area)
		{
			bool isMerged;
			TXlsCellRange merged = Get_merged_range(row, col, out isMerged);
			if (merged != null)
			{
				if (merged.Top != merged.Bottom || merged.Left != merged.Right)
				{
					if (merged.Left < col || merged.Top < row)
					{
						if (merged.Top >= cells.Top || merged.Left < cells.Left)
						{
							TUIRectangle mergedRect = GetCellRect(merged.Top, merged.Left, ref pageRect, ref cells);
							DrawCell(merged.Left, merged.Top, col, row, mergedRect, clipRect, spilledCells, true, false, ScreenBlendOp.Eclass, area);
						}
					}
					lastMergedRow = merged.Bottom;
					return;
				}
			}

			if (Is_empty(row, col))
			{
				TUIRectangle cellRect = GetCellRect(row, col, ref pageRect, ref cells);
				DrawCell(col, row, col, row, cellRect, clipRect, spilledCells, true, true, ScreenBlendOp.Eclass, area);
			}
		}

		/// <summary>
		/// Same for the area's last column, except that merges are only skipped for their rows. An
		/// empty cell takes overflow from the right only.
		/// </summary>
		private void DrawRightEdgeCell(ref TUIRectangle pageRect, ref TXlsCellRange cells, RuleBuilder spilledCells, ref TUIRectangle clipRect, int row, int col, ref int lastMergedRow, GivenCodeThen area)
		{
			bool isMerged;
			TXlsCellRange merged = Get_merged_range(row, col, out isMerged);
			if (merged != null)
			{
				if (merged.Top != merged.Bottom || merged.Left != merged.Right)
				{
					lastMergedRow = merged.Bottom;
					return;
				}
			}

			if (Is_empty(row, col))
			{
				TUIRectangle cellRect = GetCellRect(row, col, ref pageRect, ref cells);
				DrawCell(col, row, col, row, cellRect, clipRect, spilledCells, true, true, ScreenBlendOp.Registrations, area);
			}
		}

		/// <summary>
		/// Per row it handles the left edge, the stored cells and the right edge. For the main area
		/// it calls TestHour with the row's offset and the ExternToken read before the row was
		/// drawn. y advances by each row's height from pageRect.Top.
		/// </summary>
		private void DrawCellRows(ref TUIRectangle pageRect, TXlsCellRange cells, RuleBuilder spilledCells, ref TUIRectangle clipRect, GivenCodeThen area)
		{
			double y = pageRect.Top;
			int row = cells.Top;
			int lastLeftMerged = -1;
			int lastRightMerged = -1;
			for (; row <= cells.Bottom; row++)
			{
				double x = 0;
				int rowTag = FGraphics.ExternToken;
				if (cells.Left > 1 && row > lastLeftMerged)
				{
					DrawLeftEdgeCell(ref pageRect, ref cells, spilledCells, ref clipRect, row, cells.Left, ref lastLeftMerged, area);
				}

				DrawRowCells(ref pageRect, cells, spilledCells, ref clipRect, row, y, ref x, area);

				if (row > lastRightMerged)
				{
					DrawRightEdgeCell(ref pageRect, ref cells, spilledCells, ref clipRect, row, cells.Right, ref lastRightMerged, area);
				}

				if (area == GivenCodeThen.ModuleRef)
				{
					FGraphics.TestHour(row - cells.Top, rowTag);
				}
				y += GetRowHeight(row);
			}
		}

		/// <summary>
		/// Walks the row's stored cells within the area and draws each non-empty one with overflow
		/// allowed both ways. x adds the widths of the columns passed, relative to the area's left
		/// edge, or its right edge on right-to-left sheets. With the area starting at column 2 and
		/// stored cells in 2 and 5, column 5 sits at the widths of 2, 3 and 4.
		/// </summary>
		private void DrawRowCells(ref TUIRectangle pageRect, TXlsCellRange cells, RuleBuilder spilledCells, ref TUIRectangle clipRect, int row, double y, ref double x, GivenCodeThen area)
		{
			int firstIndex = FieldMap.ColToIndex(row, cells.Left);
			int lastIndex = FieldMap.ColToIndex(row, cells.Right);
			int lastColCounted = cells.Left;
			int lastMergedCol = -1;
			for (int index = firstIndex; index <= lastIndex; index++)
			{
				int col = FieldMap.ColFromIndex(row, index);
				if (col <= cells.Right && col >= cells.Left)
				{
					if (row > 1 && row == cells.Top && col > lastMergedCol)
					{
						DrawMergedFromAbove(ref pageRect, ref cells, spilledCells, ref clipRect, row, col, ref lastMergedCol, area);
					}

					for (int c = lastColCounted; c < col; c++)
					{
						x += GetColumnWidth(c);
					}
					lastColCounted = col;

					if (col >= cells.Left && col <= cells.Right && !Is_empty(row, col))
					{
						TUIRectangle cellRect;
						if (FSheetIsRightToLeft)
						{
							cellRect = TUIRectangle.FromLTRB(pageRect.Right - (x + GetColumnWidth(col)), y, pageRect.Right - x, y + GetRowHeight(row));
						}
						else
						{
							cellRect = TUIRectangle.FromLTRB(pageRect.Left + x, y, pageRect.Left + (x + GetColumnWidth(col)), y + GetRowHeight(row));
						}
						DrawCell(col, row, col, row, cellRect, clipRect, spilledCells, true, false, ScreenBlendOp.ExternalHttp, area);
					}
				}
			}

			// x ends at the area's far edge.
			for (int c = lastColCounted; c <= cells.Right; c++)
			{
				x += GetColumnWidth(c);
			}
		}

		/// <summary>
		/// Medium and slanted dash variants share the dash patterns of the thin ones. Styles
		/// without a pattern are drawn solid.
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
					return TUIDashStyle.DashDotDot;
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
		/// Side values map to Left (StateVisible), Top (ResolveVisitor), Right (TrySym) and Bottom
		/// (RenderContext). Any other value raises an internal error.
		/// </summary>
		private static TFlxOneBorder GetBorder(TFlxBorders borders, ReadProcessor side)
		{
			switch (side)
			{
				case ReadProcessor.StateVisible:
					return borders.Left;
				case ReadProcessor.ResolveVisitor:
					return borders.Top;
				case ReadProcessor.TrySym:
					return borders.Right;
				case ReadProcessor.RenderContext:
					return borders.Bottom;
				default:
					FlxMessages.ThrowException(FlxErr.ErrInternal);
					return borders.Left;
			}
		}

		/// <summary>
		/// Ranking used when two cells share an edge, or when a line meets a perpendicular border.
		/// Higher wins, Double ranks highest, and unknown styles rank like None.
		/// </summary>
		private static int BorderWeight(TFlxBorderStyle style)
		{
			switch (style)
			{
				case TFlxBorderStyle.None: return 0;
				case TFlxBorderStyle.Hair: return 1;
				case TFlxBorderStyle.Thin: return 2;
				case TFlxBorderStyle.Dotted: return 3;
				case TFlxBorderStyle.Dashed: return 4;
				case TFlxBorderStyle.Dash_dot: return 5;
				case TFlxBorderStyle.Dash_dot_dot: return 6;
				case TFlxBorderStyle.Medium: return 7;
				case TFlxBorderStyle.Medium_dashed: return 8;
				case TFlxBorderStyle.Medium_dash_dot: return 9;
				case TFlxBorderStyle.Medium_dash_dot_dot: return 10;
				case TFlxBorderStyle.Slanted_dash_dot: return 11;
				case TFlxBorderStyle.Thick: return 12;
				case TFlxBorderStyle.Double: return 13;
				default: return 0;
			}
		}

		/// <summary>
		/// Border drawn on the edge between this cell and the neighbour at (row, col). A null fmt
		/// means this cell is outside range, so the neighbour's facing side is used if the
		/// neighbour is inside, and none otherwise. Otherwise the heavier of the two sides wins,
		/// with ties going to this cell: Thin against a neighbour's Medium gives Medium. Neighbours
		/// outside range never contribute.
		/// </summary>
		private TFlxOneBorder GetSharedBorder(TFlxFormat fmt, int row, int col, TXlsCellRange range, ReadProcessor side, ReadProcessor otherSide)
		{
			if (fmt == null)
			{
				if (row < range.Top || row > range.Bottom || col < range.Left || col > range.Right) return new TFlxOneBorder(TFlxBorderStyle.None, TExcelColor.Automatic);
				return GetBorder(Get_complete_format_at_cell(row, col).Borders, otherSide);
			}

			TFlxOneBorder own = GetBorder(fmt.Borders, side);
			if (row < range.Top || row > range.Bottom || col < range.Left || col > range.Right) return own;

			TFlxOneBorder other = GetBorder(Get_complete_format_at_cell(row, col).Borders, otherSide);
			if (BorderWeight(other.Style) > BorderWeight(own.Style)) return other;
			return own;
		}

		private TFlxBorders GetCellBorders(int row, int col, TXlsCellRange range)
		{
			bool hasFill;
			return GetCellBorders(row, col, false, range, out hasFill);
		}

		/// <summary>
		/// Resolves a cell's four borders against its neighbours, and adds its diagonal and whether
		/// it has a fill. onlyTopLeft skips bottom and right, which the line sweeps never need,
		/// because each shared edge is handled as the top or left of the next cell. Edges inside
		/// merges are cleared.
		/// </summary>
		private TFlxBorders GetCellBorders(int row, int col, bool onlyTopLeft, TXlsCellRange range, out bool hasFill)
		{
			TFlxBorders borders = new TFlxBorders();
			TFlxFormat fmt;
			if (row < range.Top || row > range.Bottom || col < range.Left || col > range.Right) fmt = null;
			else fmt = Get_complete_format_at_cell(row, col);

			borders.Top = GetSharedBorder(fmt, row - 1, col, range, ReadProcessor.ResolveVisitor, ReadProcessor.RenderContext);
			borders.Left = GetSharedBorder(fmt, row, col - 1, range, ReadProcessor.StateVisible, ReadProcessor.TrySym);
			if (!onlyTopLeft)
			{
				borders.Bottom = GetSharedBorder(fmt, row + 1, col, range, ReadProcessor.RenderContext, ReadProcessor.ResolveVisitor);
				borders.Right = GetSharedBorder(fmt, row, col + 1, range, ReadProcessor.TrySym, ReadProcessor.StateVisible);
			}

			if (fmt != null)
			{
				borders.DiagonalStyle = fmt.Borders.DiagonalStyle;
				borders.Diagonal = fmt.Borders.Diagonal;
				hasFill = fmt.FillPattern.Pattern > TFlxPatternStyle.None;
			}
			else hasFill = false;

			RemoveMergedInnerBorders(row, col, borders);
			return borders;
		}

		/// <summary>
		/// Edges lying inside a real merged range get no border.
		/// </summary>
		private void RemoveMergedInnerBorders(int row, int col, TFlxBorders borders)
		{
			TXlsCellRange merged = null;
			bool isMerged = false;
			if (row <= FlxConsts.Max_Rows + 1 && col <= FlxConsts.Max_Columns + 1) merged = Get_merged_range(row, col, out isMerged);

			if (merged != null && isMerged)
			{
				if (row > merged.Top) borders.Top = new TFlxOneBorder(TFlxBorderStyle.None, TExcelColor.Automatic);
				if (row < merged.Bottom) borders.Bottom = new TFlxOneBorder(TFlxBorderStyle.None, TExcelColor.Automatic);
				if (col > merged.Left) borders.Left = new TFlxOneBorder(TFlxBorderStyle.None, TExcelColor.Automatic);
				if (col < merged.Right) borders.Right = new TFlxOneBorder(TFlxBorderStyle.None, TExcelColor.Automatic);
			}
		}

		/// <summary>
		/// How far a line reaches past a corner to cover the perpendicular border there: 0.36 of
		/// that border's width minus the scaled overlap. At scale 1, Medium gives 2 * 0.36 - 0.18 =
		/// 0.54, and Double gives 1 * 0.36 - 0.18 + 0.72 = 0.9.
		/// </summary>
		private double BorderOffset(TFlxBorders borders, ReadProcessor side)
		{
			TFlxOneBorder border = GetBorder(borders, side);
			if (border.Style == TFlxBorderStyle.None) return 0;
			if (border.Style == TFlxBorderStyle.Double) return BorderWidth(TFlxBorderStyle.Thin) * 0.36 - BorderOverlap * fPrintScale + DoubleLineGap;
			return BorderWidth(border.Style) * 0.36 - BorderOverlap * fPrintScale;
		}

		/// <summary>
		/// Scaled stroke width by style: 1/6 for None and Hair, 2 for the medium family, 3 for
		/// Thick, and 1 for all others, including Double.
		/// </summary>
		private double BorderWidth(TFlxBorderStyle style)
		{
			switch (style)
			{
				case TFlxBorderStyle.None:
				case TFlxBorderStyle.Hair:
					return 1d / 6d * fPrintScale;
				case TFlxBorderStyle.Medium:
				case TFlxBorderStyle.Medium_dashed:
				case TFlxBorderStyle.Medium_dash_dot:
				case TFlxBorderStyle.Medium_dash_dot_dot:
				case TFlxBorderStyle.Slanted_dash_dot:
					return 2d * fPrintScale;
				case TFlxBorderStyle.Thick:
					return 3d * fPrintScale;
				default:
					return 1d * fPrintScale;
			}
		}

		/// <summary>
		/// Reuses the pen, changing colour and dash only when they differ. The width is the style
		/// width times 72 / 100, so Thick at scale 1 is 2.16.
		/// </summary>
		private void SetupPen(TUIPen pen, TUIColor color, TFlxBorderStyle style)
		{
			if (pen.Color != color) pen.Color = color;
			TUIDashStyle dashStyle = GetDashStyle(style);
			if (pen.DashStyle != dashStyle) pen.DashStyle = dashStyle;
			double width = BorderWidth(style);
			pen.Width = width * IteratorBody / 100d;
		}

		/// <summary>
		/// Works out how far one end of a line reaches, from the perpendicular borders at that
		/// corner. It looks at the end cell's side and, when inside the sheet, the neighbour across
		/// the line at (row + dRow, col + dCol). maxOffset is the larger. With stopBefore, all
		/// three are negated and shortened by a further 0.36 * scale, so the line stops short of a
		/// heavier border. Double corners pull all three back by two gaps.
		/// </summary>
		private void CalcBorderOffsets(int row, int col, int dRow, int dCol, TXlsCellRange range, ReadProcessor side, ReadProcessor lineSide, TFlxBorderStyle lineStyle, bool stopBefore,
			out TFlxBorders borders, out double offset, out TFlxBorders nextBorders, out double nextOffset, out double maxOffset)
		{
			borders = GetCellBorders(row, col, range);
			offset = BorderOffset(borders, side);
			nextBorders = null;
			if (row + dRow >= 1 && row + dRow <= FlxConsts.Max_Rows + 1 && col + dCol >= 1 && col + dCol <= FlxConsts.Max_Columns + 1)
			{
				nextBorders = GetCellBorders(row + dRow, col + dCol, range);
			}

			nextOffset = offset;
			if (nextBorders != null) nextOffset = BorderOffset(nextBorders, side);
			maxOffset = Math.Max(nextOffset, offset);

			if (stopBefore)
			{
				maxOffset = -maxOffset - 0.36 * fPrintScale;
				nextOffset = -nextOffset - 0.36 * fPrintScale;
				offset = -offset - 0.36 * fPrintScale;
				return;
			}

			bool isDouble = GetBorder(borders, side).Style == TFlxBorderStyle.Double;
			bool nextIsDouble = nextBorders != null && GetBorder(nextBorders, side).Style == TFlxBorderStyle.Double;
			bool neighbourIsDouble = false;
			// The check on the cell past the end is skipped when the line itself is double.
			if (lineStyle != TFlxBorderStyle.Double && isDouble ^ nextIsDouble)
			{
				neighbourIsDouble = NeighbourHasDoubleBorder(row, col, range, side, lineSide);
			}

			if ((isDouble && nextIsDouble) || (isDouble && neighbourIsDouble) || (nextIsDouble && neighbourIsDouble))
			{
				double gap = 2d * DoubleLineGap;
				maxOffset -= gap;
				nextOffset -= gap;
				offset -= gap;
			}
		}

		/// <summary>
		/// Looks one cell past the end, in the direction of side, and checks whether that cell's
		/// otherSide border is double. Cells outside the sheet count as not double.
		/// </summary>
		private bool NeighbourHasDoubleBorder(int row, int col, TXlsCellRange range, ReadProcessor side, ReadProcessor otherSide)
		{
			int dRow = 0;
			int dCol = 0;
			switch (side)
			{
				case ReadProcessor.StateVisible: dCol = -1; break;
				case ReadProcessor.TrySym: dCol = 1; break;
				case ReadProcessor.ResolveVisitor: dRow = -1; break;
				case ReadProcessor.RenderContext: dRow = 1; break;
			}

			if (row + dRow >= 1 && row + dRow <= FlxConsts.Max_Rows + 1 && col + dCol >= 1 && col + dCol <= FlxConsts.Max_Columns + 1)
			{
				return GetBorder(GetCellBorders(row + dRow, col + dCol, range), otherSide).Style == TFlxBorderStyle.Double;
			}
			return false;
		}

		/// <summary>
		/// When only one of the two perpendicular borders is double, the stroke on the other cell's
		/// side takes the double's offset, and the double's own stroke is pulled back by two gaps.
		/// </summary>
		private void AdjustDoubleJoin(TFlxBorders borders, TFlxBorders nextBorders, ReadProcessor side, ref double offset, ref double nextOffset)
		{
			bool isDouble = GetBorder(borders, side).Style == TFlxBorderStyle.Double;
			bool nextIsDouble = nextBorders != null && GetBorder(nextBorders, side).Style == TFlxBorderStyle.Double;
			if (isDouble && !nextIsDouble)
			{
				double gap = 2d * DoubleLineGap;
				nextOffset = offset;
				offset -= gap;
				return;
			}
			if (nextIsDouble && !isDouble)
			{
				double gap = 2d * DoubleLineGap;
				offset = nextOffset;
				nextOffset -= gap;
			}
		}

		/// <summary>
		/// Shortens a double line by DiagonalGap where it meets a double diagonal in the given
		/// direction or in both. Inside a merge only the merge's outer edges on the given sides
		/// count, and other cells of the merge return unchanged. Unexpected sides raise an internal
		/// error.
		/// </summary>
		private void AdjustForDoubleDiagonal(int row, int col, TFlxBorders borders, TFlxDiagonalBorder diagonal, ReadProcessor vertSide, ReadProcessor horizSide, ref double offset)
		{
			if (borders == null) return;
			if (borders.DiagonalStyle == TFlxDiagonalBorder.Both || borders.DiagonalStyle == diagonal)
			{
				if (borders.Diagonal.Style == TFlxBorderStyle.Double)
				{
					TXlsCellRange merged = null;
					bool isMerged = false;
					if (row <= FlxConsts.Max_Rows + 1 && col <= FlxConsts.Max_Columns + 1) merged = Get_merged_range(row, col, out isMerged);

					if (merged != null && isMerged)
					{
						switch (horizSide)
						{
							case ReadProcessor.StateVisible:
								if (col != merged.Left) return;
								break;
							case ReadProcessor.TrySym:
								if (col != merged.Right) return;
								break;
							default:
								FlxMessages.ThrowException(FlxErr.ErrInternal);
								break;
						}

						switch (vertSide)
						{
							case ReadProcessor.ResolveVisitor:
								if (row != merged.Top) return;
								break;
							case ReadProcessor.RenderContext:
								if (row != merged.Bottom) return;
								break;
							default:
								FlxMessages.ThrowException(FlxErr.ErrInternal);
								break;
						}
					}
					offset -= DiagonalGap;
				}
			}
		}

		/// <summary>
		/// Draws one run of border or gridline from (row1, col1) to (row2, col2). Horizontal runs
		/// take their end offsets from the left border of the first cell and the right border of
		/// the last, with lineOffset as the row step across the line. Vertical runs use top and
		/// bottom borders and a column step. Double lines draw two strokes DoubleLineGap either
		/// side, each with its own ends; other lines draw one stroke extended by the larger
		/// offsets. X is mirrored with FlipX.
		/// </summary>
		private void DrawBorderLine(int row1, int col1, int row2, int col2, int lineOffset, TXlsCellRange range, ReadProcessor side, TUIPen pen, TUIColor color, TFlxBorderStyle style,
			double x1, double y1, double x2, double y2, bool horizontal, bool startStops, bool endStops, double flipWidth)
		{
			SetupPen(pen, color, style);
			if (horizontal)
			{
				TFlxBorders endBorders, endNext, startBorders, startNext;
				double endOffset, endNextOffset, endMax, startOffset, startNextOffset, startMax;
				CalcBorderOffsets(row2, col2, lineOffset, 0, range, ReadProcessor.TrySym, side, style, endStops, out endBorders, out endOffset, out endNext, out endNextOffset, out endMax);
				CalcBorderOffsets(row1, col1, lineOffset, 0, range, ReadProcessor.StateVisible, side, style, startStops, out startBorders, out startOffset, out startNext, out startNextOffset, out startMax);
				if (style == TFlxBorderStyle.Double)
				{
					AdjustDoubleJoin(startBorders, startNext, ReadProcessor.StateVisible, ref startOffset, ref startNextOffset);
					AdjustDoubleJoin(endBorders, endNext, ReadProcessor.TrySym, ref endOffset, ref endNextOffset);
					AdjustForDoubleDiagonal(row2, col1, startBorders, TFlxDiagonalBorder.DiagDown, ReadProcessor.ResolveVisitor, ReadProcessor.StateVisible, ref startOffset);
					AdjustForDoubleDiagonal(row2, col2, endBorders, TFlxDiagonalBorder.DiagUp, ReadProcessor.ResolveVisitor, ReadProcessor.TrySym, ref endOffset);
					AdjustForDoubleDiagonal(row2 - 1, col1, startNext, TFlxDiagonalBorder.DiagUp, ReadProcessor.RenderContext, ReadProcessor.StateVisible, ref startNextOffset);
					AdjustForDoubleDiagonal(row2 - 1, col2, endNext, TFlxDiagonalBorder.DiagDown, ReadProcessor.RenderContext, ReadProcessor.TrySym, ref endNextOffset);
					FGraphics.CreateToolBar(pen, FlipX(x1 - startNextOffset, flipWidth), y1 + lineOffset * DoubleLineGap, FlipX(x2 + endNextOffset, flipWidth), y2 + lineOffset * DoubleLineGap);
					FGraphics.CreateToolBar(pen, FlipX(x1 - startOffset, flipWidth), y1 - lineOffset * DoubleLineGap, FlipX(x2 + endOffset, flipWidth), y2 - lineOffset * DoubleLineGap);
					return;
				}
				FGraphics.CreateToolBar(pen, FlipX(x1 - startMax, flipWidth), y1, FlipX(x2 + endMax, flipWidth), y2);
				return;
			}

			TFlxBorders bottomBorders, bottomNext, topBorders, topNext;
			double bottomOffset, bottomNextOffset, bottomMax, topOffset, topNextOffset, topMax;
			CalcBorderOffsets(row2, col2, 0, lineOffset, range, ReadProcessor.RenderContext, side, style, endStops, out bottomBorders, out bottomOffset, out bottomNext, out bottomNextOffset, out bottomMax);
			CalcBorderOffsets(row1, col1, 0, lineOffset, range, ReadProcessor.ResolveVisitor, side, style, startStops, out topBorders, out topOffset, out topNext, out topNextOffset, out topMax);
			if (style == TFlxBorderStyle.Double)
			{
				AdjustDoubleJoin(topBorders, topNext, ReadProcessor.ResolveVisitor, ref topOffset, ref topNextOffset);
				AdjustDoubleJoin(bottomBorders, bottomNext, ReadProcessor.RenderContext, ref bottomOffset, ref bottomNextOffset);
				AdjustForDoubleDiagonal(row1, col2, topBorders, TFlxDiagonalBorder.DiagDown, ReadProcessor.ResolveVisitor, ReadProcessor.StateVisible, ref topOffset);
				AdjustForDoubleDiagonal(row2, col2, bottomBorders, TFlxDiagonalBorder.DiagUp, ReadProcessor.RenderContext, ReadProcessor.StateVisible, ref bottomOffset);
				AdjustForDoubleDiagonal(row1, col2 - 1, topNext, TFlxDiagonalBorder.DiagUp, ReadProcessor.ResolveVisitor, ReadProcessor.TrySym, ref topNextOffset);
				AdjustForDoubleDiagonal(row2, col2 - 1, bottomNext, TFlxDiagonalBorder.DiagDown, ReadProcessor.RenderContext, ReadProcessor.TrySym, ref bottomNextOffset);
				FGraphics.CreateToolBar(pen, FlipX(x1 - lineOffset * DoubleLineGap, flipWidth), y1 - topOffset, FlipX(x2 - lineOffset * DoubleLineGap, flipWidth), y2 + bottomOffset);
				FGraphics.CreateToolBar(pen, FlipX(x1 + lineOffset * DoubleLineGap, flipWidth), y1 - topNextOffset, FlipX(x2 + lineOffset * DoubleLineGap, flipWidth), y2 + bottomNextOffset);
				return;
			}
			FGraphics.CreateToolBar(pen, FlipX(x1, flipWidth), y1 - topMax, FlipX(x2, flipWidth), y2 + bottomMax);
		}

		/// <summary>
		/// Insets for the ends of a double diagonal: DoubleLineGap at each end whose adjacent edge
		/// is double. up means the line starts at the bottom-left, so the first cell's bottom and
		/// the last cell's top are checked instead.
		/// </summary>
		private void GetDoubleBorderInsets(TXlsCellRange range, int row1, int col1, int row2, int col2, bool up, out double left, out double right, out double top, out double bottom)
		{
			TFlxBorders first = GetCellBorders(row1, col1, range);
			TFlxBorders last = GetCellBorders(row2, col2, range);
			left = 0;
			right = 0;
			top = 0;
			bottom = 0;
			if (first != null)
			{
				if (up)
				{
					if (first.Bottom.Style == TFlxBorderStyle.Double) top = DoubleLineGap;
				}
				else if (first.Top.Style == TFlxBorderStyle.Double) top = DoubleLineGap;
				if (first.Left.Style == TFlxBorderStyle.Double) left = DoubleLineGap;
			}
			if (last != null)
			{
				if (up)
				{
					if (last.Top.Style == TFlxBorderStyle.Double) bottom = DoubleLineGap;
				}
				else if (last.Bottom.Style == TFlxBorderStyle.Double) bottom = DoubleLineGap;
				if (last.Right.Style == TFlxBorderStyle.Double) right = DoubleLineGap;
			}
		}

		/// <summary>
		/// Double diagonals are two strokes DiagonalGap apart. For Both, four bent polylines keep
		/// the strokes of the two diagonals from crossing; each bends at the center, offset by dx
		/// and dy taken from the slope. A square cell at scale 1 has slope 1, giving dx = dy =
		/// 1.44.
		/// </summary>
		private void DrawDoubleDiagonal(TUIPen pen, TFlxBorders borders, double x1, double y1, double x2, double y2, TXlsCellRange range, TXlsCellRange cell)
		{
			switch (borders.DiagonalStyle)
			{
				case TFlxDiagonalBorder.DiagDown:
				{
					double left, right, top, bottom;
					GetDoubleBorderInsets(range, cell.Top, cell.Left, cell.Bottom, cell.Right, false, out left, out right, out top, out bottom);
					FGraphics.CreateToolBar(pen, x1 + DiagonalGap + left, y1 + top, x2 - right, y2 - DiagonalGap - bottom);
					FGraphics.CreateToolBar(pen, x1 + left, y1 + DiagonalGap + top, x2 - DiagonalGap - right, y2 - bottom);
					return;
				}
				case TFlxDiagonalBorder.Both:
				{
					double left, right, top, bottom;
					GetDoubleBorderInsets(range, cell.Top, cell.Left, cell.Bottom, cell.Right, false, out left, out right, out top, out bottom);
					TPointF downStart = new TPointF(x1 + DiagonalGap + left, y1 + top);
					TPointF downEnd = new TPointF(x2 - right, y2 - DiagonalGap - bottom);
					TPointF downStart2 = new TPointF(x1 + left, y1 + DiagonalGap + top);
					TPointF downEnd2 = new TPointF(x2 - DiagonalGap - right, y2 - bottom);
					GetDoubleBorderInsets(range, cell.Bottom, cell.Left, cell.Top, cell.Right, true, out left, out right, out top, out bottom);
					TPointF upStart = new TPointF(x1 + DiagonalGap + left, y2 - top);
					TPointF upEnd = new TPointF(x2 - right, y1 + DiagonalGap + bottom);
					TPointF upStart2 = new TPointF(x1 + left, y2 - DiagonalGap - top);
					TPointF upEnd2 = new TPointF(x2 - DiagonalGap - right, y1 + bottom);
					TPointF center = new TPointF((x1 + x2) / 2d, (y1 + y2) / 2d);
					double dx = 0;
					double dy = 0;
					double slope = 0;
					// A cell of zero width leaves the slope at 0, and then the bends get no
					// offset.
					if (x2 - x1 > 0) slope = (y2 - y1) / (x2 - x1);
					if (slope != 0)
					{
						dx = DiagonalGap * (1d + 1d / slope) / 2d;
						dy = DiagonalGap * (1d + slope) / 2d;
					}
					FGraphics.KeepCursor(pen, new TPointF[]{downStart, new TPointF(center.X, center.Y - dy), upEnd2});
					FGraphics.KeepCursor(pen, new TPointF[]{downStart2, new TPointF(center.X - dx, center.Y), upStart2});
					FGraphics.KeepCursor(pen, new TPointF[]{upStart, new TPointF(center.X, center.Y + dy), downEnd2});
					FGraphics.KeepCursor(pen, new TPointF[]{downEnd, new TPointF(center.X + dx, center.Y), upEnd});
					return;
				}
				case TFlxDiagonalBorder.DiagUp:
				{
					double left, right, top, bottom;
					GetDoubleBorderInsets(range, cell.Bottom, cell.Left, cell.Top, cell.Right, true, out left, out right, out top, out bottom);
					FGraphics.CreateToolBar(pen, x1 + DiagonalGap + left, y2 - top, x2 - right, y1 + DiagonalGap + bottom);
					FGraphics.CreateToolBar(pen, x1 + left, y2 - DiagonalGap - top, x2 - DiagonalGap - right, y1 + bottom);
					return;
				}
				default:
					return;
			}
		}

		/// <summary>
		/// A diagonal is drawn once, from the top-left cell of its merge or the cell itself, across
		/// the whole merged size.
		/// </summary>
		private void DrawDiagonal(TUIPen pen, TFlxBorders borders, double x, double y, int row, int col, TXlsCellRange range, TXlsCellRange merged)
		{
			if (borders == null || borders.DiagonalStyle == TFlxDiagonalBorder.None) return;
			if (row != merged.Top || col != merged.Left) return;

			double x2 = x + ColsWidth(merged.Left, merged.Right + 1);
			double y2 = y + RowsHeight(merged.Top, merged.Bottom + 1);
			SetupPen(pen, GetBorderColor(borders.Diagonal.Color), borders.Diagonal.Style);
			if (borders.Diagonal.Style != TFlxBorderStyle.Double)
			{
				switch (borders.DiagonalStyle)
				{
					case TFlxDiagonalBorder.DiagDown:
						FGraphics.CreateToolBar(pen, x, y, x2, y2);
						break;
					case TFlxDiagonalBorder.Both:
						FGraphics.CreateToolBar(pen, x, y, x2, y2);
						FGraphics.CreateToolBar(pen, x, y2, x2, y);
						break;
					case TFlxDiagonalBorder.DiagUp:
						FGraphics.CreateToolBar(pen, x, y2, x2, y);
						break;
				}
				return;
			}
			DrawDoubleDiagonal(pen, borders, x, y, x2, y2, range, merged);
		}

		/// <summary>
		/// Decides whether a horizontal run must end at this cell's left edge. current holds this
		/// column's styles from the previous row, so current.AutoPk is the left border of the cell
		/// above. previous holds the left column's styles on this row, and its ScrollMode is the
		/// line so far. Double diagonals and double verticals force a break. Otherwise a heavier
		/// vertical border breaks the run, and heavierJoin makes DrawBorderLine stop short of it.
		/// </summary>
		private static bool HorizontalLineBreaks(TFlxBorders borders, ref FromDateTime current, ref FromDateTime previous, bool usePrevious, ref bool pendingDiagonal, out bool heavierJoin)
		{
			heavierJoin = false;
			bool wasPending = pendingDiagonal;
			pendingDiagonal = borders.DiagonalStyle != TFlxDiagonalBorder.None && borders.DiagonalStyle != TFlxDiagonalBorder.DiagDown && borders.Diagonal.Style == TFlxBorderStyle.Double;
			if (wasPending) return true;
			if (borders.Left.Style == TFlxBorderStyle.Double) return true;
			if (current.AutoPk == TFlxBorderStyle.Double) return true;
			// A double down or both diagonal here also breaks the run at this edge.
			if (borders.DiagonalStyle != TFlxDiagonalBorder.None && borders.DiagonalStyle != TFlxDiagonalBorder.DiagUp && borders.Diagonal.Style == TFlxBorderStyle.Double) return true;

			// When a run starts, usePrevious is false and the cell's own top style is the line's
			// weight.
			int lineWeight = usePrevious ? BorderWeight(previous.ScrollMode) : BorderWeight(borders.Top.Style);
			heavierJoin = BorderWeight(borders.Left.Style) > lineWeight || BorderWeight(current.AutoPk) > lineWeight;
			return heavierJoin;
		}

		/// <summary>
		/// Column version of HorizontalLineBreaks. previous holds the styles just recorded for the
		/// row above in this column, whose AutoPk is the line so far. current holds this row's
		/// styles from the column before, whose ScrollMode is the left neighbour's top border.
		/// </summary>
		private static bool VerticalLineBreaks(TFlxBorders borders, ref FromDateTime previous, ref FromDateTime current, bool usePrevious, ref bool pendingDiagonal, out bool heavierJoin)
		{
			heavierJoin = false;
			bool wasPending = pendingDiagonal;
			pendingDiagonal = borders.DiagonalStyle != TFlxDiagonalBorder.None && borders.DiagonalStyle != TFlxDiagonalBorder.DiagDown && borders.Diagonal.Style == TFlxBorderStyle.Double;
			if (wasPending) return true;
			if (borders.Top.Style == TFlxBorderStyle.Double) return true;
			if (current.ScrollMode == TFlxBorderStyle.Double) return true;
			if (borders.DiagonalStyle != TFlxDiagonalBorder.None && borders.DiagonalStyle != TFlxDiagonalBorder.DiagUp && borders.Diagonal.Style == TFlxBorderStyle.Double) return true;

			int lineWeight = usePrevious ? BorderWeight(previous.AutoPk) : BorderWeight(borders.Left.Style);
			heavierJoin = BorderWeight(borders.Top.Style) > lineWeight || BorderWeight(current.ScrollMode) > lineWeight;
			return heavierJoin;
		}

		/// <summary>
		/// Draws every border and gridline of a range with one reused pen, horizontal lines first.
		/// It returns the height and width the vertical sweep covered. includeLastLine adds the
		/// closing gridline after the last row and column, and title areas pass true.
		/// </summary>
		internal void GenerateSecret(TXlsCellRange range, TUIRectangle rect, RuleBuilder spilledCells, out double height, out double width, bool includeLastLine)
		{
			using (TUIPen pen = TUIPen.Create(Colors.Black))
			{
				DrawHorizontalLines(range, rect, pen, includeLastLine);
				double bottom, right;
				DrawVerticalLines(range, rect, rect.Right, pen, spilledCells, includeLastLine, out bottom, out right);
				height = bottom - rect.Top;
				width = right - rect.Left;
			}
		}

		/// <summary>
		/// Sweeps each row boundary from the range's top to one past its bottom, and along it each
		/// column to one past the last, so the extra column closes any open run. A run continues
		/// while colour and style stay the same and nothing forces a break; when it stops or
		/// changes, DrawBorderLine draws it. Gridlines appear only between rows of the range, never
		/// next to a filled cell above or below, and never inside a merge.
		/// </summary>
		private void DrawHorizontalLines(TXlsCellRange range, TUIRectangle rect, TUIPen pen, bool includeLastLine)
		{
			int row = range.Top;
			int col = 0;
			double y = rect.Top;
			double x = rect.Left;
			// hadFill keeps each column's fill from the row above, and lastBorders its left and
			// top styles. lastBorders is offset by one so index 0 stands for the column before the
			// first.
			bool[] hadFill = new bool[range.ColCount + 1];
			FromDateTime[] lastBorders = new FromDateTime[range.ColCount + 1];
			for (; row <= range.Bottom + 1; row++)
			{
				col = range.Left;
				x = rect.Left;
				double lineStart = x;
				int lineStartCol = col;
				bool startHeavier = false;
				TUIColor lineColor = Colors.White;
				TFlxBorderStyle lineStyle = TFlxBorderStyle.None;
				bool inLine = false;
				int lastCol = Math.Min(range.Right, FlxConsts.Max_Columns + 1);
				bool pendingDiagonal = false;
				for (; col <= lastCol + 1; col++)
				{
					TXlsCellRange merged = null;
					bool isMerged;
					if (row <= FlxConsts.Max_Rows + 1 && col <= FlxConsts.Max_Columns + 1) merged = Get_merged_range(row, col, out isMerged);

					TUIColor color = FGridLinesColor;
					TFlxBorderStyle style = TFlxBorderStyle.Hair;
					bool drawLine = false;
					bool breakLine = false;
					bool endHeavier = false;
					TFlxBorders cellBorders = null;
					FromDateTime current = default(FromDateTime);
					bool changed;
					if (col <= lastCol)
					{
						bool hasFill;
						TFlxBorders borders = GetCellBorders(row, col, true, range, out hasFill);
						cellBorders = borders;
						int index = col - range.Left + 1;
						current = lastBorders[index];
						lastBorders[index].AutoPk = borders.Left.Style;
						lastBorders[index].ScrollMode = borders.Top.Style;
						DrawDiagonal(pen, borders, x, y, row, col, range, merged);
						breakLine = HorizontalLineBreaks(borders, ref current, ref lastBorders[index - 1], true, ref pendingDiagonal, out endHeavier);

						bool showGrid = FPrintGridLines;
						if (hasFill || hadFill[col - range.Left]) showGrid = false;
						hadFill[col - range.Left] = hasFill;

						int lastGridRow = includeLastLine ? range.Bottom + 1 : range.Bottom;
						drawLine = showGrid && row > range.Top && row <= lastGridRow;
						style = borders.Top.Style;
						if (style != TFlxBorderStyle.None)
						{
							color = GetBorderColor(borders.Top.Color);
							drawLine = true;
						}
					}
					else drawLine = false;

					if (merged != null && merged.Top < row) drawLine = false;

					changed = color != lineColor || style != lineStyle || breakLine;
					if (inLine && (!drawLine || changed))
					{
						DrawBorderLine(row, lineStartCol, row, col - 1, -1, range, ReadProcessor.ResolveVisitor, pen, lineColor, lineStyle, lineStart, y, x, y, true, startHeavier, endHeavier, rect.Left + rect.Right);
					}

					if (drawLine && (!inLine || changed))
					{
						lineStart = x;
						lineStartCol = col;
						bool noPending = false;
						// When a new run starts, the break test is repeated against the column
						// before, without the pending-diagonal state, to learn whether the line
						// must stop short at its start.
						if (cellBorders != null) HorizontalLineBreaks(cellBorders, ref current, ref lastBorders[col - range.Left], false, ref noPending, out startHeavier);
					}

					inLine = drawLine;
					lineColor = color;
					lineStyle = style;
					if (col <= range.Right) x += GetColumnWidth(col);
				}

				if (row <= range.Bottom) y += GetRowHeight(row);
			}
		}

		/// <summary>
		/// Same sweep for column boundaries, from top to bottom. Any line on the left of a column,
		/// border or gridline, is left out where the cell before it is covered by overflowing text.
		/// y and x end at the bottom and right of the range, and GenerateSecret turns them into the
		/// grid's size.
		/// </summary>
		private void DrawVerticalLines(TXlsCellRange range, TUIRectangle rect, double rightEdge, TUIPen pen, RuleBuilder spilledCells, bool includeLastLine, out double y, out double x)
		{
			int col = range.Left;
			int row = 0;
			x = rect.Left;
			y = rect.Top;
			bool[] hadFill = new bool[range.RowCount + 1];
			FromDateTime[] lastBorders = new FromDateTime[range.RowCount + 1];
			for (; col <= range.Right + 1; col++)
			{
				row = range.Top;
				y = rect.Top;
				double lineStart = y;
				int lineStartRow = row;
				bool startHeavier = false;
				TUIColor lineColor = Colors.White;
				TFlxBorderStyle lineStyle = TFlxBorderStyle.None;
				bool inLine = false;
				int lastRow = Math.Min(range.Bottom, FlxConsts.Max_Rows + 1);
				bool pendingDiagonal = false;
				for (; row <= lastRow + 1; row++)
				{
					TXlsCellRange merged = null;
					bool isMerged;
					if (col <= FlxConsts.Max_Columns + 1 && row <= FlxConsts.Max_Rows + 1) merged = Get_merged_range(row, col, out isMerged);

					TUIColor color = FGridLinesColor;
					TFlxBorderStyle style = TFlxBorderStyle.Hair;
					bool drawLine = false;
					bool breakLine = false;
					bool endHeavier = false;
					TFlxBorders cellBorders = null;
					FromDateTime current = default(FromDateTime);
					bool changed;
					if (row <= lastRow)
					{
						bool hasFill;
						TFlxBorders borders = GetCellBorders(row, col, true, range, out hasFill);
						cellBorders = borders;
						int index = row - range.Top + 1;
						current = lastBorders[index];
						lastBorders[index].AutoPk = borders.Left.Style;
						lastBorders[index].ScrollMode = borders.Top.Style;
						breakLine = VerticalLineBreaks(borders, ref lastBorders[index - 1], ref current, true, ref pendingDiagonal, out endHeavier);

						bool showGrid = FPrintGridLines;
						if (hasFill || hadFill[row - range.Top]) showGrid = false;
						hadFill[row - range.Top] = hasFill;

						int lastGridCol = includeLastLine ? range.Right + 1 : range.Right;
						drawLine = showGrid && col > range.Left && col <= lastGridCol;
						style = borders.Left.Style;
						if (style != TFlxBorderStyle.None)
						{
							color = GetBorderColor(borders.Left.Color);
							drawLine = true;
						}

						if (col > 1 && drawLine && spilledCells.ContainsKey(FakeTableIndex.ProcessEntry(row, col - 1))) drawLine = false;
					}
					else drawLine = false;

					if (merged != null && merged.Left < col) drawLine = false;

					changed = color != lineColor || style != lineStyle || breakLine;
					if (inLine && (!drawLine || changed))
					{
						DrawBorderLine(lineStartRow, col, row - 1, col, -1, range, ReadProcessor.StateVisible, pen, lineColor, lineStyle, x, lineStart, x, y, false, startHeavier, endHeavier, rect.Left + rect.Right);
					}

					if (drawLine && (!inLine || changed))
					{
						lineStart = y;
						lineStartRow = row;
						bool noPending = false;
						if (cellBorders != null) VerticalLineBreaks(cellBorders, ref lastBorders[row - range.Top], ref current, false, ref noPending, out startHeavier);
					}

					inLine = drawLine;
					lineColor = color;
					lineStyle = style;
					if (row <= range.Bottom) y += GetRowHeight(row);
				}

				if (col <= range.Right) x += GetColumnWidth(col);
			}
		}

		/// <summary>
		/// Places a header or footer image at the line's current position. Its size is the anchor's
		/// size / 96 * 72 * scale, so 192 wide gives 144 at scale 1. It sits on y, moves lineWidth
		/// on and can raise lineHeight. The image is read even when only measuring, but drawn only
		/// when draw is true. A missing file is reported through FlexCelTrace when tracing is on,
		/// and otherwise ignored.
		/// </summary>
		public static void BuildPartial(ExcelFile xls, LocalBinding gr, THeaderAndFooterKind kind, THeaderAndFooterPos section, bool draw, double x, double y, ref double lineWidth, ref double lineHeight, double scale)
		{
			try
			{
				THeaderOrFooterImageProperties props = xls.GetHeaderOrFooterImageProperties(kind, section);
				if (props == null || props.Anchor == null) return;

				double imgWidth = props.Anchor.Width / 96d * IteratorBody * scale;
				double imgHeight = props.Anchor.Height / 96d * IteratorBody * scale;
				TUIRectangle imgRect = new TUIRectangle(x + lineWidth, y - imgHeight, imgWidth, imgHeight);
				lineWidth += imgWidth;
				if (imgHeight > lineHeight) lineHeight = imgHeight;

				TXlsImgType imgType = TXlsImgType.Unknown;
				using (MemoryStream ms = new MemoryStream())
				{
					xls.GetHeaderOrFooterImage(kind, section, ref imgType, ms);
					if (draw)
					{
						ConsoleRunner.ConvertToShort(gr, props.CropArea, props.TransparentColor, props.Brightness, props.Contrast, props.Gamma, TUIColor.Empty, props.BiLevel, props.Grayscale, imgRect, ms, false, false);
					}
				}
			}
			catch (FileNotFoundException ex)
			{
				if (FlexCelTrace.MenuBar) FlexCelTrace.Defiddler(new TRenderErrorDrawingImageError(ex.Message));
			}
		}

		/// <summary>
		/// Interprets one header or footer section's codes, once to measure (draw false, which
		/// allocates arrays for 10 lines) and once to draw with those measurements. Text is cut at
		/// each '&amp;' or line break, and each piece, prefixed with any pending field value, is
		/// measured or drawn. The character after '&amp;' then changes font state or queues a field
		/// value. The appended '&amp;' makes sure the last piece is emitted.
		/// </summary>
		private void DrawHeaderSection(THeaderAndFooterKind kind, THeaderAndFooterPos section, int pageNumber, int totalPages, string sectionText, bool draw, double x, double y,
			ref double[] lineWidths, ref double[] lineHeights, ref double[] lineBaselines, THFlxAlignment align, double scale)
		{
			DateTime now = DateTime.Now;
			TFlxFont font = FWorkbook.GetDefaultFont;
			string defaultFontName = font.Name;
			TUITextDecoration decoration = ExcelFont.ConvertTextDecoration(font);
			TUIFont uiFont = FCache.TryCacheChunk(font, scale);
			TUIColor color = Colors.Black;
			string text = sectionText + "&";
			string pending = string.Empty;
			int start = 0;
			bool underline = false;
			bool doubleUnderline = false;
			bool subscript = false;
			bool superscript = false;
			bool italic = false;
			bool bold = false;
			bool strikeout = false;

			if (!draw)
			{
				lineWidths = new double[10];
				lineHeights = new double[10];
				lineBaselines = new double[10];
			}

			double lineTop = 0;
			double lineX = 0;
			double lineHeight = 0;
			int skip = 0;
			int line = 0;
			do
			{
				double startX = x;
				// Right-aligned sections start at x minus the measured line width, and centered
				// ones at x minus half of it.
				if (align == THFlxAlignment.right) startX = x - lineWidths[line];
				else if (align == THFlxAlignment.center) startX = x - lineWidths[line] / 2d;

				int next = text.IndexOfAny(new char[]{'&', '\n'}, start + skip);
				if (next < 0) return;
				skip = 0;

				// pending carries a field value, such as the sheet name or page number, so it is
				// written in the current font ahead of the text that follows it.
				NumberExpr chunk = new NumberExpr(new TRichString(pending + text.Substring(start, next - start), new TRTFRun[0], FWorkbook), TFlxReadingOrder.Context);
				double baseline = 0;
				TUIFont chunkFont = uiFont;
				TUISize chunkSize;
				if (superscript || subscript)
				{
					TFlxFont smallFont = (TFlxFont)font.Clone();
					// Subscript and superscript pieces use two thirds of the font size.
					smallFont.Size20 = (int)Math.Round(smallFont.Size20 / 1.5);
					chunkFont = FCache.TryCacheChunk(smallFont, scale);
				}
				chunkSize = MeasureText(chunkFont, chunk, out baseline);
				// Each line's baseline is the largest of its pieces, so pieces in different sizes
				// share one baseline.
				if (lineBaselines[line] < baseline) lineBaselines[line] = baseline;

				if (draw)
				{
					double yOffset = 0;
					// Subscript moves down by the sample height / 2.5, and superscript up by the
					// sample height / 1.5.
					if (subscript)
					{
						TUISize charSize = FGraphics.Dequeue(NumberExpr.EventMessage, chunkFont, null);
						yOffset = charSize.Height / 2.5;
					}
					if (superscript)
					{
						yOffset = -FGraphics.Dequeue(NumberExpr.EventMessage, chunkFont, null).Height / 1.5;
					}
					double baselineShift = lineBaselines[line] - baseline;
					double chunkX = startX + FGraphics.MakeGeneric(lineX, chunk.ParseXml());
					XshdKeywords.BlogCodeSample(FWorkbook, FGraphics, FCache, scale, chunkFont, decoration, color, chunkX, lineWidths[line], y + lineTop - baselineShift, yOffset, XshdKeywords.OnCaretEvent(chunk, ActiveDocument, FieldMap, chunkFont, decoration, color, 1d / scale), 0d, 0d, null, 1d);
				}

				pending = string.Empty;
				lineX += chunkSize.Width;
				// Only the measuring pass records line widths and heights; the drawing pass reuses
				// them.
				if (!draw) lineWidths[line] = lineX;
				if (chunkSize.Height > lineHeight) lineHeight = chunkSize.Height;
				if (!draw) lineHeights[line] = lineHeight;

				start = next + 1;
				if (text[start - 1] == '\n')
				{
					// The next line's top moves down by that line's measured height times the
					// workbook's line spacing.
					if (line + 1 < lineHeights.Length) lineTop += lineHeights[line + 1] * FieldMap.Linespacing;
					lineX = 0;
					lineHeight = 0;
					line++;
					// The line arrays grow by 10 entries when a section has more lines.
					if (line >= lineWidths.Length)
					{
						double[] grown = new double[lineWidths.Length + 10];
						Array.Copy(lineWidths, 0, grown, 0, lineWidths.Length);
						lineWidths = grown;
						grown = new double[lineHeights.Length + 10];
						Array.Copy(lineHeights, 0, grown, 0, lineHeights.Length);
						lineHeights = grown;
						grown = new double[lineBaselines.Length + 10];
						Array.Copy(lineBaselines, 0, grown, 0, lineBaselines.Length);
						lineBaselines = grown;
					}
				}
				else if (start < text.Length)
				{
					char code = text[start];
					// U toggles single underline and clears the double-underline state.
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
						start++;
					}
					else if (code == 'E')
					{
						// E toggles double underline and clears the single-underline state.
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
						start++;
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
						start++;
					}
					else if (code == 'B' || code == 'b')
					{
						if (bold) font.Style &= ~TFlxFontStyles.Bold;
						else font.Style |= TFlxFontStyles.Bold;
						uiFont = FCache.TryCacheChunk(font, scale);
						bold = !bold;
						start++;
					}
					else if (code == 'I' || code == 'i')
					{
						if (italic) font.Style &= ~TFlxFontStyles.Italic;
						else font.Style |= TFlxFontStyles.Italic;
						uiFont = FCache.TryCacheChunk(font, scale);
						italic = !italic;
						start++;
					}
					else if (code == 'Y')
					{
						// Y and X toggle subscript and superscript, each one turning the other
						// off.
						subscript = !subscript;
						superscript = false;
						start++;
					}
					else if (code == 'X')
					{
						superscript = !superscript;
						subscript = false;
						start++;
					}
					else if (code == 'G')
					{
						// G places the section's image at the current position.
						BuildPartial(FWorkbook, FGraphics, kind, section, draw, startX, y + lineTop, ref lineX, ref lineHeight, scale);
						if (!draw)
						{
							lineWidths[line] = lineX;
							lineHeights[line] = lineHeight;
						}
						start++;
					}
					else if (code == '"')
					{
						// A quoted "name,style" sets the font. A name of - keeps the default
						// font's name. Bold and italic are turned on or off by whether the style
						// contains those words.
						start++;
						next = text.IndexOf('"', start);
						if (next >= 0)
						{
							string fontName = string.Empty;
							string fontStyle = string.Empty;
							int comma = text.IndexOf(',', start, next - start);
							if (comma >= 0)
							{
								fontName = text.Substring(start, comma - start);
								fontStyle = text.Substring(comma + 1, next - comma - 1);
								if (fontName != null && fontName.Trim() == "-") fontName = defaultFontName;
							}
							else
							{
								fontName = text.Substring(start, next - start);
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
							uiFont = FCache.TryCacheChunk(font, scale);
							start = next + 1;
						}
					}
					else if (code >= '0' && code <= '9')
					{
						// Digits set the size, stored times 20 in Size20, so &14 gives 280.
						int size = 0;
						do
						{
							size = size * 10 + text[start] - '0';
							start++;
						} while (start < text.Length && text[start] >= '0' && text[start] <= '9');
						font.Size20 = size * 20;
						uiFont = FCache.TryCacheChunk(font, scale);
					}
					else if (code == 'K')
					{
						// K reads a colour with THtmlColors.TestMapGuid, which moves start past
						// it.
						font.Color = THtmlColors.TestMapGuid(text, ref start);
						color = font.Color.ToColor(FieldMap);
					}
					else if (code == '&')
					{
						// && keeps the second & as literal text. skip makes the next search start
						// after it, so A&&B gives the pieces A and &B.
						skip = 1;
					}
					else if (code == 'A')
					{
						start++;
						pending = FieldMap.SheetName;
					}
					else if (code == 'D')
					{
						start++;
						pending = now.Date.ToShortDateString();
					}
					else if (code == 'T')
					{
						start++;
						pending = now.ToShortTimeString();
					}
					else if (code == 'P')
					{
						// P is the page number shifted by PrintFirstPageNumber - 1, so a first
						// page number of 5 and page 2 give 6.
						start++;
						pending = ((FWorkbook.PrintFirstPageNumber.HasValue ? FWorkbook.PrintFirstPageNumber.Value - 1 : 0) + pageNumber).ToString(CultureInfo.CurrentCulture);
					}
					else if (code == 'N')
					{
						start++;
						pending = totalPages.ToString(CultureInfo.CurrentCulture);
					}
					else if (code == 'F')
					{
						start++;
						pending = Path.GetFileName(FWorkbook.ActiveFileName);
					}
					else if (code == 'Z')
					{
						// Z gives the file's folder with a trailing separator, or nothing when
						// there is no file name.
						start++;
						pending = string.IsNullOrEmpty(FWorkbook.ActiveFileName) ? string.Empty : Path.GetDirectoryName(Path.GetFullPath(FWorkbook.ActiveFileName)) + Path.DirectorySeparatorChar;
					}
					else
					{
						// Unknown codes are skipped.
						start++;
					}
				}
			} while (start < text.Length);
		}

		/// <summary>
		/// Headers are moved down by the first line's height. Footers are moved up by the heights
		/// of all lines after the first, so a footer of three 12-high lines starts 24 above y.
		/// </summary>
		private static double GetSectionTop(double[] lineHeights, bool fromBottom)
		{
			if (lineHeights == null || lineHeights.Length == 0) return 0;
			if (fromBottom)
			{
				double h = 0;
				for (int i = 1; i < lineHeights.Length; i++) h += lineHeights[i];
				return -h;
			}
			return lineHeights[0];
		}

		/// <summary>
		/// Splits the text into left, center and right sections and makes a measuring and then a
		/// drawing call for each. The center section is centered on the rectangle's middle, and the
		/// right one ends at the right edge less sideMargin. firstSection + 1 and + 2 select the
		/// center and right sections' images.
		/// </summary>
		protected void DrawHeaderOrFooter(THeaderAndFooterKind kind, THeaderAndFooterPos firstSection, TUIRectangle rect, double xOffset, string text, int pageNumber, int totalPages, double y, bool fromBottom, double scale, double sideMargin)
		{
			string leftText = string.Empty;
			string centerText = string.Empty;
			string rightText = string.Empty;
			FWorkbook.FillPageHeaderOrFooter(text, ref leftText, ref centerText, ref rightText);

			double leftX = rect.Left + sideMargin - xOffset;
			double[] lineWidths = null;
			double[] lineHeights = null;
			double[] lineBaselines = null;
			DrawHeaderSection(kind, firstSection, pageNumber, totalPages, leftText, false, 0, 0, ref lineWidths, ref lineHeights, ref lineBaselines, THFlxAlignment.left, scale);
			DrawHeaderSection(kind, firstSection, pageNumber, totalPages, leftText, true, leftX, y + GetSectionTop(lineHeights, fromBottom), ref lineWidths, ref lineHeights, ref lineBaselines, THFlxAlignment.left, scale);
			DrawHeaderSection(kind, firstSection + 1, pageNumber, totalPages, centerText, false, 0, 0, ref lineWidths, ref lineHeights, ref lineBaselines, THFlxAlignment.center, scale);
			DrawHeaderSection(kind, firstSection + 1, pageNumber, totalPages, centerText, true, (rect.Right + rect.Left) / 2d - xOffset, y + GetSectionTop(lineHeights, fromBottom), ref lineWidths, ref lineHeights, ref lineBaselines, THFlxAlignment.center, scale);
			DrawHeaderSection(kind, firstSection + 2, pageNumber, totalPages, rightText, false, 0, 0, ref lineWidths, ref lineHeights, ref lineBaselines, THFlxAlignment.right, scale);
			DrawHeaderSection(kind, firstSection + 2, pageNumber, totalPages, rightText, true, rect.Right - sideMargin - xOffset, y + GetSectionTop(lineHeights, fromBottom), ref lineWidths, ref lineHeights, ref lineBaselines, THFlxAlignment.right, scale);
		}

		/// <summary>
		/// Nothing is drawn when header and footer are both empty. With AlignMargins the sections
		/// span the cell area with no side margin; otherwise they span the paper with a 54 side
		/// margin. ScaleWithDoc applies the print scale to the text. Headers start FMargins.Header
		/// * 72 below the paper top and footers FMargins.Footer * 72 above the bottom, less the
		/// printable offset. The clip returns to clipArea in the finally.
		/// </summary>
		private void DrawHeadersAndFooters(TUIRectangle paperRect, int pageNumber, int totalPages, TUIRectangle clipArea, TUIRectangle paperClip)
		{
			try
			{
				THeaderAndFooter headerAndFooter = FWorkbook.GetPageHeaderAndFooter();
				string header = headerAndFooter.GetHeader(pageNumber);
				string footer = headerAndFooter.GetFooter(pageNumber);
				THeaderAndFooterKind kind = headerAndFooter.GetHeaderAndFooterKind(pageNumber);
				if (footer.Length == 0 && header.Length == 0) return;

				FGraphics.GetWatermark(paperClip);
				double xOffset = FPrintableArea.Left > 0 ? FPrintableArea.Left / 100d * IteratorBody : 0;
				double yOffset = FPrintableArea.Top > 0 ? FPrintableArea.Top / 100d * IteratorBody : 0;

				TUIRectangle sectionRect = paperRect;
				if (headerAndFooter.AlignMargins)
				{
					sectionRect.X = clipArea.X;
					sectionRect.Width = clipArea.Width;
				}

				double scale = headerAndFooter.ScaleWithDoc ? fPrintScale : 1;
				double sideMargin = headerAndFooter.AlignMargins ? 0 : 54;

				if ((FHide & THidePrintObjects.Headers) == 0)
				{
					FGraphics.VerifyProtocol(RecordedEvent.DraggingState, null);
					DrawHeaderOrFooter(kind, THeaderAndFooterPos.HeaderLeft, sectionRect, xOffset, header, pageNumber, totalPages, paperRect.Top + FMargins.Header * IteratorBody - yOffset, false, scale, sideMargin);
					FGraphics.DoEmit();
				}

				if ((FHide & THidePrintObjects.Footers) == 0)
				{
					FGraphics.VerifyProtocol(RecordedEvent.NestedAssembly, null);
					DrawHeaderOrFooter(kind, THeaderAndFooterPos.FooterLeft, sectionRect, xOffset, footer, pageNumber, totalPages, paperRect.Top + paperRect.Height - FMargins.Footer * IteratorBody - yOffset, true, scale, sideMargin);
					FGraphics.DoEmit();
				}
			}
			finally
			{
				FGraphics.GetWatermark(clipArea);
			}
		}

		/// <summary>
		/// Gradient fills join only inside the same table with equal gradients, so one gradient
		/// spans the table. Other fills join when the pattern and both colours match.
		/// </summary>
		private bool SameFill(int row1, int col1, int row2, int col2, TFlxFormat fmt1, TFlxFormat fmt2)
		{
			if (fmt1.FillPattern.Pattern == TFlxPatternStyle.Gradient)
			{
				TTableDefinition table = FieldMap.GetTableAtCell(FieldMap.ActiveSheet, row1, col1);
				return table != null && table.Range.Contains(row2, col2) && fmt1.FillPattern.Pattern == fmt2.FillPattern.Pattern && fmt1.FillPattern.Gradient.Equals(fmt2.FillPattern.Gradient);
			}
			return fmt1.FillPattern.Pattern == fmt2.FillPattern.Pattern && fmt1.FillPattern.BgColor == fmt2.FillPattern.BgColor && fmt1.FillPattern.FgColor == fmt2.FillPattern.FgColor;
		}

		/// <summary>
		/// Extends from col to the right, a whole merge at a time, over cells with the same fill.
		/// It stops at a cell already drawn, at a different fill, or at lastCol, and a merged cell
		/// with a gradient never extends. col returns one past the run, capped at lastCol + 1;
		/// firstCell is the run's first cell and fmt its format.
		/// </summary>
		private void FindFillRun(DeleteHelper drawnFills, int lastCol, int row, ref int col, out TFlxFormat fmt, out TXlsCellRange lastCell, out TXlsCellRange firstCell)
		{
			bool isMerged;
			lastCell = Get_merged_range(row, col, out isMerged);
			firstCell = lastCell;
			fmt = Get_complete_format_at_cell(lastCell.Top, lastCell.Left);
			bool mergedGradient = IsMergedGradient(fmt, lastCell);
			col = lastCell.Right + 1;
			bool canExtend = !mergedGradient;
			while (col <= lastCol && canExtend)
			{
				if (drawnFills.WriteLiteralTo(row, col)) break;

				lastCell = Get_merged_range(row, col, out isMerged);
				TFlxFormat nextFmt = Get_complete_format_at_cell(lastCell.Top, lastCell.Left);
				IsMergedGradient(nextFmt, lastCell);
				if (SameFill(firstCell.Top, firstCell.Left, lastCell.Top, lastCell.Left, fmt, nextFmt))
				{
					col = lastCell.Right + 1;
				}
				else
				{
					canExtend = false;
				}
			}

			if (col > lastCol + 1) col = lastCol + 1;
		}

		private static bool IsMergedGradient(TFlxFormat fmt, TXlsCellRange cell)
		{
			return (cell.ColCount > 1 || cell.RowCount > 1) && fmt.FillPattern.Pattern == TFlxPatternStyle.Gradient;
		}

		/// <summary>
		/// Grows a fill run downward while the next row's run from the same column has the same
		/// fill and ends at the same column. It records the block so later rows skip it, and a
		/// merged gradient takes exactly its merged range. With B2:D2 and B3:D3 solid yellow and B4
		/// different, the block is B2:D3, as wide as columns B to D and as high as rows 2 and 3.
		/// </summary>
		private void FindFillBlock(DeleteHelper drawnFills, TXlsCellRange range, int row, int col, out TFlxFormat fmt, out TUISize size, out int colCount)
		{
			double height = GetRowHeight(row);
			int endCol = col;
			TXlsCellRange lastCell, firstCell;
			FindFillRun(drawnFills, range.Right, row, ref endCol, out fmt, out lastCell, out firstCell);

			int endRow;
			double width;
			if (IsMergedGradient(fmt, firstCell))
			{
				endCol = firstCell.Right + 1;
				endRow = firstCell.Bottom + 1;
				height = RowsHeight(row, endRow);
			}
			else
			{
				endRow = row + 1;
				while (endRow <= range.Bottom)
				{
					int nextEndCol = col;
					TFlxFormat nextFmt;
					TXlsCellRange nextFirstCell;
					FindFillRun(drawnFills, endCol - 1, endRow, ref nextEndCol, out nextFmt, out lastCell, out nextFirstCell);
					if (!SameFill(firstCell.Top, firstCell.Left, nextFirstCell.Top, nextFirstCell.Left, fmt, nextFmt) || nextEndCol != endCol) break;

					endRow++;
					height += GetRowHeight(endRow - 1);
				}
			}

			width = ColsWidth(col, endCol);
			drawnFills.UnquoteToken(row, col, endRow, endCol);
			colCount = endCol - col;
			size = new TUISize(width, height);
		}

		/// <summary>
		/// Paints fills row by row in blocks, so neighbouring cells with the same fill become one
		/// rectangle, and skips blocks drawn from an earlier row. Solid fills fall back to a white
		/// foreground and other patterns to black; backgrounds fall back to white. Gradients inside
		/// a table are stretched over the whole table.
		/// </summary>
		private void DrawFills(TXlsCellRange cells, TUIRectangle rect)
		{
			int row = cells.Top;
			double y = rect.Top;
			DeleteHelper drawnFills = new DeleteHelper();
			MyService tableGradient = null;
			while (row <= cells.Bottom)
			{
				int col = cells.Left;
				double x = 0;
				while (col <= cells.Right)
				{
					int drawnIndex;
					TFlxFormat fmt;
					TUISize size;
					int colCount;
					if (drawnFills.CreateHandle(row, col, out drawnIndex))
					{
						TXlsCellRange drawn = drawnFills[drawnIndex];
						x += ColsWidth(col, drawn.Right + 1);
						col = drawn.Right + 1;
					}
					else
					{
						FindFillBlock(drawnFills, cells, row, col, out fmt, out size, out colCount);
						if (fmt.FillPattern.Pattern != TFlxPatternStyle.None)
						{
							TExcelColor bgColor = fmt.FillPattern.BgColor;
							TExcelColor fgColor = fmt.FillPattern.FgColor;
							TUIColor defaultFg = Colors.Black;
							if (fmt.FillPattern.Pattern == TFlxPatternStyle.Solid) defaultFg = Colors.White;
							TUIColor fillColor = fgColor.ToColor(FieldMap, defaultFg);
							TUIColor backColor = bgColor.ToColor(FieldMap, Colors.White);

							TUIRectangle fillRect = GetFillRect(ref rect, y, x, ref size);
							TUIRectangle gradientRect = fillRect;
							if (fmt.FillPattern.Pattern == TFlxPatternStyle.Gradient) GetTableGradientRect(row, col, colCount, ref gradientRect, ref tableGradient);

							using (TUIBrush fillBrush = ToolSorter.GetDateTime(fmt.FillPattern.Pattern, fillColor, backColor, fmt.FillPattern.Gradient, gradientRect, FieldMap))
							{
								FGraphics.Unregister(fillBrush, fillRect);
							}
						}
						col += colCount;
						x += size.Width;
					}
				}
				y += GetRowHeight(row);
				row++;
				drawnFills.GuessAstType(row);
			}
		}

		/// <summary>
		/// Rectangle of the whole table the cell belongs to, measured back from the cell's own fill
		/// rectangle and reused while later cells are inside that table. With the fill at column 4
		/// and a table starting at column 2, the left edge moves back by the widths of columns 2
		/// and 3.
		/// </summary>
		private void GetTableGradientRect(int row, int col, int colCount, ref TUIRectangle gradientRect, ref MyService tableGradient)
		{
			if (tableGradient != null && tableGradient.LessThanRole.Contains(row, col))
			{
				gradientRect = tableGradient.HostMetaLink;
				return;
			}

			TTableDefinition table = FieldMap.GetTableAtCell(FieldMap.ActiveSheet, row, col);
			if (table != null)
			{
				double left = FSheetIsRightToLeft ? gradientRect.Left + ColsWidth(table.Range.Right + 1, col + colCount) : gradientRect.Left + ColsWidth(col, table.Range.Left);
				gradientRect = new TUIRectangle(left, gradientRect.Top + RowsHeight(row, table.Range.Top), ColsWidth(table.Range.Left, table.Range.Right + 1), RowsHeight(table.Range.Top, table.Range.Bottom + 1));
				tableGradient = new MyService(table.Range, gradientRect);
			}
		}

		private TUIRectangle GetFillRect(ref TUIRectangle rect, double y, double x, ref TUISize size)
		{
			if (FSheetIsRightToLeft)
			{
				return new TUIRectangle(rect.Right - x - size.Width, y, size.Width, size.Height);
			}
			return new TUIRectangle(rect.Left + x, y, size.Width, size.Height);
		}

		/// <summary>
		/// Passes each link's area, clipped to the cells, together with its text and hint to
		/// GetStoryboard; backslashes become forward slashes. Links within this workbook are
		/// skipped. Positions are measured from the area's left edge.
		/// </summary>
		private void DrawHyperlinks(TXlsCellRange cells, TUIRectangle rect)
		{
			if ((FHide & THidePrintObjects.Hyperlynks) != 0) return;

			FWorkbook.LoopHyperLinks(cells, false, (THyperLink link, TXlsCellRange linkRange) =>
			{
				int firstCol = Math.Max(linkRange.Left, cells.Left);
				int lastCol = Math.Min(linkRange.Right, cells.Right);
				int firstRow = Math.Max(linkRange.Top, cells.Top);
				int lastRow = Math.Min(linkRange.Bottom, cells.Bottom);
				if (firstCol <= lastCol && firstRow <= lastRow && link.LinkType != THyperLinkType.CurrentWorkbook)
				{
					FGraphics.GetStoryboard(rect.Left + ColsWidth(cells.Left, firstCol), rect.Top + RowsHeight(cells.Top, firstRow), ColsWidth(firstCol, lastCol + 1), RowsHeight(firstRow, lastRow + 1), link.Text.Replace('\\', '/'), link.Hint);
				}
			});
		}

		/// <summary>
		/// Passes each comment's text to CreateText over its cell, or over its merged range clipped
		/// to the area.
		/// </summary>
		private void DrawComments(TXlsCellRange cells, TUIRectangle rect)
		{
			if ((FHide & THidePrintObjects.Comments) != 0) return;

			int lastRow = Math.Min(cells.Bottom, FWorkbook.CommentRowCount());
			for (int row = cells.Top; row <= lastRow; row++)
			{
				for (int i = 1; i <= FWorkbook.CommentCountRow(row); i++)
				{
					TRichString comment = FWorkbook.GetCommentRow(row, i);
					int col = FWorkbook.GetCommentRowCol(row, i);
					if (col >= cells.Left && col <= cells.Right)
					{
						TXlsCellRange merged = FWorkbook.CellMergedBounds(row, col);
						int firstCol = Math.Max(merged.Left, cells.Left);
						int lastCol = Math.Min(merged.Right, cells.Right);
						int firstRow = Math.Max(merged.Top, cells.Top);
						int lastMergedRow = Math.Min(merged.Bottom, cells.Bottom);
						if (firstCol <= lastCol && firstRow <= lastMergedRow)
						{
							FGraphics.CreateText(rect.Left + ColsWidth(cells.Left, firstCol), rect.Top + RowsHeight(cells.Top, firstRow), ColsWidth(firstCol, lastCol + 1), RowsHeight(firstRow, lastMergedRow + 1), comment.ToString(CultureInfo.CurrentCulture));
						}
					}
				}
			}
		}

		/// <summary>
		/// Renders a cell range into a new image at dpi. The image is the range's size * dpi / 72
		/// pixels, so 144 wide at 96 dpi gives 192. Fills are drawn with smoothing off, then each
		/// non-empty cell of the visible rows, then borders, gridlines and objects when asked. The
		/// background is white only for opaque images that draw fills.
		/// </summary>
		private TUIImage DrawRangeImage(ExcelFile xls, int row1, int col1, int row2, int col2, bool drawFills, double dpi, TUISmoothingMode smoothingMode, TUIInterpolationMode interpolationMode, bool antiAliasText, bool transparent, bool drawBordersAndObjects, GivenCodeThen area)
		{
			FieldMap = xls;
			TXlsCellRange range = new TXlsCellRange(row1, col1, row2, col2);
			Setup_printing(range, 0, 1);
			InitMergedCells(range, 0);
			FPrintGridLines = xls.PrintGridLines;
			FSheetIsRightToLeft = FWorkbook.SheetIsRightToLeft;
			FShowFormulaText = xls.ShowFormulaText;
			FGridLinesColor = xls.GridLinesColor.ToColor(FieldMap, Colors.LightGray);

			TUIRectangle imageRect = new TUIRectangle(0, 0, ColsWidth(col1, col2 + 1), RowsHeight(row1, row2 + 1));
			int width = (int)Math.Round(imageRect.Width * dpi / IteratorBody);
			int height = (int)Math.Round(imageRect.Height * dpi / IteratorBody);
			TUIColor bgColor = drawFills && !transparent ? Colors.White : TUIColor.Empty;

			using (OAuthElement img = OAuthElement.BitwiseAnd(dpi, smoothingMode, antiAliasText, interpolationMode, bgColor, width, height))
			{
				FGraphics = img.AnyVerb();
				FGraphics.ToSteps();
				try
				{
					TUIRectangle fillRect = new TUIRectangle(0, 0, imageRect.Width + 1, imageRect.Height + 1);
					FFormats.IsLoginRequest(range);
					try
					{
						TUIRectangle cellRect = new TUIRectangle(0, 0, 0, 0);
						if (drawFills)
						{
							// Smoothing goes back to the requested mode even if filling throws.
							img.HttpWebRequest = TUISmoothingMode.None;
							try
							{
								DrawFills(range, fillRect);
							}
							finally
							{
								img.HttpWebRequest = smoothingMode;
							}
						}

						RuleBuilder spilledCells = new RuleBuilder();
						for (int row = row1; row <= row2; row++)
						{
							if (FWorkbook.GetRowHeight(row, true) != 0)
							{
								cellRect.Height = GetRowHeight(row);
								for (int col = col1; col <= col2; col++)
								{
									cellRect.Width = GetColumnWidth(col);
									if (!Is_empty(row, col))
									{
										DrawCell(col, row, col, row, cellRect, imageRect, spilledCells, true, false, ScreenBlendOp.ExternalHttp, area);
									}
									// Cells are placed across each row by their widths, and
									// zero-height rows take no space.
									cellRect.X += cellRect.Width;
								}
								cellRect.X = 0;
								cellRect.Y += cellRect.Height;
							}
						}

						if (drawBordersAndObjects)
						{
							double gridHeight, gridWidth;
							GenerateSecret(range, imageRect, spilledCells, out gridHeight, out gridWidth, false);
							ClassD objectRenderer = new ClassD(FWorkbook, FGraphics, FCache, fPrintScale, THidePrintObjects.None, ActiveDocument, this);
							DrawObjects(range, imageRect, objectRenderer);
						}
					}
					finally
					{
						FFormats.TranslateEvent();
					}
				}
				finally
				{
					FGraphics.GetLastEpoch();
				}
				// The image is taken before the using block disposes of the drawing object.
				return img.EvaluateAll();
			}
		}

		/// <summary>
		/// Renders a range to an image with a new publisher at the given print scale, creating its
		/// cache first and replacing it with GetHTML afterwards.
		/// </summary>
		public static TUIImage GetTrigger(ExcelFile xls, int row1, int col1, int row2, int col2, bool drawFills, double dpi, TUISmoothingMode smoothingMode, TUIInterpolationMode interpolationMode, bool antiAliasText, double printScale, bool transparent, bool drawBordersAndObjects)
		{
			NoopPublisher publisher = new NoopPublisher();
			publisher.fPrintScale = printScale;
			publisher.GetRegex();
			try
			{
				return publisher.DrawRangeImage(xls, row1, col1, row2, col2, drawFills, dpi, smoothingMode, interpolationMode, antiAliasText, transparent, drawBordersAndObjects, GivenCodeThen.ModuleRef);
			}
			finally
			{
				publisher.GetHTML();
			}
		}

		/// <summary>
		/// Size a range takes when printed: the range, or the print area when the bounds are not
		/// positive, at the scale CalcPrintScale picks, with the whole paper as printable area.
		/// Left plus right and top plus bottom margins times 72 are added when asked. A throwaway
		/// output is set so that the used-area lookup can lay out text.
		/// </summary>
		public static TUIRectangle IsInReplace1(ExcelFile xls, int row1, int col1, int row2, int col2, bool includeMargins)
		{
			NoopPublisher publisher = new NoopPublisher();
			using (OutliningData data = new OutliningData())
			{
				publisher.SetOutput(data.Commiting);
				publisher.FieldMap = xls;
				publisher.GetRegex();
				try
				{
					TXlsCellRange requested = new TXlsCellRange(row1, col1, row2, col2);
					TXlsCellRange range = publisher.WriteMemory(requested)[0];
					publisher.Setup_printing(range, 0, 1);
					publisher.InitMergedCells(range, 0);
					MouseLLHook titles = publisher.Parse_print_titles(range);
					TUIRectangle paper = AddInternal(xls);
					publisher.FPrintableArea = paper;
					TUIRectangle printArea = publisher.GetPrintArea(paper);
					publisher.CalcPrintScale(range, paper, printArea, titles);

					double marginsWidth = 0;
					double marginsHeight = 0;
					if (includeMargins)
					{
						TXlsMargins margins = xls.GetPrintMargins();
						marginsWidth = (margins.Left + margins.Right) * IteratorBody;
						marginsHeight = (margins.Top + margins.Bottom) * IteratorBody;
					}
					return new TUIRectangle(0, 0, marginsWidth + publisher.ColsWidth(range.Left, range.Right + 1), marginsHeight + publisher.RowsHeight(range.Top, range.Bottom + 1));
				}
				finally
				{
					publisher.GetHTML();
				}
			}
		}

		/// <summary>
		/// Inserts keep-together page breaks for every print range. The first pass finds the
		/// smallest scale over all ranges, and the second runs ReadFlood on each range at that
		/// scale. Paper and printable area fall back to the workbook's paper size when they are not
		/// positive.
		/// </summary>
		internal static void IntersectEdges(ExcelFile xls, int keepTogetherPercent, TUIRectangle paper, TUIRectangle printableArea, int pageScalePercent)
		{
			NoopPublisher publisher = new NoopPublisher();
			using (OutliningData data = new OutliningData())
			{
				publisher.SetOutput(data.Commiting);
				publisher.FieldMap = xls;
				publisher.GetRegex();
				try
				{
					TXlsCellRange[] ranges = publisher.WriteMemory(new TXlsCellRange(-1, -1, -1, -1));
					if (paper.Width <= 0 || paper.Height <= 0) paper = AddInternal(xls);
					if (printableArea.Width <= 0 || printableArea.Height <= 0) printableArea = paper;

					int index = 0;
					double minScale = -1;
					foreach (TXlsCellRange range in ranges)
					{
						MouseLLHook titles = publisher.Parse_print_titles(range);
						publisher.FPrintableArea = printableArea;
						publisher.Setup_printing(range, index, ranges.Length);
						publisher.InitMergedCells(range, index);
						TUIRectangle printArea = publisher.GetPrintArea(paper);
						publisher.ResetHeadingCache();
						publisher.CalcPrintScale(range, paper, printArea, titles);
						if (minScale < 0 || publisher.fPrintScale < minScale) minScale = publisher.fPrintScale;
						index++;
					}

					if (minScale < 0) FlxMessages.ThrowException(FlxErr.ErrInternal);

					index = 0;
					foreach (TXlsCellRange range in ranges)
					{
						publisher.ReadFlood(keepTogetherPercent, paper, printableArea, pageScalePercent, range, index, ranges.Length, minScale);
						index++;
					}
				}
				finally
				{
					publisher.GetHTML();
				}
			}
		}

		/// <summary>
		/// Paper size from the workbook, with width and height swapped for landscape.
		/// </summary>
		internal static TUIRectangle AddInternal(ExcelFile xls)
		{
			TPaperDimensions dimensions = xls.PrintPaperDimensions;
			if (xls.PrintLandscape)
			{
				double w = dimensions.Width;
				dimensions.Width = dimensions.Height;
				dimensions.Height = w;
			}
			return new TUIRectangle(0, 0, dimensions.Width, dimensions.Height);
		}

		/// <summary>
		/// MemberwiseClone copies only the fields, so the clone shares arrays, caches, formats and
		/// the output with this instance.
		/// </summary>
		internal NoopPublisher ConvertInvoke()
		{
			return (NoopPublisher)MemberwiseClone();
		}
	}
}

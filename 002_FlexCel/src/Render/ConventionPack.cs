using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using FlexCel.Core;

#pragma warning disable 1574
namespace FlexCel.Render
{
	#region ConventionPack

	/// <summary>
	/// Base class for desktop rendering services.
	/// </summary>
	internal class ConventionPack: MemberExpr
	{
		/// <summary>
		/// Workbook being drawn or measured. Most methods read it without a null check, so
		/// HasWidget must be set before any sizing or drawing call.
		/// </summary>
		protected ExcelFile xls;
		/// <summary>
		/// When true, formula cells show their formula text instead of their result, and such cells
		/// never count as overflowing text. InvokePartial and AllChars1 copy it from the workbook
		/// before drawing.
		/// </summary>
		protected bool showFormulaText;
		/// <summary>
		/// Divisor that turns a stored column width into points at 100% zoom. CreateTemplate sets
		/// it to ExcelMetrics.ColMultDisplay × 100 / POINT, and PrintCharacter multiplies the
		/// result by horMult.
		/// </summary>
		protected double defaultColMult;
		/// <summary>
		/// Row counterpart of defaultColMult, set by CreateTemplate from
		/// ExcelMetrics.RowMultDisplay and used by FillList, GetStreamCount and ApplyStatic.
		/// </summary>
		protected double defaultRowMult;
		/// <summary>
		/// Set by CreateTemplate from ExcelMetrics.FmlaMult. Below 0.9, no text may spill into
		/// neighbouring cells because OnLeaveScript and OfType return false. It also scales a fixed
		/// heading column width in OpenStream.
		/// </summary>
		protected double fmlaMult;
		/// <summary>
		/// Flags tested with bitwise AND to skip headers, footers, hyperlinks or comments; it is
		/// also passed to LeafArgList when objects are drawn.
		/// </summary>
		protected THidePrintObjects hidePrintObjects;
		protected bool drawBackground;
		/// <summary>
		/// Drawing target. GetFFuncType, InvokePartial and AllChars1 bracket their work between
		/// canvas.GetConverter and canvas.FormatDocument, with the latter in a finally block.
		/// </summary>
		protected ScaleFactor canvas;
		/// <summary>
		/// Zoom factor applied to every width, height, pen width and line offset; 1 means 100%.
		/// GetAttribute derives it from print-to-fit or from PrintScale, clamped to 0.1–4.
		/// </summary>
		protected double horMult;
		/// <summary>
		/// Device printable bounds in hundredths of an inch, since the code divides them by 100 and
		/// multiplies by POINT. OnEnter widens the print margins to them, and InvokePartial and
		/// NextBehavior shift content by their left and top values.
		/// </summary>
		protected TUIRectangle physicalMargins;
		protected bool printGridLines;
		/// <summary>
		/// Text measurer. BuildEvent creates or resets it and EnterBlock replaces it with whatever
		/// SetSetting returns, so the static entry points call the two around their work.
		/// </summary>
		protected EofReached measurer;
		/// <summary>
		/// Per-format flag filled by ErrorFormat. It is true when the format has a fill pattern or
		/// any border, so an empty cell using that format still counts as printed content when the
		/// last row or column is searched.
		/// </summary>
		private bool[] formatIsVisible;
		/// <summary>
		/// Format cache read through HueSaturation. InvokePartial and AllChars1 wrap their drawing
		/// between its ProcessSend and WriteEnum calls.
		/// </summary>
		protected CustomLanguage formatCache;
		protected TUIColor gridLinesColor;
		protected bool isRightToLeft;
		/// <summary>
		/// Index of the print range being prepared or drawn. It selects the slot in mergedCells and
		/// cachedRowRanges, so it must match the slot AddTypeMember filled.
		/// </summary>
		private int currentRange;
		/// <summary>
		/// First column held in cachedWidthColumns; column c is stored at index c −
		/// cachedWidthColumnsFirstCol.
		/// </summary>
		private int cachedWidthColumnsFirstCol;
		/// <summary>
		/// Raw column widths (not points) for a window of columns. DataConsumer only ever widens
		/// the window, and PrintCharacter falls back to the workbook outside it. AddSemantic also
		/// stops text overflow at the window's edges.
		/// </summary>
		private int[] cachedWidthColumns;
		/// <summary>
		/// One merge map per print range, keyed by AdoAdapter.DoResolveName(row, col); each covered
		/// cell maps to its whole merged range. TodayAt, and CreateTemplate for index 0, allocate
		/// the array, and AddTypeMember fills a slot.
		/// </summary>
		private ResultPair[] mergedCells;
		/// <summary>
		/// Per-range object lookups built by GetEncodedPath while pages are counted. When this is
		/// null, CreateTagCache collects every object itself.
		/// </summary>
		private GuidParser[] cachedRowRanges;
		/// <summary>
		/// Print margins in inches, chosen by OnEnter inside ArrayUShort. NextBehavior reads Header
		/// and Footer from it, so ArrayUShort must have run for the page.
		/// </summary>
		protected TXlsMargins printMargins;

		/// <summary>
		/// A point is equal to a 72th of an inch. The printing functions use points as unit.
		/// </summary>
		internal const double POINT = 72;
		/// <summary>
		/// 0.72 points is one hundredth of an inch. It is the pen width of heading lines and the
		/// margin added around clip rectangles, and DOUBLE_LINE_WIDTH is twice it. Both are
		/// unscaled, while LineOffset and DoubleLineOffset apply horMult.
		/// </summary>
		internal const double LINE_WIDTH = 0.72;
		internal const double DOUBLE_LINE_WIDTH = 1.44;

		/// <summary>
		/// Backing field of TotalBytesSent, passed on as the reverse flag to cell text formatting,
		/// header and footer text, and object drawing.
		/// </summary>
		private bool reverseText;
		/// <summary>
		/// Subtracted, scaled by horMult, from each border end extension in RoundUp.
		/// </summary>
		private const double BORDER_OFFSET = 0.18;
		/// <summary>
		/// Heading sizes measured from the default font. ResetHeadingCache clears them because they
		/// depend on horMult. The column width is valid only for cachedHeadingColWidthRow, since
		/// the number of digits measured depends on the last row.
		/// </summary>
		private double cachedHeadingColWidth;
		private int cachedHeadingColWidthRow;
		private double cachedHeadingRowHeight;
		/// <summary>
		/// Cache passed to ButtonMixin.OffsetToString when cell text is prepared.
		/// </summary>
		private readonly Migration textCache = new Migration(8);

		#region Ctor
		/// <summary>
		/// Leaves xls unset and the zoom at 100%. Callers set HasWidget, and a canvas when
		/// measuring, before using the instance.
		/// </summary>
		public ConventionPack()
		{
			horMult = 1;
			formatCache = new CustomLanguage();
		}

		/// <summary>
		/// Goes through the property setters, so the workbook, hidden-object flags and background
		/// flag are stored exactly as those setters store them.
		/// </summary>
		public ConventionPack(ExcelFile xls, THidePrintObjects hide, bool drawBackground)
			: this()
		{
			this.HasWidget = xls;
			this.AutoDetect = hide;
			this.ItemChanging = drawBackground;
		}

		#endregion

		#region Public Properties
		/// <summary>
		/// Excel file being rendered.
		/// </summary>
		public ExcelFile HasWidget
		{
			get { return xls; }
			set { xls = value; }
		}

		/// <summary>
		/// Gets the row where the printable range ends in the xls file.
		/// </summary>
		public int HeaderText
		{
			// Recomputed on every read by AsSucceeded, which rescans all rows, merges and objects,
			// so each read repeats that work.
			get { return AsSucceeded(); }
		}

		/// <summary>
		/// Gets the column where the printable range ends in the xls file.
		/// </summary>
		public int ConnectTimeout
		{
			// Recomputed on every read by GetFFuncType, which runs a measuring draw through
			// canvas, so StoreTrigger must have set a canvas first. It also replaces mergedCells
			// with a one-slot array.
			get { return GetFFuncType(); }
		}

		/// <summary>
		/// Only stores the canvas. This is needed before ConnectTimeout is read outside a full
		/// print setup.
		/// </summary>
		public void StoreTrigger(ScaleFactor target)
		{
			canvas = target;
		}

		/// <summary>
		/// Determines which headers, footers, hyperlinks and comments are hidden in the printed version.
		/// </summary>
		public THidePrintObjects AutoDetect
		{
			get { return hidePrintObjects; }
			set { hidePrintObjects = value; }
		}

		/// <summary>
		/// If true, the sheet background image is drawn.
		/// </summary>
		public bool ItemChanging
		{
			get	{ return drawBackground; }
			set	{ drawBackground = value; }
		}

		/// <summary>
		/// Passed on as the reverse flag wherever cell text, header text or objects are drawn.
		/// </summary>
		public bool TotalBytesSent
		{
			get { return reverseText; }
			set { reverseText = value; }
		}

		/// <summary>
		/// LINE_WIDTH at the current zoom; at horMult 0.5 it is 0.36 points. It offsets the two
		/// strokes of double borders.
		/// </summary>
		private double LineOffset
		{
			get { return LINE_WIDTH * horMult; }
		}

		/// <summary>
		/// Two line widths at the current zoom, the amount a double line end is pulled back next to
		/// a double diagonal.
		/// </summary>
		private double DoubleLineOffset
		{
			get { return DOUBLE_LINE_WIDTH * horMult; }
		}

		#endregion

		#region Bounding functions

		/// <summary>
		/// Reads the tokens of the Print_Titles name and copies each area into printTitle as
		/// 1-based bounds. An area that does not cover all rows sets title rows
		/// (OffColumnStart–ReadingMode). An area that covers all rows but not all columns sets
		/// title columns (BlankBuffer–Database). An area covering the whole sheet sets neither.
		/// </summary>
		protected static void GetDataForSpan(SelectMany tokens, UserController printTitle)
		{
			tokens.ColorLiterals();
			while (!tokens.VisitElementAt())
			{
				SomeFormatter token = tokens.AssignSeats();
				// Tokens that pass the HasUnread check, or that are JoinClause, are skipped. The
				// first token that is not an area, or for which AddSeparators is true, ends the
				// whole scan.
				if (SomeFormatter.ProcessError(token.HasFile) == CacheResolver.HasUnread || token is JoinClause) continue;

				ParserContext area = token as ParserContext;
				if (area == null || area.AddSeparators()) return;

				// Example: title rows 1:3 arrive as 0..2 over all columns, giving OffColumnStart 1
				// and ReadingMode 3. Columns A:B arrive as 0..1 over all rows and give BlankBuffer
				// 1 and Database 2.
				if (area.FindView(0) != 0 || area.Replace1(0) != FlxConsts.Max_Rows)
				{
					printTitle.OffColumnStart = area.FindView(0) + 1;
					printTitle.ReadingMode = area.Replace1(0) + 1;
				}
				else if (area.CreateForLine(0) != 0 || area.Ancestors(0) != FlxConsts.Max_Columns)
				{
					printTitle.BlankBuffer = area.CreateForLine(0) + 1;
					printTitle.Database = area.Ancestors(0) + 1;
				}
			}
		}

		/// <summary>
		/// Returns the active sheet's print titles clamped to range. With no workbook or no
		/// Print_Titles name, it returns the default UserController(2, 1, 2, 1) unchanged.
		/// </summary>
		private UserController ParseJson(TXlsCellRange range)
		{
			if (xls == null) return new UserController(2, 1, 2, 1);
			bool oldIgnoreFormulaText = xls.IgnoreFormulaText;
			try
			{
				// Formula text is ignored while the name is read, and the earlier setting is
				// restored in finally even if parsing throws.
				HasWidget.IgnoreFormulaText = true;
				TXlsNamedRange nr = xls.GetNamedRange(TXlsNamedRange.GetInternalName(InternalNameRange.Print_Titles), -1, xls.ActiveSheet);

				if (nr == null) return new UserController(2, 1, 2, 1);
				SelectMany f = nr.SetModuleProps(HasWidget, 1);

				UserController result = new UserController(2, 1, 2, 1);
				GetDataForSpan(f, result);
				// Example: title rows 1..5 with a print range starting at row 3 become rows 3..5;
				// title columns past range.Right are cut back to it.
				if (result.OffColumnStart < range.Top) result.OffColumnStart = range.Top;
				if (result.ReadingMode > range.Bottom) result.ReadingMode = range.Bottom;
				if (result.BlankBuffer < range.Left) result.BlankBuffer = range.Left;
				if (result.Database > range.Right) result.Database = range.Right;
				return result;
			}
			finally
			{
				xls.IgnoreFormulaText = oldIgnoreFormulaText;
			}
		}

		/// <summary>
		/// Converts a workbook color, resolving automatic colors to black.
		/// </summary>
		private TUIColor OnInlineInt32(TExcelColor color)
		{
			return color.ToColor(HasWidget, Colors.Black);
		}

		/// <summary>
		/// Cell format from formatCache, including any conditional format that applies; isMerged
		/// and isMaster are passed to the cache unchanged.
		/// </summary>
		private TFlxFormat HueSaturation(int row, int col, bool isMerged, bool isMaster, out TDrawingConditionalFormat conditionalFormat)
		{
			return formatCache.Continue(xls, row, col, isMerged, isMaster, out conditionalFormat);
		}

		/// <summary>
		/// Format of a single cell with no merge flag and isMaster true. The conditional-format
		/// drawing data is discarded. Fills and borders use this.
		/// </summary>
		private TFlxFormat FillProperty(int row, int col)
		{
			TDrawingConditionalFormat cf;
			return HueSaturation(row, col, false, true, out cf);
		}

		/// <summary>
		/// True when the cell's display value is text that may overflow: strings, values of unknown
		/// type, and formulas with a string result when formula text is hidden. Numbers, booleans,
		/// errors, empty cells and formulas shown as text give false. The value comes from
		/// GetIdString, so any cell of a merge other than its top-left is empty here.
		/// </summary>
		bool NeedsEscaping(int row, int col)
		{
			object val = GetIdString(row, col);
			switch (TExcelTypes.ObjectToCellType(val))
			{
				case TCellType.String:
					return true;
				case TCellType.Formula:
					TFormula f = val as TFormula;
					if (f != null)
					{
						if (showFormulaText) return false;
						return TExcelTypes.ObjectToCellType(f.Result) == TCellType.String;
					}
					break;
				case TCellType.Unknown:
					return true;
			}

			return false;
		}

		/// <summary>
		/// True when the text in (row, col) may spill into the column to its right. That requires
		/// fmlaMult of at least 0.9, an alignment that CompareTypeIs does not report as right (left
		/// on right-to-left sheets), text-like content, and neither this cell nor its right
		/// neighbour being merged.
		/// </summary>
		private bool OnLeaveScript(int row, int col)
		{
			if (fmlaMult < 0.9)
				return false;

			if (HasWidget.CompareTypeIs(row, col, isRightToLeft ? THFlxAlignment.left : THFlxAlignment.right))
				return false;

			if (!NeedsEscaping(row, col))
				return false;

			if (this.IsValueType(row, col))
				return false;

			if (this.IsValueType(row, col + 1))
				return false;

			return true;
		}

		/// <summary>
		/// Mirror of OnLeaveScript for spilling left: the alignment tested is left (right on
		/// right-to-left sheets), and the neighbour checked for merges is col − 1.
		/// </summary>
		private bool OfType(int row, int col)
		{
			if (fmlaMult < 0.9)
				return false;

			if (HasWidget.CompareTypeIs(row, col, isRightToLeft ? THFlxAlignment.right : THFlxAlignment.left))
				return false;

			if (!NeedsEscaping(row, col))
				return false;

			if (this.IsValueType(row, col))
				return false;

			if (this.IsValueType(row, col - 1))
				return false;

			return true;
		}

		/// <summary>
		/// Rebuilds formatIsVisible for every format in the workbook. It must run before
		/// HasParameters, which AsSucceeded, DatePartial and TestAdd rely on. Example: a format
		/// with only a bottom border is visible; one with only a font color is not.
		/// </summary>
		private void ErrorFormat()
		{
			this.formatIsVisible = new bool[xls.FormatCount];
			for (int i = formatIsVisible.Length - 1; i >= 0; i--)
			{
				TFlxFormat f = xls.GetFormat(i);
				this.formatIsVisible[i] = f.FillPattern.Pattern != TFlxPatternStyle.None ||
					f.Borders.Top.Style != TFlxBorderStyle.None ||
					f.Borders.Left.Style != TFlxBorderStyle.None ||
					f.Borders.Right.Style != TFlxBorderStyle.None ||
					f.Borders.Bottom.Style != TFlxBorderStyle.None ||
					f.Borders.DiagonalStyle != TFlxDiagonalBorder.None;
			}
		}

		private bool HasParameters(int xf)
		{
			// An index outside the table, such as the −1 left when a cell has no format, counts as
			// invisible.
			if (xf < 0 || xf >= formatIsVisible.Length) return false;
			return formatIsVisible[xf];
		}

		/// <summary>
		/// Grows MaxRow and MaxCol2 to cover the bottom-right corner of every merged range on the
		/// sheet; the values only increase. AsSucceeded passes Max_Columns as MaxCol2, so only the
		/// row matters there, and GetFFuncType passes Max_Rows as MaxRow, so only the column
		/// matters there.
		/// </summary>
		private void FindInnerType(ref int MaxRow, ref int MaxCol2)
		{
			//Any merged cell with top left cell deleted should still count.
			TCellMergedState mergedState = TCellMergedState.Init();
			while (true)
			{
				TXlsCellRange merged = xls.CellMergedNext(ref mergedState);
				if (merged == null) break;
				if (MaxCol2 < merged.Right) MaxCol2 = merged.Right;
				if (MaxRow < merged.Bottom) MaxRow = merged.Bottom;
			}
		}

		/// <summary>
		/// Scans rows from the last one up and skips rows of height 0. In each row it walks cell
		/// indexes from the highest down, and the first cell with a value or a visible format in a
		/// non-hidden column gives that row's candidate. The largest candidate wins, and 0 means
		/// nothing qualified. Example: data in D on row 5 and a bordered empty F on row 2 gives 6.
		/// </summary>
		private int DatePartial() //Returns the last column to print.
		{
			int result = 0;

			for (int r = xls.RowCount; r > 0; r--)
			{
				if (xls.GetRowHeight(r, true) == 0) continue;
				for (int c = xls.ColCountInRow(r); c > 0; c--)
				{
					int xf = -1;
					// A cell with no value but with a fill or border still counts, so bordered
					// empty areas are printed.
					if (xls.GetCellValueIndexed(r, c, ref xf) == null && !HasParameters(xf)) continue;
					int rc = xls.ColFromIndex(r, c);
					if (xls.GetColHidden(rc)) continue;
					if (rc > result) result = rc;
					break;
				}
			}
			return result;
		}

		/// <summary>
		/// Collects the anchors of a shape. A group without its own anchor contributes the anchors
		/// of its children, recursively.
		/// </summary>
		private static void WarnException(List<TClientAnchor> anchors, TShapeProperties pr)
		{
			if (pr.Anchor != null)
			{
				anchors.Add(pr.Anchor);
				return;
			}
			for (int i = 1; i <= pr.ChildrenCount; i++) WarnException(anchors, pr.Children(i));
		}

		/// <summary>
		/// Returns the last printable column; chart sheets give 1. Otherwise, at zoom 1, it starts
		/// from the last column with content or a visible format, extended by merges. It then
		/// measures that column's text in every visible non-empty row and moves right while the
		/// text spills into the next column, never past the last column of nonzero width.
		/// Printable, visible shapes other than comments can push the result further right.
		/// </summary>
		private int GetFFuncType()
		{
			if (xls.SheetType == TSheetType.Chart) return 1;

			canvas.GetConverter();
			try
			{
				double oldHorMult = horMult;
				try
				{
					horMult = 1;
					// Sets up range slot 0 with count 1, which replaces mergedCells and restarts
					// the column width cache.
					CreateTemplate(new TXlsCellRange(1, 1, 1, FlxConsts.Max_Columns + 1), 0, 1);

					// Rightmost column with nonzero width; spill tracking never goes past it.
					// Example: if every column after 30 has width 0, text in column 30 cannot
					// extend the result.
					int MaxCol2 = this.PeekObject();
					TUIRectangle dimensions = canvas.CausesDirty;

					ErrorFormat();
					int printCol = DatePartial();
					int MaxRow = FlxConsts.Max_Rows;
					FindInnerType(ref MaxRow, ref printCol);
					// The merge map covers one column beyond printCol, so merges that start next
					// to it are seen while measuring.
					this.AddTypeMember(new TXlsCellRange(1, 1, xls.RowCount, printCol + 1), 0);

					if (printCol > 0)
					{
						double currentPos = 0;
						// Left and right edges of printCol at zoom 1, measured from column 1.
						for (int col = 1; col < printCol; col++) currentPos += PrintCharacter(col);
						double paintTo = currentPos + PrintCharacter(printCol);

						double y = 0;
						double h = 0;
						int R = xls.RowCount;
						if (R > 0)
						{
							// Row positions at zoom 1; since horMult is 1 here, dividing by
							// defaultRowMult gives points directly.
							h = y + xls.GetRowHeight(1, true) / this.defaultRowMult;
							FooViewModel frc = new FooViewModel();
							bool All = false;
							for (int row = 1; row <= R; row++)
							{
								if (xls.IsEmptyRow(row)) continue;
								if (xls.GetRowHeight(row, true) == 0) continue;

								// Measuring draw with isMaster false: nothing is painted, but
								// AddTypeLib records covered cells in frc. If the text covers
								// printCol, printCol moves to the next column of nonzero width and
								// the row is measured again from there. This can chain across
								// several empty columns.
								do
								{
									TUIRectangle pg = TUIRectangle.FromLTRB(currentPos, y, paintTo, h);
									AddTypeLib(printCol, row, printCol, row, pg, dimensions, frc, false, false, UntypedExpr.Child, AppBarButton.Inherited);
									All = true;
									if (printCol < MaxCol2 && frc.ContainsKey(AdoAdapter.DoResolveName(row, printCol)))
									{
										currentPos = paintTo;
										double cellWidth = 0;
										// The loop has an empty body. It advances printCol at
										// least once, skips zero-width columns, and stops at
										// MaxCol2 or when the current column is no longer covered.
										for(; cellWidth == 0 && printCol < MaxCol2 && frc.ContainsKey(AdoAdapter.DoResolveName(row, printCol)); printCol++, cellWidth = PrintCharacter(printCol));
										paintTo += cellWidth;
										All = false;
									}
								} while (!All);

								y = h;
								if (row < R) h += xls.GetRowHeight(row + 1, true) / this.defaultRowMult;
							}
						}
					}
					for (int i = xls.ObjectCount; i > 0; i--)
					{
						TShapeProperties sh = xls.GetObjectProperties(i, false);

						// Only shapes that print and are visible count; comments are excluded.
						if (!sh.Print || !sh.Visible || sh.ObjectType == TObjectType.Comment) continue;

						List<TClientAnchor> anchors = new List<TClientAnchor>();
						WarnException(anchors, sh);

						foreach (TClientAnchor ca in anchors)
						{
							// Example: a printable chart anchored from column B to column K raises
							// the result to 11 when the cells ended at column 8.
							if (ca != null && ca.Col2 > printCol) printCol = ca.Col2;
						}
					}
					return printCol;
				}
				finally
				{
					horMult = oldHorMult;
				}
			}
			finally
			{
				canvas.FormatDocument();
			}
		}

		/// <summary>
		/// Scans down from Max_Columns + 1 and returns the first column whose width at the current
		/// zoom is nonzero, or 0 when all are zero.
		/// </summary>
		private int PeekObject()
		{
			int result = FlxConsts.Max_Columns + 1;
			for (; result > 0 && PrintCharacter(result) == 0; result--) ;
			return result;
		}

		/// <summary>
		/// True when the row is visible and has either a visible row format or a cell with a value
		/// or visible format in a non-hidden column. Example: a row whose only content is a
		/// bordered empty cell in a hidden column does not count.
		/// </summary>
		private bool TestAdd(int row)
		{
			if (xls.GetRowHeight(row, true) == 0) return false;
			if (HasParameters(xls.GetRowFormat(row))) return true;

			for (int c = xls.ColCountInRow(row); c > 0; c--)
			{
				int xf = -1;
				if (xls.GetCellValueIndexed(row, c, ref xf) == null && !HasParameters(xf)) continue;
				int rc = xls.ColFromIndex(row, c);
				if (xls.GetColHidden(rc)) continue;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Returns the last printable row: the last row accepted by TestAdd, raised by merged
		/// ranges and by the Row2 anchor of printable, visible, non-comment shapes. Chart sheets
		/// give 1, and an empty sheet with no merges or shapes gives 0.
		/// </summary>
		private int AsSucceeded()
		{
			if (xls.SheetType == TSheetType.Chart) return 1;

			int MaxRow = xls.RowCount;
			ErrorFormat();
			for (; MaxRow > 0 && !TestAdd(MaxRow); MaxRow--);

			int MaxCol2 = FlxConsts.Max_Columns;
			FindInnerType(ref MaxRow, ref MaxCol2);

			for (int i = xls.ObjectCount; i > 0; i--)
			{
				TShapeProperties sh = xls.GetObjectProperties(i, false);

				if (!sh.Print || !sh.Visible || sh.ObjectType == TObjectType.Comment) continue;

				List<TClientAnchor> anchors = new List<TClientAnchor>();
				WarnException(anchors, sh);

				foreach (TClientAnchor ca in anchors)
				{
					if (ca != null && ca.Row2 > MaxRow) MaxRow = ca.Row2;
				}

			}
			return MaxRow;
		}
		#endregion

		#region GetIdString, GetFormat
		/// <summary>
		/// Display value of a cell, counting center-across-selection runs as part of the cell's
		/// area.
		/// </summary>
		private object GetIdString(int row, int col)
		{
			return CreateMetaInfo(row, col, true);
		}

		/// <summary>
		/// Returns the value only for the top-left cell of the cell's area (a merge or a
		/// center-across run); every other cell of the area gives null. A hidden row or column
		/// gives null unless the cell is merged, so a merged block whose top-left is hidden still
		/// shows its value.
		/// </summary>
		private object CreateMetaInfo(int row, int col, bool recurseMerged)
		{
			bool selectors;
			TXlsCellRange mergedArea = TestHex(row, col, recurseMerged, out selectors);

			if (row != mergedArea.Top || col != mergedArea.Left)
				return null;

			if (xls.GetColHidden(col) || xls.GetRowHeight(row, true) == 0)
			{
				if (!selectors) return null;
			}
			return xls.GetCellValue(row, col);
		}

		private bool GetNumberToken(int row, int col)
		{
			return ParseUnicode(row, col, true);
		}

		/// <summary>
		/// True when the cell draws nothing: a null value, or a string or rich string of length 0.
		/// Coordinates outside 1..Max+1 return false, so cells off the sheet act as occupied and
		/// stop the overflow scans that call this.
		/// </summary>
		private bool ParseUnicode(int row, int col, bool includeMerged)
		{
			if (row <= 0 || col <= 0 || row > FlxConsts.Max_Rows + 1 || col > FlxConsts.Max_Columns + 1) return false;
			object hideValue = CreateMetaInfo(row, col, includeMerged);
			return hideValue == null || ((hideValue is string || hideValue is TRichString) && hideValue.ToString().Length == 0);
		}

		/// <summary>
		/// True when a cell may be absorbed into a center-across-selection run: it is hidden by
		/// zero height or width, or its own alignment is center across selection.
		/// </summary>
		private bool ToClrType(int row, int col)
		{
			if (xls.GetRowHeight(row, true) <= 0 || xls.GetColWidth(col, true) <= 0) return true;
			return (HasWidget.NoQuery(row, col) == THFlxAlignment.center_across_selection);
		}

		/// <summary>
		/// Same as TestHex with center-across runs included; isMerged reports only real merges.
		/// </summary>
		private TXlsCellRange GetEndPoint(int row, int col, out bool isMerged)
		{
			return TestHex(row, col, true, out isMerged);
		}

		#endregion

		#region Shared with Web

		/// <summary>
		/// True when the cell lies in a merged range of the current print range's map.
		/// </summary>
		public bool IsValueType(int row, int col)
		{
			return mergedCells[currentRange].ContainsKey(AdoAdapter.DoResolveName(row, col));
		}

		/// <summary>
		/// Returns the area a cell draws into. Row or column 0 (headings) gives the single cell
		/// with no lookup. A merged cell gives a clone of its merged range, so widening it below
		/// never changes the shared map. Any other cell gives the single cell.
		/// </summary>
		public TXlsCellRange TestHex(int row, int col, bool includeMerged, out bool isMerged)
		{
			TXlsCellRange result = null;
			isMerged = false;
			if (row == 0 || col == 0) return new TXlsCellRange(row, col, row, col);

			isMerged = mergedCells[this.currentRange].TryGetValue(AdoAdapter.DoResolveName(row, col), out result);
			if (!isMerged)
			{
				result = new TXlsCellRange(row, col, row, col);
			}
			else
			{
				result = (TXlsCellRange)result.Clone();
			}

			// A center-across-selection cell extends Right over the following cells that are empty
			// and either hidden or themselves center-across, stopping after the row's last stored
			// column. Example: A1 centered across, with B1 and C1 empty and centered across, gives
			// A1:C1.
			if (includeMerged && HasWidget.NoQuery(row, col) == THFlxAlignment.center_across_selection)
				for (int lastIndex = xls.ColCountInRow(row), lastCol = lastIndex > 0? xls.ColFromIndex(row, lastIndex): 0; result.Right <= lastCol && ParseUnicode(row, result.Right + 1, false) && ToClrType(row, result.Right + 1); result.Right++);

			return result;
		}


		/// <summary>
		/// Height in points of the column-heading row at the current zoom. A positive
		/// HeadingRowHeight is used as given and 0 means 250. A negative value measures the default
		/// font's line height once and caches it until ResetHeadingCache runs.
		/// </summary>
		protected double ApplyStatic()
		{
			double height = 250;
			if (HasWidget.HeadingRowHeight > 0) height = HasWidget.HeadingRowHeight;

			if (HasWidget.HeadingRowHeight < 0)
			{
				if (this.cachedHeadingRowHeight > 0) return this.cachedHeadingRowHeight;

				TFlxFont fnt = xls.GetDefaultFontNormalStyle;
				TUIFont uifnt = measurer.ArrayFields(fnt, horMult);
				this.cachedHeadingRowHeight = uifnt.GetHeight(72);
				return this.cachedHeadingRowHeight;
			}

			return height / defaultRowMult * horMult;

		}

		/// <summary>
		/// Row height in points at the current zoom; a row whose GetRowHeight is 0 contributes
		/// nothing.
		/// </summary>
		protected double FillList(int row)
		{
			return xls.GetRowHeight(row, true) / this.defaultRowMult * horMult;
		}

		/// <summary>
		/// Signed distance in points from the top of fromRow to the top of toRow. Example: (3, 5)
		/// gives h3 + h4, (5, 3) gives −(h3 + h4), and equal rows give 0.
		/// </summary>
		protected double GetStreamCount(int fromRow, int toRow)
		{
			double result = 0;
			for (int r = fromRow; r < toRow; r++)
			{
				result += xls.GetRowHeight(r, true) / defaultRowMult * horMult;
			}

			for (int r = fromRow - 1; r >= toRow; r--)
			{
				result -= xls.GetRowHeight(r, true) / defaultRowMult * horMult;
			}

			return result;
		}

		/// <summary>
		/// Rebuilds merge slot sect from every merged range on the sheet, clipped to range. Each
		/// covered cell inside range maps to the unclipped merged range. Example: a merge B2:D3
		/// with range C1:Z9 adds C2, D2, C3 and D3, each mapping to B2:D3.
		/// </summary>
		protected void AddTypeMember(TXlsCellRange range, int sect)
		{
			this.mergedCells[sect] = new ResultPair();
			TCellMergedState mergedState = TCellMergedState.Init();
			while (true)
			{
				TXlsCellRange merged = xls.CellMergedNext(ref mergedState);
				if (merged == null) break;

				int minCol = Math.Max(merged.Left, range.Left);
				int maxCol = Math.Min(merged.Right, range.Right);
				int minRow = Math.Max(merged.Top, range.Top);
				int maxRow = Math.Min(merged.Bottom, range.Bottom);

				for(int c = minCol; c <= maxCol; c++)
				for (int r = minRow; r <= maxRow; r++)
				{
					mergedCells[sect][AdoAdapter.DoResolveName(r, c)] = merged;
				}
			}
		}

		/// <summary>
		/// Widens the column width cache when sheetRange reaches outside it, then rereads every
		/// width in the new window from the workbook. A range already inside the window leaves the
		/// cache untouched.
		/// </summary>
		protected void DataConsumer(TXlsCellRange sheetRange)
		{
			int[] cols = this.cachedWidthColumns;
			int start = this.cachedWidthColumnsFirstCol;
			if (sheetRange.Left < this.cachedWidthColumnsFirstCol || sheetRange.Right > this.cachedWidthColumnsFirstCol + this.cachedWidthColumns.Length)
			{
				cachedWidthColumnsFirstCol = Math.Min(start, sheetRange.Left);
				// Example: a cache holding columns 5..10 and a range 3..12 becomes columns 3..12,
				// ten entries.
				int newEnd = Math.Max(sheetRange.Right, start + cols.Length);
				cachedWidthColumns = new int[newEnd - cachedWidthColumnsFirstCol + 1];
				for (int i = cachedWidthColumnsFirstCol; i < cachedWidthColumnsFirstCol + cachedWidthColumns.Length; i++)
					cachedWidthColumns[i - cachedWidthColumnsFirstCol] = xls.GetColWidth(i, true);
			}
		}

		/// <summary>
		/// Builds the object lookup for range slot range from the sizes of its first page, then
		/// binds it to the workbook through SchedulerError.
		/// </summary>
		private void GetEncodedPath(int range, TXlsCellRange cells, int cols, int rows)
		{
			cachedRowRanges[range] = new GuidParser(cols, rows, cells);
			cachedRowRanges[range].SchedulerError(this.HasWidget);
		}

		/// <summary>
		/// Width in points of the row-heading column. A positive HeadingColWidth is used as given
		/// and 0 means 920; both are divided by defaultColMult and scaled by horMult and fmlaMult.
		/// A negative value measures DigitCount(lastRow) + 1 copies of the widest digit in the
		/// default font, cached per lastRow.
		/// </summary>
		protected double OpenStream(int lastRow)
		{
			double width = 920.0;
			if (HasWidget.HeadingColWidth > 0) width = HasWidget.HeadingColWidth;

			if (HasWidget.HeadingColWidth < 0)
			{
				TFlxFont fnt = xls.GetDefaultFontNormalStyle;
				TUIFont uifnt = measurer.ArrayFields(fnt, horMult);

				if (this.cachedHeadingColWidth > 0 && this.cachedHeadingColWidthRow == lastRow)
				{
					return this.cachedHeadingColWidth;
				}

				// Example: lastRow 1500 has four digits, so five copies of the widest digit are
				// measured.
				this.cachedHeadingColWidth = uifnt.GetWidth(new string(SearchMaxDigitWidth(uifnt), DigitCount(lastRow) + 1), 72, TFlxReadingOrder.LeftToRight);
				this.cachedHeadingColWidthRow = lastRow;
				return this.cachedHeadingColWidth;
			}

			return width / defaultColMult * horMult * fmlaMult;
		}

		/// <summary>
		/// Returns the digit with the greatest measured width. Ties keep the earlier digit, and '0'
		/// is returned when every width is 0.
		/// </summary>
		char SearchMaxDigitWidth(TUIFont nextFont)
		{
			char result = '0';
			double max = 0;
			for (char i = '0'; i <= '9'; i++)
			{
				double width = nextFont.GetWidth(i.ToString(), 72, TFlxReadingOrder.LeftToRight);
				if (width > max)
				{
					result = i;
					max = width;
				}
			}
			return result;
		}

		private int DigitCount(int value)
		{
			return value.ToString().Length;
		}

		/// <summary>
		/// Uses the cached raw width when col is inside the window and otherwise asks the workbook,
		/// so both paths agree only while widths stay unchanged during rendering.
		/// </summary>
		protected double PrintCharacter(int col) //returns the width of this column in points.
		{
			if (col < this.cachedWidthColumnsFirstCol || col - this.cachedWidthColumnsFirstCol >= this.cachedWidthColumns.Length)
			{
				return xls.GetColWidth(col, true) / defaultColMult * horMult;
			}

			return this.cachedWidthColumns[col - this.cachedWidthColumnsFirstCol] / defaultColMult * horMult;
		}

		/// <summary>
		/// Signed width sum from the left edge of column from to the left edge of column to, like
		/// GetStreamCount. Example: (2, 4) gives w2 + w3, and (4, 2) gives −(w2 + w3).
		/// </summary>
		protected double ReadImageFrom(int from, int to)
		{
			double sum = 0;
			for (int c = from; c < to; c++) sum += PrintCharacter(c);

			for (int c = from - 1; c >= to; c--) sum -= PrintCharacter(c);

			return sum;
		}

		/// <summary>
		/// Rectangle of cell (row, col) inside rect, measured from printRange's top-left corner. On
		/// right-to-left sheets the columns are laid out leftwards from rect.Right.
		/// </summary>
		private TUIRectangle LogLevelTest(int row, int col, ref TUIRectangle rect, ref TXlsCellRange printRange)
		{
			if (isRightToLeft)
			{
				double x1 = PrintCharacter(col);
				return new TUIRectangle(rect.Right - ReadImageFrom(printRange.Left, col) - x1, rect.Top + GetStreamCount(printRange.Top, row),
					x1, FillList(row));
			}

			return new TUIRectangle(rect.Left + ReadImageFrom(printRange.Left, col), rect.Top + GetStreamCount(printRange.Top, row),
				PrintCharacter(col), FillList(row));
		}

		/// <summary>
		/// Maps an object anchor to a rectangle in rect. Dx offsets are in 1/1024 of the column
		/// width and Dy offsets in 1/255 of the row height; example: Col1 2 with Dx1 512 starts
		/// halfway into column 2. On right-to-left sheets the left edge comes from Col2 and the
		/// right edge from Col1, both measured back from rect.Right.
		/// </summary>
		public TUIRectangle SyncUpBase(TXlsCellRange range, TUIRectangle rect, TClientAnchor anchor)
		{
			if (isRightToLeft)
				return TUIRectangle.FromLTRB(rect.Right - (ReadImageFrom(range.Left, anchor.Col2) + anchor.Dx2 * PrintCharacter(anchor.Col2) / (double)1024),
					rect.Top + GetStreamCount(range.Top, anchor.Row1) + anchor.Dy1 * FillList(anchor.Row1) / (double)255,
					rect.Right - (ReadImageFrom(range.Left, anchor.Col1) + anchor.Dx1 * PrintCharacter(anchor.Col1) / (double)1024),
					rect.Top + GetStreamCount(range.Top, anchor.Row2) + anchor.Dy2 * FillList(anchor.Row2) / (double)255);
			return TUIRectangle.FromLTRB(rect.Left + ReadImageFrom(range.Left, anchor.Col1) + anchor.Dx1 * PrintCharacter(anchor.Col1) / (double)1024,
					rect.Top + GetStreamCount(range.Top, anchor.Row1) + anchor.Dy1 * FillList(anchor.Row1) / (double)255,
					rect.Left + ReadImageFrom(range.Left, anchor.Col2) + anchor.Dx2 * PrintCharacter(anchor.Col2) / (double)1024,
					rect.Top + GetStreamCount(range.Top, anchor.Row2) + anchor.Dy2 * FillList(anchor.Row2) / (double)255);
		}

		/// <summary>
		/// Converts a stored rotation to degrees. 255 marks stacked text and returns 0; values
		/// 0..90 are returned as they are; 91..180 map to 90 − rotation, so 135 gives −45 and 180
		/// gives −90. Negative or other values give 0. On right-to-left sheets the sign flips
		/// except for 90 and 180.
		/// </summary>
		internal static double AddBindings(int rotation, out bool isStacked, bool isRightToLeft)
		{
			isStacked = rotation == 255;
			double mult = isRightToLeft && rotation != 90 && rotation != 180 ? -1 : 1;
			if (rotation < 0) return 0;
			if (rotation <= 90)
				return mult * rotation;
			if (rotation <= 180)
				return mult * (90 - rotation);

			return 0;
		}

		/// <summary>
		/// Column heading label: the number in R1C1 mode, otherwise letters from
		/// TCellAddress.EncodeColumn.
		/// </summary>
		private TRichString InitObj2(int c)
		{
			return new TRichString(HasWidget.OptionsR1C1 ? c.ToString(CultureInfo.CurrentCulture) : TCellAddress.EncodeColumn(c), new TRTFRun[0], xls);
		}

		private TRichString Projection(int r)
		{
			return new TRichString(r.ToString(CultureInfo.CurrentCulture), new TRTFRun[0], xls);
		}

		/// <summary>
		/// Measures text with the current canvas, measurer and zoom; endOfText is the value
		/// RollbackTo keeps in lineDescents.
		/// </summary>
		private TUISize CreateEvent(TUIFont fnt, CV_PMFR32_NVMA text, out double endOfText)
		{
			return FieldReference.OpenService(canvas, measurer, horMult, fnt, text, out endOfText);
		}

		/// <summary>
		/// Draws or measures one cell's content at rect. A cell inside a merge or center-across run
		/// is redirected to the area's top-left, with rect resized to the whole area; an empty cell
		/// instead looks for neighbouring text that overflows into it. isMaster controls painting
		/// and conditional-format graphics; hasPrio makes merged, wrapped and shrunk text skip;
		/// last limits the overflow search direction; skipHidden is the area kind, 0 for body
		/// cells; spanned collects cells covered by text.
		/// </summary>
		void AddTypeLib(int startColumn, int startRow, int excludeColumn, int excludeRow, TUIRectangle rect, TUIRectangle cellRectangle, FooViewModel spanned, bool isMaster, bool hasPrio, UntypedExpr last, AppBarButton skipHidden)
		{
			// Cell margin in points: CellMarginFactor hundredths of an inch at the current zoom.
			// Example: factor 5 at zoom 1 gives 3.6 points.
			double sepbr = HasWidget.CellMarginFactor * POINT * horMult / 100;
			bool wordWrap = false;
			bool txt1 = false;
			bool txt2 = false;
			THFlxAlignment ha = THFlxAlignment.general;
			TVFlxAlignment va = TVFlxAlignment.bottom;
			double rotation = 0;
			bool vt = false;
			bool bg = false;
			double binormal = 0;

			// Defaults used when the cell lookup below is skipped, as for heading cells at row or
			// column 0.
			TUIColor col = Colors.Black;
			TFlxFont fnt = xls.GetDefaultFont;

			ParentMenuAuto fs = new ParentMenuAuto(TFlxFontStyles.None);
			PrincipalRoles al = PrincipalRoles.MaxFileAge;
			AcceptElement val = AcceptElement.MethodLists;

			double indent = 0;
			double clipW = 0;
			bool clipped = false;
			TRichString s = new TRichString();
			TFlxReadingOrder readingOrder = TFlxReadingOrder.Context;

			if (xls == null) return;
			TAdaptativeFormats af = null;

			bool isHidden = false;
			if (startRow > 0 && startColumn > 0)
			{
				// isHidden receives GetEndPoint's merged flag here, not a visibility flag.
				TXlsCellRange tr = GetEndPoint(startRow, startColumn, out isHidden);

				// In a priority pass, merged cells are left to the normal pass.
				if (isHidden && hasPrio) return;

				// Cells covered by a center-across run are added to spanned, which stops
				// DrawVerticalBorders from drawing the grid line to their right. Real merges are
				// not recorded here, because their inner edges are removed by TestEditHue2 and by
				// the merge checks in the border loops.
				if (!isHidden && tr.Right > startColumn && spanned != null) for (int column = startColumn; column < tr.Right; column++)
				{
					spanned[AdoAdapter.DoResolveName(startRow, column)] = null;
				}

				// rect becomes the whole area: its width becomes the area width and its origin
				// moves back to the area's first column. On right-to-left sheets it moves by the
				// widths to the right of startColumn.
				if (isRightToLeft)
				{
					if (tr.Left != tr.Right) rect.Width = ReadImageFrom(tr.Left, tr.Right + 1);
					if (startColumn < tr.Right) rect.X -= ReadImageFrom(startColumn + 1, tr.Right + 1);
				}
				else
				{
					if (startColumn > tr.Left) rect.X -= ReadImageFrom(tr.Left, startColumn);
					if (tr.Left != tr.Right) rect.Width = ReadImageFrom(tr.Left, tr.Right + 1);
				}


				if (startRow > tr.Top) rect.Y -= GetStreamCount(tr.Top, startRow);
				if (tr.Top != tr.Bottom) rect.Height = GetStreamCount(tr.Top, tr.Bottom + 1);

				// rect now covers the whole area, so drawing again from the top-left paints the
				// area once. Example: a call for C3 inside B2:D4 shifts rect left by column B and
				// up by row 2, widens it to B..D and rows 2..4, then recurses with B2.
				if (startColumn > tr.Left || startRow > tr.Top)
				{
					AddTypeLib(tr.Left, tr.Top, excludeColumn, excludeRow, rect, cellRectangle, spanned, isMaster, hasPrio, last, skipHidden);
					return;
				}

				object measure = GetIdString(startRow, startColumn);

				// Formula cells show their text or their cached result, depending on
				// showFormulaText.
				TFormula f = measure as TFormula;
				if (f != null)
				{
					if (showFormulaText) measure = f.Text;
					else measure = f.Result;
				}

				TDrawingConditionalFormat cf;
				TFlxFormat xf = HueSaturation(startRow, startColumn, isHidden, isMaster, out cf);
				readingOrder = xf.ReadingOrder;

				// Sets txt1 for text values, binormal to the number when the format is general,
				// and al to the default alignment for the value type.
				ForAttributes(measure, xf, ref txt1, ref binormal, ref al);

				wordWrap = xf.WillWrap;
				// Wrapping is kept only for text values or when the number format contains a line
				// break; a wrapped number without one is laid out on a single line.
				if (!txt1 && wordWrap && !xf.Format.Contains("\n")) wordWrap = false;

				col = xf.Font.Color.ToColor(HasWidget, Colors.Black);
				fnt = (TFlxFont)xf.Font.Clone();

				// Only the master pass paints data bars and icons. clipW is the width an icon
				// takes, and clipped means the conditional format hides the value.
				if (isMaster) Open16(HasWidget, xf, cf, fnt, rect, sepbr, out clipW, out clipped);

				fs = new ParentMenuAuto(xf.Font.Style);
				rotation = AddBindings(xf.Rotation, out vt, isRightToLeft);
				// Shrink to fit is ignored for cells that wrap.
				bg = xf.ShrinkToFit && !xf.WillWrap;

				ha = xf.HAlignment;
				// An explicit horizontal alignment replaces the default from ForAttributes;
				// general alignment keeps that default and sets txt2.
				TryRemoveRule(ha, ref al, out txt2);

				va = xf.VAlignment;
				GetLine(va, rotation, ref val);

				bool formatIsText;
				bool formatWraps;
				// FormatValue may replace col with a color from the number format. af receives
				// adaptive formats, whose separators are then applied to the text.
				s = TFlxNumberFormat.FormatValue(measure, xf.Format, ref col, xls, out formatIsText, out formatWraps, out af);
				if (af != null && !af.IsEmpty)
					s = new TRichString(af.ApplySeparators(s.ToString()));

				s = ButtonMixin.OffsetToString(s, TotalBytesSent, xf.ReadingOrder, textCache);

				// Indent is the level × 3 × the width of a space in font 0 × 0.743. Example: level
				// 2 with a 4-point space gives 17.832.
				if (xf.Indent != 0) indent = xf.Indent * 3 * ExcelMetrics.GetFont0SpaceWidth(HasWidget) * 0.743;
			}


			// Row headings of rows whose height is not automatic are drawn bold and in navy.
			if (startColumn == 0 && startRow > 0 && !HasWidget.GetAutoRowHeight(startRow)) //Row headers
			{
				fnt.Style |= TFlxFontStyles.Bold;
				col = Colors.Navy;
			}


			// Headings are centered. The top row gets column labels and the left column gets row
			// numbers; the corner keeps an empty string.
			if (startColumn == 0 || startRow == 0) //Sheet Headers
			{
				al = PrincipalRoles.CurrentSection;
				if (startRow == 0 && startColumn != 0) s = InitObj2(startColumn);
				else if (startRow != 0) s = Projection(startRow);

			}


			//Render the cells that are hidden because a number is to their left or right.
			if (GetNumberToken(startRow, startColumn))
			{
				// This empty cell draws nothing itself. Unless last is Private, it searches left
				// for the nearest non-empty cell whose text may spill right; unless last is Child,
				// it searches right for one whose text may spill left. The cell found is drawn
				// with its own column rectangle, so text that starts outside the drawn range still
				// appears.
				if (last != UntypedExpr.Private)
				{
					// These are cell indexes, not columns. The scan steps back over stored cells
					// that are empty, and c reaching 0 means nothing was found to the left.
					int c = xls.ColToIndex(startRow, startColumn) - 1;
					for (; c > 0 && GetNumberToken(startRow, xls.ColFromIndex(startRow, c)); c--) ;

					if (c > 0)
					{
						int c2 = xls.ColFromIndex(startRow, c);
						if (OnLeaveScript(startRow, c2))
						{
							double lo, hi;
							PerformClone(startColumn, ref rect, c2, out lo, out hi);
							AddTypeLib(c2, startRow, excludeColumn, excludeRow, TUIRectangle.FromLTRB(lo, rect.Top, hi, rect.Bottom),
								cellRectangle, spanned, isMaster, hasPrio, last, skipHidden);
						}
					}
				}

				if (last != UntypedExpr.Child)
				{
					// The rightward scan is bounded by the row's stored cell count.
					int c = xls.ColToIndex(startRow, startColumn);
					for (; c > 0 && c <= xls.ColCountInRow(startRow) && GetNumberToken(startRow, xls.ColFromIndex(startRow, c)); c++);

					if (c > 0 && c <= xls.ColCountInRow(startRow))
					{
						int c2 = xls.ColFromIndex(startRow, c);
						if (OfType(startRow, c2))
						{
							double lo, hi;
							PerformClone(startColumn, ref rect, c2, out lo, out hi);
							AddTypeLib(c2, startRow, excludeColumn, excludeRow, TUIRectangle.FromLTRB(lo, rect.Top, hi, rect.Bottom),
								cellRectangle, spanned, isMaster, hasPrio, last, skipHidden);
						}
					}
				}

				return;
			}

			// The icon width is taken from the left of the text rectangle.
			TUIRectangle scale = clipW > 0 ? new TUIRectangle(rect.Left + clipW, rect.Top, rect.Width - clipW, rect.Height) : rect;

			// For master body cells (skipHidden 0), drawing is bracketed by canvas.AdjustForScale
			// with excludeRow and excludeColumn, and by canvas.GetArgNames.
			if (isMaster && skipHidden == 0)
				canvas.AdjustForScale(excludeRow, excludeColumn);

			// When a data bar or icon set hides values, the text is skipped but the graphics
			// already drawn remain.
			if (!clipped)
			{
				CV_PMFR32_NVMA bq = new CV_PMFR32_NVMA(s, readingOrder);
				PopBlock(this.xls, this.canvas, this.measurer, horMult, TotalBytesSent, this, startColumn, startRow, ref scale, ref cellRectangle,
					spanned, isMaster, hasPrio, sepbr, wordWrap, txt2, ha, va, rotation, vt, fnt, ref col, ref fs, ref al, val, indent, bq, isHidden, txt1, binormal, af, bg, isRightToLeft);
			}

			if (isMaster && skipHidden == 0)
				canvas.GetArgNames();
		}

		/// <summary>
		/// Horizontal extent of column getC when rect.Left is the left edge of column startC; on
		/// right-to-left sheets it is mirrored from rect.Right. Example: startC 5 and getC 3 give
		/// lo = rect.Left − (w3 + w4) and hi = rect.Left − w4.
		/// </summary>
		private void PerformClone(int startC, ref TUIRectangle rect, int getC, out double lo, out double hi)
		{
			if (isRightToLeft)
			{
				lo = rect.Right - ReadImageFrom(startC, getC + 1);
				hi = rect.Right - ReadImageFrom(startC, getC);
			}
			else
			{
				lo = rect.Left + ReadImageFrom(startC, getC);
				hi = rect.Left + ReadImageFrom(startC, getC + 1);
			}
		}

		/// <summary>
		/// Mirrors an x coordinate on right-to-left sheets, where mirror is the left plus the right
		/// of the area. Example: mirror 600 turns 100 into 500.
		/// </summary>
		private double Closed(double val, double mirror)
		{
			if (isRightToLeft) return mirror - val;
			return val;
		}

		/// <summary>
		/// Paints conditional-format graphics for a cell: the data bar first, then the icon, which
		/// is drawn only for unrotated text. iconWidth and clipped stay 0 and false when there is
		/// no conditional format.
		/// </summary>
		void Open16(ExcelFile workbook, TFlxFormat xf, TDrawingConditionalFormat cf, TFlxFont font, TUIRectangle rect, double margin, out double iconWidth, out bool clipped)
		{
			iconWidth = 0;
			clipped = false;

			if (cf == null) return;

			if (cf.DataBar.HasDataBar)
			{
				if (!clipped) clipped = cf.DataBar.HideValues;
				DataBarCell(cf, rect);
			}

			if (cf.IconSet.HasIcon && xf.Rotation == 0)
			{
				if (!clipped) clipped = cf.IconSet.HideValues;
				EmitEquality(xf, cf, font, rect, out iconWidth);
			}
		}


		/// <summary>
		/// Paints a data bar. DataBar.Rectangle holds fractions of the cell interior inset by one
		/// point; example: a cell 100 points wide with Left 0 and Width 0.5 gives a bar 49 points
		/// wide. A zero-width bar still draws the axis when an axis color is set. The axis sits at
		/// the rectangle's right edge for right-to-left bars, otherwise at its left edge.
		/// </summary>
		private void DataBarCell(TDrawingConditionalFormat cf, TUIRectangle cellRect)
		{
			double frs = 1;
			TUIRectangle r = cf.DataBar.Rectangle;
			double w = (cellRect.Width - 2 * frs) * r.Width;
			if (w < 0) return;

			if (cf.DataBar.AxisColor.IsEmpty && w == 0)
				return;

			double h = (cellRect.Height - 2 * frs) * r.Height;
			if (h <= 0) return;

			TUIRectangle rect = new TUIRectangle(cellRect.Left + frs + (cellRect.Width - 2 * frs) * r.Left, cellRect.Top + frs + (cellRect.Height - 2 * frs) * r.Top, w, h);

			canvas.CreateGlobal(cellRect);

			if (w > 0)
			{
				// A missing border color gives a null pen and a missing fill color a null brush,
				// both from the helpers below.
				using (TUIPen pen = GetAssetUrls(cf.DataBar.BorderColor))
				using (TUIBrush brush = GetSessions(rect, cf.DataBar.FillColor, cf.DataBar.IsGradient, cf.DataBar.IsRightToLeft))
				canvas.AddEntry(pen, brush, rect.Left, rect.Top, rect.Width, rect.Height);
			}

			if (!cf.DataBar.AxisColor.IsEmpty)
			{
				using (TUIPen pen = TUIPen.Create(cf.DataBar.AxisColor, 0.8))
				{
					pen.DashStyle = TUIDashStyle.Dash;
					double mid = cf.DataBar.IsRightToLeft ? cf.DataBar.Rectangle.Right : cf.DataBar.Rectangle.Left;

					double x = cellRect.Left + frs + (cellRect.Width - 2 * frs) * mid;
					canvas.AnalyzeMethod(pen, x, cellRect.Top, x, cellRect.Bottom);
				}
			}
		}

		private TUIPen GetAssetUrls(TUIColor color)
		{
			if (color.IsEmpty) return null;
			return TUIPen.Create(color, 0.5);
		}

		/// <summary>
		/// Gradient bars fade from the fill color to white, starting from the right for
		/// right-to-left bars.
		/// </summary>
		private TUIBrush GetSessions(TUIRectangle rect, TUIColor fillColor, bool isGradient, bool isRightToLeft)
		{
			if (fillColor.IsEmpty) return null;
			if (!isGradient)
			{
				return TUISolidBrush.Create(fillColor);
			}

			if (isRightToLeft)
				return TUILinearGradientBrush.Create(rect, TUIColor.FromArgb(255, 255, 255), fillColor, 0, false);

			return TUILinearGradientBrush.Create(rect, fillColor, TUIColor.FromArgb(255, 255, 255), 0, false);
		}

		/// <summary>
		/// Draws a conditional-format icon as a square whose side is the height
		/// canvas.GetNextFolding measures for the font, minus 3 points of padding. The square is
		/// placed by vertical alignment. widthUsed adds the padding back; example: a 15-point
		/// height gives a 12-point icon and 15 points used.
		/// </summary>
		private void EmitEquality(TFlxFormat xf, TDrawingConditionalFormat cf, TFlxFont font, TUIRectangle clipTo, out double widthUsed)
		{
			TUIFont uifnt = this.measurer.ArrayFields(font, this.horMult);
			double pad = 1.5;
			double h = canvas.GetNextFolding(CV_PMFR32_NVMA.StopOnEof, uifnt, null).Height - 2 * pad;

			double y = clipTo.Top + pad;
			double x = clipTo.Left + pad;

			switch (xf.VAlignment)
			{
				case TVFlxAlignment.center:
					y = (clipTo.Top + clipTo.Bottom - h) / 2;
					break;
				case TVFlxAlignment.bottom:
				case TVFlxAlignment.distributed:
				case TVFlxAlignment.justify:
					y = clipTo.Bottom - h - pad;
					break;
				case TVFlxAlignment.top:
					break;
			}

			canvas.CreateGlobal(clipTo);
			NotReallyAView rc = new NotReallyAView(canvas);
			rc.EmitPredefined(new TUIRectangle(x, y, h, h), cf.IconSet.Icon.IconSet, cf.IconSet.Icon.IconNumber);
			widthUsed = h + 2 * pad;
		}

		#endregion

		#region Utility RTF Bitmap functions
		/// <summary>
		/// Picks the default horizontal alignment by value type, using the values TryRemoveRule
		/// gives center, left and right. Booleans and errors are centered. Strings and unknown
		/// values go left unless CV_PMFR32_NVMA.OpenIdSelector returns true. Numbers and other
		/// types go right. Only numbers with an empty, "@" or general format copy their value into
		/// numberValue, which RenderRect later uses to shorten them.
		/// </summary>
		public static void ForAttributes(object value, TFlxFormat xf, ref bool isText, ref double numberValue, ref PrincipalRoles al)
		{
			var valueType = TExcelTypes.ObjectToCellType(value);
			switch (valueType)
			{
				case TCellType.Bool:
				case TCellType.Error:
					al = PrincipalRoles.CurrentSection;
					break;
				case TCellType.String:
				case TCellType.Unknown:
					string ostr = (string)(value as TRichString);
					if (ostr == null) ostr = value as string;
					if (ostr != null && CV_PMFR32_NVMA.OpenIdSelector(ostr, true)) al = PrincipalRoles.MouseDown;
					else al = PrincipalRoles.MaxFileAge;
					isText = true;
					break;
				case TCellType.Number:
					if (xf.Format == null || xf.Format.Length == 0 || xf.Format == "@" || String.Equals(xf.Format, "general", StringComparison.OrdinalIgnoreCase))
					{
						numberValue = Convert.ToDouble(value, CultureInfo.CurrentCulture);
					}
					al = PrincipalRoles.MouseDown;
					break;
				default:
					al = PrincipalRoles.MouseDown;
					break;
			}
		}

		/// <summary>
		/// Maps vertical alignment to the layout value. Justify and distributed act as top only for
		/// unrotated text, and alignments not listed leave newVal unchanged.
		/// </summary>
		internal static void GetLine(TVFlxAlignment va, double rotation, ref AcceptElement newVal)
		{
			switch (va)
			{
				case TVFlxAlignment.justify:
				case TVFlxAlignment.distributed:
					if (rotation == 0)
						newVal = AcceptElement.RenderContext;
					break;

				case TVFlxAlignment.top:
					newVal = AcceptElement.RenderContext;
					break;

				case TVFlxAlignment.center:
					newVal = AcceptElement.OffCod;
					break;

				case TVFlxAlignment.bottom:
					newVal = AcceptElement.MethodLists;
					break;

				default:
					return;
			}
		}

		/// <summary>
		/// Maps horizontal alignment to the layout value. General sets isGeneral and keeps al, and
		/// alignments not listed, such as fill or justify, also keep al.
		/// </summary>
		internal static void TryRemoveRule(THFlxAlignment ha, ref PrincipalRoles al, out bool isGeneral)
		{
			isGeneral = false;
			switch (ha)
			{
				case THFlxAlignment.left:
					al = PrincipalRoles.MaxFileAge;
					break;

				case THFlxAlignment.center:
				case THFlxAlignment.center_across_selection:
					al = PrincipalRoles.CurrentSection;
					break;

				case THFlxAlignment.right:
					al = PrincipalRoles.MouseDown;
					break;

				case THFlxAlignment.general:
					isGeneral = true;
					break;
			}
		}

		/// <summary>
		/// Builds a line of '#' that fills width: the count d is width ÷ the width of one '#', or
		/// 15 when '#' measures 0, and it is never negative. Example: a width of 50 with a 7-point
		/// '#' gives seven characters, 49 points wide.
		/// </summary>
		private static FuncLogManager StoreCalendar(ScaleFactor target, EofReached textMeasurer, double scale, TUIFont font, double width)
		{
			CV_PMFR32_NVMA csv = new CV_PMFR32_NVMA((TRichString)"#", TFlxReadingOrder.Context);

			double trash;
			TUISize sp = FieldReference.OpenService(target, textMeasurer, scale, font, csv, out trash);
			int d = sp.Width == 0 ? 15 : (int)(width / sp.Width);
			if (d < 0) d = 0;
			return new FuncLogManager(new CV_PMFR32_NVMA(new TRichString(new string('#', d)), TFlxReadingOrder.Context), false, sp.Width * d, sp.Height, null);
		}

		/// <summary>
		/// Shortens a number that does not fit. Zero goes straight to the '#' fill. Otherwise a
		/// binary search over G1..G16 keeps the longest text whose width fits in width − 2 ×
		/// margin, falling back to '#' when even G1 is too wide.
		/// </summary>
		public static FuncLogManager RenderRect(ScaleFactor target, EofReached textMeasurer, double scale, TUIFont font, double value, double width, double margin)
		{
			if (value == 0)
				return StoreCalendar(target, textMeasurer, scale, font, width);

			TUISize prevSp = new TUISize(0, 0);
			CV_PMFR32_NVMA prevCsv = null;

			//use binary search to find number of digits.
			int max = 15;
			int min = 0;
			// Example for 3.14159265 with room for six characters: G8 is too wide, G4 "3.142"
			// fits, G6 "3.14159" is too wide, and G5 "3.1416" fits and is returned.
			while (min <= max)
			{
				int next = (max + min) / 2;
				CV_PMFR32_NVMA csv = new CV_PMFR32_NVMA(new TRichString(
					value.ToString("G" + (next + 1).ToString(CultureInfo.CurrentCulture), CultureInfo.CurrentCulture)), TFlxReadingOrder.Context);

				double trash;
				TUISize sp = FieldReference.OpenService(target, textMeasurer, scale, font, csv, out trash);
				if (sp.Width > width - 2 * margin)
					max = next - 1;
				else
				{
					prevCsv = csv;
					prevSp = sp;
					min = next + 1;
				}
			}

			if (prevCsv != null)
				return new FuncLogManager(prevCsv, false, prevSp.Width, prevSp.Height, null);

			return StoreCalendar(target, textMeasurer, scale, font, width);
		}

		/// <summary>
		/// Lays out and draws one cell's text. ButtonMixin.AddItem splits the text into lines; a
		/// single line that is too wide is shrunk or replaced; ButtonMixin.LengthWorks gives
		/// positions. Then the renderer may widen the area for overflow, and
		/// ButtonMixin.GetStatsValues paints the text only for master calls whose text.RotateZoom
		/// is positive.
		/// </summary>
		internal static void PopBlock(ExcelFile workbook, ScaleFactor target, EofReached textMeasurer, double scale, bool reverse, MemberExpr renderer, int col, int row, ref TUIRectangle cellRect, ref TUIRectangle clipRect, FooViewModel spanned, bool isMaster, bool hasPrio, double margin, bool wordWrap, bool isGeneral, THFlxAlignment hAlign, TVFlxAlignment vAlign, double rotation, bool vertical, TFlxFont font, ref TUIColor color, ref ParentMenuAuto fontStyle, ref PrincipalRoles align, AcceptElement vAlignment, double indent, CV_PMFR32_NVMA text, bool isMerged, bool isText, double numberValue, TAdaptativeFormats adaptativeFormats, bool shrinkToFit, bool rightToLeft)
		{
			// The font size is scaled by the font-style multiplier and the zoom.
			TUIFont uiFont = textMeasurer.ArrayFields(font, fontStyle.NotEqualValues * scale);
			TUITextDecoration decoration = ExcelFont.ConvertTextDecoration(font);
			double sinAlpha = Math.Sin(rotation * Math.PI / 180.0);
			double cosAlpha = Math.Cos(rotation * Math.PI / 180.0);
			TUISize textExtent;
			SubDestination lines;
			UninstallHost maxDescent;
			// Adaptive formats are applied only when painting.
			TAdaptativeFormats formats = isMaster ? adaptativeFormats : null;
			double shrink = 1; //Used to decrease text too big to fit in the cell.
			// The indent is taken from the left of the text area before layout.
			TUIRectangle textRect = new TUIRectangle(cellRect.Left + indent, cellRect.Top, cellRect.Width - indent, cellRect.Height);

			ButtonMixin.AddItem(target, textMeasurer, scale, textRect, margin, wordWrap, rotation, vertical, text, uiFont, formats, out textExtent, out lines, out maxDescent);

			if (lines.Count <= 0) return;

			if (lines.Count == 1)
			{
				if (shrinkToFit || !isText)
				{
					double w = cellRect.Width;
					// For rotated text the available length along the baseline is the cell height
					// ÷ |sin| minus lines[0].Unlocked × cos ÷ |sin|. At 90° this is the cell
					// height.
					if (rotation != 0) w = cellRect.Height / Math.Abs(sinAlpha) - lines[0].Unlocked * cosAlpha / Math.Abs(sinAlpha);
					// A line wider than w is shrunk when shrink-to-fit is on. Otherwise the number
					// is rewritten by RenderRect with fewer digits or as '#' characters; text
					// values without shrink-to-fit are left as they are.
					if (lines[0].Invmask > w)
					{
						if (shrinkToFit)
						{
							// Example: a 120-point line in a 100-point cell with a 2-point margin
							// gets shrink 96 ÷ 120 = 0.8, applied to the line and to the text
							// extent.
							if (lines[0].Invmask > 0) shrink = (w - 2 * margin) / lines[0].Invmask;
							if (shrink > 1) shrink = 1;
							lines[0].Invmask *= shrink;
							lines[0].Unlocked *= shrink;
							textExtent.Width *= shrink;
							textExtent.Height *= shrink;
						}
						else lines[0] = RenderRect(target, textMeasurer, scale, uiFont, numberValue, w, margin);
					}
				}
			}

			double[] xPos, yPos;
			TUIRectangle textBounds = ButtonMixin.LengthWorks(out xPos, out yPos, text, vAlignment, ref align, indent, rotation, cellRect, margin, textExtent, isGeneral, vertical, sinAlpha, cosAlpha, lines, workbook.Linespacing, vAlign, rightToLeft);

			// Priority passes only handle single unwrapped text in unmerged cells; the rest is
			// drawn by the normal pass.
			if ((wordWrap || isMerged || shrinkToFit) && hasPrio) return;

			TUIRectangle contentRect = new TUIRectangle(cellRect.Left + margin, cellRect.Top, cellRect.Width - 2 * margin, cellRect.Height);

			// Only plain single-cell text can spill, so wrapped, merged and shrunk cells never
			// call AddSemantic.
			if (!wordWrap && !isMerged && col >= 0 && !shrinkToFit) renderer.AddSemantic(col, row, spanned, align, ref contentRect, ref textBounds);

			if (isMaster && text.RotateZoom > 0)
			{
				ButtonMixin.GetStatsValues(workbook, target, textMeasurer, scale, reverse, ref cellRect, ref clipRect,
						ref contentRect, ref textBounds, margin, hAlign, vAlign, rotation, color, fontStyle, text, textExtent, lines,
						uiFont, decoration, maxDescent, xPos, yPos, shrink);
			}
		}

		/// <summary>
		/// Widens contentRect over empty neighbouring cells while textBounds still sticks out,
		/// first to the right, then to the left. Each step adds one column width. It stops at
		/// merged or occupied cells and at the edges of the cached width window, and it records the
		/// crossed grid line in spanned: key (row, c − 1) when absorbing c to the right, key (row,
		/// c) when absorbing c to the left. Example: text in B needing 2.5 columns absorbs C and D.
		/// </summary>
		public void AddSemantic(int column, int row, FooViewModel spanned, PrincipalRoles align, ref TUIRectangle contentRect, ref TUIRectangle textBounds)
		{
			int c = column + 1;
			// Right-aligned text never spills right and left-aligned text never spills left; on
			// right-to-left sheets the two roles swap.
			PrincipalRoles blockingRight = isRightToLeft ? PrincipalRoles.MaxFileAge : PrincipalRoles.MouseDown;
			if (align != blockingRight && OnLeaveScript(row, column))
			{
				for (; TextOverflows(ref textBounds, ref contentRect, isRightToLeft) &&
					c < cachedWidthColumns.Length + cachedWidthColumnsFirstCol &&
					c >= cachedWidthColumnsFirstCol &&
					c <= FlxConsts.Max_Columns + 1 &&
					GetNumberToken(row, c); c++)
				{
					if (IsValueType(row, c)) break;
					double w = PrintCharacter(c);
					contentRect.Width += w;
					if (isRightToLeft) contentRect.X -= w;
					// A key in spanned hides the vertical grid line to the right of the keyed cell
					// in DrawVerticalBorders.
					if (spanned != null) spanned[AdoAdapter.DoResolveName(row, c - 1)] = null;
				}
			}

			c = column - 1;
			PrincipalRoles blockingLeft = isRightToLeft ? PrincipalRoles.MouseDown : PrincipalRoles.MaxFileAge;
			if (align != blockingLeft && OfType(row, column))
			{
				for (; TextOverflows(ref textBounds, ref contentRect, !isRightToLeft) &&
					c < cachedWidthColumns.Length + cachedWidthColumnsFirstCol &&
					c >= cachedWidthColumnsFirstCol &&
					c <= FlxConsts.Max_Columns + 1 &&
					GetNumberToken(row, c); c--)
				{
					if (IsValueType(row, c)) break;
					double w = PrintCharacter(c);
					contentRect.Width += w;
					if (!isRightToLeft) contentRect.X -= w;
					if (spanned != null) spanned[AdoAdapter.DoResolveName(row, c)] = null;
				}
			}
		}

		/// <summary>
		/// With toTheLeft it compares the left edges; otherwise the right edges.
		/// </summary>
		private bool TextOverflows(ref TUIRectangle textRect, ref TUIRectangle cellRect, bool toTheLeft)
		{
			if (toTheLeft) return textRect.Left < cellRect.Left;
			return textRect.Right > cellRect.Right;
		}

		#endregion

		#region Pagination

		/// <summary>
		/// Finds the last row and the last column that fit on a page starting at (startRow,
		/// startCol), with keep-together ignored (minPercent 100).
		/// </summary>
		protected void RunAnimation(int startRow, int startCol, out int endRow2, out int endCol2, TXlsCellRange sheetRange, TUIRectangle clientRect, UserController printTitle)
		{
			int ph;
			FindIdProperty(startRow, out endRow2, sheetRange, clientRect, printTitle, 100, out ph);
			BuildPartial(startCol, out endCol2, sheetRange, clientRect, printTitle, 100, out ph);
		}

		private void CleanupExpired(int curRow, out int nextRow, TXlsCellRange sheetRange, TUIRectangle clientRect, UserController printTitle)
		{
			int ph;
			FindIdProperty(curRow, out nextRow, sheetRange, clientRect, printTitle, 100, out ph);
		}

		private void UrlPolicy(int afterCol, out int nextCol, TXlsCellRange sheetRange, TUIRectangle clientRect, UserController printTitle)
		{
			int ph;
			BuildPartial(afterCol, out nextCol, sheetRange, clientRect, printTitle, 100, out ph);
		}

		/// <summary>
		/// Row version of LoadResources: heading row height, the title rows for firstRow, and the
		/// page's vertical extent.
		/// </summary>
		private void FindIdProperty(int firstRow, out int lastRow, TXlsCellRange range, TUIRectangle clientRect, UserController printTitle, int minPercent, out int keepBreak)
		{
			this.LoadResources(firstRow, out lastRow, range.Top, range.Bottom, range.Bottom, clientRect.Top, clientRect.Height, clientRect.Bottom, printTitle.OffColumnStart, printTitle.SendFile(firstRow), minPercent, out keepBreak, true);
		}

		/// <summary>
		/// Column version of LoadResources: heading column width for the range's last row, the
		/// title columns for firstCol, and the horizontal extent.
		/// </summary>
		private void BuildPartial(int firstCol, out int lastCol, TXlsCellRange range, TUIRectangle clientRect, UserController printTitle, int minPercent, out int keepBreak)
		{
			this.LoadResources(firstCol, out lastCol, range.Left, range.Right, range.Bottom, clientRect.Left, clientRect.Width, clientRect.Right, printTitle.BlankBuffer, printTitle.AddBlockMap(firstCol), minPercent, out keepBreak, false);
		}

		/// <summary>
		/// Size in points of row or column i at the current zoom.
		/// </summary>
		private double CreateSnapshot(int i, bool rows)
		{
			if(!rows) return PrintCharacter(i);
			return FillList(i);
		}

		/// <summary>
		/// True when print-to-fit sets a page count in that direction; manual page breaks in that
		/// direction are then ignored.
		/// </summary>
		private bool TestSparse(bool rows)
		{
			if(!rows) return xls.PrintNumberOfHorizontalPages != 0;
			return xls.PrintNumberOfVerticalPages != 0;
		}

		private bool AddLocations(int i, bool rows)
		{
			if(!rows) return xls.HasVPageBreak(i);
			return xls.HasHPageBreak(i);
		}

		/// <summary>
		/// Finds how many rows or columns fit from first. pos starts at startPos plus the heading
		/// size plus the repeated titles, and each item is then added. The first item that passes
		/// endPos, or that follows a manual page break, ends the page at the item before it. last
		/// is at least first, so a single oversized item still gets a page of its own.
		/// </summary>
		private void LoadResources(int first, out int last, int rangeStart, int rangeEnd, int lastRow, double startPos, double length, double endPos, int titleFirst, int titleLast, int minPercent, out int keepBreak, bool rows)
		{
			keepBreak = -1;

			double pos = startPos;
			if (xls.PrintHeadings)
			{
				if (rows) pos += ApplyStatic();
				else pos += OpenStream(lastRow);
			}

			for (int i = titleFirst; i <= titleLast; i++)
				pos += CreateSnapshot(i, rows);

			last = rangeEnd;
			int bestKeep = -1;
			bool found = false;

			for (int i = first; i <= rangeEnd; i++)
			{
				// Once the page is more than minPercent full, each later item boundary is a
				// candidate. The one with the lowest keep-together level wins, and ties go to the
				// later boundary. Example: with minPercent 70 on a 500-point page, candidates
				// start once more than 350 points are used.
				if (minPercent < 100 && pos > startPos + length * minPercent / 100 && i > first)
				{
					int keep = rows? xls.GetKeepRowsTogether(i - 1):
						xls.GetKeepColsTogether(i - 1);

					if (bestKeep == -1 || keep <= bestKeep)
					{
						bestKeep = keep;
						keepBreak = i - 1;
					}
				}

				pos += CreateSnapshot(i, rows);

				// Example: a 500-point page from 0 with 100-point rows and no headings or titles
				// reaches exactly 500 at row 5. Row 6 pushes it to 600, so last is 5.
				if (pos > endPos ||
					((!xls.PrintToFit || !TestSparse(rows)) && (i > first && AddLocations(i - 1, rows))))
				{
					last = i - 1;
					found = true;
					break;
				}
			}

			// A keep break is reported only when the page actually filled up or hit a manual
			// break.
			if(!found) keepBreak = -1;
			if (last < first) last = first;
		}


		/// <summary>
		/// Returns the workbook's print margins, widened so none is smaller than the gap between
		/// the page bounds and the device's printable area. Bounds are in hundredths of an inch and
		/// margins in inches. Example: a printable edge 25 units in from the left raises a 0.1-inch
		/// left margin to 0.25.
		/// </summary>
		protected TXlsMargins OnEnter(TUIRectangle bnds)
		{
			TXlsMargins pm = xls.GetPrintMargins();
			double horzMultiplier = POINT;
			double vertMultiplier = POINT;
			if (pm.Left * horzMultiplier < (physicalMargins.Left - bnds.Left) / 100 * POINT) pm.Left = (physicalMargins.Left - bnds.Left) / 100 * POINT / horzMultiplier;
			if (pm.Top * vertMultiplier < (physicalMargins.Top - bnds.Top) / 100 * POINT) pm.Top = (physicalMargins.Top - bnds.Top) / 100 * POINT / vertMultiplier;
			if (pm.Right * horzMultiplier < (bnds.Right - physicalMargins.Right) / 100 * POINT) pm.Right = (bnds.Right - physicalMargins.Right) / 100 * POINT / horzMultiplier;
			if (pm.Bottom * vertMultiplier < (bnds.Bottom - physicalMargins.Bottom) / 100 * POINT) pm.Bottom = (bnds.Bottom - physicalMargins.Bottom) / 100 * POINT / vertMultiplier;
			if (pm.Header * vertMultiplier < (physicalMargins.Top - bnds.Top) / 100 * POINT) pm.Header = (physicalMargins.Top - bnds.Top) / 100 * POINT / vertMultiplier;
			if (pm.Footer * vertMultiplier < (bnds.Bottom - physicalMargins.Bottom) / 100 * POINT) pm.Footer = (bnds.Bottom - physicalMargins.Bottom) / 100 * POINT / vertMultiplier;

			return pm;
		}

		/// <summary>
		/// Sets horMult. With print-to-fit, a zoom is estimated per direction as 100 × pages ×
		/// available size ÷ content size; the smaller is taken and capped at 100. It is then
		/// lowered one percent at a time until TestIdentifier counts no more pages than requested,
		/// or until 10% is reached. Without print-to-fit, PrintScale is used. The final value is
		/// clamped to 10..400 percent.
		/// </summary>
		private void GetAttribute(TXlsCellRange range, TUIRectangle pageBounds, TUIRectangle printArea, UserController printTitle)
		{
			double width = 0;
			if (xls.PrintToFit && printArea.Right > printArea.Left && printArea.Bottom > printArea.Top && range.ColCount > 0 && range.RowCount > 0)
			{
				this.horMult = 1;
				double hsh = ReadImageFrom(range.Left, range.Right);
				double vsh = GetStreamCount(range.Top, range.Bottom);

				double ho = 0;
				double vo = 0;
				if (xls.PrintHeadings)
				{
					ho += OpenStream(range.Bottom);
					vo += ApplyStatic();
				}

				double hr = 100;
				// Example: content 1500 points wide, 600 points available after headings, 2 pages
				// wide: 100 × 2 × 600 ÷ 1500 = 80%.
				if (hsh > 0) hr = 100 * xls.PrintNumberOfHorizontalPages * (printArea.Right - printArea.Left - ho) / hsh;
				if (xls.PrintNumberOfHorizontalPages == 0) hr = 100;

				double vr = 100;
				if (vsh > 0) vr = 100 * xls.PrintNumberOfVerticalPages * (printArea.Bottom - printArea.Top - vo) / vsh;
				if (xls.PrintNumberOfVerticalPages == 0) vr = 100;

				width = Math.Min(hr, vr);
				if (width > 100) width = 100;

				bool done = false;

				if (width > 10)
				{
					do
					{
						this.horMult = width / 100;
						// Heading sizes depend on the zoom, so they are cleared each time it
						// changes.
						ResetHeadingCache();
						int col2;
						int row2;
						TestIdentifier(range, printArea, out col2, out row2, printTitle);

						done = (col2 <= xls.PrintNumberOfHorizontalPages || xls.PrintNumberOfHorizontalPages == 0) && (row2 <= xls.PrintNumberOfVerticalPages || xls.PrintNumberOfVerticalPages == 0);

						if(!done) width--;

						if (width <= 10) break;
					} while (!done);
				}
			}
			else width = xls.PrintScale;

			if (width < 10) width = 10;
			if (width > 400) width = 400;
			this.horMult = width / 100;
			ResetHeadingCache();
		}

		/// <summary>
		/// Printable area in points: the page bounds converted from hundredths of an inch and inset
		/// by the margins from OnEnter, which are also stored in printMargins.
		/// </summary>
		private TUIRectangle ArrayUShort(TUIRectangle bnds)
		{
			printMargins = OnEnter(bnds);
			double marginLeftMultiplier = POINT;
			double marginTopMultiplier = POINT;
			return TUIRectangle.FromLTRB(bnds.Left / 100.0 * POINT + printMargins.Left * marginLeftMultiplier,
				bnds.Top / 100.0 * POINT + printMargins.Top * marginTopMultiplier,
				bnds.Right / 100.0 * POINT - printMargins.Right * marginLeftMultiplier,
				bnds.Bottom / 100.0 * POINT - printMargins.Bottom * marginTopMultiplier);
		}

		/// <summary>
		/// Counts the pages down and across printRange by paging through it at the current zoom.
		/// Chart sheets and empty ranges count as one page in each direction.
		/// </summary>
		private void TestIdentifier(TXlsCellRange printRange, TUIRectangle pageMargins, out int col2, out int row2, UserController printTitle)
		{
			if (xls.SheetType == TSheetType.Chart) { col2 = 1; row2 = 1; return; }

			row2 = 0;
			if (printRange.Top <= printRange.Bottom)
			{
				int top = printRange.Top;
				do
				{
					int nextRow;
					CleanupExpired(top, out nextRow, printRange, pageMargins, printTitle);
					row2++;
					top = nextRow + 1;
				} while (top <= printRange.Bottom);
			}

			col2 = 0;
			if (printRange.Left <= printRange.Right)
			{
				int left = printRange.Left;
				do
				{
					int nextCol;
					UrlPolicy(left, out nextCol, printRange, pageMargins, printTitle);
					col2++;
					left = nextCol + 1;
				} while (left <= printRange.Right);
			}

			if (row2 == 0 || col2 == 0) { row2 = 1; col2 = 1; }

		}

		/// <summary>
		/// Creates the measurer on first use and resets it on later calls; the static entry points
		/// pair this with EnterBlock.
		/// </summary>
		public void BuildEvent()
		{
			if (measurer == null) measurer = new EofReached();
			else measurer.HasAlias();
		}

		/// <summary>
		/// Replaces the measurer with the result of SetSetting; does nothing when BuildEvent never
		/// ran.
		/// </summary>
		public void EnterBlock()
		{
			if (measurer != null) measurer = measurer.SetSetting();
		}

		/// <summary>
		/// Returns the ranges to print. A range with all bounds positive is returned as it is.
		/// Otherwise the Print_Area ranges are used, sorted by page order; with no name or no
		/// ranges, it falls back to rows 1..HeaderText and columns 1..ConnectTimeout. Chart sheets
		/// give one 1×1 range. Formula text is ignored meanwhile and the setting is restored in
		/// finally.
		/// </summary>
		public TXlsCellRange[] CreateDeco(TXlsCellRange xlsRange)
		{
			bool oldIgnoreFormulaText = xls.IgnoreFormulaText;
			try
			{
				HasWidget.IgnoreFormulaText = true;

				if (xls.SheetType == TSheetType.Chart) return new TXlsCellRange[] {new TXlsCellRange (1, 1, 1, 1)};
				TXlsCellRange sheetRange = xlsRange;
				if (sheetRange.Left <= 0 || sheetRange.Right <= 0 || sheetRange.Top <= 0 || sheetRange.Bottom <= 0)
				{
					TXlsNamedRange nr = HasWidget.GetNamedRange(TXlsNamedRange.GetInternalName(InternalNameRange.Print_Area), -1, HasWidget.ActiveSheet);
					if (nr != null)
					{
						TXlsCellRange[] rngs = nr.GetRanges(HasWidget);
						if (rngs == null || rngs.Length == 0)
						{
							sheetRange = new TXlsCellRange(1, 1, this.HeaderText, this.ConnectTimeout);
						}
						else
						{
							bool leftToRight = (xls.PrintOptions & TPrintOptions.LeftToRight) != 0;
							if (rngs.Length != 0)
							{
								IComparer<TXlsCellRange> rangeComparer = new ArrayProvider(leftToRight);
								// The comparer takes the left-to-right print option, so the ranges
								// come out in the same order as their pages.
								Array.Sort(rngs, rangeComparer);
							}

							foreach (TXlsCellRange rng in rngs)
							{
								// Whole-column or whole-row print areas are cut back to the last
								// printed row or column, so paging stops where the content stops.
								if (rng.Top == 1 && rng.Bottom >= FlxConsts.Max_Rows + 1) rng.Bottom = HeaderText;
								if (rng.Left == 1 && rng.Right >= FlxConsts.Max_Columns + 1) rng.Right = ConnectTimeout;
							}

							return rngs;
						}
					}
					else
						sheetRange = new TXlsCellRange(1, 1, this.HeaderText, this.ConnectTimeout);
				}

				return new TXlsCellRange[] { sheetRange };
			}
			finally
			{
				xls.IgnoreFormulaText = oldIgnoreFormulaText;
			}
		}

		//Here we prepare the object, so we can render again with no changes.
		private void CreateTemplate(TXlsCellRange range, int index, int count)
		{
			this.defaultColMult = ExcelMetrics.ColMultDisplay(xls) * 100 / POINT;
			this.defaultRowMult = ExcelMetrics.RowMultDisplay(xls) * 100 / POINT;
			this.fmlaMult = ExcelMetrics.FmlaMult(xls);
			isRightToLeft = xls.SheetIsRightToLeft;

			this.currentRange = index;
			this.formatCache.PlusRegister1();

			if (index == 0)
			{
				this.mergedCells = new ResultPair[count];
				this.cachedWidthColumns = new int[0];
				this.cachedWidthColumnsFirstCol = range.Left;
			}
			DataConsumer(range);

		}

		/// <summary>
		/// True when any row has a keep-together setting; OnChanging only pages through the rows in
		/// that case.
		/// </summary>
		private bool RegisterFrame()
		{
			return HasWidget.HasKeepRowsTogether();
		}

		/// <summary>
		/// Column counterpart of RegisterFrame.
		/// </summary>
		private bool CastAndInvoke()
		{
			return HasWidget.HasKeepColsTogether();
		}

		/// <summary>
		/// Inserts automatic page breaks that respect keep-together settings for one range at zoom
		/// percent. It pages down the rows, unless print-to-fit fixes the vertical page count.
		/// Where LoadResources chose a keep break before the range end, it inserts a horizontal
		/// break there and resumes after it. Columns are then handled the same way with vertical
		/// breaks.
		/// </summary>
		public void OnChanging(int minPagePercent, TUIRectangle pageMargins, TUIRectangle printMarginsForPageBreak, int pageScalePercent, TXlsCellRange sheetRange, int n, int count, double percent)
		{
			this.horMult = percent;
			if (xls.SheetType == TSheetType.Chart) return;

			UserController printTitle = ParseJson(sheetRange);

			this.physicalMargins = printMarginsForPageBreak;

			CreateTemplate(sheetRange, n, count);
			this.AddTypeMember(sheetRange, n);
			TUIRectangle bnds = ArrayUShort(pageMargins);

			if (pageScalePercent != 100)
			{
				// pageScalePercent shrinks or enlarges the usable page before paging.
				bnds.Height = bnds.Height * pageScalePercent / 100;
				bnds.Width = bnds.Width * pageScalePercent / 100;
			}

			if (!xls.PrintToFit || !TestSparse(true))
			{
				if (RegisterFrame())
				{
					int r = sheetRange.Top;
					do
					{
						int nextRow;
						int lastRow;
						FindIdProperty(r, out nextRow, sheetRange, bnds, printTitle, minPagePercent, out lastRow);

						if (lastRow >= 0)
						{
							if (lastRow < sheetRange.Bottom) xls.InsertHPageBreak(lastRow);
							// The next page starts right after the chosen break, even when no
							// break was inserted because the break fell on the last row.
							nextRow = lastRow;
						}
						r = nextRow + 1;
					} while (r <= sheetRange.Bottom);
				}
			}


			if (!xls.PrintToFit || !TestSparse(false))
			{
				if (CastAndInvoke())
				{
					int c = sheetRange.Left;
					do
					{
						int nextCol;
						int lastCol;
						BuildPartial(c, out nextCol, sheetRange, bnds, printTitle, minPagePercent, out lastCol);

						if (lastCol >= 0)
						{
							if (lastCol < sheetRange.Right) xls.InsertVPageBreak(lastCol);
							nextCol = lastCol;
						}
						c = nextCol + 1;
					} while (c <= sheetRange.Right);
				}
			}
		}

		/// <summary>
		/// Same as TodayAt, without reporting the smallest zoom.
		/// </summary>
		public void RemoveUser(ScaleFactor target, TUIRectangle pageBounds, TUIRectangle physicalBounds, TXlsCellRange[] rangeList, out TUIRectangle[] pageRects, out int pageCount, out TXlsCellRange firstRange)
		{
			double minScale;
			TodayAt(target, pageBounds, physicalBounds, rangeList, out pageRects, out pageCount, out firstRange, out minScale);
		}

		/// <summary>
		/// Prepares every print range and counts the pages. Each range first gets its own zoom; if
		/// the zooms differ, all ranges are prepared again at the smallest one so every band prints
		/// at the same scale. Throws ErrNoPagesToPrint when no page results.
		/// </summary>
		public void TodayAt(ScaleFactor target, TUIRectangle pageBounds, TUIRectangle physicalBounds, TXlsCellRange[] rangeList, out TUIRectangle[] pageRects, out int pageCount, out TXlsCellRange firstRange, out double minScale)
		{
			pageCount = 0;
			firstRange = null;
			ResetHeadingCache();

			pageRects = new TUIRectangle[rangeList.Length];
			this.mergedCells = new ResultPair[rangeList.Length];
			this.cachedRowRanges = new GuidParser[rangeList.Length];

			int i = 0;
			minScale = -1;
			bool differentScales = false;

			foreach (TXlsCellRange range in rangeList)
			{
				ResetHeadingCache();

				int pages;
				TXlsCellRange rc;
				TUIRectangle bnds;
				// Once a zoom difference has been seen, later ranges in this pass skip page
				// counting, since the second pass redoes them.
				PrepareRange(target, pageBounds, physicalBounds, out bnds, range, out pages, out rc, i, rangeList.Length, -1, !differentScales);

				if (minScale >= 0 && horMult != minScale) differentScales = true;
				if (minScale < 0 || horMult < minScale) minScale = horMult;

				pageCount += pages;

				if (i == 0) firstRange = rc;
				pageRects[i] = bnds;
				i++;
			}

			if (differentScales) //We try to use the same scale on all bands.
			{
				i = 0;
				pageCount = 0;
				firstRange = null;
				foreach (TXlsCellRange range in rangeList)
				{
					ResetHeadingCache();

					int pages;
					TXlsCellRange rc;
					TUIRectangle bnds;
					PrepareRange(target, pageBounds, physicalBounds, out bnds, range, out pages, out rc, i, rangeList.Length, minScale, true);
					pageCount += pages;

					if (i == 0) firstRange = rc;
					pageRects[i] = bnds;
					i++;
				}
			}

			if (pageCount == 0)
			{
				FlxMessages.ThrowException(FlxErr.ErrNoPagesToPrint);
			}
		}

		/// <summary>
		/// Clears the heading size caches; this is needed whenever horMult or the range changes.
		/// </summary>
		private void ResetHeadingCache()
		{
			cachedHeadingColWidth = 0;
			cachedHeadingColWidthRow = -1;
			cachedHeadingRowHeight = 0;
		}

		/// <summary>
		/// Prepares one range: print titles, physical margins, canvas, unit setup, merge slot n and
		/// the printable rectangle rect, then the zoom (computed when percent is negative,
		/// otherwise percent). When countPages is true it also counts pages, returns the first
		/// page's top-left in rng, and builds the object lookup from the first page; otherwise
		/// pages is 0.
		/// </summary>
		private void PrepareRange(ScaleFactor target, TUIRectangle pageBounds, TUIRectangle physicalBounds, out TUIRectangle rect, TXlsCellRange range, out int pages, out TXlsCellRange rng, int n, int count, double percent, bool countPages)
		{
			UserController printTitle = ParseJson(range);

			this.physicalMargins = physicalBounds;
			this.canvas = target;
			CreateTemplate(range, n, count);
			this.AddTypeMember(range, n);
			rect = ArrayUShort(pageBounds);

			if (percent < 0) GetAttribute(range, pageBounds, rect, printTitle);
			else this.horMult = percent;

			if (countPages)
			{
				int c2;
				int r2;
				this.TestIdentifier(range, rect, out c2, out r2, printTitle);
				pages = c2 * r2;

				rng = new TXlsCellRange();
				rng.Left = range.Left;
				rng.Top = range.Top;
				int t;
				int l;
				RunAnimation(range.Top, range.Left, out t, out l, range, rect, printTitle);
				// The first page's row and column counts size the object lookup for slot n.
				this.GetEncodedPath(n, range, t - range.Top + 1, l - range.Left + 1);
			}
			else
			{
				pages = 0;
				rng = new TXlsCellRange();
			}

		}

		/// <summary>
		/// Draws, or just steps past, one page. rangeIndex must index pageRects, and InvokePartial
		/// advances it when the current range runs out of pages.
		/// </summary>
		public void AddMembers(ScaleFactor target, TUIRectangle pageBounds, TXlsCellRange[] ranges, int page, TUIRectangle[] pageRects, int totalPages, bool draw, TXlsCellRange pageRange, ref int rangeIndex)
		{
			if (rangeIndex >= pageRects.Length) FlxMessages.ThrowException(FlxErr.ErrInternal);
			InvokePartial(target, pageBounds, ranges, page, pageRects[rangeIndex], totalPages, draw, pageRange, ref rangeIndex);
		}

		/// <summary>
		/// Renders one page of ranges[rangeIndex]. It sets the formula reference style and
		/// formula-text flag for the page and restores both at the end. It computes the page's last
		/// row and column into pageRange and, when draw is true, paints the background, header and
		/// footer, and then either the chart or the cell areas. Afterwards it moves pageRange to
		/// the next page in print order.
		/// </summary>
		private void InvokePartial(ScaleFactor target, TUIRectangle pageBounds, TXlsCellRange[] ranges, int page, TUIRectangle printArea, int totalPages, bool draw, TXlsCellRange pageRange, ref int rangeIndex)
		{
			if (xls == null) return;

			currentRange = rangeIndex;
			TXlsCellRange range = ranges[rangeIndex];
			TReferenceStyle oldReferenceStyle = HasWidget.FormulaReferenceStyle;
			bool oldIgnoreFormulaText = HasWidget.IgnoreFormulaText;
			try
			{
				// Formula text follows the sheet's R1C1 option while the page is drawn.
				if (HasWidget.OptionsR1C1) HasWidget.FormulaReferenceStyle = TReferenceStyle.R1C1;
				else HasWidget.FormulaReferenceStyle = TReferenceStyle.A1;
				// Formula text is ignored unless the sheet shows formulas.
				HasWidget.IgnoreFormulaText = !xls.ShowFormulaText;

				UserController printTitle = ParseJson(range);
				this.canvas = target;
				this.canvas.AppendDigit();
				this.printGridLines = xls.PrintGridLines;
				this.showFormulaText = xls.ShowFormulaText;
				this.gridLinesColor = xls.GridLinesColor.ToColor(HasWidget, Colors.LightGray);
				this.isRightToLeft = xls.SheetIsRightToLeft;

				this.canvas.GetConverter();
				try
				{
					// The clip rectangle is one line width larger on each side, so borders on the
					// print area's edge stay whole.
					TUIRectangle clipRect = TUIRectangle.FromLTRB(printArea.Left - LINE_WIDTH, printArea.Top - LINE_WIDTH, printArea.Right + LINE_WIDTH, printArea.Bottom + LINE_WIDTH);
					// Paper rectangle converted from hundredths of an inch to points.
					TUIRectangle paperRect = new TUIRectangle(pageBounds.Left / 100 * POINT, pageBounds.Top / 100 * POINT, pageBounds.Width / 100 * POINT, pageBounds.Height / 100 * POINT);
					LeafArgList objects = new LeafArgList(xls, this.canvas, measurer, horMult, hidePrintObjects, TotalBytesSent, this);
					// Fills pageRange.Bottom and pageRange.Right from pageRange.Top and
					// pageRange.Left.
					RunAnimation(pageRange.Top, pageRange.Left, out pageRange.Bottom, out pageRange.Right, range, printArea, printTitle);

					if (draw)
					{
						formatCache.ProcessSend(pageRange);
						try
						{
							if (ItemChanging) MakeJsonPut(printArea);
							NextBehavior(paperRect, page, totalPages, clipRect, paperRect);

							if (xls.SheetType == TSheetType.Chart)
							{
								TShapeProperties shapeProps = new TShapeProperties();
								shapeProps.ShapeOptions = new TShapeOptionList();
								// A chart sheet without charts draws only the background and the
								// header and footer.
								if (HasWidget.ChartCount < 1) return;

								this.canvas.TestEndObject(AnnotationSym.Specials, null);
								XshdReference chart = new XshdReference(this.canvas, HasWidget, shapeProps, new DbUtil(Contributor.StateHidden, 0), printArea, 1, TClippingStyle.None);
								objects.NoOtherStreams(chart, 1, measurer, false);
								this.canvas.GetArgNames();
							}
							else
							{
								double headingHeight = 0;
								double headingWidth = 0;
								if (xls.PrintHeadings)
								{
									headingHeight = ApplyStatic();
									headingWidth = OpenStream(range.Bottom);
								}

								double titleHeight = 0;
								// Title rows and title columns take space only on pages they apply
								// to.
								if (printTitle.Create2DArray(pageRange.Top) > 0) titleHeight = GetStreamCount(printTitle.OffColumnStart, printTitle.SendFile(pageRange.Top) + 1);
								double titleWidth = 0;
								if (printTitle.GetFlagsValues(pageRange.Left) > 0) titleWidth = ReadImageFrom(printTitle.BlankBuffer, printTitle.AddBlockMap(pageRange.Left) + 1);

								double yOffset = 0;
								if (xls.PrintVCentered)
								{
									// Example: a print area 700 points high with 500 points of
									// content gives yOffset 100.
									yOffset = headingHeight + titleHeight + GetStreamCount(pageRange.Top, pageRange.Bottom + 1);
									yOffset = (printArea.Bottom - printArea.Top - yOffset) / 2;
								}
								if (physicalMargins.Top > 0) yOffset -= physicalMargins.Top / 100 * POINT;

								double xOffset = 0;
								if (xls.PrintHCentered)
								{
									xOffset = headingWidth + titleWidth + ReadImageFrom(pageRange.Left, pageRange.Right + 1);
									xOffset = (printArea.Right - printArea.Left - xOffset) / 2;
								}
								if (physicalMargins.Left > 0) xOffset -= physicalMargins.Left / 100 * POINT;

								double top = printArea.Top + headingHeight + yOffset;
								double mirror = printArea.Left + printArea.Right;

								TUIRectangle cornerRect, cellsRect, titleRowsRect, titleColsRect;
								// On right-to-left sheets the corner and title columns sit at the
								// right and the cells extend leftwards.
								if (isRightToLeft)
								{
									double right = printArea.Right - headingWidth - xOffset;
									cornerRect = TUIRectangle.FromLTRB(right - titleWidth - DOUBLE_LINE_WIDTH, top, right, top + titleHeight + DOUBLE_LINE_WIDTH);
									cellsRect = TUIRectangle.FromLTRB(printArea.Left - headingWidth - xOffset, top + titleHeight, right - titleWidth, printArea.Bottom + headingHeight + yOffset);
									titleRowsRect = TUIRectangle.FromLTRB(printArea.Left - headingWidth - xOffset, top, right - titleWidth, top + titleHeight + DOUBLE_LINE_WIDTH);
									titleColsRect = TUIRectangle.FromLTRB(right - titleWidth - DOUBLE_LINE_WIDTH, top + titleHeight, right, printArea.Bottom + headingHeight + yOffset);
								}
								else
								{
									double left = printArea.Left + headingWidth + xOffset;
									cornerRect = TUIRectangle.FromLTRB(left, top, left + titleWidth + DOUBLE_LINE_WIDTH, top + titleHeight + DOUBLE_LINE_WIDTH);
									cellsRect = TUIRectangle.FromLTRB(left + titleWidth, top + titleHeight, printArea.Right + headingWidth + xOffset, printArea.Bottom + headingHeight + yOffset);
									titleRowsRect = TUIRectangle.FromLTRB(left + titleWidth, top, printArea.Right + headingWidth + xOffset, top + titleHeight + DOUBLE_LINE_WIDTH);
									titleColsRect = TUIRectangle.FromLTRB(left, top + titleHeight, left + titleWidth + DOUBLE_LINE_WIDTH, printArea.Bottom + headingHeight + yOffset);
								}

								int lastTitleRow = printTitle.SendFile(pageRange.Top);
								int lastTitleCol = printTitle.AddBlockMap(pageRange.Left);
								// The four areas are the corner (title rows × title columns), the
								// title rows over the page's columns, the title columns beside the
								// page's rows, and the page body.
								TXlsCellRange cornerRange = new TXlsCellRange(printTitle.OffColumnStart, printTitle.BlankBuffer, lastTitleRow, lastTitleCol);
								TXlsCellRange titleRowsRange = new TXlsCellRange(printTitle.OffColumnStart, pageRange.Left, lastTitleRow, pageRange.Right);
								TXlsCellRange titleColsRange = new TXlsCellRange(pageRange.Top, printTitle.BlankBuffer, pageRange.Bottom, lastTitleCol);
								FooViewModel spanned = new FooViewModel();

								// Every area gets its fill and text pass before any border pass,
								// so a later area's fill never covers an earlier area's borders.
								if (cornerRange.RowCount > 0 && cornerRange.ColCount > 0) CheckToken(cornerRect, cornerRange, true, spanned, objects, true, AppBarButton.Subscriptions);
								if (titleRowsRange.RowCount > 0) CheckToken(titleRowsRect, titleRowsRange, true, spanned, objects, true, AppBarButton.MemberNames);
								if (titleColsRange.ColCount > 0) CheckToken(titleColsRect, titleColsRange, true, spanned, objects, true, AppBarButton.PartitionKey);
								CheckToken(cellsRect, pageRange, true, spanned, objects, false, AppBarButton.Inherited);

								if (cornerRange.RowCount > 0 && cornerRange.ColCount > 0) CheckToken(cornerRect, cornerRange, false, spanned, objects, true, AppBarButton.Subscriptions);
								if (titleRowsRange.RowCount > 0) CheckToken(titleRowsRect, titleRowsRange, false, spanned, objects, true, AppBarButton.MemberNames);
								if (titleColsRange.ColCount > 0) CheckToken(titleColsRect, titleColsRange, false, spanned, objects, true, AppBarButton.PartitionKey);
								CheckToken(cellsRect, pageRange, false, spanned, objects, false, AppBarButton.Inherited);

								// Headings are drawn last.
								AddResource(clipRect, mirror, paperRect, xOffset, yOffset, pageRange, printTitle, range.Bottom);
							}
						}
						finally
						{
							formatCache.WriteEnum();
						}
					}

					// Left-to-right order goes across, then down; otherwise down, then across.
					// Example: a range of 2×2 pages in the default order goes top-left,
					// bottom-left, top-right, bottom-right.
					if ((xls.PrintOptions & TPrintOptions.LeftToRight) != 0)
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

					// When the range is used up, rangeIndex moves on and pageRange starts at the
					// next range's top-left; after the last range, rangeIndex equals
					// ranges.Length.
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
					if (this.canvas != null) this.canvas.FormatDocument();
				}
			}
			finally
			{
				HasWidget.IgnoreFormulaText = oldIgnoreFormulaText;
				HasWidget.FormulaReferenceStyle = oldReferenceStyle;
			}
		}

		/// <summary>
		/// Paints the sheet background image as a texture over rect. The texture scale is points
		/// per pixel times the zoom, or 1 when the image reports width 0.
		/// </summary>
		private void MakeJsonPut(TUIRectangle rect)
		{
			//paint sheet background
			TXlsImgType imgtype;
			byte[] bkgnd = HasWidget.GetSheetBackground(out imgtype);
			if (bkgnd != null && bkgnd.Length != 0)
			{
				using (MemoryStream ms = new MemoryStream(bkgnd))
				using (TUIImage img = TUIImage.FromStream(ms))
				{
					double scaleX = img.Width == 0 ? 1 : (double)img.WidthInPoints / (double)img.Width;
					using (TUITextureBrush textBrush = TUITextureBrush.Create(img, OrMatcher.CtorNullString(TFillType.Background, ref rect, horMult * scaleX, img), this.canvas.Successful()))
						this.canvas.ReplaceSelect(textBrush, rect);

				}
			}

		}

		/// <summary>
		/// Draws the row and column headings, their separator lines, and the frame around headings
		/// and cells. At the only call, rectHeadings receives the print clip rectangle and clipRect
		/// the paper rectangle. Column labels start with the title columns shown on the page,
		/// followed by the page's own columns; row labels do the same.
		/// </summary>
		private void AddResource(TUIRectangle rectHeadings, double mirror, TUIRectangle clipRect, double xOffset, double yOffset, TXlsCellRange selectedRange, UserController printTitle, int n)
		{
			bool printHeadings = xls.PrintHeadings;

			TFlxFont fnt = xls.GetDefaultFontNormalStyle;
			TUIFont uifnt = measurer.ArrayFields(fnt, horMult);
			TUITextDecoration dec = ExcelFont.ConvertTextDecoration(fnt);
			using (TUIPen pen = TUIPen.Create(Colors.Black))
			{
				pen.Width = LINE_WIDTH;
				double hp = printHeadings? OpenStream(n): 0;
				hp += rectHeadings.Left + LINE_WIDTH + xOffset;
				double vp;

				// Columns before selectedRange.Left stand for title columns. Example: two title
				// columns starting at column 1, on a page starting at column 10, give cPage 8 and
				// 9, printed as columns 1 and 2.
				for (int cPage = selectedRange.Left - printTitle.GetFlagsValues(selectedRange.Left); cPage <= selectedRange.Right; cPage++)
				{
					int printedCol = cPage;
					if(cPage < selectedRange.Left)
					{
						printedCol = printTitle.BlankBuffer + (cPage - selectedRange.Left + printTitle.GetFlagsValues(selectedRange.Left));
					}

					double newh = hp + PrintCharacter(printedCol);

					if(printHeadings)
					{
						double hpc = Closed(hp, mirror);
						canvas.CreateGlobal(ToUInt32LE(Closed(hp - LINE_WIDTH, mirror), rectHeadings.Top + yOffset, Closed(newh + LINE_WIDTH, mirror),
							rectHeadings.Top + yOffset + ApplyStatic() + LINE_WIDTH));
						canvas.AnalyzeMethod(pen, hpc, rectHeadings.Top + yOffset, hpc, rectHeadings.Top + yOffset + ApplyStatic() + LINE_WIDTH);
						//Centered text
						if (newh - hp > 0.07200000000000001) //Excel does not center text if it is just one dot wide.
						{
							canvas.CreateGlobal(ToUInt32LE(hpc, rectHeadings.Top + yOffset, Closed(newh, mirror), rectHeadings.Top + yOffset + ApplyStatic() + LINE_WIDTH));

							CV_PMFR32_NVMA pStr = new CV_PMFR32_NVMA(
								(TRichString)(HasWidget.OptionsR1C1 ? printedCol.ToString(CultureInfo.CurrentCulture) : TCellAddress.EncodeColumn(printedCol)), TFlxReadingOrder.Context);

							double w = canvas.TryFindColumn(pStr, uifnt, new TPointF(0, 0), null).Width;
							double dir = isRightToLeft ? -w : w;
							// Centers the label between hp and newh. On right-to-left sheets the
							// width's sign flips, so the label is still centered after mirroring.
							double textX = Closed((hp + newh - dir) / 2, mirror);

							canvas.ReadCss(pStr, uifnt, dec, canvas.SelectionLayer, ref textX, rectHeadings.Top + yOffset + ApplyStatic(), false, w, null);
						}
					}
					hp = newh;
				}

				vp = printHeadings ? ApplyStatic(): 0;
				vp += rectHeadings.Top + LINE_WIDTH + yOffset;
				for(int rPage = selectedRange.Top - printTitle.Create2DArray(selectedRange.Top); rPage <= selectedRange.Bottom; rPage++)
				{
					int printedRow = rPage;
					if(rPage < selectedRange.Top)
					{
						printedRow = printTitle.OffColumnStart + (rPage - selectedRange.Top + printTitle.Create2DArray(selectedRange.Top));
					}

					double newv = vp + FillList(printedRow);

					if(printHeadings)
					{
						double hpR = Closed(rectHeadings.Left + xOffset, mirror);
						double hpR1 = Closed(rectHeadings.Left + xOffset + OpenStream(n) + LINE_WIDTH, mirror);
						canvas.CreateGlobal(ToUInt32LE(hpR, vp - LINE_WIDTH, hpR1, newv + LINE_WIDTH));
						canvas.AnalyzeMethod(pen, hpR, vp, hpR1, vp);

						//Centered text
						if (newv - vp > 0.07200000000000001) //Excel does not center text if it is just one dot wide.
						{
							canvas.CreateGlobal(ToUInt32LE(hpR, vp, hpR1, newv));
							CV_PMFR32_NVMA pStr = new CV_PMFR32_NVMA(
								(TRichString)printedRow.ToString(CultureInfo.CurrentCulture), TFlxReadingOrder.Context);
							double w = canvas.TryFindColumn(pStr, uifnt, new TPointF(0,0), null).Width;
							double dif = isRightToLeft ? -w : w;
							// Row labels are centered across the heading column and drawn with
							// newv, the bottom of the row, as their y.
							double textX = Closed(rectHeadings.Left + xOffset + (OpenStream(n) - dif) / 2, mirror);
							canvas.ReadCss(pStr, uifnt, dec, canvas.SelectionLayer, ref textX, newv, false, w, null);
						}
					}
					vp = newv;
				}

				//Lines align with boxes:
				if (printHeadings || xls.PrintGridLines) canvas.CreateGlobal(clipRect);

				if (printHeadings)
				{
					double hp2 = Closed(rectHeadings.Left + xOffset, mirror);
					double hp4 = Closed(rectHeadings.Left + xOffset + OpenStream(n) + LINE_WIDTH, mirror);
					canvas.AnalyzeMethod(pen, hp4, rectHeadings.Top + yOffset, Closed(rectHeadings.Left + OpenStream(n) + LINE_WIDTH + xOffset, mirror), vp);
					canvas.AnalyzeMethod(pen, hp2, rectHeadings.Top + yOffset + ApplyStatic() + LINE_WIDTH, Closed(hp, mirror), rectHeadings.Top + ApplyStatic() + LINE_WIDTH + yOffset);
				}
				if (printHeadings || xls.PrintGridLines)
				{
					// The frame spans from the heading column's left edge to the last drawn
					// column, and down to the last drawn row.
					double off = hp - rectHeadings.Left - xOffset;
					double x = isRightToLeft? off: 0;
					canvas.NewString(pen, Closed(rectHeadings.Left + xOffset, mirror) - x, rectHeadings.Top + yOffset, off, vp - rectHeadings.Top - yOffset);
				}
			}

		}

		/// <summary>
		/// Orders the x values so the rectangle stays valid after mirroring has swapped its ends.
		/// </summary>
		private TUIRectangle ToUInt32LE(double x1, double y1, double x2, double y2)
		{
			if (x1 > x2) return TUIRectangle.FromLTRB(x2, y1, x1, y2);
			return TUIRectangle.FromLTRB(x1, y1, x2, y2);
		}

		/// <summary>
		/// Draws one page area in either the fill pass or the border pass. The fill pass paints
		/// cell fills and then cell text; the border pass draws borders and grid lines, then
		/// objects, hyperlinks and comments. A range that is a single empty cell skips fills, text
		/// and borders but still gets objects, hyperlinks and comments.
		/// </summary>
		protected void CheckToken(TUIRectangle cellArea, TXlsCellRange range, bool fillPass, FooViewModel spanned, LeafArgList objects, bool extendGrid, AppBarButton headerKind)
		{
			// Area grown by one line width on each side.
			TUIRectangle rect1 = TUIRectangle.FromLTRB(cellArea.Left - LINE_WIDTH, cellArea.Top - LINE_WIDTH, cellArea.Right + LINE_WIDTH, cellArea.Bottom + LINE_WIDTH);
			TUIRectangle winRect;

			// winRect is the part of that area actually covered by the range's cells; it is passed
			// to the text pass as the clip rectangle for cell content.
			if (isRightToLeft)
			{
				double pageWidth = Math.Min(rect1.Width, ReadImageFrom(range.Left, range.Right + 1));
				winRect = new TUIRectangle(rect1.Right - pageWidth, rect1.Top, pageWidth, Math.Min(rect1.Height, GetStreamCount(range.Top, range.Bottom + 1)));
			}
			else winRect = new TUIRectangle(rect1.Left, rect1.Top, Math.Min(rect1.Width, ReadImageFrom(range.Left, range.Right + 1)), Math.Min(rect1.Height, GetStreamCount(range.Top, range.Bottom + 1)));

			bool singleCell = range.RowCount <= 1 && range.ColCount <= 1 && GetNumberToken(range.Top, range.Left);

			canvas.CreateGlobal(rect1);

			TUIRectangle borRect = cellArea;
			if (!singleCell)
			{
				if (fillPass)
				{
					TransformUri(range, cellArea);
					bool hasHeadings = AddTypeMembers(headerKind);

					this.Triggered(ref cellArea, range, spanned, ref winRect, headerKind);
					// Closes the group AddTypeMembers opened for title areas.
					if (hasHeadings) canvas.GetArgNames();
				}
				else
				{
					double hHeadings = 0;
					double wHeadings = 0;
					canvas.CreateGlobal(TUIRectangle.Inflate(rect1, DOUBLE_LINE_WIDTH, DOUBLE_LINE_WIDTH));
					CheckBadFlags(range, cellArea, spanned, out hHeadings, out wHeadings, extendGrid);
					// When grid lines or headings print, objects and links are placed in a
					// rectangle sized to the drawn grid.
					if (printGridLines || this.xls.PrintHeadings)
					{
						if (isRightToLeft)
							borRect = new TUIRectangle(cellArea.Right - wHeadings, cellArea.Top, wHeadings, hHeadings);
						else
							borRect = new TUIRectangle(cellArea.Left, cellArea.Top, wHeadings, hHeadings);
						canvas.CreateGlobal(borRect);
					}
				}
			}
			if (!fillPass)
			{
				CreateTagCache(range, borRect, objects);
				GetPrevious(range, borRect);
				ShouldNotExist(range, borRect);
			}
		}

		/// <summary>
		/// For title areas it calls canvas.TestEndObject with a label naming the area and returns
		/// true, so the caller follows with GetArgNames; body cells return false.
		/// </summary>
		private bool AddTypeMembers(AppBarButton headerKind)
		{
			switch (headerKind)
			{
				case AppBarButton.MemberNames:
					canvas.TestEndObject(AnnotationSym.FakeDnsDefault, "Header rows");
					return true;
				case AppBarButton.PartitionKey:
					canvas.TestEndObject(AnnotationSym.Loadsize, "Header columns");
					return true;
				case AppBarButton.Subscriptions:
					canvas.TestEndObject(AnnotationSym.SkipCheck, "Header rows and columns");
					return true;
				default:
					return false;
			}
		}

		/// <summary>
		/// Draws the sheet's objects that fall in range. The per-range lookup built during
		/// pagination is used when it exists; otherwise every object is fetched, its index is
		/// stored in ServerLock, and it is added to a new Cursor. Nothing happens on a sheet with
		/// no objects.
		/// </summary>
		private void CreateTagCache(TXlsCellRange range, TUIRectangle winRect, LeafArgList objects)
		{
			if (xls.ObjectCount + 1 > 1)
			{
				Cursor cursor = null;
				if (cachedRowRanges != null)
					cursor = cachedRowRanges[currentRange].SetFontStyle(range.Top, range.Left, range.Bottom, range.Right);
				else
				{
					cursor = new Cursor();

					for (int i = 1; i <= xls.ObjectCount; i++)
					{
						TShapeProperties sh = xls.GetObjectProperties(i, true);
						sh.ServerLock = i;
						cursor.PauseAll(sh);
					}
				}

				objects.IsEvaluator(this.xls, cursor, range, winRect, false);
			}
		}


		private void Triggered(ref TUIRectangle rect, TXlsCellRange range, FooViewModel spanned, ref TUIRectangle clipRect, AppBarButton headerKind)
		{
			JsonInput3(ref rect, range, spanned, ref clipRect, headerKind);
		}

		/// <summary>
		/// On the first row of a page below row 1, a merged area that starts above the page is
		/// drawn from its own top-left so its content still shows. lastCol is set to its right edge
		/// so the rest of the area is not handled again. Areas that start left of the page are left
		/// to Concatenate.
		/// </summary>
		private void OnScriptError(ref TUIRectangle rect, ref TXlsCellRange range, FooViewModel spanned, ref TUIRectangle clipRect, int row, int col, ref int lastCol, AppBarButton headerKind)
		{
			bool isMerged;
			TXlsCellRange merged = GetEndPoint(row, col, out isMerged);

			if (merged != null && merged.Top < row)
			{
				if (merged.Left >= range.Left)
				{
					TUIRectangle r1 = LogLevelTest(merged.Top, merged.Left, ref rect, ref range);
					AddTypeLib(merged.Left, merged.Top, col, row, r1, clipRect, spanned, true, false, UntypedExpr.TheJson, headerKind);
				}

				lastCol = merged.Right;
			}
		}

		/// <summary>
		/// Handles the page's left edge for one row. A merged area crossing the edge is drawn from
		/// its top-left, and lastRow skips the rest of its rows. An empty single cell is drawn as a
		/// priority cell that searches left only (UntypedExpr.Child), so text from columns before
		/// the page that spills onto it is shown.
		/// </summary>
		private void Concatenate(ref TUIRectangle rect, ref TXlsCellRange range, FooViewModel spanned, ref TUIRectangle clipRect, int row, int col, ref int lastRow, AppBarButton headerKind)
		{
			bool isMerged;
			TXlsCellRange merged = GetEndPoint(row, col, out isMerged);

			if (merged != null)
			{
				if (merged.Top != merged.Bottom || merged.Left != merged.Right)
				{
					if (merged.Left < col || merged.Top < row)
					{
						if (merged.Top >= range.Top || merged.Left < range.Left)
						{
							TUIRectangle r1 = LogLevelTest(merged.Top, merged.Left, ref rect, ref range);
							AddTypeLib(merged.Left, merged.Top, col, row, r1, clipRect, spanned, true, false, UntypedExpr.Child, headerKind);
						}
					}

					lastRow = merged.Bottom;
					return;
				}
			}

			if (GetNumberToken(row, col))
			{
				TUIRectangle r2 = LogLevelTest(row, col, ref rect, ref range);
				AddTypeLib(col, row, col, row, r2, clipRect, spanned, true, true, UntypedExpr.Child, headerKind);
			}
		}

		/// <summary>
		/// Handles the right edge: merged areas are skipped down to their bottom row, and an empty
		/// single cell searches right only (UntypedExpr.Private) for text that spills left onto the
		/// page.
		/// </summary>
		private void RemoveItemAt(ref TUIRectangle rect, ref TXlsCellRange range, FooViewModel spanned, ref TUIRectangle clipRect, int row, int col, ref int lastRow, AppBarButton headerKind)
		{
			bool isMerged;
			TXlsCellRange merged = GetEndPoint(row, col, out isMerged);

			if (merged != null)
			{
				if (merged.Top != merged.Bottom || merged.Left != merged.Right)
				{
					lastRow = merged.Bottom;
					return;
				}
			}

			if (GetNumberToken(row, col))
			{
				TUIRectangle r2 = LogLevelTest(row, col, ref rect, ref range);
				AddTypeLib(col, row, col, row, r2, clipRect, spanned, true, true, UntypedExpr.Private, headerKind);
			}
		}

		/// <summary>
		/// Draws the text of every row in range: left edge, stored cells, then right edge.
		/// leftMergedRow and rightMergedRow hold the bottom of the last merge met at each edge, so
		/// that merge's later rows skip the edge work. For the body area, each row is reported to
		/// canvas.IsTypeNullable with the epoch read before the row.
		/// </summary>
		private void JsonInput3(ref TUIRectangle rect, TXlsCellRange range, FooViewModel spanned, ref TUIRectangle clipRect, AppBarButton headerKind)
		{
			double y = rect.Top;
			int row = range.Top;

			int leftMergedRow = -1;
			int rightMergedRow = -1;

			for (; row <= range.Bottom; row++)
			{
				double x = 0;

				int epoch = canvas.EpochNumber;

				if (range.Left > 1 && row > leftMergedRow)
				{
					Concatenate(ref rect, ref range, spanned, ref clipRect, row, range.Left, ref leftMergedRow, headerKind);
				}

				OnInlineBranch(ref rect, range, spanned, ref clipRect, row, y, ref x, headerKind);

				if (row > rightMergedRow)
				{
					RemoveItemAt(ref rect, ref range, spanned, ref clipRect, row, range.Right, ref rightMergedRow, headerKind);
				}

				if (headerKind == 0) canvas.IsTypeNullable(row - range.Top, epoch);
				y += this.FillList(row);
			}
		}

		/// <summary>
		/// Draws the row's stored non-empty cells inside range. x is the offset from rect's left
		/// edge (its right edge when right-to-left) and is built by adding the widths of the
		/// columns between consecutive stored cells.
		/// </summary>
		private void OnInlineBranch(ref TUIRectangle rect, TXlsCellRange range, FooViewModel spanned, ref TUIRectangle clipRect, int row, double y, ref double x, AppBarButton headerKind)
		{
			int firstColIndex = xls.ColToIndex(row, range.Left);
			int lastColIndex = xls.ColToIndex(row, range.Right);

			int lastCol = range.Left;
			int mergedCol = -1;

			for (int colIx = firstColIndex; colIx <= lastColIndex; colIx++)
			{
				int col = xls.ColFromIndex(row, colIx);
				if (col > range.Right) continue;
				if (col < range.Left) continue;

				if (row > 1 && row == range.Top && col > mergedCol)
				{
					OnScriptError(ref rect, ref range, spanned, ref clipRect, row, col, ref mergedCol, headerKind);
				}

				// Example: after a cell in column 2, the next stored cell in column 5 adds w2 + w3
				// + w4.
				for (int j = lastCol; j < col; j++) x += PrintCharacter(j);

				lastCol = col;
				if (!(col >= range.Left && col <= range.Right)) continue;
				if (GetNumberToken(row, col)) continue;

				TUIRectangle r;
				if (isRightToLeft)
				{
					r = TUIRectangle.FromLTRB(rect.Right - (x + PrintCharacter(col)), y, rect.Right - x, y + FillList(row));
				}
				else
				{
					r = TUIRectangle.FromLTRB(rect.Left + x, y, rect.Left + (x + PrintCharacter(col)), y + FillList(row));
				}

				this.AddTypeLib(col, row, col, row, r, clipRect, spanned, true, false, UntypedExpr.TheJson, headerKind);
			}

			for (int j = lastCol; j <= range.Right; j++)
				x += PrintCharacter(j);
		}

		/// <summary>
		/// Maps border styles to pen dash styles. Slanted dash-dot draws as dash-dot, and every
		/// other style, double included, draws solid.
		/// </summary>
		static TUIDashStyle ParseResult(TFlxBorderStyle borderStyle)
		{
			switch (borderStyle)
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
		/// Picks one side of a border set; any other value throws ErrInternal.
		/// </summary>
		private static TFlxOneBorder GetStringToken(TFlxBorders borders, ActionHandlers locType)
		{
			switch (locType)
			{
				case ActionHandlers.SWButton:
					return borders.Left;

				case ActionHandlers.OnSuccess:
					return borders.Top;

				case ActionHandlers.NullRoleId:
					return borders.Right;

				case ActionHandlers.KnownTypeTable:
					return borders.Bottom;
			}

			FlxMessages.ThrowException(FlxErr.ErrInternal);
			return borders.Left; //avoid compiler warning
		}

		/// <summary>
		/// Border strength used when two cells disagree about a shared edge; the higher rank wins.
		/// Example: Thin (2) beside Medium (7) draws Medium. Unlisted styles rank 0.
		/// </summary>
		private static int ConvertType(TFlxBorderStyle style)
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
		/// Resolves the edge between a cell and its neighbour at (row, column). If the cell is
		/// outside the range (xf null), the neighbour's facing side is used when the neighbour is
		/// inside the range, else no border. Otherwise the cell's own side is used, replaced by the
		/// neighbour's facing side when that ranks higher. Example: a thin top border under a cell
		/// with a thick bottom border draws thick.
		/// </summary>
		private TFlxOneBorder GetContainer(TFlxFormat xf, int row, int column, TXlsCellRange solidSheetRange, ActionHandlers locType, ActionHandlers locType2)
		{
			if (xf == null) //cells without style
			{
				if(row < solidSheetRange.Top || row > solidSheetRange.Bottom || column < solidSheetRange.Left || column > solidSheetRange.Right)
				{
					return new TFlxOneBorder(TFlxBorderStyle.None, TExcelColor.Automatic);
				}
				return GetStringToken(FillProperty(row, column).Borders, locType2);
			}

			TFlxOneBorder tfob = GetStringToken(xf.Borders, locType);

			if(row < solidSheetRange.Top || row > solidSheetRange.Bottom || column < solidSheetRange.Left || column > solidSheetRange.Right)
			{
				return tfob;
			}
			TFlxOneBorder tfob2 = GetStringToken(FillProperty(row, column).Borders, locType2);

			if(ConvertType(tfob2.Style) > ConvertType(tfob.Style))
				return tfob2;

			return tfob;
		}

		private TFlxBorders Split2(int row, int col, TXlsCellRange solidSheetRange)
		{
			bool filled;
			return Disconnect(row, col, false, solidSheetRange, out filled);
		}

		/// <summary>
		/// Resolved borders of a cell, each side combined with its neighbour's through
		/// GetContainer. onlyTopLeft skips bottom and right, because the border loops draw each
		/// line as the top or left of the cell after it. filled is true when the cell has a fill
		/// pattern.
		/// </summary>
		private TFlxBorders Disconnect(int row, int column, bool onlyTopLeft, TXlsCellRange solidSheetRange, out bool filled)
		{
			TFlxBorders result = new TFlxBorders();
			TFlxFormat xf;
			if (row < solidSheetRange.Top || row > solidSheetRange.Bottom || column < solidSheetRange.Left || column > solidSheetRange.Right) xf = null;
			else xf = FillProperty(row, column);

			result.Top = GetContainer(xf, row-1, column, solidSheetRange, ActionHandlers.OnSuccess, ActionHandlers.KnownTypeTable);
			result.Left = GetContainer(xf, row, column-1, solidSheetRange, ActionHandlers.SWButton, ActionHandlers.NullRoleId);

			if(!onlyTopLeft)
			{
				result.Bottom = GetContainer(xf, row+1, column, solidSheetRange, ActionHandlers.KnownTypeTable, ActionHandlers.OnSuccess);
				result.Right = GetContainer(xf, row, column+1, solidSheetRange, ActionHandlers.NullRoleId, ActionHandlers.SWButton);
			}

			if (xf != null)
			{
				result.DiagonalStyle = xf.Borders.DiagonalStyle;
				result.Diagonal = xf.Borders.Diagonal;
				filled = xf.FillPattern.Pattern > TFlxPatternStyle.None;
			}
			else
				filled = false;

			TestEditHue2(row, column, result);
			return result;
		}

		//Collapse borders on merges
		private void TestEditHue2(int row, int col, TFlxBorders border)
		{
			TXlsCellRange r = null;
			bool isMerged = false;
			if (row <= FlxConsts.Max_Rows + 1 && col <= FlxConsts.Max_Columns + 1)
				r = GetEndPoint(row, col, out isMerged);

			if (r != null && isMerged)
			{
				if(row > r.Top) border.Top = new TFlxOneBorder(TFlxBorderStyle.None, TExcelColor.Automatic);
				if(row < r.Bottom) border.Bottom = new TFlxOneBorder(TFlxBorderStyle.None, TExcelColor.Automatic);
				if(col > r.Left) border.Left = new TFlxOneBorder(TFlxBorderStyle.None, TExcelColor.Automatic);
				if(col < r.Right) border.Right = new TFlxOneBorder(TFlxBorderStyle.None, TExcelColor.Automatic);
			}
		}

		/// <summary>
		/// How far a line end reaches past its corner to meet the perpendicular border, at the
		/// current zoom: pen width × 0.36 − 0.18, with a double border measured as thin plus one
		/// line offset. Example at zoom 1: Medium gives 0.54, Thin gives 0.18, Double gives 0.9,
		/// and no border gives 0.
		/// </summary>
		private double RoundUp(TFlxBorders borders, ActionHandlers locType)
		{
			TFlxOneBorder tfob = GetStringToken(borders, locType);

			if(tfob.Style == TFlxBorderStyle.None) return 0;
			if(tfob.Style == TFlxBorderStyle.Double) return CheckFloat(TFlxBorderStyle.Thin) * 0.36 - BORDER_OFFSET * horMult + LineOffset;

			return CheckFloat(tfob.Style) * 0.36 - BORDER_OFFSET * horMult;
		}

		/// <summary>
		/// Pen width in hundredths of an inch at the current zoom: hair 1/6, the medium styles 2,
		/// thick 3, everything else 1. SerializeStack converts it to points; example: thick at zoom
		/// 1 is 2.16 points.
		/// </summary>
		private double CheckFloat(TFlxBorderStyle borderStyle)
		{
			switch (borderStyle)
			{
				case TFlxBorderStyle.None:
				case TFlxBorderStyle.Hair:
					return 0.5/3 * horMult;

				case TFlxBorderStyle.Medium:
				case TFlxBorderStyle.Medium_dashed:
				case TFlxBorderStyle.Medium_dash_dot:
				case TFlxBorderStyle.Medium_dash_dot_dot:
				case TFlxBorderStyle.Slanted_dash_dot:
					return  2 * horMult;

				case TFlxBorderStyle.Thick:
					return  3 * horMult;

				default:
					return  1 * horMult;
			}
		}


		/// <summary>
		/// Sets only the pen properties that differ, then sets the width from the border style.
		/// </summary>
		private void SerializeStack(TUIPen pen, TUIColor color, TFlxBorderStyle style)
		{
			if (pen.Color != color) pen.Color = color;
			TUIDashStyle wk = ParseResult(style);
			if (pen.DashStyle != wk) pen.DashStyle = wk;

			double tw = CheckFloat(style);

			pen.Width = (tw * POINT / 100);

		}

		/// <summary>
		/// Works out how far a line end at cell (row, col) reaches: lo from this cell's
		/// perpendicular border, hi from the neighbour at (row + indc, col + indk), and mid the
		/// larger. When extraReturn is set, all three become negative extensions, 0.36 × zoom
		/// beyond. When the perpendicular border is double on both sides, or on one side with
		/// VisitTypeIs finding a matching double beyond it, all three shrink by two line offsets.
		/// </summary>
		private void Route0(int row, int col, int indc, int indk, TXlsCellRange solidRange, ActionHandlers locType, ActionHandlers locType2, TFlxBorderStyle style, bool extraReturn, out TFlxBorders tfb, out double lo, out TFlxBorders tfb2, out double hi, out double mid)
		{
			tfb = Split2(row, col, solidRange);
			lo = RoundUp(tfb, locType);

			tfb2 = null;
			if (row + indc >= 1 && row + indc <= FlxConsts.Max_Rows + 1 &&
				col + indk >= 1 && col + indk <= FlxConsts.Max_Columns + 1)
				tfb2 = Split2(row + indc, col + indk, solidRange);

			hi = lo;
			if (tfb2 != null) hi = RoundUp(tfb2, locType);

			mid = Math.Max(hi, lo);
			if (extraReturn)
			{
				mid = -mid - 0.36 * horMult;
				hi = -hi - 0.36 * horMult;
				lo = -lo - 0.36 * horMult;
				return;
			}

			bool isDoubleAbove = GetStringToken(tfb, locType).Style == TFlxBorderStyle.Double;
			bool isDoubleBelow = tfb2 != null && GetStringToken(tfb2, locType).Style == TFlxBorderStyle.Double;
			bool addToBor = false;
			if (style != TFlxBorderStyle.Double && isDoubleAbove ^ isDoubleBelow)
			{
				addToBor = VisitTypeIs(row, col, solidRange, locType, locType2);
			}

			if ((isDoubleAbove && isDoubleBelow) || (isDoubleAbove && addToBor) || (isDoubleBelow && addToBor))
			{
				double width = 2 * LineOffset;
				mid -= width;
				hi -= width;
				lo -= width;
			}
		}

		/// <summary>
		/// Looks one cell further in the locType direction and reports whether that cell's locType2
		/// side is double; cells off the sheet give false.
		/// </summary>
		private bool VisitTypeIs(int row, int col, TXlsCellRange solidRange, ActionHandlers locType, ActionHandlers locType2)
		{
			int rowAdd = 0;
			int colAdd = 0;

			switch(locType)
			{
				case ActionHandlers.SWButton:
					colAdd = -1;
					break;
				case ActionHandlers.NullRoleId:
					colAdd = 1;
					break;
				case ActionHandlers.OnSuccess:
					rowAdd = -1;
					break;
				case ActionHandlers.KnownTypeTable:
					rowAdd = 1;
					break;
			}

			if(row + rowAdd >= 1 && row + rowAdd <= FlxConsts.Max_Rows + 1 &&
				col + colAdd >= 1 && col + colAdd <= FlxConsts.Max_Columns + 1)
				return GetStringToken(Split2(row + rowAdd, col + colAdd, solidRange), locType2).Style == TFlxBorderStyle.Double;
			return false;
		}

		/// <summary>
		/// For a double line, separates the two stroke ends when only one of the two perpendicular
		/// borders is double. If only this cell's side is double, both ends are based on lo and the
		/// lo stroke ends two line offsets shorter; the mirror case is based on hi.
		/// </summary>
		private void ToFullPath(TFlxBorders otb, TFlxBorders ltb2, ActionHandlers type, ref double lo, ref double hi)
		{
			bool od = GetStringToken(otb, type).Style == TFlxBorderStyle.Double;
			bool ld = ltb2 != null && GetStringToken(ltb2, type).Style == TFlxBorderStyle.Double;

			if (od && !ld)
			{
				double width = 2 * LineOffset;
				hi = lo;
				lo -= width;
			}
			else if (ld && !od)
			{
				double width = 2 * LineOffset;
				lo = hi;
				hi -= width;
			}
		}

		/// <summary>
		/// Pulls a double line end back by DoubleLineOffset when the cell has a double diagonal in
		/// diagType's direction, or in both directions. Inside a merge only the cell at the
		/// matching corner counts, and locations other than the four expected throw ErrInternal.
		/// </summary>
		private void AsReadCommand(int row, int col, TFlxBorders ltb, TFlxDiagonalBorder diagType, ActionHandlers vertLoc, ActionHandlers horzLoc, ref double y1)
		{
			if (ltb == null) return;
			if (ltb.DiagonalStyle != TFlxDiagonalBorder.Both && ltb.DiagonalStyle != diagType) return;
			if (ltb.Diagonal.Style != TFlxBorderStyle.Double) return;

			TXlsCellRange r = null;
			bool isMerged = false;
			if (row <= FlxConsts.Max_Rows + 1 && col <= FlxConsts.Max_Columns + 1)
				r = GetEndPoint(row, col, out isMerged);

			if (r != null && isMerged)
			{
				switch (horzLoc)
				{
					case ActionHandlers.SWButton:
						if (col != r.Left) return;
						break;
					case ActionHandlers.NullRoleId:
						if (col != r.Right) return;
						break;
					default:
						FlxMessages.ThrowException(FlxErr.ErrInternal);
						break;
				}

				switch (vertLoc)
				{
					case ActionHandlers.OnSuccess:
						if (row != r.Top) return;
						break;
					case ActionHandlers.KnownTypeTable:
						if (row != r.Bottom) return;
						break;
					default:
						FlxMessages.ThrowException(FlxErr.ErrInternal);
						break;
				}
			}

			y1 -= DoubleLineOffset;

		}

		/// <summary>
		/// Draws one straight border run from (x1, y1) to (x2, y2), horizontal or vertical, with
		/// its ends adjusted so corners meet. Double style draws two parallel strokes LineOffset
		/// either side of the line, each end tuned separately; other styles draw one line extended
		/// by the mid values. Both callers pass dir −1, and x values are mirrored on right-to-left
		/// sheets.
		/// </summary>
		private void GetAutoView(int row1, int col1, int row2, int col2, int dir, TXlsCellRange solidRange, ActionHandlers locType, TUIPen pen, TUIColor color, TFlxBorderStyle style, double x1, double y1, double x2, double y2, bool horizontal, bool startIsDouble, bool endIsDouble, double mirror)
		{
			this.SerializeStack(pen, color, style);

			if (horizontal)
			{
				TFlxBorders etb, etb2, stb, stb2;
				double eLo, eHi, eMid, sLo, sHi, sMid;
				Route0(row2, col2, dir, 0, solidRange, ActionHandlers.NullRoleId, locType, style, endIsDouble, out etb, out eLo, out etb2, out eHi, out eMid);
				Route0(row1, col1, dir, 0, solidRange, ActionHandlers.SWButton, locType, style, startIsDouble, out stb, out sLo, out stb2, out sHi, out sMid);
				if (style == TFlxBorderStyle.Double)
				{
					ToFullPath(stb, stb2, ActionHandlers.SWButton, ref sLo, ref sHi);
					ToFullPath(etb, etb2, ActionHandlers.NullRoleId, ref eLo, ref eHi);
					AsReadCommand(row2, col1, stb, TFlxDiagonalBorder.DiagDown, ActionHandlers.OnSuccess, ActionHandlers.SWButton, ref sLo);
					AsReadCommand(row2, col2, etb, TFlxDiagonalBorder.DiagUp, ActionHandlers.OnSuccess, ActionHandlers.NullRoleId, ref eLo);
					AsReadCommand(row2 - 1, col1, stb2, TFlxDiagonalBorder.DiagUp, ActionHandlers.KnownTypeTable, ActionHandlers.SWButton, ref sHi);
					AsReadCommand(row2 - 1, col2, etb2, TFlxDiagonalBorder.DiagDown, ActionHandlers.KnownTypeTable, ActionHandlers.NullRoleId, ref eHi);

					canvas.AnalyzeMethod(pen, Closed(x1 - sHi, mirror), y1 + dir * LineOffset, Closed(x2 + eHi, mirror), y2 + dir * LineOffset);
					canvas.AnalyzeMethod(pen, Closed(x1 - sLo, mirror), y1 - dir * LineOffset, Closed(x2 + eLo, mirror), y2 - dir * LineOffset);
					return;
				}

				canvas.AnalyzeMethod(pen, Closed(x1 - sMid, mirror), y1, Closed(x2 + eMid, mirror), y2);
				return;
			}

			TFlxBorders btb, btb2, ttb, ttb2;
			double bLo, bHi, bMid, tLo, tHi, tMid;
			Route0(row2, col2, 0, dir, solidRange, ActionHandlers.KnownTypeTable, locType, style, endIsDouble, out btb, out bLo, out btb2, out bHi, out bMid);
			Route0(row1, col1, 0, dir, solidRange, ActionHandlers.OnSuccess, locType, style, startIsDouble, out ttb, out tLo, out ttb2, out tHi, out tMid);
			if (style == TFlxBorderStyle.Double)
			{
				ToFullPath(ttb, ttb2, ActionHandlers.OnSuccess, ref tLo, ref tHi);
				ToFullPath(btb, btb2, ActionHandlers.KnownTypeTable, ref bLo, ref bHi);
				AsReadCommand(row1, col2, ttb, TFlxDiagonalBorder.DiagDown, ActionHandlers.OnSuccess, ActionHandlers.SWButton, ref tLo);
				AsReadCommand(row2, col2, btb, TFlxDiagonalBorder.DiagUp, ActionHandlers.KnownTypeTable, ActionHandlers.SWButton, ref bLo);
				AsReadCommand(row1, col2 - 1, ttb2, TFlxDiagonalBorder.DiagUp, ActionHandlers.OnSuccess, ActionHandlers.NullRoleId, ref tHi);
				AsReadCommand(row2, col2 - 1, btb2, TFlxDiagonalBorder.DiagDown, ActionHandlers.KnownTypeTable, ActionHandlers.NullRoleId, ref bHi);

				canvas.AnalyzeMethod(pen, Closed(x1 - dir * LineOffset, mirror), y1 - tLo, Closed(x2 - dir * LineOffset, mirror), y2 + bLo);
				canvas.AnalyzeMethod(pen, Closed(x1 + dir * LineOffset, mirror), y1 - tHi, Closed(x2 + dir * LineOffset, mirror), y2 + bHi);
				return;
			}

			canvas.AnalyzeMethod(pen, Closed(x1, mirror), y1 - tMid, Closed(x2, mirror), y2 + bMid);
		}

		/// <summary>
		/// Inset amounts for the ends of a double diagonal: a LineOffset wherever the border at
		/// that corner is double (top or bottom depending on direction, and left or right).
		/// </summary>
		private void ToMongoCommit(TXlsCellRange solidRange, int row1, int col1, int row2, int col2, bool isUp, out double xu, out double xd, out double yu, out double yd)
		{
			TFlxBorders tfbdg = Split2(row1, col1, solidRange);
			TFlxBorders tfbgd = Split2(row2, col2, solidRange);

			xu = 0;
			xd = 0;
			yu = 0;
			yd = 0;

			if(tfbdg != null)
			{
				if(isUp)
				{
					if(tfbdg.Bottom.Style == TFlxBorderStyle.Double) yu = LineOffset;
				}
				else
				{
					if(tfbdg.Top.Style == TFlxBorderStyle.Double) yu = LineOffset;
				}

				if(tfbdg.Left.Style == TFlxBorderStyle.Double) xu = LineOffset;
			}

			if(tfbgd != null)
			{
				if(isUp)
				{
					if(tfbgd.Top.Style == TFlxBorderStyle.Double) yd = LineOffset;
				}
				else
				{
					if(tfbgd.Bottom.Style == TFlxBorderStyle.Double) yd = LineOffset;
				}

				if(tfbgd.Right.Style == TFlxBorderStyle.Double) xd = LineOffset;
			}
		}

		/// <summary>
		/// Draws a double diagonal as two strokes DoubleLineOffset apart, inset by ToMongoCommit.
		/// With both diagonals, the strokes are drawn as four polylines that bend at points offset
		/// by w and hw around the center. Example: a square cell has slope 1, so w and hw both
		/// equal d; a zero-width cell leaves slope 0 and no offsets.
		/// </summary>
		private void ParseWith(TUIPen pen, TFlxBorders btb, double x1, double y1, double x2, double y2, TXlsCellRange solidRange, TXlsCellRange otherRange)
		{
			double d = DoubleLineOffset;
			double xu, xd, yu, yd;

			switch (btb.DiagonalStyle)
			{
				case TFlxDiagonalBorder.DiagDown:
					ToMongoCommit(solidRange, otherRange.Top, otherRange.Left, otherRange.Bottom, otherRange.Right, false, out xu, out xd, out yu, out yd);
					canvas.AnalyzeMethod(pen, x1 + d + xu, y1 + yu, x2 - xd, y2 - d - yd); //top left to bottom right
					canvas.AnalyzeMethod(pen, x1 + xu, y1 + d + yu, x2 - d - xd, y2 - yd); //top left to bottom right
					return;

				case TFlxDiagonalBorder.Both:
					ToMongoCommit(solidRange, otherRange.Top, otherRange.Left, otherRange.Bottom, otherRange.Right, false, out xu, out xd, out yu, out yd);
					TPointF downStart1 = new TPointF(x1 + d + xu, y1 + yu);
					TPointF downEnd1 = new TPointF(x2 - xd, y2 - d - yd);
					TPointF downStart2 = new TPointF(x1 + xu, y1 + d + yu);
					TPointF downEnd2 = new TPointF(x2 - d - xd, y2 - yd);

					ToMongoCommit(solidRange, otherRange.Bottom, otherRange.Left, otherRange.Top, otherRange.Right, true, out xu, out xd, out yu, out yd);
					TPointF upStart1 = new TPointF(x1 + d + xu, y2 - yu);
					TPointF upEnd1 = new TPointF(x2 - xd, y1 + d + yd);
					TPointF upStart2 = new TPointF(x1 + xu, y2 - d - yu);
					TPointF upEnd2 = new TPointF(x2 - d - xd, y1 + yd);

					//Cut point
					TPointF c = new TPointF((x1 + x2) / 2, (y1 + y2) / 2);

					double w = 0.0;
					double hw = 0.0;
					double slope = 0.0;
					if (x2 - x1 > 0)
					{
						slope = (y2 - y1) / (x2 - x1);
					}
					if (slope != 0)
					{
						w = d * (1 + 1 / slope) / 2;
						hw = d * (1 + slope) / 2;
					}

					canvas.WithHeaders(pen, new TPointF[] {downStart1, new TPointF(c.X, c.Y - hw), upEnd2});
					canvas.WithHeaders(pen, new TPointF[] {downStart2, new TPointF(c.X - w, c.Y), upStart2});
					canvas.WithHeaders(pen, new TPointF[] {upStart1, new TPointF(c.X, c.Y + hw), downEnd2});
					canvas.WithHeaders(pen, new TPointF[] {downEnd1, new TPointF(c.X + w, c.Y), upEnd1});
					return;

				case TFlxDiagonalBorder.DiagUp:
					ToMongoCommit(solidRange, otherRange.Bottom, otherRange.Left, otherRange.Top, otherRange.Right, true, out xu, out xd, out yu, out yd);
					canvas.AnalyzeMethod(pen, x1 + d + xu, y2 - yu, x2 - xd, y1 + d + yd); //bottom left to top right
					canvas.AnalyzeMethod(pen, x1 + xu, y2 - d - yu, x2 - d - xd, y1 + yd); //bottom left to top right
					return;
			}
		}

		/// <summary>
		/// Draws the diagonal borders of an area once, from its top-left cell, across the whole
		/// merged area in otherRange. Single styles draw one or two lines; double styles go through
		/// ParseWith.
		/// </summary>
		private void VisitSource(TUIPen pen, TFlxBorders btb, double x, double y1, int row, int col, TXlsCellRange solidRange, TXlsCellRange otherRange)
		{
			if (btb == null || btb.DiagonalStyle == TFlxDiagonalBorder.None) return;

			if (row != otherRange.Top || col != otherRange.Left) return;

			double x2 = x + ReadImageFrom(otherRange.Left, otherRange.Right + 1);
			double y2 = y1 + GetStreamCount(otherRange.Top, otherRange.Bottom + 1);

			this.SerializeStack(pen, OnInlineInt32(btb.Diagonal.Color), btb.Diagonal.Style);

			if (btb.Diagonal.Style != TFlxBorderStyle.Double)
			{
				switch (btb.DiagonalStyle)
				{
					case TFlxDiagonalBorder.DiagDown:
						canvas.AnalyzeMethod(pen, x, y1, x2, y2); //top left to bottom right
						return;
					case TFlxDiagonalBorder.Both:
						canvas.AnalyzeMethod(pen, x, y1, x2, y2);
						canvas.AnalyzeMethod(pen, x, y2, x2, y1);
						return;
					case TFlxDiagonalBorder.DiagUp:
						canvas.AnalyzeMethod(pen, x, y2, x2, y1); //bottom left to top right
						return;
				}

				return;
			}
			ParseWith(pen, btb, x, y1, x2, y2, solidRange, otherRange);
		}

		/// <summary>
		/// Decides, at the junction at this cell's top-left corner, whether the horizontal run must
		/// break there. gfr holds the row above's values for this column, whose left border is the
		/// vertical line above the junction; gfr2 holds the left cell's values from this row, whose
		/// top border is the line left of the junction. A double vertical line or double diagonal
		/// always breaks. Otherwise delayed is set when a vertical line outranks the horizontal
		/// line on the left (yr true) or on the right (yr false).
		/// </summary>
		private static bool IDString(TFlxBorders tfb, ref GreenFoo gfr, ref GreenFoo gfr2, bool yr, ref bool diagUp, out bool delayed)
		{
			delayed = false;
			bool diagUpOld = diagUp;
			diagUp = tfb.DiagonalStyle != TFlxDiagonalBorder.None && tfb.DiagonalStyle != TFlxDiagonalBorder.DiagDown && tfb.Diagonal.Style == TFlxBorderStyle.Double;
			if (diagUpOld) return true;

			if (tfb.Left.Style == TFlxBorderStyle.Double) return true;

			if (gfr.PrivateCache == TFlxBorderStyle.Double) return true;

			if (tfb.DiagonalStyle != TFlxDiagonalBorder.None && tfb.DiagonalStyle != TFlxDiagonalBorder.DiagUp && tfb.Diagonal.Style == TFlxBorderStyle.Double) return true;

			int bts = yr ? ConvertType(gfr2.ExtraMetadata) : ConvertType(tfb.Top.Style);
			delayed = ConvertType(tfb.Left.Style) > bts || ConvertType(gfr.PrivateCache) > bts;
			return delayed;
		}

		/// <summary>
		/// Vertical counterpart of IDString at the cell's top-left junction. A double horizontal
		/// line or double diagonal breaks the run, and extension is set when a horizontal line
		/// outranks the vertical line above (yr true) or below (yr false).
		/// </summary>
		private static bool GetRowType(TFlxBorders tfb, ref GreenFoo gfr, ref GreenFoo gfr2, bool yr, ref bool diagUp, out bool extension)
		{
			extension = false;
			bool diagUpOld = diagUp;
			diagUp = tfb.DiagonalStyle != TFlxDiagonalBorder.None && tfb.DiagonalStyle != TFlxDiagonalBorder.DiagDown && tfb.Diagonal.Style == TFlxBorderStyle.Double;
			if (diagUpOld) return true;

			if (tfb.Top.Style == TFlxBorderStyle.Double) return true;

			if (gfr2.ExtraMetadata == TFlxBorderStyle.Double) return true;

			if (tfb.DiagonalStyle != TFlxDiagonalBorder.None && tfb.DiagonalStyle != TFlxDiagonalBorder.DiagUp && tfb.Diagonal.Style == TFlxBorderStyle.Double) return true;

			int bts = yr ? ConvertType(gfr.PrivateCache) : ConvertType(tfb.Left.Style);
			extension = ConvertType(tfb.Top.Style) > bts || ConvertType(gfr2.ExtraMetadata) > bts;
			return extension;
		}

		/// <summary>
		/// Draws all borders and grid lines of range, horizontal ones first, and returns the height
		/// and width of the drawn grid measured from rect's top-left corner.
		/// </summary>
		internal void CheckBadFlags(TXlsCellRange range, TUIRectangle rect, FooViewModel spanned, out double hHeadings, out double wHeadings, bool extendGrid)
		{
			using (TUIPen pen = TUIPen.Create(Colors.Black))
			{
				DrawHorizontalBorders(range, rect, pen, extendGrid);

				double maxY, maxX;
				DrawVerticalBorders(range, rect, rect.Right, pen, spanned, extendGrid, out maxY, out maxX);
				hHeadings = maxY - rect.Top;
				wHeadings = maxX - rect.Left;
			}
		}

		/// <summary>
		/// Walks every row boundary from range.Top to range.Bottom + 1 and, along each, every
		/// column plus one extra to flush the last run. Consecutive cells with the same color and
		/// style join into one segment; a change of color or style, a junction that needs a break,
		/// or an invisible edge ends it. Diagonals are drawn in this pass too.
		/// </summary>
		private void DrawHorizontalBorders(TXlsCellRange range, TUIRectangle rect, TUIPen pen, bool extendGrid)
		{
			int row = range.Top;
			int col = 0;
			double y = rect.Top;
			double x = rect.Left;
			// Indexed by column − range.Left. cache has one more slot, so its index 0 stands for
			// the column before the range.
			bool[] prevFilled = new bool[range.ColCount + 1];
			GreenFoo[] cache = new GreenFoo[range.ColCount + 1];

			for (; row <= range.Bottom + 1; row++)
			{
				col = range.Left;
				x = rect.Left;

				double lineStart = x;
				int lineStartCol = col;
				bool startIsDouble = false;

				TUIColor lineColor = Colors.White;
				TFlxBorderStyle lineStyle = TFlxBorderStyle.None;
				bool drawing = false;
				int maxCol = Math.Min(range.Right, FlxConsts.Max_Columns + 1);

				bool diagUp = false;
				for (; col <= maxCol + 1; col++)
				{
					TXlsCellRange merged = null;
					bool isMergedCell;
					if (row <= FlxConsts.Max_Rows + 1 && col <= FlxConsts.Max_Columns + 1) merged = GetEndPoint(row, col, out isMergedCell);
					TUIColor color = gridLinesColor;
					TFlxBorderStyle style = TFlxBorderStyle.Hair;
					bool visible = false;
					bool isDouble = false;
					bool endIsDouble = false;
					TFlxBorders borders = null;
					GreenFoo prev = default(GreenFoo);
					if (col <= maxCol)
					{
						bool filled;
						TFlxBorders cellBorders = Disconnect(row, col, true, range, out filled);
						borders = cellBorders;

						int cacheCol = col - range.Left + 1;
						prev = cache[cacheCol];
						cache[cacheCol].PrivateCache = cellBorders.Left.Style;
						cache[cacheCol].ExtraMetadata = cellBorders.Top.Style;

						VisitSource(pen, cellBorders, x, y, row, col, range, merged);
						isDouble = IDString(cellBorders, ref prev, ref cache[cacheCol - 1], true, ref diagUp, out endIsDouble);

						bool allowGrid = printGridLines;
						// No grid line is drawn along a filled cell, whether it is below this
						// boundary or above it; prevFilled holds the previous row's value.
						if (filled || prevFilled[col - range.Left])
						{
							allowGrid = false;
						}
						prevFilled[col - range.Left] = filled;
						int lastRow = extendGrid ? range.Bottom + 1 : range.Bottom;
						// Grid lines appear only between rows of the range: the top edge is never
						// a grid line, and the bottom edge is one only with extendGrid. Explicit
						// borders are always visible.
						visible = allowGrid && row > range.Top && row <= lastRow;
						style = cellBorders.Top.Style;
						if (style != TFlxBorderStyle.None)
						{
							color = OnInlineInt32(cellBorders.Top.Color);
							visible = true;
						}
					}
					else
					{
						visible = false;
					}

					// Boundaries inside a merged range are never drawn.
					if (merged != null && merged.Top < row) visible = false;

					// A junction that needs a break ends the segment even when color and style
					// match.
					bool changed = color != lineColor || style != lineStyle || isDouble;

					if (drawing && (!visible || changed))
					{
						GetAutoView(row, lineStartCol, row, col - 1, -1, range, ActionHandlers.OnSuccess, pen, lineColor, lineStyle, lineStart, y, x, y, true, startIsDouble, endIsDouble, rect.Left + rect.Right);
					}

					if (visible && (!drawing || changed))
					{
						lineStart = x;
						lineStartCol = col;
						bool ddw = false;
						if (borders != null)
						{
							// Works out whether the new segment's start touches a stronger or
							// double vertical line.
							IDString(borders, ref prev, ref cache[col - range.Left + 1 - 1], false, ref ddw, out startIsDouble);
						}
					}

					drawing = visible;
					lineColor = color;
					lineStyle = style;
					if (col <= range.Right) x += PrintCharacter(col);
				}

				if (row <= range.Bottom) y += FillList(row);
			}
		}

		/// <summary>
		/// Column counterpart of DrawHorizontalBorders: it walks the column boundaries and, along
		/// each, the rows plus one extra, drawing left borders and vertical grid lines. The final x
		/// and y are the grid's right and bottom edges.
		/// </summary>
		private void DrawVerticalBorders(TXlsCellRange range, TUIRectangle rect, double right, TUIPen pen, FooViewModel spanned, bool extendGrid, out double y, out double x)
		{
			int col = range.Left;
			int row = 0;
			x = rect.Left;
			y = rect.Top;
			bool[] prevFilled = new bool[range.RowCount + 1];
			GreenFoo[] cache = new GreenFoo[range.RowCount + 1];

			for (; col <= range.Right + 1; col++)
			{
				row = range.Top;
				y = rect.Top;

				double lineStart = y;
				int lineStartRow = row;
				bool startIsDouble = false;

				TUIColor lineColor = Colors.White;
				TFlxBorderStyle lineStyle = TFlxBorderStyle.None;
				bool drawing = false;
				int maxRow = Math.Min(range.Bottom, FlxConsts.Max_Rows + 1);

				bool diagUp = false;
				for (; row <= maxRow + 1; row++)
				{
					TXlsCellRange merged = null;
					bool isMergedCell;
					if (col <= FlxConsts.Max_Columns + 1 && row <= FlxConsts.Max_Rows + 1) merged = GetEndPoint(row, col, out isMergedCell);
					TUIColor color = gridLinesColor;
					TFlxBorderStyle style = TFlxBorderStyle.Hair;
					bool visible = false;
					bool isDouble = false;
					bool endIsDouble = false;
					TFlxBorders borders = null;
					GreenFoo prev = default(GreenFoo);
					if (row <= maxRow)
					{
						bool filled;
						TFlxBorders cellBorders = Disconnect(row, col, true, range, out filled);
						borders = cellBorders;

						int cacheRow = row - range.Top + 1;
						prev = cache[cacheRow];
						cache[cacheRow].PrivateCache = cellBorders.Left.Style;
						cache[cacheRow].ExtraMetadata = cellBorders.Top.Style;

						isDouble = GetRowType(cellBorders, ref cache[cacheRow - 1], ref prev, true, ref diagUp, out endIsDouble);

						bool allowGrid = printGridLines;
						if (filled || prevFilled[row - range.Top])
						{
							allowGrid = false;
						}
						prevFilled[row - range.Top] = filled;
						int lastCol = extendGrid ? range.Right + 1 : range.Right;
						visible = allowGrid && col > range.Left && col <= lastCol;
						style = cellBorders.Left.Style;
						if (style != TFlxBorderStyle.None)
						{
							color = OnInlineInt32(cellBorders.Left.Color);
							visible = true;
						}

						// Any line at an edge that overflowing text crossed (recorded in spanned
						// as the cell to its left) is hidden, including an explicit left border.
						if (col > 1 && visible && spanned.ContainsKey(AdoAdapter.DoResolveName(row, col - 1))) visible = false;
					}
					else
					{
						visible = false;
					}

					// Vertical edges inside a merged range are never drawn.
					if (merged != null && merged.Left < col) visible = false;

					bool changed = color != lineColor || style != lineStyle || isDouble;

					if (drawing && (!visible || changed))
					{
						GetAutoView(lineStartRow, col, row - 1, col, -1, range, ActionHandlers.SWButton, pen, lineColor, lineStyle, x, lineStart, x, y, false, startIsDouble, endIsDouble, rect.Left + rect.Right);
					}

					if (visible && (!drawing || changed))
					{
						lineStart = y;
						lineStartRow = row;
						bool ddw = false;
						if (borders != null)
						{
							GetRowType(borders, ref cache[row - range.Top + 1 - 1], ref prev, false, ref ddw, out startIsDouble);
						}
					}

					drawing = visible;
					lineColor = color;
					lineStyle = style;
					if (row <= range.Bottom) y += FillList(row);
				}

				if (col <= range.Right) x += PrintCharacter(col);
			}
		}

		#endregion

		#region Headers and Footers

		/// <summary>
		/// Draws the image of one header or footer section at the end of the current line. Size
		/// comes from the anchor in pixels at 96 per inch, converted to points and scaled; example:
		/// 96 pixels at scale 1 is 72 points. The image's bottom sits at y, width grows by the
		/// image width, and height rises to at least the image height. A FileNotFoundException is
		/// only traced.
		/// </summary>
		public static void SerializeId(ExcelFile workbook, ScaleFactor target, THeaderAndFooterKind kind, THeaderAndFooterPos pos, bool draw, double x, double y, ref double width, ref double height, double scale)
		{
			try
			{
				THeaderOrFooterImageProperties hfip = workbook.GetHeaderOrFooterImageProperties(kind, pos);
				if (hfip == null || hfip.Anchor == null) return;

				double imgWidth = hfip.Anchor.Width / (double)96 * POINT * scale;
				double imgHeight = hfip.Anchor.Height / (double)96 * POINT * scale;

				TUIRectangle imgRect = new TUIRectangle(x + width, y - imgHeight, imgWidth, imgHeight);
				width += imgWidth;

				if (imgHeight > height) height = imgHeight;
				TXlsImgType im = TXlsImgType.Unknown;
				// The image bytes are read even when only measuring; they are drawn only when draw
				// is true.
				using (MemoryStream ms = new MemoryStream())
				{
					workbook.GetHeaderOrFooterImage(kind, pos, ref im, ms);
					if (ms != null && draw)
						SeatAssignment.EnumMethods(target, hfip.CropArea, hfip.TransparentColor, hfip.Brightness, hfip.Contrast, hfip.Gamma, TUIColor.Empty, hfip.BiLevel, hfip.Grayscale, imgRect, ms, false, false);
				}
			}
			catch (FileNotFoundException e)
			{
				if (FlexCelTrace.LineCount)
					FlexCelTrace.TextInput(new TRenderErrorDrawingImageError(e.Message));
			}

		}

		/// <summary>
		/// Measures or draws one header or footer section. With draw false it recreates the three
		/// line arrays and records each line's width, height and largest descent. With draw true it
		/// aligns each line from those values (right: x1 − width, center: x1 − width ÷ 2) and
		/// paints it run by run. Text is split at '&amp;' codes and line breaks; the codes toggle
		/// styles, change the font, size or color, insert images, or queue field text that is
		/// prefixed to the next run.
		/// </summary>
		private void RollbackTo(THeaderAndFooterKind kind, THeaderAndFooterPos pos, int selectedPage, int totalPages, string hf, bool draw, double x1, double y1, ref double[] lineWidths, ref double[] lineHeights, ref double[] lineDescents, THFlxAlignment al, double scale)
		{
			DateTime dNow = DateTime.Now;
			TFlxFont fnt = xls.GetDefaultFont;
			string fontname = fnt.Name;

			TUITextDecoration dec = ExcelFont.ConvertTextDecoration(fnt);
			TUIFont uifnt = measurer.ArrayFields(fnt, scale);
			TUIColor col = Colors.Black;

			// The trailing '&' makes the last run end at a code marker, so it is measured and
			// drawn like the others.
			string s = hf + "&";
			string sp = string.Empty;

			int i = 0;
			bool underline = false;
			bool doubleUnderline = false;
			bool subscript = false;
			bool superscript = false;
			bool italic = false;
			bool bold = false;
			bool strike = false;
			if (!draw)
			{
				lineWidths = new double[10];
				lineHeights = new double[10];
				lineDescents = new double[10];
			}

			double lineTop = 0;
			double lineLen = 0;
			double lineHeight = 0;
			int skip = 0;
			int lineCol = 0;
			do
			{
				double x = x1;
				if (al == THFlxAlignment.right)
				{
					x = x1 - lineWidths[lineCol];
				}
				else if (al == THFlxAlignment.center)
				{
					x = x1 - lineWidths[lineCol] / (double)2;
				}

				// After "&&", skip starts the search one character later, so the second '&' stays
				// in the next run as literal text.
				int next = s.IndexOfAny(new char[] { '&', '\n' }, i + skip);
				if (next < 0) return;
				skip = 0;

				CV_PMFR32_NVMA pStr = new CV_PMFR32_NVMA(new TRichString(sp + s.Substring(i, next - i), new TRTFRun[0], xls), TFlxReadingOrder.Context);

				double endText = 0;
				TUIFont hfont = uifnt;
				if (superscript || subscript)
				{
					TFlxFont headerFont = (TFlxFont)fnt.Clone();
					// Subscript and superscript runs use a font two thirds the size; example: 220
					// twentieths (11 points) becomes 147.
					headerFont.Size20 = (int)Math.Round(headerFont.Size20 / 1.5);
					hfont = measurer.ArrayFields(headerFont, scale);
				}
				TUISize sz = CreateEvent(hfont, pStr, out endText);

				if (lineDescents[lineCol] < endText) lineDescents[lineCol] = endText;

				if (draw)
				{
					double offset = 0;
					if (subscript)
					{
						offset = canvas.GetNextFolding(CV_PMFR32_NVMA.StopOnEof, hfont, null).Height / 2.5;
					}
					if (superscript)
					{
						offset = -canvas.GetNextFolding(CV_PMFR32_NVMA.StopOnEof, hfont, null).Height / 1.5;
					}
					// A run whose descent is smaller than the line's largest is moved by the
					// difference.
					double descentDiff = lineDescents[lineCol] - endText;
					double textX = x + canvas.AtomHat1(lineLen, pStr.WriteAclRoles());
					ButtonMixin.SizeRequest(xls, canvas, measurer, scale, hfont, dec, col, textX, lineWidths[lineCol], y1 + lineTop - descentDiff, offset, ButtonMixin.RunEmbedded(pStr, TotalBytesSent, HasWidget, hfont, dec, col, 1 / scale), 0, 0, null, 1.0);
				}
				sp = string.Empty;
				lineLen += sz.Width;
				if (!draw)
				{
					lineWidths[lineCol] = lineLen;
				}
				if (sz.Height > lineHeight) lineHeight = sz.Height;
				if (!draw)
				{
					lineHeights[lineCol] = lineHeight;
				}
				i = next + 1;
				if (s[i - 1] == '\n')
				{
					// lineTop advances by the next line's height times the line spacing. In the
					// measuring pass that height is still 0, but lineTop is only used when
					// drawing.
					if (lineCol + 1 < lineHeights.Length)
						lineTop += lineHeights[lineCol + 1] * HasWidget.Linespacing;
					lineLen = 0;
					lineHeight = 0;
					lineCol++;
					// The line arrays grow by 10 entries whenever a section has more lines than
					// they hold.
					if (lineCol >= lineWidths.Length)
					{
						double[] ax2 = new double[lineWidths.Length + 10];
						Array.Copy(lineWidths, 0, ax2, 0, lineWidths.Length);
						lineWidths = ax2;
						ax2 = new double[lineHeights.Length + 10];
						Array.Copy(lineHeights, 0, ax2, 0, lineHeights.Length);
						lineHeights = ax2;
						ax2 = new double[lineDescents.Length + 10];
						Array.Copy(lineDescents, 0, ax2, 0, lineDescents.Length);
						lineDescents = ax2;
					}
				}

				else if (i < s.Length)
				{
					#region &

					if (s[i] == 'U')
					{
						if (underline)
						{
							fnt.Underline = TFlxUnderline.None;
							dec = dec.WithUnderline(TUIUnderline.None);
						}
						else
						{
							fnt.Underline = TFlxUnderline.Single;
							dec = dec.WithUnderline(TUIUnderline.Single);
						}
						doubleUnderline = false;
						underline = !underline;
						i++;
					}

					else if (s[i] == 'E')
					{
						if (doubleUnderline && !underline)
						{
							fnt.Underline = TFlxUnderline.None;
							dec = dec.WithUnderline(TUIUnderline.None);
						}
						else
						{
							fnt.Underline = TFlxUnderline.Double;
							dec = dec.WithUnderline(TUIUnderline.Double);
						}

						underline = false;
						doubleUnderline = !doubleUnderline;
						i++;
					}

					else if (s[i] == 'S')
					{
						if (strike)
						{
							fnt.Style &= ~TFlxFontStyles.StrikeOut;
							dec = dec.WithStrikeout(TUIStrikeout.None);
						}
						else
						{
							fnt.Style |= TFlxFontStyles.StrikeOut;
							dec = dec.WithStrikeout(TUIStrikeout.Single);
						}
						strike = !strike;
						i++;
					}

					else if ((s[i] == 'B') || (s[i] == 'b'))
					{
						if (bold)
						{
							fnt.Style &= ~TFlxFontStyles.Bold;
						}
						else fnt.Style |= TFlxFontStyles.Bold;
						uifnt = measurer.ArrayFields(fnt, scale);
						bold = !bold;
						i++;
					}

					else if ((s[i] == 'I') || (s[i] == 'i'))
					{
						if (italic)
						{
							fnt.Style &= ~TFlxFontStyles.Italic;
						}
						else
							fnt.Style |= TFlxFontStyles.Italic;
						uifnt = measurer.ArrayFields(fnt, scale);
						italic = !italic;
						i++;
					}

					else if (s[i] == 'Y') //Subscript
					{
						subscript = !subscript;
						superscript = false;
						i++;
					}

					else if (s[i] == 'X') //Superscript
					{
						superscript = !superscript;
						subscript = false;
						i++;
					}


					else if (s[i] == 'G')
					{
						SerializeId(this.xls, canvas, kind, pos, draw, x, y1 + lineTop, ref lineLen, ref lineHeight, scale);
						if (!draw)
						{
							lineWidths[lineCol] = lineLen;
							lineHeights[lineCol] = lineHeight;
						}
						i++;
					}

					else if (s[i] == '\"')
					{
						i++;
						next = s.IndexOf('\"', i);
						if (next >= 0)
						{
							string fname = string.Empty;
							string fstyle = string.Empty;
							int com = s.IndexOf(',', i, next - i);
							if (com >= 0)
							{
								fname = s.Substring(i, com - i);
								fstyle = s.Substring(com + 1, next - com - 1);
								// A font name of "-" keeps the default font's name.
								if (fname != null && fname.Trim() == "-") fname = fontname;
							}
							else
								fname = s.Substring(i, next - i);

							// Only the style part decides bold and italic, so a quoted font with
							// no style turns both off.
							if (fstyle.IndexOf("Bold", StringComparison.Ordinal) >= 0)
							{
								bold = true;
								fnt.Style |= TFlxFontStyles.Bold;
							}
							else
							{
								fnt.Style &= ~TFlxFontStyles.Bold;
								bold = false;
							}

							if (fstyle.IndexOf("Italic", StringComparison.Ordinal) >= 0)
							{
								fnt.Style |= TFlxFontStyles.Italic;
								italic = true;
							}
							else
							{
								fnt.Style &= ~TFlxFontStyles.Italic;
								italic = false;
							}

							fnt.Name = fname;
							uifnt = measurer.ArrayFields(fnt, scale);

							i = next + 1;
						}
					}

					else if ((s[i] >= '0') && (s[i] <= '9'))
					{
						int size = 0;
						do
						{
							// Example: "&14" sets Size20 to 280.
							size = size * 10 + s[i] - '0';
							i++;
						}
						while (i < s.Length && s[i] >= '0' && s[i] <= '9');

						fnt.Size20 = size * 20;
						uifnt = measurer.ArrayFields(fnt, scale);
					}

					else if (s[i] == 'K')
					{
						// CombineRights reads the color from the string and moves i past it.
						fnt.Color = THtmlColors.CombineRights(s, ref i);
						col = fnt.Color.ToColor(HasWidget);
					}

					else if (s[i] == '&')
					{
						skip = 1;
					}

					else if (s[i] == 'A')
					{
						i++;
						sp = HasWidget.SheetName;
					}

					else if (s[i] == 'D')
					{
						i++;
						sp = dNow.Date.ToShortDateString();
					}

					else if (s[i] == 'T')
					{
						i++;
						sp = dNow.ToShortTimeString();
					}

					else if (s[i] == 'P')
					{
						i++;
						// Example: with a first page number of 5, the first selected page prints
						// "5"; without a first page number, selectedPage is printed.
						sp = ((xls.PrintFirstPageNumber.HasValue ? xls.PrintFirstPageNumber.Value - 1 : 0) + selectedPage).ToString(CultureInfo.CurrentCulture);
					}

					else if (s[i] == 'N')
					{
						i++;
						sp = totalPages.ToString(CultureInfo.CurrentCulture);
					}

					else if (s[i] == 'F')
					{
						i++;
						sp = Path.GetFileName(xls.ActiveFileName);
					}

					else if (s[i] == 'Z')
					{
						i++;
						// The folder ends with a directory separator; with no file name it is
						// empty.
						sp = string.IsNullOrEmpty(xls.ActiveFileName) ? string.Empty : Path.GetDirectoryName(Path.GetFullPath(xls.ActiveFileName)) + Path.DirectorySeparatorChar;
					}
					else i++;
					#endregion
				}

			} while (i < s.Length);
		}

		/// <summary>
		/// Starting offset for a section's first line: headers use the first line's height, and
		/// footers use minus the sum of the heights of all lines after the first. Example: footer
		/// lines of 12, 10 and 10 points give −20. Empty or null arrays give 0.
		/// </summary>
		private static double Separator1(double[] heights, bool fromBottom)
		{
			if (heights == null || heights.Length == 0) return 0;

			if (fromBottom)
			{
				double result = 0;
				for (int i = 1; i < heights.Length; i++) result += heights[i];
				return -result;
			}

			return heights[0];
		}

		/// <summary>
		/// Draws the three strings FillPageHeaderOrFooter splits hf into, aligned left, center and
		/// right in that order; each is measured first and then drawn. pos is 0 for headers and 3
		/// for footers, and pos, pos + 1 and pos + 2 select the left, center and right image
		/// positions.
		/// </summary>
		protected void GetToolbar(THeaderAndFooterKind kind, int pos, TUIRectangle urlRect, double marginLeft, string hf, int selectedPage, int totalPages, double headerToUse, bool isFooter, double scale, double maxPageWidth)
		{
			string header = string.Empty;
			string center = string.Empty;
			string footer = string.Empty;

			xls.FillPageHeaderOrFooter(hf, ref header, ref center, ref footer);

			// The left section starts maxPageWidth inside the area and the right one ends
			// maxPageWidth inside it; both are shifted by the device's left margin.
			double hLeft = urlRect.Left + maxPageWidth - marginLeft;
			double[] newLength = null;
			double[] tlen = null;
			double[] maxH = null;

			RollbackTo(kind, (THeaderAndFooterPos)pos, selectedPage, totalPages, header, false, 0, 0, ref newLength, ref tlen, ref maxH, THFlxAlignment.left, scale);
			RollbackTo(kind, (THeaderAndFooterPos)pos, selectedPage, totalPages, header, true, hLeft, headerToUse + Separator1(tlen, isFooter), ref newLength, ref tlen, ref maxH, THFlxAlignment.left, scale);

			RollbackTo(kind, (THeaderAndFooterPos)(pos + 1), selectedPage, totalPages, center, false, 0, 0, ref newLength, ref tlen, ref maxH, THFlxAlignment.center, scale);
			RollbackTo(kind, (THeaderAndFooterPos)(pos + 1), selectedPage, totalPages, center, true, (urlRect.Right + urlRect.Left) / 2 - marginLeft, headerToUse + Separator1(tlen, isFooter), ref newLength, ref tlen, ref maxH, THFlxAlignment.center, scale);

			RollbackTo(kind, (THeaderAndFooterPos)(pos + 2), selectedPage, totalPages, footer, false, 0, 0, ref newLength, ref tlen, ref maxH, THFlxAlignment.right, scale);
			RollbackTo(kind, (THeaderAndFooterPos)(pos + 2), selectedPage, totalPages, footer, true, urlRect.Right - maxPageWidth - marginLeft, headerToUse + Separator1(tlen, isFooter), ref newLength, ref tlen, ref maxH, THFlxAlignment.right, scale);
		}

		/// <summary>
		/// Draws the page header and footer unless hidePrintObjects hides them. With AlignMargins
		/// the sections use the print area's horizontal extent; otherwise they use the paper's,
		/// with a 54-point inset. ScaleWithDoc applies the zoom. Headers start at the header margin
		/// below the paper top, and footers at the footer margin above its bottom. printClip is
		/// passed to CreateGlobal at the end, even if drawing throws.
		/// </summary>
		private void NextBehavior(TUIRectangle paperRect, int page, int totalPages, TUIRectangle printClip, TUIRectangle paperClip)
		{
			try
			{
				THeaderAndFooter header = xls.GetPageHeaderAndFooter();
				string h = header.GetHeader(page);
				string f = header.GetFooter(page);
				THeaderAndFooterKind kind = header.GetHeaderAndFooterKind(page);

				// Nothing is drawn when both header and footer are empty.
				if (f.Length == 0 && h.Length == 0) return;

				this.canvas.CreateGlobal(paperClip);

				double maxMarginLeft = this.physicalMargins.Left > 0 ? this.physicalMargins.Left / 100 * POINT : 0;
				double maxMarginTop = this.physicalMargins.Top > 0 ? this.physicalMargins.Top / 100 * POINT : 0;
				TUIRectangle bnds = paperRect;
				if (header.AlignMargins)
				{
					bnds.X = printClip.X;
					bnds.Width = printClip.Width;
				}

				double scale = header.ScaleWithDoc ? horMult : 1.0;
				double maxPageWidth = header.AlignMargins ? 0 : 54;
				if ((hidePrintObjects & THidePrintObjects.Headers) == 0)
				{
					canvas.TestEndObject(AnnotationSym.SpecialName, null);
					GetToolbar(kind, 0, bnds, maxMarginLeft, h, page, totalPages, paperRect.Top + printMargins.Header * POINT - maxMarginTop, false, scale, maxPageWidth);
					canvas.GetArgNames();
				}

				if ((hidePrintObjects & THidePrintObjects.Footers) == 0)
				{
					canvas.TestEndObject(AnnotationSym.TagSets, null);
					GetToolbar(kind, 3, bnds, maxMarginLeft, f, page, totalPages, paperRect.Top + paperRect.Height - printMargins.Footer * POINT - maxMarginTop, true, scale, maxPageWidth);
					canvas.GetArgNames();
				}
			}
			finally
			{
				this.canvas.CreateGlobal(printClip);
			}
		}

		#endregion

		#region Cell fills

		/// <summary>
		/// True when two cells' fills can be painted as one block: same pattern and same colors.
		/// Gradient fills join only when the second cell lies in the table holding the first and
		/// both gradients are equal.
		/// </summary>
		private bool GetPartition(int firstRow, int firstCol, int checkRow, int checkCol, TFlxFormat firstXf, TFlxFormat checkXf)
		{
			if (firstXf.FillPattern.Pattern == TFlxPatternStyle.Gradient)
			{
				TTableDefinition table = HasWidget.GetTableAtCell(HasWidget.ActiveSheet, firstRow, firstCol);
				return table != null && table.Range.Contains(checkRow, checkCol) && firstXf.FillPattern.Pattern == checkXf.FillPattern.Pattern && firstXf.FillPattern.Gradient.Equals(checkXf.FillPattern.Gradient);
			}

			return firstXf.FillPattern.Pattern == checkXf.FillPattern.Pattern && firstXf.FillPattern.BgColor == checkXf.FillPattern.BgColor && firstXf.FillPattern.FgColor == checkXf.FillPattern.FgColor;
		}

		/// <summary>
		/// Starting at (row, col), extends a fill block rightwards across cells, taking merged
		/// areas as units, while the fills match. It stops at a cell already painted, at ColTo, or
		/// at a change of fill. A merged area with a gradient is always a block of its own. col
		/// returns one past the block's last column, at most ColTo + 1.
		/// </summary>
		private void GetBit(IdMap2 map, int ColTo, int row, ref int col, out TFlxFormat xf, out TXlsCellRange mergedArea, out TXlsCellRange firstMergedArea)
		{
			bool selectors;
			mergedArea = GetEndPoint(row, col, out selectors);
			firstMergedArea = mergedArea;
			xf = FillProperty(mergedArea.Top, mergedArea.Left);
			bool isFirst = BuildTextMap(xf, mergedArea);
			col = mergedArea.Right + 1;
			bool match = !isFirst;
			while (col <= ColTo && match)
			{
				if (map.GetValues(row, col)) break;

				mergedArea = GetEndPoint(row, col, out selectors);
				TFlxFormat xf2 = FillProperty(mergedArea.Top, mergedArea.Left);

				BuildTextMap(xf2, mergedArea);
				if (GetPartition(firstMergedArea.Top, firstMergedArea.Left, mergedArea.Top, mergedArea.Left, xf, xf2))
					col = mergedArea.Right + 1;
				else
				{
					match = false;
				}
			}

			if (col > ColTo + 1) col = ColTo + 1;
		}

		/// <summary>
		/// True for a merged area with a gradient fill, which is painted as one rectangle over the
		/// whole merge.
		/// </summary>
		private static bool BuildTextMap(TFlxFormat xf, TXlsCellRange cr)
		{
			return (cr.ColCount > 1 || cr.RowCount > 1) && xf.FillPattern.Pattern == TFlxPatternStyle.Gradient;
		}

		/// <summary>
		/// Builds one fill rectangle from (row, col). GetBit gives its width; lower rows are then
		/// added while their run from col has a matching fill and ends at the same column. A
		/// gradient merge takes the merge's own size. The block is recorded in map so later rows
		/// skip it. Example: B2:D2 and B3:D3 in the same solid fill, with B4 unfilled, give one
		/// rectangle for B2:D3.
		/// </summary>
		private void FromJsonBytes(IdMap2 map, TXlsCellRange external, int row, int col, out TFlxFormat xf, out TUISize sz, out int mergedCols)
		{
			double h = FillList(row);
			int newCol = col;
			TXlsCellRange mergedArea;
			TXlsCellRange firstMergedArea;
			GetBit(map, external.Right, row, ref newCol, out xf, out mergedArea, out firstMergedArea);
			int lastRow;
			double w;
			if (BuildTextMap(xf, firstMergedArea))
			{
				newCol = firstMergedArea.Right + 1;
				lastRow = firstMergedArea.Bottom + 1;
				h = GetStreamCount(row, lastRow);
			}
			else
			{
				lastRow = row + 1;
				while (lastRow <= external.Bottom)
				{
					int newCol2 = col;
					TFlxFormat xf2;
					TXlsCellRange firstMergedArea2;
					GetBit(map, newCol - 1, lastRow, ref newCol2, out xf2, out mergedArea, out firstMergedArea2);
					if (!GetPartition(firstMergedArea.Top, firstMergedArea.Left, firstMergedArea2.Top, firstMergedArea2.Left, xf, xf2) || newCol2 != newCol)
					{
						break;
					}

					lastRow++;
					h += FillList(lastRow - 1);
				}

			}
			w = ReadImageFrom(col, newCol);

			map.OnClickDock(row, col, lastRow, newCol);

			mergedCols = newCol - col;
			sz = new TUISize(w, h);
		}

		//Fills all xls cells with their brush.
		private void TransformUri(TXlsCellRange selectedRange, TUIRectangle winRect)
		{
			int row = selectedRange.Top;
			double y = winRect.Top;

			IdMap2 map = new IdMap2();
			LockException tableArea = null;

			while (row <= selectedRange.Bottom)
			{
				int col = selectedRange.Left;
				double x = 0;

				while (col <= selectedRange.Right)
				{
					int mergedAreaIndex;

					if (map.GetTypeKind(row, col, out mergedAreaIndex))
					{
						TXlsCellRange mergedArea = map[mergedAreaIndex];

						x += ReadImageFrom(col, mergedArea.Right + 1);
						col = mergedArea.Right + 1;
						continue;
					}

					TFlxFormat xf;
					TUISize sz;
					int mergedCols;
					this.FromJsonBytes(map, selectedRange, row, col, out xf, out sz, out mergedCols);

					if (xf.FillPattern.Pattern != TFlxPatternStyle.None)
					{
						TExcelColor colbg = xf.FillPattern.BgColor;
						TExcelColor colfg = xf.FillPattern.FgColor;
						TUIColor fgcol = Colors.Black;
						// An automatic foreground color resolves to white for solid fills and
						// black for patterns; an automatic background resolves to white.
						if (xf.FillPattern.Pattern == TFlxPatternStyle.Solid) fgcol = Colors.White;

						TUIColor fg = colfg.ToColor(HasWidget, fgcol);
						TUIColor bg = colbg.ToColor(HasWidget, Colors.White);

						TUIRectangle cellRect = WasObserved(ref winRect, y, x, ref sz);
						TUIRectangle actual = cellRect;

						//Gradients in tables span the whole table.
						if (xf.FillPattern.Pattern == TFlxPatternStyle.Gradient)
						{
							// tableArea carries the rectangle of the last table met across later
							// cells of this pass.
							RemoveHandlers(row, col, mergedCols, ref actual, ref tableArea);
						}

						using (TUIBrush brush = StepOutCommand.TestQuantize(xf.FillPattern.Pattern, fg, bg, xf.FillPattern.Gradient, actual, HasWidget))
							canvas.ReplaceSelect(brush, cellRect);
					}

					col += mergedCols;
					x += sz.Width;
				}

				y += FillList(row);
				row++;
				map.DefineProxy(row);
			}
		}

		/// <summary>
		/// Widens rect to the table holding (row, col) and keeps the result in tableArea, so
		/// further cells of that table reuse it. Cells outside any table keep rect.
		/// </summary>
		private void RemoveHandlers(int row, int col, int mergedCols, ref TUIRectangle rect, ref LockException tableArea)
		{
			if (tableArea != null && tableArea.UrlSegment.Contains(row, col))
			{
				rect = tableArea.EvalContext;
			}
			else
			{
				TTableDefinition table = HasWidget.GetTableAtCell(HasWidget.ActiveSheet, row, col);
				if (table != null)
				{
					double x1 = isRightToLeft ? rect.Left + ReadImageFrom(table.Range.Right + 1, col + mergedCols) :
						rect.Left + ReadImageFrom(col, table.Range.Left);
					rect = new TUIRectangle(x1, rect.Top + GetStreamCount(row, table.Range.Top),
						ReadImageFrom(table.Range.Left, table.Range.Right + 1), GetStreamCount(table.Range.Top, table.Range.Bottom + 1));
					tableArea = new LockException(table.Range, rect);
				}
			}
		}

		/// <summary>
		/// Rectangle at offset (x, y) inside max, laid out from the right edge on right-to-left
		/// sheets.
		/// </summary>
		private TUIRectangle WasObserved(ref TUIRectangle max, double y, double x, ref TUISize sz)
		{
			if (isRightToLeft)
			{
				return new TUIRectangle(max.Right - x - sz.Width, y, sz.Width, sz.Height);
			}

			return new TUIRectangle(max.Left + x, y, sz.Width, sz.Height);
		}

		#endregion

		#region Hyperlinks and comments

		/// <summary>
		/// Adds a link area for each hyperlink that overlaps range, clipped to range. Links to
		/// places in the same workbook are skipped, and backslashes in the target become forward
		/// slashes.
		/// </summary>
		private void GetPrevious(TXlsCellRange range, TUIRectangle rect)
		{
			if ((hidePrintObjects & THidePrintObjects.Hyperlynks) != 0) return;
			xls.LoopHyperLinks(range, false, (hyperlink, cr) =>
			{
				int c1 = Math.Max(cr.Left, range.Left);
				int c2 = Math.Min(cr.Right, range.Right);
				int r1 = Math.Max(cr.Top, range.Top);
				int r2 = Math.Min(cr.Bottom, range.Bottom);
				if (c1 <= c2 && r1 <= r2 && hyperlink.LinkType != THyperLinkType.CurrentWorkbook)
				{
					canvas.ReadMeta(rect.Left + ReadImageFrom(range.Left, c1), rect.Top + GetStreamCount(range.Top, r1),
						ReadImageFrom(c1, c2 + 1), GetStreamCount(r1, r2 + 1), hyperlink.Text.Replace('\\', '/'), hyperlink.Hint);
				}
			});
		}

		/// <summary>
		/// Adds a comment area for each comment whose cell is in range, sized to that cell's merged
		/// area clipped to range.
		/// </summary>
		private void ShouldNotExist(TXlsCellRange range, TUIRectangle rect)
		{
			if ((hidePrintObjects & THidePrintObjects.Comments) != 0) return;

			for (int lastRow = Math.Min(range.Bottom, xls.CommentRowCount()), r = range.Top; r <= lastRow; r++)
			{
				for (int c = 1; c <= xls.CommentCountRow(r); c++)
				{
					TRichString txt = xls.GetCommentRow(r, c);
					int col = xls.GetCommentRowCol(r, c);
					if (col >= range.Left && col <= range.Right)
					{
						TXlsCellRange mergedArea = xls.CellMergedBounds(r, col);
						int firstCol = Math.Max(mergedArea.Left, range.Left);
						int lastCol = Math.Min(mergedArea.Right, range.Right);
						int firstRow = Math.Max(mergedArea.Top, range.Top);
						int lastCommentRow = Math.Min(mergedArea.Bottom, range.Bottom);
						if (firstCol <= lastCol && firstRow <= lastCommentRow)
						{
							canvas.GetMessages(rect.Left + ReadImageFrom(range.Left, firstCol), rect.Top + GetStreamCount(range.Top, firstRow),
								ReadImageFrom(firstCol, lastCol + 1), GetStreamCount(firstRow, lastCommentRow + 1),
								txt.ToString(CultureInfo.CurrentCulture));
						}
					}
				}
			}
		}

		#endregion

		#region Images

		/// <summary>
		/// Renders cells row1..row2 × col1..col2 of workbook into a new image. The block becomes
		/// range slot 0, and its size in points becomes pixels at dpi (example: 144 points at 96
		/// dpi is 192 pixels). Fills are painted with smoothing turned off and then restored. Text
		/// is drawn cell by cell for rows of nonzero height, and borders and objects follow when
		/// drawBorders is set.
		/// </summary>
		private TUIImage AllChars1(ExcelFile workbook, int row1, int col1, int row2, int col2, bool drawBackgrounds, double dpi, TUISmoothingMode smoothing, TUIInterpolationMode interpolation, bool renderOption, bool transparent, bool drawBorders, AppBarButton headerKind)
		{
			this.HasWidget = workbook;
			TXlsCellRange sheetRange = new TXlsCellRange(row1, col1, row2, col2);
			this.CreateTemplate(sheetRange, 0, 1);
			this.AddTypeMember(sheetRange, 0);
			this.printGridLines = workbook.PrintGridLines;
			this.isRightToLeft = xls.SheetIsRightToLeft;
			this.showFormulaText = workbook.ShowFormulaText;
			this.gridLinesColor = workbook.GridLinesColor.ToColor(HasWidget, Colors.LightGray);

			TUIRectangle rect = new TUIRectangle(0, 0, this.ReadImageFrom(col1, col2 + 1), this.GetStreamCount(row1, row2 + 1));
			int newWidth = (int)Math.Round(rect.Width * dpi / POINT);
			int newHeight = (int)Math.Round(rect.Height * dpi / POINT);

			TUIColor backgroundColor = drawBackgrounds && !transparent ? Colors.White : TUIColor.Empty;
			using (AdapterBase r = AdapterBase.StylesheetData(dpi, smoothing, renderOption, interpolation, backgroundColor, newWidth, newHeight))
			{
				this.canvas = r.DeleteFromSEL();
				this.canvas.GetConverter();
				try
				{
					// Fills use a rectangle one point larger than the content in each direction.
					TUIRectangle rect2 = new TUIRectangle(0, 0, rect.Width + 1, rect.Height + 1);
					formatCache.ProcessSend(sheetRange);
					try
					{
						TUIRectangle winRect = new TUIRectangle(0, 0, 0, 0);
						if (drawBackgrounds)
						{
							r.HasSymbols = TUISmoothingMode.None;
							try
							{
								TransformUri(sheetRange, rect2);
							}
							finally
							{
								r.HasSymbols = smoothing;
							}
						}

						FooViewModel spanned = new FooViewModel();
						for (int rr = row1; rr <= row2; rr++)
						{
							// Rows of height 0 are skipped and take no space.
							if(xls.GetRowHeight(rr, true) != 0)
							{
								winRect.Height = this.FillList(rr);
								for(int c = col1; c <= col2; c++)
								{
									winRect.Width = this.PrintCharacter(c);

									// Empty cells are skipped here; text spilling over them is
									// drawn from the cell it belongs to.
									if (!this.GetNumberToken(rr, c))
										this.AddTypeLib(c, rr, c, rr, winRect, rect, spanned, true, false, UntypedExpr.TheJson, headerKind);

									winRect.X += winRect.Width;

								}
								winRect.X = 0;
								winRect.Y += winRect.Height;
							}
						}
						if (drawBorders)
						{
							double hHeadings, wHeadings;
							CheckBadFlags(sheetRange, rect, spanned, out hHeadings, out wHeadings, false);

							LeafArgList objects = new LeafArgList(this.xls, canvas, this.measurer, this.horMult, THidePrintObjects.None, TotalBytesSent, this);
							CreateTagCache(sheetRange, rect, objects);
						}
					}
					finally
					{
						formatCache.WriteEnum();
					}
				}
				finally
				{
					this.canvas.FormatDocument();
				}
				return r.PropertyTests();
			}
		}

		/// <summary>
		/// Static entry for rendering a cell block to an image at zoom scale; the measurer is
		/// prepared before the work and released in finally.
		/// </summary>
		public static TUIImage ReadMinKey(ExcelFile workbook, int row1, int col1, int row2, int col2, bool drawBackgrounds, double dpi, TUISmoothingMode smoothing, TUIInterpolationMode interpolation, bool renderOption, double scale, bool transparent, bool drawBorders)
		{
			ConventionPack rend = new ConventionPack();
			rend.horMult = scale;
			rend.BuildEvent();
			try
			{
				return rend.AllChars1(workbook, row1, col1, row2, col2, drawBackgrounds, dpi, smoothing, interpolation, renderOption, transparent, drawBorders, AppBarButton.Inherited);
			}
			finally
			{
				rend.EnterBlock();
			}
		}

		/// <summary>
		/// Returns the size in points of the range as it would print, at the zoom GetAttribute
		/// chooses, optionally adding the left and right and the top and bottom print margins
		/// (inches × 72). A range with a nonpositive bound is replaced by the print area through
		/// CreateDeco.
		/// </summary>
		public static TUIRectangle ResolveLValue(ExcelFile workbook, int row1, int col1, int row2, int col2, bool includeMargins)
		{
			ConventionPack rend = new ConventionPack();
			using (HeaderRequest sd = new HeaderRequest())
			{
				rend.StoreTrigger(sd.Hasher);
				rend.HasWidget = workbook;
				rend.BuildEvent();
				try
				{
					TXlsCellRange sheetRange = new TXlsCellRange(row1, col1, row2, col2);
					TXlsCellRange range = rend.CreateDeco(sheetRange)[0];

					rend.CreateTemplate(range, 0, 1);
					rend.AddTypeMember(range, 0);
					UserController printTitle = rend.ParseJson(range);

					TUIRectangle pageMargins = NonJsonPartial(workbook);
					rend.physicalMargins = pageMargins;
					TUIRectangle actual = rend.ArrayUShort(pageMargins);
					rend.GetAttribute(range, pageMargins, actual, printTitle);

					double horizontalMargins = 0, verticalMargins = 0;
					if (includeMargins)
					{
						TXlsMargins marg = workbook.GetPrintMargins();
						horizontalMargins = (marg.Left + marg.Right) * POINT;
						verticalMargins = (marg.Top + marg.Bottom) * POINT;
					}
					return new TUIRectangle(0, 0, horizontalMargins + rend.ReadImageFrom(range.Left, range.Right + 1), verticalMargins + rend.GetStreamCount(range.Top, range.Bottom + 1));
				}
				finally
				{
					rend.EnterBlock();
				}

			}
		}

		/// <summary>
		/// Inserts automatic page breaks for keep-together settings in every print range. A first
		/// pass computes each range's zoom and keeps the smallest; a second pass runs OnChanging
		/// for each range at that zoom. Missing page bounds default to the paper size, and missing
		/// physical bounds to the page bounds.
		/// </summary>
		internal static void StoreElements(ExcelFile workbook, int minPagePercent, TUIRectangle pageBounds, TUIRectangle physicalBounds, int pageScalePercent)
		{
			ConventionPack rend = new ConventionPack();
			using (HeaderRequest sd = new HeaderRequest())
			{
				rend.StoreTrigger(sd.Hasher);
				rend.HasWidget = workbook;
				rend.BuildEvent();
				try
				{
					TXlsCellRange[] ranges = rend.CreateDeco(new TXlsCellRange(-1, -1, -1, -1));

					if (pageBounds.Width <= 0 || pageBounds.Height <= 0) pageBounds = NonJsonPartial(workbook);
					if (physicalBounds.Width <= 0 || physicalBounds.Height <= 0) physicalBounds = pageBounds;

					int rangeIndex = 0;
					double minPercent = -1;
					foreach (TXlsCellRange range in ranges)
					{
						UserController printTitle = rend.ParseJson(range);

						rend.physicalMargins = physicalBounds;
						rend.CreateTemplate(range, rangeIndex, ranges.Length);
						rend.AddTypeMember(range, rangeIndex);

						TUIRectangle actual = rend.ArrayUShort(pageBounds);
						rend.ResetHeadingCache();

						rend.GetAttribute(range, pageBounds, actual, printTitle);

						if (minPercent < 0 || rend.horMult < minPercent) minPercent = rend.horMult;

						rangeIndex++;
					}

					if (minPercent < 0) FlxMessages.ThrowException(FlxErr.ErrInternal);

					rangeIndex = 0;
					foreach (TXlsCellRange range in ranges)
					{
						rend.OnChanging(minPagePercent, pageBounds, physicalBounds, pageScalePercent, range, rangeIndex, ranges.Length, minPercent);
						rangeIndex++;
					}
				}
				finally
				{
					rend.EnterBlock();
				}
			}
		}

		/// <summary>
		/// Paper size as a rectangle at the origin, with width and height swapped in landscape.
		/// </summary>
		internal static TUIRectangle NonJsonPartial(ExcelFile workbook)
		{
			TPaperDimensions paperDim = workbook.PrintPaperDimensions;
			if (workbook.PrintLandscape)
			{
				double x = paperDim.Width;
				paperDim.Width = paperDim.Height;
				paperDim.Height = x;
			}

			return new TUIRectangle(0, 0, paperDim.Width, paperDim.Height);
		}
		#endregion

		/// <summary>
		/// Shallow copy: the workbook, canvas, measurer, caches and arrays are shared with this
		/// instance.
		/// </summary>
		internal ConventionPack CreatePartial()
		{
			return (ConventionPack)MemberwiseClone();
		}
	}
	#endregion
}

/*
 * Lays out and draws worksheet content for printing or imaging. It works out the print areas, the
 * print scale and the page splits, then paints cell fills, text, borders, diagonals, row and
 * column headings, headers and footers, hyperlink regions and comment regions onto the drawing
 * surface held in ScopeOption. Every size comes from the workbook's column widths and row heights
 * divided by StaticEvents and NoMatch and multiplied by the scale BadOtp, so ForOverArray must run
 * before any measuring. CreateNew must also fill the merged-cell cache for the page index in
 * Scroll before HasTable or InferredType2D are used. Printing runs MaybeInit, then GetNextElement
 * (which handles print titles, scale and page counts for each range), then TestTwelve once per
 * page; the static helpers at the end build a temporary instance to render a range to an image,
 * measure a range, or insert keep-together page breaks.
 */
using System;
using System.Collections.Generic;

using FlexCel.Core;
using System.IO;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;


namespace FlexCel.Render 
{
	/// <summary>
	/// Holds per-sheet layout state that the methods share: metrics, scale, merged-cell caches per
	/// print range, a column-width cache and the drawing surface. Within this file,
	/// FilterSettings.Frozen, DarkMagenta, ServerInstance and Transactional select the left, top,
	/// right and bottom side of a cell, as FilterEndpoint shows.
	/// </summary>
	internal class WithContainer: EditingMode
	{
		#region Private Variables
		/// <summary>
		/// Output units per inch: QueryKeywords and RenamedField are 0.01 and 0.02 of it, and
		/// margins held in inches are multiplied by it to give output units.
		/// </summary>
		internal const double Polygons = 72d;
		/// <summary>
		/// Used as the hairline pen width, as the inflation around clip rectangles, and as the
		/// offset of each stroke of a double border from the line's centre.
		/// </summary>
		internal const double QueryKeywords = 0.72;// 0.01 inches.
		/// <summary>
		/// Gap used when shortening or shifting the strokes of double borders and double diagonals,
		/// and the overlap added to the title-area rectangles so lines meet.
		/// </summary>
		internal const double RenamedField = 1.44;// 0.02 inches.
		/// <summary>
		/// Workbook being rendered; the ClientApp property reads and writes this same field, so
		/// both names appear below for the same object.
		/// </summary>
		protected ExcelFile XmlContent;
		/// <summary>
		/// Copied from ShowFormulaText; when set, formula cells show their formula text instead of
		/// their result and no longer count as text cells for overflow.
		/// </summary>
		protected bool DbMutex;
		/// <summary>
		/// Divisor that turns workbook column widths into output units; ForOverArray sets it to
		/// ExcelMetrics.ColMultDisplay * 100 / 72.
		/// </summary>
		protected double StaticEvents;
		/// <summary>
		/// Divisor that turns workbook row heights into output units; ForOverArray sets it to
		/// ExcelMetrics.RowMultDisplay * 100 / 72.
		/// </summary>
		protected double NoMatch;
		/// <summary>
		/// Multiplier from ExcelMetrics.FmlaMult; below 0.9 RuleFor and AddInterfaces refuse text
		/// overflow, and DeleteDefault scales the row-heading width by it.
		/// </summary>
		protected double PrivateMeta;
		/// <summary>
		/// Flags of print objects to leave out; headers, footers, hyperlinks and comments are each
		/// checked against it before being drawn.
		/// </summary>
		protected THidePrintObjects LineTree;
		/// <summary>
		/// Amount, scaled by BadOtp, that AddMember subtracts from the length a line is extended
		/// past a corner.
		/// </summary>
		private const double TheFormatter = 0.18;
		/// <summary>
		/// Drawing and measuring surface that receives all painting; GetPopReceipt, FindType,
		/// IsDefinition and TestWhereAAny set it before use.
		/// </summary>
		protected StringMatcher ScopeOption;
		/// <summary>
		/// After AddHandler it lies between 0.1 and 4 because the percentage is clamped to 10..400.
		/// Every width, height and font helper multiplies by it, so changing it changes all layout
		/// results.
		/// </summary>
		protected double BadOtp = 1;//Derived scale due to PrintToFit.

		/// <summary>
		/// Printable part of the page in the same hundredths-of-an-inch units as the paper
		/// rectangle (both are converted with * 72 / 100). QueryParts widens margins so content
		/// stays inside it, and IsDefinition and AbsoluteUrls offset drawing by its top-left.
		/// </summary>
		protected TUIRectangle Invalid;

		/// <summary>
		/// Copied from PrintGridLines; when set, grid lines are drawn along cell edges that have no
		/// border of their own.
		/// </summary>
		protected bool ParentVisitor;
		/// <summary>
		/// Font and measurement helper passed to every text measuring call; AddJobListener creates
		/// or refreshes it and GetSessions replaces it.
		/// </summary>
		protected SystemUsers OrderIds;
		/// <summary>
		/// One flag per format index, built by Forward3: true when the format has a fill pattern or
		/// any border, which makes an empty cell visible on paper.
		/// </summary>
		private bool[] ReaderType;
		/// <summary>
		/// Format lookup cache; ForOverArray calls ControlCTrap on it, and drawing of a page is
		/// bracketed by WritePages and EchoValue.
		/// </summary>
		protected ChildModel Readonly;
		/// <summary>
		/// Grid line colour, read from GridLinesColor with light gray as the fallback for
		/// automatic.
		/// </summary>
		protected TUIColor TextTop;
		/// <summary>
		/// Index of the current print range; selects the entry of TheSource and Router used by the
		/// lookups.
		/// </summary>
		private int Scroll;
		/// <summary>
		/// First column whose width is held in NAMESPACE.
		/// </summary>
		private int PixDock;
		/// <summary>
		/// Cached column widths for columns PixDock to PixDock + Length - 1, filled by
		/// GetVisualChild.
		/// </summary>
		private int[] NAMESPACE;
		/// <summary>
		/// One map per print range from a packed (row, column) key to the merged range containing
		/// that cell, built by CreateNew.
		/// </summary>
		private ActionFilter[] TheSource;
		/// <summary>
		/// One object index per print range, built by NullLoggerTest; it stays null when rendering
		/// images, and ItemStar2 then lists the objects itself.
		/// </summary>
		private PdbSource[] Router;
		/// <summary>
		/// Margins in inches computed by QueryParts during AddHandler; AbsoluteUrls reads its
		/// Header and Footer distances.
		/// </summary>
		protected TXlsMargins TokenSecret;
		/// <summary>
		/// Exposed as IsEnum and passed unchanged into the text formatting helpers.
		/// </summary>
		private bool ClassSym;
		#endregion

		#region Ctors

		/// <summary>
		/// Only the format cache is created here; metrics, caches and the drawing surface stay
		/// unset until ClientApp is given and ForOverArray runs.
		/// </summary>
		public WithContainer()
		{
			Readonly = new ChildModel();
		}

		public WithContainer(ExcelFile toImport, THidePrintObjects hidePrintObjects)
			: this()
		{
			ClientApp = toImport;
			IfNoneMatch = hidePrintObjects;
		}
		#endregion

		#region Public properties

		public ExcelFile ClientApp
		{
			get {return XmlContent;}
			set	{XmlContent = value;}
		}
		/// <summary>
		/// Last printable row; each read rescans the sheet through TestOkOne.
		/// </summary>
		public int StatusValue
		{
			get	{return TestOkOne();}
		}
		/// <summary>
		/// Last printable column; each read rescans the sheet and lays out text through
		/// ReplyConflict, so ScopeOption must already be set.
		/// </summary>
		public int ReleaseNotes
		{
			get	{return ReplyConflict();}
		}
		public void GetPopReceipt(StringMatcher tracer)
		{
			ScopeOption = tracer;	
		}

        public THidePrintObjects IfNoneMatch
		{
			get {return LineTree;}
			set	{LineTree = value;}
		}

		public bool IsEnum
		{
			get{return ClassSym;}
			set{ClassSym = value;}
		}
		#endregion

		/// <summary>
		/// Reads the parsed print-titles reference and stores the repeated rows and columns in
		/// limits. It walks the tokens from the start until BackpatchSize reports the end, skipping
		/// tokens of kind HasMeta and DefaultRules tokens. A range whose row pair is not 0 to
		/// Max_Rows is taken as repeated rows; failing that, a range whose column pair is not 0 to
		/// Max_Columns is taken as repeated columns. Values are stored plus one, so a row pair 0
		/// and 2 becomes SystemProperty 1 and EmptyDefaults 3.
		/// </summary>
		protected static void SetupParser(Configurations configurations, UnionEnitity limits)
		{
			// Rewinds the token reader so the loop starts at the first token.
			configurations.StartListening();

			while (!configurations.BackpatchSize())
			{
				InnerSource op = configurations.DrawRectangle();
				if (InnerSource.GetJobKeys(op.RetryPolicy) != OpType.HasMeta && !(op is DefaultRules))
				{
					BamlRecordType bop = op as BamlRecordType;
					// Any other token kind, or SetHotkey returning true, stops parsing and leaves
					// limits as filled so far.
					if (bop == null || bop.SetHotkey()) return;

					// A row pair covering the whole column height means the range is not a row
					// title, so the column test below is tried instead.
					if (bop.GetMethodImpl(0) != 0 || bop.GetCurrentUser(0) != FlxConsts.Max_Rows)
					{
						limits.SystemProperty = bop.GetMethodImpl(0) + 1;
						limits.EmptyDefaults = bop.GetCurrentUser(0) + 1;
					}
					else if (bop.LazyEnumerable(0) != 0 || bop.ReplaceText(0) != FlxConsts.Max_Columns)
					{
						limits.FAsyncEH = bop.LazyEnumerable(0) + 1;
						limits.Atypes = bop.ReplaceText(0) + 1;
					}
				}
			}
		}
		#region PaperDimensions
		/// <summary>
		/// Returns the repeated title rows and columns for the active sheet, clamped to printArea.
		/// With no workbook or no Print_Titles name it returns the default UnionEnitity(2, 1, 2,
		/// 1).
		/// </summary>
		private UnionEnitity GetActionGroup(TXlsCellRange printArea)
		{
			if (XmlContent == null) {return new UnionEnitity(2, 1, 2, 1);}

			// IgnoreFormulaText is forced on while the name is evaluated, and the finally block
			// restores the caller's value on every exit path, early returns included.
			bool oldIgnoreFormula = XmlContent.IgnoreFormulaText;
            try
            {
                ClientApp.IgnoreFormulaText = true;

                // The -1 sheet index together with ActiveSheet looks the name up for the sheet
                // being printed.
                TXlsNamedRange rNames = XmlContent.GetNamedRange(TXlsNamedRange.GetInternalName(InternalNameRange.Print_Titles), -1,
                    XmlContent.ActiveSheet);


                if (rNames == null) { return new UnionEnitity(2, 1, 2, 1); }
                Configurations configurations = rNames.RouteInputsAre(ClientApp, 1);

                UnionEnitity limits = new UnionEnitity(2, 1, 2, 1);
                SetupParser(configurations, limits);
                // Clamping keeps titles inside the print area: title rows 1 to 3 with a print area
                // starting at row 2 become rows 2 to 3.
                if (limits.SystemProperty < printArea.Top)
                {
                    limits.SystemProperty = printArea.Top;
                }

                if (limits.EmptyDefaults > printArea.Bottom)
                {
                    limits.EmptyDefaults = printArea.Bottom;
                }

                if (limits.FAsyncEH < printArea.Left)
                {
                    limits.FAsyncEH = printArea.Left;
                }

                if (limits.Atypes > printArea.Right)
                {
                    limits.Atypes = printArea.Right;
                }

                return limits;
            }
            finally
            {
                XmlContent.IgnoreFormulaText = oldIgnoreFormula;
            }
        }
		#endregion

		/// <summary>
		/// Converts a workbook colour, with black standing in for automatic.
		/// </summary>
		private TUIColor IListRemove(TExcelColor color)
		{
			return color.ToColor(ClientApp, Colors.Black);			
		}

		/// <summary>
		/// Format of a cell through the cache; checkMerged is passed straight through.
		/// </summary>
		private TFlxFormat AddIndexer(int row, int col, bool checkMerged)
		{
			return Readonly.EvaluateAsInt(XmlContent, row, col, checkMerged);
		}

		private TFlxFormat StatusMessage1(int row, int col)
		{
			return AddIndexer(row, col, false);
		}

		/// <summary>
		/// True when the shown value is text: string or unknown values, or a formula whose result
		/// is a string while formula text is hidden. Merged non-top-left cells and cells in hidden
		/// columns reach the switch as null through ChangeTheme.
		/// </summary>
		private bool GetSpans6(int row, int col)
		{
			object val = ChangeTheme(row, col);
            switch (TExcelTypes.ObjectToCellType(val))
            {
                case TCellType.String:
                case TCellType.Unknown:
                    return true;
                case TCellType.Formula:
                {
                    TFormula f = val as TFormula;
                    if (f != null)
                    {
                        // When formula text is shown, formula cells are not treated as text for
                        // overflow.
                        if (DbMutex) return false;
                        return TExcelTypes.ObjectToCellType(f.Result) == TCellType.String;
                    }
                    break;
                }
            }
            return false;
		}

		/// <summary>
		/// Decides whether the text of (row, col) may spill rightwards into empty neighbours. That
		/// requires cells at 0.9 size or larger, a format that is not right aligned, not wrapped
		/// and not vertical, a text value, and neither this cell nor the next one to the right
		/// belonging to a cached merged range.
		/// </summary>
		private bool RuleFor(int row, int col)
		{
			if (PrivateMeta < 0.9) return false; //Cells are too small.

			TFlxFormat fmt = StatusMessage1(row, col);
			if (fmt.HAlignment == THFlxAlignment.right ||
				fmt.WillWrap || fmt.Rotation == 255) return false; //255 vertical text..
			if (!GetSpans6(row, col)) return false;

			if (InferredType2D(row, col)) return false;
			if (InferredType2D(row, col + 1)) return false;

			return true;
		}

		/// <summary>
		/// Mirror of RuleFor for spilling leftwards: the format must not be left aligned, and
		/// neither this cell nor the one to its left may be merged.
		/// </summary>
		private bool AddInterfaces(int row, int col)
		{
			if (PrivateMeta < 0.9) return false;//Cells are too small.

			TFlxFormat fmt = StatusMessage1(row, col);
			if (fmt.HAlignment == THFlxAlignment.left ||
				fmt.WillWrap || fmt.Rotation == 255) return false; //255 vertical text..
			if (!GetSpans6(row, col)) return false;

			if (InferredType2D(row, col)) return false;
			if (InferredType2D(row, col - 1)) return false;

			return true;
		}

		//Initializes a list that tells if a format makes an empty cell visible when printing.
		private void Forward3()
		{
			// Rebuilt on each call from the workbook's current formats, so an index added after
			// this call is out of range and AddColumns treats it as not visible.
			ReaderType = new bool[XmlContent.FormatCount];

			for (int i = ReaderType.Length - 1; i >= 0; i--)
			{
				TFlxFormat fmt = XmlContent.GetFormat(i);
				ReaderType[i] = fmt.FillPattern.Pattern != TFlxPatternStyle.None ||
								fmt.Borders.Top.Style != TFlxBorderStyle.None ||
								fmt.Borders.Left.Style != TFlxBorderStyle.None ||
								fmt.Borders.Right.Style != TFlxBorderStyle.None ||
								fmt.Borders.Bottom.Style != TFlxBorderStyle.None ||
								fmt.Borders.DiagonalStyle != TFlxDiagonalBorder.None;

			}
		}

		/// <summary>
		/// Out-of-range indexes, including the -1 left by cells without a format, count as not
		/// visible.
		/// </summary>
		private bool AddColumns(int format)
		{
			if (format < 0 || format >= ReaderType.Length) return false;
			return ReaderType[format];
		}

        /// <summary>
        /// Pushes row and col out to the bottom and right edge of every merged range on the sheet,
        /// so no merged range is cut at the used-area boundary. Values only grow: col 5 with a
        /// merge over C3:H4 becomes 8.
        /// </summary>
        private void ShouldContain(ref int row, ref int col)
		{
			TCellMergedState state = TCellMergedState.Init();
			while (true)
			{
				// CellMergedNext walks all merged ranges using state and returns null after the
				// last one.
				TXlsCellRange range = XmlContent.CellMergedNext(ref state);
				if (range == null)
				{
					return;
				}
				if (col < range.Right)  col = range.Right;
				if (row < range.Bottom)  row = range.Bottom;
			}
		}

		/// <summary>
		/// Finds the rightmost visible column that holds a value or a visible format, scanning
		/// visible rows from the bottom and each row from its last stored cell backwards. A row
		/// stops scanning at the first such cell that is in a visible column and right of the best
		/// found so far. An empty sheet gives 0.
		/// </summary>
		private int SetUserAgent()
		{
			int colcount = 0;

			//Optimizes the print area
			for (int r = XmlContent.RowCount; r > 0; r--)
			{
				if (XmlContent.GetRowHidden(r)) continue;

                for (int c = XmlContent.ColCountInRow(r); c > 0; c--)
				{
					// Starts at -1 so a cell without a format reports an index that AddColumns
					// rejects.
					int cf = -1;
					object o = XmlContent.GetCellValueIndexed(r, c, ref cf);

					if (o != null || AddColumns(cf))
					{
						int col = XmlContent.ColFromIndex(r, c);

						if (!XmlContent.GetColHidden(col) && col > colcount)
						{
							colcount = col;
							break;
						}
					}
				}

			}
			return colcount;
		}

		/// <summary>
		/// Collects the anchors of a shape; a shape with no anchor of its own has its group
		/// children visited recursively, children being numbered from 1.
		/// </summary>
		static private void GetPassword(List<TClientAnchor> anchors, TShapeProperties shp)
		{
			if (shp.Anchor != null)
			{
				anchors.Add(shp.Anchor);
				return;
			}
			for (int i = 1; i <= shp.ChildrenCount; i++)
			{
				GetPassword(anchors, shp.Children(i));
			}
		}

		/// <summary>
		/// Computes the last printable column. It prepares metrics for one range, finds the
		/// rightmost used column and widens it for merged ranges. For each non-empty row it lays
		/// out the text of the last column without painting, then keeps adding columns while that
		/// layout records that cell (row, colcount) spills into the next one. Printable, visible
		/// shapes other than comments can push the result further through their anchors' Col2;
		/// chart sheets return 1.
		/// </summary>
		private int ReplyConflict()
		{

			if (XmlContent.SheetType == TSheetType.Chart) return 1; //Not in use.

            // Paired with EnumTypeRefs in the finally block, which runs on every exit path,
            // exceptions included.
            ScopeOption.ToArray();

            try
            {
				// Page index 0 with one slot allocates a single-entry TheSource and anchors the
				// width cache at column 1, growing it to cover every column up to Max_Columns + 1.
				ForOverArray(new TXlsCellRange(1, 1, 1, FlxConsts.Max_Columns + 1), 0, 1);

				// Used as the clip rectangle for the measuring layout below.
				TUIRectangle origrepeatedRect = ScopeOption.KeyRemapMode;
				Forward3();

                int colcount = SetUserAgent();

                int bottomrow = FlxConsts.Max_Rows;

                ShouldContain(ref bottomrow, ref colcount);

				// Covers one column past the used area so the cell to the right of the last used
				// column knows about merged ranges.
				CreateNew(new TXlsCellRange(1, 1, XmlContent.RowCount, colcount + 1), 0);

				if (colcount > 0)
				{
					//left
					double x = 0;
					// x ends as the left edge of column colcount, the sum of the widths of columns
					// 1 to colcount - 1.
					for (int i = 1; i < colcount; i++)
					{
						x += IgnoreIfNull(i);
					}

					//Right
					double right = x + IgnoreIfNull(colcount);
				
					double y = 0;
					double bottom = 0;

					int rowcount = XmlContent.RowCount;

					if (rowcount > 0)
					{
						for (int i = 1; i < rowcount; i++)
						{
							y += XmlContent.GetRowHeight(i, true)/NoMatch;
						}

						
						bottom = y + XmlContent.GetRowHeight(rowcount, true)/NoMatch;

						AddFunction maxW = new AddFunction();
						bool last = false;

						for (int i = 1; i <= rowcount; i++)
						{
							if (!XmlContent.IsEmptyRow(i))
							{
								do
								{
									TUIRectangle HeaderProps = TUIRectangle.FromLTRB(x, y, right, bottom);
									// Overflow is measured at 100% scale; the finally block
									// restores the caller's scale even if the layout throws.
									double oldScale = BadOtp;
									try
									{
										BadOtp = 1;
                                        // paint false only measures; maxW collects the cells that
                                        // text spills over, keyed by the cell whose right edge is
                                        // crossed.
                                        UrlFor(colcount, i, colcount, i, HeaderProps, origrepeatedRect, maxW, false, false, RecurExpr.StateLocked);
									}
									finally
									{
										BadOtp = oldScale;
									}

									last = true;
									// The Max_Columns bound stops growth at Max_Columns + 1 even
									// if every row keeps spilling.
									if (colcount <= FlxConsts.Max_Columns && maxW.ContainsKey(DbiSecCon.PerformCopy(i, colcount)))
									{
										colcount++;
										// The next loop pass lays out the newly added column,
										// whose rectangle starts where the previous one ended.
										x = right;
										right = right + IgnoreIfNull(colcount);
										last = false;
									}
								}
								while (!last);

								y = bottom;
								if (i < rowcount)
								{
									bottom += XmlContent.GetRowHeight(i + 1, true)/NoMatch;
								}
							}
						}
					}
				}

				for (int i = 1, count = XmlContent.ObjectCount; i <= count; i++)
				{
					TShapeProperties shp = XmlContent.GetObjectProperties(i, false);

					// Shapes that don't print, hidden shapes and comments don't extend the printed
					// area.
					if (!shp.Print || !shp.Visible || shp.ObjectType == TObjectType.Comment) continue;

					List<TClientAnchor> li = new List<TClientAnchor>();
					GetPassword(li, shp);

					foreach (TClientAnchor ca in li)
					{
						if (ca == null) continue;

						if (ca.Col2 > colcount) colcount = ca.Col2;
					}
				}
				return colcount;
			}
			finally
			{
				ScopeOption.EnumTypeRefs();
			}
        }

		/// <summary>
		/// True when a visible row shows something on paper: a row format with fill or border, or a
		/// cell in a visible column holding a value or such a format. Hidden rows give false.
		/// Forward3 must have run first.
		/// </summary>
		private bool Substitute4(int row)
		{
			if (XmlContent.GetRowHidden(row)) return false;

			if (AddColumns(XmlContent.GetRowFormat(row))) return true;

			for (int c = XmlContent.ColCountInRow(row); c > 0; c--)
			{
				int cf = -1;
				object o = XmlContent.GetCellValueIndexed(row, c, ref cf);

				if (o != null || AddColumns(cf))
				{
					int col = XmlContent.ColFromIndex(row, c);
					if (XmlContent.GetColHidden(col)) continue;

					return true;
				}
			}
			return false;
		}

        /// <summary>
        /// Last printable row: it scans up from RowCount to the first row for which Substitute4
        /// holds, extends to the bottom of any merged range on the sheet, then to the lowest Row2
        /// of printable visible shapes other than comments. If the last non-empty row is 12 and a
        /// merge covers rows 11 to 14, the result is 14. A blank sheet with no such shapes gives 0;
        /// chart sheets give 1.
        /// </summary>
        private int TestOkOne()
		{
            if (XmlContent.SheetType == TSheetType.Chart) return 1; //Not in use.

			int lastRow = XmlContent.RowCount;
			Forward3();
			while (lastRow > 0 && !Substitute4(lastRow)) lastRow--;

			// Only the row result of ShouldContain is used; the column value is thrown away.
			int rightCol = FlxConsts.Max_Columns;
			ShouldContain(ref lastRow, ref rightCol);

			for (int i = 1, count = XmlContent.ObjectCount; i <= count; i++)
			{
				TShapeProperties shp = XmlContent.GetObjectProperties(i, false);

				if (!shp.Print || !shp.Visible || shp.ObjectType == TObjectType.Comment) continue;

				List<TClientAnchor> li = new List<TClientAnchor>();
				GetPassword(li, shp);

				foreach (TClientAnchor ca in li)
				{
					if (ca == null) continue;

					if (ca.Row2 > lastRow) lastRow = ca.Row2;
				}
			}
			return lastRow;
		}

		/// <summary>
		/// Value of a cell, with centre-across-selection widening applied when finding its range.
		/// </summary>
		private object ChangeTheme(int row, int col)
		{
			return TestInnerEnum(row, col, true);
		}

		/// <summary>
		/// Returns the value only for the top-left cell of the cell's merged or centre-across
		/// range; other cells of the range give null. A cell in a hidden column gives null unless
		/// it belongs to a cached merged range.
		/// </summary>
		private object TestInnerEnum(int row, int col, bool FloatGlobalId)
		{
			bool ProcName;
			TXlsCellRange cm = HasTable(row, col, FloatGlobalId, out ProcName);

			if (row != cm.Top || col != cm.Left) return null;
			if (XmlContent.GetColHidden(col) && !ProcName) return null;
			return XmlContent.GetCellValue(row, col);
		}

		/// <summary>
		/// Emptiness test that honours centre-across-selection widening.
		/// </summary>
		private bool Test1747Case2(int row, int col)
		{
			return RegisterVar(row, col, true);
		}

		/// <summary>
		/// A cell is empty when its value is null or an empty string or rich string. Coordinates
		/// outside 1..Max_Rows and 1..Max_Columns return false, so off-sheet cells count as
		/// non-empty and stop the overflow scans.
		/// </summary>
		private bool RegisterVar(int row, int col, bool ValueIndex)
		{
			if (row <= 0 || col <= 0 || row > FlxConsts.Max_Rows || col > FlxConsts.Max_Columns) return false;
			
			object val = TestInnerEnum(row, col, ValueIndex);

			// && binds tighter than ||, so the length test only applies to string and rich string
			// values.
			return val == null || (val is string || val is TRichString) && val.ToString().Length == 0;
		}

		/// <summary>
		/// True for a cell that centre-across-selection text can extend over: a zero-height row, a
		/// zero-width column, or a cell whose own alignment is centre-across-selection.
		/// </summary>
		private bool IsKeyDown(int row, int col)
		{
			if (XmlContent.GetRowHeight(row, true) <= 0 || XmlContent.GetColWidth(col, true) <= 0) return true;
			return StatusMessage1(row, col).HAlignment == THFlxAlignment.center_across_selection;
		}

		private TXlsCellRange InputTypeIs(int row, int col, out bool InitialQueueSizeTest)
		{
			return HasTable(row, col, true, out InitialQueueSizeTest);
		}

		/// <summary>
		/// True when (row, col) belongs to a merged range cached for print range Scroll; CreateNew
		/// must have run for that index.
		/// </summary>
		public bool InferredType2D(int row, int col)
		{
			return TheSource[Scroll].ContainsKey(DbiSecCon.PerformCopy(row, col));
		}

		/// <summary>
		/// Returns the range a cell occupies: a copy of its cached merged range, or a one-cell
		/// range. With MaxLocal set and the cell aligned centre-across-selection, the range grows
		/// right over following empty cells that qualify in IsKeyDown. With B2 centred across, C2
		/// and D2 empty and centred across, and E2 holding data, the result is B2:D2. Row or column
		/// 0 (heading cells) returns a one-cell range with StateOfKeyWords false and skips the
		/// cache.
		/// </summary>
		public TXlsCellRange HasTable(int row, int col, bool MaxLocal, out bool StateOfKeyWords)
		{
			TXlsCellRange cm = null;
			StateOfKeyWords = false;

			if (row == 0 || col == 0) return new TXlsCellRange(row, col, row, col);

            StateOfKeyWords = TheSource[Scroll].TryGetValue(DbiSecCon.PerformCopy(row, col), out cm);

            if (!StateOfKeyWords)
			{
				cm = new TXlsCellRange(row, col, row, col);
			}
			else
			{
				//clone so the cached range is not modified below.
				cm = (TXlsCellRange) cm.Clone();
			}

			if (MaxLocal && StatusMessage1(row, col).HAlignment == THFlxAlignment.center_across_selection)
			{
				// RegisterVar is called with false so this widening does not recurse into
				// HasTable's own widening.
				while (cm.Right <= FlxConsts.Max_Columns && RegisterVar(row, cm.Right + 1, false) && IsKeyDown(row, cm.Right + 1))
				{
					cm.Right++;
				}
			}
			return cm;
		}

		#region Point View

		/// <summary>
		/// Also the base of the row-heading width computed in DeleteDefault.
		/// </summary>
		private const double ScalerFactor = 250; //250px default height.

		/// <summary>
		/// Height of the column-heading strip in output units at the current scale.
		/// </summary>
		protected double MouseDown()
		{
			return ScalerFactor / NoMatch * BadOtp;
		}

		/// <summary>
		/// Height of one row in output units at the current scale.
		/// </summary>
		protected double FindFieldInfo(int row)
		{
			return XmlContent.GetRowHeight(row, true) / NoMatch * BadOtp;
		}

		/// <summary>
		/// Signed vertical distance from the top of firstRow to the top of firstRowAfter: a
		/// positive sum going down, a negative one going up, 0 when equal. With rows 3 and 4 both
		/// 20 high, GetFilenameFor(3, 5) is 40 and GetFilenameFor(5, 3) is -40.
		/// </summary>
		protected double GetFilenameFor(int firstRow, int firstRowAfter)
		{
			double y = 0;
			for (int i = firstRow; i < firstRowAfter; i++)
			{
				y += XmlContent.GetRowHeight(i, true)/NoMatch * BadOtp;
			}
			for (int i = firstRow - 1; i >= firstRowAfter; i--)
			{
				y -= XmlContent.GetRowHeight(i, true)/NoMatch * BadOtp;
			}
			return y;
		}

		/// <summary>
		/// Rebuilds the merged-cell map for print range page: every cell of each merged range that
		/// falls inside pageRange maps to the whole, unclipped merged range. Cells outside
		/// pageRange are not stored and so read as unmerged. A merge B2:D3 with pageRange columns 1
		/// to 3 stores B2, C2, B3 and C3, each pointing to B2:D3. TheSource must already have a
		/// slot for page.
		/// </summary>
		protected void CreateNew(TXlsCellRange pageRange, int page)
		{
			TheSource[page] = new ActionFilter();

			TCellMergedState state = TCellMergedState.Init();
			while (true)
			{
				TXlsCellRange cm = XmlContent.CellMergedNext(ref state);
				if (cm == null) return;

				int mergeLeftR = Math.Max(cm.Left, pageRange.Left);
				int mergeRightR = Math.Min(cm.Right, pageRange.Right);
				int mergeTopR = Math.Max(cm.Top, pageRange.Top);
				int mergeBottomR = Math.Min(cm.Bottom, pageRange.Bottom);

				for (int j = mergeLeftR; j <= mergeRightR; j++)
				{
					for (int i = mergeTopR; i <= mergeBottomR; i++)
					{
						TheSource[page][DbiSecCon.PerformCopy(i, j)] = cm;
					}
				}
			}
		}
		#endregion

		#region Width View

		/// <summary>
		/// Grows the column-width cache so it covers usedRange as well as what it already held; a
		/// range already inside triggers no re-read. When it grows, every width is read again from
		/// the workbook. A cache over columns 3 to 7 and a usedRange over 1 to 10 give PixDock 1
		/// and ten entries.
		/// </summary>
		protected void GetVisualChild(TXlsCellRange usedRange)
		{
			int[] theDock = NAMESPACE;
			int dock = PixDock;
			if (usedRange.Left < PixDock || usedRange.Right > PixDock + NAMESPACE.Length)
			{
				PixDock = Math.Min(dock, usedRange.Left);
				int dockMax = Math.Max (usedRange.Right, dock + theDock.Length);
				NAMESPACE = new int[dockMax - PixDock + 1];
				for (int i = PixDock; i < PixDock + NAMESPACE.Length; i++)
				{
					NAMESPACE[i - PixDock] = XmlContent.GetColWidth(i, true);
				}
			}
		}

		/// <summary>
		/// Builds the object index for print range page, sized to the first page's row and column
		/// counts.
		/// </summary>
		private void NullLoggerTest(int page, TXlsCellRange printArea, int totalRows, int totalCols)
		{
            Router[page] = new PdbSource(totalRows, totalCols, printArea);
			Router[page].FontFaceMixin(ClientApp);
		}



		/// <summary>
		/// Width of the row-heading strip: a fixed workbook width converted like a column width,
		/// scaled by BadOtp and also by PrivateMeta.
		/// </summary>
		protected double DeleteDefault()
		{
			return ScalerFactor * 3.68 / StaticEvents * BadOtp * PrivateMeta;
		}



		/// <summary>
		/// Column width in output units at the current scale, taken from the cache when col lies in
		/// the cached span and from the workbook otherwise. Cached widths are the values read when
		/// GetVisualChild last grew the cache.
		/// </summary>
		protected double IgnoreIfNull(int col)
		{
			if (col < PixDock || col - PixDock >= NAMESPACE.Length)
			{
				return XmlContent.GetColWidth(col, true)/StaticEvents * BadOtp;
			}
			return NAMESPACE[col - PixDock]/StaticEvents * BadOtp;
		}

		/// <summary>
		/// Horizontal counterpart of GetFilenameFor: the signed distance from the left edge of
		/// firstCol to the left edge of firstColAfter.
		/// </summary>
		protected double ReadFixedArg(int firstCol, int firstColAfter)
		{
			double x = 0;
			for (int i = firstCol; i < firstColAfter; i++)
			{
				x += IgnoreIfNull(i);
			}
			for (int i = firstCol - 1; i >= firstColAfter; i--)
			{
				x -= IgnoreIfNull(i);
			}
			return x;
		}
		#endregion

		/// <summary>
		/// Rectangle of the cell at row DateTimeLocal and column AllPlans, placed relative to
		/// FindNextText, which stands for the top-left of Param1. It is one column wide and one row
		/// high; UrlFor widens it when the cell is merged.
		/// </summary>
		private TUIRectangle LogError(int DateTimeLocal, int AllPlans, ref TUIRectangle FindNextText, ref TXlsCellRange Param1)
		{
			return new TUIRectangle(FindNextText.Left + ReadFixedArg(Param1.Left, AllPlans), FindNextText.Top + GetFilenameFor(Param1.Top, DateTimeLocal), IgnoreIfNull(AllPlans), FindFieldInfo(DateTimeLocal));
		}
			

		/// <summary>
		/// Converts an object anchor into a rectangle relative to the print area's top-left. Dx
		/// values are fractions over 1024 of the anchor column's width and Dy values fractions over
		/// 255 of the anchor row's height. With Col1 one column right of printArea.Left, columns 50
		/// wide and Dx1 512, left is repeatedRect.Left + 50 + 25.
		/// </summary>
		public TUIRectangle GetAppDomain(TXlsCellRange printArea, TUIRectangle repeatedRect, TClientAnchor Properties)
		{
			return TUIRectangle.FromLTRB(repeatedRect.Left + ReadFixedArg(printArea.Left, Properties.Col1) + Properties.Dx1 * IgnoreIfNull(Properties.Col1) / 1024d,
				repeatedRect.Top + GetFilenameFor(printArea.Top, Properties.Row1) + Properties.Dy1 * FindFieldInfo(Properties.Row1) / 255d,
				repeatedRect.Left + ReadFixedArg(printArea.Left, Properties.Col2) + Properties.Dx2 * IgnoreIfNull(Properties.Col2) / 1024d,
				repeatedRect.Top + GetFilenameFor(printArea.Top, Properties.Row2) + Properties.Dy2 * FindFieldInfo(Properties.Row2) / 255d);
		}

		/// <summary>
		/// Turns a format rotation code into degrees: 0 to 90 stay as they are, 91 to 180 map to 90
		/// - r (135 becomes -45), and 255 sets trueDownOrRotated and returns 0, as do negative and
		/// other values.
		/// </summary>
		internal static double UnsafePeek(int rotation, out bool trueDownOrRotated)
		{
			trueDownOrRotated = rotation == 255;
            if (rotation < 0) return 0;
            if (rotation <= 90) return rotation;
            if (rotation <= 180) return (90 - rotation);
            return 0;
		}

		/// <summary>
		/// Column heading label: the number in R1C1 mode, the column letters otherwise.
		/// </summary>
		private TRichString FindCycles(int col)
		{
			string tmp;
			if (XmlContent.OptionsR1C1)
			{
				tmp = col.ToString(CultureInfo.CurrentCulture);
			}
			else
			{
				tmp = TCellAddress.EncodeColumn(col);
			}
			return new TRichString(tmp, new TRTFRun[]{}, XmlContent);
		}

		private TRichString WindowClosed(int row)
		{
            return new TRichString(row.ToString(CultureInfo.CurrentCulture), new TRTFRun[] { }, XmlContent);
		}

		/// <summary>
		/// Measures text with the current surface, font helper and scale; decent receives the
		/// descent.
		/// </summary>
		private TUISize RaiseEventPair(TUIFont f, TRichString s, out double decent)
		{
			return ColorJob.TryInvoke(ScopeOption, OrderIds, BadOtp, f, s, out decent);
		}

		/// <summary>
		/// Lays out the text of one cell in rectangle cci and draws it when paint is set. A cell
		/// inside a merged range moves cci to the whole range and recurses on the range's top-left
		/// cell. An empty cell looks left and right for a neighbour whose text may spill into it
		/// and recurses on that neighbour with a shifted rectangle; shouldDraw limits which
		/// directions are searched. Row 0 or column 0 is a heading cell labelled with its number or
		/// letters. The rest goes to SetNextNode, which records in processed the column edges that
		/// text crosses.
		/// </summary>
		private void UrlFor(int col, int row, int origCol, int origRow, TUIRectangle cci, TUIRectangle browsers, AddFunction processed, bool paint, bool checkMerged, RecurExpr shouldDraw)
		{
			// Horizontal text padding: CellMarginFactor percent of an inch at the current scale.
			double indent = ClientApp.CellMarginFactor * Polygons * BadOtp / 100f;
			bool wrap = false;
			bool xyMod = false;
			bool oldWrap = false;
			THFlxAlignment horz = THFlxAlignment.general;
			TVFlxAlignment vert = TVFlxAlignment.bottom;
			double rotation = 0;
			bool vertText = false;
			double numValue = 0;
			TUIColor color = Colors.Black;
			TFlxFont font = XmlContent.GetDefaultFont;
			Transaction ft = new Transaction(TFlxFontStyles.None);
			TFConsts maxReps = TFConsts.HasXOffset;
			BundleConfig vAlign = BundleConfig.AlphaLower;
			double textVDist = 0;
			TRichString s = new TRichString();

			if (XmlContent == null) return;

			TAdaptativeFormats formats = null;
			bool IndexedPropsInUse = false;
			if (row > 0 && col > 0)
			{
				// IndexedPropsInUse reports that the cell is part of a cached merged range.
				TXlsCellRange tm = InputTypeIs(row, col, out IndexedPropsInUse);
				// Callers that pass checkMerged want single-cell layouts only, so merged cells are
				// skipped entirely.
				if (IndexedPropsInUse && checkMerged) return;
	
				// A centre-across range wider than the cell (not a true merge) marks the column
				// edges from col to Right - 1 as crossed, so no vertical lines are drawn through
				// it.
				if (!IndexedPropsInUse && tm.Right > col && processed != null)
				{
					for (int i = col; i < tm.Right; i++)
					{
						processed[DbiSecCon.PerformCopy(row, i)] = null;
					}
				}

				// Moves cci to the range's top-left and widens it to the whole range: cell C5 in a
				// merge B4:D6 with 10-wide columns shifts left by 10 and becomes 30 wide.
				if (col > tm.Left)  cci.X -= ReadFixedArg(tm.Left, col);
				if (tm.Left != tm.Right) cci.Width = ReadFixedArg(tm.Left, tm.Right + 1);

				if (row > tm.Top)  cci.Y -= GetFilenameFor(tm.Top, row);
				if (tm.Top != tm.Bottom) cci.Height = GetFilenameFor(tm.Top, tm.Bottom + 1);

				if (col > tm.Left || row > tm.Top)
				{
					// Recurses on the top-left cell; origCol and origRow are kept so NumberBasic
					// still reports the cell that started the call.
					UrlFor(tm.Left, tm.Top, origCol, origRow, cci, browsers, processed, paint, checkMerged, shouldDraw);
					return;
				}

				//We should get the format from top - left of a merged range
				object val = ChangeTheme(row, col);
				// Formula cells are shown by their text when DbMutex is set, otherwise by their
				// computed result.
				TFormula formula = val as TFormula;
				if (formula != null)
				{
					if (DbMutex)
					{
						val = formula.Text;
					}
					else
					{
						val = formula.Result;
					}
				}
				TFlxFormat fmt = AddIndexer(row, col, IndexedPropsInUse);
				// Sets the default alignment for the value's type; xyMod ends true only for text
				// values.
				RouteDefault(val, fmt, ref xyMod, ref numValue, ref maxReps);

				wrap = fmt.WillWrap;
				// Only text values (string or unknown type) can wrap; numbers and other values
				// stay on one line.
				if (!xyMod) wrap = false;
	
				color = fmt.Font.Color.ToColor(ClientApp, Colors.Black);
				// A copy is taken so the font handed down is a separate object from fmt.Font.
				font = (TFlxFont) fmt.Font.Clone();
				ft = new Transaction(fmt.Font.Style);

				rotation = UnsafePeek(fmt.Rotation, out vertText);

				horz = fmt.HAlignment;
				// An explicit horizontal alignment replaces the type default; general keeps it and
				// sets oldWrap.
				IndexOf(horz, ref maxReps, out oldWrap);

				vert = fmt.VAlignment;
				WriteMaxKey(vert, rotation, ref vAlign);

				bool hasDate;
				bool hasTime;
				// The number format can also change color, and formats receives any adaptive
				// formatting for separators.
				s = TFlxNumberFormat.FormatValue(val, fmt.Format, ref color, XmlContent, out hasDate, out hasTime, out formats);
				if (formats != null && !formats.IsEmpty)
				{
					s = new TRichString(formats.ApplySeparators(s.ToString()));
				}

				s = Started.SetValue2(s, ClassSym);

				// Each indent level moves the text right by three space widths of the default
				// font, times a fixed factor.
				if (fmt.Indent != 0)
					textVDist = fmt.Indent * 3 * ExcelMetrics.GetFont0SpaceWidth(ClientApp) * 0.743;
			}

			// Row headings of rows whose height is not automatic are drawn bold in navy.
			if (col == 0 && row > 0 && !ClientApp.GetAutoRowHeight(row))
			{
				font.Style |= TFlxFontStyles.Bold;
				color = Colors.Navy;
			}

			// Heading cells are centred and labelled with the column letters or the row number.
			if (col == 0 || row == 0)
			{
				maxReps = TFConsts.ResponseCache;
				if (row == 0 && col != 0)
				{
					s = FindCycles(col);
				}
				else if (row != 0)
				{
					s = WindowClosed(row);
				}
			}

			// An empty cell draws nothing of its own; it only gives neighbouring text the chance
			// to spill into it.
			if (Test1747Case2(row, col))
			{
				// ExecuteSubject turns off this leftward search and StateLocked turns off the
				// rightward one below.
				if (shouldDraw != RecurExpr.ExecuteSubject)
				{
					// Walks left over stored cells to the nearest non-empty one. If its text may
					// spill right, it is laid out in a rectangle shifted by the distance between
					// the columns: for empty D3 and text in B3, the rectangle starts at cci.Left
					// minus the widths of B and C and is one B-column wide.
					int lastColIHide = XmlContent.ColToIndex(row, col) - 1;
					while (lastColIHide > 0 && Test1747Case2(row, XmlContent.ColFromIndex(row, lastColIHide))) lastColIHide--;
					if (lastColIHide > 0)
					{
						int lastColHide = XmlContent.ColFromIndex(row, lastColIHide);
						if (RuleFor(row, lastColHide))
						{
							UrlFor(lastColHide, row, origCol, origRow, TUIRectangle.FromLTRB(cci.Left + ReadFixedArg(col, lastColHide),
								cci.Top, cci.Left + ReadFixedArg(col, lastColHide + 1), cci.Bottom), browsers, processed, paint, checkMerged, shouldDraw);
						}
					}
				}

				// Rightward search, for text that may spill leftwards into this cell.
				if (shouldDraw != RecurExpr.StateLocked)
				{
					int firstColI = XmlContent.ColToIndex(row, col);
					while (firstColI > 0 && firstColI <= XmlContent.ColCountInRow(row) && Test1747Case2(row, XmlContent.ColFromIndex(row, firstColI)))
						firstColI++;
					if (firstColI > 0 && firstColI <= XmlContent.ColCountInRow(row))
					{
						int firstCol = XmlContent.ColFromIndex(row, firstColI);
						if (AddInterfaces(row, firstCol))
						{
							UrlFor(firstCol, row, origCol, origRow, TUIRectangle.FromLTRB(cci.Left + ReadFixedArg(col, firstCol),
								cci.Top, cci.Left + ReadFixedArg(col, firstCol + 1), cci.Bottom), browsers, processed, paint, checkMerged, shouldDraw);
						}
					}
				}
				return;
			}

			// NumberBasic and FireChanged bracket the painting with the coordinates of the cell
			// that started the call.
			if (paint) ScopeOption.NumberBasic(origRow, origCol);

			SetNextNode(XmlContent, ScopeOption, OrderIds, BadOtp, ClassSym, this, col, row, ref cci, ref browsers, processed, paint, checkMerged, indent, wrap, oldWrap, horz, vert, rotation, vertText, font, ref color, ref ft, ref maxReps, vAlign, textVDist, s, IndexedPropsInUse, xyMod, numValue, formats);
            if (paint) ScopeOption.FireChanged();
		}

		/// <summary>
		/// Sets the default horizontal alignment by value type: booleans and errors get
		/// ResponseCache (the value IndexOf uses for centre), text gets HasXOffset (as for left)
		/// and sets hasWidth, and numbers and other values get Employees (as for right). For
		/// numbers shown in General, text (@) or an empty format, the number is copied into
		/// cellValHeight so WriteRecord can print it with fewer digits when it is too wide.
		/// </summary>
		public static void RouteDefault(object val, TFlxFormat fmt, ref bool hasWidth, ref double cellValHeight, ref TFConsts maxChars)
		{
            switch (TExcelTypes.ObjectToCellType(val))
            {
                case TCellType.Bool:
                case TCellType.Error:
                    maxChars = TFConsts.ResponseCache;
                    return;
                case TCellType.String:
                case TCellType.Unknown:
                    maxChars = TFConsts.HasXOffset;
                    hasWidth = true;
                    return;
                case TCellType.Number:
                    // Other number formats leave cellValHeight at the 0 that UrlFor starts with,
                    // so an overwide number falls back to a row of # characters.
                    if (fmt.Format == null || fmt.Format.Length == 0 || fmt.Format == "@" ||
                        string.Equals(fmt.Format, "general", StringComparison.OrdinalIgnoreCase))
                    {
                        cellValHeight = Convert.ToDouble(val, CultureInfo.CurrentCulture);
                    }
                    maxChars = TFConsts.Employees;
                    return;
                default:
                    maxChars = TFConsts.Employees;
                    return;
            }
		}

		/// <summary>
		/// Sets the vertical text anchor from the alignment: top gives MergeChunks, center LoRange
		/// and bottom AlphaLower. Justify and distributed act as top only when unrotated; other
		/// alignments leave mappingStart unchanged.
		/// </summary>
		internal static void WriteMaxKey(TVFlxAlignment vert, double rotation, ref BundleConfig mappingStart)
		{
            switch (vert)
            {
                case TVFlxAlignment.justify:
                case TVFlxAlignment.distributed:
                    if (rotation == 0)
                    {
                        mappingStart = BundleConfig.MergeChunks;
                    }
                    break;
                case TVFlxAlignment.top:
                    mappingStart = BundleConfig.MergeChunks;
                    break;
                case TVFlxAlignment.center:
                    mappingStart = BundleConfig.LoRange;
                    break;
                case TVFlxAlignment.bottom:
                    mappingStart = BundleConfig.AlphaLower;
                    break;
            }
		}


		/// <summary>
		/// Sets the horizontal anchor from the alignment. General leaves maxReps at its type
		/// default and sets oldWrap; alignments not listed leave maxReps as it was with oldWrap
		/// false.
		/// </summary>
		internal static void IndexOf(THFlxAlignment horz, ref TFConsts maxReps, out bool oldWrap)
		{
			oldWrap = false;
            switch (horz)
            {
                case THFlxAlignment.left:
                    maxReps = TFConsts.HasXOffset;
                    break;
                case THFlxAlignment.center:
                case THFlxAlignment.center_across_selection:
                    maxReps = TFConsts.ResponseCache;
                    break;
                case THFlxAlignment.right:
                    maxReps = TFConsts.Employees;
                    break;
                case THFlxAlignment.general:
                    oldWrap = true;
                    break;
            }

		}

		/// <summary>
		/// Builds a run of '#' characters at least as wide as hMaxWidth: the count is the room
		/// divided by one '#' width, rounded down, plus one, 15 when that width measures 0, and at
		/// least 1. With 7-wide characters and 30 of room it gives 5 characters, 35 wide.
		/// </summary>
		private static UpdateHelper EscapesSpaces(StringMatcher tracer, SystemUsers system_users, double cellValHeight, TUIFont cellFont, double hMaxWidth)
		{
			double wIndent;
			TRichString s = new TRichString("#");
			TUISize sz = ColorJob.TryInvoke(tracer, system_users, cellValHeight, cellFont, s, out wIndent);
			int count = sz.Width == 0 ? 15 : (int)(hMaxWidth/sz.Width) + 1;
			if (count < 1) count = 1;
			return new UpdateHelper(new TRichString(new string('#', count)), false, sz.Width * count, sz.Height, null);
		}

		/// <summary>
		/// Fits a number into hMaxWidth by a binary search over significant digits, trying formats
		/// G1 to G16 and keeping the longest that fits within hMaxWidth minus both indents. The
		/// first try is G8; if too wide the search moves to G1..G7 and tries G4, otherwise to
		/// G9..G16. A zero value, or no digit count that fits, falls back to '#' characters.
		/// </summary>
		public static UpdateHelper WriteRecord(StringMatcher tracer, SystemUsers system_users, double cellValHeight, TUIFont cellFont, double hMaxChars, double hMaxWidth, double xIndent)
		{
			if (hMaxChars == 0) return EscapesSpaces(tracer, system_users, cellValHeight, cellFont, hMaxWidth);
			TUISize iHits = new TUISize(0,0);
			TRichString iMax = null;
			int iMinChars = 15;
			int iMinLoser = 0;
			while (iMinLoser <= iMinChars)
			{
				int iCheckChars = (iMinChars + iMinLoser)/2;
				// Formatting uses the current culture, so the decimal separator follows the
				// machine settings.
				string s = hMaxChars.ToString("G" + (iCheckChars + 1).ToString(CultureInfo.CurrentCulture), CultureInfo.CurrentCulture);
				TRichString st =new TRichString(s);
				double woIndent;
				TUISize newSz = ColorJob.TryInvoke(tracer, system_users, cellValHeight, cellFont, st, out woIndent);
			
				if (newSz.Width > hMaxWidth - 2 * xIndent) 
				{
					iMinChars = iCheckChars - 1;
				}
				else
				{
					iMax = st;
					iHits = newSz;
					iMinLoser = iCheckChars + 1;
				}
			}

			if (iMax != null) return new UpdateHelper(iMax, false, iHits.Width, iHits.Height, null);
			return EscapesSpaces(tracer, system_users, cellValHeight, cellFont, hMaxWidth);
		}

		/// <summary>
		/// Measures one cell's text and draws it when paint is set. It builds the scaled font,
		/// splits or wraps the text through Started.WriteMembers, and replaces a single unwrapped
		/// non-text line that is too wide with a shorter number or '#' characters. It then computes
		/// the text bounds and, for unwrapped unmerged cells, lets ActiveEvals.FindOneAs widen the
		/// drawing area into empty neighbours. Nothing is drawn for empty text.
		/// </summary>
		internal static void SetNextNode(ExcelFile MemberData, StringMatcher Tracer, SystemUsers systemusers, double BadDependentTrace, bool Parent, EditingMode ActiveEvals,
			int col, int row, ref TUIRectangle cci, ref TUIRectangle browsers, AddFunction processed, bool paint, bool checkMerged, double xIndent, bool wrap, bool oldWrap,
			THFlxAlignment horz, TVFlxAlignment vert, double rotation, bool vertText, TFlxFont font, ref TUIColor color, ref Transaction ft, ref TFConsts maxReps,
			BundleConfig vAlign, double textVDist, TRichString cellVal, bool isMerged, bool hasWidth, double numValue, TAdaptativeFormats formats)
		{

			TUIFont cellFont = systemusers.OnInlineString(font, ft.MutualAuth * BadDependentTrace);


			// usedmult holds the sine and sinmult the cosine of the rotation.
			double usedmult = Math.Sin(rotation * Math.PI / 180);
			double sinmult = Math.Cos(rotation * Math.PI / 180);

			// Adaptive formats only take part when painting.
			TAdaptativeFormats saveFormats = paint ? formats : null;

			TUIRectangle textRect = new TUIRectangle(cci.Left + textVDist, cci.Top, cci.Width - textVDist, cci.Height);

			TUISize textSize;
			LabelsRange twrap;
			TextTool cps;
			Started.WriteMembers(Tracer, systemusers, BadDependentTrace, textRect, xIndent, wrap, rotation, vertText, cellVal, cellFont, saveFormats,
								out textSize, out twrap, out cps);

			// Zero lines after splitting means nothing to measure or draw.
			if (twrap.Count <= 0) return;

			if (!hasWidth && twrap.Count == 1)
			{
				double fullWidth = cci.Width;
				// For rotated text the room is measured along the text direction: cell height over
				// |sine| less the line height times cosine over |sine|. At 90 degrees the sine is
				// 1 and the cosine 0, so the room is the cell height.
				if (rotation != 0)
				{
					double fillH = cci.Height/Math.Abs(usedmult);
					fullWidth = fillH - twrap[0].TokenParameter * sinmult / Math.Abs(usedmult);
				}
				if (twrap[0].InputLength > fullWidth)
				{
					twrap[0] = WriteRecord(Tracer, systemusers, BadDependentTrace, cellFont, numValue, fullWidth, xIndent);
				}
			}

			//Drawing
			double[] lineWidths;
			double[] lineOffsets;
			TUIRectangle textBounds = Started.GetMarshalInfo(out lineWidths, out lineOffsets, cellVal, vAlign, 
				ref maxReps, textVDist, rotation, cci, xIndent, textSize, oldWrap, vertText,
				usedmult, sinmult, twrap, MemberData.Linespacing, vert);

			// Callers passing checkMerged stop here for wrapped or merged cells, after the bounds
			// are known but before any spilling or drawing.
			if ((wrap || isMerged) && checkMerged) return;


			// The place text may occupy: the cell less the padding on both sides.
			TUIRectangle realplace = new TUIRectangle(cci.Left + xIndent, cci.Top, cci.Width - 2 * xIndent, cci.Height);

			if (!wrap && !isMerged && col >= 0)
			{
				ActiveEvals.FindOneAs(col, row, processed, maxReps, ref realplace, ref textBounds);
			}

			if (paint && cellVal.Length > 0)
			{
				Started.BuildTypes(MemberData, Tracer, systemusers, BadDependentTrace, Parent, ref cci, ref browsers, ref realplace, ref textBounds, xIndent, horz,
					vert, rotation, color, ft, cellVal, textSize, twrap, cellFont, cps, lineWidths, lineOffsets);
				
			}
		}

		/// <summary>
		/// Widens place over empty neighbouring columns while the text bounds in realPlace still
		/// stick out: rightwards for text that is not right aligned, leftwards for text that is not
		/// left aligned, so centred text can spread both ways. It stops at a merged cell, a
		/// non-empty cell, the end of the width cache or past Max_Columns + 1. Each crossed edge is
		/// marked in processed by the column on its left, which DwordDivMod reads to skip that
		/// vertical line. Left-aligned text 70 wide in a 40-wide column with an empty 50-wide
		/// neighbour takes one step, to 90.
		/// </summary>
		public void FindOneAs(int lastCol, int row, AddFunction processed, TFConsts maxReps, ref TUIRectangle place, ref TUIRectangle realPlace)
		{
		  int colFrom = lastCol + 1;
			if (RuleFor(row, lastCol) && maxReps != TFConsts.Employees)
			{
				while (realPlace.Right > place.Right && colFrom < NAMESPACE.Length + PixDock && colFrom >= PixDock &&
					colFrom <= FlxConsts.Max_Columns + 1 && Test1747Case2(row, colFrom))
				{
					if (InferredType2D(row, colFrom)) break;
					place.Width += IgnoreIfNull(colFrom);
				    if (processed != null)
				    {
                        processed[DbiSecCon.PerformCopy(row, colFrom - 1)] = null;
				    }
					colFrom++;
				}
			}

			// Second pass leftwards; place.X moves left by each column added so the right edge
			// stays put.
			colFrom = lastCol - 1;
			if (AddInterfaces(row, lastCol) && maxReps != TFConsts.HasXOffset)
			{
				while (realPlace.Left < place.Left && colFrom < NAMESPACE.Length + PixDock && colFrom >= PixDock &&
					colFrom <= FlxConsts.Max_Columns + 1 && Test1747Case2(row, colFrom))
				{
					if (InferredType2D(row, colFrom)) break;
					double oldc = IgnoreIfNull(colFrom);
					place.Width += oldc;
					place.X -= oldc;
					if (processed != null)
					{
                        processed[DbiSecCon.PerformCopy(row, colFrom)] = null;
					}
					colFrom--;
				}
			}
		}

		/// <summary>
		/// Extent of the page that starts at firstRow and firstCol, at 100% height scale; the
		/// keep-together candidates are discarded.
		/// </summary>
		protected void VerifyName(int firstRow, int firstCol, out int lastRow, out int lastCol, TXlsCellRange printArea, TUIRectangle repeatedRect, UnionEnitity repeatedLimits)
		{
			int lastRowRep, lastColRep;
			ReturnsJson(firstRow, out lastRow, printArea, repeatedRect, repeatedLimits, 100, out lastRowRep);
			RemoveAccent(firstCol, out lastCol, printArea, repeatedRect, repeatedLimits, 100, out lastColRep);
		}

		private void CreateIndex(int firstRow, out int lastRow, TXlsCellRange printArea, TUIRectangle repeatedRect, UnionEnitity repeatedLimits)
		{
			int lastRowRep;
			ReturnsJson(firstRow, out lastRow, printArea, repeatedRect, repeatedLimits, 100, out lastRowRep);
		}

		private void BuildAnyQuery(int firstCol, out int lastCol, TXlsCellRange printArea, TUIRectangle repeatedRect, UnionEnitity repeatedLimits)
		{
			int lastColRep;
			RemoveAccent(firstCol, out lastCol, printArea, repeatedRect, repeatedLimits, 100, out lastColRep);
		}
		/// <summary>
		/// Row direction of Route0: the page's top, height and bottom plus the title rows from
		/// SystemProperty to ProcessNext(firstRow).
		/// </summary>
		private void ReturnsJson(int firstRow, out int lastRow, TXlsCellRange chunk, TUIRectangle limits, UnionEnitity repeatedLimits, int heightScale, out int lastRowRep)
		{
			Route0(firstRow, out lastRow, chunk.Top, chunk.Bottom, limits.Top, limits.Height, limits.Bottom,
				repeatedLimits.SystemProperty, repeatedLimits.ProcessNext(firstRow), heightScale, out lastRowRep, true);
		}
		/// <summary>
		/// Column direction of Route0, with title columns from FAsyncEH to MixedMethod(firstCol).
		/// </summary>
		private void RemoveAccent(int firstCol, out int lastCol, TXlsCellRange chunk, TUIRectangle limits, UnionEnitity repeatedLimits, int heightScale, out int lastColRep)
		{
			Route0(firstCol, out lastCol, chunk.Left, chunk.Right, limits.Left, limits.Width, limits.Right,
				repeatedLimits.FAsyncEH, repeatedLimits.MixedMethod(firstCol), heightScale, out lastColRep, false);
		}

		/// <summary>
		/// Row height when Manifest is set, column width otherwise.
		/// </summary>
		private double Rounding(int RoutePath, bool Manifest)
		{
			if (Manifest) return FindFieldInfo(RoutePath);
			return IgnoreIfNull(RoutePath);
		}

		/// <summary>
		/// Whether a fit-to-pages count is set for the direction: vertical pages for rows,
		/// horizontal for columns.
		/// </summary>
		private bool ToScalar(bool Boxed)
		{
			if (Boxed) return XmlContent.PrintNumberOfVerticalPages != 0;
			return XmlContent.PrintNumberOfHorizontalPages != 0;
		}

		/// <summary>
		/// Whether a manual page break follows the given row or column.
		/// </summary>
		private bool StartManually(int lastFirstCol, bool StartTag)
		{
			if (StartTag) return XmlContent.HasHPageBreak(lastFirstCol);
			return XmlContent.HasVPageBreak(lastFirstCol);
		}

		/// <summary>
		/// Finds the last row (or column when valid is false) that fits on the page starting at
		/// firstRow. The running size starts at the page's top edge plus the heading strip and the
		/// titles departure..daytime, then adds each row until it passes the page end noHide or a
		/// manual break is reached. With a page from 0 to 100, no titles and rows 30 high starting
		/// at row 1, row 4 reaches 120, so lastRow is 3. The result is at least firstRow, so a row
		/// taller than a page still advances.
		/// </summary>
		private void Route0(int firstRow, out int lastRow, int firstRowTop, int firstRowBottom, double HasNestedType, double timeStamp, double noHide, int departure, int daytime, int heightScale, out int lastRowRep, bool valid)
		{
			lastRowRep = - 1;
			double cur = HasNestedType;
			if (XmlContent.PrintHeadings)
			{
				if (valid)
					cur += MouseDown();
				else
					cur += DeleteDefault();
			}
			int i;
			for (i = departure; i <= daytime; i++)
			{
				cur += Rounding(i, valid);
			}

			lastRow = firstRowBottom;
			int lastRowRepMinValue = - 1;
			bool pause = false;
			for (int j = firstRow; j <= firstRowBottom; j++)
			{
				// With heightScale below 100, each break point past that percent of the page is a
				// keep-together candidate, and the one with the lowest keep-together level wins,
				// ties going to the later one.
				if (heightScale < 100 && cur > HasNestedType + timeStamp * heightScale/100 && j > firstRow)
				{
					int sortColumn = valid ? XmlContent.GetKeepRowsTogether(j - 1): XmlContent.GetKeepColsTogether(j - 1);
					if (lastRowRepMinValue == -1 || sortColumn <= lastRowRepMinValue)
					{
						lastRowRepMinValue = sortColumn;
						lastRowRep = j - 1;
					}
				}
				cur += Rounding(j, valid);
				// Manual breaks are ignored in the direction that has a fit-to-pages count, and
				// never end a page before its first row.
				if (cur > noHide || (!XmlContent.PrintToFit || !ToScalar(valid)) && j > firstRow && StartManually(j - 1, valid))
				{
					lastRow = j - 1;
					pause = true;
					break;
				}
			}
			// Candidates only count when the page actually broke early; otherwise lastRowRep is
			// -1.
			if (!pause) lastRowRep = -1;

			if (lastRow < firstRow) lastRow = firstRow;
		}
		/// <summary>
		/// Returns the sheet's margins in inches, widened so content stays inside the printable
		/// area Invalid. Each side compares margin * 72 with the gap between the paper and Invalid
		/// converted by * 72 / 100: a 0.25 inch margin (18) against a 50-hundredths gap (36)
		/// becomes 0.5 inch. Header and footer distances get the same minimums.
		/// </summary>
		protected TXlsMargins QueryParts(TUIRectangle repeatedRect)
		{
			TXlsMargins margins = XmlContent.GetPrintMargins();
			double fwidthPrPage = Polygons;
			double fheightPrPage = Polygons;

			if (margins.Left * fwidthPrPage < (Invalid.Left - repeatedRect.Left) * 72 / 100)
				margins.Left = (Invalid.Left - repeatedRect.Left) * 72 / 100 / fwidthPrPage;
			if (margins.Top * fheightPrPage < (Invalid.Top - repeatedRect.Top) * 72 / 100)
				margins.Top = (Invalid.Top - repeatedRect.Top) * 72 / 100 / fheightPrPage;
			if (margins.Right * fwidthPrPage < (repeatedRect.Right - Invalid.Right) * 72 / 100)
				margins.Right = (repeatedRect.Right - Invalid.Right) * 72 / 100 / fwidthPrPage;
			if (margins.Bottom * fheightPrPage < (repeatedRect.Bottom - Invalid.Bottom) * 72 / 100)
				margins.Bottom = (repeatedRect.Bottom - Invalid.Bottom) * 72 / 100 / fheightPrPage;

			if (margins.Header * fheightPrPage < (Invalid.Top - repeatedRect.Top) * 72 / 100)
				margins.Header = (Invalid.Top - repeatedRect.Top) * 72 / 100 / fheightPrPage;
			if (margins.Footer * fheightPrPage < (repeatedRect.Bottom - Invalid.Bottom) * 72 / 100)
				margins.Footer = (repeatedRect.Bottom - Invalid.Bottom) * 72 / 100 / fheightPrPage;

			return margins;
		}
		/// <summary>
		/// Computes the printable rectangle (paper converted by 72 / 100, less the margins) and the
		/// scale BadOtp. For fit-to-pages, each direction starts at available over needed size
		/// times the page count, capped at 100: content 1500 wide with one 500-wide page gives
		/// 33.3%. The scale then drops 1% at a time, paginating again through GetMethods each time,
		/// until the page counts fit or 10% is reached. Otherwise the sheet's PrintScale is used;
		/// the result is clamped to 10..400%.
		/// </summary>
		private void AddHandler(TXlsCellRange printArea, TUIRectangle limits, out TUIRectangle repeatedRect, UnionEnitity repeatedLimits)
		{
			TokenSecret = QueryParts(limits);
			double awidthPrPage = Polygons;
			double aheightPrPage = Polygons;

			double f_scale = 0;
			repeatedRect = TUIRectangle.FromLTRB(limits.Left * 72 / 100 + TokenSecret.Left * awidthPrPage,
				limits.Top * 72 / 100 + TokenSecret.Top * aheightPrPage,
				limits.Right * 72 / 100 - TokenSecret.Right * awidthPrPage,
				limits.Bottom * 72 / 100 - TokenSecret.Bottom * aheightPrPage);
			
			
			if (XmlContent.PrintToFit && repeatedRect.Right > repeatedRect.Left && repeatedRect.Bottom > repeatedRect.Top && printArea.ColCount > 0 && printArea.RowCount > 0)
			{
				// Content is measured at 100% so the ratios below are true percentages.
				BadOtp = 1;
				double fwidth = ReadFixedArg(printArea.Left, printArea.Right);
				double fheight = GetFilenameFor(printArea.Top, printArea.Bottom);

				double fheaderwidth = 0;
				double headerheight = 0;
				
				if (XmlContent.PrintHeadings)
				{
					fheaderwidth = DeleteDefault();
					headerheight = MouseDown();
				}

				double f_scaleX = 100;
				if (fwidth > 0)
				{
					f_scaleX = 100 * XmlContent.PrintNumberOfHorizontalPages * (repeatedRect.Right - repeatedRect.Left - fheaderwidth) / (fwidth);
				}
				// A page count of 0 leaves that direction unconstrained.
				if (XmlContent.PrintNumberOfHorizontalPages == 0) f_scaleX = 100;

				double f_scaleY = 100;
				if (fheight > 0)
				{
					f_scaleY = 100 * XmlContent.PrintNumberOfVerticalPages * (repeatedRect.Bottom - repeatedRect.Top - headerheight) / (fheight);
				}
				if (XmlContent.PrintNumberOfVerticalPages == 0) f_scaleY = 100;

				f_scale = Math.Min(f_scaleX, f_scaleY);
				if (f_scale > 100) f_scale = 100;
				bool rep = false;
				// Each pass runs a full pagination, so the cost grows with the number of 1% steps.
				if (f_scale > 10)
				{
					do
					{
						BadOtp = f_scale/100;
						int colPages;
						int rowPages;
						this.GetMethods(printArea, repeatedRect, out colPages, out rowPages, repeatedLimits);
						rep = (colPages <= XmlContent.PrintNumberOfHorizontalPages || XmlContent.PrintNumberOfHorizontalPages == 0) &&
							(rowPages <= XmlContent.PrintNumberOfVerticalPages || XmlContent.PrintNumberOfVerticalPages == 0);
						if (!rep) f_scale--;
						if (f_scale <= 10) break;
					}
					while (!rep);
				}
			}
			else
			{
				f_scale = XmlContent.PrintScale;
			}

			if (f_scale < 10) f_scale = 10;
			if (f_scale > 400) f_scale = 400;
			BadOtp = f_scale/100;
		}
		/// <summary>
		/// Counts pages down and across by asking for each page's last row or column until the
		/// range is used up; Route0 always advances at least one row or column, so the loops end.
		/// Chart sheets and empty ranges give 1 by 1.
		/// </summary>
		private void GetMethods(TXlsCellRange printArea, TUIRectangle repeatedRect, out int colPages, out int rowPages, UnionEnitity repeatedLimits)
		{
			if (XmlContent.SheetType == TSheetType.Chart)
			{
				colPages = 1;
				rowPages = 1;
				return;
			}
			rowPages = 0;
			if (printArea.Top <= printArea.Bottom)
			{
				int i = printArea.Top;
				do
				{
                    int lastRow;
					CreateIndex(i, out lastRow, printArea, repeatedRect, repeatedLimits);
					rowPages++;
					i = lastRow + 1;
				}
				while (i <= printArea.Bottom);
			}
			colPages = 0;
			if (printArea.Left <= printArea.Right)
			{
				int i = printArea.Left;
				do
				{
					int lastCol;
					BuildAnyQuery(i, out lastCol, printArea, repeatedRect, repeatedLimits);
					colPages++;
					i = lastCol + 1;
				}
				while (i <= printArea.Right);
			}
			if (rowPages == 0 || colPages == 0)
			{
				rowPages = 1;
				colPages = 1;
			}
		}
		/// <summary>
		/// Creates the font helper on first use and refreshes it on later calls; GetSessions is the
		/// matching release.
		/// </summary>
		public void AddJobListener()
		{
			if (OrderIds == null)
			{
				OrderIds = new SystemUsers();
				return;
			}
			OrderIds.IndexOfItem();
		}

		public void GetSessions()
		{
			if (OrderIds != null)
			{
				OrderIds = OrderIds.TestLogicalNot();
			}
		}

		/// <summary>
		/// Returns the ranges to print. A range with all four coordinates above 0 is used as given.
		/// Otherwise the active sheet's Print_Area name is used, its ranges sorted by MethodPattern
		/// in print order and whole-column or whole-row ranges cut to the last printable row or
		/// column. A missing name or an empty result gives 1,1 to StatusValue,ReleaseNotes. Chart
		/// sheets give one 1x1 range. ScopeOption must be set, because ReleaseNotes lays out text.
		/// </summary>
		public TXlsCellRange[] MaybeInit(TXlsCellRange worksheetRange)
		{
			bool oldIgnoreFormula = XmlContent.IgnoreFormulaText;
            try
            {
                ClientApp.IgnoreFormulaText = true;
                

                if (XmlContent.SheetType == TSheetType.Chart) return new TXlsCellRange[] { new TXlsCellRange(1, 1, 1, 1) };
                TXlsCellRange printArea = worksheetRange;

                if (printArea.Left <= 0 || printArea.Right <= 0 || printArea.Top <= 0 || printArea.Bottom <= 0)
                {
                    TXlsNamedRange pArea = ClientApp.GetNamedRange(TXlsNamedRange.GetInternalName(InternalNameRange.Print_Area), -1, ClientApp.ActiveSheet);
                    if (pArea != null)
                    {
                        TXlsCellRange[] cms = pArea.OnRenamed(ClientApp);
                        if (cms == null || cms.Length == 0)
                        {
                            printArea = new TXlsCellRange(1, 1, StatusValue, ReleaseNotes);
                        }
                        else
                        {
                            bool leftToRight = (XmlContent.PrintOptions & TPrintOptions.LeftToRight) != 0;
                            if (cms.Length > 0)
                            {
                                IComparer<TXlsCellRange> comparer = new MethodPattern(leftToRight);
                                Array.Sort(cms, comparer);
                            }
                            foreach (TXlsCellRange range in cms)
                            {
                                // A range reaching Max_Rows + 1 from row 1 is a whole-column
                                // selection, cut to the last printable row.
                                if (range.Top == 1 && range.Bottom >= FlxConsts.Max_Rows + 1)
                                {
                                    range.Bottom = StatusValue;
                                }
                                if (range.Left == 1 && range.Right >= FlxConsts.Max_Columns + 1)
                                {
                                    range.Right = ReleaseNotes;
                                }
                            }
                            return cms;
                        }
                    }
                    else
                    {
                        printArea = new TXlsCellRange(1, 1, StatusValue, ReleaseNotes);
                    }
                }
                return new TXlsCellRange[] { printArea };
            }
            finally
			{
				XmlContent.IgnoreFormulaText = oldIgnoreFormula;
			}
		}

		/// <summary>
		/// Prepares measuring for print range index value: unit divisors from ExcelMetrics, the
		/// cell-size multiplier, the current index and a reset format cache. Index 0 allocates a
		/// fresh TheSource with ReadFromProperty slots and empties the width cache anchored at
		/// CurrentKey.Left, dropping merged maps built before; other indexes reuse both. The width
		/// cache is then grown to cover CurrentKey.
		/// </summary>
		private void ForOverArray(TXlsCellRange CurrentKey, int value, int ReadFromProperty)
		{
			StaticEvents = ExcelMetrics.ColMultDisplay(XmlContent) * 100d / Polygons;
			NoMatch = ExcelMetrics.RowMultDisplay(XmlContent) * 100d / Polygons;
			PrivateMeta = ExcelMetrics.FmlaMult(XmlContent);
			Scroll = value;
			Readonly.ControlCTrap();

			if (value == 0)
			{
				TheSource = new ActionFilter[ReadFromProperty];
				NAMESPACE = new int[0];
				PixDock = CurrentKey.Left;
			}

			GetVisualChild(CurrentKey);
		}

		private bool ScrollToLine()
		{
			return ClientApp.HasKeepRowsTogether();
		}

		private bool GetNewOffset()
		{
			return ClientApp.HasKeepColsTogether();
		}


		/// <summary>
		/// Inserts page breaks so rows and columns marked to stay together are not split. It
		/// prepares the range as FindType does, then walks pages down and across with ilHandleError
		/// as the height percent. Where Route0 reports a keep-together candidate, a break goes
		/// after it unless it is the range's last row or column, and the next page starts after it.
		/// Directions with a fit-to-pages count and chart sheets are skipped.
		/// </summary>
		public void WriteJsonDates(int ilHandleError, TUIRectangle ScrolledWindow, TUIRectangle PlaReceipts, int ilLexicalPath, TXlsCellRange MethodDateHours, int BlendLine, int lclHola)
		{
			if (XmlContent.SheetType == TSheetType.Chart) return; //Not in use

			UnionEnitity repeatedLimits = GetActionGroup(MethodDateHours);

			Invalid = PlaReceipts;

			ForOverArray(MethodDateHours, BlendLine, lclHola);

			CreateNew(MethodDateHours, BlendLine);

			TUIRectangle repeatedRect;
			AddHandler(MethodDateHours, ScrolledWindow, out repeatedRect, repeatedLimits);

			// ilLexicalPath is a percent applied to the printable rectangle: 90 turns 500 by 700
			// into 450 by 630.
			if (ilLexicalPath != 100)
			{
				repeatedRect.Height = repeatedRect.Height * ilLexicalPath/100f;
				repeatedRect.Width = repeatedRect.Width * ilLexicalPath/100f;
			}

			if (!XmlContent.PrintToFit || !ToScalar(true))
			{
				if (ScrollToLine())
				{
					int firstRow = MethodDateHours.Top;

					do
					{
						int newFirstRow, lastRow;
						ReturnsJson(firstRow, out newFirstRow, MethodDateHours, repeatedRect, repeatedLimits, ilHandleError, out lastRow);						
						if (lastRow >= 0)
						{
							if (lastRow < MethodDateHours.Bottom)
								XmlContent.InsertHPageBreak(lastRow);
							// The next page starts after the candidate instead of after the page
							// end.
							newFirstRow = lastRow;
						}
						firstRow = newFirstRow + 1;
					}
					while (firstRow <= MethodDateHours.Bottom);
				}
			}

			if (!XmlContent.PrintToFit || !ToScalar(false))
			{
				if (GetNewOffset())
				{
					int firstCol = MethodDateHours.Left;

					do
					{
						int newFirstCol, lastCol;
						RemoveAccent(firstCol, out newFirstCol, MethodDateHours, repeatedRect, repeatedLimits, ilHandleError, out lastCol);
						if (lastCol >= 0)
						{
							if (lastCol < MethodDateHours.Right)
								XmlContent.InsertVPageBreak(lastCol);
							newFirstCol = lastCol;
						}
						firstCol = newFirstCol + 1;
					}
					while (firstCol <= MethodDateHours.Right);
				}
			}
		}

		/// <summary>
		/// Prepares every print range and returns, for each, its printable rectangle, the page
		/// count over all ranges and the first range's start. It allocates TheSource and Router
		/// with one slot per range, so it must run before TestTwelve. The returned range only has
		/// Left and Top set; it is the cursor TestTwelve moves on. Each range gives at least one
		/// page, so the error is thrown only when Property is empty.
		/// </summary>
		public void GetNextElement(StringMatcher tracer, TUIRectangle ColumnType, TUIRectangle ViewModelType, TXlsCellRange[] Property, 
			out TUIRectangle[] ClientSideHandlers, out int ServerRows, out TXlsCellRange ClientSideRtObject)
		{
			ServerRows = 0;
			ClientSideRtObject = null;
			ClientSideHandlers = new TUIRectangle[Property.Length];

			TheSource = new ActionFilter[Property.Length];
			Router = new PdbSource[Property.Length];

			int page = 0;
			foreach (TXlsCellRange pageRange in Property)
			{
				int pages;
                TXlsCellRange usedRange;
				TUIRectangle printArea;

				FindType(tracer, ColumnType, ViewModelType, out printArea, pageRange, out pages, out usedRange, page, Property.Length);
				ServerRows+=pages;

				if (page == 0) ClientSideRtObject = usedRange;
				ClientSideHandlers[page] = printArea;
				page++;
			}

			if (ServerRows == 0)
			{
				FlxMessages.ThrowException(FlxErr.ErrNoPagesToPrint);
			}
		}

		/// <summary>
		/// Order matters: print titles and Invalid first, then metrics and the merged map for index
		/// PropInt, then the scale, which needs the metrics, then page counts at that scale, and
		/// finally the first page's extent, which sizes the object index.
		/// </summary>
		private void FindType(StringMatcher tracer, TUIRectangle NamedCols, TUIRectangle xallLimits, out TUIRectangle ChangeThatToYour, 
            TXlsCellRange printArea, out int Cookie, out TXlsCellRange PrintAreaRectangle, int PropInt, int ApprovedFonts)
		{
			UnionEnitity repeatedLimits = GetActionGroup(printArea);

			Invalid = xallLimits;

			ScopeOption = tracer;
			ForOverArray(printArea, PropInt, ApprovedFonts);

			CreateNew(printArea, PropInt);

			AddHandler(printArea, NamedCols, out ChangeThatToYour, repeatedLimits);

            int colNumPages;
            int rowNumPages;
			GetMethods(printArea, ChangeThatToYour, out colNumPages, out rowNumPages, repeatedLimits);

			Cookie = colNumPages * rowNumPages;

			PrintAreaRectangle = new TXlsCellRange();
			PrintAreaRectangle.Left = printArea.Left;
			PrintAreaRectangle.Top = printArea.Top;

			int lastRow, lastCol;
			VerifyName (printArea.Top, printArea.Left, out lastRow, out lastCol, printArea, ChangeThatToYour, repeatedLimits);
			NullLoggerTest(PropInt, printArea, lastRow - printArea.Top + 1, lastCol - printArea.Left + 1);
		}

		/// <summary>
		/// AllModules picks the printable rectangle of the current range and is moved on to the
		/// next range once the last page of this one is done.
		/// </summary>
		public void TestTwelve(StringMatcher tracer, TUIRectangle JsonData, TXlsCellRange[] Integers, int Input3, TUIRectangle[] Request, int HidesWhole, bool Settings, TXlsCellRange EndIndex, ref int AllModules)
		{
			IsDefinition(tracer, JsonData, Integers, Input3, Request[AllModules], HidesWhole, Settings, EndIndex, ref AllModules);
		}

        /// <summary>
        /// Handles one page of print range Devices, whose top-left is in Parsers. It works out the
        /// page's last row and column and, when Reference is set, draws headers and footers and
        /// then the chart or the worksheet cells and headings. It then moves Parsers to the next
        /// page, across first with LeftToRight and down first otherwise. Past the end of the range
        /// it increments Devices and sets Parsers to the next range's start.
        /// </summary>
        private void IsDefinition(StringMatcher Tracer, TUIRectangle JsonData, TXlsCellRange[] BuilderHeight, int ScopeCompleted, TUIRectangle NewFontss, int IffyFonts, bool Reference, TXlsCellRange Parsers, ref int Devices)
		{
		  if (XmlContent == null) return;

			Scroll = Devices;
			TXlsCellRange printArea = BuilderHeight[Devices];

			// Reference style and formula-text flags are saved here and restored in the outer
			// finally block, early returns included.
			TReferenceStyle oldFR = ClientApp.FormulaReferenceStyle;
            bool oldIgnoreFormula = ClientApp.IgnoreFormulaText;
            try
            {
                ClientApp.FormulaReferenceStyle = ClientApp.OptionsR1C1 ? TReferenceStyle.R1C1 : TReferenceStyle.A1;
                // Formula text is only evaluated when the sheet shows formulas.
                ClientApp.IgnoreFormulaText = !XmlContent.ShowFormulaText;
                UnionEnitity repeatedLimits = GetActionGroup(printArea);
                ScopeOption = Tracer;
                ScopeOption.BuildOptions();

                ParentVisitor = XmlContent.PrintGridLines;
                DbMutex = XmlContent.ShowFormulaText;
                TextTop = XmlContent.GridLinesColor.ToColor(ClientApp, Colors.LightGray);

                ScopeOption.ToArray();

                try
                {
                    // Clip rectangle: the page grown by 0.01 inch on every side.
                    TUIRectangle xrepRect = TUIRectangle.FromLTRB(NewFontss.Left - QueryKeywords, NewFontss.Top - QueryKeywords,
                        NewFontss.Right + QueryKeywords, NewFontss.Bottom + QueryKeywords);
                    // Paper rectangle converted from hundredths of an inch by 72 / 100.
                    TUIRectangle xall = new TUIRectangle(JsonData.Left * 72d / 100, JsonData.Top * 72d / 100,
                        JsonData.Width * 72d / 100, JsonData.Height * 72d / 100);
                    StringAuto cmdr = new StringAuto(XmlContent, ScopeOption, OrderIds, BadOtp, LineTree, ClassSym, this);

                    // Writes the page's last row and column into Parsers, which then holds the
                    // whole page range.
                    VerifyName(Parsers.Top, Parsers.Left, out Parsers.Bottom, out Parsers.Right, printArea, NewFontss, repeatedLimits);

                    if (Reference)
                    {
                        Readonly.WritePages(Parsers);
                        try
                        {
                            AbsoluteUrls(xall, ScopeCompleted, IffyFonts, xrepRect, xall);

                            if (XmlContent.SheetType == TSheetType.Chart)
                            {
                                TShapeProperties shp = new TShapeProperties();
                                shp.ShapeOptions = new TShapeOptionList();
                                // Without charts nothing is drawn; the finally blocks still end
                                // the page and restore the workbook flags.
                                if (ClientApp.ChartCount < 1) return;
                                ScopeOption.MakeAvailable(LogEnabler.Scavenger, null);
                                IconCache cs = new IconCache(ScopeOption, ClientApp, shp, new ProcSymIa64(VersionInfo.TokenProvider, 0), NewFontss, 1, TClippingStyle.None);
                                cmdr.SetPath(cs, 1, OrderIds, false);
                                ScopeOption.FireChanged();
                            }
                            else
                            {
                                //Width and height of all headers.
                                double heightPrPage = 0;
                                double widthPrPage = 0;

                                if (XmlContent.PrintHeadings)
                                {
                                    heightPrPage = MouseDown();
                                    widthPrPage = DeleteDefault();
                                }

                                double repeatedRowsHeight = 0;
                                // Title rows only count when ReadValues reports some for this
                                // page.
                                if (repeatedLimits.ReadValues(Parsers.Top) > 0)
                                {
                                    repeatedRowsHeight = GetFilenameFor(repeatedLimits.SystemProperty, repeatedLimits.ProcessNext(Parsers.Top) + 1);
                                }
                                double repeatedColsWidth = 0;
                                if (repeatedLimits.RemoveRecord(Parsers.Left) > 0)
                                {
                                    repeatedColsWidth = ReadFixedArg(repeatedLimits.FAsyncEH, repeatedLimits.MixedMethod(Parsers.Left) + 1);
                                }

                                // Centring places the content in the middle of the spare space: a
                                // page 500 high holding 400 of content moves down 50.
                                double yOffset = 0; //Vertical Centering
                                if (XmlContent.PrintVCentered)
                                {
                                    yOffset = heightPrPage + repeatedRowsHeight + GetFilenameFor(Parsers.Top, Parsers.Bottom + 1);
                                    yOffset = (NewFontss.Bottom - NewFontss.Top - yOffset) / 2;
                                }
                                if (Invalid.Top > 0)
                                {
                                    // The printable-area offset is converted from hundredths of an
                                    // inch to output units and taken off, since drawing is
                                    // relative to that area.
                                    yOffset -= Invalid.Top / 100d * Polygons;
                                }

                                double xOffset = 0; //Horizontal Centering
                                if (XmlContent.PrintHCentered)
                                {
                                    xOffset = widthPrPage + repeatedColsWidth + ReadFixedArg(Parsers.Left, Parsers.Right + 1);
                                    xOffset = (NewFontss.Right - NewFontss.Left - xOffset) / 2;
                                }
                                if (Invalid.Left > 0)
                                {
                                    xOffset -= Invalid.Left / 100d * Polygons;
                                }

                                double workX = NewFontss.Left + widthPrPage + xOffset;
                                double workY = NewFontss.Top + heightPrPage + yOffset;

                                // Four regions: leftCorner where title rows meet title columns,
                                // headersRight for title rows over the body columns, headersBottom
                                // for title columns beside the body rows, and rightCorner for the
                                // body. The title regions are RenamedField larger so their lines
                                // meet the body's.
                                TUIRectangle leftCorner = TUIRectangle.FromLTRB(workX, workY,
                                    workX + repeatedColsWidth + RenamedField, workY + repeatedRowsHeight + RenamedField);
                                TUIRectangle rightCorner = TUIRectangle.FromLTRB(workX + repeatedColsWidth, workY + repeatedRowsHeight,
                                    NewFontss.Right + widthPrPage + xOffset, NewFontss.Bottom + heightPrPage + yOffset);
                                TUIRectangle headersRight = TUIRectangle.FromLTRB(workX + repeatedColsWidth, workY,
                                    NewFontss.Right + widthPrPage + xOffset, workY + repeatedRowsHeight + RenamedField);
                                TUIRectangle headersBottom = TUIRectangle.FromLTRB(workX, workY + repeatedRowsHeight,
                                    workX + repeatedColsWidth + RenamedField, NewFontss.Bottom + heightPrPage + yOffset);

                                // Last title row and column for this page.
                                int pAreaR = repeatedLimits.ProcessNext(Parsers.Top); //printArea
                                int pAreaC = repeatedLimits.MixedMethod(Parsers.Left);

                                TXlsCellRange tAreaC = new TXlsCellRange(repeatedLimits.SystemProperty, repeatedLimits.FAsyncEH, pAreaR, pAreaC);
                                TXlsCellRange tAreaR = new TXlsCellRange(repeatedLimits.SystemProperty, Parsers.Left, pAreaR, Parsers.Right);
                                TXlsCellRange tArea = new TXlsCellRange(Parsers.Top, repeatedLimits.FAsyncEH, Parsers.Bottom, pAreaC);

                                // Shared by all regions; the fill-and-text passes record crossed
                                // column edges in it and the border passes that follow read it, so
                                // every text pass must run before any border pass.
                                AddFunction done = new AddFunction();

                                if (tAreaC.RowCount > 0 && tAreaC.ColCount > 0)
                                {
                                    GetStoryboard(leftCorner, tAreaC, true, done, cmdr, true);
                                }

                                if (tAreaR.RowCount > 0)
                                {
                                    GetStoryboard(headersRight, tAreaR, true, done, cmdr, true);
                                }

                                if (tArea.ColCount > 0)
                                {
                                    GetStoryboard(headersBottom, tArea, true, done, cmdr, true);
                                }

                                GetStoryboard(rightCorner, Parsers, true, done, cmdr, false);

                                // Second round: borders, grid lines, objects, hyperlinks and
                                // comments, over the same regions in the same order.
                                if (tAreaC.RowCount > 0 && tAreaC.ColCount > 0)
                                {
                                    GetStoryboard(leftCorner, tAreaC, false, done, cmdr, true);
                                }

                                if (tAreaR.RowCount > 0)
                                {
                                    GetStoryboard(headersRight, tAreaR, false, done, cmdr, true);
                                }

                                if (tArea.ColCount > 0)
                                {
                                    GetStoryboard(headersBottom, tArea, false, done, cmdr, true);
                                }

                                GetStoryboard(rightCorner, Parsers, false, done, cmdr, false);

                                // Headings and the outline frame are drawn last, over the cells.
                                GetValue2(xrepRect, xall, xOffset, yOffset, Parsers, repeatedLimits);
                            }
                        }
                        finally
                        {
                            Readonly.EchoValue();
                        }
                    }

                    if ((XmlContent.PrintOptions & TPrintOptions.LeftToRight) != 0)
                    {
                        Parsers.Left = Parsers.Right + 1;
                        if (Parsers.Left > printArea.Right)
                        {
                            Parsers.Left = printArea.Left;
                            Parsers.Top = Parsers.Bottom + 1;
                        }
                    }
                    else
                    {
                        Parsers.Top = Parsers.Bottom + 1;
                        if (Parsers.Top > printArea.Bottom)
                        {
                            Parsers.Top = printArea.Top;
                            Parsers.Left = Parsers.Right + 1;
                        }
                    }

                    // Past the range's bottom or right means every page of this range is done.
                    if (Parsers.Top > printArea.Bottom || Parsers.Left > printArea.Right)
                    {
                        Devices++;
                        if (Devices < BuilderHeight.Length)
                        {
                            Parsers.Top = BuilderHeight[Devices].Top;
                            Parsers.Left = BuilderHeight[Devices].Left;
                        }
                    }
                }
                finally
                {
                    if (ScopeOption != null) ScopeOption.EnumTypeRefs();
                }
            }
            finally
            {
                ClientApp.IgnoreFormulaText = oldIgnoreFormula;
                ClientApp.FormulaReferenceStyle = oldFR;
            }
		}

		/// <summary>
		/// Draws the row and column headings and the outline frame. Columns run from the first
		/// title column to the page's right edge, indexes before Left being mapped onto the title
		/// columns starting at FAsyncEH: with Left 10, two title columns and FAsyncEH 1, i = 8 and
		/// 9 label columns 1 and 2. Each heading cell is clipped and given a separator, and
		/// labelled when wider than a tenth of QueryKeywords. Rows work the same way with
		/// SystemProperty and ReadValues.
		/// </summary>
		private void GetValue2(TUIRectangle DecimalRange, TUIRectangle ScannerId, double xorig, double yorig, TXlsCellRange NewFallbacks, UnionEnitity tLimits)
		{
			
			bool tHead = XmlContent.PrintHeadings;

			TFlxFont cfont = XmlContent.GetDefaultFontNormalStyle;
			// Headings use the default font in normal style at the current scale.
			TUIFont WritingMode = OrderIds.OnInlineString(cfont, BadOtp);

			using (TUIPen blackPenIndex = TUIPen.Create(Colors.Black))
			{
				blackPenIndex.Width = QueryKeywords;
				//Dims
				double x = tHead ? DeleteDefault(): 0;
				x += DecimalRange.Left + QueryKeywords + xorig;
				

				for (int i = NewFallbacks.Left - tLimits.RemoveRecord(NewFallbacks.Left); i <= NewFallbacks.Right; i++)
				{
					int j = i;
					if (i < NewFallbacks.Left)
						j = tLimits.FAsyncEH + (i - NewFallbacks.Left + tLimits.RemoveRecord(NewFallbacks.Left));
					
					double x2 = x + IgnoreIfNull(j);

					if (tHead)
					{
						ScopeOption.GetImageSource(TUIRectangle.FromLTRB(x  - QueryKeywords, DecimalRange.Top + yorig, x2 + QueryKeywords,
							DecimalRange.Top + yorig + MouseDown() + QueryKeywords));
						ScopeOption.FixupElement(blackPenIndex, x, DecimalRange.Top + yorig, x, DecimalRange.Top + yorig + MouseDown() + QueryKeywords);

						if (x2 - x > QueryKeywords / 10)
						{
							ScopeOption.GetImageSource(TUIRectangle.FromLTRB(x, DecimalRange.Top + yorig, x2, DecimalRange.Top + yorig + MouseDown() + QueryKeywords));
							string s = ClientApp.OptionsR1C1 ? j.ToString(CultureInfo.CurrentCulture) :  TCellAddress.EncodeColumn(j);

							TUISize ps = ScopeOption.LoWord(s, WritingMode, new TPointF(0, 0)); 

							double ox = ps.Width;
							ScopeOption.Lookup(s, WritingMode, ScopeOption.ToolbarOrder, (x + x2 - ox)/2,
								DecimalRange.Top + yorig + MouseDown());
						}
					}
					x = x2;
				}

				double y = tHead ? MouseDown() : 0;
				y += DecimalRange.Top + QueryKeywords + yorig;

				for (int i = NewFallbacks.Top - tLimits.ReadValues(NewFallbacks.Top); i <= NewFallbacks.Bottom; i++)
				{
					int j = i;
					if (i < NewFallbacks.Top)
						j = tLimits.SystemProperty + (i - NewFallbacks.Top + tLimits.ReadValues(NewFallbacks.Top));
                    
					double y2 = y + FindFieldInfo(j);

					if (tHead)
					{
						ScopeOption.GetImageSource(TUIRectangle.FromLTRB(DecimalRange.Left + xorig, y - QueryKeywords, DecimalRange.Left + xorig + DeleteDefault() + QueryKeywords, y2 + QueryKeywords));
						ScopeOption.FixupElement(blackPenIndex, DecimalRange.Left + xorig, y, DecimalRange.Left + xorig + DeleteDefault() + QueryKeywords, y);

						if (y2 - y > QueryKeywords / 10)
						{
							ScopeOption.GetImageSource(TUIRectangle.FromLTRB(DecimalRange.Left + xorig, y, DecimalRange.Left + xorig + DeleteDefault() + QueryKeywords, y2));
							string s = j.ToString(CultureInfo.CurrentCulture);
							double ox = ScopeOption.LoWord(s, WritingMode, new TPointF(0, 0)).Width;
							
							ScopeOption.Lookup(j.ToString(CultureInfo.CurrentCulture), WritingMode, ScopeOption.ToolbarOrder, DecimalRange.Left + xorig + (DeleteDefault() - ox)/2,
								y2);
						}
					}

					y = y2;
				}

				// The clip widens to the full paper so the frame lines are not cut.
				if (tHead || XmlContent.PrintGridLines)
					ScopeOption.GetImageSource(ScannerId);

				if (tHead)
				{
					ScopeOption.FixupElement(blackPenIndex, DecimalRange.Left + xorig + DeleteDefault() + QueryKeywords, DecimalRange.Top + yorig, DecimalRange.Left + DeleteDefault() + QueryKeywords + xorig, y);
					ScopeOption.FixupElement(blackPenIndex, DecimalRange.Left + xorig, DecimalRange.Top + yorig + MouseDown() + QueryKeywords, x, DecimalRange.Top + MouseDown() + QueryKeywords + yorig);
				}
				// The frame runs from the heading origin to the last x and y reached by the loops.
				if (tHead || XmlContent.PrintGridLines)
					ScopeOption.NextQueueHash(blackPenIndex, DecimalRange.Left + xorig, DecimalRange.Top + yorig, x - DecimalRange.Left - xorig, y - DecimalRange.Top - yorig);

			}
		}

		/// <summary>
		/// Draws one region of a page at location. With IsOverridden set it paints fills and text,
		/// recording crossed column edges in done; otherwise it draws borders and grid lines, then
		/// objects, hyperlinks and comments. A region of one empty cell skips fills, text and
		/// borders but still gets objects, hyperlinks and comments. dummyUsed decides whether grid
		/// lines are drawn on the region's last row and column edge.
		/// </summary>
		protected void GetStoryboard(TUIRectangle location, TXlsCellRange pageRange, bool IsOverridden, AddFunction done, StringAuto autoFit, bool dummyUsed)
		{
			TUIRectangle entireHeaderP = TUIRectangle.FromLTRB(location.Left - QueryKeywords, location.Top - QueryKeywords, location.Right + QueryKeywords, location.Bottom + QueryKeywords);

			TUIRectangle headerP = new TUIRectangle(entireHeaderP.Left, entireHeaderP.Top, Math.Min(entireHeaderP.Width, ReadFixedArg(pageRange.Left, pageRange.Right + 1)), Math.Min(entireHeaderP.Height, GetFilenameFor(pageRange.Top, pageRange.Bottom + 1)));

			// forceClip marks a region that is a single empty cell.
			bool forceClip = pageRange.RowCount <= 1 && pageRange.ColCount <= 1 && Test1747Case2(pageRange.Top, pageRange.Left);

			ScopeOption.GetImageSource(entireHeaderP);

			TUIRectangle output = location;
			if (!forceClip)
			{
				if (IsOverridden)
				{
					GetParentName(pageRange, location);
					AssignTest(ref location, pageRange, done, ref headerP);
				}
				else
				{
					double vDims;
					double hDims;

					// The clip grows by twice QueryKeywords so lines on the region's edges are
					// drawn in full.
					ScopeOption.GetImageSource(TUIRectangle.Inflate(entireHeaderP, 2 * QueryKeywords, 2 * QueryKeywords));
					Rulesets(pageRange, location, done, out vDims, out hDims, dummyUsed);
					if (ParentVisitor || XmlContent.PrintHeadings)
					{
						// Objects and the rest are clipped to the size actually covered by the
						// drawn lines.
						output = new TUIRectangle(location.Left, location.Top, hDims, vDims);
						ScopeOption.GetImageSource(output);
					}
				}
			}


			if (!IsOverridden)
			{
				ItemStar2(pageRange, output, autoFit);

				NoTimeout(pageRange, output);
				AddJoin(pageRange, output);
			}
		}

		/// <summary>
		/// Draws the objects that fall in lRange. With a prepared index the objects come from the
		/// current range's Router entry; otherwise every object is listed with precise anchors and
		/// its 1-based index in Rectyp.
		/// </summary>
		private void ItemStar2(TXlsCellRange lRange, TUIRectangle dRange, StringAuto ProxySettings)
		{
			int i = XmlContent.ObjectCount + 1;
			// i above 1 means the sheet has at least one object.
			if (i > 1)
			{
				ListReader aGrafToIndex = null;
				if (Router != null)
				{
					aGrafToIndex = Router[Scroll].GetResolver(lRange.Top, lRange.Left, lRange.Bottom, lRange.Right);
				}
				else
				{
					aGrafToIndex = new ListReader();
					for (int j = 1; j <= XmlContent.ObjectCount; j++)
					{
						TShapeProperties shp = XmlContent.GetObjectProperties(j, true /* needed to get precise anchor location.*/);
						shp.Rectyp = j;
						aGrafToIndex.ShowView(shp);	
					}
				}

				ProxySettings.GetPeopleXDoc(aGrafToIndex, lRange, dRange, false);
			}
		}

		private void AssignTest(ref TUIRectangle backupEntire, TXlsCellRange bLastPath, AddFunction Limit3, ref TUIRectangle MyItemProps)
		{
			ApiAsync(ref backupEntire, bLastPath, Limit3, ref MyItemProps);
		}

		/// <summary>
		/// For a cell on the page's top row, when the cell belongs to a merged range starting above
		/// the page, the range's text is drawn from its real top-left if that column is inside the
		/// page. This keeps text of merges cut by a page break. skipCol gets the range's right edge
		/// so its other columns are not handled again.
		/// </summary>
		private void MakeRequestFor(ref TUIRectangle backup, ref TXlsCellRange PrintColumns, AddFunction ItemsAdded, ref TUIRectangle RowContent, int row,
			int col, ref int skipCol)
		{
			bool noEscape;
			TXlsCellRange UnusedRange = InputTypeIs(row, col, out noEscape);
			if (UnusedRange != null && UnusedRange.Top < row)
			{
				if (UnusedRange.Left >= PrintColumns.Left)
				{
					TUIRectangle pos = LogError(UnusedRange.Top, UnusedRange.Left, ref backup, ref PrintColumns);
				    UrlFor(UnusedRange.Left, UnusedRange.Top, col, row, pos, RowContent, ItemsAdded, true, false,
				        RecurExpr.SelectionMode);
				}
				skipCol = UnusedRange.Right;
			}
		}

		/// <summary>
		/// For the page's first column when earlier columns exist. A merged range starting left of
		/// the page, or to the left within the page's rows, is drawn from its real top-left; one
		/// starting above but not to the left is left to MakeRequestFor. DateMonth gets the range's
		/// bottom so its lower rows are skipped. An empty single cell is laid out searching left
		/// only (StateLocked), so text spilling in from columns off the page still shows.
		/// </summary>
		private void SetParamProps(ref TUIRectangle backup, ref TXlsCellRange PrintRows, AddFunction ItemsAdded, ref TUIRectangle RowContent, int EveryDay, int FunctionToken, 
			ref int DateMonth)
		{
			bool noEscape;
			TXlsCellRange UnusedRange = InputTypeIs(EveryDay, FunctionToken, out noEscape);
			if (UnusedRange != null)
			{
				if (UnusedRange.Top != UnusedRange.Bottom || UnusedRange.Left != UnusedRange.Right)
				{
					if (UnusedRange.Left < FunctionToken || UnusedRange.Top < EveryDay)
					{
						if (UnusedRange.Top >= PrintRows.Top || UnusedRange.Left < PrintRows.Left)
						{
							TUIRectangle pos = LogError(UnusedRange.Top, UnusedRange.Left, ref backup, ref PrintRows);
						    UrlFor(UnusedRange.Left, UnusedRange.Top, FunctionToken, EveryDay, pos, RowContent, ItemsAdded, true,
						        false, RecurExpr.StateLocked);
						}
					}
					DateMonth = UnusedRange.Bottom;
					return;
				}
			}

			if (Test1747Case2(EveryDay, FunctionToken))
			{
				TUIRectangle pos = LogError(EveryDay, FunctionToken, ref backup, ref PrintRows);
                UrlFor(FunctionToken, EveryDay, FunctionToken, EveryDay, pos, RowContent, ItemsAdded, true, true,
                    RecurExpr.StateLocked);
			}
		}

		/// <summary>
		/// For the page's last column: merged ranges only skip their rows; an empty single cell is
		/// laid out searching right only (ExecuteSubject), so text spilling in from columns past
		/// the page still shows.
		/// </summary>
		private void AllHeaderKeys(ref TUIRectangle LoadedRowBackup, ref TXlsCellRange LoadedPrintRows, AddFunction EnumImports, ref TUIRectangle LoadedRowMember, int ItemsMonth, int IsMonth,
			ref int HasMethodSignature)
		{
			bool noEscape;
			TXlsCellRange UnusedRange = InputTypeIs(ItemsMonth, IsMonth, out noEscape);
			if (UnusedRange != null)
			{
				if (UnusedRange.Top != UnusedRange.Bottom || UnusedRange.Left != UnusedRange.Right)
				{
					HasMethodSignature = UnusedRange.Bottom;
					return;
				}
			}
			if (Test1747Case2(ItemsMonth, IsMonth))
			{
				TUIRectangle pos = LogError(ItemsMonth, IsMonth, ref LoadedRowBackup, ref LoadedPrintRows);
                UrlFor(IsMonth, ItemsMonth, IsMonth, ItemsMonth, pos, LoadedRowMember, EnumImports, true, true,
                    RecurExpr.ExecuteSubject);
			}
		}
		/// <summary>
		/// Draws the text of chunk row by row: spill-in at the left edge, the row's own cells, then
		/// spill-in at the right edge, and StartPayment with the row's offset and the surface count
		/// taken before the row.
		/// </summary>
		private void ApiAsync(ref TUIRectangle backup, TXlsCellRange chunk, AddFunction Asg, ref TUIRectangle q)
		{
			double yndx = backup.Top;
			int r = chunk.Top;
			int skipR = -1;
			int skipC = -1;
			for (; r <= chunk.Bottom; r++)
			{
				int prevProc = ScopeOption.OnKeyword;
				double xndx = backup.Left;

				// Column 1 has nothing to its left that could spill in.
				if (chunk.Left > 1 && r > skipR)
				{
					SetParamProps(ref backup, ref chunk, Asg, ref q, r, chunk.Left, ref skipR);
				}

				TestDateOnly(ref backup, chunk, Asg, ref q, r, yndx, ref xndx);


				if (r > skipC)
				{
					AllHeaderKeys(ref backup, ref chunk, Asg, ref q, r, chunk.Right, ref skipC);
				}

				ScopeOption.StartPayment(r - chunk.Top, prevProc);

				yndx+=FindFieldInfo(r);
			}
		}

		/// <summary>
		/// Draws the non-empty cells of one row between chunk.Left and chunk.Right. It walks the
		/// stored cells by index and adds to xndx the widths of the columns passed. Empty stored
		/// cells draw nothing here; text reaching them comes through their neighbours' layout.
		/// </summary>
		private void TestDateOnly(ref TUIRectangle backup, TXlsCellRange chunk, AddFunction processed, ref TUIRectangle q, int EveryDay, double yndx,
			ref double xndx)
		{
			int firstColI = ClientApp.ColToIndex(EveryDay, chunk.Left);
			int lastColI = ClientApp.ColToIndex(EveryDay, chunk.Right);
			int lastCol = chunk.Left;

			int skipR = -1; //When finding formats, we have to skip a merged area when there are multiple merges on the same column.

			for (int j = firstColI; j <= lastColI; j++)
			{
				int FunctionToken = ClientApp.ColFromIndex(EveryDay, j);
				// Cell indexes near the edges can map to columns outside the chunk, which are
				// skipped.
				if (FunctionToken > chunk.Right || FunctionToken < chunk.Left) continue;

				if (EveryDay > 1 && EveryDay == chunk.Top && FunctionToken > skipR)
				{
					MakeRequestFor(ref backup, ref chunk, processed, ref q, EveryDay, FunctionToken, ref skipR);
				}

				for (int k = lastCol; k < FunctionToken; k++)
				{
					xndx+=IgnoreIfNull(k);
				}

				lastCol = FunctionToken;

				if (FunctionToken >= chunk.Left && FunctionToken <= chunk.Right && !Test1747Case2(EveryDay, FunctionToken))
				{
					TUIRectangle place = TUIRectangle.FromLTRB(xndx, yndx, xndx + IgnoreIfNull(FunctionToken), yndx + FindFieldInfo(EveryDay));
					UrlFor(FunctionToken, EveryDay, FunctionToken, EveryDay, place, q, processed, true, false, RecurExpr.SelectionMode);
				}
			}

			for (int k = lastCol; k <= chunk.Right;k++)
			{
				xndx+=IgnoreIfNull(k);
			}
		}

		/// <summary>
		/// Maps a border style to a pen dash style; plain, thick and double styles are solid.
		/// </summary>
		private static TUIDashStyle MakeGeneric(TFlxBorderStyle style)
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
                case TFlxBorderStyle.None:
                case TFlxBorderStyle.Hair:
                case TFlxBorderStyle.Thin:
                case TFlxBorderStyle.Medium:
                case TFlxBorderStyle.Thick:
                case TFlxBorderStyle.Double:
				default :
					return TUIDashStyle.Solid;
			}
		}

		/// <summary>
		/// Picks one side of a border set; a side value other than the four sides throws an
		/// internal error.
		/// </summary>
		private static TFlxOneBorder FilterEndpoint(TFlxBorders borders, FilterSettings mergePos)
		{
            switch (mergePos)
            {
                case FilterSettings.Frozen:
                    return borders.Left;
                case FilterSettings.DarkMagenta:
                    return borders.Top;
                case FilterSettings.ServerInstance:
                    return borders.Right;
                case FilterSettings.Transactional:
                    return borders.Bottom;
                default:
                    FlxMessages.ThrowException(FlxErr.ErrInternal);
                    return borders.Left;
            }
		}

		/// <summary>
		/// Ranks border styles from None (0) to Double (13) to choose the heavier of two touching
		/// borders: Thin (2) against Medium (7) picks Medium. Unknown styles rank 0.
		/// </summary>
		private static int GetXrdsUrl(TFlxBorderStyle style)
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
		/// Resolves one side of a cell's border against its neighbour at (checkRow, lastCol). With
		/// fmt null (the cell is outside areaRange) it takes the neighbour's facing side, or none
		/// if the neighbour is outside too. Otherwise it keeps the cell's own side unless the
		/// neighbour is inside the area and its facing side ranks heavier: a Thin bottom above a
		/// Thick top gives Thick.
		/// </summary>
		private TFlxOneBorder NotACmd(TFlxFormat fmt, int checkRow, int lastCol, TXlsCellRange areaRange, FilterSettings FormulaValue, FilterSettings DotEmpty)
		{
			TFlxFormat extendToCheck;

			if (fmt == null)
			{
				if (checkRow < areaRange.Top || checkRow > areaRange.Bottom || lastCol < areaRange.Left || lastCol > areaRange.Right)
				{
					return new TFlxOneBorder(TFlxBorderStyle.None, TExcelColor.Automatic);
				}
				extendToCheck = StatusMessage1(checkRow, lastCol);
				return FilterEndpoint(extendToCheck.Borders, DotEmpty);
			}

			TFlxOneBorder result = FilterEndpoint(fmt.Borders, FormulaValue);

			//if the neighbour cell is inside the area, use its border when it is heavier.

			if (checkRow < areaRange.Top || checkRow > areaRange.Bottom || lastCol < areaRange.Left || lastCol > areaRange.Right)
			{
				return result;
			}
			extendToCheck = StatusMessage1(checkRow, lastCol);
			TFlxOneBorder extendBorder = FilterEndpoint(extendToCheck.Borders, DotEmpty);
			if (GetXrdsUrl(extendBorder.Style) > GetXrdsUrl(result.Style)) return extendBorder;
			else return result;
		}

		private TFlxBorders IsArrayImpl(int row, int col, TXlsCellRange mergedArea)
		{
			bool mergedRange;
			return RollbackTo(row, col, mergedArea, out mergedRange);
		}

		/// <summary>
		/// Borders of a cell as drawn: each side merged with the neighbour's facing side, diagonals
		/// from the cell's own format, and the inner sides of a merged range cleared. A cell
		/// outside PreField only takes borders from neighbours inside it, so the row below the page
		/// still shows the bottom line of the page's last row. Watermark reports a fill pattern.
		/// </summary>
		private TFlxBorders RollbackTo(int jsonRow, int jsonCol, TXlsCellRange PreField, out bool Watermark)
		{
			//Left Top Right Bottom

			TFlxBorders tblr = new TFlxBorders();
			TFlxFormat fmt;
			if (jsonRow < PreField.Top || jsonRow > PreField.Bottom || jsonCol < PreField.Left || jsonCol > PreField.Right)
			{
				fmt = null;
			}
			else
			{
				fmt = StatusMessage1(jsonRow, jsonCol);
			}

			tblr.Top = NotACmd(fmt, jsonRow - 1, jsonCol, PreField, FilterSettings.DarkMagenta, FilterSettings.Transactional);
			tblr.Left = NotACmd(fmt, jsonRow, jsonCol - 1, PreField, FilterSettings.Frozen, FilterSettings.ServerInstance);
			tblr.Bottom = NotACmd(fmt, jsonRow + 1, jsonCol, PreField, FilterSettings.Transactional, FilterSettings.DarkMagenta);
			tblr.Right = NotACmd(fmt, jsonRow, jsonCol + 1, PreField, FilterSettings.ServerInstance, FilterSettings.Frozen);
			if (fmt != null)
			{
				tblr.DiagonalStyle = fmt.Borders.DiagonalStyle;
				tblr.Diagonal = fmt.Borders.Diagonal;

				//Background
				Watermark = fmt.FillPattern.Pattern > TFlxPatternStyle.None;
			}
			else
			{
				Watermark = false;
			}

			IsMacOsX(jsonRow, jsonCol, tblr);

			return tblr;
		}

		/// <summary>
		/// Cells past Max_Rows + 1 or Max_Columns + 1 skip the merged lookup and keep every side.
		/// </summary>
		private void IsMacOsX(int row, int col, TFlxBorders MyBorders)
		{
			TXlsCellRange MergedArea = null;
            bool fr = false;
			if (row <= FlxConsts.Max_Rows + 1 && col <= FlxConsts.Max_Columns + 1)
			{
				MergedArea = InputTypeIs(row, col, out fr);
			}
			if (MergedArea != null)
			{
				if (fr)
				{
					//if there is a merged area, only border is the "outside" of the merged area.
					if (row > MergedArea.Top) MyBorders.Top = new TFlxOneBorder(TFlxBorderStyle.None, TExcelColor.Automatic);
					if (row < MergedArea.Bottom) MyBorders.Bottom = new TFlxOneBorder(TFlxBorderStyle.None, TExcelColor.Automatic);
					if (col > MergedArea.Left) MyBorders.Left = new TFlxOneBorder(TFlxBorderStyle.None, TExcelColor.Automatic);
					if (col < MergedArea.Right) MyBorders.Right = new TFlxOneBorder(TFlxBorderStyle.None, TExcelColor.Automatic);
				}
			}
		}

		/// <summary>
		/// Length a line is extended past a corner to meet the crossing line: 0.36 per pen-width
		/// unit of that side's style, less TheFormatter times the scale. Double counts as Thin plus
		/// QueryKeywords. At scale 1 a Thick side gives 3 * 0.36 - 0.18 = 0.9.
		/// </summary>
		private double AddMember(TFlxBorders borders, FilterSettings mult)
		{
			TFlxOneBorder oneBorder = FilterEndpoint(borders, mult);
			if (oneBorder.Style == TFlxBorderStyle.None) return 0;
			if (oneBorder.Style == TFlxBorderStyle.Double) return ApplyAndSwap(TFlxBorderStyle.Thin) * 0.36 - TheFormatter * BadOtp + QueryKeywords;
			return ApplyAndSwap(oneBorder.Style) * 0.36 - TheFormatter * BadOtp;		
		}

		/// <summary>
		/// Pen width units for a border style at the current scale: 1/6 for hair, 2 for medium
		/// styles, 3 for thick, 1 for the rest.
		/// </summary>
		private double ApplyAndSwap(TFlxBorderStyle style)
		{
            switch (style)
            {
                case TFlxBorderStyle.None:
                case TFlxBorderStyle.Hair:
                    return 1d / 6d * BadOtp;
                case TFlxBorderStyle.Medium:
                case TFlxBorderStyle.Medium_dashed:
                case TFlxBorderStyle.Medium_dash_dot:
                case TFlxBorderStyle.Medium_dash_dot_dot:
                case TFlxBorderStyle.Slanted_dash_dot:
                    return 2d * BadOtp;
                case TFlxBorderStyle.Thick:
                    return 3d * BadOtp;
                default:
                    return 1d * BadOtp;
            }
		}

		/// <summary>
		/// Sets the pen's colour, dash and width for a style; width units are converted by * 72 /
		/// 100, so a thin line at scale 1 is 0.72 wide.
		/// </summary>
		private void HeadTags(TUIPen pen, TUIColor ViewModelType, TFlxBorderStyle Manager)
		{
            if (pen.Color != ViewModelType)
            {
                pen.Color = ViewModelType;
            }
			TUIDashStyle d = MakeGeneric(Manager);
			if (pen.DashStyle != d) pen.DashStyle = d;

			double wd = ApplyAndSwap(Manager);
			pen.Width = wd * Polygons/100d;
		}

        /// <summary>
        /// For one end of a line: the borders of (row, col) and of the neighbour offset by
        /// (rowMulOppor, colMulOppor), the extension each gives on side runWeight, and the larger.
        /// With BlackField set all three become negative, pulled back another 0.36 times the scale,
        /// so the line stops short of a heavier crossing line. When at least two of the cell, the
        /// neighbour and the cell beyond are double on the relevant side, all three shrink by
        /// RenamedField.
        /// </summary>
        private void MaxDepth(int row, int col, int rowMulOppor, int colMulOppor, TXlsCellRange YellowRange, FilterSettings runWeight, FilterSettings LocalName, TFlxBorderStyle AddInvalidations,
			bool BlackField, out TFlxBorders colBorders, out double rWeight, out TFlxBorders fBorders, out double fWeight, out double nWeight)
		{

			colBorders = IsArrayImpl(row, col, YellowRange);
			rWeight = AddMember(colBorders, runWeight);

			fBorders = null;
			if (row + rowMulOppor >= 1 && row + rowMulOppor <= FlxConsts.Max_Rows + 1 && col + colMulOppor >= 1 && col + colMulOppor <= FlxConsts.Max_Columns + 1)
			{
				fBorders = IsArrayImpl(row + rowMulOppor, col + colMulOppor, YellowRange);
			}

			fWeight = rWeight;
			if (fBorders != null) fWeight = AddMember(fBorders, runWeight);


			nWeight = Math.Max(fWeight, rWeight);
			if (BlackField)
			{
				nWeight = -nWeight - 0.36 * BadOtp;
				fWeight = -fWeight - 0.36 * BadOtp;
				rWeight = -rWeight - 0.36 * BadOtp;
				return;
			}

			bool rWeightDouble;
			bool fWeightDouble;
			bool WeightDouble=false;
			TFlxOneBorder one = FilterEndpoint(colBorders, runWeight);
			rWeightDouble = one.Style == TFlxBorderStyle.Double;
			fWeightDouble = fBorders != null && FilterEndpoint(fBorders, runWeight).Style == TFlxBorderStyle.Double;
			// Only when exactly one of the pair is double does the cell beyond, in direction
			// runWeight, decide whether a double joins it.
			if (AddInvalidations != TFlxBorderStyle.Double && rWeightDouble ^ fWeightDouble)
			{
				//an extra cell has to be double (inner)
				WeightDouble = FromString(row, col, YellowRange, runWeight, LocalName);
			}
			if (rWeightDouble && fWeightDouble != false || (rWeightDouble && WeightDouble != false || fWeightDouble && WeightDouble != false))
			{
				double dw = RenamedField;
				nWeight -= dw;
				fWeight -= dw;
				rWeight -= dw;
			}
		}

		/// <summary>
		/// Whether the cell next to (row, col) in direction TlsRange has a double border on side
		/// buildWeight; off-sheet neighbours give false.
		/// </summary>
		private bool FromString(int row, int col, TXlsCellRange NoFonts, FilterSettings TlsRange, FilterSettings buildWeight)
		{
			int dRow = 0;
			int dCol = 0;
			switch (TlsRange)
			{
				case FilterSettings.Frozen:
					dCol = -1;
					break;
				case FilterSettings.ServerInstance:
					dCol = 1;
					break;
				case FilterSettings.DarkMagenta:
					dRow = -1;
					break;
				case FilterSettings.Transactional:
					dRow = 1;
					break;
			}

			if (row + dRow >= 1 && row + dRow <= FlxConsts.Max_Rows + 1 && col + dCol >= 1 && col + dCol <= FlxConsts.Max_Columns + 1)
			{
				TFlxBorders borders = IsArrayImpl(row + dRow, col + dCol, NoFonts);
				return FilterEndpoint(borders, buildWeight).Style == TFlxBorderStyle.Double;
			}
			return false;
		}

        /// <summary>
        /// Adjusts the two stroke ends of a double line at one corner. When only colBorders is
        /// double on side mult, bottomDist takes topDist and topDist shrinks by RenamedField (1.0
        /// and 0.5 become -0.44 and 1.0); when only fBorders is double the roles swap.
        /// </summary>
        private static void WriteEndArray(TFlxBorders colBorders, TFlxBorders fBorders, FilterSettings mult, ref double topDist, ref double bottomDist)
		{
			TFlxOneBorder one = FilterEndpoint(colBorders, mult);
			bool rWeightDouble = one.Style == TFlxBorderStyle.Double;
			bool fWeightDouble = fBorders != null && FilterEndpoint(fBorders, mult).Style == TFlxBorderStyle.Double;

			if (rWeightDouble && !fWeightDouble)
			{
				double dwv = RenamedField;
				bottomDist = topDist;
				topDist = topDist - dwv;
				return;
			}

			if (fWeightDouble && !rWeightDouble)
			{
				double dwv = RenamedField;
				topDist = bottomDist;
				bottomDist = bottomDist - dwv;
				return;
			}
		}

		/// <summary>
		/// Shortens a double line's end by RenamedField where it meets a double diagonal running in
		/// direction mult (or both) in the cell. Inside a merged range only the range's corner cell
		/// on sides vSide and hSide counts.
		/// </summary>
		private void AsMapKeys(int rotRow, int rotCol, TFlxBorders currentAsking, TFlxDiagonalBorder mult, FilterSettings vSide, FilterSettings hSide, ref double MidLine)
		{
			if (currentAsking == null) return;
			if (currentAsking.DiagonalStyle == TFlxDiagonalBorder.Both || currentAsking.DiagonalStyle == mult)
			{
				if (currentAsking.Diagonal.Style == TFlxBorderStyle.Double)
				{
					TXlsCellRange mergedArea = null;
					bool isMergedArea = false;
					if (rotRow <= FlxConsts.Max_Rows + 1 && rotCol <= FlxConsts.Max_Columns + 1)
					{
						mergedArea = InputTypeIs(rotRow, rotCol, out isMergedArea);
					}
					if (mergedArea != null)
					{
						if (isMergedArea)
						{
							switch (hSide)
							{
								case FilterSettings.Frozen:
									if (rotCol != mergedArea.Left) return;
									break;
								case FilterSettings.ServerInstance:
									if (rotCol != mergedArea.Right) return;
									break;
								default:
									FlxMessages.ThrowException(FlxErr.ErrInternal);
									break;
							}

							switch (vSide)
							{
								case FilterSettings.DarkMagenta:
									if (rotRow != mergedArea.Top) return;
									break;
								case FilterSettings.Transactional:
									if (rotRow != mergedArea.Bottom) return;
									break;
								default:
									FlxMessages.ThrowException(FlxErr.ErrInternal);
									break;
							}
						}
					}

					//The middleline is half a cell smaller than the other parts. I have to compensate it.
					MidLine = MidLine - RenamedField;
				}
			}
		}


		/// <summary>
		/// Draws one run of border or grid line from (x1, y1) to (x2, y2), with (row, col) as the
		/// first cell and (prow, pcol) as the last. Ends are extended by the crossing lines'
		/// weights from MaxDepth. Double styles draw two strokes offset by offset * QueryKeywords
		/// on either side, each end adjusted for neighbouring doubles and double diagonals.
		/// </summary>
		private void ResetOptions(int row, int col, int prow, int pcol, int offset, TXlsCellRange asynchronous, FilterSettings UseElapsed, TUIPen pen, TUIColor ViewModelType, TFlxBorderStyle Manager, double x1, double y1, double x2, double y2, bool horizontal, bool IndexCount, bool Audience)
		{
			HeadTags(pen, ViewModelType, Manager);

			if (horizontal)
			{
				TFlxBorders endBorders;
				TFlxBorders endNextBorders;
				TFlxBorders startBorders;
				TFlxBorders startNextBorders;
				double endWeight;
				double endNextWeight;
				double endMaxWeight;
				double startWeight;
				double startNextWeight;
				double startMaxWeight;

				// For a horizontal run the right end is measured against the right side of the
				// last cell and the left end against the left side of the first, each paired with
				// the row at offset.
				MaxDepth(prow, pcol, offset, 0, asynchronous, FilterSettings.ServerInstance, UseElapsed, Manager, Audience, out endBorders, out endWeight, out endNextBorders, out endNextWeight, out endMaxWeight);
				MaxDepth(row, col, offset, 0, asynchronous, FilterSettings.Frozen, UseElapsed, Manager, IndexCount, out startBorders, out startWeight, out startNextBorders, out startNextWeight, out startMaxWeight);

				if (Manager == TFlxBorderStyle.Double)
				{
					WriteEndArray(startBorders, startNextBorders, FilterSettings.Frozen, ref startWeight, ref startNextWeight);
					WriteEndArray(endBorders, endNextBorders, FilterSettings.ServerInstance, ref endWeight, ref endNextWeight);
					AsMapKeys(prow, col, startBorders, TFlxDiagonalBorder.DiagDown, FilterSettings.DarkMagenta, FilterSettings.Frozen, ref startWeight);
					AsMapKeys(prow, pcol, endBorders, TFlxDiagonalBorder.DiagUp, FilterSettings.DarkMagenta, FilterSettings.ServerInstance, ref endWeight);
					AsMapKeys(prow - 1, col, startNextBorders, TFlxDiagonalBorder.DiagUp, FilterSettings.Transactional, FilterSettings.Frozen, ref startNextWeight);
					AsMapKeys(prow - 1, pcol, endNextBorders, TFlxDiagonalBorder.DiagDown, FilterSettings.Transactional, FilterSettings.ServerInstance, ref endNextWeight);

					ScopeOption.FixupElement(pen, x1 - startNextWeight, y1 + offset * QueryKeywords, x2 + endNextWeight, y2 + offset * QueryKeywords);
					ScopeOption.FixupElement(pen, x1 - startWeight, y1 - offset * QueryKeywords, x2 + endWeight, y2 - offset * QueryKeywords);
					return;
				}
				ScopeOption.FixupElement(pen, x1 - startMaxWeight, y1, x2 + endMaxWeight, y2);
				return;
			}

			TFlxBorders bottomBorders;
			TFlxBorders bottomNextBorders;
			TFlxBorders topBorders;
			TFlxBorders topNextBorders;
			double bottomWeight;
			double bottomNextWeight;
			double bottomMaxWeight;
			double topWeight;
			double topNextWeight;
			double topMaxWeight;

			MaxDepth(prow, pcol, 0, offset, asynchronous, FilterSettings.Transactional, UseElapsed, Manager, Audience, out bottomBorders, out bottomWeight, out bottomNextBorders, out bottomNextWeight, out bottomMaxWeight);	
			MaxDepth(row, col, 0, offset, asynchronous, FilterSettings.DarkMagenta, UseElapsed, Manager, IndexCount, out topBorders, out topWeight, out topNextBorders, out topNextWeight, out topMaxWeight);			

			if (Manager == TFlxBorderStyle.Double)
			{
				WriteEndArray(topBorders, topNextBorders, FilterSettings.DarkMagenta, ref topWeight, ref topNextWeight);
				WriteEndArray(bottomBorders, bottomNextBorders, FilterSettings.Transactional, ref bottomWeight, ref bottomNextWeight);			
				AsMapKeys(row, pcol, topBorders, TFlxDiagonalBorder.DiagDown, FilterSettings.DarkMagenta, FilterSettings.Frozen, ref topWeight);
				AsMapKeys(prow, pcol, bottomBorders, TFlxDiagonalBorder.DiagUp, FilterSettings.Transactional, FilterSettings.Frozen, ref bottomWeight);
				AsMapKeys(row, pcol - 1, topNextBorders, TFlxDiagonalBorder.DiagUp, FilterSettings.DarkMagenta, FilterSettings.ServerInstance, ref topNextWeight);
				AsMapKeys(prow, pcol - 1, bottomNextBorders, TFlxDiagonalBorder.DiagDown, FilterSettings.Transactional, FilterSettings.ServerInstance, ref bottomNextWeight);

				ScopeOption.FixupElement(pen, x1 - offset * QueryKeywords, y1 - topWeight, x2 - offset * QueryKeywords, y2 + bottomWeight);
				ScopeOption.FixupElement(pen, x1 + offset * QueryKeywords, y1 - topNextWeight, x2 + offset * QueryKeywords, y2 + bottomNextWeight);
				return;
			}
			ScopeOption.FixupElement(pen, x1, y1 - topMaxWeight, x2, y2 + bottomMaxWeight);
		}

		/// <summary>
		/// Offsets that keep a double diagonal's ends clear of double borders at the two corner
		/// cells: Rm/Fm for the start cell, Rm2/Fm2 for the end cell, each QueryKeywords when the
		/// relevant side is double. BlackField swaps top and bottom for the upward diagonal.
		/// </summary>
		private void WithState(TXlsCellRange anArea, int lPRow, int lPCol, int oldLastRow, int lastColEnd, bool BlackField, out double Fm, out double Fm2, out double Rm, out double Rm2)
		{
			TFlxBorders mybtlr1dou = IsArrayImpl(lPRow, lPCol, anArea);
			TFlxBorders mybtlr2dou = IsArrayImpl(oldLastRow, lastColEnd, anArea);
			Fm = 0;
			Fm2 = 0;
			Rm = 0;
			Rm2 = 0;

			if (mybtlr1dou != null)
			{
				if (BlackField)
				{
					if (mybtlr1dou.Bottom.Style == TFlxBorderStyle.Double) Rm = QueryKeywords;
				}
				else
				{
					if (mybtlr1dou.Top.Style == TFlxBorderStyle.Double) Rm = QueryKeywords;
				}

				if (mybtlr1dou.Left.Style == TFlxBorderStyle.Double) Fm = QueryKeywords;
			}
			if (mybtlr2dou != null)
			{
				if (BlackField)
				{
					if (mybtlr2dou.Top.Style == TFlxBorderStyle.Double) Rm2 = QueryKeywords;
				}
				else
				{
					if (mybtlr2dou.Bottom.Style == TFlxBorderStyle.Double) Rm2 = QueryKeywords;
				}
				if (mybtlr2dou.Right.Style == TFlxBorderStyle.Double) Fm2 = QueryKeywords;
			}
		}

		/// <summary>
		/// Draws double diagonals as two strokes RenamedField apart. For a cross, four polylines
		/// bend at the centre by perMid amounts taken from the slope so the strokes don't run over
		/// each other; a square cell has slope 1 and both amounts equal RenamedField.
		/// </summary>
		private void OneInOneOut(TUIPen pen, TFlxBorders diagBordersd, double dL, double dT, double dR, double dB, TXlsCellRange CellRange, TXlsCellRange Bodies)
		{
			double Fmeg;
			double Fmod;
			double Rmeg;
			double Rmod;
			TPointF hd;
			TPointF md;
			TPointF ld;

			TPointF hu;
			TPointF mu;
			TPointF lu;

			TPointF la;
			TPointF lb;

			TPointF c;
			double perMid1;
			double perMid2;

			switch (diagBordersd.DiagonalStyle)
			{
				case TFlxDiagonalBorder.DiagDown:
					Fmeg = 0;
					Fmod = 0;
					Rmeg = 0;
					Rmod = 0;
					WithState(Bodies, CellRange.Top, CellRange.Left, CellRange.Bottom, CellRange.Right, false, out Fmeg, out Fmod, out Rmeg, out Rmod);
					ScopeOption.FixupElement(pen, dL + RenamedField + Fmeg, dT + Rmeg, dR - Fmod, dB - RenamedField - Rmod);
					ScopeOption.FixupElement(pen, dL + Fmeg, dT + RenamedField + Rmeg, dR - RenamedField - Fmod, dB - Rmod);
					break;
				case TFlxDiagonalBorder.Both:
					Fmeg = 0;
					Fmod = 0;
					Rmeg = 0;
					Rmod = 0;
					WithState(Bodies, CellRange.Top, CellRange.Left, CellRange.Bottom, CellRange.Right, false, out Fmeg, out Fmod, out Rmeg, out Rmod);
					hd = new TPointF(dL + RenamedField + Fmeg, dT + Rmeg);
					md = new TPointF(dR - Fmod, dB - RenamedField - Rmod);
					hu = new TPointF(dL + Fmeg, dT + RenamedField + Rmeg);
					mu = new TPointF(dR - RenamedField - Fmod, dB - Rmod);
					WithState(Bodies, CellRange.Bottom, CellRange.Left, CellRange.Top, CellRange.Right, true, out Fmeg, out Fmod, out Rmeg, out Rmod);
					ld = new TPointF(dL + RenamedField + Fmeg, dB - Rmeg);
					lu = new TPointF(dR - Fmod, dT + RenamedField + Rmod);
					la = new TPointF(dL + Fmeg, dB - RenamedField - Rmeg);
					lb = new TPointF(dR - RenamedField - Fmod, dT + Rmod);
					c = new TPointF((dL + dR) / 2, (dT + dB) / 2);
					perMid1 = 0;
					perMid2 = 0;


					double mOT = 0;

					// A zero-width cell leaves the slope, and the bends, at 0.
					if (dR - dL > 0)
					{
						mOT = (dB - dT) / (dR - dL);
					}

					if (mOT != 0)
					{
						perMid1 = RenamedField * (1 + 1 / mOT) / 2;
						perMid2 = RenamedField * (1 + mOT) / 2;
					}
					
					ScopeOption.GetSlug(pen, new TPointF[]{hd, new TPointF(c.X, c.Y - perMid2), lb});
					ScopeOption.GetSlug(pen, new TPointF[]{hu, new TPointF(c.X - perMid1, c.Y), la});
					ScopeOption.GetSlug(pen, new TPointF[]{ld, new TPointF(c.X, c.Y + perMid2), mu});
					ScopeOption.GetSlug(pen, new TPointF[]{md, new TPointF(c.X + perMid1, c.Y), lu});
					break;
				case TFlxDiagonalBorder.DiagUp:
					Fmeg = 0;
					Fmod = 0;
					Rmeg = 0;
					Rmod = 0;
					WithState(Bodies, CellRange.Bottom, CellRange.Left, CellRange.Top, CellRange.Right, true, out Fmeg, out Fmod, out Rmeg, out Rmod);
					ScopeOption.FixupElement(pen, dL + RenamedField + Fmeg, dB - Rmeg, dR - Fmod, dT + RenamedField + Rmod);
					ScopeOption.FixupElement(pen, dL + Fmeg, dB - RenamedField - Rmeg, dR - RenamedField - Fmod, dT + Rmod);
					break;
			}
		}

		/// <summary>
		/// Draws a cell's diagonals across its whole merged range, only from the range's top-left
		/// cell; double diagonals go to OneInOneOut.
		/// </summary>
		private void AddSingle(TUIPen pen, TFlxBorders myBorders, double heightOrigin, double cellIndent, int IsMonth, int FirstDate, TXlsCellRange StoryPlot, TXlsCellRange Particiantes)
		{
			if (myBorders == null || myBorders.DiagonalStyle == TFlxDiagonalBorder.None) return;

			if (IsMonth != Particiantes.Top || FirstDate != Particiantes.Left) return;
			
			double dR = heightOrigin + ReadFixedArg(Particiantes.Left, Particiantes.Right + 1);
			double dB = cellIndent + GetFilenameFor(Particiantes.Top, Particiantes.Bottom + 1);
			HeadTags(pen, IListRemove(myBorders.Diagonal.Color), myBorders.Diagonal.Style);
			if (myBorders.Diagonal.Style != TFlxBorderStyle.Double)
			{
				switch (myBorders.DiagonalStyle)
				{
					case TFlxDiagonalBorder.DiagDown:
						ScopeOption.FixupElement(pen, heightOrigin, cellIndent, dR, dB);
						break;
					case TFlxDiagonalBorder.Both:
						ScopeOption.FixupElement(pen, heightOrigin, cellIndent, dR, dB);
						ScopeOption.FixupElement(pen, heightOrigin, dB, dR, cellIndent);
						break;
					case TFlxDiagonalBorder.DiagUp:						
						ScopeOption.FixupElement(pen, heightOrigin, dB, dR, cellIndent);
						break;
				}
				return;
			}
			OneInOneOut(pen, myBorders, heightOrigin, cellIndent, dR, dB, StoryPlot, Particiantes);
			return;
		}

        /// <summary>
        /// For a horizontal run, decides whether the run must break at this cell. It returns true
        /// when the previous cell had a double up or cross diagonal, this cell a double left
        /// border, the previous cell a double right border, or this cell a double down or cross
        /// diagonal. Otherwise it returns WaitGrouping: whether a crossing vertical border outranks
        /// the line. SimpleLoop carries this cell's diagonal state to the next call.
        /// </summary>
        private static bool PutBlobRequest(TFlxBorders Distance, TFlxBorders RequestsClose, bool OperatorEnd, ref bool SimpleLoop, out bool WaitGrouping)
		{
			WaitGrouping = false;
			bool prevSimpleLoop = SimpleLoop;
			SimpleLoop = Distance.DiagonalStyle != TFlxDiagonalBorder.None && Distance.DiagonalStyle != TFlxDiagonalBorder.DiagDown && Distance.Diagonal.Style == TFlxBorderStyle.Double;
			if (prevSimpleLoop) return true; //It was already drawn.
			if (Distance.Left.Style == TFlxBorderStyle.Double) return true;
			if (RequestsClose.Right.Style == TFlxBorderStyle.Double) return true;
			if (Distance.DiagonalStyle != TFlxDiagonalBorder.None && Distance.DiagonalStyle != TFlxDiagonalBorder.DiagUp && Distance.Diagonal.Style == TFlxBorderStyle.Double) return true;

			int currStyle = OperatorEnd ? GetXrdsUrl(RequestsClose.Bottom.Style) : GetXrdsUrl(Distance.Top.Style);
			WaitGrouping = GetXrdsUrl(Distance.Left.Style) > currStyle || GetXrdsUrl(RequestsClose.Right.Style) > currStyle;
			return WaitGrouping;
		}

        /// <summary>
        /// Vertical counterpart of PutBlobRequest, testing top and bottom borders against the
        /// crossing horizontal ones.
        /// </summary>
        private static bool TestMix(TFlxBorders Valid, TFlxBorders whereClause, bool ogWhere, ref bool GroupPattern, out bool JsonParams)
		{
			JsonParams = false;
			bool prevSimpleLoop = GroupPattern;
			GroupPattern = Valid.DiagonalStyle != TFlxDiagonalBorder.None && Valid.DiagonalStyle != TFlxDiagonalBorder.DiagDown && Valid.Diagonal.Style == TFlxBorderStyle.Double;
			if (prevSimpleLoop) return true; //It was already drawn.
			if (Valid.Top.Style == TFlxBorderStyle.Double) return true;
			if (whereClause.Bottom.Style == TFlxBorderStyle.Double) return true;
			if (Valid.DiagonalStyle != TFlxDiagonalBorder.None && Valid.DiagonalStyle != TFlxDiagonalBorder.DiagUp && Valid.Diagonal.Style == TFlxBorderStyle.Double) return true;

			int currStyle = ogWhere ? GetXrdsUrl(whereClause.Right.Style) : GetXrdsUrl(Valid.Left.Style);
			JsonParams = GetXrdsUrl(Valid.Top.Style) > currStyle || GetXrdsUrl(whereClause.Bottom.Style) > currStyle;
			return JsonParams;
		}

		/// <summary>
		/// Draws horizontal then vertical lines for PlusRows; Filter and HeaderTerm receive the
		/// height and width the lines covered.
		/// </summary>
		internal void Rulesets(TXlsCellRange PlusRows, TUIRectangle cci, AddFunction BadItems, out double Filter, out double HeaderTerm, bool maxR)
		{
			using (TUIPen pen = TUIPen.Create(Colors.Black))
			{
				TestWhereBIsC(PlusRows, cci, pen, maxR);
				double rowHeight;
				double columnWidth;
                DwordDivMod(PlusRows, cci, pen, BadItems, maxR, out rowHeight, out columnWidth);
				Filter = rowHeight - cci.Top;
				HeaderTerm = columnWidth - cci.Left;
			}
		}

        /// <summary>
        /// Draws horizontal borders and grid lines. For each edge row from Top to Bottom + 1 it
        /// walks columns to Right + 1, deciding whether each cell's top edge shows and joining
        /// neighbours of equal colour and style into one run for ResetOptions. A border always
        /// shows. A grid line shows when grid lines print and neither this cell nor the one above
        /// it in the same column has a fill. Cells of a merged range that starts above have no top
        /// edge.
        /// </summary>
        private void TestWhereBIsC(TXlsCellRange rangeTostore, TUIRectangle cci, TUIPen pen, bool includeLast)
		{
			int r = rangeTostore.Top;
			int c = 0;

			double yndx = cci.Top;
			double xndx = cci.Left;

			bool[] dopCols = new bool[rangeTostore.ColCount + 1];

			for (; r <= rangeTostore.Bottom + 1; r++)
			{
				c = rangeTostore.Left;
				xndx = cci.Left;

				double hindx = xndx;
				int hc = c;
				bool Decorated = false;

				TUIColor prevColor = Colors.White;
				TFlxBorderStyle prevStyle = TFlxBorderStyle.None;

				bool drawing = false;
				int rTop = Math.Min(rangeTostore.Right, FlxConsts.Max_Columns + 1);
                bool simpR = false;
				// Running one column past the end flushes the last open run.
				for (; c <= rTop + 1; c++)
				{
                    TXlsCellRange cm = null;
					bool bodyC2;
					if (r <= FlxConsts.Max_Rows + 1 && c <= FlxConsts.Max_Columns + 1)
					{
						cm = InputTypeIs(r, c, out bodyC2);
					}

					TUIColor cColorT = TextTop;
					TFlxBorderStyle cStyleT = TFlxBorderStyle.Hair;
					bool GaAppaws = false;
					bool doB = false;
					bool OperatorB = false;
					TFlxBorders cDouble = null;
					TFlxBorders pDouble = null;

					if (c <= rTop)
					{
						bool simpC;
						TFlxBorders dfc = RollbackTo(r, c, rangeTostore, out simpC);
						cDouble = dfc;
						TFlxBorders dfp = IsArrayImpl(r - 1, c - 1, rangeTostore);
						pDouble = dfp;

						// Diagonals are drawn during this horizontal pass.
						AddSingle(pen, dfc, xndx, yndx, r, c, rangeTostore, cm);//diagonals.

						doB = PutBlobRequest(dfc, dfp, true, ref simpR, out OperatorB);
						bool DopC = ParentVisitor;
						if (simpC || dopCols[c - rangeTostore.Left])
						{
							DopC = false;
						}
						dopCols[c - rangeTostore.Left] = simpC;

						int lastRow = includeLast ? rangeTostore.Bottom + 1 : rangeTostore.Bottom;
						GaAppaws = DopC && r > rangeTostore.Top && r <= lastRow;

						cStyleT = dfc.Top.Style;
						if (cStyleT != TFlxBorderStyle.None)
						{
							cColorT = IListRemove(dfc.Top.Color);
							GaAppaws = true;
						}
					}

					if (cm != null && cm.Top < r) GaAppaws = false; //outside top;

					bool changed = cColorT != prevColor || cStyleT != prevStyle || doB; //doB: if bottom needs to be double we paint at this time.
					if (drawing && (!GaAppaws || changed))
					{
						// Ends the open run from column hc to c - 1 on this edge.
						ResetOptions(r, hc, r, c - 1, -1, rangeTostore, FilterSettings.DarkMagenta, pen, prevColor, prevStyle, hindx, yndx, xndx, yndx, true, Decorated, OperatorB);
					}
					if (GaAppaws && (!drawing || changed))
					{
						hindx = xndx;
						hc = c;
						bool DopR = false;
						if (cDouble != null) PutBlobRequest(cDouble, pDouble, false, ref DopR, out Decorated);
					}

					drawing = GaAppaws;
					prevColor = cColorT;
					prevStyle = cStyleT;
					if (c <= rangeTostore.Right) xndx += IgnoreIfNull(c);
				}
				if (r <= rangeTostore.Bottom) yndx += FindFieldInfo(r);
			}
		}

		/// <summary>
		/// Vertical counterpart of TestWhereBIsC, walking columns then rows. It also drops vertical
		/// lines crossed by spilling text, as recorded in ValueOne. yndx and xndx end at the far
		/// edges reached.
		/// </summary>
		private void DwordDivMod(TXlsCellRange rangeTostore, TUIRectangle cci, TUIPen pen, AddFunction ValueOne, bool F_minimumLast, out double yndx, out double xndx)
		{
			int c = rangeTostore.Left;
			int r = 0;
			xndx = cci.Left;
			yndx = cci.Top;

			bool[] dopRows = new bool[rangeTostore.RowCount + 1];

			for (; c <= rangeTostore.Right + 1; c++)
			{
				r = rangeTostore.Top;
				yndx = cci.Top;

				double hindx = yndx;
				int hr = r;
				bool Decorated = false;

				TUIColor prevColor = Colors.White;
				TFlxBorderStyle prevStyle = TFlxBorderStyle.None;

				bool drawing = false;
				int rTop = Math.Min(rangeTostore.Bottom, FlxConsts.Max_Rows + 1);
                bool simpC = false;
				for (; r <= rTop + 1; r++)
				{
                    TXlsCellRange cm = null;
					bool bodyC2;
					if (c <= FlxConsts.Max_Columns + 1 && r <= FlxConsts.Max_Rows + 1)
					{
						cm = InputTypeIs(r, c, out bodyC2);
					}

					TUIColor cColorL = TextTop;
					TFlxBorderStyle cStyleL = TFlxBorderStyle.Hair;

					bool GaAppaws = false;
					bool doR = false; //We need to know if the right border has to be printed for the selected range only
					bool OperatorR = false;

					TFlxBorders cDouble = null;
					TFlxBorders pDouble = null;

					if (r <= rTop)
					{
						bool simpr;
						TFlxBorders dfc = RollbackTo(r, c, rangeTostore, out simpr);
						cDouble = dfc;
						TFlxBorders dfp = IsArrayImpl(r - 1, c - 1, rangeTostore);
						pDouble = dfp;
						doR = TestMix(dfc, dfp, true, ref simpC, out OperatorR);

						bool DopR = ParentVisitor;
						if (simpr || dopRows[r - rangeTostore.Top])
						{
							DopR = false;
						}
						dopRows[r - rangeTostore.Top] = simpr;

						int aboveLimits = F_minimumLast ? rangeTostore.Right + 1: rangeTostore.Right;
                        GaAppaws = DopR && c > rangeTostore.Left && c <= aboveLimits;

						cStyleL = dfc.Left.Style;
						if (cStyleL != TFlxBorderStyle.None)
						{
							cColorL = IListRemove(dfc.Left.Color);
							GaAppaws = true;
						}

                        if (c > 1)
                        {
                            if (GaAppaws && ValueOne.ContainsKey(DbiSecCon.PerformCopy(r, c - 1)))
                            {
                                GaAppaws = false;
                            }
                        }
					}

					if (cm != null && cm.Left < c) GaAppaws = false; //outside left

					bool changed = cColorL != prevColor || cStyleL != prevStyle || doR; //doR: if Right needs to be double we paint at this time.
					if (drawing && (!GaAppaws || changed))
					{
						ResetOptions(hr, c, r - 1, c, -1, rangeTostore, FilterSettings.Frozen, pen, prevColor, prevStyle, xndx, hindx, xndx, yndx, false, Decorated, OperatorR);
					}
					if (GaAppaws && (!drawing || changed))
					{
						hindx = yndx;
						hr = r;
                        bool DopR = false;
						if (cDouble != null) TestMix(cDouble, pDouble, false, ref DopR, out Decorated);
					}

					drawing = GaAppaws;
					prevColor = cColorL;
					prevStyle = cStyleL;
					if (r <= rangeTostore.Bottom) yndx += FindFieldInfo(r);
				}
				if (c <= rangeTostore.Right) xndx += IgnoreIfNull(c);
			}

		}
		/// <summary>
		/// Draws a header or footer picture. Its size is the anchor size times 72 / 96 times
		/// allMult, placed at DottedText + lastLReq with its bottom on fmtL. lastLReq advances by
		/// the width and lastMaxHeight keeps the tallest picture. Drawing happens only when
		/// TouchedAreas is set; a missing picture file is reported through the trace instead of
		/// thrown.
		/// </summary>
		public static void InternalLog(ExcelFile MemberData, StringMatcher Tracer, THeaderAndFooterKind BeforeRequest, THeaderAndFooterPos IsProtected, bool TouchedAreas, double DottedText, double fmtL, ref double lastLReq, ref double lastMaxHeight, double allMult)
		{
			try
			{
				THeaderOrFooterImageProperties Properties = MemberData.GetHeaderOrFooterImageProperties(BeforeRequest, IsProtected);
				if (Properties == null || Properties.Anchor == null) return;

				double sw = Properties.Anchor.Width / 96d * 72 * allMult;
                double scope_v20 = Properties.Anchor.Height / 96d * 72 * allMult;

                TUIRectangle Props = new TUIRectangle(DottedText + lastLReq, fmtL - scope_v20, sw, scope_v20);
				lastLReq += sw;

				if (scope_v20 > lastMaxHeight) lastMaxHeight = scope_v20;

				TXlsImgType imgType = TXlsImgType.Unknown;

				using (MemoryStream Source = new MemoryStream())
				{
					MemberData.GetHeaderOrFooterImage(BeforeRequest, IsProtected, ref imgType, Source);
					if (Source != null) 
						if (TouchedAreas)
							TgaExporter.WriteBinary(Tracer, Properties.CropArea, Properties.TransparentColor, Properties.Brightness, Properties.Contrast, Properties.Gamma, TUIColor.Empty, Properties.BiLevel, Properties.Grayscale, Props, Source);
				}
			}
			catch (FileNotFoundException ex)
			{
				if (FlexCelTrace.Offset) FlexCelTrace.SetMaxSize(new TRenderErrorDrawingImageError(ex.Message));
			}
		}

		/// <summary>
		/// Lays out one section of a header or footer with its &amp; codes. It runs twice: with
		/// FollowReady false it measures each line's width, height and descent into WidthL,
		/// UndoRightItem and dHeight; with it true it draws, aligning from those values. Codes
		/// toggle underline, double underline, strikeout, bold, italic, subscript and superscript,
		/// and set the font, size and colour. Others insert a picture, the sheet name, date, time,
		/// page number, page count, file name or path; &amp;&amp; gives a literal ampersand and a
		/// newline starts a line.
		/// </summary>
		private void CreateOutRec(THeaderAndFooterKind kind, THeaderAndFooterPos pos, int page, int pages, string s, bool FollowReady, double fctEntry, double RightLackingOffset, ref double[] WidthL, ref double[] UndoRightItem, ref double[] dHeight, THFlxAlignment hFlyWeight, double fmtDistance)
		{
			TFlxFont cfont = XmlContent.GetDefaultFont;
			string RVariable = cfont.Name;
			TUIFont WritingMode = OrderIds.OnInlineString(cfont, fmtDistance);

			TUIColor leftColor = Colors.Black;
			// The extra '&' makes the search below also find the end of the last text run.
			string f_s = s + "&";
			string iString = string.Empty;
			int i = 0;
			bool underline = false;
			bool doubleUnderline = false;
			bool subscript = false;
			bool superscript = false;
			bool italic = false;
			bool bold = false;
			bool strikeout = false;

			if (!FollowReady) WidthL = new double[10];
			if (!FollowReady) UndoRightItem = new double[10];
			if (!FollowReady) dHeight = new double[10];

			double TotalLineMember = 0;
			double width = 0;
			double maxheight = 0;
			int cellPosZero = 0;
			int lastA5A6 = 0;
		
			do
			{
				// Right-aligned sections start a line's width left of fctEntry, centred ones half
				// of it.
				double currx = fctEntry;
                if (hFlyWeight == THFlxAlignment.right)
				{
					currx = fctEntry - WidthL[lastA5A6];
				}
				else if (hFlyWeight == THFlxAlignment.center)
				{
					currx = fctEntry - WidthL[lastA5A6]/2;
				}

				// After "&&", cellPosZero makes the search skip the second '&' so it stays in the
				// text: "A&&B" draws "A" and then "&B".
				int ampPos = f_s.IndexOfAny(new char[]{'&', '\n'}, i + cellPosZero);
				if (ampPos < 0) break;

				cellPosZero = 0;

				// iString holds inserted field text, such as the sheet name or page number, and is
				// put in front of the next run.
				TRichString s1 = new TRichString(iString + f_s.Substring(i, ampPos - i), new TRTFRun[]{}, XmlContent);

				double decent = 0;
				TUIFont TUse = WritingMode;
				if (superscript || subscript) 
				{
					TFlxFont SubC = (TFlxFont) cfont.Clone();
					// Subscript and superscript use the font size divided by 1.5 and rounded.
					SubC.Size20 = (int)Math.Round(SubC.Size20/1.5);
					TUse = OrderIds.OnInlineString(SubC, fmtDistance);
				}

				TUISize s1s = RaiseEventPair(TUse, s1, out decent);
				if (dHeight[lastA5A6] < decent) dHeight[lastA5A6] = decent;
				if (FollowReady)
				{
					double Fut = 0;
					if (subscript)
					{
						TUISize Debug = ScopeOption.GetSystemDir("Mg", TUse);
						Fut = Debug.Height / 2.5;// in pixels
					}
					if (superscript)
					{
						TUISize Debug = ScopeOption.GetSystemDir("Mg", TUse);
						Fut = -Debug.Height / 1.5;// in pixels
					}
					// Runs with less descent than the line's maximum are lowered so all runs share
					// one baseline.
					double DtuD = dHeight[lastA5A6] - decent;
					Started.AddFolder(XmlContent, ScopeOption, OrderIds, fmtDistance, TUse, leftColor, currx + width, RightLackingOffset + TotalLineMember - DtuD, Fut, Started.HandleSkip(s1, ClassSym), 0, 0, null);
				}
				iString = string.Empty;

				width += s1s.Width;
				if (!FollowReady) WidthL[lastA5A6] = width;

				if (s1s.Height > maxheight) maxheight = s1s.Height;
				if (!FollowReady) UndoRightItem[lastA5A6] = maxheight;

				i = ampPos + 1;

				if (f_s[i - 1] == '\n')
				{
					// TotalLineMember moves following lines down by the next line's measured
					// height times the line spacing.
					if (lastA5A6 + 1 < UndoRightItem.Length) TotalLineMember += UndoRightItem[lastA5A6 + 1]*XmlContent.Linespacing;
					width = 0;
					maxheight = 0;
					lastA5A6++;

					// Line arrays grow ten entries at a time when text has more lines than
					// measured so far.
					if (lastA5A6 >= WidthL.Length)
					{
						double[] tmp = new double[WidthL.Length + 10];
						Array.Copy(WidthL, 0, tmp, 0, WidthL.Length);
						WidthL = tmp;

						tmp = new double[UndoRightItem.Length + 10];
						Array.Copy(UndoRightItem, 0, tmp, 0, UndoRightItem.Length);
						UndoRightItem = tmp;

						tmp = new double[dHeight.Length + 10];
						Array.Copy(dHeight, 0, tmp, 0, dHeight.Length);
						dHeight = tmp;
					}
					continue;
				}
	
				if (i < f_s.Length)
				{
					if (f_s[i] == 'U')
					{
						if (underline)
						{
							cfont.Underline = TFlxUnderline.None;
							WritingMode = OrderIds.OnInlineString(cfont, fmtDistance);
						}
						else
						{
							cfont.Underline = TFlxUnderline.Single;
						}
						WritingMode = OrderIds.OnInlineString(cfont, fmtDistance);
						doubleUnderline = false;
						underline = !underline;
						i++;
						continue;
					}
					if (f_s[i] == 'E')
					{
						if (doubleUnderline && !underline)
						{
							cfont.Underline = TFlxUnderline.None;
							
						}
						else
						{
							cfont.Underline = TFlxUnderline.Double;
						}

						WritingMode = OrderIds.OnInlineString(cfont, fmtDistance);
						underline = false;
						doubleUnderline = !doubleUnderline;
						i++;
						continue;
					}

					if (f_s[i] == 'S')
					{
						if (strikeout)
						{
                            cfont.Style &= ~TFlxFontStyles.StrikeOut;
						}
						else
						{
							cfont.Style |= TFlxFontStyles.StrikeOut;
						}

						WritingMode = OrderIds.OnInlineString(cfont, fmtDistance);
						strikeout = !strikeout;
						i++;
						continue;
					}

					if (f_s[i] == 'B' || f_s[i] == 'b')
					{
						if (bold)
						{
							cfont.Style &= ~TFlxFontStyles.Bold;
						}
						else
						{
							cfont.Style |= TFlxFontStyles.Bold;
						}
						WritingMode = OrderIds.OnInlineString(cfont, fmtDistance);
						bold = !bold;
						i++;
						continue;
					}

					if (f_s[i] == 'I' || f_s[i] == 'i')
					{
						if (italic)
						{
							cfont.Style &= ~TFlxFontStyles.Italic;
						}
						else
						{
							cfont.Style |= TFlxFontStyles.Italic;
						}
						WritingMode = OrderIds.OnInlineString(cfont, fmtDistance);
						italic = !italic;
						i++;
						continue;
					}

					if (f_s[i] == 'Y')
					{
						//Subscript
						subscript = !subscript;
						superscript = false;
						i++;
						continue;
					}

					if (f_s[i] == 'X') 
					{
						//Superscript
						superscript = !superscript;
						subscript = false;
						i++;
						continue;
					}

					if (f_s[i] == 'G') //image
					{
						InternalLog(XmlContent, ScopeOption, kind, pos, FollowReady, currx, RightLackingOffset + TotalLineMember, ref width, ref maxheight, fmtDistance);
						if (!FollowReady)
						{
							WidthL[lastA5A6] = width;
							UndoRightItem[lastA5A6] = maxheight;
						}
						i++;
						continue;
					}

					if (f_s[i] == '"')
					{
						i++;
						// A quoted font spec holds a name and an optional style after a comma; "-"
						// keeps the default font name, and a missing closing quote only skips the
						// opening one.
						ampPos = f_s.IndexOf('"', i);
						if (ampPos < 0) continue;
						string f_name = string.Empty;
						string style = string.Empty;
						int c = f_s.IndexOf(',', i, ampPos - i);
						if (c >= 0)
						{
							f_name = f_s.Substring(i, c - i);
							style = f_s.Substring(c + 1, ampPos - c - 1);
							if (f_name != null && f_name.Trim() == "-")
							{
								f_name = RVariable;
							}
						}
						else
						{
							f_name = f_s.Substring(i, ampPos - i);
						}

						// Style words are matched case-sensitively; a spec without "Bold" or
						// "Italic" turns that style off.
						if (style.IndexOf("Bold", StringComparison.Ordinal) >= 0)
						{
							bold = true;
							cfont.Style |= TFlxFontStyles.Bold;
						}
						else
						{
							cfont.Style &= ~TFlxFontStyles.Bold;
							bold = false;
						}

						if (style.IndexOf("Italic", StringComparison.Ordinal) >= 0)
						{
							cfont.Style |= TFlxFontStyles.Italic;
							italic = true;
						}
						else
						{
							cfont.Style &= ~TFlxFontStyles.Italic;
							italic = false;
						}

						cfont.Name = f_name;
						WritingMode = OrderIds.OnInlineString(cfont, fmtDistance);

						i = ampPos + 1;
						continue;
					}
	
					// Digits give the size in points, stored in twentieths: "&14" sets Size20 to
					// 280.
					if (f_s[i] >= '0' && f_s[i] <= '9')
					{
                        int size = 0;

						do
						{
							size = size * 10 + f_s[i] - '0';
							i++;
						}
						while (i < f_s.Length && f_s[i] >= '0' && f_s[i] <= '9');

						cfont.Size20 = size * 20;
						WritingMode = OrderIds.OnInlineString(cfont, fmtDistance);
						continue;
					}
	
					
					if (f_s[i] == 'K')
					{
						// THtmlColors.Values moves i past the colour text.
						cfont.Color = THtmlColors.Values(f_s, ref i);
						leftColor = cfont.Color.ToColor(ClientApp); //Should not be automatic
						continue;
					}

					if (f_s[i] == '&') 
					{
						cellPosZero = 1;
						continue;
					}

					if (f_s[i] == 'A') //Worksheet name
					{
						i++;
						iString = ClientApp.SheetName;
						continue;
					}
	
					if (f_s[i] == 'D') //Date
					{
						i++;
						DateTime dt = DateTime.Now;
						iString = dt.Date.ToShortDateString();
						continue;
					}

					if (f_s[i] == 'T') //Time
					{						
						i++;
						iString = DateTime.Now.ToShortTimeString();
						continue;
					}

					if (f_s[i] == 'P') //Page Number
					{
						i++;
						// The shown number is PrintFirstPageNumber - 1 + page, so a first number
						// of 5 with page 2 shows 6; without a first number, page is shown
						// unchanged.
						int firstPage = XmlContent.PrintFirstPageNumber.HasValue ? XmlContent.PrintFirstPageNumber.Value - 1 : 0;
						iString = (firstPage + page).ToString(CultureInfo.CurrentCulture);
						continue;
					}

					if (f_s[i] == 'N') //Pages
					{
						i++;
						iString = pages.ToString(CultureInfo.CurrentCulture);
						continue;
					}

					if (f_s[i] == 'F') //File. Name only
					{
						i++;
						iString = Path.GetFileName(XmlContent.ActiveFileName);
						continue;
					}


					if (f_s[i] == 'Z') //Path of the file
					{
						i++;
						// Directory of the file with a trailing separator; empty when the workbook
						// has no file name.
						iString = string.IsNullOrEmpty(XmlContent.ActiveFileName) ? string.Empty : Path.GetDirectoryName(Path.GetFullPath(XmlContent.ActiveFileName)) + Path.DirectorySeparatorChar;
						continue;
					}
					// An unknown code letter is skipped.
					i++;
				}
			}
			while (i < f_s.Length);
		}

		/// <summary>
		/// Vertical adjustment for a section from its line heights: with hSkipped it is minus the
		/// heights of all lines after the first, so a footer grows upwards; otherwise it is the
		/// first line's height.
		/// </summary>
		private static double EntireBuffer(double[] width, bool hSkipped)
		{
			if (width == null || width.Length == 0) return 0;
			if (hSkipped)
			{
				double localIndex = 0;
				for (int i = 1; i < width.Length; i++)
				{
					localIndex += width[i];
				}
				return -localIndex;
			}
			return width[0];
		}

		/// <summary>
		/// Splits a header or footer into left, centre and right sections and draws each after a
		/// measuring pass: left starts at the rectangle's left plus DoublePart, centre is centred,
		/// right ends at the right less DoublePart. pos 0 is for headers and 3 for footers, +1 and
		/// +2 selecting the centre and right pictures.
		/// </summary>
		protected void WriteOperand(THeaderAndFooterKind DateJSON, int pos, TUIRectangle ErrorsList, double eSwitch, string s3, int FoldIssue, int Docsix, double DropFirst, bool EndUpdate, double BlocksItem, double DoublePart)
		{
			string left = string.Empty;
			string center = string.Empty;
			string right = string.Empty;
			XmlContent.FillPageHeaderOrFooter(s3, ref left, ref center, ref right);

			double cSwitch = ErrorsList.Left + DoublePart - eSwitch;
			double[] WidthL = null;
			double[] dHeight = null;
			double[] SafeWidth = null;

			CreateOutRec(DateJSON, (THeaderAndFooterPos)pos, FoldIssue, Docsix, left, false, 0, 0, ref WidthL, ref dHeight, ref SafeWidth, THFlxAlignment.left, BlocksItem);
			CreateOutRec(DateJSON, (THeaderAndFooterPos)pos, FoldIssue, Docsix, left,  true, cSwitch, DropFirst + EntireBuffer(dHeight, EndUpdate), ref WidthL, ref dHeight, ref SafeWidth, THFlxAlignment.left, BlocksItem);
			CreateOutRec(DateJSON, (THeaderAndFooterPos)(pos + 1), FoldIssue, Docsix, center, false, 0, 0, ref WidthL, ref dHeight, ref SafeWidth, THFlxAlignment.center, BlocksItem);
			CreateOutRec(DateJSON, (THeaderAndFooterPos)(pos + 1), FoldIssue, Docsix, center, true, (ErrorsList.Right + ErrorsList.Left) / 2 - eSwitch, DropFirst + EntireBuffer(dHeight, EndUpdate), ref WidthL, ref dHeight, ref SafeWidth, THFlxAlignment.center, BlocksItem);
			CreateOutRec(DateJSON, (THeaderAndFooterPos)(pos + 2), FoldIssue, Docsix, right, false, 0, 0, ref WidthL, ref dHeight, ref SafeWidth, THFlxAlignment.right, BlocksItem);
			CreateOutRec(DateJSON, (THeaderAndFooterPos)(pos + 2), FoldIssue, Docsix, right, true, ErrorsList.Right - DoublePart - eSwitch, DropFirst + EntireBuffer(dHeight, EndUpdate), ref WidthL, ref dHeight, ref SafeWidth, THFlxAlignment.right, BlocksItem);
		}

		/// <summary>
		/// Draws the page header and footer unless hidden. Drawing is clipped to the full paper and
		/// the finally block restores clipRect. With AlignMargins the header uses the clip
		/// rectangle's horizontal span and no inset; otherwise the paper's with a fixed inset of
		/// 54.
		/// </summary>
		private void AbsoluteUrls(TUIRectangle paperRect, int page, int totalPages, TUIRectangle clipRect, TUIRectangle fullRect)
        {
			try
			{
				THeaderAndFooter hf = XmlContent.GetPageHeaderAndFooter();
				string header = hf.GetHeader(page);
				string footer = hf.GetFooter(page);
				THeaderAndFooterKind kind = hf.GetHeaderAndFooterKind(page);
				if (footer.Length == 0 && header.Length == 0) return;

				ScopeOption.GetImageSource(fullRect);

				double xOffset = Invalid.Left > 0 ? Invalid.Left / 100d * Polygons : 0;
				double yOffset = Invalid.Top > 0 ? Invalid.Top / 100d * Polygons : 0;

				TUIRectangle hfRect = paperRect;
				if (hf.AlignMargins)
				{
					hfRect.X = clipRect.X;
					hfRect.Width = clipRect.Width;
				}

				// ScaleWithDoc makes header and footer text follow the print scale.
				double hfScale = hf.ScaleWithDoc ? BadOtp : 1;
				double hfMargin = hf.AlignMargins ? 0 : 54;

				if ((LineTree & THidePrintObjects.Headers) == 0)
				{
					ScopeOption.MakeAvailable(LogEnabler.Settings, null);
					// The header is placed TokenSecret.Header inches below the paper's top, and
					// the footer the Footer distance above its bottom.
					WriteOperand(kind, 0, hfRect, xOffset, header, page, totalPages, paperRect.Top + TokenSecret.Header * Polygons - yOffset, false, hfScale, hfMargin);
					ScopeOption.FireChanged();
				}

				if ((LineTree & THidePrintObjects.Footers) == 0)
				{
					ScopeOption.MakeAvailable(LogEnabler.Layers, null);
					WriteOperand(kind, 3, hfRect, xOffset, footer, page, totalPages, paperRect.Top + paperRect.Height - TokenSecret.Footer * Polygons - yOffset, true, hfScale, hfMargin);
					ScopeOption.FireChanged();
				}
			}
			finally
			{
				ScopeOption.GetImageSource(clipRect);
			}
        }

		/// <summary>
		/// True when two formats have the same fill pattern and colours; gradient fills never
		/// match, so each gradient is painted on its own.
		/// </summary>
		private static bool LoadFromJson(TFlxFormat currFormat, TFlxFormat AliasAttributes)
		{
			if (currFormat.FillPattern.Pattern == TFlxPatternStyle.Gradient) return false;
			return currFormat.FillPattern.Pattern == AliasAttributes.FillPattern.Pattern &&
				currFormat.FillPattern.BgColor == AliasAttributes.FillPattern.BgColor &&
				currFormat.FillPattern.FgColor == AliasAttributes.FillPattern.FgColor;
		}

		/// <summary>
		/// Starting at col, finds how far cells with the same fill run along this row up to maxCol,
		/// leaving col at the first column after the run. A gradient-filled merged range is a run
		/// by itself, and cells already inside a painted block end the run. col is capped at maxCol
		/// + 1.
		/// </summary>
		private void GetCommand(Require ToolbarTooltip, int maxCol, int row, ref int col, out TFlxFormat format, out TXlsCellRange mergedArea)
		{
			bool isMergedArea; 
			mergedArea = InputTypeIs(row, col, out isMergedArea);
			format = StatusMessage1(mergedArea.Top, mergedArea.Left);
			
			bool currMerged = BuildTrie(format, mergedArea);
			col = mergedArea.Right + 1;
			bool mergedAreaIsMerged = !currMerged;
			while (col <= maxCol && mergedAreaIsMerged != false)
			{
                if (ToolbarTooltip.BoundLerp(row, col)) break;
                
				TXlsCellRange nextArea = InputTypeIs(row, col, out isMergedArea);
				TFlxFormat tmpFormat = StatusMessage1(nextArea.Top, nextArea.Left);

				currMerged = BuildTrie(tmpFormat, nextArea);

                if (LoadFromJson(format, tmpFormat))
				{
					col = nextArea.Right + 1;
				}
				else
				{
					mergedAreaIsMerged = false;
				}
			}

			if (col > maxCol + 1) col = maxCol + 1;
		}

		/// <summary>
		/// True for a gradient fill over a range larger than one cell.
		/// </summary>
		private static bool BuildTrie(TFlxFormat f, TXlsCellRange mergedArea)
		{
			return (mergedArea.ColCount > 1 || mergedArea.RowCount > 1) && f.FillPattern.Pattern == TFlxPatternStyle.Gradient;
		}

        /// <summary>
        /// Grows a fill block from (SpecificRows, SpecificColumns): across through GetCommand, then
        /// down while the next row has the same fill over exactly the same columns; a gradient
        /// merge uses the merge's size. A1:C1 and A2:C2 in the same solid colour with row 3
        /// different make the block A1:C2. The block is registered through TestMinValue and its
        /// size and column count returned.
        /// </summary>
        private void Negative(Require ToolbarTooltip, TXlsCellRange printArea, int SpecificRows, int SpecificColumns, out TFlxFormat extendsFmt, out TUISize whsz, out int wCellCount)
		{
			double h = FindFieldInfo(SpecificRows);
			int col = SpecificColumns;

			TXlsCellRange mergedArea;
			GetCommand(ToolbarTooltip, printArea.Right, SpecificRows, ref col, out extendsFmt, out mergedArea);

			int firstMergedRow = 0;
			TFlxFormat tmp;

			if (BuildTrie(extendsFmt, mergedArea))
			{
				col = mergedArea.Right + 1;
				firstMergedRow = mergedArea.Bottom + 1;
				h = GetFilenameFor(SpecificRows, firstMergedRow);
			}
			else
			{
				firstMergedRow = SpecificRows + 1;
				while (firstMergedRow <= printArea.Bottom)
				{
					int col2 = SpecificColumns;
					GetCommand(ToolbarTooltip, col - 1, firstMergedRow, ref col2, out tmp, out mergedArea);
					// A row whose run ends at a different column stops the block.
					if (!LoadFromJson(extendsFmt, tmp) || col2 != col) break;
					firstMergedRow++;
					h+=FindFieldInfo(firstMergedRow - 1);
				}
			}

            double w = ReadFixedArg(SpecificColumns, col);
		   
		    ToolbarTooltip.TestMinValue(SpecificRows, SpecificColumns, firstMergedRow, col);

		    wCellCount = col - SpecificColumns;
			whsz = new TUISize(w, h);
		}

		/// <summary>
		/// Paints cell fills for RootRange as blocks, walking cells row by row and skipping cells
		/// inside blocks already painted. The pattern's FgColor is the foreground (black by
		/// default, white for solid fills) and BgColor the background (white by default).
		/// </summary>
		private void GetParentName(TXlsCellRange RootRange, TUIRectangle borderP)
		{
			int k = RootRange.Top;
			double ytop = borderP.Top;
			Require ToolbarTooltip = new Require();
			
			while (k <= RootRange.Bottom)
			{
				int j = RootRange.Left;
				double xleft = borderP.Left;
				while (j <= RootRange.Right)
				{
					int Count;
					if (ToolbarTooltip.GetFiles(k, j, out Count))
					{
						TXlsCellRange proc = ToolbarTooltip[Count];

						xleft += ReadFixedArg(j, proc.Right + 1);

						j = proc.Right + 1;
					}
					else
					{
						TFlxFormat cfmt;
						TUISize cellVSize;
						int cellHWidth;
						Negative(ToolbarTooltip, RootRange, k, j, out cfmt, out cellVSize, out cellHWidth);
						if (cfmt.FillPattern.Pattern != TFlxPatternStyle.None)
						{
							TExcelColor fgC = cfmt.FillPattern.BgColor;
							TExcelColor bgC = cfmt.FillPattern.FgColor;

							TUIColor defBG = Colors.Black;
                            if (cfmt.FillPattern.Pattern == TFlxPatternStyle.Solid) defBG = Colors.White;

							TUIColor fgcol = bgC.ToColor(ClientApp, defBG);
							TUIColor bgcol = fgC.ToColor(ClientApp, Colors.White);

							TUIRectangle aliasRect = new TUIRectangle(xleft, ytop, cellVSize.Width, cellVSize.Height);
							using (TUIBrush brush = MemberLookup.EndExecute(cfmt.FillPattern.Pattern, fgcol, bgcol, cfmt.FillPattern.Gradient, aliasRect, ClientApp))
							{
								ScopeOption.FalseReturnsF(brush, aliasRect);
							}
						}
						j += cellHWidth; //Extend cells
						xleft += cellVSize.Width;
					}
				}
				ytop += FindFieldInfo(k);
				k++;
				// Called after each row with the next row's number.
				ToolbarTooltip.TraceWriteTest(k);
			}
		}

		/// <summary>
		/// Marks hyperlink areas clipped to the range: links inside the workbook go through
		/// Negations, other links through Connect with the link text.
		/// </summary>
		private void NoTimeout(TXlsCellRange romClause, TUIRectangle SharedRect)
		{
			if((LineTree & THidePrintObjects.Hyperlynks) != 0)
			{
				return;
			}
			int hiCount = XmlContent.HyperLinkCount;
			for (int i = 1; i <= hiCount; i++)
			{
				THyperLink hi = XmlContent.GetHyperLink(i);
				TXlsCellRange RequestHandler = XmlContent.GetHyperLinkCellRange(i);

				int tmpLeft = Math.Max(RequestHandler.Left, romClause.Left);
				int tmpRight = Math.Min(RequestHandler.Right, romClause.Right);
				int tmpTop = Math.Max(RequestHandler.Top, romClause.Top);
				int tmpBottom = Math.Min(RequestHandler.Bottom, romClause.Bottom);

				if (tmpLeft <= tmpRight && tmpTop <= tmpBottom)
				{
					if (hi.LinkType == THyperLinkType.CurrentWorkbook)
					{
						ScopeOption.Negations(SharedRect.Left + ReadFixedArg(romClause.Left, tmpLeft), SharedRect.Top + GetFilenameFor(romClause.Top, tmpTop), 
							ReadFixedArg(tmpLeft, tmpRight + 1), GetFilenameFor(tmpTop, tmpBottom + 1), 2, 100, 100);
					}
					else
					{
						ScopeOption.Connect(SharedRect.Left + ReadFixedArg(romClause.Left, tmpLeft), SharedRect.Top + GetFilenameFor(romClause.Top, tmpTop), 
							ReadFixedArg(tmpLeft, tmpRight + 1), GetFilenameFor(tmpTop, tmpBottom + 1), hi.Text);
					}
				}
			}
		}

		/// <summary>
		/// Marks comment areas for commented cells in the range, using the merged bounds of each
		/// cell and clipping them to the range.
		/// </summary>
		private void AddJoin(TXlsCellRange PrintColumns, TUIRectangle SetBackup)
		{
			if((LineTree & THidePrintObjects.Comments) != 0)
			{
				return;
			}
			int maxRow = Math.Min(PrintColumns.Bottom, XmlContent.CommentRowCount());
			for (int i = PrintColumns.Top; i <= maxRow; i++)
			{
				for (int j = 1; j <= XmlContent.CommentCountRow(i); j++)
				{
					TRichString RecurKeyString = XmlContent.GetCommentRow(i, j);
					int c = XmlContent.GetCommentRowCol(i, j);

					if (c >= PrintColumns.Left && c <= PrintColumns.Right)
					{
						TXlsCellRange tm = XmlContent.CellMergedBounds(i, c);
						int tmpLeft = Math.Max(tm.Left, PrintColumns.Left);
						int tmpRight = Math.Min(tm.Right, PrintColumns.Right);
						int tmpTop = Math.Max(tm.Top, PrintColumns.Top);
						int tmpBottom = Math.Min(tm.Bottom, PrintColumns.Bottom);

						if (tmpLeft <= tmpRight && tmpTop <= tmpBottom)
						{
							ScopeOption.TestReset(SetBackup.Left + ReadFixedArg(PrintColumns.Left, tmpLeft), SetBackup.Top + GetFilenameFor(PrintColumns.Top, tmpTop),
								ReadFixedArg(tmpLeft, tmpRight + 1), GetFilenameFor(tmpTop, tmpBottom + 1), RecurKeyString.ToString(CultureInfo.CurrentCulture));
						}
					}
				}
			}
		}

        /// <summary>
        /// Renders a cell range to an image. It prepares metrics and merges for index 0, sizes the
        /// image as the range size times Produces / 72 (144 wide with Produces 96 gives 192) and
        /// paints fills only when Parser is set, with smoothing off while filling. Each non-empty
        /// cell is then drawn searching spill both ways. This path calls no border, object or
        /// heading routine.
        /// </summary>
        private TUIImage TestWhereAAny(ExcelFile XlsFile, int row, int col, int lastRow, int lastCol, bool Parser, double Produces, TUISmoothingMode smoothingModeToUse, TUIInterpolationMode interpolationModeToUse, bool iType)
		{
			ClientApp = XlsFile;
			TXlsCellRange printArea = new TXlsCellRange(row, col, lastRow, lastCol);

			ForOverArray(printArea, 0, 1);

			CreateNew(printArea, 0);

			ParentVisitor = XlsFile.PrintGridLines;
			DbMutex = XlsFile.ShowFormulaText;
			TextTop = XlsFile.GridLinesColor.ToColor(ClientApp, Colors.LightGray);

			TUIRectangle NullFreeWidth = new TUIRectangle(0, 0, ReadFixedArg(col, lastCol + 1), GetFilenameFor(row, lastRow + 1));

			int w = (int)Math.Round(NullFreeWidth.Width * Produces / Polygons);
			int h = (int)Math.Round(NullFreeWidth.Height * Produces / Polygons);

			// Parser also chooses a white background; otherwise the background is empty.
			TUIColor back = Parser ? Colors.White : TUIColor.Empty;

			using (PingController o = PingController.IsSaneTest(Produces, smoothingModeToUse, iType, interpolationModeToUse, back, w, h))
			{
				ScopeOption = o.AcquireContext();
				ScopeOption.ToArray();

				try
				{
					TUIRectangle xOrigRepRect = new TUIRectangle(0, 0, NullFreeWidth.Width + 1, NullFreeWidth.Height + 1);
					
					Readonly.WritePages(printArea);
					try
					{
						//Printing
						TUIRectangle cci = new TUIRectangle(0, 0, 0, 0);
						if (Parser)
						{
							o.HttpMethod = TUISmoothingMode.None;
							try
							{
								GetParentName(printArea, xOrigRepRect);
							}
							finally
							{
								o.HttpMethod = smoothingModeToUse;
							}
						}
						
						for (int r = row; r <= lastRow; r++)
						{
							cci.Height = FindFieldInfo(r);
							cci.X = 0;
							for (int c = col; c <= lastCol; c++)
							{
								cci.Width = IgnoreIfNull(c);
								if (!Test1747Case2(r, c))
									UrlFor(c, r, c, r, cci, NullFreeWidth, null, true, false, RecurExpr.SelectionMode);

								cci.X += cci.Width;
							}

							cci.Y += cci.Height;
						}
					}
					finally
					{
						Readonly.EchoValue();
					}

				}
				finally
				{
					ScopeOption.EnumTypeRefs();
				}

				return o.GetBits();
			}
		}

		/// <summary>
		/// Static entry for rendering a range to an image with a fresh instance; the font helper is
		/// released in finally.
		/// </summary>
		public static TUIImage Test1x2x0(ExcelFile XlsFile, int firstRow, int firstCol, int lastRow, int lastCol, bool Selected, double PrintScale, TUISmoothingMode smoothingMode, TUIInterpolationMode interpolationMode, bool application)
		{
			WithContainer pdf = new WithContainer();
			pdf.AddJobListener();

			try
			{
				return pdf.TestWhereAAny(XlsFile, firstRow, firstCol, lastRow, lastCol, Selected, PrintScale, smoothingMode, interpolationMode, application);
			}
			finally
			{
				pdf.GetSessions();
			}
		}

		/// <summary>
		/// Size in output units of a range at the sheet's print scale, plus the print margins when
		/// dstModeToUse is set. A range with any coordinate at or below 0 falls back to the print
		/// area. Measuring uses a temporary surface from FieldState.
		/// </summary>
		public static TUIRectangle GetSetting2(ExcelFile XmlContent, int firstRow, int firstCol, int lastRow, int lastCol, bool dstModeToUse)
		{
			WithContainer p = new WithContainer();
			using (FieldState SessionKind = new FieldState())
			{
                p.GetPopReceipt(SessionKind.ShiftMask);
				p.XmlContent = XmlContent;

				p.AddJobListener();
				try
				{
                    TXlsCellRange zone = new TXlsCellRange(firstRow, firstCol, lastRow, lastCol);

					TXlsCellRange printArea = p.MaybeInit(zone)[0];
					p.ForOverArray(printArea, 0, 1);

					p.CreateNew(printArea, 0);
					UnionEnitity repeatedLimits = p.GetActionGroup(printArea);
					TUIRectangle PightMergin, repeatedRect = ImportRegex(XmlContent);
					p.AddHandler(printArea, repeatedRect, out PightMergin, repeatedLimits);

					double hRepeat = 0;
					double wRepeat = 0;
					if (dstModeToUse) //include the print margins in the size.
					{
						TXlsMargins margins = XmlContent.GetPrintMargins();
						wRepeat = (margins.Left + margins.Right)*72;
						hRepeat = (margins.Top + margins.Bottom)*72;
					}

					return new TUIRectangle(0, 0, wRepeat + p.ReadFixedArg(printArea.Left, printArea.Right + 1), hRepeat + p.GetFilenameFor(printArea.Top, printArea.Bottom + 1));
				}
				finally
				{
					p.GetSessions();
				}
			}
		}

		/// <summary>
		/// Inserts keep-together page breaks for every print area of the sheet. An empty page size
		/// falls back to the sheet's paper, and an empty printable area to the page size.
		/// </summary>
		internal static void AsyncNewObject(ExcelFile XmlContent, int PrintScale, TUIRectangle ConfigFiles, TUIRectangle UsedHelper, int start)
		{
			WithContainer pdf = new WithContainer();
			using (FieldState SessionKind = new FieldState())
			{
                pdf.GetPopReceipt(SessionKind.ShiftMask);
				pdf.XmlContent = XmlContent;

				pdf.AddJobListener();
				try
				{
					TXlsCellRange[] tAreas = pdf.MaybeInit(new TXlsCellRange(-1, -1, -1, -1));

					//Print setup can have an empty page size. In that case, we use the sheet's paper size.
					if (ConfigFiles.Width <= 0 || ConfigFiles.Height <= 0) ConfigFiles = ImportRegex(XmlContent);
					if (UsedHelper.Width <= 0 || UsedHelper.Height <= 0) UsedHelper = ConfigFiles;

					int r = 0;
					foreach (TXlsCellRange RangeKeywords in tAreas)
					{
						pdf.WriteJsonDates(PrintScale, ConfigFiles, UsedHelper, start, RangeKeywords, r, tAreas.Length);
						r++;
					}
				}
				finally
				{
					pdf.GetSessions();
				}
			}
		}

		/// <summary>
		/// Paper size of the sheet with width and height swapped for landscape.
		/// </summary>
		internal static TUIRectangle ImportRegex(ExcelFile Logging)
		{
			TPaperDimensions ppd = Logging.PrintPaperDimensions;
			if (Logging.PrintLandscape)
			{
               double tmp = ppd.Width;
				ppd.Width = ppd.Height;
				ppd.Height = tmp;
			}
			return new TUIRectangle(0, 0, ppd.Width, ppd.Height);
		}

		/// <summary>
		/// MemberwiseClone makes a shallow copy, so the copy shares the workbook, caches, arrays
		/// and drawing surface with this instance.
		/// </summary>
		internal WithContainer ForApplication()
		{
			WithContainer ret = (WithContainer)MemberwiseClone();
			return ret;
		}
	}
}

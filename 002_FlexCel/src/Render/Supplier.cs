/*
 * Lays out and draws worksheet cells for printing and for image export. It finds the used area of
 * the active sheet, works out a zoom and the page breaks that fit the print ranges onto the paper,
 * and then draws each page onto the canvas held in StartingTime: fills, text with overflow,
 * borders, gridlines, headings, shapes, hyperlinks, comments and headers or footers. Every
 * measurement goes through shared state: the workbook in NullLogger, the scale factors GitBinPath,
 * MdPrivate, Scavenger and ManagedMask, the column-width cache Index/LogicalOr, and the per-range
 * merged-cell maps in WhitelistHosts selected by IsExplicitImpl. EnumMethods must run before any
 * width or height is read, and GetPEKind must run before merged cells are looked up. GetIndexOf
 * counts pages, TestTwoMaxKeys draws one page and moves to the next, JobsResumed renders a range
 * to an image, CacheMidpoints measures it, and TextNode inserts page breaks.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using FlexCel.Core;

namespace FlexCel.Render
{
	///<exclude/>
    internal class Supplier: RecType
	{
		/// <summary>
		/// Divisor for the display multipliers in EnumMethods; a multiplier of 1 gives 100/72,
		/// about 1.389, for GitBinPath and MdPrivate.
		/// </summary>
		internal const double PackageIds = 72;
		/// <summary>
		/// Small distance in points used to widen clip rectangles on each side, as the pen width
		/// for headings, and, scaled by 0.1, as the smallest heading cell size that still gets a
		/// label.
		/// </summary>
		internal const double JustAInt32 = 0.72;		
		/// <summary>
		/// Extra length added to the heading rectangles in ResetHistogram so that neighbouring
		/// areas overlap slightly.
		/// </summary>
		internal const double Corrupt = 1.44;

		/// <summary>
		/// Subtracted, scaled by the zoom, from every border extension in CreateOptional.
		/// </summary>
		private const double StateHasItems = 0.18; 

		/// <summary>
		/// The workbook being rendered, shared with the OnlyInB property; nearly every sheet query
		/// and every scale factor is read through it.
		/// </summary>
		protected ExcelFile NullLogger;
		/// <summary>
		/// Copied from ShowFormulaText when a page or an image is drawn; when true, formula cells
		/// show their text and GetHosting stops them from spilling into neighbouring cells.
		/// </summary>
		protected bool Floating;		
		/// <summary>
		/// Recomputed by EnumMethods from the workbook's column multiplier; Invert and AtomHexDigit
		/// divide by it.
		/// </summary>
		protected double GitBinPath; //Points per char width
		/// <summary>
		/// Recomputed by EnumMethods from the workbook's row multiplier; every row height is
		/// divided by it.
		/// </summary>
		protected double MdPrivate; //Points per char height
		/// <summary>
		/// Set by EnumMethods from FmlaMult; below 0.9 no text overflow is allowed, and it also
		/// scales the width of the row-heading column.
		/// </summary>
		protected double Scavenger;
		/// <summary>
		/// Print-mode flags; Headers, Footers, Hyperlynks and Comments are tested against it to
		/// skip those elements.
		/// </summary>
		protected THidePrintObjects AllLayouts;
		/// <summary>
		/// Canvas that all drawing and text measuring go through. DrawHistogram, TheActionName,
		/// ResetHistogram and AllChars1 replace it, and it must be set before NewImageWidth is
		/// read.
		/// </summary>
		protected Something StartingTime;
		/// <summary>
		/// Zoom factor, 1 meaning 100%. Every column width, row height and heading size is
		/// multiplied by it. AllText sets it to zoom/100, clamped to the range 0.1 to 4.
		/// </summary>
		protected double ManagedMask;
		/// <summary>
		/// Printable-area rectangle handed in by the caller. Its values are divided by 100 and
		/// multiplied by 72 wherever they are turned into points.
		/// </summary>
		protected TUIRectangle TagSet;
		/// <summary>
		/// Copied from PrintGridLines; it decides whether interior gridlines are drawn in
		/// TestInt64RefId and RemoveKey.
		/// </summary>
		protected bool NamedEnum;
		/// <summary>
		/// Cache that turns TFlxFont values into TUIFont through CheckBuffer. EmitPredefined
		/// creates or resets it and ParseNumber releases it, so both must bracket any rendering.
		/// </summary>
		protected SparkleSetup IsSynthetic = null;
		/// <summary>
		/// One flag per format index, true when that format paints a fill, a border or a diagonal.
		/// ReadX86Image fills it so that empty cells with such formats still count as used.
		/// </summary>
		private bool[] ColorOutLow;
		
		/// <summary>
		/// Supplies cell formats through EnumLiftUp. EnumMethods prepares it, and AcceptSession and
		/// ReadElementEnd bracket each drawing pass.
		/// </summary>
		protected LayersPad Trials = new LayersPad();

		/// <summary>
		/// Gridline colour, with light gray used when the workbook colour has no concrete value.
		/// </summary>
		protected TUIColor SectTarget;

		/// <summary>
		/// Index of the range now being laid out; it selects the slot in WhitelistHosts and
		/// ParamArray.
		/// </summary>
		private int IsExplicitImpl;
		/// <summary>
		/// First column whose width is cached in Index.
		/// </summary>
		private int LogicalOr;		
		/// <summary>
		/// Cached raw column widths starting at column LogicalOr; AddRule grows it and Invert reads
		/// it.
		/// </summary>
		private int[] Index;

		/// <summary>
		/// One map per print range, from a packed (row, col) key to the full merged range that
		/// covers the cell.
		/// </summary>
		private UsingNamespace[] WhitelistHosts;
		/// <summary>
		/// One shape lookup per print range, built by GetIndexOf. While it is null, TestPolygon2D
		/// collects every shape in the workbook instead.
		/// </summary>
		private ATransientMap[] ParamArray = null;

		/// <summary>
		/// Workbook margins after RoundUp has raised them to at least the non-printable border;
		/// header and footer positions are read from it.
		/// </summary>
		protected TXlsMargins ReadRequestId;
		/// <summary>
		/// Backing field of TenantType.
		/// </summary>
		private bool WordBuilder;

		
		///<summary>
		///Initializes a new instance of the Supplier.
		///</summary>		
		public Supplier()
		{
			// Starts at 100% so that measurements made before any zoom is computed are unscaled.
			ManagedMask = 1;
		}

		///<summary>
		///Initializes a new instance of the Supplier.
		///</summary>
		///<param name="excelFile">An excel file containing the sheets to render.</param>
		///<param name="aPrintMode">Elements that should not be printed.</param>		
		public Supplier(ExcelFile excelFile, THidePrintObjects aPrintMode)
			:this()
		{
			// Assigned through the properties, which land in NullLogger and AllLayouts.
			this.OnlyInB = excelFile;
			this.PathInfo = aPrintMode;
		}

		/// <summary>
		/// The excelfile that this instance is working on.
		/// </summary>
		public ExcelFile OnlyInB
		{
			get { return NullLogger; }
			set { NullLogger = value; }
		}

		/// <summary>
		/// Returns the last row containing a visible element in the current worksheet.
		/// </summary>
		public int Descendents
		{
			// GetError rescans the whole sheet on every read; the result isn't cached.
			get { return GetError();}
		}

		/// <summary>
		/// Returns the last column containing a visible element in the current worksheet.
		/// </summary>
		public int NewImageWidth
		{
			// TestFindByName rescans the sheet on every read and uses StartingTime, so a canvas
			// must already be set.
			get { return TestFindByName(); }
		}

		/// <summary>
		/// Sets the canvas used to draw.
		/// </summary>
		public void DrawHistogram(Something vba)
		{
			// Must be called before NewImageWidth, CacheMidpoints-style measuring or any drawing,
			// since those use StartingTime.
			this.StartingTime = vba;
		}

		/// <summary>
		/// Returns or sets the elements that should not be printed.
		/// </summary>
		public THidePrintObjects PathInfo
		{
			get { return AllLayouts; }
			set { AllLayouts = value; }
		}
		
		/// <summary>
		/// Returns or sets whether right to left for Hebrew and Arabic cultures is used when rendering images.
		/// </summary>
		public bool TenantType
		{
			get { return WordBuilder; }
			set { WordBuilder = value; }
		}


		/// <summary>
		/// Reads the Print_Titles reference into res. It walks the items of sheet until GetHTMLLog
		/// reports the end. Items whose JoinKeyword maps to NameSnippet.Generator, and Instance2
		/// items, are skipped. A ManProcSymMips that isn't ListEquals gives the title rows or
		/// columns; any other item ends the scan, keeping what was found so far. Values read from
		/// the item are stored plus one.
		/// </summary>
		protected static void ClickHandler(TableExecutor sheet, BsonBoolean res)
		{
			// Positions sheet at its first item before the loop below reads items.
			sheet.StressTest();
			while(!sheet.GetHTMLLog())
			{
				APMWithTimeout c = sheet.GetResolver();
				// These items carry no range, so they are skipped and the loop moves on.
				if (APMWithTimeout.WhenAnyDynamic(c.JoinKeyword) == NameSnippet.Generator || c is Instance2) continue;

				ManProcSymMips d = c as ManProcSymMips;
				if (d != null && !d.ListEquals())
				{
					// A range whose rows run from 0 to Max_Rows spans whole columns, so it is
					// taken as title columns in the else branch. Any other row span becomes title
					// rows. Example: GetConventions 0 and GetPoints3 2 store rows 1 to 3.
					if (d.GetConventions(0) != 0 || d.GetPoints3(0) != FlxConsts.Max_Rows) 
					{
						res.NewElements = d.GetConventions(0) + 1;
						res.HiddenProperty = d.GetPoints3(0) + 1;
					} 
					else if (d.ConventionsAre(0) != 0 || d.IsLocalUrl(0) != FlxConsts.Max_Columns)
					{
						// Title columns, read only when the rows cover the whole sheet height and
						// the columns don't cover its whole width.
						res.Numerator = d.ConventionsAre(0) + 1;
						res.ObjectToID = d.IsLocalUrl(0) + 1;
					}
				}
				else return;
			}
		}

		/// <summary>
		/// Returns the title rows and columns for a print range. The same default value comes back
		/// when there is no workbook or no Print_Titles name. Found titles are clamped into Source;
		/// for example, title rows 2 to 30 with Source rows 1 to 20 become rows 2 to 20.
		/// </summary>
		private BsonBoolean TestGetIndexes(TXlsCellRange Source)
		{
			if (NullLogger == null) return new BsonBoolean(2, 1, 2, 1);
            // IgnoreFormulaText is turned on while the name is read and restored in finally,
            // including on the early returns. NullLogger and OnlyInB are the same field.
            bool saveIgnoreFormulaText = NullLogger.IgnoreFormulaText;
            try
            {
                OnlyInB.IgnoreFormulaText = true;
                // Looks up the Print_Titles name that is local to the active sheet.
                TXlsNamedRange px = NullLogger.GetNamedRange(TXlsNamedRange.GetInternalName(InternalNameRange.Print_Titles), -1, NullLogger.ActiveSheet);
                if (px == null) return new BsonBoolean(2, 1, 2, 1);
                TableExecutor sheet = px.CheckAddPage(OnlyInB, 1);
                // Filled in place by ClickHandler; fields it doesn't reach keep the defaults.
                BsonBoolean Items = new BsonBoolean(2, 1, 2, 1);

                ClickHandler(sheet, Items);

                // Start values are raised to the range start and end values are lowered to the
                // range end, so titles never reach outside Source.
                if (Items.NewElements < Source.Top) Items.NewElements = Source.Top;
                if (Items.HiddenProperty > Source.Bottom) Items.HiddenProperty = Source.Bottom;
                if (Items.Numerator < Source.Left) Items.Numerator = Source.Left;
                if (Items.ObjectToID > Source.Right) Items.ObjectToID = Source.Right;

                return Items;
            }
            finally
            {
                NullLogger.IgnoreFormulaText = saveIgnoreFormulaText;
            }
		}

		/// <summary>
		/// Converts a workbook colour using the current workbook, with black as the fallback.
		/// </summary>
		private TUIColor RemoveAll(TExcelColor CanRemove)
		{
			return CanRemove.ToColor(OnlyInB, Colors.Black);
		}

		/// <summary>
		/// Cell format as supplied by Trials; Hometown is passed through unchanged, and
		/// IsWhiteSpace passes its merge flag here.
		/// </summary>
		private TFlxFormat Headers(int Mapped1, int AfterMap, bool Hometown)
		{
			return Trials.EnumLiftUp(NullLogger, Mapped1, AfterMap, Hometown);
		}

		/// <summary>
		/// Same as Headers with the flag off; this is the form used by all the overflow and border
		/// code.
		/// </summary>
		private TFlxFormat IsStartToken(int SocketTimeout, int ListenPort)
		{
			return Headers(SocketTimeout, ListenPort, false);
		}

		/// <summary>
		/// True when the cell can spill text into neighbours. That means it holds a string, no
		/// readable value, or a formula whose result is a string. ResolveUsing returns null for
		/// cells covered by a merge, and those count as Unknown here.
		/// </summary>
		private bool GetHosting(int Manager, int NullableInt)
		{
			object val = ResolveUsing(Manager, NullableInt);
			switch (TExcelTypes.ObjectToCellType(val))
			{
				case TCellType.Unknown:
				case TCellType.String:
					return true;

				case TCellType.Formula:
					TFormula fv = val as TFormula;
					if (fv != null)
					{
						// With formula text shown, formula cells never spill, whatever their
						// result.
						if (Floating) return false;
						return (TExcelTypes.ObjectToCellType(fv.Result) == TCellType.String);
					}
					break;
			}
			return false;
		}

		/// <summary>
		/// True when text in (row Iteration, col SupportedTypes) may overflow to the right. This
		/// needs Scavenger of at least 0.9, an alignment other than right, no wrapping, no vertical
		/// text, text content, and neither the cell nor its right neighbour in the merge map.
		/// </summary>
		private bool HasCondition(int Iteration, int SupportedTypes)
		{
			if (Scavenger < 0.9) return false;
			TFlxFormat f = IsStartToken(Iteration, SupportedTypes);
			// 255 is the rotation value that IsUriAllowable flags as vertical text.
			if (f.HAlignment == THFlxAlignment.right || f.WillWrap || f.Rotation == 255) return false;
			if (!GetHosting(Iteration, SupportedTypes)) return false;
			if (SetPoolSize(Iteration, SupportedTypes)) return false;
			if (SetPoolSize(Iteration, SupportedTypes + 1)) return false;
			return true;
		}

		/// <summary>
		/// Mirror of HasCondition for overflow to the left: left-aligned cells are rejected, and
		/// the left neighbour must not be merged.
		/// </summary>
		private bool HasAttribute(int InvalidScheme, int IsSpecialCss)
		{
			if (Scavenger < 0.9) return false;
			TFlxFormat e = IsStartToken(InvalidScheme, IsSpecialCss);
			if (e.HAlignment == THFlxAlignment.left || e.WillWrap || e.Rotation == 255) return false;
			if (!GetHosting(InvalidScheme, IsSpecialCss)) return false;
			if (SetPoolSize(InvalidScheme, IsSpecialCss)) return false;
			if (SetPoolSize(InvalidScheme, IsSpecialCss - 1)) return false;
			return true;
		}

		/// <summary>
		/// Must run before IsPost is used, because it sizes ColOutLow to the current format count.
		/// Formats with a fill or any border side or diagonal are marked so that empty but
		/// formatted cells count as used.
		/// </summary>
		private void ReadX86Image()
		{
			ColorOutLow = new bool[NullLogger.FormatCount];
			for (int i = ColorOutLow.Length - 1; i >= 0; i--)
			{
				TFlxFormat f = NullLogger.GetFormat(i);
				ColorOutLow[i] = (f.FillPattern.Pattern != TFlxPatternStyle.None || f.Borders.Top.Style != TFlxBorderStyle.None || f.Borders.Left.Style != TFlxBorderStyle.None || f.Borders.Right.Style != TFlxBorderStyle.None || f.Borders.Bottom.Style != TFlxBorderStyle.None || f.Borders.DiagonalStyle != TFlxDiagonalBorder.None);
			}
		}

		/// <summary>
		/// Index -1, meaning no format reported, and any index out of range count as not painting
		/// anything.
		/// </summary>
		private bool IsPost(int TiltFactor)
		{
			if (TiltFactor < 0 || TiltFactor >= ColorOutLow.Length) return false;
			return ColorOutLow[TiltFactor];
		}

		/// <summary>
		/// Raises WMajority and LineEnd to the bottom and right of every merged range, so merges
		/// reaching past the last value still count as used. It only raises them, never lowers
		/// them.
		/// </summary>
		private void HasDocs(ref int WMajority, ref int LineEnd)
		{
			TCellMergedState sr = TCellMergedState.Init();
			while (true)
			{
				TXlsCellRange cr = NullLogger.CellMergedNext(ref sr);
				if (cr == null) break;
				if (LineEnd < cr.Right) LineEnd = cr.Right;
				if (WMajority < cr.Bottom) WMajority = cr.Bottom;
			}
		}

		//Returns the last col with data.
		private int ClearBindings()
		{
			// Rows are scanned bottom-up and cells right-to-left. A cell counts when it has a
			// value or a painting format. The inner loop stops at the first counted cell in a
			// visible column that lies beyond the current maximum; columns already at or below
			// Maxi don't stop it.
			int Maxi = 0;
			for (int i = NullLogger.RowCount; i > 0; i--)
			{
				// Hidden rows never add to the used width.
				if (NullLogger.GetRowHidden(i)) continue;

				for (int j = NullLogger.ColCountInRow(i); j > 0; j--)
				{
					// GetCellValueIndexed writes the cell's format index here; -1 stays when none
					// is given, and IsPost treats that as false.
					int TiltFactor = -1;
					object o = NullLogger.GetCellValueIndexed(i, j, ref TiltFactor);
					if (o != null || IsPost(TiltFactor))
					{
						int col = NullLogger.ColFromIndex(i, j);
						if (!NullLogger.GetColHidden(col) && col > Maxi)
						{
							Maxi = col;
							break;
						}
					}
				}
			}
			return Maxi;
		}
		
		/// <summary>
		/// Collects the anchors of a shape. A shape with its own anchor adds just that one. A shape
		/// without one recurses into its children, numbered from 1, so a group adds the anchors of
		/// its leaves.
		/// </summary>
		private static void BuildList(List<TClientAnchor> ScrollMode, TShapeProperties PairwiseUnique)
		{
			if (PairwiseUnique.Anchor != null) ScrollMode.Add(PairwiseUnique.Anchor);
			else
			{
				for (int i = 1; i <= PairwiseUnique.ChildrenCount; i++)
				{
					BuildList(ScrollMode, PairwiseUnique.Children(i));
				}
			}
		}

		#region PrintArea
		/// <summary>
		/// Returns the last used column. Chart sheets give 1. Data and formatted cells are found
		/// first, then merged ranges. Each non-empty row is then laid out at 100% to see whether
		/// text in the last column spills further right, and finally printable shapes extend the
		/// result. StartingTime must be set; its selection is reset here and restored in finally.
		/// </summary>
		private int TestFindByName()
		{
			if (NullLogger.SheetType == TSheetType.Chart) return 1;
			StartingTime.ResetSelection();
			try
			{
				// A one-row range reaching Max_Columns+1 makes AddRule cache widths for every
				// column, and resets the merge slots to a single one at index 0.
				EnumMethods(new TXlsCellRange(1, 1, 1, FlxConsts.Max_Columns + 1), 0, 1);
				// Area of the canvas, passed to IsWhiteSpace as the outer bounds of the layout.
				TUIRectangle PrintArea = StartingTime.Employee;

				ReadX86Image();
				int ColCount = ClearBindings();
				// Starts at Max_Rows and HasDocs only raises it, so only the column result of
				// HasDocs matters here.
				int WMajority = FlxConsts.Max_Rows;
				HasDocs(ref WMajority, ref ColCount);
				// Merge map for every row and for columns up to one past ColCount; the overflow
				// checks below read it.
				GetPEKind(new TXlsCellRange(1, 1, NullLogger.RowCount, ColCount+1), 0);

				if (ColCount > 0)
				{
					// Y and MaxY hold the left and right edges of column ColCount, and X and MaxX
					// the top and bottom of row i, in FromLTRB order.
					double Y = 0;
					for (int i = 1; i < ColCount; i++)
					{
						Y += Invert(i);
					}
					double MaxY = Y + Invert(ColCount);

					double X = 0;
					double MaxX = 0;
					int RowCount = NullLogger.RowCount;
					if (RowCount > 0)
					{
						for (int i = 1; i < RowCount; i++)
						{
							X += NullLogger.GetRowHeight(i, true) / MdPrivate;
						}

						MaxX = X + NullLogger.GetRowHeight(RowCount, true) / MdPrivate;
					
						// Collects the cells whose right edge is crossed by overflowing text;
						// CharLeft adds a key for each such cell.
						KnownLayer al = new KnownLayer();
						bool AddColumn;
						for (int i = 1; i <= RowCount; i++)
						{
							if (NullLogger.IsEmptyRow(i)) continue;

							do
							{
								TUIRectangle ClipBounds = TUIRectangle.FromLTRB(Y, X, MaxY, MaxX);
								// The zoom is forced to 1 for this measuring pass and restored in
								// finally even if layout throws.
								double FontFactor = ManagedMask;
								try
								{
									ManagedMask = 1;
									//We are not drawing anything, this is only to calc sizes.
									IsWhiteSpace(ColCount, i, ClipBounds, PrintArea, al, false, false, Model3.TopHeight);
								}
								finally
								{
									ManagedMask = FontFactor;
								}

								AddColumn = true;
								// A key at (i, ColCount) means text from this row crosses the
								// right edge of ColCount, so the used width grows by one column
								// and the same row is laid out again. Example: text in column 3
								// spilling over columns 4 and 5 marks (i,3) and (i,4), so ColCount
								// goes from 3 to 4 to 5 and stops.
								if (ColCount <= FlxConsts.Max_Columns && al.ContainsKey(SeatOrderLine.CreateLogEvent(i, ColCount)))
								{
									ColCount++;
									Y = MaxY;
									MaxY += Invert(ColCount);
									AddColumn = false;
								}
							} 
							while(!AddColumn);
							// Moves the row band down; the next row's height is added only while
							// rows remain.
							X = MaxX;
							if (i < RowCount) MaxX += NullLogger.GetRowHeight(i + 1, true) / MdPrivate;
						}
					}
				}

				// Printable, visible shapes that aren't comments can push the last column to their
				// anchor's Col2, which may lie past every cell.
				int ShapeCount = NullLogger.ObjectCount;
				for (int s = 1; s <= ShapeCount; s++)
				{
					TShapeProperties sp = NullLogger.GetObjectProperties(s, false);
					if (sp.Print && sp.Visible && sp.ObjectType != TObjectType.Comment)
					{
						List<TClientAnchor> items = new List<TClientAnchor>();
						BuildList(items, sp);
						foreach (TClientAnchor anchor in items)
						{
							if (anchor != null && anchor.Col2 > ColCount) ColCount = anchor.Col2;
						}
					}
				}
				return ColCount;
			}
			finally
			{
				StartingTime.ResetsDefaults();
			}
		}

		/// <summary>
		/// True when row RegisterUrl counts as used. It must be visible, and either its row format
		/// paints something or one of its cells in a visible column has a value or a painting
		/// format.
		/// </summary>
		private bool IListIndexOf(int RegisterUrl)
		{
			if (NullLogger.GetRowHidden(RegisterUrl)) return false;
			if (IsPost(NullLogger.GetRowFormat(RegisterUrl))) return true;

			for (int j = NullLogger.ColCountInRow(RegisterUrl); j > 0; j--)
			{
				int TiltFactor = -1;
				object o = NullLogger.GetCellValueIndexed(RegisterUrl, j, ref TiltFactor);
				if (o != null || IsPost(TiltFactor))
				{
					int col = NullLogger.ColFromIndex(RegisterUrl, j);
					if (!NullLogger.GetColHidden(col)) return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Returns the last used row, found the same way as TestFindByName but without any layout
		/// pass. Chart sheets give 1, and a sheet with nothing used gives 0 unless merges or shapes
		/// reach further.
		/// </summary>
		private int GetError()
		{
			if (NullLogger.SheetType == TSheetType.Chart) return 1;
			int RowCount = NullLogger.RowCount;

			ReadX86Image();

			// Walks up from the last row until IListIndexOf accepts one; ReadX86Image must come
			// first.
			for(; RowCount > 0 && !IListIndexOf(RowCount); RowCount--);

			// Placeholder column maximum; HasDocs only raises it and only the row result is used.
			int LineEnd = FlxConsts.Max_Columns;
			HasDocs(ref RowCount, ref LineEnd);

			int ShapeCount = NullLogger.ObjectCount;
			for (int s = 1; s <= ShapeCount; s++)
			{
				TShapeProperties sp = NullLogger.GetObjectProperties(s, false);
				if (sp.Print && sp.Visible && sp.ObjectType != TObjectType.Comment)
				{
                    List<TClientAnchor> items = new List<TClientAnchor>();
					BuildList(items, sp);
                    foreach (TClientAnchor anchor in items)
					{
						if (anchor != null && anchor.Row2 > RowCount) RowCount = anchor.Row2;
					}
				}
			}
			return RowCount;
		}
		#endregion

		/// <summary>
		/// Cell value with the center-across-selection widening enabled.
		/// </summary>
		private object ResolveUsing(int UrlPrefix, int TestContext)
		{
			return TestUtf8(UrlPrefix, TestContext, true);
		}

		/// <summary>
		/// Returns the value of a cell, or null when the cell is covered by another cell. Hidden
		/// here only tells whether the cell was found in the merge map. A cell in a hidden column
		/// returns null unless it is part of a merged range.
		/// </summary>
		private object TestUtf8(int InitLocals, int TheString2, bool IsVerbatim)
		{
			bool Hidden;
			TXlsCellRange c = IsDelegate(InitLocals, TheString2, IsVerbatim, out Hidden);
			// Cells inside a merge, other than the top-left one, give null. A center-across run
			// keeps this cell as its Top and Left, so the starting cell passes.
			if (InitLocals != c.Top || TheString2 != c.Left) return null; 
			if (NullLogger.GetColHidden(TheString2) && !Hidden) return null; 
			return NullLogger.GetCellValue(InitLocals, TheString2);
		}

		/// <summary>
		/// Emptiness test with center-across widening on; this is the test the overflow and drawing
		/// code uses.
		/// </summary>
		private bool CreatePrepared(int IsPartialOnly, int ColumnNumber)
		{
			return ImportMethod(IsPartialOnly, ColumnNumber, true);
		}

		/// <summary>
		/// True for an empty cell. Coordinates outside the sheet count as not empty, so loops that
		/// walk outward stop at the sheet edge.
		/// </summary>
		private bool ImportMethod(int LocalSettings, int LessSource, bool IsEmpty)
		{
			if (LocalSettings <= 0 || LessSource <= 0 || LocalSettings > FlxConsts.Max_Rows || LessSource > FlxConsts.Max_Columns) return false;

			object val = TestUtf8(LocalSettings, LessSource, IsEmpty);
			// && binds tighter than ||: the cell is empty when the value is null, or when it is a
			// plain or rich string of length 0. A formula object is never empty here.
			return val == null || (val is string || val is TRichString) && val.ToString().Length == 0;
		}

		private bool ReadType(int ResponseUri, int NewState)
		{
			//this checks if a cell that is completeley empty but should be alligned is to print
			//because it is a empty row or column.
			if (NullLogger.GetRowHeight(ResponseUri, true) <= 0 || NullLogger.GetColWidth(NewState, true) <= 0) return true;
			// Otherwise a visible empty cell continues a center-across run only if it has that
			// same alignment.
			return IsStartToken(ResponseUri, NewState).HAlignment == THFlxAlignment.center_across_selection;
		}


		/// <summary>
		/// Merge lookup with center-across widening on.
		/// </summary>
		private TXlsCellRange CreateNode(int RedirectUrl, int Chosen, out bool MemberMapping)
		{
			return IsDelegate(RedirectUrl, Chosen, true, out MemberMapping);
		}

        /// <summary>
        /// True when the cell appears in the merge map of the current range. GetPEKind must have
        /// filled slot IsExplicitImpl first.
        /// </summary>
        public bool SetPoolSize(int AnyElement, int IsCompound)
        {
            return WhitelistHosts[IsExplicitImpl].ContainsKey(SeatOrderLine.CreateLogEvent(AnyElement, IsCompound));
        }


        /// <summary>
        /// Returns the merged range holding the cell, or a new one-cell range. FailCounter tells
        /// whether the map had it. Row or column 0, used for headings, skips the map. With
        /// ConfigLock and center-across alignment, Right grows while the next cell is empty and
        /// either has zero size or center-across alignment. Example: text in A1 with B1 and C1
        /// empty and center-across stretches the range to column 3.
        /// </summary>
        public TXlsCellRange IsDelegate(int CatchBlocks, int IdleWaitTime, bool ConfigLock, out bool FailCounter)
        {
            TXlsCellRange merge1 = null;
            FailCounter = false;
            if (CatchBlocks == 0 || IdleWaitTime == 0) return new TXlsCellRange(CatchBlocks, IdleWaitTime, CatchBlocks, IdleWaitTime);
            FailCounter = WhitelistHosts[IsExplicitImpl].TryGetValue(SeatOrderLine.CreateLogEvent(CatchBlocks, IdleWaitTime), out merge1);
            if (!FailCounter) merge1 = new TXlsCellRange(CatchBlocks, IdleWaitTime, CatchBlocks, IdleWaitTime);
            if (ConfigLock && IsStartToken(CatchBlocks, IdleWaitTime).HAlignment == THFlxAlignment.center_across_selection)
            {
                // ImportMethod is called with widening off, so this loop never recurses back into
                // IsDelegate.
                while (merge1.Right <= FlxConsts.Max_Columns
                    && ImportMethod(CatchBlocks, merge1.Right + 1, false)
                    && ReadType(CatchBlocks, merge1.Right + 1)) merge1.Right++;
            }
            return merge1;
        }

		//# of points that are used at the beginning.
		protected double BitwiseOrTest()
		{
			// Height of the column-heading band, scaled by the zoom like every row height.
			return 250 / MdPrivate * ManagedMask;
		}

		protected double HandleLineEnd(int ExtraElements)
		{
			// Row height in layout units at the current zoom.
			return NullLogger.GetRowHeight(ExtraElements, true) / MdPrivate * ManagedMask;
		}

		/// <summary>
		/// Signed vertical distance from the top of row ActionName to the top of row Usings. Going
		/// down it adds the rows in [a, b); going up it subtracts the rows in [b, a). Example:
		/// (3,5) gives h3+h4, (5,3) gives -(h3+h4), and equal rows give 0.
		/// </summary>
		protected double Replace1(int ActionName, int Usings)
		{
			double x = 0;
			for (int rw = ActionName; rw < Usings; rw++)
			{
				x += NullLogger.GetRowHeight(rw, true) / MdPrivate * ManagedMask;
			}

			for (int rw = ActionName - 1; rw >= Usings; rw--)
			{
				x -= NullLogger.GetRowHeight(rw, true) / MdPrivate * ManagedMask;
			}
			return x;
		}

		/// <summary>
		/// Replaces slot StartTags with a fresh map. Every cell of each merged range is clipped to
		/// MainBus and keyed to the full, unclipped range, so lookups still return the merge's true
		/// bounds. The WhitelistHosts array must already be sized by EnumMethods or GetIndexOf.
		/// </summary>
		protected void GetPEKind(TXlsCellRange MainBus, int StartTags)
		{
            WhitelistHosts[StartTags] = new UsingNamespace();
			TCellMergedState sr = TCellMergedState.Init();
			while (true)
			{
				TXlsCellRange cr = NullLogger.CellMergedNext(ref sr);
				if (cr == null) break;

				int left = Math.Max(cr.Left, MainBus.Left);
				int right = Math.Min(cr.Right, MainBus.Right);
				int top = Math.Max(cr.Top, MainBus.Top);
				int bottom = Math.Min(cr.Bottom, MainBus.Bottom);

				for (int i = left; i <= right; i++)
				{
					for (int j = top; j <= bottom; j++)
					{
						WhitelistHosts[StartTags][SeatOrderLine.CreateLogEvent(j, i)] = cr;
					}
				}
			}
		}

		/// <summary>
		/// Grows the column-width cache to cover CalendarBase. When it grows, every cached width is
		/// read again; when the range already fits, nothing changes. Example: a cache of 5 columns
		/// from 3 and a range 1..10 gives LogicalOr 1 and 10 entries for columns 1 to 10.
		/// </summary>
		protected void AddRule(TXlsCellRange CalendarBase)
		{
			int[] saveIndex = Index;
			int saveLeft = LogicalOr;
			
			// EnumMethods leaves Index empty for the first range, so the first call always
			// rebuilds the cache unless the range has a single column.
			if (CalendarBase.Left < LogicalOr || CalendarBase.Right > LogicalOr + Index.Length)
			{
				LogicalOr = Math.Min(saveLeft, CalendarBase.Left);
				int right = Math.Max(CalendarBase.Right, saveLeft + saveIndex.Length);
				Index = new int[right - LogicalOr + 1];

                for (int i = LogicalOr; i < LogicalOr + Index.Length; i++)
                {
                    Index[i - LogicalOr] = NullLogger.GetColWidth(i, true);
                }
			}
		}


		/// <summary>
		/// Builds the shape lookup for range ExternalHttpIp from its first page size in rows and
		/// columns, then hands it the workbook.
		/// </summary>
		private void FindConditions(int ExternalHttpIp, TXlsCellRange Credentials, int TileHeight, int SingleEntry)
		{
			ParamArray[ExternalHttpIp] = new ATransientMap(TileHeight, SingleEntry, Credentials);
			ParamArray[ExternalHttpIp].TestRelative(OnlyInB);
		}

		//Y is in points
		//# of points that are used at the beginning.
		protected double AtomHexDigit()
		{
			// Width of the row-heading column; unlike BitwiseOrTest it is also multiplied by
			// Scavenger.
			return 920 / GitBinPath * ManagedMask * Scavenger;
		}

		/// <summary>
		/// Column width in layout units at the current zoom. Columns outside the cache are asked of
		/// the workbook directly.
		/// </summary>
		protected double Invert(int Flags64)
		{
			//needed despite ColWidthInPoints, because of groups.
			if (Flags64 < LogicalOr || Flags64 - LogicalOr >= Index.Length) return NullLogger.GetColWidth(Flags64, true) / GitBinPath * ManagedMask;

			return Index[Flags64 - LogicalOr] / GitBinPath * ManagedMask;
		}

		/// <summary>
		/// Signed horizontal distance from the left edge of column ExternalTcpIp to that of Postal,
		/// built the same way as Replace1 but from column widths.
		/// </summary>
		protected double SaveFileAs(int ExternalTcpIp, int Postal)
		{
			double x = 0;
			for (int i = ExternalTcpIp; i < Postal; i++)
			{
				x += Invert(i);
			}

			for (int i = ExternalTcpIp - 1; i >= Postal; i--)
			{
				x -= Invert(i);
			}
			return x;
		}

		/// <summary>
		/// Rectangle of the single cell at (row WriteWindow, col PersistNull), placed relative to
		/// DefaultLocator, which is the origin of range LogOnProvider's top-left cell.
		/// </summary>
		private TUIRectangle ResolveType(int WriteWindow, int PersistNull, ref TUIRectangle DefaultLocator, ref TXlsCellRange LogOnProvider)
		{
			return new TUIRectangle(DefaultLocator.Left + SaveFileAs(LogOnProvider.Left, PersistNull), DefaultLocator.Top + Replace1(LogOnProvider.Top, WriteWindow), Invert(PersistNull), HandleLineEnd(WriteWindow));
		}

		/// <summary>
		/// Returns the anchor rectangle for a TClientAnchor.
		/// </summary>
		/// <param name="Range">The complete printed range.</param>
		/// <param name="Bounds">Bounds of the printed area of the range.</param>
		/// <param name="Anchor">Anchor to compute bounds for.</param>
		public TUIRectangle ComputeCtor(TXlsCellRange Range, TUIRectangle Bounds, TClientAnchor Anchor)
		{
			// Dx values are in 1/1024 of the column width and Dy values in 1/255 of the row
			// height. Example: Col1 3 with Dx1 512 puts the left edge halfway into column 3.
			return TUIRectangle.FromLTRB(Bounds.Left + SaveFileAs(Range.Left, Anchor.Col1) + Anchor.Dx1 * Invert(Anchor.Col1) / 1024,
				Bounds.Top + Replace1(Range.Top, Anchor.Row1) + Anchor.Dy1 * HandleLineEnd(Anchor.Row1) / 255,
				 Bounds.Left + SaveFileAs(Range.Left, Anchor.Col2) + Anchor.Dx2 * Invert(Anchor.Col2) / 1024,
				 Bounds.Top + Replace1(Range.Top, Anchor.Row2) + Anchor.Dy2 * HandleLineEnd(Anchor.Row2) / 255);
		}
			
		/// <summary>
		/// Turns a rotation code into degrees. 0 to 90 are kept. 91 to 180 become 90 minus the
		/// code, so 135 gives -45. 255 sets IsGuid and returns 0, and any other value returns 0.
		/// </summary>
		internal static double IsUriAllowable(int PushedToken, out bool IsGuid)
		{				
			//first first quadrant
			IsGuid = (PushedToken == 255);
			if (PushedToken < 0) return 0;

			if (PushedToken <= 90)
			{
				return PushedToken;
			}
			
			//Second quadrant
			if (PushedToken <= 180)
			{
				return 90 - PushedToken;
			}
			return 0;
		}

		
		/// <summary>
		/// Column heading label: the number in R1C1 mode, otherwise the column letters from
		/// EncodeColumn.
		/// </summary>
		private TRichString GetCodeBlocks(int Completed)
		{
			string s = NullLogger.OptionsR1C1 ? Completed.ToString(CultureInfo.CurrentCulture) : TCellAddress.EncodeColumn(Completed);
			return new TRichString(s, new TRTFRun[0], NullLogger);
		}
		/// <summary>
		/// Row heading label: the row number in the current culture.
		/// </summary>
		private TRichString GetSpanSafe(int ReadingMode)
		{
			return new TRichString(ReadingMode.ToString(CultureInfo.CurrentCulture), new TRTFRun[0], NullLogger);
		}

		/// <summary>
		/// Measures text on the current canvas and font cache at the current zoom; IsActive
		/// receives the extra height value that InNamespace reports.
		/// </summary>
		private TUISize GetLocalCount(TUIFont AllFolders, TRichString DBHost, out double IsActive)
		{
			return NotMatcher.InNamespace(StartingTime, IsSynthetic, ManagedMask, AllFolders, DBHost, out IsActive);
		}

		
		/// <summary>
		/// Lays out one cell and, through SetDefault, draws its text. ReplaceMode is the column and
		/// UnitPrice the row; 0 in either stands for a heading. Covered merge cells are redirected
		/// to their top-left cell. Empty cells instead look for neighbours whose text overflows
		/// into them. KindName limits that search: GetByOID skips the left side and TopHeight skips
		/// the right.
		/// </summary>
		private void IsWhiteSpace(int ReplaceMode, int UnitPrice, TUIRectangle Derived, TUIRectangle PreviousUrl, KnownLayer Stylesheet, bool PostalCode, bool Statement, Model3 KindName)
		{
			// Cell margin in points, scaled by the zoom.
			double cellMargins = NullLogger.CellMarginFactor * 72 * ManagedMask / 100;

			bool WillWrap = false;
			bool CanShrinkToFit = false;
			bool ShouldNumberFormat = false;
			THFlxAlignment hAlign = THFlxAlignment.general;
			TVFlxAlignment vAlign = TVFlxAlignment.bottom;
			double TextRotate = 0;
			bool IsVerticalTextRotate = false;
			double TabbedTextWidth = 0;

			// These defaults are what heading cells use, since the formatting block below only
			// runs for real cells.
			TUIColor FontColour = Colors.Black;
			TFlxFont Font0 = new TFlxFont(); Font0.Name = "Arial"; Font0.Size20 = 200;
			NewImageDialog FontStyle = new NewImageDialog(TFlxFontStyles.None);
			BsonInt32 LineAlign = BsonInt32.MethodDecl;
			UIUtilities FontScript = UIUtilities.Medium;
			double wide = 0;

			TRichString s = new TRichString();   // number as displayed

			// Without a workbook nothing is measured or drawn.
			if (NullLogger == null) return;
			TAdaptativeFormats af = null;

			bool Hidden = false;

			if (UnitPrice > 0 && ReplaceMode > 0)
			{
				// Hidden is true when the cell is in the merge map, not when it is invisible.
				TXlsCellRange merge1 = CreateNode(UnitPrice, ReplaceMode, out Hidden);

				if (Hidden)
				{
					// With Statement set, cells found in the merge map are left to other calls.
					if (Statement) return;
				}
				else
				{
					// A center-across run wider than this cell marks every cell it covers by
					// storing its key with a null value, which ContainsKey later detects.
					if (merge1.Right > ReplaceMode && Stylesheet != null)
					{
						for (int i = ReplaceMode; i < merge1.Right; i++)
						{
							Stylesheet[SeatOrderLine.CreateLogEvent(UnitPrice, i)] = null;
						}
					}
				}

				//We need this to show rotated text correctly.
				if (ReplaceMode > merge1.Left) Derived.X -= SaveFileAs(merge1.Left, ReplaceMode);
				// Derived now spans the whole merge, measured from the merge's left edge.
				if (merge1.Left != merge1.Right) Derived.Width = SaveFileAs(merge1.Left, merge1.Right + 1);

				if (UnitPrice > merge1.Top) Derived.Y -= Replace1(merge1.Top, UnitPrice);
				if (merge1.Top != merge1.Bottom) Derived.Height = Replace1(merge1.Top, merge1.Bottom + 1);

				// Only the top-left cell holds the value, so the layout restarts there with the
				// already shifted rectangle, and this call ends.
				if (ReplaceMode > merge1.Left || UnitPrice > merge1.Top)
				{
					IsWhiteSpace(merge1.Left, merge1.Top, Derived, PreviousUrl, Stylesheet, PostalCode, Statement, KindName);
					return;
				}

				object val = ResolveUsing(UnitPrice, ReplaceMode);
				if (val is TFormula)
				{
					// Formula cells show their text or their cached result according to Floating.
					if (Floating) val = ((TFormula)val).Text;
					else val =  ((TFormula)val).Result;
				}

				TFlxFormat fmt = Headers(UnitPrice, ReplaceMode, Hidden);

				// Chooses a default alignment from the value type. It sets CanShrinkToFit only for
				// text, and copies a number in General format into TabbedTextWidth for later
				// shortening.
				ShowStats(val, fmt, ref CanShrinkToFit, ref TabbedTextWidth, ref LineAlign);

				//Don't wrap non texts.
				WillWrap = fmt.WillWrap; if (!CanShrinkToFit) WillWrap = false; 

				FontColour = fmt.Font.Color.ToColor(OnlyInB, Colors.Black);
                Font0 = (TFlxFont)fmt.Font.Clone();
				FontStyle = new NewImageDialog(fmt.Font.Style);

				// IsVerticalTextRotate is set for rotation 255.
				TextRotate = IsUriAllowable(fmt.Rotation, out IsVerticalTextRotate);
				hAlign = fmt.HAlignment;
				//Text => Left alignment, Number=> Right Alignment.
				AbsoluteUrls(hAlign, ref LineAlign, out ShouldNumberFormat);
				vAlign = fmt.VAlignment;
				TestNoLock(vAlign, TextRotate, ref FontScript);


				// Formatting may change FontColour through a colour section of the number format.
				s = TFlxNumberFormat.FormatValue(val, fmt.Format, ref FontColour, NullLogger, out _, out _, out af);
				// Adaptive formats insert their separators into the formatted text.
				if (af != null && !af.IsEmpty) s = new TRichString(af.ApplySeparators(s.ToString()));

				// Adjusts the text for right-to-left display when TenantType is on.
				s = StatMetadata.FindBy(s, TenantType);

				// Indent width in points. Example: indent 2 with a space width of 4 gives
				// 2*3*4*0.743 = 17.832.
				if (fmt.Indent != 0) wide = fmt.Indent * 3 * ExcelMetrics.GetFont0SpaceWidth(OnlyInB) * 0.743;
			}

			//Special case to paint row and col headers.
			if (ReplaceMode == 0 && UnitPrice > 0 && !OnlyInB.GetAutoRowHeight(UnitPrice))
			{
				Font0.Style |= TFlxFontStyles.Bold;
				FontColour = Colors.Navy;
			}

			if (ReplaceMode == 0 || UnitPrice == 0)
			{
				// Headings are centered. Row 0 shows the column label, column 0 shows the row
				// number, and the corner (0,0) keeps empty text.
				LineAlign = BsonInt32.ProcessId;
				//row header or column header, or "header corner".
				if (UnitPrice == 0 && ReplaceMode != 0) s = GetCodeBlocks(ReplaceMode);
				else if (UnitPrice != 0) s = GetSpanSafe(UnitPrice);
			}

			// An empty cell draws nothing of its own; it only checks whether a neighbour's text
			// overflows into it, and then returns.
			if (CreatePrepared(UnitPrice, ReplaceMode))
			{
				if (KindName != Model3.GetByOID)
				{
					//Check for text in a cell on the left that overflows into this one.
					int col;
					// Walks the row's stored cells leftward from the one before this cell until
					// one isn't empty; index 0 means none was found.
					for (col = NullLogger.ColToIndex(UnitPrice, ReplaceMode) - 1; col > 0 && CreatePrepared(UnitPrice, NullLogger.ColFromIndex(UnitPrice, col)); col--);
					if (col > 0) //found it. It doesn't need to be the one just before, as columns can be hidden.
					{
						int c = NullLogger.ColFromIndex(UnitPrice, col);
						// Redraws the neighbour at its own position. SaveFileAs(ReplaceMode, c) is
						// negative for a cell on the left. Example: this cell in column 5 and text
						// in column 3 move the left edge back by w3+w4.
						if (HasCondition(UnitPrice, c))
							IsWhiteSpace(c, UnitPrice, TUIRectangle.FromLTRB(Derived.Left + SaveFileAs(ReplaceMode, c), Derived.Top, Derived.Left + SaveFileAs(ReplaceMode, c + 1), Derived.Bottom), PreviousUrl, Stylesheet, PostalCode, Statement, KindName);
					}
				}

				if (KindName != Model3.TopHeight)
				{
					//Check for text in a cell on the right that overflows into this one.
					int col;
					// Walks rightward through the row's stored cells. The first index is this
					// cell's, and it is empty, so the loop passes over it.
					for (col = NullLogger.ColToIndex(UnitPrice, ReplaceMode); col > 0 && col <= NullLogger.ColCountInRow(UnitPrice) && CreatePrepared(UnitPrice, NullLogger.ColFromIndex(UnitPrice, col)); col++);
          			if (col > 0 && col <= NullLogger.ColCountInRow(UnitPrice)) //found it. It doesn't need to be the one just before, as columns can be hidden.
					{
						int c = NullLogger.ColFromIndex(UnitPrice, col);
						if (HasAttribute(UnitPrice, c))
							IsWhiteSpace(c, UnitPrice, TUIRectangle.FromLTRB(Derived.Left + SaveFileAs(ReplaceMode, c), Derived.Top, Derived.Left + SaveFileAs(ReplaceMode, c + 1), Derived.Bottom), PreviousUrl, Stylesheet, PostalCode, Statement, KindName);
					}
				}

				return;
			}

			// SetDefault measures, shortens numbers, extends overflow through CharLeft and finally
			// draws.
			SetDefault(NullLogger, StartingTime, IsSynthetic, ManagedMask, TenantType, this, ReplaceMode, UnitPrice, ref Derived, ref PreviousUrl, Stylesheet, PostalCode, Statement, cellMargins, WillWrap, ShouldNumberFormat, hAlign, vAlign, TextRotate, IsVerticalTextRotate, Font0, ref FontColour, ref FontStyle, ref LineAlign, FontScript, wide, s, Hidden, CanShrinkToFit, TabbedTextWidth, af);
		}

		/// <summary>
		/// Returns value for use in image creation.
		/// </summary>
		public static void ShowStats(object BodyString, TFlxFormat PreField, ref bool HasChanged, ref double RBraceToken, ref BsonInt32 MenuIcon)
		{
			// Errors and booleans get one default alignment. Strings and unreadable values get
			// another and set HasChanged. Numbers and everything else get a third. Only numbers in
			// General, empty or "@" format keep their value in RBraceToken.
			TCellType ct = TExcelTypes.ObjectToCellType(BodyString);
			switch (ct)
			{
				case TCellType.Error:
				case TCellType.Bool:
					MenuIcon = BsonInt32.ProcessId;
					return;

				case TCellType.String:
				case TCellType.Unknown:
					MenuIcon = BsonInt32.MethodDecl;
					HasChanged = true;
					return;

				case TCellType.Number:
					// The "general" test ignores case; any other number format leaves RBraceToken
					// untouched.
					if (PreField.Format == null || PreField.Format.Length == 0 || PreField.Format == "@" || string.Equals(PreField.Format, "general", StringComparison.OrdinalIgnoreCase)) 
                        RBraceToken = Convert.ToDouble(BodyString, CultureInfo.CurrentCulture);

					MenuIcon = BsonInt32.Formatting;
					return;

				default:
					MenuIcon = BsonInt32.Formatting;
					return;
			}
		}

		/// <summary>
		/// Vertical alignment mapping. Justify and distributed behave like top only for unrotated
		/// text; with rotation they leave Flatten as the caller set it.
		/// </summary>
		internal static void TestNoLock(TVFlxAlignment Valuefff, double Memento, ref UIUtilities Flatten)
		{
			switch (Valuefff)
			{
				case TVFlxAlignment.top:
					Flatten = UIUtilities.VersionName;
					return;

				case TVFlxAlignment.center:
					Flatten = UIUtilities.NsSymbolPat;
					return;

				case TVFlxAlignment.justify:
				case TVFlxAlignment.distributed:
					if (Memento == 0) Flatten = UIUtilities.VersionName;
					return;

				case TVFlxAlignment.bottom:
					Flatten = UIUtilities.Medium;  
					return;
			}
		}

		/// <summary>
		/// Horizontal alignment mapping. General leaves ArgTypes at the type-based value from
		/// ShowStats and sets ProcessedItems. Alignments not listed leave both unchanged, with
		/// ProcessedItems false.
		/// </summary>
		internal static void AbsoluteUrls(THFlxAlignment UsingScope, ref BsonInt32 ArgTypes, out bool ProcessedItems)
		{
			ProcessedItems = false;
			switch (UsingScope)
			{
				case THFlxAlignment.left: ArgTypes = BsonInt32.MethodDecl; return;
				case THFlxAlignment.center:
				case THFlxAlignment.center_across_selection: ArgTypes = BsonInt32.ProcessId; return;

				case THFlxAlignment.right: ArgTypes = BsonInt32.Formatting; return;

				case THFlxAlignment.general: ProcessedItems = true; return;
			}
		}

		/// <summary>
		/// Builds a run of '#' that fills DateOfBirth. The count is the width divided by the width
		/// of one '#', plus one, and at least 1; 15 is used when the measured width is 0. Example:
		/// width 50 and a '#' of 6 gives 9.
		/// </summary>
		private static HttpSendPart GetGridFS(Something vba, SparkleSetup UnsavedValue, double InferenceScore, TUIFont ClassName, double DateOfBirth)
		{
			TRichString s = new TRichString("#"); //widest char.
			TUISize sz = NotMatcher.InNamespace(vba, UnsavedValue, InferenceScore, ClassName, s, out double _);			
			int n = sz.Width == 0 ? 15 : (int)(DateOfBirth / sz.Width) + 1;
			if (n < 1) n = 1;
			
			return new HttpSendPart(new TRichString(new string('#', n)), false, sz.Width * n, sz.Height, null);
		}

		/// <summary>
		/// Shortens a number so it fits in a given width.
		/// </summary>
		/// <param name="vba">Supplies font data.</param>
		/// <param name="fontCache">Supplies cache for font.</param>
		/// <param name="fontScale">Doc scale.</param>
		/// <param name="tuiFont">Font to use to measure text.</param>
		/// <param name="value">Number to shorten.</param>
		/// <param name="width">Available width.</param>
		/// <param name="margin">Margin at each side of the text.</param>		
		/// <returns>A shortened version of the number.</returns>
		public static HttpSendPart SetItem(Something vba, SparkleSetup fontCache, double fontScale, TUIFont tuiFont, double value, double width, double margin)
		{
			// Zero is shown as '#' marks. Otherwise a binary search tries "G1" to "G16" and keeps
			// the longest version that fits within width minus both margins. Example: the first
			// try is mid 7, so "G8". If even one digit doesn't fit, '#' marks are returned.
			if (value == 0) return GetGridFS(vba, fontCache, fontScale, tuiFont, width);

			TUISize maxSize = new TUISize(0, 0);
			TRichString maxString = null;
			int high = 15;
			int low = 0;
			while(low <= high)
			{
				int mid = (high + low) / 2;
				string val = value.ToString("G" + (mid + 1).ToString(CultureInfo.CurrentCulture), CultureInfo.CurrentCulture);
				TRichString s = new TRichString(val);
				TUISize sz = NotMatcher.InNamespace(vba, fontCache, fontScale, tuiFont, s, out double _);

				// Too wide: try fewer digits. Otherwise keep this string and try more.
				if (sz.Width > width - 2 * margin) high = mid - 1;
				else
				{
					maxString = s;
					maxSize = sz;
					low = mid + 1;
				}
			}

			if (maxString != null) return new HttpSendPart(maxString, false, maxSize.Width, maxSize.Height, null);
			return GetGridFS(vba, fontCache, fontScale, tuiFont, width);		
		}

		/// <summary>
		/// Lays out formatted cell text and, when drawing is on, draws it. QueryOperators is the
		/// draw flag, RestartMessage the caller's Statement, WhenExpression the wrap flag,
		/// CurrentView the merge flag, NextLine the text flag and IsIterator the number kept by
		/// ShowStats. Single-line numbers that don't fit are shortened before the layout is fixed,
		/// so overflow and drawing both see the shortened text.
		/// </summary>
		static internal void SetDefault(ExcelFile OnMissing, Something JobDataMap, SparkleSetup HResult, double Subtract, bool MisfireTime, RecType VariableType, int OldReference, int UserFlags, ref TUIRectangle ElseToken, ref TUIRectangle StatsPeriodSec, KnownLayer SuperClassMap, 
			bool QueryOperators, bool RestartMessage, double UserErrorIcon, bool WhenExpression, bool AddressType, THFlxAlignment ToolTip, TVFlxAlignment MasterTable, double HasStrongName, bool Recover, TFlxFont FileNames, ref TUIColor IsEmptyTag, ref NewImageDialog IsLarge, ref BsonInt32 WriteCount3, UIUtilities CorStepper, double IntValue, TRichString CommandNames, bool CurrentView, bool NextLine, double IsIterator, TAdaptativeFormats ShowLines)
		{
			// The font size is scaled by the style factor and the zoom.
			TUIFont Font = HResult.CheckBuffer(FileNames, IsLarge.SuperRadix * Subtract);
			// Rotation in degrees, turned into sine and cosine for the rotated-text layout.
			double AuthorityUrl = Math.Sin(HasStrongName  * Math.PI / 180);
			double ExecutionTimeout = Math.Cos(HasStrongName * Math.PI / 180);

			//Pre calculations
			TAdaptativeFormats af = QueryOperators ? ShowLines : null;
			// The layout rectangle starts after the indent computed in IsWhiteSpace.
			TUIRectangle r = new TUIRectangle(ElseToken.Left + IntValue, ElseToken.Top, ElseToken.Width - IntValue, ElseToken.Height);
			TUISize sz; Filenative Lines; ResolveVisitor ss;
			StatMetadata.Test0Take(JobDataMap, HResult, Subtract, r, UserErrorIcon, WhenExpression, HasStrongName, Recover, CommandNames, Font, af, out sz, out Lines, out ss );

			// Nothing to lay out means nothing is drawn and no overflow is marked.
			if (Lines.Count <= 0) return;
	            
			// Only single-line values that aren't text are shortened.
			if (!NextLine && Lines.Count == 1)
			{
				double m = ElseToken.Width;
				if (HasStrongName != 0)
				{
					// For rotated text the room runs along the slant: height over |sin|, minus a
					// cosine term from the first line. At 90 degrees cos is 0, so the room equals
					// the cell height.
					double r1 = ElseToken.Height / Math.Abs(AuthorityUrl);
					m = r1 - Lines[0].Overloads * ExecutionTimeout / Math.Abs(AuthorityUrl);
				}

				if (Lines[0].Subsystems > m)
				{
					//Number will not fit in length allowed, shorten it.
					Lines[0] = SetItem(JobDataMap, HResult, Subtract, Font, IsIterator, m, UserErrorIcon);
				}
			}

			double[] LF; double[] PLF;
			TUIRectangle PLA = StatMetadata.FromNewFormat(out LF, out PLF, CommandNames, CorStepper, ref WriteCount3, IntValue, HasStrongName, ElseToken,  UserErrorIcon, sz, AddressType, Recover, AuthorityUrl, ExecutionTimeout, Lines, OnMissing.Linespacing, MasterTable);

			// Wrapped or merged cells can't overflow; with RestartMessage set they stop before
			// drawing.
			if (WhenExpression || CurrentView)
			{
				if (RestartMessage) return;
			}

			// Text rectangle with the cell margin removed on both sides.
			TUIRectangle Y = new TUIRectangle(ElseToken.Left + UserErrorIcon, ElseToken.Top, ElseToken.Width - 2 * UserErrorIcon, ElseToken.Height);

			// Overflow is only tried for unwrapped, unmerged real cells. CharLeft widens Y and
			// marks the crossed cells in SuperClassMap.
			if (!WhenExpression && !CurrentView && OldReference >= 0)
			{

				VariableType.CharLeft(OldReference, UserFlags, SuperClassMap, WriteCount3, ref Y, ref PLA);
			}


			// Measuring calls end here after the overflow marks are made; empty text draws
			// nothing.
			if (!QueryOperators || CommandNames.Length <= 0) return;

			StatMetadata.IsReady(OnMissing, JobDataMap, HResult, Subtract, MisfireTime, ref ElseToken, ref StatsPeriodSec, ref Y, ref PLA, UserErrorIcon, ToolTip, MasterTable, HasStrongName, IsEmptyTag, IsLarge, CommandNames, sz, Lines, Font, ss, LF, PLF);
		}

		/// <summary>
		/// Extends the text area of a cell into the empty neighbouring cells where its text overflows.
		/// </summary>
		public void CharLeft(int AllModes, int IndexCount, KnownLayer Exists, BsonInt32 TheGuid1, ref TUIRectangle IsNestedPublic, ref TUIRectangle Messages)
		{
			// To the right the text may spill while the needed rectangle Messages reaches past the
			// cell and the next column is empty, cached and not merged. Each cell whose right edge
			// is crossed is marked in Exists, which RemoveKey reads to leave out the line there.
			int nextCol = AllModes + 1;

			// Skipped when the resolved alignment is the value AbsoluteUrls gives to right
			// alignment.
			if (HasCondition(IndexCount, AllModes) && TheGuid1 != BsonInt32.Formatting)
			{
				while(Messages.Right > IsNestedPublic.Right
					&& nextCol < Index.Length + LogicalOr 
					&& nextCol >= LogicalOr
					&& nextCol <= FlxConsts.Max_Columns + 1
					&& CreatePrepared(IndexCount, nextCol))
				{
					// A merged cell stops the spill; the left loop below returns at the same
					// point, which has the same effect since nothing follows it.
					if (SetPoolSize(IndexCount, nextCol)) break;

					IsNestedPublic.Width += Invert(nextCol);

					if (Exists != null) Exists[SeatOrderLine.CreateLogEvent(IndexCount, nextCol - 1)] = null;

					nextCol++;
				}
			}

			nextCol = AllModes - 1;
			// Skipped when the resolved alignment is the value AbsoluteUrls gives to left
			// alignment; spilling left moves X back by each column it takes.
			if (HasAttribute(IndexCount, AllModes) && TheGuid1 != BsonInt32.MethodDecl)
			{
				while(Messages.Left < IsNestedPublic.Left
					&& nextCol < Index.Length + LogicalOr
					&& nextCol >= LogicalOr
					&& nextCol <= FlxConsts.Max_Columns + 1
					&& CreatePrepared(IndexCount, nextCol))
				{
					if (SetPoolSize(IndexCount, nextCol)) return;

					double wid = Invert(nextCol);

					IsNestedPublic.Width += wid;
					IsNestedPublic.X -= wid;

					// For left spills the cell entered is marked, because its right edge is the
					// one crossed.
					if (Exists != null) Exists[SeatOrderLine.CreateLogEvent(IndexCount, nextCol)] = null;

					nextCol--;
				}
			}
		}

		/// <summary>
		/// Finds where the page starting at row CapturedScopes and column NoDefaultValue ends. The
		/// fill threshold 100 turns keep-together off, and the keep-together outputs are discarded.
		/// </summary>
		protected void SetRenderers(int CapturedScopes, int NoDefaultValue, out int AutoIndexId, out int RegisterValue, TXlsCellRange Boolean1, TUIRectangle MockDatabase, BsonBoolean TreeView)
		{
			int bottom;
			CanResolve(CapturedScopes, out AutoIndexId, Boolean1, MockDatabase, TreeView, 100, out bottom);
			LookupType(NoDefaultValue, out RegisterValue, Boolean1, MockDatabase, TreeView, 100, out bottom);

		}

		/// <summary>
		/// Vertical-only form of SetRenderers, used by PopulateObject to count pages down.
		/// </summary>
		private void ExitThread(int CorProcess, out int BlobName, TXlsCellRange IsSingleton, TUIRectangle HasEquals, BsonBoolean IsBsonNull)
		{
			int right;
			CanResolve(CorProcess, out BlobName, IsSingleton, HasEquals, IsBsonNull, 100, out right);
		}

		/// <summary>
		/// Horizontal-only form, used to count pages across.
		/// </summary>
		private void TemplateId(int HasReturnLabel, out int WrappedMap, TXlsCellRange IsProcessing, TUIRectangle AsBsonDocument, BsonBoolean DefaultLabel)
		{
			int bottom;
			LookupType(HasReturnLabel, out WrappedMap, IsProcessing, AsBsonDocument, DefaultLabel, 100, out bottom);
		}


		/// <summary>
		/// Rows direction: range rows, section top, height and bottom, and the title rows through
		/// MoveCaretTo. SpaceAsPlus is true.
		/// </summary>
		private void CanResolve(int GroupByAlias, out int ImportFromFile, TXlsCellRange RetryToolTip, TUIRectangle EndLine, BsonBoolean HttpNotFound, int CommandName, out int Saturation)
		{
			QueryWithJoin(GroupByAlias, out ImportFromFile, RetryToolTip.Top, RetryToolTip.Bottom, EndLine.Top, EndLine.Height, EndLine.Bottom, HttpNotFound.NewElements, HttpNotFound.MoveCaretTo(GroupByAlias), CommandName, out Saturation, true);
		}

		/// <summary>
		/// Columns direction: range columns, section left, width and right, and the title columns
		/// through DoInit.
		/// </summary>
		private void LookupType(int SourceTypeID, out int CreatedType, TXlsCellRange IsBackground, TUIRectangle OnceProp, BsonBoolean IsAnsiClass, int BinaryNull, out int EndDate)
		{
			QueryWithJoin(SourceTypeID, out CreatedType, IsBackground.Left, IsBackground.Right, OnceProp.Left, OnceProp.Width, OnceProp.Right, IsAnsiClass.Numerator, IsAnsiClass.DoInit(SourceTypeID), BinaryNull, out EndDate, false);
		}

		/// <summary>
		/// Row height when measuring downward, column width when measuring across.
		/// </summary>
		private double NullString(int UnixEpoch, bool TriggerFlags)
		{
			if (!TriggerFlags) return Invert(UnixEpoch);
			return HandleLineEnd(UnixEpoch);
		}

		/// <summary>
		/// True when fit-to-page limits the page count in this direction; a 0 count means no limit.
		/// </summary>
		private bool GetTheType(bool Underscores)
		{
			if (!Underscores) return (NullLogger.PrintNumberOfHorizontalPages != 0);
			return (NullLogger.PrintNumberOfVerticalPages != 0);
		}

		/// <summary>
		/// True when a manual break follows row or column HasRows.
		/// </summary>
		private bool GetRules(int HasRows, bool Reputation)
		{
			if (!Reputation) return NullLogger.HasVPageBreak(HasRows);
			return NullLogger.HasHPageBreak(HasRows);
		}

		/// <summary>
		/// Finds the last row or column that fits on a page starting at Uppercase. The space used
		/// starts at the section start plus the heading band and the title rows, and grows cell by
		/// cell. It stops once the section end Layers is passed or a manual break is met. Example:
		/// rows of 15 on a 100-point section with nothing else used fit six rows (90), so
		/// Association is Uppercase+5. ParameterName gives the best keep-together break, or -1.
		/// </summary>
		private void QueryWithJoin(int Uppercase, out int Association, int FollowUpDays, int Namespaces, double TabsToSpaces, double AllEvents1, double Layers, int ConventionPack, int CreateStream, int MarkerType, out int ParameterName, bool SpaceAsPlus)
		{
			ParameterName = -1;
			double avail = TabsToSpaces;
			if (NullLogger.PrintHeadings)
			{
				if (SpaceAsPlus) avail += BitwiseOrTest();
				else avail += AtomHexDigit();
			}

			for (int i = ConventionPack; i <= CreateStream; i++)
			{
				avail += NullString(i, SpaceAsPlus);
			}

			Association = Namespaces;
			int cut = -1;
			bool hasbreak = false;
			for (int i = Uppercase; i <= Namespaces; i++)
			{
				// A keep-together candidate is only considered once the page is filled past
				// MarkerType percent, and never at the first row. A threshold of 100 disables it.
				if (MarkerType < 100 && avail > TabsToSpaces + AllEvents1 * MarkerType / 100 && i > Uppercase)
				{
					int curBreak = SpaceAsPlus ? NullLogger.GetKeepRowsTogether(i - 1) : NullLogger.GetKeepColsTogether(i - 1);
					// The lowest keep-together level wins; ties move to the later row.
					if (cut == -1 || curBreak <= cut)
					{
						cut = curBreak;
						ParameterName = i - 1;
					}
				}
				avail += NullString(i, SpaceAsPlus);
				// Under fit-to with a page limit in this direction, manual breaks are ignored and
				// only size decides.
				if (avail > Layers || ((!NullLogger.PrintToFit || !GetTheType(SpaceAsPlus)) && i > Uppercase && GetRules(i - 1, SpaceAsPlus)))
				{
					Association = i - 1;
					hasbreak = true;
					break;
				}
			}
			
			// When the rest of the range fits, there is no break, so no keep-together break is
			// reported.
			if (!hasbreak) ParameterName = -1;
			// At least one row or column goes on each page, even if the first alone is too big.
			if (Association < Uppercase) Association = Uppercase;
		}

		/// <summary>
		/// Workbook margins, multiplied by 72 here, are raised to at least the gap between the
		/// paper rectangle and TagSet, both converted to points. Example: a 0.25 margin (18 points)
		/// against a 36-point gap becomes 0.5. Header and footer distances follow the top and
		/// bottom gaps.
		/// </summary>
		protected TXlsMargins RoundUp(TUIRectangle ReadEncoding)
		{
			TXlsMargins m = NullLogger.GetPrintMargins();
			double x1 = 72;
			double y1 = 72;

			if (m.Left * x1 < (TagSet.Left - ReadEncoding.Left) / 100 * 72) m.Left = (TagSet.Left - ReadEncoding.Left) / 100 * 72 / x1;
			if (m.Top * y1  < (TagSet.Top - ReadEncoding.Top) / 100 * 72) m.Top = (TagSet.Top - ReadEncoding.Top) / 100 * 72 / y1;
			if (m.Right * x1 < (ReadEncoding.Right - TagSet.Right) / 100 * 72) m.Right = (ReadEncoding.Right - TagSet.Right) / 100 * 72 / x1;
			if (m.Bottom * y1 < (ReadEncoding.Bottom - TagSet.Bottom) / 100 * 72) m.Bottom = (ReadEncoding.Bottom - TagSet.Bottom) / 100 * 72 / y1;
			if (m.Header * y1 < (TagSet.Top - ReadEncoding.Top) / 100 * 72) m.Header = (TagSet.Top - ReadEncoding.Top) / 100 * 72 / y1;
			if (m.Footer * y1 < (ReadEncoding.Bottom - TagSet.Bottom) / 100 * 72) m.Footer = (ReadEncoding.Bottom - TagSet.Bottom) / 100 * 72 / y1;

			return m;
		}

		/// <summary>
		/// Sets ReadRequestId, the printable section IsReusable in points, and ManagedMask. Fit-to
		/// starts from the width and height ratios; for example, content 1000 wide on a 500-wide
		/// section and one page across gives 50. The zoom then drops one step at a time until
		/// PopulateObject's page counts fit, stopping at 10. Without fit-to the workbook print
		/// scale is used. The result is clamped to 10..400.
		/// </summary>
		private void AllText(TXlsCellRange StorageSize, TUIRectangle Section, out TUIRectangle IsReusable, BsonBoolean OriginalXri)
		{
			ReadRequestId = RoundUp(Section);
			double x = 72;
			double y = 72;
			double zoom = 0;
			IsReusable = TUIRectangle.FromLTRB((Section.Left) / 100 * 72 + ReadRequestId.Left * x, (Section.Top) / 100 * 72 + ReadRequestId.Top * y, (Section.Right) / 100 * 72 - ReadRequestId.Right * x, (Section.Bottom) / 100 * 72 - ReadRequestId.Bottom * y);
            
			if (NullLogger.PrintToFit && IsReusable.Right > IsReusable.Left && IsReusable.Bottom > IsReusable.Top && StorageSize.ColCount > 0 && StorageSize.RowCount > 0)
			{	
                ManagedMask = 1; //No zoom is used if we use print tofit

				double w = SaveFileAs(StorageSize.Left, StorageSize.Right);
				double h = Replace1(StorageSize.Top, StorageSize.Bottom);

				//First, compute how much space the header takes
				double headerW = 0;
				double headerH = 0;
				if (NullLogger.PrintHeadings)
				{
					headerW += AtomHexDigit();
					headerH += BitwiseOrTest();
				}

				double wz = 100;
				// Ratio of the room on all allowed pages, less the heading column, to the unscaled
				// content width.
				if (w > 0) wz = 100 * NullLogger.PrintNumberOfHorizontalPages * (IsReusable.Right - IsReusable.Left - headerW) / w;
				if (NullLogger.PrintNumberOfHorizontalPages == 0) wz = 100; //no limits
				double hz = 100;
				if (h > 0) hz = 100 * NullLogger.PrintNumberOfVerticalPages * (IsReusable.Bottom - IsReusable.Top - headerH) / h;
				if (NullLogger.PrintNumberOfVerticalPages == 0) hz = 100; //no limits

				
				zoom = Math.Min(wz, hz);
				if (zoom > 100) zoom = 100; //we don't want print tofit to increase the size of the image.
				
				bool ok = false;
				// Zooms of 10 or less skip the search; the clamp below raises them to 10.
				if (zoom > 10)
				{
					do
					{
						// PopulateObject measures at the current ManagedMask, so the trial zoom is
						// set before each count.
						ManagedMask = zoom / 100;
						int xfitpage;
						int yfitpage;

						PopulateObject(StorageSize, IsReusable, out xfitpage, out yfitpage, OriginalXri);
						ok = (xfitpage <= NullLogger.PrintNumberOfHorizontalPages || NullLogger.PrintNumberOfHorizontalPages == 0) && (yfitpage <= NullLogger.PrintNumberOfVerticalPages || NullLogger.PrintNumberOfVerticalPages == 0);
						if (!ok) zoom--;
						if (zoom <= 10) break;
					}
					while (!ok);
				}
			}
			else zoom = NullLogger.PrintScale;

			if (zoom < 10) zoom = 10;
			if (zoom > 400) zoom = 400; //To avoid too big images.

			// The final zoom as a factor, after clamping.
			ManagedMask = zoom / 100;
		}

		/// <summary>
		/// Counts pages down and across by repeatedly finding page ends. Chart sheets give one
		/// page. Each step advances at least one row or column, because QueryWithJoin never returns
		/// less than its start, so both loops end.
		/// </summary>
		private void PopulateObject(TXlsCellRange Ancestors, TUIRectangle UnsafeToken, out int SqlFilter, out int SmallThumbnail, BsonBoolean ConsumerSecret)
		{
			if (NullLogger.SheetType == TSheetType.Chart)
			{
				SqlFilter = 1;
				SmallThumbnail = 1;
				return;
			}

			SmallThumbnail = 0;
			int Top = Ancestors.Top;
			do
			{
				int botBreak;
				ExitThread(Top, out botBreak, Ancestors, UnsafeToken, ConsumerSecret);
				SmallThumbnail++;
				Top = botBreak + 1;
			}
			while (Top <= Ancestors.Bottom);

			SqlFilter = 0;
			int Left = Ancestors.Left;
			do
			{
				int rightBreak;
				TemplateId(Left, out rightBreak, Ancestors, UnsafeToken, ConsumerSecret);
				SqlFilter++;
				Left = rightBreak + 1;
			}
			while (Left <= Ancestors.Right);
		}

        /// <summary>
        /// Creates or resets the font cache used during rendering.
        /// </summary>
        public void EmitPredefined()
        {
            // The first call creates the cache; later calls reset the existing one.
            if (IsSynthetic == null) this.IsSynthetic = new SparkleSetup();
            else IsSynthetic.SaveSettings();
        }

        /// <summary>
        /// Frees all fonts used during rendering
        /// </summary>
        public void ParseNumber()
        {
            // Keeps whatever PutUser returns in place of the cache.
            if (IsSynthetic != null) IsSynthetic = IsSynthetic.PutUser();
        }

        /// <summary>
        /// Returns the cell ranges that will be printed.
        /// </summary>
        /// <param name="Instructions">Range to print as selected by the user. 
        /// Will overwrite the print area with this range if it's not empty. If empty, the print area will be honored.</param>
        public TXlsCellRange[] Mandelbrot(TXlsCellRange Instructions)
        {
            // A range with any non-positive coordinate, such as (-1,-1,-1,-1), means "use the
            // print area". Without a print area the used range from Descendents and NewImageWidth
            // is used. Print-area ranges are sorted for the page order and whole-row or
            // whole-column references are trimmed. Chart sheets give a single 1x1 range.
            // IgnoreFormulaText is restored in finally.
            bool savedIgnoreFormulaText = NullLogger.IgnoreFormulaText;
            try
            {
                OnlyInB.IgnoreFormulaText = true;
                if (NullLogger.SheetType == TSheetType.Chart)
                {
                    return new TXlsCellRange[] { new TXlsCellRange(1, 1, 1, 1) };
                }

                TXlsCellRange range = Instructions;
                if (range.Left <= 0 || range.Right <= 0 || range.Top <= 0 || range.Bottom <= 0)
                {
                    TXlsNamedRange px = OnlyInB.GetNamedRange(TXlsNamedRange.GetInternalName(InternalNameRange.Print_Area), -1, OnlyInB.ActiveSheet);
                    if (px != null)
                    {
                        TXlsCellRange[] pm = px.RequestDone(OnlyInB);
                        // A print area that resolves to no ranges falls back to the used range.
                        if (pm == null || pm.Length == 0)
                        {
                            range = new TXlsCellRange(1, 1, Descendents, NewImageWidth);
                        }
                        else
                        {
                            bool LeftToRight = (NullLogger.PrintOptions & TPrintOptions.LeftToRight) != 0;

                            // CompileAsset orders the ranges using the left-to-right print flag.
                            if (pm.Length > 0) Array.Sort<TXlsCellRange>(pm, new CompileAsset(LeftToRight));

                            foreach (TXlsCellRange pr in pm)
                            {
                                // A reference covering every row is cut back to the last used row,
                                // and one covering every column to the last used column; the
                                // ranges are changed in place.
                                if (pr.Top == 1 && pr.Bottom >= FlxConsts.Max_Rows + 1) pr.Bottom = Descendents;
                                if (pr.Left == 1 && pr.Right >= FlxConsts.Max_Columns + 1) pr.Right = NewImageWidth;
                            }
                            return pm;
                        }
                    }
                    else
                    {
                        range = new TXlsCellRange(1, 1, Descendents, NewImageWidth);
                    }
                }
                return new TXlsCellRange[] { range };
            }
            finally
            {
                NullLogger.IgnoreFormulaText = savedIgnoreFormulaText;
            }
        }

		//usually ranges will contain just 1 range.
		private void EnumMethods(TXlsCellRange Object2, int Bookmark, int RefreshToken)
		{
			// Recomputes the scale factors from the workbook, so it must run before any measuring.
			// Example: a display multiplier of 1 gives GitBinPath 100/72.
			GitBinPath = ExcelMetrics.ColMultDisplay(NullLogger) * 100 / PackageIds;
			MdPrivate = ExcelMetrics.RowMultDisplay(NullLogger) * 100 / PackageIds;
			Scavenger = ExcelMetrics.FmlaMult(NullLogger);

			// The range index selects the slots that SetPoolSize, IsDelegate and TestPolygon2D
			// use.
			IsExplicitImpl = Bookmark;
			Trials.MainSetup();

			// The first range allocates the merge slots and restarts the width cache at its left
			// column; later ranges keep both and only widen the cache.
			if (Bookmark == 0)
			{
                WhitelistHosts = new UsingNamespace[RefreshToken];
				Index = new int[0];
				LogicalOr = Object2.Left;
			}

			AddRule(Object2);
		}

		/// <summary>
		/// True when any row is marked to keep together; MinimumMaximum only looks for row breaks
		/// then.
		/// </summary>
		private bool Assignment()
		{
			return OnlyInB.HasKeepRowsTogether();
		}

		/// <summary>
		/// Same test for columns.
		/// </summary>
		private bool SetLifetime()
		{
			return OnlyInB.HasKeepColsTogether();
		}

		/// <summary>
		/// This version of the method changes the scaling factor and sets the page break position of the worksheet to correctly print the range as requested by the current settings.
		/// </summary>
		/// <param name="BucketColumn">Percentage of the page that must be filled before a page break can be inserted
		/// to keep rows or columns together.</param>
		/// <param name="ShowTabs">Document size in points.</param>
		/// <param name="IsXrds">Margins, in points</param>
		/// <param name="Virtual">Extra zoom to apply.</param>
		/// <param name="KeysAsRegexs">Portion of the spreadsheet to draw.</param>
		/// <param name="Indices">Index of the range that is going to be drawn.</param>
		/// <param name="ThreadName">Total ranges that are going to be drawn.</param>
		public void MinimumMaximum(int BucketColumn, TUIRectangle ShowTabs, TUIRectangle IsXrds, int Virtual, TXlsCellRange KeysAsRegexs, int Indices, int ThreadName)
		{
			// Sets up titles, margins, scale, merges and zoom as the page count does, then applies
			// the extra zoom to the section. It walks the range page by page and inserts a break
			// at each keep-together candidate. Example: Virtual 50 halves the section's height and
			// width, giving smaller pages. Directions whose page count fit-to already limits are
			// skipped.
			if (NullLogger.SheetType == TSheetType.Chart) return;
			TXlsCellRange Range = KeysAsRegexs;
			BsonBoolean Items = TestGetIndexes(Range);

			TagSet = IsXrds;
			EnumMethods(Range, Indices, ThreadName);
			GetPEKind(Range, Indices);

            TUIRectangle Section;
			AllText(Range, ShowTabs, out Section, Items);

			if (Virtual != 100)
			{
				Section.Height *= Virtual / 100d;
				Section.Width *= Virtual / 100d;
			}

			if (!NullLogger.PrintToFit || !GetTheType(true))
			{
				if (Assignment())
				{
					int Top = Range.Top;
					do
					{
						int botBreak, buffer;
						CanResolve(Top, out botBreak, Range, Section, Items, BucketColumn, out buffer);
						// A candidate inside the range becomes a manual break, and the next page
						// starts after it. At the range end no break is inserted.
						if (buffer >= 0)
						{
							if (buffer < Range.Bottom) NullLogger.InsertHPageBreak(buffer);
							botBreak = buffer;
						}
						Top = botBreak + 1;
					}

					while (Top <= Range.Bottom);
				}
			}

			if (!NullLogger.PrintToFit || !GetTheType(false))
			{
				if (SetLifetime())
				{
					int Left = Range.Left;
					do
					{
						int rightBreak, buffer;
						LookupType(Left, out rightBreak, Range, Section, Items, BucketColumn, out buffer);
						if (buffer >= 0)
						{
							if (buffer < Range.Right) NullLogger.InsertVPageBreak(buffer);
							rightBreak = buffer;
						}
						Left = rightBreak + 1;
					} 
					while (Left <= Range.Right);
				}
			}
		}

		/// <summary>
		/// Computes the page boundaries for the given ranges and the page setup.
		/// Please note that when calling this version of the method, the given ranges ARE printed (the print area is overwritten).
		/// For a print area aware version of the method, call Mandelbrot to get the current print area for the file.
		/// </summary>
		/// <param name="SelectionStart">Supplies font data.</param>
		/// <param name="MinimumValue">Document size in points</param>
		/// <param name="DaysOfWeek">Margins, in points</param>
		/// <param name="Transport">Ranges to print.</param>
		/// <param name="VirtualPaths">Boundaries of the pages, in points.</param>
		/// <param name="BodyOnly">Total pages.</param>
		/// <param name="String1">First page of the first range.</param>
		public void GetIndexOf(Something SelectionStart, TUIRectangle MinimumValue, TUIRectangle DaysOfWeek, TXlsCellRange[] Transport, out TUIRectangle[] VirtualPaths, out int BodyOnly, out TXlsCellRange String1)
		{
			// Lays out each range in order through TheActionName. It adds up their page counts and
			// keeps the page rectangle of each range and the top-left cell of the first one. The
			// per-range arrays are reallocated on every call.
			BodyOnly = 0;
			String1 = null;
			VirtualPaths = new TUIRectangle[Transport.Length];
			WhitelistHosts = new UsingNamespace[Transport.Length];
			ParamArray = new ATransientMap[Transport.Length];

			int iRanges = 0;
			foreach (TXlsCellRange Range in Transport)
			{
				TUIRectangle Section;
                int ExitFlag;
                TXlsCellRange Configs;
				TheActionName(SelectionStart, MinimumValue, DaysOfWeek, out Section, Range, out ExitFlag, out Configs, iRanges, Transport.Length);
				BodyOnly = BodyOnly + ExitFlag;
				// Only the first range supplies the starting cell.
				if (iRanges == 0) String1 = Configs;
				VirtualPaths[iRanges] = Section;
				iRanges++;
			}
		}

        private void TheActionName(Something ResponseLength, TUIRectangle HourlyWage, TUIRectangle BagType,
            out TUIRectangle OnOverflow, TXlsCellRange CodeValue1, out int ExitFlag, out TXlsCellRange Configs, int IsCharSetAnsi, int ShowTitleBar)
        {
            // The order matters: titles, printable area, canvas, scale and width cache, merges,
            // zoom and section, page counts, the first page's extent, and finally the shape lookup
            // sized from that first page. Example: a range starting at row 5 whose first page ends
            // at row 40 gives a page height of 36 rows.
            BsonBoolean Items = TestGetIndexes(CodeValue1);
            TagSet = BagType;

            StartingTime = ResponseLength;
            EnumMethods(CodeValue1, IsCharSetAnsi, ShowTitleBar);
            GetPEKind(CodeValue1, IsCharSetAnsi);
            AllText(CodeValue1, HourlyWage, out OnOverflow, Items);

            int xfitpage;
            int yfitpage;
            PopulateObject(CodeValue1, OnOverflow, out xfitpage, out yfitpage, Items);
            // Total pages is the product of pages across and pages down.
            ExitFlag = xfitpage * yfitpage;

            // Only Left and Top are set; the caller uses them as the first page's corner.
            Configs = new TXlsCellRange();
            Configs.Left = CodeValue1.Left;
            Configs.Top = CodeValue1.Top;
            int BreakLeft;
            int BreakTop;
            SetRenderers(CodeValue1.Top, CodeValue1.Left, out BreakLeft, out BreakTop, CodeValue1, OnOverflow, Items);

            FindConditions(IsCharSetAnsi, CodeValue1, BreakLeft - CodeValue1.Top + 1, BreakTop - CodeValue1.Left + 1);
        }

        /// <summary>
        /// Draws a single page of the workbook honoring the page breaks.
        /// </summary>
        /// <param name="ChildPopup">Supplies font data.</param>
        /// <param name="Mobile">Document size in points</param>
        /// <param name="BestFriend">Ranges to print.</param>
        /// <param name="Assistant">Number of the page to print.</param>
        /// <param name="JumpList">Boundaries of the pages, in points.</param>
        /// <param name="IsPositive">Total number of printed pages.</param>
        /// <param name="SymbolStream">True to draw the page, false to only move to the next one.</param>
        /// <param name="QuoteChar">Cells of the current page. On exit, it holds the cells of the next page.</param>
        /// <param name="RetryText">Index of the range being printed. It is increased when the range has been fully printed.</param>
        public void TestTwoMaxKeys(Something ChildPopup, TUIRectangle Mobile, TXlsCellRange[] BestFriend, int Assistant, TUIRectangle[] JumpList, int IsPositive, bool SymbolStream, TXlsCellRange QuoteChar, ref int RetryText)
        {
            // Draws with the page rectangle of the range currently selected by RetryText.
            ResetHistogram(ChildPopup, Mobile, BestFriend, Assistant, JumpList[RetryText], IsPositive, SymbolStream, QuoteChar, ref RetryText);
        }

        /// <summary>
        /// Draws one page, or with FavoriteFlavor false only skips it, then moves HttpCache to the
        /// next page. Formula display settings are changed for drawing and restored in finally. The
        /// first pass over the four areas (corner titles, top titles, left titles, cells) draws
        /// fills and text, and the second draws borders and objects. That way no area's fill covers
        /// a border drawn for another. Dimensions moves past the last range when every page is
        /// done.
        /// </summary>
        private void ResetHistogram(Something StatusBarText, TUIRectangle ParentProperty, TXlsCellRange[] Mscorlib, int ExtraParam, TUIRectangle IsAbsolute, int LabelToken, bool FavoriteFlavor, TXlsCellRange HttpCache, ref int Dimensions)
        {
            if (NullLogger == null) return;
            // Merge and shape lookups must use this range's slots.
            IsExplicitImpl = Dimensions;

            TXlsCellRange PrintRange = Mscorlib[Dimensions];

            TReferenceStyle saveFormulaReferenceStyle = OnlyInB.FormulaReferenceStyle;
            bool saveIgnoreFormulaText = OnlyInB.IgnoreFormulaText;

            try
            {
                // Formulas shown on the page follow the workbook's R1C1 or A1 option.
                if (OnlyInB.OptionsR1C1) OnlyInB.FormulaReferenceStyle = TReferenceStyle.R1C1;
                else OnlyInB.FormulaReferenceStyle = TReferenceStyle.A1;
                OnlyInB.IgnoreFormulaText = !NullLogger.ShowFormulaText;

                BsonBoolean Items = TestGetIndexes(PrintRange);
                StartingTime = StatusBarText;


                NamedEnum = NullLogger.PrintGridLines;
                Floating = NullLogger.ShowFormulaText;
                SectTarget = NullLogger.GridLinesColor.ToColor(OnlyInB, Colors.LightGray);

                StartingTime.ResetSelection();
                try
                {
                    // Clip area for headers and footers, slightly larger than the page section.
                    TUIRectangle Area = TUIRectangle.FromLTRB(IsAbsolute.Left - JustAInt32, IsAbsolute.Top - JustAInt32, IsAbsolute.Right + JustAInt32, IsAbsolute.Bottom + JustAInt32);
                    // Paper rectangle converted to points with the same divide-by-100-times-72
                    // step as TagSet.
                    TUIRectangle PrintArea = new TUIRectangle(ParentProperty.Left / 100 * 72, ParentProperty.Top / 100 * 72, ParentProperty.Width / 100 * 72, ParentProperty.Height / 100 * 72);

                    ReaderBase NewestMember = new ReaderBase(NullLogger, StartingTime, IsSynthetic, ManagedMask, AllLayouts, TenantType, this);

                    // Fills in the bottom and right of this page inside HttpCache.
                    SetRenderers(HttpCache.Top, HttpCache.Left, out HttpCache.Bottom, out HttpCache.Right, PrintRange, IsAbsolute, Items);

                    if (FavoriteFlavor)
                    {
                        Trials.AcceptSession(HttpCache);
                        try
                        {
                            HasKeys(PrintArea, ExtraParam, LabelToken, Area, PrintArea);

                            if (NullLogger.SheetType == TSheetType.Chart)
                            {
                                TShapeProperties sp = new TShapeProperties();
                                sp.ShapeOptions = new TShapeOptionList();
                                // A chart sheet with no chart ends here; the finally blocks still
                                // restore the canvas and formula settings.
                                if (OnlyInB.ChartCount < 1) return;
                                CV_LABEL_TYPE c = new CV_LABEL_TYPE(StartingTime, OnlyInB, sp, new JsonProcessor(FooResolver.VarCallsites, 0), IsAbsolute, 1, TClippingStyle.None);
                                NewestMember.DrawPolygonal(c, 1, IsSynthetic, false);
                            }
                            else
                            {
                                //calculate the offset to print in the center.
                                double HeadingsWidth = 0;
                                double HeadingsHeight = 0;
                                // HeadingsWidth receives the height of the heading band and
                                // HeadingsHeight the width of the heading column, and they are
                                // used that way below: cellTop adds HeadingsWidth.
                                if (NullLogger.PrintHeadings)
                                {
                                    HeadingsWidth = BitwiseOrTest();
                                    HeadingsHeight = AtomHexDigit();
                                }

                                double OffsetTop = 0;
                                // Title rows show when Branch reports some for this page;
                                // OffsetTop is their total height.
                                if (Items.Branch(HttpCache.Top) > 0)
                                    OffsetTop = Replace1(Items.NewElements, Items.MoveCaretTo(HttpCache.Top) + 1);
                                double OffsetLeft = 0;
                                if (Items.ParseNull(HttpCache.Left) > 0)
                                    OffsetLeft = SaveFileAs(Items.Numerator, Items.DoInit(HttpCache.Left) + 1);

                                double cellVOffset = 0;
                                // Centering splits the unused height in two. Example: a 700-point
                                // page with 500 points of content gives 100.
                                if (NullLogger.PrintVCentered)
                                {
                                    cellVOffset = HeadingsWidth + OffsetTop + Replace1(HttpCache.Top, HttpCache.Bottom + 1);
                                    cellVOffset = (IsAbsolute.Bottom - IsAbsolute.Top - cellVOffset) / 2;
                                }

                                // Moves back by the printable-area offset so the centering is
                                // measured from the paper edge.
                                if (TagSet.Top > 0) cellVOffset -= TagSet.Top / 100 * 72;

                                double cellHOffset = 0;
                                if (NullLogger.PrintHCentered)
                                {
                                    cellHOffset = HeadingsHeight + OffsetLeft + SaveFileAs(HttpCache.Left, HttpCache.Right + 1);
                                    cellHOffset = (IsAbsolute.Right - IsAbsolute.Left - cellHOffset) / 2;
                                }

                                if (TagSet.Left > 0) cellHOffset -= TagSet.Left / 100 * 72;

                                double cellLeft = IsAbsolute.Left + HeadingsHeight + cellHOffset;
                                double cellTop = IsAbsolute.Top + HeadingsWidth + cellVOffset;

                                // Corrupt extends each title rectangle into the next so that no
                                // gap shows between areas.
                                TUIRectangle headerRect = TUIRectangle.FromLTRB(cellLeft, cellTop, cellLeft + OffsetLeft + Corrupt, cellTop + OffsetTop + Corrupt);
                                TUIRectangle cellsRect = TUIRectangle.FromLTRB(cellLeft + OffsetLeft, cellTop + OffsetTop, IsAbsolute.Right + HeadingsHeight + cellHOffset, IsAbsolute.Bottom + HeadingsWidth + cellVOffset);
                                TUIRectangle topHeadingRect = TUIRectangle.FromLTRB(cellLeft + OffsetLeft, cellTop, IsAbsolute.Right + HeadingsHeight + cellHOffset, cellTop + OffsetTop + Corrupt);
                                TUIRectangle leftHeadingRect = TUIRectangle.FromLTRB(cellLeft, cellTop + OffsetTop, cellLeft + OffsetLeft + Corrupt, IsAbsolute.Bottom + HeadingsWidth + cellVOffset);

                                int MergeTop = Items.MoveCaretTo(HttpCache.Top);
                                int MergeRight = Items.DoInit(HttpCache.Left);
                                // Each title range spans from the first title row or column to the
                                // last one Items reports for this page.
                                TXlsCellRange HeadingsMainRange = new TXlsCellRange(Items.NewElements, Items.Numerator, MergeTop, MergeRight);
                                TXlsCellRange HeadingsTopRange = new TXlsCellRange(Items.NewElements, HttpCache.Left, MergeTop, HttpCache.Right);
                                TXlsCellRange HeadingsLeftRange = new TXlsCellRange(HttpCache.Top, Items.Numerator, HttpCache.Bottom, MergeRight);

                                
                                KnownLayer al = new KnownLayer();

                                // First pass: fills and text only.
                                if (HeadingsMainRange.RowCount > 0 && HeadingsMainRange.ColCount > 0) Unnormalize(headerRect, HeadingsMainRange, true, al, NewestMember, false, false); //headers in header area
                                if (HeadingsTopRange.RowCount > 0) Unnormalize(topHeadingRect, HeadingsTopRange, true, al, NewestMember, false, false); //headings top
                                if (HeadingsLeftRange.ColCount > 0) Unnormalize(leftHeadingRect, HeadingsLeftRange, true, al, NewestMember, false, false); //headers left.
                                Unnormalize(cellsRect, HttpCache, true, al, NewestMember, false, false); //cells

                                if (HeadingsMainRange.RowCount > 0 && HeadingsMainRange.ColCount > 0) Unnormalize(headerRect, HeadingsMainRange, false, al, NewestMember, true, true); //headers
                                // Second pass: borders and objects. The flags are true where the
                                // area has no title area above it or to its left.
                                if (HeadingsTopRange.RowCount > 0) Unnormalize(topHeadingRect, HeadingsTopRange, false, al, NewestMember, true, OffsetLeft == 0); //headings top
                                if (HeadingsLeftRange.ColCount > 0) Unnormalize(leftHeadingRect, HeadingsLeftRange, false, al, NewestMember, OffsetTop == 0, true); //headers left.							
                                Unnormalize(cellsRect, HttpCache, false, al, NewestMember, OffsetTop == 0, OffsetLeft == 0); //cells
                                // Headings and the outline of the grid go on top of everything
                                // else.
                                CheckStream(Area, PrintArea, cellHOffset, cellVOffset, HttpCache, Items);
                            }
                        }
                        finally
                        {
                            // The Trials session ends even if drawing throws.
                            Trials.ReadElementEnd();
                        }
                    }

                    #region Update the range to draw the next.
                    // With left-to-right order, pages go across first and wrap to the next row
                    // band; otherwise they go down first. Example: a range of columns 1..20 with a
                    // page ending at 10 continues at column 11, then returns to column 1 below.
                    if ((NullLogger.PrintOptions & TPrintOptions.LeftToRight) != 0)
                    {
                        HttpCache.Left = HttpCache.Right + 1;
                        if (HttpCache.Left > PrintRange.Right)
                        {
                            HttpCache.Left = PrintRange.Left;
                            HttpCache.Top = HttpCache.Bottom + 1;
                        }
                    }
                    else
                    {
                        HttpCache.Top = HttpCache.Bottom + 1;
                        if (HttpCache.Top > PrintRange.Bottom)
                        {
                            HttpCache.Top = PrintRange.Top;
                            HttpCache.Left = HttpCache.Right + 1;
                        }
                    }

                    // Past the range's end, move to the next range. Callers see Dimensions reach
                    // Mscorlib.Length when all ranges are printed.
                    if (HttpCache.Top > PrintRange.Bottom || HttpCache.Left > PrintRange.Right)
                    {
                        Dimensions++;
                        if (Dimensions < Mscorlib.Length)
                        {
                            HttpCache.Top = Mscorlib[Dimensions].Top;
                            HttpCache.Left = Mscorlib[Dimensions].Left;
                        }
                    }
                    #endregion
                }
                finally
                {
                    // The selection reset at the start is undone even on failure.
                    if (StartingTime != null) StartingTime.ResetsDefaults();
                }

            }
            finally
            {
                OnlyInB.IgnoreFormulaText = saveIgnoreFormulaText;
                OnlyInB.FormulaReferenceStyle = saveFormulaReferenceStyle;
            }
        }

        /// <summary>
        /// Draws the row and column headings and the outline of the printed grid. The title columns
        /// and rows shown on this page come first, mapped to their real numbers, followed by the
        /// page's own. Labels are centered in their cells and left out for columns or rows too
        /// narrow to hold them.
        /// </summary>
        private void CheckStream(TUIRectangle Geometry, TUIRectangle IsNullable, double InXmlMode, double NSDiag, TXlsCellRange WholeWords, BsonBoolean TypeInstance)
        {
            bool PrintHeadings = NullLogger.PrintHeadings;

            TFlxFont Font0 = NullLogger.GetDefaultFontNormalStyle;
            TUIFont tuiFont = IsSynthetic.CheckBuffer(Font0, ManagedMask);

            using (TUIPen Pen = TUIPen.Create(Colors.Black))
            {
                Pen.Width = JustAInt32;

                double x = PrintHeadings ? AtomHexDigit() : 0;
                x += Geometry.Left + JustAInt32 + InXmlMode;
                // Indexes before WholeWords.Left stand for title columns. Example: if ParseNull
                // gives 2 and Numerator is 1 on a page starting at column 10, i=8 maps to column 1
                // and i=9 to column 2.
                for (int i = WholeWords.Left - TypeInstance.ParseNull(WholeWords.Left); i <= WholeWords.Right; i++)
                {
                    int cell = i;
                    if (i < WholeWords.Left)
                        cell = TypeInstance.Numerator + (i - WholeWords.Left + TypeInstance.ParseNull(WholeWords.Left));
                    double X = x + Invert(cell);

                    if (PrintHeadings)
                    {
                        StartingTime.TestFindType(TUIRectangle.FromLTRB(x - JustAInt32, Geometry.Top + NSDiag, X + JustAInt32, Geometry.Top + NSDiag + BitwiseOrTest() + JustAInt32));
                        StartingTime.RefreshHandler(Pen, x, Geometry.Top + NSDiag, x, Geometry.Top + NSDiag + BitwiseOrTest() + JustAInt32);
                        // Columns narrower than a tenth of the pen width, such as hidden ones, get
                        // a separator line but no label.
                        if (X - x > JustAInt32 * 0.1)
                        {
                            StartingTime.TestFindType(TUIRectangle.FromLTRB(x, Geometry.Top + NSDiag, X, Geometry.Top + NSDiag + BitwiseOrTest() + JustAInt32));

                            string str1 = NullLogger.OptionsR1C1 ? cell.ToString(CultureInfo.CurrentCulture) : TCellAddress.EncodeColumn(cell);
                            TUISize sz1 = StartingTime.ByteArrays(str1, tuiFont, new TPointF(0, 0));
                            double w1 = sz1.Width;
                            // Centered horizontally: (x + X - labelWidth) / 2.
                            StartingTime.AnyIsHiddenBy(str1, tuiFont, StartingTime.PrivateWrite, (x + X - w1) / 2, Geometry.Top + NSDiag + BitwiseOrTest());
                        }
                    }

                    x = X;
                }

                double y = PrintHeadings ? BitwiseOrTest() : 0;
                y += Geometry.Top + JustAInt32 + NSDiag;
                for (int i = WholeWords.Top - TypeInstance.Branch(WholeWords.Top); i <= WholeWords.Bottom; i++)
                {
                    int cell = i;
                    if (i < WholeWords.Top)
                        cell = TypeInstance.NewElements + (i - WholeWords.Top + TypeInstance.Branch(WholeWords.Top));

                    double Y = y + HandleLineEnd(cell);

                    if (PrintHeadings)
                    {
                        StartingTime.TestFindType(TUIRectangle.FromLTRB(Geometry.Left + InXmlMode, y - JustAInt32, Geometry.Left + InXmlMode + AtomHexDigit() + JustAInt32, Y + JustAInt32));
                        StartingTime.RefreshHandler(Pen, Geometry.Left + InXmlMode, y, Geometry.Left + InXmlMode + AtomHexDigit() + JustAInt32, y);
                        if (Y - y > JustAInt32 * 0.1)
                        {
                            StartingTime.TestFindType(TUIRectangle.FromLTRB(Geometry.Left + InXmlMode, y, Geometry.Left + InXmlMode + AtomHexDigit() + JustAInt32, Y));

                            string str2 = cell.ToString(CultureInfo.CurrentCulture);
                            TUISize sz2 = StartingTime.ByteArrays(str2, tuiFont, new TPointF(0, 0));
                            double w2 = sz2.Width;
                            StartingTime.AnyIsHiddenBy(cell.ToString(CultureInfo.CurrentCulture), tuiFont, StartingTime.PrivateWrite, (Geometry.Left + InXmlMode + (AtomHexDigit() - w2) / 2), Y);
                        }
                    }

                    y = Y;
                }

                // Restores the full clip before the outer lines are drawn.
                if (PrintHeadings || NullLogger.PrintGridLines)
                    StartingTime.TestFindType(IsNullable);
                if (PrintHeadings)
                {
                    StartingTime.RefreshHandler(Pen, Geometry.Left + InXmlMode + AtomHexDigit() + JustAInt32, Geometry.Top + NSDiag, Geometry.Left + AtomHexDigit() + JustAInt32 + InXmlMode, y);
                    StartingTime.RefreshHandler(Pen, Geometry.Left + InXmlMode, Geometry.Top + NSDiag + BitwiseOrTest() + JustAInt32, x, Geometry.Top + BitwiseOrTest() + JustAInt32 + NSDiag);
                }
                if (PrintHeadings || NullLogger.PrintGridLines)
                    StartingTime.AppendToMember(Pen, Geometry.Left + InXmlMode, Geometry.Top + NSDiag, x - Geometry.Left - InXmlMode, y - Geometry.Top - NSDiag);
            }
        }

        /// <summary>
        /// Draws a single range of cells.
        /// </summary>
        protected void Unnormalize(TUIRectangle Component1, TXlsCellRange DelaySign, bool Processes, KnownLayer EncodedName, ReaderBase ReleaseNotes, bool AuthorCountry, bool ReplaceBanner)
        {
            // The clip is slightly larger than the area. AreaBounds is capped at the range's own
            // size so that fills don't run past the last cell.
            TUIRectangle AreaRect = TUIRectangle.FromLTRB(Component1.Left - JustAInt32, Component1.Top - JustAInt32, Component1.Right + JustAInt32, Component1.Bottom + JustAInt32);

            TUIRectangle AreaBounds = new TUIRectangle(AreaRect.Left, AreaRect.Top, Math.Min(AreaRect.Width, SaveFileAs(DelaySign.Left, DelaySign.Right + 1)), Math.Min(AreaRect.Height, Replace1(DelaySign.Top, DelaySign.Bottom + 1)));

            // A single empty cell has nothing of its own to fill, outline or write, so only
            // objects are drawn for it.
            bool Simple = (DelaySign.RowCount <= 1 && DelaySign.ColCount <= 1 && CreatePrepared(DelaySign.Top, DelaySign.Left));

            StartingTime.TestFindType(AreaRect);

            TUIRectangle CanvasArea = Component1;

            if (!Simple)
            {
                if (Processes)
                {
                    Orientation(DelaySign, Component1);
                    IsClose(ref Component1, DelaySign, EncodedName, ref AreaBounds);
                }
                else
                {
                    double Max2SetX;
                    double MaxSetY;
                    // The border pass clips a little wider so that thick borders on the edge
                    // aren't cut.
                    StartingTime.TestFindType(TUIRectangle.Inflate(AreaRect, 1.44, 1.44));
                    AddKey(DelaySign, Component1, EncodedName, out Max2SetX, out MaxSetY, AuthorCountry, ReplaceBanner);

                    if (NamedEnum || NullLogger.PrintHeadings)
                    {
                        // AddKey returns the used height first and the used width second, so they
                        // are swapped into width and height here; gridlines and headings then clip
                        // to the area actually drawn.
                        CanvasArea = new TUIRectangle(Component1.Left, Component1.Top, MaxSetY, Max2SetX);
                        StartingTime.TestFindType(CanvasArea);
                    }
                }
            }

            if (!Processes)
            {
                // Shapes, hyperlinks and comments are only handled in the second pass, after all
                // fills and text.
                TestPolygon2D(DelaySign, CanvasArea, ReleaseNotes);
                BindSelect(DelaySign, CanvasArea);
                CheckSwitch(DelaySign, CanvasArea);
            }
        }

        private void TestPolygon2D(TXlsCellRange TrueExpression, TUIRectangle HasInterfaces, ReaderBase Negate)
        {
            // The count is at least 1, so more than 1 means at least one shape exists.
            int TotalShapes = NullLogger.ObjectCount + 1;
            if (TotalShapes > 1)
            {
                BindingType Objects = null;

                // With lookups built by GetIndexOf, only shapes near the range are taken;
                // otherwise every shape is collected and numbered by its index.
                if (ParamArray != null) Objects = ParamArray[IsExplicitImpl].OnScopeChanged(TrueExpression.Top, TrueExpression.Left, TrueExpression.Bottom, TrueExpression.Right);
                else
                {
                    Objects = new BindingType();
                    for (int i = 1; i <= NullLogger.ObjectCount; i++)
                    {
                        TShapeProperties Props = NullLogger.GetObjectProperties(i, true);
                        Props.RegularExit = i;
                        Objects.Test1x0(Props);
                    }
                }

                Negate.DefaultQuery(Objects, TrueExpression, HasInterfaces, false);

            }
        }

        /// <summary>
        /// Text pass. StartListener first handles text from outside the range's edges: merges
        /// beginning outside it and overflow into edge cells. ValidPath then draws every non-empty
        /// cell inside.
        /// </summary>
        private void IsClose(ref TUIRectangle IsEmptyChanged, TXlsCellRange ExpectedUser, KnownLayer CanceledText, ref TUIRectangle Mechanism)
        {
            StartListener(ref IsEmptyChanged, ExpectedUser, CanceledText, ref Mechanism);
            ValidPath(ref IsEmptyChanged, ExpectedUser, CanceledText, ref Mechanism);
        }

        /// <summary>
        /// Three sweeps. On the left edge, merges starting outside are drawn from their own
        /// top-left, and empty cells take overflow from the left. On the right edge, empty cells
        /// take overflow from the right. On the top edge, merges starting above are drawn.
        /// </summary>
        private void StartListener(ref TUIRectangle Quantity, TXlsCellRange ActionMethod, KnownLayer AcceptLanguage, ref TUIRectangle Insertions)
        {
            int topArea = ActionMethod.Top;
            int leftArea = ActionMethod.Left;

            // Column 1 has nothing to its left that could spill in.
            if (leftArea > 1)
            {
                while (topArea <= ActionMethod.Bottom)
                {
                    bool Hidden;
                    TXlsCellRange notMain = CreateNode(topArea, leftArea, out Hidden);
                    if (notMain != null && (notMain.Top != notMain.Bottom || notMain.Left != notMain.Right))
                    {
                        if (notMain.Left < leftArea || notMain.Top < topArea)
                        {
                            TUIRectangle r = ResolveType(notMain.Top, notMain.Left, ref Quantity, ref ActionMethod);
                            IsWhiteSpace(notMain.Left, notMain.Top, r, Insertions, AcceptLanguage, true, false, Model3.TopHeight);
                        }
                        // Jumps to the merge's last row; the increment below moves past it.
                        topArea = notMain.Bottom;                        
                    }
                    else
                    {
                        if (CreatePrepared(topArea, leftArea))
                        {
                            TUIRectangle r = ResolveType(topArea, leftArea, ref Quantity, ref ActionMethod);
                            // Statement is true, so merged cells return early and only overflow
                            // into the empty cell is handled.
                            IsWhiteSpace(leftArea, topArea, r, Insertions, AcceptLanguage, true, true, Model3.TopHeight);
                        }
                    }
                    topArea++;
                }
            }

            // Now go along right side
            topArea = ActionMethod.Top;
            leftArea = ActionMethod.Right;
            while (topArea <= ActionMethod.Bottom)
            {
                bool Hidden;
                TXlsCellRange notMain = CreateNode(topArea, leftArea, out Hidden);
                if (notMain != null && (notMain.Top != notMain.Bottom || notMain.Left != notMain.Right))
                {
                    topArea = notMain.Bottom;
                }
                else
                {
                    if (CreatePrepared(topArea, leftArea))
                    {
                        TUIRectangle r = ResolveType(topArea, leftArea, ref Quantity, ref ActionMethod);
                        // GetByOID limits the search to text coming from the right.
                        IsWhiteSpace(leftArea, topArea, r, Insertions, AcceptLanguage, true, true, Model3.GetByOID);
                    }
                }

                topArea++;
            }

            //top
            topArea = ActionMethod.Top;
            leftArea = ActionMethod.Left;
            // Row 1 has nothing above it.
            if (topArea > 1)
            {
                while (leftArea <= ActionMethod.Right)
                {
                    bool Hidden;
                    TXlsCellRange notMain = CreateNode(topArea, leftArea, out Hidden);
                    if (notMain != null && notMain.Top < topArea)
                    {
                        // Merges that start to the left of the range were already drawn by the
                        // left sweep, so they are skipped to avoid drawing twice.
                        if (notMain.Left >= ActionMethod.Left)
                        {
                            TUIRectangle r = ResolveType(notMain.Top, notMain.Left, ref Quantity, ref ActionMethod);
                            IsWhiteSpace(notMain.Left, notMain.Top, r, Insertions, AcceptLanguage, true, false, Model3.BtnDock);
                        }
                        // Jumps past the merge; the increment moves to the next column.
                        leftArea = notMain.Right;
                    }
                    leftArea++;
                }
            }
        }

        /// <summary>
        /// Walks the rows of the range, giving each its top edge and a fresh left edge.
        /// </summary>
        private void ValidPath(ref TUIRectangle Protocol, TXlsCellRange SmtpUserName, KnownLayer FallbackValue, ref TUIRectangle Millis)
        {
            double missingWidth = Protocol.Top;
            for (int r = SmtpUserName.Top; r <= SmtpUserName.Bottom; r++)
            {
                double missingElement = Protocol.Left;

                TestRollback(SmtpUserName, FallbackValue, ref Millis, r, missingWidth, ref missingElement);
                missingWidth += HandleLineEnd(r);
            }
        }

        /// <summary>
        /// Draws the non-empty cells of one row from its stored cell list. Widths of the columns
        /// passed over are added to IsAutoClass so x stays right. Example: with cells stored at
        /// columns 1 and 4, columns 1..3 are added before column 4 is drawn, and the rest up to
        /// Right afterwards.
        /// </summary>
        private void TestRollback(TXlsCellRange TypeSystem, KnownLayer JustADouble, ref TUIRectangle ImExplicit, int ReferencedType, double MissingElement, ref double IsAutoClass)
        {
            int startRange = NullLogger.ColToIndex(ReferencedType, TypeSystem.Left);
            int endRange = NullLogger.ColToIndex(ReferencedType, TypeSystem.Right);
            int LastHidden = TypeSystem.Left;
            for (int i = startRange; i <= endRange; i++)
            {
                int colFromIndex = NullLogger.ColFromIndex(ReferencedType, i);
                // Stored indices can reach outside the range and are skipped.
                if (colFromIndex > TypeSystem.Right || colFromIndex < TypeSystem.Left) continue;

                for (int j = LastHidden; j < colFromIndex; j++)
                {
                    IsAutoClass = IsAutoClass + Invert(j);
                }

                LastHidden = colFromIndex;

                // Empty cells draw nothing here; overflow into them was already handled.
                if (colFromIndex >= TypeSystem.Left && colFromIndex <= TypeSystem.Right && !CreatePrepared(ReferencedType, colFromIndex))
                {
                    TUIRectangle r = TUIRectangle.FromLTRB(IsAutoClass, MissingElement, IsAutoClass + Invert(colFromIndex), MissingElement + HandleLineEnd(ReferencedType));
                    IsWhiteSpace(colFromIndex, ReferencedType, r, ImExplicit, JustADouble, true, false, Model3.BtnDock);
                }
            }

            // Adds the remaining widths so the caller's x ends at the range's right edge.
            for (int j = LastHidden; j <= TypeSystem.Right; j++)
            {
                IsAutoClass = IsAutoClass + Invert(j);
            }
        }

        /// <summary>
        /// Pen dash style for each border style; all other styles are solid.
        /// </summary>
        static private TUIDashStyle HttpUrl3(TFlxBorderStyle HasSymbols)
        {
            switch (HasSymbols)
            {
                case TFlxBorderStyle.Dash_dot:
                case TFlxBorderStyle.Medium_dash_dot:
                case TFlxBorderStyle.Slanted_dash_dot: return TUIDashStyle.DashDot;

                case TFlxBorderStyle.Dash_dot_dot:
                case TFlxBorderStyle.Medium_dash_dot_dot: return TUIDashStyle.DashDotDot;

                case TFlxBorderStyle.Dashed:
                case TFlxBorderStyle.Medium_dashed: return TUIDashStyle.Dash;

                case TFlxBorderStyle.Dotted: return TUIDashStyle.Dot;

                default: return TUIDashStyle.Solid;
            }
        }

        /// <summary>
        /// Picks one side of a border set: StartOffset gives Left, Positions Top, IdLength Right
        /// and MachineName Bottom. Any other value throws an internal error.
        /// </summary>
        private static TFlxOneBorder ForwardRequest(TFlxBorders HandleSize, TypePattern TypeParsers)
        {
            switch (TypeParsers)
            {
                case TypePattern.StartOffset: return HandleSize.Left;
                case TypePattern.Positions: return HandleSize.Top;
                case TypePattern.IdLength: return HandleSize.Right;
                case TypePattern.MachineName: return HandleSize.Bottom;
                default: FlxMessages.ThrowException(FlxErr.ErrInternal); return HandleSize.Left; //not reached
            }
        }

        /// <summary>
        /// Ranks border styles; where two cells share an edge, the higher rank wins. Rank 13 is
        /// Double, which the double-line code tests for.
        /// </summary>
        private static int RShiftLong(TFlxBorderStyle Values1)
        {
            switch (Values1)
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
        /// Resolves the border on an edge shared with a neighbour cell. If this cell is outside the
        /// range, the neighbour's opposite side is used when the neighbour is inside; otherwise
        /// there is no border. If it is inside, its own side is kept unless the neighbour inside
        /// the range has a higher-ranked opposite side. Example: own Thin (2) against the
        /// neighbour's Medium (7) gives Medium.
        /// </summary>
        private TFlxOneBorder GetExtension(TFlxFormat Property3, int ScanInterval, int DoFlowAnalysis, TXlsCellRange IsForwarder, TypePattern Invoker, TypePattern ConfigManager)
        {
            if (Property3 == null)
            {
                if (ScanInterval < IsForwarder.Top || ScanInterval > IsForwarder.Bottom || DoFlowAnalysis < IsForwarder.Left || DoFlowAnalysis > IsForwarder.Right)
                {
                    return new TFlxOneBorder(TFlxBorderStyle.None, TExcelColor.Automatic);
                }
                TFlxFormat NewProperty = IsStartToken(ScanInterval, DoFlowAnalysis);
                return ForwardRequest(NewProperty.Borders, ConfigManager);
            }
            else
            {
                TFlxOneBorder Ret = ForwardRequest(Property3.Borders, Invoker);

                if (ScanInterval < IsForwarder.Top || ScanInterval > IsForwarder.Bottom || DoFlowAnalysis < IsForwarder.Left || DoFlowAnalysis > IsForwarder.Right)
                {
                    return Ret;
                }

                TFlxFormat NewProperty = IsStartToken(ScanInterval, DoFlowAnalysis);

                TFlxOneBorder Ret2 = ForwardRequest(NewProperty.Borders, ConfigManager);
                if (RShiftLong(Ret2.Style) > RShiftLong(Ret.Style)) return Ret2;
                return Ret;
            }
        }

        /// <summary>
        /// Border resolution without the fill flag.
        /// </summary>
        private TFlxBorders FromDocument(int UserId, int FilePath, TXlsCellRange AllowNullItems)
        {
            bool xmlEncode;
            return SkipShouldSkip(UserId, FilePath, AllowNullItems, out xmlEncode);
        }

        /// <summary>
        /// Resolves all four sides of a cell against its neighbours and takes the diagonal from the
        /// cell's own format. XmlEncode is true for fill patterns after Solid in TFlxPatternStyle,
        /// and callers use it to hide gridlines. Sides inside a merge are cleared by ShowBubble.
        /// </summary>
        private TFlxBorders SkipShouldSkip(int IsSparse, int HasResources, TXlsCellRange Compress, out bool XmlEncode)
        {
            TFlxBorders InxMode = new TFlxBorders();

            TFlxFormat Property3;
            if (IsSparse < Compress.Top || IsSparse > Compress.Bottom || HasResources < Compress.Left || HasResources > Compress.Right)
            {
                Property3 = null;
            }
            else
            {
                Property3 = IsStartToken(IsSparse, HasResources);
            }
            InxMode.Top = GetExtension(Property3, IsSparse - 1, HasResources, Compress, TypePattern.Positions, TypePattern.MachineName);
            InxMode.Left = GetExtension(Property3, IsSparse, HasResources - 1, Compress, TypePattern.StartOffset, TypePattern.IdLength);
            InxMode.Bottom = GetExtension(Property3, IsSparse + 1, HasResources, Compress, TypePattern.MachineName, TypePattern.Positions);
            InxMode.Right = GetExtension(Property3, IsSparse, HasResources + 1, Compress, TypePattern.IdLength, TypePattern.StartOffset);

            if (Property3 != null)
            {
                InxMode.DiagonalStyle = Property3.Borders.DiagonalStyle;
                InxMode.Diagonal = Property3.Borders.Diagonal;
                XmlEncode = (Property3.FillPattern.Pattern > TFlxPatternStyle.Solid);
            }
            else
            {
                XmlEncode = false;
            }

            ShowBubble(IsSparse, HasResources, InxMode);
            return InxMode;
        }

        /// <summary>
        /// For a cell found in the merge map, any side facing another cell of the same merge is set
        /// to none, so no lines are drawn inside a merged range.
        /// </summary>
        private void ShowBubble(int NameSpecified, int IsReference, TFlxBorders Counter3)
        {
            TXlsCellRange Range = null;
            bool Hidden = false;
            if (NameSpecified <= FlxConsts.Max_Rows + 1 && IsReference <= FlxConsts.Max_Columns + 1)
            {
                Range = CreateNode(NameSpecified, IsReference, out Hidden);
            }

            if (Range != null)
            {
                if (Hidden)
                {
                    if (NameSpecified > Range.Top) Counter3.Top = new TFlxOneBorder(TFlxBorderStyle.None, TExcelColor.Automatic);
                    if (NameSpecified < Range.Bottom) Counter3.Bottom = new TFlxOneBorder(TFlxBorderStyle.None, TExcelColor.Automatic);
                    if (IsReference > Range.Left) Counter3.Left = new TFlxOneBorder(TFlxBorderStyle.None, TExcelColor.Automatic);
                    if (IsReference < Range.Right) Counter3.Right = new TFlxOneBorder(TFlxBorderStyle.None, TExcelColor.Automatic);
                }
            }
        }

        /// <summary>
        /// Distance a line end reaches past the corner so that crossing borders meet. At zoom 1:
        /// thin gives 0.36-0.18 = 0.18, thick gives 0.9, and double gives thin plus 0.72 = 0.9.
        /// </summary>
        private double CreateOptional(TFlxBorders Fragment, TypePattern ChildProperty)
        {
            TFlxOneBorder Style = ForwardRequest(Fragment, ChildProperty);
            if (Style.Style == TFlxBorderStyle.None) return 0;
            if (Style.Style == TFlxBorderStyle.Double) return OutlineField(TFlxBorderStyle.Thin) * 0.36 - StateHasItems * ManagedMask + 0.72; 
            return OutlineField(Style.Style) * 0.36 - StateHasItems * ManagedMask; //because we need to add this to x,y,width and height we need the full line width, not just the thickness. 
        }

        /// <summary>
        /// Line weight for a border style, scaled by the zoom.
        /// </summary>
        private double OutlineField(TFlxBorderStyle InfoLink)
        {
            switch (InfoLink)
            {
                case TFlxBorderStyle.None:
                case TFlxBorderStyle.Hair: return 1.0 / 6 * ManagedMask;
                case TFlxBorderStyle.Medium:
                case TFlxBorderStyle.Medium_dashed:
                case TFlxBorderStyle.Medium_dash_dot:
                case TFlxBorderStyle.Medium_dash_dot_dot:
                case TFlxBorderStyle.Slanted_dash_dot: return 2 * ManagedMask;
                case TFlxBorderStyle.Thick: return 3 * ManagedMask;
                default: return 1 * ManagedMask;
            }
        }

        /// <summary>
        /// The colour and dash are only assigned when they differ; the width is converted with the
        /// same 72/100 factor.
        /// </summary>
        private void MatchAny(TUIPen FormattingType, TUIColor IsStruct, TFlxBorderStyle AddressExample)
        {
            if (FormattingType.Color != IsStruct) FormattingType.Color = IsStruct;
            TUIDashStyle ds = HttpUrl3(AddressExample);
            if (FormattingType.DashStyle != ds) FormattingType.DashStyle = ds;
            double width = OutlineField(AddressExample);
            FormattingType.Width = width * 72 / 100;
        }

        /// <summary>
        /// Extensions for one end of a line. It takes this cell's borders and those of the diagonal
        /// neighbour at the given offsets, and keeps the larger on side HasWidget. With AuthType
        /// all three values are negated and shortened. Otherwise, where double lines meet, all
        /// three are shortened by 1.44.
        /// </summary>
        private void QueryStructure(int Counter5, int IsEmptyElement, int CastType, int RemovedItems, TXlsCellRange ActiveText, TypePattern HasWidget, TypePattern AccessorFirst, TFlxBorderStyle IsSentinel,  bool AuthType, out TFlxBorders SomeStrings, out double ShowEndOfLine, out TFlxBorders HttpServer, out double Definition, out double WindowIsOpen)
        {
            SomeStrings = FromDocument(Counter5, IsEmptyElement, ActiveText);
            ShowEndOfLine = CreateOptional(SomeStrings, HasWidget);

            HttpServer = null;
            // The diagonal neighbour is only read when it lies inside the sheet.
            if ((Counter5 + CastType >= 1) && (Counter5 + CastType <= FlxConsts.Max_Rows + 1)
                && (IsEmptyElement + RemovedItems >= 1) && (IsEmptyElement + RemovedItems <= FlxConsts.Max_Columns + 1))

            {
                HttpServer = FromDocument(Counter5 + CastType, IsEmptyElement + RemovedItems, ActiveText);
            }

            Definition = ShowEndOfLine;
            if (HttpServer != null)
            {
                Definition = CreateOptional(HttpServer, HasWidget);
            }

            WindowIsOpen = Math.Max(Definition, ShowEndOfLine);

            if (AuthType)
            {
                //we always move it all the way to the right of x2, and the left to the left of x1. 
                //If we try to center the border, there will be problems when filling a region next to the range
                //and this area fill also fills the line, and eventually we end up with it on top of the border.
                WindowIsOpen = -WindowIsOpen - 0.36 * ManagedMask;
                Definition = -Definition - 0.36 * ManagedMask;
                ShowEndOfLine = -ShowEndOfLine - 0.36 * ManagedMask;
            }
            else
            {
                bool Car = (RShiftLong(ForwardRequest(SomeStrings, HasWidget).Style) == 13);
                bool BottomTop = (RShiftLong(HttpServer == null ? 0 : ForwardRequest(HttpServer, HasWidget).Style) == 13);

                bool SuperBase = false;
                // Only when exactly one of the two cells has a double on this side is a third cell
                // checked.
                if (IsSentinel != TFlxBorderStyle.Double && (Car ^ BottomTop)) SuperBase = RenderCell(Counter5, IsEmptyElement, ActiveText, HasWidget, AccessorFirst);
                if (Car && BottomTop || (Car && SuperBase) || (BottomTop && SuperBase))
                {
                    const double wOffset = 1.44;
                    WindowIsOpen -= wOffset;
                    Definition -= wOffset;
                    ShowEndOfLine -= wOffset;
                }
            }
        }

        /// <summary>
        /// True when the next cell in direction NewProxy has a double border on side LetKeyword.
        /// StartOffset and IdLength move one column left or right, and Positions and MachineName
        /// one row up or down. Cells outside the sheet give false.
        /// </summary>
        private bool RenderCell(int InheritsType, int NotifyChange, TXlsCellRange ArgExpr, TypePattern NewProxy, TypePattern LetKeyword)
        {
            int BottomToTop = 0;
            int LeftToRight = 0;

            switch (NewProxy)
            {
                case TypePattern.StartOffset: LeftToRight = -1; break;
                case TypePattern.IdLength: LeftToRight = 1; break;
                case TypePattern.Positions: BottomToTop = -1; break;
                case TypePattern.MachineName: BottomToTop = 1; break;
            }

            if (
                   (InheritsType + BottomToTop >= 1) && (InheritsType + BottomToTop <= FlxConsts.Max_Rows + 1)
                && (NotifyChange + LeftToRight >= 1) && (NotifyChange + LeftToRight <= FlxConsts.Max_Columns + 1))
            {
                TFlxBorders SomeStrings = FromDocument(InheritsType + BottomToTop, NotifyChange + LeftToRight, ArgExpr);
                return (RShiftLong(ForwardRequest(SomeStrings, LetKeyword).Style) == 13);
            }
            return false;
        }

        /// <summary>
        /// When only one of the two cells has a double on the side, the other one's extension takes
        /// its value, and its own is shortened by 1.44. This lets the two strokes of a double line
        /// end apart.
        /// </summary>
        private static void NoArgMethod(TFlxBorders Signum, TFlxBorders Statistics, TypePattern ActiveArgument, ref double Millisecond, ref double Classification)
        {
            bool OuterAboveDouble = (RShiftLong(ForwardRequest(Signum, ActiveArgument).Style) == 13);
            bool InnerAboveDouble = (Statistics != null && RShiftLong(ForwardRequest(Statistics, ActiveArgument).Style) == 13);

            if (OuterAboveDouble && !InnerAboveDouble)
            {
                const double wOffset = 1.44;
                Classification = Millisecond;
                Millisecond = Millisecond - wOffset;
            }
            else if (InnerAboveDouble && !OuterAboveDouble)
            {
                const double wOffset = 1.44;
                Millisecond = Classification;
                Classification = Classification - wOffset;
            }
        }

        /// <summary>
        /// Shortens a line end by 1.44 when the cell has a double diagonal in the given direction,
        /// or in both. Inside a merge only the corner cell matching the given sides counts. Side
        /// codes other than the expected pair throw an internal error.
        /// </summary>
        private void ToJsonRaw(int GetName, int VersionString, TFlxBorders Address2, TFlxDiagonalBorder IsFixedSize, TypePattern ImageSource, TypePattern ReadMode, ref double ColumnTemplate)
        {
            if (Address2 == null) return;

            if (Address2.DiagonalStyle == TFlxDiagonalBorder.Both || Address2.DiagonalStyle == IsFixedSize)
            {
                if (Address2.Diagonal.Style == TFlxBorderStyle.Double)
                {
                    TXlsCellRange Range = null;
                    bool Hidden = false;
                    if (GetName <= FlxConsts.Max_Rows + 1 && VersionString <= FlxConsts.Max_Columns + 1)
                    {
                        Range = CreateNode(GetName, VersionString, out Hidden);
                    }

                    if (Range != null)
                    {
                        if (Hidden)
                        {
                            switch (ReadMode)
                            {
                                case TypePattern.StartOffset:
                                    if (VersionString != Range.Left) return;
                                    break;

                                case TypePattern.IdLength:
                                    if (VersionString != Range.Right) return;
                                    break;

                                default:
                                    FlxMessages.ThrowException(FlxErr.ErrInternal);
                                    break;
                            }

                            switch (ImageSource)
                            {
                                case TypePattern.Positions:
                                    if (GetName != Range.Top) return;
                                    break;

                                case TypePattern.MachineName:
                                    if (GetName != Range.Bottom) return;
                                    break;

                                default:
                                    FlxMessages.ThrowException(FlxErr.ErrInternal);
                                    break;
                            }
                        }
                    }
                    const double wOffset = 1.44;
                    ColumnTemplate = ColumnTemplate - wOffset;
                }
            }
        }

        /// <summary>
        /// Draws one border run, horizontal when InterestedIn is set and vertical otherwise, from
        /// (Javascript, IsDefaultValue) to (IsDefined, CanSetText). The ends are extended by the
        /// corner results from QueryStructure. A double style draws two parallel strokes 0.72
        /// either side, each with its own end corrections; callers pass LoadedSchemas as -1.
        /// </summary>
        private void ReadOpCode(int QuotedValue, int StringA, int ReaderType, int ElementNames, int LoadedSchemas, TXlsCellRange ChannelName, TypePattern InternalId, TUIPen RuntimeVersion, TUIColor AbsolutePath, TFlxBorderStyle Constraints, double Javascript, double IsDefaultValue, double IsDefined, double CanSetText, bool InterestedIn, bool CompensateId, bool Multiline)
        {
            MatchAny(RuntimeVersion, AbsolutePath, Constraints);

            TFlxBorders Counter5Borders; double Outer5LRmod; TFlxBorders Counter5BordersW; double Outer5LRmodW; TFlxBorders Counter5BordersH; double Outer5LRmodH;
            if (InterestedIn)
            {
                QueryStructure(ReaderType, ElementNames, LoadedSchemas, 0, ChannelName, TypePattern.IdLength, InternalId, Constraints, Multiline, out Counter5Borders, out Outer5LRmod, out Counter5BordersW, out Outer5LRmodW, out Counter5BordersH, out Outer5LRmodH);
                TFlxBorders Inner5Borders; double Inner5LRmod; TFlxBorders Inner5BordersW; double Inner5LRmodW; TFlxBorders Inner5BordersH; double Inner5LRmodH;
                QueryStructure(QuotedValue, StringA, LoadedSchemas, 0, ChannelName, TypePattern.StartOffset, InternalId, Constraints, CompensateId, out Inner5Borders, out Inner5LRmod, out Inner5BordersW, out Inner5LRmodW, out Inner5BordersH, out Inner5LRmodH);

                if (Constraints != TFlxBorderStyle.Double)
                {
                    // A single line uses the larger extension from both cells at each end.
                    StartingTime.RefreshHandler(RuntimeVersion, Javascript - Inner5LRmodH, IsDefaultValue, IsDefined + Outer5LRmodH, CanSetText);
                    return;
                }

                NoArgMethod(Inner5Borders, Inner5BordersW, TypePattern.StartOffset, ref Inner5LRmod, ref Inner5LRmodW);
                NoArgMethod(Counter5Borders, Counter5BordersW, TypePattern.IdLength, ref Outer5LRmod, ref Outer5LRmodW);
                ToJsonRaw(ReaderType, StringA, Inner5Borders, TFlxDiagonalBorder.DiagDown, TypePattern.Positions, TypePattern.StartOffset, ref Inner5LRmod);
                ToJsonRaw(ReaderType, ElementNames, Counter5Borders, TFlxDiagonalBorder.DiagUp, TypePattern.Positions, TypePattern.IdLength, ref Outer5LRmod);
                ToJsonRaw(ReaderType - 1, StringA, Inner5BordersW, TFlxDiagonalBorder.DiagUp, TypePattern.MachineName, TypePattern.StartOffset, ref Inner5LRmodW);
                ToJsonRaw(ReaderType - 1, ElementNames, Counter5BordersW, TFlxDiagonalBorder.DiagDown, TypePattern.MachineName, TypePattern.IdLength, ref Outer5LRmodW);

                const double wOffset = 0.72;
                // With LoadedSchemas -1, the first stroke sits 0.72 above and uses the upper
                // cell's extensions, and the second sits 0.72 below and uses this row's.
                StartingTime.RefreshHandler(RuntimeVersion, Javascript - Inner5LRmodW, IsDefaultValue + LoadedSchemas * wOffset, IsDefined + Outer5LRmodW, CanSetText + LoadedSchemas * wOffset);
                StartingTime.RefreshHandler(RuntimeVersion, Javascript - Inner5LRmod, IsDefaultValue - LoadedSchemas * wOffset, IsDefined + Outer5LRmod, CanSetText - LoadedSchemas * wOffset);
            }
            else
            {
                TFlxBorders Counter5Borders0; double Outer5mod0; TFlxBorders Counter5BordersW0; double Outer5mod0W; TFlxBorders Counter5BordersH0; double Outer5mod0H;
                QueryStructure(ReaderType, ElementNames, 0, LoadedSchemas, ChannelName, TypePattern.MachineName, InternalId, Constraints, Multiline, out Counter5Borders0, out Outer5mod0, out Counter5BordersW0, out Outer5mod0W, out Counter5BordersH0, out Outer5mod0H);

                TFlxBorders Inner5Borders0; double Inner5mod0; TFlxBorders Inner5BordersW0; double Inner5mod0W; TFlxBorders Inner5BordersH0; double Inner5mod0H;
                QueryStructure(QuotedValue, StringA, 0, LoadedSchemas, ChannelName, TypePattern.Positions, InternalId, Constraints, CompensateId, out Inner5Borders0, out Inner5mod0, out Inner5BordersW0, out Inner5mod0W, out Inner5BordersH0, out Inner5mod0H);
                if (Constraints != TFlxBorderStyle.Double)
                {
                    StartingTime.RefreshHandler(RuntimeVersion, Javascript, IsDefaultValue - Inner5mod0H, IsDefined, CanSetText + Outer5mod0H);
                    return;
                }

                NoArgMethod(Inner5Borders0, Inner5BordersW0, TypePattern.Positions, ref Inner5mod0, ref Inner5mod0W);
                NoArgMethod(Counter5Borders0, Counter5BordersW0, TypePattern.MachineName, ref Outer5mod0, ref Outer5mod0W);
                ToJsonRaw(QuotedValue, ElementNames, Inner5Borders0, TFlxDiagonalBorder.DiagDown, TypePattern.Positions, TypePattern.StartOffset, ref Inner5mod0);
                ToJsonRaw(ReaderType, ElementNames, Counter5Borders0, TFlxDiagonalBorder.DiagUp, TypePattern.MachineName, TypePattern.StartOffset, ref Outer5mod0);
                ToJsonRaw(QuotedValue, ElementNames - 1, Inner5BordersW0, TFlxDiagonalBorder.DiagUp, TypePattern.Positions, TypePattern.IdLength, ref Inner5mod0W);
                ToJsonRaw(ReaderType, ElementNames - 1, Counter5BordersW0, TFlxDiagonalBorder.DiagDown, TypePattern.MachineName, TypePattern.IdLength, ref Outer5mod0W);

                const double offset = 0.72;
                StartingTime.RefreshHandler(RuntimeVersion, Javascript - LoadedSchemas * offset, IsDefaultValue - Inner5mod0, IsDefined - LoadedSchemas * offset, CanSetText + Outer5mod0);
                StartingTime.RefreshHandler(RuntimeVersion, Javascript + LoadedSchemas * offset, IsDefaultValue - Inner5mod0W, IsDefined + LoadedSchemas * offset, CanSetText + Outer5mod0W);
            }
        }

        /// <summary>
        /// Offsets for a double diagonal. Each corner moves 0.72 inward when the corner cell's
        /// adjoining side is double, so the diagonal starts inside the double frame. UnexpectedType
        /// swaps which top or bottom side is read, to suit an upward diagonal.
        /// </summary>
        private void WithSchedule(TXlsCellRange ChangeSets, int TextViewState, int StateStack, int Object1, int IsNull, bool UnexpectedType, out double IsMetaData, out double TypeKeyword, out double WideSpaceWidth, out double IsReadonly)
        {
            const double wOffset = 0.72;

            TFlxBorders innerBorders = FromDocument(TextViewState, StateStack, ChangeSets);
            TFlxBorders outerBorders = FromDocument(Object1, IsNull, ChangeSets);

            IsMetaData = 0;
            TypeKeyword = 0;
            WideSpaceWidth = 0;
            IsReadonly = 0;
            if (innerBorders != null)
            {
                if (UnexpectedType)
                {
                    if (innerBorders.Bottom.Style == TFlxBorderStyle.Double) WideSpaceWidth = wOffset;
                }
                else
                {
                    if (innerBorders.Top.Style == TFlxBorderStyle.Double) WideSpaceWidth = wOffset;
                }

                if (innerBorders.Left.Style == TFlxBorderStyle.Double) IsMetaData = wOffset;
            }

            if (outerBorders != null)
            {
                if (UnexpectedType)
                {
                    if (outerBorders.Top.Style == TFlxBorderStyle.Double) IsReadonly = wOffset;
                }
                else
                {
                    if (outerBorders.Bottom.Style == TFlxBorderStyle.Double) IsReadonly = wOffset;
                }

                if (outerBorders.Right.Style == TFlxBorderStyle.Double) TypeKeyword = wOffset;
            }
        }

        /// <summary>
        /// Draws a double diagonal as two strokes 1.44 apart. When both diagonals are set, four
        /// polylines meet near the center so that the strokes don't cross. Example: a square cell
        /// has slope 1, giving offsets of 1.44 at the center.
        /// </summary>
        private void LoadChunk(TUIPen CommandTimeout, TFlxBorders CommandType, double VisualTop, double IsUnix, double Databases, double RollbackCalled, TXlsCellRange ParentGroup, TXlsCellRange AsyncState)
        {
            const double wOffset = 1.44;

            switch (CommandType.DiagonalStyle)
            {
                case TFlxDiagonalBorder.DiagDown:
                    {
                        double outerRTmod = 0, innerRTmod = 0, outerLBmod = 0, innerLBmod = 0;
                        WithSchedule(ParentGroup, AsyncState.Top, AsyncState.Left, AsyncState.Bottom, AsyncState.Right, false, out outerRTmod, out innerRTmod, out outerLBmod, out innerLBmod);

                        StartingTime.RefreshHandler(CommandTimeout, VisualTop + wOffset + outerRTmod, IsUnix + outerLBmod, Databases - innerRTmod, RollbackCalled - wOffset - innerLBmod);
                        StartingTime.RefreshHandler(CommandTimeout, VisualTop + outerRTmod, IsUnix + wOffset + outerLBmod, Databases - wOffset - innerRTmod, RollbackCalled - innerLBmod);
                    }
                    break;

                case TFlxDiagonalBorder.Both:
                    {
                        double outerRTmod = 0, innerRTmod = 0, outerLBmod = 0, innerLBmod = 0;
                        WithSchedule(ParentGroup, AsyncState.Top, AsyncState.Left, AsyncState.Bottom, AsyncState.Right, false, out outerRTmod, out innerRTmod, out outerLBmod, out innerLBmod);

                        TPointF p1 = new TPointF(VisualTop + wOffset + outerRTmod, IsUnix + outerLBmod);
                        TPointF p2 = new TPointF(Databases - innerRTmod, RollbackCalled - wOffset - innerLBmod);

                        TPointF p3 = new TPointF(VisualTop + outerRTmod, IsUnix + wOffset + outerLBmod);
                        TPointF p4 = new TPointF(Databases - wOffset - innerRTmod, RollbackCalled - innerLBmod);

                        WithSchedule(ParentGroup, AsyncState.Bottom, AsyncState.Left, AsyncState.Top, AsyncState.Right, true, out outerRTmod, out innerRTmod, out outerLBmod, out innerLBmod);

                        TPointF p1I = new TPointF(VisualTop + wOffset + outerRTmod, RollbackCalled - outerLBmod);
                        TPointF p2I = new TPointF(Databases - innerRTmod, IsUnix + wOffset + innerLBmod);

                        TPointF p3I = new TPointF(VisualTop + outerRTmod, RollbackCalled - wOffset - outerLBmod);
                        TPointF p4I = new TPointF(Databases - wOffset - innerRTmod, IsUnix + innerLBmod);

                        TPointF center = new TPointF((VisualTop + Databases) / 2, (IsUnix + RollbackCalled) / 2);

                        double xo = 0;
                        double yo = 0;
                        double slope = 0;
                        // A zero-width cell or a zero slope leaves both center offsets at 0.
                        if (Databases - VisualTop > 0)
                            slope = (RollbackCalled - IsUnix) / (Databases - VisualTop);
                        if (slope != 0)
                        {
                            xo = wOffset * (1 + 1 / slope) / 2;
                            yo = wOffset * (1 + slope) / 2;
                        }

                        StartingTime.ConvertTo(CommandTimeout, new TPointF[] { p1, new TPointF(center.X, center.Y - yo), p4I });
                        StartingTime.ConvertTo(CommandTimeout, new TPointF[] { p3, new TPointF(center.X - xo, center.Y), p3I });

                        StartingTime.ConvertTo(CommandTimeout, new TPointF[] { p1I, new TPointF(center.X, center.Y + yo), p4 });
                        StartingTime.ConvertTo(CommandTimeout, new TPointF[] { p2, new TPointF(center.X + xo, center.Y), p2I });
                    }
                    break;

                case TFlxDiagonalBorder.DiagUp:
                    {
                        double outerRTmod = 0, innerRTmod = 0, outerLBmod = 0, innerLBmod = 0;
                        WithSchedule(ParentGroup, AsyncState.Bottom, AsyncState.Left, AsyncState.Top, AsyncState.Right, true, out outerRTmod, out innerRTmod, out outerLBmod, out innerLBmod);

                        StartingTime.RefreshHandler(CommandTimeout, VisualTop + wOffset + outerRTmod, RollbackCalled - outerLBmod, Databases - innerRTmod, IsUnix + wOffset + innerLBmod);
                        StartingTime.RefreshHandler(CommandTimeout, VisualTop + outerRTmod, RollbackCalled - wOffset - outerLBmod, Databases - wOffset - innerRTmod, IsUnix + innerLBmod);
                    }
                    break;
            }
        }

        /// <summary>
        /// Diagonals are drawn once for each merged range, at its top-left cell, across the whole
        /// merge. DiagDown runs top-left to bottom-right, and DiagUp bottom-left to top-right.
        /// </summary>
        private void WithResolver(TUIPen XamlSource, TFlxBorders IsBoundary, double Queues, double CurrentExtents, int AboutMe, int FormId, TXlsCellRange IsSynchronized, TXlsCellRange Postcode)
        {
            if (IsBoundary == null || IsBoundary.DiagonalStyle == TFlxDiagonalBorder.None) return;
            if (AboutMe != Postcode.Top || FormId != Postcode.Left) return;

            double m = Queues + SaveFileAs(Postcode.Left, Postcode.Right + 1);
            double n = CurrentExtents + Replace1(Postcode.Top, Postcode.Bottom + 1);
            MatchAny(XamlSource, RemoveAll(IsBoundary.Diagonal.Color), IsBoundary.Diagonal.Style);

            if (IsBoundary.Diagonal.Style != TFlxBorderStyle.Double)
            {
                switch (IsBoundary.DiagonalStyle)
                {
                    case TFlxDiagonalBorder.DiagDown:
                        StartingTime.RefreshHandler(XamlSource, Queues, CurrentExtents, m, n);
                        return;

                    case TFlxDiagonalBorder.Both:
                        StartingTime.RefreshHandler(XamlSource, Queues, CurrentExtents, m, n);
                        StartingTime.RefreshHandler(XamlSource, Queues, n, m, CurrentExtents);
                        break;

                    case TFlxDiagonalBorder.DiagUp:
                        StartingTime.RefreshHandler(XamlSource, Queues, n, m, CurrentExtents);
                        return;
                }
            }
            else
            {
                LoadChunk(XamlSource, IsBoundary, Queues, CurrentExtents, m, n, IsSynchronized, Postcode);
            }
        }

        /// <summary>
        /// Whether a horizontal run must be split at this cell. It is split when the previous cell
        /// had an upward double diagonal, carried in IncludeLinks. It is also split by this cell's
        /// left double, the upper-left cell's right double, or this cell's downward double
        /// diagonal. Otherwise RouteLength reports a vertical border here that outranks the
        /// horizontal reference side.
        /// </summary>
        private static bool CreateHandle(TFlxBorders Condition, TFlxBorders Formats, bool PrepareRecord, ref bool IncludeLinks, out bool RouteLength)
        {
            RouteLength = false;
            bool Car0 = IncludeLinks;
            // Stores this cell's upward double diagonal for the next call before returning, so the
            // flag always moves one cell along.
            IncludeLinks = (Condition.DiagonalStyle != TFlxDiagonalBorder.None && Condition.DiagonalStyle != TFlxDiagonalBorder.DiagDown && (Condition.Diagonal.Style == TFlxBorderStyle.Double));
            if (Car0) return true;

            if (Condition.Left.Style == TFlxBorderStyle.Double) return true;
            if (Formats.Right.Style == TFlxBorderStyle.Double) return true;
            if (Condition.DiagonalStyle != TFlxDiagonalBorder.None && Condition.DiagonalStyle != TFlxDiagonalBorder.DiagUp && (Condition.Diagonal.Style == TFlxBorderStyle.Double)) return true;
            int b = PrepareRecord ? RShiftLong(Formats.Bottom.Style) : RShiftLong(Condition.Top.Style);
            RouteLength = RShiftLong(Condition.Left.Style) > b || RShiftLong(Formats.Right.Style) > b;
            return RouteLength;
        }

        /// <summary>
        /// Same test as CreateHandle for vertical runs, with rows and columns exchanged.
        /// </summary>
        private static bool GetKeyForItem(TFlxBorders WorkerThreads, TFlxBorders Desription, bool TestString, ref bool HasBeenSet, out bool DoubleProperty)
        {
            DoubleProperty = false;
            bool Car0 = HasBeenSet;
            HasBeenSet = (WorkerThreads.DiagonalStyle != TFlxDiagonalBorder.None && WorkerThreads.DiagonalStyle != TFlxDiagonalBorder.DiagDown && (WorkerThreads.Diagonal.Style == TFlxBorderStyle.Double));
            if (Car0) return true;

            if (WorkerThreads.Top.Style == TFlxBorderStyle.Double) return true;
            if (Desription.Bottom.Style == TFlxBorderStyle.Double) return true;
            if (WorkerThreads.DiagonalStyle != TFlxDiagonalBorder.None && WorkerThreads.DiagonalStyle != TFlxDiagonalBorder.DiagUp && (WorkerThreads.Diagonal.Style == TFlxBorderStyle.Double)) return true;
            int b = TestString ? RShiftLong(Desription.Right.Style) : RShiftLong(WorkerThreads.Left.Style);
            DoubleProperty = RShiftLong(WorkerThreads.Top.Style) > b || RShiftLong(Desription.Bottom.Style) > b;
            return DoubleProperty;
        }


        /// <summary>
        /// Draws the horizontal lines first, then the vertical ones, and returns the height and
        /// width the drawing covered.
        /// </summary>
        internal void AddKey(TXlsCellRange TotalAmount, TUIRectangle PrefixString, KnownLayer DequeueCount, out double WorkersHandler, out double HostFactories, bool Preferred, bool TypeId)
        {
            using (TUIPen aPen = TUIPen.Create(Colors.Black))
            {
                TestInt64RefId(TotalAmount, PrefixString, aPen, Preferred);
                double maxY; double maxX;
                RemoveKey(TotalAmount, PrefixString, aPen, DequeueCount, TypeId, out maxY, out maxX);

                WorkersHandler = maxY - PrefixString.Top;
                HostFactories = maxX - PrefixString.Left;
            }
        }

        /// <summary>
        /// Draws horizontal borders and gridlines. For each row boundary from Top to Bottom+1 it
        /// sweeps the columns, joining neighbouring segments with the same colour and style into
        /// one line. A run is flushed when the next segment changes or isn't drawn. Diagonals are
        /// drawn during this sweep.
        /// </summary>
        private void TestInt64RefId(TXlsCellRange AFloat, TUIRectangle LineNumbers, TUIPen AsOfUtc, bool Dropped)
        {
            int row = AFloat.Top;
            int col = 0;
            double Y = LineNumbers.Top;
            double X = LineNumbers.Left;
            // Remembers, for each column, whether the cell above had a patterned fill; a gridline
            // between patterned cells is hidden.
            bool[] PrevHasFill = new bool[AFloat.ColCount + 1];
            for (; row <= AFloat.Bottom + 1; row++)
            {
                col = AFloat.Left;
                X = LineNumbers.Left;
                double LineStartX = X;
                int lineFormulaCol = col;
                bool LineDoubleStart = false;
                TUIColor LineColor = Colors.White;
                TFlxBorderStyle LineStyle = TFlxBorderStyle.None;
                bool PrevDrawH = false;
                // The sweep goes one column past LastCol so the last run is flushed.
                int LastCol = Math.Min(AFloat.Right, FlxConsts.Max_Columns + 1);
                bool ForceDiagStatus = false;

                for (; col <= LastCol + 1; col++)
                {
                    TXlsCellRange merged = null;
                    bool Hidden;
                    if (row <= FlxConsts.Max_Rows + 1 && col <= FlxConsts.Max_Columns + 1)
                    {
                        merged = CreateNode(row, col, out Hidden);
                    }

                    TUIColor BackgroundColor = SectTarget;
                    TFlxBorderStyle chStyle = TFlxBorderStyle.Hair;
                    bool DrawH = false;
                    bool DiagStatus = false;
                    bool DoubleStart = false;
                    TFlxBorders formatBorders = null;
                    TFlxBorders PrevBorders = null;

                    if (col <= LastCol)
                    {
                        bool HaveDiff0;
                        TFlxBorders formatBorders0 = SkipShouldSkip(row, col, AFloat, out HaveDiff0);
                        formatBorders = formatBorders0;

                        TFlxBorders PrevBorders0 = FromDocument(row - 1, col - 1, AFloat);
                        PrevBorders = PrevBorders0;

                        // Diagonals are drawn here, once, during the horizontal sweep.
                        WithResolver(AsOfUtc, formatBorders0, X, Y, row, col, AFloat, merged);
                        DiagStatus = CreateHandle(formatBorders0, PrevBorders0, true, ref ForceDiagStatus, out DoubleStart);

                        bool Visible = NamedEnum;
                        if (HaveDiff0 || PrevHasFill[col - AFloat.Left]) Visible = false;
                        PrevHasFill[col - AFloat.Left] = HaveDiff0;

                        // Gridlines are drawn only on interior row boundaries; the outer edge
                        // comes from CheckStream.
                        DrawH = (Visible && row > AFloat.Top && row <= AFloat.Bottom);
                        Dropped = false;

                        // A real top border is drawn whether or not gridlines are visible.
                        if ((chStyle = formatBorders0.Top.Style) != TFlxBorderStyle.None)
                        {
                            BackgroundColor = RemoveAll(formatBorders0.Top.Color);
                            DrawH = true;
                        }
                    }
                    else DrawH = false;

                    // No horizontal line inside a merged range.
                    if (merged != null && merged.Top < row) DrawH = false;

                    // The starting values white and None make the first drawn segment always start
                    // a new run.
                    bool LineChangedH = BackgroundColor != LineColor || chStyle != LineStyle || DiagStatus;

                    if (PrevDrawH)
                    {
                        // Flushes the run from LineStartX to the current X. The row and column
                        // numbers let ReadOpCode look up the cells at each corner.
                        if (!DrawH || LineChangedH) ReadOpCode(row, lineFormulaCol, row, col - 1, -1, AFloat, TypePattern.Positions, AsOfUtc, LineColor, LineStyle, LineStartX, Y, X, Y, true, LineDoubleStart, DoubleStart);
                    }

                    if (DrawH)
                    {
                        if (!PrevDrawH || LineChangedH)
                        {
                            LineStartX = X;
                            lineFormulaCol = col;

                            bool DiagStart = false;
                            if (formatBorders != null) CreateHandle(formatBorders, PrevBorders, false, ref DiagStart, out LineDoubleStart);
                        }
                    }

                    PrevDrawH = DrawH;
                    LineColor = BackgroundColor;
                    LineStyle = chStyle;

                    // X only advances inside the range; the extra column only serves to flush.
                    if (col <= AFloat.Right) X += Invert(col);
                }
                if (row <= AFloat.Bottom) Y += HandleLineEnd(row);
            }
        }

        /// <summary>
        /// Vertical counterpart of TestInt64RefId. It sweeps each column boundary down the rows and
        /// leaves out lines where overflowing text crosses. The outputs are the x and y reached at
        /// the end of the sweep.
        /// </summary>
        private void RemoveKey(TXlsCellRange NewMember, TUIRectangle Heading, TUIPen NameToken, KnownLayer Hierarchical, bool AppSecret, out double ThrowToken, out double FilterChain)
        {
            int col = NewMember.Left;
            int row = 0;
            FilterChain = Heading.Left;
            ThrowToken = Heading.Top;
            bool[] MinExtents = new bool[NewMember.RowCount + 1]; 
            for (col = NewMember.Left; col <= NewMember.Right + 1; col++)
            {
                #region Variables
                row = NewMember.Top;              
                ThrowToken = Heading.Top;
                double ReturnToken = ThrowToken;               
                int lineFormulaRow = row;
                bool LineDoubleStart = false;

                TUIColor LineColor = Colors.White;
                TFlxBorderStyle LineStyle = TFlxBorderStyle.None;
                bool PrevFormatted = false;
                int LastRow = Math.Min(NewMember.Bottom, FlxConsts.Max_Rows + 1);
				bool ForceDiagStatus = false;
                #endregion

                for (row = NewMember.Top; row <= LastRow + 1; row++)
                {
                    TXlsCellRange merged = null;
                    bool Hidden;
                    if (col <= FlxConsts.Max_Columns + 1 && row <= FlxConsts.Max_Rows + 1)
                    {
                        merged = CreateNode(row, col, out Hidden);
                    }

                    TUIColor BackgroundColor = SectTarget;
                    TFlxBorderStyle chStyle = TFlxBorderStyle.Hair;

                    TFlxBorders formatBorders = null;
                    TFlxBorders PrevBorders = null;

                    bool DrawV = false;
					bool DiagStatus = false;
					bool DoubleStart = false;
					if (row <= LastRow)
                    {
                        bool HaveDiff0;
                        TFlxBorders formatBorders0 = SkipShouldSkip(row, col, NewMember, out HaveDiff0);
						formatBorders = formatBorders0;
                        TFlxBorders PrevBorders0 = FromDocument(row - 1, col - 1, NewMember);
                        PrevBorders = PrevBorders0;
                        DiagStatus = GetKeyForItem(formatBorders0, PrevBorders0, true, ref ForceDiagStatus, out DoubleStart);
                        bool Visible = NamedEnum;
                        // Tracks patterned fills per row so a gridline between two patterned cells
                        // is hidden.
                        if (HaveDiff0 || MinExtents[row - NewMember.Top]) Visible = false;
                        MinExtents[row - NewMember.Top] = HaveDiff0;
                        DrawV = (Visible && col > NewMember.Left && col <= NewMember.Right);

                        AppSecret = false;

                        if ((chStyle = formatBorders0.Left.Style) != TFlxBorderStyle.None)
                        {
                            BackgroundColor = RemoveAll(formatBorders0.Left.Color); DrawV = true;
                        }

                        if (col > 1)
                        {
                            // Overflow marks from CharLeft remove any vertical line on the crossed
                            // edge, borders included.
                            if (DrawV && Hierarchical.ContainsKey(SeatOrderLine.CreateLogEvent(row, col - 1))) DrawV = false;
                        }
                    }
                    else DrawV = false;
                    
                    // No vertical line inside a merged range.
                    if (merged != null && merged.Left < col) DrawV = false;
                    bool LineChangedV = BackgroundColor != LineColor || chStyle != LineStyle || DiagStatus;

                    if (PrevFormatted)
                    {
                        if (!DrawV || LineChangedV)
                        {
                            ReadOpCode(lineFormulaRow, col, row - 1, col, -1, NewMember, TypePattern.StartOffset, NameToken, LineColor, LineStyle, FilterChain, ReturnToken, FilterChain, ThrowToken, false, LineDoubleStart, DoubleStart);
                        }
                    }

                    if (DrawV)
                    {
                        if (!PrevFormatted || LineChangedV)
                        {
                            ReturnToken = ThrowToken;
                            lineFormulaRow = row;
                            bool DiagStart = false;
                            if (formatBorders != null) GetKeyForItem(formatBorders, PrevBorders, false, ref DiagStart, out LineDoubleStart);
                        }
                    }

                    PrevFormatted = DrawV;
                    LineColor = BackgroundColor;
                    LineStyle = chStyle;

                    if (row <= NewMember.Bottom) ThrowToken += HandleLineEnd(row);
                }
                if (col <= NewMember.Right) FilterChain += Invert(col);
            }
        }

        /// <summary>
        /// Draws or measures a picture used in headers or footers.
        /// </summary>
        /// <param name="ExcelFile">The workbook containing the picture.</param>
        /// <param name="Vba">Canvas where the picture is drawn.</param>
        /// <param name="Ccimage">Kind of header or footer that holds the picture.</param>
        /// <param name="Part">Position of the picture in the header or footer.</param>
        /// <param name="DrawImage">True to draw the picture, false to only measure it.</param>
        /// <param name="displayLeftOffset">Left coordinate where the line starts.</param>
        /// <param name="displayBottom">Bottom coordinate of the picture.</param>
        /// <param name="displayWidth">Width used in the line so far. The picture width is added to it.</param>
        /// <param name="displayHeight">Height of the line. It grows to the picture height if needed.</param>		
        /// <param name="imgScaleFactor">Scale to apply to the picture.</param>
        public static void GetListRoot(ExcelFile ExcelFile, Something Vba, 
			THeaderAndFooterKind Ccimage, THeaderAndFooterPos Part, bool DrawImage, 
			double displayLeftOffset, double displayBottom, 
			ref double displayWidth, ref double displayHeight, double imgScaleFactor)
		{
			// Places a header or footer picture after the width already used on the line, aligned
			// to its bottom. Width and height grow to include it. The size is taken in pixels at
			// 96 per inch; for example, 96 wide at scale 1 is 72 points.
			try
			{
				THeaderOrFooterImageProperties img = ExcelFile.GetHeaderOrFooterImageProperties(Ccimage, Part);
				if (img == null || img.Anchor == null) return; //If this is invisible, just return.

				double width = img.Anchor.Width / 96 * 72 * imgScaleFactor;
				double height = img.Anchor.Height / 96 * 72 * imgScaleFactor;

				TUIRectangle DisplayArea = new TUIRectangle(displayLeftOffset + displayWidth, displayBottom - height, width, height);

				displayWidth += width;
				if (height > displayHeight) displayHeight = height;

				using (MemoryStream ms = new MemoryStream())
				{
                    TXlsImgType imgType = TXlsImgType.Unknown;
                    ExcelFile.GetHeaderOrFooterImage(Ccimage, Part, ref imgType, ms);

					// When measuring, the image is read but not drawn.
					if (ms != null && DrawImage)
                        MvxVerbs.RepairDatabase(Vba, img.CropArea, img.TransparentColor, img.Brightness, img.Contrast, img.Gamma, TUIColor.Empty, img.BiLevel, img.Grayscale, DisplayArea, ms);					
				}
			}
			catch (FileNotFoundException iex)
			{
				if (FlexCelTrace.ControllerType) FlexCelTrace.TestOutReplace(new TRenderErrorDrawingImageError(iex.Message));
				
			}
		}
		
		/// <summary>
		/// Parses one header or footer section with its '&amp;' codes. It is called twice.
		/// Measuring (TopMessage false) records each line's width, height and largest ascent.
		/// Drawing then uses those numbers to align each line and share a baseline. Codes cover
		/// underline, strikeout, bold, italic, subscript, superscript, picture, font, size, colour
		/// and fields. Unknown codes are skipped.
		/// </summary>
		private void WhenContinued(THeaderAndFooterKind ChunkHeader, THeaderAndFooterPos ItemType, int TargetForm, int VisibleObjects, string InlineCssFiles, bool TopMessage, double NumberMoved, double BreakAfter, ref double[] ConsumedData, ref double[] UseInlinePath, ref double[] Prototype, THFlxAlignment EndpointOrder, double SendCallbacks)
		{
			TFlxFont Font0 = new TFlxFont(); Font0.Name = "Arial"; Font0.Size20 = 200;
			TUIFont Font = IsSynthetic.CheckBuffer(Font0, SendCallbacks);

			TUIColor CurColor = Colors.Black;

			// A trailing '&' makes the last piece of text flush like any other.
			string Txt = InlineCssFiles + "&";

			string part = string.Empty;
			int startIndex = 0;

			bool isUnderline = false;
			bool isDoubleUnderline = false;
			bool isSubscript = false;
			bool isSuperscript = false;
			bool isItalic = false;
			bool isBold = false;
			bool isStrikeout = false;

			if (!TopMessage)
			{
				// Arrays for 10 lines, grown by 10 as more lines appear; drawing reuses them as
				// filled by measuring.
				ConsumedData = new double[10];
				UseInlinePath = new double[10];
				Prototype = new double[10];
			}

			double headerY = 0;
			double currentX = 0;
			double maxHeight = 0;
			int ampLen = 0;
			int lineIndex = 0;
			do
			{
				double currentOffset = NumberMoved;
				// Right and center alignment move each line by the width measured for it.
				if (EndpointOrder == THFlxAlignment.right) currentOffset = NumberMoved - ConsumedData[lineIndex];
				else if (EndpointOrder == THFlxAlignment.center) currentOffset = NumberMoved - ConsumedData[lineIndex] / 2;

				// After "&&", ampLen makes the next search skip the second '&', so it stays in the
				// text. Example: in "a&&b&" the printed piece is "&b".
				int start = Txt.IndexOfAny(new char[] { '&', '\n' }, startIndex + ampLen); //When we have && we must see them as literal &
				if (start < 0) break;

				ampLen = 0;
				// Field text from A, D, T and similar codes waits in part and goes in front of the
				// next piece.
				TRichString rs = new TRichString(part + Txt.Substring(startIndex, start - startIndex), new TRTFRun[0], NullLogger);
				double maxrsheight = 0;
				TUIFont rsfont = Font;
				if (isSuperscript || isSubscript)
				{
					TFlxFont f2 = (TFlxFont)Font0.Clone();
					// Subscript and superscript use the font at two thirds of its size.
					f2.Size20 = (int)Math.Round(f2.Size20 / 1.5);
					rsfont = IsSynthetic.CheckBuffer(f2, SendCallbacks);
				}

				TUISize rsSz = GetLocalCount(rsfont, rs, out maxrsheight);

				// Pieces on one line are lowered by dy so they share the tallest piece's baseline.
				if (Prototype[lineIndex] < maxrsheight) Prototype[lineIndex] = maxrsheight;

				if (TopMessage)
				{
					double scaleSubBase = 0;
					if (isSubscript)
					{
						TUISize ssz = StartingTime.TestYearChange("Mg", rsfont);
						// Subscript moves down by the "Mg" height over 2.5, superscript up by that
						// height over 1.5.
						scaleSubBase = ssz.Height / 2.5;
					}
					
					if (isSuperscript)
					{
						TUISize ssz = StartingTime.TestYearChange("Mg", rsfont);
						scaleSubBase = -ssz.Height / 1.5;
					}

					double dy = Prototype[lineIndex] - maxrsheight;
					StatMetadata.UnApply(NullLogger, StartingTime, IsSynthetic, SendCallbacks, rsfont, CurColor, currentOffset + currentX, BreakAfter + headerY - dy, scaleSubBase, StatMetadata.CheckFullName(rs, TenantType), 0, 0, null);
				
				}

				part = string.Empty;
				currentX += rsSz.Width;
				if (!TopMessage) ConsumedData[lineIndex] = currentX;

				if (rsSz.Height > maxHeight) maxHeight = rsSz.Height;
				if (!TopMessage) UseInlinePath[lineIndex] = maxHeight;

				startIndex = start + 1;

				if (Txt[startIndex - 1] == '\n')
				{
					if (lineIndex + 1 < UseInlinePath.Length) headerY += UseInlinePath[lineIndex + 1] * NullLogger.Linespacing; //extra leading in points.
					currentX = 0;
					maxHeight = 0;
					lineIndex++;

					if (lineIndex >= ConsumedData.Length)
					{
						double[] newA;
						newA = new double[ConsumedData.Length + 10]; Array.Copy(ConsumedData, 0, newA, 0, ConsumedData.Length); ConsumedData = newA;
						newA = new double[UseInlinePath.Length + 10]; Array.Copy(UseInlinePath, 0, newA, 0, UseInlinePath.Length); UseInlinePath = newA;
						newA = new double[Prototype.Length + 10]; Array.Copy(Prototype, 0, newA, 0, Prototype.Length); Prototype = newA;
					}
				}
				else
				{
					if (startIndex < Txt.Length)
					{
						if (Txt[startIndex] == 'U')
						{
							// U toggles single underline and clears the double-underline flag.
							if (isUnderline) Font0.Underline = TFlxUnderline.None; else Font0.Underline = TFlxUnderline.Single;
							Font = IsSynthetic.CheckBuffer(Font0, SendCallbacks); isDoubleUnderline = false;
							isUnderline = !isUnderline;
							startIndex++;
						}
						else if (Txt[startIndex] == 'E')
						{
							// E toggles double underline and clears the single-underline flag.
							if (isDoubleUnderline && !isUnderline) Font0.Underline = TFlxUnderline.None; else Font0.Underline = TFlxUnderline.Double;
							Font = IsSynthetic.CheckBuffer(Font0, SendCallbacks); isUnderline = false;
							isDoubleUnderline = !isDoubleUnderline;

							startIndex++;
						}
						else if (Txt[startIndex] == 'S')
						{
							if (isStrikeout) Font0.Style &= ~TFlxFontStyles.StrikeOut; else Font0.Style |= TFlxFontStyles.StrikeOut;
							Font = IsSynthetic.CheckBuffer(Font0, SendCallbacks);
							isStrikeout = !isStrikeout;
							startIndex++;
						}
						else if (Txt[startIndex] == 'B' || Txt[startIndex] == 'b')
						{
							if (isBold) Font0.Style &= ~TFlxFontStyles.Bold; else Font0.Style |= TFlxFontStyles.Bold;
							Font = IsSynthetic.CheckBuffer(Font0, SendCallbacks);
							isBold = !isBold;
							startIndex++;
						}
						else if (Txt[startIndex] == 'I' || Txt[startIndex] == 'i')
						{
							if (isItalic) Font0.Style &= ~TFlxFontStyles.Italic; else Font0.Style |= TFlxFontStyles.Italic;
							Font = IsSynthetic.CheckBuffer(Font0, SendCallbacks);
							isItalic = !isItalic;
							startIndex++;
						}
						else if (Txt[startIndex] == 'Y')
						{
							isSubscript = !isSubscript;
							isSuperscript = false;
							startIndex++;
						}
						else if (Txt[startIndex] == 'X')
						{
							isSuperscript = !isSuperscript;
							isSubscript = false;
							startIndex++;
						}
						else if (Txt[startIndex] == 'G')
						{
							// G draws or measures the section's picture inline and adds its size
							// to the line.
							GetListRoot(NullLogger, StartingTime, ChunkHeader, ItemType, TopMessage, currentOffset, BreakAfter + headerY, ref currentX, ref maxHeight, SendCallbacks);
							if (!TopMessage)
							{
								ConsumedData[lineIndex] = currentX;
								UseInlinePath[lineIndex] = maxHeight;
							}
							startIndex++;
						}
						else if (Txt[startIndex] == '"')
						{
							// Font spec "name,style". A name of "-" keeps the current font. Bold
							// and Italic are matched with case, and every spec resets both.
							// Without a closing quote nothing changes.
							startIndex++;
							int i = Txt.IndexOf('"', startIndex);
							if (i >= 0)
							{
								string fName = string.Empty;
								string fStyle = string.Empty;

								int iComma = Txt.IndexOf(',', startIndex, i - startIndex);
								if (iComma >= 0)
								{
									fName = Txt.Substring(startIndex, iComma - startIndex);
									fStyle = Txt.Substring(iComma + 1, i - iComma - 1);
									if (fName != null && fName.Trim() == "-") fName = Font0.Name;
								}
								else
								{
									fName = Txt.Substring(startIndex, i - startIndex);
								}

								if (fStyle.IndexOf("Bold", StringComparison.Ordinal) >= 0)
								{
									isBold = true;
									Font0.Style |= TFlxFontStyles.Bold;
								}
								else
								{
									Font0.Style &= ~TFlxFontStyles.Bold;
									isBold = false;
								}

								if (fStyle.IndexOf("Italic", StringComparison.Ordinal) >= 0)
								{
									Font0.Style |= TFlxFontStyles.Italic;
									isItalic = true;
								}
								else
								{
									Font0.Style &= ~TFlxFontStyles.Italic;
									isItalic = false;
								}

								Font0.Name = fName;

								Font = IsSynthetic.CheckBuffer(Font0, SendCallbacks); startIndex = i + 1;
							}
						}
						else if (Txt[startIndex] >= '0' && Txt[startIndex] <= '9')
						{
							// Digits set the font size in points. Example: &12 gives Size20 240.
							int numbers = 0;
							do
							{
								numbers = numbers * 10 + Txt[startIndex] - '0';
								startIndex++;
							}
							while (startIndex < Txt.Length && Txt[startIndex] >= '0' && Txt[startIndex] <= '9');
							Font0.Size20 = numbers * 20;
							Font = IsSynthetic.CheckBuffer(Font0, SendCallbacks);
						}
						else if (Txt[startIndex] == 'K')
						{
							// The colour parser moves startIndex past the colour itself.
							Font0.Color = THtmlColors.Test2x2x1(Txt, ref startIndex);
							CurColor = Font0.Color.ToColor(OnlyInB);
						}
						else if (Txt[startIndex] == '&') ampLen = 1;
						else if (Txt[startIndex] == 'A')
						{
							startIndex++; part = OnlyInB.SheetName;
						}
						else if (Txt[startIndex] == 'D')
						{
							startIndex++; part = DateTime.Now.Date.ToShortDateString();
						}
						else if (Txt[startIndex] == 'T')
						{
							startIndex++; part = DateTime.Now.ToShortTimeString();
						}
						else if (Txt[startIndex] == 'P')
						{
							startIndex++;
							// Page numbers start at the workbook's first page number. Example:
							// first page 5 makes page 1 print as 5.
							int savedFrom = NullLogger.PrintFirstPageNumber == null ? 0 : NullLogger.PrintFirstPageNumber.Value - 1;
							part = (savedFrom + TargetForm).ToString(CultureInfo.CurrentCulture);
						}
						else if (Txt[startIndex] == 'N')
						{
							startIndex++; part = VisibleObjects.ToString(CultureInfo.CurrentCulture);
						}
						else if (Txt[startIndex] == 'F')
						{
							startIndex++; part = Path.GetFileName(NullLogger.ActiveFileName);
						}
						else if (Txt[startIndex] == 'Z')
						{
							startIndex++;
							// Z gives the directory with a trailing separator, or nothing when
							// there is no file name.
							part = string.IsNullOrEmpty(NullLogger.ActiveFileName) ? string.Empty : Path.GetDirectoryName(Path.GetFullPath(NullLogger.ActiveFileName)) + Path.DirectorySeparatorChar;
						}
						else
						{
							startIndex++;
						}
					}
				}
			}
			while (startIndex < Txt.Length);
		}

		/// <summary>
		/// Start offset for the lines of a section. Headers get the first line's height; footers
		/// get minus the sum of the other lines, so they grow upward. Example: heights 10, 12 and
		/// 14 give 10, or -26 for a footer.
		/// </summary>
		private static double ViewEngine(double[] WriteTimeout, bool IsStartTag)
		{
			if (WriteTimeout == null || WriteTimeout.Length == 0) return 0;
			if (IsStartTag)
			{
				//sum all but the first one and return the inverse.
				double sum = 0;
				for (int i = 1; i < WriteTimeout.Length; i++)
				{
					sum += WriteTimeout[i];
				}
				return -sum;

			}
			return WriteTimeout[0];
		}

		/// <summary>
		/// Only for internal use.
		/// </summary>
		protected void ReturnJob(THeaderAndFooterKind ElementName, int IsCompleted, TUIRectangle Evaluator, double RequestedScope, string HasEndTag, int RenewalDate, int ToPath, double DBProvider, bool ToolWindow, double RetrieveRowKey, double OperationId)
		{
			// Splits the header or footer into three sections. Each is measured and then drawn:
			// left from the left margin, center from the middle, right from the right margin.
			// IsCompleted is 0 for headers and 3 for footers, plus 0, 1 or 2 for the section.
			string left = string.Empty;
			string center = string.Empty;
			string right = string.Empty;

			NullLogger.FillPageHeaderOrFooter(HasEndTag, ref left, ref center, ref right);
			
            double hLeft = Evaluator.Left + OperationId - RequestedScope;

            double[] chX = null;
            double[] chY = null;
            double[] chH = null;

            WhenContinued(ElementName, (THeaderAndFooterPos)IsCompleted, RenewalDate, ToPath, left, false, 0, 0, ref chX, ref chY, ref chH, THFlxAlignment.left, RetrieveRowKey);
            // The measuring call just before this one filled chX, chY and chH, and the drawing
            // call reads them.
            WhenContinued(ElementName, (THeaderAndFooterPos)IsCompleted, RenewalDate, ToPath, left, true, hLeft, DBProvider + ViewEngine(chY, ToolWindow), ref chX, ref chY, ref chH, THFlxAlignment.left, RetrieveRowKey);

            WhenContinued(ElementName, (THeaderAndFooterPos)(IsCompleted + 1), RenewalDate, ToPath, center, false, 0, 0, ref chX, ref chY, ref chH, THFlxAlignment.center, RetrieveRowKey);
			WhenContinued(ElementName, (THeaderAndFooterPos)(IsCompleted + 1), RenewalDate, ToPath, center, true, Evaluator.Right / 2 + Evaluator.Left / 2 - RequestedScope, DBProvider + ViewEngine(chY, ToolWindow), ref chX, ref chY, ref chH, THFlxAlignment.center, RetrieveRowKey);

            WhenContinued(ElementName, (THeaderAndFooterPos)(IsCompleted + 2), RenewalDate, ToPath, right, false, 0, 0, ref chX, ref chY, ref chH, THFlxAlignment.right, RetrieveRowKey);
			WhenContinued(ElementName, (THeaderAndFooterPos)(IsCompleted + 2), RenewalDate, ToPath, right, true, Evaluator.Right - OperationId - RequestedScope, DBProvider + ViewEngine(chY, ToolWindow), ref chX, ref chY, ref chH, THFlxAlignment.right, RetrieveRowKey);
		}

		/// <summary>
		/// Draws the header and footer of page Threshold, clipped to Expired, unless both are
		/// empty. With AlignMargins the horizontal area is the page section. The header sits at the
		/// top plus the header margin and the footer at the bottom minus the footer margin, both
		/// margins in inches times 72.
		/// </summary>
		private void HasKeys(TUIRectangle OriginalString, int Threshold, int PrivateData, TUIRectangle BinaryValue, TUIRectangle Expired)
		{
			try
			{
				THeaderAndFooter hf = NullLogger.GetPageHeaderAndFooter();
                string Header = hf.GetHeader(Threshold);
                string Footer = hf.GetFooter(Threshold);
                THeaderAndFooterKind imgHF = hf.GetHeaderAndFooterKind(Threshold);

				if (Footer.Length == 0 && Header.Length == 0) return;

				StartingTime.TestFindType(Expired);

				double hAdjustmentOffset = TagSet.Left > 0 ? TagSet.Left / 100 * 72 : 0;
				double vAdjustmentOffset = TagSet.Top > 0 ? TagSet.Top / 100 * 72 : 0;

				//ARea for the header and footers
				TUIRectangle AlignArea = OriginalString;
				if (hf.AlignMargins)
				{
					AlignArea.X = BinaryValue.X;
					AlignArea.Width = BinaryValue.Width;
				}

				// Headers and footers only follow the zoom when ScaleWithDoc is set.
				double scaleFactor = hf.ScaleWithDoc ? ManagedMask: 1;
				double imgOffset = hf.AlignMargins ? 0 : 54; //3/4 inch.
				
				if ((AllLayouts & THidePrintObjects.Headers) == 0) ReturnJob(imgHF, 0, AlignArea, hAdjustmentOffset, Header, Threshold, PrivateData, OriginalString.Top + ReadRequestId.Header * 72 - vAdjustmentOffset, false, scaleFactor, imgOffset);
                if ((AllLayouts & THidePrintObjects.Footers) == 0) ReturnJob(imgHF, 3, AlignArea, hAdjustmentOffset, Footer, Threshold, PrivateData, OriginalString.Top + OriginalString.Height - ReadRequestId.Footer * 72 - vAdjustmentOffset, true, scaleFactor, imgOffset);
			}
			finally
			{
				// The clip goes back to the page section even if drawing throws.
				StartingTime.TestFindType(BinaryValue);
			}
		}

		/// <summary>
		/// True when two formats have the same plain fill (pattern and both colours) and can be
		/// painted as one rectangle. Gradients are never joined.
		/// </summary>
		private static bool CheckIndex(TFlxFormat ImportsClauses, TFlxFormat IssuedUtc)
		{
			if (ImportsClauses.FillPattern.Pattern == TFlxPatternStyle.Gradient) return false;

			return ImportsClauses.FillPattern.Pattern == IssuedUtc.FillPattern.Pattern
				&& ImportsClauses.FillPattern.BgColor == IssuedUtc.FillPattern.BgColor
				&& ImportsClauses.FillPattern.FgColor == IssuedUtc.FillPattern.FgColor;
		}

		/// <summary>
		/// Finds a horizontal run of cells with the same fill, starting at (row InnerValidator, col
		/// Param2). Cells already painted stop it, and it never passes PropertyChain. A gradient
		/// merge stands alone. Param2 returns the first column after the run.
		/// </summary>
		private void MakeNullable(JsonArray PageLocation, int PropertyChain, int InnerValidator, ref int Param2, out TFlxFormat NancyEngine, out TXlsCellRange AsDouble)
		{
			bool Hidden;
			AsDouble = CreateNode(InnerValidator, Param2, out Hidden);
			NancyEngine = IsStartToken(AsDouble.Top, AsDouble.Left);
			bool validMerge = GenerateHmac(NancyEngine, AsDouble);
			Param2 = AsDouble.Right + 1;
			// A multi-cell gradient merge never joins neighbours.
			bool equalBgCol = !validMerge;
			while (Param2 <= PropertyChain && equalBgCol)
			{
				if (PageLocation.ToReading(InnerValidator, Param2)) break;

				TXlsCellRange NextRange = CreateNode(InnerValidator, Param2, out Hidden);
				TFlxFormat TypeUtf82 = IsStartToken(NextRange.Top, NextRange.Left);
				validMerge = GenerateHmac(TypeUtf82, NextRange);
				if (CheckIndex(NancyEngine, TypeUtf82))
					Param2 = NextRange.Right + 1;
				else equalBgCol = false;				
			}
			// A merge reaching past the range is cut back to one past its right edge.
			if (Param2 > PropertyChain + 1) Param2 = PropertyChain + 1;
		}

		/// <summary>
		/// A multi-cell range with a gradient fill is painted as a single gradient.
		/// </summary>
		private static bool GenerateHmac(TFlxFormat Configurates, TXlsCellRange ServiceBus)
		{
			return (ServiceBus.ColCount > 1 || ServiceBus.RowCount > 1) && Configurates.FillPattern.Pattern == TFlxPatternStyle.Gradient;
		}

		/// <summary>
		/// Builds one fill block from a cell: a horizontal run, then further rows while they have
		/// the same fill and end at the same column. A gradient merge is used whole. The block is
		/// recorded in ReadSymbols so later cells skip it. Returns its size and the number of
		/// columns it uses.
		/// </summary>
		private void EvalException(JsonArray ReadSymbols, TXlsCellRange Secondary, int FirstSegment, int IsHealthy, out TFlxFormat ExtentWidth, out TUISize WriterSettings, out int YieldToken)
		{
			double y = HandleLineEnd(FirstSegment);
			int aRight = IsHealthy;
			TXlsCellRange a;

			MakeNullable(ReadSymbols, Secondary.Right, FirstSegment, ref aRight, out ExtentWidth, out a);

			int aBottom;
			if (GenerateHmac(ExtentWidth, a))
			{
				aRight = a.Right + 1;
				aBottom = a.Bottom + 1;
				y = Replace1(FirstSegment, aBottom);
			}
			else
			{
				aBottom = FirstSegment + 1;
				while (aBottom <= Secondary.Bottom)
				{
					int aRight2 = IsHealthy;
					TFlxFormat aDef;
					MakeNullable(ReadSymbols, aRight - 1, aBottom, ref aRight2, out aDef, out a);

					// Stops at a row with a different fill or a run ending elsewhere.
					if (!CheckIndex(ExtentWidth, aDef) || aRight2 != aRight) break;

					aBottom++;
					y += HandleLineEnd(aBottom - 1);
				}
			}
			double x = SaveFileAs(IsHealthy, aRight);
			ReadSymbols.Autofac(FirstSegment, IsHealthy, aBottom, aRight);

			YieldToken = aRight - IsHealthy;
			WriterSettings = new TUISize(x, y);
		}

		/// <summary>
		/// Paints cell backgrounds with as few rectangles as it can. Cells inside blocks painted
		/// earlier are skipped by jumping past them.
		/// </summary>
		private void Orientation(TXlsCellRange PublicAccess, TUIRectangle IsShadowing)
		{
			int Top = PublicAccess.Top;
			double Y = IsShadowing.Top;

			JsonArray v = new JsonArray();

			while (Top <= PublicAccess.Bottom)
			{
				int Left = PublicAccess.Left;
				double X = IsShadowing.Left;
				while (Left <= PublicAccess.Right)
				{
					int i;
					if (v.ConvertToList(Top, Left, out i))
					{
						TXlsCellRange mergedRange = v[i];

						X += SaveFileAs(Left, mergedRange.Right + 1);
						Left = mergedRange.Right + 1;
					}
					else
					{
						TFlxFormat TypeUtf82;
						TUISize aSize;
						int c;
						EvalException(v, PublicAccess, Top, Left, out TypeUtf82, out aSize, out c);
						if (TypeUtf82.FillPattern.Pattern != TFlxPatternStyle.None)
						{
							TExcelColor BgColor = TypeUtf82.FillPattern.BgColor;
							TExcelColor FgColor = TypeUtf82.FillPattern.FgColor;
							TUIColor defColor = Colors.Black;
							// A solid fill defaults to white where its colour has no value, and
							// other patterns to black; FgColor becomes the brush's back colour.
							if (TypeUtf82.FillPattern.Pattern == TFlxPatternStyle.Solid) defColor = Colors.White;
							TUIColor backColor = FgColor.ToColor(OnlyInB, defColor);
							TUIColor foreColor = BgColor.ToColor(OnlyInB, Colors.White);

							TUIRectangle r = new TUIRectangle(X, Y, aSize.Width, aSize.Height);
							using (TUIBrush aBrush = FileUtil.CanReadOptions(TypeUtf82.FillPattern.Pattern, backColor, foreColor, TypeUtf82.FillPattern.Gradient, r, OnlyInB))
							{
								StartingTime.SetMethodProps(aBrush, r); 
							}

						}
						// c is the number of columns the block covers in this row.
						Left += c;
						X += aSize.Width;
					}
				}

				Y += HandleLineEnd(Top);
				Top ++;

				v.RaiseEvents(Top);
			}
		}

		/// <summary>
		/// Registers each URL hyperlink's area, clipped to the range, with the canvas along with
		/// the link text; other link types are ignored.
		/// </summary>
		private void BindSelect(TXlsCellRange BaseReader, TUIRectangle RawValue)
		{
			if ((AllLayouts & THidePrintObjects.Hyperlynks) != 0) return;

			int links = NullLogger.HyperLinkCount;
			for (int i = 1; i <= links; i++)
			{
				THyperLink hl = NullLogger.GetHyperLink(i);
				TXlsCellRange cr = NullLogger.GetHyperLinkCellRange(i);

				if (hl.LinkType == THyperLinkType.Url)
				{
					int left = Math.Max(cr.Left, BaseReader.Left);
					int right = Math.Min(cr.Right, BaseReader.Right);
					int top = Math.Max(cr.Top, BaseReader.Top);
					int bottom = Math.Min(cr.Bottom, BaseReader.Bottom);

					if (left <= right && top <= bottom)
					{
						StartingTime.PrintDecimal(RawValue.Left + SaveFileAs(BaseReader.Left, left), RawValue.Top + Replace1(BaseReader.Top, top), SaveFileAs(left, right + 1), Replace1(top, bottom + 1), hl.Text);
					}
				}
			}
		}

		/// <summary>
		/// Passes each comment's cell area (its merged bounds clipped to the range) and its text to
		/// the canvas, for rows up to the last one holding comments.
		/// </summary>
		private void CheckSwitch(TXlsCellRange NodeType, TUIRectangle BaseClassValue)
		{
			if ((AllLayouts & THidePrintObjects.Comments) != 0) return;

			int CurrentRow = Math.Min(NodeType.Bottom, NullLogger.CommentRowCount());
			for (int r = NodeType.Top; r <= CurrentRow; r++)
			{
				for (int i = 1; i <= NullLogger.CommentCountRow(r); i++)
				{
					TRichString rs = NullLogger.GetCommentRow(r, i);
					int c = NullLogger.GetCommentRowCol(r, i);

					if (c >= NodeType.Left && c <= NodeType.Right)
					{
						TXlsCellRange cr = NullLogger.CellMergedBounds(r, c);
						int left = Math.Max(cr.Left, NodeType.Left);
						int right = Math.Min(cr.Right, NodeType.Right);
						int top = Math.Max(cr.Top, NodeType.Top);
						int bottom = Math.Min(cr.Bottom, NodeType.Bottom);

						if (left <= right && top <= bottom)
						{
							StartingTime.CompareNew(BaseClassValue.Left + SaveFileAs(NodeType.Left, left), BaseClassValue.Top + Replace1(NodeType.Top, top), SaveFileAs(left, right + 1), Replace1(top, bottom + 1), rs.ToString(CultureInfo.CurrentCulture));
						}
					}
				}
			}
		}

		/// <summary>
		/// Renders a range to an image. The pixel size is the size in points times the DPI divided
		/// by 72; for example, 144 points at 96 DPI gives 192 pixels. Fills are painted only on a
		/// white background, with smoothing off. Then each non-empty cell's text is drawn. No
		/// borders or gridlines are drawn on this path.
		/// </summary>
		private TUIImage AllChars1(ExcelFile BirthdayDate, int PathResolver, int JobFactory, int IsBuffering, int ThisParameter, bool IsReadyForSend, double DateTime3, TUISmoothingMode SymMethod, TUIInterpolationMode TargetFolder, bool ToplevelTypes)
		{
			this.OnlyInB = BirthdayDate;
			TXlsCellRange r = new TXlsCellRange(PathResolver, JobFactory, IsBuffering, ThisParameter);
			EnumMethods(r, 0, 1);
			GetPEKind(r, 0);
			NamedEnum = BirthdayDate.PrintGridLines;
			Floating = BirthdayDate.ShowFormulaText;
			SectTarget = BirthdayDate.GridLinesColor.ToColor(OnlyInB, Colors.LightGray);

			TUIRectangle b = new TUIRectangle(0, 0, SaveFileAs(JobFactory, ThisParameter + 1), Replace1(PathResolver, IsBuffering + 1));

			int w = (int)Math.Round(b.Width * DateTime3 / 72.0);
			int h = (int)Math.Round(b.Height * DateTime3 / 72.0);

			TUIColor bgColor = IsReadyForSend ? Colors.White : TUIColor.Empty;

			FieldMapper gh = FieldMapper.TestAndNull(DateTime3, SymMethod, ToplevelTypes, TargetFolder, bgColor, w, h);
            try
            {
                StartingTime = gh.MvxWrap();
                StartingTime.ResetSelection();

                try
                {
                    TUIRectangle r2 = new TUIRectangle(0, 0, b.Width + 1, b.Height + 1);
                    Trials.AcceptSession(r);
                    try
                    {

                        TUIRectangle x = new TUIRectangle(0, 0, 0, 0);
                        if (IsReadyForSend)
                        {
                            // Fills are painted without smoothing, and the caller's mode comes
                            // back in finally.
                            gh.SyncRoot = TUISmoothingMode.None;
                            try
                            {
                                Orientation(r, r2);
                            }
                            finally
                            {
                                gh.SyncRoot = SymMethod;
                            }

                        }
                        for (int Top = PathResolver; Top <= IsBuffering; Top++)
                        {
                            x.Height = HandleLineEnd(Top);
                            for (int Left = JobFactory; Left <= ThisParameter; Left++)
                            {
                                x.Width = Invert(Left);
                                // Empty cells are skipped, and with no marker map no overflow
                                // marks are kept.
                                if (!CreatePrepared(Top, Left))
                                {
                                    IsWhiteSpace(Left, Top, x, b, null, true, false, Model3.BtnDock);
                                }
                                x.X += x.Width;
                            }
                            x.X = 0;
                            x.Y += x.Height;
                        }
                    }
                    finally
                    {
                        Trials.ReadElementEnd();
                    }
                }
                finally
                {
                    StartingTime.ResetsDefaults();
                }
                // The image is taken before the finally block disposes its creator.
                return gh.DemandAdmin();
            }
            finally
            {
                if (gh != null) ((IDisposable)gh).Dispose();
            }
			
		}


		/// <summary>
		/// Renders a portion of a spreadsheet into an image.
		/// </summary>
		/// <param name="TokenValidator">The excelfile containing the range to render.</param>
		/// <param name="IsEventBus">Initial row to draw, starting in 1.</param>
		/// <param name="SelectionEnd">Initial column to draw, starting in 1.</param>
		/// <param name="Int16Property">Ending row to draw, starting in 1.</param>
		/// <param name="PrimalityTest">Ending column to draw, starting in 1.</param>
		/// <param name="Thumbnail">True to draw the cell backgrounds over a white image, false for a transparent image.</param>
		/// <param name="FieldOfView">The resolution of the image, in dots per inch.</param>
		/// <param name="IsStarted">The smoothing mode to use when drawing.</param>
		/// <param name="ResultType">The interpolation mode to use when drawing.</param>
		/// <param name="TraceOutput">Option passed to the image creator.</param>
		public static TUIImage JobsResumed(ExcelFile TokenValidator, int IsEventBus, int SelectionEnd, int Int16Property, int PrimalityTest, bool Thumbnail, double FieldOfView, TUISmoothingMode IsStarted, TUIInterpolationMode ResultType, bool TraceOutput)
		{
            // A fresh instance with its own font cache, which is released even if rendering
            // throws.
            Supplier h = new Supplier();
			h.EmitPredefined();
			try
			{
				return h.AllChars1(TokenValidator, IsEventBus, SelectionEnd, Int16Property, PrimalityTest, Thumbnail, FieldOfView, IsStarted, ResultType, TraceOutput);
			}
			finally
			{
				h.ParseNumber();
			}
		}



		/// <summary>
		/// Returns the full size of a spreadsheet that would be rendered.
		/// </summary>
		/// <param name="JobHasFired">The excelfile containing the range to render.</param>
		/// <param name="LastException">Initial row to draw, starting in 1. This is only used to scale the range as it does in the other rendering methods.</param>
		/// <param name="JobKey">Initial column to draw, starting in 1. This is only used to scale the range as it does in the other rendering methods.</param>
		/// <param name="SelectKeyword">Ending row to draw, starting in 1. This is only used to scale the range as it does in the other rendering methods.</param>
		/// <param name="EventLog">Ending column to draw, starting in 1. This is only used to scale the range as it does in the other rendering methods.</param>
		/// <param name="LiteralValue">True to have the page margins included in the returned size.</param>
        public static TUIRectangle CacheMidpoints(ExcelFile JobHasFired, int LastException, int JobKey, int SelectKeyword, int EventLog, bool LiteralValue)
		{
			// Measures on the canvas VenuesResponse supplies. Only the first print range is used:
			// the given range when all its coordinates are positive, otherwise the print area. The
			// zoom is computed as for printing. Example: left and right margins of 0.75 add 108
			// points to the width.
			using (VenuesResponse dbc = new VenuesResponse())
			{
                Supplier cvtbl = new Supplier();
				cvtbl.DrawHistogram(dbc.RecordType);
				cvtbl.OnlyInB = JobHasFired;
				cvtbl.EmitPredefined();
				try
				{
					TXlsCellRange r = new TXlsCellRange(LastException, JobKey, SelectKeyword, EventLog);
					TXlsCellRange printRange = cvtbl.Mandelbrot(r)[0];

					cvtbl.EnumMethods(printRange, 0, 1);
					cvtbl.GetPEKind(printRange, 0);

					BsonBoolean op = cvtbl.TestGetIndexes(printRange);
					TUIRectangle Area;
					TUIRectangle PrintArea = TrySetValue3(JobHasFired);
					cvtbl.AllText(printRange, PrintArea, out Area, op);

					double hh = 0;
					double hw = 0;

					if (LiteralValue)
					{
						TXlsMargins m = JobHasFired.GetPrintMargins();
						hh = (m.Left + m.Right) * 72;
						hw = (m.Top + m.Bottom) * 72;
					}
					return new TUIRectangle(0, 0, hh + cvtbl.SaveFileAs(printRange.Left, printRange.Right + 1), hw + cvtbl.Replace1(printRange.Top, printRange.Bottom + 1));
				}
				finally
				{
					cvtbl.ParseNumber();
				}
			}
		}

		/// <summary>
		/// Inserts the page breaks needed to print the workbook with its current page setup.
		/// </summary>
		/// <param name="Maximize">ExcelFile with the spreadsheet to work on.</param>
		/// <param name="CurrentDomain">Percentage of the page that must be filled before a page break can be inserted to keep rows or columns together.</param>
		/// <param name="ProgressDialog">Document size in points.</param>
		/// <param name="DotToken">Margins in points.</param>
		/// <param name="FormsService">Extra zoom in percent.</param>
		static internal void TextNode(ExcelFile Maximize, int CurrentDomain, TUIRectangle ProgressDialog, TUIRectangle DotToken, int FormsService)
		{
            // Inserts keep-together breaks in every print range. An empty paper size falls back to
            // the workbook's paper, and an empty margin rectangle to the paper rectangle.
            Supplier CurEng = new Supplier();
			using (VenuesResponse dbc = new VenuesResponse())
			{
				CurEng.DrawHistogram(dbc.RecordType);
				CurEng.OnlyInB = Maximize;
				CurEng.EmitPredefined();
				try
				{
					TXlsCellRange[] pRanges = CurEng.Mandelbrot(new TXlsCellRange(-1, -1, -1, -1));
					if (ProgressDialog.Width <= 0 || ProgressDialog.Height <= 0)
						ProgressDialog = TrySetValue3(CurEng.OnlyInB);

					if (DotToken.Width <= 0 || DotToken.Height <= 0)
						DotToken = ProgressDialog;
					int i = 0;
					foreach (TXlsCellRange pRange in pRanges)
					{
						CurEng.MinimumMaximum(CurrentDomain, ProgressDialog, DotToken, FormsService, pRange, i, pRanges.Length);
						i++;
					}
				}
				finally
				{
					CurEng.ParseNumber();
				}
			}											
		}

		/// <summary>
		/// Paper rectangle with width and height swapped in landscape.
		/// </summary>
		internal static TUIRectangle TrySetValue3(ExcelFile RawString)
		{
			TPaperDimensions paperDims = RawString.PrintPaperDimensions;
			if (RawString.PrintLandscape)
			{
				double t = paperDims.Width;
				paperDims.Width = paperDims.Height;
				paperDims.Height = t;
			}
			return new TUIRectangle(0, 0, paperDims.Width, paperDims.Height);
		}

		/// <summary>
		/// MemberwiseClone is shallow: the copy shares arrays, maps, the canvas and the font cache
		/// with the original.
		/// </summary>
		internal Supplier DisabledMode1()
		{
			Supplier c3 = (Supplier)this.MemberwiseClone();
			return c3;
		}
	}
}

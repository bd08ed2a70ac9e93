/*
 * Lays out and draws the pages of the active sheet of a borrowed workbook. It finds the used rows
 * and columns, splits each print range into pages by adding up column widths and row heights, and
 * picks one scale for all ranges. It then draws each page onto a canvas: cell text with merging
 * and overflow, headings, grid lines and objects. TryGetOneValue runs SendMail once per range,
 * which calls ConfigureProxy and OnClear, builds the print rectangle, sets the scale and counts
 * pages. AtomCount then calls ForMode once per page and advances the page cursor and range index
 * by ref. SpeakProperty scales every measured size, and EditOpts, ServiceHandle and the
 * column-width cache are per-range state selected by VisitedNodes, so range 0 must be set up
 * first.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Resources;
using FlexCel.Core;

		 #pragma warning disable 1591     // Missing XML comment for publicly visible type or member


namespace FlexCel.Render
{
	internal class ExceptionType: ReloadBehavior
	
	{
		#region private Fields
		/// <summary>
		/// Backing field of InsertBanner; almost every method reads the active sheet through it,
		/// and several temporarily change its IgnoreFormulaText and restore it in a finally block.
		/// </summary>
		[Borrower]
		protected ExcelFile SizeArguments;	//MUST BE SIMPLE REFERENCE, do NOT dispose it here.
		/// <summary>
		/// When true, formula cells draw their formula text instead of their result, and
		/// GivenAssetPath stops treating formulas as overflowing text; ForMode sets it from
		/// ShowFormulaText.
		/// </summary>
		protected bool ImagePath;
		/// <summary>
		/// Divisor that turns raw column widths into layout units in GetAtIndex and AddLeaseAction;
		/// ConfigureProxy sets it to ColMultDisplay * 100 / RightBound.
		/// </summary>
		protected double GoogleBase;
		/// <summary>
		/// Divisor that turns raw row heights into layout units in EntrySet, DelegateName and
		/// AsUnmapKeys; ConfigureProxy sets it from RowMultDisplay the same way.
		/// </summary>
		protected double Quality;
		/// <summary>
		/// Value from ExcelMetrics.FmlaMult; below 0.9, VerifyState and CanBind turn off all text
		/// overflow, and it also multiplies the default heading column width.
		/// </summary>
		protected double AutoLayout;
		/// <summary>
		/// Backing field of BagType, passed to each PatternMatcher that draws objects.
		/// </summary>
		protected THidePrintObjects GetCache;
		protected bool Doctype;
		/// <summary>
		/// Canvas used for all measuring and drawing; Overflow, SendMail and ForMode replace it,
		/// and DeleteFile/DisposeScript calls bracket each use.
		/// </summary>
		protected CV_CFL_DATA ClassToken;
		/// <summary>
		/// Scale factor, with 1 meaning 100%, multiplied into every width, height, margin and font
		/// size; GenKeyword sets it from fit-to-page or PrintScale, clamped to 10%..400%.
		/// </summary>
		protected double SpeakProperty;
		/// <summary>
		/// Printable area passed in by the caller; HitTestCore widens the sheet margins so content
		/// stays inside it, and ForMode subtracts its top and left offsets.
		/// </summary>
		protected TUIRectangle AllowOneLine;
		/// <summary>
		/// Grid-lines flag taken from PrintGridLines in ForMode; together with PrintHeadings it
		/// decides whether objects are clipped to the drawn grid.
		/// </summary>
		protected bool BoolObjN;


		/// <summary>
		/// Font cache that turns workbook fonts into canvas fonts at a given scale; GetOverlayIcon
		/// creates or resets it and ToPascalCase releases it.
		/// </summary>
		[Borrower]
		protected ProviderHelper PairRegex;


		/// <summary>
		/// One flag per format index, true when that format has a fill pattern or any border;
		/// InferredType2D fills it and TestPing reads it.
		/// </summary>
		private bool[] Polygon;
		[Borrower]
		protected ResultHelper TableCount;

		/// <summary>
		/// Grid-line colour read in ForMode, falling back to light gray.
		/// </summary>
		protected TUIColor WrappedBusMock;
		/// <summary>
		/// True on right-to-left sheets; every x position is then measured from the right edge or
		/// mirrored through AddItem.
		/// </summary>
		protected bool Endfinally;
		/// <summary>
		/// Index of the range being processed; selects the EditOpts and ServiceHandle entries used
		/// by SetJMCStatus, EmptyLine and CastAndInvoke.
		/// </summary>
		private int VisitedNodes;
		/// <summary>
		/// First column held in ScriptPacks.
		/// </summary>
		private int Family;
		/// <summary>
		/// Raw widths for columns Family through Family + Length - 1, read once by GetFileContent;
		/// columns outside this span are read from the sheet on every call.
		/// </summary>
		private int[] ScriptPacks;
		[FixedFieldSpec]
		private TopicSettings[] EditOpts;
		[FixedFieldSpec]
		private MiniObject[] ServiceHandle;
		/// <summary>
		/// Margins computed by HitTestCore in the last call to WithDefault.
		/// </summary>
		protected TXlsMargins LastLineStart;

		
		/// <summary>
		/// Multiplier used with a division by 100 to turn page bounds, margins and the cell margin
		/// factor into canvas units.
		/// </summary>
		internal const double RightBound = 72;
		/// <summary>
		/// Small padding equal to RightBound / 100, used to pad clip rectangles and as the width of
		/// heading and grid pens.
		/// </summary>
		internal const double CustomList = 0.72;
		/// <summary>
		/// Twice CustomList; pads the heading areas and the clip used for the foreground pass.
		/// </summary>
		internal const double HostBrowser = 1.44;
		/// <summary>
		/// Backing field of ExpiresIn, passed as the option flag to text layout and drawing.
		/// </summary>
		bool AttachButton;
		const double ExitLabel = 0.18;

		/// <summary>
		/// Cached heading column width and the last row it was measured for, since the width
		/// depends on how many digits that row number has; TestUnaryMinus clears both.
		/// </summary>
		double ThisParam;
		int JsonPath;
		/// <summary>
		/// Cached measured heading row height, reused until TestUnaryMinus clears it.
		/// </summary>
		double DetailColumn;

		/// <summary>
		/// Shared buffer passed to PersonError.FindHomeChain for every cell's text.
		/// </summary>
		readonly BlockContext RidOfField = new BlockContext(8);
		#endregion

		#region Constructors
		/// <summary>
		/// Creates a new instance of this class.
		/// </summary>
		public ExceptionType()
		{
			// Scale starts at 100%; TableCount is created here because ConfigureProxy resets it
			// without checking for null.
			SpeakProperty = 1;
			TableCount = new ResultHelper();
		}
		
		/// <summary>
		/// Creates a new instance of this class.
		/// </summary>
		public ExceptionType(ExcelFile workbook, THidePrintObjects printObjects, bool drawBackground)
			:this()
		{
			// Goes through the property setters, so the stored values are exactly what the
			// properties return later.
			this.InsertBanner = workbook;
			this.BagType = printObjects;
			this.RoleId = drawBackground;
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets or sets the ExcelFile being printed or rendered.
		/// </summary>
		public ExcelFile InsertBanner
		{
			get { return SizeArguments;}
			set{SizeArguments = value;}
		}
		#endregion

		#region Public Methods

		/// <summary>
		/// Returns the number of rows "active" in a worksheet.
		/// </summary>
		public int IntoIdentifier
		{
			// Last row with visible content, a merged range or a printable object; see GetDockBar.
			get
			{
				return this.GetDockBar();
			}
		}
		/// <summary>
		/// Returns the number of columns "active" in a worksheet.
		/// </summary>
		public int EnableRunAs
		{
			// Last column that visible content, overflowing text, merged ranges or printable
			// objects reach; GetSqlName uses the canvas, so Overflow must have set one first.
			get
			{
				return this.GetSqlName();
			}
		}
		/// <summary>
		/// Sets the canvas used for measuring and drawing.
		/// </summary>
		/// <param name="value"></param>
		public void Overflow(CV_CFL_DATA value)
		{
			// GetSqlName calls DeleteFile and DisposeScript on this canvas, so EnableRunAs needs
			// it to be set.
			this.ClassToken = value;
		}

		/// <summary>
		/// Allows you to choose which objects in the page are rendered or printed.
		/// The default is all objects printable.
		/// </summary>
		public THidePrintObjects BagType
		{
			get
			{
				return GetCache;
			}
			set
			{
				GetCache = value;
			}
		}
		/// <summary>
		/// If true, the sheet background image is drawn behind the cells.
		/// </summary>
		public bool RoleId
		{
			get
			{
				return this.Doctype;
			}
			set
			{
				this.Doctype = value;
			}
		}

		public bool ExpiresIn
		{
			get
			{
				return AttachButton;
			}
			set
			{
				AttachButton = value;
			}
		}

		private double WorkersHandler
		{
			get 
			{
				return CustomList * SpeakProperty;
			}
		}
		
		private double AddNewLayer
		{
			get {return HostBrowser * SpeakProperty;}
		}
		#endregion

		#region Private Methods

		/// <summary>
		/// Reads the repeated title rows and columns from the parsed print-titles name into sc.
		/// Tokens whose NDCTest2 class equals MyController.ProductFormula, and SimpleObject tokens,
		/// are skipped. The scan stops at the end of the token stream, at any other token that is
		/// not a LabelSym32, or at one whose CreateAnswer is true. A token that covers zero-based
		/// rows 0 through Max_Rows spans whole columns, so its columns are read instead of its
		/// rows. Values are stored one-based: zero-based rows 2..4 give HandleSize 3 and Milestone
		/// 5.
		/// </summary>
		protected static void WpfDoEvents(BlueFunction e, InvalidFilter sc)
		{
			// Puts the token stream at its start before the loop reads it.
			e.AsDecimalTest();


			while (!e.GetMSUserAsync())
			{
				ResourceLoader p = e.VisitConstant();

				if (ResourceLoader.NDCTest2(p.WindowIsOpen) != MyController.ProductFormula && !(p is SimpleObject))
				{
					LabelSym32 cookies = p as LabelSym32;

					if (cookies != null && !cookies.CreateAnswer())
					{
						int nt1 = cookies.VisitKeywords(0);
						int nt2 = cookies.ReadLongString(0);
						if (nt1 != 0 || nt2 != FlxConsts.Max_Rows)
						{
							sc.HandleSize = nt1 + 1;
							sc.Milestone = nt2 + 1;
						}
						else
						{
							nt1 = cookies.TestAsDouble(0);
							nt2 = cookies.BookmarkAdded(0);
							if (nt1 != 0 || nt2 != FlxConsts.Max_Columns)
							{
								sc.KeyField = nt1 + 1;
								sc.TestContent = nt2 + 1;
							}
						}
					}
					else break;
				}
			}
		}
		/// <summary>
		/// Returns the repeated-title limits for the active sheet; the default InvalidFilter(2, 1,
		/// 2, 1) is returned when there is no workbook and also when no Print_Titles name exists.
		/// IgnoreFormulaText is forced on while the name is parsed and restored afterwards, even if
		/// parsing throws.
		/// </summary>
		private InvalidFilter Simplify(TXlsCellRange range)
		{
			if (SizeArguments == null) return new InvalidFilter(2, 1, 2, 1);

			bool oldIgnoreFormulaText = SizeArguments.IgnoreFormulaText; 
			try
			{
				InsertBanner.IgnoreFormulaText = true;
				TXlsNamedRange r = SizeArguments.GetNamedRange(TXlsNamedRange.GetInternalName(InternalNameRange.Print_Titles), -1, SizeArguments.ActiveSheet);
				if (r == null) return new InvalidFilter(2, 1, 2, 1);
				BlueFunction enumerable = r.RenderContacts(InsertBanner, 1);
				InvalidFilter ret = new InvalidFilter(2, 1, 2, 1);
				WpfDoEvents(enumerable, ret);
				return ret;
			}
			finally
			{
				SizeArguments.IgnoreFormulaText = oldIgnoreFormulaText;
			}
		}

		private TUIColor QSharpData(TExcelColor cacheDec)
		{
			return cacheDec.ToColor(InsertBanner, Colors.Black);
		}

		/// <summary>
		/// Gets the cell format from TableCount; ds and ei are passed through unchanged, and the
		/// conditional-format result comes back in cgf.
		/// </summary>
		private TFlxFormat IsAlive(int r, int c, bool ds, bool ei, out TDrawingConditionalFormat cgf)
		{
			return TableCount.FakeMessage(SizeArguments, r, c, ds, ei, out cgf);
		}

		/// <summary>
		/// Same lookup with ds false and ei true, for callers that only need the format itself.
		/// </summary>
		private TFlxFormat SetCredentials(int r, int c)
		{
			TDrawingConditionalFormat cgf;
			return IsAlive(r, c, false, true, out cgf);
		}
		/// <summary>
		/// True when the cell counts as text for overflow: plain strings, empty cells, and formulas
		/// whose result is a string. Formulas return false when their text is shown, and a
		/// Formula-typed value that is not a TFormula falls through to false.
		/// </summary>
		private bool GivenAssetPath(int r, int c)
		{
			object val = this.SendToAsync(r,c);
			switch (TExcelTypes.ObjectToCellType(val))
			{
				case TCellType.String: return true;
				case TCellType.Formula:
					TFormula form = val as TFormula;
					if (form == null) break;
					if (ImagePath) return false;
					return TExcelTypes.ObjectToCellType(form.Result) == TCellType.String;
				case TCellType.Unknown: return true; //Null/empty cell.
				default: return false;
			}

			return false;
		}

		/// <summary>
		/// True when the text of cell (i, j) may overflow into the column on its right. Overflow is
		/// refused for every cell when AutoLayout is under 0.9. It is also refused when GetDetail
		/// holds for right alignment (left on right-to-left sheets), when the cell is not text, or
		/// when the cell or its right neighbour is in a merged range.
		/// </summary>
		private bool VerifyState(int i, int j)
		{
			if (AutoLayout < 0.9) return false;

			THFlxAlignment al = Endfinally? THFlxAlignment.left: THFlxAlignment.right;
			if (this.InsertBanner.GetDetail(i, j, al)) return false;
			if (!GivenAssetPath(i, j)) return false;
			if (this.SetJMCStatus(i, j)) return false;
			if (this.SetJMCStatus(i, j + 1)) return false;

			return true;
		}

		/// <summary>
		/// Mirror of VerifyState for overflow to the left: it checks the opposite alignment and the
		/// neighbour at j - 1.
		/// </summary>
		private bool CanBind(int i, int j)
		{
			if (AutoLayout < 0.9) return false;

			THFlxAlignment al = Endfinally? THFlxAlignment.right: THFlxAlignment.left;
			if (this.InsertBanner.GetDetail(i, j, al)) return false;
			if (!GivenAssetPath(i, j)) return false;
			if (this.SetJMCStatus(i, j)) return false;
			if (this.SetJMCStatus(i, j - 1)) return false;

			return true;
		}

		/// <summary>
		/// Must run before TestPing is used, so that cells with no value but a visible fill or
		/// border count as used. The array is sized from the current FormatCount.
		/// </summary>
		private void InferredType2D()
		{
			Polygon = new bool [SizeArguments.FormatCount];
			for (int i = Polygon.Length - 1; i >= 0; i--)
			{
				TFlxFormat fl = SizeArguments.GetFormat(i);
				Polygon[i] = LogEvent(fl);
			}
		}

		/// <summary>
		/// True when the format has a fill pattern or any of the four side borders or a diagonal.
		/// </summary>
		private static bool LogEvent(TFlxFormat fl)
		{
			return fl.FillPattern.Pattern != TFlxPatternStyle.None || fl.Borders.Top.Style != TFlxBorderStyle.None || fl.Borders.Left.Style != TFlxBorderStyle.None || fl.Borders.Right.Style != TFlxBorderStyle.None  || fl.Borders.Bottom.Style != TFlxBorderStyle.None || fl.Borders.DiagonalStyle != TFlxDiagonalBorder.None;
		}
		
		/// <summary>
		/// Indexes outside the array, such as the -1 left by a cell with no format, count as plain.
		/// </summary>
		private bool TestPing(int fi)
		{
			if (fi < 0 || fi >= Polygon.Length) return false;
			return Polygon[fi];
		}

		/// <summary>
		/// Grows lr and nc to the bottom row and right column of every merged range on the sheet;
		/// values already larger are kept.
		/// </summary>
		private void FlushAll(ref int lr, ref int nc)
		{
			TCellMergedState st = TCellMergedState.Init();
			for (;;)
			{
				TXlsCellRange r = this.SizeArguments.CellMergedNext(ref st);
				if (r == null) break;
				if (nc < r.Right) nc = r.Right;
				if (lr < r.Bottom) lr = r.Bottom;
			}
		}

		/// <summary>
		/// Finds the right-most visible column that holds a value or a filled or bordered cell.
		/// Each row of non-zero height is scanned from its last stored cell backwards, and the
		/// first qualifying cell is that row's right-most one, so the inner loop breaks there. If
		/// row 5 has cells in columns 2 and 8 and column 8 is hidden, row 5 contributes column 2.
		/// </summary>
		private int RemoveTask()
		{
			int last = 0;

			for (int r = SizeArguments.RowCount; r > 0; r--)
			{
				if (SizeArguments.GetRowHeight(r, true) == 0) continue;
				for (int c = SizeArguments.ColCountInRow(r); c > 0; c--)
				{
					int iformat = - 1;
					object o = SizeArguments.GetCellValueIndexed(r, c, ref iformat);
					if (o == null && !TestPing(iformat)) continue;

					int bigCol = SizeArguments.ColFromIndex(r, c);
					if (SizeArguments.GetColHidden(bigCol)) continue;
					
					if (bigCol > last) last = bigCol;
					break;
				}
			}

			return last;
		}

		/// <summary>
		/// Collects the anchors of the lowest-level shapes: a shape with its own anchor is added
		/// and its children are not visited, and a group without an anchor is searched through
		/// children 1..ChildrenCount.
		/// </summary>
		private static void RemoveHwndHook(List<TClientAnchor> hooks, TShapeProperties sp)
		{
			if (sp.Anchor != null)
			{
				hooks.Add(sp.Anchor);
				return;
			}

			int count = sp.ChildrenCount;
			for (int i = 1; i <= count; i++)
			{
				RemoveHwndHook(hooks, sp.Children(i));
			}
		}

		/// <summary>
		/// Finds the last column to print. Chart sheets always give 1. The scale is forced to 1 and
		/// restored afterwards, so widths are unscaled. ConfigureProxy runs for range index 0 with
		/// a single slot, so it replaces the EditOpts array. The start is the right-most used
		/// column from RemoveTask, extended by merged ranges. The last cell of every row is then
		/// laid out without drawing to see how far its text overflows, and finally the right anchor
		/// column of every printable, visible non-comment object is taken into account.
		/// </summary>
		private int GetSqlName()
		{
			if (SizeArguments.SheetType == TSheetType.Chart) return 1;
			ClassToken.DeleteFile();
			try
			{
				double oldPageSize = SpeakProperty;
				try
				{
					SpeakProperty = 1;
					// Loads widths for columns 1 through Max_Columns + 1 into the cache that
					// AddLocalName and GetAtIndex read.
					ConfigureProxy(new TXlsCellRange(1, 1, 1, FlxConsts.Max_Columns + 1), 0, 1);

					// Right-most column with a non-zero width; overflow is never followed past it.
					int last = AddLocalName();
					TUIRectangle page = ClassToken.ValuePlusTwo;

					InferredType2D();

					int nc = RemoveTask();

					int lr = FlxConsts.Max_Rows;
					// Only nc matters here; lr starts at Max_Rows so merged ranges cannot change
					// anything else.
					this.FlushAll(ref lr, ref nc);

					// Indexes merged cells one column past nc, so a merged range starting just
					// right of the used area still blocks overflow.
					OnClear(new TXlsCellRange(1, 1, SizeArguments.RowCount, nc + 1), 0);

					if (nc > 0)
					{
						double left = 0;
						for (int i = 1; i < nc; i++)
						{
							left += this.GetAtIndex(i);
						}
						// left and right are the x edges of column nc, starting from zero.
						double right = left + this.GetAtIndex(nc);

						double y = 0;
						double y2 = 0;
						int rightmax = SizeArguments.RowCount;
						if (rightmax > 0)
						{
							y2 = y +  SizeArguments.GetRowHeight(1, true) / Quality;
							UshortParser ignore = new UshortParser();
							bool mergedWithPrev = false;
							for (int r = 1; r <= rightmax; r++)
							{
								// The x edges depend only on nc, so skipped rows do not need their
								// y positions.
								if (SizeArguments.IsEmptyRow(r)) continue; //Optimization for hugely zeroed sheets.
								if (SizeArguments.GetRowHeight(r, true) == 0) continue;
								do
								{
									TUIRectangle rect = TUIRectangle.FromLTRB(left, y, right, y2);
									// Lays out the cell in column nc with fullFormat false, so
									// nothing is drawn. TableName turns off the search for a right
									// neighbour whose text flows left, and FromHexString records
									// each column the text crosses in ignore.
									this.MergeOrigins(nc, r, nc, r, rect, page, ignore, false, false, TFChunk.TableName, NoRootModule.CloseSource);
									mergedWithPrev = true;

									// The key (r, nc) in ignore means the text ran past column nc.
									// nc then moves right across every column it reached, up to
									// last, and the do-while lays out the new last cell of the row
									// again, because its own text may run further.
									if (nc < last && ignore.ContainsKey(FakeScheduler.DrawBorder(r, nc)))
									{
										//We merged with the next column, we don't want to render there.
										left = right;
										double atIndex = 0;
										while (nc < last && ignore.ContainsKey(FakeScheduler.DrawBorder(r, nc)))
										{
											nc++;
											left = right + atIndex;
											atIndex += this.GetAtIndex(nc);
										}
										
										right += atIndex;
										mergedWithPrev = false;
									}
								}
								while (!mergedWithPrev);

								y = y2;
								if (r < rightmax) y2 += (double)SizeArguments.GetRowHeight(r + 1, true) / (double)Quality;
							}
						}
					}

					// Printable, visible objects other than comments push the result right to
					// their right anchor column.
					int objc = SizeArguments.ObjectCount;
					for (int objindex = 1; objindex <= objc; ++objindex)
					{
						TShapeProperties sp = SizeArguments.GetObjectProperties(objindex, false);
						if (!sp.Print || !sp.Visible || sp.ObjectType == TObjectType.Comment) continue;

						List<TClientAnchor> hooks = new List<TClientAnchor>();
						RemoveHwndHook(hooks, sp);
						foreach (TClientAnchor ca in hooks)
						{
							if (ca != null && ca.Col2 > nc) nc = ca.Col2;
						}
					}
					return nc;
				
				}
				finally
				{
					SpeakProperty = oldPageSize;
				}
			}
			finally
			{
				ClassToken.DisposeScript();
			}
			
		}

		/// <summary>
		/// Scans down from Max_Columns + 1 to the first column with a non-zero width; it gives 0
		/// when every width is zero.
		/// </summary>
		private int AddLocalName()
		{
			int last = FlxConsts.Max_Columns + 1;
			while (last > 0 && this.GetAtIndex(last) == 0) last--;
			return last;
		}

		/// <summary>
		/// True when row r is visible and has a filled or bordered row format, or a value or
		/// formatted cell in a column that is not hidden. Zero-height rows never count.
		/// </summary>
		private bool HideWidget(int r)
		{
			if (SizeArguments.GetRowHeight(r, true) == 0) return false;
			if (TestPing(SizeArguments.GetRowFormat(r))) return true;

			for (int c = SizeArguments.ColCountInRow(r); c > 0; c--)
			{
				int iformat = - 1;
				object o = SizeArguments.GetCellValueIndexed(r, c, ref iformat);
				if (o == null && !TestPing(iformat)) continue;

				int bigCol = SizeArguments.ColFromIndex(r, c);
				if (SizeArguments.GetColHidden(bigCol)) continue;

				return true;
			}
			return false;
		}

		/// <summary>
		/// Last row to print: chart sheets give 1. Otherwise it is the last row found by
		/// HideWidget, then raised to the bottom of any merged range and to the bottom anchor row
		/// of any printable, visible non-comment object. It can be 0 for an empty sheet. With data
		/// in row 10 and a merged range A9:B14, the result is 14.
		/// </summary>
		private int GetDockBar()
		{
			if (SizeArguments.SheetType == TSheetType.Chart) return 1;

			int lr = SizeArguments.RowCount;
			InferredType2D();

			for (; lr > 0; lr--)
			{
				if (this.HideWidget(lr)) break;
			}

			// Only lr is used afterwards; nc is a throwaway so that merged ranges cannot lower
			// anything.
			int nc = FlxConsts.Max_Columns;
			FlushAll(ref lr, ref nc);

			int objc = SizeArguments.ObjectCount;
			for (int objindex = 1; objindex <= objc; ++objindex)
			{
				TShapeProperties sp = SizeArguments.GetObjectProperties(objindex, false);
				if (!sp.Print || !sp.Visible || sp.ObjectType == TObjectType.Comment) continue;

				List<TClientAnchor> hooks = new List<TClientAnchor>();
				RemoveHwndHook(hooks, sp);
				foreach (TClientAnchor ca in hooks)
				{
					if (ca != null && ca.Row2 > lr) lr = ca.Row2;
				}
			}

			return lr;
		}

		private object SendToAsync(int r, int c)
		{
			return this.CreateTraceLog(r, c, true);
		}

		/// <summary>
		/// Value to draw for a cell: cells inside a merged range that are not its top-left cell
		/// give null. A cell in a hidden column or a zero-height row also gives null unless
		/// EmptyLine marks it as merged.
		/// </summary>
		private object CreateTraceLog(int r, int c, bool allowValidation)
		{
			bool hasData;
			TXlsCellRange final = this.EmptyLine(r, c, allowValidation, out hasData);
			if (r != final.Top || c != final.Left) return null; //Not the Top,Left cell on the merged range.
			if (SizeArguments.GetColHidden(c) || SizeArguments.GetRowHeight(r, true) == 0) 
			{
				if (!hasData) return null;
			}

			return SizeArguments.GetCellValue(r,c);
		}

		private bool GetIntDefault(int i, int j)
		{
			return this.DefineEvent(i, j, true);
		}

		/// <summary>
		/// True when the cell draws nothing: a null value or an empty string or rich string.
		/// Coordinates of zero or less, or beyond one past the sheet maximum, give false, so
		/// overflow scans stop there.
		/// </summary>
		private bool DefineEvent(int i, int j, bool allowValidation)
		{
			if (i <= 0 || j <= 0 || i > FlxConsts.Max_Rows + 1 || j > FlxConsts.Max_Columns + 1) return false;

			object o = this.CreateTraceLog(i, j, allowValidation);
			return o == null || ((o is string || o is TRichString) && o.ToString().Length == 0);
		}

		/// <summary>
		/// True when a column can join a center-across-selection span: its row height or column
		/// width is zero, or the cell itself has center-across-selection alignment.
		/// </summary>
		private bool WriteTo(int i, int j)
		{
			if (this.SizeArguments.GetRowHeight(i, true) <= 0) return true;
			if (this.SizeArguments.GetColWidth(j, true) <= 0) return true;

			return this.InsertBanner.EnqueueTask(i, j) == THFlxAlignment.center_across_selection;
		}

		private TXlsCellRange WithVariables(int i, int j, out bool hasData)
		{
			return this.EmptyLine(i, j, true, out hasData);
		}
		#region Duplicated
		/// <summary>
		/// Returns true if r,c is on a merged cell and is not the toppost, leftmost cell on the range.
		/// </summary>
		/// <param name="r"></param>
		/// <param name="c"></param>
		/// <returns></returns>
		public bool SetJMCStatus(int r, int c)
		{
			// True for every cell that OnClear recorded as part of a merged range for the current
			// range index, the top-left cell included.
			return EditOpts[VisitedNodes].ContainsKey(FakeScheduler.DrawBorder(r, c));
		}


		/// <summary>
		/// Gets the merged range where this cell is. If the cell is not merged, returns a range with the same cell.
		/// </summary>
		/// <param name="r"></param>
		/// <param name="c"></param>
		/// <param name="allowValidation">If true, a cell with "center across selection" alignment is extended over the empty cells around it.</param>
		/// <param name="hasData">True if the cell is inside a merged range.</param>
		/// <returns></returns>
		public TXlsCellRange EmptyLine(int r, int c, bool allowValidation, out bool hasData)
		{
			// Row or column 0 are heading positions and are never merged.
			TXlsCellRange ret = null;
			hasData = false;
			if (r == 0 || c == 0) return new TXlsCellRange(r, c, r, c);

			hasData = EditOpts[VisitedNodes].TryGetValue(FakeScheduler.DrawBorder(r, c), out ret);
			if (!hasData) ret = new TXlsCellRange(r, c, r, c);
			else ret = (TXlsCellRange)ret.Clone();

			// Center-across-selection is only widened from the top-left cell of its range.
			if (allowValidation && this.InsertBanner.EnqueueTask(r, c) == THFlxAlignment.center_across_selection && ret.Top == r && ret.Left == c)
			{
				// When the cell itself is empty, the span moves left across empty center-across
				// cells. The move is kept only if the scan stops at a non-empty column; otherwise
				// Left goes back to where it was.
				if (this.DefineEvent(r, ret.Left, false))
				{
					int oldLeft = ret.Left;
					bool prevColIsEmpty = this.DefineEvent(r, ret.Left - 1, false);
					while (ret.Left > 1 & prevColIsEmpty && this.SetCredentials(r, ret.Left - 1).HAlignment == THFlxAlignment.center_across_selection)
					{
						ret.Left--;
						prevColIsEmpty = this.DefineEvent(r, ret.Left - 1, false);
					}

					if (prevColIsEmpty) ret.Left = oldLeft;
				}

				int maxcol = this.SizeArguments.ColCountInRow(r);
				int slastCol = 0;
				if (maxcol > 0) slastCol = this.SizeArguments.ColFromIndex(r, maxcol);

				// Widens the span to the right across empty columns that are hidden or
				// center-across, up to one past the row's last stored cell. If B3 holds text and
				// C3 and D3 are empty center-across cells before a value in E3, the span becomes
				// B3:D3.
				while (ret.Right <= slastCol && this.DefineEvent(r, ret.Right + 1, false) && this.WriteTo(r, ret.Right + 1))
				{
					ret.Right++;
				}

			}
				
			return ret;
		}
		#endregion

		/// <summary>
		/// Heading row height in layout units: a positive HeadingRowHeight is used, zero uses the
		/// default of 250, and a negative value measures the default font. The measured height is
		/// cached in DetailColumn and is not divided by Quality, because it is already in canvas
		/// units at the current scale.
		/// </summary>
		protected double AsUnmapKeys()
		{
			double height = 250;
			if (InsertBanner.HeadingRowHeight > 0) height = InsertBanner.HeadingRowHeight;
			if (InsertBanner.HeadingRowHeight < 0)
			{
				if (DetailColumn > 0) return DetailColumn;
				TFlxFont fnt = SizeArguments.GetDefaultFontNormalStyle;
				TUIFont uiFont = PairRegex.TryInvoke(fnt, SpeakProperty);
				DetailColumn = uiFont.GetHeight(72);
				return DetailColumn;
			}
			return height / Quality * SpeakProperty;
		}

		/// <summary>
		/// Height of one row in layout units at the current scale.
		/// </summary>
		protected double EntrySet(int row)
		{
			return SizeArguments.GetRowHeight(row, true) / Quality * SpeakProperty;
		}

		/// <summary>
		/// Signed total height from row1 up to but not including row2. (3, 5) gives h3 + h4, and
		/// (5, 3) gives -(h3 + h4), so callers can measure upward or downward from a reference row.
		/// </summary>
		protected double DelegateName(int row1, int row2)
		{
			double result = 0;
			for (int r = row1; r < row2; r++)
			{
				result += SizeArguments.GetRowHeight(r, true) / Quality * SpeakProperty;
			}
			for (int r = row1 - 1; r >= row2; r--)
			{
				result -= SizeArguments.GetRowHeight(r, true) / Quality * SpeakProperty;
			}
			return result;
		}

		/// <summary>
		/// Rebuilds the merged-cell lookup for one range. Each merged range is clipped to the
		/// range, and every cell in the overlap maps to the full, unclipped merged range. Merged
		/// ranges outside the range give empty loops and add nothing.
		/// </summary>
		protected void OnClear(TXlsCellRange range, int rangeIndex)
		{
			EditOpts[rangeIndex] = new TopicSettings();
			TCellMergedState st = TCellMergedState.Init();
			for (;;)
			{
				TXlsCellRange merged = SizeArguments.CellMergedNext(ref st);
				if (merged == null) break;
				int left = Math.Max(merged.Left, range.Left);
				int right = Math.Min(merged.Right, range.Right);
				int top = Math.Max(merged.Top, range.Top);
				int bottom = Math.Min(merged.Bottom, range.Bottom);
				for (int c = left; c <= right; c++)
				{
					for (int r = top; r <= bottom; r++)
					{
						EditOpts[rangeIndex][FakeScheduler.DrawBorder(r, c)] = merged;
					}
				}
			}
		}

		/// <summary>
		/// Grows the width cache to cover both the old span and the range, reading every column
		/// again from the sheet; if the range already fits, nothing happens. With Family 5 and an
		/// empty cache, the range 5..10 loads six widths for columns 5 through 10.
		/// </summary>
		protected void GetFileContent(TXlsCellRange range)
		{
			int[] oldWidths = ScriptPacks;
			int oldFirst = Family;
			if (range.Left < Family || range.Right > Family + ScriptPacks.Length)
			{
				Family = Math.Min(oldFirst, range.Left);
				int last = Math.Max(range.Right, oldFirst + oldWidths.Length);
				ScriptPacks = new int[last - Family + 1];
				for (int c = Family; c < Family + ScriptPacks.Length; c++)
				{
					ScriptPacks[c - Family] = SizeArguments.GetColWidth(c, true);
				}
			}
		}

		/// <summary>
		/// Builds the object index for one range, sized by the row and column counts passed in.
		/// </summary>
		private void Substitute8(int rangeIndex, TXlsCellRange range, int rowCount, int colCount)
		{
			ServiceHandle[rangeIndex] = new MiniObject(rowCount, colCount, range);
			ServiceHandle[rangeIndex].GetMappers(InsertBanner);
		}

		/// <summary>
		/// Heading column width: a positive HeadingColWidth is used and zero uses the default of
		/// 920, both divided by GoogleBase and scaled. A negative value measures the widest digit
		/// repeated once more than the digit count of lastRow, so row 250 uses four characters. The
		/// result is cached per lastRow.
		/// </summary>
		protected double AddLeaseAction(int lastRow)
		{
			double width = 920;
			if (InsertBanner.HeadingColWidth > 0) width = InsertBanner.HeadingColWidth;
			if (InsertBanner.HeadingColWidth < 0)
			{
				TFlxFont fnt = SizeArguments.GetDefaultFontNormalStyle;
				TUIFont uiFont = PairRegex.TryInvoke(fnt, SpeakProperty);
				if (ThisParam > 0 && JsonPath == lastRow) return ThisParam;
				ThisParam = uiFont.GetWidth(new string(CsvLayoutTest(uiFont), GetResultsAs(lastRow) + 1), 72, TFlxReadingOrder.LeftToRight);
				JsonPath = lastRow;
				return ThisParam;
			}
			return width / GoogleBase * SpeakProperty * AutoLayout;
		}

		/// <summary>
		/// Returns the digit with the greatest measured width; on a tie the lower digit is kept.
		/// </summary>
		private char CsvLayoutTest(TUIFont font)
		{
			char widest = '0';
			double maxWidth = 0;
			for (char c = '0'; c <= '9'; c++)
			{
				double w = font.GetWidth(c.ToString(), 72, TFlxReadingOrder.LeftToRight);
				if (w > maxWidth)
				{
					widest = c;
					maxWidth = w;
				}
			}
			return widest;
		}

		private int GetResultsAs(int value)
		{
			return value.ToString().Length;
		}

		/// <summary>
		/// Column width in layout units, from the cache when the column is inside it and from the
		/// sheet otherwise.
		/// </summary>
		protected double GetAtIndex(int col)
		{
			if (col < Family || col - Family >= ScriptPacks.Length)
			{
				return SizeArguments.GetColWidth(col, true) / GoogleBase * SpeakProperty;
			}
			return ScriptPacks[col - Family] / GoogleBase * SpeakProperty;
		}

		/// <summary>
		/// Signed total width from col1 up to but not including col2, built the same way as
		/// DelegateName.
		/// </summary>
		protected double FieldAttr(int col1, int col2)
		{
			double result = 0;
			for (int c = col1; c < col2; c++)
			{
				result += GetAtIndex(c);
			}
			for (int c = col1 - 1; c >= col2; c--)
			{
				result -= GetAtIndex(c);
			}
			return result;
		}

		/// <summary>
		/// Rectangle of one cell inside area, whose top-left corner stands for range.Top and
		/// range.Left; on right-to-left sheets x is measured back from area.Right.
		/// </summary>
		private TUIRectangle WriteYaml(int row, int col, ref TUIRectangle area, ref TXlsCellRange range)
		{
			if (Endfinally)
			{
				double w = GetAtIndex(col);
				return new TUIRectangle(area.Right - FieldAttr(range.Left, col) - w, area.Top + DelegateName(range.Top, row), w, EntrySet(row));
			}
			return new TUIRectangle(area.Left + FieldAttr(range.Left, col), area.Top + DelegateName(range.Top, row), GetAtIndex(col), EntrySet(row));
		}

		/// <summary>
		/// Rectangle of an object anchor inside area. Dx offsets are read as 1024ths of the anchor
		/// column's width and Dy offsets as 255ths of the row's height. On right-to-left sheets the
		/// left edge comes from Col2/Dx2 and the right edge from Col1/Dx1.
		/// </summary>
		public TUIRectangle WriteDouble(TXlsCellRange range, TUIRectangle area, TClientAnchor anchor)
		{
			if (Endfinally)
			{
				return TUIRectangle.FromLTRB(
					area.Right - (FieldAttr(range.Left, anchor.Col2) + anchor.Dx2 * GetAtIndex(anchor.Col2) / 1024),
					area.Top + DelegateName(range.Top, anchor.Row1) + anchor.Dy1 * EntrySet(anchor.Row1) / 255,
					area.Right - (FieldAttr(range.Left, anchor.Col1) + anchor.Dx1 * GetAtIndex(anchor.Col1) / 1024),
					area.Top + DelegateName(range.Top, anchor.Row2) + anchor.Dy2 * EntrySet(anchor.Row2) / 255);
			}
			return TUIRectangle.FromLTRB(
				area.Left + FieldAttr(range.Left, anchor.Col1) + anchor.Dx1 * GetAtIndex(anchor.Col1) / 1024,
				area.Top + DelegateName(range.Top, anchor.Row1) + anchor.Dy1 * EntrySet(anchor.Row1) / 255,
				area.Left + FieldAttr(range.Left, anchor.Col2) + anchor.Dx2 * GetAtIndex(anchor.Col2) / 1024,
				area.Top + DelegateName(range.Top, anchor.Row2) + anchor.Dy2 * EntrySet(anchor.Row2) / 255);
		}

		/// <summary>
		/// Turns a stored rotation into degrees: 0..90 stay as they are, 91..180 become 90 -
		/// rotation (135 gives -45), and 255 marks stacked vertical text with angle 0.
		/// Right-to-left sheets negate the angle except for 90 and 180, so 45 becomes -45.
		/// </summary>
		internal static double GetNextInAEL(int rotation, out bool vertical, bool rightToLeft)
		{
			vertical = rotation == 255;
			double sign = rightToLeft && rotation != 90 && rotation != 180 ? -1 : 1;
			if (rotation < 0) return 0;
			if (rotation <= 90) return sign * rotation;
			if (rotation <= 180) return sign * (90 - rotation);
			return 0;
		}

		/// <summary>
		/// Column heading label: the number in R1C1 mode, otherwise the column letters.
		/// </summary>
		private TRichString RoundInPlace(int col)
		{
			return new TRichString(InsertBanner.OptionsR1C1 ? col.ToString(CultureInfo.CurrentCulture) : TCellAddress.EncodeColumn(col), new TRTFRun[0], SizeArguments);
		}

		private TRichString OpenWrite(int row)
		{
			return new TRichString(row.ToString(CultureInfo.CurrentCulture), new TRTFRun[0], SizeArguments);
		}

		private TUISize OnFrameEnter(TUIFont font, UnassignSeat text, out double ascent)
		{
			return LocalSym.CreateSalt(ClassToken, PairRegex, SpeakProperty, font, text, out ascent);
		}

		/// <summary>
		/// Lays out, and when fullFormat is set draws, one cell. Merged and center-across ranges
		/// are resolved to their top-left cell. Empty cells look for a neighbour whose text flows
		/// into them, and text that fits is handed to ToAction. The defaults set before the value
		/// path are what row and column heading cells (row or col 0) use. spill controls which
		/// neighbour searches empty cells run, and ignore collects the cells that text already
		/// covers.
		/// </summary>
		private void MergeOrigins(int col, int row, int drawCol, int drawRow, TUIRectangle cellRect, TUIRectangle clipRect, UshortParser ignore, bool fullFormat, bool emptyCell, TFChunk spill, NoRootModule section)
		{
			// Inner cell margin in canvas units, from the workbook's margin factor.
			double margin = InsertBanner.CellMarginFactor * RightBound * SpeakProperty / 100;
			bool multiLine = false;
			bool isText = false;
			bool isGeneralAlign = false;
			THFlxAlignment hAlign = THFlxAlignment.general;
			TVFlxAlignment vAlign = TVFlxAlignment.bottom;
			double rotation = 0;
			bool vertical = false;
			bool shrinkToFit = false;
			double number = 0;
			TUIColor fontColor = Colors.Black;
			TFlxFont font = SizeArguments.GetDefaultFont;
			ComparerFunc fontStyle = new ComparerFunc(TFlxFontStyles.None);
			CollectionInfo hSpill = CollectionInfo.Greater;
			OpenImagesPad vPos = OpenImagesPad.LargeHeapSize;
			double indent = 0;
			double iconWidth = 0;
			bool hideValue = false;
			TRichString text = new TRichString();
			TFlxReadingOrder readingOrder = TFlxReadingOrder.Context;
			if (SizeArguments == null) return;

			TAdaptativeFormats adaptative = null;
			bool hasData = false;
			if (row > 0 && col > 0)
			{
				TXlsCellRange merged = WithVariables(row, col, out hasData);
				// In empty-cell passes, merged cells are left to the passes that draw merged
				// ranges from their origin.
				if (hasData & emptyCell) return;

				// For a center-across span that is not a merged range, every covered column except
				// the last is marked in ignore, because the text covers it.
				if (!hasData && merged.Right > col && ignore != null)
				{
					for (int c = col; c < merged.Right; c++)
					{
						ignore[FakeScheduler.DrawBorder(row, c)] = null;
					}
				}

				// The rectangle is widened to the whole merged span and moved back to the merged
				// origin when called for an inner cell; on right-to-left sheets X moves by the
				// columns to the right of col.
				if (Endfinally)
				{
					if (merged.Left != merged.Right) cellRect.Width = FieldAttr(merged.Left, merged.Right + 1);
					if (col < merged.Right) cellRect.X -= FieldAttr(col + 1, merged.Right + 1);
				}
				else
				{
					if (col > merged.Left) cellRect.X -= FieldAttr(merged.Left, col);
					if (merged.Left != merged.Right) cellRect.Width = FieldAttr(merged.Left, merged.Right + 1);
				}
				if (row > merged.Top) cellRect.Y -= DelegateName(merged.Top, row);
				if (merged.Top != merged.Bottom) cellRect.Height = DelegateName(merged.Top, merged.Bottom + 1);

				// An inner cell draws the whole merged range from its top-left cell, using the
				// rectangle already moved there, so the text is drawn once and is clipped where
				// the caller asked.
				if (col > merged.Left || row > merged.Top)
				{
					MergeOrigins(merged.Left, merged.Top, drawCol, drawRow, cellRect, clipRect, ignore, fullFormat, emptyCell, spill, section);
					return;
				}

				object value = SendToAsync(row, col);
				TFormula formula = value as TFormula;
				if (formula != null)
				{
					if (ImagePath) value = formula.Text;
					else value = formula.Result;
				}

				TDrawingConditionalFormat condFmt;
				TFlxFormat fmt = IsAlive(row, col, hasData, fullFormat, out condFmt);
				readingOrder = fmt.ReadingOrder;
				SetCaretPos(value, fmt, ref isText, ref number, ref hSpill);
				multiLine = fmt.WillWrap;
				// Wrapping applies to text, and to other values only when the number format itself
				// contains a line break.
				if (!isText & multiLine && !fmt.Format.Contains("\n")) multiLine = false;

				fontColor = fmt.Font.Color.ToColor(InsertBanner, Colors.Black);
				font = (TFlxFont)fmt.Font.Clone();
				// Data bars and icon sets are drawn only when fully formatting; they may hide the
				// value and reserve width for an icon.
				if (fullFormat) GetFirstLine(InsertBanner, fmt, condFmt, font, cellRect, margin, out iconWidth, out hideValue);

				fontStyle = new ComparerFunc(fmt.Font.Style);
				rotation = GetNextInAEL(fmt.Rotation, out vertical, Endfinally);
				// Shrink-to-fit is ignored when the text wraps.
				shrinkToFit = fmt.ShrinkToFit && !fmt.WillWrap;
				hAlign = fmt.HAlignment;
				// For general alignment hSpill keeps the direction SetCaretPos chose from the
				// value type; explicit alignments replace it.
				MoveCaret(hAlign, ref hSpill, out isGeneralAlign);
				vAlign = fmt.VAlignment;
				AsJsonString(vAlign, rotation, ref vPos);

				bool hasDate, hasTime;
				// Number formatting may change fontColor as well as the text.
				text = TFlxNumberFormat.FormatValue(value, fmt.Format, ref fontColor, SizeArguments, out hasDate, out hasTime, out adaptative);
				if (adaptative != null && !adaptative.IsEmpty) text = new TRichString(adaptative.ApplySeparators(text.ToString()));
				text = PersonError.FindHomeChain(text, ExpiresIn, fmt.ReadingOrder, RidOfField);

				if (fmt.Indent != 0)
				{
					// Indent width comes from the format's indent level and the workbook's space
					// width; it is scaled always, only when headings print, or never, depending on
					// CellIndentationRendering.
					indent = fmt.Indent * 3 * ExcelMetrics.GetFont0SpaceWidth(InsertBanner) * 0.743;
					switch (InsertBanner.CellIndentationRendering)
					{
						case TCellIndentationRendering.ScaleIndentationWithPrintScale:
							indent *= SpeakProperty;
							break;
						case TCellIndentationRendering.DontScaleIndentationWithPrintScaleExceptWhenPrintHeadings:
							if (InsertBanner.PrintHeadings) indent *= SpeakProperty;
							break;
					}
				}
			}

			// Row heading cells of rows that do not have automatic row height are drawn bold and
			// navy.
			if (col == 0 && row > 0 & !InsertBanner.GetAutoRowHeight(row))
			{
				font.Style |= TFlxFontStyles.Bold;
				fontColor = Colors.Navy;
			}

			// Heading cells are centered and labelled with column letters or the row number; the
			// corner cell (0, 0) keeps empty text.
			if (col == 0 || row == 0)
			{
				hSpill = CollectionInfo.DoNewLine;
				if (row == 0 && col != 0) text = RoundInPlace(col);
				else if (row != 0) text = OpenWrite(row);
			}

			// An empty cell draws nothing of its own, but text from a neighbour may flow into it.
			// The left search walks left past empty cells to the nearest stored cell and, if that
			// cell may overflow right, lays it out at its own position; Flyweight turns this
			// search off. The right search is the mirror and is turned off by TableName.
			if (GetIntDefault(row, col))
			{
				//Empty cell: text from a neighbour cell might overflow into it.
				if (spill != TFChunk.Flyweight)
				{
					// Cell indices start at 1, so index 0 means no stored cell lies to the left.
					int index = SizeArguments.ColToIndex(row, col) - 1;
					while (index > 0 && GetIntDefault(row, SizeArguments.ColFromIndex(row, index))) index--;
					if (index > 0)
					{
						int leftCol = SizeArguments.ColFromIndex(row, index);
						if (VerifyState(row, leftCol))
						{
							double x1, x2;
							Grouping4(col, ref cellRect, leftCol, out x1, out x2);
							MergeOrigins(leftCol, row, drawCol, drawRow, TUIRectangle.FromLTRB(x1, cellRect.Top, x2, cellRect.Bottom), clipRect, ignore, fullFormat, emptyCell, spill, section);
						}
					}
				}

				if (spill != TFChunk.TableName)
				{
					int index = SizeArguments.ColToIndex(row, col);
					while (index > 0 && index <= SizeArguments.ColCountInRow(row) && GetIntDefault(row, SizeArguments.ColFromIndex(row, index))) index++;
					if (index > 0 && index <= SizeArguments.ColCountInRow(row))
					{
						int rightCol = SizeArguments.ColFromIndex(row, index);
						if (CanBind(row, rightCol))
						{
							double x1, x2;
							Grouping4(col, ref cellRect, rightCol, out x1, out x2);
							MergeOrigins(rightCol, row, drawCol, drawRow, TUIRectangle.FromLTRB(x1, cellRect.Top, x2, cellRect.Bottom), clipRect, ignore, fullFormat, emptyCell, spill, section);
						}
					}
				}
				return;
			}

			// An icon takes room on the left, so the text rectangle starts after it.
			TUIRectangle textRect = iconWidth > 0 ? new TUIRectangle(cellRect.Left + iconWidth, cellRect.Top, cellRect.Width - iconWidth, cellRect.Height) : cellRect;
			// AlterRoute and OnClosing bracket each fully drawn cell of the main body section.
			if (fullFormat && section == NoRootModule.CloseSource) ClassToken.AlterRoute(drawRow, drawCol);
			if (!hideValue)
			{
				UnassignSeat seat = new UnassignSeat(text, readingOrder);
				ToAction(SizeArguments, ClassToken, PairRegex, SpeakProperty, ExpiresIn, this, col, row, ref textRect, ref clipRect, ignore, fullFormat, emptyCell, margin, multiLine, isGeneralAlign, hAlign, vAlign, rotation, vertical, font, ref fontColor, ref fontStyle, ref hSpill, vPos, indent, seat, hasData, isText, number, adaptative, shrinkToFit, Endfinally);
			}
			if (fullFormat && section == NoRootModule.CloseSource) ClassToken.OnClosing();
		}

		/// <summary>
		/// x edges of otherCol, measured from col's own rectangle with signed widths, so a column
		/// on the left comes out at a lower x. For col 5 and otherCol 3: x1 = Left - (w3 + w4) and
		/// x2 = Left - w4; right-to-left sheets measure back from Right.
		/// </summary>
		private void Grouping4(int col, ref TUIRectangle cellRect, int otherCol, out double x1, out double x2)
		{
			if (Endfinally)
			{
				x1 = cellRect.Right - FieldAttr(col, otherCol + 1);
				x2 = cellRect.Right - FieldAttr(col, otherCol);
				return;
			}
			x1 = cellRect.Left + FieldAttr(col, otherCol);
			x2 = cellRect.Left + FieldAttr(col, otherCol + 1);
		}

		/// <summary>
		/// On right-to-left sheets this mirrors x through the axis: mirror is the sum of the area's
		/// left and right edges, so mirror - x reflects across the center.
		/// </summary>
		private double AddItem(double x, double mirror)
		{
			if (!Endfinally) return x;
			return mirror - x;
		}

		/// <summary>
		/// Draws the data bar and then the icon; icons are skipped on rotated cells, and either one
		/// can set hideValue.
		/// </summary>
		private void GetFirstLine(ExcelFile workbook, TFlxFormat fmt, TDrawingConditionalFormat condFmt, TFlxFont font, TUIRectangle cellRect, double margin, out double iconWidth, out bool hideValue)
		{
			iconWidth = 0;
			hideValue = false;
			if (condFmt == null) return;

			if (condFmt.DataBar.HasDataBar)
			{
				if (!hideValue) hideValue = condFmt.DataBar.HideValues;
				VisualMode3(condFmt, cellRect);
			}

			if (condFmt.IconSet.HasIcon && fmt.Rotation == 0)
			{
				if (!hideValue) hideValue = condFmt.IconSet.HideValues;
				HandleEsc(fmt, condFmt, font, cellRect, out iconWidth);
			}
		}

		/// <summary>
		/// The bar rectangle holds fractions of the cell's inner area inside the margins. A
		/// negative width draws nothing, and a zero width is kept only to draw the axis. Empty
		/// colours give a null pen or brush for the fill call.
		/// </summary>
		private void VisualMode3(TDrawingConditionalFormat condFmt, TUIRectangle cellRect)
		{
			double margin = InsertBanner.CellMarginFactor * SpeakProperty;
			TUIRectangle bar = condFmt.DataBar.Rectangle;
			double width = (cellRect.Width - margin * 2) * bar.Width;
			if (width < 0) return;
			if (condFmt.DataBar.AxisColor.IsEmpty && width == 0) return;
			double height = (cellRect.Height - margin * 2) * bar.Height;
			if (height <= 0) return;

			TUIRectangle barRect = new TUIRectangle(cellRect.Left + margin + (cellRect.Width - margin * 2) * bar.Left, cellRect.Top + margin + (cellRect.Height - margin * 2) * bar.Top, width, height);
			ClassToken.TestCtor(cellRect);
			if (width > 0)
			{
				using (TUIPen pen = TearDown(condFmt.DataBar.BorderColor))
				{
					using (TUIBrush brush = ForOpenType(barRect, condFmt.DataBar.FillColor, condFmt.DataBar.IsGradient, condFmt.DataBar.IsRightToLeft))
					{
						ClassToken.ObjectEquals(pen, brush, barRect.Left, barRect.Top, barRect.Width, barRect.Height);
					}
				}
			}

			if (!condFmt.DataBar.AxisColor.IsEmpty)
			{
				using (TUIPen axisPen = TUIPen.Create(condFmt.DataBar.AxisColor, 0.75 * SpeakProperty))
				{
					axisPen.DashStyle = TUIDashStyle.Dash;
					// The dashed axis line sits at the bar's left edge, or at its right edge when
					// the bar runs right to left.
					double axisPos = condFmt.DataBar.IsRightToLeft ? condFmt.DataBar.Rectangle.Right : condFmt.DataBar.Rectangle.Left;
					double x = cellRect.Left + margin + (cellRect.Width - 2 * margin) * axisPos;
					ClassToken.ReadAttributes(axisPen, x, cellRect.Top, x, cellRect.Bottom);
				}
			}
		}

		private TUIPen TearDown(TUIColor color)
		{
			if (color.IsEmpty) return null;
			return TUIPen.Create(color, 0.5 * SpeakProperty);
		}

		/// <summary>
		/// Gradients fade between the colour and white, in reverse for right-to-left bars.
		/// </summary>
		private TUIBrush ForOpenType(TUIRectangle rect, TUIColor color, bool gradient, bool rightToLeft)
		{
			if (color.IsEmpty) return null;
			if (gradient)
			{
				if (rightToLeft) return TUILinearGradientBrush.Create(rect, TUIColor.FromArgb(255, 255, 255), color, 0, false);
				return TUILinearGradientBrush.Create(rect, color, TUIColor.FromArgb(255, 255, 255), 0, false);
			}
			return TUISolidBrush.Create(color);
		}

		/// <summary>
		/// The icon is a square whose side is the line height of a sample text minus two margins,
		/// placed at the top, center or bottom following the vertical alignment. The width handed
		/// back includes a margin on each side.
		/// </summary>
		private void HandleEsc(TFlxFormat fmt, TDrawingConditionalFormat condFmt, TFlxFont font, TUIRectangle cellRect, out double iconWidth)
		{
			TUIFont uiFont = PairRegex.TryInvoke(font, SpeakProperty);
			double margin = InsertBanner.CellMarginFactor * SpeakProperty * 1.5;
			double size = ClassToken.GetNode(UnassignSeat.CbFrame, uiFont, null).Height - 2 * margin;
			double top = cellRect.Top + margin;
			double left = cellRect.Left + margin;
			switch (fmt.VAlignment)
			{
				case TVFlxAlignment.center:
					top = (cellRect.Top + cellRect.Bottom - size) / 2;
					break;
				case TVFlxAlignment.bottom:
				case TVFlxAlignment.justify:
				case TVFlxAlignment.distributed:
					top = cellRect.Bottom - size - margin;
					break;
			}

			ClassToken.TestCtor(cellRect);
			new LogEnabler(ClassToken, SpeakProperty).AddInstance(new TUIRectangle(left, top, size, size), condFmt.IconSet.Icon.IconSet, condFmt.IconSet.Icon.IconNumber);
			iconWidth = size + 2 * margin;
		}

		/// <summary>
		/// Picks the default overflow direction from the value type, using the same values
		/// MoveCaret uses for left, center and right. Booleans and errors are centered; strings are
		/// left, or right when ParseAsset holds, and are marked as text; numbers and other types go
		/// right. A number is kept only when the format is empty, "@" or General, so ToAction can
		/// shorten it with AllDynamic when it does not fit.
		/// </summary>
		public static void SetCaretPos(object value, TFlxFormat fmt, ref bool isText, ref double number, ref CollectionInfo hSpill)
		{
			switch (TExcelTypes.ObjectToCellType(value))
			{
				case TCellType.Bool:
				case TCellType.Error:
					hSpill = CollectionInfo.DoNewLine;
					return;

				case TCellType.String:
				case TCellType.Unknown:
					string s = (string)(value as TRichString);
					if (s == null) s = value as string;
					if (s != null && UnassignSeat.ParseAsset(s, true)) hSpill = CollectionInfo.LoadFileSymbol;
					else hSpill = CollectionInfo.Greater;
					isText = true;
					return;

				case TCellType.Number:
					if (fmt.Format == null || fmt.Format.Length == 0 || fmt.Format == "@" || string.Equals(fmt.Format, "general", StringComparison.OrdinalIgnoreCase))
					{
						number = Convert.ToDouble(value, CultureInfo.CurrentCulture);
					}
					hSpill = CollectionInfo.LoadFileSymbol;
					return;

				default:
					hSpill = CollectionInfo.LoadFileSymbol;
					return;
			}
		}

		/// <summary>
		/// Justify and distributed go to the top only when the text is not rotated; other cases
		/// leave vPos unchanged.
		/// </summary>
		internal static void AsJsonString(TVFlxAlignment vAlign, double rotation, ref OpenImagesPad vPos)
		{
			switch (vAlign)
			{
				case TVFlxAlignment.justify:
				case TVFlxAlignment.distributed:
					if (rotation == 0) vPos = OpenImagesPad.MaxEvents;
					return;
				case TVFlxAlignment.top:
					vPos = OpenImagesPad.MaxEvents;
					return;
				case TVFlxAlignment.center:
					vPos = OpenImagesPad.DockBarItem;
					return;
				case TVFlxAlignment.bottom:
					vPos = OpenImagesPad.LargeHeapSize;
					return;
			}
		}

		/// <summary>
		/// General alignment leaves hSpill as it was and only sets isGeneralAlign; alignments not
		/// listed change nothing.
		/// </summary>
		internal static void MoveCaret(THFlxAlignment hAlign, ref CollectionInfo hSpill, out bool isGeneralAlign)
		{
			isGeneralAlign = false;
			switch (hAlign)
			{
				case THFlxAlignment.left:
					hSpill = CollectionInfo.Greater;
					return;
				case THFlxAlignment.center:
				case THFlxAlignment.center_across_selection:
					hSpill = CollectionInfo.DoNewLine;
					return;
				case THFlxAlignment.right:
					hSpill = CollectionInfo.LoadFileSymbol;
					return;
				case THFlxAlignment.general:
					isGeneralAlign = true;
					return;
			}
		}

		/// <summary>
		/// Fills the width with '#': count = width / width of "#", so 50 units with a 6-unit '#'
		/// gives 8 characters. It uses 15 characters when '#' measures zero wide.
		/// </summary>
		private static CSharpParser Compile1(CV_CFL_DATA canvas, ProviderHelper fontCache, double scale, TUIFont font, double width)
		{
			UnassignSeat hash = new UnassignSeat((TRichString)"#", TFlxReadingOrder.Context);
			double ascent;
			TUISize size = LocalSym.CreateSalt(canvas, fontCache, scale, font, hash, out ascent);
			int count = size.Width == 0 ? 15 : (int)(width / size.Width);
			if (count < 0) count = 0;
			return new CSharpParser(new UnassignSeat(new TRichString(new string('#', count)), TFlxReadingOrder.Context), false, size.Width * count, size.Height, null);
		}

		/// <summary>
		/// Binary search over 1 to 16 significant digits ("G1".."G16") for the longest form of the
		/// number whose width fits inside width - 2 * margin. A zero number, or one where no
		/// precision fits, is shown as '#' characters.
		/// </summary>
		public static CSharpParser AllDynamic(CV_CFL_DATA canvas, ProviderHelper fontCache, double scale, TUIFont font, double number, double width, double margin)
		{
			if (number == 0) return Compile1(canvas, fontCache, scale, font, width);

			TUISize bestSize = new TUISize(0, 0);
			UnassignSeat best = null;
			int hi = 15;
			int lo = 0;
			while (lo <= hi)
			{
				int mid = (hi + lo) / 2;
				UnassignSeat text = new UnassignSeat(new TRichString(number.ToString("G" + (mid + 1).ToString(CultureInfo.CurrentCulture), CultureInfo.CurrentCulture)), TFlxReadingOrder.Context);
				double ascent;
				TUISize size = LocalSym.CreateSalt(canvas, fontCache, scale, font, text, out ascent);
				if (size.Width > width - 2 * margin)
				{
					hi = mid - 1;
				}
				else
				{
					best = text;
					bestSize = size;
					lo = mid + 1;
				}
			}

			if (best != null) return new CSharpParser(best, false, bestSize.Width, bestSize.Height, null);
			return Compile1(canvas, fontCache, scale, font, width);
		}

		/// <summary>
		/// Measures text in the indented cell rectangle, fits or shortens a single line that is too
		/// wide, and places the lines. Single-line, unmerged, non-shrinking text can then grow its
		/// rectangle over empty neighbours through behavior.FromHexString, and drawing happens only
		/// when fullFormat is set and the text has something to render.
		/// </summary>
		internal static void ToAction(ExcelFile workbook, CV_CFL_DATA canvas, ProviderHelper fontCache, double scale, bool option, ReloadBehavior behavior, int col, int row, ref TUIRectangle cellRect, ref TUIRectangle clipRect, UshortParser ignore, bool fullFormat, bool emptyCell, double margin, bool multiLine, bool isGeneralAlign, THFlxAlignment hAlign, TVFlxAlignment vAlign, double rotation, bool vertical, TFlxFont font, ref TUIColor fontColor, ref ComparerFunc fontStyle, ref CollectionInfo hSpill, OpenImagesPad vPos, double indent, UnassignSeat text, bool hasData, bool isText, double number, TAdaptativeFormats adaptative, bool shrinkToFit, bool rightToLeft)
		{
			TUIFont uiFont = fontCache.TryInvoke(font, fontStyle.Useragent * scale);
			TUITextDecoration decoration = ExcelFont.ConvertTextDecoration(font);
			double sin = Math.Sin(rotation * Math.PI / 180);
			double cos = Math.Cos(rotation * Math.PI / 180);
			TUISize textSize;
			Functional lines;
			HmacAlgorithms extra;
			TAdaptativeFormats formats = fullFormat ? adaptative : null;
			double shrink = 1;
			TUIRectangle indentRect = new TUIRectangle(cellRect.Left + indent, cellRect.Top, cellRect.Width - indent, cellRect.Height);
			PersonError.AsSingleton(canvas, fontCache, scale, indentRect, margin, multiLine, rotation, vertical, text, uiFont, formats, out textSize, out lines, out extra);
			// Text with no lines draws nothing and does not overflow.
			if (lines.Count <= 0) return;

			if (lines.Count == 1)
			{
				if (shrinkToFit || !isText)
				{
					double available = cellRect.Width;
					// For rotated text the room along the text direction is the height divided by
					// |sin| minus the line's DateRange times cos / |sin|.
					if (rotation != 0) available = cellRect.Height / Math.Abs(sin) - lines[0].DateRange * cos / Math.Abs(sin);
					if (lines[0].ExchangeItem > available)
					{
						if (shrinkToFit)
						{
							// Shrink-to-fit scales the line and the text size by (available - 2 *
							// margin) / width, never above 1.
							if (lines[0].ExchangeItem > 0) shrink = (available - 2 * margin) / lines[0].ExchangeItem;
							if (shrink > 1) shrink = 1;
							lines[0].ExchangeItem *= shrink;
							lines[0].DateRange *= shrink;
							textSize.Width *= shrink;
							textSize.Height *= shrink;
						}
						else
						{
							// A number that does not fit is replaced by a shorter form or by '#'
							// characters.
							lines[0] = AllDynamic(canvas, fontCache, scale, uiFont, number, available, margin);
						}
					}
				}
			}

			double[] xs, ys;
			TUIRectangle textRect = PersonError.WriteBySize(out xs, out ys, text, vPos, ref hSpill, indent, rotation, cellRect, margin, textSize, isGeneralAlign, vertical, sin, cos, lines, workbook.Linespacing, vAlign, rightToLeft);
			// Empty-cell passes stop here for wrapped, merged or shrinking text, since that text
			// never flows into neighbours.
			if ((multiLine | hasData | shrinkToFit) & emptyCell) return;

			TUIRectangle spillRect = new TUIRectangle(cellRect.Left + margin, cellRect.Top, cellRect.Width - 2 * margin, cellRect.Height);
			if (!multiLine && !hasData && col >= 0 && !shrinkToFit)
			{
				behavior.FromHexString(col, row, ignore, hSpill, ref spillRect, ref textRect);
			}

			if (fullFormat && text.IsRendering > 0)
			{
				PersonError.IntersectEdges(workbook, canvas, fontCache, scale, option, cellRect, clipRect, spillRect, textRect, margin, hAlign, vAlign, rotation, fontColor, fontStyle, textSize, lines, uiFont, decoration, extra, xs, ys, shrink);
			}
		}

		/// <summary>
		/// Grows cellRect over empty neighbour columns while the laid-out text still sticks out of
		/// it. The right pass is skipped when hSpill keeps the text from going right, and the left
		/// pass likewise. Each pass stops at a merged cell, a non-empty cell, the edge of the
		/// cached width span or the sheet limit. Every absorbed column widens the rectangle, moves
		/// X where needed, and is recorded in ignore.
		/// </summary>
		public void FromHexString(int col, int row, UshortParser ignore, CollectionInfo hSpill, ref TUIRectangle cellRect, ref TUIRectangle textRect)
		{
			int c = col + 1;
			CollectionInfo noRightSpill = Endfinally ? CollectionInfo.Greater : CollectionInfo.LoadFileSymbol;
			if (hSpill != noRightSpill && VerifyState(row, col))
			{
				for (; AsClose(ref textRect, ref cellRect, Endfinally) && c < ScriptPacks.Length + Family && c >= Family && c <= FlxConsts.Max_Columns + 1 && GetIntDefault(row, c); c++)
				{
					if (SetJMCStatus(row, c)) break;
					double w = GetAtIndex(c);
					cellRect.Width += w;
					if (Endfinally) cellRect.X -= w;
					if (ignore != null) ignore[FakeScheduler.DrawBorder(row, c - 1)] = null;
				}
			}

			c = col - 1;
			CollectionInfo noLeftSpill = Endfinally ? CollectionInfo.LoadFileSymbol : CollectionInfo.Greater;
			if (hSpill != noLeftSpill && CanBind(row, col))
			{
				for (; AsClose(ref textRect, ref cellRect, !Endfinally) && c < ScriptPacks.Length + Family && c >= Family && c <= FlxConsts.Max_Columns + 1 && GetIntDefault(row, c); c--)
				{
					if (SetJMCStatus(row, c)) break;
					double w = GetAtIndex(c);
					cellRect.Width += w;
					if (!Endfinally) cellRect.X -= w;
					if (ignore != null) ignore[FakeScheduler.DrawBorder(row, c)] = null;
				}
			}
		}

		/// <summary>
		/// checkLeft tests whether the text starts left of the cell; otherwise it tests whether the
		/// text ends right of it.
		/// </summary>
		private bool AsClose(ref TUIRectangle textRect, ref TUIRectangle cellRect, bool checkLeft)
		{
			if (checkLeft) return textRect.Left < cellRect.Left;
			return textRect.Right > cellRect.Right;
		}

		/// <summary>
		/// Last row and last column of the page that starts at (row, col), using a 100% fill so no
		/// keep-together split point is looked for.
		/// </summary>
		protected void Get2CDigit(int row, int col, out int lastRow, out int lastCol, TXlsCellRange range, TUIRectangle printAvailable, InvalidFilter sc)
		{
			int best;
			BaseSetup(row, out lastRow, range, printAvailable, sc, 100, out best);
			GetSize(col, out lastCol, range, printAvailable, sc, 100, out best);
		}

		private void TestGreenInfo(int row, out int lastRow, TXlsCellRange range, TUIRectangle printAvailable, InvalidFilter sc)
		{
			int best;
			BaseSetup(row, out lastRow, range, printAvailable, sc, 100, out best);
		}

		private void LoadInputFile(int col, out int lastCol, TXlsCellRange range, TUIRectangle printAvailable, InvalidFilter sc)
		{
			int best;
			GetSize(col, out lastCol, range, printAvailable, sc, 100, out best);
		}

		private void BaseSetup(int i, out int r, TXlsCellRange rectDat, TUIRectangle printAvailable, InvalidFilter sc, int pagesize, out int best)
		{
			this.Route4(i, out r, rectDat.Top, rectDat.Bottom, rectDat.Bottom, printAvailable.Top, printAvailable.Height, printAvailable.Bottom, sc.HandleSize, sc.ReadSymbolFile(i), pagesize, out best, true);
		}

		private void GetSize(int i, out int c, TXlsCellRange range, TUIRectangle printAvailable, InvalidFilter sc, int pagesize, out int best)
		{
			Route4(i, out c, range.Left, range.Right, range.Bottom, printAvailable.Left, printAvailable.Width, printAvailable.Right, sc.KeyField, sc.CreateUserData(i), pagesize, out best, false);
		}

		private double ParseEmpty(int i, bool useRows)
		{
			if (useRows) return EntrySet(i);
			return GetAtIndex(i);
		}

		private bool InsertScanbeam(bool useRows)
		{
			if (useRows) return this.SizeArguments.PrintNumberOfVerticalPages != 0;
			return this.SizeArguments.PrintNumberOfHorizontalPages != 0;
		}

		private bool GetCtorArgs(int j, bool useRows)
		{
			if (useRows) return this.SizeArguments.HasHPageBreak(j);
			return this.SizeArguments.HasVPageBreak(j);
		}

		/// <summary>
		/// Finds where a page ends along one direction. goBack starts at pos and adds the heading
		/// size and the repeated title rows or columns step..finish, then each row or column from
		/// i. The page ends before the first entry that passes right, or, when not fitting to a
		/// page count, at a manual page break after the previous entry. If nothing overflows the
		/// page runs to mid, and it never ends before i.
		/// </summary>
		private void Route4(int i, out int r, int firstPage, int mid, int lr, double pos, double width, double right, int step, int finish, int ps, out int opt, bool  useRows)
		{
			opt = -1;

			double goBack = pos;
			if (this.SizeArguments.PrintHeadings) 
				if (useRows) goBack += this.AsUnmapKeys();
				else goBack += this.AddLeaseAction(lr);
			for (int j =  step; j <= finish; j++) goBack += this.ParseEmpty(j, useRows);// gets the width or height of the repeated rows/cols.

			r = mid;
			int minKeepWithNext = -1;
			bool done = false;
			for (int j =  i; j <= mid; j++) //We don't analize the initial row/col as we will put a pagebreak there anyway. 
			{
				// With ps under 100, once the used length passes ps% of width, every later entry
				// becomes a split candidate. The one with the lowest keep-together level wins, and
				// a later one wins a tie. With pos 0, width 500 and ps 80, candidates start once
				// the total passes 400.
				if (ps < 100) //check for approximate /good but non optimal splitting points.
				{
					if (goBack > pos + width * ps / 100.0 && j > i) 
					{
						int kwn = useRows ? this.SizeArguments.GetKeepRowsTogether(j - 1) : this.SizeArguments.GetKeepColsTogether(j - 1);
						if (minKeepWithNext == -1 || kwn <= minKeepWithNext)
						{
							minKeepWithNext = kwn;
							opt = j - 1;
						}
					}
				}

				goBack += ParseEmpty(j, useRows);
				if (goBack > right || (!this.SizeArguments.PrintToFit || !this.InsertScanbeam(useRows))
					&& (j > i && GetCtorArgs(j - 1, useRows)))
				{
					r = j - 1;
					done = true;
					break;
				}
			}

			// A split candidate is only returned when the page actually had to end early.
			if (!done) opt = -1;

			if (r < i) r = i;
		}

		/// <summary>
		/// Raises each margin, header and footer distance to at least the gap between the page
		/// bounds and the printable area. With AllowOneLine.Left at 25 and hbox.Left at 0, the left
		/// margin becomes at least 25 / 100 * RightBound / RightBound = 0.25.
		/// </summary>
		protected TXlsMargins HitTestCore(TUIRectangle hbox)
		{
			TXlsMargins ret = SizeArguments.GetPrintMargins();

			//Now gets the maximum allowed margin. All positions now in Pts.
			double wa = RightBound;
			double ha = RightBound;
			if (ret.Left * wa < (AllowOneLine.Left - hbox.Left)/100 * RightBound) ret.Left = ((AllowOneLine.Left - hbox.Left)/100 * RightBound) / wa;
			if (ret.Top * ha < (AllowOneLine.Top - hbox.Top)/100 * RightBound) ret.Top = ((AllowOneLine.Top - hbox.Top )/100 * RightBound) / ha;
			if (ret.Right * wa < (hbox.Right - AllowOneLine.Right)/100 * RightBound) ret.Right = ((hbox.Right - AllowOneLine.Right)/100 * RightBound) / wa;
			if (ret.Bottom * ha < (hbox.Bottom - AllowOneLine.Bottom)/100 * RightBound) ret.Bottom = ( (hbox.Bottom - AllowOneLine.Bottom)/100 * RightBound) / ha;
			
			if (ret.Header * ha < (AllowOneLine.Top - hbox.Top)/100 * RightBound) ret.Header = ((AllowOneLine.Top - hbox.Top)/100 * RightBound) / ha;
			if (ret.Footer * ha < (hbox.Bottom - AllowOneLine.Bottom)/100 * RightBound) ret.Footer = ( (hbox.Bottom - AllowOneLine.Bottom)/100 * RightBound) / ha;

			return ret;
		}

		/// <summary>
		/// Chooses the scale. With fit-to-page, sizes are measured at scale 1, and each direction
		/// allows 100 * pages * available / content percent. Content 1500 wide with 600 available
		/// over 2 pages gives 80. The smaller direction wins, capped at 100, and it drops by 1%
		/// until the page counts fit or it reaches 10. Otherwise PrintScale is used. The result is
		/// clamped to 10..400, and the heading caches are cleared because they depend on the scale.
		/// </summary>
		private void GenKeyword(TXlsCellRange range, TUIRectangle bounds, TUIRectangle printAvailable, InvalidFilter sc)
		{
			double backupPageSize = 0;
			if (SizeArguments.PrintToFit && printAvailable.Right > printAvailable.Left && printAvailable.Bottom > printAvailable.Top && range.ColCount > 0 && range.RowCount > 0)
			{
				SpeakProperty = 1;

				double width = FieldAttr(range.Left, range.Right);
				double height = DelegateName(range.Top, range.Bottom);

				double hw = 0;
				double hh = 0;
				if (SizeArguments.PrintHeadings)
				{
					hw += this.AddLeaseAction(range.Bottom);
					hh += this.AsUnmapKeys();
				}
				double perc1 = 100;
				if (width > 0) perc1 = 100 * SizeArguments.PrintNumberOfHorizontalPages * (printAvailable.Right - printAvailable.Left - hw) / width;
				// A page count of zero means that direction has no limit.
				if (SizeArguments.PrintNumberOfHorizontalPages == 0) perc1 = 100;

				double perc2 = 100;
				if (height > 0) perc2 = 100 * SizeArguments.PrintNumberOfVerticalPages * (printAvailable.Bottom - printAvailable.Top - hh) / height;
				if (SizeArguments.PrintNumberOfVerticalPages == 0) perc2 = 100; 

				backupPageSize = System.Math.Min(perc1, perc2);

				if (backupPageSize > 100) backupPageSize = 100; 
				bool ok = false;
				if (backupPageSize > 10)
				{
					do
					{
						this.SpeakProperty = backupPageSize / 100;
						TestUnaryMinus();
						int i2, j2;
						GetTextRun(range, printAvailable, out i2, out j2, sc);

						ok = ((i2 <= SizeArguments.PrintNumberOfHorizontalPages || SizeArguments.PrintNumberOfHorizontalPages == 0) && (j2 <= SizeArguments.PrintNumberOfVerticalPages || SizeArguments.PrintNumberOfVerticalPages == 0));
						if (!ok) backupPageSize -=1;
						if (backupPageSize <= 10) break;
					}
					while(!ok);
				}

			}
			else backupPageSize = SizeArguments.PrintScale;

			if (backupPageSize < 10) backupPageSize = 10;
			if (backupPageSize > 400) backupPageSize = 400;
			SpeakProperty = backupPageSize / 100;
			TestUnaryMinus();
		}

		/// <summary>
		/// Printable rectangle in canvas units: page bounds converted from hundredths, minus the
		/// margins from HitTestCore.
		/// </summary>
		private TUIRectangle WithDefault(TUIRectangle hbox)
		{
			LastLineStart = this.HitTestCore(hbox);
			double h = RightBound;
			double v = RightBound;

			return TUIRectangle.FromLTRB(hbox.Left / 100 * RightBound + LastLineStart.Left * h, hbox.Top / 100 * RightBound + LastLineStart.Top * v, hbox.Right / 100 * RightBound - LastLineStart.Right * h, hbox.Bottom / 100 * RightBound - LastLineStart.Bottom * v);
		}

		/// <summary>
		/// Counts pages by walking the page ends. Cmax counts bands down the rows and Rmax counts
		/// bands across the columns; chart sheets and empty counts give 1 x 1.
		/// </summary>
		private void GetTextRun(TXlsCellRange range, TUIRectangle printAvailable, out int Rmax, out int Cmax, InvalidFilter sc)
		{
			if (SizeArguments.SheetType == TSheetType.Chart)
			{
				Rmax = 1;
				Cmax = 1;
				return;
			}

			Cmax = 0;
			if (range.Top <= range.Bottom)
			{
				int o = range.Top;
				do
				{
					int k;
					TestGreenInfo(o, out k, range, printAvailable, sc);
					Cmax++;
					o = 1 + k;
				} while (o <= range.Bottom);
			}

			Rmax = 0;
			if (range.Left <= range.Right)
			{
				int o = range.Left;
				do
				{
					int k;
					LoadInputFile(o, out k, range, printAvailable, sc);
					Rmax++;
					o = 1 + k;
				} while (o <= range.Right);
			}

			if (Cmax == 0 || Rmax == 0)
			{
				Cmax = 1;
				Rmax = 1;
			}
		}

		/// <summary>
		/// Prepares the helper used for measuring text.
		/// </summary>
		public void GetOverlayIcon()
		{
			// A helper that already exists is reset rather than replaced.
			if (PairRegex == null) PairRegex = new ProviderHelper();
			else PairRegex.WrappingSearch();
		}

		/// <summary>
		/// Frees resources used for measuring text.
		/// </summary>
		///<exclude/>
		public void ToPascalCase()
		{
			if (PairRegex != null)
			{
				// The helper is replaced by whatever StopStopwatch returns.
				PairRegex = this.PairRegex.StopStopwatch();
			}
		}

		/// <summary>
		/// Returns cell ranges to be renderized.
		/// </summary>
		/// <param name="testRange">Cell range to test. If any of its coordinates is 0 or negative, the print area (or the used range when there is none) is used.</param>
		/// <returns></returns>
		public TXlsCellRange[] ReadFileLines(TXlsCellRange testRange)
		{
			// Decides which ranges to print. A test range with every coordinate positive is used
			// as it is. Otherwise the ranges of the Print_Area name are used, sorted when there
			// are several, with the comparer told whether LeftToRight print order is set. With no
			// print area, rows 1..IntoIdentifier by columns 1..EnableRunAs are used;
			// IntoIdentifier can be 0 on an empty sheet. Chart sheets always get a single 1 x 1
			// range.
			bool oldIgnoreFormulaText = SizeArguments.IgnoreFormulaText; 
			try
			{
				InsertBanner.IgnoreFormulaText = true;
				if (SizeArguments.SheetType == TSheetType.Chart) return new TXlsCellRange[]{new TXlsCellRange(1, 1, 1, 1)};

				TXlsCellRange range = testRange;
				if (range.Left <= 0 || range.Right <= 0 || range.Top <= 0 || range.Bottom <= 0)
				{
					TXlsNamedRange nr = InsertBanner.GetNamedRange(TXlsNamedRange.GetInternalName(InternalNameRange.Print_Area), - 1, InsertBanner.ActiveSheet);

					if (nr != null)
					{
                        TXlsCellRange[] new_range = nr.GetRanges(InsertBanner);
						if (new_range == null || new_range.Length == 0)
						{
							range = new TXlsCellRange(1, 1, IntoIdentifier, EnableRunAs);
						}
						else
						{
							bool sotringByColumns = (SizeArguments.PrintOptions & TPrintOptions.LeftToRight) != 0;
							if (new_range.Length > 1) 
							{
								IComparer<TXlsCellRange> comparer = new CryptoUtility(sotringByColumns);
								Array.Sort(new_range, comparer);
							}

							foreach (TXlsCellRange cr in new_range)
							{
                                //Full rows or columns are reduced to the used range.
                                if (cr.Top == 1 && cr.Bottom >= FlxConsts.Max_Rows + 1) cr.Bottom = IntoIdentifier;
                                // These changes are made to the range objects returned by
                                // GetRanges.
                                if (cr.Left == 1 && cr.Right >= FlxConsts.Max_Columns + 1) cr.Right = EnableRunAs;
							}
							return new_range;
						}
					}
					else
					{
						range = new TXlsCellRange(1, 1, IntoIdentifier, EnableRunAs);
					}
				}

				return new TXlsCellRange[]{range};
			}
			finally
			{
				SizeArguments.IgnoreFormulaText = oldIgnoreFormulaText;
			}
		}


		
		/// <summary>
		/// Recomputes the width and height divisors and the right-to-left flag, selects the range
		/// index and resets TableCount. Index 0 starts new per-range state: a new EditOpts array of
		/// CSE slots and an empty width cache starting at svrange.Left. The cache then grows to
		/// cover svrange, so ranges must be set up starting from index 0.
		/// </summary>
		private void ConfigureProxy(TXlsCellRange svrange, int ScRange, int CSE)
		{
			GoogleBase = ExcelMetrics.ColMultDisplay(SizeArguments) * 100 / RightBound;
			Quality = ExcelMetrics.RowMultDisplay(SizeArguments) * 100 / RightBound;
			AutoLayout = ExcelMetrics.FmlaMult(SizeArguments);
			this.Endfinally = this.SizeArguments.SheetIsRightToLeft;

			this.VisitedNodes = ScRange;
			this.TableCount.SetReplayData();

			if (ScRange == 0)
			{
				this.EditOpts = new TopicSettings[CSE];
				this.ScriptPacks = new int[0];
				this.Family = svrange.Left;
			}

			GetFileContent(svrange);
		}

		private bool ParameterTest()
		{
			return this.InsertBanner.HasKeepRowsTogether();
		}

		private bool LoadCardJson()
		{
			return this.InsertBanner.HasKeepColsTogether();
		}
		#endregion

		#region Morebrknrows
		/// <summary>
		/// Inserts the page breaks needed to keep rows and columns together in a range.
		/// </summary>
		public void TcpProxyTest(int fitPercent, TUIRectangle pageBounds, TUIRectangle printableArea, int zoom, TXlsCellRange range, int rangeIndex, int rangeCount, double scale)
		{
			// Inserts page breaks at the keep-together split points Route4 finds with fitPercent.
			// Each direction is skipped when fitting to a page count in that direction, and also
			// when the sheet has no rows or columns kept together. A break is inserted only before
			// the end of the range, and the next page starts right after the chosen split. A zoom
			// other than 100 scales the available page area.
			SpeakProperty = scale;

			if (SizeArguments.SheetType == TSheetType.Chart) return;

			InvalidFilter sc = this.Simplify(range);
			this.AllowOneLine = printableArea;
			ConfigureProxy(range, rangeIndex, rangeCount);
			OnClear(range, rangeIndex);

			TUIRectangle printAvailable = WithDefault(pageBounds);

			if (zoom != 100)
			{
				printAvailable.Height *= ((double)zoom) / 100;
				printAvailable.Width *= ((double)zoom)/ 100;
			}

			if (!SizeArguments.PrintToFit || !InsertScanbeam(true)) 
			{
				if (ParameterTest())
				{
					int r = range.Top;
					do
					{
						int newr;
						int newc;
						BaseSetup(r, out newr, range, printAvailable, sc, fitPercent, out newc);

						// newc is the split candidate from Route4, or -1 when the page ended
						// without needing one.
						if (newc >= 0)
						{
							if (newc < range.Bottom) 
							{
								SizeArguments.InsertHPageBreak(newc);
							}
							newr = newc;
						}
						r = 1 + newr;
					} while (r <= range.Bottom);
				}
			}
			if (!SizeArguments.PrintToFit || !InsertScanbeam(false)) 
			{
				if (LoadCardJson())
				{
					int c = range.Left;
					do
					{
						int Cmax;
						int newc;
						GetSize(c, out Cmax, range, printAvailable, sc, fitPercent, out newc);

						if (newc >= 0)
						{
							if (newc < range.Right) 
							{
								SizeArguments.InsertVPageBreak(newc);
							}
							Cmax = newc;
						}
						c = 1 + Cmax;
					} while (c <= range.Right);
				}
			}
		}
		#endregion

		#region My Render

		#region Public methods
		/// <summary>
		/// This functions only computes the positions of the cells, it won't generate a final EMF. It can be used prior to sheet rendering in some cases in which
		/// we want to know beforehand the ranges rendered in each page.
		/// </summary>
		public void Replace(CV_CFL_DATA vc, TUIRectangle srect, TUIRectangle vrect, TXlsCellRange[] ranges, out TUIRectangle[] rrects, out int regRetCode, out TXlsCellRange failRange)
		{
			// Same as TryGetOneValue, with the chosen scale thrown away.
			double quality;
			TryGetOneValue(vc, srect, vrect, ranges, out rrects, out regRetCode, out failRange, out quality);
		}
		/// <summary>
		/// Computes the print area, the total number of pages and the common scale used for all the ranges.
		/// </summary>
		public void TryGetOneValue(CV_CFL_DATA canvas, TUIRectangle pageBounds, TUIRectangle printableArea, TXlsCellRange[] ranges, out TUIRectangle[] printRects, out int totalPages, out TXlsCellRange firstPage, out double scale)
		{
			// First pass: each range gets its own scale and page count. The lowest scale is
			// tracked, and once two ranges differ, page counting stops because a second pass gives
			// every range the lowest scale and counts again. For ranges that fit at 80% and 60%,
			// both end up at 60%. The method throws when no pages result. EditOpts and
			// ServiceHandle are sized here, so this must run before AtomCount.
			totalPages = 0;
			firstPage = null;

			TestUnaryMinus();
			printRects = new TUIRectangle[ranges.Length];
			EditOpts = new TopicSettings[ranges.Length];
			ServiceHandle = new MiniObject[ranges.Length];

			int pg = 0;
			scale = -1;
			bool rescale = false;
			foreach(TXlsCellRange tr in ranges)
			{
				TestUnaryMinus();

				int r;
				TXlsCellRange reg;
				TUIRectangle rect;
				SendMail(canvas, pageBounds, printableArea, out rect, tr, out r, out reg, pg, ranges.Length, -1, !rescale);
				if (scale >= 0 && this.SpeakProperty != scale) rescale = true;
				if (scale < 0 || SpeakProperty < scale) scale = SpeakProperty;
				totalPages += r;
				if (pg == 0) firstPage = reg;
				printRects[pg] = rect;
				pg ++;
			}

			if (rescale)
			{
				//Need a second pass so all ranges use the same scale.

				pg = 0;
				totalPages = 0;
				firstPage = null;
				foreach(TXlsCellRange tr in ranges)
				{
					TestUnaryMinus();

					int r;
					TXlsCellRange reg;
					TUIRectangle rect;
					SendMail(canvas, pageBounds, printableArea, out rect, tr, out r, out reg, pg, ranges.Length, scale, true);
					totalPages += r;
					if (pg == 0) firstPage = reg;
					printRects[pg] = rect;
					pg ++;
				}
			}

			if (totalPages == 0) FlxMessages.ThrowException(FlxErr.ErrNoPagesToPrint);
		}
		#endregion

		/// <summary>
		/// Clears the cached heading sizes, which depend on the scale and on the last row.
		/// </summary>
		private void TestUnaryMinus()
		{
			ThisParam = 0;
			JsonPath = -1;
			DetailColumn = 0;
		}

		/// <summary>
		/// Sets up one range: title limits, canvas, per-range state and the print rectangle, then a
		/// fitted scale (scale &lt; 0) or the given one. When counting, it stores rows-of-pages
		/// times columns-of-pages and the first page's corner, and builds the object index sized to
		/// the first page's rows and columns.
		/// </summary>
		private void SendMail(CV_CFL_DATA canvas, TUIRectangle pageBounds, TUIRectangle printableArea, out TUIRectangle printRect, TXlsCellRange tr, out int pageCount, out TXlsCellRange firstPage, int pg, int rangeCount, double scale, bool countPages)
		{
			InvalidFilter sc = this.Simplify(tr);
			this.AllowOneLine = printableArea;
			this.ClassToken = canvas;
			ConfigureProxy(tr, pg, rangeCount);
			OnClear(tr, pg);

			printRect = WithDefault(pageBounds);
			if (scale < 0)
			{
				GenKeyword(tr, pageBounds, printRect, sc);
			}
			else
			{
				this.SpeakProperty = scale;
			}

			if (countPages)
			{
				int r, c;
				GetTextRun(tr, printRect, out r, out c, sc);
				pageCount = r * c;
				firstPage = new TXlsCellRange();
				firstPage.Left = tr.Left;
				firstPage.Top = tr.Top;
				int rmax, cmax;
				Get2CDigit(tr.Top, tr.Left, out rmax, out cmax, tr, printRect, sc);

				Substitute8(pg, tr, rmax - tr.Top + 1, cmax - tr.Left + 1);
			}
			else 
			{
				pageCount = 0;
				firstPage = new TXlsCellRange();
			}
		}


		#region Print
		/// <summary>
		/// Makes a second rendering process printing a page.
		/// </summary>
		public void AtomCount(CV_CFL_DATA canvas, TUIRectangle pageBounds, TXlsCellRange[] ranges, int pageNumber, TUIRectangle[] printRects, int pageCount, bool drawCells, TXlsCellRange page, ref int rangeIndex)
		{
			// A range index past the rectangles prepared by TryGetOneValue is an internal error.
			if (rangeIndex >= printRects.Length) FlxMessages.ThrowException(FlxErr.ErrInternal);
			ForMode(canvas, pageBounds, ranges, pageNumber, printRects[rangeIndex], pageCount, drawCells, page, ref rangeIndex);
		}

        /// <summary>
        /// Draws one page and moves the page cursor on. Formula reference style follows
        /// OptionsR1C1, and formula text is ignored unless shown; both are restored at the end.
        /// page.Bottom and page.Right are always computed from page.Top and page.Left, even when
        /// drawCells is false, because the cursor advance needs them.
        /// </summary>
        private void ForMode(CV_CFL_DATA canvas, TUIRectangle pageBounds, TXlsCellRange[] ranges, int pageNumber, TUIRectangle printRect, int pageCount, bool drawCells, TXlsCellRange page, ref int rangeIndex)
        {
            if (SizeArguments == null) return;

            this.VisitedNodes = rangeIndex;
            TXlsCellRange range = ranges[rangeIndex];
            var oldReferenceStyle = this.InsertBanner.FormulaReferenceStyle;
            bool oldIgnoreFormulaText = this.InsertBanner.IgnoreFormulaText;
            try
            {
                if (this.InsertBanner.OptionsR1C1) this.InsertBanner.FormulaReferenceStyle = TReferenceStyle.R1C1;
                else this.InsertBanner.FormulaReferenceStyle = TReferenceStyle.A1;
                this.InsertBanner.IgnoreFormulaText = !SizeArguments.ShowFormulaText;
                InvalidFilter sc = this.Simplify(range);

                ClassToken = canvas;
                ClassToken.FindOneAs();

                
                BoolObjN = SizeArguments.PrintGridLines;
                ImagePath = SizeArguments.ShowFormulaText;
                WrappedBusMock = SizeArguments.GridLinesColor.ToColor(InsertBanner, Colors.LightGray);
                this.Endfinally = this.SizeArguments.SheetIsRightToLeft;

                ClassToken.DeleteFile();
                try
                {

                    // Object anchors are clipped to the print rectangle padded by CustomList on
                    // every side.
                    TUIRectangle anchorRect = TUIRectangle.FromLTRB(printRect.Left - CustomList, printRect.Top - CustomList, printRect.Right + CustomList, printRect.Bottom + CustomList);

                    TUIRectangle visibleBounds = new TUIRectangle(pageBounds.Left / 100 * RightBound, pageBounds.Top / 100 * RightBound, pageBounds.Width / 100 * RightBound, pageBounds.Height / 100 * RightBound);


                    bool hasCells = range.ColCount > 0 && range.RowCount > 0;

                    Get2CDigit(page.Top, page.Left, out page.Bottom, out page.Right, range, printRect, sc);
                    if (drawCells)
                    {
                        TableCount.RemoveValue(page);
                        try
                        {
                            if (RoleId) DoubleNegation(printRect); //The sheet background goes behind everything else.
                            this.TestLength7(visibleBounds, pageNumber, pageCount, anchorRect, visibleBounds);

                            if (SizeArguments.SheetType == TSheetType.Chart)
                            {
                                TShapeProperties sp = new TShapeProperties();
                                sp.ShapeOptions = new TShapeOptionList();

                                // Returning here still runs the finally blocks, so the canvas and
                                // the workbook settings are restored.
                                if (InsertBanner.ChartCount < 1) return;
                                ClassToken.GuidToString(JsonSchemaType.Soap11, null);
                                TUIRectangle chartRect = printRect;
                                chartRect.Inflate(7.2, 7.2);
                                Candidate ni = new Candidate(ClassToken, InsertBanner, sp, new RgbFunction(ProcessEntry32.ThenBy, 0), printRect, chartRect, 1, TClippingStyle.None, ExpiresIn);
                                PatternMatcher nr = new PatternMatcher(SizeArguments, ClassToken, this.PairRegex, SpeakProperty, GetCache, ExpiresIn, this, chartRect);
                                nr.StartImmCoord(ni, 1, PairRegex, false);
                                ClassToken.OnClosing();
                            }
                            else
                            {
                                // goBackx holds the heading row height, the vertical offset, and
                                // goBacky the heading column width.
                                double goBackx = 0;
                                double goBacky = 0;

                                if (SizeArguments.PrintHeadings)
                                {
                                    goBackx = AsUnmapKeys();
                                    goBacky = AddLeaseAction(range.Bottom);
                                }

                                double hcountw = 0;
                                // Repeated title rows take room only on pages whose first row
                                // comes after them; the title columns below work the same way.
                                if (sc.TestServers(page.Top) > 0)
                                {
                                    hcountw = DelegateName(sc.HandleSize, sc.ReadSymbolFile(page.Top) + 1);
                                }

                                double vcountw = 0;
                                if (sc.Decode(page.Left) > 0)
                                {
                                    vcountw = FieldAttr(sc.KeyField, sc.CreateUserData(page.Left) + 1);
                                }


                                double prtSettingy = 0;
                                // Centering uses half of the space left over after headings,
                                // titles and page content, and then the printable area's own top
                                // or left offset is subtracted.
                                if (SizeArguments.PrintVCentered)
                                {
                                    prtSettingy = goBackx + hcountw + DelegateName(page.Top, page.Bottom + 1);
                                    prtSettingy = (printRect.Bottom - printRect.Top - prtSettingy) / 2;
                                }
                                if (AllowOneLine.Top > 0) prtSettingy -= AllowOneLine.Top / 100 * RightBound;


                                double prtSettingx = 0;
                                if (SizeArguments.PrintHCentered)
                                {
                                    prtSettingx = goBacky + vcountw + FieldAttr(page.Left, page.Right + 1);
                                    prtSettingx = (printRect.Right - printRect.Left - prtSettingx) / 2;
                                }
                                if (AllowOneLine.Left > 0) prtSettingx -= AllowOneLine.Left / 100 * RightBound;

                                double sz = printRect.Top + goBackx + prtSettingy;
                                TUIRectangle topLeft;
                                TUIRectangle left;
                                TUIRectangle top;
                                TUIRectangle mrect;

                                int r1 = sc.ReadSymbolFile(page.Top);
                                int c1 = sc.CreateUserData(page.Left);

                                // rg1 is the corner where title rows meet title columns, rg2 the
                                // title rows over the page's columns, and rg3 the page's rows
                                // beside the title columns.
                                TXlsCellRange rg1 = new TXlsCellRange(sc.HandleSize, sc.KeyField, r1, c1);
                                TXlsCellRange rg2 = new TXlsCellRange(sc.HandleSize, page.Left, r1, page.Right);
                                TXlsCellRange rg3 = new TXlsCellRange(page.Top, sc.KeyField, page.Bottom, c1);


                                // Mirror axis for AddItem: the sum of the print rectangle's left
                                // and right edges.
                                double ah = printRect.Left + printRect.Right;

                                if (Endfinally)
                                {
                                    double pos = printRect.Right - goBacky - prtSettingx;
                                    topLeft = TUIRectangle.FromLTRB(pos - vcountw - HostBrowser, sz, pos, sz + hcountw + HostBrowser);
                                    left = TUIRectangle.FromLTRB(printRect.Left - goBacky - prtSettingx, sz + hcountw, pos - vcountw, printRect.Bottom + goBackx + prtSettingy);
                                    top = TUIRectangle.FromLTRB(printRect.Left - goBacky - prtSettingx, sz, pos - vcountw, sz + hcountw + HostBrowser);
                                    mrect = TUIRectangle.FromLTRB(pos - vcountw - HostBrowser, sz + hcountw, pos, printRect.Bottom + goBackx + prtSettingy);
                                }
                                else
                                {
                                    double pos = printRect.Left + goBacky + prtSettingx;
                                    topLeft = TUIRectangle.FromLTRB(pos, sz, pos + vcountw + HostBrowser, sz + hcountw + HostBrowser);
                                    left = TUIRectangle.FromLTRB(pos + vcountw, sz + hcountw, printRect.Right + goBacky + prtSettingx, printRect.Bottom + goBackx + prtSettingy);
                                    top = TUIRectangle.FromLTRB(pos + vcountw, sz, printRect.Right + goBacky + prtSettingx, sz + hcountw + HostBrowser);
                                    mrect = TUIRectangle.FromLTRB(pos, sz + hcountw, pos + vcountw + HostBrowser, printRect.Bottom + goBackx + prtSettingy);

                                }

                                double px;
                                double py;
                                UshortParser ignore = new UshortParser();

                                HandleWHidden(printRect, prtSettingx, prtSettingy, page, sc, range.Bottom, this.InsertBanner.PrintHeadings, null, null, out px, out py);
                                TUIRectangle visuableArea = GetKeyword(printRect, ah, prtSettingx, prtSettingy, px, py, vcountw + goBacky, hcountw + goBackx);
                                PatternMatcher nr = new PatternMatcher(this.SizeArguments, ClassToken, this.PairRegex, SpeakProperty, this.GetCache, this.ExpiresIn, this, visuableArea);

                                // Each section is drawn twice. The first pass, with background
                                // true, runs WithIndex and the cell contents through
                                // StartImmortal. The second runs DispatchByType and the objects.
                                // ignore is shared by every call, so cells covered by overflowing
                                // text stay recorded across sections.
                                if (rg1.RowCount > 0 && rg1.ColCount > 0) this.MakeMemberName(hasCells, topLeft, rg1, true, ignore, nr, true, NoRootModule.Sha1Secret2);
                                if (rg2.RowCount > 0) this.MakeMemberName(hasCells, top, rg2, true, ignore, nr, true, NoRootModule.LoopBegin);
                                if (rg3.ColCount > 0) this.MakeMemberName(hasCells, mrect, rg3, true, ignore, nr, true, NoRootModule.LineComment);
                                this.MakeMemberName(hasCells, left, page, true, ignore, nr, false, NoRootModule.CloseSource);


                                if (rg1.RowCount > 0 && rg1.ColCount > 0) this.MakeMemberName(hasCells, topLeft, rg1, false, ignore, nr, true, NoRootModule.Sha1Secret2);
                                if (rg2.RowCount > 0) this.MakeMemberName(hasCells, top, rg2, false, ignore, nr, true, NoRootModule.LoopBegin);
                                if (rg3.ColCount > 0) this.MakeMemberName(hasCells, mrect, rg3, false, ignore, nr, true, NoRootModule.LineComment);
                                this.MakeMemberName(hasCells, left, page, false, ignore, nr, false, NoRootModule.CloseSource);

                                // Headings, their lines and the grid frame are drawn last, above
                                // the cells.
                                AddToSetEach(anchorRect, ah, visibleBounds, prtSettingx, prtSettingy, page, sc, range.Bottom);
                            }
                        }
                        finally
                        {
                            TableCount.IntValueConst();
                        }
                    }

                    //Moving on to next range.
                    if ((SizeArguments.PrintOptions & TPrintOptions.LeftToRight) != 0)
                    {
                        //Next page to the right, or first column of the next row of pages.
                        page.Left = page.Right + 1;
                        // With range A1:J100 and page A1:E50, left-to-right order moves to F1; the
                        // default order moves to A51, and after row 100 returns to row 1 at column
                        // F.
                        if (page.Left > range.Right)
                        {
                            page.Left = range.Left;
                            page.Top = page.Bottom + 1;
                        }

                    }
                    else
                    {
                        //Next page down, or first row of the next column of pages.
                        page.Top = page.Bottom + 1;
                        if (page.Top > range.Bottom)
                        {
                            page.Top = range.Top;
                            page.Left = page.Right + 1;
                        }
                    }

                    // After the last page of a range, rangeIndex moves on; it can end equal to
                    // ranges.Length, meaning no pages are left.
                    if (page.Top > range.Bottom || page.Left > range.Right)
                    {
                        //Went past pages, on to next range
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
                    if (ClassToken != null) ClassToken.DisposeScript();
                }
            }
            finally
            {
                this.InsertBanner.IgnoreFormulaText = oldIgnoreFormulaText;
                this.InsertBanner.FormulaReferenceStyle = oldReferenceStyle;
            }
        }
		#endregion
		#endregion

		#region Xls and Wpf

		/// <summary>
		/// An empty or missing background image draws nothing. The image scale is its width in
		/// points over its width in pixels, or 1 when the pixel width is 0.
		/// </summary>
		private void DoubleNegation(TUIRectangle bounds)
		{
			TXlsImgType imgType;
			byte[] imgData = this.InsertBanner.GetSheetBackground(out imgType);
			if (imgData != null && imgData.Length != 0)
			{
				using (System.IO.MemoryStream ms = new System.IO.MemoryStream(imgData))
				{
					using(TUIImage img = TUIImage.FromStream(ms))
					{
						double imgScale = img.Width == 0? 1: img.WidthInPoints / img.Width;
						using(TUITextureBrush brush = TUITextureBrush.Create(img, SettingStatus.Commit(TFillType.Background, ref bounds, this.SpeakProperty * imgScale, img), ClassToken.GetStatus()))
						{
							this.ClassToken.MakeJoinText(brush, bounds);
						}
					}
				}
			}
		}

		/// <summary>
		/// Draws row and column headings through callbacks from HandleWHidden, then the heading
		/// dividers and, when headings or grid lines print, a frame around the grid.
		/// </summary>
		private void AddToSetEach(TUIRectangle area, double mirror, TUIRectangle clip, double offsetX, double offsetY, TXlsCellRange range, InvalidFilter sc, int lastRow)
		{
			bool headings = SizeArguments.PrintHeadings;
			TFlxFont fnt = SizeArguments.GetDefaultFontNormalStyle;
			TUIFont font = PairRegex.TryInvoke(fnt, SpeakProperty);
			TUITextDecoration decoration = ExcelFont.ConvertTextDecoration(fnt);
			using (TUIPen pen = TUIPen.Create(Colors.Black, SpeakProperty))
			{
				pen.Width = CustomList;
				double right, bottom;
				HandleWHidden(area, offsetX, offsetY, range, sc, lastRow, headings,
					(x1, x2, col) => AddAssignment(area, mirror, offsetY, x1, x2, pen, col, font, decoration),
					(y1, y2, row) => SetText(area, mirror, offsetX, lastRow, y1, y2, pen, row, font, decoration),
					out right, out bottom);

				if (headings || SizeArguments.PrintGridLines) ClassToken.TestCtor(clip);

				if (headings)
				{
					double x1 = AddItem(area.Left + offsetX, mirror);
					double x2 = AddItem(area.Left + offsetX + AddLeaseAction(lastRow) + CustomList, mirror);
					ClassToken.ReadAttributes(pen, x2, area.Top + offsetY, AddItem(area.Left + AddLeaseAction(lastRow) + CustomList + offsetX, mirror), bottom);
					ClassToken.ReadAttributes(pen, x1, area.Top + offsetY + AsUnmapKeys() + CustomList, AddItem(right, mirror), area.Top + AsUnmapKeys() + CustomList + offsetY);
				}

				if (headings || SizeArguments.PrintGridLines)
				{
					TUIRectangle frame = GetKeyword(area, mirror, offsetX, offsetY, right, bottom, 0, 0);
					ClassToken.OnDrop(pen, frame.Left, frame.Top, frame.Width, frame.Height);
				}
			}
		}

		/// <summary>
		/// Walks the columns and rows drawn on the page: first the repeated title columns shown
		/// before the page (Decode counts them), then the page's own. Offsets before range.Left map
		/// to title columns, so with KeyField 1, Decode 2 and range.Left 10, c = 8 and 9 give
		/// columns 1 and 2. It returns the grid's right and bottom edges and passes each column's
		/// and row's edges to the callbacks.
		/// </summary>
		private void HandleWHidden(TUIRectangle area, double offsetX, double offsetY, TXlsCellRange range, InvalidFilter sc, int lastRow, bool headings, Action<double, double, int> colHeader, Action<double, double, int> rowHeader, out double right, out double bottom)
		{
			right = headings ? AddLeaseAction(lastRow) : 0;
			right += area.Left + CustomList + offsetX;
			for (int c = range.Left - sc.Decode(range.Left); c <= range.Right; c++)
			{
				int col = c;
				if (c < range.Left) col = sc.KeyField + (c - range.Left + sc.Decode(range.Left));
				double next = right + GetAtIndex(col);
				if (headings && colHeader != null) colHeader(right, next, col);
				right = next;
			}

			bottom = headings ? AsUnmapKeys() : 0;
			bottom += area.Top + CustomList + offsetY;
			for (int r = range.Top - sc.TestServers(range.Top); r <= range.Bottom; r++)
			{
				int row = r;
				if (r < range.Top) row = sc.HandleSize + (r - range.Top + sc.TestServers(range.Top));
				double next = bottom + EntrySet(row);
				if (headings && rowHeader != null) rowHeader(bottom, next, row);
				bottom = next;
			}
		}

		/// <summary>
		/// Draws one row heading: a divider at its top and, for rows taller than a small threshold,
		/// the row number centered in the heading column, mirrored on right-to-left sheets.
		/// </summary>
		private void SetText(TUIRectangle area, double mirror, double offsetX, int lastRow, double y1, double y2, TUIPen pen, int row, TUIFont font, TUITextDecoration decoration)
		{
			double x1 = AddItem(area.Left + offsetX, mirror);
			double x2 = AddItem(area.Left + offsetX + AddLeaseAction(lastRow) + CustomList, mirror);
			ClassToken.TestCtor(AttachTo(x1, y1 - CustomList, x2, y2 + CustomList));
			ClassToken.ReadAttributes(pen, x1, y1, x2, y1);
			if (y2 - y1 > 0.07200000000000001)
			{
				ClassToken.TestCtor(AttachTo(x1, y1, x2, y2));
				UnassignSeat text = new UnassignSeat((TRichString)row.ToString(CultureInfo.CurrentCulture), TFlxReadingOrder.Context);
				double textWidth = ClassToken.GetSlice(text, font, new TPointF(0, 0), null).Width;
				double offset = Endfinally ? -textWidth : textWidth;
				double textX = AddItem(area.Left + offsetX + (AddLeaseAction(lastRow) - offset) / 2, mirror);
				ClassToken.HeaderExpose(text, font, decoration, ClassToken.PropertyNotSet, ref textX, y2, false, textWidth, null);
			}
		}

		/// <summary>
		/// Column heading version of SetText: a divider at the column's left edge and the column
		/// label centered between x1 and x2.
		/// </summary>
		private void AddAssignment(TUIRectangle area, double mirror, double offsetY, double x1, double x2, TUIPen pen, int col, TUIFont font, TUITextDecoration decoration)
		{
			double x = AddItem(x1, mirror);
			ClassToken.TestCtor(AttachTo(AddItem(x1 - CustomList, mirror), area.Top + offsetY, AddItem(x2 + CustomList, mirror), area.Top + offsetY + AsUnmapKeys() + CustomList));
			ClassToken.ReadAttributes(pen, x, area.Top + offsetY, x, area.Top + offsetY + AsUnmapKeys() + CustomList);
			if (x2 - x1 > 0.07200000000000001)
			{
				ClassToken.TestCtor(AttachTo(x, area.Top + offsetY, AddItem(x2, mirror), area.Top + offsetY + AsUnmapKeys() + CustomList));
				UnassignSeat text = new UnassignSeat((TRichString)(InsertBanner.OptionsR1C1 ? col.ToString(CultureInfo.CurrentCulture) : TCellAddress.EncodeColumn(col)), TFlxReadingOrder.Context);
				double textWidth = ClassToken.GetSlice(text, font, new TPointF(0, 0), null).Width;
				double offset = Endfinally ? -textWidth : textWidth;
				double textX = AddItem((x1 + x2 - offset) / 2, mirror);
				ClassToken.HeaderExpose(text, font, decoration, ClassToken.PropertyNotSet, ref textX, area.Top + offsetY + AsUnmapKeys(), false, textWidth, null);
			}
		}

		/// <summary>
		/// Rectangle of the grid from area and offsets to right and bottom, leaving out the header
		/// size; on right-to-left sheets it is mirrored and shifted so it keeps its width.
		/// </summary>
		private TUIRectangle GetKeyword(TUIRectangle area, double mirror, double offsetX, double offsetY, double right, double bottom, double headerWidth, double headerHeight)
		{
			double width = right - area.Left - offsetX;
			double shift = Endfinally ? width - headerWidth : 0;
			return new TUIRectangle(AddItem(area.Left + offsetX + headerWidth, mirror) - shift, area.Top + offsetY + headerHeight, width - headerWidth, bottom - area.Top - offsetY - headerHeight);
		}

		/// <summary>
		/// Puts the x edges back in order after mirroring may have swapped them.
		/// </summary>
		private TUIRectangle AttachTo(double x1, double y1, double x2, double y2)
		{
			if (x1 > x2) return TUIRectangle.FromLTRB(x2, y1, x1, y2);
			return TUIRectangle.FromLTRB(x1, y1, x2, y2);
		}

		/// <summary>
		/// Draws one section. The first pass draws cells; the second runs DispatchByType, narrows
		/// object clipping to the drawn grid when grid lines or headings print, and then draws
		/// objects, comments and images. A section with no cells, or a 1 x 1 range on a sheet with
		/// no stored cells and a plain row 1 format, skips cell drawing but still gets objects.
		/// </summary>
		protected void MakeMemberName(bool hasCells, TUIRectangle area, TXlsCellRange range, bool background, UshortParser ignore, PatternMatcher objects, bool isHeader, NoRootModule section)
		{
			TUIRectangle clip = TUIRectangle.FromLTRB(area.Left - CustomList, area.Top - CustomList, area.Right + CustomList, area.Bottom + CustomList);
			TUIRectangle cellClip;
			if (Endfinally)
			{
				double w = Math.Min(clip.Width, FieldAttr(range.Left, range.Right + 1));
				cellClip = new TUIRectangle(clip.Right - w, clip.Top, w, Math.Min(clip.Height, DelegateName(range.Top, range.Bottom + 1)));
			}
			else
			{
				cellClip = new TUIRectangle(clip.Left, clip.Top, Math.Min(clip.Width, FieldAttr(range.Left, range.Right + 1)), Math.Min(clip.Height, DelegateName(range.Top, range.Bottom + 1)));
			}

			bool emptySheet = !hasCells || range.RowCount <= 1 && range.ColCount <= 1 && NarrowTo();
			ClassToken.TestCtor(clip);
			TUIRectangle objectsRect = area;
			if (!emptySheet)
			{
				if (background)
				{
					WithIndex(range, area);
					// Header sections are tagged on the canvas and the tag is closed after their
					// cells.
					bool tagged = Logical4(section);
					StartImmortal(ref area, range, ignore, ref cellClip, section);
					if (tagged) ClassToken.OnClosing();
				}
				else
				{
					double height = 0;
					double width = 0;
					ClassToken.TestCtor(TUIRectangle.Inflate(clip, HostBrowser, HostBrowser));
					DispatchByType(range, area, ignore, out height, out width, isHeader);
					if (BoolObjN || SizeArguments.PrintHeadings)
					{
						if (Endfinally) objectsRect = new TUIRectangle(area.Right - width, area.Top, width, height);
						else objectsRect = new TUIRectangle(area.Left, area.Top, width, height);
						ClassToken.TestCtor(objectsRect);
					}
				}
			}

			if (!background)
			{
				CastAndInvoke(range, objectsRect, objects);
				TestFloat(range, objectsRect);
				GetPosition(range, objectsRect);
			}
		}

		/// <summary>
		/// True when no row has stored cells and row 1's format has no fill or border.
		/// </summary>
		private bool NarrowTo()
		{
			int rowCount = InsertBanner.RowCount;
			for (int r = 1; r <= rowCount; r++)
			{
				if (InsertBanner.ColCountInRow(r) > 0) return false;
			}
			return !LogEvent(SizeArguments.GetFormat(SizeArguments.GetRowFormat(1)));
		}

		private bool Logical4(NoRootModule section)
		{
			switch (section)
			{
				case NoRootModule.LoopBegin:
					ClassToken.GuidToString(JsonSchemaType.ReaderType, "Header rows");
					return true;
				case NoRootModule.LineComment:
					ClassToken.GuidToString(JsonSchemaType.StatsLock, "Header columns");
					return true;
				case NoRootModule.Sha1Secret2:
					ClassToken.GuidToString(JsonSchemaType.InnerRegister, "Header rows and columns");
					return true;
				default:
					return false;
			}
		}

		/// <summary>
		/// Objects come from the range's prebuilt index limited to the range or, without an index,
		/// from every object on the sheet, with Pseudo set to its object number.
		/// </summary>
		private void CastAndInvoke(TXlsCellRange range, TUIRectangle area, PatternMatcher objects)
		{
			if (SizeArguments.ObjectCount > 0)
			{
				RealOutput shapes = null;
				if (ServiceHandle != null)
				{
					shapes = ServiceHandle[VisitedNodes].WriteModuleTo(range.Top, range.Left, range.Bottom, range.Right);
				}
				else
				{
					shapes = new RealOutput();
					for (int i = 1; i <= SizeArguments.ObjectCount; i++)
					{
						TShapeProperties sp = SizeArguments.GetObjectProperties(i, true);
						sp.Pseudo = i;
						shapes.LoadImage(sp);
					}
				}
				objects.FindWith(SizeArguments, shapes, range, area, area, false);
			}
		}

		private void StartImmortal(ref TUIRectangle area, TXlsCellRange range, UshortParser ignore, ref TUIRectangle clipRect, NoRootModule section)
		{
			AppendTo(ref area, range, ignore, ref clipRect, section);
		}

		/// <summary>
		/// On a page's first row (below row 1), a merged range starting above the page is drawn
		/// from its own top-left cell so its visible part shows. Columns up to its right edge are
		/// then skipped. Merged ranges starting left of the page are left to ShiftRightTest.
		/// </summary>
		private void ReadAttribute(ref TUIRectangle area, ref TXlsCellRange range, UshortParser ignore, ref TUIRectangle clipRect, int row, int col, ref int mergedCol, NoRootModule section)
		{
			bool hasData;
			TXlsCellRange merged = WithVariables(row, col, out hasData);
			if (merged != null && merged.Top < row)
			{
				if (merged.Left >= range.Left)
				{
					TUIRectangle cellRect = WriteYaml(merged.Top, merged.Left, ref area, ref range);
					MergeOrigins(merged.Left, merged.Top, col, row, cellRect, clipRect, ignore, true, false, TFChunk.TimeoutOffset, section);
				}
				mergedCol = merged.Right;
			}
		}

		/// <summary>
		/// Handles the page's first column when it is not column 1. A merged range starting above
		/// or to the left is drawn from its origin and later rows up to its bottom are skipped. A
		/// plain empty cell is laid out as empty with TableName, so only text from a column left of
		/// the page can flow in.
		/// </summary>
		private void ShiftRightTest(ref TUIRectangle area, ref TXlsCellRange range, UshortParser ignore, ref TUIRectangle clipRect, int row, int col, ref int mergedRow, NoRootModule section)
		{
			bool hasData;
			TXlsCellRange merged = WithVariables(row, col, out hasData);
			if (merged != null && (merged.Top != merged.Bottom || merged.Left != merged.Right))
			{
				if (merged.Left < col || merged.Top < row)
				{
					if (merged.Top >= range.Top || merged.Left < range.Left)
					{
						TUIRectangle cellRect = WriteYaml(merged.Top, merged.Left, ref area, ref range);
						MergeOrigins(merged.Left, merged.Top, col, row, cellRect, clipRect, ignore, true, false, TFChunk.TableName, section);
					}
				}
				mergedRow = merged.Bottom;
				return;
			}

			if (GetIntDefault(row, col))
			{
				TUIRectangle cellRect = WriteYaml(row, col, ref area, ref range);
				MergeOrigins(col, row, col, row, cellRect, clipRect, ignore, true, true, TFChunk.TableName, section);
			}
		}

		/// <summary>
		/// Handles the page's last column: merged cells are skipped until their bottom row, and an
		/// empty cell searches only to its right (Flyweight), so text from beyond the page can flow
		/// back in.
		/// </summary>
		private void AddNamedItem(ref TUIRectangle area, ref TXlsCellRange range, UshortParser ignore, ref TUIRectangle clipRect, int row, int col, ref int mergedRow, NoRootModule section)
		{
			bool hasData;
			TXlsCellRange merged = WithVariables(row, col, out hasData);
			if (merged != null && (merged.Top != merged.Bottom || merged.Left != merged.Right))
			{
				mergedRow = merged.Bottom;
				return;
			}

			if (GetIntDefault(row, col))
			{
				TUIRectangle cellRect = WriteYaml(row, col, ref area, ref range);
				MergeOrigins(col, row, col, row, cellRect, clipRect, ignore, true, true, TFChunk.Flyweight, section);
			}
		}

		/// <summary>
		/// Draws rows top to bottom, each as its left edge cell, its stored cells, then its right
		/// edge cell. In the main section, each row is reported to the canvas with its offset from
		/// the page's first row and the log mode read before the row.
		/// </summary>
		private void AppendTo(ref TUIRectangle area, TXlsCellRange range, UshortParser ignore, ref TUIRectangle clipRect, NoRootModule section)
		{
			double y = area.Top;
			int leftMergedRow = -1;
			int rightMergedRow = -1;
			for (int row = range.Top; row <= range.Bottom; row++)
			{
				double x = 0;
				int logMode = ClassToken.LogOnMode;
				if (range.Left > 1 && row > leftMergedRow)
				{
					ShiftRightTest(ref area, ref range, ignore, ref clipRect, row, range.Left, ref leftMergedRow, section);
				}

				AddCheckpoint(ref area, range, ignore, ref clipRect, row, y, ref x, section);

				if (row > rightMergedRow)
				{
					AddNamedItem(ref area, ref range, ignore, ref clipRect, row, range.Right, ref rightMergedRow, section);
				}

				if (section == NoRootModule.CloseSource) ClassToken.GenerateValue(row - range.Top, logMode);
				y += EntrySet(row);
			}
		}

		/// <summary>
		/// Visits only the stored cells between range.Left and range.Right through their cell
		/// indexes, adding up the widths of the skipped columns into x. With range.Left 2 and cells
		/// in columns 3 and 7, x is w2 for column 3 and w2 through w6 for column 7. Empty cells are
		/// skipped here; their overflow is handled at the page edges.
		/// </summary>
		private void AddCheckpoint(ref TUIRectangle area, TXlsCellRange range, UshortParser ignore, ref TUIRectangle clipRect, int row, double y, ref double x, NoRootModule section)
		{
			int firstIndex = InsertBanner.ColToIndex(row, range.Left);
			int lastIndex = InsertBanner.ColToIndex(row, range.Right);
			int lastCol = range.Left;
			int mergedCol = -1;
			for (int i = firstIndex; i <= lastIndex; i++)
			{
				int col = InsertBanner.ColFromIndex(row, i);
				if (col > range.Right || col < range.Left) continue;

				if (row > 1 && row == range.Top && col > mergedCol)
				{
					ReadAttribute(ref area, ref range, ignore, ref clipRect, row, col, ref mergedCol, section);
				}

				for (int c = lastCol; c < col; c++)
				{
					x += GetAtIndex(c);
				}
				lastCol = col;

				if (col >= range.Left && col <= range.Right && !GetIntDefault(row, col))
				{
					TUIRectangle cellRect;
					if (Endfinally)
					{
						cellRect = TUIRectangle.FromLTRB(area.Right - (x + GetAtIndex(col)), y, area.Right - x, y + EntrySet(row));
					}
					else
					{
						cellRect = TUIRectangle.FromLTRB(area.Left + x, y, area.Left + (x + GetAtIndex(col)), y + EntrySet(row));
					}
					MergeOrigins(col, row, col, row, cellRect, clipRect, ignore, true, false, TFChunk.TimeoutOffset, section);
				}
			}

			for (int c = lastCol; c <= range.Right; c++)
			{
				x += GetAtIndex(c);
			}
		}

		private static TUIDashStyle WrapComment(TFlxBorderStyle style)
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

		private static TFlxOneBorder GetNodeByIndex(TFlxBorders borders, ArgbFixture side)
		{
			switch (side)
			{
				case ArgbFixture.UnknownFailure:
					return borders.Left;
				case ArgbFixture.TypeScope:
					return borders.Top;
				case ArgbFixture.Button2:
					return borders.Right;
				case ArgbFixture.SentBytesTotal:
					return borders.Bottom;
				default:
					FlxMessages.ThrowException(FlxErr.ErrInternal);
					return borders.Left;
			}
		}

		private static int IListAdd(TFlxBorderStyle style)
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

		private TFlxOneBorder GetLocalized(TFlxFormat fmt, int row, int col, TXlsCellRange range, TUIBorderSideHolder.Dummy unused)
		{
			return null;
		}
		#endregion
	}
}

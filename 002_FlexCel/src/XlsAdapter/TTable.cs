/*
 * Holds one worksheet table and everything that acts on it: its cell range, header and totals row
 * counts, dxf style ids, style options, autofilter, sort state, kept XML and column list. Tables
 * are built from a public TTableDefinition (CreateFromDefinition, SetDefinition) and turned back
 * into one (GetTableDefinition). CopyWithOffset and CopyColumnsFrom make a shifted copy with a new
 * uid, id and name. InsertCells and DeleteCells move the range and add or remove columns when
 * cells are inserted or deleted. GetFormat layers the table style's elements over a cell's own
 * format. The members with reader-style or hash names only forward to the named fields and
 * methods.
 */
using System;

using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// The range lives in FirstRow, FirstCol, LastRow and LastCol from TCellRangeRecord, and every
	/// range-based method here reads and writes those four fields.
	/// </summary>
	internal class TTable : TCellRangeRecord
	{
		internal string TableComment;
		internal int TableId;
		internal string TableName;
		internal string TableDisplayName;
		/// <summary>
		/// Set by CopyWithOffset to the name the copy had before it was renamed, and read back
		/// through icbfe2571185943f28da0635ce4d24f15.
		/// </summary>
		public string OldName;
		internal ToDoUtterances QueryTable;
		/// <summary>
		/// Number of rows at the top of the range treated as header, used by IsHeaderRow, the row
		/// stripes and GetTableDefinition; definitions set it to 0 or 1.
		/// </summary>
		internal int HeaderRowCount;
		internal bool InsertRow;
		internal bool InsertRowShift;
		/// <summary>
		/// The totals rows only count as such while TotalsRowShown is true (see
		/// VisibleTotalsRowCount and IsTotalsRow), but GetTableDefinition reports a totals row from
		/// this count alone.
		/// </summary>
		internal int TotalsRowCount;
		internal bool TotalsRowShown;
		internal bool Published;
		/// <summary>
		/// The six dxf ids are remapped through context.Test2x2x0 on copy; CreateFromDefinition
		/// starts them at -1 and SetDefinition leaves them as they are.
		/// </summary>
		internal int HeaderRowDxfId;
		internal int DataDxfId;
		internal int TotalsRowDxfId;
		internal int HeaderRowBorderDxfId;
		internal int TableBorderDxfId;
		internal int TotalsRowBorderDxfId;
		internal string HeaderRowCellStyle;
		internal string DataCellStyle;
		internal string TotalsRowCellStyle;
		internal int ConnectionId;
		internal TKeptXmlElementList Options;
		/// <summary>
		/// May be null, in which case GetFormat applies no table style and GetTableDefinition
		/// leaves Style unset.
		/// </summary>
		internal TTableStyleOptions StyleInfo;
		/// <summary>
		/// Its range aeabe0d616c2e43a1b09e671b24dfc05a moves with the table in InsertCells and is
		/// what GetTableDefinition checks for HasAutofilter.
		/// </summary>
		internal MessageOpcode AutoFilter;
		internal Action3 SortState;
		/// <summary>The extLst of the table element, kept as read.</summary>
		internal TKeptXmlElementList ExtList;
		/// <summary>The query table part linked from the table (its XML, kept as read), or null.</summary>
		internal EnumMapper QueryTablePart;
		internal Guid Uid;

		/// <summary>
		/// Copies a range into the four base fields; GetRange builds a new TXlsCellRange each time,
		/// so changing the returned object has no effect until it is passed back here.
		/// </summary>
		internal void SetRange(TXlsCellRange range)
		{
			FirstRow = range.Top;
			FirstCol = range.Left;
			LastRow = range.Bottom;
			LastCol = range.Right;
		}

		internal TXlsCellRange GetRange()
		{
			return new TXlsCellRange(FirstRow, FirstCol, LastRow, LastCol);
		}

		/// <summary>
		/// Passes the column to Columns.x17e6c8916a804821926f3147477d630c, the same call
		/// CopyColumnsFrom uses for each copied column.
		/// </summary>
		internal void AddColumn(TTableColumn column)
		{
			Columns.x17e6c8916a804821926f3147477d630c(column);
		}

		#region Members under the names the xlsx reader sets them by
		/// <summary>The table's GUID (xr:uid), which the table list also gives back by name.</summary>
		internal Guid InlineMethod { get { return Uid; } set { Uid = value; } }
		/// <summary>
		/// These read and write the same fields as TableId, TableName, TableDisplayName and
		/// TableComment, so a change through either name changes one value.
		/// </summary>
		internal int Id { get { return TableId; } set { TableId = value; } }
		internal string Name { get { return TableName; } set { TableName = value; } }
		internal string DisplayName { get { return TableDisplayName; } set { TableDisplayName = value; } }
		internal string Comment { get { return TableComment; } set { TableComment = value; } }
		/// <summary>The kind of table (tableType: worksheet, xml or queryTable).</summary>
		internal ToDoUtterances TableType { get { return QueryTable; } set { QueryTable = value; } }
		/// <summary>
		/// Returns a reference, so a caller can assign ExtList directly through it.
		/// </summary>
		internal ref TKeptXmlElementList ExtensionList => ref ExtList;
		/// <summary>The range of the table (ref), as <see cref="SetRange"/>.</summary>
		internal void OnFirstStart(TXlsCellRange range) { SetRange(range); }
		/// <summary>Adds a column read from a tableColumn element, as <see cref="AddColumn"/>.</summary>
		internal void UploadStreams(TTableColumn column) { AddColumn(column); }
		/// <summary>The public definition of the table, as <see cref="GetTableDefinition"/> (the column list reads its column names from it).</summary>
		internal TTableDefinition MyCommand(ISharedFormulaSource formulaContext) { return GetTableDefinition(formulaContext); }
		#endregion

		/// <summary>
		/// Example: TotalsRowCount 1 with TotalsRowShown false gives 0, so styling treats the last
		/// row as data.
		/// </summary>
		internal int VisibleTotalsRowCount
		{
			get
			{
				if (!TotalsRowShown) return 0;
				return TotalsRowCount;
			}
		}

		/// <summary>
		/// Builds the copy placed at the destination: the result of base.TestFindAll() is cast to
		/// TTable and then its parts, style ids, range, uid, name and id are adjusted in turn.
		/// Columns are not copied here; CopyColumnsFrom does that.
		/// </summary>
		public TTable CopyWithOffset(TCopyContext context, int rowOffset, int colOffset)
		{
			// The destination's table list, which is used below both to rename the copy and to
			// give it an id.
			ErrorDialog tables = context.ScssOption.XmlnsNamespace;
			TTable result = (TTable)base.TestFindAll();
			// Options and ExtList go through TKeptXmlElementList.GetRootScope, the other nullable
			// parts through their own copy methods, and a null part stays null on the copy.
			result.Options = TKeptXmlElementList.GetRootScope(Options);
			if (StyleInfo != null)
			{
				result.StyleInfo = StyleInfo.m72056f89a7dc4492a28d6c9f1c204b74();
			}
			if (AutoFilter != null)
			{
				// The autofilter is the only part that takes the row and column offsets, since its
				// range must move with the table.
				result.AutoFilter = AutoFilter.MakePinnedType(rowOffset, colOffset);
			}
			if (SortState != null)
			{
				result.SortState = SortState.OnRowChanged();
			}
			if (ExtList != null)
			{
				result.ExtList = TKeptXmlElementList.GetRootScope(ExtList);
			}
			if (QueryTablePart != null)
			{
				result.QueryTablePart = QueryTablePart.Clone();
			}

			// Each of the six dxf ids is passed through context.Test2x2x0, so the copy takes the
			// value the context gives rather than the source's raw id.
			result.HeaderRowDxfId = context.Test2x2x0(HeaderRowDxfId);
			result.DataDxfId = context.Test2x2x0(DataDxfId);
			result.TotalsRowDxfId = context.Test2x2x0(TotalsRowDxfId);
			result.HeaderRowBorderDxfId = context.Test2x2x0(HeaderRowBorderDxfId);
			result.TableBorderDxfId = context.Test2x2x0(TableBorderDxfId);
			result.TotalsRowBorderDxfId = context.Test2x2x0(TotalsRowBorderDxfId);

			// Example: a table at rows 2..10, columns 1..4 copied with rowOffset 5 and colOffset 2
			// lands at rows 7..15, columns 3..6.
			result.FirstCol += colOffset;
			result.LastCol += colOffset;
			result.FirstRow += rowOffset;
			result.LastRow += rowOffset;

			// The copy takes a uid from the context instead of keeping the source's.
			result.Uid = context.IoDispatcher.IsControl;
			// OldName must be taken before OneInZeroOut, which may change TableName; the display
			// name is then made equal to the resulting name.
			result.OldName = result.TableName;
			tables.OneInZeroOut(result, context.ScssOption.Names.TestDropIndex);
			result.TableDisplayName = result.TableName;
			// The id comes from the destination table list's AssertInstance.
			result.TableId = tables.AssertInstance();
			return result;
		}

		/// <summary>
		/// Replaces this table's column list with copies of source's columns, each made by the
		/// column's v2c27438b315d4d02b1a7c8f5525c1450 with the offsets, the source range and true.
		/// </summary>
		public void CopyColumnsFrom(TCopyContext context, int rowOffset, int colOffset, TXlsCellRange sourceRange, TTable source)
		{
			Columns = new DynamicUtils();
			for (int i = 0; i < source.Columns.d8b18d0872d944f88a7e2b7a60f5a2250; i++)
			{
				Columns.x17e6c8916a804821926f3147477d630c(source.Columns[i].v2c27438b315d4d02b1a7c8f5525c1450(context, rowOffset, colOffset, sourceRange, true));
			}
		}

		/// <summary>
		/// Runs hcbc68951f3804cb3b69b43104660f812 on each column with the copy context.
		/// </summary>
		public void UpdateColumns(TCopyContext context)
		{
			for (int i = 0; i < Columns.d8b18d0872d944f88a7e2b7a60f5a2250; i++)
			{
				Columns[i].hcbc68951f3804cb3b69b43104660f812(context);
			}
		}

		/// <summary>
		/// When the deleted block covers the whole table, only reports deleted = true and leaves
		/// the table unchanged for the caller to drop; otherwise the deletion is handled as an
		/// insert of negative counts.
		/// </summary>
		public void DeleteCells(TXlsCellRange cellRange, int rowCount, int colCount, TCopyContext context, out bool deleted)
		{
			if (FirstRow >= cellRange.Top && LastRow <= cellRange.Bottom && FirstCol >= cellRange.Left && LastCol <= cellRange.Right)
			{
				deleted = true;
				return;
			}

			// Example: deleting 2 rows that cut through the table becomes InsertCells with
			// rowCount -2.
			InsertCells(cellRange, -rowCount, -colCount, context);
			deleted = false;
		}

		/// <summary>
		/// Moves the range and autofilter for an insertion (positive counts) or deletion (negative
		/// counts), makes the column list match the new column count, then lets each column adjust
		/// itself.
		/// </summary>
		public void InsertCells(TXlsCellRange cellRange, int rowCount, int colCount, TCopyContext context)
		{
			TXlsCellRange range = GetRange();
			// PopulateStream updates range for the shift, and the result is written back with
			// SetRange.
			HttpWorkItems.PopulateStream(range, cellRange, rowCount, colCount, 0);
			SetRange(range);
			if (AutoFilter != null)
			{
				HttpWorkItems.PopulateStream(AutoFilter.aeabe0d616c2e43a1b09e671b24dfc05a, cellRange, rowCount, colCount, 0);
			}

			// Example of shrinking: columns 2..6 (5 columns) with columns 3..4 deleted become 2..4
			// (3 columns); firstColumn = 3 - 2 = 1, so 5 - 3 = 2 entries are removed from index 1.
			if (range.ColCount < Columns.d8b18d0872d944f88a7e2b7a60f5a2250)
			{
				int firstColumn = cellRange.Left - FirstCol;
				Columns.m01e168fec8d244e8a2674ac347714565(firstColumn, Columns.d8b18d0872d944f88a7e2b7a60f5a2250 - range.ColCount);
			}
			else if (range.ColCount > Columns.d8b18d0872d944f88a7e2b7a60f5a2250)
			{
				// Example of growing: columns 2..6 with 2 columns inserted at column 4 become
				// 2..8; insertAt = 4 - 2 = 2, and columns are added at indexes 2 and 3 until the
				// list has 7 entries.
				int insertAt = cellRange.Left - FirstCol;
				// New columns take ids from dfe6e7bc3d94242ab887a32b4b3284a14 upward, one per
				// added column, and a name from nf5dc94d590334a0294b8de934cb3d984 for that id.
				int nextId = Columns.dfe6e7bc3d94242ab887a32b4b3284a14();
				while (Columns.d8b18d0872d944f88a7e2b7a60f5a2250 < range.ColCount)
				{
					// Each new column is copied from the column just left of the insertion point,
					// with zero offsets and an empty source range, and false where CopyColumnsFrom
					// passes true.
					TTableColumn newColumn = Columns[insertAt - 1].v2c27438b315d4d02b1a7c8f5525c1450(context, 0, 0, new TXlsCellRange(0, 0, -1, -1), false);
					newColumn.jfbb17450c0cf40ce900cd4dffae29f37 = Columns.nf5dc94d590334a0294b8de934cb3d984(nextId);
					newColumn.xb98c233da6c64492ab42dd5ba2da565f = nextId;
					nextId++;
					Columns.caf6b41ca15b74d168b711301c2a12367(insertAt, newColumn);
					// The header cell shows the new name, as the header row is where the names are read from.
					if (HeaderRowCount > 0) context.IoDispatcher.FindContact.IntBasic(FirstRow, FirstCol + insertAt, newColumn.jfbb17450c0cf40ce900cd4dffae29f37, -1, null);
					insertAt++;
				}
			}

			// Runs after the list is resized, so every column, old or new, sees the same shift.
			for (int i = 0; i < Columns.d8b18d0872d944f88a7e2b7a60f5a2250; i++)
			{
				Columns[i].o61875d3b66ab498a9818772b2c5ca75a(cellRange, rowCount, colCount, context);
			}
		}

		/// <summary>
		/// Moves the table and its filter range by rowOffset rows and colOffset columns (the cells moved with them).
		/// </summary>
		internal void Offset(int rowOffset, int colOffset)
		{
			// TXlsCellRange.Offset is given the new top-left corner, so the range keeps its size.
			SetRange(GetRange().Offset(FirstRow + rowOffset, FirstCol + colOffset));
			// The filter range is moved only when an autofilter with a range exists.
			if (AutoFilter != null && AutoFilter.Range != null) AutoFilter.Range = AutoFilter.Range.Offset(AutoFilter.Range.Top + rowOffset, AutoFilter.Range.Left + colOffset);
		}

		/// <summary>
		/// True when the table lies entirely within range, the same test DeleteCells uses to decide
		/// the whole table is deleted.
		/// </summary>
		public bool IsInside(TXlsCellRange range)
		{
			return FirstRow >= range.Top && LastRow <= range.Bottom && FirstCol >= range.Left && LastCol <= range.Right;
		}

		/// <summary>
		/// Runs r45c861fedd174cd69a2f99113798e772 on each column against target.
		/// </summary>
		public void ProcessColumns(TNameUsageMap target)
		{
			for (int i = 0; i < Columns.d8b18d0872d944f88a7e2b7a60f5a2250; i++)
			{
				Columns[i].r45c861fedd174cd69a2f99113798e772(target);
			}
		}

		/// <summary>
		/// Builds the public description from the stored fields, converting each column's formulas
		/// through formulaContext and its totals function through ConvertTotalsRowFunction.
		/// </summary>
		public TTableDefinition GetTableDefinition(ISharedFormulaSource formulaContext)
		{
			TTableDefinition result = new TTableDefinition();
			result.Name = TableName;
			// The stored range is given out through Inc(), while CreateFromDefinition and
			// SetDefinition store a definition's range through Dec().
			result.Range = GetRange().Inc();
			result.Comment = TableComment;
			if (StyleInfo != null)
			{
				result.Style = StyleInfo.wfcea564476614d3fbe74882de1fc5215();
			}
			result.HasHeaderRow = HeaderRowCount > 0;
			result.HasTotalsRow = TotalsRowCount > 0;
			// HasAutofilter needs both a filter object and a range on it.
			result.HasAutofilter = AutoFilter != null && AutoFilter.aeabe0d616c2e43a1b09e671b24dfc05a != null;

			for (int i = 0; i < Columns.d8b18d0872d944f88a7e2b7a60f5a2250; i++)
			{
				result.AddColumn(new TTableColumnDefinition(
					Columns[i].xb98c233da6c64492ab42dd5ba2da565f,
					Columns[i].jfbb17450c0cf40ce900cd4dffae29f37,
					GetTableFormula(Columns[i].f1b5630b246034890a4acfc0f36bfa92b, formulaContext),
					GetTableFormula(Columns[i].v26d021ed5969497ab17ef6de1f225b43, formulaContext),
					Columns[i].r08ce931fd411416fa7ec1fbc5c6eb646,
					Columns[i].z45f2a4b312b7428bb4b814da69fe4018,
					Columns[i].n93c11c3bc09240eca86026d6e83b00d8,
					ConvertTotalsRowFunction(Columns[i].u19286a75788b4335885c8b9bf04eba54),
					Columns[i].a51690088bab342c3b281381499a91926));
			}
			return result;
		}

		/// <summary>
		/// Maps each internal totals function value to its public counterpart; a value outside the
		/// listed cases throws ArgumentOutOfRangeException.
		/// </summary>
		private TTotalsRowFunction ConvertTotalsRowFunction(TTableTotalsFunction totalsRowFunction)
		{
			switch (totalsRowFunction)
			{
				case TTableTotalsFunction.laf3c3ac443684b919e04acdda1d5e43f: return TTotalsRowFunction.None;
				case TTableTotalsFunction.p20f8ad4b602342319d25e71fa52e1763: return TTotalsRowFunction.Sum;
				case TTableTotalsFunction.ie8b0dda470914bbb967fe55309af533a: return TTotalsRowFunction.Min;
				case TTableTotalsFunction.q54fa050a34f64a8e889578790a3a48e1: return TTotalsRowFunction.Max;
				case TTableTotalsFunction.yeb289ea75a334bbe9bda42aaef2cf471: return TTotalsRowFunction.Average;
				case TTableTotalsFunction.e9f20bcd89eee44d78716a7adaca4207e: return TTotalsRowFunction.Count;
				case TTableTotalsFunction.oeb64263571714e85b105378243a401fa: return TTotalsRowFunction.CountNums;
				case TTableTotalsFunction.ida2400bf18f742ea95af52268bfb381b: return TTotalsRowFunction.StdDev;
				case TTableTotalsFunction.da46dada85f5542e78274ea9090120976: return TTotalsRowFunction.Variance;
				case TTableTotalsFunction.s6db29fcd416b4f5b9bdb6de75754cb43: return TTotalsRowFunction.Custom;
				default:
					throw new ArgumentOutOfRangeException("totalsRowFunction", totalsRowFunction, null);
			}
		}

		private TTableFormula? GetTableFormula(NanoContainer formula, ISharedFormulaSource formulaContext)
		{
			// With no formula or no formula context the column gets no formula, so
			// GetTableDefinition called with a null context returns columns without formulas.
			if (formula == null || formulaContext == null) return null;
			return new TTableFormula(formula.ac70c6bb4e82c44e5896c0be1d85d8467(formulaContext), formula.aa41d3bb6ca9343aca061b67a53d0f003);
		}

		/// <summary>
		/// Throws through CheckTableName before anything is built when the name is not valid for a
		/// table.
		/// </summary>
		public static TTable CreateFromDefinition(ExcelFile xls, TTableDefinition definition, int id, Guid uid, TCellList options)
		{
			CheckTableName(definition.Name);
			TXlsCellRange range = definition.Range.Dec();
			TTable result = new TTable();
			result.TableName = definition.Name;
			result.TableDisplayName = definition.Name;
			result.SetRange(range);
			result.TableId = id;
			result.Uid = uid;
			result.TableComment = definition.Comment;
			// Header and totals counts are set to 1 or 0 from the flags, and TotalsRowShown
			// follows HasTotalsRow.
			result.StyleInfo = TTableStyleOptions.bd3acca46693d40efab9d141bac20fb94(definition.Style);
			result.HeaderRowCount = definition.HasHeaderRow ? 1 : 0;
			result.TotalsRowCount = definition.HasTotalsRow ? 1 : 0;
			result.TotalsRowShown = definition.HasTotalsRow;
			if (definition.HasAutofilter)
			{
				result.AutoFilter = new MessageOpcode();
				// With a totals row the filter stops one row short of the table. Example: table
				// rows 0..10 gives filter rows 0..9; without a totals row the filter is a copy of
				// the whole range.
				result.AutoFilter.aeabe0d616c2e43a1b09e671b24dfc05a = definition.HasTotalsRow ? new TXlsCellRange(range.Top, range.Left, range.Bottom - 1, range.Right) : (TXlsCellRange)range.Clone();
			}

			// A new table starts with the connection id and all six dxf ids at -1, where the empty
			// constructor would leave them at 0.
			result.ConnectionId = -1;
			result.DataDxfId = -1;
			result.HeaderRowBorderDxfId = -1;
			result.HeaderRowDxfId = -1;
			result.TableBorderDxfId = -1;
			result.TotalsRowBorderDxfId = -1;
			result.TotalsRowDxfId = -1;

			// The column list is built by the column list's own method from the definition and
			// options.
			result.Columns.t77ae682f06c54d2bb96fb4eb56bc9ac1(xls, result, definition, options, true);
			return result;
		}

		public static void CheckTableName(string name)
		{
			bool invalidForTable;
			// Rejects a name IsValidRangeName refuses, and also one it accepts but flags through
			// invalidForTable.
			if (!TXlsNamedRange.IsValidRangeName(name, out invalidForTable) || invalidForTable)
			{
				XlsMessages.ThrowException(XlsErr.TableNameInvalid, name);
			}
		}

		/// <summary>
		/// Redefines an existing table in place: range, comment, style, header and totals rows,
		/// autofilter and columns. Name, id, uid and the dxf ids are kept, and the name is not
		/// checked here.
		/// </summary>
		public void SetDefinition(ExcelFile xls, TTableDefinition definition, TCellList options)
		{
			TXlsCellRange range = definition.Range.Dec();
			SetRange(range);
			TableComment = definition.Comment;
			StyleInfo = TTableStyleOptions.bd3acca46693d40efab9d141bac20fb94(definition.Style);
			HeaderRowCount = definition.HasHeaderRow ? 1 : 0;
			TotalsRowCount = definition.HasTotalsRow ? 1 : 0;
			TotalsRowShown = definition.HasTotalsRow;
			// Cleared first, so a definition without autofilter removes an existing one.
			AutoFilter = null;
			if (definition.HasAutofilter)
			{
				AutoFilter = new MessageOpcode();
				AutoFilter.aeabe0d616c2e43a1b09e671b24dfc05a = definition.HasTotalsRow ? new TXlsCellRange(range.Top, range.Left, range.Bottom - 1, range.Right) : (TXlsCellRange)range.Clone();
			}

			Columns.t77ae682f06c54d2bb96fb4eb56bc9ac1(xls, this, definition, options, true);
		}

		/// <summary>
		/// Returns the format the table style gives the cell at row, col, or null when no style is
		/// found or no style element changed anything; cellFormat itself is left unchanged.
		/// </summary>
		internal TFlxFormat GetFormat(ExcelFile xls, int row, int col, TFlxFormat cellFormat, TWorkbookGlobals workbook)
		{
			TCustomTableStyleData tableStyle = null;
			TDxfList dxfs = workbook.bbd9ee7515c1646ecb777d518a9f9a49a;
			// The style name is looked up first through
			// workbook.fb71d9b9e41a44b248d510b1c378954b2, then through XTextWrapper, which also
			// supplies its own dxf list; if both fail, no style is applied.
			if (StyleInfo != null && StyleInfo.p61621500ac6c4390aea211242a1e2771 != null
				&& !workbook.fb71d9b9e41a44b248d510b1c378954b2.RunInsertTest(StyleInfo.p61621500ac6c4390aea211242a1e2771, out tableStyle)
				&& !XTextWrapper.ha861d8de4b0e4cf4a3aeea82fc980320(StyleInfo.p61621500ac6c4390aea211242a1e2771, out tableStyle, out dxfs))
			{
				tableStyle = null;
			}

			TFlxFormat result = null;
			if (tableStyle != null)
			{
				ApplyTableStyles(workbook, row, col, ref result, cellFormat, tableStyle, dxfs);
			}
			return result;
		}

		/// <summary>
		/// Applies the style elements in a fixed order: whole table, column stripes, row stripes,
		/// last and first column, header and totals rows, then the four corner cells. A later
		/// element overwrites fills, borders and colors set by an earlier one, so the order decides
		/// which wins.
		/// </summary>
		private void ApplyTableStyles(TWorkbookGlobals workbook, int row, int col, ref TFlxFormat result, TFlxFormat cellFormat, TCustomTableStyleData tableStyle, TDxfList dxfs)
		{
			// Edge flags are top, left, bottom, right of the part the element covers; for the
			// whole table they mark the cell's position on the table's outline.
			ContextStrings edges = new ContextStrings(row == FirstRow, col == FirstCol, row == LastRow, col == LastCol);
			ApplyStyleElement(edges, workbook, TTableStyleType.WholeTable, ref result, cellFormat, tableStyle, dxfs);

			// The column stripe flags on StyleInfo gate both column stripes, and each test also
			// sets edges for the stripe the cell is in.
			if (StyleInfo.lffb9786e7cc8467eb1fa421d8ccdf193 && IsFirstColumnStripe(row, col, tableStyle, ref edges))
			{
				ApplyStyleElement(edges, workbook, TTableStyleType.FirstColumnStripe, ref result, cellFormat, tableStyle, dxfs);
			}
			if (StyleInfo.lffb9786e7cc8467eb1fa421d8ccdf193 && IsSecondColumnStripe(row, col, tableStyle, ref edges))
			{
				ApplyStyleElement(edges, workbook, TTableStyleType.SecondColumnStripe, ref result, cellFormat, tableStyle, dxfs);
			}
			if (StyleInfo.o8c9f6b48dd574563804e3cc401954ffb && IsFirstRowStripe(row, col, tableStyle, ref edges))
			{
				ApplyStyleElement(edges, workbook, TTableStyleType.FirstRowStripe, ref result, cellFormat, tableStyle, dxfs);
			}
			if (StyleInfo.o8c9f6b48dd574563804e3cc401954ffb && IsSecondRowStripe(row, col, tableStyle, ref edges))
			{
				ApplyStyleElement(edges, workbook, TTableStyleType.SecondRowStripe, ref result, cellFormat, tableStyle, dxfs);
			}

			// A first or last column element covers one column, so the cell is both its left and
			// its right edge.
			if (StyleInfo.f985594151c304ee180649aa97ed21e52 && col == LastCol)
			{
				edges = new ContextStrings(row == FirstRow, col == LastCol, row == LastRow, col == LastCol);
				ApplyStyleElement(edges, workbook, TTableStyleType.LastColumn, ref result, cellFormat, tableStyle, dxfs);
			}
			if (StyleInfo.j3305a7feb310490ba815661028ee9a79 && col == FirstCol)
			{
				edges = new ContextStrings(row == FirstRow, col == FirstCol, row == LastRow, col == FirstCol);
				ApplyStyleElement(edges, workbook, TTableStyleType.FirstColumn, ref result, cellFormat, tableStyle, dxfs);
			}

			if (IsHeaderRow(row))
			{
				// Example: FirstRow 2 and HeaderRowCount 1 make row 2 both the top and bottom edge
				// of the header.
				edges = new ContextStrings(row == FirstRow, col == FirstCol, row == FirstRow + HeaderRowCount - 1, col == LastCol);
				ApplyStyleElement(edges, workbook, TTableStyleType.HeaderRow, ref result, cellFormat, tableStyle, dxfs);
			}
			if (IsTotalsRow(row))
			{
				edges = new ContextStrings(row == LastRow, col == FirstCol, row == LastRow - VisibleTotalsRowCount + 1, col == LastCol);
				ApplyStyleElement(edges, workbook, TTableStyleType.TotalRow, ref result, cellFormat, tableStyle, dxfs);
			}

			// Corner cells come last, so they win over the header, totals and column elements, and
			// each needs the matching first or last column flag.
			if (IsHeaderRow(row) && col == FirstCol && StyleInfo.j3305a7feb310490ba815661028ee9a79)
			{
				edges = new ContextStrings(row == FirstRow, col == FirstCol, row == FirstRow + HeaderRowCount - 1, col == FirstCol);
				ApplyStyleElement(edges, workbook, TTableStyleType.FirstHeaderCell, ref result, cellFormat, tableStyle, dxfs);
			}
			if (IsHeaderRow(row) && col == LastCol && StyleInfo.f985594151c304ee180649aa97ed21e52)
			{
				edges = new ContextStrings(row == FirstRow, col == LastCol, row == FirstRow + HeaderRowCount - 1, col == LastCol);
				ApplyStyleElement(edges, workbook, TTableStyleType.LastHeaderCell, ref result, cellFormat, tableStyle, dxfs);
			}
			if (IsTotalsRow(row) && col == FirstCol && StyleInfo.j3305a7feb310490ba815661028ee9a79)
			{
				edges = new ContextStrings(row == LastRow, col == FirstCol, row == LastRow - VisibleTotalsRowCount + 1, col == FirstCol);
				ApplyStyleElement(edges, workbook, TTableStyleType.FirstTotalCell, ref result, cellFormat, tableStyle, dxfs);
			}
			if (IsTotalsRow(row) && col == LastCol && StyleInfo.f985594151c304ee180649aa97ed21e52)
			{
				edges = new ContextStrings(row == LastRow, col == LastCol, row == LastRow - VisibleTotalsRowCount + 1, col == LastCol);
				ApplyStyleElement(edges, workbook, TTableStyleType.LastTotalCell, ref result, cellFormat, tableStyle, dxfs);
			}
		}

		/// <summary>
		/// Example: LastRow 10, TotalsRowCount 1 and TotalsRowShown true make only row 10 a totals
		/// row, since row must exceed 9.
		/// </summary>
		private bool IsTotalsRow(int row)
		{
			return TotalsRowShown && row > LastRow - TotalsRowCount;
		}

		/// <summary>
		/// Example: FirstRow 2, HeaderRowCount 1 gives rows below 3; with HeaderRowCount 0 no row
		/// in the range qualifies.
		/// </summary>
		private bool IsHeaderRow(int row)
		{
			return row < FirstRow + HeaderRowCount;
		}

		/// <summary>
		/// Header and totals rows never get stripes. Edges mark the first and last data rows as top
		/// and bottom, and the start and end of the stripe as left and right.
		/// </summary>
		private bool IsFirstColumnStripe(int row, int col, TCustomTableStyleData tableStyle, ref ContextStrings edges)
		{
			if (IsHeaderRow(row) || IsTotalsRow(row)) return false;
			int firstSize, secondSize, position;
			GetColumnStripe(col, tableStyle, out firstSize, out secondSize, out position);
			edges = new ContextStrings(row == FirstRow + HeaderRowCount, position == 0, row == LastRow - VisibleTotalsRowCount, position == firstSize - 1);
			return position < firstSize;
		}

		private bool IsSecondColumnStripe(int row, int col, TCustomTableStyleData tableStyle, ref ContextStrings edges)
		{
			if (IsHeaderRow(row) || IsTotalsRow(row)) return false;
			int firstSize, secondSize, position;
			GetColumnStripe(col, tableStyle, out firstSize, out secondSize, out position);
			edges = new ContextStrings(row == FirstRow + HeaderRowCount, position == firstSize, row == LastRow - VisibleTotalsRowCount, position == firstSize + secondSize - 1);
			return position >= firstSize;
		}

		/// <summary>
		/// A stripe element that is missing counts as size 1, otherwise its
		/// yf4ee0e97f73e44d0a0546618f2c54625 value is the size.
		/// </summary>
		private void GetColumnStripe(int col, TCustomTableStyleData tableStyle, out int firstSize, out int secondSize, out int position)
		{
			StatementList firstStripe = tableStyle.TranslateFlag(TTableStyleType.FirstColumnStripe);
			StatementList secondStripe = tableStyle.TranslateFlag(TTableStyleType.SecondColumnStripe);
			firstSize = firstStripe == null ? 1 : firstStripe.yf4ee0e97f73e44d0a0546618f2c54625;
			secondSize = secondStripe == null ? 1 : secondStripe.yf4ee0e97f73e44d0a0546618f2c54625;
			// Example: FirstCol 3, sizes 1 and 2: column 3 has position 0 (first stripe), columns
			// 4 and 5 positions 1 and 2 (second stripe), and column 6 starts over at 0.
			position = (col - FirstCol) % (firstSize + secondSize);
		}

		private bool IsFirstRowStripe(int row, int col, TCustomTableStyleData tableStyle, ref ContextStrings edges)
		{
			if (IsHeaderRow(row) || IsTotalsRow(row)) return false;
			int firstSize, secondSize, position;
			GetRowStripe(row, tableStyle, out firstSize, out secondSize, out position);
			edges = new ContextStrings(position == 0, col == FirstCol, position == firstSize - 1, col == LastCol);
			return position < firstSize;
		}

		private bool IsSecondRowStripe(int row, int col, TCustomTableStyleData tableStyle, ref ContextStrings edges)
		{
			if (IsHeaderRow(row) || IsTotalsRow(row)) return false;
			int firstSize, secondSize, position;
			GetRowStripe(row, tableStyle, out firstSize, out secondSize, out position);
			edges = new ContextStrings(position == firstSize, col == FirstCol, position == firstSize + secondSize - 1, col == LastCol);
			return position >= firstSize;
		}

		private void GetRowStripe(int row, TCustomTableStyleData tableStyle, out int firstSize, out int secondSize, out int position)
		{
			StatementList firstStripe = tableStyle.TranslateFlag(TTableStyleType.FirstRowStripe);
			StatementList secondStripe = tableStyle.TranslateFlag(TTableStyleType.SecondRowStripe);
			firstSize = firstStripe == null ? 1 : firstStripe.yf4ee0e97f73e44d0a0546618f2c54625;
			secondSize = secondStripe == null ? 1 : secondStripe.yf4ee0e97f73e44d0a0546618f2c54625;
			// Counting starts at the first data row. Example: FirstRow 0, HeaderRowCount 1, sizes
			// 1 and 1: row 1 is first stripe, row 2 second, row 3 first again.
			position = (row - FirstRow - HeaderRowCount) % (firstSize + secondSize);
		}

		private void ApplyStyleElement(ContextStrings edges, TWorkbookGlobals workbook, TTableStyleType elementType, ref TFlxFormat result, TFlxFormat cellFormat, TCustomTableStyleData tableStyle, TDxfList dxfs)
		{
			StatementList element = tableStyle.TranslateFlag(elementType);
			// An element whose dxf index is negative or past the end of dxfs is skipped.
			if (element != null && element.m7870121b9e2c4a25a51bf34e0a81d2e8 >= 0 && element.m7870121b9e2c4a25a51bf34e0a81d2e8 < dxfs.h3afd4e0c73584368a0ef42f3ce351f21)
			{
				ApplyDxf(edges, workbook, ref result, cellFormat, dxfs[element.m7870121b9e2c4a25a51bf34e0a81d2e8]);
			}
		}

		/// <summary>
		/// Merges one dxf into result, but only where the cell's own format has nothing set: no
		/// fill pattern, no border on that side, the default font color, no underline. Bold, italic
		/// and strikeout are only ever added.
		/// </summary>
		private static void ApplyDxf(ContextStrings edges, TWorkbookGlobals workbook, ref TFlxFormat result, TFlxFormat cellFormat, TDxfRecord dxf)
		{
			// The fill is taken only when the dxf has a non-empty fill with a pattern and the cell
			// has no fill pattern.
			if (!dxf.JavaLegacy.IsEmpty && (int)dxf.MvvmCross.Pattern != 0 && cellFormat.FillPattern.Pattern == TFlxPatternStyle.None)
			{
				EnsureFormat(ref result, cellFormat);
				dxf.SkipValue(ref result.FillPattern);
			}

			// Sides that are not an edge of the element take the dxf's
			// z9e0ef76f1b394e92be3bacbf3ff4be67 (left, right) or qecc689640a834658bcb8a455243fa79a
			// (top, bottom) border when their flag is set; sides on an edge take the dxf's own
			// border for that side.
			if (dxf.CleanList != null && dxf.Widgets != null && (!dxf.CleanList.IsEmpty || dxf.q2f994d82bf364ffdbd08fac64517e05b != null))
			{
				EnsureFormat(ref result, cellFormat);
				if (dxf.q2f994d82bf364ffdbd08fac64517e05b.t6b6dc884287d4bec8821f7e86f9ca9a7)
				{
					if (!edges.jc39ea105af184b3ba7ff2316aa43b533)
					{
						ApplyBorder(ref cellFormat.Borders.Left, ref result.Borders.Left, dxf.q2f994d82bf364ffdbd08fac64517e05b.z9e0ef76f1b394e92be3bacbf3ff4be67);
					}
					if (!edges.w4221196e372c4b6db3b07e694a8d8d03)
					{
						ApplyBorder(ref cellFormat.Borders.Right, ref result.Borders.Right, dxf.q2f994d82bf364ffdbd08fac64517e05b.z9e0ef76f1b394e92be3bacbf3ff4be67);
					}
				}
				if (dxf.q2f994d82bf364ffdbd08fac64517e05b.pdf9b67d11c5f4c84876995b4bac54830)
				{
					if (!edges.yedc2661f2c984970892a4c3ad5402157)
					{
						ApplyBorder(ref cellFormat.Borders.Top, ref result.Borders.Top, dxf.q2f994d82bf364ffdbd08fac64517e05b.qecc689640a834658bcb8a455243fa79a);
					}
					if (!edges.j48de0b2ad35b4296bf475e30d8659a5d)
					{
						ApplyBorder(ref cellFormat.Borders.Bottom, ref result.Borders.Bottom, dxf.q2f994d82bf364ffdbd08fac64517e05b.qecc689640a834658bcb8a455243fa79a);
					}
				}

				if (edges.jc39ea105af184b3ba7ff2316aa43b533 && dxf.CleanList.Left)
				{
					ApplyBorder(ref cellFormat.Borders.Left, ref result.Borders.Left, dxf.Widgets.Left);
				}
				if (edges.yedc2661f2c984970892a4c3ad5402157 && dxf.CleanList.Top)
				{
					ApplyBorder(ref cellFormat.Borders.Top, ref result.Borders.Top, dxf.Widgets.Top);
				}
				if (edges.w4221196e372c4b6db3b07e694a8d8d03 && dxf.CleanList.Right)
				{
					ApplyBorder(ref cellFormat.Borders.Right, ref result.Borders.Right, dxf.Widgets.Right);
				}
				if (edges.j48de0b2ad35b4296bf475e30d8659a5d && dxf.CleanList.Bottom)
				{
					ApplyBorder(ref cellFormat.Borders.Bottom, ref result.Borders.Bottom, dxf.Widgets.Bottom);
				}
			}

			if (dxf.CacheMRUList != null && dxf.SizeOrders != null)
			{
				if (dxf.CacheMRUList.FormatJson())
				{
					// Italic and bold are added to result only when FormatJson is true and the dxf
					// font has them.
					if ((dxf.SizeOrders.Style & TFlxFontStyles.Italic) != 0)
					{
						EnsureFormat(ref result, cellFormat);
						result.Font.Style |= TFlxFontStyles.Italic;
					}
					if ((dxf.SizeOrders.Style & TFlxFontStyles.Bold) != 0)
					{
						EnsureFormat(ref result, cellFormat);
						result.Font.Style |= TFlxFontStyles.Bold;
					}
				}
				if (dxf.CacheMRUList.HasStyleStrikeout() && (dxf.SizeOrders.Style & TFlxFontStyles.StrikeOut) != 0)
				{
					EnsureFormat(ref result, cellFormat);
					result.Font.Style |= TFlxFontStyles.StrikeOut;
				}
				// The color is replaced only when the cell's font color equals the workbook's
				// default font color, so a color set on the cell wins.
				if (dxf.CacheMRUList.Color && IsDefaultFontColor(workbook, cellFormat.Font.Color))
				{
					EnsureFormat(ref result, cellFormat);
					result.Font.Color = dxf.SizeOrders.Color;
				}
				if (dxf.CacheMRUList.Underline && cellFormat.Font.Underline == TFlxUnderline.None)
				{
					EnsureFormat(ref result, cellFormat);
					result.Font.Underline = dxf.SizeOrders.Underline;
				}
			}
		}

		/// <summary>
		/// Clones cellFormat on the first change only, which keeps result null while nothing
		/// applies and lets GetFormat report no change.
		/// </summary>
		private static void EnsureFormat(ref TFlxFormat result, TFlxFormat cellFormat)
		{
			if (result == null)
			{
				result = (TFlxFormat)cellFormat.Clone();
			}
		}

		private static bool IsDefaultFontColor(TWorkbookGlobals workbook, TExcelColor color)
		{
			// The default font is the one used by the workbook's first cell format.
			int fontIndex = workbook.CellFormats[0].yc42126c9d1c94c3e96f2b151516f3df7;
			return workbook.FontList.BinaryOperator(fontIndex).z252ae034a2c14f21b5a3638563760ce9 == color;
		}

		/// <summary>
		/// Copies style and color only when the cell's own border on that side is None; cellBorder
		/// is only read.
		/// </summary>
		private static void ApplyBorder(ref TFlxOneBorder cellBorder, ref TFlxOneBorder resultBorder, TFlxOneBorder dxfBorder)
		{
			if (cellBorder.Style == TFlxBorderStyle.None)
			{
				resultBorder.Style = dxfBorder.Style;
				resultBorder.Color = dxfBorder.Color;
			}
		}

		/// <summary>
		/// Runs k98fc243687dd4b04995aa9d4bb222724 with both names on each column.
		/// </summary>
		public void ReplaceNames(string oldName, string newName)
		{
			for (int i = 0; i < Columns.d8b18d0872d944f88a7e2b7a60f5a2250; i++)
			{
				Columns[i].k98fc243687dd4b04995aa9d4bb222724(oldName, newName);
			}
		}

		/// <summary>
		/// Runs bd4351cd192d5458abf7c9e0d0251c557 on each column with the workbook and this table.
		/// </summary>
		public void FixColumns(ExcelFile xls)
		{
			for (int i = 0; i < Columns.d8b18d0872d944f88a7e2b7a60f5a2250; i++)
			{
				Columns[i].bd4351cd192d5458abf7c9e0d0251c557(xls, this);
			}
		}

		/// <summary>
		/// Starts empty; CopyColumnsFrom replaces the whole list and the definition methods fill it
		/// through the list's own method.
		/// </summary>
		internal DynamicUtils Columns = new DynamicUtils();

		/// <summary>
		/// Leaves every field at its default, so the dxf ids and ConnectionId are 0 until set.
		/// </summary>
		public TTable()
		{
		}

		#region Members used under their hash names
		// Each stands for the field or member named in its body (the xlsx table writer and the table list use these names).
		internal ref int d067438d507ee47f8815b0e84fd2dc06f => ref TableId;
		internal ref string icd02b5db973a459b81244fda820c5174 => ref TableComment;
		internal ref EnumMapper l21c7aab91a9b43dfab78bab0c4a707bd => ref QueryTablePart;
		internal ToDoUtterances de91839323dfc4879b3806d2836bf0672 => QueryTable;
		/// <summary>The name before a copy renamed the table (OldName), by which the table list maps an old name to the new one.</summary>
		internal string icbfe2571185943f28da0635ce4d24f15 => OldName;
		internal TTable mfb146edec7c84440a7047e7804885204(TCopyContext context, int rowOffset, int colOffset) { return CopyWithOffset(context, rowOffset, colOffset); }
		internal void o02bc3668739146f6a2473dd7610f86b8(TCopyContext context, int rowOffset, int colOffset, TXlsCellRange sourceRange, TTable source) { CopyColumnsFrom(context, rowOffset, colOffset, sourceRange, source); }
		internal void u68b12fc6e9a84bd6a135a7f7b7116cc1(TCopyContext context) { UpdateColumns(context); }
		internal void s827a85937a2b4cc1ad9f8671f70e620c(TXlsCellRange cellRange, int rowCount, int colCount, TCopyContext context, out bool deleted) { DeleteCells(cellRange, rowCount, colCount, context, out deleted); }
		internal void y621c8330336e46d28a2bbf35a47fe434(TXlsCellRange cellRange, int rowCount, int colCount, TCopyContext context) { InsertCells(cellRange, rowCount, colCount, context); }
		internal bool s7106d1845b8544c995601b8fe74bc4ce(TXlsCellRange range) { return IsInside(range); }
		internal void i499d2c34f04c4b84a95c6bd70e35d894(TNameUsageMap target) { ProcessColumns(target); }
		internal void k932a1ef6029c423ba934ab89b8d75d8f(string oldName, string newName) { ReplaceNames(oldName, newName); }
		/// <summary>
		/// These return references, so assigning through one changes the field of this table
		/// directly.
		/// </summary>
		internal ref int u268e09711a4c4180901fcb47de8bf904 => ref HeaderRowCount;
		internal ref bool s93cdd04762f049dc8ee5c931c25815a9 => ref InsertRow;
		internal ref bool y165c0fc0d652411ab02107742faa86a3 => ref InsertRowShift;
		internal ref int q346b7980025b46378beb70251754ef22 => ref TotalsRowCount;
		internal ref bool ddc3a7a9cff3840aca74524d0d690e242 => ref TotalsRowShown;
		internal ref bool u688885756ad44cc7b92102afd0bf5cf3 => ref Published;
		internal ref int y7c29a38204404222819471e0027e2f6f => ref HeaderRowDxfId;
		internal ref int bca2fdb9b940b4ec3b47cfb0f324768bc => ref DataDxfId;
		internal ref int n4e7bc41bdcd04b14acd38e5c29275a1e => ref TotalsRowDxfId;
		internal ref int fa569a4517b1b4f0a95683f09f41b7e30 => ref HeaderRowBorderDxfId;
		internal ref int n97a0c22b20424f0a9a7ea30141da5fcb => ref TableBorderDxfId;
		internal ref int bc8a549bbbf6342b898ddaffae1c7c15f => ref TotalsRowBorderDxfId;
		internal ref string l8b8c851fca2b46ecafe02ed594b5d8de => ref HeaderRowCellStyle;
		internal ref string za9b8e8228d1a4587ae3aa892116fad18 => ref DataCellStyle;
		internal ref string k9b2ba8b0b57f4872a356fcabc2fc9884 => ref TotalsRowCellStyle;
		internal ref int fdf5f7003d91b4942b59b082ffe15c410 => ref ConnectionId;
		internal ref TTableStyleOptions y3efce61421d84878828527feb3d35002 => ref StyleInfo;
		internal ref MessageOpcode m38dbbe21ea504bf1b1bbb9f6ee311281 => ref AutoFilter;
		internal ref Action3 u8f4d2fb6c7974dea86c3813ad1bc60cf => ref SortState;
		internal ref TKeptXmlElementList y8aee332e017944d287f331261466e51f => ref ExtList;
		internal ref DynamicUtils ya4447dc7252a49a0a3a22b9ef1773b79 => ref Columns;
		internal int i87656e7f41ea45f697e73736add7313c { get { return VisibleTotalsRowCount; } }
		internal TXlsCellRange h29b4afa446bc40ae982837d15df976d6() { return GetRange(); }
		internal TFlxFormat k1dee4f41b45440a895f8c931795cf43c(ExcelFile xls, int row, int col, TFlxFormat cellFormat, TWorkbookGlobals workbook) { return GetFormat(xls, row, col, cellFormat, workbook); }
		internal static void k92289364ffa94fd3b47518ec445a6be9(string name) { CheckTableName(name); }
		#endregion
	}
}

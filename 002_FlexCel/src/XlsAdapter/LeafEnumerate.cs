/*
 * Holds one worksheet table: its cell range, header and totals row counts, autofilter range, style
 * options and a list of column objects. ExecuteReader builds a table from a public
 * TTableDefinition and NilIsNull refreshes an existing one from it; both apply Dec to the range.
 * NestedPointers converts back to a TTableDefinition and applies Inc. Copying, and inserting or
 * removing rows and columns, go through i1a0daee23aef4eb5b2d0e617060a321c,
 * t954085931c744f4cafa087cebaf27e7e and l3ef852896d7941578c622bb47f08912a. These first move the
 * bounds and then let each column adjust itself. c88e28d50969448748604604e0483606f works out one
 * cell's table-style format by merging the style's elements over the cell's own format in a fixed
 * order.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;
using System.Diagnostics.CodeAnalysis;

#pragma warning disable 1591

namespace FlexCel.XlsAdapter
{
	internal class LeafEnumerate: SettingsObject
	{
		/// <summary>
		/// Column objects in left-to-right order. Myself is their count, and column index i is
		/// sheet column Reserved + i, which is how columns are inserted and removed below.
		/// </summary>
		internal TileEffect Schemas = new TileEffect();
		/// <summary>
		/// Table comment, exchanged with TTableDefinition.Comment.
		/// </summary>
		internal string ImportRole;
		/// <summary>
		/// Table name, taken from TTableDefinition.Name on load and returned as Name by
		/// NestedPointers.
		/// </summary>
		internal string MaxAuthAge;
		/// <summary>
		/// Second copy of the name, set together with MaxAuthAge on load and read again after
		/// TestWhereB when copying.
		/// </summary>
		internal string StateEdit;
		public string Reflect;
		internal CachedResponse DbPath;
		/// <summary>
		/// Header row count, 0 or 1 when loaded. IsHeaderRow treats this many rows from the top as
		/// header.
		/// </summary>
		internal int KnownOpCodes;
		internal bool LoggingName;
		internal bool IsCachePublic;
		/// <summary>
		/// Totals row count, 0 or 1 when loaded. It only takes effect while CreatedMocks is true
		/// (see Optimization and IsTotalRow).
		/// </summary>
		internal int ThisName;
		internal bool CreatedMocks;
		internal bool ReferenceId;
		/// <summary>
		/// This field and the five after it are -1 for a table built by ExecuteReader, and are
		/// remapped through EnsureIndex when the table is copied.
		/// </summary>
		internal int FactDiscoverer;
		internal int CurrentValue;
		internal int Rectyp;
		internal int SessionId;
		internal int ProxyDefault;
		internal int Alteration;
		internal string Utf8NoPreamble;
		internal string Improvements;
		internal string ConstantPtr;
		internal int Resource1;
		internal UsingNamespace XmlObject;
		/// <summary>
		/// Style options. The styling methods dereference this without a null check, so a table
		/// being styled needs one.
		/// </summary>
		internal Wireup AstNamespaces;
		/// <summary>
		/// Autofilter data. NestedPointers reports an autofilter only when this and its
		/// AllowedSchemes range are both non-null.
		/// </summary>
		internal CronTrigger UsingCounts;
		internal TChartFontIndexRecord AadInstance;
		internal CV_Line_Flags LastResponse;
		/// <summary>
		/// Workbook GUID: the workbookGuid argument on load, and
		/// eventHandler.InvertColors.UIntLogTable when copied.
		/// </summary>
		internal Guid Connected;

		/// <summary>
		///  In cell ranges the top is always the header, including tables without header.
		/// </summary>
		internal void GetSPPRounds(TXlsCellRange range)
		{
			// The four bound fields hold top, left, bottom and right. SetRowCells rebuilds the
			// same range from them.
			IsConverting = range.Top;
			Reserved = range.Left;
			MethodSymbols = range.Bottom;
			GrowLimit = range.Right;
		}

		/// <summary>
		/// Builds a fresh range on each call, so callers can change it without moving the table.
		/// </summary>
		internal TXlsCellRange SetRowCells()
		{
			return new TXlsCellRange(IsConverting, Reserved, MethodSymbols, GrowLimit);
		}

		internal void BuildQuery(QValueList hValues)
		{
			Schemas.q81b2cd1e89434550966a990031cb792b(hValues);
		}

		/// <summary>
		/// Totals rows actually in effect: ThisName when CreatedMocks is set, otherwise 0. A stored
		/// count therefore does not shift the bottom-edge tests while the totals row is off.
		/// </summary>
		internal int Optimization
		{
			get
			{
				if (!CreatedMocks) return 0;
				return ThisName;
			}
		}

		/// <summary>
		/// Identifier taken from resultString on load and from helper.NoTasksPrompt() when copied.
		/// </summary>
		internal int FooBar;


		/// <summary>
		/// Returns a copy displaced by touchThreshold rows and rowsToDelete columns. Nested objects
		/// are duplicated or adjusted, and indexes are remapped for the destination eventHandler.
		/// The column list is rebuilt separately by v431488e6b4c8489081224a4b965af76d.
		/// </summary>
		public LeafEnumerate i1a0daee23aef4eb5b2d0e617060a321c(FakePolicy3 eventHandler, int touchThreshold, int rowsToDelete)
		{
			var helper = eventHandler.FastDecode.Servers;
			// The base class creates the instance; the assignments below replace the values that
			// differ in the copy.
			LeafEnumerate table = (LeafEnumerate)base.WrappingSearch();
			table.XmlObject = UsingNamespace.TryReadLast(XmlObject);

			if (AstNamespaces != null) table.AstNamespaces = AstNamespaces.GetLong();
			if (UsingCounts != null) table.UsingCounts = UsingCounts.TestSlaveOk(touchThreshold, rowsToDelete);
			if (AadInstance != null) table.AadInstance = AadInstance.TypeMatches();
			if (LastResponse != null) table.LastResponse = LastResponse.IsOverridden();

			// Each index is translated into the destination's numbering. Tables from ExecuteReader
			// hold -1 here.
			table.FactDiscoverer = eventHandler.EnsureIndex(FactDiscoverer);
			table.CurrentValue = eventHandler.EnsureIndex(CurrentValue);
			table.Rectyp = eventHandler.EnsureIndex(Rectyp);
			table.SessionId = eventHandler.EnsureIndex(SessionId);
			table.ProxyDefault = eventHandler.EnsureIndex(ProxyDefault);
			table.Alteration = eventHandler.EnsureIndex(Alteration);

			table.Reserved += rowsToDelete;  //Left and Right are columns
			table.GrowLimit += rowsToDelete;

			// Example: rows 5-9, columns 2-4 copied with touchThreshold 10 and rowsToDelete 3 end
			// up at rows 15-19, columns 5-7.
			table.IsConverting += touchThreshold;
			table.MethodSymbols += touchThreshold;

			table.Connected = eventHandler.InvertColors.UIntLogTable;

			// Reflect keeps the name from before TestWhereB and StateEdit the name after it, so
			// both are kept if that call changes MaxAuthAge.
			table.Reflect = table.MaxAuthAge;
			helper.TestWhereB(table, eventHandler.FastDecode.NewLineType.GetTextArea);
			table.StateEdit = table.MaxAuthAge;
			table.FooBar = helper.NoTasksPrompt();

			return table;
		}

		/// <summary>
		/// Replaces the column list with displaced copies of original's columns, using the same
		/// offsets and parent range.
		/// </summary>
		public void v431488e6b4c8489081224a4b965af76d(FakePolicy3 eventHandler, int touchThreshold, int rowsToDelete, TXlsCellRange parentCells, LeafEnumerate original)
		{
			Schemas = new TileEffect();
			for (int i = 0; i < original.Schemas.Myself; i++)
			{
				Schemas.q81b2cd1e89434550966a990031cb792b(original.Schemas[i].HandleContains(eventHandler, touchThreshold, rowsToDelete, parentCells, true));
			}
		}

		public void q23a0cd8be7b44962bb753133d4b651db(FakePolicy3 eventHandler)
		{
			for (int i = 0; i < Schemas.Myself; i++)
			{
				Schemas[i].EmitMoveNext(eventHandler);
			}
		}


		/// <summary>
		/// If the whole table lies inside range, handled becomes true and nothing is changed here.
		/// Otherwise the bounds are shrunk by calling l3ef852896d7941578c622bb47f08912a with the
		/// negated counts, and handled is false.
		/// </summary>
		public void t954085931c744f4cafa087cebaf27e7e(TXlsCellRange range, int fromFirst, int fromLast, FakePolicy3 eventHandler, out bool handled)
		{

			if (IsConverting >= range.Top && MethodSymbols <= range.Bottom && Reserved >= range.Left && GrowLimit <= range.Right) //Table fully inside the range being updated or deleted.
			{
				handled = true;
				return;
			}

			// checked makes the negation throw OverflowException instead of wrapping if a count is
			// int.MinValue.
			checked
			{
				l3ef852896d7941578c622bb47f08912a(range, -fromFirst, -fromLast, eventHandler);
			}
			handled = false;

		}


		/// <summary>
		/// Moves or resizes the table for countY rows and countX columns at range.
		/// ListItemFields.EvalTop recomputes the bounds and the autofilter range, the column list
		/// is resized to the new width, and then every column adjusts itself.
		/// </summary>
		public void l3ef852896d7941578c622bb47f08912a(TXlsCellRange range, int countY, int countX, FakePolicy3 eventHandler)
		{
			var newRange = SetRowCells();
			ListItemFields.EvalTop(newRange, range, countY, countX, 0);
			// Bounds are written back before the resize, so Reserved below is already the new left
			// edge.
			GetSPPRounds(newRange);


			if (UsingCounts != null) ListItemFields.EvalTop(UsingCounts.AllowedSchemes, range, countY, countX, 0);

			if (newRange.ColCount < Schemas.Myself) //Remove columns
			{
				// first is range.Left's offset inside the table. Example: Reserved 2, range.Left 4
				// and a width going from 5 to 3 pass offset 2 and count 2.
				var first = range.Left - Reserved;
				Schemas.n72dbb475686f47aa8426a4d903d25362(first, Schemas.Myself - newRange.ColCount);
			}

			else if (newRange.ColCount > Schemas.Myself) //Add Columns
			{
				//We will add columns with new names:
				var first = range.Left - Reserved;
				// nameIter starts from a value given by the column list and grows once per added
				// column, so each new column gets its own name and Ldnull.
				var nameIter = Schemas.eecf361a033b64d4bbba9335a2dc31761();
				while (Schemas.Myself < newRange.ColCount)
				{
					// Clones the column just left of the insertion point, with no offset and an
					// empty parent range. With Reserved 2 and range.Left 4, the first template is
					// index 1 and the insert goes to 2. Each later template is the column added
					// just before it.
					var newCol = Schemas[first - 1].HandleContains(eventHandler, 0, 0, new TXlsCellRange(0, 0, -1, -1), false);
					newCol.NullLiteral = Schemas.ecb491b03f3f443088e1fbe2314b1796b(nameIter);
					newCol.Ldnull = nameIter;
					nameIter++;

					Schemas.d0c9c077728d3435fbab3b883dda5a69d(first, newCol);
					first++;
				}
			}

			// Runs after the resize, so inserted columns are adjusted too.
			for (int i = 0; i < Schemas.Myself; i++)
			{
				Schemas[i].TDivEx(range, countY, countX, eventHandler);
			}
		}


		/// <summary>
		/// True when the table lies entirely within searchRange, edges included.
		/// t954085931c744f4cafa087cebaf27e7e uses the same test.
		/// </summary>
		public bool bc4a158c0548d431e97abb5c6a801820b(TXlsCellRange searchRange)
		{
			return IsConverting >= searchRange.Top
					&& MethodSymbols <= searchRange.Bottom
					&& Reserved >= searchRange.Left
					&& GrowLimit <= searchRange.Right;
		}

		public void nb2f0b5e401e04c2890a6e067111bb730(DynamicSchema msgList)
		{
			for (int i = 0; i < Schemas.Myself; i++)
			{
				Schemas[i].FindMethod(msgList);
			}
		}

		/// <summary>
		/// HasHeaderRow and HasTotalsRow come from the counts being positive, so the totals flag
		/// follows ThisName rather than CreatedMocks. Column formulas are produced only when
		/// areaName is given.
		/// </summary>
		public TTableDefinition NestedPointers(ULongConstant areaName)
		{
			TTableDefinition ret = new TTableDefinition();

			ret.Name = MaxAuthAge;
			// Inc mirrors the Dec applied in ExecuteReader and NilIsNull.
			ret.Range = SetRowCells().Inc();
			ret.Comment = ImportRole;

			if (AstNamespaces != null) ret.Style = AstNamespaces.ReadProperty();
			ret.HasHeaderRow = KnownOpCodes > 0;
			ret.HasTotalsRow = ThisName > 0;
			ret.HasAutofilter = UsingCounts != null && UsingCounts.AllowedSchemes != null;

			for (int i = 0; i < Schemas.Myself; i++)
			{
				ret.AddColumn(
					new TTableColumnDefinition(
					Schemas[i].NullLiteral,
					Schemas[i].Ldnull,
					ToFormula(Schemas[i].RelocCrc, areaName),
					ToFormula(Schemas[i].MinCharacters, areaName),
					Schemas[i].NumberOfJobs,
					Schemas[i].WritesQueue,
					Schemas[i].OctalInteger,
#pragma warning disable 618
					ToRowFunction(Schemas[i].AllowNull),
#pragma warning restore 618
					Schemas[i].Subscribers)
					);
			}
			return ret;
		}

		/// <summary>
		/// Maps each internal totals value one to one onto TTotalsRowFunction. Any other value
		/// throws ArgumentOutOfRangeException naming the parameter.
		/// </summary>
		private TTotalsRowFunction ToRowFunction(ThemeManager totalsRowFunction)
		{
			switch (totalsRowFunction)
			{
				case ThemeManager.Sha1Secret:
					return TTotalsRowFunction.None;

				case ThemeManager.DestroyEvent:
					return TTotalsRowFunction.Sum;

				case ThemeManager.GoogleClient:
					return TTotalsRowFunction.Min;

				case ThemeManager.Configurators:
					return TTotalsRowFunction.Max;

				case ThemeManager.YuiLoaderHttp:
					return TTotalsRowFunction.Average;

				case ThemeManager.Datetime:
					return TTotalsRowFunction.Count;

				case ThemeManager.TheSource:
					return TTotalsRowFunction.CountNums;

				case ThemeManager.FnDo19:
					return TTotalsRowFunction.StdDev;

				case ThemeManager.OnSuccess:
					return TTotalsRowFunction.Variance;

				case ThemeManager.Setters:
					return TTotalsRowFunction.Custom;

				default:
					throw new ArgumentOutOfRangeException(@"totalsRowFunction", totalsRowFunction, null);
			}
		}

		private TTableFormula? ToFormula(ProactiveData formula, ULongConstant areaName)
		{
			// Without a formula or an areaName the column gets no formula in the definition.
			if (formula == null || areaName == null) return null;
			return new TTableFormula(formula.CreateVDirApp(areaName), formula.Convention);
		}

		/// <summary>
		/// Validates the name, then copies bounds, comment, style and the header and totals counts.
		/// When there is a totals row, the autofilter range leaves out the last row: rows 5-10 give
		/// an autofilter over rows 5-9. All index fields start at -1.
		/// </summary>
		public static LeafEnumerate ExecuteReader(ExcelFile xls, TTableDefinition table, int resultString, Guid workbookGuid, ChildPrivate Structure)
		{
			wd23e47a905b54cce829c4bdcd60327c5(table.Name);
			TXlsCellRange range = table.Range.Dec();

			var ret = new LeafEnumerate();
			ret.MaxAuthAge = ret.StateEdit = table.Name;
			ret.GetSPPRounds(range);
			ret.FooBar = resultString;
			ret.Connected = workbookGuid;
			ret.ImportRole = table.Comment;
			ret.AstNamespaces = Wireup.xee2e80fb874f4ff4ade97027410ded2e(table.Style);
			ret.KnownOpCodes = table.HasHeaderRow ? 1 : 0;
			ret.ThisName = table.HasTotalsRow ? 1 : 0;
			// A loaded totals row is always active, so CreatedMocks matches ThisName here.
			ret.CreatedMocks = table.HasTotalsRow;

			if (table.HasAutofilter)
			{
				ret.UsingCounts = new CronTrigger();
				ret.UsingCounts.AllowedSchemes = table.HasTotalsRow ? new TXlsCellRange(range.Top, range.Left, range.Bottom - 1, range.Right) : (TXlsCellRange)range.Clone();
			}

			ret.Resource1 = -1;
			ret.CurrentValue = -1;
			ret.SessionId = -1;
			ret.FactDiscoverer = -1;
			ret.ProxyDefault = -1;
			ret.Alteration = -1;
			ret.Rectyp = -1;

			// Called last, so the column list is loaded with the table's bounds and flags already
			// set.
			ret.Schemas.ReloadLoaded(xls, ret, table, Structure, true);

			return ret;
		}

		public static void wd23e47a905b54cce829c4bdcd60327c5(string tableName)
		{
			bool isReserved;
			// The non-short-circuit | evaluates both sides. TableNameInvalid is thrown when the
			// name fails validation or is reserved.
			if (!TXlsNamedRange.IsValidRangeName(tableName, out isReserved) | isReserved)
			{
				XlsMessages.ThrowException(XlsErr.TableNameInvalid, tableName);
			}
		}

		/// <summary>
		/// Refreshes in place. Unlike ExecuteReader it keeps the name, identifiers and index
		/// fields, and it clears UsingCounts first so an autofilter dropped from the definition is
		/// removed.
		/// </summary>
		public void NilIsNull(ExcelFile xls, TTableDefinition table, ChildPrivate Structure)
		{
			TXlsCellRange range = table.Range.Dec();
			GetSPPRounds(range);
			ImportRole = table.Comment;
			AstNamespaces = Wireup.xee2e80fb874f4ff4ade97027410ded2e(table.Style);
			KnownOpCodes = table.HasHeaderRow ? 1 : 0;
			ThisName = table.HasTotalsRow ? 1 : 0;
			CreatedMocks = table.HasTotalsRow;
			UsingCounts = null;

			if (table.HasAutofilter)
			{
				UsingCounts = new CronTrigger();
				UsingCounts.AllowedSchemes = table.HasTotalsRow ? new TXlsCellRange(range.Top, range.Left, range.Bottom - 1, range.Right) : (TXlsCellRange)range.Clone();
			}

			Schemas.ReloadLoaded(xls, this, table, Structure, true);
		}



		/// <summary>
		/// Returns null when the style named by AstNamespaces.LastTag cannot be found or no element
		/// changes the cell. The name is tried first in Fg.FAILED with Fg.Value4 as format list,
		/// then through GraphQuery, which supplies both the style and its own format list.
		/// </summary>
		internal TFlxFormat c88e28d50969448748604604e0483606f(ExcelFile xls, int row, int col, TFlxFormat destStyle, TCustomTableStyleData Fg)
		{
			DocFileBuilder preferedStyle = null;
			ExecutionState StyleXFs = Fg.Value4;
			if (AstNamespaces.LastTag != null && !Fg.FAILED.FormatCommas(AstNamespaces.LastTag, out preferedStyle))
			{
				if (!GraphQuery.c45eb05739ca345ad8f5708f03180321a(AstNamespaces.LastTag, out preferedStyle, out StyleXFs))
				{
					preferedStyle = null;
				}
			}


			// Stays null until an element contributes, because EnsureCopy clones destStyle only on
			// first change.
			TFlxFormat ret = null;

			if (preferedStyle != null)
			{
				ApplyTableStyle(Fg, row, col, ref ret, destStyle, preferedStyle, StyleXFs);

			}

			return ret;
		}


		/// <summary>
		/// Fill and border decisions test destStyle, not the accumulated ret, so an element applied
		/// later overwrites what an earlier one set; font style bits only accumulate. The order
		/// therefore gives precedence: whole table, stripes, first and last columns, header and
		/// totals rows, then their corner cells.
		/// </summary>
		private void ApplyTableStyle(TCustomTableStyleData Fg, int row, int col, ref TFlxFormat ret, TFlxFormat destStyle, DocFileBuilder preferedStyle, ExecutionState StyleXFs)
		{
			//We always have to check plain style, as it gets sometimes overriten
			var inf = new ContextStrings(row == IsConverting, col == Reserved, row == MethodSymbols, col == GrowLimit);
			// The four flags mark the cell on the element's top, left, bottom and right edge. Each
			// element below recomputes them for its own extent.
			ApplyElementStyle(inf, Fg, TTableStyleType.WholeTable, ref ret, destStyle, preferedStyle, StyleXFs);


			// Column stripes need DocsList and row stripes need EndColumnKey. The stripe tests
			// also reset inf to the stripe's edges.
			if (AstNamespaces.DocsList && InFirstColumnStripe(row, col, preferedStyle, ref inf))
			{
				ApplyElementStyle(inf, Fg, TTableStyleType.FirstColumnStripe, ref ret, destStyle, preferedStyle, StyleXFs);
			}

			if (AstNamespaces.DocsList && InSecondColumnStripe(row, col, preferedStyle, ref inf))
			{
				ApplyElementStyle(inf, Fg, TTableStyleType.SecondColumnStripe, ref ret, destStyle, preferedStyle, StyleXFs);
			}

			if (AstNamespaces.EndColumnKey && InFirstRowStripe(row, col, preferedStyle, ref inf))
			{
				ApplyElementStyle(inf, Fg, TTableStyleType.FirstRowStripe, ref ret, destStyle, preferedStyle, StyleXFs);
			}

			if (AstNamespaces.EndColumnKey && InSecondRowStripe(row, col, preferedStyle, ref inf))
			{
				ApplyElementStyle(inf, Fg, TTableStyleType.SecondRowStripe, ref ret, destStyle, preferedStyle, StyleXFs);
			}

			if (AstNamespaces.CausedByTag && col == GrowLimit)
			{
				// The last column is a one-column element, so its left and right flags are both
				// true; the same holds for the first column below.
				inf = new ContextStrings(row == IsConverting, col == GrowLimit, row == MethodSymbols, col == GrowLimit);
				ApplyElementStyle(inf, Fg, TTableStyleType.LastColumn, ref ret, destStyle, preferedStyle, StyleXFs);
			}

			if (AstNamespaces.DebitedAmount && col == Reserved)
			{
				inf = new ContextStrings(row == IsConverting, col == Reserved, row == MethodSymbols, col == Reserved);
				ApplyElementStyle(inf, Fg, TTableStyleType.FirstColumn, ref ret, destStyle, preferedStyle, StyleXFs);
			}

			if (IsHeaderRow(row))
			{
				// Header edges run from IsConverting to IsConverting + KnownOpCodes - 1; with one
				// header row both flags are true.
				inf = new ContextStrings(row == IsConverting, col == Reserved, row == IsConverting + KnownOpCodes - 1, col == GrowLimit);
				ApplyElementStyle(inf, Fg, TTableStyleType.HeaderRow, ref ret, destStyle, preferedStyle, StyleXFs);
			}

			if (IsTotalRow(row))
			{
				// Totals edges run from MethodSymbols - Optimization + 1 to MethodSymbols.
				inf = new ContextStrings(row == MethodSymbols, col == Reserved, row == MethodSymbols - Optimization + 1, col == GrowLimit);
				ApplyElementStyle(inf, Fg, TTableStyleType.TotalRow, ref ret, destStyle, preferedStyle, StyleXFs);
			}

			if (IsHeaderRow(row) && col == Reserved && AstNamespaces.DebitedAmount)
			{
				inf = new ContextStrings(row == IsConverting, col == Reserved, row == IsConverting + KnownOpCodes - 1, col == Reserved);
				ApplyElementStyle(inf, Fg, TTableStyleType.FirstHeaderCell, ref ret, destStyle, preferedStyle, StyleXFs);
			}

			if (IsHeaderRow(row) && col == GrowLimit && AstNamespaces.CausedByTag)
			{
				inf = new ContextStrings(row == IsConverting, col == GrowLimit, row == IsConverting + KnownOpCodes - 1, col == GrowLimit);
				ApplyElementStyle(inf, Fg, TTableStyleType.LastHeaderCell, ref ret, destStyle, preferedStyle, StyleXFs);
			}

			if (IsTotalRow(row) && col == Reserved && AstNamespaces.DebitedAmount)
			{
				inf = new ContextStrings(row == MethodSymbols, col == Reserved, row == MethodSymbols - Optimization + 1, col == Reserved);
				ApplyElementStyle(inf, Fg, TTableStyleType.FirstTotalCell, ref ret, destStyle, preferedStyle, StyleXFs);
			}

			if (IsTotalRow(row) && col == GrowLimit && AstNamespaces.CausedByTag)
			{
				inf = new ContextStrings(row == MethodSymbols, col == GrowLimit, row == MethodSymbols - Optimization + 1, col == GrowLimit);
				ApplyElementStyle(inf, Fg, TTableStyleType.LastTotalCell, ref ret, destStyle, preferedStyle, StyleXFs);
			}
		}

		private bool IsTotalRow(int r)
		{
			// With ThisName 1 and MethodSymbols 20 only row 20 qualifies. With CreatedMocks false
			// no row does.
			return CreatedMocks && r > MethodSymbols - ThisName;
		}

		private bool IsHeaderRow(int r)
		{
			// Only an upper bound is checked. With KnownOpCodes 0 no row at or after IsConverting
			// counts.
			return r < IsConverting + KnownOpCodes;
		}

		private bool InFirstColumnStripe(int row, int col, DocFileBuilder preferedStyle, ref ContextStrings inf)
		{
			// Only data rows are striped. Header and totals rows never get column or row stripes.
			if (IsHeaderRow(row) || IsTotalRow(row))
			{
				return false;
			}

			int scale;
			int shift;
			int stripeIndex;
			GetColumnStripe(col, preferedStyle, out scale, out shift, out stripeIndex);

			// Left and right flags mark the stripe's first and last column in the cycle.
			inf = new ContextStrings(row == IsConverting + KnownOpCodes - 1, stripeIndex == 0, row == MethodSymbols - Optimization + 1, stripeIndex == scale - 1);

			return stripeIndex < scale;
		}

		private bool InSecondColumnStripe(int row, int col, DocFileBuilder preferedStyle, ref ContextStrings inf)
		{
			if (IsHeaderRow(row) || IsTotalRow(row))
			{
				return false;
			}

			int scale;
			int shift;
			int stripeIndex;
			GetColumnStripe(col, preferedStyle, out scale, out shift, out stripeIndex);

			inf = new ContextStrings(row == IsConverting + KnownOpCodes - 1, stripeIndex == scale, row == MethodSymbols - Optimization + 1, stripeIndex == scale + shift - 1);

			return stripeIndex >= scale;
		}

		/// <summary>
		/// Widths come from the first and second stripe elements, defaulting to 1 when absent.
		/// emptySpaceIndex is the position within one cycle, counted from the left edge. With
		/// widths 2 and 1, columns Reserved+0 to +5 give 0,1,2,0,1,2. Indexes 0-1 are then the
		/// first stripe and 2 the second.
		/// </summary>
		private void GetColumnStripe(int col, DocFileBuilder preferedStyle, out int scale, out int shift, out int emptySpaceIndex)
		{
			var firstColStripe = preferedStyle.TestDayOfWeek(TTableStyleType.FirstColumnStripe);
			var secondColStripe = preferedStyle.TestDayOfWeek(TTableStyleType.SecondColumnStripe);
			scale = firstColStripe == null ? 1 : firstColStripe.GenericExecute;
			shift = secondColStripe == null ? 1 : secondColStripe.GenericExecute;
			emptySpaceIndex = (col - Reserved) % (scale + shift);
		}

		private bool InFirstRowStripe(int row, int col, DocFileBuilder preferedStyle, ref ContextStrings inf)
		{
			if (IsHeaderRow(row) || IsTotalRow(row))
			{
				return false;
			}

			int scale;
			int shift;
			int stripeIndex;
			GetRowStripe(row, preferedStyle, out scale, out shift, out stripeIndex);

			inf = new ContextStrings(stripeIndex == 0, col == Reserved, stripeIndex == scale - 1, col == GrowLimit);

			return stripeIndex < scale;
		}

		private bool InSecondRowStripe(int row, int col, DocFileBuilder preferedStyle, ref ContextStrings inf)
		{
			if (IsHeaderRow(row) || IsTotalRow(row))
			{
				return false;
			}

			int scale;
			int shift;
			int stripeIndex;
			GetRowStripe(row, preferedStyle, out scale, out shift, out stripeIndex);

			inf = new ContextStrings(stripeIndex == scale, col == Reserved, stripeIndex == scale + shift - 1, col == GrowLimit);

			return stripeIndex >= scale;
		}

		private void GetRowStripe(int row, DocFileBuilder preferedStyle, out int scale, out int shift, out int emptySpaceIndex)
		{
			var firstRowStripe = preferedStyle.TestDayOfWeek(TTableStyleType.FirstRowStripe);
			var secondRowStripe = preferedStyle.TestDayOfWeek(TTableStyleType.SecondRowStripe);
			scale = firstRowStripe == null ? 1 : firstRowStripe.GenericExecute;
			shift = secondRowStripe == null ? 1 : secondRowStripe.GenericExecute;
			// Like GetColumnStripe, but counted from the first row below the header, which gets
			// index 0.
			emptySpaceIndex = (row - IsConverting - KnownOpCodes) % (scale + shift);
		}

		private void ApplyElementStyle(ContextStrings context, TCustomTableStyleData Fg, TTableStyleType styleType, ref TFlxFormat ret, TFlxFormat destStyle, DocFileBuilder preferedStyle, ExecutionState StyleXFs)
		{
			var elementStyle = preferedStyle.TestDayOfWeek(styleType);
			// Elements the style does not define are skipped, as are elements whose FlushLocker
			// index falls outside StyleXFs.
			if (elementStyle == null) return;

			if(elementStyle.FlushLocker >= 0 && elementStyle.FlushLocker < StyleXFs.LoadedSchemas)
			MergeElementFormat(context, Fg, ref ret, destStyle, StyleXFs[elementStyle.FlushLocker]);
		}

		private static void MergeElementFormat(ContextStrings context, TCustomTableStyleData Fg, ref TFlxFormat ret, TFlxFormat destStyle, HtmlHelpers stXF)
		{
			// Fill applies only when the element has one and the cell's own pattern is None.
			if (!stXF.SegmentChunks.IsEmpty && stXF.CLSCompliant.Pattern != TFlxPatternStyle.None && destStyle.FillPattern.Pattern == TFlxPatternStyle.None)
			{
				EnsureCopy(ref ret, destStyle);
				stXF.OnPostHalt(ref ret.FillPattern);
			}

			if (stXF.PrefixElement != null && stXF.CallNum != null && !stXF.PrefixElement.IsEmpty)
			{
				EnsureCopy(ref ret, destStyle);

				// For cells away from an edge, the element's vertical (ViewEngineHost) or
				// horizontal (SearchTextBox) border is used. Cells on an edge get the matching
				// CallNum side.
				if (stXF.SetOnly.HideBySig)
				{
					if (!context.LPTStr) MergeBorder(ref destStyle.Borders.Left, ref ret.Borders.Left, stXF.SetOnly.ViewEngineHost);
					if (!context.SpokenName) MergeBorder(ref destStyle.Borders.Right, ref ret.Borders.Right, stXF.SetOnly.ViewEngineHost);
				}

				if (stXF.SetOnly.SegmentLength)
				{
					if (!context.VimBufferRaw) MergeBorder(ref destStyle.Borders.Top, ref ret.Borders.Top, stXF.SetOnly.SearchTextBox);
					if (!context.StateMouseOver) MergeBorder(ref destStyle.Borders.Bottom, ref ret.Borders.Bottom, stXF.SetOnly.SearchTextBox);
				}

				if (context.LPTStr && stXF.PrefixElement.Left) MergeBorder(ref destStyle.Borders.Left, ref ret.Borders.Left, stXF.CallNum.Left);
				if (context.VimBufferRaw && stXF.PrefixElement.Top) MergeBorder(ref destStyle.Borders.Top, ref ret.Borders.Top, stXF.CallNum.Top);
				if (context.SpokenName && stXF.PrefixElement.Right) MergeBorder(ref destStyle.Borders.Right, ref ret.Borders.Right, stXF.CallNum.Right);
				if (context.StateMouseOver && stXF.PrefixElement.Bottom) MergeBorder(ref destStyle.Borders.Bottom, ref ret.Borders.Bottom, stXF.CallNum.Bottom);
			}

			if (stXF.PreActions != null && stXF.DataFromFake2 != null)
			{
				// Italic, bold and strikeout are only added, never cleared.
				if (stXF.PreActions.ResolveAlias())
				{
					if ((stXF.DataFromFake2.Style & TFlxFontStyles.Italic) != 0)
					{
						EnsureCopy(ref ret, destStyle);
						ret.Font.Style = ret.Font.Style | TFlxFontStyles.Italic;
					}
					if ((stXF.DataFromFake2.Style & TFlxFontStyles.Bold) != 0)
					{
						EnsureCopy(ref ret, destStyle);
						ret.Font.Style = ret.Font.Style | TFlxFontStyles.Bold;
					}
				}

				if (stXF.PreActions.HasStyleStrikeout() && (stXF.DataFromFake2.Style & TFlxFontStyles.StrikeOut) != 0)
				{
					EnsureCopy(ref ret, destStyle);
					ret.Font.Style = ret.Font.Style | TFlxFontStyles.StrikeOut;
				}

				// Color applies only while the cell uses the default font color, and underline
				// only when the cell has none.
				if (stXF.PreActions.Color && IsDefaultFontColor(Fg, destStyle.Font.Color))
				{
					EnsureCopy(ref ret, destStyle);
					ret.Font.Color = stXF.DataFromFake2.Color;
				}

				if (stXF.PreActions.Underline && destStyle.Font.Underline == TFlxUnderline.None)
				{
					EnsureCopy(ref ret, destStyle);
					ret.Font.Underline = stXF.DataFromFake2.Underline;
				}
			}
		}

		private static void EnsureCopy(ref TFlxFormat r, TFlxFormat destStyle)
		{
			// destStyle itself is never modified; the first change works on a clone.
			if (r == null) r = (TFlxFormat)destStyle.Clone();
		}

		private static bool IsDefaultFontColor(TCustomTableStyleData fg, TExcelColor color)
		{
			// Compares color with the font color of the format found through the first NewToken
			// entry's Symbols.
			var xfID = fg.NewToken[0].Symbols;
			return fg.Counter7.EnsureDateTime(xfID).ShowEmailIndex == color;
		}

		private static void MergeBorder(ref TFlxOneBorder baseBorder, ref TFlxOneBorder ret, TFlxOneBorder borderStyle)
		{
			// The cell's own border wins: the table style fills a side only while the cell's
			// border there is None.
			if (baseBorder.Style == TFlxBorderStyle.None)
			{
				ret.Style = borderStyle.Style;
				ret.Color = borderStyle.Color;
			}
		}

		public void p317519075eff43c39eedccf4bc4d0b01(string columnName, string newName)
		{
			// Passes the old and new name to every column.
			for (int i = 0; i < Schemas.Myself; i++)
			{
				Schemas[i].InvokeCallback(columnName, newName);
			}
		}

		public void CheckReply(ExcelFile xls)
		{
			// Gives every column the workbook and this table.
			for (int i = 0; i < Schemas.Myself; i++)
			{
				Schemas[i].AsReadOnly(xls, this);
			}
		}
	}
}

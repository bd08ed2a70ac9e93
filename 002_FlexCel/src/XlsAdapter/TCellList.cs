/*
 * Stores a sheet's cells as a list of TCellRow rows, each holding an optional row record
 * (BusyWorkers) and its cell entries in column order, which CreateMessage finds or places. Values
 * enter through GetRepository and IntBasic, or through EmitLong, which appends entries or can pass
 * them to a TVirtualCellReader instead. Values leave through the read and evaluation methods,
 * which first check the evaluation state's two caches when it has events. Autofit, range copy,
 * array and table formulas, row options, range sums and the writers that compute the used range
 * and emit rows in 32-row chunks all walk the same rows. Every row shares the one formula chain in
 * HandlePackage, and many methods need a row record, so they call BuildInQuery first or test
 * SetCapacity.
 */
namespace FlexCel.XlsAdapter
{
	#region Using directives

	using System;
	using System.Collections.Generic;
	using System.Globalization;

	using FlexCel.Core;
	
	#endregion

	/// <summary>
	/// Row storage (SetKeywordRole, the row count and SomeSubValue) comes from the _Child base.
	/// AddKeywords below makes every new row a TCellRow tied to HandlePackage, and the cast in
	/// ToBigInt relies on that.
	/// </summary>
	[Alias("Object", "TCellValue")]
	internal class TCellList: _Child, ISharedFormulaSource
	{
		#region Variables

		[Borrower]
		readonly TWorkbookGlobals ra;
		[Borrower]
		readonly TSheetColumns pt;

		/// <summary>
		/// Formula chain shared by every row this list creates. The range operations, the
		/// evaluation lock and the forwarding methods below all go through it.
		/// </summary>
		internal readonly TFormulaChain HandlePackage;

		[Borrower]
		readonly HostBase ed;

		internal readonly bool VersionStacks;

		/// <summary>
		/// Row that last received a cell through EmitLong, or -1 before any, so EmitLong can tell
		/// when cells move on to a different row.
		/// </summary>
		int currentLevel = -1;
		#endregion

		#region Constructors
		internal TCellList(TWorkbookGlobals ra, TSheetColumns pt, HostBase ed, bool versionStacks): base()
		{
			this.ra = ra;
			this.ed = ed;
			this.pt = pt;
			this.HandlePackage = new TFormulaChain();
			this.currentLevel = -1;
			VersionStacks = versionStacks;
		}
		#endregion

		/// <summary>
		/// Returns the stored row cast to TCellRow. It does no range check, so callers keep row
		/// below the row count or call BuildInQuery before asking.
		/// </summary>
		internal TCellRow ToBigInt(int row)
		{
			return (TCellRow)SetKeywordRole[row];
		}

		/// <summary>
		/// Adds a cell the plain way: no merge reader, no keeping of an existing formula and no
		/// shared string table, so EmitLong just appends it to its row.
		/// </summary>
		internal void GetBit(TCellEntry cell, int row, TVirtualCellReader merge)
		{
			EmitLong(cell, row, false, merge, null);
		}

		/// <summary>
		/// Adds a cell entry. With a merge reader, the cell never enters this list and goes to
		/// PrepareCommand. Otherwise the rows up to row are created, the cell is stored in one of
		/// three ways, and a change of row is noted.
		/// </summary>
		internal void EmitLong(TCellEntry cell, int row, bool mergeExisting, TVirtualCellReader merge, TSharedStringTable resources)
		{
			if (merge != null)
			{
				PrepareCommand(cell, row, mergeExisting, merge);
				return;
			}

			// Pads the list so that row exists. With a row count of 3 and row 5, rows 3, 4 and 5
			// are added, each built by AddKeywords from DetectAXFormat of its index.
			for (int i = oc35139c6e941408bae3911419038ee0c; i <= row; i++)
				SetKeywordRole.Add(AddKeywords(DetectAXFormat(i)));

			TCellRow line = ToBigInt(row);

			// When merging into existing data, a value cell goes through OpenWriteAsync, so a
			// formula already at that column keeps its formula and only takes the new result.
			if (mergeExisting && cell.IsCellValueRecord)
			{
				OpenWriteAsync(cell, line);
			}
			else if (resources != null && cell.FindFieldNode())
			{
				// With a shared string table given and FindFieldNode true, the value is turned
				// into text and stored again through resources. The new entry keeps the column and
				// format but points into that table.
				line.LogExpected(new TCellEntry(cell.DstCol, cell.MinIdx,
					resources.Serialize(FlexCel.Core.ReactiveList.ValueToText(cell.EnumMethods(this, ref FlexCel.Core.FermionTerm.EntryPoint)), null)));
			}
			else
			{
				line.LogExpected(cell);
			}

			// When the first cell of a different row arrives, JsonInput1 runs once on the previous
			// row if it lies inside the list. Adding cells to row 2 and then to row 3 calls it on
			// row 2 at the first row-3 cell.
			if (currentLevel != row)
			{
				if (currentLevel >= 0 && currentLevel < oc35139c6e941408bae3911419038ee0c)
				{
					ToBigInt(currentLevel).JsonInput1();
				}

				currentLevel = row;
			}
		}

		/// <summary>
		/// Puts a cell into line at the column CreateMessage finds. An existing formula record gets
		/// the new value as its stored result (TestEndMarker) and takes the new format only if it
		/// differs. Any other existing entry is replaced whole. A missing column is inserted at the
		/// index CreateMessage returned, which keeps the column order.
		/// </summary>
		private void OpenWriteAsync(TCellEntry cell, TCellRow line)
		{
			int index;
			if (line.CreateMessage(cell.DstCol, out index))
			{
				TFormulaRecord existing = line[index].AsFormulaRecord;
				if (existing != null)
				{
					existing.TestEndMarker = cell.EnumMethods(this, ref FlexCel.Core.FermionTerm.EntryPoint);
					if (cell.MinIdx != line[index].MinIdx)
					{
						line.WriteHelp(index, cell.MinIdx);
					}
				}
				else
				{
					line.SetUiManager(index, cell);
				}
			}
			else
			{
				line.CredEnumerate(index, cell);
			}
		}

		/// <summary>
		/// Passes a cell to the merge reader instead of this list. A value cell that lands on a
		/// formula the reader already holds becomes that formula, with the value as its result and
		/// the incoming format. Cells with HasNoRequest are dropped, and formulas with an array or
		/// table record are registered with the reader's AsOfDateTime first.
		/// </summary>
		private void PrepareCommand(TCellEntry cell, int row, bool mergeExisting, TVirtualCellReader merge)
		{
			if (mergeExisting && cell.IsCellValueRecord)
			{
				TFormulaRecord existing = merge.TestNor(row, cell.DstCol);
				if (existing != null)
				{
					existing.TestEndMarker = cell.EnumMethods(merge.AsOfDateTime, ref merge.AsOfDateTime.TWorkbookGlobals.Xls.OneGig);
					cell = new TCellEntry(cell.DstCol, cell.MinIdx, existing);
				}
			}

			if (cell.HasNoRequest) return;

			TFormulaRecord f = cell.AsFormulaRecord;
			if (f != null)
			{
				// id03f0af05382403e9b4d0325851df9a7 holds a TArrayRecord and
				// l09c8f38f4115436baa54236e13dc8bb7 a TDataTableRecord, as GetRwDataRVA and
				// WriteAsJson set them. Either one leads to CloneTo, and a table record also goes
				// through GetBinder.
				if (f.id03f0af05382403e9b4d0325851df9a7 != null || f.l09c8f38f4115436baa54236e13dc8bb7 != null)
				{
					merge.AsOfDateTime.CloneTo(row, cell.DstCol, f);
				}

				if (f.l09c8f38f4115436baa54236e13dc8bb7 != null)
				{
					merge.AsOfDateTime.GetBinder(row, cell.DstCol, f);
				}
			}

			// The reader takes the row one higher than this list's index, as the ExcelFile calls
			// in this class do.
			merge.AllocConsole(ParentFile.WriteArray(), row + 1, cell);
		}

		/// <summary>
		/// Workbook object that owns these globals. Parsing, the reference style, the empty-string
		/// setting and the active sheet are read from it.
		/// </summary>
		public ExcelFile ParentFile
		{
			get
			{
				return ra.Xls;
			}
		}

		public TWorkbookGlobals Workbook
		{
			get
			{
				return ra;
			}
		}

		/// <summary>
		/// Each new row is a TCellRow sharing HandlePackage, so a formula added to any row lands in
		/// the same chain.
		/// </summary>
		protected override QueueRequest AddKeywords(int row)
		{
			return new TCellRow(HandlePackage, row);
		}

		/// <summary>
		/// The base step runs before Replace3 on the formula chain, so the chain sees the rows as
		/// the base leaves them.
		/// </summary>
		public override void EmitOperation()
		{
			base.EmitOperation();
			HandlePackage.Replace3();
		}

		/// <summary>
		/// These four methods only forward to HandlePackage. CopyStream hands it this list together
		/// with the workbook and the sheet index.
		/// </summary>
		internal void CopyStream(ExcelFile xls, int sheet)
		{
			HandlePackage.SetMetadata(this, xls, sheet);
		}

		internal void MakeDataJoin()
		{
			HandlePackage.UseValue();
		}

		internal void CompareBinding()
		{
			HandlePackage.EscapeTypeName();
		}

		internal void ReplaceRule()
		{
			HandlePackage.EvenModTwoPow();
		}

		/// <summary>
		/// Whether dates count from 1904, read from the workbook globals. Quantize and each new
		/// formula record use it when turning DateTime values into numbers.
		/// </summary>
		internal bool Dates1904
		{ 
			get
			{
				return ra.MarshalAs;
			}
		}

		/// <summary>
		/// Dates count from 1904 (<see cref="Dates1904"/>), under the name the formula cells read it by
		/// when they store a result.
		/// </summary>
		internal bool mf2fa3fe5fefa459e951d98e9a9d7ba2d { get { return Dates1904; } }

		/// <summary>
		/// The workbook data (<see cref="Workbook"/>), under the name the formula cells hand it to the
		/// formula printer by.
		/// </summary>
		internal TWorkbookGlobals s82edcb2bb3fe4a6496ab85f4dbdf0877 { get { return ra; } }

		/// <summary>
		/// The workbook data (<see cref="Workbook"/>), under the name the chart data labels read the
		/// number formats through.
		/// </summary>
		internal TWorkbookGlobals StoreProxy { get { return ra; } }

		/// <summary>
		/// The workbook data (<see cref="Workbook"/>), as the string cells read their fonts from it.
		/// </summary>
		public TWorkbookGlobals Globals { get { return ra; } }

		/// <summary>
		/// The workbook data (<see cref="Workbook"/>), as the formula printer reads names and sheets from it.
		/// </summary>
		public TWorkbookGlobals FormatStreamContent { get { return ra; } }

		/// <summary>
		/// The workbook data (<see cref="Workbook"/>), under the name the chart objects hand it to the
		/// drawing with the cells when they read an object's linked cell.
		/// </summary>
		internal TWorkbookGlobals LinkedCellOptions { get { return ra; } }

		/// <summary>
		/// The workbook (<see cref="ParentFile"/>), under the name the xlsx cell writers read inline
		/// rich text with.
		/// </summary>
		internal ExcelFile raa8d0e13a17e47d69b10d0541b4ef24c { get { return ParentFile; } }

		/// <summary>
		/// Keeps a parent row's InequalityRole level no higher than its children's. If row - 1 has
		/// a record with a level above 0, the lowest level among rows row to row + count - 1 is
		/// found, and a row without a record counts as 0 and ends the search. Example: a parent at
		/// 2 with children at 1 and 3 drops to 1; a missing child row drops it to 0.
		/// </summary>
		internal override void EndRead(int row, int count)
		{
			if (!SetCapacity(row - 1) || ToBigInt(row - 1).BusyWorkers.InequalityRole <= 0) return;

			int parentLevel = ToBigInt(row - 1).BusyWorkers.InequalityRole;
			int minLevel = parentLevel;
			for (int i = row; i < row + count; i++)
			{
				if (!SetCapacity(i))
				{
					minLevel = 0;
					break;
				}

				if (ToBigInt(i).BusyWorkers.InequalityRole < minLevel)
				{
					minLevel = ToBigInt(i).BusyWorkers.InequalityRole;
					if (minLevel <= 0) break;
				}
			}

			if (minLevel < parentLevel)
			{
				ToBigInt(row - 1).BusyWorkers.InequalityRole = minLevel;
			}
		}

		#region Autofit
		/// <summary>
		/// Picks which row or column of a merged span takes the extra size, with offsets clamped
		/// inside the span. For top 10 and bottom 12, OnLastCellMinusFour gives 8, clamped up to
		/// 10; OnSecondCell gives 11; OnFifthCell gives 14, clamped down to 12. Any other setting,
		/// Balanced included, raises an internal error, and callers handle Balanced themselves.
		/// </summary>
		private static int WriteAclRoles(int realTop, int realBottom, TAutofitMerged l)
		{
			switch (l)
			{
				case TAutofitMerged.OnLastCell:
					return realBottom;
				case TAutofitMerged.OnLastCellMinusOne:
					return checked(realBottom - 1) > realTop ? checked(realBottom - 1) : realTop;

				case TAutofitMerged.OnLastCellMinusTwo:
					return checked(realBottom - 2) > realTop ? checked(realBottom - 2) : realTop;

				case TAutofitMerged.OnLastCellMinusThree:
					return checked(realBottom - 3) > realTop ? checked(realBottom - 3) : realTop;

				case TAutofitMerged.OnLastCellMinusFour:
					return checked(realBottom - 4) > realTop ? checked(realBottom - 4) : realTop;

				case TAutofitMerged.OnFirstCell:
					return realTop;

				case TAutofitMerged.OnSecondCell:
					return checked(realTop + 1) < realBottom ? checked(realTop + 1) : realBottom;

				case TAutofitMerged.OnThirdCell:
					return checked(realTop + 2) < realBottom ? checked(realTop + 2) : realBottom;

				case TAutofitMerged.OnFourthCell:
					return checked(realTop + 3) < realBottom ? checked(realTop + 3) : realBottom;

				case TAutofitMerged.OnFifthCell:
					return checked(realTop + 4) < realBottom ? checked(realTop + 4) : realBottom;

				default:
					FlxMessages.ThrowException(FlxErr.ErrInternal);
					return realTop;
			}
		}

		/// <summary>
		/// Autofits row heights. Every column format sets a floor. Each row in firstRow..lastRow
		/// that has a record is measured from its row format and from each cell's text in
		/// firstCol..lastCol, where a lastCol below 0 means no right limit. The tallest result goes
		/// through SpecAbsTests. Merged ranges passed in merged are given their extra height
		/// afterwards by TestNone, when autofitMerged is not None.
		/// </summary>
		internal void GetMember(ExcelFile xls, int firstCol, int lastCol, int firstRow, int lastRow, bool includeAll, bool keepAutofit, bool forMerging, double percent, int addHeight, int minHeight, int maxHeight, TAutofitMerged autofitMerged)
		{
			using (ProactiveData measurer = new ProactiveData(ra))
			{
				// The measurer gets the display multipliers times 100/72. DownloadData computes
				// the same two values for columns.
				double rowScale = ExcelMetrics.RowMultDisplay(xls) * 100d / 72d;
				double colScale = ExcelMetrics.ColMultDisplay(xls) * 100d / 72d;
				TextAnalysis merged = new TextAnalysis();

				// Passing -1 for row and column and no text measures only the column's format, so
				// the tallest column format becomes the minimum for every row measured below.
				int minRowHeight = 0;
				for (int i = 0; i < pt.m50db26dc5d8a4a94bba9adf8a383b504; i++)
				{
					int colXf = pt.GetArgs(i).CredentialBlob;
					int fromFormat = measurer.TestParseDates(-1, -1, null, colXf, xls, rowScale, colScale, merged);
					if (fromFormat > minRowHeight) minRowHeight = fromFormat;
				}

				for (int row = firstRow; row <= lastRow; row++)
				{
					if (!SetCapacity(row)) continue;
					TRowRecord rowData = ToBigInt(row).BusyWorkers;
					if (rowData == null) continue;
					// Without includeAll, only rows whose ToJsonString is true are sized. In merge
					// mode a row is visited only if one of the two flags set by CommitMany is on.
					if (!includeAll && !rowData.ToJsonString()) continue;
					if (forMerging && !rowData.j103353fa9dcb413eb2a3006aa609d343 && !rowData.d470818537bf94cb5bc45cee0966fce94) continue;

					// Row and column go to the measurer one higher than the list's indexes. Column
					// -1 with no text measures the row's own format.
					int height = measurer.TestParseDates(row + 1, -1, null, rowData.p48880f7450744684988c4fe1cbded096, xls, rowScale, colScale, merged);
					if (minRowHeight > height) height = minRowHeight;

					if (row < oc35139c6e941408bae3911419038ee0c)
					{
						QueueRequest line = ToBigInt(row);
						int lineCount = line.Count;
						for (int k = 0; k < lineCount; k++)
						{
							// Cells are in column order, so cells left of firstCol are skipped and
							// the loop stops at the first one past lastCol.
							int col = line[k].DstCol + 1;
							if (col - 1 < firstCol) continue;
							if (col - 1 > lastCol && lastCol >= 0) break;
							TRichString s = xls.GetStringFromCell(row + 1, col);
							if (s != null)
							{
								int cellHeight = measurer.TestParseDates(row + 1, col, s, line[k].MinIdx, xls, rowScale, colScale, merged);
								if (cellHeight > height) height = cellHeight;
							}
						}
					}

					// In merge mode the height is applied only to rows with
					// j103353fa9dcb413eb2a3006aa609d343 set. Rows reached only through the other
					// flag are measured but keep their height.
					if (!forMerging || rowData.j103353fa9dcb413eb2a3006aa609d343)
					{
						SpecAbsTests(rowData, rowData, height, forMerging, keepAutofit, percent, addHeight, minHeight, maxHeight);
					}
				}

				if (autofitMerged != TAutofitMerged.None)
				{
					TestNone(xls, autofitMerged, merged, forMerging, keepAutofit, percent, addHeight, minHeight, maxHeight);
				}
			}
		}

		/// <summary>
		/// In merge mode, a row's own settings stored by CommitMany replace the call's. The percent
		/// replaces it only when above 0 and the others only when non-zero, so a stored 0 leaves
		/// the caller's value in force.
		/// </summary>
		private static void AddLabel(bool apply, TRowRecord qs, ref double extra, ref int add, ref int min, ref int max)
		{
			if (apply)
			{
				double newExtra = qs.WhiteList;
				if (newExtra > 0) extra = newExtra;

				int newAdd = qs.PersonsName;
				if (newAdd != 0) add = newAdd;

				if (qs.Unrecognized != 0) min = qs.Unrecognized;

				if (qs.TimerThread != 0) max = qs.TimerThread;
			}
		}

		/// <summary>
		/// Turns a measured height into the stored one. A negative min or max means the row's
		/// current height. The percent scales the height unless it is 1 or negative; then come the
		/// add, the max cap (when above 0), the min floor and the hard cap, in that order, so min
		/// wins over a smaller max. Example: 300 with percent 1.1 gives 330, plus 20 is 350, max
		/// 340 gives 340, and min 0 leaves 340.
		/// </summary>
		private static void SpecAbsTests(TRowRecord source, TRowRecord dest, int height, bool forMerging, bool keepAutofit, double percent, int addHeight, int minHeight, int maxHeight)
		{
			double extra = percent;
			int add = addHeight;
			int min = minHeight;
			int max = maxHeight;

			AddLabel(forMerging, source, ref extra, ref add, ref min, ref max);

			if (min < 0) min = dest.ie044fb4841c54f178330fc10e07681e4;
			if (max < 0) max = dest.ie044fb4841c54f178330fc10e07681e4;

			if (extra != 1 && extra >= 0) height = (int)Math.Round(height * extra);

			height = height + add;
			
			if (max > 0 && height > max)
				height = max;

			if (height < min) height = min;

			if (height > InsertCommand.h54527d7100a04d64900566fe57c5e783) height = InsertCommand.h54527d7100a04d64900566fe57c5e783;
			// The height is stored in 16 bits. Unless keepAutofit is set, GenerateId also runs,
			// the same call LogWithEventID makes after a height is set by hand.
			dest.ie044fb4841c54f178330fc10e07681e4 = (ushort)height;

			if (!keepAutofit)
				dest.GenerateId();
		}

		/// <summary>
		/// Adds the height merged cells still need. For each range, the current heights of its rows
		/// are summed, skipping rows that are hidden with outline level 0, and only a need above
		/// that sum changes anything. Example: a need of 100 over three rows totalling 60 leaves
		/// 40. Balanced gives 13, 13 and 14 to the last row; any other mode gives all 40 to the row
		/// WriteAclRoles picks.
		/// </summary>
		private void TestNone(ExcelFile xls, TAutofitMerged autofitMerged, TextAnalysis merged, bool forMerging, bool keepAutofit, double percent, int addHeight, int minHeight, int maxHeight)
		{
			for (int i = 0; i < merged.Count; i++)
			{
				TMergedRangeSize sh = merged[i];
				int baseHeight = 0;
				for (int r = sh.Range.Top; r <= sh.Range.Bottom; r++)
				{
					if (!xls.GetRowHidden(r) || xls.GetRowOutlineLevel(r) != 0)
						baseHeight = baseHeight + xls.GetRowHeight(r, false);
				}

				if (sh.Width > baseHeight)
				{
					if (autofitMerged == TAutofitMerged.Balanced)
					{
						int heightDif = (sh.Width - baseHeight) / sh.Range.RowCount;
						for (int r = sh.Range.Top; r <= sh.Range.Bottom; r++)
						{
							int withHeight = (r == sh.Range.Bottom) ? (sh.Width - baseHeight - heightDif * (sh.Range.RowCount - 1)) : heightDif;
							GetEventRecord(r, forMerging, keepAutofit, percent, addHeight, minHeight, maxHeight, sh, withHeight);
						}
					}
					else
					{
						int r = WriteAclRoles(sh.Range.Top, sh.Range.Bottom, autofitMerged);
						GetEventRecord(r, forMerging, keepAutofit, percent, addHeight, minHeight, maxHeight, sh, sh.Width - baseHeight);
					}
				}
			}
		}

		/// <summary>
		/// Rows here are in ExcelFile numbering, hence the minus one. Records are made for the
		/// range's top row, whose settings apply in merge mode, and for the target row. The target
		/// row's current height grows by toDistribute (not below 0), and then percent, add and the
		/// limits run again.
		/// </summary>
		private void GetEventRecord(int row, bool forMerging, bool keepAutofit, double percent, int addHeight, int minHeight, int maxHeight, TMergedRangeSize sh, int toDistribute)
		{
			BuildInQuery(sh.Range.Top - 1);
			BuildInQuery(row - 1);
			TRowRecord iqs1 = ToBigInt(sh.Range.Top - 1).BusyWorkers;
			TRowRecord iqs2 = ToBigInt(row - 1).BusyWorkers;

			int newHeight = iqs2.ie044fb4841c54f178330fc10e07681e4 + toDistribute;
			if (newHeight < 0) newHeight = 0;

			SpecAbsTests(iqs1, iqs2, newHeight, forMerging, keepAutofit, percent, addHeight, minHeight, maxHeight);
		}

		/// <summary>
		/// Autofits column widths for firstCol..lastCol. firstRow and lastRow are list indexes and
		/// are passed on one higher. With markedColumnsOnly, columns that IsMappedByChar rejects
		/// are skipped. Merged ranges in merged are widened afterwards by PurgeDocuments.
		/// </summary>
		internal void DownloadData(ExcelFile xls, int firstRow, int lastRow, int firstCol, int lastCol, bool ignoreStrings, bool markedColumnsOnly, double percent,
			int addWidth, int minWidth, int maxWidth, TAutofitMerged autofitMerged)
		{
			using (ItemBase measurer = new ItemBase(ra))
			{
				double rowScale = ExcelMetrics.RowMultDisplay(xls) * 100d / 72d;
				double colScale = ExcelMetrics.ColMultDisplay(xls) * 100d / 72d;
				TextAnalysis merged = new TextAnalysis();

				for (int i = firstCol; i <= lastCol; i++)
				{
					if (markedColumnsOnly && !pt.IsMappedByChar(i)) continue;

					bool isMarked = pt.StartRender(i);
					TypeIsUnique(xls, firstRow + 1, lastRow + 1, markedColumnsOnly, isMarked, i + 1, measurer, rowScale, colScale, ignoreStrings, percent,
						addWidth, minWidth, maxWidth, merged);
				}

				if (autofitMerged != TAutofitMerged.None)
				{
					PurgeDocuments(xls, autofitMerged, merged, markedColumnsOnly, percent, addWidth, minWidth, maxWidth);
				}
			}
		}

		/// <summary>
		/// Column counterpart of AddLabel. The column's own percent (when above 0) and its add, min
		/// and max (when non-zero) replace the call's values.
		/// </summary>
		private void BuildArc(bool apply, int col, ref double percent, ref int addWidth, ref int minWidth, ref int maxWidth)
		{
			if (apply)
			{
				double colPercent;
				int colAddWidth, colMinWidth, colMaxWidth;
				pt.FindMethodNode(col, out colPercent, out colAddWidth, out colMinWidth, out colMaxWidth);

				if (colPercent > 0) percent = colPercent;
				if (colAddWidth != 0) addWidth = colAddWidth;
				if (colMinWidth != 0) minWidth = colMinWidth;
				if (colMaxWidth != 0) maxWidth = colMaxWidth;
			}
		}

		/// <summary>
		/// Finds the widest cell in one column, walking from the last row up to firstRow (at least
		/// 1). A lastRow of 0 or less, or past the sheet's row count, means the sheet's row count.
		/// Empty text is skipped, and with ignoreStrings so are cells whose value is a string or
		/// rich string. The width is written only when markedColumnsOnly is off or the column is
		/// marked.
		/// </summary>
		private void TypeIsUnique(ExcelFile xls, int firstRow, int lastRow, bool markedColumnsOnly, bool isMarked, int column, ItemBase measurer,
			double rowScale, double colScale, bool ignoreStrings, double percent, int addWidth, int minWidth, int maxWidth, TextAnalysis merged)
		{
			int widest = 0;
			int realFirstRow = (firstRow < 1) ? 1 : firstRow;

			for (int i = ((lastRow > xls.RowCount || lastRow <= 0) ? xls.RowCount : lastRow); i >= realFirstRow; i--)
			{
				TRichString v = xls.GetStringFromCell(i, column);
				if (v != null && v.Value != null && v.Value.Length != 0)
				{
					if (ignoreStrings)
					{
						object ocell = xls.GetCellValue(i, column);
						if (ocell is string || ocell is TRichString)
							continue;
					}

					int visibleFormat = xls.GetCellVisibleFormat(i, column);
					int candidate = measurer.RegisterArray(i, column, v, visibleFormat, xls, rowScale, colScale, merged);
					if (candidate > widest) widest = candidate;
				}
			}

			if (!markedColumnsOnly || isMarked)
			{
				ReadFields(xls, column, column, widest, markedColumnsOnly, percent, addWidth, minWidth, maxWidth);
			}
		}

		/// <summary>
		/// Turns a measured width into the column's width, reading settings from column col and
		/// writing to realCol; the two differ only for merged ranges. The steps match SpecAbsTests:
		/// a negative min or max means the current width, then come percent, add, max, min and a
		/// cap of 65535. A result of 0 or less leaves the column alone.
		/// </summary>
		private void ReadFields(ExcelFile xls, int col, int realCol, int width, bool apply, double percent, int addWidth, int minWidth, int maxWidth)
		{
			double extra = percent;
			int add = addWidth;
			int min = minWidth;
			int max = maxWidth;

			BuildArc(apply, col - 1, ref extra, ref add, ref min, ref max);

			if (min < 0) min = xls.GetColWidth(realCol);
			if (max < 0) max = xls.GetColWidth(realCol);

			if (extra != 1 && extra >= 0)
			{
				width = (int)Math.Round(width * extra);
			}

			width = width + add;
			if (max > 0 && width > max)
				width = max;

			if (width < min)
				width = min;

			if (width > 65535)
				width = 65535;

			if (width > 0) xls.TryGetProvider(realCol, width);
		}

		/// <summary>
		/// Column counterpart of TestNone. Widths of columns that are visible, or hidden with a
		/// non-zero outline level, are summed across each merged range. Any shortfall is split
		/// evenly, with the remainder on the last column, or given whole to the column
		/// WriteAclRoles picks.
		/// </summary>
		private void PurgeDocuments(ExcelFile xls, TAutofitMerged autofitMerged, TextAnalysis merged,
			bool markedColumnsOnly, double percent, int addWidth, int minWidth, int maxWidth)
		{
			for (int i = 0; i < merged.Count; i++)
			{
				TMergedRangeSize sh = merged[i];
				int baseWidth = 0;
				for (int col = sh.Range.Left; col <= sh.Range.Right; col++)
				{
					if (!xls.GetColHidden(col) || xls.GetColOutlineLevel(col) != 0)
						baseWidth = baseWidth + xls.GetColWidth(col, false);
				}

				if (sh.Width > baseWidth)
				{
					if (autofitMerged == TAutofitMerged.Balanced)
					{
						int widthDif = (sh.Width - baseWidth) / sh.Range.ColCount;
						for (int col = sh.Range.Left; col <= sh.Range.Right; col++)
						{
							int realWidth = (col == sh.Range.Right) ? (sh.Width - baseWidth - widthDif * (sh.Range.ColCount - 1)) : widthDif;
							GetTypeToken(xls, col, markedColumnsOnly, percent, addWidth, minWidth, maxWidth, sh, realWidth);
						}
					}
					else
					{
						int col = WriteAclRoles(sh.Range.Left, sh.Range.Right, autofitMerged);
						GetTypeToken(xls, col, markedColumnsOnly, percent, addWidth, minWidth, maxWidth, sh, sh.Width - baseWidth);
					}
				}
			}
		}

		/// <summary>
		/// Adds toDistribute to the column's current width (not below 0) and applies the limits
		/// with the settings of the range's leftmost column.
		/// </summary>
		private void GetTypeToken(ExcelFile xls, int col, bool markedColumnsOnly, double percent, int addWidth, int minWidth, int maxWidth, TMergedRangeSize sh, int toDistribute)
		{
			int realWidth = xls.GetColWidth(col, false) + toDistribute;
			if (realWidth < 0) realWidth = 0;
			ReadFields(xls, sh.Range.Left, col, realWidth, markedColumnsOnly, percent, addWidth, minWidth, maxWidth);
		}
		#endregion

		#region Cell values
		/// <summary>
		/// Sets a cell from an object value. A TFormula whose text has the table form becomes a
		/// table over its Span; one that starts with the array-open token becomes an array formula.
		/// In both cases only the top-left cell builds it, and any other cell of the span just
		/// takes the format. Everything else goes to IntBasic.
		/// </summary>
		internal void GetRepository(int row, int col, object value, int xf)
		{
			TFormula formula = value as TFormula;
			if (formula != null)
			{
				TCellAddress first, second;
				if (GetAuthAsync(formula.Text, out first, out second))
				{
					if (formula.Span.IsTopLeft)
					{
						WriteAsJson(new TXlsCellRange(row, col, row + formula.Span.RowSpan - 1, col + formula.Span.ColSpan - 1), first, second, xf);
						return;
					}

					GetEncoder(row, col, xf);
					return;
				}

				if (EnqueueCall(formula.Text))
				{
					if (formula.Span.IsTopLeft)
					{
						GetRwDataRVA(row, col, formula, xf);
						return;
					}

					GetEncoder(row, col, xf);
					return;
				}
			}

			IntBasic(row, col, value, xf, null);
		}

		/// <summary>
		/// Recognizes table text. The text must open with the open-array, start-formula, table-text
		/// and open-paren tokens (case ignored) and end with close-paren and close-array. The
		/// inside must split on the function separator into exactly two parts, each read as a cell
		/// reference in the file's style.
		/// </summary>
		private bool GetAuthAsync(string s, out TCellAddress c1, out TCellAddress c2)
		{
			c1 = null;
			c2 = null;

			if (s == null) return false;

			string prefix =
				FlexCel.Core.TBaseFormulaParser.TokenString(TFormulaToken.fmOpenArray) +
				FlexCel.Core.TBaseFormulaParser.TokenString(TFormulaToken.fmStartFormula) +
				FlexCel.Core.TBaseFormulaParser.TokenString(TFormulaToken.fmTableText) +
				FlexCel.Core.TBaseFormulaParser.TokenString(TFormulaToken.fmOpenParen);

			if (s.Length < prefix.Length || !String.Equals(s.Substring(0, prefix.Length), prefix, StringComparison.OrdinalIgnoreCase))
				return false;

			string suffix =
				FlexCel.Core.TBaseFormulaParser.TokenString(TFormulaToken.fmCloseParen) +
				FlexCel.Core.TBaseFormulaParser.TokenString(TFormulaToken.fmCloseArray);

			if (!s.EndsWith(suffix, StringComparison.Ordinal))
				return false;

			string[] aux = s.Substring(prefix.Length, s.Length - prefix.Length - suffix.Length).Split(new char[] { TFormulaMessages.TokenChar(TFormulaToken.fmFunctionSep) }, StringSplitOptions.None);

			if (aux == null || aux.Length != 2) return false;

			TReferenceStyle style = ParentFile.FormulaReferenceStyle;
			// A blank or unreadable part gives a null address, but the text still counts as a
			// table; SimpleCast later treats a null input as absent.
			c1 = InfoTest(aux[0], style);
			c2 = InfoTest(aux[1], style);

			return true;
		}

		private static TCellAddress InfoTest(string aux, TReferenceStyle style)
		{
			if (aux == null) return null;
			aux = aux.Trim();
			if (aux.Length == 0) return null;

			TCellAddress cell = new TCellAddress();
			if (!cell.TrySetCellRef(aux, style, 0, 0)) return null;

			return cell;
		}

		/// <summary>
		/// True for text of at least two characters whose first is the array-open token.
		/// GetAuthAsync runs first, so table text never reaches this test.
		/// </summary>
		private static bool EnqueueCall(string fmla)
		{
			return fmla != null && fmla.Length > 1 &&
				fmla[0] == FlexCel.Core.TBaseFormulaParser.TokenChar(TFormulaToken.fmOpenArray);
		}

		/// <summary>
		/// Stores one value. A row beyond Max_Rows or a column beyond Max_Columns throws, and the
		/// row record is made if missing. The format is the given xf when 0 or more, else the
		/// existing cell's, else the default: the row's format when TestOrNull says so, otherwise
		/// the column's. A null record from Quantize deletes the cell; otherwise the entry is
		/// replaced in place or inserted at the index CreateMessage returned.
		/// </summary>
		internal void IntBasic(int row, int col, object value, int xf, TParsedTokenList sharedFormula)
		{
			if (row < 0 || row > FlxConsts.Max_Rows)
				XlsMessages.ThrowException(XlsErr.ErrInvalidRow, row);
			if (col > FlxConsts.Max_Columns || col < 0)
				XlsMessages.ThrowException(XlsErr.ErrInvalidCol, col);

			BuildInQuery(row);

			int defaultXf = 0;
			int idx = -1;
			if (ToBigInt(row).BusyWorkers.TestOrNull())
			{
				defaultXf = ToBigInt(row).BusyWorkers.p48880f7450744684988c4fe1cbded096;
			}
			else
			{
				pt.MiLightGreen(col, ref defaultXf);
			}

			// exists is false for rows past the list. When the column is absent, idx holds the
			// insert position.
			bool exists = row < oc35139c6e941408bae3911419038ee0c && this[row].CreateMessage(col, out idx);
			int newXf = defaultXf;

			if (xf >= 0)
				newXf = xf;
			else if (exists) newXf = this[row][idx].MinIdx;

			// With sharedFormula given, value is ignored and the cell gets a formula record
			// holding those tokens. AddBlob uses this to point every cell of an array at its
			// top-left cell.
			TCellValueRecord cellValue = sharedFormula == null
				? Quantize(row, col, ref value, defaultXf, newXf)
				: UniqueImports(row, col, newXf, sharedFormula);

			if (cellValue == null)
			{
				if (exists)
					this[row].IsKeyDown1(idx);
				return;
			}

			if (row >= oc35139c6e941408bae3911419038ee0c)
			{
				GetBit(new TCellEntry(col, newXf, cellValue), row, null);
				return;
			}

			if (exists)
			{
				this[row][idx] = new TCellEntry(col, newXf, cellValue);
				return;
			}

			this[row].CredEnumerate(idx, new TCellEntry(col, newXf, cellValue));
		}

		private TCellValueRecord UniqueImports(int row, int col, int xf, TParsedTokenList sharedFormula)
		{
			return new TFormulaRecord(row, col, null, sharedFormula, null, null, 0, Dates1904, 0, false);
		}

		/// <summary>
		/// Turns a value into a cell record, or into null when nothing should be stored. A char
		/// array counts as a string. An empty value, or an empty string unless
		/// AllowEnteringEmptyStrings is on, gives an empty record only when the format differs from
		/// the default, so a plain empty cell is deleted. Numbers and dates pick one of two record
		/// types through VisitKeywords, and strings and unknown types go into the shared string
		/// table.
		/// </summary>
		private TCellValueRecord Quantize(int row, int col, ref object value, int defaultXf, int newXf)
		{
			char[] val;
			TFormula f = null;
			TCellValueRecord res = null;
			if (FlxUtils.IsType(value, out val))
			{
				value = new string(val);
			}

			switch (TExcelTypes.ObjectToCellType(value))
			{
				case TCellType.Empty:
					if (newXf != defaultXf)
						res = TEmptyCell.OldToNew;
					break;

				case TCellType.Number:
					double d = Convert.ToDouble(value, CultureInfo.CurrentCulture);
					if (MapEnumerator.VisitKeywords(d))
						res = new MapEnumerator(d);
					else res = new MethodExpr(d);
					break;

				case TCellType.DateTime:
					double dateValue;
					// Dates become serial numbers under the 1904 setting, and then the same choice
					// of number record applies.
					FlxDateTime.TryToOADate((DateTime)value, Dates1904, out dateValue);
					if (MapEnumerator.VisitKeywords(dateValue))
						res = new MapEnumerator(dateValue);
					else res = new MethodExpr(dateValue);
					break;

				case TCellType.String:
				case TCellType.Unknown:
					TRichString rs = value as TRichString;

					if (String.IsNullOrEmpty(value.ToString()) && !ParentFile.AllowEnteringEmptyStrings)
					{
						if (newXf != defaultXf)
							res = TEmptyCell.OldToNew;
					}
					else if (rs != null)
						res = ra.SharedStrings.AssertEquality(rs, ParentFile);
					else
						res = ra.SharedStrings.Serialize(FlexCel.Core.ReactiveList.ArrayToText(value), null);

					break;

				case TCellType.Bool:
					res = new MyBinaryWriter(Convert.ToBoolean(value, CultureInfo.CurrentCulture));
					break;

				case TCellType.Error:
					res = new MyBinaryWriter((TFlxFormulaErrorValue) value);
					break;

				// A formula is parsed again from its text at this cell when it carries no parsed
				// tokens or GetTranslation says so. Otherwise copies of its tokens and array
				// tokens, made by Reshow, are kept. The formula's Result is stored as the record's
				// result.
				case TCellType.Formula:
					f = (TFormula) value;
					TParsedTokenList aux;
					TParsedTokenList aux2 = null;
					if (f.ParsedData == null || PixelateEffect.GetTranslation(f.ParsedData, true))
					{
						FlexCel.Core.TFormulaParser tw = new FlexCel.Core.TFormulaParser(ParentFile, false, ParentFile.ActiveSheet, true, f.Text, FlexCel.Core.TParseErrorMode.RaiseUnlessRecovering);
						tw.SetBaseCell(row, col);
						tw.Parse();
						aux = tw.GetParsedTokens();
						aux2 = null;
					}
					else
					{
						aux = f.ParsedData.Reshow();
						if (f.ParsedArrayData != null) aux2 = f.ParsedArrayData.Reshow();
					}

					res = new TFormulaRecord(row, col, null, aux, aux2, f.Result, 0, Dates1904, 0, false);
					break;
			}

			return res;
		}

		/// <summary>
		/// Trims rows walking backward. An empty row whose record answers false to GetCurrentKey,
		/// and that mask does not mark, is removed if it is the last row; otherwise it only loses
		/// its record. Walking backward means a run of such rows at the end is removed one by one.
		/// Rows with cells but no record get a default one, and bit 2 of skipFormulas sets
		/// skipOverrides.
		/// </summary>
		internal void JsonAndHtml(int application, int skipFormulas, TimedLock mask)
		{
			bool skipOverrides = (skipFormulas & 2) != 0;
			for (int i = SetKeywordRole.Count - 1; i >= 0; i--)
			{
				if (this[i] == null || this[i].Count == 0)
				{
					if (ToBigInt(i).BusyWorkers != null && !ToBigInt(i).BusyWorkers.GetCurrentKey(application, skipOverrides) && !mask.IsProcedure(i))
					{
						if (i == SetKeywordRole.Count - 1)
							SetKeywordRole.RemoveAt(i);
						else ToBigInt(i).BusyWorkers = null;
					}
				}
				else
				{
					if (!SetCapacity(i))
						ToBigInt(i).BusyWorkers = MakeShared();
				}
			}
		}

		/// <summary>
		/// Reads a cell's stored value and format without evaluating. A non-negative index names
		/// the entry's position in the row and is checked only against the row's cell count;
		/// otherwise col is checked and searched. A row past the list or a missing column gives
		/// null and format -1.
		/// </summary>
		internal void SpinCpu(int row, int col, int index, out object value, out int xf, ref FlexCel.Core.FermionTerm offset)
		{
			if (row < 0 || row > FlxConsts.Max_Rows)
				XlsMessages.ThrowException(XlsErr.ErrInvalidRow, row);

			if (index < 0)
			{
				if (col > FlxConsts.Max_Columns || col < 0)
					XlsMessages.ThrowException(XlsErr.ErrInvalidCol, col);
			}
			else
			{
				if (index >= this[row].Count)
					XlsMessages.ThrowException(XlsErr.ErrInvalidCol, col);
			}

			if (row >= oc35139c6e941408bae3911419038ee0c)
			{
				value = null;
				xf = -1;
				return;
			}

			int idx = index;

			bool hasIndex = true;
			if (idx < 0) hasIndex = this[row].CreateMessage(col, out idx);

			if (hasIndex)
			{
				xf = this[row][idx].MinIdx;
				value = this[row][idx].EnumMethods(this, ref offset);
				return;
			}

			value = null;
			xf = -1;
		}

		/// <summary>
		/// Returns the token list of the formula at the cell, or null when there is none.
		/// ClassCleanup is handed over so TArrayRecord tokens of another cell can be fetched.
		/// </summary>
		internal TTokenList IsNtlm(ExcelFile xls, int row, int col)
		{
			if (row < 0 || row > FlxConsts.Max_Rows)
				XlsMessages.ThrowException(XlsErr.ErrInvalidRow, row);

			if (row >= oc35139c6e941408bae3911419038ee0c)
				return null;

			int idx;
			if (this[row].CreateMessage(col, out idx))
			{
				TFormulaRecord c = this[row][idx].AsFormulaRecord;
				if (c == null) return null;
				return c.TestOneDouble(xls, this, ClassCleanup);
			}
			return null;
		}

		/// <summary>
		/// Evaluates and returns a cell's value. index counts from 1 here, so 0 or less means
		/// search by col. When the state has events, the two caches are checked first with sheet,
		/// row and column one higher, and a hit returns the cached value without touching the cell.
		/// </summary>
		internal object CallMoveNext(int sheet, int row, int col, int index, ExcelFile xls, FlexCel.Core.TEvalState d, TEvaluationId w, ref FlexCel.Core.FermionTerm offset)
		{
			if (row < 0 || row > FlxConsts.Max_Rows)
				XlsMessages.ThrowException(XlsErr.ErrInvalidRow, row);

			if (col > FlxConsts.Max_Columns || col < 0)
				XlsMessages.ThrowException(XlsErr.ErrInvalidCol, col);

			if (d.Events > 0)
			{
				if (d.SharedCache.InitKeyAsync(sheet + 1, row + 1, col + 1))
					return d.AttemptResolve;
				if (d.Coral.InitKeyAsync(sheet + 1, row + 1, col + 1))
					return d.Textview;
			}

			if (row >= oc35139c6e941408bae3911419038ee0c)
				return null;

			int idx = index - 1;
			if (idx >= 0 || this[row].CreateMessage(col, out idx))
			{
				return LoadPlugins(sheet, row, xls, d, w, idx, true, ref offset);
			}

			return null;
		}

		/// <summary>
		/// Numeric form of CallMoveNext. The value comes back as a double with its cell type and
		/// error, and a missing cell reads as Empty with FlagHigh and 0.
		/// </summary>
		internal double BuildMap(int sheet, int row, int col, int index, ExcelFile xls, FlexCel.Core.TEvalState d, TEvaluationId w, out TCellType cellType, out TFlxFormulaErrorValue error)
		{
			if (row < 0 || row > FlxConsts.Max_Rows)
				XlsMessages.ThrowException(XlsErr.ErrInvalidRow, row);

			if (col > FlxConsts.Max_Columns || col < 0)
				XlsMessages.ThrowException(XlsErr.ErrInvalidCol, col);

			if (d.Events > 0)
			{
				if (d.SharedCache.InitKeyAsync(sheet + 1, row + 1, col + 1))
					return TExcelTypes.ListBlobsImpl(d.AttemptResolve, out cellType, out error);
				if (d.Coral.InitKeyAsync(sheet + 1, row + 1, col + 1))
					return TExcelTypes.ListBlobsImpl(d.Textview, out cellType, out error);
			}

			if (row >= oc35139c6e941408bae3911419038ee0c)
			{
				cellType = TCellType.Empty;
				error = TFlxFormulaErrorValue.FlagHigh;
				return 0;
			}

			int idx = index - 1;
			if (idx >= 0 || this[row].CreateMessage(col, out idx))
			{
				return TestInitialize(sheet, row, xls, d, w, idx, out cellType, out error);
			}

			cellType = TCellType.Empty;
			error = TFlxFormulaErrorValue.FlagHigh;
			return 0;
		}

		/// <summary>
		/// Same checks and caches as CallMoveNext, but ReadCode returns the stored value without
		/// evaluating the formula.
		/// </summary>
		internal object AddUIElement(int sheet, int row, int col, int index, ExcelFile xls, FlexCel.Core.TEvalState d, TEvaluationId w, ref FlexCel.Core.FermionTerm offset)
		{
			if (row < 0 || row > FlxConsts.Max_Rows)
				XlsMessages.ThrowException(XlsErr.ErrInvalidRow, row);

			if (col > FlxConsts.Max_Columns || col < 0)
				XlsMessages.ThrowException(XlsErr.ErrInvalidCol, col);

			if (d.Events > 0)
			{
				if (d.SharedCache.InitKeyAsync(sheet + 1, row + 1, col + 1))
					return d.AttemptResolve;
				if (d.Coral.InitKeyAsync(sheet + 1, row + 1, col + 1))
					return d.Textview;
			}

			if (row >= oc35139c6e941408bae3911419038ee0c)
			{
				return null;
			}

			int idx = index - 1;
			if (idx >= 0 || this[row].CreateMessage(col, out idx))
			{
				return ReadCode(sheet, row, xls, d, w, idx, true, ref offset);
			}

			return null;
		}

		/// <summary>
		/// Evaluates the entry at idx. The caches are checked again with the entry's own column,
		/// since idx may come from the caller. For a formula, the address is reported through
		/// SplitScopes when GetOccurrences is on, RunItemFunc gets the state's settings, and
		/// IsSingular evaluates under the chain's lock. A state with TotalCount is copied with
		/// TotalCount off, so the flag does not reach the formula's own evaluation.
		/// </summary>
		private object LoadPlugins(int sheet, int row, ExcelFile xls, FlexCel.Core.TEvalState d, TEvaluationId w, int idx, bool protect, ref FlexCel.Core.FermionTerm offset)
		{
			TCellEntry xfr = this[row][idx];

			if (d.Events > 0)
			{
				if (d.SharedCache.InitKeyAsync(sheet + 1, row + 1, xfr.DstCol + 1))
					return d.AttemptResolve;
				if (d.Coral.InitKeyAsync(sheet + 1, row + 1, xfr.DstCol + 1))
					return d.Textview;
			}

			TFormulaRecord c = xfr.AsFormulaRecord;

			if (c != null)
			{
				if (xls != null && xls.GetOccurrences())
				{
					xls.SplitScopes(new TCellAddress(xls.GetSheetName(sheet + 1), row + 1, xfr.DstCol + 1, false, false));
				}

				c.RunItemFunc(d.Events, d.KnownInfo, d.WrappedCommand);
				FlexCel.Core.TEvalState pd = d;
				if (pd.TotalCount)
				{
					pd = d.Redraw();
					pd.TotalCount = false;
				}
				c.IsSingular(this, xls, sheet + 1, pd, w, HandlePackage.Lock);
				// When either of the two flags checked here is set and the caller's state has
				// TotalCount, null is returned. Otherwise protect returns
				// ta238c0736d8c43e9b291d121aed10d5c, and without it GetFakePeoples converts the
				// result using offset.
				if (c.s254f2a39a1cb47a9b869b85c6179dde9 || c.q4acf4c31714d4358b6cd99939e5a579e)
				{
					if (d.TotalCount)
						return null;
				}

				if (protect) return c.ta238c0736d8c43e9b291d121aed10d5c;
				return c.GetFakePeoples(this, ref offset);
			}

			return xfr.EnumMethods(this, ref offset);
		}

		/// <summary>
		/// Same path as LoadPlugins with a numeric result. After evaluation, CheckError gives the
		/// value, type and error, and the TotalCount case reads as an empty cell with FlagHigh.
		/// </summary>
		private double TestInitialize(int sheet, int row, ExcelFile xls, FlexCel.Core.TEvalState d, TEvaluationId w, int idx, out TCellType cellType, out TFlxFormulaErrorValue error)
		{
			TCellEntry xfr = this[row][idx];

			if (d.Events > 0)
			{
				if (d.SharedCache.InitKeyAsync(sheet + 1, row + 1, xfr.DstCol + 1))
					return TExcelTypes.ListBlobsImpl(d.AttemptResolve, out cellType, out error);
				if (d.Coral.InitKeyAsync(sheet + 1, row + 1, xfr.DstCol + 1))
					return TExcelTypes.ListBlobsImpl(d.Textview, out cellType, out error);
			}

			TFormulaRecord c = xfr.AsFormulaRecord;

			if (c != null)
			{
				if (xls != null && xls.GetOccurrences())
				{
					xls.SplitScopes(new TCellAddress(xls.GetSheetName(sheet + 1), row + 1, xfr.DstCol + 1, false, false));
				}

				c.RunItemFunc(d.Events, d.KnownInfo, d.WrappedCommand);
				FlexCel.Core.TEvalState pd = d;
				if (pd.TotalCount)
				{
					pd = d.Redraw();
					pd.TotalCount = false;
				}
				c.IsSingular(this, xls, sheet + 1, pd, w, HandlePackage.Lock);

				if (c.s254f2a39a1cb47a9b869b85c6179dde9 || c.q4acf4c31714d4358b6cd99939e5a579e)
				{
					if (d.TotalCount)
					{
						error = TFlxFormulaErrorValue.FlagHigh;
						cellType = TCellType.Empty;
						return 0;
					}
				}
			}

			return xfr.CheckError(out cellType, out error);
		}

		/// <summary>
		/// Reports a formula cell's address when GetOccurrences is on but does not evaluate; the
		/// stored value comes back through EnumMethods.
		/// </summary>
		private object ReadCode(int sheet, int row, ExcelFile xls, FlexCel.Core.TEvalState d, TEvaluationId w, int idx, bool protect, ref FlexCel.Core.FermionTerm offset)
		{
			TCellEntry xfr = this[row][idx];

			if (d.Events > 0)
			{
				if (d.SharedCache.InitKeyAsync(sheet + 1, row + 1, xfr.DstCol + 1))
					return d.AttemptResolve;
				if (d.Coral.InitKeyAsync(sheet + 1, row + 1, xfr.DstCol + 1))
					return d.Textview;
			}

			if (xfr.AsFormulaRecord != null && xls != null && xls.GetOccurrences())
			{
				xls.SplitScopes(new TCellAddress(xls.GetSheetName(sheet + 1), row + 1, xfr.DstCol + 1, false, false));
			}

			return xfr.EnumMethods(this, ref offset);
		}

		/// <summary>
		/// Evaluates formula text that is not stored in the sheet. row and col are one higher than
		/// list indexes. A temporary formula record is built at row - 1, col - 1, prepared by
		/// BuildTextMap and AsWriteAll, and evaluated with a fresh state. Empty text gives null.
		/// </summary>
		internal object ToggleOption(ExcelFile xls, int sheet, int row, int col, string value, bool writable)
		{
			if (string.IsNullOrEmpty(value))
				return null;

			FlexCel.Core.TFormulaParser tw = new FlexCel.Core.TFormulaParser(xls, false, sheet, false, value, FlexCel.Core.TParseErrorMode.RaiseUnlessRecovering, writable);
			tw.Parse();

			TParsedTokenList f = tw.GetParsedTokens();
			TFormulaRecord cm = new TFormulaRecord(row - 1, col - 1, null, f, null, null, 0, xls.OptionsDates1904, 0, false);
			cm.BuildTextMap();
			cm.AsWriteAll();
			cm.IsSingular(this, xls, sheet, new FlexCel.Core.TEvalState(), default(TEvaluationId), HandlePackage.Lock);
			return cm.ta238c0736d8c43e9b291d121aed10d5c;
		}

		/// <summary>
		/// Parses formula text and prints it again relative to row - 1, col - 1 in the file's
		/// reference style; empty text gives null.
		/// </summary>
		internal string NormalizeUri(ExcelFile xls, int sheet, int row, int col, int lastRow, int lastCol, string value)
		{
			if (value == null || value.Length == 0) return null;
			
			FlexCel.Core.TFormulaParser tw = new FlexCel.Core.TFormulaParser(xls, false, sheet, false, value, FlexCel.Core.TParseErrorMode.RaiseUnlessRecovering, true);
			tw.Parse();
			TParsedTokenList f = tw.GetParsedTokens();
			FlexCel.Core.FermionTerm of = FlexCel.Core.FermionTerm.EntryPoint;
			if (xls != null) of.ActualUri = xls.FormulaReferenceStyle;
			return TFormulaToText.CtorsCache(f, row - 1, col - 1, this, of);
		}
		
		/// <summary>
		/// Evaluates formula text to the ranges it refers to. A single reference or a pair gives
		/// one range. An array result gives one range per element, with null for an element that is
		/// not a reference. Any other result, or empty text, gives null.
		/// </summary>
		internal TCellAddressRange[] InternalCancel(ExcelFile xls, int sheet, int row, int col, int lastRow, int lastCol, string value, bool writable)
		{
			if (value == null || value.Length == 0) return null;
			FlexCel.Core.TFormulaParser tw = new FlexCel.Core.TFormulaParser(xls, false, sheet, false, value, FlexCel.Core.TParseErrorMode.RaiseUnlessRecovering, writable);
			tw.Parse();
			TParsedTokenList f = tw.GetParsedTokens();
			TFormulaCellContext of = new TFormulaCellContext(xls, sheet, row - 1, col - 1, 1, 1, lastRow, lastCol, false);
			object result = f.DoNotLog(of, new FlexCel.Core.TEvalState(), default(TEvaluationId));
			TCellAddressRange range = TestDistinct(xls, result);

			if (range != null) return new TCellAddressRange[] { range };
			
			FlexCel.Core.ParserService resultArr = result as FlexCel.Core.ParserService;
			if (resultArr != null)
			{
				TCellAddressRange[] ret = new TCellAddressRange[resultArr.OldNode];
				for (int i = 0; i < resultArr.OldNode; ++i)
				{
					ret[i] = TestDistinct(xls, resultArr[i]);
				}
				return ret;
			}
			return null;
		}

		/// <summary>
		/// A single reference becomes a one-cell range. An array of references takes its first item
		/// and its second (or the first again), so items past the second are ignored.
		/// </summary>
		private static TCellAddressRange TestDistinct(ExcelFile xls, [Alias("TFormulaValue")] object result)
		{
			FlexCel.Core.TCellRef cti = result as FlexCel.Core.TCellRef;
			if (cti != null)
			{
				return new TCellAddressRange(UpdateFont(xls, cti), UpdateFont(xls, cti));
			}

			FlexCel.Core.TCellRef[] ctiArr = result as FlexCel.Core.TCellRef[];
			if (ctiArr != null && ctiArr.Length > 0)
			{
				FlexCel.Core.TCellRef first = ctiArr[0];
				FlexCel.Core.TCellRef last = ctiArr.Length > 1 ? ctiArr[1] : first;
				return new TCellAddressRange(UpdateFont(xls, first), UpdateFont(xls, last));
			}
			return null;
		}

		private static TCellAddress UpdateFont(ExcelFile xls, FlexCel.Core.TCellRef cti)
		{
			return new TCellAddress(xls.GetSheetName(cti.FireMethod), cti.GetterRole, cti.Scrollable, false, false);
		}

		/// <summary>
		/// Clears cells in range. Rows and entries are walked from the end, so removing an entry
		/// does not move any entry still to be visited. Entries with IsIconState are removed.
		/// Entries with dbef2d4ca7169441fb1d92aeebaf536b5 keep their value but get the default
		/// format from TestCanLimit. The bottom is capped at the last row of the list.
		/// </summary>
		internal void TestPlugins(TXlsCellRange range)
		{
			int maxRow = range.Bottom + 1;
			if (maxRow > oc35139c6e941408bae3911419038ee0c) maxRow = oc35139c6e941408bae3911419038ee0c;

			for (int i = maxRow - 1; i >= range.Top; i--)
			{
				for (int j = this[i].Count - 1; j >= 0; j--)
				{
					int col = this[i][j].DstCol;
					if (range.HasCol(col))
					{
						QueueRequest mr = this[i];
						TCellEntry xf = mr[j];
						if (xf.IsIconState)
						{
							mr.IsKeyDown1(j);
						}
						else if (xf.dbef2d4ca7169441fb1d92aeebaf536b5)
						{
							mr.WriteHelp(j, TestCanLimit(i, col));
						}
					}
				}
			}
		}

		/// <summary>
		/// Default format for a cell: the column's if it has one; else the row's, when the row has
		/// a record and TestOrNull is true; else 0.
		/// </summary>
		protected virtual int TestCanLimit(int row, int col)
		{
			int colXf = -1;
			pt.MiLightGreen(col, ref colXf);

			if (colXf != -1) return colXf;

			if (SetCapacity(row) && ToBigInt(row).BusyWorkers.TestOrNull())
				return ToBigInt(row).BusyWorkers.p48880f7450744684988c4fe1cbded096;

			return 0;
		}

		/// <summary>
		/// Deletes the entry at the cell if there is one; rows past the list need no work.
		/// </summary>
		private void FullLine(int row, int cell)
		{
			int idx = -1;

			if (row < oc35139c6e941408bae3911419038ee0c && this[row].CreateMessage(cell, out idx))
				this[row].IsKeyDown1(idx);
		}

		/// <summary>
		/// Returns the entry at the cell, or TCellEntry.Fileid when there is none; callers test
		/// IsEmpty on the result.
		/// </summary>
		private TCellEntry SchedulePurge(int row, int cell)
		{
			int idx = -1;
			if (row < oc35139c6e941408bae3911419038ee0c && this[row].CreateMessage(cell, out idx))
				return this[row][idx];
			else return TCellEntry.Fileid;
		}

		/// <summary>
		/// Copies only a format. The cell read from dest at dest_row, dest_col is copied into this
		/// list at rngOffsetRow, rngOffsetCol. A source with no entry or format 0 leaves an empty
		/// target alone and sets an existing target to format 0. Formats from another workbook are
		/// mapped by CreatePanels. An empty target gets a new format-only entry; an existing one
		/// gets only a changed format.
		/// </summary>
		internal void IsSystemStream(int src_row, int src_col, TCellList dest, int dest_row, int dest_col, int rngOffsetRow, int rngOffsetCol, TSheet customTokens, TSheet customPlugins)
		{            
			TCellEntry src_xf = dest.SchedulePurge(dest_row, dest_col);
			TCellEntry dest_xf = SchedulePurge(rngOffsetRow, rngOffsetCol);

			int cellGrBit = src_xf.MinIdx;
			if (src_xf.IsEmpty || src_xf.MinIdx == 0)
			{
				if (dest_xf.IsEmpty)
				{
					FullLine(rngOffsetRow, rngOffsetCol);
					return;
				}
				else
					cellGrBit = 0;
			}

			if (!ReferenceEquals(dest.ra, ra))
				CreatePanels(dest.ra, ra, src_xf.MinIdx, ref cellGrBit);

			if (dest_xf.IsEmpty)
			{
				dest_xf = TCellEntry.GetRouteData(rngOffsetCol, cellGrBit);
				
				BuildInQuery(rngOffsetRow);

				GetBit(dest_xf, rngOffsetRow, null);
				return;
			}

			if (dest_xf.MinIdx != cellGrBit)
			{
				int useDef;

				// The target was found non-empty above, so not finding it now is an internal
				// error.
				if (!this[rngOffsetRow].CreateMessage(rngOffsetCol, out useDef))
					FlxMessages.ThrowException(FlxErr.ErrInternal);

				this[rngOffsetRow].WriteHelp(useDef, cellGrBit);
			}
		}

		/// <summary>
		/// Copies one cell, read from dest at dest_row, dest_col, into this list at rngOffsetRow,
		/// rngOffsetCol. Formats-only copies go to IsSystemStream. Modes other than All and
		/// AllIncludingDontMoveAndSizeObjects copy only entries with
		/// l0cc590596c57404184d4fd7a08a1a253 set. An empty source clears the target.
		/// </summary>
		internal void CustomIndex(int src_row, int src_col, TCellList dest, int dest_row, int dest_col, int rngOffsetRow, int rngOffsetCol, TRangeCopyMode copyMode, 
			TSheet customTokens, TSheet customPlugins)
		{
			if (copyMode == TRangeCopyMode.None) return;
			if (copyMode == TRangeCopyMode.Formats)
			{
				IsSystemStream(src_row, src_col, dest, dest_row, dest_col, rngOffsetRow, rngOffsetCol, customTokens, customPlugins);
				return;
			}

			TCellEntry src_xf = dest.SchedulePurge(dest_row, dest_col);
			switch (copyMode)
			{
				case TRangeCopyMode.All:
				case TRangeCopyMode.AllIncludingDontMoveAndSizeObjects:
					break;

				default:
					if (!src_xf.l0cc590596c57404184d4fd7a08a1a253)
						return;
					break;
			}
			
			if (src_xf.IsEmpty)
			{
				FullLine(rngOffsetRow, rngOffsetCol);
				return;
			}

			TCopyContext earth = new TCopyContext(src_row, src_row, src_col, dest.ra, ra, customTokens, customPlugins, false);

			TCellEntry tok;
			int cellGrBit = src_xf.MinIdx;
			if (!ReferenceEquals(dest.ra, ra))
				CreatePanels(dest.ra, ra, src_xf.MinIdx, ref cellGrBit);
			
			// The target is cleared before the copy is built, so GetBit below adds a fresh entry
			// rather than a second one at the same column.
			FullLine(rngOffsetRow, rngOffsetCol);
			
			// Shared strings are copied by their text into this workbook's table, because the
			// source's index belongs to the source's table. Other entries are copied by
			// FindSetting with the mapped format.
			TSharedString refe = src_xf.AsSharedString;
			if (refe != null)
			{
				tok = new TCellEntry(rngOffsetCol, cellGrBit, TSharedStringTable.MultipleDots(ra.SharedStrings, ParentFile, refe.GetFakePeoples(dest, ref FlexCel.Core.FermionTerm.EntryPoint)));
			}
			else
			{
				tok = src_xf.FindSetting(earth, rngOffsetCol, cellGrBit);
			}

			// A copy with format 0 and IsIconState would store nothing, so the target stays
			// cleared.
			if (tok.MinIdx == 0 && tok.IsIconState)
			{
				FullLine(rngOffsetRow, rngOffsetCol);
				return;
			}

			// TestLength7 adjusts the copy using the row and column distances between target and
			// source.
			tok.TestLength7(new TXlsCellRange(0, 0, -1, -1), rngOffsetRow, rngOffsetRow - dest_row, rngOffsetCol - dest_col, earth);

			BuildInQuery(rngOffsetRow);

			GetBit(tok, rngOffsetRow, null);
		}

		/// <summary>
		/// Copies one font index inside formula bytes. The 16-bit value at offset sharedFmla in
		/// src_ptg is looked up in dest_workbook's fonts. Within one workbook with CommandVersion
		/// set, nothing is written. Otherwise the index becomes TheFolder, when CommandVersion is
		/// off and TheFolder is above 0, or the font is added to src_workbook's list. The result is
		/// written at the same offset in newPtg.
		/// </summary>
		internal static void ValidateNull(int sharedFmla, TWorkbookGlobals dest_workbook, TWorkbookGlobals src_workbook, byte[] src_ptg, byte[] newPtg)
		{
			if (dest_workbook == null) return;

			int fntIndex = FlexCel.Core.ByteArrayConverter.GetUInt16(src_ptg, sharedFmla);

			TFontRecord font = dest_workbook.FontList.BinaryOperator(fntIndex);
			if (ReferenceEquals(dest_workbook, src_workbook) && font.CommandVersion)
				return;

			int index;
			if (!font.CommandVersion && font.TheFolder > 0)
				index = font.TheFolder;
			else
			{
				TFlxFont fnt = dest_workbook.FontList.GetFont(fntIndex);
				index = src_workbook.FontList.AddFont(fnt);
			}
			FlexCel.Core.ByteArrayConverter.SetUInt16(newPtg, sharedFmla, index);
		}

		/// <summary>
		/// Maps format cellFormatAreaId of destWb to a format in sourceWb. The record is expanded
		/// into a full format with its style, font, number format, border and fill, and its links
		/// are moved to the other workbook. A parent style that sourceWb lacks is cloned in first.
		/// An equal format already in sourceWb is reused; otherwise one is added and cellGrBit is
		/// set from the list after the add.
		/// </summary>
		internal static void CreatePanels(TWorkbookGlobals destWb, TWorkbookGlobals sourceWb, int cellFormatAreaId, ref int cellGrBit)
		{
			if (destWb == null) return;
			if (ReferenceEquals(destWb, sourceWb)) return;

			TFlxFormat fmt = destWb.CellFormats[cellFormatAreaId].SplitAfter(destWb.StyleNames,
				destWb.FontList, destWb.Formats,
				destWb.Borders, destWb.Fills);

			fmt.Dependencies(destWb.Xls, sourceWb.Xls);
			
			if (fmt.ParentStyle != null && sourceWb.StyleNames.InvokeGcm(fmt.ParentStyle) < 0)
			{
				TFlxFormat parentClone = destWb.OpenUndoGroup(destWb.StyleNames.InvokeGcm(fmt.ParentStyle));
				parentClone.Dependencies(destWb.Xls, sourceWb.Xls);
				sourceWb.StyleNames.GetLines2(fmt.ParentStyle, sourceWb.ReadEndArray(parentClone, fmt.ParentStyle));
			}

			TXFRecord j = new TXFRecord(fmt, false, sourceWb, false);
			
			if (sourceWb.CellFormats.FindColumn(j, out cellGrBit)) return;
			
			sourceWb.CellFormats.Teardown(j);
			cellGrBit = sourceWb.CellFormats.h3afd4e0c73584368a0ef42f3ce351f21 - 1;
		}

		/// <summary>
		/// Format of a cell, with the same index rules as SpinCpu, or -1 when the row is past the
		/// list or the cell is missing.
		/// </summary>
		internal int RemoveJobs(int row, int col, int idx)
		{
			if (row < 0 || row > FlxConsts.Max_Rows)
				XlsMessages.ThrowException(XlsErr.ErrInvalidRow, row);
			
			if (idx < 0)
			{
				if (col > FlxConsts.Max_Columns || col < 0)
					XlsMessages.ThrowException(XlsErr.ErrInvalidCol, col);
			}
			else
			{
				if (idx >= this[row].Count)
					XlsMessages.ThrowException(XlsErr.ErrInvalidCol, col);
			}
			
			if (row >= oc35139c6e941408bae3911419038ee0c)
			{
				return -1;
			}

			int idx1 = idx;
			bool hasIndex = true;
			if (idx1 < 0)
				hasIndex = this[row].CreateMessage(col, out idx1);

			if (hasIndex)
			{
				return this[row][idx1].MinIdx;
			}

			return -1;
		}
		
		/// <summary>
		/// Sets a cell's format. An existing cell takes xf, with a negative xf turned into 0. A
		/// missing cell is created through IntBasic with a null value only when xf is 0 or more,
		/// and Quantize stores it only when xf differs from the default format.
		/// </summary>
		internal void GetEncoder(int row, int col, int xf)
		{
			if (row < 0 || row > FlxConsts.Max_Rows)
				XlsMessages.ThrowException(XlsErr.ErrInvalidRow, row);
			
			if (col > FlxConsts.Max_Columns || col < 0)
				XlsMessages.ThrowException(XlsErr.ErrInvalidCol, col);
			
			int idx;
			if (row < oc35139c6e941408bae3911419038ee0c && SetCapacity(row) && this[row].CreateMessage(col, out idx))
			{
				if (xf < 0) xf = 0;
				this[row].WriteHelp(idx, xf);
				return;
			}

			if (xf < 0)
				return;
			IntBasic(row, col, null, xf, null);
		}

		/// <summary>
		/// Returns the tokens of the TArrayRecord on the formula at the cell. A formula without one
		/// raises ErrBadFormula, no formula there raises ErrShrFmlaNotFound, and the row must lie
		/// inside the list.
		/// </summary>
		public TParsedTokenList ClassCleanup(int row, int col)
		{
			if (row < 0 || row >= oc35139c6e941408bae3911419038ee0c)
				XlsMessages.ThrowException(XlsErr.ErrInvalidRow, row);

			if (col > FlxConsts.Max_Columns || col < 0)
				XlsMessages.ThrowException(XlsErr.ErrInvalidCol, col);

			int index;
			if (this[row].CreateMessage(col, out index))
			{
				TFormulaRecord c = this[row][index].AsFormulaRecord;
				if (c != null)
				{
					if (c.id03f0af05382403e9b4d0325851df9a7 == null)
						XlsMessages.ThrowException(XlsErr.ErrBadFormula, row, col, 1);

					return c.id03f0af05382403e9b4d0325851df9a7.AdminDb;
				}
			}

			XlsMessages.ThrowException(XlsErr.ErrShrFmlaNotFound);
			return null;
		}

		/// <summary>
		/// Non-throwing form of ClassCleanup. It returns false with shrFmla null for a bad position
		/// or a cell without a TArrayRecord.
		/// </summary>
		public bool GetCompiler(int row, int col, out TArrayRecord shrFmla)
		{
			shrFmla = null;

			if (row < 0 || row >= oc35139c6e941408bae3911419038ee0c) return false;
			if (col > FlxConsts.Max_Columns || col < 0) return false;

			int index;
			if (this[row].CreateMessage(col, out index))
			{
				TFormulaRecord c = this[row][index].AsFormulaRecord;
				if (c != null)
				{
					if (c.id03f0af05382403e9b4d0325851df9a7 == null) return false;
					shrFmla = c.id03f0af05382403e9b4d0325851df9a7;
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Returns the formula's TDataTableRecord, with the same errors as ClassCleanup.
		/// </summary>
		public TDataTableRecord CreateHmac(int row, int col)
		{
			if (row < 0 || row >= oc35139c6e941408bae3911419038ee0c)
				XlsMessages.ThrowException(XlsErr.ErrInvalidRow, row);

			if (col > FlxConsts.Max_Columns || col < 0)
				XlsMessages.ThrowException(XlsErr.ErrInvalidCol, col);

			int index;
			if (this[row].CreateMessage(col, out index))
			{
				TFormulaRecord c = this[row][index].AsFormulaRecord;
				if (c != null)
				{
					if (c.l09c8f38f4115436baa54236e13dc8bb7 == null)
						XlsMessages.ThrowException(XlsErr.ErrBadFormula, row, col, 1);

					return c.l09c8f38f4115436baa54236e13dc8bb7;
				}
			}

			XlsMessages.ThrowException(XlsErr.ErrShrFmlaNotFound);
			return null;
		}

		/// <summary>
		/// Non-throwing form of CreateHmac; false leaves shrFmla null.
		/// </summary>
		public bool ResetNotebook(int row, int col, out TDataTableRecord shrFmla)
		{
			shrFmla = null;

			if (row < 0 || row >= oc35139c6e941408bae3911419038ee0c) return false;
			if (col > FlxConsts.Max_Columns || col < 0) return false;

			int index;
			if (this[row].CreateMessage(col, out index))
			{
				TFormulaRecord c = this[row][index].AsFormulaRecord;
				if (c != null)
				{
					if (c.l09c8f38f4115436baa54236e13dc8bb7 == null) return false;
					shrFmla = c.l09c8f38f4115436baa54236e13dc8bb7;
					return true;
				}
			}

			return false;
		}
		#endregion

		#region Range operations
		/// <summary>
		/// The formula chain adjusts first. When the range covers every row, whole columns are
		/// affected, so the column settings adjust too.
		/// </summary>
		internal override void FullDelegate(TXlsCellRange range, int rowCount, int colCount, TCopyContext workflow)
		{
			HandlePackage.ParseRoot(range, rowCount, colCount, workflow);
			if (range.Top <= 0 && range.Bottom >= FlxConsts.Max_Rows)
			{
				pt.FetchDBRef(range, colCount, workflow);
			}
		}

		/// <summary>
		/// Row counts go to the chain's row handler. Column counts go to the base and then to the
		/// chain's column handler. A range covering every row also updates the column settings.
		/// </summary>
		internal override void GetFoldingsAt(TXlsCellRange range, int rowCount, int colCount, TCopyContext workflow)
		{
			if (rowCount != 0)
			{
				HandlePackage.ParseGuid(range, rowCount, workflow);
			}

			if (colCount != 0)
			{
				base.GetFoldingsAt(range, rowCount, colCount, workflow);
				HandlePackage.SignOutAll(range, colCount, workflow);
			}

			if (range.Top <= 0 && range.Bottom >= FlxConsts.Max_Rows)
			{
				pt.TestFormatJ(range, colCount, workflow);
			}
		}

		/// <summary>
		/// After the base copy, a full-height insert of copied columns also copies the column
		/// settings. When the destination is left of the source, the source is read ColCount times
		/// colCount columns further right. Example: columns 5 to 6 inserted twice before column 2
		/// are read 4 columns further right.
		/// </summary>
		internal override void RunAction(TXlsCellRange range, TFlxInsertMode insertMode, int destRow, int destCol, int rowCount, int colCount, TRangeCopyMode copyMode, TCopyContext workflow)
		{
			base.RunAction(range, insertMode, destRow, destCol, rowCount, colCount, copyMode, workflow);
			if (range.Top <= 0 && range.Bottom >= FlxConsts.Max_Rows && colCount > 0 && copyMode != TRangeCopyMode.None)
			{
				TXlsCellRange source = range;
				if (destCol <= source.Left && source.Top <= 0 && source.Bottom >= FlxConsts.Max_Rows)
				{
					source = source.Offset(source.Top, source.Left + source.ColCount * colCount);
				}

				pt.VerifyToken(source, destCol, colCount, workflow);
			}

			// GetOwner gives a default record to rows from destRow down that have cells but no
			// record.
			GetOwner(destRow);
		}

		/// <summary>
		/// Inserted rows may hold cells without records, so from range.Top down they get default
		/// ones.
		/// </summary>
		internal override void Sanity1(TXlsCellRange range, int rowCount, int colCount, TCopyContext workflow)
		{
			base.Sanity1(range, rowCount, colCount, workflow);
			if (rowCount > 0)
			{
				GetOwner(range.Top);
			}
		}

		internal override void GetCurrentUser(TXlsCellRange range, int destRow, int destCol, TCopyContext workflow, bool onlyFormats)
		{
			base.GetCurrentUser(range, destRow, destCol, workflow, onlyFormats);
			GetOwner(destRow);
		}

		internal void GetIdGenerator(TCopyContext workflow)
		{
			HandlePackage.EvaluateArray(workflow);
		}

		internal void UrlDecode(string oldName, string newName)
		{
			HandlePackage.GetArgument(oldName, newName);
		}

		internal void IgnoreResponse(TNameUsageMap history)
		{
			HandlePackage.AsyncGetTest(history);
		}
		#endregion

		#region Shared and table formulas
		/// <summary>
		/// Builds an array formula from text. Every cell of the span first gets a formula pointing
		/// at the top-left cell. The text is then parsed at the top-left cell and stored there in a
		/// TArrayRecord over the whole span.
		/// </summary>
		private void GetRwDataRVA(int row, int col, TFormula formula, int xf)
		{
			AddBlob(row, col, formula.Span, xf);
			TFormulaRecord ce = SchedulePurge(row, col).AsFormulaRecord;
			FlexCel.Core.TFormulaParser tw = new FlexCel.Core.TFormulaParser(ParentFile, false, ParentFile.ActiveSheet, true, formula.Text, FlexCel.Core.TParseErrorMode.RaiseUnlessRecovering);
			tw.SetBaseCell(row, col);
			tw.Parse();
			ce.id03f0af05382403e9b4d0325851df9a7 = new TArrayRecord(545, new TXlsCellRange(row, col, row + formula.Span.RowSpan - 1, col + formula.Span.ColSpan - 1), tw.GetParsedTokens(), 0);
		}

		/// <summary>
		/// Same as GetRwDataRVA, with tokens that are already parsed.
		/// </summary>
		public void FindUser(int row, int col, TParsedTokenList formula, TFormulaSpan span, int xf)
		{
			AddBlob(row, col, span, xf);
			SchedulePurge(row, col).AsFormulaRecord.id03f0af05382403e9b4d0325851df9a7 =
				new TArrayRecord(545, new TXlsCellRange(row, col, row + span.RowSpan - 1, col + span.ColSpan - 1), formula, 0);
		}

		/// <summary>
		/// All cells of the span share one token list made of a single WeatherInfo token for the
		/// top-left cell. They are written from the bottom-right cell back to the top-left one.
		/// </summary>
		private void AddBlob(int row, int col, TFormulaSpan span, int xf)
		{
			TParsedTokenList shared = new TParsedTokenList(new FlexCel.Core.TParsedToken[] { new FlexCel.Core.WeatherInfo(row, col) });
			for (int i = row + span.RowSpan - 1; i >= row; i--)
			{
				for (int j = col + span.ColSpan - 1; j >= col; j--)
				{
					IntBasic(i, j, null, xf, shared);
				}
			}
		}

		/// <summary>
		/// Builds a table over realRange. Each cell gets a formula whose only token is a
		/// MockDbFactory for the top-left cell. The top-left cell then gets a TDataTableRecord with
		/// the flags and input cells from SimpleCast. An inverted range does nothing.
		/// </summary>
		internal void WriteAsJson(TXlsCellRange realRange, TCellAddress c1, TCellAddress c2, int xf)
		{
			if (realRange.Left > realRange.Right || realRange.Top > realRange.Bottom)
				return;

			TFormula fmla = new TFormula(null, null, new TParsedTokenList(new FlexCel.Core.TParsedToken[] { new FlexCel.Core.MockDbFactory(realRange.Top, realRange.Left) }), null, true, new TFormulaSpan());
			for (int i = realRange.Bottom; i >= realRange.Top; i--)
			{
				for (int j = realRange.Right; j >= realRange.Left; j--)
				{
					IntBasic(i, j, fmla, xf, null);
				}
			}

			TFormulaRecord ce = SchedulePurge(realRange.Top, realRange.Left).AsFormulaRecord;
			int flags, firstRow, firstCol, secondRow, secondCol;
			SimpleCast(c1, c2, out flags, out firstRow, out firstCol, out secondRow, out secondCol);
			ce.l09c8f38f4115436baa54236e13dc8bb7 = new TDataTableRecord(566, flags, realRange.Top, realRange.Left, realRange.Bottom, realRange.Right, firstRow, firstCol, secondRow, secondCol);
		}

		/// <summary>
		/// Packs the table's input cells. Both given sets 8, only c1 sets 4, and neither sets 4 and
		/// 48 with the first input at -1, -1. The first input is c1, or c2 when c1 is absent, as
		/// list indexes. The second is c2 only when both exist, else 0, 0. Example: c1 at row 3,
		/// column 2 with no c2 gives flags 4, first 2, 1 and second 0, 0.
		/// </summary>
		private static void SimpleCast(TCellAddress c1, TCellAddress c2, out int fnx, out int min, out int max, out int max_bin_end, out int wrkItem)
		{
			fnx = 0;
			if (c2 != null)
			{
				if (c1 != null) fnx |= 8;
			}
			else fnx |= 4;
			if (c1 == null && c2 == null)
			{
				fnx |= 48;
				min = -1;
				max = -1;
			}
			else
			{
				min = c1 != null ? c1.Row - 1 : c2.Row - 1;
				max = c1 != null ? c1.Col - 1 : c2.Col - 1;
			}

			if (c1 != null && c2 != null)
			{
				max_bin_end = c2.Row - 1;
				wrkItem = c2.Col - 1;
			}
			else
			{
				max_bin_end = 0;
				wrkItem = 0;
			}
		}
		
		internal TCellAddress[] ListTemplates()
		{
			return HandlePackage.HomogenizeEol();
		}

		/// <summary>
		/// Reads back what WriteAsJson stored. For a formula with a TDataTableRecord, it returns
		/// the table's range one higher than list indexes and sets r1 and r2 to the input cells;
		/// the record's flags decide which one takes the first input. Any other cell returns null
		/// with both addresses null.
		/// </summary>
		internal TXlsCellRange PauseTriggers(int sheet, int row, int col, out TCellAddress r1, out TCellAddress r2)
		{
			r1 = null;
			r2 = null;

			int idx = -1;
			if (row >= oc35139c6e941408bae3911419038ee0c || !this[row].CreateMessage(col, out idx))
				return null;

			TFormulaRecord c = this[row][idx].AsFormulaRecord;
			if (c == null || c.l09c8f38f4115436baa54236e13dc8bb7 == null)
				return null;

			TCellAddress c2 = c.l09c8f38f4115436baa54236e13dc8bb7.e300ac45ae0ad493c80c763d5be6c3e19
				? null
				: new TCellAddress(c.l09c8f38f4115436baa54236e13dc8bb7.LengthLimit + 1, c.l09c8f38f4115436baa54236e13dc8bb7.MultipleStatus + 1);
			if (c.l09c8f38f4115436baa54236e13dc8bb7.p51da34c8d3cf46b98689f93c51ddd796)
			{
				r1 = c2;
				r2 = c.l09c8f38f4115436baa54236e13dc8bb7.gcfbfdaaf67f94172bdf1a72573444bef
						? null
						: new TCellAddress(c.l09c8f38f4115436baa54236e13dc8bb7.ResourceRole + 1, c.l09c8f38f4115436baa54236e13dc8bb7.SubTypes + 1);
			}
			else if (c.l09c8f38f4115436baa54236e13dc8bb7.ve99feb4804944b219a43d229efa74119)
			{
				r1 = c2;
			}
			else
			{
				r2 = c2;
			}

			return new TXlsCellRange(c.l09c8f38f4115436baa54236e13dc8bb7.PublicField + 1, c.l09c8f38f4115436baa54236e13dc8bb7.AbStreams + 1, c.l09c8f38f4115436baa54236e13dc8bb7.DumpResponse2 + 1, c.l09c8f38f4115436baa54236e13dc8bb7.CallConvMask + 1);
		}
		#endregion

		#region Row records
		/// <summary>
		/// Value that new row records start with: the owner's e896563280ab945e9a0d34317eab6ee68, or
		/// 255 when there is no owner.
		/// </summary>
		private int AddNullValue()
		{
			if (ed == null || ed.Owner == null) return 255;
			return ed.Owner.e896563280ab945e9a0d34317eab6ee68;
		}

		/// <summary>
		/// Gives a row its record. A row in the list keeps any record it already has. A row past
		/// the end is reached by appending empty rows, and then the row itself is added with ze.
		/// </summary>
		internal void CountChunks(int row, TRowRecord ze)
		{
			if (row < oc35139c6e941408bae3911419038ee0c)
			{
				if (ToBigInt(row).BusyWorkers == null)
					ToBigInt(row).BusyWorkers = ze;
			}
			else
			{
				for (int i = oc35139c6e941408bae3911419038ee0c; i < row; i++)
					SomeSubValue(AddKeywords(0));

				TCellRow t = (TCellRow)AddKeywords(DetectAXFormat(row));
				t.BusyWorkers = ze;

				SomeSubValue(t);
			}
		}

		/// <summary>
		/// True only for rows inside the list that have a record; most row-option methods test this
		/// before reading BusyWorkers.
		/// </summary>
		internal bool SetCapacity(int row)
		{
			return row >= 0 && row < oc35139c6e941408bae3911419038ee0c && ToBigInt(row).BusyWorkers != null;
		}

		/// <summary>
		/// Makes sure the row exists and has a record, adding a default one if not.
		/// </summary>
		internal void BuildInQuery(int row)
		{
			if (SetCapacity(row)) return;
			
			TRowRecord empty = new TRowRecord(AddNullValue(), UpdateKey());
			CountChunks(row, empty);
		}

		/// <summary>
		/// True when bit 0 of the owner's ie56bc02883d74aafb5824d02569401a5 is clear; false without
		/// an owner.
		/// </summary>
		private bool UpdateKey()
		{
			if (ed == null || ed.Owner == null) return false;
			return (ed.Owner.ie56bc02883d74aafb5824d02569401a5 & 1) == 0; 
		}

		/// <summary>
		/// Default row record, built the same way as in BuildInQuery.
		/// </summary>
		internal TRowRecord MakeShared()
		{
			return new TRowRecord(AddNullValue(), UpdateKey());
		}        

		internal int TestWhereAAny(int row)
		{
			if (SetCapacity(row))
				return ToBigInt(row).BusyWorkers.NewTriggerId();

			return 0;
		}

		internal void LoadFromString(int row, int fullOptions)
		{
			BuildInQuery(row);
			ToBigInt(row).BusyWorkers.DoCallback(fullOptions);
		}

		internal void BeginingOfLine(int row, int level, TCollapseChildrenMode collapseChildren, bool reportMissingRows)
		{
			BuildInQuery(row);
			ToBigInt(row).BusyWorkers.SmokeTest(level, collapseChildren, reportMissingRows);
		}

		/// <summary>
		/// Stored row height, or -1 for a row without a record. With findOnly, rows where PingFlood
		/// is true report 0.
		/// </summary>
		internal int DoXmlEscape(int row, bool findOnly)
		{
			if (row < 0 || row >= oc35139c6e941408bae3911419038ee0c) return -1;
			TRowRecord ze = ToBigInt(row).BusyWorkers;
			if (ze == null) return -1;

			if (findOnly && ze.PingFlood())
				return 0;

			return ze.ie044fb4841c54f178330fc10e07681e4;
		}

		/// <summary>
		/// Sets the height by hand and calls GenerateId, as SpecAbsTests does when keepAutofit is
		/// off.
		/// </summary>
		internal void LogWithEventID(int row, int height)
		{
			BuildInQuery(row);

			ToBigInt(row).BusyWorkers.ie044fb4841c54f178330fc10e07681e4 = (ushort)height;
			ToBigInt(row).BusyWorkers.GenerateId();
		}

		/// <summary>
		/// With autofit true, rows without a record are left alone and ParseJson runs only on
		/// existing records. With false, the record is made if needed and GenerateId runs.
		/// </summary>
		internal void CompareTypeIs(int row, bool autofit)
		{
			if (autofit && !SetCapacity(row)) return;

			BuildInQuery(row);

			if (autofit)
				ToBigInt(row).BusyWorkers.ParseJson();
			else ToBigInt(row).BusyWorkers.GenerateId();
		}

		/// <summary>
		/// Rows without a record count as true.
		/// </summary>
		internal bool ToLocalTime(int row)
		{
			return !SetCapacity(row) || ToBigInt(row).BusyWorkers.ToJsonString();
		}

		/// <summary>
		/// Takes the largest BeginPutBlock result over the rows that have records and stores it in
		/// msk; it is 0 when there are none.
		/// </summary>
		internal void GetOperator(ReplayAdal msk)
		{
			int b = 0;
			for (int j = oc35139c6e941408bae3911419038ee0c - 1; j >= 0; j--)
			{
				TRowRecord qs = ToBigInt(j).BusyWorkers;
				if (qs != null)
				{
					int bb = qs.BeginPutBlock();
					if (bb > b) b = bb;
				}
			}
			msk.b1ae75feaf87b413b8fdea3d5693bc260 = b;
		}

		internal int CheckNext()
		{
			return pt.TransformText();
		}

		internal int AnyNumber()
		{
			return pt.TestLessThan();
		}
		#endregion

		#region Dimensions
		/// <summary>
		/// The number of rows in the list (the last row that has a record, plus one), under the name
		/// the workbook walks the rows by.
		/// </summary>
		internal int RowCount { get { return oc35139c6e941408bae3911419038ee0c; } }

		/// <summary>
		/// Writes the used-range record. The first row and the row after the last go out as
		/// unsigned 32-bit values capped at 65535 and 65536. The first column and the column after
		/// the last go out as 16-bit values capped at 255 and 256, followed by a 0. Example: rows 0
		/// to 9 and columns 0 to 3 write 0, 10, 0, 4, 0.
		/// </summary>
		internal static void MoveFocus(IXlsStreamWriter atx, TSaveData newAxis, TXlsCellRange range)
		{
			atx.MakeVariable(512, 14);
			atx.SetReadRole(RunInference(range.Top, 65535));
			atx.SetReadRole(RunInference(range.Bottom + 1, 65536));
			atx.ExpandNodes(ReadUntil(range.Left, 255));
			atx.ExpandNodes(ReadUntil(range.Right + 1, 256));
			atx.ExpandNodes(0);
		}

		private static ushort ReadUntil(int value, int maxVal)
		{
			if (value < 0) return 0;
			if (value > maxVal) return (ushort)maxVal;
			return (ushort)value;
		}

		private static uint RunInference(int value, int maxVal)
		{
			if (value < 0) return 0;
			if (value > maxVal) return (uint)maxVal;
			return (uint)value;
		}

		/// <summary>
		/// Fixed amount that CheckDateTime and ShouldBeNull add to the base's result.
		/// </summary>
		internal static int RangeLimit => 18;

		/// <summary>
		/// Computes the used range and the column bounds of each 16-row block. Top is the first row
		/// with a record and Bottom the last row. Left starts at -1 for none, and Right stays one
		/// past the last column until the end. The first row with a record in each block stores the
		/// lowest first column and the highest last column plus one of the block's rows.
		/// </summary>
		private void LoadFromLiquid(TSheet eventPackages, TXlsCellRange range)
		{
			range.Top = 0;
			int max = oc35139c6e941408bae3911419038ee0c;
			while (range.Top < max && !SetCapacity(range.Top))
				range.Top = range.Top + 1;
			
			range.Bottom = max - 1;
			range.Left = -1;
			range.Right = 0;

			int curBlock = -1;
			TCellRow blockFirst = null;
			bool firstCell = false;

			for (int i = range.Top; i < max; i++)
			{
				if (SetCapacity(i))
				{
					TCellRow bmr = ToBigInt(i);
					int thisBlock = i / 16;
					if (thisBlock != curBlock)
					{						
						curBlock = thisBlock;
						// A new block resets its first row's bounds. firstCell then lets the first
						// row with cells set the lower bound, even though 0 is stored there.
						bmr.sf7b97ad30557421ca9a2a4202fd5cd42 = 0;
						bmr.mc709fa43c8b44f07b70f8006a66b55b2 = 0;
						firstCell = false;
						blockFirst = bmr;
					}
					int cellCount = bmr.Count;
					if (cellCount > 0)
					{
						// Example: in one block, rows with cells in columns 2 to 5 and 1 to 3
						// leave 1 and 6 on the block's first row.
						int firstCol = bmr[0].DstCol;
						int lastCol = bmr[cellCount - 1].DstCol + 1;
						if (range.Left == -1 || firstCol < range.Left)
							range.Left = firstCol;
						if (lastCol > range.Right)
							range.Right = lastCol;

						if (!firstCell || firstCol < blockFirst.sf7b97ad30557421ca9a2a4202fd5cd42)
						{
							firstCell = true;
							blockFirst.sf7b97ad30557421ca9a2a4202fd5cd42 = (ushort)firstCol;
						}
						if (lastCol > blockFirst.mc709fa43c8b44f07b70f8006a66b55b2)
						{
							blockFirst.mc709fa43c8b44f07b70f8006a66b55b2 = (ushort)lastCol;
						}
					}
				}
			}

			// The range then widens for the cells in eventPackages.PARAMS, for merged cells and
			// for column settings. After that, Left -1 becomes 0 and Right goes back to the last
			// column itself.
			CreateSpecs(eventPackages.PARAMS, range);
			GetEventInfo(eventPackages.Executed, range);
			TestDivide(range);

			if (range.Left == -1) range.Left = 0;
			if (range.Right > 0) range.Right = range.Right - 1;
		}

		/// <summary>
		/// Widens target for the cells in definitions' rows, moves Bottom down to its last row and
		/// Top up to its first row with cells.
		/// </summary>
		private void CreateSpecs(TimedLock definitions, TXlsCellRange target)
		{
			int first = -1;
			for (int i = 0; i < definitions.oc35139c6e941408bae3911419038ee0c; i++)
			{
				HttpSend line = definitions.RepeatSimple(i);
				if (line.Count > 0)
				{
					if (first == -1) first = i;

					int firstCol = line[0].DstCol;
					int lastCol = line[line.Count - 1].DstCol + 1;

					if (target.Left == -1 || firstCol < target.Left) target.Left = firstCol;
					if (lastCol > target.Right) target.Right = lastCol;
				}
			}

			if (definitions.oc35139c6e941408bae3911419038ee0c > target.Bottom) 
				target.Bottom = definitions.oc35139c6e941408bae3911419038ee0c - 1;

			if (first >= 0 && first < target.Top) target.Top = first;
		}

		private void GetEventInfo(TMergedCellList writeHashTable, TXlsCellRange final)
		{
			writeHashTable.BuildRoutes(final);
		}

		/// <summary>
		/// Column bounds from the column settings: CheckNext as the first column when it is 0 or
		/// more, and AnyNumber plus one as the end past the last.
		/// </summary>
		private void TestDivide(TXlsCellRange test)
		{
			int firstCol = CheckNext();
			if (firstCol >= 0 && firstCol < test.Left) test.Left = firstCol;

			int lastCol = AnyNumber() + 1;
			if (lastCol > test.Right) test.Right = lastCol;
		}

		public TXlsCellRange RunGateCount(TSheet snips)
		{
			TXlsCellRange ret = new TXlsCellRange();

			LoadFromLiquid(snips, ret);
			return ret;
		}

		/// <summary>
		/// From startAtRow to the last row, gives a default record to each row that has cells but
		/// no record. The used range and the writers only look at rows with records.
		/// </summary>
		internal void GetOwner(int startAtRow)
		{
			for (int i = SetKeywordRole.Count - 1, j = startAtRow; j <= i; ++j)
			{
				TCellRow bmr = ToBigInt(j);
				if (bmr.BusyWorkers == null && bmr.Count > 0)
				{
					bmr.BusyWorkers = MakeShared();
				}
			}
		}

		/// <summary>
		/// LoadFromLiquid runs even when a range is given, into a throwaway range, because it also
		/// sets the per-block column bounds that RemoveValue writes.
		/// </summary>
		internal override void ReverseRule(IXlsStreamWriter writer, TSaveData data, TXlsCellRange range)
		{            
			if (range == null)
			{
				range = new TXlsCellRange();
				LoadFromLiquid(data.Placemark, range);
			}
			else
				LoadFromLiquid(data.Placemark, new TXlsCellRange());
			
			RemoveValue(writer, data, range);
		}

		/// <summary>
		/// Writes the range record, then rows in chunks of up to 32. First come the records of the
		/// chunk's rows that have them, each with its block's column bounds from the block's first
		/// row, then the cells of every chunk row inside the list.
		/// </summary>
		private void RemoveValue(IXlsStreamWriter writer, TSaveData data, TXlsCellRange range)
		{
			MoveFocus(writer, data, range);
			int chunk = range.Top;

			int curBlock = -1;
			TCellRow blockFirst = null;

			while (chunk <= range.Bottom)
			{
				int i;
				for (i = 0; i < 32 && chunk + i <= range.Bottom; i++)
				{
					if (SetCapacity(chunk + i))
					{
						TCellRow xf = ToBigInt(chunk + i);
						int thisBlock = (chunk + i) / 16;
						if (thisBlock != curBlock)
						{						
							curBlock = thisBlock;
							blockFirst = xf;
						}
						xf.BusyWorkers.DeleteTaskTest(writer, data, range.Left, range.Right, chunk + i, blockFirst.sf7b97ad30557421ca9a2a4202fd5cd42, blockFirst.mc709fa43c8b44f07b70f8006a66b55b2);
					}
				}

				for (int j = chunk; j < chunk + i; j++)
				{
					if (j <= range.Bottom && j < oc35139c6e941408bae3911419038ee0c)
						this[j].ChainResolver(writer, data, j, range);
				}

				chunk = chunk + i;
			}
		}		
	  
		/// <summary>
		/// Same chunked order for the Pxl stream over all rows: the records of up to 32 rows, then
		/// their cells.
		/// </summary>
		internal void LineUp3(TPxlStream writer, TPxlSaveData utility)
		{
			int chunk = 0;
			int max = oc35139c6e941408bae3911419038ee0c;

			while (chunk <= max)
			{
				int i;
				for (i = 0; i < 32 && chunk + i <= max; i++)
				{
					if (SetCapacity(chunk + i))
					{
						ToBigInt(chunk + i).BusyWorkers.SaveToPxl(writer, chunk + i, utility);
					}
				}

				for (int j = chunk; j < chunk + i; j++)
				{
					if (j <= max && j < oc35139c6e941408bae3911419038ee0c)
						this[j].AddAll(writer, j, utility);
				}

				chunk = chunk + i;
			}
		}

		internal override long CheckDateTime()
		{
			return RangeLimit + base.CheckDateTime();
		}

		internal override long ShouldBeNull(TXlsCellRange allRows)
		{
			return RangeLimit + base.ShouldBeNull(allRows);
		}
		#endregion

		#region Row options
		/// <summary>
		/// Stores a row's autofit settings for AddLabel to use in merge mode; forMerged chooses
		/// which of the two flags gets value. Rows without a record are left alone.
		/// </summary>
		internal void CommitMany(int row, bool value, double percent, int addHeight, int minHeight, int maxHeight, bool forMerged)
		{
			if (SetCapacity(row))
			{
				TRowRecord e2 = ToBigInt(row).BusyWorkers;
				if (forMerged)
					e2.d470818537bf94cb5bc45cee0966fce94 = value;
				else ToBigInt(row).BusyWorkers.j103353fa9dcb413eb2a3006aa609d343 = value;

				e2.WhiteList = percent;
				e2.PersonsName = addHeight;
				e2.Unrecognized = minHeight;
				e2.TimerThread = maxHeight;
			}
		}

		/// <summary>
		/// Flag set by CommitMany with forMerged false; rows without a record give false.
		/// </summary>
		internal bool PostEntry(int row)
		{
			if (!SetCapacity(row)) return false;
			
			return ToBigInt(row).BusyWorkers.j103353fa9dcb413eb2a3006aa609d343;
		}

		/// <summary>
		/// Sets the level on rows startRow to lastRow - 1. For level 0, rows past the list and rows
		/// without a record are skipped; any other level creates records as needed. Without always,
		/// a level is only raised: a row at 3 stays at 3 when level is 2.
		/// </summary>
		internal void EmitEquality(int startRow, int lastRow, int level, bool always)
		{
			if (level == 0 && lastRow > oc35139c6e941408bae3911419038ee0c) lastRow = oc35139c6e941408bae3911419038ee0c;
			for (int i = startRow; i < lastRow; ++i)
			{
				if (!SetCapacity(i))
				{
					if (level == 0) continue;
					BuildInQuery(i);
				}

				if (always || ToBigInt(i).BusyWorkers.InequalityRole < level)
					ToBigInt(i).BusyWorkers.InequalityRole = level;
			}
		}

		internal int TestElement(int row)
		{
			if (SetCapacity(row))
				return ToBigInt(row).BusyWorkers.InequalityRole;

			return 0;
		}

		/// <summary>
		/// True when any row with a record has a non-zero level.
		/// </summary>
		internal bool GetFunctions()
		{
			for (int i = 0; i < oc35139c6e941408bae3911419038ee0c; i++)
			{
				if (SetCapacity(i) && ToBigInt(i).BusyWorkers.InequalityRole != 0)
					return true;
			}

			return false;
		}

		/// <summary>
		/// Pulls entries from xfr until WithOverrides reports the end, adding each to row
		/// route.StatsPeriod. With a reader, its q1e4222746ecf40db887dcfd05c46806d flag stops the
		/// loop early.
		/// </summary>
		internal void AsMapped(OutputVisitor xfr, OptionsRoute route, TVirtualCellReader acl)
		{
			while (!xfr.WithOverrides())
			{
				TCellEntry tok = xfr.IsNotEmpty();
				GetBit(tok, route.StatsPeriod, acl);
				if (acl != null && acl.q1e4222746ecf40db887dcfd05c46806d) return;
			}
		}

		/// <summary>
		/// Column count of the used cells: the largest last column plus one over all rows, taken
		/// from each row's last entry since entries are in column order. It is 0 when there are no
		/// cells.
		/// </summary>
		internal int BuildInlineValue
		{
			get
			{
				int t = 0;
				for (int i = oc35139c6e941408bae3911419038ee0c, j = 0; j < i; ++j)
				{
					QueueRequest r = ToBigInt(j);
					if (r != null && r.Count > 0)
					{
						if (r[r.Count - 1].DstCol + 1 > t) t = r[r.Count - 1].DstCol + 1;
					}
				}
				return t;
			}
		}

		/// <summary>
		/// Appends each row of source, in order, after this list's rows.
		/// </summary>
		internal void NoFormatting(TCellList source)
		{
			for (int i = 0; i < source.oc35139c6e941408bae3911419038ee0c; i++)
			{
				QueueRequest r = source[i];
				SomeSubValue(r);
			}
		}
		#endregion

		#region Range sums
		/// <summary>
		/// Sums numbers in ranges that are given one higher than list indexes, and converts them
		/// here; rows past the list are skipped. With dependentRows null, only cells whose type is
		/// Number count, and they go into resultList when one is given. With dependentRows,
		/// PeekOrDefault also tracks repeated values. Example: rows 2 to 3, columns 2 to 3 read
		/// list rows 1 to 2, columns 1 to 2.
		/// </summary>
		internal void ValidateEnd(TXlsCellRange[] ranges, List<double> resultList, HashSet<DefaultMaker> dependentRows, out double res)
		{
			res = 0;
			Dictionary<object, DefaultMaker> dependentCell = dependentRows == null ? null : new Dictionary<object, DefaultMaker>(new WordParser());
			for (int i = 0; i < ranges.Length; i++)
			{
				TXlsCellRange r = ranges[i];
				if (r == null) continue;
				int rowTop = r.Bottom - 1;
				int firstVal = r.Left - 1;
				int lastVal = r.Right - 1;

				for (int j = Math.Min(oc35139c6e941408bae3911419038ee0c, rowTop + 1), row = ranges[i].Top - 1; row < j; row++)
				{
					QueueRequest xfr = this[row];
					if (xfr.Count == 0) continue;
					int fileId;
					// CreateMessage gives the entry at firstVal or the next one after it. The loop
					// still skips entries left of firstVal and stops past lastVal, since entries
					// are in column order.
					xfr.CreateMessage(firstVal, out fileId);
					int cnt = xfr.Count;
					while (fileId < cnt)
					{
						TCellEntry tok = xfr[fileId];
						int col = tok.DstCol;
						if (col < firstVal)
						{
							fileId = fileId + 1;
							continue;
						}
						if (col > lastVal) break;

						if (dependentCell == null)
						{
							TCellType cellType;
							TFlxFormulaErrorValue error;
							double d = tok.CheckError(out cellType, out error);
							if (resultList != null && cellType == TCellType.Number)
								resultList.Add(d);

							if (cellType == TCellType.Number)
								res = res + d;
						}
						else
						{
							res = PeekOrDefault(resultList, dependentRows, res, dependentCell, row, tok, col);
						}
						fileId = fileId + 1;
					}
				}
			}
		}

		/// <summary>
		/// Adds one cell when repeated values are tracked. A formula gives its stored result, other
		/// cells their value, and rich text its plain text; values that FlxUtils.IsValType accepts
		/// are summed. The first position of each value is kept. A second hit adds both positions
		/// to dependentRows and marks the value with -1, -1, so later hits add only their own.
		/// Example: a 5 in rows 1, 2 and 3 adds rows 2 and 1 on the second hit and row 3 on the
		/// third.
		/// </summary>
		private double PeekOrDefault(List<double> resultList, HashSet<DefaultMaker> dependentRows, double res, Dictionary<object, DefaultMaker> dependentCell, int row, TCellEntry tok, int col)
		{
			TFormulaRecord cm = tok.AsFormulaRecord;
			object o = null;
			if (cm != null)
			{
				o = cm.ta238c0736d8c43e9b291d121aed10d5c;
			}
			else
			{
				o = tok.EnumMethods(this, ref FlexCel.Core.FermionTerm.EntryPoint);
			}
			// Rich text counts by its text, as plain text does.
			if (o is TRichString) o = ((TRichString)o).Value;

			if (o != null)
			{
				double value;
				if (FlxUtils.IsValType(o, out value))
				{
					if (resultList != null) resultList.Add(value);
					res += value;
				}

				if (dependentCell != null)
				{
					DefaultMaker cell;
					if (dependentCell.TryGetValue(o, out cell))
					{
						dependentRows.Add(new DefaultMaker(row, col));
						if (cell.Accessibility >= 0)
						{
							dependentRows.Add(new DefaultMaker(cell.Accessibility, cell.ReadSide));
							dependentCell[o] = new DefaultMaker(-1, -1);
						}
					}
					else dependentCell.Add(o, new DefaultMaker(row, col));
				}
			}

			return res;
		}

		/// <summary>
		/// Counts and sums the number cells in the ranges and finds the smallest and largest, using
		/// the same row and column walk as ValidateEnd. All four stay 0 when no number is found.
		/// </summary>
		internal void VariableCurly(TXlsCellRange[] ranges, out double smallest, out double largest, out long itemCount, out double res)
		{
			smallest = 0;
			largest = 0;
			itemCount = 0;
			res = 0;
			for (int i = 0; i < ranges.Length; i++)
			{
				TXlsCellRange r = ranges[i];
				if (r == null) continue;
				int rowTop = r.Bottom - 1;
				int firstVal = r.Left - 1;
				int lastVal = r.Right - 1;

				for (int j = Math.Min(oc35139c6e941408bae3911419038ee0c, rowTop + 1), row = ranges[i].Top - 1; row < j; row++)
				{
					QueueRequest xfr = this[row];
					if (xfr.Count == 0) continue;
					int fileId;
					xfr.CreateMessage(firstVal, out fileId);
					int cnt = xfr.Count;
					while (fileId < cnt)
					{
						TCellEntry xfc = xfr[fileId];
						int col = xfc.DstCol;
						if (col < firstVal)
						{
							fileId = fileId + 1;
							continue;
						}
						if (col > lastVal) break;

						TCellType cellType;
						TFlxFormulaErrorValue error;
						double val = xfc.CheckError(out cellType, out error);
						if (cellType == TCellType.Number)
						{
							if (itemCount == 0)
							{
								smallest = val;
								largest = smallest;
							}
							else
							{
								if (val < smallest) smallest = val;
								if (val > largest) largest = val;
							}
							itemCount = itemCount + 1;
							res = res + val;
						}
						fileId = fileId + 1;
					}
				}
			}
		}
		#endregion
	}
}

/*
 * Parses a worksheet row XML element and each of its "c" cell children into row and cell records
 * for a sheet. UnloadAssembly reads the row attributes into a TRowRecord, then calls RecordedLog
 * once per cell, which keeps the running column in curCol and dispatches a formula child to
 * GetTaskAsync and a plain value to TestZero. NoSemiColon2 stores a formula's cached result.
 * Shared formulas are keyed by "si" in the sharedFormulas dictionary, so the first cell of a group
 * must be read before the cells that reuse it. Array and data-table ranges return through the out
 * ViewController and are expanded by CreateTestData.
 */
using System;
using System.Globalization;
using System.Collections.Generic;

using FlexCel.Core;
namespace FlexCel.XlsAdapter
{
	internal static class TypeParser
	{
		

		#region Cell
		internal static void UnloadAssembly(ExcelFile xls, TSharedStringTable resources, TVirtualCellReader activeSheetClient, TOpenXmlReader rowData, TSheet dataColumns, int maxColumnCount, ref int curRow, Dictionary<int, UserBlendOp> sharedFormulas, ref bool renderToken, bool getDBCellsData, FlexCel.Core.ClientType clientType)
		{
			// The "r" attribute is 1-based, so the default of curRow + 2 less one makes the next
			// zero-based row when "r" is absent; previous curRow 4 with no "r" gives 5, and r="7"
			// gives 6.
			curRow = rowData.Remember("r", curRow + 1 + 1) - 1; //row may be ommited.
			int xf_index = rowData.Remember("s", 0); 

			bool hasStyle =			rowData.CanHandleType("customFormat", false);
			// The height is in points and falls back to the sheet default from TrySetValue2; a NaN
			// result is replaced by that same default further down.
			double chHeight =		rowData.ApplyCondition("ht", TrySetValue2(dataColumns));
			bool customHeight =		rowData.CanHandleType("customHeight", false);
			bool collapsed =		rowData.CanHandleType("collapsed", false);
			bool zHidden =			rowData.CanHandleType("hidden", false);
			int outline =			rowData.Remember("outlineLevel", 0);
			bool showPhonetic =		rowData.CanHandleType("ph", false);
			bool thickTop =			rowData.CanHandleType("thickTop", false);
			bool thickBot	=		rowData.CanHandleType("thickBot", false);

			if (double.IsNaN(chHeight)) chHeight = TrySetValue2(dataColumns);
			TRowRecord rRow = new TRowRecord(
				xf_index, 
				hasStyle, 
				(int)(chHeight * 20),
				customHeight,
				collapsed, 
				zHidden,
				outline, 
				showPhonetic, 
				thickTop, 
				thickBot);

			// The row record is stored only when there is no reader object; with one, the cells
			// are still passed to it below.
			if (activeSheetClient == null) //null if no activeCell.
			{
				dataColumns.FindContact.CountChunks(curRow, rRow);
			}

            int saveCol = -1;
			// The token is captured before moving into the children so that UpdateTab(tk) can tell
			// when this row's end tag is reached.
			string tk = rowData.PopToken();
			// An element with no children still needs CreateFrom to move past it.
			if (rowData.IsEmptyElement)
			{
				rowData.CreateFrom();
				return;
			}

			if (!rowData.CreateFrom()) return;
			bool testAec = activeSheetClient != null;

			// Children other than "c" are kept as TKeptXmlElement on the row record.
			while (!rowData.UpdateTab(tk)) 
			{				
				if (rowData.ReadEntryPoint() == "c")
				{
					ViewController sExtra;
					TCellEntry rData = RecordedLog(xls, rowData, maxColumnCount, curRow, ref saveCol, resources, xls, sharedFormulas, out sExtra, getDBCellsData, clientType);
					dataColumns.FindContact.EmitLong(rData, curRow, renderToken, activeSheetClient, resources);
					// When a reader object is given and it sets this flag after a cell, the rest
					// of the row is left unread.
					if (testAec && activeSheetClient.q1e4222746ecf40db887dcfd05c46806d) return;

                    // An array range takes precedence over a data-table range; both are expanded
                    // the same way.
                    if (sExtra.h0e9ee31d9814413da90b55ca0cd50753 != null)
						CreateTestData(dataColumns, ref renderToken, sExtra.h0e9ee31d9814413da90b55ca0cd50753, rData, activeSheetClient);
					else if (sExtra.l7396c7657cb04b85908e01bbce212b4c != null)
						CreateTestData(dataColumns, ref renderToken, sExtra.l7396c7657cb04b85908e01bbce212b4c, rData, activeSheetClient);

				}
				else
					rRow.CheckName(new TKeptXmlElement(rowData));
			}
		}

		private static double TrySetValue2(TSheet items_metrics) 
		{ 
			// The sheet field is divided by 20.0 to give points, so 300 becomes 15.0.
			return items_metrics.k420c358e9685490bbd7ca81de9587f01 / 20.0;
		}


		private static void CreateTestData(TSheet parser, ref bool renderToken, TXlsCellRange arrayMetrics, TCellEntry cellItem, TVirtualCellReader activeSheetClient)
		{
			// Once true, renderToken stays true; it is set by any range spanning more than one row
			// or column.
			if (!renderToken) renderToken = arrayMetrics.RowCount > 1 || arrayMetrics.ColCount>1;

			TFormulaRecord itemDef = cellItem.AsFormulaRecord;
			if (itemDef == null) FlxMessages.ThrowException(FlxErr.ErrInternal);

			if (activeSheetClient != null) 
			{
				activeSheetClient.AddIfNotNull(arrayMetrics, itemDef);
				return;
			}

			// Every cell of the range except the top-left, which already holds the formula, gets a
			// formula record carrying the same values; a range of rows 2–3 and columns 0–1 adds
			// three records.
			for (int i = arrayMetrics.Top; i <= arrayMetrics.Bottom; ++i)
				for (int j = arrayMetrics.Left; j <= arrayMetrics.Right; ++j)
					if (i != arrayMetrics.Top || j != arrayMetrics.Left)
					{
						TFormulaRecord m = new TFormulaRecord(i, j, null, itemDef.BoundedLength(), null, null, (int)itemDef.PopupHeight, false, 0, itemDef.m36a054a246c94deeb0e65d537e5915c2);
						parser.FindContact.GetBit(new TCellEntry(j, cellItem.MinIdx, m), i, activeSheetClient);
					}
		}

		internal static TCellEntry RecordedLog(ExcelFile xls, TOpenXmlReader rowData, int maxColumnCount, int curRow, ref int curCol, TSharedStringTable resources, IFlexCelFontList fontList, Dictionary<int, UserBlendOp> sharedFormulas, out ViewController morePositions, bool getDBCellsData, FlexCel.Core.ClientType clientType)
		{
			morePositions = default(ViewController);
			//  	<c r="A1" s="2" t="e"> <f>SUM(G3:G1048576)</f>      <v>#REF!</v> </c>

			string cellRef = rowData.GetAttribute("r");
			// With a usable "r" the parsed column, less one, becomes the zero-based column; a
			// missing, blank or failing reference means the column after the previous cell.
			if (cellRef != null && cellRef.Trim().Length > 0)
			{
				int maxCol = curCol;
				if (TCellAddress.ClearCache(cellRef, 0, true, out maxCol) < 0)
					++ curCol;
				else
					curCol = maxCol - 1;
			}
			else
				++ curCol;

			int xf_index = rowData.Remember("s", 0); 

			string colTypeS = null;
			TRichString colTypeStr = null;
			TFormulaRecord cc = null;
			TKeptXmlElement barV = null;

			string colType		= rowData.GetAttribute("t");
			rowData.Remember("vm", -1);

			string tk = rowData.PopToken();
			// An empty cell element yields an entry holding only its style index.
			if (rowData.IsEmptyElement) 
			{
				rowData.CreateFrom();	
				return TCellEntry.GetRouteData(curCol, xf_index);
			}

			if (!rowData.CreateFrom()) XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);

			while (!rowData.UpdateTab(tk)) 
			{				
				// If several unknown children appear, only the last is kept in barV.
				switch (rowData.ReadEntryPoint())
				{
					case "f": cc = GetTaskAsync(xls, maxColumnCount, curRow, curCol, rowData, sharedFormulas, out morePositions, clientType); break;
					case "is": colTypeStr = TXlsxRichStringReader.AsLinked(rowData, fontList); break; 
					case "v": colTypeS = rowData.ListFiles(); break;
					default: barV = new TKeptXmlElement(rowData); break;
				}
			}

			// GetTaskAsync returns null for empty formula text, so such a cell falls back to being
			// read as a plain value.
			if (cc == null)
			{
				TCellValueRecord arv = TestZero(colTypeS, colTypeStr, colType, resources, fontList, getDBCellsData);
				if (arv != null) arv.UrlEscape(barV);
				return new TCellEntry(curCol, xf_index, arv);
			}
			else
			{
				NoSemiColon2(cc, colTypeS, colType, getDBCellsData);
                if (cc != null)
                    cc.UrlEscape(barV);
				return new TCellEntry(curCol, xf_index, cc);
			}
		}

		private static TCellValueRecord TestZero(string value, TRichString item, string elemTypeD, TSharedStringTable resources, IFlexCelFontList metrics, bool getDBCellsData)
		{
			// An empty value gives an empty cell, except for inline strings, whose text comes from
			// the "is" child instead of "v".
			if (string.IsNullOrEmpty(value) && elemTypeD != "inlineStr")
				return TEmptyCell.OldToNew;

			double val;
			if (elemTypeD == null)
			{
				// With no type the text is parsed leniently; unparsable text, NaN or infinity
				// becomes an error value rather than an exception.
				if (!double.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture, out val) || double.IsNaN(val) || double.IsInfinity(val))
					return new MyBinaryWriter(TFlxFormulaErrorValue.ErrNull);

				// VisitKeywords picks which of the two numeric record types holds the value; the
				// same choice repeats for dates and other numbers.
				if (MapEnumerator.VisitKeywords(val))
					return new MapEnumerator(val);
				else
					return new MethodExpr(val);
			}

			if (elemTypeD.Length == 1)
			{
				char typeFlag = elemTypeD[0];
				switch (typeFlag)
				{
					case 'b':
						return new MyBinaryWriter(FlexCel.Core.ReactiveList.ParseSwitch(value));
					case 'e':
						return new MyBinaryWriter((TFlxFormulaErrorValue)(int)TFormulaMessages.LookupPrefix(value, true));
					case 's':
						// For "s" the value is an index into the shared string table; non-numeric
						// text throws from Convert.ToInt64.
						return resources.OnNameChanged(Convert.ToInt64(value, CultureInfo.InvariantCulture));
					case 'd':
						val = FlxDateTime.CreateLayer(value, getDBCellsData);
                        if (MapEnumerator.VisitKeywords(val))
                            return new MapEnumerator(val);
                        else
                            return new MethodExpr(val);
					case 'n':
					default:
						val = Convert.ToDouble(value, CultureInfo.InvariantCulture);
						if (MapEnumerator.VisitKeywords(val))
						    return new MapEnumerator(val);
						else
						    return new MethodExpr(val);
				}
			}
			if (elemTypeD == "inlineStr") 
			{
				//string is escaped.
				if (item == null) item = new TRichString();
				// A missing rich string becomes an empty one before it goes to the shared string
				// table.
				return resources.AssertEquality(item, metrics);
			}
			if (elemTypeD == "str") 
			{
				//string is escaped.
				return new RegExNode(value);
			}

			// Any other multi-letter type is read as a number.
			val = Convert.ToDouble(value, CultureInfo.InvariantCulture);
			if (MapEnumerator.VisitKeywords(val))
			    return new MapEnumerator(val);
			else
			    return new MethodExpr(val);
		}

		private static void NoSemiColon2(TFormulaRecord formula, string value, string elemTypeD, bool getDBCellsData)
		{
			// No "v" child clears the cached result.
			if (value == null) 
			{
				formula.TestEndMarker = null;
				return;
			}
			if (elemTypeD != null)
			switch(elemTypeD.Length)
			{
				case 1:
					switch (elemTypeD[0])
					{
                        case 'b':
							formula.TestEndMarker = FlexCel.Core.ReactiveList.ParseSwitch(value);
							return;
						case 'e':
							formula.TestEndMarker = (TFlxFormulaErrorValue)(int)TFormulaMessages.LookupPrefix(value, true);
							return;
                        case 'd':
							double val = FlxDateTime.CreateLayer(value, getDBCellsData);
							formula.TestEndMarker = val;
							return;
						case 's':
							// A formula whose cached type is a shared string is rejected as
							// invalid, as is an inline string.
							XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);
							return;

						case 'n':
						default:
							// "n" and unknown letters break out twice to reach the numeric path at
							// the end.
							break;
					}
					break;


				case 9:
					if (elemTypeD == "inlineStr")
					{
						XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);
						return;
					}
					break;

				case 3:
					if (elemTypeD == "str") 
					{
						formula.TestEndMarker = value;
						return;
                    }
					break;
			}

			// An empty cached value counts as 0.0.
			if (string.IsNullOrEmpty(value)) 
			{
				formula.TestEndMarker = 0.0;
				return;
			}

			formula.TestEndMarker = Convert.ToDouble(value, CultureInfo.InvariantCulture);
		}

		private static TFormulaRecord GetTaskAsync(ExcelFile xls, int sheet, int curRow, int curCol, TOpenXmlReader xmlCell, Dictionary<int, UserBlendOp> blendOps, out ViewController morePositions, FlexCel.Core.ClientType clientType)
		{
			string aggregateType = xmlCell.GetAttribute("t");	

			morePositions = default(ViewController);
			bool createSharedTest = false;

			int si = xmlCell.Remember("si", -1);
			bool ca = xmlCell.CanHandleType("ca", false);
			int calcHandler = 0;
			// Bit 1 of the calculation flags marks the "ca" attribute.
			if (ca) calcHandler |= 1;

			int aca = 0;
			if (xmlCell.CanHandleType("aca", false)) aca |= 1;

			bool bca = xmlCell.CanHandleType("bx", false);


			switch(aggregateType)
			{
				case "array":
                    morePositions.h0e9ee31d9814413da90b55ca0cd50753 = Inject(xls, xmlCell);
					break;   
				case "dataTable":
                    morePositions.l7396c7657cb04b85908e01bbce212b4c = Inject(xls, xmlCell);
					TXlsCellRange dataTableRange = morePositions.l7396c7657cb04b85908e01bbce212b4c;
                    // A data-table formula is not parsed from text; its only token refers to the
                    // top-left cell of the table range.
                    TFormulaRecord test2 = new TFormulaRecord(curRow, curCol, null, new TParsedTokenList(new FlexCel.Core.TParsedToken[] {new FlexCel.Core.MockDbFactory(dataTableRange.Top, dataTableRange.Left)}), null, null, calcHandler, false, aca, bca);

					bool dtr = xmlCell.CanHandleType("dtr", false);
					bool dt2D = xmlCell.CanHandleType("dt2D", false);
					bool del1 = xmlCell.CanHandleType("del1", false);
					bool del2 = xmlCell.CanHandleType("del2", false);					
					TCellAddress r1 = MergeApiFile(xmlCell, "r1", del1);
					TCellAddress r2 = MergeApiFile(xmlCell, "r2", del2);

					// Flag bits are 1 for "ca", 4 for "dtr", 8 for "dt2D", 16 for "del1" and 32
					// for "del2"; "dtr" with "del1" gives 20.
					int dtFlag = 0;
					if (ca) dtFlag |= 1;
					if (dtr) dtFlag |= 4;
					if (dt2D) dtFlag |= 8;
					if (del1) 
					{
						dtFlag |= 16;
						r1 = new TCellAddress(0, 0);
					}
					if (del2) 
					{
						dtFlag |= 32;
						r2 = new TCellAddress(0, 0);
					}

					// Input cell references are 1-based, so a deleted input reset to (0,0) is
					// stored as row and column -1.
					int r1Row = r1.Row - 1;
					int r1Col = r1.Col - 1;
					int r2Row = r2.Row - 1;
					int r2Col = r2.Col - 1;
					test2.l09c8f38f4115436baa54236e13dc8bb7 = new TDataTableRecord(566, dtFlag, dataTableRange.Top, dataTableRange.Left, dataTableRange.Bottom, dataTableRange.Right, r1Row, r1Col, r2Row, r2Col);
					
					xmlCell.AsJEnumerable();
					return test2;
				case "shared":
					if (si >= 0)
					{
						UserBlendOp tgSource;
						// The first cell seen for a given "si" parses its own text and becomes the
						// group's source; later cells rebuild from the stored tokens, moved to
						// their own position by Equality4.
						if (!blendOps.TryGetValue(si, out tgSource))
						{
							createSharedTest = true;
						}
						else 
						{
							TFormulaRecord sharedFormula = new TFormulaRecord(curRow, curCol, morePositions.h0e9ee31d9814413da90b55ca0cd50753, null, null, null, calcHandler, false, aca, bca);
							sharedFormula.Equality4(tgSource.ne9ef31ce95554ff5bd0d0ddc428c2791, curRow, curCol, AtomController.Descriptor);
							xmlCell.AsJEnumerable();
							return sharedFormula;
						}
					}
					break;

				default:
					break;
			}
			

			// A negative "si", or a type other than shared, array or data table, is parsed as an
			// ordinary formula from the text.
			string readByNode = xmlCell.ListFiles();	if (readByNode == null || readByNode.Length == 0) return null;

			TParsedTokenList formulaExD = AsClose(xls, sheet, curRow, curCol, clientType, readByNode, createSharedTest);

			if (createSharedTest) blendOps.Add(si, new UserBlendOp(curRow, curCol, formulaExD.Reshow()));

			TParsedTokenList shfmDef = null;
			// For an array formula the parsed tokens are kept separately, and the cell's own
			// tokens become one reference to the array's top-left cell.
			if (morePositions.h0e9ee31d9814413da90b55ca0cd50753 != null)
			{
				shfmDef = formulaExD;
                formulaExD = new TParsedTokenList(new FlexCel.Core.TParsedToken[] { new FlexCel.Core.WeatherInfo(morePositions.h0e9ee31d9814413da90b55ca0cd50753.Top, morePositions.h0e9ee31d9814413da90b55ca0cd50753.Left) });				
			}
            TFormulaRecord result = new TFormulaRecord(curRow, curCol, morePositions.h0e9ee31d9814413da90b55ca0cd50753, formulaExD, shfmDef, null, calcHandler, false, aca, bca);
			
			if (createSharedTest) result.Equality4(formulaExD, curRow, curCol, AtomController.Descriptor);

			return result;
		}

		internal static TParsedTokenList AsClose(ExcelFile xls, int officeFormat, int curRow, int curCol, FlexCel.Core.ClientType clientType, string byRowData, bool shared1904)
		{
            // A leading "=" is dropped before parsing.
            if (byRowData.StartsWith("=")) byRowData = byRowData.Remove(0, 1);
            FlexCel.Core.TFormulaParser tx = new FlexCel.Core.TFormulaParser(xls, true, officeFormat, true, byRowData, TParseErrorMode.RaiseUnlessRecovering, shared1904);
			tx.CastValid(clientType);
			if (xls.GetSheetType(officeFormat) == TSheetType.Macro) tx.RegisterEffect();
			// The base cell sets the position that relative references are resolved against.
			tx.SetBaseCell(curRow, curCol);
            tx.Parse();
            return tx.GetParsedTokens();
		}

		private static TCellAddress MergeApiFile(TOpenXmlReader xmlCell, string attName, bool rr)
		{
			string r1 = xmlCell.GetAttribute(attName);
			if (r1 != null)
			{
				// For a deleted input the reference is parsed with TrySetCellRef and falls back to
				// (0,0) if it fails; other references go through the string constructor, and a
				// missing attribute also gives (0,0).
				if (rr)
				{
					TCellAddress res = new TCellAddress(0,0);
					if (res.TrySetCellRef(r1))					
						return res;
					else
						return new TCellAddress(0,0);
				}
				else
					return new TCellAddress(r1);
			}
			return new TCellAddress(0,0);
		}

		private static TXlsCellRange Inject(ExcelFile xls, TOpenXmlReader xmlCell)
		{
			ExcelFile tgt;
			int sheet1; int sheet2; int row1; int col1; int row2; int col2;
			string refs = xmlCell.GetAttribute("ref");
			string sheetName;
			MONITORINFO.TernaryOp(xls, refs, -1, out tgt, out sheetName, out sheet1, out sheet2, out row1, out col1, out row2, out col2);
			// The "ref" range must not name a sheet, or the file is rejected as invalid.
			if (sheet1 != -1 || sheet2 != -1) XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);
			// The 1-based bounds become zero-based, with checked arithmetic throwing
			// OverflowException on overflow; a row1 of 2 becomes 1.
			return new TXlsCellRange(checked(row1 - 1), checked(col1 - 1), checked(row2 - 1), checked(col2 - 1));
		}	
		#endregion
	}
}

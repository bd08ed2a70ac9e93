/*
 * Reads one worksheet row element and its cell children into a sheet. FindPlugin builds the row
 * record from the row attributes and then walks the children. Each "c" child goes to
 * FixWhitespace, which works out the column, style and value. Formula children go on to
 * TestIntValues, which handles array, data table and shared formulas and parses the text through
 * InitKeyAsync. When a formula covers a range, FolderExists fills the rest of that range, or hands
 * the range to the cache when only part of the file is being read.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using FlexCel.Core;

#pragma warning disable 0219, 1591
namespace FlexCel.XlsAdapter
{
    internal static class ViewModel2
	{
		/// <summary>
		/// The ref rowIdx holds the previous row and comes back as this row, zero-based. readValues
		/// becomes true once any array or data table range covers more than one cell.
		/// sharedFormulas carries the master tokens of shared formulas from one row to the next.
		/// </summary>
		internal static void FindPlugin(FlexCel.Core.ExcelFile xls, CookieState sst, ForeignKey cache, NodeData dr, NewImageDialog sheet, int xStyle, ref int rowIdx, Dictionary<int, MvxException> sharedFormulas, ref bool readValues, bool raiseErrors, FlexCel.Core.BlobReadStream arrayFormulas)
		{
			// The value passed is the previous row plus one, counted from one; the trailing minus
			// one makes it zero-based. If AddEvents returns that value unchanged, a previous
			// rowIdx of 4 gives 6, and rowIdx becomes 5.
			rowIdx = dr.AddEvents("r", rowIdx + 1 + 1) - 1;
			int uiXf = dr.AddEvents("s", 0);

			bool customFormat = dr.FromComponents("customFormat");
			double height = dr.TestInit("ht", NameToCode(sheet));
			bool customHeight = dr.FromComponents("customHeight");
			bool collapsed = dr.FromComponents("collapsed");
			bool hidden = dr.FromComponents("hidden");
			int outlineLevel = dr.AddEvents("outlineLevel", 0);
			bool ph = dr.FromComponents("ph");
			bool thickTop = dr.FromComponents("thickTop");
			bool thickBot = dr.FromComponents("thickBot");

			// A height that reads as NaN falls back to the sheet's default height from NameToCode.
			if (Double.IsNaN(height))
			{
				height = NameToCode(sheet);
			}

			// The height is stored in twentieths, and the cast truncates: 15.0 gives 300, while
			// 15.04 gives 300.8, stored as 300.
			StreamHelpers sr = new StreamHelpers(uiXf, customFormat, (int)(height*20), customHeight, collapsed, hidden, outlineLevel, ph, thickTop, thickBot);


			// The row record is added to the sheet only when a full read is running (no cache).
			// Cells read later with a cache skip the row record.
			if (cache == null)
				sheet.AmbiguousMatch.Substitute10(rowIdx, sr);

			int currentCol = -1;

			string elementtype = (dr.CtorBadXri());

			if (dr.ShowSpinner)
			{
				dr.AddKeyword();
				return;
			}

			if (dr.AddKeyword())
			{
				// With a cache, reading can stop right after the first cell once cache.Placement
				// is set.
				bool oneElement = cache != null;
				while (!dr.AddMembers(elementtype))
				{
					switch (dr.ResolveTypeId())
					{
						case "c":
						{
							AstType mergeRange;
							NancyContext cell = FixWhitespace(xls, dr, xStyle, rowIdx, ref currentCol, sst, xls, sharedFormulas, out mergeRange, raiseErrors, arrayFormulas);
							sheet.AmbiguousMatch.GetStream(cell, rowIdx, readValues, cache, sst);
							if (oneElement && cache.Placement) return;
							// An array range takes precedence; a data table range is used only
							// when there is no array range.
							if (mergeRange.FolderErrors != null)
							{
								FolderExists(sheet, ref readValues, mergeRange.FolderErrors, cell, cache);
							}
							else if (mergeRange.PrepareCount != null)
							{
								FolderExists(sheet, ref readValues, mergeRange.PrepareCount, cell, cache);
							}

							break;
						}
						default:
						{
							// Children other than "c" are wrapped in a Customer and kept on the
							// row record.
							sr.BuildList(new Customer(dr));
							break;
						}
					}
				}
			}
		}

		/// <summary>
		/// Undoes the twentieths scale: an IsDouble of 300 gives 15.0. FindPlugin multiplies by 20
		/// again, so an unchanged default height returns as the same stored value.
		/// </summary>
		private static double NameToCode(NewImageDialog colRecord)
		{
			return colRecord.IsDouble/20.0;
		}

		/// <summary>
		/// Spreads a formula whose range covers several cells. The top-left cell already holds the
		/// real formula, in cell.Abbreviated. A missing formula there is an internal error.
		/// </summary>
		private static void FolderExists(NewImageDialog sheet, ref bool readValues, TXlsCellRange cellCount, NancyContext cell, ForeignKey cache)
		{
			if (!readValues)
				readValues = cellCount.RowCount > 1 || cellCount.ColCount > 1;

			TextEngine firstSf = cell.Abbreviated;
			if (firstSf == null) FlxMessages.ThrowException(FlxErr.ErrInternal);

			if (cache != null)
			{
				//we are not reading the whole file, so we don't follow the convention of adding a null SFC for each cell 
				//merged but only set firstSfc to it.
				cache.ToLocalTime(cellCount, firstSf);
			}
			else
			{
				// For a 2x2 range at (0,0), this adds cells (0,1), (1,0) and (1,1). The top-left
				// cell is skipped, so three cells are added. Each copies the JsonBody token and
				// the Time24Hour and RefireCount values from the first formula.
				for (int row = cellCount.Top; row <= cellCount.Bottom; row++)
					for (int col = cellCount.Left; col <= cellCount.Right; col++)
					{
						if (row == cellCount.Top && col == cellCount.Left) continue;
						TextEngine sfc = new TextEngine(row, col, null, firstSf.JsonBody(),
							null, null, firstSf.Time24Hour, false, 0, firstSf.RefireCount);
						sheet.AmbiguousMatch.PrimitiveTypes(new NancyContext(col, cell.LookupIndex, sfc), row, cache);
					}
			}
		}

		/// <summary>
		/// Returns the cell's column, style and either a plain value or a formula cell. currentCol
		/// carries the previous cell's column. The mergeRange output tells the caller whether the
		/// formula covers an array or data table range.
		/// </summary>
		internal static NancyContext FixWhitespace(FlexCel.Core.ExcelFile xls, NodeData aReader, int xStyle, int rowIdx, ref int currentCol, CookieState sst, FlexCel.Core.IFlexCelFontList fm, Dictionary<int, MvxException> sharedFormulas, out AstType mergeRange, bool raiseErrors, FlexCel.Core.BlobReadStream arrayFormulas)
		{
			mergeRange = new AstType();
			string cellRef = aReader.GetAttribute("r");
			// A missing or blank "r", or one that CreateBundles cannot read (negative result),
			// places the cell one column after the previous one. Otherwise the parsed column minus
			// one becomes the column.
			if (cellRef != null && cellRef.Trim().Length > 0)
			{
				int theCol = currentCol;
				if (TCellAddress.CreateBundles(cellRef, 0, true, out theCol) < 0)
				{
					currentCol += 1;
				}
				else
				{
					currentCol = theCol-1;
				}
			}
			else
			{
				currentCol += 1;
			}

			int cellXf = aReader.AddEvents("s", 0);

			TRichString richText = null;
			string cbody = null;
			TextEngine cell = null;
			Customer customElements = null;

			string type = aReader.GetAttribute("t");
			// The "vm" attribute is read, but its value is not used.
			aReader.AddEvents("vm", -1);

			string elementType = (aReader.CtorBadXri());

			// On ShowSpinner, the cell returns as style only, with no value.
			if (aReader.ShowSpinner)
			{
				aReader.AddKeyword();
				return NancyContext.MissingColon(currentCol, cellXf);
			}

			if (!aReader.AddKeyword()) XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);

			while (!aReader.AddMembers(elementType))
			{
				switch (aReader.ResolveTypeId())
				{
					case "f":
						cell = TestIntValues(xls, xStyle, rowIdx, currentCol, aReader, sharedFormulas, out mergeRange, arrayFormulas);
						break;
					case "is":
						richText = DataElement.RangeOfNumbers(aReader, fm);
						break;
					case "v":
						cbody = aReader.TestFirst(); // get the content.
						break;
					default:
						// Only the last unknown child is kept, because each one replaces the one
						// before.
						customElements = new Customer(aReader);
						break;
				}

			}

			// A null cell means there was no "f" child, or an "f" with empty text. Either way the
			// "v" text becomes a plain value. With a formula, "v" becomes that formula's last
			// result instead.
			if (cell == null)
			{
				StopHost cf = BuildNodeModel(cbody, richText, type, sst, fm, raiseErrors);
				if (cf != null) cf.AddLinkHeaders(customElements);
				return new NancyContext(currentCol, cellXf, cf);
			}
			TestIn(cell, cbody, type, raiseErrors);
			if (cell != null) cell.AddLinkHeaders(customElements);
			return new NancyContext(currentCol, cellXf, cell);
		}

		/// <summary>
		/// Turns the cell value text into a value object according to the "t" type. Any result that
		/// is a number goes through MatchDelegate, which picks an ObjectCreator or a MongoCursor.
		/// </summary>
		private static StopHost BuildNodeModel(string valueText, TRichString richText, string type, CookieState sst, FlexCel.Core.IFlexCelFontList fm, bool raiseErrors)
		{
			// An empty value with no inline string stands for a cell without a value.
			if (String.IsNullOrEmpty(valueText) && type != "inlineStr") return RouteAttribute.ModuleName;

			double value;
			if (type == null)
			{
				// With no type, text that does not parse, or that parses to NaN or infinity,
				// becomes the ErrNull error value, not an exception.
				if (!Double.TryParse(valueText, NumberStyles.Any, CultureInfo.InvariantCulture, out value) ||
					Double.IsNaN(value) || Double.IsInfinity(value)) return new SparkleKeys(TFlxFormulaErrorValue.ErrNull);
				if (ObjectCreator.MatchDelegate(value)) return new ObjectCreator(value);
				return new MongoCursor(value);
			}
			if (type.Length == 1)
			{
				switch (type[0])
				{
					case 'b':
						return new SparkleKeys(FlexCel.Core.LogWriter.GetArgNames(valueText));
					case 'e':
						return new SparkleKeys((TFlxFormulaErrorValue)TFormulaMessages.ForMember(valueText, true));
					case 's':
						// The "s" value is a shared string index, read as Int64 and looked up in
						// sst.
						return sst.GetNext(Convert.ToInt64(valueText, CultureInfo.InvariantCulture));
					case 'd':
						double dt = FlxDateTime.LoadFromLiquid(valueText, raiseErrors);
						if (ObjectCreator.MatchDelegate(dt)) return new ObjectCreator(dt);
						return new MongoCursor(dt);
					case 'n':
					default:
						double dn = Convert.ToDouble(valueText, CultureInfo.InvariantCulture);
						if (ObjectCreator.MatchDelegate(dn)) return new ObjectCreator(dn);
						return new MongoCursor(dn);
				}
			}

			switch (type)
			{
				case "inlineStr":
					// An "inlineStr" cell without an "is" child becomes an empty rich string.
					if (richText == null) richText = new TRichString();
					return sst.TakeShouldTake(richText, fm);
				case "str":
					return new PopupBehavior(valueText);
			}

			double dvalue = Convert.ToDouble(valueText, CultureInfo.InvariantCulture);
			if (ObjectCreator.MatchDelegate(dvalue)) return new ObjectCreator(dvalue);
			return new MongoCursor(dvalue);
        }

		/// <summary>
		/// Stores the "v" text as the formula cell's last result in RefFinder. "inlineStr" and "s"
		/// results are rejected as an invalid file. Untyped or unknown types with empty text become
		/// 0.
		/// </summary>
		private static void TestIn(TextEngine cell, string cbody, string type, bool raiseErrors)
		{
			if (cbody == null)
			{
				cell.RefFinder = null;
				return;
			}

			if (type != null)
			{
				switch (type)
				{
					case "b":
						cell.RefFinder = FlexCel.Core.LogWriter.GetArgNames(cbody);
						return;
					case "e":
						cell.RefFinder = (TFlxFormulaErrorValue)TFormulaMessages.ForMember(cbody, true);
						return;
					case "inlineStr":
						XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);
						return;
					case "s":
						XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);
						return;
					case "str":
						cell.RefFinder = cbody;
						return;
					case "d":
						double dt = FlxDateTime.LoadFromLiquid(cbody, raiseErrors);
						cell.RefFinder = dt;
						return;
				}
			}

			if (String.IsNullOrEmpty(cbody))
			{
				cell.RefFinder = 0;
				return;
			}
			cell.RefFinder = Convert.ToDouble(cbody, CultureInfo.InvariantCulture);
        }

		/// <summary>
		/// Builds a formula cell from an "f" element. It returns null when the element has no
		/// formula text, and the caller then treats the cell as a plain value. The flags "ca" and
		/// "aca" become the values 1 or 0 passed to TextEngine.
		/// </summary>
		private static TextEngine TestIntValues(FlexCel.Core.ExcelFile xls, int xStyle, int rowIdx, int currentCol, NodeData aReader, Dictionary<int, MvxException> sharedFormulas, out AstType mergeRange, FlexCel.Core.BlobReadStream arrayFormulas)
		{
			string ftype = aReader.GetAttribute("t");
			mergeRange = new AstType();
			FlexCel.Core.ChangePassword arrayToken = null;
			bool isEmpty = false;
			int shRef = aReader.AddEvents("si", -1);
			bool ca = aReader.FromComponents("ca");
			const int xfAlwaysCalc = 1;
			int xfCa = ca ? xfAlwaysCalc : 0;
			const int xfCalcArray = 1;
			int xfCaArr = aReader.FromComponents("aca") ? xfCalcArray : 0;

			bool showShared = aReader.FromComponents("bx");
			switch (ftype)
			{
				case "array":
				{
					mergeRange.FolderErrors = CloseInternal(xls, aReader);
					break;
				}
				// For a data table, the cell's formula points at the top-left of the table range.
				// Flags "ca", "dtr", "dt2D", "del1" and "del2" go into bits 1, 4, 8, 16 and 32, so
				// "ca" with "dt2D" gives 9.
				case "dataTable":
				{
					mergeRange.PrepareCount = CloseInternal(xls, aReader);
					TXlsCellRange dtRange = mergeRange.PrepareCount;
					TextEngine dtCell = new TextEngine(rowIdx, currentCol, null,
						new FlexCel.Core.ChangePassword(new NotFound[] { new FlexCel.Core.ArgModel(dtRange.Top, dtRange.Left) }), null, null,
						xfCa, false, xfCaArr, showShared);

					bool dtr = aReader.FromComponents("dtr");
					bool dt2D = aReader.FromComponents("dt2D");
					bool del1 = aReader.FromComponents("del1");
					bool del2 = aReader.FromComponents("del2");
					TCellAddress r1 = TraceWindow(aReader, "r1", del1);
					TCellAddress r2 = TraceWindow(aReader, "r2", del2);

					int dtOptions = 0;
					if (ca) dtOptions |= 1;
					if (dtr) dtOptions |= 4;
					if (dt2D) dtOptions |= 8;
					if (del1)
					{
						dtOptions |= 16;
						r1 = new TCellAddress(0, 0);
					}
					if (del2)
					{
						dtOptions |= 32;
						r2 = new TCellAddress(0, 0);
					}

					dtCell.RequestedBy = new OuterDest(566, dtOptions, dtRange.Top, dtRange.Left, dtRange.Bottom, dtRange.Right,
						r1.Row - 1, r1.Col - 1, r2.Row - 1, r2.Col - 1);
					// This path returns without reading the formula text. The reader is moved on
					// with EvenModTwoPow instead of TestFirst.
					aReader.EvenModTwoPow();
					return dtCell;
				}
				case "shared":
				{
					// A known "si" index reuses the stored master token, adjusted to this row and
					// column. An unknown index marks this cell as the master (isEmpty), so its
					// text is parsed and stored under that index. A negative "si" parses as an
					// ordinary formula.
					if (shRef >= 0) 
					{
						MvxException sf;
						if (sharedFormulas.TryGetValue(shRef, out sf))
						{
							TextEngine cello = new TextEngine(rowIdx, currentCol, mergeRange.FolderErrors, null, arrayToken, null, 
								xfCa, false, xfCaArr, showShared);
							cello.TestDbMetadata(sf.PostValue, rowIdx, currentCol, ExitDelegate.RelationalMask);
							aReader.EvenModTwoPow();
							return cello;
						}

						isEmpty = true;
					}

					break;
				}
			}

			string formulaText = aReader.TestFirst();
			if (formulaText == null || formulaText.Length == 0) return null;
			FlexCel.Core.ChangePassword token = InitKeyAsync(xls, xStyle, rowIdx, currentCol, arrayFormulas, formulaText, isEmpty);
			if (isEmpty) sharedFormulas.Add(shRef, new MvxException(rowIdx, currentCol, token.DeleteTeam()));
			// For an array, the parsed formula moves to arrayToken. The cell's own token becomes a
			// reference to the array's top-left cell.
			if (mergeRange.FolderErrors != null)
			{
				arrayToken = token;
				token = new FlexCel.Core.ChangePassword(new NotFound[] { new JsonLists(mergeRange.FolderErrors.Top, mergeRange.FolderErrors.Left) });
			}

			TextEngine finalToken = new TextEngine(rowIdx, currentCol, mergeRange.FolderErrors, token, arrayToken, null, xfCa,
				false, xfCaArr, showShared);
			if (isEmpty) finalToken.TestDbMetadata(token, rowIdx, currentCol, ExitDelegate.RelationalMask);
			return finalToken;
		}

		/// <summary>
		/// Parses formula text into a token list. The leading "=" is dropped, and the start token
		/// string goes in front. The formatCount argument is used as the sheet index for
		/// GetSheetType; callers pass row and column as fontCount and sheetIndex.
		/// </summary>
		internal static FlexCel.Core.ChangePassword InitKeyAsync(FlexCel.Core.ExcelFile xls, int formatCount, int fontCount, int sheetIndex, FlexCel.Core.BlobReadStream array, string formula, bool reset)
		{
			if (formula.StartsWith("=")) formula = formula.Remove(0, 1);

			ScenarioBase rpnParser = new ScenarioBase(xls, formatCount, true, TFormulaMessages.TokenString(TFormulaToken.fmStartFormula) + formula, true, reset);
			rpnParser.RunIteration(array);

			if (xls.GetSheetType(formatCount) == TSheetType.Macro) rpnParser.GetChunk();

			rpnParser.IsUnsigned(fontCount, sheetIndex);

			// RecoveryMode is read before parsing. A parse failure is rethrown unless recovery is
			// on. With recovery on, the cell gets a single ErrRef error token, and the failure is
			// traced when tracing is enabled.
			bool doThrow = !xls.RecoveryMode;
			try
			{
				rpnParser.GetContentNode();
				return rpnParser.CutToSecond();
			}
			catch (FlexCelException ex)
			{
				if (FlexCelTrace.Enabled)
				{
					FlexCelTrace.Write(new TRecoveryInvalidFormulaTokens(ex.Message, xls.ActiveFileName));
				}
				
				if (doThrow)
				{
					throw;
				}
				return new FlexCel.Core.ChangePassword(new NotFound[] { new ConsoleSpinner(TFlxFormulaErrorValue.ErrRef) });
			}
		}

		/// <summary>
		/// A missing attribute gives (0,0). With set true, a value TrySetCellRef cannot read also
		/// gives (0,0) instead of failing. Otherwise the TCellAddress constructor parses the text.
		/// </summary>
		private static TCellAddress TraceWindow(NodeData a, string name, bool set)
		{
			string val = a.GetAttribute(name);
			if (val != null)
			{
				if (set)
				{
					TCellAddress result = new TCellAddress(0,0);
					if (result.TrySetCellRef(val))
					{
						return result;
					}

					return new TCellAddress(0, 0);
				}

				return new TCellAddress(val);
			}

			return new TCellAddress(0,0);
		}

		/// <summary>
		/// Reads the "ref" range of an array or data table formula. The range must not name a
		/// sheet: either sheet index other than -1 means an invalid file.
		/// </summary>
		private static TXlsCellRange CloseInternal(FlexCel.Core.ExcelFile c, NodeData d)
		{
			string refs = d.GetAttribute("ref");
			FlexCel.Core.ExcelFile table;
			int sheetIndex;
			int sheetIndex2;
			string defName;
			int tblRow;
			int tblCol;
			int endRow;
			int endCol;

			FlexCel.Core.TgaExporter.HasNewUrl(c, refs, -1, out table, out defName, out sheetIndex, out sheetIndex2, out tblRow, out tblCol, out endRow, out endCol);
			if (sheetIndex != -1 || sheetIndex2 != -1)
			{
				XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);
			}

			// Each coordinate is reduced by one. The checked context makes an overflowing
			// subtraction throw instead of wrapping.
			return checked(new TXlsCellRange(tblRow - 1, tblCol - 1, endRow - 1, endCol - 1));
		}
    }
}

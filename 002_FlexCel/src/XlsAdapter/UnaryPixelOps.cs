/*
 * Reads worksheet row and cell elements from XML into the workbook's cell store. ShowDialog reads
 * one row's attributes, builds its row record and walks its children, handing each "c" element to
 * Repeat1. Repeat1 returns a cell holding either a typed value from LoadDefinition or a formula
 * from ValidateObject, with RunSingle setting the formula's cached result. Formulas are parsed by
 * RenameArea, and shared formulas are kept in the caller's dictionary under their si index. Array
 * and data-table ranges are filled in by ExpandFormulaRange. When a RegRel32 object is passed, the
 * row record is not stored and range formulas go to that object instead of being expanded.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    #region UnaryPixelOps
    internal static class UnaryPixelOps
	{
        /// <summary>
        /// Bit values combined into the formula flags and data-table flags below; CalcAlwaysFlag is
        /// set from the "ca" and "aca" attributes.
        /// </summary>
        private const int CalcAlwaysFlag = 1;
        private const int DataTableRowFlag = 4;
        private const int DataTable2DFlag = 8;
        private const int DataTableR1DeletedFlag = 16;
        private const int DataTableR2DeletedFlag = 32;
        /// <summary>
        /// Passed as the first argument to Publicize for every data-table formula.
        /// </summary>
        private const int TableFunctionId = 566;

		#region ReadXmlStream

		internal static void ShowDialog(ExcelFile xls, SeatsReserved sst, RegRel32 screenShot, DotClass xr, MainResponses wb, int wbIndex, ref int nextRow,
            Dictionary<int, FakeBehavior> mainDef, ref bool hasArrays, bool doSingle, OraFormat locale)
		{
            // "r" is one-based; the default nextRow + 2 is the row after the previous one in
            // one-based form, so after index 3 a row without "r" becomes index 4.
            nextRow = xr.AllSettings1("r", nextRow + 1 + 1) - 1;
            int styleIndex = xr.AllSettings1("s", 0);
            bool customFormat = xr.ToHashSet("customFormat", false);
            // Height defaults to the workbook default in points and is stored back in twentieths,
            // so 15 points becomes 300.
            double rowHeight = xr.GetLoggerTest("ht", DoGetRowHeight(wb));
            bool customHeight = xr.ToHashSet("customHeight", false);
            bool collapsed = xr.ToHashSet("collapsed", false);
            bool hidden = xr.ToHashSet("hidden", false);
            int outlineLevel = xr.AllSettings1("outlineLevel", 0);
            bool phShow = xr.ToHashSet("ph", false);
            bool thickTop = xr.ToHashSet("thickTop", false);
            bool thickBot = xr.ToHashSet("thickBot", false);

            Protocol rowRecord = new Protocol(styleIndex, customFormat, (int)(rowHeight * 20), customHeight, collapsed, hidden, outlineLevel, phShow, thickTop, thickBot);
            // With a screenShot object the row record is not stored, though extra children are
            // still collected on it below.
            if (screenShot == null)
            {
                wb.Initblk.HashPassword(nextRow, rowRecord);
            }

            // col starts at -1 and Repeat1 advances it for each cell, so cells without an "r"
            // attribute take consecutive columns from 0.
            int col = -1;
            string startElement = xr.JoinKeywordFor();
            // A self-closing row has no cells: the reader is advanced with BindSingle and the row
            // ends here.
            if (xr.Values3)
            {
                xr.BindSingle();
                return;
            }

            // A false result from BindSingle also ends the row with no cells read.
            if (!xr.BindSingle())
            {
                return;
            }

            bool hasScreenShot = screenShot != null;
            while (!xr.TestTwoClauses(startElement))
            {
                if (xr.GetLines1() == "c")
                {
                    SomeResult formulaRanges;
                    StorageChaser cell = Repeat1(xls, xr, wbIndex, nextRow, ref col, sst, xls, mainDef, out formulaRanges, doSingle, locale);
                    wb.Initblk.HasImported(cell, nextRow, hasArrays, screenShot, sst);
                    // Once the screenShot object reports CssClass after a cell is added, reading
                    // stops and the rest of the row stays unread.
                    if (hasScreenShot && screenShot.CssClass)
                    {
                        return;
                    }

                    // An array range takes precedence over a data-table range; at most one is
                    // expanded per cell.
                    if (formulaRanges.GetterCache != null)
                    {
                        ExpandFormulaRange(wb, ref hasArrays, formulaRanges.GetterCache, cell, screenShot);
                    }
                    else if (formulaRanges.BaseSlashUri != null)
                    {
                        ExpandFormulaRange(wb, ref hasArrays, formulaRanges.BaseSlashUri, cell, screenShot);
                    }
                }
                else
                {
                    // Children other than "c" are kept on the row record rather than dropped.
                    rowRecord.ScheduleExpire(new WhereChildA(xr));
                }
            }
        }
        #endregion

		#region InitializePageSettings
		/// <summary>
		/// Converts the workbook default row height from twentieths to points, e.g. 255 becomes
		/// 12.75.
		/// </summary>
		private static double DoGetRowHeight(MainResponses wb)
		{
			return wb.MergePolicy / 20d;
		}

        /// <summary>
        /// Copies the anchor cell's formula to every other cell of an array or data-table range.
        /// hasArrays only goes from false to true, when a range spans more than one row or column.
        /// </summary>
        private static void ExpandFormulaRange(MainResponses wb, ref bool hasArrays, TXlsCellRange range, StorageChaser cell, RegRel32 screenShot)
        {
            if (!hasArrays)
            {
                hasArrays = range.RowCount > 1 || range.ColCount > 1;
            }

            ProcSymIa64 fmla = cell.ExcludePaths;
            // The anchor cell must hold a formula; without one an internal error is raised.
            if (fmla == null)
            {
                FlxMessages.ThrowException(FlxErr.ErrInternal);
            }

            // With a screenShot object the range and formula are handed over and no child cells
            // are created.
            if (screenShot != null)
            {
                screenShot.ErrorInImport(range, fmla);
                return;
            }

            for (int r = range.Top; r <= range.Bottom; r++)
            {
                for (int c = range.Left; c <= range.Right; c++)
                {
                    // The anchor at Top,Left already holds the formula and is skipped, so rows 2
                    // to 3 by columns 0 to 1 add three cells. Each gets the AppDomainTypes()
                    // tokens, the anchor's flags, ColumnName and style.
                    if (r != range.Top || c != range.Left)
                    {
                        ProcSymIa64 child = new ProcSymIa64(r, c, null, fmla.AppDomainTypes(), null, null, (int)fmla.Locations, false, 0, fmla.ColumnName);
                        wb.Initblk.AddPInvokeInfo(new StorageChaser(c, cell.FavoriteTeams, child), r, screenShot);
                    }
                }
            }
        }

        #endregion

        #region ReadAndRegisterWarning
        /// <summary>
        /// Reads one "c" element. On entry maxIndex is the previous cell's column; on return it is
        /// this cell's zero-based column. arrayCaveman returns any array or data-table range
        /// declared by the formula, or an empty result.
        /// </summary>
        internal static StorageChaser Repeat1(ExcelFile xls, DotClass show, int wbIndex, int delayEventDispatching, ref int maxIndex,
                        SeatsReserved self, IFlexCelFontList chai, Dictionary<int, FakeBehavior> tryCatch, 
                        out SomeResult arrayCaveman, bool doSingle, OraFormat baseSource)
        {
            arrayCaveman = new SomeResult();

            string tokenName = show.GetAttribute("r");
            int customFormatIndex;
            // A parsable "r" sets the column from its one-based value; a missing, blank or
            // unparsable one takes the column after the previous cell.
            if (tokenName != null && tokenName.Trim().Length > 0)
            {
                int sheetRow = maxIndex;
                if (TCellAddress.WrapException(tokenName, 0, true, out sheetRow) >= 0)
                {
                    maxIndex = sheetRow - 1;
                }
                else
                {
                    maxIndex = maxIndex + 1;
                }
            }
            else
            {
                maxIndex = maxIndex + 1;
            }
            customFormatIndex = show.AllSettings1("s", 0);
            string regBuildExprData = null;
            TRichString sIS = null;
            ProcSymIa64 fa = null;
            WhereChildA BlockStart = null;

            string t = show.GetAttribute("t");

            int vm = show.AllSettings1("vm", -1);
            string booleanIntegerOperation2 = show.JoinKeywordFor();
            // An empty cell element still keeps its style and is returned as a style-only cell.
            if (show.Values3)
            {
                show.BindSingle();
                return StorageChaser.ForAllSettings(maxIndex, customFormatIndex);
            }

            // A non-empty cell that BindSingle cannot enter makes the file invalid.
            if (!show.BindSingle())
            {
                XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);
            }

            while (!show.TestTwoClauses(booleanIntegerOperation2))
            {
                switch (show.GetLines1())
                {
                    case "f":
                        fa = ValidateObject(xls, wbIndex, delayEventDispatching, maxIndex, show, tryCatch, out arrayCaveman, baseSource);
                        break;
                    case "is":
                        sIS = LetExpr.SetFileSize(show, chai);
                        break;
                    case "v":
                        regBuildExprData = show.VerifyState();
                        break;
                    // Unknown children are wrapped and later attached to the returned value or
                    // formula; each one replaces the one before it.
                    default:
                        BlockStart = new WhereChildA(show);
                        break;
                }
            }


            // With no formula the cell holds a value built from the "v" text, inline string and
            // "t" type; otherwise the "v" text becomes the formula's cached result.
            if (fa == null)
            {
                LocalSym s = LoadDefinition(regBuildExprData, sIS, t, self, chai, doSingle);
                if (s != null)
                {
                    s.BindSetMember(BlockStart);
                }
                return new StorageChaser(maxIndex, customFormatIndex, s);

            }
            else
            {
                RunSingle(fa, regBuildExprData, t, doSingle);
                if (fa != null) fa.BindSetMember(BlockStart);
                return new StorageChaser(maxIndex, customFormatIndex, fa);

            }
        }

        /// <summary>
        /// Turns a cell's "v" text into a value by its "t" type. Null or empty text gives
        /// GeneralItem.NoData unless the type is "inlineStr", whose text comes from the "is" child.
        /// </summary>
        private static LocalSym LoadDefinition(string hack, TRichString sIS, string tAtt, SeatsReserved sst, IFlexCelFontList chai, bool doSingle)
        {
            if (String.IsNullOrEmpty(hack) && tAtt != "inlineStr")
                return GeneralItem.NoData;

            double v;
            switch (tAtt)
            {
                case null:
                    v = Convert.ToDouble(hack, CultureInfo.InvariantCulture);
                    if (QueryOperation.RunUpdate(v)) return new QueryOperation(v);
                    else return new QuitValue(v);

                case "b":
                    return new UpdateFlags(PartitionKind.ListTables(hack));

                case "e":
                    return new UpdateFlags((TFlxFormulaErrorValue)TFormulaMessages.BlogCodeSample(hack, true));

                // The text is an index into the shared string table, e.g. "3" looks up entry 3.
                case "s":
                    return sst.CompareField(Convert.ToInt64(hack, CultureInfo.InvariantCulture));

                case "d":
                    // Date text becomes a number through FlxDateTime.TransactionEnd, with doSingle
                    // passed through, and is stored like any number.
                    double date = FlxDateTime.TransactionEnd(hack, doSingle);
                    if (QueryOperation.RunUpdate(date)) return new QueryOperation(date);
                    else return new QuitValue(date);

                case "inlineStr":
                    // An inline string cell with no "is" child is stored as an empty rich string.
                    if (sIS == null) sIS = new TRichString();
                    return sst.BuildCtor(sIS, chai);

                case "n":
                    double num = Convert.ToDouble(hack, CultureInfo.InvariantCulture);
                    if (QueryOperation.RunUpdate(num)) return new QueryOperation(num);
                    else return new QuitValue(num);

                case "str":
                    return new OrderItem(hack);


                default:
                    double num2 = Convert.ToDouble(hack, CultureInfo.InvariantCulture);
                    if (QueryOperation.RunUpdate(num2)) return new QueryOperation(num2);
                    else return new QuitValue(num2);

            }
        }

        /// <summary>
        /// Sets a formula's cached result from its "v" text. A missing "v" leaves it null.
        /// Shared-string and inline-string types are not allowed as formula results and make the
        /// file invalid.
        /// </summary>
        private static void RunSingle(ProcSymIa64 fa, string regBuildExprData, string tAtt, bool doSingle)
        {
            if (regBuildExprData == null)
            {
                fa.UserState = null;
                return;
            }

            switch (tAtt)
            {
                case "b":
                    fa.UserState = PartitionKind.ListTables(regBuildExprData);
                    break;

                case "e":
                    fa.UserState = (TFlxFormulaErrorValue)TFormulaMessages.BlogCodeSample(regBuildExprData, true);
                    break;

                case "inlineStr":
                    XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);
                    return;

                case "s":
                    XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);
                    return;

                case "str":
                    fa.UserState = regBuildExprData;
                    break;

                case "d":
                    double date = FlxDateTime.TransactionEnd(regBuildExprData, doSingle);
                    fa.UserState = date;
                    break;

                default:
                    // A typeless or numeric result with empty text counts as 0.
                    if (string.IsNullOrEmpty(regBuildExprData))
                        fa.UserState = 0;
                    else
                        fa.UserState = Convert.ToDouble(regBuildExprData, CultureInfo.InvariantCulture);
                    break;
            }
            return;

        }

        /// <summary>
        /// Builds the formula for an "f" element at row, col. "ca" sets CalcAlwaysFlag in flags and
        /// "aca" sets it in arrayFlags. outerMargin returns an array range in GetterCache or a
        /// data-table range in BaseSlashUri.
        /// </summary>
        private static ProcSymIa64 ValidateObject(ExcelFile xls, int iwb, int row, int col, DotClass val, Dictionary<int, FakeBehavior> dic, out SomeResult outerMargin, OraFormat bd)
		{
			string formulaType = val.GetAttribute("t");
			outerMargin = new SomeResult();

			BsonTypeMapper tokens= null;
			bool replaceSharedDefinition = false;
            int sharedIndex = val.AllSettings1("si", -1);
            bool alwaysCalc = val.ToHashSet("ca", false);
			int flags = 0;
			if (alwaysCalc) flags |= CalcAlwaysFlag;

            int arrayFlags = 0;
            if (val.ToHashSet("aca", false)) arrayFlags |= CalcAlwaysFlag;
            bool bx = val.ToHashSet("bx", false);

			switch (formulaType)
			{
				case "array":
                    outerMargin.GetterCache = AddUnderscores(xls, val);
					// Array formulas fall through to the default parse; the kept range lets the
					// anchor formula be rewritten below.
					goto default;
				case "dataTable":
					outerMargin.BaseSlashUri = AddUnderscores(xls, val); 
					TXlsCellRange dtRange = outerMargin.BaseSlashUri;
					// The data-table formula's tokens are one reference to the table's top-left
					// cell; the table itself is described by DataPath.
					ProcSymIa64 dtFa = new ProcSymIa64(row, col, null, new BsonTypeMapper(new StatusCode[] { new Model11(dtRange.Top, dtRange.Left) }), null, null, flags, false,  arrayFlags, bx) ;

					//This could come as: <f t="dataTable" ref="B5" dt2D="1" dtr="1" r1="0" r2="0" ca="1"></f>

                    bool dtr = val.ToHashSet("dtr", false);
                    bool dt2D = val.ToHashSet("dt2D", false);
                    bool del1 = val.ToHashSet("del1", false);
                    bool del2 = val.ToHashSet("del2", false);
					TCellAddress r1 = SpecAbsTests(val, "r1", del1);
					TCellAddress r2 = SpecAbsTests(val, "r2", del2);

					
					int dataTableFlags = 0;
                    if (alwaysCalc) dataTableFlags |= CalcAlwaysFlag;
                    if (dtr) dataTableFlags |= DataTableRowFlag;
                    if (dt2D) dataTableFlags |= DataTable2DFlag;
                    
					// A deleted input is reset to (0,0) whatever its attribute held and is marked
					// by its own flag bit.
					if (del1)
					{
                        dataTableFlags |= DataTableR1DeletedFlag;
                        r1 = new TCellAddress(0, 0);
					}

                    if (del2)
					{
                        dataTableFlags |= DataTableR2DeletedFlag;
                        r2 = new TCellAddress(0, 0);
					}

					// Input cells r1 and r2 are reduced by one, like the table range.
					dtFa.DataPath = new Publicize(TableFunctionId, dataTableFlags,
                        dtRange.Top, dtRange.Left, dtRange.Bottom, dtRange.Right,
                        r1.Row - 1, r1.Col - 1, r2.Row - 1, r2.Col - 1);
					// The element text is not parsed as a formula on this path; PassThruArray is
					// called instead of VerifyState.
					val.PassThruArray();
					return dtFa;

                case "shared":
                    // If si is already registered, the formula is rebuilt from the stored
                    // definition for this row and column. An unknown si makes this cell the
                    // definition, parsed below and added to dic. A negative si is parsed as an
                    // ordinary formula.
                    if (sharedIndex >= 0)
                    {
                        FakeBehavior df;
                        if (dic.TryGetValue(sharedIndex, out df))
                        {
                            ProcSymIa64 fcol = new ProcSymIa64(row, col, outerMargin.GetterCache, null, tokens, null, flags, false, arrayFlags, bx);
                            fcol.FillFromStatic(df.Rejected, row, col, ListLayoutAuto.Batch);
                            val.PassThruArray();
                            return fcol;
                        }
                        replaceSharedDefinition = true;
                    }
                    goto default;

                
            default:
                    string formula = val.VerifyState();
                    // Empty formula text gives null, so Repeat1 stores the cell as a value.
                    if (formula == null || formula.Length == 0) return null;

                    BsonTypeMapper formulaTokens = RenameArea(xls, iwb, row, col, bd, formula, replaceSharedDefinition);
                    // dic.Add cannot meet a duplicate key here, since this path follows a failed
                    // TryGetValue for sharedIndex.
                    if (replaceSharedDefinition) dic.Add(sharedIndex, new FakeBehavior(row, col, formulaTokens.LogMessages()));

                    // For an array formula the parsed tokens move to the second token slot, and
                    // the first holds one token pointing at the array's top-left cell.
                    if (outerMargin.GetterCache != null)
                    {
                        tokens = formulaTokens;
                        formulaTokens = new BsonTypeMapper(new StatusCode[] { new XshdImport(outerMargin.GetterCache.Top, outerMargin.GetterCache.Left) });
                    }

                    ProcSymIa64 fa =  new ProcSymIa64(row, col, outerMargin.GetterCache, formulaTokens, tokens, null, flags, false, arrayFlags, bx);
                    if (replaceSharedDefinition) fa.FillFromStatic(formulaTokens, row, col, ListLayoutAuto.Batch);
                    return fa;

			}
		}

		/// <summary>
		/// Parses formula text for the cell at row, col into tokens. ValidateObject passes true for
		/// keepIntersections only when a new shared-formula definition is read.
		/// </summary>
		internal static BsonTypeMapper RenameArea(ExcelFile xls, int iwb, int row, int col, OraFormat bd, string hack, bool keepIntersections)
		{
			if (hack.StartsWith("=")) 
				hack = hack.Remove(0,1); //There should not be a starting = for formulas in file format.
			
			// The text is prefixed with the start-formula token string before parsing.
			FlexCel.Core.AdoConstants st = new FlexCel.Core.AdoConstants(xls, iwb, true, TFormulaMessages.TokenString(TFormulaToken.fmStartFormula) + hack, true, keepIntersections);

			st.ParseRuleSet(bd);
            // Macro sheets get ReadEntryPoint called on the parser before parsing.
            if (xls.GetSheetType(iwb) == TSheetType.Macro) st.ReadEntryPoint();
			st.MultipleMixins(row, col);
            bool shouldThrowException = !xls.RecoveryMode;

			try
			{
				st.OnInvertCase();
				return st.ParseBuffer();

			}
			catch (FlexCelException f)
			{
                if (FlexCelTrace.Enabled) FlexCelTrace.Write(new TRecoveryInvalidFormulaTokens(f.Message, xls.ActiveFileName)); 
				// Outside recovery mode a parse error propagates. In recovery mode it is traced
				// when tracing is on, and the formula becomes a single #REF! error so loading can
				// go on.
				if (shouldThrowException) throw;
				return new BsonTypeMapper(new StatusCode[]{new DiscardReader(TFlxFormulaErrorValue.ErrRef)});
			}
		}

		/// <summary>
		/// Reads a data-table input cell from attribute ki. A missing attribute gives (0,0). For a
		/// deleted input, text that TrySetCellRef cannot read also gives (0,0); a live input is
		/// parsed by the TCellAddress constructor.
		/// </summary>
		private static TCellAddress SpecAbsTests(DotClass XLSFile, string ki, bool deleted)
		{
			string e = XLSFile.GetAttribute(ki);
			if (e != null)
			{
				if (deleted)
				{
					TCellAddress res = new TCellAddress(0,0);
					if (res.TrySetCellRef(e))
						return res;
					else 
						return new TCellAddress(0,0);
				}
				else
					return new TCellAddress(e);
			}
			else
				return new TCellAddress(0, 0);
		}


        #endregion

		/// <summary>
		/// Reads a formula element's "ref" as a zero-based range on the current sheet, and any
		/// sheet name makes the file invalid. Each parsed bound is reduced by one, so rows 2 to 3
		/// and columns 2 to 3 become rows 1 to 2 and columns 1 to 2.
		/// </summary>
		private static TXlsCellRange AddUnderscores(ExcelFile XLSFile, DotClass f)
		{
            ExcelFile xls;
            string externSheet;
            int sheet1, sheet2, row1, col1, row2, col2;
			string range = f.GetAttribute("ref");
			JumpType.IsJobStateful(XLSFile, range, -1, out xls, out externSheet, out sheet1, out sheet2, out row1, out col1, out row2, out col2);
			if (sheet1 != -1 || sheet2 != -1)
			{
				XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);
			}
			return new TXlsCellRange(row1 - 1, col1 - 1, row2 - 1, col2 - 1);
		}
	}
	#endregion

}

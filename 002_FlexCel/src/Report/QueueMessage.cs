/*
 * Turns report formula text and tag options into objects that are evaluated at a cell position
 * during a report run. QueueMessage prefixes the text with the formula start token and parses it
 * through EdmType, which also turns embedded report tags into SigType tokens. It then evaluates
 * those tokens against one reused BindResult position. Each BaseThis subclass keeps the values it
 * parsed when built and, in RenewLease, acts on the MongoFixture it is given: changing a database,
 * setting flags or percentages, passing settings to TagWrap, hiding, sizing or autofitting rows,
 * merging cells, inserting a vertical page break, or writing a value into Buttons. Some call
 * base.RenewLease before their own work, some after, and LinqAggregates, GradientTool and
 * LeaseDuration not at all; TargetRuntime gives derived types helpers that pick a record's value
 * and apply its boolean filter.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;
using System.Globalization;

namespace FlexCel.Report
{
    /// <summary>
    /// This class is used in expressions as in <i>SetValue("=Sum(a, b, c)", true)</i>
    /// </summary>
    internal class QueueMessage 
    {
        /// <summary>
        /// Token list produced by the parser in the constructor; IndexOf and Delete1 evaluate it
        /// and VariablesTest1 scans it.
        /// </summary>
        private AllQualifier parsedMessage;
        /// <summary>
        /// Position handed to every evaluation. It is one object reused across calls: IndexOf and
        /// Delete1 overwrite its four bounds, the InsideBehavior value and the sheet before each
        /// evaluation, while fields not written there keep what the constructor gave them.
        /// </summary>
        private BindResult jobKey;

        internal QueueMessage(string expression, ExcelFile xls, LogOnModel recordset, FlexCelReport flexCelReport, PropertyCase collection)
        {
            // A null expression is passed on unchanged; any other text that lacks the formula
            // start token gets it prepended, so plain text is parsed as a formula.
            if (expression != null && !expression.StartsWith(TFormulaMessages.TokenString(TFormulaToken.fmStartFormula), StringComparison.Ordinal))
            {
                expression = TFormulaMessages.TokenString(TFormulaToken.fmStartFormula) + expression;
            }

            var ctx = new EdmType(xls, expression, recordset, flexCelReport, collection);
            jobKey = new BindResult(xls, xls.ActiveSheet, 0, 0, 0, 0, 0, 0, false);
            // The parser is run with RawClone before CreateUserData is called to take its token
            // list.
            ctx.RawClone();

            parsedMessage = ctx.CreateUserData();

       }

        /// <summary>
        /// Evaluates the parsed expression at the given position and converts the result to bool
        /// with the current culture, so a result Convert.ToBoolean cannot handle throws. The six
        /// arguments are copied in order into the shared position, and a new Friend visitor is used
        /// for each call.
        /// </summary>
        internal bool IndexOf(int firstRow, int lastRow, int firstCol, int lastCol, InsideBehavior isAbsolute, int sheet)
        {
            jobKey.CaptureRaw = firstRow;
            jobKey.Conditional = lastRow;
            jobKey.ChunkHeader = firstCol;
            jobKey.DriverDelegate = lastCol;
            jobKey.IsCompleted = isAbsolute;
            jobKey.BaseMockUriSsl = sheet;

            Friend visitor = new Friend();
            return Convert.ToBoolean(parsedMessage.CombineQueries(jobKey, visitor, default(VersionInfo)), CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Same evaluation as IndexOf but returns the raw result object with no conversion. Callers
        /// here pass the four bounds, recordset.Index and recordset.SubKey.
        /// </summary>
        internal object Delete1(int firstRow, int lastRow, int firstCol, int lastCol, InsideBehavior isAbsolute, int sheet)
        {
            jobKey.CaptureRaw = firstRow;
            jobKey.Conditional = lastRow;
            jobKey.ChunkHeader = firstCol;
            jobKey.DriverDelegate = lastCol;
            jobKey.BaseMockUriSsl = sheet;
            jobKey.IsCompleted = isAbsolute;

            Friend visitor = new Friend();
            return parsedMessage.CombineQueries(jobKey, visitor, default(VersionInfo));
        }

        /// <summary>
        /// Finds the first tag value among the parsed tokens that holds a DataSet entry, or returns
        /// null when none does. The parser position is saved first and restored in the finally
        /// block, so a scan that returns early or throws still leaves later evaluations starting
        /// where they did before.
        /// </summary>
        internal TOneCellValue VariablesTest1()
        {
            int oldPtg = parsedMessage.MapVirtualKey();
            try
            {
                // Directives is called before the loop, which then takes one token per pass with
                // ConditionalAnd until DispatchTo reports true.
                parsedMessage.Directives();
                while (!parsedMessage.DispatchTo())
                {
                    // Only tokens created by EdmType for report tags are SigType; every other
                    // token is skipped.
                    SigType st = parsedMessage.ConditionalAnd() as SigType;
                    if (st != null)
                    {
                        TOneCellValue val = st.PeekByte();
                        int sc = val.KeyValue;
                        // KeyValue is the entry count; the whole tag value is returned as soon as
                        // one of its entries has type DataSet.
                        for (int i = 0; i < sc; i++)
                        {
                            if (val[i].InputDatabase == TValueType.DataSet) return val;
                        }
                    }
                }
            }
            finally
            {
                parsedMessage.TryParse(oldPtg);
            }
            return null;
        }
    }

	/// <summary>
	/// A message to convert into dataset names.
	/// </summary>
	internal class SigType: HomeAddress
	{
		/// <summary>
		/// Tag value parsed by EdmType.FixupElement; evaluated in BindInvoke and exposed through
		/// PeekByte.
		/// </summary>
		private TOneCellValue val;

		internal SigType(TOneCellValue val) : base(0)
		{
            this.val = val;
        }

        /// <summary>
        /// Reports Byte.MaxValue, cast to FieldGetter, as this token's kind.
        /// </summary>
        internal override FieldGetter TypeMap
        {
			get{return (FieldGetter)Byte.MaxValue;}
		}

		/// <summary>
		/// Copies the sheet, the OpenCurlyBrace value and the InsideBehavior value from
		/// currentPosition into a fresh fixture, evaluates the tag value with the four bounds, and
		/// returns HomeAddress.HtmlTemplateId applied to the fixture's Buttons and
		/// currentPosition.Authorization.
		/// </summary>
		internal override Object BindInvoke(AllQualifier ptgs, BindResult currentPosition, LazyBsonArray values, Friend visitor, VersionInfo permutation)
		{
            MongoFixture opValue = new MongoFixture();
			opValue.SubKey = currentPosition.BaseMockUriSsl;
            opValue.IListGeneric = currentPosition.OpenCurlyBrace;
            opValue.Index = currentPosition.IsCompleted;
			val.GetThread(currentPosition.CaptureRaw, currentPosition.Conditional, currentPosition.ChunkHeader, currentPosition.DriverDelegate, opValue);
			return HomeAddress.HtmlTemplateId(opValue.Buttons, currentPosition.Authorization);
		}

        /// <summary>
        /// Always false, so this token never counts as equal to another expression.
        /// </summary>
        internal override bool RepeatSimple(HomeAddress expr)
		{
			return false;
		}

        internal TOneCellValue PeekByte()
        {
            return val;
        }
    }

    /// <summary>
    /// This class is used in formula expressions as in "=SetValue("stringExpression")".
    /// </summary>
    internal class EdmType : FadeFunction
	{
        /// <summary>
        /// Context kept for FixupElement, which hands it to FeedReader.OrDefault when a tag is
        /// parsed.
        /// </summary>
        private LogOnModel recordset;
        private FlexCelReport flexCelReport;
        private PropertyCase collection;

        internal EdmType(ExcelFile workbook, string exp, LogOnModel recordset, FlexCelReport flexCelReport, PropertyCase collection)
            :
            base(workbook, workbook.ActiveSheet, false, exp, true)
        {
			// JobFiles is set to UInt16.MaxValue right after the base constructor runs.
			JobFiles = UInt16.MaxValue;
            this.recordset= recordset;
            this.flexCelReport = flexCelReport;
            this.collection = collection;
        }


		/// <summary>
		/// The base parser gets the text first. Only if it declines, and the remaining text in
		/// LockObject is longer than the open and close tag strings together and starts with the
		/// open tag, is the tag parsed here. Returns true when either one handled it.
		/// </summary>
		protected override bool FixupElement(char openOrClose)
		{
            if (base.FixupElement(openOrClose)) return true;

			string exp = LockObject;
			int endName = 0;
            if (exp.Length > ReportTag.StrOpen.Length + ReportTag.StrClose.Length && exp.StartsWith(ReportTag.StrOpen, StringComparison.Ordinal))
            {
                // SetupMessaging sets endName to the index of the tag's last character, so the tag
                // spans endName + 1 characters; for example, endName 9 means ten characters.
                FeedReader.SetupMessaging(exp, ref endName, true);
                TOneCellValue val = FeedReader.OrDefault(exp.Substring(0, endName +1), MapSize, collection, -1, recordset, flexCelReport);
				// CheckRecords is called once per tag character so the parser moves past the whole
				// tag before the SigType token is added.
				for (int i = 0; i < endName + 1; i++) CheckRecords();
				GetLeaseStatus(new SigType(val));
			    return true;
            }

			return false;

		}

      
	}

    /// <summary>
	/// Encapsulates a message to change the database for one workbook.
	/// </summary>
	internal class TgaHeader: BaseThis
	{
        /// <summary>
        /// Value handed to ChangeDatabase on each RenewLease.
        /// </summary>
        internal FilterResult Commit;

        internal TgaHeader(string sql, TOneCellValue rowCountState, FilterResult connectionStringCB): base(sql, TValueType.FormatRange, -1)
		{
            this.Commit = connectionStringCB;
		}

        protected override void RenewLease(int row, int col, int firstRow, int firstCol, MongoFixture recordset)
		{
            // Runs only when the fixture has a TxtServer; the base work runs either way, after the
            // change.
            if (recordset.TxtServer != null) recordset.TxtServer.ChangeDatabase(Commit);
			base.RenewLease (row, col, firstRow, firstCol, recordset);
		}
	}

  
	/// <summary>
	/// Encapsulates a message to set an image size.
	/// </summary>
	internal class JsonSchema: BaseThis
	{
		/// <summary>
		/// Values built by NoHeadersTest from the numeric first part, the second part and the error
		/// flag. Used as they are when no expression was parsed; otherwise only the second and
		/// third are reused.
		/// </summary>
		internal CV_Line Vbpoff;
        /// <summary>
        /// Expression parsed from the first part when that part is not an integer; null otherwise.
        /// </summary>
        private TOneCellValue authenticateSyntaxCommand;

		private JsonSchema(string connectionString, TOneCellValue timeout, double connectionId, double disposeTimeout, bool closeReader, TOneCellValue dbProvider): base(connectionString, TValueType.ImgSize,  -1)
		{
			Vbpoff = new CV_Line(connectionId, disposeTimeout, closeReader);
			this.authenticateSyntaxCommand= dbProvider;
		}

        /// <summary>
        /// Builds the instance from the tag text. A null, empty or whitespace-only
        /// connectionStringExpr skips all parsing: the numbers stay 0, the expression stays null
        /// and the error flag is true. Otherwise the text is split into two parts together with
        /// dbProviderExpr.
        /// </summary>
        internal static JsonSchema NoHeadersTest(ExcelFile xls, PropertyCase collection, LogOnModel recordset, FlexCelReport flexCelReport, TOneCellValue queryTimeout, TRichString dbProviderExpr, TRichString connectionStringExpr)
        {
            bool isError= false;
            TOneCellValue cs = null;
            double connectionId=0;
            double disposeTimeout=0;

            if (connectionStringExpr == null || connectionStringExpr.ToString().Trim().Length == 0)
            {
                isError = true;
            }
            else
            {
                TRichString[] parts = new TRichString[2];
                FeedReader.CreateLookupX(dbProviderExpr, connectionStringExpr, parts);

                int ind;
                // A first part that GetLocalIp accepts as an integer is stored as a number, so "3"
                // gives connectionId 3. Any other text is parsed into an expression that
                // RenewLease evaluates later.
                if (FlexCel.Core.CountDownLatch.GetLocalIp(parts[0].ToString(), out ind))
                {
                    connectionId= ind;
                } else
                {
                    int codeType = -1;
                    cs = FeedReader.OrDefault(FeedReader.MergeLiterals(xls, parts[0], ref codeType),
                            xls, collection, codeType, recordset, flexCelReport);
                }
                // The second part is parsed with the invariant culture, so the decimal separator
                // does not depend on the machine. Text that is not a number makes Convert throw.
                disposeTimeout = Convert.ToDouble(parts[1].ToString(), CultureInfo.InvariantCulture);

            }

			// isError becomes the third CV_Line value, and dbProviderExpr.ToString() is the option
			// text handed to the base.
			JsonSchema ret = new JsonSchema(dbProviderExpr.ToString(),  queryTimeout, connectionId, disposeTimeout,  isError, cs);
			return ret;
        }

        protected override void RenewLease(int rowAnchor, int colAnchor, int firstRow, int firstCol, MongoFixture connectionString)
        {
            // With an expression, the number is recomputed at each position. The result is
            // converted to int with the current culture and combined with the stored second and
            // third values, so a result of 4 with a stored 1.5 gives a CV_Line of 4, 1.5 and the
            // flag. Without an expression, the stored CV_Line is reused.
            if (authenticateSyntaxCommand != null)
            {
                MongoFixture opValue = new MongoFixture();
                authenticateSyntaxCommand.GetThread(rowAnchor, colAnchor, firstRow, firstCol, opValue);
                connectionString.BottomFiller = new CV_Line(Convert.ToInt32(opValue.Buttons, CultureInfo.CurrentCulture), Vbpoff.NullableDouble, Vbpoff.SourceBarValue);
            }
            else
            {
                connectionString.BottomFiller = Vbpoff;
            }

            base.RenewLease(rowAnchor, colAnchor, firstRow, firstCol, connectionString);
        }

    }
    /// <summary>
	/// Encapsulates a message to delete an image.
	/// </summary>
	internal class MyBinaryWriter: BaseThis
	{
        
		internal MyBinaryWriter(string connectionString, TOneCellValue commandTimeout)
            : base(connectionString, TValueType.ImgDelete, -1)
		{
		}

        protected override void RenewLease(int firstRow, int firstCol, int lastRow, int lastCol, MongoFixture command)
		{
            // The flag is set on the fixture before the base work runs.
            command.FromParameter = true;
			base.RenewLease (firstRow, firstCol, lastRow, lastCol, command);
		}

	}

    /// <summary>
	/// Encapsulates a message to delete a column.
	/// </summary>
	internal class OverrideIgnore: BaseThis
	{
        /// <summary>
        /// Template whose RangeValidator and Dereference values are copied into each new
        /// ATransientSet.
        /// </summary>
        private ATransientSet persistenceSettings;

        internal OverrideIgnore(string connectionString, TOneCellValue provider, ATransientSet settings)
            : base(connectionString, TValueType.DeleteCol, -1)
		{
            this.persistenceSettings = settings;
		}

        protected override void RenewLease(int firstRow, int firstCol, int lastRow, int lastCol, MongoFixture recordset)
		{
            if (recordset.TagWrap != null)
            {
                // The first two position arguments are shifted by one before use: firstRow 4 and
                // firstCol 0 give 1 as the first and 5 as the last constructor argument. Nothing
                // happens when the fixture has no TagWrap.
                ATransientSet settings = new ATransientSet(firstCol + 1, persistenceSettings.RangeValidator, persistenceSettings.Dereference, firstRow + 1);
                recordset.TagWrap.MinusKey1(settings);
            }

			base.RenewLease (firstRow, firstCol, lastRow, lastCol, recordset);
		}

	}
    

    /// <summary>
    /// Encapsulates a message to delete a range.
    /// </summary>
    internal class LinearBase : BaseThis
    {
        /// <summary>
        /// Passed unchanged to TagWrap.MinusKey1 at every position; unlike OverrideIgnore, no
        /// position is mixed in.
        /// </summary>
        internal Convertible ExportedType;

        internal LinearBase(string input, TOneCellValue provider, Convertible supported):
            base(input, TValueType.DeleteRange, -1)
        {
            this.ExportedType = supported;
        }

        protected override void RenewLease(int firstRow, int firstCol, int lastRow, int lastCol, MongoFixture recordset)
        {
            if (recordset.TagWrap != null) recordset.TagWrap.MinusKey1(ExportedType);
            base.RenewLease(firstRow, firstCol, lastRow, lastCol, recordset);
        }
    }

    /// <summary>
    /// Encapsulates a message to set row height, visibility or autofit.
    /// </summary>
    internal class AccountDebited : ActionLog
    {
        internal AccountDebited(string option, TOneCellValue optionValue, FlexCel.Core.TRichString[] args, FlexCel.Core.ExcelFile xls, PropertyCase collection, LogOnModel recordset, FlexCelReport flexCelReport)
            :base(option, optionValue, TValueType.RowHeight, args, xls, collection, recordset, flexCelReport)
		{
		}

        /// <summary>
        /// Acts only when the fixture has a target in IListGeneric. CreateString picks the option,
        /// and the target row is row + 1 + lastRow, so row 2 with lastRow 10 gives row 13.
        /// </summary>
        protected override void RenewLease(int row, int col, int lastRow, int lastCol, MongoFixture recordset)
		{
			if (recordset.IListGeneric != null)
			{
				var typeOfStringAfterEquals = CreateString(row, col, lastRow, lastCol);

				switch (typeOfStringAfterEquals)
				{
					case TcpSend.ResultNode:
						recordset.IListGeneric.SetRowHidden(row + 1 + lastRow, false);
						break;
					case TcpSend.Background:
						recordset.IListGeneric.SetRowHidden(row + 1 + lastRow, true);
						break;
					case TcpSend.CorrelationId:
						// FloatRE is filled from the first call's cell (row + 1, col + 1) and
						// reused on later calls. Whether it spans more than one row is passed as
						// the last MarkRowForAutofit argument.
						if (FloatRE == null) FloatRE = recordset.IListGeneric.CellMergedBounds(row+1, col+ 1);

                        bool foundInFile = FloatRE.RowCount > 1;
                        double width, height;
                        ComputeSHA256(row, col, lastRow, lastCol, out width, out height);

                        // Width and height are multiplied by 20 and rounded, so 8.43 gives 169.
                        recordset.IListGeneric.MarkRowForAutofit(row + 1 + lastRow, true, ComposeEmail(row, col, lastRow, lastCol), SetPrimaryKeys(row, col, lastRow, lastCol), (int)Math.Round(width * 20), (int)Math.Round(height * 20), foundInFile);
                        // A zero FullPathName on IsectStart is replaced by ReaderContext.NewNode;
                        // any other value is left as it is.
                        if (recordset.IsectStart != null && (int)recordset.IsectStart.FullPathName == 0) recordset.IsectStart.FullPathName= ReaderContext.NewNode ;
						break;
					default:
						// Any other option sets a fixed height: the value from FromNow times 20,
						// rounded, so 15 becomes 300.
						recordset.IListGeneric.SetRowHeight(row +1 + lastRow, (int)Math.Round(FromNow(row, col, lastRow, lastCol) * 20));
						break;
				}
			}
			base.RenewLease (row, col, lastRow, lastCol, recordset);
		}
    }

   /// <summary>
	/// Encapsulates a message to merge cells.
	/// </summary>
	internal class OneController: BaseThis
	{
		/// <summary>
		/// Range bounds filled either once in the constructor from a named range or at each
		/// RenewLease from the evaluated expression; otherwise they keep their last values.
		/// </summary>
		private int r1, c1, r2, c2;
        private TOneCellValue cellRangeExpr;

		

		internal OneController(ExcelFile workbook, PropertyCase collection ,LogOnModel recordset, FlexCelReport flexCelReport, string option, TOneCellValue optionValue, string cellRange):
			base(option, TValueType.MergeRange, -1)
		{
			// Cell range text that names a range in the workbook is resolved now and no expression
			// is kept; any other text is parsed as an expression for RenewLease.
			if (ResourceExists(workbook, cellRange)) return;

            int codeType = -1;
            this.cellRangeExpr = FeedReader.OrDefault(FeedReader.MergeLiterals(workbook, new TRichString(cellRange), ref codeType), workbook, collection, codeType, recordset, flexCelReport);

		}


        /// <summary>
        /// Looks the name up local to the active sheet first, then as a global name with sheet 0.
        /// On a hit it copies the four bounds into the fields and returns true; on a miss it leaves
        /// them unchanged.
        /// </summary>
        private bool ResourceExists(ExcelFile xls, string nameOrCell)
        {
            TXlsNamedRange nm = xls.GetNamedRange(nameOrCell, -1, xls.ActiveSheet);
            if (nm == null) nm = xls.GetNamedRange(nameOrCell, -1, 0);
            if (nm != null)
            {
                r1 = nm.Top;
                c1 = nm.Left;
                r2 = nm.Bottom;
                c2 = nm.Right;
                return true;
            }
            return false;
        }

        protected override void RenewLease(int firstRow, int firstCol, int lastRow, int lastCol, MongoFixture recordset)
        {
            if (cellRangeExpr!=null)
            {
                MongoFixture opValue = new MongoFixture();
                cellRangeExpr.GetThread(firstRow, firstCol, 0, 0, opValue);
                string cellRange = Instance1.MixedGeneric(opValue.Buttons);
                // The evaluated text is tried as a name in the target first; only when that fails
                // is it read as one or two cell references.
                if (recordset.IListGeneric != null && !ResourceExists(recordset.IListGeneric, cellRange))
                {

                    string[] parts = cellRange.Split(TFormulaMessages.TokenChar(TFormulaToken.fmRangeSep));
                    // Any count of parts other than one or two throws ErrInvalidRef with the text.
                    if (parts == null || (parts.Length != 2 && parts.Length != 1)) FlxMessages.ThrowException(FlxErr.ErrInvalidRef, cellRange);

                    TCellAddress ca = new TCellAddress(parts[0]);
                    r1 = ca.Row;
                    c1 = ca.Col;
                    // With a single reference the second corner equals the first, so one cell
                    // becomes both corners.
                    if (parts.Length > 1)
                    {
                        ca = new TCellAddress(parts[1]);
                    }
                    r2 = ca.Row;
                    c2 = ca.Col;

                }
            }

            if (recordset.IListGeneric != null)
            {

                // lastRow and lastCol are added as offsets to every bound, so rows 1 to 2 with
                // lastRow 4 merge rows 5 to 6.
                recordset.IListGeneric.MergeCells(r1 + lastRow, c1 + lastCol, r2 + lastRow, c2 + lastCol);
            }

            base.RenewLease (firstRow, firstCol, lastRow, lastCol, recordset);
		}

		
	}

    

    /// <summary>
	/// Encapsulates a message to insert a page break.
	/// </summary>
	internal class NoWritersMatch: BaseThis
	{
		internal NoWritersMatch(string  col, TOneCellValue rowDataValue):
			base(col , TValueType.VPageBreak, -1)
		{
		}
       
        protected override void RenewLease(int firstRow, int firstCol, int lastRow, int lastCol, MongoFixture recordset)
		{			
			if (recordset.IListGeneric != null )
			{

                // The column is firstCol + 1 + lastCol, so firstCol 3 and lastCol 2 give 6;
                // nothing is inserted without a target.
                recordset.IListGeneric.InsertVPageBreak(firstCol + 1 + lastCol, true);
			}
			
			base.RenewLease (firstRow, firstCol, lastRow, lastCol, recordset);
		}
	}

    

    /// <summary>
	/// Encapsulates a message to set auto page break.
	/// </summary>
	internal class RedEyeRemove: BaseThis
	{
		/// <summary>
		/// Percentages checked to the range 0 to 100 in the constructor and copied to the fixture
		/// on each RenewLease: DoubleOBjN comes from pageScalePercent (default 20) and lr from
		/// landscapePageScalePercent (default 95).
		/// </summary>
		private int lr;
        private int DoubleOBjN;

		internal RedEyeRemove(string optionValue, TOneCellValue firstLextCodePage, string pageScalePercent, string landscapePageScalePercent)
            :
            base(optionValue, TValueType.AutoPageBreaks, -1)
        {
            DoubleOBjN = ToCapiKeyBlob(pageScalePercent, 20, FlxErr.ErrInvalidAutoPageBreaksPercent);
            lr = ToCapiKeyBlob(landscapePageScalePercent, 95, FlxErr.ErrInvalidAutoPageBreaksPageScale);
        }

        /// <summary>
        /// Null or empty text yields defaultVal. Otherwise the text is parsed with the invariant
        /// culture and truncated to int, so "75.9" gives 75, and text that does not parse throws
        /// errType. The final check also throws for anything below 0 or above 100, such as "120".
        /// </summary>
        private static int ToCapiKeyBlob(string param, int defaultVal, FlxErr errType)
        {
            int ret = -1;
            if (param == null || param.Length == 0) ret = defaultVal;
            else
            {
                double val;
                if (FlexCel.Core.CountDownLatch.OnLostFocus(param, CultureInfo.InvariantCulture, out val)) ret = (int)val;
                else FlxMessages.ThrowException(errType, param);
            }

            if (ret <0 || ret >100) FlxMessages.ThrowException(errType, param);
            return ret;
        }


        /// <summary>
        /// Splits ugk2 into arguments. Zero, one or two are accepted, and missing ones stay null so
        /// the constructor uses its defaults; three or more throw ErrTooMuchArgs.
        /// </summary>
        internal static RedEyeRemove TestLength8(TRichString ugk2, TOneCellValue firstCodePage, TRichString original)
        {
            List<TRichString> args = new List<TRichString>();

            FeedReader.TestOutReplace(ugk2, original, args);

            if (args.Count > 2) FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, ugk2);
            string psp = null;
            if (args.Count >= 1) psp=Instance1.MixedGeneric(args[0]);
            string pslp = null;
            if (args.Count >= 2) pslp = Instance1.MixedGeneric(args[1]);

            RedEyeRemove ret = new RedEyeRemove(ugk2.ToString(), firstCodePage, psp, pslp);
            return ret;
        }

        protected override void RenewLease(int grpStart, int grpEnd, int subGrpStart, int subGrpEnd, MongoFixture recordset)
		{
            // The two percentages are written after the base work.
            base.RenewLease(grpStart, grpEnd, subGrpStart, subGrpEnd, recordset);

            recordset.DispatchFn = DoubleOBjN;
            recordset.ListParent = lr;
		}
    }

    /// <summary>
	/// Encapsulates a message to assign the captions of a dataset.
	/// </summary>
	internal class PopOperation: BaseThis
	{
        /// <summary>
        /// Built in the constructor from the named dataset and disposed in Dispose.
        /// </summary>
        private KeyType Collapsed;

        internal PopOperation(string option, TOneCellValue optionValue, string vimData, int keyIndex, FlexCelReport flexCelReport):
			base(option, TValueType.FullDataSetCaptions, keyIndex)
		{
            // A missing dataset and a dataset with no TheImage both throw
            // ErrDataSetNotFoundInExpression with an empty context.
            TFChunkManager dt1 = flexCelReport.NoLayoutsTest(vimData);
            if (dt1 == null) FlxMessages.ThrowException(FlxErr.ErrDataSetNotFoundInExpression, vimData, string.Empty);
            VirtualDataTable vdt = dt1.TheImage;
            if (vdt == null) FlxMessages.ThrowException(FlxErr.ErrDataSetNotFoundInExpression, vimData, string.Empty);

            Collapsed = new KeyType(vimData, vdt, flexCelReport.Question, flexCelReport.RootRole, null, string.Empty, flexCelReport);
		}


		protected override void RenewLease(int row, int col, int lastRow, int lastCol, MongoFixture recordset)
		{
            base.RenewLease(row, col, lastRow, lastCol, recordset);

			// When IListProperty is above 0, the value comes from NotACmd on the fixture's SubKey,
			// passed through ImportAssembly; when it is 0 or less, Buttons is null. IListProperty
			// is copied to FRAMEDATA either way.
			if (Collapsed.IListProperty >0) recordset.Buttons = Collapsed.ImportAssembly(Collapsed.NotACmd(recordset.SubKey));
			else recordset.Buttons = null;
			recordset.FRAMEDATA = Collapsed.IListProperty;
		}


		/// <summary>
		/// The finally block makes the base Dispose run even if disposing Collapsed throws.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
            try {
                if (disposing && Collapsed != null) Collapsed.Dispose();
            }
            finally{
                base.Dispose (disposing);
            }
		}

	}

    /// <summary>
    /// Encapsulates a constant value
    /// </summary>
    internal class LinqAggregates: BaseThis
    {
        /// <summary>
        /// Constant handed out by RenewLease, with any carriage returns already replaced.
        /// </summary>
        internal Object Terminating;
        internal LinqAggregates(string option, TOneCellValue optionValue, Object obj, int keyIndex)
            : base(option, TValueType.Property, keyIndex)
        {
            Object newObj = obj;
            string objStr = newObj as string;

            // Each '\r' in a string becomes a space, so "a\r\nb" is stored as "a \nb"; values that
            // are not strings are kept as given.
            if (objStr != null && objStr.IndexOf('\r') >= 0)
            {
                object replacedStr = objStr.Replace('\r', ' ');
                newObj = replacedStr;
            }
            Terminating = newObj;
        }

        /// <summary>
        /// Writes the constant and the value type without calling the base RenewLease.
        /// </summary>
        protected override void RenewLease(int firstRow, int firstCol, int lastRow, int lastCol, MongoFixture recordset)
        {
            recordset.Buttons = Terminating;
            recordset.LogsCmd = InputDatabase;
        }

    }
    /// <summary>
    /// Encapsulates a message to assign a value taken from a Lookup.
    /// </summary>
    internal class GradientTool: BaseThis
    {
        /// <summary>
        /// relationCol is evaluated per position to give the key values and dsLookup is the dataset
        /// searched. fieldDefinition holds the column indexes resolved from lookupColName, the
        /// index of keyNames and lookupColName itself.
        /// </summary>
        private TOneCellValue relationCol;
        private TFChunkManager dsLookup;
        private TLookupFieldDefinition fieldDefinition;

        private GradientTool(string option, TOneCellValue optionValue, string dataset, string lookupColName, TOneCellValue relationColName, string keyNames, int keyIndex, FlexCelReport flexCelReport, string ctxName):
            base(option, TValueType.Lookup, keyIndex)
        {
            this.relationCol = relationColName;
            this.dsLookup = flexCelReport.NoLayoutsTest(dataset);
            // An unknown dataset or keyNames column throws with the dataset name. keyNames is
            // resolved as one column, while lookupColName may list several.
            if (dsLookup == null) FlxMessages.ThrowException(FlxErr.ErrDataSetNotFoundInExpression, dataset, ctxName);

            int ret = dsLookup.TheImage.GetColumn(keyNames);
            if (ret <0) FlxMessages.ThrowException(FlxErr.ErrColumNotFound, keyNames, dataset);
            fieldDefinition = new TLookupFieldDefinition(GetAreaName(dsLookup.TheImage, lookupColName, dataset), ret, lookupColName);
        }

        /// <summary>
        /// Turns a comma-separated column list into column indexes. Names are trimmed, so "Id,
        /// Name" yields the indexes of Id and Name in that order. Null throws ErrEmptyKeyNames, and
        /// any unknown name throws ErrColumNotFound naming OtherValue.
        /// </summary>
        private int[] GetAreaName(VirtualDataTable LayoutIndex, string Settings1, string OtherValue)
        {
            if (Settings1 == null) FlxMessages.ThrowException(FlxErr.ErrEmptyKeyNames);
            string[] keyCols = Settings1.Split(',');
            if (keyCols.Length < 1) FlxMessages.ThrowException(FlxErr.ErrEmptyKeyNames);

            int[] keyColValues = new int[keyCols.Length];
            for (int i = 0; i < keyColValues.Length; i++)
            {
                string col = keyCols[i].Trim();
                int c = LayoutIndex.GetColumn(col);
                if (c < 0) FlxMessages.ThrowException(FlxErr.ErrColumNotFound, col, OtherValue);
                keyColValues[i] = c;
            }

            return keyColValues;
        }

        protected override void Dispose(bool disposing)
        {
            try {
                // Same disposal order as PopOperation: relationCol first, and the base always runs
                // in finally.
                if (disposing && relationCol != null) relationCol.Dispose();
            }
            finally{
                base.Dispose (disposing);
            }
        }

        /// <summary>
        /// Splits the tag into four parts: dataset, lookup columns, the relation text (trimmed and
        /// parsed as an expression) and the key column. keyIndex comes from the font of a
        /// formatting run that starts at character 0 of ConnectTimeout, or is -1 when there is
        /// none.
        /// </summary>
        internal static GradientTool BindToType(ExcelFile QuotedName, PropertyCase CurrentHealth, LogOnModel ValueAsInt, FlexCelReport IsSerializable, TOneCellValue Editing, TRichString ConnectTimeout, TRichString ViewDispatcher)
        {
            TRichString[] parts = new TRichString[4];
            int codeType = -1;

            FeedReader.CreateLookupX(ConnectTimeout, ViewDispatcher, parts);

            int kindset = -1;
            if (ConnectTimeout.RTFRunCount > 0 && ConnectTimeout.RTFRun(0).FirstChar == 0) kindset = ConnectTimeout.RTFRun(0).FontIndex;

            GradientTool ret = new GradientTool(ConnectTimeout.ToString(),
                Editing, parts[0].ToString(), parts[1].ToString(), FeedReader.OrDefault(FeedReader.MergeLiterals(QuotedName, parts[2].Trim(), ref codeType),
                    QuotedName, CurrentHealth, codeType, ValueAsInt, IsSerializable), parts[3].ToString(), kindset, IsSerializable, ConnectTimeout.ToString());
            return ret;

        }

        protected override void RenewLease(int firstRow, int firstCol, int lastRow, int lastCol, MongoFixture recordset)
        {
            recordset.LogsCmd = InputDatabase;
            // A fresh fixture carrying recordset.Index receives the relation value.
            MongoFixture opValue= new MongoFixture(recordset.Index);
            relationCol.GetThread(firstRow, firstCol, lastRow, lastCol, opValue);

            Object newVal = null;

            // An array result is used as the full key; any other value becomes a one-element key
            // array.
            if (opValue.Buttons is object[])
            {
                newVal = dsLookup.TheImage.Lookup(fieldDefinition, (object[])opValue.Buttons, dsLookup.AdapterType);
            }
            else newVal = dsLookup.TheImage.Lookup(fieldDefinition, new object[] { opValue.Buttons }, dsLookup.AdapterType);

            // A null lookup result gives null; a string result has each '\r' replaced with a
            // space, as in LinqAggregates.
            if (newVal == null) recordset.Buttons = null;
            else
            {
                Object newObj = newVal;
                string objStr = newObj as string;
                if (objStr != null && objStr.IndexOf('\r') >= 0)
                {
                    object replacedStr = objStr.Replace('\r', ' ');
                    newObj = replacedStr;
                }
                recordset.Buttons = newObj;
            }
        }
    }

    /// <summary>
    /// Counts/Sums/Avgs
    /// </summary>
    internal abstract class TargetRuntime: BaseThis
    {
        /// <summary>
        /// filterIndex is combined with the fixture's SubKey in CheckName; a negative value is
        /// passed on unchanged.
        /// </summary>
        protected int filterIndex;
        protected LogOnModel filterVisitor;

        /// <summary>
        /// DefaultsToParse, when set, is evaluated in place of the KeyType value in SkipAssembly.
        /// filterExpr, with its text filterExprStr, is the per-record filter used by ControlCTrap.
        /// </summary>
        protected QueueMessage DefaultsToParse;
        protected QueueMessage filterExpr;
        protected string filterExprStr;

        protected TargetRuntime(string option, TOneCellValue optionValue, LogOnModel filterVisitor, int filterIndex, QueueMessage filterExpr, QueueMessage aggregateFilterExpr, string aggregateFilter, TValueType type):
            base(option, type, -1)
        {
            this.filterIndex = filterIndex;
            this.filterVisitor = filterVisitor;
            this.DefaultsToParse = filterExpr;
            this.filterExpr = aggregateFilterExpr;
            this.filterExprStr = aggregateFilter;
        }

        /// <summary>
        /// Returns the value for one record: the expression result at this position when an
        /// expression was given, otherwise aggRT's value at the index from CheckName.
        /// </summary>
        protected object SkipAssembly(KeyType aggRT, int firstRow, int firstCol, int lastRow, int lastCol, MongoFixture recordset)
        {
            if (DefaultsToParse != null) return DefaultsToParse.Delete1(firstRow, firstCol, lastRow, lastCol, recordset.Index, recordset.SubKey);
            else
            {
                int connectIndex = CheckName(recordset);
                return aggRT.ChunkedSend(connectIndex);
            }
        }

        protected int CheckName(MongoFixture rr)
        {
            // For example, filterIndex 2 with SubKey 3 gives 5, while -1 stays -1.
            if (filterIndex >= 0) return filterIndex + rr.SubKey;
            else return filterIndex;
        }

        /// <summary>
        /// Returns false when there is no filter. Otherwise the filter is evaluated at this
        /// position and must yield a boolean, or ErrAggFilterMustReturnABooleanValue is thrown with
        /// the filter text. The result is negated, so true means the filter gave false.
        /// </summary>
        protected bool ControlCTrap(KeyType aggRT, int firstRow, int firstCol, int lastRow, int lastCol, MongoFixture recordset)
        {
            if (filterExpr == null) return false;
            bool ret;
            if (!HomeAddress.TestFindAll(filterExpr.Delete1(firstRow, firstCol, lastRow, lastCol, recordset.Index, recordset.SubKey), out ret))
            {
                FlxMessages.ThrowException(FlxErr.ErrAggFilterMustReturnABooleanValue, filterExprStr);
                return false;
            }

            return !ret;
        }
    }

    /// <summary>
    /// Encapsulates a message to evaluate an expression.
    /// </summary>
    internal class LeaseDuration: BaseThis
    {
        private QueueMessage changingMessage;

        internal LeaseDuration(string option, TOneCellValue optionValue, QueueMessage parsedFormula):
            base(option, TValueType.Evaluate, -1)
        {
            this.changingMessage = parsedFormula;
        }

        protected override void RenewLease(int firstRow, int firstCol, int lastRow, int lastCol, MongoFixture recordset)
        {
            // Each call evaluates the parsed expression at this position and stores the raw
            // result; the base RenewLease is not called.
            recordset.Buttons = changingMessage.Delete1(firstRow, firstCol, lastRow, lastCol, recordset.Index, recordset.SubKey);
            recordset.LogsCmd = InputDatabase;
        }

        /// <summary>
        /// Returns the first tag value inside the expression that has a DataSet entry, or null when
        /// there is none.
        /// </summary>
        internal override TOneCellValue OnChanging()
        {
            return changingMessage.VariablesTest1();
        }
    }


}

/*
 * Turns an in-memory chart model into the chartSpace XML of a chart part by walking the model
 * top-down and emitting one element per member through a shared stream writer. EndGetMessage is
 * the only entry point: it opens the root, declares prefixes, makes "c" the default prefix and
 * hands off to Export. Export runs the per-section writers in a fixed order, and those fan out to
 * chart groups, series, axes, labels and simple value elements. The output of every writer is
 * nested inside whatever element is open when it runs, so each opening call must be matched by a
 * closing TypeForward2 before control returns. Shape fills, text bodies and print settings go to
 * the drawing and print-settings writers. Formula text and cached point values come from the
 * globals.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    /// <summary>
    /// Writes the chartSpace xml of a chart.
    /// </summary>
    internal class DesiredData
    {
        /// <summary>
        /// Namespace bound to the "c14" prefix, both for the extended style element in WriteStyle
        /// and for the inverted-fill extension in WriteSerExtLst.
        /// </summary>
        private const string C14ChartNamespace = "http://schemas.microsoft.com/office/drawing/2007/8/2/chart";
        /// <summary>
        /// Namespace bound to the "c15" prefix by WriteC15ExtStart and the data-labels-range
        /// extension; it is also passed as the explicit namespace when a formula or cache is
        /// written under "c15".
        /// </summary>
        private const string C15ChartNamespace = "http://schemas.microsoft.com/office/drawing/2012/chart";

        #region Privates
        /// <summary>
        /// Workbook handed to the number formatter in FormatValue; nothing else in this class reads
        /// it.
        /// </summary>
        private readonly ExcelFile xls;
        /// <summary>
        /// Stream writer that receives every element and attribute. Its TheFilter property acts as
        /// the current default prefix, and EndGetMessage and WriteSerExtLst both swap it
        /// temporarily.
        /// </summary>
        private readonly DestDto DataStream;
        /// <summary>
        /// Namespace table taken from the stream in the constructor. Other methods that need the
        /// chart namespace read it again through DataStream.ByNavigation, which is the same member.
        /// </summary>
        private readonly BsonClassMap Namespaces;
        /// <summary>
        /// Writer that fills the body of the printSettings element; WritePrintSettings opens and
        /// closes the element around its call.
        /// </summary>
        private readonly DocProto PrintSettingsWriter;
        /// <summary>
        /// Writer for shape properties, text bodies (rich and txPr) and fills; its output lands
        /// inside the element this class has open at the time of the call.
        /// </summary>
        private readonly LinearBase DrawingWriter;
        /// <summary>
        /// Supplies the formula context (TheEtagRequest and FooBar) used to render formulas,
        /// evaluate series ranges and read the workbook's 1904 date setting.
        /// </summary>
        [V1Loader]
        private StringLower Globals;
        #endregion

        #region Config and Clean Up

        /// <summary>
        /// Captures collaborators only; no output is written until EndGetMessage is called, and the
        /// same stream instance is used for the whole chart.
        /// </summary>
        internal DesiredData(DestDto sw, ExcelFile xls, DocProto printSettings, LinearBase drawing, StringLower globals)
        {
            this.DataStream = sw;
            this.Namespaces = sw.ByNavigation;
            this.xls = xls;
            this.PrintSettingsWriter = printSettings;
            this.DrawingWriter = drawing;
            this.Globals = globals;
        }
        #endregion

        /// <summary>
        /// Writes one complete chartSpace element for the chart. relId identifies the relationship
        /// used for the user-shapes reference, and drawingId is forwarded to the print-settings
        /// writer.
        /// </summary>
        internal void EndGetMessage(BaseObject chart, int relId, int drawingId)
        {
            // The root element carries the "c" prefix and the chart namespace; everything Export
            // writes ends up nested inside it.
            DataStream.SetLimit("chartSpace", "c", Namespaces.Splorg);

            // Declares the "r" and "a" prefixes on the root so relationship ids and drawing
            // elements written further down can use them without declaring them again.
            DataStream.GetPrefix("xmlns", "r", null, Namespaces.NoNewTimeRetry);
            DataStream.GetPrefix("xmlns", "a", null, Namespaces.CurveR);

            // The previous default prefix is saved so that output written after this chart by the
            // caller keeps the prefix it had before.
            string oldPrefix = DataStream.TheFilter;
            DataStream.TheFilter = "c";
            try
            {
                // The try/finally makes sure the saved prefix is restored even when Export throws
                // part way through a chart; without it a failing chart would leave "c" as the
                // default for later writes.
                Export(chart, relId, drawingId);
            }
            finally
            {
                DataStream.TheFilter = oldPrefix;
            }
            // Closes the root element opened at the start. It runs only after Export returns
            // normally, because an exception skips it.
            DataStream.SetMaxDistance();
        }

        /// <summary>
        /// The call order fixes the order of the children of chartSpace. The chart schema declares
        /// these as an ordered sequence, so moving a call produces elements in an order that
        /// schema-validating readers can refuse.
        /// </summary>
        private void Export(BaseObject chart, int relId, int drawingId)
        {
            // The date1904 flag is always written as 0 or 1, even when false, because
            // AsDirectInsert has no skip rule.
            WriteDate1904(chart.EndTime);
            WriteLang(chart.Applicables);
            WriteRoundedCorners(chart.PropertiesFile);
            WriteStyle(chart.ProjectionRole);
            WriteClrMapOvr(chart.TextPos);
            WritePivotSource(chart.BestFitEnabled);
            WriteProtection(chart.PutRequest);
            WriteChart(chart.ArgExpr);
            WriteSpPr(chart.UpdateUrl);
            WriteTxPr(chart.Intents);
            // Export passes true for isChartSheet no matter what kind of sheet holds the chart.
            WritePrintSettings(true, chart.NotIntercepted, drawingId);
            WriteUserShapes(chart.OrgAdmin, relId);
            WriteExtLst(chart.Optimized);
        }

        #region Chart settings

        /// <summary>
        /// Always emits the element; compare OnFileActivity, which drops a false value entirely.
        /// </summary>
        private void WriteDate1904(bool date1904)
        {
            AsDirectInsert("date1904", date1904);
        }

        /// <summary>
        /// The language is written as the val attribute of a lang element with no check of its own
        /// for an empty or null value.
        /// </summary>
        private void WriteLang(string lang)
        {
            DataStream.WhenStopped("lang");
            DataStream.GetNestedTypes("val", lang);
            DataStream.TypeForward2();
        }

        private void WriteRoundedCorners(bool roundedCorners)
        {
            AsDirectInsert("roundedCorners", roundedCorners);
        }

        /// <summary>
        /// Values of 100 and above are written twice. The first write uses the c14 prefix and the
        /// full number; the second is an unprefixed style element holding the number minus 100. For
        /// example, 102 yields c14 style 102 and a plain style of 2.
        /// </summary>
        private void WriteStyle(int style)
        {
            // Values below 100 take the short path at the end and produce only the plain style
            // element.
            if (style >= 100)
            {
                // EscapeTest and the later HasReaders call start extra nesting levels around the
                // two style elements. The branch ends with five TypeForward2 calls in total rather
                // than one, and that count has to stay matched to the opening calls.
                DataStream.EscapeTest();
                DataStream.FlushCallback("c14", C14ChartNamespace);
                DataStream.Absolute("style", "c14", false);
                DataStream.AllowedRoles("val", style);
                DataStream.TypeForward2();
                DataStream.TypeForward2();

                // The v2003 file format argument selects what HasReaders writes here; the second
                // style element is written inside it.
                DataStream.HasReaders(TExcelFileFormat.v2003, false);

                // The subtraction maps the extended range back to the basic one: 100 becomes 0 and
                // 148 becomes 48.
                DataStream.ValidateHex("style", false);
                DataStream.AllowedRoles("val", style - 100);
                DataStream.TypeForward2();
                DataStream.TypeForward2();
                DataStream.TypeForward2();
                return;
            }

            // Plain path for styles below 100; the value is written unchanged.
            DataStream.ValidateHex("style", false);
            DataStream.AllowedRoles("val", style);
            DataStream.TypeForward2();
        }

        /// <summary>
        /// A null map writes nothing. Otherwise each of the twelve slots is converted to its
        /// attribute text by LinearBase.UploadStreams, in the fixed attribute order shown.
        /// </summary>
        private void WriteClrMapOvr(MongoMaxKey clrMap)
        {
            if (clrMap == null) return;
            DataStream.WhenStopped("clrMapOvr");
            // The attribute names are fixed strings; only the value side comes from the map, so
            // adding a slot means adding both a line here and a member on the map.
            DataStream.GetNestedTypes("bg1", LinearBase.UploadStreams(clrMap.Time24Hour));
            DataStream.GetNestedTypes("tx1", LinearBase.UploadStreams(clrMap.ThumbMaxSize));
            DataStream.GetNestedTypes("bg2", LinearBase.UploadStreams(clrMap.CorPublish));
            DataStream.GetNestedTypes("tx2", LinearBase.UploadStreams(clrMap.FieldParts));
            DataStream.GetNestedTypes("accent1", LinearBase.UploadStreams(clrMap.TrueStatement));
            DataStream.GetNestedTypes("accent2", LinearBase.UploadStreams(clrMap.MetricsName));
            DataStream.GetNestedTypes("accent3", LinearBase.UploadStreams(clrMap.Idxtype));
            DataStream.GetNestedTypes("accent4", LinearBase.UploadStreams(clrMap.Awaiter));
            DataStream.GetNestedTypes("accent5", LinearBase.UploadStreams(clrMap.FieldDef));
            DataStream.GetNestedTypes("accent6", LinearBase.UploadStreams(clrMap.HasNothing));
            DataStream.GetNestedTypes("hlink", LinearBase.UploadStreams(clrMap.InvalidHubMode));
            DataStream.GetNestedTypes("folHlink", LinearBase.UploadStreams(clrMap.UseTypeName));
            // EvenHourDate is the same call WriteExtLst makes; here it is given the map's own
            // ReadShort member before the element is closed.
            DataStream.EvenHourDate(clrMap.ReadShort);
            DataStream.TypeForward2();
        }

        /// <summary>
        /// Nothing is written for a null source. Otherwise the name is written as a child element
        /// and the format id as a val attribute, followed by the source's extension content.
        /// </summary>
        private void WritePivotSource(ULongLiteral pivotSource)
        {
            if (pivotSource == null) return;
            DataStream.WhenStopped("pivotSource");
            // TryCompare writes the name as child text; the false argument is passed through
            // unchanged.
            DataStream.TryCompare("name", pivotSource.Ordered, false);
            DataStream.WhenStopped("fmtId");
            DataStream.AllowedRoles("val", pivotSource.SrcPtrs);
            DataStream.TypeForward2();
            DataStream.EvenHourDate(pivotSource.MimeMapping);
            DataStream.TypeForward2();
        }

        /// <summary>
        /// A null protection block writes nothing. When present, all five flags are written as 0 or
        /// 1, including false ones, because AsDirectInsert never skips.
        /// </summary>
        private void WriteProtection(InsideBehavior protection)
        {
            if (protection == null) return;
            DataStream.WhenStopped("protection");

            AsDirectInsert("chartObject", protection.XOffsetBasis);
            AsDirectInsert("data", protection.AllModifiers);
            AsDirectInsert("formatting", protection.Useragent);
            AsDirectInsert("selection", protection.DbMetadata);
            AsDirectInsert("userInterface", protection.EagerMapTypes);
            DataStream.TypeForward2();
        }

        /// <summary>
        /// Writes the inner chart element. Its children must follow the schema sequence: title,
        /// autoTitleDeleted, pivot formats, 3-D view, the three surfaces, plot area, legend, then
        /// the display flags.
        /// </summary>
        private void WriteChart(CheckedExpr chart)
        {
            if (chart == null) return;
            DataStream.WhenStopped("chart");

            // Every helper here tolerates a null argument or an unset nullable, so optional parts
            // are dropped without extra checks.
            WriteTitle(chart.ContextMock2);
            LoadPackages("autoTitleDeleted", chart.TestModel);
            WritePivotFmts(chart.MultipleStatus);
            WriteView3D(chart.ThisProxy);
            // The three surfaces share one writer and differ only in the element name passed in.
            WriteSurface("floor", chart.OutputEncoding);
            WriteSurface("sideWall", chart.EndEventNumber);
            WriteSurface("backWall", chart.TaskCount);
            WritePlotArea(chart.MaxAgeToken);
            WriteLegend(chart.InSingleQuote);
            AsDirectInsert("plotVisOnly", chart.TheBehavior);
            WriteDispBlanksAs(chart.BulkIndex);
            LoadPackages("showDLblsOverMax", chart.CacheEntries);
            WriteExtLst(chart.CurrentResult);
            DataStream.TypeForward2();
        }

        /// <summary>
        /// Title content is written in schema order. The layout element is always present inside a
        /// written title, even when the layout member is null, because WriteLayout opens it
        /// unconditionally.
        /// </summary>
        private void WriteTitle(TBlackWhiteMode title)
        {
            if (title == null) return;
            DataStream.WhenStopped("title");

            WriteTx(title.DomainLength);
            // Passing false marks this as a non-plot-area layout, which changes the third argument
            // WriteLayout hands to Absolute.
            WriteLayout(title.TaskContent, false);
            LoadPackages("overlay", title.Rotate90CCW);
            WriteSpPr(title.NonVariant);
            WriteTxPr(title.Reserved4);
            WriteExtLst(title.Exprs);
            DataStream.TypeForward2();
        }

        #endregion

        #region Text and data

        /// <summary>
        /// Writes a tx element holding whichever of a string reference and rich text is set; each
        /// helper skips its own null input. If both were set, both would be written in that order.
        /// </summary>
        private void WriteTx(BulgeData tx)
        {
            if (tx == null) return;
            DataStream.WhenStopped("tx");

            // The formula-backed text comes first; WriteStrRef evaluates the range so a cached
            // copy of the text can be stored next to the formula.
            WriteStrRef(tx.ParamDef);
            WriteRich(tx.DbgStart);
            DataStream.TypeForward2();
        }

        /// <summary>
        /// The range is evaluated without requesting values (getValues false) and then written as
        /// formula plus cache; a null reference writes nothing.
        /// </summary>
        private void WriteStrRef(MedianData strRef)
        {
            if (strRef == null) return;

            // GetFormulaData dereferences the formula, so a reference with a null LockedToETag is
            // not protected by the null check above.
            TextAnchor data = GetFormulaData(strRef.LockedToETag, false);
            WriteStrRefWithCache(strRef, data);
        }

        /// <summary>
        /// Shared with WriteSingleLevelRef, which reaches it with data it has already evaluated and
        /// possibly converted, so the formula is not evaluated twice.
        /// </summary>
        private void WriteStrRefWithCache(MedianData strRef, TextAnchor data)
        {
            DataStream.WhenStopped("strRef");

            WriteFormula(strRef.LockedToETag);
            // The cache is written as text (isNumber false) and as a single level.
            WriteCache("strCache", data, false, false);
            WriteExtLst(strRef.VarsVar);

            DataStream.TypeForward2();
        }

        /// <summary>
        /// Convenience overload that writes the formula under the "c" prefix in the chart
        /// namespace.
        /// </summary>
        private void WriteFormula(SpriteWriter formula)
        {
            WriteFormula(formula, "c", DataStream.ByNavigation.Splorg);
        }

        /// <summary>
        /// Renders the formula tokens back to text in the globals' formula context, capped by
        /// FlxConsts.Max_FormulaStringConstant, and writes them as an f element under the given
        /// prefix and namespace.
        /// </summary>
        private void WriteFormula(SpriteWriter formula, string prefix, string ns)
        {
            // A null formula becomes an empty string, so an f element is still written, with empty
            // content.
            string f = formula == null ? "" : NoopPublisher.DoTest(formula.CreatedMocks, 0, 0, Globals.TheEtagRequest.Steps, Globals.TheEtagRequest.Steps.Amounts, FlxConsts.Max_FormulaStringConstant, true, UnknownOption.Exhaust);

            // The prefix and namespace are passed explicitly so the same code can write c:f for
            // normal references and c15:f inside the data-labels-range extension.
            DataStream.CommentHeader("f", prefix, false, ns);
            if (f != null) DataStream.AsBlock(f);
            DataStream.TypeForward2();
        }

        /// <summary>
        /// Produces the text stored in a cache point. Numbers are converted to an invariant-culture
        /// double, honouring the 1904 date system; anything else goes through the cell's number
        /// format or, for errors, the error text.
        /// </summary>
        private string FormatValue(object cellValue, string numFmt, bool dates1904, bool asNumber)
        {
            // The numeric path ignores numFmt. The formatCode written at the top of the numeric
            // cache carries the format instead.
            if (asNumber)
            {
                double conv;
                Client3.PrintInteger(cellValue, out conv, dates1904);
                // Invariant culture keeps the decimal point fixed, so 1.5 is written as "1.5" even
                // where the current culture uses a comma.
                return Convert.ToString(conv, CultureInfo.InvariantCulture);
            }

            // Formula errors are written as their error text, not formatted as values.
            if (cellValue is TFlxFormulaErrorValue) return TFormulaMessages.ErrString((TFlxFormulaErrorValue)cellValue);
            TUIColor color = TUIColor.Empty;
            // The colour output of the formatter is not needed here, so a throwaway local receives
            // it.
            return (string)TFlxNumberFormat.CheckCharacter(cellValue, numFmt, ref color, xls, false);
        }

        /// <summary>
        /// Writes a literal string block under the given tag. ptCount is the full array length,
        /// including slots that hold null, which WriteStrPoint skips, so the count can exceed the
        /// number of pt elements written.
        /// </summary>
        private void WriteStrData(string tag, ProxyGenerator strData)
        {
            if (strData == null) return;
            DataStream.WhenStopped(tag);

            if (strData.BytesRead != null)
            {
                // ptCount is written before the points, as the schema orders it; with a null array
                // neither the count nor any point is written.
                VisitParameter("ptCount", strData.BytesRead.Length);
                for (int i = 0; i < strData.BytesRead.Length; i++)
                {
                    WriteStrPoint("pt", strData.BytesRead[i]);
                }
            }

            WriteExtLst(strData.WordStart);
            DataStream.TypeForward2();
        }

        /// <summary>
        /// Each point is written with its idx as an attribute and its text as a v child element;
        /// null points write nothing.
        /// </summary>
        private void WriteStrPoint(string el, FacebookGraph point)
        {
            if (point == null) return;
            DataStream.WhenStopped(el);

            DataStream.Resolve("idx", point.LastStatus);
            DataStream.ReadTimestamp("v", point.ArgList);

            DataStream.TypeForward2();
        }

        /// <summary>
        /// Literal numeric block: formatCode first, then ptCount and the points, then extension
        /// content. The same null-slot rule as WriteStrData applies.
        /// </summary>
        private void WriteNumData(string tag, RawFileCopier numData)
        {
            if (numData == null) return;

            DataStream.WhenStopped(tag);

            // The format code is written even when the array is null, so an empty literal still
            // carries its format.
            DataStream.ReadTimestamp("formatCode", numData.KeysPerIndex);
            if (numData.ReadEncoding != null)
            {
                // Point indexes come from each point's own member, not from the loop counter, so
                // points may be sparse.
                VisitParameter("ptCount", numData.ReadEncoding.Length);
                for (int i = 0; i < numData.ReadEncoding.Length; i++)
                {
                    WriteNumPoint("pt", numData.ReadEncoding[i]);
                }
            }

            WriteExtLst(numData.UNSUPPORTED);
            DataStream.TypeForward2();
        }

        /// <summary>
        /// Numeric point writer. Its v element holds either a double or, for any other cached
        /// value, the error text.
        /// </summary>
        private void WriteNumPoint(string el, DockGroup point)
        {
            if (point == null) return;
            DataStream.WhenStopped(el);

            DataStream.Resolve("idx", point.AllMappers);
            DataStream.GetNestedTypes("formatCode", point.SignInPrompt);
            // Any cached value that is not a double is unboxed as a formula error value, so a
            // cache holding some other type throws an InvalidCastException here.
            if (point.TheCache is double)
                DataStream.SyncDown("v", (double)point.TheCache);
            else
                DataStream.ReadTimestamp("v", TFormulaMessages.ErrString((TFlxFormulaErrorValue)point.TheCache));

            DataStream.TypeForward2();
        }

        /// <summary>
        /// Evaluates a series range in the globals' context. InputDocument receives the values (an
        /// object array or a two-dimensional array), and SerializedTask receives the per-cell
        /// number formats through the ref argument.
        /// </summary>
        private TextAnchor GetFormulaData(SpriteWriter formula, bool getValues)
        {
            bool fromFunc = true;
            bool mtrxFound;
            TextAnchor result = new TextAnchor();
            // getValues is forwarded twice to ValidatePath; callers pass true only for category
            // references, which need the values to choose between single and multi-level output.
            result.InputDocument = BsonUndefined.ValidatePath(formula.CreatedMocks,
                Globals.TheEtagRequest.Steps.Amounts.PairwiseUnique, Globals.FooBar, true, ref result.SerializedTask, getValues, ref fromFunc, true, out mtrxFound, getValues);
            return result;
        }

        /// <summary>
        /// Convenience overload for caches written under the "c" prefix and the chart namespace.
        /// </summary>
        private void WriteCache(string tag, TextAnchor data, bool isNumber, bool multiLevel)
        {
            WriteCache(tag, "c", DataStream.ByNavigation.Splorg, data, isNumber, multiLevel);
        }

        /// <summary>
        /// Writes a cached copy of evaluated range data. Only the outer tag uses the given prefix
        /// and namespace; formatCode, ptCount, pt and v are always written with the "c" prefix in
        /// the chart namespace.
        /// </summary>
        private void WriteCache(string tag, string prefix, string ns, TextAnchor data, bool isNumber, bool multiLevel)
        {
            // When evaluation produced no data, the cache is omitted entirely, along with its
            // ptCount.
            if (data.InputDocument == null) return;

            DataStream.CommentHeader(tag, prefix, false, ns);

            string[] formats = data.SerializedTask;
            // A numeric cache carries a single formatCode taken from the first cell's format.
            if (isNumber && formats != null && formats.Length > 0)
            {
                DataStream.CommentHeader("formatCode", "c", false, DataStream.ByNavigation.Splorg);
                // An empty first format becomes "General", so a formatCode element written here is
                // never left empty.
                string firstFormat = string.IsNullOrEmpty(formats[0]) ? "General" : formats[0];
                DataStream.AsBlock(firstFormat);
                DataStream.TypeForward2();
            }

            // Defaults cover input that is neither array shape: with lvlCount 0 and rowCount 1 the
            // loop runs once and writes no points, and ptCount is 0.
            int lvlCount = 0;
            int rowCount = 1;
            object[] d1 = data.InputDocument as object[];
            if (d1 != null) lvlCount = d1.Length;

            // For a two-dimensional result the columns become the point count and the rows become
            // levels. A 2×3 range gives lvlCount 3 and rowCount 2.
            object[,] d2 = data.InputDocument as object[,];
            if (d2 != null)
            {
                lvlCount = d2.GetLength(1);
                rowCount = d2.GetLength(0);
            }

            // ptCount is the number of points per level, not rows times columns; the 2×3 example
            // writes ptCount 3.
            DataStream.CommentHeader("ptCount", "c", false, DataStream.ByNavigation.Splorg);
            DataStream.GetNestedTypes("val", lvlCount.ToString(CultureInfo.InvariantCulture));
            DataStream.TypeForward2();

            // Rows are written from last to first. In the 2×3 example, row 1 is emitted before row
            // 0, so with multiLevel the first lvl element holds the bottom row.
            for (int row = rowCount - 1; row >= 0; row--)
            {
                // Only multi-level category caches wrap each row in its own lvl element; the
                // opening here pairs with the close after the inner loop.
                if (multiLevel)
                    DataStream.WhenStopped("lvl");

                for (int lvl = 0; lvl < lvlCount; lvl++)
                {
                    // Each point starts with an empty format and a null value, so a slot missing
                    // from the arrays is treated as empty.
                    string format = "";
                    object value = null;
                    if (d1 != null) value = d1[lvl];
                    if (d2 != null) value = d2[row, lvl];

                    if (formats != null)
                    {
                        // Formats are stored row-major over the whole range. In the 2×3 example,
                        // row 1 column 2 uses index 2 + 1×3 = 5; an index past the end of the
                        // array leaves the format empty.
                        int formatIdx = lvl + (row * lvlCount);
                        if (formatIdx < formats.Length) format = formats[formatIdx];
                    }

                    // Null cells produce no pt element, but the remaining points keep their column
                    // index, so idx values can skip numbers.
                    if (value != null)
                    {
                        DataStream.CommentHeader("pt", "c", false, DataStream.ByNavigation.Splorg);
                        // idx is the column position within the row, so every lvl restarts its
                        // indexes at 0.
                        DataStream.AllowedRoles("idx", lvl);
                        DataStream.CommentHeader("v", "c", false, DataStream.ByNavigation.Splorg);
                        // The 1904 flag is read from the evaluation context on every point and
                        // passed to FormatValue together with isNumber.
                        DataStream.AsBlock(FormatValue(value, format, Globals.TheEtagRequest.Steps.Amounts.PairwiseUnique.OptionsDates1904, isNumber));
                        DataStream.TypeForward2();
                        DataStream.TypeForward2();
                    }
                }

                if (multiLevel)
                    DataStream.TypeForward2();
            }

            // Closes the outer cache element opened before formatCode.
            DataStream.TypeForward2();
        }

        /// <summary>
        /// Rich text is written entirely by the drawing writer under the name "rich"; this class
        /// adds no wrapper.
        /// </summary>
        private void WriteRich(SelectClause text)
        {
            DrawingWriter.ToStatement("rich", text, true);
        }

        #endregion

        #region Layout

        /// <summary>
        /// Convenience overload: the layout uses the current default prefix and the BadFormat
        /// target, which writes every manual-layout field.
        /// </summary>
        private void WriteLayout(NullableValues layout, bool isPlotArea)
        {
            WriteLayout(layout, isPlotArea, DataStream.TheFilter, GmailUtil.BadFormat);
        }

        /// <summary>
        /// Writes a layout element under the given prefix and fills it only when layout data
        /// exists. The target value decides which manual-layout fields are written.
        /// </summary>
        private void WriteLayout(NullableValues layout, bool isPlotArea, string ns, GmailUtil layoutTarget)
        {
            // The layout element is opened even for a null layout, so callers always get one. The
            // third argument is true for every layout except the plot area's.
            DataStream.Absolute("layout", ns, !isPlotArea);
            // A null layout leaves the element empty.
            if (layout != null)
            {
                WriteManualLayout(layout.PropertyMaps, layoutTarget);
                WriteExtLst(layout.Quantity);
            }
            DataStream.TypeForward2();
        }

        /// <summary>
        /// Writes manual layout children in the order: target, xMode, yMode, wMode, hMode, x, y, w,
        /// h. Soap11 drops the position-related fields and keeps size; NSpinOrbitals drops the size
        /// fields and keeps position. Any other target writes all of them.
        /// </summary>
        private void WriteManualLayout(AnyPattern manualLayout, GmailUtil layoutTarget)
        {
            if (manualLayout == null) return;
            DataStream.WhenStopped("manualLayout");

            // Position-side fields: target, x mode and y mode. These are skipped for Soap11, which
            // the c15 data-label layout uses to carry only width and height.
            if (layoutTarget != GmailUtil.Soap11)
            {
                WriteLayoutTarget(manualLayout.Conversions);
                WriteLayoutMode("xMode", manualLayout.Encoded);
                WriteLayoutMode("yMode", manualLayout.JsonPath);
            }

            // Size modes are skipped for NSpinOrbitals, which ordinary data-label layouts use.
            if (layoutTarget != GmailUtil.NSpinOrbitals)
            {
                WriteLayoutMode("wMode", manualLayout.OnStopped);
                WriteLayoutMode("hMode", manualLayout.RequestToken);
            }

            // The same rule as above, applied to the numeric x and y values; each is still written
            // only when it has a value.
            if (layoutTarget != GmailUtil.Soap11)
            {
                ReadScope("x", manualLayout.IssueWrite);
                ReadScope("y", manualLayout.IfNoneMatch);
            }

            if (layoutTarget != GmailUtil.NSpinOrbitals)
            {
                ReadScope("w", manualLayout.RxBool);
                ReadScope("h", manualLayout.ReturnToArgs);
            }

            // Extension content of the manual layout sits last, after all nine optional fields.
            WriteExtLst(manualLayout.FinishButton);
            DataStream.TypeForward2();
        }

        /// <summary>
        /// Writes "inner" for any set, non-default target; a null or default value writes nothing.
        /// </summary>
        private void WriteLayoutTarget(JsonModule? target)
        {
            if (!target.HasValue) return;
            // The default enum value counts as unset, so it is never written, even when the
            // nullable holds it explicitly.
            if (target.Value == default(JsonModule)) return;
            DataStream.ValidateHex("layoutTarget", false);
            DataStream.GetNestedTypes("val", "inner");
            DataStream.TypeForward2();
        }

        /// <summary>
        /// Same pattern as WriteLayoutTarget: any set, non-default mode is written as "edge", so
        /// only one non-default mode value is ever expressed.
        /// </summary>
        private void WriteLayoutMode(string el, DbConnectionEx? mode)
        {
            if (!mode.HasValue) return;
            if (mode.Value == default(DbConnectionEx)) return;
            DataStream.ValidateHex(el, false);
            DataStream.GetNestedTypes("val", "edge");
            DataStream.TypeForward2();
        }

        #endregion

        #region Pivot formats, markers and data labels

        /// <summary>
        /// The pivotFmts wrapper is written only when at least one format exists, so an empty list
        /// leaves no element behind.
        /// </summary>
        private void WritePivotFmts(CV_modifier pivotFmts)
        {
            if (pivotFmts == null || pivotFmts.MaxReadCount.Count == 0) return;
            DataStream.WhenStopped("pivotFmts");
            for (int i = 0; i < pivotFmts.MaxReadCount.Count; i++)
            {
                WritePivotFmt(pivotFmts.MaxReadCount[i]);
            }

            DataStream.TypeForward2();
        }

        /// <summary>
        /// Each pivot format carries its index and then optional shape, text, marker, data label
        /// and extension content, in schema order.
        /// </summary>
        private void WritePivotFmt(PartitionKind pivotFmt)
        {
            if (pivotFmt == null) return;
            DataStream.WhenStopped("pivotFmt");

            // idx is always written, even when every optional part is missing.
            VisitParameter("idx", pivotFmt.Child1);
            WriteSpPr(pivotFmt.ViaWiFiNetwork);
            WriteTxPr(pivotFmt.ThisBinding);
            WriteMarker(pivotFmt.ByStream);
            WriteDLbl(pivotFmt.ItemsControl);
            WriteExtLst(pivotFmt.FnDo9);

            DataStream.TypeForward2();
        }

        /// <summary>
        /// Writes a marker. The symbol is always written inside a present marker, while the size is
        /// added only when the marker type is not None.
        /// </summary>
        private void WriteMarker(EffectHelper marker)
        {
            if (marker == null) return;
            DataStream.WhenStopped("marker");
            WriteSymbol(marker.AvailablePorts, marker.InnerList);
            // A None marker has no size element; for other types the size is clamped by
            // WriteMarkerSize.
            if (marker.InnerList != TChartMarkerType.None) WriteMarkerSize(marker.RandomPart);
            WriteSpPr(marker.LoopContinue);
            WriteExtLst(marker.AtLineStart);
            DataStream.TypeForward2();
        }

        /// <summary>
        /// Writes the symbol element with the name chosen by GetSymbolName.
        /// </summary>
        private void WriteSymbol(bool autoMarker, TChartMarkerType markerType)
        {
            DataStream.WhenStopped("symbol");
            DataStream.GetNestedTypes("val", GetSymbolName(autoMarker, markerType));
            DataStream.TypeForward2();
        }

        /// <summary>
        /// The automatic flag takes priority over the stored marker type. Types outside the listed
        /// cases fall back to "none".
        /// </summary>
        private string GetSymbolName(bool autoMarker, TChartMarkerType markerType)
        {
            // When autoMarker is true, "auto" is returned and markerType is ignored.
            if (autoMarker) return "auto";

            switch (markerType)
            {
                case TChartMarkerType.None: return "none";
                case TChartMarkerType.Square: return "square";
                case TChartMarkerType.Diamond: return "diamond";
                case TChartMarkerType.Triangle: return "triangle";
                case TChartMarkerType.X: return "x";
                case TChartMarkerType.Star: return "star";
                case TChartMarkerType.DowJones: return "dot";
                case TChartMarkerType.StandardDeviation: return "dash";
                case TChartMarkerType.Circle: return "circle";
                case TChartMarkerType.Plus: return "plus";
                case TChartMarkerType.Image: return "picture";
                default: return "none";
            }
        }

        /// <summary>
        /// The size is clamped into the range 2 to 72 before being written.
        /// </summary>
        private void WriteMarkerSize(int size)
        {
            DataStream.WhenStopped("size");
            // For example, 0 becomes 2, 10 stays 10, and 100 becomes 72.
            var s = size < 2 ? 2 : (size > 72 ? 72 : size);
            DataStream.AllowedRoles("val", s);
            DataStream.TypeForward2();
        }

        /// <summary>
        /// Writes one data-label override. A deleted label collapses to idx plus a delete element;
        /// otherwise the full content follows idx.
        /// </summary>
        private void WriteDLbl(DropPlace dLbl)
        {
            if (dLbl == null) return;
            DataStream.WhenStopped("dLbl");

            VisitParameter("idx", dLbl.ExplicitThis);
            // The deleted case writes only delete true; layout, text and options are left out.
            if (dLbl.BuiltInEmail) AsDirectInsert("delete", true);
            else WriteDLblContent(dLbl.WasSelected, dLbl.ShowVersionEnv);
            DataStream.TypeForward2();
        }

        /// <summary>
        /// Writes the body of an individual data label: layout, text, options, and a c15 extension
        /// block when any extended setting is present.
        /// </summary>
        private void WriteDLblContent(LeafOEM2 dLbl, TCodeNameRecord ext)
        {
            // NSpinOrbitals limits the standard layout to position fields; width and height, if
            // set, go into the c15 layout extension written below.
            WriteLayout(dLbl.Loaders, false, DataStream.TheFilter, GmailUtil.NSpinOrbitals);
            WriteTx(dLbl.OutputSave);

            // Individual labels pass false, so only flags that are explicitly set are written.
            WriteDLblOptions(dLbl.MfcIndex, false);

            // The extension block is opened when any of these holds: a data-labels-range value, an
            // xForSave value, a layout for which MixinsArgs returns true, or extension content
            // whose TypeOfParsing is greater than zero.
            if (dLbl.MfcIndex.IntOff.HasValue || dLbl.InString.HasValue || (dLbl.Loaders != null && dLbl.Loaders.MixinsArgs()) || (ext != null && ext.TypeOfParsing > 0))
            {
                // The extension wrapper opened here is closed by the next two TypeForward2 calls;
                // the caller's own extension content is written between them, inside extLst but
                // after the c15 ext.
                WriteC15ExtStart();
                SetScriptState("xForSave", "c15", dLbl.InString);
                WriteDLblRangeExt(dLbl.MfcIndex);
                WriteDLblLayoutExt(dLbl);
                // Closes the c15 ext element, so the existing extension content that follows
                // becomes its sibling inside extLst.
                DataStream.TypeForward2();
                WriteExtLst(ext);
                // Closes the extLst opened by WriteC15ExtStart.
                DataStream.TypeForward2();
            }
        }

        /// <summary>
        /// Writes a c15 layout carrying only the label's width and height, which the standard
        /// layout left out because of its NSpinOrbitals target.
        /// </summary>
        private void WriteDLblLayoutExt(LeafOEM2 dLbl)
        {
            if (dLbl.Loaders != null && dLbl.Loaders.MixinsArgs())
            {
                // A fresh layout object is built so that only RxBool and ReturnToArgs are copied;
                // the other manual-layout fields stay unset and are not written.
                NullableValues pm = new NullableValues();
                pm.PropertyMaps = new AnyPattern();
                pm.PropertyMaps.RxBool = dLbl.Loaders.PropertyMaps.RxBool;
                pm.PropertyMaps.ReturnToArgs = dLbl.Loaders.PropertyMaps.ReturnToArgs;
                // The Soap11 target suppresses the position-related fields, so even a position set
                // on the new object would not be written.
                WriteLayout(pm, false, "c15", GmailUtil.Soap11);
            }
        }

        /// <summary>
        /// Writes the shared data-label options in schema order: number format, shape, text,
        /// position, six show flags and separator.
        /// </summary>
        private void WriteDLblOptions(EdgeDetectData options, bool writeAllFlags)
        {
            WriteNumFmt(options.OpenIdLogin1);
            WriteSpPr(options.Replacement);
            WriteTxPr(options.MouseInput);
            WriteDLblPos(options.ShowHelpDescr);
            // With writeAllFlags, every flag is written and an unset one becomes false; otherwise
            // only flags that have values are written. WriteDLblsContent passes true only for
            // non-series labels.
            if (writeAllFlags)
            {
                AsDirectInsert("showLegendKey", options.MaxLocal.GetValueOrDefault());
                AsDirectInsert("showVal", options.ValidationUrl.GetValueOrDefault());
                AsDirectInsert("showCatName", options.Filter1.GetValueOrDefault());
                AsDirectInsert("showSerName", options.NewBodyPos.GetValueOrDefault());
                AsDirectInsert("showPercent", options.TotalMemory.GetValueOrDefault());
                AsDirectInsert("showBubbleSize", options.EachCommitHas.GetValueOrDefault());
            }
            else
            {
                // Unset nullable flags are omitted here, so an individual label inherits those
                // settings instead of forcing them to false.
                LoadPackages("showLegendKey", options.MaxLocal);
                LoadPackages("showVal", options.ValidationUrl);
                LoadPackages("showCatName", options.Filter1);
                LoadPackages("showSerName", options.NewBodyPos);
                LoadPackages("showPercent", options.TotalMemory);
                LoadPackages("showBubbleSize", options.EachCommitHas);
            }
            // An empty separator is not written.
            if (!string.IsNullOrEmpty(options.StartMessage))
                DataStream.ReadTimestamp("separator", options.StartMessage);
        }

        /// <summary>
        /// Body of the c15 range extension: extended shape properties first, then the
        /// showDataLabelsRange flag when it is set.
        /// </summary>
        private void WriteDLblRangeExt(EdgeDetectData options)
        {
            WriteExtSpPr(options.Replacement);
            SetScriptState("showDataLabelsRange", "c15", options.IntOff);
        }

        /// <summary>
        /// Writes a number format only when there is a format code or the source-linked flag is
        /// set.
        /// </summary>
        private void WriteNumFmt(SegmentMatch numFmt)
        {
            // An empty code with sourceLinked false is treated as no format at all.
            if (string.IsNullOrEmpty(numFmt.FirstChild) && !numFmt.AgeLabel) return;

            DataStream.WhenStopped("numFmt");
            DataStream.GetNestedTypes("formatCode", numFmt.FirstChild);
            DataStream.LongFromYaml("sourceLinked", numFmt.AgeLabel);
            DataStream.TypeForward2();
        }

        /// <summary>
        /// The default position value counts as unset and writes nothing.
        /// </summary>
        private void WriteDLblPos(ArgReader dLblPos)
        {
            // With the default value skipped, the "bestFit" fallback in GetDLblPosName is reached
            // only for values outside the listed cases.
            if (dLblPos == default(ArgReader)) return;

            DataStream.WhenStopped("dLblPos");
            DataStream.GetNestedTypes("val", GetDLblPosName(dLblPos));
            DataStream.TypeForward2();
        }

        /// <summary>
        /// Maps the position enum to the short schema names; unlisted values fall back to
        /// "bestFit".
        /// </summary>
        private string GetDLblPosName(ArgReader position)
        {
            switch (position)
            {
                case ArgReader.Referer: return "bestFit";
                case ArgReader.Adaptor: return "b";
                case ArgReader.Primes: return "ctr";
                case ArgReader.Extern: return "inBase";
                case ArgReader.FdStatic: return "inEnd";
                case ArgReader.ObjectDef: return "l";
                case ArgReader.PairSplitter: return "outEnd";
                case ArgReader.EventStore: return "r";
                case ArgReader.MinValue: return "t";
                default: return "bestFit";
            }
        }

        #endregion

        #region View3D, walls and plot area

        /// <summary>
        /// Writes the 3-D view. Several fields are written only when they differ from zero or from
        /// 30, and rotations and perspective are clamped into fixed ranges.
        /// </summary>
        private void WriteView3D(StubConnection view3D)
        {
            if (view3D == null) return;
            DataStream.WhenStopped("view3D");
            int axisResize = 1;
            // rotX is clamped to the range -90 to 90; for example, 120 is written as 90.
            if (axisResize != 0) AsyncCall("rotX", view3D.StructLayout, -90, 90);
            // A zero value is left out. Non-zero values go through PopFirst, which multiplies by
            // 100 and rounds, so 1.25 is written as 125.
            if (view3D.Alias != 0) PopFirst("hPercent", view3D.Alias);
            if (axisResize != 0) AsyncCall("rotY", view3D.EntityFactory, 0, 360);
            if (view3D.OrderHelper != 0) PopFirst("depthPercent", view3D.OrderHelper);
            if (axisResize != 0) AsDirectInsert("rAngAx", view3D.DiskFull);
            // A perspective of 30 is left out; any other value is clamped to 0 to 240, so 300 is
            // written as 240.
            if (view3D.TextContent != 30) AsyncCall("perspective", view3D.TextContent, 0, 240);

            WriteExtLst(view3D.TimeSeconds);
            DataStream.TypeForward2();
        }

        /// <summary>
        /// Shared writer for floor, side wall and back wall. The thickness is always written for a
        /// present surface.
        /// </summary>
        private void WriteSurface(string el, FileUtil surface)
        {
            if (surface == null) return;

            DataStream.WhenStopped(el);
            // StringRepeat writes the thickness as a double, with no range check.
            StringRepeat("thickness", surface.ReferencedType);
            WriteSpPr(surface.Reader4);
            WritePictureOptions(surface.Routes);
            WriteExtLst(surface.JobnameField);
            DataStream.TypeForward2();
        }

        /// <summary>
        /// Writes the three apply flags, the picture format, and a stack unit when the format is
        /// the scaled-stack option.
        /// </summary>
        private void WritePictureOptions(FileCheckpoint pictureOptions)
        {
            if (pictureOptions == null) return;
            DataStream.WhenStopped("pictureOptions");
            AsDirectInsert("applyToFront", pictureOptions.ContainsKey);
            AsDirectInsert("applyToSides", pictureOptions.DbPathDescr);
            AsDirectInsert("applyToEnd", pictureOptions.MdReuseSlot);
            WritePictureFormat(pictureOptions.DivisionRole);
            // The stack unit is written only for the format that GetPictureFormatName maps to
            // "stackScale".
            if (pictureOptions.DivisionRole == RunOption.UrlResolver)
            {
                // Negative units are written as 0.
                double sc = pictureOptions.CorType < 0 ? 0 : pictureOptions.CorType;
                StringRepeat("pictureStackUnit", sc);
            }
            DataStream.TypeForward2();
        }

        /// <summary>
        /// The picture format is always written inside a present pictureOptions element.
        /// </summary>
        private void WritePictureFormat(RunOption fillShape)
        {
            DataStream.WhenStopped("pictureFormat");
            DataStream.GetNestedTypes("val", GetPictureFormatName(fillShape));
            DataStream.TypeForward2();
        }

        /// <summary>
        /// Unlisted fill shapes fall back to "stretch", the same name used for MemoizedStats.
        /// </summary>
        private string GetPictureFormatName(RunOption fillShape)
        {
            switch (fillShape)
            {
                case RunOption.MemoizedStats: return "stretch";
                case RunOption.ResourceXsd: return "stack";
                case RunOption.UrlResolver: return "stackScale";
                default: return "stretch";
            }
        }

        /// <summary>
        /// Writes the plot area: layout, every chart group, every axis, then the data table, shape
        /// and extension content.
        /// </summary>
        private void WritePlotArea(ExpandoAddress plotArea)
        {
            if (plotArea == null) return;

            DataStream.WhenStopped("plotArea");
            // true marks this as the plot-area layout, the only place that passes false to the
            // third argument of Absolute.
            WriteLayout(plotArea.CbSavedRegs, true);

            // Chart groups are written before any axis, as the schema sequence requires; HasWidth
            // must not be null.
            for (int i = 0; i < plotArea.HasWidth.Count; i++)
            {
                WriteChartGroup(plotArea.HasWidth[i]);
            }
            // Axes are written in list order; each axis writes its own axId, which the groups'
            // axId lists refer to.
            for (int i = 0; i < plotArea.CurrentScope.Count; i++)
            {
                WriteAxis(plotArea.CurrentScope[i]);
            }

            WriteDataTable(plotArea.MaximumAge);
            WriteSpPr(plotArea.RefType);
            WriteExtLst(plotArea.StateFocused);

            DataStream.TypeForward2();
        }

        /// <summary>
        /// Dispatches a chart group to its writer by chart type, then by runtime class.
        /// </summary>
        private void WriteChartGroup(CommentBug c)
        {
            // For area, bar, line and surface, the 2-D class is tried first and then the 3-D
            // class; a group matching neither writes nothing.
            switch (c.BaseAddress)
            {
                case TChartType.Area:
                    TIndexedRange ac = c as TIndexedRange;
                    if (ac != null)
                    {
                        WriteAreaChart(ac);
                        return;
                    }

                    // Reached only when the group is not the 2-D area class.
                    ServiceHelper ac3 = c as ServiceHelper;
                    if (ac3 != null) WriteArea3DChart(ac3);
                    return;

                case TChartType.Bar:
                    NuGetPack bc = c as NuGetPack;
                    if (bc != null)
                    {
                        WriteBarChart(bc);
                        return;
                    }

                    Yammer bc3 = c as Yammer;
                    if (bc3 != null) WriteBar3DChart(bc3);
                    return;

                case TChartType.Line:
                    NetworkTarget lc = c as NetworkTarget;
                    if (lc != null)
                    {
                        WriteLineChart(lc);
                        return;
                    }

                    ObjectId lc3 = c as ObjectId;
                    if (lc3 != null) WriteLine3DChart(lc3);
                    return;

                // Pie groups can be one of four classes, tried in order: plain pie, 3-D pie,
                // doughnut, and of-pie. Anything else writes nothing.
                case TChartType.Pie:
                    MethodCore pc = c as MethodCore;
                    if (pc != null)
                    {
                        WritePieChart(pc);
                        return;
                    }

                    ErrorTreeNode pc3 = c as ErrorTreeNode;
                    if (pc3 != null)
                    {
                        WritePie3DChart(pc3);
                        return;
                    }

                    AsyncSemaphore dc = c as AsyncSemaphore;
                    if (dc != null)
                    {
                        WriteDoughnutChart(dc);
                        return;
                    }

                    OwinResponse oc = c as OwinResponse;
                    if (oc != null) WriteOfPieChart(oc);
                    return;

                // Radar, scatter, stock and bubble use direct casts, so a group of another class
                // under these types throws an InvalidCastException instead of being skipped.
                case TChartType.Radar:
                    WriteRadarChart((ListItemFields)c);
                    return;

                case TChartType.Scatter:
                    WriteScatterChart((StringsFixture)c);
                    return;

                case TChartType.Surface:
                    LeafOEM wc = c as LeafOEM;
                    if (wc != null)
                    {
                        WriteSurfaceChart(wc);
                        return;
                    }

                    ValueSet wc3 = c as ValueSet;
                    if (wc3 != null) WriteSurface3DChart(wc3);
                    return;

                case TChartType.Stock:
                    WriteStockChart((PropertyGetter)c);
                    return;

                case TChartType.Bubble:
                    WriteBubbleChart((ServiceEvent)c);
                    return;

                default:
                    return;
            }
        }

        #endregion

        #region Area charts

        /// <summary>
        /// Writes areaChart: the shared area group content, then axis ids and extension content.
        /// </summary>
        private void WriteAreaChart(TIndexedRange ac)
        {
            if (ac == null) return;
            DataStream.WhenStopped("areaChart");

            WriteAreaGroup(ac);
            WriteAxIds(ac.CheckedContext);
            WriteExtLst(ac.CalgMD5);

            DataStream.TypeForward2();
        }

        /// <summary>
        /// Shared by 2-D and 3-D area charts; area groups never use the clustered grouping name.
        /// </summary>
        private void WriteAreaGroup(BitAccess group)
        {
            WriteGrouping(group.IsDropped, false, false);
            AsDirectInsert("varyColors", group.ResourceImage);
            WriteAreaSeries(group.TotalBytesRead);
            WriteDLbls(group.RaiseEventRole, false, false);
            WriteLines("dropLines", group.DwFlags);
        }

        /// <summary>
        /// Writes the grouping element with the name chosen by GetGroupingName.
        /// </summary>
        private void WriteGrouping(TStackedMode stackedMode, bool clustered, bool isBar3D)
        {
            DataStream.WhenStopped("grouping");
            DataStream.GetNestedTypes("val", GetGroupingName(stackedMode, clustered, isBar3D));
            DataStream.TypeForward2();
        }

        /// <summary>
        /// Standard mode yields "clustered" only when clustered is true and isBar3D is false; the
        /// stacked modes ignore both flags.
        /// </summary>
        private string GetGroupingName(TStackedMode stackedMode, bool clustered, bool isBar3D)
        {
            switch (stackedMode)
            {
                // Bar groups always pass clustered true, so a 2-D bar group in standard mode gets
                // "clustered", while a 3-D bar group gets "standard".
                case TStackedMode.Standard:
                    if (clustered && !isBar3D) return "clustered";
                    return "standard";
                case TStackedMode.Stacked:
                    return "stacked";
                case TStackedMode.Stacked100:
                    return "percentStacked";
                // Unlisted modes follow the clustered flag alone.
                default:
                    if (!clustered) return "standard";
                    return "clustered";
            }
        }

        /// <summary>
        /// Writes each area series in index order; a null collection writes nothing.
        /// </summary>
        private void WriteAreaSeries(Installation<AcmeRequest> series)
        {
            if (series == null) return;
            // CONFUSED is the count used for the loop bound, and the indexer supplies each series.
            for (int i = 0; i < series.CONFUSED; i++)
            {
                WriteAreaSer(series[i]);
            }
        }

        /// <summary>
        /// Writes one area series. Its child order is: header, picture options, data points, data
        /// labels, trendline, error bars, categories, values, extensions.
        /// </summary>
        private void WriteAreaSer(AcmeRequest ser)
        {
            if (ser == null) return;

            DataStream.WhenStopped("ser");

            // Header means idx, order, tx and spPr, written by the shared WriteSerHeader.
            WriteSerHeader(ser);
            WritePictureOptions(ser.Mocks);
            WriteDPts(ser.ImplFlags, false);
            WriteDLbls(ser.TableCount, true, false);
            WriteTrendline(ser.InvalidScope);
            WriteErrBarsList(ser.SomeLocalTime);
            WriteCategoryData("cat", ser.UseCredentials);
            WriteValueData("val", ser.CustomPath);
            // Series extensions go last, after the value data.
            WriteSerExtLst(ser);

            DataStream.TypeForward2();
        }

        /// <summary>
        /// Writes the series extLst holding the inverted-fill and data-labels-range extensions,
        /// plus the series' own extension content, in that order.
        /// </summary>
        private void WriteSerExtLst(TargetUri series)
        {
            // The range extension needs both a data-label range object and a formula on it.
            bool hasDataLabelsRange = series.InitFixture != null && series.InitFixture.LockedToETag != null;
            bool hasInvertFill = series.QuestionMark != null && series.QuestionMark.InvertedFill != null;

            // When none of the three parts exists, no extLst element is written.
            if (!hasDataLabelsRange && !hasInvertFill && series.IsProtocol == null) return;

            DataStream.WhenStopped("extLst");

            // The inverted-fill extension declares c14 on its ext element and writes the fill as
            // spPr inside c14:invertSolidFillFmt.
            if (hasInvertFill)
            {
                DataStream.WhenStopped("ext");
                DataStream.GetNestedTypes("uri", "{6F2FDCE9-48DA-4B69-8628-5D25D57E5C99}");

                DataStream.GetPrefix("xmlns", "c14", null, C14ChartNamespace);
                DataStream.Absolute("invertSolidFillFmt", "c14", true);
                // While the drawing writer fills the spPr, the default prefix is switched to "a";
                // finally restores it even if the fill writer throws.
                string oldPrefix = DataStream.TheFilter;
                DataStream.TheFilter = "a";
                try
                {
                    DataStream.Absolute("spPr", "c14", false);
                    TShapeFill fill = series.QuestionMark.InvertedFill;
                    // The fill's style and its HasFill flag are both passed to the drawing writer.
                    DrawingWriter.AutoShow(fill.FillStyle, fill.HasFill);
                }
                finally
                {
                    DataStream.TheFilter = oldPrefix;
                }

                // These three closes end spPr, invertSolidFillFmt and ext, in that order.
                DataStream.TypeForward2();
                DataStream.TypeForward2();
                DataStream.TypeForward2();
            }

            // The data-labels-range extension writes the formula and then a text cache of its
            // values, both under c15.
            if (hasDataLabelsRange)
            {
                DataStream.WhenStopped("ext");
                DataStream.GetNestedTypes("uri", "{02D57815-91ED-43cb-92C2-25804820EDAC}");

                DataStream.GetPrefix("xmlns", "c15", null, C15ChartNamespace);
                DataStream.Absolute("datalabelsRange", "c15", true);
                // The formula is written with the c15 prefix and namespace.
                WriteFormula(series.InitFixture.LockedToETag, "c15", C15ChartNamespace);

                // Values are evaluated without requesting them, the same as for string references,
                // and cached as text (isNumber false).
                TextAnchor data = GetFormulaData(series.InitFixture.LockedToETag, false);
                WriteCache("dlblRangeCache", "c15", C15ChartNamespace, data, false, false);

                DataStream.TypeForward2();
                DataStream.TypeForward2();
            }

            // The series' own extension content sits inside the same extLst, after the generated
            // ext elements.
            WriteExtLst(series.IsProtocol);
            DataStream.TypeForward2();
        }

        #endregion

        #region Data points, trendlines and error bars

        /// <summary>
        /// Writes each data-point override. A null container, a null array or an empty array writes
        /// nothing.
        /// </summary>
        private void WriteDPts(MailSource dPts, bool invertIfNegativeIsRequired)
        {
            // Null entries in the array are skipped inside WriteDPt.
            if (dPts == null || dPts.GoChain == null || dPts.GoChain.Length == 0) return;

            for (int i = 0; i < dPts.GoChain.Length; i++)
            {
                WriteDPt(dPts.GoChain[i], invertIfNegativeIsRequired);
            }
        }

        /// <summary>
        /// Writes one data-point override: idx, invertIfNegative, marker, bubble3D, optional
        /// explosion, shape, picture options and extensions.
        /// </summary>
        private void WriteDPt(VaryByResource dPt, bool invertIfNegativeIsRequired)
        {
            if (dPt == null) return;

            DataStream.WhenStopped("dPt");
            VisitParameter("idx", dPt.RxNumber);
            // Bar and bubble series pass true, so invertIfNegative is always written with an
            // explicit 0 or 1.
            if (invertIfNegativeIsRequired)
            {
                AsDirectInsert("invertIfNegative", dPt.Microsoft);
            }
            else
            {
                // Other series write the element only when the flag is true, and then with no val
                // attribute.
                OnFileActivity("invertIfNegative", dPt.Microsoft);
            }
            WriteMarker(dPt.LineVar);
            AsDirectInsert("bubble3D", dPt.WordList);
            // explosion appears only when set; 0 is still written if it is set explicitly.
            if (dPt.ConcatString.HasValue) VisitParameter("explosion", dPt.ConcatString.Value);

            WriteSpPr(dPt.ReturnVariable);
            WritePictureOptions(dPt.AuthFailed);
            WriteExtLst(dPt.BoundRemotely);
            DataStream.TypeForward2();
        }

        /// <summary>
        /// Writes a trendline. The type decides which of order and period appear; forward, backward
        /// and intercept are written only when set.
        /// </summary>
        private void WriteTrendline(WriterNode trendline)
        {
            if (trendline == null) return;
            DataStream.WhenStopped("trendline");

            // An empty name is left out.
            if (!string.IsNullOrEmpty(trendline.CtorInvocation))
                DataStream.ReadTimestamp("name", trendline.CtorInvocation);

            WriteSpPr(trendline.GetByOID);

            WriteTrendlineType(trendline.ColumnJobClass);
            // Polynomial order is clamped to 2 to 6; for example, 9 is written as 6.
            if (trendline.ColumnJobClass == SafeModeResult.BsonValue) AsyncCall("order", trendline.MoveBack, 2, 6);
            // Moving-average period is at least 2; a stored 1 or 0 is written as 2, with no upper
            // limit.
            if (trendline.ColumnJobClass == SafeModeResult.Navigation) { long period = trendline.Compact < 2 ? 2 : trendline.Compact; VisitParameter("period", period); }
            // Zero forecasts are left out.
            if (trendline.TagNoWrap != 0) StringRepeat("forward", trendline.TagNoWrap);
            if (trendline.FoldManager != 0) StringRepeat("backward", trendline.FoldManager);
            // Intercept is nullable, so an explicit 0 is still written.
            if (trendline.FailOperation.HasValue) StringRepeat("intercept", trendline.FailOperation.Value);
            AsDirectInsert("dispRSqr", trendline.VimImpl);
            AsDirectInsert("dispEq", trendline.Brfalse);
            WriteTrendlineLbl(trendline.UnaryAddress);

            WriteExtLst(trendline.BackGc);
            DataStream.TypeForward2();
        }

        private void WriteTrendlineType(SafeModeResult trendlineType)
        {
            DataStream.WhenStopped("trendlineType");
            DataStream.GetNestedTypes("val", GetTrendlineTypeName(trendlineType));
            DataStream.TypeForward2();
        }

        /// <summary>
        /// Unlisted trendline types are written as "linear".
        /// </summary>
        private string GetTrendlineTypeName(SafeModeResult trendlineType)
        {
            switch (trendlineType)
            {
                case SafeModeResult.Hscale: return "exp";
                case SafeModeResult.Event9: return "linear";
                case SafeModeResult.NotAllowed: return "log";
                case SafeModeResult.Navigation: return "movingAvg";
                case SafeModeResult.BsonValue: return "poly";
                case SafeModeResult.TheThirdChain: return "power";
                default: return "linear";
            }
        }

        private void WriteTrendlineLbl(NullIdentifier trendlineLbl)
        {
            if (trendlineLbl == null) return;
            DataStream.WhenStopped("trendlineLbl");

            WriteLayout(trendlineLbl.InstanceEvents, false);
            WriteTx(trendlineLbl.NewSaltLength);
            WriteNumFmt(trendlineLbl.NameBytes);
            WriteSpPr(trendlineLbl.ArithmeticMask);
            WriteTxPr(trendlineLbl.DebuggeeState);

            WriteExtLst(trendlineLbl.TcpPortDescr);
            DataStream.TypeForward2();
        }

        /// <summary>
        /// A null array writes nothing; each entry is handed to WriteErrBars, which skips nulls.
        /// </summary>
        private void WriteErrBarsList(HiPerfTimer[] errBarsList)
        {
            if (errBarsList == null) return;

            foreach (HiPerfTimer errBars in errBarsList)
            {
                WriteErrBars(errBars);
            }
        }

        /// <summary>
        /// Writes one error-bar set. Direction, bar type and value type are always written, while
        /// the plus and minus data are written only when present.
        /// </summary>
        private void WriteErrBars(HiPerfTimer errBars)
        {
            if (errBars == null) return;

            DataStream.WhenStopped("errBars");
            WriteErrDir(errBars.TokenCookieKey);
            WriteErrBarType(errBars.TestScopes);
            WriteErrValType(errBars.Sha1Secret2);

            AsDirectInsert("noEndCap", errBars.Commits);
            WriteValueData("plus", errBars.Exited);
            WriteValueData("minus", errBars.SubSub);
            // The fixed value is always written, whatever the value type.
            StringRepeat("val", errBars.LayerNameEntry);
            WriteSpPr(errBars.SiteIndex);

            WriteExtLst(errBars.HttpPrefixes);
            DataStream.TypeForward2();
        }

        private void WriteErrDir(GradientTool errDir)
        {
            DataStream.WhenStopped("errDir");
            DataStream.GetNestedTypes("val", GetErrDirName(errDir));
            DataStream.TypeForward2();
        }

        /// <summary>
        /// Unlisted directions fall back to "x".
        /// </summary>
        private string GetErrDirName(GradientTool errDir)
        {
            switch (errDir)
            {
                case GradientTool.AcceptName: return "x";
                case GradientTool.LoggedInPanel: return "y";
                default: return "x";
            }
        }

        private void WriteErrBarType(StringMapper errBarType)
        {
            DataStream.WhenStopped("errBarType");
            DataStream.GetNestedTypes("val", GetErrBarTypeName(errBarType));
            DataStream.TypeForward2();
        }

        private string GetErrBarTypeName(StringMapper errBarType)
        {
            switch (errBarType)
            {
                case StringMapper.ClearLogButton: return "both";
                case StringMapper.Hypothesis: return "minus";
                case StringMapper.NodeSize: return "plus";
                default: return "both";
            }
        }

        private void WriteErrValType(OAuthHybrid errValType)
        {
            DataStream.WhenStopped("errValType");
            DataStream.GetNestedTypes("val", GetErrValTypeName(errValType));
            DataStream.TypeForward2();
        }

        private string GetErrValTypeName(OAuthHybrid errValType)
        {
            switch (errValType)
            {
                case OAuthHybrid.TypeGen: return "cust";
                case OAuthHybrid.GrayOut: return "fixedVal";
                case OAuthHybrid.Stamps: return "percentage";
                case OAuthHybrid.MaxFlushSize: return "stdDev";
                case OAuthHybrid.MyBase: return "stdErr";
                default: return "fixedVal";
            }
        }

        #endregion

        #region Series data

        /// <summary>
        /// Writes category data under the tag the caller passes (cat or xVal), choosing a
        /// reference, a string literal or a numeric literal by kind.
        /// </summary>
        private void WriteCategoryData(string tag, GeoNearHits data)
        {
            if (data == null) return;

            DataStream.WhenStopped(tag);
            // Any kind not listed leaves the element open and empty before it is closed.
            switch (data.ImageProperty)
            {
                case ThingService.PersistLogs:
                case ThingService.ContentCanvas:
                case ThingService.Runnable:
                    // All three reference kinds share WriteCategoryRef, which decides between
                    // number, string and multi-level output.
                    WriteCategoryRef(data.ModuleRef);
                    break;

                // The literal kinds cast ModuleRef to their concrete classes, so a mismatched
                // object throws here.
                case ThingService.ByValStr:
                    WriteStrData("strLit", ((MyRequestModel)data.ModuleRef).GroupWatermark);
                    break;

                case ThingService.DeviceSubtype:
                    WriteNumData("numLit", ((InvalidFilter2)data.ModuleRef).ImageType);
                    break;
            }
            DataStream.TypeForward2();
        }

        /// <summary>
        /// Evaluates the range with values requested and chooses the output form from the shape of
        /// the result.
        /// </summary>
        private void WriteCategoryRef(MedianData reference)
        {
            if (reference == null) return;
            // getValues is true here because the choice below needs the actual cell values.
            TextAnchor data = GetFormulaData(reference.LockedToETag, true);

            object[,] matrix = data.InputDocument as object[,];
            // A result that is not a matrix, or that has only one row or only one column, is
            // written as a single level. For example, a 1×5 range is single level, while 3×2 is
            // multi-level.
            if (matrix == null || matrix.GetLength(0) <= 1 || matrix.GetLength(1) <= 1)
            {
                WriteSingleLevelRef(reference, data, matrix);
                return;
            }

            // Multi-level labels are always written as strings, with one lvl element per row.
            DataStream.WhenStopped("multiLvlStrRef");
            WriteFormula(reference.LockedToETag);
            WriteCache("multiLvlStrCache", data, false, true);
            WriteExtLst(reference.VarsVar);
            DataStream.TypeForward2();
        }

        /// <summary>
        /// Writes a single-level category reference as numbers when every non-empty value is
        /// numeric, and as strings otherwise.
        /// </summary>
        private void WriteSingleLevelRef(MedianData reference, TextAnchor data, object[,] matrix)
        {
            // The numeric test runs on the original evaluated data, before the matrix is converted
            // below, so the conversion cannot change which form is chosen.
            bool allNumbers = GetDouble(data.InputDocument);
            if (matrix != null)
            {
                bool fromFunc = true;
                // A matrix result is converted by ParseAsset and replaces the data, and the format
                // array is refreshed through the ref argument.
                data.InputDocument = BsonUndefined.ParseAsset(Globals.TheEtagRequest.Steps.Amounts.PairwiseUnique, true, ref data.SerializedTask, false, ref fromFunc, matrix);
            }

            // Numeric categories share the numRef writer used for values.
            if (allNumbers)
            {
                WriteNumRefWithCache(reference, data);
                return;
            }
            WriteStrRefWithCache(reference, data);
        }

        /// <summary>
        /// Returns true if all the non empty values are numbers.
        /// </summary>
        public static bool GetDouble([AtomicLong("TCellValue[]")] object newValues)
        {
            // Two-dimensional input is scanned cell by cell; the first non-null cell whose type is
            // not 0 returns false.
            object[,] vals = newValues as object[,];
            if (vals != null)
            {
                for (int i = 0; i < vals.GetLength(0); i++)
                {
                    for (int j = 0; j < vals.GetLength(1); j++)
                    {
                        // Nulls are ignored, so an all-null or empty array counts as all numbers.
                        if (vals[i, j] != null && TExcelTypes.ObjectToCellType(vals[i, j]) != 0) return false;
                    }
                }
                return true;
            }

            // One-dimensional input follows the same rule.
            object[] vals1 = newValues as object[];
            if (vals1 != null)
            {
                for (int i = 0; i < vals1.Length; i++)
                {
                    if (vals1[i] != null && TExcelTypes.ObjectToCellType(vals1[i]) != 0) return false;
                }
                return true;
            }

            // Any other input, including null, returns false, so its data is written as strings.
            return false;
        }

        /// <summary>
        /// Writes value data under the given tag (val, yVal, plus, minus or bubbleSize) as a
        /// reference or a literal.
        /// </summary>
        private void WriteValueData(string tag, PointData data)
        {
            if (data == null) return;

            DataStream.WhenStopped(tag);
            // AllCommands selects the reference form; otherwise the literal form is written from
            // the same member.
            if (data.AllCommands)
                WriteNumRef(data.StateDeleted);
            else
                WriteNumLit(data.StateDeleted);

            DataStream.TypeForward2();
        }

        /// <summary>
        /// Evaluates the reference without requesting values and writes it with a numeric cache; a
        /// null reference writes nothing.
        /// </summary>
        private void WriteNumRef(MedianData reference)
        {
            if (reference == null)
                return;

            TextAnchor data = GetFormulaData(reference.LockedToETag, false);
            WriteNumRefWithCache(reference, data);
        }

        /// <summary>
        /// Shared by value references and numeric category references.
        /// </summary>
        private void WriteNumRefWithCache(MedianData reference, TextAnchor data)
        {
            DataStream.WhenStopped("numRef");
            WriteFormula(reference.LockedToETag);
            // isNumber true makes WriteCache add formatCode and write invariant-culture numbers.
            WriteCache("numCache", data, true, false);
            WriteExtLst(reference.VarsVar);
            DataStream.TypeForward2();
        }

        /// <summary>
        /// A null literal writes nothing; otherwise its data is written as numLit.
        /// </summary>
        private void WriteNumLit(InvalidFilter2 numLit)
        {
            if (numLit == null)
                return;

            WriteNumData("numLit", numLit.ImageType);
        }

        /// <summary>
        /// Every series starts with these four children in this order; the shape properties come
        /// from QuestionMark, the same member WriteSerExtLst reads for the inverted fill.
        /// </summary>
        private void WriteSerHeader(FlushFn ser)
        {
            VisitParameter("idx", ser.INDENT);
            VisitParameter("order", ser.PromptTags);
            WriteSerTx(ser.PQTermType);
            WriteSpPr(ser.QuestionMark);
        }

        /// <summary>
        /// The series name is written either as a string reference or as literal text in v.
        /// </summary>
        private void WriteSerTx(MockQnAMaker tx)
        {
            if (tx == null) return;
            DataStream.WhenStopped("tx");
            // When a reference exists, the literal text is not written.
            if (tx.ElementResult != null)
                WriteStrRef(tx.ElementResult);
            else
                DataStream.ReadTimestamp("v", tx.PasswordOnlyOk);
            DataStream.TypeForward2();
        }

        /// <summary>
        /// Writes a dLbls block: individual label overrides first, then either a delete flag or the
        /// shared content. isSeries and isPie decide which flags and extensions apply.
        /// </summary>
        private void WriteDLbls(Slink32 dLbls, bool isSeries, bool isPie)
        {
            if (dLbls == null) return;
            // dLbls is opened with ValidateHex, the same call used for single-value elements, and
            // closed at the end of this method.
            DataStream.ValidateHex("dLbls", false);

            // Overrides come before the group settings, as the schema orders them.
            if (dLbls.LocalVariables != null)
            {
                for (int i = 0; i < dLbls.LocalVariables.Count; i++)
                {
                    WriteDLbl(dLbls.LocalVariables[i]);
                }
            }

            // When deletion is set, only delete true follows the overrides.
            if (dLbls.CompileTasks) AsDirectInsert("delete", true);
            else
                WriteDLblsContent(dLbls.Locked, dLbls.ReceivePort, isSeries, isPie);

            DataStream.TypeForward2();
        }

        /// <summary>
        /// Writes the group-level label settings. Non-series labels get every show flag; series
        /// labels get only the flags that are set, plus leader-line handling.
        /// </summary>
        private void WriteDLblsContent(FieldSig content, TCodeNameRecord ext, bool isSeries, bool isPie)
        {
            // isSeries false means writeAllFlags true, so chart-level labels write every flag,
            // with false for unset ones.
            WriteDLblOptions(content.NextPos, !isSeries);
            if (isSeries)
            {
                // Series that are not pie series and have showLeaderLines true store the flag and
                // the leader lines in a c15 extension instead.
                if (!isPie && content.TheFilePath.HasValue && content.TheFilePath.Value)
                {
                    // The standard flag is written as false, and the true value goes into
                    // c15:showLeaderLines below.
                    AsDirectInsert("showLeaderLines", false);
                    WriteC15ExtStart();
                    WriteDLblRangeExt(content.NextPos);
                    // The real value is written with the c15 prefix, followed by the leader lines
                    // under the same prefix.
                    GetInnermost("showLeaderLines", "c15", true);
                    WriteLines("leaderLines", "c15", content.ShopVerb);
                    DataStream.TypeForward2();
                    WriteExtLst(ext);
                    DataStream.TypeForward2();
                    return;
                }

                // Pie series, and series without leader lines enabled, keep the flag and the lines
                // as standard elements.
                LoadPackages("showLeaderLines", content.TheFilePath);
                WriteLines("leaderLines", content.ShopVerb);
                // The c15 extension is added only when a data-labels-range value is set.
                if (content.NextPos.IntOff.HasValue)
                {
                    WriteC15ExtStart();
                    WriteDLblRangeExt(content.NextPos);
                    DataStream.TypeForward2();
                    WriteExtLst(ext);
                    DataStream.TypeForward2();
                }
            }
            else if (content.NextPos.IntOff.HasValue)
            {
                // Non-series labels get the c15 extension under the same condition, with no
                // leader-line elements.
                WriteC15ExtStart();
                WriteDLblRangeExt(content.NextPos);
                DataStream.TypeForward2();
                WriteExtLst(ext);
                DataStream.TypeForward2();
            }
        }

        /// <summary>
        /// Opens extLst and ext, sets the ext's uri and declares c15. Each caller must close both
        /// elements and may put its own extension content between the two closes.
        /// </summary>
        private void WriteC15ExtStart()
        {
            DataStream.WhenStopped("extLst");
            DataStream.WhenStopped("ext");
            DataStream.GetNestedTypes("uri", "{CE6537A1-D6FC-4f65-9D91-7224C49458BB}");
            DataStream.GetPrefix("xmlns", "c15", null, C15ChartNamespace);
        }

        /// <summary>
        /// Each axis id becomes its own axId element, in array order.
        /// </summary>
        private void WriteAxIds(long[] axId)
        {
            WriteLongList("axId", axId);
        }

        /// <summary>
        /// A null or empty array writes nothing; each value is written as its own element with a
        /// val attribute.
        /// </summary>
        private void WriteLongList(string el, long[] values)
        {
            if (values == null || values.Length == 0) return;

            for (int i = 0; i < values.Length; i++)
            {
                VisitParameter(el, values[i]);
            }
        }

        #endregion

        #region Area 3D and bar charts

        /// <summary>
        /// Writes area3DChart: the shared area content, gap depth unless it equals 1.5, then axis
        /// ids and extensions.
        /// </summary>
        private void WriteArea3DChart(ServiceHelper chart)
        {
            if (chart == null) return;

            DataStream.WhenStopped("area3DChart");
            WriteAreaGroup(chart);
            // BeginExecute skips exactly 1.5, so only other depths are written, scaled by 100.
            BeginExecute("gapDepth", chart.ReferenceRegex);

            WriteAxIds(chart.CheckedContext);
            WriteExtLst(chart.CalgMD5);
            DataStream.TypeForward2();
        }

        /// <summary>
        /// Writes barChart: group content, gap width, optional overlap, series lines, axis ids and
        /// extensions.
        /// </summary>
        private void WriteBarChart(NuGetPack chart)
        {
            if (chart == null) return;

            DataStream.WhenStopped("barChart");

            WriteBarGroup(chart);
            // Gap width is always written, scaled by 100 and rounded; 1.5 becomes 150.
            BuildModule("gapWidth", chart.ParameterValue);
            // An overlap of 0 is left out; a value of -0.25 is written as -25.
            if (chart.PageWrite != 0) PopFirst("overlap", chart.PageWrite);
            WriteSerLines(chart.KILLED);
            WriteAxIds(chart.CheckedContext);

            WriteExtLst(chart.CalgMD5);

            DataStream.TypeForward2();
        }

        /// <summary>
        /// Shared by 2-D and 3-D bar charts. The 3-D check passes whether the group is a 3-D bar
        /// class, which changes the grouping name for standard mode.
        /// </summary>
        private void WriteBarGroup(FacebookIdName group)
        {
            WriteBarDir(group.LoginPrompt);
            // clustered is always true for bars, so GetGroupingName returns "clustered" for 2-D
            // standard bars.
            WriteGrouping(group.ObjectArray, true, group is Yammer);
            AsDirectInsert("varyColors", group.GetProperty);
            WriteBarSeries(group.Event3);
            WriteDLbls(group.RaiseEventRole, false, false);
        }

        private void WriteBarDir(EsDriveInfo barDir)
        {
            DataStream.WhenStopped("barDir");
            DataStream.GetNestedTypes("val", GetBarDirName(barDir));
            DataStream.TypeForward2();
        }

        /// <summary>
        /// Only TheParent maps to "bar"; every other value, including PostDecrement, is written as
        /// "col".
        /// </summary>
        private string GetBarDirName(EsDriveInfo barDir)
        {
            switch (barDir)
            {
                case EsDriveInfo.TheParent: return "bar";
                case EsDriveInfo.PostDecrement:
                default: return "col";
            }
        }

        /// <summary>
        /// Writes each bar series in index order; a null collection writes nothing.
        /// </summary>
        private void WriteBarSeries(Installation<CircleBrush> series)
        {
            if (series == null) return;

            for (int i = 0; i < series.CONFUSED; i++)
            {
                WriteBarSer(series[i]);
            }
        }

        /// <summary>
        /// Writes one bar series. Compared with area series, it adds invertIfNegative and shape,
        /// and it writes data points with an explicit invertIfNegative.
        /// </summary>
        private void WriteBarSer(CircleBrush ser)
        {
            if (ser == null) return;

            DataStream.WhenStopped("ser");

            WriteSerHeader(ser);
            // invertIfNegative is always written for bar series, as 0 or 1.
            AsDirectInsert("invertIfNegative", ser.FnDo14);
            WritePictureOptions(ser.ReadOps);
            // true makes each data point write its invertIfNegative explicitly.
            WriteDPts(ser.ImplFlags, true);
            WriteDLbls(ser.TableCount, true, false);
            WriteTrendline(ser.InvalidScope);
            WriteErrBarsList(ser.SomeLocalTime);
            WriteCategoryData("cat", ser.UseCredentials);
            WriteValueData("val", ser.CustomPath);
            // Series-level shape is skipped when it holds the default value.
            WriteShape(ser.CallbackSwitch, true);
            WriteSerExtLst(ser);

            DataStream.TypeForward2();
        }

        /// <summary>
        /// With skipDefault, a default shape is left out; the 3-D bar chart passes false and always
        /// writes one.
        /// </summary>
        private void WriteShape(MyModel shape, bool skipDefault)
        {
            // default(MyModel) is the enum's zero value; whether that is one of the named cases is
            // set by the enum, not here.
            if (skipDefault && shape == default(MyModel)) return;

            DataStream.WhenStopped("shape");
            DataStream.GetNestedTypes("val", GetShapeName(shape));
            DataStream.TypeForward2();
        }

        private string GetShapeName(MyModel shape)
        {
            switch (shape)
            {
                case MyModel.ValidData: return "cone";
                case MyModel.AddBraces: return "coneToMax";
                case MyModel.HandlerSource: return "box";
                case MyModel.CommandVersion: return "cylinder";
                case MyModel.CancelPrompt: return "pyramid";
                case MyModel.CurToken: return "pyramidToMax";
                default: return "box";
            }
        }

        /// <summary>
        /// Each entry becomes its own serLines element; null entries are skipped by WriteLines.
        /// </summary>
        private void WriteSerLines(List<TObjectProperties> serLines)
        {
            if (serLines == null) return;

            for (int i = 0; i < serLines.Count; i++)
            {
                WriteLines("serLines", serLines[i]);
            }
        }

        /// <summary>
        /// Writes bar3DChart: group content, gap width, gap depth unless 1.5, chart shape, then
        /// axis ids and extensions.
        /// </summary>
        private void WriteBar3DChart(Yammer chart)
        {
            if (chart == null) return;
            DataStream.WhenStopped("bar3DChart");

            WriteBarGroup(chart);
            BuildModule("gapWidth", chart.Ldarga);
            BeginExecute("gapDepth", chart.NetFxNotFound);
            // The chart-level shape is always written, the default included.
            WriteShape(chart.LpRebootMsg, false);

            WriteAxIds(chart.CheckedContext);
            WriteExtLst(chart.CalgMD5);

            DataStream.TypeForward2();
        }

        #endregion

        #region Line charts

        /// <summary>
        /// Writes lineChart: group content, high-low lines, up-down bars, an optional marker flag,
        /// smooth, axis ids and extensions.
        /// </summary>
        private void WriteLineChart(NetworkTarget chart)
        {
            if (chart == null) return;
            DataStream.WhenStopped("lineChart");

            WriteLineGroup(chart);
            WriteLines("hiLowLines", chart.ResolveLinkTo);
            WriteUpDownBars(chart.Signers);
            // The marker flag is written only when true, and then with val 1.
            if (chart.CmdLineArgsVar) AsDirectInsert("marker", chart.CmdLineArgsVar);
            AsDirectInsert("smooth", chart.CaseLabelRole);

            WriteAxIds(chart.CheckedContext);
            WriteExtLst(chart.CalgMD5);

            DataStream.TypeForward2();
        }

        /// <summary>
        /// Gap width is always written for present bars, and up bars precede down bars.
        /// </summary>
        private void WriteUpDownBars(Traced upDownBars)
        {
            if (upDownBars == null) return;
            DataStream.WhenStopped("upDownBars");

            BuildModule("gapWidth", upDownBars.DefinesDescr);
            WriteUpDownBar("upBars", upDownBars.AllStatistics);
            WriteUpDownBar("downBars", upDownBars.FirstPage);

            WriteExtLst(upDownBars.Locality);
            DataStream.TypeForward2();
        }

        /// <summary>
        /// Up and down bars use the same writer as other line formats and are skipped when null.
        /// </summary>
        private void WriteUpDownBar(string el, TObjectProperties bar)
        {
            WriteLines(el, bar);
        }

        /// <summary>
        /// Shared by line, 3-D line and, through the series writer, stock charts; line groups never
        /// use the clustered grouping name.
        /// </summary>
        private void WriteLineGroup(OrderResponses group)
        {
            WriteGrouping(group.Fourth, false, false);
            AsDirectInsert("varyColors", group.NeverVerify);
            WriteLineSeries(group.LogPath);
            WriteDLbls(group.RaiseEventRole, false, false);
            WriteLines("dropLines", group.Corrupt);
        }

        /// <summary>
        /// Writes each line series in index order; the stock chart reuses this for its series.
        /// </summary>
        private void WriteLineSeries(Installation<IsTypeFunction> series)
        {
            if (series == null) return;

            for (int i = 0; i < series.CONFUSED; i++)
            {
                WriteLineSer(series[i]);
            }
        }

        /// <summary>
        /// Writes one line series; smooth comes after the value data and before the extensions.
        /// </summary>
        private void WriteLineSer(IsTypeFunction ser)
        {
            if (ser == null) return;
            DataStream.WhenStopped("ser");

            WriteSerHeader(ser);
            WriteMarker(ser.HttpUserAgent);
            WriteDPts(ser.ImplFlags, false);
            WriteDLbls(ser.TableCount, true, false);
            WriteTrendline(ser.InvalidScope);
            WriteErrBarsList(ser.SomeLocalTime);
            WriteCategoryData("cat", ser.UseCredentials);
            WriteValueData("val", ser.CustomPath);
            AsDirectInsert("smooth", ser.NameSpecified);

            WriteSerExtLst(ser);

            DataStream.TypeForward2();
        }

        /// <summary>
        /// Writes line3DChart: line group content, gap depth unless it equals 1.5, then axis ids
        /// and extensions.
        /// </summary>
        private void WriteLine3DChart(ObjectId chart)
        {
            if (chart == null) return;
            DataStream.WhenStopped("line3DChart");

            WriteLineGroup(chart);
            BeginExecute("gapDepth", chart.FlagOff);

            WriteAxIds(chart.CheckedContext);
            WriteExtLst(chart.CalgMD5);

            DataStream.TypeForward2();
        }

        #endregion

        #region Pie charts

        /// <summary>
        /// Writes pieChart. Pie charts have no axes, so no axis ids are written.
        /// </summary>
        private void WritePieChart(MethodCore chart)
        {
            if (chart == null) return;
            DataStream.WhenStopped("pieChart");

            WritePieGroup(chart);
            // The first slice angle is clamped to 0 to 360; 400 is written as 360.
            AsyncCall("firstSliceAng", chart.JobTitle, 0, 360);

            WriteExtLst(chart.CalgMD5);
            DataStream.TypeForward2();
        }

        /// <summary>
        /// Shared by all four pie kinds. Group labels are passed as series and pie labels, so they
        /// get only the flags that are set and no leader-line extension.
        /// </summary>
        private void WritePieGroup(ShellExecutor group)
        {
            AsDirectInsert("varyColors", group.NoPeriod);
            WritePieSeries(group.SchedName);
            // isSeries true here means group labels use the series rules, and isPie true keeps
            // leader lines as standard elements.
            WriteDLbls(group.RaiseEventRole, true, true);
        }

        private void WritePieSeries(Installation<SessionTypes> series)
        {
            if (series == null) return;

            for (int i = 0; i < series.CONFUSED; i++)
            {
                WritePieSer(series[i]);
            }
        }

        /// <summary>
        /// Writes one pie series; explosion is written only when non-zero.
        /// </summary>
        private void WritePieSer(SessionTypes ser)
        {
            if (ser == null) return;

            DataStream.WhenStopped("ser");
            WriteSerHeader(ser);
            // An explosion of 0 is left out.
            if (ser.Terminating != 0L) VisitParameter("explosion", ser.Terminating);
            WriteDPts(ser.ImplFlags, false);
            WriteDLbls(ser.TableCount, true, true);
            WriteCategoryData("cat", ser.UseCredentials);
            WriteValueData("val", ser.CustomPath);
            WriteSerExtLst(ser);
            DataStream.TypeForward2();
        }

        /// <summary>
        /// Writes pie3DChart with only the shared pie content; there is no first slice angle.
        /// </summary>
        private void WritePie3DChart(ErrorTreeNode chart)
        {
            if (chart == null) return;

            DataStream.WhenStopped("pie3DChart");
            WritePieGroup(chart);

            WriteExtLst(chart.CalgMD5);
            DataStream.TypeForward2();
        }

        /// <summary>
        /// Writes doughnutChart: pie content, first slice angle clamped to 0 to 360, and hole size
        /// scaled by 100.
        /// </summary>
        private void WriteDoughnutChart(AsyncSemaphore chart)
        {
            if (chart == null) return;

            DataStream.WhenStopped("doughnutChart");
            WritePieGroup(chart);

            AsyncCall("firstSliceAng", chart.HeaderAlign, 0, 360);
            // Hole size is always written; 0.5 becomes 50.
            PopFirst("holeSize", chart.PushCount);

            WriteExtLst(chart.CalgMD5);
            DataStream.TypeForward2();
        }

        /// <summary>
        /// Writes ofPieChart. The split type decides whether custom points, a split position or
        /// nothing follows it.
        /// </summary>
        private void WriteOfPieChart(OwinResponse chart)
        {
            if (chart == null) return;
            DataStream.WhenStopped("ofPieChart");

            // The pie type comes before the group content for this kind only.
            WriteOfPieType(chart.TOffset);
            WritePieGroup(chart);
            BuildModule("gapWidth", chart.Openid);
            // The default split value is not written; the switch below still runs for it.
            WriteSplitType(chart.NextInAEL);
            // Custom split writes its point list; the percent, position and value splits write a
            // position; ShardID and unlisted values add nothing.
            switch (chart.NextInAEL)
            {
                case FilteringRule.PreviewPlace:
                    WriteCustSplit(chart.StateExpanded);
                    break;
                case FilteringRule.LastModified:
                case FilteringRule.GitCommitHash:
                case FilteringRule.DotNet4List:
                    // The same double field serves all three position-based split types.
                    StringRepeat("splitPos", chart.ReadDirection);
                    break;
                case FilteringRule.ShardID:
                    break;
            }

            // Second pie size is always written, scaled by 100.
            PopFirst("secondPieSize", chart.ZeroEvent);
            WriteSerLines(chart.IconProperty);

            WriteExtLst(chart.CalgMD5);
            DataStream.TypeForward2();
        }

        private void WriteOfPieType(CustomResolver ofPieType)
        {
            DataStream.WhenStopped("ofPieType");
            DataStream.GetNestedTypes("val", GetOfPieTypeName(ofPieType));
            DataStream.TypeForward2();
        }

        private string GetOfPieTypeName(CustomResolver ofPieType)
        {
            switch (ofPieType)
            {
                case CustomResolver.CommandDeploy: return "pie";
                case CustomResolver.NegativeTab: return "bar";
                default: return "pie";
            }
        }

        /// <summary>
        /// The default value counts as unset and writes nothing.
        /// </summary>
        private void WriteSplitType(FilteringRule splitType)
        {
            // This check runs before the name lookup, so the "auto" fallback in GetSplitTypeName
            // is reached only for values outside the listed cases or for ShardID when it is not
            // the default.
            if (splitType == default(FilteringRule)) return;

            DataStream.WhenStopped("splitType");
            DataStream.GetNestedTypes("val", GetSplitTypeName(splitType));
            DataStream.TypeForward2();
        }

        private string GetSplitTypeName(FilteringRule splitType)
        {
            switch (splitType)
            {
                case FilteringRule.ShardID: return "auto";
                case FilteringRule.PreviewPlace: return "cust";
                case FilteringRule.LastModified: return "percent";
                case FilteringRule.GitCommitHash: return "pos";
                case FilteringRule.DotNet4List: return "val";
                default: return "auto";
            }
        }

        /// <summary>
        /// A null or empty list writes nothing; otherwise each point index becomes a secondPiePt
        /// element.
        /// </summary>
        private void WriteCustSplit(long[] custSplit)
        {
            if (custSplit == null || custSplit.Length == 0) return;

            DataStream.WhenStopped("custSplit");
            WriteLongList("secondPiePt", custSplit);
            DataStream.TypeForward2();
        }

        #endregion

        #region Radar and scatter charts

        /// <summary>
        /// Writes radarChart: style, varyColors, series, labels, axis ids and extensions.
        /// </summary>
        private void WriteRadarChart(ListItemFields chart)
        {
            if (chart == null) return;
            DataStream.WhenStopped("radarChart");

            WriteRadarStyle(chart.Wildcard);
            AsDirectInsert("varyColors", chart.Patterns);
            WriteRadarSeries(chart.ForwardRef);
            WriteDLbls(chart.RaiseEventRole, false, false);

            WriteAxIds(chart.CheckedContext);
            WriteExtLst(chart.CalgMD5);

            DataStream.TypeForward2();
        }

        private void WriteRadarStyle(ColorRule radarStyle)
        {
            DataStream.WhenStopped("radarStyle");
            DataStream.GetNestedTypes("val", GetRadarStyleName(radarStyle));
            DataStream.TypeForward2();
        }

        private string GetRadarStyleName(ColorRule radarStyle)
        {
            switch (radarStyle)
            {
                case ColorRule.ErrorList: return "standard";
                case ColorRule.HTRIGHT: return "marker";
                case ColorRule.NoAttendees: return "filled";
                default: return "standard";
            }
        }

        private void WriteRadarSeries(Installation<KubernetesSpec> series)
        {
            if (series == null) return;
            for (int i = 0; i < series.CONFUSED; i++)
            {
                WriteRadarSer(series[i]);
            }
        }

        private void WriteRadarSer(KubernetesSpec ser)
        {
            if (ser == null) return;

            DataStream.WhenStopped("ser");

            WriteSerHeader(ser);
            WriteMarker(ser.HttpListener);
            WriteDPts(ser.ImplFlags, false);
            WriteDLbls(ser.TableCount, true, false);
            WriteCategoryData("cat", ser.UseCredentials);
            WriteValueData("val", ser.CustomPath);
            WriteSerExtLst(ser);

            DataStream.TypeForward2();
        }

        /// <summary>
        /// Writes scatterChart with the same layout as radar but scatter series.
        /// </summary>
        private void WriteScatterChart(StringsFixture chart)
        {
            if (chart == null) return;
            DataStream.WhenStopped("scatterChart");

            WriteScatterStyle(chart.BloggerTab);
            AsDirectInsert("varyColors", chart.QuoteArray);
            WriteScatterSeries(chart.EventAccess);
            WriteDLbls(chart.RaiseEventRole, false, false);

            WriteAxIds(chart.CheckedContext);
            WriteExtLst(chart.CalgMD5);

            DataStream.TypeForward2();
        }

        private void WriteScatterStyle(PopType scatterStyle)
        {
            DataStream.WhenStopped("scatterStyle");
            DataStream.GetNestedTypes("val", GetScatterStyleName(scatterStyle));
            DataStream.TypeForward2();
        }

        private string GetScatterStyleName(PopType scatterStyle)
        {
            switch (scatterStyle)
            {
                case PopType.Coeff: return "none";
                case PopType.TimeDateStamp: return "line";
                case PopType.PositionStack: return "lineMarker";
                case PopType.IsRootClass: return "marker";
                case PopType.DoubleOBj: return "smooth";
                case PopType.RequestCodec: return "smoothMarker";
                default: return "marker";
            }
        }

        private void WriteScatterSeries(Installation<SensorInfo> series)
        {
            if (series == null) return;

            for (int i = 0; i < series.CONFUSED; i++)
            {
                WriteScatterSer(series[i]);
            }
        }

        private void WriteScatterSer(SensorInfo ser)
        {
            if (ser == null) return;

            DataStream.WhenStopped("ser");

            WriteSerHeader(ser);
            WriteMarker(ser.OrderOfLoading);
            WriteDPts(ser.ImplFlags, false);
            WriteDLbls(ser.TableCount, true, false);
            WriteTrendline(ser.InvalidScope);
            WriteErrBarsList(ser.SomeLocalTime);
            // Scatter series put categories in xVal and values in yVal instead of cat and val.
            WriteCategoryData("xVal", ser.UseCredentials);
            WriteValueData("yVal", ser.CustomPath);
            AsDirectInsert("smooth", ser.DummyThis);

            WriteSerExtLst(ser);

            DataStream.TypeForward2();
        }

        #endregion

        #region Surface, stock and bubble charts

        /// <summary>
        /// Writes surfaceChart through the shared surface group writer.
        /// </summary>
        private void WriteSurfaceChart(LeafOEM chart)
        {
            if (chart == null) return;
            DataStream.WhenStopped("surfaceChart");

            WriteSurfaceGroup(chart);
            WriteAxIds(chart.CheckedContext);
            WriteExtLst(chart.CalgMD5);

            DataStream.TypeForward2();
        }

        /// <summary>
        /// Shared by 2-D and 3-D surface charts: wireframe flag, series, then band formats.
        /// </summary>
        private void WriteSurfaceGroup(Model11 group)
        {
            AsDirectInsert("wireframe", group.TestExpr);
            WriteSurfaceSeries(group.LessEqual);
            WriteBandFmts(group.DeviceName);
        }

        private void WriteSurfaceSeries(Installation<MvxRestClient> series)
        {
            if (series == null) return;
            for (int i = 0; i < series.CONFUSED; i++)
            {
                WriteSurfaceSer(series[i]);
            }
        }

        private void WriteSurfaceSer(MvxRestClient ser)
        {
            if (ser == null) return;
            DataStream.WhenStopped("ser");

            WriteSerHeader(ser);
            WriteCategoryData("cat", ser.UseCredentials);
            WriteValueData("val", ser.CustomPath);
            WriteSerExtLst(ser);

            DataStream.TypeForward2();
        }

        /// <summary>
        /// The bandFmts wrapper is written only when at least one format exists.
        /// </summary>
        private void WriteBandFmts(LoginFixture[] bandFmts)
        {
            if (bandFmts == null || bandFmts.Length == 0) return;

            DataStream.WhenStopped("bandFmts");
            for (int i = 0; i < bandFmts.Length; i++)
            {
                WriteBandFmt(bandFmts[i]);
            }

            DataStream.TypeForward2();
        }

        private void WriteBandFmt(LoginFixture bandFmt)
        {
            if (bandFmt == null) return;
            DataStream.WhenStopped("bandFmt");

            VisitParameter("idx", bandFmt.MoveAllForward);
            WriteSpPr(bandFmt.OldGossip);

            DataStream.TypeForward2();
        }

        private void WriteSurface3DChart(ValueSet chart)
        {
            if (chart == null) return;
            DataStream.WhenStopped("surface3DChart");

            WriteSurfaceGroup(chart);
            WriteAxIds(chart.CheckedContext);
            WriteExtLst(chart.CalgMD5);

            DataStream.TypeForward2();
        }

        /// <summary>
        /// Stock charts write line series directly with no grouping or varyColors, then drop lines,
        /// high-low lines and up-down bars.
        /// </summary>
        private void WriteStockChart(PropertyGetter chart)
        {
            if (chart == null) return;
            DataStream.WhenStopped("stockChart");

            WriteLineSeries(chart.BottomPt);
            WriteDLbls(chart.RaiseEventRole, false, false);
            WriteLines("dropLines", chart.PortCount);
            WriteLines("hiLowLines", chart.LogicNot);
            WriteUpDownBars(chart.ScriptPacks);

            WriteAxIds(chart.CheckedContext);
            WriteExtLst(chart.CalgMD5);

            DataStream.TypeForward2();
        }

        /// <summary>
        /// Writes bubbleChart: series, labels, scale, negative-bubble flag and size meaning, then
        /// axis ids and extensions.
        /// </summary>
        private void WriteBubbleChart(ServiceEvent chart)
        {
            if (chart == null) return;
            DataStream.WhenStopped("bubbleChart");

            AsDirectInsert("varyColors", chart.PythonLegacy);
            WriteBubbleSeries(chart.RoleIndexMask);
            WriteDLbls(chart.RaiseEventRole, false, false);
            // Bubble scale is always written, multiplied by 100 and rounded.
            PopFirst("bubbleScale", chart.FindArticles);
            AsDirectInsert("showNegBubbles", chart.BasicName);
            WriteSizeRepresents(chart.Advapi32);

            WriteAxIds(chart.CheckedContext);
            WriteExtLst(chart.CalgMD5);

            DataStream.TypeForward2();
        }

        private void WriteBubbleSeries(Installation<ConsoleTable> series)
        {
            if (series == null) return;

            for (int i = 0; i < series.CONFUSED; i++)
            {
                WriteBubbleSer(series[i]);
            }
        }

        /// <summary>
        /// Writes one bubble series; the bubble sizes follow yVal as a third value block.
        /// </summary>
        private void WriteBubbleSer(ConsoleTable ser)
        {
            if (ser == null) return;

            DataStream.WhenStopped("ser");

            WriteSerHeader(ser);
            AsDirectInsert("invertIfNegative", ser.BeforeResponse);
            WriteDPts(ser.ImplFlags, true);
            WriteDLbls(ser.TableCount, true, false);
            WriteTrendline(ser.InvalidScope);
            WriteErrBarsList(ser.SomeLocalTime);
            WriteCategoryData("xVal", ser.UseCredentials);
            WriteValueData("yVal", ser.CustomPath);
            // bubbleSize uses the same reference-or-literal writer as the other value blocks.
            WriteValueData("bubbleSize", ser.SuperRadix);
            AsDirectInsert("bubble3D", ser.SenderName);

            WriteSerExtLst(ser);

            DataStream.TypeForward2();
        }

        /// <summary>
        /// The default size meaning is not written.
        /// </summary>
        private void WriteSizeRepresents(StreamAcl sizeRepresents)
        {
            if (sizeRepresents == default(StreamAcl)) return;

            DataStream.WhenStopped("sizeRepresents");
            DataStream.GetNestedTypes("val", GetSizeRepresentsName(sizeRepresents));
            DataStream.TypeForward2();
        }

        private string GetSizeRepresentsName(StreamAcl sizeRepresents)
        {
            switch (sizeRepresents)
            {
                case StreamAcl.Vectors: return "area";
                case StreamAcl.Prepares1: return "w";
                default: return "area";
            }
        }

        #endregion

        #region Axes

        /// <summary>
        /// Dispatches an axis by its kind using direct casts, so an axis whose class does not match
        /// its kind throws; unknown kinds write nothing.
        /// </summary>
        private void WriteAxis(SchemaItem axis)
        {
            switch (axis.CbLines)
            {
                case RestResponse.Flash:
                    WriteValAx((Bundles)axis);
                    return;

                case RestResponse.TestDataFile:
                    WriteCatAx((EvalCollection)axis);
                    return;

                case RestResponse.CreateAlways:
                    WriteDateAx((ConfigData)axis);
                    return;

                case RestResponse.AdalCachePaths:
                    WriteSerAx((Associative)axis);
                    return;

                default:
                    return;
            }
        }

        /// <summary>
        /// The valAx element is written even for a null axis, in which case it is left empty.
        /// </summary>
        private void WriteValAx(Bundles axis)
        {
            DataStream.ValidateHex("valAx", false);
            if (axis != null) WriteValAxContent(axis);
            DataStream.TypeForward2();
        }

        /// <summary>
        /// Value axis: common content, crossBetween, optional units, display units, then
        /// extensions.
        /// </summary>
        private void WriteValAxContent(Bundles axis)
        {
            WriteAxisCommon(axis);
            WriteCrossBetween(axis.TryHarder);
            // Major and minor units are written only when set and greater than zero.
            if (axis.TypeResolver.HasValue)
                WritePositiveDouble("majorUnit", axis.TypeResolver.Value);
            if (axis.UpdateInterval.HasValue)
                WritePositiveDouble("minorUnit", axis.UpdateInterval.Value);

            WriteDispUnits(axis.MemberRef);
            WriteExtLst(axis.ActionMessage);
        }

        private void WriteCrossBetween(CV_int crossBetween)
        {
            DataStream.WhenStopped("crossBetween");
            DataStream.GetNestedTypes("val", GetCrossBetweenName(crossBetween));
            DataStream.TypeForward2();
        }

        private string GetCrossBetweenName(CV_int crossBetween)
        {
            switch (crossBetween)
            {
                case CV_int.OnProperty: return "between";
                case CV_int.Hashcode: return "midCat";
                default: return "between";
            }
        }

        /// <summary>
        /// Writes display units as either a custom unit or a built-in unit, then an optional label.
        /// </summary>
        private void WriteDispUnits(ToolEventArgs dispUnits)
        {
            if (dispUnits == null) return;
            DataStream.WhenStopped("dispUnits");

            // The default built-in value selects the custom unit; any other value is written by
            // name.
            if (dispUnits.HscalespinBlue == default(EmailLU)) StringRepeat("custUnit", dispUnits.ToDoTask);
            else WriteBuiltInUnit(dispUnits.HscalespinBlue);
            WriteDispUnitsLbl(dispUnits.PROTECTED);

            WriteExtLst(dispUnits.ScoreProperty);
            DataStream.TypeForward2();
        }

        private void WriteBuiltInUnit(EmailLU builtInUnit)
        {
            DataStream.WhenStopped("builtInUnit");
            DataStream.GetNestedTypes("val", GetBuiltInUnitName(builtInUnit));
            DataStream.TypeForward2();
        }

        /// <summary>
        /// Maps each listed built-in unit to its name; unlisted values go to the error path.
        /// </summary>
        private string GetBuiltInUnitName(EmailLU builtInUnit)
        {
            switch (builtInUnit)
            {
                case EmailLU.MetaRead: return "hundreds";
                case EmailLU.OriginalFile: return "thousands";
                case EmailLU.UserUpdated: return "tenThousands";
                case EmailLU.Pack1: return "hundredThousands";
                case EmailLU.Expired: return "millions";
                case EmailLU.IOError: return "tenMillions";
                case EmailLU.TextLine: return "hundredMillions";
                case EmailLU.TableNonce: return "billions";
                case EmailLU.BaseCommitRev: return "trillions";
                // Unlisted values pass ErrInternal to FlxMessages.ThrowException; the empty string
                // is returned only if that call comes back.
                default: FlxMessages.ThrowException(FlxErr.ErrInternal); return "";
            }
        }

        private void WriteDispUnitsLbl(ACCESS_MASK dispUnitsLbl)
        {
            if (dispUnitsLbl == null) return;
            DataStream.WhenStopped("dispUnitsLbl");

            WriteLayout(dispUnitsLbl.LeftOverBytes, false);
            WriteTx(dispUnitsLbl.WordCharacter);
            WriteSpPr(dispUnitsLbl.MdFamily);
            WriteTxPr(dispUnitsLbl.Variant11);
            DataStream.TypeForward2();
        }

        /// <summary>
        /// The catAx element is written even for a null axis, and left empty.
        /// </summary>
        private void WriteCatAx(EvalCollection axis)
        {
            DataStream.ValidateHex("catAx", false);
            if (axis != null) WriteCatAxContent(axis);
            DataStream.TypeForward2();
        }

        /// <summary>
        /// Category axis: common content, auto flag, label alignment, offset, two skips, then the
        /// multi-level flag.
        /// </summary>
        private void WriteCatAxContent(EvalCollection axis)
        {
            WriteAxisCommon(axis);
            AsDirectInsert("auto", axis.DockObjects);
            WriteLblAlgn(axis.WriterField);
            // The label offset is always written, scaled by 100 and rounded.
            PopFirst("lblOffset", axis.DynamicType);
            WriteSkip("tickLblSkip", axis.ListType);
            WriteSkip("tickMarkSkip", axis.FullyTrusted);
            AsDirectInsert("noMultiLvlLbl", axis.PropertyCustom);

            WriteExtLst(axis.ActionMessage);
        }

        private void WriteLblAlgn(SystemRoles lblAlgn)
        {
            DataStream.WhenStopped("lblAlgn");
            DataStream.GetNestedTypes("val", GetLblAlgnName(lblAlgn));
            DataStream.TypeForward2();
        }

        private string GetLblAlgnName(SystemRoles lblAlgn)
        {
            switch (lblAlgn)
            {
                case SystemRoles.OneNote: return "ctr";
                case SystemRoles.ForKeywordRole: return "l";
                case SystemRoles.Last32Mask: return "r";
                default: return "ctr";
            }
        }

        private void WriteDateAx(ConfigData axis)
        {
            DataStream.ValidateHex("dateAx", false);
            if (axis != null) WriteDateAxContent(axis);
            DataStream.TypeForward2();
        }

        /// <summary>
        /// Date axis: units are written only when positive and time units only when set.
        /// </summary>
        private void WriteDateAxContent(ConfigData axis)
        {
            WriteAxisCommon(axis);
            AsDirectInsert("auto", axis.NestedPrivate);
            PopFirst("lblOffset", axis.SumName);
            WriteTimeUnit("baseTimeUnit", axis.ResolverType);
            // Unlike the value axis, the major and minor units here are plain doubles, and
            // WritePositiveDouble filters out 0 and negative values.
            WritePositiveDouble("majorUnit", axis.CursorId);
            WriteTimeUnit("majorTimeUnit", axis.IncludesFilter);
            WritePositiveDouble("minorUnit", axis.Hseparator);
            WriteTimeUnit("minorTimeUnit", axis.CommandInstall);
            WriteExtLst(axis.ActionMessage);
        }

        /// <summary>
        /// Zero and negative values write nothing.
        /// </summary>
        private void WritePositiveDouble(string el, double value)
        {
            if (value > 0) StringRepeat(el, value);
        }

        /// <summary>
        /// A null unit writes nothing; unlisted values fall back to "days".
        /// </summary>
        private void WriteTimeUnit(string el, TDateUnits? dateUnit)
        {
            if (!dateUnit.HasValue) return;
            DataStream.WhenStopped(el);
            DataStream.GetNestedTypes("val", GetTimeUnitName(dateUnit.Value));
            DataStream.TypeForward2();
        }

        private string GetTimeUnitName(TDateUnits dateUnit)
        {
            switch (dateUnit)
            {
                case TDateUnits.Days: return "days";
                case TDateUnits.Months: return "months";
                case TDateUnits.Years: return "years";
                default: return "days";
            }
        }

        private void WriteSerAx(Associative axis)
        {
            DataStream.ValidateHex("serAx", false);
            if (axis != null) WriteSerAxContent(axis);
            DataStream.TypeForward2();
        }

        private void WriteSerAxContent(Associative axis)
        {
            WriteAxisCommon(axis);
            WriteSkip("tickLblSkip", axis.VanityUriSsl);
            WriteSkip("tickMarkSkip", axis.CchBuffer);

            WriteExtLst(axis.ActionMessage);
        }

        /// <summary>
        /// Skips below 1 are not written.
        /// </summary>
        private void WriteSkip(string el, long skip)
        {
            if (skip >= 1) VisitParameter(el, skip);
        }

        /// <summary>
        /// Writes the content shared by all four axis kinds in schema order, ending with crossAx
        /// and then either crossesAt or crosses.
        /// </summary>
        private void WriteAxisCommon(SchemaItem axis)
        {
            // axId is always written first, so chart groups can refer to it.
            VisitParameter("axId", axis.DoNoPersist);
            WriteScaling(axis.DefaultWidth);
            AsDirectInsert("delete", axis.CredentialBlob);
            WriteAxPos(axis.Transient);
            WriteLines("majorGridlines", axis.SavedProcesses);
            WriteLines("minorGridlines", axis.PrevSibling);
            WriteTitle(axis.MinusAssign);
            WriteNumFmt(axis.Position2);
            WriteTickMark("majorTickMark", axis.TimeoutOffset);
            WriteTickMark("minorTickMark", axis.LocalMarkD);
            WriteTickLblPos(axis.OAKLEY768);
            WriteSpPr(axis.LogFactory);
            WriteTxPr(axis.QueryPath);

            VisitParameter("crossAx", axis.SyncingUp);
            // The UpdateMD5 value selects a numeric crossing point; other values go to
            // WriteCrosses, which skips the default value.
            if (axis.RecvAsyncs == ChunkBuffer.UpdateMD5)
            {
                StringRepeat("crossesAt", axis.NavPage2);
                return;
            }
            WriteCrosses(axis.RecvAsyncs);
        }

        /// <summary>
        /// logBase is written only in the range 2 to 1000, orientation is always written, and max
        /// and min are written only when set.
        /// </summary>
        private void WriteScaling(HealthDTO scaling)
        {
            if (scaling == null) return;
            DataStream.WhenStopped("scaling");
            // Values outside 2 to 1000, including 0 and 1, leave the scale linear by writing
            // nothing.
            if (scaling.Generated >= 2 && scaling.Generated <= 1000) StringRepeat("logBase", scaling.Generated);
            WriteOrientation(scaling.StartTimeUtc);
            if (scaling.BannerStyle.HasValue) StringRepeat("max", scaling.BannerStyle.Value);
            if (scaling.ResetSubCount.HasValue) StringRepeat("min", scaling.ResetSubCount.Value);

            WriteExtLst(scaling.RETURN);
            DataStream.TypeForward2();
        }

        private void WriteOrientation(FromDateTime orientation)
        {
            DataStream.WhenStopped("orientation");
            DataStream.GetNestedTypes("val", GetOrientationName(orientation));
            DataStream.TypeForward2();
        }

        /// <summary>
        /// Only AllTypeMaps reverses the axis; every other value is written as "minMax".
        /// </summary>
        private string GetOrientationName(FromDateTime orientation)
        {
            switch (orientation)
            {
                case FromDateTime.AllTypeMaps:
                    return "maxMin";

                default: return "minMax";
            }
        }

        private void WriteAxPos(WriteFn axPos)
        {
            DataStream.WhenStopped("axPos");
            DataStream.GetNestedTypes("val", GetAxPosName(axPos));
            DataStream.TypeForward2();
        }

        private string GetAxPosName(WriteFn axPos)
        {
            switch (axPos)
            {
                case WriteFn.DwSubBuild: return "b";
                case WriteFn.Graph: return "l";
                case WriteFn.Immediatev2: return "r";
                case WriteFn.InlinePhi: return "t";
                default: return "l";
            }
        }

        /// <summary>
        /// Convenience overload that uses the current default prefix.
        /// </summary>
        private void WriteLines(string el, TObjectProperties lines)
        {
            WriteLines(el, DataStream.TheFilter, lines);
        }

        /// <summary>
        /// A null format writes nothing. Otherwise the element holds only the shape properties,
        /// which may themselves be skipped.
        /// </summary>
        private void WriteLines(string el, string prefix, TObjectProperties lines)
        {
            if (lines == null) return;
            DataStream.Absolute(el, prefix, false);
            WriteSpPr(lines);
            DataStream.TypeForward2();
        }

        private void WriteTickMark(string el, TTickType tickMark)
        {
            DataStream.WhenStopped(el);
            DataStream.GetNestedTypes("val", GetTickMarkName(tickMark));
            DataStream.TypeForward2();
        }

        private string GetTickMarkName(TTickType tickMark)
        {
            switch (tickMark)
            {
                case TTickType.Cross: return "cross";
                case TTickType.Inside: return "in";
                case TTickType.None: return "none";
                case TTickType.Outside: return "out";
                default: return "cross";
            }
        }

        private void WriteTickLblPos(TAxisLabelPosition tickLblPos)
        {
            DataStream.WhenStopped("tickLblPos");
            DataStream.GetNestedTypes("val", GetTickLblPosName(tickLblPos));
            DataStream.TypeForward2();
        }

        private string GetTickLblPosName(TAxisLabelPosition tickLblPos)
        {
            switch (tickLblPos)
            {
                case TAxisLabelPosition.HighEnd: return "high";
                case TAxisLabelPosition.LowEnd: return "low";
                case TAxisLabelPosition.NextToAxis: return "nextTo";
                case TAxisLabelPosition.None: return "none";
                default: return "nextTo";
            }
        }

        /// <summary>
        /// The default value writes nothing; the listed values are written by name.
        /// </summary>
        private void WriteCrosses(ChunkBuffer crosses)
        {
            // Because of this check, the default value never reaches GetCrossesName's error path.
            if (crosses == default(ChunkBuffer)) return;
            DataStream.WhenStopped("crosses");
            DataStream.GetNestedTypes("val", GetCrossesName(crosses));
            DataStream.TypeForward2();
        }

        /// <summary>
        /// Maps the crossing option to its name; LeaseIdMissing and unlisted values go to the error
        /// path.
        /// </summary>
        private string GetCrossesName(ChunkBuffer crosses)
        {
            switch (crosses)
            {
                case ChunkBuffer.Tutorial: return "autoZero";
                case ChunkBuffer.Hashing: return "max";
                case ChunkBuffer.EventsJson: return "min";
                // This value is handled by the numeric crossesAt path in WriteAxisCommon, so
                // reaching it here falls through to the error.
                case ChunkBuffer.LeaseIdMissing:
                default:
                    FlxMessages.ThrowException(FlxErr.ErrInternal);
                    return "";
            }
        }

        #endregion

        #region Data table and legend

        /// <summary>
        /// Writes the data table's four border flags, always as 0 or 1, then shape and text
        /// properties.
        /// </summary>
        private void WriteDataTable(MarkerBookmark dTable)
        {
            if (dTable == null) return;
            DataStream.WhenStopped("dTable");
            AsDirectInsert("showHorzBorder", dTable.Lpart);
            AsDirectInsert("showVertBorder", dTable.Labelloc);
            AsDirectInsert("showOutline", dTable.IsReadMode);
            AsDirectInsert("showKeys", dTable.Sending);
            WriteSpPr(dTable.LayoutDvorak);
            WriteTxPr(dTable.Sub2ProperName);

            WriteExtLst(dTable.CachePath);
            DataStream.TypeForward2();
        }

        /// <summary>
        /// Writes the legend: position, per-entry overrides, layout, overlay, shape, text and
        /// extensions.
        /// </summary>
        private void WriteLegend(ConfirmOrder legend)
        {
            if (legend == null) return;
            DataStream.WhenStopped("legend");

            WriteLegendPos(legend.CtUnion);

            if (legend.OpenId20 != null)
            {
                for (int i = 0; i < legend.OpenId20.Length; i++)
                {
                    WriteLegendEntry(legend.OpenId20[i]);
                }
            }

            WriteLayout(legend.NotADateTime, false);
            LoadPackages("overlay", legend.SystemVersion);
            WriteSpPr(legend.CacheControl);
            WriteTxPr(legend.ContainerJobs);
            WriteExtLst(legend.Probing);
            DataStream.TypeForward2();
        }

        private void WriteLegendPos(TChartLegendPos legendPos)
        {
            DataStream.WhenStopped("legendPos");
            DataStream.GetNestedTypes("val", GetLegendPosName(legendPos));
            DataStream.TypeForward2();
        }

        private string GetLegendPosName(TChartLegendPos legendPos)
        {
            switch (legendPos)
            {
                case TChartLegendPos.Bottom: return "b";
                case TChartLegendPos.Corner: return "tr";
                case TChartLegendPos.Left: return "l";
                case TChartLegendPos.Right: return "r";
                case TChartLegendPos.Top: return "t";
                default: return "r";
            }
        }

        /// <summary>
        /// A deleted entry writes delete true; otherwise it writes the entry's text properties.
        /// </summary>
        private void WriteLegendEntry(AwaitStatement legendEntry)
        {
            if (legendEntry == null) return;
            DataStream.WhenStopped("legendEntry");

            VisitParameter("idx", legendEntry.PathNotFound);
            // A deleted entry writes no text properties.
            if (legendEntry.LabelTip) AsDirectInsert("delete", true);
            else
                WriteTxPr(legendEntry.ClassSize.CmapType);

            WriteExtLst(legendEntry.VerboseLogging);
            DataStream.TypeForward2();
        }

        /// <summary>
        /// Always written; unlisted values fall back to "zero".
        /// </summary>
        private void WriteDispBlanksAs(TPlotEmptyCells dispBlanksAs)
        {
            DataStream.WhenStopped("dispBlanksAs");
            DataStream.GetNestedTypes("val", GetDispBlanksAsName(dispBlanksAs));
            DataStream.TypeForward2();
        }

        private string GetDispBlanksAsName(TPlotEmptyCells dispBlanksAs)
        {
            switch (dispBlanksAs)
            {
                case TPlotEmptyCells.Interpolated: return "span";
                case TPlotEmptyCells.NotPlotted: return "gap";
                case TPlotEmptyCells.Zero: return "zero";
                default: return "zero";
            }
        }

        #endregion

        #region Shape and text properties

        /// <summary>
        /// Shape properties are written only when present and LastFileName is set; the drawing
        /// writer receives the formula context as well.
        /// </summary>
        private void WriteSpPr(TObjectProperties spPr)
        {
            // A set of properties whose LastFileName is null writes nothing, the same as a null
            // set.
            if (spPr == null || spPr.LastFileName == null) return;
            DrawingWriter.ShiftLeftTest(Globals.TheEtagRequest, spPr);
        }

        /// <summary>
        /// The same skip rule as WriteSpPr, but this goes through ReplyError for the c15 range
        /// extension.
        /// </summary>
        private void WriteExtSpPr(TObjectProperties spPr)
        {
            if (spPr == null || spPr.LastFileName == null) return;
            DrawingWriter.ReplyError(spPr);
        }

        /// <summary>
        /// Passes straight to the drawing writer under the name txPr, with no null check of its
        /// own.
        /// </summary>
        private void WriteTxPr(SelectClause txPr)
        {
            DrawingWriter.ToStatement("txPr", txPr, true);
        }

        /// <summary>
        /// Opens printSettings, lets the print-settings writer fill it, then closes it.
        /// </summary>
        private void WritePrintSettings(bool isChartSheet, EventReader printSettings, int drawingId)
        {
            DataStream.WhenStopped("printSettings");
            PrintSettingsWriter.CreateCache(isChartSheet, printSettings, drawingId);
            DataStream.TypeForward2();
        }

        /// <summary>
        /// Writes a reference to the user-shapes part, but only when there are shapes.
        /// </summary>
        private void WriteUserShapes(OrderDtoInt userShapes, int relId)
        {
            // ReferenceEquals bypasses any == overload on the collection type; a null or empty
            // collection writes nothing.
            if (object.ReferenceEquals(userShapes, null) || userShapes.Count == 0)
                return;
            // The relationship id text is derived from relId, and ValidateNull is given it before
            // the element is written.
            string rId = LinearBase.GetTypeIcon(relId);
            DataStream.ValidateNull(rId, PosterizePixel.Initializing, Namespaces.TimedOut);
            DataStream.WhenStopped("userShapes");
            // The id attribute is written in the NextPage namespace of the stream.
            DataStream.AddBreakOrigin("id", DataStream.NextPage, rId);
            DataStream.TypeForward2();
        }

        /// <summary>
        /// Every extension list in this class goes through this single call, so changing it affects
        /// all of them.
        /// </summary>
        private void WriteExtLst(TCodeNameRecord ext)
        {
            DataStream.EvenHourDate(ext);
        }

        #endregion

        #region Simple elements

        /// <summary>
        /// Writes an empty element only for true; false writes nothing.
        /// </summary>
        internal void OnFileActivity(string el, bool value)
        {
            if (!value) return;
            DataStream.ValidateHex(el, false);
            DataStream.TypeForward2();
        }

        /// <summary>
        /// Writes a 0 or 1 value only when the nullable is set.
        /// </summary>
        internal void LoadPackages(string el, bool? value)
        {
            if (value.HasValue)
                AsDirectInsert(el, value.Value);
        }

        /// <summary>
        /// Prefixed form of LoadPackages, used for c15 flags.
        /// </summary>
        internal void SetScriptState(string el, string prefix, bool? value)
        {
            if (value.HasValue)
                GetInnermost(el, prefix, value.Value);
        }

        /// <summary>
        /// Writes a boolean as a val attribute holding 1 or 0, whatever the value.
        /// </summary>
        internal void AsDirectInsert(string el, bool value)
        {
            DataStream.ValidateHex(el, false);
            int v = value ? 1 : 0;
            DataStream.AllowedRoles("val", v);
            DataStream.TypeForward2();
        }

        /// <summary>
        /// Same as AsDirectInsert but under an explicit prefix.
        /// </summary>
        internal void GetInnermost(string el, string prefix, bool value)
        {
            DataStream.Absolute(el, prefix, false);
            int v = value ? 1 : 0;
            DataStream.AllowedRoles("val", v);
            DataStream.TypeForward2();
        }

        /// <summary>
        /// Writes a double only when the nullable is set.
        /// </summary>
        internal void ReadScope(string el, double? value)
        {
            if (!value.HasValue) return;
            DataStream.ValidateHex(el, false);
            DataStream.StartManually("val", value.Value);
            DataStream.TypeForward2();
        }

        /// <summary>
        /// Writes a double val with no filtering.
        /// </summary>
        internal void StringRepeat(string el, double value)
        {
            DataStream.ValidateHex(el, false);
            DataStream.StartManually("val", value);
            DataStream.TypeForward2();
        }

        /// <summary>
        /// Writes a long val; used for idx, order, axId and other counts.
        /// </summary>
        internal void VisitParameter(string el, long value)
        {
            DataStream.ValidateHex(el, false);
            DataStream.Resolve("val", value);
            DataStream.TypeForward2();
        }

        /// <summary>
        /// Clamps the value into the range min to max before writing it.
        /// </summary>
        internal void AsyncCall(string el, int value, int min, int max)
        {
            DataStream.ValidateHex(el, false);
            int v = value;
            // For example, rotY of -10 with the range 0 to 360 is written as 0.
            if (v < min) v = min;
            if (v > max) v = max;
            DataStream.AllowedRoles("val", v);
            DataStream.TypeForward2();
        }

        /// <summary>
        /// Writes the value multiplied by 100 and rounded to an int.
        /// </summary>
        internal void PopFirst(string el, double value)
        {
            DataStream.ValidateHex(el, false);
            // Math.Round uses round-half-to-even by default, so 0.125 becomes 12 rather than 13.
            DataStream.AllowedRoles("val", (int)Math.Round(value * 100));
            DataStream.TypeForward2();
        }

        /// <summary>
        /// Skips exactly 1.5 and writes everything else through PopFirst.
        /// </summary>
        internal void BeginExecute(string el, double value)
        {
            if (value != 1.5) PopFirst(el, value);
        }

        /// <summary>
        /// Always writes, unlike BeginExecute.
        /// </summary>
        internal void BuildModule(string el, double value)
        {
            PopFirst(el, value);
        }

        #endregion
    }
}

/*
 * Turns an in-memory chart model into a chartSpace XML part, writing through one shared
 * TOpenXmlWriter. OpenFolder is the entry point: it writes the root and its namespace
 * declarations, makes "c" the default prefix, and hands off to TestPing, which walks the model
 * from the top down. Each helper writes one element and calls further helpers for its children:
 * the chart, the plot area, chart groups picked by chart type, series, data labels, axes and the
 * legend. Shape and text properties go to TDrawingMLWriter and print settings to TXlsxWriter,
 * while reference formulas are rendered and turned into value caches through the workbook context
 * reached from _minMax. All helpers share the context's element depth and its Distribution prefix,
 * so each one must close what it opens and put back any prefix it changes.
 */
#nullable disable
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    /// <summary>
    /// Writes one chart as a chartSpace XML part. Every element opened with Test1747, FindNextTool,
    /// CachedValues or Bootstrap is closed by a matching BothWays, so each helper must leave the
    /// element depth where it found it.
    /// </summary>
    internal class TXlsxChartWriter
    {
        /// <summary>
        /// Workbook used by ParseRuntime when it formats cached values for string caches.
        /// </summary>
        private readonly ExcelFile xls;
        /// <summary>
        /// Every element and attribute goes through this writer. Its open-element depth and its
        /// Distribution prefix are shared by all helpers, so they only stay consistent if every
        /// helper closes what it opens.
        /// </summary>
        private readonly TOpenXmlWriter context;
        /// <summary>
        /// Namespace set read from the context. Reserved is the chart namespace, ObjectDef and
        /// PingByte are declared as the r and a prefixes, and TmpPath is passed along when the
        /// user-shapes relationship is added.
        /// </summary>
        private readonly TXlsxNamespaces _plugin;
        /// <summary>
        /// Only MakeConstant uses it, to write the content of the printSettings element.
        /// </summary>
        private readonly TXlsxWriter _extensions;
        /// <summary>
        /// DrawingML writer that receives shape properties, text bodies, rich text and the inverted
        /// fill. It writes into the same context, so its output lands inside whatever element is
        /// open at the time of the call.
        /// </summary>
        private readonly TDrawingMLWriter _writer;
        /// <summary>
        /// Holds the workbook context used to render formulas and resolve caches, the 1904 date
        /// option, and the object passed with every shape-properties write in PostPre.
        /// </summary>
        [ShouldBeReadOnly]
        private MINMAXINFO _minMax;

        /// <summary>
        /// The plugin is read from the context once here, so the namespace values in it are fixed
        /// for the life of this writer.
        /// </summary>
        internal TXlsxChartWriter(TOpenXmlWriter context, ExcelFile xls, TXlsxWriter extensions, TDrawingMLWriter writer, MINMAXINFO minMax)
        {
            this.context = context;
            // QueryClause is also read directly in several helpers when they need the chart
            // namespace for an explicitly prefixed element.
            _plugin = context.QueryClause;
            this.xls = xls;
            _extensions = extensions;
            _writer = writer;
            _minMax = minMax;
        }

        /// <summary>
        /// Opens the root element, declares the r and a namespace prefixes, then writes the body
        /// with "c" as the default prefix.
        /// </summary>
        internal void OpenFolder(TXlsxChartSpace chart, int seriesCount, int chartSheetsCount)
        {
            // The root is opened with an explicit prefix and namespace before Distribution is
            // switched, so its own prefix does not depend on the caller's default.
            context.AsDirectInsert("chartSpace", "c", _plugin.Reserved);
            // The r prefix must be declared on the root because ResolveGetter writes a
            // relationship id attribute much deeper in the tree.
            context.CreateProperty("xmlns", "r", null, _plugin.ObjectDef);
            // The a prefix is used by the DrawingML content that _writer emits inside spPr, txPr
            // and rich elements.
            context.CreateProperty("xmlns", "a", null, _plugin.PingByte);
            
            // The prefix is put back in a finally block, so an exception thrown while writing the
            // body cannot leave the context on "c" for the caller.
            string oldDist = context.Distribution;
            // Helpers such as ParseGitConfig and OrderMembers read context.Distribution as their
            // prefix, so this assignment is what makes their elements come out under "c".
            context.Distribution = "c";
            try
            {
                // chartSheetsCount reaches TestPing as dataLengths and ends up as the third
                // argument of the print-settings call, while seriesCount becomes the user-shapes
                // counter.
                TestPing(chart, seriesCount, chartSheetsCount);
            }
            finally
            {
                context.Distribution = oldDist;
            }

            // Closes the chartSpace root that was opened at the top of this method.
            context.GetLocals();
        }

        /// <summary>
        /// Children are written in a fixed order, and this order is the element order the chart
        /// schema expects; reordering these calls changes the output order.
        /// </summary>
        private void TestPing(TXlsxChartSpace value, int seriesCount, int dataLengths)
        {
            // The 1904 flag is written first, and it is written whether it is true or false.
            OnInlineType(value.ManagedMask);
            CreateMany(value.m468ced5954504770baf05d1a9ce5eef8);
            OnFrameLeave(value.OnStage);
            // The style value goes through DrawSeparators, which may wrap it in an
            // alternate-content block for values of 100 or more.
            DrawSeparators(value.EnvVarKey);
            StealBuffer(value.n5cafd08aa10b448eb37e829c411e6434);
            // Pivot source, protection and the chart element come after the style and color map,
            // and any of them can be skipped when its value is null.
            RespondNull(value.k99cca5bff33c446f9fa15b9a400c33f8);
            Serbian(value.a92449646becb468c9be57775126e9346);
            NullableValue(value.PicasaWeb);
            // The chart space's own shape and text properties follow the chart element and come
            // before print settings.
            PostPre(value.eb4d7f2d843ed4c01bcf6116583bb041e);
            FindAndRemove(value.y6dee35628a76416aa40ca54b1a747f89);
            // Print settings are always written, even when the margins value is null; what happens
            // on null is up to _extensions.
            MakeConstant(true, value.ac39bf00519da4bef8c7374dc6feac815, dataLengths);
            // The series count is passed on here as the counter used to name the user-shapes part.
            ResolveGetter(value.p0c332ef182ab4972b7061aa207b8e855, seriesCount);
            // Extra tag data is flushed last, so it becomes the final content of chartSpace.
            EnsureState(value.h3fed545c772c4d7d951906e5bae2a1cc);
        }

        private void OnInlineType(bool date1904)
        {
            // Goes through ResolveForIL, so false comes out as date1904 with val 0 instead of
            // being left out.
            ResolveForIL("date1904", date1904);            
        }

        private void CreateMany(string lang)
        {
            // No null check is made here, so a lang element is opened for every chart space that
            // reaches this call.
            context.Test1747("lang");

            context.LoadBindings("val", lang);
            context.BothWays();
        }

        private void OnFrameLeave(bool roundedCorners)
        {
            // Written as val 0 or 1 for every chart; there is no branch that leaves it out.
            ResolveForIL("roundedCorners", roundedCorners);
        }

        /// <summary>
        /// A style of 100 or more is written twice inside an alternate-content block. The c14
        /// choice gets the raw value and the fallback gets the value minus 100, so 102 gives
        /// c14:style 102 and a plain style of 2. Values below 100 skip the block and write only the
        /// plain style.
        /// </summary>
        private void DrawSeparators(int chartStyle)
        {
            // The threshold is exact: 99 writes a plain style of 99, while 100 writes c14:style
            // 100 with a fallback style of 0.
            if (chartStyle >= 100)
            {
                // Opens the wrapper that the last of the closing calls below ends. The c14 branch
                // and the fallback branch both live inside it.
                context.LineDown1();
                // Binds the c14 prefix to the 2007 chart namespace so the choice branch can use
                // it. The prefix is not declared on the root.
                context.ParseScopeSet("c14", "http://schemas.microsoft.com/office/drawing/2007/8/2/chart");
                // The c14 style is opened with its prefix given explicitly, so it does not depend
                // on the current default prefix.
                context.CachedValues("style", "c14", addComment:false);
                context.WhatIWantToDo("val", chartStyle);
                // The two BothWays calls close c14:style and then the choice element.
                context.BothWays();
                context.BothWays();
                // Starts the fallback branch. The plain style written inside it carries the value
                // with 100 taken off.
                context.ReadValue(TExcelFileFormat.v2003, false);
                context.FindNextTool("style", addComment:false);
                context.WhatIWantToDo("val", chartStyle - 100);
                context.BothWays();
                // These three closes end the fallback style element, the fallback block and the
                // alternate-content block, in that order.
                context.BothWays();
                context.BothWays(); //for the extensiosn


            }
            else
            {
                // Styles below 100 are written as given, with no subtraction, so 0 writes a style
                // of 0.
                context.FindNextTool("style", false);
                context.WhatIWantToDo("val", chartStyle);
                context.BothWays();
            }
        }

        /// <summary>
        /// A null override writes nothing. Otherwise all twelve color slots are written as
        /// attributes, so none of them can be left out.
        /// </summary>
        private void StealBuffer(DotChildC clrMapOverride)
        {
            // When the override is null, no clrMapOvr element is opened at all.
            if (clrMapOverride == null) return;

            context.Test1747("clrMapOvr");
            // Each slot is turned into its attribute text by DoAssert before it is written. The
            // slots are written in a fixed sequence, starting with bg1, tx1, bg2 and tx2 and
            // ending with the accents and the two hyperlink colors.
            context.LoadBindings("bg1", TDrawingMLWriter.DoAssert(clrMapOverride.y169b9989c9234946ba1c375646cacb05));
            context.LoadBindings("tx1", TDrawingMLWriter.DoAssert(clrMapOverride.od555d30d172c45d7abb2ae4973bb63e3));
            context.LoadBindings("bg2", TDrawingMLWriter.DoAssert(clrMapOverride.beee28393bed94f8d82b0f8b75c86b839));
            context.LoadBindings("tx2", TDrawingMLWriter.DoAssert(clrMapOverride.ta5a7d0e586bf45cfb83c06b118df7b40));
            context.LoadBindings("accent1", TDrawingMLWriter.DoAssert(clrMapOverride.p6c1248a0e7a649cfb83a37b3b878f278));
            context.LoadBindings("accent2", TDrawingMLWriter.DoAssert(clrMapOverride.s383bfe28cee245d7a607452c9010ce76));
            context.LoadBindings("accent3", TDrawingMLWriter.DoAssert(clrMapOverride.e42f59078a0074ce5b6cb9f12834323d9));
            context.LoadBindings("accent4", TDrawingMLWriter.DoAssert(clrMapOverride.pd682bad63e084b08b3b89acbac583504));
            context.LoadBindings("accent5", TDrawingMLWriter.DoAssert(clrMapOverride.b72a0d7508c9f4cc9a81b7fe0dc6305d6));
            context.LoadBindings("accent6", TDrawingMLWriter.DoAssert(clrMapOverride.c30ad7fcee7b94828a9a6dc64bc6dd223));
            context.LoadBindings("hlink", TDrawingMLWriter.DoAssert(clrMapOverride.k6e1b0a73b173466c8573d57fbd02f92a));
            context.LoadBindings("folHlink", TDrawingMLWriter.DoAssert(clrMapOverride.k12da8892ba7e4bb495a29fb8a93bf1b5));
            // Any extra tag data is flushed while clrMapOvr is still open, so it ends up as that
            // element's last content.
            context.TestCNoId(clrMapOverride.qf58beb130f0645d6a49d1e8e384e1764);
            // Closes clrMapOvr after its attributes and any tag data.
            context.BothWays();
        }

        private void RespondNull(ResolveContext pivotSource)
        {
            // A null source leaves out the whole pivotSource element, including fmtId.
            if (pivotSource == null) return;

            context.Test1747("pivotSource");
            // name comes before fmtId, which is the order the pivotSource content needs.
            context.GenResult("name", pivotSource.y63fd7b4669f04767b2a13aadc54a6ddc, false);
            // fmtId is nested inside pivotSource. The first BothWays closes fmtId and the last one
            // closes pivotSource.
            context.Test1747("fmtId");
            context.WhatIWantToDo("val", pivotSource.i7a31ea025e7f46e5b8e708abb8f39fa0);
            context.BothWays();
            // The tag data is written after fmtId is closed, so it sits inside pivotSource as its
            // last child.
            context.TestCNoId(pivotSource.w2741b40c838e4d348cabec64b929e195);
            context.BothWays();
        }

        private void Serbian(TXlsxChartProtection protection)
        {
            // With no protection object nothing is written, so the flags below never appear on
            // their own.
            if (protection == null) return;
            context.Test1747("protection");

            // When a protection object is present, all five flags are always written, including
            // the false ones.
            ResolveForIL("chartObject", protection.p77a79cf31f654af8b0ad26ae31bc75f2);
            ResolveForIL("data", protection.cb849e8ef4f124257917f680a7530d86b);
            ResolveForIL("formatting", protection.m2aa2557d060643b2a1e59b5a2c4bf783);
            ResolveForIL("selection", protection.mbe2f633fc6b04f94b4bb7bc5fd755492);
            ResolveForIL("userInterface", protection.d216802917ebe42e3a014a5ed5e194f03);
            

            // Closes protection after the five flags.
            context.BothWays();
        }

        /// <summary>
        /// This is the chart element. Its children must keep this order because the chart schema
        /// defines their sequence.
        /// </summary>
        private void NullableValue(OneRowTable chart)
        {
            // A null chart writes no chart element, and then no title, plot area or legend appears
            // either.
            if (chart == null) return;
            context.Test1747("chart");

            // The title goes first inside chart and is skipped when null.
            EndBreakLease(chart.h20d0092834564a959a92d10b653699ea);
            // autoTitleDeleted is nullable and is left out when it has no value. plotVisOnly
            // below, by contrast, is always written.
            ResolveTypeOf("autoTitleDeleted", chart.i1b1801cd7bcd47ab85f6b3ec1dc10308);
            // pivotFmts is written only when it has entries, and view3D only when it is set.
            OnInlineInt64(chart.v470735a74ae74c368fa586738d582521);
            ForMember(chart.nf4d4288358f4402b9c0015b1f716fdd1);
            // floor, sideWall and backWall share one writer and differ only in the tag passed in.
            CreateSeat("floor", chart.c72a019eea81e4d3e82023212920d3f94);
            CreateSeat("sideWall", chart.c9e054628738749a68e7eb150c95b4b45);
            CreateSeat("backWall", chart.mee0539774e864d5ba0776df6261f30e0);
            // The plot area comes after the walls and before the legend.
            ParseCode(chart.CLIHeader);
            // The legend is skipped when null.
            StartScript(chart.f7fd9a38339494c00b6ba326d60f37b70);
            ResolveForIL("plotVisOnly", chart.PositiveNegative);
            // The blank-cell mode has no null state, so dispBlanksAs is written for every chart
            // element.
            AddParent(chart.s62bab3f38bfe4aa3ab73cfe121dad44b);
            ResolveTypeOf("showDLblsOverMax", chart.xed5526ddc9ab4bc19cd33ae70c73578b);
            // Tag data is the last child of chart, after showDLblsOverMax.
            EnsureState(chart.r75d048a552034718bb935c2ef724f09d);

            // Closes the chart element opened at the top of this method.
            context.BothWays();
        }

        private void EndBreakLease(TXlsxChartTitle title)
        {
            // An axis or chart with no title object writes no title element at all.
            if (title == null) return;
            context.Test1747("title");

            // Inside a title the tx element comes before layout, overlay, the shape properties and
            // the text properties.
            TestTrueFalse(title.a72c736e7a3d349ffabcf4ea78ecf73f0);
            // Passing false here lets StartManually write the layout element with a comment.
            ParseGitConfig(title.s16ee1558521d4d009dee4328f12d89ac, false);
            // overlay is left out when it has no value, so a title read without one is written
            // back without one.
            ResolveTypeOf("overlay", title.zb01875d5013b48de86d3eeb98643be09);
            PostPre(title.ocab6b4a91b5b4916814c60df3e9a3193);
            FindAndRemove(title.x61ed9287f33c490bbdf913922fc0dbce);
            // The title's extensions are written last inside title, after txPr.
            EnsureState(title.te07b9e4cdf4246feb07d3b088b801b13);

            context.BothWays();
        }

        private void TestTrueFalse(MethodGetter tx)
        {
            // A null tx writes no tx element.
            if (tx == null) return;
            context.Test1747("tx");

            // The string reference is written first. CustomEvent skips it when it is null.
            CustomEvent(tx.lee38a17ebde742f592749c3eb898003b);
            // The rich text is handed to _writer whether or not it is null; what it writes for
            // null is decided there.
            ParseTens(tx.p97d84720a3104c498f80dac85f84fab7);

            context.BothWays();
        }

        /// <summary>
        /// The string cache is built before strRef is opened, and it is built without keeping the
        /// path (false).
        /// </summary>
        private void CustomEvent(FileActions value)
        {
            if (value == null) return;
            // A null value writes nothing at all, so no empty strRef element is produced.
            var cache = TestMapString(value.i4b374617dd714d5a92368b5fb777c1da, false);
            // The cache is resolved before strRef is opened, so an exception while resolving
            // leaves no strRef element half open.
            GetEpoch(value, cache);
        }


        /// <summary>
        /// Writes a strRef element: the formula first, then the cached strings, then any extra tag
        /// data.
        /// </summary>
        private void GetEpoch(FileActions value, TChartRefCache cache)
        {
            // strRef holds the formula, then the cache, then the tag data.
            context.Test1747("strRef");

            TrySetValue1(value.i4b374617dd714d5a92368b5fb777c1da);
            // Passing false for both flags means no formatCode element, values written as
            // formatted text, and a single level with no lvl wrapper.
            TryRaven("strCache", cache, false, false);
            // Extensions of the reference go inside strRef, after strCache.
            EnsureState(value.t90b924b828924844a754c118d9685d62);

            context.BothWays();
        }

        private void TrySetValue1(TXlsxChartRefFormula v)
        {
            // The "c" prefix and the chart namespace are fixed here. ProcessApiFile calls
            // SortBundles directly to write the same f element under c15.
            SortBundles(v, "c", context.QueryClause.Reserved);
        }

        /// <summary>
        /// Writes the formula in an f element. When overrides is null the formula text is "" and
        /// not null, so MockIBots still runs and writes an empty body.
        /// </summary>
        private void SortBundles(TXlsxChartRefFormula overrides, string prefix, string reserved)
        {
            // The formula is rendered from its parsed tokens against the workbook context reached
            // through _minMax.
            string fNum = overrides == null? "" : TFormulaToText.SimplePInvoke(overrides.ie19c52f433bd4bb1a5cce6df5b68fbea, 0, 0, _minMax.y571d259da0f44203b38f085ab6a43cc4.FindContact, _minMax.y571d259da0f44203b38f085ab6a43cc4.FindContact.s82edcb2bb3fe4a6496ab85f4dbdf0877, true, true, FermionTerm.EntryPoint);
            // Bootstrap takes the prefix and namespace explicitly, so the same code can write c:f
            // or c15:f.
            context.Bootstrap("f", prefix, false, reserved);
            // This check only skips the body when SimplePInvoke itself returns null.
            if (fNum != null)
                context.MockIBots(fNum);
            // The f element is closed even when its body is empty.
            context.BothWays();
        }

        /// <summary>
        /// For numeric caches (excelFormat true) the value is turned into a double and printed with
        /// the invariant culture, so the decimal separator does not depend on the machine's locale.
        /// For other caches the value is formatted with its number format, and error values are
        /// written as their error strings.
        /// </summary>
        private string ParseRuntime(object value, string format, bool date1904, bool excelFormat)
        {
            // excelFormat is set for numCache and cleared for strCache and multiLvlStrCache,
            // through the addGeneralFormats flag of GetSizeInBytes.
            if (excelFormat)
            {
                double dValue;
                // The return value of the conversion is not checked; dValue is written whatever it
                // holds afterwards. The workbook's 1904 option is passed along to the conversion.
                FlexCel.Core.TParsedToken.TryHandleChar(value, out dValue, date1904);
                // For example, 1234.5 is written as "1234.5" even on a machine whose locale uses a
                // comma as the decimal separator.
                return Convert.ToString(dValue, System.Globalization.CultureInfo.InvariantCulture);
            }

            // Error values are checked before formatting, so an error cell in a string cache comes
            // out as its error text.
            if (value is TFlxFormulaErrorValue)
                return TFormulaMessages.ErrString((TFlxFormulaErrorValue)value);

            // The color that formatting can return through ref is not used; only the text is kept.
            TUIColor col = TUIColor.Empty;
            // The formatted result is cast to string, so the cache text follows the cell's number
            // format.
            return (string)TFlxNumberFormat.NewLines1(value, format, ref col, xls, default(Disable), false, true);
        }

        /// <summary>
        /// A point array that is not null but has zero length still writes ptCount 0. A null point
        /// array skips both ptCount and the points.
        /// </summary>
        private void AutoMap(string tagName, SquaresBrush data)
        {
            // A null literal writes no element at all.
            if (data == null) return;
            context.Test1747(tagName);

            // When the point array is null, only the tag data is written inside the element, with
            // no ptCount.
            if (data.yc149c939d79a4197b81cf72d5ddf7a43 != null)
            {
                // ptCount is the length of the array. Null entries are skipped later, so the
                // number of pt elements written can be lower than this count.
                DrawHandler("ptCount", data.yc149c939d79a4197b81cf72d5ddf7a43.Length);
                // Points are written in array order, and each one carries its own idx.
                for (int i = 0; i < data.yc149c939d79a4197b81cf72d5ddf7a43.Length; i ++)
                    BeginRead("pt", data.yc149c939d79a4197b81cf72d5ddf7a43[i]);
            }

            // Tag data comes after the points, as the last child of the literal.
            EnsureState(data.o0f5bd166c8ee48a8a3b2bcf1025beb33);
            context.BothWays();
        }

        /// <summary>
        /// Writes one point as an idx attribute and a v child element.
        /// </summary>
        private void BeginRead(string tag, TXlsxStringCachePoint data)
        {
            // Null entries are skipped here, which is why the pt count written can exceed the
            // number of pt elements.
            if (data == null) return;
            context.Test1747(tag);

            // The index is written as an attribute, not as a child element.
            context.CreateForm("idx", data.t0cc9cecfbc0d4ed28a049dbc762f6001);
            // The value is written as a child element with text content.
            context.RemoveFor("v", data.c1a0415904c2f458087b748c7568a0a4d);

            context.BothWays();
        }

        /// <summary>
        /// Writes a numLit element: formatCode, then ptCount, then the points.
        /// </summary>
        private void TestEndObject(string tag, CancelStrings data)
        {
            // A null literal writes no numLit element.
            if (data == null) return;
            context.Test1747(tag);

            // formatCode is written before ptCount and the points, as the first child of numLit.
            context.RemoveFor("formatCode", data.e7e26051ee2b8473082b69172f007cc70);

            // With a null point array neither ptCount nor points are written, but formatCode and
            // the tag data still are.
            if (data.vfbb1ebbdac2e42f0a64a634372cbd3d7 != null)
            {
                DrawHandler("ptCount", data.vfbb1ebbdac2e42f0a64a634372cbd3d7.Length);
                for (int i = 0; i < data.vfbb1ebbdac2e42f0a64a634372cbd3d7.Length; i++)
                    GetLines5("pt", data.vfbb1ebbdac2e42f0a64a634372cbd3d7[i]);
            }

            // Tag data comes after the points.
            EnsureState(data.e18b2519cfef94f539bd14c03af426183);

            context.BothWays();
        }

        private void GetLines5(string tag, GivenCodeThen data)
        {
            // Null points are skipped, leaving a gap in the idx sequence.
            if (data == null) return;
            context.Test1747(tag);

            // Each point carries its index as an attribute and its own formatCode attribute.
            context.CreateForm("idx", data.m6e786664f4854896befe0a80d6c48dfc);
            context.LoadBindings("formatCode", data.n82455829b5e14bceb47d1b9b973a4d46);
            // A cell value that is not a double is cast to an error value. Any other type makes
            // the cast throw.
            if (data.z99341dc423f24bb89b71bce511b523dd is double)
                context.ConvertToShort("v", (double)data.z99341dc423f24bb89b71bce511b523dd);
            else  //it is an error
                context.RemoveFor("v", TFormulaMessages.ErrString((TFlxFormulaErrorValue)data.z99341dc423f24bb89b71bce511b523dd));
            context.BothWays();
        }

        /// <summary>
        /// The cached values and their per-cell formats are both filled through ref out of the
        /// formula. isRtl starts as true and what it ends up as is never read.
        /// </summary>
        private TChartRefCache TestMapString(TXlsxChartRefFormula v, bool keepPath)
        {
            bool isRtl = true;

            // The cache holds two arrays: the cached values and the per-cell formats that
            // GetSizeInBytes later reads in row-major order.
            TChartRefCache cache = new TChartRefCache();
            // keepPath is true only when ToObject builds a category cache; CustomEvent,
            // RequestAsync and ProcessApiFile pass false.
            cache.s22a06bbc3c6d4ee980dd6507848d594c = TChartLinkRecord.AddDefaultItem(v.ie19c52f433bd4bb1a5cce6df5b68fbea, _minMax.y571d259da0f44203b38f085ab6a43cc4.FindContact.s82edcb2bb3fe4a6496ab85f4dbdf0877.Xls, _minMax.ne46131f7efe14852b44f0b8225fa7396, true, ref cache.r1e14109622c643118cdd1598a64c24ac, keepPath, ref isRtl, true, out _, keepPath, "");
            return cache;
        }

        private void TryRaven(string tag, TChartRefCache c, bool keepPath, bool multiLvl)
        {
            // keepPath becomes addGeneralFormats. Only GetAccountById passes true, so numCache is
            // the only cache that gets a formatCode element and invariant-culture numbers.
            GetSizeInBytes(tag, "c", context.QueryClause.Reserved, c, keepPath, multiLvl);
        }

        /// <summary>
        /// A cache whose value array is null writes no element at all, so an unresolved reference
        /// produces no empty cache.
        /// </summary>
        private void GetSizeInBytes(string name, string prefix, string reserved, TChartRefCache data, bool addGeneralFormats, bool multiLvl)
        {
            // This check comes before anything is opened, so no element is left half written.
            if (data.s22a06bbc3c6d4ee980dd6507848d594c == null) return;
            // The cache element takes its prefix and namespace explicitly, which lets
            // ProcessApiFile write a c15 cache with the same code.
            context.Bootstrap(name, prefix, false, reserved);
            // formatCode is only written when addGeneralFormats is set and at least one format
            // exists. The first cell's format is used, and an empty format is written as
            // "General".
            if (addGeneralFormats && data.r1e14109622c643118cdd1598a64c24ac != null && data.r1e14109622c643118cdd1598a64c24ac.Length > 0)
            {
                context.Bootstrap("formatCode", "c", false, context.QueryClause.Reserved);
                // For example, formats of "" and "0.00" give "General", because only the first
                // entry is looked at.
                string format = string.IsNullOrEmpty(data.r1e14109622c643118cdd1598a64c24ac[0])? "General": data.r1e14109622c643118cdd1598a64c24ac[0];
                context.MockIBots(format);
                context.BothWays();
            }

            // A one-dimensional array is treated as a single row. A two-dimensional array gives
            // rows from dimension 0 and columns from dimension 1. Any other value leaves cols at
            // 0, which writes ptCount 0 and no points.
            int cols = 0;
            // rows starts at 1 so that a one-dimensional array still runs the row loop once.
            int rows = 1;
            
            // A two-dimensional array does not match object[], so at most one of ar1 and ar2 is
            // set.
            object[] ar1 = data.s22a06bbc3c6d4ee980dd6507848d594c as object[];
            if (ar1 != null)
                cols = ar1.Length;

            object[,] ar2 = data.s22a06bbc3c6d4ee980dd6507848d594c as object[,];
            if (ar2 != null)
            {
                // For a range of 2 rows by 3 columns, cols becomes 3 and rows becomes 2.
                cols = ar2.GetLength(1);
                rows = ar2.GetLength(0);
            }

            // ptCount is written before any lvl or pt element.
            context.Bootstrap("ptCount", "c", false, context.QueryClause.Reserved);
            // ptCount counts the columns only. With several levels, every level repeats the same
            // idx range from 0 to cols - 1.
            context.LoadBindings("val", cols.ToString(System.Globalization.CultureInfo.InvariantCulture));
            context.BothWays();

            // Rows are written from last to first. With multiLvl set, each row becomes one lvl
            // element, so the last row of the range comes out as the first level.
            for (int row = rows -1; row >= 0; row--)
            {
                // Each lvl element is opened here and closed after its row's points, so both ends
                // must keep the same multiLvl check.
                if (multiLvl)
                    context.Test1747("lvl");

                for (int col = 0; col < cols; col++)
                {
                    // The format starts empty for each cell and stays empty when the format array
                    // is null.
                    string valueFormat = "";
                    object item = null;

                    if (ar1 != null)
                        item = ar1[col];

                    // For a two-dimensional array the row index picks the level; for a
                    // one-dimensional array the row is 0 and ar1 is read.
                    if (ar2 != null)
                        item = ar2[row, col];

                    if (data.r1e14109622c643118cdd1598a64c24ac != null)
                    {
                        // Formats are stored in row-major order. For example, with 3 columns the
                        // cell at row 1, column 2 takes format 5. A position past the end of the
                        // format array leaves the format empty.
                        int pos = col +row*cols;
                        // For example, with 3 columns and 5 formats, the cell at row 1, column 2
                        // gives position 5, so its format stays empty.
                        if (pos < data.r1e14109622c643118cdd1598a64c24ac.Length)
                            valueFormat = data.r1e14109622c643118cdd1598a64c24ac[pos];
                    }
                    
                    // A null cell writes no pt element, and its idx is skipped.
                    if (item != null)
                    {
                        // idx uses the column only, so each level of a multi-level cache counts
                        // from 0 again.
                        context.Bootstrap("pt", "c", false, context.QueryClause.Reserved);
                        context.WhatIWantToDo("idx", col);
                        context.Bootstrap("v", "c", false, context.QueryClause.Reserved);

                        // The workbook's 1904 option and the addGeneralFormats flag decide between
                        // invariant numeric text and formatted display text.
                        context.MockIBots(ParseRuntime(item, valueFormat, _minMax.y571d259da0f44203b38f085ab6a43cc4.FindContact.s82edcb2bb3fe4a6496ab85f4dbdf0877.Xls.OptionsDates1904, addGeneralFormats));                        
                        context.BothWays();
                        // The first close ends v and the second ends pt.
                        context.BothWays();
                    }
                }
                // Closes the lvl element opened for this row.
                if (multiLvl)
                    context.BothWays();
            }

            // Closes the cache element opened at the top of this method.
            context.BothWays();
        }

        private void GetCtorArgs(TXlsxChartRefFormula v)
        {
        }

        private void ParseTens(TShapeTextBody content)
        {
            // The text body is written as a rich element, and it is written even when content is
            // null.
            _writer.AsSerialized("rich", content, true);
        }
        
        /// <summary>
        /// Layout elements take the current default prefix. The target value passed here means x,
        /// y, w and h are all allowed.
        /// </summary>
        private void ParseGitConfig(Redirectable data, bool childOverrides)
        {
            // The current default prefix is "c" for the whole chart walk, so layout elements here
            // come out as c:layout.
            StartManually(data, childOverrides, context.Distribution, TManualLayoutParts.ge1eb18839b48488ba84cad002d488f4a);            
        }

        /// <summary>
        /// A null layout still writes an empty layout element. isMidpoint switches off the comment
        /// that is otherwise added to the element.
        /// </summary>
        private void StartManually(Redirectable layout, bool isMidpoint, string prefix, TManualLayoutParts layoutTarget)
        {
            // The layout element is opened before the null check, which is why a null layout still
            // writes an empty element.
            context.CachedValues("layout", prefix, addComment : !isMidpoint);

            if (layout != null)
            {
                // The layout target is passed on, so the same manual layout can be written in full
                // or in part depending on the caller.
                EmitArrayNew(layout.u5707b77d4f0a48ef97cfe3c1ca223be7, layoutTarget);
                // Tag data is written inside layout after manualLayout.
                EnsureState(layout.yd72feb4e3af14686b3822d1d4f50b82b);
            }
            
            context.BothWays();
        }

        /// <summary>
        /// The layout target controls which fields are written. One target value drops
        /// layoutTarget, xMode, yMode, x and y; another drops wMode, hMode, w and h. The mode
        /// elements come before the coordinates, as the schema order requires.
        /// </summary>
        private void EmitArrayNew(TXlsxManualLayout data, TManualLayoutParts layoutTarget)
        {
            // With no manual layout the layout element stays empty.
            if (data == null) return;
            context.Test1747("manualLayout");

            // ParseGitConfig passes a target that matches neither check, so it writes all eight
            // fields. VisitChoice passes the target that keeps layoutTarget, xMode, yMode, x and
            // y, and FindTool passes the one that keeps wMode, hMode, w and h.
            if (layoutTarget != TManualLayoutParts.p4df941bad9414485a1db493fc5bfce2b)
            {
                Discover(data.c92a17def8fdc4e91a16bf95203f3c3de);
                RemapToken("xMode", data.na42011cad2294b90a3dfae85e9f353ac);
                RemapToken("yMode", data.g339458c4c379438aacdbb6eb03c0c81f);
            }

            // All mode elements are written before any coordinate, which is why the checks are
            // split into two pairs.
            if (layoutTarget != TManualLayoutParts.c8b19b44b9e264f45929e350fea09a36b)
            {
                RemapToken("wMode", data.i5dc73a06789c48899eff18aa72c58d54);
                RemapToken("hMode", data.l8c8295c7ac0c4d0786a787ebbd7a306c);
            }

            if (layoutTarget != TManualLayoutParts.p4df941bad9414485a1db493fc5bfce2b)
            {
                // Each coordinate is skipped on its own when it has no value, so a layout can hold
                // only some of them.
                ToGraph("x", data.eeb44327c9dfb4e5aa2ccc45c78c2f428);
                ToGraph("y", data.hafafb960fb69434d90f0e70a24d84e79);
            }

            if (layoutTarget != TManualLayoutParts.c8b19b44b9e264f45929e350fea09a36b)
            {
                ToGraph("w", data.db2a0d20165174039ab8b4f129252b7c2);
                ToGraph("h", data.g79118f30a76b46709732f12ef01f694b);
            }

            // Tag data is the last child of manualLayout.
            EnsureState(data.ea148aa41febb4216aacad20b03c5c947);
            context.BothWays();
        }

        /// <summary>
        /// Only "inner" is ever written. A null or Empty value leaves the element out.
        /// </summary>
        private void Discover(TXlsxLayoutTarget? x)
        {
            if (x == null || (int)x == (int)TXlsxLayoutTarget.Empty) return;
            // layoutTarget is opened through FindNextTool with no comment.
            context.FindNextTool("layoutTarget", addComment : false);
            context.LoadBindings("val", "inner");
            context.BothWays();
        }

        /// <summary>
        /// Every mode that is neither null nor Empty is written as "edge", whatever its actual
        /// value.
        /// </summary>
        private void RemapToken(string tag, TXlsxLayoutMode? x)
        {
            if (x == null || (int)x == (int)TXlsxLayoutMode.Empty) return;
            // The tag passed in names the mode element, so one method writes xMode, yMode, wMode
            // and hMode.
            context.FindNextTool(tag, addComment : false);
            context.LoadBindings("val", "edge");
            context.BothWays();
        }

        /// <summary>
        /// A null list or an empty list writes no pivotFmts element.
        /// </summary>
        private void OnInlineInt64(TXlsxPivotFormats data)
        {
            // The list inside data is read without a null check, so it must not be null when data
            // is not.
            if (data == null || data.u06ecba5bc0e84805a9702463fc751994.Count == 0)
                return;

            context.Test1747("pivotFmts");
            // The formats are written in list order, and null entries are skipped by ZipCompare.
            for (int i = 0; i < data.u06ecba5bc0e84805a9702463fc751994.Count; i ++)
                ZipCompare(data.u06ecba5bc0e84805a9702463fc751994[i]);
            context.BothWays();
        }

        private void ZipCompare(RemoveAssembly data)
        {
            if (data == null) return;

            context.Test1747("pivotFmt");
            // idx comes first, followed by spPr, txPr, marker, dLbl and tag data.
            DrawHandler("idx", data.ze48a7d881caa495d9faca003fd32aefb);
            PostPre(data.kdca9e708f21f4b76a88c48df06f895de);
            FindAndRemove(data.zefc794fb30b74041a98580ef6fe452e6);
            GetKeyForItem(data.z190c4e8219144bb9a32ef41ae3b96576);
            WriteValues(data.n5117158596964163918e505277ecfde4);
            EnsureState(data.wbe0c26c3e9c24d0ea0df1128935960ed);

            context.BothWays();
        }

        /// <summary>
        /// The marker size is only written when the symbol is not None.
        /// </summary>
        private void GetKeyForItem(DeviceRequest data)
        {
            // A null marker writes no marker element.
            if (data == null) return;
            context.Test1747("marker");

            // The symbol element is written for every marker, before the size.
            SetToolTip(data.o7bb6795c350c4ab6a4247bbc28a4ac6b, data.e5166e38d25e549838ca98b7c97f34af5);
            
            if (data.e5166e38d25e549838ca98b7c97f34af5 != TChartMarkerType.None)
                ReturnWorkItem(data.id92ce64881cd4190a34672532d6cb762);

            // Shape properties come after symbol and size.
            PostPre(data.u89265877e1ee4c089b6beaaffd5c9aa6);
            EnsureState(data.r0527243c760240c3bf0e51ea2d1b059d);

            context.BothWays();
        }

        private void SetToolTip(bool auto, TChartMarkerType symbol)
        {
            context.Test1747("symbol");
            // The auto flag and the symbol are combined into one text value.
            context.LoadBindings("val", GetFirstLine(auto, symbol));
            context.BothWays();
        }

        /// <summary>
        /// When auto is set, "auto" is written whatever the symbol is. Symbols with no entry in
        /// this switch are written as "none".
        /// </summary>
        private string GetFirstLine(bool auto, TChartMarkerType symbol)
        {
            if (auto) return "auto";
            switch (symbol)
            {
                case TChartMarkerType.None: return "none";
                case TChartMarkerType.Square: return "square";
                case TChartMarkerType.Diamond: return "diamond";
                case TChartMarkerType.Triangle: return "triangle";
                case TChartMarkerType.X: return "x";
                case TChartMarkerType.Star: return "star";
                // These two enum members are written as dot and dash.
                case TChartMarkerType.DowJones: return "dot";
                case TChartMarkerType.StandardDeviation: return "dash";
                case TChartMarkerType.Circle: return "circle";
                case TChartMarkerType.Plus: return "plus";
                // An Image marker is written as picture.
                case TChartMarkerType.Image: return "picture";
                default: return "none";
            }
        }

        private void ReturnWorkItem(int size)
        {
            // size is opened before the value is clamped, so the element is written whatever the
            // value.
            context.Test1747("size");

            // The size is clamped to the range 2 to 72. For example, 0 becomes 2 and 100 becomes
            // 72.
            int nSize = size < 2 ? 2 : size > 72 ? 72 : size;
            context.WhatIWantToDo("val", nSize);

            context.BothWays();
        }

        private void WriteValues(MongoOp data)
        {
            if (data == null) return;
            
            context.Test1747("dLbl");
            // The idx is written before either branch, so a deleted label still carries its index.
            DrawHandler("idx", data.kf49c871e89084f7d9f480cf6f52dbbea);

            // When this flag is set, the label is written as delete with a value of 1.
            if (data.p2b340078ae79455aba14fad666818627)
            {
                ResolveForIL("delete", true);
            }
            else
            {
                // The label content and the tag data of the label list are passed together. The
                // tag data is written inside the extension block if one is opened.
                VisitChoice(data.m5bcffdaa314549bda8b1f810a0b2768c, data.qe87d5bd50b7c4c7096411bf0cea44fd3);
            }

            context.BothWays();
        }

        /// <summary>
        /// The label's own elements are written first. The c15 extension block is only opened when
        /// there is something to put in it: a range flag, the xForSave value, a manual layout, or
        /// tag data.
        /// </summary>
        private void VisitChoice(SearchScope data, TKeptXmlElementList dLblsTag)
        {

            // The layout is written with a comment and with the target that drops w and h. Since
            // StartManually opens the element before its null check, every label that is not
            // deleted gets a layout element.
            StartManually(data.g4f74d63563c54347b6ae86e675c21e04, false, context.Distribution, TManualLayoutParts.c8b19b44b9e264f45929e350fea09a36b);
            // tx comes after layout and before the number format and show flags.
            TestTrueFalse(data.zbde464f82e424fe5888b5e722cc01c4a);
            // false here means only the show flags that have values are written.
            ArrayOrder(data.m1c806a577fe44424955005e960154d25, false);

            // The label's content is read without a null check, so it must not be null. Any one of
            // the four conditions opens the whole c15 block.
            if (data.m1c806a577fe44424955005e960154d25.xe3785d226be44918822bd49858f064f5.HasValue || data.e96c241a548be4c61a50fdc30e67b3698.HasValue || (data.g4f74d63563c54347b6ae86e675c21e04 != null && data.g4f74d63563c54347b6ae86e675c21e04.ToBool()) || (dLblsTag != null && dLblsTag.ib98cb857b4a14d809816e9a8ad575ee7 > 0))
            {
                // Opens extLst and ext and declares the c15 namespace; both stay open until the
                // closes below.
                IsUnfixed();
                // xForSave is written under c15 only when it has a value.
                LogicalOrTest("xForSave", "c15",  data.e96c241a548be4c61a50fdc30e67b3698);
                // Writes the c15 shape properties and the range flag.
                GetPayLoad(data.m1c806a577fe44424955005e960154d25);
                // The c15 layout holds only w and h.
                FindTool(data);
                // This close ends ext. After the tag data, the next close ends extLst.
                context.BothWays();

                // The tag data is written between the ext close and the extLst close, so it sits
                // inside extLst after the c15 ext.
                EnsureState(dLblsTag);
                context.BothWays();
            };
        }

        /// <summary>
        /// Only the width and height are copied into a new layout. The target passed here drops the
        /// x, y and mode elements, so the c15 layout holds only w and h.
        /// </summary>
        private void FindTool(SearchScope data)
        {
            // ToBool decides whether the layout holds anything worth copying; when it returns
            // false no c15 layout is written.
            if (data.g4f74d63563c54347b6ae86e675c21e04 != null && data.g4f74d63563c54347b6ae86e675c21e04.ToBool())
            {
                var tempLayout = new Redirectable();
                tempLayout.u5707b77d4f0a48ef97cfe3c1ca223be7 = new TXlsxManualLayout();
                // The width is copied into the new layout; the x, y and mode fields of the new
                // layout stay unset.
                tempLayout.u5707b77d4f0a48ef97cfe3c1ca223be7.db2a0d20165174039ab8b4f129252b7c2 = data.g4f74d63563c54347b6ae86e675c21e04.u5707b77d4f0a48ef97cfe3c1ca223be7.db2a0d20165174039ab8b4f129252b7c2; 
                tempLayout.u5707b77d4f0a48ef97cfe3c1ca223be7.g79118f30a76b46709732f12ef01f694b = data.g4f74d63563c54347b6ae86e675c21e04.u5707b77d4f0a48ef97cfe3c1ca223be7.g79118f30a76b46709732f12ef01f694b;
                // The explicit "c15" prefix overrides the default prefix for this layout element.
                StartManually(tempLayout, false, "c15", TManualLayoutParts.p4df941bad9414485a1db493fc5bfce2b);
            }
        }

        /// <summary>
        /// In dLbl mode every show flag is written, and a flag with no value is written as false.
        /// Otherwise only the flags that have values are written.
        /// </summary>
        private void ArrayOrder(BsonDouble label, bool dLbl)
        {
            // The number format is read without a null check, so it must be set on every label
            // passed in.
            IsRLine(label.cd872f68915c6464cb9f779a38a830c6c);
            // Shape and text properties come before the position and the show flags.
            PostPre(label.bc8f40d7063194f0e81870600b136a2e6);
            FindAndRemove(label.q9393ecb1b78e4ffe8e256fbd3bce82bf);
            // The position is skipped for its default enum value.
            ExecuteCommand(label.bf67c809bb21a41d29ec63204fe8f8b7e);

            if (dLbl)
            {
                // GetValueOrDefault turns a missing flag into false, so it comes out as val 0.
                ResolveForIL("showLegendKey", label.le2e575d35d8b4782b7c82b70806f3059.GetValueOrDefault());
                ResolveForIL("showVal", label.e24540c43b4ff42029dc82d56ab0b5d02.GetValueOrDefault());
                ResolveForIL("showCatName", label.a82a0f65f6cee49ac8ff85e8254763db7.GetValueOrDefault());
                ResolveForIL("showSerName", label.be1183c5c6fdb4af0b8a47dcc4f5fdabb.GetValueOrDefault());
                ResolveForIL("showPercent", label.m2d6e0d14e1604dbbad20fe3b93394dd1.GetValueOrDefault());
                ResolveForIL("showBubbleSize", label.v9814f6d205e44038b934918049f40b42.GetValueOrDefault());
            }
            else
            {
                ResolveTypeOf("showLegendKey", label.le2e575d35d8b4782b7c82b70806f3059);
                ResolveTypeOf("showVal", label.e24540c43b4ff42029dc82d56ab0b5d02);
                ResolveTypeOf("showCatName", label.a82a0f65f6cee49ac8ff85e8254763db7);
                ResolveTypeOf("showSerName", label.be1183c5c6fdb4af0b8a47dcc4f5fdabb);
                ResolveTypeOf("showPercent", label.m2d6e0d14e1604dbbad20fe3b93394dd1);
                ResolveTypeOf("showBubbleSize", label.v9814f6d205e44038b934918049f40b42);
            }

            // An empty separator is left out, the same as a null one.
            if (!string.IsNullOrEmpty(label.d8bbdcb107d25454d88b2fb48f2cc9f1d))
                context.RemoveFor("separator", label.d8bbdcb107d25454d88b2fb48f2cc9f1d);
        }

        /// <summary>
        /// Writes the c15 shape properties of the label, then the showDataLabelsRange flag when it
        /// has a value.
        /// </summary>
        private void GetPayLoad(BsonDouble label)
        {
            // The c15 shape properties go through FocusNode instead of the main shape-properties
            // path used by PostPre.
            TestBadDivides(label.bc8f40d7063194f0e81870600b136a2e6);
            // The range flag is written under c15 only when it has a value.
            LogicalOrTest("showDataLabelsRange", "c15", label.xe3785d226be44918822bd49858f064f5);
        }

        /// <summary>
        /// Nothing is written when the format code is empty and the format is not source-linked.
        /// </summary>
        private void IsRLine(SettingsModel data)
        {
            // For example, an empty code with source linking set still writes numFmt, while an
            // empty code without it writes nothing.
            if (string.IsNullOrEmpty(data.i23fcfe4c14214a209212d12e99f34f67) && !data.g44fb483570b345e892cb2a6d2f3a95e9) 
                return;
            
            context.Test1747("numFmt");
            
            // formatCode and sourceLinked are attributes on numFmt.
            context.LoadBindings("formatCode", data.i23fcfe4c14214a209212d12e99f34f67);
            context.ClassStart("sourceLinked", data.g44fb483570b345e892cb2a6d2f3a95e9);
            context.BothWays();
        }

        private void ExecuteCommand(TXlsxDataLabelPos dataLabelPos)
        {
            // The default position value writes no dLblPos element.
            if (dataLabelPos == TXlsxDataLabelPos.DotNetCreateLock) return;
            context.Test1747("dLblPos");

            // The position enum is turned into its text before it is written.
            context.LoadBindings("val", Uninstall(dataLabelPos));

            context.BothWays();
        }

        /// <summary>
        /// Positions with no entry in this switch fall back to "bestFit".
        /// </summary>
        private string Uninstall(TXlsxDataLabelPos data)
        {
            switch (data)
            {
                case TXlsxDataLabelPos.vba2bd1730acf46968115583ddc2f63c5: return "bestFit";
                case TXlsxDataLabelPos.hb87531dd65944d6d9799cd5c049731d1: return "b";
                case TXlsxDataLabelPos.cb2d9d05dc91c4b66b03674ebb8436efa: return "ctr";
                case TXlsxDataLabelPos.v39e074c842ad49ef82856d5dd9e87722: return "inBase";
                case TXlsxDataLabelPos.a5f540c3b1cd44a8d84d02d907f244693: return "inEnd";
                case TXlsxDataLabelPos.xf8a8cb744c8d49d0a9fb00dab024e1f0: return "l";
                case TXlsxDataLabelPos.k7077c73e19f74f349e57452de4834e4d: return "outEnd";
                case TXlsxDataLabelPos.u23c2edd582684e25abd32f3466814e1f: return "r";
                case TXlsxDataLabelPos.ned9c3c8b55174fb986f643fa5bafb27e: return "t";
                // Both the first case and the default give bestFit.
                default: return "bestFit";
            }
        }

        /// <summary>
        /// rAngAx is always 1, so rotX, rotY and rAngAx are always written. rotX is clamped to the
        /// range -90 to 90, and rotY to the range 0 to 360.
        /// </summary>
        private void ForMember(TwitterConfig data)
        {
            // A null view writes no view3D element.
            if (data == null) return;
            context.Test1747("view3D");
            // This local is fixed at 1, so the three guarded writes below run for every view. It
            // is separate from the view's own flag, which is the value written as rAngAx.
            int rAngAx = 1;

            // For example, a rotation of -100 is written as -90.
            if (rAngAx != 0)
                YahooFinance("rotX", data.o34cd9687836a4c9ea7c45ad0dfb65c0a, -90, 90);

            // A zero percentage leaves the element out. A value of 1.0 is written as 100.
            if (data.i4125eabbd2e24495a707893ce9ad3c62 != 0.0)
                ItemStar3("hPercent", data.i4125eabbd2e24495a707893ce9ad3c62);

            if (rAngAx != 0)
                YahooFinance("rotY", data.e3613dde9e3034895856897defe951f82, 0, 360);

            if (data.s787fa4bd09764fb2a74e5676815b49fe != 0.0)
                ItemStar3("depthPercent", data.s787fa4bd09764fb2a74e5676815b49fe);

            if (rAngAx != 0)
                ResolveForIL("rAngAx", data.kc091fe6868614bdf916266cefeb56222);

            // A perspective of 30 is left out. Other values are clamped to the range 0 to 240.
            if (data.ub407bdf19867466a969583237fadc364 != 30)
                YahooFinance("perspective", data.ub407bdf19867466a969583237fadc364, 0, 240);

            // Tag data is the last child of view3D.
            EnsureState(data.t006a0b7745fe4b63ba849abe4b3a81b1);

            context.BothWays();
        }

        private void CreateSeat(string tag, TXlsxChartWall data)
        {
            // A null wall writes no element for that tag.
            if (data == null) return;

            context.Test1747(tag);

            // thickness is written for every wall that is present, including a thickness of 0.
            DisplayModal("thickness", data.d12ffef3b854c43d1932ca4b1a94fec8c);
            // Shape properties come before pictureOptions, and both are skipped on their own when
            // null.
            PostPre(data.r79643c47aa964642881bbe86b6151ad6);
            FormatWith(data.o1a1d0f8038ec4cb8b6c872606f408b2d);
            // Tag data is the last child of the wall.
            EnsureState(data.v959222095d87497e838a4b595ec7c701);

            context.BothWays();
        }

        /// <summary>
        /// pictureStackUnit is only written for the stackScale format, and a negative unit is
        /// raised to 0.
        /// </summary>
        private void FormatWith(ReplayProxy data)
        {
            // A null value writes no pictureOptions element.
            if (data == null) return;

            context.Test1747("pictureOptions");
            
            // The three apply flags are written for every pictureOptions, as val 0 or 1.
            ResolveForIL("applyToFront", data.gca418bb502a94009b57a5d99b32c2741);
            ResolveForIL("applyToSides", data.m531f73d4f6554cc0a8510a3b7c8fd3b9);
            ResolveForIL("applyToEnd", data.i799ec034f48547c5bd3d4a750ea72d68);

            // pictureFormat is written before pictureStackUnit, and it is written for every
            // pictureOptions.
            UpdateCalendar(data.ke5fc2af2e02542f185c78ddc94039c03);
            if (data.ke5fc2af2e02542f185c78ddc94039c03 == TXlsxPictureFormat.d780f353459bb49c6a2b71f54bbe1c483)
            {
                // For example, -1.5 becomes 0 and 2.5 is written as 2.5.
                double u = data.s81f4bf84bb9c4241b1346d735f422d64 < 0.0 ? 0.0 : data.s81f4bf84bb9c4241b1346d735f422d64;
                DisplayModal("pictureStackUnit", u);
            }
            
            context.BothWays();
        }

        private void UpdateCalendar(TXlsxPictureFormat pictureFormat)
        {
            // This element is written unconditionally; the format is mapped to text first.
            context.Test1747("pictureFormat");

            context.LoadBindings("val", HasBodyData(pictureFormat));

            context.BothWays();
        }

        private string HasBodyData(TXlsxPictureFormat data)
        {
            switch (data)
            {
                case TXlsxPictureFormat.h7da0cc1783d14d17b810eaf36d1b7d52: return "stretch";
                case TXlsxPictureFormat.y96a783b321f94aaf8b21d8fd7b698802: return "stack";
                case TXlsxPictureFormat.d780f353459bb49c6a2b71f54bbe1c483: return "stackScale";
                // A format with no entry here is written as stretch.
                default: return "stretch";
            }
        }


        /// <summary>
        /// The series groups come before the axes, followed by the data table, then the shape
        /// properties, then any extra tag data.
        /// </summary>
        private void ParseCode(TPlotArea data)
        {
            // A null plot area writes no plotArea element.
            if (data == null) return;

            context.Test1747("plotArea");

            // true switches off the layout comment. The layout element is written even when Layout
            // is null.
            ParseGitConfig(data.Layout, true);

            // The group and axis lists are read without a null check, so both must be non-null.
            // Groups are written in list order.
            for (int i = 0; i < data.ChartGroups.Count; i++)
                IsInRole(data.ChartGroups[i]);
            
            // Axes are written after every group, in list order.
            for (int i = 0; i < data.Axes.Count; i++)
                TestCeil(data.Axes[i]);
            
            // The data table is skipped when null.
            AsAttachment(data.DataTable);
            PostPre(data.ShapeProperties);
            EnsureState(data.ExtraData);

            context.BothWays();
        }

        /// <summary>
        /// The series kind is chosen from the chart type and the runtime class together. A class
        /// that does not fit the type writes nothing for the Area, Bar, Line, Pie and Surface
        /// types. The Radar, Scatter, Stock and Bubble types cast directly and throw on a mismatch.
        /// </summary>
        private void IsInRole(TChartGroupBase serie)
        {
            // The chart type picks the branch, and then the runtime class picks the writer inside
            // it. A type with no case writes nothing.
            switch (serie.cb534de71ac91403b9cc496cffd5c6780)
            {
                case TChartType.Area:
                    // The 2D writer is tried first, and then the 3D one.
                    if (serie is LabelSym32) TestNotExists(serie as LabelSym32);
                    else if (serie is EntryAuto) SplitHelper(serie as EntryAuto);
                    break;
                case TChartType.Bar:
                    // The 2D bar writer is tried first, and then the 3D one.
                    if (serie is TXlsxBarChart) PerformCopy(serie as TXlsxBarChart);
                    else if (serie is ReaderContext) EqualsAny(serie as ReaderContext);
                    break;
                case TChartType.Line:
                    if (serie is ToolBoxPad) CachedVarName(serie as ToolBoxPad);
                    else if (serie is FubuFile) GetConstant(serie as FubuFile);
                    break;
                case TChartType.Pie:
                    // Pie, 3D pie, doughnut and pie-of-pie are checked in that order.
                    if (serie is Animal) ClearSkip(serie as Animal);
                    else if (serie is OcticonButton) OfEventType(serie as OcticonButton);
                    else if (serie is SigType) StartTotal(serie as SigType);
                    else if (serie is AnalysisMode) HandleInclude(serie as AnalysisMode);
                    break;
                case TChartType.Radar:
                    // Here the group is cast straight to one class, so a group of any other class
                    // throws.
                    VisitChildren((PowFixture)serie);
                    break;
                case TChartType.Scatter:
                    PassThruList((MethodFactory)serie);
                    break;
                case TChartType.Surface:
                    if (serie is NewTypeContext) RemoveLine(serie as NewTypeContext);
                    else if (serie is MemberExpr) Iterate(serie as MemberExpr);
                    break;
                case TChartType.Stock:
                    UnionWith((TXlsxStockChart)serie);
                    break;
                case TChartType.Bubble:
                    Construct((PintaCanvas)serie);
                    break;
            }
        }

        private void TestNotExists(LabelSym32 data)
        {
            if (data == null) return;
            // The area content comes first, then the axis ids, then the tag data.
            context.Test1747("areaChart");

            // The same content writer serves both the 2D and 3D area charts.
            GetNextValue(data);
            // Each axis id becomes its own axId element, and null or empty id arrays write none.
            TryPutRecord(data.AxisIds);
            EnsureState(data.Flags);

            context.BothWays();
        }

        private void GetNextValue(TXlsxAreaChartBase data)
        {
            // Area charts pass false for clustered, so the Standard mode writes "standard".
            AsSource(data.ge02ab49cb6494f8cb5c68e47a50a399c, false, false);
            ResolveForIL("varyColors", data.yd44000f76fd84e7d9d17dde400181d05);
            // Series come after varyColors and before the group's data labels.
            GetSetter(data.pa151dd8e23174952bf4360bcc124e841);
            // Group-level labels pass forceDelete false, so every show flag is written and missing
            // ones become false.
            Backpatch(data.q0a518714d42f4766ad0ca6a582889a7e, false, false);
            // dropLines is skipped when its properties are null.
            OrderMembers("dropLines", data.l672349c041f64eca8a7ddfa2116994e8);
        }

        /// <summary>
        /// clustered and stacksAndClusters only matter for Standard mode and for modes with no
        /// entry in the switch.
        /// </summary>
        private void AsSource(TStackedMode value, bool clustered, bool stacksAndClusters)
        {
            context.Test1747("grouping");
            // The mode and the two flags are combined into one text value.
            context.LoadBindings("val", IdsAreNamed(value, clustered, stacksAndClusters));
            context.BothWays();
        }

        private string IdsAreNamed(TStackedMode stack, bool clustered, bool stacksAndClusters)
        {
            switch (stack)
            {
                // For example, a standard 2D bar gives "clustered", while a 3D bar
                // (stacksAndClusters set) gives "standard".
                case TStackedMode.Standard: return (clustered && !stacksAndClusters)? "clustered" : "standard";
                // The stacked modes ignore both flags.
                case TStackedMode.Stacked: return "stacked";
                case TStackedMode.Stacked100: return "percentStacked";
                // For example, a mode with no case and clustered set gives clustered.
                default: return (clustered)? "clustered" : "standard"; 
            }
        }

        private void GetSetter(TXlsxChartSeriesList<LispReader> data)
        {
            if (data == null) return;

            // The count is checked before the loop, so an oversized group writes none of its
            // series.
            MatchMethod(data.ude42c04d1a3443f3b9ffcec8bfac1347);
            // The loop runs on the list's count field and reads items through the indexer.
            for (var i = 0; i < data.ude42c04d1a3443f3b9ffcec8bfac1347; i++)
            {
                NextQueueHash(data[i]);
            }
        }

        /// <summary>
        /// Throws when the series count is above Max_ChartSeries, before any series of the group
        /// has been written.
        /// </summary>
        private static void MatchMethod(int Length)
        {
            // A count equal to Max_ChartSeries is still allowed; only counts above it throw.
            if (Length > FlxConsts.Max_ChartSeries)
                XlsMessages.ThrowException(XlsErr.ErrTooManySeries, FlxConsts.Max_ChartSeries);
        }

        private void NextQueueHash(LispReader serie)
        {
            // Null series are skipped, leaving a gap in the written ser elements.
            if (serie == null) return;
            context.Test1747("ser");

            // idx, order, tx and spPr open every series.
            FindTable(serie);
            // Picture options of the series come after spPr.
            FormatWith(serie.i88a3c629536941fca18503da3be8baec);
            // Area data points pass false, so invertIfNegative is written only when it is set.
            AddMark(serie.c593d5fcafb24454a979fe47426519b14, false);
            // Series-level labels pass forceDelete true, so only the show flags that have values
            // are written.
            Backpatch(serie.yae77d55f57364da2872d6b4d48360b3f, true, false);
            ParseRule(serie.n95f01bb424e44a37a8c3773852ae5afa);
            BoxIfNeeded(serie.uc1491e8c2d3b4de4afb795469780a63b);
            // Categories go under cat and values under val.
            TestTimeToLive("cat", serie.cfeb7fb3c67ef485ca0d2c00ab2c92578);
            GetSemantics("val", serie.lc3996245170b4d14ac3fbb1dd53a6258);
            // The extension list is the last child of ser.
            ProcessApiFile(serie);
            context.BothWays();
        }

        /// <summary>
        /// extLst is written when there is a data label range, an inverted fill or extra tag data.
        /// When none of these is present, no empty extLst is written.
        /// </summary>
        private void ProcessApiFile(OpenIdButton serie)
        {
            // hasData needs both the range object and its inner formula to be non-null.
            bool hasData = serie.ye379f7d438bb4fe1a604255bae35b7b3 != null && serie.ye379f7d438bb4fe1a604255bae35b7b3.i4b374617dd714d5a92368b5fb777c1da != null;
            // The method returns early only when there is no range, no inverted fill and no tag
            // data. For example, a series with no range, shape properties with no inverted fill
            // and no tag data writes no extLst.
            if (!hasData && (serie.SpPr == null || serie.SpPr.InvertedFill == null))
            {
                if (serie.nee3b09733ce4416a8f600cdf710834de == null)
                    return;
            }

            // extLst is opened once and holds both possible ext elements.
            context.Test1747("extLst");

            if (serie.SpPr != null && serie.SpPr.InvertedFill != null) 
            { 
                // The inverted fill goes into its own ext element, written before the data label
                // range ext.
                context.Test1747("ext");
                // The fixed uri names which extension this ext holds.
                context.LoadBindings("uri", "{6F2FDCE9-48DA-4B69-8628-5D25D57E5C99}");
                // c14 is declared on the ext element itself, so it applies only inside this ext.
                context.CreateProperty("xmlns", "c14", null, "http://schemas.microsoft.com/office/drawing/2007/8/2/chart");

                // invertSolidFillFmt is opened with a comment and with its prefix given
                // explicitly.
                context.CachedValues("invertSolidFillFmt", "c14", addComment: true);
                
                var dist = context.Distribution;
                // The shape properties inside the c14 block use the "a" prefix. It is put back in
                // a finally block, so an exception cannot leave the context on "a".
                context.Distribution = "a";
                try
                {
                    // spPr uses the explicit c14 prefix; only the fill content inside it takes "a"
                    // from Distribution.
                    context.CachedValues("spPr", "c14", addComment : false);                    
                    TShapeFill fill = serie.SpPr.InvertedFill;
                    // The fill's style and its HasFill flag are passed separately to _writer.
                    _writer.OnInlineString(fill.FillStyle, fill.HasFill);
                }
                finally
                {
                    context.Distribution = dist;
                }
                    
                context.BothWays();
                context.BothWays();
                // These three closes end spPr, invertSolidFillFmt and the ext element, in that
                // order.
                context.BothWays();
            }

            if (hasData)
            {
                // A second ext element is opened for the data label range.
                context.Test1747("ext");
                context.LoadBindings("uri", "{02D57815-91ED-43cb-92C2-25804820EDAC}");
                context.CreateProperty("xmlns", "c15", null, "http://schemas.microsoft.com/office/drawing/2012/chart");

                // datalabelsRange is opened under c15 with a comment.
                context.CachedValues("datalabelsRange", "c15", addComment : true);
                // Here the formula is written before its cache is resolved. CustomEvent does the
                // opposite, resolving first and then opening strRef.
                SortBundles(serie.ye379f7d438bb4fe1a604255bae35b7b3.i4b374617dd714d5a92368b5fb777c1da, "c15", "http://schemas.microsoft.com/office/drawing/2012/chart");
                var cache = TestMapString(serie.ye379f7d438bb4fe1a604255bae35b7b3.i4b374617dd714d5a92368b5fb777c1da, false);
                // The range cache is written without formats (false), so no formatCode element
                // comes out.
                GetSizeInBytes("dlblRangeCache", "c15", "http://schemas.microsoft.com/office/drawing/2012/chart", cache, false, false);
                // Closes dlblRangeCache's parent datalabelsRange, and the next close ends the ext
                // element.
                context.BothWays();
                context.BothWays();
            }

            // Tag data is written inside extLst, after both ext elements.
            EnsureState(serie.nee3b09733ce4416a8f600cdf710834de);
            // Closes the extLst opened above.
            context.BothWays(); 
        }

        /// <summary>
        /// invertIfNegative controls how each data point writes the flag. True always writes it;
        /// false writes it only when it is set.
        /// </summary>
        private void AddMark(ULongLiteral data, bool invertIfNegative)
        {
            // A null holder, a null array or an empty array writes no dPt elements.
            if (data == null || data.b5d3a479ecb8a4f909b38680e031f2cf4 == null || data.b5d3a479ecb8a4f909b38680e031f2cf4.Length == 0) return;
            for (int i = 0; i < data.b5d3a479ecb8a4f909b38680e031f2cf4.Length; i++)
            {
                // Points are written in array order, and null entries are skipped by
                // GetOtherValue.
                GetOtherValue(data.b5d3a479ecb8a4f909b38680e031f2cf4[i], invertIfNegative);
            }
        }

        private void GetOtherValue(Examples data, bool invertIfNegativeByDefault)
        {
            if (data == null) return;

            context.Test1747("dPt");

            // idx is the first child of every dPt.
            DrawHandler("idx", data.x0af58cc5027c45a2b58188f92963f2d4);

            if (invertIfNegativeByDefault)
            {
                // This path writes invertIfNegative with val 0 or 1 even when it is false.
                ResolveForIL("invertIfNegative", data.qeb28db2c91bb445793df0c7134f0d3c8);
            }
            else
            {
                // This path writes an empty invertIfNegative element with no val attribute, and
                // only when the flag is set.
                TestOneBoolean("invertIfNegative", data.qeb28db2c91bb445793df0c7134f0d3c8);
            }

            // The marker is skipped when null.
            GetKeyForItem(data.f100c418c16294e68b17f95929a25a28a);
            // bubble3D is written for every data point as val 0 or 1.
            ResolveForIL("bubble3D", data.s8d00ea95d5dd48b788dc47bc4570ae32);

            // explosion is only written when it has a value. A value of 0 that is present is still
            // written.
            if (data.pd399440798de4003af21003df0d089d1.HasValue)
                DrawHandler("explosion", data.pd399440798de4003af21003df0d089d1.Value);

            // Shape properties and picture options come after explosion.
            PostPre(data.fd72c32ad5ff649e39e82675c214cdcfa);
            FormatWith(data.dca18a38712654e29901ca821ba33896e);

            // Tag data is the last child of dPt.
            EnsureState(data.w75b884ff3e1b4fea9bfe0ea8e85dc41c);
            context.BothWays();
        }


        private void ParseRule(TXlsxTrendline g)
        {
            // A null trendline writes no trendline element.
            if (g == null) return;
            context.Test1747("trendline");

            // An empty name is left out, the same as a null one.
            if (!string.IsNullOrEmpty(g.j69bb4704c6c344a788a78435279cb606))
                context.RemoveFor("name", g.j69bb4704c6c344a788a78435279cb606);

            // spPr comes before trendlineType.
            PostPre(g.w2a7770bb449b43d2850f60e633312884);
            // trendlineType is written for every trendline, and the type is also what gates order
            // and period below.
            SetRenderers(g.nae42663b6b394c0f99d20b9be014fd28);
            // order is only written for polynomial trendlines and is clamped to the range 2 to 6.
            // period is only written for moving averages, and anything below 2 becomes 2.
            if (g.nae42663b6b394c0f99d20b9be014fd28 == TXlsxTrendlineType.f28805cf760ee471093ab3b8ae8f89c1d)
                YahooFinance("order", g.w3ff108bb777348a58ee278d8c65e50ed, 2, 6);
            if (g.nae42663b6b394c0f99d20b9be014fd28 == TXlsxTrendlineType.nad7ae88ab0374a97861572032d78ff4a)
            {
                // For example, a period of 1 becomes 2, and 5 stays 5.
                long period = g.z2fdd5c7ca4c849cda844e6122ffd1375 < 2L ? 2L : g.z2fdd5c7ca4c849cda844e6122ffd1375;
                DrawHandler("period", period);
            }
            // Zero forward and backward values are left out. intercept is written whenever it has
            // a value, including 0.
            if (g.gbc19103be2914a18bc75e205f316ac88 != 0.0)
                DisplayModal("forward", g.gbc19103be2914a18bc75e205f316ac88);
            if (g.qa84efb7a05fa4c1a93b72078cfcadf10 != 0.0)
                DisplayModal("backward", g.qa84efb7a05fa4c1a93b72078cfcadf10);
            if (g.x3a67ac7165ec4f9aae86be4123b0aaa1.HasValue)
                DisplayModal("intercept", g.x3a67ac7165ec4f9aae86be4123b0aaa1.Value);
            // dispRSqr and dispEq are written for every trendline as val 0 or 1.
            ResolveForIL("dispRSqr", g.vd83ad9bde1e840d68cc25fc5003cffb5);
            ResolveForIL("dispEq", g.s8a4ff6fc1dae4cc1b0f2588b008f9f64);
            // The trendline label is skipped when null.
            GetMappings(g.fa92889342a1042518100fb1ef164ff04);
            // Tag data is the last child of trendline.
            EnsureState(g.u7742c43e87ef4617bdaa9cf2deb33db6);

            context.BothWays();
        }

        private void SetRenderers(TXlsxTrendlineType trendType)
        {
            context.Test1747("trendlineType");
            // The type enum is mapped to its text before it is written.
            context.LoadBindings("val", BuildCommit(trendType));
            context.BothWays();
        }

        private string BuildCommit(TXlsxTrendlineType data)
        {
            switch (data)
            {
                case TXlsxTrendlineType.i5677b97fb85b4a268d91a7bb763f46fd: return "exp";
                case TXlsxTrendlineType.qcfea85e3f32147fc90e5c5b331a10142: return "linear";
                case TXlsxTrendlineType.pf601ef5233e24c408c2385d2d301f7aa: return "log";
                case TXlsxTrendlineType.nad7ae88ab0374a97861572032d78ff4a: return "movingAvg";
                case TXlsxTrendlineType.f28805cf760ee471093ab3b8ae8f89c1d: return "poly";
                case TXlsxTrendlineType.idcaf15f952f4440aa159f57e28adce06: return "power";
                // A type with no case is written as linear.
                default: return "linear";
            }
        }

        private void GetMappings(BlueFoo label)
        {
            // A null label writes no trendlineLbl element.
            if (label == null) return;
            context.Test1747("trendlineLbl");

            // The layout is written with a comment, and it is written even when it is null.
            ParseGitConfig(label.l512e640b867543609aab62ad4abb87b8, false);
            TestTrueFalse(label.vd121b99d25814211b0ee0ee9c74e1dea);
            // The number format is read without a null check, so it must be set.
            IsRLine(label.s205815c0dea8441dae5faf22a127bd5c);

            PostPre(label.oada512df17a24dc385961b9bd6fec351);
            FindAndRemove(label.k4f246e83834343f19487077a6bdfb479);
            EnsureState(label.f43f9baf1dc4045029140fb76bb88f27f);
            // Closes trendlineLbl after its tag data.
            context.BothWays();
        }

        private void BoxIfNeeded(TXlsxErrorBars[] errorBars)
        {
            // A null array writes no errBars.
            if (errorBars == null) return;
            foreach (var errorBar in errorBars)
            {
                // Each entry writes its own errBars element, and null entries are skipped.
                GetLastLine3(errorBar);
            }
        }

        private void GetLastLine3(TXlsxErrorBars data)
        {
            if (data == null) return;
            context.Test1747("errBars");

            // errDir, errBarType and errValType are written for every error bar, even at their
            // default values.
            HasFlag(data.f6cf0a48c5b29445899e4cce6c64997c5);
            AtomPlus(data.ebc463c32c01d46849a89d8ffa6e62f90);
            FailureSupport(data.tcc97e6828a6c4f27bcf1c9309226c310);
            ResolveForIL("noEndCap", data.ide826054de954852b82ce2e33e4c231a);
            // plus and minus are skipped on their own when null.
            GetSemantics("plus", data.ne65ca3a19c704124aa7184abbc836b19);
            GetSemantics("minus", data.x06c5663d269545f0aa28eb784b8d6cc7);
            // val is written for every error bar, including a value of 0.
            DisplayModal("val", data.v2f725b0d20754cb3b3fdd73d9b79a4b0);
            PostPre(data.z10bcb9ca488f45abad0c9329dbc34226);
            EnsureState(data.ia2eda465dbfd4b5ebce8752a5e6d32e9);
            // Closes errBars after its tag data.
            context.BothWays();
        }

        private void HasFlag(TXlsxErrorBarDirection data)
        {
            context.Test1747("errDir");
            // An unknown direction is written as x.
            context.LoadBindings("val", GetJsonWrite(data));
            context.BothWays();
        }

        private string GetJsonWrite(TXlsxErrorBarDirection data)
        {
            switch (data)
            {
                case TXlsxErrorBarDirection.b8f5f2b0426a945a78c8f7758661ce064: return "x";
                case TXlsxErrorBarDirection.u0b7170a066774951a317db6837ae8c2b: return "y";
                default: return "x";
            }
        }

        private void AtomPlus(TXlsxErrorBarType data)
        {
            context.Test1747("errBarType");
            // An unknown type is written as both.
            context.LoadBindings("val", BundleSize(data));
            context.BothWays();
        }

        private string BundleSize(TXlsxErrorBarType data)
        {
            switch (data)
            {
                case TXlsxErrorBarType.v1af8144aebb84fd1babcdf84a9488649: return "both";
                case TXlsxErrorBarType.f6260410e9bc844789b9444c357ef6691: return "minus";
                case TXlsxErrorBarType.qd94c0f2cae824eb1926021437bacbdda: return "plus";
                default: return "both";
            }
        }

        private void FailureSupport(TXlsxErrorValueType data)
        {
            context.Test1747("errValType");
            // An unknown value type is written as fixedVal.
            context.LoadBindings("val", TestRound(data));
            context.BothWays();
        }

        private string TestRound(TXlsxErrorValueType data)
        {
            switch (data)
            {
                case TXlsxErrorValueType.o63a42e5835de4bdf982c361826802833: return "cust";
                case TXlsxErrorValueType.i7aa645272a874d68a028b3053919ee1b: return "fixedVal";
                case TXlsxErrorValueType.f6fffcf39b98d4612937ff1e7a8c5fdf2: return "percentage";
                case TXlsxErrorValueType.u2fbe5f477ae1424e957180dc78493eae: return "stdDev";
                case TXlsxErrorValueType.eb2392dc109914134876af8c297458bcc: return "stdErr";
                default: return "fixedVal";
            }
        }

        /// <summary>
        /// Category data comes in three kinds. Reference kinds go through ToObject, which picks a
        /// plain or multi-level reference. Literal kinds cast the inner object, and that cast
        /// throws if the object does not match the kind.
        /// </summary>
        private void TestTimeToLive(string tag, FindByCommand data)
        {
            // A null category writes no element for the tag.
            if (data == null) return;
            context.Test1747(tag);

            // The kind decides how the inner object is read.
            switch (data.k75de93b216374e19a60378776065cb4c)
            {
                case TXlsxCategoryDataKind.wb503cf0a4b194751be21cc548cc9bb5f:
                case TXlsxCategoryDataKind.zad67ad4a0144430084233923613e4ad0:
                case TXlsxCategoryDataKind.o383423224a4b48bf9645884e8c7b4480:
                    // The three reference kinds share one path, which picks the plain or the
                    // multi-level form from the cache's shape.
                    ToObject(data.ab4386d26421541469c36793c210fb47a);
                    break;
                case TXlsxCategoryDataKind.wf76c3b9f30ca4439ad095e4f10eb8df2:
                    // For the string literal kind, the string literal held by the inner object is
                    // written as strLit.
                    AutoMap("strLit", ((TXlsxStringRef)data.ab4386d26421541469c36793c210fb47a).q1739ba4c6da441dc90069093ead0eab7);
                    break;
                case TXlsxCategoryDataKind.s7702ca9f8ef642ccabbb6d8c3739dae6:
                    TestEndObject("numLit", ((TXlsxNumberRef)data.ab4386d26421541469c36793c210fb47a).aa5d056dca681436fa57a4de5f42958b2);
                    break;
            }

            // The tag is closed even when the kind matched none of the cases, which leaves the
            // element empty.
            context.BothWays();
        }

        /// <summary>
        /// A range with more than one row and more than one column becomes multiLvlStrRef. A single
        /// row or a single column is written as a plain number or string reference.
        /// </summary>
        private void ToObject(FileActions data)
        {
            if (data == null) return;
            // The cache is built with keepPath true before the shape is known, so the same cache
            // serves both branches.
            TChartRefCache cache = TestMapString(data.i4b374617dd714d5a92368b5fb777c1da, true);

            object[,] m2 = cache.s22a06bbc3c6d4ee980dd6507848d594c as object[,];
            // For example, a 2-row by 3-column range becomes multiLvlStrRef, while a 1-row by
            // 5-column range goes to ReadInt32.
            if (m2 != null && m2.GetLength(0) > 1 && m2.GetLength(1) > 1)
            {
                context.Test1747("multiLvlStrRef");

                TrySetValue1(data.i4b374617dd714d5a92368b5fb777c1da);
                // Multi-level caches pass false for formats, so no formatCode element appears, and
                // the values are written as text.
                TryRaven("multiLvlStrCache", cache, false, true);
                // Tag data comes after the cache, inside multiLvlStrRef.
                EnsureState(data.t90b924b828924844a754c118d9685d62);

                context.BothWays();
            }
            else
            {
                ReadInt32(data, cache, m2);
            }
        }

        private void ReadInt32(FileActions data, TChartRefCache cache, object[,] md2)
        {
            // The numeric check runs on the cells as they were first read, before the
            // two-dimensional cache is rebuilt. A two-dimensional cache is then rebuilt through
            // Unprocessed before it is written.
            bool valForInt = CreateTables(cache.s22a06bbc3c6d4ee980dd6507848d594c);
            if (md2 != null)
            {
                bool isRtl = true;
                // The rebuild takes the two-dimensional array and replaces both the values and the
                // formats in the cache.
                cache.s22a06bbc3c6d4ee980dd6507848d594c = TChartLinkRecord.Unprocessed(_minMax.y571d259da0f44203b38f085ab6a43cc4.FindContact.s82edcb2bb3fe4a6496ab85f4dbdf0877.Xls, true, ref cache.r1e14109622c643118cdd1598a64c24ac, false, ref isRtl, md2, "");
            }
            
            // For example, [1, null, 3] writes numRef, and [1, "a"] writes strRef.
            if (valForInt)
            {
                GetAccountById(data, cache);
            }
            else
            {
                GetEpoch(data, cache);
            }
        }
		
		/// <summary>
		/// Returns true only when every cell that is not null is a number. Empty cells do not
		/// count, so an array that is all nulls counts as numeric. A value that is neither kind of
		/// array returns false.
		/// </summary>
		public static bool CreateTables([Alias("TCellValue[]")] object value)
        {
            object[,] md2 = value as object[,];
            if (md2 != null)
            {
                for (int row = 0; row < md2.GetLength(0); row ++)
                {
                    for (int col = 0; col < md2.GetLength(1); col ++)
                    {
                        // Null cells are passed over; any other cell must have the Number cell
                        // type.
                        if (md2[row, col] != null && TExcelTypes.ObjectToCellType(md2[row, col]) != TCellType.Number)
                            return false;
                    }
                }
                // An empty two-dimensional array also returns true.
                return true;                
            }

            object[] ar = value as object[];
            if (ar != null)
            {
                for (int i = 0; i < ar.Length; i++)
                {
                    if (ar[i] != null && TExcelTypes.ObjectToCellType(ar[i]) != TCellType.Number)
                        return false;
                }
                return true;
            }

            // This covers a null value as well.
            return false;
        }

        private void GetSemantics(string tag, WrappingReader data)
        {
            if (data == null) return;
            // The tag is opened before the branch and closed after it, so one of the two writers
            // runs inside it.
            context.Test1747(tag);

            // The flag picks the reference writer; otherwise the literal writer runs.
            if (data.r545f07f5fb114ea7bdbd8a4ae8ff4bed)
                RequestAsync(data.lac8939332644404c952d629907ba7d68);
            else
                NthFrom(data.lac8939332644404c952d629907ba7d68);

            context.BothWays();
        }

        private void RequestAsync(FileActions data)
        {
            if (data == null) return;

            // Unlike category data, values resolved here always go to numRef, whatever types the
            // cells hold.
            TChartRefCache cache = TestMapString(data.i4b374617dd714d5a92368b5fb777c1da, false);
            GetAccountById(data, cache);
        }

        private void GetAccountById(FileActions data, TChartRefCache cache)
        {
            context.Test1747("numRef");

            TrySetValue1(data.i4b374617dd714d5a92368b5fb777c1da);
            // The cache is written with formats and invariant numbers.
            TryRaven("numCache", cache, true, false);
            // Tag data comes after numCache, inside numRef.
            EnsureState(data.t90b924b828924844a754c118d9685d62);

            context.BothWays();
        }

        private void NthFrom(TXlsxNumberRef data)
        {
            if (data == null) return;

             // The literal is written under numLit.
             TestEndObject("numLit", data.aa5d056dca681436fa57a4de5f42958b2);
        }
		
		private void FindTable(TXlsxChartSeries data)
        {
            // idx and order are written for every series, before its text and shape properties.
            DrawHandler("idx", data.w5b5b2eaee6f747bebc749ede271d1963);
            DrawHandler("order", data.td115f3aaa312462984fdd5fb5ea3ade0);
            // tx is skipped when the series has no text object.
            AddSensor(data.Tx);
            // spPr comes last of the shared series parts.
            PostPre(data.SpPr);
        }

        /// <summary>
        /// A reference takes precedence over a literal text. When neither is present, an empty tx
        /// element is still written.
        /// </summary>
        private void AddSensor(ResultPair data)
        {
            // A null text object writes no tx element.
            if (data == null) return;
            context.Test1747("tx");

            // When a reference is set, the literal text is not written at all.
            if (data.ncfc1f966a55e41a69789ee4d2569dafb != null)
                CustomEvent(data.ncfc1f966a55e41a69789ee4d2569dafb);
            else if (!string.IsNullOrEmpty(data.rf985c87dcec1420ba20cb80c3d437e1d))
                context.RemoveFor("v", data.rf985c87dcec1420ba20cb80c3d437e1d);

            context.BothWays();
        }

        /// <summary>
        /// Data labels for single points come before the group settings. A deleted group writes
        /// only delete with a value of 1.
        /// </summary>
        private void Backpatch(LinqTypeHelper data, bool forceDelete, bool isDownBar)
        {
            // A null label set writes no dLbls element.
            if (data == null) return;
            // dLbls is opened through FindNextTool with no comment.
            context.FindNextTool("dLbls", addComment : false);

            // Labels of single points are written before delete or the group settings.
            if (data.gcaa92c62845e4c56ad9caf1c24e9ec47 != null)
            {
                for (int i = 0; i < data.gcaa92c62845e4c56ad9caf1c24e9ec47.Count; i++)
                    WriteValues(data.gcaa92c62845e4c56ad9caf1c24e9ec47[i]);
            }

            // A deleted set writes delete with val 1 and skips the rest of the settings.
            if (data.af7567a60b8a44a5ab6a92ebe79ecb0e9)
            {
                ResolveForIL("delete", true);
            }
            else
            {
                // Series writers pass forceDelete true and group writers pass false, except the
                // pie groups, which also pass true.
                NewDate(data.v01c64008a23f42b699d0d4efe6fc5bf1, data.uff7218f017ab49359a06d3a742488c99, forceDelete, isDownBar);
            }

            context.BothWays();
        }

        /// <summary>
        /// forceDelete writes only the show flags that have values. Without it, every flag is
        /// written and a missing one defaults to false.
        /// </summary>
        private void NewDate(UIModes aData, TKeptXmlElementList dLblsTag, bool forceDelete, bool isDownBar)
        { 
            // For series, only the show flags that have values are written; for non-pie groups,
            // every flag is written.
            ArrayOrder(aData.m6b6410fd7b714aa7940619fab30ebdb9, !forceDelete);

            if (forceDelete)
            {
                // For pie series that are not down bars and have showLeaderLines set, the base
                // element is written as false and the real true value goes into the c15 extension.
                // The method returns early here so extLst is not opened a second time.
                if (!isDownBar && aData.j84c2a14748cf429c9012208cf961c0d1.HasValue && aData.j84c2a14748cf429c9012208cf961c0d1.Value == true)
                {
                    // The base element is written as false, so the true value appears only in the
                    // c15 extension below.
                    ResolveForIL("showLeaderLines", false);

                    // Opens the extension list and the c15 ext.
                    IsUnfixed();
                    GetPayLoad(aData.m6b6410fd7b714aa7940619fab30ebdb9);
                    
                    // The true value is written under c15.
                    BuildDialog("showLeaderLines", "c15", true);
                    // Leader lines are written under the c15 prefix, and they are skipped when
                    // their properties are null.
                    ForAllMembers("leaderLines", "c15", aData.d53f631c767c745ac919d2156cbeb6be8);
                    // Closes ext; the tag data then goes inside extLst.
                    context.BothWays();

                    EnsureState(dLblsTag);
                    // Closes extLst.
                    context.BothWays(); 
                    // The return stops the range check below from opening a second extension list.
                    return;
                }

                // Here showLeaderLines is written only when it has a value, and leaderLines takes
                // the current default prefix.
                ResolveTypeOf("showLeaderLines", aData.j84c2a14748cf429c9012208cf961c0d1);
                OrderMembers("leaderLines", aData.d53f631c767c745ac919d2156cbeb6be8);

                // The c15 block is opened for the series path only when there is a range flag.
                if (aData.m6b6410fd7b714aa7940619fab30ebdb9.xe3785d226be44918822bd49858f064f5.HasValue)
                {
                    IsUnfixed();
                    GetPayLoad(aData.m6b6410fd7b714aa7940619fab30ebdb9);
                    
                    context.BothWays();
                    EnsureState(dLblsTag);
                    context.BothWays();                   
                    // Closes extLst and returns.
                    return;
                }
            }
            else if (aData.m6b6410fd7b714aa7940619fab30ebdb9.xe3785d226be44918822bd49858f064f5.HasValue)
            {
                // Group labels open the c15 block only for a range flag.
                IsUnfixed();
                GetPayLoad(aData.m6b6410fd7b714aa7940619fab30ebdb9);

                context.BothWays();
                EnsureState(dLblsTag);
                context.BothWays();
            }
        }

        /// <summary>
        /// Opens extLst and ext but does not close them. The caller must close both: ext first,
        /// then extLst.
        /// </summary>
        private void IsUnfixed()
        {
            // These two elements stay open after the method returns.
            context.Test1747("extLst");
            context.Test1747("ext");

            context.LoadBindings("uri", "{CE6537A1-D6FC-4f65-9D91-7224C49458BB}");
            // c15 is declared on the ext element, so it applies only inside this ext.
            context.CreateProperty("xmlns", "c15", null, "http://schemas.microsoft.com/office/drawing/2012/chart");
        }

        private void TryPutRecord(long[] axIds)
        {
            // Each id becomes its own axId element.
            TryDeserialize("axId", axIds);
        }

        private void TryDeserialize(string tag, long[] ar)
        {
            // A null or empty array writes nothing.
            if (ar == null || ar.Length == 0) return;
            for (int i = 0; i < ar.Length; i++)
            {
                // The ids are written in array order.
                DrawHandler(tag, ar[i]);
            }
        }

        private void SplitHelper(EntryAuto data)
        {
            if (data == null) return;
            context.Test1747("area3DChart");

            GetNextValue(data);
            // A gap depth of exactly 1.5 is left out; 2.0 is written as 200.
            GridMouseEnter("gapDepth", data.u87fe8382199441adbaf3e6d0b1e81a9b);
            TryPutRecord(data.AxisIds);
            EnsureState(data.Flags);

            context.BothWays();
        }

        private void PerformCopy(TXlsxBarChart data)
        {
            if (data == null) return;

            context.Test1747("barChart");

            PolySort(data);
            // gapWidth is written for every bar chart, even at 0.
            DeleteDB("gapWidth", data.d0d0cd6e146a04b1daa11d036e6fbf4b6);
            // An overlap of 0 is left out, and 0.5 is written as 50.
            if (data.t559e99ab62744e5a8b3b1bd510b5fa57 != 0.0)
                ItemStar3("overlap", data.t559e99ab62744e5a8b3b1bd510b5fa57);

            // Each entry writes its own serLines element.
            GetNewEnum(data.dc374201d036a45599a89128ce22d5229);

            // Axis ids come after serLines and before the tag data.
            TryPutRecord(data.AxisIds);
            EnsureState(data.Flags);

            context.BothWays();
        }

        private void PolySort(SourceObject data)
        {
            // The bar direction comes first inside the bar chart.
            TestPolygon2D(data.qdf239dedb2b04dac81c1fa52e44babae);
            // 3D bar charts pass true for the second flag, so Standard writes standard instead of
            // clustered.
            AsSource(data.v747bc96767524f4caf037d65c57fa3d4, true, data is ReaderContext);
            ResolveForIL("varyColors", data.l34f6d412145e4b4280bd6aace06de602);
            // Series come after varyColors.
            ToSpinOrbitals(data.i0c819738437d47a4bd8fe61d146afb2f);
            // The group's labels come after its series.
            Backpatch(data.q0a518714d42f4766ad0ca6a582889a7e, false, false);
        }

        private void TestPolygon2D(TXlsxBarDirection data)
        {
            context.Test1747("barDir");
            // An unknown direction is written as col.
            context.LoadBindings("val", Update3D(data));
            context.BothWays();
        }

        private string Update3D(TXlsxBarDirection data)
        {
            switch (data)
            {
                case TXlsxBarDirection.m040df886a92d425483bf323ef8135bec: return "bar";
                case TXlsxBarDirection.f3a1ad39008f1437da5510c6ee1e6ae27: return "col";
                default: return "col";
            }
        }

        private void ToSpinOrbitals(TXlsxChartSeriesList<TypeTuple> data)
        {
            if (data == null) return;

            // The count is checked before any series is written.
            MatchMethod(data.ude42c04d1a3443f3b9ffcec8bfac1347);
            for (var i = 0; i < data.ude42c04d1a3443f3b9ffcec8bfac1347; i++)
            {
                EndRenewLease(data[i]);
            }
        }

        private void EndRenewLease(TypeTuple serie)
        {
            if (serie == null) return;

            // Bar series share the opening parts with the other series writers through FindTable.
            context.Test1747("ser");
            FindTable(serie);
            // invertIfNegative is written for every bar series as val 0 or 1.
            ResolveForIL("invertIfNegative", serie.a4794778746a34bc697e529a344fe6295);
            FormatWith(serie.ca4162b499f61417b8bbc44ceb5d911df);
            // true here makes each data point write invertIfNegative with an explicit value.
            AddMark(serie.c593d5fcafb24454a979fe47426519b14, true);
            Backpatch(serie.yae77d55f57364da2872d6b4d48360b3f, true, false);
            ParseRule(serie.n95f01bb424e44a37a8c3773852ae5afa);
            BoxIfNeeded(serie.uc1491e8c2d3b4de4afb795469780a63b);
            TestTimeToLive("cat", serie.cfeb7fb3c67ef485ca0d2c00ab2c92578);
            GetSemantics("val", serie.lc3996245170b4d14ac3fbb1dd53a6258);

            // Series shapes only skip the default shape. Bar3D charts pass false, so they always
            // write the shape.
            ToColorBgra(serie.x5e267bd02a1f4f7a9eb3dccc0b41a54d, true);

            // The extension list is the last child of the bar series.
            ProcessApiFile(serie);
            context.BothWays();
        }

        private void ToColorBgra(TXlsxBarShape data, bool forceDelete)
        {
            // For example, a bar series with the default shape writes no shape element, while a 3D
            // bar chart writes it.
            if (forceDelete && data == TXlsxBarShape.DotNetCreateLock) return;

            context.Test1747("shape");
            // The shape is mapped to its text before it is written.
            context.LoadBindings("val", TestOneMaxKey(data));
            context.BothWays();
        }

        private string TestOneMaxKey(TXlsxBarShape data)
        {
            switch (data)
            {
                case TXlsxBarShape.p243c0180d91a4184a6340ca70ef249c8: return "cone";
                case TXlsxBarShape.q7b0b4f55f6fb4d519c7d655629b23adc: return "coneToMax";
                case TXlsxBarShape.gd46c6ab9b69049029cb273efdf633906: return "box";
                case TXlsxBarShape.te1c6ddf1842648e3bf2be19fae12615b: return "cylinder";
                case TXlsxBarShape.qfab93dbe548d44d9b628e25f476a88e1: return "pyramid";
                case TXlsxBarShape.w72454c0fb795472482303fd2855f98e6: return "pyramidToMax";
                // An unknown shape is written as box.
                default: return "box";
            }
        }

        private void GetNewEnum(List<TObjectProperties> data)
        {
            // A null list writes no serLines.
            if (data == null) return;

            for (int i = 0; i < data.Count; i++)
            {
                // Null entries write no element, because ForAllMembers returns on null.
                OrderMembers("serLines", data[i]);
            }
        }

        private void EqualsAny(ReaderContext data)
        {
            if (data == null) return;
            // The 3D bar chart reuses the 2D content writer first.
            context.Test1747("bar3DChart");

            PolySort(data);
            // gapWidth is written for every 3D bar chart.
            DeleteDB("gapWidth", data.ud009fe980d964fdba25dcb89aaad461d);
            // gapDepth is left out at exactly 1.5.
            GridMouseEnter("gapDepth", data.pe04c28a753a6406d8a2bcfdce5963419); 
            // false here means the shape is written even at its default value.
            ToColorBgra(data.kd00002bda0a24e60bdb68ea58c3c9075, false);
            TryPutRecord(data.AxisIds);
            EnsureState(data.Flags);

            context.BothWays();
        }

        private void CachedVarName(ToolBoxPad data)
        {
            if (data == null) return;

            // The line content comes first, then hiLowLines, upDownBars, marker and smooth.
            context.Test1747("lineChart");

            Casting(data);
            // hiLowLines is skipped when its properties are null.
            OrderMembers("hiLowLines", data.l8aea6eecf441411bb17fbffa1a202dd7);
            HasNoValue(data.ze65b5a56df514526ba07e27eb13d147d);
            // The marker flag is written only when it is true, and then always as val 1.
            if (data.j2ac955ceaa5340b1b1e6aaf3847234eb) ResolveForIL("marker", data.j2ac955ceaa5340b1b1e6aaf3847234eb);
            // smooth is written for every line chart as val 0 or 1.
            ResolveForIL("smooth", data.y2ee15762af834e369804e9edf52d39f0);
            TryPutRecord(data.AxisIds);
            EnsureState(data.Flags);

            context.BothWays();
        }

        private void HasNoValue(WebPair data)
        {
            // A null value writes no upDownBars element.
            if (data == null) return;

            context.Test1747("upDownBars");
            // gapWidth is written for every upDownBars element.
            DeleteDB("gapWidth", data.gdaec36cc3ada4c2b8bbd2907100d9aca);
            // upBars and downBars are skipped on their own when null.
            GetMongoQuery("upBars", data.u21750c97e8e64bb8b142bb77e97af68e);
            GetMongoQuery("downBars", data.ea6aa065a1fed467ca4f477127dc1d45a);
            // Tag data is the last child of upDownBars.
            EnsureState(data.gacb9333677c94a11968f595b8dcd87bc);

            context.BothWays();
        }

        private void GetMongoQuery(string tag, TObjectProperties bars)
        {
            OrderMembers(tag, bars);
        }

        private void Casting(TcpAuthRequest data)
        {
            // Line charts pass false for clustered, so Standard writes standard.
            AsSource(data.u4a75a9c0f00d4e358935689d885a9994, false, false);
            ResolveForIL("varyColors", data.d32cf3d2deea24ecabacb3302f678c679);
            // Line series are written after varyColors.
            TestIdLength(data.ndfcfbe4a873e4d90a0fd7dccc31d7853);
            Backpatch(data.q0a518714d42f4766ad0ca6a582889a7e, false, false);
            // dropLines comes after the group's labels.
            OrderMembers("dropLines", data.v0a1626c5326145a481de2bacbee3d04f);
        }

        private void TestIdLength(TXlsxChartSeriesList<PlainScript> data)
        {
            if (data == null) return;

            // The count is checked before any series is written.
            MatchMethod(data.ude42c04d1a3443f3b9ffcec8bfac1347);
            for (var i = 0; i < data.ude42c04d1a3443f3b9ffcec8bfac1347; i++)
            {
                RunUpdate(data[i]);
            }
        }

        private void RunUpdate(PlainScript data)
        {
            if (data == null) return;

            context.Test1747("ser");
            FindTable(data);
            // The series marker comes after spPr.
            GetKeyForItem(data.udce672148de94dbe882a637987d849d9);
            // Line data points write invertIfNegative only when it is set.
            AddMark(data.c593d5fcafb24454a979fe47426519b14, false);
            Backpatch(data.yae77d55f57364da2872d6b4d48360b3f, true, false);
            ParseRule(data.n95f01bb424e44a37a8c3773852ae5afa);
            BoxIfNeeded(data.uc1491e8c2d3b4de4afb795469780a63b);

            // Categories and values come after the error bars.
            TestTimeToLive("cat", data.cfeb7fb3c67ef485ca0d2c00ab2c92578);
            GetSemantics("val", data.lc3996245170b4d14ac3fbb1dd53a6258);
            // smooth is written for every line series.
            ResolveForIL("smooth", data.b0aea36ff44294f6f9e1c15b4a435ac0e);

            // The extension list is the last child of the line series.
            ProcessApiFile(data);
            context.BothWays();
        }

        private void GetConstant(FubuFile data)
        {
            if (data == null) return;
            context.Test1747("line3DChart");

            // The 3D line chart shares the 2D line content and then adds gapDepth.
            Casting(data);
            // gapDepth is left out at exactly 1.5.
            GridMouseEnter("gapDepth", data.oe719993915934fe8904b581e42ad7f06);
            TryPutRecord(data.AxisIds);
            EnsureState(data.Flags);

            context.BothWays();
        }

        private void ClearSkip(Animal data)
        {
            if (data == null) return;

            // varyColors, the series and the labels come first, then firstSliceAng.
            context.Test1747("pieChart");

            CompareLambda(data);
            // For example, 400 is written as 360, and -10 as 0.
            YahooFinance("firstSliceAng", data.w6a432d54f1714321a5124efab2754c9b, 0, 360);
            EnsureState(data.Flags);

            context.BothWays();
        }

        private void CompareLambda(TXlsxPieChartBase data)
        {
            // varyColors is written for every pie-type group.
            ResolveForIL("varyColors", data.t0638394464e746a587c879db8abdc65c);
            MinusOperator(data.qee2c47a95ba5477d8ae3a4e8700968bb);
            // Pie groups pass true for both flags, so only the show flags that have values are
            // written and the c15 leader-lines branch is skipped.
            Backpatch(data.q0a518714d42f4766ad0ca6a582889a7e, true, true);
        }

        private void MinusOperator(TXlsxChartSeriesList<OtherSource> data)
        {
            if (data == null) return;

            // The count is checked before any series is written.
            MatchMethod(data.ude42c04d1a3443f3b9ffcec8bfac1347);
            for (var i = 0; i < data.ude42c04d1a3443f3b9ffcec8bfac1347; i++)
            {
                TestAny(data[i]);
            }
        }

        private void TestAny(OtherSource serie)
        {
            if (serie == null) return;

            context.Test1747("ser");
            FindTable(serie);

            // An explosion of 0 is left out here, while a data point writes a present 0.
            if (serie.o97268e2c52194602a203103b12bd789d != 0)
                DrawHandler("explosion", serie.o97268e2c52194602a203103b12bd789d);

            // Pie data points write invertIfNegative only when it is set.
            AddMark(serie.c593d5fcafb24454a979fe47426519b14, false);
            // isDownBar true keeps pie series labels out of the c15 leader-lines branch.
            Backpatch(serie.yae77d55f57364da2872d6b4d48360b3f, true, true);
            // Categories and values come after the labels.
            TestTimeToLive("cat", serie.cfeb7fb3c67ef485ca0d2c00ab2c92578);
            GetSemantics("val", serie.lc3996245170b4d14ac3fbb1dd53a6258);

            // The extension list is the last child of the pie series.
            ProcessApiFile(serie);
            context.BothWays();
        }

        private void OfEventType(OcticonButton data)
        {
            if (data == null) return;

            context.Test1747("pie3DChart");

            // The 3D pie has no first-slice angle or hole size.
            CompareLambda(data);
            EnsureState(data.Flags);

            context.BothWays();
        }

        private void StartTotal(SigType data)
        {
            if (data == null) return;

            context.Test1747("doughnutChart");

            CompareLambda(data);
            // The angle is clamped to the range 0 to 360.
            YahooFinance("firstSliceAng", data.lfe308e7c5bc24387beffbf3c1b75ace0, 0, 360);
            // For example, a hole size of 0.5 is written as 50.
            ItemStar3("holeSize", data.b49441a8aa8d944f9a78870c1dd39e1f7);
            EnsureState(data.Flags);

            context.BothWays();
        }

        private void HandleInclude(AnalysisMode data)
        {
            if (data == null) return;

            context.Test1747("ofPieChart");

            // ofPieType comes before the shared pie content.
            ReadMemory(data.sd38c2cf4c592484cb67ad767e6ac52c8);
            CompareLambda(data);
            // gapWidth is written for every pie-of-pie chart.
            DeleteDB("gapWidth", data.q584556bbe2ae456ba2d1c60915b195bb);
            // splitType is skipped when its value is Empty.
            GetMimeMapping(data.x76ca0e59fb594307a545dd3fbbe38234);
            // The custom split writes custSplit, the percent, position and value splits write
            // splitPos, and the auto split writes neither.
            switch (data.x76ca0e59fb594307a545dd3fbbe38234)
            {
                case TXlsxOfPieSplitType.o2b31bfcafece433a969bde9ef5e26855:
                    EnsureVisible(data.c8662f48d91af410f912ef9ed74a38b28);
                    break;
                case TXlsxOfPieSplitType.l728168699c6640fe972e652a743defff:
                case TXlsxOfPieSplitType.y0b4d1f70b30f41be92fe8dc916535e41:
                case TXlsxOfPieSplitType.q5566c953334c4ab886cc8cc5d7c35fc6:
                    DisplayModal("splitPos", data.m8c060dd4b38e43379c807d8ef8c593eb);
                    break;
            }
            // secondPieSize is written as a percent, so 0.75 becomes 75.
            ItemStar3("secondPieSize", data.n69c64aeb819146ad919d840acfaa14e3);
            // Each serLines entry is written after secondPieSize.
            GetNewEnum(data.dc988602daf1f469db0f9a9e606c89c80);
            EnsureState(data.Flags);

            context.BothWays();
        }

        private void ReadMemory(TXlsxOfPieType data)
        {
            context.Test1747("ofPieType");
            // An unknown type is written as pie.
            context.LoadBindings("val", TimeSpanTest(data));
            context.BothWays();
        }

        private string TimeSpanTest(TXlsxOfPieType data)
        {
            switch (data)
            {
                case TXlsxOfPieType.c7913c8d3c66d48e088c43a08c18545cb: return "pie";
                case TXlsxOfPieType.xe8d3f76e71d1425e9605f6fc0daf8d59: return "bar";
                default: return "pie";
            }
        }

        private void GetMimeMapping(TXlsxOfPieSplitType data)
        {
            if (data == TXlsxOfPieSplitType.Empty) return;
            context.Test1747("splitType");
            // The split type is mapped to its text before it is written.
            context.LoadBindings("val", ResolveTypeId(data));
            context.BothWays();
        }

        private string ResolveTypeId(TXlsxOfPieSplitType data)
        {
            switch (data)
            {
                case TXlsxOfPieSplitType.nc36bec74529049078805fa30a2a7e18d: return "auto";
                case TXlsxOfPieSplitType.o2b31bfcafece433a969bde9ef5e26855: return "cust";
                case TXlsxOfPieSplitType.l728168699c6640fe972e652a743defff: return "percent";
                case TXlsxOfPieSplitType.y0b4d1f70b30f41be92fe8dc916535e41: return "pos";
                case TXlsxOfPieSplitType.q5566c953334c4ab886cc8cc5d7c35fc6: return "val";
                // An unknown split type is written as auto.
                default: return "auto";
            }
        }

        private void EnsureVisible(long[] ar)
        {
            // A null or empty array writes no custSplit.
            if (ar == null || ar.Length == 0) return;
            context.Test1747("custSplit");
            // Each index becomes its own secondPiePt element.
            TryDeserialize("secondPiePt", ar);
            context.BothWays();
        }
		
		private void VisitChildren(PowFixture data)
        {
            // A null radar group writes no radarChart element.
            if (data == null) return;

            context.Test1747("radarChart");

            // The radar style comes first inside radarChart.
            DumpObject(data.rb0e5862f3bc1417fa828ac44bf575c63);
            ResolveForIL("varyColors", data.ta081807fc7a04681865941bcaa6e131b);
            // Series come after varyColors and before the group's labels.
            HandleAwait(data.abd9d2e8360fe461fa8ffd82e4ac325c1);
            Backpatch(data.q0a518714d42f4766ad0ca6a582889a7e, false, false);

            TryPutRecord(data.AxisIds);
            EnsureState(data.Flags);

            context.BothWays();
        }

        private void DumpObject(TXlsxRadarStyle data)
        {
            context.Test1747("radarStyle");
            // The style is mapped to its text before it is written.
            context.LoadBindings("val", DequeueBatch(data));
            context.BothWays();
        }

        private string DequeueBatch(TXlsxRadarStyle data)
        {
            switch (data)
            {
                case TXlsxRadarStyle.gc13472e5923f48e8a9d394203cad6508: return "standard";
                case TXlsxRadarStyle.ub1758bf0e3424099aae4097dd38860e7: return "marker";
                case TXlsxRadarStyle.s01261ccc9c0646e6acaac9f6f3b0d21b: return "filled";
                // An unknown style is written as standard.
                default: return "standard";
            }
        }


        private void HandleAwait(TXlsxChartSeriesList<TXlsxRadarSeries> data)
        {
            if (data == null) return;

            // The count is checked before any series is written.
            MatchMethod(data.ude42c04d1a3443f3b9ffcec8bfac1347);
            for (var i = 0; i < data.ude42c04d1a3443f3b9ffcec8bfac1347; i++)
            {
                AddItem(data[i]);
            }
        }

        private void AddItem(TXlsxRadarSeries serie)
        {
            if (serie == null) return;

            context.Test1747("ser");
            FindTable(serie);
            // The radar series marker comes after spPr.
            GetKeyForItem(serie.oecc9227fdd12450493944814a7adb65a);
            // Radar data points write invertIfNegative only when it is set.
            AddMark(serie.c593d5fcafb24454a979fe47426519b14, false);
            Backpatch(serie.yae77d55f57364da2872d6b4d48360b3f, true, false);
            TestTimeToLive("cat", serie.cfeb7fb3c67ef485ca0d2c00ab2c92578);
            GetSemantics("val", serie.lc3996245170b4d14ac3fbb1dd53a6258);

            // The extension list is the last child of the radar series.
            ProcessApiFile(serie);
            context.BothWays();
        }

        private void PassThruList(MethodFactory data)
        {
            if (data == null) return;
            // The scatter style comes first inside scatterChart.
            context.Test1747("scatterChart");

            Decompile(data.l20c455533d294f18ba5fb08df478b60e);
            ResolveForIL("varyColors", data.o7ecfcafa0d5649baa3a17f4cce64f118);
            // Series come after varyColors and before the group's labels.
            GenAssignLocal(data.jd093e5165ecc4d4189f9017601462bbc);
            Backpatch(data.q0a518714d42f4766ad0ca6a582889a7e, false, false);

            TryPutRecord(data.AxisIds);
            EnsureState(data.Flags);

            context.BothWays();
        }

        private void Decompile(OPWrapper2 data)
        {
            context.Test1747("scatterStyle");
            // The style is mapped to its text before it is written.
            context.LoadBindings("val", FindWord4(data));
            context.BothWays();
        }

        private string FindWord4(OPWrapper2 data)
        {
            switch (data)
            {
                case OPWrapper2.yddb2e0436b714e69a1e44ee7216ca033: return "none";
                case OPWrapper2.vf9b29665bbe04191969bb4c355565ea8: return "line";
                case OPWrapper2.q8c4b6eedff2d458fac912a7e6355075a: return "lineMarker";
                case OPWrapper2.i8b341268006e4c39905676c75cb67b95: return "marker";
                case OPWrapper2.j9e85d18662d842a3b6e282349a17f2e6: return "smooth";
                case OPWrapper2.k0fa6a310311d46cd8ca4fb9d7bdb3080: return "smoothMarker";
                // An unknown style is written as marker.
                default: return "marker";
            }
        }

        private void GenAssignLocal(TXlsxChartSeriesList<NodeSubsystems> data)
        {
            if (data == null) return;

            // The count is checked before any series is written.
            MatchMethod(data.ude42c04d1a3443f3b9ffcec8bfac1347);
            for (var i = 0; i < data.ude42c04d1a3443f3b9ffcec8bfac1347; i++)
            {
                InsertClient(data[i]);
            }
        }

        private void InsertClient(NodeSubsystems serie)
        {
            if (serie == null) return;

            context.Test1747("ser");
            FindTable(serie);
            // The scatter series marker comes after spPr.
            GetKeyForItem(serie.u052a155fddfa4babbd4656fc9abf799f);
            AddMark(serie.c593d5fcafb24454a979fe47426519b14, false);
            Backpatch(serie.yae77d55f57364da2872d6b4d48360b3f, true, false);
            ParseRule(serie.n95f01bb424e44a37a8c3773852ae5afa);
            BoxIfNeeded(serie.uc1491e8c2d3b4de4afb795469780a63b);

            // X values go through the category writer, so they can be string or numeric references
            // or literals.
            TestTimeToLive("xVal", serie.cfeb7fb3c67ef485ca0d2c00ab2c92578);
            // Y values go through the numeric writer.
            GetSemantics("yVal", serie.lc3996245170b4d14ac3fbb1dd53a6258);
            // smooth is written for every scatter series.
            ResolveForIL("smooth", serie.c2a27c56d006c497aaadad6826a4fc3f9);

            ProcessApiFile(serie);
            context.BothWays();
        }

        private void RemoveLine(NewTypeContext data)
        {
            if (data == null) return;

            // The surface content comes first, then the axis ids and the tag data.
            context.Test1747("surfaceChart");

            StartImmCoord(data);
            TryPutRecord(data.AxisIds);
            EnsureState(data.Flags);

            context.BothWays();
        }

        private void StartImmCoord(LocationRegion data)
        {
            // wireframe is written for every surface group as val 0 or 1.
            ResolveForIL("wireframe", data.xef14a192483244d89d67af098fb222f2);
            // Series come after wireframe.
            AddLeaseAction(data.rb792188f0d784eafae32c10a012a69a9);
            // Band formats come after the series.
            DeleteTestCase(data.x0014df686e0e4b619833e46acf026e73);
        }

        private void AddLeaseAction(TXlsxChartSeriesList<ActivityBase> data)
        {
            if (data == null) return;

            // The count is checked before any series is written.
            MatchMethod(data.ude42c04d1a3443f3b9ffcec8bfac1347);
            for (var i = 0; i < data.ude42c04d1a3443f3b9ffcec8bfac1347; i++)
            {
                OpenFiles(data[i]);
            }
        }

        private void OpenFiles(ActivityBase serie)
        {
            if (serie == null) return;

            context.Test1747("ser");
            // Surface series carry only the shared parts, categories, values and the extension
            // list.
            FindTable(serie);
            TestTimeToLive("cat", serie.cfeb7fb3c67ef485ca0d2c00ab2c92578);
            GetSemantics("val", serie.lc3996245170b4d14ac3fbb1dd53a6258);
            ProcessApiFile(serie);
            context.BothWays();
        }

        private void DeleteTestCase(TXlsxBandFormat[] data)
        {
            // A null or empty array writes no bandFmts.
            if (data == null || data.Length == 0) return;

            context.Test1747("bandFmts");
            // Each format becomes its own bandFmt, and null entries are skipped.
            for (int i = 0; i < data.Length; i ++)
                ParseJoin(data[i]);
            context.BothWays();
        }

        private void ParseJoin(TXlsxBandFormat data)
        {
            if (data == null) return;

            context.Test1747("bandFmt");
            // Each band format holds idx and then spPr.
            DrawHandler("idx", data.s3821af967a2f4b9baba2d70edd56c1b5);
            PostPre(data.mcc906951b99f458889f3a20e7674f03c);
            context.BothWays();
        }

        private void Iterate(MemberExpr data)
        {
            if (data == null) return;

            context.Test1747("surface3DChart");
            
            // The 3D surface shares its content with the 2D surface.
            StartImmCoord(data);
            TryPutRecord(data.AxisIds);
            EnsureState(data.Flags);

            context.BothWays();
        }

        private void UnionWith(TXlsxStockChart data)
        {
            if (data == null) return;

            context.Test1747("stockChart");

            // Stock series are written with the line series writer.
            TestIdLength(data.a90bf0ca2d2f1492fa35173dcae1fa0bb);
            // The group's labels come after the series.
            Backpatch(data.q0a518714d42f4766ad0ca6a582889a7e, false, false);
            // dropLines and hiLowLines are skipped on their own when null.
            OrderMembers("dropLines", data.r725bac1b64bd4650b64ddb900f0c03aa);
            OrderMembers("hiLowLines", data.l3a459469077b42fca59f5ced7acebb48);
            // upDownBars comes after the lines.
            HasNoValue(data.ubc1cda94b138434aa2e562fd9048e7cf);

            TryPutRecord(data.AxisIds);
            EnsureState(data.Flags);

            context.BothWays();
        }

        private void Construct(PintaCanvas data)
        {
            if (data == null) return;

            context.Test1747("bubbleChart");

            // varyColors comes first inside bubbleChart.
            ResolveForIL("varyColors", data.w1e3ac9fcae484fae9385ecd0bd40fb0b);
            EnterReadLock(data.c62a23b674fdd4070a703264f9dd2bfda);
            // The group's labels come after the series.
            Backpatch(data.q0a518714d42f4766ad0ca6a582889a7e, false, false);
            // For example, a scale of 1.0 is written as 100.
            ItemStar3("bubbleScale", data.y1ad1d0b3b7a2498bbfeffa57e6080443);
            // showNegBubbles is written for every bubble chart.
            ResolveForIL("showNegBubbles", data.h15596f9898c94eacb51d1e60eb969210);
            // sizeRepresents is skipped when Empty.
            EventPublished(data.sb227c49777bd423eb414d4c505753309);

            TryPutRecord(data.AxisIds);
            EnsureState(data.Flags);

            context.BothWays();
        }

        private void EnterReadLock(TXlsxChartSeriesList<SubDestination> data)
        {
            if (data == null) return;

            // The count is checked before any series is written.
            MatchMethod(data.ude42c04d1a3443f3b9ffcec8bfac1347);
            for (var i = 0; i < data.ude42c04d1a3443f3b9ffcec8bfac1347; i++)
            {
                NestedLambda(data[i]);
            }
        }

        private void NestedLambda(SubDestination serie)
        {
            if (serie == null) return;
            context.Test1747("ser");

            FindTable(serie);

            // invertIfNegative is written for every bubble series.
            ResolveForIL("invertIfNegative", serie.k020c033c72924dce8e5f2a89482873e1);
            // true here makes each data point write invertIfNegative with an explicit value.
            AddMark(serie.c593d5fcafb24454a979fe47426519b14, true);
            Backpatch(serie.yae77d55f57364da2872d6b4d48360b3f, true, false);
            ParseRule(serie.n95f01bb424e44a37a8c3773852ae5afa);
            BoxIfNeeded(serie.uc1491e8c2d3b4de4afb795469780a63b);
            TestTimeToLive("xVal", serie.cfeb7fb3c67ef485ca0d2c00ab2c92578);
            GetSemantics("yVal", serie.lc3996245170b4d14ac3fbb1dd53a6258);
            // Bubble sizes go through the numeric writer, the same as y values.
            GetSemantics("bubbleSize", serie.nf3075f268c2c41fb90133fd88964e907);
            // bubble3D is written for every bubble series.
            ResolveForIL("bubble3D", serie.i0bdb626438894b98a4c10d524d504dae);

            ProcessApiFile(serie);
            context.BothWays();
        }

        private void EventPublished(TXlsxBubbleSizeKind value)
        {
            if (value == TXlsxBubbleSizeKind.Empty) return;

            context.Test1747("sizeRepresents");
            // The kind is mapped to its text before it is written.
            context.LoadBindings("val", TestUpdateMD5(value));
            context.BothWays();
        }

        private string TestUpdateMD5(TXlsxBubbleSizeKind data)
        {
            switch (data)
            {
                case TXlsxBubbleSizeKind.Area: return "area";
                case TXlsxBubbleSizeKind.Width: return "w";
                // An unknown kind is written as area.
                default: return "area";
            }
        }

        private void TestCeil(TXlsxChartAxis data)
        {
            // The axis kind picks a cast to its class, and a kind with no case writes nothing.
            switch (data.Kind)
            {
                case TXlsxChartAxis.NancyFxSection.sc9aa5877b1284bd3a58c396803a6932f: WithTypeName((TXlsxValueAxis)data); break;
                case TXlsxChartAxis.NancyFxSection.k96a9e4ab68d941fda21ad357fadeeb33: TrickyCast3((SystemRoles)data); break;
                case TXlsxChartAxis.NancyFxSection.tb822c9f64f82481ba8442582a5004088: IntersectPoint((TXlsxDateAxis)data); break;
                case TXlsxChartAxis.NancyFxSection.ef1da3ba702c74d42bd36f7a2c23ecc60: ShowTaskTest((LeafVFuncOff)data); break;
            }
        }

        private void WithTypeName(TXlsxValueAxis data)
        {
            // valAx is opened before the null check, so it is closed in both cases.
            context.FindNextTool("valAx", addComment : false);
            if (data != null) ToBgraColor(data);
            context.BothWays();
        }

        private void ToBgraColor(TXlsxValueAxis data)
        {
            // The content shared by all axes comes first.
            AddLocations(data);
            // crossBetween is written for every value axis.
            BitAnd(data.a19265a911fa2478b9abe944573ec6a22);
            // A unit is written only when it has a value and is above 0.
            if (data.t93a29535a5b44b6da84fbebffe3eb0e9.HasValue)
                VerifyReplace("majorUnit", data.t93a29535a5b44b6da84fbebffe3eb0e9.Value);
            if (data.id5ca9abbac904e58b5ef6cd954d1b251.HasValue)
                VerifyReplace("minorUnit", data.id5ca9abbac904e58b5ef6cd954d1b251.Value);
            // dispUnits is skipped when null.
            WriteToCache(data.ha4e786b5162e41c9923a2adbccd2b8b9);
            EnsureState(data.ExtraData);
        }

        private void BitAnd(TXlsxCrossBetween value)
        {
            context.Test1747("crossBetween");
            // An unknown value is written as between.
            context.LoadBindings("val", Test3436(value));
            context.BothWays();
        }

        private string Test3436(TXlsxCrossBetween data)
        {
            switch (data)
            {
                case TXlsxCrossBetween.k593d4624ddaf40938719d8d35056c61a: return "between";
                case TXlsxCrossBetween.w80469504c7c6418486614647906a2917: return "midCat";
                default: return "between";
            }
        }

        private void WriteToCache(TXlsxDisplayUnits data)
        {
            // A null value writes no dispUnits element.
            if (data == null) return;
            context.Test1747("dispUnits");
            // The custom unit writes custUnit with its value, and every other unit writes
            // builtInUnit.
            if (data.t70616222462c4323bf9bed1b41a946fb == TXlsxDisplayUnit.Ryo)
                DisplayModal("custUnit", data.w8c2471aaf5ee4494b5cbb7257550e731);
            else
                TranslateEvent(data.t70616222462c4323bf9bed1b41a946fb);

            // The unit label comes after the unit.
            GetMethodSpec(data.d6d95b4a3b7bc4bfa926ab97abf668994);
            EnsureState(data.z9c0994dce1504cf5b574849213d52ee2);
            context.BothWays();
        }

        private void TranslateEvent(TXlsxDisplayUnit builtInUnit)
        {
            context.Test1747("builtInUnit");
            // The unit is mapped to its text before it is written.
            context.LoadBindings("val", ApplyRectangle(builtInUnit));
            context.BothWays();
        }

        private string ApplyRectangle(TXlsxDisplayUnit data)
        {
            switch (data)
            {
                case TXlsxDisplayUnit.a0d288928077a4bdd81f2f0847e01eb89: return "hundreds";
                case TXlsxDisplayUnit.ba46e830d4be8416fabf243eaaf88fc9a: return "thousands";
                case TXlsxDisplayUnit.ya1cd2a8e416d4543b9b965f713079a1a: return "tenThousands";
                case TXlsxDisplayUnit.m1d76b2fc01f548c082c3dbf0c4e97194: return "hundredThousands";
                case TXlsxDisplayUnit.l43816a6fe0ab47048948967845c6723f: return "millions";
                case TXlsxDisplayUnit.fa6cd81b5eff04a6dbbe3d7045507b13d: return "tenMillions";
                case TXlsxDisplayUnit.u2b7ed0e16079454bae777eb398c6efa4: return "hundredMillions";
                case TXlsxDisplayUnit.y24541f32432f41d38eb5cdd3121348e4: return "billions";
                case TXlsxDisplayUnit.k3f3625c50a754db28f3e5bdece2b444b: return "trillions";
                // A unit with no entry in this switch throws an internal error and does not write
                // a default value.
                default: FlxMessages.ThrowException(FlxErr.ErrInternal); return "";
            }
        }

        private void GetMethodSpec(ComLogger data)
        {
            if (data == null) return;

            // The label holds layout, tx, spPr and txPr in that order.
            context.Test1747("dispUnitsLbl");

            // The layout is written with a comment, and it is written even when null.
            ParseGitConfig(data.lb46dce785e8f49e6b9c3c221eb3ec7b4, false);
            TestTrueFalse(data.s3a7f3ad3b3a8462abdbade2c5a605d55);
            PostPre(data.o539d4bfba3bf47e7aae122a7cd6853f5);
            FindAndRemove(data.m88e58170aa8d4f99913782ebc86fde0b);

            context.BothWays();
        }

        private void TrickyCast3(SystemRoles data)
        {
            // catAx is opened before the null check, so it is closed in both cases.
            context.FindNextTool("catAx", addComment : false);
            if (data != null) AddHeader(data);
            context.BothWays();
        }

        private void AddHeader(SystemRoles data)
        {
            // The shared axis content comes first.
            AddLocations(data);

            // auto is written for every category axis.
            ResolveForIL("auto", data.v2a832113df9a45dfb4d0c26c1c9cca51);
            // lblAlgn is written for every category axis.
            GetSentences2(data.h15a0364cdc88410882625882c5954977);
            // For example, an offset of 1.0 is written as 100.
            ItemStar3("lblOffset", data.i6890e5893372446282fad1aaabc946ee);
            // A skip is written only when it has a value of at least 1.
            if (data.vf61d9582f3bc4607bf55ba7e2ff9e44f.HasValue)
                BuildAllRoutes("tickLblSkip", data.vf61d9582f3bc4607bf55ba7e2ff9e44f.Value);
            if (data.h271a4bd45b34419daba0431b4f1a6325.HasValue)
                BuildAllRoutes("tickMarkSkip", data.h271a4bd45b34419daba0431b4f1a6325.Value);
            // noMultiLvlLbl is written for every category axis.
            ResolveForIL("noMultiLvlLbl", data.w881d9a509e9344a29f77492b6c3fcb29);
            EnsureState(data.ExtraData);
        }

        private void GetSentences2(TXlsxLabelAlign data)
        {
            context.Test1747("lblAlgn");
            // An unknown alignment is written as ctr.
            context.LoadBindings("val", IsCheckIntent(data));
            context.BothWays();
        }

        private string IsCheckIntent(TXlsxLabelAlign data)
        {
            switch (data)
            {
                case TXlsxLabelAlign.mf1edd302f95d4ace952d2b6326fc4057: return "ctr";
                case TXlsxLabelAlign.a544833ccb3774ca4844f666f08f07260: return "l";
                case TXlsxLabelAlign.q9714da8094e84c4bbb0c21072a33beda: return "r";
                default: return "ctr";
            }
        }

        private void IntersectPoint(TXlsxDateAxis data)
        {
            // dateAx is opened before the null check, so it is closed in both cases.
            context.FindNextTool("dateAx", false);
            if (data != null) MergeImpl(data);
            context.BothWays();
        }

        private void MergeImpl(TXlsxDateAxis data)
        {
            AddLocations(data);
            ResolveForIL("auto", data.b4fd4c7c46d9c4c829a853642ea364da4);
            // lblOffset is written as a percent.
            ItemStar3("lblOffset", data.mc3ceb74d44b84f638213a792e2148ef6);
            // Time units are skipped when they have no value.
            IsClose("baseTimeUnit", data.f3aa2b10c77304f348d7fbe4ddabd2b81);
            // A unit of 0 or below is left out.
            VerifyReplace("majorUnit", data.v04422ceca7224341bba7b7ee5cac567a);
            IsClose("majorTimeUnit", data.p260bfe792c964472a1e7093b71d713fc);
            VerifyReplace("minorUnit", data.we626b3fd9e2e440aa1b521e5b1dedc51);
            IsClose("minorTimeUnit", data.db65bcb6d865547e4bc8a5b797cac78a7);
            EnsureState(data.ExtraData);
        }

        private void VerifyReplace(string tag, double d)
        {
            // For example, 0 and -1 write nothing, while 0.5 is written.
            if (d > 0.0)
                DisplayModal(tag, d);
        }

        private void IsClose(string tag, TDateUnits? value)
        {
            // A null unit writes no element.
            if (value == null) return;

            context.Test1747(tag);

            // The unit is mapped to its text before it is written.
            context.LoadBindings("val", AssertSingle(value.Value));
            context.BothWays();
        }

        private string AssertSingle(TDateUnits du)
        {
            switch (du)
            {
                case TDateUnits.Days: return "days";
                case TDateUnits.Months: return "months";
                case TDateUnits.Years: return "years";
                // An unknown unit is written as days.
                default: return "days";
            }
        }

        private void ShowTaskTest(LeafVFuncOff data)
        {
            // serAx is opened before the null check, so it is closed in both cases.
            context.FindNextTool("serAx", false);
            if (data != null) ReadProperties(data);
            context.BothWays();
        }

        private void ReadProperties(LeafVFuncOff data)
        {
            AddLocations(data);
            // The skips are written only when they have a value of at least 1.
            if (data.xfec14d7264d84469a584b4303495dbfe.HasValue)
                BuildAllRoutes("tickLblSkip", data.xfec14d7264d84469a584b4303495dbfe.Value);
            if (data.n28327e689b8c44f19b898e65491a4a3e.HasValue)
                BuildAllRoutes("tickMarkSkip", data.n28327e689b8c44f19b898e65491a4a3e.Value);
            EnsureState(data.ExtraData);
        }

        private void BuildAllRoutes(string tag, long value)
        {
            // A value of 0 or below is left out.
            if (value >= 1L)
                DrawHandler(tag, value);
        }

        private void AddLocations(TXlsxChartAxis data)
        {
            // axId is the first child of every axis.
            DrawHandler("axId", data.Id);
            // scaling is skipped when null.
            AddToCache(data.Scaling);

            // delete is written for every axis as val 0 or 1.
            ResolveForIL("delete", data.Deleted);
            // axPos is written for every axis.
            AddDistinct(data.AxisPosition);
            // The gridlines are skipped on their own when null.
            OrderMembers("majorGridlines", data.MajorGridlines);
            OrderMembers("minorGridlines", data.MinorGridlines);

            EndBreakLease(data.Title);
            // The number format is read without a null check, so it must be set on every axis.
            IsRLine(data.NumberFormat);
            // Both tick marks and tickLblPos are written for every axis.
            CanParse("majorTickMark", data.MajorTickMark);
            CanParse("minorTickMark", data.MinorTickMark);
            AddSecondary(data.TickLabelPosition);

            // Shape and text properties come after the tick settings.
            PostPre(data.ShapeProperties);
            FindAndRemove(data.TextProperties);

            // crossAx is written for every axis, before the crossing.
            DrawHandler("crossAx", data.CrossAxisId);
            
            // When this crossing mode is set, the numeric crossesAt is written. Otherwise the
            // named crossing is used, and one mode value writes no crossing element at all.
            if (data.Crosses == TXlsxAxisCrosses.m9d5e923cd7b34665a04940e17fd81754)
                DisplayModal("crossesAt", data.CrossesAt);
            else
                MapWithRemap1(data.Crosses);
        }

        private void AddToCache(TXlsxAxisScaling data)
        {
            // A null scaling writes no scaling element.
            if (data == null) return;

            context.Test1747("scaling");

            // A log base outside the range 2 to 1000 is left out, so 1.0 or 0 writes no logBase
            // element.
            if (data.LogBase >= 2.0 && data.LogBase <= 1000.0)
                DisplayModal("logBase", data.LogBase);

            // orientation is written for every scaling, before max and min.
            IncludeTypes(data.Orientation); 

            // max and min are skipped when they have no value.
            if (data.h8677b84722064723b51d312d2f20c03d.HasValue)
                DisplayModal("max", data.h8677b84722064723b51d312d2f20c03d.Value); 

            if (data.y8124c36ec772452d8a50366aabc8783e.HasValue)
                DisplayModal("min", data.y8124c36ec772452d8a50366aabc8783e.Value);

            // Tag data is the last child of scaling.
            EnsureState(data.ExtraData);

            context.BothWays();
        }

        private void IncludeTypes(TXlsxAxisOrientation data)
        {
            context.Test1747("orientation");
            // The orientation is mapped to its text before it is written.
            context.LoadBindings("val", AssertConstant(data));
            context.BothWays();
        }

        private string AssertConstant(TXlsxAxisOrientation data)
        {
            switch (data)
            {
                case TXlsxAxisOrientation.MoveAndSize: return "minMax"; 
                case TXlsxAxisOrientation.j40a0190d4b3942c288d2e928102433c4: return "maxMin";
                // An unknown orientation is written as minMax.
                default: return "minMax";
            }
        }

        private void AddDistinct(TXlsxAxisPos data)
        {
            context.Test1747("axPos");
            // The position is mapped to its text before it is written.
            context.LoadBindings("val", CopyValues(data));
            context.BothWays();
        }

        private string CopyValues(TXlsxAxisPos data)
        {
            switch (data)
            {
                case TXlsxAxisPos.if4565d9511f74fdaad36154fa4b96cd2: return "b";
                case TXlsxAxisPos.gf43a7c77f136477e883d2aa0036426c5: return "l";
                case TXlsxAxisPos.hafe57839a7c3437880211a267a096d90: return "r";
                case TXlsxAxisPos.l0fe1d08333674f3690c9bd761c6e238f: return "t";
                // An unknown position is written as l.
                default: return "l";
            }
        }

        private void OrderMembers(string tag, TObjectProperties d)
        {
            // The element takes the current default prefix, which is "c" during the chart walk.
            ForAllMembers(tag, context.Distribution, d);
        }

        private void ForAllMembers(string tag, string prefix, TObjectProperties d)
        {
            // Null properties write no element. Properties whose LpszClass is null still get an
            // empty element, because PostPre writes nothing inside it.
            if (d == null) return;
            // The prefix is given explicitly, which lets NewDate write leaderLines under c15.
            context.CachedValues(tag, prefix, false);
            PostPre(d);
            context.BothWays();
        }

        private void CanParse(string tag, TTickType value)
        {
            context.Test1747(tag);
            // The tick type is mapped to its text before it is written.
            context.LoadBindings("val", TestBadUpdate(value));
            context.BothWays();
        }

        private string TestBadUpdate(TTickType data)
        {
            switch (data)
            {
                case TTickType.Cross: return "cross";
                case TTickType.Inside: return "in";
                case TTickType.None: return "none";
                case TTickType.Outside: return "out";
                // An unknown tick type is written as cross.
                default: return "cross";
            }
        }

        private void AddSecondary(TAxisLabelPosition data)
        {
            context.Test1747("tickLblPos");
            // The label position is mapped to its text before it is written.
            context.LoadBindings("val", ToRequestValue(data));
            context.BothWays();
        }

        private string ToRequestValue(TAxisLabelPosition data)
        {
            switch (data)
            {
                case TAxisLabelPosition.HighEnd: return "high";
                case TAxisLabelPosition.LowEnd: return "low";
                case TAxisLabelPosition.NextToAxis: return "nextTo";
                case TAxisLabelPosition.None: return "none";
                // An unknown position is written as nextTo.
                default: return "nextTo";
            }
        }

        private void MapWithRemap1(TXlsxAxisCrosses type)
        {
            // This mode value writes no crosses element.
            if (type == TXlsxAxisCrosses.e2c06e4332dbb4824ac96108eb916aae5) return;

            context.Test1747("crosses");
            // The crossing is mapped to its text before it is written.
            context.LoadBindings("val", TestQuantize(type));
            context.BothWays();
        }

        private string TestQuantize(TXlsxAxisCrosses data)
        {
            switch (data)
            {
                case TXlsxAxisCrosses.n9a42f8eed2704714b20440f46cc44ff5: return "autoZero";
                case TXlsxAxisCrosses.m490c399fe395429cbd95fa5075f082d0: return "max";
                case TXlsxAxisCrosses.c85795df8f31f468e98f733fe52240f4e: return "min";
                // This mode is filtered out in MapWithRemap1, so reaching it here means the mode
                // checks no longer match.
                case TXlsxAxisCrosses.e2c06e4332dbb4824ac96108eb916aae5: FlxMessages.ThrowException(FlxErr.ErrInternal); return "";
                // A crossing value with no case throws an internal error.
                default: FlxMessages.ThrowException(FlxErr.ErrInternal); return "";
            }
        }
		
		private void AsAttachment(TChartDataTable data)
        {
            // A null table writes no dTable element.
            if (data == null) return;

            context.Test1747("dTable");

            // The four border and key flags are written for every data table.
            ResolveForIL("showHorzBorder", data.bc3c24d1cbfaa4c91a6f4b0fa39ec16cf);
            ResolveForIL("showVertBorder", data.fa1f5cb34dccd48c88a6ac8ec45841ba1);
            ResolveForIL("showOutline", data.aca55b76f652b4a0b94b98bcaf7789e02);
            ResolveForIL("showKeys", data.p7acb49af57fe42b0bbdee705d411d913);

            // Shape and text properties come after the flags.
            PostPre(data.rb23968900b2e4d8c9b6d7539b5ff7b43);
            FindAndRemove(data.y1ded59779ebc4fe9808d62e5db96cb76);
            // Tag data is the last child of dTable.
            EnsureState(data.rc1d741de3d484f23a43bb1b49a2d9c73);

            context.BothWays();
        }

        private void StartScript(SeatUpdated data)
        {
            // A null legend writes no legend element.
            if (data == null) return;

            context.Test1747("legend");
            // legendPos is written for every legend.
            SetConstructor(data.f3098f41d408446d88b28141f02a9f016);
            // Entries are written in array order, and null entries are skipped.
            if (data.qdeb7240c1516447990f5a2e40f82cb32 != null)
            {
                for (int i = 0; i < data.qdeb7240c1516447990f5a2e40f82cb32.Length; i++)
                    DefWindowProc(data.qdeb7240c1516447990f5a2e40f82cb32[i]);
            }

            // The layout is written with a comment, and it is written even when null.
            ParseGitConfig(data.d53923075f8ff4a8fa65d476e8fe816f3, false);
            // overlay is skipped when it has no value.
            ResolveTypeOf("overlay", data.o3c6b0b2c915348cf8ffef734437eb7f9);

            PostPre(data.t9462a725687643e993147e5e94d64022);
            FindAndRemove(data.ibce233ca9ffe42f281d4d2d1a1b5e326);
            // Tag data is the last child of legend.
            EnsureState(data.p774fe5bf2f1c46c2af91916d2b1e1711);

            context.BothWays();
        }

        private void SetConstructor(TChartLegendPos data)
        {
            context.Test1747("legendPos");
            // The position is mapped to its text before it is written.
            context.LoadBindings("val", GetBlobName(data));
            context.BothWays();
        }

        private string GetBlobName(TChartLegendPos data)
        {
            switch (data)
            {
                case TChartLegendPos.Bottom: return "b";
                case TChartLegendPos.Corner: return "tr";
                case TChartLegendPos.Left: return "l";
                case TChartLegendPos.Right: return "r";
                case TChartLegendPos.Top: return "t";
                // An unknown position is written as r.
                default: return "r";
            }
        }

        private void DefWindowProc(TXlsxLegendEntry data)
        {
            // A null entry writes no legendEntry element.
            if (data == null) return;

            context.Test1747("legendEntry");

            // idx is the first child of every entry.
            DrawHandler("idx", data.v3ec458fa695e4a7f85f5cbac1a8b050b);
            // A deleted entry writes delete with val 1 and no text properties.
            if (data.x2260f20891754099bd7f7f7694406a75)
                ResolveForIL("delete", true);
            else
                FindAndRemove(data.r4d26dff9d2e6465ca4081be9c831daa8.d56f9d39649904744bef0832b57d553b8);
            // Tag data is the last child of legendEntry.
            EnsureState(data.l2190fc8e9dd1464cbd3b1e162cf44205);

            context.BothWays();
        }

        private void AddParent(TPlotEmptyCells data)
        {
            // dispBlanksAs has no null check and is written for every chart.
            context.Test1747("dispBlanksAs");

            // The mode is mapped to its text before it is written.
            context.LoadBindings("val", ForceSpace(data));

            context.BothWays();
        }

        private string ForceSpace(TPlotEmptyCells data)
        {
            switch (data)
            {
                case TPlotEmptyCells.Interpolated: return "span";
                case TPlotEmptyCells.NotPlotted: return "gap";
                case TPlotEmptyCells.Zero: return "zero";
                // An unknown mode is written as zero.
                default: return "zero";
            }
        }

        /// <summary>
        /// Properties with a null LpszClass write nothing.
        /// </summary>
        private void PostPre(TObjectProperties data)
        {
            // The same null checks guard both shape-properties writers.
            if (data == null || data.LpszClass == null) return;
            // The object from _minMax is passed with every shape-properties write.
            _writer.VaryByPolicies(_minMax.y571d259da0f44203b38f085ab6a43cc4, data);
        }

        private void TestBadDivides(TObjectProperties data)
        {
            if (data == null || data.LpszClass == null) return;
            // This path is used for the c15 shape properties of data labels.
            _writer.FocusNode(data);
        }

        private void FindAndRemove(TShapeTextBody data)
        {
            // txPr is handed to _writer whether or not the body is null.
            _writer.AsSerialized("txPr", data, true);
        }

        private void MakeConstant(bool includeWatermark, TSheetPageSetup margins, int ncopies)
        {
            // printSettings is opened here, and its contents come from _extensions.
            context.Test1747("printSettings");
            // The watermark flag, the margins and the count are passed along as they are.
            _extensions.GetPromoCodes(includeWatermark, margins, ncopies);

            context.BothWays();
        }
        
        /// <summary>
        /// An empty shape collection writes no relationship and no userShapes element. The
        /// relationship is added before the element so that its id can be used as the attribute.
        /// </summary>
        private void ResolveGetter(SparkleBackend userShapes, int counter)
        {
            // A null or empty shape collection writes no relationship and no element.
            if (userShapes == null || userShapes.Count == 0) return;

            // The part name is derived from the counter, so each chart gets its own user-shapes
            // part.
            string artifactName = TDrawingMLWriter.FindWord2(counter);

            // The relationship is added using the TmpPath from the plugin.
            context.GetSpanSafe(artifactName, Person.UriRouter, _plugin.TmpPath);
            context.Test1747("userShapes");
            // The id attribute uses the r prefix declared on the root.
            context.HasIdentifier("id", context.q53a53fe1faab494c9548fd41dde614f5, artifactName);
            context.BothWays();
        }

        private void EnsureState(TKeptXmlElementList tag)
        {
            // A null list is passed along as well; what is written for it is decided by TestCNoId.
            context.TestCNoId(tag);
        }

        internal void TestOneBoolean(string tag, bool value)
        {
            // A false value writes nothing.
            if (!value) return; 
            // The element is written with no val attribute.
            context.FindNextTool(tag, false);
            context.BothWays();
        }

        internal void ResolveTypeOf(string tag, bool? value)
        {
            // A null value writes nothing.
            if (value != null) 
                ResolveForIL(tag, value.Value);
        }

        internal void LogicalOrTest(string tag, string prefix, bool? value)
        {
            // A missing value writes nothing; otherwise BuildDialog writes it under the given
            // prefix.
            if (value.HasValue)
                BuildDialog(tag, prefix, value.Value);
        }

        /// <summary>
        /// A boolean is written as val 0 or 1, and the element is written even when the value is
        /// false.
        /// </summary>
        internal void ResolveForIL(string tag, bool value)
        {
            // This uses the current default prefix, while BuildDialog takes one explicitly, which
            // is how the c15 flags are written.
            context.FindNextTool(tag, addComment: false);
            int aux = 0;
            if (value != false)
                aux = 1;
            // For example, true is written as val 1 and false as val 0.
            context.WhatIWantToDo("val", aux);
            context.BothWays();
        }

        internal void BuildDialog(string tag, string prefix, bool value)
        {
            // The prefix is passed along, so the same flag can be written under c15.
            context.CachedValues(tag, prefix, false);
            int aux = 0;
            if (value != false)
                aux = 1;
            context.WhatIWantToDo("val", aux);
            context.BothWays();
        }

        internal void ToGraph(string tag, double? value)
        {
            // A null value writes nothing.
            if (value == null)
                return;
            context.FindNextTool(tag, addComment: false);
            // The value is written as a double.
            context.FindKey("val", value.Value);
            context.BothWays();
        }

        internal void DisplayModal(string tag, double value)
        {
            // The element is written for every call, including a value of 0.
            context.FindNextTool(tag, false);
            context.FindKey("val", value);
            context.BothWays();
        }

        internal void DrawHandler(string tag, long value)
        {
            context.FindNextTool(tag, addComment: false);
            // The value is written as a long.
            context.CreateForm("val", value);
            context.BothWays();
        }

        /// <summary>
        /// The value is clamped to the range [min, max]. For example, firstSliceAng 400 with range
        /// 0 to 360 is written as 360.
        /// </summary>
        internal void YahooFinance(string tag, int value, int min, int max)
        {
            context.FindNextTool(tag, addComment: false);
            // The lower bound is checked first, so a range with min above max ends at max.
            int aux = value;
            if (aux < min)
                aux = min;
            if (aux > max)
                aux = max;
            context.WhatIWantToDo("val", aux);
            context.BothWays();
        }

        /// <summary>
        /// Fractions are written as whole percents, rounded with Math.Round, which by default
        /// rounds halves to even. For example, 1.5 becomes 150 and 0.125 gives 12.5, which becomes
        /// 12.
        /// </summary>
        internal void ItemStar3(string tag, double value)
        {
            context.FindNextTool(tag, addComment: false);
            // Negative fractions keep their sign, so -0.25 becomes -25.
            context.WhatIWantToDo("val", (int)Math.Round(value * 100));
            context.BothWays();
        }

        /// <summary>
        /// A gap depth of 1.5 (150) is left out.
        /// </summary>
        internal void GridMouseEnter(string tag, double value)
        {
            // The check is an exact comparison, so only 1.5 itself is left out.
            if (value != 1.5)
                ItemStar3(tag, value);
        }

        internal void DeleteDB(string tag, double value)
        {
            // No default is filtered here, so a value of 0 is written as 0.
            ItemStar3(tag, value);
        }
       
    }
}

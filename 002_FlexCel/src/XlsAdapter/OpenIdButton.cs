/*
 * Converts one chart series between the public ChartSeries object and the xlsx-side parts held in
 * this class: a title in Tx, a value reader, a category reference, and a list of per-point
 * options. ListChangesets builds those parts from a ChartSeries, and Singularize reads them back,
 * turning formulas into text and rebuilding cached values into arrays. The parts are shared state
 * for both directions. The overrides forward each sheet operation to every non-null part after the
 * base class has run it. Subclasses add behaviour through the abstract option hooks and the empty
 * GetConstructor and ReadUInt16 hooks.
 */
using System;
using FlexCel.Core;
using System.Collections.Generic;

namespace FlexCel.XlsAdapter
{
    internal abstract class OpenIdButton : TXlsxChartSeries
    {
        /// <summary>
        /// Category data. ListChangesets sets it to null or to a formula, numeric-cache or
        /// text-cache form, and LastSearch2 switches on its kind when reading back.
        /// </summary>
        internal FindByCommand cfeb7fb3c67ef485ca0d2c00ab2c92578;
        /// <summary>
        /// Value part built by AddHorzJoin. Its boolean flag tells ParseNumber whether to evaluate
        /// the formula or rebuild the cached points.
        /// </summary>
        internal WrappingReader lc3996245170b4d14ac3fbb1dd53a6258;
        /// <summary>
        /// String reference part that is copied and forwarded like the others. The conversion
        /// methods here neither set nor read it.
        /// </summary>
        internal TXlsxStringRef ye379f7d438bb4fe1a604255bae35b7b3;
        /// <summary>
        /// Another part that is copied and forwarded alongside the others. The conversion methods
        /// here neither set nor read it.
        /// </summary>
        internal LinqTypeHelper yae77d55f57364da2872d6b4d48360b3f;
        /// <summary>
        /// Per-point option list. AfterRender fills it with one Examples entry per point key, and
        /// CheckSetupPage turns those entries back into ChartSeriesOptions.
        /// </summary>
        internal ULongLiteral c593d5fcafb24454a979fe47426519b14;
        /// <summary>
        /// Supplies the whole-series options that CheckSetupPage stores under key -1, after all
        /// per-point entries have been written.
        /// </summary>
        protected abstract ChartSeriesOptions ShouldBeSameAs();
        /// <summary>
        /// Supplies the first flag for every per-point ChartSeriesMiscOptions that GetTextOrSpeak
        /// builds.
        /// </summary>
        protected abstract bool GetContent();
        /// <summary>
        /// Receives the SmoothedLines value from HueSaturation. It is called once per point that
        /// has misc options, so the last point enumerated decides the final value.
        /// </summary>
        protected abstract void SetLastEpoch(bool value);

        /// <summary>
        /// Copies the series into target, which must be an OpenIdButton or the casts throw
        /// InvalidCastException. A part that is null here is skipped, so target keeps whatever
        /// value it already held for that field.
        /// </summary>
        public override void TestEditHue2(TXlsxChartSeries target)
        {
            // The base copy runs first so shared series state is in place before the parts of this
            // type are copied over it.
            base.TestEditHue2(target);
            if (cfeb7fb3c67ef485ca0d2c00ab2c92578 != null)
                ((OpenIdButton)target).cfeb7fb3c67ef485ca0d2c00ab2c92578 = cfeb7fb3c67ef485ca0d2c00ab2c92578.TryReadAt();
            if (lc3996245170b4d14ac3fbb1dd53a6258 != null)
                ((OpenIdButton)target).lc3996245170b4d14ac3fbb1dd53a6258 = lc3996245170b4d14ac3fbb1dd53a6258.GetDirective();
            if (ye379f7d438bb4fe1a604255bae35b7b3 != null)
                ((OpenIdButton)target).ye379f7d438bb4fe1a604255bae35b7b3 = ye379f7d438bb4fe1a604255bae35b7b3.RemoveItemRec();
            if (yae77d55f57364da2872d6b4d48360b3f != null)
                ((OpenIdButton)target).yae77d55f57364da2872d6b4d48360b3f = yae77d55f57364da2872d6b4d48360b3f.CompleteAsync();
            if (c593d5fcafb24454a979fe47426519b14 != null)
                ((OpenIdButton)target).c593d5fcafb24454a979fe47426519b14 = c593d5fcafb24454a979fe47426519b14.CheckAll();
        }

        /// <summary>
        /// Passes the range, row count, column count and copy context first to the base class and
        /// then to each non-null part among categories, values and the two extra parts. The
        /// per-point option list is not passed.
        /// </summary>
        internal override void SafeGet(TXlsCellRange cellRange, int rowCount, int colCount, TCopyContext sheetInfo)
        {
            base.SafeGet(cellRange, rowCount, colCount, sheetInfo);
            if (cfeb7fb3c67ef485ca0d2c00ab2c92578 != null)
                cfeb7fb3c67ef485ca0d2c00ab2c92578.UpdateReserved(cellRange, rowCount, colCount, sheetInfo);
            if (lc3996245170b4d14ac3fbb1dd53a6258 != null)
                lc3996245170b4d14ac3fbb1dd53a6258.ShouldHave(cellRange, rowCount, colCount, sheetInfo);
            if (ye379f7d438bb4fe1a604255bae35b7b3 != null)
                ye379f7d438bb4fe1a604255bae35b7b3.SetFlag(cellRange, rowCount, colCount, sheetInfo);
            if (yae77d55f57364da2872d6b4d48360b3f != null)
                yae77d55f57364da2872d6b4d48360b3f.ApplyWrappers(cellRange, rowCount, colCount, sheetInfo);
        }

        /// <summary>
        /// Same fan-out as SafeGet: the base class first, then each non-null part with the same
        /// four arguments.
        /// </summary>
        internal override void Ordering(TXlsCellRange cellRange, int rowCount, int colCount, TCopyContext sheetInfo)
        {
            base.Ordering(cellRange, rowCount, colCount, sheetInfo);
            if (cfeb7fb3c67ef485ca0d2c00ab2c92578 != null)
                cfeb7fb3c67ef485ca0d2c00ab2c92578.WriteItems(cellRange, rowCount, colCount, sheetInfo);
            if (lc3996245170b4d14ac3fbb1dd53a6258 != null)
                lc3996245170b4d14ac3fbb1dd53a6258.ImportField(cellRange, rowCount, colCount, sheetInfo);
            if (ye379f7d438bb4fe1a604255bae35b7b3 != null)
                ye379f7d438bb4fe1a604255bae35b7b3.IsModule(cellRange, rowCount, colCount, sheetInfo);
            if (yae77d55f57364da2872d6b4d48360b3f != null)
                yae77d55f57364da2872d6b4d48360b3f.ScaffoldAction(cellRange, rowCount, colCount, sheetInfo);
        }

        /// <summary>
        /// Passes an old and new name pair to the base class and then to each non-null part. This
        /// lets references held in the title, values and categories follow the same change.
        /// </summary>
        internal override void StoreResult(string oldName, string newName)
        {
            base.StoreResult(oldName, newName);
            if (cfeb7fb3c67ef485ca0d2c00ab2c92578 != null)
                cfeb7fb3c67ef485ca0d2c00ab2c92578.AreCompatible(oldName, newName);
            if (lc3996245170b4d14ac3fbb1dd53a6258 != null)
                lc3996245170b4d14ac3fbb1dd53a6258.HidesByName(oldName, newName);
            if (ye379f7d438bb4fe1a604255bae35b7b3 != null)
                ye379f7d438bb4fe1a604255bae35b7b3.ToDescription(oldName, newName);
            if (yae77d55f57364da2872d6b4d48360b3f != null)
                yae77d55f57364da2872d6b4d48360b3f.GetGenerator(oldName, newName);
        }

        /// <summary>
        /// Hands the copy context to the base class and then to each non-null part, in the same
        /// fixed order as the other fan-out methods.
        /// </summary>
        internal override void ProcessHeaders(TCopyContext sheetInfo)
        {
            base.ProcessHeaders(sheetInfo);
            if (cfeb7fb3c67ef485ca0d2c00ab2c92578 != null)
                cfeb7fb3c67ef485ca0d2c00ab2c92578.ConvertEvent(sheetInfo);
            if (lc3996245170b4d14ac3fbb1dd53a6258 != null)
                lc3996245170b4d14ac3fbb1dd53a6258.AddResource(sheetInfo);
            if (ye379f7d438bb4fe1a604255bae35b7b3 != null)
                ye379f7d438bb4fe1a604255bae35b7b3.IntValueBasic(sheetInfo);
            if (yae77d55f57364da2872d6b4d48360b3f != null)
                yae77d55f57364da2872d6b4d48360b3f.ReduceBigInt(sheetInfo);
        }

        /// <summary>
        /// Parameterless fan-out that calls the base class first, then each non-null part in turn.
        /// </summary>
        internal override void EscapeHtml()
        {
            base.EscapeHtml();
            if (cfeb7fb3c67ef485ca0d2c00ab2c92578 != null)
                cfeb7fb3c67ef485ca0d2c00ab2c92578.PopOnBigWorks();
            if (lc3996245170b4d14ac3fbb1dd53a6258 != null)
                lc3996245170b4d14ac3fbb1dd53a6258.AcquireReader();
            if (ye379f7d438bb4fe1a604255bae35b7b3 != null)
                ye379f7d438bb4fe1a604255bae35b7b3.AsyncStepInto();
            if (yae77d55f57364da2872d6b4d48360b3f != null)
                yae77d55f57364da2872d6b4d48360b3f.AppendCount();
        }

        /// <summary>
        /// Sends the two indexes and the copy context through the base class and then to each
        /// non-null part.
        /// </summary>
        internal override void LogTest(int firstIndex, int secondIndex, TCopyContext sheetInfo)
        {
            base.LogTest(firstIndex, secondIndex, sheetInfo);
            if (cfeb7fb3c67ef485ca0d2c00ab2c92578 != null)
                cfeb7fb3c67ef485ca0d2c00ab2c92578.BuildObject(firstIndex, secondIndex, sheetInfo);
            if (lc3996245170b4d14ac3fbb1dd53a6258 != null)
                lc3996245170b4d14ac3fbb1dd53a6258.AddArguments(firstIndex, secondIndex, sheetInfo);
            if (ye379f7d438bb4fe1a604255bae35b7b3 != null)
                ye379f7d438bb4fe1a604255bae35b7b3.OnEmit(firstIndex, secondIndex, sheetInfo);
            if (yae77d55f57364da2872d6b4d48360b3f != null)
                yae77d55f57364da2872d6b4d48360b3f.MatchThis(firstIndex, secondIndex, sheetInfo);
        }


        /// <summary>
        /// Returns true as soon as the base class or any non-null part reports true. Later parts
        /// are not asked once an earlier one answers true, and the method returns false only when
        /// every check fails.
        /// </summary>
        internal override bool WriteIndent()
        {
            if (base.WriteIndent())
                return true;
            if (cfeb7fb3c67ef485ca0d2c00ab2c92578 != null && cfeb7fb3c67ef485ca0d2c00ab2c92578.CreateTeam())
                return true;
            if (lc3996245170b4d14ac3fbb1dd53a6258 != null && lc3996245170b4d14ac3fbb1dd53a6258.TestWhereB())
                return true;
            if (ye379f7d438bb4fe1a604255bae35b7b3 != null && ye379f7d438bb4fe1a604255bae35b7b3.RecenterView())
                return true;

            if (yae77d55f57364da2872d6b4d48360b3f != null && yae77d55f57364da2872d6b4d48360b3f.CanMatch())
                return true;
            return false;
        }

        /// <summary>
        /// Loads this series from a public ChartSeries and replaces the title, values and
        /// categories each time it is called. Per-point options are replaced only when
        /// series.Options is non-null, and the error bars always go to the ReadUInt16 hook.
        /// </summary>
        public override void ListChangesets(ExcelFile xls, int sheet, ChartSeries series, int seriesIndex)
        {
            Tx = null;
            if (series.TitleDefinition != null)
            {
                // The title is written as either a formula reference or literal text, never both.
                Tx = new ResultPair();
                // A title that begins with "=" after trimming is parsed as a formula, except a lone
                // quoted text (="Name"), which is the literal text as xlsx holds it (c:v, not c:f).
                // Any other title is stored as literal text.
                string title = series.TitleDefinition.Trim();
                // Example: ="A""B" gives inner text A""B, which has no stray quote once "" pairs
                // are removed, so it counts as quoted and is stored as A"B. ="A"&"B" has a stray
                // quote in its inner text, so it goes through as a formula. ="" has an empty inner
                // text and is stored as an empty literal.
                bool quoted = title.Length > 2 && title.StartsWith("=\"") && title.EndsWith("\"") && !title.Substring(2, title.Length - 3).Replace("\"\"", "").Contains("\"");
                if (title.StartsWith("=") && !quoted)
                {
                    Tx.ncfc1f966a55e41a69789ee4d2569dafb = new TXlsxStringRef();
                    Tx.ncfc1f966a55e41a69789ee4d2569dafb.i4b374617dd714d5a92368b5fb777c1da = ReadNativeType(xls, sheet, series.TitleDefinition);
                }
                else
                {
                    // Quoted titles store the unescaped inner text of the trimmed title. Any other
                    // literal keeps the untrimmed TitleDefinition exactly as given.
                    Tx.rf985c87dcec1420ba20cb80c3d437e1d = quoted ? title.Substring(2, title.Length - 3).Replace("\"\"", "\"") : series.TitleDefinition;
                }
            }
            // The value part is always rebuilt. AddHorzJoin prefers DataDefinition and falls back
            // to DataValues.
            lc3996245170b4d14ac3fbb1dd53a6258 = AddHorzJoin(xls,
                sheet,
                series.DataDefinition,
                series.DataValues,
                series.DataFormats);
            // Category priority: a non-empty CategoriesDefinition becomes a formula, otherwise
            // CategoriesValues become a numeric cache when CreateTables accepts them, or a text
            // cache when it does not. With neither present the field stays null.
            cfeb7fb3c67ef485ca0d2c00ab2c92578 = null;
            if (!string.IsNullOrEmpty(series.CategoriesDefinition))
            {
                cfeb7fb3c67ef485ca0d2c00ab2c92578 = new FindByCommand(TXlsxCategoryDataKind.o383423224a4b48bf9645884e8c7b4480);
                cfeb7fb3c67ef485ca0d2c00ab2c92578.ab4386d26421541469c36793c210fb47a = new TXlsxNumberRef();
                ((TXlsxNumberRef)cfeb7fb3c67ef485ca0d2c00ab2c92578.ab4386d26421541469c36793c210fb47a).aa5d056dca681436fa57a4de5f42958b2 = new CancelStrings();
                // Only the formula is stored here. The empty numeric cache created just above
                // holds no points.
                cfeb7fb3c67ef485ca0d2c00ab2c92578.ab4386d26421541469c36793c210fb47a.i4b374617dd714d5a92368b5fb777c1da = ReadNativeType(xls, sheet, series.CategoriesDefinition);
            }
            else if (series.CategoriesValues != null)
            {
                if (TXlsxChartWriter.CreateTables(series.CategoriesValues))
                {
                    cfeb7fb3c67ef485ca0d2c00ab2c92578 = new FindByCommand(TXlsxCategoryDataKind.s7702ca9f8ef642ccabbb6d8c3739dae6);
                    cfeb7fb3c67ef485ca0d2c00ab2c92578.ab4386d26421541469c36793c210fb47a = new TXlsxNumberRef();
                    TXlsxNumberRef numCategories = (TXlsxNumberRef)cfeb7fb3c67ef485ca0d2c00ab2c92578.ab4386d26421541469c36793c210fb47a;
                    numCategories.aa5d056dca681436fa57a4de5f42958b2 = new CancelStrings();
                    // One cache point per value. Each point's index equals its array position, so
                    // ApplyAndSwap later rebuilds the array with no gaps.
                    numCategories.aa5d056dca681436fa57a4de5f42958b2.vfbb1ebbdac2e42f0a64a634372cbd3d7 = new GivenCodeThen[series.CategoriesValues.Length];
                    for (int i = 0; i < series.CategoriesValues.Length; i++)
                    {
                        numCategories.aa5d056dca681436fa57a4de5f42958b2.vfbb1ebbdac2e42f0a64a634372cbd3d7[i] = new GivenCodeThen();
                        numCategories.aa5d056dca681436fa57a4de5f42958b2.vfbb1ebbdac2e42f0a64a634372cbd3d7[i].m6e786664f4854896befe0a80d6c48dfc = i;
                        // Values are converted against the workbook's 1904 date setting, so a date
                        // category becomes the number that matches that date system.
                        numCategories.aa5d056dca681436fa57a4de5f42958b2.vfbb1ebbdac2e42f0a64a634372cbd3d7[i].z99341dc423f24bb89b71bce511b523dd = TExcelTypes.ConvertToAllowedObject(series.CategoriesValues[i], xls.OptionsDates1904);
                        // The number format goes on the matching category point; i must be within
                        // the category formats array.
                        if (series.CategoriesFormats != null && series.CategoriesFormats.Length > i)
                        {
                            // The format comes from the same position in CategoriesFormats. A
                            // shorter or null formats array leaves the remaining points without a
                            // format.
                            numCategories.aa5d056dca681436fa57a4de5f42958b2.vfbb1ebbdac2e42f0a64a634372cbd3d7[i].n82455829b5e14bceb47d1b9b973a4d46 = series.CategoriesFormats[i];
                        }
                    }
                }
                else if (series.CategoriesValues != null)
                {
                    // Text fallback: every category value is turned into a string with ValueToText
                    // and stored in a string cache point whose index is its position.
                    cfeb7fb3c67ef485ca0d2c00ab2c92578 = new FindByCommand(TXlsxCategoryDataKind.wf76c3b9f30ca4439ad095e4f10eb8df2);
                    cfeb7fb3c67ef485ca0d2c00ab2c92578.ab4386d26421541469c36793c210fb47a = new TXlsxStringRef();
                    TXlsxStringRef textCategories = (TXlsxStringRef)cfeb7fb3c67ef485ca0d2c00ab2c92578.ab4386d26421541469c36793c210fb47a;
                    textCategories.q1739ba4c6da441dc90069093ead0eab7 = new SquaresBrush();
                    textCategories.q1739ba4c6da441dc90069093ead0eab7.yc149c939d79a4197b81cf72d5ddf7a43 = new TXlsxStringCachePoint[series.CategoriesValues.Length];
                    for (int i = 0; i < series.CategoriesValues.Length; i++)
                    {
                        textCategories.q1739ba4c6da441dc90069093ead0eab7.yc149c939d79a4197b81cf72d5ddf7a43[i] = new TXlsxStringCachePoint();
                        textCategories.q1739ba4c6da441dc90069093ead0eab7.yc149c939d79a4197b81cf72d5ddf7a43[i].t0cc9cecfbc0d4ed28a049dbc762f6001 = i;
                        textCategories.q1739ba4c6da441dc90069093ead0eab7.yc149c939d79a4197b81cf72d5ddf7a43[i].c1a0415904c2f458087b748c7568a0a4d = FlexCel.Core.ReactiveList.ValueToText(series.CategoriesValues[i]);
                    }
                }
            }


            if (series.Options != null)
            {
                // Turns the options dictionary into the shape properties and per-point entries
                // used later by CheckSetupPage.
                AfterRender(series.Options);
            }
            // Hook for error bars. It does nothing here and is called even when both error-bar
            // arguments are null.
            ReadUInt16(xls, sheet, series.HorizontalErrorBars, series.VerticalErrorBars);

            // A negative seriesIndex leaves both stored index fields as they were. A non-negative
            // one sets both to the same value.
            if (seriesIndex >= 0)
            {
                td115f3aaa312462984fdd5fb5ea3ade0 = seriesIndex;
                w5b5b2eaee6f747bebc749ede271d1963 = seriesIndex;
            }
        }
        /// <summary>
        /// Builds a value reader with a numeric reference. A non-empty definition wins and sets the
        /// flag to true. Otherwise, non-null values fill the cache and set the flag to false. When
        /// both are absent, the cache stays empty and the flag is not assigned here.
        /// </summary>
        internal static WrappingReader AddHorzJoin(ExcelFile xls, int sheet, string definition, object[] values, string[] formats)
        {
            WrappingReader reader = new WrappingReader();
            reader.lac8939332644404c952d629907ba7d68 = new TXlsxNumberRef();
            reader.lac8939332644404c952d629907ba7d68.aa5d056dca681436fa57a4de5f42958b2 = new CancelStrings();

            if (!string.IsNullOrEmpty(definition))
            {
                // Only the parsed formula is kept. The values argument is ignored whenever a
                // definition is present.
                reader.lac8939332644404c952d629907ba7d68.i4b374617dd714d5a92368b5fb777c1da = ReadNativeType(xls, sheet, definition);
                reader.r545f07f5fb114ea7bdbd8a4ae8ff4bed = true;
            }
            else if (values != null)
            {
                reader.r545f07f5fb114ea7bdbd8a4ae8ff4bed = false;
                reader.lac8939332644404c952d629907ba7d68.aa5d056dca681436fa57a4de5f42958b2.vfbb1ebbdac2e42f0a64a634372cbd3d7 = new GivenCodeThen[values.Length];
                for (int i = 0; i < values.Length; i++)
                {
                    reader.lac8939332644404c952d629907ba7d68.aa5d056dca681436fa57a4de5f42958b2.vfbb1ebbdac2e42f0a64a634372cbd3d7[i] = new GivenCodeThen();
                    reader.lac8939332644404c952d629907ba7d68.aa5d056dca681436fa57a4de5f42958b2.vfbb1ebbdac2e42f0a64a634372cbd3d7[i].m6e786664f4854896befe0a80d6c48dfc = i;
                    // Values are converted using the workbook's 1904 date setting before the
                    // numeric check below.
                    reader.lac8939332644404c952d629907ba7d68.aa5d056dca681436fa57a4de5f42958b2.vfbb1ebbdac2e42f0a64a634372cbd3d7[i].z99341dc423f24bb89b71bce511b523dd = TExcelTypes.ConvertToAllowedObject(values[i], xls.OptionsDates1904);
                    // The numeric cache holds only doubles. Anything the conversion leaves as a
                    // non-double, such as text or a boolean, is replaced by 0.0, so values {1.5,
                    // "x"} become cache points 1.5 and 0.0.
                    if (!(reader.lac8939332644404c952d629907ba7d68.aa5d056dca681436fa57a4de5f42958b2.vfbb1ebbdac2e42f0a64a634372cbd3d7[i].z99341dc423f24bb89b71bce511b523dd is double))
                        reader.lac8939332644404c952d629907ba7d68.aa5d056dca681436fa57a4de5f42958b2.vfbb1ebbdac2e42f0a64a634372cbd3d7[i].z99341dc423f24bb89b71bce511b523dd = 0.0;
                    // Formats pair up with values by position. Any extra values beyond the formats
                    // array get no format.
                    if (formats != null && formats.Length > i)
                    {
                        reader.lac8939332644404c952d629907ba7d68.aa5d056dca681436fa57a4de5f42958b2.vfbb1ebbdac2e42f0a64a634372cbd3d7[i].n82455829b5e14bceb47d1b9b973a4d46 = formats[i];
                    }
                }
            }
            return reader;
        }

        /// <summary>
        /// Key -1 carries options for the whole series and goes through Open16 into SpPr. Every
        /// other key becomes one Examples entry that records the key as its point index. Null
        /// values are skipped entirely.
        /// </summary>
        private void AfterRender(TSeriesOptionsList options)
        {
            List<Examples> examples = new List<Examples>();
            foreach (KeyValuePair<int, ChartSeriesOptions> kvp in options)
            {
                if (kvp.Value == null) continue;
                if (kvp.Key == -1)
                {
                    Open16(kvp.Value);
                    continue;
                }

                examples.Add(new Examples());
                Examples fillInfo = examples[examples.Count - 1];

                fillInfo.x0af58cc5027c45a2b58188f92963f2d4 = kvp.Key;
                // Fill and line options are merged into the same properties object through ref,
                // because OnConnection creates it only once.
                ParseMetadata(kvp.Value, ref fillInfo.fd72c32ad5ff649e39e82675c214cdcfa);
                TaggedTrace(kvp.Value, fillInfo);
                ContainsPath(kvp.Value, ref fillInfo.fd72c32ad5ff649e39e82675c214cdcfa);
                InheritTypes(kvp.Value, fillInfo);
                // Marker options go to their own field. The helper replaces that field whenever
                // MarkerOptions is present.
                TestSort(kvp.Value, ref fillInfo.f100c418c16294e68b17f95929a25a28a);

                HueSaturation(kvp.Value, fillInfo);
            }
            // The list is rebuilt from scratch, so options from an earlier call do not survive. A
            // dictionary holding only key -1 yields an empty list.
            c593d5fcafb24454a979fe47426519b14 = new ULongLiteral();
            c593d5fcafb24454a979fe47426519b14.b5d3a479ecb8a4f909b38680e031f2cf4 = examples.ToArray();
        }

        /// <summary>
        /// Copies InvertNegativeValues only when fill options exist. Otherwise the entry keeps its
        /// default value.
        /// </summary>
        private static void TaggedTrace(ChartSeriesOptions options, Examples info)
        {
            if (options.FillOptions != null)
            {
                info.qeb28db2c91bb445793df0c7134f0d3c8 = options.FillOptions.InvertNegativeValues;
            }
        }
        /// <summary>
        /// Copies the 3D bubble flag into the entry and passes the smoothed-line flag to the
        /// abstract SetLastEpoch hook.
        /// </summary>
        private void HueSaturation(ChartSeriesOptions options, Examples info)
        {
            if (options.MiscOptions != null)
            {
                info.s8d00ea95d5dd48b788dc47bc4570ae32 = options.MiscOptions.Bubbles3D;
                SetLastEpoch(options.MiscOptions.SmoothedLines);
            }
        }

        /// <summary>
        /// When marker options exist, replaces marker with a new object. The marker's shape
        /// properties get a fill, a border line, a type, a size and an automatic-shape flag.
        /// </summary>
        protected static void TestSort(ChartSeriesOptions options, ref DeviceRequest marker)
        {
            if (options.MarkerOptions != null)
            {
                marker = new DeviceRequest();
                OnConnection(ref marker.u89265877e1ee4c089b6beaaffd5c9aa6);
                if (options.MarkerOptions.Fill != null)
                {

                    // The first argument is false only when the fill is a TNoFill. The fill style
                    // stored is the result of Clone, not the caller's object.
                    marker.u89265877e1ee4c089b6beaaffd5c9aa6.FnDo15 = new TShapeFill(!(options.MarkerOptions.Fill is TNoFill), (TFillStyle)options.MarkerOptions.Fill.Clone());
                }
                if (options.MarkerOptions.LineFormat != null && options.MarkerOptions.LineFormat.Line != null)
                {
                    marker.u89265877e1ee4c089b6beaaffd5c9aa6.LayoutHeight = options.MarkerOptions.LineFormat.Line.Clone();
                }

                marker.e5166e38d25e549838ca98b7c97f34af5 = options.MarkerOptions.MarkerType;
                // The size is divided by 20 when stored, and ProcessNext multiplies it by 20 when
                // reading back, so a size of 140 is stored as 7 and returns as 140.
                marker.id92ce64881cd4190a34672532d6cb762 = options.MarkerOptions.MarkerSize / 20;
                marker.o7bb6795c350c4ab6a4247bbc28a4ac6b = options.MarkerOptions.AutomaticShape;
            }
        }
        /// <summary>
        /// Only a positive SliceDistance is recorded. Zero or a negative value leaves the field
        /// null, so IndentLine later returns no pie options.
        /// </summary>
        private static void InheritTypes(ChartSeriesOptions options, Examples info)
        {
            if (options.PieOptions != null && options.PieOptions.SliceDistance > 0)
            {
                info.pd399440798de4003af21003df0d089d1 = options.PieOptions.SliceDistance;
            }
        }
        /// <summary>
        /// Applies the series line to the border of props, creating props first when LineOptions
        /// exists even if its Line is null.
        /// </summary>
        private static void ContainsPath(ChartSeriesOptions options, ref TObjectProperties props)
        {
            if (options.LineOptions != null)
            {
                OnConnection(ref props);
                if (options.LineOptions.Line != null)
                {
                    props.ShapeBorder = options.LineOptions.Line.Clone();
                }
            }
        }
        /// <summary>
        /// Copies the inverted fill and normal fill into props. Props is created whenever
        /// FillOptions is present, even when both fills are null.
        /// </summary>
        private static void ParseMetadata(ChartSeriesOptions options, ref TObjectProperties props)
        {
            if (options.FillOptions != null)
            {
                OnConnection(ref props);
                if (options.FillOptions.InvertedFill != null)
                {
                    props.AnalyzedMethod = options.FillOptions.InvertedFill.Clone();
                }
                if (options.FillOptions.Fill != null)
                {
                    props.FnDo15 = options.FillOptions.Fill.Clone();
                }
            }
        }
        /// <summary>
        /// Creates props with an empty shape options list only when it is null. Existing properties
        /// are left untouched, so several helpers can each add their part to the same object.
        /// </summary>
        public static void OnConnection(ref TObjectProperties props)
        {
            if (props != null) return;
            props = new TObjectProperties();
            props.LpszClass = new TShapeProperties();
            props.LpszClass.ShapeOptions = new TShapeOptionList();
        }

        /// <summary>
        /// Builds a new ChartSeries from the stored parts. getDefinitions yields formula text,
        /// getValues yields evaluated or cached values with formats, and getOptions fills the
        /// options list. The series indexes and the GetConstructor hook are applied no matter which
        /// flags are set.
        /// </summary>
        public override ChartSeries Singularize(ExcelFile xls, TCellList names, int sheet, bool getDefinitions, bool getValues, bool getOptions, double factor, FermionTerm formulaOptions, bool includeHidden, int chartOptionsIndex)
        {
            ChartSeries r = new ChartSeries();
            // Starts as true and is passed by ref through the title, value and category reads, so
            // each read can clear it. The category array shape later depends on its final value.
            bool textAll = true;

            if (Tx != null)
            {
                if (getDefinitions)
                {
                    if (Tx.ncfc1f966a55e41a69789ee4d2569dafb != null)
                    {
                        // A formula title becomes text. A literal title is returned as stored.
                        r.TitleDefinition = PseudoClass(Tx.ncfc1f966a55e41a69789ee4d2569dafb.i4b374617dd714d5a92368b5fb777c1da, names, formulaOptions);
                    }
                    else
                    {
                        r.TitleDefinition = Tx.rf985c87dcec1420ba20cb80c3d437e1d;
                    }
                }

                if (getValues)
                {
                    string[] titleFormat;
                    // ReadCss returns either the cells the title formula points to or a single
                    // element holding the literal title.
                    var titles = ReadCss(xls, sheet, true, out titleFormat, ref textAll, includeHidden);
                    if (titles != null && titles.Length > 0)
                    {
                        System.Text.StringBuilder sb = new System.Text.StringBuilder();
                        for (int i = 0; i < titles.Length; i++)
                        {
                            if (i > 0) sb.Append(' ');
                            // Each title value is formatted with the format at its own position. A
                            // missing or shorter formats array gives an empty format.
                            string fmt = titleFormat == null || i >= titleFormat.Length ? string.Empty : titleFormat[i];
                            TUIColor color = TUIColor.Empty;
                            // Formatted values are joined with single spaces, so two title cells
                            // become one string like "Q1 Sales".
                            sb.Append((string)TFlxNumberFormat.AliasedType(titles[i], fmt, ref color, xls, false, "#######"));
                        }
                        r.TitleValue = sb.ToString();
                    }
                }
            }

            if (lc3996245170b4d14ac3fbb1dd53a6258 != null)
            {
                if (getDefinitions && lc3996245170b4d14ac3fbb1dd53a6258.lac8939332644404c952d629907ba7d68 != null)
                {
                    if (lc3996245170b4d14ac3fbb1dd53a6258.r545f07f5fb114ea7bdbd8a4ae8ff4bed)
                    {
                        r.DataDefinition = PseudoClass(lc3996245170b4d14ac3fbb1dd53a6258.lac8939332644404c952d629907ba7d68.i4b374617dd714d5a92368b5fb777c1da, names, formulaOptions);
                    }
                    else
                    {
                        // Data held only as cached values has no definition to report, so it is
                        // reported as null.
                        r.DataDefinition = null;
                    }
                }

                if (getValues)
                {
                    string[] dataFormat;
                    bool hidden;
                    // The values come from the formula or from the cache, depending on the value
                    // part's flag. Their formats and the hidden state come back through the out
                    // parameters.
                    r.DataValues = ParseNumber(lc3996245170b4d14ac3fbb1dd53a6258, xls, sheet, true, out dataFormat, ref textAll, includeHidden, out hidden);
                    r.DataFormats = dataFormat;
                    r.DataValuesHidden = hidden;
                }
            }

            if (cfeb7fb3c67ef485ca0d2c00ab2c92578 != null)
            {
                if (getDefinitions && cfeb7fb3c67ef485ca0d2c00ab2c92578.ab4386d26421541469c36793c210fb47a != null)
                {
                    // Only the three formula-based kinds have a definition. The cached numeric and
                    // text kinds report null.
                    switch (cfeb7fb3c67ef485ca0d2c00ab2c92578.k75de93b216374e19a60378776065cb4c)
                    {
                        case TXlsxCategoryDataKind.wb503cf0a4b194751be21cc548cc9bb5f:
                        case TXlsxCategoryDataKind.zad67ad4a0144430084233923613e4ad0:
                        case TXlsxCategoryDataKind.o383423224a4b48bf9645884e8c7b4480:
                            r.CategoriesDefinition = PseudoClass(cfeb7fb3c67ef485ca0d2c00ab2c92578.ab4386d26421541469c36793c210fb47a.i4b374617dd714d5a92368b5fb777c1da, names, formulaOptions);
                            break;
                        default:
                            r.CategoriesDefinition = null;
                            break;
                    }

                }

                if (getValues)
                {
                    string[] catFormat;
                    bool catHidden;
                    // The category array read below has to start from textAll as it was before the
                    // first category read. This copy keeps that value, because the first read may
                    // clear textAll.
                    bool temp = textAll;

                    // The first read returns a plain object array and writes its formats and the
                    // hidden state through the out parameters.
                    r.CategoriesValues = (object[])LastSearch2(xls, sheet, true, out catFormat, ref textAll, includeHidden, out catHidden, false);
                    r.CategoriesFormats = catFormat;
                    string[] catFormatOrig;
                    // The second read requests array form. Its result and formats go to Rotl32 and
                    // EqualKey along with the text flag gathered so far.
                    r.CategoriesValuesArray = TChartLinkRecord.Rotl32(textAll, LastSearch2(xls, sheet, true, out catFormatOrig, ref temp, includeHidden, out catHidden, true));
                    r.CategoriesFormatsArray = TChartLinkRecord.EqualKey(!textAll, r.CategoriesValuesArray, catFormatOrig);
                }
            }

            r.ChartOptionsIndex = chartOptionsIndex;
            // Both casts are checked, so an index above int.MaxValue throws OverflowException
            // instead of wrapping.
            r.SeriesIndex = checked((int)td115f3aaa312462984fdd5fb5ea3ade0);
            r.SeriesNumber = checked((int)w5b5b2eaee6f747bebc749ede271d1963);

            if (getOptions)
            {
                // Writes into the Options object of the new series, so per-point entries and the
                // key -1 entry land there.
                CheckSetupPage(r.Options);
            }
            // Lets a subclass add type-specific data. It runs last so the subclass sees every
            // field already filled.
            GetConstructor(r, xls, sheet, names, formulaOptions);

            return r;
        }

        /// <summary>
        /// Empty by default. Subclasses override it to copy their own data into the resulting
        /// series.
        /// </summary>
        protected virtual void GetConstructor(ChartSeries series, ExcelFile xls, int sheet, TCellList names, FermionTerm formulaOptions)
        {
        }

        /// <summary>
        /// Empty by default. Subclasses that support error bars override it to store them.
        /// </summary>
        protected virtual void ReadUInt16(ExcelFile xls, int sheet, TChartErrorBars horizontalErrorBars, TChartErrorBars verticalErrorBars)
        {
        }

        /// <summary>
        /// Adds an entry for every stored point whose index fits in 0 through int.MaxValue - 1.
        /// Entries out of that range, and null entries, are skipped. After that, key -1 always gets
        /// the result of ShouldBeSameAs.
        /// </summary>
        protected void CheckSetupPage(TSeriesOptionsList options)
        {
            if (c593d5fcafb24454a979fe47426519b14 != null)
            {
                foreach (Examples ex in c593d5fcafb24454a979fe47426519b14.b5d3a479ecb8a4f909b38680e031f2cf4)
                {
                    if (ex != null && ex.x0af58cc5027c45a2b58188f92963f2d4 >= 0 && ex.x0af58cc5027c45a2b58188f92963f2d4 < int.MaxValue)
                    {
                        options[(int)ex.x0af58cc5027c45a2b58188f92963f2d4] = BuildHeader(GetContent(), (int)ex.x0af58cc5027c45a2b58188f92963f2d4, ex);
                    }
                }
            }
            options[-1] = ShouldBeSameAs();
        }
        /// <summary>
        /// Applies whole-series fill and line options to SpPr. Fill goes first, and the line is
        /// added to the same properties object.
        /// </summary>
        protected virtual void Open16(ChartSeriesOptions options)
        {
            ParseMetadata(options, ref SpPr);
            ContainsPath(options, ref SpPr);
        }

        /// <summary>
        /// Combines the fill, line, pie, marker and misc options of one point into a
        /// ChartSeriesOptions keyed by its index. Each part is null where that point recorded
        /// nothing.
        /// </summary>
        private ChartSeriesOptions BuildHeader(bool autoFlag, int index, Examples info)
        {
            return ChartSeriesOptions.BinaryRead(index, AddTaskAsync(info.fd72c32ad5ff649e39e82675c214cdcfa, info.qeb28db2c91bb445793df0c7134f0d3c8), GetTargetUrl(info.fd72c32ad5ff649e39e82675c214cdcfa),
                IndentLine(info.pd399440798de4003af21003df0d089d1), ProcessNext(info.f100c418c16294e68b17f95929a25a28a), GetTextOrSpeak(autoFlag, info),
                true);
        }

        /// <summary>
        /// Returns null when the point has no properties. Otherwise the third argument is true only
        /// when no shape fill is set.
        /// </summary>
        protected ChartSeriesFillOptions AddTaskAsync(TObjectProperties props, bool invertNegative)
        {
            if (props == null) return null;
            return new ChartSeriesFillOptions(props.ShapeFill, props.InvertedFill, WithTotalCount(props.ShapeFill), invertNegative);
        }

        /// <summary>
        /// True when there is no fill. AddTaskAsync passes it on as a flag that fills are
        /// automatic.
        /// </summary>
        private static bool WithTotalCount(TShapeFill fill)
        {
            return fill == null;
        }

        /// <summary>
        /// True when there is no border line. GetTargetUrl passes it on as a flag that the line is
        /// automatic.
        /// </summary>
        private static bool TestEditRed(TShapeLine line)
        {
            return line == null;
        }

        /// <summary>
        /// Returns null when there are no properties. Otherwise it wraps the border together with
        /// the missing-border flag.
        /// </summary>
        protected ChartSeriesLineOptions GetTargetUrl(TObjectProperties props)
        {
            if (props == null) return null;
            return new ChartSeriesLineOptions(props.ShapeBorder, TestEditRed(props.ShapeBorder));
        }
        /// <summary>
        /// A null distance gives no pie options. Values outside 0 through int.MaxValue become 0
        /// rather than overflowing the int cast.
        /// </summary>
        protected ChartSeriesPieOptions IndentLine(long? sliceDistance)
        {
            if (sliceDistance == null) return null;
            return new ChartSeriesPieOptions(sliceDistance.Value >= 0 && sliceDistance.Value <= int.MaxValue ?
                (int)sliceDistance.Value : 0);
        }
        /// <summary>
        /// Turns a stored marker back into public marker options. Border and fill each count as
        /// automatic when that part or its style is missing, and the size is multiplied back by 20.
        /// </summary>
        protected ChartSeriesMarkerOptions ProcessNext(DeviceRequest marker)
        {
            if (marker == null) return null;

            var markerBorders = marker.u89265877e1ee4c089b6beaaffd5c9aa6 == null ? null : marker.u89265877e1ee4c089b6beaaffd5c9aa6.ShapeBorder;
            var markerFills = marker.u89265877e1ee4c089b6beaaffd5c9aa6 == null ? null : marker.u89265877e1ee4c089b6beaaffd5c9aa6.ShapeFill;
            var fillStyle = markerFills == null ? null : markerFills.FillStyle;

            return new ChartSeriesMarkerOptions(new ChartLineOptions(markerBorders),
                fillStyle,
                marker.e5166e38d25e549838ca98b7c97f34af5,
                markerFills == null || markerFills.FillStyle == null,
                markerBorders == null || markerBorders.LineStyle == null,
                marker.id92ce64881cd4190a34672532d6cb762 * 20, new TUISize(0, 0), marker.o7bb6795c350c4ab6a4247bbc28a4ac6b);
        }
        /// <summary>
        /// Combines the subclass flag from GetContent with the point's 3D bubble flag. The last
        /// argument is always false.
        /// </summary>
        private ChartSeriesMiscOptions GetTextOrSpeak(bool autoFlag, Examples info)
        {
            return new ChartSeriesMiscOptions(autoFlag, info.s8d00ea95d5dd48b788dc47bc4570ae32, false);
        }

        /// <summary>
        /// Callers must make sure Tx is non-null, because it is dereferenced without a check. A
        /// literal title comes back as a one-element array and leaves formats null.
        /// </summary>
        private object[] ReadCss(ExcelFile xls, int sheet, bool getFormats, out string[] formats, ref bool allText, bool includeHidden)
        {
            formats = null;
            if (Tx.ncfc1f966a55e41a69789ee4d2569dafb != null)
            {
                return (object[])LoadCardJson(Tx.ncfc1f966a55e41a69789ee4d2569dafb.i4b374617dd714d5a92368b5fb777c1da, xls, sheet, getFormats, ref formats, false, ref allText, includeHidden, out _, false);
            }
            return new object[] { Tx.rf985c87dcec1420ba20cb80c3d437e1d };
        }

        /// <summary>
        /// A null formula returns null with hidden set to false. Otherwise the evaluation goes to
        /// AddDefaultItem together with the category, hidden-row and array-form options.
        /// </summary>
        private static object LoadCardJson(TXlsxChartRefFormula formula, ExcelFile xls, int sheet, bool getFormats, ref string[] formats, bool isCategory, ref bool allText, bool includeHidden, out bool hidden, bool asArray)
        {
            hidden = false;
            if (formula == null) return null;
            return TChartLinkRecord.AddDefaultItem(formula.ie19c52f433bd4bb1a5cce6df5b68fbea, xls, sheet, getFormats, ref formats, isCategory, ref allText, includeHidden, out hidden, asArray, "");
        }

        /// <summary>
        /// Returns null when the reader has no numeric reference. The reader's flag then picks
        /// between evaluating the formula and rebuilding the cache.
        /// </summary>
        protected static object[] ParseNumber(WrappingReader values, ExcelFile xls, int sheet, bool getFormats, out string[] formats, ref bool allText, bool includeHidden, out bool hidden)
        {
            hidden = false;
            formats = null;

            if (values.lac8939332644404c952d629907ba7d68 == null)
                return null;

            if (values.r545f07f5fb114ea7bdbd8a4ae8ff4bed)
            {
                return (object[])LoadCardJson(values.lac8939332644404c952d629907ba7d68.i4b374617dd714d5a92368b5fb777c1da, xls, sheet, getFormats, ref formats, false, ref allText, includeHidden, out hidden, false);
            }
            else
            {
                return ApplyAndSwap(values.lac8939332644404c952d629907ba7d68.aa5d056dca681436fa57a4de5f42958b2, getFormats, out formats);
            }
        }

        /// <summary>
        /// Reads categories according to their kind. The three formula kinds are evaluated, a text
        /// cache goes through FindFieldInfo, a numeric cache goes through ApplyAndSwap, and any
        /// other kind returns null.
        /// </summary>
        private object LastSearch2(ExcelFile xls, int sheet, bool getFormats, out string[] formats, ref bool allText, bool includeHidden, out bool hidden, bool asArray)
        {
            hidden = false;
            formats = null;
            if (cfeb7fb3c67ef485ca0d2c00ab2c92578.ab4386d26421541469c36793c210fb47a == null)
                return null;

            switch (cfeb7fb3c67ef485ca0d2c00ab2c92578.k75de93b216374e19a60378776065cb4c)
            {
                case TXlsxCategoryDataKind.wb503cf0a4b194751be21cc548cc9bb5f:
                case TXlsxCategoryDataKind.zad67ad4a0144430084233923613e4ad0:
                case TXlsxCategoryDataKind.o383423224a4b48bf9645884e8c7b4480:
                    return LoadCardJson(cfeb7fb3c67ef485ca0d2c00ab2c92578.ab4386d26421541469c36793c210fb47a.i4b374617dd714d5a92368b5fb777c1da, xls, sheet, getFormats, ref formats, true, ref allText, includeHidden, out hidden, asArray);
                case TXlsxCategoryDataKind.wf76c3b9f30ca4439ad095e4f10eb8df2:
                    return FindFieldInfo(((TXlsxStringRef)cfeb7fb3c67ef485ca0d2c00ab2c92578.ab4386d26421541469c36793c210fb47a).q1739ba4c6da441dc90069093ead0eab7, getFormats, out formats);
                case TXlsxCategoryDataKind.s7702ca9f8ef642ccabbb6d8c3739dae6:
                    return ApplyAndSwap(((TXlsxNumberRef)cfeb7fb3c67ef485ca0d2c00ab2c92578.ab4386d26421541469c36793c210fb47a).aa5d056dca681436fa57a4de5f42958b2, getFormats, out formats);
            }

            return null;
        }

        /// <summary>
        /// Rebuilds a dense array from cache points that must be in ascending index order. The
        /// length is the last index plus 1, and indexes with no point become null.
        /// </summary>
        private static object[] ApplyAndSwap(CancelStrings values, bool getFormats, out string[] formats)
        {
            formats = null;
            if (values.vfbb1ebbdac2e42f0a64a634372cbd3d7 == null || values.vfbb1ebbdac2e42f0a64a634372cbd3d7.Length == 0)
                return null;

            int index = 0;
            // Example: points with indexes 0, 2 and 3 give a count of 4. Index 1 moves the cursor
            // to the point at index 2, finds 1 < 2 and stores null, and the result is {v0, null,
            // v2, v3}.
            long count = values.vfbb1ebbdac2e42f0a64a634372cbd3d7[values.vfbb1ebbdac2e42f0a64a634372cbd3d7.Length - 1].m6e786664f4854896befe0a80d6c48dfc + 1;
            object[] result = new object[count];
            if (getFormats)
                formats = new string[count];
            for (int i = 0; i < count; i++)
            {
                // Every slot gets the same cache-level format string, not the format of its own
                // point.
                if (formats != null)
                    formats[i] = values.e7e26051ee2b8473082b69172f007cc70;
                while (i > values.vfbb1ebbdac2e42f0a64a634372cbd3d7[index].m6e786664f4854896befe0a80d6c48dfc) index++;
                if (i < values.vfbb1ebbdac2e42f0a64a634372cbd3d7[index].m6e786664f4854896befe0a80d6c48dfc)
                    result[i] = null;
                else
                    result[i] = values.vfbb1ebbdac2e42f0a64a634372cbd3d7[index].z99341dc423f24bb89b71bce511b523dd;
            }


            return result;
        }

        /// <summary>
        /// Same gap-filling walk as ApplyAndSwap, applied to text cache points. Formats stay null
        /// even when getFormats is true.
        /// </summary>
        private object[] FindFieldInfo(SquaresBrush values, bool getFormats, out string[] formats)
        {
            formats = null;
            if (values.yc149c939d79a4197b81cf72d5ddf7a43 == null || values.yc149c939d79a4197b81cf72d5ddf7a43.Length == 0)
                return null;

            int index = 0;
            long count = values.yc149c939d79a4197b81cf72d5ddf7a43[values.yc149c939d79a4197b81cf72d5ddf7a43.Length - 1].t0cc9cecfbc0d4ed28a049dbc762f6001 + 1;
            object[] result = new object[count];
            for (int i = 0; i < count; i++)
            {
                while (i > values.yc149c939d79a4197b81cf72d5ddf7a43[index].t0cc9cecfbc0d4ed28a049dbc762f6001) index++;
                if (i < values.yc149c939d79a4197b81cf72d5ddf7a43[index].t0cc9cecfbc0d4ed28a049dbc762f6001)
                    result[i] = null;
                else
                    result[i] = values.yc149c939d79a4197b81cf72d5ddf7a43[index].c1a0415904c2f458087b748c7568a0a4d;
            }


            return result;
        }

        /// <summary>
        /// Converts a reference formula to text relative to row 0, column 0 using the given names
        /// and options. A null formula gives an empty string instead of null.
        /// </summary>
        public string PseudoClass(TXlsxChartRefFormula formula, TCellList names, FermionTerm formulaOptions)
        {
            if (formula != null)
                return TFormulaToText.CtorsCache(formula.ie19c52f433bd4bb1a5cce6df5b68fbea, 0, 0, names, formulaOptions);
            else return "";
        }
    }
}

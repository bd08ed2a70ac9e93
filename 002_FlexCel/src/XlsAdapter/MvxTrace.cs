/*
 * Writes a chart description held in memory out as DrawingML chart XML: the chartSpace root, the
 * plot area with its chart groups, series, data caches and axes, then the legend and the settings
 * around them. ReadCallSite is the only entry point. It sets the writer's default prefix and then
 * walks the chart object graph from top to bottom. Each writer method opens one element, writes
 * its children in the order the chart schema's sequences require, and closes the element again, so
 * the openers and the JoinScopes calls must stay balanced. Boolean and number values all go
 * through a few shared helpers that write them as a "val" attribute. Shape properties, text
 * properties and print settings are handed to the collaborator objects the constructor received.
 * Series data comes from evaluating each range formula against the workbook in ChartState, and
 * those values fill the cached point lists.
 */
using FlexCel.Core;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace FlexCel.XlsAdapter 
{
    class MvxTrace
    {
        #region Private Fields (6) 

        /// <summary>
        /// Workbook used only by Wildcards, whose number formatting needs it to turn cell values
        /// into cache text.
        /// </summary>
        private ExcelFile XFile;
        /// <summary>
        /// Chart XML writer that every method here writes through. Its ExpectedXml property is
        /// shared state: it sets the prefix that unprefixed helpers such as ApplyChanges use, and
        /// it is swapped and restored around nested parts.
        /// </summary>
        private readonly TConstantToken _chartXmlWriter;
        /// <summary>
        /// Holds the namespace URIs the writer needs: the chart namespace, the relationships
        /// namespace, the drawing namespace and the user-shapes relation type.
        /// </summary>
        private readonly LastfmBase _useClr4;
        /// <summary>
        /// Writes the printSettings contents for ShortenName.
        /// </summary>
        private readonly APMWithTimeout _resultCount;
        /// <summary>
        /// Writes shape properties (spPr), text bodies (rich, txPr) and the inverted-fill
        /// properties, and builds colour-map values and relationship ids.
        /// </summary>
        private readonly WritePrepares _theDocuments;
        /// <summary>
        /// Workbook context for evaluating series formulas. Its Tabbed member supplies the formula
        /// owner, the 1904-date flag and the file that CompleteRaw, WriteStreamAcl and BindDistinct
        /// work against.
        /// </summary>
        [BaseBrushTool]
        private TypeOfField ChartState;

        #endregion Private Fields

        #region Constructors (1) 

        /// <summary>
        /// Keeps the shared collaborators. The namespace holder is read from the writer itself, so
        /// both always describe the same output.
        /// </summary>
        internal MvxTrace(TConstantToken chartXmlWriter, ExcelFile fXFile, APMWithTimeout cachedFiles, WritePrepares theDocuments, TypeOfField chartState)
        {
            _chartXmlWriter = chartXmlWriter;
            _useClr4 = chartXmlWriter.NWButton;
            XFile = fXFile;
            _resultCount = cachedFiles;
            _theDocuments = theDocuments;
            ChartState = chartState;
        }

        #endregion Constructors

        #region Private Methods

        /// <summary>
        /// Writes the whole chart part. It opens chartSpace in the chart namespace, declares the r
        /// and a prefixes, writes all content, and then closes the root with GetPageDetails instead
        /// of JoinScopes. While the content is written, ExpectedXml is "c", so helpers that use the
        /// current prefix produce chart elements. The finally block puts the caller's prefix back
        /// even when writing throws.
        /// </summary>
        internal void ReadCallSite(HomeController controller, int defaultThemeId, int schemeThemeId)
        {
            _chartXmlWriter.GetIsEnabled("chartSpace", "c", _useClr4.UsingVariable);
            _chartXmlWriter.SendStatsAsync("xmlns", "r", null, _useClr4.SnOmapToSrc);
            _chartXmlWriter.SendStatsAsync("xmlns", "a", null, _useClr4.Shift);
            string oldExpectedXml = _chartXmlWriter.ExpectedXml;
            _chartXmlWriter.ExpectedXml = "c";
            try
            {
                OperatorIs(controller, defaultThemeId, schemeThemeId);
            }
            finally
            {
                _chartXmlWriter.ExpectedXml = oldExpectedXml;                
            }
            _chartXmlWriter.GetPageDetails();
        }

        /// <summary>
        /// Writes the children of chartSpace. The call order is the order the elements must appear
        /// in: date1904, lang, roundedCorners, style, clrMapOvr, pivotSource, protection, chart,
        /// spPr, txPr, printSettings, userShapes and the extension list. Reordering these calls
        /// produces XML out of sequence. Print settings are always written, and the theme ids are
        /// passed on to printSettings and userShapes.
        /// </summary>
        private void OperatorIs(HomeController controller, int defaultThemeId, int schemeThemeId)
        {
            GetSpans8(controller.TheOutputCache);
            TestFileExists(controller.DefaultValues);
            CompareUnary(controller.Concat);
            GetPixelSize(controller.AllStream);
            IanaToWindows(controller.UsernameLabel);
            ReadElemValue(controller.ToTaskBuffer);
            TryReadValue(controller.DbMetadata);
            GetVisualLine(controller.AllFlags);
            UnsetPrelight(controller.TypeIconCache);
            UrlEncode(controller.Grocery);
            ShortenName(true, controller.NumRounds, schemeThemeId);
            GetAction(controller.FIsAlias, defaultThemeId);
            AssertPoint(controller.ParseTotal);
        }
        
        /// <summary>
        /// Always writes date1904, as 1 or 0.
        /// </summary>
        private void GetSpans8(bool dSpans8)
        {
            IsMacOsX("date1904", dSpans8);
        }

        /// <summary>
        /// Writes lang with the language string as its val, even when that string is null or empty.
        /// </summary>
        private void TestFileExists(string uMessage)
        {
            _chartXmlWriter.EndOfWord4("lang");
            _chartXmlWriter.SetRowCells("val", uMessage);
            _chartXmlWriter.JoinScopes();
        }

        /// <summary>
        /// Always writes roundedCorners, as 1 or 0.
        /// </summary>
        private void CompareUnary(bool timeFormatDay)
        {
            IsMacOsX("roundedCorners", timeFormatDay);
        }

        /// <summary>
        /// Writes the chart style number. Values of 100 and above are written twice: once in full
        /// under the c14 prefix, and once as the plain style with 100 subtracted. For example, 102
        /// gives c14 style 102 and plain style 2, while 42 is written once as 42.
        /// </summary>
        private void GetPixelSize(int isArbiter)
        {
            // The five JoinScopes calls in this branch close the five elements opened by
            // InSearch1, Dirname, StartRPC, EndOfWord3 and CreateTagSpans, innermost first.
            if (isArbiter >= 100)
            {
                _chartXmlWriter.InSearch1();
                _chartXmlWriter.Dirname("c14", "http://schemas.microsoft.com/office/drawing/2007/8/2/chart");

                _chartXmlWriter.StartRPC("style", "c14", false);

                _chartXmlWriter.TestJSMode("val", isArbiter);

                _chartXmlWriter.JoinScopes();
                _chartXmlWriter.JoinScopes();

                // Opens the second branch, the one that holds the plain style value.
                _chartXmlWriter.EndOfWord3(TExcelFileFormat.v2003, false);
                
                _chartXmlWriter.CreateTagSpans("style", false);
                _chartXmlWriter.TestJSMode("val", isArbiter - 100);
                _chartXmlWriter.JoinScopes();
                _chartXmlWriter.JoinScopes();
                
                _chartXmlWriter.JoinScopes();

                return;
            }

            // Styles below 100 need only the plain element.
            _chartXmlWriter.CreateTagSpans("style", false);
            _chartXmlWriter.TestJSMode("val", isArbiter);
            _chartXmlWriter.JoinScopes();
        }

        /// <summary>
        /// Writes clrMapOvr only when the chart overrides the colour map. Each of the twelve theme
        /// slots becomes one attribute, converted by WritePrepares.ValueOr. The colour map's own
        /// extension data comes last, before the element closes.
        /// </summary>
        private void IanaToWindows(SquaresBrush colorMap)
        {
            if (colorMap == null)
                return;

            _chartXmlWriter.EndOfWord4("clrMapOvr");
            _chartXmlWriter.SetRowCells("bg1", WritePrepares.ValueOr(colorMap.CodeRead));
            _chartXmlWriter.SetRowCells("tx1", WritePrepares.ValueOr(colorMap.Reconnect));
            _chartXmlWriter.SetRowCells("bg2", WritePrepares.ValueOr(colorMap.Secure));
            _chartXmlWriter.SetRowCells("tx2", WritePrepares.ValueOr(colorMap.AssyGen));
            _chartXmlWriter.SetRowCells("accent1", WritePrepares.ValueOr(colorMap.EventAccepted));
            _chartXmlWriter.SetRowCells("accent2", WritePrepares.ValueOr(colorMap.SubSource));
            _chartXmlWriter.SetRowCells("accent3", WritePrepares.ValueOr(colorMap.DesaturateOp));
            _chartXmlWriter.SetRowCells("accent4", WritePrepares.ValueOr(colorMap.ExpandedButton));
            _chartXmlWriter.SetRowCells("accent5", WritePrepares.ValueOr(colorMap.ConditionTrue));
            _chartXmlWriter.SetRowCells("accent6", WritePrepares.ValueOr(colorMap.VnodeProcess));
            _chartXmlWriter.SetRowCells("hlink", WritePrepares.ValueOr(colorMap.Postfixes));
            _chartXmlWriter.SetRowCells("folHlink", WritePrepares.ValueOr(colorMap.FlagOff));
            _chartXmlWriter.WithMessage(colorMap.IsTraceEnabled);

            _chartXmlWriter.JoinScopes();
        }

        /// <summary>
        /// Writes pivotSource only for a chart that is bound to a pivot table. The name goes out as
        /// a child element, then fmtId with its numeric val, then any extensions.
        /// </summary>
        private void ReadElemValue(ResultValue externalData)
        {
            if (externalData == null)
                return;

            _chartXmlWriter.EndOfWord4("pivotSource");
            _chartXmlWriter.IsLockOwner("name", externalData.Event7, false);
            _chartXmlWriter.EndOfWord4("fmtId");
            _chartXmlWriter.TestJSMode("val", externalData.SegmentLength);
            _chartXmlWriter.JoinScopes();
            _chartXmlWriter.WithMessage(externalData.ClrTypes);
            _chartXmlWriter.JoinScopes();
        }

        /// <summary>
        /// Writes protection only when a protection object exists. When it is written, all five
        /// flags are present as 1 or 0, in schema order.
        /// </summary>
        private void TryReadValue(JsonConverter csl)
        {
            if (csl == null)
                return;

            _chartXmlWriter.EndOfWord4("protection");
            IsMacOsX("chartObject", csl.Occurs);
            IsMacOsX("data", csl.ValidHmac);
            IsMacOsX("formatting", csl.ParamPtr);
            IsMacOsX("selection", csl.JsonSerializer);
            IsMacOsX("userInterface", csl.CommandRemove);
            
            _chartXmlWriter.JoinScopes();
        }

        /// <summary>
        /// Writes the chart element. Title, flags, pivot formats, 3D view, walls, plot area, legend
        /// and the blank-cell mode are written in this fixed schema order. Nullable flags such as
        /// autoTitleDeleted and showDLblsOverMax are left out when unset, but plotVisOnly is always
        /// written.
        /// </summary>
        private void GetVisualLine(MySource pivotOnly25S)
        {
            if (pivotOnly25S == null)
                return;

            _chartXmlWriter.EndOfWord4("chart");
            UnscalePoint(pivotOnly25S.ReqParms);
            IntValueBasic("autoTitleDeleted", pivotOnly25S.LastToken);
            DocInfo(pivotOnly25S.ClassProps);
            NullSafeEquals(pivotOnly25S.NoMutex);
            GetToDoIntent("floor", pivotOnly25S.TimeMinutes);
            GetToDoIntent("sideWall", pivotOnly25S.NumWritesBits);
            GetToDoIntent("backWall", pivotOnly25S.FnDo16);
            CountDown(pivotOnly25S.BlobMD5);
            GetCategory(pivotOnly25S.PopupHeight);
            IsMacOsX("plotVisOnly", pivotOnly25S.OldAuthors);
            Example2(pivotOnly25S.CursorZoomPan);
            IntValueBasic("showDLblsOverMax", pivotOnly25S.RightPadding);
            AssertPoint(pivotOnly25S.Sequences);
            _chartXmlWriter.JoinScopes();
        }

        /// <summary>
        /// Writes a title: text, layout, overlay flag, shape and text properties, and extensions. A
        /// null title writes nothing, while a title with no layout still gets an empty layout
        /// element, because ParseTwoGate always writes one.
        /// </summary>
        private void UnscalePoint(GsaslSession asserted)
        {
            if (asserted == null)
                return;

            _chartXmlWriter.EndOfWord4("title");
            OnTextEntering(asserted.AllVersions);
            ParseTwoGate(asserted.FieldPtr, false);
            IntValueBasic("overlay", asserted.CreateEvent);
            UnsetPrelight(asserted.ChangedSubject);
            UrlEncode(asserted.ElementResult);
            AssertPoint(asserted.DeclSecurity);
            _chartXmlWriter.JoinScopes();
        }

        /// <summary>
        /// Writes tx for a title or label. This holds the formula reference (strRef) when there is
        /// one, followed by any rich text body.
        /// </summary>
        private void OnTextEntering(OpenIdButton mString)
        {
            if (mString == null)
                return;
            
            _chartXmlWriter.EndOfWord4("tx");
            WriteEnum(mString.SrcPtrs);
            GetAllTypes(mString.TcpPortDefault);
            _chartXmlWriter.JoinScopes();
        }

        /// <summary>
        /// Evaluates the referenced range once, in string mode rather than cell-reference mode, and
        /// then writes the strRef from that result.
        /// </summary>
        private void WriteEnum(SaveAssembly onceProp)
        {
            if (onceProp == null)
                return;
            
            // The evaluation fills both the values and their format strings, and SkipAssembly uses
            // both.
            SharedSteps strInfo = CompleteRaw(onceProp.Delegates, false);
            SkipAssembly(onceProp, strInfo);
        }

        /// <summary>
        /// Writes strRef: the formula, the string cache built from values that were already
        /// evaluated, and extensions. It is also the non-empty branch of BindDistinct.
        /// </summary>
        private void SkipAssembly(SaveAssembly isLocalHoliday, SharedSteps maxColor)
        {
            _chartXmlWriter.EndOfWord4("strRef");
            WriteStreamAcl(isLocalHoliday.Delegates);
            // The cache is written as strings (no formatCode) and without lvl wrappers.
            OutlineEvent("strCache", maxColor, false, false);
            AssertPoint(isLocalHoliday.IListOfT);
            _chartXmlWriter.JoinScopes();
        }

        /// <summary>
        /// Writes the f element holding the formula text of a range reference. A null reference
        /// still produces f, with empty text, so every ref element keeps its required formula
        /// child.
        /// </summary>
        private void WriteStreamAcl(EventReaderEof moduleCompiled)
        {
            string formula = moduleCompiled == null ? string.Empty : TErrorBarRecord.TwoPartial(moduleCompiled.NextInSEL, 0, 0, ChartState.Tabbed.FnDo13, ChartState.Tabbed.FnDo13.HResult, FlxConsts.Max_FormulaStringConstant, true, CaseClause.OrderOfLoading);

            _chartXmlWriter.GetOverlap("f", "c", false, _chartXmlWriter.NWButton.UsingVariable);
            if (formula != null)
            {
                _chartXmlWriter.ValidateTypes(formula);
            }
            _chartXmlWriter.JoinScopes();
        }

        /// <summary>
        /// Turns one cache value into its text. In numeric mode the value is converted to a double
        /// by ResourceLoader.DoMaxima and written in invariant culture, so 1.5 always becomes "1.5"
        /// and never "1,5". Otherwise formula errors become their error string, and any other value
        /// is formatted with the cell's number-format string. The colour the format returns is
        /// discarded.
        /// </summary>
        private string Wildcards(object cw, string colorId, bool h, bool isNumeric)
        {
            if (isNumeric)
            {
                double d;
                // The h flag is the workbook's 1904-date setting, passed through so that date
                // values convert to the right serial number.
                ResourceLoader.DoMaxima(cw, out d, h);
                return Convert.ToString(d, CultureInfo.InvariantCulture);
            }

            if (cw is TFlxFormulaErrorValue)
                return TFormulaMessages.ErrString((TFlxFormulaErrorValue)cw);

            TUIColor col = TUIColor.Empty;
            return (string)TFlxNumberFormat.NoEvents2(cw, colorId, ref col, XFile, false);
        }

        /// <summary>
        /// Writes a literal string list: ptCount, one pt per entry, then extensions. When the point
        /// array is null, only the extensions are written inside the named element.
        /// </summary>
        private void NDCTest1(string namePts, RestHelper ptsData)
        {
            if (ptsData == null)
                return;

            _chartXmlWriter.EndOfWord4(namePts);
            if (ptsData.Resource2 != null)
            {
                // ptCount is the array length, so null entries, which GetCookieData skips, still
                // count.
                RangeOfNumbers("ptCount", ptsData.Resource2.Length);
                for (int i = 0; i < ptsData.Resource2.Length; i++)
                {
                    GetCookieData("pt", ptsData.Resource2[i]);
                }
            }
            AssertPoint(ptsData.AssetReference);
            _chartXmlWriter.JoinScopes();
        }

        /// <summary>
        /// Writes one literal string point with its idx attribute and its text in a v child. A null
        /// point writes nothing but keeps its slot in the count.
        /// </summary>
        private void GetCookieData(string iconSize, BusyLock ptData)
        {
            if (ptData == null)
                return;

            _chartXmlWriter.EndOfWord4(iconSize);
            _chartXmlWriter.IsLocalUrl("idx", ptData.SyncLock);
            _chartXmlWriter.AddScope("v", ptData.PtrType);
            _chartXmlWriter.JoinScopes();
        }

        /// <summary>
        /// Writes a literal number list: formatCode, ptCount, each point, then extensions. It is
        /// used for numLit in category and value data.
        /// </summary>
        private void ReturnBuffer(string isReturnValue, KeyMapping cache)
        {
            if (cache == null)
                return;

            _chartXmlWriter.EndOfWord4(isReturnValue);
            _chartXmlWriter.AddScope("formatCode", cache.V11TypeUris);
            if (cache.TheFolder != null)
            {
                RangeOfNumbers("ptCount", cache.TheFolder.Length);
                for (int i = 0; i < cache.TheFolder.Length; i++)
                {
                    // A null entry writes no pt but is still included in ptCount.
                    GetVenueAsync("pt", cache.TheFolder[i]);
                }
            }
            AssertPoint(cache.FilinfSize);
            _chartXmlWriter.JoinScopes();
        }

        /// <summary>
        /// Writes one literal number point: idx, an optional formatCode attribute, and v. A double
        /// goes out as a number, and any other value is treated as a formula error value and
        /// written as its error string.
        /// </summary>
        private void GetVenueAsync(string hasCreatorMaps, ProxyGenerator itemData)
        {
            if (itemData == null)
                return;

            _chartXmlWriter.EndOfWord4(hasCreatorMaps);
            _chartXmlWriter.IsLocalUrl("idx", itemData.PrivateCache);
            _chartXmlWriter.SetRowCells("formatCode", itemData.InvalidHandle);
            if (itemData.AADGroups is double)
                _chartXmlWriter.XmlOnly("v", (double)itemData.AADGroups);
            else
                _chartXmlWriter.AddScope("v", TFormulaMessages.ErrString((TFlxFormulaErrorValue)itemData.AADGroups));
            _chartXmlWriter.JoinScopes();
        }

        /// <summary>
        /// Evaluates a series range formula against the workbook. The values land in ClearAllData
        /// and the per-cell format strings in HiddenFrame, through the ref argument. The validity
        /// flag and the all-cells-internal flag are computed but not used here. With cellRefsOnly
        /// true, the evaluation is asked to keep cell references only, which multi-level categories
        /// need.
        /// </summary>
        private SharedSteps CompleteRaw(EventReaderEof refRange, bool cellRefsOnly)
        {
            bool allCellsInternal = true;
            SharedSteps strInfo = new SharedSteps();
            bool IsValid;

            strInfo.ClearAllData = XrdsStrings.KeyDown6(refRange.NextInSEL, ChartState.Tabbed.FnDo13.HResult.CallbackUrl, ChartState.RuleSetDict, true, ref strInfo.HiddenFrame, cellRefsOnly, ref allCellsInternal, true, out IsValid, cellRefsOnly);
            return strInfo;
        }

        /// <summary>
        /// Writes a data cache (strCache, numCache or multiLvlStrCache) from an evaluated range.
        /// The values may be a one-dimensional array (one row) or a two-dimensional array of rows
        /// by columns. Rows are written from the last one to the first, and each can be wrapped in
        /// lvl when myAddress is set. Null cells are skipped, but their column index is kept as the
        /// idx, so gaps stay where they are. When nothing was evaluated, no cache is written at
        /// all.
        /// </summary>
        private void OutlineEvent(string bTreeMatches, SharedSteps wrappedProxy, bool spriteImage, bool myAddress)
        {
            if (wrappedProxy.ClearAllData == null)
                return;

            _chartXmlWriter.GetOverlap(bTreeMatches, "c", false, _chartXmlWriter.NWButton.UsingVariable);

            // Only numeric caches get a formatCode. It is taken from the first cell's format, and
            // an empty format becomes "General".
            if (spriteImage && wrappedProxy.HiddenFrame != null && wrappedProxy.HiddenFrame.Length > 0)
            {
                _chartXmlWriter.GetOverlap("formatCode", "c", false, _chartXmlWriter.NWButton.UsingVariable);
                string sFormat = String.IsNullOrEmpty(wrappedProxy.HiddenFrame[0]) ? "General" : wrappedProxy.HiddenFrame[0];
                _chartXmlWriter.ValidateTypes(sFormat);
                _chartXmlWriter.JoinScopes();
            }
            
            // If the values are neither kind of array, columns stays 0 and rows 1, so the cache
            // holds only ptCount 0.
            int columns = 0;
            int rows = 1;
            var arr = wrappedProxy.ClearAllData as object[];
            if (arr != null)
                columns = arr.Length;

            var arr2d = wrappedProxy.ClearAllData as object[,];
            if (arr2d != null)
            {
                columns = arr2d.GetLength(1);
                rows = arr2d.GetLength(0);
            }
            _chartXmlWriter.GetOverlap("ptCount", "c", false, _chartXmlWriter.NWButton.UsingVariable);
            // ptCount is the number of columns, not rows times columns. Each level of a
            // multi-level cache holds that many points.
            _chartXmlWriter.SetRowCells("val", columns.ToString(CultureInfo.InvariantCulture));
            _chartXmlWriter.JoinScopes();
            
            // The reverse order puts the last row first. For a two-row category range, the inner
            // row is therefore written in the first lvl.
            for (int row = rows - 1; row >= 0; row--)
            {
                if (myAddress)
                    _chartXmlWriter.EndOfWord4("lvl");

                for (int col = 0; col < columns; col++)
                {
                    string sFormat = string.Empty;
                    object dt = null;
                    if (arr != null)
                        dt = arr[col];
                    if (arr2d != null)
                        dt = arr2d[row, col];

                    if (wrappedProxy.HiddenFrame != null)
                    {
                        // Formats are stored row by row. With 3 columns, the cell at row 1, column
                        // 2 uses format index 2 + 1 × 3 = 5. A missing or short format array
                        // leaves the format empty.
                        int ind = col + row * columns;
                        if (ind < wrappedProxy.HiddenFrame.Length)
                            sFormat = wrappedProxy.HiddenFrame[ind];
                    }

                    if (dt != null)
                    {
                        _chartXmlWriter.GetOverlap("pt", "c", false, _chartXmlWriter.NWButton.UsingVariable);
                        // idx is the column position only, so the points of each lvl are numbered
                        // 0, 1, 2… again.
                        _chartXmlWriter.TestJSMode("idx", col);

                        _chartXmlWriter.GetOverlap("v", "c", false, _chartXmlWriter.NWButton.UsingVariable);
                        _chartXmlWriter.ValidateTypes(Wildcards(dt, sFormat, ChartState.Tabbed.FnDo13.HResult.CallbackUrl.OptionsDates1904, spriteImage));
                        _chartXmlWriter.JoinScopes();

                        _chartXmlWriter.JoinScopes();
                    }
                }

                if(myAddress)
                    _chartXmlWriter.JoinScopes();
            }

            _chartXmlWriter.JoinScopes();
        }

        private void UpdateUser(EventReaderEof currentEntries)	{}
        /// <summary>
        /// Writes a rich text body through the document helper under the element name "rich".
        /// </summary>
        private void GetAllTypes(LiHSimulation richValue)
        {
            _theDocuments.GetBodyBytes("rich", richValue, true);
        }

        /// <summary>
        /// Always writes a layout element, even when there is no layout data, so titles, labels and
        /// the plot area always carry one. The flag passed to CreateTagSpans is the inverse of
        /// spacePaths. The plot area passes true, and every other caller passes false.
        /// </summary>
        private void ParseTwoGate(ReleasesSample janSample, bool spacePaths)
        {
            _chartXmlWriter.CreateTagSpans("layout", !spacePaths);

            if (janSample != null)
            {
                WrapMessage(janSample.MinorVersion);
                AssertPoint(janSample.DefaultDebug);
            }

            _chartXmlWriter.JoinScopes();
        }

        /// <summary>
        /// Writes manualLayout: layout target, the four mode settings, the four coordinates, then
        /// extensions. Each part is left out when unset.
        /// </summary>
        private void WrapMessage(GraphVizEdge symDocuments)
        {
            if (symDocuments == null)
                return;

            _chartXmlWriter.EndOfWord4("manualLayout");
            RunProcess(symDocuments.ListLock);
            TryFocusImpl("xMode", symDocuments.FirstPunct);
            TryFocusImpl("yMode", symDocuments.Unspecified);
            TryFocusImpl("wMode", symDocuments.LocalModeAuth);
            TryFocusImpl("hMode", symDocuments.UserBinPath);
            ToCode("x", symDocuments.DragStarted);
            ToCode("y", symDocuments.RecOEM);
            ToCode("w", symDocuments.TaskGeneric);
            ToCode("h", symDocuments.FlagsOffset);
            AssertPoint(symDocuments.ResourceDir);
            _chartXmlWriter.JoinScopes();
        }

        /// <summary>
        /// Writes layoutTarget only for a value other than RcItemI. The only value ever written is
        /// "inner".
        /// </summary>
        private void RunProcess(BigDecimalOps? contentFormat)
        {
            if (contentFormat == null) return;
            if (contentFormat == BigDecimalOps.RcItemI) return;

            _chartXmlWriter.CreateTagSpans("layoutTarget", false);
            _chartXmlWriter.SetRowCells("val", "inner");
            _chartXmlWriter.JoinScopes();
        }

        /// <summary>
        /// Writes one of the x/y/w/h mode elements with the value "edge". A null value or the
        /// TCount value writes nothing.
        /// </summary>
        private void TryFocusImpl(string mediaBlocks, Model4? longValue)
        {
            if (longValue == null) return;
            if (longValue == Model4.TCount) return;

            _chartXmlWriter.CreateTagSpans(mediaBlocks, false);
            _chartXmlWriter.SetRowCells("val", "edge");
            _chartXmlWriter.JoinScopes();
        }

        /// <summary>
        /// Writes pivotFmts only when the list has entries, with one pivotFmt per entry. Null
        /// entries are skipped inside OnExpanding.
        /// </summary>
        private void DocInfo(MemberBase gcBackup)
        {
            if (gcBackup == null || gcBackup.IndentString.Count == 0)
                return;

            _chartXmlWriter.EndOfWord4("pivotFmts");
            for (int i = 0; i < gcBackup.IndentString.Count; i++)
            {
                OnExpanding(gcBackup.IndentString[i]);
            }
            _chartXmlWriter.JoinScopes();
        }

        /// <summary>
        /// Writes one pivot format: index, shape and text properties, marker, data label, and
        /// extensions.
        /// </summary>
        private void OnExpanding(GradientTool corEval)
        {
            if (corEval == null)
                return;

            _chartXmlWriter.EndOfWord4("pivotFmt");
            RangeOfNumbers("idx", corEval.TfPosition);
            UnsetPrelight(corEval.SetColor);
            UrlEncode(corEval.DarkGoldenrod);
            DeleteSuccess(corEval.TimeZoneLabel);
            AsUInt64Test(corEval.CbThunk);
            AssertPoint(corEval.MetaName);
            _chartXmlWriter.JoinScopes();
        }

        /// <summary>
        /// Writes a marker. The symbol element is always present, and size is written only when the
        /// symbol is not None.
        /// </summary>
        private void DeleteSuccess(DestinationBar symMaker)
        {
            if (symMaker == null)
                return;

            _chartXmlWriter.EndOfWord4("marker");
            // The first argument makes the symbol "auto", whatever marker type is set.
            CheckLiteral(symMaker.FileVersion, symMaker.InvertColors);
            if (symMaker.InvertColors != TChartMarkerType.None) WakeupAsync(symMaker.AccountNumber);
            UnsetPrelight(symMaker.NotAcceptable);
            AssertPoint(symMaker.ShowHelpDescr);
            _chartXmlWriter.JoinScopes();
        }

        private void CheckLiteral(bool isSprite, TChartMarkerType isPInvokeImpl)
        {
            _chartXmlWriter.EndOfWord4("symbol");
            _chartXmlWriter.SetRowCells("val", NewBrowser(isSprite, isPInvokeImpl));
            _chartXmlWriter.JoinScopes();
        }

        /// <summary>
        /// Maps the marker type to its symbol keyword. The automatic flag wins over the type.
        /// DowJones maps to "dot" and StandardDeviation to "dash", and any unlisted type falls back
        /// to "none".
        /// </summary>
        private string NewBrowser(bool smtpPort, TChartMarkerType string3)
        {
            if (smtpPort)
                return "auto";

            switch (string3)
            {
                case TChartMarkerType.None:
                    return "none";

                case TChartMarkerType.Square:
                    return "square";

                case TChartMarkerType.Diamond:
                    return "diamond";

                case TChartMarkerType.Triangle:
                    return "triangle";

                case TChartMarkerType.X:
                    return "x";

                case TChartMarkerType.Star:
                    return "star";

                case TChartMarkerType.DowJones:
                    return "dot";

                case TChartMarkerType.StandardDeviation:
                    return "dash";

                case TChartMarkerType.Circle:
                    return "circle";

                case TChartMarkerType.Plus:
                    return "plus";

                case TChartMarkerType.Image:
                    return "picture";

                default:
                    return "none";
            }
        }

        /// <summary>
        /// Writes the marker size clamped to 2..72. For example, 1 becomes 2, 80 becomes 72, and 7
        /// stays 7.
        /// </summary>
        private void WakeupAsync(int methodFlags)
        {
            _chartXmlWriter.EndOfWord4("size");
            int size = methodFlags < 2 ? 2 : methodFlags > 72 ? 72 : methodFlags;
            _chartXmlWriter.TestJSMode("val", size);
            _chartXmlWriter.JoinScopes();
        }

        /// <summary>
        /// Writes one data label for a point: its index, then either delete or the label contents,
        /// then extensions.
        /// </summary>
        private void AsUInt64Test(CV_cookietype subProperName)
        {
            if (subProperName == null)
                return;

            _chartXmlWriter.EndOfWord4("dLbl");
            RangeOfNumbers("idx", subProperName.ErrorHandler);
            // When this flag is set, the label writes delete = 1 and none of the label details.
            if (subProperName.OpenType)
            {
                IsMacOsX("delete", true);
            }
            else
            {
                VisitImport(subProperName.PaymentDaoMock);
            }
            AssertPoint(subProperName.LastPrimitive);
            _chartXmlWriter.JoinScopes();
        }

        /// <summary>
        /// Writes the contents of a point-level label: layout, tx, and the
        /// numFmt/spPr/txPr/position/show flags. The false argument means only the show flags that
        /// are set get written.
        /// </summary>
        private void VisitImport(MinifyAssets tomorrowLower)
        {
            ParseTwoGate(tomorrowLower.WriteByte, false);
            OnTextEntering(tomorrowLower.Lengths);
            IsTask(tomorrowLower.PPTermType, false);
        }

        /// <summary>
        /// Writes the shared data-label body in schema order: numFmt, spPr, txPr, dLblPos, the six
        /// show flags, then separator. When allowedMethods is true, all six flags are written and
        /// unset ones become 0. When it is false, unset flags are left out so that they inherit
        /// from the parent level. The separator is written only when it is non-empty.
        /// </summary>
        private void IsTask(LiteralNode documentSize, bool allowedMethods)
        {
            TryGetKeyInput(documentSize.DisposeMe);
            UnsetPrelight(documentSize.CorPublish);
            UrlEncode(documentSize.RemovedIn3);
            HasDocs(documentSize.TfPos3);
            if (allowedMethods)
            {
                IsMacOsX("showLegendKey", documentSize.OutputLock ?? false);
                IsMacOsX("showVal", documentSize.FieldMarshals ?? false);
                IsMacOsX("showCatName", documentSize.BufferIndex ?? false);
                IsMacOsX("showSerName", documentSize.ReadImmediate ?? false);
                IsMacOsX("showPercent", documentSize.PrefSize ?? false);
                IsMacOsX("showBubbleSize", documentSize.StandardValues ?? false);
            } 
            else 
            {
                IntValueBasic("showLegendKey", documentSize.OutputLock);
                IntValueBasic("showVal", documentSize.FieldMarshals);
                IntValueBasic("showCatName", documentSize.BufferIndex);
                IntValueBasic("showSerName", documentSize.ReadImmediate);
                IntValueBasic("showPercent", documentSize.PrefSize);
                IntValueBasic("showBubbleSize", documentSize.StandardValues);
            }
            if (!string.IsNullOrEmpty(documentSize.BodyResult))
                _chartXmlWriter.AddScope("separator", documentSize.BodyResult);
        }

        /// <summary>
        /// Writes numFmt unless the format code is empty and the format is not linked to its
        /// source. A linked format is therefore written even with an empty code.
        /// </summary>
        private void TryGetKeyInput(CastTask currentIndent)
        {
            if (string.IsNullOrEmpty(currentIndent.ActionResolver) && !currentIndent.DwReserved0)
                return;

            _chartXmlWriter.EndOfWord4("numFmt");
            _chartXmlWriter.SetRowCells("formatCode", currentIndent.ActionResolver);
            _chartXmlWriter.FindMember("sourceLinked", currentIndent.DwReserved0);
            _chartXmlWriter.JoinScopes();
        }

        /// <summary>
        /// LightGoldenrodYellow stands for "no explicit position", and dLblPos is then left out.
        /// </summary>
        private void HasDocs(HslColor isNestedFamily)
        {
            if (isNestedFamily == HslColor.LightGoldenrodYellow)
                return;

            _chartXmlWriter.EndOfWord4("dLblPos");
            _chartXmlWriter.SetRowCells("val", Triggered(isNestedFamily));
            _chartXmlWriter.JoinScopes();
        }

        /// <summary>
        /// Maps the label position to its keyword. Unlisted values become "bestFit".
        /// </summary>
        private string Triggered(HslColor dateProperty)
        {
            switch (dateProperty)
            {
                case HslColor.VisualBuffer:
                    return "bestFit";

                case HslColor.DomainExtended:
                    return "b";

                case HslColor.CssSettings:
                    return "ctr";

                case HslColor.MdAssem:
                    return "inBase";

                case HslColor.LassoPolygon:
                    return "inEnd";

                case HslColor.BaseDictionary:
                    return "l";

                case HslColor.EsLeft:
                    return "outEnd";

                case HslColor.FalseStatement:
                    return "r";

                case HslColor.JobtypeField:
                    return "t";

                default:
                    return "bestFit";
            }
        }

        /// <summary>
        /// Writes view3D. useRightAngle is the constant 1, so rotX, rotY and rAngAx are always
        /// written. rotX is clamped to -90..90 and rotY to 0..360. The height and depth percentages
        /// are written only when they are non-zero, after being scaled by 100. Perspective is left
        /// out at 30 and is otherwise clamped to 0..240.
        /// </summary>
        private void NullSafeEquals(OpenOutput newEndTime)
        {
            if (newEndTime == null)
                return;

            _chartXmlWriter.EndOfWord4("view3D");
            const int useRightAngle = 1;
            if (useRightAngle != 0)
            {
                BatchInsertAPM("rotX", newEndTime.SettingsStream, -90, 90);
            }

            if (newEndTime.AuthPrompt != 0)
            {
                FormatMessage("hPercent", newEndTime.AuthPrompt);
            }

            if (useRightAngle != 0)
            {
                BatchInsertAPM("rotY", newEndTime.ReadShort, 0, 360);
            }

            if (newEndTime.RepeatPattern != 0)
            {
                FormatMessage("depthPercent", newEndTime.RepeatPattern);
            }

            if (useRightAngle != 0)
            {
                IsMacOsX("rAngAx", newEndTime.ForceOneLine);
            }

            if (newEndTime.D2sLookupX != 30)
            {
                BatchInsertAPM("perspective", newEndTime.D2sLookupX, 0, 240);
            }
            AssertPoint(newEndTime.DwBuild);
            _chartXmlWriter.JoinScopes();
        }

        /// <summary>
        /// Writes floor, sideWall or backWall, whichever name is passed. Thickness is always
        /// written, then shape properties, picture options and extensions. A null wall writes
        /// nothing.
        /// </summary>
        private void GetToDoIntent(string sensorId, PintaCore canSplit)
        {
            if (canSplit == null) return;

            _chartXmlWriter.EndOfWord4(sensorId);
            FromObjectRaw("thickness", canSplit.ExactArity);
            UnsetPrelight(canSplit.LastMouseClick);
            WrongUsingTest(canSplit.RPCByte);
            AssertPoint(canSplit.AlwaysDeny);
            _chartXmlWriter.JoinScopes();
        }

        /// <summary>
        /// Writes pictureOptions: the three apply-to flags, the picture format, and a stack unit
        /// for the stackScale format only. A negative stack unit is written as 0.
        /// </summary>
        private void WrongUsingTest(AssetFinder numberOfFiles)
        {
            if (numberOfFiles == null) return;

            _chartXmlWriter.EndOfWord4("pictureOptions");
            IsMacOsX("applyToFront", numberOfFiles.UserAboutMe);
            IsMacOsX("applyToSides", numberOfFiles.MaximumEx);
            IsMacOsX("applyToEnd", numberOfFiles.TraceLevel);
            TryGetService(numberOfFiles.DefaultMode);
            if (numberOfFiles.DefaultMode == MyBehavior.NoNewTime)
            {
                double userImageUnitVal = numberOfFiles.ThreadId < 0 ? 0 : numberOfFiles.ThreadId;
                FromObjectRaw("pictureStackUnit", userImageUnitVal);
            }
            _chartXmlWriter.JoinScopes();
        }

        /// <summary>
        /// Always writes pictureFormat when picture options exist.
        /// </summary>
        private void TryGetService(MyBehavior typeFormat)
        {
            _chartXmlWriter.EndOfWord4("pictureFormat");
            _chartXmlWriter.SetRowCells("val", VersionHeader(typeFormat));
            _chartXmlWriter.JoinScopes();
        }

        /// <summary>
        /// Maps the picture fill mode. Unlisted values become "stretch".
        /// </summary>
        private string VersionHeader(MyBehavior isBsonDocument)
        {
            switch (isBsonDocument)
            {
                case MyBehavior.Loaded:
                    return "stretch";

                case MyBehavior.MapCount:
                    return "stack";

                case MyBehavior.NoNewTime:
                    return "stackScale";

                default:
                    return "stretch";
            }
        }

        /// <summary>
        /// Writes plotArea: layout, every chart group, every axis, the data table, shape
        /// properties, and extensions. The groups must all come before the axes. ParseTwoGate is
        /// passed true here only.
        /// </summary>
        private void CountDown(BsonInt32 startDateTime)
        {
            if (startDateTime == null) 
                return;

            _chartXmlWriter.EndOfWord4("plotArea");
            ParseTwoGate(startDateTime.Stamps, true);
            for (int i = 0; i < startDateTime.AwaitBlock.Count; i++ )
                ProcessOne(startDateTime.AwaitBlock[i]);
            for (int i = 0; i < startDateTime.TextBoxes.Count; i++)
                RuleTypeFor(startDateTime.TextBoxes[i]);
            TestMovePoint(startDateTime.HASHMAP);
            UnsetPrelight(startDateTime.DefaultAccept);
            AssertPoint(startDateTime.Commutes);
            _chartXmlWriter.JoinScopes();
        }

        /// <summary>
        /// Chooses the writer for one chart group from its chart type, then from its runtime class.
        /// Area, Bar, Line, Pie and Surface each try their 2D and 3D classes (Pie also doughnut and
        /// bar-of-pie) and write nothing if none matches. Radar, Scatter, Stock and Bubble cast
        /// directly, so an object of another class throws InvalidCastException. An unlisted chart
        /// type writes nothing.
        /// </summary>
        private void ProcessOne(MyColumnMapper catchToken)
        {
            switch (catchToken.PowerSetting)
            {
				case TChartType.Area:
				{
                    var chart = catchToken as SimpleSegment;
                    if (chart != null)
                    {
                        SpecifiedTest(chart);
                        break;
                    }

                    var axis = catchToken as BoundedCache;
                    if (axis != null)
                    {
                        IsMemberMatch(axis);
                        break;
                    }
                    break;
				}
				case TChartType.Bar:
				{
                    var chart = catchToken as MvxBindingMode;
                    if (chart != null)
                    {
                        TestOne(chart);
                        break;
                    }

                    var axis = catchToken as DelayedOption;
                    if (axis != null)
                    {
                        WriteEndObject(axis);
                        break;
                    }
                    break;
				}
				case TChartType.Line:
				{
                    var chart = catchToken as HostExpr;
                    if (chart != null)
                    {
                        ListProcesses(chart);
                        break;
                    }
                    var axis = catchToken as BuiltInTypes;
                    if (axis != null)
                    {
                        ReadOperand(axis);
                        break;
                    }
                    break;
				}
				case TChartType.Pie:
				{
                    var chart = catchToken as RequestBase;
                    if (chart != null)
                    {
                        ConvertToChar(chart);
                        break;
                    }

                    var axis = catchToken as FakeChrome;
                    if (axis != null)
                    {
                        CreateChange(axis);
                        break;
                    }

                    var donut = catchToken as UnixNewLine;
                    if (donut != null)
                    {
                        GetLog(donut);
                        break;
                    }

                    var pyramid = catchToken as ModuleRefProps;
                    if (pyramid != null)
                    {
                        RemoveNodes(pyramid);
                        break;
                    }
                    break;
				}
				case TChartType.Radar:
				{
				    var chart = (LoggingFeature)catchToken;
                    NormalIf3(chart);
                    break;
				}
				case TChartType.Scatter:
				{
				    var chart = (ChromeBehavior)catchToken;
					DoInit(chart);
                    break;
				}
				case TChartType.Surface:
				{
                    var chart = catchToken as PinvokeMap;
                    if (chart != null)
                    {
                        GetContentType(chart);
                        break;
                    }

                    var axis = catchToken as WarpEffect;
                    if (axis != null)
                    {
                        SendPost(axis);
                        break;
                    }
                    break;
				}
				case TChartType.Stock:
				{
				    var chart = (AccessorFn)catchToken;
                    AddSegment(chart);
                    break;
				}
				case TChartType.Bubble:
				{
				    var chart = (ModuleReader)catchToken;
                    NotExists(chart);
                    break;
				}
            }
        }

        /// <summary>
        /// Writes areaChart: the common group body, the axis ids, then extensions.
        /// </summary>
        private void SpecifiedTest(SimpleSegment pageRanges)
        {
            if (pageRanges == null) 
                return;

            _chartXmlWriter.EndOfWord4("areaChart");
            NameStartsWith(pageRanges);
            MediaBubbling4(pageRanges.EmSize);
            AssertPoint(pageRanges.SpinInLow);
            _chartXmlWriter.JoinScopes();
        }

        /// <summary>
        /// Writes the body shared by 2D and 3D area groups: grouping, varyColors, every series,
        /// group-level data labels, and drop lines. Group labels are written with all flags
        /// explicit.
        /// </summary>
        private void NameStartsWith(ChildWindow viewDispatcher)
        {
            EqualsTests(viewDispatcher.StatePaused, false, false);
            IsMacOsX("varyColors", viewDispatcher.ViewData);
            PopulateList(viewDispatcher.InstanceVar);
            ShowBubble(viewDispatcher.NlogAssembly, false, false);
            ApplyChanges("dropLines", viewDispatcher.ToAs2Pattern);
        }

        /// <summary>
        /// Writes the grouping element, mapped from the stacking mode and the two bar-related
        /// flags.
        /// </summary>
        private void EqualsTests(TStackedMode filterString, bool isLastPage, bool fieldCount)
        {
            _chartXmlWriter.EndOfWord4("grouping");
            _chartXmlWriter.SetRowCells("val", IsHostInList(filterString, isLastPage, fieldCount));
            _chartXmlWriter.JoinScopes();
        }

        /// <summary>
        /// Maps stacking to a grouping keyword. A Standard group becomes "clustered" only when
        /// currentPolicy is set and parentElement is not. Bar groups pass currentPolicy true and
        /// pass parentElement true for 3D bars, so a standard 2D bar is "clustered" and a standard
        /// 3D bar is "standard". Every other caller passes false, and Standard gives "standard".
        /// </summary>
        private string IsHostInList(TStackedMode createsType, bool currentPolicy, bool parentElement)
        {
            switch (createsType)
            {
                case TStackedMode.Standard:
                    if (currentPolicy && !parentElement)
                        return "clustered";
                    return "standard";

                case TStackedMode.Stacked:
                    return "stacked";

                case TStackedMode.Stacked100:
                    return "percentStacked";

                default:
                    if (!currentPolicy)
                        return "standard";

                    return "clustered";
            }
        }

        /// <summary>
        /// Writes each area series in list order. SyncingFolder is used as the count, and null
        /// entries are skipped.
        /// </summary>
        private void PopulateList(SparklePlugin<FieldFill> parentSpaceId)
        {
            if (parentSpaceId == null) return;

            for (int i = 0; i < parentSpaceId.SyncingFolder; i++)
            {
                TestWhereBIsD(parentSpaceId[i]);
            }
        }

        /// <summary>
        /// Writes one area series in schema order: identity, picture options, data points, labels,
        /// trendlines, error bars, category data, value data, then the extension list. Data points
        /// here use the FindPort form of invertIfNegative.
        /// </summary>
        private void TestWhereBIsD(FieldFill storageSize)
        {
            if (storageSize == null) return;

            _chartXmlWriter.EndOfWord4("ser");
            GetXmlContents(storageSize);
            WrongUsingTest(storageSize.StartsWith);
            AcceptHostKey(storageSize.VimDataImpl, false);
            ShowBubble(storageSize.IsShared, true, false);
            GetRegion(storageSize.SubtractRole);
            TryDetailJoin(storageSize.DataProperty);
            WriteAsset("cat", storageSize.IsOutOfBrowser);
            FromAll("val", storageSize.Female);
            TestPoint2D(storageSize);
            _chartXmlWriter.JoinScopes();
        }

        /// <summary>
        /// Writes the series extLst when there is an inverted fill, an extension list, or both. It
        /// returns only when both are absent.
        /// </summary>
        private void TestPoint2D(FlexCel.Core.SomethingC readOnlyProxy)
        {
            if (readOnlyProxy.SENTINEL == null || readOnlyProxy.SENTINEL.InvertedFill == null) 
                if(readOnlyProxy.RuleBuilder == null)
                    return;

            _chartXmlWriter.EndOfWord4("extLst");
            if (readOnlyProxy.SENTINEL != null && readOnlyProxy.SENTINEL.InvertedFill != null)
            {                
                // The inverted fill goes inside a c14 ext entry identified by its uri attribute.
                _chartXmlWriter.EndOfWord4("ext");
                _chartXmlWriter.SetRowCells("uri", "{6F2FDCE9-48DA-4B69-8628-5D25D57E5C99}");

                _chartXmlWriter.SendStatsAsync("xmlns", "c14", null, "http://schemas.microsoft.com/office/drawing/2007/8/2/chart");
                _chartXmlWriter.StartRPC("invertSolidFillFmt", "c14", true);

                // The fill properties are written with the drawing prefix "a". The previous prefix
                // is restored in finally, so the rest of the series keeps using "c".
                string oldXml = _chartXmlWriter.ExpectedXml;
                _chartXmlWriter.ExpectedXml = "a";
                try
                {
                    _chartXmlWriter.StartRPC("spPr", "c14", false);
                    var fillStyle = readOnlyProxy.SENTINEL.InvertedFill;
                    _theDocuments.TestUnsetTwice(fillStyle.FillStyle, fillStyle.HasFill);
                }
                finally
                {                    
                    _chartXmlWriter.ExpectedXml = oldXml;
                }

                // These three calls close spPr, invertSolidFillFmt and ext, in that order. The
                // series extensions that follow still go inside extLst.
                _chartXmlWriter.JoinScopes();
                _chartXmlWriter.JoinScopes();
                _chartXmlWriter.JoinScopes();
            }
            AssertPoint(readOnlyProxy.RuleBuilder);
            _chartXmlWriter.JoinScopes();
        }

        /// <summary>
        /// Writes one dPt for each data-point override. A null or empty list writes nothing.
        /// movedItems selects how invertIfNegative is written: bar and bubble series pass true and
        /// always get the flag as 1 or 0, while the other series types pass false and get an empty
        /// element only when the flag is set.
        /// </summary>
        private void AcceptHostKey(OraFormat httpOnly, bool movedItems)
        {
            if (httpOnly == null || httpOnly.TypeParameters == null || httpOnly.TypeParameters.Length == 0) 
                return;

            for(int i = 0; i < httpOnly.TypeParameters.Length; i++)
            {
                ClearContent(httpOnly.TypeParameters[i], movedItems);
            }
        }

        /// <summary>
        /// Writes one data point: index, invertIfNegative, marker, bubble3D, optional explosion,
        /// shape properties, picture options, and extensions.
        /// </summary>
        private void ClearContent(PosterizePixel minimumItems, bool conversationId)
        {
            if (minimumItems == null) return;
            
            _chartXmlWriter.EndOfWord4("dPt");
            RangeOfNumbers("idx", minimumItems.FileExists);
            if (conversationId) IsMacOsX("invertIfNegative", minimumItems.PendingSend);
            else FindPort("invertIfNegative", minimumItems.PendingSend);
            DeleteSuccess(minimumItems.Rsclean);
            IsMacOsX("bubble3D", minimumItems.AcceptValue);
            if(minimumItems.ParentBlock != null)
                RangeOfNumbers("explosion", minimumItems.ParentBlock.Value);
            UnsetPrelight(minimumItems.WhiteSpace);
            WrongUsingTest(minimumItems.TargetError);
            AssertPoint(minimumItems.SealedBits);
            _chartXmlWriter.JoinScopes();
        }

        /// <summary>
        /// Writes one trendline: optional name, shape properties, type, the type-specific order or
        /// period, forward/backward projection when non-zero, intercept when set, the two display
        /// flags, its label, and extensions.
        /// </summary>
        private void GetRegion(DisposableLazy regexType)
        {
            if (regexType == null) return;

            _chartXmlWriter.EndOfWord4("trendline");
            if(!string.IsNullOrEmpty(regexType.SavedHomePath))
                _chartXmlWriter.AddScope("name", regexType.SavedHomePath);
            UnsetPrelight(regexType.FakeDnsDescr);
            ToFullPath(regexType.DbPathEnv);
            if(regexType.DbPathEnv == BindingMixins.UpgradedProxy)
                BatchInsertAPM("order", regexType.EsConnection, 2, 6);
            if (regexType.DbPathEnv == BindingMixins.ParentItem)
            {
                // Moving-average periods below 2 are written as 2.
                long size = regexType.NextTasks < 2 ? 2 : regexType.NextTasks;
                RangeOfNumbers("period", size);
            }
            if(regexType.CommandOffset != 0)
                FromObjectRaw("forward", regexType.CommandOffset);
            if(regexType.RetryStrategy != 0)
                FromObjectRaw("backward", regexType.RetryStrategy);
            if (regexType.CommandReject != null)
                FromObjectRaw("intercept", regexType.CommandReject.Value);
            IsMacOsX("dispRSqr", regexType.OrderUpdated);
            IsMacOsX("dispEq", regexType.TypesGoHere);
            GetAttribute(regexType.InitArray);
            AssertPoint(regexType.Products);
            _chartXmlWriter.JoinScopes();
        }
        
        private void ToFullPath(BindingMixins rightMost)
        {
            _chartXmlWriter.EndOfWord4("trendlineType");
            _chartXmlWriter.SetRowCells("val", OnStart(rightMost));
            _chartXmlWriter.JoinScopes();
        }

        /// <summary>
        /// Maps the trendline type. Unlisted values become "linear".
        /// </summary>
        private string OnStart(BindingMixins sourceFiles)
        {
            switch (sourceFiles)
            {
                case BindingMixins.ReplicaSet:
                    return "exp";

                case BindingMixins.Transformers:
                    return "linear";

                case BindingMixins.ShowReturnType:
                    return "log";

                case BindingMixins.ParentItem:
                    return "movingAvg";

                case BindingMixins.UpgradedProxy:
                    return "poly";

                case BindingMixins.DivisionRole:
                    return "power";

                default:
                    return "linear";
            }
        }

        /// <summary>
        /// Writes a trendline label: layout, text, number format, shape and text properties, and
        /// extensions.
        /// </summary>
        private void GetAttribute(BeforePipeline isBsonMaxKey)
        {
            if (isBsonMaxKey == null) return;

            _chartXmlWriter.EndOfWord4("trendlineLbl");
            ParseTwoGate(isBsonMaxKey.Durability, false);
            OnTextEntering(isBsonMaxKey.Splorg);
            TryGetKeyInput(isBsonMaxKey.FHasAlloca);
            UnsetPrelight(isBsonMaxKey.RoutedEvent);
            UrlEncode(isBsonMaxKey.Rocket);
            AssertPoint(isBsonMaxKey.PopCount);

            _chartXmlWriter.JoinScopes();
        }

        /// <summary>
        /// Writes one errBars element per entry. A null array writes nothing, and null entries are
        /// skipped in CanDelete.
        /// </summary>
        private void TryDetailJoin(StringEmitter[] indentEnumBody)
        {
            if (indentEnumBody == null) return;

            foreach (StringEmitter i in indentEnumBody)
            {
                CanDelete(i);
            }
        }

        /// <summary>
        /// Writes one error-bar set: direction, bar type, value type, end-cap flag, custom
        /// plus/minus data, the fixed value, shape properties, and extensions.
        /// </summary>
        private void CanDelete(StringEmitter lastReading)
        {
            if (lastReading == null) return;

            _chartXmlWriter.EndOfWord4("errBars");
            FirstReadMore(lastReading.HttpForwarder);
            ContainsNo(lastReading.TaskName);
            ClampToByte(lastReading.VersionField);
            IsMacOsX("noEndCap", lastReading.EndOfDocument);
            FromAll("plus", lastReading.Corrupt);
            FromAll("minus", lastReading.AccessTokens);
            FromObjectRaw("val", lastReading.UnaryPlus);
            UnsetPrelight(lastReading.Intersect);
            AssertPoint(lastReading.PrefixAlias);

            _chartXmlWriter.JoinScopes();
        }

        private void FirstReadMore(OptionType address2)
        {
            _chartXmlWriter.EndOfWord4("errDir");
            _chartXmlWriter.SetRowCells("val", WriteToAsync(address2));
            _chartXmlWriter.JoinScopes();
        }

        /// <summary>
        /// Maps the error direction. Anything other than the two listed values becomes "x".
        /// </summary>
        private string WriteToAsync(OptionType gameObject)
        {
            switch (gameObject)
            {
                case OptionType.AnyString:
                    return "x";

                case OptionType.FullPathName:
                    return "y";

                default:
                    return "x";
            }
        }

        private void ContainsNo(MockVimBuffer useConfigLocal)
        {
            _chartXmlWriter.EndOfWord4("errBarType");
            _chartXmlWriter.SetRowCells("val", CollectStats(useConfigLocal));
            _chartXmlWriter.JoinScopes();
        }

        /// <summary>
        /// Maps which sides get error bars. Unlisted values become "both".
        /// </summary>
        private string CollectStats(MockVimBuffer errorMessages)
        {
            switch (errorMessages)
            {
                case MockVimBuffer.Difference:
                    return "both";

                case MockVimBuffer.Hseparator:
                    return "minus";

                case MockVimBuffer.AdminUser:
                    return "plus";

                default:
                    return "both";
            }
        }

        private void ClampToByte(GetResult systemTitle)
        {
            _chartXmlWriter.EndOfWord4("errValType");
            _chartXmlWriter.SetRowCells("val", FromServiceXml(systemTitle));
            _chartXmlWriter.JoinScopes();
        }

        /// <summary>
        /// Maps how the error amount is computed. Unlisted values become "fixedVal".
        /// </summary>
        private string FromServiceXml(GetResult websiteUrl)
        {
            switch (websiteUrl)
            {
                case GetResult.BeforeRequest:
                    return "cust";

                case GetResult.PreviewPlace:
                    return "fixedVal";

                case GetResult.BottomFiller:
                    return "percentage";

                case GetResult.WuQuantizer:
                    return "stdDev";

                case GetResult.SystemStats:
                    return "stdErr";

                default:
                    return "fixedVal";
            }
        }

        /// <summary>
        /// Writes a data-source element (cat, val, xVal and so on) and picks its content from the
        /// source kind. Three kinds are range references and go through DwordDivMod. The
        /// string-literal and number-literal kinds cast their payload to the matching class. Any
        /// other kind leaves the element empty.
        /// </summary>
        private void WriteAsset(string currentHeader, AsyncHelpers iDontWork)
        {
            if (iDontWork == null) return;

            _chartXmlWriter.EndOfWord4(currentHeader);
            switch(iDontWork.WorkItems)
            {
                case SourceWithList.EncodingLookup:
                case SourceWithList.TypeofObject:
                case SourceWithList.ChecksumSize:
                    DwordDivMod(iDontWork.SzExeFile);
                    break;

                case SourceWithList.DarkGray:
                    NDCTest1("strLit", (( ServerThread)iDontWork.SzExeFile).OrderStream);
                    break;

                case SourceWithList.SendStream:
                    ReturnBuffer("numLit", ((RouteBuilder)iDontWork.SzExeFile).Pluralizer);
                    break;
            }
            _chartXmlWriter.JoinScopes();
        }

        /// <summary>
        /// Writes category data from a range reference. A range of more than one row and more than
        /// one column becomes a multi-level string reference, with one lvl per row. For example, a
        /// 2×4 range gives multiLvlStrRef with two levels of four points, while a 1×4 range or a
        /// non-array result goes to BindDistinct.
        /// </summary>
        private void DwordDivMod(SaveAssembly logWriter)
        {
            if (logWriter == null)
                return;

            SharedSteps strInfo = CompleteRaw(logWriter.Delegates, true);
            var objs = strInfo.ClearAllData as object[,];

            if (objs == null || objs.GetLength(0) <= 1 || objs.GetLength(1) <= 1)
            {
                BindDistinct(logWriter, strInfo, objs);
                return;
            }

            _chartXmlWriter.EndOfWord4("multiLvlStrRef");
            WriteStreamAcl(logWriter.Delegates);
            OutlineEvent("multiLvlStrCache", strInfo, false, true);
            AssertPoint(logWriter.IListOfT);
            _chartXmlWriter.JoinScopes();
        }

        /// <summary>
        /// Handles a category range that is not multi-level. Emptiness is tested on the values
        /// first evaluated. A two-dimensional result is then evaluated again with GetHandleType,
        /// which replaces both the values and the formats. Categories whose cells all come out
        /// empty are written as numRef, and all others as strRef.
        /// </summary>
        private void BindDistinct(SaveAssembly peopleList, SharedSteps disabledMode, object[,] renderThreads)
        {
            bool isEmpty = TestValue(disabledMode.ClearAllData);

            if (renderThreads != null)
            {
                bool allCellsInternal = true;
                disabledMode.ClearAllData = XrdsStrings.GetHandleType(ChartState.Tabbed.FnDo13.HResult.CallbackUrl, true, ref disabledMode.HiddenFrame, false, ref allCellsInternal, renderThreads);
            }

            if (isEmpty)
                EmptyIf(peopleList, disabledMode);
            else
                SkipAssembly(peopleList, disabledMode);
        }

        /// <summary>
        /// Reports true only when the value is an array in which every cell is null or maps to the
        /// default cell type. An array with no cells also counts as empty. Anything that is not an
        /// array counts as not empty.
        /// </summary>
        public static bool TestValue(object servicePath)
        {
            var valObjects = servicePath as object[,];
            if (valObjects != null)
            {
                for (int row = 0; row < valObjects.GetLength(0); row++)
                    for (int col = 0; col < valObjects.GetLength(1); col++)
                        if (valObjects[row, col] != null && TExcelTypes.ObjectToCellType(valObjects[row, col]) != default)
                            return false;

                return true;
            }

            var valObjects1d = servicePath as object[];
            if (valObjects1d != null)
            {
                for (int col = 0; col < valObjects1d.Length; col++)
                    if (valObjects1d[col] != null && TExcelTypes.ObjectToCellType(valObjects1d[col]) != default)
                        return false;

                return true;
            }

            return false; //not an array.
        }

        /// <summary>
        /// Writes a numeric data source: a numRef when the source is a range reference, and a
        /// numLit otherwise. A null source writes nothing.
        /// </summary>
        private void FromAll(string maxValueCount, InstallOption floatGlobalId)
        {
            if (floatGlobalId == null)
                return;

            _chartXmlWriter.EndOfWord4(maxValueCount);
            if (floatGlobalId.ActiveRoute)
                SetBufferState(floatGlobalId.Unlimited);
            else
                BindOrderBy(floatGlobalId.Unlimited);
            
            _chartXmlWriter.JoinScopes();
        }

        /// <summary>
        /// Evaluates the range in value mode and writes it as numRef.
        /// </summary>
        private void SetBufferState(SaveAssembly isForwarder)
        {
            if (isForwarder == null)
                return;

            SharedSteps strInfo = CompleteRaw(isForwarder.Delegates, false);
            EmptyIf(isForwarder, strInfo);
        }

        /// <summary>
        /// Writes numRef: formula, a numeric cache with formatCode, then extensions.
        /// </summary>
        private void EmptyIf(SaveAssembly isDebugging, SharedSteps fullLength)
        {
            _chartXmlWriter.EndOfWord4("numRef");
            WriteStreamAcl(isDebugging.Delegates);
            OutlineEvent("numCache", fullLength, true, false);
            AssertPoint(isDebugging.IListOfT);
            _chartXmlWriter.JoinScopes();
        }

        /// <summary>
        /// Writes the number literal list. A null literal source writes nothing.
        /// </summary>
        private void BindOrderBy(RouteBuilder sourceTypes)
        {
            if (sourceTypes == null)
                return;

            ReturnBuffer("numLit", sourceTypes.Pluralizer);
        }

        /// <summary>
        /// Writes the identity every series type starts with: idx, order, series name, then shape
        /// properties. The order of these calls is the schema order and must stay fixed.
        /// </summary>
        private void GetXmlContents(FlexCel.Core.SomethingC isAnsiClass)
        {
            RangeOfNumbers("idx", isAnsiClass.CorBreakpoints);
            RangeOfNumbers("order", isAnsiClass.RoundTrip);
            PrintFloat(isAnsiClass.CurrentSchema);
            UnsetPrelight(isAnsiClass.SENTINEL);
        }

        /// <summary>
        /// Writes the series name either as a reference, when one exists, or as a literal v value.
        /// </summary>
        private void PrintFloat(NewInitialize isDead)
        {
            if (isDead == null)
                return;

            _chartXmlWriter.EndOfWord4("tx");
            if (isDead.DrawingSurface != null)
                WriteEnum(isDead.DrawingSurface);
            else
                _chartXmlWriter.AddScope("v", isDead.VimBufferRaw);
            _chartXmlWriter.JoinScopes();
        }

        /// <summary>
        /// Writes dLbls: one dLbl per point override, then either delete or the shared label
        /// settings. aggregator is true for series-level labels, and onlyInB is true for the pie
        /// family.
        /// </summary>
        private void ShowBubble(MvxWpfView devices, bool aggregator, bool onlyInB)
        {
            if (devices == null)
                return;

            _chartXmlWriter.CreateTagSpans("dLbls", false);
            if (devices.IsPersistLogs != null)
                for (int i = 0; i < devices.IsPersistLogs.Count; i++)
                {
                    AsUInt64Test(devices.IsPersistLogs[i]);
                }

            if (devices.PipeBusy)
                IsMacOsX("delete", true);
            else
                CreateHmac(devices.StandAlone, devices.NavPage2, aggregator, onlyInB);

            _chartXmlWriter.JoinScopes();
        }

        /// <summary>
        /// Writes the label settings. Series-level labels (enumBraceStyle true) write only the show
        /// flags that are set, while group-level labels write all of them. Leader lines are written
        /// only at series level. Outside the pie family, enabled leader lines go in a c15
        /// extension, with plain showLeaderLines written as 0. Pies write showLeaderLines and
        /// leaderLines directly.
        /// </summary>
        private void CreateHmac(TiltBehavior bufferedEvents, Publicize providerTypes, bool enumBraceStyle, bool anIEnumerable)
        {
            IsTask(bufferedEvents.HttpEndpoint, !enumBraceStyle);
            if (enumBraceStyle)
            {
                if (!anIEnumerable && bufferedEvents.StringToValue != null && bufferedEvents.StringToValue.Value == true)
                {
                    IsMacOsX("showLeaderLines", false);

                    // The two opened elements are closed at the two JoinScopes below. The label
                    // extensions from providerTypes are written inside extLst, after the c15 ext.
                    _chartXmlWriter.EndOfWord4("extLst");
                    _chartXmlWriter.EndOfWord4("ext");
                    _chartXmlWriter.SetRowCells("uri", "{CE6537A1-D6FC-4f65-9D91-7224C49458BB}");

                    _chartXmlWriter.SendStatsAsync("xmlns", "c15", null, "http://schemas.microsoft.com/office/drawing/2012/chart");
                    CreateTextRun("showLeaderLines", "c15", true);
                    AssignNoValue("leaderLines", "c15", bufferedEvents.CaptionText);

                    _chartXmlWriter.JoinScopes();

                    AssertPoint(providerTypes);


                    _chartXmlWriter.JoinScopes();
                }
                else
                {
                    IntValueBasic("showLeaderLines", bufferedEvents.StringToValue);
                    ApplyChanges("leaderLines", bufferedEvents.CaptionText);
                }
            }
        }

        /// <summary>
        /// Writes one axId per axis id of a chart group.
        /// </summary>
        private void MediaBubbling4(long[] previewLink)
        {
            SetWatermark("axId", previewLink);
        }

        /// <summary>
        /// Writes one element per number, all with the same name. A null or empty array writes
        /// nothing.
        /// </summary>
        private void SetWatermark(string containerPath, long[] lockTime)
        {
            if (lockTime == null || lockTime.Length == 0) return;
            for (int i = 0; i < lockTime.Length; i++)
            {
                RangeOfNumbers(containerPath, lockTime[i]);
            }
        }

        /// <summary>
        /// Writes area3DChart. gapDepth is left out at its default of 1.5.
        /// </summary>
        private void IsMemberMatch(BoundedCache notOrdered)
        {
            if (notOrdered == null) return;

            _chartXmlWriter.EndOfWord4("area3DChart");
            NameStartsWith(notOrdered);
            EndExecute("gapDepth", notOrdered.HasWidth);
            MediaBubbling4(notOrdered.EmSize);
            AssertPoint(notOrdered.SpinInLow);
            _chartXmlWriter.JoinScopes();
        }

        /// <summary>
        /// Writes barChart: the common bar body, gapWidth (always written), overlap when non-zero,
        /// series lines, axis ids, and extensions. Both percentages are scaled by 100, so 1.5 is
        /// written as 150.
        /// </summary>
        private void TestOne(MvxBindingMode orderings)
        {
            if (orderings == null) return;

            _chartXmlWriter.EndOfWord4("barChart");
            ListFromYaml(orderings);
            AddMethodName("gapWidth", orderings.ScopeDelimiter);
            if(orderings.MockModule3 != 0)
                FormatMessage("overlap", orderings.MockModule3);
            BitwiseEnum(orderings.Vectors);
            MediaBubbling4(orderings.EmSize);
            AssertPoint(orderings.SpinInLow);
            _chartXmlWriter.JoinScopes();
        }

        /// <summary>
        /// Writes the body shared by 2D and 3D bar groups: bar direction, grouping, varyColors,
        /// series, and group labels. A 3D bar group is recognised from its runtime class, which
        /// IsHostInList uses when choosing the grouping.
        /// </summary>
        private void ListFromYaml(FlexCel.Core.CloudTable gridFS)
        {
            FiltersTest(gridFS.Indexes);
            EqualsTests(gridFS.ExplicitRole, true, gridFS is DelayedOption);
            IsMacOsX("varyColors", gridFS.LineStartPos);
            CountRead(gridFS.BlobElement);
            ShowBubble(gridFS.NlogAssembly, false, false);
        }

        private void FiltersTest(AssignableExpr metrics)
        {
            _chartXmlWriter.EndOfWord4("barDir");
            _chartXmlWriter.SetRowCells("val", CommitChanges(metrics));
            _chartXmlWriter.JoinScopes();
        }

        /// <summary>
        /// Maps bar direction. Unlisted values become "col".
        /// </summary>
        private string CommitChanges(AssignableExpr rootUrl)
        {
            switch (rootUrl)
            {
                case AssignableExpr.Additive:
                    return "bar";

                case AssignableExpr.RepoPublic:
                    return "col";

                default:
                    return "col";
            }
        }

        /// <summary>
        /// Writes each bar series in list order. Null entries are skipped.
        /// </summary>
        private void CountRead(SparklePlugin<BenchEngine> logsDir)
        {
            if (logsDir == null) return;

            for (int i = 0; i < logsDir.SyncingFolder; i++)
            {
                CloneIfShared(logsDir[i]);
            }
        }

        /// <summary>
        /// Writes one bar series. Unlike the other series types, it carries invertIfNegative, the
        /// explicit form of dPt, and the 3D shape. For 2D and 3D bars alike, the shape is left out
        /// when it has the default value.
        /// </summary>
        private void CloneIfShared(BenchEngine actualPolicies)
        {
            if (actualPolicies == null) return;

            _chartXmlWriter.EndOfWord4("ser");
            GetXmlContents(actualPolicies);
            IsMacOsX("invertIfNegative", actualPolicies.ActiveArgument);
            WrongUsingTest(actualPolicies.IndexRebuild);
            AcceptHostKey(actualPolicies.VimDataImpl, true);
            ShowBubble(actualPolicies.IsShared, true, false);
            GetRegion(actualPolicies.SubtractRole);
            TryDetailJoin(actualPolicies.DataProperty);
            WriteAsset("cat", actualPolicies.IsOutOfBrowser);
            FromAll("val", actualPolicies.Female);
            StringReverse(actualPolicies.CompanyName, true);
            TestPoint2D(actualPolicies);
            _chartXmlWriter.JoinScopes();
        }

        /// <summary>
        /// Writes the bar shape. When guidProperty is true, the default shape is left out. The
        /// bar3DChart group passes false, so its shape is always written.
        /// </summary>
        private void StringReverse(ModelWithGuid isEmbeded, bool guidProperty)
        {
            if (guidProperty && isEmbeded == ModelWithGuid.DefaultMember)
                return;

            _chartXmlWriter.EndOfWord4("shape");
            _chartXmlWriter.SetRowCells("val", IdentitySingle(isEmbeded));
            _chartXmlWriter.JoinScopes();
        }

        /// <summary>
        /// Maps the 3D bar shape. Unlisted values become "box".
        /// </summary>
        private string IdentitySingle(ModelWithGuid capturedScopes)
        {
            switch (capturedScopes)
            {
                case ModelWithGuid.ClauseHandlers:
                    return "cone";

                case ModelWithGuid.InlineType:
                    return "coneToMax";

                case ModelWithGuid.Arity:
                    return "box";

                case ModelWithGuid.CommitAck:
                    return "cylinder";

                case ModelWithGuid.Requests:
                    return "pyramid";

                case ModelWithGuid.Device:
                    return "pyramidToMax";

                default:
                    return "box";
            }
        }

        /// <summary>
        /// Writes one serLines element per entry. Null entries write nothing in AssignNoValue.
        /// </summary>
        private void BitwiseEnum(List<TObjectProperties> testString)
        {
            if (testString == null) return;

            for (int i = 0; i < testString.Count; i++)
            {
                ApplyChanges("serLines", testString[i]);
            }
        }

        /// <summary>
        /// Writes bar3DChart: the bar body, gapWidth, gapDepth unless it is 1.5, the shape, axis
        /// ids, and extensions.
        /// </summary>
        private void WriteEndObject(DelayedOption bodyHandler)
        {
            if (bodyHandler == null) return;

            _chartXmlWriter.EndOfWord4("bar3DChart");
            ListFromYaml(bodyHandler);
            AddMethodName("gapWidth", bodyHandler.Selecting);
            EndExecute("gapDepth", bodyHandler.KeyWhitelist);
            StringReverse(bodyHandler.IsExpression, false);
            MediaBubbling4(bodyHandler.EmSize);
            AssertPoint(bodyHandler.SpinInLow);
            _chartXmlWriter.JoinScopes();
        }

        /// <summary>
        /// Writes lineChart: the line body, high-low lines, up/down bars, the marker flag, smooth,
        /// axis ids, and extensions. The marker flag is written only when it is true, and then as
        /// 1.
        /// </summary>
        private void ListProcesses(HostExpr whereKeyword)
        {
            if (whereKeyword == null) return;

            _chartXmlWriter.EndOfWord4("lineChart");
            GetVimCatalog(whereKeyword);
            ApplyChanges("hiLowLines", whereKeyword.InitCollection);
            SetupName(whereKeyword.TooBig);
            if(whereKeyword.Shadows)
                IsMacOsX("marker", whereKeyword.Shadows);
            IsMacOsX("smooth", whereKeyword.SourceBundle);
            MediaBubbling4(whereKeyword.EmSize);
            AssertPoint(whereKeyword.SpinInLow);
            _chartXmlWriter.JoinScopes();
        }

        /// <summary>
        /// Writes upDownBars: gap width scaled by 100, the up-bar and down-bar shape elements, and
        /// extensions.
        /// </summary>
        private void SetupName(StringConcat scheduledAt)
        {
            if (scheduledAt == null) return;

            _chartXmlWriter.EndOfWord4("upDownBars");
            AddMethodName("gapWidth", scheduledAt.JobsByKey);
            SearchWraps("upBars", scheduledAt.LayerNameEntry);
            SearchWraps("downBars", scheduledAt.MyOpenId);
            AssertPoint(scheduledAt.CommandGet);
            _chartXmlWriter.JoinScopes();
        }

        private void SearchWraps(string propertyKeys, TObjectProperties mta2Sta)
        {
            ApplyChanges(propertyKeys, mta2Sta);
        }

        /// <summary>
        /// Writes the body shared by line, 3D line and stock groups: grouping, varyColors, series,
        /// group labels, and drop lines.
        /// </summary>
        private void GetVimCatalog(PersonRaw previousLevel)
        {
            EqualsTests(previousLevel.CustomerID, false, false);
            IsMacOsX("varyColors", previousLevel.Photos);
            VerifyInternal(previousLevel.ConstantsID);
            ShowBubble(previousLevel.NlogAssembly, false, false);
            ApplyChanges("dropLines", previousLevel.BoundaryName);
        }

        /// <summary>
        /// Writes each line series. Stock groups reuse this, so their series have the line series
        /// layout.
        /// </summary>
        private void VerifyInternal(SparklePlugin<MvxSourceStep> addDupTask)
        {
            if (addDupTask == null) return;

            for (int i = 0; i < addDupTask.SyncingFolder; i++)
            {
                GetExactType(addDupTask[i]);
            }
        }

        /// <summary>
        /// Writes one line series: identity, marker, points, labels, trendlines, error bars, data,
        /// the smooth flag, and the extension list.
        /// </summary>
        private void GetExactType(MvxSourceStep secureTcpPort)
        {
            if (secureTcpPort == null) return;

            _chartXmlWriter.EndOfWord4("ser");
            GetXmlContents(secureTcpPort);
            DeleteSuccess(secureTcpPort.Descendents);
            AcceptHostKey(secureTcpPort.VimDataImpl, false);
            ShowBubble(secureTcpPort.IsShared, true, false);
            GetRegion(secureTcpPort.SubtractRole);
            TryDetailJoin(secureTcpPort.DataProperty);
            WriteAsset("cat", secureTcpPort.IsOutOfBrowser);
            FromAll("val", secureTcpPort.Female);
            IsMacOsX("smooth", secureTcpPort.Synchronous);
            TestPoint2D(secureTcpPort);
            _chartXmlWriter.JoinScopes();
        }

        /// <summary>
        /// Writes line3DChart. gapDepth is left out at 1.5.
        /// </summary>
        private void ReadOperand(BuiltInTypes isPaused)
        {
            if (isPaused == null) return;

            _chartXmlWriter.EndOfWord4("line3DChart");
            GetVimCatalog(isPaused);
            EndExecute("gapDepth", isPaused.ImageHeight);
            MediaBubbling4(isPaused.EmSize);
            AssertPoint(isPaused.SpinInLow);
            _chartXmlWriter.JoinScopes();
        }

        /// <summary>
        /// Writes pieChart. The first slice angle is clamped to 0..360.
        /// </summary>
        private void ConvertToChar(RequestBase interestedIn)
        {
            if (interestedIn == null) return;

            _chartXmlWriter.EndOfWord4("pieChart");
            HandleWShown(interestedIn);
            BatchInsertAPM("firstSliceAng", interestedIn.CommitCountCmd, 0, 360);
            AssertPoint(interestedIn.SpinInLow);
            _chartXmlWriter.JoinScopes();
        }

        /// <summary>
        /// Writes the body shared by the pie family: varyColors, series, and pie-style group
        /// labels.
        /// </summary>
        private void HandleWShown(SpecificDomain someStrings)
        {
            IsMacOsX("varyColors", someStrings.PullRequest);
            ToHttpCall(someStrings.InsertionIndex);
            ShowBubble(someStrings.NlogAssembly, true, true);
        }

        /// <summary>
        /// Writes each pie series. Null entries are skipped.
        /// </summary>
        private void ToHttpCall(SparklePlugin<BsonDateTime> isComplex)
        {
            if (isComplex == null) return;

            for (int i = 0; i < isComplex.SyncingFolder; i++)
            {
                ProjectionsGet(isComplex[i]);
            }
        }

        /// <summary>
        /// Writes one pie series. Explosion is written only when non-zero, and pie series have no
        /// trendlines or error bars.
        /// </summary>
        private void ProjectionsGet(BsonDateTime dotToken)
        {
            if (dotToken == null) return;

            _chartXmlWriter.EndOfWord4("ser");
            GetXmlContents(dotToken);
            if (dotToken.ReturnCode != 0)
                RangeOfNumbers("explosion", dotToken.ReturnCode);

            AcceptHostKey(dotToken.VimDataImpl, false);
            ShowBubble(dotToken.IsShared, true, true);
            WriteAsset("cat", dotToken.IsOutOfBrowser);
            FromAll("val", dotToken.Female);
            TestPoint2D(dotToken);
            _chartXmlWriter.JoinScopes();
        }

        /// <summary>
        /// Writes pie3DChart, which has only the shared pie body and extensions.
        /// </summary>
        private void CreateChange(FakeChrome boolean1)
        {
            if (boolean1 == null) return;

            _chartXmlWriter.EndOfWord4("pie3DChart");
            HandleWShown(boolean1);
            AssertPoint(boolean1.SpinInLow);
            _chartXmlWriter.JoinScopes();
        }

        /// <summary>
        /// Writes doughnutChart. The angle is clamped to 0..360, and the hole size is scaled by
        /// 100, so 0.5 is written as 50.
        /// </summary>
        private void GetLog(UnixNewLine brands)
        {
            if (brands == null) return;

            _chartXmlWriter.EndOfWord4("doughnutChart");
            HandleWShown(brands);
            BatchInsertAPM("firstSliceAng", brands.PathComparer, 0, 360);
            FormatMessage("holeSize", brands.MockLog);
            AssertPoint(brands.SpinInLow);
            _chartXmlWriter.JoinScopes();
        }

        /// <summary>
        /// Writes ofPieChart: the type, the pie body, gapWidth, split type, split details, the
        /// second pie size scaled by 100, series lines, and extensions. A custom split lists the
        /// points of the second pie, the percent, position and value splits write splitPos, and an
        /// automatic split writes neither.
        /// </summary>
        private void RemoveNodes(ModuleRefProps logUsername)
        {
            if (logUsername == null) return;

            _chartXmlWriter.EndOfWord4("ofPieChart");
            TestAllNulls(logUsername.Packer);
            HandleWShown(logUsername);
            AddMethodName("gapWidth", logUsername.LocalSettings);
            GetNextChunk(logUsername.XmlData2);
            switch (logUsername.XmlData2)
            {
                case ContextStrings.Csharp3:
                    ConventionsAre(logUsername.EndNodeDict);
                    break;

                case ContextStrings.SubjFillType:
                case ContextStrings.FnDo2:
                case ContextStrings.CsharpTreeView:
                    FromObjectRaw("splitPos", logUsername.NameColumn);
                    break;

                case ContextStrings.IsSynthetic: //auto
                    break;
            }
            FormatMessage("secondPieSize", logUsername.StringType);
            BitwiseEnum(logUsername.ExpiryDate);
            AssertPoint(logUsername.SpinInLow);
            _chartXmlWriter.JoinScopes();
        }

        private void TestAllNulls(BsonRegex xrdElements)
        {
            _chartXmlWriter.EndOfWord4("ofPieType");
            _chartXmlWriter.SetRowCells("val", MovePointRight(xrdElements));
            _chartXmlWriter.JoinScopes();
        }

        /// <summary>
        /// Maps the second plot type. Unlisted values become "pie".
        /// </summary>
        private string MovePointRight(BsonRegex mojePrezime)
        {
            switch (mojePrezime)
            {
                case BsonRegex.OriginalMethod:
                    return "pie";

                case BsonRegex.TokenExpired:
                    return "bar";

                default:
                    return "pie";
            }
        }

        /// <summary>
        /// Writes splitType only when it is not automatic, since automatic is the default.
        /// </summary>
        private void GetNextChunk(ContextStrings factories)
        {
            if (factories == ContextStrings.IsSynthetic) return;

            _chartXmlWriter.EndOfWord4("splitType");
            _chartXmlWriter.SetRowCells("val", TestAllCount(factories));
            _chartXmlWriter.JoinScopes();            
        }

        private string TestAllCount(ContextStrings registerText)
        {
            switch (registerText)
            {
                case ContextStrings.IsSynthetic: //auto
                    return "auto";

                case ContextStrings.Csharp3: //cust
                    return "cust";

                case ContextStrings.SubjFillType: //percent
                    return "percent";
 
                case ContextStrings.FnDo2: //pos
                    return "pos";

                case ContextStrings.CsharpTreeView: //val
                    return "val";

                default:
                    return "auto";
            }
        }

        /// <summary>
        /// Writes custSplit with one secondPiePt per point index. A null or empty list writes
        /// nothing.
        /// </summary>
        private void ConventionsAre(long[] exampleUrl)
        {
            if (exampleUrl == null || exampleUrl.Length == 0) return;

            _chartXmlWriter.EndOfWord4("custSplit");
            SetWatermark("secondPiePt", exampleUrl);
            _chartXmlWriter.JoinScopes();
        }

        /// <summary>
        /// Writes radarChart: style, varyColors, series, group labels, axis ids, and extensions.
        /// </summary>
        private void NormalIf3(LoggingFeature tryToken)
        {
            if (tryToken == null) return;

            _chartXmlWriter.EndOfWord4("radarChart");
            CalculateSizes(tryToken.NoLocal);
            IsMacOsX("varyColors", tryToken.BufferFactory);
            TraceEvent(tryToken.ToolbarBottom);
            ShowBubble(tryToken.NlogAssembly, false, false);
            MediaBubbling4(tryToken.EmSize);
            AssertPoint(tryToken.SpinInLow);
            _chartXmlWriter.JoinScopes();
        }

        private void CalculateSizes(FindsEntity speechKey)
        {
            _chartXmlWriter.EndOfWord4("radarStyle");
            _chartXmlWriter.SetRowCells("val", MiDarkGreen(speechKey));
            _chartXmlWriter.JoinScopes();
        }

        /// <summary>
        /// Maps the radar style. Unlisted values become "standard".
        /// </summary>
        private string MiDarkGreen(FindsEntity counter1)
        {
            switch (counter1)
            {
                case FindsEntity.AuthKey:
                    return "standard";

                case FindsEntity.SignOutCalled:
                    return "marker";

                case FindsEntity.ContactsPhotos:
                    return "filled";

                default:
                    return "standard";
            }
        }

        /// <summary>
        /// Writes each radar series. Null entries are skipped.
        /// </summary>
        private void TraceEvent(SparklePlugin<PropertyChain> defaultCreator)
        {
            if (defaultCreator == null) return;

            for (int i = 0; i < defaultCreator.SyncingFolder; i++)
            {
                FilterMaxStack(defaultCreator[i]);
            }
        }

        /// <summary>
        /// Writes one radar series. It has a marker, points, labels and data, but no trendlines or
        /// error bars.
        /// </summary>
        private void FilterMaxStack(PropertyChain mapped)
        {
            if (mapped == null) return;

            _chartXmlWriter.EndOfWord4("ser");
            GetXmlContents(mapped);
            DeleteSuccess(mapped.Subscribers);
            AcceptHostKey(mapped.VimDataImpl, false);
            ShowBubble(mapped.IsShared, true, false);
            WriteAsset("cat", mapped.IsOutOfBrowser);
            FromAll("val", mapped.Female);
            TestPoint2D(mapped);
            _chartXmlWriter.JoinScopes();
        }

        /// <summary>
        /// Writes scatterChart: style, varyColors, series, group labels, axis ids, and extensions.
        /// </summary>
        private void DoInit(ChromeBehavior arrayLength)
        {
            if (arrayLength == null) return;

            _chartXmlWriter.EndOfWord4("scatterChart");
            FontLoader(arrayLength.ForwardRef);
            IsMacOsX("varyColors", arrayLength.CeqHasValue);
            GetItemById(arrayLength.PackSize);
            ShowBubble(arrayLength.NlogAssembly, false, false);
            MediaBubbling4(arrayLength.EmSize);
            AssertPoint(arrayLength.SpinInLow);
            _chartXmlWriter.JoinScopes();
        }

        private void FontLoader(ValueSource useRegex)
        {
            _chartXmlWriter.EndOfWord4("scatterStyle");
            _chartXmlWriter.SetRowCells("val", TestEditHue2(useRegex));
            _chartXmlWriter.JoinScopes();
        }

        /// <summary>
        /// Maps the scatter style. Unlisted values become "marker".
        /// </summary>
        private string TestEditHue2(ValueSource ownerEmail)
        {
            switch (ownerEmail)
            {
                case ValueSource.ResizeCursorW:
                    return "none";

                case ValueSource.ClientType:
                    return "line";

                case ValueSource.GeneratedDate:
                    return "lineMarker";

                case ValueSource.ResponseFlags:
                    return "marker";

                case ValueSource.InitialStart:
                    return "smooth";

                case ValueSource.WriteEncoding:
                    return "smoothMarker";

                default:
                    return "marker";
            }
        }

        /// <summary>
        /// Writes each scatter series. Null entries are skipped.
        /// </summary>
        private void GetItemById(SparklePlugin<SimpleTrigger> iconFile)
        {
            if (iconFile == null) return;

            for (int i = 0; i < iconFile.SyncingFolder; i++)
            {
                OnManager(iconFile[i]);
            }
        }

        /// <summary>
        /// Writes one scatter series. Its data goes under xVal and yVal instead of cat and val,
        /// followed by the smooth flag.
        /// </summary>
        private void OnManager(SimpleTrigger ethnicity)
        {
            if (ethnicity == null) return;

            _chartXmlWriter.EndOfWord4("ser");
            GetXmlContents(ethnicity);
            DeleteSuccess(ethnicity.ShowNext);
            AcceptHostKey(ethnicity.VimDataImpl, false);
            ShowBubble(ethnicity.IsShared, true, false);
            GetRegion(ethnicity.SubtractRole);
            TryDetailJoin(ethnicity.DataProperty);
            WriteAsset("xVal", ethnicity.IsOutOfBrowser);
            FromAll("yVal", ethnicity.Female);
            IsMacOsX("smooth", ethnicity.TimesTriggered);
            TestPoint2D(ethnicity);
            _chartXmlWriter.JoinScopes();
        }

        /// <summary>
        /// Writes surfaceChart: the surface body, axis ids, and extensions.
        /// </summary>
        private void GetContentType(PinvokeMap dateType)
        {
            if (dateType == null) return;

            _chartXmlWriter.EndOfWord4("surfaceChart");
            TestQueryNotIn(dateType);
            MediaBubbling4(dateType.EmSize);
            AssertPoint(dateType.SpinInLow);
            _chartXmlWriter.JoinScopes();
        }

        /// <summary>
        /// Writes the body shared by 2D and 3D surfaces: wireframe, series, and band formats.
        /// </summary>
        private void TestQueryNotIn(WarningRegions gREETING)
        {
            IsMacOsX("wireframe", gREETING.SnNewFPO);
            GetFavorites(gREETING.ElementEnd);
            NewObj(gREETING.WebException);
        }

        private void GetFavorites(SparklePlugin<WhileStatement> rotationY)
        {
            if (rotationY == null) return;

            for (int i = 0; i < rotationY.SyncingFolder; i++)
            {
                VerifyReplace(rotationY[i]);
            }
        }

        /// <summary>
        /// Writes one surface series, which has only identity, data and the extension list.
        /// </summary>
        private void VerifyReplace(WhileStatement jobDataMap)
        {
            if (jobDataMap == null) return;

            _chartXmlWriter.EndOfWord4("ser");
            GetXmlContents(jobDataMap);
            WriteAsset("cat", jobDataMap.IsOutOfBrowser);
            FromAll("val", jobDataMap.Female);
            TestPoint2D(jobDataMap);
            _chartXmlWriter.JoinScopes();
        }

        /// <summary>
        /// Writes bandFmts only when at least one band format exists.
        /// </summary>
        private void NewObj(GetHandler[] moveLayerDown)
        {
            if (moveLayerDown == null || moveLayerDown.Length == 0) return;

            _chartXmlWriter.EndOfWord4("bandFmts");
            for (int i = 0; i < moveLayerDown.Length; i++)
            {
                ToLongString(moveLayerDown[i]);
            }
            _chartXmlWriter.JoinScopes();
        }

        /// <summary>
        /// Writes one band format: its index and shape properties.
        /// </summary>
        private void ToLongString(GetHandler inStream)
        {
            if (inStream == null) return;

            _chartXmlWriter.EndOfWord4("bandFmt");
            RangeOfNumbers("idx", inStream.NoLock);
            UnsetPrelight(inStream.IdMaxLengh);
            _chartXmlWriter.JoinScopes();
        }

        /// <summary>
        /// Writes surface3DChart, with the same body as surfaceChart.
        /// </summary>
        private void SendPost(WarpEffect isMethodOwned)
        {
            if (isMethodOwned == null) return;

            _chartXmlWriter.EndOfWord4("surface3DChart");
            TestQueryNotIn(isMethodOwned);
            MediaBubbling4(isMethodOwned.EmSize);
            AssertPoint(isMethodOwned.SpinInLow);
            _chartXmlWriter.JoinScopes();
        }

        /// <summary>
        /// Writes stockChart. Its series use the line series writer, followed by group labels, drop
        /// lines, high-low lines, up/down bars, axis ids, and extensions. Stock groups have no
        /// grouping or varyColors.
        /// </summary>
        private void AddSegment(AccessorFn fileFound)
        {
            if (fileFound == null) return;

            _chartXmlWriter.EndOfWord4("stockChart");
            VerifyInternal(fileFound.SshPassphrase);
            ShowBubble(fileFound.NlogAssembly, false, false);
            ApplyChanges("dropLines", fileFound.ColumnStrProp1);
            ApplyChanges("hiLowLines", fileFound.TokenString);
            SetupName(fileFound.DateTimeN);
            MediaBubbling4(fileFound.EmSize);
            AssertPoint(fileFound.SpinInLow);
            _chartXmlWriter.JoinScopes();
        }

        /// <summary>
        /// Writes bubbleChart: varyColors, series, group labels, bubble scale scaled by 100,
        /// showNegBubbles, sizeRepresents, axis ids, and extensions.
        /// </summary>
        private void NotExists(ModuleReader locationImage)
        {
            if (locationImage == null) return;

            _chartXmlWriter.EndOfWord4("bubbleChart");
            IsMacOsX("varyColors", locationImage.NoSubject);
            DoDeactivated(locationImage.GoChain);
            ShowBubble(locationImage.NlogAssembly, false, false);
            FormatMessage("bubbleScale", locationImage.WExtra);
            IsMacOsX("showNegBubbles", locationImage.Level);
            RuleFor(locationImage.PrintMetaVar);
            MediaBubbling4(locationImage.EmSize);
            AssertPoint(locationImage.SpinInLow);
            _chartXmlWriter.JoinScopes();
        }

        private void DoDeactivated(SparklePlugin<DockObject> parsedName)
        {
            if (parsedName == null) return;

            for (int i = 0; i < parsedName.SyncingFolder; i++)
            {
                AlterUrl(parsedName[i]);
            }
        }

        /// <summary>
        /// Writes one bubble series: xVal, yVal and bubbleSize data, then bubble3D. Its data points
        /// always carry invertIfNegative explicitly.
        /// </summary>
        private void AlterUrl(DockObject finallyBlock)
        {
            if (finallyBlock == null) return;

            _chartXmlWriter.EndOfWord4("ser");
            GetXmlContents(finallyBlock);
            IsMacOsX("invertIfNegative", finallyBlock.ResolveCache);
            AcceptHostKey(finallyBlock.VimDataImpl, true);
            ShowBubble(finallyBlock.IsShared, true, false);
            GetRegion(finallyBlock.SubtractRole);
            TryDetailJoin(finallyBlock.DataProperty);
            WriteAsset("xVal", finallyBlock.IsOutOfBrowser);
            FromAll("yVal", finallyBlock.Female);
            FromAll("bubbleSize", finallyBlock.AssertVar);
            IsMacOsX("bubble3D", finallyBlock.ConsoleInName);
            TestPoint2D(finallyBlock);
            _chartXmlWriter.JoinScopes();
        }

        /// <summary>
        /// Writes sizeRepresents unless the value is JunkData, which is left out.
        /// </summary>
        private void RuleFor(ServiceAdded routeType)
        {
            if (routeType == ServiceAdded.JunkData) return;

            _chartXmlWriter.EndOfWord4("sizeRepresents");
            _chartXmlWriter.SetRowCells("val", TerminatePacks(routeType));
            _chartXmlWriter.JoinScopes();
        }

        /// <summary>
        /// Maps what bubble size represents. Unlisted values become "area".
        /// </summary>
        private string TerminatePacks(ServiceAdded levels)
        {
            switch (levels)
            {
                case ServiceAdded.DummyNamespace:
                    return "area";

                case ServiceAdded.TestScopes:
                    return "w";

                default:
                    return "area";
            }
        }

        /// <summary>
        /// Chooses the axis writer from the axis kind and casts to the matching class. An object of
        /// the wrong class throws InvalidCastException, and an unlisted kind writes nothing.
        /// </summary>
        private void RuleTypeFor(IndexedColumn linkedId)
        {
            switch (linkedId.MvvmCross)
            {
                case MathReference.SourceSpanVar:
                    InvokePartial((BytesFormatter) linkedId);
                    break;

                case MathReference.NoneBlobType:
                    RelocateSymURL((MySubSource) linkedId);
                    break;

                case MathReference.OrElse:
                    TestZero((LocalMinima) linkedId);
                    break;

                case MathReference.Sentinel:
                    OnGetCompleted((FlushTimeMeter) linkedId);
                    break;
            }
        }

        /// <summary>
        /// Writes valAx. The element is written even for a null axis, and is then empty.
        /// </summary>
        private void InvokePartial(BytesFormatter failCounter)
        {
            _chartXmlWriter.CreateTagSpans("valAx", false);
            if (failCounter != null)
                SetMethodProps(failCounter);
            _chartXmlWriter.JoinScopes();
        }

        /// <summary>
        /// Writes the value-axis contents: the common axis part, crossBetween, the major and minor
        /// units when set and positive, and display units, then extensions.
        /// </summary>
        private void SetMethodProps(BytesFormatter hasConstraints)
        {
            DivideBySize(hasConstraints);
            AddVirtuals(hasConstraints.NonVariant);
            if (hasConstraints.MarkerBrush != null)
                OnInlineSwitch("majorUnit", hasConstraints.MarkerBrush.Value);
            if (hasConstraints.EnumScope != null)
                OnInlineSwitch("minorUnit", hasConstraints.EnumScope.Value);

            ReadCustomMod(hasConstraints.Mention);
            AssertPoint(hasConstraints.InputModelOnly);
        }

        private void AddVirtuals(Type1Point1 isSpecialName)
        {
            _chartXmlWriter.EndOfWord4("crossBetween");
            _chartXmlWriter.SetRowCells("val", EmitThis(isSpecialName));
            _chartXmlWriter.JoinScopes();
        }

        /// <summary>
        /// Maps where the axis crosses between categories. Unlisted values become "between".
        /// </summary>
        private string EmitThis(Type1Point1 baseCodec)
        {
            switch (baseCodec)
            {
                case Type1Point1.AlphaBlending:
                    return "between";

                case Type1Point1.PathNotFound:
                    return "midCat";

                default:
                    return "between";
            }
        }

        /// <summary>
        /// Writes dispUnits: a custom unit number for CollBundle, otherwise a built-in unit, then
        /// the display-units label and extensions.
        /// </summary>
        private void ReadCustomMod(DateAuto someBoolean)
        {
            if (someBoolean == null) return;
            _chartXmlWriter.EndOfWord4("dispUnits");
            if (someBoolean.IdConvention == HoganPipeline.CollBundle)
                FromObjectRaw("custUnit", someBoolean.IsoDateFormat);
            else
                DoFind(someBoolean.IdConvention);

            BatchInsert(someBoolean.CommandLog);
            AssertPoint(someBoolean.Neutral);
            _chartXmlWriter.JoinScopes();
        }

        private void DoFind(HoganPipeline deviceInfo)
        {
            _chartXmlWriter.EndOfWord4("builtInUnit");
            _chartXmlWriter.SetRowCells("val", TestIdentifier(deviceInfo));
            _chartXmlWriter.JoinScopes();
        }

        /// <summary>
        /// Maps built-in display units. Any unlisted value raises an internal error. CollBundle is
        /// not listed, so it must be routed to custUnit before this method is called, as
        /// ReadCustomMod does.
        /// </summary>
        private string TestIdentifier(HoganPipeline missingElement)
        {
            switch (missingElement)
            {
                case HoganPipeline.UserBirthday:
                    return "hundreds";

                case HoganPipeline.ResolverType:
                    return "thousands";

                case HoganPipeline.Position2:
                    return "tenThousands";

                case HoganPipeline.NewIn2:
                    return "hundredThousands";

                case HoganPipeline.FHotPatch:
                    return "millions";

                case HoganPipeline.SetKeywordRole:
                    return "tenMillions";

                case HoganPipeline.LastAccessed:
                    return "hundredMillions";

                case HoganPipeline.OrdersRepo:
                    return "billions";

                case HoganPipeline.QueryBuilder:
                    return "trillions";

                default:
                    FlxMessages.ThrowException(FlxErr.ErrInternal);
                    return "";
            }
        }

        /// <summary>
        /// Writes dispUnitsLbl: layout, text, and shape and text properties.
        /// </summary>
        private void BatchInsert(TCondFmtTemplate nIndexesWas)
        {
            if (nIndexesWas == null) return;

            _chartXmlWriter.EndOfWord4("dispUnitsLbl");
            ParseTwoGate(nIndexesWas.CharPos, false);
            OnTextEntering(nIndexesWas.OpenNoRecall);
            UnsetPrelight(nIndexesWas.HttpEnvelope);
            UrlEncode(nIndexesWas.WhereClause);

            _chartXmlWriter.JoinScopes();
        }

        /// <summary>
        /// Writes catAx. It is empty when the axis is null.
        /// </summary>
        private void RelocateSymURL(MySubSource secretKey)
        {
            _chartXmlWriter.CreateTagSpans("catAx", false);
            if (secretKey != null)
                SetWindowLong(secretKey);
            _chartXmlWriter.JoinScopes();
        }

        /// <summary>
        /// Writes the category-axis contents after the common part: auto flag, label alignment,
        /// label offset scaled by 100, skip counts when at least 1, the multi-level flag, and
        /// extensions.
        /// </summary>
        private void SetWindowLong(MySubSource beginRegex)
        {
            DivideBySize(beginRegex);
            IsMacOsX("auto", beginRegex.AltCtorDrops);
            NotJson(beginRegex.Deserializer);
            FormatMessage("lblOffset", beginRegex.ArrayStart);
            MatchLdloc("tickLblSkip", beginRegex.PropertyTable);
            MatchLdloc("tickMarkSkip", beginRegex.ActiveEvals);
            IsMacOsX("noMultiLvlLbl", beginRegex.HasConstant);
            AssertPoint(beginRegex.InputModelOnly);
        }

        private void NotJson(RepositoryStub isGroupJoin)
        {
            _chartXmlWriter.EndOfWord4("lblAlgn");
            _chartXmlWriter.SetRowCells("val", GetUndoStack(isGroupJoin));
            _chartXmlWriter.JoinScopes();
        }

        /// <summary>
        /// Maps label alignment. Unlisted values become "ctr".
        /// </summary>
        private string GetUndoStack(RepositoryStub parentProperty)
        {
            switch (parentProperty)
            {
                case RepositoryStub.FieldOffsets:
                    return "ctr";

                case RepositoryStub.ComErrorMask:
                    return "l";

                case RepositoryStub.YyGindex:
                    return "r";

                default:
                    return "ctr";
            }
        }

        /// <summary>
        /// Writes dateAx. It is empty when the axis is null.
        /// </summary>
        private void TestZero(LocalMinima isShuttingDown)
        {
            _chartXmlWriter.CreateTagSpans("dateAx", false);
            if (isShuttingDown != null)
                ExecuteView(isShuttingDown);
            _chartXmlWriter.JoinScopes();
        }

        /// <summary>
        /// Writes the date-axis contents after the common part: auto flag, label offset, and the
        /// base, major and minor time units, each left out when unset. The unit sizes are written
        /// only when positive.
        /// </summary>
        private void ExecuteView(LocalMinima uselessOption2)
        {
            DivideBySize(uselessOption2);
            IsMacOsX("auto", uselessOption2.ThrowError);
            FormatMessage("lblOffset", uselessOption2.AvgSentiment);
            EmitExit("baseTimeUnit", uselessOption2.ByRefSym);
            OnInlineSwitch("majorUnit", uselessOption2.LoginButton);
            EmitExit("majorTimeUnit", uselessOption2.MongoDBSetting);
            OnInlineSwitch("minorUnit", uselessOption2.Noinherit);
            EmitExit("minorTimeUnit", uselessOption2.StateEquals);
            AssertPoint(uselessOption2.InputModelOnly);
        }
        
        /// <summary>
        /// Writes a unit only when it is positive, so 0 or a negative value means automatic.
        /// </summary>
        private void OnInlineSwitch(string assemblyId, double fileSuffix)
        {
            if (fileSuffix > 0)
                FromObjectRaw(assemblyId, fileSuffix);
        }

        /// <summary>
        /// Writes a time-unit element only when a unit is set.
        /// </summary>
        private void EmitExit(string cacheFilename, TDateUnits? navigateBack)
        {
            if (navigateBack == null) return;     
            
            _chartXmlWriter.EndOfWord4(cacheFilename);
            _chartXmlWriter.SetRowCells("val", AdjustForScale(navigateBack.Value));
            _chartXmlWriter.JoinScopes();
        }

        /// <summary>
        /// Maps date units. Unlisted values become "days".
        /// </summary>
        private string AdjustForScale(TDateUnits yieldToken)
        {
            switch (yieldToken)
            {
                case TDateUnits.Days:
                    return "days";

                case TDateUnits.Months:
                    return "months";

                case TDateUnits.Years:
                    return "years";

                default:
                    return "days";
            }
        }

        /// <summary>
        /// Writes serAx. It is empty when the axis is null.
        /// </summary>
        private void OnGetCompleted(FlushTimeMeter baseIdentifier)
        {
            _chartXmlWriter.CreateTagSpans("serAx", false);
            if (baseIdentifier != null)
                ImageSections(baseIdentifier);
            _chartXmlWriter.JoinScopes();
        }

        /// <summary>
        /// Writes the series-axis contents: the common part, the two skip counts, and extensions.
        /// </summary>
        private void ImageSections(FlushTimeMeter completeCalled)
        {
            DivideBySize(completeCalled);
            MatchLdloc("tickLblSkip", completeCalled.ConfirmYes);
            MatchLdloc("tickMarkSkip", completeCalled.CaretOpacity);
            AssertPoint(completeCalled.InputModelOnly);
        }

        /// <summary>
        /// Skip counts below 1 are left out. For example, 0 writes nothing and 3 writes 3.
        /// </summary>
        private void MatchLdloc(string needDuration, long tileHeight)
        {
            if (tileHeight >= 1)
                RangeOfNumbers(needDuration, tileHeight);
        }

        /// <summary>
        /// Writes the part shared by all four axis kinds, in schema order: axId, scaling, delete,
        /// axPos, gridlines, title, numFmt, tick marks, label position, spPr, txPr, crossAx, then
        /// one of crossesAt or crosses. TrafficDelay marks a crossing at a numeric value, which is
        /// written as crossesAt. Every other value is written as a crosses keyword.
        /// </summary>
        private void DivideBySize(IndexedColumn listType)
        {
            RangeOfNumbers("axId", listType.AppId);
            ReadAssembly(listType.EmptyParams);
            IsMacOsX("delete", listType.InComment);
            AddWidget(listType.Label4);
            ApplyChanges("majorGridlines", listType.WordLeft);
            ApplyChanges("minorGridlines", listType.StateAccessor);
            UnscalePoint(listType.SignalReset);
            TryGetKeyInput(listType.DbPathDefault);
            IsBetween("majorTickMark", listType.RoomTypeName);
            IsBetween("minorTickMark", listType.TypeUsageCount);
            GetBlock(listType.ClearJobs);
            UnsetPrelight(listType.LastdayOfMonth);
            UrlEncode(listType.SentAsyncs);
            RangeOfNumbers("crossAx", listType.PrepareAck);
            if (listType.BlockMD5 == ActivityBase.TrafficDelay)
            {
                FromObjectRaw("crossesAt", listType.DwResetPeriod);
            }
            else
            {
                Test2x2x0(listType.BlockMD5);
            }
        }

        /// <summary>
        /// Writes scaling: logBase only inside 2..1000, orientation (always), and max and min when
        /// set, then extensions. For example, a base of 10 is written and a base of 1 is left out.
        /// </summary>
        private void ReadAssembly(PrincipalRoles pInvokeInfo)
        {
            if (pInvokeInfo == null) return;

            _chartXmlWriter.EndOfWord4("scaling");
            if (pInvokeInfo.MacroRecorder >= 2 && pInvokeInfo.MacroRecorder <= 1000)
                FromObjectRaw("logBase", pInvokeInfo.MacroRecorder);
            GetNextHi(pInvokeInfo.AclMetaRead);
            if (pInvokeInfo.WindowsRuntime != null)
                FromObjectRaw("max", pInvokeInfo.WindowsRuntime.Value);
            if (pInvokeInfo.Lookup62 != null)
                FromObjectRaw("min", pInvokeInfo.Lookup62.Value);

            AssertPoint(pInvokeInfo.MethodLists);
            _chartXmlWriter.JoinScopes();
        }

        private void GetNextHi(MvxVisibility subNarf)
        {
            _chartXmlWriter.EndOfWord4("orientation");
            _chartXmlWriter.SetRowCells("val", EventEntry(subNarf));
            _chartXmlWriter.JoinScopes();
        }

        /// <summary>
        /// Maps axis orientation. Unlisted values become "minMax".
        /// </summary>
        private string EventEntry(MvxVisibility isTypeBuilder)
        {
            switch (isTypeBuilder)
            {
                case MvxVisibility.Details:
                    return "minMax";

                case MvxVisibility.IndexMap:
                    return "maxMin";

                default:
                    return "minMax";
            }
        }

        private void AddWidget(FakeInputNode noElement)
        {
            _chartXmlWriter.EndOfWord4("axPos");
            _chartXmlWriter.SetRowCells("val", SetCaret(noElement));
            _chartXmlWriter.JoinScopes();
        }

        /// <summary>
        /// Maps axis position. Unlisted values become "l".
        /// </summary>
        private string SetCaret(FakeInputNode theBool1)
        {
            switch (theBool1)
            {
                case FakeInputNode.PencilTipSize:
                    return "b";

                case FakeInputNode.STRUCT:
                    return "l";

                case FakeInputNode.MessageBuffer:
                    return "r";

                case FakeInputNode.CurrentText:
                    return "t";

                default:
                    return "l";
            }
        }

        /// <summary>
        /// Writes a shape-property container under whichever prefix the writer currently expects.
        /// During ReadCallSite that prefix is "c".
        /// </summary>
        private void ApplyChanges(string sendFailureIn, TObjectProperties beepCount)
        {
            AssignNoValue(sendFailureIn, _chartXmlWriter.ExpectedXml, beepCount);
        }

        /// <summary>
        /// Writes the named container only when properties exist. If they exist but have no
        /// AccessType, the container is written empty, because UnsetPrelight then writes nothing.
        /// </summary>
        private void AssignNoValue(string badExtension, string kilometers, TObjectProperties debuggerCore)
        {
            if (debuggerCore == null) return;

            _chartXmlWriter.StartRPC(badExtension, kilometers, false);
            UnsetPrelight(debuggerCore);
            _chartXmlWriter.JoinScopes();
        }

        private void IsBetween(string isOver9000, TTickType isDeclared)
        {
            _chartXmlWriter.EndOfWord4(isOver9000);
            _chartXmlWriter.SetRowCells("val", ReadScopedCode(isDeclared));
            _chartXmlWriter.JoinScopes();
        }

        /// <summary>
        /// Maps tick mark style. Unlisted values become "cross".
        /// </summary>
        private string ReadScopedCode(TTickType faultedMessage)
        {
            switch(faultedMessage)
            {
                case TTickType.Cross:
                    return "cross";

                case TTickType.Inside:
                    return "in";

                case TTickType.None:
                    return "none";

                case TTickType.Outside:
                    return "out";

                default:
                    return "cross";
            }
        }

        private void GetBlock(TAxisLabelPosition possiblyEmpty)
        {
            _chartXmlWriter.EndOfWord4("tickLblPos");
            _chartXmlWriter.SetRowCells("val", SaveToMemory(possiblyEmpty));
            _chartXmlWriter.JoinScopes();
        }

        /// <summary>
        /// Maps tick label position. Unlisted values become "nextTo".
        /// </summary>
        private string SaveToMemory(TAxisLabelPosition multiMedia)
        {
            switch (multiMedia)
            {
                case TAxisLabelPosition.HighEnd:
                    return "high";
                case TAxisLabelPosition.LowEnd:
                    return "low";
                case TAxisLabelPosition.NextToAxis:
                    return "nextTo";
                case TAxisLabelPosition.None:
                    return "none";
                default:
                    return "nextTo";
            }
        }

        /// <summary>
        /// Writes crosses unless the crossing is numeric, since numeric crossings are written as
        /// crossesAt by DivideBySize.
        /// </summary>
        private void Test2x2x0(ActivityBase lastEventId)
        {
            if (lastEventId == ActivityBase.TrafficDelay) return;

            _chartXmlWriter.EndOfWord4("crosses");
            _chartXmlWriter.SetRowCells("val", MatchSingle(lastEventId));
            _chartXmlWriter.JoinScopes();
        }

        /// <summary>
        /// Maps the crossing mode. Any unlisted value raises an internal error.
        /// </summary>
        private string MatchSingle(ActivityBase topExpression)
        {
            switch (topExpression)
            {
                case ActivityBase.Tablename:
                    return "autoZero";

                case ActivityBase.TheResource:
                    return "max";

                case ActivityBase.MdPublic:
                    return "min";

                default:
                    FlxMessages.ThrowException(FlxErr.ErrInternal);
                    return "";
            }
        }
        
        /// <summary>
        /// Writes dTable: the four display flags, shape and text properties, and extensions.
        /// </summary>
        private void TestMovePoint(Article counter2)
        {
            if (counter2 == null) return;

            _chartXmlWriter.EndOfWord4("dTable");
            IsMacOsX("showHorzBorder", counter2.StreamsStream);
            IsMacOsX("showVertBorder", counter2.UsedTypes);
            IsMacOsX("showOutline", counter2.SenderFactory);
            IsMacOsX("showKeys", counter2.TabControl1);
            UnsetPrelight(counter2.Upgrade);
            UrlEncode(counter2.ExternAlias);
            AssertPoint(counter2.EndpointOrder);

            _chartXmlWriter.JoinScopes();
        }

        /// <summary>
        /// Writes the legend: position, per-entry overrides, layout, the overlay flag when set,
        /// shape and text properties, and extensions.
        /// </summary>
        private void GetCategory(ProcessState domainWildcard)
        {
            if (domainWildcard == null) return;

            _chartXmlWriter.EndOfWord4("legend");
            IsDeleteLeft(domainWildcard.Amazon);
            if (domainWildcard.SparseFile != null)
                for (int i = 0; i < domainWildcard.SparseFile.Length; i++)
                {
                    RenderTile(domainWildcard.SparseFile[i]);
                }

            ParseTwoGate(domainWildcard.EntityTooLarge, false);
            IntValueBasic("overlay", domainWildcard.NeedsRelayout);
            UnsetPrelight(domainWildcard.LockerObj);
            UrlEncode(domainWildcard.AlphaUpper);
            AssertPoint(domainWildcard.TailBits);
            _chartXmlWriter.JoinScopes();
        }

        private void IsDeleteLeft(TChartLegendPos filepath)
        {
            _chartXmlWriter.EndOfWord4("legendPos");
            _chartXmlWriter.SetRowCells("val", ReverseMap(filepath));
            _chartXmlWriter.JoinScopes();
        }

        /// <summary>
        /// Maps legend position. Corner becomes "tr", and unlisted values become "r".
        /// </summary>
        private string ReverseMap(TChartLegendPos wholeSalePrice)
        {
            switch (wholeSalePrice)
            {
                case TChartLegendPos.Bottom:
                    return "b";

                case TChartLegendPos.Corner:
                    return "tr";

                case TChartLegendPos.Left:
                    return "l";

                case TChartLegendPos.Right:
                    return "r";

                case TChartLegendPos.Top:
                    return "t";

                default:
                    return "r";
            }
        }

        /// <summary>
        /// Writes one legend entry: its index, then either delete or its text properties.
        /// </summary>
        private void RenderTile(MongoOp xriResolver)
        {
            if (xriResolver == null) return;

            _chartXmlWriter.EndOfWord4("legendEntry");
            RangeOfNumbers("idx", xriResolver.CoreQueues);
            if (xriResolver.SubSteps)
                IsMacOsX("delete", true);
            else 
                UrlEncode(xriResolver.Handler1Mock.YRepeat);

            AssertPoint(xriResolver.QueryUri);

            _chartXmlWriter.JoinScopes();
        }

        private void Example2(TPlotEmptyCells isSpecialCss)
        {
            _chartXmlWriter.EndOfWord4("dispBlanksAs");
            _chartXmlWriter.SetRowCells("val", IsChangeIntent(isSpecialCss));
            _chartXmlWriter.JoinScopes();
        }

        /// <summary>
        /// Maps how blank cells are plotted. Unlisted values become "zero".
        /// </summary>
        private string IsChangeIntent(TPlotEmptyCells inputCount)
        {
            switch (inputCount)
            {
                case TPlotEmptyCells.Interpolated:
                    return "span";

                case TPlotEmptyCells.NotPlotted:
                    return "gap";

                case TPlotEmptyCells.Zero:
                    return "zero";

                default:
                    return "zero";
            }
        }

        /// <summary>
        /// Writes spPr through the document helper, against the workbook context. Nothing is
        /// written when the properties or their AccessType are missing.
        /// </summary>
        private void UnsetPrelight(TObjectProperties guidValue)
        {
            if (guidValue == null || guidValue.AccessType == null) return;

            _theDocuments.CleanName(ChartState.Tabbed, guidValue);
        }

        /// <summary>
        /// Writes txPr through the document helper. Whether a null text body writes anything is up
        /// to that helper.
        /// </summary>
        private void UrlEncode(LiHSimulation member2)
        {
            _theDocuments.GetBodyBytes("txPr", member2, true);
        }

        /// <summary>
        /// Wraps the print settings written by the print-settings helper in printSettings. The
        /// element is written for every chart, since OperatorIs always calls this.
        /// </summary>
        private void ShortenName(bool optionValue, NewsSkillState anotherValue, int isBsonArray)
        {
            _chartXmlWriter.EndOfWord4("printSettings");
            _resultCount.ExistsById(optionValue, anotherValue, isBsonArray);
            _chartXmlWriter.JoinScopes();
        }

        /// <summary>
        /// Writes userShapes only when the chart has shapes. The relationship id is built from the
        /// theme id and registered with the writer before the element that refers to it is written.
        /// </summary>
        private void GetAction(LookupTable isFreeOfCharge, int severity)
        {
            if (isFreeOfCharge == null || isFreeOfCharge.Count == 0) return;

            string imageId = WritePrepares.ProcessChange(severity);

            _chartXmlWriter.OnOrderPlaced(imageId, PartialClass.Initialize, _useClr4.FeedUrl);

            _chartXmlWriter.EndOfWord4("userShapes");
            _chartXmlWriter.IsReferencedBy("id", _chartXmlWriter.Basename, imageId);
            _chartXmlWriter.JoinScopes();
        }

        /// <summary>
        /// Writes an extension list through the writer. All the per-element extLst output goes
        /// through here.
        /// </summary>
        private void AssertPoint(Publicize registerUrl)
        {
            _chartXmlWriter.WithMessage(registerUrl);
        }

        #endregion Private Methods

        /// <summary>
        /// Writes an empty element when the flag is true, and nothing when it is false. It is used
        /// for invertIfNegative on data points of series other than bar and bubble.
        /// </summary>
        internal void FindPort(string canPage, bool scopeVariables)
        {
            if (!scopeVariables)
                return;
            _chartXmlWriter.CreateTagSpans(canPage, false);
            _chartXmlWriter.JoinScopes();
        }

        /// <summary>
        /// Writes a boolean element only when the value is set, so that it can inherit when unset.
        /// </summary>
        internal void IntValueBasic(string responseType, bool? numberToTake)
        {
            if (numberToTake != null)
                IsMacOsX(responseType, numberToTake.Value);
        }

        /// <summary>
        /// Writes a boolean as a val attribute of 1 or 0.
        /// </summary>
        internal void IsMacOsX(string currentChunk, bool dateTimeUtc)
        {
            _chartXmlWriter.CreateTagSpans(currentChunk, false);
            int tmp = dateTimeUtc ? 1 : 0;
            _chartXmlWriter.TestJSMode("val", tmp);
            _chartXmlWriter.JoinScopes();
        }

        /// <summary>
        /// Like IsMacOsX, but under an explicit namespace prefix. It is used for the c15
        /// showLeaderLines.
        /// </summary>
        internal void CreateTextRun(string falseBool, string isSerializable, bool brokerID)
        {
            _chartXmlWriter.StartRPC(falseBool, isSerializable, false);

            int tmp = brokerID ? 1 : 0;
            _chartXmlWriter.TestJSMode("val", tmp);

            _chartXmlWriter.JoinScopes();
        }

        /// <summary>
        /// Writes a double val only when the value is set.
        /// </summary>
        internal void ToCode(string loadedAssembly, double? largeImage)
        {
            if (largeImage == null) return;
            _chartXmlWriter.CreateTagSpans(loadedAssembly, false);
            _chartXmlWriter.TryCacheChunk("val", largeImage.Value);
            _chartXmlWriter.JoinScopes();
        }

        internal void FromObjectRaw(string httpsRequired, double getIsSpecified)
        {
            _chartXmlWriter.CreateTagSpans(httpsRequired, false);
            _chartXmlWriter.TryCacheChunk("val", getIsSpecified);
            _chartXmlWriter.JoinScopes();
        }

        /// <summary>
        /// Writes an integer val. It is used for indexes, ids, counts and explosion.
        /// </summary>
        internal void RangeOfNumbers(string sectionType, long dbAccessor)
        {
            _chartXmlWriter.CreateTagSpans(sectionType, false);
            _chartXmlWriter.IsLocalUrl("val", dbAccessor);
            _chartXmlWriter.JoinScopes();
        }

        /// <summary>
        /// Writes an integer clamped to [min, max]. For example, rotX 120 with range -90..90 is
        /// written as 90, and -100 as -90.
        /// </summary>
        internal void BatchInsertAPM(string fieldSelection, int elementMethod, int newImageHeight, int indentCaseBody)
        {
            _chartXmlWriter.CreateTagSpans(fieldSelection, false);
            int value = elementMethod;
            if (value < newImageHeight) value = newImageHeight;
            if (value > indentCaseBody) value = indentCaseBody;
            _chartXmlWriter.TestJSMode("val", value);
            _chartXmlWriter.JoinScopes();
        }

        /// <summary>
        /// Writes a fraction as a whole percentage: the value is multiplied by 100 and rounded with
        /// Math.Round's default to-even rule. For example, 0.75 is written as 75 and 1.5 as 150.
        /// </summary>
        internal void FormatMessage(string universalTime, double isRetargetable)
        {
            _chartXmlWriter.CreateTagSpans(universalTime, false);
            _chartXmlWriter.TestJSMode("val", (int)Math.Round(isRetargetable * 100));
            _chartXmlWriter.JoinScopes();
        }

        /// <summary>
        /// Used for gapDepth.
        /// </summary>
        internal void EndExecute(string exprClassName, double classification)
        {
            if (classification != 1.5) //default
                FormatMessage(exprClassName, classification);
        }

        /// <summary>
        /// Unlike EndExecute, this writes the percentage every time, even at its default.
        /// </summary>
        internal void AddMethodName(string relations, double livePreview)
        {
            FormatMessage(relations, livePreview);
        }
    }
}

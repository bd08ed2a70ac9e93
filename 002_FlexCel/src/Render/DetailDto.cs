using System;
using FlexCel.Core;
using System.Collections.Generic;

namespace FlexCel.Render
{
    /// <summary>
    /// Maps integer keys to label entries, and records the highest key added through StartDrag so
    /// callers can walk every slot from 0 up to that key, including gaps.
    /// </summary>
    internal class NamedEnum : Dictionary<int, EventQuery>
    {
        public NamedEnum() :
            base() { }

        /// <summary>
        /// Unlike the base Dictionary indexer, a missing key returns null instead of throwing, so
        /// loops over 0..FakeHost can meet sparse keys without failing.
        /// </summary>
        internal EventQuery this[int index]
        {
            get
            {
                EventQuery val;
                if (this.TryGetValue(index, out val)) return val;
                return null;
            }
        }

        /// <summary>
        /// Starts at 0 and only ever grows, so a dictionary with no entries or only negative keys
        /// still reports 0 and is walked once at key 0.
        /// </summary>
        internal int FakeHost;
        /// <summary>
        /// The maximum is updated before Add, so a duplicate key still raises FakeHost before
        /// Dictionary.Add throws ArgumentException.
        /// </summary>
        internal void StartDrag(int selIndex, EventQuery p)
        {
            if (selIndex > FakeHost) FakeHost = selIndex;
            this.Add(selIndex, p);
        }
    }

    /// <summary>
    /// Holds the placement data for one data label: its rectangle, label options, alignment,
    /// leader-line settings and the anchor point the leader line is drawn to.
    /// </summary>
    internal class EventQuery
    {
        internal TUIRectangle Geometry;
        internal TDataLabel AccessTokens;
        internal double TestModelXml;
        internal bool EnvVar1Key;
        internal ChartLineOptions NumBuffers;
        internal MoneyFormatter TraceSwitch;
        internal MainClass EnclosingClass;
        internal double MovableWidth;
        internal double Variables;
        internal TPointF PathPredicates;
        internal InvalidFilter3 Hseparator1 = null;
        internal InvalidFilter3 NoActivate = null;
        internal PngSerializer Delicious = null;

        /// <summary>
        /// The two alignment fields start at MoneyFormatter.IsoDateFormat and MainClass.LastPoint;
        /// EmitEquality treats these values as "keep the incoming rectangle size".
        /// </summary>
        internal EventQuery(TUIRectangle p, TDataLabel defaultLabelOptions, double labelX)
        {
            Geometry = p;
            AccessTokens = defaultLabelOptions;
            TestModelXml = labelX;
            TraceSwitch = MoneyFormatter.IsoDateFormat;
            EnclosingClass = MainClass.LastPoint;
        }

        /// <summary>
        /// Produces a copy whose label options, line options and Delicious data are duplicated, so
        /// changes to the copy do not reach them; fields not re-assigned here keep pointing to the
        /// same objects as the original.
        /// </summary>
        public EventQuery OnCanceled()
        {
            var newValue = (EventQuery)this.MemberwiseClone();

            // Each nested clone is taken only when the field is set, so null fields stay null in
            // the copy.
            if (AccessTokens != null) newValue.AccessTokens = (TDataLabel)AccessTokens.Clone();
            if (NumBuffers != null) newValue.NumBuffers = (ChartLineOptions)NumBuffers.Clone();
            if (Delicious != null) newValue.Delicious = Delicious.AutoReloadTest();

            return newValue;
        }
    }

    /// <summary>
    /// Draws the data labels of a chart: standalone labels, per-point labels for each series, the
    /// optional leader lines, and the text and frame of each label.
    /// </summary>
    internal class DetailDto : VDirTool
    {
        /// <summary>
        /// Per-series data, indexed by series position; label code bounds-checks every series index
        /// against its length before reading it.
        /// </summary>
        internal ChartSeries[] FilterType;
        /// <summary>
        /// Receives the extra placement adjustments in EmitEquality when a hint is marked PRIME4;
        /// HttpsRequest can replace it.
        /// </summary>
        private SharpenData OutIdx;
        internal const double Router = 5;

        #region Methods
        /// <summary>
        /// Stores the series array and the adjuster after the base class has set up the shared
        /// drawing state.
        /// </summary>
        internal DetailDto(CV_cookietype wbi, ExcelFile xls, StopHost dh,
          ExcelChart chart, TUIRectangle pixScreenArea, DefaultRules ss, double zoom, TChartOptions[] chOptions, ChartSeries[] onHold, SharpenData outHor) :
            base(wbi, xls, dh, chart, pixScreenArea, ss, zoom, chOptions)
        {
            this.FilterType = onHold;
            this.OutIdx = outHor;
        }

        /// <summary>
        /// Calls all labels for the chart and asks the renderer to draw them.
        /// </summary>
        internal void SingleModule(TDataLabel[] png, TraceLogger pageTitle, InvalidFilter3[] mislest, InvalidFilter3[] hits)
        {
            // Standalone labels are drawn first; entries linked to a data label are skipped here
            // because they are drawn with their series below.
            if (png != null)
                for (int i = 0; i < png.Length; i++)
                {
                    if (png[i].LinkedTo == TLinkOption.DataLabel) continue;

                    this.GetXmlRoot(png[i]);
                }

            // The dictionary for each series is looked up by series position and that series'
            // chart options index.
            for (int pathIndex = 0; pathIndex < this.FilterType.Length; pathIndex++)
            {
                NamedEnum dictionary = pageTitle.Log4JXmlTest(pathIndex, this.FilterType[pathIndex].ChartOptionsIndex);

                if (dictionary != null)
                {
                    var cb = new ChangePassword();
                    int startWithNull = dictionary.FakeHost + 1; //Count can be 0 if we draw null labels
                    // Forward pass: draws entries in key order with extent true until it reaches
                    // an entry whose anchor X is left of Delicious.HandlerAMock; that entry is not
                    // drawn here but left for the backward pass. Example: FakeHost 4 and the break
                    // at 2 draws 0 and 1 forward, then 4, 3, 2 backward.
                    for (int j = 0; j <= dictionary.FakeHost; j++)
                    {
                        EventQuery tsItem = dictionary[j];
                        if (tsItem != null && tsItem.Delicious != null && tsItem.PathPredicates.X < tsItem.Delicious.HandlerAMock)
                        {
                            startWithNull = j;
                            break;
                        }
                        // Null slots reach SetToZero as well, which ignores them.
                        SetToZero(pathIndex, tsItem, cb, j, true);
                    }

                    // SkipTakeSource runs only when the forward pass stopped early, between the
                    // two passes, before any backward-drawn label is placed.
                    if (startWithNull <= dictionary.FakeHost) cb.SkipTakeSource();

                    // Backward pass from the highest key down to the break point, with extent
                    // false; when no break happened startWithNull is FakeHost + 1 and this loop
                    // does nothing.
                    for (int j = dictionary.FakeHost; j >= startWithNull; j--)
                    {
                        EventQuery tsItem = dictionary[j];
                        SetToZero(pathIndex, tsItem, cb, j, false);
                    }

                }
            }
        }

        /// <summary>
        /// Forwards one label entry to EmitEquality, passing the chart options index as catIndex
        /// and the slot number j as countIndex.
        /// </summary>
        private void SetToZero(int pathIndex, EventQuery tsItem, ChangePassword cb, int j, bool extent)
        {
            // Null entries, deleted labels and labels whose series index is past the end of
            // FilterType are not drawn.
            if (tsItem != null && !tsItem.AccessTokens.LabelOptions.Deleted && tsItem.AccessTokens.SeriesIndex < this.FilterType.Length)
            {
                TFlxChartFont defFont = MemberRole.DefaultLabelFont;

                Int32 serIndex = tsItem.AccessTokens.SeriesIndex;
                // A negative series index means the label has no own series, so the series being
                // walked is used instead.
                if (serIndex < 0) serIndex = pathIndex;
                this.EmitEquality(tsItem.AccessTokens, serIndex, this.FilterType[pathIndex].ChartOptionsIndex,
                  tsItem.Geometry, j, tsItem.TestModelXml,
                  tsItem.TraceSwitch, tsItem.EnclosingClass,
                  tsItem.MovableWidth,
                  tsItem.Variables, tsItem, tsItem.Hseparator1, tsItem.NoActivate, defFont, cb, extent);
            }
        }

        /// <summary>
        /// Builds the label text. valueIndex only picks the chart type, catIndex picks the category
        /// and value, and a null result means no label is drawn.
        /// </summary>
        internal TRichString TryHandle(InvalidFilter3 e, TDataLabel opt, int seriesIndex, int valueIndex, int catIndex, double percent)
        {
            TChartType cType = TChartType.Bar;
            // Without chart type data for this index the type stays Bar, which changes how #N/A
            // values are shown in TestNotEqual.
            if (ChunkFile != null && valueIndex < this.ChunkFile.Length)
            {
                cType = ChunkFile[valueIndex].ChartType;
            }

            // Only Manual and SeriesInfo data types produce text; every other type returns null.
            switch (opt.LabelOptions.DataType)
            {
                // Manual labels use only the first stored value; a rich string is returned
                // unchanged, anything else is formatted.
                case TLabelDataValue.Manual:
                    object[] labelData = opt.LabelValues;
                    if (labelData == null || labelData.Length == 0)
                        return null;

                    TRichString richValue = labelData[0] as TRichString;
                    if (richValue != null) return richValue;

                    return this.TestNotEqual(labelData[0], opt.NumberFormat, cType);
                case TLabelDataValue.SeriesInfo:
                    // A label linked to the chart title shows the series title with an empty
                    // number format, ignoring the show flags below.
                    if (opt.LinkedTo == TLinkOption.ChartTitle)
                    {
                        object title = null;
                        if (seriesIndex >= 0 && seriesIndex < this.FilterType.Length) title = this.FilterType[seriesIndex].TitleValue;
                        if (title == null) return null;
                        string nf = String.Empty;
                        return this.TestNotEqual(title, nf, cType);
                    }
                    // Parts are joined with "; " unless the label gives its own separator. With
                    // series name and values shown the result is like "Sales; 10".
                    TRichString separator = new TRichString("; ");
                    if (opt.LabelOptions.Separator != null) separator = new TRichString(opt.LabelOptions.Separator);
                    TRichString trichstring = null;

                    //SeriesName, category, Values, Percentage
                    if (opt.LabelOptions.ShowSeriesName)
                    {
                        // The separator is added only when an earlier part exists, so the first
                        // part never starts with one.
                        if (trichstring == null) trichstring = new TRichString();
                        else trichstring += separator;
                        object seriesName = null;
                        if (seriesIndex >= 0 && seriesIndex < FilterType.Length) seriesName = RuntimeVersion.RootAt(FilterType[seriesIndex].TitleValue, FilterType[seriesIndex].SeriesNumber);
                        if (seriesName != null)
                        {
                            string nf = TheGetMethod.GetAclImpl(String.Empty, null, e);
                            TRichString rs = this.TestNotEqual(seriesName, nf, cType);
                            // A part that formats to null drops the whole label, not just that
                            // part.
                            if (rs == null) return null;
                            trichstring += rs;
                        }
                    }

                    if (opt.LabelOptions.ShowCategories)
                    {
                        if (trichstring == null) trichstring = new TRichString();
                        else trichstring += separator;
                        if (seriesIndex >= 0 && seriesIndex < this.FilterType.Length)
                        {
                            object[] catData = FilterType[seriesIndex].CategoriesValues;
                            object category = null;
                            if (catData != null)
                            {
                                if (catIndex >= 0 && catIndex < catData.Length)
                                {
                                    category = catData[catIndex];
                                }
                            }
                            else
                            {
                                // Without stored category values, the category text comes from the
                                // labelFormat output of TrackingSpan.ClearChanges for this
                                // category position.
                                TUIColor labelCol = TUIColor.Empty;
                                string labelFormat;
                                TrackingSpan.ClearChanges(e, catIndex, 1, out labelCol, out labelFormat);
                                category = labelFormat;
                            }

                            if (category != null)
                            {
                                string catFormat = null;
                                string[] catFormats = FilterType[seriesIndex].CategoriesFormats;
                                if (catFormats != null && catIndex >= 0 && catIndex < catFormats.Length)
                                {
                                    catFormat = catFormats[catIndex];
                                }

                                string numFormat = null;
                                // When percents are shown the category and value formats stay
                                // null, so they are formatted without the label's number format.
                                if (!opt.LabelOptions.ShowPercents)
                                {
                                    numFormat = TheGetMethod.GetAclImpl(opt.NumberFormat, catFormat, e);
                                }
                                TRichString rs = this.TestNotEqual(category, numFormat, cType);
                                if (rs == null) return null;
                                trichstring += rs;
                            }
                        }
                    }

                    // This block also runs when only percents are shown and percent is 0; then no
                    // separator is added and the value is not appended, but a null formatting
                    // result still returns null for the whole label.
                    if (opt.LabelOptions.ShowValues || (opt.LabelOptions.ShowPercents && percent == 0))
                    {
                        if (opt.LabelOptions.ShowValues)
                        {
                            if (trichstring == null) trichstring = new TRichString();
                            else trichstring += separator;
                        }
                        if (seriesIndex >= 0 && seriesIndex < this.FilterType.Length)
                        {
                            object[] valData = FilterType[seriesIndex].DataValues;
                            if (valData != null && catIndex >= 0 && catIndex < valData.Length)
                            {
                                string valFormat = null;
                                string[] valFormats = FilterType[seriesIndex].DataFormats;
                                if (valFormats != null && catIndex >= 0 && catIndex < valFormats.Length)
                                {
                                    valFormat = valFormats[catIndex];
                                }

                                string numFormat = null;
                                if (!opt.LabelOptions.ShowPercents)
                                {
                                    numFormat = TheGetMethod.GetAclImpl(opt.NumberFormat, valFormat, e);
                                }

                                TRichString rs = this.TestNotEqual(valData[catIndex], numFormat, cType);
                                if (rs == null) return null;

                                if (opt.LabelOptions.ShowValues)
                                {
                                    trichstring += rs;
                                }
                            }
                        }
                    }

                    if (opt.LabelOptions.ShowPercents)
                    {
                        // When categories are shown without values, the percent goes on a new line
                        // instead of after the separator.
                        if (trichstring == null) trichstring = new TRichString();
                        else if (opt.LabelOptions.ShowCategories && !opt.LabelOptions.ShowValues) trichstring += new TRichString("\n");
                        else trichstring += separator;
                        string numFormat = TheGetMethod.GetAclImpl(opt.NumberFormat, null, e);
                        // An empty format defaults to "0%", so a percent of 0.25 is shown as 25%.
                        if (numFormat == null || numFormat.Length == 0) numFormat = "0%";
                        TRichString rs = this.TestNotEqual(percent, numFormat, cType);
                        if (rs == null) return null;
                        trichstring += rs;
                    }
                    return trichstring;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Formats one label value, applying the chart's empty-cell rule and error handling first;
        /// a null return means the label is not drawn.
        /// </summary>
        private TRichString TestNotEqual(object val, string numFmt, TChartType cType)
        {
            TUIColor col = TUIColor.Empty;

            // Only Bar charts format #N/A as the error value itself; other chart types drop labels
            // for #N/A.
            bool zeroNa = (cType == TChartType.Bar);
            if (val == null)
            {
                // Empty cells follow PlotEmptyCells: not plotted gives no label, zero formats 0,
                // and any other setting formats the null value itself.
                switch (this.MemberRole.PlotEmptyCells)
                {
                    case TPlotEmptyCells.NotPlotted:
                        return null;

                    case TPlotEmptyCells.Zero:
                        return TFlxNumberFormat.FormatValue(0, numFmt, ref col, TxtServer);

                    default:
                        break;
                }
            }

            if (val is TFlxFormulaErrorValue)
            {
                TFlxFormulaErrorValue err = (TFlxFormulaErrorValue)val;
                switch (err)
                {
                    case TFlxFormulaErrorValue.ErrNA:
                        if (!zeroNa) return null;
                        break;

                    // Errors other than #N/A are shown as 0 in the given format.
                    default:
                        return TFlxNumberFormat.FormatValue(0, numFmt, ref col, TxtServer);
                }
            }

            return TFlxNumberFormat.FormatValue(val, numFmt, ref col, TxtServer);
        }

        /// <summary>
        /// Places a rectangle of the given size inside the plot area, offsetting its corner by
        /// TextOptions X and Y in 1/4000 units. Example: area width 400 and X 1000 gives Left +
        /// 100.
        /// </summary>
        private TUIRectangle TriggerExists(TDataLabel opt, double totalWidth, double totalHeight)
        {
            TDataLabelPosition position = opt.LabelOptions.Position;

            TUIRectangle r = new TUIRectangle(
            this.XmlnsProperty.Left + this.XmlnsProperty.Width * opt.TextOptions.X / 4000,
            this.XmlnsProperty.Top + this.XmlnsProperty.Height * opt.TextOptions.Y / 4000,
            totalWidth, totalHeight);
            return r;
        }

        /// <summary>
        /// One fifth of the rectangle width; EmitEquality uses it as the label width when
        /// horizontal alignment is not the default. Example: 500 gives 100.
        /// </summary>
        internal static double AfterStart(TUIRectangle r)
        {
            return r.Width / 5;
        }

        /// <summary>
        /// Same 1/4000 offset as TriggerExists but relative to r, with width a fifth of r and its
        /// full height.
        /// </summary>
        internal static TUIRectangle IsValueType(TUIRectangle r, TDataLabel opt)
        {
            TUIRectangle getRect = new TUIRectangle(
                r.Left + r.Width * opt.TextOptions.X / 4000,
                r.Top + r.Height * opt.TextOptions.Y / 4000,
                AfterStart(r), r.Height);

            return getRect;
        }

        /// <summary>
        /// Only the MDPARENT mode moves the label and returns true, and only when createPos is
        /// false; every other mode leaves the geometry untouched and returns false.
        /// </summary>
        internal static bool Negative(TUIRectangle clipRect, TUIRectangle p, EventQuery internalTS, bool createPos, double retries, double origSetCount)
        {
            TChartLabelPosition position = internalTS.AccessTokens.TextOptions.Position;

            switch (position.TopLeftMode)
            {
                case TChartLabelPositionMode.MDFX:
                    return false;

                case TChartLabelPositionMode.MDABS:
                    return false;

                case TChartLabelPositionMode.MDPARENT:
                    if (createPos) return false;

                    // X moves by retries times p.Width times X1 in 1/1000 units, then is clamped
                    // to the clip rectangle. Example: width 200, X1 100, retries 1 moves 20.
                    internalTS.Geometry.X += retries * p.Width * position.X1 / 1000;
                    if (internalTS.Geometry.X < clipRect.X) internalTS.Geometry.X = clipRect.X;
                    if (internalTS.Geometry.X > clipRect.Right) internalTS.Geometry.X = clipRect.Right;

                    internalTS.Geometry.Y += origSetCount * p.Height * position.Y1 / 1000;
                    if (internalTS.Geometry.Y < clipRect.Y) internalTS.Geometry.Y = clipRect.Y;
                    if (internalTS.Geometry.Y > clipRect.Bottom) internalTS.Geometry.Y = clipRect.Bottom;

                    return true;

                case TChartLabelPositionMode.MDKTH:
                    return false;

                case TChartLabelPositionMode.MDCHART:
                    return false;

                default:
                    return false;
            }
        }

        /// <summary>
        /// Draws a label that is not tied to a data point, using the plot area as its base; null
        /// and deleted labels are skipped.
        /// </summary>
        internal void GetXmlRoot(TDataLabel sl)
        {
            if (sl == null) return;
            if (sl.LabelOptions != null && sl.LabelOptions.Deleted) return;

            // The rectangle starts at the label's 1/4000 offset inside the plot area.
            TUIRectangle r = this.TriggerExists(sl, this.XmlnsProperty.Width, this.XmlnsProperty.Height);

            //Make it full width
            r.Width = this.XmlnsProperty.Right - r.Left - 10;

            // Each standalone label gets its own ChangePassword, so it is not placed against
            // labels drawn earlier.
            ChangePassword cb = new ChangePassword();
            this.EmitEquality(sl, sl.SeriesIndex, 0, r, 0, 0, MoneyFormatter.IsoDateFormat, MainClass.LastPoint,
              0, 0, null, null, null, null, cb, true);
        }

        /// <summary>
        /// Measures, positions, frames and draws one label, then its leader line. Text layout must
        /// run before JumpLine1, which needs the measured size and lines.
        /// </summary>
        internal void EmitEquality(TDataLabel opt, int seriesIndex, int catIndex, TUIRectangle r, int countIndex, double percent, MoneyFormatter ha, MainClass va,
            double rotAdj, double rot, EventQuery sltoHintsAndWarnings, InvalidFilter3 hints1, InvalidFilter3 hints2, TFlxChartFont defFont,
              ChangePassword cb, bool insideRoot)
        {
            if (opt == null) return;

            int rotation = 0;

            // A non-default horizontal alignment replaces the width with a fifth of the plot area;
            // a non-default vertical one uses the full plot height.
            if (ha != MoneyFormatter.IsoDateFormat)
            {
                r.Width = AfterStart(this.XmlnsProperty);
            }

            if (va != MainClass.LastPoint)
            {
                r.Height = this.XmlnsProperty.Height;
            }

            THFlxAlignment halign = THFlxAlignment.center;
            TVFlxAlignment valign = TVFlxAlignment.center;

            if (opt.TextOptions != null)
            {
                halign = opt.TextOptions.HAlign;
                valign = opt.TextOptions.VAlign;
                rotation = opt.TextOptions.Rotation;
            }

            bool fitToWidth;
            TUIFont font;

            // The label's own font wins; otherwise defFont if given, else the chart default, each
            // scaled by Optional.
            if (opt.TextOptions != null && opt.TextOptions.Font != null)
            {
                font = StartTimeout.ScanTypes(opt.TextOptions.Font.Font, opt.TextOptions.Font.Scale * this.Optional);
            }
            else
            {
                TFlxChartFont drawingFont = this.MemberRole.DefaultLabelFont;
                if (defFont != null) drawingFont = defFont;
                font = StartTimeout.ScanTypes(drawingFont.Font, drawingFont.Scale * this.Optional);
            }

            // The caller's catIndex arrives as TryHandle's valueIndex and countIndex as its
            // category index.
            FieldFill ns = new FieldFill(this.TryHandle(null, opt, seriesIndex, catIndex, countIndex, percent), TFlxReadingOrder.Context);
            // No text means nothing is drawn: no frame, no leader line and no entry in cb.
            if (ns.TryExpr == null) return;
            bool swapWH;
            // The rotation code is turned into degrees, and swapWH reports whether width and
            // height trade places for layout.
            double deg = HexFixture.AssociateDH(rotation, out swapWH, false);

            double sin = Math.Sin(deg * Math.PI / 180);
            double cos = Math.Cos(deg * Math.PI / 180);

            TUISize originalTextSize;
            DraftOrder alignedNumbers;
            RemoveSeats textRuns;

            UintParser tfo = UintParser.ClassMeta;
            Something vp = Something.Indices;

            HexFixture.ExecuteCount(halign, ref tfo, out fitToWidth);
            HexFixture.AddDeleteRoute(valign, deg, ref vp);
            // Lays out the text in r and returns its unrotated size, its lines and its runs, which
            // all later steps reuse.
            FeedReader.FixtureSetUp(this.PendingSend, StartTimeout, this.Optional, r, 0, true, deg, swapWH, ns, font, null,
              out originalTextSize, out alignedNumbers, out textRuns);

            // A layout with no lines stops here before anything is drawn.
            if (alignedNumbers.Count <= 0) return;


            double[] pointsX;
            double[] pointsY;
            TUIRectangle nr;
            double offsetX;
            double offsetY;

            // Positions the text box from the alignment, then ShiftLeftTest applies the returned
            // offsets to nr and the text points; the offsets are zeroed because they have already
            // been applied.
            this.JumpLine1(ref r, ha, va, rotAdj, rot, valign, fitToWidth, ns, swapWH,
                deg, sin, cos, originalTextSize, alignedNumbers,
                ref tfo, vp,
                out pointsX, out pointsY,
                out nr, out offsetX, out offsetY);
            FeedReader.ShiftLeftTest(ref nr, pointsX, pointsY, offsetX, offsetY);
            offsetX = 0;
            offsetY = 0;

            bool plm = false;
            // For automatic positions with Delicious data, the box must lie inside the angle range
            // seen from the Delicious center; if any corner is outside, the label is placed again
            // from the alternative rectangle and alignment held in Delicious.
            if (this.ClickHandler(opt.LabelOptions.Position) && sltoHintsAndWarnings != null && sltoHintsAndWarnings.Delicious != null)
            {
                if (!ReadModules(nr, sltoHintsAndWarnings.Delicious.HandlerAMock, sltoHintsAndWarnings.Delicious.Navigators, sltoHintsAndWarnings.Delicious.ColumnLockName, sltoHintsAndWarnings.Delicious.Thisadjust, sltoHintsAndWarnings.Delicious.Oauth2Version))
                {
                    r = sltoHintsAndWarnings.Delicious.VimBufferImpl;
                    if (ha != MoneyFormatter.IsoDateFormat)
                    {
                        r.Width = AfterStart(this.XmlnsProperty);
                    }

                    if (va != MainClass.LastPoint)
                    {
                        r.Height = this.XmlnsProperty.Height;
                    }

                    // The fallback placement repeats the size rules above so it matches the first
                    // attempt.
                    this.JumpLine1(ref r, sltoHintsAndWarnings.Delicious.People, sltoHintsAndWarnings.Delicious.NestedPrivate,
                        sltoHintsAndWarnings.Delicious.Fetcher, sltoHintsAndWarnings.Delicious.Rethrow, valign, fitToWidth, ns, swapWH,
                        deg, sin, cos, originalTextSize, alignedNumbers,
                        ref tfo, vp,
                        out pointsX, out pointsY,
                        out nr, out offsetX, out offsetY);

                    FeedReader.ShiftLeftTest(ref nr, pointsX, pointsY, offsetX, offsetY);
                    offsetX = 0;
                    offsetY = 0;
                    plm = true;
                }
            }

            bool magicDiagram = false;
            // The overlap move is tried only for automatic positions that took the fallback
            // placement, and only when cb reports it can place labels.
            if (this.ClickHandler(opt.LabelOptions.Position) && cb.GenericUri() && plm)
            {
                if (cb.ReadNewLines(nr))
                {

                    // GetComplete proposes an offset, which is clamped so the box stays inside the
                    // plot area. Example: nr.X 5, offsetX -10, area X 0 gives offsetX -5.
                    cb.GetComplete(sltoHintsAndWarnings.Delicious.HandlerAMock, sltoHintsAndWarnings.Delicious.Navigators, nr, out offsetX, out offsetY, insideRoot);

                    if (nr.X + offsetX < this.XmlnsProperty.X) offsetX = this.XmlnsProperty.X - nr.X;
                    if (nr.Y + offsetY < this.XmlnsProperty.Y) offsetY = this.XmlnsProperty.Y - nr.Y;
                    if (nr.Right + offsetX > this.XmlnsProperty.Right) offsetX = this.XmlnsProperty.Right - nr.Right;
                    if (nr.Bottom + offsetY > this.XmlnsProperty.Bottom) offsetY = this.XmlnsProperty.Bottom - nr.Bottom;

                    r.X += offsetX;
                    r.Y += offsetY;

                    magicDiagram = true;
                    FeedReader.ShiftLeftTest(ref nr, pointsX, pointsY, offsetX, offsetY);
                    offsetX = 0;
                    offsetY = 0;
                }
            }

            // Records the final box in cb so later labels are placed against it.
            cb.Test0x0x0(nr);

            // PRIME4 on either hint lets OutIdx adjust the label rectangle, then the box and text
            // points.
            if (hints1 != null && hints1.PRIME4 || hints2 != null && hints2.PRIME4)
            {
                this.OutIdx.AcquireContext(hints1, hints2, ref r);
                this.OutIdx.OnShown(hints1, hints2, ref nr, ref pointsX, ref pointsY, alignedNumbers, sin, cos);
            }

            // The frame is drawn before the text so the text stays on top.
            this.ReadElemValue(nr, opt);

            TUIColor textColor = Colors.Black;
            if (opt.TextOptions != null && opt.TextOptions.TextColor != null) textColor = opt.TextOptions.TextColor.FgColor;

            // ParseType and OnClickDock bracket the text draw call on PendingSend.
            this.PendingSend.ParseType();
            FeedReader.AsAddSetting(this.TxtServer, this.PendingSend, StartTimeout, this.Optional, true, ref r, ref this.XmlnsProperty, ref r, ref nr,
              0, halign, valign, deg, textColor, new OddballService(TFlxFontStyles.None), ns, originalTextSize, alignedNumbers, font, textRuns, pointsX, pointsY, 1);
            this.PendingSend.OnClickDock();

            // A leader line is drawn only when the entry asks for one, and for automatic positions
            // only after the fallback placement.
            if (sltoHintsAndWarnings != null && sltoHintsAndWarnings.EnvVar1Key)
            {
                if (!this.ClickHandler(opt.LabelOptions.Position) || plm)
                {
                    this.AddFilter(sltoHintsAndWarnings, nr, magicDiagram, cb);
                }
            }
        }

        /// <summary>
        /// True for the two automatic label positions, which enable the angle check, overlap move
        /// and conditional leader line.
        /// </summary>
        private bool ClickHandler(TDataLabelPosition dlp)
        {
            return dlp == TDataLabelPosition.AutoPie || dlp == TDataLabelPosition.Automatic;
        }

        /// <summary>
        /// Lays out the text box for r and moves r so the box sits left of, centered on, or at the
        /// fraction w of its width from the anchor, and likewise vertically with h.
        /// </summary>
        private void JumpLine1(ref TUIRectangle r, MoneyFormatter ha, MainClass va, double w, double h, TVFlxAlignment valign,
            bool fitToWidth, FieldFill ns, bool swapWH, double deg, double sin, double cos, TUISize originalTextSize, DraftOrder aligner, ref UintParser tfo,
            Something vp,
            out double[] pointsX, out double[] pointsY, out TUIRectangle roInVisual, out double rot, out double rotY)
        {
            roInVisual = FeedReader.FirstMatch(out pointsX, out pointsY, ns, vp,
                ref tfo, 0, deg, r, 0, originalTextSize, fitToWidth, swapWH, sin, cos, aligner, TxtServer.Linespacing, valign, false);
            // The box is grown by 2.5 horizontally and 1.25 vertically, giving room around the
            // text for the frame.
            roInVisual.Inflate(2.5, 1.25);
            rot = 0;
            // rot is the X offset from the box to the moved anchor. Example: r.Left 100, box Left
            // 90, width 40 for BottomPt gives rot -10 and r.X 80.
            switch (ha)
            {
                case MoneyFormatter.ClassType:
                    rot = r.Left - roInVisual.Left - roInVisual.Width;
                    r.X -= roInVisual.Width;
                    break;
                case MoneyFormatter.BottomPt:
                    rot = r.Left - roInVisual.Left - roInVisual.Width / 2;
                    r.X -= roInVisual.Width / 2;
                    break;
                default:
                    rot = r.Left - roInVisual.Left - roInVisual.Width * w;
                    r.X -= roInVisual.Width * w;
                    break;
            }

            rotY = 0;
            // The vertical case mirrors the horizontal one, using Top and Height and the fraction
            // h.
            switch (va)
            {
                case MainClass.VerMinor:
                    rotY = r.Top - roInVisual.Top - roInVisual.Height;
                    r.Y -= roInVisual.Height;
                    break;
                case MainClass.User32:
                    rotY = r.Top - roInVisual.Top - roInVisual.Height / 2;
                    r.Y -= roInVisual.Height / 2;
                    break;
                default:
                    rotY = r.Top - roInVisual.Top - roInVisual.Height * h;
                    r.Y -= roInVisual.Height * h;
                    break;
            }
        }

        /// <summary>
        /// True only when all four corners of r pass RefreshPad against the center (angle,
        /// minimumAngle); the first failing corner returns false.
        /// </summary>
        public static bool ReadModules(TUIRectangle r, double angle, double minimumAngle, double maxAngle, double ang1, double ang2)
        {
            if (!RefreshPad(angle, minimumAngle, r.Left, r.Top, ang1, ang2)) return false;
            if (!RefreshPad(angle, minimumAngle, r.Right, r.Top, ang1, ang2)) return false;
            if (!RefreshPad(angle, minimumAngle, r.Left, r.Bottom, ang1, ang2)) return false;
            if (!RefreshPad(angle, minimumAngle, r.Right, r.Bottom, ang1, ang2)) return false;

            return true;
        }

        /// <summary>
        /// Checks that the direction from (x1, y1) to (x2, y2) lies strictly between a1 and a2; a
        /// point equal to the center fails.
        /// </summary>
        private static bool RefreshPad(double x1, double y1, double x2, double y2, double a1, double a2)
        {
            // Atan2 has no meaningful direction for identical points, so they count as outside.
            if (x1 == x2 && y1 == y2) return false;
            double angle = JsonInput2(Math.Atan2(y2 - y1, x2 - x1), a1, a2);
            return angle > a1 && angle < a2;
        }

        /// <summary>
        /// Shifts an angle by whole turns: up until it reaches the second argument, then down while
        /// above the third.
        /// </summary>
        private static double JsonInput2(double a, double maxAngle, double minAngle)
        {
            // Example: -pi/2 with arguments 0 and 2pi becomes 3pi/2.
            double result = a;
            while (result < maxAngle) result += 2 * Math.PI;
            while (result > minAngle) result -= 2 * Math.PI;
            return result;
        }

        /// <summary>
        /// Draws the label frame with a brush and pen built from the label's Frame; the using
        /// blocks dispose both after the draw call.
        /// </summary>
        private void ReadElemValue(TUIRectangle rot, TDataLabel m)
        {
            using (TUIBrush br = TheGetMethod.GetHttpMethod(this.PendingSend, this.TxtServer, rot, m.Frame, TUIColor.Empty))
            using (TUIPen pen = TrackingSpan.WriteJson(m.Frame, TUIColor.Empty))
            {
                this.PendingSend.CompileQuery(pen, br, rot.X, rot.Y, rot.Width, rot.Height);
            }
        }

        /// <summary>
        /// Squared distance, enough for comparing lengths without a square root. Example: (0,0) to
        /// (3,4) gives 25.
        /// </summary>
        private static double SendToAsync(TPointF p1, TPointF p2)
        {
            return (p1.X - p2.X) * (p1.X - p2.X) + (p1.Y - p2.Y) * (p1.Y - p2.Y);
        }

        /// <summary>
        /// Draws a leader line from the anchor point to the side of the label box facing it, with a
        /// short stub of up to 5 units out from that side.
        /// </summary>
        private void AddFilter(EventQuery p, TUIRectangle r, bool magicDiagram, ChangePassword cb)
        {
            const double minLineLegth = 5;
            TPointF link1Left = TPointF.Empty;
            TPointF link1Right = TPointF.Empty;
            TPointF link2Left = TPointF.Empty;
            TPointF link2Right = TPointF.Empty;

            // A point left of the box gives a stub from the middle of the left edge; the right,
            // top and bottom cases below follow the same rule.
            if (r.Left > p.PathPredicates.X)
            {
                link1Left = new TPointF(r.Left, (r.Top + r.Bottom) / 2);
                link1Right = new TPointF(link1Left.X - minLineLegth, link1Left.Y);

                // The stub end is clamped between the anchor and the edge so it never goes past
                // the anchor.
                link1Right.X = this.RouteExecuting(p.PathPredicates.X, link1Left.X, link1Right.X);
            }

            if (r.Right < p.PathPredicates.X)
            {
                link1Left = new TPointF(r.Right, (r.Top + r.Bottom) / 2);
                link1Right = new TPointF(link1Left.X + minLineLegth, link1Left.Y);

                link1Right.X = this.RouteExecuting(p.PathPredicates.X, link1Left.X, link1Right.X);
            }

            if (r.Top > p.PathPredicates.Y)
            {
                link2Left = new TPointF((r.Right + r.Left) / 2, r.Top);
                link2Right = new TPointF(link2Left.X, link2Left.Y - minLineLegth);

                link2Right.Y = this.RouteExecuting(p.PathPredicates.Y, link2Left.Y, link2Right.Y);
            }

            if (r.Bottom < p.PathPredicates.Y)
            {
                link2Left = new TPointF((r.Right + r.Left) / 2, r.Bottom);
                link2Right = new TPointF(link2Left.X, link2Left.Y + minLineLegth);

                link2Right.Y = this.RouteExecuting(p.PathPredicates.Y, link2Left.Y, link2Right.Y);
            }

            TPointF linkLeft;
            TPointF linkRight;

            // TPointF.Empty marks "no candidate"; with no candidate on either axis the anchor is
            // level with the box on both axes and no line is drawn.
            if (link1Left == TPointF.Empty)
            {
                if (link2Left == TPointF.Empty) return;
                linkLeft = link2Left;
                linkRight = link2Right;
            }
            else
            {
                // With both candidates, cb's order for each edge point decides, and equal orders
                // fall back to the edge point nearer the anchor.
                if (link2Left != TPointF.Empty)
                {
                    int p1order = cb.FromObjectGuid(link1Left, p.PathPredicates);
                    int p2order = cb.FromObjectGuid(link2Left, p.PathPredicates);

                    if (p1order < p2order)
                    {
                        linkLeft = link1Left;
                        linkRight = link1Right;
                    }
                    else if (p1order > p2order)
                    {
                        linkLeft = link2Left;
                        linkRight = link2Right;
                    }
                    else
                    {
                        if (SendToAsync(link1Left, p.PathPredicates) < SendToAsync(link2Left, p.PathPredicates))
                        {
                            linkLeft = link1Left;
                            linkRight = link1Right;
                        }
                        else
                        {
                            linkLeft = link2Left;
                            linkRight = link2Right;
                        }
                    }
                }
                else
                {
                    linkLeft = link1Left;
                    linkRight = link1Right;
                }
            }

            // When the anchor is farther from the stub end than the stub's own length, the line
            // bends at the stub end, using three points instead of two.
            bool rh = SendToAsync(p.PathPredicates, linkRight) > SendToAsync(linkRight, linkLeft);
            // Without an overlap move, lines shorter than 14 units scaled by Optional are not
            // drawn.
            if (!magicDiagram && SendToAsync(linkLeft, p.PathPredicates) < 196 * this.Optional * this.Optional) return;

            using (TUIPen pen = TrackingSpan.IsBaseType(p.NumBuffers, null))
            {
                // The polyline always starts at the anchor and ends at the box edge.
                int count = rh ? 3 : 2;
                TPointF[] pts = new TPointF[count];
                pts[0] = p.PathPredicates;

                if (rh)
                {
                    pts[1] = linkRight;
                    pts[2] = linkLeft;
                }
                else
                {
                    pts[1] = linkLeft;
                }

                this.PendingSend.BuildGraph(pen, pts);
            }
        }

        /// <summary>
        /// Clamps actual into the range between start and end, whichever is larger. Example: start
        /// 98, end 100, actual 95 gives 98.
        /// </summary>
        private Double RouteExecuting(double start, double end, double actual)
        {
            if (start < end)
            {
                if (actual > end) return end;
                if (actual < start) return start;
            }
            else
            {
                if (actual > start) return start;
                if (actual < end) return end;
            }

            return actual;
        }

        /// <summary>
        /// Swaps in a new drawing target and adjuster for later label drawing.
        /// </summary>
        internal void HttpsRequest(StopHost n, SharpenData hvTickMark)
        {
            this.PendingSend = n;
            this.OutIdx = hvTickMark;
        }

        /// <summary>
        /// Replaces the plot area used by positioning, size rules and clamping.
        /// </summary>
        internal void ParseBooleanOr(TUIRectangle me)
        {
            XmlnsProperty = me;
        }
        #endregion
    }
}

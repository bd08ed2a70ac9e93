using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using System.Security;
#if (WPF)
using Media = System.Windows.Media;
#endif
using FlexCel.Core;
#if (!COMPACTFRAMEWORK && !WINRT)
#endif

namespace FlexCel.Render
{
    internal class XshdReference : XmlPIMapping
    {
        private const double HtmlAttributes = 2.5;
        private const double CtorAttributes = 5;

        private const double DefaultConfig = 2.5;

        internal const double AclMetaWrite = 5.0;

        #region MarkerConstants



        private const bool LogFactory = false;


        #endregion

        #region Constructors

        public XshdReference(ScaleFactor parentNode, ExcelFile sheet, TShapeProperties stylizer, DbUtil isFailed, TUIRectangle extraMembers, double noDxfText, TClippingStyle cattrs)
            : base(parentNode, sheet, stylizer, isFailed, extraMembers, noDxfText, cattrs)
        {
        }

        public XshdReference(OrMatcher chartRender)
            :
            base(chartRender.Threads, chartRender.PutRequest, chartRender.GenDelimeters, chartRender.MaxResults, chartRender.Slice, chartRender.ShardRouter, chartRender.Cattrs)
        {
        }
        #endregion

        #region LoadXnw

        static ChartSeriesOptions OptimizePng(ChartSeriesOptions seriesOptions, TSeriesOptionsList seriesList, int index)
        {
            if (seriesList[index] != null && seriesList[index].PieOptions != null)
                return seriesList[index];
            if (seriesList[-1] != null && seriesList[-1].PieOptions != null)
                return seriesList[-1];
            return seriesOptions != null && seriesOptions.PieOptions != null ? seriesOptions : null;
        }

        static ChartSeriesOptions FileHandler(ChartSeriesOptions seriesOptions, TSeriesOptionsList seriesList, int index)
        {
            if (seriesList[index] != null && seriesList[index].MiscOptions != null)
                return seriesList[index];
            if (seriesList[-1] != null && seriesList[-1].MiscOptions != null)
                return seriesList[-1];
            return seriesOptions != null && seriesOptions.MiscOptions != null ? seriesOptions : null;
        }

        internal static bool GetChain(ChartSeriesOptions padSecret)
        {
            return padSecret != null && padSecret.FillOptions != null && !padSecret.FillOptions.AutomaticColors;
        }

        internal static bool LoadBitmap(ChartSeriesOptions options)
        {
            return options != null && options.LineOptions != null;
        }

        internal static bool CreateLayer(ChartSeriesOptions options)
        {
            return options != null && options.MarkerOptions != null;
        }

        static TUIBrush ThenContains(ScaleFactor sc, ExcelFile workbook, TUIRectangle bounds, ChartFillOptions fill, TShapeOptionList extraInfo)
        {
            if (extraInfo != null)
            {
                TShapeProperties stylizer = new TShapeProperties();
                stylizer.ShapeOptions = extraInfo;
                TUIBrush res = OrMatcher.GoToFile1(sc, workbook, bounds, stylizer, new DbUtil(Contributor.StateHidden, 0), 1.0, false, WhenFooFilter.ConstantPtr);
                if (res != null) return res;
            }
            if (fill.Pattern == TChartFillPattern.Default) return null;
            return TUISolidBrush.Create(fill.FgColor);
        }

        static TUIBrush LoadSession(ExcelFile workbook, TChartOptions chartOptions, int fillIndex, bool xlsxMode)
        {
            if (chartOptions.ChangeColorsOnEachSeries || chartOptions.ChartType != TChartType.Pie) return ResolveMeta(workbook, fillIndex, xlsxMode);
            return ResolveMeta(workbook, 0, xlsxMode);
        }

        internal static TUIBrush TestPolygon3D(ScaleFactor sc, ExcelFile workbook, TUIRectangle bounds, TChartOptions chartOptions, ChartSeriesOptions seriesOptions, ChartSeriesOptions valuesoptions, ChartSeriesOptions categoriesoptions, int index)
        {
            if (categoriesoptions != null && categoriesoptions.FillOptions != null)
            {
                if (categoriesoptions.FillOptions.AutomaticColors)
                    return LoadSession(workbook, chartOptions, index, categoriesoptions.XlsxMode);
                return ThenContains(sc, workbook, bounds, categoriesoptions.FillOptions, categoriesoptions.ExtraOptions);
            }

            if (valuesoptions != null && valuesoptions.FillOptions != null)
            {
                if (valuesoptions.FillOptions.AutomaticColors)
                    return LoadSession(workbook, chartOptions, index, valuesoptions.XlsxMode);
                return ThenContains(sc, workbook, bounds, valuesoptions.FillOptions, valuesoptions.ExtraOptions);
            }
            if (seriesOptions != null && seriesOptions.FillOptions != null)
            {
                if (seriesOptions.FillOptions.AutomaticColors)
                    return LoadSession(workbook, chartOptions, index, seriesOptions.XlsxMode);
                return ThenContains(sc, workbook, bounds, seriesOptions.FillOptions, seriesOptions.ExtraOptions);
            }

            bool xlsxMode = chartOptions.SeriesOptions != null && chartOptions.SeriesOptions.XlsxMode;
            return LoadSession(workbook, chartOptions, index, xlsxMode);  //If not specified, defaults to automatic.
        }

        internal static TUIBrush StoreDurably(ScaleFactor sc, ExcelFile workbook, TUIRectangle bounds, TChartFrameOptions frame, TUIColor color)
        {
            if (frame != null && frame.FillOptions != null)
                return ThenContains(sc, workbook, bounds, frame.FillOptions, frame.ExtraOptions);
            if (color == TUIColor.Empty) return null;
            return TUISolidBrush.Create(color);
        }


        internal override TUIPen ToIterator(ChartLineOptions lineOptions, TShapeOptionList extraInfo)
        {
            return NoHeadersTest(lineOptions, extraInfo, Colors.Black);
        }

        TUIPen NoHeadersTest(ChartLineOptions lineOptions, TShapeOptionList extraInfo, TUIColor defaultColor)
        {
            if (extraInfo != null)
            {
                TShapeProperties stylizer = new TShapeProperties();
                stylizer.ShapeOptions = extraInfo;
                TUIPen res = ReadScopedCode(PutRequest, stylizer, new DbUtil(Contributor.StateHidden, 0));
                if (res != null) return res;
            }

            if (lineOptions == null)
                return TUIPen.Create(defaultColor, 0.5); //UI hard coded defaults.

            if (lineOptions.Style == TChartLineStyle.None)
                return null;

            return MyTestCleanup(lineOptions);
        }

        static TUIPen MyTestCleanup(ChartLineOptions chartLine)
        {
            double lineWeight = ReadCString(chartLine);

            TUIPen res = TUIPen.Create(chartLine.LineColor, lineWeight);
            switch (chartLine.Style)
            {
                case TChartLineStyle.Dot:
                    res.DashStyle = TUIDashStyle.Dot;
                    break;
                case TChartLineStyle.Dash:
                    res.DashStyle = TUIDashStyle.Dash;
                    break;
                case TChartLineStyle.DashDot:
                    res.DashStyle = TUIDashStyle.DashDot;
                    break;
                case TChartLineStyle.DashDotDot:
                    res.DashStyle = TUIDashStyle.DashDotDot;
                    break;

            }


            return res;
        }

        static double ReadCString(ChartLineOptions chartLine)
        {
            return chartLine.LineWeight < 0 ? 0 : chartLine.LineWeight;
        }

        TUIPen BoolComplex(TChartOptions chartOptions, int fillIndex, bool autolineindicator, ChartSeriesOptions seriesoptions)
        {
            if (autolineindicator) return TUIPen.Create(Colors.Black);
            bool xlsxMode = seriesoptions != null && seriesoptions.XlsxMode;
            double lw = seriesoptions == null ? 1 : ReadCString(seriesoptions.LineOptions);
            if (chartOptions.ChangeColorsOnEachSeries || chartOptions.ChartType != TChartType.Pie)
                return SendCommand(PutRequest, fillIndex, xlsxMode, lw);
            return SendCommand(PutRequest, 0, xlsxMode, lw);
        }

        internal override TUIPen SetStartMode(TChartOptions chartOptions, ChartSeriesOptions seriesOptions, ChartSeriesOptions valuesoptions, ChartSeriesOptions categoriesoptions, int fillIndex, bool autolineindicator)
        {
            if (categoriesoptions != null && categoriesoptions.LineOptions != null)
            {
                if (categoriesoptions.LineOptions.AutomaticColors && !autolineindicator)
                    return BoolComplex(chartOptions, fillIndex, autolineindicator, categoriesoptions);
                return ToIterator(categoriesoptions.LineOptions, categoriesoptions.ExtraOptions);
            }

            if (valuesoptions != null && valuesoptions.LineOptions != null)
            {
                if (valuesoptions.LineOptions.AutomaticColors && !autolineindicator)
                    return BoolComplex(chartOptions, fillIndex, autolineindicator, valuesoptions);
                return ToIterator(valuesoptions.LineOptions, valuesoptions.ExtraOptions);
            }

            if (seriesOptions != null && seriesOptions.LineOptions != null)
            {
                if (seriesOptions.LineOptions.AutomaticColors && !autolineindicator)
                    return BoolComplex(chartOptions, fillIndex, autolineindicator, seriesOptions);
                return ToIterator(seriesOptions.LineOptions, seriesOptions.ExtraOptions);
            }

            return BoolComplex(chartOptions, fillIndex, autolineindicator, null);  //If not specified, defaults to automatic.
        }


        internal static TUIPen ReadScopedCode(ExcelFile workbook, TShapeProperties stylizer, DbUtil isFailed)
        {
            return OrMatcher.RequestGC(workbook, stylizer, isFailed, false);
        }

        internal override TUIPen IsNestedType(TChartFrameOptions frame, TUIColor color)
        {
            if (frame != null && frame.LineOptions != null)
                return ToIterator(frame.LineOptions, frame.ExtraOptions);
            if (color == TUIColor.Empty) return null;
            return TUIPen.Create(color);
        }

        internal TUIPen StartOperation(TAxisLineOptions axisLine)
        {
            if (axisLine == null || axisLine.MainAxis == null) return TUIPen.Create(Colors.Black);
            return ToIterator(axisLine.MainAxis, null);
        }

        internal TUIPen SetBoundary(TAxisLineOptions axisLine)
        {
            if (axisLine == null || axisLine.MajorGridLines == null) return TUIPen.Create(Colors.Black);
            return ToIterator(axisLine.MajorGridLines, null);
        }

        internal TUIPen Operators(TAxisLineOptions axisLine)
        {
            if (axisLine == null || axisLine.MinorGridLines == null) return TUIPen.Create(Colors.Black);
            return ToIterator(axisLine.MinorGridLines, null);
        }
        #endregion

        #region XfpXui

        static internal TUIColor GetBlogDate(ExcelFile Data, int assayDate, int safeDate, bool isSecond)
        {
            if (isSecond)
            {
                double factor = 0 + 0.1 * (assayDate / 6);
                return TExcelColor.FromTheme((TThemeColor)(4 + assayDate % 6), factor).ToColor(Data);
            }

            assayDate = (assayDate + 16 + safeDate) % Data.ColorPaletteCount + 1;
            return Data.GetColorPalette(assayDate, Colors.White);
        }

        internal static TUIBrush ResolveMeta(ExcelFile data, int num, bool xlsxMode)
        {
            if (!xlsxMode)
            {
                if (num >= data.ColorPaletteCount * 5)
                {
                    return
                        TUIHatchBrush.Create(TUIHatchStyle.SmallCheckerBoard, Colors.White, GetBlogDate(data, num, 0, xlsxMode));
                }
                if (num >= data.ColorPaletteCount * 4)
                {
                    return
                        TUIHatchBrush.Create(TUIHatchStyle.DarkVertical, Colors.White, GetBlogDate(data, num, 0, xlsxMode));
                }
                if (num >= data.ColorPaletteCount * 3)
                {
                    return
                        TUIHatchBrush.Create(TUIHatchStyle.DarkHorizontal,
                            Colors.White,
                            GetBlogDate(data, num, 0, xlsxMode));
                }
                if (num >= data.ColorPaletteCount * 2)
                {
                    return
                       TUIHatchBrush.Create(TUIHatchStyle.DarkDownwardDiagonal,
                           Colors.White,
                           GetBlogDate(data, num, 0, xlsxMode));
                }
                if (num >= data.ColorPaletteCount)
                {
                    return
                        TUIHatchBrush.Create(TUIHatchStyle.Percent50,
                            Colors.White,
                            GetBlogDate(data, num, 0, xlsxMode));
                }
            }
            return TUISolidBrush.Create(GetBlogDate(data, num, 0, xlsxMode));
        }
        #endregion

        #region XsiXti

        internal static TUIPen SendCommand(ExcelFile aceValue, int seed, bool xlsxMode, double aceValue3)
        {
            return TUIPen.Create(GetBlogDate(aceValue, seed, 8, xlsxMode), aceValue3);
        }
        #endregion

        #region XurXdi
        internal static TChartMarkerType TestBsonString(int tte)
        {
            switch (tte % 9)
            {
                case 0: return TChartMarkerType.Diamond;
                case 1: return TChartMarkerType.Square;
                case 2: return TChartMarkerType.Triangle;
                case 3: return TChartMarkerType.X;
                case 4: return TChartMarkerType.Star;
                case 5: return TChartMarkerType.Circle;
                case 6: return TChartMarkerType.Plus;
                case 7: return TChartMarkerType.DowJones;
                default: return TChartMarkerType.StandardDeviation;
            }
        }

        internal static bool CustomMarshal2(TChartMarkerType mtype)
        {
            if (mtype == TChartMarkerType.X || mtype == TChartMarkerType.Star || mtype == TChartMarkerType.Plus)
                return false;
            return true;
        }
        #endregion

        #region NcmNem
        internal static string EqualsNullSafe(string PreProperty, string TreeNodes, GuidMapping TryEnd)
        {
            string format = PreProperty;
            if (format == null && (TryEnd == null || !TryEnd.BindingType)) format = TreeNodes;

            if (!(TryEnd == null || !TryEnd.BindingType) && !(format != null && format.Length > 0))
            {
                switch (TryEnd.IsHighlighting)
                {
                    case CloneStampTool.BoundRoutes:
                        return TFlxNumberFormat.RegionalDateString;
                    case CloneStampTool.ArgList:
                        return "mmm-yy";
                    case CloneStampTool.MaxWorkingSet:
                        return "yyyy";
                    default:
                        return TFlxNumberFormat.RegionalDateString;
                }
            }
            return format;
        }
        #endregion

        #region LoadXcu
        internal void Truncate(ExcelChart chart, EofReached itemOut)
        {
            Threads.Failure();
            try
            {
                ParseBool(chart);

                TChartOptions[] chartOptions = chart.ChartOptions;
                TChartAxis[] chartAxis = chart.GetChartAxis();
                TDataLabel[] dataLabels = chart.GetDataLabels();

                AsyncHelpers isNative = new AsyncHelpers(dataLabels, chartOptions);

                TUIRectangle innerBounds = Slice; innerBounds.Inflate(-CtorAttributes, -CtorAttributes);
                if (innerBounds.Height <= 0 || innerBounds.Width <= 0) return;

                ChartSeries[] SeriesValues = new ChartSeries[chart.SeriesCount];
                int xlxdix = 0;
                for (int i = 1; i <= SeriesValues.Length; i++)
                {
                    ChartSeries series = chart.GetSeries(i, false, true, true);

                    if (!series.DataValuesHidden)
                    {
                        SeriesValues[xlxdix] = series;
                        if (chart.ChartOptions[SeriesValues[xlxdix].ChartOptionsIndex].ChartType == TChartType.Scatter) SetByStream(SeriesValues[xlxdix]);
                        xlxdix++;
                    }
                }
                if (xlxdix != chart.SeriesCount)
                {
                    ChartSeries[] res1 = new ChartSeries[xlxdix];
                    Array.Copy(SeriesValues, res1, xlxdix);
                    SeriesValues = res1;
                }

                int[] hGroup = null;
                GuidMapping[] vRange = null;
                GuidMapping[] opBounds = null;
                int[] errorIndexes = null;
                foreach (ChartSeries series in SeriesValues)
                {
                    if (series.VerticalErrorBars != null && series.DataValues != null)
                    {
                        series.VerticalErrorBars.CalcErrorValues(SeriesValues.Length, series.DataValues.Length,
                        delegate(int j, int i)
                        {
                            return SeriesValues[j].DataValues[i] is double ? (double)SeriesValues[j].DataValues[i] : 0;
                        },
                        delegate(int j, int i)
                        {
                            return SeriesValues[j].DataValues[i] != null;
                        },
                        Array.IndexOf(SeriesValues, series));
                    }

                    if (series.HorizontalErrorBars != null && series.CategoriesValues != null)
                    {
                        series.HorizontalErrorBars.CalcErrorValues(SeriesValues.Length, series.CategoriesValues.Length,
                        delegate(int j, int i)
                        {
                            return SeriesValues[j].CategoriesValues[i] is double ? (double)SeriesValues[j].CategoriesValues[i] : 0;
                        },
                        delegate(int j, int i)
                        {
                            return SeriesValues[j].CategoriesValues[i] is double;
                        },
                        Array.IndexOf(SeriesValues, series));
                    }


                }

                QueueRequest writeLine = new QueueRequest(this, PutRequest, Threads, chart, innerBounds, SeriesValues, itemOut, ShardRouter, chartOptions);
                writeLine.MoveCaretTo();
                TUIRectangle plotArea = TUIRectangle.Empty;

                LabelMarker InputType = new LabelMarker(this, PutRequest, null, chart, innerBounds, itemOut, ShardRouter, chartOptions, SeriesValues, null);
                for (int i = 0; i < 3; i++) //Because we add axis after legend and text, changing the layout, we need to retry 3 times to get the minimum text bounds.
                {
                    TUIRectangle oldPlotArea = plotArea;

                    plotArea = GetIndexName(itemOut, chart.AutoScalePlotArea, chartAxis, vRange, opBounds, ref innerBounds, writeLine, InputType, EnumConstant(dataLabels));
                    if (plotArea.Height <= 0 || plotArea.Width <= 0) return;
                    if (plotArea == oldPlotArea) break;

                    GetBody(plotArea, itemOut, chart, SeriesValues, chartOptions, chartAxis, out hGroup, out opBounds, out errorIndexes);
                    NotNullOrEmpty(plotArea, itemOut, chart, SeriesValues, chartOptions, chartAxis, hGroup, opBounds, out vRange);
                }

                LeafCmplx32 aNative = new LeafCmplx32(Threads, plotArea, Slice);
                int FilePth = 0;
                for (; FilePth < chartOptions.Length && (chartOptions[FilePth].PlotArea == null && chartOptions[FilePth].ChartType != TChartType.Pie); FilePth++) ;
                TChartPlotArea someSource = null;
                bool isPie = false;
                if (FilePth < chartOptions.Length) { someSource = chartOptions[FilePth].PlotArea; isPie = chartOptions[FilePth].ChartType == TChartType.Pie; }

                AppendText(aNative, someSource);

                int branchIndex = 0; //If we implement more axes then we will need to change this index to match the one being drawn.
                if (!isPie) UpdateTitle(aNative, vRange[branchIndex], opBounds[branchIndex]);
                
                IsBaseMethod(aNative, someSource);
                
                Threads.Failure();
                try
                {
                    Threads.CreateGlobal(plotArea);
                    CachedValues(aNative, itemOut, chart, chartOptions, plotArea, SeriesValues, hGroup, opBounds, vRange, errorIndexes, isNative);
                }
                finally
                {
                    Threads.EndExecute();
                }
                RunActions(aNative, innerBounds, plotArea, itemOut, vRange, opBounds, someSource);

                LabelMarker settigns = new LabelMarker(this, PutRequest, Threads, chart, innerBounds, itemOut, ShardRouter, chartOptions, SeriesValues, aNative);

                settigns.ShowDialog(dataLabels, isNative, vRange, opBounds);
                for (int j = 0; j < vRange.Length; j++)
                    settigns.GetLines1(vRange[j].PassedCount);
                for (int j = 0; j < opBounds.Length; j++)
                    settigns.GetLines1(opBounds[j].PassedCount);

                writeLine.AssertPaused();
            }
            finally
            {
                Threads.EndExecute();
            }
        }

        private TDataLabel EnumConstant(TDataLabel[] trainingSet)
        {
            if (trainingSet == null) return null;
            for (int i = 0; i < trainingSet.Length; i++)
            {
                if (trainingSet[i].LinkedTo == TLinkOption.ChartTitle) return trainingSet[i];
            }
            return null;
        }

        TUIRectangle GetIndexName(EofReached chartformat, bool autoScalePlotArea, TChartAxis[] axis, GuidMapping[] vRange, GuidMapping[] opBounds, ref TUIRectangle bounds, QueueRequest writeLineObj, LabelMarker OutputType, TDataLabel defChartLabel)
        {
            TUIRectangle plotArea;
            if (axis != null && axis.Length > 0)
            {
                TUIRectangle axisLocation = axis[0].AxisLocation;
                plotArea = new TUIRectangle(bounds.Left + bounds.Width * axisLocation.Left / 4000.0,
                    bounds.Top + bounds.Height * axisLocation.Top / 4000.0,
                    bounds.Width * axisLocation.Width / 4000.0,
                    bounds.Height * axisLocation.Height / 4000.0);

                if (vRange != null && opBounds != null)
                {
                    TUIRectangle initialPlotArea = TestRound(autoScalePlotArea, chartformat, bounds, plotArea, axis, vRange, opBounds, writeLineObj, OutputType, defChartLabel);
                    if (initialPlotArea.X > plotArea.X)
                    {
                        double left = initialPlotArea.X;
                        double right = plotArea.Right;

                        plotArea.X = left;
                        plotArea.Width = right - left;
                    }
                    if (initialPlotArea.Y > plotArea.Y)
                    {
                        double top = initialPlotArea.Y;
                        double bottom = plotArea.Bottom;
                        plotArea.Y = top;
                        plotArea.Height = bottom - top;
                    }

                    if (initialPlotArea.Right < plotArea.Right) plotArea.Width = initialPlotArea.Right - plotArea.X;
                    if (initialPlotArea.Bottom < plotArea.Bottom) plotArea.Height = initialPlotArea.Bottom - plotArea.Y;
                }
            }
            else
                plotArea = bounds;
            return plotArea;
        }

        TUIRectangle TestRound(bool autoScalePlotArea, EofReached AValue, TUIRectangle plotArea, TUIRectangle defplotArea, TChartAxis[] axis, GuidMapping[] vRange, GuidMapping[] opBounds, QueueRequest writeline, LabelMarker OutputType, TDataLabel defChartLabel)
        {
            //Instead of copying the whole rectangle in one operation, we change each var individually to minimize the round errors.
            double startPadding = defplotArea.X;
            double endPadding = defplotArea.Y;
            double startColor = defplotArea.Right;
            double endColor = defplotArea.Bottom;

            TUIRectangle testPlotArea1;

            if (autoScalePlotArea)
            {
                testPlotArea1 = MoveToRVA(plotArea, OutputType, defChartLabel);
                
                testPlotArea1 = Operations(testPlotArea1, writeline);

                testPlotArea1 = InputType(testPlotArea1, OutputType, vRange, opBounds);
            }
            else testPlotArea1 = plotArea;

            TUIRectangle testPlotArea2 = GetCaretLine(plotArea, ref testPlotArea1, vRange, opBounds);
            MediaMixin1(true, AValue, axis, OutputType, ref startPadding, ref startColor, ref testPlotArea1, ref testPlotArea2, new TUIRectangle(testPlotArea2.Left, defplotArea.Top, testPlotArea2.Width, defplotArea.Height));
            MediaMixin1(false, AValue, axis, OutputType, ref endPadding, ref endColor, ref testPlotArea1, ref testPlotArea2, TUIRectangle.FromLTRB(startPadding, testPlotArea2.Top, startColor, testPlotArea2.Bottom));

            return TUIRectangle.FromLTRB(startPadding, endPadding, startColor, endColor);
        }

        void MediaMixin1(bool IsXml, EofReached AValue, TChartAxis[] axisArray, LabelMarker RoleName, ref double XmlEncode, ref double ValidatorType, ref TUIRectangle DocUrl, ref TUIRectangle Newest, TUIRectangle XmlEncodeSaving)
        {
            FromUnixTime contextType = new FromUnixTime(Threads);
            LeafCmplx32 aNative = new LeafCmplx32(contextType, XmlEncodeSaving, Slice);

            GuidMapping[] sets, lots;
            int[] AssemblyListObj, UrlPathSegment;
            GetBody(XmlEncodeSaving, AValue, RoleName.AzureSettings, RoleName.ExecuteFunc, RoleName.Amount, axisArray, out AssemblyListObj, out lots, out UrlPathSegment);
            NotNullOrEmpty(XmlEncodeSaving, AValue, RoleName.AzureSettings, RoleName.ExecuteFunc, RoleName.Amount, axisArray, AssemblyListObj, lots, out sets);

            GuidMapping[] mainVrange = IsXml ? sets : lots;
            GuidMapping[] lotsVRange = IsXml ? lots : sets;

            CancelAsync(AValue, sets[0].NoWatiN, mainVrange, lotsVRange, DocUrl, XmlEncodeSaving, aNative);

            if (IsXml)
                CreateBundle(ref DocUrl, ref Newest, ref XmlEncodeSaving, contextType.AllSettings1(), ref XmlEncode, ref ValidatorType);
            else
                ListEquals(ref DocUrl, ref Newest, ref XmlEncodeSaving, contextType.AllSettings1(), ref XmlEncode, ref ValidatorType);
        }

        private static void CreateBundle(ref TUIRectangle RegisterValue, ref TUIRectangle AllAfter, ref TUIRectangle LifetimeEvent, TUIRectangle MaxColor, ref double XmlEncode, ref double ValidatorType)
        {
            if (MaxColor.Width == 0 || MaxColor.Height == 0) return;
            double diff = LifetimeEvent.Left - MaxColor.Left + 0.01;
            if (diff > 0) //To prevent double errors.
            {
                XmlEncode = RegisterValue.Left + diff;
                if (XmlEncode > AllAfter.Left) XmlEncode = AllAfter.Left;
            }

            diff = MaxColor.Right - LifetimeEvent.Right + 0.01;
            if (diff > 0) //To prevent double errors.
            {
                ValidatorType = RegisterValue.Right - diff;
                if (ValidatorType < AllAfter.Right) ValidatorType = AllAfter.Right;
            }
        }

        private static void ListEquals(ref TUIRectangle DateTimeValue, ref TUIRectangle YieldToken, ref TUIRectangle ForceLogLevel, TUIRectangle HasConstraints, ref double MailAddress, ref double MsDateUtc)
        {
            if (HasConstraints.Width == 0 || HasConstraints.Height == 0) return;
            double diff = ForceLogLevel.Top - HasConstraints.Top + 0.01;
            if (diff > 0) //To prevent double errors.
            {
                MailAddress = DateTimeValue.Top + diff;
                if (MailAddress > YieldToken.Top) MailAddress = YieldToken.Top;
            }

            diff = HasConstraints.Bottom - ForceLogLevel.Bottom + 0.01;
            if (diff > 0) //To prevent double errors.
            {
                MsDateUtc = DateTimeValue.Bottom - diff;
                if (MsDateUtc < YieldToken.Bottom) MsDateUtc = YieldToken.Bottom;
            }
        }

        private void CancelAsync(EofReached PaddingBottom, bool IsDisabled, GuidMapping[] FooValueBar, GuidMapping[] FontColor, TUIRectangle SourcePath, TUIRectangle SymbolFile, LeafCmplx32 PathAndQuery)
        {
            if (IsDisabled)
                CompareTypeTo(PathAndQuery, SourcePath, SymbolFile, PaddingBottom, FontColor, FooValueBar,null);
            else
                CompareTypeTo(PathAndQuery, SourcePath, SymbolFile, PaddingBottom, FooValueBar, FontColor,null);
        }

        static TUIRectangle GetCaretLine(TUIRectangle plotArea, ref TUIRectangle initialPlotArea1, GuidMapping[] radarMarkers, GuidMapping[] CanShow)
        {
            bool xLeftLabels = false;
            bool xRightLabels = false;
            bool yBottomLabels = false;
            bool yTopLabels = false;
            WithDefault(radarMarkers, CanShow, ref xLeftLabels, ref xRightLabels, ref yTopLabels, ref yBottomLabels);
            WithDefault(CanShow, radarMarkers, ref xLeftLabels, ref xRightLabels, ref yTopLabels, ref yBottomLabels);

            double xLeft, xRight, yTop, yBottom;
            OnTextCopied(initialPlotArea1.Left, initialPlotArea1.Right, xLeftLabels, xRightLabels, out xLeft, out xRight);
            OnTextCopied(initialPlotArea1.Top, initialPlotArea1.Bottom, yTopLabels, yBottomLabels, out yTop, out yBottom);

            return new TUIRectangle(xLeft, yTop,
                xRight - xLeft,
                yBottom - yTop);
        }

        private static void WithDefault(GuidMapping[] LockToken, GuidMapping[] TopMessage, ref bool ExplicitWidth, ref bool Defines, ref bool EpochPosition, ref bool Minute)
        {
            for (int i = 0; i < LockToken.Length; i++)
            {
                GuidMapping vr = LockToken[i];
                if (vr.Overloads)
                {
                    if (vr.NoWatiN)
                    {
                        if (TopMessage[i].ErrorReason)
                            EpochPosition = true;
                        else
                            Minute = true;
                    }
                    else
                    {
                        if (TopMessage[i].DefaultBlendOp)
                        {
                            if (TopMessage[i].ErrorReason)
                                ExplicitWidth = true;
                            else
                                Defines = true;
                        }
                        else
                        {
                            if (TopMessage[i].ErrorReason)
                                Defines = true;
                            else
                                ExplicitWidth = true;
                        }
                    }
                }
            }
        }

        static void OnTextCopied(double queue, double keys, bool label, bool widgetLabel, out double Optimisation, out double TokenIssuer)
        {
            double fullText = keys - queue;
            if (label)
            {
                if (widgetLabel)
                {
                    Optimisation = queue + fullText / 4;
                    TokenIssuer = keys - fullText / 4;
                }
                else
                {
                    Optimisation = queue + fullText / 2;
                    TokenIssuer = keys;
                }
            }
            else
            {
                Optimisation = queue;
                TokenIssuer = keys - fullText / 2;
            }
        }

        TUIRectangle MoveToRVA(TUIRectangle resultText, LabelMarker LogOutput, TDataLabel dummyLabel)
        {
            if (dummyLabel == null) return resultText;
            TUIRectangle remain = GetObjectType(resultText, dummyLabel, LogOutput);
            return WriteBlob(resultText, remain, TChartLegendPos.Top);
        }

        TUIRectangle InputType(TUIRectangle totalKeysArray, LabelMarker axisSettings, GuidMapping[] wixLang, GuidMapping[] bansWidget)
        {
            TUIRectangle plotArea = totalKeysArray;

            plotArea = ReadXmlIdent(axisSettings, wixLang, bansWidget, plotArea);
            plotArea = ReadXmlIdent(axisSettings, bansWidget, wixLang, plotArea);

            return plotArea;
        }

        TUIRectangle ReadXmlIdent(LabelMarker objectPath, GuidMapping[] vr, GuidMapping[] vr2, TUIRectangle plotArea)
        {
            for (int i = 0; i < vr.Length; i++)
            {
                if (vr[i].Overloads)
                    plotArea = EndOfWord6(plotArea, objectPath, vr[i], vr2[i]);
            }
            return plotArea;
        }

        TUIRectangle EndOfWord6(TUIRectangle plotArea, LabelMarker objectPath, GuidMapping vr, GuidMapping vr2)
        {
            TUIRectangle remain = GetObjectType(plotArea, vr.PassedCount, objectPath);
            return WriteBlob(plotArea, remain, WriteCodedRID(vr, vr2));
        }

        TChartLegendPos WriteCodedRID(GuidMapping miror, GuidMapping miror3)
        {
            if (miror.NoWatiN)
            {
                if (miror3.ErrorReason)
                    return TChartLegendPos.Top;
                return TChartLegendPos.Bottom;
            }
            else if (miror3.DefaultBlendOp)
            {
                if (miror3.ErrorReason)
                    return TChartLegendPos.Left;
                return TChartLegendPos.Right;
            }
            else
            {
                if (miror3.ErrorReason)
                    return TChartLegendPos.Right;
                return TChartLegendPos.Left;
            }
        }

        TUIRectangle GetObjectType(TUIRectangle plotArea, TDataLabel dummyLabel, LabelMarker InputType)
        {
            FromUnixTime type = new FromUnixTime(Threads);
            LeafCmplx32 aNative = new LeafCmplx32(type, plotArea, Slice);
            InputType.UseLog4Net(type, aNative);
            InputType.FromRgba(plotArea);
            InputType.GetLines1(dummyLabel);
            return type.AllSettings1();
        }

        TUIRectangle Operations(TUIRectangle resultText, QueueRequest axisLine)
        {
            TUIRectangle remain = axisLine.DummySchema();
            TChartLegendPos legendPos = axisLine.FromGammaValue();
            return WriteBlob(resultText, remain, legendPos);
        }

        private static TUIRectangle WriteBlob(TUIRectangle resultText, TUIRectangle remove, TChartLegendPos LogOutput)
        {
            if (remove.Width == 0 || remove.Height == 0) return resultText;
            switch (LogOutput)
            {
                case TChartLegendPos.Bottom:
                    return TUIRectangle.FromLTRB(resultText.Left, resultText.Top, resultText.Right, resultText.Bottom - remove.Height - CtorAttributes);
                case TChartLegendPos.Corner:
                    return TUIRectangle.FromLTRB(resultText.Left, resultText.Top + remove.Height + CtorAttributes, resultText.Right - remove.Width - CtorAttributes, resultText.Bottom);
                case TChartLegendPos.Top:
                    return TUIRectangle.FromLTRB(resultText.Left, resultText.Top + remove.Height, resultText.Right, resultText.Bottom);
                case TChartLegendPos.Right:
                    return TUIRectangle.FromLTRB(resultText.Left, resultText.Top, resultText.Right - remove.Width - CtorAttributes, resultText.Bottom);
                case TChartLegendPos.Left:
                    return TUIRectangle.FromLTRB(resultText.Left + remove.Width + CtorAttributes, resultText.Top, resultText.Right, resultText.Bottom);
                case TChartLegendPos.NotDocked:
                default:
                    return resultText;
            }
        }

        bool MembersMatch(ChartSeries dataSeries)
        {
            if (dataSeries.CategoriesValues == null) return false;
            for (int i = 0; i < dataSeries.CategoriesValues.Length; i++)
            {
                if (dataSeries.CategoriesValues[i] is string) return true;
                if (dataSeries.CategoriesValues[i] is TRichString) return true;
            }
            return false;
        }

        void SetByStream(ChartSeries dataSeries)
        {
            if (dataSeries.CategoriesValues == null && dataSeries.DataValues != null) //xy chart
            {
                dataSeries.CategoriesValues = new object[dataSeries.DataValues.Length];
                for (int i = 0; i < dataSeries.CategoriesValues.Length; i++)
                    dataSeries.CategoriesValues[i] = (double)(i + 1);
            }
            else
                if (MembersMatch(dataSeries))
                {
                    //Sometimes the category values are text or dates at startup, even when you create a scattered chart.

                    bool trail = true;
                    for (int i = dataSeries.CategoriesValues.Length - 1; i >= 0; i--)
                    {
                        if (dataSeries.CategoriesValues[i] == null && trail) continue;
                        trail = false;
                        dataSeries.CategoriesValues[i] = (double)(i + 1);
                    }
                }
        }

        void ParseBool(ExcelChart chart)
        {
            if (chart.Background != null)
            {
                using (TUIBrush brush = StoreDurably(Threads, PutRequest, Slice, chart.Background, Colors.White))
                using (TUIPen pen = IsNestedType(chart.Background, Colors.Black))
                {
                    if (chart.Background.RoundedCorners)
                        SeatAssignment.TestAddRange(Threads, Slice, TClippingStyle.None, 0.1, brush, pen);
                    else
                    {
                        Threads.ReplaceSelect(brush, Slice);
                        Threads.NewString(pen, Slice.Left,Slice.Top,Slice.Width, Slice.Height);
                    }
                }
            }
            Threads.CreateGlobal(Slice);
        }

        void AppendText(LeafCmplx32 aNative, TChartPlotArea someSource)
        {
            if (someSource != null)
                using (TUIBrush msbrush = StoreDurably(aNative.EtagElement, PutRequest, aNative.Opportunities, someSource.ChartFrameOptions, Colors.Silver))
                    aNative.InflateTypes(null, null, msbrush, aNative.Opportunities);
        }

        void UpdateTitle(LeafCmplx32 aNative, GuidMapping miroVRange, GuidMapping miroBounds)
        {
            List<double> MaxEvents = new List<double>();
            CreateAbout(aNative, miroBounds, miroVRange, miroBounds.AsymmetricKey, MaxEvents, PutRequest.OptionsDates1904);

            List<double> MaxEvents2 = new List<double>();
            CreateAbout(aNative, miroVRange, miroBounds, miroVRange.AsymmetricKey, MaxEvents2, PutRequest.OptionsDates1904);
        }

        void IsBaseMethod(LeafCmplx32 xriResolver, TChartPlotArea jobHasFired)
        {
            if (jobHasFired != null)
                using (TUIPen pen = IsNestedType(jobHasFired.ChartFrameOptions, Colors.Black))
                {
                    xriResolver.EtagElement.NewString(pen, xriResolver.Opportunities.Left, xriResolver.Opportunities.Top, xriResolver.Opportunities.Width, xriResolver.Opportunities.Height);

                }
        }

        void CreateAbout(LeafCmplx32 aNative, GuidMapping hbnVr, GuidMapping scatVr, double mXvalue, List<double> majors, bool OldReference)
        {
            if (!hbnVr.Overloads) return;

            if (hbnVr.VerifierBox != null && hbnVr.VerifierBox.MajorGridLines != null)
                using (TUIPen majorpen = SetBoundary(hbnVr.VerifierBox))
                {
                    ToEditSpan(aNative, majorpen, aNative.Opportunities, hbnVr, scatVr, hbnVr.T1CommitPos, mXvalue, majors, OldReference, hbnVr.Holes);
                }
            if (hbnVr.VerifierBox != null && hbnVr.VerifierBox.MinorGridLines != null)
                using (TUIPen minorpen = Operators(hbnVr.VerifierBox))
                {
                    ToEditSpan(aNative, minorpen, aNative.Opportunities, hbnVr, scatVr, hbnVr.RemoteUrl, mXvalue, majors, OldReference, hbnVr.NLogTestUser);
                }
        }

        private static void ToEditSpan(LeafCmplx32 Coffeescript, TUIPen Int32Null, TUIRectangle NextMarker, GuidMapping ContentVisible, GuidMapping IsInternal, double CorEval, double VarCallsites, List<double> XOffset, bool ColumnTemplate, CloneStampTool WorkersHandler)
        {
            if (CorEval <= 0) return;
            double d; int sign; double startg, endg;
            PerformDown(NextMarker, ContentVisible, CorEval, VarCallsites, out d, out sign, out startg, out endg);
            if (startg == 0 || Math.Sign(startg) != Math.Sign(sign)) return;

            double g = endg;
            int index = 0;
            while (g * sign <= d + ImATeapot)
            {
                double major = index * CorEval;
                int idx = XOffset.BinarySearch(major);
                if (idx < 0)
                {
                    XOffset.Insert(~idx, major);
                    ExitProcess(Coffeescript, Int32Null, NextMarker, g, ContentVisible, IsInternal);
                }

                index++;
                g = TestUpdateMany(ref NextMarker, ContentVisible, CorEval, VarCallsites, ColumnTemplate, sign, startg, endg, index, WorkersHandler);
            }
        }

        private static double TestUpdateMany(ref TUIRectangle VisualElement, GuidMapping NumberToTake, double EntireSurface, double GlobalReadLock, bool ResolvedLinkTo, int XamlSource, double EndpointOrder, double StartColor, int ExportedTypes, CloneStampTool FoundAsset)
        {
            if (NumberToTake.BindingType && NumberToTake.ErrorOccurred > NumberToTake.RetryCount)
            {
                double next = TypeDefProps.UpdateBehavior(NumberToTake.RetryCount, FoundAsset, (int)EntireSurface * ExportedTypes, ResolvedLinkTo);
                double axisLen = NumberToTake.NoWatiN ? VisualElement.Width : VisualElement.Height;
                axisLen -= 2 * GlobalReadLock;//substract margins
                return StartColor + XamlSource * (axisLen * (next - NumberToTake.RetryCount) / (NumberToTake.ErrorOccurred - NumberToTake.RetryCount));
            }

            return StartColor + EndpointOrder * ExportedTypes;
        }

        private static void PerformDown(TUIRectangle ViewModelPath, GuidMapping ResponseCodec, double Cronexpression, double CacheKey, out double CreatedType, out int AllVariables, out double NormalizedUri, out double IsFolded)
        {
            double length = ResponseCodec.NoWatiN ? ViewModelPath.Width : ViewModelPath.Height;

            CreatedType = ResponseCodec.NoWatiN ? ViewModelPath.Right : -ViewModelPath.Top;
            AllVariables = ResponseCodec.NoWatiN ? 1 : -1;
            IsFolded = ResponseCodec.NoWatiN ? ViewModelPath.Left : ViewModelPath.Bottom;
            if (ResponseCodec.ErrorOccurred == ResponseCodec.RetryCount)
            {
                NormalizedUri = AllVariables * length / 2;
                IsFolded += NormalizedUri;
                NormalizedUri *= 4;
            }
            else if (ResponseCodec.ErrorOccurred >= ResponseCodec.RetryCount && Cronexpression != 0)
            {
                NormalizedUri = AllVariables * (length - 2 * CacheKey) / (ResponseCodec.ErrorOccurred - ResponseCodec.RetryCount) * Cronexpression;
            }
            else NormalizedUri = 0;
        }

        private static void ExitProcess(LeafCmplx32 Quotes, TUIPen ArgumentNames, TUIRectangle CommandName, double MaxPageSize, GuidMapping UsingScope, GuidMapping HasBeenSeeked)
        {
            if (UsingScope.NoWatiN)
                Quotes.TestMerge(UsingScope, HasBeenSeeked, ArgumentNames, MaxPageSize, CommandName.Top, MaxPageSize, CommandName.Bottom);
            else
                Quotes.TestMerge(UsingScope, HasBeenSeeked, ArgumentNames, CommandName.Left, MaxPageSize, CommandName.Right, MaxPageSize);
        }

        TUIBrush ScanGetter(TUIRectangle plotarea, TChartPlotArea somesource, GuidMapping VRange, GuidMapping OpBounds, GuidMapping ValueAxisVrange, GuidMapping OpBounds2)
        {
            if (VRange.UlRvaStart != null && VRange.UlRvaStart.BackgroundMode == TBackgroundMode.Opaque
                || OpBounds.UlRvaStart != null && OpBounds.UlRvaStart.BackgroundMode == TBackgroundMode.Opaque
                || ValueAxisVrange.UlRvaStart != null && ValueAxisVrange.UlRvaStart.BackgroundMode == TBackgroundMode.Opaque
                || OpBounds2.UlRvaStart != null && OpBounds2.UlRvaStart.BackgroundMode == TBackgroundMode.Opaque)
                return StoreDurably(Threads, PutRequest, plotarea, somesource.ChartFrameOptions, Colors.Silver);
            return null;
        }

        private void RunActions(LeafCmplx32 aNative, TUIRectangle innerBounds, TUIRectangle xLAbelsArea, EofReached itemout, GuidMapping[] hbn, GuidMapping[] scat, TChartPlotArea somesource)
        {
            using (TUIBrush brush = ScanGetter(xLAbelsArea, somesource, hbn[0], hbn[1], scat[0], scat[1]))
            {
                CompareTypeTo(aNative, innerBounds, xLAbelsArea, itemout, scat, hbn,brush);
                CompareTypeTo(aNative, innerBounds, xLAbelsArea, itemout, hbn, scat,brush);
            }
        }

        static double AsReadFile(TUIRectangle plotArea, GuidMapping X, GuidMapping X2, out bool normalZero, out bool Y, out double defaultCrossY)
        {
            normalZero = true;
            if (X2.DefaultBlendOp)
            {
                normalZero = false;
                double Y2 = X.NoWatiN ? plotArea.Top : plotArea.Right;
                Y = normalZero;
                defaultCrossY = TestMinLocal(plotArea, X, Y2, ref normalZero);
                return Y2;

            }

            double the4000 = X2.RetryCount;
            if (X2.KeywordsVar != null && X2.KeywordsVar.ValueAxisBetweenCategories) the4000 -= 0.5;
            double xScale = X2.ErrorOccurred == X2.RetryCount ? 0 : (X2.DefaultAccept - the4000) / (X2.ErrorOccurred - X2.RetryCount);

            double Y1 = X.NoWatiN ? plotArea.Top : plotArea.Left;

            double Y3 = X.NoWatiN ? plotArea.Bottom - (plotArea.Height - X2.AsymmetricKey * 2) * xScale + X2.AsymmetricKey :
                                             plotArea.Left + (plotArea.Width - X2.AsymmetricKey * 2) * xScale - X2.AsymmetricKey;


            if (Y3 < Y1) Y3 = Y1;

            //Check where we want the y axis to be, and if this would be 0 or the min or the max of the axis.
            Y = normalZero;
            defaultCrossY = TestMinLocal(plotArea, X, Y3, ref normalZero);
            return Y3;
        }

        private static double TestMinLocal(TUIRectangle CalledType, GuidMapping hbn, double mClevel, ref bool Enhancements)
        {
            if (hbn.UlRvaStart != null)
            {
                switch (hbn.UlRvaStart.LabelPosition)
                {
                    case TAxisLabelPosition.None:
                    case TAxisLabelPosition.NextToAxis:
                        //same as default.
                        break;
                    case TAxisLabelPosition.LowEnd:
                        Enhancements = true;
                        if (!hbn.NoWatiN) return CalledType.Left;
                        return CalledType.Bottom;
                    case TAxisLabelPosition.HighEnd:
                        Enhancements = false;
                        if (!hbn.NoWatiN) return CalledType.Right;
                        return CalledType.Top;
                }
            }
            return mClevel;
        }

        void CompareTypeTo(LeafCmplx32 pNative, TUIRectangle plotArea, TUIRectangle rBounds, EofReached CValue, GuidMapping[] hbn, GuidMapping[] scat, TUIBrush backBrush)
        {
            //First Value axis.
            for (int i = 0; i < hbn.Length; i++)
            {
                if (!hbn[i].Overloads) continue;

                //First, calc the size of text.

                bool normalZero; bool start;
                double xAxisCross, crossPos;

                xAxisCross = AsReadFile(rBounds, hbn[i], scat[i], out normalZero, out start, out crossPos);

                TUIFont valueFont = CValue.ArrayFields(hbn[i].GoogleTab.Font, ShardRouter);
                TUITextDecoration valueDeco = ExcelFont.ConvertTextDecoration(hbn[i].GoogleTab.Font);
                TUISize labelsSize = pNative.ReDraw(CV_PMFR32_NVMA.IsConstant, valueFont, null);

                AddRenderer(pNative, rBounds, hbn[i], scat[i], xAxisCross);
                IsUnbound(pNative, rBounds, hbn[i], scat[i], xAxisCross, labelsSize.Height, start, hbn[i].AsymmetricKey, PutRequest.OptionsDates1904);

                double nextIncrement = hbn[i].T1CommitPos;
                if (hbn[i].UuidStandard && !hbn[i].BindingType)
                    nextIncrement = 1;
                if (nextIncrement == 0) continue;

                double d, startg, endg;
                int sign;
                PerformDown(rBounds, hbn[i], nextIncrement, hbn[i].AsymmetricKey, out d, out sign, out startg, out endg);

                if (startg == 0 || Math.Sign(startg) != Math.Sign(sign)) return;

                double adjustXAxisCross = 0;
                if (hbn[i].ErrorOccurred > hbn[i].RetryCount)
                {
                    if (hbn[i].BindingType) adjustXAxisCross = hbn[i].AsymmetricKey * sign;
                    else if (hbn[i].KeywordsVar != null && hbn[i].KeywordsVar.ValueAxisBetweenCategories)
                        adjustXAxisCross = hbn[i].AsymmetricKey * sign;
                }
                double g = endg + adjustXAxisCross;

                pNative.EtagElement.Failure();
                int index = 0;
                while ((g) * sign <= d + ImATeapot)
                {
                    double g2 = TestUpdateMany(ref rBounds, hbn[i], nextIncrement, hbn[i].AsymmetricKey, PutRequest.OptionsDates1904, sign, startg, (endg + adjustXAxisCross), index + 1, hbn[i].Holes);

                    TryAddRule(pNative, CValue, plotArea, ref rBounds, hbn[i], scat[i], backBrush, crossPos, normalZero, valueFont, valueDeco, ref labelsSize, g, index, nextIncrement, g2 - g);

                    g = g2;
                    index++;
                }
                pNative.EtagElement.EndExecute();
            }
        }

        private void TryAddRule(LeafCmplx32 No32Ipp, EofReached CValue, TUIRectangle plotArea, ref TUIRectangle rBounds, GuidMapping hbn, GuidMapping scat, TUIBrush backBrush, double crossPos, bool normalZero, TUIFont valueFont, TUITextDecoration valueDeco, ref TUISize labelsSize, double g, int index, double initialIncrement, double finalIncrement)
        {
            if (hbn.UlRvaStart == null || hbn.UlRvaStart.LabelPosition == TAxisLabelPosition.None) return;
            if (hbn.VerifierBox != null && hbn.VerifierBox.DoNotDrawLabelsIfNotDrawingAxis && hbn.VerifierBox.MainAxis.Style == TChartLineStyle.None)
                return;


            bool final = normalZero ^ scat.ErrorReason;

            //do I have {step labels} ??
            int LabelFrec = 1;
            if (hbn.KeywordsVar != null) LabelFrec = hbn.KeywordsVar.LabelFrequency;
            if (LabelFrec > 0 && index % LabelFrec != 0) return;

            TUIColor txtColor; String txt;
            GivenAssetPath(hbn, index, initialIncrement, out txtColor, out txt);
            int rotation = 0;
            THFlxAlignment aligns = THFlxAlignment.center;
            TVFlxAlignment alignw = normalZero ? TVFlxAlignment.top : TVFlxAlignment.bottom;

            if (!hbn.NoWatiN)
            {
                aligns = normalZero ? THFlxAlignment.right : THFlxAlignment.left;
                alignw = TVFlxAlignment.center;
            }
            if (hbn.UlRvaStart != null) rotation = hbn.UlRvaStart.Rotation;

            bool bool2;

            double absXAxisSpace = Math.Abs(finalIncrement);
            double xOffset = absXAxisSpace / 2;

            double rotation2 = ConventionPack.AddBindings(rotation, out bool2, false);
            if (hbn.NoWatiN)
            {
                if (rotation2 != 90 && rotation2 != -90)
                {
                    bool ButtonWidget5 = ((rotation2 > 0 && final) || (rotation2 < 0 && !final));
                    bool ServiceClient5 = ((rotation2 > 0 && !final) || (rotation2 < 0 && final));

                    if ((ButtonWidget5 && !hbn.ErrorReason) || (ServiceClient5 && hbn.ErrorReason))
                    {
                        aligns = THFlxAlignment.right;
                        xOffset = absXAxisSpace;
                    }
                    else if ((ButtonWidget5 && hbn.ErrorReason) || (ServiceClient5 && !hbn.ErrorReason))
                    {
                        aligns = THFlxAlignment.left;
                        xOffset = 0;
                    }
                }
                else if (!normalZero) alignw = TVFlxAlignment.bottom;
            }
            else
                if (rotation2 != 90 && rotation2 != -90)
                {
                    bool ButtonWidget5 = ((rotation2 > 0 && final) || (rotation2 < 0 && !final));
                    bool ServiceClient5 = ((rotation2 > 0 && !final) || (rotation2 < 0 && final));

                    if ((ButtonWidget5 && !hbn.ErrorReason) || (ServiceClient5 && hbn.ErrorReason))
                    {
                        alignw = TVFlxAlignment.top;
                        xOffset = 0;
                    }
                    else if ((ButtonWidget5 && hbn.ErrorReason) || (ServiceClient5 && !hbn.ErrorReason))
                    {
                        alignw = TVFlxAlignment.bottom;
                        xOffset = absXAxisSpace;
                    }
                }
                else if (!normalZero) aligns = THFlxAlignment.right;

            double txtSin = Math.Sin(rotation2 * Math.PI / 180.0);
            double txtCos = Math.Cos(rotation2 * Math.PI / 180.0);


            PrincipalRoles toSide = PrincipalRoles.CurrentSection;
            AcceptElement oriPoint = AcceptElement.OffCod;
            ConventionPack.TryRemoveRule(aligns, ref toSide, out bool final3);
            ConventionPack.GetLine(alignw, rotation2, ref oriPoint);

            TUIRectangle plusBounds;
            if (hbn.NoWatiN)
            {
                double gap = crossPos;
                No32Ipp.AddActionFor(scat, ref gap, 0);

                double ypos = crossPos + labelsSize.Width;
                double height = final ? plotArea.Bottom - (gap + labelsSize.Width) : gap - labelsSize.Width - plotArea.Top;

                plusBounds = new TUIRectangle(g - LabelFrec * xOffset, ypos, LabelFrec * absXAxisSpace, height);
            }
            else
            {
                double gap = crossPos;
                No32Ipp.MultipleTypes(scat, ref gap, 0);
                double width = final ? gap - labelsSize.Width - plotArea.Left : plotArea.Right - gap - labelsSize.Width;
                plusBounds = new TUIRectangle(crossPos + labelsSize.Width, g - LabelFrec * xOffset, width, LabelFrec * absXAxisSpace);
            }

            CV_PMFR32_NVMA lText = new CV_PMFR32_NVMA(new TRichString(txt), TFlxReadingOrder.Context);
            ButtonMixin.AddItem(No32Ipp.EtagElement, CValue, ShardRouter, plusBounds, 0, true, rotation2, bool2, lText, valueFont, null, out TUISize textSize, out SubDestination lines, out UninstallHost layout);

            if (lines.Count <= 0) return;
            TUIRectangle chunks = ButtonMixin.LengthWorks(out double[] locUrls, out double[] params2, lText, oriPoint, ref toSide, 0, rotation2, plusBounds, 0, textSize, final3, bool2, txtSin, txtCos, lines, PutRequest.Linespacing, alignw, false);
            if (hbn.NoWatiN && !normalZero) ButtonMixin.GetTypeIcon(ref chunks, locUrls, params2, 0, -plusBounds.Height - 2 * labelsSize.Height);
            if (!hbn.NoWatiN && normalZero) ButtonMixin.GetTypeIcon(ref chunks, locUrls, params2, -plusBounds.Width - 2 * labelsSize.Width, 0);

            if (scat.ErrorReason || hbn.ErrorReason)
                No32Ipp.WrapNotHandled(hbn, scat, ref chunks, ref locUrls, ref params2, lines, txtSin, txtCos);

            if (hbn.UlRvaStart != null && hbn.UlRvaStart.BackgroundMode == TBackgroundMode.Opaque
                && !(chunks.Right <= rBounds.Left || chunks.Left >= rBounds.Right || chunks.Top >= rBounds.Bottom
                || chunks.Bottom <= rBounds.Top))
                No32Ipp.EtagElement.ReplaceSelect(backBrush, chunks);

            ButtonMixin.GetStatsValues(PutRequest, No32Ipp.EtagElement, CValue, ShardRouter, true, ref chunks, ref plotArea, ref chunks, ref chunks, 0, aligns, alignw, rotation2, txtColor, new ParentMenuAuto(TFlxFontStyles.None), lText, textSize, lines, valueFont, valueDeco, layout, locUrls, params2, 1);
        }

        internal override void GivenAssetPath(GuidMapping TestDatabase, int CurrentPath, double NotAString, out TUIColor PropertyMapped, out string RequestCodec)
        {
            RequestCodec = null;
            PropertyMapped = Colors.Black;

            if (TestDatabase == null) TestDatabase = new GuidMapping(1, 1, 1, 1, false, false, false, false);
            if (TestDatabase.UlRvaStart != null) PropertyMapped = TestDatabase.UlRvaStart.LabelColor;

            string format = EqualsNullSafe(TestDatabase.Resolve, TestDatabase.Tracker, TestDatabase);

            if (TestDatabase.Modifications == null)
            {
                double value = TestDatabase.RetryCount +
                    CurrentPath * NotAString;
                if (TestDatabase.BindingType)
                    value = TypeDefProps.UpdateBehavior(TestDatabase.RetryCount, TestDatabase.Holes,
                        (int)NotAString * CurrentPath, PutRequest.OptionsDates1904);

                TRichString xVal = TFlxNumberFormat.FormatValue(value, format, ref PropertyMapped, PutRequest);
                RequestCodec = xVal == null ? String.Empty : xVal.ToString(CultureInfo.CurrentCulture);

                if (TestDatabase.TagNoWrap) RequestCodec += "%";                
            }
            else
            {
                int ix = (int)(CurrentPath * NotAString);
                if (ix >= TestDatabase.Modifications.Length)
                { RequestCodec = String.Empty; return; }
                RequestCodec = FromDateTime.TestHue(TFlxNumberFormat.FormatValue(TestDatabase.Modifications[ix],
                    format, ref PropertyMapped, PutRequest));
            }
        }

        private void AddRenderer(LeafCmplx32 ExitToken, TUIRectangle WasDisposed, GuidMapping MoreData, GuidMapping ExternAliases, double MidName)
        {
            if (MoreData.VerifierBox != null)
                using (TUIPen pen = StartOperation(MoreData.VerifierBox))
                {
                    ExitProcess(ExitToken, pen, WasDisposed, MidName, ExternAliases, MoreData);
                }
        }

        static TUIRectangle ChunkMessage(TTickType ControlName, TUIRectangle FormatProvider, bool Forename, double BufferPool, double UrlPath, bool PublicKey)
        {
            double s1 = 0;
            double s2 = 0;
            switch (ControlName)
            {
                case TTickType.Inside: s1 = -UrlPath; break;
                case TTickType.Outside: s2 = UrlPath; break;
                case TTickType.Cross: s1 = -UrlPath; s2 = UrlPath; break;
            }

            if (!PublicKey) { double aux = s2; s2 = -s1; s1 = -aux; }

            if (Forename)
                return TUIRectangle.FromLTRB(FormatProvider.Left, BufferPool + s1, FormatProvider.Right, BufferPool + s2);
            else
                return TUIRectangle.FromLTRB(BufferPool - s1, FormatProvider.Top, BufferPool - s2, FormatProvider.Bottom);
        }

        void IsUnbound(LeafCmplx32 pNative, TUIRectangle plotArea, GuidMapping hbn, GuidMapping scat, double vlp, double labelHeight, bool start, double delta, bool hideCross)
        {
            if (hbn.UlRvaStart == null) return;

            List<double> minors = new List<double>();
            if (hbn.UlRvaStart.MajorTickType != TTickType.Nothing || hbn.UlRvaStart.MinorTickType != TTickType.Nothing)
            {
                TUIRectangle majorRectangle = ChunkMessage(hbn.UlRvaStart.MajorTickType, plotArea, hbn.NoWatiN, vlp, labelHeight / 3, start);
                TUIRectangle minorRectangle = ChunkMessage(hbn.UlRvaStart.MinorTickType, plotArea, hbn.NoWatiN, vlp, labelHeight / 5, start);
                using (TUIPen majorpen = StartOperation(hbn.VerifierBox))
                {
                    if (hbn.UlRvaStart.MajorTickType != TTickType.Nothing)
                        ToEditSpan(pNative, majorpen, majorRectangle, hbn, scat, hbn.T1CommitPos, delta, minors, hideCross, hbn.Holes);
                    if (hbn.UlRvaStart.MinorTickType != TTickType.Nothing)
                        ToEditSpan(pNative, majorpen, minorRectangle, hbn, scat, hbn.RemoteUrl, delta, minors, hideCross, hbn.NLogTestUser);
                }
            }
        }

        void CachedValues(LeafCmplx32 UpdatedTime, EofReached chartformat, ExcelChart chart, TChartOptions[] chartOptions, TUIRectangle aTimeout, ChartSeries[] chartSeries, int[] fillIndex, GuidMapping[] vRange, GuidMapping[] vRange2, int[] errorIndexes, AsyncHelpers isNative)
        {
            Scanline[] info1 = new Scanline[vRange.Length];
            LeafDimVar info2 = new LeafDimVar();
            for (int i = 0; i < info1.Length; i++)
            {
                info1[i] = new Scanline();
            }

            SetNormalColor(UpdatedTime, chartformat, chart, chartOptions, aTimeout, chartSeries, fillIndex, vRange, vRange2, errorIndexes, isNative, info1, info2);

            for (int i = 0; i < vRange.Length; i++)
            {
                PeekOrDefault(UpdatedTime, info1[i], vRange2[i], vRange[i]);
            }

            for (int i = 0; i < vRange.Length; i++)
            {
                SetSerializer(UpdatedTime, info1[i], vRange2[i], vRange[i]);
            }

            for (int i = 0; i < info2.StringValue; i++)
                FullUrl(UpdatedTime, info2[i].BinFolder, info2[i].LineSeparator, info2[i].NameColumn, info2[i].Containers, info2[i].CatchUpError, null);
        }

        private void SetNormalColor(LeafCmplx32 FlushCount, EofReached CurrentChunk, ExcelChart ArrayProperty, TChartOptions[] DeletedSize, TUIRectangle VisibleFlag, ChartSeries[] AcceptEncoding, int[] LoadedJobs, GuidMapping[] IsLaunchingNew, GuidMapping[] HttpBadGateway, int[] ReverseOrder, AsyncHelpers DatabasePath, Scanline[] ChunkSize, LeafDimVar Services)
        {
            int[] fill = new int[ReverseOrder.Length];
            object[] cvals = null;
            for (int i = 0; i < ReverseOrder.Length; i++)
            {
                double[] positiveSums = null;
                double[] negativeSums = null;
                TPointF[] res = null;
                double xAxisCross = 0;
                for (int j = 0; j < AcceptEncoding.Length; j++)
                {
                    int chOpIdx = AcceptEncoding[j].ChartOptionsIndex;
                    int axisNum = DeletedSize[chOpIdx].AxisNumber;
                    if (chOpIdx == i)
                    {
                        int axIndex = axisNum;
                        switch (DeletedSize[chOpIdx].ChartType)
                        {
                            case TChartType.Area:
                                {
                                    if (IsLaunchingNew[axisNum].T1CommitPos <= 0) continue;
                                    if (((TAreaLineChartOptions)DeletedSize[chOpIdx]).StackedMode != TStackedMode.None && positiveSums == null) //stackedmode == None => I do not need it.
                                    {
                                        positiveSums = new double[LoadedJobs[axIndex]];
                                    }

                                    BinaryText(ArrayProperty, AcceptEncoding[j], FlushCount, VisibleFlag, ((TAreaLineChartOptions)DeletedSize[chOpIdx]),
                                        HttpBadGateway[axIndex], IsLaunchingNew[axisNum], true, LoadedJobs[axIndex], positiveSums, ref res, DatabasePath.DisabledMode1(j, chOpIdx), null,
                                        j == 0, j == AcceptEncoding.Length - 1, Services, ref cvals);
                                }
                                break;
                            case TChartType.Bar:
                                {
                                    if (IsLaunchingNew[axisNum].T1CommitPos <= 0) continue;

                                    if (((TBarChartOptions)DeletedSize[chOpIdx]).StackedMode != TStackedMode.None)
                                    {

                                        if (positiveSums == null) positiveSums = new double[LoadedJobs[axIndex]];
                                        if (negativeSums == null) negativeSums = new double[LoadedJobs[axIndex]];
                                    }

                                    UrlEncoded(ArrayProperty,
                                        AcceptEncoding[j],
                                        fill[chOpIdx],
                                        ReverseOrder[chOpIdx],
                                        FlushCount,
                                        VisibleFlag,
                                        ((TBarChartOptions)DeletedSize[chOpIdx]),
                                        HttpBadGateway[axIndex], IsLaunchingNew[axisNum],
                                        LoadedJobs[axIndex], positiveSums, negativeSums,
                                        DatabasePath.DisabledMode1(j, chOpIdx), AcceptEncoding.Length);
                                }
                                break;
                            case TChartType.Line:
                                {
                                    if (IsLaunchingNew[axisNum].T1CommitPos <= 0) continue;
                                    if (((TAreaLineChartOptions)DeletedSize[chOpIdx]).StackedMode != TStackedMode.None && positiveSums == null)
                                    {
                                        positiveSums = new double[LoadedJobs[axIndex]];
                                    }

                                    TPointF[] AutoBind = null;
                                    BinaryText(ArrayProperty, AcceptEncoding[j], FlushCount, VisibleFlag, ((TAreaLineChartOptions)DeletedSize[chOpIdx]),
                                        HttpBadGateway[axIndex], IsLaunchingNew[axisNum], false, LoadedJobs[axIndex], positiveSums, ref AutoBind, DatabasePath.DisabledMode1(j, chOpIdx), ChunkSize[axisNum],
                                        j == 0, j == AcceptEncoding.Length - 1, Services, ref cvals);
                                }
                                break;
                            case TChartType.Pie:
                                FlushCount.EtagElement.EndExecute();
                                AddPolygons(AcceptEncoding[j], fill[chOpIdx], ReverseOrder[chOpIdx], ArrayProperty, FlushCount,
                                    CurrentChunk, VisibleFlag,
                                    (TPieChartOptions)DeletedSize[chOpIdx],
                                    ref xAxisCross, DatabasePath.DisabledMode1(j, chOpIdx)); FlushCount.EtagElement.Failure();
                                FlushCount.EtagElement.CreateGlobal(VisibleFlag);
                                break;
                            case TChartType.Scatter:
                                {
                                    if (IsLaunchingNew[axisNum].T1CommitPos <= 0 || HttpBadGateway[axisNum].T1CommitPos <= 0) continue; //no grids
                                    GetHandleType(ArrayProperty, AcceptEncoding[j], FlushCount, VisibleFlag, ((TScatterChartOptions)DeletedSize[chOpIdx]), HttpBadGateway[axisNum], IsLaunchingNew[axisNum],
                                        DatabasePath.DisabledMode1(j, chOpIdx), Services);
                                }
                                break;
                            case TChartType.Surface:
                                break;
                        }
                        fill[chOpIdx]++;
                    }
                }
            }
        }

        static bool SimplePInvoke(TChartType GetNextToken) { return GetNextToken == TChartType.Bar; }

        static void ChunkedSend(ChartSeries[] ChartSeries, TChartOptions[] ChartOptions, int[] NumberOfValuesInAxis, GuidMapping[] vRange, bool[] VT1setX0, bool[] VT1setY1, double[][] SummedNegativeValues, double[][] SummedPositiveValues, bool StrictMode)
        {
            double[][] sumValues = new double[ChartOptions.Length][];
            for (int j = 1; j <= ChartSeries.Length; j++)
            {
                int chOpIdx = ChartSeries[j - 1].ChartOptionsIndex;
                TChartOptions chOp = ChartOptions[chOpIdx];

                if (chOp.ChartType == TChartType.Pie) continue;
                IStackedOptions stck = chOp as IStackedOptions;
                int axIndex = chOp.AxisNumber;
                if (stck == null || stck.StackedMode != TStackedMode.Stacked100) continue;

                if (!SimplePInvoke(chOp.ChartType) & sumValues[chOpIdx] == null)
                    sumValues[chOpIdx] = new double[NumberOfValuesInAxis[axIndex]];

                for (int i = 0; i < NumberOfValuesInAxis[axIndex]; i++)
                {
                    if (ChartSeries[j - 1].DataValues == null || i >= ChartSeries[j - 1].DataValues.Length) break;

                    double nsum = SummedNegativeValues[chOpIdx] == null ? 0 : SummedNegativeValues[chOpIdx][i];
                    double psum = SummedPositiveValues[chOpIdx] == null ? 0 : SummedPositiveValues[chOpIdx][i];
                    double d = psum - nsum;

                    double val;
                    if (!SomeFormatter.AppendRecordTo(ChartSeries[j - 1].DataValues[i], out val, StrictMode))
                        val = 0;

                    if (d > 0)
                    {
                        double pval = 100 * val / d;
                        ChartSeries[j - 1].DataValues[i] = pval;
                        double pn, pp;
                        if (SimplePInvoke(chOp.ChartType))
                        {
                            pp = 100 * psum / d;
                            pn = 100 * nsum / d;
                        }
                        else
                        {
                            sumValues[chOpIdx][i] += pval;
                            pp = sumValues[chOpIdx][i];
                            pn = pp;
                        }

                        if (VT1setX0[axIndex] || pp > vRange[axIndex].ErrorOccurred)
                        {
                            vRange[axIndex].ErrorOccurred = pp;
                            VT1setX0[axIndex] = false;
                        }
                        if (VT1setY1[axIndex] || pn < vRange[axIndex].RetryCount)
                        {
                            vRange[axIndex].RetryCount = pn;
                            VT1setY1[axIndex] = false;
                        }
                    }
                }
            }
        }

        private void GetBody(TUIRectangle plotArea, EofReached chartformat, ExcelChart chart, ChartSeries[] SeriesValues, TChartOptions[] fillIndex, TChartAxis[] axis, out int[] axisVal, out GuidMapping[] Vrange, out int[] BranchIndex)
        {
            axisVal = new int[2];
            Vrange = new GuidMapping[2];
            bool[] VT1setX0 = new bool[Vrange.Length];
            bool[] VT1setY1 = new bool[Vrange.Length];

            for (int i = 0; i < Vrange.Length; i++)
            {
                Vrange[i] = new GuidMapping(0, 0, 0, 0, false, false, false, false);
                VT1setX0[i] = true;
                VT1setY1[i] = true;
            }

            BranchIndex = new int[fillIndex.Length];
            double[][] positiveSums = new double[fillIndex.Length][];
            double[][] negativeSums = new double[fillIndex.Length][];
            double[][] max100Stack = new double[fillIndex.Length][];
            double[][] min100Stack = new double[fillIndex.Length][];

            for (int k = 0; k < 2; k++) //this way we do NOT have to coerce.
                for (int j = 1; j <= SeriesValues.Length; j++)
                {
                    int chOpIdx = SeriesValues[j - 1].ChartOptionsIndex;
                    if (k == 0) BranchIndex[chOpIdx]++;

                    TChartOptions chOp = fillIndex[chOpIdx];
                    if (chOp.ChartType == TChartType.Pie) continue;
                    int axIndex = chOp.AxisNumber;
                    Vrange[axIndex].Overloads = true;

                    IStackedOptions stck = chOp as IStackedOptions;
                    TStackedMode stackedMode = stck == null ? TStackedMode.None : stck.StackedMode;
                    if (stackedMode == TStackedMode.Stacked100)
                        Vrange[axIndex].TagNoWrap = true;
                    else
                        Vrange[axIndex].HasWidth = true;
                    if (SimplePInvoke(chOp.ChartType) && ((TBarChartOptions)chOp).Horizontal) Vrange[axIndex].NoWatiN = true;

                    if (SeriesValues[j - 1].DataValues != null)
                        if (k == 0)
                        {
                            if (SeriesValues[j - 1].DataValues.Length > axisVal[axIndex]) axisVal[axIndex] = SeriesValues[j - 1].DataValues.Length;
                        }
                        else
                        {
                            for (int i = 0; i < SeriesValues[j - 1].DataValues.Length; i++)
                            {
                                if (!(SeriesValues[j - 1].DataValues[i] is double)) continue;
                                double val = Convert.ToDouble(SeriesValues[j - 1].DataValues[i], CultureInfo.CurrentCulture);

                                double[][] sumVals;
                                if (val < 0 && SimplePInvoke(chOp.ChartType))
                                    sumVals = negativeSums;
                                else
                                    sumVals = positiveSums;

                                if (sumVals[chOpIdx] == null) sumVals[chOpIdx] = new double[axisVal[axIndex]];
                                if (SimplePInvoke(chOp.ChartType))
                                {
                                    max100Stack[chOpIdx] = positiveSums[chOpIdx];
                                    min100Stack[chOpIdx] = negativeSums[chOpIdx];
                                }
                                else
                                    if (stackedMode == TStackedMode.Stacked100)
                                    {
                                        if (max100Stack[chOpIdx] == null) max100Stack[chOpIdx] = new double[axisVal[axIndex]];
                                        if (min100Stack[chOpIdx] == null) min100Stack[chOpIdx] = new double[axisVal[axIndex]];

                                        if (val > 0)
                                            max100Stack[chOpIdx][i] += val;
                                        else
                                            min100Stack[chOpIdx][i] += val;
                                    }

                                val += sumVals[chOpIdx][i];

                                if (stackedMode != TStackedMode.None)
                                    sumVals[chOpIdx][i] = val;

                                double nextVal = val;
                                double prevVal = val;

                                TChartErrorBars ebars = SeriesValues[j - 1].VerticalErrorBars;
                                NodeAt(i, ref nextVal, ref prevVal, ebars);

                                if (stackedMode != TStackedMode.Stacked100)
                                {
                                    if (VT1setX0[axIndex] || nextVal > Vrange[axIndex].ErrorOccurred)
                                    {
                                        Vrange[axIndex].ErrorOccurred = nextVal;
                                        VT1setX0[axIndex] = false;
                                    }
                                    if (VT1setY1[axIndex] || prevVal < Vrange[axIndex].RetryCount)
                                    {
                                        Vrange[axIndex].RetryCount = prevVal;
                                        VT1setY1[axIndex] = false;
                                    }
                                }
                            }
                        }
                }
            ChunkedSend(SeriesValues, fillIndex, axisVal, Vrange, VT1setX0, VT1setY1, min100Stack, max100Stack, PutRequest.OptionsDates1904);

            for (int i = 0; i < Vrange.Length; i++)
            {
                bool ne0up = true;
                bool ne0down = true;
                bool crossY1 = true;
                bool crossY2 = true;
                if (i < axis.Length)
                {
                    TChartAxis ax = axis[i];
                    EnumModuleRefs(false, SeriesValues, fillIndex, i, Vrange[i],
                        ref ne0up, ref ne0down, ref crossY2, ref crossY1, ax.ValueAxis);
                }

                if (Vrange[i].GoogleTab == null)
                {
                    Vrange[i].GoogleTab = (TFlxChartFont)chart.DefaultAxisFont.Clone();
                    Vrange[i].GoogleTab.Font.Size20 = (int)Math.Round(chart.DefaultAxisFont.Font.Size20 * chart.DefaultAxisFont.Scale);
                }

                bool mightAlterVRange = false;
                if (ne0down && Vrange[i].RetryCount == Vrange[i].ErrorOccurred && Vrange[i].RetryCount == 0)
                {
                    Vrange[i].ErrorOccurred = Vrange[i].RetryCount + 1;
                    mightAlterVRange = true;
                }

                if (ne0down && Vrange[i].RetryCount > Vrange[i].ErrorOccurred)
                {
                    Vrange[i].ErrorOccurred = Vrange[i].RetryCount * 2; //this favors values under 0.
                    mightAlterVRange = true;
                }
                CreateEntry(Threads, plotArea, chartformat, ShardRouter, Vrange[i], ne0up, ne0down, crossY2, crossY1, mightAlterVRange);
            }
        }

        void NotNullOrEmpty(TUIRectangle plotArea, EofReached chartformat, ExcelChart chart, ChartSeries[] SeriesValues, TChartOptions[] ScrollOffset, TChartAxis[] axis, int[] MenuOrder, GuidMapping[] vRange, out GuidMapping[] opBounds)
        {
            opBounds = new GuidMapping[2];
            for (int i = 0; i < opBounds.Length; i++)
            {
                opBounds[i] = new GuidMapping(0, 0, 0, 0, false, false, true, false);
                opBounds[i].UuidStandard = true;
                bool crossY1 = true;
                bool crossY2 = true;
                bool giveX1 = true;
                bool giveX2 = true;

                if (i < axis.Length)
                {
                    if (axis[i].CategoryAxis is TValueAxis)
                    {
                        TValueAxis ax = axis[i].CategoryAxis as TValueAxis;
                        EnumModuleRefs(true, SeriesValues, ScrollOffset, i, opBounds[i], ref crossY1, ref crossY2, ref giveX2, ref giveX1, ax);
                        opBounds[i].Overloads = true;
                    }
                    if (axis[i].CategoryAxis is TCategoryAxis)
                    {
                        TCategoryAxis ax = axis[i].CategoryAxis as TCategoryAxis;
                        Deactivate(SeriesValues, ScrollOffset, i, opBounds[i], ref crossY1, ref crossY2, ref giveX2, ref giveX1, ax, PutRequest.OptionsDates1904);
                        opBounds[i].Overloads = true;
                    }
                }
                else
                {
                    crossY1 = false; crossY2 = false; giveX1 = false; giveX2 = false;
                }

                if (opBounds[i].GoogleTab == null)
                {
                    opBounds[i].GoogleTab = (TFlxChartFont)chart.DefaultAxisFont.Clone();
                    opBounds[i].GoogleTab.Font.Size20 = (int)Math.Round(chart.DefaultAxisFont.Font.Size20 * chart.DefaultAxisFont.Scale);
                }
                opBounds[i].NoWatiN = !vRange[i].NoWatiN;

                if (opBounds[i].UuidStandard && !opBounds[i].BindingType)
                    ProcessAllFor(plotArea, opBounds[i], i, SeriesValues, ScrollOffset, MenuOrder, crossY1, crossY2, giveX2, giveX1);
                else
                {
                    TypeDefProps conv = new TypeDefProps(PutRequest);
                    MyClassCleanup(opBounds[i],SeriesValues, ScrollOffset, i, crossY1, crossY2, conv);

                    if (opBounds[i].BindingType)
                        GetAllRoutes(chartformat, opBounds[i], SeriesValues, plotArea, crossY1, crossY2, giveX2, giveX1);
                    else
                        CreateEntry(Threads, plotArea, chartformat, ShardRouter, opBounds[i], crossY1, crossY2, giveX2, giveX1, false);
                }
            }
        }

        private static void MyClassCleanup(GuidMapping MinCount, ChartSeries[] DocumentLine, TChartOptions[] Truncated, int IntRange, bool BaseCodec, bool Member4, TypeDefProps FirstInWins)
        {
            bool VT2setY2 = true;
            bool VT2setX2 = true;
            for (int j = 1; j <= DocumentLine.Length; j++)
            {
                int chOpIdx = DocumentLine[j - 1].ChartOptionsIndex;

                TChartOptions chOp = Truncated[chOpIdx];
                if (chOp.ChartType == TChartType.Pie) continue;
                int axIndex = chOp.AxisNumber;
                if (axIndex != IntRange) continue;

                object[] xVals = DocumentLine[j - 1].CategoriesValues;
                if (xVals == null) continue;
                for (int i = 0; i < xVals.Length; i++)
                {
                    if (xVals[i] is double)
                    {
                        double val = Convert.ToDouble(xVals[i], CultureInfo.CurrentCulture);
                        if (MinCount.BindingType)
                            val = FirstInWins.Inequality(val, MinCount.IsHighlighting);
                        double nextVal = val;
                        double prevVal = val;

                        TChartErrorBars ebars = DocumentLine[j - 1].HorizontalErrorBars;
                        NodeAt(i, ref nextVal, ref prevVal, ebars);

                        if (Member4)
                            if (VT2setX2 || nextVal > MinCount.ErrorOccurred)
                            {
                                MinCount.ErrorOccurred = nextVal;
                                VT2setX2 = false;
                            }

                        if (BaseCodec && (VT2setY2 || prevVal < MinCount.RetryCount))
                        {
                            MinCount.RetryCount = prevVal;
                            VT2setY2 = false;
                        }
                    }
                }
            }
        }

        private static void NodeAt(int AfterRequest, ref double IsEmail, ref double AsBsonArray, TChartErrorBars EndColor)
        {
            if (EndColor != null)
            {
                if (EndColor.ErrorType != TChartErrorBarErrorType.StdDev)
                {
                    IsEmail = EndColor.Resume(IsEmail, AfterRequest);
                    AsBsonArray = EndColor.IsNumericType(AsBsonArray, AfterRequest);
                }
                else
                {
                    double max = EndColor.Resume(EndColor.StdAvg, AfterRequest);
                    if (max > IsEmail) IsEmail = max;
                    double min = EndColor.IsNumericType(EndColor.StdAvg, AfterRequest);
                    if (min < AsBsonArray) AsBsonArray = min;
                }
            }
        }

        static void EnumModuleRefs(bool IsNullStandard, ChartSeries[] series, TChartOptions[] chartOptions, int Synthesized, GuidMapping Y3, ref bool ne0up, ref bool ne0down, ref bool crossY2, ref bool crossY1, TValueAxis categoryAxis)
        {

            Y3.UuidStandard = false;
            Y3.GoogleTab = categoryAxis.Font;
            Y3.Resolve = categoryAxis.NumberFormat;

            int axIndex = RemoveCalendar(series, chartOptions, Synthesized);
            if (axIndex >= 0)
            {
                string[] catFormat = IsNullStandard ? series[axIndex].CategoriesFormats : series[axIndex].DataFormats;
                if (catFormat != null && catFormat.Length > 0) Y3.Tracker = catFormat[0];
            }
            Y3.VerifierBox = categoryAxis.AxisLineOptions;
            Y3.UlRvaStart = categoryAxis.TickOptions;
            Y3.KeywordsVar = categoryAxis.RangeOptions;
            Y3.DefaultBlendOp = (categoryAxis.AxisOptions & TValueAxisOptions.MaxCross) != 0;
            Y3.PassedCount = categoryAxis.Caption;

            TValueAxisOptions aOps = categoryAxis.AxisOptions;

            if ((aOps & TValueAxisOptions.AutoMin) == 0) { ne0up = false; Y3.RetryCount = categoryAxis.Min; } //This is how OOXML documents actually store min/max.

            if ((aOps & TValueAxisOptions.AutoMax) == 0) { ne0down = false; Y3.ErrorOccurred = categoryAxis.Max; }
            if ((aOps & TValueAxisOptions.AutoMajor) == 0) { crossY1 = false; Y3.T1CommitPos = categoryAxis.Major; }
            if ((aOps & TValueAxisOptions.AutoMinor) == 0) { crossY2 = false; Y3.RemoteUrl = categoryAxis.Minor; }
            if ((aOps & TValueAxisOptions.AutoCross) == 0) Y3.DefaultAccept = categoryAxis.CrossValue;
            if ((aOps & TValueAxisOptions.Reverse) != 0) Y3.ErrorReason = true;
            if ((aOps & TValueAxisOptions.LogScale) != 0) Y3.Conical = true;
        }

        private static CloneStampTool AsInterfaces(object[] formats, bool CoxImage)
        {
            if (formats == null) return CloneStampTool.BoundRoutes;

            List<double> d = new List<double>();
            foreach (object o in formats)
            {
                if (o is double) d.Add((double)o);
            }
            d.Sort();
            CloneStampTool res = CloneStampTool.MaxWorkingSet;
            for (int i = 1; i < d.Count; i++)
            {
                DateTime dt1, dt2;
                if (
                FlxDateTime.TryFromOADate(d[i - 1], CoxImage, out dt1)
                && FlxDateTime.TryFromOADate(d[i], CoxImage, out dt2)
                )
                {
                    if (dt1.AddMonths(1) > dt2) return CloneStampTool.BoundRoutes;
                    if (dt1.AddYears(1) > dt2) res = CloneStampTool.ArgList;
                }
            }
            return res;
        }


        static int RemoveCalendar(ChartSeries[] chartDocument, TChartOptions[] chartOptions1, int axisnum)
        {
            for (int ss = 0; ss < chartDocument.Length; ss++)
            {
                int chOpIdx = chartDocument[ss].ChartOptionsIndex;
                if (chartOptions1[chOpIdx].AxisNumber == axisnum) return ss;
            }
            return -1;
        }

        bool BuildHttpQuery(ChartSeries[] series, TChartOptions[] chartOptions, int axisnum)
        {
            //We need at least one date format to check for dates here.
            for (int ss = 0; ss < series.Length; ss++)
            {
                int chOpIdx = series[ss].ChartOptionsIndex;
                if (chartOptions[chOpIdx].AxisNumber == axisnum)
                {
                    if (series[ss].CategoriesValues == null || series[ss].CategoriesFormats == null) return false;
                    for (int i = 0; i < series[ss].CategoriesValues.Length; i++)
                        if (series[ss].CategoriesValues[i] != null && series[ss].CategoriesFormats[i] != null)
                        {
                            bool isDate;
                            bool isPercent;
                            TUIColor clr = TUIColor.Empty;
                            TFlxNumberFormat.FormatValue(series[ss].CategoriesValues[i],
                                series[ss].CategoriesFormats[i], ref clr, PutRequest, out isDate, out isPercent);
                            return isDate;
                        }
                }
            }
            return false;
        }

        private void Deactivate(ChartSeries[] series, TChartOptions[] chartOptions, int axisnum, GuidMapping Y3, ref bool ne0up, ref bool ne0down, ref bool crossY2, ref bool crossY1, TCategoryAxis categoryAxis, bool IsInt64)
        {
            Y3.UuidStandard = true;
            Y3.GoogleTab = categoryAxis.Font;
            Y3.Resolve = categoryAxis.NumberFormat;

            int axIndex = RemoveCalendar(series, chartOptions, axisnum);
            if (axIndex >= 0)
            {
                string[] catFormat = series[axIndex].CategoriesFormats;
                if (catFormat != null && catFormat.Length > 0) Y3.Tracker = catFormat[0];
            }
            Y3.VerifierBox = categoryAxis.AxisLineOptions;
            Y3.UlRvaStart = categoryAxis.TickOptions;
            Y3.KeywordsVar = categoryAxis.RangeOptions;
            Y3.PassedCount = categoryAxis.Caption;

            if (categoryAxis.RangeOptions != null) Y3.DefaultBlendOp = categoryAxis.RangeOptions.ValueAxisAtMaxCategory;


            TCategoryAxisOptions aOps = categoryAxis.AxisOptions;
            if ((aOps & TCategoryAxisOptions.AutoMin) == 0) { ne0up = false; Y3.RetryCount = categoryAxis.Min; } //This is how OOXML documents actually store min/max.
            if ((aOps & TCategoryAxisOptions.AutoMax) == 0) { ne0down = false; Y3.ErrorOccurred = categoryAxis.Max; }

            if ((aOps & TCategoryAxisOptions.AutoMajor) == 0) { crossY1 = false; Y3.T1CommitPos = categoryAxis.MajorValue; }
            if ((aOps & TCategoryAxisOptions.AutoMinor) == 0) { crossY2 = false; Y3.RemoteUrl = categoryAxis.MinorValue; }

            if ((aOps & TCategoryAxisOptions.AutoDate) != 0) Y3.BindingType = BuildHttpQuery(series, chartOptions, axisnum);
            else
                if ((aOps & TCategoryAxisOptions.DateAxis) != 0) { Y3.BindingType = true; Y3.AndHasValue = true; }

            if (Y3.BindingType)
            {
                CloneStampTool ax1 = CloneStampTool.BoundRoutes;
                if (crossY1 || crossY2 || (aOps & TCategoryAxisOptions.AutoBase) != 0)
                {
                    int idx = RemoveCalendar(series, chartOptions, axisnum);
                    if (idx >= 0)
                        ax1 = AsInterfaces(series[idx].CategoriesValues, PutRequest.OptionsDates1904);
                }
                if ((aOps & TCategoryAxisOptions.AutoBase) == 0) Y3.IsHighlighting = (CloneStampTool)categoryAxis.BaseUnit;
                else Y3.IsHighlighting = ax1;

                if (crossY1) Y3.Holes = (CloneStampTool)Math.Max((int)ax1, (int)Y3.IsHighlighting);
                else Y3.Holes = (CloneStampTool)categoryAxis.MajorUnit;

                if (crossY2) Y3.NLogTestUser = (CloneStampTool)Math.Max((int)ax1, (int)Y3.IsHighlighting);
                else Y3.NLogTestUser = (CloneStampTool)categoryAxis.MinorUnit;

                if ((int)Y3.IsHighlighting > (int)Y3.NLogTestUser) Y3.IsHighlighting = Y3.NLogTestUser;
                if ((int)Y3.IsHighlighting > (int)Y3.Holes) Y3.IsHighlighting = Y3.Holes;
            }

            Y3.DefaultAccept = categoryAxis.CrossValue;

            if (categoryAxis.RangeOptions != null)
                Y3.ErrorReason = categoryAxis.RangeOptions.ReverseCategories;
        }

        static double SetWhere(double DeltaMouse)
        {
            double min = Math.Abs(DeltaMouse) / 5;
            if (min < 1.401298464324817E-44) return 10;
            double pot = Math.Pow(10, Math.Floor(Math.Log10(min)));
            double isub = min / pot;
            double major;
            if (isub < 2)
                major = 1;
            else if (isub < 4)
                major = 2;
            else
                major = 5;
            major *= pot;
            return major;
        }

        static double HasDefinedType(double IsAutoLayout)
        {
            double pot = Math.Pow(10, Math.Floor(Math.Log10(IsAutoLayout)));
            double isub = IsAutoLayout / pot;
            double major;
            if (isub < 2)
                major = 2;
            else if (isub < 4)
                major = 5;
            else
                major = 10;
            major *= pot;
            return major;
        }

        private static void RemapBlockCopy(GuidMapping EmptyGuid, bool UnexpectedType, bool MinimumValue)
        {
            double max = Math.Abs(EmptyGuid.ErrorOccurred - EmptyGuid.RetryCount);
            if (UnexpectedType && EmptyGuid.RetryCount > 0)
            {
                if (max == 0 || max * 6 > EmptyGuid.ErrorOccurred)
                    EmptyGuid.RetryCount = 0;
            }
            if (MinimumValue && EmptyGuid.ErrorOccurred < 0)
            {
                if (max == 0 || max * 6 > Math.Abs(EmptyGuid.RetryCount))
                    EmptyGuid.ErrorOccurred = 0;
            }
        }

        private static void CreateEntry(ScaleFactor AsBsonSymbol, TUIRectangle CellEditor, EofReached Fragment, double SubValue, GuidMapping AsNullableGuid, bool Discount, bool QueryString, bool Persistence, bool NumberMoved, bool DequeueCount)
        {
            RemapBlockCopy(AsNullableGuid, Discount, QueryString);

            double incrementPadding = 1.05;
            double decrementPadding = incrementPadding - 1;

            if (NumberMoved)
            {
                //Calc the xMajor using vRange and xBounds
                double majorIncrement = 0.0;
                double majorDecrement = 0.0;
                if (AsNullableGuid.ErrorOccurred > 0) //there are positive values
                {
                    if (AsNullableGuid.RetryCount > 0) //there are positive and negative values
                        majorIncrement = SetWhere((AsNullableGuid.ErrorOccurred - AsNullableGuid.RetryCount) * (incrementPadding + decrementPadding));
                    else
                        majorIncrement = SetWhere(AsNullableGuid.ErrorOccurred * incrementPadding);
                }

                if (AsNullableGuid.RetryCount < 0) //there are negative numbers.
                {
                    if (AsNullableGuid.ErrorOccurred < 0)
                        majorDecrement = SetWhere((-AsNullableGuid.RetryCount + AsNullableGuid.ErrorOccurred) * (incrementPadding + decrementPadding));
                    else
                        majorDecrement = SetWhere(AsNullableGuid.RetryCount * incrementPadding);
                }

                AsNullableGuid.T1CommitPos = Math.Max(majorDecrement, majorIncrement);

                if (AsNullableGuid.T1CommitPos > 0 && (AsNullableGuid.ErrorOccurred - AsNullableGuid.RetryCount) > 0)
                {
                    //Adjust T1CommitPos to be at least the width of the label.
                    double axisLength = AsNullableGuid.NoWatiN ? CellEditor.Width : CellEditor.Height;
                    TUIFont fnt = Fragment.ArrayFields(AsNullableGuid.GoogleTab.Font, SubValue);


                    double axisAngleFactor = ScriptNames(AsNullableGuid);
                    double labelLength = AsBsonSymbol.GetNextFolding(CV_PMFR32_NVMA.IsConstant, fnt, null).Height * 1.1;
                    labelLength *= axisAngleFactor;

                    double xDelta = axisLength / (AsNullableGuid.ErrorOccurred - AsNullableGuid.RetryCount);
                    while (xDelta > 0 && xDelta * AsNullableGuid.T1CommitPos < labelLength) AsNullableGuid.T1CommitPos = HasDefinedType(AsNullableGuid.T1CommitPos);
                }
            }

            if (AsNullableGuid.T1CommitPos == 0) return;

            if (Persistence)
            {
                AsNullableGuid.RemoteUrl = AsNullableGuid.T1CommitPos / 5.0;
            }

            if (QueryString && AsNullableGuid.ErrorOccurred != 0 && !DequeueCount)
            {
                double RealMethodName = AsNullableGuid.ErrorOccurred - Math.Max(0, AsNullableGuid.RetryCount);
                double AggregateType = -AsNullableGuid.RetryCount + Math.Min(0, AsNullableGuid.ErrorOccurred);

                if (AsNullableGuid.ErrorOccurred > 0)
                    AsNullableGuid.ErrorOccurred = Math.Ceiling((Math.Max(0, AsNullableGuid.RetryCount) + RealMethodName * incrementPadding) / AsNullableGuid.T1CommitPos) * AsNullableGuid.T1CommitPos;
                else
                {
                    AsNullableGuid.ErrorOccurred = Math.Floor((-AsNullableGuid.ErrorOccurred - AggregateType * decrementPadding) / AsNullableGuid.T1CommitPos) * -AsNullableGuid.T1CommitPos;
                    if (AsNullableGuid.ErrorOccurred > 0) AsNullableGuid.ErrorOccurred = 0;
                }
            }

            if (Discount && AsNullableGuid.RetryCount != 0)
            {
                double RealMethodName = AsNullableGuid.ErrorOccurred - Math.Max(0, AsNullableGuid.RetryCount);
                double AggregateType = -AsNullableGuid.RetryCount + Math.Min(0, AsNullableGuid.ErrorOccurred);

                if (AsNullableGuid.RetryCount < 0)
                    AsNullableGuid.RetryCount = Math.Ceiling((-Math.Min(0, AsNullableGuid.ErrorOccurred) + AggregateType * incrementPadding) / AsNullableGuid.T1CommitPos) * -AsNullableGuid.T1CommitPos;
                else
                {
                    AsNullableGuid.RetryCount = Math.Floor((AsNullableGuid.RetryCount - RealMethodName * decrementPadding) / AsNullableGuid.T1CommitPos) * AsNullableGuid.T1CommitPos;
                    if (AsNullableGuid.RetryCount < 0) AsNullableGuid.RetryCount = 0;
                }
            }

            if (!AsNullableGuid.HasWidth)
            {
                if (QueryString) //This protects from, for example 1 mvalue where all would plot at 100%
                    if (AsNullableGuid.ErrorOccurred > 100) AsNullableGuid.ErrorOccurred = 100;

                if (Discount) if (AsNullableGuid.RetryCount < -100) AsNullableGuid.RetryCount = -100;
            }

            if (AsNullableGuid.ErrorOccurred - AsNullableGuid.RetryCount <= 0) return;

            GetTableOk(AsNullableGuid);
        }

        void ProcessAllFor(TUIRectangle Underscores, GuidMapping mVRange, int axisnum, ChartSeries[] allSeries, TChartOptions[] chartOptions, int[] axisVal, bool crossY1, bool crossY2, bool fitReverse2, bool fitReverse)
        {
            if (crossY1) mVRange.RetryCount = 1;
            if (crossY2) mVRange.ErrorOccurred = axisVal[axisnum];
            if (fitReverse)
            {
                mVRange.T1CommitPos = 1;
                if (mVRange.KeywordsVar != null)
                    mVRange.T1CommitPos = mVRange.KeywordsVar.TickFrequency;
            }
            if (fitReverse2)
                mVRange.RemoteUrl = mVRange.T1CommitPos / 2.0;

            for (int j = 1; j <= allSeries.Length; j++)
            {
                int chOpIdx = allSeries[j - 1].ChartOptionsIndex;
                TChartOptions chOp = chartOptions[chOpIdx];

                if (chOp.ChartType == TChartType.Pie) continue;
                int axIndex = chOp.AxisNumber;
                if (axIndex != axisnum) continue;

                mVRange.Modifications = allSeries[j - 1].CategoriesValues;
                break;
            }

            GetTableOk(mVRange);

            int no32 = TestBookmark(mVRange);

            if (axisVal[axisnum] - (1 - no32) > 0)
            {
                double axisLength = mVRange.NoWatiN ? Underscores.Width : Underscores.Height;

                double SumValue = axisLength / (axisVal[axisnum] - (1 - no32));
                mVRange.AsymmetricKey = no32 * SumValue / 2;
            }
        }

        static double ScriptNames(GuidMapping VRange)
        {
            int rotation = 0;
            if (VRange.UlRvaStart != null) rotation = VRange.UlRvaStart.Rotation;
            bool bool2;
            double rotation2 = ConventionPack.AddBindings(rotation, out bool2, false);
            if (bool2)
            {
                if (VRange.NoWatiN) return 1.0;
                else return 2.5;
            }

            if (!VRange.NoWatiN) rotation2 -= 90;
            return 1 + 1.5 * Math.Abs(Math.Cos(rotation2 * Math.PI / 180.0));
        }

        void GetAllRoutes(EofReached Value4, GuidMapping VRange2, ChartSeries[] VSeries, TUIRectangle plotArea, bool crossY1, bool crossY2, bool crossX2, bool crossX1)
        {
            if (crossX1)
            {
                VRange2.T1CommitPos = 1;
                if (VRange2.ErrorOccurred - VRange2.RetryCount > 0)
                {
                    double xBoundsLength = VRange2.NoWatiN ? plotArea.Width : plotArea.Height;
                    TUIFont valueFont = Value4.ArrayFields(VRange2.GoogleTab.Font, ShardRouter);
                    double labelHeight = Threads.GetNextFolding(CV_PMFR32_NVMA.IsConstant, valueFont, null).Height * 1.1;

                    double axisAngleFactor = ScriptNames(VRange2);
                    labelHeight *= axisAngleFactor;

                    double xDelta = (xBoundsLength / (VRange2.ErrorOccurred - VRange2.RetryCount)) * TypeDefProps.MakeText(VRange2.Holes);

                    while (xDelta > 0 && xDelta * VRange2.T1CommitPos < labelHeight)
                        VRange2.T1CommitPos = HasDefinedType(VRange2.T1CommitPos);
                }
            }

            VRange2.DefaultAccept = TypeDefProps.UpdateBehavior(VRange2.RetryCount, VRange2.IsHighlighting,
                (int)VRange2.DefaultAccept - 1, PutRequest.OptionsDates1904);
            GetTableOk(VRange2);
            if (VRange2.ErrorOccurred <= VRange2.RetryCount) { VRange2.AsymmetricKey = 0; return; }

            int no32 = TestBookmark(VRange2);
            double axisLength = VRange2.NoWatiN ? plotArea.Width : plotArea.Height;
            double min = no32 * TypeDefProps.MakeText(VRange2.IsHighlighting);
            double xDelta2 = axisLength / (VRange2.ErrorOccurred - VRange2.RetryCount + min);
            VRange2.AsymmetricKey = xDelta2 * min / 2;
        }

        private static void GetTableOk(GuidMapping CopiedFiles)
        {
            if (CopiedFiles.DefaultBlendOp) CopiedFiles.DefaultAccept = CopiedFiles.ErrorOccurred;
            if (CopiedFiles.DefaultAccept > CopiedFiles.ErrorOccurred) CopiedFiles.DefaultAccept = CopiedFiles.ErrorOccurred;
            if (CopiedFiles.DefaultAccept < CopiedFiles.RetryCount) CopiedFiles.DefaultAccept = CopiedFiles.RetryCount;
        }


        private static bool OnFailed(TUIRectangle OriginalXri, TBarChartOptions RunningVersion, bool ResizeWithGrip, int LastCheckpoint, int CanToggle, int FormattingType, out double MaximumAge, out double Window, out double IsVerbatim, out double OnOverflow, out double NameKey)
        {
            Window = ResizeWithGrip ? OriginalXri.Height : OriginalXri.Width;
            MaximumAge = ResizeWithGrip ? OriginalXri.Width : OriginalXri.Height;
            IsVerbatim = Window / Math.Max(1, LastCheckpoint - (1 - FormattingType)); //This is the full width the bar should have. Width of Bar +Separation.
            double DataReader = RunningVersion.CategoriesGap / 100.0 + CanToggle * (1 + RunningVersion.BarOverlap / 100.0) - RunningVersion.BarOverlap / 100.0;

            //Check for weird things like GapWidth of -400. BarOverlap of 170
            if (DataReader <= 0)
            {
                OnOverflow = 0;
                NameKey = 0;
                return false;
            }

            OnOverflow = IsVerbatim / DataReader;
            NameKey = OnOverflow * RunningVersion.CategoriesGap / 100.0 / 2;
 
            if (FormattingType == 0) NameKey = NameKey - IsVerbatim / 2;
            return true;
        }

        private static void PossibleNames(RuleBuilder PurgeStorage, TUIRectangle NameToken, TUIRectangle SourceMember, TUIRectangle Keyword, bool AutoShowDelay, bool InStandbyMode, bool WriteSymbols, bool AutoIndexId)
        {
            TDataLabelPosition dlp = PurgeStorage.InvalidMinute.LabelOptions.Position;
            if (dlp == TDataLabelPosition.Automatic && InStandbyMode) dlp = TDataLabelPosition.Center;

            switch (dlp)
            {
                case TDataLabelPosition.Any: IsDeleteLeft(PurgeStorage, AutoShowDelay, NameToken);
                    double dir = WriteSymbols ? -1 : 1;
                    double dirx = AutoIndexId ? -1 : 1;
                    if (LabelMarker.LastIndexOf(SourceMember, Keyword, PurgeStorage, false, dir, dirx)) break;
                    PurgeStorage.Rebuilder = LabelMarker.OverrideMethod(SourceMember, PurgeStorage.InvalidMinute);
                    break;
                case TDataLabelPosition.Center:
                    PurgeStorage.Rebuilder = new TUIRectangle((NameToken.Left + NameToken.Right) / 2,
                        (NameToken.Top + NameToken.Bottom) / 2, 0, 0);
                    PurgeStorage.GlobalCounter = FakeNode.JavaScript;
                    PurgeStorage.ExpandedSQL = QueueMessage.FullnameRow;
                    break;
                case TDataLabelPosition.Inside:
                    if (AutoShowDelay)
                    {
                        PurgeStorage.Rebuilder = new TUIRectangle(NameToken.Right - HtmlAttributes, (NameToken.Top + NameToken.Bottom) / 2, 0, 0);
                        PurgeStorage.GlobalCounter = FakeNode.DevStore;
                        PurgeStorage.ExpandedSQL = QueueMessage.FullnameRow;
                    }
                    else
                    {
                        PurgeStorage.Rebuilder = new TUIRectangle((NameToken.Left + NameToken.Right) / 2, NameToken.Top - HtmlAttributes, 0, 0);
                        PurgeStorage.GlobalCounter = FakeNode.JavaScript;
                        PurgeStorage.ExpandedSQL = QueueMessage.Assertion;
                    }

                    break;
                case TDataLabelPosition.Axis:
                    if (AutoShowDelay)
                    {
                        PurgeStorage.Rebuilder = new TUIRectangle(NameToken.Left + HtmlAttributes, (NameToken.Top + NameToken.Bottom) / 2, 0, 0);
                        PurgeStorage.GlobalCounter = FakeNode.Scavenger;
                        PurgeStorage.ExpandedSQL = QueueMessage.FullnameRow;
                    }
                    else
                    {
                        PurgeStorage.Rebuilder = new TUIRectangle((NameToken.Left + NameToken.Right) / 2, NameToken.Bottom - HtmlAttributes, 0, 0);
                        PurgeStorage.GlobalCounter = FakeNode.JavaScript;
                        PurgeStorage.ExpandedSQL = QueueMessage.TestRunTime;
                    }

                    break;

                default: IsDeleteLeft(PurgeStorage, AutoShowDelay, NameToken);
                    break;
            }
        }

        static void IsDeleteLeft(RuleBuilder ClientUsername, bool OverloadedData, TUIRectangle ResetPeriod)
        {
            if (OverloadedData)
            {
                ClientUsername.Rebuilder = new TUIRectangle(ResetPeriod.Right + HtmlAttributes,
                (ResetPeriod.Top + ResetPeriod.Bottom) / 2, 0, 0);
                ClientUsername.GlobalCounter = FakeNode.Scavenger;
                ClientUsername.ExpandedSQL = QueueMessage.FullnameRow;
            }
            else
            {
                ClientUsername.Rebuilder = new TUIRectangle(
                    (ResetPeriod.Left + ResetPeriod.Right) / 2, ResetPeriod.Top - HtmlAttributes, 0, 0);
                ClientUsername.GlobalCounter = FakeNode.JavaScript;
                ClientUsername.ExpandedSQL = QueueMessage.TestRunTime;
            }
        }

        void UrlEncoded(ExcelChart ZoomCollection, ChartSeries CanThrow, int ShowSelection, int HttpMethods, LeafCmplx32 NextSibling, TUIRectangle MessageId, TBarChartOptions RequestLimit, GuidMapping Layout, GuidMapping NoWildcardUri, int CorFunction, double[] ExplicitThis, double[] Backend, CompileAsset MsDateLocal, int CurrentPage)
        {
            if (CorFunction <= 0) return; //This should not happen, but when it does, the exception is raised lower in the code.
            if (CanThrow == null || CanThrow.DataValues == null) return;
            int no32 = TestBookmark(Layout);
            double defaultBarwidth, nativeWidth, positionShift, yHeightChunk, xAxisCross;

            if (!OnFailed(MessageId, RequestLimit, NoWildcardUri.NoWatiN, CorFunction, HttpMethods, no32, out nativeWidth, out defaultBarwidth, out positionShift, out yHeightChunk, out xAxisCross))
                return;

            double xPosition = xAxisCross;
            double overlapSeparationWidth = ShowSelection * yHeightChunk * (1 + RequestLimit.BarOverlap / 100.0);
            TPointF lastpoint = TPointF.Empty;

            TPointF[] nextPoint = null;
            int[] nextpointseries = null;
            if (CanThrow.VerticalErrorBars != null && CanThrow.VerticalErrorBars.ValuesPlus != null)
            {
                nextPoint = new TPointF[CanThrow.DataValues.Length];
                nextpointseries = new int[nextPoint.Length];
                for (int i = 0; i < nextpointseries.Length; i++) nextpointseries[i] = -1;
            }
            bool[] OldPage = nextPoint == null ? null : new bool[nextPoint.Length];
            if (OldPage != null)
                for (int i = 0; i < OldPage.Length; i++)
                    OldPage[i] = true;

            for (int ix = 0; ix < CanThrow.DataValues.Length; ix++)
            {
                int th = RequestLimit.ChangeColorsOnEachSeries && CurrentPage == 1 ? ix : CanThrow.SeriesNumber;
                using (TUIBrush brush = TestPolygon3D(NextSibling.EtagElement, PutRequest, new TUIRectangle(0, 0, 1, 1), RequestLimit, RequestLimit.SeriesOptions, CanThrow.Options[-1], null, th))
                    using (TUIPen pen = SetStartMode(RequestLimit, RequestLimit.SeriesOptions, CanThrow.Options[-1], null, th, true))
                    {
                        double BlockStack = 0;
                        if (RequestLimit.StackedMode == TStackedMode.None && NoWildcardUri.DefaultAccept != 0)
                            BlockStack = NoWildcardUri.DefaultAccept;

                        double val = 0;
                        if (CanThrow.DataValues[ix] == null && ZoomCollection.PlotEmptyCells == TPlotEmptyCells.Zero)
                            val = -BlockStack;
                        else
                            if (CanThrow.DataValues[ix] is double)
                                val = Convert.ToDouble(CanThrow.DataValues[ix], CultureInfo.CurrentCulture) - BlockStack;

                        double[] aVals = val < 0 ? Backend : ExplicitThis;
                        double AsBsonUnion1 = aVals == null ? 0 : aVals[ix];
                        double start_ = (NoWildcardUri.ErrorOccurred - BlockStack) * nativeWidth / (NoWildcardUri.ErrorOccurred - NoWildcardUri.RetryCount) - AsBsonUnion1;
                        double end = (NoWildcardUri.ErrorOccurred - val - BlockStack) * nativeWidth / (NoWildcardUri.ErrorOccurred - NoWildcardUri.RetryCount) - AsBsonUnion1;

                        TPointF ellPt;
                        TPointF stPt;
                        if (NoWildcardUri.NoWatiN)
                        {
                            stPt = new TPointF(MessageId.Right - end, MessageId.Bottom - (xPosition + overlapSeparationWidth + yHeightChunk));
                            ellPt = new TPointF(stPt.X, stPt.Y + yHeightChunk);
                        }
                        else
                        {
                            stPt = new TPointF(MessageId.Left + xPosition + overlapSeparationWidth + yHeightChunk, MessageId.Top + end);
                            ellPt = new TPointF(MessageId.Left + xPosition + overlapSeparationWidth, stPt.Y);
                        }

                        if (start_ < end)
                        {
                            double temp = start_;
                            start_ = end;
                            end = temp;
                        }
                        TUIRectangle bounds;
                        if (NoWildcardUri.NoWatiN)
                        {
                            bounds = new TUIRectangle(MessageId.Right - start_, MessageId.Bottom - (xPosition + overlapSeparationWidth + yHeightChunk), start_ - end, yHeightChunk);
                        }
                        else
                        {
                            bounds = new TUIRectangle(MessageId.Left + xPosition + overlapSeparationWidth, MessageId.Top + end, yHeightChunk, start_ - end);
                        }

                        if (MsDateLocal != null)
                        {
                            RuleBuilder dlabel = MsDateLocal[ix];
                            bool specialRule = dlabel != null;
                            if (dlabel == null) dlabel = MsDateLocal[-1];

                            if (dlabel != null && !dlabel.InvalidMinute.LabelOptions.Deleted)
                            {
                                if (specialRule)
                                {
                                    PossibleNames(dlabel, bounds, NextSibling.IsPersistent, MessageId, NoWildcardUri.NoWatiN, RequestLimit.StackedMode != TStackedMode.None, Layout.ErrorReason, NoWildcardUri.ErrorReason);
                                    dlabel.PrefixText = Layout;
                                    dlabel.AccountNumber = NoWildcardUri;
                                }
                                else
                                {
                                    RuleBuilder clone = new RuleBuilder(TUIRectangle.Empty, dlabel.InvalidMinute, 0);
                                    PossibleNames(clone, bounds, NextSibling.IsPersistent, MessageId, NoWildcardUri.NoWatiN, RequestLimit.StackedMode != TStackedMode.None, Layout.ErrorReason, NoWildcardUri.ErrorReason);
                                    MsDateLocal.ResetValues(ix, clone);
                                    clone.PrefixText = Layout;
                                    clone.AccountNumber = NoWildcardUri;
                                }
                            }
                        }

                        TUIBrush brush2 = brush;
                        if (!(brush is TUISolidBrush) || GetChain(CanThrow.Options[ix]))
                            brush2 = TestPolygon3D(NextSibling.EtagElement, PutRequest, bounds, RequestLimit, RequestLimit.SeriesOptions, CanThrow.Options[-1], CanThrow.Options[ix], CanThrow.SeriesNumber);
                        try
                        {
                            TUIPen pen2 = pen;
                            if (LoadBitmap(CanThrow.Options[ix]))
                                pen2 = SetStartMode(RequestLimit, RequestLimit.SeriesOptions, CanThrow.Options[-1], CanThrow.Options[ix], CanThrow.SeriesNumber, true);

                            try
                            {
                                NextSibling.FromDirectory(NoWildcardUri, Layout, pen2, brush2, bounds.X, bounds.Y, bounds.Width, bounds.Height);
                                if (nextPoint != null)
                                {
                                    nextpointseries[ix] = ix;
                                    if (NoWildcardUri.NoWatiN)
                                        nextPoint[ix] = new TPointF(bounds.Right, bounds.Y + bounds.Height / 2);
                                    else
                                        nextPoint[ix] = new TPointF(bounds.X + bounds.Width / 2, bounds.Y);

                                    if (OldPage != null)
                                        OldPage[ix] = NoWildcardUri.NoWatiN ?
                                            bounds.Width == 0 : bounds.Height == 0;
                                }
                            }
                            finally
                            {
                                if (pen2 != pen && pen2 != null) pen2.Dispose();
                            }
                        }
                        finally
                        {
                            if (brush2 != brush && brush2 != null) brush2.Dispose();
                        }

                        if (RequestLimit != null && RequestLimit.SeriesLines != null && ix > 0 && RequestLimit.StackedMode != TStackedMode.None)
                            GetMethodName(NextSibling, lastpoint, ellPt, RequestLimit.SeriesLines, Layout, NoWildcardUri);
                        lastpoint = stPt;

                        if (aVals != null)
                        {
                            if (val < 0)
                                aVals[ix] -= start_ - end;
                            else
                                aVals[ix] += start_ - end;
                        }

                        xPosition += positionShift;
                    }
            }

            if (nextPoint != null)
                if (NoWildcardUri.NoWatiN)
                    MakeMemberName(MessageId, NoWildcardUri, Layout, NextSibling, nextPoint, OldPage, CanThrow.VerticalErrorBars, CanThrow.HorizontalErrorBars, nextpointseries);
                else
                    MakeMemberName(MessageId, Layout, NoWildcardUri, NextSibling, nextPoint, OldPage, CanThrow.HorizontalErrorBars, CanThrow.VerticalErrorBars, nextpointseries);

        }

        const double ImATeapot = 0.0005;

        internal static void SetPluralizer(LeafCmplx32 EventSourcing, TPointF HasInput, double IsUnknownBang, TChartMarkerType Scheme, TUISize CreatedOn, TUIPen RuleSet, TUIBrush StartingFrom, GuidMapping Fullscreen, GuidMapping IgnoreFailures, double SharedSet)
        {
            if (Scheme == TChartMarkerType.None) return;
            double BlockStack = IsUnknownBang / 40;

            switch (Scheme)
            {
                case TChartMarkerType.Circle:
                    TPointF[] cpts = TheGetMethod.GetLastLine1(HasInput.X, HasInput.Y, BlockStack, BlockStack, 0, 0, 2 * Math.PI);
                    EventSourcing.SetGamma(Fullscreen, IgnoreFailures, RuleSet, StartingFrom, cpts);
                    break;
                case TChartMarkerType.Diamond:
                    TPointF[] cpts2 = new TPointF[4];

                    cpts2[0] = new TPointF(HasInput.X - BlockStack, HasInput.Y);
                    cpts2[1] = new TPointF(HasInput.X, HasInput.Y + BlockStack);
                    cpts2[2] = new TPointF(HasInput.X + BlockStack, HasInput.Y);
                    cpts2[3] = new TPointF(HasInput.X, HasInput.Y - BlockStack);

                    EventSourcing.RemoveTail(Fullscreen, IgnoreFailures, RuleSet, StartingFrom, cpts2);
                    break;
                case TChartMarkerType.DowJones:
                    EventSourcing.TestMerge(Fullscreen, IgnoreFailures, RuleSet, HasInput.X, HasInput.Y, HasInput.X + BlockStack, HasInput.Y);
                    break;
                case TChartMarkerType.Plus:
                    EventSourcing.SortArray(Fullscreen, IgnoreFailures, StartingFrom, HasInput.X - BlockStack, HasInput.Y - BlockStack, 2 * BlockStack, 2 * BlockStack);
                    EventSourcing.TestMerge(Fullscreen, IgnoreFailures, RuleSet, HasInput.X, HasInput.Y - BlockStack, HasInput.X, HasInput.Y + BlockStack);
                    EventSourcing.TestMerge(Fullscreen, IgnoreFailures, RuleSet, HasInput.X - BlockStack, HasInput.Y, HasInput.X + BlockStack, HasInput.Y);
                    break;
                case TChartMarkerType.Square:
                    EventSourcing.FromDirectory(Fullscreen, IgnoreFailures, RuleSet, StartingFrom, HasInput.X - BlockStack, HasInput.Y - BlockStack, 2 * BlockStack, 2 * BlockStack);
                    break;
                case TChartMarkerType.StandardDeviation:
                    EventSourcing.TestMerge(Fullscreen, IgnoreFailures, RuleSet, HasInput.X - BlockStack, HasInput.Y, HasInput.X + BlockStack, HasInput.Y);
                    break;
                case TChartMarkerType.Star:
                    EventSourcing.SortArray(Fullscreen, IgnoreFailures, StartingFrom, HasInput.X - BlockStack, HasInput.Y - BlockStack, 2 * BlockStack, 2 * BlockStack);
                    EventSourcing.TestMerge(Fullscreen, IgnoreFailures, RuleSet, HasInput.X, HasInput.Y - BlockStack, HasInput.X, HasInput.Y + BlockStack);
                    EventSourcing.TestMerge(Fullscreen, IgnoreFailures, RuleSet, HasInput.X - BlockStack, HasInput.Y - BlockStack, HasInput.X + BlockStack, HasInput.Y + BlockStack);
                    EventSourcing.TestMerge(Fullscreen, IgnoreFailures, RuleSet, HasInput.X + BlockStack, HasInput.Y - BlockStack, HasInput.X - BlockStack, HasInput.Y + BlockStack);
                    break;
                case TChartMarkerType.X:
                    EventSourcing.SortArray(Fullscreen, IgnoreFailures, StartingFrom, HasInput.X - BlockStack, HasInput.Y - BlockStack, 2 * BlockStack, 2 * BlockStack);
                    EventSourcing.TestMerge(Fullscreen, IgnoreFailures, RuleSet, HasInput.X - BlockStack, HasInput.Y - BlockStack, HasInput.X + BlockStack, HasInput.Y + BlockStack);
                    EventSourcing.TestMerge(Fullscreen, IgnoreFailures, RuleSet, HasInput.X + BlockStack, HasInput.Y - BlockStack, HasInput.X - BlockStack, HasInput.Y + BlockStack);
                    break;
                case TChartMarkerType.Triangle:
                    TPointF[] cpts3 = new TPointF[3];
                    cpts3[0] = new TPointF(HasInput.X - BlockStack, HasInput.Y + BlockStack);
                    cpts3[1] = new TPointF(HasInput.X, HasInput.Y - BlockStack);
                    cpts3[2] = new TPointF(HasInput.X + BlockStack, HasInput.Y + BlockStack);

                    EventSourcing.RemoveTail(Fullscreen, IgnoreFailures, RuleSet, StartingFrom, cpts3);
                    break;
                case TChartMarkerType.Image:
                    TUITextureBrush tb = StartingFrom as TUITextureBrush;
                    if (tb != null)
                    {
                        double width = CreatedOn.Width;
                        double height = CreatedOn.Height;
                        if (width == 0 || height == 0)
                        {
                            width = tb.Image.WidthInPoints;
                            height = tb.Image.HeightInPoints;
                        }
                        width *= SharedSet;
                        height *= SharedSet;

                        EventSourcing.GetXML(Fullscreen, IgnoreFailures, tb.Image, HasInput.X - width / 2, HasInput.Y - height / 2, width, height);


                    }
                    break;
            }
        }

        void EvaluateTest(TUIRectangle OnLabel, int RouteData, ChartSeriesOptions ServiceName, ref TUIPen SerializerType, ref TUIBrush CaseSensitive)
        {
            if (ServiceName != null && ServiceName.MarkerOptions != null)
            {
                if (ServiceName.MarkerOptions.NoForeground)
                    SerializerType = null;
                else
                    if (ServiceName.MarkerOptions.AutomaticLineColors || ServiceName.MarkerOptions.LineFormat == null)
                        SerializerType = SendCommand(PutRequest, RouteData, ServiceName.XlsxMode, 1);
                    else
                        SerializerType = MyTestCleanup(ServiceName.MarkerOptions.LineFormat);

                if (ServiceName.MarkerOptions.NoBackground)
                    CaseSensitive = null;
                else
                    if (ServiceName.MarkerOptions.AutomaticFillColors)
                    {
                        if (CustomMarshal2(ServiceName.MarkerOptions.MarkerType))
                            CaseSensitive = ResolveMeta(PutRequest, RouteData + Test2Keys(ServiceName.XlsxMode), ServiceName.XlsxMode);
                        else
                            CaseSensitive = null;
                    }
                    else
                        CaseSensitive = OrMatcher.CreateMargin(OnLabel, Threads, PutRequest, ServiceName.MarkerOptions.Fill, ShardRouter);
            }
        }

        int Test2Keys(bool Dashes)
        {
            if (Dashes) return 0;
            return 8;
        }

        void FullUrl(LeafCmplx32 RightOperand, ChartSeries EmailHash, TPointF[] GroupByAlias, ChartSeriesOptions ScriptArgs, GuidMapping AccessorRemove, GuidMapping Exporter, bool[] CanBeSet)
        {
            TUIPen pen = null;
            TUIBrush msbrush = null;

            RightOperand.EtagElement.Failure();
            try
            {
                RightOperand.EtagElement.CreateGlobal(RightOperand.IsPersistent);

                try
                {
                    double markerSize;
                    TChartMarkerType markerType;
                    TUISize markerImageSize;

                    ReadElem(EmailHash, ScriptArgs, out pen, out msbrush, out markerSize, out markerType, out markerImageSize);

                    for (int i = 0; i < GroupByAlias.Length; i++)
                    {
                        if (CanBeSet == null || !CanBeSet[i])
                        {
                            TUIPen pen2 = pen;
                            TUIBrush msbrush2 = msbrush;
                            double markerSize2 = markerSize;
                            TChartMarkerType markerType2 = markerType;

                            if (CreateLayer(EmailHash.Options[i]))
                            {
                                markerSize2 = EmailHash.Options[i].MarkerOptions.MarkerSize;
                                markerType2 = EmailHash.Options[i].MarkerOptions.MarkerType;
                                markerImageSize = EmailHash.Options[i].MarkerOptions.MarkerImageSize;
                                EvaluateTest(RemoveStart(markerSize2, GroupByAlias[i]), EmailHash.SeriesNumber, EmailHash.Options[i], ref pen2, ref msbrush2);
                            }
                            else
                            if (msbrush is TUILinearGradientBrush || msbrush is TUIPathGradientBrush || msbrush is TUITextureBrush)
                            {
                                if (EmailHash.Options[-1] != null && EmailHash.Options[-1].MarkerOptions != null)
                                    msbrush2 = OrMatcher.CreateMargin(RemoveStart(markerSize, GroupByAlias[i]), Threads, PutRequest, EmailHash.Options[-1].MarkerOptions.Fill, ShardRouter);
                            }

                            try
                            {
                                SetPluralizer(RightOperand, GroupByAlias[i], markerSize2, markerType2, markerImageSize, pen2, msbrush2, AccessorRemove, Exporter, ShardRouter);
                            }
                            finally
                            {
                                if (pen2 != null && pen2 != pen) pen2.Dispose();
                                if (msbrush2 != null && msbrush2 != msbrush) msbrush2.Dispose();
                            }
                        }
                    }

                }
                finally
                {
                    if (pen != null) pen.Dispose();
                    if (msbrush != null) msbrush.Dispose();
                }
            }
            finally
            {
                RightOperand.EtagElement.EndExecute();
            }
        }

        TUIRectangle RemoveStart(double PreviousNodes, TPointF Commands)
        {
            double BlockStack = PreviousNodes / 40;
            return new TUIRectangle(Commands.X - BlockStack, Commands.Y - BlockStack, BlockStack * 2, BlockStack * 2);
        }

        internal override void ReadElem(ChartSeries Position, ChartSeriesOptions Greeting, out TUIPen Jobgroup, out TUIBrush PostField, out double SpecialsBag, out TChartMarkerType Artists, out TUISize BottomFrames)
        {
            ChartSeriesOptions dso = Position.Options[-1];
            bool definedDSO = true;
            if (dso == null || dso.MarkerOptions == null)
            {
                dso = Greeting;
                definedDSO = false;
            }

            PostField = null;
            Jobgroup = null;
            SpecialsBag = 100;
            BottomFrames = new TUISize(72, 72);
            Artists = TestBsonString(Position.SeriesNumber);

            if (dso == null || dso.MarkerOptions == null)
            {
                bool xlsxMode = false;
                Jobgroup = SendCommand(PutRequest, Position.SeriesNumber, xlsxMode, 1);
                if (CustomMarshal2(Artists))
                    PostField = ResolveMeta(PutRequest, Position.SeriesNumber + Test2Keys(xlsxMode), xlsxMode);
                return;
            }

            BottomFrames = dso.MarkerOptions.MarkerImageSize;
            SpecialsBag = dso.MarkerOptions.MarkerSize;

            if (!dso.MarkerOptions.AutomaticShape)
            {
                if (definedDSO || dso.MarkerOptions.MarkerType == TChartMarkerType.None) Artists = dso.MarkerOptions.MarkerType;

            }

            EvaluateTest(RemoveStart(SpecialsBag, new TPointF(0, 0)), Position.SeriesNumber, dso, ref Jobgroup, ref PostField);
        }

        private static TPointF[] SetData(TPointF[] QuitMenuItem, int LastDocument, int Documentation)
        {
            if (LastDocument == 0 && Documentation == QuitMenuItem.Length) return QuitMenuItem;
            TPointF[] NamespaceCount = new TPointF[Documentation - LastDocument + 1];
            Array.Copy(QuitMenuItem, LastDocument, NamespaceCount, 0, NamespaceCount.Length);
            return NamespaceCount;
        }

        private static void RequestRestart(LeafCmplx32 LeaseId, TUIPen TotalHeight, TPointF[] ScriptName, bool[] RegisterMap, int FastMod,
            int DatabaseSchema,
            ChartSeriesOptions VersionString, GuidMapping Finders, GuidMapping DataTokens)
        {
            int length = DatabaseSchema - FastMod + 1;

            if (VersionString == null || VersionString.MiscOptions == null || !VersionString.MiscOptions.SmoothedLines || ScriptName.Length <=2)
            {
                if (FastMod != 0 || DatabaseSchema != ScriptName.Length -1)
                    ScriptName = SetData(ScriptName, FastMod, DatabaseSchema); //copy if needed.
                
                LeaseId.GetFormatters(Finders, DataTokens, TotalHeight, ScriptName);
                return;
            }

            TPointF[] points = new TPointF[3 * length - 2];

            for (int i = FastMod; i <= DatabaseSchema; i++)
            {
                TryGetRecord(points, ScriptName, RegisterMap, i, i - FastMod);
            }

            LeaseId.SetGamma(Finders, DataTokens, TotalHeight, null, points);
        }

        static void TryGetRecord(TPointF[] IsAutoClass, TPointF[] IsBinary,
            bool[] ReadMode, int InvertedList, int Databases)
        {
            double d2 = BindModel(IsBinary, ReadMode, InvertedList, InvertedList + 1);
            double dPrev = BindModel(IsBinary, ReadMode, InvertedList - 1, InvertedList + 1);
            double dNext = BindModel(IsBinary, ReadMode, InvertedList, InvertedList + 2);
            IsAutoClass[Databases * 3] = IsBinary[InvertedList];

            double prevFactor = 1;
            double nextFactor = 1;
            if (dPrev == 0 || dNext == 0)
            {
                prevFactor = 0;
                nextFactor = 0;
            }
            else
                if (dPrev / 6 <= d2 / 2 && dNext / 6 <= d2 / 2)
                {
                    prevFactor = InvertedList > 0 ? 1.0 / 6.0 : 1.0 / 3.0;
                    nextFactor = InvertedList < IsBinary.Length - 2 ? 1.0 / 6.0 : 1.0 / 3.0;
                }
                else
                    if (dPrev / 6 > d2 / 2 && dNext / 6 > d2 / 2)
                    {
                        prevFactor = d2 / 2 / dPrev;
                        nextFactor = d2 / 2 / dNext;
                    }
                    else
                        if (dPrev / 6 > d2 / 2)
                        {
                            prevFactor = d2 / 2 / dPrev;
                            nextFactor = d2 / 2 / dNext * (dNext / dPrev);
                        }
                        else
                        {
                            prevFactor = d2 / 2 / dPrev * (dPrev / dNext);
                            nextFactor = d2 / 2 / dNext;
                        }

            GenBoxReturn(IsAutoClass, Databases * 3 + 1, FindNodeByPath(IsBinary, InvertedList, InvertedList + 1, InvertedList - 1, prevFactor));
            GenBoxReturn(IsAutoClass, Databases * 3 + 2, FindNodeByPath(IsBinary, InvertedList + 1, InvertedList, InvertedList + 2, nextFactor));
        }

        private static void GenBoxReturn(TPointF[] NamespaceCount, int SymMethod, TPointF DependencyType)
        {
            if (SymMethod < 0) return;
            if (SymMethod > NamespaceCount.Length - 1) return;

            NamespaceCount[SymMethod] = DependencyType;
        }

        private static TPointF FindNodeByPath(TPointF[] Weight, int HasBeenFlushed, int Responses, int ReadOnlyProxy, double CurrentLayer)
        {
            TPointF FieldErrorBody = GetPoints2(Weight, HasBeenFlushed);
            TPointF NameSdLower = GetPoints2(Weight, Responses);
            TPointF ModeNextStep = GetPoints2(Weight, ReadOnlyProxy);

            double xDelta = (NameSdLower.X - ModeNextStep.X) * CurrentLayer;
            double yDelta = (NameSdLower.Y - ModeNextStep.Y) * CurrentLayer;

            FieldErrorBody.X += xDelta;
            FieldErrorBody.Y += yDelta;

            return FieldErrorBody;
        }

        private static TPointF GetPoints2(TPointF[] ContentMd5, int RegistrantName)
        {
            if (RegistrantName < 0) RegistrantName = 0;
            if (RegistrantName > ContentMd5.Length - 1) RegistrantName = ContentMd5.Length - 1;
            return ContentMd5[RegistrantName];
        }

        private static double BindModel(TPointF[] MaxSideLength, bool[] MinLevel, int EventParsing, int CatchToken)
        {
            if (EventParsing < 0) EventParsing = 0;
            if (CatchToken < 0) CatchToken = 0;
            if (EventParsing > MaxSideLength.Length - 1) EventParsing = MaxSideLength.Length - 1;
            if (CatchToken > MaxSideLength.Length - 1) CatchToken = MaxSideLength.Length - 1;

            if (MinLevel != null)
            {
                if (MinLevel[EventParsing] || MinLevel[CatchToken]) return 0;
            }
            return Math.Sqrt(Math.Pow(MaxSideLength[EventParsing].X - MaxSideLength[CatchToken].X, 2) + Math.Pow(MaxSideLength[EventParsing].Y - MaxSideLength[CatchToken].Y, 2));
        }

        private void MakeMemberName(TUIRectangle SubType, GuidMapping ExplicitHeight, GuidMapping Important, LeafCmplx32 AInteger, TPointF[] FullJobName, bool[] LinkMetaData, TChartErrorBars LogOnText, TChartErrorBars DaysExcluded, int[] CreationTime)
        {
            if (FullJobName == null || FullJobName.Length == 0) return;
            if (LogOnText == null && DaysExcluded == null) return;

            for (int i = 0; i < FullJobName.Length; i++)
            {
                if (CreationTime[i] < 0) continue;
                if (LinkMetaData == null || !LinkMetaData[i])
                {
                    double xDelta = ExplicitHeight.ErrorOccurred - ExplicitHeight.RetryCount;
                    double v = xDelta == 0 ? 0 : SubType.Width / xDelta;

                    RotateImage180(SubType.Left, ExplicitHeight, Important, AInteger, FullJobName[i], LogOnText, TChartErrorBarDirection.Horizontal, CreationTime[i], v);

                    double yDelta = Important.ErrorOccurred - Important.RetryCount;
                    double vHeight = yDelta == 0 ? 0 : SubType.Height / yDelta;

                    RotateImage180(SubType.Top, ExplicitHeight, Important, AInteger, FullJobName[i], DaysExcluded, TChartErrorBarDirection.Vertical, CreationTime[i], -vHeight);
                }
            }
        }

        private void RotateImage180(double ReflectionName, GuidMapping SessionId, GuidMapping Descendents, LeafCmplx32 Processes, TPointF ServiceBus, TChartErrorBars SourceTypes, TChartErrorBarDirection ServicePath, int SourceFilePath, double RatingsCount)
        {
            if (SourceTypes == null) return;
            if (SourceTypes.ValuesPlus == null || SourceFilePath >= SourceTypes.ValuesPlus.Length) return;
            using (TUIPen HitOffset = NoHeadersTest(SourceTypes.LineOptions, null, Colors.Black))
            {
                double startp = ServicePath == TChartErrorBarDirection.Horizontal ? ServiceBus.X : ServiceBus.Y;
                if (SourceTypes.ErrorType == TChartErrorBarErrorType.StdDev)
                {
                    if (ServicePath == TChartErrorBarDirection.Horizontal)
                        startp = ReflectionName + (-SessionId.RetryCount + SourceTypes.StdAvg) * RatingsCount;
                    else
                        startp = ReflectionName - (Descendents.ErrorOccurred - SourceTypes.StdAvg) * RatingsCount;
                }

                double startn = startp;

                switch (SourceTypes.BarType)
                {
                    case TChartErrorBarBarType.None:
                        return;
                    case TChartErrorBarBarType.Both:
                        startp += SourceTypes.ValuesPlus[SourceFilePath] * RatingsCount;
                        startn -= SourceTypes.ValuesMinus[SourceFilePath] * RatingsCount;
                        break;
                    case TChartErrorBarBarType.Plus:
                        startp += SourceTypes.ValuesPlus[SourceFilePath] * RatingsCount;
                        break;
                    case TChartErrorBarBarType.Minus:
                        startn -= SourceTypes.ValuesMinus[SourceFilePath] * RatingsCount;
                        break;
                }

                if (ServicePath == TChartErrorBarDirection.Horizontal)
                {
                    Processes.TestMerge(SessionId, Descendents, HitOffset, startn, ServiceBus.Y, startp, ServiceBus.Y);

                    if (SourceTypes.IsTShaped)
                    {
                        if (SourceTypes.BarType == TChartErrorBarBarType.Minus || SourceTypes.BarType == TChartErrorBarBarType.Both)
                            Processes.TestMerge(SessionId, Descendents, HitOffset, startn, ServiceBus.Y + 2, startn, ServiceBus.Y - 2);
                        if (SourceTypes.BarType == TChartErrorBarBarType.Plus || SourceTypes.BarType == TChartErrorBarBarType.Both)
                            Processes.TestMerge(SessionId, Descendents, HitOffset, startp, ServiceBus.Y + 2, startp, ServiceBus.Y - 2);
                    }

                }
                else
                {
                    Processes.TestMerge(SessionId, Descendents, HitOffset, ServiceBus.X, startn, ServiceBus.X, startp);

                    if (SourceTypes.IsTShaped)
                    {
                        if (SourceTypes.BarType == TChartErrorBarBarType.Minus || SourceTypes.BarType == TChartErrorBarBarType.Both)
                            Processes.TestMerge(SessionId, Descendents, HitOffset, ServiceBus.X + 2, startn, ServiceBus.X - 2, startn);
                        if (SourceTypes.BarType == TChartErrorBarBarType.Plus || SourceTypes.BarType == TChartErrorBarBarType.Both)
                            Processes.TestMerge(SessionId, Descendents, HitOffset, ServiceBus.X + 2, startp, ServiceBus.X - 2, startp);
                    }

                }
            }
        }

        private void LoadChildren(LeafCmplx32 Shortened, TPointF[] OhlohProject, TChartDropBars ClientSecret, GuidMapping AppliesTo, GuidMapping InitLocals, double ParentElement)
        {
            if (ClientSecret.DropLines == null) return;
            using (TUIPen MyPen = NoHeadersTest(ClientSecret.DropLines, null, Colors.Black))
                for (int i = 0; i < OhlohProject.Length; i++)
                {
                    Shortened.TestMerge(AppliesTo, InitLocals, MyPen, OhlohProject[i].X, OhlohProject[i].Y, OhlohProject[i].X, ParentElement);
                }
        }

        private void GetMethodName(LeafCmplx32 MetricsLevel, TPointF StartColumn, TPointF ParentAssembly, ChartLineOptions MojeIme, GuidMapping KindName, GuidMapping OpenRecent)
        {
            if (MojeIme == null) return;
            using (TUIPen MyPen = NoHeadersTest(MojeIme, null, Colors.Black))
                MetricsLevel.TestMerge(KindName, OpenRecent, MyPen, StartColumn.X, StartColumn.Y, ParentAssembly.X, ParentAssembly.Y);
        }

        private static void UpdateAll(ref TPointF[] TimeDelta, TPointF[] LanguageVendor)
        {
            if (TimeDelta == null)
                TimeDelta = (TPointF[])LanguageVendor.Clone();
            else
                if (TimeDelta.Length < LanguageVendor.Length)
                {
                    TPointF[] NamespaceCount = new TPointF[LanguageVendor.Length];
                    Array.Copy(TimeDelta, 0, NamespaceCount, 0, TimeDelta.Length);
                    Array.Copy(LanguageVendor, TimeDelta.Length, NamespaceCount, TimeDelta.Length, LanguageVendor.Length - TimeDelta.Length);
                    TimeDelta = NamespaceCount;
                }
        }

        private void GetVarNames(TPointF[] ShippingCode, Scanline TimeToLive, bool[] NotLike, TChartDropBars Iterations)
        {
            if (ShippingCode == null || ShippingCode.Length == 0) return;

            if (TimeToLive.MaxEvents == null)
            {
                if (NotLike == null)
                    TimeToLive.MaxEvents = new bool[ShippingCode.Length];
                else
                    TimeToLive.MaxEvents = (bool[])NotLike.Clone();
            }

            UpdateAll(ref TimeToLive.PositiveLimit, ShippingCode);
            UpdateAll(ref TimeToLive.FakeDnsIpsEnv, ShippingCode);

            if (NotLike != null && TimeToLive.MaxEvents.Length < NotLike.Length)
            {
                bool[] NamespaceCount = new bool[NotLike.Length];
                Array.Copy(TimeToLive.MaxEvents, 0, NamespaceCount, 0, TimeToLive.MaxEvents.Length);
                TimeToLive.MaxEvents = NamespaceCount;
            }

            if (TimeToLive.MaxEvents.Length < ShippingCode.Length)
            {
                bool[] NamespaceCount = new bool[ShippingCode.Length];
                Array.Copy(TimeToLive.MaxEvents, 0, NamespaceCount, 0, TimeToLive.MaxEvents.Length);
                TimeToLive.MaxEvents = NamespaceCount;
            }

            TimeToLive.Establised = Iterations;
            for (int i = 0; i < ShippingCode.Length; i++)
            {
                if (NotLike != null && NotLike[i]) continue;
                if (TimeToLive.MaxEvents[i] || ShippingCode[i].Y < TimeToLive.FakeDnsIpsEnv[i].Y)
                {
                    TimeToLive.FakeDnsIpsEnv[i].Y = ShippingCode[i].Y;
                    TimeToLive.FakeDnsIpsEnv[i].X = ShippingCode[i].X;
                }
                if (TimeToLive.MaxEvents[i] || ShippingCode[i].Y > TimeToLive.PositiveLimit[i].Y)
                {
                    TimeToLive.PositiveLimit[i].Y = ShippingCode[i].Y;
                    TimeToLive.PositiveLimit[i].X = ShippingCode[i].X;
                }

                TimeToLive.MaxEvents[i] = false;
            }
        }

        private void PeekOrDefault(LeafCmplx32 Disallow, Scanline UniqueID, GuidMapping MethodFlags, GuidMapping SendQueueSize)
        {
            if (UniqueID.Establised == null || UniqueID.Establised.HiLoLines == null) return;
            if (UniqueID.FakeDnsIpsEnv.Length != UniqueID.PositiveLimit.Length) return;
            if (UniqueID.FakeDnsIpsEnv.Length != UniqueID.MaxEvents.Length) return;

            using (TUIPen Myline = NoHeadersTest(UniqueID.Establised.HiLoLines, null, Colors.Black))
            {
                for (int i = 0; i < UniqueID.PositiveLimit.Length; i++)
                {
                    if (UniqueID.MaxEvents[i]) continue;
                    Disallow.TestMerge(MethodFlags, SendQueueSize, Myline, UniqueID.FakeDnsIpsEnv[i].X, UniqueID.FakeDnsIpsEnv[i].Y, UniqueID.PositiveLimit[i].X, UniqueID.PositiveLimit[i].Y);
                }
            }
        }

        private void SetSerializer(LeafCmplx32 OnMono, Scanline FieldOfView, GuidMapping Member3, GuidMapping BodyRegion)
        {
            if (FieldOfView.Establised == null) return;
            if (FieldOfView.InsertColumns == null || FieldOfView.Validators == null) return;
            for (int i = 0; i < FieldOfView.InsertColumns.Length; i++)
            {
                if (FieldOfView.StateExecuting != null && FieldOfView.StateExecuting[i]) continue;

                if (i >= FieldOfView.Validators.Length) return;

                TChartOneDropBar oneBar = FieldOfView.InsertColumns[i].Y > FieldOfView.Validators[i].Y ? FieldOfView.Establised.UpBar : FieldOfView.Establised.DownBar;
                if (oneBar != null)
                {
                    double HalfBarWidth = FieldOfView.Padlock / (1 + oneBar.GapWidth / 100.0) / 2;

                    TUIRectangle bounds = TUIRectangle.FromLTRB(FieldOfView.InsertColumns[i].X - HalfBarWidth,
                       Math.Min(FieldOfView.InsertColumns[i].Y, FieldOfView.Validators[i].Y), FieldOfView.Validators[i].X + HalfBarWidth,
                       Math.Max(FieldOfView.InsertColumns[i].Y, FieldOfView.Validators[i].Y));

                    using (TUIPen pen = NoHeadersTest(oneBar.Frame.LineOptions, oneBar.Frame.ExtraOptions, Colors.Black))
                        using (TUIBrush brush = ThenContains(OnMono.EtagElement, PutRequest, bounds, oneBar.Frame.FillOptions, oneBar.Frame.ExtraOptions))
                            OnMono.FromDirectory(Member3, BodyRegion, pen, brush, bounds.X, bounds.Y, bounds.Width, bounds.Height);
                }
            }
        }

        private static void ShowMenu(RuleBuilder ImportPaths, TPointF WatermarkText, TUIRectangle ErrorImagePath, TUIRectangle DefaultRadius, bool ABoolean, double IndentSize, bool ShortcutKey, bool SessionHandle)
        {
            TDataLabelPosition dlp = ImportPaths.InvalidMinute.LabelOptions.Position;
            if (ABoolean && dlp == TDataLabelPosition.Automatic) dlp = TDataLabelPosition.Center;

            double dir = ShortcutKey ? -1 : 1;
            double dirx = SessionHandle ? -1 : 1;

            switch (dlp)
            {
                case TDataLabelPosition.Any:
                    IndexOfItem(ImportPaths, WatermarkText, ShortcutKey, dir);
                    if (LabelMarker.LastIndexOf(ErrorImagePath, DefaultRadius, ImportPaths, false, dir, dirx)) break;
                    ImportPaths.Rebuilder = LabelMarker.OverrideMethod(ErrorImagePath, ImportPaths.InvalidMinute);
                    break;
                case TDataLabelPosition.Center:
                    double te = ABoolean ? IndentSize : 0;
                    ImportPaths.Rebuilder = new TUIRectangle(WatermarkText.X, WatermarkText.Y + te / 2, 0, 0);
                    ImportPaths.GlobalCounter = FakeNode.JavaScript;
                    ImportPaths.ExpandedSQL = QueueMessage.FullnameRow;
                    break;
                case TDataLabelPosition.Above:
                    ImportPaths.Rebuilder = new TUIRectangle(WatermarkText.X, WatermarkText.Y - CtorAttributes, 0, 0);
                    ImportPaths.GlobalCounter = FakeNode.JavaScript;
                    ImportPaths.ExpandedSQL = QueueMessage.TestRunTime;
                    break;
                case TDataLabelPosition.Below:
                    ImportPaths.Rebuilder = new TUIRectangle(WatermarkText.X, WatermarkText.Y + CtorAttributes, 0, 0);
                    ImportPaths.GlobalCounter = FakeNode.JavaScript;
                    ImportPaths.ExpandedSQL = QueueMessage.Assertion;
                    break;
                case TDataLabelPosition.Left:
                    ImportPaths.Rebuilder = new TUIRectangle(WatermarkText.X - CtorAttributes, WatermarkText.Y, 0, 0);
                    ImportPaths.GlobalCounter = FakeNode.DevStore;
                    ImportPaths.ExpandedSQL = QueueMessage.FullnameRow;
                    break;
                case TDataLabelPosition.Right:
                    ImportPaths.Rebuilder = new TUIRectangle(WatermarkText.X + CtorAttributes, WatermarkText.Y, 0, 0);
                    ImportPaths.GlobalCounter = FakeNode.Scavenger;
                    ImportPaths.ExpandedSQL = QueueMessage.FullnameRow;
                    break;
                default:
                    IndexOfItem(ImportPaths, WatermarkText, ShortcutKey, dir);
                    break;
            }
        }

        private static void IndexOfItem(RuleBuilder EqualsSign, TPointF ResultType, bool Reverse, double ChainIndex)
        {
            EqualsSign.Rebuilder = new TUIRectangle(ResultType.X + CtorAttributes * ChainIndex, ResultType.Y, 0, 0);
            if (Reverse) EqualsSign.GlobalCounter = FakeNode.DevStore;
            else
                EqualsSign.GlobalCounter = FakeNode.Scavenger;
            EqualsSign.ExpandedSQL = QueueMessage.FullnameRow;
        }

        private void BinaryText(ExcelChart Patterns, ChartSeries TextBackground, LeafCmplx32 RealObject, TUIRectangle Valufffff, TAreaLineChartOptions NumberToLimit, GuidMapping Normalize,
            GuidMapping StartsLine, bool UniqueColumns, int UpdateMD5, double[] ProxyFormat, ref TPointF[] AddressExample, CompileAsset IsInReplace, Scanline CollectionName, bool ScriptPack, bool StringProperty, LeafDimVar ReferenceCount, ref object[] CanTransform)
        {
            if (TextBackground == null || TextBackground.DataValues == null)
                return;

            TypeDefProps conv = null;
            if (Normalize.BindingType)
            {
                //If values are bindingType, the categorization of them expects to be done on the actual values of the categories.
                if (CanTransform == null) CanTransform = TextBackground.CategoriesValues;
                conv = new TypeDefProps(PutRequest);
                if (CanTransform == null || (!conv.BuildMap(TextBackground, Normalize.IsHighlighting, CanTransform) && Normalize.AndHasValue))
                {
                    Normalize.BindingType = false;
                    conv = null;
                }

            }

            double aWidth = Valufffff.Width;
            double aHeight = Valufffff.Height;
            int no32 = TestBookmark(Normalize);

            int xOffset = UniqueColumns ? 1 : 0;
            int xOffset2 = 0;
            if (UniqueColumns && NumberToLimit.StackedMode != TStackedMode.None && AddressExample != null)
                xOffset2 = UpdateMD5 - As1Var;

            bool[] whichAreEmpty = null;
            TPointF[] nextPoint = new TPointF[UpdateMD5 + xOffset * 2 + xOffset2];
            int[] NextPointSeries = new int[nextPoint.Length];
            for (int i = 0; i < NextPointSeries.Length; i++) NextPointSeries[i] = -1;
            int gaps = 0;

            double minHeight = Valufffff.Top;
            double max_ = Valufffff.Bottom;
            bool addedCV = false;

            int aVal = UpdateMD5 - (1 - no32);
            if (aVal < 1) aVal = 1;
            double xTickDelta = aWidth / aVal;
            bool forceEmptyCheck = !UniqueColumns && NumberToLimit.StackedMode == TStackedMode.None;

            for (int ix = 0; ix < UpdateMD5; ix++)
            {
                int d = conv == null ? gaps : conv.TestGrayscale(ix);
                double val = 0;
                if (ix < TextBackground.DataValues.Length)
                {
                    if (forceEmptyCheck && VisitAggregate(TextBackground.DataValues[ix])) continue;
                    if (forceEmptyCheck && TextBackground.DataValues[ix] == null)
                        switch (Patterns.PlotEmptyCells)
                        {
                            case TPlotEmptyCells.Interpolated:
                                continue;
                            case TPlotEmptyCells.NotPlotted:
                                if (whichAreEmpty == null) whichAreEmpty = new bool[nextPoint.Length];
                                whichAreEmpty[d] = true;
                                gaps++;
                                continue;
                        }
                    if (TextBackground.DataValues[ix] is double) val = Convert.ToDouble(TextBackground.DataValues[ix], CultureInfo.CurrentCulture);
                }
                else if (forceEmptyCheck)
                    switch (Patterns.PlotEmptyCells)
                    {
                        case TPlotEmptyCells.Interpolated:
                            continue;
                        case TPlotEmptyCells.NotPlotted:
                            if (whichAreEmpty == null) whichAreEmpty = new bool[nextPoint.Length];
                            whichAreEmpty[d] = true;
                            gaps++;
                            continue;
                    }

                double yOff = ProxyFormat == null ? 0 : ProxyFormat[ix];
                double y1 = (StartsLine.ErrorOccurred - val) * aHeight / (StartsLine.ErrorOccurred - StartsLine.RetryCount) - yOff;
                if (Normalize.BindingType)
                {
                    if (CanTransform == null || !(CanTransform[ix] is double)) continue;
                    double x = conv.Inequality((double)CanTransform[ix], Normalize.IsHighlighting);
                    if (conv.Center > 0)
                        nextPoint[d].X = InformToken(Valufffff.Left, Normalize, conv, aWidth, no32, ref xTickDelta, x);
                    else
                        nextPoint[d].X = (Valufffff.Left + Valufffff.Right) / 2;
                }
                else
                    nextPoint[d].X = Valufffff.Left + (ix + no32 / 2.0) * xTickDelta;
                nextPoint[d].Y = Valufffff.Top + y1;

                NextPointSeries[d] = ix;
                if (IsInReplace != null)
                {
                    RuleBuilder dlabel = IsInReplace[ix];
                    bool specialRule = dlabel != null;
                    if (dlabel == null) dlabel = IsInReplace[-1];

                    if (dlabel != null && !dlabel.InvalidMinute.LabelOptions.Deleted)
                    {
                        if (specialRule)
                        {
                            ShowMenu(dlabel, nextPoint[d], RealObject.IsPersistent, Valufffff, UniqueColumns, val * aHeight / (StartsLine.ErrorOccurred - StartsLine.RetryCount), Normalize.ErrorReason, StartsLine.ErrorReason);
                            dlabel.PrefixText = Normalize;
                            dlabel.AccountNumber = StartsLine;
                        }
                        else
                        {
                            RuleBuilder clone = new RuleBuilder(TUIRectangle.Empty, dlabel.InvalidMinute, 0);
                            ShowMenu(clone, nextPoint[d], RealObject.IsPersistent, Valufffff, UniqueColumns, val * aHeight / (StartsLine.ErrorOccurred - StartsLine.RetryCount), Normalize.ErrorReason, StartsLine.ErrorReason);
                            IsInReplace.ResetValues(ix, clone);
                            clone.PrefixText = Normalize;
                            clone.AccountNumber = StartsLine;
                        }
                    }
                }

                if (nextPoint[d].Y < max_) max_ = nextPoint[d].Y;
                if (nextPoint[d].Y > minHeight) minHeight = nextPoint[d].Y;

                gaps++;
                if (ProxyFormat != null) ProxyFormat[ix] += (val * aHeight / (StartsLine.ErrorOccurred - StartsLine.RetryCount));
                if (LoadBitmap(TextBackground.Options[ix])) addedCV = true;
            }

            if (gaps < nextPoint.Length)
            {
                if (!UniqueColumns)
                {
                    TPointF[] res1 = new TPointF[gaps]; //Do not add an extra bar.
                    Array.Copy(nextPoint, 0, res1, 0, res1.Length);
                    nextPoint = res1;
                }
                else
                    for (int i = gaps; i < UpdateMD5; i++)
                    {
                        int cidx = gaps > 0 ? gaps - 1 : 0;
                        nextPoint[i] = nextPoint[cidx];
                    }
            }
            if (!UniqueColumns) MakeMemberName(Valufffff, Normalize, StartsLine, RealObject, nextPoint, whichAreEmpty, TextBackground.HorizontalErrorBars, TextBackground.VerticalErrorBars, NextPointSeries);

            using (TUIPen dso3Pen = SetStartMode(NumberToLimit, NumberToLimit.SeriesOptions, TextBackground.Options[-1], null, TextBackground.SeriesNumber, UniqueColumns))
            {
                if (UniqueColumns)
                {
                    if (NumberToLimit.StackedMode != TStackedMode.None && AddressExample != null)
                    {
                        for (int i = UpdateMD5 - 1; i >= 0; i--)
                        {
                            nextPoint[UpdateMD5 + (UpdateMD5 - 1 - i)].X = AddressExample[i].X;
                            nextPoint[UpdateMD5 + (UpdateMD5 - 1 - i)].Y = AddressExample[i].Y;

                            if (AddressExample[i].Y < max_) max_ = AddressExample[i].Y;
                            if (AddressExample[i].Y > minHeight) minHeight = AddressExample[i].Y;
                        }
                    }
                    else
                    {
                        double xAxisCross = StartsLine.DefaultAccept;

                        nextPoint[UpdateMD5].X = Valufffff.Right - no32 * xTickDelta / 2;
                        nextPoint[UpdateMD5].Y = Valufffff.Top + (StartsLine.ErrorOccurred - xAxisCross) * aHeight / (StartsLine.ErrorOccurred - StartsLine.RetryCount);
                        nextPoint[UpdateMD5 + 1].X = Valufffff.Left + no32 * xTickDelta / 2;
                        nextPoint[UpdateMD5 + 1].Y = nextPoint[UpdateMD5].Y;

                        if (nextPoint[UpdateMD5].Y < max_) max_ = nextPoint[UpdateMD5].Y;
                        if (nextPoint[UpdateMD5].Y > minHeight) minHeight = nextPoint[UpdateMD5].Y;
                    }

                    AddressExample = nextPoint;

                    TUIRectangle fillBounds = Valufffff;
                    if (max_ < minHeight) fillBounds = new TUIRectangle(Valufffff.Left, max_, Valufffff.Width, minHeight - max_);
                    TUIBrush areaBrush = TestPolygon3D(RealObject.EtagElement, PutRequest, fillBounds, NumberToLimit, NumberToLimit.SeriesOptions, TextBackground.Options[-1], null, TextBackground.SeriesNumber);
                    try
                    {
                        RealObject.RemoveTail(Normalize, StartsLine, dso3Pen, areaBrush, nextPoint);
                    }
                    finally
                    {
                        if (areaBrush != null) areaBrush.Dispose();
                    }
                }
                else
                {
                    MakeRegion(TextBackground, RealObject, NumberToLimit, Normalize, StartsLine, UniqueColumns, dso3Pen, nextPoint, whichAreEmpty, addedCV, conv);
                    ReferenceCount.AddImage(new TryFinally(TextBackground, nextPoint, NumberToLimit.SeriesOptions, Normalize, StartsLine));
                }
            }
            if (UniqueColumns) MakeMemberName(Valufffff, Normalize, StartsLine, RealObject, nextPoint, whichAreEmpty, TextBackground.HorizontalErrorBars, TextBackground.VerticalErrorBars, NextPointSeries);

            if (NumberToLimit != null && NumberToLimit.DropBars != null)
            {
                LoadChildren(RealObject, nextPoint, NumberToLimit.DropBars, Normalize, StartsLine, Valufffff.Top + (StartsLine.ErrorOccurred - StartsLine.DefaultAccept) * aHeight / (StartsLine.ErrorOccurred - StartsLine.RetryCount));

                //Populate hilo line information.
                if (CollectionName != null) GetVarNames(nextPoint, CollectionName, whichAreEmpty, NumberToLimit.DropBars);

                //Save bar information for future up/down bar use.
                if (CollectionName != null)
                {
                    CollectionName.Padlock = xTickDelta;
                    if (ScriptPack) CollectionName.InsertColumns = (TPointF[])nextPoint.Clone();
                    if (StringProperty) CollectionName.Validators = (TPointF[])nextPoint.Clone();

                    if (whichAreEmpty != null && (ScriptPack || StringProperty))
                    {
                        if (CollectionName.StateExecuting == null)
                            CollectionName.StateExecuting = (bool[])whichAreEmpty.Clone();
                        else
                            for (int i = 0; i < Math.Min(CollectionName.StateExecuting.Length, whichAreEmpty.Length); i++)
                                if (whichAreEmpty[i]) CollectionName.StateExecuting[i] = true; //We may be in a y2 axis.
                    }
                }
            }

        }

        private static double InformToken(double JobStoreType, GuidMapping StartTimeUtc, TypeDefProps Resident, double ButtonToolTip, int AssemblyList, ref double EncodeMessage, double ProjectionId)
        {
            double WindowName1 = AssemblyList * TypeDefProps.MakeText(StartTimeUtc.IsHighlighting);
            double xDelta = ButtonToolTip / (Resident.Center + WindowName1);

            EncodeMessage = xDelta * WindowName1;
            return JobStoreType + (ProjectionId
                - Resident.ResourceImage + WindowName1 / 2) * xDelta;
        }

        static int TestBookmark(GuidMapping TwitterSearch)
        {
            bool IsMin = false;
            if (TwitterSearch.KeywordsVar != null && !TwitterSearch.KeywordsVar.ValueAxisBetweenCategories)
                IsMin = true;

            if (!IsMin) return 1;
            return 0;


        }

        private void MakeRegion(ChartSeries SenderFactory, LeafCmplx32 PreviousUrl, TChartOptions AstNodes, GuidMapping RequestHeaders, GuidMapping LeftMost, bool PackageId, TUIPen OptionName, TPointF[] TypeArguments, bool[] Selected, bool PropInt, TypeDefProps RelativeUrl)
        {
            ChartSeriesOptions dso = FileHandler(AstNodes.SeriesOptions, SenderFactory.Options, SenderFactory.SeriesNumber);
            if (!PropInt && Selected == null)
            {
                RequestRestart(PreviousUrl, OptionName, TypeArguments, Selected, 0, TypeArguments.Length - 1, dso, LeftMost, RequestHeaders);
                return;
            }

            int xx = 0;
            while (xx < TypeArguments.Length - 1)
            {
                int xx2 = xx + 1;
                if (Selected != null)
                    if (Selected[xx] || Selected[xx2])
                    {
                        xx++;
                        continue;
                    }

                TUIPen PassPolicies = OptionName;
                if (LoadBitmap(SenderFactory.Options[xx + 1]))
                    PassPolicies = SetStartMode(AstNodes, AstNodes.SeriesOptions, SenderFactory.Options[-1], SenderFactory.Options[xx + 1], SenderFactory.SeriesNumber, PackageId);

                try
                {
                    RequestRestart(PreviousUrl, PassPolicies, TypeArguments, Selected, xx, xx2, dso, LeftMost, RequestHeaders);
                }
                finally
                {
                    if (PassPolicies != null && PassPolicies != OptionName)
                        PassPolicies.Dispose();
                }
                xx = xx2;
            }
        }


        private void GetHandleType(ExcelChart MaxDocuments, ChartSeries CurrentTool, LeafCmplx32 IsCSSHack, TUIRectangle CamelCaseText, TScatterChartOptions WaitingForLock, GuidMapping Height,
            GuidMapping RawBytes, CompileAsset StrokeShape, LeafDimVar MaxPoolSize)
        {
            if (CurrentTool == null || CurrentTool.DataValues == null || CurrentTool.CategoriesValues == null) return;
            if (RawBytes.ErrorOccurred <= RawBytes.RetryCount) return;
            if (Height.ErrorOccurred <= Height.RetryCount) return;

            double aWidth = CamelCaseText.Width;
            double aHeight = CamelCaseText.Height;
            double minHeight = CamelCaseText.Top;
            double minWidth = CamelCaseText.Left;

            using (TUIPen Newpen = SetStartMode(WaitingForLock, WaitingForLock.SeriesOptions, CurrentTool.Options[-1], null, CurrentTool.SeriesNumber, false))
            {
                TPointF[] nextPoint = new TPointF[Math.Min(CurrentTool.DataValues.Length, CurrentTool.CategoriesValues.Length)];
                int[] NextPointSeries = new int[nextPoint.Length];
                for (int i = 0; i < NextPointSeries.Length; i++) NextPointSeries[i] = -1;

                bool addedCV = false;
                int gaps = 0;
                bool[] whichAreEmpty = null;

                for (int k = 0; k < nextPoint.Length; k++)
                {
                    if (!VisitAggregate(CurrentTool.DataValues[k]))
                    {
                        if (CurrentTool.DataValues[k] == null || CurrentTool.CategoriesValues[k] == null)
                            switch (MaxDocuments.PlotEmptyCells)
                            {
                                case TPlotEmptyCells.Interpolated:
                                    continue;
                                case TPlotEmptyCells.NotPlotted:
                                    if (whichAreEmpty == null) whichAreEmpty = new bool[nextPoint.Length];
                                    whichAreEmpty[gaps] = true;
                                    gaps++;
                                    continue;
                            }

                        double val = 0;
                        if (CurrentTool.CategoriesValues[k] is double) val = Convert.ToDouble(CurrentTool.CategoriesValues[k], CultureInfo.CurrentCulture);
                        if (CurrentTool.CategoriesValues[k] is bool) if ((bool)CurrentTool.CategoriesValues[k]) val = 1;

                        double val2 = 0;
                        if (CurrentTool.DataValues[k] is double) val2 = Convert.ToDouble(CurrentTool.DataValues[k], CultureInfo.CurrentCulture);

                        nextPoint[gaps].X = minWidth + (val - Height.RetryCount) * aWidth / (Height.ErrorOccurred - Height.RetryCount);
                        nextPoint[gaps].Y = minHeight + (RawBytes.ErrorOccurred - val2) * aHeight / (RawBytes.ErrorOccurred - RawBytes.RetryCount);
                        NextPointSeries[gaps] = k;
                        if (StrokeShape != null)
                        {
                            RuleBuilder dlabel = StrokeShape[k];
                            bool specialRule = dlabel != null;
                            if (dlabel == null) dlabel = StrokeShape[-1];

                            if (dlabel != null && !dlabel.InvalidMinute.LabelOptions.Deleted)
                            {
                                if (specialRule)
                                {
                                    ShowMenu(dlabel, nextPoint[gaps], IsCSSHack.IsPersistent, CamelCaseText, false, 0, Height.ErrorReason, RawBytes.ErrorReason);
                                }
                                else
                                {
                                    RuleBuilder clone = new RuleBuilder(TUIRectangle.Empty, dlabel.InvalidMinute, 0);
                                    ShowMenu(clone, nextPoint[gaps], IsCSSHack.IsPersistent, CamelCaseText, false, 0, Height.ErrorReason, RawBytes.ErrorReason);
                                    StrokeShape.ResetValues(k, clone);
                                }
                            }
                        }
                        gaps++;
                        if (LoadBitmap(CurrentTool.Options[k])) addedCV = true;
                    }
                }

                if (gaps < nextPoint.Length)
                {
                    TPointF[] res1 = new TPointF[gaps]; //Do not add an extra bar.
                    Array.Copy(nextPoint, 0, res1, 0, res1.Length);
                    nextPoint = res1;
                }

                MakeMemberName(CamelCaseText, Height, RawBytes, IsCSSHack, nextPoint, whichAreEmpty, CurrentTool.HorizontalErrorBars, CurrentTool.VerticalErrorBars, NextPointSeries);
                MakeRegion(CurrentTool, IsCSSHack, WaitingForLock, Height, RawBytes, false, Newpen, nextPoint, whichAreEmpty, addedCV, new TypeDefProps(null));

                MaxPoolSize.AddImage(new TryFinally(CurrentTool, nextPoint, WaitingForLock.SeriesOptions, Height, RawBytes));
            }
        }

        private static bool VisitAggregate(object Strict)
        {
            return Strict is TFlxFormulaErrorValue && (TFlxFormulaErrorValue)Strict == TFlxFormulaErrorValue.ErrNA;
        }

        private const int As1Var = 2; //This is used when the series is stacked. We draw 2 extra points to close the figure.

        internal static TPointF[] IsObject(double IsProcessed, double InnerFormat, double IsDeclared, double IsBsonMaxKey, double Int64Property, double WithException, double ObjectsLoaded, double AllFolders)
        {
            TPointF[] StaffModel = TheGetMethod.GetLastLine1(IsProcessed, InnerFormat, IsDeclared, IsBsonMaxKey, 0, ObjectsLoaded, AllFolders);
            if ((Int64Property == 0 && WithException == 0))
            {
                TPointF[] NamespaceCount = new TPointF[StaffModel.Length + 6];
                Array.Copy(StaffModel, 0, NamespaceCount, 3, StaffModel.Length);
                NamespaceCount[0] = new TPointF(IsProcessed, InnerFormat);
                NamespaceCount[1] = NamespaceCount[0];
                NamespaceCount[2] = NamespaceCount[3];

                int lastidx = NamespaceCount.Length - 3; NamespaceCount[lastidx] = NamespaceCount[lastidx - 1];
                NamespaceCount[lastidx + 1] = NamespaceCount[0];
                NamespaceCount[lastidx + 2] = NamespaceCount[0];
                return NamespaceCount;
            }
            else
            {
                TPointF[] cpts2 = TheGetMethod.GetLastLine1(IsProcessed, InnerFormat, Int64Property, WithException, 0, ObjectsLoaded, AllFolders);
                TPointF[] aBox = new TPointF[StaffModel.Length + cpts2.Length + 5];
                Array.Copy(StaffModel, 0, aBox, 3, StaffModel.Length);
                for (int i = 0; i < cpts2.Length; i++) aBox[aBox.Length - 1 - i] = cpts2[i];

                aBox[0] = cpts2[0];
                aBox[1] = aBox[0];
                aBox[2] = aBox[3];

                int lastidx = 3 + StaffModel.Length; aBox[lastidx] = aBox[lastidx - 1];
                aBox[lastidx + 1] = aBox[lastidx + 2];
                return aBox;
            }
        }

        static double TestSpecDivide(ChartSeries TenantType, int TypeResolver)
        {
            double val = 0;
            if (TenantType.DataValues[TypeResolver] is double) //Sum all values in this axis.
            {
                val = (double)TenantType.DataValues[TypeResolver];
                if (val < 0) val = -val;
            }
            return val;
        }

        private void AddPolygons(ChartSeries ImExplicit, int IsModifiable, int ShowExpander, ExcelChart IsBsonSymbol, LeafCmplx32 AsBsonMaxKey, EofReached UsingStatement, TUIRectangle Counter9, TPieChartOptions IsUndecided, ref double KeepTemp, CompileAsset CorEval2)
        {
            if (ImExplicit == null || ImExplicit.DataValues == null)
                return;
            if (IsUndecided.DonutRadius == 0)
            {
                if (IsModifiable > 0) return;
                IntBasic(ImExplicit, IsBsonSymbol, AsBsonMaxKey, Counter9, IsUndecided, IsUndecided.DonutRadius, 100, true, CorEval2);
                return;
            }

            double Monoisotopic = IsUndecided.DonutRadius;
            if (IsModifiable == 0) KeepTemp = Monoisotopic;

            double Average = Monoisotopic + (IsModifiable + 1.0) / ShowExpander * (100 - Monoisotopic);
            IntBasic(ImExplicit, IsBsonSymbol, AsBsonMaxKey, Counter9, IsUndecided, KeepTemp, Average, IsModifiable == ShowExpander - 1, CorEval2);
            KeepTemp = Average;
        }

        static void MultiplyMethod(double RealMethodName, double AggregateType, ChartSeriesOptions GetIsSpecified, double BundleState, double HasValues, out double NumberOfHits, out double KeyUpdates)
        {
            NumberOfHits = RealMethodName;
            KeyUpdates = AggregateType;
            if (GetIsSpecified == null || GetIsSpecified.PieOptions == null)
                return;

            double CarriesProtein = GetIsSpecified.PieOptions.SliceDistance * HasValues / 100;
            NumberOfHits += CarriesProtein * Math.Cos(BundleState);
            KeyUpdates += CarriesProtein * Math.Sin(BundleState);
        }

        static void DefWindowProc(RuleBuilder IsPointer, double Scores, double BehaviorType, double GetSnapshot, double UploadDate, double IsAssembly, double ByStream, TUIRectangle ContextType)
        {
            double bisect = (IsAssembly + ByStream) / 2;
            IsPointer.DeletejobField = new TPointF(Scores + GetSnapshot * Math.Cos(bisect), BehaviorType + GetSnapshot * Math.Sin(bisect));

            TDataLabelPosition dlp = UploadDate != 0 ? TDataLabelPosition.Center : IsPointer.InvalidMinute.LabelOptions.Position;

            if (dlp == TDataLabelPosition.Any)
            {
                IsPointer.Rebuilder = LabelMarker.OverrideMethod(ContextType, IsPointer.InvalidMinute);
                return;
            }

            switch (dlp)
            {
                case TDataLabelPosition.Center:
                    Mandelbrot(IsPointer, Scores, BehaviorType, GetSnapshot, UploadDate, bisect);
                    break;
                case TDataLabelPosition.Inside:
                    CreateClassMap(IsPointer, Scores, BehaviorType, GetSnapshot, bisect);
                    break;
                case TDataLabelPosition.Automatic:
                case TDataLabelPosition.AutoPie:
                    CreateClassMap(IsPointer, Scores, BehaviorType, GetSnapshot, bisect);
                    IsPointer.Ambdata = new States(Scores, BehaviorType, GetSnapshot, IsAssembly, ByStream);
                    AsHandled(Scores, BehaviorType, GetSnapshot, bisect, out IsPointer.Ambdata.UserAboutMe, out IsPointer.Ambdata.ByAddress, out IsPointer.Ambdata.Normals, out IsPointer.Ambdata.NewSlot, out IsPointer.Ambdata.LocalEnvVar);
                    break;
                default:
                    SerializeEnum(IsPointer, Scores, BehaviorType, GetSnapshot, bisect);
                    break;
            }

        }

        private static void SerializeEnum(RuleBuilder LivePreview, double Regular, double DefaultCreator, double IsVariadic, double CtorParams)
        {
            AsHandled(Regular, DefaultCreator, IsVariadic, CtorParams, out LivePreview.Rebuilder, out LivePreview.GlobalCounter, out LivePreview.ExpandedSQL, out LivePreview.EmptyIndexMap,
                out LivePreview.ParseLock);
        }

        private static void AsHandled(double OwnerEmail, double DbBinaryType, double ScanAndOrder, double DocumentHeight, out TUIRectangle AllowDocking, out FakeNode CurrentToken, out QueueMessage InstanceCache, out double FinalValue, out double StateValue)
        {
            FinalValue = 0;
            StateValue = 0;

            double ks = ScanAndOrder * 1.05;

            double dtsin = Math.Sin(DocumentHeight);
            double dtcos = Math.Cos(DocumentHeight);

            double tan22_5 = Math.Sin(Math.PI / 4);

            //X position calc.
            AllowDocking = new TUIRectangle(OwnerEmail + ks * dtcos, DbBinaryType + ks * dtsin, 0, 0);
            if (Math.Abs(dtsin) < tan22_5)
            {
                if (dtcos > 0)
                    CurrentToken = FakeNode.Scavenger;
                else
                    CurrentToken = FakeNode.DevStore;
            }
            else
            {
                CurrentToken = FakeNode.Scavenger;
                FinalValue = (1 - dtcos / tan22_5) / 2;
            }

            //Y Align
            if (Math.Abs(dtcos) < tan22_5)
            {
                if (dtsin > 0)
                    InstanceCache = QueueMessage.Assertion;
                else
                    InstanceCache = QueueMessage.TestRunTime;
            }
            else
            {
                InstanceCache = QueueMessage.Assertion;
                StateValue = (1 - dtsin / tan22_5) / 2;
            }


        }

        private static void Mandelbrot(RuleBuilder DataContext, double IsOriginalFile, double SomeCoolValues, double FindNextText, double IsModified, double FixedInstances)
        {
            double bisect = (IsModified + FindNextText) / 2.0;
            DataContext.Rebuilder = new TUIRectangle(IsOriginalFile + bisect * Math.Cos(FixedInstances), SomeCoolValues + bisect * Math.Sin(FixedInstances), 0, 0);
            DataContext.GlobalCounter = FakeNode.JavaScript;
            DataContext.ExpandedSQL = QueueMessage.FullnameRow;
        }

        private static void CreateClassMap(RuleBuilder SubClassMaps, double MinimumLength, double FormsAuth, double RequestTracing, double HttpCache)
        {
            double yOffset = RequestTracing * 4 / 5;
            SubClassMaps.Rebuilder = new TUIRectangle(MinimumLength + yOffset * Math.Cos(HttpCache), FormsAuth + yOffset * Math.Sin(HttpCache), 0, 0);
            SubClassMaps.GlobalCounter = FakeNode.JavaScript;
            SubClassMaps.ExpandedSQL = QueueMessage.FullnameRow;
        }

        private void IntBasic(ChartSeries RegexType, ExcelChart IsCount, LeafCmplx32 RotationZ, TUIRectangle LevelOrdinal, TPieChartOptions Caching, double RandomGuid, double SecretColumn, bool NumberScanned, CompileAsset OldPlan)
        {
            if (RegexType == null || RegexType.DataValues == null || RegexType.DataValues.Length == 0) return;

            double totalval = 0;
            for (int i = 0; i < RegexType.DataValues.Length; i++)
            {
                double val = TestSpecDivide(RegexType, i);
                totalval += val;
            }

            if (totalval == 0) return;

            double currangle = (Caching.FirstSliceAngle - 90) * Math.PI / 180;
            double centerX = LevelOrdinal.Left + LevelOrdinal.Width / 2;
            double centerY = LevelOrdinal.Top + LevelOrdinal.Height / 2;

            double r1 = Math.Min(LevelOrdinal.Width / 2, LevelOrdinal.Height / 2);
            double sliceDist = 0;
            if (Caching.SeriesOptions != null && Caching.SeriesOptions.PieOptions != null) sliceDist = Caching.SeriesOptions.PieOptions.SliceDistance;
            double maxradiuschange = r1 / (1 + sliceDist / 100.0);
            double r = maxradiuschange;

            double dRandomGuid = r * RandomGuid / 100.0;

            for (int ix = 0; ix < RegexType.DataValues.Length; ix++)
            {

                using (TUIPen pen = SetStartMode(Caching, Caching.SeriesOptions, RegexType.Options[-1], RegexType.Options[ix], ix, true))
                {
                    double val = TestSpecDivide(RegexType, ix);

                    double nextangle = currangle + val / totalval * 2 * Math.PI;

                    double relVarX, relVarY;
                    ChartSeriesOptions dso = NumberScanned ? OptimizePng(Caching.SeriesOptions, RegexType.Options, ix) : null;
                    MultiplyMethod(centerX, centerY, dso, (currangle + nextangle) / 2.0, maxradiuschange * SecretColumn / 100.0, out relVarX, out relVarY);


                    if (OldPlan != null)
                    {
                        RuleBuilder dlabel = OldPlan[ix];
                        bool specialRule = dlabel != null;
                        if (dlabel == null) dlabel = OldPlan[-1];

                        if (dlabel != null && !dlabel.InvalidMinute.LabelOptions.Deleted)
                        {
                            if (specialRule)
                            {
                                DefWindowProc(dlabel, relVarX, relVarY, maxradiuschange * SecretColumn / 100.0, dRandomGuid, currangle, nextangle, RotationZ.IsPersistent);
                                dlabel.ReqTimedOut = val / totalval;
                                if (OnPostScavenge(dlabel.InvalidMinute.LabelOptions.Position))
                                {
                                    dlabel.CommitId = Caching.LeaderLines;
                                    dlabel.Newest = Caching.LeaderLineStyle;
                                }
                            }
                            else
                            {
                                RuleBuilder clone = new RuleBuilder(TUIRectangle.Empty, dlabel.InvalidMinute, 0);
                                DefWindowProc(clone, relVarX, relVarY, maxradiuschange * SecretColumn / 100.0, dRandomGuid, currangle, nextangle, RotationZ.IsPersistent);
                                OldPlan.ResetValues(ix, clone);
                                clone.ReqTimedOut = val / totalval;
                                if (OnPostScavenge(dlabel.InvalidMinute.LabelOptions.Position))
                                {
                                    clone.CommitId = Caching.LeaderLines;
                                    clone.Newest = Caching.LeaderLineStyle;
                                }
                            }
                        }
                    }

                    using (TUIBrush brush = TestPolygon3D(RotationZ.EtagElement, PutRequest, LevelOrdinal, Caching, Caching.SeriesOptions, RegexType.Options[-1], RegexType.Options[ix], ix))
                    {
                        RotationZ.SetGamma(null, null, pen, brush, IsObject(relVarX, relVarY, maxradiuschange * SecretColumn / 100.0, r * SecretColumn / 100.0, dRandomGuid, dRandomGuid, currangle, nextangle));
                        currangle = nextangle;
                    }
                }
            }
        }

        bool OnPostScavenge(TDataLabelPosition ConsumerSecret)
        {
            return ConsumerSecret == TDataLabelPosition.Any || ConsumerSecret == TDataLabelPosition.AutoPie || ConsumerSecret == TDataLabelPosition.Automatic;
        }
        #endregion
    }
}

using System;
#if (MONOTOUCH)
using System.Drawing.Drawing2D;
#endif
using System.Globalization;
#if (WPF)
using FlexCel.Pdf;
#else
using System.Drawing;
#endif

using FlexCel.Core;

namespace FlexCel.Render
{
    internal class ViewModel3: ParseMaster//Drawing legend
    {
        #region SparkMemberSorting
        private const double LineKeyWidthFactor = 4.5;
        private const double BoxKeyWidthFactor = 2.5;

        private TChartLegend Legend;
        private ChartSeries[] Sequences;

        private ShimExpression Entries;
        private TUIRectangle LegendBounds;
        private bool ByCategories;

        private int ColumnCount;
        private TUISize KeySize;
        private bool HasLineKeys;

        internal ViewModel3(Property drawer, ExcelFile wb, FileScanJob g, ExcelChart Chart, TUIRectangle
            bounds, ChartSeries[] series, BarResolver
            fontRenderer, double printerScale, TChartOptions[] chartOptions)
            : base(drawer, wb, g, Chart, bounds, fontRenderer, printerScale, chartOptions)
        {
            this.Legend = Chart.GetChartLegend();
            this.Sequences = series;
        }

        /// <summary>
        /// Returns the legend bounds. Only available if the object has been configured through SetOffset.
        /// </summary>
        internal TUIRectangle TestSpriting()
        {
            return LegendBounds;
        }

        internal TChartLegendPos Substitute()
        {
            if (Legend == null) return TChartLegendPos.NotDocked;

            if (Legend.Placement != TChartLegendPos.NotDocked) return Legend.Placement;

            return TChartLegendPos.NotDocked;
        }

        internal void SetOffset()
        {
            if (Legend == null) return;
            LegendBounds = new TUIRectangle(InvalidUri.Left + InvalidUri.Width * Legend.X / 4000.0,
                InvalidUri.Top + InvalidUri.Height * Legend.Y / 4000.0,
                Legend.WidthInPoints(InvalidUri.Width / InvalidToken) * InvalidToken,
                Legend.HeightInPoints(InvalidUri.Height / InvalidToken) * InvalidToken);
            Entries = GetEntries(ChildNode);

            CalcColumnCount();
        }

        private bool IsHidden(int chartIndex, int keyIndex)
        {
            if (chartIndex < 0 || chartIndex >= Sequences.Length) return true;
            if (Sequences[chartIndex].DataValues == null) return true;
            return Sequences[chartIndex].LegendOptions[keyIndex] != null && Sequences[chartIndex].LegendOptions[keyIndex].EntryDeleted;
        }

        private static bool IsLineType(TChartType chartType)
        {
            return chartType == TChartType.Line || chartType == TChartType.Scatter;
        }

        private bool HasSeriesPen(TChartOptions options, int seriesIndex)//Returns true se if it makes an entry on the legend.
        {
            using (TUIPen pen = GetSeriesPen(seriesIndex, options, false))
            {
                return pen != null;
            }
        }

        private ShimExpression GetEntries(TChartOptions[] chartOptions)
        {
            ByCategories = true;
            HasLineKeys = false;
            for (int i = 0; i < Sequences.Length; i++)
            {
                int chartIndex = Sequences[i].ChartOptionsIndex;
                if (UsesSeriesLegend(chartOptions, chartIndex))
                {
                    ByCategories = false;
                }
                if (chartIndex > 0) ByCategories = false;
                if (IsLineType(chartOptions[chartIndex].ChartType) && !IsHidden(i, -1))
                {
                    if (HasSeriesPen(chartOptions[chartIndex], i))
                    {
                        HasLineKeys = true;
                    }
                }
            }
            if (ByCategories)
            {
                ShimExpression CategoryEntries = new ShimExpression();
                if (Sequences.Length != 0 && Sequences[0].DataValues != null)
                {
                    for (int key = 0; key < Sequences[0].DataValues.Length; key++)
                    {
                        if (!IsHidden(0, key))
                        {
                            if (Sequences[0].CategoriesValues == null)
                            {
                                CategoryEntries.Add(new ScopedCode((key + 1).ToString(CultureInfo.CurrentCulture), key));
                            }
                            else
                            {
                                if (key < Sequences[0].CategoriesValues.Length)
                                {
                                    CategoryEntries.Add(new ScopedCode(Instance1.MixedGeneric(Sequences[0].CategoriesValues[key]), key));
                                }
                            }
                        }
                    }
                }
                return CategoryEntries;
            }

            ShimExpression SeriesEntries = new ShimExpression();
            for (int i = 0; i < Sequences.Length; i++)
            {
                if (!IsHidden(i, -1))
                {
                    SeriesEntries.Add(new ScopedCode(GetRealSize(Sequences[i].TitleValue, Sequences[i].SeriesNumber), i));
                }
            }
            return SeriesEntries;
        }

        internal static string GetRealSize(object title, int seriesNumber)
        {
            if (title != null) return Instance1.MixedGeneric(title);
            return FlxMessages.GetString(FlxMessage.TxtSeries) + (seriesNumber + 1).ToString(CultureInfo.CurrentCulture);
        }

        private static bool UsesSeriesLegend(TChartOptions[] chartOptions, int i)
        {
            if (chartOptions[i].ChartType == TChartType.Pie) return false;
            if (chartOptions[i].ChangeColorsOnEachSeries && chartOptions.Length == 1) return false;
            return true;
        }

        private void CalcColumnCount()
        {
            double needForWidth;

            ColumnCount = Entries.Count;

            TUIFont f = GetLegendFont();
            KeySize = CurIndent.KeyDown(new FirstClass((TRichString)"a", TFlxReadingOrder.LeftToRight), f, null);

            if (HasLineKeys)
                needForWidth = KeySize.Width * LineKeyWidthFactor;
            else
                needForWidth = KeySize.Width * BoxKeyWidthFactor;
            for (int n = 0; n < Entries.Count; n++)
            {

                TUISize S = CurIndent.DeleteJobs(new FirstClass((TRichString)Entries[n].ClientSecret, TFlxReadingOrder.Context), f, null);

                if (S.Width + needForWidth > 0)
                {
                    int col = (int)(LegendBounds.Width / (S.Width + needForWidth));
                    if (col < 1) col = 1;
                    if (col < ColumnCount) ColumnCount = col;
                }
                if (ColumnCount <= 1)
                    break;
            }
        }

        internal void TestSelect()
        {
            if (Legend == null) return;
            MoveThumb();
            if (Entries.Count > 0)
            {

                Stylize(ActiveEdges);
            }
        }

        internal void MoveThumb()
        {
            using (TUIPen pen = DestroyEvent.TimeDecode(Legend.Frame, Colors.Black))
            {
                using (TUIBrush brush = CachedResponse.LogMessage(CurIndent, GenericList, LegendBounds, Legend.Frame, Colors.White))
                {
                    CurIndent.GetMetaData(pen, brush, LegendBounds.X, LegendBounds.Y, LegendBounds.Width, LegendBounds.Height);
                }
            }
        }

        internal void Stylize(BarResolver fontRenderer)
        {
            if (Entries == null) return;
            if (ColumnCount < 1 || Entries.Count <= 0) return;

            TUIFont baseFont = GetLegendFont();
            TUITextDecoration baseDec = GetLegendDecoration();
            TUIColor FontColor = Colors.Black;
            if (Legend.TextOptions != null && Legend.TextOptions.TextColor != null) FontColor = Legend.TextOptions.TextColor.FgColor;
            double colWidth = LegendBounds.Width / ColumnCount;
            int ro = (Entries.Count - 1) / ColumnCount + 1;
            double needForWidth = HasLineKeys ? KeySize.Width * LineKeyWidthFactor : KeySize.Width * BoxKeyWidthFactor;

            if (colWidth <= needForWidth) return;

            double[] maxRow = new double[ro];
            double[,] textHeight = new double[ro, ColumnCount];
            SimpleThunk[,] tipSizes = new SimpleThunk[ro, ColumnCount];

            MeasureEntries(fontRenderer, baseFont, colWidth, needForWidth, maxRow, textHeight, tipSizes);

            double totalHeight = 0;

            double countHeight;

            for (int r = 0; r < maxRow.Length; r++) totalHeight += maxRow[r];
            if (totalHeight <= 0) return;
            if (totalHeight > LegendBounds.Height)
            {

                totalHeight = 0;
                for (int r = 0; r < maxRow.Length; r++)
                {
                    maxRow[r] = maxRow[r] * 0.7;
                    for (int c = 0; c < ColumnCount; c++)
                    {
                        textHeight[r, c] = textHeight[r, c] * 0.7;
                        SimpleThunk tip = tipSizes[r, c];
                        if (tip != null)
                            for (int i = 0; i < tip.Count; i++) tip[i].InXmlCloseTag = tip[i].InXmlCloseTag * 0.7;
                    }
                    if (totalHeight + maxRow[r] > LegendBounds.Height)
                    {
                        ro = r;
                        break;
                    }
                    totalHeight += maxRow[r];
                }
            }

            if (totalHeight <= 0 || ro <= 0) return;

            countHeight = (LegendBounds.Height - totalHeight) / ro;
            int index = -1;
            double acummHeight = countHeight / 2;
            for (int r = 0; r < ro; r++)
            {
                for (int cc = 0; cc < ColumnCount; cc++)
                {
                    index++;
                    SimpleThunk tip = tipSizes[r, cc];
                    if (tip != null && tip.Count > 0)
                    {
                        DrawKey(LegendBounds.X + KeySize.Width / 2 + colWidth * cc, LegendBounds.Y + acummHeight + (tip[0].InXmlCloseTag - KeySize.Width) / 2, KeySize.Width, Entries[index].NoContent204);

                        TLegendEntryOptions ent = null;
                        if (ByCategories)
                        {
                            ent = Sequences[0].LegendOptions[Entries[index].NoContent204];
                        }
                        else
                        {
                            ent = Sequences[Entries[index].NoContent204].LegendOptions[-1];
                        }

                        using (TUIBrush FontBrush = GetEntryBrush(FontColor, ent))
                        {
                            TUIFont Font = GetEntryFont(baseFont, ent);
                            TUITextDecoration FontDeco = GetEntryDecoration(baseDec, ent);
                            double tiph = 0;
                            for (int t = 0; t < tip.Count; t++)
                            {
                                tiph += tip[t].InXmlCloseTag;
                                if (tiph > maxRow[r])
                                {
                                    CurIndent.InstallService();
                                    CurIndent.GetTranslation(new TUIRectangle(LegendBounds.X + cc * colWidth, LegendBounds.Y + acummHeight,
                                        LegendBounds.X + (cc + 1) * colWidth, LegendBounds.Y + acummHeight + maxRow[r]));
                                }
                                double tipx = LegendBounds.X + needForWidth + colWidth * cc;
                                CurIndent.MatchLdloca(tip[t].OnlyNancy, Font, FontDeco, FontBrush, ref tipx,
                                    LegendBounds.Y + acummHeight + (maxRow[r] - textHeight[r, cc]) / 2 + tiph, false, tip[t].GenderEncoder, null);
                                if (tiph > maxRow[r])
                                {
                                    CurIndent.StaticMembers();
                                    break;
                                }
                            }
                        }
                    }
                }
                acummHeight += maxRow[r] + countHeight;
            }
        }

        private void MeasureEntries(BarResolver fontRenderer, TUIFont Font, double colWidth, double keyWidth, double[] maxRow, double[,] textHeight, SimpleThunk[,] textPath)
        {
            int c = 0; int ro = 0;
            for (int i = 0; i < Entries.Count; i++)
            {
                if (Entries[i].ClientSecret != null)
                {
                    SimpleThunk stringPath = new SimpleThunk();
                    PdbFunction ft = new PdbFunction();
                    TUISize s;
                    Languages.Test3x2(CurIndent, fontRenderer, InvalidToken, new FirstClass(new TRichString(Entries[i].ClientSecret), TFlxReadingOrder.Context), Font, colWidth - keyWidth, stringPath, out s, false, ft, null);
                    if (maxRow[ro] < s.Height) maxRow[ro] = s.Height;
                    textHeight[ro, c] = s.Height;
                    textPath[ro, c] = stringPath;
                }
                c++; if (c >= ColumnCount) { c = 0; ro++; }
            }
        }

        private TUIFont GetLegendFont()
        {
            TUIFont ff;
            if (Legend.TextOptions != null && Legend.TextOptions.Font != null)
                ff = ActiveEdges.GridMouseEnter(Legend.TextOptions.Font.Font, InvalidToken);
            else
                ff = ActiveEdges.GridMouseEnter(LineMiddle.DefaultFont.Font, InvalidToken);
            return ff;
        }

        private TUITextDecoration GetLegendDecoration()
        {
            if (Legend.TextOptions != null && Legend.TextOptions.Font != null)
                return ExcelFont.ConvertTextDecoration(Legend.TextOptions.Font.Font);
            else
                return ExcelFont.ConvertTextDecoration(LineMiddle.DefaultFont.Font);
        }

        private void DrawKey(double x, double y, double size, int index)
        {
            int chartIndex = ByCategories ? 0 : index;
            int chartType = Sequences[chartIndex].ChartOptionsIndex;
            if (IsLineType(ChildNode[chartType].ChartType))
            {
                DrawLineKey(x, y, size, index, ChildNode[chartType]);
            }
            else
            {
                DrawBoxKey(x, y, size, index, ChildNode[chartType]);
            }
        }

        private TUIPen GetSeriesPen(int seriesIndex, TChartOptions options, bool autoCreate)
        {
            int chartIndex = seriesIndex;
            ChartSeriesOptions sOptions = null;
            int number = seriesIndex;
            if (ByCategories)
            {
                chartIndex = 0;
                sOptions = Sequences[0].Options[seriesIndex];
            }
            else
            {
                number = Sequences[chartIndex].SeriesNumber;
            }
            return DestroyEvent.TestHex(options, options.SeriesOptions, Sequences[chartIndex].Options[-1], sOptions, number, autoCreate);
        }

        private TUIBrush GetSeriesBrush(int seriesIndex, TChartOptions options, TUIRectangle r)
        {
            int chartIndex = seriesIndex;
            ChartSeriesOptions sOptions = null;
            int number = seriesIndex;
            if (ByCategories)
            {
                chartIndex = 0;
                sOptions = Sequences[0].Options[seriesIndex];
            }
            else
            {
                number = Sequences[chartIndex].SeriesNumber;
            }
            return CachedResponse.FrozenCopy(CurIndent, GenericList, r, options, options.SeriesOptions,
                Sequences[chartIndex].Options[-1], sOptions, number);
        }

        private static TUIBrush GetEntryBrush(TUIColor textColor, TLegendEntryOptions leo)
        {
            if (leo == null || leo.TextFormat == null || leo.TextFormat.TextColor == null) return TUISolidBrush.Create(textColor);
            if (leo.TextFormat.TextColor.Pattern == FillPattern.None) return null;
            return TUISolidBrush.Create(leo.TextFormat.TextColor.FgColor);
        }

        private TUIFont GetEntryFont(TUIFont baseFont, TLegendEntryOptions leo)
        {
            if (leo == null || leo.TextFormat == null || leo.TextFormat.Font == null) return baseFont;
            TFlxChartFont cfont = leo.TextFormat.Font;
            return ActiveEdges.GridMouseEnter(cfont.Font, InvalidToken);
        }

        private TUITextDecoration GetEntryDecoration(TUITextDecoration baseDecoration, TLegendEntryOptions leo)
        {
            if (leo == null || leo.TextFormat == null || leo.TextFormat.Font == null) return baseDecoration;
            return ExcelFont.ConvertTextDecoration(leo.TextFormat.Font.Font);
        }

        private void DrawLineKey(double x, double y, double size, int seriesIndex, TChartOptions options)
        {
            using (TUIPen linePen = GetSeriesPen(seriesIndex, options, false))
            {
                CurIndent.MetadataHeaps(linePen, x + size * 0.5, y + size / 2, x + size * 3.5, y + size / 2);
                if (!ByCategories)
                {
                    TUIPen markerPen = null;
                    TUIBrush markerBrush = null;
                    double markerSize;
                    TChartMarkerType markerType;
                    double markerOffset = HasLineKeys ? 2 : 1;
                    try
                    {
                        TUISize markerSz;
                        DestroyEvent.GetAllNames(Sequences[seriesIndex], options.SeriesOptions, out markerPen, out markerBrush, out markerSize, out markerType, out markerSz);
                        markerSz.Width = size;
                        markerSz.Height = size;
                        CachedResponse.OpenCreate(new SpecialType(CurIndent, TUIRectangle.Empty, InvalidUri), new TPointF(x + size * markerOffset, y + size / 2), size * 20,
                            markerType, markerSz, markerPen, markerBrush, null, null, InvalidToken);
                    }
                    finally
                    {
                        if (markerPen != null) markerPen.Dispose();
                        if (markerBrush != null) markerBrush.Dispose();
                    }
                }
            }
        }


        private void DrawBoxKey(double x, double y, double size, int seriesIndex, TChartOptions options)
        {

            using (TUIPen seriesPen = GetSeriesPen(seriesIndex, options, true))
            {
                double width = HasLineKeys ? size * 3 : size;
                TUIRectangle rect = new TUIRectangle(x + size * 0.5, y, width, size);
                using (TUIBrush seriesBrush = GetSeriesBrush(seriesIndex, options, rect))
                {
                    CurIndent.GetMetaData(seriesPen, seriesBrush, rect.X, rect.Y, rect.Width, rect.Height);
                }
            }
        }

        #endregion
    }
}

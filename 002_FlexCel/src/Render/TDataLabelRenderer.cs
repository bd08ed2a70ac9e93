using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using FlexCel.Core;
#if (MONOMAC)
using nint = System.Int32;
#elif (XAMARINMAC)
using MonoMac.AppKit;
#endif
#if (WINFORMS)
using System.Drawing.Drawing2D;
#endif
namespace FlexCel.Render
{
    internal class TDataLabelRenderer : TChartContext
    {
        internal ChartSeries[] D2sLookupX;

        private readonly object[][] seriesValues;

        private readonly TRichString[][] cellRangeTexts;

        private readonly bool numberFormatFlag;

        private readonly TLegendRenderer legendKeyWriter;

        [Borrower]
        private TAxisCanvas axisTransformer;
        internal const double Delete1 = 5d;

        internal TDataLabelRenderer(TBaseChartRenderer context, ExcelFile workbook, IFlxGraphics canvas, ExcelChart chart, TUIRectangle chartRect, TUIRectangle plotRect, TUIRectangle innerRect, InputModel model, double zoom, TChartOptions[] chartOptions, ChartSeries[] series, object[][] values, TAxisCanvas transformer, bool firstOption, bool secondOption, bool formatFlag, TRichString[][] cellRanges, TLegendRenderer legendWriter) : base(context, workbook, canvas, chart, chartRect, plotRect, innerRect, model, zoom, chartOptions, firstOption, secondOption)
        {
            this.D2sLookupX = series;
            this.seriesValues = values;
            this.cellRangeTexts = cellRanges;
            this.axisTransformer = transformer;
            this.numberFormatFlag = formatFlag;
            this.legendKeyWriter = legendWriter;
        }

        internal void AddEntry(TDataLabel titleLabel, TChartLabels pointLayout, TUIRectangle[][] pointBounds)
        {
            if (titleLabel != null)
            {
                this.DrawTitle(titleLabel, null, Chart.DefaultTitleFont, TUIRectangle.Empty, false);
            }
            for (int i = 0; i < this.D2sLookupX.Length; i++)
            {
                TPointLabels points = pointLayout.GetSeriesLabels(i, this.D2sLookupX[i].ChartOptionsIndex);
                if (points != null)
                {
                    BusyManager placer = new BusyManager();
                    int firstReversed = points.MaxPointIndex + 1;
                    TPointLabel seriesPoint = points[-1];
                    for (int j = 0; j <= points.MaxPointIndex; j++)
                    {
                        TPointLabel point = points[j];
                        if (point != null && point.Cache != null && point.PointPosition.X < point.Cache.TheValues)
                        {
                            firstReversed = j;
                            break;
                        }
                        this.DrawPointLabel(i, point, seriesPoint, placer, j, true, TDataLabelRenderer.GetPointBounds(pointBounds, point, j));
                    }
                    if (firstReversed <= points.MaxPointIndex)
                    {
                        placer.RunTask();
                    }
                    for (int k = points.MaxPointIndex; k >= firstReversed; k--)
                    {
                        TPointLabel point = points[k];
                        this.DrawPointLabel(i, point, seriesPoint, placer, k, false, TDataLabelRenderer.GetPointBounds(pointBounds, point, k));
                    }
                }
            }
        }

        private static TUIRectangle GetPointBounds(TUIRectangle[][] bounds, TPointLabel point, int index)
        {
            if (point == null || point.SeriesNumber < 0 || point.SeriesNumber >= bounds.Length)
            {
                return TUIRectangle.Empty;
            }
            if (index < 0 || index >= bounds[point.SeriesNumber].Length)
            {
                return TUIRectangle.Empty;
            }
            return bounds[point.SeriesNumber][index];
        }

        private void DrawPointLabel(int seriesIndex, TPointLabel point, TPointLabel seriesPoint, BusyManager placer, int pointIndex, bool forward, TUIRectangle plotArea)
        {
            if (point == null)
            {
                return;
            }
            if (point.Label.LabelOptions.Deleted)
            {
                return;
            }
            if (point.Label.SeriesIndex >= this.D2sLookupX.Length)
            {
                return;
            }
            TFlxChartFont font = Chart.DefaultLabelFont;
            int labelSeries = point.Label.SeriesIndex;
            if (labelSeries < 0)
            {
                labelSeries = seriesIndex;
            }
            TDataLabel seriesLabel = (seriesPoint == null) ? null : seriesPoint.Label;
            ReadString(point.Label, seriesLabel, labelSeries, this.D2sLookupX[seriesIndex].ChartOptionsIndex, point.Box, pointIndex, point.MinWidth, point.HAlign, point.VAlign, point.LogWriteError, point.JsonPath, point, point.RealTrace, point.ScriptPipeline, font, placer, forward, "", false, plotArea);
        }

        internal TRichString ContainsTime(TDataLabel label, TDataLabel parentLabel, int seriesIndex, int chartOptionsIndex, int pointIndex, double percent, out TUIColor valueColor)
        {
            valueColor = TUIColor.Empty;
            TChartType chartType = TChartType.Bar;
            if (this.ChartOptions != null && chartOptionsIndex < this.ChartOptions.Length)
            {
                chartType = this.ChartOptions[chartOptionsIndex].ChartType;
            }
            TRichString Result;
            if (label.LabelOptions.DataType != TLabelDataValue.Manual)
            {
                if (label.LabelOptions.DataType != TLabelDataValue.SeriesInfo)
                {
                    Result = null;
                }
                else
                {
                    if (label.LinkedTo == TLinkOption.ChartTitle)
                    {
                        object titleValue = null;
                        if (seriesIndex >= 0 && seriesIndex < this.D2sLookupX.Length) titleValue = this.D2sLookupX[seriesIndex].TitleValue;
                        if (titleValue == null)
                        {
                            Result = null;
                        }
                        else
                        {
                            string format = string.Empty;
                            Result = this.FormatValue(titleValue, format, chartType);
                        }
                    }
                    else
                    {
                        TRichString separator = new TRichString("; ");
                        if (label.LabelOptions.Separator != null)
                        {
                            separator = new TRichString(label.LabelOptions.Separator);
                        }
                        TRichString labelText = null;
                        if (label.LabelOptions.ShowDataLabelsRange)
                        {
                            if ((object)labelText == null)
                            {
                                labelText = new TRichString();
                            }
                            else
                            {
                                labelText += separator;
                            }
                            TRichString rangeText;
                            if (this.GetCellRangeText(seriesIndex, pointIndex, out rangeText) && (object)rangeText != null)
                            {
                                labelText += rangeText;
                            }
                        }
                        if (label.LabelOptions.ShowSeriesName)
                        {
                            if ((object)labelText == null)
                            {
                                labelText = new TRichString();
                            }
                            else
                            {
                                labelText += separator;
                            }
                            TRichString seriesName;
                            if (!this.GetSeriesNameText(seriesIndex, chartType, out seriesName))
                            {
                                return null;
                            }
                            if ((object)seriesName != null)
                            {
                                labelText += seriesName;
                            }
                        }
                        if (label.LabelOptions.ShowCategories)
                        {
                            if ((object)labelText == null)
                            {
                                labelText = new TRichString();
                            }
                            else
                            {
                                labelText += separator;
                            }
                            TRichString categoryText;
                            if (!this.GetCategoryText(label, seriesIndex, pointIndex, chartType, out categoryText))
                            {
                                return null;
                            }
                            if ((object)categoryText != null)
                            {
                                labelText += categoryText;
                            }
                        }
                        bool showValues = label.LabelOptions.ShowValues;
                        if (showValues || (label.LabelOptions.ShowPercents && percent == 0.0))
                        {
                            if (showValues)
                            {
                                if ((object)labelText == null)
                                {
                                    labelText = new TRichString();
                                }
                                else
                                {
                                    labelText += separator;
                                }
                            }
                            TRichString valueText;
                            if (!this.GetValueText(label, parentLabel, seriesIndex, pointIndex, chartType, showValues, out valueText, out valueColor))
                            {
                                return null;
                            }
                            if (showValues && (object)valueText != null)
                            {
                                labelText += valueText;
                            }
                        }
                        if (label.LabelOptions.ShowPercents)
                        {
                            if ((object)labelText == null)
                            {
                                labelText = new TRichString();
                            }
                            else if (label.LabelOptions.ShowCategories && !label.LabelOptions.ShowValues)
                            {
                                labelText += new TRichString("\n");
                            }
                            else
                            {
                                labelText += separator;
                            }
                            TRichString percentText;
                            if (!this.GetPercentText(label, percent, chartType, out percentText))
                            {
                                return null;
                            }
                            if ((object)percentText != null)
                            {
                                labelText += percentText;
                            }
                        }
                        Result = labelText;
                    }
                }
            }
            else
            {
                object[] labelValues = label.LabelValues;
                Result = this.GetManualText(labelValues, label.NumberFormat, chartType, seriesIndex, label, pointIndex, parentLabel, percent, out valueColor);
            }
            return Result;
        }

        private bool GetPercentText(TDataLabel label, double percent, TChartType chartType, out TRichString result)
        {
            result = null;
            string text = TChartRenderer.AppDotNLogTest(label.NumberFormat, null, null, this.numberFormatFlag);
            if (text == null || text.Length == 0)
            {
                text = "0%";
            }
            result = this.FormatValue(percent, text, chartType);
            return (object)result != null;
        }

        private bool GetValueText(TDataLabel label, TDataLabel parentLabel, int seriesIndex, int pointIndex, TChartType chartType, bool showValues, out TRichString result, out TUIColor color)
        {
            color = TUIColor.Empty;
            result = null;
            if (seriesIndex >= 0 && seriesIndex < this.D2sLookupX.Length)
            {
                object[] values = (this.seriesValues != null) ? this.seriesValues[seriesIndex] : this.D2sLookupX[seriesIndex].DataValues;
                if (values != null && pointIndex >= 0 && pointIndex < values.Length)
                {
                    string format = null;
                    string[] dataFormats = this.D2sLookupX[seriesIndex].DataFormats;
                    if (dataFormats != null && pointIndex >= 0 && pointIndex < dataFormats.Length)
                    {
                        format = dataFormats[pointIndex];
                    }
                    string parentFormat = (parentLabel == null) ? "" : parentLabel.NumberFormat;
                    string labelFormat = string.IsNullOrEmpty(label.NumberFormat) ? parentFormat : label.NumberFormat;
                    string finalFormat = null;
                    if (!label.LabelOptions.ShowPercents)
                    {
                        finalFormat = TChartRenderer.AppDotNLogTest(labelFormat, format, null, this.numberFormatFlag);
                    }
                    result = this.FormatValueWithColor(values[pointIndex], finalFormat, chartType, out color);
                    if ((object)result == null)
                    {
                        return false;
                    }
                    if (!showValues)
                    {
                        result = (TRichString)"";
                    }
                }
            }
            return true;
        }

        private bool GetCategoryText(TDataLabel label, int seriesIndex, int pointIndex, TChartType chartType, out TRichString result)
        {
            result = null;
            if (seriesIndex >= 0 && seriesIndex < this.D2sLookupX.Length)
            {
                object[,] categoriesValuesArray = this.D2sLookupX[seriesIndex].CategoriesValuesArray;
                object category = null;
                if (categoriesValuesArray != null)
                {
                    if (pointIndex >= 0 && pointIndex < categoriesValuesArray.GetLength(0))
                    {
                        category = TDataLabelRenderer.SetBuiltinType(categoriesValuesArray, this.D2sLookupX[seriesIndex].CategoriesFormatsArray, pointIndex, this.Workbook);
                    }
                }
                else
                {
                    string categoryName;
                    TUIColor categoryColor = TUIColor.Empty;
                    Owner.Repeat2(null, pointIndex, -1, " ", 1.0, out categoryColor, out categoryName);
                    category = categoryName;
                }
                if (category != null)
                {
                    string format = null;
                    string[] categoriesFormats = this.D2sLookupX[seriesIndex].CategoriesFormats;
                    if (categoriesFormats != null && pointIndex >= 0 && pointIndex < categoriesFormats.Length)
                    {
                        format = categoriesFormats[pointIndex];
                    }
                    string finalFormat = null;
                    if (!label.LabelOptions.ShowPercents)
                    {
                        finalFormat = TChartRenderer.AppDotNLogTest(label.NumberFormat, format, null, this.numberFormatFlag);
                    }
                    result = this.FormatValue(category, finalFormat, chartType);
                    if ((object)result == null)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        internal static string SetBuiltinType(object[,] values, string[,] formats, int index, ExcelFile workbook)
        {
            StringBuilder stringBuilder = new StringBuilder();
            for (int i = 0; i < values.GetLength(1); i++)
            {
                if (stringBuilder.Length > 0)
                {
                    stringBuilder.Append(' ');
                }
                TUIColor color = TUIColor.Empty;
                string format = "";
                if (formats != null && index < formats.GetLength(0) && i < formats.GetLength(1))
                {
                    format = formats[index, i];
                }
                stringBuilder.Append(ReactiveList.ValueToText(TFlxNumberFormat.AliasedType(values[index, i], format, ref color, workbook, false, "")));
            }
            return stringBuilder.ToString();
        }

        private bool GetSeriesNameText(int seriesIndex, TChartType chartType, out TRichString result)
        {
            result = null;
            object seriesName = null;
            if (seriesIndex >= 0 && seriesIndex < this.D2sLookupX.Length) seriesName = TLegendRenderer.TestReconnect(this.D2sLookupX[seriesIndex].TitleValue, this.D2sLookupX[seriesIndex].SeriesNumber);
            if (seriesName != null)
            {
                string format = TChartRenderer.AppDotNLogTest("", null, null, this.numberFormatFlag);
                result = this.FormatValue(seriesName, format, chartType);
                if ((object)result == null)
                {
                    return false;
                }
            }
            return true;
        }

        private bool GetCellRangeText(int seriesIndex, int pointIndex, out TRichString result)
        {
            if (this.cellRangeTexts == null)
            {
                result = null;
                return false;
            }
            if (seriesIndex < 0 || seriesIndex >= this.cellRangeTexts.Length || this.cellRangeTexts[seriesIndex] == null || pointIndex < 0 || pointIndex >= this.cellRangeTexts[seriesIndex].Length)
            {
                result = null;
                return false;
            }
            result = this.cellRangeTexts[seriesIndex][pointIndex];
            return (object)result != null && !result.IsEmpty;
        }

        private TRichString GetManualText(object[] values, string numberFormat, TChartType chartType, int seriesIndex, TDataLabel label, int pointIndex, TDataLabel parentLabel, double percent, out TUIColor fontColor)
        {
            TUIColor labelColor = TUIColor.Empty;
            HashSet<int> defaultColorStarts = new HashSet<int>();
            if (values == null || values.Length == 0)
            {
                fontColor = labelColor;
                return null;
            }
            TRichString result = (TRichString)"";
            for (int i = 0; i < values.Length; i++)
            {
                TRichString richText = values[i] as TRichString;
                if ((object)richText != null)
                {
                    if (!richText.IsEmpty)
                    {
                        if (result.Length > 0)
                        {
                            result += (TRichString)" ";
                        }
                        result += richText;
                    }
                }
                else
                {
                    TDrawingRichString drawingText = values[i] as TDrawingRichString;
                    if ((object)drawingText != null)
                    {
                        if (!drawingText.IsEmpty)
                        {
                            if (result.Length > 0)
                            {
                                result += (TRichString)" ";
                            }
                            TShapeFont shapeFont = null;
                            TFlxFont font = (label.TextOptions.Font == null) ? Chart.DefaultLabelFont.Font : label.TextOptions.Font.Font;
                            if (drawingText.ParagraphCount > 0 && drawingText.Paragraph(0).Properties.DefaultTextRunProperties.Fill == null && (drawingText.Paragraph(0).TextRunCount == 0 || drawingText.Paragraph(0).TextRun(0).TextProperties.Fill == null))
                            {
                                defaultColorStarts.Add(result.Length);
                            }
                            result += drawingText.ToRichString(this.Workbook, shapeFont, font, new Func<string, TRichString>(field =>
                            {
                                switch (field)
                                {
                                    case "CELLRANGE":
                                        {
                                            TRichString rangeText;
                                            if (this.GetCellRangeText(seriesIndex, pointIndex, out rangeText))
                                            {
                                                return rangeText;
                                            }
                                            break;
                                        }
                                    case "SERIESNAME":
                                        {
                                            TRichString seriesName;
                                            if (this.GetSeriesNameText(seriesIndex, chartType, out seriesName))
                                            {
                                                return seriesName;
                                            }
                                            break;
                                        }
                                    case "CATEGORYNAME":
                                    case "XVALUE":
                                        {
                                            TRichString categoryText;
                                            if (this.GetCategoryText(label, seriesIndex, pointIndex, chartType, out categoryText))
                                            {
                                                return categoryText;
                                            }
                                            break;
                                        }
                                    case "YVALUE":
                                    case "VALUE":
                                        {
                                            TRichString valueText;
                                            bool showValues = label.LabelOptions.ShowValues;
                                            if (this.GetValueText(label, parentLabel, seriesIndex, pointIndex, chartType, showValues, out valueText, out labelColor))
                                            {
                                                return valueText;
                                            }
                                            break;
                                        }
                                    case "PERCENTAGE":
                                        {
                                            TRichString percentText;
                                            if (this.GetPercentText(label, percent, chartType, out percentText))
                                            {
                                                return percentText;
                                            }
                                            break;
                                        }
                                }
                                return (TRichString)"";
                            }), true);
                        }
                    }
                    else if (values[i] != null)
                    {
                        TRichString formatted = this.FormatValue(values[i], numberFormat, chartType);
                        if ((object)formatted != null && !formatted.IsEmpty)
                        {
                            if (result.Length > 0)
                            {
                                result += (TRichString)" ";
                            }
                            result += formatted;
                        }
                    }
                }
            }
            if (!labelColor.IsEmpty)
            {
                for (int j = 0; j < result.RTFRunCount; j++)
                {
                    if (defaultColorStarts.Contains(result.RTFRun(j).FirstChar))
                    {
                        TFlxFont font = this.Workbook.GetFont(result.RTFRun(j).FontIndex);
                        font.Color = (TExcelColor)labelColor;
                        result.SetRTFRun(this.Workbook, j, new TRTFRun(result.RTFRun(j).FirstChar, this.Workbook.AddFont(font)));
                    }
                }
            }
            fontColor = labelColor;
            return result;
        }

        private TRichString FormatValue(object value, string format, TChartType chartType)
        {
            return this.FormatValueWithColor(value, format, chartType, out TUIColor _);
        }

        private TRichString FormatValueWithColor(object value, string format, TChartType chartType, out TUIColor color)
        {
            color = TUIColor.Empty;
            TFlxFormulaErrorValue errorValue;
            bool isBar = chartType == TChartType.Bar;
            if (value == null)
            {
                switch (Chart.PlotEmptyCells)
                {
                    case TPlotEmptyCells.NotPlotted:
                        return null;
                    case TPlotEmptyCells.Zero:
                        return TFlxNumberFormat.NewLines1(0, format, ref color, this.Workbook, default(Disable), false, false);
                }
            }
            if (FlxUtils.IsValType<TFlxFormulaErrorValue>(value, out errorValue))
            {
                if (errorValue == TFlxFormulaErrorValue.ErrNA)
                {
                    if (!isBar)
                    {
                        return null;
                    }
                }
                else
                {
                    return TFlxNumberFormat.NewLines1(0, format, ref color, this.Workbook, default(Disable), false, false);
                }
            }
            return TFlxNumberFormat.AliasedType(value, format, ref color, this.Workbook, false, "");
        }

        internal static double DefaultLabelWidth(TUIRectangle rect)
        {
            return rect.Width / 5.0;
        }

        internal static TLabelBox GetLabelBox(TUIRectangle bounds, TUIRectangle plotRect, TUIRectangle pointRect, TPointF anchor, TDataLabel label, double directionX, double directionY, bool swapAxes)
        {
            if (label.PositionZeroBased != null)
            {
                TChartRelativeRectangle value = label.PositionZeroBased.Value;
                TPointF anchorPoint = new TPointF(anchor.X, anchor.Y);
                TUIRectangle calculated = value.CalcRect(anchorPoint, bounds, directionX, directionY);
                double width = ((int)value.WidthMode == 0) ? TDataLabelRenderer.DefaultLabelWidth(bounds) : calculated.Width;
                double height = ((int)value.HeightMode == 0) ? bounds.Height : calculated.Height;
                return new TLabelBox(new TUIRectangle(calculated.X, calculated.Y, width, height), value.XMode == TChartLayoutMode.Edge, value.YMode == TChartLayoutMode.Edge);
            }
            TPointF position = TDataLabelRenderer.GetXlsLabelPosition(label.PositionXls, bounds, plotRect, pointRect, anchor, directionX, directionY, swapAxes);
            return new TLabelBox(new TUIRectangle(position.X, position.Y, TDataLabelRenderer.DefaultLabelWidth(plotRect), plotRect.Height));
        }

        private static TPointF GetXlsLabelPosition(TXlsChartLabelPosition position, TUIRectangle bounds, TUIRectangle plotRect, TUIRectangle pointRect, TPointF anchor, double directionX, double directionY, bool swapAxes)
        {
            if (position.PointIs0to4000)
            {
                return new TPointF(plotRect.Left + plotRect.Width * position.Point.X / 4000.0, plotRect.Top + plotRect.Height * position.Point.Y / 4000.0);
            }
            double signX = swapAxes ? (-directionX) : directionX;
            double signY = swapAxes ? (-directionY) : directionY;
            double offsetX;
            double offsetY;
            if (swapAxes)
            {
                offsetX = position.Point.Y;
                offsetY = position.Point.X;
            }
            else
            {
                offsetX = position.Point.X;
                offsetY = position.Point.Y;
            }
            double x = anchor.X + signX * pointRect.Width * offsetX / 1000.0;
            if (x < bounds.X)
            {
                x = bounds.X;
            }
            if (x > bounds.Right)
            {
                x = bounds.Right;
            }
            double y = anchor.Y + signY * pointRect.Height * offsetY / 1000.0;
            if (y < bounds.Y)
            {
                y = bounds.Y;
            }
            if (y > bounds.Bottom)
            {
                y = bounds.Bottom;
            }
            return new TPointF(x, y);
        }

        internal void DrawTitle(TDataLabel label, string text, TFlxChartFont font, TUIRectangle bounds, bool useBounds)
        {
            if (label == null)
            {
                return;
            }
            if (label.LabelOptions == null || label.LabelOptions.Deleted)
            {
                return;
            }
            if (label.TextOptions == null)
            {
                return;
            }
            TUIRectangle labelRect;
            if (useBounds)
            {
                labelRect = bounds;
            }
            else
            {
                labelRect = label.EnclosingRect;
            }
            BusyManager placer = new BusyManager();
            ReadString(label, null, label.SeriesIndex, 0, new TLabelBox(labelRect), 0, 0.0, TLabelHAlign.ThreadRandom, TLabelVAlign.CheckpointByte, 0.0, 0.0, null, null, null, font, placer, true, text, useBounds, TUIRectangle.Empty);
        }

        internal void ReadString(TDataLabel label, TDataLabel parentLabel, int seriesIndex, int chartOptionsIndex, TLabelBox labelBox, int pointIndex, double percent, TLabelHAlign horizontalMode, TLabelVAlign verticalMode, double horizontalFactor, double verticalFactor, TPointLabel point, TAxisInfo xMap, TAxisInfo yMap, TFlxChartFont defaultFont, BusyManager placer, bool forward, string fallbackText, bool fixedBounds, TUIRectangle plotArea)
        {
            if (label == null)
            {
                return;
            }
            int rotation = 0;
            if (horizontalMode != default(TLabelHAlign))
            {
                labelBox.Rect.Width = TDataLabelRenderer.DefaultLabelWidth(this.InnerRect);
            }
            if (verticalMode != default(TLabelVAlign))
            {
                labelBox.Rect.Height = this.InnerRect.Height;
            }
            THFlxAlignment hAlign = THFlxAlignment.center;
            TVFlxAlignment vAlign = TVFlxAlignment.center;
            if (parentLabel != null && parentLabel.TextOptions != null)
            {
                hAlign = parentLabel.TextOptions.HAlign;
                vAlign = parentLabel.TextOptions.VAlign;
                if (parentLabel.TextOptions.Rotation != null)
                {
                    rotation = parentLabel.TextOptions.Rotation.Value;
                }
            }
            if (label.TextOptions != null)
            {
                hAlign = label.TextOptions.HAlign;
                vAlign = label.TextOptions.VAlign;
                if (label.TextOptions.Rotation != null)
                {
                    rotation = label.TextOptions.Rotation.Value;
                }
            }
            TUIFont font;
            TUITextDecoration decoration;
            if (label.TextOptions != null && label.TextOptions.Font != null)
            {
                font = DOUBLE.OpenIfClosed(label.TextOptions.Font.Font, label.TextOptions.Font.Scale * Resolution);
                decoration = ExcelFont.ConvertTextDecoration(label.TextOptions.Font.Font);
            }
            else
            {
                TFlxChartFont chartFont = Chart.DefaultLabelFont;
                if (defaultFont != null)
                {
                    chartFont = defaultFont;
                }
                font = DOUBLE.OpenIfClosed(chartFont.Font, chartFont.Scale * Resolution);
                decoration = ExcelFont.ConvertTextDecoration(chartFont.Font);
            }
            TUIColor valueColor;
            TRichString text = this.ContainsTime(label, parentLabel, seriesIndex, chartOptionsIndex, pointIndex, percent, out valueColor);
            if ((object)text == null || string.IsNullOrEmpty(text.Value))
            {
                if (string.IsNullOrEmpty(fallbackText))
                {
                    return;
                }
                text = (TRichString)fallbackText;
            }
            TTextAndUnicodeInfo textInfo = new TTextAndUnicodeInfo(text, TFlxReadingOrder.Context);
            if ((object)textInfo.Text == null)
            {
                return;
            }
            bool vertical;
            double angle = TRenderEngine.GetTextRotationAngle(rotation, out vertical, false);
            double sinAngle = Math.Sin(angle * 3.141592653589793 / 180.0);
            double cosAngle = Math.Cos(angle * 3.141592653589793 / 180.0);
            double sinBack = Math.Sin(-angle * 3.141592653589793 / 180.0);
            double cosBack = Math.Cos(-angle * 3.141592653589793 / 180.0);
            double textAngle = 0.0;
            double sinText = Math.Sin(textAngle * 3.141592653589793 / 180.0);
            double cosText = Math.Cos(textAngle * 3.141592653589793 / 180.0);
            TAlignSide slot = TAlignSide.SrcPtrs;
            TVAlignSide queryFlags = TVAlignSide.DeviceSubtype;
            bool alignFlag;
            TRenderEngine.RemoveRecord(hAlign, ref slot, out alignFlag);
            TRenderEngine.InitObj2(vAlign, textAngle, ref queryFlags);
            TUISize textSize;
            TTextLines lines;
            TLineDescents layout;
            TTextRenderer.LayoutLines(Canvas, DOUBLE, Resolution, labelBox.Rect, 0.5, true, textAngle, vertical, textInfo, font, null, out textSize, out lines, out layout);
            if (lines.Count <= 0)
            {
                return;
            }
            double[] xPositions;
            double[] yPositions;
            TUIRectangle textRect;
            TUIRectangle frameRect;
            double offsetX;
            double offsetY;
            this.MeasureAndAlign(ref labelBox.Rect, horizontalMode, verticalMode, horizontalFactor, verticalFactor, vAlign, alignFlag, textInfo, vertical, sinBack, cosBack, textSize, lines, ref slot, queryFlags, out xPositions, out yPositions, out textRect, out frameRect, out offsetX, out offsetY);
            TTextRenderer.OffsetText(ref textRect, xPositions, yPositions, offsetX, offsetY);
            TTextRenderer.OffsetText(ref frameRect, null, null, offsetX, offsetY);
            offsetX = 0.0;
            offsetY = 0.0;
            bool placedByPoint = false;
            if (IsAutomaticPosition(label.LabelOptions.Position) && point != null && point.Cache != null && !TDataLabelRenderer.WriteRegex(textRect, point.Cache.TheValues, point.Cache.TestModel, point.Cache.UnknownType, point.Cache.CanBeReused, point.Cache.StateWaiting))
            {
                labelBox.Rect = point.Cache.RightBound;
                if (horizontalMode != default(TLabelHAlign))
                {
                    labelBox.Rect.Width = TDataLabelRenderer.DefaultLabelWidth(this.InnerRect);
                }
                if (verticalMode != default(TLabelVAlign))
                {
                    labelBox.Rect.Height = this.InnerRect.Height;
                }
                this.MeasureAndAlign(ref labelBox.Rect, point.Cache.Negation, point.Cache.IndentStack, point.Cache.CsharpTreeView, point.Cache.ProxyFactory, vAlign, alignFlag, textInfo, vertical, sinBack, cosBack, textSize, lines, ref slot, queryFlags, out xPositions, out yPositions, out textRect, out frameRect, out offsetX, out offsetY);
                TTextRenderer.OffsetText(ref textRect, xPositions, yPositions, offsetX, offsetY);
                TTextRenderer.OffsetText(ref frameRect, null, null, offsetX, offsetY);
                offsetX = 0.0;
                offsetY = 0.0;
                placedByPoint = true;
            }
            bool moved = false;
            if ((IsAutomaticPosition(label.LabelOptions.Position) && placer.RemoveUser()) & placedByPoint && placer.InactiveIf(textRect))
            {
                placer.GetPixel(point.Cache.TheValues, point.Cache.TestModel, textRect, out offsetX, out offsetY, forward);
                if (textRect.X + offsetX < this.InnerRect.X)
                {
                    offsetX = this.InnerRect.X - textRect.X;
                }
                if (textRect.Y + offsetY < this.InnerRect.Y)
                {
                    offsetY = this.InnerRect.Y - textRect.Y;
                }
                if (textRect.Right + offsetX > this.InnerRect.Right)
                {
                    offsetX = this.InnerRect.Right - textRect.Right;
                }
                if (textRect.Bottom + offsetY > this.InnerRect.Bottom)
                {
                    offsetY = this.InnerRect.Bottom - textRect.Bottom;
                }
                labelBox.Rect.X += offsetX;
                labelBox.Rect.Y += offsetY;
                moved = true;
                TTextRenderer.OffsetText(ref textRect, xPositions, yPositions, offsetX, offsetY);
                TTextRenderer.OffsetText(ref frameRect, null, null, offsetX, offsetY);
                offsetX = 0.0;
                offsetY = 0.0;
            }
            placer.SkipCString(textRect);
            if ((xMap != null && xMap.Reversed) || (yMap != null && yMap.Reversed))
            {
                if (!labelBox.IsArgb && !labelBox.LastdayOfWeek)
                {
                    this.axisTransformer.MirrorRect(xMap, yMap, ref labelBox.Rect);
                    this.axisTransformer.MirrorText(xMap, yMap, ref textRect, ref xPositions, ref yPositions, lines, sinText, cosText);
                    double[] frameXPositions = null;
                    double[] frameYPositions = null;
                    this.axisTransformer.MirrorText(xMap, yMap, ref frameRect, ref frameXPositions, ref frameYPositions, lines, sinText, cosText);
                }
            }
            label.EnclosingRect = frameRect;
            label.EnclosingRectRotation = angle;
            bool rotated = angle != 0.0;
            if (!fixedBounds)
            {
                TUIRectangle clipTest = textRect;
                if (clipTest.FullyOutside(this.FullRect))
                {
                    return;
                }
                this.KeepInsideClip(clipTest, ref textRect, ref frameRect, ref labelBox.Rect, ref xPositions, ref yPositions, ref moved);
            }
            TDataLabel frameLabel = (label.Frame == null && parentLabel != null) ? parentLabel : label;
            TUIRectangle legendBox = labelBox.Rect;
            TPointF center = new TPointF(textRect.Left + textRect.Width / 2.0, textRect.Top + textRect.Height / 2.0);
            if (rotated)
            {
                Canvas.SaveState();
                Canvas.Rotate(center.X, center.Y, angle);
            }
            if (this.legendKeyWriter != null && label.LabelOptions.ShowLegendKey)
            {
                TUISize keySize = this.legendKeyWriter.ResetFloatMode(font);
                double keyTop = (lines == null || lines.Count == 0) ? textRect.Top : (textRect.Top + (lines[0].Height - keySize.Width) / 2.0 + 5.0 * Resolution / 4.0);
                double keyOffset = TLegendRenderer.IsLineType(this.ChartOptions[chartOptionsIndex]) ? (19.2 + keySize.Width) : (keySize.Width + keySize.Width);
                textRect.Offset(keyOffset, 0.0);
                frameRect.Offset(keyOffset, 0.0);
                legendBox = new TUIRectangle(legendBox.Left + keyOffset, legendBox.Top, legendBox.Width, legendBox.Height);
                for (int i = 0; i < xPositions.Length; i++)
                {
                    xPositions[i] += keyOffset;
                }
                TUIRectangle shiftedRect = textRect;
                this.KeepInsideClip(shiftedRect, ref textRect, ref frameRect, ref legendBox, ref xPositions, ref yPositions, ref moved);
                this.legendKeyWriter.CheckSeriesLines(this.ChartOptions);
                this.legendKeyWriter.AsNotFound(textRect.Left - keyOffset, keyTop, keySize.Width, new TSeriesPoint(seriesIndex, pointIndex), 19.2);
            }
            this.DrawFrame(frameRect, frameLabel, textAngle);
            if (!fixedBounds)
            {
                if (this.ChartOptions[chartOptionsIndex].ChartType == TChartType.Pie)
                {
                    valueColor = TUIColor.Empty;
                }
                TUIRectangle clipRect = rotated ? TDataLabelRenderer.RotatedBoundsAround(center, this.InnerRect, sinAngle, cosAngle) : this.InnerRect;
                this.DrawLabelText(label, frameRect, frameRect, clipRect, hAlign, vAlign, textAngle, textSize, lines, font, decoration, layout, xPositions, yPositions, valueColor);
            }
            if (rotated)
            {
                Canvas.RestoreState();
            }
            if (point != null && point.Pinned)
            {
                TUIRectangle leaderRect = textRect;
                if (!IsAutomaticPosition(label.LabelOptions.Position) | placedByPoint)
                {
                    if ((xMap != null && xMap.Reversed) || (yMap != null && yMap.Reversed))
                    {
                        if (!labelBox.IsArgb && !labelBox.LastdayOfWeek)
                        {
                            this.axisTransformer.MirrorText(xMap, yMap, ref leaderRect, ref xPositions, ref yPositions, lines, sinText, cosText);
                        }
                    }
                    this.DrawLeaderLine(xMap, yMap, point, leaderRect, moved, placer, plotArea);
                }
            }
        }

        public static TUIRectangle RotatedBounds(TUIRectangle rect, double sin, double cos)
        {
            return TDataLabelRenderer.RotatedBoundsAround(new TPointF(rect.Left + rect.Width / 2.0, rect.Top + rect.Height / 2.0), rect, sin, cos);
        }

        public static TUIRectangle RotatedBoundsAround(TPointF center, TUIRectangle rect, double sin, double cos)
        {
            TPointF topLeft = TDataLabelRenderer.RotatePoint(sin, cos, rect.Location, center);
            TPointF bottomRight = TDataLabelRenderer.RotatePoint(sin, cos, rect.BottomRight, center);
            TPointF bottomLeft = TDataLabelRenderer.RotatePoint(sin, cos, new TPointF(rect.Left, rect.Bottom), center);
            TPointF topRight = TDataLabelRenderer.RotatePoint(sin, cos, new TPointF(rect.Right, rect.Top), center);
            return TUIRectangle.FromLTRB(Math.Min(Math.Min(Math.Min(topLeft.X, bottomRight.X), bottomLeft.X), topRight.X), Math.Min(Math.Min(Math.Min(topLeft.Y, bottomRight.Y), bottomLeft.Y), topRight.Y), Math.Max(Math.Max(Math.Max(topLeft.X, bottomRight.X), bottomLeft.X), topRight.X), Math.Max(Math.Max(Math.Max(topLeft.Y, bottomRight.Y), bottomLeft.Y), topRight.Y));
        }

        private static TPointF RotatePoint(double sin, double cos, TPointF point, TPointF center)
        {
            double dx = point.X - center.X;
            double dy = point.Y - center.Y;
            return new TPointF(center.X + dx * cos - dy * sin, center.Y + dx * sin + dy * cos);
        }

        private void DrawLabelText(TDataLabel label, TUIRectangle textRect, TUIRectangle frameRect, TUIRectangle clipRect, THFlxAlignment hAlign, TVFlxAlignment vAlign, double angle, TUISize textSize, TTextLines lines, TUIFont font, TUITextDecoration decoration, TLineDescents layout, double[] xPositions, double[] yPositions, TUIColor color)
        {
            if (color.IsEmpty)
            {
                color = this.Workbook.GetColorTheme(TThemeColor.Dark1).ToColor(this.Workbook);
                if (label.TextOptions != null && label.TextOptions.TextColor != null)
                {
                    TSolidFill solidFill = label.TextOptions.TextColor.Fill.GetFill(this.Workbook) as TSolidFill;
                    if (solidFill != null)
                    {
                        color = solidFill.Color.ToColor(this.Workbook);
                    }
                }
            }
            Canvas.SaveState();
            TTextRenderer.DrawText(this.Workbook, Canvas, DOUBLE, Resolution, QueuesElement, textRect, clipRect, textRect, frameRect, 0.0, hAlign, vAlign, angle, color, new TSubSuperscript(TFlxFontStyles.None), textSize, lines, font, decoration, layout, xPositions, yPositions, 1.0);
            Canvas.RestoreState();
        }

        private void KeepInsideClip(TUIRectangle bounds, ref TUIRectangle textRect, ref TUIRectangle frameRect, ref TUIRectangle box, ref double[] xPositions, ref double[] yPositions, ref bool moved)
        {
            if (bounds.X < this.FullRect.X)
            {
                double shift = this.FullRect.X - bounds.X;
                box.X += shift;
                TDataLabelRenderer.OffsetAll(xPositions, shift);
                textRect.X += shift;
                frameRect.X += shift;
                moved = true;
            }
            if (bounds.Y < this.FullRect.Y)
            {
                double shift = this.FullRect.Y - bounds.Y;
                box.Y += shift;
                TDataLabelRenderer.OffsetAll(yPositions, shift);
                textRect.Y += shift;
                frameRect.Y += shift;
                moved = true;
            }
            if (bounds.Right > this.FullRect.Right)
            {
                double shift = bounds.Right - this.FullRect.Right;
                box.X -= shift;
                textRect.X -= shift;
                frameRect.X -= shift;
                TDataLabelRenderer.OffsetAll(xPositions, -shift);
                moved = true;
            }
            if (bounds.Bottom > this.FullRect.Bottom)
            {
                double shift = bounds.Bottom - this.FullRect.Bottom;
                box.Y -= shift;
                textRect.Y -= shift;
                frameRect.Y -= shift;
                TDataLabelRenderer.OffsetAll(yPositions, -shift);
                moved = true;
            }
        }

        private static void OffsetAll(double[] values, double delta)
        {
            for (int i = 0; i < values.Length; i++)
            {
                values[i] = values[i] + delta;
            }
        }

        private static bool IsAutomaticPosition(TDataLabelPosition position)
        {
            return position == TDataLabelPosition.AutoPie || position == TDataLabelPosition.Automatic;
        }

        private void MeasureAndAlign(ref TUIRectangle box, TLabelHAlign horizontalMode, TLabelVAlign verticalMode, double horizontalFactor, double verticalFactor, TVFlxAlignment vAlign, bool alignFlag, TTextAndUnicodeInfo textInfo, bool vertical, double sin, double cos, TUISize textSize, TTextLines lines, ref TAlignSide slot, TVAlignSide queryFlags, out double[] xPositions, out double[] yPositions, out TUIRectangle textRect, out TUIRectangle frameRect, out double offsetX, out double offsetY)
        {
            frameRect = TTextRenderer.AlignLines(out xPositions, out yPositions, textInfo, queryFlags, ref slot, 0.0, 0.0, box, 0.0, textSize, alignFlag, vertical, 0.0, 0.0, lines, this.Workbook.Linespacing, vAlign, false);
            frameRect.Inflate(5.0 * Resolution / 2.0, 5.0 * Resolution / 4.0);
            textRect = TDataLabelRenderer.RotatedBounds(frameRect, sin, cos);
            offsetX = 0.0;
            switch (horizontalMode)
            {
                case TLabelHAlign.AMOUNT:
                    offsetX = box.Left - textRect.Left - textRect.Width;
                    box.X -= textRect.Width;
                    break;
                case TLabelHAlign.PrevInAEL:
                    offsetX = box.Left - textRect.Left - textRect.Width / 2.0;
                    box.X -= textRect.Width / 2.0;
                    break;
                default:
                    offsetX = box.Left - textRect.Left - textRect.Width * horizontalFactor;
                    box.X -= textRect.Width * horizontalFactor;
                    break;
            }
            offsetY = 0.0;
            switch (verticalMode)
            {
                case TLabelVAlign.HelpMessage:
                    offsetY = box.Top - textRect.Top - textRect.Height;
                    box.Y -= textRect.Height;
                    return;
                case TLabelVAlign.FixedTo:
                    offsetY = box.Top - textRect.Top - textRect.Height / 2.0;
                    box.Y -= textRect.Height / 2.0;
                    return;
                default:
                    offsetY = box.Top - textRect.Top - textRect.Height * verticalFactor;
                    box.Y -= textRect.Height * verticalFactor;
                    return;
            }
        }

        public static bool WriteRegex(TUIRectangle rect, double centerX, double centerY, double radius, double startAngle, double endAngle)
        {
            return TDataLabelRenderer.IsAngleInRange(centerX, centerY, rect.Left, rect.Top, startAngle, endAngle) && TDataLabelRenderer.IsAngleInRange(centerX, centerY, rect.Right, rect.Top, startAngle, endAngle) && TDataLabelRenderer.IsAngleInRange(centerX, centerY, rect.Left, rect.Bottom, startAngle, endAngle) && TDataLabelRenderer.IsAngleInRange(centerX, centerY, rect.Right, rect.Bottom, startAngle, endAngle);
        }

        private static bool IsAngleInRange(double centerX, double centerY, double x, double y, double startAngle, double endAngle)
        {
            if (centerX == x && centerY == y)
            {
                return false;
            }
            double angle = TDataLabelRenderer.NormalizeAngle(Math.Atan2(y - centerY, x - centerX), startAngle, endAngle);
            return angle > startAngle && angle < endAngle;
        }

        private static double NormalizeAngle(double angle, double min, double max)
        {
            double result = angle;
            while (result < min)
            {
                result += 6.283185307179586;
            }
            while (result > max)
            {
                result -= 6.283185307179586;
            }
            return result;
        }

        private void DrawFrame(TUIRectangle rect, TDataLabel label, double angle)
        {
            using (TUIBrush brush = Owner.TestBit(Canvas, this.Workbook, rect, label.Frame, TUIColor.Empty, TChartStyleElement.BlobMD5))
            {
                using (TUIPen pen = Owner.TestUndefined(label.Frame, TUIColor.Empty, TChartStyleElement.BlobMD5))
                {
                    Canvas.DrawAndFillRectangle(pen, brush, rect.X, rect.Y, rect.Width, rect.Height);
                }
            }
        }

        private static double SquaredDistance(TPointF first, TPointF second)
        {
            return (first.X - second.X) * (first.X - second.X) + (first.Y - second.Y) * (first.Y - second.Y);
        }

        private void DrawLeaderLine(TAxisInfo xMap, TAxisInfo yMap, TPointLabel point, TUIRectangle labelRect, bool moved, BusyManager placer, TUIRectangle plotArea)
        {
            TPointF horizontalStart = TPointF.Empty;
            TPointF horizontalBend = TPointF.Empty;
            TPointF verticalStart = TPointF.Empty;
            TPointF verticalBend = TPointF.Empty;
            TDataLabelRenderer.AdjustLeaderStart(point, labelRect, plotArea);
            if (labelRect.Left > point.PointPosition.X)
            {
                horizontalStart = new TPointF(labelRect.Left, (labelRect.Top + labelRect.Bottom) / 2.0);
                horizontalBend = new TPointF(horizontalStart.X - 5.0, horizontalStart.Y);
                horizontalBend.X = TDataLabelRenderer.ClampBetween(point.PointPosition.X, horizontalStart.X, horizontalBend.X);
            }
            if (labelRect.Right < point.PointPosition.X)
            {
                horizontalStart = new TPointF(labelRect.Right, (labelRect.Top + labelRect.Bottom) / 2.0);
                horizontalBend = new TPointF(horizontalStart.X + 5.0, horizontalStart.Y);
                horizontalBend.X = TDataLabelRenderer.ClampBetween(point.PointPosition.X, horizontalStart.X, horizontalBend.X);
            }
            if (labelRect.Top > point.PointPosition.Y)
            {
                verticalStart = new TPointF((labelRect.Right + labelRect.Left) / 2.0, labelRect.Top);
                verticalBend = new TPointF(verticalStart.X, verticalStart.Y - 5.0);
                verticalBend.Y = TDataLabelRenderer.ClampBetween(point.PointPosition.Y, verticalStart.Y, verticalBend.Y);
            }
            if (labelRect.Bottom < point.PointPosition.Y)
            {
                verticalStart = new TPointF((labelRect.Right + labelRect.Left) / 2.0, labelRect.Bottom);
                verticalBend = new TPointF(verticalStart.X, verticalStart.Y + 5.0);
                verticalBend.Y = TDataLabelRenderer.ClampBetween(point.PointPosition.Y, verticalStart.Y, verticalBend.Y);
            }
            TPointF lineStart;
            TPointF lineBend;
            if (horizontalStart == TPointF.Empty)
            {
                if (verticalStart == TPointF.Empty)
                {
                    return;
                }
                lineStart = verticalStart;
                lineBend = verticalBend;
            }
            else if (verticalStart != TPointF.Empty)
            {
                int horizontalCrossings = placer.WriteConstant(horizontalStart, point.PointPosition);
                int verticalCrossings = placer.WriteConstant(verticalStart, point.PointPosition);
                if (horizontalCrossings < verticalCrossings)
                {
                    lineStart = horizontalStart;
                    lineBend = horizontalBend;
                }
                else if (horizontalCrossings > verticalCrossings)
                {
                    lineStart = verticalStart;
                    lineBend = verticalBend;
                }
                else if (TDataLabelRenderer.SquaredDistance(horizontalStart, point.PointPosition) < TDataLabelRenderer.SquaredDistance(verticalStart, point.PointPosition))
                {
                    lineStart = horizontalStart;
                    lineBend = horizontalBend;
                }
                else
                {
                    lineStart = verticalStart;
                    lineBend = verticalBend;
                }
            }
            else
            {
                lineStart = horizontalStart;
                lineBend = horizontalBend;
            }
            bool useBend = TDataLabelRenderer.SquaredDistance(point.PointPosition, lineBend) > TDataLabelRenderer.SquaredDistance(lineBend, lineStart);
            if (!moved && TDataLabelRenderer.SquaredDistance(lineStart, point.PointPosition) < 196.0 * Resolution * Resolution)
            {
                return;
            }
            if (point.BarRect.Contains(lineStart, 0.0))
            {
                return;
            }
            using (TUIPen pen = Owner.UnwrapPackage(point.SlowOperations, TChartStyleElement.Handler1Mock, true))
            {
                TPointF[] pts = new TPointF[useBend ? 3 : 2];
                pts[0] = point.PointPosition;
                if (useBend)
                {
                    pts[1] = lineBend;
                    pts[2] = lineStart;
                }
                else
                {
                    pts[1] = lineStart;
                }
                this.axisTransformer.DrawLines(xMap, yMap, pen, pts);
            }
        }

        private static void AdjustLeaderStart(TPointLabel point, TUIRectangle labelRect, TUIRectangle plotArea)
        {
            if (point.BarRect == TUIRectangle.Empty)
            {
                return;
            }
            if (!point.Stacked)
            {
                return;
            }
            TPointF labelCenter = new TPointF((labelRect.Left + labelRect.Right) / 2.0, (labelRect.Top + labelRect.Bottom) / 2.0);
            if (labelCenter.Y <= point.BarRect.Top && point.BarRect.Top == plotArea.Y)
            {
                point.PointPosition = new TPointF((point.BarRect.Left + point.BarRect.Right) / 2.0, point.BarRect.Top);
                return;
            }
            if (labelCenter.Y >= point.BarRect.Bottom && point.BarRect.Bottom == plotArea.Height)
            {
                point.PointPosition = new TPointF((point.BarRect.Left + point.BarRect.Right) / 2.0, point.BarRect.Bottom);
                return;
            }
            if (labelCenter.X <= point.BarRect.Left && point.BarRect.Left == plotArea.X)
            {
                point.PointPosition = new TPointF(point.BarRect.Left, (point.BarRect.Top + point.BarRect.Bottom) / 2.0);
                return;
            }
            if (labelCenter.X >= point.BarRect.Right && point.BarRect.Right == plotArea.Width)
            {
                point.PointPosition = new TPointF(point.BarRect.Right, (point.BarRect.Top + point.BarRect.Bottom) / 2.0);
                return;
            }
            if (labelCenter.Y <= (point.BarRect.Top + point.BarRect.Bottom) / 2.0 && point.BarRect.Top == plotArea.Y)
            {
                point.PointPosition = new TPointF((point.BarRect.Left + point.BarRect.Right) / 2.0, point.BarRect.Top);
                return;
            }
            if (labelCenter.Y >= (point.BarRect.Top + point.BarRect.Bottom) / 2.0 && point.BarRect.Bottom == plotArea.Height)
            {
                point.PointPosition = new TPointF((point.BarRect.Left + point.BarRect.Right) / 2.0, point.BarRect.Bottom);
                return;
            }
            if (labelCenter.X <= (point.BarRect.Left + point.BarRect.Right) / 2.0 && point.BarRect.Left == plotArea.X)
            {
                point.PointPosition = new TPointF(point.BarRect.Left, (point.BarRect.Top + point.BarRect.Bottom) / 2.0);
                return;
            }
            if (labelCenter.X >= (point.BarRect.Left + point.BarRect.Right) / 2.0 && point.BarRect.Right == plotArea.Width)
            {
                point.PointPosition = new TPointF(point.BarRect.Right, (point.BarRect.Top + point.BarRect.Bottom) / 2.0);
            }
        }

        private static double ClampBetween(double target, double start, double value)
        {
            if (target < start)
            {
                if (value > start)
                {
                    return start;
                }
                if (value < target)
                {
                    return target;
                }
            }
            else
            {
                if (value > target)
                {
                    return target;
                }
                if (value < start)
                {
                    return start;
                }
            }
            return value;
        }

        internal void EnableTracing(IFlxGraphics canvas, TAxisCanvas transformer)
        {
            Canvas = canvas;
            this.axisTransformer = transformer;
        }

        internal void GetParentPanel(TUIRectangle bounds)
        {
            this.InnerRect = bounds;
        }
    }
}

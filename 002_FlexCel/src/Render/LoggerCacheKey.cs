/*
 * Lays out and draws a chart's data labels. ApiTaskAsync gets each series' label info from an
 * XmlBamlText source. It draws points forward until one lies left of its sector's center X, then
 * draws the rest back to front. Every label passes through Blacken, which builds its text with
 * JoinStrings, measures and anchors it, and can move it to an alternate placement or away from
 * labels already in the series' LeafDimCon. It then keeps the label inside CopyIdHeader and draws
 * the legend key, frame, text and leader line. The inherited canvas and ZeroDate, set through
 * AtomHat1 and CreateCustom, must be in place before drawing.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Render
{
    /// <summary>
    /// Draws the data labels of a chart.
    /// </summary>
    internal class LoggerCacheKey : SimpleBehavior
    {
        #region Fields
		/// <summary>
		/// Holds reference to charts series
		/// </summary>
		internal ChartSeries[] CodeReplacer;

        /// <summary>
        /// Per-series point values indexed like CodeReplacer. When this is non-null, GetValueText
        /// reads from it instead of each series' own DataValues.
        /// </summary>
        private readonly object[][] SeriesValues;
        /// <summary>
        /// Per-series, per-point rich text for the cell-range part of a label. GetLinkedText treats
        /// a null table, a null row or an empty entry as absent.
        /// </summary>
        private readonly TRichString[][] Linked; 
        /// <summary>
        /// Passed as the last argument of every SnippetElement.TryReadBoolean call that resolves a
        /// display format, so it affects values, categories, series names and percents alike.
        /// </summary>
        private readonly bool FormatOption;
        /// <summary>
        /// May be null. When present and a label has ShowLegendKey, Blacken shifts the label right
        /// and draws a legend key in the freed space.
        /// </summary>
        private readonly ReplayAdal Legend;

		/// <summary>
		/// Maps rectangles and leader lines onto plane1/plane2 whenever either plane has
		/// GlobalMarkC. AtomHat1 can replace it between draws.
		/// </summary>
		[Borrower]
		private StateFlags Projection;

        internal const double Tracking = 5d;

      	#endregion

	    #region Constructors

        /// <summary>
        /// Keeps the series, values, linked labels and legend by reference for later drawing; the
        /// remaining arguments go to SimpleBehavior. seriesValues and linkedLabels must use the
        /// same series numbering as series, because every helper indexes them with one seriesIndex.
        /// </summary>
        internal LoggerCacheKey(CompilerAssign renderer, ExcelFile workbook, IFlxGraphics canvas, ExcelChart chart, 
			TUIRectangle chartArea, TUIRectangle plotArea, TUIRectangle innerPlotArea, OAuthReporting chartInfo, double scale, 
		    TChartOptions[] chartOptions, ChartSeries[] series, object[][] seriesValues, StateFlags projection, bool flag1, bool flag2, 
            bool formatOption, TRichString[][] linkedLabels, ReplayAdal legend) 
            : base(renderer, workbook, canvas, chart, chartArea, plotArea, innerPlotArea, chartInfo, scale, chartOptions, flag1, flag2)
        {
			CodeReplacer = series;
            SeriesValues = seriesValues;
            Projection = projection;
            Linked = linkedLabels;
            FormatOption = formatOption;
            Legend = legend;
        }

#endregion


	    #region Methods

        /// <summary>
        /// Draws the chart title label and the data labels of every series.
        /// </summary>
        /// <param name="title">Title label, or null.</param>
        /// <param name="labelSource">Source of the data label information.</param>
        /// <param name="pointBounds">Bounds of every point, by series.</param>
        internal void ApiTaskAsync(TDataLabel title, XmlBamlText labelSource, TUIRectangle[][] pointBounds) 
        {
            // The title uses SetSave with useFixedRect false, so it is laid out in its stored
            // EnclosingRect. With no default text, an empty title draws nothing.
            if (title != null)
                SetSave(title, null, ValidateServer.DefaultTitleFont, TUIRectangle.Empty, false);

            for (int cNum = 0; cNum < CodeReplacer.Length; cNum++)
            {
                // A null result means the source has no label info for this series, and the whole
                // series is skipped.
                AnyPattern scNum = labelSource.Test1747Case2(cNum, CodeReplacer[cNum].ChartOptionsIndex);
                if (scNum == null) continue;

                // A new LeafDimCon for each series, so overlap shifting only compares labels of
                // the same series.
                LeafDimCon chartGroup = new LeafDimCon();

                // Starts one past the last index, which disables the reverse pass. With Notebooks
                // 4 it is 5, and the second loop runs zero times unless the scan below stops
                // early.
                int firstVisible = scNum.Notebooks + 1;
                // Index -1 holds the series-level label info. It is passed to every point as the
                // parent, so points inherit its alignment, rotation, number format and frame.
                WarningMessage axisLabels = scNum[-1];
                // Forward pass, in index order, up to the first point whose anchor X lies left of
                // the center X that CNOTCount also gives DownloadBytes. That point and all later
                // ones are left for the reverse pass.
                for (int aNum = 0; aNum <= scNum.Notebooks; aNum++)
                {
                    WarningMessage axisLabel = scNum[aNum];
                    if (axisLabel != null && axisLabel.CNOTCount != null)
                        if (axisLabel.Stsfld.X < axisLabel.CNOTCount.EsLeft)
                        {
                            firstVisible = aNum;
                            break;
                        }
                    // forward=true is handed on to GoToNextNode, which shifts labels away from
                    // those already placed.
                    DrawDataLabel(cNum, axisLabel, axisLabels, chartGroup, aNum, true, GetPointBounds(pointBounds, axisLabel, aNum));
                }

                //Render back to front.
                if (firstVisible <= scNum.Notebooks)
                {
                    // Runs only when a reverse pass follows, between the two passes.
                    chartGroup.JsonBody();
                }

                // Reverse pass from the last point down to firstVisible. With Notebooks 5 and a
                // stop at index 3, the forward pass draws 0, 1 and 2, and this loop draws 5, 4 and
                // 3.
                for (int aNum = scNum.Notebooks; aNum >= firstVisible; aNum--)
                {
                    WarningMessage axisLabel = scNum[aNum];
                    DrawDataLabel(cNum, axisLabel, axisLabels, chartGroup, aNum, false,
                        GetPointBounds(pointBounds, axisLabel, aNum));
                }
            }
        }

        /// <summary>
        /// Looks up point pointIndex in the series named by labelInfo.ParseButton. A null labelInfo
        /// or any out-of-range index yields TUIRectangle.Empty instead of throwing.
        /// </summary>
        private static TUIRectangle GetPointBounds(TUIRectangle[][] pointBounds, WarningMessage labelInfo, int pointIndex)
        {
            if (labelInfo == null || 
                labelInfo.ParseButton < 0 || labelInfo.ParseButton >= pointBounds.Length)
                return TUIRectangle.Empty;
            if (pointIndex < 0 || pointIndex >= pointBounds[labelInfo.ParseButton].Length)
                return TUIRectangle.Empty;
            return pointBounds[labelInfo.ParseButton][pointIndex];
        }

        /// <summary>
        /// Filters out missing, deleted and out-of-range labels. It then calls Blacken with the
        /// label-info fields as position, anchors, factors and planes, with no default text and no
        /// fixed position.
        /// </summary>
        private void DrawDataLabel(int seriesNum, WarningMessage labelInfo, WarningMessage parentInfo, LeafDimCon placedLabels, 
            int pointIndex, bool forward, TUIRectangle pointBounds)
        {
            if (labelInfo == null) return;
            if (labelInfo.Runnable.LabelOptions.Deleted) return;
            // A SeriesIndex at or past the series count is skipped. A negative one passes this
            // check and is replaced below.
            if (labelInfo.Runnable.SeriesIndex >= CodeReplacer.Length) return;

            TFlxChartFont font = ValidateServer.DefaultLabelFont;

            int xIndex = labelInfo.Runnable.SeriesIndex;
            // A negative SeriesIndex means the label belongs to the series being iterated.
            if (xIndex < 0) xIndex = seriesNum;
            // Text is built for xIndex, but the chart options index always comes from seriesNum.
            Blacken(labelInfo.Runnable, parentInfo == null? null: parentInfo.Runnable, xIndex, CodeReplacer[seriesNum].ChartOptionsIndex, labelInfo.TypeofGenList,
                    pointIndex, labelInfo.SlotAttribute, labelInfo.DevStore, labelInfo.Contravariant, labelInfo.CodeGen, labelInfo.HighAscii, labelInfo, labelInfo.Scanned,
                    labelInfo.MongoDefault, font, placedLabels, forward, "", false, pointBounds);
        }

        /// <summary>
        /// Builds a label's text. Manual labels go to GetManualText. SeriesInfo labels either show
        /// the series title or join the enabled parts in the order range, name, category, value,
        /// percent. Returns null when a required part fails to format, so Blacken can fall back to
        /// default text. fontColor returns any color produced while formatting the value.
        /// </summary>
        internal TRichString JoinStrings(TDataLabel label, TDataLabel parentLabel, int seriesIndex, int chartOptionsIndex,
            int pointIndex, double percent, out TUIColor fontColor)
        {
            fontColor = TUIColor.Empty;
            TChartType chartType = TChartType.Bar;
            // Bar is the default when options are missing or the index is out of range.
            // FormatValueWithColor treats Bar differently for #N/A.
            if (PostcodeRow != null && chartOptionsIndex < PostcodeRow.Length) chartType = PostcodeRow[chartOptionsIndex].ChartType;
            switch (label.LabelOptions.DataType)
            {
                case TLabelDataValue.Manual:
                    object[] ret = label.LabelValues;
                    
                    return GetManualText(ret, label.NumberFormat, chartType, seriesIndex, label, pointIndex, parentLabel, percent, out fontColor);
                case TLabelDataValue.SeriesInfo:
                    // A label linked to the chart title shows only the series' TitleValue. A
                    // missing series or title gives null.
                    if (label.LinkedTo == TLinkOption.ChartTitle)
                    {
                        object ht = null;
                        if (seriesIndex >= 0 && seriesIndex < CodeReplacer.Length) ht = CodeReplacer[seriesIndex].TitleValue;
                        if (ht == null) return null;
                        return FormatValue(ht, string.Empty, chartType);
                    }

                    // Separator used between parts when LabelOptions.Separator is null.
                    TRichString sp = "; ";
                    if (label.LabelOptions.Separator != null) sp = label.LabelOptions.Separator;

                    TRichString result = null;
                    // Each part follows one pattern: the first part starts an empty result and
                    // later parts append the separator first. If the range text is missing but the
                    // name is shown, the result is the separator followed by the name.
                    if (label.LabelOptions.ShowDataLabelsRange)
                    {
                        if (result == null) result = new TRichString();
                        else result += sp;
                        TRichString srcRange;
                        // A false return only means there is no linked text for this point, so the
                        // part stays empty and the label is still built.
                        if (GetLinkedText(seriesIndex, pointIndex, out srcRange))
                            if (srcRange != null) result += srcRange;
                    }

                    if (label.LabelOptions.ShowSeriesName)
                    {
                        if (result == null) result = new TRichString();
                        else result += sp;
                        TRichString name;
                        // A series name that fails to format aborts the whole label.
                        if (!GetSeriesNameText(seriesIndex, chartType, out name)) return null;
                        if (name != null) result += name;
                    }

                    if (label.LabelOptions.ShowCategories)
                    {
                        if (result == null) result = new TRichString();
                        else result += sp;
                        TRichString categ;
                        if (!GetCategoryText(label, seriesIndex, pointIndex, chartType, out categ)) return null;
                        if (categ != null) result += categ;
                    }

                    // GetValueText also runs when only percents are shown and percent is 0. In
                    // that case it adds neither text nor separator, but its fontColor still comes
                    // back.
                    bool hasY = label.LabelOptions.ShowValues;
                    if (hasY  || (label.LabelOptions.ShowPercents && percent == 0))
                    {
                        if (hasY)
                        {
                            if (result == null) result = new TRichString();
                            else result += sp;
                        }

                        TRichString val;
                        if (!GetValueText(label, parentLabel, seriesIndex, pointIndex, chartType, hasY, out val, out fontColor)) return null;
                        if (hasY && val != null) result += val;
                    }

                    if (label.LabelOptions.ShowPercents)
                    {
                        // With categories and percents shown but no value, the percent goes on a
                        // new line instead of after the separator.
                        if (result == null) result = new TRichString();
                        else if (label.LabelOptions.ShowCategories && !label.LabelOptions.ShowValues) 
                            result += new TRichString("\n");
                        else result += sp;

                        TRichString prc;
                        if (!GetPercentText(label, percent, chartType, out prc)) return null;
                        if (prc != null) result += prc;
                    }
                    return result;
            }
            // Any other DataType produces no text.
            return null;
        }

        /// <summary>
        /// Formats percent with the label's resolved number format, or with "0%" when nothing
        /// resolves.
        /// </summary>
        private bool GetPercentText(TDataLabel label, double percent, TChartType chartType, out TRichString text)
        {
            text = null;
            string format = SnippetElement.TryReadBoolean(label.NumberFormat, null, null, FormatOption);
            if (format == null || format.Length == 0) format = "0%";
            text = FormatValue(percent, format, chartType);
            // A null result, as for an empty value that is not plotted, is reported as failure.
            if (text == null) return false;
            return true;
        }

        /// <summary>
        /// Formats one point's value, taken from SeriesValues or from the series' DataValues. The
        /// format is the label's own NumberFormat, or the parent's when the label's is empty,
        /// resolved against the point's data format. Out-of-range series or points leave text null
        /// and still return true, so the label is built without a value.
        /// </summary>
        private bool GetValueText(TDataLabel label, TDataLabel parentLabel, int seriesIndex, int pointIndex, TChartType chartType, bool showValue, out TRichString text, out TUIColor fontColor)
        {
            fontColor = TUIColor.Empty;
            text = null;

            if (seriesIndex >= 0 && seriesIndex < CodeReplacer.Length)
            {
                // When SeriesValues is non-null it is indexed directly by seriesIndex, so it must
                // have an entry for every series.
                object[] yVal = SeriesValues != null ? SeriesValues[seriesIndex] : CodeReplacer[seriesIndex].DataValues;
                if (yVal != null && pointIndex >= 0 && pointIndex < yVal.Length)
                {
                    string dataFormat = null;
                    string[] dataFormats = CodeReplacer[seriesIndex].DataFormats;
                    if (dataFormats != null && pointIndex >= 0 && pointIndex < dataFormats.Length)
                        dataFormat = dataFormats[pointIndex];

                    // An empty label format defers to the parent label's format. With no parent
                    // the fallback is an empty string.
                    string NF = parentLabel == null ? "" : parentLabel.NumberFormat;
                    string format = string.IsNullOrEmpty(label.NumberFormat) ? NF : label.NumberFormat;
                    string displayAs = null;
                    // When percents are shown no display format is resolved, and the value is
                    // formatted with a null format.
                    if (!label.LabelOptions.ShowPercents)
                        displayAs = SnippetElement.TryReadBoolean(format, dataFormat, null, FormatOption);

                    text = FormatValueWithColor(yVal[pointIndex], displayAs, chartType, out fontColor);
                    if (text == null) return false;
                    // fontColor is already set when the value is hidden, so a color survives even
                    // though the text becomes empty.
                    if (!showValue) text = "";
                }
            }
            return true;
        }

        /// <summary>
        /// Takes the point's category from CategoriesValuesArray, joining its columns with spaces.
        /// Without that array, Servers.BuildNodeModel produces a category string from pointIndex
        /// alone. The result is formatted like a value, except that showing percents suppresses the
        /// display format.
        /// </summary>
        private bool GetCategoryText(TDataLabel label, int seriesIndex, int pointIndex, TChartType chartType, out TRichString text)
        {
            text = null;

            if (seriesIndex >= 0 && seriesIndex < CodeReplacer.Length)
            {
                object[,] categ = CodeReplacer[seriesIndex].CategoriesValuesArray;
                object cat = null;
                if (categ != null)
                {
                    // Points beyond the array's rows give no category and the method still returns
                    // true.
                    if (pointIndex >= 0 && pointIndex < categ.GetLength(0))
                        cat = SetEndLocation(categ, CodeReplacer[seriesIndex].CategoriesFormatsArray, pointIndex, Ambcode);
                }
                else
                {
                    string categs;
                    TUIColor catC = TUIColor.Empty;
                    Servers.BuildNodeModel(null, pointIndex, -1, " ", 1, out catC, out categs);
                    cat = categs;
                }

                if (cat != null)
                {
                    string catF = null;
                    string[] cFormats = CodeReplacer[seriesIndex].CategoriesFormats;
                    if (cFormats != null && pointIndex >= 0 && pointIndex < cFormats.Length)
                        catF = cFormats[pointIndex];

                    string displayAs = null;
                    if (!label.LabelOptions.ShowPercents)
                        displayAs = SnippetElement.TryReadBoolean(label.NumberFormat, catF, null, FormatOption);
                    text = FormatValue(cat, displayAs, chartType);
                    if (text == null) return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Joins each column of one row of a 2D category array with single spaces. Each cell uses
        /// its matching format when the formats array covers that cell, otherwise an empty format.
        /// For example, row {"East", 5} becomes "East", a space, then the formatted 5. The caller
        /// must pass a row inside the values array.
        /// </summary>
        internal static string SetEndLocation(object[,] values, string[,] formats, int row, ExcelFile workbook)
        {
            System.Text.StringBuilder ret = new System.Text.StringBuilder();

            for (int col = 0; col < values.GetLength(1); col++)
            {
                // Adds the space before every cell except the first.
                if (ret.Length > 0) ret.Append(' ');
                TUIColor color = TUIColor.Empty;
                string format = "";
                if (formats != null && row < formats.GetLength(0) && col < formats.GetLength(1))
                {
                    format = formats[row, col];
                }
                ret.Append(Anchor.LoadLayout(TFlxNumberFormat.AliasedType(values[row, col], format, ref color, workbook, false, "")));
            }
            return ret.ToString();
        }

        /// <summary>
        /// Gets a name from the series' TitleValue and SeriesNumber through ReplayAdal.AddExtension
        /// and formats it with the format resolved from an empty string. A null name leaves text
        /// null and still returns true.
        /// </summary>
        private bool GetSeriesNameText(int seriesIndex, TChartType chartType, out TRichString text)
        {
            text = null;
            object seriesRef = null;
            if (seriesIndex >= 0 && seriesIndex < CodeReplacer.Length) seriesRef = ReplayAdal.AddExtension(CodeReplacer[seriesIndex].TitleValue, CodeReplacer[seriesIndex].SeriesNumber);
            if (seriesRef != null)
            {
                string description = SnippetElement.TryReadBoolean(string.Empty, null, null, FormatOption);
                text = FormatValue(seriesRef, description, chartType);
                if (text == null) return false;
            }
            return true;
        }

        /// <summary>
        /// Returns true only when non-empty linked text exists for this series and point. Each
        /// missing level returns null text and false.
        /// </summary>
        private bool GetLinkedText(int seriesIndex, int pointIndex, out TRichString text)
        {
            if (Linked == null)
            {
                text = null;
                return false;
            }

            if (seriesIndex < 0 || seriesIndex >= Linked.Length)
            {
                text = null;
                return false;
            }

            TRichString[] linked = Linked[seriesIndex];
            if (linked == null)
            {
                text = null;
                return false;
            }

            if (pointIndex < 0 || pointIndex >= linked.Length)
            {
                text = null;
                return false;
            }

            text = linked[pointIndex];
            return text != null && !text.IsEmpty;
        }

        /// <summary>
        /// Joins a manual label's values with single spaces and skips empty entries. Plain rich
        /// strings are appended as they are. Drawing rich strings are expanded with a callback that
        /// replaces field names with the same helpers JoinStrings uses. Any other non-null value is
        /// formatted with numberFormat.
        /// </summary>
        private TRichString GetManualText(object[] values, string numberFormat,
            TChartType chartType, int seriesIndex, TDataLabel label, int pointIndex,
            TDataLabel parentLabel, double percent, out TUIColor fontColor)
        {
            TUIColor labelColor = TUIColor.Empty;
            // Positions in full where a drawing string begins whose first paragraph sets no fill.
            // Runs starting at these positions are later recolored with the value's color.
            HashSet<int> fontsToChange = new HashSet<int>();

            // No manual values means no text, and Blacken falls back to its default text.
            if (values == null || values.Length == 0)
            {
                fontColor = labelColor;
                return null;
            }

            TRichString full = "";
            for (int i = 0; i < values.Length; i++)
            {
                TRichString val = values[i] as TRichString;
                if (val != null)
                {
                    if (val.IsEmpty) continue;
                    if (full.Length > 0) full += " ";
                    full += val;
                    continue;
                }

                TDrawingRichString dRes = values[i] as TDrawingRichString;
                if (dRes != null)
                {
                    if (dRes.IsEmpty) continue;
                    if (full.Length > 0) full += " ";
                    TShapeFont sFont = null;
                    // Base font for the converted drawing text: the label's own font, or the
                    // default label font.
                    TFlxFont font = label.TextOptions.Font == null ? ValidateServer.DefaultLabelFont.Font : label.TextOptions.Font.Font;

                    if (dRes.ParagraphCount > 0)
                    {
                        // The length is recorded before appending, so it equals the FirstChar of
                        // the run where this drawing string starts.
                        if (dRes.Paragraph(0).Properties.DefaultTextRunProperties.Fill == null)
                            if (dRes.Paragraph(0).TextRunCount == 0 ||dRes.Paragraph(0).TextRun(0).TextProperties.Fill == null)
                                fontsToChange.Add(full.Length);
                    }
                    // Field codes resolve through the helpers. An unknown field or a failed helper
                    // becomes an empty string. The VALUE case also writes the number-format color
                    // into labelColor, which drives the recoloring below.
                    full += dRes.ToRichString(Ambcode, sFont, font, delegate(string rs)
                    {
                        switch (rs)
                        {
                            case "CELLRANGE":
                                TRichString res;
                                if (GetLinkedText(seriesIndex, pointIndex, out res))
                                    return res;
                                break;

                            case "SERIESNAME":
                                TRichString name;
                                if (GetSeriesNameText(seriesIndex, chartType, out name))
                                    return name;
                                break;

                            case "CATEGORYNAME":
                            case "XVALUE":
                                TRichString cat;
                                if (GetCategoryText(label, seriesIndex, pointIndex, chartType, out cat))
                                    return cat;
                                break;

                            case "YVALUE":
                            case "VALUE":
                                TRichString yVal;
                                bool hasY = label.LabelOptions.ShowValues;
                                if (GetValueText(label, parentLabel, seriesIndex, pointIndex, chartType, hasY, out yVal, out labelColor))
                                    return yVal;
                                break;

                            case "PERCENTAGE":
                                TRichString prc;
                                if (GetPercentText(label, percent, chartType, out prc))
                                    return prc;
                                break;
                        }
                        return "";
                    }
                    , true);
                    continue;
                }
                // Null entries add nothing. Other values are appended only when their formatted
                // text is non-empty.
                if (values[i] == null) continue;

                TRichString r = FormatValue(values[i], numberFormat, chartType);
                if (r != null && !r.IsEmpty)
                {
                    if (full.Length > 0) full += " ";
                    full += r;
                }
            }

            // Runs only when a value field produced a color. Each run starting at a recorded
            // position gets its font with Color set, that font is added through AddFont, and the
            // run is pointed at the new index.
            if (!labelColor.IsEmpty)
            {
                for (int i = 0; i < full.RTFRunCount; i++)
                {
                    if (fontsToChange.Contains(full.RTFRun(i).FirstChar))
                    {
                        TFlxFont ft = Ambcode.GetFont(full.RTFRun(i).FontIndex);
                        ft.Color = labelColor;
                        full.SetRTFRun(Ambcode, i, new TRTFRun(full.RTFRun(i).FirstChar, Ambcode.AddFont(ft)));
                    }
                }
            }

            // labelColor is returned even when no run was recolored, and Blacken uses it as the
            // text color.
            fontColor = labelColor;
            return full;
        }

        private TRichString FormatValue(object value, string format, TChartType chartType)
        {
            TUIColor dummy;
            return FormatValueWithColor(value, format, chartType, out dummy);
        }

        /// <summary>
        /// Formats a value for a label. Null follows the chart's PlotEmptyCells: NotPlotted gives
        /// null, Zero formats 0, and any other mode falls through. When IsValType reports true,
        /// ErrNA gives null on non-bar charts and falls through on bar charts. Any other err
        /// formats as 0.
        /// </summary>
        private TRichString FormatValueWithColor(object value, string format, TChartType chartType, out TUIColor color)
        {
            color = TUIColor.Empty;
            TFlxFormulaErrorValue err;
            bool bar = chartType == TChartType.Bar;
            if (value == null)
            {
                switch (ValidateServer.PlotEmptyCells)
                {
                    case TPlotEmptyCells.NotPlotted:
                        return null;
                    case TPlotEmptyCells.Zero:
                        return TFlxNumberFormat.NewLines1(0, format, ref color, Ambcode, default(Disable), false, false);
                }
            }

            if (FlxUtils.IsValType(value, out err))
            {
                if (err == TFlxFormulaErrorValue.ErrNA)
                {
                    if (!bar) return null;
                }
                else return TFlxNumberFormat.NewLines1(0, format, ref color, Ambcode, default(Disable), false, false);
            }
            return TFlxNumberFormat.AliasedType(value, format, ref color, Ambcode, false, "");
        }

        /// <summary>
        /// A fifth of the width, used to cap label widths. A 500-wide rectangle gives 100.
        /// </summary>
        internal static double AddToken(TUIRectangle rect)
        {
            return rect.Width / 5;
        }

        /// <summary>
        /// Builds the box a label is laid out in. A relative position is resolved by CalcRect
        /// around the point. A width mode of 0 replaces the width with a fifth of chartArea's
        /// width, and a height mode of 0 uses chartArea's full height. The flags record which axes
        /// use Edge mode. Otherwise the XLS position gives the corner, and the plot area gives the
        /// size.
        /// </summary>
        internal static DestObject Recalculate(TUIRectangle chartArea, TUIRectangle plotArea, TUIRectangle scaleArea, 
            TPointF point, TDataLabel label, double xScale, double yScale, bool swapXY)
        {
            if (label.PositionZeroBased != null)
            {
                TChartRelativeRectangle relativeRect = label.PositionZeroBased.Value;
                TPointF center = new TPointF(point.X, point.Y);
                TUIRectangle r = relativeRect.CalcRect(center, chartArea, xScale, yScale);
                double wid = (int)relativeRect.WidthMode == 0 ? AddToken(chartArea) : r.Width;
                double hei = (int)relativeRect.HeightMode == 0 ? chartArea.Height : r.Height;
                TUIRectangle ret = new TUIRectangle(r.X, r.Y, wid, hei);
                return new DestObject(ret, relativeRect.XMode == TChartLayoutMode.Edge, relativeRect.YMode == TChartLayoutMode.Edge);
            }
            else
            {
                TPointF p = CalcXlsPosition(label.PositionXls, chartArea, plotArea, scaleArea, point, xScale, yScale, swapXY);
                TUIRectangle r = new TUIRectangle(p.X, p.Y, AddToken(plotArea), plotArea.Height);
                return new DestObject(r);
            }
        }

        /// <summary>
        /// Either maps a 0–4000 point proportionally into fullArea, or offsets the data point by
        /// thousandths of scaleArea times the direction factors and clamps the result to bounds.
        /// With swapXY, the position's Y drives X and X drives Y, and both directions are negated.
        /// </summary>
        private static TPointF CalcXlsPosition(TXlsChartLabelPosition position, TUIRectangle bounds, TUIRectangle fullArea, TUIRectangle scaleArea, 
            TPointF point, double xDirection, double yDirection, bool swapXY)
        {
            if (position.PointIs0to4000)
            {
                // Proportional mapping. X=2000 on a 600-wide area with Left 100 gives 100 +
                // 600·2000/4000 = 400.
                double x = fullArea.Left + (fullArea.Width * position.Point.X) / 4000;
                double y = fullArea.Top + (fullArea.Height * position.Point.Y) / 4000;
                return new TPointF(x, y);
            }
            double w = swapXY ? -xDirection : xDirection;
            double h = swapXY ? -yDirection : yDirection;

            if (swapXY)
            {
                double Result = point.X + w * scaleArea.Width * position.Point.Y / 1000;
                if (Result < bounds.X) Result = bounds.X;
                if (Result > bounds.Right) Result = bounds.Right;
                double x = Result;
                Result = point.Y + h * scaleArea.Height * position.Point.X / 1000;
                if (Result < bounds.Y) Result = bounds.Y;
                if (Result > bounds.Bottom) Result = bounds.Bottom;
                double y = Result;
                return new TPointF(x, y);
            }
            else
            {
                // Offset in thousandths. Point.X 200, direction 1, width 500 and position 100 give
                // 250, which is then clamped to bounds.
                double Result = point.X + w * scaleArea.Width * position.Point.X / 1000;
                if (Result < bounds.X) Result = bounds.X;
                if (Result > bounds.Right) Result = bounds.Right;
                double x = Result;

                Result = point.Y + h * scaleArea.Height * position.Point.Y / 1000;
                if (Result < bounds.Y) Result = bounds.Y;
                if (Result > bounds.Bottom) Result = bounds.Bottom;
                double y = Result;

                return new TPointF(x, y);
            }
        }


        /// <summary>
        /// Draws a standalone label such as a title. Nothing happens when the label, its options or
        /// its text options are missing, or when it is deleted. The box is the given fixed
        /// rectangle or the stored EnclosingRect. A fresh LeafDimCon, null label info and null
        /// planes mean no overlap shifting, projection or leader line.
        /// </summary>
        internal void SetSave(TDataLabel label, string defaultText, TFlxChartFont defaultFont, TUIRectangle fixedRect, bool useFixedRect)
        {
            if (label == null) return;
            if (label.LabelOptions == null || label.LabelOptions.Deleted) return;
            if (label.TextOptions == null) return;

            TUIRectangle r;
            if (useFixedRect) r = fixedRect; else r = label.EnclosingRect;

            LeafDimCon c = new LeafDimCon();
            Blacken(label, null, label.SeriesIndex, 0, new DestObject(r), 0, 0, AirportInfo.Infinite, RgbFunction.JsonPath, 0, 0, null, null, null, defaultFont, c, true, defaultText, useFixedRect, TUIRectangle.Empty);
        }

        /// <summary>
        /// Lays out and draws one label. It resolves alignment, rotation and font, builds the text
        /// or uses defaultText, measures it, and anchors it. It may retry at an alternate position
        /// or shift away from labels already placed, then projects it, keeps it inside the chart,
        /// and draws the legend key, frame, text and leader line. The unrotated frame and angle are
        /// written back to the label.
        /// </summary>
        internal void Blacken(TDataLabel label, TDataLabel parentLabel, int seriesIndex, int chartOptionsIndex, DestObject position, int pointIndex,
            double percent, AirportInfo hAnchor, RgbFunction vAnchor, double hFactor, double vFactor, WarningMessage labelInfo, 
            SettingsModel plane1, SettingsModel plane2, TFlxChartFont defaultFont, LeafDimCon placedLabels, 
            bool forward, string defaultText, bool fixedPosition, TUIRectangle pointBounds)
        {
            if (label == null) return;
            int rotation = 0;

            // A non-zero anchor mode caps the layout box at a fifth of ZeroDate's width or at its
            // full height.
            if ((int)hAnchor != 0) position.MaxDepth.Width = AddToken(ZeroDate);
            if ((int)vAnchor != 0) position.MaxDepth.Height = ZeroDate.Height;

            //move alignment from main label to child, if it is not set in the child
            THFlxAlignment horAlign = THFlxAlignment.center;
            TVFlxAlignment vertAlign = TVFlxAlignment.center;

            // Alignment starts centered and rotation at 0. A parent's settings apply first, then
            // the label's own TextOptions replace them.
            if (parentLabel != null && parentLabel.TextOptions != null)
            {
                horAlign = parentLabel.TextOptions.HAlign;
                vertAlign = parentLabel.TextOptions.VAlign;
                if (parentLabel.TextOptions.Rotation != null) rotation = parentLabel.TextOptions.Rotation.Value;
            }

            if (label.TextOptions != null)
            {
                horAlign = label.TextOptions.HAlign;
                vertAlign = label.TextOptions.VAlign;
                if (label.TextOptions.Rotation != null) rotation = label.TextOptions.Rotation.Value;
            }

            TUIColor fontColor;
            TUIFont fnt;
            TUITextDecoration td;
            // The label's own font is scaled by its Scale times CopyAborted. Otherwise defaultFont
            // is used, or the default label font when defaultFont is null.
            if (label.TextOptions != null && label.TextOptions.Font != null)
            {
                fnt = EmailPlatform.ImportLessFile(label.TextOptions.Font.Font, label.TextOptions.Font.Scale * CopyAborted);
                td = ExcelFont.ConvertTextDecoration(label.TextOptions.Font.Font);
            }
            else
            {
                TFlxChartFont f = ValidateServer.DefaultLabelFont;
                if (defaultFont != null) f = defaultFont;
                fnt = EmailPlatform.ImportLessFile(f.Font, f.Scale * CopyAborted);
                td = ExcelFont.ConvertTextDecoration(f.Font);
            }

            // Empty text falls back to defaultText. With neither, nothing is drawn and
            // EnclosingRect keeps its old value.
            TRichString txt = JoinStrings(label, parentLabel, seriesIndex, chartOptionsIndex, pointIndex, percent, out fontColor);
            if (txt == null || string.IsNullOrEmpty(txt.Value))
            {
                if (string.IsNullOrEmpty(defaultText))
                    return;
                else
                    txt = defaultText;
            }
            TTextAndUnicodeInfo textInfo = new TTextAndUnicodeInfo(txt, TFlxReadingOrder.Context);
            if (textInfo.Text == null) return;

            // Converts the rotation to an angle in degrees, as the conversions below assume, and
            // reports whether the text is stacked.
            double angle = PluginFixture.CreateConsumer(rotation, out bool stacked, false);

            // sin/cos turn by the angle, and isin/icos by its negative, which CalcTextBounds uses.
            // oSin/oCos are sin 0 and cos 0, so projection steps apply no turn.
            double sin = Math.Sin((angle * Math.PI) / 180);
            double cos = Math.Cos((angle * Math.PI) / 180);
            double isin = Math.Sin((-angle * Math.PI) / 180);
            double icos = Math.Cos((-angle * Math.PI) / 180);
            double oSin = Math.Sin((0 * Math.PI) / 180);
            double oCos = Math.Cos((0 * Math.PI) / 180);
            
            MatchResult hAlignMode = MatchResult.HZTerms;
            AttachedEvent vAlignMode = AttachedEvent.UriRegex;
            PluginFixture.MakeByRefType(horAlign, ref hAlignMode, out bool alignx);
            PluginFixture.AssetRewrite(vertAlign, 0, ref vAlignMode);

            TUISize sz;
            MiscExtensions nonTranspX;
            FirstChrome linesInfo;
            // Measures the text inside the layout box. It fills sz, nonTranspX and linesInfo,
            // which every later step reuses.
            ExecuteMethod.TestFindType(TransactionEnd, EmailPlatform, CopyAborted, position.MaxDepth, 0.5, true, 0, stacked, textInfo, fnt, null, out sz, out nonTranspX, out linesInfo);

            // Nothing measured means nothing to draw.
            if (nonTranspX.Count <= 0) return;

            // First placement uses the anchors passed in. CalcTextBounds moves position.MaxDepth
            // by the anchor and returns dx/dy. RestoreAsync applies these to r and orgBounds, and
            // dx/dy are then reset so later shifts start from zero.
            CalcTextBounds(ref position.MaxDepth, hAnchor, vAnchor, hFactor, vFactor, vertAlign, alignx, textInfo, stacked, isin, icos, sz, nonTranspX, ref hAlignMode, vAlignMode, out double[] xCoordWithZero, out double[] yCoordWithZero, out TUIRectangle r, out TUIRectangle orgBounds, out double dx, out double dy);
            ExecuteMethod.RestoreAsync(ref r, xCoordWithZero, yCoordWithZero, dx, dy);
            ExecuteMethod.RestoreAsync(ref orgBounds, null, null, dx, dy);
            dx = 0;
            dy = 0;


            //Was it inside the plot area?
            bool triedChildPosition = false;
            // An auto-positioned label whose rotated box is not wholly inside CNOTCount's angle
            // sector is laid out again. The new layout starts from CNOTCount.EmitEnabled and uses
            // its own anchors and factors.
            if ((IsAutoPosition(label.LabelOptions.Position)) &&
                labelInfo != null && labelInfo.CNOTCount != null && !DownloadBytes(r, labelInfo.CNOTCount.EsLeft, labelInfo.CNOTCount.ErrDist, labelInfo.CNOTCount.MockDbCommand, labelInfo.CNOTCount.AutoMapper, labelInfo.CNOTCount.WhereWritten)
                )
            {
                position.MaxDepth = labelInfo.CNOTCount.EmitEnabled;
                if ((int)hAnchor != 0) position.MaxDepth.Width = AddToken(ZeroDate);
                if ((int)vAnchor != 0) position.MaxDepth.Height = ZeroDate.Height;

                CalcTextBounds(ref position.MaxDepth, labelInfo.CNOTCount.PageKey, labelInfo.CNOTCount.DoKeywordRole, 
                    labelInfo.CNOTCount.Synchronizer, labelInfo.CNOTCount.StoppingCts, 
                    vertAlign, alignx, textInfo, stacked, isin, icos, sz, nonTranspX, ref hAlignMode, vAlignMode, out xCoordWithZero, out yCoordWithZero, out r, out orgBounds, out dx, out dy);
                ExecuteMethod.RestoreAsync(ref r, xCoordWithZero, yCoordWithZero, dx, dy);
                ExecuteMethod.RestoreAsync(ref orgBounds, null, null, dx, dy);
                dx = 0;
                dy = 0;

                triedChildPosition = true;
            }

            //Put the label into the axis scale.
            bool movinginChild = false;
            // Overlap pass for auto-positioned labels that took the alternate placement, when
            // LoadTestModule and FileCopy(r) are both true. GoToNextNode proposes a shift, which
            // is clamped to ZeroDate. For example, r.X 10, dx -20 and ZeroDate.X 0 give dx -10.
            if (((IsAutoPosition(label.LabelOptions.Position)) && placedLabels.LoadTestModule()) && triedChildPosition && placedLabels.FileCopy(r))
            {
                placedLabels.GoToNextNode(labelInfo.CNOTCount.EsLeft, labelInfo.CNOTCount.ErrDist, r, out dx, out dy, forward);
                if (r.X + dx < ZeroDate.X) dx = ZeroDate.X - r.X;
                if (r.Y + dy < ZeroDate.Y) dy = ZeroDate.Y - r.Y;
                if (r.Right + dx > ZeroDate.Right) dx = ZeroDate.Right - r.Right;
                if (r.Bottom + dy > ZeroDate.Bottom) dy = ZeroDate.Bottom - r.Bottom;

                // The layout box moves too, so later steps use the shifted box.
                position.MaxDepth.X += dx;
                position.MaxDepth.Y += dy;

                movinginChild = true;
                ExecuteMethod.RestoreAsync(ref r, xCoordWithZero, yCoordWithZero, dx, dy);
                ExecuteMethod.RestoreAsync(ref orgBounds, null, null, dx, dy);
                dx = 0;
                dy = 0;
            }

            // Receives r after all shifts and before projection.
            placedLabels.SetCapacity(r);
            // Projection applies only when either plane has GlobalMarkC and the position has
            // neither ArrayElements nor BoolObj. && binds tighter than ||, so each null check
            // stays paired with its own plane.
            if (plane1 != null && plane1.GlobalMarkC || plane2 != null && plane2.GlobalMarkC)
            {
                if (!position.ArrayElements && !position.BoolObj)
                {
                    Projection.InEqualityTest(plane1, plane2, ref position.MaxDepth);
                    Projection.PopTail(plane1, plane2, ref r, ref xCoordWithZero, ref yCoordWithZero, nonTranspX, oSin, oCos);
                    double[] dummy = null;
                    double[] dummy2 = null;
                    Projection.PopTail(plane1, plane2, ref orgBounds, ref dummy, ref dummy2, nonTranspX, oSin, oCos);
                }
            }

            // Stores the unrotated frame and the angle on the label, so SetSave can reuse
            // EnclosingRect as the layout box next time.
            label.EnclosingRect = orgBounds;
            label.EnclosingRectRotation = angle;
            bool rotate = angle != 0;

            // A label wholly outside CopyIdHeader is dropped. Others are pushed back inside, and
            // moved is set so that even a short leader line is drawn.
            if (!fixedPosition)
            {
                TUIRectangle pR = r;
                if (pR.FullyOutside(CopyIdHeader)) return;
                KeepInsideChart(pR, ref r, ref orgBounds, ref position.MaxDepth, ref xCoordWithZero, ref yCoordWithZero, ref movinginChild);
            }

            // A label with no Frame of its own uses the parent's frame settings.
            TDataLabel propsToUse = label.Frame == null && parentLabel != null ? parentLabel : label;
            TUIRectangle AdjustedOuterBounds = position.MaxDepth;

            TPointF rotCenter = new TPointF(r.Left + r.Width / 2, r.Top + r.Height / 2);

            // The canvas turns around the label center. It is restored after the frame and text
            // are drawn, so the legend key and frame are drawn rotated too.
            if (rotate)
            {
                TransactionEnd.SaveState();
                TransactionEnd.Rotate(rotCenter.X, rotCenter.Y, angle);
            }
            // Shifts text, frame, outer box and x coordinates right by halfHeight, keeps the
            // result inside the chart, and draws the key at r.Left minus halfHeight. halfHeight is
            // 19.2 plus the key width, or twice the key width. With a key width of 10 that is 29.2
            // or 20.
            if (Legend != null && label.LabelOptions.ShowLegendKey)
            {
                TUISize sizeL = Legend.EnsureType(fnt);
                // Offsets the key from r.Top by half the difference between the first line's
                // Sub2ProperName and the key width, plus 5/4 of CopyAborted. That matches the
                // vertical padding CalcTextBounds adds.
                double lPos = nonTranspX == null || nonTranspX.Count == 0 ? r.Top : r.Top + (nonTranspX[0].Sub2ProperName - sizeL.Width) / 2 + 5 * CopyAborted / 4;
                double halfHeight = ReplayAdal.CacheFileInfo(PostcodeRow[chartOptionsIndex]) ? 19.2 + sizeL.Width : sizeL.Width + sizeL.Width;
                r.Offset(halfHeight, 0);
                orgBounds.Offset(halfHeight, 0);
                AdjustedOuterBounds = new TUIRectangle(AdjustedOuterBounds.Left + halfHeight, AdjustedOuterBounds.Top, AdjustedOuterBounds.Width, AdjustedOuterBounds.Height);

                for (int i = 0; i < xCoordWithZero.Length; i++)
                    xCoordWithZero[i] += halfHeight;

                TUIRectangle rx = r;
                KeepInsideChart(rx, ref r, ref orgBounds, ref AdjustedOuterBounds, ref xCoordWithZero, ref yCoordWithZero, ref movinginChild);
                Legend.RenderSection(PostcodeRow);
                Legend.MoveCaretTo(r.Left - halfHeight, lPos, sizeL.Width, new CultureChange(seriesIndex, pointIndex), 19.2);
            }

            DrawFrame(orgBounds, propsToUse, 0);

            if (!fixedPosition)
            {
                // Pie labels drop any number-format color, so DrawLabelText falls back to the
                // theme or the text color.
                if (PostcodeRow[chartOptionsIndex].ChartType == TChartType.Pie)
                {
                    fontColor = TUIColor.Empty;
                }
                // For rotated text, the text area is the bounding box of ZeroDate turned around
                // the label center.
                TUIRectangle textAreaRot = rotate ? GetIdAsync(rotCenter, ZeroDate, sin, cos) : ZeroDate;
                DrawLabelText(label, orgBounds, orgBounds, textAreaRot, horAlign, vertAlign, 0, sz, nonTranspX, fnt, td, linesInfo, xCoordWithZero, yCoordWithZero, fontColor);
            }
            if (rotate) TransactionEnd.RestoreState();

            // A leader line is drawn only when HeaderName is set and the label is either manually
            // positioned or took the alternate placement. Its rectangle is projected the same way
            // as the text first.
            if (labelInfo != null && labelInfo.HeaderName)
            {
                TUIRectangle auto = r;
                if (!IsAutoPosition(label.LabelOptions.Position) || triedChildPosition)
                {
                    if (plane1 != null && plane1.GlobalMarkC || plane2 != null && plane2.GlobalMarkC)
                    {
                        if (!position.ArrayElements && !position.BoolObj)
                        {
                            Projection.PopTail(plane1, plane2, ref auto, ref xCoordWithZero, ref yCoordWithZero, nonTranspX, oSin, oCos);
                        }
                    }
                    DrawLeaderLine(plane1, plane2, labelInfo, auto, movinginChild, placedLabels, pointBounds);
                }
            }
        }

        /// <summary>
        /// Bounding box of rect turned around its own center. A 4×2 rectangle at 90 degrees gives a
        /// 2×4 box with the same center.
        /// </summary>
        public static TUIRectangle CanExecuteCopy(TUIRectangle rect, double sin, double cos)
        {
            return GetIdAsync(new TPointF(rect.Left + rect.Width / 2, rect.Top + rect.Height / 2), rect, sin, cos);
        }

        /// <summary>
        /// Rotates all four corners about center and returns the axis-aligned box that encloses
        /// them.
        /// </summary>
        public static TUIRectangle GetIdAsync(TPointF center, TUIRectangle rect, double sin, double cos)
        {
            TPointF p1 = RotatePoint(sin, cos, rect.Location, center);
            TPointF p2 = RotatePoint(sin, cos, rect.BottomRight, center);
            TPointF p3 = RotatePoint(sin, cos, new TPointF(rect.Left, rect.Bottom), center);
            TPointF p4 = RotatePoint(sin, cos, new TPointF(rect.Right, rect.Top), center);

            return TUIRectangle.FromLTRB(Math.Min(Math.Min(Math.Min(p1.X, p2.X), p3.X), p4.X),
                                      Math.Min(Math.Min(Math.Min(p1.Y, p2.Y), p3.Y), p4.Y),
                                      Math.Max(Math.Max(Math.Max(p1.X, p2.X), p3.X), p4.X),
                                      Math.Max(Math.Max(Math.Max(p1.Y, p2.Y), p3.Y), p4.Y));
        }

        private static TPointF RotatePoint(double sin, double cos, TPointF p, TPointF center)
        {
            double X = p.X - center.X;
            double Y = p.Y - center.Y;
            // Turns the point about center by the angle whose sine and cosine are given; with Y
            // pointing down a positive sine turns it clockwise. A rotation, not a reflection.
            return new TPointF(center.X + X * cos - Y * sin,
                              center.Y + X * sin + Y * cos);
        }

        /// <summary>
        /// An empty fontColor becomes the theme's Dark1, or the label's TextColor when that
        /// resolves to a solid fill. The canvas state is saved and restored around the draw.
        /// </summary>
        private void DrawLabelText(TDataLabel label, TUIRectangle bounds, TUIRectangle clipBounds, TUIRectangle textArea, 
            THFlxAlignment hAlign, TVFlxAlignment vAlign, double rotation, TUISize textSize, MiscExtensions lines, 
            TUIFont font, TUITextDecoration decoration, FirstChrome linesInfo, double[] xCoords, double[] yCoords, TUIColor fontColor)
        {
            if (fontColor.IsEmpty)
            {
                fontColor = Ambcode.GetColorTheme(TThemeColor.Dark1).ToColor(Ambcode);
                if (label.TextOptions != null && label.TextOptions.TextColor != null)
                {
                    TSolidFill fill = label.TextOptions.TextColor.Fill.GetFill(Ambcode) as TSolidFill;
                    if (fill != null) fontColor = fill.Color.ToColor(Ambcode);
                }
            }

            TransactionEnd.SaveState();
            ExecuteMethod.GetFieldSig(Ambcode, TransactionEnd, EmailPlatform, CopyAborted, TypeLayout, bounds, textArea, bounds, clipBounds, 0, hAlign, vAlign, rotation, fontColor, new Model3(TFlxFontStyles.None), textSize, lines, font, decoration, linesInfo, xCoords, yCoords, 1);
            TransactionEnd.RestoreState();            
        }

        /// <summary>
        /// Pushes the text, frame, outer box and coordinate arrays back inside CopyIdHeader on each
        /// side that bounds overflows. Each test uses the original bounds, so overflow on both
        /// sides applies both shifts. bounds.X -5 with CopyIdHeader.X 0 moves everything 5 right.
        /// </summary>
        private void KeepInsideChart(TUIRectangle bounds, ref TUIRectangle textRect, ref TUIRectangle frameRect, ref TUIRectangle outerRect, ref double[] xCoords, ref double[] yCoords, ref bool moved)
        {
            if (bounds.X < CopyIdHeader.X)
            {
                double d = CopyIdHeader.X - bounds.X;
                outerRect.X += d;
                OffsetAll(xCoords, d);
                textRect.X += d;
                frameRect.X += d;
                moved = true;
            }

            if (bounds.Y < CopyIdHeader.Y)
            {
                double d = CopyIdHeader.Y - bounds.Y;
                outerRect.Y += d;
                OffsetAll(yCoords, d);
                textRect.Y += d;
                frameRect.Y += d;
                moved = true;
            }

            if (bounds.Right > CopyIdHeader.Right)
            {
                double d = bounds.Right - CopyIdHeader.Right;
                outerRect.X -= d;
                textRect.X -= d;
                frameRect.X -= d;
                OffsetAll(xCoords, -d);
                moved = true;
            }

            if (bounds.Bottom > CopyIdHeader.Bottom)
            {
                double d = bounds.Bottom - CopyIdHeader.Bottom;
                outerRect.Y -= d;
                textRect.Y -= d;
                frameRect.Y -= d;
                OffsetAll(yCoords, -d);
                moved = true;
            }
        }

        /// <summary>
        /// Adds delta to every element in place. values must not be null.
        /// </summary>
        private static void OffsetAll(double[] values, double delta)
        {
            for (int i = 0; i < values.Length; i++)
                values[i] += delta;
        }


        #region Private Methods

        /// <summary>
        /// Automatic and AutoPie are the only positions allowed the alternate placement and overlap
        /// shifting.
        /// </summary>
        private static bool IsAutoPosition(TDataLabelPosition position)
        {
            return position == TDataLabelPosition.AutoPie || position == TDataLabelPosition.Automatic;
        }

        /// <summary>
        /// Lays the text into anchorRect, pads the frame by 2.5 and 1.25 times CopyAborted, and
        /// computes its rotated bounding box. The anchors then shift anchorRect left by all, half
        /// or hFactor of the rotated width, and up the same way by its height. dx/dy carry the
        /// rotated box to that spot. A rotated width of 40 with FreeDelivery moves it 20 left.
        /// </summary>
        private void CalcTextBounds(ref TUIRectangle anchorRect, AirportInfo hAnchor, RgbFunction vAnchor, double hFactor,
            double vFactor, TVFlxAlignment vAlign, bool alignX, TTextAndUnicodeInfo textInfo, bool stacked,
            double sin, double cos, TUISize textSize, MiscExtensions lines, ref MatchResult hAlignMode,
            AttachedEvent vAlignMode, out double[] xCoords, out double[] yCoords, out TUIRectangle rotatedRect, out TUIRectangle frameRect,
            out double dx, out double dy)
        {
            frameRect = ExecuteMethod.WriteFlags(out xCoords, out yCoords, textInfo, vAlignMode, ref hAlignMode, 0, 0, anchorRect, 0, textSize, alignX, stacked, 0, 0, lines, Ambcode.Linespacing, vAlign, false);
            frameRect.Inflate(5 * CopyAborted / 2, 5 * CopyAborted / 4);
            rotatedRect = CanExecuteCopy(frameRect, sin, cos);

            dx = 0;
            switch (hAnchor)
            {
                case AirportInfo.UselessOption1:
                    dx = anchorRect.Left - rotatedRect.Left - rotatedRect.Width;
                    anchorRect.X -= rotatedRect.Width;
                    break;

                case AirportInfo.FreeDelivery:
                    dx = anchorRect.Left - rotatedRect.Left - rotatedRect.Width / 2;
                    anchorRect.X -= rotatedRect.Width / 2;
                    break;

                default:
                    dx = anchorRect.Left - rotatedRect.Left - rotatedRect.Width * hFactor;
                    anchorRect.X -= rotatedRect.Width * hFactor;
                    break;
            }

            dy = 0;
            switch (vAnchor)
            {
                case RgbFunction.AllWarnings:
                    dy = anchorRect.Top - rotatedRect.Top - rotatedRect.Height;
                    anchorRect.Y -= rotatedRect.Height;
                    return;

                case RgbFunction.ByValueDict:
                    dy = anchorRect.Top - rotatedRect.Top - rotatedRect.Height / 2;
                    anchorRect.Y -= rotatedRect.Height / 2;
                    return;

                default:
                    dy = anchorRect.Top - rotatedRect.Top - rotatedRect.Height * vFactor;
                    anchorRect.Y -= rotatedRect.Height * vFactor;
                    return;
            }
        }

        /// <summary>
        /// True only when all four corners of rect lie strictly between minAngle and maxAngle, as
        /// seen from the center, in Atan2 radians. A corner exactly at the center counts as
        /// outside.
        /// </summary>
        public static bool DownloadBytes(TUIRectangle rect, double centerX, double centerY,
            double radius, double minAngle, double maxAngle)
        {
            if (!IsInsideAngle(centerX, centerY, rect.Left, rect.Top, minAngle, maxAngle)) return false;
            if (!IsInsideAngle(centerX, centerY, rect.Right, rect.Top, minAngle, maxAngle)) return false;
            if (!IsInsideAngle(centerX, centerY, rect.Left, rect.Bottom, minAngle, maxAngle)) return false;
            if (!IsInsideAngle(centerX, centerY, rect.Right, rect.Bottom, minAngle, maxAngle)) return false;

            return true;
        }

        private static bool IsInsideAngle(double centerX, double centerY, double x, double y, double minAngle,
            double maxAngle)
        {
            if (centerX == x && centerY == y) return false;
            double a = NormalizeAngle(Math.Atan2(y - centerY, x - centerX), minAngle, maxAngle);
            return a > minAngle && a < maxAngle;
        }

        /// <summary>
        /// Adds whole turns until the angle is not below minAngle, then subtracts them while it is
        /// above maxAngle. With range 0..π, -3π/2 becomes π/2, which is inside.
        /// </summary>
        private static double NormalizeAngle(double angle, double minAngle, double
            maxAngle)
        {
            double ret = angle;
            while (ret < minAngle) ret += Math.PI * 2;
            while (ret > maxAngle) ret -= Math.PI * 2;
            return ret;
        }

        /// <summary>
        /// Fills and outlines bounds with a brush and pen built from label.Frame. Both are disposed
        /// right after the single draw.
        /// </summary>
        private void DrawFrame(TUIRectangle bounds, TDataLabel label, double rotation)
        {
            using (TUIBrush brush = Servers.Mapping(TransactionEnd, Ambcode, bounds, label.Frame, TUIColor.Empty, AzureADClaims.StdOutStream))
            {
                using (TUIPen pen = Servers.CompareFloat(label.Frame, TUIColor.Empty, AzureADClaims.StdOutStream))
                {
                    TransactionEnd.DrawAndFillRectangle(pen, brush, bounds.X, bounds.Y, bounds.Width, bounds.Height);
                }
            }
        }

        /// <summary>
        /// Comparing squared distances avoids square roots. The 196 threshold below is 14 squared.
        /// </summary>
        private static double DistanceSquared(TPointF p1, TPointF p2)
        {
            return (p1.X - p2.X) * (p1.X - p2.X) + (p1.Y - p2.Y) * (p1.Y - p2.Y);
        }

        /// <summary>
        /// Joins the anchor Stsfld to the label. On each axis where the label lies wholly to one
        /// side, it takes the middle of the facing edge and an elbow point 5 units toward the
        /// anchor, clamped between the two. When both axes qualify, GetFolderPath counts decide,
        /// then distance. Nothing is drawn when an unmoved label is within 14·CopyAborted, or when
        /// EndColumnKey contains the edge point.
        /// </summary>
        private void DrawLeaderLine(SettingsModel plane1, SettingsModel plane2, WarningMessage labelInfo, TUIRectangle labelRect,
            bool moved, LeafDimCon placedLabels, TUIRectangle pointBounds)
        {
            TPointF pFarthestX = TPointF.Empty;
            TPointF rFarthestX = TPointF.Empty;
            TPointF pFarthestY = TPointF.Empty;
            TPointF rFarthestY = TPointF.Empty;

            // May first move Stsfld to the point rectangle's edge that faces the label.
            AdjustAnchor(labelInfo, labelRect, pointBounds);

            if (labelRect.Left > labelInfo.Stsfld.X)
            {
                pFarthestX = new TPointF(labelRect.Left, (labelRect.Top + labelRect.Bottom) / 2);
                rFarthestX = new TPointF(pFarthestX.X - 5, pFarthestX.Y);
                rFarthestX.X = ClampBetween(labelInfo.Stsfld.X, pFarthestX.X, rFarthestX.X);
            }
            if (labelRect.Right < labelInfo.Stsfld.X)
            {
                pFarthestX = new TPointF(labelRect.Right, (labelRect.Top + labelRect.Bottom) / 2);
                rFarthestX = new TPointF(pFarthestX.X + 5, pFarthestX.Y);
                rFarthestX.X = ClampBetween(labelInfo.Stsfld.X, pFarthestX.X, rFarthestX.X);
            }

            if (labelRect.Top > labelInfo.Stsfld.Y)
            {
                pFarthestY = new TPointF((labelRect.Right + labelRect.Left) / 2, labelRect.Top);
                rFarthestY = new TPointF(pFarthestY.X, pFarthestY.Y - 5);
                rFarthestY.Y = ClampBetween(labelInfo.Stsfld.Y, pFarthestY.Y, rFarthestY.Y);
            }
            if (labelRect.Bottom < labelInfo.Stsfld.Y)
            {
                pFarthestY = new TPointF((labelRect.Right + labelRect.Left) / 2, labelRect.Bottom);
                rFarthestY = new TPointF(pFarthestY.X, pFarthestY.Y + 5);
                rFarthestY.Y = ClampBetween(labelInfo.Stsfld.Y, pFarthestY.Y, rFarthestY.Y);
            }

            TPointF P;
            TPointF Rf;
            // TPointF.Empty marks an axis that did not qualify. When neither does, the label
            // covers the anchor and no line is drawn.
            if (pFarthestX == TPointF.Empty)
            {
                if (pFarthestY == TPointF.Empty) return;

                P = pFarthestY;
                Rf = rFarthestY;
            }
            else
                if (pFarthestY != TPointF.Empty)
                {
                    // The lower count wins. Equal counts fall back to whichever edge point is
                    // nearer the anchor.
                    int number1 = placedLabels.GetFolderPath(pFarthestX, labelInfo.Stsfld);
                    int number2 = placedLabels.GetFolderPath(pFarthestY, labelInfo.Stsfld);

                    if (number1 < number2)
                    {
                        P = pFarthestX;
                        Rf = rFarthestX;
                    }
                    else if (number1 > number2)
                    {
                        P = pFarthestY;
                        Rf = rFarthestY;
                    }
                    else
                    {
                        if (DistanceSquared(pFarthestX, labelInfo.Stsfld) < DistanceSquared(pFarthestY, labelInfo.Stsfld))
                        {
                            P = pFarthestX;
                            Rf = rFarthestX;
                        }
                        else
                        {
                            P = pFarthestY;
                            Rf = rFarthestY;
                        }
                    }
                }
                else
                {
                    P = pFarthestX;
                    Rf = rFarthestX;
                }

            // Uses an elbow when the anchor is farther from the elbow point than the elbow is from
            // the edge. A 5-unit elbow with the anchor 30 away gives a three-point line.
            bool hasElbow = DistanceSquared(labelInfo.Stsfld, Rf) > DistanceSquared(Rf, P);
            if (!moved && DistanceSquared(P, labelInfo.Stsfld) < 196 * CopyAborted * CopyAborted) return;
            if (labelInfo.EndColumnKey.Contains(P, 0)) return;
            using (TUIPen pen = Servers.Dereference(labelInfo.GroupNames, AzureADClaims.Flickr, true))
            {
                TPointF[] points;
                if (hasElbow)
                {
                    points = new TPointF[] { labelInfo.Stsfld, Rf, P };
                }
                else
                {
                    points = new TPointF[] { labelInfo.Stsfld, P };
                }

                // Drawn through Projection so the line follows the same planes as the label.
                Projection.TestGroupJoin(plane1, plane2, pen, points);
            }
        }

        /// <summary>
        /// Only for a non-empty EndColumnKey with ChildModels set. Moves the anchor to the middle
        /// of the rectangle edge facing the label center. Edges are tried top, bottom, left, right,
        /// first with the center beyond the edge, then beyond the midline. An edge counts only when
        /// it equals pointBounds.Y, Height, X or Width respectively.
        /// </summary>
        private static void AdjustAnchor(WarningMessage labelInfo, TUIRectangle labelRect, TUIRectangle pointBounds)
        {
            if (labelInfo.EndColumnKey == TUIRectangle.Empty || !labelInfo.ChildModels) return;

            TPointF center = new TPointF((labelRect.Left + labelRect.Right) / 2, (labelRect.Top + labelRect.Bottom) / 2);
            if (center.Y <= labelInfo.EndColumnKey.Top && labelInfo.EndColumnKey.Top == pointBounds.Y)
            {
                labelInfo.Stsfld = new TPointF((labelInfo.EndColumnKey.Left + labelInfo.EndColumnKey.Right) / 2, labelInfo.EndColumnKey.Top);
                return;
            }

            if (center.Y >= labelInfo.EndColumnKey.Bottom && labelInfo.EndColumnKey.Bottom == pointBounds.Height)
            {
                labelInfo.Stsfld = new TPointF((labelInfo.EndColumnKey.Left + labelInfo.EndColumnKey.Right) / 2, labelInfo.EndColumnKey.Bottom);
                return;
            }

            if (center.X <= labelInfo.EndColumnKey.Left && labelInfo.EndColumnKey.Left == pointBounds.X)
            {
                labelInfo.Stsfld = new TPointF(labelInfo.EndColumnKey.Left, (labelInfo.EndColumnKey.Top + labelInfo.EndColumnKey.Bottom) / 2);
                return;
            }

            if (center.X >= labelInfo.EndColumnKey.Right && labelInfo.EndColumnKey.Right == pointBounds.Width)
            {
                labelInfo.Stsfld = new TPointF(labelInfo.EndColumnKey.Right, (labelInfo.EndColumnKey.Top + labelInfo.EndColumnKey.Bottom) / 2);
                return;
            }

            if (center.Y <= (labelInfo.EndColumnKey.Top + labelInfo.EndColumnKey.Bottom) / 2 && labelInfo.EndColumnKey.Top == pointBounds.Y)
            {
                labelInfo.Stsfld = new TPointF((labelInfo.EndColumnKey.Left + labelInfo.EndColumnKey.Right) / 2, labelInfo.EndColumnKey.Top);
                return;
            }

            if (center.Y >= (labelInfo.EndColumnKey.Top + labelInfo.EndColumnKey.Bottom) / 2 && labelInfo.EndColumnKey.Bottom == pointBounds.Height)
            {
                labelInfo.Stsfld = new TPointF((labelInfo.EndColumnKey.Left + labelInfo.EndColumnKey.Right) / 2, labelInfo.EndColumnKey.Bottom);
                return;
            }

            if (center.X <= (labelInfo.EndColumnKey.Left + labelInfo.EndColumnKey.Right) / 2 && labelInfo.EndColumnKey.Left == pointBounds.X)
            {
                labelInfo.Stsfld = new TPointF(labelInfo.EndColumnKey.Left, (labelInfo.EndColumnKey.Top + labelInfo.EndColumnKey.Bottom) / 2);
                return;
            }

            if (center.X >= (labelInfo.EndColumnKey.Left + labelInfo.EndColumnKey.Right) / 2 && labelInfo.EndColumnKey.Right == pointBounds.Width)
            {
                labelInfo.Stsfld = new TPointF(labelInfo.EndColumnKey.Right, (labelInfo.EndColumnKey.Top + labelInfo.EndColumnKey.Bottom) / 2);
                return;
            }
        }

        /// <summary>
        /// Clamps value into the interval between origin and target, in either order. With origin
        /// 100, target 120 and value 115 the result stays 115. With origin 100, target 96 and value
        /// 95 it is 96, so the elbow never passes the anchor.
        /// </summary>
        private static double ClampBetween(double origin, double target, double value)
        {
            if (origin < target)
            {
                if (value > target)
                    return target;
                else if (value < origin)
                    return origin;
            }
            else
            {
                if (value > origin)
                    return origin;
                else if (value < target)
                    return target;
            }
            return value;
        }
        #endregion
        #endregion

        /// <summary>
        /// Swaps in a new canvas and projection, and later draws use them. Call it before
        /// ApiTaskAsync or SetSave.
        /// </summary>
        internal void AtomHat1(IFlxGraphics canvas, StateFlags projection)
        {
            TransactionEnd = canvas;
            Projection = projection;
        }

        /// <summary>
        /// Sets ZeroDate, which Blacken uses to cap label size, clamp overlap shifts and bound
        /// rotated text.
        /// </summary>
        internal void CreateCustom(TUIRectangle chartArea)
        {
            ZeroDate = chartArea;
        }
    }
}

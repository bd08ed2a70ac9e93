
/*
 * Places chart axes inside the plot area and lays out their tick labels. ExecuteByWiql finds where
 * an axis sits from the other axis's crossing value and picks a label side, which OutputToJson may
 * override from the axis's label-position setting. TestSelect pairs each axis with the axis at the
 * same index in otherAxes and passes them to TestContains, which draws the axis lines before the
 * labels. DispatchByType walks label positions from a start coordinate to the axis end and fills a
 * label grid that DefineBuilders then processes. MovePosition and its helpers measure the label
 * text to find how far the widest label overruns the space it gets.
 */
using System;
using System.Drawing;
using System.Linq;
using FlexCel.Core;

using sd = System.Drawing;

#nullable disable
namespace FlexCel.Render
{
    internal partial class TChartRenderer: TBaseChartRenderer
    {
        /// <summary>
        /// Returns the axis coordinate across the plot (a y value for a horizontal axis, an x value
        /// for a vertical one) and reports the label side. originalLabelsLow holds the side before
        /// OutputToJson can change it, and labelPos holds where labels go after that override.
        /// </summary>
        static double ExecuteByWiql(TUIRectangle rect, TAxisInfo axis, TAxisInfo otherAxis,
            out bool labelsLow, out bool originalLabelsLow, out double labelPos)
        {
            labelsLow = true;

            // When the other axis sets CrossesAtMax and is not SingleLine, this axis is placed at
            // the high edge of the plot and labels go on the high side.
            if (otherAxis.CrossesAtMax && !otherAxis.SingleLine)
            {
                labelsLow = false;
                double roundMax2 = axis.Horizontal ? rect.Top : rect.Right;

                originalLabelsLow = labelsLow;
                labelPos = OutputToJson(rect, axis, roundMax2, ref labelsLow);
                return roundMax2;
            }

            // When the other axis is aggregated (Requests set and Formatter true), its minimum
            // moves half a unit lower, so the crossing shifts by half a category. The divisor
            // below still uses the unshifted ScaledMin.
            double min2 = otherAxis.ScaledMin;
            if (otherAxis.Requests != null && Formatter(otherAxis)) { min2 -= 0.5; }

            // relPos2 is the fraction along the other axis where this axis crosses. It is forced
            // to 0 for a zero-width range or a single-line axis, which avoids a division by zero.
            double relPos2 = otherAxis.ParamMax == otherAxis.ParamMin || otherAxis.SingleLine ? 0 : 
                (otherAxis.ScaledCrossesAt - min2) / (otherAxis.ScaledMax - otherAxis.ScaledMin);

            double lowLimit = axis.Horizontal ? rect.Top : rect.Left;
            // Example for a horizontal axis with Bottom=400, Height=300, Last32Mask=10 and
            // relPos2=0.5: 400 - 280*0.5 + 10 = 270. The vertical case uses the same margins but
            // with the sign reversed.
            double roundMax = axis.Horizontal ? rect.Bottom - (rect.Height - otherAxis.Last32Mask * 2) * relPos2 + otherAxis.Last32Mask 
                : rect.Left + (rect.Width - otherAxis.Last32Mask * 2) * relPos2 - otherAxis.Last32Mask;

            if (axis.SingleLine)
            {
                if (axis.Horizontal)
                {
                    roundMax = (rect.Top + rect.Bottom) / 2;
                }
                else
                {
                    roundMax = (rect.Left + rect.Right) / 2;
                }
            }

            // Only the low edge (Top or Left) is clamped. A position past the opposite edge is
            // kept as it is.
            if (roundMax < lowLimit) roundMax = lowLimit;

            originalLabelsLow = labelsLow;
            labelPos = OutputToJson(rect, axis, roundMax, ref labelsLow);
            return roundMax;
        }

        /// <summary>
        /// Returns defaultPos unless the axis has an FIsAggregated setting and is not single-line.
        /// In that case LowEnd and HighEnd pin the labels to the matching plot edge and set
        /// labelsLow to agree. None, NextToAxis and any other value keep defaultPos.
        /// </summary>
        static double OutputToJson(TUIRectangle rect, TAxisInfo axis, double defaultPos, ref bool labelsLow)
        {
            if (axis.FIsAggregated != null && !axis.SingleLine)
            {
                switch (axis.FIsAggregated.LabelPosition)
                {
                    case TAxisLabelPosition.None:
                        break;
                    case TAxisLabelPosition.NextToAxis:
                        break;
                    case TAxisLabelPosition.LowEnd:
                        labelsLow = true;
                        return axis.Horizontal ? rect.Bottom : rect.Left;
                    case TAxisLabelPosition.HighEnd:
                        labelsLow = false;
                        return axis.Horizontal ? rect.Top : rect.Right;
                }
            }

            return defaultPos;
        }

        /// <summary>
        /// otherAxes must have at least as many entries as axes, because each axis uses the entry
        /// at its own index. Each brush is disposed as soon as its axis is drawn.
        /// </summary>
        void TestSelect(TAxisCanvas canvas, TUIRectangle chartRect, TUIRectangle plotRect, InputModel workbook, TChartPlotArea plotArea, TAxisInfo[] axes, TAxisInfo[] otherAxes,
            bool drawLabels, bool drawLines)
        {
            for (int i = 0; i < axes.Length; i++)
            {
                using (TUIBrush brush = ShareShort(plotRect, plotArea, axes[i]))
                    TestContains(canvas, chartRect, plotRect, workbook, axes[i], otherAxes[i], brush, drawLabels, drawLines, false);
            }
        }

        void TestContains(TAxisCanvas canvas, TUIRectangle chartRect, TUIRectangle plotRect, InputModel workbook, TAxisInfo axis,
            TAxisInfo otherAxis, TUIBrush brush, bool drawLabels, bool drawLines, bool optionFlag)
        {
            // Axes whose Oauth2Version flag is false draw nothing at all.
            if (!axis.Oauth2Version) return;

            double labelPos;
            bool labelsLow, originalLabelsLow;

            double axisPos = ExecuteByWiql(plotRect, axis, otherAxis, out labelsLow, out originalLabelsLow, out labelPos);
            // A NaN or infinite position can come from a zero divisor in ExecuteByWiql. Nothing is
            // drawn in that case.
            if (double.IsNaN(axisPos) || double.IsInfinity(axisPos)) return;

            TUIFont font = workbook.OpenIfClosed(axis.Graph1.Font, Zoom);
            TUITextDecoration decoration = ExcelFont.ConvertTextDecoration(axis.Graph1.Font);
            // The measured size of TTextAndUnicodeInfo.M sets the height passed to MapConstructor
            // and the character size used for label layout.
            TUISize sizef = canvas.MeasureString(TTextAndUnicodeInfo.M, font, null);

            // The non-short-circuit & evaluates both flags, which is harmless here because both
            // are plain values. MapConstructor gets originalLabelsLow, so the line drawing ignores
            // any label-position override.
            if (!axis.TheRights & drawLines)
            {
                JobScheduled(canvas, plotRect, axis, otherAxis, axisPos);
                MapConstructor(canvas, plotRect, axis, otherAxis, axisPos, sizef.Height, originalLabelsLow, axis.Last32Mask, Workbook.OptionsDates1904);
            }

            double axisScale = axis.RealMax;

            // When Obsolete is set without FirstEvent, the scale is forced to 1. A zero scale
            // stops before any labels are drawn, although the lines above have already been drawn.
            if (axis.Obsolete && !axis.FirstEvent) axisScale = 1;
            if (axisScale == 0) return;
            if (drawLabels)
            {
                DispatchByType(canvas, chartRect, plotRect, workbook,
                    axis, otherAxis, brush, axisScale, labelPos, labelPos, labelsLow,
                    font, decoration, sizef, optionFlag);
            }
        }
        
        /// <summary>
        /// Draws the tick labels one position at a time, from start toward axisEndPos. labelsLow
        /// XOR the other axis's EffectiveReverse decides whether label placement is mirrored.
        /// </summary>
        void DispatchByType(TAxisCanvas canvas, TUIRectangle chartRect, TUIRectangle plotRect, InputModel workbook, TAxisInfo axis,
            TAxisInfo otherAxis, TUIBrush brush, double axisScale, double labelPosition, 
            double tickLabelPosition, bool labelsLow, TUIFont font, TUITextDecoration decoration, TUISize charSize, bool optionFlag)
        {
            double axisEndPos; 
            int direction;
            double step, start;
            TUIColor color = TUIColor.Empty;
            string label = "";
            string formattedLabel = "";
            bool reversed = labelsLow ^ otherAxis.EffectiveReverse;

            ToParseable(plotRect, axis, axisScale, false, axis.Last32Mask, out axisEndPos, out direction,
                out step, out start);

            // A single-line vertical axis starts at the vertical centre and uses half the step.
            if (axis.SingleLine && !axis.Horizontal)
            {
                start = (plotRect.Top + plotRect.Bottom) / 2;
                step /= 2;
            }

            // A step that is zero, not finite, or pointing against direction could never advance
            // toward axisEndPos, so drawing is skipped.
            if (double.IsNaN(step) || double.IsInfinity(step) || step == 0
                || Math.Sign(step) != Math.Sign(direction)) { return; }

            double canvasParentRotation = 0f;

            // In both branches the first label moves one Last32Mask in the drawing direction. This
            // only applies when the range is non-empty.
            if (axis.ParamMax > axis.ParamMin)
            {
                if (axis.FirstEvent) //skip one category on the low end.
                {
                    canvasParentRotation = axis.Last32Mask * direction;
                }
                else if (axis.Requests != null && Formatter(axis)) //if we are aggregaing the labels, skip one at the high end.
                {
                    canvasParentRotation = axis.Last32Mask * direction;
                }
            }

            double labelOffset = MovePosition(axis, axisScale, font, step);

            double orientation1 = start + canvasParentRotation;

            bool hasLabelRows = NotifyClosed(axis, axisScale, start, step, charSize, labelOffset, out TCategoryLabelCell[,] prev);

            // val1 mirrors the first position about start, so it acts as the position one step
            // before it. Example: start=100 and offset 20 give orientation1=120 and val1=80.
            double val1 = 2 * start - orientation1;
            canvas.SaveState();

            try
            {
                int index = 0;
                while (orientation1 * direction <= axisEndPos + Inited)
                {
                    // axisEnd1 is the coordinate of the next label, computed from index+1 rather
                    // than by adding step, so steps of uneven size are allowed.
                    double axisEnd1 = WriteCompleted(ref plotRect, axis, axisScale,
                            axis.Last32Mask, Workbook.OptionsDates1904, direction, step, start + canvasParentRotation, index + 1,
                            axis.Transparency, false);

                    // OffsetPattern is saved so the loop can detect whether SetEndpoint changed
                    // it. If it changed, drawing stops, and the finally block still restores the
                    // canvas.
                    double thickness2 = axis.OffsetPattern;
                    int lastColumn = axis.Cstyle == null? 0 : axis.Cstyle.GetLength(1) - 1;
                    // lastColumn is -1 when there is no label grid, 0 when there are no Cstyle
                    // columns, and otherwise the last Cstyle column index.
                    if (!hasLabelRows) lastColumn = -1;
                    // A single-line horizontal axis gives each label a fixed 40% of the plot
                    // width. Every other axis gives each label the distance to the next position.
                    double canvasHeight = axis.SingleLine && axis.Horizontal ? plotRect.Width / 2.5 : axisEnd1 - orientation1;

                    SetEndpoint(canvas, workbook, chartRect, plotRect, axis, otherAxis,
                        brush, labelPosition, labelsLow, font, decoration, charSize, orientation1,
                        index, lastColumn, axisScale, step, canvasHeight, ref label, ref formattedLabel,
                        ref color, optionFlag, labelOffset);

                    if (axis.OffsetPattern != thickness2) { return; }

                    // OnLogout records the span between the previous and current positions in the
                    // label grid.
                    if (hasLabelRows)
                        OnLogout(axis, lastColumn, index, prev, val1, orientation1);

                    index++;
                    val1 = orientation1;
                    orientation1 = axisEnd1;
                    if (index > DeleteName) { break; } //defensive, avoid infinite loops.
                }

                DefineBuilders(plotRect, tickLabelPosition, labelsLow, reversed,
                    axis, otherAxis, canvas, prev, workbook, chartRect,
                    charSize, font, brush, decoration);
            }
            finally
            {
                // Paired with SaveState above; it runs even on the early return so the canvas
                // state is always restored.
                canvas.RestoreState();
            }
        }

        /// <summary>
        /// Starting at position, counts the rows whose labels are empty in every column. It stops
        /// at the first row with a non-empty label and leaves position on that row; if every
        /// remaining row is empty it stops at count.
        /// </summary>
        int TestEditHue(TAxisInfo axis, double axisScale, int columnCount, int count, ref int position)
        {
            int total = 0;
            while (position < count)
            {
                for (int j = 0; j < columnCount; j++)
                {
                   if (!string.IsNullOrEmpty(SetWindowLong(axis, axisScale, position, j)))
                        return total;
                }
                position++;
                total++;
            }
            return total;
        }

        /// <summary>
        /// Returns how far the widest label overruns its space, counting the room lent by
        /// neighbouring empty rows. It returns 0 when Requests is null or LabelFrequency is
        /// positive. The checked casts throw OverflowException if ParamMin or ParamMax is outside
        /// the int range.
        /// </summary>
        double MovePosition(TAxisInfo axis, double axisScale, TUIFont font, double step)
        {
            double maxWidth = 0;
            double maxHeight = 0;


            if (axis.Requests == null || axis.Requests.LabelFrequency > 0) { return 0; }
            int countCols = 1;
            int first = checked((int)axis.ParamMin);
            int count = checked((int)axis.ParamMax);
            if (axis.Cstyle != null)
            {
                countCols = axis.Cstyle.GetLength(1);
                first = 0;
                count = axis.Cstyle.GetLength(0);
            }

            int i = first;
            // Skips leading empty rows so that i lands on the first labelled row. The count
            // skipped becomes the empty space before that row.
            int totalShift = TestEditHue(axis, axisScale, countCols, count, ref i);

            while (i < count)
            {
                int localShift = totalShift;

                SetElementName(axis, axisScale, font, countCols, i, out double labelWidth, out double labelHeight);

                i++;

                totalShift = TestEditHue(axis, axisScale, countCols, count, ref i);

                // Empty rows on either side lend their steps to the label. Example: a width of 50,
                // a step of 20, and one empty row on each side give 50 - 2*20 = 10.
                double offset = labelWidth - (localShift + totalShift) * step;
                
                if (offset > maxWidth) maxWidth = offset;
                if (labelHeight > maxHeight) maxHeight = labelHeight;
            }

            // Unrotated horizontal text reports the width overrun. Any other orientation reports
            // the smaller of the largest height and the largest overrun.
            double rotation = TRenderEngine.GetTextRotationAngle(PauseTrigger(axis, out bool hasRotation), out bool isVertical, false);
            if (hasRotation && rotation == 0 && !isVertical)
                return maxWidth;
            return Math.Min(maxHeight, maxWidth);
        }


        /// <summary>
        /// The width and height maxima are tracked separately, so they can come from different
        /// columns of the same row.
        /// </summary>
        void SetElementName(TAxisInfo axis, double axisScale, TUIFont font, int columnCount, int row, out double maxWidth, out double maxHeight)
        {
            maxWidth = 0;
            maxHeight = 0;
            for (int i = 0; i < columnCount; i++)
            {
                string lines = SetWindowLong(axis, axisScale, row, i);
                TUISize size1 = ReadCol(font, lines);
                if (size1.Width > maxWidth) maxWidth = size1.Width;
                if (size1.Height > maxHeight) maxHeight = size1.Height;
            }
        }

        /// <summary>
        /// Gets only the label text from Repeat2, passing " " as its fourth argument, and discards
        /// the colour it returns.
        /// </summary>
        string SetWindowLong(TAxisInfo axis, double axisScale, int row, int column)
        {
            string lines2;
            Repeat2(axis, row, column, " ", axisScale, out TUIColor color, out lines2);
            return lines2;
        }



        /// <summary>
        /// Splits on whitespace and measures each word alone, keeping the full size of the widest
        /// word rather than of the whole string. Empty or null text gives a zero size.
        /// </summary>
        TUISize ReadCol(TUIFont font, string text)
        {
            TUISize result;
            result = new TUISize();
            if (string.IsNullOrEmpty(text)) return result;

            string[] lines = text.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);

            foreach (var line in lines)
            {
                TUISize size1 = Canvas.MeasureString(new TTextAndUnicodeInfo((TRichString)line.Trim(), TFlxReadingOrder.Context), font, (TUIInfo)null);
                if (size1.Width > result.Width) result = size1;
            }
            return result;
        }

        /// <summary>
        /// With no label grid nothing happens. Otherwise the five steps below run in this order,
        /// and only the last one receives the tick label position.
        /// </summary>
        void DefineBuilders(TUIRectangle plotRect, double labelPosition, bool labelsLow, bool reversed, TAxisInfo axis, TAxisInfo otherAxis, TAxisCanvas canvas, TCategoryLabelCell[,] labelRows, InputModel workbook, TUIRectangle chartRect, TUISize charSize, TUIFont font, TUIBrush brush, TUITextDecoration decoration)
        {
            if (labelRows == null) { return; }
            TryMoveTo(plotRect, labelsLow, reversed, axis, otherAxis, canvas, labelRows, workbook, chartRect, charSize, font);

            ResolveBuilder(reversed, axis.Horizontal, labelRows, font, charSize);

            MaybeDestroy(axis, chartRect, canvas, labelRows, brush);
            MyMethod(font, decoration, chartRect, workbook, canvas, labelRows, axis.Horizontal);
            ShouldSwitch(plotRect, reversed, axis, otherAxis, canvas, labelRows, labelPosition);
        }
    }
}

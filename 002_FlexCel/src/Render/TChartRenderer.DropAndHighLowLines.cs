/*
 * Draws the extra line work of a chart (drop lines, a line joining two points, high-low lines and
 * up/down bars) and places data labels around plotted points. Each drawing method returns at once
 * when its style options are null, and disposes the pen or brush it builds from them once drawing
 * is done. High-low lines need two steps: FindAnyProject is called once for each series to gather
 * per-category lowest and highest points into a TDropBarData, and ClusterRecover later draws from
 * that shared state. CheckType and ResolveOrThrow set a label's box and alignment, and fall back
 * to OnResponse for the default placement.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Render
{
    #region Chart Renderer
    internal partial class TChartRenderer : TBaseChartRenderer
    {
#region DropLines
        /// <summary>
        /// Draws one vertical segment from each point in high down to baseY at the same X; nothing
        /// is drawn when the drop-line options are null.
        /// </summary>
        private void AddDashes(TAxisCanvas canvas, TPointF[] high, TChartDropBars dropBars, TAxisInfo bidx, TAxisInfo bounds, double baseY)
        {
            if (dropBars.DropLines == null) return;
            using (TUIPen pen = UnwrapPackage(dropBars.DropLines, TChartStyleElement.NameSymbolPat, false))
            {
                for (int i = 0; i < high.Length; i++)
                {
                    canvas.DrawLine(bidx, bounds, pen, high[i].X, high[i].Y, high[i].X, baseY);
                }
            }
        }
#endregion

        /// <summary>
        /// Draws a single straight segment from first to last with a pen built from lines; a null
        /// lines draws nothing.
        /// </summary>
        private void ListAll(TAxisCanvas canvas, TPointF first, TPointF last, ChartLineOptions lines, TAxisInfo bidx, TAxisInfo bounds)
        {
            if (lines == null) return;
            using (TUIPen pen = UnwrapPackage(lines, TChartStyleElement.CalgMD5, false))
                canvas.DrawLine(bidx, bounds, pen, first.X, first.Y, last.X, last.Y);
        }
#region HighLowLines
        /// <summary>
        /// Makes target at least as long as high while keeping every entry it already has. A null
        /// target becomes a copy of high; a shorter one is padded with high's entries from its old
        /// length on. For example, a target of 3 points and a high of 5 ends with target's 3 points
        /// followed by high[3] and high[4]. A target that is as long or longer is left as it is.
        /// </summary>
        private static void OnRowDeleting(ref TPointF[] target, TPointF[] high)
        {

            if (target == null)
            {
                target = (TPointF[])high.Clone();
                return;
            }
            if (target.Length < high.Length)
            {
                TPointF[] newArray = new TPointF[high.Length];
                Array.Copy(target, 0, newArray, 0, target.Length);
                Array.Copy(high, target.Length, newArray, target.Length, high.Length - target.Length);
                target = newArray;
            }
        }

    
        /// <summary>
        /// Adds one series to the per-category lowest (CommandClear) and highest (GetCache) points
        /// kept in state. ValueSize[i] set to true means no point has yet been recorded for
        /// category i, so the next point that is not excluded overwrites both ends instead of being
        /// compared. An empty or null series changes nothing, not even DropBars.
        /// </summary>
        private static void FindAnyProject(TPointF[] last, TDropBarData state, bool[] exclude, TChartDropBars dropBars)
        {
            if (last == null || last.Length == 0) return;
            // The first call seeds the flags from exclude, so a category that this first series
            // skips is still marked as empty and will be overwritten later.
            if (state.ValueSize == null)
            {
                if (exclude == null) state.ValueSize = new bool[last.Length];
                else state.ValueSize = (bool[])exclude.Clone();
            }

            // Both arrays start out as a copy of this series, so with no exclusions the first
            // call's comparisons only meet equal values.
            OnRowDeleting(ref state.GetCache, last);
            OnRowDeleting(ref state.CommandClear, last);
            if (exclude != null && state.ValueSize.Length < exclude.Length)
            {
                bool[] b = new bool[exclude.Length];
                Array.Copy(state.ValueSize, 0, b, 0, state.ValueSize.Length);
                state.ValueSize = b;
            }
            // Flags added by growing start as false, and the two arrays were padded with this
            // series' own points, so those slots also hold real data.
            if (state.ValueSize.Length < last.Length)
            {
                bool[] b = new bool[last.Length];
                Array.Copy(state.ValueSize, 0, b, 0, state.ValueSize.Length);
                state.ValueSize = b;
            }
            
            state.DropBars = dropBars;
                 
            for (int i = 0; i < last.Length; i++)
            {
                if ((exclude == null || !exclude[i]))
                {
                    // Y is compared on its own, but the X of the winning point is stored with it
                    // so the line is drawn through real positions.
                    if (state.ValueSize[i] || last[i].Y < state.CommandClear[i].Y)
                    {
                        state.CommandClear[i].Y = last[i].Y;
                        state.CommandClear[i].X = last[i].X;
                    }

                    if (state.ValueSize[i] || last[i].Y > state.GetCache[i].Y)
                    {
                        state.GetCache[i].Y = last[i].Y;
                        state.GetCache[i].X = last[i].X;
                    }  
                    // Once a point is recorded the category counts as filled for every later
                    // series.
                    state.ValueSize[i] = false;
                }
            }
        }

        /// <summary>
        /// Draws a high-low line for each category that got at least one point, from its lowest to
        /// its highest stored point. It draws nothing unless FindAnyProject has set DropBars with
        /// HiLoLines and all three arrays have the same length.
        /// </summary>
        private void ClusterRecover(TAxisCanvas canvas, TDropBarData state, TAxisInfo bidx, TAxisInfo bounds)
        {
            if (state.DropBars == null || state.DropBars.HiLoLines == null) return;
            if (state.CommandClear.Length != state.GetCache.Length) return;
            if (state.CommandClear.Length != state.ValueSize.Length) return;

            using (TUIPen pen = UnwrapPackage(state.DropBars.HiLoLines, TChartStyleElement.LeftMargin, false))
            {
                for (int i = 0; i < state.GetCache.Length; i++)
                {
                    if (!state.ValueSize[i])
                    {
                        canvas.DrawLine(bidx, bounds, pen, state.CommandClear[i].X, state.CommandClear[i].Y, state.GetCache[i].X, state.GetCache[i].Y);
                    }
                }
            }
        }
#endregion
#region UpDownBars
        /// <summary>
        /// Draws one filled rectangle per category between the point in XmlFileName and the point
        /// in FamANDAssem, choosing UpBar or DownBar by comparing their Y values. Categories
        /// flagged in TheRegistry are skipped, and the loop stops at the first category for which
        /// FamANDAssem has no entry.
        /// </summary>
        private void TestGeoSpatial(TAxisCanvas canvas, TDropBarData upDownBars, TAxisInfo upDownIdx, TAxisInfo updDownBnd)
        {
            if (upDownBars.DropBars == null) return;
            if (upDownBars.XmlFileName == null || upDownBars.FamANDAssem == null) return;

            for (int i = 0; i < upDownBars.XmlFileName.Length; i++)
            {
                if ((upDownBars.TheRegistry == null || !upDownBars.TheRegistry[i]))
                {
                    if (i >= upDownBars.FamANDAssem.Length) return;
                    bool up = upDownBars.XmlFileName[i].Y > upDownBars.FamANDAssem[i].Y;
                    TChartOneDropBar bar = up ? upDownBars.DropBars.UpBar : upDownBars.DropBars.DownBar;
                    if (bar != null)
                    {
                        // Half of the bar width left after the gap. With ExecutingTask 60 and
                        // GapWidth 150 this is 60 / 2.5 / 2 = 12, so the bar reaches 12 left of
                        // the first point and 12 right of the second.
                        double gapSize = upDownBars.ExecutingTask / (1.0 + bar.GapWidth / 100.0) / 2.0;
                        // Min and Max keep the top edge above the bottom edge whichever of the two
                        // points is higher.
                        TUIRectangle rect = TUIRectangle.FromLTRB(upDownBars.XmlFileName[i].X - gapSize, Math.Min(upDownBars.XmlFileName[i].Y, upDownBars.FamANDAssem[i].Y), upDownBars.FamANDAssem[i].X + gapSize, Math.Max(upDownBars.XmlFileName[i].Y, upDownBars.FamANDAssem[i].Y));
                        var packet = up ? TChartStyleElement.AESCryptoServiceProvider : TChartStyleElement.AESCryptoServiceProvider2;
                        using (TUIPen pen = UnwrapPackage(bar.Frame.LineOptions, packet, false))
                        using (TUIBrush pen2 = UrlEncodeChar(canvas.Canvas, Workbook, rect, bar.Frame.FillOptions, packet, PngOptimizer, false))
                            canvas.DrawAndFillRectangle(upDownIdx, updDownBnd, pen, pen2, rect.X, rect.Y, rect.Width, rect.Height);
                    }
                }
            }
        }

#endregion

#region Values and categories in the xml style
        /// <summary>
        /// Sets the label box and alignment for a point at val. A default position with
        /// valueOnlyFormat is treated as Center. A reversed axis swaps Left with Right or Above
        /// with Below, so the label stays on the same visual side.
        /// </summary>
        private static void CheckType(TPointLabel dataLabel, TPointF val, TUIRectangle rectAnchor, TUIRectangle rectPositive, TUIRectangle rectNegative,
            bool valueOnlyFormat, double dy, bool reverseX, bool reverseY)
        {
            TDataLabelPosition lblPosition = dataLabel.Label.LabelOptions.Position;
            if (valueOnlyFormat && lblPosition == default(TDataLabelPosition)) lblPosition = TDataLabelPosition.Center;
            if (reverseX)
            {
                if (lblPosition == TDataLabelPosition.Right) lblPosition = TDataLabelPosition.Left;
                else if (lblPosition == TDataLabelPosition.Left) lblPosition = TDataLabelPosition.Right;
            }

            if (reverseY)
            {
                if (lblPosition == TDataLabelPosition.Below) lblPosition = TDataLabelPosition.Above;
                else if (lblPosition == TDataLabelPosition.Above) lblPosition = TDataLabelPosition.Below;
            }

            double dirXMult = reverseX ? -1 : 1;
            double dirYMult = reverseY ? -1 : 1;

            switch (lblPosition)
            {
                // Any first takes the default placement from OnResponse, then lets GetLabelBox
                // move that box around the anchor rectangles, with the sign multipliers following
                // the reversed axes.
                case TDataLabelPosition.Any:
                    OnResponse(valueOnlyFormat, dy, dataLabel, val, reverseX, dirXMult);
                    dataLabel.Box = TDataLabelRenderer.GetLabelBox(rectAnchor, rectPositive, rectNegative, SignedOut(dataLabel.Box.Rect), dataLabel.Label, dirXMult, dirYMult, false);
                    break;
                case TDataLabelPosition.Center:
                    // Only labels that show just the value are shifted, by half of dy.
                    double sdy = valueOnlyFormat ? dy : 0;
                    dataLabel.Box = new TLabelBox(new TUIRectangle(val.X, val.Y + sdy / 2, 0, 0));
                    dataLabel.HAlign = TLabelHAlign.PrevInAEL;
                    dataLabel.VAlign = TLabelVAlign.FixedTo;
                    break;
                case TDataLabelPosition.Above:
                    // Above, Below, Left and Right each place the label 5 units from the point and
                    // align it away from the point.
                    dataLabel.Box = new TLabelBox(new TUIRectangle(val.X, val.Y - 5, 0, 0));
                    dataLabel.HAlign = TLabelHAlign.PrevInAEL;
                    dataLabel.VAlign = TLabelVAlign.HelpMessage;
                    break;
                case TDataLabelPosition.Below:
                    dataLabel.Box = new TLabelBox(new TUIRectangle(val.X, val.Y + 5, 0, 0));
                    dataLabel.HAlign = TLabelHAlign.PrevInAEL;
                    dataLabel.VAlign = TLabelVAlign.Optype;
                    break;
                case TDataLabelPosition.Left:
                    dataLabel.Box = new TLabelBox(new TUIRectangle(val.X - 5, val.Y, 0, 0));
                    dataLabel.HAlign = TLabelHAlign.AMOUNT;
                    dataLabel.VAlign = TLabelVAlign.FixedTo;
                    break;
                case TDataLabelPosition.Right:
                    dataLabel.Box = new TLabelBox(new TUIRectangle(val.X + 5, val.Y, 0, 0));
                    dataLabel.HAlign = TLabelHAlign.RelockedData;
                    dataLabel.VAlign = TLabelVAlign.FixedTo;
                    break;
                default:
                    OnResponse(valueOnlyFormat, dy, dataLabel, val, reverseX, dirXMult);
                    break;
            }
        }

        /// <summary>
        /// Places the label 15 units from the point along the perpendicular of the direction (dirX,
        /// dirY), flipped by dirXMult. For example, dirX 1, dirY 0 and dirXMult 1 give cx = val.X
        /// and cy = val.Y - 15. Only the Any position then hands the box to GetLabelBox, with
        /// multipliers of 1.
        /// </summary>
        private static void ResolveOrThrow(TPointLabel dataLabel, TPointF val, TUIRectangle rectAnchor, TUIRectangle rectPositive, TUIRectangle rectNegative,
            double dirX, double dirY, double dirXMult)
        {

            TDataLabelPosition lblPosition = dataLabel.Label.LabelOptions.Position;
            double toCenter = 15 * dirXMult;
            double cx = val.X - toCenter * dirY;
            double cy = val.Y - toCenter * dirX;
            dataLabel.Box = new TLabelBox(new TUIRectangle(cx, cy, 0, 0));
            dataLabel.HAlign = TLabelHAlign.PrevInAEL;
            dataLabel.VAlign = TLabelVAlign.FixedTo;

            if (lblPosition == TDataLabelPosition.Any)
                dataLabel.Box = TDataLabelRenderer.GetLabelBox(rectAnchor, rectPositive, rectNegative, SignedOut(dataLabel.Box.Rect), dataLabel.Label, 1, 1, false);
        }

        /// <summary>
        /// Default placement: a value-only label is centred on X and moved down by half of dy. Any
        /// other label is moved 5 units along X (to the left when reverseX) and aligned so it
        /// extends away from the point.
        /// </summary>
        private static void OnResponse(bool valueOnlyFormat, double dy, TPointLabel dataLabel, TPointF val, bool reverseX, double dirXMult)
        {
            double yoffs = valueOnlyFormat ? dy : 0;
            double xoffs = valueOnlyFormat ? 0 : 5 * dirXMult;
            dataLabel.Box = new TLabelBox(new TUIRectangle(val.X + xoffs, val.Y + yoffs / 2, 0, 0));
            if (valueOnlyFormat) dataLabel.HAlign = TLabelHAlign.PrevInAEL;
            else if (reverseX) dataLabel.HAlign = TLabelHAlign.AMOUNT;
            else dataLabel.HAlign = TLabelHAlign.RelockedData;
            dataLabel.VAlign = TLabelVAlign.FixedTo;
        }
#endregion
    }
    #endregion
}

/*
 * Adds chart-point drawing helpers to SpecialPath. They turn a polyline into segments of a start
 * point and two control points for smoothed lines, draw error bars, drop lines, high-low lines and
 * up/down bars, and anchor data labels next to points. The smoothing helpers are static and read
 * through index clamping and write through range checks, so callers can name neighbours past
 * either end of the point array. High-low drawing has two phases: AddHiLoPoints is called once per
 * series to fold points into the shared Planerator's per-index extremes, and DrawHiLoLines then
 * joins each pair. The painting methods build a pen with Unnormalize, pass coordinates to the
 * WarningRegions context and dispose the pen.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Render
{
    /// <summary>
    /// This is a special path that adds some special drawing logic to Chart points,
    /// such as smoothing splines, error bars, droplines, etc.
    /// </summary>
    internal partial class SpecialPath : Immortal
    {
        #region Points
        /// <summary>
        /// Writes the segment from Points[index] to Points[index + 1] into slots DestinationIndex*3
        /// to DestinationIndex*3+2: the start point, then a control point leaving the start along
        /// the direction from the previous point to the next one, then a control point entering the
        /// end along the direction from the point after it back to the start. Example with points
        /// at X = 0, 10, 20, 30 and index 1: phi = 10 and delta = psi = 20, so both factors are 1/6
        /// and the control points land at X = 13.33 and X = 16.67.
        /// </summary>
        private static void BalanceRight(TPointF[] DestinationPoints, TPointF[] Points, bool[] Skip, int index, int DestinationIndex)
        {
            // phi is the length of the segment itself. delta spans the neighbours of the start
            // point and psi spans the neighbours of the end point. Distance clamps out-of-range
            // indices, so at index 0 delta equals phi.
            double phi = Distance(Points, Skip, index, index + 1);
            double delta = Distance(Points, Skip, index - 1, index + 1);
            double psi = Distance(Points, Skip, index, index + 2);

            DestinationPoints[DestinationIndex * 3] = Points[index];

            double d1, d2;
            // A zero span, which includes a skipped neighbour because Distance then returns 0,
            // gives factors of 0, so both control points sit on their endpoints and the segment is
            // drawn straight.
            if (delta == 0 || psi == 0)
            {
                d1 = 0;
                d2 = 0;
            }
            else if (delta / 6 <= phi / 2 && psi / 6 <= phi / 2)
            {
                // When both spans are short compared with the segment, the tangent arm is a sixth
                // of the neighbour span, or a third at the first point, where index - 1 clamps to
                // the point itself.
                d1 = index > 0 ? 1d / 6 : 1d / 3;
                if (index < Points.Length - 1 )
                {
                    d2 = 1d / 6;
                }
                else
                {
                    d2 = 1d / 3;
                }
            }
            else if (delta / 6 > phi / 2 && psi / 6 > phi / 2)
            {
                // When both arms would be longer than half the segment, each factor is chosen so
                // the arm length is exactly phi/2. Example: phi = 2, delta = 30 gives d1 = 1/30,
                // so the arm is 30 * 1/30 = 1.
                d1 = (phi / 2) / delta;
                d2 = (phi / 2) / psi;
            }
            else if (delta / 6 > phi / 2)
            {
                // Only delta is too long, so both factors reduce to (phi/2)/delta. Both arms are
                // then shortened by the same ratio, and the start arm is exactly phi/2.
                d1 = (phi / 2) / delta;
                d2 = (phi / 2) / psi * (psi / delta);
            }
            else //psi/6 >  phi/2
            {
                // Mirror of the previous case: both factors reduce to (phi/2)/psi, so the end arm
                // is exactly phi/2 and the start arm is scaled by the same ratio.
                d1 = (phi / 2) / delta * (delta / psi);
                d2 = (phi / 2) / psi;
            }

            // Index - 1 and index + 2 may fall outside Points. GetControlPoint clamps them, and
            // Set drops writes beyond DestinationPoints.
            Set(DestinationPoints, DestinationIndex * 3 + 1, GetControlPoint(Points, index, index + 1, index - 1, d1));
            Set(DestinationPoints, DestinationIndex * 3 + 2, GetControlPoint(Points, index + 1, index, index + 2, d2));
        }

        /// <summary>
        /// Writes outside the array are silently ignored instead of throwing.
        /// </summary>
        private static void Set(TPointF[] Points, int index, TPointF Point)
        {
            if (index < 0) return;
            if (index > Points.Length - 1) return;
            Points[index] = Point;
        }

        /// <summary>
        /// Returns Points[z] + (Points[m] - Points[p]) * q. It moves point z parallel to the chord
        /// from p to m, by q times that chord's length. A q of 0 returns point z unchanged.
        /// </summary>
        private static TPointF GetControlPoint(TPointF[] Points, int z, int m, int p, double q)
        {
            TPointF t = Get(Points, z);
            TPointF a = Get(Points, m);
            TPointF b = Get(Points, p);

            double h = (a.X - b.X) * q;
            double g = (a.Y - b.Y) * q;

            t.X += h;
            t.Y += g;
            return t;
        }
        /// <summary>
        /// Clamps index into 0..Length-1, so reads before the start give the first point and reads
        /// past the end give the last. The array must not be empty.
        /// </summary>
        private static TPointF Get(TPointF[] Points, int index)
        {
            if (index < 0) index = 0;
            if (index > Points.Length - 1) index = Points.Length - 1;
            return Points[index];
        }

        /// <summary>
        /// Returns the distance between the given points. If one of them is a Skip point, it returns 0.
        /// </summary>
        private static double Distance(TPointF[] Points, bool[] Skip, int i1, int i2)
        {
            // Indices are clamped the same way as in Get. Skip, when given, must be at least as
            // long as Points.
            if (i1 < 0) i1 = 0;
            if (i2 < 0) i2 = 0;
            if (i1 > Points.Length - 1) i1 = Points.Length - 1;
            if (i2 > Points.Length - 1) i2 = Points.Length - 1;

            if (Skip != null)
                if (Skip[i1] || Skip[i2])
                {
                    return 0;
                }
            return Math.Sqrt(Math.Pow(Points[i1].X - Points[i2].X, 2) + Math.Pow(Points[i1].Y - Points[i2].Y, 2));
        }

        #endregion

        #region ErrorBars
        /// <summary>
        /// Draws horizontal and vertical error bars for every point whose RowInfo entry is not
        /// negative and that is not skipped. RowInfo maps the point to its row in the error-value
        /// arrays.
        /// </summary>
        private void DrawErrorBars(TUIRectangle Rectangle, MongoMessage XAxis, MongoMessage YAxis, WarningRegions Context, TPointF[] Points, bool[] Skip, TChartErrorBars XErrorBars, TChartErrorBars YErrorBars, int[] RowInfo)
        {
            if (Points == null) return;
            if (XErrorBars == null && YErrorBars == null) return;

            for (int i = 0; i < Points.Length; i++)
            {
                if (RowInfo[i] < 0) continue;
                if (Skip != null && Skip[i]) continue;

                // Pixels per axis unit are the rectangle extent divided by LoopContinue -
                // MergeChunks. A zero range gives a scale of 0, which collapses bars onto the
                // point instead of dividing by zero.
                double x = XAxis.LoopContinue - XAxis.MergeChunks;
                double unitsPerXWidth = x == 0 ? 0 : Rectangle.Width / x;
                this.DrawErrorBar(Rectangle.Left, XAxis, YAxis, Context, Points[i], XErrorBars, TChartErrorBarDirection.Horizontal, RowInfo[i], unitsPerXWidth);

                double y = YAxis.LoopContinue - YAxis.MergeChunks;
                double unitsPerYWidth = y == 0 ? 0 : Rectangle.Height / y;
                // The vertical scale is negated so that a positive error value lowers Y. This
                // matches the StdDev mapping in DrawErrorBar, which places YAxis.LoopContinue at
                // Rectangle.Top.
                this.DrawErrorBar(Rectangle.Top, XAxis, YAxis, Context, Points[i], YErrorBars, TChartErrorBarDirection.Vertical, RowInfo[i], -unitsPerYWidth);
            }
        }

        /// <summary>
        /// Draws one bar along a single direction from cVal, the point's coordinate on that axis,
        /// to values offset by the error amounts times unitsPerAxisValueWidth. A null bar set, no
        /// plus values, or a row past the end of ValuesPlus draws nothing.
        /// </summary>
        private void DrawErrorBar(double rectAxisPos, MongoMessage XAxis, MongoMessage YAxis, WarningRegions Context, TPointF point, TChartErrorBars errorBars, TChartErrorBarDirection errorBarDirection, int row, double unitsPerAxisValueWidth)
        {
            if (errorBars == null) return;
            if (errorBars.ValuesPlus == null || row >= errorBars.ValuesPlus.Length) return;

            using (TUIPen pen = Unnormalize(errorBars.LineOptions, TableType.PartitionKey, false))
            {
                double cVal = errorBarDirection == TChartErrorBarDirection.Horizontal ? point.X : point.Y;

                // For StdDev bars the centre is not the point but StdAvg mapped to pixels.
                // Horizontally MergeChunks lands at rectAxisPos; vertically LoopContinue lands at
                // rectAxisPos.
                if (errorBars.ErrorType == TChartErrorBarErrorType.StdDev)
                {
                    if (errorBarDirection == TChartErrorBarDirection.Horizontal)
                    {
                        cVal = rectAxisPos + (-XAxis.MergeChunks + errorBars.StdAvg) * unitsPerAxisValueWidth;
                    }
                    else
                    {
                        cVal = rectAxisPos - (YAxis.LoopContinue - errorBars.StdAvg) * unitsPerAxisValueWidth;
                    }
                }

                double plusCVal = cVal;
                double minusCVal = cVal;

                // Plus and Minus move only one end, and Both moves each end by its own value.
                // Example: cVal 100, plus 2, minus 1, scale 10 gives a bar from 90 to 120. None
                // and unknown types draw nothing.
                switch (errorBars.BarType)
                {
                    case TChartErrorBarBarType.None:
                        return;
                    case TChartErrorBarBarType.Plus:
                        plusCVal += errorBars.ValuesPlus[row] * unitsPerAxisValueWidth;
                        break;
                    case TChartErrorBarBarType.Minus:
                        minusCVal -= errorBars.ValuesMinus[row] * unitsPerAxisValueWidth;
                        break;
                    case TChartErrorBarBarType.Both:
                        plusCVal += errorBars.ValuesPlus[row] * unitsPerAxisValueWidth;
                        minusCVal -= errorBars.ValuesMinus[row] * unitsPerAxisValueWidth;
                        break;
                    default:
                        return;
                }

                // A NaN or infinite end, for example from a missing error value, skips the whole
                // bar.
                if (double.IsNaN(minusCVal) || double.IsInfinity(minusCVal)) return;
                if (double.IsNaN(plusCVal) || double.IsInfinity(plusCVal)) return;

                if (errorBarDirection == TChartErrorBarDirection.Horizontal)
                {
                    Context.GetDriveRoots(XAxis, YAxis, pen, minusCVal, point.Y, plusCVal, point.Y);
                    // T-shaped bars add a cap across each drawn end, spanning 2.25 units on either
                    // side of the bar line. The caps are only added for the ends that the bar type
                    // extends.
                    if (errorBars.IsTShaped)
                    {
                        if (errorBars.BarType == TChartErrorBarBarType.Minus || errorBars.BarType == TChartErrorBarBarType.Both)
                            Context.GetDriveRoots(XAxis, YAxis, pen, minusCVal, point.Y + 2.25, minusCVal, point.Y - 2.25);
                        if (errorBars.BarType == TChartErrorBarBarType.Plus || errorBars.BarType == TChartErrorBarBarType.Both)
                            Context.GetDriveRoots(XAxis, YAxis, pen, plusCVal, point.Y + 2.25, plusCVal, point.Y - 2.25);
                    }
                }
                else
                {
                    Context.GetDriveRoots(XAxis, YAxis, pen, point.X, minusCVal, point.X, plusCVal);
                    if (errorBars.IsTShaped)
                    {
                        if (errorBars.BarType == TChartErrorBarBarType.Minus || errorBars.BarType == TChartErrorBarBarType.Both)
                            Context.GetDriveRoots(XAxis, YAxis, pen, point.X + 2.25, minusCVal, point.X - 2.25, minusCVal);
                        if (errorBars.BarType == TChartErrorBarBarType.Plus || errorBars.BarType == TChartErrorBarBarType.Both)
                            Context.GetDriveRoots(XAxis, YAxis, pen, point.X + 2.25, plusCVal, point.X - 2.25, plusCVal);
                    }
                }
            }
        }
        #endregion

        #region DropBars
        /// <summary>
        /// Draws, for every point with no Skip check, a vertical segment from the point to the Y
        /// coordinate rectAxisPos. DropBars must not be null.
        /// </summary>
        private void DrawDropLines(WarningRegions Context, TPointF[] Points, TChartDropBars DropBars, MongoMessage XAxis, MongoMessage YAxis, double rectAxisPos)
        {
            if (DropBars.DropLines == null) return;

            using (TUIPen defaultPen = Unnormalize(DropBars.DropLines, TableType.OptionTypeRole, false))
            {
                for (int i = 0; i < Points.Length; i++)
                {
                    Context.GetDriveRoots(XAxis, YAxis, defaultPen, Points[i].X, Points[i].Y, Points[i].X, rectAxisPos);
                }
            }
        }
        #endregion

        #region HiLoLines
        /// <summary>
        /// Draws the segment First to Second with a pen built from lineOptions, or nothing when
        /// lineOptions is null.
        /// </summary>
        private void DrawLine(WarningRegions Context, TPointF First, TPointF Second, ChartLineOptions lineOptions, MongoMessage XAxis, MongoMessage YAxis)
        {
            if (lineOptions == null) return;

            using (TUIPen pen = Unnormalize(lineOptions, TableType.ImplMap, false))
            {
                Context.GetDriveRoots(XAxis, YAxis, pen, First.X, First.Y, Second.X, Second.Y);
            }
        }
        #endregion

        #region Support
        /// <summary>
        /// Makes Points at least as long as Second, copying Second's tail into the new slots.
        /// Example: lengths 2 and 4 give Points[0..1] followed by Second[2..3]. A longer Points is
        /// kept and never truncated. A null Points becomes a clone, so it never shares Second's
        /// array.
        /// </summary>
        private static void GrowPoints(ref TPointF[] Points, TPointF[] Second)
        {
            if (Points == null)
            {
                Points = (TPointF[])Second.Clone();
                return;
            }

            if (Points.Length >= Second.Length) return;

            TPointF[] newPoints = new TPointF[Second.Length];
            System.Array.Copy(Points, 0, newPoints, 0, Points.Length);
            System.Array.Copy(Second, Points.Length, newPoints, Points.Length, Second.Length - Points.Length);

            Points = newPoints;
        }

        /// <summary>
        /// Folds one series into HiLo: LineCount[i] keeps the point with the lowest Y at index i,
        /// and IsDBNullMethod[i] keeps the one with the highest Y. Example: series Y values 50 and
        /// then 30 at the same index leave 30 in LineCount and 50 in IsDBNullMethod.
        /// </summary>
        private void AddHiLoPoints(TPointF[] Points, Planerator HiLo, bool[] Skip, TChartDropBars DropBars)
        {
            if (Points == null || Points.Length == 0) return;

            // SettingFilter[i] true marks a slot that has no accepted value yet, so the next
            // non-skipped point overwrites it regardless of the comparison. It starts as a copy of
            // Skip so points skipped in the first series are not counted as extremes.
            if (HiLo.SettingFilter == null)
            {
                if (Skip == null)
                    HiLo.SettingFilter = new bool[Points.Length];
                else
                    HiLo.SettingFilter = (bool[])Skip.Clone();
            }

            // Growing both extremes here seeds any new slots with this series' own points before
            // the comparisons run. A new slot therefore holds a real value even though its flag
            // starts false.
            GrowPoints(ref HiLo.IsDBNullMethod, Points);
            GrowPoints(ref HiLo.LineCount, Points);

            // Widens the flags to Skip's length and then to Points' length. New entries are false
            // because their slots were just seeded by GrowPoints.
            if (Skip != null && HiLo.SettingFilter.Length < Skip.Length)
            {
                bool[] newSkip = new bool[Skip.Length];
                System.Array.Copy(HiLo.SettingFilter, 0, newSkip, 0, HiLo.SettingFilter.Length);
                HiLo.SettingFilter = newSkip;
            }

            if (HiLo.SettingFilter.Length < Points.Length)
            {
                bool[] newSkip = new bool[Points.Length];
                System.Array.Copy(HiLo.SettingFilter, 0, newSkip, 0, HiLo.SettingFilter.Length);
                HiLo.SettingFilter = newSkip;
            }


            // Remembers the drop-bar settings so DrawHiLoLines and DrawUpDownBars can find their
            // line and bar formats later.
            HiLo.PInvokeImpl = DropBars;

            for (int i = 0; i < Points.Length; i++)
            {
                if (Skip != null && Skip[i]) continue;

                if (HiLo.SettingFilter[i] || Points[i].Y < HiLo.LineCount[i].Y)
                {
                    HiLo.LineCount[i].Y = Points[i].Y;
                    HiLo.LineCount[i].X = Points[i].X;
                }

                if (HiLo.SettingFilter[i] || Points[i].Y > HiLo.IsDBNullMethod[i].Y)
                {
                    HiLo.IsDBNullMethod[i].Y = Points[i].Y;
                    HiLo.IsDBNullMethod[i].X = Points[i].X;
                }
                HiLo.SettingFilter[i] = false;
            }
        }
        /// <summary>
        /// Joins the lowest and highest point at each index. Drawing is abandoned if the three
        /// arrays differ in length, and indices whose flag is still set, meaning no series supplied
        /// a value, are left out.
        /// </summary>
        private void DrawHiLoLines(WarningRegions Context, Planerator HiLo, MongoMessage XAxis, MongoMessage YAxis)
        {
            if (HiLo.PInvokeImpl == null || HiLo.PInvokeImpl.HiLoLines == null) return;
            if (HiLo.LineCount.Length != HiLo.IsDBNullMethod.Length) return;
            if (HiLo.LineCount.Length != HiLo.SettingFilter.Length) return;

            using (TUIPen pen = Unnormalize(HiLo.PInvokeImpl.HiLoLines, TableType.PftNegative, false))
            {
                for (int i = 0; i < HiLo.IsDBNullMethod.Length; i++)
                {
                    if (HiLo.SettingFilter[i]) continue;
                    Context.GetDriveRoots(XAxis, YAxis, pen, HiLo.LineCount[i].X, HiLo.LineCount[i].Y, HiLo.IsDBNullMethod[i].X, HiLo.IsDBNullMethod[i].Y);
                }
            }
        }
        #endregion

        #region HL Area
        /// <summary>
        /// Draws one bar per index between the points in ApplicationXml and RemovedRe. Indices
        /// flagged in UserState are skipped, and the loop stops at the first index that RemovedRe
        /// does not cover.
        /// </summary>
        private void DrawUpDownBars(WarningRegions Context, Planerator HiLo, MongoMessage XAxis, MongoMessage YAxis)
        {
            if (HiLo.PInvokeImpl == null) return;
            if (HiLo.ApplicationXml == null || HiLo.RemovedRe == null) return;

            for (int r = 0; r < HiLo.ApplicationXml.Length; r++)
            {
                if (HiLo.UserState != null && HiLo.UserState[r])
                {
                    continue;
                }

                if (r >= HiLo.RemovedRe.Length)
                {
                    return;
                }


                // A larger Y in ApplicationXml than in RemovedRe selects UpBar; otherwise DownBar
                // is used. A missing format skips only that bar.
                bool hto = HiLo.ApplicationXml[r].Y > HiLo.RemovedRe[r].Y;
                TChartOneDropBar upDownBar = hto ? HiLo.PInvokeImpl.UpBar : HiLo.PInvokeImpl.DownBar;
                if (upDownBar == null) continue;

                // Half the bar width: the Members spacing divided by one plus the gap percentage.
                // Example: Members 30 and GapWidth 50 give 30 / 1.5 / 2 = 10, so the bar spans 10
                // units each side.
                double barWidth = HiLo.Members / (1.0 + upDownBar.GapWidth / 100.0) / 2.0;

                // Min and Max order the two Y values so the rectangle has a non-negative height
                // whichever bar type applies.
                TUIRectangle rect = TUIRectangle.FromLTRB(HiLo.ApplicationXml[r].X - barWidth, Math.Min(HiLo.ApplicationXml[r].Y, HiLo.RemovedRe[r].Y),
                       HiLo.RemovedRe[r].X + barWidth, Math.Max(HiLo.ApplicationXml[r].Y, HiLo.RemovedRe[r].Y));

                TableType t = hto ? TableType.PftPropertyElement : TableType.PftAddonKind;
                using (TUIPen pen = Unnormalize(upDownBar.Frame.LineOptions, t, false))
                using (TUIBrush brush = BindModel(Context.CbSyms, Calltype, rect, upDownBar.Frame.FillOptions, t, ExplicitLayout, false))
                {
                    Context.TicksPerUnit(XAxis, YAxis, pen, brush, rect.X, rect.Y, rect.Width, rect.Height);
                }

            }
        }
        #endregion

        #region DataLabels

        /// <summary>
        /// Sets the label anchor and the InternalField and OuterTryCount values from the label's
        /// configured position, adjusted for bars and reversed axes.
        /// </summary>
        private static void SetDataLabelPosition(OrderTotal Label, TPointF Point, TUIRectangle ChartBounds, TUIRectangle PlotBounds, TUIRectangle LabelBounds, bool InsideBar, double BarHeight, bool ReverseX, bool ReverseY)
        {
            TDataLabelPosition pos = Label.LastRead.LabelOptions.Position;

            // For labels inside a bar, Default becomes Center. Outside a bar, Default falls
            // through to SetDefaultLabelPosition.
            if (InsideBar && pos == TDataLabelPosition.Default)
                pos = TDataLabelPosition.Center;

            // On reversed axes, positions are swapped so that left and right, and above and below,
            // keep their on-screen meaning. dx and dy carry the same reversal as a sign.
            if (ReverseX)
            {
                if (pos == TDataLabelPosition.Right) pos = TDataLabelPosition.Left;
                else if (pos == TDataLabelPosition.Left) pos = TDataLabelPosition.Right;
            }

            if (ReverseY)
            {
                if (pos == TDataLabelPosition.Below) pos = TDataLabelPosition.Above;
                else if (pos == TDataLabelPosition.Above) pos = TDataLabelPosition.Below;
            }

            double dx = ReverseX ? -1 : 1;
            double dy = ReverseY ? -1 : 1;

            switch (pos)
            {
                case TDataLabelPosition.Any:
                    // The default anchor must be set first, because ToMont reads
                    // Label.HourOfDay.SaveProperty from it before replacing it.
                    SetDefaultLabelPosition(InsideBar, BarHeight, Label, Point, ReverseX, dx);
                    Label.HourOfDay = ChunkFooter.ToMont(ChartBounds, PlotBounds, LabelBounds, GetTheType(Label.HourOfDay.SaveProperty), Label.LastRead, dx, dy, false);
                    return;

                case TDataLabelPosition.Center:
                    // Inside a bar, the anchor moves down by half BarHeight; otherwise it stays on
                    // the point.
                    double height = InsideBar ? BarHeight : 0;
                    Label.HourOfDay = new FlushTimeMeter(new TUIRectangle(Point.X, Point.Y + height / 2, 0, 0));
                    Label.InternalField = LeafOct.InvalidMd5;
                    Label.OuterTryCount = BaseDomain.MathContextVar;
                    return;

                case TDataLabelPosition.Above:
                    // Above, Below, Left and Right anchor 5 units from the point in that
                    // direction.
                    Label.HourOfDay = new FlushTimeMeter(new TUIRectangle(Point.X, Point.Y - 5, 0, 0));

                    Label.InternalField = LeafOct.InvalidMd5;
                    Label.OuterTryCount = BaseDomain.AssemblyFlags;
                    return;

                case TDataLabelPosition.Below:
                    Label.HourOfDay = new FlushTimeMeter(new TUIRectangle(Point.X, Point.Y + 5, 0, 0));

                    Label.InternalField = LeafOct.InvalidMd5;
                    Label.OuterTryCount = BaseDomain.Modules;
                    return;


                case TDataLabelPosition.Left:
                    Label.HourOfDay = new FlushTimeMeter(new TUIRectangle(Point.X - 5, Point.Y, 0, 0));
                    Label.InternalField = LeafOct.Version1MD5;
                    Label.OuterTryCount = BaseDomain.MathContextVar;
                    return;

                case TDataLabelPosition.Right:
                    Label.HourOfDay = new FlushTimeMeter(new TUIRectangle(Point.X + 5, Point.Y, 0, 0));

                    Label.InternalField = LeafOct.Diamond;
                    Label.OuterTryCount = BaseDomain.MathContextVar;
                    return;
                default:
                    SetDefaultLabelPosition(InsideBar, BarHeight, Label, Point, ReverseX, dx);
                    return;
            }

        }

        /// <summary>
        /// Inside a bar, the anchor is half BarHeight below the point. Otherwise it is 5 units to
        /// the side given by DirectionX. Example: point (100, 40) outside a bar gives (105, 40), or
        /// (95, 40) with ReverseX, where DirectionX is -1.
        /// </summary>
        private static void SetDefaultLabelPosition(bool InsideBar, double BarHeight, OrderTotal Label, TPointF Point, bool ReverseX, double DirectionX)
        {
            double height = InsideBar ? BarHeight : 0;
            double width = InsideBar ? 0 : 5 * DirectionX;
            Label.HourOfDay = new FlushTimeMeter(new TUIRectangle(Point.X + width, Point.Y + height / 2, 0, 0));
            // The InternalField choice follows the side the anchor moved to: one value inside a
            // bar, and separate values for a shift to the left on a reversed axis and to the right
            // otherwise.
            if (InsideBar)
                Label.InternalField = LeafOct.InvalidMd5;
            else
                if (ReverseX)
                    Label.InternalField = LeafOct.Version1MD5;
                else
                    Label.InternalField = LeafOct.Diamond;
            Label.OuterTryCount = BaseDomain.MathContextVar;
        }
        #endregion
    }
}

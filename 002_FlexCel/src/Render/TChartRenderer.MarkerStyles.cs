using System;
using System.Collections.Concurrent;
using System.Linq;
using FlexCel.Core;
using FlexCel.Render;
using System.Drawing;
#if(WPF)
using TBitmap = System.Windows.Media.Imaging.RenderTargetBitmap;
using TGraphics = FlexCel.Render.WPFGraphicsObject;
using TFont = System.Windows.Media.FontFamily;
using TPen = System.Windows.Media.Pen;
#elif (XAMARINMAC)
using TBitmap = AppKit.NSImage;
using TGraphics = System.Object;
using TFont = AppKit.NSFont;
using TPen = AppKit.NSPen;
#elif (XAMARINIOS)
using TBitmap = UIKit.UIImage;
using TGraphics = System.Object;
using TFont = UIKit.UIFont;
using TPen = System.Object;
#elif (NETCOREAPP)
using TBitmap = System.Drawing.Image;
using TGraphics = SkiaGraphics;
using TFont = System.Drawing.Font;
using TPen = System.Drawing.Pen;
#else
using TBitmap = System.Drawing.Image;
using TGraphics = System.Drawing.Graphics;
using TFont = System.Drawing.Font;
using TPen = System.Drawing.Pen;
#endif

namespace FlexCel.Render
{
    internal partial class TChartRenderer : TBaseChartRenderer
    {
        #region Methods
        internal override void UnZipCatalog(TPointFormat jc, ChartSeriesOptions handsDocks, ChartSeries adaptsTimings1, TSeriesPoint isBase, bool exceedsUnspecified, TPointF hotEditMode, double okByRef, bool hasCore, out TUIPen detailsItems, out TUIBrush shouldPartial, out double searchedField, out TChartMarkerType setCursor, out TUISize lowerDesc)
        {
            detailsItems = null;
            shouldPartial = null;
            searchedField = 100d;
            lowerDesc = new TUISize(0, 0);

            int rowToAdd = StdErrWriter.SameOptions && hasCore
            ? isBase.PointIndex
            : isBase.SeriesIndex;

            setCursor = GetAutomaticMarkerType(rowToAdd);
            if (jc.SeriesOptions != null || jc.PointOptions != null || handsDocks != null)
            {
                if (jc.SeriesOptions == null)
                {
                    searchedField = (Prepare2(exceedsUnspecified, handsDocks) * 2 + 3) * 20d;
                }
                else
                {
                    searchedField = (Prepare2(exceedsUnspecified, jc.SeriesOptions) * 2 + 3) * 20d;
                }
                ChartSeriesMarkerOptions marker = null;
                if (handsDocks != null && handsDocks.MarkerOptions != null)
                {
                    marker = handsDocks.MarkerOptions;
                    TChartMarkerType itemMarker = TChartMarkerType.Circle;
                    IsIntermediate(marker, ref itemMarker, ref searchedField, ref lowerDesc);
                    if (itemMarker == TChartMarkerType.None) setCursor = TChartMarkerType.None;
                }

                if (jc.SeriesOptions != null && jc.SeriesOptions.MarkerOptions != null)
                {
                    marker = jc.SeriesOptions.MarkerOptions;
                    IsIntermediate(marker, ref setCursor, ref searchedField, ref lowerDesc);
                }

                if (jc.PointOptions != null && jc.PointOptions.MarkerOptions != null)
                {
                    marker = jc.PointOptions.MarkerOptions;
                    IsIntermediate(marker, ref setCursor, ref searchedField, ref lowerDesc);
                }

                if (marker == null)
                {
                    SetCondition(jc, exceedsUnspecified, out detailsItems, out shouldPartial, out searchedField, setCursor);
                    return;
                }

                if (setCursor == TChartMarkerType.None) return;

                double mult = okByRef < 0 ? searchedField : okByRef * 20d;

                var defs = JobResumed(mult, hotEditMode);

                GetAdapter(defs, jc.SeriesNumber, marker, setCursor, exceedsUnspecified, ref detailsItems, ref shouldPartial, jc.SeriesCount);
            }
            else
            {
                searchedField = 100;
            }
        }

        private static void IsIntermediate(ChartSeriesMarkerOptions errorCorrection, ref TChartMarkerType setName, ref double vehicle, ref TUISize cdfhash)
		{
            if (errorCorrection.MarkerImageSize.Width > 0) 
                cdfhash = errorCorrection.MarkerImageSize;
            if (errorCorrection.MarkerSize > 0) 
                vehicle = errorCorrection.MarkerSize;

            if (!errorCorrection.AutomaticShape || errorCorrection.MarkerType != TChartMarkerType.None)
                setName = errorCorrection.MarkerType;
		}

        private void SetCondition(TPointFormat jc, bool exceedsUnspecified, out TUIPen detailsItems, out TUIBrush shouldPartial, out double searchedField, TChartMarkerType setCursor)
        {
            detailsItems = TestSafe(Workbook, jc.SeriesNumber, exceedsUnspecified, Zoom, PngOptimizer, jc.SeriesCount);
            if (EmitMethods(setCursor))
            {
                shouldPartial = AddDefinition(Workbook, jc.SeriesNumber + EqualityTests(exceedsUnspecified), exceedsUnspecified, PngOptimizer, jc.SeriesCount);
            }
            else
            {
                shouldPartial = null;
            }

            searchedField = (Prepare2(exceedsUnspecified, jc.SeriesOptions) * 2 + 3) * 20d;
        }

        private double Prepare2(bool action, ChartSeriesOptions collapsed)
        {
            bool allocated = collapsed != null && collapsed.LineOptions != null && collapsed.LineOptions.Line != null;
            int lineWidth = 12700;

            if (action)
            {
                TLineStyle renderer = allocated ? collapsed.LineOptions.Line.LineStyle : null;
                bool seekable;
                lineWidth = TShapeLine.WrapException(Workbook, TChartStyleDefaults.DefaultLine(TChartStyleElement.LinkTo, PngOptimizer), renderer, true, out seekable).Width.Value;
            }

            if (allocated)
                return collapsed.LineOptions.Line.GetWidth(Workbook, lineWidth) / 12700d;

            return lineWidth / 12700d;
        }

        private static TPointF[] OnClickDock(TPointF[] obscured, int rest, int associates)
        {
            if (rest == 0 && associates == obscured.Length)
                return obscured;

            var sync = new TPointF[associates - rest + 1];
            Array.Copy(obscured, rest, sync, 0, sync.Length);
            return sync;
        }

        private static void FocusItem(TAxisCanvas retainMaximumsCreator, TUIPen linesGradient, TPointF[] implementFilter, bool[] markScrollable, int canAdvance, int approvalsEnabled, TAxisInfo intensity, TAxisInfo wrappable, bool c2EaseInOut)
        {
            //Why create a bigger path if we don't have to.
            int maxBase = approvalsEnabled - canAdvance + 1;
            if ((c2EaseInOut || implementFilter.Length <= 2) && (canAdvance != 0 || approvalsEnabled != implementFilter.Length - 1))
            {
                implementFilter = OnClickDock(implementFilter, canAdvance, approvalsEnabled);
            }

            if (c2EaseInOut || implementFilter.Length <= 2)
            {
                retainMaximumsCreator.DrawLines(intensity, wrappable, linesGradient, implementFilter);
            }
            else
            {
                TPointF[] largerPoints = new TPointF[3 * maxBase - 2];

                for (int i = canAdvance; i <= approvalsEnabled; i++)
                {
                    TextInput(largerPoints, implementFilter, markScrollable, i, i - canAdvance);
                }

                retainMaximumsCreator.DrawAndFillBeziers(intensity, wrappable, linesGradient, null, largerPoints, false);
            }
        }


        private static void TextInput(TPointF[] levelKeyword, TPointF[] points, bool[] markScrollable, int i, int index)
        {
            double skippedThreshold = AddToUri(points, markScrollable, i, i + 1); //Length between p and p+1. 0 if one is a missing value
            double prev = AddToUri(points, markScrollable, i- 1, i + 1); //Length from p-1 to p+1. 0 if one is a missing value
            double next = AddToUri(points, markScrollable, i, i + 2); //Length from p to p + 2. 0 if one is a missing value.
            
            levelKeyword[index * 3] = points[i];
            double prevFactor = 1;
            double nextFactor = 1;
            if (prev == 0 || next == 0)
            { 
                prevFactor = 0;
                nextFactor = 0;
            }
            else if (prev / 6 <= skippedThreshold/2 && next / 6 <= skippedThreshold/2)
            {
                prevFactor = i > 0 ? 1.0/6 : 2.0/6; //1/6 for internal points, 2/6 for the first and last
                if (i < points.Length - 2) 
                    nextFactor = 1.0/6;
                else
                    nextFactor = 2.0/6;
            }
            else if(prev/6 > skippedThreshold/2 && next/6 > skippedThreshold/2)
            {
                prevFactor = skippedThreshold/2/prev;
                nextFactor = skippedThreshold/2/next;
            }
            else if(prev/6 > skippedThreshold/2)
            {
                prevFactor = skippedThreshold/2/prev;
                nextFactor = skippedThreshold/2 / next * (next/prev);
            }
            else
            {
                prevFactor = skippedThreshold/2 / prev *(prev/next);
                nextFactor = skippedThreshold/2 / next;
            }

            IsUTF8(levelKeyword, index * 3 + 1, FromTo(points, i,  i + 1,  i - 1, prevFactor));
            IsUTF8(levelKeyword, index * 3 + 2, FromTo(points, i + 1, i, i + 2, nextFactor));
        }

        private static void IsUTF8(TPointF[] obscured, int words, TPointF impersonateArgumentHandler)
        {
            if (words < 0) return;
            if (words >= obscured.Length) return;

            obscured[words] = impersonateArgumentHandler;
        }

        private static TPointF FromTo(TPointF[] categories, int clearSize, int from, int to, double isAll)
        {
            TPointF giveGood = LiteralTest(categories, clearSize);
            TPointF commands1 = LiteralTest(categories, from);
            TPointF invokeClosest = LiteralTest(categories, to);

            double urlFor = (commands1.X - invokeClosest.X) * isAll;
            double precision = (commands1.Y - invokeClosest.Y) * isAll;

            giveGood.X += urlFor;
            giveGood.Y += precision;
            return giveGood;
        }

        private static TPointF LiteralTest(TPointF[] admins, int isInRange)
        {
            if (isInRange < 0)
                isInRange = 0;

            if (isInRange >= admins.Length)
                isInRange = admins.Length - 1;

            return (admins[isInRange]);
        }

        /// <summary>
        /// Return the distance between 2 points, checking for missing values.
        /// </summary>
        /// <param name="points"></param>
        /// <param name="markScrollable">Missingvalues. Can be set to null</param>
        /// <param name="first"></param>
        /// <param name="second"></param>
        private static double AddToUri(TPointF[] points, bool[] markScrollable, int first, int second)
        {
            if (first < 0) first = 0;
            if (second < 0) second = 0;

            if (first >= points.Length)
                first = points.Length - 1;

            if (second >= points.Length)
                second = points.Length - 1;

            if (markScrollable != null)
            {
                if(markScrollable[first] || markScrollable[second])
                return 0;
            }
            return Math.Sqrt(Math.Pow(points[first].X - points[second].X, 2) + Math.Pow(points[first].Y - points[second].Y, 2));
        }

        private void CronSchedule(TUIRectangle squirrelGrant, TAxisInfo visibleItems, TAxisInfo unhandledCertainly, TAxisCanvas canvas, TPointF[] decarceration, bool[] markScrollable, TChartErrorBars yErrorBars, TChartErrorBars xErrorBars, int[] wroteMultiple)
        {
            if (decarceration == null) return;
            if (yErrorBars == null && xErrorBars == null) return;

            for (int i = 0; i < decarceration.Length; i++)
            {
                if (wroteMultiple[i] >= 0)
                {
                    if (markScrollable == null || !markScrollable[i])
                    {
                        double itemsLog = visibleItems.ParamMax - visibleItems.ParamMin;
                        double diff = itemsLog == 0 ? 0 : squirrelGrant.Width / itemsLog;

                        WriteLongFixed(squirrelGrant.Left, visibleItems, unhandledCertainly, canvas, decarceration[i], yErrorBars, TChartErrorBarDirection.Horizontal, wroteMultiple[i], diff);

                        double itemsLog2 = unhandledCertainly.ParamMax - unhandledCertainly.ParamMin;
                        double diff2 = itemsLog2 == 0 ? 0 : squirrelGrant.Height / itemsLog2;
                        WriteLongFixed(squirrelGrant.Top, visibleItems, unhandledCertainly, canvas,  decarceration[i], xErrorBars, TChartErrorBarDirection.Vertical, wroteMultiple[i], -diff2);
                    }
                }
            }
        }

        private void WriteLongFixed(double asoffset, TAxisInfo speedsImages, TAxisInfo speedsCommodities, TAxisCanvas fri, TPointF redeployment, TChartErrorBars errorBars, TChartErrorBarDirection forcesFill, int pointIndex, double diff)
        {
            if (errorBars == null) return;
            if (errorBars.ValuesPlus == null || pointIndex >= errorBars.ValuesPlus.Length) return;

            using (TUIPen redeploymentZero = UnwrapPackage(errorBars.LineOptions, TChartStyleElement.LogicalChild, true))
            {
                double position = forcesFill == TChartErrorBarDirection.Horizontal ? redeployment.X : redeployment.Y;
                if (errorBars.ErrorType == TChartErrorBarErrorType.StdDev)
                {
                    if (forcesFill == TChartErrorBarDirection.Horizontal)
                    {
                        position = asoffset + (-speedsImages.ParamMin + errorBars.StdAvg) * diff;
                    }
                    else
                    {
                        position = asoffset - (speedsCommodities.ParamMax - errorBars.StdAvg) * diff;

                    }
                }

                double to2 = position;

                switch (errorBars.BarType)
                {
                    case TChartErrorBarBarType.None:
                        return;

                    case TChartErrorBarBarType.Both:
                        position += errorBars.ValuesPlus[pointIndex] * diff;
                        to2 -= errorBars.ValuesMinus[pointIndex] * diff;
                        break;

                    case TChartErrorBarBarType.Plus:
                        position += errorBars.ValuesPlus[pointIndex] * diff;
                        break;

                    case TChartErrorBarBarType.Minus:
                        to2 -= errorBars.ValuesMinus[pointIndex] * diff;
                        break;

                    default:
                        return;
                }


                if (double.IsNaN(to2) || double.IsInfinity(to2)) return;
                if (double.IsNaN(position) || double.IsInfinity(position)) return;

                if (forcesFill == TChartErrorBarDirection.Horizontal)
                {
                    fri.DrawLine(speedsImages, speedsCommodities, redeploymentZero, to2, redeployment.Y, position, redeployment.Y);
                    if (errorBars.IsTShaped)
                    {
                        if (errorBars.BarType == TChartErrorBarBarType.Minus || errorBars.BarType == TChartErrorBarBarType.Both)
                            fri.DrawLine(speedsImages, speedsCommodities, redeploymentZero, to2, redeployment.Y + 2.25, to2, redeployment.Y - 2.25);
                        
                        if (errorBars.BarType == TChartErrorBarBarType.Plus || errorBars.BarType == TChartErrorBarBarType.Both)
                            fri.DrawLine(speedsImages, speedsCommodities, redeploymentZero, position, redeployment.Y + 2.25, position, redeployment.Y - 2.25);
                    }                    
                }
                else
                {
                    fri.DrawLine(speedsImages, speedsCommodities, redeploymentZero, redeployment.X, to2, redeployment.X, position);
                    if (errorBars.IsTShaped)
                    {
                        if (errorBars.BarType == TChartErrorBarBarType.Minus || errorBars.BarType == TChartErrorBarBarType.Both)
                            fri.DrawLine(speedsImages, speedsCommodities, redeploymentZero, redeployment.X + 2.25, to2, redeployment.X - 2.25, to2);

                        if (errorBars.BarType == TChartErrorBarBarType.Plus || errorBars.BarType == TChartErrorBarBarType.Both)
                            fri.DrawLine(speedsImages, speedsCommodities, redeploymentZero, redeployment.X + 2.25, position, redeployment.X - 2.25, position);
                    }      
                }
            }
        }
        #endregion
    }
}

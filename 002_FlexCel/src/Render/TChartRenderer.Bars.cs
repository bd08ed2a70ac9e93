/*
 * Lays out and draws the bars of one bar or column series. For each data point, CreateKey turns
 * the value into a rectangle along the value axis, offset by what the bottom or top array already
 * holds for that category. It clips a copy of the rectangle to the plot area for labels and
 * stacked bounds, then fills the bar, places its label and draws series lines. It also records
 * anchors for error bars, which are drawn after the loop. Skipped points are tracked in a bool
 * array that CloseAsync creates lazily and SetAttributes reads, so either may find it null. The
 * bottom, top and trayRect arrays are updated in place per category.
 */
using System;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using FlexCel.Core;

namespace FlexCel.Render
{
    internal partial class TChartRenderer : TBaseChartRenderer
    {
        #region Bars
        	/// <summary>
        	/// The value-axis map is map and the category-axis map is otherMap. The bottom and top
        	/// arrays hold per-category stacking offsets for values above and below the baseline,
        	/// and either may be null.
        	/// </summary>
        	private void CreateKey(ExcelChart chart, ChartSeries serie, int serieCount, int serieIndex, TAxisCanvas step, TUIRectangle chartArea, TUIRectangle plotArea, TBarChartOptions barChartOptions, TAxisInfo otherMap, TAxisInfo map, int horzAxisCount, double[] bottom, double[] top, TPointLabels sectorLabels, TUIRectangle[] trayRect, int serieNumber)
		{
			if (horzAxisCount <= 0) return;

			if (serie == null || serie.DataValues == null) return;

			int k = TestTwelve(otherMap);

			double zx, labelHeight, gapWidth, space, firstOffset;
			// If CreateTextView returns false, nothing is drawn; otherwise it supplies the axis
			// length zx, the category step gapWidth, the bar thickness space and the first
			// category offset.
			if (!CreateTextView(plotArea, barChartOptions, map.Horizontal, horzAxisCount, serieIndex, k, out zx, out labelHeight, out gapWidth, out space, out firstOffset))
				return;
			
			double offset = firstOffset;
			
			// Example: with 2 series, space 10 and BarOverlap 50, overlap is 2 * 10 * 1.5 = 30
			// pixels added to each bar's position.
			double overlap = serieCount * space * (1 + barChartOptions.BarOverlap / 100.0);
		
			TPointF? prevLinePoint = null;
			TPointF[] errorPoints = null;
			int[] errIndexValues = null;

			if (serie.VerticalErrorBars != null && serie.VerticalErrorBars.ValuesPlus != null)
			{
				// Error points are only collected when vertical error bars have plus values. An
				// errIndexValues entry stays -1 when its bar is never drawn.
				errorPoints = new TPointF[serie.DataValues.Length];
				errIndexValues = new int[errorPoints.Length];
				for (int i = 0; i < errIndexValues.Length; i++)
				{
					errIndexValues[i] = -1;
				}
			}

			// No point starts skipped, as labels and stacked extents are laid out before the bar is
			// drawn; empty and unmappable points are marked below, and so is a drawn bar of zero
			// length, which gets no error bar.
			bool[] jmpNext = errorPoints == null ? null : new bool[errorPoints.Length];
			if (jmpNext != null)
				for (int i = 0; i < jmpNext.Length; i++)
				{
					jmpNext[i] = false;
				}

			// The baseline is CrossesAt only for unstacked charts with a nonzero crossing;
			// otherwise it is 0. clr2 keeps the raw value while clr becomes the axis-scale value.
			double clr = 0;
			
			if (!barChartOptions.IsStacked() && map.CrossesAt != 0) clr = map.CrossesAt;
			double clr2 = clr;

			if (map.Logarithmic)
			{
				// A log axis has no zero, so the baseline is raised to ParamMin, or to
				// double.Epsilon when stacked, before it is scaled.
				if (!barChartOptions.IsStacked() && clr < map.ParamMin) clr2 = map.ParamMin;
				if (barChartOptions.IsStacked()) clr2 = double.Epsilon;

				clr = map.ToAxisScale(clr2);
			}

			// A baseline that cannot be scaled would put every bar at NaN, so the whole series is
			// dropped.
			if (double.IsNaN(clr) || double.IsInfinity(clr)) return;
			for (int j = 0; j < serie.DataValues.Length; j++)
			{
				double hv = 0;
				double memberList = clr2;
				
				// With PlotEmptyCells set to Zero, a bar runs from the baseline to 0. Otherwise
				// the point is marked skipped but still laid out as a zero-length bar. Non-double,
				// non-null values also get a zero-length bar, but they are not skipped.
				if (serie.DataValues[j] == null || ForwardChar1(serie.DataValues[j]) && barChartOptions.IsStacked())
				{
					if (chart.PlotEmptyCells == TPlotEmptyCells.Zero)
					{
						hv = -clr;
						memberList = 0;
					}
					else
					{
						jmpNext = CloseAsync(serie, jmpNext, j);
					}
				}
				else if (serie.DataValues[j] is double)
				{
					memberList = Convert.ToDouble(serie.DataValues[j], CultureInfo.CurrentCulture);
					double currentValue = map.ToAxisScale(memberList);

					// A value the axis cannot scale, such as 0 or a negative on a log axis, is
					// skipped and collapsed onto the baseline.
					if (double.IsNaN(currentValue) || double.IsInfinity(currentValue))
					{
						jmpNext = CloseAsync(serie, jmpNext, j);
						memberList = clr2;
						currentValue = clr;
					}

					hv = currentValue - clr;
				}

				bool negative = memberList < clr2;
				// Values below the baseline stack on top, and the others stack on bottom.
				double[] addList = negative ? top : bottom;
				double placeholderVal = addList == null ? 0 : addList[j];


				double zzb0, zzt0;
				// zzb0 and zzt0 are pixel distances from the ScaledMax end of the axis to the
				// bar's base and to its value end. On a log axis the stack offset is kept in raw
				// values and scaled together with them. On a linear axis it is kept in pixels.
				// Example: ScaledMin 0, ScaledMax 100, zx 200, clr 0, hv 30 and no offset give
				// zzb0 200 and zzt0 140, a bar 60 pixels long.
				if (map.Logarithmic)
				{
					zzb0 = (map.ScaledMax - map.ToAxisScale(placeholderVal + clr2)) * zx / (map.ScaledMax - map.ScaledMin);
					zzt0 = (map.ScaledMax - map.ToAxisScale(placeholderVal + memberList)) * zx / (map.ScaledMax - map.ScaledMin);
				}
				else
				{
					zzb0 = (map.ScaledMax - clr) * zx / (map.ScaledMax - map.ScaledMin) - placeholderVal;
					zzt0 = (map.ScaledMax - hv - clr) * zx / (map.ScaledMax - map.ScaledMin) - placeholderVal;
				}

				TPointF ixyShape;
				TPointF ixyLine;
				// Both points sit at the bar's value end, on its two sides across the bar. Series
				// lines join the previous bar's ixyShape to this bar's ixyLine, and the label
				// anchor is their midpoint.
				if (map.Horizontal)
				{
					ixyShape = new TPointF(plotArea.Right - zzt0, plotArea.Bottom - (offset + overlap + space));
					ixyLine = new TPointF(ixyShape.X, ixyShape.Y + space);
				}
				else
				{
					ixyShape = new TPointF(plotArea.Left + offset + overlap + space, plotArea.Top + zzt0 );
					ixyLine = new TPointF(plotArea.Left + offset + overlap, ixyShape.Y);
				}
					
				// Negative bars have zzt0 beyond zzb0. Swapping the two keeps the rectangle's size
				// non-negative.
				if (zzb0 < zzt0)
				{
					double zTemp = zzb0;
					zzb0 = zzt0;
					zzt0 = zTemp;
				}

				TUIRectangle actualRect;

				if (map.Horizontal)
				{
					actualRect = new TUIRectangle(plotArea.Right - zzb0 ,  plotArea.Bottom - (offset + overlap + space), zzb0 - zzt0 , space);
					
				}
				else
				{
					actualRect = new TUIRectangle(plotArea.Left + offset + overlap,  plotArea.Top + zzt0, space, zzb0 -zzt0);
				}
			
				// Only the label and the stacked bounds use the clipped copy; the bar itself is
				// drawn from actualRect.
				TUIRectangle dblRect = Test1x0(map.Horizontal, ref plotArea, actualRect, !negative);
				
				if (!SetAttributes(jmpNext, j))
					TestUtf8(barChartOptions, dblRect, trayRect, j);

				if (sectorLabels != null)
				{
					// Index -1 holds the series-wide label, which is used when the point has none
					// of its own. The series-wide label is copied into a new label stored at j, so
					// the shared one is not changed.
					TPointLabel lbl = sectorLabels[j];
					bool setNull = lbl != null;
					if (!setNull)
						lbl = sectorLabels[-1];

					if (lbl != null && !lbl.Label.LabelOptions.Deleted)
					{
						if (!SetAttributes(jmpNext, j))
						{
							bool pinned;
							ChartLineOptions borderPen;

							GetLeaseState(sectorLabels, lbl, out pinned, out borderPen);

							if (setNull)
							{
								NotFinalComma(lbl, dblRect, step.LocalClipRect, chartArea,  plotArea, map.Horizontal, barChartOptions.IsStacked(), negative);
								lbl.RealTrace = otherMap;
								lbl.ScriptPipeline = map;
								lbl.Pinned = pinned;
								lbl.SlowOperations = borderPen;
								lbl.PointPosition = WrapQuery(ixyShape, ixyLine);				
								CompareUnary(barChartOptions, lbl, dblRect, serieNumber);
							}
							else
							{
								TPointLabel ixh0 = new TPointLabel(TUIRectangle.Empty, lbl.Label, 0, pinned, borderPen);
								NotFinalComma(ixh0, dblRect, step.LocalClipRect, chartArea,  plotArea, map.Horizontal, barChartOptions.IsStacked(), negative);
								sectorLabels.AddLabel(j, ixh0);						
								ixh0.RealTrace = otherMap;
								ixh0.ScriptPipeline = map;
								ixh0.PointPosition = WrapQuery(ixyShape, ixyLine);						
								CompareUnary(barChartOptions, ixh0, dblRect, serieNumber);
							}
						}
					}
				}


				// Index -1 of Options holds the series-wide options and j holds the point's
				// options.
				bool isError = IListClear(serie.Options[-1], serie.Options[j], negative);
				TPointFormat pointStyle = StdErrWriter.GetPointFormat(barChartOptions, j, serie);
				
				using (TUIBrush pnu = IgnoreGate(step.Canvas, Workbook, actualRect, barChartOptions, barChartOptions.SeriesOptions, pointStyle.SeriesOptions, pointStyle.PointOptions, pointStyle.SeriesNumber, PngOptimizer, pointStyle.SeriesCount, isError))
				using (TUIPen pn = TestFalseFalse(barChartOptions, barChartOptions.SeriesOptions, pointStyle.SeriesOptions, pointStyle.PointOptions, pointStyle.SeriesNumber, true, pointStyle.SeriesCount))
				{
					TUIPen pne = pn;
					// If there is no pen and the brush is missing or white, a thin black pen is
					// created so the bar still shows. Only that created pen is disposed in
					// finally, because pn is disposed by its using block.
					if (isError && pn == null && TransferToCall(pnu))
					{
						pne = TUIPen.Create(Colors.Black, 0.75 * Zoom);
					}

					try
					{
                        // A bar with a NaN or infinite edge is not drawn and is marked skipped, so
                        // it gets no series line, label or error bar.
                        if (CanProcess1(actualRect))
						{
							if (jmpNext != null) jmpNext[j] = true;
						}
						else
						{
							step.DrawAndFillRectangle(map, otherMap, pne, pnu, actualRect.X, actualRect.Y, actualRect.Width, actualRect.Height);
							if (errorPoints != null)
							{
								errIndexValues[j] = j;
								// Error bars are anchored at the centre of the bar's right edge
								// for horizontal bars, or of its top edge for vertical bars.
								if (map.Horizontal)
									errorPoints[j] = new TPointF(actualRect.Right, actualRect.Y + actualRect.Height / 2);
								else
									errorPoints[j] = new TPointF(actualRect.X + actualRect.Width / 2, actualRect.Y);

								if (jmpNext != null)
								{
									if (map.Horizontal)
										jmpNext[j] = actualRect.Width == 0;
									else
										jmpNext[j] = actualRect.Height == 0;
								}
							}
						}
					}
					finally
					{
						if (pne != pn && pne != null)
						{
							pne.Dispose();
						}
					}
				}

				if (barChartOptions != null && barChartOptions.SeriesLines != null)
				{
					// This runs after drawing, so a bar just marked skipped for being zero-length
					// or non-finite gets no series line.
					if (prevLinePoint != null && barChartOptions.IsStacked() && !SetAttributes(jmpNext, j))
						ListAll(step, prevLinePoint.Value, ixyLine, barChartOptions.SeriesLines, otherMap, map);
				}
				
				// prevLinePoint moves only past drawn points, so a series line bridges over
				// skipped ones.
				if (!SetAttributes(jmpNext, j))
					prevLinePoint = ixyShape;

				// The running offset grows by this bar's raw value on a log axis, or by its pixel
				// length on a linear one. Negative bars subtract, which moves the next bar further
				// below the baseline.
				if (addList != null)
				{
					if (map.Logarithmic)
						addList[j] += (memberList - clr2);
					else if (negative)
						addList[j] -= zzb0 - zzt0;
					else
						addList[j] += zzb0 - zzt0;
				}

				offset += gapWidth;
			}
				
			if (errorPoints != null)
			{
				// The axis maps and the two error bar sets are passed in opposite order for
				// horizontal bars, so one routine handles both orientations.
				if (map.Horizontal)
				{
					CronSchedule(plotArea, map, otherMap, step, errorPoints, jmpNext, serie.VerticalErrorBars, serie.HorizontalErrorBars, errIndexValues);
				}
				else
				{
					CronSchedule(plotArea, otherMap, map, step, errorPoints, jmpNext, serie.HorizontalErrorBars, serie.VerticalErrorBars, errIndexValues);		
				}
			}
		}
		private static void CompareUnary(TBarChartOptions barChartOptions, TPointLabel label, TUIRectangle barRect, int serieNumber)
		{
			label.BarRect = barRect;
			label.Stacked = barChartOptions.IsStacked();
			label.SeriesNumber = serieNumber;			
		}

		private static void TestUtf8(TBarChartOptions barChartOptions, TUIRectangle barRect, TUIRectangle[] trayRect, int index)
		{
			// For stacked charts this grows the bounding box of category index. TUIRectangle.Empty
			// marks an unused entry, and indexes outside trayRect are ignored.
			if (barChartOptions.IsStacked() && index >= 0 && index < trayRect.Length)
			{
				if (trayRect[index] == TUIRectangle.Empty)
				{
					// In trayRect entries, Width and Height hold the right and bottom coordinates,
					// not sizes. Every comparison below relies on this.
					trayRect[index] = new TUIRectangle(barRect.X, barRect.Y, barRect.Right, barRect.Bottom);
					return;
				}


				if (barRect.Left < trayRect[index].Left)
					trayRect[index].X = barRect.X;
				if (barRect.Right > trayRect[index].Width)
					trayRect[index].Width = barRect.Right;
				if (barRect.Top < trayRect[index].Top)
					trayRect[index].Y = barRect.Y;
				if (barRect.Bottom > trayRect[index].Height)
					trayRect[index].Height = barRect.Bottom;
			}
		}


        private static TPointF WrapQuery(TPointF first, TPointF second)
        {
            return new TPointF((first.X + second.X) / 2, (first.Y + second.Y) / 2);
        }



        #region Auxiliary Methods

        /// <summary>
        /// The array is created on first use, so callers must keep the returned reference. Indexes
        /// past the end are ignored.
        /// </summary>
        private static bool[] CloseAsync(ChartSeries serie, bool[] skipPoints, int index)
        {
            if (skipPoints == null) skipPoints = new bool[serie.DataValues.Length];
            if (index < skipPoints.Length) skipPoints[index] = true;
            return skipPoints;
        }

        /// <summary>
        /// A null array or an index past the end means the point is not skipped.
        /// </summary>
        private static bool SetAttributes(bool[] skipPoints, int index)
        {
            if (skipPoints == null || index >=
                    skipPoints.Length) return false;
            return skipPoints[index];
        }

        private static bool CanProcess1(TUIRectangle rect)
        {
            if (double.IsNaN(rect.Top) || double.IsInfinity(rect.Top))
                return true;
            if (double.IsNaN(rect.Bottom) || double.IsInfinity(rect.Bottom))
                return true;
            if (double.IsNaN(rect.Left) || double.IsInfinity(rect.Left))
                return true;
            if (double.IsNaN(rect.Right) || double.IsInfinity(rect.Right))
                return true;
            return false;
        }

        /// <summary>
        /// Returns true for no brush, a solid brush with an empty color, or a white color, with
        /// alpha ignored. For example, 0x80FFFFFF masks to 0xFFFFFF and counts as white. Any other
        /// kind of brush returns false.
        /// </summary>
        private static  bool TransferToCall(TUIBrush brush)
        {
            if (brush == null)
                return true;
            TUISolidBrush f = brush as TUISolidBrush;
            if (f == null)
                return false;
            if (!f.Color.IsEmpty)
            {
                return (f.Color.ToArgb() & 0xFFFFFF) == 0xFFFFFF;
            }
            return true;
        }

        #endregion
        
		/// <summary>
		/// The first flag is map.Horizontal. Only the part of a bar that crosses the plot edge on
		/// its growing side is trimmed. A bar lying fully outside is returned unchanged.
		/// </summary>
		private static TUIRectangle Test1x0(bool vertical, ref TUIRectangle plotArea, TUIRectangle barRect, bool positive)
		{
            TUIRectangle t6;
			t6 = barRect;
			if (vertical)
			{
				if (!positive && t6.Right > plotArea.Right && t6.Left < plotArea.Right)
					t6.Width = plotArea.Right - t6.Left;
				if (positive && t6.Left < plotArea.Left && t6.Right > plotArea.Left)
				{
					t6.Width = (barRect.Right - plotArea.Left);
					t6.X = (plotArea.Left);
				}
			}
			else
			{
				if (positive && t6.Bottom > plotArea.Bottom && t6.Top <plotArea.Bottom)
					t6.Height = plotArea.Bottom - t6.Top;
				if (!positive && t6.Top < plotArea.Top && t6.Bottom > plotArea.Top)
				{
					t6.Height = barRect.Bottom - plotArea.Top;
					t6.Y = (plotArea.Top);
				}
			}
			return t6;
		}
        
        #endregion
    }
}

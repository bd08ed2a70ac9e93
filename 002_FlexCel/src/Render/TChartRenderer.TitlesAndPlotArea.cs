/*
 * Computes where a chart's plot area and axis titles go within the chart rectangle. AddToList
 * builds the plot rectangle in one of two ways: automatic placement takes away the title, legend
 * and axis space, while a manual layout scales the user's relative rectangle. It then shrinks the
 * rectangle to fit the axis text with LoadStopped and squares or shrinks it for pie charts.
 * GetIdString places one axis title next to the plot rectangle. It writes the result back into the
 * title's PositionZeroBased and EnclosingRect, so it needs the final plot rectangle first.
 */
using FlexCel.Core;
using System;
using System.Drawing;
namespace FlexCel.Render
{
	internal partial class TChartRenderer: TBaseChartRenderer
	{

        /// <summary>
        /// Positions one axis title and stores its position on axis.Painting. It returns early,
        /// leaving the painting unchanged, when the title has no painting, its label options are
        /// missing or deleted, or it has no text options.
        /// </summary>
        private void GetIdString(TAxisInfo axis, TAxisInfo otherAxis, TUIRectangle chartRect, TUIRectangle clipRect, TUIRectangle plotRect, TChartSpacing margins, TDataLabelRenderer canvas, TFlxChartFont defaultFont)
        {
            if (axis.Painting == null) return; 
			if (axis.Painting.LabelOptions == null || axis.Painting.LabelOptions.Deleted) return;
			if (axis.Painting.TextOptions == null) return;

			double x;
			double y;

			double w = axis.Trace.Width;
			double h = axis.Trace.Height;
			// A zero width or height means the title has not been measured yet, so it is measured
			// once here and the size is cached in axis.Trace for later calls.
			if (w == 0 || h == 0)
			{
				axis.Trace = CompareField(chartRect, axis.Painting, canvas, "Axis Title", defaultFont, clipRect);
				w = axis.Trace.Width;
				h = axis.Trace.Height;
			}

			TChartLegendPos location = SetMaxSize(axis, otherAxis);

			TPointF dataLabelPos;
			if (axis.Horizontal)
			{
				// Horizontal titles are centred across the plot width. For example, with plot left
				// 100, width 400 and title width 60, x is 100 + 200 - 30 = 270.
				x = plotRect.Left + plotRect.Width / 2 - w / 2;
				if (location == TChartLegendPos.Top)
				{
					// When the title may not overlap the chart, it moves up by its full height so
					// that it sits above the plot top; otherwise its top edge is placed on the
					// plot top.
					double moveUp = axis.Painting.LabelOptions != null && axis.Painting.LabelOptions.CanOverlapWithChart? 0: h;

					// If the DayMap value lies above the plot, the title goes above that value,
					// with margins.Left as the gap, so it is not drawn over whatever reaches that
					// far.
					if (axis.FleurCursor.DayMap.HasValue && axis.FleurCursor.DayMap.Value < plotRect.Top)
					{
						y = axis.FleurCursor.DayMap.Value - moveUp - margins.Left;
					}
					else
					{
						y = plotRect.Top - moveUp;
					}
				}
				else
				{
					// This is the mirror of the top case: a title that can overlap is raised by
					// its height so that its bottom edge sits on the plot bottom, and otherwise it
					// starts just below the plot.
					double moveDown = axis.Painting.LabelOptions != null && axis.Painting.LabelOptions.CanOverlapWithChart ? h : 0;

					if (axis.FleurCursor.IpEndPoint.HasValue && axis.FleurCursor.IpEndPoint.Value > plotRect.Bottom)
					{
						y = axis.FleurCursor.IpEndPoint.Value - moveDown + margins.Left;
					}
					else
					{
						y = plotRect.Bottom - moveDown;
					}
				}
			}
			else
			{
				// Vertical titles are centred on the plot height. The left and right cases below
				// use the same overlap rule with widths in place of heights.
				y = plotRect.Top + plotRect.Height / 2 - h / 2;
				if (location == TChartLegendPos.Left)
				{
					double moveLeft = axis.Painting.LabelOptions != null && axis.Painting.LabelOptions.CanOverlapWithChart ? 0 : w;

					if (axis.FleurCursor.SequentialScan.HasValue && axis.FleurCursor.SequentialScan.Value < plotRect.Left)
					{
						x = axis.FleurCursor.SequentialScan.Value - moveLeft - margins.DisplayIgnoredEventsIncludeScripts;
					}
					else
					{
						x = plotRect.Left - moveLeft;
					}
				}
				else
				{
					double moveRight = axis.Painting.LabelOptions != null && axis.Painting.LabelOptions.CanOverlapWithChart ? w : 0;

					if (axis.FleurCursor.Project.HasValue && axis.FleurCursor.Project.Value > plotRect.Right)
					{
						x = axis.FleurCursor.Project.Value - moveRight + margins.DisplayIgnoredEventsIncludeScripts;
					}
					else
					{
						x = plotRect.Right - moveRight;
					}
				}
			}

			// From here on the point is relative to the chart's top-left corner, which is the form
			// that ToGdkPoint, SimpleEdit2 and PositionZeroBased work with.
			dataLabelPos = new TPointF(x - chartRect.Left, y - chartRect.Top);

			if (axis.Painting.LabelOptions.Position != TDataLabelPosition.Automatic)
			{
				// Orientation signs come from the horizontal and vertical axes. They flip only
				// when the other axis has Reversed set, so a reversed axis mirrors the manual
				// offset.
				TAxisInfo start = axis.Horizontal? axis: otherAxis;
				TAxisInfo end = !axis.Horizontal ? axis : otherAxis;
				// Each sign is flipped only when the axis supplying it is reversed and is not the
				// titled axis itself.
				double xOrientation = start.Reversed && start != axis ? -1 : 1;
				double yOrientation = end.Reversed && end != axis ? 1 : -1;

				dataLabelPos = ToGdkPoint(dataLabelPos, axis.Painting, chartRect, clipRect, plotRect, 1000, axis.Horizontal, xOrientation, yOrientation);
			}

			SimpleEdit2(chartRect, ref dataLabelPos, new TUIRectangle(0, 0, w, h));

			// The position is saved as fractions of the chart size. For example, a title 60 wide
			// in a 600-wide chart gets a width factor of 0.1.
			axis.Painting.PositionZeroBased = new TChartRelativeRectangle(TChartLayoutMode.Edge, TChartLayoutMode.Edge, TChartLayoutMode.Factor, TChartLayoutMode.Factor
			, dataLabelPos.X / chartRect.Width, dataLabelPos.Y / chartRect.Height, w / chartRect.Width, h / chartRect.Height);

			axis.Painting.EnclosingRect =
				Test1x2x0(chartRect, axis.Painting.EnclosingRect, dataLabelPos, w, h, axis.Painting.EnclosingRectRotation);
        }

        /// <summary>
        /// Returns an absolute rectangle whose left and top are chosen so that the rotated bounds
        /// of enclosingRect are centred on the centre of the title box at topLeft. The width and
        /// height are copied unchanged from enclosingRect. Rotation is in degrees.
        /// </summary>
        private static TUIRectangle Test1x2x0(TUIRectangle chartRect, TUIRectangle enclosingRect, TPointF topLeft, double width, double height, double rotation)
        {
            double centerX = topLeft.X + width / 2;
            double centerY = topLeft.Y + height / 2;
            double nSin = Math.Sin(rotation * Math.PI / 180);
            double nCos = Math.Cos(rotation * Math.PI / 180);
            TUIRectangle aux = TDataLabelRenderer.RotatedBounds(enclosingRect, nSin, nCos);
			return new TUIRectangle(chartRect.Left + centerX - aux.Width / 2, chartRect.Top + centerY - aux.Height / 2, enclosingRect.Width, enclosingRect.Height);
        }

        /// <summary>
        /// Returns the vertical space taken by a label that cannot overlap the chart: Y2 times the
        /// chart height, plus margins.EditModel when Y2 is nonzero. For example, Y2 = 0.1 on a
        /// 400-high chart gives 40 + EditModel. It returns 0 for a missing, deleted, text-less,
        /// overlapping or unpositioned label.
        /// </summary>
        private static double SetPooled(TDataLabel label, TUIRectangle chartRect, TUIRectangle clipRect, TDataLabelRenderer canvas, TChartSpacing margins, TFlxChartFont defaultFont)
        {
            if (label == null) return 0;
			if (label.LabelOptions == null || label.LabelOptions.Deleted) return 0;
			if (label.TextOptions == null) return 0;
			if (label.LabelOptions.CanOverlapWithChart) return 0;
			if (!label.PositionZeroBased.HasValue) return 0;


			double autoCatOffset = label.PositionZeroBased.Value.Y2 == 0?0: margins.EditModel;

			return label.PositionZeroBased.Value.Y2 * chartRect.Height + autoCatOffset;
        }

        /// <summary>
        /// Returns the final plot rectangle. In every path the rectangle passes through LoadStopped
        /// with margins applied and then through the pie squaring in TryRead.
        /// </summary>
        private TUIRectangle AddToList(InputModel workbook, TChartPlotArea plotArea, TChartAxis[] axes, TAxisInfo[] xAxes, TAxisInfo[] yAxes, ref TUIRectangle chartRect, TLegendRenderer legend, TDataLabelRenderer canvas, TDataLabel title, ref object[][] axisCache, TChartSpacing margins, TChartOptions[] chartOptions, TDataLabel dataLabel, TFlxChartFont titleFont, TFlxChartFont defaultFont, TUIRectangle innerRect)
        {
            TUIRectangle ret;
			TUIRectangle retAux = TUIRectangle.Empty;

			bool bAutomatic = plotArea == null || plotArea.Position.IsAutomatic;
			TUIRectangle autoPosition = chartRect;
			if (bAutomatic)
			{
				// Automatic layout first removes the title space and then the legend space. retAux
				// keeps that rectangle, taken before axis space is removed, so that later steps
				// can tell which sides the axes moved.
				ret = LoadFromBinary(chartRect, title, margins);
				ret = IdsAre(ret, margins, legend);
				retAux = ret;
				ret = AsyncNewString(chartRect, ret, innerRect, canvas, xAxes, yAxes, margins, defaultFont);
				autoPosition = ret;
			}
			else
			{
				TUIRectangle layoutBase = plotArea.Position.RectangleStartsAtZero? chartRect : innerRect;
                TChartRelativeRectangle position = plotArea.Position.Rectangle;
				// In Factor mode X2 is the width fraction itself; in the other mode it is mapped
				// by 2*X2 - 1, so 0.8 gives 0.6 and anything below 0.5 is clamped to 0.
				double w = position.WidthMode == TChartLayoutMode.Factor ? position.X2 : position.X2 * 2 - 1;
				if (w < 0) w = 0;
				double h = position.HeightMode == TChartLayoutMode.Factor? position.Y2 : position.Y2 * 2 - 1;
				if (h < 0) h = 0;
				
				// This top-left corner centres a w-by-h box in layoutBase. For example, a base 500
				// wide with w = 0.6 gives a left inset of 500 * 0.4 / 2 = 100.
				TPointF baseTopLeft = new TPointF(layoutBase.Left + layoutBase.Width * (1 - w) / 2, layoutBase.Top + layoutBase.Height * (1 - h) / 2);
				TUIRectangle pos = position.CalcRect(baseTopLeft, layoutBase);

				pos = ClipToBounds(pos, chartRect);
				// An outer layout target treats the user rectangle as the outer bounds, so axis text is
				// fitted inside it with no margins first.
				if (plotArea.Position.LayoutTarget == TChartLayoutTarget.Outer) {
					ret = LoadStopped(workbook, axes, xAxes, yAxes, canvas, ref axisCache, margins, pos, pos, TUIRectangle.Empty, false, pos);
                }
                else
                {
					ret = pos;
                }

			}

			// For a manual layout, autoPosition is still chartRect and retAux is empty, so the
			// margin choice in LoadStopped compares edges against the whole chart.
			ret = LoadStopped(workbook, axes, xAxes, yAxes, canvas, ref axisCache, margins, autoPosition, ret, retAux, true, innerRect);


			// Sides that stayed within one unit of the title-and-legend rectangle, so that no axis
			// text was placed there, get the margins.RightLabel inset.
			if (bAutomatic) ret = AddMarginsOnUnmovedSides(retAux, ret, margins.RightLabel);

			ret = TryRead(chartOptions, ret.X, ret.Y, ret.Right, ret.Bottom);
			if (bAutomatic)
			{
				ret = AnalyzeLambda(chartOptions, dataLabel, ret);
			}

			return ret;
        }

        /// <summary>
        /// Intersects rect with bounds. A rect that already lies fully inside is returned
        /// unchanged.
        /// </summary>
        private static TUIRectangle ClipToBounds(TUIRectangle rect, TUIRectangle bounds)
        {
            if (rect.Left >= bounds.Left && rect.Right <= bounds.Right
				&& rect.Top >= bounds.Top && rect.Bottom <= bounds.Bottom) return rect;

			return TUIRectangle.FromLTRB(
				Math.Max(rect.Left, bounds.Left),
				Math.Max(rect.Top, bounds.Top),
				Math.Min(rect.Right, bounds.Right),
				Math.Min(rect.Bottom, bounds.Bottom)
				);
        }

        /// <summary>
        /// Shrinks plotRect so that it fits inside the text bounds from CreatePoco, leaving a gap
        /// of margins.Left; it never grows the rectangle. It does nothing when either axis array is
        /// null. For example, with plot X = 50, text X = 80 and a gap of 5, the left edge moves to
        /// 75 while the right edge stays fixed.
        /// </summary>
        private TUIRectangle LoadStopped(InputModel workbook, TChartAxis[] axes, TAxisInfo[] xAxes, TAxisInfo[] yAxes, TDataLabelRenderer canvas, ref object[][] axisCache, TChartSpacing margins, TUIRectangle outerRect, TUIRectangle plotRect, TUIRectangle autoRect, bool applyMargins, TUIRectangle innerRect)
        {
            TUIRectangle retPointF = plotRect;
			if (xAxes != null && yAxes != null)
			{
				TUIRectangle textBounds = CreatePoco(workbook, outerRect, plotRect, axes, canvas, ref axisCache, margins, innerRect, xAxes, yAxes);
				if (textBounds.X - margins.Left > retPointF.X)
				{
					double newX = textBounds.X - margins.Left;

					// An edge that still touches the outer rectangle gets the ViewDeleted or
					// AppWhereSyntax margin. An edge that something else has already moved gets
					// the DisplayIgnoredEventsIncludeScripts or ShowLoggingTextType margin.
					if (applyMargins)
					{
						if (autoRect.Left == outerRect.Left)
						{
							newX += margins.ViewDeleted;
						}
						else
						{
							newX += margins.DisplayIgnoredEventsIncludeScripts;
						}
					}

					double right = retPointF.Right;
					retPointF.X = newX;
					retPointF.Width = right - newX;
				}

				if (textBounds.Y - margins.Left > retPointF.Y)
				{
					double newY = textBounds.Y - margins.Left;

					if (applyMargins)
					{
						if (autoRect.Top == outerRect.Top)
						{
							newY += margins.AppWhereSyntax;	
						}
						else
						{
							newY += margins.ShowLoggingTextType;
						}
					}

					double bottom = retPointF.Bottom;
					retPointF.Y = newY;
					retPointF.Height = bottom - newY;
				}

				// The right and bottom checks run after the left and top have moved, so these
				// widths are measured from the updated X and Y.
				if (textBounds.Right + margins.Left < retPointF.Right)
				{
					retPointF.Width = textBounds.Right + margins.Left - retPointF.X;
					if (applyMargins)
					{
						if (autoRect.Right == outerRect.Right)
						{
							retPointF.Width -= margins.ViewDeleted;
						}
						else
						{
							retPointF.Width -= margins.DisplayIgnoredEventsIncludeScripts;
						}
					}
				}

				if (textBounds.Bottom + margins.Left < retPointF.Bottom)
				{
					retPointF.Height = textBounds.Bottom + margins.Left - retPointF.Y;
					if (applyMargins)
					{
						if (autoRect.Bottom == outerRect.Bottom)
						{
							retPointF.Height -= margins.AppWhereSyntax;
						}
						else
						{
							retPointF.Height -= margins.ShowLoggingTextType;
						}
					}
				}
			}

			return retPointF;
        }

        private static TUIRectangle AddMarginsOnUnmovedSides(TUIRectangle autoRect, TUIRectangle rect, double margin)
        {
            double left = Math.Abs(rect.Left - autoRect.Left) < 1? margin: 0;
			double top = Math.Abs(rect.Top - autoRect.Top) < 1 ? margin : 0;
			double right = Math.Abs(rect.Right - autoRect.Right) < 1 ? margin : 0;
			double bottom = Math.Abs(rect.Bottom - autoRect.Bottom) < 1 ? margin : 0;
			return TUIRectangle.FromLTRB(
						rect.Left + left,
						rect.Top + top,
						rect.Right - right,
						rect.Bottom - bottom
						);
        }

        /// <summary>
        /// Without any axes the plot rectangle comes back unchanged; otherwise EmitFieldSize
        /// measures the axis text.
        /// </summary>
        private TUIRectangle CreatePoco(InputModel workbook, TUIRectangle outerRect, TUIRectangle plotRect, TChartAxis[] axes, TDataLabelRenderer canvas, ref object[][] axisCache, TChartSpacing margins, TUIRectangle innerRect, TAxisInfo[] xAxes, TAxisInfo[] yAxes)
        {
            TUIRectangle ret = plotRect;
			if (axes != null && axes.Length > 0)
			{
				ret = EmitFieldSize(workbook, axes, canvas, ret, outerRect, ref axisCache, innerRect, xAxes, yAxes);
			}
			return ret;
        }

        /// <summary>
        /// Squares the rectangle for the first pie chart found by trimming the longer side equally
        /// on both ends. For example, 300 wide by 200 high becomes 200 by 200, with 50 taken off
        /// each side. Without a pie the rectangle is unchanged.
        /// </summary>
        private static TUIRectangle TryRead(TChartOptions[] chartOptions, double left, double top, double right, double bottom)
        {
            for (int i = 0; i < chartOptions.Length; i++)
			{
				switch (chartOptions[i].ChartType)
				{
					case TChartType.Pie:
					{
						double w = Math.Abs(right - left);
						double h = Math.Abs(bottom - top);
						if (w > h)
						{
							left += (w - h) / 2;
							right -= (w - h) / 2;
						}
						else
						{
							top += (h - w) / 2;
							bottom -= (h - w) / 2;
						}
						return TUIRectangle.FromLTRB(left, top, right, bottom);
					}
				}
			}
			return TUIRectangle.FromLTRB(left, top, right, bottom);
        }

        /// <summary>
        /// Only applies to pies: the rectangle is shrunk when several chart options exist, or when
        /// a single pie has a data label that is a doughnut or is placed Automatic, AutoPie or
        /// Outside. A single pie with no data label keeps its rectangle.
        /// </summary>
        private static TUIRectangle AnalyzeLambda(TChartOptions[] chartOptions, TDataLabel dataLabel, TUIRectangle rect)
        {
            FindPieCharts(chartOptions, out var hasPie, out var hasDoughnut);

			if (!hasPie) return rect;

			bool digits = chartOptions.Length > 1;
			if (!digits)
			{
				if (dataLabel != null && dataLabel.LabelOptions != null)
				{
					TDataLabelPosition userPosition = dataLabel.LabelOptions.Position;
					if (hasDoughnut || userPosition == TDataLabelPosition.Automatic || userPosition == TDataLabelPosition.AutoPie || userPosition == TDataLabelPosition.Outside) digits = true;
				}
			}
			if (digits)
			{
				return ShrinkPieSquare(rect);
			}
			return rect;
        }

        /// <summary>
        /// Uses the width for both sides, so it expects the square produced by TryRead. Width 200
        /// gives 200 * 7 / 8 - 2.8 = 172.2, inset by 13.9 on each side.
        /// </summary>
        private static TUIRectangle ShrinkPieSquare(TUIRectangle rect)
        {
            double size = Math.Abs(rect.Width);
			double targetWidth = size * 7 / 8 - 2.8;
			if (targetWidth < 0) targetWidth = 0;

			return new TUIRectangle(rect.X + (size - targetWidth) / 2, rect.Y + (size - targetWidth) / 2, targetWidth, targetWidth);
        }

        private static void FindPieCharts(TChartOptions[] chartOptions, out bool hasPie, out bool hasDoughnut)
        {
            hasPie = false;
			hasDoughnut = false;
			// The scan stops as soon as both a pie and a doughnut have been seen, since neither
			// flag can change after that.
			for (int i = 0; i < chartOptions.Length; i++)
			{
				if (chartOptions[i].ChartType == TChartType.Pie)
				{
					hasPie = true;
					TPieChartOptions pie = chartOptions[i] as TPieChartOptions;
					if (pie != null && pie.IsDoughnut) hasDoughnut = true;
				}
				if (hasPie && hasDoughnut) break;
			}
        }
    }
}

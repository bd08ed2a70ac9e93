/*
 * Draws a chart plot area's background fill, its border, and the gridlines of each axis. Linear,
 * logarithmic and date axes are handled, and single-line axes get spokes, rotated lines or closed
 * polygons instead of straight lines. ToHumanCase runs the gridline passes for one axis through
 * TestCAsA. TestCAsA gets its start, end, direction and step from ToParseable, gets each next
 * position from WriteCompleted, and sends each line to AtLeastOne. A sorted list of axis values
 * passed between the passes keeps minor lines from landing where major lines are.
 */
using System;

namespace FlexCel.Render
{
	internal partial class TChartRenderer : TBaseChartRenderer
	{
		/// <summary>
		/// Fills the canvas bounds with a brush built from the plot area's frame options; nothing
		/// is painted when the plot area or its frame options are null, and the brush is disposed
		/// right after the fill.
		/// </summary>
		void AssignSeat(TAxisCanvas include, FlexCel.Core.TChartPlotArea helper_isApiUrl)
		{
			if (helper_isApiUrl != null && helper_isApiUrl.ChartFrameOptions != null)
				using (FlexCel.Core.TUIBrush brush = TestBit(include.Canvas, Workbook, include.BoundRect, helper_isApiUrl.ChartFrameOptions, FlexCel.Core.TUIColor.Empty, TChartStyleElement.IntOff))
					include.FillRectangle(null, null, brush, include.BoundRect);
		}

		/// <summary>
		/// Runs the gridline passes for the second axis before the first, giving each its own empty
		/// value list; each axis is drawn against the other one.
		/// </summary>
		void GetTeamMembers(TAxisCanvas stepData, TAxisInfo firstAxis, TAxisInfo secondAxis)
		{
			if (secondAxis.Oauth2Version)
			{
				System.Collections.Generic.List<double> sorted = new System.Collections.Generic.List<double>();
				ToHumanCase(stepData, secondAxis, firstAxis, secondAxis.Last32Mask, sorted, Workbook.OptionsDates1904);
			}
			if (firstAxis.Oauth2Version)
			{
				System.Collections.Generic.List<double> sorted = new System.Collections.Generic.List<double>();
				ToHumanCase(stepData, firstAxis, secondAxis, firstAxis.Last32Mask, sorted, Workbook.OptionsDates1904);
			}
		}

		/// <summary>
		/// Outlines the canvas bounds with the frame-options pen, falling back to black.
		/// </summary>
		void ResolveCore(TAxisCanvas net, FlexCel.Core.TChartPlotArea local)
		{
			if (local != null)
				using (FlexCel.Core.TUIPen linePen = TestUndefined(local.ChartFrameOptions, FlexCel.Core.Colors.Black, TChartStyleElement.IntOff))
					net.Canvas.DrawRectangle(linePen, net.BoundRect.Left, net.BoundRect.Top, net.BoundRect.Width, net.BoundRect.Height);
		}

		/// <summary>
		/// Three passes share display_date. The first major pass draws nothing (valueScaleReal is
		/// false) but records every major value in the list. The minor pass then skips any value
		/// already listed, so minors never sit on majors. Finally the list is cleared and majors
		/// are drawn for real, on top of the minors.
		/// </summary>
		void ToHumanCase(TAxisCanvas expr_not_supported, TAxisInfo locations, TAxisInfo put, double invocation_error, System.Collections.Generic.List<double> display_date, bool convert_failure)
		{
			if (!locations.Oauth2Version) return;
			if (locations.SingleLine && locations.Obsolete) return;

			//Create grid lines
			if (locations.UncachedChunk != null && locations.UncachedChunk.MajorGridLines != null)
				using (FlexCel.Core.TUIPen pen = GetMajorGridLinePen(locations.UncachedChunk))
				if (pen != null)
					TestCAsA(expr_not_supported, pen, expr_not_supported.BoundRect, expr_not_supported.BoundRect, locations, put, locations.RealMax, invocation_error, display_date, convert_failure, locations.Transparency, false, false, TcpPackage.FIsParam);


			//Create small grid lines
			if (locations.UncachedChunk != null && locations.UncachedChunk.MinorGridLines != null)
				using (FlexCel.Core.TUIPen pen = GetMinorGridLinePen(locations.UncachedChunk))
				if (pen != null)
					TestCAsA(expr_not_supported, pen, expr_not_supported.BoundRect, expr_not_supported.BoundRect, locations, put, locations.RealMin, invocation_error, display_date, convert_failure, locations.FailOperation, true, true, TcpPackage.FIsParam);

			//Do a second pass for the grid lines. We use the display_date list as a buffer.
			if (locations.UncachedChunk != null && locations.UncachedChunk.MajorGridLines != null)
				using (FlexCel.Core.TUIPen pen = GetMajorGridLinePen(locations.UncachedChunk))
				if (pen != null)
				{
					// Cleared because the minor pass added its own values, which would otherwise
					// hide major lines in this pass.
					display_date.Clear();
					TestCAsA(expr_not_supported, pen, expr_not_supported.BoundRect, expr_not_supported.BoundRect, locations, put, locations.RealMax, invocation_error, display_date, convert_failure, locations.Transparency, true, false, TcpPackage.FIsParam);
				}
		}

		/// <summary>
		/// Walks screen positions from the start of the axis to its end, drawing one line per step.
		/// yValues is kept sorted so BinarySearch can detect values that an earlier pass already
		/// used. A zero or negative majorBuilds returns before anything is drawn.
		/// </summary>
		static void TestCAsA(TAxisCanvas render_cell, FlexCel.Core.TUIPen linePen, FlexCel.Core.TUIRectangle fullRange, FlexCel.Core.TUIRectangle dataRange, TAxisInfo scale, TAxisInfo valueScale, double majorBuilds, double minorBuilds, System.Collections.Generic.List<double> yValues, bool valuesOnTicks, FlexCel.Core.TDateUnits dateUnits, bool valueScaleReal, bool skipText, TcpPackage v1Debugger)
		{
			if (majorBuilds <= 0) return;

			double iteration_ended;
			int consoleError;
			double subMinLength;
			double totalMinForward;
			ToParseable(dataRange, scale, majorBuilds, skipText, minorBuilds, out iteration_ended, out consoleError, out subMinLength, out totalMinForward);
			// A NaN, infinite or zero step, or a step whose sign opposes the walk direction, would
			// never reach the end, so nothing is drawn.
			if (double.IsNaN(subMinLength) || double.IsInfinity(subMinLength) || subMinLength == 0 || Math.Sign(subMinLength) != Math.Sign(consoleError)) return; //Don't draw invalid lines (we don't want an exception here)
			double duplicate = totalMinForward;

			int length_after = 0;

			// Multiplying by the direction sign turns both directions into an increasing test; on
			// a vertical axis this reads as duplicate >= Top - Inited while positions climb up
			// from Bottom.
			while (duplicate * consoleError <= iteration_ended + Inited)
			{
				double code_closeCallback = length_after * majorBuilds;
				// On date axes the value is the date reached after length_after steps of
				// majorBuilds units from ParamMin, rather than a plain multiple.
				if (scale.FirstEvent) code_closeCallback = TDateCategories.GetOperation(scale.ParamMin, dateUnits, checked((int)(majorBuilds) * length_after), valuesOnTicks);

				int b = yValues.BinarySearch(code_closeCallback);
				// Logarithmic minor ticks repeat across decades, so they are drawn without the
				// duplicate check.
				if (skipText && scale.Logarithmic) //We don't write this in the ifs below to avoid evaluations
				{
					if (valueScaleReal)
						AtLeastOne(render_cell, linePen, fullRange, dataRange, duplicate, scale, valueScale, v1Debugger);
				}
				else if (b < 0)
				{
					// ~b is the insertion index that BinarySearch reports for a missing value, so
					// the list stays sorted for later searches.
					yValues.Insert(~b, code_closeCallback);
					if (valueScaleReal)
						AtLeastOne(render_cell, linePen, fullRange, dataRange, duplicate, scale, valueScale, v1Debugger);
				}
				// DeleteName caps the number of lines, so a bad step still ends the loop.
				length_after = checked(length_after + 1); if (length_after > DeleteName) return; //invalid position. avoid infinite loop
				duplicate = WriteCompleted(ref dataRange, scale, majorBuilds, minorBuilds, valuesOnTicks, consoleError, subMinLength, totalMinForward, length_after, dateUnits, skipText);
			}
		}

		/// <summary>
		/// Returns the screen position of step number logger_gif, measured from the start position
		/// store. Date axes place each date proportionally within the axis length less the padding;
		/// logarithmic minor ticks use the decade layout; all other axes advance by equal steps.
		/// </summary>
		static double WriteCompleted(ref FlexCel.Core.TUIRectangle driverOptions, TAxisInfo axis, double worksheets, double logDebug, bool on_tinted, int account, double resourceMap, double store, int logger_gif, FlexCel.Core.TDateUnits packages, bool options_mounted)
		{
			if (axis.FirstEvent && axis.ParamMax > axis.ParamMin)
			{
				double span_needs_baseline = TDateCategories.GetOperation(axis.ParamMin, packages, checked((int)(worksheets) * logger_gif), on_tinted);
				double available = driverOptions.Width;
				if (!axis.Horizontal) available = driverOptions.Height;
				available -= 2 * logDebug;
				// Example: with 400 px available, ParamMin 0, ParamMax 100 and a date of 25, the
				// offset is 400 * 25 / 100 = 100 px.
				double collecting = (available * (span_needs_baseline - axis.ParamMin)) / (axis.ParamMax - axis.ParamMin);
				return store + account * (collecting);
			}
			else if (axis.Logarithmic & options_mounted) //Write minor ticks
			{
				double flush = axis.RealMinValue;
				double min_inline = axis.FromAxisScale(Math.Truncate(axis.ToAxisScale(flush)));
				double loadEvents = axis.LogBase - 1;
				// With LogBase 10 there are nine ticks per decade: step 1 gives multiplier 1 in
				// decade 0, step 9 gives multiplier 9 in decade 0, and step 10 wraps to multiplier
				// 1 in decade 1.
				double bls = checked(logger_gif - 1) % loadEvents + 1;
				double outerText = Math.Truncate(checked(logger_gif - 1) / loadEvents);
				double entryPath = axis.ToAxisScale((loadEvents + 1) * axis.RealMinValue / min_inline);
				return store + resourceMap * (outerText * entryPath + axis.ToAxisScale(bls * axis.RealMinValue / min_inline));
			}
			else
			{
				return store + resourceMap * logger_gif;
			}
		}

		/// <summary>
		/// Produces the end coordinate (len_fixes), the direction sign (+1 horizontal, -1
		/// vertical), the first position (lenTotalMin) and the step in pixels (mustBuild). Vertical
		/// values are negated so that the caller's single comparison works for both directions.
		/// minorBuilds is padding taken off both ends of the axis length.
		/// </summary>
		internal static void ToParseable(FlexCel.Core.TUIRectangle dataRange, TAxisInfo scale, double majorBuilds, bool skipText, double minorBuilds, out double len_fixes, out int startS, out double mustBuild, out double lenTotalMin)
		{
			double n = scale.Horizontal ? dataRange.Width : dataRange.Height;
			len_fixes = scale.Horizontal ? dataRange.Right : -dataRange.Top;
			startS = scale.Horizontal ? 1 : -1;
			lenTotalMin = scale.Horizontal ? dataRange.Left : dataRange.Bottom;

			if (scale.ScaledMax == scale.ScaledMin)
			{
				// With a 300 px axis this places one line at 150 px, and the step of 600 px pushes
				// the next position past the end.
				mustBuild = startS * n / 2;
				lenTotalMin = lenTotalMin + mustBuild; //one point in the middle
				mustBuild = mustBuild * 4;
				return;
			}


			if (scale.ScaledMax < scale.ScaledMin || majorBuilds == 0)
			{
				// A zero step makes TestCAsA return without drawing.
				mustBuild = 0;
				return;
			}

			double tail = scale.ScaledMax - scale.ScaledMin;

			if (skipText && scale.Logarithmic)
			{
				// For logarithmic minor ticks the step is pixels per scaled unit; WriteCompleted
				// multiplies it by the offset inside the decade.
				mustBuild = startS * ((n - 2 * minorBuilds) / tail);
			}
			else
			{
				mustBuild = startS * majorBuilds * (n - 2 * minorBuilds) / tail;

				double d = n * startS;
				// Example: on a 500 px axis the step is raised to at least 0.05 px, keeping its
				// sign, so tiny steps cannot produce thousands of lines.
				if (mustBuild * startS < d / 10000 * startS) mustBuild = d / 10000; //Small gridlines collapse? then move the detail to next gridline.
			}
		}

		/// <summary>
		/// Turns one axis position into a drawn line. On a normal axis it draws a straight line
		/// across the data range, vertical for a horizontal axis and horizontal for a vertical one.
		/// On a single-line axis the selection picks spokes, rotated lines or a polygon, and any
		/// other selection draws nothing.
		/// </summary>
		static void AtLeastOne(TAxisCanvas nonceObservation, FlexCel.Core.TUIPen linePen, FlexCel.Core.TUIRectangle availableRange, FlexCel.Core.TUIRectangle dataRange, double other_tasks_obs, TAxisInfo another_ack, TAxisInfo otherEvent, TcpPackage selection)
		{
			if (another_ack.Horizontal)
			{
				if (another_ack.SingleLine)
				{
					if (selection == TcpPackage.Separators)
					{
						// One spoke per category, counting both ends of ParamMin..ParamMax.
						int numi = checked((int)another_ack.ParamMax - (int)another_ack.ParamMin + 1);
						GetDropTarget(nonceObservation, linePen, dataRange, numi);
					}
				}
				else
				{
					nonceObservation.DrawLine(another_ack, otherEvent, linePen, other_tasks_obs, dataRange.Top, other_tasks_obs, dataRange.Bottom);
				}
			}
			else
			{
				if (another_ack.SingleLine)
				{
					if (selection == TcpPackage.Unmatched_Received)
					{
						int num = checked((int)otherEvent.ParamMax - (int)otherEvent.ParamMin + 1);
						DoFlush(nonceObservation, num, another_ack.Reversed, linePen, availableRange, dataRange, other_tasks_obs);
					}
					else if (selection == TcpPackage.FIsParam)
					{
						int num2 = checked((int)otherEvent.ParamMax - (int)otherEvent.ParamMin + 1);
						PopAndAppend(nonceObservation, num2, another_ack.Reversed, linePen, dataRange, other_tasks_obs);
					}
				}
				else
				{
					nonceObservation.DrawLine(another_ack, otherEvent, linePen, dataRange.Left, other_tasks_obs, dataRange.Right, other_tasks_obs);
				}
			}
		}

		/// <summary>
		/// Picks a y between the centre and an edge depending on how far the position is from the
		/// bottom (or, when reversed, the top). It then maps a horizontal segment at that y around
		/// the centre once per angle, using equal angles of -2*pi*i/val.
		/// </summary>
		static void DoFlush(TAxisCanvas range, int val, bool at_plugin, FlexCel.Core.TUIPen linePen, FlexCel.Core.TUIRectangle rangeHighlight, FlexCel.Core.TUIRectangle available, double graphanalysis)
		{
			FlexCel.Core.TPointF centerp = new FlexCel.Core.TPointF((rangeHighlight.Left + rangeHighlight.Right) / 2, (rangeHighlight.Top + rangeHighlight.Bottom) / 2);
			double top_vector = at_plugin ? centerp.Y + ((rangeHighlight.Top - graphanalysis) / 2) : centerp.Y + ((graphanalysis - rangeHighlight.Bottom) / 2);

			FlexCel.Core.TPointF a = new FlexCel.Core.TPointF(available.Left, top_vector);
			FlexCel.Core.TPointF b = new FlexCel.Core.TPointF(a.X + available.Width, a.Y);

			for (int i = 0; i < val; i++)
			{
				double alpha = -((double)i / val) * Math.PI * 2;
				double sin_alpha = Math.Cos(alpha);
				double cos_alpha = Math.Sin(alpha);

				FlexCel.Core.TPointF p1 = TestReplace(centerp, cos_alpha, sin_alpha, a);
				FlexCel.Core.TPointF p2 = TestReplace(centerp, cos_alpha, sin_alpha, b);

				range.Canvas.DrawLine(linePen, p1.X, p1.Y, p2.X, p2.Y);
			}
		}

		/// <summary>
		/// Draws count lines from the centre toward points derived from the top-centre point, one
		/// for each equal angle step.
		/// </summary>
		static void GetDropTarget(TAxisCanvas napis, FlexCel.Core.TUIPen linePen, FlexCel.Core.TUIRectangle dataRange, int count)
		{
			FlexCel.Core.TPointF centerp = new FlexCel.Core.TPointF((dataRange.Left + dataRange.Right) / 2, (dataRange.Top + dataRange.Bottom) / 2);
			for (int i = 0; i < count; i++)
			{
				double alpha = -((double)i / count) * Math.PI * 2;
				double sin_alpha = Math.Cos(alpha);
				double cos_alpha = Math.Sin(alpha);

				FlexCel.Core.TPointF sys_or_pes = new FlexCel.Core.TPointF(centerp.X, dataRange.Top);
				FlexCel.Core.TPointF k = TestReplace(centerp, cos_alpha, sin_alpha, sys_or_pes);
				napis.DrawLine(null, null, linePen, centerp.X, centerp.Y, k.X, k.Y);
			}
		}

		static void PopAndAppend(TAxisCanvas paragraph, int size_view_region, bool first_frame, FlexCel.Core.TUIPen chartShapeLineOptions, FlexCel.Core.TUIRectangle container, double layoutContainerFill1)
		{
			FlexCel.Core.TPointF fixedCenter = new FlexCel.Core.TPointF((container.Left + container.Right) / 2, (container.Top + container.Bottom) / 2);
			double y = first_frame ? fixedCenter.Y + ((container.Top - layoutContainerFill1) / 2) : fixedCenter.Y + ((layoutContainerFill1 - container.Bottom) / 2);
			FlexCel.Core.TPointF zero = new FlexCel.Core.TPointF(fixedCenter.X, y);

			// The extra slot repeats the first point so that DrawLines closes the polygon.
			FlexCel.Core.TPointF[] points = new FlexCel.Core.TPointF[size_view_region + 1];
			for (int i = 0; i < size_view_region; i++)
			{
				double alpha = -((double)i / size_view_region) * Math.PI * 2;
				double sin_alpha = Math.Cos(alpha);
				double cos_alpha = Math.Sin(alpha);

				points[i] = TestReplace(fixedCenter, cos_alpha, sin_alpha, zero);
			}
			points[points.Length - 1] = points[0];
			paragraph.Canvas.DrawLines(chartShapeLineOptions, points);
		}

		/// <summary>
		/// Returns a label background brush only for an opaque background: the axis label fill when
		/// set, otherwise the frame fill. Any other case returns null.
		/// </summary>
		FlexCel.Core.TUIBrush ShareShort(FlexCel.Core.TUIRectangle renderer, FlexCel.Core.TChartPlotArea drinkingPotion, TAxisInfo rootLogger)
		{
			if (rootLogger.FIsAggregated == null || rootLogger.FIsAggregated.BackgroundMode != FlexCel.Core.TBackgroundMode.Opaque) return null;
			if (rootLogger.FIsAggregated != null && rootLogger.FIsAggregated.LabelFill != null) return TBaseObjectRenderer.LineNumberTest(renderer, Canvas, Workbook, rootLogger.FIsAggregated.LabelFill.GetFill(Workbook), Zoom, null);
			return TestBit(Canvas, Workbook, renderer, drinkingPotion.ChartFrameOptions, FlexCel.Core.TUIColor.Empty, TChartStyleElement.ValueField);
		}

		/// <summary>
		/// Calls TestSelect twice with the two axis arrays swapped, so both axis groups are
		/// processed against each other.
		/// </summary>
		void ConstructUsing(TAxisCanvas jj, FlexCel.Core.TUIRectangle duplicateCheck, FlexCel.Core.TUIRectangle available, FlexCel.Core.InputModel charData, TAxisInfo[] otherRanges, TAxisInfo[] axis, FlexCel.Core.TChartPlotArea tag, bool fmt, bool minValue)
		{
			TestSelect(jj, duplicateCheck, available, charData, tag, axis, otherRanges, fmt, minValue);
			TestSelect(jj, duplicateCheck, available, charData, tag, otherRanges, axis, fmt, minValue);
		}

	}
}

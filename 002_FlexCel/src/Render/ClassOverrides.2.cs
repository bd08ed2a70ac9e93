/*
 * Draws chart axis gridlines, radial and polygon tick marks, and axis labels onto a DynamicLoader
 * canvas. Gridlines start in ResolveLValue, which runs PopIndent up to three times over one shared
 * sorted list of grid values, so minor lines can skip the values that major lines use. PopIndent
 * gets its start, end, direction and pixel step from ReadOperand and each later position from
 * GetTasksAsync, and GetSpanStack turns each position into a mark. Labels start in IgnoreProperty
 * and pass through CreateIntent and IsBaseOf, where ToGdkColor and MakeBlack place the axis line,
 * to BeginRead, which walks the same positions and then lays out the collected labels through
 * TestFileDoes and OnTextEntered. When axis.Hashcode is true, positions run along x from Left to
 * Right; otherwise they run from Bottom up to Top, with sign -1 and a negated Top as the limit, so
 * a single `pos * sign <= max` test works for both.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;
using System.Drawing;


#pragma warning disable 1591

namespace FlexCel.Render
{
    /// <include file='Doc.xml' path='doc/class[@name="ClassOverrides"]/*' />
    internal partial class ClassOverrides: LoggedEndpoint
    {
        #region Axis
        /// <summary>
        /// Nothing is drawn when FieldMarshal is false, or when PaymentDao and GraphBaseUrl are
        /// both set. The three PopIndent passes below share drawnLines, so they must run in this
        /// order.
        /// </summary>
        private void ResolveLValue(DynamicLoader canvas, NLogger axis, NLogger oppositeAxis, double margin, List<double> drawnLines, bool dates1904)
		{
            if (!axis.FieldMarshal) return;
            if (axis.PaymentDao && axis.GraphBaseUrl) return;

            // First pass: drawLines is false, so this pass only inserts each major grid value into
            // drawnLines. Without it, the minor pass below would draw lines at major positions.
            if (axis.IndexMap != null && axis.IndexMap.MajorGridLines != null)
            {
                using (TUIPen tickmarkPen = OperName(axis.IndexMap))
                {
                    if (tickmarkPen != null)
                    {
                        PopIndent(canvas, tickmarkPen, canvas.GoogleBase, canvas.GoogleBase, axis, oppositeAxis, axis.MockScheduler, margin, drawnLines, dates1904, axis.JsonData, false, false, OutputNode.LineNumberSize);
                    }
                }
            }

            // Minor pass: DebugDirectory is the step and PrepareRecord the date unit. Because
            // isMinor is true, PopIndent skips any value already recorded by the major pass.
            if (axis.IndexMap != null && axis.IndexMap.MinorGridLines != null)
            {
                using (TUIPen tickPen = PatchAsync(axis.IndexMap))
                {
                    if (tickPen != null)
                    {
                        PopIndent(canvas, tickPen, canvas.GoogleBase, canvas.GoogleBase, axis, oppositeAxis, axis.DebugDirectory, margin, drawnLines, dates1904, axis.PrepareRecord, true, true, OutputNode.LineNumberSize);
                    }
                }
            }

            // Major lines are drawn last so they lie over the minor ones. The list is cleared
            // first because the first pass already recorded every major value, and those entries
            // would stop every major line from drawing.
            if (axis.IndexMap != null && axis.IndexMap.MajorGridLines != null)
            {

                using (TUIPen tickmarkPen = OperName(axis.IndexMap))
                {
                    if (tickmarkPen != null)
                    {
                        drawnLines.Clear();
                        PopIndent(canvas, tickmarkPen, canvas.GoogleBase, canvas.GoogleBase, axis, oppositeAxis, axis.MockScheduler, margin, drawnLines, dates1904, axis.JsonData, true, false, OutputNode.LineNumberSize);
                    }
                }
            }
        }

		/// <summary>
		/// Walks the grid positions for one pass. A zero or negative step draws nothing. drawnLines
		/// must stay in ascending order, since it is searched with BinarySearch and new values are
		/// inserted at the complement of the miss index.
		/// </summary>
		private static void PopIndent(DynamicLoader canvas, TUIPen pen, TUIRectangle plotRect, TUIRectangle axisRect, NLogger axis, NLogger oppositeAxis, double step, double margin, List<double> drawnLines, bool dates1904, TDateUnits dateUnits, bool drawLines, bool isMinor, OutputNode tickStyle)
		{
			if (step <= 0) return;

			double maxValue;
			int sign;
			double minValueAscending, minValue;
			ReadOperand(axisRect, axis, step, isMinor, margin, out maxValue, out sign, out minValueAscending, out minValue);

            // Rejects a pixel step that is not finite, is zero, or points against the axis
            // direction. Such a step would stall the loop or run it backwards. ReadOperand returns
            // 0 for an inverted range, so an inverted axis draws nothing.
            if (double.IsNaN(minValueAscending) || double.IsInfinity(minValueAscending) || minValueAscending == 0 || Math.Sign(minValueAscending) != Math.Sign(sign)) return;
            double pos = minValue;
            int gridIndex = 0;
            // Positions up to NancyAssembly beyond the end are still used. On a vertical axis with
            // Bottom 300 and Top 100, sign is -1, so the test -pos <= -100 keeps pos from 300 down
            // to 100.
            while (pos * sign <= maxValue + NancyAssembly)
			{
				// This value, not the pixel position, decides duplicates. When ConstantsVar is
				// set, it comes from TableAttribute.HasBookmark with the date units and the 1904
				// flag.
				double gridValue = gridIndex * step;
				if (axis.ConstantsVar)
					gridValue = TableAttribute.HasBookmark(axis.NLogTestUser, dateUnits, (int) step * gridIndex, dates1904);

				// A negative result means the value is absent, and ~valueIndex is the index that
				// keeps the list sorted.
				int valueIndex = drawnLines.BinarySearch(gridValue);

                // With DeleteRoles set, minor lines bypass drawnLines completely: they are neither
                // checked nor recorded.
                if (isMinor && axis.DeleteRoles)
				{
					if (drawLines)
						GetSpanStack(canvas, pen, plotRect, axisRect, pos, axis, oppositeAxis, tickStyle);
				}
                else if (valueIndex < 0)
				{
					drawnLines.Insert(~valueIndex, gridValue);
					if (drawLines)
						GetSpanStack(canvas, pen, plotRect, axisRect, pos, axis, oppositeAxis, tickStyle);
				}

				gridIndex++;
				// Caps a pass at ValueField steps, so even a very small step ends the loop.
				if (gridIndex > ValueField)
					break;
				pos = GetTasksAsync(ref axisRect, axis, step, margin, dates1904, sign, minValueAscending, minValue, gridIndex, dateUnits, isMinor);
			}
		}

		/// <summary>
		/// Returns the pixel position of grid line number index. On the ConstantsVar path, the
		/// HasBookmark value is mapped linearly onto the side minus both margins. For example, with
		/// NLogTestUser 0, ColumnEndTime 10, val1 5, width 220 and margin 10, the result is minPos
		/// + 100. The fallback path is plain minPos + delta * index.
		/// </summary>
		private static double GetTasksAsync(ref TUIRectangle rect, NLogger axis, double step, double margin, bool dates1904, int sign, double delta, double minPos, int index, TDateUnits dateUnits, bool isMinor)
		{
            if (axis.ConstantsVar && axis.ColumnEndTime > axis.NLogTestUser)
			{
				double val1 = TableAttribute.HasBookmark(axis.NLogTestUser, dateUnits, (int) step * index, dates1904);
				double side = (axis.Hashcode ? rect.Width : rect.Height) - 2 * margin;
				return minPos + sign * (side * (val1 - axis.NLogTestUser)/(axis.ColumnEndTime - axis.NLogTestUser));
			}
            else if (axis.DeleteRoles && isMinor)
			{
                // Minor DeleteRoles lines come in groups of b = DbBinaryType - 1: c runs from 1 to
                // b within a group, and q counts the groups already completed. With DbBinaryType
                // 10, indexes 1 to 9 give c = 1..9 and q = 0, and index 10 gives c = 1 and q = 1.
                // Each group adds tq, and each line within it adds SetDropDups(c * PrimitiveValue
                // / d), all scaled by delta.
                double a = axis.PrimitiveValue;
                double d = axis.BuildWebHost(Math.Truncate(axis.SetDropDups(a)));
                double b = (axis.DbBinaryType - 1);
                double c = 1 + (index - 1) % b;
                double q = Math.Truncate((index - 1) / b);
                double tq = axis.SetDropDups((b + 1) * axis.PrimitiveValue / d);
                return minPos + delta * (q * tq + axis.SetDropDups(c * axis.PrimitiveValue / d));
            }
            else
                return minPos + delta * index;
		}


        /// <summary>
        /// Converts the axis range into pixels. minPos is the start edge, maxPos the end limit,
        /// sign the direction, and delta the pixels per step. delta is 0 when the range is inverted
        /// or step is 0, and callers treat that as nothing to draw.
        /// </summary>
        private static void ReadOperand(TUIRectangle rect, NLogger axis, double step, bool isMinor, double margin, out double maxPos, out int sign, out double delta, out double minPos)
		{
            double q = axis.Hashcode ? rect.Width : rect.Height;
			maxPos = axis.Hashcode ? rect.Right : -rect.Top;
			sign = axis.Hashcode ? 1 : -1;
			minPos = axis.Hashcode ? rect.Left : rect.Bottom;
			// Zero-width range: the only position moves to the centre, and delta becomes twice the
			// side, so the next position is already past the end. For example, with Left 0 and
			// width 200, minPos is 100 and delta is 400, so the next position, 500, exceeds Right.
			if (axis.MapBsonArrayTo == axis.Descendents)
			{
				delta = sign * q / 2;
				minPos += delta;
				delta *= 4;
				return;
			}
			if (axis.MapBsonArrayTo < axis.Descendents || step == 0)
			{
				delta = 0;
				return;
			}
			double d = axis.MapBsonArrayTo - axis.Descendents;
			if (isMinor && axis.DeleteRoles)
			{
				delta = sign * (q - 2 * margin) / d;
				return;
			}
			// Pixels per step is step × usable length / range. For example, step 1, height 220,
			// margin 10 and range 100 give -2 on a vertical axis.
			delta = sign * step * (q - 2 * margin)/ d;
			// delta is then raised to at least the whole side divided by ValueField, so no more
			// than ValueField steps fit along the side.
			double minLineThickness = q * sign;
			if (delta * sign < minLineThickness / ValueField * sign)
				delta = minLineThickness / ValueField;
		}

		/// <summary>
		/// Draws one mark at pos. Plain axes get a straight line across axisRect: from Top to
		/// Bottom when Hashcode is set, from Left to Right otherwise. PaymentDao axes get radial
		/// marks. With Hashcode set, only DwSize draws spokes. Otherwise DwSize draws segments and
		/// LineNumberSize draws a closed polygon, both counted from the opposite axis; any other
		/// tick style draws nothing.
		/// </summary>
		private static void GetSpanStack(DynamicLoader canvas, TUIPen pen, TUIRectangle plotRect, TUIRectangle axisRect, double pos, NLogger axis, NLogger oppositeAxis, OutputNode tickStyle)
		{
			if (axis.Hashcode)
			{
				if (axis.PaymentDao)
				{
					if (tickStyle == OutputNode.DwSize)
					{
						// checked makes an overflowing count throw instead of wrapping. A range
						// from 1 to 12 gives 12 spokes.
						int count = checked((int) axis.ColumnEndTime - (int) axis.NLogTestUser + 1);
						ResolveMeta(canvas, pen, axisRect, count);
					}
				}
                else
				 	canvas.TaggedError(axis, oppositeAxis, pen, pos, axisRect.Top, pos, axisRect.Bottom);
			}
			else if (axis.PaymentDao)
			{
				if (tickStyle != OutputNode.DwSize)
				{
					if (tickStyle == OutputNode.LineNumberSize)
					{
						int n = checked((int) oppositeAxis.ColumnEndTime - (int) oppositeAxis.NLogTestUser + 1);
						RunCommandAs(canvas, n, axis.Finders, pen, axisRect, pos);
					}
				}
				else
				{
					int n = checked((int) oppositeAxis.ColumnEndTime - (int) oppositeAxis.NLogTestUser + 1);
					TestInt64Shell(canvas, n, axis.Finders, pen, plotRect, axisRect, pos);
				}
			}
            else
				canvas.TaggedError(axis, oppositeAxis, pen, axisRect.Left, pos, axisRect.Right, pos);
		}

		/// <summary>
		/// Draws count lines out from the rect centre, each to TestToBson of the top-centre point
		/// at an angle of -i/count of a full turn. For example, count 4 gives 0, -π/2, -π and
		/// -3π/2. A count of zero or less draws nothing.
		/// </summary>
		private static void ResolveMeta(DynamicLoader canvas, TUIPen pen, TUIRectangle rect, int count)
		{
			TPointF centre = new TPointF((rect.Left + rect.Right) / 2, (rect.Top + rect.Bottom) / 2);
			for (int i = 0; i < count; i++)
			{
				double alpha = - ((double) i / count) * 2 * Math.PI;
				double cos = Math.Cos(alpha);
				double sin = Math.Sin(alpha);
				TPointF p1 = new TPointF(centre.X, rect.Top);
				TPointF p2 = TestToBson(centre, sin, cos, p1);
				canvas.TaggedError(null, null, pen, centre.X, centre.Y, p2.X, p2.Y);
			}
		}

		private static void RunCommandAs(DynamicLoader canvas, int count, bool inverted, TUIPen pen, TUIRectangle rect, double pos)
		{
			TPointF centre = new TPointF((rect.Left + rect.Right) / 2, (rect.Top + rect.Bottom) / 2);
			// The reference point is shifted from the centre by half the distance between pos and
			// Top or Bottom, depending on inverted.
			double yDelta = inverted?  centre.Y + (rect.Top - pos)/2 : centre.Y + (pos - rect.Bottom)/2;			
			TPointF smallCenter = new TPointF(centre.X, yDelta);

			// The extra slot repeats the first point so the outline closes.
			TPointF[] points = new TPointF[count + 1];
			for (int i = 0; i < count; i++)
			{
				double alpha = - ((double) i / count) * 2 * Math.PI;
				double cos = Math.Cos(alpha);
				double sin = Math.Sin(alpha);
				points[i] = TestToBson(centre, sin, cos, smallCenter);
			}
			points[points.Length - 1] = points[0];

			canvas.Syncpoint.MaybeConvert(pen, points);
		}

		/// <summary>
		/// Works like RunCommandAs, but uses two reference points at innerRect's left and right
		/// edges, both at the same height. Each angle draws a segment between their TestToBson
		/// results instead of adding a polygon vertex.
		/// </summary>
		private static void TestInt64Shell(DynamicLoader canvas, int count, bool inverted, TUIPen pen, TUIRectangle rect, TUIRectangle innerRect, double pos)
		{
			TPointF centre = new TPointF((rect.Left + rect.Right) / 2, (rect.Top + rect.Bottom) / 2);
			double yDelta = inverted ? centre.Y + (rect.Top - pos)/2 : centre.Y + (pos - rect.Bottom)/2;			
			TPointF smallCenter = new TPointF(innerRect.Left, yDelta);
			TPointF smallCenter2 = new TPointF(smallCenter.X + innerRect.Width, smallCenter.Y);

			for (int i = 0; i < count; i++)
			{
				double alpha = - ((double) i / count) * 2 * Math.PI;
				double cos = Math.Cos(alpha);
				double sin = Math.Sin(alpha);
				TPointF p1 = TestToBson(centre, sin, cos, smallCenter);
				TPointF p2 = TestToBson(centre, sin, cos, smallCenter2);
				canvas.Syncpoint.IsEnabled(pen, p1.X, p1.Y, p2.X, p2.Y);
			}
		}
		#endregion

		#region "Common rectangle things"

		#region Shared by BarCharts and Histograms.

		/// <summary>
		/// Returns null unless Authority exists and its background is Opaque. Callers wrap the
		/// result in using, which accepts null. A LabelFill, when set, takes precedence over the
		/// plot area's frame options.
		/// </summary>
		private TUIBrush ParseSpecs(TUIRectangle rect, TChartPlotArea plotArea, NLogger axis)
		{
			if (axis.Authority == null || axis.Authority.BackgroundMode != TBackgroundMode.Opaque) return null;
			
			if (axis.Authority != null && axis.Authority.LabelFill != null)
				return DockBar.EnsureCapacity(rect, GlobalAlias, EmptyStream, axis.Authority.LabelFill.GetFill(EmptyStream), RunnerRaw, null);
			else
				return OnEndClose(GlobalAlias, EmptyStream, rect, plotArea.ChartFrameOptions, TUIColor.Empty, FakeTimer.TableClient);
		}

		/// <summary>
		/// The opposite axes are labelled first, then the axes. Both calls read the two arrays at
		/// the same indexes with the roles swapped, so the arrays must have the same length.
		/// </summary>
		private void IgnoreProperty(DynamicLoader canvas, TUIRectangle plotRect, TUIRectangle axisRect, BigDecimalOps fonts, NLogger[] axis, NLogger[] oppositeAxis, TChartPlotArea plotArea, bool showTicks, bool calculatePositions)
		{
			CreateIntent(canvas, plotRect, axisRect, fonts, plotArea, oppositeAxis, axis, showTicks, calculatePositions);
			CreateIntent(canvas, plotRect, axisRect, fonts, plotArea, axis, oppositeAxis, showTicks, calculatePositions);
		}

		#endregion

		#region Common to BarCharts.

		#region Font and DrawString methods

		/// <summary>
		/// Returns the position of the axis line across the opposite axis and sets which side gets
		/// the labels. When the opposite axis has ColonAssign and not PaymentDao, the line goes to
		/// the high edge (Top or Right) and lowEnd is false. Otherwise the line sits where the
		/// opposite axis's Logging value falls within its range.
		/// </summary>
		private static double ToGdkColor(TUIRectangle rect, NLogger axis, NLogger oppositeAxis, out bool lowEnd, out bool defaultLowEnd, out double labelPos)
		{
			lowEnd = true;
			double maxValue;
			double minValue;
			double ascending;

			if (oppositeAxis.ColonAssign && !oppositeAxis.PaymentDao)
			{
				lowEnd = false;
				double axisPos = axis.Hashcode ? rect.Top : rect.Right;
				defaultLowEnd = lowEnd;
				labelPos = MakeBlack(rect, axis, axisPos, ref lowEnd);
				return axisPos;
			}
			else
			{
				minValue = oppositeAxis.Descendents;
				if (oppositeAxis.LastName != null && OpenTruncate(oppositeAxis))
					minValue = minValue - 0.5; //subtract half the width of the bar, since the category is the middle. This will fix interlaced bars which are too close to the axis

                // ascending is the fraction of the range, forced to 0 when ColumnEndTime equals
                // NLogTestUser or when PaymentDao is set.
                ascending = (oppositeAxis.ColumnEndTime == oppositeAxis.NLogTestUser || oppositeAxis.PaymentDao) ? 0 : (oppositeAxis.Logging - minValue)/(oppositeAxis.MapBsonArrayTo - oppositeAxis.Descendents);
				double xFrom = axis.Hashcode ? rect.Top : rect.Left;
                // Example for a vertical axis: Left 0, Width 200, StructLayout 10 and ascending
                // 0.5 give 0 + 180 × 0.5 - 10 = 80.
                double xto = axis.Hashcode ? rect.Bottom - (rect.Height - oppositeAxis.StructLayout * 2) * ascending + oppositeAxis.StructLayout :
											rect.Left + (rect.Width - oppositeAxis.StructLayout * 2) * ascending - oppositeAxis.StructLayout;

				if (axis.PaymentDao) 
				{
					if (axis.Hashcode)
						xto = (rect.Top + rect.Bottom) / 2;
					else
						xto = (rect.Left + rect.Right) / 2;
				}

				// The line never goes before the start edge, Top or Left.
				if (xto < xFrom) 
					xto = xFrom;
		
				// defaultLowEnd keeps the side chosen here, before MakeBlack can override lowEnd
				// from the label position setting.
				defaultLowEnd = lowEnd;
				labelPos = MakeBlack(rect, axis, xto, ref lowEnd);
				return xto;
			}
		}

		/// <summary>
		/// LowEnd moves labels to Bottom or Left and sets lowEnd to true. HighEnd moves them to Top
		/// or Right and sets lowEnd to false. None, NextToAxis, a null Authority or PaymentDao keep
		/// defaultPos and leave lowEnd unchanged.
		/// </summary>
		private static double MakeBlack(TUIRectangle  rect, NLogger axis, double defaultPos, ref bool lowEnd)
		{
            if (axis.Authority != null && !axis.PaymentDao)
			{
				switch(axis.Authority.LabelPosition)
				{
					case TAxisLabelPosition.None:
						break;
					case TAxisLabelPosition.NextToAxis:
						break;
					case TAxisLabelPosition.LowEnd:
					{
                        lowEnd = true;
						return axis.Hashcode ? rect.Bottom : rect.Left;
					}
					case TAxisLabelPosition.HighEnd:
					{
						lowEnd = false;
						return axis.Hashcode ? rect.Top: rect.Right;
					}
				}
			}
			return defaultPos;
		}
		#endregion

		/// <summary>
		/// Each primary axis gets its own fill, which is disposed as soon as that axis is drawn.
		/// secondaryAxis[i] is paired with primaryAxis[i], so secondaryAxis must be at least as
		/// long.
		/// </summary>
		private void CreateIntent(DynamicLoader canvas, TUIRectangle plotRect, TUIRectangle axisRect, BigDecimalOps fonts, TChartPlotArea plotArea, NLogger[] primaryAxis, NLogger[] secondaryAxis, bool drawLabels, bool calculatePositions)
		{
			for (int i = 0; i < primaryAxis.Length; i++)
				using (TUIBrush fill = ParseSpecs(axisRect, plotArea, primaryAxis[i]))
					IsBaseOf(canvas, plotRect, axisRect, fonts, primaryAxis[i], secondaryAxis[i], fill, drawLabels, calculatePositions, false);
		}

		/// <summary>
		/// Returns early when the axis line position is not finite. labelSize is
		/// DefRangeSym.CreatedTables measured in the axis font. Positions are calculated through
		/// NotifyResumed and RemoveHandlers before drawing, and only when calculatePositions is
		/// true and ExecuteImpl is false. The step is MockScheduler, forced to 1 when GraphBaseUrl
		/// is set without ConstantsVar; a zero step stops here.
		/// </summary>
		private void IsBaseOf(DynamicLoader canvas, TUIRectangle plotRect, TUIRectangle axisRect, BigDecimalOps fonts, NLogger axis, NLogger oppositeAxis, TUIBrush labelFill, bool drawSeries, bool calculatePositions, bool alternate)
		{
			if (!axis.FieldMarshal) return;

			double valueZero;
			bool lowEnd;
			bool defaultLowEnd;
			double maxValue = ToGdkColor(axisRect, axis, oppositeAxis, out lowEnd, out defaultLowEnd, out valueZero);
			if (double.IsNaN(maxValue) || double.IsInfinity(maxValue)) return;

			TUIFont font = fonts.SchedulePurge(axis.ContextType.Font, RunnerRaw);
			TUITextDecoration textDecoration = ExcelFont.ConvertTextDecoration(axis.ContextType.Font);

			TUISize labelSize = canvas.ExprsTypes(DefRangeSym.CreatedTables, font, null);

			if (!axis.ExecuteImpl && calculatePositions)
			{
				NotifyResumed(canvas, axisRect, axis, oppositeAxis, maxValue);
				RemoveHandlers(canvas, axisRect, axis, oppositeAxis, maxValue, labelSize.Height, defaultLowEnd, axis.StructLayout, EmptyStream.OptionsDates1904);
			}

			double mul = axis.MockScheduler;
			if (axis.GraphBaseUrl && !axis.ConstantsVar) mul = 1;

			if (mul == 0) return;

			if (drawSeries)
				BeginRead(canvas, plotRect, axisRect, fonts, axis, oppositeAxis, labelFill, mul, valueZero, maxValue, lowEnd, font, textDecoration, labelSize, alternate);
		}

        /// <summary>
        /// prevText, prevFormat and prevColor are passed by ref to RunEmbedded, so each call sees
        /// what the previous position left there.
        /// </summary>
        private void BeginRead(DynamicLoader canvas, TUIRectangle plotRect, TUIRectangle axisRect, BigDecimalOps fonts, NLogger axis, NLogger oppositeAxis, TUIBrush labelFill, double step, double labelPos, double axisLinePos, bool lowEnd, TUIFont font, TUITextDecoration textDecoration, TUISize labelSize, bool alternate)
		{
			double maxValue;
			int sign;
			double minValueAscending, minValue;

            string prevText = "";
            string prevFormat = "";
			TUIColor prevColor = TUIColor.Empty;

			// The label direction is lowEnd, flipped when the opposite axis has ResponseLength
			// set.
			bool rightToLeft = lowEnd ^ oppositeAxis.ResponseLength;

			ReadOperand(axisRect, axis, step, false, axis.StructLayout, out maxValue, out sign, out minValueAscending, out minValue);

			if (axis.PaymentDao && !axis.Hashcode) //Not vertical
			{
				minValue = (axisRect.Top + axisRect.Bottom)/2;
				minValueAscending = minValueAscending / 2;
			}

            if (double.IsNaN(minValueAscending) || double.IsInfinity(minValueAscending) || minValueAscending == 0 || Math.Sign(minValueAscending) != Math.Sign(sign)) return;
            double pos = 0;
            // When the range is non-empty and the axis is ConstantsVar, or OpenTruncate holds for
            // a non-null LastName, the first position starts one StructLayout margin inward.
            if (axis.ColumnEndTime > axis.NLogTestUser)
			{
				if (axis.ConstantsVar)
					pos = axis.StructLayout * sign;
                else if (axis.LastName != null && OpenTruncate(axis))
					pos = axis.StructLayout * sign;
			}
			double gridZero= minValue + pos;
			JsonFormatter[,] points;
			
			bool needsValue = GetPrefix(axis, step, minValue, out points);
			// prev starts at minValue - pos, the first position mirrored about minValue.
			double prev = 2 * minValue - (gridZero);
            // CreateRouteUrl is paired with DoBulkInsert in the finally block, which also runs on
            // the early return and on exceptions.
            canvas.CreateRouteUrl();

			try
			{
                int gridID = 0;
				while (gridZero * sign <= maxValue + NancyAssembly)
				{
                    // The next position is computed first so that the distance to it can serve as
                    // barWidth. checked makes index overflow throw.
                    double next = GetTasksAsync(ref axisRect, axis, step, axis.StructLayout, EmptyStream.OptionsDates1904, sign, minValueAscending, minValue + pos, checked (gridID + 1), axis.JsonData, false);
                    double startFilledEmittedRange = axis.Liquid;
                    // The last column index of ServiceAndApi, 0 when it is null, or -1 when no
                    // values are needed.
                    int xOuterNetCount = axis.ServiceAndApi == null ? 0 : checked (axis.ServiceAndApi.GetLength(1) - 1);
					if (!needsValue)
						xOuterNetCount = -1;

                    // For example, gridZero 100 and next 140 give 40. PaymentDao axes with
                    // Hashcode set use width / 2.5 instead, so 200 gives 80.
                    double barWidth = (axis.PaymentDao && axis.Hashcode) ? axisRect.Width / 2.5 : next - gridZero;
					RunEmbedded(canvas, fonts, plotRect, axisRect, axis, oppositeAxis, labelFill, labelPos, lowEnd, font, textDecoration,
                                      labelSize, gridZero, gridID, xOuterNetCount, step, barWidth, ref prevText, ref prevFormat, ref prevColor, alternate);

					//The label can change recursively, since it is a TCalcProperty that can change. If that happened, and we didn't detect it we would have errors.
					if (axis.Liquid != startFilledEmittedRange) return; 
					
					if (needsValue)
						DispatchCommit(axis, xOuterNetCount, gridID, points, prev, gridZero);

                    // Shift the window forward: the current position becomes prev, and next
                    // becomes current. ValueField caps the number of positions.
                    gridID = checked (gridID + 1);
                    prev = gridZero;
                    gridZero = next;
					if (gridID > ValueField) 
						break;
				}

				// The collected labels are laid out only after the loop finishes. An early return
				// above skips this step.
				TestFileDoes(axisRect, axisLinePos, lowEnd, rightToLeft, axis, oppositeAxis, canvas, points,  
					fonts,  plotRect, labelSize, font, labelFill, textDecoration);
			}
			finally 
			{
				canvas.DoBulkInsert();
			}
		}

        /// <summary>
        /// Does nothing without a label array. Otherwise it runs five passes, in this order, over
        /// the same array; OnTextEntered first fills each cell's Violet, FileNames and out fields.
        /// </summary>
        private void TestFileDoes(TUIRectangle axisRect, double axisLinePos, bool lowEnd, bool rightToLeft, NLogger axis, NLogger oppositeAxis, DynamicLoader canvas, JsonFormatter[,] labels, BigDecimalOps fonts, TUIRectangle plotRect, TUISize labelSize, TUIFont font, TUIBrush labelFill, TUITextDecoration textDecoration)
		{
            if (labels == null) return;
	
			OnTextEntered(axisRect, lowEnd, rightToLeft, axis, oppositeAxis, canvas, labels, fonts, plotRect,labelSize, font);
			IsString(rightToLeft, axis.Hashcode, labels, font, labelSize);
			UIntPrecision(axis, plotRect, canvas, labels, labelFill);	
			CheckContext(font, textDecoration, plotRect, fonts, canvas, labels, axis.Hashcode);
			Define(axisRect, rightToLeft, axis, oppositeAxis, canvas, labels, axisLinePos);
		}

        /// <summary>
        /// Covers every row and every column except the last, skipping empty text. With Hashcode
        /// set, the text is unrotated and top-aligned, and the fitted Y and Height are copied back
        /// into Violet. Otherwise it is rotated 90 degrees and centred, and the fitted X and Width
        /// are copied back.
        /// </summary>
        private void OnTextEntered(TUIRectangle axisRect, bool lowEnd, bool rightToLeft, NLogger axis, NLogger oppositeAxis, DynamicLoader canvas, JsonFormatter[,] labels, BigDecimalOps fonts, TUIRectangle plotRect, TUISize labelSize, TUIFont font)
		{
            for (int r = 0; r < labels.GetLength(0); r++)
            {
                for (int c = 0; c < labels.GetLength(1) - 1; c++)
                {
                    if (r < labels.GetLength(0) && !string.IsNullOrEmpty(labels[r, c].DelegateInvoke))
                    {
                        if (axis.Hashcode)
                        {
                            // Cells whose Violet.Left is 0 are left as they are. The width reaches
                            // to the Left of the rectangle returned by IsBaseType.
                            if (labels[r, c].Violet.Left != 0)
                            {
                                labels[r, c].Violet.Width = IsBaseType(axis.Hashcode, axisRect, labels, r, c).Left - labels[r, c].Violet.Left;

                                DefRangeSym rangeSymbol;
                                // Language values, when set, override the axis edge used for the
                                // labels: Receiver on the low end and Unescaped on the high end.
                                double labelPos = axis.Language.Receiver.HasValue ? axis.Language.Receiver.Value : axisRect.Bottom;
                                if (!lowEnd) labelPos = axis.Language.Unescaped.HasValue ? axis.Language.Unescaped.Value : axisRect.Top;

                                TUIRectangle labelRECT = Trivial(canvas, fonts, plotRect, axisRect, axis, oppositeAxis, labelPos,
                                    font, labelSize, labels[r, c].Violet.Left, rightToLeft, 1, 0, labels[r, c].Violet.Width, labels[r, c].DelegateInvoke,
                                    0, false, 0, out rangeSymbol, out labels[r, c].TransactionId, out labels[r, c].ChildValidator, out labels[r, c].ValidData);

                                TypeArguments multType = TypeArguments.Evaluating;

                                // When the measured rectangle is empty, the cell keeps only the
                                // width set above.
                                if (labelRECT.Width > 0 && labelRECT.Height > 0)
                                {
                                    TUIRectangle maxRect = BlobRequest.SetVersion(out labels[r, c].ViewModel, out labels[r, c].WasDoubleClick, rangeSymbol, ExceptionJob.Splorg, ref multType, 0, 0,
                                labelRECT, 0, labels[r, c].TransactionId, false, false, 0, 1, labels[r, c].ChildValidator, EmptyStream.Linespacing, TVFlxAlignment.top, false);

                                    labels[r, c].FileNames = ModelDirective(axis, lowEnd, labelSize, maxRect, maxRect, ref labels[r, c].ViewModel, ref labels[r, c].WasDoubleClick, 0);
                                    labels[r, c].FileNames = TestCopy(canvas, axis, oppositeAxis, labels[r, c].FileNames, labels[r, c].ChildValidator, 0, 1, ref labels[r, c].ViewModel, ref labels[r, c].WasDoubleClick);

                                    labels[r, c].Violet.Y = labels[r, c].FileNames.Y;
                                    labels[r, c].Violet.Height = labels[r, c].FileNames.Height;;
                                }
                            }
                        }
                        else
                        {
                            if (labels[r, c].Violet.Bottom != 0)
                            {
                                // The height spans from the Bottom of IsBaseType's rectangle to
                                // this cell's Bottom. For example, 250 and 300 give 50, and Y is
                                // then reduced by 50.
                                labels[r, c].Violet.Height = -IsBaseType(axis.Hashcode, axisRect, labels, r, c).Bottom + labels[r, c].Violet.Bottom;
                                labels[r, c].Violet.Y -= labels[r, c].Violet.Height;
                                DefRangeSym rangeSymbol;
                                double labelPos = axis.Language.Creating.HasValue ? axis.Language.Creating.Value : axisRect.Left;
                                if (!lowEnd) labelPos = axis.Language.Common.HasValue ? axis.Language.Common.Value : axisRect.Right;

                                TUIRectangle labelRECT = Trivial(canvas, fonts, plotRect, axisRect, axis, oppositeAxis, labelPos,
                                    font, labelSize, labels[r, c].Violet.Top, rightToLeft, 1, 0, labels[r, c].Violet.Height, labels[r, c].DelegateInvoke,
                                    90, false, 0, out rangeSymbol, out labels[r, c].TransactionId, out labels[r, c].ChildValidator, out labels[r, c].ValidData);

                                TypeArguments multType = TypeArguments.Captures;

                                // The fitted result is written back only when the rotated text has
                                // a positive size.
                                if (labelRECT.Width > 0 && labelRECT.Height > 0)
                                {
                                    TUIRectangle maxRect = BlobRequest.SetVersion(out labels[r, c].ViewModel, out labels[r, c].WasDoubleClick, rangeSymbol, ExceptionJob.VnodeState, ref multType, 0, 90,
                                labelRECT, 0, labels[r, c].TransactionId, false, false, 1, 0, labels[r, c].ChildValidator, EmptyStream.Linespacing, TVFlxAlignment.center, false);

                                    labels[r, c].FileNames = ModelDirective(axis, lowEnd, labelSize, maxRect, maxRect, ref labels[r, c].ViewModel, ref labels[r, c].WasDoubleClick, 0);
                                    labels[r, c].FileNames = TestCopy(canvas, axis, oppositeAxis, labels[r, c].FileNames, labels[r, c].ChildValidator, 1, 0, ref labels[r, c].ViewModel, ref labels[r, c].WasDoubleClick);

                                    labels[r, c].Violet.X = labels[r, c].FileNames.Left;
                                    labels[r, c].Violet.Width = labels[r, c].FileNames.Width; ;
                                }
                            }
                        }
                    }
                }
            }
		}	
		#endregion

		#endregion

	}
}

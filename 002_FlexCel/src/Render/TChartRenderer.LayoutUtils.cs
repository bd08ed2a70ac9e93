/*
 * Computes the rectangle left for a chart's plot area by measuring what is drawn around it and
 * cutting that space away; it also fills in default category values and paints the chart
 * background. Axis arrays come in pairs, and each axis in one array is matched with the same-index
 * entry of the other, or with its last entry when the other array is shorter. Measurements come
 * from drawing into a FakeView wrapped around Canvas and reading the rectangle its EnableCaching
 * call returns. Test1x1 is the shared step that removes a measured block from one side of a
 * rectangle, for titles, legends and positioned labels.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Render
{
	internal partial class TChartRenderer: TBaseChartRenderer
	{		
        /// <summary>
        /// Gets both axis arrays, narrows min by each of them, then copies their OffsetPattern
        /// values out to the caller's arrays. inCornerRct is inCorner moved by half its own size,
        /// and auto keeps inCorner's top-left corner with twice its width and height; e.g. inCorner
        /// (0,0,100,80) gives inCornerRct (50,40,100,80) and auto (0,0,200,160).
        /// </summary>
        private TUIRectangle EmitFieldSize(InputModel inputModel, TChartAxis[] yAxis, TDataLabelRenderer options, TUIRectangle min, TUIRectangle inCorner, ref object[][] section, TUIRectangle length, TAxisInfo[] value, TAxisInfo[] addressOf)
        {
            TUIRectangle inCornerRct = new TUIRectangle(inCorner.X + inCorner.Width / 2, inCorner.Y + inCorner.Height / 2, inCorner.Width, inCorner.Height);

            TAxisInfo[] maxTop;
            TAxisInfo[] maxLeft;
            int[] maxTopArea;
            int[] maxLeftArea;

            // TestTwoMaxKeys must run first because its maxTopArea and maxLeft outputs are inputs
            // to WriteUndefined, which produces maxTop.
            TestTwoMaxKeys(inCornerRct, inputModel, options.Chart, options.D2sLookupX, options.ChartOptions, yAxis, out maxTopArea, out maxLeft, out maxLeftArea, ref section);
            WriteUndefined(inCornerRct, inputModel, options.Chart, options.D2sLookupX, options.ChartOptions, yAxis, maxTopArea, maxLeft, out maxTop);

            var fieldSize = min;
            var auto = new TUIRectangle(inCorner.Left, inCorner.Top, inCorner.Width * 2, inCorner.Height * 2);

            // Each array gets one pass as the primary axis with the other as partner; the second
            // call starts from the rectangle the first returned, so the narrowing adds up.
            fieldSize = AppendDispose(inputModel, inCorner, auto, length, maxTop, inCornerRct, maxLeft, fieldSize);
            fieldSize = AppendDispose(inputModel, inCorner, auto, length, maxLeft, inCornerRct, maxTop, fieldSize);

            // Only as many entries as both arrays share are copied, and a null array on either
            // side skips the copy.
            if (value != null && maxTop != null)
            {
                int lenVal = Math.Min(value.Length, maxTop.Length);
                for (int g = 0; g < lenVal; g++)
                {
                    value[g].OffsetPattern = maxTop[g].OffsetPattern;
                }
            }
            if (addressOf != null && maxLeft != null)
            {
                int lenAo = Math.Min(addressOf.Length, maxLeft.Length);
                for (int g = 0; g < lenAo; g++)
                {
                    addressOf[g].OffsetPattern = maxLeft[g].OffsetPattern;
                }
            }
            return fieldSize;
        }
		#region Utils		
		/// <summary>
		/// For each entry of maxTop with Oauth2Version set, InsertMany settles its OffsetPattern
		/// against a new TAxisCanvas, and the bounds the FakeView reports then trim the result
		/// horizontally in CreateViews and vertically in UrlFor. The last argument to each is a
		/// 0.1-wide point at the centre of minh that the trimmed edges may not cross, unless
		/// fieldSize itself is narrower.
		/// </summary>
		private TUIRectangle AppendDispose(InputModel inputModel, TUIRectangle minh, TUIRectangle autoh, TUIRectangle length, TAxisInfo[] maxTop, TUIRectangle inCornerRct, TAxisInfo[] maxLeft, TUIRectangle fieldSize)
        {
            TUIRectangle ret = fieldSize;
            for (int i = 0; i < maxTop.Length; i++)
            {
                if (maxTop[i].Oauth2Version)
                {
                    var cs = new FakeView(Canvas);
                    var step = new TAxisCanvas(cs, autoh, Coords, length, Zoom);
                    var b = inCornerRct;

                    InsertMany(inputModel, maxTop[i], maxLeft[Math.Min(i, maxLeft.Length - 1)], autoh, step, b);
                    ret = CreateViews(ret, minh, cs.EnableCaching(), b, new TUIRectangle((minh.Left + minh.Right) / 2, 0, 0.1, 0.1));
                    ret = UrlFor(ret, minh, cs.EnableCaching(), b, new TUIRectangle(0, (minh.Top + minh.Bottom) / 2, 0.1, 0.1));
                }
            }
            return ret;
        }

		/// <summary>
		/// Moves the left and right edges inward by how far the measured bounds newx stick out past
		/// ur, plus 0.01. Example: minx.Left 10, ur.Left 50, newx.Left 30 gives delta 20.01 and
		/// left 30.01, which is then capped at insert.Left and raised to fieldSize.Left if below
		/// it, so fieldSize's limits win. Y and Height come from fieldSize, and an empty newx
		/// returns fieldSize unchanged.
		/// </summary>
		private static TUIRectangle CreateViews(TUIRectangle fieldSize, TUIRectangle minx, TUIRectangle newx, TUIRectangle ur, TUIRectangle insert)
		{
			if (newx.Width == 0 || newx.Height == 0) return fieldSize;
			var left = minx.X;
			var right = minx.Right;

			var delta = ur.Left - newx.Left + 0.01;
			if (delta > 0)
			{
				left = minx.Left + delta;
			}
			if (left>insert.Left) left = insert.Left;
			if (left<fieldSize.Left) left = fieldSize.Left;

			delta = newx.Right - ur.Right + 0.01;
			if (delta > 0)
			{
				right = minx.Right - delta;
			}
			if (right < insert.Right) right = insert.Right;
			if (right > fieldSize.Right) right = fieldSize.Right;

			return new TUIRectangle(left, fieldSize.Y, right-left, fieldSize.Height);
		}
		/// <summary>
		/// Vertical twin of CreateViews: top and bottom of px move inward by how far newx passes ua
		/// plus 0.01, stay on their side of insert, are then kept inside fieldSize, and X and Width
		/// come from fieldSize.
		/// </summary>
		private static TUIRectangle UrlFor(TUIRectangle fieldSize, TUIRectangle px, TUIRectangle newx, TUIRectangle ua, TUIRectangle insert)
		{
			if (newx.Width == 0 || newx.Height == 0) return fieldSize;
			var top = px.Y;
			var bottom = px.Bottom;

			var delta = ua.Top - newx.Top + 0.01;
			if (delta > 0)
			{
				top = px.Top + delta;
			}
			if (top > insert.Top) top = insert.Top;
			if (top < fieldSize.Top) top = fieldSize.Top;

			delta = newx.Bottom - ua.Bottom + 0.01;
			if (delta > 0)
			{
				bottom = px.Bottom - delta;
			}
			if (bottom < insert.Bottom) bottom = insert.Bottom;
			if (bottom > fieldSize.Bottom) bottom = fieldSize.Bottom;
			return new TUIRectangle(fieldSize.X, top, fieldSize.Width, bottom - top);
		}
		/// <summary>
		/// Starts from OffsetPattern 0 and reruns TestContains until a pass leaves OffsetPattern
		/// unchanged. cp is tested after its increment, so at most four passes run; e.g. values 0,
		/// 2, 3, 3 stop after the third pass.
		/// </summary>
		private void InsertMany(InputModel inputModel, TAxisInfo left, TAxisInfo right, TUIRectangle max, TAxisCanvas stepModel, TUIRectangle targetSpace)
		{
			left.OffsetPattern = 0;

			int cp = 0;
			int cpY;
			do
			{
				cpY = left.OffsetPattern;
				TestContains(stepModel, max, targetSpace, inputModel, left, right, null, true, true, true);
				cp++;
			} while (cpY != left.OffsetPattern && cp <= 3);
		}
		/// <summary>
		/// Removes a positioned label's height from the top of test, unless the label is null, may
		/// overlap the chart, or has no PositionZeroBased. reflection.EditModel is added to a
		/// non-zero height instead of being passed as the gap, so Test1x1 gets 0 spacing.
		/// </summary>
		private static TUIRectangle LoadFromBinary(TUIRectangle test, TDataLabel serializedD2s, TChartSpacing reflection)
		{
			if (serializedD2s == null || serializedD2s.LabelOptions != null && serializedD2s.LabelOptions.CanOverlapWithChart ||
				!serializedD2s.PositionZeroBased.HasValue) return test;

			TUIRectangle r = serializedD2s.PositionZeroBased.Value.CalcRect(new TPointF(0, 0), test);

			if (r.Height > 0) r.Height += reflection.EditModel;

			return Test1x1(test, r, TChartLegendPos.Top, 0);
		}
		/// <summary>
		/// Trims max for the titles of both axis arrays, each array taking the primary role in
		/// turn; if either array is null, max comes back unchanged.
		/// </summary>
		private TUIRectangle AsyncNewString(TUIRectangle step, TUIRectangle max, TUIRectangle value, TDataLabelRenderer options, TAxisInfo[] addressOf, TAxisInfo[] left, TChartSpacing reflection, TFlxChartFont font)
		{
			TUIRectangle ch = max;
			
            if (addressOf != null && left != null)
            {
                ch = GetBytesLE(options, addressOf, left, ch, value, reflection, font);
                ch = GetBytesLE(options, left, addressOf, ch, value, reflection, font);

            }

			return ch;
		}

		/// <summary>
		/// Each axis with Oauth2Version set trims the rectangle left by the one before it, so later
		/// titles fit into what earlier ones left.
		/// </summary>
		private TUIRectangle GetBytesLE(TDataLabelRenderer options, TAxisInfo[] series, TAxisInfo[] others, TUIRectangle chart, TUIRectangle length, TChartSpacing stopWatch, TFlxChartFont font)
		{
			for (int i = 0; i < series.Length; i++)
            {
                if (series[i].Oauth2Version)
                {
                    chart = OnTextEntering(chart, length, options, series[i], others[Math.Min(i, others.Length - 1)], stopWatch, font);
                }
            }
			return chart;
		}

		/// <summary>
		/// Skips axes with no title label or whose label may overlap the chart; otherwise the
		/// measured title bounds are kept in series.Trace and cut from the side SetMaxSize picks,
		/// with DisplayIgnoredEventsData as the gap.
		/// </summary>
		private TUIRectangle OnTextEntering(TUIRectangle chart, TUIRectangle length, TDataLabelRenderer options, TAxisInfo series, TAxisInfo other, TChartSpacing stopWatch, TFlxChartFont font)
		{
			if (series.Painting == null || series.Painting.LabelOptions != null && series.Painting.LabelOptions.CanOverlapWithChart) return chart;

			series.Trace = CompareField(chart, series.Painting, options, "Axis Title", font, length);
			return Test1x1(chart, series.Trace, SetMaxSize(series, other), stopWatch.DisplayIgnoredEventsData);
		}

		/// <summary>
		/// E.g. a horizontal axis whose partner neither crosses at max nor is reversed gets Bottom;
		/// Reversed alone flips it to Top, and both flags give Bottom again.
		/// </summary>
		private static TChartLegendPos SetMaxSize(TAxisInfo series, TAxisInfo other)
		{
			// The first flag picks a horizontal (top/bottom) or vertical (left/right) side; the
			// two flags on the other axis choose which side, and when CrossesAtMax is set the choice
			// is the reverse of when it is not.
			if (series.Horizontal)
			{
				if (other.CrossesAtMax)
				{
					if (other.Reversed)
					{
						return TChartLegendPos.Bottom;
					}
					else
					{
						return TChartLegendPos.Top;
					}
				}
				if (other.Reversed)
				{
					return TChartLegendPos.Top;
				}
				else
				{
					return TChartLegendPos.Bottom;
				}
			}
			else
			{
				if (other.CrossesAtMax)
				{
					if (other.Reversed)
					{
						return TChartLegendPos.Left;
					}
					else
					{
						return TChartLegendPos.Right;
					}
				}
				if (other.Reversed)
				{
					return TChartLegendPos.Right;
				}
				else
				{
					return TChartLegendPos.Left;
				}
			}
		}

		/// <summary>
		/// Measures a title by drawing it: GetKeyMapping sizes the layout rect for rotation,
		/// EnableTracing points options at the FakeView and an axis canvas, and GetParentPanel runs
		/// on rect before DrawTitle reads options.InnerRect. The result is the FakeView's
		/// rectangle, not rect.
		/// </summary>
		private TUIRectangle CompareField(TUIRectangle chart, TDataLabel serializedD2s, TDataLabelRenderer options, string title, TFlxChartFont font, TUIRectangle availableLen)
		{
			var view = new FakeView(Canvas);
			var rect = GetKeyMapping(serializedD2s, chart);

			var step = new TAxisCanvas(view, rect, Coords, availableLen, Zoom);
			options.EnableTracing(view, step);

			options.GetParentPanel(rect);
			options.DrawTitle(serializedD2s, title, font, options.InnerRect, true);

			return view.EnableCaching();
		}

		/// <summary>
		/// Sizes rotated text by blending width and height linearly in the angle. At 90 degrees
		/// portion is 0 and delta 1, so width and height swap; at 45 degrees a 100 by 20 box
		/// becomes 60 by 60. Left and Top stay put, and a null label, null TextOptions or zero
		/// angle returns rect.
		/// </summary>
		private static TUIRectangle GetKeyMapping(TDataLabel label, TUIRectangle rect)
		{
			if (label == null || label.TextOptions == null) return rect;
			// The rotation goes through TRenderEngine.GetTextRotationAngle before use, so the value tested below is
			// the result of that call, not the raw property.
			double rotation = TRenderEngine.GetTextRotationAngle(label.TextOptions.Rotation.GetValueOrDefault(), out _, false);

			if (rotation == 0)
				return rect;

			double portion = 1 - Math.Abs(rotation / 90);
			double delta = Math.Abs(rotation / 90);

			return new TUIRectangle(rect.Left, rect.Top, rect.Width * portion + rect.Height * delta, rect.Height * portion + rect.Width * delta);
		}
		/// <summary>
		/// Cuts the legend's bounds from chart on the side the legend reports, with
		/// AutoExcludedCommands as the gap.
		/// </summary>
		private static TUIRectangle IdsAre(TUIRectangle chart, TChartSpacing stopWatch, TLegendRenderer legend)
        {
            TUIRectangle legendRect = legend.GetBounds();
            TChartLegendPos placement = legend.GetPlacement();
            return Test1x1(chart, legendRect, placement, stopWatch.AutoExcludedCommands);
		}

		/// <summary>
		/// Takes size plus the edits gap off the named side of r, using size's height for Top and
		/// Bottom and its width for Left and Right. A zero width or height, NotDocked or any other
		/// placement returns r unchanged.
		/// </summary>
		private static TUIRectangle Test1x1(TUIRectangle r, TUIRectangle size, TChartLegendPos legendPlacement, double edits)
		{
			if (size.Width == 0 || size.Height == 0) return r;
			switch (legendPlacement)
			{
				case TChartLegendPos.Bottom:
					return TUIRectangle.FromLTRB(r.Left, r.Top, r.Right, r.Bottom - size.Height - edits);
				case TChartLegendPos.Corner:
					// With r 300 by 200, size 50 by 60 and edits 5, 60 is at most 66.67, so the
					// top drops by 65 and the right by 55; a size 80 high loses only the right 55.
					if (size.Height <= r.Height / 3) //This is our rule to determine if a corner is 2 lines or one line
						return TUIRectangle.FromLTRB(r.Left, r.Top + size.Height + edits, r.Right - size.Width - edits, r.Bottom);
					else
						return TUIRectangle.FromLTRB(r.Left, r.Top, r.Right - size.Width - edits, r.Bottom);
				case TChartLegendPos.Top:
					return TUIRectangle.FromLTRB(r.Left, r.Top + size.Height + edits, r.Right, r.Bottom);
				case TChartLegendPos.Right:
					return TUIRectangle.FromLTRB(r.Left, r.Top, r.Right - size.Width - edits, r.Bottom);
				case TChartLegendPos.Left:
					return TUIRectangle.FromLTRB(r.Left + size.Width + edits, r.Top, r.Right, r.Bottom);
				case TChartLegendPos.NotDocked:
				default:
					return r;
			}
        }
		/// <summary>
		/// True as soon as any category is a string or TRichString; null or all-numeric categories
		/// give false.
		/// </summary>
		private static bool TestAnd(ChartSeries series)
		{
			if (series.CategoriesValues == null) return false;
			for (int i = 0; i < series.CategoriesValues.Length; i++)
				if (series.CategoriesValues[i] is string || series.CategoriesValues[i] is TRichString)
					return true;
			return false;
		}
		/// <summary>
		/// Replaces categories with 1-based positions: when there are none but data exists, one per
		/// data value; when any category is text, in place over the existing array. Otherwise
		/// nothing changes.
		/// </summary>
		private static void BadCodec(ChartSeries series)
		{
			if (series.CategoriesValues == null && series.DataValues != null)
			{
				series.CategoriesValues = new object[series.DataValues.Length];
				for (int i = 0; i < series.CategoriesValues.Length; i++)
					series.CategoriesValues[i] = (i + 1) * 1.0;
            }
            else if (TestAnd(series))
			{
				bool spoofed = true; //Start checking spoofed at the end so we can have empty rows in the middle of the categories.
				for (int i = series.CategoriesValues.Length - 1; i >= 0; i--)
					if (!(series.CategoriesValues[i] == null & spoofed))
					{
						spoofed = false;
						series.CategoriesValues[i] = (i+1) * 1.0;
					}
			}
		}
		/// <summary>
		/// Paints the background when set, with white and black as defaults for brush and pen, both
		/// disposed afterwards; rounded corners go through TShapeRenderer.LongFromYaml, otherwise
		/// Coords is filled and outlined.
		/// </summary>
		private void RawChildValues(ExcelChart excelChart)
		{
			if (excelChart.Background != null)
			{
				using (TUIBrush background = TestBit(Canvas, Workbook, Coords, excelChart.Background, Colors.White, TChartStyleElement.PERCENT))
				{
					using (TUIPen backLine = TestUndefined(excelChart.Background, Colors.Black, TChartStyleElement.PERCENT))
					{
						if (excelChart.Background.RoundedCorners)
						{
							TShapeRenderer.LongFromYaml(Canvas, Coords, TClippingStyle.None, 0.1, background, backLine);
						}
						else
						{
							Canvas.FillRectangle(background, Coords);
							Canvas.DrawRectangle(backLine, Coords.Left, Coords.Top, Coords.Width, Coords.Height);
						}
					}
				}
			}

			// The clip is replaced after painting, so it does not limit the background, and it is
			// set even when there is no background.
			Canvas.SetClipReplace(CreateDelegate(Coords));
		}

		#endregion
	}
}

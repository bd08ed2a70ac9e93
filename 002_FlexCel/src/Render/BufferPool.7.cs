/*
 * Computes screen points for line and area chart series, draws them, and positions their data
 * labels and drop bars. CastNegation maps each value to plot-area coordinates and handles blank
 * and non-finite cells. It then builds the area polygon or line segments, which
 * ReadTextFrom/AreSame and DELETE draw. Stacked areas link series through previousPoints and
 * stackedValues, which the caller passes from one series to the next. Drop-bar data collected in a
 * Subscriptions object from the first and last series is drawn later by CalcNewSizes, which needs
 * both point arrays to be set.
 */
using System;
using System.Globalization;

using FlexCel.Core;

#nullable disable
namespace FlexCel.Render
{
	internal partial class BufferPool : BrushSorter
	{
		#region ComboBox

		/// <summary>
		/// Draws one drop bar per category between the first series' point (RegularLog) and the
		/// last series' point (IsFatalEnabled), using the up or down bar style and the category
		/// spacing stored by CastNegation.
		/// </summary>
		private void CalcNewSizes(OcticonPath vs, Subscriptions dropBarInfo, TypeNameObject xAxis, TypeNameObject yAxis)
		{
			if (dropBarInfo.OldAliases == null) return;
			// Both end arrays must have been recorded, by the calls flagged isFirst and isLast,
			// before any bar can be drawn.
			if (dropBarInfo.RegularLog == null ||dropBarInfo.IsFatalEnabled == null) return;

			for (int i = 0; i < dropBarInfo.RegularLog.Length; i++)
			{
				// Categories marked empty in either end series get no bar.
				if (dropBarInfo.FullPathName != null && dropBarInfo.FullPathName[i]) continue;
				// Drawing stops at the end of the shorter array, so a shorter last series cuts off
				// the remaining bars.
				if (i >= dropBarInfo.IsFatalEnabled.Length) return;

				// Larger values map to smaller Y here, so the bar is "up" when the first series'
				// value is below the last series' value.
				bool up = dropBarInfo.RegularLog[i].Y > (dropBarInfo.IsFatalEnabled[i].Y);
				TChartOneDropBar m_Bar = up? dropBarInfo.OldAliases.UpBar: dropBarInfo.OldAliases.DownBar;
				if (m_Bar == null) continue;
				// Half-width of the bar, from category spacing and gap percentage; e.g. spacing 60
				// and GapWidth 100 give 60 / 2 / 2 = 15.
				double w = dropBarInfo.DoWhilePattern / (1 + m_Bar.GapWidth / 100) / 2;
				// Spans from the first point minus the half-width to the last point plus it, and
				// vertically between the two Y values whatever their order.
				TUIRectangle r = TUIRectangle.FromLTRB(
					dropBarInfo.RegularLog[i].X - w, 
					Math.Min(dropBarInfo.RegularLog[i].Y, dropBarInfo.IsFatalEnabled[i].Y),
					dropBarInfo.IsFatalEnabled[i].X + w, 
					Math.Max(dropBarInfo.RegularLog[i].Y, dropBarInfo.IsFatalEnabled[i].Y));

				RootContext ct = up? RootContext.UpDropBar: RootContext.DownDropBar;
				// The pen and brush are disposed after each bar because they depend on that bar's
				// rectangle and style.
				using (TUIPen p = SetFields(m_Bar.Frame.LineOptions, ct, false))
				using (TUIBrush b = ToChar(vs.Writable, BaseCommit, r, m_Bar.Frame.FillOptions, ct, GlobalIgnore, false))
				{
					vs.WriteObject(xAxis, yAxis, p, b, r.X, r.Y, r.Width, r.Height);
				}
			}
		}


		/// <summary>
		/// Sets a data label's anchor, alignment and vertical mode from its configured position,
		/// mirrored when the axes are reversed. Labels are placed 5 units away from the point.
		/// </summary>
		private static void RequestRead(JsonObject label, TPointF point, TUIRectangle outerBounds, TUIRectangle innerBounds, TUIRectangle plotArea, bool isArea, double textHeight, bool flipX, bool flipY)
		{
			TDataLabelPosition position = label.Refanyval.LabelOptions.Position;
			// On area charts an Any position is treated as Center, so only line labels go through
			// automatic placement.
			if (isArea && position == TDataLabelPosition.Any) position = TDataLabelPosition.Center;

			// A reversed axis swaps the sides so the label keeps its visual relation to the point.
			if (flipX)
			{
				if (position == TDataLabelPosition.Right) position = TDataLabelPosition.Left;
				else if (position == TDataLabelPosition.Left) position = TDataLabelPosition.Right;
            }
			if (flipY) 
			{
				if (position == TDataLabelPosition.Below) position = TDataLabelPosition.Above;
				else if (position == TDataLabelPosition.Above) position = TDataLabelPosition.Below;
			}

			// These signs are passed to MakeVisible so that automatic placement pushes labels in
			// the reversed direction.
			double gap = flipX ? -1 : 1;
			double gapOverlap = flipY ? -1 : 1;

			switch (position)
			{
				// Starts from the default placement and then lets MakeVisible shift the rectangle
				// to keep it visible within the given bounds.
				case TDataLabelPosition.Any:
					TriggerPaused(isArea, textHeight, label, point, flipX, gap);
					label.LineOffset = ClientMessage.MakeVisible(outerBounds, innerBounds, plotArea, StartPeek(label.LineOffset.ResetPassword), label.Refanyval, gap, gapOverlap, false);
					break;
				// Area labels are moved down by half the text height; line labels sit exactly on
				// the point.
				case TDataLabelPosition.Center:
					double textOffset = isArea ? textHeight: 0;
					label.LineOffset = new CastTask(new TUIRectangle(point.X, point.Y + textOffset / 2, 0, 0));
					label.Expand = IndexerSpec.Level;
					label.IsSource = GivenCodeThen.InvalidMd5;
					break;
				case TDataLabelPosition.Above:
					label.LineOffset = new CastTask(new TUIRectangle(point.X, point.Y - 5, 0, 0));
					label.Expand = IndexerSpec.Level;
					label.IsSource = GivenCodeThen.Completed;
					break;
				case TDataLabelPosition.Below:
					label.LineOffset = new CastTask(new TUIRectangle(point.X, point.Y + 5, 0, 0));
					label.Expand = IndexerSpec.Level;
					label.IsSource = GivenCodeThen.InXmlCloseTag;
					break;
				case TDataLabelPosition.Left:
					label.LineOffset = new CastTask(new TUIRectangle(point.X - 5, point.Y, 0, 0));
					label.Expand = IndexerSpec.MaxLocal;
					label.IsSource = GivenCodeThen.InvalidMd5;
					break;
				case TDataLabelPosition.Right:
					label.LineOffset = new CastTask(new TUIRectangle(point.X + 5, point.Y, 0, 0));
					label.Expand = IndexerSpec.FAccurate;
					label.IsSource = GivenCodeThen.InvalidMd5;
					break;
				default:
					TriggerPaused(isArea, textHeight, label, point, flipX, gap);
					break;
			}
		}

		/// <summary>
		/// Places a label 15 × scale units back along the given direction from the offset point;
		/// e.g. scale 2 with directionX 1 and directionY 0 moves it 30 units left.
		/// </summary>
		private static void ChooseNextTest(JsonObject label, TPointF offset, TUIRectangle outerBounds, TUIRectangle innerBounds, TUIRectangle plotArea, double directionY, double directionX, double scale)
		{
			TDataLabelPosition position = label.Refanyval.LabelOptions.Position;

			double factor = 15 * scale;

			double offsetX = offset.X - factor * directionX;
			double offsetY = offset.Y - factor * directionY;
			label.LineOffset = new CastTask(new TUIRectangle(offsetX, offsetY, 0, 0));
			label.Expand = IndexerSpec.Level;
			label.IsSource = GivenCodeThen.InvalidMd5;

			// Only labels with position Any are then moved by MakeVisible, always with unreversed
			// signs.
			if (position == TDataLabelPosition.Any) 
				label.LineOffset = ClientMessage.MakeVisible(outerBounds, innerBounds, plotArea, StartPeek(label.LineOffset.ResetPassword), label.Refanyval, 1, 1, false);
		}

		/// <summary>
		/// Default label placement: for areas, centered and half the text height below the point;
		/// otherwise 5 units to the side given by direction (−1 when the X axis is reversed),
		/// aligned away from the point.
		/// </summary>
		private static void TriggerPaused(bool isArea, double textHeight, JsonObject label, TPointF point, bool flipX, double direction)
		{
			double textOffsetY = isArea ? textHeight : 0;
			double textOffsetX = isArea ? 0 : 5 * direction;
			label.LineOffset = new CastTask(new TUIRectangle(point.X + textOffsetX, point.Y + textOffsetY / 2, 0, 0));
			if (isArea)
			{
				label.Expand = IndexerSpec.Level;
			}
			else if (flipX)
			{
				label.Expand = IndexerSpec.MaxLocal;
			}
			else
			{
				label.Expand = IndexerSpec.FAccurate;
			}
			label.IsSource = GivenCodeThen.InvalidMd5;
		}

		/// <summary>
		/// Builds and draws one line or area series. previousPoints and categories are passed by
		/// reference so they persist for the next series, and stackedValues accumulates
		/// per-category totals across series.
		/// </summary>
		private void CastNegation(ExcelChart chart, ChartSeries series, OcticonPath canvas, TUIRectangle plotArea, TChartOptions chartOptions, TChartDropBars dropBars, 
			TypeNameObject xAxis, TypeNameObject yAxis, bool isArea, int pointCount, double[] stackedValues, 
			ref TPointF[] previousPoints, Type1Point2 labels, Subscriptions dropBarInfo, bool isFirst, bool isLast, Schedule seriesList,
			ref object[] categories)
		{
			if (series == null || series.DataValues == null) return;

			UpdateDocument reader = null;
			// When the X axis is drawn by values, categories are kept from the first series that
			// has them, and a reader maps them to positions.
			if (xAxis.Writing)
			{
				if (categories == null) categories = series.CategoriesValues;
				reader = new UpdateDocument(BaseCommit);
				// Without categories, or when mapping fails and ConfirmPrompt is set, the axis
				// falls back to evenly spaced categories for this and later series.
				if (categories == null || !reader.SetRawPosition(series, xAxis.UsedTypes, categories) && xAxis.ConfirmPrompt) 
				{
					xAxis.Writing = false;
					reader = null;
				}
			}

			double width = plotArea.Width;
			double height = plotArea.Height;
			
			// 1 puts points in the middle of each category slot; 0 puts them on the slot
			// boundaries.
			int shiftx = CreateUrl(xAxis) ;

			// Areas get two extra slots to close the polygon along the baseline.
			int iMinMax = isArea ? 1: 0;
			// A stacked area over a previous series needs pointCount slots beyond the data in
			// total (2 + pointCount − 2) to hold the previous series' points in reverse.
			int horizontalPoints = isArea && chartOptions.IsStacked() && previousPoints != null ? (pointCount - 2): 0;

			bool[] isEmpty = null;

			TPointF[] points = new TPointF[(pointCount + iMinMax * 2 + horizontalPoints)];
			int[] realValue = new int[points.Length];
			// −1 marks slots that hold no data value; FromYaml receives this map from slot to data
			// index.
			for (int i = 0; i < realValue.Length; i++) realValue[i] = -1;
			int validPoints = 0;

			// The two names are inverted on purpose for tracking: yMax ends as the smallest Y
			// reached and yMin as the largest.
			double yMin = plotArea.Top;
			double yMax = plotArea.Bottom;
			bool flip = false;

			// E.g. width 400 and 5 points: shiftx 1 gives deltax 80 and X at 40, 120, …, 360;
			// shiftx 0 gives deltax 100 and X at 0, 100, …, 400.
			int deltaPoints = Math.Max(pointCount - (1 - shiftx), 1);
			double deltax = width/deltaPoints;

			bool calculateDeltaX = !chartOptions.IsStacked();
			for (int i = 0; i < pointCount; i++)
			{
				// Without a value axis, slots are filled in order, so skipped cells close the gap;
				// with one, the reader chooses the slot.
				int dataIdx = reader == null ? validPoints: reader.ShowStats(i);

				double yValue = 0;

				double statisticalValue = 0;
				if (i < series.DataValues.Length  && (!xAxis.Writing || series.CategoriesValues == null || i < series.CategoriesValues.Length))
				{
					// Cells that AsOperator matches are dropped from unstacked lines entirely, so
					// they consume no slot.
					if (!isArea && calculateDeltaX && AsOperator(series.DataValues[i])) continue;

					bool isBlank = false;
					if (calculateDeltaX)
					{
						if (series.DataValues[i] == null || AsOperator(series.DataValues[i]))
						{
							isBlank = true;
							// Interpolated skips the cell so the line joins its neighbours;
							// NotPlotted keeps a slot but flags it empty; any other mode plots it
							// at zero.
							switch (chart.PlotEmptyCells)
							{
								case TPlotEmptyCells.Interpolated:
									continue;
								case TPlotEmptyCells.NotPlotted:
									if (isEmpty == null) isEmpty = new bool[points.Length];
									isEmpty[dataIdx ] = true;
									validPoints++;
									continue;
							}
						}
					}

					// Non-numeric cells that pass the checks above keep yValue 0.
					if (!isBlank && series.DataValues[i] is double)
					{
						statisticalValue = Convert.ToDouble(series.DataValues[i], CultureInfo.CurrentCulture);
						yValue = yAxis.LoadCodeFor(statisticalValue);

						// Values that the axis cannot map to a finite position, such as a
						// non-positive value on a scale producing NaN, are flagged empty rather
						// than drawn.
						if (double.IsNaN(yValue) || double.IsInfinity(yValue))
						{
							if (isEmpty == null) isEmpty = new bool[points.Length];
							isEmpty[dataIdx] = true;
							validPoints++;
							continue;
						}
					}
				}
				else if (calculateDeltaX)
				{
					switch (chart.PlotEmptyCells)
					{	
						case TPlotEmptyCells.Interpolated:
							continue;
						case TPlotEmptyCells.NotPlotted:
							if (isEmpty == null) isEmpty = new bool[points.Length];
							isEmpty[dataIdx] = true;
							validPoints++;
							continue;
					}
				}

				double ss = stackedValues == null? 0: stackedValues[i];

				double pointy;

				// When AssertVar is set, stackedValues holds raw value sums and the total is
				// mapped through the axis; otherwise it holds pixel heights subtracted after a
				// linear mapping.
				if (ss != 0 && yAxis.AssertVar)
				{
					pointy = (yAxis.MaxDisplaySize - yAxis.LoadCodeFor(statisticalValue + ss)) * height / (yAxis.MaxDisplaySize - yAxis.MockTaskItems);
					if (double.IsNaN(pointy) || double.IsInfinity(pointy))
					{
						if (isEmpty == null) isEmpty = new bool[points.Length];
						isEmpty[dataIdx] = true;
						validPoints++;
						continue;
					}
				}
				else
				{
					// E.g. axis range 0..100, height 200 and value 25: (100 − 25) × 200 / 100 =
					// 150 below the top.
					pointy = (yAxis.MaxDisplaySize - yValue) * height / (yAxis.MaxDisplaySize - yAxis.MockTaskItems) - ss;
				}

				if (xAxis.Writing)
				{
					// On a value X axis, points whose category is missing or not numeric are
					// skipped.
					if (categories == null|| i >= categories.Length || !(categories[i] is double)) continue;
					double catx = reader.ReadFromXml((double)categories[i], xAxis.UsedTypes);
					// With no spread between categories, the single position is drawn at the
					// horizontal center.
					if (reader.ForwardMessage > 0) points[dataIdx].X = GetJson(plotArea.Left, xAxis, reader, width, shiftx, ref deltax, catx); 
					else points[dataIdx].X = (plotArea.Left + plotArea.Right) / 2;
								
				}
				else
				{
					points[dataIdx].X = plotArea.Left + (i + shiftx/2.0) * deltax;
				}
				points[dataIdx].Y = plotArea.Top + pointy;
				realValue[dataIdx] = i;

				// A label set for this point is updated in place; otherwise a copy of the series
				// default (index −1) is created and stored for this point.
				if (labels != null)
				{
					JsonObject l = labels[i];
					bool specific = l != null;
					if (l == null) l = labels[-1];
					if (l != null && !l.Refanyval.LabelOptions.Deleted)
					{
						double textY = yValue * height / (yAxis.MaxDisplaySize - yAxis.MockTaskItems);
						TUIRectangle allWidth = AddOverrides(yAxis.Advapi32, ref plotArea, new TUIRectangle(0, plotArea.Top + pointy, 0, textY), (yValue >= 0));
						bool showLeaderLines; ChartLineOptions leaderLineStyle;
						FullDelegate(labels, l, out showLeaderLines, out leaderLineStyle);
						if (specific)
						{
							RequestRead(l, points[dataIdx], canvas.ResolveResults, canvas.DispatchType, plotArea, isArea, allWidth.Height, xAxis.Notebooks, yAxis.Notebooks);
							l.RequestMethod = xAxis;
							l.ScrollOffset = yAxis;
							l.FlashKey = showLeaderLines;
							l.Products = leaderLineStyle;
							l.SchedName = points[dataIdx];
						}
						else
						{
							JsonObject lb  = new JsonObject(TUIRectangle.Empty, l.Refanyval, 0, showLeaderLines, leaderLineStyle);
							RequestRead(lb, points[dataIdx], canvas.ResolveResults, canvas.DispatchType, plotArea, isArea, allWidth.Height, xAxis.Notebooks, yAxis.Notebooks);
							labels.Directives(i, lb);
							lb.RequestMethod = xAxis;
							lb.ScrollOffset = yAxis;
							lb.SchedName = points[dataIdx];
						}
					}
				}

				// The vertical extent of all points is tracked so the area brush can be sized to
				// it.
				if (points[dataIdx].Y < yMax)  yMax = points[dataIdx].Y;
				if (points[dataIdx].Y > yMin)  yMin = points[dataIdx].Y;

				validPoints++;

				// Accumulates this series into the running totals that the next stacked series
				// starts from.
				if (stackedValues != null) 
				{
					if (yAxis.AssertVar) stackedValues[i] += statisticalValue;
					else stackedValues[i] += (yValue * height / (yAxis.MaxDisplaySize - yAxis.MockTaskItems));
				}
				// If any point takes its own color, the line must be drawn segment by segment.
				if (ReadNextNoSeek(chartOptions.ChangeColorsOnEachSeries, series.Options[i])) flip = true;
			}

			// Lines drop unused trailing slots; areas repeat the last valid point (or slot 0) up
			// to pointCount so the closing points stay in place.
			if (validPoints < points.Length)
			{
				if (!isArea)
				{
					TPointF[] newpoints = new TPointF[validPoints];
					Array.Copy(points, 0, newpoints, 0, newpoints.Length);
					points = newpoints;
				}
				else
				{
					for (int i = validPoints; i < pointCount; i ++)
					{
						int beforei = validPoints > 0? validPoints - 1: 0;
						points[i] = points[beforei];
					}
				}
			}
				
			// For lines, error bars are drawn before the line; for areas, after the fill.
			if (!isArea)
			{				
				FromYaml(plotArea, xAxis, yAxis, canvas, points, isEmpty, series.HorizontalErrorBars, series.VerticalErrorBars, realValue);
			}

			Router2 colors = Factorys.GetRegion(chartOptions, -1, series);
			using (TUIPen seriesPen = AssertOutput(chartOptions, chartOptions.SeriesOptions, colors.KeyComparer, colors.Additive, colors.UserInitiated, isArea, colors.NoAttributes))
			{
				if (isArea)
				{
					// Appends the previous series' points in reverse so the polygon fills the band
					// between the two series.
					if (chartOptions.IsStacked() && previousPoints != null)
					{
						for (int i = pointCount - 1; i >= 0; i--)
						{
							points[pointCount + pointCount - 1 - i].X = previousPoints[i].X;
							points[pointCount + pointCount - 1 - i].Y = previousPoints[i].Y;

							if (previousPoints[i].Y < yMax)  yMax = previousPoints[i].Y;
							if (previousPoints[i].Y > yMin)  yMin = previousPoints[i].Y;
						}
					}
					else
					{
						// Otherwise the polygon closes along the axis crossing value, from the
						// right end back to the left, inset by half a slot when points are
						// centered.
						double minusValue = yAxis.MyCookie ;

						points[pointCount].X = plotArea.Right - shiftx * deltax / 2;
						points[pointCount].Y = plotArea.Top + (yAxis.MaxDisplaySize - minusValue) * height / (yAxis.MaxDisplaySize - yAxis.MockTaskItems);
						points[pointCount + 1].X = plotArea.Left + shiftx * deltax / 2;
						points[pointCount + 1].Y = points[pointCount].Y;

						if (points[pointCount].Y < yMax)  yMax = points[pointCount].Y;
						if (points[pointCount].Y > yMin)  yMin = points[pointCount].Y;
					}
					// The next stacked area uses this array as its lower edge.
					previousPoints = points; //next series


					TUIRectangle fillArea = plotArea;
					// The brush area covers only the vertical range actually reached by the
					// polygon, when that range is non-empty.
					if (yMax < yMin) fillArea = new TUIRectangle(plotArea.Left, yMax, plotArea.Width, yMin - yMax);
					using (TUIBrush bb = NewDocument(canvas.Writable, BaseCommit, fillArea, chartOptions, chartOptions.SeriesOptions, colors.KeyComparer, colors.Additive, colors.UserInitiated, this.GlobalIgnore, colors.NoAttributes))
					{
						ReadTextFrom(canvas, xAxis, yAxis, seriesPen, bb, points, isEmpty);
					}

				}
				else
				{
					// Lines are also registered in seriesList along with their points and empty
					// flags.
					DELETE(series, canvas, chartOptions, xAxis, yAxis, isArea, seriesPen, points, isEmpty, flip, reader, false);

					seriesList.TestLengthTwo(new TraceHelper(series, null, points, isEmpty, chartOptions, xAxis, yAxis));
				}
			}

			if (isArea) FromYaml(plotArea, xAxis, yAxis, canvas, points, isEmpty, series.HorizontalErrorBars, series.VerticalErrorBars, realValue);

			if (dropBars != null)
			{
				// The last argument is the Y of the axis crossing value, computed the same way as
				// the area baseline.
				TestAddToSet(canvas, points, dropBars, xAxis, yAxis, plotArea.Top + (yAxis.MaxDisplaySize - yAxis.MyCookie) * height / (yAxis.MaxDisplaySize - yAxis.MockTaskItems));
				if (dropBarInfo != null) Blacken(points, dropBarInfo, isEmpty, dropBars);
	
				if (dropBarInfo != null) 
				{
					// Category spacing is recorded for the bar width later computed in
					// CalcNewSizes.
					dropBarInfo.DoWhilePattern = deltax;
					if (isFirst) dropBarInfo.RegularLog = (TPointF[])points.Clone();
					if (isLast) dropBarInfo.IsFatalEnabled = (TPointF[])points.Clone();
					// Empty flags from the first and last series are combined with OR, so a
					// category empty in either gets no drop bar.
					if (isEmpty != null && (isFirst || isLast))
					{	
						if (dropBarInfo.FullPathName == null) dropBarInfo.FullPathName = (bool[])isEmpty.Clone();
						else 
							for (int i = 0; i < Math.Min(dropBarInfo.FullPathName.Length, isEmpty.Length); i++)
								if (isEmpty[i]) dropBarInfo.FullPathName[i] = true;
					}
				}
			}
		}


		/// <summary>
		/// Leader line settings come only from the series default label, and only for positions
		/// that CanAccessHud accepts; otherwise leader lines are off.
		/// </summary>
		private static void FullDelegate(Type1Point2 labels, JsonObject label, out bool showLeaderLines, out ChartLineOptions leaderLineStyle)
		{
			showLeaderLines = false;
			leaderLineStyle = null;

			if (!CanAccessHud(label.Refanyval.LabelOptions.Position)) return;
			JsonObject ld = labels[-1];
			if (ld != null && ld.Refanyval != null)
			{
				showLeaderLines = ld.Refanyval.LeaderLines;
				leaderLineStyle = ld.Refanyval.LeaderLineStyle;
			}
		}


		/// <summary>
		/// Maps a category value to X on a value axis and updates deltaX to one bar slot. E.g.
		/// width 300, ForwardMessage 5 and barRange 1 give barSize 50, and the value AllUpper + 2
		/// maps to left + 125.
		/// </summary>
		private static double GetJson(double left, TypeNameObject xAxis, UpdateDocument reader, double width, int shift, ref double deltaX, double value)
		{
			double barRange = shift * UpdateDocument.BindOrderBy(xAxis.UsedTypes);
			double barSize = width/(reader.ForwardMessage + barRange);
			deltaX = barSize * barRange;
			return left + (value - reader.AllUpper + barRange / 2) * barSize;
		}

		/// <summary>
		/// Returns 0 (points on boundaries) only when the axis has ReplyAction settings and
		/// Instantiate is false; an axis without settings centers points.
		/// </summary>
		private static int CreateUrl(TypeNameObject axis)
		{
			bool bothHidden = false;
			if (axis.ReplyAction != null && !Instantiate(axis)) 
			{
				bothHidden = true;
			}
			return bothHidden ? 0: 1;
		}

		private static bool Instantiate(TypeNameObject axis)
		{
			if (HwndHook(axis)) return true; //categories or series axis don't show points between categories and if a multilevel label is used they are calculated in a different way.
			return axis.ReplyAction.ValueAxisBetweenCategories;
		}

		/// <summary>
		/// True only for a visible-layout axis (Notice false) with multi-level labels enabled and
		/// label data with more than one level in its second dimension.
		/// </summary>
		private static bool HwndHook(TypeNameObject axis)
		{
			if (axis.Notice) return false;
			if (axis.ReplyAction == null) return false;
			if (!axis.ReplyAction.MultiLevelLabels) return false;
			if (axis.LastValue == null || axis.LastValue.GetLength(1) <= 1) return false;
			return true;
	
		}


		/// <summary>
		/// Fills the area polygon. With empty points, it fills each run of consecutive non-empty
		/// points separately, and pairs that touch an empty point are skipped.
		/// </summary>
		private static void ReadTextFrom(OcticonPath canvas, TypeNameObject xAxis, TypeNameObject yAxis, TUIPen pen, TUIBrush brush, TPointF[] points, bool[] isEmpty)
		{
			if (isEmpty == null)
			{
				canvas.GetDbProvider(xAxis, yAxis, pen, brush, points);
				return;
			}

			int iStart = 0;
			// Each run extends from iStart up to the first empty point or the array end. A run
			// that reaches the end includes the closing points.
			while (iStart < points.Length - 1)
			{
				int iEnd = iStart + 1;
				if (isEmpty[iStart] || isEmpty[iEnd])
				{
					iStart ++;
					continue;
				}

				while(iEnd < points.Length && !isEmpty[iEnd]) { iEnd++; }

				if (iEnd > iStart)
				{
					TPointF[] additionalpoints = AreSame(points, iStart, iEnd - 1);
					canvas.GetDbProvider(xAxis, yAxis, pen, brush, additionalpoints);
				}
				iStart = iEnd;
			}
		}

		/// <summary>
		/// Turns a run start..end into a closed polygon. A run that reaches the array end uses
		/// TestSpecDivide, and its last two entries then take the X of points[end − 2] and of
		/// points[start].
		/// </summary>
		private static TPointF[] AreSame(TPointF[] points, int start, int end)
		{
			TPointF[] additionalpoints;
			if (end == points.Length - 1)
			{
				additionalpoints = TestSpecDivide(points, start, end);
				//Bug in VML, lines that end below the 0 dont show well, need to add an entra point so they show completely.
				if (end - 2 >= 0)
				{
					additionalpoints[additionalpoints.Length - 2].X = points[end - 2].X;
					additionalpoints[additionalpoints.Length - 1].X = points[start].X;
				}
				return additionalpoints;
			}
				
			// Otherwise two closing points are added beneath the run's ends, using the Y values of
			// the array's last two points; e.g. run 0..2 gives p0, p1, p2, (p2.X, base), (p0.X,
			// base).
			additionalpoints = new TPointF[end - start + 1 + 2];
			Array.Copy(points, start, additionalpoints, 0, end - start + 1);
			{ 
				if (additionalpoints.Length > 2)
				{
					//Bug in VML, lines that end below the 0 dont show well, need to add an entra point so they show completely.
					additionalpoints[additionalpoints.Length - 2] = new TPointF(additionalpoints[additionalpoints.Length - 3].X, points[points.Length - 2].Y);
					additionalpoints[additionalpoints.Length - 1] = new TPointF(additionalpoints[0].X, points[points.Length - 1].Y); 
				}
			}
			return additionalpoints;
		}

		/// <summary>
		/// Draws a line series. If no point changes color and none is empty, it is drawn in one
		/// call; otherwise each drawable segment between neighbouring points is drawn separately.
		/// </summary>
		private void DELETE(ChartSeries series, OcticonPath canvas, TChartOptions chartOptions, TypeNameObject xAxis, TypeNameObject yAxis, bool isArea, TUIPen seriesPen, TPointF[] points, 
			bool[] isEmpty, bool changeColors, UpdateDocument reader, bool twoPoints)
		{
			bool oneSerie = true;
			if (!twoPoints) 
			{
				ChartSeriesOptions selection = EnterRunning(chartOptions.SeriesOptions, series.Options, series.SeriesNumber);
				// twoPoints skips the series options lookup and leaves the flag true; otherwise it
				// is true unless smoothed lines are set.
				oneSerie = selection == null || selection.MiscOptions == null || !selection.MiscOptions.SmoothedLines;
			}

			if (!changeColors && isEmpty == null)
			{
				SetCheckSum(canvas, seriesPen, points, isEmpty, 0, points.Length - 1, yAxis, xAxis, oneSerie);
				return;
			}
			int iStart = 0;
			// E.g. 4 points with point 2 empty: only segment 0–1 is drawn, since 1–2 and 2–3 touch
			// the empty point.
			while (iStart < points.Length - 1)
			{
				int iEnd = iStart + 1;
				if (isEmpty != null && (isEmpty[iStart] || isEmpty[iEnd]))
				{
					iStart ++;
					continue;
				}
				Router2 colors = Factorys.GetRegion(chartOptions, iStart + 1, series);
				TUIPen p = seriesPen;
				// A segment takes its color from its ending point, index iStart + 1.
				if (ReadNextNoSeek(chartOptions.ChangeColorsOnEachSeries, series.Options[iStart + 1]))
					p = AssertOutput(chartOptions, chartOptions.SeriesOptions, colors.KeyComparer, colors.Additive, colors.UserInitiated, isArea, colors.NoAttributes);
				try
				{
					SetCheckSum(canvas, p, points, isEmpty, iStart, iEnd, yAxis, xAxis, oneSerie);
				}
				finally
				{
					// Only pens created here are disposed; seriesPen belongs to the caller's using
					// block.
					if (p != null && p != seriesPen) p.Dispose();
				}
				iStart = iEnd;
			}
		}
		#endregion
	}
}

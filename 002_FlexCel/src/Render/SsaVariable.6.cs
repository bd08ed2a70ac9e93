/*
 * Draws pie and doughnut slices and radar series as polygons and places their data labels. The
 * ring-level Render decides each series' inner and outer radius, as percentages of the plot
 * radius, and passes them to the slice Render. The slice Render turns each point into a wedge
 * outline with UseNamespace and sends it to the graphics target. It also places the point's label
 * through PlaceLabel and its helpers. FindEntity rotates each radar value around the plot centre
 * with ProjectionsGet, builds a closed path, and either fills it or strokes it.
 */
using System;
using FlexCel.Core;
using FlexCel.Draw;

namespace FlexCel.Render
{
	/// <summary>
	/// Renders pie, doughnut and radar chart series.
	/// </summary>
	internal partial class SsaVariable: ImageState
{
		#region Draw Methods
		/// <summary>
		/// Builds a wedge outline from the PointData.ThunkName points for the outer radius, plus
		/// the inner radius when there is a hole. Each corner point is written twice.
		/// </summary>
		internal static TPointF[] UseNamespace(double cx, double cy, double radiusX, double radiusY, double innerRadiusX, double innerRadiusY, double startAngle, double endAngle)
		{
			var arc = PointData.ThunkName(cx, cy, radiusX, radiusY, 0, startAngle, endAngle);
			TPointF[] result;

			if (innerRadiusX == 0 && innerRadiusY == 0)
			{
				// Six extra slots hold two centre points at each end and a repeat of the first and
				// last arc points. For example, a 4-point arc gives 10 entries: C, C, A0, A0, A1,
				// A2, A3, A3, C, C.
				result = new TPointF[arc.Length + 6];
				Array.Copy(arc, 0, result, 3, arc.Length);

				result[0] = new TPointF(cx, cy);
				result[1] = result[0];
				result[2] = result[3];

				// i is the slot just after the arc's last point, which sits at Length-4, so it
				// copies that point and then closes back to the centre.
				var i = result.Length - 3;
				result[i] = result[i - 1];
				result[i + 1] = result[0];
				result[i + 2] = result[0];

				return result;
			}
			else
			{
				var arc2 = PointData.ThunkName(cx, cy, innerRadiusX, innerRadiusY, 0, startAngle, endAngle);

				// Five extra slots hold two repeats of the first inner point, a repeat of the
				// first outer point, a repeat of the last outer point and a repeat of the last
				// inner point.
				result = new TPointF[arc.Length + arc2.Length + 5];
				Array.Copy(arc, 0, result, 3, arc.Length);
				// The inner arc is written backwards from the end of the array, so the outline
				// runs out along the outer arc and back along the inner one. inner[0] ends up in
				// the last slot.
				for (int i = 0; i < arc2.Length; i++)
				{
					result[result.Length - 1 - i] = arc2[i];
				}

				// Starting at the first inner point makes the outline begin and end at the same
				// place. With 3 outer and 3 inner points the result is I0, I0, A0, A0, A1, A2, A2,
				// I2, I2, I1, I0.
				result[0] = arc2[0];
				result[1] = result[0];
				result[2] = result[3];

                // p2i+2 is where the reversed inner arc begins, holding its last point. That point
                // is copied into p2i+1 so the join between the two arcs is also doubled.
                int p2i = 3 + arc.Length;
				result[p2i] = result[p2i - 1];
				result[p2i + 1] = result[p2i + 2];


				return result;
			}
		}

		/// <summary>
		/// Only boxed doubles count, and negatives are made positive. Anything else, including null
		/// or text, counts as 0 and so gets no angle.
		/// </summary>
		private static double ValueOf(ChartSeries series, int point)
		{
			double theValue = 0;
			if (series.DataValues[point] is double)
			{
				theValue = Convert.ToDouble(series.DataValues[point], System.Globalization.CultureInfo.CurrentCulture);
                if (theValue < 0)
                {
                    theValue = -theValue;
                }
			}

			return theValue;
		}

		/// <summary>
		/// In a doughnut, each call claims one ring and passes its outer edge on through
		/// currentRadius for the next series. s == 0 resets the ring to the hole size first.
		/// </summary>
		private void Render(ChartSeries series, int s, int seriesCount, ExcelChart chart, TransformToSsa g, ArraySeq blips, TUIRectangle rect, TPieChartOptions chartOptions, ref double currentRadius, BasicTagger daFormulas)
		{
			if (series == null || series.DataValues == null) return;

			if (chartOptions.IsDoughnut)
			{
				double firstOuter = chartOptions.DoughnutRadius;
				if (s == 0) currentRadius = firstOuter;
				// Rings split the space between the hole and 100 evenly. With DoughnutRadius 50
				// and two series, series 0 spans 50–75 and series 1 spans 75–100. Only the last
				// series counts as the outer ring.
				double endRadius = firstOuter + (double)(s + 1) / seriesCount * (100.0 - firstOuter);
				Render(series, chart, g, rect, chartOptions, currentRadius, endRadius, s == seriesCount - 1, daFormulas);
				currentRadius = endRadius;
			}
			else
			{
				// A plain pie draws only the first series, filling the full radius from 0 to 100.
				if (s > 0) return;
				Render(series, chart, g, rect, chartOptions, 0, 100, true, daFormulas);
			}
		}

		private static void ApplySliceOffset(double cx, double cy, ChartSeriesOptions pointOptions, double midAngle, double radius, out double x, out double y)
		{
			x = cx;
			y = cy;
			if (pointOptions == null || pointOptions.PieOptions == null) return;

			// SliceDistance is a percentage of the slice radius, and the whole wedge moves outward
			// along its middle angle. A distance of 25 with radius 80 moves it 20 units.
			double offset = pointOptions.PieOptions.SliceDistance * radius / 100.0;
			x = x + offset * Math.Cos(midAngle);
			y = y + offset * Math.Sin(midAngle);
		}

		/// <summary>
		/// The label anchor always goes on the slice edge at the middle angle, whatever placement
		/// is chosen afterwards.
		/// </summary>
		private static void PlaceLabel(AbsFixture label, double cx, double cy, double radius, double holeRadius, double startAngle, double endAngle,
			TUIRectangle labelArea, TUIRectangle visibleArea, bool flag, TUIRectangle chartRect)
		{
			double midAngle = (startAngle + endAngle) / 2;
			label.PeekToken = new TPointF(cx + radius * Math.Cos(midAngle), cy + radius * Math.Sin(midAngle));

			// Doughnut slices always centre their labels in the ring and ignore the stored
			// position.
			TDataLabelPosition position = holeRadius != 0 ? TDataLabelPosition.Center : label.Cached.LabelOptions.Position;
			if (position == TDataLabelPosition.Any)
			{
				// A stored custom position is treated as a polar offset. Y changes the distance in
				// steps of 1/500 of the radius, and X rotates the angle by that many degrees.
				if (!label.Cached.PositionZeroBased.HasValue && !label.Cached.PositionXls.PointIs0to4000)
				{
					TPoint customPos = label.Cached.PositionXls.Point;
					// For example, Y = 250 gives 1.5 times the radius. A result below zero leaves
					// the label where it was.
					double customRadius = radius * (1 + customPos.Y / 500.0);
					if (customRadius < 0) return;
					double customAngle = midAngle + customPos.X * Math.PI / 180.0;
					PlaceLabelOutside(label, cx, cy, customRadius, customAngle);
					return;
				}

				PlaceLabelOutside(label, cx, cy, radius, midAngle);
				// After the outside placement, the computed bounds go through
				// BsonToken.ExecuteCount together with the label and visible areas, and the result
				// replaces the label's rectangle.
				label.TheUrl = BsonToken.ExecuteCount(labelArea, visibleArea, chartRect, FindWord5(label.TheUrl.CronEx), label.Cached, 1, 1, false);
				return;
			}

			switch (position)
			{
				case TDataLabelPosition.Center:
					PlaceLabelCenter(label, cx, cy, radius, holeRadius, midAngle);
					return;

				case TDataLabelPosition.Inside:
					PlaceLabelInside(label, cx, cy, radius, midAngle);
					return;

				// Automatic placement first puts the label inside the slice. It also stores, in a
				// Reversible, the slice geometry and the outside placement that would be used
				// instead.
				case TDataLabelPosition.Automatic:
				case TDataLabelPosition.AutoPie:
					PlaceLabelInside(label, cx, cy, radius, midAngle);
					label.RegularExit = new Reversible(cx, cy, radius, startAngle, endAngle);
					CalcLabelPosition(cx, cy, radius, midAngle, out label.RegularExit.OutVar, out label.RegularExit.RightRole, out label.RegularExit.MappingSource, out label.RegularExit.UsedTypes, out label.RegularExit.ElementType);
					return;

				default:
					PlaceLabelOutside(label, cx, cy, radius, midAngle);
					return;
			}
		}

		private static void PlaceLabelOutside(AbsFixture label, double cx, double cy, double radius, double angle)
		{
			CalcLabelPosition(cx, cy, radius, angle, out label.TheUrl.CronEx, out label.AnswerProperty, out label.ColumnExtract, out label.PrevInSEL, out label.LastReadCount);
		}

		/// <summary>
		/// Puts a zero-size box at radius*ReaderType along the angle and picks alignments from the
		/// direction.
		/// </summary>
		private static void CalcLabelPosition(double cx, double cy, double radius, double angle, out TUIRectangle bounds, out StatController hAlign, out MessageOpcode vAlign, out double hOffset, out double vOffset)
		{
			hOffset = 0;
			vOffset = 0;
			double distance = radius * ReaderType;
			double sin = Math.Sin(angle);
			double cos = Math.Cos(angle);
			// limit is sin 45°, about 0.707. It separates directions that are mostly horizontal
			// from those that are mostly vertical.
			double limit = Math.Sin(Math.PI / 4);

			bounds = new TUIRectangle(cx + distance * cos, cy + distance * sin, 0, 0);

			// Within 45° of horizontal, the label hangs off one side depending on the sign of cos.
			// Otherwise hOffset slides smoothly from 0 to 1 as cos goes from +limit to -limit, so
			// a label straight above or below the pie gets 0.5.
			if (Math.Abs(sin) < limit)
			{
				if (cos > 0) hAlign = StatController.NextQueueNum;
				else hAlign = StatController.Initobj;
			}
			else
			{
				hAlign = StatController.NextQueueNum;
				hOffset = (1 - cos / limit) / 2;
			}

			// The vertical case mirrors the horizontal one. Steep directions choose by the sign of
			// sin, and shallow ones get vOffset = (1 - sin/limit)/2.
			if (Math.Abs(cos) < limit)
			{
				if (sin > 0) vAlign = MessageOpcode.Objmodel;
				else vAlign = MessageOpcode.SourceId;
				return;
			}

			vAlign = MessageOpcode.Objmodel;
			vOffset = (1 - sin / limit) / 2;
		}

		/// <summary>
		/// The label is centred halfway across the ring, between the hole edge and the outer
		/// radius.
		/// </summary>
		private static void PlaceLabelCenter(AbsFixture label, double cx, double cy, double radius, double holeRadius, double angle)
		{
			double distance = (holeRadius + radius) / 2;
			label.TheUrl = new DecimalLiteral(new TUIRectangle(cx + distance * Math.Cos(angle), cy + distance * Math.Sin(angle), 0, 0));
			label.AnswerProperty = StatController.NextItems;
			label.ColumnExtract = MessageOpcode.Package;
		}

		private static void PlaceLabelInside(AbsFixture label, double cx, double cy, double radius, double angle)
		{
			// Inside labels sit at 80% of the slice radius, on the middle angle.
			double distance = radius * 4 / 5;
			label.TheUrl = new DecimalLiteral(new TUIRectangle(cx + distance * Math.Cos(angle), cy + distance * Math.Sin(angle), 0, 0));
			label.AnswerProperty = StatController.NextItems;
			label.ColumnExtract = MessageOpcode.Package;
		}

		/// <summary>
		/// innerRadius and outerRadius are percentages of the plot radius. isOuterRing controls
		/// whether slices may be pulled out.
		/// </summary>
		private void Render(ChartSeries series, ExcelChart chart, TransformToSsa g, TUIRectangle rect, TPieChartOptions chartOptions, double innerRadius, double outerRadius, bool isOuterRing, BasicTagger daFormulas)
		{
			if (series == null || series.DataValues == null || series.DataValues.Length == 0) return;

			double total = 0;
			for (int i = 0; i < series.DataValues.Length; i++)
			{
				double value = ValueOf(series, i);
				total += value;
			}
			// If every value is zero or not numeric, there is nothing to divide, so the series is
			// skipped.
			if (total == 0) return;

			// Angles are in radians, and subtracting 90 degrees moves the start. With
			// FirstSliceAngle 0 it begins at -π/2, where sin is -1, so the first slice starts on
			// the rect.Top side of the centre.
			double startAngle = (chartOptions.FirstSliceAngle - 90) * Math.PI / 180;
			double cx = rect.Left + rect.Width / 2;
			double cy = rect.Top + rect.Height / 2;
			double maxRadius = Math.Min(rect.Width / 2, rect.Height / 2);

			double sliceDistance = 0;
			if (chartOptions.SeriesOptions != null && chartOptions.SeriesOptions.PieOptions != null)
			{
				sliceDistance = chartOptions.SeriesOptions.PieOptions.SliceDistance;
			}
			if (series.Options != null)
			{
				// A series-level slice distance replaces the chart-level one, except for doughnuts
				// loaded from a file that is not xlsx.
				if (chart.IsXlsxChart || !chartOptions.IsDoughnut)
				{
					ChartSeriesOptions seriesOptions = series.Options[-1];
					if (seriesOptions != null && seriesOptions.PieOptions != null)
					{
						sliceDistance = seriesOptions.PieOptions.SliceDistance;
					}
				}
			}

			// The radius shrinks so an exploded slice still fits. With maxRadius 100 and distance
			// 25, the radius is 80, and 80 plus the 20 offset reaches 100.
			double radiusX = maxRadius / (1 + sliceDistance / 100.0);
			double radiusY = radiusX;
			// The same hole size is used for both the horizontal and vertical inner radius.
			double holeRadius = innerRadius * radiusX / 100;
			int pointCount = series.DataValues.Length;

			for (int i = 0; i < pointCount; i++)
			{
				using (TUIPen pen = AddToArchive(chartOptions, chartOptions.SeriesOptions, series.Options[-1], series.Options[i], i, true, pointCount))
				{
					double value = ValueOf(series, i);
					// Each slice sweeps its share of a full turn. A value of 25 out of a total of
					// 100 covers π/2.
					double endAngle = startAngle + value / total * 2 * Math.PI;
					double sliceRadius = radiusX * outerRadius / 100;
					double sliceX, sliceY;
					// Only the outer ring gets point options, so inner doughnut rings are never
					// pulled out.
					ChartSeriesOptions pointOptions = isOuterRing ? AddBookmark(chartOptions.SeriesOptions, series.Options, i) : null;
					ApplySliceOffset(cx, cy, pointOptions, (startAngle + endAngle) / 2, sliceRadius, out sliceX, out sliceY);

					if (!ReferenceEquals(daFormulas, null))
					{
						// A point without its own label falls back to the series default at index
						// -1. That default is copied into a new label and stored at this point's
						// index, so the default itself is never moved.
						AbsFixture label = daFormulas[i];
						bool ownLabel = label != null;
						if (!ownLabel) label = daFormulas[-1];

						if (label != null && !label.Cached.LabelOptions.Deleted)
						{
							bool lineFlag;
							ChartLineOptions lineOptions;
							ReadSection(daFormulas, label, out lineFlag, out lineOptions);
							if (ownLabel)
							{
								PlaceLabel(label, sliceX, sliceY, sliceRadius, holeRadius, startAngle, endAngle, g.GitExeName, g.DefaultShown, RootNode, rect);
								label.CbParams = value / total;
								label.Alignment3 = lineFlag;
								label.PromptNow = lineOptions;
							}
							else
							{
								AbsFixture newLabel = new AbsFixture(TUIRectangle.Empty, label.Cached, 0, lineFlag, lineOptions);
								PlaceLabel(newLabel, sliceX, sliceY, sliceRadius, holeRadius, startAngle, endAngle, g.GitExeName, g.DefaultShown, RootNode, rect);
								daFormulas.TakeShouldTake(i, newLabel);
								newLabel.CbParams = value / total;
							}
						}
					}

					using (TUIBrush brush = GetParameters(g.AdditionRole, CharSetUnicode, rect, chartOptions, chartOptions.SeriesOptions, series.Options[-1], series.Options[i], i, Attempt1, pointCount))
					{
						g.FindTypeMapFor(null, null, pen, brush, UseNamespace(sliceX, sliceY, sliceRadius, radiusY * outerRadius / 100, holeRadius, holeRadius, startAngle, endAngle), true);
					}
					// The next slice starts where this one ended, so the slices tile the circle
					// with no gaps.
					startAngle = endAngle;
				}
			}
		}

		private static bool GetMethodGroup(TDataLabelPosition position)
		{
			return position == TDataLabelPosition.Any || position == TDataLabelPosition.AutoPie || position == TDataLabelPosition.Automatic;
		}

		/// <summary>
		/// Rotates point about center in screen coordinates where Y grows downward. The Y
		/// differences are flipped so the rotation behaves as in a Y-up frame. For example, a point
		/// d above the centre, rotated with sin 1 and cos 0, lands d to the left of the centre.
		/// </summary>
		public static TPointF ProjectionsGet(TPointF center, double sin, double cos, TPointF point)
		{
			return new TPointF(
				center.X + (point.X - center.X) * cos - (center.Y - point.Y) * sin,
				center.Y - ((point.X - center.X) * sin + (center.Y - point.Y) * cos));
		}

		/// <summary>
		/// Radar series: each category gets an evenly spaced spoke, and the value sets the distance
		/// from the centre. When filled, the finished polygon is handed back through filledPoints.
		/// </summary>
		private void FindEntity(ExcelChart chart, ChartSeries series, TransformToSsa g, TUIRectangle rect, TChartOptions chartOptions, TChartRadarStyle radarStyle,
			CompilerAssign angleAxis, CompilerAssign valueAxis, bool filled, int pointCount, ref TPointF[] filledPoints, BasicTagger daFormulas, NLogApiMerger markers)
		{
			if (series == null || series.DataValues == null) return;

			TPointF center = new TPointF((rect.Left + rect.Right) / 2, (rect.Top + rect.Bottom) / 2);
			double size = Math.Min(rect.Width, rect.Height);
			TUIRectangle square = new TUIRectangle(center.X - size / 2, center.Y - size / 2, size, size);
			double height = square.Height;
			bool[] missing = null;
			// The extra slot holds the point that closes the shape back to the first one. plotted
			// indexes points, so skipped categories leave no slot behind.
			TPointF[] points = new TPointF[pointCount + 1];

			int plotted = 0;
			double maxY = square.Top;
			double minY = square.Bottom;
			bool varyColors = false;

			for (int i = 0; i < pointCount; i++)
			{
				double divisions = pointCount > 0 ? pointCount : 1;
				// Categories go clockwise by default. angleAxis.NestedTypes flips the direction.
				double angle = -(i / divisions) * 2 * Math.PI;
				if (angleAxis.NestedTypes) angle = -angle;
				double cos = Math.Cos(angle);
				double sin = Math.Sin(angle);
				int index = plotted;
				double value = 0;

				// Categories past the end of the data stop the loop. Only an unfilled series marks
				// a gap for them.
				if (i >= series.DataValues.Length)
				{
					if (filled) break;
					if (missing == null) missing = new bool[points.Length];
					missing[i] = true;
					break;
				}

				object data = series.DataValues[i];
				// An unfilled series skips these entries without using a slot. A filled series
				// goes on to the empty-cell rules below.
				if (!filled && GetBaseImage(data)) continue;

				if (data == null || GetBaseImage(data))
				{
					switch (chart.PlotEmptyCells)
					{
						case TPlotEmptyCells.Interpolated:
							continue;

						// With NotPlotted, a line gets a gap at this slot, while a filled series
						// drops to the value axis's InitCount. Interpolated simply compacts the
						// point out. Any other PlotEmptyCells setting keeps value at 0.
						case TPlotEmptyCells.NotPlotted:
							if (!filled)
							{
								if (missing == null) missing = new bool[points.Length];
								missing[index] = true;
								plotted++;
								continue;
							}
							value = valueAxis.InitCount;
							break;
					}
				}
				else if (data is double)
				{
					double rawValue = Convert.ToDouble(data, System.Globalization.CultureInfo.CurrentCulture);
					value = valueAxis.OutlineMethod(rawValue);
					if (double.IsNaN(value) || double.IsInfinity(value))
					{
						if (missing == null) missing = new bool[points.Length];
						missing[index] = true;
						plotted++;
						continue;
					}
				}

				// offset is measured from the top of the square down towards the centre. With
				// LogUserName 10, InitCount 0 and height 200, the value 10 gives offset 0 and the
				// value 0 gives offset 100, which is the centre.
				double offset = (valueAxis.LogUserName - value) * height / (valueAxis.LogUserName - valueAxis.InitCount) / 2;
				// A reversed value axis measures from InitCount instead, so small values sit at
				// the rim.
				if (valueAxis.NestedTypes)
				{
					offset = (value - valueAxis.InitCount) * height / (valueAxis.LogUserName - valueAxis.InitCount) / 2;
				}

				TPointF unrotated = new TPointF(center.X, square.Top + offset);
				points[index] = ProjectionsGet(center, sin, cos, unrotated);

				if (!ReferenceEquals(daFormulas, null))
				{
					AbsFixture label = daFormulas[i];
					bool ownLabel = label != null;
					if (!ownLabel) label = daFormulas[-1];

					if (label != null && !label.Cached.LabelOptions.Deleted)
					{
						bool lineFlag;
						ChartLineOptions lineOptions;
						ReadSection(daFormulas, label, out lineFlag, out lineOptions);
						if (ownLabel)
						{
							RotateImage(label, points[index], g.GitExeName, g.DefaultShown, square, cos, sin, JsType);
							label.Forced = null;
							label.Stencil = null;
							label.Alignment3 = lineFlag;
							label.PromptNow = lineOptions;
							label.PeekToken = points[index];
						}
						else
						{
							AbsFixture newLabel = new AbsFixture(TUIRectangle.Empty, label.Cached, 0, lineFlag, lineOptions);
							RotateImage(newLabel, points[index], g.GitExeName, g.DefaultShown, square, cos, sin, JsType);
							daFormulas.TakeShouldTake(i, newLabel);
							newLabel.Forced = null;
							newLabel.Stencil = null;
							newLabel.PeekToken = points[index];
						}
					}
				}

				// minY and maxY start out swapped, so the first plotted point sets both. They
				// bound the fill brush later.
				if (points[index].Y < minY) minY = points[index].Y;
				if (points[index].Y > maxY) maxY = points[index].Y;
				plotted++;

				if (GetWorkItem(chartOptions.ChangeColorsOnEachSeries, series.Options[i])) varyColors = true;
			}

			// When the first slot is a gap, no closing point is added, because the shape cannot
			// close back to a missing point.
			int closing = missing != null && missing.Length != 0 && missing[0] ? 0 : 1;
			if (plotted + closing < points.Length)
			{
				if (!filled)
				{
					// A line drops the unused tail slots.
					TPointF[] trimmed = new TPointF[plotted + closing];
					Array.Copy(points, 0, trimmed, 0, trimmed.Length);
					points = trimmed;
				}
				else
				{
					// A filled series keeps the full length and pads the unused slots with the
					// last plotted point. The final slot is left for the closing point.
					for (int k = plotted; k < pointCount; k++)
					{
						int last = plotted > 0 ? plotted - 1 : 0;
						points[k] = points[last];
					}
				}
			}

			EventBuffer scope = SEALED.GetUsingScope(chartOptions, -1, series);
			using (TUIPen pen = AddToArchive(chartOptions, chartOptions.SeriesOptions, scope.ScrollOwner, scope.ArrayTarget, scope.SignedVersion, filled, scope.LogimelnoTrale))
			{
				if (closing > 0)
				{
					// The closing point repeats the first point, which finishes the loop.
					points[points.Length - 1].X = points[0].X;
					points[points.Length - 1].Y = points[0].Y;
				}

				if (filled)
				{
					filledPoints = points;
					TUIRectangle bounds = square;
					// The brush covers only the vertical extent of the polygon. If that extent is
					// zero, the whole square is used instead.
					if (minY < maxY)
					{
						bounds = new TUIRectangle(square.Left, minY, square.Width, maxY - minY);
					}

					using (TUIBrush brush = GetParameters(g.AdditionRole, CharSetUnicode, bounds, chartOptions, chartOptions.SeriesOptions, scope.ScrollOwner, scope.ArrayTarget, scope.SignedVersion, Attempt1, scope.LogimelnoTrale))
					{
						ReplyTryAgain(g, null, null, pen, brush, points, missing);
					}
					return;
				}

				ToTypeSystem(series, g, chartOptions, null, null, filled, pen, points, missing, varyColors, null, true);
				if (radarStyle == TChartRadarStyle.Marker && points.Length > 1)
				{
					// Subtracting closing keeps the duplicated closing point out of the range
					// passed on for markers.
					markers.OpenAssembly(new LispReader(series, null, CreateHash(points, 0, points.Length - 1 - closing), missing, chartOptions, null, null));
				}
			}
		}

		private static readonly double TargetAlias = 0.0005;
		#endregion
	}
}

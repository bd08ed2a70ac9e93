/*
 * Draws bar series and point markers onto a chart canvas. The bar routine maps each value through
 * the value axis and offsets it by what earlier series left in the positive or negative stack
 * arrays. It then paints the rectangle, places the data label and collects error-bar anchors, and
 * adds the bar's length back into those arrays. Series must therefore be drawn in stacking order
 * with the same arrays shared between them. Small static helpers place labels relative to a bar,
 * trim bars to the plot area and flag points that cannot be drawn. The marker routine resolves a
 * pen and brush for each point, hands them to the shape-drawing routine and disposes them
 * afterwards.
 */
using System;
using FlexCel.Core;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Drawing.Imaging;
using System.Globalization;


namespace FlexCel.Render
{
	internal partial class RatioOps: ParentType
	{
		#region Private Methods

		//					>----- Width ------<
		//					 ############ Plus Label
		//Visible Axis..->#> ************************************
		//   Y Axis		12 34 56 78 90 12 34 56 78 90 12+<----- Height
		//					12 34 56 78 90 12 34 56 78 90 12
		//   ^				12 34 56 78 90 12 34 56 78 90 12
		//   |				12 34 56 78 90 12 34 56 78 90 12 Label Height
		//   Zero Axis		12 34 56 78 90 12 34 56 78 90 12
		//   |				12 34 56 78 90 12 34 56 78 90 12
		//   v				12 34 56 78 90 12 34 56 78 90 12
		//					12 34 56 78 90 12 34 56 78 90 12Negative Label
		//					 ############
		//					^^^^^
		//                  | ------ Label Options.Offset
		//Rpos
		//

		internal static void AddPartial( ListItem canvas, TPointF point, double markerSize, TChartMarkerType markerType, TUISize imageSize, TUIPen pen, TUIBrush brush, TUIBrush backBrush, RpcTypes axis1, RpcTypes axis2, double imageScale)
		{
			// Draws one marker centred on point. Nothing is drawn for None or for any type the
			// switch does not list.
			if(markerType == TChartMarkerType.None) return;

			// Every shape uses this value as its half-extent. A marker size of 200 gives 5, so a
			// square spans from X-5 to X+5.
			var size = markerSize / 40.0;

			switch (markerType)
			{
				case TChartMarkerType.Circle:
                    var points = RenderStatus.TriggersPaused(point.X, point.Y, size, size, 0, 0, Math.PI * 2);
					canvas.CtorNullStore(axis1, axis2, pen, brush, points, true);
					// When a back brush is given, the same outline is filled a second time with no
					// pen, on top of the first fill.
					if (backBrush != null)
					{
						canvas.CtorNullStore(axis1, axis2, null, backBrush, points, true);
					}
					break;
				case TChartMarkerType.Diamond:
					var diamond = new TPointF[]{	new TPointF(point.X - size, point.Y),
												new TPointF(point.X, point.Y + size),
												new TPointF(point.X + size, point.Y),
												new TPointF(point.X, point.Y - size)};

					canvas.DoDecode(axis1, axis2, pen, brush, diamond);
					break;
				case TChartMarkerType.DowJones:
					canvas.AppendMessage(axis1, axis2, pen,
						point.X, point.Y,	point.X + size, point.Y);
					break;
				case TChartMarkerType.Plus:
					// Plus, Star and X first fill their bounding square with the brush and then
					// stroke their lines with the pen, so the lines end up on top.
					canvas.BoolConst(axis1, axis2, brush, point.X - size, point.Y - size, size * 2, size * 2);
					canvas.AppendMessage(axis1, axis2, pen,
						point.X, point.Y - size, point.X, point.Y + size);
					canvas.AppendMessage(axis1, axis2, pen,
						point.X - size, point.Y, point.X + size, point.Y);
					break;
				case TChartMarkerType.Square:
					canvas.TestInteger(axis1, axis2, pen, brush, point.X - size, point.Y - size, 2 * size, 2 * size);
					break;
				case TChartMarkerType.StandardDeviation:
					canvas.AppendMessage(axis1, axis2, pen,
						point.X - size, point.Y, point.X + size, point.Y);
					break;
				case TChartMarkerType.Star:
					canvas.BoolConst(axis1, axis2, brush, point.X - size, point.Y - size, size * 2, size * 2);
					canvas.AppendMessage(axis1, axis2, pen,
						point.X, point.Y - size, point.X, point.Y + size);
					canvas.AppendMessage(axis1, axis2, pen,
						point.X - size, point.Y - size, point.X + size, point.Y + size);
					canvas.AppendMessage(axis1, axis2, pen,
						point.X + size, point.Y - size, point.X - size, point.Y + size);
					break;
				case TChartMarkerType.X:
					canvas.BoolConst(axis1, axis2, brush, point.X - size, point.Y - size, size * 2, size * 2);
					canvas.AppendMessage(axis1, axis2, pen,
						point.X - size, point.Y - size, point.X + size, point.Y + size);
					canvas.AppendMessage(axis1, axis2, pen,
						point.X + size, point.Y - size, point.X - size, point.Y + size);
					break;
				case TChartMarkerType.Triangle:
					var triangle = new TPointF[]{	new TPointF(point.X - size, point.Y + size),
												new TPointF(point.X, point.Y - size),
												new TPointF(point.X + size, point.Y + size)};

					canvas.DoDecode(axis1, axis2, pen, brush, triangle);
					break;
				case TChartMarkerType.Image:
					TUITextureBrush texture = brush as TUITextureBrush;
					if (texture != null)
					{
						var width = imageSize.Width;
						var height = imageSize.Height;

						// A zero width or height in the requested size falls back to the image's
						// own size in points. The scale is applied after that, and the image is
						// centred on the point.
						if (width == 0 || height == 0)
						{
							width = texture.Image.WidthInPoints;
							height = texture.Image.HeightInPoints;
						}

						width *= imageScale;
						height *= imageScale;
						canvas.LoadStopped(axis1, axis2, texture.Image,
							point.X - width / 2, point.Y - height / 2, width, height);
					}

					break;
			}
		}

		/// <summary>
		/// Resolves the marker pen and brush into the ref arguments. With null options it returns
		/// at once and leaves both untouched. A hidden line gives a null pen. Automatic line
		/// colours, or a line with no style fill, take the palette colour; otherwise the pen comes
		/// from the line format. A fill of style None gives a null brush. Automatic fill uses the
		/// palette only for marker types that UnFrameData accepts, and gives null for the rest. An
		/// explicit fill is built through FromAll.
		/// </summary>
		private void GetUserService(TUIRectangle bounds, int seriesIndex, ChartSeriesMarkerOptions markerOptions, TChartMarkerType markerType, bool primary, ref TUIPen pen, ref TUIBrush brush, int paletteIndex)
		{
			if (markerOptions == null) return;
			if (markerOptions.LineFormat == null || markerOptions.LineFormat.Line == null || markerOptions.LineFormat.Line.HasLine)
			{
				if (markerOptions.AutomaticLineColors || markerOptions.LineFormat == null || markerOptions.LineFormat.Line == null || markerOptions.LineFormat.Line.LineStyle == null || markerOptions.LineFormat.Line.LineStyle.Fill == null)
				{
					pen = NoContinuation(SeqNoComparer, seriesIndex, primary, NavPage3, ModulusRole, paletteIndex);
				}
				else
				{
					pen = ListBlobsImpl(SeqNoComparer, markerOptions.LineFormat, TChartStyleEntry.ResolveLinkTo, ModulusRole, false, NavPage3);
				}
			}
			else
				pen = null;

			if (markerOptions.Fill != null && markerOptions.Fill.FillStyleType == TFillStyleType.None)
			{
				brush = null;
			}
			else
			{
				if (markerOptions.AutomaticFillColors)
				{
					if (UnFrameData(markerType))
						brush = EmitSideEffect(SeqNoComparer, seriesIndex + EnumTest(primary), primary, ModulusRole, paletteIndex);
					else
						brush = null;
				}
				else
				{
					brush = UserError.FromAll(bounds, Archive, SeqNoComparer, markerOptions.Fill, NavPage3, NullLogger);
				}
			}
		}

		/// <summary>
		/// Palette offset for the axis group: 0 for primary and 8 otherwise. Series 3 on the
		/// secondary axis therefore asks for palette entry 11.
		/// </summary>
		private static int EnumTest(bool primary)
		{
			return primary ? 0 : 8;
		}

		/// <summary>
		/// Sets a label's anchor and both alignment fields from its configured position and the bar
		/// rectangle. Automatic becomes Center on stacked charts. Inside anchors 2.5 units in from
		/// the bar's value end and Axis 2.5 units in from its base end, both midway across the bar;
		/// which end is which flips with negative. Any starts from the default outside placement,
		/// then rebuilds the anchor through GetCairoColor from its top-left corner. For negative
		/// bars it reverses the scale along the value direction.
		/// </summary>
		private static void FindMaster(TaggerUtil label, TUIRectangle barRect, TUIRectangle canvasArea, TUIRectangle chartArea, TUIRectangle plotArea,
			bool horizontal, bool stacked, bool negative)
		{
			var position = label.Upgrading.LabelOptions.Position;
			if (position == TDataLabelPosition.Automatic && stacked) position = TDataLabelPosition.Center;
			switch (position)
			{
				case TDataLabelPosition.Any:
					ReplaceWith(label, horizontal, barRect, negative, stacked);
					var scaleY = 1.0; //Scale
					var scaleX = 1.0;
					if (negative)
					{
						if (!horizontal) scaleY = -scaleY;
						else scaleX = -scaleX;
					}
					label.TestMethod = NoopConsumer.GetCairoColor(canvasArea, chartArea, plotArea, CreateSeats(label.TestMethod.Deserializer), label.Upgrading, scaleX, scaleY, horizontal);
					break;
				case TDataLabelPosition.Center:
					LoadFromBinary(label, barRect);
					break;
				case TDataLabelPosition.Inside:
					if (horizontal)
					{
						// Example: a positive horizontal bar from X 10 to 110 is anchored at
						// 107.5, and a negative one at 12.5.
						var cx = negative ? barRect.Left + 2.5 : barRect.Right - 2.5;
						label.TestMethod = new RedirectType(new TUIRectangle(cx, (barRect.Top + barRect.Bottom) / 2, 0, 0));
						label.AllKeys = negative ? LeafOneMethod.ForwardTimeout : LeafOneMethod.HandleAuth;
						label.Literal = MongoQueryable.ForwardTimeout;
					}
					else
					{
						var cy = negative ? barRect.Bottom - 2.5 : barRect.Top + 2.5;
						label.TestMethod = new RedirectType(new TUIRectangle((barRect.Left + barRect.Right) / 2, cy, 0, 0));
						label.AllKeys = LeafOneMethod.Epochs;
						label.Literal = negative ? MongoQueryable.HandleAuth : MongoQueryable.ForwardTimeout;
					}

					break;
				case TDataLabelPosition.Axis:
					if (horizontal)
					{
						var cx = negative ? barRect.Right - 2.5 : barRect.Left + 2.5;
						label.TestMethod = new RedirectType(new TUIRectangle(cx, (barRect.Top + barRect.Bottom) / 2, 0, 0));
						label.AllKeys = negative ? LeafOneMethod.HandleAuth : LeafOneMethod.ForwardTimeout;
						label.Literal = MongoQueryable.ForwardTimeout;
					}
					else
					{
						// Example: for a vertical bar from Y 40 to 200, a positive bar is anchored
						// at 197.5 near its base and a negative one at 42.5.
						var cy = negative ? barRect.Top + 2.5 : barRect.Bottom - 2.5;
						label.TestMethod = new RedirectType(new TUIRectangle((barRect.Left + barRect.Right) / 2, cy, 0, 0));
						label.AllKeys = LeafOneMethod.Epochs;
						label.Literal = negative ? MongoQueryable.ForwardTimeout : MongoQueryable.HandleAuth;
					}

					break;
				default:
					ReplaceWith(label, horizontal, barRect, negative, stacked);
					break;
			}
		}


		/// <summary>
		/// Anchors the label at the bar's centre as a zero-size rectangle, with the same alignment
		/// value on both fields.
		/// </summary>
		private static void LoadFromBinary(TaggerUtil label, TUIRectangle rect)
		{
			label.TestMethod = new RedirectType(new TUIRectangle((rect.Left + rect.Right) / 2, (rect.Top + rect.Bottom) / 2, 0, 0));
			label.AllKeys = LeafOneMethod.Epochs;
			label.Literal = MongoQueryable.ForwardTimeout;
		}


		/// <summary>
		/// Top-left corner of a rectangle, used as the start point when a label anchor is rebuilt.
		/// </summary>
		private static TPointF CreateSeats(TUIRectangle rect)
		{
			return new TPointF(rect.Left, rect.Top);
		}


		/// <summary>
		/// Default outside placement. Stacked bars fall back to the centre. Otherwise the anchor
		/// sits 2.5 units past the bar's value end: right or left for horizontal bars and above or
		/// below for vertical ones, depending on the sign.
		/// </summary>
		private static void ReplaceWith(TaggerUtil label, bool horizontal, TUIRectangle rect,
			bool negative, bool stacked)
		{
			if (stacked)
			{
				LoadFromBinary(label, rect);
			}
			else
			{
				if (horizontal)
				{
					double x = negative ? rect.Left - 2.5 : rect.Right + 2.5;
					label.TestMethod = new RedirectType(new TUIRectangle(x, (rect.Top + rect.Bottom) / 2, 0, 0));
					label.AllKeys = negative ? LeafOneMethod.HandleAuth : LeafOneMethod.ForwardTimeout;
					label.Literal = MongoQueryable.ForwardTimeout;
				}
				else
				{
					var y = negative ? rect.Bottom + 2.5 : rect.Top - 2.5;
					label.TestMethod = new RedirectType(new TUIRectangle((rect.Left + rect.Right) / 2, y, 0, 0));
					label.AllKeys = LeafOneMethod.Epochs;
					label.Literal = negative ? MongoQueryable.ForwardTimeout : MongoQueryable.HandleAuth;
				}
			}

		}

		/// <summary>
		/// Lays out and draws each bar of one series along the category direction. It returns
		/// without drawing when there are no categories, no values, or Close2 fails. The stack
		/// arrays are read per category as the base and then grown by this bar, and stackBounds is
		/// widened to include it, so both carry results into the next series. Points flagged in
		/// needsPositionLabel get no label, stack bound or series line.
		/// </summary>
		private void InputLoop( ExcelChart chart, ChartSeries series, int seriesIndex, int seriesCount,ListItem canvas, TUIRectangle chartArea, TUIRectangle plotArea, TBarChartOptions barOptions, RpcTypes categoryAxis, RpcTypes valueAxis, int categoryCount, double[] positiveStack, double[] negativeStack, EndArgSym labels, TUIRectangle[] stackBounds, int groupIndex)
		{
			if (categoryCount <= 0) return;
			if (series == null || series.DataValues == null) return;

			var style = TestUnmap(categoryAxis);

			double otherFactor, factor, currentOffset, paddedThickness, minLength;
			if (!Close2(plotArea, barOptions, valueAxis.NonExactMatch, categoryCount, seriesCount, style, out factor, out otherFactor, out currentOffset, out paddedThickness, out minLength)) return;

			// y walks the category direction. It starts at minLength and grows by currentOffset
			// after each point.
			double y = minLength;

			// Each series is shifted along the category direction by its index times the padded
			// thickness, scaled by (1 + overlap). For example, index 2, thickness 10 and overlap
			// -50 give an offset of 10.
			double selectionWidth = seriesIndex * paddedThickness * (1 + barOptions.BarOverlap / 100.0);

			TPointF? lastPosToCompare = null;
			// Error-bar anchors are gathered only when the series has positive vertical error
			// values. verticalIndex keeps -1 for every point whose bar is not painted.
			var verticalIndicators = series.VerticalErrorBars != null && series.VerticalErrorBars.ValuesPlus != null ? new TPointF[series.DataValues.Length] : null;
			var verticalIndex = verticalIndicators == null ? null : new int[verticalIndicators.Length];
			if (verticalIndex != null)
			{
				for (int i = 0; i < verticalIndex.Length; i++)
				{
					verticalIndex[i] = -1;
				}
			}

			var needsPositionLabel = verticalIndicators == null ? null : new bool[verticalIndicators.Length];
			if (needsPositionLabel != null)
			{
				for (int i = 0; i < needsPositionLabel.Length; i++)
				{
					needsPositionLabel[i] = false;
				}
			}

			double firstStackZero = 0;

			// Unstacked bars grow from the axis value AddAccessor when it is not zero. Stacked
			// bars start from zero.
			if (!barOptions.IsStacked() && valueAxis.AddAccessor != 0) firstStackZero = valueAxis.AddAccessor;

			var zero = firstStackZero;
			// On a FManaged axis, values go through GetViewFolder before use. An unstacked
			// baseline below FHasLongJmp is raised to it, and stacked charts use double.Epsilon as
			// the baseline.
			if (valueAxis.FManaged)
			{
				if (!barOptions.IsStacked() && firstStackZero < valueAxis.FHasLongJmp) zero = valueAxis.FHasLongJmp;
				if (barOptions.IsStacked()) zero = double.Epsilon;				
				firstStackZero = valueAxis.GetViewFolder(zero);
			}

			if (double.IsNaN(firstStackZero) || double.IsInfinity(firstStackZero)) return; //Can happen in scatter charts, but can't in bar charts.

			for (int i = 0; i < series.DataValues.Length; i++)
			{
				double hValue = 0;
				var realZero = zero;

				// Empty cells, and cells StepIn matches on stacked charts, become bars ending at
				// value zero when the chart plots empty cells as zero. Otherwise the point is
				// flagged.
				if (series.DataValues[i] == null || (StepIn(series.DataValues[i]) && barOptions.IsStacked()))
				{
					if (chart.PlotEmptyCells == TPlotEmptyCells.Zero)
					{
						hValue = -firstStackZero;
						realZero = 0;
					}
					else
					{
						needsPositionLabel = PushAll(series, needsPositionLabel, i);
					}
				}
				else if (series.DataValues[i] is double)
				{
					realZero = Convert.ToDouble(series.DataValues[i], CultureInfo.CurrentCulture);

					//Use map in this sort of way, since reciprocal scale in here can't be easily used to find mid point in log sacle.
					double projected = valueAxis.GetViewFolder(realZero);
					// A value the axis cannot map is flagged and falls back to the baseline, which
					// gives an empty bar.
					if (double.IsNaN(projected) || double.IsInfinity(projected))
					{
						needsPositionLabel = PushAll(series, needsPositionLabel, i);
						realZero = zero;
						projected = firstStackZero;
					}
					
					hValue = projected - firstStackZero;
				}

				// Values below the baseline stack on negativeStack. pad1 is what earlier series
				// already stacked at this category, or 0 when no stack array is passed.
				var negativePile = realZero < zero ;
				var pad = negativePile ? negativeStack : positiveStack;
				var pad1 = pad == null ? 0 : pad[i];

				double hDevStart;
				double hDevEnd;
				// Both offsets are measured from AllRules and scaled by factor over the axis
				// range. In the unmanaged branch, AllRules 100, ConditionType 0, factor 200,
				// baseline 0, hValue 25 and pad1 0 give hDevStart 200 and hDevEnd 150, a bar 50
				// units long. The managed branch adds pad1 in data units before mapping, while the
				// other subtracts it in device units.
				if (valueAxis.FManaged)
				{
					hDevStart = (valueAxis.AllRules - valueAxis.GetViewFolder(pad1 + zero)) * factor / (valueAxis.AllRules - valueAxis.ConditionType);
					hDevEnd = (valueAxis.AllRules - valueAxis.GetViewFolder(pad1 + realZero)) * factor / (valueAxis.AllRules - valueAxis.ConditionType);
				}
				else
				{
					hDevStart = (valueAxis.AllRules - firstStackZero) * factor / (valueAxis.AllRules - valueAxis.ConditionType) - pad1;
					hDevEnd = (valueAxis.AllRules - hValue - firstStackZero) * factor / (valueAxis.AllRules - valueAxis.ConditionType) - pad1;
				}

				TPointF end;
				TPointF start;


				// start and end are the two corners of the bar's value-end edge. Their midpoint
				// anchors the label, and they join series lines between categories.
				if (valueAxis.NonExactMatch)
				{
					end = new TPointF(plotArea.Right - hDevEnd, plotArea.Bottom - (y + selectionWidth + paddedThickness));
					start = new TPointF(end.X, end.Y + paddedThickness);
				}
				else
				{
					end = new TPointF(plotArea.Left + y + selectionWidth + paddedThickness, plotArea.Top + hDevEnd);
					start = new TPointF(plotArea.Left + y + selectionWidth, end.Y);
				}

				// Negative bars produce the offsets in reverse order. Swapping keeps the
				// rectangle's length non-negative.
				if (hDevStart < hDevEnd)
				{
					var tmp = hDevStart;
					hDevStart = hDevEnd;
					hDevEnd = tmp;
				}


				TUIRectangle r;
				if (valueAxis.NonExactMatch)
				{
					r = new TUIRectangle(plotArea.Right - hDevStart, plotArea.Bottom - (y + selectionWidth + paddedThickness), hDevStart - hDevEnd, paddedThickness); 
				}
				else
				{					
					r = new TUIRectangle(plotArea.Left + y + selectionWidth, plotArea.Top + hDevEnd, paddedThickness, hDevStart - hDevEnd); 
				}

				// The trimmed copy feeds stack bounds and labels, while the untrimmed r is what
				// gets painted.
				var finalR = RenameTeam(valueAxis.NonExactMatch, ref plotArea, r, !negativePile);
				if (!HasActions(needsPositionLabel, i))
				{
					VisitFieldSig(barOptions, finalR, stackBounds, i);
				}

				if (labels != null)
				{
					var label = labels[i];
					var hasDataLabel = label != null;
					// A point without its own label uses the series-wide label at index -1. A new
					// label built from it is stored at this index through ImportField.
					if (!hasDataLabel) label = labels[-1];
					if (label != null && !label.Upgrading.LabelOptions.Deleted && !HasActions(needsPositionLabel, i))
					{
						bool showPercentage;
						ChartLineOptions lineFormat;
						CreateVim(labels, label, out showPercentage, out lineFormat);
						if (hasDataLabel)
						{
							FindMaster(label, finalR, canvas.ContextMock2, chartArea, plotArea,
								valueAxis.NonExactMatch, barOptions.IsStacked(), negativePile);
							label.FakeDnsJson = categoryAxis;
							label.Executing = valueAxis;
							label.EnclosingClass = showPercentage;
							label.GenderLabel = lineFormat;
							label.StreamId = IsMatch(start, end);
							BuildCtor(barOptions, label, finalR, groupIndex);
						}
						else
						{
							var cde = new TaggerUtil(TUIRectangle.Empty, label.Upgrading, 0, showPercentage, lineFormat);
							FindMaster(cde, finalR, canvas.ContextMock2, chartArea, plotArea,
								valueAxis.NonExactMatch, barOptions.IsStacked(), negativePile);
							labels.ImportField(i, cde);
							cde.FakeDnsJson = categoryAxis;
							cde.Executing = valueAxis;
							cde.StreamId = IsMatch(start, end);
							BuildCtor(barOptions, cde, finalR, groupIndex);
						}
					}
				}

				var pa = CompileLayout(series.Options[-1], series.Options[i], negativePile);
				TypeCast f = DbPathDescr.FindBy(barOptions, i, series);
				using (var backg = GetModuleList(canvas.AfterTaskAdded, SeqNoComparer, r, barOptions, barOptions.SeriesOptions, f.GitCommitHash, f.SEALED, f.RequestCodec, ModulusRole, f.ForKeywordRole, pa))
				{
					using (var foreg = ClusterRecover(barOptions, barOptions.SeriesOptions, f.GitCommitHash, f.SEALED, f.RequestCodec, true, f.ForKeywordRole))
					{
						var toDispose = foreg;
						// When pa is set and there is no pen, a black outline of 0.75 scaled units
						// is used if GetMembers accepts the fill. Other fills get no outline.
						if (pa && foreg == null && GetMembers(backg))
						{
							toDispose = TUIPen.Create(Colors.Black, 0.75 * NavPage3);
						}

						try
						{
							// A rectangle with a NaN or infinite edge is not painted, and its
							// point is flagged.
							if (BindBlob(r)) {if (needsPositionLabel != null) needsPositionLabel[i] = true;}
							else
							{
								canvas.TestInteger(valueAxis, categoryAxis, toDispose, backg, r.X, r.Y, r.Width, r.Height);
								if (verticalIndicators != null)
								{
									verticalIndex[i] = i;
									// The error-bar anchor is the middle of the right edge for
									// horizontal bars and the middle of the top edge for vertical
									// ones. A zero-length bar is flagged.
									if (valueAxis.NonExactMatch)
										verticalIndicators[i] = new TPointF(r.Right, r.Y + r.Height/2);
									else
										verticalIndicators[i] = new TPointF(r.X + r.Width/2, r.Y);
									if (needsPositionLabel != null)
									{
										if (valueAxis.NonExactMatch)
											needsPositionLabel[i] = r.Width == 0;
										else
											needsPositionLabel[i] = r.Height == 0;
									}
								}
							}
						}
						finally
						{
							// Only the substitute pen is disposed here, because foreg is owned by
							// its using block.
							if(!ReferenceEquals(toDispose, foreg))
								toDispose?.Dispose();
						}
					}
				}
				// On stacked charts, series lines link the previous drawn point's end corner to
				// this bar's start corner.
				if (barOptions != null && barOptions.SeriesLines != null && lastPosToCompare != null && barOptions.IsStacked() && !HasActions(needsPositionLabel, i))
				{
					ShowInternal(canvas, lastPosToCompare.Value, start, barOptions.SeriesLines, categoryAxis,
						valueAxis);
				}
				if (!HasActions(needsPositionLabel, i)) lastPosToCompare = end;
				// The stack grows by this bar: in data units on a FManaged axis, otherwise by its
				// device length, subtracted for negative piles. In the earlier example pad[i]
				// becomes 50, so the next series' hDevStart is 150.
				if (pad != null)
				{
					if (valueAxis.FManaged)
						pad[i] += realZero - zero;
					else if (negativePile)
						pad[i] -= hDevStart - hDevEnd;
					else
						pad[i] += hDevStart - hDevEnd;
				}

				y += currentOffset;
			}

			// Error bars are drawn after all bars. For horizontal bars the axes and the two
			// error-bar sets are passed in swapped order.
			if (verticalIndicators != null)
			{
				if (valueAxis.NonExactMatch)
				{
					GetStackRange(plotArea, valueAxis, categoryAxis, canvas, verticalIndicators, needsPositionLabel, series.VerticalErrorBars,
						series.HorizontalErrorBars, verticalIndex);
				}
				else
				{
					GetStackRange(plotArea, categoryAxis, valueAxis, canvas, verticalIndicators, needsPositionLabel, series.HorizontalErrorBars,
						series.VerticalErrorBars, verticalIndex);
				}
			}
		}

		/// <summary>
		/// Stores the bar rectangle, the stacked flag and the group index on the label.
		/// </summary>
		private static void BuildCtor(TBarChartOptions barOptions, TaggerUtil label, TUIRectangle rect, int groupIndex)
		{
			label.QuerySource = rect;
			label.TimeTriggers = barOptions.IsStacked();
			label.OnRemove = groupIndex;
		}

		/// <summary>
		/// Widens a category's stored bounds, on stacked charts only, and ignores indexes outside
		/// the array. The stored rectangle keeps its right and bottom edges in the Width and Height
		/// slots, so comparisons treat those slots as coordinates. An Empty entry is filled from
		/// the first bar.
		/// </summary>
		private static void VisitFieldSig (TBarChartOptions barOptions, TUIRectangle rect, TUIRectangle[] bounds, int index)
		{
			if (barOptions.IsStacked() && index >= 0 && index < bounds.Length)
			{
				if (bounds[index] == TUIRectangle.Empty)
				{
					bounds[index] = new TUIRectangle(rect.X, rect.Y, rect.Right, rect.Bottom);
				}
				else
				{
					if (rect.Left < bounds[index].Left) bounds[index].X = rect.X;
					if (rect.Right > bounds[index].Width) bounds[index].Width = rect.Right;
					if (rect.Top < bounds[index].Top) bounds[index].Y = rect.Y;
					if (rect.Bottom > bounds[index].Height) bounds[index].Height = rect.Bottom;
				}
			}
		}

		/// <summary>
		/// Midpoint of two points.
		/// </summary>
		private static TPointF IsMatch(TPointF p1, TPointF p2)
		{
			return new TPointF((p1.X + p2.X)/2, (p1.Y + p2.Y)/2);
		}

		/// <summary>
		/// Flags one point and allocates the array, sized to the series' values, on first use. The
		/// caller must keep the returned array because it may be new. Indexes past the end are
		/// ignored.
		/// </summary>
		private static bool[] PushAll(ChartSeries series, bool[] flags, int index)
		{
			if (flags == null) flags = new bool[series.DataValues.Length];
			if (index < flags.Length) flags[index] = true;
			return flags;
		}


		/// <summary>
		/// Returns false when there is no array or the index is past its end.
		/// </summary>
		private static bool HasActions(bool[] flags, int index)
		{
			if (flags == null || index >= flags.Length) return false;
			return flags[index];
		}


		/// <summary>
		/// Returns true when any edge is NaN or infinite.
		/// </summary>
		private static bool BindBlob(TUIRectangle rect)
		{
			if (Double.IsNaN(rect.Top) || Double.IsInfinity(rect.Top)) return true;
			if (Double.IsNaN(rect.Bottom) || Double.IsInfinity(rect.Bottom)) return true;
			if (Double.IsNaN(rect.Left) || Double.IsInfinity(rect.Left)) return true;
			if (Double.IsNaN(rect.Right) || Double.IsInfinity(rect.Right)) return true;
			return false;
		}

		/// <summary>
		/// Returns true for a null brush, a solid brush with an empty colour, or a solid colour
		/// whose RGB bits are all set (white at any alpha). Returns false for every other brush
		/// kind.
		/// </summary>
		private static bool GetMembers(TUIBrush brush)
		{
			if (brush == null) return true;
			TUISolidBrush solid = brush as TUISolidBrush;
			if (solid == null) return false;
			if (!solid.Color.IsEmpty) return (solid.Color.ToArgb() & 0x00FFFFFF) == 0x00FFFFFF;
			return true;
		}

		/// <summary>
		/// Trims the base end of a bar that starts beyond the clip edge it grows from, and leaves
		/// the value end alone. For example, a positive vertical bar from 250 to 320 with clip
		/// bottom 300 becomes 50 high. clip is passed by reference but is not changed.
		/// </summary>
		private static TUIRectangle RenameTeam(bool horizontal, ref TUIRectangle clip, TUIRectangle rect, bool positive)
		{
			var res = rect;
			if (horizontal)
			{
				if (!positive && res.Right > clip.Right && res.Left < clip.Right) //Negative
				{
					res.Width = clip.Right - res.Left;
				}
				if (positive && res.Left < clip.Left && res.Right > clip.Left) //Positive
				{
					res.Width = rect.Right - clip.Left;
					res.X = clip.Left;
				}
			}
			else
			{
				if (positive && res.Bottom > clip.Bottom && res.Top < clip.Bottom) //Negative
				{
					res.Height = clip.Bottom - res.Top;
				}
				if (!positive && res.Top < clip.Top && res.Bottom > clip.Top) //Positive
				{
					res.Height = rect.Bottom - clip.Top;
					res.Y = clip.Top;
				}
			}

			return res;
		}


		/// <summary>
		/// Draws markers for one series' points. For non-bubble charts the canvas clip is replaced
		/// by a rectangle built from ContextMock2 and restored in finally. Points that are skipped,
		/// or that bounds.Contains rejects within a tolerance of 1 * NavPage3, are not drawn.
		/// Bubble points are circles styled by TestMapGuid, and other points are styled by
		/// SetValue. The value returned as angle is passed as the marker size, and every pen and
		/// brush is disposed after its point.
		/// </summary>
		private void FontFaceMixin(ListItem canvas, TUIRectangle bounds, TUIRectangle outerBounds, TChartOptions[] allOptions, ChartSeries series, TChartOptions mainOptions, TPointF[] points, RpcTypes axis1, RpcTypes axis2, bool[] skipPoints, bool primary, ChartBubbleSeries bubbleSeries, double bubbleScale)
		{
			TUIPen pen;
			TUIBrush brush;
			TUISize size;
			TChartMarkerType markType;
			TUIBrush backBrush = null;
			double angle;
			var chartOptions = allOptions[series.ChartOptionsIndex];

			var cr = canvas.AfterTaskAdded.ClipBounds;
			if (chartOptions.ChartType != TChartType.Bubble)
				canvas.AfterTaskAdded.SetClipReplace(NormalIf3(canvas.ContextMock2));
			try
			{
				for (int i = 0; i < points.Length; i++)
				{
					if (skipPoints != null && skipPoints[i]) continue;
					if (!bounds.Contains(points[i], 1 * NavPage3)) continue;
					BlackBranchVal index = new BlackBranchVal(series.SeriesNumber, i);
					TypeCast f = DbPathDescr.FindBy(chartOptions, index.Lengths, series);

					if (chartOptions.ChartType == TChartType.Bubble)
					{
						// The smaller side of bounds is passed to TestMapGuid together with the
						// bubble scale.
						double minSize = Math.Min(bounds.Width, bounds.Height);
						markType = TChartMarkerType.Circle;
						size = new TUISize(0, 0);
						var so = AsQueryable(mainOptions.SeriesOptions, series.Options, series.SeriesNumber);

						var c3d = so != null && so.MiscOptions != null && so.MiscOptions.Bubbles3D;
						TestMapGuid(f, mainOptions, points[i], (TScatterChartOptions)chartOptions, bubbleSeries, bubbleScale, i, minSize, c3d, out pen, out brush, out backBrush, out angle);
					}
					else
					{
						SetValue(f, mainOptions.SeriesOptions, series, index, primary, points[i], -1, chartOptions.ChangeColorsOnEachSeries, out pen, out brush, out angle, out markType, out size);
					}

					try
					{
						AddPartial(canvas, points[i], angle, markType, size, pen, brush, backBrush, axis1, axis2, NavPage3);
					}
					finally
					{
						if (pen != null) pen.Dispose();
						if (brush != null) brush.Dispose();
						if (backBrush != null) backBrush.Dispose();
					}
				}
			}
			finally
			{
				if (chartOptions.ChartType != TChartType.Bubble)
					canvas.AfterTaskAdded.SetClipReplace(cr);
			}
		}
		#endregion
	}
}

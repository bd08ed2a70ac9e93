/*
 * Lays out and draws chart data labels. HitTestCore walks each series' label entries and passes
 * each point through DrawPointLabel to PreCommit. PreCommit resolves alignment, rotation and font,
 * measures the text, and anchors a rectangle with CalcLabelRect. When an automatic label leaves
 * its allowed angle range, it moves the label to a fallback spot, shifts it off labels already
 * recorded in the per-series ConversionAux, and pushes it inside the YRepeat rectangle. It then
 * draws the frame, text, optional legend key and optional leader line. OnFrameEnter and GetIndex
 * replace the canvas, effects helper and NLogLogger bounds that these later calls read.
 */
using System;
using System.Linq;
using FlexCel.Core;


namespace FlexCel.Render
{
	internal partial class MongoIdentity
	{
		/// <summary>
		/// One entry per series. Its length bounds the series loop in HitTestCore and the series
		/// index checks in DrawPointLabel and the text helpers.
		/// </summary>
		internal ChartSeries[] Resource3;
		/// <summary>
		/// When not null, supplies each series' point values in place of the series' own DataValues
		/// (see GetValueText).
		/// </summary>
		private readonly object[][] _dataValues;
		/// <summary>
		/// Rich text for the CELLRANGE field, indexed by series and then by point; when null, that
		/// field always yields empty text.
		/// </summary>
		private readonly TRichString[][] _cellRangeLabels;
		/// <summary>
		/// Passed as the last argument of every MyClass.GetIdentifier call when a number format is
		/// chosen for label text.
		/// </summary>
		private readonly bool _formatOption;
		/// <summary>
		/// When not null and a label has ShowLegendKey set, a legend key is measured and drawn to
		/// the left of that label's text.
		/// </summary>
		private readonly MockDataReader _legendKeys;
		[Borrower]
		private ColorsFixture _labelEffects;
		/// <summary>
		/// Padding base: frames grow by FnDo16 * ArrayAccess / 2 on each side horizontally and / 4
		/// vertically. With ArrayAccess 1 that is 2.5 and 1.25.
		/// </summary>
		internal const double FnDo16 = 5D;
		

		/// <summary>
		/// Only stores references; every layout value goes to the base constructor, and no argument
		/// is checked here.
		/// </summary>
		internal MongoIdentity(BooleanExpr owner, ExcelFile xls, OrderStatus canvas, ExcelChart chart, TUIRectangle chartRect, TUIRectangle plotRect,
			TUIRectangle innerRect, InputModel chartInfo, double scale, TChartOptions[] chartOptions, ChartSeries[] data, 
			object[][] dataValues, ColorsFixture labelEffects, bool baseFlag1, bool baseFlag2, bool formatOption, TRichString[][] cellRangeLabels, 
			MockDataReader legendKeys):
			base (owner, xls, canvas, chart, chartRect, plotRect, innerRect, chartInfo, scale, chartOptions, baseFlag1, baseFlag2)
		{
			Resource3 = data;
			_dataValues = dataValues;
	
			_cellRangeLabels = cellRangeLabels;

			_labelEffects = labelEffects;
			
			_formatOption = formatOption;
			_legendKeys = legendKeys;
		}

		/// <summary>
		/// Render the Chart Label.
		/// </summary>
		/// <param name="titleLabel"></param>
		/// <param name="labelPositions"></param>
		/// <param name="targetRects"></param>
		internal void HitTestCore(TDataLabel titleLabel, CsvQuotingMode labelPositions, TUIRectangle[][] targetRects)
		{
			// The title label is drawn first, with the default title font and its own
			// EnclosingRect as position.
			if (titleLabel != null)
                IsMapped(titleLabel, null, SnException.DefaultTitleFont, TUIRectangle.Empty, false);

            for (int series = 0; series < Resource3.Length; series++)
            {
				// A null result means the series has no labels and is skipped.
				SqlDataContext points = labelPositions.BuildSpec(series, Resource3[series].ChartOptionsIndex);
                if (points != null)
                {
                    ConversionAux placedLabels = new ConversionAux();
                    // Starts past the last index so the backward loop runs zero times unless the
                    // forward loop breaks.
                    int firstReversed = points.BlockBlobValue + 1;
                    // Index -1 yields the series-wide entry, whose label supplies fallback
                    // alignment, rotation, number format and frame.
                    JsPack seriesPoint = points[-1];
                    // Forward pass in ascending order, stopping at the first point whose
                    // ValuesOnlyMask.X lies left of GenericsOnly.FJobDetail. For example, with
                    // BlockBlobValue 5 and a break at point 3, points 0 to 2 go forward, then 5,
                    // 4, 3 backward.
                    for (int i = 0; i <= points.BlockBlobValue; i++)
					{
						JsPack point = points[i];
						if (point != null && point.GenericsOnly != null && point.ValuesOnlyMask.X < point.GenericsOnly.FJobDetail)
						{
							firstReversed = i;
							break;
						}

						DrawPointLabel(series, point, seriesPoint, placedLabels, i, true, GetTargetRect(targetRects, point, i));
					}

					// HashAttribute is called on the shared placedLabels between the passes, and
					// only when a backward pass follows.
					if (firstReversed <= points.BlockBlobValue) 
					{
						placedLabels.HashAttribute();
					}
					// The ascending flag false reaches DoDeleteTask, so collision shifts for these
					// labels are computed for the reverse order.
					for (int i = points.BlockBlobValue; i >= firstReversed; i--)
					{
						JsPack point = points[i];
                        DrawPointLabel(series, point, seriesPoint, placedLabels, i, false, GetTargetRect(targetRects, point, i));
					}
				}
			}
		}

		/// <summary>
		/// Returns Empty for a null point, a ClassMeta outside targetRects, or a point index
		/// outside that row, so mismatched array sizes give no index error.
		/// </summary>
		private static TUIRectangle GetTargetRect(TUIRectangle[][] targetRects, JsPack point, int pointIndex)
		{
			if (point == null || point.ClassMeta < 0 || point.ClassMeta >= targetRects.Length) 
				return TUIRectangle.Empty;

			if (pointIndex < 0 || pointIndex >= targetRects[point.ClassMeta].Length)
				return TUIRectangle.Empty;

			return targetRects[point.ClassMeta][pointIndex];
		}

		private void DrawPointLabel(int series, JsPack point, JsPack seriesPoint, ConversionAux placedLabels, int pointIndex, bool ascending, TUIRectangle targetRect)
		{
			// Deleted labels, and labels whose SeriesIndex is not below the series count, are not
			// drawn.
			if (point != null && !point.ForceOneLine.LabelOptions.Deleted && 
				point.ForceOneLine.SeriesIndex < Resource3.Length)
			{
				TFlxChartFont font = SnException.DefaultLabelFont;
				int labelSeries = point.ForceOneLine.SeriesIndex;
				// A negative SeriesIndex means the label takes its text from the series being
				// drawn.
				if (labelSeries < 0)
                    labelSeries = series;

				TDataLabel seriesLabel = seriesPoint == null ? null : seriesPoint.ForceOneLine;
				// The text comes from labelSeries, but chart type and options come from the loop
				// series' ChartOptionsIndex.
				PreCommit(point.ForceOneLine, seriesLabel, labelSeries, Resource3[series].ChartOptionsIndex, 
					point.FormBoundary, pointIndex, point.RandomBytes, point.FinallyExpr, 
                    point.XmlData, point.ConfirmNo, point.MappingStore, point, 
                    point.InEmacs, point.CheckPeriodMs, font, placedLabels, ascending, null, false, targetRect);
			}
		}

		/// <summary>
		/// Default label width: a fifth of the rectangle, so a width of 500 gives 100.
		/// </summary>
		internal static double TraceWindow(TUIRectangle rect)
		{
			return rect.Width / 5;
		}

		/// <summary>
		/// With a manual layout, the rectangle comes from CalcRect at origin; width mode 0 uses a
		/// fifth of bounds and height mode 0 the full bounds height. Otherwise the point from
		/// GetLabelPoint gets a fifth of area's width and its full height. The two flags record
		/// Edge layout modes.
		/// </summary>
		internal static Logging FileUrl(TUIRectangle bounds, TUIRectangle area, TUIRectangle scaleRect, TPointF origin, TDataLabel label, double xDirection, double yDirection, bool swapAxes)
		{
			if (label.PositionZeroBased.HasValue)
			{
				TChartRelativeRectangle relative = label.PositionZeroBased.Value;
				TPointF start = new TPointF(origin.X, origin.Y);
				TUIRectangle rect = relative.CalcRect(start, bounds, xDirection, yDirection);
				double width = relative.WidthMode == 0 ? TraceWindow(bounds) : rect.Width;
				double height = relative.HeightMode == 0 ? bounds.Height : rect.Height;
				return new Logging(new TUIRectangle(rect.X, rect.Y, width, height), relative.XMode == TChartLayoutMode.Edge, relative.YMode == TChartLayoutMode.Edge);
			}

			TPointF labelPoint = GetLabelPoint(label.PositionXls, bounds, area, scaleRect, origin, xDirection, yDirection, swapAxes);
			return new Logging(new TUIRectangle(labelPoint.X, labelPoint.Y, TraceWindow(area), area.Height));
		}

		private static TPointF GetLabelPoint(TXlsChartLabelPosition position, TUIRectangle bounds, TUIRectangle area, TUIRectangle scaleRect, TPointF origin, double xDirection, double yDirection, bool swapAxes)
		{
			// The stored point is in 1/4000ths of area. X 2000 on an area with Left 0 and Width
			// 400 gives 200.
			if (position.PointIs0to4000)
			{
				return new TPointF(area.Left + area.Width * position.Point.X / 4000, area.Top + area.Height * position.Point.Y / 4000);
			}

			// Otherwise the offsets are 1/1000ths of scaleRect, signed by direction; swapping axes
			// swaps the offset components and negates both signs.
			double xSign = swapAxes ? -xDirection : xDirection;
			double ySign = swapAxes ? -yDirection : yDirection;
			double xOffset = swapAxes ? position.Point.Y : position.Point.X;
			double yOffset = swapAxes ? position.Point.X : position.Point.Y;

			// Origin X 100, sign 1, scaleRect width 200 and offset 500 give 200, which is then
			// clamped into bounds.
			double x = origin.X + xSign * scaleRect.Width * xOffset / 1000;
			if (x < bounds.X)
				x = bounds.X;
			if (x > bounds.Right)
				x = bounds.Right;

			double y = origin.Y + ySign * scaleRect.Height * yOffset / 1000;
			if (y < bounds.Y)
				y = bounds.Y;
			if (y > bounds.Bottom)
				y = bounds.Bottom;

			return new TPointF(x, y);
		}


        /// <summary>
        /// Draws one standalone label such as the title. It returns silently when the label, its
        /// LabelOptions or its TextOptions is null, or when it is deleted. The anchors
        /// UserInitiated and Redostack keep the rectangle's own width and height. No data point is
        /// passed, so no leader line is drawn.
        /// </summary>
        internal void IsMapped(TDataLabel label, string defaultText, TFlxChartFont defaultFont, TUIRectangle fixedRect,
            bool useFixedRect)
        {

			if (label == null)
			{
				return;
			}


			if (label.LabelOptions == null ||
				label.LabelOptions.Deleted)
			{
				return;
			}

			if (label.TextOptions == null)
				return;


            TUIRectangle labelRect;
            if (useFixedRect)
                labelRect = fixedRect;
            else
                labelRect = label.EnclosingRect;
            // A fresh collection, so this label never collides with data labels.
            ConversionAux placedLabels = new ConversionAux();

			PreCommit(label, null, label.SeriesIndex, 0, new Logging(labelRect), 0, 0, Input1CheckerA.UserInitiated, 
				CV_CFL_CODE.Redostack, 0, 0, null, null, null, defaultFont, placedLabels, true, defaultText, useFixedRect, TUIRectangle.Empty);
		}

		/// <summary>
		/// Lays out and draws one label. It returns early, drawing nothing, on a null label, on
		/// empty text with no defaultText, on text with no runs or no measured lines, or on a label
		/// fully outside YRepeat. It writes the final frame and angle back into label.EnclosingRect
		/// and EnclosingRectRotation, and records labelRect in placedLabels so later labels avoid
		/// it.
		/// </summary>
		internal void PreCommit(TDataLabel label, TDataLabel seriesLabel, int series, int chartOptionsIndex, Logging position, int point, double percentValue, Input1CheckerA hAnchor,
			CV_CFL_CODE vAnchor, double hFactor, double vFactor, JsPack dataPoint, FavoriteSite effect1, FavoriteSite effect2, TFlxChartFont defaultFont,
			ConversionAux placedLabels, bool ascending, string defaultText, bool useFixedRect, TUIRectangle chartBounds)
		{
			if (label == null)
				return;



			int rotation = 0;

            // Any other anchor replaces the width with a fifth of NLogLogger's width and the
            // height with NLogLogger's height.
            if (hAnchor != Input1CheckerA.UserInitiated)
			{
				position.BindingMode.Width = TraceWindow(NLogLogger);
			}
			if (vAnchor != CV_CFL_CODE.Redostack)
			{
				position.BindingMode.Height = NLogLogger.Height;                
			}


			// The series label is read first and the point's own label second, so the point's
			// alignment and rotation win; rotation stays 0 if neither sets it.
			THFlxAlignment hAlign = THFlxAlignment.center;
			TVFlxAlignment vAlign = TVFlxAlignment.center;
			if (seriesLabel != null && seriesLabel.TextOptions != null)
			{
				hAlign = seriesLabel.TextOptions.HAlign;
				vAlign = seriesLabel.TextOptions.VAlign;
				if (seriesLabel.TextOptions.Rotation.HasValue)
					rotation = seriesLabel.TextOptions.Rotation.Value;

			}
			if (label.TextOptions != null)
			{
				hAlign = label.TextOptions.HAlign;
				vAlign = label.TextOptions.VAlign;
				if (label.TextOptions.Rotation.HasValue)
					rotation = label.TextOptions.Rotation.Value;
			}

			bool vertical;
			TUIFont font;
			TUIColor labelColor;


			TUITextDecoration decoration;


			// The label's own font is scaled by ArrayAccess; without one, defaultFont or
			// DefaultLabelFont is used.
			if (label.TextOptions != null && label.TextOptions.Font != null)
			{
				font = Inflight.PartialScope(label.TextOptions.Font.Font, label.TextOptions.Font.Scale * ArrayAccess);
				decoration = ExcelFont.ConvertTextDecoration(label.TextOptions.Font.Font);
			}
			else
			{
				TFlxChartFont chartFont = SnException.DefaultLabelFont;
				if (defaultFont != null)
					chartFont = defaultFont;
				font = Inflight.PartialScope(chartFont.Font, chartFont.Scale * ArrayAccess);
				decoration = ExcelFont.ConvertTextDecoration(chartFont.Font);
			}


			// A null result means the label must not be shown; only a non-empty defaultText can
			// replace it.
			TRichString text = ReadXmlString(label, seriesLabel, series, chartOptionsIndex, point, percentValue, out labelColor);
			if (text == null || String.IsNullOrEmpty(text.Value))
			{
				if (String.IsNullOrEmpty(defaultText))
					return;

				text = (TRichString)defaultText;
			}

			var textRuns = new NodeType(text, TFlxReadingOrder.Context);
			if(textRuns.SetupRequired == null)
				return;

			// The text is laid out unrotated (textRotation stays 0); the angle from ToStreamHead
			// is applied later by rotating the canvas. The back sine and cosine give the rotated
			// bounding box in CalcLabelRect.
			double angle = PageHandler.ToStreamHead(rotation, out vertical, false);
			double sinAngle = (Math.Sin(angle*Math.PI/180));
			double cosAngle = (Math.Cos(angle*Math.PI/180));

			double sinBack = (Math.Sin(-angle*Math.PI/180));
			double cosBack = (Math.Cos(-angle*Math.PI/180));

			double textRotation = 0;
			double sinText = (Math.Sin(textRotation*Math.PI/180));
			double cosText = (Math.Cos(textRotation*Math.PI/180));


			CorTokenType hJustify = CorTokenType.TryReadString;
			TChartContext vJustify = TChartContext.WriteRes;
			bool layoutFlag;

			PageHandler.ResolveLayout(hAlign, ref hJustify, out layoutFlag);
			PageHandler.EntrySet(vAlign, textRotation, ref vJustify);

			// Measures the text inside position.BindingMode and returns its size, lines and
			// justification.
			GeocodePoint.TestMinusZero(Nominator, Inflight, ArrayAccess, position.BindingMode, 0.5, true, textRotation, vertical, textRuns,
									  font, null,
									  out TUISize textSize, out AARole lines, out ToolBarLabel justification);

			if (lines.Count <= 0)
				return;

			// CalcLabelRect moves BindingMode by the anchor and returns offsets that DeleteArea
			// applies to the rectangles and line positions. The offsets are then zeroed so the
			// collision step starts from zero.
			CalcLabelRect(ref position.BindingMode, hAnchor, vAnchor, hFactor, vFactor, vAlign, layoutFlag, textRuns, vertical, sinBack, cosBack, textSize, lines, ref hJustify, vJustify, out double[] xPositions,
				out double[] yPositions, out TUIRectangle labelRect, out TUIRectangle frameRect, out double offsetX, out double offsetY);

			GeocodePoint.DeleteArea(ref labelRect, xPositions, yPositions, offsetX, offsetY);
			GeocodePoint.DeleteArea(ref frameRect, null, null, offsetX, offsetY);
			offsetX = 0;
			offsetY = 0;

			bool repositioned = false;
			// An automatic label whose rectangle leaves the data point's allowed angle range is
			// laid out again at the point's DefaultVerSize rectangle, using the point's own
			// anchors and factors.
			if (IsAutoPosition(label.LabelOptions.Position) && dataPoint != null && dataPoint.GenericsOnly != null &&
				!MatchLastAndBr(labelRect, dataPoint.GenericsOnly.FJobDetail, dataPoint.GenericsOnly.SubstituteGuid,
				dataPoint.GenericsOnly.BindingType, dataPoint.GenericsOnly.DefaultMember, dataPoint.GenericsOnly.BoolObjN))
			{
				position.BindingMode = dataPoint.GenericsOnly.DefaultVerSize;

				if (hAnchor != Input1CheckerA.UserInitiated)
				{
					position.BindingMode.Width = TraceWindow(NLogLogger);
				}
				if (vAnchor != CV_CFL_CODE.Redostack)
				{
					position.BindingMode.Height = NLogLogger.Height;
				}

				CalcLabelRect(ref position.BindingMode, dataPoint.GenericsOnly.RPCByte, dataPoint.GenericsOnly.Forwarders,
					dataPoint.GenericsOnly.ProjectionId, dataPoint.GenericsOnly.ExcludeDays, vAlign, layoutFlag, textRuns, vertical, sinBack, cosBack,
					textSize, lines, ref hJustify, vJustify, out xPositions, out yPositions, out labelRect, out frameRect, out offsetX, out offsetY);

				GeocodePoint.DeleteArea(ref labelRect, xPositions, yPositions, offsetX, offsetY);
				GeocodePoint.DeleteArea(ref frameRect, null, null, offsetX, offsetY);
				offsetX = 0;
				offsetY = 0;

				// Gates both the collision step below and, for automatic labels, the leader line.
				repositioned = true;
			}


			bool moved = false;
			// Only repositioned automatic labels are shifted off earlier ones. The shift is
			// clamped so the label stays inside NLogLogger; for example, X 10 with offset -15 and
			// NLogLogger.X 0 gives -10. Right and bottom are tested last, so they win when the
			// label is larger than NLogLogger.
			if ((IsAutoPosition(label.LabelOptions.Position) && placedLabels.Substitute2()) && repositioned &&
				placedLabels.IsKnownPath(labelRect))
			{
				placedLabels.DoDeleteTask(dataPoint.GenericsOnly.FJobDetail, dataPoint.GenericsOnly.SubstituteGuid, labelRect, out offsetX, out offsetY, ascending);

				if (labelRect.X + offsetX < NLogLogger.X)
					offsetX = NLogLogger.X - labelRect.X;
				if (labelRect.Y + offsetY < NLogLogger.Y)
					offsetY = NLogLogger.Y - labelRect.Y;

				if (labelRect.Right + offsetX > NLogLogger.Right)
					offsetX = NLogLogger.Right - labelRect.Right;
				if (labelRect.Bottom + offsetY > NLogLogger.Bottom)
					offsetY = NLogLogger.Bottom - labelRect.Bottom;
				position.BindingMode.X += offsetX;
				position.BindingMode.Y += offsetY;
				moved = true;

				//Adjust targets
				GeocodePoint.DeleteArea(ref labelRect, xPositions, yPositions, offsetX, offsetY);
				GeocodePoint.DeleteArea(ref frameRect, null, null, offsetX, offsetY);
				offsetX = 0;
				offsetY = 0;
			}
			// Recorded whether or not it moved, so later labels avoid it.
			placedLabels.AcceptElements(labelRect);

			// Effects change the text position, label rectangle and frame only when either effect
			// has ModifierTable set and neither SubClassMaps nor Reserved2 is set on position.
			if ((effect1 != null && effect1.ModifierTable) ||
				(effect2 != null && effect2.ModifierTable))
			{
				if (!position.SubClassMaps && !position.Reserved2)
				{
					_labelEffects.EmitGetVar(effect1, effect2, ref position.BindingMode);
					_labelEffects.PrimitiveTypes(effect1, effect2, ref labelRect, ref xPositions, ref yPositions, lines, sinText, cosText);

					double[] noXPositions = null;
					double[] noYPositions = null;

					_labelEffects.PrimitiveTypes(effect1, effect2, ref frameRect, ref noXPositions, ref noYPositions, lines, sinText, cosText);
				}
			}
			// IsMapped reads this rectangle back as the position on its next call without a fixed
			// rect.
			label.EnclosingRect = frameRect;
			label.EnclosingRectRotation = angle;

			bool isRotated = (angle != 0);


			// Fixed-rect labels skip both the visibility test and the push inside YRepeat.
			if (!useFixedRect)
			{
				TUIRectangle bounds = labelRect;
				if (bounds.FullyOutside(YRepeat))
					return;

				MoveInsideChart(bounds, ref labelRect, ref frameRect, ref position.BindingMode, ref xPositions, ref yPositions, ref moved);
			}

			// The frame comes from the point's own label, or from the series label when the point
			// has none.
			TDataLabel frameLabel = label.Frame == null && seriesLabel != null ? seriesLabel : label;
			TUIRectangle textRect = position.BindingMode;
			// The center of the label rectangle is the pivot for canvas rotation and for the clip
			// box.
			TPointF origin = new TPointF(labelRect.Left + labelRect.Width / 2, labelRect.Top + labelRect.Height / 2);


            if (isRotated)
			{
				// Paired with Nominator.AsNotFound after the text is drawn, so the legend key,
				// frame and text are all drawn under the rotation.
				Nominator.ExceptionTest2();
				Nominator.MakeTypedRef(origin.X, origin.Y, angle);
			}


			if (_legendKeys != null && label.LabelOptions.ShowLegendKey)
			{
				TUISize legendSize = _legendKeys.GetExpires(font);

				// The key is centered on the first line's BytesPerRead, plus a quarter of the
				// padding base.
				double startY = lines == null || lines.Count == 0 ? labelRect.Top : (labelRect.Top + (lines[0].BytesPerRead - legendSize.Width) / 2 + FnDo16 * ArrayAccess / 4);

				// A key width of 8 gives a shift of 27.2 when TestIfContext holds for the chart
				// options, and 16 otherwise.
				double legendShift = MockDataReader.TestIfContext(SystemLogger[chartOptionsIndex])? (19.2 + legendSize.Width) : (legendSize.Width + legendSize.Width);

				labelRect.Offset(legendShift, 0);
				frameRect.Offset(legendShift, 0);

				textRect = new TUIRectangle(textRect.Left + legendShift, textRect.Top, textRect.Width, textRect.Height);

				for (int i = 0; i < xPositions.Length; i++)
				{
					xPositions[i] = xPositions[i] + legendShift;
				}

				TUIRectangle shiftedRect = labelRect;
				// Shifting right may push the label past YRepeat again, so it is moved back
				// inside.
				MoveInsideChart(shiftedRect, ref labelRect, ref frameRect, ref textRect, ref xPositions, ref yPositions, ref moved);

				// The key sits legendShift to the left of the label's final left edge.
				_legendKeys.Initialize2(labelRect.Left - legendShift, startY, legendSize.Width, new PropertyCase(series, point), 19.2);			
			}

			// The frame is drawn before the text, so the text lies on top.
			DrawLabelFrame(frameRect, frameLabel, textRotation);

			if (!useFixedRect)
			{
				// Clearing the colour makes DrawLabelText use the theme or TextColor instead of a
				// colour from the number format.
				if (SystemLogger[chartOptionsIndex].ChartType == TChartType.Pie)
				{
                    labelColor = TUIColor.Empty;
                }

				// Under rotation, the clip is NLogLogger's bounding box turned about the label
				// center.
				TUIRectangle clipRect = isRotated ? TryFindColumn(origin, NLogLogger, sinAngle, cosAngle) : NLogLogger;

                DrawLabelText(label, frameRect, frameRect, clipRect, hAlign, vAlign, textRotation, textSize, lines, font, decoration, justification, xPositions, yPositions, labelColor);
			}

			if (isRotated)
			{
				Nominator.AsNotFound();
			}

			// A leader line is drawn only for manually placed labels or for automatic labels that
			// were repositioned; effects change a copy of the rectangle, not labelRect.
			if (dataPoint != null && dataPoint.Chars)
			{
				TUIRectangle lineRect = labelRect;
				if (!IsAutoPosition(label.LabelOptions.Position) || repositioned)
				{
					if ((effect1 != null && effect1.ModifierTable) ||
						(effect2 != null && effect2.ModifierTable))
					{
						if (!position.SubClassMaps && !position.Reserved2)
						{
							_labelEffects.PrimitiveTypes(effect1, effect2, ref lineRect, ref xPositions, ref yPositions, lines, sinText, cosText);
						}
					}

					DrawLeaderLine(effect1, effect2, dataPoint, lineRect, moved, placedLabels, chartBounds);
				}
			}
		}

		/// <summary>
		/// Bounding box of the rectangle turned about its own center.
		/// </summary>
		public static TUIRectangle AwaitInForEach(TUIRectangle rect, double sin, double cos)
		{
			return TryFindColumn(new TPointF(rect.Left + rect.Width / 2, rect.Top + rect.Height / 2), rect, sin, cos);
		}		

		/// <summary>
		/// Evaluates a rotated rectangle, when a label has been rotated, and returns the bounding box for that rectangle.
		/// </summary>
		/// <param name="center"></param>
		/// <param name="rect"></param>
		/// <param name="sin"></param>
		/// <param name="cos"></param>
		/// <returns></returns>
		public static TUIRectangle TryFindColumn(TPointF center, TUIRectangle rect, double sin, double cos)
		{
			// All four corners are needed because any of them can be extreme after rotation. With
			// sin 1 and cos 0, a 4 by 2 box becomes 2 by 4 about the same center.
			TPointF topLeft = RotatePoint(sin, cos, rect.Location, center);
			TPointF bottomRight = RotatePoint(sin, cos, rect.BottomRight, center);
			TPointF bottomLeft = RotatePoint(sin, cos, new TPointF(rect.Left, rect.Bottom), center);
			TPointF topRight = RotatePoint(sin, cos, new TPointF(rect.Right, rect.Top), center);

			return TUIRectangle.FromLTRB(Math.Min(Math.Min(Math.Min(topLeft.X, bottomRight.X), bottomLeft.X), topRight.X),
				Math.Min(Math.Min(Math.Min(topLeft.Y, bottomRight.Y), bottomLeft.Y), topRight.Y),
				Math.Max(Math.Max(Math.Max(topLeft.X, bottomRight.X), bottomLeft.X), topRight.X),
				Math.Max(Math.Max(Math.Max(topLeft.Y, bottomRight.Y), bottomLeft.Y), topRight.Y));
		}

		private static TPointF RotatePoint(double sin, double cos, TPointF point, TPointF center)
		{
			double dx = point.X - center.X;
			double dy = point.Y - center.Y;
			// The point is turned back by the angle the canvas turns; with sin 0 and cos 1 it stays
			// where it is.
			return new TPointF(center.X + dx * cos - dy * sin, center.Y + dx * sin + dy * cos);
		}

		private void DrawLabelText(TDataLabel label, TUIRectangle textRect, TUIRectangle frameRect, TUIRectangle clipRect, THFlxAlignment hAlign, TVFlxAlignment vAlign,
            double textRotation, TUISize textSize, AARole lines, TUIFont font, TUITextDecoration decoration, ToolBarLabel justification, double[] xPositions, double[] yPositions, TUIColor color)
        {
			// An empty colour falls back to the theme's Dark1, replaced by the label's TextColor
			// only when that is a solid fill.
			if (color.IsEmpty)
			{
				color = ListenPrefixes.GetColorTheme(TThemeColor.Dark1).ToColor(ListenPrefixes);
				if (label.TextOptions != null && label.TextOptions.TextColor != null)
				{
					TSolidFill fill = label.TextOptions.TextColor.Fill.GetFill(ListenPrefixes) as TSolidFill;
					if (fill != null)
						color = fill.Color.ToColor(ListenPrefixes);
				}
			}


			Nominator.ExceptionTest2();
			// frameRect serves as the text rectangle; the caller passes it for both.
			GeocodePoint.CollapseLines(ListenPrefixes, Nominator, Inflight, ArrayAccess, GroupSelection, textRect, clipRect, textRect, frameRect, 0, hAlign, vAlign, textRotation, color, new TaggerFactory(TFlxFontStyles.None), textSize, lines, font, decoration, justification, xPositions, yPositions, 1);
			Nominator.AsNotFound();
        }


		//changes positions of labels from all point that don't fit in chart rectangle.
		private void MoveInsideChart(TUIRectangle bounds, ref TUIRectangle labelRect, ref TUIRectangle frameRect, ref TUIRectangle textRect, ref double[] xPositions, ref double[] yPositions, ref bool moved)
		{

			// bounds is a copy, so every test uses the original rectangle. If it is wider than
			// YRepeat, both horizontal shifts apply: with YRepeat 0 to 100 and bounds -10 to 120,
			// the label moves by +10 and then -20, ending with its right edge at 100.
			if (bounds.X < YRepeat.X)
			{
				double shift = YRepeat.X - bounds.X;
				textRect.X += shift;
				OffsetAll(xPositions, shift);
				labelRect.X += shift;
				frameRect.X += shift;
				moved = true;
			}


			if (bounds.Y < YRepeat.Y)
			{
				double shift = YRepeat.Y - bounds.Y;
				textRect.Y += shift;
				OffsetAll(yPositions, shift);
				labelRect.Y += shift;
				frameRect.Y += shift;
				moved = true;
			}

			if (bounds.Right > YRepeat.Right)
			{
				double shift = bounds.Right - YRepeat.Right;
				textRect.X -= shift;
				labelRect.X -= shift;
				frameRect.X -= shift;
				OffsetAll(xPositions, -shift);				
                moved = true;
			}



			if (bounds.Bottom > YRepeat.Bottom)
			{
				double shift = bounds.Bottom - YRepeat.Bottom;
				textRect.Y -= shift;
				labelRect.Y -= shift;
				frameRect.Y -= shift;
				OffsetAll(yPositions, -shift);
				moved = true;
			}
		}

		/// <summary>
		/// Shifts every value in place; positions must be shifted together with the rectangles they
		/// belong to.
		/// </summary>
		private void OffsetAll(double[] values, double offset)
		{
			for (int i = 0; i < values.Length; i++)
			{
				values[i] += offset;
			}
		}

		/// <summary>
		/// AutoPie and Automatic are the only positions that allow fallback placement and collision
		/// shifts.
		/// </summary>
		private bool IsAutoPosition(TDataLabelPosition labelPosition)
        {
			return labelPosition == TDataLabelPosition.AutoPie || labelPosition == TDataLabelPosition.Automatic;
		}

		/// <summary>
		/// Computes the frame from the unanchored rectangle, then moves rect by the anchor. offsetX
		/// is chosen so that labelRect.Left + offsetX equals the new rect.X. For example, rect.X
		/// 100, label width 40 and hFactor 0.25 move rect.X to 90.
		/// </summary>
		private void CalcLabelRect(ref TUIRectangle rect, Input1CheckerA hAnchor, CV_CFL_CODE vAnchor, double hFactor, double vFactor, TVFlxAlignment vAlign, bool layoutFlag, 
            NodeType textRuns, bool vertical, double sin, double cos, TUISize textSize, AARole lines, ref CorTokenType hJustify, TChartContext vJustify, 
            out double[] xPositions, out double[] yPositions, out TUIRectangle labelRect, out TUIRectangle frameRect, out double offsetX, out double offsetY)
        {
            frameRect = GeocodePoint.WriteHeader(out xPositions, out yPositions, textRuns, vJustify, ref hJustify, 0, 0, rect, 0, textSize, layoutFlag, vertical, 0, 0, lines, ListenPrefixes.Linespacing, vAlign, false);

			// The padding is added before the rotated box is taken, so it rotates with the text.
			frameRect.Inflate(FnDo16 * ArrayAccess / 2, FnDo16 * ArrayAccess / 4);

			labelRect = AwaitInForEach(frameRect, sin, cos);

			offsetX = 0;
            switch (hAnchor)
			{
				// ChunkEdge places the label's right edge on the anchor, and ClosesExprs centers
				// it.
				case Input1CheckerA.ChunkEdge:
					offsetX = rect.Left - labelRect.Left - labelRect.Width;
					rect.X = rect.X - labelRect.Width;
					break;
				case Input1CheckerA.ClosesExprs:
					offsetX = rect.Left - labelRect.Left - labelRect.Width / 2;
					rect.X = rect.X - labelRect.Width / 2;
					break;
				default:
					offsetX = rect.Left - labelRect.Left - labelRect.Width * hFactor;
					rect.X = rect.X - labelRect.Width * hFactor;
					break;
			}

			offsetY = 0;
            switch (vAnchor)
			{
				// Parrot places the label's bottom on the anchor, and Critical centers it; any
				// other value uses vFactor.
				case CV_CFL_CODE.Parrot:
					offsetY = rect.Top - labelRect.Top - labelRect.Height;
					rect.Y = rect.Y - labelRect.Height;
					break;
				case CV_CFL_CODE.Critical:
					offsetY = rect.Top - labelRect.Top - labelRect.Height / 2;
					rect.Y = rect.Y - labelRect.Height / 2;
					break;
				default:
					offsetY = rect.Top - labelRect.Top - labelRect.Height * vFactor;
					rect.Y = rect.Y - labelRect.Height * vFactor;
					break;
			}
		}

        //This checks that all 4 corners of the rectangle are inside the angle range seen from the point.
        public static bool MatchLastAndBr(TUIRectangle rect, double x, double y, double unused, double minAngle, double maxAngle)
        {
            // A corner equal to the point counts as outside, so a rectangle touching the point
            // fails.
            if (!IsInAngleRange(x, y, rect.Left, rect.Top, minAngle, maxAngle))
                return false;
            if (!IsInAngleRange(x, y, rect.Right, rect.Top, minAngle, maxAngle))
                return false;
            if (!IsInAngleRange(x, y, rect.Left, rect.Bottom, minAngle, maxAngle))
                return false;
            if (!IsInAngleRange(x, y, rect.Right, rect.Bottom, minAngle, maxAngle))
                return false;

            return true;
        }

        private static bool IsInAngleRange(double x0, double y0, double x, double y, double minAngle, double maxAngle)
		{
			if (x0 == x && y0 == y)
			{
				return false;
			}
            // Atan2 gives radians, so both limits are radians and are strict bounds.
            double angle = NormalizeAngle(Math.Atan2(y - y0, x - x0), minAngle, maxAngle);
			return angle > minAngle && angle < maxAngle;
		}

		private static double NormalizeAngle(double angle, double minAngle, double maxAngle)
		{
			// Wraps the angle by whole turns toward the range. With 0 to π/2, -π/4 becomes 7π/4
			// and then back to -π/4, which stays out of range.
			double result = angle;
			while (result < minAngle)
			{
				result = result + 2 * Math.PI;
			}
			while (result > maxAngle)
			{
				result = result - 2 * Math.PI;
			}
			return result;
		}

		private void DrawLabelFrame(TUIRectangle frameRect, TDataLabel frameLabel, double textRotation)
		{
			// The brush and pen come from the label's Frame and are disposed after the single
			// rectangle is drawn.
			using (TUIBrush brush = LineStart.TestRemove(Nominator, ListenPrefixes, frameRect, frameLabel.Frame, TUIColor.Empty, StringExpr.SubStructInfo))
			using (TUIPen pen = LineStart.GetStartLine(frameLabel.Frame, TUIColor.Empty, StringExpr.SubStructInfo))
			{
				Nominator.AssertPoint(pen, brush, frameRect.X, frameRect.Y, frameRect.Width, frameRect.Height);
			}
		}

		/// <summary>
		/// Squared distance, used only for comparisons, so no square root is needed.
		/// </summary>
		private static double DistanceSquared(TPointF p1, TPointF p2)
		{
			return (p1.X - p2.X) * (p1.X - p2.X) +
				(p1.Y - p2.Y) * (p1.Y - p2.Y);
		}

		/// <summary>
		/// Builds two candidate ends: the middle of the left or right side facing the point, and
		/// the middle of the top or bottom side. Each bend sits 5 units toward the point, clamped
		/// between side and point. A label spanning the point's X yields no side candidate.
		/// </summary>
		private void DrawLeaderLine(FavoriteSite effect1, FavoriteSite effect2, JsPack dataPoint, TUIRectangle labelRect, bool moved, ConversionAux placedLabels, TUIRectangle chartBounds)
		{
            TPointF sidePoint = TPointF.Empty;
            TPointF sideBend = TPointF.Empty;

            TPointF edgePoint = TPointF.Empty;
            TPointF edgeBend = TPointF.Empty;

			// This may move the data point's ValuesOnlyMask onto a side of its AttributeCount
			// rectangle before any distance is measured.
			AdjustLeaderLineOrigin(dataPoint, labelRect, chartBounds);

			if (labelRect.Left > dataPoint.ValuesOnlyMask.X)
			{
				sidePoint = new TPointF(labelRect.Left, (labelRect.Top + labelRect.Bottom) / 2);
				sideBend = new TPointF(sidePoint.X - 5, sidePoint.Y);
				sideBend.X = ClampLeaderPoint(dataPoint.ValuesOnlyMask.X, sidePoint.X, sideBend.X);
			}
			if (labelRect.Right < dataPoint.ValuesOnlyMask.X)
			{
				sidePoint = new TPointF(labelRect.Right, (labelRect.Top + labelRect.Bottom) / 2);
				sideBend = new TPointF(sidePoint.X + 5, sidePoint.Y);
				sideBend.X = ClampLeaderPoint(dataPoint.ValuesOnlyMask.X, sidePoint.X, sideBend.X);
			}
			if (labelRect.Top > dataPoint.ValuesOnlyMask.Y) 
			{
				edgePoint = new TPointF((labelRect.Right + labelRect.Left) / 2, labelRect.Top);
				edgeBend = new TPointF(edgePoint.X, edgePoint.Y - 5);
				edgeBend.Y = ClampLeaderPoint(dataPoint.ValuesOnlyMask.Y, edgePoint.Y, edgeBend.Y);
			}
			if (labelRect.Bottom < dataPoint.ValuesOnlyMask.Y)
			{
				edgePoint = new TPointF((labelRect.Right + labelRect.Left) / 2, labelRect.Bottom);
				edgeBend = new TPointF(edgePoint.X, edgePoint.Y + 5);
				edgeBend.Y = ClampLeaderPoint(dataPoint.ValuesOnlyMask.Y, edgePoint.Y, edgeBend.Y);
			}

			TPointF endPoint;
			TPointF bendPoint;
			// Empty marks a missing candidate; with neither candidate, no line is drawn.
			if (sidePoint == TPointF.Empty)
			{
				if (edgePoint == TPointF.Empty)
					return;

				endPoint = edgePoint;
				bendPoint = edgeBend;
			}
			else if (edgePoint != TPointF.Empty)
			{
				// The candidate crossing fewer placed labels wins, and a tie goes to the one
				// closer to the point.
				int sideCrossings = placedLabels.Asymmetric(sidePoint, dataPoint.ValuesOnlyMask);
				int edgeCrossings = placedLabels.Asymmetric(edgePoint, dataPoint.ValuesOnlyMask);

				if (sideCrossings < edgeCrossings)
				{
					endPoint = sidePoint;
					bendPoint = sideBend;
				}
				else if (sideCrossings > edgeCrossings)
				{
					endPoint = edgePoint;
					bendPoint = edgeBend;
				}
				else if (DistanceSquared(sidePoint, dataPoint.ValuesOnlyMask) < DistanceSquared(edgePoint, dataPoint.ValuesOnlyMask))
				{
					endPoint = sidePoint;
					bendPoint = sideBend;
				}
				else
				{
					endPoint = edgePoint;
					bendPoint = edgeBend;
				}
			}
			else
			{
				endPoint = sidePoint;
				bendPoint = sideBend;
			}

			// The bend is used only when the point is farther from it than the end is. A point 100
			// away with the bend 5 from the end uses it.
			bool useBend = DistanceSquared(dataPoint.ValuesOnlyMask, bendPoint) > DistanceSquared(bendPoint, endPoint);

			// 196 is 14 squared, so an unmoved label within 14 * ArrayAccess of its point gets no
			// line; at ArrayAccess 1, a distance of 13 draws nothing.
			if (!moved && DistanceSquared(endPoint, dataPoint.ValuesOnlyMask) < (196 * ArrayAccess * ArrayAccess))
			{
				return;
			}

			// An end inside the point's own AttributeCount rectangle draws nothing.
			if (dataPoint.AttributeCount.Contains(endPoint, 0))
			{
				return;
			}

			using (TUIPen pen = LineStart.DoImpersonate(dataPoint.ButtonReset, StringExpr.DomainExtended, true))
			{
				// The line always starts at the data point and has 2 or 3 points.
				TPointF[] linePoints = new TPointF[useBend? 3 : 2];
				linePoints[0] = dataPoint.ValuesOnlyMask;
				if (useBend)
				{
					linePoints[1] = bendPoint;
					linePoints[2] = endPoint;
				}
				else
				{
					linePoints[1] = endPoint;
				}
				
                _labelEffects.WaitForExit(effect1, effect2, pen, linePoints);
			}
		}

		//Divides a rectangle with 4 sides and gets a point on the side where it center intersects.
        private void AdjustLeaderLineOrigin(JsPack dataPoint, TUIRectangle labelRect, TUIRectangle chartBounds)
		{
			// Acts only when AttributeCount is set and Underline is true. It changes
			// ValuesOnlyMask on the shared dataPoint, so later reads see the new origin.
			if (dataPoint.AttributeCount == TUIRectangle.Empty)
				return;
			if (!dataPoint.Underline)
				return;

			TPointF center = new TPointF((labelRect.Left + labelRect.Right) / 2, (labelRect.Top + labelRect.Bottom) / 2);
			// First pass: the label center lies beyond a side, and that side equals the
			// chartBounds value it is tested against; the first match wins.
			if (center.Y <= dataPoint.AttributeCount.Top && dataPoint.AttributeCount.Top == chartBounds.Y)
			{
				dataPoint.ValuesOnlyMask = new TPointF((dataPoint.AttributeCount.Left + dataPoint.AttributeCount.Right) / 2, dataPoint.AttributeCount.Top);
				return;
			}
			if (center.Y >= dataPoint.AttributeCount.Bottom && dataPoint.AttributeCount.Bottom == chartBounds.Height)
			{
				dataPoint.ValuesOnlyMask = new TPointF((dataPoint.AttributeCount.Left + dataPoint.AttributeCount.Right) / 2, dataPoint.AttributeCount.Bottom);
				return;
			}
			if (center.X <= dataPoint.AttributeCount.Left && dataPoint.AttributeCount.Left == chartBounds.X)
			{
				dataPoint.ValuesOnlyMask = new TPointF(dataPoint.AttributeCount.Left, (dataPoint.AttributeCount.Top + dataPoint.AttributeCount.Bottom) / 2);
				return;
			}
			if (center.X >= dataPoint.AttributeCount.Right && dataPoint.AttributeCount.Right == chartBounds.Width)
			{
				dataPoint.ValuesOnlyMask = new TPointF(dataPoint.AttributeCount.Right, (dataPoint.AttributeCount.Top + dataPoint.AttributeCount.Bottom) / 2);
				return;
			}

			// Second pass: the label center lies on that half of the rectangle, with the same side
			// tests.
			if (center.Y <= (dataPoint.AttributeCount.Top + dataPoint.AttributeCount.Bottom) / 2 && dataPoint.AttributeCount.Top == chartBounds.Y)
			{
				dataPoint.ValuesOnlyMask = new TPointF((dataPoint.AttributeCount.Left + dataPoint.AttributeCount.Right) / 2, dataPoint.AttributeCount.Top);
				return;
			}
			if (center.Y >= (dataPoint.AttributeCount.Top + dataPoint.AttributeCount.Bottom) / 2 && dataPoint.AttributeCount.Bottom == chartBounds.Height)
			{
				dataPoint.ValuesOnlyMask = new TPointF((dataPoint.AttributeCount.Left + dataPoint.AttributeCount.Right) / 2, dataPoint.AttributeCount.Bottom);
				return;
			}
			if (center.X <= (dataPoint.AttributeCount.Left + dataPoint.AttributeCount.Right) / 2 && dataPoint.AttributeCount.Left == chartBounds.X)
			{
				dataPoint.ValuesOnlyMask = new TPointF(dataPoint.AttributeCount.Left, (dataPoint.AttributeCount.Top + dataPoint.AttributeCount.Bottom) / 2);
				return;
			}
			if (center.X >= (dataPoint.AttributeCount.Left + dataPoint.AttributeCount.Right) / 2 && dataPoint.AttributeCount.Right == chartBounds.Width)
			{
				dataPoint.ValuesOnlyMask = new TPointF(dataPoint.AttributeCount.Right, (dataPoint.AttributeCount.Top + dataPoint.AttributeCount.Bottom) / 2);
				return;
			}
			
		}


		/// <summary>
		/// Keeps value between pointValue and edgeValue in either order. With point X 100 and label
		/// left 103, the bend at 98 becomes 100.
		/// </summary>
		private double ClampLeaderPoint(double pointValue, double edgeValue, double value)
		{
			if (pointValue < edgeValue)
			{
				if (value > edgeValue)
					return edgeValue;
				if (value < pointValue)
					return pointValue;
			}
			else
			{
				if (value > pointValue)
					return pointValue;
				if (value < edgeValue)
					return edgeValue;
			}

			return value;
		}

		/// <summary>
		/// Must be called before drawing with a new canvas, because every drawing call reads
		/// Nominator and _labelEffects.
		/// </summary>
		internal void OnFrameEnter(OrderStatus canvas, ColorsFixture labelEffects)
		{
			Nominator = canvas;
			_labelEffects = labelEffects;
		}

		/// <summary>
		/// NLogLogger sets default label sizes, clamps collision shifts and gives the text clip.
		/// </summary>
		internal void GetIndex(TUIRectangle bounds)
		{
			NLogLogger = bounds;
		}
	}
}

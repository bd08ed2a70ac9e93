/*
 * Works out and draws the per-point parts of a chart series: markers and bubbles, straight or
 * smoothed connecting lines, error bars, drop lines and high-low lines. DrawDataPoints walks the
 * scaled points and gets each point's pen, brush and size from ReadUndefined for markers or
 * GetBubbleBrushAndPen for bubbles. ReadUndefined layers marker options from a series-wide level,
 * then CaptionText, then ClassProps, and falls back to default colors when none is set. Bubble
 * sizes come from FindMaxBubbleValue, ConvBubblePercentToFactor and CalcBubbleD, and GetMarkerRect
 * turns a size into a square around the point. DrawWhiteGapLine builds curve control points
 * through CreateStraightLineSpline, and UpdateMinMax keeps per-index extremes in a Reversible
 * object shared across calls.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Render {
	internal partial class ClassOverrides: LoggedEndpoint 
	{
		/// <summary>
		/// Writes pen and brush only when options is non-null, so callers must set them to null
		/// first, as ReadUndefined does. A line is drawn unless a line is present and HasLine is
		/// false, and a fill is made unless FillStyleType is None.
		/// </summary>
		private void CreateMarkerPenAndBrush(TUIRectangle wholeRectangle, int subId, ChartSeriesMarkerOptions options, TChartMarkerType markerType, bool allValues, ref TUIPen pen, ref TUIBrush brush, int styleIndex) 
		{
			if (options != null)
			{
				if (options.LineFormat == null || options.LineFormat.Line == null || options.LineFormat.Line.HasLine)
				{
					if (options.AutomaticLineColors || options.LineFormat == null)
						pen = TestCreateNull(EmptyStream, subId, allValues, RunnerRaw, CurrentHi, styleIndex);
					else
						pen = ProjectFields(EmptyStream, options.LineFormat, FakeTimer.IntOff, CurrentHi, false, RunnerRaw);
				}
				else
					pen = null;

				if (options.Fill == null || (options.Fill.FillStyleType != TFillStyleType.None))
				{
					if (options.AutomaticFillColors)
					{
						// With automatic fill colors, only marker types accepted by IndexOfKey get
						// a brush, and its color index is shifted by FillColorOffset.
						if (IndexOfKey(markerType))
							brush = NoReturnValue(EmptyStream, subId + FillColorOffset(allValues), allValues, CurrentHi, styleIndex);
						else
							brush = null;
					}
					else
						brush = DockBar.EnsureCapacity(wholeRectangle, GlobalAlias, EmptyStream, options.Fill, RunnerRaw, QueryLastText);
				}
				else
					brush = null;
			}
		}

		/// <summary>
		/// Shifts automatic fill color indexes by 8 when allValues is false; for example subId 3
		/// becomes 11, while with allValues it stays 3.
		/// </summary>
		private int FillColorOffset(bool allValues)
		{
			if (allValues) return 0;
			return 8;
		}

		private void DrawDataPoints(DynamicLoader r, TUIRectangle clipRect, TUIRectangle plotRect, TChartOptions[] copyOfOptions, FlexCel.Core.ChartSeries serie, TChartOptions origOptions, TPointF[] m, NLogger xScale, NLogger yScale, bool[] isHiddenMark, bool allValues, ChartBubbleSeries bubbleSerie, double totalWeight)
		{
			TChartOptions opts = copyOfOptions[serie.ChartOptionsIndex];
			// The current clip is saved so the finally block can restore it after the non-bubble
			// clip is set.
			TUIRectangle prevClip = r.Syncpoint.IsEditable;
				
			if (opts.ChartType != TChartType.Bubble)
				r.Syncpoint.SearchMulti(CreateBinding(r.MasterColumn));

			try
			{
				// Points that are hidden or fall outside clipRect are skipped, so nothing is drawn
				// for them.
				for (int i = 0; i < m.Length; i++)
				{
					if (isHiddenMark != null && isHiddenMark[i])
						continue;

					if (!clipRect.Contains(m[i], RunnerRaw))
						continue;

					Quoted fidx = new Quoted(serie.SeriesNumber, i);
					Native32 options = Isflat32.FindCombiner(opts, fidx.UrlResolver, serie);

					TUIPen pen;
					TUIBrush brush;
					TUIBrush tq = null;
					double minmDist;
					TChartMarkerType markerType;
					TUISize imageSize;
					if (opts.ChartType == TChartType.Bubble)
					{
						// For bubbles, the smaller side of the clip rectangle is the reference
						// diameter that bubble sizes scale from.
						double p = Math.Min(clipRect.Width, clipRect.Height);
						markerType = TChartMarkerType.Circle;
						imageSize = new TUISize(0, 0);
						ChartSeriesOptions ns = JumpLine2(origOptions.SeriesOptions, serie.Options, serie.SeriesNumber);
						bool is3D = ns != null && ns.MiscOptions != null && ns.MiscOptions.Bubbles3D;
						// Bubbles are always circles with no image; Bubbles3D from the merged
						// series options decides whether a highlight brush is also made.
						GetBubbleBrushAndPen(options, origOptions, m[i], (TScatterChartOptions)opts, bubbleSerie, totalWeight, i, p, is3D, out pen, out brush, out tq, out minmDist);
					}
					else
						ReadUndefined(options, origOptions.SeriesOptions, serie, fidx, allValues, m[i], -1d, opts.ChangeColorsOnEachSeries, out pen, out brush, out minmDist, out markerType, out imageSize);

					// The pen, brush and highlight brush are disposed after each point is drawn; a
					// using block skips any that are null.
					using (pen)
					using (brush)
					using (tq)
						TestUnixEpoch(r, m[i], minmDist, markerType, imageSize, pen, brush, tq, xScale, yScale, RunnerRaw);
				}
			}
			finally
			{
				// Restores the saved clip even when drawing throws, matching the condition under
				// which it was changed.
				if (opts.ChartType != TChartType.Bubble)
					r.Syncpoint.SearchMulti(prevClip);
			}
		}

		/// <summary>
		/// Builds the 3D bubble highlight: a path gradient over the bubble square, centered 30% in
		/// from the top-left corner, with half-transparent white at both ends of the blend and
		/// faint dark in the middle.
		/// </summary>
		private TUIBrush GetFinalBrush(TUIRectangle r)
		{
			TPointF center = new TPointF(r.Left + r.Width * 0.3, r.Top + r.Height * 0.3);
			TUIPathGradientBrush xx = TUIPathGradientBrush.PushAll(false, r, center);
			TUIColorBlend cb = new TUIColorBlend(3);
			cb[0] = new TUIGradientStop(0, TUIColor.FromArgb(128, 255, 255, 255));
			cb[1] = new TUIGradientStop(.5, TUIColor.FromArgb(50, 0, 0, 0));
			cb[2] = new TUIGradientStop(1, TUIColor.FromArgb(128, 255, 255, 255));
			xx.InterpolationColors = cb;
			return xx;
		}

		/// <summary>
		/// Finds the largest bubble value, not a sum; non-double entries are ignored. Negatives
		/// count by absolute value only when ShowNegativeBubbles is set, and otherwise can never
		/// beat the starting 0. It returns 0 when there is no usable data, and CalcBubbleD then
		/// yields 0 for every bubble.
		/// </summary>
		private static double FindMaxBubbleValue(ChartBubbleSeries bubbleSerie, TChartOptions opts)
		{
			double totalWeight = 0;
			if (bubbleSerie != null && bubbleSerie.DataValues != null && opts is TScatterChartOptions)
			{
				foreach (object w in bubbleSerie.DataValues)
				{
					if (w is double)
					{
						double d = (double)w;
						if (d < 0 && ((TScatterChartOptions)opts).ShowNegativeBubbles)
							d = -d;

						if (d > totalWeight)
							totalWeight = d;
					}
				}
			}
			return totalWeight;
		}

		/// <summary>
		/// Turns a size into a square centered on p with side size / 20; for example size 100 gives
		/// half-width 2.5 and a 5 by 5 square.
		/// </summary>
		private TUIRectangle GetMarkerRect(double size, TPointF p)
		{
			double t = size / 40;
			return new TUIRectangle(p.X - t, p.Y - t, t * 2, t * 2);
		}

		/// <summary>
		/// All outputs start as null or 0, so a missing index or a non-double value ends with no
		/// pen, no brush and a zero size.
		/// </summary>
		private void GetBubbleBrushAndPen(Native32 options, TChartOptions opts, TPointF p, TScatterChartOptions scatterOptions, ChartBubbleSeries bubbleSerie, double totalWeight, int idx, double markerDiameter, bool is3D, out TUIPen pen, out TUIBrush brush, out TUIBrush lightBrush, out double minmDist)
		{
			pen = null;
			brush = null;
			lightBrush = null;
			minmDist = 0;
			if (bubbleSerie == null || bubbleSerie.DataValues == null || idx >= bubbleSerie.DataValues.Length)
				return; //no data.

			double v = 0;
			if (bubbleSerie.DataValues[idx] is double)
				v = (double)bubbleSerie.DataValues[idx];

			minmDist = CalcBubbleD(v, ConvBubblePercentToFactor(scatterOptions.BubblePercentRatio, markerDiameter, 20.0),
				totalWeight, scatterOptions.BubbleSizeType, scatterOptions.ShowNegativeBubbles);
			// A zero size means the bubble is not shown, so no pen or brush is created.
			if (minmDist == 0) return;

			NotFullLine(options, opts, p, scatterOptions, out pen, out brush, out lightBrush, minmDist, v, is3D);
		}

		/// <summary>
		/// Scales the reference diameter by the percent ratio; at 100% with a max size of 20 the
		/// factor is 20 / 4.4, about 4.545 times the diameter. After GetMarkerRect divides by 20
		/// this makes the largest bubble about 0.227 of the reference diameter across.
		/// </summary>
		private static double ConvBubblePercentToFactor(int percent, double markerDiameter, double bubbleMaxSize)
		{
			double d = 4.4;
			return ((double)percent / 100) / d * bubbleMaxSize * markerDiameter;
		}

		internal override void NotFullLine(Native32 options, TChartOptions opts, TPointF p, TScatterChartOptions scatterOptions, out TUIPen pen, out TUIBrush brush, out TUIBrush whiteBrush, double bubbleSize, double bubbleValue, bool is3D)
		{
			pen = null;
			brush = null;
			whiteBrush = null;

			if (options.CaptionText == null && options.ClassProps == null && opts == null) 
				return; //no markers on any of the levels. no need to continue.

			TUIRectangle r = GetMarkerRect(bubbleSize, p);

			// A bubble counts as negative only when negatives are shown and its value is below
			// zero; that flag is passed on to the brush.
			bool isNegative = scatterOptions.ShowNegativeBubbles && bubbleValue < 0;
			brush = PostJson(GlobalAlias, EmptyStream, r, opts, opts.SeriesOptions, options.CaptionText, options.ClassProps, options.ModifierNone, CurrentHi, options.ProgramStart, isNegative);

			pen = ValidateSecret(opts, opts.SeriesOptions, options.CaptionText, options.ClassProps, options.ModifierNone, true, options.ProgramStart);

			// A negative bubble with no pen gets a thin black outline when FillType accepts its
			// brush.
			if (isNegative && pen == null && FillType(brush)) pen = TUIPen.Create(Colors.Black, 0.5);

			if (is3D) whiteBrush = GetFinalBrush(r);
		}

		/// <summary>
		/// Scales the bubble relative to the largest value. For example, with value 4, max 16 and
		/// ratio R, area sizing gives R * sqrt(0.25) = 0.5R, while other sizing types give R *
		/// 0.25. Zero values, a zero max and negatives that are not allowed all give 0.
		/// </summary>
		private double CalcBubbleD(double bubbleSize, double bubblePercentRatio, double maxBubbleValue, TBubbleSizeType bubbleSizeType, bool allowNegative)
		{
			if (bubbleSize == 0 || maxBubbleValue == 0) return 0;

			if (bubbleSize < 0)
			{
				if (!allowNegative) return 0;
				bubbleSize = -bubbleSize;
			}

			switch (bubbleSizeType)
			{
				case TBubbleSizeType.None:
					return 0;
				case TBubbleSizeType.BubbleSizeIsArea:
					return bubblePercentRatio * Math.Sqrt(bubbleSize / maxBubbleValue);
				default:
					return bubblePercentRatio * (bubbleSize / maxBubbleValue);
			} 
		}

		internal override void ReadUndefined(Native32 options, ChartSeriesOptions specialOptions, FlexCel.Core.ChartSeries serie, Quoted fidx, bool allValues, TPointF p, double realX, bool changeColors, out TUIPen pen, out TUIBrush brush, out double minMarkerDistance, out TChartMarkerType markerType, out TUISize imageSize)
		{
			pen = null;
			brush = null;
			minMarkerDistance = 100;
			imageSize = new TUISize(0, 0);

			// The marker shape index comes from fidx.UrlResolver only when Isflat32.Months and
			// changeColors are both true, and from fidx.MediaElement otherwise.
			int markerIndex = Isflat32.Months && changeColors ? fidx.UrlResolver : fidx.MediaElement;

			markerType = ReadNormal(markerIndex);

			if (options.CaptionText == null && options.ClassProps == null && specialOptions == null) return; //no markers on any of the levels. no need to continue.

			// Default size from the line width: with a width of 1 this is (1 * 2 + 3) * 20 = 100,
			// which GetMarkerRect turns into a 5 by 5 square.
			if (options.CaptionText == null)
				minMarkerDistance = (GetMarkerLineWidth(allValues, specialOptions) * 2 + 3) * 20;
			else
				minMarkerDistance = (GetMarkerLineWidth(allValues, options.CaptionText) * 2 + 3) * 20;

			ChartSeriesMarkerOptions markerOptions = null;

			// The series-wide level may set the size and image size, but it can only switch the
			// shape off. m1 is a scratch value, so only a None result from it is copied into
			// markerType.
			if (specialOptions != null && specialOptions.MarkerOptions != null)
			{	
				markerOptions = specialOptions.MarkerOptions;

				TChartMarkerType m1 = TChartMarkerType.Circle;
				ProcessMarkerOptions(markerOptions, ref m1, ref minMarkerDistance, ref imageSize);
				if (m1 == TChartMarkerType.None) 
					markerType = TChartMarkerType.None;
			}

			// CaptionText and then ClassProps are applied after the series-wide level, so later
			// levels override earlier ones. markerOptions ends as the last level that defines
			// marker options, and its colors are used.
			if (options.CaptionText != null && options.CaptionText.MarkerOptions != null)
			{
				markerOptions = options.CaptionText.MarkerOptions;
				ProcessMarkerOptions(markerOptions, ref markerType, ref minMarkerDistance, ref imageSize);
			}

			if (options.ClassProps != null && options.ClassProps.MarkerOptions != null)
			{
				markerOptions = options.ClassProps.MarkerOptions;
				ProcessMarkerOptions(markerOptions, ref markerType, ref minMarkerDistance, ref imageSize);
			}

			// No level defines marker options, so default colors are used, and the size is
			// recomputed from CaptionText's line width.
			if (markerOptions == null)
			{
				CreateTheDefaultBrushAndPen(options, allValues, out pen, out brush, out minMarkerDistance, markerType);
				return;
			}

			if (markerType == TChartMarkerType.None) return;
			// A non-negative realX is scaled by 20 to match the minMarkerDistance unit; the -1
			// from DrawDataPoints keeps minMarkerDistance.
			double w = realX < 0 ? minMarkerDistance : realX * 20;
			CreateMarkerPenAndBrush(GetMarkerRect(w, p), options.ModifierNone, markerOptions, markerType, allValues, ref pen, ref brush, options.ProgramStart);
		}

		/// <summary>
		/// Only positive sizes override the inherited ones. The shape is replaced unless the
		/// options are automatic and give None, in which case the inherited shape stays.
		/// </summary>
		private void ProcessMarkerOptions(ChartSeriesMarkerOptions markerOptions, ref TChartMarkerType markerType, ref double minMarkerDistance, ref TUISize markerImageSize)
		{
			if (markerOptions.MarkerImageSize.Width > 0) markerImageSize = markerOptions.MarkerImageSize;
			if (markerOptions.MarkerSize > 0) minMarkerDistance = markerOptions.MarkerSize;
			if (!markerOptions.AutomaticShape || markerOptions.MarkerType != TChartMarkerType.None) markerType = markerOptions.MarkerType;
		}

		private void CreateTheDefaultBrushAndPen(Native32 options, bool allValues, out TUIPen pen, out TUIBrush brush, out double minMarkerDistance, TChartMarkerType markerType)
		{
			// Always makes an automatic pen; the brush exists only for marker types accepted by
			// IndexOfKey.
			pen = TestCreateNull(EmptyStream, options.ModifierNone, allValues, RunnerRaw, CurrentHi, options.ProgramStart);

			if (IndexOfKey(markerType))
				brush = NoReturnValue(EmptyStream, options.ModifierNone + FillColorOffset(allValues), allValues, CurrentHi, options.ProgramStart);
			else
				brush = null;

			minMarkerDistance = (GetMarkerLineWidth(allValues, options.CaptionText) * 2 + 3) * 20;
		}

		/// <summary>
		/// Returns the marker line width in units where a base of 12700 gives 1. Without allValues
		/// the base is 12700, and with allValues it is read from the default line parameters. An
		/// explicit line then computes its own width from that base.
		/// </summary>
		private double GetMarkerLineWidth(bool allValues, ChartSeriesOptions options)
		{
			bool hasLine = (options != null && options.LineOptions != null && options.LineOptions.Line != null);
			int baseSize = 12700;

			if (allValues)
			{
				bool r;
				TLineStyle s = hasLine ? options.LineOptions.Line.LineStyle : null;
				baseSize = TShapeLine.ReadParameters(EmptyStream, LeafTypeServer.GetTheType(FakeTimer.CommandBus, CurrentHi), s, true, out r).Width.Value;
			}

			if (hasLine)
				return options.LineOptions.Line.GetWidth(EmptyStream, baseSize) / 12700d;

			return baseSize / 12700d;
		}

		/// <summary>
		/// Copies the inclusive range from firstValidIndex to lastValidIndex; for example 1 to 3
		/// gives a new array of 3 points. Otherwise the same array is returned uncopied.
		/// </summary>
		private static TPointF[] RemoveNansFromArray(TPointF[] scaledValues, int firstValidIndex, int lastValidIndex)
		{
			TPointF[] newScaledValues;
			if (firstValidIndex != 0 || lastValidIndex != scaledValues.Length) //not all good.
			{
				newScaledValues = new TPointF[lastValidIndex - firstValidIndex + 1];
				Array.Copy(scaledValues, firstValidIndex, newScaledValues, 0, newScaledValues.Length);
			}
			else newScaledValues = scaledValues;

			return newScaledValues;
		}

		private static void DrawWhiteGapLine(DynamicLoader r, TUIPen pen, TPointF[] m, bool[] isHiddenMark, int firstValid, int lastValid, NLogger xScale, NLogger yScale, bool allValues)
		{
			int lenValid = lastValid - firstValid + 1;
			// With allValues or two points or fewer, the valid range is drawn as a straight
			// polyline.
			if (allValues || m.Length <= 2)
			{
				if (firstValid != 0 || lastValid != m.Length - 1)
					m = RemoveNansFromArray(m, firstValid, lastValid);

				r.OnEnter1(xScale, yScale, pen, m);
			}
			else
			{
				// Each valid point takes three slots: the point itself and two control positions
				// for the segment to the next point. The last point has no segment, hence the
				// minus 2; for example 3 valid points need 7 slots.
				TPointF[] newm = new TPointF[3 * lenValid - 2];

				for (int i = firstValid; i <= lastValid; i++)
					CreateStraightLineSpline(newm, m, isHiddenMark, i, i - firstValid);

				r.CreateModel(xScale, yScale, pen, null, newm, false); 
			}
		}

		/// <summary>
		/// prev is the length of the segment from idx to idx + 1, and nextHalf and next are the
		/// chords from idx - 1 to idx + 1 and from idx to idx + 2. Each control point is offset
		/// along its chord by a factor of it.
		/// </summary>
		private static void CreateStraightLineSpline(TPointF[] newm, TPointF[] m, bool[] isHiddenMark, int idx, int newidx)
		{
			double prev = GetDistance(m, isHiddenMark, idx, idx + 1);
			double nextHalf = GetDistance(m, isHiddenMark, idx - 1, idx + 1);
			double next = GetDistance(m, isHiddenMark, idx, idx + 2);

			newm[newidx * 3] = m[idx];

			double factorBefore = 1;
			double factorAfter = 1;

			// A hidden neighbour gives distance 0, so both factors are 0 and the control points
			// sit on the points themselves.
			if (nextHalf == 0 || next == 0)
			{
				factorBefore = 0;
				factorAfter = 0;
			}
			else if (nextHalf / 6 <= prev / 2 && next / 6 <= prev / 2)
			{
				factorBefore = (idx > 0) ? 1.0 / 6 : 2.0 / 6;
				factorAfter = (idx < m.Length - 1) ? 1.0 / 6 : 2.0 / 6;
			}
			else if (nextHalf / 6 > prev / 2 && next / 6 > prev / 2)
			{
				factorBefore = prev / 2 / nextHalf;
				factorAfter = prev / 2 / next;
			}
			else if (nextHalf / 6 > prev / 2)
			{
				factorBefore = prev / 2 / nextHalf;
				factorAfter = prev / 2 / next * (next/nextHalf);
			}
			else
			{
				factorBefore = prev / 2 / nextHalf * (nextHalf/next);
				factorAfter = prev / 2 / next;
			}

			// Writes to the last point's control slots fall past the end of newm, and SafeAssign
			// drops them; for 3 points, slots 7 and 8 are skipped.
			SafeAssign(newm, newidx * 3 + 1, FixPoint(m, idx, idx + 1, idx - 1, factorBefore));
			SafeAssign(newm, newidx * 3 + 2, FixPoint(m, idx + 1, idx, idx + 2, factorAfter));
		}

		private static void SafeAssign(TPointF[] list, int index, TPointF p)
		{
			if (index < list.Length && index >= 0)
				list[index] = p;
		}

		/// <summary>
		/// Moves point mid by factor times the vector from point mid2 to point mid1, which places
		/// the control point along the tangent at mid. Out-of-range indexes are clamped to the
		/// array ends.
		/// </summary>
		private static TPointF FixPoint(TPointF[] m, int mid, int mid1, int mid2, double factor)
		{
			TPointF o1 = SafeGetAt(m, mid);
			TPointF o2 = SafeGetAt(m, mid1);
			TPointF o3 = SafeGetAt(m, mid2);

			double d1 = (o2.X - o3.X) * factor;
			double d2 = (o2.Y - o3.Y) * factor;

			o1.X += d1;
			o1.Y += d2;
			return o1;
		}

		private static TPointF SafeGetAt(TPointF[] array, int idx)
		{
			if (idx < 0) idx = 0;
			if (idx >= array.Length) idx = array.Length - 1;
			return array[idx];
		}

		/// <summary>
		/// Clamps both indexes into the array, then returns 0 if either point is hidden, which
		/// flattens the curve near gaps.
		/// </summary>
		private static double GetDistance(TPointF[] m, bool[] isHiddenMark, int idx1, int idx2)
		{
			if (idx1 < 0) idx1 = 0;
			if (idx2 < 0) idx2 = 0;
			if (idx1 >= m.Length) idx1 = m.Length - 1;
			if (idx2 >= m.Length) idx2 = m.Length - 1;
			if (isHiddenMark != null)
				if (isHiddenMark[idx1] || isHiddenMark[idx2])
					return 0;

			return Math.Sqrt(Math.Pow(m[idx1].X - m[idx2].X, 2) + Math.Pow(m[idx1].Y - m[idx2].Y, 2));
		}

		private void DrawErrorBars(TUIRectangle subRect, NLogger colScale, NLogger rowScale, DynamicLoader r, FlexCel.Core.TPointF[] m, bool[] isHiddenMark, TChartErrorBars xErrorBars, TChartErrorBars yErrorBars, int[] firstValueFlags)
		{
			if (m == null) return;
			if (xErrorBars == null && yErrorBars == null) return;

			for (int i = 0; i < m.Length; i++)
			{ //paint the error bars below the markers.
				// A negative flag marks a point with no error-bar value; otherwise the flag is the
				// index into the error values.
				if (firstValueFlags[i] < 0) continue;
				if (isHiddenMark != null && isHiddenMark[i])
					continue;

				// Pixels per unit are the rectangle width divided by the span between
				// ColumnEndTime and NLogTestUser; a zero span gives a scale of 0.
				double x = colScale.ColumnEndTime - colScale.NLogTestUser;
				double scaleX = x == 0 ? 0 : subRect.Width / x;
				DrawErrorBar(subRect.Left, colScale, rowScale, r, m[i], xErrorBars, TChartErrorBarDirection.Horizontal, firstValueFlags[i], scaleX);

				double y = rowScale.ColumnEndTime - rowScale.NLogTestUser;
				double scaleY = y == 0 ? 0 : subRect.Height / y;
				// The vertical scale is negated, so in the StdDev case a value equal to
				// rowScale.ColumnEndTime lands at subRect.Top and smaller values land lower.
				DrawErrorBar(subRect.Top, colScale, rowScale, r, m[i], yErrorBars, TChartErrorBarDirection.Vertical, firstValueFlags[i], -scaleY);
			}
		}

		private void DrawErrorBar(double startLine, NLogger colScale, NLogger rowScale, DynamicLoader r, TPointF p, TChartErrorBars errorBars, TChartErrorBarDirection errorBarDirection, int i, double errorBarScale)
		{
			if (errorBars == null) return;
			// Only ValuesPlus is checked against i before indexing.
			if (errorBars.ValuesPlus == null || i >= errorBars.ValuesPlus.Length) return;

			using (TUIPen pen = IsRequest(errorBars.LineOptions, FakeTimer.IsLoop, false))
			{
				double val = errorBarDirection == TChartErrorBarDirection.Horizontal ? p.X : p.Y;

				// For standard deviation, the bar is centered on StdAvg mapped to screen space and
				// not on the point; the point's other coordinate is still used.
				if (errorBars.ErrorType == TChartErrorBarErrorType.StdDev)
				{
					if (errorBarDirection == TChartErrorBarDirection.Horizontal)
						val = startLine + (-colScale.NLogTestUser + errorBars.StdAvg) * errorBarScale;
					else
						val = startLine - (rowScale.ColumnEndTime - errorBars.StdAvg) * errorBarScale;
				}

				double val1 = val;
				double val2 = val;
				switch (errorBars.BarType)
				{
 					case TChartErrorBarBarType.Both:
						val1 += errorBars.ValuesPlus[i] * errorBarScale;
						val2 -= errorBars.ValuesMinus[i] * errorBarScale;
						break;
					case TChartErrorBarBarType.Plus:
						val1 += errorBars.ValuesPlus[i] * errorBarScale;
						break;
					case TChartErrorBarBarType.Minus:
						val2 -= errorBars.ValuesMinus[i] * errorBarScale;
						break;
					default:
						// Bar types other than Both, Plus and Minus draw nothing.
						return;
				}

				// A non-finite end, for example from a NaN error value, skips the whole bar.
				if (double.IsNaN(val2) || double.IsInfinity(val2)) return;
				if (double.IsNaN(val1) || double.IsInfinity(val1)) return;

				if (errorBarDirection == TChartErrorBarDirection.Horizontal)
				{
					r.TaggedError(colScale, rowScale, pen, val2, p.Y, val1, p.Y);
					if (errorBars.IsTShaped)
					{
						if (errorBars.BarType == TChartErrorBarBarType.Minus || errorBars.BarType == TChartErrorBarBarType.Both)
							r.TaggedError(colScale, rowScale, pen, val2, p.Y + 2.25, val2, p.Y - 2.25);
						if (errorBars.BarType == TChartErrorBarBarType.Plus || errorBars.BarType == TChartErrorBarBarType.Both)
							r.TaggedError(colScale, rowScale, pen, val1, p.Y + 2.25, val1, p.Y - 2.25);
					}
				}
				else
				{
					r.TaggedError(colScale, rowScale, pen, p.X, val2, p.X, val1);
					if (errorBars.IsTShaped)
					{
						if (errorBars.BarType == TChartErrorBarBarType.Minus || errorBars.BarType == TChartErrorBarBarType.Both)
							r.TaggedError(colScale, rowScale, pen, p.X + 2.25, val2, p.X - 2.25, val2);
						if (errorBars.BarType == TChartErrorBarBarType.Plus || errorBars.BarType == TChartErrorBarBarType.Both)
							r.TaggedError(colScale, rowScale, pen, p.X + 2.25, val1, p.X - 2.25, val1);
					}
				}
			}
		}

		/// <summary>
		/// Draws one line from each point to the same X at the value val on the other axis. Nothing
		/// is drawn when DropLines is null.
		/// </summary>
		private void DrawDropLines(DynamicLoader r, FlexCel.Core.TPointF[] verticalXValues, FlexCel.Core.TChartDropBars dropBars, NLogger xClient, NLogger yClient, double val)
		{
			if (dropBars.DropLines == null) return;

			using (TUIPen pen = IsRequest(dropBars.DropLines, FakeTimer.CacheMRUList, false))
			{
				for (int i = 0; i < verticalXValues.Length; i++)
				{
					r.TaggedError(xClient, yClient, pen, verticalXValues[i].X, verticalXValues[i].Y, verticalXValues[i].X, val);
				}																   
			}   
		}

		private void DrawHighLowLine(DynamicLoader r, FlexCel.Core.TPointF firstvl, FlexCel.Core.TPointF p1, FlexCel.Core.ChartLineOptions lineOptions, NLogger colScale, NLogger rowScale)
		{
			if (lineOptions == null) return;

			using (TUIPen pen = IsRequest(lineOptions, FakeTimer.InvoicePayment, false))
			{
				r.TaggedError(colScale, rowScale, pen, firstvl.X, firstvl.Y, p1.X, p1.Y);
			}			
		}

		/// <summary>
		/// A null target becomes a copy of from. A shorter target grows to from's length, and the
		/// new tail is filled from from. A longer target is left as it is.
		/// </summary>
		private static void EnsureLength(ref TPointF[] to, TPointF[] from)
		{
			if (to == null)
			{
				to = (TPointF[])from.Clone();
				return;
			}
			if (to.Length < from.Length)
			{
				TPointF[] newTo = new TPointF[from.Length];
				Array.Copy(to, 0, newTo, 0, to.Length);
				Array.Copy(from, to.Length, newTo, to.Length, from.Length - to.Length);
				to = newTo;

			}
		}

		/// <summary>
		/// Keeps, for each index across calls, the point with the smallest Y in ProjectWrite and
		/// the largest Y in ContactsCreate. A true StreamSettings entry means the stored point came
		/// from a hidden point, so the next visible point overwrites it.
		/// </summary>
		private void UpdateMinMax(TPointF[] m, Reversible status, bool[] isHiddenMark, TChartDropBars dropBars)
		{
			if (m == null || m.Length==0) return;

			if (status.StreamSettings == null)
			{
				// A first call seeds the flags from isHiddenMark, so hidden points are marked to
				// be replaced while visible ones, already copied by EnsureLength, stay.
				if (isHiddenMark == null)
					status.StreamSettings = new bool[m.Length];
				else
					status.StreamSettings = (bool[])isHiddenMark.Clone();
			}
			// Both arrays must be at least as long as m before the loop indexes them; their new
			// entries are copies of m.
			EnsureLength(ref status.ContactsCreate, m);
			EnsureLength(ref status.ProjectWrite, m);

			if (isHiddenMark != null && status.StreamSettings.Length < isHiddenMark.Length)
			{
				bool[] newreset = new bool[isHiddenMark.Length];
				Array.Copy(status.StreamSettings, 0, newreset, 0, status.StreamSettings.Length);
				status.StreamSettings = newreset;
			}

			// Padded flags are false because EnsureLength has just filled those indexes with the
			// current points.
			if (status.StreamSettings.Length < m.Length)
			{
				bool[] newreset = new bool[m.Length];
				Array.Copy(status.StreamSettings, 0, newreset, 0, status.StreamSettings.Length);
				status.StreamSettings = newreset;
			}


			status.AddMoreTask = dropBars;

			for (int i = 0; i < m.Length; i++)
			{
				if (isHiddenMark == null || !isHiddenMark[i])
				{
					if (status.StreamSettings[i] || m[i].Y < status.ProjectWrite[i].Y)
					{
						status.ProjectWrite[i].Y = m[i].Y;
						status.ProjectWrite[i].X = m[i].X;
					}
					if (status.StreamSettings[i] || m[i].Y > status.ContactsCreate[i].Y)
					{
						status.ContactsCreate[i].Y = m[i].Y;
						status.ContactsCreate[i].X = m[i].X;
					}
					status.StreamSettings[i] = false;
				 }
			}

		}
	}
}

/*
 * Lays out and draws the text labels and tick marks along one side of a chart rectangle, working
 * along the width when NativeColor is set and along the height otherwise. TestPolygon3D hands each
 * pair of UserCast entries to SansInterface, which builds an optional background brush and calls
 * GetAccessor. GetAccessor finds the cross-axis start and, for the first pass, calls AddToLog.
 * AddToLog steps through label positions, calls OfEventType for each, and records midpoints into a
 * CV_type grid (rows are label positions, columns are text lines). FindContainer then sizes that
 * grid's cells, aligns them level by level, fills backgrounds, draws the text and draws the tick
 * lines, in that order.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Render;

internal partial class NLogEvents : PortableServer
{

		#region Private Methods

		/// <summary>
		/// Computes the start and interval of the chart based on the delta.
		/// </summary>
		private static void DisplaySetting(TUIRectangle rect, UserCast info, double delta, bool forceOptions, double optionsCount, out double start, out int sign, out double interval, out double min)
		{
			// Direction is sign +1 along the width (left to right) or -1 along the height (bottom
			// to top); negating rect.Top lets AddToLog's loop test value * sign <= start for both
			// directions.
			double measure = info.NativeColor ? rect.Width : rect.Height;
			start = info.NativeColor ? rect.Right : -rect.Top;

			sign = info.NativeColor ? 1 : -1;
			min = info.NativeColor ? rect.Left : rect.Bottom;

			// Equal counts give a single label: with width 100 and Left 10, interval is 50 and min
			// becomes 60, the middle; interval then grows to 200, so the next step lands past the
			// end.
			if (info.MaxValueCount == info.Duration)
			{
                interval = sign * measure / 2;
				min += interval;
                interval *= 4;
			}
			else if (info.MaxValueCount < info.Duration || delta == 0)
			{
				// A zero interval makes AddToLog return without drawing anything.
				interval = 0;
			}
			else
			{
				double d = (info.MaxValueCount - info.Duration);
				if (forceOptions && info.Opcode)
				{
					// The usable length, with optionsCount trimmed from each end, is split into d
					// equal steps.
					interval = (sign * (measure - 2 * optionsCount)) / d ;
				}
				else
				{
					interval = (sign * delta * (measure - 2 * optionsCount)) / d;
					double mc = measure * sign;
					// Keeps the step magnitude at least measure / TailLength, whatever the sign;
					// with AddToLog's count > TailLength break this bounds the number of steps.
					// Example: measure 200, optionsCount 5, delta 1, d 10 gives 190 / 10 = 19
					// before the clamp.
					if (interval * sign < mc / TailLength * sign) interval = mc / TailLength;
				}
			}
		}

		/// <summary>
		/// Passes StartListener a segment across rect at coordinate interval: from Top to Bottom at
		/// x = interval when NativeColor is set, otherwise from Left to Right at y = interval.
		/// </summary>
		private static void Extends(TraceModule cr, TUIPen pen, TUIRectangle rect, double interval, UserCast info, UserCast info2)
		{
			if (info.NativeColor)
			{
				cr.StartListener(info, info2, pen, interval, rect.Top, interval, rect.Bottom);
			}
			else
			{
				cr.StartListener(info, info2, pen, rect.Left, interval, rect.Right, interval);
			}
		}

		private TUIBrush AddTaskTests(TUIRectangle rect, TChartPlotArea area, UserCast info)
		{
			// A null result is allowed; the caller's using block skips Dispose on null, and no
			// background is painted.
			if (info.EventReaderId == null || info.EventReaderId.BackgroundMode != TBackgroundMode.Opaque) return null;

			// An explicit label fill takes priority over the plot area's frame options.
			if (info.EventReaderId != null && info.EventReaderId.LabelFill != null) return MemberRefTable.EndGetMessage(rect, MockLog, Conflict, info.EventReaderId.LabelFill.GetFill(Conflict), EscapeChar, null);
			return CanBuildFrom(MockLog, Conflict, rect, area.ChartFrameOptions, TUIColor.Empty, InsideBehavior.PrettyPrinter);
		}

		private void TestPolygon3D(TraceModule cr, TUIRectangle rect, TUIRectangle clip, JsonException format, UserCast[] displayData, UserCast[] sd, TChartPlotArea area, bool isFirst, bool measureEmpties)
		{
			// Called twice with the arrays swapped, so each array is drawn once as primary with
			// the other as partner; sd must be at least as long as displayData and the reverse.
			SansInterface(cr, rect, clip, format, area, sd, displayData, isFirst, measureEmpties);
			SansInterface(cr, rect, clip, format, area, displayData, sd, isFirst, measureEmpties);

		}

		/// <summary>
		/// Returns the cross-axis coordinate where labels start, and sets side and isLow from the
		/// label placement. interval receives the same coordinate, unless RemoveBehavior moves it
		/// to an edge of rect.
		/// </summary>
		private static double IsErrorHandled(TUIRectangle rect, UserCast info, UserCast info2, out bool side, out bool isLow, out double interval)
		{
			side = true;
			if (info2.Startsym)
			{
				side = false;
				double startVal2 = info.NativeColor ? rect.Top : rect.Right;
				isLow = side;
				interval = RemoveBehavior(rect, info, startVal2, ref side);
				return startVal2;
			}
			
			double mClusterInterval = info2.Duration;

			//We removed the lines between clusters. Readapt mClusterInterval
			if (info2.ReceiveQueue != null && FindField(info2)) mClusterInterval -= .5;	

			// Fraction along the cross axis, 0 when LastMouseClick equals NameBytes. The division
			// is floating point, so a zero denominator yields infinity or NaN; GetAccessor checks
			// for both.
			double jump = info2.LastMouseClick == info2.NameBytes ? 0 : (info2.DefaultOffset - mClusterInterval) / (info2.MaxValueCount - info2.Duration);
			double startValTemp = info.NativeColor ? rect.Top : rect.Left;
			// Example: Bottom 300, Height 200, WorkingSet 10, jump 0.5 gives 300 - 180 * 0.5 + 10
			// = 220.
			double startVal = info.NativeColor ? rect.Bottom - (rect.Height - info2.WorkingSet * 2) * jump + info2.WorkingSet : rect.Left + (rect.Width - info2.WorkingSet * 2) * jump - info2.WorkingSet;
			// Clamps to Top or Left. NaN compares false here and passes through unchanged.
			if (startVal < startValTemp) startVal = startValTemp;
			// isLow is taken before RemoveBehavior can change side, so it reflects the computed
			// side, not the forced one.
			isLow = side;
			interval = RemoveBehavior(rect, info, startVal, ref side);
			return startVal;
		}

		/// <summary>
		/// LowEnd and HighEnd force side and return the matching edge of rd. None, NextToAxis, any
		/// other position, or no label options leave side alone and return startVal.
		/// </summary>
		private static double RemoveBehavior(TUIRectangle rd, UserCast info, double startVal, ref bool side)
		{

			if (info.EventReaderId != null)
			{
				switch (info.EventReaderId.LabelPosition)
				{
					case TAxisLabelPosition.None:
						break;

					case TAxisLabelPosition.NextToAxis:
						break;

					case TAxisLabelPosition.LowEnd:
						side = true;
						return info.NativeColor ? rd.Bottom : rd.Left;

					case TAxisLabelPosition.HighEnd:
						side = false;
						return info.NativeColor ? rd.Top : rd.Right;
				}
			}
			return startVal;

		}

		private void SansInterface(TraceModule cr, TUIRectangle rect, TUIRectangle clip, JsonException format, TChartPlotArea area, UserCast[] displayData, UserCast[] sd, bool isFirst, bool measureEmpties)
		{
			for (int i = 0; i < displayData.Length; i++)
			{
				// A new brush is made for each entry and disposed right after that entry is drawn.
				using (TUIBrush brush = AddTaskTests(clip, area, displayData[i])) GetAccessor(cr, rect, clip, format, displayData[i], sd[i], brush, isFirst, measureEmpties, false);
			}
		}

		private void GetAccessor(TraceModule cr, TUIRectangle rect, TUIRectangle clip, JsonException format, UserCast info, UserCast info2, TUIBrush brush, bool isFirst, bool measureEmpties, bool forceTickRef)
		{

			if (!info.PlaceHolder1) return;

			double interval;
			bool side;
			bool isLow;
			double jump = IsErrorHandled(clip, info, info2, out side, out isLow, out interval);
			// Stops before any measuring or drawing when the start value is unusable.
			if (double.IsNaN(jump) || double.IsInfinity(jump)) return;

			TUIFont font = format.IsSendBlocked(info.BeforeStop.Font, EscapeChar);
			TUITextDecoration style = ExcelFont.ConvertTextDecoration(info.BeforeStop.Font);

			// Measures a fixed text in the label font; its height is passed on as the label line
			// height.
			TUISize ml = cr.SetStrictMode(HomeView.CbProlog, font, null);

			if (!info.TagSet && measureEmpties)
			{
				CreateFunc(cr, clip, info, info2, jump);
				BeginProperty(cr, clip, info, info2, jump, ml.Height, isLow, info.WorkingSet, Conflict.OptionsDates1904);
			}

			double lineThickness = info.BorderFrame; 
			if (info.Alignment4 && !info.SentBytesTotal) lineThickness = 1;
			// A zero line thickness ends here. The optional CreateFunc and BeginProperty calls
			// above have already run.
			if (lineThickness == 0 ) return;

			// Only the first pass draws labels and ticks; the earlier steps run on every pass.
			if (isFirst)
			{
				AddToLog(cr, rect, clip, format, info, info2, brush, lineThickness, interval, interval, side, font, style, ml, forceTickRef);
			}
		}

		/// <summary>
		/// last, current and col are passed by ref to OfEventType on every step, so state carries
		/// from one label to the next.
		/// </summary>
		private void AddToLog(TraceModule cr, TUIRectangle area, TUIRectangle clip, JsonException format, UserCast info, UserCast info2, TUIBrush backgroundBrush, double thickness, double jump, double interval, bool side, TUIFont font, TUITextDecoration style, TUISize labelSize, bool screen)
		{
			string last = "";
			string current = "";

			TUIColor col = TUIColor.Empty;  //just to avoid warning. It will be set later.

			// changed is true when exactly one of side and info2.SdkVersion is set.
			bool changed = side ^ info2.SdkVersion;

			DisplaySetting(clip, info, thickness, false, info.WorkingSet, out var start, out var sign, out var interval2, out var min);

            // Also rejects a step whose sign disagrees with the direction, which would otherwise
            // never reach the loop end.
            if (double.IsNaN(interval2) || double.IsInfinity(interval2) || interval2 == 0 || Math.Sign(interval2) != Math.Sign(sign)) return;

			double extra = 0;
			if (info.LastMouseClick > info.NameBytes)
			{
				if (info.SentBytesTotal)
				{
					extra = info.WorkingSet * sign;
				}
				else if (info.ReceiveQueue != null && FindField(info))
				{
					extra = info.WorkingSet * sign;
				}
			}


			// extra shifts the first position by WorkingSet in the direction of travel.
			double value = min + extra;

			CV_type[,] row;
			bool err = IsError(info, thickness, min, out row);
			// Mirrors value around min, so the first midpoint (minLast + value) / 2 is min itself.
			// Example: min 10, extra 5 gives value 15, minLast 5, midpoint 10.
			double minLast = 2 * min - value;

			// Paired with PushNS in the finally block; the early return inside the loop still runs
			// it.
			cr.AssignSeats();
			try
			{
				int count = 0;
				// ButtonAuto is a tolerance past the end. With sign -1 the test reads value >=
				// rect.Top - ButtonAuto.
				while ((value) * sign <= start + ButtonAuto)
				{
					double nextVal = HasLineInfo(ref clip, info, thickness, info.WorkingSet, Conflict.OptionsDates1904, sign, interval2, min + extra, count + 1, info.ReqTimedOut, false);

					double offset = info.Offset;

					// w is the last column index of LanguageRow, so TestIsPixel covers every
					// column but the last. It is -1 when there is no label grid.
					int w = info.LanguageRow == null ? 0 : info.LanguageRow.GetLength(1) - 1;
					if (!err) w = -1;
					OfEventType(cr, format, area, clip, info, info2, backgroundBrush, jump, side, font, style, labelSize, value, count, w, thickness, nextVal - value, ref last, ref current, ref col, screen);

					if (info.Offset != offset) return; //The graph was expanded, distorting the sizes, so it doesn't worth to continue with 
														//err alignment. On the next run it will do it anyway.
					if (err) TestIsPixel(info, w, count, row, minLast, value);

					count++;
					minLast = value;
					value = nextVal;

					// Stops after TailLength + 1 steps even if the end has not been reached.
					if (count > TailLength) break;
				}

				FindContainer(clip, interval, side, changed, info, info2, cr, row, format, area, labelSize, font, backgroundBrush, style);

			}
			finally
			{
				cr.PushNS();
			}
		}

		private void FindContainer(TUIRectangle rect, double interval, bool notHighLow, bool notChanged, UserCast info, UserCast info2, TraceModule cr, CV_type[,] row, JsonException format, TUIRectangle clip, TUISize labelSize, TUIFont font, TUIBrush brush, TUITextDecoration style)
		{
			// With no label grid only the per-step drawing in AddToLog happens.
			if (row == null) return;

			VisitTag(rect, notHighLow, notChanged, info, info2, cr, row, format, clip, labelSize, font);

			FindMember(notChanged, info.NativeColor, row, font, labelSize);

			// Backgrounds are filled before OnCollapsing draws the text, so the text ends up on
			// top.
			TestSelectMany(info, clip, cr, row, brush);

			OnCollapsing(font, style, clip, format, cr, row, info.NativeColor);

			DoDecompile(rect, notChanged, info, info2, cr, row, interval);
		}

		/// <summary>
		/// Turns each positioned cell into a full rectangle. Its length runs to the next positioned
		/// cell or rect's far edge, found by MiDarkGreen. Its thickness comes from laying out the
		/// text.
		/// </summary>
		private void VisitTag(TUIRectangle rect, bool notHighLow, bool notChanged, UserCast info, UserCast info2, TraceModule cr, CV_type[,] row, JsonException format, TUIRectangle clip, TUISize labelSize, TUIFont font)
		{
			for (int i = 0; i < row.GetLength(0); i++)
			{
				// The last column is skipped here and in the loops below, matching the w bound
				// used when positions were recorded.
				for (int k = 0; k < row.GetLength(1) - 1; k++)
				{
					if (i < row.GetLength(0) && !string.IsNullOrEmpty(row[i, k].NoGrip))
					{
						if (info.NativeColor)
						{
							if (row[i, k].IntentPrefix.Left != 0) //e1Max.Left was calculated
							{
								row[i, k].IntentPrefix.Width = MiDarkGreen(info.NativeColor, rect, row, i, k).Left - row[i, k].IntentPrefix.Left;
								// The preferred size comes from the configured value on the high
								// or low side, or else the matching edge of rect.
								double componentPreferedSize = info.ConditionFalse.DateTimeRange != null ? info.ConditionFalse.DateTimeRange.Value : rect.Bottom;
								if (!notHighLow)
								{
									componentPreferedSize = info.ConditionFalse.ChainLinks != null ? info.ConditionFalse.ChainLinks.Value : rect.Top;
								}

								HomeView oper;
								var newClip = CompareBinding(cr, format, clip, info, info2, componentPreferedSize, font, labelSize, row[i, k].IntentPrefix.Left, notChanged, 1, 0, row[i, k].IntentPrefix.Width, row[i, k].NoGrip, 0, false, out oper, out row[i, k].ClusterDnsEnv, out row[i, k].LazyStorage, out row[i, k].Params);


								MessageHeader col = MessageHeader.Splorg;
								if (newClip.Width > 0 && newClip.Height > 0)
								{
									TUIRectangle rd = TUIRectangle.Empty;
									rd = SourceObject.GroupContains(out row[i, k].Tinfo, out row[i, k].Screen, oper, PosterizePixel.V10aVersion, ref col, 0, 0, newClip, 0, row[i, k].ClusterDnsEnv, false, false, 0, 1, row[i, k].LazyStorage, Conflict.Linespacing, TVFlxAlignment.top, false);

									row[i, k].EmptyBuffer = TestOrNull(info, notHighLow, labelSize, rd, rd, ref row[i, k].Tinfo, ref row[i, k].Screen);
									row[i, k].EmptyBuffer = MockIBots(cr, info, info2, row[i, k].EmptyBuffer, row[i, k].LazyStorage, 0, 1, ref row[i, k].Tinfo, ref row[i, k].Screen);

									row[i, k].IntentPrefix.Y = row[i, k].EmptyBuffer.Y;
									// Only the thickness taken from the text layout is copied
									// back; the position and length set above are kept.
									row[i, k].IntentPrefix.Height = row[i, k].EmptyBuffer.Height;
								}

							}
						}

						else
						{
							if (row[i, k].IntentPrefix.Bottom != 0) //e1Max.Bottom was calculated
							{
								// Labels run upward, so the height is this Bottom minus the next
								// label's Bottom, and Y is moved up by that height.
								row[i, k].IntentPrefix.Height = -MiDarkGreen(info.NativeColor, rect, row, i, k).Bottom + row[i, k].IntentPrefix.Bottom;
								row[i, k].IntentPrefix.Y -= row[i, k].IntentPrefix.Height;
								double componentPreferedSize = info.ConditionFalse.SchemaChngd != null ? info.ConditionFalse.SchemaChngd.Value : rect.Left;
								if (!notHighLow)
								{
									componentPreferedSize = info.ConditionFalse.LocalHost != null ? info.ConditionFalse.LocalHost.Value : rect.Right;
								}

								HomeView oper;
								var newClip = CompareBinding(cr, format, clip, info, info2, componentPreferedSize, font, labelSize, row[i, k].IntentPrefix.Top, notChanged, 1, 0, row[i, k].IntentPrefix.Height, row[i, k].NoGrip, 90, false, out oper, out row[i, k].ClusterDnsEnv, out row[i, k].LazyStorage, out row[i, k].Params);

								MessageHeader col = MessageHeader.Poly1Idx;

								if (newClip.Width > 0 && newClip.Height > 0)
								{

									// Text is laid out rotated 90 degrees for labels that run
									// along the height.
									TUIRectangle rd = SourceObject.GroupContains(out row[i, k].Tinfo, out row[i, k].Screen, oper, PosterizePixel.StartedDialog, ref col, 0, 90, newClip, 0, row[i, k].ClusterDnsEnv, false, false, 1, 0, row[i, k].LazyStorage, Conflict.Linespacing, TVFlxAlignment.center, false);
									row[i, k].EmptyBuffer = TestOrNull(info, notHighLow, labelSize, rd, rd, ref row[i, k].Tinfo, ref row[i, k].Screen);
									row[i, k].EmptyBuffer = MockIBots(cr, info, info2, row[i, k].EmptyBuffer, row[i, k].LazyStorage, 1, 0, ref row[i, k].Tinfo, ref row[i, k].Screen);
									row[i, k].IntentPrefix.X = row[i, k].EmptyBuffer.Left;
									row[i, k].IntentPrefix.Width = row[i, k].EmptyBuffer.Width;
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Stacks label levels from the last text column down to column 0. Each level gets the
		/// largest thickness among its cells, and then moves outward by the sum of earlier levels
		/// plus a gap.
		/// </summary>
		private void FindMember(bool notHighLow, bool yChanged, CV_type[,] row, TUIFont font, TUISize labelSize)
		{
			double pos = 0;

			// The gap is the label height less two font metrics from MockLog.
			double mLabelFrequency = labelSize.Height - MockLog.AddUsing(font) - MockLog.UpdateFoldings(font);
			for (int k = row.GetLength(1) - 2; k >= 0; k--)
			{
				double maxHeight = 0;
				for (int i = 0; i < row.GetLength(0); i++)
				{
					if (i < row.GetLength(0) && !string.IsNullOrEmpty(row[i, k].NoGrip))
					{
						if (yChanged)
						{
							if (row[i, k].IntentPrefix.Height > maxHeight) maxHeight = row[i, k].IntentPrefix.Height;
						}
						else
						{
							if (row[i, k].IntentPrefix.Width > maxHeight) maxHeight = row[i, k].IntentPrefix.Width;
						}
					}
				}

				for (int i = 0; i < row.GetLength(0); i++)
				{
					if (i < row.GetLength(0) && !string.IsNullOrEmpty(row[i, k].NoGrip))
					{
						if (yChanged)
						{
							// notHighLow selects the direction in which later levels are pushed.
							double move = notHighLow ? pos : -pos;

							row[i, k].EmptyBuffer.Height = maxHeight;
							row[i, k].EmptyBuffer.Y += move;
							row[i, k].IntentPrefix.Height = maxHeight;
							SourceObject.StripNamespace(ref row[i, k].IntentPrefix, row[i, k].Tinfo, row[i, k].Screen, 0, move);
						}
						else
						{
							double move = notHighLow ? pos : -pos;

							row[i, k].EmptyBuffer.Width = maxHeight;
							row[i, k].EmptyBuffer.X -= move;
							row[i, k].IntentPrefix.Width = maxHeight;
							SourceObject.StripNamespace(ref row[i, k].IntentPrefix, row[i, k].Tinfo, row[i, k].Screen, -move, 0);
						}
					}
				}

				if (maxHeight > 0)
				{
					// Empty levels add no offset. Example: thicknesses 12 then 10 with gap 2 give
					// offsets 0 and 14.
					pos += maxHeight + mLabelFrequency;
				}
			}
		}

		private void TestSelectMany(UserCast info, TUIRectangle clip, TraceModule cr, CV_type[,] row, TUIBrush brush)
		{
			for (int k = row.GetLength(1) - 2; k >= 0; k--)
			{
				for (int i = 0; i < row.GetLength(0); i++)
				{
					CV_type t = row[i, k];
					if (i < row.GetLength(0) && !string.IsNullOrEmpty(t.NoGrip))
					{
						SerializeEnum(cr, clip, info, brush, row[i, k].EmptyBuffer);
					}
				}
			}
		}

		private void OnCollapsing(TUIFont font, TUITextDecoration style, TUIRectangle rect, JsonException format, TraceModule cr, CV_type[,] row, bool notSideMeasure)
		{
			for (int k = row.GetLength(1) - 2; k >= 0; k--)
			{
				for (int i = 0; i < row.GetLength(0); i++)
				{
					CV_type t = row[i, k];
					if (i < row.GetLength(0) && !string.IsNullOrEmpty(t.NoGrip))
					{
						var rd = t.IntentPrefix;

						double angle = notSideMeasure ? 0 : 90;
						//now draw the label
						THFlxAlignment horiz = notSideMeasure ? THFlxAlignment.center : THFlxAlignment.left;
						TVFlxAlignment vert = notSideMeasure ? TVFlxAlignment.top : TVFlxAlignment.center;

						// IsDeleted and PutContentType are paired by try/finally, so the second
						// runs even if drawing throws.
						MockLog.IsDeleted();
						try
						{
							SourceObject.GetConnection(Conflict, cr.GoodXri, format, EscapeChar, TypeIdentity, t.IntentPrefix, rect, rd, t.IntentPrefix, 0, horiz, vert, angle, t.StartCol, new GetQuery(TFlxFontStyles.None), t.ClusterDnsEnv, t.LazyStorage, font, style, t.Params, t.Tinfo, t.Screen, 1);
						}
						finally
						{
							MockLog.PutContentType();
						}
					}
				}
			}
		}

		private void DoDecompile(TUIRectangle rect, bool notHighLow, UserCast info, UserCast info2, TraceModule cr, CV_type[,] row, double interval)
		{
			// Cross-axis position where every tick line starts.
			double opposedMinPos = cr.ItemQuestion1(info, info2, interval, !info.NativeColor);
			// Ticks are keyed by exact coordinate so labels sharing an edge draw one line.
			HashSet<double> hsDrawnTicks = new HashSet<double>();

			using (TUIPen tickPen = ErrorInImport(info.CodeWrite))
			{
				for (int k = 0; k < row.GetLength(1) - 1; k++)
				{
					for (int i = 0; i < row.GetLength(0); i++)
					{
						if (i < row.GetLength(0) && !string.IsNullOrEmpty(row[i, k].NoGrip))
						{
							if (info.NativeColor)
							{
								double sidePos = cr.ItemQuestion1(info, info2, row[i, k].IntentPrefix.Left, true);
								if (!hsDrawnTicks.Contains(sidePos))
								{
									hsDrawnTicks.Add(sidePos);
									double pos1 = opposedMinPos;
									// Each tick runs from opposedMinPos to the label's near or far
									// edge, depending on notHighLow.
									double pos2 = notHighLow ? row[i, k].IntentPrefix.Bottom : row[i, k].IntentPrefix.Top;

									cr.GoodXri.Positive(tickPen, sidePos, pos1, sidePos, pos2);
								}
							}
							else
							{
								double sidePos = cr.ItemQuestion1(info, info2, row[i, k].IntentPrefix.Bottom, false);
								if (!hsDrawnTicks.Contains(sidePos))
								{
									hsDrawnTicks.Add(sidePos);
									double pos1 = opposedMinPos;
									double pos2 = notHighLow ? row[i, k].IntentPrefix.Left : row[i, k].IntentPrefix.Right;

									cr.GoodXri.Positive(tickPen, pos1, sidePos, pos2, sidePos);
								}
							}
						}
					}
					// After column 0, ticks are also drawn at both ends of rect. They reach the
					// first positioned cell's edge, found by MiDarkGreen from row 1.
					if (k == 0)
					{
						//paint starting point.
						TUIRectangle e1Max = MiDarkGreen(info.NativeColor, rect, row, 0, 0);
						if (info.NativeColor)
						{
							double pos2 = notHighLow ? e1Max.Bottom : e1Max.Top;
							double pos1 = opposedMinPos;
							if (!hsDrawnTicks.Contains(rect.Left))
							{
								cr.GoodXri.Positive(tickPen, rect.Left, pos1, rect.Left, pos2);
								hsDrawnTicks.Add(rect.Left);
							}

							if (!hsDrawnTicks.Contains(rect.Right))
							{
								cr.GoodXri.Positive(tickPen, rect.Right, pos1, rect.Right, pos2);
								hsDrawnTicks.Add(rect.Right);
							}
						}
						else
						{
							double pos2 = notHighLow ? e1Max.Left : e1Max.Right;
							double pos1 = opposedMinPos;
							if (!hsDrawnTicks.Contains(rect.Top))
							{
								cr.GoodXri.Positive(tickPen, pos1, rect.Top, pos2, rect.Top);
								hsDrawnTicks.Add(rect.Top);
							}

							if (!hsDrawnTicks.Contains(rect.Bottom))
							{
								cr.GoodXri.Positive(tickPen, pos1, rect.Bottom, pos2, rect.Bottom);
								hsDrawnTicks.Add(rect.Bottom);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Searches rows after rangeName, and in each row the columns from fromWix down to 0, for
		/// the first cell with text and a recorded position. With none found it returns a zero-size
		/// rectangle at the far corner of area.
		/// </summary>
		private TUIRectangle MiDarkGreen(bool notSideMeasure, TUIRectangle area, CV_type[,] row, int rangeName, int fromWix)
		{
			for (int i = rangeName + 1; i < row.GetLength(0); i++)
			{
				for (int k = fromWix; k >= 0; k--)
				{
					if (!IsPrimType(row[i, k], notSideMeasure))
					{
						return row[i, k].IntentPrefix;
					}
				}
			}

			if (notSideMeasure) return new TUIRectangle(area.Right, area.Bottom, 0, 0);
			return new TUIRectangle(area.Left, area.Top, 0, 0);
		}

		/// <summary>
		/// True means the cell is skipped: it has no text, or its coordinate is still 0, which
		/// counts as not yet positioned.
		/// </summary>
		private bool IsPrimType(CV_type e1, bool horizontal)
		{
			if (string.IsNullOrEmpty(e1.NoGrip)) return true;
			if (horizontal && e1.IntentPrefix.Left == 0) return true;
			if (!horizontal && e1.IntentPrefix.Top == 0) return true;
			return false;
		}

		private void TestIsPixel(UserCast info, int lines, int colCount, CV_type[,] row, double minLast, double e1)
		{
			// Records in every level of label colCount the midpoint between the previous step and
			// this one as the label's start coordinate. Cells beyond the grid's row count are
			// ignored.
			for (int i = 0; i < lines; i++)
			{
				if (colCount < row.GetLength(0) && !string.IsNullOrEmpty(row[colCount, i].NoGrip))
				{
					if (info.NativeColor)
					{
						row[colCount, i].IntentPrefix = new TUIRectangle((minLast + e1) / 2, 0, 0, 0);
					}
					else
					{
						row[colCount, i].IntentPrefix = new TUIRectangle(0, (minLast + e1) / 2, 0, 0);
					}
				}
			}
		}

		private bool IsError(UserCast info2, double jump, double min, out CV_type[,] row)
		{
			//check if there is any error.
			bool err = ComputeIndex(info2);
			row = null;
			if (err)
			{
				// The grid has LanguageRow's shape. Rows that TestTake2 rejects get no text, so
				// later passes skip them.
				row = new CV_type[info2.LanguageRow.GetLength(0), info2.LanguageRow.GetLength(1)];
				for (int i = 0; i < info2.LanguageRow.GetLength(0); i++)
				{
					for (int k = 0; k < info2.LanguageRow.GetLength(1); k++)
					{
						int textLineNo;
						if (!TestTake2(info2, i, out textLineNo))
						{
							TUIColor col;
							string txt;
							// Each cell's text and colour come from NormalizeUri, with "\n" as the
							// line separator.
							NormalizeUri(info2, i, k, "\n", jump, out col, out txt);
							row[i, k] = new CV_type() {NoGrip = txt, StartCol = col};
						}
					}
				}
			}

			return err;
		}

		/// <summary>
		/// True means row s shows no label: label position None or no label options, labels hidden
		/// because the main axis has no line, or s not a multiple of the label frequency.
		/// </summary>
		private static bool TestTake2(UserCast info, int s, out int ran)
		{
			ran = 1;
			if (info.EventReaderId == null || info.EventReaderId.LabelPosition == TAxisLabelPosition.None)
			{
				return true;
			}

			if (info.CodeWrite != null)
			{
				if (info.CodeWrite.DoNotDrawLabelsIfNotDrawingAxis && (info.CodeWrite.MainAxis == null || info.CodeWrite.MainAxis.Line == null || (!info.CodeWrite.MainAxis.Line.HasLine)))
				{
					return true;
				}
			}

			if (info.ReceiveQueue != null) ran = info.ReceiveQueue.LabelFrequency;
			// Example: frequency 3 keeps rows 0, 3 and 6. A frequency of 0 or less skips none, and
			// the ran > 0 test avoids a modulo by zero.
			if (ran > 0 && s % ran != 0)
			{
				return true;
			}
			return false;
		}
		#endregion
}

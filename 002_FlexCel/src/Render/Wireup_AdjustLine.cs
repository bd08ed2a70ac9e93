/*
 * Draws bar chart series and the markers and lines that go with chart points. FindUnique walks one
 * series point by point: it turns each value into a bar rectangle along the value axis, clips it,
 * fills and frames it, and records label positions and bounds. It adds the bar's length into
 * caller-owned stack arrays and joins stacked bars with series lines. After the loop it draws
 * error bars from the collected bar ends. Process32Next resolves a point's marker type, size, pen
 * and brush, FakeMessage draws markers through ValidatePath, and GetClrType draws a straight or
 * Bezier polyline over a range of points.
 */
using System;
using System.Globalization;
using FlexCel.Core;
using FlexCel.Render;

#pragma warning disable 1591

namespace FlexCel.Render
{
	internal partial class Wireup: SecureModule 
	{
		#region Functions
		/// <summary>
		/// Draws every bar of one series, in category order, starting from ZeroPos and moving one
		/// BaseWidth per point. The point-skip array is shared by labels, bounds, series lines and
		/// error bars. DatabasePath (positive) and RawValues (negative) are stacking sums that are
		/// changed in place, so later calls see this series' lengths.
		/// </summary>
		private void FindUnique(ExcelChart XriResolver, ChartSeries UniqueColumns, int ActualSize, int IsOther, MemberIcon WholeSalePrice, TUIRectangle PlaParent, TUIRectangle StatusValue, TBarChartOptions DefaultLayout, StubAdapter IsComplex, StubAdapter LockHandler, int BlobEndpoint, double[] DatabasePath, double[] RawValues, ArraySeq_bool UnsafeToken, TUIRectangle[] CurrentVal, int NoMatches)
		{
			// Nothing is drawn when BlobEndpoint is zero or negative, or when the series has no
			// values.
			if (BlobEndpoint <= 0) return;
			if (UniqueColumns == null || UniqueColumns.DataValues == null) return;
		
			int GroupID = GroupContains(IsComplex);
			double PlotHeight;
			double PlotWidth;
			double BarWidth;
			double BaseWidth;
			double ZeroPos;
			// Licensing supplies the plot length, bar thickness, slot step and first slot position
			// as out values. A false result stops drawing for this series. PlotWidth is used as
			// the value-axis length for both bar orientations.
			if (!Licensing(StatusValue, DefaultLayout, LockHandler.NoToken, BlobEndpoint, IsOther, GroupID, out PlotWidth, out PlotHeight, out BarWidth, out BaseWidth, out ZeroPos)) return;

			double CurrentAxis = ZeroPos;
			//Bar overlap seems to calculate as the gap between vertical bars, so we don't need to divide by the number of series.
			double OverlappingWdth = ActualSize * BarWidth * (1 + DefaultLayout.BarOverlap / 100.0);

			//Lines disconected from bars in first position. 
			TPointF? LinePoint = null;
			// Error bar centres are collected only when vertical error bars with plus values
			// exist. The index array starts at -1, so a point whose bar is never drawn keeps -1.
			TPointF[] ErrorBarCenters = null;
			int[] ErrorBarCenterIndex = null;
			if (UniqueColumns.VerticalErrorBars != null && UniqueColumns.VerticalErrorBars.ValuesPlus != null)
			{
				ErrorBarCenters = new TPointF[UniqueColumns.DataValues.Length];
				ErrorBarCenterIndex = new int[ErrorBarCenters.Length];
				for (int i = 0; i < ErrorBarCenterIndex.Length; i++) ErrorBarCenterIndex[i] = -1; 
			}
			// BuildUnique[i] == true means point i is skipped by labels, bounds, series lines and
			// error bars. It starts all false when error bars exist, and is then updated for each
			// bar that is actually drawn.
			bool[] BuildUnique = ErrorBarCenters == null? null: new bool[ErrorBarCenters.Length];
			if (BuildUnique != null)
			{
				for (int i = 0; i < BuildUnique.Length; i++) BuildUnique[i] = false;
			}

			double MinValue = 0;
			//If min value is zero and it is a floating bar chart, min value will depend on the data we add to chart.
			//If chart is not floating, min value will always be zero.
			//If min value is user set, it will not depend on data series.

			if (!DefaultLayout.IsStacked() && LockHandler.NotCachedReads != 0) MinValue = LockHandler.NotCachedReads;
			// ChartMin stays in data units. When LockHandler.UriRegex is set, MinValue is replaced
			// by EndBeginClear(ChartMin), so the two can then differ.
			double ChartMin = MinValue;
			if (LockHandler.UriRegex)
			{
				if (!DefaultLayout.IsStacked() && MinValue < LockHandler.ThrowOnStop) ChartMin = LockHandler.ThrowOnStop; //not valid values for Log 0 to 1
				if (DefaultLayout.IsStacked()) ChartMin = double.Epsilon; //not valid values for Log 0 to 1
	            MinValue = LockHandler.EndBeginClear(ChartMin);
			}

			// A minimum that converts to NaN or infinity gives no usable scale, so the whole
			// series is dropped.
			if (double.IsNaN(MinValue) || double.IsInfinity(MinValue)) return;

			for (int i = 0; i < UniqueColumns.DataValues.Length; i++)
			{

				var BeginOffset = 0.0;//This is to make log start from one.
				double number = ChartMin;
				// Null values, and values for which MediaBubbling1 holds in stacked charts, count
				// as empty cells. With PlotEmptyCells.Zero they become a bar at value 0. Otherwise
				// the point is only marked as skipped, and SetMemberName creates the skip array if
				// it does not exist yet.
				if (UniqueColumns.DataValues[i] == null || (MediaBubbling1(UniqueColumns.DataValues[i]) && DefaultLayout.IsStacked()))
				{
					if (XriResolver.PlotEmptyCells == TPlotEmptyCells.Zero)
					{
						// Setting BeginOffset to -MinValue makes the linear top formula use
						// MapBsonArrayTo - 0, which places the bar end at value 0.
						BeginOffset = -MinValue;
						number = 0;
					}
					else
					{
						BuildUnique = SetMemberName(UniqueColumns, BuildUnique, i);
					}
				}
				else if (UniqueColumns.DataValues[i] is double)
				{
					// A value whose converted form is NaN or infinite is marked skipped. It is
					// then reset to the minimum, which gives a zero-length bar that still holds a
					// slot for trendlines and error bars.
					number = Convert.ToDouble(UniqueColumns.DataValues[i], CultureInfo.CurrentCulture);
					double number2 = LockHandler.EndBeginClear(number);
					if (double.IsNaN(number2) || double.IsInfinity(number2))
					{
						BuildUnique = SetMemberName(UniqueColumns, BuildUnique, i);  // just to support trendlines and errorbars. This will not paint
						number = ChartMin;
						number2 = MinValue;
					}
				  BeginOffset = number2 - MinValue;
				}
			
				// Values below ChartMin count as negative and stack on RawValues; all others stack
				// on DatabasePath. With no stack array the bar starts from offset 0.
				bool Negative = ((number < ChartMin));
				double[] StackSum = Negative ? RawValues : DatabasePath;
				double iniStack = StackSum == null ? 0 : StackSum[i];

				double bottom;
				double top;

				// With UriRegex set, the stack is added in data units before EndBeginClear maps
				// both ends. In the linear branch the stack offset is subtracted as a screen
				// distance.
				if (LockHandler.UriRegex)
				{
					bottom = (LockHandler.MapBsonArrayTo - LockHandler.EndBeginClear(iniStack + ChartMin)) * PlotWidth / (LockHandler.MapBsonArrayTo - LockHandler.UsageTypes);
					top = (LockHandler.MapBsonArrayTo - LockHandler.EndBeginClear(iniStack + number)) * PlotWidth / (LockHandler.MapBsonArrayTo - LockHandler.UsageTypes);
				}
				else
				{
					// Example: MapBsonArrayTo 10, UsageTypes 0, MinValue 0, PlotWidth 200, value 4
					// and no stack. That gives BeginOffset 4, top = (10 - 4) * 200 / 10 = 120 and
					// bottom = 200, so the bar covers 80 of the 200 units.
					bottom = (LockHandler.MapBsonArrayTo - MinValue) * PlotWidth / (LockHandler.MapBsonArrayTo - LockHandler.UsageTypes) - iniStack;
					top = (LockHandler.MapBsonArrayTo - BeginOffset - MinValue) * PlotWidth / (LockHandler.MapBsonArrayTo - LockHandler.UsageTypes) - iniStack;
				}
				// Location0 and Location1 are the two corners of the bar's value end. They are
				// taken from top before the swap below, so they stay at the value end. The series
				// line runs from the previous bar's Location0 to this bar's Location1, and their
				// midpoint becomes the label anchor.
				TPointF Location0;		
				TPointF Location1;
				if (LockHandler.NoToken)
				{
					Location0 = new TPointF(StatusValue.Right - top, StatusValue.Bottom - (CurrentAxis + OverlappingWdth + BarWidth));
					Location1 = new TPointF(Location0.X, Location0.Y + BarWidth);
				}
				else
				{
					Location0 = new TPointF(StatusValue.Left + CurrentAxis + OverlappingWdth + BarWidth, StatusValue.Top + top);
					Location1 = new TPointF(StatusValue.Left + CurrentAxis + OverlappingWdth, Location0.Y);
				}

				// After the swap, bottom >= top, so the rectangle size below is never negative.
				if (bottom < top) //Left and right, top and bottom don't mean much here since may be rotated.
				{
					double tmp = bottom;
					bottom = top;
					top = tmp;				
				}
			
				TUIRectangle RectPol;
				if (LockHandler.NoToken)
				{
					// Horizontal bars are laid out from StatusValue.Bottom upward, one slot per
					// category, with BarWidth as their thickness.
					RectPol = new TUIRectangle(StatusValue.Right - bottom, StatusValue.Bottom - (CurrentAxis + OverlappingWdth + BarWidth), bottom - top, BarWidth);
				}
				else
				{
					RectPol = new TUIRectangle(StatusValue.Left + CurrentAxis + OverlappingWdth, StatusValue.Top + top, BarWidth, bottom - top);
				}

				// Only the clipped copy is used for bounds and label placement. The unclipped
				// RectPol is what gets filled and framed, and it also gives the error bar centres.
				TUIRectangle Rect = ShowPolicy(LockHandler.NoToken, ref StatusValue, RectPol, !Negative);
				if (!RunStep2(BuildUnique, i)) LoadSymbols(DefaultLayout, Rect, CurrentVal, i);

				// UnsafeToken holds one entry per point, and index -1 holds the series-wide entry
				// that is used when a point has none.
				if (UnsafeToken != null)
				{
					ContainsADest VerticalSeriesOptions = UnsafeToken[i];
					bool CFWAction = VerticalSeriesOptions != null;
					if (!CFWAction) //There is no aspecific trendline for this series. We will use the all series one.
					{
						VerticalSeriesOptions = UnsafeToken[-1];
					}

					// No label data is written for points that are skipped or whose label is
					// deleted.
					if (VerticalSeriesOptions != null && !VerticalSeriesOptions.UpperBounds.LabelOptions.Deleted && !RunStep2(BuildUnique, i))
					{
						bool Bad_Properties;
						ChartLineOptions OrientationPortrait;
						FromObjectRaw(UnsafeToken, VerticalSeriesOptions, out Bad_Properties, out OrientationPortrait);

						// A per-point entry is updated in place. For a point without one, a new
						// entry is built from the series-wide UpperBounds and stored at index i,
						// so each point keeps its own rectangle and anchor.
						if (CFWAction)
						{					
							MakeSelection(VerticalSeriesOptions, Rect, WholeSalePrice.Proxy, PlaParent, StatusValue, LockHandler.NoToken, DefaultLayout.IsStacked(), Negative);
							VerticalSeriesOptions.GenDelimeters = IsComplex;
							VerticalSeriesOptions.Aborted = LockHandler;
							VerticalSeriesOptions.OneWayToSource = Bad_Properties;
							VerticalSeriesOptions.UserAction = OrientationPortrait;
							VerticalSeriesOptions.BulkIndex = ToStartup(Location0, Location1);
							GetNextHi(DefaultLayout, VerticalSeriesOptions, Rect, NoMatches);
						}
						else
						{
							var Sz = new ContainsADest(TUIRectangle.Empty, VerticalSeriesOptions.UpperBounds, 0, Bad_Properties, OrientationPortrait);
							MakeSelection(Sz, Rect, WholeSalePrice.Proxy, PlaParent, StatusValue, LockHandler.NoToken, DefaultLayout.IsStacked(), Negative);
							UnsafeToken.StoreElements(i, Sz);
							Sz.GenDelimeters = IsComplex;
							Sz.Aborted = LockHandler;
							Sz.BulkIndex = ToStartup(Location0, Location1);
							// This passes Sz, so the rectangle, stacking flag and count are
							// written onto the per-point entry.
							GetNextHi(DefaultLayout, Sz, Rect, NoMatches);
						}
					}
				}

				// SkipFill is decided from the series-wide options (index -1) together with this
				// point's options.
				bool SkipFill = GetDockTarget(UniqueColumns.Options[-1], UniqueColumns.Options[i], Negative);
				// ss bundles the point's style sources, which are used for both the brush and the
				// pen below.
				var ss = BaseSlashUri.WarnTest(DefaultLayout, i, UniqueColumns);
				using (TUIBrush brush = GetMappers(WholeSalePrice.SourceMember, GetPointer, RectPol, DefaultLayout, DefaultLayout.SeriesOptions, ss.Undispatched, ss.MaxDataSize, ss.ListDict, NegativeOne, ss.ExcludeRules, SkipFill))
				{
					using (TUIPen frameOV = OnClear(DefaultLayout, DefaultLayout.SeriesOptions, ss.Undispatched, ss.MaxDataSize, ss.ListDict, true, ss.ExcludeRules))
					{
						TUIPen frame = frameOV;
						if (SkipFill && frameOV == null && AddBindings(brush)) 
						{
							//Border is needed if a bar doesn't have color, because otherwise we couldn't see selection.
							frame = TUIPen.Create(Colors.Black, 0.75 * Senders);
						}
					
						// The finally block disposes only a pen created here. frameOV belongs to
						// the using block and is disposed there.
						try
						{
							// A rectangle with any non-finite edge is not drawn, and its point is
							// marked skipped.
							if (TestAsObjectId(RectPol))
							{
								if (BuildUnique != null) BuildUnique[i] = true;
							}
							else
							{
								WholeSalePrice.GetNameForSize(LockHandler, IsComplex, frame, brush, RectPol.X, RectPol.Y, RectPol.Width, RectPol.Height);
								if (ErrorBarCenters != null)
								{
									ErrorBarCenterIndex[i] = i;
									// The error bar centre is the middle of the value end: the
									// right edge for horizontal bars and the top edge for vertical
									// bars.
									if (LockHandler.NoToken) ErrorBarCenters[i] = new TPointF(RectPol.Right, RectPol.Y + RectPol.Height / 2);
									else ErrorBarCenters[i] = new TPointF(RectPol.X + RectPol.Width / 2, RectPol.Y);
									// This overwrites any earlier skip mark. For example, a value
									// that became NaN was reset to a zero-length bar, so it stays
									// skipped, while any bar with a non-zero length is cleared.
									if (BuildUnique != null) 
									{
										if (LockHandler.NoToken)
										{
											BuildUnique[i] = RectPol.Width == 0; //if we don't skip zero, error bars with value zero won't be displayed.
										}
										else
										{
											BuildUnique[i] = RectPol.Height == 0; //if we don't skip zero, error bars with value zero won't be displayed.
										}
									}
								}
							}
						}
						finally
						{
							if (!object.ReferenceEquals(frame, frameOV) && frame != null)
							{
								frame.Dispose();
							}
						}

					}
					// Series lines are drawn only in stacked charts and only once an earlier drawn
					// bar has set LinePoint.
					if (DefaultLayout != null && DefaultLayout.SeriesLines != null && LinePoint != null && DefaultLayout.IsStacked() && !RunStep2(BuildUnique, i))
					{					
						IsStale(WholeSalePrice, LinePoint.Value, Location1, DefaultLayout.SeriesLines, IsComplex, LockHandler);
					}

					// Skipped points leave LinePoint unchanged, so the next line starts at the
					// last drawn bar.
					if (!RunStep2(BuildUnique, i)) LinePoint = new TPointF(Location0.X, Location0.Y);

					// With UriRegex set, the stack grows by the value above ChartMin in data
					// units. Otherwise it grows by the bar's screen length, subtracted for
					// negative bars.
					if (StackSum != null)
					{
						if (LockHandler.UriRegex)
							StackSum[i] += number - ChartMin; 
						else
	                        if (Negative)
							StackSum[i] -= bottom - top; 
						else
							StackSum[i] += bottom - top; 
					}
					// The slot advances for every point, including skipped ones, so categories
					// stay aligned across series.
					CurrentAxis += BaseWidth;
				}
			}

			// For horizontal bars the call passes LockHandler before IsComplex and vertical before
			// horizontal error bars. For vertical bars both pairs are given in reverse order.
			if (ErrorBarCenters != null)
			{
				if (LockHandler.NoToken)	
					RespondNull(StatusValue, LockHandler, IsComplex, WholeSalePrice, ErrorBarCenters, BuildUnique, UniqueColumns.VerticalErrorBars, UniqueColumns.HorizontalErrorBars, ErrorBarCenterIndex);
				else 
					RespondNull(StatusValue, IsComplex, LockHandler, WholeSalePrice, ErrorBarCenters, BuildUnique, UniqueColumns.HorizontalErrorBars, UniqueColumns.VerticalErrorBars, ErrorBarCenterIndex);
			}
		}

		/// <summary>
		/// Stores the clipped rectangle, the stacked flag and NoMatches on a label entry. This has
		/// to run after MakeSelection, as FindUnique does.
		/// </summary>
		private static void GetNextHi(TBarChartOptions OwnerEmail, ContainsADest BoolValue, TUIRectangle IsCustom, int LocalTime)
		{
			BoolValue.Buttons = IsCustom;

			BoolValue.BeginArray = OwnerEmail.IsStacked();
			BoolValue.SendStream = LocalTime;
		}

		/// <summary>
		/// Grows one bounding box per point across series, but only in stacked charts and for an
		/// index that is in range. The stored Width and Height hold right and bottom coordinates,
		/// not sizes. The first rectangle is stored as (X, Y, Right, Bottom), and later ones are
		/// compared against those fields.
		/// </summary>
		private static void LoadSymbols(TBarChartOptions LastMember, TUIRectangle ModelResult, TUIRectangle[] OnlyFor, int BackContent)
		{
			if (LastMember.IsStacked() && BackContent >= 0 && BackContent < OnlyFor.Length)
			{
				if (OnlyFor[BackContent] == TUIRectangle.Empty)
				{
					OnlyFor[BackContent] = new TUIRectangle(ModelResult.X, ModelResult.Y, ModelResult.Right, ModelResult.Bottom);
				}
				else
				{
					if (ModelResult.Left < OnlyFor[BackContent].Left) OnlyFor[BackContent].X = ModelResult.X;
					if (ModelResult.Right > OnlyFor[BackContent].Width) OnlyFor[BackContent].Width = ModelResult.Right;
					if (ModelResult.Top < OnlyFor[BackContent].Top) OnlyFor[BackContent].Y = ModelResult.Y;
					if (ModelResult.Bottom > OnlyFor[BackContent].Height) OnlyFor[BackContent].Height = ModelResult.Bottom;
				}
			}
		}

		/// <summary>
		/// Returns the midpoint, e.g. (0, 0) and (10, 4) give (5, 2).
		/// </summary>
		private TPointF ToStartup(TPointF PreProperty, TPointF PopReceipt)
		{
			return new TPointF((PreProperty.X + PopReceipt.X) / 2, (PreProperty.Y + PopReceipt.Y) / 2);
		}

		/// <summary>
		/// Creates the skip array on first use, sized to the series' values, and ignores an index
		/// that is out of range. Callers must keep the returned array, because it may be a new one.
		/// </summary>
		private static bool[] SetMemberName(ChartSeries Conference, bool[] IntegralSets, int ToolbarOrder)
		{
			if (IntegralSets == null) IntegralSets = new bool[Conference.DataValues.Length];
			if (ToolbarOrder < IntegralSets.Length) IntegralSets[ToolbarOrder] = true;
			return IntegralSets;
		}

		/// <summary>
		/// A missing array or an index past its end means the point is not skipped.
		/// </summary>
		private bool RunStep2(bool[] SendCalls, int EmailSubject)
		{
			if (SendCalls == null || EmailSubject >= SendCalls.Length) return false;
			return SendCalls[EmailSubject];
		}

		/// <summary>
		/// Returns true when any edge of the rectangle is NaN or infinite.
		/// </summary>
		private bool TestAsObjectId(TUIRectangle SystemTitle)
		{
			if (double.IsNaN(SystemTitle.Top) || double.IsInfinity(SystemTitle.Top)) return true;
			if (double.IsNaN(SystemTitle.Bottom) || double.IsInfinity(SystemTitle.Bottom)) return true;
			if (double.IsNaN(SystemTitle.Left) || double.IsInfinity(SystemTitle.Left)) return true;
			if (double.IsNaN(SystemTitle.Right) || double.IsInfinity(SystemTitle.Right)) return true;
			return false;
		}

		/// <summary>
		/// Returns true when the brush would leave a bar invisible: no brush, a solid brush with an
		/// empty color, or a solid brush whose low 24 bits are all set (white at any alpha).
		/// Brushes that are not solid return false.
		/// </summary>
		private bool AddBindings(TUIBrush SmtpPort)
		{
			if (SmtpPort == null) return true;
			TUISolidBrush sb = SmtpPort as TUISolidBrush;
			if (sb == null) return false;
			if (!sb.Color.IsEmpty)
			{
				return (sb.Color.ToArgb() & 0xFFFFFF) == 0xFFFFFF;
			}
			return true;
		}

		/// <summary>
		/// If the bar crosses the border of the area, it is clipped to that border.
		/// </summary>
		/// <param name="AddDupTask">True for horizontal bars, false for vertical bars.</param>
		/// <param name="Smiley">The whole area.</param>
		/// <param name="IsUnrealized">Bar rect.</param>
		/// <param name="RetrieveRowKey">Which side of the area the bar is clipped at.</param>
		private static TUIRectangle ShowPolicy(bool AddDupTask, ref TUIRectangle Smiley, TUIRectangle IsUnrealized, bool RetrieveRowKey)
		{
			// Clipping applies only to bars that cross the edge. Example of a horizontal positive
			// bar: with Smiley.Left 50 and a bar at X 30, width 100, the result is X 50, width 80.
			// Smiley itself is never changed.
			TUIRectangle Rect = IsUnrealized;

			if (AddDupTask)
			{
				if (!RetrieveRowKey && Rect.Right > Smiley.Right && Rect.Left < Smiley.Right)
					Rect.Width = Smiley.Right - Rect.Left;
				if (RetrieveRowKey && Rect.Left < Smiley.Left && Rect.Right > Smiley.Left)
				{
					Rect.Width = IsUnrealized.Right - Smiley.Left;
					Rect.X = Smiley.Left;
				}
			}
			else
			{
				if (RetrieveRowKey && Rect.Bottom > Smiley.Bottom && Rect.Top < Smiley.Bottom) 
					Rect.Height = Smiley.Bottom - Rect.Top;
				if (!RetrieveRowKey && Rect.Top < Smiley.Top && Rect.Bottom > Smiley.Top) 
				{
					Rect.Height = IsUnrealized.Bottom - Smiley.Top;
					Rect.Y = Smiley.Top;
				}
			}
			return Rect;
		}
		#endregion

		#region Private Methods

		/// <summary>
		/// Draws one marker centred on NullableEnum, with a half size of ShowEmails / 40. For
		/// example, 100 gives 2.5, so a square marker is 5 by 5.
		/// </summary>
		internal static void ValidatePath(MemberIcon IsConnecting, TPointF NullableEnum, double ShowEmails, TChartMarkerType ShowRequestId, TUISize LoadedSchemas, TUIPen IsDictionary, TUIBrush HardwareId, StubAdapter Downloadurl, StubAdapter TopIntentScore, double Scheduler)
		{
			if (ShowRequestId == TChartMarkerType.None) return;

			double markerHalfSize = ShowEmails / 40;
			switch (ShowRequestId)
			{
					// The circle is a full arc from 0 to 2π, drawn with the pen and filled with
					// the brush.
					case TChartMarkerType.Circle:
					
					IsConnecting.CanBuildFrom(Downloadurl, TopIntentScore, IsDictionary, HardwareId, RegexCache.Sentiment(NullableEnum.X, NullableEnum.Y, markerHalfSize, markerHalfSize, 0, 0, 2 * Math.PI), true);
					break;

					case TChartMarkerType.Diamond:
					TPointF[] p = new TPointF[4];
					p[0] = new TPointF(NullableEnum.X - markerHalfSize, NullableEnum.Y);
					p[1] = new TPointF(NullableEnum.X, NullableEnum.Y + markerHalfSize);
					p[2] = new TPointF(NullableEnum.X + markerHalfSize, NullableEnum.Y);
					p[3] = new TPointF(NullableEnum.X, NullableEnum.Y - markerHalfSize);
					IsConnecting.StarRegister1(Downloadurl, TopIntentScore, IsDictionary, HardwareId, p);
					break;

					case TChartMarkerType.DowJones:
					IsConnecting.ContainsTime(Downloadurl, TopIntentScore, IsDictionary, NullableEnum.X, NullableEnum.Y, NullableEnum.X + markerHalfSize, NullableEnum.Y);
					break;

					// Plus, Star and X first fill the marker square with the brush, then draw
					// their strokes with the pen.
					case TChartMarkerType.Plus:
					IsConnecting.Benefits(Downloadurl, TopIntentScore, HardwareId, NullableEnum.X - markerHalfSize, NullableEnum.Y - markerHalfSize, 2 * markerHalfSize, 2 * markerHalfSize);	
					IsConnecting.ContainsTime(Downloadurl, TopIntentScore, IsDictionary, NullableEnum.X, NullableEnum.Y - markerHalfSize, NullableEnum.X, NullableEnum.Y + markerHalfSize);
					IsConnecting.ContainsTime(Downloadurl, TopIntentScore, IsDictionary, NullableEnum.X - markerHalfSize, NullableEnum.Y, NullableEnum.X + markerHalfSize, NullableEnum.Y);
					break;

					case TChartMarkerType.Square:
					IsConnecting.GetNameForSize(Downloadurl, TopIntentScore, IsDictionary, HardwareId, NullableEnum.X - markerHalfSize, NullableEnum.Y - markerHalfSize, 2 * markerHalfSize, 2 * markerHalfSize);
					break;

					case TChartMarkerType.StandardDeviation:
					IsConnecting.ContainsTime(Downloadurl, TopIntentScore, IsDictionary, NullableEnum.X - markerHalfSize, NullableEnum.Y, NullableEnum.X + markerHalfSize, NullableEnum.Y);
					break;

					case TChartMarkerType.Star:
					IsConnecting.Benefits(Downloadurl, TopIntentScore, HardwareId, NullableEnum.X - markerHalfSize, NullableEnum.Y - markerHalfSize, 2 * markerHalfSize, 2 * markerHalfSize);	
					IsConnecting.ContainsTime(Downloadurl, TopIntentScore, IsDictionary, NullableEnum.X, NullableEnum.Y - markerHalfSize, NullableEnum.X, NullableEnum.Y + markerHalfSize);
					IsConnecting.ContainsTime(Downloadurl, TopIntentScore, IsDictionary, NullableEnum.X - markerHalfSize, NullableEnum.Y - markerHalfSize, NullableEnum.X + markerHalfSize, NullableEnum.Y + markerHalfSize);
					IsConnecting.ContainsTime(Downloadurl, TopIntentScore, IsDictionary, NullableEnum.X + markerHalfSize, NullableEnum.Y - markerHalfSize, NullableEnum.X - markerHalfSize, NullableEnum.Y + markerHalfSize);
					break;

					case TChartMarkerType.X:
					IsConnecting.Benefits(Downloadurl, TopIntentScore, HardwareId, NullableEnum.X - markerHalfSize, NullableEnum.Y - markerHalfSize, 2 * markerHalfSize, 2 * markerHalfSize);	
					IsConnecting.ContainsTime(Downloadurl, TopIntentScore, IsDictionary, NullableEnum.X - markerHalfSize, NullableEnum.Y - markerHalfSize, NullableEnum.X + markerHalfSize, NullableEnum.Y + markerHalfSize);
					IsConnecting.ContainsTime(Downloadurl, TopIntentScore, IsDictionary, NullableEnum.X + markerHalfSize, NullableEnum.Y - markerHalfSize, NullableEnum.X - markerHalfSize, NullableEnum.Y + markerHalfSize);
					break;

					case TChartMarkerType.Triangle:
					TPointF[] p2 = new TPointF[3];
					p2[0] = new TPointF(NullableEnum.X - markerHalfSize, NullableEnum.Y + markerHalfSize);
					p2[1] = new TPointF(NullableEnum.X, NullableEnum.Y - markerHalfSize);
					p2[2] = new TPointF(NullableEnum.X + markerHalfSize, NullableEnum.Y + markerHalfSize);
					IsConnecting.StarRegister1(Downloadurl, TopIntentScore, IsDictionary, HardwareId, p2);
					break;

					// Image markers draw only when the brush is a texture brush. When either
					// stored dimension is 0, the image's own size in points is used. The size is
					// then scaled by Scheduler and centred on the point.
					case TChartMarkerType.Image:
					TUITextureBrush brush = HardwareId as TUITextureBrush;
					if (brush != null)
					{
						double width = LoadedSchemas.Width;
						double height = LoadedSchemas.Height;
						if (width == 0 || height == 0)
						{
							width = brush.Image.WidthInPoints;
							height = brush.Image.HeightInPoints;
						}
						width *= Scheduler;
						height *= Scheduler;
						IsConnecting.GetMvid(Downloadurl, TopIntentScore, brush.Image, NullableEnum.X - width / 2, NullableEnum.Y - height / 2, width, height);
					}
					break;
			}
		}

		/// <summary>
		/// Resolves a marker's pen and brush from its options. A line with HasLine false gives no
		/// pen, and a fill of type None gives no brush. When the options are null, both ref values
		/// are left unchanged.
		/// </summary>
		private void IsNullable(TUIRectangle IsSized, int DBDatabase, ChartSeriesMarkerOptions LastExtentSize, TChartMarkerType HttpsRequired, bool ElseBlock, 
            ref TUIPen DialogName, ref TUIBrush EndPointIndex, int StatusId)
		{
			if (LastExtentSize != null)
			{
				if (LastExtentSize.LineFormat == null || LastExtentSize.LineFormat.Line == null || LastExtentSize.LineFormat.Line.HasLine) //Automatic cases
				{
					if (LastExtentSize.AutomaticLineColors || LastExtentSize.LineFormat == null)
					{
						DialogName = Inverse(GetPointer, DBDatabase, ElseBlock, Senders, NegativeOne, StatusId);
					}
					else
					{
						DialogName = BoxArg(GetPointer, LastExtentSize.LineFormat, EditTextBox.MethodData, NegativeOne, false, Senders);
					}
				}
				else
				{
					DialogName = null;					
				}

				if (LastExtentSize.Fill == null || LastExtentSize.Fill.FillStyleType != FillStyleType.None) 
				{
					if (LastExtentSize.AutomaticFillColors) 
					{
						if (IsActive(HttpsRequired))
						{
							// Automatic fills get a brush only for marker types that IsActive
							// accepts. The color index is offset by GetDocument.
							EndPointIndex = CreateChannel(GetPointer, DBDatabase + GetDocument(ElseBlock), ElseBlock, NegativeOne, StatusId);
						}
						else
						{
							EndPointIndex = null;
						}
					}
					else
					{
						EndPointIndex = NoOpJob.MoveViewUp(IsSized, FireMethod, GetPointer, LastExtentSize.Fill, Senders, Edges);
					}
				}
				else
				{
					EndPointIndex = null;
				}

			}
		}

		/// <summary>
		/// Returns the offset that both automatic-fill callers add to the color index: 0 when the
		/// flag is true, otherwise 8.
		/// </summary>
		private int GetDocument(bool IsSubClass)
		{
			if (IsSubClass) return 0;
			return 8;
		}

		/// <summary>
		/// Draws the markers of one series. The clipping rectangle is saved, replaced with
		/// GuessType(Proxy), and restored in the finally block even if drawing throws.
		/// </summary>
		private void FakeMessage(MemberIcon RBracketToken, TUIRectangle FaultedMessage, TChartOptions[] ImageFormats, ChartSeries DefaultOffset, ChartSeriesOptions PointerAddress, TPointF[] AnyElement, StubAdapter CatchToken, StubAdapter StoreColor, bool[] NullOne, bool GuidId)
		{
			TUIRectangle LastPage = RBracketToken.SourceMember.FriendlyDate;
			RBracketToken.SourceMember.TimerTick(GuessType(RBracketToken.Proxy));
			try
			{
				for (int i = 0; i < AnyElement.Length; i++)
				{
					if (NullOne != null)
					{
						if (NullOne[i]) continue;
					}
					// Points that are skipped, or for which FaultedMessage.Contains with 1 *
					// Senders returns false, are not drawn.
					if (!FaultedMessage.Contains(AnyElement[i], 1 * Senders)) continue;

					TUIPen frame;
					TUIBrush brush;
					double markerSize;
					TChartMarkerType markerType;
					TUISize markerImageSize;
					FakeObject SeriesData = new FakeObject(DefaultOffset.SeriesNumber, i);
					var chartOptions = ImageFormats[DefaultOffset.ChartOptionsIndex];
					var ss = BaseSlashUri.WarnTest(chartOptions, SeriesData.FnDo2, DefaultOffset);
					Process32Next(ss, PointerAddress, DefaultOffset, SeriesData, GuidId, AnyElement[i], -1, chartOptions.ChangeColorsOnEachSeries, out frame, out brush, out markerSize, out markerType, out markerImageSize);
					
					try
					{
						// The pen and brush are disposed after each point whether or not drawing
						// throws.
						ValidatePath(RBracketToken, AnyElement[i], markerSize, markerType, markerImageSize, frame, brush, CatchToken, StoreColor, Senders);
					}
					finally
					{
						if (frame != null) frame.Dispose();
						if (brush != null) brush.Dispose();
					}
				}
			}
			finally
			{
				RBracketToken.SourceMember.TimerTick(LastPage);
			}
		}

		/// <summary>
		/// Builds the marker square with side NameToken / 20. For example, 100 at (10, 10) gives
		/// (7.5, 7.5, 5, 5).
		/// </summary>
		private TUIRectangle TestVarType(double NameToken, TPointF IsWrapper)
		{
			double markerHalfSize = NameToken / 40;
			return new TUIRectangle(IsWrapper.X - markerHalfSize, IsWrapper.Y - markerHalfSize, markerHalfSize * 2, markerHalfSize * 2);
		}

		/// <summary>
		/// Starts from size 100, no image size and the type from ParseTypeName. When a point has no
		/// style sources, it returns with no pen and no brush.
		/// </summary>
		internal override void Process32Next(SourceRecorder DefaultAccents, ChartSeriesOptions SectionType, ChartSeries Instagram, FakeObject ClientUsername, bool DefaultMode, TPointF UserAgent, 
            double MaxPageSize, bool SubProp, 
            out TUIPen ConstructorMap, out TUIBrush Configurates, out double ParameterCount, out TChartMarkerType IsAccessor, out TUISize RequiresSSL)
		{
			ConstructorMap = null;
			Configurates = null;
			ParameterCount = 100;	
			RequiresSSL = new TUISize(0, 0);

			int sourceIndex = BaseSlashUri.InputModelOnly && SubProp ? ClientUsername.FnDo2: ClientUsername.PssymStream;

			IsAccessor = ParseTypeName(sourceIndex);

			if (DefaultAccents.Undispatched == null && DefaultAccents.MaxDataSize == null && SectionType == null) return;

			// The base marker size comes from the line width in points: (w * 2 + 3) * 20. For
			// example, 1 pt gives 100.
			if (DefaultAccents.Undispatched == null)
				ParameterCount = (CalcLevels(DefaultMode, SectionType) * 2 + 3) * 20; 
			else
				ParameterCount = (CalcLevels(DefaultMode, DefaultAccents.Undispatched) * 2 + 3) * 20;

			// The first options layer can only turn the marker off; its shape is applied to a
			// local copy. The later layers (Undispatched, then MaxDataSize) override the type,
			// size and image size in that order.
			ChartSeriesMarkerOptions ValueOptions = null; 
			if (SectionType != null && SectionType.MarkerOptions != null)
			{
				ValueOptions = SectionType.MarkerOptions;
                var SpssInexistingFile = TChartMarkerType.Circle;
				NewEnum(ValueOptions, ref SpssInexistingFile, ref ParameterCount, ref RequiresSSL);
				if (SpssInexistingFile == TChartMarkerType.None)
				{
					IsAccessor = TChartMarkerType.None;
				}
			}

			if (DefaultAccents.Undispatched != null && DefaultAccents.Undispatched.MarkerOptions != null)
			{
				ValueOptions = DefaultAccents.Undispatched.MarkerOptions;
				NewEnum(ValueOptions, ref IsAccessor, ref ParameterCount, ref RequiresSSL);
			}
			
			if (DefaultAccents.MaxDataSize != null && DefaultAccents.MaxDataSize.MarkerOptions != null)
			{
				ValueOptions = DefaultAccents.MaxDataSize.MarkerOptions;
				NewEnum(ValueOptions, ref IsAccessor, ref ParameterCount, ref RequiresSSL);
			}
			
			// When no layer had marker options, automatic pen, brush and size are used instead.
			if (ValueOptions == null)
			{
				ShrinkCapacity(DefaultAccents, DefaultMode, out ConstructorMap, out Configurates, out ParameterCount, IsAccessor);
				return;
			}

			if (IsAccessor == TChartMarkerType.None) return;
			// A MaxPageSize of zero or more overrides the size used for the fill rectangle (times
			// 20). A negative value keeps the resolved size.
			double defaultPageSize = MaxPageSize < 0 ? ParameterCount : MaxPageSize * 20;

			IsNullable(TestVarType(defaultPageSize, UserAgent), DefaultAccents.ListDict, ValueOptions, IsAccessor, DefaultMode, ref ConstructorMap, ref Configurates, DefaultAccents.ExcludeRules);
		}

		/// <summary>
		/// Copies only an image width above 0, a size above 0, and a type unless it is an automatic
		/// None.
		/// </summary>
		private void NewEnum(ChartSeriesMarkerOptions AbsolutePath, ref TChartMarkerType RollbackCalled, ref double CancelAdjust, ref TUISize Manufacture)
		{
			if (AbsolutePath.MarkerImageSize.Width > 0)
			{
				Manufacture = AbsolutePath.MarkerImageSize;
			}
			if (AbsolutePath.MarkerSize > 0)
			{
				CancelAdjust = AbsolutePath.MarkerSize;
			}
			if (!(AbsolutePath.AutomaticShape && AbsolutePath.MarkerType == TChartMarkerType.None))
			{
				RollbackCalled = AbsolutePath.MarkerType;
			}
		}

		/// <summary>
		/// Gives automatic pen and brush for the point's color index. The brush is null for types
		/// that IsActive rejects, and the size uses the same line-width formula as Process32Next.
		/// </summary>
		private void ShrinkCapacity(SourceRecorder JobInstance, bool WeeklyToken, out TUIPen SchemaSet, out TUIBrush CurrentNode, out double Length, TChartMarkerType HeaderView)
		{
			SchemaSet = Inverse(GetPointer, JobInstance.ListDict, WeeklyToken, Senders, NegativeOne, JobInstance.ExcludeRules);

			if (IsActive(HeaderView)) 
			{
				CurrentNode = CreateChannel(GetPointer, JobInstance.ListDict + GetDocument(WeeklyToken), WeeklyToken, NegativeOne, JobInstance.ExcludeRules);
			}
			else
			{
				CurrentNode = null;
			}
			Length = (CalcLevels(WeeklyToken, JobInstance.Undispatched) * 2 + 3) * 20; 
		}

		/// <summary>
		/// Returns the line width in points, at 12700 units per point. The default is 1 pt, or,
		/// when ProxyFormat is true, the width from TShapeLine.SetSave. A custom line width always
		/// wins; for example, 25400 returns 2.0.
		/// </summary>
		private double CalcLevels(bool ProxyFormat, ChartSeriesOptions Forename)
		{
			bool custom = Forename != null && Forename.LineOptions != null && Forename.LineOptions.Line != null;
			int defaultMaxSize = 12700; //1pt.
			if (ProxyFormat)
			{ 
                bool sized;
				TLineStyle legendStyle = custom ? Forename.LineOptions.Line.LineStyle : null; 
				defaultMaxSize = TShapeLine.SetSave(GetPointer, MainClass.Complete1(EditTextBox.Intensity, NegativeOne), legendStyle, true, out sized).Width.Value;
			}

			if (custom) return Forename.LineOptions.Line.GetWidth(GetPointer, defaultMaxSize) / 12700.0; //Custom value has priority over default.	
			return defaultMaxSize / 12700.0;
		}
		#endregion

		#region Static Methods

		/// <summary>
		/// Copies indices Descendants through PictureUrl inclusive. For example, (2, 4) returns the
		/// 3 points at indices 2, 3 and 4.
		/// </summary>
		private static TPointF[] EvaluateAs(TPointF[] NotNullOne, int Descendants, int PictureUrl)
		{
			if (Descendants == 0 && PictureUrl == NotNullOne.Length) return NotNullOne;
			var ret = new TPointF[PictureUrl - Descendants + 1];
			Array.Copy(NotNullOne, Descendants, ret, 0, ret.Length);
			return ret;
		}

		/// <summary>
		/// Draws the points from EmployerIds to PageEnumerator inclusive, as straight segments or
		/// as a smoothed curve.
		/// </summary>
		private static void GetClrType(MemberIcon EndpointOrder, TUIPen Outputs, TPointF[] PositionMode, 
            bool[] RotateCCW, 
            int EmployerIds, int PageEnumerator, ChartSeriesOptions LoggerOrdinal, StubAdapter MainToolBar, StubAdapter IssueDate)
		{
			int count = PageEnumerator - EmployerIds + 1;
			// Smoothing is used only when the series options ask for it and the whole point array
			// has more than 2 points.
			if (LoggerOrdinal == null || LoggerOrdinal.MiscOptions == null || !LoggerOrdinal.MiscOptions.SmoothedLines || PositionMode.Length <= 2) //if only one or two points don't try to smooth.
			{
				if (EmployerIds != 0 || PageEnumerator != PositionMode.Length -1)
				{
					PositionMode = EvaluateAs(PositionMode, EmployerIds, PageEnumerator);
				}
				EndpointOrder.ArrayUInt(MainToolBar, IssueDate, Outputs, PositionMode);
			}
			else
			{
				// A Bézier path needs one start point plus 3 points per segment. For example, 4
				// points give 3 * 4 - 2 = 10 entries, each filled by GetProcessName at its index
				// relative to EmployerIds.
				TPointF[] bezier = new TPointF[3 * count - 2];
				for (int i = EmployerIds; i <= PageEnumerator; i++)
				{
					GetProcessName(bezier, PositionMode, RotateCCW,  i, i - EmployerIds);
				}
				EndpointOrder.CanBuildFrom(MainToolBar, IssueDate, Outputs, null, bezier, false);
			}
		}

		#endregion

	}
}

#pragma warning restore 1591

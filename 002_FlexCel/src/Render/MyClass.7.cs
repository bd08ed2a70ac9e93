/*
 * Works out how chart data points are drawn and labelled: marker shape, size, border pen and fill
 * brush; Bezier control points for smoothed lines; error bars, drop lines, high-low lines and
 * up/down bars; and label anchor positions. Drawing goes through a ColorsFixture, and every pen or
 * brush made here is disposed by a using block. A UserService carries state across calls.
 * DumpSummary collects per-point top and bottom positions into it, and ListEquals later draws
 * lines between them, so DumpSummary must run first. GetUrls draws bars from two point arrays held
 * on the same object.
 */
#pragma warning disable 1591
using FlexCel.Render;
using FlexCel.Core;
using System;

namespace FlexCel.Render
{
	internal partial class MyClass : BooleanExpr
	{
		/// <summary>
		/// Defaults are null pen and brush with baseSize 100. Marker options are applied in order:
		/// series, then Disposing, then Media. Each later source overwrites the values set by an
		/// earlier one, so the last non-null options win.
		/// </summary>
		internal override void ToExplicitArgs(HelpOption chExcelInfo, ChartSeriesOptions currSerOptions, ChartSeries currSer, PropertyCase property, bool round, TPointF zeroPos, double unitsPointF, bool transparent, out TUIPen borderPen, out TUIBrush bgBrush, out double baseSize, out TChartMarkerType dataPointMarkerType, out TUISize bitmapMarkerSize)
		{
			borderPen = null;
			bgBrush = null;
			baseSize = 100;
			bitmapMarkerSize = new TUISize(0, 0);

			// The marker index comes from ClearAllData only when ExitCode.ValidHmac and
			// transparent are both true; otherwise it comes from ValidPassword.
			int markerIndex = ExitCode.ValidHmac && transparent ? property.ClearAllData : property.ValidPassword;
			dataPointMarkerType = CreateSalt(markerIndex);

			// With no series or point options at all, the defaults above are returned unchanged.
			if (chExcelInfo.Disposing == null && chExcelInfo.Media == null && currSerOptions == null) return;

			// LogError gives the line width in points. For example, 1 pt gives (1*2+3)*20 = 100,
			// the same as the default.
			if (chExcelInfo.Disposing == null)
				baseSize = (LogError(round, currSerOptions) * 2 + 3) * 20;
			else
				baseSize = (LogError(round, chExcelInfo.Disposing) * 2 + 3) * 20;

			//Gets value for MarkerType.
			ChartSeriesMarkerOptions markerOptions = null;
			if (currSerOptions != null && currSerOptions.MarkerOptions != null)
			{
				markerOptions = currSerOptions.MarkerOptions;
				// Starts as Circle so that only an explicit None from the series options is copied
				// out. Series options can turn markers off but cannot change the shape taken from
				// the index.
				TChartMarkerType localMarkerType = TChartMarkerType.Circle;
				OnInlineBranch(markerOptions, ref localMarkerType, ref baseSize, ref bitmapMarkerSize);
				if (localMarkerType == TChartMarkerType.None) dataPointMarkerType = TChartMarkerType.None;
			}
			if (chExcelInfo.Disposing != null && chExcelInfo.Disposing.MarkerOptions != null)
			{
				markerOptions = chExcelInfo.Disposing.MarkerOptions;
				OnInlineBranch(markerOptions, ref dataPointMarkerType, ref baseSize, ref bitmapMarkerSize);
			}
			if (chExcelInfo.Media != null && chExcelInfo.Media.MarkerOptions != null)
			{
				markerOptions = chExcelInfo.Media.MarkerOptions;
				OnInlineBranch(markerOptions, ref dataPointMarkerType, ref baseSize, ref bitmapMarkerSize);
			}

			// No source had MarkerOptions, so ParseBarrier supplies the pen and brush and
			// recomputes baseSize from Disposing.
			if (markerOptions == null)
			{
				ParseBarrier(chExcelInfo, round, out borderPen, out bgBrush, out baseSize, dataPointMarkerType);
				return;
			}

			if (dataPointMarkerType == TChartMarkerType.None) return;

			// A negative unitsPointF means use baseSize; otherwise it is scaled by 20, so 5 gives
			// 100.
			double markerSize = (unitsPointF < 0) ? baseSize : unitsPointF * 20;

			//Now calculate points.
			ParseEmpty(OnProcessExit(markerSize, zeroPos), chExcelInfo.ArrayOfArrays, markerOptions, dataPointMarkerType, round, ref borderPen, ref bgBrush, chExcelInfo.CurrentRequest);

		}

		/// <summary>
		/// Each value is copied only when it is set: a positive image width, a positive size, or a
		/// non-automatic or non-None shape. Otherwise the earlier caller's value survives, which
		/// lets calls be chained by precedence.
		/// </summary>
		private void OnInlineBranch(ChartSeriesMarkerOptions markerOptions, ref TChartMarkerType chOverriden, ref double serMarkerSize, ref TUISize customMarkerSize)
		{
			if (markerOptions.MarkerImageSize.Width > 0)
				customMarkerSize = markerOptions.MarkerImageSize;

			if (markerOptions.MarkerSize > 0)
				serMarkerSize = markerOptions.MarkerSize;

			if (!markerOptions.AutomaticShape || markerOptions.MarkerType != TChartMarkerType.None)
				chOverriden = markerOptions.MarkerType;
		}

		private void ParseBarrier(HelpOption chExcelInfo, bool round, out TUIPen borderPen, out TUIBrush bgBrush, out double baseSize, TChartMarkerType chSerOrOvMarkerType)
		{
			// The border pen is always built, but the brush only when GetTcpStats accepts the
			// marker type.
			borderPen = FromXmlString(TimeRange, chExcelInfo.ArrayOfArrays, round, Vruler, LinkTo, chExcelInfo.CurrentRequest);

			if (GetTcpStats(chSerOrOvMarkerType))
				bgBrush = StoreKey(TimeRange, (chExcelInfo.ArrayOfArrays + ValidateHour(round)), round, LinkTo, chExcelInfo.CurrentRequest);
			else
				bgBrush = null;

			baseSize = (LogError(round, chExcelInfo.Disposing) * 2 + 3) * 20;
		}
		
        /// <summary>
        /// Widths are in EMU, and 12700 EMU is one point, so the default of 12700 means 1 pt. With
        /// round, the width comes from TShapeLine.Feature using the series line style when one
        /// exists. An explicit series line then resolves its own width, using that value as the
        /// fallback.
        /// </summary>
        private double LogError(bool round, ChartSeriesOptions currSerOptions)
        {
            bool fastendsLines = currSerOptions != null && currSerOptions.LineOptions != null && currSerOptions.LineOptions.Line != null;
            int lineWidth = 12700;
            if (round)
            {
                bool halftoneDither;
                lineWidth = TShapeLine.Feature(TimeRange, SimpleCommand.GetUserAsync(StringExpr.Retval, LinkTo), fastendsLines ? currSerOptions.LineOptions.Line.LineStyle : null, true, out halftoneDither).Width.Value;
            }

            return fastendsLines ? (currSerOptions.LineOptions.Line.GetWidth(TimeRange, lineWidth) / 12700.0) : (lineWidth / 12700.0);
        }

		private static TPointF[] IsSatisfied(TPointF[] points, int start, int count)
		{
			// The whole array is returned as is, without a copy.
			if (start == 0 && count == points.Length) return points;

			// The third argument is used as an inclusive end index, so start 2 and end 5 copy 4
			// points.
			TPointF[] toRet = new TPointF[count - start + 1];
			Array.Copy(points, start, toRet, 0, toRet.Length);
			return toRet;
		}

        private static void DropCollection(ColorsFixture Protocols, TUIPen pen, TPointF[] points, bool[] hidden, int start, int end, FavoriteSite ChPluginType, FavoriteSite ChSpecieType, bool mono)
		{
			// count is inclusive: start 0 and end 3 give 4 points.
			int count = end - start + 1;

			// Monochrome output or two points or fewer are drawn as a straight polyline, trimmed
			// to start..end when only part of the array is used.
			if (mono || points.Length <= 2)
			{
				if (start != 0 || end != points.Length - 1)
				{
					points = IsSatisfied(points, start, end);
				}
				Protocols.WaitForExit(ChPluginType, ChSpecieType, pen, points);
				return;
			}

			// Each point gives a joint plus two control points, and the last point needs no
			// control points, hence 3*count-2. For 4 points there are 10 slots: joints at 0, 3, 6
			// and 9. The last point's writes to 10 and 11 are dropped by ExtensionTest2.
			TPointF[] splinePts = new TPointF[3 * count - 2];
			for (int i = start; i <= end; i++)
			{
				IsSymbolFont(splinePts, points, hidden, i, i - start);
			}

			Protocols.AddEntries(ChPluginType, ChSpecieType, pen, null, splinePts, false);
		}


		/// <summary>
		/// Fills slots p*3 to p*3+2 of toRet: the joint at pts[j], then the two control points of
		/// the segment from j to j+1. dist_1 is the chord across the previous and next points, and
		/// dist_2 the chord across j and j+2.
		/// </summary>
		private static void IsSymbolFont(TPointF[] toRet, TPointF[] pts, bool[] hidden, int j, int p)
		{
			double dist0 = DestroyIcon(pts, hidden, j, j + 1); //distance between this point and next
			double dist_1 = DestroyIcon(pts, hidden, j - 1, j + 1);
			double dist_2 = DestroyIcon(pts, hidden, j, j + 2);

			//joint point
			toRet[p * 3] = pts[j];


			//tangents
			double tanLength0;
			double tanLength2;

			// A zero chord comes from a hidden neighbour or from clamping at the array end. Both
			// tangents are then zero, so the segment is drawn straight.
			if (dist_1 == 0 || dist_2 == 0)
			{
				tanLength0 = 0;
				tanLength2 = 0;
			}
			else if ((dist_1 / 6) <= (dist0 / 2) && (dist_2 / 6) <= (dist0 / 2)) //control points are near enough.
			{
				// The usual factor is 1/6 of the neighbour chord. At the first point, and for the
				// second control point of the last segment, 1/3 is used instead.
				tanLength0 = j > 0 ? (1.0 / 6) : (1.0 / 3);
				if (j < pts.Length - 2)
					tanLength2 = 1.0 / 6; 
				else
					tanLength2 = 1.0 / 3;

			}

			else if ((dist_1 / 6) > (dist0 / 2) && (dist_2 / 6) > (dist0 / 2)) //both points are far, we'll bound the control points tan, but to the same relative distance.
			{
				// The control offset is capped at half the segment length. For example, dist0 = 2
				// and dist_1 = 12 give 12/6 = 2 > 1, so tanLength0 = 1/12 and the offset is 12/12
				// = 1.
				tanLength0 = (dist0 / 2) / dist_1;
				tanLength2 = (dist0 / 2) / dist_2;
			}
			else if ((dist_1 / 6) > (dist0 / 2))
			{
				tanLength0 = (dist0 / 2) / dist_1;
				// This simplifies to (dist0/2)/dist_1, so both tangents use the same factor as the
				// far side and the curve stays symmetric.
				tanLength2 = ((dist0 / 2) / dist_2) * (dist_2 / dist_1);
			}
			else //(dist2 / 6) > (dist0 / 2)
			{
				tanLength0 = ((dist0 / 2) / dist_1) * (dist_1 / dist_2);
				tanLength2 = (dist0 / 2) / dist_2;
			}



			// The first control point is pts[j] + (pts[j+1] - pts[j-1]) * tanLength0. The second
			// is pts[j+1] + (pts[j] - pts[j+2]) * tanLength2. Indices are clamped at the ends.
			ExtensionTest2(toRet, p * 3 + 1, GetHeading(pts, j, j + 1, j - 1, tanLength0));
			ExtensionTest2(toRet, p * 3 + 2, GetHeading(pts, j + 1, j, j + 2, tanLength2));
		
		}

		private static void ExtensionTest2(TPointF[] toRet, int p, TPointF pt)
		{
			// Writes outside the array are ignored, which drops the control points of the final
			// joint.
			if (p < 0) return;
			if (p > toRet.Length - 1) return;

			toRet[p] = pt;
		}

		/// <summary>
		/// Moves pts[j] by tanLength times the vector from pts[third] to pts[other]. Each index is
		/// clamped into range by IsUnfixed.
		/// </summary>
		private static TPointF GetHeading(TPointF[] pts, int j, int other, int third, double tanLength)
		{
			TPointF mainPoint = IsUnfixed(pts, j);
			TPointF pMinus = IsUnfixed(pts, other);
			TPointF pPlus = IsUnfixed(pts, third);

			double tanX = (pMinus.X-pPlus.X) * tanLength;
			double tanY = (pMinus.Y-pPlus.Y) * tanLength;
			mainPoint.X += tanX;
			mainPoint.Y += tanY;
			return mainPoint;
		}

		private static TPointF IsUnfixed(TPointF[] presents, int j)
		{
			if (j < 0) j = 0;
			if (j > presents.Length - 1) j = presents.Length - 1;

			return presents[j];
		}

		/// <summary>
		/// Both indices are clamped into range, so at the last point j+1 becomes j and the distance
		/// is 0. A hidden endpoint also gives 0, which turns off the tangents in IsSymbolFont.
		/// </summary>
		private static double DestroyIcon(TPointF[] toRet, bool[] hidden, int l, int i)
		{

			if (l < 0) l = 0;
			if (i < 0) i = 0;
			if (l > toRet.Length - 1) l = toRet.Length - 1;
			if (i > toRet.Length - 1) i = toRet.Length - 1;


			if (hidden != null)
			{
				if (hidden[l] || hidden[i]) return 0;
			}

			return Math.Sqrt(Math.Pow(toRet[l].X - toRet[i].X, 2) + Math.Pow(toRet[l].Y - toRet[i].Y, 2));
		}

		private void PartialCycle2(TUIRectangle valueBounds, FavoriteSite xParams, FavoriteSite yParams, ColorsFixture Protocols,
			TPointF[] zeroedPts, bool[] hidden, TChartErrorBars chSeriesErrorBar, TChartErrorBars chOverridenErrorBar, int[] pointIndex)
		{
			if (zeroedPts == null) return;
			if (chSeriesErrorBar == null && chOverridenErrorBar == null) return;

			// Points with a negative index or that are hidden get no bars. The series bar is drawn
			// horizontally and the overriding bar vertically.
			for (int i = 0; i < zeroedPts.Length; i++)
			{
				if (pointIndex[i] < 0) continue;
				if (hidden != null && hidden[i]) continue;
				double xRange = xParams.CharRight - xParams.GeneratorLock;
				// pixelToValueRelM is pixels per value unit. A zero axis range gives 0, so the bar
				// collapses onto the point instead of dividing by zero.
				var pixelToValueRelM = (xRange == 0) ? 0 : valueBounds.Width / xRange;
				OpenConnection(valueBounds.Left, xParams, yParams, Protocols, zeroedPts[i], chSeriesErrorBar, TChartErrorBarDirection.Horizontal, pointIndex[i], pixelToValueRelM);

				double yRange = yParams.CharRight - yParams.GeneratorLock;
				var pixelToValueRelM2 = (yRange == 0) ? 0 : valueBounds.Height / yRange;
				// The factor is negated so that the axis maximum (CharRight) lands at
				// valueBounds.Top and larger values move up.
				OpenConnection(valueBounds.Top, xParams, yParams, Protocols, zeroedPts[i], chOverridenErrorBar, TChartErrorBarDirection.Vertical, pointIndex[i], -pixelToValueRelM2);
			}
		}

		private void OpenConnection(double zeroXPosPF, FavoriteSite xP, FavoriteSite yP, ColorsFixture Protocols,
			TPointF pt, TChartErrorBars chErrorBar, TChartErrorBarDirection invert, int i, double vrm)
		{
			if (chErrorBar == null) return;
			// Only ValuesPlus is checked against the point index.
			if (chErrorBar.ValuesPlus == null || i >= chErrorBar.ValuesPlus.Length) return;

			using (TUIPen errorBarsPen = DoImpersonate(chErrorBar.LineOptions, StringExpr.StackBefore, false))
			{
				double xErrPos = invert == TChartErrorBarDirection.Horizontal ? pt.X : pt.Y;

				// Standard-deviation bars are centred on StdAvg, mapped through the axis, rather
				// than on the point. Horizontally this is Left + (StdAvg - GeneratorLock) * vrm.
				if (chErrorBar.ErrorType == TChartErrorBarErrorType.StdDev)
				{
					if (invert == TChartErrorBarDirection.Horizontal)
						xErrPos = zeroXPosPF + (-xP.GeneratorLock + chErrorBar.StdAvg) * vrm;
					else
						xErrPos = zeroXPosPF - (yP.CharRight - chErrorBar.StdAvg) * vrm;
				}
				double xErrMin = xErrPos;

				switch (chErrorBar.BarType)
				{
					case TChartErrorBarBarType.Both:
						xErrPos += chErrorBar.ValuesPlus[i] * vrm;
						xErrMin -= chErrorBar.ValuesMinus[i] * vrm;
						break;
					case TChartErrorBarBarType.Plus:
						xErrPos += chErrorBar.ValuesPlus[i] * vrm;
						break;
					case TChartErrorBarBarType.Minus:
						xErrMin -= chErrorBar.ValuesMinus[i] * vrm;
						break;
					default:
						// Any other bar type draws nothing.
						return;
				}

				// NaN or infinite ends, for example from missing values, skip the bar entirely.
				if (double.IsNaN(xErrMin) || double.IsInfinity(xErrMin)) return;
				if (double.IsNaN(xErrPos) || double.IsInfinity(xErrPos)) return;

				if (invert == TChartErrorBarDirection.Horizontal)
				{
					Protocols.AcceptHostKey(xP, yP, errorBarsPen, xErrMin, pt.Y, xErrPos, pt.Y);

					// T caps extend 2.25 on each side of the bar, across it, at each drawn end.
					if (chErrorBar.IsTShaped)
					{
						if (chErrorBar.BarType == TChartErrorBarBarType.Minus || chErrorBar.BarType == TChartErrorBarBarType.Both)
						{
							Protocols.AcceptHostKey(xP, yP, errorBarsPen, xErrMin, pt.Y + 2.25, xErrMin, pt.Y - 2.25);
						}

						if (chErrorBar.BarType == TChartErrorBarBarType.Plus || chErrorBar.BarType == TChartErrorBarBarType.Both)
						{
							Protocols.AcceptHostKey(xP, yP, errorBarsPen, xErrPos, pt.Y + 2.25, xErrPos, pt.Y - 2.25);
						}
					}
				}
				else
				{
					Protocols.AcceptHostKey(xP, yP, errorBarsPen, pt.X, xErrMin, pt.X, xErrPos);

					if (chErrorBar.IsTShaped)
					{
						if (chErrorBar.BarType == TChartErrorBarBarType.Minus || chErrorBar.BarType == TChartErrorBarBarType.Both)
						{
							Protocols.AcceptHostKey(xP, yP, errorBarsPen, pt.X + 2.25, xErrMin, pt.X - 2.25, xErrMin);
						}

						if (chErrorBar.BarType == TChartErrorBarBarType.Plus || chErrorBar.BarType == TChartErrorBarBarType.Both)
						{
							Protocols.AcceptHostKey(xP, yP, errorBarsPen, pt.X + 2.25, xErrPos, pt.X - 2.25, xErrPos);
						}
					}
				}
			}
		}

		/// <summary>
		/// Draws a vertical line from each point down or up to hzPoint. It does nothing when the
		/// options have no DropLines.
		/// </summary>
		private void ChangeItemKey(ColorsFixture Protocols, TPointF[] zeroedPts, TChartDropBars tWritable, FavoriteSite xParams, FavoriteSite yParams, double hzPoint)
		{
			if (tWritable.DropLines == null) return;
			using (TUIPen pen = DoImpersonate(tWritable.DropLines, StringExpr.SectThunk, false))
			{
				for (int i = 0; i < zeroedPts.Length; i++)
				{
					Protocols.AcceptHostKey(xParams, yParams, pen, zeroedPts[i].X, zeroedPts[i].Y, zeroedPts[i].X, hzPoint);
				}
			}
		}

        /// <summary>
        /// Draws one line between the two points using the up/down bar line style, if that style is
        /// set.
        /// </summary>
        private void RunBottles(ColorsFixture Protocols, TPointF ptBegin, TPointF ptEnd, ChartLineOptions chUpDownBarLines, FavoriteSite xParams, FavoriteSite yParams)
        {
            if (chUpDownBarLines == null) return;
            using (TUIPen cLine = DoImpersonate(chUpDownBarLines, StringExpr.Maximum, false))
            {
                Protocols.AcceptHostKey(xParams, yParams, cLine, ptBegin.X, ptBegin.Y, ptEnd.X, ptEnd.Y);
            }
        }

		/// <summary>
		/// Grows current to proposal's length. Existing entries are kept and only proposal's extra
		/// tail is appended; the array never shrinks.
		/// </summary>
		private static void NoLayoutsTest(ref TPointF[] current, TPointF[] proposal)
		{
			if (current == null)
			{
				current = (TPointF[])proposal.Clone();
				return;
			}

			if (current.Length < proposal.Length)
			{
				TPointF[] toRet = new TPointF[proposal.Length];

				Array.Copy(current, 0, toRet, 0, current.Length);
				Array.Copy(proposal, current.Length, toRet, current.Length, proposal.Length - current.Length);
				current = toRet;
			}
		}

		/// <summary>
		/// Folds this series into per-point extremes: AnsiClass keeps the smallest Y and PrevInSEL
		/// the largest. ExecuteFunc marks points with no visible value yet.
		/// </summary>
		private void DumpSummary(TPointF[] zeroedPts, UserService lp, bool[] hidden, TChartDropBars tData)
		{
			if (zeroedPts == null || zeroedPts.Length == 0) return;

			// The first call starts the flags from hidden, so positions hidden in the first series
			// are replaced by the first visible value later.
			if (lp.ExecuteFunc == null)
			{
				if (hidden == null) lp.ExecuteFunc = new bool[zeroedPts.Length];
				else lp.ExecuteFunc = (bool[])hidden.Clone();
			}

			NoLayoutsTest(ref lp.PrevInSEL, zeroedPts);
			NoLayoutsTest(ref lp.AnsiClass, zeroedPts);

			// Grown flag slots start false because the point arrays were grown with this series'
			// own points.
			if (hidden != null && lp.ExecuteFunc.Length < hidden.Length)
			{
				bool[] toRet = new bool[hidden.Length];
				Array.Copy(lp.ExecuteFunc, 0, toRet, 0, lp.ExecuteFunc.Length);
				lp.ExecuteFunc = toRet;
			}
			if (lp.ExecuteFunc.Length < zeroedPts.Length)
			{
				bool[] toRet = new bool[zeroedPts.Length];
				Array.Copy(lp.ExecuteFunc, 0, toRet, 0, lp.ExecuteFunc.Length);
				lp.ExecuteFunc = toRet;
			}

			lp.PluginCreator = tData;
			for (int i = 0; i < zeroedPts.Length; i++)
			{
				if (hidden != null && hidden[i]) continue;

				// A flagged point is overwritten regardless of Y. Clearing the flag afterwards
				// leaves it true only where every series so far hid the point.
				if (lp.ExecuteFunc[i] || zeroedPts[i].Y < lp.AnsiClass[i].Y)
				{
					lp.AnsiClass[i].Y = zeroedPts[i].Y;
					lp.AnsiClass[i].X = zeroedPts[i].X;
				}
				if (lp.ExecuteFunc[i] || zeroedPts[i].Y > lp.PrevInSEL[i].Y)
				{
					lp.PrevInSEL[i].Y = zeroedPts[i].Y;
					lp.PrevInSEL[i].X = zeroedPts[i].X;
				}
				lp.ExecuteFunc[i] = false;
			}
		}

		/// <summary>
		/// Draws a high-low line from AnsiClass[i] to PrevInSEL[i] for each point that has a
		/// visible value. It draws nothing when the three arrays differ in length.
		/// </summary>
		private void ListEquals(ColorsFixture Protocols, UserService lp, FavoriteSite xParams, FavoriteSite yParams)
		{
			if (lp.PluginCreator == null || lp.PluginCreator.HiLoLines == null) return;

			if (lp.AnsiClass.Length != lp.PrevInSEL.Length) return;
			if (lp.AnsiClass.Length != lp.ExecuteFunc.Length) return;

			using (TUIPen path = DoImpersonate(lp.PluginCreator.HiLoLines, StringExpr.AssyGen, false))
			{
				for (int i = 0; i < lp.PrevInSEL.Length; i++)
				{
					if (!lp.ExecuteFunc[i])
						Protocols.AcceptHostKey(xParams, yParams, path, lp.AnsiClass[i].X, lp.AnsiClass[i].Y, lp.PrevInSEL[i].X, lp.PrevInSEL[i].Y);
				}
			}
		}

        private void GetUrls(ColorsFixture Protocols, UserService lp, FavoriteSite xParams, FavoriteSite yParams)
		{
			if (lp.PluginCreator == null) return;
			if (lp.ImplAttributes == null || lp.IsInType == null) return;

            for (int i = 0; i < lp.ImplAttributes.Length; i++)
			{
				// Points flagged in DataProperty are skipped. Drawing stops at the first index
				// past IsInType.
				if (lp.DataProperty != null && lp.DataProperty[i]) continue;

				if (i >= lp.IsInType.Length) return;
				// When the ImplAttributes Y is larger, the UpBar style is used; otherwise DownBar.
				bool isUp = lp.ImplAttributes[i].Y > lp.IsInType[i].Y;
				TChartOneDropBar b = isUp ? lp.PluginCreator.UpBar : lp.PluginCreator.DownBar;

				if (b == null) continue;

				// The gap is a percentage of the bar width. For example, PackageNumber 30 with gap
				// 150 gives 30/2.5 = 12 wide, so the half width is 6.
				double halfBarWidthPF = (lp.PackageNumber / (1.0 + b.GapWidth / 100.0)) / 2.0;
				TUIRectangle barRect = TUIRectangle.FromLTRB(lp.ImplAttributes[i].X - halfBarWidthPF, Math.Min(lp.ImplAttributes[i].Y, 
					lp.IsInType[i].Y), lp.IsInType[i].X + halfBarWidthPF, Math.Max(lp.ImplAttributes[i].Y, lp.IsInType[i].Y));

				StringExpr bStat = isUp ?
					StringExpr.Hash :
					StringExpr.StaticCreator;

                using (TUIPen pen = DoImpersonate(b.Frame.LineOptions, bStat, false))
                using (TUIBrush brush = SeqToArray(Protocols.Rocket, TimeRange, barRect, b.Frame.FillOptions, bStat, LinkTo, false))
				{
                    Protocols.CreateMap(xParams, yParams, pen, brush, barRect.X, barRect.Y, barRect.Width, barRect.Height);
                }
			}
		}

		/// <summary>
		/// Picks the label anchor and alignment from the label position. With a marker, Any becomes
		/// Center.
		/// </summary>
		private static void GetReadPoint(JsPack qLabel, TPointF posPF, TUIRectangle cn1Rect, TUIRectangle txtRect, TUIRectangle lblRect, bool markerExists, double pieTaperRatio, bool performsZeroPieCheck, bool useZero)
		{
			TDataLabelPosition pos = qLabel.ForceOneLine.LabelOptions.Position;
			if (markerExists && pos == TDataLabelPosition.Any)
				pos = TDataLabelPosition.Center;

			// performsZeroPieCheck swaps Left and Right, and useZero swaps Above and Below.
			if (performsZeroPieCheck)
			{
				if (pos == TDataLabelPosition.Right) pos = TDataLabelPosition.Left;
				else if (pos == TDataLabelPosition.Left) pos = TDataLabelPosition.Right;
			}
			if (useZero)
			{
				if (pos == TDataLabelPosition.Below) pos = TDataLabelPosition.Above;
				else if (pos == TDataLabelPosition.Above) pos = TDataLabelPosition.Below;
			}
			
			double vertMultiplier = performsZeroPieCheck ? -1 : 1;
			double horMultiplier = useZero ? -1 : 1;

			switch (pos)
			{
				case TDataLabelPosition.Any:
					// ValidateState sets a default anchor first, and FileUrl then places the label
					// using the three rectangles.
					ValidateState(markerExists, pieTaperRatio, qLabel, posPF, performsZeroPieCheck, vertMultiplier);
					qLabel.FormBoundary = MongoIdentity.FileUrl(cn1Rect, txtRect, lblRect, DispatchRead(qLabel.FormBoundary.BindingMode), qLabel.ForceOneLine, vertMultiplier, horMultiplier, false);
					break;
				case TDataLabelPosition.Center:

					// With a marker, the centred label drops by half of pieTaperRatio.
					double correction = markerExists ? pieTaperRatio : 0;
					qLabel.FormBoundary = new Logging(new TUIRectangle(posPF.X, posPF.Y + correction / 2, 0, 0));
					qLabel.FinallyExpr = Input1CheckerA.ClosesExprs;
					qLabel.XmlData = CV_CFL_CODE.Critical;
					break;
				case TDataLabelPosition.Above:
					// The fixed positions sit 5 units from the point in the chosen direction.
					qLabel.FormBoundary = new Logging(new TUIRectangle(posPF.X, posPF.Y - 5, 0, 0));
					qLabel.FinallyExpr = Input1CheckerA.ClosesExprs;
					qLabel.XmlData = CV_CFL_CODE.Parrot;
					break;
				case TDataLabelPosition.Below:
					qLabel.FormBoundary = new Logging(new TUIRectangle(posPF.X, posPF.Y + 5, 0, 0));
					qLabel.FinallyExpr = Input1CheckerA.ClosesExprs;
					qLabel.XmlData = CV_CFL_CODE.Impersonation;
					break;
				case TDataLabelPosition.Left:
					qLabel.FormBoundary = new Logging(new TUIRectangle(posPF.X - 5, posPF.Y, 0, 0));
					qLabel.FinallyExpr = Input1CheckerA.ChunkEdge;
					qLabel.XmlData = CV_CFL_CODE.Critical;
					break;
				case TDataLabelPosition.Right:
					qLabel.FormBoundary = new Logging(new TUIRectangle(posPF.X + 5, posPF.Y, 0, 0));
					qLabel.FinallyExpr = Input1CheckerA.Pascal;
					qLabel.XmlData = CV_CFL_CODE.Critical;
					break;
				default:
					ValidateState(markerExists, pieTaperRatio, qLabel, posPF, performsZeroPieCheck, vertMultiplier);
					break;
			}


		}

		/// <summary>
		/// Offsets the anchor by 15 times markerSize on both axes against the multipliers;
		/// markerSize 0.4 gives 6. For Any, FileUrl then places it from the rectangles.
		/// </summary>
		private static void GetMethodGroup(JsPack qLabel, TPointF posPF, TUIRectangle cn1Rect, TUIRectangle txtRect, TUIRectangle lblRect, double vertMultiplier, double horMultiplier, double markerSize)
		{
			TDataLabelPosition pos = qLabel.ForceOneLine.LabelOptions.Position;
			double correction = 15 * markerSize;

			double x = posPF.X - correction * horMultiplier;
			double y = posPF.Y - correction * vertMultiplier;

			qLabel.FormBoundary = new Logging(new TUIRectangle(x, y, 0, 0));
			qLabel.FinallyExpr = Input1CheckerA.ClosesExprs;
			qLabel.XmlData = CV_CFL_CODE.Critical;

			if (pos == TDataLabelPosition.Any)
			{
				qLabel.FormBoundary = MongoIdentity.FileUrl(cn1Rect, txtRect, lblRect, DispatchRead(qLabel.FormBoundary.BindingMode), qLabel.ForceOneLine, 1, 1, false);
			}
		}


		/// <summary>
		/// With a marker, the label is centred and shifted down by half of pieTaperRatio. Without
		/// one, it sits 5 * vertMultiplier to the side, aligned away from the point.
		/// </summary>
		private static void ValidateState(bool markerExists, double pieTaperRatio, JsPack qLabel, TPointF posPF, bool performsZeroPieCheck, double vertMultiplier)
		{
			double correction = markerExists ? pieTaperRatio : 0;
			double xOffset = markerExists ? 0 : 5 * vertMultiplier;

			qLabel.FormBoundary = new Logging(new TUIRectangle(posPF.X + xOffset, posPF.Y + correction / 2, 0, 0));
			if (markerExists) qLabel.FinallyExpr = Input1CheckerA.ClosesExprs;
			else if (performsZeroPieCheck) qLabel.FinallyExpr = Input1CheckerA.ChunkEdge;
			else qLabel.FinallyExpr = Input1CheckerA.Pascal;
			qLabel.XmlData = CV_CFL_CODE.Critical;
		}
	}

}

/*
 * Prepares linear trendlines for a chart's series. ArraySByte walks every subchart and series,
 * skipping hidden series and those without a trendline. TriggerJob passes only linear trendlines
 * to RunStep2, which fits a least-squares line over the numeric points, optionally through a fixed
 * intercept. RunStep2 then takes a pen from Dominates, queries the series' axis through
 * RatioOps.GetHttpHandler and works out the x range the line spans. Messaging is indexed by series
 * position and DelayInMs by axis number.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Render
{
	internal class ViewModel2
	{
		private ParentType OAKLEY1024;
		private ListItem ExtraEmpty;
		private ExcelChart MoveAllForward;
		private ChartSeries[] Messaging;
		private TChartOptions[] TypeRef;
		private RpcTypes[] DelayInMs;
		private RpcTypes[] DoneEvent;
		private TUIRectangle QueryBuilder;
		private ErrorNode PageUp;

		public ViewModel2(ParentType Collation, ListItem ContextInfo, ExcelChart ExternalHttpIp, TChartOptions[] BoolPrimitiveN, RpcTypes[] HasOverloads,
			RpcTypes[] CurrentObject, ChartSeries[] WrappedTarget, TUIRectangle CanToggle, ErrorNode NotMapped2)
		{
			this.OAKLEY1024 = Collation;
			this.ExtraEmpty = ContextInfo;
			this.MoveAllForward = ExternalHttpIp;
			this.TypeRef = BoolPrimitiveN;
			this.DelayInMs = HasOverloads;
			this.DoneEvent = CurrentObject;
			this.Messaging = WrappedTarget;
			this.QueryBuilder = CanToggle;
			this.PageUp = NotMapped2;
		}

		public void ArraySByte()
		{
			// A running zero-based index across subcharts: with 2 series in subchart 1 and 1 in
			// subchart 2 it takes 0, 1, 2 for Messaging, while GetSeries receives the one-based 1,
			// 2, 3.
			int ser = -1;
			for (int sc = 1; sc <= MoveAllForward.SubchartCount; sc++)
			{
				for (int sr = 1; sr <= MoveAllForward.SeriesInSubchart(sc); sr++)
				{
					ser++;
					// ser rises before the skip checks, so later series keep their positions.
					if (MoveAllForward.GetSeries(ser + 1, false, true, false).DataValuesHidden) continue;
					TChartTrendline T = MoveAllForward.GetTrendline(sc, sr);
					if (T == null) continue;

					TriggerJob(T, Messaging[ser]);
				}
			}
		}

		private void TriggerJob(TChartTrendline Contrast, ChartSeries DefaultOffset)
		{
			// Only Linear leads to work; the other listed types and any unlisted type do nothing.
			switch (Contrast.TrendlineType)
			{
				case TChartTrendlineType.Exponential:
				case TChartTrendlineType.Logarithmic:
				case TChartTrendlineType.MovingAverage:
				case TChartTrendlineType.Polynomial:
				case TChartTrendlineType.Power:
					break;
				case TChartTrendlineType.Linear:
					RunStep2(Contrast, DefaultOffset);
					break;
			}
		}

		private void RunStep2(TChartTrendline TextSnapshot, ChartSeries MaxDisplaySize)
		{
			TChartOptions TimeTrigger = TypeRef[MaxDisplaySize.ChartOptionsIndex];
			TChartType ServiceImplType = TimeTrigger.ChartType;

			// Only scatter and bubble charts with categories take x from category values; Z true
			// means x is the one-based point position.
			bool DontmindPos = (ServiceImplType == TChartType.Scatter || ServiceImplType == TChartType.Bubble);
			bool Z = (MaxDisplaySize.CategoriesValues == null || !DontmindPos);

			// The point count is the data length, or for category x the category length capped by
			// the data length: 5 categories and 3 values give 3.
			int ZoomOnSelection = Z ? MaxDisplaySize.DataValues.Length : MaxDisplaySize.CategoriesValues.Length;
			if (MaxDisplaySize.DataValues.Length < ZoomOnSelection) ZoomOnSelection = MaxDisplaySize.DataValues.Length;
			if (ZoomOnSelection <= 0) return;

			double TruncateStream = 0;
			double FoundL = 0;
			double Lp = 0;
			double D = 0;
			int Used = 0;


			// A fixed intercept is subtracted from every y, so the fit only has to find a slope.
			double SomewhereH = (TextSnapshot.Intercept == null) ? 0 : TextSnapshot.Intercept.Value;
			for (int i = 0; i < ZoomOnSelection; i++)
			{
				double StdPosEnd = i + 1;

				if (!Z)
				{
					object SrcMaxTx = MaxDisplaySize.CategoriesValues[i];
					// A point is skipped when its x or its y is not a double; Used counts only
					// points with both.
					if (!(SrcMaxTx is double)) continue;
					StdPosEnd = (double)SrcMaxTx;
				}

				object WpdName = MaxDisplaySize.DataValues[i];
				if (WpdName is double)
				{
					double RevTable = ((double)WpdName) - SomewhereH;

					Used++;
					TruncateStream += StdPosEnd;
					FoundL += RevTable;
					Lp += StdPosEnd * RevTable;
					D += StdPosEnd * StdPosEnd;
				}
			}

			double InMoveSearch = 0;
			double Name = 0;
			double RootStream = 0;
			double AttrValue = 0;

			if (TextSnapshot.Intercept != null)
			{
				// D is 0 when no point was used or every used x is 0, and the method stops.
				if (D == 0) return;
				InMoveSearch = TextSnapshot.Intercept.Value;
				// The line passes through (0, intercept), so the slope is Σxy/Σx² on the shifted
				// y: intercept 1 with points (1,3) and (2,5) gives shifted y 2 and 4, Σxy 10, Σx²
				// 5, slope 2.
				Name = Lp / D;
				RootStream = Name;
				AttrValue = InMoveSearch;
			}

			if (TextSnapshot.Intercept == null)
			{
				// Least squares: slope = (nΣxy−ΣxΣy)/(nΣx²−(Σx)²). For points (1,2),(2,4),(3,6):
				// (3·28−6·12)/(3·14−36)=2. n here counts the points used, not skipped ones.
				double LongH = Used * Lp - TruncateStream * FoundL;
				double D0 = Used * D - TruncateStream * TruncateStream;

				if (D0 == 0) return;

				RootStream = LongH / D0;
				AttrValue = SomewhereH + (FoundL - RootStream * TruncateStream) / Used;

				if (TextSnapshot.Intercept == null)
				{
					RootStream = LongH / D0;
					// Intercept is (Σy − slope·Σx)/n; SomewhereH is 0 on this path. For the points
					// in the comment above: (12 − 2·6)/3 = 0.
					AttrValue = (FoundL - RootStream * TruncateStream) / Used;
					Name = RootStream;
					InMoveSearch = AttrValue;
				}
			}

			if (TextSnapshot.DisplayRSquared)
			{
				double TopResPos = 0;
				double TopAttrValue = 0;

				// Both fit paths returned when Used is 0, so this division is defined; the
				// reference level is the mean of the original y, or 0 when the intercept is fixed
				// at 0.
				double LME = (TextSnapshot.Intercept != null && SomewhereH == 0) ? 0 : (FoundL / Used + SomewhereH);

				for (int i = 0; i < ZoomOnSelection; i++)
				{
					double StdPosEnd = i + 1;
					if (!Z)
					{
						object GinExecute = MaxDisplaySize.CategoriesValues[i];
						if (!(GinExecute is double)) continue;
						StdPosEnd = (double)GinExecute;
					}

					object GoEndpointName = MaxDisplaySize.DataValues[i];
					if (GoEndpointName is double)
					{
						double x = (double)GoEndpointName;

						// Sums squared deviations of the fitted values and of the actual y from
						// the reference level; their ratio is R squared.
						TopResPos += Math.Pow(RootStream * StdPosEnd + AttrValue - LME, 2);
						TopAttrValue += Math.Pow(x - LME, 2);
					}
				}

				if (TopAttrValue > 0)
				{
					double RSquared = TopResPos / TopAttrValue;
				}

			}

			// Dominates yields a TUIPen that the using block disposes at the end.
			using (Dominates(TimeTrigger, MaxDisplaySize, TextSnapshot))
			{
				double MatchRanges;
				int Direction;

                double PropProtect, DynMethods;
				FlexCel.Render.RatioOps.GetHttpHandler(
					QueryBuilder,
					DelayInMs[TimeTrigger.AxisNumber],
					DelayInMs[TimeTrigger.AxisNumber].MultiLine,
					false,
					DelayInMs[TimeTrigger.AxisNumber].UsingVariable,
					out MatchRanges,
					out Direction,
					out PropProtect,
					out DynMethods);

				// Stops when the axis value is NaN, infinite, zero, or of a different sign than
				// Direction.
				if (double.IsNaN(PropProtect) || double.IsInfinity(PropProtect) || PropProtect == 0 || Math.Sign(PropProtect) != Math.Sign(Direction)) return;

				double PubBlock = 0;
				double AggreateWindow = 0;

				// Positional x spans 1 to the point count; category x spans the smallest to the
				// largest numeric category.
				if (Z)
				{
					PubBlock = 1;
					AggreateWindow = ZoomOnSelection;
				}
				else
				{
					bool YI = true;

					for (int i = 0; i < ZoomOnSelection; i++)
					{
						double StdPosEnd = i + 1;
						object SrcMaxTx = MaxDisplaySize.CategoriesValues[i];
						if (!(SrcMaxTx is double)) continue;
						double PrimitiveN = (double)SrcMaxTx;

						// YI makes the first numeric category set both bounds, since the starting
						// zeros are not data; with no numeric category both stay 0.
						if (PrimitiveN < PubBlock || YI) PubBlock = PrimitiveN;
						if (PrimitiveN > AggreateWindow || YI) AggreateWindow = PrimitiveN;

						YI = false;
					}
				}
			}

		}

		private TUIPen Dominates(TChartOptions RouteIterator, ChartSeries IsBoundary, TChartTrendline AddAnnotations)
		{
			// A trendline with its own line options takes its pen from them; otherwise formatting
			// comes through FindBy with point index -1, which in either branch makes the
			// point-level options Options[-1], the series-wide entry.
			if (AddAnnotations.LineOptions != null) return OAKLEY1024.ToBytes(AddAnnotations.LineOptions, TChartStyleEntry.IsVirtual, true);
			TypeCast CR = PageUp.FindBy(RouteIterator, -1, IsBoundary);
			return OAKLEY1024.ClusterRecover(RouteIterator, RouteIterator.SeriesOptions, CR.GitCommitHash, CR.SEALED, CR.RequestCodec, false, CR.ForKeywordRole);
		}
	}
}

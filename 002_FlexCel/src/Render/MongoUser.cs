/*
 * Support types for chart rendering: label lookup, point sorting on date axes, label overlap
 * avoidance and series color selection. DataLabelCache groups data labels by series and by chart
 * options, with PointLabelList holding each group by point index. GetLabels copies a chart
 * options' default labels into a series' entry the first time that series asks for them.
 * DateAxisInfo must have LoadValues called before its Min, Max and index maps mean anything.
 * LabelCollisionTracker keeps a short history of placed label rectangles and measures new labels
 * against it. SeriesColorInfo decides once, in its constructor, whether colors vary by point or by
 * series, and GetColorData applies that choice to each point.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Render
{
	/// <summary>
	/// Dictionary key made of a series index and a chart options index, where -1 in either slot
	/// means that slot is not used.
	/// </summary>
	internal struct LabelKey
	{
		private readonly int SeriesIndex;
		private readonly int OptionsIndex;

		public LabelKey(int aSeriesIndex, int aOptionsIndex)
		{
			SeriesIndex = aSeriesIndex;
			OptionsIndex = aOptionsIndex;
		}

        public override bool Equals(object obj)
        {
            if (!(obj is LabelKey))
                return false;

			return (LabelKey)obj == this;
        }

        /// <summary>
        /// Hashes both indexes together through GsaslSession.AsTask, so keys equal under == also
        /// hash the same.
        /// </summary>
        public override int GetHashCode()
        {
			return GsaslSession.AsTask(new int[] { SeriesIndex, OptionsIndex });
        }

		public static bool operator == (LabelKey left, LabelKey right)
		{
			return left.SeriesIndex == right.SeriesIndex && left.OptionsIndex == right.OptionsIndex;
		}

		public static bool operator != (LabelKey left, LabelKey right)
		{
			return !(left == right);
		}
	}

	/// <summary>
	/// Labels stored under (series, -1) belong to one series; labels stored under (-1, options) are
	/// the defaults of one chart options entry and are copied per series on demand.
	/// </summary>
	internal class DataLabelCache: Dictionary<LabelKey, PointLabelList>
	{
		internal DataLabelCache(TDataLabel[] dataLabels, TChartOptions[] chartOptions)

		{
			// Each default label is stamped with -1 for point and series, so it is stored under
			// point index -1 in its options entry.
			for (int i = 0; i < chartOptions.Length; i++)
			{
				if (chartOptions[i].DefaultLabel != null)
				{
					chartOptions[i].DefaultLabel.DataPointIndex = -1;
					chartOptions[i].DefaultLabel.SeriesIndex = -1;
					AddLabel(-1, new ContainsADest(TUIRectangle.Empty, chartOptions[i].DefaultLabel, 0, false, null), i);
				}
			}

			// Only labels with LinkedTo set to DataLabel are cached, each under its own series
			// with options slot -1.
			foreach (TDataLabel e in dataLabels)
			{
				if (e.LinkedTo == TLinkOption.DataLabel)
					AddLabel(e.SeriesIndex, new ContainsADest(TUIRectangle.Empty, e, 0, false, null), -1);
			}
		}

		/// <summary>
		/// Reuses the list that GetLabels returns, which can be a copy of a default list.
		/// Dictionary.Add throws if the same point index is stored twice in one list.
		/// </summary>
		private void AddLabel(int seriesIndex, ContainsADest label, int optionsIndex)
		{
			PointLabelList labels = GetLabels(seriesIndex, optionsIndex);
			if (labels == null)
			{
				labels = new PointLabelList();
				Add(new LabelKey(seriesIndex, optionsIndex), labels);
			}

			labels.Store(label.UpperBounds.DataPointIndex, label);
		}

		/// <summary>
		/// A series entry always wins, and once one exists it is returned whatever optionsIndex is
		/// passed. Otherwise the default list of optionsIndex is copied, each copy gets
		/// seriesIndex, and the copy is cached under (seriesIndex, -1). Returns null when neither
		/// entry exists.
		/// </summary>
		internal PointLabelList GetLabels(int seriesIndex, int optionsIndex)
		{
			if (TryGetValue(new LabelKey(seriesIndex, -1), out PointLabelList labels))
				return labels;


			if (TryGetValue(new LabelKey(-1, optionsIndex), out labels) && labels != null)
			{
				PointLabelList newLabels = new PointLabelList();
				foreach (int i in labels.Keys)
				{
					// Each label goes through SetOnlyIndexer before its series index is set, so
					// changes are made to what that call returns rather than being written to the
					// default entry itself.
					ContainsADest label = labels[i].SetOnlyIndexer();
					if (label.UpperBounds != null) label.UpperBounds.SeriesIndex = seriesIndex;
					newLabels.Store(i, label);
				}

				labels = newLabels;
				Add(new LabelKey(seriesIndex, -1), labels);
				return labels;
			}

			return null;
		}
	}

	/// <summary>
	/// Labels of one series keyed by point index, where -1 holds the default label.
	/// </summary>
	internal class PointLabelList : Dictionary<int, ContainsADest>
	{
		/// <summary>
		/// Largest point index stored so far. It starts at 0, so storing only the -1 default leaves
		/// it at 0.
		/// </summary>
		internal int MaxPointIndex;
		internal ContainsADest this[int pointIndex]
		{
			get
			{
                // Returns null for a point with no label instead of throwing, unlike the base
                // Dictionary indexer.
                return TryGetValue(pointIndex, out ContainsADest label) ? label : null;
			}

		}

		internal void Store(int pointIndex, ContainsADest label)
		{
			if (pointIndex > MaxPointIndex) MaxPointIndex = pointIndex;
			Add(pointIndex, label);
		}

	}

	internal struct SeriesDrawData
	{
		internal ChartSeries Series;
		internal TPointF[] Points;
		internal TChartOptions ChartOptions;
		internal StubAdapter Info1;
        internal StubAdapter Info2;

        internal SeriesDrawData(ChartSeries aSeries, TPointF[] aPoints, TChartOptions aChartOptions, StubAdapter aInfo1, StubAdapter aInfo2)
		{
			Series = aSeries;
			Points = aPoints;
			ChartOptions = aChartOptions;
            Info1 = aInfo1;
            Info2 = aInfo2;
		}
	}

	internal class SeriesDrawDataList
	{
        private readonly List<SeriesDrawData> Items;


		internal SeriesDrawDataList()
		{
			Items = new List<SeriesDrawData>();
		}

		public void Add(SeriesDrawData item)
		{
			Items.Add(item);
		}

		public SeriesDrawData this[int index] => Items[index];

        public int Count => Items.Count;
    }

	/// <summary>
	/// Pairs a value with its source position so sorting by value still tells where each value came
	/// from.
	/// </summary>
	internal struct IndexedValue: IComparable
	{
		internal int Index;
		internal double Value;

		internal IndexedValue(int aIndex, double aValue)
		{
			Index = aIndex;
			Value = aValue;
		}

		public int CompareTo(object obj)
		{
			// Compares by Value only, so entries with equal values may end up in either order
			// after List.Sort.
			return Value.CompareTo(((IndexedValue)obj).Value);
		}
 
	}

	/// <summary>
	/// Maps category positions between their original order and ascending value order for a date
	/// axis, and tracks the rounded range.
	/// </summary>
	internal class DateAxisInfo
	{
		private int[] SortedPositions; //original index to sorted position
		private int[] OriginalIndexes; //sorted position to original index

        [Borrower]
        private readonly ExcelFile Xls;

		internal double Min; //minimum value, rounded to the date unit.
		internal double Max; //maximum value, rounded to the date unit.

		internal DateAxisInfo(ExcelFile aXls)
		{
			Xls = aXls;
		}

		/// <summary>
		/// Returns false when values is null or holds any non-null entry that is not a double. Only
		/// doubles are mapped and counted in Min and Max. If there are none, Min and Max keep their
		/// earlier values. Example: {5.0, null, 2.0} gives OriginalIndexes [2, 0, -1] and
		/// SortedPositions [1, -1, 0].
		/// </summary>
		internal bool LoadValues(ChartSeries series, TDateUnits units, object[] values)
		{
			if (values == null) return false;
			bool IsNumeric = true;

			var ets = new List<IndexedValue>(values.Length);
			bool First = true;
			for (int i = 0; i < values.Length; i++)
			{
				if (values[i] != null)
				{
					if (!(values[i] is double))
					{
						IsNumeric = false;
						continue;
					}
					double value = (double)values[i];
					ets.Add(new IndexedValue(i, value));
					if (First)
					{
						Min = RoundToUnit(value, units);
						Max = Min;
						First = false;
					}
					else
					{
						double rounded = RoundToUnit(value, units);
						if (rounded < Min) Min = rounded;
						if (rounded > Max) Max = rounded;
					}
				}
			}

			ets.Sort();
			SortedPositions = new int[values.Length];
			OriginalIndexes = new int[values.Length];

			// Slots with no numeric value behind them are marked -1.
			for (int i = 0; i < SortedPositions.Length; i++)
			{
				SortedPositions[i] = -1;
				OriginalIndexes[i] = -1;
			}

			for (int i = 0; i < ets.Count; i++)
			{
				OriginalIndexes[i] = ets[i].Index;
				SortedPositions[ets[i].Index] = i;
			}

			return IsNumeric;

		}

		/// <summary>
		/// Falls back to the index it was given when no map is loaded, when the index is past the
		/// end, or when the slot holds no numeric value (-1).
		/// </summary>
		internal int OriginalIndex(int sortedPosition)
		{
			if (OriginalIndexes == null || sortedPosition >= OriginalIndexes.Length || OriginalIndexes[sortedPosition] < 0) return sortedPosition;
			return OriginalIndexes[sortedPosition];
		}

		internal int SortedPosition(int index)
		{
			if (SortedPositions == null || index >= SortedPositions.Length || SortedPositions[index] < 0) return index;
			return SortedPositions[index];
		}


		internal double Range => Max - Min;


        /// <summary>
        /// Days are floored, Months go to the 1st of the month and Years to January 1, using the
        /// workbook's 1904 date setting. Any other unit returns the value unchanged.
        /// </summary>
        internal double RoundToUnit(double value, TDateUnits units)
		{
			switch (units)
			{
				case TDateUnits.Days:
					return Math.Floor(value);
				case TDateUnits.Months:
					DateTime YearDate = FlxDateTime.FromOADate(value, Xls.OptionsDates1904);
					return FlxDateTime.ToOADate(new DateTime(YearDate.Year, YearDate.Month, 1), Xls.OptionsDates1904);
				case TDateUnits.Years:
					return FlxDateTime.ToOADate(new DateTime(FlxDateTime.FromOADate(value, Xls.OptionsDates1904).Year, 1, 1), Xls.OptionsDates1904);
				default:
					return value;
			}
		}

		/// <summary>
		/// Static twin of RoundToUnit for stepping along the axis. Calendar arithmetic means adding
		/// one month to a 31st lands on the last day of the next month.
		/// </summary>
		internal static double AddUnits(double value, TDateUnits units, int count, bool dates1904)
		{
			switch (units)
			{
				case TDateUnits.Days:
					return FlxDateTime.ToOADate(FlxDateTime.FromOADate(value, dates1904).AddDays(count), dates1904);
				case TDateUnits.Months:
					return FlxDateTime.ToOADate(FlxDateTime.FromOADate(value, dates1904).AddMonths(count), dates1904);
				case TDateUnits.Years:
					return FlxDateTime.ToOADate(FlxDateTime.FromOADate(value, dates1904).AddYears(count), dates1904); 
				default:
					return value;
			}
		}


		/// <summary>
		/// Rough length of a unit in days: 30 for a month, 365 for a year, 1 otherwise.
		/// </summary>
		internal static int DaysInUnit(TDateUnits units)
		{
			switch (units)
			{
				case TDateUnits.Months:
					return 30;
				case TDateUnits.Years:
					return 365;
				default:
					return 1;
			}
		}

	}

	/// <summary>
	/// Tracks rectangles of labels already placed so new labels can be tested against them and
	/// moved.
	/// </summary>
	internal class LabelCollisionTracker
	{
        private readonly List<TUIRectangle> Rects;

		internal LabelCollisionTracker()
		{
            Rects = new List<TUIRectangle>();
        }

		/// <summary>
		/// History is capped at 30. The oldest entry after index 0 is dropped, so the first
		/// rectangle is never lost, which KeepFirst also relies on.
		/// </summary>
		internal void AddRect(TUIRectangle rect)
		{
			Rects.Add(rect);
			if (Rects.Count > 30) Rects.RemoveAt(1);
		}

		internal bool HasRects()
		{
			return Rects.Count > 0;
		}

		internal bool Intersects(TUIRectangle rect)
		{
			for (int i = 0; i < Rects.Count; i++)
			{
				if (RectsIntersect(Rects[i], rect)) return true;
			}

			return false;
		}

		/// <summary>
		/// Edges that touch count as an intersection, because only a strict gap returns false.
		/// </summary>
		private bool RectsIntersect(TUIRectangle r1, TUIRectangle r2)
		{
			if (r1.Left > r2.Right) return false;
			if (r2.Left > r1.Right) return false;
			if (r1.Top > r2.Bottom) return false;
			if (r2.Top > r1.Bottom) return false;
			return true;
		}

		/// <summary>
		/// Moves labelRect away from the last placed rectangle along the axis where that
		/// rectangle's center is closer to (centerX, centerY), leaving a 2-unit gap. Example:
		/// canMoveRight, center (0,0), last rectangle centered at (10,-5): 10 is not below 5, so dy
		/// = a.Bottom - labelRect.Top + 2.
		/// </summary>
		internal void GetOffset(double centerX, double centerY, TUIRectangle labelRect, out double dx, out double dy, bool canMoveRight)
		{
			dx = 0;
			dy = 0;
			TUIRectangle a = Rects[^1];
			double ax = a.X + a.Width / 2;
			double ay = a.Y + a.Height / 2;

			if (canMoveRight && ax >= centerX)
			{
				if (ay < centerY)
				{
					if (ax - centerX < centerY - ay)
					{
						dx=a.Right - labelRect.Left + 2;
						return;
					}
					else
					{
						dy = a.Bottom - labelRect.Top + 2;
						return;
					}
				}
				else
				{
					if (ax - centerX < ay - centerY)
					{
						dx = a.Left - labelRect.Width - 2 - labelRect.Left;
						return;
					}
					else
					{
						dy = a.Bottom - labelRect.Top + 2;
						return;
					}
				}
			}
			else
			{
				if (ay < centerY)
				{
					if (ax - centerX < centerY - ay)
					{
						dx = a.Left - labelRect.Width - 2 - labelRect.Left;
						return;
					}
					else
					{
						dy = a.Top - labelRect.Height - 2 - labelRect.Top;
						return;
					}
				}
				else
				{
					if (ax - centerX < ay - centerY)
					{
						dx = a.Left - labelRect.Width - 2 - labelRect.Left;
						return;
					}
					else
					{
						dy = a.Top - labelRect.Height - 2 - labelRect.Top;
						return;
					}

				}
			}
		}

		/// <summary>
		/// Tests only the second-to-last rectangle, returning 1 or 0, and returns 0 when fewer than
		/// two are tracked.
		/// </summary>
		internal int IntersectsLine(TPointF p1, TPointF p2)
		{
			if (Rects.Count < 2) return 0;
			return RectIntersectsLine(Rects[^2], p1, p2) ? 1 : 0;
		}

		/// <summary>
		/// A bounding-box check comes first, then the line's height at the rectangle's left and
		/// right edges. Example: (0,0)-(10,10) against Left 6, Right 8, Top 0, Bottom 2 gives
		/// heights 6 and 8, both below Bottom, so false.
		/// </summary>
		private bool RectIntersectsLine(TUIRectangle rect, TPointF p1, TPointF p2)
		{
			double maxX = Math.Max(p1.X, p2.X);
			double minX = Math.Min(p1.X, p2.X);
			double maxY = Math.Max(p1.Y, p2.Y);
			double minY = Math.Min(p1.Y, p2.Y);
			if (rect.Left > maxX) return false;
			if (rect.Right < minX) return false;
			if (rect.Top > maxY) return false;
			if (rect.Bottom < minY) return false;

			// Also stops a division by zero in the slope below.
			if (p1.X == p2.X) return true; //vertical line. No need for complex tests.

			double slope = (p2.Y - p1.Y) / (p2.X - p1.X);

			double yLeft = slope * (rect.Left - p1.X) + p1.Y;
			double yRight = slope * (rect.Right - p1.X) + p1.Y;

			if (yLeft < rect.Top && yRight < rect.Top) return false;
			if (yLeft > rect.Bottom && yRight > rect.Bottom) return false;
			return true;
		}

		internal void KeepFirst()
		{
			if (HasRects())
			{
				TUIRectangle first = Rects[0];
				Rects.Clear();
				Rects.Add(first);
			}
		}
	}

	internal struct DoubleQuintet
	{
		public double Value1;
		public double Value2;
		public double Value3;
		public double Value4;
		public double Value5;

		public DoubleQuintet(double aValue1, double aValue2, double aValue3, double aValue4, double aValue5)
		{
			Value1 = aValue1;
			Value2 = aValue2;
			Value3 = aValue3;
			Value4 = aValue4;
			Value5 = aValue5;
		}


	}

	/// <summary>
	/// Colors come from point positions when SingleSeries is true and from series numbers
	/// otherwise.
	/// </summary>
	internal class SeriesColorInfo
	{
		private readonly ChartSeries[] Series;

		private readonly int SeriesCount;
		internal readonly bool SingleSeries;

		public SeriesColorInfo(TChartOptions[] chartOptions, ChartSeries[] series)
		{
			Series = series;
			CalcSeriesInfo(chartOptions, Series, out SeriesCount, out SingleSeries);
		}

		/// <summary>
		/// In single-series mode, when chartOptions is null or ChangeColorsOnEachSeries is set, the
		/// point index is the color index and the first series' value count is the color count.
		/// Otherwise that series' number is used with a count of 1. Options entry -1 supplies the
		/// defaults.
		/// </summary>
		public ColorData GetColorData(TChartOptions chartOptions, int pointIndex, ChartSeries series)
		{
			int seriesIndexToTranslate;
			int seriesCount;
			ChartSeriesOptions DefaultOptions;
			ChartSeriesOptions CurrentOptions;

			if (SingleSeries)
			{
				CurrentOptions = Series[0].Options[pointIndex];
				seriesIndexToTranslate = chartOptions == null || chartOptions.ChangeColorsOnEachSeries ? pointIndex: Series[0].SeriesNumber;
				seriesCount = chartOptions == null || chartOptions.ChangeColorsOnEachSeries? Series[0].DataValues.Length : 1;
				DefaultOptions = Series[0].Options[-1];
			}
			else
			{
				seriesIndexToTranslate = series.SeriesNumber;
				seriesCount = SeriesCount;
				DefaultOptions = series.Options[-1];
				CurrentOptions = series.Options[pointIndex];
			}

			return new ColorData(seriesIndexToTranslate, seriesCount, DefaultOptions, CurrentOptions);

		}

		/// <summary>
		/// seriesCount becomes the larger of the array length and the highest SeriesNumber.
		/// singleSeries stays true only if no series uses series colors and every series uses
		/// options index 0 or below.
		/// </summary>
		private static void CalcSeriesInfo(TChartOptions[] chartOptions, ChartSeries[] series, out int seriesCount, out bool singleSeries)
		{
			seriesCount = series.Length;
			singleSeries = true;
			for (int i = 0; i < series.Length; i++)
			{
				if (series[i].SeriesNumber > seriesCount) seriesCount = series[i].SeriesNumber;
				int optionsIndex = series[i].ChartOptionsIndex;
				if (UsesSeriesColors(chartOptions, optionsIndex, series[i].Options, series.Length)) singleSeries = false; //only individual options

				if (optionsIndex > 0) singleSeries = false; //not shared.
			}
		}

		/// <summary>
		/// Pie charts never use series colors. With exactly one chart options entry and one series,
		/// ChangeColorsOnEachSeries turns them off, and so do non-area charts whose options list
		/// has several entries or only one with no -1 entry. Every other case returns true.
		/// </summary>
		private static bool UsesSeriesColors(TChartOptions[] chartOptions, int optionsIndex, TSeriesOptionsList seriesOptions, int seriesCount)
		{
			if (chartOptions[optionsIndex].ChartType == TChartType.Pie) return false;
			if (chartOptions.Length == 1 && seriesCount == 1) //In this case, one color per series wont make a difference.
			{
				//if no more than 1 series with individual options.
				if (chartOptions[optionsIndex].ChangeColorsOnEachSeries) return false;
				if (seriesOptions != null && chartOptions[optionsIndex].ChartType != TChartType.Area)
				{
					//do not allow colorfill image here is there is only one series.
					if (seriesOptions.Count > 1 || seriesOptions.Count == 1 && seriesOptions[-1] == null)
						return false;
				}
			}


			return true;
		}
	}

	/// <summary>
	/// Result of GetColorData: which color to pick out of how many, plus the default and the
	/// point's own series options.
	/// </summary>
	internal struct ColorData
	{
		public readonly int ColorIndex;
		public readonly int ColorCount;
		public readonly ChartSeriesOptions DefaultOptions;
		public readonly ChartSeriesOptions Options;

		public ColorData(int aColorIndex, int aColorCount, ChartSeriesOptions aDefaultOptions, ChartSeriesOptions aOptions)
		{
			ColorIndex = aColorIndex;
			ColorCount = aColorCount;
			DefaultOptions = aDefaultOptions;
			Options = aOptions;
		}


	}

	internal struct IntPair
	{
		internal readonly int First;
		internal readonly int Second;

		public IntPair(int aFirst, int aSecond)
		{
			First = aFirst;
			Second = aSecond;
		}

	}

}

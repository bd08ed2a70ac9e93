/*
 * Holds the bookkeeping types that chart rendering uses for data labels and for sorted data
 * points. Labels sit in a two-level map: DefaultSeriesLabels maps a SeriesLabelKey to a
 * DataPointLabelPerDataPointList, and that list maps a data point index to a DataLabelInfo.
 * Defaults taken from chart options are stored under series -1. The first time a series asks for
 * them, they are deep-copied into an entry for that series, so editing one series leaves the
 * shared defaults alone. DataPointSorter orders a series' numeric values and keeps the index
 * mapping in both directions. It also rounds date serials to days, months or years to get the
 * value range.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Render
{
	internal struct SeriesLabelKey
	{
		/// <summary>
		/// Together with ChartOptionsIndex, -1 marks the unused half of the key: (s, -1) holds
		/// labels for series s and (-1, c) holds defaults from chart options c.
		/// </summary>
		private readonly int SeriesIndex;
		private readonly int ChartOptionsIndex;

		public SeriesLabelKey(int seriesIndex, int chartOptionsIndex)
		{
			this.SeriesIndex = seriesIndex;
			this.ChartOptionsIndex = chartOptionsIndex;
		}

	#region Equals and GetHashCode implementation
		/// <summary>
		/// Equal only when both indices match; an object of any other type gives false.
		/// </summary>
		public override bool Equals(object obj)
		{
			if (!(obj is SeriesLabelKey))
				return false;
		    return (SeriesLabelKey)obj == this;
		}

		public override int GetHashCode()
		{
			return LeafLabel.IsUniqueName(SeriesIndex, ChartOptionsIndex);
		}

		public static bool operator ==(SeriesLabelKey left, SeriesLabelKey right)
		{
			return left.SeriesIndex == right.SeriesIndex && left.ChartOptionsIndex == right.ChartOptionsIndex;
		}

		public static bool operator !=(SeriesLabelKey left, SeriesLabelKey right)
		{
			return !(left == right);
		}	
	#endregion
	}

	/// <summary>
	/// Stores the labels of each data point in a series.
	/// </summary>
	internal class DataPointLabelPerDataPointList: Dictionary<int, DataLabelInfo>
	{
		/// <summary>
		/// Highest data point index passed to Add. It starts at 0, so the -1 entry used for
		/// series-wide labels never raises it.
		/// </summary>
		internal int MaxDataPoint;

		/// <summary>
		/// Hides the dictionary indexer so a missing data point yields null instead of throwing.
		/// Calls made through a Dictionary-typed reference still throw.
		/// </summary>
		internal new DataLabelInfo this[int i]
		{
			get
			{
				DataLabelInfo ret;
				if (TryGetValue(i, out ret)) return ret;
				return null;
			}
		}

		internal new void Add(int dataPointIndex, DataLabelInfo dataLabelInfo)
		{
			if (dataPointIndex > MaxDataPoint) MaxDataPoint = dataPointIndex;
			base.Add(dataPointIndex, dataLabelInfo);
		}
	} 

	/// <summary>
	/// Stores the default data labels for each series.
	/// </summary>
	internal class DefaultSeriesLabels : Dictionary<SeriesLabelKey, DataPointLabelPerDataPointList>
	{
		/// <summary>
		/// Both sources are loaded up front. Each chart options default label goes under (-1,
		/// options index) at data point -1. Each alternate label linked to a data label goes under
		/// (its series, -1) at its own data point index.
		/// </summary>
		internal DefaultSeriesLabels(TDataLabel[] alternateDefaultSeriesLabels, TChartOptions[] options)
		{
			//Get all default series labels.
			for (int i = 0; i < options.Length; i++)
			{
				if (options[i].DefaultLabel != null)
				{
					TDataLabel m = options[i].DefaultLabel;
					// The label is changed in place, so the TDataLabel held by options[i] also
					// ends up with both indices at -1.
					m.DataPointIndex = -1;
					m.SeriesIndex = -1;
					Add(-1, new DataLabelInfo(TUIRectangle.Empty, m, 0, false, null), i);
				}
			}

			//and alternateDefaultSeriesLabels
			foreach (TDataLabel m in alternateDefaultSeriesLabels) 
			{
				if (m.LinkedTo != TLinkOption.DataLabel) continue;
				Add(m.SeriesIndex, new DataLabelInfo(TUIRectangle.Empty, m, 0, false, null), -1);
			}
		}

		/// <summary>
		/// Gets or creates the list for key (i, j) through GetSeriesLabels, then files the info by
		/// its label's DataPointIndex; a repeated index throws as Dictionary.Add does.
		/// </summary>
		private void Add(int i, DataLabelInfo dataLabelInfo, int j)
		{
			DataPointLabelPerDataPointList ret = GetSeriesLabels(i, j);
			if (ret == null)
			{
				ret = new DataPointLabelPerDataPointList();
				Add(new SeriesLabelKey(i,j), ret);
			}

			ret.Add(dataLabelInfo.Label.DataPointIndex, dataLabelInfo);
		}

		/// <summary>
		/// A per-series entry (seriesIndex, -1) wins. Failing that, the defaults under (-1,
		/// chartOptionsIndex) are cloned, retargeted to seriesIndex and cached under (seriesIndex,
		/// -1). Example: the first call for series 2 with options 0 copies the options 0 defaults,
		/// and each later call for series 2 returns that copy whatever chartOptionsIndex it passes.
		/// Returns null when neither key exists.
		/// </summary>
		internal DataPointLabelPerDataPointList GetSeriesLabels(int seriesIndex, int chartOptionsIndex)
		{
			DataPointLabelPerDataPointList ret;

			if (TryGetValue(new SeriesLabelKey(seriesIndex, -1), out ret)) return ret;
			if (TryGetValue(new SeriesLabelKey(-1, chartOptionsIndex), out ret) && ret != null)
			{
				DataPointLabelPerDataPointList newSeriesDefaults = new DataPointLabelPerDataPointList();

				foreach (int k in ret.Keys)
				{
					// Clone copies the label too, so setting SeriesIndex below leaves the shared
					// default untouched.
					DataLabelInfo dataLabelInfo = ret[k].Clone();
					if (dataLabelInfo.Label != null) dataLabelInfo.Label.SeriesIndex = seriesIndex;
					newSeriesDefaults.Add(k, dataLabelInfo);
				}

				ret = newSeriesDefaults;
				Add(new SeriesLabelKey(seriesIndex, -1), ret);
				return ret;
			}

			return null;
		}
	}

	internal struct LabelArea
	{
		internal TUIRectangle Bounds;
		internal bool PlotAreaAligned;
		internal bool LineIsPrivate;

		public LabelArea(TUIRectangle dataLabelArea, bool plotAreaAligned, bool lineIsPrivate)
		{
			Bounds = dataLabelArea;
			PlotAreaAligned = plotAreaAligned;
			LineIsPrivate = lineIsPrivate;
		}

		public LabelArea(TUIRectangle dataLabelArea): this(dataLabelArea, false, false)
		{
		}
	}
	
	/// <summary>
	/// The information that is stored for each data point value.
	/// </summary>
	internal class DataLabelInfo
	{
		internal LabelArea Area;
		internal TDataLabel Label;
		internal double XValue;
		internal bool HorizLines;
		[Borrower] internal ChartLineOptions LineOptions;
		internal Input1CheckerA Alignment;
		internal CV_CFL_CODE Placement;
		internal double OffsetX;
		internal double OffsetY;
		internal TPointF AnchorPoint;
		internal TUIRectangle LabelRect;
		internal bool Placed;
		internal int SortOrder;
		[Borrower] internal FavoriteSite PointAttributes;
		[Borrower] internal FavoriteSite PreviousPointAttributes;
		internal DataPointGeometry Geometry;

		/// <summary>
		/// Alignment and Placement start at Input1CheckerA.UserInitiated and CV_CFL_CODE.Redostack;
		/// Geometry, the attributes and the placement fields keep their type defaults.
		/// </summary>
		internal DataLabelInfo(TUIRectangle area,
					 TDataLabel label,
					double XValue,
					bool horizLines,
					ChartLineOptions options)
		{
			this.Area = new LabelArea(area);
			this.Label = label;
			this.XValue = XValue;
			this.Alignment = Input1CheckerA.UserInitiated;
			this.Placement = CV_CFL_CODE.Redostack;
			this.HorizLines = horizLines;
			this.LineOptions = options;
		}

		/// <summary>
		/// Returns a copy of ourselves, that can be edited without affecting this instance.
		/// </summary>
		public DataLabelInfo Clone()
		{
			// MemberwiseClone copies value fields such as the offsets. Label, LineOptions and
			// Geometry are then replaced by their own clones, while PointAttributes and
			// PreviousPointAttributes stay shared with this instance.
			DataLabelInfo pack = (DataLabelInfo)MemberwiseClone();

			if (Label != null) pack.Label = (TDataLabel)Label.Clone();

			if (LineOptions != null) pack.LineOptions = (ChartLineOptions)LineOptions.Clone();

			if (Geometry != null) pack.Geometry = Geometry.Clone();


			return pack;
		}
	}

	internal class DataPointGeometry
	{
		internal double BarOrder;
		internal double SeriesLine;
		internal double SeriesArea;
		internal double PlotAreaValue;
		internal double PlotAreaCategory;
		internal TUIRectangle Bounds;
		internal Input1CheckerA Alignment;
		internal CV_CFL_CODE Placement;
		internal double OffsetX;
		internal double OffsetY;

		/// <summary>
		/// barDoOrder is stored in BarOrder; Bounds, Alignment, Placement and the offsets keep
		/// their defaults.
		/// </summary>
		public DataPointGeometry(double seriesLine, double seriesArea, double barDoOrder, double plotAreaValue, double plotAreaCategory)
		{
			SeriesLine = seriesLine;
			SeriesArea = seriesArea;
			BarOrder = barDoOrder;
			PlotAreaValue = plotAreaValue;
			PlotAreaCategory = plotAreaCategory;
		}

		public DataPointGeometry Clone()
		{
			return (DataPointGeometry)MemberwiseClone();
		}
	}

	internal class SeriesPointData
	{
		internal TPointF[] Points;
		internal TPointF[] PreviousPoints;
		internal TPointF[] UpperPoints;
		internal TPointF[] LowerPoints;
		internal bool[] HasValue;
		internal bool[] IsEmpty;
		internal double Width;
		[Borrower] internal TChartDropBars DropBars;
	}

	internal struct SeriesDrawInfo
	{
		internal ChartSeries Series;
		internal TPointF[] IntersEdges;
		internal TChartOptions ChartOptions;
		internal FavoriteSite PointAttributes;
		internal FavoriteSite LinkAttributes;

		/// <summary>
		/// Parameter names differ from the fields they fill: overriding goes to ChartOptions,
		/// previousDataPointAttributes to PointAttributes and followLink to LinkAttributes.
		/// </summary>
		internal SeriesDrawInfo(ChartSeries series, TPointF[] intersEdges, TChartOptions overriding,
			FavoriteSite previousDataPointAttributes, FavoriteSite followLink)
		{
			Series = series;
			IntersEdges = intersEdges;
			ChartOptions = overriding;
			PointAttributes = previousDataPointAttributes;
			LinkAttributes = followLink;
		}
	}

	/// <summary>
	/// Append-only: items can be added and read by index, but not replaced or removed.
	/// </summary>
	internal class SeriesDrawInfoList
	{
		private readonly List<SeriesDrawInfo> Items;

		internal SeriesDrawInfoList()
		{
			Items = new List<SeriesDrawInfo>();
		}

		public void Add(SeriesDrawInfo s)
		{
			Items.Add(s);
		}

		public SeriesDrawInfo this[int i]
		{
			get { return Items[i]; }
		}

		public int Length
		{
			get { return Items.Count; }
		}
	}

	internal struct IndexedValue: IComparable
	{
		internal IndexedValue(int i, double f)
		{
			Index = i;
			Value = f;
		}

		#region IComparable Members

		/// <summary>
		/// Orders by Value alone, ignoring Index; under Double.CompareTo a NaN sorts before every
		/// number. An argument that is not an IndexedValue throws on the cast.
		/// </summary>
		public int CompareTo(object obj)
		{
			IndexedValue f = (IndexedValue)obj;
			return Value.CompareTo(f.Value);
		}

		#endregion

		internal int Index;
		internal double Value;
	}
    
	internal class DataPointSorter
	{
		private int[] SortedIndex;
		private int[] UnsortedIndex;
		[Borrower] private readonly ExcelFile Workbook;
		internal double MinValue;
		internal double MaxValue;

		internal DataPointSorter(ExcelFile workbook)
		{
			Workbook = workbook;
		}

		/// <summary>
		/// Returns false when Data is null or holds any non-null entry that is not a double. Such
		/// entries are skipped, and the index maps still cover the doubles. MinValue and MaxValue
		/// come from values rounded by RoundToUnit, while the sort uses the raw values.
		/// </summary>
		internal bool SortValues(ChartSeries Series, TDateUnits dateUnits, object[] Data)
		{
			if (Data == null) return false;

			bool ret = true;
			List<IndexedValue> list = new List<IndexedValue>(Data.Length);
			// True until the first double is seen, which seeds MinValue and MaxValue. With no
			// doubles at all, both keep their earlier values.
			bool valueFound = true;
			for (int i = 0; i < Data.Length; i++)
			{
				if (Data[i] == null) continue;
				if (!(Data[i] is double)) {ret = false; continue;}
				double f = (double)Data[i];

				list.Add(new IndexedValue(i, f));
				if (valueFound)
				{
					MinValue = RoundToUnit(f, dateUnits);
					MaxValue = MinValue;
					valueFound = false;
				}
				else
				{
					double unitValue = RoundToUnit(f, dateUnits);
					if (unitValue < MinValue) MinValue = unitValue;
					if (unitValue > MaxValue) MaxValue = unitValue;
				}
			}
			// List.Sort is not stable, so equal values may end up in any order of their original
			// indices.
			list.Sort();

			// With k doubles out of n entries, UnsortedIndex slots k..n-1 and SortedIndex slots of
			// entries that are not doubles stay -1 below. Example: Data
			// {3.0, null, 1.0} gives UnsortedIndex {2, 0, -1} and SortedIndex {1, -1, 0}.
			SortedIndex = new int[Data.Length];
			UnsortedIndex = new int[Data.Length];

			for (int i = 0; i < SortedIndex.Length; i++)
			{
				SortedIndex[i] = -1;
				UnsortedIndex[i] = -1;
			}
			
			for (int i = 0; i < list.Count; i++)
			{
				UnsortedIndex[i] = list[i].Index;
				SortedIndex[list[i].Index] = i;
			}
			return ret;
		}

		/// <summary>
		/// Maps a sorted position to an index into Data. It falls back to the input when no sort
		/// has run, the position is past the end or the slot is -1. With UnsortedIndex {2, 0, -1},
		/// position 0 gives 2, and position 2 gives 2 by fallback.
		/// </summary>
		internal int GetUnsortedIndex(int dataPoint)
		{
			if (UnsortedIndex == null) return dataPoint;
			if (dataPoint >= UnsortedIndex.Length) return dataPoint;
			if (UnsortedIndex[dataPoint] < 0) return dataPoint;
			return UnsortedIndex[dataPoint];
		}

		/// <summary>
		/// Inverse of GetUnsortedIndex: the argument is an index into Data and the result is its
		/// sorted position, with the same fallbacks. With SortedIndex {1, -1, 0}, index 1 (a null
		/// entry) returns 1 unchanged.
		/// </summary>
		internal int GetSortedIndex(int sortedDataPoint)
		{
			if (SortedIndex == null) return sortedDataPoint;
			if (sortedDataPoint >= SortedIndex.Length) return sortedDataPoint;
			if (SortedIndex[sortedDataPoint] < 0) return sortedDataPoint;
			return SortedIndex[sortedDataPoint];
		}

		/// <summary>
		/// Spread of the rounded values; it is 0 when every double rounds to the same unit.
		/// </summary>
		internal double Range
		{
			get { return MaxValue - MinValue; }
		}

		/// <summary>
		/// Snaps a date serial to the start of its unit, using the workbook's 1904 date setting.
		/// Days floors 45.7 to 45, Months moves to the 1st of the same month and Years to January
		/// 1. Any other unit returns the value unchanged.
		/// </summary>
		internal double RoundToUnit(double value, TDateUnits dateUnits)
		{
			switch (dateUnits)
			{
				case TDateUnits.Days:
					return Math.Floor(value);
				case TDateUnits.Months:
					DateTime d = FlxDateTime.FromOADate(value, Workbook.OptionsDates1904);
					return FlxDateTime.ToOADate(new DateTime(d.Year, d.Month, 1), Workbook.OptionsDates1904);
				case TDateUnits.Years:
					return FlxDateTime.ToOADate(new DateTime(FlxDateTime.FromOADate(value, Workbook.OptionsDates1904).Year, 1, 1), Workbook.OptionsDates1904);
			}
			return value;
		}

		/// <summary>
		/// Shifts a date serial by period units through DateTime, so month and year steps follow
		/// calendar lengths. Any other unit ignores period and returns value.
		/// </summary>
		internal static double AddPeriod(double value, TDateUnits dateUnits, int period, bool date1904)
		{
			switch (dateUnits)
			{
				case TDateUnits.Days:
					return FlxDateTime.ToOADate(FlxDateTime.FromOADate(value, date1904).AddDays(period), date1904);
				case TDateUnits.Months:
					return FlxDateTime.ToOADate(FlxDateTime.FromOADate(value, date1904).AddMonths(period), date1904);
				case TDateUnits.Years:
					return FlxDateTime.ToOADate(FlxDateTime.FromOADate(value, date1904).AddYears(period), date1904);
			}
			return value;
		}

		/// <summary>
		/// Approximate unit lengths in days: 30 for months and 365 for years. Any other unit, Days
		/// included, gives 1.
		/// </summary>
		internal static int DaysInUnit(TDateUnits dateUnits)
		{
			switch (dateUnits)
			{
				case TDateUnits.Months: return 30;
				case TDateUnits.Years: return 365;
				default: return 1;

			}
		}
	}
}

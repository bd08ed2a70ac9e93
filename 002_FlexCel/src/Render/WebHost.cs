/*
 * Indexes data labels by series for chart rendering and holds helpers that reorder and bucket
 * numeric point values. WebHost maps a (series, tag) key to an EffectsManager, which maps point
 * index to a MsgMessage wrapping a label. Per-tag default labels are stored under a series of -1
 * and copied, with the real series index, the first time that series is asked for. SparkleWatcher
 * sorts a series' numbers, keeps both index mappings and the range of the bucketed values.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Render
{
	#region Internal classes
	internal class WebHost: Dictionary<ReifyParser, EffectsManager>
	{

		internal WebHost(TDataLabel[] dataLabels, TChartOptions[] dataTags)
		{
			for (int s = 0; s < dataTags.Length; s++)
			{
				if (dataTags[s].DefaultLabel != null) //we will only add this once to the index before all zero series.
				{
					dataTags[s].DefaultLabel.DataPointIndex = -1;
					dataTags[s].DefaultLabel.SeriesIndex = -1;
					AddPoint(-1, new MsgMessage(TUIRectangle.Empty, dataTags[s].DefaultLabel, 0), s);
				}
			}

			foreach (TDataLabel dl in dataLabels)
			{
				if (dl.LinkedTo != TLinkOption.DataLabel) continue;
				AddPoint(dl.SeriesIndex, new MsgMessage(TUIRectangle.Empty, dl, 0), -1);
			}
		}

		/// <summary>
		/// Creates the per-key dictionary on first use; the point key comes from the label's own
		/// DataPointIndex.
		/// </summary>
		private void AddPoint(int serIndex, MsgMessage msgMessage, int tagIndex)
		{
			EffectsManager lst = GetSeries(serIndex, tagIndex);
			if (lst == null)
			{
				lst = new EffectsManager();
				Add(new ReifyParser(serIndex, tagIndex), lst);
			}

			lst.AddPoint(msgMessage.CommitTimeout.DataPointIndex, msgMessage);
		}

		/// <summary>
		/// Labels registered directly for the series win. Otherwise the tag's default set is
		/// copied, each label's SeriesIndex is set, and the copy is stored under (seriesIndex, -1)
		/// so later calls return that same copy. Returns null when neither key exists.
		/// </summary>
		internal EffectsManager GetSeries(int seriesIndex, int tagIndex)
		{
			EffectsManager series;
			if (TryGetValue(new ReifyParser(seriesIndex, -1), out series)) return series;

			if (TryGetValue(new ReifyParser(-1, tagIndex), out series))
			{
				if (series != null)
				{
					EffectsManager levels = new EffectsManager();
					foreach (int k in series.Keys)
					{
						// A deep copy, so changing SeriesIndex leaves the shared template
						// untouched.
						MsgMessage labelI = series[k].ConvertItems();
						if (labelI.CommitTimeout != null) labelI.CommitTimeout.SeriesIndex = seriesIndex;
						levels.AddPoint(k, labelI);
					}

					series = levels;
					Add(new ReifyParser(seriesIndex, -1), series);


				}
				return series;
			}
			return null;
		}


	}

	/// <summary>
	/// Point index to label; the indexer returns null for an absent point instead of throwing.
	/// </summary>
	internal class EffectsManager: Dictionary<int, MsgMessage>
	{
		internal int MaxPoint;
		internal MsgMessage this[int pointIndex]
		{
			get
			{
				MsgMessage lbl;
				if (!TryGetValue(pointIndex, out lbl)) return null;
				return lbl;
			}
		}

		internal void AddPoint(int pointIndex, MsgMessage pointLabel)
		{
			// MaxPoint starts at 0, so negative indices such as -1 never lower it; Dictionary.Add
			// throws on a repeated index.
			if (pointIndex > MaxPoint) MaxPoint = pointIndex;
			Add(pointIndex, pointLabel);
		}
	}

	internal class MsgMessage
	{
		internal TUIRectangle Bounds;
		internal TDataLabel CommitTimeout;
		internal double VeryLenient;

		internal bool MakeReadOnly;
		internal ChartLineOptions FindExportKey;
		internal HoganPipeline Incoming;
		internal ExportSym NoRecentFiles;
		internal double RectanglesWhich;
		internal double TimeUnknown;
		internal TPointF HessianMul;
		internal APersistentSet Updates;
		internal APersistentSet Concurrent;
		internal MySource PreserveFilter;

		internal MsgMessage(TUIRectangle bounds, TDataLabel dataLabel, double FmtBuiltIn)
		{
			Bounds = bounds;
			CommitTimeout = dataLabel;
			VeryLenient = FmtBuiltIn;
			Incoming = HoganPipeline.BlockIdPrefix;
			NoRecentFiles = ExportSym.SizeElement;
		}

		/// <summary>
		/// Shallow clone, then separate copies of the label, line options and MySource, so the copy
		/// can be edited without changing the source.
		/// </summary>
		public MsgMessage ConvertItems()
		{
			MsgMessage lbl = (MsgMessage)MemberwiseClone();
			if (CommitTimeout != null) lbl.CommitTimeout = (TDataLabel)CommitTimeout.Clone();
			if (FindExportKey != null) lbl.FindExportKey = (ChartLineOptions)FindExportKey.Clone();
			if (PreserveFilter != null) lbl.PreserveFilter = PreserveFilter.OnNext();
			return lbl;
		}
	}

	internal class MySource
	{
		internal double EventsSource;
		internal double HttpsUrl;
		internal double DeclaredType;
		internal double ReadNumber;
		internal double Unrestricted;
		internal TUIRectangle DecimalIndex;
		internal HoganPipeline ContainsPlotAreaX;
		internal ExportSym CollectionType;
		internal double DecimalPosition;
		internal double LinuxAttribute;

		/// <summary>
		/// Arguments are not stored in declaration order: p goes to HttpsUrl and p_4 to
		/// EventsSource.
		/// </summary>
		public MySource(double p, double p_3, double p_4, double p_5, double p_6)
		{
			HttpsUrl = p;
			DeclaredType = p_3;
			EventsSource = p_4;
			ReadNumber = p_5;
			Unrestricted = p_6;
		}

		public MySource OnNext()
		{
			return (MySource)MemberwiseClone();
		}
	}

	internal class DestType
	{
		internal TPointF[] FinishWith;
		internal TPointF[] MoveToNext;
		internal TPointF[] DevelopModel;
		internal TPointF[] BaseTypeIndex;
		internal bool[] PermittedTypeIndex;
		internal bool[] FailOnMixed;
		internal double FolderItemsList;
		internal TChartDropBars KeepOrder;
	}

	internal class SparkleWatcher
	{
		int[] Skeleton, AtomicString;
		ExcelFile Context;

		internal SparkleWatcher(ExcelFile context)
		{
			Context = context;
		}

		/// <summary>
		/// Returns false at once for null input, leaving earlier mappings and range in place. Nulls
		/// are skipped; any non-double marks the result false but is left out of the sort.
		/// </summary>
		internal bool EmittedOptions(ChartSeries s, BaseTableQuery fmt, object[] values)
		{
			if (values == null) return false;
			bool allNums = true;

			List<ExistsCommand> notMissing = new List<ExistsCommand>(values.Length);
			bool first = true;
			for (int i = 0; i < values.Length; i++)
			{
				if (values[i] == null) continue;

				if (!(values[i] is Double))
				{
					allNums = false;
					continue;
				}

				double v = Convert.ToDouble(values[i]);
				notMissing.Add(new ExistsCommand(i, v));

				if (first)
				{
					// Min and max track converted values; with no numbers both keep their previous
					// values.
					CharsetDetectedMin = ConvertNumber(v, fmt);
					CharsetDetectMin = CharsetDetectedMin;
					first = false;
				}
				else
				{
					double cn = ConvertNumber(v, fmt);
					if (cn < CharsetDetectedMin) CharsetDetectedMin = cn;
					if (cn > CharsetDetectMin) CharsetDetectMin = cn;
				}
			}

			// Sorts the (index, value) pairs by ExistsCommand's ordering.
			notMissing.Sort();
			Skeleton = new int[values.Length];
			AtomicString = new int[values.Length];
			// Every slot starts with no mapping, so sorted tail slots and original slots that hold
			// no number make the lookups return the index unchanged.
			for (int i = 0; i < Skeleton.Length; i++)
			{
				Skeleton[i] = -1;
				AtomicString[i] = -1;
			}

			// AtomicString maps sorted position to original index and Skeleton maps original index
			// back; values {5, null, 2} give AtomicString [2, 0, -1] and Skeleton [1, -1, 0] if
			// sorted by value ascending.
			for (int i = 0; i < notMissing.Count; i++)
			{
				AtomicString[i] = notMissing[i].Border;
				Skeleton[notMissing[i].Border] = i;
			}

			return allNums;
		}

		/// <summary>
		/// Sorted position to original index; unmapped or out-of-range positions come back
		/// unchanged.
		/// </summary>
		internal int HandleReceivedData(int pointIndex)
		{
			if (AtomicString == null) return pointIndex;

			if (pointIndex >= AtomicString.Length) return pointIndex;
			if (AtomicString[pointIndex] < 0) return pointIndex;
			return AtomicString[pointIndex];
		}

		internal int FrameworkReleaseValue(int pointIndex)
		{
			if (Skeleton == null) return pointIndex;

			if (pointIndex >= Skeleton.Length) return pointIndex;
			if (Skeleton[pointIndex] < 0) return pointIndex;
			return Skeleton[pointIndex];
		}


		internal double CharsetDetectedMin;

		internal double CharsetDetectMin;
		/// <summary>
		/// Width of the converted value range, max minus min.
		/// </summary>
		internal double ControlDispatcher
		{
			get { return CharsetDetectMin - CharsetDetectedMin; }
		}

		/// <summary>
		/// Snaps a serial date down to its bucket start using the workbook's 1904 setting: floors
		/// for DbProvider (45000.75 becomes 45000), first of month for InlineI8, 1 January for
		/// VS2010Solution.
		/// </summary>
		internal double ConvertNumber(double PromptMessage, BaseTableQuery format)
		{

			switch (format)
			{
				case BaseTableQuery.DbProvider:
					return Math.Floor(PromptMessage);
				case BaseTableQuery.InlineI8:
					DateTime dt = FlxDateTime.FromOADate(PromptMessage, Context.OptionsDates1904);
					return FlxDateTime.ToOADate(new DateTime(dt.Year, dt.Month, 1), Context.OptionsDates1904);
				case BaseTableQuery.VS2010Solution:
					dt = FlxDateTime.FromOADate(PromptMessage, Context.OptionsDates1904);
					return FlxDateTime.ToOADate(new DateTime(dt.Year, 1, 1), Context.OptionsDates1904);
				default:
					return PromptMessage;
			}

		}

		/// <summary>
		/// Steps a serial date by amount days, months or years; other formats return the input
		/// unchanged.
		/// </summary>
		internal static double FixFileUrl(double leftMargin, BaseTableQuery fmt, int amount, bool date1904)
		{
			switch (fmt)
			{
				case BaseTableQuery.DbProvider:
					return FlxDateTime.ToOADate(FlxDateTime.FromOADate(leftMargin, date1904).AddDays(amount), date1904);
				case BaseTableQuery.InlineI8:
					return FlxDateTime.ToOADate(FlxDateTime.FromOADate(leftMargin, date1904).AddMonths(amount), date1904);
				case BaseTableQuery.VS2010Solution:
					return FlxDateTime.ToOADate(FlxDateTime.FromOADate(leftMargin, date1904).AddYears(amount), date1904);
				default:
					return leftMargin;
			}
		}

		/// <summary>
		/// Returns 30 or 365 for the month and year formats and 1 otherwise, roughly the days in
		/// one step of FixFileUrl.
		/// </summary>
		internal static int DefaultMatchKey(BaseTableQuery bd)
		{
			switch (bd)
			{
				case BaseTableQuery.InlineI8:
					return 30;
				case BaseTableQuery.VS2010Solution:
					return 365;
				default:
					return 1;
			}
		}
	}
	#endregion
}

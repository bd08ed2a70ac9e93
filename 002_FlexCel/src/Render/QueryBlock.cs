/*
 * Works out the numeric order of category values and their range after grouping dates by day,
 * month or year. PerformDelete must run first: it fills the two index maps and the min/max fields.
 * InSearch2 then maps a sorted position to an original index, and PersistReload does the reverse.
 * The static helpers step a date by whole units and give an approximate unit length in days.
 */
using System;
using System.Collections.Generic;

using FlexCel.Core;

namespace FlexCel.Render
{
	internal class QueryBlock
	{
		/// <summary>
		/// Original index to sorted position; -1 where the entry was null or not a double.
		/// </summary>
		private int[] LeftWidth;
		/// <summary>
		/// Sorted position to original index; -1 past the last sorted entry.
		/// </summary>
		private int[] Additive;

		private ExcelFile BaseUrl;

		internal double Pipelines;
		internal double OffTarget;

		internal QueryBlock(ExcelFile TokenLength)
		{
			this.BaseUrl = TokenLength;
		}

		/// <summary>
		/// Returns false for a null array, and otherwise true only when every non-null entry is a
		/// double. Entries that are not doubles are left out of the order and the range. For {3.0,
		/// null, 1.0}, Additive becomes [2, 0, -1] and LeftWidth becomes [1, -1, 0]. The min and
		/// max use the grouped values, so when no double is found they keep their previous values.
		/// </summary>
		internal bool PerformDelete(ChartSeries FloatRect, LayoutRenderer IsEmbeded, object[] IsHoisted)
		{
			if (IsHoisted == null) return false;

			bool Sorted = true;

			List<EFCollections> Lista = new List<EFCollections>(IsHoisted.Length);
			bool FirstDate = true;
			for (int i = 0; i < IsHoisted.Length; i++)
			{
				if (IsHoisted[i] == null) continue;

				if (!(IsHoisted[i] is double))
				{
					Sorted = false;
					continue;
				}

				double Ad = (double)IsHoisted[i];
				Lista.Add(new EFCollections(i, Ad));

				if (FirstDate)
				{
					Pipelines = SerializeNode(Ad, IsEmbeded);
					OffTarget = Pipelines;
					FirstDate = false;
				}
				else
				{
					double v = SerializeNode(Ad, IsEmbeded);
					if (v < Pipelines) Pipelines = v;
					if (v > OffTarget) OffTarget = v;
				}
			}

			// Sorts by value only, through EFCollections.CompareTo.
			Lista.Sort();

			LeftWidth = new int[IsHoisted.Length];
			Additive = new int[IsHoisted.Length];
			// The slots that no sorted entry fills are set to -1, so lookups return their
			// input unchanged.
			for (int i = 0; i < LeftWidth.Length; i++)
			{
				LeftWidth[i] = -1;
				Additive[i] = -1;
			}

			for (int i = 0; i < Lista.Count; i++)
			{
				Additive[i] = Lista[i].Conical;
				LeftWidth[Lista[i].Conical] = i;
			}

			return Sorted;
		}

		/// <summary>
		/// Positions beyond the array, or not filled, come back unchanged; a negative position
		/// would make the array index throw.
		/// </summary>
		internal int InSearch2(int IgnoreIfNull)
		{
			if (Additive == null) return IgnoreIfNull;
			if (IgnoreIfNull >= Additive.Length) return IgnoreIfNull;
			if (Additive[IgnoreIfNull] < 0) return IgnoreIfNull;
			return Additive[IgnoreIfNull];
		}

		internal int PersistReload(int TranslationKey)
		{
			if (LeftWidth == null) return TranslationKey;
			if (TranslationKey >= LeftWidth.Length) return TranslationKey;
			if (LeftWidth[TranslationKey] < 0) return TranslationKey;
			return LeftWidth[TranslationKey];
		}

		/// <summary>
		/// Width of the grouped range, OffTarget minus Pipelines; it is 0 when all values share one
		/// day, month or year.
		/// </summary>
		internal double VisualElement
		{
			get
			{
				return OffTarget - Pipelines;
			}
		}

		/// <summary>
		/// Rounds a serial date down to the start of its day, month or year, depending on the unit,
		/// and uses the workbook's 1904 date setting. Any other unit returns the value unchanged.
		/// </summary>
		internal double SerializeNode(double ActiveDocument, LayoutRenderer ActualSize)
		{
			
			switch (ActualSize)
			{
				case LayoutRenderer.MemoizePeriod:
					return Math.Floor(ActiveDocument);

				case LayoutRenderer.ListLock:
					DateTime dt = FlxDateTime.FromOADate(ActiveDocument, BaseUrl.OptionsDates1904);
					return FlxDateTime.ToOADate(new DateTime(dt.Year, dt.Month, 1), BaseUrl.OptionsDates1904);

				case LayoutRenderer.GroupColumns:
					DateTime dt2 = FlxDateTime.FromOADate(ActiveDocument, BaseUrl.OptionsDates1904);
					return FlxDateTime.ToOADate(new DateTime(dt2.Year, 1, 1), BaseUrl.OptionsDates1904);

				default:
					return ActiveDocument;
			}

		}

		/// <summary>
		/// Adds ZOrder whole days, months or years to a serial date; calendar arithmetic handles
		/// month lengths. Any other unit returns the input.
		/// </summary>
		internal static double AssertPoint(double IsAcquired, LayoutRenderer IsSerializable, int ZOrder, bool ReturnToken)
		{
			switch (IsSerializable)
			{
				case LayoutRenderer.MemoizePeriod:
					DateTime dt = FlxDateTime.FromOADate(IsAcquired, ReturnToken);
					return FlxDateTime.ToOADate(dt.AddDays(ZOrder), ReturnToken);

				case LayoutRenderer.ListLock:
					DateTime dt2 = FlxDateTime.FromOADate(IsAcquired, ReturnToken);
					return FlxDateTime.ToOADate(dt2.AddMonths(ZOrder), ReturnToken);

				case LayoutRenderer.GroupColumns:
					DateTime dt3 = FlxDateTime.FromOADate(IsAcquired, ReturnToken);
					return FlxDateTime.ToOADate(dt3.AddYears(ZOrder), ReturnToken);

				default:
					return IsAcquired;
			}
		}

		/// <summary>
		/// Approximate days per unit: 30 for a month, 365 for a year, and 1 for anything else.
		/// </summary>
		internal static int DoSquare(LayoutRenderer IsMapReduce)
		{
			switch (IsMapReduce)
			{
				case LayoutRenderer.ListLock:
					return 30;
				case LayoutRenderer.GroupColumns:
					return 365;
				default:
					return 1;
			}
		}
	}
}

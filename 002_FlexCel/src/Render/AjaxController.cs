/*
 * Gathers numeric values, rounds each down to the start of its day, month or year using the
 * workbook's 1904 date setting, and records their minimum and maximum. AddRequired also builds a
 * pair of index maps from the list it sorts, which GetSummary and TestMoveLeft then read; both
 * return the index they are given until AddRequired has run. The static helpers step a date by
 * whole units and give an approximate day count per unit.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Render
{
	internal class AjaxController
	{
		private int[] MonoPowered;
		private int[] Refanytype;
		private ExcelFile KeyNameHeader;
		internal double MinorVersion;
		internal double DocA2;


		internal AjaxController(ExcelFile BlobContext)
		{
			KeyNameHeader = BlobContext;
		}

		internal bool AddRequired(ChartSeries BackgroundFill, InsertsEntity IsHoisted, object[] SignReturnTo)
		{
			// Null input leaves the maps and the range untouched and reports false.
			if (SignReturnTo == null) return false;

			bool LexClock = true;
			List<TemplateFile> Cats = new List<TemplateFile>(SignReturnTo.Length);
			bool IsCategoriesEmpty = true;
			for (int i = 0; i < SignReturnTo.Length; i++)
			{
				// Nulls are skipped without affecting the result, but any other non-double value
				// makes the method return false, while the remaining doubles are still processed.
				if (SignReturnTo[i] == null) continue;
				if (!(SignReturnTo[i] is double))
				{
					LexClock = false;
					continue;
				}

				double Numericlabels = (double)SignReturnTo[i];
				Cats.Add(new TemplateFile(i, Numericlabels));
				// The first double seeds both the minimum and the maximum and later ones only
				// widen the range, so the range holds rounded values.
				if (IsCategoriesEmpty)
				{
					MinorVersion = PartialCycle(Numericlabels, IsHoisted);
					DocA2 = MinorVersion;
					IsCategoriesEmpty = false;
				}
				else
				{
					double d = PartialCycle(Numericlabels, IsHoisted);
					if (d < MinorVersion) MinorVersion = d;
					if (d > DocA2) DocA2 = d;
				}
			}

			Cats.Sort();
			// Both arrays are sized to the full input, so entries that are not written stay zero;
			// Refanytype lists the SpecialChars of each entry in sorted order and MonoPowered is
			// its inverse.
			MonoPowered = new int[SignReturnTo.Length];
			Refanytype = new int[SignReturnTo.Length];
			for (int i = 0; i < Cats.Count; i++)
			{
				Refanytype[i] = Cats[i].SpecialChars;
				MonoPowered[Cats[i].SpecialChars] = i;
			}

			return LexClock;
		}

		internal int GetSummary(int PreviousNodes)
		{
			if (Refanytype == null) return PreviousNodes;
			// An index past the array is returned unchanged, as is any index when no map exists
			// yet.
			if (PreviousNodes >= Refanytype.Length) return PreviousNodes;
			return Refanytype[PreviousNodes];
		}

		internal int TestMoveLeft(int UrlPrefix)
		{
			if (MonoPowered == null) return UrlPrefix;
			if (UrlPrefix >= MonoPowered.Length) return UrlPrefix;
			return MonoPowered[UrlPrefix];
		}

		/// <summary>
		/// Width of the rounded range; zero when one value, or none, was seen.
		/// </summary>
		internal double RawUrl { get { return (DocA2 - MinorVersion); } }

		internal double PartialCycle(double AppliesTo, InsertsEntity SchemaProvider)
		{
			switch (SchemaProvider)
			{
				// Example: 45000.75 floors to 45000, dropping the time of day.
				case InsertsEntity.FRAMEDATA:
					return Math.Floor(AppliesTo);
				case InsertsEntity.InnerContext:
					{
						// Rounds down to the first day of the month by converting to a date and
						// back.
						DateTime dt = FlxDateTime.FromOADate(AppliesTo, KeyNameHeader.OptionsDates1904);
						return FlxDateTime.ToOADate(new DateTime(dt.Year, dt.Month, 1), KeyNameHeader.OptionsDates1904);
					}
				case InsertsEntity.ExceptionInfo:
					{
						DateTime dt = FlxDateTime.FromOADate(AppliesTo, KeyNameHeader.OptionsDates1904);
						return FlxDateTime.ToOADate(new DateTime(dt.Year, 1, 1), KeyNameHeader.OptionsDates1904);
					}
				default:
					return AppliesTo;
			}

		}

		internal static double ToStartup(double References, InsertsEntity HttpBadGateway, int DoIndent, bool CreationDate)
		{
			switch (HttpBadGateway)
			{
				case InsertsEntity.FRAMEDATA:
				{
					DateTime dt = FlxDateTime.FromOADate(References, CreationDate);
					return FlxDateTime.ToOADate(dt.AddDays(DoIndent), CreationDate);
				}
				case InsertsEntity.InnerContext:
				{
					DateTime dt = FlxDateTime.FromOADate(References, CreationDate);
					return FlxDateTime.ToOADate(dt.AddMonths(DoIndent), CreationDate);
				}
				case InsertsEntity.ExceptionInfo:
					return FlxDateTime.ToOADate(FlxDateTime.FromOADate(References, CreationDate).AddYears(DoIndent), CreationDate);
				default:
					return References;
			}
		}

		/// <summary>
		/// Day counts per unit: 30 for months, 365 for years and 1 for every other unit.
		/// </summary>
		internal static int ParseEquals(InsertsEntity OpenCount)
		{
			switch (OpenCount)
			{
				case InsertsEntity.InnerContext:
					return 30;
				case InsertsEntity.ExceptionInfo:
					return 365;
				default:
					return 1;
			}
		}
	}


}

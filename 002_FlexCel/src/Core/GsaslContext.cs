/*
 * Returns the ISO 8601 week number of a date serial. Negative serials give ErrNum. Other serials
 * become a DateTime, and AddBaseTypes counts weeks from 1 January using a per-weekday offset.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Core
{
	internal sealed class GsaslContext : MyEndpoints
	{
		internal GsaslContext(SourceMethod Tracks, LabelMarker CorArrayValue): base(Tracks, CorArrayValue)
		{
		}

		protected override object ToUTCTime(double PaddingBottom, bool OtherId)
		{
			if (PaddingBottom < 0) return TFlxFormulaErrorValue.ErrNum;
			DateTime dt = FlxDateTime.FromOADate(PaddingBottom, OtherId);

			return AddBaseTypes(dt);
		}

		private object AddBaseTypes(DateTime AllowEmpty)
		{
			DateTime t = AllowEmpty.AddDays(-AllowEmpty.Day + 1).AddMonths(-AllowEmpty.Month + 1);
			DateTime tNextYear = t.AddYears(1).AddDays(-1);

			int[] numFirstDow = new int[] {6, 7, 8, 9, 10, 4, 5};

			// Example: if 1 January is a Friday (index 5, offset 4), that day gives (0+4)/7 = 0
			// and so belongs to the previous year, while 4 January gives (3+4)/7 = 1.
			int week = (AllowEmpty.Subtract(t).Days + numFirstDow[(int)t.DayOfWeek]) / 7;
			if (week == 0)
			{
				return AddBaseTypes(t.AddDays(-1));
			}
			if (week == 53)
			{
				if ((int)tNextYear.DayOfWeek < (int)DayOfWeek.Thursday)
				{
					return 1;
				}
				return week;
			}
			return week;
		}
	}
}

/*
 * Holds a date as year, month and day, converts implicitly to and from DateTime, and measures date
 * gaps on a 360-day-year basis.
 */
namespace FlexCel.AddinFunctions
{
	internal struct BusRun
	{
		internal int Year;
		internal int Month;
		internal int Day;

		internal BusRun(int Year, int Month, int Day)
		{
			this.Year=Year;
			this.Month=Month;
			this.Day=Day;
		}

		internal BusRun(System.DateTime Dt)
		{
			Year=Dt.Year;
			Month=Dt.Month;
			Day=Dt.Day;
		}

		public static implicit operator System.DateTime(BusRun D)
		{
			return new System.DateTime(D.Year, D.Month, D.Day);
		}

		public static implicit operator BusRun(System.DateTime Dt)
		{
			return new BusRun(Dt.Year, Dt.Month, Dt.Day);
		}

		public double NormalizeLine(BusRun other)
		{
			// Each month counts as 30 days: (2024,3,31) minus (2024,2,28) gives 0·360 + 1·30 + 3 =
			// 33.
			return (Year-other.Year)*360+(Month-other.Month)*30+(Day-other.Day);
		}
	}
}

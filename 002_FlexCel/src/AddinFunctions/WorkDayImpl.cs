namespace FlexCel.AddinFunctions
{
	using FlexCel.Core;
	using System;

	/// <summary>
	/// Implements the WORKDAY function (the date a number of working days before or after a date,
	/// skipping weekends and holidays), and WORKDAY.INTL, which also takes the days of the weekend.
	/// </summary>
	public class WorkDayImpl : TUserDefinedFunction
	{
		private readonly bool International;

		#region IAddinFunction Members
		/// <summary>
		/// Creates an instance of the WORKDAY Function, or of the WORKDAY.INTL Function when
		/// <paramref name="international"/> is true.
		/// </summary>
		public WorkDayImpl(bool international)
			: base(international ? "WORKDAY.INTL" : "WORKDAY", international ? "_xlfn.WORKDAY.INTL" : "WORKDAY")
		{
			International = international;
		}

		/// <summary>
		/// Called when Microsoft Excel calculates the WORKDAY or WORKDAY.INTL function.
		/// </summary>
		/// <param name="arguments">Arguments to the function.</param>
		/// <param name="parameters">Parameters to the function.</param>
		public override object Evaluate(TUdfEventArgs arguments, object[] parameters)
		{
			TFlxFormulaErrorValue error;
			if (!CheckParameters(parameters, -1, out error)) return error;
			int holidayIndex = International ? 3 : 2;
			if (parameters.Length < 2 || parameters.Length > holidayIndex + 1) return TFlxFormulaErrorValue.ErrValue;

			DateTime startDate;
			if (!TryGetDate(arguments.Xls, parameters[0], true, out startDate, out error)) return error;

			double days;
			if (!TryGetDouble(arguments.Xls, parameters[1], out days, out error)) return error;
			days = Math.Truncate(days);

			bool[] weekend;
			object weekendError = NetWorkDaysImpl.ReadWeekend(arguments.Xls, parameters, International ? 2 : -1, out weekend);
			if (weekendError != null) return weekendError;

			// The range of the aggregator is the start date alone, so every other holiday is kept as
			// out of range, where the walk below looks it up.
			HolidayAggregator holidays = new HolidayAggregator(arguments.Xls, startDate, startDate, weekend);
			if (!NetWorkDaysImpl.ReadHolidays(arguments.Xls, parameters, holidayIndex, holidays, out error)) return error;

			// More working days than the calendar holds can't give a date.
			if (Math.Abs(days) > 3000000) return TFlxFormulaErrorValue.ErrNum;

			int step = days < 0 ? -1 : 1;
			DateTime date = startDate;
			for (int remaining = (int)Math.Abs(days); remaining > 0; )
			{
				if (step > 0 ? date == DateTime.MaxValue.Date : date.Year <= 1) return TFlxFormulaErrorValue.ErrNum;
				date = date.AddDays(step);
				if (!holidays.IsWeekend(date) && !holidays.IsOutOfRangeHoliday(date)) remaining--;
			}

			return BaseCouponImpl.ToSerial(arguments.Xls, date);
		}
		#endregion
	}
}

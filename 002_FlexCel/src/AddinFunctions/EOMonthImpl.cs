namespace FlexCel.AddinFunctions
{
	using FlexCel.Core;
	using System;

	/// <summary>
	/// Implements the EOMONTH function: the last day of the month a number of months before or after a date.
	/// </summary>
	public class EOMonthImpl : TUserDefinedFunction
	{
		#region IAddinFunction Members
		/// <summary>
		/// Creates an instance of the EOMONTH Function.
		/// </summary>
		public EOMonthImpl()
			: base("EOMONTH")
		{
		}

		/// <summary>
		/// Called when Microsoft Excel calculates the EOMONTH function.
		/// </summary>
		/// <param name="arguments">Arguments to the function.</param>
		/// <param name="parameters">Parameters to the function.</param>
		public override object Evaluate(TUdfEventArgs arguments, object[] parameters)
		{
			TFlxFormulaErrorValue error;
			if (!CheckParameters(parameters, 2, out error)) return error;

			DateTime startDate;
			if (!TryGetDate(arguments.Xls, parameters[0], true, out startDate, out error)) return error;

			double months;
			if (!TryGetDouble(arguments.Xls, parameters[1], out months, out error)) return error;

			// Months are truncated, so 1.9 is one month ahead. The month is counted from year 0 so
			// that results past the calendar give #NUM! instead of an exception.
			double month = startDate.Year * 12.0 + startDate.Month - 1 + Math.Truncate(months);
			if (month < 12 || month >= 10000 * 12) return TFlxFormulaErrorValue.ErrNum;

			int year = (int)(month / 12);
			int monthOfYear = (int)(month % 12) + 1;
			DateTime endOfMonth = new DateTime(year, monthOfYear, DateTime.DaysInMonth(year, monthOfYear));
			return BaseCouponImpl.ToSerial(arguments.Xls, endOfMonth);
		}
		#endregion
	}
}

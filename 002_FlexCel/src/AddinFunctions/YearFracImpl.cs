namespace FlexCel.AddinFunctions
{
	using FlexCel.Core;
	using System;

	/// <summary>
	/// Implements the YEARFRAC function: the fraction of a year between two dates, in a day-count basis.
	/// </summary>
	public class YearFracImpl : TUserDefinedFunction
	{
		#region IAddinFunction Members
		/// <summary>
		/// Creates an instance of the YEARFRAC Function.
		/// </summary>
		public YearFracImpl()
			: base("YEARFRAC")
		{
		}

		/// <summary>
		/// Called when Microsoft Excel calculates the YEARFRAC function.
		/// </summary>
		/// <param name="arguments">Arguments to the function.</param>
		/// <param name="parameters">Parameters to the function.</param>
		public override object Evaluate(TUdfEventArgs arguments, object[] parameters)
		{
			TFlxFormulaErrorValue error;
			if (!CheckParameters(parameters, -1, out error)) return error;
			if (parameters.Length < 2 || parameters.Length > 3) return TFlxFormulaErrorValue.ErrValue;

			DateTime startDate;
			DateTime endDate;
			if (!TryGetDate(arguments.Xls, parameters[0], true, out startDate, out error)) return error;
			if (!TryGetDate(arguments.Xls, parameters[1], true, out endDate, out error)) return error;

			TDayCountBasis basis;
			object basisError = BasisReader.GetBasis(arguments.Xls, parameters, 2, out basis);
			if (basisError != null) return basisError;

			return YearFrac(startDate, endDate, basis);
		}
		#endregion

		/// <summary>
		/// The fraction of a year between two dates, in either order. Actual/actual divides by the
		/// length of the year when both dates are at most a year apart (366 when a 29-Feb lies
		/// between them), and otherwise by the average length of the years they span.
		/// </summary>
		internal static double YearFrac(DateTime startDate, DateTime endDate, TDayCountBasis basis)
		{
			if (startDate > endDate)
			{
				DateTime tmp = startDate;
				startDate = endDate;
				endDate = tmp;
			}

			double days = (endDate - startDate).Days;
			switch (basis)
			{
				case TDayCountBasis.UsPsa30_360:
					// Unlike DAYS360, an end on the 31st stays the 31st after a start on the last day of
					// February (counted as the 30th): only a start that is itself the 30th or 31st moves it.
					bool startsFebEnd = startDate.Month == 2 && startDate.AddDays(1).Month == 3;
					return (BaseCouponImpl.Days360(startDate, endDate, false) + (startsFebEnd && endDate.Day == 31 ? 1 : 0)) / 360.0;
				case TDayCountBasis.Europ30_360: return BaseCouponImpl.Days360(startDate, endDate, true) / 360.0;
				case TDayCountBasis.Actual360: return days / 360.0;
				case TDayCountBasis.Actual365: return days / 365.0;
			}

			bool withinAYear = startDate.Year == endDate.Year ||
				(endDate.Year == startDate.Year + 1 &&
				(startDate.Month > endDate.Month || (startDate.Month == endDate.Month && startDate.Day >= endDate.Day)));

			double yearLength;
			if (withinAYear)
			{
				if (startDate.Year == endDate.Year) yearLength = DateTime.IsLeapYear(startDate.Year) ? 366 : 365;
				else yearLength = HasLeapDay(startDate, endDate) ? 366 : 365;
			}
			else
			{
				double yearDays = (new DateTime(endDate.Year, 12, 31) - new DateTime(startDate.Year, 1, 1)).Days + 1;
				yearLength = yearDays / (endDate.Year - startDate.Year + 1);
			}
			return days / yearLength;
		}

		private static bool HasLeapDay(DateTime startDate, DateTime endDate)
		{
			if (DateTime.IsLeapYear(startDate.Year) && startDate <= new DateTime(startDate.Year, 2, 29)) return true;
			return DateTime.IsLeapYear(endDate.Year) && endDate >= new DateTime(endDate.Year, 2, 29);
		}
	}
}

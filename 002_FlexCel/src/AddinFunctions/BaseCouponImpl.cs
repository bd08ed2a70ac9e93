namespace FlexCel.AddinFunctions
{
	using FlexCel.Core;
	using System;

	/// <summary>
	/// Base of the coupon functions (COUPDAYBS, COUPDAYS, COUPDAYSNC, COUPNCD, COUPNUM and COUPPCD).
	/// All of them take settlement, maturity, frequency and an optional day-count basis, and work
	/// on the coupon dates, which fall every 12/frequency months counting back from maturity.
	/// </summary>
	public abstract class BaseCouponImpl : TUserDefinedFunction
	{
		/// <summary>
		/// Settlement and maturity of a security, with the coupon period that holds the settlement.
		/// </summary>
		internal struct TCouponPeriod
		{
			internal DateTime Settlement;
			internal DateTime Maturity;
			internal int Frequency;
			internal TDayCountBasis Basis;

			/// <summary>Coupon date on or before the settlement.</summary>
			internal DateTime Previous;
			/// <summary>Coupon date after the settlement.</summary>
			internal DateTime Next;
			/// <summary>Coupons payable between settlement and maturity.</summary>
			internal int Count;
		}

		/// <summary>
		/// Creates the function with its name.
		/// </summary>
		protected BaseCouponImpl(string name)
			: base(name)
		{
		}

		/// <summary>
		/// Calculates the function for the coupon period of the settlement.
		/// </summary>
		internal abstract object Calc(TUdfEventArgs arguments, TCouponPeriod period);

		/// <summary>
		/// Called when Microsoft Excel calculates the function.
		/// </summary>
		/// <param name="arguments">Arguments to the function.</param>
		/// <param name="parameters">Parameters to the function.</param>
		public override object Evaluate(TUdfEventArgs arguments, object[] parameters)
		{
			TFlxFormulaErrorValue error;
			if (!CheckParameters(parameters, -1, out error)) return error;
			if (parameters.Length < 3 || parameters.Length > 4) return TFlxFormulaErrorValue.ErrValue;

			TCouponPeriod period;
			object err = ReadPeriod(arguments.Xls, parameters, 0, 1, 2, 3, out period);
			if (err != null) return err;
			return Calc(arguments, period);
		}

		/// <summary>
		/// Reads settlement, maturity, frequency and basis at the given positions and finds the
		/// coupon period of the settlement. Dates drop their time; frequency is truncated and must
		/// be 1, 2 or 4, and settlement must be before maturity, else #NUM!. Returns null on success,
		/// otherwise the error value.
		/// </summary>
		internal static object ReadPeriod(ExcelFile xls, object[] parameters, int settlementIndex, int maturityIndex, int frequencyIndex, int basisIndex, out TCouponPeriod period)
		{
			period = new TCouponPeriod();
			TFlxFormulaErrorValue error;
			if (!TryGetDate(xls, parameters[settlementIndex], true, out period.Settlement, out error)) return error;
			if (!TryGetDate(xls, parameters[maturityIndex], true, out period.Maturity, out error)) return error;

			double frequency;
			if (!TryGetDouble(xls, parameters[frequencyIndex], out frequency, out error)) return error;
			frequency = Math.Truncate(frequency);

			object basisError = BasisReader.GetBasis(xls, parameters, basisIndex, out period.Basis);
			if (basisError != null) return basisError;

			if (frequency != 1 && frequency != 2 && frequency != 4) return TFlxFormulaErrorValue.ErrNum;
			if (period.Settlement >= period.Maturity) return TFlxFormulaErrorValue.ErrNum;
			period.Frequency = (int)frequency;

			// Walks back one coupon at a time from maturity until the settlement is reached.
			int n = 1;
			DateTime previous = CouponDate(period.Maturity, n, period.Frequency);
			while (previous > period.Settlement)
			{
				n++;
				previous = CouponDate(period.Maturity, n, period.Frequency);
			}
			period.Previous = previous;
			period.Next = CouponDate(period.Maturity, n - 1, period.Frequency);
			period.Count = n;
			return null;
		}

		/// <summary>
		/// The coupon date that lies the given number of periods before maturity. When maturity is
		/// the last day of its month, so are all the coupon dates: with maturity on 30-Jun and
		/// frequency 2, the coupon before is 31-Dec.
		/// </summary>
		internal static DateTime CouponDate(DateTime maturity, int periods, int frequency)
		{
			DateTime result = maturity.AddMonths(-periods * 12 / frequency);
			if (maturity.Day == DateTime.DaysInMonth(maturity.Year, maturity.Month))
			{
				result = new DateTime(result.Year, result.Month, DateTime.DaysInMonth(result.Year, result.Month));
			}
			return result;
		}

		/// <summary>
		/// Days between two dates in a 30-day-month calendar. The US (NASD) method moves the last day
		/// of February and the 31st to the 30th (the 31st of the end date only when the start date
		/// is already on the 30th); the European method moves every 31st to the 30th.
		/// </summary>
		internal static double Days360(DateTime date1, DateTime date2, bool european)
		{
			int day1 = date1.Day;
			int day2 = date2.Day;
			if (european)
			{
				if (day1 == 31) day1 = 30;
				if (day2 == 31) day2 = 30;
			}
			else
			{
				bool lastOfFeb1 = date1.Month == 2 && day1 == DateTime.DaysInMonth(date1.Year, 2);
				bool lastOfFeb2 = date2.Month == 2 && day2 == DateTime.DaysInMonth(date2.Year, 2);
				if (lastOfFeb1 && lastOfFeb2) day2 = 30;
				if (lastOfFeb1) day1 = 30;
				if (day2 == 31 && day1 >= 30) day2 = 30;
				if (day1 == 31) day1 = 30;
			}

			return new Date360(date2.Year, date2.Month, day2).Days360Diff(new Date360(date1.Year, date1.Month, day1));
		}

		/// <summary>
		/// Days from the start of the coupon period to the settlement (COUPDAYBS).
		/// </summary>
		internal static double DaysBeforeSettlement(TCouponPeriod period)
		{
			switch (period.Basis)
			{
				case TDayCountBasis.UsPsa30_360: return Days360(period.Previous, period.Settlement, false);
				case TDayCountBasis.Europ30_360: return Days360(period.Previous, period.Settlement, true);
				default: return (period.Settlement - period.Previous).Days;
			}
		}

		/// <summary>
		/// Days in the coupon period of the settlement (COUPDAYS): the actual days for actual/actual,
		/// 365/frequency for actual/365 and 360/frequency for the rest.
		/// </summary>
		internal static double DaysInPeriod(TCouponPeriod period)
		{
			switch (period.Basis)
			{
				case TDayCountBasis.ActualActual: return (period.Next - period.Previous).Days;
				case TDayCountBasis.Actual365: return 365.0 / period.Frequency;
				default: return 360.0 / period.Frequency;
			}
		}

		/// <summary>
		/// Days from the settlement to the next coupon date (COUPDAYSNC). With the 30/360 bases they
		/// are the days of the period less the days before the settlement.
		/// </summary>
		internal static double DaysAfterSettlement(TCouponPeriod period)
		{
			switch (period.Basis)
			{
				case TDayCountBasis.UsPsa30_360:
				case TDayCountBasis.Europ30_360:
					return DaysInPeriod(period) - DaysBeforeSettlement(period);
				default: return (period.Next - period.Settlement).Days;
			}
		}

		/// <summary>
		/// A date as a serial number of the date system of the workbook, or #NUM! when the date system
		/// can't hold it.
		/// </summary>
		internal static object ToSerial(ExcelFile xls, DateTime date)
		{
			double result;
			if (!FlxDateTime.TryToOADate(date, xls != null && xls.OptionsDates1904, out result)) return TFlxFormulaErrorValue.ErrNum;
			return result;
		}
	}
}

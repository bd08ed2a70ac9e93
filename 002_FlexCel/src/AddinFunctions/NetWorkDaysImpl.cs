namespace FlexCel.AddinFunctions
{
	using FlexCel.Core;
	using System;

	/// <summary>
	/// Implements the NETWORKDAYS function (the whole working days between two dates, both
	/// included, less the holidays), and NETWORKDAYS.INTL, which also takes the days of the weekend.
	/// </summary>
	public class NetWorkDaysImpl : TUserDefinedFunction
	{
		private readonly bool International;

		#region IAddinFunction Members
		/// <summary>
		/// Creates an instance of the NETWORKDAYS Function, or of the NETWORKDAYS.INTL Function when
		/// <paramref name="international"/> is true.
		/// </summary>
		public NetWorkDaysImpl(bool international)
			: base(international ? "NETWORKDAYS.INTL" : "NETWORKDAYS", international ? "_xlfn.NETWORKDAYS.INTL" : "NETWORKDAYS")
		{
			International = international;
		}

		/// <summary>
		/// Called when Microsoft Excel calculates the NETWORKDAYS or NETWORKDAYS.INTL function.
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
			DateTime endDate;
			if (!TryGetDate(arguments.Xls, parameters[0], true, out startDate, out error)) return error;
			if (!TryGetDate(arguments.Xls, parameters[1], true, out endDate, out error)) return error;

			bool[] weekend;
			object weekendError = ReadWeekend(arguments.Xls, parameters, International ? 2 : -1, out weekend);
			if (weekendError != null) return weekendError;

			HolidayAggregator holidays = new HolidayAggregator(arguments.Xls, startDate, endDate, weekend);
			if (!ReadHolidays(arguments.Xls, parameters, holidayIndex, holidays, out error)) return error;

			DateTime first = startDate <= endDate ? startDate : endDate;
			DateTime last = startDate <= endDate ? endDate : startDate;

			// Whole weeks hold the same working days each; the days after them are counted one by one.
			int totalDays = (last - first).Days + 1;
			int workDaysInWeek = 0;
			for (int i = 0; i < 7; i++) if (!weekend[i]) workDaysInWeek++;

			int workDays = totalDays / 7 * workDaysInWeek;
			for (int i = totalDays / 7 * 7; i < totalDays; i++)
			{
				if (!holidays.IsWeekend(first.AddDays(i))) workDays++;
			}

			workDays -= holidays.HolidayCount;
			return (double)(startDate <= endDate ? workDays : -workDays);
		}
		#endregion

		/// <summary>
		/// Feeds the holidays to the aggregator. The texts of an array of holidays are read as dates, as
		/// in {"2006/1/2","2006/1/16"}; references and single values are read as other lists are.
		/// </summary>
		internal static bool ReadHolidays(ExcelFile xls, object[] parameters, int index, HolidayAggregator holidays, out TFlxFormulaErrorValue error)
		{
			object[,] list = parameters.Length > index ? parameters[index] as object[,] : null;
			if (list == null) return TryGetDoubleList(xls, parameters, index, index + 1, holidays, out error);
			error = TFlxFormulaErrorValue.ErrValue;
			foreach (object value in list)
			{
				double date;
				if (!TryGetDouble(xls, value, out date, out error) || !holidays.Process(date, out error)) return false;
			}
			return true;
		}

		/// <summary>
		/// Reads the weekend argument of the .INTL functions into flags indexed by DayOfWeek. When
		/// the argument is missing or empty the weekend is Saturday and Sunday. A number from 1 to 7
		/// is a two-day weekend (1 Saturday-Sunday, 2 Sunday-Monday, ..., 7 Friday-Saturday) and 11 to
		/// 17 a one-day weekend (11 Sunday, ..., 17 Saturday); any other number gives #NUM!. A text of
		/// seven 0s and 1s flags the weekend days from Monday on; "1111111" or other text (as "000001" or "1") gives #VALUE!.
		/// Returns null on success, otherwise the error value.
		/// </summary>
		internal static object ReadWeekend(ExcelFile xls, object[] parameters, int weekendIndex, out bool[] weekend)
		{
			weekend = new bool[7];
			weekend[(int)DayOfWeek.Saturday] = true;
			weekend[(int)DayOfWeek.Sunday] = true;
			if (weekendIndex < 0 || parameters.Length <= weekendIndex || parameters[weekendIndex] == null) return null;

			object value = parameters[weekendIndex];
			TFlxFormulaErrorValue error;
			string mask;
			if (!(value is double) && TryGetString(xls, value, out mask, out error) && mask.Length == 7 && mask.Trim('0', '1').Length == 0)
			{
				if (mask == "1111111") return TFlxFormulaErrorValue.ErrValue;
				for (int i = 0; i < 7; i++)
				{
					// The text starts on Monday, which is 1 in DayOfWeek.
					weekend[(i + 1) % 7] = mask[i] == '1';
				}
				return null;
			}
			if (value is string) return TFlxFormulaErrorValue.ErrValue;

			double code;
			if (!TryGetDouble(xls, value, out code, out error)) return error;
			code = Math.Truncate(code);

			Array.Clear(weekend, 0, weekend.Length);
			if (code >= 1 && code <= 7)
			{
				weekend[((int)code + 5) % 7] = true;
				weekend[((int)code + 6) % 7] = true;
				return null;
			}
			if (code >= 11 && code <= 17)
			{
				weekend[(int)code - 11] = true;
				return null;
			}
			return TFlxFormulaErrorValue.ErrNum;
		}
	}
}

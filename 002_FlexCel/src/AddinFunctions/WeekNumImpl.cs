namespace FlexCel.AddinFunctions
{
	using FlexCel.Core;
	using System;

	/// <summary>
	/// Implements the WEEKNUM function: the week of the year of a date.
	/// </summary>
	public class WeekNumImpl : TUserDefinedFunction
	{
		#region IAddinFunction Members
		/// <summary>
		/// Creates an instance of the WEEKNUM Function.
		/// </summary>
		public WeekNumImpl()
			: base("WEEKNUM")
		{
		}

		/// <summary>
		/// Called when Microsoft Excel calculates the WEEKNUM function.
		/// </summary>
		/// <param name="arguments">Arguments to the function.</param>
		/// <param name="parameters">Parameters to the function.</param>
		public override object Evaluate(TUdfEventArgs arguments, object[] parameters)
		{
			TFlxFormulaErrorValue error;
			if (!CheckParameters(parameters, -1, out error)) return error;
			if (parameters.Length < 1 || parameters.Length > 2) return TFlxFormulaErrorValue.ErrValue;

			DateTime date;
			if (!TryGetDate(arguments.Xls, parameters[0], true, out date, out error)) return error;

			double returnType = 1;
			if (parameters.Length > 1 && parameters[1] != null)
			{
				if (!TryGetDouble(arguments.Xls, parameters[1], out returnType, out error)) return error;
				returnType = Math.Truncate(returnType);
			}

			// 1 and 17 start the weeks on Sunday, 2 and 11 on Monday, 12 to 16 on Tuesday to
			// Saturday. In all of them the week that holds 1-Jan is week 1.
			int firstDay;
			switch ((int)returnType == returnType ? (int)returnType : 0)
			{
				case 1: case 17: firstDay = (int)DayOfWeek.Sunday; break;
				case 2: case 11: firstDay = (int)DayOfWeek.Monday; break;
				case 12: case 13: case 14: case 15: case 16: firstDay = (int)returnType - 10; break;
				case 21:
					// ISO 8601: weeks start on Monday, and week 1 is the one that holds the first
					// Thursday of the year, which is the week of the Thursday of the same week.
					DateTime thursday = date.AddDays(3 - ((int)date.DayOfWeek + 6) % 7);
					return (double)((thursday.DayOfYear - 1) / 7 + 1);
				default: return TFlxFormulaErrorValue.ErrNum;
			}

			int offset = ((int)new DateTime(date.Year, 1, 1).DayOfWeek - firstDay + 7) % 7;
			return (double)((date.DayOfYear - 1 + offset) / 7 + 1);
		}
		#endregion
	}
}

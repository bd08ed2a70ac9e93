using System;

namespace FlexCel.Core
{
	/// <summary>
	/// Readers of date arguments.
	/// </summary>
	public abstract partial class TUserDefinedFunction
	{
		/// <summary>
		/// Reads an argument as a date: it is read as a number (see <see cref="TryGetDouble"/>) and
		/// taken as a serial number of the date system of the workbook.
		/// </summary>
		/// <param name="xls">Workbook, to read the cells of references and its date system.</param>
		/// <param name="value">The argument.</param>
		/// <param name="removeTime">When true, the time of day is dropped, as date functions do.</param>
		/// <param name="result">The date.</param>
		/// <param name="error">The error when the method returns false: #NUM! for numbers that are no date.</param>
		/// <returns>True if the argument is a date.</returns>
		public static bool TryGetDate(ExcelFile xls, object value, bool removeTime, out DateTime result, out TFlxFormulaErrorValue error)
		{
			result = DateTime.MinValue;
			double d;
			if (!TryGetDouble(xls, value, out d, out error)) return false;
			if (removeTime) d = Math.Floor(d);

			error = TFlxFormulaErrorValue.ErrNum;
			if (d < 0) return false;
			return FlxDateTime.TryFromOADate(d, xls != null && xls.OptionsDates1904, out result);
		}
	}
}

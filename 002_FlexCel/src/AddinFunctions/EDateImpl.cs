using System;
using FlexCel.Core;

namespace FlexCel.AddinFunctions
{
    /// <summary>
    /// Internal methods.
    /// </summary>
    static class ConsoleTarget
	{
        internal static object PushBack(ExcelFile xls, object[] parameters, int argNumber, out TDayCountBasis basis)
		{
			// A missing argument gives basis 0; fractions are floored and only 0..4 is accepted,
			// else #NUM!.
			basis = TDayCountBasis.UsPsa30_360;
			double iValue = 0;
			if (parameters.Length > argNumber)
			{
				TFlxFormulaErrorValue err;
				if (!TUserDefinedFunction.TryGetDouble(xls, parameters[argNumber], out iValue, out err))
					return err;

				iValue = Math.Floor(iValue);
				
			}

			if (iValue < 0 || iValue > 4) return TFlxFormulaErrorValue.ErrNum;
			basis = (TDayCountBasis) checked((int)iValue);
			return null;
		}

	}
	/// <summary>
	/// The EDate user defined function.
	/// </summary>
	public class EDateImpl : TUserDefinedFunction
	{
		/// <summary>
		/// Creates a new instance of <b>EDate</b> function.
		/// </summary>
		public EDateImpl(): base("EDATE")
		{
        }

        /// <summary>
        /// Evaluates <b>EDATE</b> function.
        /// </summary>
        /// <param name="arguments">Contains information about the current formula i.e <br></br>
        /// cell being calculated, Reference to the spreadsheet, etc.</param>
        /// <param name="parameters">Parameters of the formula.</param>
        /// <returns>Evaluation of the formula.</returns>
        public override object Evaluate(TUdfEventArgs arguments, object[] parameters)
		{
			TFlxFormulaErrorValue err;
			if (!CheckParameters(parameters, 2, out err)) return err;

			DateTime sd;
			if (!TryGetDate(arguments.Xls, parameters[0], true, out sd, out err))
				return err;

			double months;
			if (!TryGetDouble(arguments.Xls, parameters[1], out months, out err)) 
				return err;

			double ret;

			// Months are truncated, so 2.9 shifts 2 months. AddMonths clamps the day to the month's end, e.g. Jan 31
			// plus 1 month gives Feb 28 or 29. A date outside the serial range gives #VALUE!.
			if (!FlxDateTime.TryToOADate(sd.AddMonths(Convert.ToInt32(Math.Truncate(months))), arguments.Xls.OptionsDates1904, out ret)) return TFlxFormulaErrorValue.ErrValue;
			return ret;
		}
	}
}

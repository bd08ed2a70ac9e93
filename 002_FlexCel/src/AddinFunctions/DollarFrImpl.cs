namespace FlexCel.AddinFunctions
{
	using FlexCel.Core;
	using System;

	/// <summary>
	/// Implements the DOLLARFR function: writes a decimal price as an integer part and a fraction (1.125 with fraction 16 is 1.02, 1 and 2/16).
	/// </summary>
	public class DollarFrImpl : TUserDefinedFunction
	{
		#region IAddinFunction Members
		/// <summary>
		/// Creates an instance of the DOLLARFR Function.
		/// </summary>
		public DollarFrImpl()
			: base("DOLLARFR")
		{
		}

		/// <summary>
		/// Called when Microsoft Excel calculates the DOLLARFR function.
		/// </summary>
		/// <param name="arguments">Arguments to the function.</param>
		/// <param name="parameters">Parameters to the function.</param>
		public override object Evaluate(TUdfEventArgs arguments, object[] parameters)
		{
			TFlxFormulaErrorValue error;
			if (!CheckParameters(parameters, 2, out error)) return error;

			double decimalDollar;
			double fraction;
			if (!TryGetDouble(arguments.Xls, parameters[0], out decimalDollar, out error)) return error;
			if (!TryGetDouble(arguments.Xls, parameters[1], out fraction, out error)) return error;

			// The fraction is truncated: below 0 it gives #NUM!, and from 0 to 1 it gives #DIV/0!.
			fraction = Math.Truncate(fraction);
			if (fraction < 0) return TFlxFormulaErrorValue.ErrNum;
			if (fraction == 0) return TFlxFormulaErrorValue.ErrDiv0;

			// The reverse of DOLLARDE: 1.125 with 16 is 1 + 2/16, written 1.02.
			double digits = Math.Pow(10, Math.Ceiling(Math.Log10(fraction)));
			double integerPart = Math.Truncate(decimalDollar);
			return integerPart + (decimalDollar - integerPart) * fraction / digits;
		}
		#endregion
	}
}

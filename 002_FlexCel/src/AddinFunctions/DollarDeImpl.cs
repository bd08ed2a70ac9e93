namespace FlexCel.AddinFunctions
{
	using FlexCel.Core;
	using System;

	/// <summary>
	/// Implements the DOLLARDE function: converts a price written as an integer part and a fraction (1.02 with fraction 16 is 1 and 2/16) to a decimal number.
	/// </summary>
	public class DollarDeImpl : TUserDefinedFunction
	{
		#region IAddinFunction Members
		/// <summary>
		/// Creates an instance of the DOLLARDE Function.
		/// </summary>
		public DollarDeImpl()
			: base("DOLLARDE")
		{
		}

		/// <summary>
		/// Called when Microsoft Excel calculates the DOLLARDE function.
		/// </summary>
		/// <param name="arguments">Arguments to the function.</param>
		/// <param name="parameters">Parameters to the function.</param>
		public override object Evaluate(TUdfEventArgs arguments, object[] parameters)
		{
			TFlxFormulaErrorValue error;
			if (!CheckParameters(parameters, 2, out error)) return error;

			double fractionalDollar;
			double fraction;
			if (!TryGetDouble(arguments.Xls, parameters[0], out fractionalDollar, out error)) return error;
			if (!TryGetDouble(arguments.Xls, parameters[1], out fraction, out error)) return error;

			// The fraction is truncated: below 0 it gives #NUM!, and from 0 to 1 it gives #DIV/0!.
			fraction = Math.Truncate(fraction);
			if (fraction < 0) return TFlxFormulaErrorValue.ErrNum;
			if (fraction == 0) return TFlxFormulaErrorValue.ErrDiv0;

			// The decimals hold the numerator in as many digits as the fraction has: 1.02 with 16 is
			// 1 + 2/16 = 1.125, and 1.1 with 32 is 1 + 10/32.
			double digits = Math.Pow(10, Math.Ceiling(Math.Log10(fraction)));
			double integerPart = Math.Truncate(fractionalDollar);
			return integerPart + (fractionalDollar - integerPart) * digits / fraction;
		}
		#endregion
	}
}

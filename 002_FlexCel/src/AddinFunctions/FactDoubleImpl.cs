namespace FlexCel.AddinFunctions
{
	using FlexCel.Core;
	using System;

	/// <summary>
	/// Implements the FACTDOUBLE function: the double factorial of a number, n * (n - 2) * (n - 4) * ... down to 1 or 2.
	/// </summary>
	public class FactDoubleImpl : TUserDefinedFunction
	{
		#region IAddinFunction Members
		/// <summary>
		/// Creates an instance of the FACTDOUBLE Function.
		/// </summary>
		public FactDoubleImpl()
			: base("FACTDOUBLE")
		{
		}

		/// <summary>
		/// Called when Microsoft Excel calculates the FACTDOUBLE function.
		/// </summary>
		/// <param name="arguments">Arguments to the function.</param>
		/// <param name="parameters">Parameters to the function.</param>
		public override object Evaluate(TUdfEventArgs arguments, object[] parameters)
		{
			TFlxFormulaErrorValue error;
			if (!CheckParameters(parameters, 1, out error)) return error;

			double number;
			if (!TryGetDouble(arguments.Xls, parameters[0], out number, out error)) return error;

			// The number is truncated, and a negative number gives #NUM!. 0!! is 1.
			number = Math.Truncate(number);
			if (number < 0) return TFlxFormulaErrorValue.ErrNum;

			double result = 1;
			for (double k = number; k > 1; k -= 2)
			{
				result *= k;
				// From 301 on the result no longer fits a double.
				if (double.IsInfinity(result)) return TFlxFormulaErrorValue.ErrNum;
			}
			return result;
		}
		#endregion
	}
}

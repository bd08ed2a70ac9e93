namespace FlexCel.AddinFunctions
{
	using FlexCel.Core;
	using System;

	/// <summary>
	/// Implements the EFFECT function: the effective annual interest rate of a nominal rate compounded a number of times a year.
	/// </summary>
	public class EffectImpl : TUserDefinedFunction
	{
		#region IAddinFunction Members
		/// <summary>
		/// Creates an instance of the EFFECT Function.
		/// </summary>
		public EffectImpl()
			: base("EFFECT")
		{
		}

		/// <summary>
		/// Called when Microsoft Excel calculates the EFFECT function.
		/// </summary>
		/// <param name="arguments">Arguments to the function.</param>
		/// <param name="parameters">Parameters to the function.</param>
		public override object Evaluate(TUdfEventArgs arguments, object[] parameters)
		{
			TFlxFormulaErrorValue error;
			if (!CheckParameters(parameters, 2, out error)) return error;

			double nominalRate;
			double periods;
			if (!TryGetDouble(arguments.Xls, parameters[0], out nominalRate, out error)) return error;
			if (!TryGetDouble(arguments.Xls, parameters[1], out periods, out error)) return error;

			// The periods are truncated; a rate that is not positive or less than one period gives #NUM!.
			periods = Math.Truncate(periods);
			if (nominalRate <= 0 || periods < 1) return TFlxFormulaErrorValue.ErrNum;

			return Math.Pow(1 + nominalRate / periods, periods) - 1;
		}
		#endregion
	}
}

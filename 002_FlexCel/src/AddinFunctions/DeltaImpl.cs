namespace FlexCel.AddinFunctions
{
	using FlexCel.Core;
	using System;

	/// <summary>
	/// Implements the DELTA function: 1 when two numbers are equal, else 0.
	/// </summary>
	public class DeltaImpl : TUserDefinedFunction
	{
		#region IAddinFunction Members
		/// <summary>
		/// Creates an instance of the DELTA Function.
		/// </summary>
		public DeltaImpl()
			: base("DELTA")
		{
		}

		/// <summary>
		/// Called when Microsoft Excel calculates the DELTA function.
		/// </summary>
		/// <param name="arguments">Arguments to the function.</param>
		/// <param name="parameters">Parameters to the function.</param>
		public override object Evaluate(TUdfEventArgs arguments, object[] parameters)
		{
			TFlxFormulaErrorValue error;
			if (!CheckParameters(parameters, -1, out error)) return error;
			if (parameters.Length < 1 || parameters.Length > 2) return TFlxFormulaErrorValue.ErrValue;

			double number1;
			double number2 = 0;
			if (!TryGetDouble(arguments.Xls, parameters[0], out number1, out error)) return error;
			// The second number defaults to 0.
			if (parameters.Length > 1 && !TryGetDouble(arguments.Xls, parameters[1], out number2, out error)) return error;

			return number1 == number2 ? 1.0 : 0.0;
		}
		#endregion
	}
}

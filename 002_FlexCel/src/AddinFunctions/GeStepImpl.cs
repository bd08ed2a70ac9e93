namespace FlexCel.AddinFunctions
{
	using FlexCel.Core;
	using System;

	/// <summary>
	/// Implements the GESTEP function: 1 when a number is greater than or equal to a step, else 0.
	/// </summary>
	public class GeStepImpl : TUserDefinedFunction
	{
		#region IAddinFunction Members
		/// <summary>
		/// Creates an instance of the GESTEP Function.
		/// </summary>
		public GeStepImpl()
			: base("GESTEP")
		{
		}

		/// <summary>
		/// Called when Microsoft Excel calculates the GESTEP function.
		/// </summary>
		/// <param name="arguments">Arguments to the function.</param>
		/// <param name="parameters">Parameters to the function.</param>
		public override object Evaluate(TUdfEventArgs arguments, object[] parameters)
		{
			TFlxFormulaErrorValue error;
			if (!CheckParameters(parameters, -1, out error)) return error;
			if (parameters.Length < 1 || parameters.Length > 2) return TFlxFormulaErrorValue.ErrValue;

			double number;
			double step = 0;
			if (!TryGetDouble(arguments.Xls, parameters[0], out number, out error)) return error;
			// The step defaults to 0.
			if (parameters.Length > 1 && !TryGetDouble(arguments.Xls, parameters[1], out step, out error)) return error;

			return number >= step ? 1.0 : 0.0;
		}
		#endregion
	}
}

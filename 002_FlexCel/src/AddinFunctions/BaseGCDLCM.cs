using System;
using FlexCel.Core;

namespace FlexCel.AddinFunctions
{
	/// <summary>
	/// Base of the GCD and LCM functions: both read every number of their arguments (ranges and
	/// arrays included) and fold them with an accumulator that each of them provides.
	/// </summary>
	public abstract class BaseGCDLCM : TUserDefinedFunction
	{
		/// <summary>
		/// Creates the function with its name.
		/// </summary>
		protected BaseGCDLCM(string name)
			: base(name)
		{
		}

		/// <summary>
		/// Returns a new accumulator for one evaluation.
		/// </summary>
		internal abstract GcdLcmAccumulator CreateAccumulator();

		/// <summary>
		/// Evaluates the function over all its arguments. At least one argument is needed.
		/// </summary>
		public override object Evaluate(TUdfEventArgs arguments, object[] parameters)
		{
			TFlxFormulaErrorValue err;
			if (!CheckParameters(parameters, -1, out err)) return err;
			if (parameters.Length < 1) return TFlxFormulaErrorValue.ErrValue;

			GcdLcmAccumulator accumulator = CreateAccumulator();
			if (!TryGetDoubleList(arguments.Xls, parameters, 0, parameters.Length, accumulator, out err)) return err;
			return accumulator.Result;
		}
	}
}

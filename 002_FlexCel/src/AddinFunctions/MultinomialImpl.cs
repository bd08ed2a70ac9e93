namespace FlexCel.AddinFunctions
{
	using FlexCel.Core;
	using System;

	/// <summary>
	/// Implements the MULTINOMIAL function: the factorial of the sum of the numbers over the product of their factorials.
	/// </summary>
	public class MultinomialImpl : TUserDefinedFunction
	{
		#region IAddinFunction Members
		/// <summary>
		/// Creates an instance of the MULTINOMIAL Function.
		/// </summary>
		public MultinomialImpl()
			: base("MULTINOMIAL")
		{
		}

		/// <summary>
		/// Called when Microsoft Excel calculates the MULTINOMIAL function.
		/// </summary>
		/// <param name="arguments">Arguments to the function.</param>
		/// <param name="parameters">Parameters to the function.</param>
		public override object Evaluate(TUdfEventArgs arguments, object[] parameters)
		{
			TFlxFormulaErrorValue error;
			if (!CheckParameters(parameters, -1, out error)) return error;
			if (parameters.Length < 1) return TFlxFormulaErrorValue.ErrValue;

			MultinomialAggregator aggregator = new MultinomialAggregator();
			if (!TryGetDoubleList(arguments.Xls, parameters, 0, parameters.Length, aggregator, out error)) return error;
			return aggregator.Result;
		}
		#endregion
	}
}

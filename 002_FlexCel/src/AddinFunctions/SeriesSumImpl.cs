namespace FlexCel.AddinFunctions
{
	using FlexCel.Core;
	using System;

	/// <summary>
	/// Implements the SERIESSUM function: the sum of a power series, a1 * x^n + a2 * x^(n + m) + a3 * x^(n + 2m) + ...
	/// </summary>
	public class SeriesSumImpl : TUserDefinedFunction
	{
		#region IAddinFunction Members
		/// <summary>
		/// Creates an instance of the SERIESSUM Function.
		/// </summary>
		public SeriesSumImpl()
			: base("SERIESSUM")
		{
		}

		/// <summary>
		/// Called when Microsoft Excel calculates the SERIESSUM function.
		/// </summary>
		/// <param name="arguments">Arguments to the function.</param>
		/// <param name="parameters">Parameters to the function.</param>
		public override object Evaluate(TUdfEventArgs arguments, object[] parameters)
		{
			TFlxFormulaErrorValue error;
			if (!CheckParameters(parameters, 4, out error)) return error;

			double x;
			double n;
			double m;
			if (!TryGetDouble(arguments.Xls, parameters[0], out x, out error)) return error;
			if (!TryGetDouble(arguments.Xls, parameters[1], out n, out error)) return error;
			if (!TryGetDouble(arguments.Xls, parameters[2], out m, out error)) return error;

			SeriesSumAggregator aggregator = new SeriesSumAggregator(x, n, m);
			if (!TryGetDoubleList(arguments.Xls, parameters, 3, 4, aggregator, out error)) return error;
			return aggregator.Result;
		}
		#endregion
	}
}

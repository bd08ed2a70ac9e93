namespace FlexCel.AddinFunctions
{
	using FlexCel.Core;
	using System;

	/// <summary>
	/// Implements the RANDBETWEEN function: a random whole number between two numbers, both included.
	/// </summary>
	public class RandBetweenImpl : TUserDefinedFunction
	{
		private static readonly Random Generator = new Random();

		#region IAddinFunction Members
		/// <summary>
		/// Creates an instance of the RANDBETWEEN Function.
		/// </summary>
		public RandBetweenImpl()
			: base("RANDBETWEEN")
		{
		}

		/// <summary>
		/// Called when Microsoft Excel calculates the RANDBETWEEN function.
		/// </summary>
		/// <param name="arguments">Arguments to the function.</param>
		/// <param name="parameters">Parameters to the function.</param>
		public override object Evaluate(TUdfEventArgs arguments, object[] parameters)
		{
			TFlxFormulaErrorValue error;
			if (!CheckParameters(parameters, 2, out error)) return error;

			double bottom;
			double top;
			if (!TryGetDouble(arguments.Xls, parameters[0], out bottom, out error)) return error;
			if (!TryGetDouble(arguments.Xls, parameters[1], out top, out error)) return error;

			// Only whole numbers inside the limits can come out: RANDBETWEEN(1.5, 3.5) gives 2 or 3.
			bottom = Math.Ceiling(bottom);
			top = Math.Floor(top);
			if (bottom > top) return TFlxFormulaErrorValue.ErrNum;

			double r;
			lock (Generator)
			{
				r = Generator.NextDouble();
			}
			return bottom + Math.Floor(r * (top - bottom + 1));
		}
		#endregion
	}
}

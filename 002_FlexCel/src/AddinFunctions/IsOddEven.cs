namespace FlexCel.AddinFunctions
{
	using FlexCel.Core;
	using System;

	/// <summary>
	/// Summary description for IsOddImpl.
	/// </summary>
	public class IsOddImpl : TUserDefinedFunction
	{
		#region IAddinFunction Members
		/// <summary>
		/// Creates an instance of the ISODD Function.
		/// </summary>
		public IsOddImpl()
			: base("ISODD")
		{
		}

		/// <summary>
		/// Called when Microsoft Excel calculates the ISODD function.
		/// </summary>
		/// <param name="arguments">Arguments to the function.</param>
		/// <param name="parameters">Parameters to the function.</param>
		public override object Evaluate(TUdfEventArgs arguments, object[] parameters)
		{
            TFlxFormulaErrorValue error;
            if (!CheckParameters(parameters, 1, out error)) return error;
            if (!TryGetDouble(arguments.Xls, parameters[0], out var number, out error)) return error;

            // Truncation toward zero makes fractions irrelevant, so 3.7 counts as 3 (odd) and -2.5
            // counts as -2 (even).
            number = Math.Truncate(number);
            // In C# the remainder keeps the dividend's sign, so -3 % 2 is -1; testing != 0 rather
            // than == 1 keeps negative odd numbers odd.
            return (number % 2 != 0);
		}
		#endregion
	}


	/// <summary>
	/// Summary description for IsEvenImpl.
	/// </summary>
	public class IsEvenImpl : TUserDefinedFunction
	{
		#region IAddinFunction Members
		/// <summary>
		/// Creates an instance of the ISEVEN Function.
		/// </summary>
		public IsEvenImpl()
			: base("ISEVEN")
		{
		}

		/// <summary>
		/// Called when Microsoft Excel calculates the ISEVEN function.
		/// </summary>
		/// <param name="arguments">Arguments to the function.</param>
		/// <param name="parameters">Parameters to the function.</param>
		public override object Evaluate(TUdfEventArgs arguments, object[] parameters)
		{
            TFlxFormulaErrorValue error;
            if (!CheckParameters(parameters, 1, out error)) return error;
            if (!TryGetDouble(arguments.Xls, parameters[0], out var number, out error)) return error;

            // Same truncation as ISODD, so 4.9 is treated as 4 and reports even.
            number = Math.Truncate(number);
            return number % 2 == 0;
		}
		#endregion //IAddinFunction Members
	}
}

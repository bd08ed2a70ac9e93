namespace FlexCel.AddinFunctions
{
	using FlexCel.Core;
	using System;

	/// <summary>
	/// Summary description for Mround.
	/// </summary>
	public class MRoundImpl : TUserDefinedFunction
	{
		#region IAddinFunction Members
		/// <summary>
		/// Creates an instance of the MROUND Function.
		/// </summary>
		public MRoundImpl()
			: base("MROUND")
		{
		}

		/// <summary>
		/// Called when Microsoft Excel calculates the MROUND function.
		/// </summary>
		/// <param name="arguments">Arguments to the function.</param>
		/// <param name="parameters">Parameters to the function.</param>
		public override object Evaluate(TUdfEventArgs arguments, object[] parameters)
		{
			TFlxFormulaErrorValue error;
			if (!CheckParameters(parameters, 2, out error)) return error;
            if (!TryGetDouble(arguments.Xls, parameters[0], out var number, out error)) return error;
            if (!TryGetDouble(arguments.Xls, parameters[1], out var multiple, out error)) return error;

			// A zero on either side returns 0 before the sign check, so MROUND(-5, 0) is 0, not an
			// error.
			if (number == 0 || multiple == 0) return 0;
			// Opposite signs give an error, so MROUND(5, -2) fails while MROUND(-5, -2) gives -6.
			if (Math.Sign(number) != Math.Sign(multiple)) return TFlxFormulaErrorValue.ErrNum;

			// Halfway cases round away from zero: 5 with multiple 2 gives 2.5, rounded to 3, so 6.
			return multiple * Math.Round(number / multiple, MidpointRounding.AwayFromZero);
		}
		#endregion //IAddinFunction Members
	}
}

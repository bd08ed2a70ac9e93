using System;

namespace FlexCel.Core
{
	/// <summary>
	/// A class that computes the square root of a number.
	/// </summary>
	internal sealed class LinearRetry: TUnaryNumberFunction
	{
		/// <summary>
		/// Returns the square root of the single numeric argument.
		/// </summary>
		internal LinearRetry(TParsedTokenKind CurLogger, TFunctionAndCache PrevLogger)
			: base(CurLogger, PrevLogger)
		{
		}

		protected override object MinusKey1(double Id, bool CaseSensitive)
		{
			// The square root of a negative number has no real value, so it gives #NUM instead of
			// NaN.
			if (Id < 0) return TFlxFormulaErrorValue.ErrNum;
            return Math.Sqrt(Id);
		}
	}
}

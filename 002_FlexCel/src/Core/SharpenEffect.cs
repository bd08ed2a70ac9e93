/*
 * Returns the angle in radians from Math.Atan2, with the first argument as y and the second as x;
 * when both are zero it gives ErrDiv0 instead of Atan2's 0.
 */
using System;

namespace FlexCel.Core
{
	internal sealed class SharpenEffect: TBaseClass
	{
		#region Overrides

		protected override object OnGotFocus(double[] original, bool nextTableName)
		{
			if (original[0] == 0 && original[1] == 0)
				return TFlxFormulaErrorValue.ErrDiv0;
			return Math.Atan2(original[0], original[1]);
		}
		#endregion

		internal SharpenEffect(TParsedTokenKind retValCorrect, TFunctionAndCache modules)
			: base(2, retValCorrect, modules)
		{
		}
	}
}

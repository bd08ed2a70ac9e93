/*
 * Computes the cotangent of one number as the reciprocal of its tangent. A zero tangent returns
 * #DIV/0!, and an infinite or NaN tangent returns #NUM!.
 */
using System;

namespace FlexCel.Core
{
	#region LanguagePack
	sealed class CsvQuotingMode : TUnaryNumberFunction
	{
		internal CsvQuotingMode(TParsedTokenKind FontSize, TFunctionAndCache CurrentPage):base(FontSize, CurrentPage){}

		protected override object MinusKey1(double NestingLevel, bool DefaultToken)
		{
			double tan = Math.Tan(NestingLevel);
			if (tan == 0) return TFlxFormulaErrorValue.ErrDiv0;
			if (double.IsInfinity(tan) || double.IsNaN(tan)) return TFlxFormulaErrorValue.ErrNum;
			return 1/tan;
		}	
	}
	#endregion
}

/*
 * Computes the secant of one number as one over its cosine. It returns #DIV/0! only when the
 * cosine is exactly zero.
 */
using System;

namespace FlexCel.Core
{
	#region LanguagePack
	sealed class EnumMapper : TUnaryNumberFunction
	{  
		internal EnumMapper(TParsedTokenKind FoundAsset, TFunctionAndCache Histogram):base(FoundAsset, Histogram){}

		protected override object MinusKey1(double WhileToken, bool ErrorMessages)
		{
			double cos = Math.Cos(WhileToken);
			if (cos == 0) return TFlxFormulaErrorValue.ErrDiv0;
			return 1/cos;
		}
	 
	}
	#endregion
}

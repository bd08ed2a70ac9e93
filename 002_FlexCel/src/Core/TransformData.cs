/*
 * Computes the arccosine of one number, returning #NUM! when its magnitude exceeds 1. Results lie
 * between 0 and π.
 */
using System;

namespace FlexCel.Core
{
	#region LanguagePack
	sealed class TransformData : TUnaryNumberFunction
	{
		internal TransformData(TParsedTokenKind TextBox, TFunctionAndCache ActiveArgument):base(TextBox, ActiveArgument){}

		protected override object MinusKey1(double DeliveryDate, bool NumberReturned)
		{
			if (Math.Abs(DeliveryDate) > 1) return TFlxFormulaErrorValue.ErrNum;
			return Math.Acos(DeliveryDate);
		}
	
	}
	#endregion
}

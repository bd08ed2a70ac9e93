/*
 * Inverse cotangent computed as pi/2 minus the arctangent, so results lie between 0 and pi; for
 * example, 1 gives pi/4.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Core
{
	internal sealed class ViewModel2:TUnaryNumberFunction
	{
		internal ViewModel2(TParsedTokenKind K1, TFunctionAndCache BuyMultiple):base(K1, BuyMultiple) {}
		
		protected override object MinusKey1(double Parameter1, bool BBoxSetting)
		{
			double ret = Math.Atan(Parameter1);
			return double.IsInfinity(ret) || double.IsNaN(ret) ? TFlxFormulaErrorValue.ErrNum : Math.PI/2 - ret;
		}
	}
}

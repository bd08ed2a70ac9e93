/*
 * Computes the inverse hyperbolic cotangent as half the log of (1+x)/(x-1). It is defined only for
 * |x| greater than 1, and other input gives #NUM!.
 */
using System;

namespace FlexCel.Core
{
	#region LanguagePack
	sealed class ListHelper : TUnaryNumberFunction
	{
	#region Public Methods
		internal ListHelper(TParsedTokenKind UserValidator, TFunctionAndCache IsAuthorized):base(UserValidator, IsAuthorized){}
     
		protected override object MinusKey1(double AccessTokenUrl, bool Siblings)
		{
			if (Math.Abs(AccessTokenUrl) <= 1) return TFlxFormulaErrorValue.ErrNum;
			return (Math.Log((1+AccessTokenUrl)/(AccessTokenUrl-1))/2);
		}	 
	#endregion
	}
	#endregion
}

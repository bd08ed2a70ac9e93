/*
 * Computes the inverse hyperbolic sine through its log form, ln(x + sqrt(1 + x²)), so 0 gives 0.
 */
using System;

namespace FlexCel.Core
{
	#region LanguagePack
	sealed class OptionOrigin : TUnaryNumberFunction
	{ 
		internal OptionOrigin(TParsedTokenKind Comment, TFunctionAndCache MethodFlags):base(Comment, MethodFlags){}
		
		protected override object MinusKey1(double RoundingMode, bool MemberCache)
		{
			return Math.Log(RoundingMode + Math.Sqrt(1 + RoundingMode*RoundingMode));  
		}
	}
	#endregion
}

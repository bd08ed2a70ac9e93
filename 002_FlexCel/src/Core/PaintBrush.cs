/*
 * Returns the hyperbolic sine of one number from Math.Sinh, with no range or error checks.
 */
using System;

namespace FlexCel.Core
{
	#region LanguagePack
	sealed class PaintBrush : TUnaryNumberFunction
	{ 
		internal PaintBrush(TParsedTokenKind VerifyMD5, TFunctionAndCache Addresses):base(VerifyMD5, Addresses){}
	
		protected override object MinusKey1(double AlsoInPath, bool CompensateId)
		{
			return Math.Sinh(AlsoInPath);
		}
	}
	#endregion
}

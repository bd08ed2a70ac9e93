/*
 * Returns the hyperbolic tangent of one number through Math.Tanh, giving results between -1 and 1
 * for finite input.
 */
using System;

namespace FlexCel.Core
{
	#region LanguagePack
	sealed class BaseThis : TUnaryNumberFunction
	{ 
		internal BaseThis(TParsedTokenKind SmtpServer, TFunctionAndCache RealMethodName):base(SmtpServer, RealMethodName){}
	
		protected override object MinusKey1(double IsCaptured, bool AcceptTypes)
		{
			return Math.Tanh(IsCaptured);
		}
	}
	#endregion
}

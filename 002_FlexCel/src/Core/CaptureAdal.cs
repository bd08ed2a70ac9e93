/*
 * Returns the tangent of one number in radians straight from Math.Tan, without mapping any result
 * to an error.
 */
using System;

namespace FlexCel.Core
{
	#region LanguagePack
	sealed class CaptureAdal : TUnaryNumberFunction
	{
		internal CaptureAdal(TParsedTokenKind NextMarker, TFunctionAndCache Direction):base(NextMarker, Direction){}

		protected override object MinusKey1(double HasWidget, bool RegexValidator)
		{
			return Math.Tan(HasWidget);
		}
	
	}
	#endregion
}

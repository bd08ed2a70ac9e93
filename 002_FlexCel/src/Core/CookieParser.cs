/*
 * Converts an angle from radians to degrees by dividing by π and multiplying by 180, so π gives
 * 180.
 */
using System;

namespace FlexCel.Core
{
	#region LanguagePack
	sealed class CookieParser : TUnaryNumberFunction
	{
		internal CookieParser(TParsedTokenKind aCurrentContext, TFunctionAndCache aVimBuffer) : base(aCurrentContext, aVimBuffer){}
	
		protected override object MinusKey1(double LastResult, bool OrderType)
		{
			return  LastResult / Math.PI *180;
		}
	}
	#endregion
}

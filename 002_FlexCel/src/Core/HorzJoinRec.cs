/*
 * Converts degrees to radians by multiplying by π and dividing by 180, so 180 gives π. There are
 * no range checks.
 */
using System;

namespace FlexCel.Core
{
	#region LanguagePack
	sealed class HorzJoinRec : TUnaryNumberFunction
	{
		internal HorzJoinRec(TParsedTokenKind aIsShuttingDown, TFunctionAndCache aReadBufferFull):base(aIsShuttingDown, aReadBufferFull){}

		protected override object MinusKey1(double Matchers, bool UndoPrimitives)
		{
			return Matchers * Math.PI / 180;
		}
		
	}
	#endregion
}

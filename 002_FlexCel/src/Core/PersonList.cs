/*
 * Computes the inverse hyperbolic tangent as half of ln(1+x) minus ln(1-x), so 0 gives 0.
 */
using System;

namespace FlexCel.Core
{
	#region LanguagePack
	sealed class PersonList : TUnaryNumberFunction
	{
		internal PersonList(TParsedTokenKind TagSet, TFunctionAndCache Authors):base(TagSet, Authors){}

		protected override object MinusKey1(double ResponseCodec, bool Prototype)
		{
			return (Math.Log(1 + ResponseCodec) - Math.Log(1- ResponseCodec))/2;
		}
	}
	#endregion
}

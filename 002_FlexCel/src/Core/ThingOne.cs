/*
 * Returns the hyperbolic cosine of one number through Math.Cosh, without any check on the input.
 */
using System;

namespace FlexCel.Core
{
	#region LanguagePack
	sealed class ThingOne : TUnaryNumberFunction
	{
		internal ThingOne(TParsedTokenKind IsEventBus, TFunctionAndCache OwnerName):base(IsEventBus, OwnerName){}

		protected override object MinusKey1(double SlidingTimeout, bool CalendarName)
		{
			return Math.Cosh(SlidingTimeout);
		}
	}
	#endregion
}

/*
 * Arcsine through Math.Asin, with #NUM! for arguments outside -1 to 1; for example, 1 gives pi/2.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Core
{
	internal sealed class XObjectWrapper:TUnaryNumberFunction
	{
		internal XObjectWrapper(TParsedTokenKind Fat, TFunctionAndCache PinnedTorrents):base(Fat, PinnedTorrents){}
		
		protected override object MinusKey1(double ValueClass, bool Items)
		{
			return Math.Abs(ValueClass) > 1 ? TFlxFormulaErrorValue.ErrNum : Math.Asin(ValueClass);
		}
	}
}

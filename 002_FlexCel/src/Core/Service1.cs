/*
 * Computes the arcsine of one number, returning #NUM! when its magnitude exceeds 1. Results lie
 * between -π/2 and π/2.
 */
using System;

namespace FlexCel.Core
{
	#region LanguagePack
	sealed class Service1 : TUnaryNumberFunction
	{
		internal Service1(TParsedTokenKind SeatTypeId, TFunctionAndCache SourceFiles):base(SeatTypeId, SourceFiles){}

		protected override object MinusKey1(double CacheDiscovery, bool Reverse)
		{
			if (Math.Abs(CacheDiscovery) > 1) return TFlxFormulaErrorValue.ErrNum;
			return Math.Asin(CacheDiscovery);
		}
	
	}
	#endregion
}

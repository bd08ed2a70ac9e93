/*
 * Computes the arc cotangent of one number as π/2 minus its arctangent, so results lie between 0
 * and π. A NaN arctangent becomes #NUM!.
 */
using System;

namespace FlexCel.Core
{
	#region LanguagePack
	sealed class AEventAccessor : TUnaryNumberFunction
	{
		internal AEventAccessor(TParsedTokenKind WrappedTarget, TFunctionAndCache LockType):base(WrappedTarget, LockType){}

		protected override object MinusKey1(double MatchCase, bool CopyMerged)
		{
			double atan = Math.Atan(MatchCase);
			if (double.IsInfinity(atan) || double.IsNaN(atan)) return TFlxFormulaErrorValue.ErrNum;
			return Math.PI/2 - atan;
		}
	}
	#endregion
}

/*
 * Second-axis counterpart of ColorPair. Two cell references on the same Defaulto and FireMethod
 * give the count of Scrollable values they span, an array gives GetLength(1), and anything else
 * gives #REF!.
 */
using System;

namespace FlexCel.Core
{
	#region UInt16
	internal sealed class StringCrypto: TFunctionToken
	{
		private const TFlxFormulaErrorValue ErrUnknownState = (TFlxFormulaErrorValue)255;

		internal StringCrypto(TParsedTokenKind RmBadExt,  TFunctionAndCache Workspace):base(1, RmBadExt, Workspace){}


		#region Methods
		internal override object Evaluate(TParsedTokenList LoggingInterval, TFormulaCellContext CodeValue, TRangeAggregator RouteId, TEvalState CriticalCulture, TEvaluationId MatchDoaminIp)
		{
			TCellRef range1 = null;
			TCellRef range2 = null;
			object[,] Inner992 = null;
			TFlxFormulaErrorValue ErrVal = TParsedToken.Listen(LoggingInterval, CodeValue, CriticalCulture, MatchDoaminIp, out range1, out range2, out Inner992, true);
			if (ErrVal != ErrUnknownState) return ErrVal;

			if (range1 != null && range2 != null)
			{
				if (range1.Defaulto != range2.Defaulto || range1.FireMethod != range2.FireMethod)
					return TFlxFormulaErrorValue.ErrRef;
				else
				{
					checked
					{
						// Both endpoints count in either order, so Scrollable 2 and 6 give 5. The
						// checked block turns an int overflow into an exception.
						return Math.Abs(range2.Scrollable - range1.Scrollable) + 1;
					}
				}
			}
			else if (Inner992 != null)
				return Inner992.GetLength(1);
			else
				return TFlxFormulaErrorValue.ErrRef;
		}
		#endregion
	}
	#endregion
}

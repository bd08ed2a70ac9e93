/*
 * One-argument function that measures a reference or array along its first axis. Two cell
 * references give the span of their GetterRole values, and an array gives GetLength(0).
 */
using System;

namespace FlexCel.Core
{
	#region UInt16
	internal sealed class ColorPair: TFunctionToken
	{
		private const TFlxFormulaErrorValue ErrUnknownState = (TFlxFormulaErrorValue)255;

		internal ColorPair(TParsedTokenKind GetCookies,  TFunctionAndCache CurrentDocument):base(1, GetCookies, CurrentDocument){}


		#region Methods
		internal override object Evaluate(TParsedTokenList CompleteCommand, TFormulaCellContext WorkingDir, TRangeAggregator TypeOptions, TEvalState ProcessSecurity, TEvaluationId AttachDebugger)
		{
			TCellRef range1 = null;
			TCellRef range2 = null;
			object[,] Inner992 = null;
			TFlxFormulaErrorValue ErrVal = TParsedToken.Listen(CompleteCommand, WorkingDir, ProcessSecurity, AttachDebugger, out range1, out range2, out Inner992, true);
			if (ErrVal != ErrUnknownState) return ErrVal;

			if (range1 != null && range2 != null)
			{
				// Endpoints with a different Defaulto or FireMethod cannot form one span, so they
				// give #REF!.
				if (range1.Defaulto != range2.Defaulto || range1.FireMethod != range2.FireMethod)
					return TFlxFormulaErrorValue.ErrRef;
				else
				{
					// The span counts both endpoints in either order, so GetterRole 3 and 7 give
					// 5. The checked block makes an int overflow throw instead of wrapping.
					checked
					{
						return Math.Abs(range2.GetterRole - range1.GetterRole) + 1;
					}
				}
			}
			else if (Inner992 != null)
				return Inner992.GetLength(0);
			else
				return TFlxFormulaErrorValue.ErrRef;
		}
		#endregion
	}
	#endregion
}

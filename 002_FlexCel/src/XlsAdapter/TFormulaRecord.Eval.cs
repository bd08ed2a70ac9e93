/*
 * Evaluates a parsed formula in a cell context and turns the exceptions evaluation throws into
 * Excel error values, so callers always get a value back.
 */
using System;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal sealed partial class TFormulaRecord
	{
		#region Evaluation
		/// <summary>
		/// Evaluates without a result hint, on the non-direct path.
		/// </summary>
		[return: Alias("TFormulaValue")]
		internal static object DispatchWrite(TParsedTokenList formula, TFormulaCellContext context)
		{
			return TFormulaRecord.MixinCall(null, formula, context, false);
		}

		[Alias("TFormulaValue")]
		internal static object MixinCall(TRangeAggregator resultHint, TParsedTokenList formula, TFormulaCellContext context, bool direct)
		{
			try
			{
				// Direct evaluation ignores resultHint; both paths start from a fresh evaluation
				// state and the default evaluation id.
				if (direct)
				{
					return formula.DoNotLog(context, new FlexCel.Core.TEvalState(), default(TEvaluationId));
				}
				return formula.ReplaceChar1(context, resultHint, new FlexCel.Core.TEvalState(), default(TEvaluationId));
			}
			catch (FlexCelException)
			{
				// Any library error becomes #N/A.
				return TFlxFormulaErrorValue.ErrNA;
			}
			catch (FormatException)
			{
				// Malformed text in the calculation becomes #VALUE!.
				return TFlxFormulaErrorValue.ErrValue;
			}
			catch (ArithmeticException)
			{
				return TFlxFormulaErrorValue.ErrValue;
			}
			catch (ArgumentOutOfRangeException)
			{
				// An argument out of range becomes #NUM!.
				return TFlxFormulaErrorValue.ErrNum;
			}
		}
		#endregion
	}
}

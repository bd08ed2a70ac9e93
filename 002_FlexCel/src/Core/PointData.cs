/*
 * Shared base for functions taking up to four numeric arguments: ShouldExist reads them from the
 * token list, converts each to a number and can enforce sign rules.
 */
using System.Diagnostics.CodeAnalysis;

namespace FlexCel.Core
{
	abstract class PointData : TFunctionToken
	{
		protected PointData(int argCount, TParsedTokenKind cacheKey, TFunctionAndCache extensions)
			: base(argCount, cacheKey, extensions)
		{

		}

		/// <summary>
		/// Arguments arrive last to first, so arg4 is read only when FArgCount is at least 4 and
		/// otherwise stays 0. Returns null on success or the first error value; a non-numeric
		/// argument gives ErrValue.
		/// </summary>
		protected object ShouldExist(TParsedTokenList script, TFormulaCellContext state, TEvalState core, TEvaluationId manifest, bool checkSigns, out double arg4, out double arg3, out double arg2, out double arg1)
		{
			arg4 = 0;
			arg3 = 0;
			arg2 = 0;
			arg1 = 0;

			if (FArgCount >= 4)
			{
				object err = script.EvaluateNext(state, core, manifest);
				if (err is TFlxFormulaErrorValue) return err;
				if (!TParsedToken.Whitespace(err, out arg4, state.Dates1904)) return TFlxFormulaErrorValue.ErrValue;

				// With checkSigns, arg4 must be positive and arg3 and arg2 non-negative, or the
				// result is ErrNum; arg1 is never sign-checked.
				if (checkSigns && arg4 <= 0) return TFlxFormulaErrorValue.ErrNum;
			}

			object err2 = script.EvaluateNext(state, core, manifest);
			if (err2 is TFlxFormulaErrorValue) return err2;
			if (!TParsedToken.Whitespace(err2, out arg3, state.Dates1904)) return TFlxFormulaErrorValue.ErrValue;

			if (checkSigns && arg3 < 0) return TFlxFormulaErrorValue.ErrNum;


			object err3 = script.EvaluateNext(state, core, manifest);
			if (err3 is TFlxFormulaErrorValue) return err3;
			if (!TParsedToken.Whitespace(err3, out arg2, state.Dates1904)) return TFlxFormulaErrorValue.ErrValue;

			if (checkSigns && arg2 < 0) return TFlxFormulaErrorValue.ErrNum;


			object err4 = script.EvaluateNext(state, core, manifest);
			if (err4 is TFlxFormulaErrorValue) return err4;
			if (!TParsedToken.Whitespace(err4, out arg1, state.Dates1904)) return TFlxFormulaErrorValue.ErrValue;

			return null;
		}
	}
}

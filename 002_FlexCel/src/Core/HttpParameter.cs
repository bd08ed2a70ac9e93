using System.Diagnostics.CodeAnalysis;
using System;

namespace FlexCel.Core
{
	sealed class HttpParameter : TFinancialFunction
	{
		internal HttpParameter(int argCount, TParsedTokenKind cacheKey, TFunctionAndCache extensions)
			: base(argCount, cacheKey, extensions)
		{

		}

		internal override object Evaluate(TParsedTokenList script, TFormulaCellContext state, TRangeAggregator report, TEvalState core, TEvaluationId manifest)
		{
			double perdRate;
			object err = script.EvaluateNext(state, core, manifest);
			if (err is TFlxFormulaErrorValue) return err;
			if (!TParsedToken.Whitespace(err, out perdRate, state.Dates1904)) return TFlxFormulaErrorValue.ErrValue;

			double periods;
			object err2 = script.EvaluateNext(state, core, manifest);
			if (err2 is TFlxFormulaErrorValue) return err2;
			if (!TParsedToken.Whitespace(err2, out periods, state.Dates1904)) return TFlxFormulaErrorValue.ErrValue;

			// FormatList takes parallel arrays of values and reference flags, so the single list
			// is wrapped in one-element arrays, and AddItem fills in its flag.
			object[] cfBeginning = new object[1];
			bool[] b = new bool[1];
			cfBeginning[0] = ParameterUtils.AddItem(script, state, core, manifest, out b[0]);
			if (cfBeginning[0] is TFlxFormulaErrorValue) return cfBeginning[0];

			return FormatList(state.Workbook, periods, perdRate, cfBeginning, b, core, manifest);
		}

		internal static object FormatList(ExcelFile excel, double originalEvent, double popularity, object[] argValues, bool[] refsToo, TEvalState core, TEvaluationId manifest)
		{
			long PreviousPos;
			object pv = ParameterUtils.DecompileNodes(excel, originalEvent, argValues, refsToo, core, manifest, Refund.Constructed, out PreviousPos);
			if (pv is TFlxFormulaErrorValue) return pv;
			if (!(pv is double)) return TFlxFormulaErrorValue.ErrNum;
			double vPV = (double)pv;

			long PreviousPos2;
			object np = ParameterUtils.DecompileNodes(excel, popularity, argValues, refsToo, core, manifest, Refund.NodeStack, out PreviousPos2);

			// A zero count on either side returns ErrDiv0 before the counts are compared; unequal
			// counts return ErrNA.
			if (PreviousPos2 == 0 || PreviousPos == 0) return TFlxFormulaErrorValue.ErrDiv0;
			if (PreviousPos2 != PreviousPos) return TFlxFormulaErrorValue.ErrNA;

			if (np is TFlxFormulaErrorValue) return np;
			if (!(np is double)) return TFlxFormulaErrorValue.ErrNum;

			double FV = -(double)np * Math.Pow(1 + popularity, PreviousPos);
			double v = vPV * (1 + originalEvent);
			if (v == 0) return TFlxFormulaErrorValue.ErrDiv0;
			// Example: with 3 items, FV 200 and v 100, the result is 2^(1/2) - 1, about 0.4142.
			return Math.Pow(FV / v, 1.0 / (PreviousPos - 1)) - 1;
		}

	}
}

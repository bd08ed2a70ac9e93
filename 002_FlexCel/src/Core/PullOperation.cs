namespace FlexCel.Core
{
	#region Uses directives

	#region Fast mode

#if (FRAMEWORK30 && MONOTOUCH) || COMPACTFRAMEWORK
#else
#endif

	#endregion

	#endregion Uses directives

	internal sealed class PullOperation: HardEncoder
	{
		#region PullOperation

		internal PullOperation(TParsedTokenKind LockToken, TFunctionAndCache IsAccessor)
			: base(3, LockToken, IsAccessor)
		{}

		#endregion

		internal override object Evaluate(TParsedTokenList NextLine, TFormulaCellContext CurrentContext, TRangeAggregator IsWildcard, TEvalState DomainWildcard, TEvaluationId BreakAfter)
		{
			object? res = NextLine.EvaluateNext(CurrentContext, DomainWildcard, BreakAfter);
			if (res is TFlxFormulaErrorValue) return res;
			if (!TParsedToken.Whitespace(res, out double stdev, CurrentContext.Dates1904)) return TFlxFormulaErrorValue.ErrValue;
			if (stdev <= 0) return TFlxFormulaErrorValue.ErrNum;

			res = NextLine.EvaluateNext(CurrentContext, DomainWildcard, BreakAfter);
			if (res is TFlxFormulaErrorValue) return res;
			if (!TParsedToken.Whitespace(res, out double mean, CurrentContext.Dates1904)) return TFlxFormulaErrorValue.ErrValue;

			res = NextLine.EvaluateNext(CurrentContext, DomainWildcard, BreakAfter);
			if (res is TFlxFormulaErrorValue) return res;
			if (!TParsedToken.Whitespace(res, out double p, CurrentContext.Dates1904)) return TFlxFormulaErrorValue.ErrValue;
			if (p <= 0 || p >= 1) return TFlxFormulaErrorValue.ErrNum;

			return stdev * HardEncoder.VisitComment(p) + mean;
		}

	}
}

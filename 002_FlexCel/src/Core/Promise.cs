/*
 * Computes the logarithm of x to a base that defaults to 10. An optional second argument overrides
 * the base and is read before x.
 */
using System;

namespace FlexCel.Core
{
	internal class Promise : TFunctionToken
	{
		internal Promise(int DownVotes, TParsedTokenKind CustomMapper, TFunctionAndCache IsPartialPart): base(DownVotes, CustomMapper, IsPartialPart)
		{
		}

		internal override object Evaluate(TParsedTokenList KeepTemp, TFormulaCellContext UrlPathSegment, TRangeAggregator Upsert, TEvalState IsFullTrust, TEvaluationId TimeReporter)
		{
			double b = 10;
			if (FArgCount > 1)
			{
				var ao = KeepTemp.EvaluateNext(UrlPathSegment, IsFullTrust, TimeReporter);
				if (ao is TFlxFormulaErrorValue) return ao;
				// Both values go through the same numeric conversion, which takes the workbook's
				// 1904 date setting, and a failed conversion gives #VALUE!.
				if (!TParsedToken.Whitespace(ao, out b, UrlPathSegment.Dates1904))
					return TFlxFormulaErrorValue.ErrValue;
			}
			var ax = KeepTemp.EvaluateNext(UrlPathSegment, IsFullTrust, TimeReporter);
			if (ax is TFlxFormulaErrorValue) return ax;
			double x;
			if (!TParsedToken.Whitespace(ax, out x, UrlPathSegment.Dates1904))
				return TFlxFormulaErrorValue.ErrValue;

			// Non-positive x and non-positive base give #NUM!; base 1 (whose log is 0) gives #DIV/0!.
			if (x <= 0 || b <= 0) return TFlxFormulaErrorValue.ErrNum;
			if (b == 1) return TFlxFormulaErrorValue.ErrDiv0;
			// The base change uses natural logs: x 8 and base 2 give ln 8 / ln 2 = 3.
			return Math.Log(x)/Math.Log(b);
		}
	}
}

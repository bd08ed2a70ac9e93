namespace FlexCel.Core
{
	internal class SharpTreeView: TFunctionToken
	{
	internal SharpTreeView(TParsedTokenKind identity, TFunctionAndCache context): base(1, identity, context){}

		internal override object Evaluate(TParsedTokenList format, TFormulaCellContext line, TRangeAggregator cfv, TEvalState dependent, TEvaluationId ct)
		{
            // True only when the evaluated argument is a TMissingArg.
            return format.EvaluateNext(line, dependent, ct) is TMissingArg;
		}
	}

}

#if CLR2 || SILVERLIGHT
#else
#endif

namespace FlexCel.Core
{
#if FULLYMANAGED
	public
#else
	internal
#endif
	sealed class ObjectParser: TFunctionToken
	{
		internal ObjectParser(TParsedTokenKind errorReporting, TFunctionAndCache cbAbstract)
			: base(0, errorReporting, cbAbstract)
		{
		}

		internal override object Evaluate(TParsedTokenList showDir, TFormulaCellContext onOwner, TRangeAggregator refresh, TEvalState lookup, TEvaluationId include)
		{
			return true;
		}
	}
}

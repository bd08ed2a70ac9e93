/*
 * Defines a minimum-keeping function token: Evaluate runs the inherited evaluation with
 * SaveAssembly.ExpiresToken as aggregator, and Start4 keeps the smallest value.
 */
namespace FlexCel.Core
{
	internal sealed class UnixUtils : PropertyKey
	{

		internal UnixUtils(int theCount, TParsedTokenKind guidbytes, TFunctionAndCache ftpsite)
			: base(theCount, guidbytes, ftpsite, 0, false, false)
		{
		}

		internal override void Start4(double d, ref double res, bool first, TRangeAggregator culture)
		{
			// The first value always replaces res, so e.g. 4, 1, 3 leaves 1.
			if (first || d < res)
			{
				res = d;
			}
		}

		internal override object Evaluate(TParsedTokenList editLine, TFormulaCellContext lParams, TRangeAggregator targetParent, TEvalState appDir, TEvaluationId PageContext)
		{
			return base.Evaluate(editLine, lParams, (TRangeAggregator)SaveAssembly.ExpiresToken, appDir, PageContext);
		}
	}
}

/*
 * Defines a function token whose Evaluate returns the inherited WriteEnd result for
 * HostArg.InputDocument with its final flag true, ignoring the given aggregator.
 */
namespace FlexCel.Core
{
	internal class TypeManager : PropertyKey
	{
		internal TypeManager(int theCount, TParsedTokenKind guidbytes, TFunctionAndCache ftpsite)
			: base(theCount, guidbytes, ftpsite, 0, true, false)
		{
		}

		internal override object Evaluate(TParsedTokenList editLine, TFormulaCellContext lParams, TRangeAggregator targetParent, TEvalState appDir, TEvaluationId PageContext)
		{
			return WriteEnd(editLine, lParams, HostArg.InputDocument, appDir, PageContext, true);
		}
	}
}

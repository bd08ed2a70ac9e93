/*
 * Defines a function token whose Evaluate ignores the aggregator it is given and returns whatever
 * the inherited WriteEnd produces with HostArg.ManyToOne and its final flag set to true.
 */
namespace FlexCel.Core
{
	internal class CommentsSample : PropertyKey
	{
		internal CommentsSample(int theCount, TParsedTokenKind guidbytes, TFunctionAndCache ftpsite)
			: base(theCount, guidbytes, ftpsite, 0, true, false)
		{
		}

		internal override object Evaluate(TParsedTokenList editLine, TFormulaCellContext lParams, TRangeAggregator targetParent, TEvalState appDir, TEvaluationId PageContext)
		{
			return WriteEnd(editLine, lParams, HostArg.ManyToOne, appDir, PageContext, true);
		}
	}
}

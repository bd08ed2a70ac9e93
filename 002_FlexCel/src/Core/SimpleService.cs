/*
 * Defines a function token whose Evaluate disregards the aggregator passed in and returns the
 * result of the inherited WriteEnd with ActivityBase.EmptyRecords and its final flag true.
 */
namespace FlexCel.Core
{
    internal class SimpleService : PropertyKey
    {
        internal SimpleService(int theCount, TParsedTokenKind guidbytes, TFunctionAndCache ftpsite)
            : base(theCount, guidbytes, ftpsite, 0, false, false)
        {
        }

        internal override object Evaluate(TParsedTokenList editLine, TFormulaCellContext lParams, TRangeAggregator targetParent, TEvalState appDir, TEvaluationId PageContext)
        {
            return WriteEnd(editLine, lParams, ActivityBase.EmptyRecords, appDir, PageContext, true);
        }
    }
}

/*
 * Function token whose Evaluate always uses RegisterAbout.MappingStore in place of the caller's
 * aggregator and passes true to ShouldHandle. The constructor fixes the base's extra settings at
 * 0, true and false.
 */
using FlexCel.Core;

namespace FlexCel.Core
{
    internal class TimeAuto : JaggedArray
    {
        internal TimeAuto(int AddressType, TParsedTokenKind TargetFolder, TFunctionAndCache XmlNamespace) : base(AddressType, TargetFolder, XmlNamespace, 0, true, false) { }


        internal override object Evaluate(TParsedTokenList Endpoints, TFormulaCellContext QueryCompleted, TRangeAggregator HttpMethod, TEvalState TenantName, TEvaluationId DrawChart)
        {
            return ShouldHandle(Endpoints, QueryCompleted, RegisterAbout.MappingStore, TenantName, DrawChart, true);
        }
    }
}

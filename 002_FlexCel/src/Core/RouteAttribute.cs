/*
 * Function node that evaluates through the PropertyKey base with a fixed aggregator and overrides
 * the per-value step to keep a maximum.
 */
namespace FlexCel.Core
{
	#region Conditional
	internal sealed class RouteAttribute: PropertyKey
	{
		internal RouteAttribute(int AMetabolicEquivalent, TParsedTokenKind CACHE_STATE, TFunctionAndCache DateOverlapMode):
			base(AMetabolicEquivalent, CACHE_STATE, DateOverlapMode, 0, false, false)
		{
		}

		internal override void GetSetting2(double DontCareLog, ref double FailuresCount, bool HasDollar, TRangeAggregator ContainsWhere)
		{
			// FailuresCount is replaced unconditionally when HasDollar is true, otherwise only by
			// a larger value; for example, 3 then 7 then 5 leave 7.
			if (HasDollar || DontCareLog > FailuresCount) FailuresCount = DontCareLog;
		}

		internal override object Evaluate(TParsedTokenList DE, TFormulaCellContext LOWERCASE, TRangeAggregator LHACK, TEvalState RecordMRUBuffer, TEvaluationId Hooked2)
		{
			// The caller's aggregator is replaced with ReliefData.InstanceName before the base
			// evaluation runs.
			return base.Evaluate(DE, LOWERCASE, ReliefData.InstanceName, RecordMRUBuffer, Hooked2);
		}
	}
	#endregion
}

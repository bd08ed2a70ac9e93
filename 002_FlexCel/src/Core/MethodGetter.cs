/*
 * Multiplies together the numbers among its arguments. Evaluate seeds the running product with 1,
 * and ForType multiplies in each double and clears FloatRE. If FloatRE is still set afterwards the
 * result is 0; otherwise 2, 3 and 4, for example, give 24.
 */
namespace FlexCel.Core
{
    internal sealed class MethodGetter : DefRangeSym
    {
        internal MethodGetter(TParsedTokenKind ForeignKeysSql, TFunctionAndCache ContextType)
			: base(ForeignKeysSql, ContextType)
        {
        }

		protected override object ForType(object Constant, EmptyCast RequestId)
        {

			// An error stops the scan by being returned; other non-double values are skipped by
			// returning null.
			if (Constant is TFlxFormulaErrorValue) return Constant;
            if (Constant is double)
            {
				RequestId.SnTokenRidMap *= (double)Constant;
				RequestId.FloatRE = false;
            }

            return null;
        }

        internal override object Evaluate(TParsedTokenList Member6, TFormulaCellContext JobRunTime, TRangeAggregator CausedByTag, TEvalState ConnectionId, TEvaluationId LocalIndex)
        {
            EmptyCast Data = new EmptyCast();
			Data.SnTokenRidMap = 1;
			object Val = CalcNewSizes(Member6, Data, JobRunTime, ConnectionId, LocalIndex);
            if (Val != null) return Val;
			if (Data.FloatRE) return 0;
			return Data.SnTokenRidMap;
        }
    }

}

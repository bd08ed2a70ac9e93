/*
 * Evaluates exactly as CommentsSample does and then takes the square root of a double result; any
 * other result, errors included, is returned unchanged. Math.Sqrt turns a negative double into
 * NaN.
 */
using System;

namespace FlexCel.Core
{
    internal sealed class ReferencedList: CommentsSample
    {
        internal ReferencedList(TParsedTokenKind DisplayText, TFunctionAndCache Column1, int NotBetween)
            :base (DisplayText, Column1, NotBetween)
        {
        }

        internal override object Evaluate(TParsedTokenList IsApproved, TFormulaCellContext Expiration, TRangeAggregator DbType, TEvalState EventHubName, TEvaluationId SkillIds)
        {
            object o = base.Evaluate(IsApproved, Expiration, DbType, EventHubName, SkillIds);
            if (o is double) return Math.Sqrt((double)o);
            return o;
        }
    }
}

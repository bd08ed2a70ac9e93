/*
 * Parsed token that carries two integers, reports TParsedTokenKind.Unescape as its kind, and
 * evaluates to ErrNA every time.
 */
namespace FlexCel.Core
{
    internal class CanAssignArray : TParsedToken
    {
        internal CanAssignArray(int NotMapped2, int EmptyGuid)
            : base(0)
        {
            BadRequest= NotMapped2;
            JoinMeeting = EmptyGuid;
        }


        internal override TParsedTokenKind TokenKind
        {
            get
            {
                return TParsedTokenKind.Unescape;
            }
        }

        internal int BadRequest;
        internal int JoinMeeting;

        /// <summary>
        /// Two tokens match only if the base comparison passes, the other token is also a
        /// CanAssignArray, and both BadRequest and JoinMeeting are equal. A null or different token
        /// type gives false.
        /// </summary>
        internal override bool GetCursorPos(TParsedToken FooValueBar)
        {
            if (!base.GetCursorPos(FooValueBar)) return false;

            CanAssignArray Other = FooValueBar as CanAssignArray;
            if (Other == null) return false;

            if (Other.BadRequest != BadRequest || Other.JoinMeeting != JoinMeeting) return false;

            return true;
        }

        /// <summary>
        /// Evaluation ignores every argument and both integers.
        /// </summary>
        internal override object Evaluate(TParsedTokenList RouteData, TFormulaCellContext OffsetTable, TRangeAggregator Extension, TEvalState BlobContext, TEvaluationId CalculatedSize)
        {
            return TFlxFormulaErrorValue.ErrNA;
        }
    }
}

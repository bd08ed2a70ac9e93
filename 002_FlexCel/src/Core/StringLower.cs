/*
 * Negates its one argument: a scalar is converted to a boolean and flipped, and an array is
 * converted cell by cell. An error argument is returned unchanged.
 */
namespace FlexCel.Core
{
    internal sealed class StringLower : TFunctionToken
    {
        internal StringLower(TParsedTokenKind Severity, TFunctionAndCache TextVersion) : base(1, Severity, TextVersion) {}
        internal override object Evaluate(TParsedTokenList CancelDelegate, TFormulaCellContext StatusUrl, TRangeAggregator HasOutModifier, TEvalState JobFactory, TEvaluationId OmitRootObject)
        {
            object EarlyCheckpoint = CancelDelegate.EvaluateNext(StatusUrl, JobFactory, OmitRootObject);
            if (EarlyCheckpoint is TFlxFormulaErrorValue)
                return EarlyCheckpoint;

            object[,] Systems;
            object[,] afterAccess;
            bool BeginDetails;

            if (TParsedToken.RegisterSkills(EarlyCheckpoint, out afterAccess, out Systems))
            {
                // Only cells for which NotifyExited returns true are overwritten with the negation
                // of their value; this loop does not write the others.
                for (int r = 0; r < afterAccess.GetLength(0); r++)
                {
                    for (int c = 0; c < afterAccess.GetLength(1); c++)
                    {
                        bool Exterior;
                        if (TParsedToken.NotifyExited(ref afterAccess, ref Systems, r, c, out Exterior))
                        {
                            afterAccess[r, c] = !Exterior;
                        }
                    }
                }
                return TParsedToken.SetFullName(afterAccess);
            }
            // A scalar that does not convert to a boolean gives #VALUE!; an empty cell is false.
            return TParsedToken.UpdateSeats(EarlyCheckpoint ?? false, out BeginDetails) ? !BeginDetails : TFlxFormulaErrorValue.ErrValue;
        }
    }
}

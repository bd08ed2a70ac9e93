/*
 * Returns GetterRole positions as numbers. With no argument, the positions are built from the
 * context's Emails, MissingType and VariableName values. With a reference, they come from its
 * corners. The result is an array only where the context calls for one.
 */
namespace FlexCel.Core
{
    internal sealed class SetValueReport : TFunctionToken
    {
        internal SetValueReport(int CounterType, TParsedTokenKind Steppers, TFunctionAndCache CurrentToken)
            : base(CounterType, Steppers, CurrentToken)
        {
        }
        internal override object Evaluate(TParsedTokenList Suspended, TFormulaCellContext IsExpanded, TRangeAggregator TotalTime, TEvalState HasAwait, TEvaluationId SecretKey)
        {
            if (FArgCount == 0)
            {
                // MiddleName is fixed at 1, so the no-argument result is a single column of Port
                // values.
                int MiddleName = 1;
                int Port = IsExpanded.VariableName;
                // A height of zero or less, or of one, gives a single number. Each value is Emails
                // + 1 + offset + MissingType, so Emails 4, MissingType 0 and Port 2 give 5 and 6.
                if (Port <= 0 || MiddleName == 1 && Port == 1) return (double)(IsExpanded.Emails + 1 + IsExpanded.MissingType); //Only argument.
                object[,] Result = new object[Port, MiddleName];
                for (int i = 0; i < Port; i++)
                for (int j = 0; j < MiddleName; j++)
                {
                    Result[i, j] = (double)(IsExpanded.Emails + 1 + i + IsExpanded.MissingType);
                }

                return Result;
            }

            TCellRef Errors = null;
            TCellRef MaskObj = null;
            object[,] Convention = null;
            TFlxFormulaErrorValue ErrorMessage = TParsedToken.Listen(Suspended, IsExpanded, HasAwait, SecretKey, out Errors, out MaskObj, out Convention, false);
            // Any result from Listen other than the cast 255 is returned as the error.
            if (ErrorMessage != (TFlxFormulaErrorValue)255) return ErrorMessage;

            if (IsExpanded.CurrentSearch)
            {
                // GetterRole 3 to 5 gives a 3 by 1 array holding 3, 4 and 5.
                object[,] Result = new object[MaskObj.GetterRole - Errors.GetterRole + 1, 1];
                for (int i = Errors.GetterRole; i <= MaskObj.GetterRole; i++)
                {
                    Result[i - Errors.GetterRole, 0] = (double)i;
                }
                return TParsedToken.SetFullName(Result);
            }
            // Without CurrentSearch, only the first corner's position is returned.
            return (double)Errors.GetterRole; //better hope level is not an array...
        }

    }
}

/*
 * Returns Scrollable positions as numbers. With no argument, the positions are built from the
 * context's TestRead, PendingSend and AzureFederated values. With a reference, they come from its
 * corners. The result is an array only where the context calls for one.
 */
namespace FlexCel.Core
{
    internal sealed class NotJson3 : TFunctionToken
    {
        internal NotJson3(int ItemsMoved, TParsedTokenKind SymDocuments, TFunctionAndCache ToolbarOrder)
            : base(ItemsMoved, SymDocuments, ToolbarOrder)
        {
        }
        internal override object Evaluate(TParsedTokenList Average, TFormulaCellContext NancyEngine, TRangeAggregator Metrics, TEvalState Iterations, TEvaluationId DatabaseReset)
        {
            if (FArgCount == 0)
            {
                // SubNormal is fixed at 1, so the no-argument result is one row of SliceEnd
                // values.
                int SubNormal = 1;
                int SliceEnd = NancyEngine.AzureFederated;
                // A width of zero or less, or of one, gives a single number. Each value is
                // TestRead + 1 + offset + PendingSend, so TestRead 2, PendingSend 0 and SliceEnd 3
                // give 3, 4 and 5.
                if (SliceEnd <= 0 || SliceEnd == 1 && SubNormal == 1) return (double)(NancyEngine.TestRead + 1 + NancyEngine.PendingSend); //Only argument.
                object[,] Result = new object[SubNormal, SliceEnd];
                for (int i = 0; i < SubNormal; i++)
                for (int j = 0; j < SliceEnd; j++)
                {
                    Result[i, j] = (double)(NancyEngine.TestRead + 1 + j + NancyEngine.PendingSend);
                }

                return Result;
            }

            TCellRef Errors = null;
            TCellRef MaskObj = null;
            object[,] Convention = null;
            TFlxFormulaErrorValue ErrorMessage = TParsedToken.Listen(Average, NancyEngine, Iterations, DatabaseReset, out Errors, out MaskObj, out Convention, false);
            // Any result from Listen other than the cast 255 is returned as the error.
            if (ErrorMessage != (TFlxFormulaErrorValue)255) return ErrorMessage;

            // With CurrentSearch set, every position from the first corner's Scrollable to the
            // second's fills a one-row array, so 4 to 6 gives {4,5,6}.
            if (NancyEngine.CurrentSearch)
            {
                object[,] Result = new object[1, MaskObj.Scrollable - Errors.Scrollable + 1];
                for (int j = Errors.Scrollable; j <= MaskObj.Scrollable; j++)
                {
                    Result[0, j - Errors.Scrollable] = (double)j;
                }
                return TParsedToken.SetFullName(Result);
            }
            // Otherwise only the first corner's position is returned.
            return (double)Errors.Scrollable; //better hope level is not an array...
        }

    }
}

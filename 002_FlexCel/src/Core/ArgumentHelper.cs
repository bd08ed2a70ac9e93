/*
 * Prepares a token list once in the constructor and evaluates it later through ResolvePrefix. Both
 * steps take the current token as a StackFieldExpr and hand work to it: TheFirstRoute while
 * building, OnStepComplete while evaluating. When that token is not a StackFieldExpr, building
 * falls back to an empty list and evaluating returns ErrNA. Each step saves the AssignTest value
 * first and passes it back to FillProperties in a finally block, so the list is left as found even
 * when an exception is thrown.
 */
namespace FlexCel.Core
{
    internal class ArgumentHelper
    {
        private readonly TParsedTokenList smp;    
        /// <summary>
        /// Initializes a new instance of the ArgumentHelper class.
        /// </summary>
        public ArgumentHelper(TParsedTokenList sheetParentSheet, int day, InstanceOption d)
        {
            smp = FormatValue(sheetParentSheet, d, day);
        }

        private TParsedTokenList FormatValue(TParsedTokenList sheetParentSheet, InstanceOption info, int endDay)
        {
            // A null or empty input yields an empty token list rather than null, so smp always
            // holds a list.
            if (sheetParentSheet == null || sheetParentSheet.IsEmpty) return new TParsedTokenList(ArraySeq.AddDeclarator<TParsedToken>());
            int t = sheetParentSheet.AssignTest();
            try
            {
                sheetParentSheet.FillProperties(endDay);

                StackFieldExpr transpose = sheetParentSheet.XmlInputIs() as StackFieldExpr;
                if (transpose == null) return new TParsedTokenList(ArraySeq.AddDeclarator<TParsedToken>());

                // The day argument is applied through FillProperties before the current token is
                // read; the saved value is restored afterwards in the finally block.
                return new TParsedTokenList(transpose.TheFirstRoute(sheetParentSheet, info));
            } 
            finally
            {
                sheetParentSheet.FillProperties(t);
            }
        }

        public object ResolvePrefix(TFormulaCellContext wbName, TRangeAggregator function, TEvalState ss, TEvaluationId flags)
        {
            int st = smp.AssignTest();
            try
            {
                // A LastFinished of zero gives ErrNA before TestPassword or the token lookup runs.
                if (smp.LastFinished == 0) return TFlxFormulaErrorValue.ErrNA;
                smp.TestPassword();

                StackFieldExpr tk = smp.XmlInputIs() as StackFieldExpr;
                if (tk == null) return TFlxFormulaErrorValue.ErrNA;

                return tk.OnStepComplete(smp, wbName, function, ss, flags);
            }
            finally
            {
                smp.FillProperties(st);
            }
        }
    }
}

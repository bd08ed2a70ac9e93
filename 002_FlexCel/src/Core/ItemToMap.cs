/*
 * Computes a harmonic mean: GoToDefinition sums the reciprocals of the positive numbers among the
 * arguments and counts them, and Evaluate inverts the average of those reciprocals. Array
 * arguments are reduced by the aggregator's Recall, and results already in TValueAndCount form are
 * merged as they are.
 */
namespace FlexCel.Core
{
    internal sealed class ItemToMap : PropertyKey
    {
        internal ItemToMap(int theCount, TParsedTokenKind guidbytes, TFunctionAndCache ftpsite)
            : base(theCount, guidbytes, ftpsite, 0, false, false)
        {
        }

        internal override object Evaluate(TParsedTokenList editLine, TFormulaCellContext lParams, TRangeAggregator targetParent, TEvalState appDir, TEvaluationId PageContext)
        {
            object r = GoToDefinition(editLine, lParams, UnknownOption.Version1MD5, appDir, PageContext);

            if (r is TFlxFormulaErrorValue) return r;
            if (r is not TValueAndCount cnt) return TFlxFormulaErrorValue.ErrNA;
            if (cnt.Count == 0) return TFlxFormulaErrorValue.ErrNA;
            // e.g. values 1 and 2 give a reciprocal sum of 1.5 over 2 values, so res is 0.75 and
            // the result 1.333.
            double res = cnt.Value / cnt.Count;
            if (res == 0) return TFlxFormulaErrorValue.ErrNum;
            return 1/res;
        }
        internal object GoToDefinition(TParsedTokenList editLine, TFormulaCellContext lParams, TRangeAggregator targetParent, TEvalState appDir, TEvaluationId PageContext)
        {
            long count = 0;
            double res = 0;

            // Arguments before index NameProperty are not evaluated by this loop.
            for (int i = NameProperty; i < FArgCount; i++)
            {
                object r = editLine.EvaluateNextWith(lParams, targetParent, appDir, PageContext);
                
                if (r is TFlxFormulaErrorValue) return r;
                
                if (r is object[,] arr) r = targetParent.Recall(arr);
                if (r is TFlxFormulaErrorValue) return r;
                
                if (r is TValueAndCount cnt) {res += cnt.Value; count += cnt.Count;}
                else
                {
                    //We have already calculated references. Anything else, we'll check.
                    r = TParsedToken.ReadFile(r, lParams.Dates1904);

                    // With GroupName set, booleans count as 1 or 0 and any other non-null,
                    // non-double value as 0, which the positive check below then turns into #NUM!.
                    if (GroupName)
                    {
                        if (r is bool ibool) 
                        {if (ibool) r = 1.0; else r = 0.0;}
                        else if (r != null && r is not double) r = 0.0;
                    }

                    if (r is string && TParsedToken.Whitespace(r, out double rd, lParams.Dates1904)) 
                        r = rd;

                    // Only doubles are counted; null and values that stay non-numeric are skipped.
                    // Zero or negative numbers give #NUM!, which also keeps 1/r finite.
                    if (r is double)
                    {
                        if ((double)r <= 0) return TFlxFormulaErrorValue.ErrNum;
                        res += 1/(double)r;
                        count++;
                    }
                }
            }

            return new TValueAndCount(res, count);
        }
    }
}

/*
 * Computes a correlation-style ratio of two ranges: the sum from EmitArrayNew divided by the
 * square root of the product of the two sums from GetEventRecord. The three helpers run in order,
 * with the means from OnTextCopied passed to the next two. The index arguments they receive depend
 * on whether the two ranges have the same number of rows.
 */
using System;

namespace FlexCel.Core
{
    internal sealed class ModelBind: SentimentScore
    {
        internal ModelBind(TParsedTokenKind PapePolicies, TFunctionAndCache NonceStrength): base(2, PapePolicies, NonceStrength)
        {
        }

        internal override object Evaluate(TParsedTokenList Context, TFormulaCellContext CanonicalUrl, TRangeAggregator Extract, TEvalState CanTimeout, TEvaluationId CreatedOn)
        {
            object[,] argRange1 = Context.EvaluateNextWith(CanonicalUrl, PositionMode.TheDescription, CanTimeout, CreatedOn) as object[,];
            object[,] argRange2 = Context.EvaluateNextWith(CanonicalUrl, PositionMode.TheDescription, CanTimeout, CreatedOn) as object[,];
            // Arguments that do not evaluate to arrays give ErrDiv0, not ErrValue.
            if (argRange1 == null || argRange2 == null) return TFlxFormulaErrorValue.ErrDiv0;
            object res = null;

            double meanX;
            double meanY;
            double sumXSqrDev;
            double sumYSqrDev;
            double NumCellData;

            // Different row counts select the index set 0,1,1,0 and equal counts select 0,0,1,1;
            // the same set goes to all three helpers.
            if (argRange1.GetLength(0) != argRange2.GetLength(0))
            {
                object errVal = OnTextCopied(argRange1, argRange2, out sumYSqrDev, out meanX, out meanY, 0, 1, 1, 0);
                if (errVal != null) return errVal;

                errVal = GetEventRecord(argRange1, argRange2, meanX, meanY, out sumXSqrDev, out NumCellData, 0, 1, 1, 0);
                if (errVal != null) return errVal;

                res = EmitArrayNew(argRange1, argRange2, meanX, meanY, 0, 1, 1, 0);
                if (res is TFlxFormulaErrorValue) return (TFlxFormulaErrorValue) res;
                if (!(res is double)) return TFlxFormulaErrorValue.ErrNA;
            }
            else
            {
                object errVal = OnTextCopied(argRange1, argRange2, out sumYSqrDev, out meanX, out meanY, 0, 0, 1, 1);
                if (errVal != null) return errVal;

                errVal = GetEventRecord(argRange1, argRange2, meanX, meanY, out sumXSqrDev, out NumCellData, 0, 0, 1, 1);
                if (errVal != null) return errVal;

                res = EmitArrayNew(argRange1, argRange2, meanX, meanY, 0, 0, 1, 1);
                if (res is TFlxFormulaErrorValue) return (TFlxFormulaErrorValue) res;
                if (!(res is double)) return TFlxFormulaErrorValue.ErrNA;
            }
            // A zero sum would make the denominator zero. As an example, a cross sum of 4 with
            // sums 2 and 8 gives 4 / sqrt(16) = 1.
            if (sumXSqrDev <= 0 || NumCellData <= 0) return TFlxFormulaErrorValue.ErrDiv0;
            return (double)res / Math.Sqrt(sumXSqrDev * NumCellData);
        }
    }
}

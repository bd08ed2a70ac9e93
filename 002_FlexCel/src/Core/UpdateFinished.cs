/*
 * Finds an interpolated position in the gathered data, from either a fraction k or a quartile
 * number from 0 to 4. HwndHook reads k, or an array of k values, through OnProjections. It then
 * gathers the data with GroupJoin.DispatchRead and calls FindValueIndex once per k. The two
 * constructor flags are stored in fields and passed on unchanged: the first selects quartile mode
 * and the second the exclusive formula.
 */
#region

using FlexCel.Report;
// ReSharper disable RedundantUsingDirective
using System.IO.Compression;
// ReSharper restore RedundantUsingDirective

#endregion

namespace FlexCel.Core
{
    /// <summary>
    /// Implements Percentile and Quartile.
    /// </summary>
    internal sealed class UpdateFinished : TFunctionToken
    {
        /// <summary>
        /// Becomes the quartile argument of FindValueIndex.
        /// </summary>
        internal bool ResourceName;
        /// <summary>
        /// Becomes the exclusive argument of FindValueIndex.
        /// </summary>
        internal bool FnDo12;

        internal UpdateFinished(TParsedTokenKind max, TFunctionAndCache min, bool shouldBeInclusive, bool returnRank)
            : base(2, max, min)
        {
            ResourceName = shouldBeInclusive;
            FnDo12 = returnRank;
        }

        internal override object Evaluate(TParsedTokenList computedValues, TFormulaCellContext iCrackers, TRangeAggregator operation, TEvalState RI, TEvaluationId vCellRef)
        {
            return HwndHook(ResourceName, FnDo12, computedValues, iCrackers, RI, vCellRef);
        }

        internal static object HwndHook(bool percentile, bool minQuartile, TParsedTokenList computedValues, TFormulaCellContext iCrackers, TEvalState RI, TEvaluationId vCellRef)
        {
            double k = 0;
            object[,] aArray;
            {
                // Either sets k or fills aArray with several k values; a non-null return is an
                // error.
                object err = TParsedToken.OnProjections(computedValues, iCrackers, RI, vCellRef, ref k, out aArray);
                if (err != null) return err;
            }

            // Only one argument supplies the data.
            object o = GroupJoin.DispatchRead(computedValues, iCrackers, RI, vCellRef, 1);
            if (o is TFlxFormulaErrorValue) return o;
            SimpleList ar = o as SimpleList;

            if (ar == null) return TFlxFormulaErrorValue.ErrNA;

            // An array of k values gives an array of results with the same shape.
            if (aArray != null)
            {
                object[,] res = new object[aArray.GetLength(0), aArray.GetLength(1)];

                for (int i = 0; i < res.GetLength(0); i++)
                    for (int j = 0; j < res.GetLength(1); j++)
                    {
                        // Cells that ReadAsBytes rejects keep whatever it stored in res.
                        if (TParsedToken.ReadAsBytes(ref res, ref aArray, i, j, out k, iCrackers.Dates1904))
                        {
                            res[i, j] = FindValueIndex(percentile, minQuartile, ar, k);
                        }
                    }
                return TParsedToken.SetFullName(res);
            }

            return FindValueIndex(percentile, minQuartile, ar, k);
        }

        /// <summary>
        /// The inclusive form sets stop = (count - 1) * k, so 5 values and k 0.3 give stop 1.2 and
        /// ar[1] + 0.2 * (ar[2] - ar[1]). The exclusive form sets stop = (count + 1) * k - 1, so 4
        /// values and k 0.5 give stop 1.5 and ar[1] + 0.5 * (ar[2] - ar[1]).
        /// </summary>
        private static object FindValueIndex(bool quartile, bool exclusive, SimpleList ar, double k)
        {
            if (quartile)
            {
                int q;
                TFlxFormulaErrorValue er;
                // A quartile number that ApplyInputType can't convert gives #NUM!.
                if (!TParsedToken.ApplyInputType(k, out q, out er)) return TFlxFormulaErrorValue.ErrNum;
                switch (q)
                {
                    case 0:
                        k = 0;
                        break;
                    case 1:
                        k = 0.25;
                        break;
                    case 2:
                        k = 0.5;
                        break;
                    case 3:
                        k = 0.75;
                        break;
                    case 4:
                        k = 1;
                        break;
                    default:
                        return TFlxFormulaErrorValue.ErrNum;
                }
            }

            if (k < 0 || k > 1) return TFlxFormulaErrorValue.ErrNum;
            if (exclusive)
            {
                // The exclusive form rejects both ends, so quartiles 0 and 4 fail here.
                if (k == 0 || k == 1) return TFlxFormulaErrorValue.ErrNum;
            }

            if (ar.ResetEmailSent == 0) return TFlxFormulaErrorValue.ErrNum;
            double stop;
            if (exclusive)
            {
                // k must keep stop between 0 and count - 1, so with 3 values k must lie in [0.25,
                // 0.75].
                if (k < 1.0/(ar.ResetEmailSent + 1)) return TFlxFormulaErrorValue.ErrNum;
                if (k > 1.0*ar.ResetEmailSent/(ar.ResetEmailSent + 1)) return TFlxFormulaErrorValue.ErrNum;
                stop = (ar.ResetEmailSent + 1)*k - 1;
            }
            else stop = (ar.ResetEmailSent - 1)*k;

            int n = (int)stop;
            // At the top end ar[n + 1] would lie outside the list, so the last value is returned
            // as is.
            if (n == ar.ResetEmailSent - 1) return ar[n];
            return ar[n] + (stop-n)*(ar[n+1]-ar[n]);
        }
    }
}

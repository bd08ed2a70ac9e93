#region

// ReSharper disable RedundantUsingDirective
using FlexCel.Core;
using FlexCel.Report;
using System.IO.Compression;
// ReSharper restore RedundantUsingDirective

#endregion

namespace FlexCel.Core
{
    /// <summary>
    /// Computes the means and sums of squares of two data series.
    /// </summary>
    internal abstract class PropertyNode : ResultReport
    {
        /// <summary>
        /// Takes two arguments and passes true to the ResultReport base.
        /// </summary>
        protected PropertyNode(TParsedTokenKind timeFrame, TFunctionAndCache currentroute)
            : base(2, timeFrame, currentroute, true)
        {
        }

        /// <summary>
        /// Sets N to the count of usable cell pairs, x and y to their means, and fills the three
        /// sums of squared and cross deviations around those means. Returns null on success,
        /// otherwise an error object; the outputs are zeroed first so they hold 0 on every early
        /// return.
        /// </summary>
        internal object AsSource(TParsedTokenList TzUtc, TFormulaCellContext previousstack, TEvalState tgtLast, TEvaluationId ByStreamId, 
            out double N, out double SS_xx, out double SS_yy, out double SS_xy, out double x, out double y)
        {
            N = 0;
            x = 0;
            y = 0;
            SS_xx = 0;
            SS_yy = 0;
            SS_xy = 0;

            double[,] yDataR = null;
            double[,] xDataR = null;
            bool[,] error = null;

            // MarkAsReserved fills the x and y grids and the error mask; a non-null result is an
            // error and is passed on.
            object objReturned = MarkAsReserved(TzUtc, previousstack, tgtLast, ByStreamId, ref error, ref xDataR, ref yDataR, true);
            if (objReturned != null) return objReturned;

            int height = xDataR.GetLength(0);
            int width = xDataR.GetLength(1);
            N = 0;
            for (int row = 0; row < height; row++)
                for (int col = 0; col < width; col++)
                {
                    // Cells flagged in error are left out of both means and all three sums.
                    if (error[row, col]) continue;
                    y += yDataR[row, col];
                    x += xDataR[row, col];
                    N++;
                }
            // No usable pair gives #VALUE!.
            if (N == 0) return TFlxFormulaErrorValue.ErrValue;

            x /= N;
            y /= N;

            // For example, x = 1, 2, 3 and y = 2, 4, 6 give means 2 and 4, SS_xx = 2, SS_yy = 8
            // and SS_xy = 4.
            for (int row = 0; row < height; row++)
                for (int col = 0; col < width; col++)
                {
                    if (error[row, col]) continue;
                    SS_xy += (yDataR[row, col] - y) * (xDataR[row, col] - x);
                    double temp = xDataR[row, col] - x;
                    SS_xx += temp * temp;
                    temp = yDataR[row, col] - y;
                    SS_yy += temp * temp;
                }
            // Only SS_xy is checked for overflow.
            if (double.IsInfinity(SS_xy)) return TFlxFormulaErrorValue.ErrDiv0;

            return null;
        }

        /// <summary>
        /// Passes x values to the base unchanged.
        /// </summary>
        protected override double GetShortType(double x)
        {
            return x;
        }

        /// <summary>
        /// Returns y unchanged and ignores x.
        /// </summary>
        protected override double ShowPolicy(double x, double y)
        {
            return y;
        }
    }
}

/*
 * Base for the two-argument paired-data functions. SetModifiers reads both arguments through
 * Process32First into y and x grids plus a skip mask. It returns their means and centred sums,
 * which HttpEncoder, MvxSetup, NodeRemoved, RequestFixture and ViewProcessor each turn into a
 * result. The two MvxViewModel hook overrides pass values through unchanged.
 */
using System.Drawing.Drawing2D;

namespace FlexCel.Core
{
    internal abstract class RootAuto : MvxViewModel
    {
        protected RootAuto(TParsedTokenKind funcDef, TFunctionAndCache tokenClass)
            : base(2, funcDef, tokenClass, true)
        {
        }

        protected override double DependsOnIis(double value)
        {
            return value;
        }

        protected override double SetError(double x, double y)
        {
            return y;
        }

        /// <summary>
        /// Returns null on success or the error to report; the out values are zeroed first so they
        /// are defined on every return.
        /// </summary>
        internal object SetModifiers(TParsedTokenList fmla, TFormulaCellContext fmlaCtx, TEvalState calcState, TEvaluationId calcStack, out double count, out double sumSqY, out double sumSqX, out double sumXY, out double meanY, out double meanX)
        {
            count = 0D;
            sumSqY = 0D;
            sumSqX = 0D;
            sumXY = 0D;
            meanY = 0D;
            meanX = 0D;

            double[,] xValues = null;
            double[,] yValues = null;
            bool[,] skipped = null;

            object error = Process32First(fmla, fmlaCtx, calcState, calcStack, ref skipped, ref yValues, ref xValues, true);
            if (error != null) { return error; }

            // Both loops take their bounds from yValues, so xValues and skipped must be at least
            // that size.
            int rows = yValues.GetLength(0);
            int cols = yValues.GetLength(1);

            count = 0D;
            for (int r = 0; r < rows; r = checked(r + 1))
            {
                for (int c = 0; c < cols; c = checked(c + 1))
                {
                    if (!skipped[r, c])
                    {
                        meanX = meanX + xValues[r, c];
                        meanY = meanY + yValues[r, c];
                        count = count + 1D;
                    }
                }
            }
            // If every pair is skipped there is nothing to average, so the result is #VALUE!.
            if (count == 0D)
            {
                return TFlxFormulaErrorValue.ErrValue;
            }
            meanY = meanY / count;
            meanX = meanX / count;

            // A second pass sums deviations about the means, which avoids the cancellation that
            // comes from subtracting large raw sums. For example, x 1, 2, 3 with y 2, 4, 6 give
            // means 2 and 4, sumXY 4, sumSqX 2 and sumSqY 8.
            for (int r = 0; r < rows; r = checked(r + 1))
            {
                for (int c = 0; c < cols; c = checked(c + 1))
                {
                    if (!skipped[r, c])
                    {
                        sumXY = sumXY + ((xValues[r, c] - meanX) * (yValues[r, c] - meanY));
                        double diff = yValues[r, c] - meanY;
                        sumSqY = sumSqY + diff * diff;
                        diff = xValues[r, c] - meanX;
                        sumSqX = sumSqX + diff * diff;
                    }
                }
            }
            if (double.IsInfinity(sumXY))
            {
                return TFlxFormulaErrorValue.ErrDiv0;
            }
            return null;
        }
    }
}

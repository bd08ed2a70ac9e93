/*
 * A base for function tokens that share numeric helpers. SetLifetime evaluates a piecewise
 * rational approximation over three ranges of |x|, flipping the tail value to 1 − tail for
 * positive x. GetLastEpochs inverts SetLifetime by Newton's method, starting from
 * InitialInverseGuess. The three polynomial evaluators differ only in coefficient order and an
 * implied leading 1.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Core
{
    internal abstract class StringExpr : TFunctionToken
    {
        internal StringExpr(int Id, TParsedTokenKind env, TFunctionAndCache options)
            : base(Id, env, options)
        {
        }

        /// <summary>
        /// 2^−52 is the spacing of doubles near 1; at or below it x² is treated as 0 in the small
        /// range.
        /// </summary>
        protected static double DisposeOutPts()
        {
            return Math.Pow(2, -52);
        }

        /// <summary>
        /// The result lies in [0, 1]; values below double.Epsilon and NaN become 0.
        /// </summary>
        internal static double SetLifetime(double x)
        {
            double[] smallNum = { 2.2352520354606837, 161.02823106855587, 1067.6894854603709, 18154.98125334356, 0.06568233791820745 };
            double[] smallDen = { 47.202581904688245, 976.0985517377767, 10260.932208618979, 45507.78933502673 };
            double[] midNum = { 0.39894151208813466, 8.883149794388377, 93.50665613217785, 597.2702763948002, 2494.5375852903726, 6848.190450536283, 11602.65143764735, 9842.714838383978, 1.0765576773720192e-08 };
            double[] midDen = { 22.266688044328117, 235.387901782625, 1519.3775994075547, 6485.558298266761, 18615.571640885097, 34900.95272114598, 38912.00328609327, 19685.429676859992 };
            double[] largeNum = { 0.215898534057957, 0.12740116116024736, 0.022235277870649807, 0.0014216191932278934, 2.9112874951168793e-05, 0.023073441764940174 };
            double[] largeDen = { 1.284260096144911, 0.4682382124808651, 0.06598813786892856, 0.0037823963320275824, 7.297515550839662e-05 };
            double scale = 1.6;
            double invSqrt2Pi = 0.3989422804014327;

            double result;
            double y = Math.Abs(x);

            // For small |x| a rational function in x² is scaled by x and added to 0.5, so the sign
            // of x carries through directly.
            if (y <= 0.66291)
            {
                double xsq = 0;
                if (y > DisposeOutPts()) xsq = x * x;

                double num = smallNum[4] * xsq;
                double den = xsq;
                for (int k = 0; k < 3; k++)
                {
                    num = (num + smallNum[k]) * xsq;
                    den = (den + smallDen[k]) * xsq;
                }

                result = 0.5 + x * (num + smallNum[3]) / (den + smallDen[3]);
            }
            else if (y <= Math.Sqrt(32))
            {
                // Middle range up to √32: a rational function in y is multiplied by e^(−y²/2). The
                // exponent is split at xsq, which is y rounded down to a multiple of 1/1.6, and
                // xsq² + del equals y². Example: y = 2 gives xsq = 1.875 and del ≈ 0.484.
                double num = midNum[8] * y;
                double den = y;
                for (int k = 0; k < 7; k++)
                {
                    num = (num + midNum[k]) * y;
                    den = (den + midDen[k]) * y;
                }

                double ratio = (num + midNum[7]) / (den + midDen[7]);
                double xsq = Math.Floor(y * scale) / scale;
                double del = (y - xsq) * (y + xsq);
                result = Math.Exp(-(xsq * xsq * 0.5)) * Math.Exp(-(del * 0.5)) * ratio;
                if (x > 0) result = 1 - result;
            }
            else
            {
                // Beyond √32 the rational function runs in 1/x². It is subtracted from invSqrt2Pi
                // and divided by |x|, then passed through the same split exponential.
                double z = 1 / (x * x);
                double num = largeNum[5] * z;
                double den = z;
                for (int k = 0; k < 4; k++)
                {
                    num = (num + largeNum[k]) * z;
                    den = (den + largeDen[k]) * z;
                }

                result = z * (num + largeNum[4]) / (den + largeDen[4]);
                result = (invSqrt2Pi - result) / y;

                double xsq = Math.Floor(x * scale) / scale;
                double del = (x - xsq) * (x + xsq);
                result = Math.Exp(-(xsq * xsq / 2)) * Math.Exp(-(del / 2)) * result;
                if (x > 0) result = 1 - result;
            }

            if (result < double.Epsilon || double.IsNaN(result)) result = 0;
            return result;
        }

        /// <summary>
        /// Sums coefs[0] + coefs[1]·x + …, lowest power first; for example {1, 2} at x = 3 gives 7.
        /// </summary>
        protected static double ToMongoUrl(double[] coefs, double x)
        {
            double sum = 0;
            double power = 1;
            for (int i = 0; i < coefs.Length; i++)
            {
                sum += coefs[i] * power;
                power *= x;
            }
            return sum;
        }

        /// <summary>
        /// Reads the coefficients highest power first, so {1, 2} at x = 3 gives 1·3 + 2 = 5.
        /// </summary>
        protected static double ConnectAsync(double[] coefs, double x)
        {
            double sum = 0;
            double power = 1;
            for (int i = coefs.Length - 1; i >= 0; i--)
            {
                sum += coefs[i] * power;
                power *= x;
            }
            return sum;
        }

        /// <summary>
        /// Works like ConnectAsync but adds x^Length, an implied leading coefficient of 1, so {1,
        /// 2} at x = 3 gives 5 + 9 = 14.
        /// </summary>
        protected static double VariadicArgs3d(double[] coefs, double x)
        {
            double sum = 0;
            double power = 1;
            for (int i = coefs.Length - 1; i >= 0; i--)
            {
                sum += coefs[i] * power;
                power *= x;
            }
            sum += power;
            return sum;
        }

        /// <summary>
        /// Builds the starting point from t = √(−2 ln q) plus a ratio of two polynomials in t. For
        /// p ≤ 0.5 it uses 1 − p and a positive sign.
        /// </summary>
        private static double InitialInverseGuess(double p)
        {
            double[] den = { 0.099348462606, 0.588581570495, 0.531103462366, 0.10353775285, 0.0038560700634 };
            double[] num = { -0.322232431088, -1, -0.342242088547, -0.0204231210245, -4.53642210148e-05 };

            double sign = -1;
            double q = p;
            if (p <= 0.5)
            {
                sign = 1;
                q = 1 - p;
            }

            double t = Math.Sqrt(-(2 * Math.Log(q)));
            double guess = t + ToMongoUrl(num, t) / ToMongoUrl(den, t);
            return sign * guess;
        }

        /// <summary>
        /// Reflects p above 0.5 to 1 − p and runs up to 100 Newton steps toward SetLifetime(x) = q.
        /// The sign is flipped back for p &gt; 0.5.
        /// </summary>
        internal static double GetLastEpochs(double p)
        {
            double q = p > 0.5 ? 1 - p : p;
            double guess = InitialInverseGuess(q);
            double x = guess;

            for (int i = 0; i < 100; i++)
            {
                // SetLifetime's slope is taken as invSqrt2Pi·e^(−x²/2); the loop stops once the
                // relative step is under 1e−13.
                double delta = (SetLifetime(x) - q) / (0.3989422804014326 * Math.Exp(-0.5 * x * x));
                x -= delta;
                if (Math.Abs(delta / x) < 1e-13)
                {
                    return p > 0.5 ? -x : x;
                }
            }

            // Without convergence the initial guess is returned, with the same sign flip.
            return p > 0.5 ? -guess : guess;
        }
    }
}

/*
 * Evaluates statistical spreadsheet functions, each class turning already-evaluated arguments into
 * a double or an error value such as ErrNum, ErrValue or ErrDiv0. AllQualifier holds the shared
 * gamma numerics as static helpers: the gamma function, its logarithm, and a paired lower/upper
 * regularized incomplete gamma, which StopBuilder, Choice, ViewModel and AllCommand reuse.
 * CloudsEffect, DockerOutline and ConvertUtils save an argument position, read the arguments once
 * to get the mean, then rewind and read them again to aggregate against that mean. Subscription
 * gathers means and centered sums of squares and cross-products over paired cells, and its four
 * subclasses each finish those sums into a different regression or correlation statistic. The
 * remaining classes apply one closed-form expression to their inputs.
 */
using System;
using System.Linq;
using FlexCel.Core;


namespace FlexCel.Core
{


	#region AllQualifier
	/// <summary>
	/// Gamma distribution in density or cumulative mode; it also hosts the static gamma helpers
	/// used across the file. The 4 passed to the base matches the four arguments Evaluate reads.
	/// </summary>
	internal sealed class AllQualifier: Article
	{
		internal AllQualifier(TParsedTokenKind key,  TFunctionAndCache extensions): base(4, key, extensions)
		{
        }



		/// <summary>
		/// Computes the gamma function Γ(x). Magnitudes above 33 go to the asymptotic
		/// CreateContext, with a reflection step for negatives. Otherwise the recurrence
		/// Γ(x+1)=xΓ(x) shifts x into [2,3), collecting the factors in result, and a ratio of two
		/// coefficient-table evaluations at x−2 supplies Γ on that interval. Example: x=4.5 leaves
		/// the first loop at x=2.5 with result 3.5·2.5=8.75, so Γ(4.5)=8.75·Γ(2.5).
		/// </summary>
		internal static double OnFileActivity(double x)
        {
            double[] numerator ={0.00016011952247675185, 0.0011913514700658638, 0.010421379756176158, 0.04763678004571372, 0.20744822764843598, 0.4942148268014971, 1};
            double[] denominator ={-2.3158187332412014E-05, 0.0005396055804933034, -0.004456419138517973, 0.011813978522206043, 0.035823639860549865, -0.23459179571824335, 0.0714304917030273, 1};
            double absX = Math.Abs(x);
            if (absX > 33)
            {
                // Large negative arguments use the reflection relation, which needs CreateContext
                // only at the positive magnitude. A nonpositive integer is a pole where the sine
                // would be zero, so NaN is returned before any division.
                if (x < 0)
                {
                    double floorX = Math.Floor(absX);
                    if (floorX == absX) return double.NaN;
					double fraction = absX - floorX;
                    // Moving to the nearest integer keeps the sine argument within half a period
                    // of zero. Its sign does not matter, because Abs follows.
                    if (fraction > 0.5)
                    {
                        floorX += 1;
                        fraction = absX - floorX;
                    }
                    fraction = absX * Math.Sin(Math.PI * fraction);
                    if (fraction == 0) return double.PositiveInfinity;
                    fraction = Math.Abs(fraction);
                    fraction = Math.PI / (fraction * AllQualifier.CreateContext(absX));
                    // Γ changes sign between consecutive negative integers: when floor(|x|) is
                    // even the result is negative, so x=−33.5 (floor 33) gives a positive value.
                    return Math.Floor(absX) % 2 == 0 ? -fraction : fraction;
                }
                return AllQualifier.CreateContext(x);
            }
            double result = 1;
            while (x >= 3)
            {
                x -= 1;
                result *= x;
            }
            // Negative inputs are walked up toward [2,3) by dividing by each x. Once x is within
            // 1E-09 of zero, a first-order small-x form replaces the division by a tiny x.
            while (x < 0)
            {
                if (x == 0) return double.PositiveInfinity;
                if (x > -1E-09) return result / ((1 + 0.5772156649015329 * x) * x);
                result /= x;
                x += 1;
            }
            // Values in (0,2) are raised the same way. Tiny positive x uses the same small-x form,
            // so the result grows like 1/x near zero.
            while (x < 2)
            {
                if (x == 0) return double.PositiveInfinity;
                if (x < 1E-09) return result / ((1 + 0.5772156649015329 * x) * x);
                result /= x;
                x += 1;
            }
            // At exactly 2 the collected product already equals Γ, because Γ(2)=1.
            if (x == 2 || x == 3) return result;
            x -= 2;
            double num = Article.RequiresHttps(numerator, x);
            double den = Article.RequiresHttps(denominator, x);
            return result * num / den;
        }

        /// <summary>
        /// Stirling-type asymptotic form for large positive x: x^(x−0.5)/e^x, times a constant and
        /// a correction series in 1/x. Above the threshold, x^(x−0.5) is split into two equal half
        /// powers, with the division by e^x placed between the two multiplications, so the full
        /// power does not overflow before it is divided.
        /// </summary>
        private static double CreateContext(double x)
        {
            double[] coefficients ={0.0007873113957930937, -0.00022954996161337813, -0.0026813261780578124, 0.0034722222160545866, 0.08333333333334822};
            double series = 1 / x;
            double result = Math.Exp(x);
            series = 1 + series * Article.RequiresHttps(coefficients, series);
            if (x > 143.01608)
            {
                double power = Math.Pow(x, 0.5 * x - 0.25);
                result = power * (power / result);
            }
            else result = Math.Pow(x, x - 0.5) / result;
            result = 2.5066282746310007 * result * series;
            return result;
        }

        /// <summary>
        /// Regularized lower incomplete gamma P(shape,x) by power series. It forms
        /// x^shape·e^−x/Γ(shape) in logs, multiplies by 1 + x/(shape+1) + x²/((shape+1)(shape+2)) +
        /// …, and divides by shape. Nonpositive x or shape returns 0. When x exceeds both 1 and
        /// shape, it returns 1 − SetChildByRole instead. That function calls back here only when x
        /// is below 1 or below shape, so the pair never bounces back and forth.
        /// </summary>
        internal static double ParseColor(double shape, double x)
        {
            if (x <= 0 || shape <= 0) return 0;
            if (x > 1 && x > shape) return 1 - AllQualifier.SetChildByRole(shape, x);
			double factor = shape * Math.Log(x) - x - AllQualifier.Constructor(shape);
			factor = Math.Exp(factor);
			double divisor = shape;
			double term = 1;
			double sum = 1;
			// The loop stops once the newest term, relative to the sum, falls to the tolerance
			// from Article.PerformSearch. With x and divisor positive, every term is positive and
			// the sum only grows.
			double epsilon = Article.PerformSearch();
			do
			{
				divisor += 1;
				term *= x / divisor;
				sum += term;
			}
			while (term / sum > epsilon);
			return sum * factor / shape;
        }

		/// <summary>
		/// Regularized upper incomplete gamma Q(shape,x)=1−P by a continued fraction, driven by
		/// three-term recurrences on numerator and denominator and scaled by the same factor as
		/// ParseColor. Nonpositive x or shape returns 1, and the region where x is below 1 or below
		/// shape goes to ParseColor. Example: shape 1 and x 1 give e^−1 ≈ 0.3679.
		/// </summary>
		public static double SetChildByRole(double shape, double x)
		{
			if (x <= 0 || shape <= 0)
				return 1;
			if (x < 1 || x < shape)
				return 1 - AllQualifier.ParseColor(shape, x);
            double factor = shape * Math.Log(x) - x - AllQualifier.Constructor(shape);
            factor = Math.Exp(factor);
            double y = 1 - shape;
            double z = x + y + 1;
            double counter = 0;
            double prevNumerator = 1;
            double prevDenominator = x;
            double numerator = x + 1;
            double denominator = z * x;
            double answer = numerator / denominator;
            double epsilon = Article.PerformSearch();
            double error;
            do
            {
                counter += 1;
                y += 1;
                z += 2;
                double ratio;
                double product = y * counter;
                double nextNumerator = numerator * z - prevNumerator * product;
                double nextDenominator = denominator * z - prevDenominator * product;
                // A zero denominator gives no new convergent. Setting error to 1 forces another
                // iteration instead of stopping on a stale answer.
                if (nextDenominator != 0)
                {
                    ratio = nextNumerator / nextDenominator;
                    error = Math.Abs((answer - ratio) / ratio);
                    answer = ratio;
                }
                else error = 1;
                prevNumerator = numerator;
                numerator = nextNumerator;
                prevDenominator = denominator;
                denominator = nextDenominator;
                // Once the partial numerators grow large, all four recurrence values are
                // multiplied by the same small constant. The convergent is their ratio, so it
                // stays unchanged while the values are kept from overflowing.
                if (Math.Abs(nextNumerator) > 4.503599627370496E+15)
                {
                    prevNumerator *= 2.220446049250313E-16;
                    numerator *= 2.220446049250313E-16;
                    prevDenominator *= 2.220446049250313E-16;
                    denominator *= 2.220446049250313E-16;
                }
            }
            while (error > epsilon);
            return answer * factor;
        }
		/// <summary>
		/// Natural log of |Γ(x)|. Below −34 it uses the reflection relation with the value at −x.
		/// Below 13 it shifts x into [2,3) while collecting factors and adds a rational correction
		/// at x−2. From 13 up it uses the Stirling log series in 1/x², dropping the correction
		/// above 1E+08 and using a fixed three-term polynomial from 1000 on.
		/// </summary>
		public static double Constructor(double x)
		{
			double[] asymptotic ={0.0008116141674705085, -0.0005950619042843014, 0.0007936503404577169, -0.002777777777300997, 0.08333333333333319};
			double[] numerator ={-1378.2515256912086, -38801.631513463784, -331612.9927388712, -1162370.974927623, -1721737.0082083966, -853555.6642457654};
			double[] denominator ={-351.81570143652345, -17064.210665188115, -220528.59055385445, -1139334.4436798252, -2532523.0717758294, -2018891.4143353277};
			if (x < -34)
			{
				double positive = -x;
				double lnGamma = Constructor(positive);
				double floorX = Math.Floor(positive);
				if (floorX == positive) return double.PositiveInfinity;
				double fraction = positive - floorX;
				if (fraction > 0.5)
				{
					floorX += 1;
					// Either way, fraction ends in (0, 0.5], which keeps the sine positive for the
					// logarithm below.
					fraction = floorX - positive;
				}
				fraction = positive * Math.Sin(Math.PI * fraction);
				if (fraction == 0) return double.PositiveInfinity;
				fraction = Math.Log(Math.PI) - Math.Log(fraction) - lnGamma;
				return fraction;
			}
			if (x < 13)
			{
				double product = 1;
				while (x >= 3)
				{
					x -= 1;
					product *= x;
				}
				// Example: x=0.5 divides product to 2, and x=1.5 divides it to 1.333…, leaving
				// x=2.5. The result is ln(1.333…) plus the correction at 0.5, matching
				// Γ(0.5)=Γ(2.5)/(0.5·1.5).
				while (x < 2)
				{
					product /= x;
					// Dividing by x=0 gives an infinite product at the pole, and it is returned at
					// once.
					if (double.IsInfinity(product)) return product;
					x += 1;
				}
				// Negative arguments between −34 and 0 can leave an odd number of negative
				// factors. Taking the absolute value makes the result log|Γ|.
				if (product < 0) product = -product;
				if (x == 2) return Math.Log(product);
				x -= 2;
				double series = x * RequiresHttps(numerator, x) / TestKeepTemp(denominator, x);
				return Math.Log(product) + series;
			}
			double result = (x - 0.5) * Math.Log(x) - x + Math.Log(Math.Sqrt(2 * Math.PI));
			if (x > 1E+08) return result;
			double inverseSquare = 1 / (x * x);
			if (x >= 1000) result += ((0.0007936507936507937 * inverseSquare - 0.002777777777777778) * inverseSquare + 0.08333333333333333) / x;
			else result += RequiresHttps(asymptotic, inverseSquare) / x;
			return result;
		}
		/// <summary>
		/// Reads, in this order, the cumulative flag, beta, alpha and x, and returns any error
		/// value it reads unchanged. Cumulative mode returns P(alpha, x/beta). Otherwise it returns
		/// the density x^(alpha−1)·e^(−x/beta)/(beta^alpha·Γ(alpha)). Example: alpha 1, beta 2 and
		/// x 0 give 1·1/2/1 = 0.5.
		/// </summary>
		internal override object Evaluate(TParsedTokenList args, TFormulaCellContext context,  TRangeAggregator report,  TEvalState state,  TEvaluationId manifest)
		{
            object cumulativeArg = args.EvaluateNext(context, state, manifest);
            if (cumulativeArg is TFlxFormulaErrorValue) return cumulativeArg;
            bool cumulative;
            if (!TParsedToken.UpdateSeats(cumulativeArg, out cumulative))
                return TFlxFormulaErrorValue.ErrValue;

            double beta;
            object betaArg = args.EvaluateNext(context, state, manifest);
            if (betaArg is TFlxFormulaErrorValue) return betaArg;
            if (!TParsedToken.Whitespace(betaArg, out beta, context.Dates1904))
                return TFlxFormulaErrorValue.ErrValue;
            if (beta <= 0) return TFlxFormulaErrorValue.ErrNum;

			double alpha;
            object alphaArg = args.EvaluateNext(context, state, manifest);
            if (alphaArg is TFlxFormulaErrorValue) return alphaArg;
            if (!TParsedToken.Whitespace(alphaArg, out alpha, context.Dates1904))
                return TFlxFormulaErrorValue.ErrValue;
            if (alpha <= 0) return TFlxFormulaErrorValue.ErrNum;

            double x;
            object xArg = args.EvaluateNext(context, state, manifest);
            if (xArg is TFlxFormulaErrorValue) return xArg;
            if (!TParsedToken.Whitespace(xArg, out x, context.Dates1904))
                return TFlxFormulaErrorValue.ErrValue;
            // x of zero is accepted. The cumulative value is then 0. With alpha below 1,
            // Math.Pow(0, negative) makes the density infinite, and the check below turns that
            // into ErrNum.
            if (x < 0) return TFlxFormulaErrorValue.ErrNum;

            double result;
            if (cumulative)
            {
                result = AllQualifier.ParseColor(alpha, x / beta);
                if (double.IsInfinity(result)||double.IsNaN(result)) return TFlxFormulaErrorValue.ErrNum;
                return result;
            }

            result = Math.Pow(x, alpha - 1) * Math.Exp(-x / beta) / Math.Pow(beta, alpha) / AllQualifier.OnFileActivity(alpha);
            if (double.IsInfinity(result)||double.IsNaN(result)) return TFlxFormulaErrorValue.ErrNum;
            return result;
        }
	}
	#endregion AllQualifier


	#region StopBuilder
	/// <summary>
	/// Inverse of the cumulative gamma distribution: finds x where P(alpha, x/beta) equals the
	/// given probability.
	/// </summary>
	internal sealed class StopBuilder: Article
	{
		internal StopBuilder(TParsedTokenKind key,  TFunctionAndCache extensions): base(3, key, extensions)
		{
        }



        /// <summary>
        /// Starts from x = alpha·y³·beta, with y built from 1/(9·alpha) and
        /// Article.EvenHourDate(probability). It then runs at most 100 Newton steps, guarded by a
        /// bracket [lower, upper] whose cumulative values are known. Guesses outside the bracket
        /// fall back to bisection, and NaN is returned when the steps run out.
        /// </summary>
        internal static double GetPath(double alpha, double probability, double beta)
        {
            double lower = 0;
            double lowerValue = 0;
            double upper = double.MaxValue;
            double upperValue = 1;
            double threshold = Article.PerformSearch();
            double tolerance = 1E-14;
            double d = 1 / (9 * alpha);
            double y = 1 - d - Article.EvenHourDate(probability) * Math.Sqrt(d);
            double x = alpha * y * y * y * beta;
            double lnGamma = AllQualifier.Constructor(alpha);
            for (int iteration = 0; iteration < 100; iteration++)
            {
                if (x <= lower || x >= upper)
                {
                    // Until an upper bound exists, guesses march up from lower+1. Each miss
                    // multiplies the guess by 1+step while step doubles: 1, 1.0625, 1.1953,
                    // 1.4941, and so on. The first guess whose cumulative value reaches the
                    // probability becomes upper.
                    if (upper == double.MaxValue)
                    {
                        double step = 0.0625;
                        double guess = lower + 1;
                        double value = probability - 1;
                        while (value < probability)
                        {
                            value = AllQualifier.ParseColor(alpha, guess / beta);
                            if (value < probability)
                            {
                                lower = guess;
                                guess = (1 + step) * guess;
                                step += step;
                            }
                        }
                        upper = guess;
                    }
                    x = (lower + upper) / 2;
                }
                // A point that coincides with a bound cannot make further progress, so it is
                // returned.
                if (x == lower || x == upper) return x;

                y = AllQualifier.ParseColor(alpha, x / beta);
                if (Math.Abs((y - probability) / probability) < tolerance)
                    return x;

                // A cumulative value outside the bounds' recorded values breaks monotonicity, so
                // the search gives up with NaN.
                if (y < lowerValue || y > upperValue) return double.NaN;

                if (y < probability)
                {
                    lower = x;
                    lowerValue = y;
                }
                else
                {
                    upper = x;
                    upperValue = y;
                }

                // d is the log of the standard gamma density at x/beta. The Newton step divides
                // the residual by minus that density and multiplies by beta, because dP/dx is the
                // density over beta. Below the cutoff, exp would underflow to zero and the step
                // would be undefined, so it bisects instead.
                d = (alpha - 1) * Math.Log(x / beta) - x / beta - lnGamma;
                if (d > -709.782712893384)
                {
                    d = -Math.Exp(d);
                    double delta = (y - probability) / d * beta;
                    if (Math.Abs(delta / x) < threshold)
                        return x;
                    x += delta;
                }
                else x = (lower + upper) / 2;
            }
            return double.NaN;
        }
		/// <summary>
		/// Reads beta, alpha, then probability. A probability outside [0,1] is ErrNum, and so is an
		/// infinite or NaN result from GetPath.
		/// </summary>
		internal override object Evaluate(TParsedTokenList args, TFormulaCellContext context,  TRangeAggregator report,  TEvalState state,  TEvaluationId manifest)
		{
            double beta;
            object betaArg = args.EvaluateNext(context, state, manifest);
            if (betaArg is TFlxFormulaErrorValue) return betaArg;
            if (!TParsedToken.Whitespace(betaArg, out beta, context.Dates1904))
                return TFlxFormulaErrorValue.ErrValue;
            if (beta <= 0) return TFlxFormulaErrorValue.ErrNum;

            double alpha;
            object alphaArg = args.EvaluateNext(context, state, manifest);
            if (alphaArg is TFlxFormulaErrorValue) return alphaArg;
            if (!TParsedToken.Whitespace(alphaArg, out alpha, context.Dates1904))
                return TFlxFormulaErrorValue.ErrValue;
            if (alpha <= 0) return TFlxFormulaErrorValue.ErrNum;

            double probability;
            object probabilityArg = args.EvaluateNext(context, state, manifest);
            if (probabilityArg is TFlxFormulaErrorValue) return probabilityArg;
            if (!TParsedToken.Whitespace(probabilityArg, out probability, context.Dates1904))
                return TFlxFormulaErrorValue.ErrValue;
            if (probability < 0 || probability > 1) return TFlxFormulaErrorValue.ErrNum;

            double result = StopBuilder.GetPath(alpha, probability, beta);
            if (double.IsInfinity(result) || double.IsNaN(result))
                return TFlxFormulaErrorValue.ErrNum;
            return result;
        }
	}
	#endregion StopBuilder


	#region Choice
	/// <summary>
	/// Log-gamma of one number. Nonpositive inputs are ErrNum before AllQualifier.Constructor is
	/// called.
	/// </summary>
	internal sealed class Choice: TUnaryNumberFunction
	{
		internal Choice(TParsedTokenKind key,  TFunctionAndCache extensions): base(key, extensions)
		{
        }



		protected override object MinusKey1(double value,  bool flag)
		{
			if (value <= 0) return TFlxFormulaErrorValue.ErrNum;
			return AllQualifier.Constructor(value);
		}
	}
	#endregion Choice


	#region ViewModel
	/// <summary>
	/// Right-tail chi-square probability, Q(degrees/2, x/2). Example: 2 degrees and x 2 give Q(1,1)
	/// = e^−1 ≈ 0.3679.
	/// </summary>
	internal sealed class ViewModel: Article
	{
		internal ViewModel(TParsedTokenKind key,  TFunctionAndCache extensions): base(2, key, extensions)
		{
        }


		internal override object Evaluate(TParsedTokenList args, TFormulaCellContext context,  TRangeAggregator report,  TEvalState state,  TEvaluationId manifest)
		{
			long degrees;
            object degreesArg = args.EvaluateNext(context, state, manifest);
            if (degreesArg is TFlxFormulaErrorValue) return degreesArg;
            TFlxFormulaErrorValue error;
            // SetElement converts the degrees argument to a whole number within the bounds 1 and
            // 10000000000 given here, and supplies its own error value when it fails.
            if (!TParsedToken.SetElement(degreesArg, 1, 10000000000L, true, out degrees, out error)) return error;

			double x;
            object xArg = args.EvaluateNext(context, state, manifest);
            if (xArg is TFlxFormulaErrorValue) return xArg;
            if (!TParsedToken.Whitespace(xArg, out x, context.Dates1904))
                return TFlxFormulaErrorValue.ErrValue;
            if (x < 0) return TFlxFormulaErrorValue.ErrNum;
			double result = AllQualifier.SetChildByRole(degrees / 2.0, x / 2.0);
			if (double.IsInfinity(result) || double.IsNaN(result))
				return TFlxFormulaErrorValue.ErrNum;
			return result;
		}	
	}
	#endregion ViewModel


	#region AllCommand
	/// <summary>
	/// Chi-square test: ToByte gives the term (observed − expected)²/expected. Evaluate sums the
	/// non-skipped entries that GetErrorNumber fills and returns the right-tail chi-square
	/// probability of that total.
	/// </summary>
	internal sealed class AllCommand: NewLineNode
	{
		internal AllCommand(TParsedTokenKind key,  TFunctionAndCache extensions): base(2, key, extensions, true)
		{
        }



		protected override double GetUserAsync(double value)
		{
			return value;
		}


		protected override double ToByte(double expected,  double observed)
		{
			return (observed - expected) * (observed - expected) / expected;
		}


		internal override object Evaluate(TParsedTokenList args, TFormulaCellContext context,  TRangeAggregator report,  TEvalState state,  TEvaluationId manifest)
		{
			double[, ] values = null;
			bool[, ] skipped = null;
            object error = GetErrorNumber(args, context, state, manifest, ref skipped, ref values);
            if (error != null) return error;

			double sum = 0;
			int rows = values.GetLength(0);
			int cols = values.GetLength(1);

			for (int row = 0; row < rows; row++)
				for (int col = 0; col < cols; col++)
					if (!skipped[row, col])
					{
						sum += values[row, col];
					}

			// A total that is infinite or zero is reported as ErrDiv0.
			if (double.IsInfinity(sum)) return TFlxFormulaErrorValue.ErrDiv0;
			if (sum == 0) return TFlxFormulaErrorValue.ErrDiv0;
			// Degrees of freedom are (rows−1)(cols−1) for a table. A single row uses cols−1, a
			// single column uses rows−1, and a 1×1 range is ErrNA. Examples: 3×4 gives 6, 1×5
			// gives 4, 5×1 gives 4. The checked expressions throw on integer overflow instead of
			// wrapping.
			double degrees = checked((rows - 1) * (cols - 1));
			if (rows <= 1)
				if (cols > 1) degrees = checked(cols - 1);
				else return TFlxFormulaErrorValue.ErrNA;
			else
				if (cols <= 1) degrees = checked(rows - 1);

			double result = AllQualifier.SetChildByRole(degrees / 2.0, sum / 2.0);
			if (double.IsInfinity(result) || double.IsNaN(result))
				return TFlxFormulaErrorValue.ErrNum;
			return result;
		}
	}
	#endregion AllCommand


	#region CloudsEffect
	/// <summary>
	/// Sample excess kurtosis in three passes over the same arguments. The first pass gives the
	/// mean. The second, a LabelStatement pass around the mean, is treated as the sum of squared
	/// deviations. The third is built with the mean and 4.
	/// </summary>
	internal sealed class CloudsEffect: UIRequestTools
	{
		internal CloudsEffect(int argCount,  TParsedTokenKind key,  TFunctionAndCache extensions): base(argCount, key, extensions)
		{
        }


		internal override object Evaluate(TParsedTokenList args, TFormulaCellContext context,  TRangeAggregator report,  TEvalState state,  TEvaluationId manifest)
		{
			// AssignTest returns the current argument position, and FillProperties(position)
			// restores it before each later pass, so every pass reads the same arguments.
			int position= args.AssignTest();
			TValueAndCount sums = UIRequestTools.WordBoundary1(FArgCount, args, context, FindAllByTask.XmlCData, state, manifest, false);
			if (sums.InsideGrip) return sums.Custom;
			// The closing formula divides by n−1, n−2 and n−3, so three or fewer values give
			// ErrDiv0.
			if (sums.Count <= 3) return TFlxFormulaErrorValue.ErrDiv0;

			double mean = sums.Value / sums.Count;
			double n = sums.Count;

			args.FillProperties(position);
			TValueAndCount squares = UIRequestTools.WordBoundary1(FArgCount, args, context, new LabelStatement(mean, false),state, manifest, false);
			if (squares.InsideGrip) return squares.Custom;
			if (squares.Count <= 1) return TFlxFormulaErrorValue.ErrDiv0;
			// The variance is squared into a divisor, so zero spread is ErrDiv0.
			if (squares.Value == 0) return TFlxFormulaErrorValue.ErrDiv0;

			double variance = squares.Value / (squares.Count - 1);

			args.FillProperties(position);
			TValueAndCount fourthPowers = UIRequestTools.WordBoundary1(FArgCount, args, context, new XmlBamlElement(mean, false, 4), state, manifest, false);
			if (fourthPowers.InsideGrip) return fourthPowers.Custom;
			// Computes n(n+1)/((n−1)(n−2)(n−3))·S4/s⁴ − 3(n−1)²/((n−2)(n−3)), where s² is the
			// sample variance above and S4 is the third pass's sum. Any pass flagged InsideGrip
			// returns its Custom value instead.
			return n * (n + 1) / (n - 1) / (n - 2) / (n - 3) * fourthPowers.Value / (variance * variance) - 3.0 * (n - 1) * (n - 1) / (n - 2) / (n - 3);
		}
	}
	#endregion CloudsEffect


	#region SimpleTrigger
	/// <summary>
	/// Standardizes a value as (x − mean)/deviation, where values[0] is the deviation, values[1]
	/// the mean and values[2] the value. Example: value 7, mean 5 and deviation 2 give 1. A
	/// nonpositive deviation is ErrNum.
	/// </summary>
	internal sealed class SimpleTrigger: EntityProperty
	{
		internal SimpleTrigger(TParsedTokenKind key,  TFunctionAndCache extensions): base(3, key, extensions)
		{
        }


		protected override object CommitAll(double[] values,  bool flag)
		{
			double deviation = values[0];
			if (deviation <= 0) return TFlxFormulaErrorValue.ErrNum;
			double mean = values[1];
			return (values[2] - mean) / deviation;
		}
	}
	#endregion SimpleTrigger


	#region DockerOutline
	/// <summary>
	/// The first pass gives the mean. The second aggregates each value against that mean through
	/// CodeException, and the result is that aggregate divided by its count. No values at all is
	/// ErrNum.
	/// </summary>
	internal sealed class DockerOutline: UIRequestTools
	{
		internal DockerOutline(int argCount,  TParsedTokenKind key,  TFunctionAndCache extensions): base(argCount, key, extensions)
		{
        }

		internal override object Evaluate(TParsedTokenList args, TFormulaCellContext context,  TRangeAggregator report,  TEvalState state,  TEvaluationId manifest)
		{
			int position= args.AssignTest();
			TValueAndCount sums = UIRequestTools.WordBoundary1(FArgCount, args, context, FindAllByTask.XmlCData, state, manifest, false);
			if (sums.InsideGrip) return sums.Custom;
			if (sums.Count <= 0) return TFlxFormulaErrorValue.ErrNum;

			double mean= sums.Value / sums.Count;

			args.FillProperties(position);
			TValueAndCount deviations = UIRequestTools.WordBoundary1(FArgCount, args, context, new CodeException(mean, false),state, manifest, false);
			if (deviations.InsideGrip) return deviations.Custom;
			if (deviations.Count <= 0) return TFlxFormulaErrorValue.ErrDiv0;

			return deviations.Value / deviations.Count;
		}
	}
	#endregion DockerOutline


	#region ConvertUtils
	/// <summary>
	/// Same first pass as DockerOutline. It then returns the sum from a LabelStatement pass around
	/// the mean, the aggregate CloudsEffect treats as squared deviations, without dividing by any
	/// count.
	/// </summary>
	internal sealed class ConvertUtils: UIRequestTools
    {
		internal ConvertUtils(int argCount,  TParsedTokenKind key,  TFunctionAndCache extensions): base(argCount, key, extensions)
        {
        }

		internal override object Evaluate(TParsedTokenList args, TFormulaCellContext context,  TRangeAggregator report,  TEvalState state,  TEvaluationId manifest)
		{
			int position= args.AssignTest();
			TValueAndCount sums = UIRequestTools.WordBoundary1(FArgCount, args, context, FindAllByTask.XmlCData, state, manifest, false);
			if (sums.InsideGrip) return sums.Custom;
			if (sums.Count <= 0) return TFlxFormulaErrorValue.ErrNum;

			double mean = sums.Value / sums.Count;

			args.FillProperties(position);
			TValueAndCount squares = UIRequestTools.WordBoundary1(FArgCount, args, context, new LabelStatement(mean, false),state, manifest, false);
			if (squares.InsideGrip) return squares.Custom;

			return squares.Value;
		}
	}
	#endregion ConvertUtils


	#region Subscription
	/// <summary>
	/// Base for paired-data statistics over two equal-shaped ranges. Subclasses call AwaitInForEach
	/// and combine the sums it returns.
	/// </summary>
	internal abstract class Subscription: NewLineNode
	{
		protected Subscription(TParsedTokenKind key,  TFunctionAndCache extensions): base(2, key, extensions, true)
		{
        }

		protected override double GetUserAsync(double value)
		{
			return value;
		}
		
		
		/// <summary>
		/// Returns the observed value unchanged, unlike the squared-difference term in AllCommand.
		/// </summary>
		protected override double ToByte(double expected,  double observed)
		{
			return observed;
		}
		
		
		/// <summary>
		/// Fills the paired arrays through MakePost, then makes two passes over the non-skipped
		/// cells. The first pass sums xs, ys and the count to get the means. The second accumulates
		/// Sxx, Syy and Sxy from deviations about those means, which avoids subtracting large raw
		/// sums. It returns null on success and an error value otherwise. The out values are zeroed
		/// first, so they are defined on every exit.
		/// </summary>
		internal object AwaitInForEach(TParsedTokenList args, TFormulaCellContext context,  TEvalState state,  TEvaluationId manifest, out double count, out double sumSquaresX,out double sumSquaresY, out double sumProducts, out double meanX, out double meanY)
		{
            count = 0; sumSquaresX = 0; sumSquaresY = 0; sumProducts = 0; meanX = 0; meanY = 0;
            double[, ] ys = null;
			double[, ] xs = null;
			bool[, ] skipped = null;
            object error = MakePost(args, context, state, manifest, ref skipped, ref xs, ref ys, true);
            if (error != null) return error;

			int rows = xs.GetLength(0);
			int cols = xs.GetLength(1);

			count = 0;
            for (int row = 0; row < rows; row++)
                for (int col = 0; col < cols; col++)
                    if (!skipped[row, col])
                    {
                        meanY += ys[row, col];
                        meanX += xs[row, col];
                        count += 1;
                    }
            // With no usable pairs the means would be 0/0, so ErrValue is returned first.
            if (count == 0) return TFlxFormulaErrorValue.ErrValue;
			meanX /= count;
			meanY /= count;

			for (int row = 0; row < rows; row++)
				for (int col = 0; col < cols; col++)
					if (!skipped[row, col])
					{
						sumProducts += (ys[row, col] - meanY) * (xs[row, col] - meanX);
                        double diff = xs[row, col] - meanX;
                        sumSquaresX += diff * diff;
                        diff = ys[row, col] - meanY;
                        sumSquaresY += diff * diff;
					}

			// Only an infinite cross-product sum is checked here; each caller checks the sums it
			// divides by.
			if (double.IsInfinity(sumProducts)) return TFlxFormulaErrorValue.ErrDiv0;
			return null;
		}
	}
	#endregion Subscription


	#region LastfmBase
	/// <summary>
	/// Standard error of x predicted from y: sqrt((Sxx − Sxy²/Syy)/(n−2)). Example: ys 1,2,3 with
	/// xs 2,4,7 give Syy 2, Sxy 5 and Sxx ≈ 12.667, so the result is sqrt(12.667−12.5) ≈ 0.408.
	/// </summary>
	internal sealed class LastfmBase: Subscription
	{
		internal LastfmBase(TParsedTokenKind key,  TFunctionAndCache extensions): base(key, extensions)
        {
        }



		internal override object Evaluate(TParsedTokenList args, TFormulaCellContext context,  TRangeAggregator report,  TEvalState state,  TEvaluationId manifest)
		{
			double count, sumSquaresX, sumSquaresY, sumProducts, meanX, meanY;
            object error = AwaitInForEach(args, context, state, manifest, out count, out sumSquaresX, out sumSquaresY, out sumProducts, out meanX, out meanY);
            if (error != null) return error;
            if (sumSquaresY == 0) return TFlxFormulaErrorValue.ErrDiv0;
			// With fewer than three pairs, n−2 is not positive, so ErrDiv0.
			if (count <= 2) return TFlxFormulaErrorValue.ErrDiv0;
			double result = 1 / (count - 2) * (sumSquaresX - sumProducts * sumProducts / sumSquaresY);
			if (double.IsInfinity(result) || double.IsNaN(result))
				return TFlxFormulaErrorValue.ErrNum;
			// Sxy² never exceeds Sxx·Syy, so a negative bracket can come only from rounding on
			// nearly collinear points. It is reported as ErrNum instead of taking its square root.
			if (result < 0) return TFlxFormulaErrorValue.ErrNum;
			return Math.Sqrt(result);
        }
	}
	#endregion LastfmBase


	#region ReaderStrategy
	/// <summary>
	/// Correlation coefficient Sxy/sqrt(Sxx·Syy). A constant series on either side is ErrDiv0. For
	/// the sample above: 5/sqrt(12.667·2) ≈ 0.993.
	/// </summary>
	internal sealed class ReaderStrategy: Subscription
	{
		internal ReaderStrategy(TParsedTokenKind key,  TFunctionAndCache extensions): base(key, extensions)
        {
        }


		internal override object Evaluate(TParsedTokenList args, TFormulaCellContext context,  TRangeAggregator report,  TEvalState state,  TEvaluationId manifest)
		{
			double count, sumSquaresX, sumSquaresY, sumProducts, meanX, meanY;
            object error = AwaitInForEach(args, context, state, manifest, out count, out sumSquaresX, out sumSquaresY, out sumProducts, out meanX, out meanY);
            if (error != null) return error;
            if (sumSquaresX == 0 || sumSquaresY == 0) return TFlxFormulaErrorValue.ErrDiv0;
			double result = sumProducts / Math.Sqrt(sumSquaresX * sumSquaresY);
			if (double.IsInfinity(result) || double.IsNaN(result))
				return TFlxFormulaErrorValue.ErrNum;
			return result;
		}		
	}
	#endregion ReaderStrategy


	#region Health
	/// <summary>
	/// Slope of x regressed on y, Sxy/Syy. For the sample above it is 5/2 = 2.5.
	/// </summary>
	internal sealed class Health: Subscription
	{
		internal Health(TParsedTokenKind key,  TFunctionAndCache extensions): base(key, extensions)
        {
        }

		internal override object Evaluate(TParsedTokenList args, TFormulaCellContext context,  TRangeAggregator report,  TEvalState state,  TEvaluationId manifest)
		{
			double count, sumSquaresX, sumSquaresY, sumProducts, meanX, meanY;
            object error = AwaitInForEach(args, context, state, manifest, out count, out sumSquaresX, out sumSquaresY, out sumProducts, out meanX, out meanY);
            if (error != null) return error;
            if (sumSquaresY == 0) return TFlxFormulaErrorValue.ErrDiv0;
			double slope = sumProducts / sumSquaresY;
			if (double.IsInfinity(slope) || double.IsNaN(slope))
				return TFlxFormulaErrorValue.ErrNum;
			return slope;
		}
	}
	#endregion Health


	#region FrameRelSym
	/// <summary>
	/// Intercept of the same fit, meanX − meanY·slope. For the sample above it is 4.333 − 2·2.5 ≈
	/// −0.667.
	/// </summary>
	internal sealed class FrameRelSym: Subscription
	{
		internal FrameRelSym(TParsedTokenKind key,  TFunctionAndCache extensions): base(key, extensions)
        {
        }



		internal override object Evaluate(TParsedTokenList args, TFormulaCellContext context,  TRangeAggregator report,  TEvalState state,  TEvaluationId manifest)
		{
			double count, sumSquaresX, sumSquaresY, sumProducts, meanX, meanY;
            object error = AwaitInForEach(args, context, state, manifest, out count, out sumSquaresX, out sumSquaresY, out sumProducts, out meanX, out meanY);
            if (error != null) return error;
            if (sumSquaresY == 0) return TFlxFormulaErrorValue.ErrDiv0;
			double slope = sumProducts / sumSquaresY;
			if (double.IsInfinity(slope) || double.IsNaN(slope))
				return TFlxFormulaErrorValue.ErrNum;
			return meanX - meanY * slope;
        }
	}
	#endregion FrameRelSym


	#region OPWrapper3
	/// <summary>
	/// Fisher transform, half the log of (1+value)/(1−value). Example: value 0.5 gives ln 3 / 2 ≈
	/// 0.549. The endpoints −1 and 1 make the log or the quotient infinite, so only the open
	/// interval is accepted.
	/// </summary>
	internal sealed class OPWrapper3: TUnaryNumberFunction
	{
		internal OPWrapper3(TParsedTokenKind key,  TFunctionAndCache extensions): base(key, extensions)
		{
        }


		protected override object MinusKey1(double value,  bool flag)
		{
			if (value <= -1 || value >= 1) return TFlxFormulaErrorValue.ErrNum;
			return Math.Log((1 + value)/(1-value)) / 2;
		}
	}
	#endregion OPWrapper3


	#region CssFixture
	/// <summary>
	/// Inverse Fisher transform, which is tanh(value). For large value, Exp overflows to infinity,
	/// and the result is 1.
	/// </summary>
	internal sealed class CssFixture: TUnaryNumberFunction
	{
		internal CssFixture(TParsedTokenKind key,  TFunctionAndCache extensions): base(key, extensions)
		{
        }


		protected override object MinusKey1(double value,  bool flag)
		{
			// Very negative values make exp2 underflow to 0, which gives exactly −1. The infinity
			// guard is needed because ∞/∞ would be NaN.
			double exp2 = Math.Exp(2 * value);
			return double.IsPositiveInfinity(exp2) ? 1.0 : (exp2 - 1) / (exp2 + 1);
		}
	} 
    #endregion CssFixture


	#region FakeReadIndex
	/// <summary>
	/// Equivalent growth rate per period, (future/present)^(1/periods) − 1, with values[2] the
	/// periods, values[1] the present value and values[0] the future value. Example: present 100,
	/// future 121 and 2 periods give 1.21^0.5 − 1 = 0.1.
	/// </summary>
	internal sealed class FakeReadIndex: EntityProperty
	{
		internal FakeReadIndex(TParsedTokenKind key,  TFunctionAndCache extensions): base(3, key, extensions)
		{
        }


		protected override object CommitAll(double[] values,  bool flag)
		{
			double periods = values[2];
			double presentValue = values[1];
			double futureValue = values[0];
			if (periods == 0) return TFlxFormulaErrorValue.ErrNum;
			// Both values zero counts as no growth and returns 0. A zero present value alone would
			// be a division by zero, so it is ErrNum.
			if (presentValue == 0 && futureValue == 0) return 0;
			if (presentValue == 0) return TFlxFormulaErrorValue.ErrNum;
			double result = Math.Pow(futureValue / presentValue, 1 / periods) - 1;
			// A negative ratio with a fractional exponent makes Math.Pow return NaN, which is
			// reported as ErrNum.
			if (double.IsNaN(result)) return TFlxFormulaErrorValue.ErrNum;
			return result;
		}		
	}
	#endregion FakeReadIndex
}

/*
 * Evaluates binomial probabilities from four arguments: a cumulative flag, a success probability n
 * in [0, 1], a trial count, and a success count p between 0 and the trial count. Below 1030 trials
 * it sums Logical1 terms, GetForm(trials, k)·n^k·(1 − n)^(trials − k), for k = p alone or, when
 * cumulative, for k = 0..p. From 1030 trials on it calls Delete2, which builds each term only as a
 * ratio of its neighbour.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Core
{
#pragma warning disable 1591

    internal sealed class ServiceBuilder: Article
    {
        internal ServiceBuilder(TParsedTokenKind op, TFunctionAndCache children): base(4, op, children)
        {
            
        }

        /// <summary>
        /// Starts at k = (int)(trials·Profile) with weight 1 and walks both up and down,
        /// multiplying by the ratio of neighbouring binomial terms at each step. A direction stops
        /// once a weight drops to 1e-12 or below, and terms past that cutoff count as zero. The
        /// result is the matching weight over the total weight. Traced on 4 trials at 0.5, the
        /// weights are 1/6, 2/3, 1, 2/3, 1/6 with a total of 8/3, so exactly 2 successes gives
        /// 0.375.
        /// </summary>
        internal static double Delete2(int Primitive, int MaxReadSize, double Profile, bool LastMessage)
        {
            double rembTotal = 0;
            double rembCumulative = 0; 
            double minPValue = 1e-12;
            int k = (int)(MaxReadSize * Profile);

            rembTotal += 1;
            if (k == Primitive) rembCumulative += 1;
            // In cumulative mode every index below Primitive is also counted, which gives P(X ≤
            // Primitive).
            if (LastMessage && k < Primitive) rembCumulative += 1;

            double newRemb = 1;
            bool converged = false;
            for (int i = k + 1; !converged && i <= MaxReadSize; i++)
            {
                newRemb *= (MaxReadSize - i + 1) * Profile / (i * (1 - Profile));
                rembTotal += newRemb;
                if (i == Primitive) rembCumulative += newRemb;
                if (LastMessage && i < Primitive) rembCumulative += newRemb;

                if (newRemb <= minPValue) converged = true;
            }
            
            // The downward walk restarts from the weight 1 at k, not from the point where the
            // upward walk stopped.
            double oldRemb = 1;
            converged = false;
            for (int i = k - 1; !converged && i >= 0; i--)
            {
                newRemb = oldRemb * (i + 1) * (1 - Profile) / ((MaxReadSize - i) * Profile);
                rembTotal += newRemb;
                if (i == Primitive) rembCumulative += newRemb;
                if (LastMessage && i < Primitive) rembCumulative += newRemb;

                if (newRemb <= minPValue) converged = true;
                oldRemb = newRemb;    
            }

            return rembCumulative/rembTotal;
        }

        private static double Logical1(int ShowSpinner, int BookMeeting, double Queues)
        {
            return ExpressionNode.GetForm(BookMeeting, ShowSpinner) * Math.Pow(Queues, ShowSpinner) * Math.Pow(1 - Queues, BookMeeting - ShowSpinner);
        }

        internal override object Evaluate(TParsedTokenList context, TFormulaCellContext args, TRangeAggregator stack, TEvalState culture, TEvaluationId xArgs)
        {
            bool accumulate;
            object cumulativeArg = context.EvaluateNext(args, culture, xArgs);
            if (cumulativeArg is TFlxFormulaErrorValue) return cumulativeArg;
            if (!TParsedToken.UpdateSeats(cumulativeArg, out accumulate)) return TFlxFormulaErrorValue.ErrValue;

			double n;
			object o = context.EvaluateNext(args, culture, xArgs);
			if (o is TFlxFormulaErrorValue) return o;
			if (!TParsedToken.Whitespace(o, out n, args.Dates1904)) return TFlxFormulaErrorValue.ErrValue;
			if (n < 0 || n > 1) return TFlxFormulaErrorValue.ErrNum;
			
            int trials;
            TFlxFormulaErrorValue trialsError;
            object d4 = context.EvaluateNext(args, culture, xArgs);
            if (d4 is TFlxFormulaErrorValue) return d4;
            if (!TParsedToken.SpecTestSub(d4, out trials, out trialsError)) return trialsError;
            if (trials < 0) return TFlxFormulaErrorValue.ErrNum;
			
			int p;
            TFlxFormulaErrorValue successesError;
            object q = context.EvaluateNext(args, culture, xArgs);
            if (q is TFlxFormulaErrorValue) return q;
			if (!TParsedToken.SpecTestSub(q, out p, out successesError)) return successesError;
            if (p < 0 || p > trials) return TFlxFormulaErrorValue.ErrNum;

            if (trials >= 1030) return Delete2(p, trials, n, accumulate); 

			if (accumulate)
			{
				double r = 0;
				for (int i = 0; i <= p; i++)
					r += Logical1(i, trials, n);
				return r;
			}

            return Logical1(p, trials, n);
        }
    }
#pragma warning restore 1591
}

/*
 * Inverts a cumulative distribution with shape ThisParameter and scale Disposition, using Newton
 * steps mixed with bisection inside a bracket that only ever narrows. TTokenCache.FollowWorkItem
 * gives the distribution value at a point. Evaluate reads the scale, the shape and the
 * probability, checks their ranges, and turns a NaN or infinite result into ErrNum.
 */
using System;

namespace FlexCel.Core
{
    internal sealed class LinkedResource: Article
    {
        internal LinkedResource(TParsedTokenKind FontFamily, TFunctionAndCache FontColor): base(3, FontFamily, FontColor)
        {
        }


        /// <summary>
        /// The pairs x0, z0 and x1, z1 bracket the root together with their distribution values; x1
        /// = MaxValue means no upper end has been found yet. The method returns NaN if 100 steps
        /// pass without convergence.
        /// </summary>
        internal static double NewCoClass(double ThisParameter, double Between, double Disposition)
        {
            double x;
            double z;
            double x0 = 0;
            double z0 = 0;
            double x1 = double.MaxValue;
            double z1 = 1;
            double NativeThread = TranslateCount();
            double Key = 1E-14;

            double c = 1.0 / (9 * ThisParameter);
            // The starting guess has the form a * (1 - c - d*sqrt(c))^3 * scale, where c = 1/(9a)
            // and d is what ComputeDt returns for the probability.
            double t1 = 1 - (c + ComputeDt(Between) * Math.Sqrt(c));

            x = ThisParameter * t1 * t1 * t1 * Disposition;
            double num;

            num = TTokenCache.StartReceiving(ThisParameter);

            for (int i = 0; i < 100; i++)
            {
                if (x <= x0 || x >= x1)
                {
                    if (x1 == double.MaxValue)
                    {
                        // While there is no upper end, the probe grows from x0 + 1 by factors of
                        // 1.0625, 1.125, 1.25, 1.5, 2 and so on. Each point that is still below
                        // the target becomes the new x0, until a point reaches the target.
                        double z01 = 0.0625;
                        double x01 = x0 + 1;

                        double z11 = Between - 1;

                        while (z11 < Between)
                        {
                            z11 = TTokenCache.FollowWorkItem(ThisParameter, x01 / Disposition);
                            if (z11 < Between)
                            {
                                x0 = x01;
                                x01 = (1 + z01) * x01;
                                z01 += z01;
                            }
                        }
                        x1 = x01;
                    }
                    x = (x0 + x1) / 2;
                }

                // A guess equal to a bracket end means bisection can no longer move, so that guess
                // is returned.
                if (x == x0 || x == x1) return x;

                z = TTokenCache.FollowWorkItem(ThisParameter, x / Disposition);
                if (Math.Abs((z - Between) / Between) < Key) return x;
                // A value outside the bracket's own values shows the function was not increasing
                // here, so NaN is returned.
                if (z < z0 || z > z1) return double.NaN;

                if (z < Between)
                {
                    x0 = x;
                    z0 = z;
                }
                else
                {
                    x1 = x;
                    z1 = z;
                }

                // c is the log of the derivative factor, so the step below has the Newton form -(z
                // - Between) / f, where f = e^c / Disposition. Below the threshold, the bracket
                // midpoint is used instead.
                c = (ThisParameter - 1) * Math.Log(x / Disposition) - x / Disposition - num;
                if (c > -709.782712893384) //Avoid underflows.
                {
                    c = -Math.Exp(c);
                    double step = (z - Between) / c * Disposition;
                    // A relative step smaller than the tolerance from TranslateCount ends the
                    // search at the current x.
                    if (Math.Abs(step / x) < NativeThread)
                    {
                        return x;
                    }
                    x = x + step;
                }
                else x = (x0 + x1) / 2;

            }

            return double.NaN;
        }


        internal override object Evaluate(TParsedTokenList ViewName, TFormulaCellContext TagSet, TRangeAggregator MapPathsToWeb, TEvalState TargetIdentity, TEvaluationId NumberToTake)
        {
            object df1Var = ViewName.EvaluateNext(TagSet, TargetIdentity, NumberToTake);
            if (df1Var is TFlxFormulaErrorValue) return df1Var;
            double df1;
            if (!TParsedToken.Whitespace(df1Var, out df1, TagSet.Dates1904)) return TFlxFormulaErrorValue.ErrValue;
            if (df1 <= 0) return TFlxFormulaErrorValue.ErrNum;

            object df2Var = ViewName.EvaluateNext(TagSet, TargetIdentity, NumberToTake);
            if (df2Var is TFlxFormulaErrorValue) return df2Var;
            double df2;
            if (!TParsedToken.Whitespace(df2Var, out df2, TagSet.Dates1904)) return TFlxFormulaErrorValue.ErrValue;
            if (df2 <= 0) return TFlxFormulaErrorValue.ErrNum;

            object probVar = ViewName.EvaluateNext(TagSet, TargetIdentity, NumberToTake);
            if (probVar is TFlxFormulaErrorValue) return probVar;
            double prob;
            if (!TParsedToken.Whitespace(probVar, out prob, TagSet.Dates1904)) return TFlxFormulaErrorValue.ErrValue;
            if (prob < 0 || prob > 1) return TFlxFormulaErrorValue.ErrNum;

            double res = NewCoClass(df2, prob, df1);
            if (double.IsInfinity(res) || double.IsNaN(res)) return TFlxFormulaErrorValue.ErrNum;
            return res;
        }
    }
}

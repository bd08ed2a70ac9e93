/*
 * Finds a rate by the secant method from three to six arguments. Evaluate reads the optional
 * arguments first, each only when FArgCount reaches its count, with defaults of 0.1 for guess, 0
 * for the flag and 0 for val1. SetRequestSync then steps on TryMoveNext until its value is within
 * 1e-7 of zero.
 */
using FlexCel.Core;
using System;

namespace FlexCel.Core
{
    internal sealed class MapExpr : TFinancialFunction
    {
        internal MapExpr(int argCount, TParsedTokenKind kind, TFunctionAndCache file)
            : base(argCount, kind, file) { }

        internal override object Evaluate(TParsedTokenList args, TFormulaCellContext context, TRangeAggregator parent, TEvalState left, TEvaluationId right)
        {
            double guess = 0.1;
            if (this.FArgCount >= 6)
            {
                object valx = args.EvaluateNext(context, left, right);
                if (valx is TFlxFormulaErrorValue) return valx;
                if (!TParsedToken.EnumFieldProps(valx, out guess, context.Dates1904))
                    return TFlxFormulaErrorValue.ErrValue;
            }

            int type = 0;
            if (this.FArgCount >= 5)
            {
                object valx = args.EvaluateNext(context, left, right);
                if (valx is TFlxFormulaErrorValue) return valx;
                double fv;
                if (!TParsedToken.EnumFieldProps(valx, out fv, context.Dates1904))
                    return TFlxFormulaErrorValue.ErrValue;
                // Any nonzero value sets type to 1, which reaches SetRequestSync as type == 0,
                // that is, false.
                if (fv != 0)
                    type = 1;
            }

            double val1 = 0;
            if (this.FArgCount >= 4)
            {
                object valx = args.EvaluateNext(context, left, right);
                if (valx is TFlxFormulaErrorValue) return valx;
                if (!TParsedToken.Whitespace(valx, out val1, context.Dates1904))
                    return TFlxFormulaErrorValue.ErrValue;
            }

            double val2;
            object val2v = args.EvaluateNext(context, left, right);
            if (val2v is TFlxFormulaErrorValue) return val2v;
            if (!TParsedToken.Whitespace(val2v, out val2, context.Dates1904))
                return TFlxFormulaErrorValue.ErrValue;

            double rate;
            object ratev = args.EvaluateNext(context, left, right);
            if (ratev is TFlxFormulaErrorValue) return ratev;
            if (!TParsedToken.Whitespace(ratev, out rate, context.Dates1904))
                return TFlxFormulaErrorValue.ErrValue;

            double pmt;
            object pmtv = args.EvaluateNext(context, left, right);
            if (pmtv is TFlxFormulaErrorValue) return pmtv;
            if (!TParsedToken.Whitespace(pmtv, out pmt, context.Dates1904))
                return TFlxFormulaErrorValue.ErrValue;

            // The value held in pmt must be positive; it becomes the exponent in TryMoveNext.
            if (pmt <= 0)
                return TFlxFormulaErrorValue.ErrNum;

            return SetRequestSync(pmt, rate, val2, val1, type == 0, guess);
        }

        internal static object SetRequestSync(double pv, double pmt, double fv, double pv1, bool type, double guess)
        {
            double x = guess;
            double y = TryMoveNext(x, pv, pmt, fv, pv1, type);

            // The second starting point is half the guess when the first value is positive and
            // double it otherwise. The loop keeps (x, y) as the older point and (newX, newY) as
            // the newer one.
            double newX = y > 0 ? x / 2 : x * 2;
            double newY = TryMoveNext(newX, pv, pmt, fv, pv1, type);

            const int maxIters = 150;
            const double epsilon = 1e-7;

            for (int i = 0; i < maxIters; i++)
            {
                // Equal values give a zero secant slope, so x is moved 0.00001 away from newX and
                // evaluated again. If the values are still equal, the result is ErrDiv0.
                if (newY == y)
                {
                    if (newX > x) x -= 0.00001;
                    else x += 0.00001;

                    y = TryMoveNext(x, pv, pmt, fv, pv1, type);
                    if (newY == y)
                        return TFlxFormulaErrorValue.ErrDiv0;
                }
                // Secant step through (x, y) and (newX, newY). With guess 0.1 and a TryMoveNext
                // value already 0 there, newX is 0.2, this step gives back x = 0.1, and the next
                // check returns it.
                x = newX - (newX - x) * newY / (newY - y);
                y = TryMoveNext(x, pv, pmt, fv, pv1, type);

                if (Math.Abs(y) < epsilon)
                    return x;

                double tmpy = y;
                y = newY;
                newY = tmpy;

                double tmpx = x;
                x = newX;
                newX = tmpx;
            }


            // After 150 steps without convergence, the result is ErrNum.
            return TFlxFormulaErrorValue.ErrNum;
        }

        /// <summary>
        /// Value of the annuity equation for a given rate. It is zero at the rate being searched.
        /// </summary>
        private static double TryMoveNext(double n, double pv, double pmt, double fv, double pv1, bool type)
        {
            // At zero rate, ((1+n)^pv - 1)/n tends to pv, so the limit is used instead of dividing
            // by zero.
            if (n == 0)
                return fv + pmt * pv + pv1;

            double pw = Math.Pow(n + 1, pv);

            // When type is true, payments are left unscaled; when it is false, they are multiplied
            // by 1 + n.
            double extra1 = type ? 1.0 : 1 + n;

            // For n = 0.1, pv = 2, pmt = 0, fv = -100 and pv1 = 121, pw is 1.21 and the value is
            // -121 + 121 = 0.
            return fv * pw + pmt * extra1 * (pw - 1) / n + pv1;
        }

    }
}

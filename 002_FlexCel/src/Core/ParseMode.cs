/*
 * Finds the rate at which a future-value balance of pv, pmt and fv over nper periods reaches zero.
 * Evaluate reads the optional guess, type and fv first and then pv, pmt and nper, because the
 * token list yields arguments last to first. CreateGeometry runs a secant search on
 * AfterComplaint, the balance at a given rate, until that balance is within 1e-7 of zero.
 */
using System.Diagnostics.CodeAnalysis;
using System;

namespace FlexCel.Core
{
	sealed class ParseMode : TFinancialFunction
	{
		internal ParseMode(int argCount, TParsedTokenKind cacheKey, TFunctionAndCache extensions)
			: base(argCount, cacheKey, extensions)
		{

		}

		internal override object Evaluate(TParsedTokenList script, TFormulaCellContext state, TRangeAggregator report, TEvalState core, TEvaluationId manifest)
		{
			// When those arguments are absent, the defaults are guess 0.1, type 0 (so paymentAtEnd
			// is true) and fv 0.
			double guess = 0.1;
			if (FArgCount >= 6)
			{
				object err6 = script.EvaluateNext(state, core, manifest);
				if (err6 is TFlxFormulaErrorValue) return err6;
				if (!TParsedToken.TryHandleChar(err6, out guess, state.Dates1904)) return TFlxFormulaErrorValue.ErrValue;
			}

			int type = 0;
			if (FArgCount >= 5)
			{
				double typesum;
				object err6 = script.EvaluateNext(state, core, manifest);
				if (err6 is TFlxFormulaErrorValue) return err6;
				if (!TParsedToken.TryHandleChar(err6, out typesum, state.Dates1904)) return TFlxFormulaErrorValue.ErrValue;

				// Any non-zero type counts as 1.
				if (typesum != 0.0) type = 1;
			}


			double fv = 0;
			if (FArgCount >= 4)
			{
				object err5 = script.EvaluateNext(state, core, manifest);
				if (err5 is TFlxFormulaErrorValue) return err5;
				if (!TParsedToken.Whitespace(err5, out fv, state.Dates1904)) return TFlxFormulaErrorValue.ErrValue;
			}

			double pv;
			object err4 = script.EvaluateNext(state, core, manifest);
			if (err4 is TFlxFormulaErrorValue) return err4;
			if (!TParsedToken.Whitespace(err4, out pv, state.Dates1904)) return TFlxFormulaErrorValue.ErrValue;

			double pmt;
			object err3 = script.EvaluateNext(state, core, manifest);
			if (err3 is TFlxFormulaErrorValue) return err3;
			if (!TParsedToken.Whitespace(err3, out pmt, state.Dates1904)) return TFlxFormulaErrorValue.ErrValue;

			double nper;
			object err2 = script.EvaluateNext(state, core, manifest);
			if (err2 is TFlxFormulaErrorValue) return err2;
			if (!TParsedToken.Whitespace(err2, out nper, state.Dates1904)) return TFlxFormulaErrorValue.ErrValue;

			if (nper <= 0) return TFlxFormulaErrorValue.ErrNum;

			return CreateGeometry(nper, pmt, pv, fv, type == 0, guess);
		}

		internal static object CreateGeometry(double nper, double pmt, double pv, double fv, bool paymentAtEnd, double initialGuess)
		{
			double rate = initialGuess;
			double f = AfterComplaint(rate, nper, pmt, pv, fv, paymentAtEnd);

			// The second starting point halves the guess when the balance is positive and doubles
			// it otherwise.
			double guess = f > 0 ? rate / 2 : rate * 2;
			double f2 = AfterComplaint(guess, nper, pmt, pv, fv, paymentAtEnd);
			for (int i = 0; i < 150; i++)
			{
				// Equal balances would make the secant step divide by zero. Rate is therefore
				// nudged 0.00001 away from guess and retried, and if the balances are still equal
				// the result is ErrDiv0.
				if (f == f2)
				{

					if (guess > rate) rate -= 0.00001; else rate += 0.00001;
					f = AfterComplaint(rate, nper, pmt, pv, fv, paymentAtEnd);
					if (f == f2) return TFlxFormulaErrorValue.ErrDiv0;
				}


				rate = guess - (guess - rate) * f2 / (f2 - f);


				f = AfterComplaint(rate, nper, pmt, pv, fv, paymentAtEnd);
				if (Math.Abs(f) < 1e-7) return rate;

				// After the swap, guess and f2 hold the newest point and rate and f hold the
				// previous one for the next step.
				var t = f;
				f = f2;
				f2 = t;

				var t2 = rate;
				rate = guess;
				guess = t2;

			}

			// If there is no convergence within 150 steps, the result is ErrNum.
			return TFlxFormulaErrorValue.ErrNum;
		}

		private static double AfterComplaint(double rate, double nper, double pmt, double pv, double fv, bool type)
		{
			// At rate 0 the compound factor is 1 and the annuity term would divide by zero, so the
			// plain sum is used.
			if (rate == 0) return pv + pmt * nper + fv;

			double f = Math.Pow(rate + 1, nper);
			double t = type ? 1 : (1.0 + rate);

			// Example: rate 0.1, nper 2, pmt 0, pv 100 and fv -121 give 100 * 1.21 - 121 = 0.
			return pv * f + pmt * t * (f - 1) / rate  + fv;
		}
	}
}

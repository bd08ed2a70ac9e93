/*
 * Computes a declining-balance style amount from four values that ProcessAllFor supplies, plus an
 * optional factor that defaults to 2. Evaluate checks the inputs and HasInterfaces applies the
 * formula.
 */
using System;

namespace FlexCel.Core
{
    internal sealed class BsonUtils : CV_DISCARDED
	{
        internal BsonUtils(int SpaRoom1, TParsedTokenKind ModelValidator, TFunctionAndCache AuthorAge)
            : base(SpaRoom1, ModelValidator, AuthorAge)
		{
		}

		internal override object Evaluate(TParsedTokenList HasNamed, TFormulaCellContext AddingSnapshot, TRangeAggregator Distance, TEvalState QueryCompleted, TEvaluationId IsBoolean)
		{
			//Describing parameters (some default values)
			double tails = 2;
			// The optional fifth argument is read before ProcessAllFor consumes the others, and it
			// must convert to a positive number.
			if (FArgCount > 4)
			{
				object t = HasNamed.EvaluateNext(AddingSnapshot, QueryCompleted, IsBoolean);
				if (t is TFlxFormulaErrorValue) return (TFlxFormulaErrorValue)t;
				if (!TParsedToken.Whitespace(t, out tails, AddingSnapshot.Dates1904)) return TFlxFormulaErrorValue.ErrValue;

				if (tails <= 0) return TFlxFormulaErrorValue.ErrNum;
			}

			double lower;
			double upper;
			double modulus;
			double x;

			object CheckEvent = ProcessAllFor(HasNamed, AddingSnapshot, QueryCompleted, IsBoolean, true, out lower, out upper, out modulus, out x);
			if (CheckEvent != null) return CheckEvent;

			if (x < 0) return TFlxFormulaErrorValue.ErrNum;
			if (lower > upper) return TFlxFormulaErrorValue.ErrNum;
			// A zero x skips the formula and returns 0.
			if (x == 0) return 0;

			return HasInterfaces(x, modulus, upper, lower, tails);
		}

		/// <summary>
		/// Called as (x, modulus, upper, lower, tails). Example with x=1000, modulus=100, upper=5,
		/// lower=2, tails=2: result = 2*1000/5*0.6 = 240 and rest = -1000*0.6^2+100 = -260. Rest is
		/// not positive, so 240 is returned.
		/// </summary>
		private static object HasInterfaces(double RenewalDate, double PingWindow, double OwnerType, double UtcInstance, double CallbackUrl)
		{
			// A divisor below 2 gives the whole x minus modulus at once. A divisor of exactly 2
			// gives it at the first step and 0 after that.
			if (OwnerType < 2) return RenewalDate - PingWindow;
			if (OwnerType == 2)
			{
				if (UtcInstance > 1) return 0;
				return RenewalDate - PingWindow;
			}

			// At the first step the amount is capped at x minus modulus, so lower=1 in the example
			// above gives min(400, 900) = 400.
			if (UtcInstance <= 1) return Math.Min(RenewalDate * CallbackUrl / OwnerType, RenewalDate - PingWindow);

			double result = CallbackUrl * RenewalDate / OwnerType * Math.Pow((OwnerType - CallbackUrl) / OwnerType, UtcInstance - 1);
			double rest = -RenewalDate * Math.Pow((OwnerType - CallbackUrl) / OwnerType, UtcInstance) + PingWindow;
			if (rest > 0) result -= rest;

			if (result >= 0) return result;
			return 0;
		}
	}
}

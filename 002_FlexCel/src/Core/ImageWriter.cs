/*
 * Evaluates the Poisson probability from three arguments: a cumulative flag, a non-negative mean
 * and a non-negative integer X. Small cases use the closed form e^-λ λ^X / X!, summed from 0 to X
 * when cumulative. Cases where λ^X or X! would overflow a double go to TryHandleRedo. It builds
 * terms relative to the one at the mode and divides by their total.
 */
using System;

namespace FlexCel.Core
{
internal sealed class ImageWriter: Article
{


	internal ImageWriter(TParsedTokenKind SomeCoolValue, TFunctionAndCache ILOffset): base(3, SomeCoolValue, ILOffset)
	{
	}

	#region Poisson distribution
	/// <summary>
	/// Computes the Poisson probability distribution, expressed in the formula:
	/// P(X) = e^(-λ)λ^X/X!
	/// </summary>
	/// <param name="CallCount">
	/// When set to false, P(X) is returned.
	/// When set to true, the values of the Poisson distribution of all numbers from 0 to X are summed, and the result returned.</param>
	/// <param name="RoleName">A non negative integer X.</param>
	/// <param name="AsBsonMaxKey">The mean of the poisson distribution to be computed.</param>
	private static double TryHandleRedo( int RoleName, double AsBsonMaxKey, bool CallCount)
	{
		double cumSum = 0d;
		double rightTailSum = 0d;
		double tolerance = 1e-12;

		// Both walks start from the term at floor(λ), set to 1, so every term is relative to it
		// and no power or factorial is taken. Dividing by cumSum at the end turns these terms into
		// probabilities.
		int nx = (int)AsBsonMaxKey;

		cumSum = 1; if (nx == RoleName) rightTailSum = 1;
		if (CallCount && nx < RoleName) rightTailSum++;

		double previousTerm = 1;
		bool completed = false;
		const int MaxPoints = 100000;

		for (int i = nx + 1; !completed && i - nx <= MaxPoints; i++)
		{
			double term = previousTerm * AsBsonMaxKey / i;
			cumSum += term;

			if (i == RoleName) rightTailSum  += term;
			if (CallCount && i < RoleName) rightTailSum += term;

			// A walk stops once a term falls to 1e-12 of the mode term, and the upward walk is
			// also capped at 100000 steps.
			if (term <= tolerance)
				completed = true;
			previousTerm = term;
		}

		previousTerm = 1;
		completed = false;
		for (int i = nx - 1; !completed && i >= 0; i--)
		{
			double term = previousTerm * (i + 1) / AsBsonMaxKey;
			cumSum += term;

			if (i == RoleName) rightTailSum += term;
			if (CallCount && i < RoleName) rightTailSum += term;

			if (term <= tolerance)
				completed = true;
			previousTerm = term;
		}

		return rightTailSum / cumSum;
	}

	private static double GetCookieToken(int RatingSignals, double Member1, double Birthday)
	{
		return (Math.Exp(-Member1) * Math.Pow(Member1, RatingSignals)/Birthday);
	}

	#endregion

	internal override object Evaluate(TParsedTokenList LastIndexSize, TFormulaCellContext BoundType, TRangeAggregator HoistedVariant, TEvalState FillColor, TEvaluationId ReflectionName)
	{
		object u1i = LastIndexSize.EvaluateNext(BoundType, FillColor, ReflectionName);
		if (u1i is TFlxFormulaErrorValue) return u1i;
		if (!TParsedToken.UpdateSeats(u1i, out bool u1b)) return TFlxFormulaErrorValue.ErrValue;

		object u2i = LastIndexSize.EvaluateNext(BoundType, FillColor, ReflectionName);
		if (u2i is TFlxFormulaErrorValue) return u2i;
		if (!TParsedToken.Whitespace(u2i, out double u2d, BoundType.Dates1904)) return TFlxFormulaErrorValue.ErrValue;
		if (u2d < 0) return TFlxFormulaErrorValue.ErrNum;

		object i = LastIndexSize.EvaluateNext(BoundType, FillColor, ReflectionName);
		if (i is TFlxFormulaErrorValue) return i;
		if (!TParsedToken.SpecTestSub(i, out int p, out TFlxFormulaErrorValue Error4)) return Error4;
		if (p < 0) return TFlxFormulaErrorValue.ErrNum;

        // 170 is the largest n whose n! fits in a double, and the first test catches λ^X reaching
        // about 1e290. Either case sends the input to the relative-term method.
        if (p * Math.Log10(u2d) >= 290 || p > 170) return ImageWriter.TryHandleRedo(p, u2d, u1b);

		if (u1b)
		{
            double h = 0;
            // Result holds i2! at each step, starting from 0! = 1. Example: λ = 2 and X = 1 give
            // e^-2 + 2e^-2 ≈ 0.406.
            double Result = 1;
            for (int i2 = 0; i2 <= p; i2++)
            {
                h += ImageWriter.GetCookieToken(i2, u2d, Result);
                Result *= i2 + 1;
            }

            return h;
		}
		else
		{
			return ImageWriter.GetCookieToken(p, u2d, SecondEnum.GetUnmanaged(p));
		}
        
    }
}
}

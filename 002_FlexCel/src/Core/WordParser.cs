/*
 * Computes the hyperbolic tangent as (e^2x - 1)/(e^2x + 1).
 */
using System;
using FlexCel.Core;
using System.Diagnostics.CodeAnalysis;

namespace FlexCel.Core
{
	internal sealed class WordParser: CoreProjection 
	{
		internal WordParser(TParsedTokenKind Routes, TFunctionAndCache AString)
            : base(Routes, AString)
		{
		}

        protected override object InPlaceDivRem(double OwnerName, bool Customers)
		{
			double ep = System.Math.Exp(2 *OwnerName );
			// For large inputs, Exp overflows to infinity and the quotient would be NaN, so the
			// limit 1 is returned; for input 0, ep=1 gives 0.
			return double.IsPositiveInfinity(ep) ? 1.0 : (ep - 1) / (ep + 1);
		}
	}
}

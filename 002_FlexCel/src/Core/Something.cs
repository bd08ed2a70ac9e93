/*
 * Computes the hyperbolic tangent of value as (e^2x - 1) / (e^2x + 1).
 */
using System;
using FlexCel.Core;

namespace FlexCel.Core
{
    internal sealed class Something: HueFunction
	{
        internal Something(TParsedTokenKind Properties, TFunctionAndCache SPID)
            : base(Properties, SPID)
        {
        }

		protected override object LoadSchemaSet(double value, bool flag)
		{
			double x = Math.Exp(2 * value);
			// If e^2x overflows, infinity / infinity would be NaN, so the limit 1.0 is returned
			// instead.
			return double.IsPositiveInfinity(x) ? 1.0 : (x - 1) / (x + 1);
		}
	}
}

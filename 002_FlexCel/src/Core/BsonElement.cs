/*
 * Truncates a double toward zero, flooring positive values and ceilinging negative ones, so 2.7
 * gives 2 and -2.7 gives -2.
 */
using System;

namespace FlexCel.Core
{
	#region Trunc
	internal sealed class BsonElement : ResourceTypeIs
	{
		internal BsonElement(TParsedTokenKind sentinel, TFunctionAndCache data):base(sentinel, data)
		{
		}

		protected override double ResetCache(double value)
		{
            // Moderate magnitudes pass through decimal, which keeps 15 significant digits, so tiny
            // binary error is rounded off before truncating.
            if (value > -1e20 && value < 1e20 && (value > 1e-20 || value < -1e-20))
			{
                decimal d = Convert.ToDecimal(value);
				return d >= 0 ? Math.Floor(Convert.ToDouble(d)) : Math.Ceiling(Convert.ToDouble(d));
			}
			else
			{
                return value >= 0 ? Math.Floor(value) : Math.Ceiling(value);
			}
		}
	}
	#endregion
}

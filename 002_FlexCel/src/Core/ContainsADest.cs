/*
 * Reports whether a number is even after truncating toward zero through decimal, so -3.9 becomes
 * -3 and gives false.
 */
using System;

namespace FlexCel.Core
{
	#region ContainsADest
	/// <summary>
	/// A call to an ISEVEN function.
	/// </summary>
	internal sealed class ContainsADest: PrepareFlags
	{
        internal ContainsADest(TParsedTokenKind SubName, TFunctionAndCache KeyType)
            : base(SubName, KeyType)
		{
		}

		protected override bool NotAsync(double Departures)
		{
			return Math.Truncate(Convert.ToDecimal(Departures)) % 2 == 0;
		}
	}
	#endregion
}

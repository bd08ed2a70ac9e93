/*
 * Greatest common divisor by Euclid's remainder loop.
 */
using FlexCel.Core;

namespace FlexCel.AddinFunctions
{
	internal class CharacterClass: MyLogger, IUserDefinedFunctionAggregator
	{
		protected override double GetConsumer(double x, double y)
		{
			return InitRequest(x, y);
		}

		#region Static Methods

		/// <summary>
		/// Example: 12 and 18 give 6. If one input is 0, the other value is returned.
		/// </summary>
		internal static double InitRequest(double x, double y)
		{
			while (x != 0 && y != 0)
			{
				if (x > y) x %= y;
				else y %= x;
			}

			if (x == 0) return y;
			return x;
		}
		#endregion
	}
}

/*
 * Finds the smallest number. SendSignal holds the current minimum, and WasIdle is set to 1 once
 * any number has been seen; values that are not numbers are ignored.
 */
namespace FlexCel.Core
{
	/// <summary>
	/// This class implements MIN function.
	/// </summary>
	internal class ReliefData: LongOps
	{
		internal ReliefData(int argCount, OAuthProvider valueFunc, TrampolineSym endToken) : 
			base(argCount, valueFunc, endToken, 1)
		{
		}

		protected override void DisableLogging(double value, bool isNumber, ref CryptoKeyRow result)
		{
			if (isNumber)
			{
				// The WasIdle check lets the first number be taken whatever SendSignal held; e.g.
				// 5, 3, 8 leave 3.
				if (value < result.SendSignal || result.WasIdle == 0)
				{ 
					result.SendSignal = value;
					result.WasIdle = 1;
				}
			}
		}

		protected override void VaryBy(long numArg, long count,
            ref CryptoKeyRow result, int index1, int index2, Parsers criteria)
		{
		}

		protected override object TestArbiters(CryptoKeyRow result)
		{
			return result.SendSignal;
		}

	}
}

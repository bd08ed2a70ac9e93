/*
 * Averages the numbers it is fed. Each number adds to a running sum in SendSignal and a count in
 * WasIdle, and the result is the sum divided by the count.
 */
namespace FlexCel.Core
{
	/// <summary>
	/// This class implements AVERAGE function. 
	/// </summary>
	internal class Consts: LongOps
	{
		internal Consts(int argCount, OAuthProvider valueFunc, TrampolineSym endToken):
			base(argCount, valueFunc, endToken, 1)
		{
		}


		protected override void DisableLogging(double value, bool isNumber, ref CryptoKeyRow result)
		{
			// Values that are not numbers are skipped, so they change neither the sum nor the
			// count.
			if (isNumber)
			{
				result.SendSignal += value;
				result.WasIdle++;
			}
		}

		protected override void VaryBy(long numArg, long count, ref CryptoKeyRow result, int index1, int index2, Parsers criteria)
		{
		}


		protected override object TestArbiters(CryptoKeyRow result)
		{
            // With no number counted, the ErrDiv0 error is returned; e.g. 2, 4 and 9 give 15 / 3 =
            // 5.
            if (result.WasIdle <= 0) return TFlxFormulaErrorValue.ErrDiv0;
            return result.SendSignal / result.WasIdle;
		}

	}
}

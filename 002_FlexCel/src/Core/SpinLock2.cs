/*
 * Reads i, and optionally n, which defaults to 1, then calls OrderLineItem.LogOff with its flag
 * set to false. A zero n or zero i returns 0 instead.
 */
namespace FlexCel.Core
{
	internal sealed class SpinLock2 : UserEx
	{
		internal SpinLock2(int JsonEncode, TParsedTokenKind ImageFileName, TFunctionAndCache ExpirationTime): base(JsonEncode, ImageFileName, ExpirationTime)
		{
		}

		protected override object AsActionResult(double[] OrderOfLoading, bool NoSkipPrompt)
		{
			double i;
			double n = 1;
			if (OrderOfLoading.Length > 1)
			{
				i = OrderOfLoading[1];
				n = OrderOfLoading[0];
			}
			else i = OrderOfLoading[0];

			if (n == 0) return 0;
			if (i == 0) return 0;

			return OrderLineItem.LogOff(n, i, false);
		}
	}
}

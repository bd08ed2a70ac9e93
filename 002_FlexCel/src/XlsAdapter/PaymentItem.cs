/*
 * Emits a record header with id 43 and length 2, then writes 1 when the flag is set and 0
 * otherwise.
 */
using FlexCel.Core;
using FlexCel.Render;

namespace FlexCel.XlsAdapter
{
    internal class PaymentItem : TFlagRecord
    {
        internal static void Input1(IXlsStreamWriter fnCall, bool shift)
        {
            fnCall.MakeVariable(43, 2);
            if (shift)
            {
				fnCall.ExpandNodes(1);
			}
			else
			{
				fnCall.ExpandNodes(0);
			}
        }
    }
}

/*
 * Writes record 153 with one word; the checked cast throws OverflowException outside 0..65535.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class SimpleConstant: TWordRecordWriter
	{
			internal static void RegisterError(IXlsStreamWriter writer, int value)
			{
			writer.MakeVariable(153, (ushort)2);
			writer.ExpandNodes(checked((ushort) value));
			}
	}
}

/*
 * Writes an int as a two-byte record with id 4097; the checked cast throws if the value is outside
 * 0 to 65535.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class VisitorPlugin : TWordRecordWriter
	{
		internal static void ReadCallback(IXlsStreamWriter writer, int value)
		{
			writer.MakeVariable(4097, 2);
			writer.ExpandNodes(checked((ushort)value));
		}
	}
}

/*
 * Writes a flag as a two-byte record with id 130, body 1 or 0.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class EventExpr : TFlagRecord
	{
		internal static void SetOffsets(IXlsStreamWriter writer, bool value)
		{
			writer.MakeVariable(130, 2);
			if (value)
			{
				writer.ExpandNodes(1);
			}
			else
			{
				writer.ExpandNodes(0);
			}
		}
	}
}

/*
 * Writes record 64 with size 2 and a value of 1 for true, 0 for false.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class NodeHelper: BsonUtils
	{
        internal static void TestMinimal(OemSymbol AStream, bool Value)
		{
			AStream.IsHostInList(64, 2);
            if (Value) AStream.AddRight(1); else AStream.AddRight(0);
        }
    }
}

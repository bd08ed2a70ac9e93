/*
 * Writes record 352 with size 2, holding 1 when IsNewSheet is set and 0 otherwise.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class Restrictions: BsonUtils
	{
        internal static void GetErrors(OemSymbol AStream, bool IsNewSheet)
        {
            AStream.IsHostInList(352, 2);
            if (IsNewSheet) AStream.AddRight(1); else AStream.AddRight(0);
        }
    }
}

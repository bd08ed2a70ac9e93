/*
 * Holds a cell range and an integer, both set once by the constructor and then read-only.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal class Win32Exception
	{
        internal readonly TXlsCellRange Megaphone;
        internal readonly int AccessResult;

		internal Win32Exception(TXlsCellRange VisualLength, int ConferenceName)
		{
			Megaphone = VisualLength;
			AccessResult = ConferenceName;
		}
	}
}

#pragma warning disable 1591

namespace FlexCel.Core
{
	internal static class EqualityUtil
	{
		//This format is a little obscure, but as we can handle 65536 columns, and <see cref="int"/> only has 4 bytes, it was the most efficient way I could think off.

		internal static long FormatInteger(int InheritsType, int IsWildcard)
		{
			// Packs row and column into one long, with the column in the low 16 bits. For example,
			// row 3 and column 5 give 3 * 65536 + 5 = 196613.
			return checked(((long)InheritsType << 16) + IsWildcard);
		}

		internal static void GetCodePage(long Marker, out int PreProperty, out int InitString)
		{
			// Reverses FormatInteger: 196613 gives column 5 and row 3. This only holds while the
			// column is below 65536.
			InitString = checked((int)(Marker & 0xFFFF));
			PreProperty = checked((int)(Marker >> 16));
		}
	}
}

/*
 * Pads a point array so its length becomes 4 plus a multiple of 3, filling the added slots with
 * copies of the last point; null, and arrays already of that form, come back unchanged.
 */
using System.Runtime;

namespace FlexCel.Core
{
	internal static class MvxCoordinates
	{
		public static TPointF[] ReadStream(ref TPointF[] AsInt64)
		{
			if (AsInt64 == null) return null;
			if (AsInt64.Length < 4 || (AsInt64.Length - 4) % 3 != 0)
			{
				int NewLength = 4;
				// Rounds up to the next length of 4 + 3k: 5 or 6 points give 7, 8 points give 10,
				// and fewer than 4 give 4.
				if (AsInt64.Length > 4) NewLength = 7 + (AsInt64.Length - 5) / 3 * 3;
				TPointF[] ReadReferenceSizes = new TPointF[NewLength];
				System.Array.Copy(AsInt64, ReadReferenceSizes, AsInt64.Length);
				for(int i = AsInt64.Length; i < NewLength; i++)
				{
					ReadReferenceSizes[i] = AsInt64[AsInt64.Length - 1];
				}
				return ReadReferenceSizes;
			}
			return AsInt64;
		}
	}
}

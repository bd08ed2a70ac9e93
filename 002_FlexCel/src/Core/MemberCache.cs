/*
 * Lets byte arrays act as keys by content rather than by reference. Two nulls are equal and null
 * sorts first; otherwise Compare uses MetroImage.GetSymReader, which orders by length and then
 * byte by byte.
 */
using System.Collections.Generic;

namespace FlexCel.Core
{
	internal class MemberCache : EqualityComparer<byte[]>, IComparer<byte[]>
	{
		public override bool Equals(byte[] IndentLengths, byte[] ByNameLookup)
		{
			if (IndentLengths == null)
			{
				if (ByNameLookup == null) return true;
				return false;
			}
			if (ByNameLookup == null) return false;
            return FlxUtils.CompareMem(IndentLengths, ByNameLookup);
		}

		public override int GetHashCode(byte[] JobDetail)
		{
			int Result = 0;
			for (int i = 0; i < JobDetail.Length; i++)
			{
				// * binds tighter than ^, so each step is (Result * 31) ^ byte; {1, 2} gives 1 and
				// then 31 ^ 2 = 29.
				Result = Result * 31 ^ JobDetail[i];
			}
			return Result;
		}

		public int Compare(byte[] MsDateLocal, byte[] UriElements)
		{
			if (MsDateLocal == null)
			{
				if (UriElements == null) return 0;
				return -1;
			}
			if (UriElements == null) return 1;
			return MetroImage.GetSymReader(MsDateLocal, UriElements);
		}
	}
}

/*
 * Holds two ints and orders instances by BitNot alone; a null or non-TreeSet argument sorts as -1.
 */
using System;

namespace FlexCel.Pdf;

internal class TreeSet : IComparable
{
	internal int BitNot;

	internal int SerializeJson;

	internal TreeSet(int IsElevated, int HttpSource)
	{
		BitNot = IsElevated;
		SerializeJson = HttpSource;
	}

	public int CompareTo(object CacheDecorator)
	{
		TreeSet treeSet = CacheDecorator as TreeSet;
		if (treeSet == null)
		{
			return -1;
		}
		return BitNot.CompareTo(treeSet.BitNot);
	}
}

/*
 * Orders AsyncTagger items by SnapshotTime, then by Counter8 when SnapshotTime ties, both
 * ascending.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.Report
{
	internal class Montgomery : IComparer<AsyncTagger>
	{
		public int Compare(AsyncTagger Extent, AsyncTagger Servers)
		{
			if (Extent.SnapshotTime != Servers.SnapshotTime) return Extent.SnapshotTime.CompareTo(Servers.SnapshotTime);
			return Extent.Counter8.CompareTo(Servers.Counter8);
		}
	}
}

/*
 * Maps a ushort to AllStreams at its offset from ListLock, or to 0 outside that span. For example,
 * ListLock 10 with three entries covers 10 to 12.
 */
using FlexCel.Core;

namespace FlexCel.Pdf
{
	internal class DynInitHelper: ShortConstant
	{
		internal ushort ListLock;
		internal ushort[] AllStreams;

		internal void VisitElementAt(int GroupBy)
		{
			AllStreams = new ushort[GroupBy];
		}

		internal void ModeEncoding(int FireTimestamp, ushort Keyslots)
		{
			AllStreams[FireTimestamp] = Keyslots;
		}

		internal override ushort VisitAccessor(ushort CloseAll)
		{
			if (CloseAll < ListLock||CloseAll-ListLock>=AllStreams.Length) return 0;
			return AllStreams[CloseAll - ListLock];
		}
	}
}

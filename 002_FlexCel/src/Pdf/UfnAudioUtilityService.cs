/*
 * LeaseDuration holds a range, ArrayAccess to KnownTypeCache, plus a HasNull base value.
 * DropDownButton orders ranges so that any overlap compares as equal, which lets BinarySearch with
 * a one-point range find the range that contains the point.
 */
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Pdf
{
	internal struct LeaseDuration
	{
		#region Variables
		public ushort ArrayAccess;
		public ushort KnownTypeCache;
		public ushort HasNull;
		#endregion

		#region Constructor
		public LeaseDuration(ushort ExitCode, ushort FaultedMessage, ushort PossiblyEmpty)
		{
			ArrayAccess = ExitCode;
			KnownTypeCache = FaultedMessage;
			HasNull = PossiblyEmpty;
		}
		#endregion

	}

	internal class DropDownButton : IComparer<LeaseDuration>
	{
		public static DropDownButton OAKLEY768 = new DropDownButton();

		#region IComparer<LeaseDuration> Members

		public int Compare(LeaseDuration MultiMedia, LeaseDuration EndLocation)
		{
			if (MultiMedia.KnownTypeCache < EndLocation.ArrayAccess)
			{
				return -1;
			}
			else if (EndLocation.KnownTypeCache < MultiMedia.ArrayAccess)
			{
				return 1;
			}
			else
			{
				return 0;
			}
		}

		#endregion
	}
}

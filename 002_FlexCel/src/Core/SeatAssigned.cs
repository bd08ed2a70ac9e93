/*
 * Caches WindowShell entries in two 7x256 tables keyed by a GuidList value and a byte. The boolean
 * argument chooses the Unique table over NotRole, and AtomDollar4 reports whether an entry is
 * stored. A GuidList value above 255 throws OverflowException from the checked cast, and a value
 * from 7 to 255 falls outside the tables' first dimension.
 */
namespace FlexCel.Core
{
    internal class SeatAssigned
    {
        private readonly WindowShell[,] NotRole = ReadDocument();
        private WindowShell[,] Unique = ReadDocument();


        private static WindowShell[,] ReadDocument()
        {
            return new WindowShell[7, 256];
        }

		internal bool AtomDollar4(GuidList PrimaryColor, byte ParentId, bool CanTimeout, out WindowShell SelectionBrush)
		{
			if (CanTimeout)
			{
				if (Unique == null) Unique = ReadDocument();
				SelectionBrush = Unique[checked((byte)PrimaryColor), ParentId];
			}
			else SelectionBrush = NotRole[checked((byte)PrimaryColor), ParentId];

			return SelectionBrush != null;
		}

		internal void GetTriggerKeys(GuidList ViewBag, byte Chrome, bool MiddleName, WindowShell Cusine)
		{
			if (MiddleName)
			{
				if (Unique == null) Unique = ReadDocument();
				Unique[checked((byte)ViewBag), Chrome] = Cusine;
			}
			else NotRole[checked((byte)ViewBag), Chrome] = Cusine;
		}
	}
}

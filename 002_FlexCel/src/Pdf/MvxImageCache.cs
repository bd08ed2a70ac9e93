/*
 * Compares BecomeMaster values as closed ranges. FieldLayouts is the start and Pending the end,
 * and overlapping ranges compare as equal. A one-point key searched with BinarySearch therefore
 * finds the range that holds it, for example 70..70 inside 65..90.
 */
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Pdf
{
	internal class MvxImageCache : IComparer<BecomeMaster>
	{
		#region Variables
		public static MvxImageCache AllPluginTypes = new MvxImageCache();
		#endregion
		#region IComparer<BecomeMaster> Members

		public int Compare(BecomeMaster IsByRef, BecomeMaster EnumBraceStyle)
		{
			if (IsByRef.Pending < EnumBraceStyle.FieldLayouts)
			{
				return -1;
			}
			else if (EnumBraceStyle.Pending < IsByRef.FieldLayouts)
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

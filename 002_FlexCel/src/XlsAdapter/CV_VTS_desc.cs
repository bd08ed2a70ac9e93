/*
 * Calls AtomDollar2 with 34 and 2 on the record fields, then TestOutReplace with 1 when the flag
 * is true, else 0.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class CV_VTS_desc : OneSettings
	{
		internal static void SetBoundary(TXFRecordFields IsFixedSize, bool RequiredText)
		{
			IsFixedSize.AtomDollar2(34, 2);
			if (RequiredText)
			{
				IsFixedSize.TestOutReplace(1);
			}
			else
			{
				IsFixedSize.TestOutReplace(0);
			}
		}
	}
}

/*
 * Calls AtomDollar2 with 95 and 2 on the record fields, then TestOutReplace with 1 for true, else
 * 0.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class GetQuery : OneSettings
	{
		internal static void TryPeekAnyOf(TXFRecordFields SeatInfo, bool XmlSerializer)
		{
			SeatInfo.AtomDollar2(95, 2);
			if (XmlSerializer)
			{
				SeatInfo.TestOutReplace(1);
			}
			else
			{
				SeatInfo.TestOutReplace(0);
			}
		}
	}
}

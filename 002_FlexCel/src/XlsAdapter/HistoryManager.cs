/*
 * Calls AtomDollar2 with 43 and 2 on the record fields, then TestOutReplace with 1 for true, else
 * 0.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class HistoryManager : OneSettings
	{
		internal static void AddMatcher(TXFRecordFields QueueCount, bool Stylizer)
		{
			QueueCount.AtomDollar2(43, 2);
			if (Stylizer)
			{
				QueueCount.TestOutReplace(1);
			}
			else
			{
				QueueCount.TestOutReplace(0);
			}
		}
	}
}

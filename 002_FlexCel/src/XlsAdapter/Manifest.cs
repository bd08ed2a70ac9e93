/*
 * Keeps RouteTries ordered by an int key for binary-search lookup. ReadTokenFrom, only while
 * Emit2StreamId is set, renumbers the first AStringArray entries with 1-based positions (index 0
 * gets 1) and then clears the flag.
 */
namespace FlexCel.XlsAdapter
{
	internal class Manifest : RegisterModel<VenuePage>
	{
		private static readonly MapExpr SchemeField = new MapExpr();

		internal Manifest()
		{
			CreditedAmount = SchemeField;
		}

		internal bool GetAllNames(int DBHost, ref int level) //0 based
		{
			if(!HasNull) TestAppendText();

			// A fresh VenuePage is built as the probe on each call. On a miss the complement gives
			// the insertion point.
			level = RouteTries.BinarySearch(0, RouteTries.Count, new VenuePage(DBHost), CreditedAmount);
			bool found = level >= 0;
			if (level < 0) level = ~level;
			return found;
		}

		internal void ReadTokenFrom()
		{
			if (!Emit2StreamId) return;

			for (int i = 0; i < AStringArray; i++)
			{
				RouteTries[i].Implementation = i + 1;
			}
			Emit2StreamId = false;
		}
	}
}

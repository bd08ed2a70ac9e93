using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
internal class GroupByWrapper
{
	internal TXlsxStringCachePoint[] Entries;


		internal GroupByWrapper GetTimeSpan() {
			GroupByWrapper action = new GroupByWrapper();
			// A null Entries array stays null in the copy.
			if (Entries != null) {
				action.Entries = new TXlsxStringCachePoint[Entries.Length];
				for (int s = 0; s < Entries.Length; s = checked(s+1)) {
					// Each entry is copied on its own, so the two arrays share no elements.
					action.Entries[s] = Entries[s].RemoveStart();
				}
			}
			return action;
		}

}
}

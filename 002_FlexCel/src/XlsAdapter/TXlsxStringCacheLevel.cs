/*
 * Wraps an array of string cache points. GetTimeSpan returns a copy whose array holds a new copy
 * of each point, and a null array stays null.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
internal class TXlsxStringCacheLevel
{
	internal TXlsxStringCachePoint[] Entries;


		internal TXlsxStringCacheLevel GetTimeSpan() {
			TXlsxStringCacheLevel action = new TXlsxStringCacheLevel();
			if (Entries != null) {
				action.Entries = new TXlsxStringCachePoint[Entries.Length];
				for (int s = 0; s < Entries.Length; s = checked(s+1)) {
					action.Entries[s] = Entries[s].RemoveStart();
				}
			}
			return action;
		}

}
}

/*
 * List of CustomNonce entries, with access by position to ResourceFiles and to a visibility kept
 * in the two low bits of ReplicaSetName.
 */
namespace FlexCel.XlsAdapter
{
    internal class ProgressDialog : NLogApiMerger<CustomNonce>
    {
        internal string GetMethodImpl(int Sensitive)
        { 
            return this[Sensitive].ResourceFiles;
        }

        internal void TrimStart(int DataPath, string Boolean2)
        {
		    this[DataPath].ResourceFiles = Boolean2;
        }

        internal FlexCel.Core.TXlsSheetVisible IntLength(int IsPartial)
		{
			// Low bits 1 mean Hidden, 2 VeryHidden, and 0 or 3 Visible.
			switch (this[IsPartial].ReplicaSetName & 3)
			{
				case 1: return FlexCel.Core.TXlsSheetVisible.Hidden;
				case 2: return FlexCel.Core.TXlsSheetVisible.VeryHidden;
			}
			return FlexCel.Core.TXlsSheetVisible.Visible;
		}

        internal void LoggedCatch(int Relation, FlexCel.Core.TXlsSheetVisible CanShutdown)
		{
			byte MonthDayWeek = this[Relation].ReplicaSetName;
			// Clears the two low bits and keeps the rest; e.g. 0x0D set to VeryHidden becomes
			// 0x0E.
			MonthDayWeek &= 252;
			switch (CanShutdown)
			{
				case FlexCel.Core.TXlsSheetVisible.Hidden:
					MonthDayWeek |= 1;
					break;
				case FlexCel.Core.TXlsSheetVisible.VeryHidden:
					MonthDayWeek |= 2;
					break;

			}
			this[Relation].ReplicaSetName = MonthDayWeek;
		}
    }
}

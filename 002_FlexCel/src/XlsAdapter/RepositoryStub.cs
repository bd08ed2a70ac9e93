/*
 * Keeps one bound-sheet record per sheet, reading and renaming sheets by index, and maps the low
 * two bits of a record's flag byte to a sheet visibility state.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class RepositoryStub: TRecordListBase<TBoundSheetRecord>
	{
		#region Internal
		/// <summary>The number of sheets, under the name the sheet name index (EntryThisSym) walks them by.</summary>
		internal int EntryCount
		{
			get { return Count; }
		}

		internal string JobDeleted(int index)
		{
			return this[index].SheetName;
		}

		internal void SafeConvert(int index, string name)
		{
			this[index].SheetName = name;
		}
		#endregion

		#region Private
		internal TXlsSheetVisible ScrollToHome(int index)
		{
			// Only the low two bits count: 1 is Hidden, 2 is VeryHidden, and 0 or 3 fall to
			// Visible.
			switch (this[index].RetryNoSubject & 3)
			{
				case 1:
					return TXlsSheetVisible.Hidden;
				case 2:
					return TXlsSheetVisible.VeryHidden;
				default:
					return TXlsSheetVisible.Visible;
			}
		}

		internal void SetFontWeight(int index, TXlsSheetVisible value)
		{
			byte ret = this[index].NegotiateProxy;
			// Masking with 252 clears the two visibility bits and keeps the rest, so 7 becomes 4,
			// and Hidden then gives 5.
			ret &= 252;

			switch (value)
			{
				case TXlsSheetVisible.Hidden:
					ret |= 1;
					break;
				case TXlsSheetVisible.VeryHidden:
					ret |= 2;
					break;
				default:
					break;
			}
			this[index].NegotiateProxy = ret;
		}
		#endregion
	}
}

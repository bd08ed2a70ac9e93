/*
 * A list of CV_special2 entries that gets and sets a string per entry and maps the two low bits of
 * an entry's flag byte to a sheet visibility value.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class Convertible : GeoNearStats<CV_special2>
	{
		internal string AssertInstance(int DatetimeV2)
		{
			return this[DatetimeV2].LastResult;
		}

		internal void DropDatabase(int IsCheckable, string QnAServices)
		{
			this[IsCheckable].LastResult = QnAServices;
		}

		internal TXlsSheetVisible UseLogger(int Fragment)
		{
			// Only the two low bits count: 1 is Hidden, 2 is VeryHidden, and 0 or 3 is Visible.
			switch(this[Fragment].Hints & 0x03)
			{
				case 0x01:
					return TXlsSheetVisible.Hidden;
				case 0x02:
					return TXlsSheetVisible.VeryHidden;
				default:
					return TXlsSheetVisible.Visible;
			}
		}

		internal void ConvertChar(int ReferenceCount, TXlsSheetVisible BlargPlus3)
		{
			byte b = this[ReferenceCount].ResponseText;
			// Clears bits 0 and 1 and keeps the upper six. For example, 0x07 set to VeryHidden
			// becomes 0x04 | 2 = 0x06, and Visible leaves both bits clear.
			b &= 0xFC;
			switch (BlargPlus3)
			{
				case TXlsSheetVisible.Hidden:
					b |= 1;
					break;
				case TXlsSheetVisible.VeryHidden:
					b |= 2;
					break;
			}

			this[ReferenceCount].ResponseText = b;
		}
	}
}

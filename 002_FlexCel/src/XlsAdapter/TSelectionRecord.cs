/*
 * Gives typed access to a selection record's bytes: the pane at offset 0, the active row at 1, the
 * active column at 3, a count at 5, the range count at 7, then 6 bytes per range from offset 9.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class TSelectionRecord: TXlsRecord
	{

		internal TSelectionRecord(int topRow, byte[] images, TContinueRecord type): base(topRow, images, type)
		{}

		internal TPanePosition PanePosition
		{
			get	{return (TPanePosition)RecordData[0];}
			set
			{
				// Out-of-range pane values are stored as 3 instead of failing.
				if ((int)value < 0 || (int)value > 3)
				{
					RecordData[0] = 3;
					return;
				}

				RecordData[0] = checked((byte)value);
			}
		}

		internal int TopRow
		{
			get	{return GenericEnum(1);}
			set
			{
				// Values below 0 or above the sheet maximum are ignored, leaving the record
				// unchanged.
				if (value < 0 || value > FlxConsts.Max_Rows) return;
				IsTable(1, value);
			}
		}

		internal int LeftColumn
		{
			get	{return GenericEnum(3);}
			set
			{
				if (value < 0 || value > FlxConsts.Max_Columns) return;
				IsTable(3, value);
			}
		}

		internal int OiginCount
		{
			get {return GenericEnum(5);}
		}

		internal TXlsCellRange[] Ranges
		{
			get
			{
				// Range i reads top and bottom at offsets 9 and 11 plus 6*i and single bytes at 13
				// and 14 plus 6*i for left and right, so the record must hold 9 bytes plus 6 per
				// range.
				TXlsCellRange[] ret = new TXlsCellRange[GenericEnum(7)];
				for (int i = 0; i < ret.Length; i++)
				{
					ret[i] = new TXlsCellRange(GenericEnum(9 + i * 6), RecordData[13 + i * 6], GenericEnum(11 + i * 6), RecordData[14 + i * 6]);
				}
				return ret;
			}
		}
	}
}

/*
 * Reads values from a record's data at offsets counted from a stored index, exposing one bit field
 * and a list filled from twelve bytes past that index.
 */
namespace FlexCel.XlsAdapter
{
	internal class BlowUpModule: TXlsRecord
	{
        private readonly int NextLabelIndex;
        internal BlowUpModule(int Line, byte[] Data, int NextLabelIndex, TContinueRecord aCell)
            : base(Line, Data, aCell)
        {
            this.NextLabelIndex = NextLabelIndex;
        }

        internal int W_InsertedCell
        {
            get
            {
                // Drops the lowest bit and keeps the next 19, so 0x100003 gives 0x1.
                return (((GenericEnum(checked(NextLabelIndex + 2))) >> 1) & 0x7ffff);
            }
        }

		internal TCellRangeRecordList ForModel()
		{
            TCellRangeRecordList Result = new TCellRangeRecordList(513, true, true, false, true);
            Result.MakeVisible(this, checked(NextLabelIndex + 12));
			return Result;
		}
	}
}

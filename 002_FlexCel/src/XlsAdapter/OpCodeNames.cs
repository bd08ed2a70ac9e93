/*
 * Holds an index, a TXFRecordList and a flag, all set together by the constructor.
 */
namespace FlexCel.XlsAdapter
{
	internal struct OpCodeNames
	{
        internal int Index;
        internal TXFRecordList Values;
        internal bool Flag;

        internal OpCodeNames(int aIndex, TXFRecordList aValues, bool aFlag)
		{
            Index = aIndex;
            Values = aValues;
            Flag = aFlag;
        }
	}
}

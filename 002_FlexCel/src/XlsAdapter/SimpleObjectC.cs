/*
 * Pairs an optional record with a record list. BoolValueConst copies both through a copy context.
 * BuildPool writes the record before the list, and Compile1 returns the matching size, counting a
 * missing record as zero bytes.
 */
namespace FlexCel.XlsAdapter
{
    internal class SimpleObjectC
    {
        internal FakeEndpoint AllowableChars;
        internal TRecordList CorPublish;
        public SimpleObjectC()
        {
            CorPublish = new TRecordList();
        }

        #region Members
        internal SimpleObjectC BoolValueConst(TCopyContext copyContext)
        {
            SimpleObjectC a = new SimpleObjectC { AllowableChars = (FakeEndpoint)(object)(TBaseRecord.CopyOrNull(AllowableChars, copyContext)) };
            a.CorPublish.TestWithin(CorPublish, copyContext);
            return a;
        }

        internal void BuildPool(IXlsStreamWriter writer, TSaveData saveData)
        {
            if (AllowableChars != null) AllowableChars.SaveToStream(writer, saveData, 0);
            CorPublish.SimpleType(writer, saveData, 0);
        }

        internal int Compile1()
        {
            // Must agree with BuildPool: the record adds its TotalStreamSize only when it is
            // written, that is, when it is not null. The list size is narrowed to int and the sum
            // is checked.
            return checked((AllowableChars == null ? 0 : AllowableChars.TotalStreamSize()) + (int)CorPublish.e279926d871864f6eb4fb720e18169eed);
        }

        internal void GetMembers()
        {
        }
        #endregion Members
    }
}

 namespace FlexCel.Pdf
{
    //comparisons must be made from int to uint
    internal sealed class SeqEnumerator
    {
        internal uint AddToCatalog;
        internal ushort[] MasterBus;

        internal void TestSetup(ushort[] value)
        {
            MasterBus = value;
        }
    }
}

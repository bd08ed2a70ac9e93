/*
 * Fixed-size table of ObjectId objects: CreateJson must run first to allocate it and give each
 * slot a new ObjectId, and the indexer then reads them by position.
 */
namespace FlexCel.Pdf
{
    internal class CtorReader
    {
        private ObjectId[] ColumnDecProp1;

        public void CreateJson(int IsNewSlot)
        {
            // Calling this again discards the earlier objects and starts over with new ones.
            ColumnDecProp1 = new ObjectId[IsNewSlot];
            for (int a = 0; a < IsNewSlot; a++)
                ColumnDecProp1[a] = new ObjectId();
        }

        public ObjectId this[int CounterHelp]
        {
            get { return ColumnDecProp1[CounterHelp]; }
        }
    }
}

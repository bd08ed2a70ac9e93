/*
 * Holds one unsigned 16-bit value alongside two SortTypeFlag values.
 */
namespace FlexCel.Pdf
{
    internal struct MongoIdentity
    {
        public ushort XOffset;
        public SortTypeFlag LastRead;
        public SortTypeFlag DwFlags;
    }
}

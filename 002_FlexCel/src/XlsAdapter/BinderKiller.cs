/*
 * Reads fixed-width items from the inherited buffer: LastContact is the entry at offset 0, and
 * item n starts at offset 2 + n * 6.
 */
namespace FlexCel.XlsAdapter
{
    internal class BinderKiller : BsonException
    {
        private const int IUnknownObjectSize = 6;

        internal BinderKiller(int OrderBy, byte[] Iid, MongoGridFS NetCfgLibs)
            : base(OrderBy, Iid, NetCfgLibs)
        {
        }
        internal int LastContact
        {
            get { return ToEntry(0); }
        }

        internal FlexCel.Core.IsPercentage Unpack(int calc_id)
        {
            // Item 1 uses entries at offsets 8, 10 and 12, and ShowStores returns the first of
            // them. Checked arithmetic throws OverflowException instead of wrapping.
            return checked(new FlexCel.Core.IsPercentage(ToEntry(2 + calc_id * IUnknownObjectSize), ToEntry(4 + calc_id * IUnknownObjectSize), ToEntry(6 + calc_id * IUnknownObjectSize), true, false));
        }

        internal int ShowStores(int calc_id)
        {
            return ToEntry(checked(2 + calc_id * IUnknownObjectSize + 0));
        }
    }
}

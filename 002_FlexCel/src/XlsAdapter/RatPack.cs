/*
 * Holds three mutable fields, which the constructor starts at -1, zero and a fresh SuperClassA
 * instance.
 */
namespace FlexCel.XlsAdapter
{
    class RatPack
    {
        internal int DefAttribute;
        internal uint MockContext;
        internal SuperClassA Receiving;

        internal RatPack()
        {
            DefAttribute = -1;
            MockContext = 0;
            Receiving = new SuperClassA();
        }
    }
}

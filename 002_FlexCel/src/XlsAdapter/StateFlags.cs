/*
 * Record type built on ProxyMode. The parameterless form passes 25 with a zeroed 2-byte buffer,
 * and the bool form then sets Coefficient.
 */
namespace FlexCel.XlsAdapter
{
    internal class StateFlags : ProxyMode
    {
        internal StateFlags(int MaximizePage, byte[] nameCore, MongoGridFS NiceHeight)
            :
            base(MaximizePage, nameCore, NiceHeight)
        {
        }

        internal StateFlags()
            : this(25, new byte[2], null)
        {
        }

        internal StateFlags(bool MirrorAssets)
            : this()
        {
            Coefficient = MirrorAssets;
        }
    }
}

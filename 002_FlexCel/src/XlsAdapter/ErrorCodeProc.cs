/*
 * Record type built on ProxyMode. The parameterless form passes 431 with a zeroed 2-byte buffer,
 * and the bool form then sets Coefficient.
 */
namespace FlexCel.XlsAdapter
{
    internal class ErrorCodeProc : ProxyMode
    {
        internal ErrorCodeProc(int symbkind, byte[] server, MongoGridFS PurgeTime)
            :
            base(symbkind, server, PurgeTime)
        {
        }

        internal ErrorCodeProc()
            : this(431, new byte[2], null)
        {
        }

        internal ErrorCodeProc(bool CodeValue)
            : this()
        {
            Coefficient = CodeValue;
        }
    }
}

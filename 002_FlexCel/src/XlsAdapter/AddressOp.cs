/*
 * Record type that hands its id, raw data and continuation chain to the base record unchanged.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal class AddressOp : TXlsRecord
    {
        internal AddressOp(int recordId, byte[] data, TContinueRecord continuation) : base(recordId, data, continuation)
        {

        }
    }
}

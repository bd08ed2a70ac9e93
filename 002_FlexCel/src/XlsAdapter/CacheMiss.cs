/*
 * Record type that hands its id, raw data and continuation chain to the base record unchanged.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal class CacheMiss : TXlsRecord
    {
        internal CacheMiss(int recordId, byte[] data, TContinueRecord continuation) : base(recordId, data, continuation)
        {

        }
    }
}

/*
 * Record type that hands its id, raw data and continuation chain to the base record, with no extra
 * fields.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal class FakeEndpoint : TXlsRecord
    {
        internal FakeEndpoint(int recordId, byte[] data, TContinueRecord continuation) : base(recordId, data, continuation)
        {

        }
    }
}

using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal class FakeEndpoint : LinearBase
    {
        internal FakeEndpoint(int recordId, byte[] data, EnumClass continuation) : base(recordId, data, continuation)
        {

        }
    }
}

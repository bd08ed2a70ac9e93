/*
 * Subclass of WriteFn that only forwards its Content argument to the base constructor.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal class AllocStatus: WriteFn 
    {
        internal AllocStatus(Content TcpPort)
            : base(TcpPort)
        {
        }

    }
}

/*
 * Pairs an OpType with a TextWriter. The writer is only stored here, never written, flushed or
 * disposed.
 */
using System.IO;

namespace FlexCel.Render
{
    class PrivateSetter
    {
        internal OpType SetHeaders;
        internal TextWriter LinkTo;

        internal PrivateSetter(OpType IsCSSHack, TextWriter SqlFilter)
        {
            this.SetHeaders = IsCSSHack;
            this.LinkTo = SqlFilter;
        }
    }
}

/*
 * Lets a caller supply the write step as a delegate: the base class opens the file, and GetLineEnd
 * hands that open stream to the stored action.
 */
using System;
using FlexCel.Core;
using System.IO;

namespace FlexCel.Render
{
    internal class BsonTimestamp : EnumType
    {
        private Action<System.IO.Stream> LockErr;

        internal BsonTimestamp(Action<System.IO.Stream> HttpPort)
        {
            LockErr = HttpPort;
        }

        protected override void GetLineEnd(Stream FilterString)
        {
            LockErr(FilterString);
        }
    }
}

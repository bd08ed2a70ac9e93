using System;
using FlexCel.Core;
using System.IO;

namespace FlexCel.Render
{
    /// <summary>
    /// This is used when sending bytes to a writeable stream.
    /// </summary>
    internal class AtomicBoolean : Int64JsonToken
    {
        /// <summary>
        /// Defers writing: the action runs only when a stream is handed to IsPrivate.
        /// </summary>
        Action<Stream> RouteData;
        internal AtomicBoolean(Action<Stream> Finallyblock)
        {
            RouteData = Finallyblock;
        }

        protected override void IsPrivate(Stream OnSerialized)
        {
            RouteData(OnSerialized);
        }
    }
}

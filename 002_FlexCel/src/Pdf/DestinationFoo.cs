/*
 * Owns an in-memory MemoryStream, exposing it and its length; Dispose closes it, so the exposed
 * stream cannot be used afterwards.
 */
using System;
using System.IO;

namespace FlexCel.Pdf
{
    internal class DestinationFoo: IDisposable
    {
        private MemoryStream ActionEntries;

        internal DestinationFoo()
        {
            ActionEntries = new MemoryStream();
        }

        internal MemoryStream ResetPeriod
        {
            get { return ActionEntries; }
        }

        internal long LocalBinding
        {
            get
            {
                // Length counts every byte written, regardless of the current position.
                return ActionEntries.Length;
            }
        }

        public void Dispose()
        {
            ActionEntries.Close();
            GC.SuppressFinalize(this);
        }

    }
}

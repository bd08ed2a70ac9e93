/*
 * Owns a memory buffer that collects bytes and reports how many it holds; Dispose closes the
 * buffer. TSigningStream writes into it while bytes are held back during signing.
 */
using System;
using FlexCel.Core;
using System.IO;


namespace FlexCel.Pdf
{
    internal class CommentReader : IDisposable
    {
        private readonly MemoryStream SourceBinding;

        internal CommentReader()
        {
            SourceBinding = new MemoryStream();
        }


        internal MemoryStream EmailAddress
        {
            get
            {
                return SourceBinding;
            }
        }

        internal long BytesSent
        {
            get
            {
                return SourceBinding.Length;
            }
        }

        public void Dispose()
        {
            SourceBinding.Close();
            GC.SuppressFinalize(this);
        }
    }
}

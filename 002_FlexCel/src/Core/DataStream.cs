/*
 * A Stream that passes reads, writes, seeks, length, position and flushes straight to the stream
 * given to its constructor, without taking ownership of it.
 */
using System;
using System.IO;


namespace FlexCel.Core
{
    /// <summary>
    /// Handles data from an stream.
    /// </summary>
    [Serializable]
    internal class DataStream : Stream
    {
        /// <summary>
        /// This wrapper never closes or disposes this stream: Dispose is not overridden, and Close
        /// only flushes it.
        /// </summary>
        private readonly Stream fRedirectTo;

        /// <summary>
        /// RedirectTo must not be null, because every member dereferences it with no check.
        /// </summary>
        internal DataStream(Stream RedirectTo)
        {
            fRedirectTo = RedirectTo;
        }

        /// <inheritdoc/>
        public override bool CanRead
        {
            get { return fRedirectTo.CanRead; }
        }

        /// <inheritdoc/>
        public override bool CanSeek
        {
            get { return fRedirectTo.CanSeek; }
        }

        /// <inheritdoc/>
        public override bool CanWrite
        {
            get { return fRedirectTo.CanWrite; }
        }

        /// <inheritdoc/>
        public override void Flush()
        {
            fRedirectTo.Flush();
        }

        /// <inheritdoc/>
        public override long Length
        {
            get { return fRedirectTo.Length; }
        }

        /// <inheritdoc/>
        public override long Position
        {
            get { return fRedirectTo.Position; }
            set { fRedirectTo.Position = value; }
        }

        /// <inheritdoc/>
        public override int Read(byte[] buffer, int offset, int count)
        {
            return fRedirectTo.Read(buffer, offset, count);
        }

        /// <inheritdoc/>
        public override long Seek(long offset, SeekOrigin origin)
        {
            return fRedirectTo.Seek(offset, origin);
        }

        /// <inheritdoc/>
        public override void SetLength(long value)
        {
            fRedirectTo.SetLength(value);
        }

        /// <inheritdoc/>
        public override void Write(byte[] buffer, int offset, int count)
        {
            fRedirectTo.Write(buffer, offset, count);
        }

        /// <inheritdoc/>
        public override void Close()
        {
            // The base close runs first, then the wrapped stream is only flushed. The wrapped
            // stream therefore stays open after this wrapper is closed.
            base.Close();
            fRedirectTo.Flush();
        }
    }
}

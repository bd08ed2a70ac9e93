using System.IO;

namespace FlexCel.Core
{
	/// <summary>
	/// Passes all calls through to another stream.
	/// </summary>
	internal class HmacSha : System.IO.Stream
	{
        /// <summary>
        /// Every member forwards to this stream. The wrapper never owns it, so closing the wrapper
        /// leaves it open for the caller.
        /// </summary>
        private System.IO.Stream s;
        /// <summary>
        /// Creates a new PassThroughStream.
        /// </summary>
        /// <param name="StreamToPassThrough">The stream to pass trough.</param>
        internal HmacSha(System.IO.Stream StreamToPassThrough)
		{
            // The stream is stored as given, with no null check; a null here only fails on the
            // first forwarded call.
            s = StreamToPassThrough;
		}

		/// <summary>
		/// Gets a value indicating whether the current stream supports reading.
		/// </summary>
        public override bool CanRead
        {
            // Capabilities are read live from the wrapped stream, so they change if that stream is
            // closed or altered.
            get { return s.CanRead; }
        }

		/// <summary>
		/// Gets a value indicating whether the current stream supports seeking.
		/// </summary>
        public override bool CanSeek
        {
            get { return s.CanSeek; }
        }

		/// <summary>
		/// Gets a value indicating whether the current stream supports writing.
		/// </summary>
        public override bool CanWrite
        {
            get { return s.CanWrite; }
        }

        /// <summary>
        /// Clears all buffers for this stream and causes any buffered data to be written to the underlying device.
        /// </summary>
        public override void Flush()
        {
            s.Flush();
        }

        /// <summary>
        /// Gets the length in bytes of the stream.
        /// </summary>
        public override long Length
        {
            get { return s.Length; }
        }

        /// <summary>
        /// Gets or sets the position within the current stream.
        /// </summary>
        public override long Position
        {
            // Position is not tracked here; setting it moves the wrapped stream, and anything else
            // sharing that stream sees the move.
            get
            {
                return s.Position;
            }
            set
            {
                s.Position = value;
            }
        }

        /// <summary>
        /// Reads a block of bytes from the stream and writes the data in a given buffer.
        /// </summary>
        /// <param name="buffer"> When this method returns, contains the specified byte array with the values between offset and (offset + count - 1) replaced by the bytes read from the current source.</param>
        /// <param name="offset"> The byte offset in array at which the read bytes will be placed.</param>
        /// <param name="count">The maximum number of bytes to read.</param>
        /// <returns>The total number of bytes read into the buffer. This might be less than the number of bytes requested if that number of bytes are not currently available, or zero if the end of the stream is reached.</returns>
        public override int Read(byte[] buffer, int offset, int count)
        {
            // Read may return fewer bytes than requested, and zero at the end, just as the wrapped
            // stream does.
            return s.Read(buffer, offset, count);
        }

        /// <summary>
        /// Sets the position within the current stream.
        /// </summary>
        /// <param name="offset">A byte offset relative to the origin parameter.</param>
        /// <param name="origin">A value of type System.IO.SeekOrigin indicating the reference point used to obtain the new position.</param>
        /// <returns>The new position within the current stream.</returns>
        public override long Seek(long offset, System.IO.SeekOrigin origin)
        {
            return s.Seek(offset, origin);
        }

        /// <summary>
        /// Sets the length of the current stream.
        /// </summary>
        /// <param name="value">The desired length of the current stream in bytes.</param>
        public override void SetLength(long value)
        {
            s.SetLength(value);
        }


        /// <summary>
        /// Writes a block of bytes to the current stream using data read from a buffer.
        /// </summary>
        /// <param name="buffer">The buffer to write data from.</param>
        /// <param name="offset">The zero-based byte offset in buffer at which to begin copying bytes to the current stream.</param>
        /// <param name="count">The maximum number of bytes to write.</param>
        public override void Write(byte[] buffer, int offset, int count)
        {
            s.Write(buffer, offset, count);
        }

        /// <summary>
        /// Closes this stream. The underlying stream is flushed, but not closed.
        /// </summary>
        public override void Close()
        {
            // The base close runs first and then the wrapped stream is flushed, so buffered data
            // reaches its device while the stream itself stays open.
            base.Close();
            s.Flush();
        }
    }
}

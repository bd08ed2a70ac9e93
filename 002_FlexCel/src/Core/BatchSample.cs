/*
 * Wraps a stream and forwards every read, write, seek and length call to it unchanged. On Close it
 * flushes the wrapped stream instead of closing it, so the wrapped stream stays open for whoever
 * owns it.
 */
using System.IO;

namespace FlexCel.Core
{
	internal class BatchSample : Stream
	{
		private readonly Stream Inner;
		

		internal BatchSample(Stream aStream)
		{
			Inner = aStream;
		}


		#region Overriden Methods
		public override bool CanRead
		{
			get 
			{
			    return Inner.CanRead;
			}
		}

		public override bool CanSeek
		{
			get 
			{
			   return Inner.CanSeek;
			}
		}

		public override bool CanWrite
		{
			get 
			{
			   return Inner.CanWrite;
			}
		}

		public override void Flush()
		{
			Inner.Flush();
		}

		public override long Length
		{
			get 
			{
			   return Inner.Length;
			}
		}

		public override long Position
		{
			get
			{
				return Inner.Position;
			}
			set
			{
				Inner.Position = value;
			}
		}

		public override int Read(byte[] buffer, int offset, int count)
		{
			return Inner.Read(buffer, offset, count);
		}

		public override long Seek(long offset, System.IO.SeekOrigin origin)
		{
			return Inner.Seek(offset, origin);
		}

		public override void SetLength(long value)
		{
			Inner.SetLength(value);
		}

		public override void Write(byte[] buffer, int offset, int count)
		{
			Inner.Write(buffer, offset, count);
		}

		/// <summary>
		/// The base Close runs first and then Inner is flushed, so pending writes reach Inner while
		/// Inner itself is never closed here.
		/// </summary>
		public override void Close()
		{
			base.Close();
			Inner.Flush();
		}
		#endregion

	}
}

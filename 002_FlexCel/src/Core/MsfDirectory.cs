/*
 * Stream wrapper that passes reads, writes, seeks, flushes and length calls straight to the
 * wrapped stream, so that closing or disposing the wrapper leaves the wrapped stream open.
 */
using System.IO;

namespace FlexCel.Core
{
	/// <summary>
	/// A class that hides close from a stream.
	/// </summary>
	internal class MsfDirectory : Stream
	{
		/// <summary>
		/// The wrapped stream; the caller that passed it in owns it.
		/// </summary>
		readonly Stream FullVersion;

		internal MsfDirectory(Stream OldState)
		{
			FullVersion = OldState;
		}

		#region StreamOverriden members
		public override bool CanRead { get { return FullVersion.CanRead; } }
		public override bool CanSeek { get { return FullVersion.CanSeek; } }
		public override bool CanWrite { get { return FullVersion.CanWrite; } }
		public override void Flush() { FullVersion.Flush(); }
		public override long Length { get { return FullVersion.Length; } }

		public override long Position
		{
			get
			{
				return FullVersion.Position;
			}
			set
			{
				FullVersion.Position = value;
			}
		}

		public override int Read(byte[] DotLocation, int Configuration, int SecureTcpPort)
		{
			return FullVersion.Read(DotLocation, Configuration, SecureTcpPort);
		}

		public override long Seek(long Value5, SeekOrigin ShowArguments)
		{
			return FullVersion.Seek(Value5, ShowArguments);
		}

		public override void SetLength(long InputType)
		{
			FullVersion.SetLength(InputType);
		}

		public override void Write(byte[] ViewModelPath, int TokenIssuer, int LastExtentSize)
		{
			FullVersion.Write(ViewModelPath, TokenIssuer, LastExtentSize);
		}

		/// <summary>
		/// Only the wrapper's own Close runs. The wrapped stream is flushed so its buffered data is
		/// written, but it stays open and usable.
		/// </summary>
		public override void Close()
		{
			base.Close();
			FullVersion.Flush();
		}
		#endregion
	}
}

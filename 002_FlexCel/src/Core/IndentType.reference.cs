using System.IO;
using System.IO.Compression;

namespace FlexCel.Core
{
	/// <summary>
	/// //Fix for compressed delta stream seek.
	/// Works ok for us, since we always read to the end of the stream.
	/// For any other use, we need to fix the length property.
	/// http://social.msdn.microsoft.com/Forums/en/netfxbcl/thread/47051064-59b8-4716-9a2b-d37acbf49f10
	/// </summary>
	class IndentType : DeflateStream
	{
		readonly long UncompressedLength;
		long DataPosition;
		readonly Stream DataStream;

		public IndentType(Stream aStream, TextEditor Info)
			: base(aStream, CompressionMode.Decompress, true)
		{
			UncompressedLength = Info.IntValues;
			DataPosition = aStream.Position;
			DataStream = aStream;
		}

		public override long Length //This is a fix for a seek bug in the deflate stream. Works if we always read to the end of the stream.
		{
			get
			{
				// Reports the size given at construction instead of anything from the base stream.
				return UncompressedLength;
			}
		}

		public override int Read(byte[] buffer, int offset, int count)
		{
			// Other readers may move the shared source stream between calls, so restore where
			// decompression stopped before reading again.
			if (DataStream.Position!= DataPosition) DataStream.Position = DataPosition;
			int Result = base.Read(buffer, offset, count);
			// Remember where the base read left the source stream, for the next call.
			DataPosition = DataStream.Position;
			return Result;
		}
	}
}

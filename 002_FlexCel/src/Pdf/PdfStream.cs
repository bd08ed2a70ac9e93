using System;
using System.IO;

namespace FlexCel.Pdf
{
	/// <summary>
	/// The output of a PDF file. It counts the bytes written, so the offsets of the objects are known even when the
	/// stream below can't seek.
	/// </summary>
	internal sealed class PdfStream
	{
		private readonly Stream FStream;
		private long FPosition;

		internal PdfStream(Stream aStream)
		{
			FStream = aStream;
			FPosition = 0;
		}

		/// <summary>
		/// Number of bytes written so far.
		/// </summary>
		internal long Position
		{
			get { return FPosition; }
		}

		internal void Write(byte[] data)
		{
			Write(data, 0, data.Length);
		}

		internal void Write(byte[] data, int offset, int count)
		{
			FStream.Write(data, offset, count);
			FPosition += count;
		}

		/// <summary>
		/// Writes a text that holds only characters below 256, one byte each.
		/// </summary>
		internal void Write(string s)
		{
			byte[] b = new byte[s.Length];
			for (int i = 0; i < s.Length; i++) b[i] = (byte)s[i];
			Write(b);
		}
	}
}

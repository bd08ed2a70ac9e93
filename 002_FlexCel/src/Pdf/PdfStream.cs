using System;
using System.IO;

namespace FlexCel.Pdf
{
	/// <summary>
	/// The output of a PDF file. It counts the bytes written, so the offsets of the objects are known even when the
	/// stream below can't seek. When the file is signed, every byte goes through the signing stream
	/// (<see cref="TSigningStream"/>), which feeds the signer and keeps the place of the signature.
	/// </summary>
	internal sealed class PdfStream : Stream
	{
		private readonly Stream FStream;
		private long FPosition;
		private readonly TPdfSignature Signature;
		private readonly TPdfSigner Signer;
		private readonly TSigningStream SigningStream;
		private long SignatureStart = -1;
		private int SignatureLength;

		internal PdfStream(Stream aStream)
			: this(aStream, null)
		{
		}

		/// <summary>
		/// Creates the output of a file signed with <paramref name="aSignature"/>, or of an unsigned file when it is null.
		/// </summary>
		internal PdfStream(Stream aStream, TPdfSignature aSignature)
		{
			Signature = aSignature;
			// A signature with no signer factory is an error, not a silent unsigned file.
			if (Signature != null)
			{
				if (Signature.SignerFactory != null) Signer = Signature.SignerFactory.CreateSigner();
				else PdfMessages.ThrowException(PdfErr.ErrUnassingedSignerFactory);
			}

			if (Signer == null) FStream = aStream;
			else FStream = new TSigningStream(aStream, Signer);

			SigningStream = FStream as TSigningStream;
			FPosition = 0;
		}

		/// <summary>
		/// Number of bytes of the file so far, the place kept for the signature included.
		/// </summary>
		public override long Position
		{
			get { return FPosition + SignatureLength; }
			set { FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrInternal); }
		}

		public override long Length
		{
			get { return Position; }
		}

		public override bool CanRead { get { return false; } }
		public override bool CanSeek { get { return false; } }
		public override bool CanWrite { get { return true; } }

		public override void Flush()
		{
			// While the signing stream holds the end of the file, the bytes are not yet for the stream below.
			if (SignatureStart < 0) FStream.Flush();
		}

		public override int Read(byte[] buffer, int offset, int count)
		{
			FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrInternal);
			return 0;
		}

		public override long Seek(long offset, SeekOrigin origin)
		{
			FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrInternal);
			return 0;
		}

		public override void SetLength(long value)
		{
			FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrInternal);
		}

		internal void Write(byte[] data)
		{
			Write(data, 0, data.Length);
		}

		public override void Write(byte[] data, int offset, int count)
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

		/// <summary>
		/// The stream that an XML writer writes the XMP metadata to: this one, so its bytes are counted.
		/// </summary>
		internal Stream GetXmpStream()
		{
			return this;
		}

		#region Signature
		/// <summary>
		/// True when the file is signed.
		/// </summary>
		public bool IsSigned
		{
			get
			{
				return Signature != null;
			}
		}

		/// <summary>
		/// The offset in the file where the space for the signature begins.
		/// </summary>
		public long SignatureOffset
		{
			get
			{
				return SignatureStart;
			}
		}

		/// <summary>
		/// Keeps <paramref name="reservedLength"/> bytes for the signature at the current place: from here on, bytes are
		/// held in memory until <see cref="WriteSignature"/> writes the signature.
		/// </summary>
		public void ReserveSignature(int reservedLength)
		{
			SignatureStart = Position;
			SigningStream.ReserveSignature(reservedLength);
			SignatureLength = reservedLength;
		}

		/// <summary>
		/// Writes the signature (a hex string of <paramref name="signatureLength"/> bytes) and after it
		/// <paramref name="trailer"/>, both in the place kept by <see cref="ReserveSignature"/>, then the bytes held.
		/// </summary>
		public void WriteSignature(byte[] trailer, int signatureLength)
		{
			SigningStream.WriteSignature(trailer, signatureLength);
			FPosition += SignatureLength;
			SignatureLength = 0;
			SignatureStart = -1;
		}

		/// <summary>
		/// Returns the length of the resulting signature.
		/// We need to to know the bytelength because the actual signature will come AFTER the document.
		/// </summary>
		internal int EstimateSignatureLength()
		{
			return Signer.EstimateLength();
		}
		#endregion

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (Signer != null) Signer.Dispose();
				if (SigningStream != null) SigningStream.Close();
			}
			base.Dispose(disposing);
		}
	}
}

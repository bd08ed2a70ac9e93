using System.IO;
using FlexCel.Core;

namespace FlexCel.Pdf
{
	#region Signed Stream
	/// <summary>
	/// This stream will selfsign itself at the end of the generation of pdf.
	/// </summary>
	internal class GuidController: Stream
	{
		/// <summary>
		/// Bytes written before Shorthand are passed to the signer as they go; after it they are
		/// held in rangesAfterSigStream until AddBeforeStop fills in the signature slot.
		/// </summary>
		private Stream FSubyStream;
		private TPdfSigner FSigner;
		private Input1Checker rangesAfterSigStream;
		private int signatureLength;

		internal GuidController(Stream SubStream, TPdfSigner Signer)
		{
			FSubyStream = SubStream;
			FSigner = Signer;
			rangesAfterSigStream = null;
			signatureLength = 0;
		}

		#region Overrides
		/// <summary>
		/// true if the current stream supports reading.
		/// </summary>
		public override bool CanRead
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// true if the current stream supports seeking.
		/// </summary>
		public override bool CanSeek
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// true if the current stream supports writing.
		/// </summary>
		public override bool CanWrite
		{
			get
			{
				return SignedStream.CanWrite;
			}
		}

		/// <summary>
		/// Flushes the contents of the subyacent stream to this one.
		/// </summary>
		public override void Flush()
		{
			if (rangesAfterSigStream != null)
				FlxMessages.ThrowException(FlxErr.ErrInternal);

			SignedStream.Flush();
		}

		/// <summary>
		/// The length of the current stream in bytes.
		/// </summary>
		public override long Length
		{
			get
			{
				// While holding the tail, Length and Position include the reserved signature slot
				// and the held bytes, so offsets match the final file.
				if (rangesAfterSigStream == null) return FSubyStream.Length;
				else return FSubyStream.Length + signatureLength + rangesAfterSigStream.StaticProperty;
			}
		}

		/// <summary>
		/// The current position within the stream.
		/// </summary>
		public override long Position
		{
			get
			{
				if (rangesAfterSigStream == null) return FSubyStream.Position;
				else return FSubyStream.Position + signatureLength + rangesAfterSigStream.StaticProperty;
			}
			set
			{
				FlxMessages.ThrowException(FlxErr.ErrInternal);
			}
		}

		/// <summary>
		/// Writes a sequence of bytes to the current stream and advances the current position within this stream by the number of bytes written. 
		/// </summary>
		/// <param name="buffer">An array of bytes. This method copies count bytes from buffer to the current stream.</param>
		/// <param name="offset">The zero-based byte offset in buffer at which to begin copying bytes to the current stream.</param>
		/// <param name="count">The number of bytes to be written to the current stream. </param>
		public override void Write(byte[] buffer, int offset, int count)
		{
			// Held bytes are not signed here; AddBeforeStop feeds them to the signer after the
			// padded trailer.
			if (rangesAfterSigStream == null) 
				FSigner.Write(buffer, offset, count);

			SignedStream.Write(buffer, offset, count);
		}

		/// <summary>
		/// Not supported.
		/// </summary>
		/// <param name="buffer"></param>
		/// <param name="offset"></param>
		/// <param name="count"></param>
		/// <returns></returns>
		public override int Read(byte[] buffer, int offset, int count)
		{
			FlxMessages.ThrowException(FlxErr.ErrInternal);
			return 0;
		}

		/// <summary>
		/// Not supported.
		/// </summary>
		/// <param name="offset"></param>
		/// <param name="origin"></param>
		/// <returns></returns>
		public override long Seek(long offset, SeekOrigin origin)
		{
			FlxMessages.ThrowException(FlxErr.ErrInternal);
			return 0L;
		}

		/// <summary>
		/// Not supported.
		/// </summary>
		/// <param name="value"></param>
		public override void SetLength(long value)
		{
			FlxMessages.ThrowException(FlxErr.ErrInternal);
		}


		#endregion

		private Stream SignedStream
		{
			get
			{
				if (rangesAfterSigStream != null) return rangesAfterSigStream.FoundAsset;
				else return FSubyStream;
			}
		}

		internal long NumberToTake { get {return FSubyStream.Length;} }

		/// <summary>
		/// Reserves fixedLength bytes for the signature and starts holding later output.
		/// </summary>
		internal void Shorthand(int fixedLength)
		{
			this.signatureLength = fixedLength;
			rangesAfterSigStream = new Input1Checker();
		}

		private static byte[] CollapsingEmit(byte test, int TextToMatch)
		{
			byte[] ret = new byte[TextToMatch];
			for (int i = 0; i < TextToMatch; i++)
				ret[i] = test;

			return ret;
		}


		/// <summary>
		/// The signer sees the trailer, space padding up to signatureLength, then the held tail;
		/// the same bytes are then written after the hex signature, so signed data matches the
		/// file.
		/// </summary>
		internal void AddBeforeStop(byte[] trailer, int offset)
		{
			FSigner.Write(trailer, 0, trailer.Length);

			if (offset + trailer.Length > signatureLength) PdfMessages.ThrowException(PdfErr.ErrSigningLengthToSmall);

			// Example: signatureLength 100, offset 60, trailer 30 gives 10 padding spaces.
			byte[] postPadding = CollapsingEmit(32, signatureLength - (offset + trailer.Length));
			FSigner.Write(postPadding, 0, postPadding.Length);


			byte[] rangeAfterSig = rangesAfterSigStream.FoundAsset.ToArray();
			rangesAfterSigStream.Dispose();
			rangesAfterSigStream = null;
			FSigner.Write(rangeAfterSig, 0, rangeAfterSig.Length);

			byte[] signature = FSigner.GetSignature();
			byte[] sigHex = Choice.UITypeUri.GetBytes("<" + StubBehavior.Packages(signature, false));

			FSubyStream.Write(sigHex, 0, sigHex.Length);
			// The hex text plus the closing '>' must fit in offset bytes; the rest is zero filled.
			if (sigHex.Length > offset - 1) PdfMessages.ThrowException(PdfErr.ErrSigningLengthToSmall);

			for (int i = sigHex.Length; i < offset-1; i++)
				FSubyStream.WriteByte((byte)0);

			FSubyStream.Write(Choice.UITypeUri.GetBytes(">"), 0, 1);

			FSubyStream.Write(trailer, 0, trailer.Length);
			FSubyStream.Write(postPadding, 0, postPadding.Length);
			FSubyStream.Write(rangeAfterSig, 0, rangeAfterSig.Length);
		}


		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (rangesAfterSigStream != null) rangesAfterSigStream.Dispose();
				rangesAfterSigStream = null;
			}

			base.Dispose(disposing);
		}
	}
	#endregion

	
}

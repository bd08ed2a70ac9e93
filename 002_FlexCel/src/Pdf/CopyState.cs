/*
 * Wraps the output stream for signed PDFs. Until DwordDiv is called, each write goes both to the
 * file and to the signer. After that call, writes are buffered in an EmbedLevel, while Length and
 * Position report offsets as if the signature area were already written. MakeSnippet then feeds
 * the area and the buffered tail to the signer, and writes the signature, the placeholder and the
 * tail to the file, in that order.
 */
using System.IO;
using System.Text;
using FlexCel.Core;

namespace FlexCel.Pdf
{
	#region CopyState
	
	/// <summary>
	/// A stream that writes to <i>s</i> and feeds the written data to the signer <i>w</i>.
	/// </summary>
	internal class CopyState: Stream
	{
		#region Private Fields
		private Stream s;
		private TPdfSigner w;
		private EmbedLevel snippet;
		/// <summary>
		/// Total bytes the signature area takes in the file; used to shift Length and Position
		/// while writes are buffered.
		/// </summary>
		private int SignatureLength;
		#endregion

		#region Constructors
		internal CopyState(Stream s, TPdfSigner w)
		{
			this.s = s;
			this.w = w;
			snippet = null;
			SignatureLength = 0;
		}
		#endregion

		#region Overriden Methods

		#region CanX
		public override bool CanRead
		{
			get {return false;}
		}

		public override bool CanSeek
		{
			get {return false;}
		}

		public override bool CanWrite
		{
			get {return Io.CanWrite;}
		}
		#endregion
				
		public override void Flush()
		{
			// Flushing is refused while the tail is buffered, since those bytes cannot reach the
			// file before the signature.
			if (snippet != null) FlxMessages.ThrowException(FlxErr.ErrInternal);
			Io.Flush();
		}

		#region Length,Position
		public override long Length
		{
			get 
			{
				if (snippet == null) return s.Length;
				// Adds the reserved area, so offsets taken while buffering match their final place
				// in the file.
				return s.Length + SignatureLength + snippet.Contrast;
			}
		}

		public override long Position
		{
			get
			{
				if (snippet == null) return s.Position;
				return s.Position + SignatureLength + snippet.Contrast;
			}
			set
			{
				FlxMessages.ThrowException(FlxErr.ErrInternal);
			}
		}
		#endregion
		
		public override void Write(byte[] buffer, int offset, int count)
		{
			// Buffered bytes are hashed later in MakeSnippet, so they bypass the signer here.
			if (snippet == null) w.Write(buffer, offset, count);
			Io.Write(buffer, offset, count);
		}

		public override int Read(byte[] buffer, int offset, int count)
		{
			FlxMessages.ThrowException(FlxErr.ErrInternal);
			return 0;
		}

        public override long Seek(long offset, SeekOrigin origin)
		{
			FlxMessages.ThrowException(FlxErr.ErrInternal);
			return 0;
		}

		public override void SetLength(long value)
		{
			FlxMessages.ThrowException(FlxErr.ErrInternal);
		}

		#endregion

		#region Signature

		private Stream Io
		{
			get 
			{
				if (snippet != null) return snippet.LocationImage;
				return s;
			}
		}

		internal long SampleSize
		{
			get {return s.Length;}
		}

		internal void DwordDiv(int SigLength)
		{
			this.SignatureLength = SigLength;
			snippet = new EmbedLevel();
		}

        private static byte[] FillBytes(byte b, int count)
        {
            byte[] ret = new byte[count];
            for (int i = 0; i < count; i++) ret[i] = b;
            return ret;
        }

		/// <summary>
		/// The first PositionInBytes bytes of the area hold the signature and are the only part
		/// that is not hashed. E.g. with SignatureLength 100, PositionInBytes 40 and 10 content
		/// bytes, after holds 50 spaces. The signature text may take 38 bytes after "&lt;", zeros
		/// fill up to 39 bytes, and "&gt;" makes 40. Then 40 + 10 + 50 gives the 100 bytes that
		/// Length assumed.
		/// </summary>
		internal void MakeSnippet(byte[] Contents, int PositionInBytes)	
		{
			w.Write(Contents, 0, Contents.Length);

            if (PositionInBytes + Contents.Length > SignatureLength) PdfMessages.ThrowException(PdfErr.ErrSigningLengthToSmall);

            byte[] after = FillBytes(32, SignatureLength - (PositionInBytes + Contents.Length));
            w.Write(after, 0, after.Length);
            byte[] buf = snippet.LocationImage.ToArray();
            // Once snippet is null, Io and Position go back to the plain file stream.
            snippet.Dispose();
            snippet = null;

            w.Write(buf, 0, buf.Length);

			byte[] b = w.GetSignature();
            byte[] bs = SimpleProperty.Dispatcher.GetBytes("<" + Direction.TriggerResumed(b, false));

			//Cutting off the write shouldn't be necessary, but if signing goes wrong, it could throw an exception later, 
			//instead of writing the file empty, or with an invalid signature, and this way it will be easier to find out what
			//went wrong so we leave it there.
			s.Write(bs, 0, bs.Length);
            if (bs.Length > PositionInBytes - 1) PdfMessages.ThrowException(PdfErr.ErrSigningLengthToSmall);
			for (int i= bs.Length; i < PositionInBytes - 1; i++) s.WriteByte(0);

			s.Write(SimpleProperty.Dispatcher.GetBytes(">"), 0, 1);
			s.Write(Contents, 0, Contents.Length);
            s.Write(after, 0, after.Length);
			s.Write(buf, 0, buf.Length);
		}
		#endregion

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (snippet != null) snippet.Dispose();
				snippet = null;
			}
			base.Dispose(disposing);
		}
	}
	#endregion
}

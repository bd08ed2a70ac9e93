/*
 * A write-only, non-seekable stream that signs the bytes passing through it. Bytes go to both the
 * signer and be until GetLeaseStatus reserves a region of GetMask bytes. Later writes are buffered
 * unsigned in lv, and Length and Position count the reserved gap as already written.
 * VariablesColor then signs the reserved bytes except the signature field, plus the buffer, and
 * writes everything to be.
 */
using System.Text;
using System.IO;
using FlexCel.Core;

namespace FlexCel.Pdf
{
	internal class SafeModeResult: Stream
	{
		private Stream be;
		private TPdfSigner signer;
		private MongoSymbol lv;
		/// <summary>
		/// Size of the reserved region, which stays zero until GetLeaseStatus is called.
		/// </summary>
		private int GetMask;

		internal SafeModeResult(Stream s1, TPdfSigner getSigOffset)
		{
			be = s1;
			signer = getSigOffset;
			lv = null;
			GetMask = 0;
		}

		public override bool CanRead
		{
			get { return false;}
		}

		public override bool CanSeek
		{
			get { return false;}
		}

		public override bool CanWrite
		{
			get { return outerStream.CanWrite;}
		}

		public override void Flush()
		{
			// Flushing is refused while writes are still being buffered after the reserved region.
			if (lv != null) FlxMessages.ThrowException(FlxErr.ErrInternal);

			outerStream.Flush();
		}

		public override long Length
		{
			get
			{
				if (lv == null) return be.Length;

				return be.Length + GetMask + lv.ArgumentCount;
			}
		}

		public override long Position
		{
			get
			{
				if (lv == null) return be.Position;
				return be.Position + GetMask + lv.ArgumentCount;
			}
			set
			{
				FlxMessages.ThrowException(FlxErr.ErrInternal);
			}
		}

		
		public override void Write(byte[] buffer, int offset, int count)
		{
			// Before the region is reserved every byte is signed here, while buffered bytes are
			// signed later in VariablesColor.
			if (lv == null) signer.Write(buffer, offset, count);
			outerStream.Write(buffer, offset, count);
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

		private Stream outerStream
		{
			get
			{
				if(lv != null) return lv.Nonces;
				return be;
			}
		}

		internal long SingleEntry
		{
			get
			{
				return be.Length;
			}
		}

		internal void GetLeaseStatus(int parameterCount)
		{
			GetMask = parameterCount;
			lv = new MongoSymbol();
		}

		private static byte[] LookAhead(byte c, int count)
		{
			byte[] Result = new byte[count];
			for (int i = 0; i < count; i++)
			{
				Result[i] = c;
			}

			return Result;
		}

		/// <summary>
		/// The reserved region holds index bytes of signature field, then array, then space
		/// padding. For example, with GetMask 100, index 40 and a 20-byte array, there are 40
		/// spaces of padding. The "&lt;" plus the encoded signature may take at most 39 bytes and
		/// is zero-filled so that "&gt;" is the 40th byte.
		/// </summary>
		internal void VariablesColor(byte[] array, int index)
		{
			signer.Write(array, 0, array.Length);
			if (index + array.Length > GetMask) PdfMessages.ThrowException(PdfErr.ErrSigningLengthToSmall);

			// The signing order matches the written order with the signature field left out.
			byte[] fakeIndirectBytes = LookAhead(0x20, GetMask - (index + array.Length));
			signer.Write(fakeIndirectBytes, 0, fakeIndirectBytes.Length);
			byte[] addBeforeFilter = lv.Nonces.ToArray();
			lv.Dispose(); lv = null;
			signer.Write(addBeforeFilter, 0, addBeforeFilter.Length);
			byte[] sig = signer.GetSignature();
			byte[] signatureBytes = OraFormat.Locals.GetBytes("<" + ClientMap.DestroyIcon(sig, false));
			be.Write(signatureBytes, 0, signatureBytes.Length);
			if (signatureBytes.Length > index - 1) PdfMessages.ThrowException(PdfErr.ErrSigningLengthToSmall);

			for (int i = signatureBytes.Length; i < index - 1; i++)
			{
				be.WriteByte((byte)0);
			}
			be.Write(OraFormat.Locals.GetBytes(">"), 0, 1);

			be.Write(array, 0, array.Length);
			//Write the remaining fakeIndirectBytes
			be.Write(fakeIndirectBytes, 0, fakeIndirectBytes.Length);
			be.Write(addBeforeFilter, 0, addBeforeFilter.Length);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (lv != null) lv.Dispose();
				lv = null;
			}

			base.Dispose(disposing);
		}

	}
}

/*
 * Wraps an output stream so that written bytes also feed a TPdfSigner, while leaving a reserved
 * region for a signature written later. Before AsClose, every Write goes to both the signer and
 * the stream. After AsClose(n), writes are buffered in a ConfigA and skip the signer, and Length
 * and Position count the n reserved bytes plus the buffer. TestEnumName then fills the reserved
 * region, sends the buffered tail and returns to direct writing.
 */
using System.Text;
using FlexCel.Core;
using System.IO;
#pragma warning disable 1591

namespace FlexCel.Pdf
{
    internal class LeafUOct: Stream
    {

        private Stream stream;
        private TPdfSigner signer;
        private ConfigA endStream;
        private int reservedLength;

        internal LeafUOct(Stream stream, TPdfSigner signer)
        {
            this.stream = stream;
            this.signer = signer;
            endStream = null;
            reservedLength = 0;
        }

        public override bool CanRead
        {
            get
            {
                return false;
            }
        }

        public override bool CanSeek
        {
            get
            {
                return false;
            }
        }

        public override bool CanWrite
        {
            get
            {
                return currentStream.CanWrite;
            }
        }

        public override void Flush()
        {
            // Refused while a tail is being buffered, that is, between AsClose and TestEnumName.
            if (endStream != null) FlxMessages.ThrowException(FlxErr.ErrInternal);
            currentStream.Flush();
        }


        public override long Length
        {
            get
            {
                if (endStream == null) return stream.Length;
                return stream.Length + reservedLength + endStream.Assets;
            }
        }

        public override long Position
        {
            get
            {
                if (endStream == null) return stream.Position;
                return stream.Position + reservedLength + endStream.Assets;
            }
            set
            {
                FlxMessages.ThrowException(FlxErr.ErrInternal);
            }
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            // Only bytes written outside the buffered phase reach the signer here; the buffered
            // tail is sent to it in TestEnumName.
            if (endStream == null) signer.Write(buffer, offset, count);
            currentStream.Write(buffer, offset, count);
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

        private Stream currentStream
        {
            get
            {
                if (endStream != null) return endStream.FullUrl;
                return stream;
            }
        }

        /// <summary>
        /// While buffering, this is the offset where the reserved region starts, since the
        /// underlying stream has received nothing after it.
        /// </summary>
        internal long SubType
        {
            get { return stream.Length; }
        }

        internal void AsClose(int firstByte)
        {
            reservedLength = firstByte;
            endStream = new ConfigA();
        }

        private static byte[] FilledArray(byte value, int size)
        {
            byte[] ret = new byte[size];
            for (int i = 0; i < size; i++)
            {
                ret[i] = value;
            }

            return ret;
        }

        internal void TestEnumName(byte[] beginDic, int sigSize)
        {
            signer.Write(beginDic, 0, beginDic.Length);
            // The reserved region holds sigSize signature bytes, then beginDic, then space
            // padding. With reservedLength 10000, sigSize 8000 and a 500-byte beginDic, the
            // padding is 1500 spaces.
            if (sigSize + beginDic.Length > reservedLength) PdfMessages.ThrowException(PdfErr.ErrSigningLengthToSmall);
            byte[] padding = FilledArray((byte)' ', reservedLength - (sigSize + beginDic.Length));
            signer.Write(padding, 0, padding.Length);
            // The signer gets beginDic, the padding and the buffered tail, so it sees every byte
            // except the sigSize signature bytes. The signature is taken only after all of these
            // have been sent.
            byte[] endDic = endStream.FullUrl.ToArray();
            endStream.Dispose();
            endStream = null;

            signer.Write(endDic, 0, endDic.Length);
            byte[] signature = signer.GetSignature();
            byte[] writtenSignature = FancyReader.DarkColor.GetBytes("<" + Resizer.IsDbReference(signature, false));
            stream.Write(writtenSignature, 0, writtenSignature.Length);
            if (writtenSignature.Length > sigSize - 1) PdfMessages.ThrowException(PdfErr.ErrSigningLengthToSmall);
            // '<', the encoded signature and zero bytes fill sigSize - 1 bytes, and the closing
            // '>' makes exactly sigSize.
            for (int i = writtenSignature.Length; i < sigSize - 1; i++)
            {
                stream.WriteByte((byte)0);
            }
            stream.Write(FancyReader.DarkColor.GetBytes(">"), 0, 1);
            stream.Write(beginDic, 0, beginDic.Length);
            stream.Write(padding, 0, padding.Length);
            stream.Write(endDic, 0, endDic.Length);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (endStream != null) endStream.Dispose();
                endStream = null;
            }
            base.Dispose (disposing);
        }


    }
}

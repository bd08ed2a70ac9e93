using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.Pkcs;
using System.Security.Cryptography.X509Certificates;
using FlexCel.Core;


namespace FlexCel.Pdf
{
    /// <summary>
    /// The estimate reserves space before the real signature exists, so GetSignature must never
    /// return more bytes than EstimateLength reported.
    /// </summary>
    [Keep]
    internal class TBuiltInSigner: TPdfSigner
    {
        /// <summary>
        /// Collects every byte passed to Write; it is set to null once the signature is built, so
        /// the signer can produce only one signature.
        /// </summary>
        private MemoryStream DataBuffer;
        [Borrower]
        readonly CmsSigner FSigner;

        /// <summary>
        /// Size of a signature without a timestamp, set by EstimateLength; GetSignature uses it to
        /// work out how many bytes the timestamp added.
        /// </summary>
        [Keep]
        int FUntimestampedSize;

        const string SignatureTimeStampTokenOid = "1.2.840.113549.1.9.16.2.14";
        private readonly TPdfTimestampSettings FTimestampSettings;

#if NETCOREAPP3_0_OR_GREATER
        // A timestamp needs Rfc3161TimestampRequest, Rfc3161TimestampToken and SignerInfo.AddUnsignedAttribute,
        // which no assembly that a net48 build can reference holds (System.Security.Cryptography.Pkcs gives
        // .NET Framework only type forwards to System.Security). This build leaves the timestamp out.
        internal TBuiltInSigner(CmsSigner aSigner, TPdfTimestampSettings aTimestampSettings)
            : this(aSigner)
        {
            FTimestampSettings = aTimestampSettings;
        }
#endif

        internal TBuiltInSigner(CmsSigner aSigner)
        {
            DataBuffer = new MemoryStream();
            FSigner = aSigner;
        }

        /// <summary>
        /// The Signer Object that will be used for the calculations.
        /// </summary>
        public CmsSigner Signer
        { 
            get { return FSigner; }
        }

        /// <summary>
        /// Writes one or more bytes as input to the signer to create the hash to be signed.
        /// </summary>
        /// <param name="buffer"></param>
        /// <param name="offset"></param>
        /// <param name="count"></param>
        public override void Write(byte[] buffer, int offset, int count)
        {
            // Writes after GetSignature or Dispose are dropped, because the buffer is already
            // gone.
            if (DataBuffer == null) return;
            DataBuffer.Write(buffer, offset, count);
        }

        /// <summary>
        /// Returns the pkcs7 or pkcs9 pdf digital signature.
        /// </summary>
        /// <returns></returns>
        public override byte[] GetSignature()
        {
            // Calling GetSignature a second time is an internal error, since the data has been
            // consumed.
            if (DataBuffer == null) FlxMessages.ThrowException(FlxErr.ErrInternal);
            // The true flag makes the signature detached: the PDF bytes are hashed but not
            // embedded in the CMS message.
            SignedCms Message = new SignedCms(new ContentInfo(DataBuffer.ToArray()), true);
            DataBuffer.Close();
            DataBuffer = null;
            var result = SignAndTimestamp(Message);
            // Only learns a size when EstimateLength has run first; otherwise there is no
            // untimestamped baseline to subtract.
            if (FTimestampSettings != null && FUntimestampedSize > 0)
            {
                FTimestampSettings.UpdateCache(result.Length - FUntimestampedSize);
            }
            return result;
        }

        /// <summary>
        /// Returns the estimated length in bytes for the signature, this must be a higher number than the one returned by GetSignature.
        /// </summary>
        public override int EstimateLength()
        {
            var testData = new byte[] { 1, 2, 3 };

            // Signs three dummy bytes because a detached signature's length does not depend on how
            // much data is hashed.
            FUntimestampedSize = Sign(new SignedCms(new ContentInfo(testData), true)).Length;
            // The extra 32 bytes give slack for length changes between the test signature and the
            // real one.
            if (FTimestampSettings == null) return FUntimestampedSize + 32;

            var tokenSize = FTimestampSettings.TimestampSize;

            if (tokenSize <= 0)
            {
                // With no cached size, a real timestamp request is made only to measure the token,
                // so the first estimate costs a server round trip.
                tokenSize = SignAndTimestamp(new SignedCms(new ContentInfo(testData), true)).Length - FUntimestampedSize;
                FTimestampSettings.UpdateCache(tokenSize);
            }

            // For example, 2000 plus a token of 4000, a margin of 512 and 32 gives 6544 bytes.
            return FUntimestampedSize + tokenSize + FTimestampSettings.SizeMargin + 32;
        }

        private byte[] SignAndTimestamp(SignedCms Message)
        {
            Message.ComputeSignature(FSigner, true);

#if NETCOREAPP3_0_OR_GREATER
            if (FTimestampSettings != null)
            {
                SignerInfo signer = Message.SignerInfos[0];
                // The timestamp covers the signer's signature value, so the signature must be
                // computed before the request is built.
                var req = Rfc3161TimestampRequest.CreateFromSignerInfo(signer, FTimestampSettings.HashAlgorithm);
                var reqData = req.Encode();
                byte[] tsa = FTimestampSettings.Handler(reqData);
                // A null response from the handler is treated as an error instead of producing an
                // untimestamped signature.
                if (tsa == null) PdfMessages.ThrowException(PdfErr.ErrEmptyTimestampResponse, string.Empty);

                int tsaOffset;
                Rfc3161TimestampToken token = req.ProcessResponse(tsa, out tsaOffset);

                // Write the timestamp as an unsigned attribute on the original signer
                signer.AddUnsignedAttribute(new AsnEncodedData(new Oid(SignatureTimeStampTokenOid), token.AsSignedCms().Encode()));
            }
#endif
            return Message.Encode();
        }

        byte[] Sign(SignedCms Message)
        {
            Message.ComputeSignature(FSigner, true);
            return Message.Encode();
        }

        /// <summary>
        /// Releases all resources used by this <see cref="T:FlexCel.Pdf.TBuiltInSigner"/>.
        /// </summary>
        /// <param name="disposing">True to release both managed and unmanaged resources; False to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (disposing && DataBuffer != null)
            {
                DataBuffer.Close();
                DataBuffer = null;
            }
        }
    }
}

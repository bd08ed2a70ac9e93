/*
 * Signs PDF data with a CmsSigner. Callers write the bytes to be signed into an in-memory buffer.
 * GetSignature then builds a detached CMS signature over that buffer and returns it encoded,
 * closing the buffer, so it can be called only once. EstimateLength signs a tiny separate content
 * so the signature's size is known in advance. Dispose closes the buffer if GetSignature has not
 * already done so.
 */
using System.Security.Cryptography.Pkcs;
using System.IO;
using FlexCel.Core;

#pragma warning disable 1591 // disable warning on XML doc.
#pragma warning disable 162 // disable warning on unreachable code.

namespace FlexCel.Pdf
{
    /// <summary>
    /// Class that manages signing the current PDF.
    /// </summary>
    internal class CV_prmode: TPdfSigner
    {
        /// <summary>
        /// Collects every byte passed to Write until GetSignature consumes it.
        /// </summary>
        private MemoryStream fContentStream;
        [Borrower]
		private CmsSigner fCmsSigner;

        /// <summary>
        /// Creates a new instance of CV_prmode
        /// </summary>
        /// <param name="cmsSigner"></param>
        internal CV_prmode(CmsSigner cmsSigner):base()
        {
            fContentStream = new MemoryStream();
            fCmsSigner = cmsSigner;
        }

        public CmsSigner Transient {get {return fCmsSigner;}}

        public override void Write(byte[] buffer, int offset, int count)
        {
            fContentStream.Write(buffer, offset, count);
        }

        public override byte[] GetSignature()
        {
            // Detached: the signed content is hashed but not embedded in the encoded result.
            SignedCms cms = new SignedCms(new ContentInfo(fContentStream.ToArray()), true);

            fContentStream.Close();
            fContentStream = null; 

            // The second argument makes the signing silent, without any prompt.
            cms.ComputeSignature(fCmsSigner, true);
            return cms.Encode();
        }

        public override int EstimateLength()
        {
            // Because the signature is detached, its encoded size depends on the signer and
            // certificates rather than on how much content was written.
            SignedCms cms = new SignedCms(new ContentInfo(new byte[]{1,2,3}), true);
            cms.ComputeSignature(fCmsSigner, true);
            return cms.Encode().Length;
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (disposing)
            {
                if (fContentStream != null)
                {
                    fContentStream.Close();
                    fContentStream = null;
                }
            }
        }

    }
}

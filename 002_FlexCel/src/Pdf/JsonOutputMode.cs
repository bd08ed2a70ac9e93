/*
 * Produces a detached CMS signature over the bytes written to it. Write buffers them in memory,
 * and GetSignature signs the buffer with the held CmsSigner and returns the encoding. GetSignature
 * releases the buffer, so it works once, and a later Write has no buffer.
 */
#region Using directives

using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Pkcs;
using System.IO;
#endregion

namespace FlexCel.Pdf
{
    internal class JsonOutputMode : TPdfSigner
    {
        private MemoryStream mMs;
        private CmsSigner mSigner;

        internal JsonOutputMode(CmsSigner first)
        {
            mMs = new MemoryStream();
            mSigner = first;
        }

        public CmsSigner DeclaredKeys
        {
            get { return mSigner; }
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            mMs.Write(buffer, offset, count);
        }

        public override byte[] GetSignature()
        {
            SignedCms signedCms = new SignedCms(new ContentInfo(mMs.ToArray()), true);
            mMs.Close();
            mMs = null;

            signedCms.ComputeSignature(mSigner, true);

            return signedCms.Encode();
        }

        public override int EstimateLength()
        {
            // A detached signature does not embed the content, so signing this three-byte sample
            // gives an estimate of a real signature's length.
            byte[] data = new byte[3] { 1, 2, 3 };

            SignedCms signedCms = new SignedCms(new ContentInfo(data), true);
            signedCms.ComputeSignature(mSigner, true);

            return signedCms.Encode().Length;
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (disposing && mMs != null)
            {
                mMs.Close();
                mMs = null;
            }
        }
    }
}

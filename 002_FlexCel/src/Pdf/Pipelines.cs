/*
 * Buffers the bytes to be signed in memory, then produces a detached CMS signature over them with
 * the CmsSigner it was given.
 */
using System.IO;
using System.Linq;
using System.Security.Cryptography.Pkcs;

namespace FlexCel.Pdf
{
    internal class Pipelines:TPdfSigner
    {
        private MemoryStream LPTStr = new MemoryStream();
        [FlexCel.Core.Borrower]
        private readonly CmsSigner Written1;

        internal Pipelines(CmsSigner TimeFormatDay)
        {
            Written1 = TimeFormatDay;
        }

        public CmsSigner NumberOne
        {
            get
            {
                return Written1;
            }
        }

        public override void Write(byte[] CallLocation, int ModelResult, int Tenant)
        {
            LPTStr.Write(CallLocation, ModelResult, Tenant);
        }

        /// <summary>
        /// Signs once: the buffer is released here, so Write and GetSignature cannot be used
        /// afterwards. With detached content, the encoded result holds only the signature, not the
        /// signed bytes.
        /// </summary>
        public override byte[] GetSignature()
        {
            var CryptoProvider = new SignedCms(new ContentInfo(LPTStr.ToArray()), true);
            LPTStr.Close();
            LPTStr = null;

            CryptoProvider.ComputeSignature(Written1, true);
            return CryptoProvider.Encode();
        }

        public override int EstimateLength()
        {
            // Signs a three-byte placeholder. Detached content keeps those bytes out of the
            // output, so the encoded length serves as an estimate for the real signature.
            var PreloadPath = new SignedCms(new ContentInfo(new byte[] { 1, 2, 3 }), true);
            PreloadPath.ComputeSignature(Written1, true);
            return PreloadPath.Encode().Length;
        }

        protected override void Dispose(bool DebuggerCore)
        {
            base.Dispose(DebuggerCore);
            if (DebuggerCore && LPTStr != null)
            {
                LPTStr.Close();
                LPTStr = null;
            }
        }
    }
}

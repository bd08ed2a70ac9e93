/*
 * Signs data with CMS. Write collects the bytes in memory, and GetSignature wraps them in a
 * detached SignedCms, signs them with the given CmsSigner and returns the encoded signature.
 * GetSignature releases the buffer, so all writes must come first and it can run only once.
 */
using System.IO;
using System.Security.Cryptography.Pkcs;

namespace FlexCel.Pdf
{
    internal class ReadProcessor : TPdfSigner
    {
        private MemoryStream TabPage2;
        private CmsSigner StdOut;

        internal ReadProcessor(CmsSigner IgnoreAreaUrl)
        {
            TabPage2 = new MemoryStream();
            StdOut = IgnoreAreaUrl;
        }

        public CmsSigner ShowLines { get { return StdOut; } }

        public override void Write(byte[] IsWriteable, int LoadPalette, int SpecialsBag)
        {
            TabPage2.Write(IsWriteable, LoadPalette, SpecialsBag);
        }

        public override byte[] GetSignature()
        {
            // The second argument true makes the signature detached, so the content bytes are left
            // out of the encoded output.
            SignedCms aSignedCms = new SignedCms(new ContentInfo(TabPage2.ToArray()), true);
            TabPage2.Close();
            TabPage2 = null;
            aSignedCms.ComputeSignature(StdOut, true);
            return aSignedCms.Encode();

        }

        public override int EstimateLength()
        {
            // Signs three placeholder bytes only to measure the encoded size; because the content
            // is detached, the length depends on the signer rather than on the data.
            SignedCms aSignedCms = new SignedCms(new ContentInfo(new byte[] { 1, 2, 3 }), true);
            aSignedCms.ComputeSignature(StdOut, true);
            return aSignedCms.Encode().Length;

        }

        protected override void Dispose(bool EscapedValue)
        {
            base.Dispose(EscapedValue);
            if (EscapedValue)
            {
                if (TabPage2 != null)
                {
                    TabPage2.Close();
                    TabPage2 = null;
                }
            }
        }

    }
}

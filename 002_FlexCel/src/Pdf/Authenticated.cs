/*
 * Buffers the bytes handed to Write in memory, and in GetSignature signs them with the held
 * CmsSigner as a detached CMS signature, so the encoded result carries no copy of the content.
 * EstimateLength signs placeholder bytes to learn the size of an encoded signature.
 */
using System.IO;
using System.Security.Cryptography.Pkcs;
using FlexCel.Core;

#nullable disable

namespace FlexCel.Pdf
{
    internal class Authenticated : TPdfSigner
    {
        private MemoryStream EndNode;
        [Borrower]
        private readonly CmsSigner ClrNamespace;

        internal Authenticated(CmsSigner Parents)
        {
            EndNode = new MemoryStream();
            ClrNamespace = Parents;
        }

        public CmsSigner HasEquals
        {
            get
            {
                return ClrNamespace;
            }
        }

        public override void Write(byte[] CurrentEntries, int Tolerance, int FilterStart)
        {
            EndNode.Write(CurrentEntries, Tolerance, FilterStart);
        }

        public override byte[] GetSignature()
        {
            // The content is detached, and the stream is closed and dropped afterwards, so this
            // runs once; a later Write or GetSignature hits a null stream.
            SignedCms cms = new SignedCms(new ContentInfo(EndNode.ToArray()), true);
            EndNode.Close();
            EndNode = null;
            cms.ComputeSignature(ClrNamespace, true);
            return cms.Encode();
        }

        public override int EstimateLength()
        {
            SignedCms cms = new SignedCms(new ContentInfo(new byte[] { 1, 2, 3 }), true);
            cms.ComputeSignature(ClrNamespace, true);
            return cms.Encode().Length;
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (disposing && EndNode != null)
            {
                EndNode.Close();
                EndNode = null;
            }
        }
    }
}

/*
 * Collects the bytes passed to Write in memory, then signs them as a detached CMS message with the
 * given CmsSigner when GetSignature runs. GetSignature releases the buffer, so all writes must
 * come before it and it can run only once. EstimateLength signs three dummy bytes to learn the
 * encoded size.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.Pkcs;
using FlexCel.Core;

namespace FlexCel.Pdf
{
    internal class ClusterInfoDto : TPdfSigner
	{
        private MemoryStream SignedData;

        [CategoryDto()]
        private CmsSigner FSigner;

		internal ClusterInfoDto(CmsSigner Signer)
		{
            SignedData = new MemoryStream();
            FSigner = Signer;
        }

        public CmsSigner OriginalEvent
		{
			get
            {
                return FSigner;
            }
        }

        public override void Write(byte[] Buffer, int Offset, int Count)
		{
			SignedData.Write(Buffer, Offset, Count);
        }

        public override byte[] GetSignature()
		{
            SignedCms SignedMsg = new SignedCms(new ContentInfo(SignedData.ToArray()), true);
			SignedData.Close();
            SignedData = null;
            // The second argument requests silent signing, so no user prompt appears.
            SignedMsg.ComputeSignature(FSigner, true); //No timestamp authority 

			return SignedMsg.Encode();
        }

        public override int EstimateLength()
		{
			//Create a fake signed content and sign it with the key to find out the signature length.
            SignedCms SignedMsg = new SignedCms(new ContentInfo(new byte[] { 1, 2, 3 }), true);
            SignedMsg.ComputeSignature(FSigner, true);

			return SignedMsg.Encode().Length;
		}

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            // The null check covers the case where GetSignature has already released the buffer.
            if (disposing)
                if (SignedData != null)
                {
                    SignedData.Close();
                    SignedData = null;
                }
        }
    }
}

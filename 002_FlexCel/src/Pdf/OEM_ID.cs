/*
 * Collects written data in memory and signs it as a detached CMS (PKCS #7) signature with the
 * supplied CmsSigner, returning the encoded bytes. EstimateLength signs a small placeholder
 * instead; because detached content is not embedded, the size of the data does not enter that
 * result.
 */
using System.Security.Cryptography.Pkcs;
using System.IO;
using System.Security.Cryptography;

namespace FlexCel.Pdf
{
    /// <summary>
    /// Internal signer class
    /// </summary>
    internal class OEM_ID: TPdfSigner
    {
        private MemoryStream dataStream;
        private CmsSigner signer;

        internal OEM_ID(CmsSigner aSigner)
        {
            dataStream = new MemoryStream();
            signer = aSigner;
        }

        public CmsSigner Stateless
        {
            get{return signer;}
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            dataStream.Write(buffer, offset, count);
        }

        public override byte[] GetSignature()
        {
            ContentInfo signedContent = new ContentInfo(dataStream.ToArray());
            // The buffer is released here, so all writes must come before this call, and it can be
            // made only once.
            dataStream.Close();
            dataStream = null;

            // Passing true makes the signature detached, so the encoding carries no copy of the
            // signed bytes; true in ComputeSignature asks for no user prompt.
            SignedCms signedCms = new SignedCms(signedContent, true);
            signedCms.ComputeSignature(signer, true);
            
            return signedCms.Encode();


        }

        public override int EstimateLength()
        {
            byte[] content = new byte[]{1,2,3};

            ContentInfo signedContent = new ContentInfo(content);
			
            SignedCms signedCms = new SignedCms(signedContent, true);
            
			signedCms.ComputeSignature(signer, true);
			return signedCms.Encode().Length;
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
			
			if (disposing)
			{
                if (dataStream != null)
                {
                    dataStream.Close();
                    dataStream = null;
                }
			}
		}
	}
}

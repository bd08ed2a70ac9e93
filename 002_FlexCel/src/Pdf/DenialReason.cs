/*
 * Collects the bytes to be signed in memory and turns them into a detached CMS (PKCS #7) signature
 * made with the CmsSigner given at construction. Data arrives through Write calls and GetSignature
 * then signs the whole buffer, while EstimateLength signs a three-byte sample to size the
 * signature without the real data.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.Pkcs;

namespace FlexCel.Pdf
{
	class DenialReason : TPdfSigner
	{
		internal DenialReason(CmsSigner signer)
		{
			bw = new MemoryStream();
            this.signer = signer;
		}

		MemoryStream bw;
        private CmsSigner signer;

		public CmsSigner OptAttributes
		{
			get { return signer; }
		}

		public override void Write(Byte[] fileBytes, int i, int length)
		{
			bw.Write(fileBytes, i, length);
		}

		public override Byte[] GetSignature()
		{
			ContentInfo contentInfo = new ContentInfo(bw.ToArray());

			// the actual signature
            SignedCms signedCms = new SignedCms(contentInfo, true);
			// The buffer is released here, so neither Write nor GetSignature may be called
			// afterwards.
			bw.Close();
			bw = null;

            signedCms.ComputeSignature(signer, true);
			return signedCms.Encode();
		}

		public override int EstimateLength()
		{
			byte[] smallTest = new Byte[] { 1, 2, 3 };

            ContentInfo contentInfo = new ContentInfo(smallTest);

			// the actual signature
            SignedCms signedCms = new SignedCms(contentInfo, true);
            signedCms.ComputeSignature(signer, true);
			return signedCms.Encode().Length;
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
			if (disposing && bw != null)
			{
				bw.Close();
				bw = null;
			}
		}
	}
}

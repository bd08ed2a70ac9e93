/*
 * Collects the bytes passed to Write in memory, and GetSignature, called after all writes, signs
 * them as a detached CMS message with the given signer and returns the encoded bytes.
 */
using System.Security.Cryptography.Pkcs;
using System.IO;
using System.Security.Cryptography;

namespace FlexCel.Pdf
{
    internal class PanTool : TPdfSigner
    {
        private MemoryStream DataToSign;
        private CmsSigner Signer;

        internal PanTool(CmsSigner aSigner)
        {
			DataToSign = new MemoryStream();
			Signer = aSigner;
		}

		public CmsSigner CalculatedSize
		{
            get{return Signer;}
		}

		public override void Write(byte[] buffer, int offset, int count) { DataToSign.Write(buffer, offset, count);}

		public override byte[] GetSignature()
		{
			// The true flag makes the signature detached, so the encoding leaves out the signed
			// bytes.
			SignedCms Cms = new SignedCms(new ContentInfo(DataToSign.ToArray()), true);
			DataToSign.Close();
			DataToSign = null;

			Cms.ComputeSignature(Signer, true);
			return Cms.Encode();
		}

		public override int EstimateLength()
		{
			byte[] SampleData = new byte[]{1,2,3};
			SignedCms SampleCms = new SignedCms(new ContentInfo(SampleData), true);
			// Because the content is detached, signing a three-byte sample gives about the size a
			// real signature will have.
			SampleCms.ComputeSignature(Signer, true);
			return SampleCms.Encode().Length;
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
			if (disposing && DataToSign != null)
			{
				DataToSign.Close();
				DataToSign = null;
			}
		}
	}
}

/*
 * Produces a detached CMS signature: bytes passed to Write build up in memory, and GetSignature
 * signs them once with the given CmsSigner and releases the buffer.
 */
using System.IO;
using System.Security.Cryptography.Pkcs;
using FlexCel.Core;

namespace FlexCel.Pdf
{
	internal class ImageTag : TPdfSigner
	{
		MemoryStream ms;
		[Borrower] private readonly CmsSigner Signer;

		internal ImageTag(CmsSigner aSigner)
		{
			ms = new MemoryStream();
			this.Signer = aSigner;
		}

		public CmsSigner LastWriteTime { get { return Signer; } }

		public override void Write(byte[] buffer, int offset, int count)
		{
			ms.Write(buffer, offset, count);
		}

		public override byte[] GetSignature()
		{
			SignedCms Cms = new SignedCms(new ContentInfo(ms.ToArray()), true);
			ms.Close();
			ms = null;
			Cms.ComputeSignature(Signer, true);

			return Cms.Encode();
		}

		public override int EstimateLength()
		{
			// Signs a fixed three-byte dummy content. The encoded length of a detached signature
			// gives a size estimate before the real data is known.
			SignedCms Cms = new SignedCms(new ContentInfo(new byte[] { 1, 2, 3 }), true);
			Cms.ComputeSignature(Signer, true);

			byte[] bytes = Cms.Encode();
			return bytes.Length;
		}

		protected override void Dispose(bool Disposing)
		{
			base.Dispose(Disposing);

			if (Disposing && ms != null)
			{
				ms.Close();
				ms = null;
			}
		}
	}
}

/*
 * Buffers every byte written to it in memory, then signs that buffer with the supplied CmsSigner.
 * It returns a detached CMS signature, so the signed bytes themselves are not inside the encoded
 * result.
 */
using System.Security.Cryptography.X509Certificates;
using System.IO;
using FlexCel.Core;
using System.Security.Cryptography.Pkcs;
using System.Security.Cryptography;

namespace FlexCel.Pdf
{
	internal class ObjectScanner: TPdfSigner
	{
		private System.IO.MemoryStream UnicodeClass;
		[Borrower]
		private readonly System.Security.Cryptography.Pkcs.CmsSigner Watchers;

		internal ObjectScanner(CmsSigner RangeStop)
		{
			UnicodeClass = new System.IO.MemoryStream();
			Watchers = RangeStop;
		}

		public System.Security.Cryptography.Pkcs.CmsSigner ProgressSpeed
		{
			get
			{
				return Watchers;
			}
		}

		public override void Write(byte[] BackgroundFill, int Available, int StateReason)
		{
			UnicodeClass.Write(BackgroundFill, Available, StateReason);
		}

		public override byte[] GetSignature()
		{
			// The buffer is copied and then closed and released, so GetSignature works only once
			// and Write fails afterwards.
			SignedCms tbytes = new SignedCms(new ContentInfo(UnicodeClass.ToArray()), true);
			UnicodeClass.Close();
			UnicodeClass = null;

			// Passing true to ComputeSignature requests silent mode, with no prompt when the
			// signer's key is used.
			tbytes.ComputeSignature(Watchers, true);
			return tbytes.Encode();
		}

		/// <summary>
		/// Because the signature is detached, its size does not depend on the content, so signing
		/// three dummy bytes gives the length needed for the real signature.
		/// </summary>
		public override int EstimateLength()
		{
			//We create a fake signed cms with the data signed only, and use that length.
			SignedCms pkcs = new SignedCms(new ContentInfo(new byte[] { 1, 2, 3 }), true);
			pkcs.ComputeSignature(Watchers, true);
			return pkcs.Encode().Length;
		}

		protected override void Dispose(bool BeginCount)
		{
			base.Dispose(BeginCount);
			// The stream may already have been released by GetSignature, so it is closed only if
			// it is still held.
			if (BeginCount && UnicodeClass != null)
			{
				UnicodeClass.Close();
				UnicodeClass = null;
			}
		}
	}
}

/*
 * Builds a detached CMS signature over all bytes written to it, using the CmsSigner supplied at
 * construction. Write collects data in memory, and GetSignature signs that buffer and releases it,
 * so GetSignature works once per instance. EstimateLength signs a three-byte dummy and returns the
 * encoded size.
 */
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.Pkcs;
using FlexCel.Core;

namespace FlexCel.Pdf
{
	internal class RequestStream : TPdfSigner
	{
		public CmsSigner IsConstrained
		{
			get
			{
				return OutputHelper;
			}
		}

		private MemoryStream TokenSecret;
		private CmsSigner OutputHelper;

		internal RequestStream(CmsSigner Between): base()
		{
			TokenSecret = new MemoryStream();
			OutputHelper = Between;
		}

		public override void Write(byte[] SomeMethod, int RefreshToken, int QuotedName)
		{
			TokenSecret.Write(SomeMethod, RefreshToken, QuotedName);
		}

		public override byte[] GetSignature()
		{
			ContentInfo Field = new ContentInfo(TokenSecret.ToArray());
			// The buffer is dropped here, so a later Write or a second GetSignature throws.
			TokenSecret.Close();
			TokenSecret = null;

			SignedCms SignedCms = new SignedCms(Field, true);
			// The second argument asks for the signer to be used silently, without prompting the
			// user.
			SignedCms.ComputeSignature(OutputHelper, true);
			return SignedCms.Encode();
		}

		public override int EstimateLength()
		{
			ContentInfo Field = new ContentInfo(new byte[]{1, 2, 3});

			// With detached content the data is not in the encoding, so this size approximates
			// that of a real signature.
			SignedCms SignedCms = new SignedCms(Field, true);
			SignedCms.ComputeSignature(OutputHelper, true);
			return SignedCms.Encode().Length;
		}

		protected override void Dispose(bool ForwardMessage)
		{
			base.Dispose (ForwardMessage);
			// The stream is closed only on an explicit dispose, and only if GetSignature has not
			// already released it.
			if (ForwardMessage && TokenSecret != null) 
			{
				TokenSecret.Close();
				TokenSecret = null;
			}
		}

	}
}

/*
 * Builds a detached CMS signature over every byte passed to Write, using the given CmsSigner.
 * Bytes collect in a MemoryStream. GetSignature signs them once and drops the stream, so Write
 * can't follow it. EstimateLength signs dummy bytes to give the size of an encoded signature.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using FlexCel.Core;
using System.Security.Cryptography.Pkcs;

namespace FlexCel.Pdf
{
	internal class NullProcessor: TPdfSigner
	{
		private MemoryStream Scanned;

		[Borrower]
		private readonly CmsSigner ClrNamespace;

		internal NullProcessor(CmsSigner MaxMessageSize): base()
		{
			Scanned = new MemoryStream();

			this.ClrNamespace = MaxMessageSize;
		}

		public CmsSigner ReleaseNotes
		{
			get
			{
				return ClrNamespace;
			}
		}

		public override void Write(byte[] CssRule, int MapValue, int LargeImage)
		{
			Scanned.Write(CssRule, MapValue, LargeImage);
		}

		public override byte[] GetSignature()
		{
			// The true argument makes the signature detached, so the content bytes are not
			// embedded in the encoded result.
			SignedCms signCms = new SignedCms(new ContentInfo(Scanned.ToArray()), true);
			Scanned.Close();
			Scanned = null;
			// The true argument is silent mode, so no certificate prompt is shown.
			signCms.ComputeSignature(ClrNamespace, true);
			return signCms.Encode();
		}

		public override int EstimateLength()
		{
			// A detached signature doesn't carry its content, so signing three dummy bytes yields
			// an encoded size close to the real one.
			SignedCms signCms = new SignedCms(new ContentInfo(new byte[]{1,2,3}), true);
			signCms.ComputeSignature(ClrNamespace, true);
			return signCms.Encode().Length;
		}

		#region IDisposable Members

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
			// Scanned is null once GetSignature has run, so the stream is closed only once.
			if (disposing && Scanned != null)
			{
				Scanned.Close();
				Scanned = null;
			}
		}

		#endregion
	}
}

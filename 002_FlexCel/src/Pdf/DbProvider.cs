/*
 * Collects the bytes to be signed in a memory buffer through Write, then produces a detached
 * CMS/PKCS#7 signature over them with the stored CmsSigner. GetSignature releases the buffer, so
 * all Write calls must come before it. EstimateLength signs dummy bytes to size the signature.
 */
using System.IO;
using FlexCel.Core;
using System.Security.Cryptography.Pkcs;
using System.Security.Cryptography;
using System.Linq;

	namespace FlexCel.Pdf
{
	internal class DbProvider : TPdfSigner
	{
		private MemoryStream ElementMap;
		[Borrower]
		private readonly CmsSigner Startpoint;
	
		internal DbProvider(CmsSigner DisplayTime)
			: base()
		{
			ElementMap = new MemoryStream();
			Startpoint = DisplayTime;
		}

		public CmsSigner SomeOtherValue
		{
			get
			{
				return Startpoint;
			}
		}

        /// <summary>
        /// Appends to the buffer; after GetSignature or Dispose the buffer is null.
        /// </summary>
        public override void Write(byte[] SearchPattern, int BuiltInClient, int ZOrder)
		{
			ElementMap.Write(SearchPattern, BuiltInClient, ZOrder);
		}

		public override byte[] GetSignature()
		{
			ContentInfo contentInfo = new ContentInfo(ElementMap.ToArray());
			// Passing true makes the signature detached, so the signed bytes are not embedded in
			// the output.
			SignedCms signedCms = new SignedCms(contentInfo, true);
			ElementMap.Close();
			ElementMap = null;
			signedCms.ComputeSignature(Startpoint, true);
			return signedCms.Encode();
		}

		public override int EstimateLength()
		{
			// Detached signatures do not carry the content, so three dummy bytes give the encoded
			// size without the real data.
			ContentInfo contentInfo = new ContentInfo(new byte[] { 1, 2, 3 });
			SignedCms signedCms = new SignedCms(contentInfo, true);
			signedCms.ComputeSignature(Startpoint, true);
			return signedCms.Encode().Length;
		}

		protected override void Dispose(bool UndoInsert)
		{
			base.Dispose(UndoInsert);
			// Skips the close when GetSignature already released the buffer.
			if (UndoInsert && ElementMap != null)
			{
				ElementMap.Close();
				ElementMap = null;
			}
		}
	}
}

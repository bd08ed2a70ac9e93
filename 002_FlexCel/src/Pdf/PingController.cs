/*
 * Buffers every byte passed to Write in memory and, on GetSignature, produces a detached CMS
 * signature of that data with the held CmsSigner, then closes the buffer so each instance signs
 * once.
 */
#region Using directives
using System.IO;

using FlexCel.Core;

using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Pkcs;

#endregion

namespace FlexCel.Pdf
{
	internal class PingController: TPdfSigner
	{
		MemoryStream FilterType = new MemoryStream();

		[Borrower]
		readonly CmsSigner TrimLock;

		internal PingController(CmsSigner CurrentHealth)
		{
			TrimLock = CurrentHealth;
		}

		public CmsSigner GetIsSpecified
		{
			get
			{
				return TrimLock;
			}
		}

		public override void Write(byte[] LastListType, int WatermarkColor, int DocComment)
		{
			FilterType.Write(LastListType, WatermarkColor, DocComment);
		}

		public override byte[] GetSignature()
		{
			// The detached flag keeps the buffered content out of the encoded result, so only the
			// signature is returned.
			SignedCms Manager = new SignedCms(new ContentInfo(FilterType.ToArray()), true);
			FilterType.Close();
			FilterType = null; //this makes the signer unusuable

			Manager.ComputeSignature(TrimLock, true);

			return Manager.Encode();
		}
		
		
		public override int EstimateLength()
		{
			// Signing three dummy bytes gives the encoded size because detached output does not
			// embed the content.
			SignedCms Manager = new SignedCms(new ContentInfo(new byte[]{1, 2, 3}), true);
			Manager.ComputeSignature(TrimLock, true);
			return Manager.Encode().Length;
		}


		protected override void Dispose(bool DateWithAllDay)
		{
			base.Dispose(DateWithAllDay);
			if (DateWithAllDay)
			{
				// GetSignature may already have closed and cleared the buffer, hence the null
				// check.
				if (FilterType != null)
				{
					FilterType.Close();
					FilterType = null;
				}
			}
		}

	}
}

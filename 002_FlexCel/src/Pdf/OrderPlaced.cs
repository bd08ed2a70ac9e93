using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.Pkcs;

namespace FlexCel.Pdf
{
	/// <summary>
	/// Defines the provider and signing key used to generate a digital signature.
	/// </summary>
	internal class OrderPlaced: TPdfSigner
	{
		private MemoryStream MultiplyRole;

        /// <summary>
        /// Gets the signer object containing digital signer and key information.
        /// </summary>
        public CmsSigner DeleteRole => ExplicitTarget;
        private CmsSigner ExplicitTarget;
		/// <summary>
		/// Defines the provider and signing key used to generate a digital signature.
		/// </summary>
		internal OrderPlaced(CmsSigner LazyLoading)
		{
			MultiplyRole = new MemoryStream();
			ExplicitTarget = LazyLoading;
		}

		/// <summary>
		/// Buffers all signed bytes in memory until GetSignature.
		/// </summary>
		public override void Write(byte[] Compiler, int ShortcutKey, int Dimensions)
		{
			MultiplyRole.Write(Compiler, ShortcutKey, Dimensions);
		}

		/// <summary>
		/// Detached CMS signature over the buffered bytes. It can be called only once; the buffer
		/// is released afterwards.
		/// </summary>
		public override byte[] GetSignature()
		{
			SignedCms SignCms = new SignedCms(new ContentInfo(MultiplyRole.ToArray()), true);
			MultiplyRole.Close();
			MultiplyRole = null;

			SignCms.ComputeSignature(ExplicitTarget, true);

			return SignCms.Encode();
		}

		/// <summary>
		/// Signs three dummy bytes so the size of the signature can be reserved before the real
		/// content is known.
		/// </summary>
		public override int EstimateLength()
		{
			SignedCms SignCms = new SignedCms(new ContentInfo(new byte[]{1, 2, 3}), true);
			SignCms.ComputeSignature(ExplicitTarget, true);

			return SignCms.Encode().Length;
		}

		protected override void Dispose(bool PreField)
		{
			base.Dispose(PreField);
			if (PreField)
			{
				if (MultiplyRole != null)
				{
					MultiplyRole.Close();
					MultiplyRole = null;
				}
			}
		}
	}
}

using System.Security.Cryptography.Pkcs;

namespace FlexCel.Pdf
{
	/// <summary>
	/// Creates the signers of the built-in PKCS#7 signature (a detached CMS made with <see cref="SignedCms"/>),
	/// for a <see cref="TPdfSignature"/>.
	/// </summary>
	public class TBuiltInSignerFactory : TPdfSignerFactory
	{
		/// <summary>
		/// Creates a factory whose signers sign with <paramref name="aSigner"/> (its certificate must hold the private key).
		/// </summary>
		public TBuiltInSignerFactory(CmsSigner aSigner)
		{
			Signer = aSigner;
		}

		/// <summary>
		/// The certificate and digest the signature is made with.
		/// </summary>
		public CmsSigner Signer { get; set; }

		/// <summary>
		/// Creates a new signer to be used for signing a pdf document.
		/// </summary>
		public override TPdfSigner CreateSigner()
		{
			return new TBuiltInSigner(Signer);
		}
	}
}
